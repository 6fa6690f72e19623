using Data.Mapping;

namespace Data.VO
{
    public class TranslationVO : AppBaseEntity
    {
    }

    public class TranslationMap : EntityWithNameMapping<TranslationVO>
    {
        public TranslationMap()
        {
        }
    }
}
