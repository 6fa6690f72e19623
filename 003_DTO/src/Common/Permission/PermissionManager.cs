/*
 * Decides whether the user in UserSessionManager.CurrentUser may perform an ActionType on a form.
 * It looks up that user's menu entry for the form ID and returns the flag that matches the action.
 */
using System;
using System.Linq;
using Data.VO.UserAccess;
using Data.VO.Online;
using Data.CommonMethods;


namespace DTO.Common.Permission
{
    public class PermissionManager
    {
        public enum ActionType
        {
            View=0, Edit=1, Delete=2, Add=3, Print=4, Translation=5
        }
        
        public static bool CheckPermission(string formID, ActionType action)
        {
            // SingleOrDefault gives null when no entry matches and throws when two or more entries
            // share the form ID.
            var userMenu = UserSessionManager.CurrentUser.UserMenu
               .SingleOrDefault(o => o.Menu.FormID == formID);
            
            if(userMenu == null)
            {
                // Only a SuperAdmin with no matching entry is granted access; any other user gets
                // an exception rather than false.
                if(UserSessionManager.CurrentUser.UserType == Data.UserVO.UserTypes.SuperAdmin)
                    return true;
                throw new Exception("User Permissin can not be found");
            }

            switch(action)
            {
                case ActionType.View:
                    return userMenu.AllowView;
                case ActionType.Edit:
                    return userMenu.AllowEdit;
                case ActionType.Delete:
                    return userMenu.AllowDelete;
                case ActionType.Add:
                    return userMenu.AllowAdd;
                case ActionType.Print:
                    return userMenu.AllowPrint;
                case ActionType.Translation:
                    return userMenu.AllowTranslation;
                // Reached only by values outside the named members, such as (ActionType)6, and
                // denies them.
                default:
                    return false;
            }
        }
    }
}
