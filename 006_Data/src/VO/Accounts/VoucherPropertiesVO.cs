/*
 * Defines a voucher type and three kinds of rows that hang off it, with the NHibernate mappings
 * for those three row kinds. VoucherPropertiesVO holds numbering, layout, posting and printing
 * switches, default accounts and four lists that start empty, so a new type can take grid columns,
 * payment types, users and default lines without a null check. Grid columns and payment types
 * point back to their type through a VoucherProperty reference that their maps load lazily. A
 * default line has no such reference, either in its class or in its map.
 */
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.Resources;
using Data.VO.UserAccess;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A voucher type (settings of one kind of voucher): its numbering, default accounts, grid
    /// layout, default lines, allowed payment types and users. Mapped by VoucherPropertiesMap.
    /// </summary>
    [Audited]
    public class VoucherPropertiesVO : AppBaseEntityWithCode
    {
        /// <summary>Which cost centres the voucher lines offer.</summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum CostCenterKinds
        {
            [DescriptionResourceKey("VoucherPropertyVO_CostCenterKinds_CostCenter")] CostCenter = 0,
            [DescriptionResourceKey("VoucherPropertyVO_CostCenterKinds_EmployeeCostCenter")] EmployeeCostCenter = 1,
            /// <summary>
            /// All borrows the description key of another type's enum, so its displayed text is
            /// whatever that key holds.
            /// </summary>
            [DescriptionResourceKey("TemplateVO_Kinds_All")] All = 2
        }

        public virtual int SpecialNumber { get; set; }
        public virtual string BookNumber { get; set; }
        public virtual string Document { get; set; }
        public virtual string Note { get; set; }
        public virtual VoucherVO.VoucherKinds VoucherKind { get; set; }
        public virtual CostCenterKinds CostCenterKind { get; set; }
        public virtual bool IsPost { get; set; }
        /// <summary>1 marks the default type of its voucher kind.</summary>
        public virtual int IsDefault { get; set; }
        public virtual int FormWidth { get; set; }
        public virtual int FormHeight { get; set; }
        public virtual byte[] ImageIco { get; set; }
        public virtual int IdNumber { get; set; }
        public virtual bool AutoFollowup { get; set; }
        public virtual bool LockFooterAccounts { get; set; }
        public virtual bool HideFooterAccounts { get; set; }
        public virtual bool PrintAfterSave { get; set; }
        public virtual bool PrintAfterSaveOnly { get; set; }
        public virtual bool BalancingEntryVoucher { get; set; }
        public virtual bool IgnoreLayoutDesign { get; set; }
        public virtual int HeaderHeight { get; set; }
        public virtual int HeaderWidth { get; set; }
        public virtual int HeaderTop { get; set; }
        public virtual bool IsBranchMandatory { get; set; }
        public virtual bool LockWithPost { get; set; }
        public virtual bool ViewReturnInvoices { get; set; }
        /// <summary>The date a new voucher of this type starts with; not stored.</summary>
        public virtual DateTime VoucherDate { get; set; } = DateTime.Now;

        public virtual CurrencyVO Currency { get; set; }
        public virtual AccountVO AccountOpposite { get; set; }
        public virtual AccountVO AccountBank { get; set; }
        public virtual AccountVO AccountPDC { get; set; }
        public virtual AccountVO AccountDiscount { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual UserVO UserFollowup { get; set; }
        public virtual ControlVO FormControl { get; set; }

        /// <summary>
        /// These lists are created with every new instance, so code that builds a type in memory
        /// can add to them directly.
        /// </summary>
        public virtual IList<VoucherPropertyGridVO> VoucherPropertyGrid { get; set; } = new List<VoucherPropertyGridVO>();
        public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
        public virtual IList<VoucherPropertyTypeVO> VoucherPropertyTypes { get; set; } = new List<VoucherPropertyTypeVO>();
        public virtual IList<VoucherDefaultValueVO> VoucherDefaultValueList { get; set; } = new List<VoucherDefaultValueVO>();
    }

    /// <summary>One column of a voucher type's line grid.</summary>
    [Audited]
    public class VoucherPropertyGridVO : AppBaseEntity
    {
        public virtual string FieldId { get; set; }
        public virtual bool IsShow { get; set; }
        public virtual bool IsReadOnly { get; set; }
        public virtual int FieldWidth { get; set; }
        public virtual int SequenceOrder { get; set; }
        /// <summary>
        /// Back-reference to the owning type. Its map loads it lazily, so reading it from a loaded
        /// row fetches the type only when it is first used.
        /// </summary>
        public virtual VoucherPropertiesVO VoucherProperty { get; set; }
    }

    /// <summary>A payment type (cash, cheque...) a voucher type allows.</summary>
    public class VoucherPropertyTypeVO : AppBaseEntity
    {
        /// <summary>
        /// Uses the same enum that a voucher stores in its own VoucherType, so an allowed type can
        /// be compared directly with a voucher's payment type.
        /// </summary>
        public virtual VoucherVO.VoucherTypes VoucherType { get; set; }
        public virtual VoucherPropertiesVO VoucherProperty { get; set; }
    }

    /// <summary>A line a new voucher of the type starts with.</summary>
    [Audited]
    public class VoucherDefaultValueVO : AppBaseEntity
    {
        public virtual decimal Debit { get; set; }
        public virtual decimal Credit { get; set; }
        public virtual string Note { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    }

    /// <summary>
    /// Unlike the two maps below, this one derives from the name-mapping base rather than the
    /// id-only base.
    /// </summary>
    public class VoucherPropertyGridMap : EntityWithNameMapping<VoucherPropertyGridVO>
    {
        public VoucherPropertyGridMap()
        {
            // Grid rows go into the second-level cache in non-strict read-write mode: they are
            // shared across sessions, and an update invalidates the cached entry without locking,
            // so another session may briefly read the old layout.
            Cache.NonStrictReadWrite();
            Map(e => e.FieldId);
            Map(e => e.IsShow);
            Map(e => e.IsReadOnly);
            Map(e => e.FieldWidth);
            Map(e => e.SequenceOrder);
            // LazyLoad makes the parent type a proxy that is fetched only when first used, so
            // listing columns does not load every type.
            References(e => e.VoucherProperty, "VoucherProperty").LazyLoad();
        }
    }

    public class VoucherPropertyTypeMap : EntityWithIdMapping<VoucherPropertyTypeVO>
    {
        public VoucherPropertyTypeMap()
        {
            // The payment type is the only value stored besides the back-reference.
            Map(e => e.VoucherType);
            References(e => e.VoucherProperty, "VoucherProperty").LazyLoad();
        }
    }

    public class VoucherDefaultValueMap : EntityWithIdMapping<VoucherDefaultValueVO>
    {
        public VoucherDefaultValueMap()
        {
            // Debit and Credit are stored as entered. The references below use Cascade.None, so
            // saving a default line never saves or deletes its account, cost centre or customer,
            // and those must already be saved.
            Map(e => e.Debit);
            Map(e => e.Credit);
            Map(e => e.Note);
            References(e => e.Account, "Account").Cascade.None();
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
        }
    }
}
