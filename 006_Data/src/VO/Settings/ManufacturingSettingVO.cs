using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Settings;

/// <summary>The manufacturing settings row; a new one stands in while none is saved.</summary>
[Audited]
public class ManufacturingSettingVO : AppBaseEntity
{
}

public class ManufacturingSettingMap : EntityWithUserEditedMapping<ManufacturingSettingVO>
{
    public ManufacturingSettingMap()
    {
        Cache.NonStrictReadWrite();
    }
}
