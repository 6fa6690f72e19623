using Data.Mapping;

namespace Data.VO.Commons
{
    /// <summary>A nationality of customers and employees.</summary>
    public class NationalityVO : AppBaseEntityWithCode
    {
    }

    public class NationalityMap : EntityWithNameAndUserEditedCreatedDateMapping<NationalityVO>
    {
        public NationalityMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
        }
    }
}
