/*
 * Builds page addresses from a page value, an optional page mode and an optional Id. Templates()
 * scans the loaded assemblies that reference the Components assembly. It finds types that carry
 * both an attribute exposing a PageRoute property and one or more RouteAttribute templates, and
 * maps each page to those templates. Build takes the first template whose placeholders are exactly
 * the values supplied and fills them in; otherwise it joins the page project's route, group
 * routes, page name and values into a path. Every public overload goes through Build, and the
 * query variants append query strings to its result.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Data.VO.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using static Data.VO.Online.WebMenuVO;

namespace WebControls.Base
{
    /// <summary>The address of a page: the route of the component whose page attribute (PageInfo) names it, with the
    /// page mode and the Id (or "New") put in its {PageMode} and {Id}. A page no component routes to
    /// gets /Project/Groups/Page/Mode/Id from its PageProject.</summary>
    public static class RouteManager
    {
        /// <summary>
        /// Cache of the lookup with the assembly count it was built from; Count starts at 0, so the
        /// first call always builds it.
        /// </summary>
        static (int Count, ILookup<PageRoutes, string> Templates) routes;

        static ILookup<PageRoutes, string> Templates()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // A change in the number of loaded assemblies triggers a full rescan; types that fail
            // to load are dropped and the rest still count.
            if (routes.Count != assemblies.Length)
                routes = (assemblies.Length, assemblies.Where(a => a.GetReferencedAssemblies().Any(n => n.Name == typeof(RouteAttribute).Assembly.GetName().Name))
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>().ToArray(); } })
                    .SelectMany(t => t.GetCustomAttributes(true).Select(a => a.GetType().GetProperty("PageRoute")?.GetValue(a)).OfType<PageRoutes>()
                        .SelectMany(route => t.GetCustomAttributes<RouteAttribute>().Select(r => (Route: route, r.Template))))
                    .ToLookup(x => x.Route, x => x.Template));
            return routes.Templates;
        }

        static string Build(PageRoutes route, object pageMode, string id)
        {
            // Only non-null values take part, e.g. GetRouteNew with no mode gives given = {Id}, so
            // a template "/x/{Id:guid}" yields "/x/New".
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["PageMode"] = pageMode?.ToString(), ["Id"] = id };
            var given = values.Where(v => v.Value != null).Select(v => v.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var template in Templates()[route])
            {
                // The capture takes the name before any constraint or default, so {Id:guid} counts
                // as Id.
                var names = Regex.Matches(template, @"\{(\w+)[^}]*\}").Select(m => m.Groups[1].Value).ToHashSet(StringComparer.OrdinalIgnoreCase);
                // The names must match exactly, so a template with no placeholders is used only
                // when neither mode nor Id is given.
                if (names.SetEquals(given))
                    return Regex.Replace(template, @"\{(\w+)[^}]*\}", m => Uri.EscapeDataString(values[m.Groups[1].Value]));
            }
            // Fallback: with a project P, groups G1, page X, mode Edit and an Id, the path is
            // /P/G1/X/Edit/Id; without a project, only /X/... remains.
            var project = GetPageProject(route);
            var parts = new List<string>();
            if (project != null) parts.Add(project.ProjectRoute.ToString());
            parts.AddRange(project?.GroupRouteList?.Select(g => g.ToString()) ?? []);
            parts.Add(route.ToString());
            parts.AddRange(new[] { values["PageMode"], id }.Where(v => v != null).Select(Uri.EscapeDataString));
            return "/" + string.Join("/", parts);
        }

        public static string GetRoute(PageRoutes route, object pageMode = null) => Build(route, pageMode, null);
        /// <summary>
        /// The Guid is written in its default hyphenated form.
        /// </summary>
        public static string GetRoute(PageRoutes route, Guid id, object pageMode = null) => Build(route, pageMode, id.ToString());
        /// <summary>value is the Id when isId, else the page mode.</summary>
        public static string GetRoute(PageRoutes route, string value, bool isId, object pageMode = null) =>
            isId ? Build(route, pageMode, value) : Build(route, value ?? pageMode, null);
        /// <summary>
        /// "New" takes the Id's place, so a {PageMode}/{Id} template or the fallback path ends in
        /// New.
        /// </summary>
        public static string GetRouteNew(PageRoutes route, object pageMode = null) => Build(route, pageMode, "New");
        /// <summary>
        /// AddQueryString appends the escaped pairs with ? or &amp;, depending on whether the
        /// address already has a query.
        /// </summary>
        public static string GetRouteWithQuery(PageRoutes route, IDictionary<string, string> query, object pageMode = null) =>
            QueryHelpers.AddQueryString(GetRoute(route, pageMode), query);
        public static string GetRouteNewWithQuery(PageRoutes route, IDictionary<string, string> query, object pageMode = null) =>
            QueryHelpers.AddQueryString(GetRouteNew(route, pageMode), query);
    }
}
