/*
 * Defines a classification node and its map. Each row names its classification type and node type
 * and may point to a parent, which forms one tree per type.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Commons
{
    /// <summary>A tree of named classifications, one tree per classification type.</summary>
    public class ClassificationVO : AppBaseEntity
    {
        /// <summary>
        /// Members take implicit values from 0 in the order written.
        /// </summary>
        public enum ClassificationTypes
        {
            Unit, UnitFeatures, RealEstate, Lease_Unit, Property, Parking, City, Item, ItemClass, ItemType, Product,
            Service, ServiceContract, Receive, Salary, EmployeeClassification, CommissionsType, Health, Time
        }

        public virtual string Code { get; set; }
        public virtual ClassificationTypes ClassificationType { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        public virtual ClassificationVO Parent { get; set; }
        public virtual string Note { get; set; }
        public virtual string Discount { get; set; }
    }

    public class ClassificationMap : EntityWithNameAndUserEditedCreatedDateMapping<ClassificationVO>
    {
        public ClassificationMap()
        {
            // Code is indexed but not unique.
            Map(e => e.Code).Index("Classification_Code");
            Map(e => e.ClassificationType);
            Map(e => e.NodeType);
            Map(e => e.Note);
            Map(e => e.Discount);
            // The parent reference does not cascade, so a new parent must be saved before or
            // separately from its children.
            References(e => e.Parent, "Parent").Cascade.None();
        }
    }
}
