/*
 * Maps the web menu entity's code, number, module, page, icon, link and visibility columns with
 * Fluent NHibernate, and ties each item to an optional parent item.
 */
using Data.Mapping;
using Data.VO.UserAccess;
using FluentNHibernate.Mapping;
using System.Linq;

namespace Data.VO.Online
{
    public class WebMenuMap : EntityWithNameMapping<WebMenuVO>
    {

        public WebMenuMap()
        {

            Map(x => x.Code);

            Map(x => x.Number);

            Map(x => x.ProjectModule);

            Map(x => x.PageId);

            Map(x => x.PageRoute);

            Map(x => x.PageMode);

            Map(x => x.PageAccessType);

            Map(x => x.IconCssClass);

            Map(x => x.ExternalLink);

            Map(x => x.Visible);

            // The parent row is joined into the same query that loads the item, not fetched
            // afterwards.
            References(x => x.Parent, "Parent").Not.LazyLoad().Fetch.Join();

        }

    }
}
