/*
 * Entity for a scheduled item price change. It holds a code, a number, an effective date, an
 * optional date when the change was applied, a status and a list of detail lines. A status text is
 * shown from the localized description of Status unless text has been set explicitly. The mapping
 * persists the header fields and an inverse detail collection. ItemsCount and the status text are
 * not mapped, so they are not persisted.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Data.VO.Store;

public class ItemPriceChangeVO : AppBaseEntity
{
    public enum CronExprission
    {
        Minutely,
        Hourly,
        Daily,
    }

    /// <summary>
    /// Each member's display text is looked up in LocalResources under the key on its attribute.
    /// Several of these keys are shared with other entities.
    /// </summary>
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum Statuses
    {
        [DescriptionResourceKey("Scheduled")]
        Scheduled,
        [DescriptionResourceKey("Changed")]
        Changed,
        [DescriptionResourceKey("OrderVO_DeliveredStatuses_Partially")]
        Partially,
        [DescriptionResourceKey("DocumentVO_Statuses_Cancel")]
        Cancelled
    }

    public virtual string Code { get; set; }
    public virtual int Number { get; set; }
    public virtual DateTime EffectDate { get; set; }
    public virtual DateTime? ChangedDate { get; set; }
    public virtual int ItemsCount { get; set; }
    public virtual Statuses Status { get; set; }

    private string _statusesDescrption;
    public virtual string StatusesDescrption
    {
        get
        {
            // Both null and an empty string fall back to the resource text for the current Status.
            // Setting an empty string therefore restores the default text.
            if (string.IsNullOrEmpty(_statusesDescrption))
                return DataHelper.GetDescriptionResource(Status);
            else return _statusesDescrption;
        }

        set
        {
            _statusesDescrption = value;
        }
    }

    public virtual IList<ItemPriceChangeDetailVO> ItemPriceChangeDetails { get; set; }
}

public class ItemPriceChangeMap : EntityWithNameAndCreatedDateMapping<ItemPriceChangeVO>
{
    public ItemPriceChangeMap()
    {
        Map(x => x.Code);
        Map(x => x.Number);
        Map(x => x.EffectDate);
        Map(x => x.ChangedDate);
        Map(x => x.Status);

        // Detail rows own the ItemPriceChange key, because the collection is inverse. They are
        // loaded eagerly, 50 owners per batch.
        HasMany(x => x.ItemPriceChangeDetails).KeyColumn("ItemPriceChange").Not
            .LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().BatchSize(50);
    }
}
