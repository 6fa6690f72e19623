/*
 * Maps a property node in a tree. Parent points to the node above, NodeType is stored per node,
 * and RealEstateUnitList lists the units that point to this property. Beside its address and plot
 * data, it holds its ledger accounts, items and taxes, and the management revenue as a kind plus a
 * value. Contact is the only reference that cascades, so saving or deleting a property does the
 * same to its contact. Units are never saved or deleted through the property.
 */
using System.Collections.Generic;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.VO.RealEstate
{
    /// <summary>A property (or a group of properties) in a tree, with the accounts and items its leases post to.</summary>
    public class RealEstateVO : AppBaseEntityWithCode
    {
        public enum Kinds { Rental, Investment, Endowment, Composite }
        public enum NodeTypes { NotDefined, MasterAccount, PostingAccount, LeaveOnly, Leaf }
        public enum ManagementRevenueKinds { Fixed, Percentage, Rate }

        /// <summary>
        /// This self reference forms the tree; a node's parent must be saved first, because the
        /// reference never cascades.
        /// </summary>
        public virtual RealEstateVO Parent { get; set; }
        public virtual NodeTypes NodeType { get; set; }
        public virtual Kinds Kind { get; set; }
        /// <summary>
        /// Not mapped; DataHelper turns Kind into display text on each read.
        /// </summary>
        public virtual string KindDescription => DAO.Commons.DataHelper.GetDescriptionResource(Kind);
        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual string Landlord { get; set; }
        public virtual ContactVO Contact { get; set; }
        public virtual string PlotNumber { get; set; }
        public virtual int PropertyNumber { get; set; }
        public virtual string PropertySector { get; set; }
        public virtual string PropertyZone { get; set; }
        public virtual string StreetName { get; set; }
        public virtual CostCenterVO CostCenterMain { get; set; }
        public virtual bool CreateCostCenter { get; set; }
        /// <summary>
        /// Both are stored as columns; this class does no arithmetic with them.
        /// </summary>
        public virtual ManagementRevenueKinds ManagementRevenueKind { get; set; }
        public virtual decimal ManagementRevenueValue { get; set; }
        public virtual AccountVO PropertyOwner { get; set; }
        /// <summary>The owner as a supplier, beside the owner's account; leases pass both on.</summary>
        public virtual CustomerSupplierVO CustomerSupplierOwner { get; set; }
        /// <summary>
        /// These accounts, and the items and taxes below, are each a separate nullable foreign key
        /// set per property, so a property with none set leaves them null.
        /// </summary>
        public virtual AccountVO PropertyRevenue { get; set; }
        public virtual AccountVO UnearnedRevenue { get; set; }
        public virtual AccountVO TenantInsurance { get; set; }
        public virtual AccountVO ManagementRevenue { get; set; }
        public virtual AccountVO ManagementUnearned { get; set; }
        public virtual AccountVO OtherRevenue { get; set; }
        public virtual AccountVO PropertyExpenses { get; set; }
        public virtual ItemVO PropertyOwnerItem { get; set; }
        public virtual ItemVO PropertyRevenueItem { get; set; }
        public virtual ItemVO UnearnedRevenueItem { get; set; }
        public virtual ItemVO TenantInsuranceItem { get; set; }
        public virtual ItemVO ManagementRevenueItem { get; set; }
        public virtual ItemVO ManagementUnearnedItem { get; set; }
        public virtual ItemVO OtherRevenueItem { get; set; }
        public virtual ItemVO PropertyExpensesItem { get; set; }
        public virtual TaxVO PropertySaleTaxItem { get; set; }
        public virtual TaxVO ManagementSaleTaxItem { get; set; }
        public virtual TaxVO ExemptItem { get; set; }
        /// <summary>
        /// Starts empty, so code can read it on a new property.
        /// </summary>
        public virtual IList<RealEstateUnitVO> RealEstateUnitList { get; set; } = new List<RealEstateUnitVO>();
    }

    public class RealEstateMap : EntityWithNameAndUserEditedCreatedDateMapping<RealEstateVO>
    {
        public RealEstateMap()
        {
            // Code is indexed for lookups by code.
            Map(e => e.Code).Index("RealEstate_Code");
            Map(e => e.Number);
            Map(e => e.NodeType);
            Map(e => e.Kind);
            Map(e => e.Note);
            // A large binary column, so the photo is stored whole.
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.Landlord);
            Map(e => e.PlotNumber);
            Map(e => e.PropertyNumber);
            Map(e => e.PropertySector);
            Map(e => e.PropertyZone);
            Map(e => e.StreetName);
            Map(e => e.CreateCostCenter);
            Map(e => e.ManagementRevenueKind);
            Map(e => e.ManagementRevenueValue);
            References(e => e.Parent, "Parent").Cascade.None();
            // The only cascading reference: a new contact is saved with the property, and deleting
            // the property deletes its contact row.
            References(e => e.Contact, "Contact").Cascade.All();
            References(e => e.CostCenterMain, "CostCenterMain").Cascade.None();
            References(e => e.PropertyOwner, "PropertyOwner").Cascade.None();
            References(e => e.CustomerSupplierOwner, "CustomerSupplierOwner").Cascade.None();
            References(e => e.PropertyRevenue, "PropertyRevenue").Cascade.None();
            References(e => e.UnearnedRevenue, "UnearnedRevenue").Cascade.None();
            References(e => e.TenantInsurance, "TenantInsurance").Cascade.None();
            References(e => e.ManagementRevenue, "ManagementRevenue").Cascade.None();
            References(e => e.ManagementUnearned, "ManagementUnearned").Cascade.None();
            References(e => e.OtherRevenue, "OtherRevenue").Cascade.None();
            References(e => e.PropertyExpenses, "PropertyExpenses").Cascade.None();
            References(e => e.PropertyOwnerItem, "PropertyOwnerItem").Cascade.None();
            References(e => e.PropertyRevenueItem, "PropertyRevenueItem").Cascade.None();
            References(e => e.UnearnedRevenueItem, "UnearnedRevenueItem").Cascade.None();
            References(e => e.TenantInsuranceItem, "TenantInsuranceItem").Cascade.None();
            References(e => e.ManagementRevenueItem, "ManagementRevenueItem").Cascade.None();
            References(e => e.ManagementUnearnedItem, "ManagementUnearnedItem").Cascade.None();
            References(e => e.OtherRevenueItem, "OtherRevenueItem").Cascade.None();
            References(e => e.PropertyExpensesItem, "PropertyExpensesItem").Cascade.None();
            References(e => e.PropertySaleTaxItem, "PropertySaleTaxItem").Cascade.None();
            References(e => e.ManagementSaleTaxItem, "ManagementSaleTaxItem").Cascade.None();
            References(e => e.ExemptItem, "ExemptItem").Cascade.None();
            // Inverse with no cascade, so this list only reads units back. A unit joins or leaves
            // a property through its own RealEstate reference and is saved on its own.
            HasMany(e => e.RealEstateUnitList).KeyColumn("RealEstate").Inverse().Cascade.None();
        }
    }
}
