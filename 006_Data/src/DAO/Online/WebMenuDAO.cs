/*
 * Reads web menu definitions and per-user menu rights, and builds the navigation list from HQL
 * whose WHERE clause is assembled from optional fragments. Each method binds a fragment's
 * parameter only in the case that added the fragment, because named parameters in the text and
 * bound values must match. Most results are raw object[] rows whose column order callers rely on.
 */
namespace Data.DAO.Online;
using Data.CommonMethods;
using Data.VO.Online;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static Data.VO.Online.WebMenuVO;

public class WebMenuDAO : RepositoryBase
{
	public object GetMenuBy(WebMenuVO.PageRoutes? pageRoute, string pageMode = null)
	{
		Guid guid;
		// A pageMode that parses as a Guid is cleared, so a Guid string passed as the mode leaves
		// the search by route alone.
		if (Guid.TryParse(pageMode, out guid)){ pageMode = string.Empty;}

		string pageModeCondition = string.Empty;
		if (!string.IsNullOrEmpty(pageMode))
		{
			pageModeCondition += " AND webMenu.PageMode = :pageMode";
		}

		// Returns one object[] of twelve columns: eight menu fields, then the parent's Id and
		// Visible, then the grandparent's. For top-level menus the left joins leave the ancestor
		// slots null, and no match gives null.
		IQuery query = Session.CreateQuery(
			$@"
            SELECT 
                webMenu.Id,
                webMenu.Code,
                webMenu.LocalName,
                webMenu.EnglishName,
                webMenu.ProjectModule,
                webMenu.PageRoute,
                webMenu.PageAccessType,
                webMenu.Visible,
                parent.Id,
                parent.Visible,
                grandparent.Id,
                grandparent.Visible
			FROM WebMenuVO as webMenu
                LEFT OUTER JOIN webMenu.Parent as parent
                LEFT OUTER JOIN parent.Parent as grandparent
			WHERE 
                webMenu.PageRoute = :pageRoute
                {pageModeCondition}
			")
			.SetParameter("pageRoute", pageRoute)
			.SetMaxResults(1);

			if (!string.IsNullOrEmpty(pageMode))
			{
				query.SetParameter("pageMode", pageMode);
			}
		return query
			.UniqueResult<object[]>();
	}

