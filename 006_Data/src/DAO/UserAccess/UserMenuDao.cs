/*
 * Reads a user's menu entries and the permission flags stored on them through NHibernate, plus the
 * menu sets kept per user type. Menu lists come sorted by menu number, then by menu type. Entries
 * without a menu are dropped in memory after loading. The permission lookups use the current user
 * from AppBaseEntity, and admins skip the database entirely.
 */
using Data.DAO.UserAccess;
using Data.VO.UserAccess;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.UserAccess
{
    public class UserMenuDAO : RepositoryBase
    {

        /// <summary>
        /// The left join can leave Menu null, so such entries are filtered out after loading.
        /// isReadOnly decides whether the loaded entities are change-tracked.
        /// </summary>
        public async Task<IList<UserMenuVO>> GetMenuItems(UserVO user, bool isReadOnly = false)
        {
            return (await Session.CreateQuery(@"
			FROM UserMenuVO as u
			LEFT JOIN FETCH u.UserCurrent as user
			LEFT JOIN FETCH u.Menu as menu

			WHERE
			user.Id = :userId
			Order BY  menu.Number,menu.MenuType ASC
			").SetParameter("userId", user.Id).SetReadOnly(isReadOnly).ListAsync<UserMenuVO>()).Where(o => o.Menu != null).ToList();
        }


        public async Task<IList<UserMenuVO>> GetMenuItemsForLogIn(UserVO user)
        {
            // Runs on the session from GetSessionForAsyncOperation instead of the shared Session,
            // and drops menuless entries both in the HQL and again in memory.
            return (await (await GetSessionForAsyncOperation()).CreateQuery(@"
			FROM UserMenuVO as u
			LEFT JOIN FETCH u.UserCurrent as user
			LEFT JOIN FETCH u.Menu as menu

			WHERE
			user.Id = :userId
            AND u.Menu <> NULL
			Order BY  menu.Number,menu.MenuType ASC
			").SetParameter("userId", user.Id).SetReadOnly(true).ListAsync<UserMenuVO>()).Where(o => o.Menu != null).ToList(); ;
        }

        public async Task<IList<MenuVO>> GetMenu(UserVO user)
        {

            // Keeps only entries with IsShow true and returns their Menu objects in menu order;
            // these entities are not loaded read-only.
            return (await Session.CreateQuery(@"
			FROM UserMenuVO as userMenu
			LEFT JOIN FETCH userMenu.UserCurrent as u
            LEFT JOIN FETCH userMenu.Menu as menu
			WHERE
			u.Id = :userId
			AND userMenu.IsShow = :show
            Order BY  menu.Number,menu.MenuType ASC
			").SetParameter("userId", user.Id).SetParameter("show", true).ListAsync<UserMenuVO>()).Where(o => o.Menu != null).Select(o => o.Menu).ToList();
        }

        /// <summary>
        /// The four flags passed in are the defaults. They come back unchanged for admins, for an
        /// empty formID, or when no menu entry matches.
        /// </summary>
        public async Task<(bool isAllowEdit, bool isAllowPrint, bool isAllowView, bool isAllowAdd)> GetUserMenuPermission(string formID, bool isAllowEdit, bool isAllowPrint, bool isAllowView, bool isAllowAdd)
        {
            if (AppBaseEntity.Instance.UserCurrentStatic.UserType == UserVO.UserTypes.Admin)
                return (isAllowEdit, isAllowPrint, isAllowView, isAllowAdd);

            Guid propertyID = Guid.Empty;
            string conditonPorpertyId = string.Empty;
            string formIdCondition = string.Empty;
            // A formID that parses as a Guid is matched against PropertyID; any other non-empty
            // text, for example "Sales", is matched against FormID.
            if (Guid.TryParse(formID, out propertyID))
            {
                conditonPorpertyId = "AND menu.PropertyID = :propertyID";
            }
            else if (!string.IsNullOrEmpty(formID))
            {
                formIdCondition = "AND menu.FormID = :formId";
            }
            else
            {
                return (isAllowEdit, isAllowPrint, isAllowView, isAllowAdd);
            }
            // Only the fixed clause strings above are spliced into the HQL, and user values travel
            // as parameters.
            var query = Session.CreateQuery($@"
            SELECT userMenu.AllowEdit,userMenu.AllowPrint,userMenu.AllowView, userMenu.AllowAdd

			FROM UserMenuVO as userMenu
			LEFT JOIN userMenu.UserCurrent as u
            LEFT JOIN userMenu.Menu as menu
			WHERE
			u.Id = :userId
			{conditonPorpertyId}
            {formIdCondition}
			")
            .SetParameter("userId", AppBaseEntity.Instance.UserCurrentStatic.Id)
            .SetMaxResults(1);
            // Each parameter is bound only when its clause is in the query text, since NHibernate
            // rejects a named parameter the query does not contain.
            if (!string.IsNullOrEmpty(conditonPorpertyId))
            {
                query.SetParameter("propertyID", propertyID);
            }
            if (!string.IsNullOrEmpty(formIdCondition))
            {
                query.SetParameter("formId", formID);
            }
            IList rows = await query.ListAsync();
            if (rows != null && rows.Count > 0)
            {
                // SetMaxResults(1) means this loop runs at most once.
                foreach (object[] row in rows)
                {
                    // Columns are read by position: 0 edit, 1 print, 2 view, 3 add. Changing the SELECT
                    // order shifts these indexes.
                    isAllowEdit = Convert.ToBoolean(row[0]);
                    isAllowPrint = Convert.ToBoolean(row[1]);
                    isAllowView = Convert.ToBoolean(row[2]);
                    isAllowAdd = Convert.ToBoolean(row[3]);
                }
            }
            return (isAllowEdit, isAllowPrint, isAllowView, isAllowAdd);
        }

        public async Task<UserMenuVO> GetCurrentUserMenuFor(string formId)
        {
            // Columns come back as add, edit, delete, the order the indexes below rely on.
            IList rows = await Session.CreateQuery(@"
            SELECT u.AllowAdd,u.AllowEdit,u.AllowDelete
			FROM UserMenuVO as u
			LEFT JOIN u.UserCurrent as user
			LEFT JOIN u.Menu as menu

			WHERE
			user.Id = :userId
			AND menu.FormID = :formId
			")
            .SetParameter("userId", AppBaseEntity.Instance.UserCurrentStatic.Id)
            .SetParameter("formId", formId)
            .SetReadOnly(true)
            .SetMaxResults(1)
            .ListAsync();
            // Stays null when the current user has no entry for this form.
            UserMenuVO accessTypeUserMenu = null;

            int i = 0;
            foreach (object[] row in rows)
            {
                i = 0;
                // The result is a new object holding only the three flags, not an entity loaded by
                // the session.
                accessTypeUserMenu = new UserMenuVO();
                accessTypeUserMenu.AllowAdd = Convert.ToBoolean(row[i++]);
                accessTypeUserMenu.AllowEdit = Convert.ToBoolean(row[i++]);
                accessTypeUserMenu.AllowDelete = Convert.ToBoolean(row[i++]);
            }
            return accessTypeUserMenu;
        }





    }



    public class UserTypeMenuDAO : RepositoryBase
    {
        public async Task<UserTypeMenuVO> GetById(Guid userTypeMenuId)
        {
            // Loads one user type menu with its UserMenus collection fetched in the same query.
            return (await Session.CreateQuery(@"
			FROM UserTypeMenuVO as userTypeMenu
			LEFT JOIN FETCH userTypeMenu.UserMenus as menu
			WHERE 
			userTypeMenu.Id = :userTypeMenuId
			Order BY  menu.Number,menu.MenuType ASC
			").SetParameter("userTypeMenuId", userTypeMenuId).UniqueResultAsync<UserTypeMenuVO>());
        }

        public async Task<UserTypeMenuVO> GetBy(UserVO.UserTypes userType)
        {
            // Finds the menu set for a user type, fetching each entry's menu so the ORDER BY can
            // use the menu's number and type.
            return (await Session.CreateQuery(@"
			FROM UserTypeMenuVO as userTypeMenu
			LEFT JOIN FETCH userTypeMenu.UserMenus as userMenu
			LEFT JOIN FETCH userMenu.Menu as menu
			WHERE 
			userTypeMenu.UserType = :userType
			Order BY  menu.Number,menu.MenuType ASC
			").SetParameter("userType", userType).UniqueResultAsync<UserTypeMenuVO>());
        }
    }
}
