/*
 * Reads menu entries through HQL queries: the full ordered list, a single entry by Id or by
 * FormID, a name search within one menu type, the children of a parent entry, and the next free
 * Number. All the queries except GetMenuForLogin run on the shared Session from RepositoryBase.
 * GetMenuForLogin takes its session from GetSessionForAsyncOperation and always loads read-only.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO;
using Data.VO.UserAccess;
using NHibernate;
using NHibernate.Criterion;

namespace Data.DAO.UserAccess;

public class MenuDAO : RepositoryBase
{
    /// <summary>
    /// Results are sorted by Number, then by MenuType descending. With isReadOnly false the loaded
    /// entries stay tracked, so later changes to them can be saved.
    /// </summary>
    public async Task<IList<MenuVO>> GetMenu(bool isReadOnly = false)
    {
        return await Session.CreateQuery(
                   @"
			FROM MenuVO as menu

			Order BY  menu.Number, menu.MenuType DESC
			").SetReadOnly(isReadOnly)
                   .ListAsync<MenuVO>();
    }

    public async Task<IList<MenuVO>> GetMenuForLogin()
    {
        return await (await GetSessionForAsyncOperation()).CreateQuery(
                   @"
			FROM MenuVO as menu

			Order BY  menu.Number, menu.MenuType DESC
			").SetReadOnly(true)
                   .ListAsync<MenuVO>();
    }

    public async Task<MenuVO> GetMenu(Guid menuId)
    {
        return await Session.CreateQuery(
                   @"
			FROM MenuVO as menu
			WHERE menu.Id=:id
			")
                   .SetParameter("id", menuId)
                   .UniqueResultAsync<MenuVO>();
    }

    public async Task<MenuVO> GetMenu(string formId)
    {
        return await Session.CreateQuery(
                   @"
			FROM MenuVO as menu
			WHERE menu.FormID=:formId
			")
                   .SetParameter("formId", formId)
                   .UniqueResultAsync<MenuVO>();
    }

    /// <summary>
    /// The code is wrapped as "%code%", so "acc" matches any local or English name containing
    /// "acc".
    /// </summary>
    public async Task<IList<MenuVO>> GetMenu(string code, MenuVO.MenuTypes menuType)
    {
        return await Session.CreateQuery(
                   @"
			FROM MenuVO as menu
			WHERE menu.MenuType = :menuType
            AND
            (
            menu.LocalName LIKE :code
			OR menu.EnglishName LIKE :code
            )
			Order BY  menu.Number,menu.MenuType ASC
			")
                   .SetParameter("code", $"%{code}%")
                   .SetParameter("menuType", menuType)
                   .ListAsync<MenuVO>();
    }

    /// <summary>
    /// Returns the highest Number plus one, e.g. 41 gives 42.
    /// </summary>
    public async Task<int> getLastNumber()
    {
        return await Session.CreateQuery(
                   @"
			SELECT MAX(menu.Number) FROM MenuVO as menu
			")
                   .SetMaxResults(1).UniqueResultAsync<int>() + 1;
    }

    /// <summary>
    /// The match is on the parent's Id, so the given menu only needs its Id set.
    /// </summary>
    public async Task<IList<MenuVO>> GetChildren(MenuVO menu)
    {
        return await Session.CreateQuery(
                   @"
			FROM MenuVO as menu
			WHERE menu.Parent.id = :menuId

			Order BY  menu.Number,menu.MenuType ASC
			")
                   .SetParameter("menuId", menu.Id)
                   .ListAsync<MenuVO>();
    }
}
