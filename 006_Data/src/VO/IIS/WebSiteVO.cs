using Data.Mapping;

namespace Data.VO.IIS
{
    public class WebSiteVO : AppBaseEntity
    {
    }

    public class WebSiteMap : EntityWithNameMapping<WebSiteVO>
    {
        public WebSiteMap()
        {
        }
    }
}
