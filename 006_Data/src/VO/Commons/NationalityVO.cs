using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Commons
{
    /// <summary>
    /// A nationality of employees, customers and representatives; audited.
    /// </summary>
    [Audited]
    public class NationalityVO : AppBaseEntityWithCode
    {
    }

    public class NationalityMap : EntityWithNameAndUserEditedMapping<NationalityVO>
    {
        public NationalityMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
        }
    }
}
