/*
 * Manages users in the business layer. Persist encrypts the password, validates the user, fills in
 * a number and code, aligns menu visibility and item-group links, then merges the user through
 * UserDAO. GetCloneUser copies another user's permission sets into a new unsaved user. FormTabLoad
 * and GetFirstTimeFormTab keep a stored catalogue of forms and tabs, and give each user one
 * visibility entry per catalogue row. The login paths (user name and password, online user,
 * fingerprint) all end in SetUserLoginDetails. That method turns the positional rows from
 * GetUserLogin into company and branch data, registers the session, and writes static
 * AppBaseEntity settings. Several readers map DAO rows given as object arrays by column position,
 * so the column order in the DAO and here must match.
 */
using Business.Commons;
using Business.Online;
using Business.UserAccess;
using Data;
using Data.DAO;
using Data.DAO.RealEstate;
using Data.DAO.Store;
using Data.DAO.UserAccess;
using Data.Manager;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Store;
using Data.VO.UserAccess;
using Data.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace Business
{
    public class UserBE : BaseBE<UserVO>
    {
        /// <summary>
        /// Shared by most methods of this instance. GetCloneUser, GetUserLogin, the search overload
        /// of GetUserBy, GetUserRealEsates, GetBy and GetUserById create their own UserDAO for the
        /// main query instead.
        /// </summary>
        UserDAO dao = new UserDAO();

        /// <summary>
        /// Saves a new or existing user and returns whatever MergeAsync returns. The order of steps
        /// matters. Encryption comes first because validation checks PasswordEncrypt for
        /// uniqueness. Validation comes before Number and Code are filled, so a user with Code
        /// exactly empty is rejected even though a code would be assigned later.
        /// </summary>
        public async Task<string> Persist(UserVO user, IList<Data.VO.Store.StoreVO> groups)
        {
            // Only a non-empty plain password is encrypted. Otherwise PasswordEncrypt keeps the
            // value the VO already carried, so an edit without a new password leaves the stored
            // one as it was.
            if (!string.IsNullOrEmpty(user.Password))
            {
                user.PasswordEncrypt = DataEncryptor.EncryptString(user.Password);
            }

            // Throws BEException or Exception on the first failing rule, so nothing below runs and
            // nothing is merged.
            await validation(user);

            // Zero counts as unassigned. The value from getLastNumber is used as returned, with no
            // increment; GetCloneUser adds one to the same call.
            if (user.Number == 0)
                user.Number = await dao.getLastNumber();

            // When checkCode reports the code as taken, the code is replaced by the last number as
            // text. For example, if getLastNumber returns 17, Code becomes "17".
            if (await dao.checkCode(user))
            {
                var lastNumber = await dao.getLastNumber();
                user.Code = lastNumber.ToString();
            }

            // Hides a shown, non-report child menu whose parent entry in the same list is hidden.
            // For example, parent P with IsShow false and child C with IsShow true leaves C false.
            // The check reads the parent's flag as it is at that moment in the loop. A parent
            // hidden later in the same pass does not reach children already visited, so only one
            // level is applied per save.
            foreach (UserMenuVO um in user.UserMenu)
            {
                // A child whose parent has no entry in this user's list, or whose Menu is null,
                // keeps its own flag.
                if (um.IsShow == true && um.Menu?.Parent != null && um.Menu.MenuType != MenuVO.MenuTypes.Report && user.UserMenu.Any(o => o.Menu != null && o.Menu.Id == um.Menu.Parent.Id))
                {
                    // Same predicate as the Any above, so First always finds the parent entry
                    // here.
                    var findUserMenu = user.UserMenu.First(o => o.Menu != null && o.Menu.Id == um.Menu.Parent.Id);

                    if (!findUserMenu.IsShow)
                    {
                        um.IsShow = findUserMenu.IsShow;
                    }
                }
                // Set on every entry, including those the visibility check skipped.
                um.FetchUserMenu = 1;
            }

            // A null groups argument leaves the user's existing item-group links untouched. A
            // non-null list replaces them entirely, even when filtering leaves nothing.
            if (groups != null)
            {
                // Only groups flagged IsShow and of node type become links. For example, 5 groups
                // of which 2 are shown nodes give 2 UserItemGroupVO links.
                groups = (from o in groups
                          where o.IsShow == true && o.Type == Data.VO.Store.StoreVO.NodeTypes.Node
                          select o).ToList();


                IList<UserItemGroupVO> userItemGroups = new List<UserItemGroupVO>();

                foreach (var group in groups)
                {
                    UserItemGroupVO ItemGroup = new UserItemGroupVO();
                    ItemGroup.UserGroup = user;
                    ItemGroup.ItemGroup = group;
                    userItemGroups.Add(ItemGroup);
                }
                user.UserItemGroups = userItemGroups;
            }


            return await dao.MergeAsync(user);
        }



        /// <summary>
        /// Builds an unsaved user (default Id) that copies another user's menus, form tabs, item
        /// groups, follow-up users and a few cash and branch settings. Name, user name and password
        /// are not copied, so the caller must fill them before Persist.
        /// </summary>
        public async Task<UserVO> GetCloneUser(Guid userSourceId) {
            UserVO userCloned = new();
            UserVO userSource = await new UserDAO().GetUserById(userSourceId);
            // Replaces the source's menu list with the full item list from UserMenuBE, so the
            // clone gets one entry per menu item that call returns.
            userSource.UserMenu = await new UserMenuBE().GetMenuItems(userSource);

            // Each helper creates new link objects owned by the clone. The referenced entities
            // (menus, tabs, groups, seen users) are shared with the source, not copied.
            userCloned.FollowupUsers = CloneFollowupUsers(userSource.FollowupUsers, userCloned);
            userCloned.UserFormTabs = CloneUserFormTabs(userSource.UserFormTabs, userCloned);
            userCloned.UserItemGroups = CloneUserItemGroups(userSource.UserItemGroups, userCloned);
            userCloned.UserMenu = CloneUserMenus(userSource.UserMenu, userCloned);
            // One past the current last number. For example, a last number of 41 gives Number 42
            // and Code "42". Persist keeps this Number because it is non-zero.
            userCloned.Number = (await dao.getLastNumber()) + 1;
            userCloned.Code = userCloned.Number.ToString();
            userCloned.CashSale = userSource.CashSale;
            userCloned.CashShortage = userSource.CashShortage;
            userCloned.MaxDiscount = userSource.MaxDiscount;
            userCloned.Branch = userSource.Branch;
            
            // Detaches the loaded source from the data session after all reads, so later work on
            // the clone does not carry the source along with it.
            UserDAO.Evict(userSource);
            return userCloned;
        }

        /// <summary>
        /// Copies permission flags and names one to one in list order. The menu and user-type links
        /// are shared, and UserCurrent points to the clone. A null input list throws in the
        /// foreach.
        /// </summary>
        private IList<UserMenuVO> CloneUserMenus(IList<UserMenuVO> userMenus, UserVO userCloned) {
            IList<UserMenuVO> clonedUserMenus = new List<UserMenuVO>();
            foreach (var userMenu in userMenus) {

                var userMenuCloned = new UserMenuVO()
                {
                    LocalName = userMenu.LocalName,
                    EnglishName = userMenu.EnglishName,
                    Menu = userMenu.Menu,
                    UserTypeMenu = userMenu.UserTypeMenu,
                    IsShow = userMenu.IsShow,
                    AllowView = userMenu.AllowView,
                    AllowTranslation = userMenu.AllowTranslation,
                    AllowPrint = userMenu.AllowPrint,
                    AllowEdit = userMenu.AllowEdit,
                    AllowDelete = userMenu.AllowDelete,
                    AllowAll = userMenu.AllowAll,
                    AllowAdd = userMenu.AllowAdd,
                    UserCurrent = userCloned
                };

                clonedUserMenus.Add(userMenuCloned);
            }
            return clonedUserMenus;
        }

        /// <summary>
        /// Copies each item-group link with UserGroup set to the clone and ItemGroup shared with
        /// the source.
        /// </summary>
        private IList<UserItemGroupVO> CloneUserItemGroups(IList<UserItemGroupVO> userItemGroups, UserVO userCloned) {
            IList<UserItemGroupVO> clonedUserItemGroups = new List<UserItemGroupVO>();
            foreach (var userItemGroup in userItemGroups)
            {
                var userItemGroupCloned = new UserItemGroupVO()
                {
                    LocalName = userItemGroup.LocalName,
                    EnglishName = userItemGroup.EnglishName,
                    ItemGroup = userItemGroup.ItemGroup,
                    UserGroup = userCloned
                };

                clonedUserItemGroups.Add(userItemGroupCloned);
            }
            return clonedUserItemGroups;
        }

        /// <summary>
        /// Copies each form-tab entry with its visibility flag, pointing UserForm at the clone.
        /// FormTabItem stays the same catalogue row.
        /// </summary>
        private IList<UserFormTabVO> CloneUserFormTabs(IList<UserFormTabVO> userFormTabs, UserVO userCloned) {
            IList<UserFormTabVO> clonedUserFormTabs = new List<UserFormTabVO>();
            foreach (var userFormTab in userFormTabs)
            {
                var userFormTabCloned = new UserFormTabVO()
                {
                    LocalName = userFormTab.LocalName,
                    EnglishName = userFormTab.EnglishName,
                    FormTabItem = userFormTab.FormTabItem,
                    IsShow = userFormTab.IsShow,
                    UserForm = userCloned,
                };
                
                clonedUserFormTabs.Add(userFormTabCloned);
            }
            return clonedUserFormTabs;
        }

        /// <summary>
        /// Copies who the user follows: SeenUser stays the same user, and only the owner changes to
        /// the clone.
        /// </summary>
        private IList<FollowupUserVO> CloneFollowupUsers(IList<FollowupUserVO> followupUsers, UserVO userCloned) {
            IList<FollowupUserVO> clonedFollowupUsers = new List<FollowupUserVO>();
            foreach (var followupUser in followupUsers)
            {
                var followupUserCloned = new FollowupUserVO()
                {
                    LocalName = followupUser.LocalName,
                    EnglishName = followupUser.EnglishName,
                    SeenUser = followupUser.SeenUser,
                    OwnerUser = userCloned
                };
                
                clonedFollowupUsers.Add(followupUserCloned);
            }
            return clonedFollowupUsers;
        }

        /// <summary>
        /// Runs the checks in order and throws on the first failure. It also normalises the user:
        /// form tabs are de-duplicated, hidden accounts get a back-reference, and the online-user
        /// rules run. So even a failing call may have changed the VO up to that point.
        /// </summary>
        private async Task validation(UserVO user)
        {
            // Only an exactly empty string fails; a null LocalName passes this check.
            if(user.LocalName == string.Empty) 
                throw new BEException(string.Empty, BEException.MessageNumber.NameIsEmpty);

            // Email is optional, and only a non-empty address is format-checked.
            if (!string.IsNullOrEmpty(user.Email) && !user.Email.IsEmailAddressValid())
                throw new BEException(user.Name, BEException.MessageNumber.InValidEmailAddress);
            
            // As with LocalName, a null Code passes and only an empty string is rejected.
            if (user.Code == string.Empty)
                    throw new BEException(string.Empty, BEException.MessageNumber.FieldIsRequired);

            if(string.IsNullOrEmpty(user.UserName)) 
                throw new BEException(user.Name, BEException.MessageNumber.UserNameIsRequired);

            // Passing the user's own Id lets an existing user keep its name while another user
            // with the same name is refused.
            if (await dao.IsUserNameIsExist(user.UserName,user.Id))
                throw new BEException(string.Empty, BEException.MessageNumber.NameIsExist);

            // Compares ciphertexts, so it depends on EncryptString giving the same output for the
            // same password. Two users cannot share a password.
            if (await dao.IsPasswordIsExist(user.PasswordEncrypt,user.Id))
                throw new BEException(string.Empty, BEException.MessageNumber.PasswordIsExist);

            // Distinct uses UserFormTabVO's own equality, and the result replaces the collection
            // with a new list.
            user.UserFormTabs = user.UserFormTabs.Distinct().ToList();
            
            // Sets the owner on every hidden account so each one refers back to this user when
            // merged.
            foreach (UserAccountVO UserHiddenAccount in user.HiddenAccounts) {
                UserHiddenAccount.UserCurrent = user;
            }

            await new OnlineUserBE().Validation(user);

            // Only a non-empty fingerprint is checked against all stored fingerprints. A match
            // with the user's own Id is allowed, while the first match with another user throws
            // and ends the scan.
            if (user.Fingerprint != null && user.Fingerprint.Length > 0)
            {
                await GetUserByFingerprint(user.Fingerprint, (u) => {
                     if (user.Id != u.Id) { 
                        throw new System.Exception("Fingerprint is already registered with user: " + u.Name);
                     }
                     return Task.CompletedTask;
                });
            }
        }

        /// <summary>
        /// Encrypts the given password and looks up the user by the encrypted value, the same way
        /// the login overload of GetUserBy does.
        /// </summary>
        public async Task<UserVO> GetAuthorisedForWholeSale(string password)
        {
            string passwordEncrypt = DataEncryptor.EncryptString(password);
            return await dao.GetAuthorisedForWholeSale(passwordEncrypt);
        }

        /// <summary>
        /// Returns the user's form-tab visibility list, adding one entry for each catalogue row the
        /// user lacks. Calling GetFirstTimeFormTab first also stores any missing catalogue rows.
        /// </summary>
        public async Task<IList<UserFormTabVO>> FormTabLoad(UserVO user) {

            
           var formTabs = await GetFirstTimeFormTab();

            // The shortcut compares counts only. A user whose entry count equals the catalogue
            // size is returned as is, without checking which rows the entries point at.
            if (user.UserFormTabs != null && user.UserFormTabs.Count == formTabs.Count) {
                return user.UserFormTabs;
            }
                
            foreach (FormTabItemVO formTab in formTabs) {
                // Matching is by catalogue Id, so UserFormTabs must be non-null here, and new
                // entries are appended in catalogue order.
                if (!user.UserFormTabs.Any(o => o.FormTabItem.Id == formTab.Id)) {
                    UserFormTabVO UserFormTab = new();
                    UserFormTab.UserForm = user;
                    
                    // Parent rows such as the form entries have no TabId, so they take the shown
                    // default in the else branch.
                    if (formTab.TabId != null) {
                        // These default to hidden for new entries: the three user-filter tabs, the
                        // three item-movement filters, and every child of the TransactionsLock
                        // parent. For example, a new "Sale" entry under TransactionsLock starts
                        // with IsShow false.
                        if ((formTab.TabId.Equals("InvoiceUserFilter")) 
                            || (formTab.TabId.Equals("VoucherUserFilter")) 
                            || (formTab.TabId.Equals("OrderUserFilter"))
                            || (formTab.TabId.Equals("frmItemMovementDetails_Filter")) 
                            || (formTab.TabId.Equals("frmItemMovementSummary_Filter")) 
                            || (formTab.TabId.Equals("frmItemMovement_Filter")) || (formTab.Parent != null && formTab.Parent.FormId.Equals("TransactionsLock"))) {
                            UserFormTab.IsShow = false;
                        }
                        else {
                            UserFormTab.IsShow = true;
                        }
                    }
                    else {
                        UserFormTab.IsShow = true;
                    }

                    UserFormTab.FormTabItem = formTab;
                    UserFormTab.LocalName = formTab.LocalName;
                    UserFormTab.EnglishName = formTab.EnglishName;
                    user.UserFormTabs.Add(UserFormTab);
                }
            }

            return user.UserFormTabs;
        }

        public async Task<IList<UserFormTabVO>> GetUserFormTab(string formId, Guid userId) {
            return await dao.GetUserFormTab(formId, userId);
        }

        /// <summary>
        /// Loads the stored catalogue of forms and tabs and adds every fixed parent form and child
        /// tab that is missing. Parents are rows with a FormId, and children carry a TabId and a
        /// Parent. isToBeSaved starts false and is only ever set true. Once anything is added, each
        /// later PersistList check in this method stores the whole list again. The four earliest
        /// groups have no save check of their own, so their additions are stored at the first check
        /// after frmVoucherPost.
        /// </summary>
        private async Task<IList<FormTabItemVO>> GetFirstTimeFormTab() {
            IList<FormTabItemVO> formTabs = new List<FormTabItemVO>();
            formTabs = await dao.GetFormTab();

            bool isToBeSaved = false;

            // Each parent is built as a candidate. When the catalogue already has that FormId, the
            // stored row is used instead, so new tabs attach to the persisted parent rather than
            // to a duplicate.
            FormTabItemVO formParent = new FormTabItemVO();
            formParent.FormId = "frmLeaseItem";
            formParent.LocalName = "العقد";
            formParent.EnglishName = "Lease";

            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                // Single throws if the stored catalogue holds more than one row with this FormId.
                // This parent and the employee parent use Single, while the others use First.
                formParent = formTabs.Single(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            // tabAccounts and tabLinks appear under more than one parent. addFormTabItem matches
            // on TabId together with the parent's FormId, so each pair is its own row.
            FormTabItemVO formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabProperty";
            formTab.LocalName = "الوحده السكنية";
            formTab.EnglishName = "Property Unit";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabLease";
            formTab.LocalName = "عقد الايجار";
            formTab.EnglishName = "Lease Contract";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPayments";
            formTab.LocalName = "الدفعات";
            formTab.EnglishName = "Payments";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabAccounts";
            formTab.LocalName = "حسابات";
            formTab.EnglishName = "Accounts";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabCkeckOut";
            formTab.LocalName = "إنهاء العقد";
            formTab.EnglishName = "CkeckOut";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "btnLeaseCreate";
            formTab.LocalName = "إنشاء العقد";
            formTab.EnglishName = "Lease Create";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabAdditionalFees";
            formTab.LocalName = "رسوم اضافية";
            formTab.EnglishName = "Additional Fees";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabLinks";
            formTab.LocalName = "ملفات";
            formTab.EnglishName = "Attachments";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);



            // Store item form. It uses First, so duplicate stored rows for it do not throw.
            formParent = new FormTabItemVO();
            formParent.FormId = "frmItem";
            formParent.LocalName = "المواد";
            formParent.EnglishName = "Store Item";
            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.First(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabGeneral";
            formTab.LocalName = "عام";
            formTab.EnglishName = "General";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabBalance";
            formTab.LocalName = "الارصدة";
            formTab.EnglishName = "Balance";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPrices";
            formTab.LocalName = "الاسعار";
            formTab.EnglishName = "Prices";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabAccounts";
            formTab.LocalName = "الحسابات";
            formTab.EnglishName = "Accounts";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabUnits";
            formTab.LocalName = "الوحدات";
            formTab.EnglishName = "Units";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPhoto";
            formTab.LocalName = "الصور";
            formTab.EnglishName = "Photo";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabLinks";
            formTab.LocalName = "ملفات";
            formTab.EnglishName = "Attachments";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);


            // Employee form. Like the lease form, it uses Single and throws on duplicate FormId
            // rows.
            formParent = new FormTabItemVO();
            formParent.FormId = "frmEmployeeItem";
            formParent.LocalName = "بطاقة الموظف";
            formParent.EnglishName = "Employee Item";

            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.Single(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageInfo";
            formTab.LocalName = "عام";
            formTab.EnglishName = "Info";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageOnceOff";
            formTab.LocalName = "البدلات/الحسومات الانية";
            formTab.EnglishName = "Once Off";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageSalaryElement";
            formTab.LocalName = "البدلات/الحسومات";
            formTab.EnglishName = "Salary Element";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageLinks";
            formTab.LocalName = "ملفات";
            formTab.EnglishName = "Attachments";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageDocuments";
            formTab.LocalName = "وثائق";
            formTab.EnglishName = "Documents";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageEmployeeDevelopment";
            formTab.LocalName = "المهارات";
            formTab.EnglishName = "Employee Development";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabVactionOrders";
            formTab.LocalName = "أوامر الاجازات";
            formTab.EnglishName = "Vaction Orders";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabSalary";
            formTab.LocalName = "الراتب";
            formTab.EnglishName = "Salary";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabOnceOffCalc";
            formTab.LocalName = "البدلات الانية";
            formTab.EnglishName = "Once Off Calc";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabOnline";
            formTab.LocalName = "عبر الإنترنت";
            formTab.EnglishName = "Online";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);


            // Posting form. Its children use form names as TabIds and carry the first save check
            // of the method.
            formParent = new FormTabItemVO();
            formParent.FormId = "frmPost";
            formParent.LocalName = "ترحيل";
            formParent.EnglishName = "Post";
            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.First(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "frmVoucherPost";
            formTab.LocalName = "ترحيل السندات";
            formTab.EnglishName = "Voucher Post";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            // First point where additions are written. It also stores any rows added by the lease,
            // item and employee groups above.
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "frmInvoicePost";
            formTab.LocalName = "ترحيل الفواتير";
            formTab.EnglishName = "Invoice Post";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }



            // The TabIds under this parent are the filter entries that FormTabLoad hides by
            // default for new user entries.
            formParent = new FormTabItemVO();
            formParent.FormId = "ReportUserFilter";
            formParent.LocalName = "إلزام البحث عن طريق المستخدم";
            formParent.EnglishName = "Obligation to search by user";
            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.First(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "InvoiceUserFilter";
            formTab.LocalName = "الفواتير";
            formTab.EnglishName = "Invoices";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "VoucherUserFilter";
            formTab.LocalName = "السندات";
            formTab.EnglishName = "Vouchers";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "OrderUserFilter";
            formTab.LocalName = "الطلبيات";
            formTab.EnglishName = "Orders";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "frmItemMovementDetails_Filter";
            formTab.LocalName = "تفصيل المادة";
            formTab.EnglishName = "Item Movement Details";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "frmItemMovementSummary_Filter";
            formTab.LocalName = "إجمالي المادة";
            formTab.EnglishName = "Item Movement Summary";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "frmItemMovement_Filter";
            formTab.LocalName = "حركة المادة";
            formTab.EnglishName = "Item Movement";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }



            // Contract management form. Its tabPageLinks child is distinct from the employee
            // form's one because the parents differ.
            formParent = new FormTabItemVO();
            formParent.FormId = "frmMaintenanceContract";
            formParent.LocalName = "إدارة العقود";
            formParent.EnglishName = "Contract Management";
            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.First(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "TabPageInfo";
            formTab.LocalName = "عام";
            formTab.EnglishName = "Info";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "TabPageMaintenanceKind";
            formTab.LocalName = "نوع الصيانة";
            formTab.EnglishName = "Maintenance Kind";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "TabPageCondition";
            formTab.LocalName = "الشروط";
            formTab.EnglishName = "Conditions";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabPageLinks";
            formTab.LocalName = "الروابط";
            formTab.EnglishName = "Attachments";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabItems";
            formTab.LocalName = "المواد";
            formTab.EnglishName = "Items";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabOrders";
            formTab.LocalName = "الطلبات";
            formTab.EnglishName = "Orders";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabInvoice";
            formTab.LocalName = "الفواتير";
            formTab.EnglishName = "Invoices";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "tabVoucher";
            formTab.LocalName = "الدفعات";
            formTab.EnglishName = "Payments";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }



            // FormTabLoad hides every child of this parent by default, because its check matches
            // on Parent.FormId rather than on each TabId.
            formParent = new FormTabItemVO();
            formParent.FormId = "TransactionsLock";
            formParent.LocalName = "قفل الجركات";
            formParent.EnglishName = "Transactions Lock";
            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.First(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "Receipt";
            formTab.LocalName = "سند قبض";
            formTab.EnglishName = "Voucher Receipt";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "Payment";
            formTab.LocalName = "سند صرف";
            formTab.EnglishName = "Voucher Payment";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "EntryVoucher";
            formTab.LocalName = "سند قيد";
            formTab.EnglishName = "Entry Voucher";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "Sale";
            formTab.LocalName = "فاتورة مبيع";
            formTab.EnglishName = "Sale Invoice";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "Purchase";
            formTab.LocalName = "فاتورة شراء";
            formTab.EnglishName = "Purchase Invoice";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "ReturnSale";
            formTab.LocalName = "مرتجع مبيع";
            formTab.EnglishName = "Return Sale";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "ReturnPurchase";
            formTab.LocalName = "مرتجع شراء";
            formTab.EnglishName = "Return Purchase";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }


            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "DeliveryNote";
            formTab.LocalName = "امر تسليم";
            formTab.EnglishName = "Delivery Note";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "GoodsReceiptNote";
            formTab.LocalName = "امر أستلام";
            formTab.EnglishName = "GoodsReceipt Note";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }



            // Attachment actions. The children are buttons rather than tabs, but they are stored
            // and shown per user the same way.
            formParent = new FormTabItemVO();
            formParent.FormId = "Attachments";
            formParent.LocalName = "المرفقات";
            formParent.EnglishName = "Attachments";
            if (formTabs.Any(o => o.FormId == formParent.FormId)) {
                formParent = formTabs.First(o => o.FormId == formParent.FormId);
            }
            else {
                isToBeSaved = true;
                formTabs.Add(formParent);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "btnAdd";
            formTab.LocalName = "إضافه";
            formTab.EnglishName = "Add";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "btnView";
            formTab.LocalName = "عرض";
            formTab.EnglishName = "View";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "btnDelete";
            formTab.LocalName = "حذف";
            formTab.EnglishName = "Delete";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            formTab = new FormTabItemVO();
            formTab.Parent = formParent;
            formTab.TabId = "btnScann";
            formTab.LocalName = "الماسح الضوئي";
            formTab.EnglishName = "Scann";
            addFormTabItem(ref formTabs, formTab, ref isToBeSaved);
            if (isToBeSaved) {
                await dao.PersistList(formTabs);
            }

            return formTabs;
        }

        /// <summary>
        /// Adds the item only when no row has the same TabId under a parent with the same FormId,
        /// and then marks the list for saving. Parent rows built here never set TabId, so for them
        /// the TabId comparison fails and their null Parent is never read.
        /// </summary>
        private void addFormTabItem(ref IList<FormTabItemVO> formTabs, FormTabItemVO formTabItem, ref bool isToBeSaved) {
            if (formTabs.Count(o => o.TabId == formTabItem.TabId && o.Parent.FormId.Equals(formTabItem.Parent.FormId)) == 0) {
                isToBeSaved = true;
                formTabs.Add(formTabItem);
            }
        }

        /// <summary>
        /// Administrators cannot be deleted. For other users the menu items are loaded onto the VO
        /// first, so DeleteAsync receives them along with the user.
        /// </summary>
        public async Task<string> Delete(UserVO user)
        {
            if (user.UserType == UserVO.UserTypes.Administrator)
                throw new BEException(user.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty);

            user.UserMenu = await new UserMenuDAO().GetMenuItems(user, false);

            return await dao.DeleteAsync(user);
        }

        /// <summary>
        /// Turns the DAO's positional login data into a four-entry list: company, auto-translate
        /// flag, decimal fraction and branch. SetUserLoginDetails reads it by those indexes. Slot 3
        /// of the DAO data is the auto-post flag, which goes straight into static
        /// AppBaseEntity.IsAutoPost instead of the result. The DAO's branch comes from slot 4.
        /// </summary>
        public async Task<ArrayList> GetUserLogin(CurrencyVO.Types localCurrency, Guid userId)
        {
            IList t = await new UserDAO().GetUserLogin(localCurrency, userId);

            ArrayList result = new();
            int CELL = 0;
            
            BranchVO comapny = new BranchVO();
            // The company row holds 19 columns in a fixed order: 10 company fields, then 9 contact
            // fields. Each cast assumes that type at that position. When slot 0 is not an object
            // array, an empty BranchVO is still added so the later indexes stay aligned.
            if (t[CELL] is object[] row) {
                byte ItemCELL = 0;

                comapny.Id = (Guid)row[ItemCELL++];
                comapny.Code = (string)row[ItemCELL++];
                comapny.Number = (int)row[ItemCELL++];
                comapny.LocalName = (string)row[ItemCELL++];
                comapny.EnglishName = (string)row[ItemCELL++];
                comapny.ImageIco = (byte[])row[ItemCELL++];

                // Convert.ToBoolean accepts numeric and string forms as well as bool, unlike the
                // direct casts around it.
                comapny.HeaderFull = Convert.ToBoolean(row[ItemCELL++]);
                comapny.TaxAgent = (string)row[ItemCELL++];
                comapny.TaxAgentNumber = (string)row[ItemCELL++];
                comapny.TaxNumber = (string)row[ItemCELL++];

                comapny.Contact = new ContactVO() {
                    LocalName = (string)row[ItemCELL++],
                    EnglishName = (string)row[ItemCELL++],
                    HomeAdrees = (string)row[ItemCELL++],
                    WorkAdrees = (string)row[ItemCELL++],
                    LandPhone = (string)row[ItemCELL++],
                    CellPhone = (string)row[ItemCELL++],
                    Email = (string)row[ItemCELL++],
                    Fax = (string)row[ItemCELL++],
                    WebSite = (string)row[ItemCELL++],
                };
            }
            result.Add(comapny);
            // CELL advances after every slot, whether or not a value was read, so each later read
            // keeps its fixed position.
            CELL++;

            bool IsAutoTranslater = false;
            if (t[CELL] != null) {
                IsAutoTranslater = (bool)t[CELL];
            }
            result.Add(IsAutoTranslater);
            CELL++;

            // Two decimals unless the DAO returns a value. For example, a stored 3 gives Fraction
            // 3, and a null keeps 2.
            Int32 Fraction = 2;
            if (t[CELL] != null) {
                Fraction = (Int32)t[CELL];
            }
            result.Add(Fraction);
            CELL++;
            
            // Only written when present. Otherwise the static keeps whatever an earlier login set,
            // and nothing is added to the result here.
            if (t[CELL] != null) {
                AppBaseEntity.IsAutoPost = (bool)t[CELL];
            }
            CELL++;

            BranchVO branch = null;
            // No branch row, or a row whose Id column is null, yields a null branch in the result.
            // Otherwise 5 columns are read in order, and IsBranchEnabled is forced to false.
            if (t[CELL] is object[] obl && obl[0] != null)
            {
                branch = new BranchVO();
                byte ItemCELL = 0;

                branch.Id = (Guid)obl[ItemCELL++];
                branch.Code = (string)obl[ItemCELL++];
                branch.LocalName = (string)obl[ItemCELL++];
                branch.EnglishName = (string)obl[ItemCELL++];

                branch.IsBranchEnabled = false;

                branch.ImageIco = (byte[])obl[ItemCELL++];
            }
            result.Add(branch);

            return result;
        }

        /// <summary>
        /// Returns the main groups for the code and kind, with IsShow set true for each group
        /// linked to the user. Unlinked groups keep the IsShow value the DAO loaded. A user with no
        /// links gets the list exactly as loaded. Persist's groups filter reads this same IsShow
        /// flag.
        /// </summary>
        public async Task<IList<Data.VO.Store.StoreVO>> GetGroupsForUser(string code, Data.VO.Store.StoreVO.Kinds kind, UserVO user)
        {
            IList<Data.VO.Store.StoreVO> groups =  await new StoreDAO().GetMainBy(code, kind);

            IList<UserItemGroupVO> userGroups = await dao.GetUserItemGroupBy(user);
            if (userGroups.Count == 0)
            {
                return groups;
            }

            // Compares every group with every link by Id, so the cost grows with the number of
            // groups times the number of links.
            foreach (var group in groups)
            {
                foreach (var uG in userGroups)
                {
                    if (uG.ItemGroup.Id == group.Id)
                    {
                        group.IsShow = true;
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// Users whose user name, number or name contains the text (of the current user's branch when
        /// it has one), less the excluded ids; with addBlank an empty entry comes first.
        /// </summary>
        public async Task<IList<UserVO>> GetUserBy(string searchText, IList<Guid> excludedIds = null, bool addBlank = false)
        {
            // Exclusion happens in memory after the DAO search. A null excludedIds keeps every
            // user returned.
            var list = (await new UserDAO().GetUsers(searchText)).Where(u => excludedIds == null || !excludedIds.Contains(u.Id)).ToList();
            // The blank entry is inserted after filtering, so it is never removed by the exclusion
            // list.
            if (addBlank)
                list.Insert(0, new UserVO());
            return list;
        }

        /// <summary>
        /// Returns null when no user matches the name and encrypted password, and in that case no
        /// session state is touched. A match runs SetUserLoginDetails, which sets the session and
        /// static settings.
        /// </summary>
        public async Task<UserVO> GetUserBy(string username, string password)
        {
            try
            {
                string passwordEncrypt = DataEncryptor.EncryptString(password);
                UserVO user = await dao.GetUserBy(username, passwordEncrypt);
                if (user == null)
                {
                    return null;
                }
                await SetUserLoginDetails(user);
                
                return user;
            }
            catch (Exception ex)
            {
                // Logs with a new empty UserVO as context, since no user is known at this point,
                // and then rethrows to the caller.
                await new RepositoryBase().loggErrorMessage(new UserVO(), "Login failed", ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// Always asks for local-currency login data. The indexes read here must match the order
        /// GetUserLogin adds entries. Session LogIn runs before the static translate and fraction
        /// settings are updated.
        /// </summary>
        private async Task SetUserLoginDetails(UserVO user)
        {
            CurrencyVO.Types localCurrency = CurrencyVO.Types.Local;
            ArrayList arrayList = await GetUserLogin(localCurrency, user.Id);
            
            user.Company = (BranchVO)arrayList[0];
            bool IsAutoTranslater = (bool)arrayList[1];
            int Fraction = (int)arrayList[2];
            user.Branch = (BranchVO)arrayList[3];
            
            Data.CommonMethods.UserSessionManager.LogIn(user, IsAutoTranslater, Fraction);

            AppBaseEntity.IsAutoTranslater = IsAutoTranslater;
            AppBaseEntity.Fraction = Fraction;
        }

        /// <summary>
        /// A management online user logs in as its linked user, and every other kind logs in as the
        /// admin user from the DAO. Either way the full login details are applied, so Management
        /// must be set for management users.
        /// </summary>
        public async Task<UserVO> OnlineUserLogIn(OnlineUserVO userOnline) {
            UserVO user;
            if (userOnline.UserKind == OnlineUserVO.OnlineUserKind.Management) {
                user = userOnline.Management;
            }
            else {
                user = await dao.GetAdminUser();
            }
            await SetUserLoginDetails(user);
            return user;
        }

        /// <summary>
        /// Returns the user's stored real-estate links plus an unsaved link for each real estate
        /// the user lacks. For example, with 3 real estates and 1 existing link, it returns 3
        /// entries, 2 of them new.
        /// </summary>
        public async Task<IList<UserRealEsateVO>> GetUserRealEsates(UserVO user)
        {
            IList<UserRealEsateVO> userRealEsates = await new UserDAO().GetUserRealEsates(user);

            await UserRealEsateAppend(userRealEsates, user);

            return userRealEsates;
        }

        private async Task UserRealEsateAppend(IList<UserRealEsateVO> userRealEsates, UserVO user)
        {
            IList<RealEstateVO> realEstates = await new RealEstate.RealEstateBE().GetAllForDropDownList(String.Empty, false, null);
            foreach (RealEstateVO realEstate in realEstates)
            {
                // Matching is by RealEstate Id, so each stored link needs its RealEstate loaded.
                if (!userRealEsates.Any(o => o.RealEstate.Id == realEstate.Id))
                {
                    UserRealEsateVO userRealEsate = new UserRealEsateVO();
                    userRealEsate.RealEstate = realEstate;
                    userRealEsate.UserRealEstate = user;
                    userRealEsates.Add(userRealEsate);
                }
            }
        }

        /// <summary>
        /// Each row has 7 columns in order: Id, code, two names, user name, and the branch's two
        /// names. Convert.ToString turns null into an empty string. The BranchVO here carries names
        /// only, with no Id.
        /// </summary>
        public async Task<IList<UserVO>> GetBy(string code)
        {
            IList t = await new UserDAO().GetBy(code);
            IList<UserVO> result = new List<UserVO>();

            int CELL = 0;

            foreach (object[] row in t)
            {
                // Resets the column index for each row, so every row is read from column 0.
                CELL = 0;

                UserVO user = new UserVO();
                user.Id = (Guid)row[CELL++];
                user.Code = Convert.ToString(row[CELL++]);
                user.LocalName = Convert.ToString(row[CELL++]);
                user.EnglishName = Convert.ToString(row[CELL++]);
                user.UserName = Convert.ToString(row[CELL++]);
                user.Branch = new BranchVO();
                user.Branch.LocalName = Convert.ToString(row[CELL++]);
                user.Branch.EnglishName = Convert.ToString(row[CELL++]);

                result.Add(user);
            }
            return result;
        }

        /// <summary>
        /// Decrypts the stored passwords back into the plain Password fields of the user and its
        /// online user. Persist then re-encrypts Password on save, so the two match after an
        /// unchanged round trip.
        /// </summary>
        public async Task<UserVO> GetUserById(Guid id) {
            var user = await new UserDAO().GetUserById(id);
            if (!string.IsNullOrEmpty(user.PasswordEncrypt))
            {
                user.Password = DataEncryptor.DecryptString(user.PasswordEncrypt);
            }
            if (!string.IsNullOrEmpty(user.OnlineUser?.PasswordEncrypt))
            {
                user.OnlineUser.Password = DataEncryptor.DecryptString(user.OnlineUser.PasswordEncrypt);
            }
            return user;
        }

        /// <summary>
        /// Returns normally when the encrypted password checks out for the order, and throws
        /// UnauthorizedAccessException otherwise.
        /// </summary>
        public async Task CheckRepPassword(OrderVO order, string password) {

            string passwordEncrypt = DataEncryptor.EncryptString(password);

            bool isValid = await dao.CheckRepPassword(order, passwordEncrypt);
            if (!isValid) {
                throw new UnauthorizedAccessException("Invalid representative password");
            }
        }


        /// <summary>
        /// Scans every stored fingerprint. For each match it reloads that user through the DAO and
        /// applies the login details. With several matches, the last one is returned, and session
        /// LogIn has run once per match. No match throws UnauthorizedAccessException.
        /// </summary>
        public async Task<UserVO> GetUserByFingerprint(Image capturedFingerprint) {

            UserVO user = null;

            await GetUserByFingerprint(capturedFingerprint, async (u) => {
                // Uses the DAO directly, so unlike this class's GetUserById the plain Password
                // fields are not decrypted.
                user = await dao.GetUserById(u.Id);
                await SetUserLoginDetails(user);
            });

            if (user == null) {
                throw new UnauthorizedAccessException("No user found with the provided fingerprint");
            }
            return user;
        }


        /// <summary>
        /// Runs onFind for every user whose non-empty fingerprint matches, awaiting each call in
        /// turn. It does not stop at the first match unless the callback throws.
        /// </summary>
        private async Task GetUserByFingerprint(Image capturedFingerprint, Func<UserVO, Task> onFind) {
            IList<UserVO> userFingerprintList = await GetUserFingerprintList();
            IFingerprintManager fingerprintManager = new FingerprintManager(null);

            foreach (var userFingerprint in userFingerprintList)
            {
                if (userFingerprint.Fingerprint != null && userFingerprint.Fingerprint.Length > 0 && fingerprintManager.CompareFingerprints(capturedFingerprint, userFingerprint.Fingerprint))
                {
                    await onFind(userFingerprint);
                }
            }
        }

        /// <summary>
        /// Returns without reading stored fingerprints when the capture is null or empty. Otherwise
        /// it scans like the image overload, and validation relies on this path.
        /// </summary>
        private async Task GetUserByFingerprint(Byte[] capturedFingerprint, Func<UserVO, Task> onFind) {
            if((capturedFingerprint == null) || (capturedFingerprint.Length ==0 ))
                return;
            IList<UserVO> userFingerprintList = await GetUserFingerprintList();
            IFingerprintManager fingerprintManager = new FingerprintManager(null);

            foreach (var userFingerprint in userFingerprintList) {
                if (userFingerprint.Fingerprint != null && userFingerprint.Fingerprint.Length > 0 && fingerprintManager.CompareFingerprints(capturedFingerprint, userFingerprint.Fingerprint)) {
                        await onFind(userFingerprint);
                }
            }
        }

        /// <summary>
        /// Each row has 5 columns: Id, code, two names and the fingerprint bytes. Users without a
        /// fingerprint are kept here and are skipped by the length checks in the scans.
        /// </summary>
        private async Task<IList<UserVO>> GetUserFingerprintList()
        {
            IList t = await dao.GetUserFingerprintList();
            IList<UserVO> result = new List<UserVO>();
            int CELL = 0;
            foreach (object[] row in t)
            {
                CELL = 0;
                UserVO user = new UserVO();
                user.Id = (Guid)row[CELL++];
                user.Code = Convert.ToString(row[CELL++]);
                user.LocalName = Convert.ToString(row[CELL++]);
                user.EnglishName = Convert.ToString(row[CELL++]);
                user.Fingerprint = (Byte[])row[CELL++];
                result.Add(user);
            }
            return result;
        }
    }
}