	public async Task<object> GetOnlineUserWebMenuBy(WebMenuVO.PageRoutes? pageRoute, string pageMode)
	{
		string pageModeCondition = string.Empty;
		if (!string.IsNullOrEmpty(pageMode))
		{
			pageModeCondition += " AND webMenu.PageMode = :pageMode";
		}
		// Uses the current user from OnlineUserSessionManager.CurrentOnlineUser. Unlike GetMenuBy,
		// a Guid-shaped pageMode still filters here. The cached result is an object[] of Id,
		// IsShow and the five Allow flags, or null.
		IQuery query = Session.CreateQuery(
			$@"
            SELECT 
                onlineUserWebMenu.Id,
                onlineUserWebMenu.IsShow,
                onlineUserWebMenu.AllowAdd,
                onlineUserWebMenu.AllowEdit,
                onlineUserWebMenu.AllowDelete,
                onlineUserWebMenu.AllowPrint,
                onlineUserWebMenu.AllowTranslation

            FROM OnlineUserWebMenuVO as onlineUserWebMenu
              LEFT JOIN onlineUserWebMenu.WebMenu as webMenu
              LEFT JOIN onlineUserWebMenu.OnlineUser as onlineUser
              
            WHERE 
                webMenu.PageRoute = :pageRoute
                AND onlineUser.Id = :onlineUserId
                {pageModeCondition}
              ")
			.SetParameter("pageRoute", pageRoute)
			.SetParameter("onlineUserId", OnlineUserSessionManager.CurrentOnlineUser.Id)
			.SetMaxResults(1)
			.SetCacheable(true);

			if (!string.IsNullOrEmpty(pageMode))
				query.SetParameter("pageMode", pageMode);

			return await query.UniqueResultAsync();
	}

    /// <summary>
    /// With no row limit, UniqueResultAsync expects at most one match. IsPageIdExist checks PageId
    /// uniqueness, which the string overload relies on.
    /// </summary>
    public async Task<WebMenuVO> GetWebMenuBy(Guid id)
    {
        return await Session.CreateQuery(
            @"

            FROM WebMenuVO as webMenu
			WHERE webMenu.Id = :id
			")
            .SetParameter("id", id)
            .UniqueResultAsync<WebMenuVO>();
    }

    public async Task<WebMenuVO> GetWebMenuBy(string pageId)
    {
        return await Session.CreateQuery(
            @"

            FROM WebMenuVO as webMenu
			WHERE webMenu.PageId = :pageId
			")
            .SetParameter("pageId", pageId)
            .UniqueResultAsync<WebMenuVO>();
    }

    public async Task<bool> IsPageIdExist(WebMenuVO webMenu)
    {
        int? result;
        string condition = string.Empty;

        // With an empty Id every menu is checked; otherwise the menu's own row is excluded, so
        // re-saving it does not collide.
        if (webMenu.Id != Guid.Empty)
        {
            condition = " AND webMenu.Id != :id";
        }

        IQuery query = Session.CreateQuery(
            $@"
            SELECT 1
            FROM WebMenuVO as webMenu
			WHERE 
                webMenu.PageId = :pageId
                {condition}
			")
			.SetParameter("pageId", webMenu.PageId);

			if (webMenu.Id != Guid.Empty)
                query.SetParameter("id", webMenu.Id);

            result = await query.UniqueResultAsync<int?>();

        return result.HasValue;
    }

    public async Task<bool> IsWebMenuExist(WebMenuVO webMenu)
    {
        int? result;
        string condition = string.Empty;

        if (webMenu.Id != Guid.Empty)
        {
            condition = " AND webMenu.Id != :id";
        }

        // The route check is narrowed by mode only when a mode is set. Route X with mode "edit"
        // clashes only with another X/edit row, while an empty mode clashes with any other menu on
        // route X.
        string pageMode = webMenu.PageMode;
        if (!string.IsNullOrEmpty(pageMode))
        {
            condition += " AND PageMode = :pageMode";
        }

            IQuery query = Session.CreateQuery(
                $@"
            SELECT 1
			FROM WebMenuVO as webMenu
			WHERE 
                webMenu.PageRoute = :pageRoute
                {condition}
			")
                .SetParameter("pageRoute", webMenu.PageRoute)
                .SetMaxResults(1);

            if (webMenu.Id != Guid.Empty)
                query.SetParameter("id", webMenu.Id);

            if (!string.IsNullOrEmpty(pageMode))
                query.SetParameter("pageMode", pageMode);

            result = await query.UniqueResultAsync<int?>();

        return result.HasValue;
    }
    
    public async Task<IList> GetNavMenu(IList<WebMenuVO.PageRoutes> pageRouteList = null, bool fetchPublicOnly = false, bool fetchHiddenMenu=false)
    {
        // fetchPublicOnly takes precedence over pageRouteList. With a route list, menus that have
        // no PageRoute are kept alongside the listed routes.
        string condition = string.Empty;
        if (fetchPublicOnly)
        {
            condition = " webMenu.PageAccessType IN (:pageAccessType)";
        }else if (pageRouteList != null && pageRouteList.Count > 0)
        {
            condition = " (webMenu.PageRoute IS NULL OR webMenu.PageRoute IN (:pageRouteList))";
        }

        string visibleCondition = string.Empty;
        // WHERE goes with whichever fragment comes first. Public-only with hidden menus excluded
        // gives "WHERE webMenu.Visible = :visible AND (parent IS NULL OR parent.Visible =
        // :visible) AND webMenu.PageAccessType IN (:pageAccessType)". With fetchHiddenMenu true it
        // becomes "WHERE webMenu.PageAccessType IN (...)", and with no filter at all there is no
        // WHERE.
        if (!fetchHiddenMenu)
        {
            visibleCondition = " WHERE webMenu.Visible = :visible AND (parent IS NULL OR parent.Visible = :visible)";
            if (!(string.IsNullOrEmpty(condition)))
            {

                condition = $" AND {condition}";
            }
        }
        else if (!string.IsNullOrEmpty(condition))
        {
            condition = $" WHERE {condition}";
        }

        // Each cached row has fifteen columns, ten from the menu and then five from its parent,
        // ordered by menu Number.
        IQuery query = Session.CreateQuery(
	        $@"
            SELECT
                webMenu.Id, webMenu.Code, webMenu.LocalName, webMenu.EnglishName, webMenu.PageId
                ,webMenu.ProjectModule,webMenu.PageRoute, webMenu.PageMode, webMenu.ExternalLink, webMenu.IconCssClass
                ,parent.Id, parent.Code, parent.LocalName, parent.EnglishName, parent.PageId
            FROM WebMenuVO as webMenu
                LEFT OUTER JOIN webMenu.Parent as parent
                            
                {visibleCondition}
                {condition}
            Order BY webMenu.Number
        ")
		.SetCacheable(true);

		if (!fetchHiddenMenu)
		{
			query.SetParameter("visible", true);
		}
		if (fetchPublicOnly)
		{
			// Public-only means pages marked Public or Both.
			query.SetParameterList("pageAccessType", new List<WebMenuVO.PageAccessTypes>
			{
				WebMenuVO.PageAccessTypes.Public,
				WebMenuVO.PageAccessTypes.Both
			});
		}
		else if (pageRouteList != null && pageRouteList.Count > 0)
		{
			query.SetParameterList("pageRouteList", pageRouteList);
		}

		return await query.ListAsync();
	}
    public async Task<string> MakeAllWebMenusVisible()
    {
        // The subquery makes this all-or-nothing: menus are made visible only when none is visible
        // now. With 30 menus all hidden, 30 rows update; if even one is visible, nothing changes
        // and the skip message is returned.
        int updated = await Session.CreateQuery(
            @"
        UPDATE WebMenuVO as webMenu
        SET webMenu.Visible = :visible
        WHERE 
            (SELECT COUNT(*) FROM WebMenuVO v WHERE v.Visible = :visible) = 0
    ")
            .SetParameter("visible", true)
            .ExecuteUpdateAsync();

        return updated > 0
            ? $"{updated} web menu(s) have been made visible."
            : "Update skipped: not all web menu records are hidden.";
    }


}
