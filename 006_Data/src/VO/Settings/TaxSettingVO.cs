using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Settings;

/// <summary>The tax settings: whether tax is on, and the date up to which entries are locked.</summary>
[Audited]
public class TaxSettingVO : AppBaseEntity
{
    public virtual bool TaxEnable { get; set; }
    public virtual DateTime LockTransactions { get; set; }
}

public class TaxSettingMap : EntityWithUserEditedMapping<TaxSettingVO>
{
    public TaxSettingMap()
    {
        Cache.NonStrictReadWrite();
        Map(e => e.TaxEnable);
        Map(e => e.LockTransactions);
    }
}
