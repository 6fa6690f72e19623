/*
 * Stores a tax rate with its kind, percentage, active and default flags, e-invoicing category and
 * posting account; it is mapped with Fluent NHibernate and audited by Envers.
 */
using Data.Mapping;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A tax rate of one kind; one tax of each kind may be the default.
    /// </summary>
    [Audited]
    public class TaxVO : AppBaseEntityWithCode
    {
        /// <summary>
        /// Each kind is stored as its number and shown through the LocalResources text named on it.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum TaxKinds
        {
            [DescriptionResourceKey("TaxVO_TaxKinds_SaleTax")] SaleTax = 0,
            [DescriptionResourceKey("TaxVO_TaxKinds_PurchaseTax")] PurchaseTax = 1,
            [DescriptionResourceKey("TaxVO_TaxKinds_SalaryTax")] SalaryTax = 2,
            [DescriptionResourceKey("TaxVO_TaxKinds_PropertyTax")] PropertyTax = 3
        }

        public virtual TaxKinds TaxKind { get; set; }
        public virtual decimal PercentageTax { get; set; }
        /// <summary>
        /// New taxes start active; only an explicit false turns them off.
        /// </summary>
        public virtual bool IsActive { get; set; } = true;
        public virtual bool IsDefault { get; set; }
        /// <summary>Category code of the rate for e-invoicing, such as S for standard.</summary>
        public virtual string TaxCategory { get; set; }
        public virtual string Note { get; set; }
        public virtual AccountVO AccountTax { get; set; }
    }

    public class TaxMap : EntityWithNameMapping<TaxVO>
    {
        public TaxMap()
        {
            // Taxes are read through the second-level cache without locking, so other sessions may
            // briefly see a stale rate after an edit.
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.TaxKind);
            Map(e => e.PercentageTax);
            Map(e => e.IsActive);
            Map(e => e.IsDefault);
            Map(e => e.TaxCategory);
            Map(e => e.Note);
            References(e => e.AccountTax, "AccountTax").Cascade.None();
        }
    }
}
