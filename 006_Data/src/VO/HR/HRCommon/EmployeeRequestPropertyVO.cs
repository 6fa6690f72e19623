/*
 * Describes a configurable employee request type: its numbering and code settings, an icon, form
 * size, owning branch, the detail rows that make up its form and the users linked to it. The
 * mapping persists these and makes the type own both child lists, so detail rows and user links
 * are saved and deleted with it.
 */
using Data.VO.Commons;
using System.Collections.Generic;
using System.Linq.Expressions;
using Data.Mapping;
using Data.VO.UserAccess;

namespace Data.VO.HR.HRCommon
{
    public class EmployeeRequestPropertyVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual string StartCode { get; set; }
        public virtual int StartNumber { get; set; }
        public virtual byte[] ImageIco { get; set; }
        public virtual string Note { get; set; }
        public virtual int FormWidth { get; set; }
        public virtual int FormHeight { get; set; }
        public virtual bool AutoSize { get; set; }
        public virtual int AddtionalControlLimit { get; set; }
        public virtual BranchVO Branch { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so a new instance can have rows added before it
        /// is first saved.
        /// </summary>
        public virtual IList<EmployeeRequestPropertyDetailVO> EmployeeRequestPropertyDetails { get; set; } = new List<EmployeeRequestPropertyDetailVO>();
        public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
    }
    public class EmployeeRequestPropertyMap : EntityWithNameAndUserEditedCreatedDateMapping<EmployeeRequestPropertyVO>
    {
        public EmployeeRequestPropertyMap()
        {
            Cache.NonStrictReadWrite();
            // Number must be unique across all request types.
            Map(e => e.Number).Unique();
            Map(e => e.Code).Index("EmployeeRequestPropertyVO_Code");
            Map(e => e.StartNumber);
            Map(e => e.StartCode);
            Map(e => e.ImageIco);
            Map(e => e.Note);
            Map(e => e.FormHeight);
            Map(e => e.FormWidth);
            Map(e => e.AutoSize);
            References(x => x.Branch, "Branch").Not.LazyLoad().Cascade.None();
            // Subselect fetch loads the details of every type returned by one query in a single
            // extra query, and removing a detail from the list deletes it.
            HasMany(x => x.EmployeeRequestPropertyDetails).KeyColumn("EmployeeRequestProperty").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().BatchSize(50).Fetch.Subselect();
            // Each user link owns the EmployeeRequestProperty key through Inverse; links dropped
            // from the list are deleted as orphans.
            HasMany(e => e.PropertyUsers).KeyColumn("EmployeeRequestProperty").Inverse().Not.KeyNullable().Not.KeyUpdate().ExtraLazyLoad().Fetch.Join().Cascade.AllDeleteOrphan().BatchSize(25);
        }
    }
}
