/*
 * Stores a construction project as a node of a tree through its Parent reference, with dates, a
 * photo, a cost-centre option, an approximate cost and the expense account its costs post to.
 */
using System;
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Construction
{
    /// <summary>A construction project in a tree, with the expense account its costs post to.</summary>
    public class ProjectVO : AppBaseEntityWithCode
    {
        public enum NodeTypes { Main, Sub, LeaveOnly, Leaf }

        public virtual ProjectVO Parent { get; set; }
        public virtual NodeTypes NodeType { get; set; }
        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }
        /// <summary>
        /// StartDate and ExpectedEndDate are not nullable and hold DateTime.MinValue on a new
        /// object until set; only ActualEndDate can be left empty.
        /// </summary>
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime ExpectedEndDate { get; set; }
        public virtual DateTime? ActualEndDate { get; set; }
        public virtual Commons.CommonVO.ToggleOption CostCenterMandatory { get; set; }
        /// <summary>The cost the project is expected to reach; the cost-centre statement compares its spending with it.</summary>
        public virtual decimal ApproximateCost { get; set; }
        public virtual AccountVO ProjectExpenses { get; set; }
    }

    public class ProjectMap : EntityWithNameAndUserEditedCreatedDateMapping<ProjectVO>
    {
        public ProjectMap()
        {
            // Project_Code indexes the code column for lookups by code; it is not marked unique.
            Map(e => e.Code).Index("Project_Code");
            Map(e => e.Number);
            Map(e => e.NodeType);
            Map(e => e.Note);
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.StartDate);
            Map(e => e.ExpectedEndDate);
            Map(e => e.ActualEndDate);
            Map(e => e.CostCenterMandatory);
            Map(e => e.ApproximateCost);
            // Cascade.None: saving a project does not save its parent or its expense account,
            // which must already exist.
            References(e => e.Parent, "Parent").Cascade.None();
            References(e => e.ProjectExpenses, "ProjectExpenses").Cascade.None();
        }
    }
}
