/*
 * Holds the list of fee items for either a grade or a price plan, told apart by Kind, and maps it
 * to its table together with its items.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;

namespace Data.VO.School
{
    /// <summary>
    /// The fee items of a grade (Individual) or a customer's price plan (Group); the grade is a
    /// customer account. Audited.
    /// </summary>
    [Audited]
    public class GradeFeeVO : AppBaseEntityWithCode
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("GradeFeesList")]
            Individual,
            [DescriptionResourceKey("PricePlan")]
            Group,
        }

        public virtual Kinds Kind { get; set; }
        public virtual CustomerSupplierVO Grade { get; set; }
        public virtual IList<GradeFeeItemVO> GradeFeeItems { get; set; } = new List<GradeFeeItemVO>();
    }

    public class GradeFeeMap : EntityWithNameAndUserEditedCreatedDateMapping<GradeFeeVO>
    {
        public GradeFeeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Kind);
            References(x => x.Grade, "Grade").Cascade.None().Not.LazyLoad();
            // Items load with the header, are saved and deleted with it, and come back in
            // ItemSequence order. Because the key is neither nullable nor updatable, an item stays
            // with the GradeFee it was created under.
            HasMany(e => e.GradeFeeItems).KeyColumn("GradeFee").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().OrderBy("ItemSequence");
        }
    }
}
