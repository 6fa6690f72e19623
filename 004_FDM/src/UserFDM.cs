/*
 * Facade for users. Most methods create a new UserBE, DAO or other business object per call and
 * return its awaited result. They cover user records, groups, menus, form tabs, company branding,
 * per-user property lists and waiter password checks. The only state is the cached FingerprintBE,
 * which getFingerprintManager creates lazily once a DigitalPersona library is found on disk;
 * otherwise that method falls back to a NullFingerprintManager. GetUserByFingerprint does not use
 * that cache and goes through a new UserBE instead.
 */
namespace FDM
{
    using Business;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Data;
    using Data.VO;
    using Data.VO.Store;
    using Data.VO.HR.HRCommon;
    using Data.VO.Commons;
    using Data.DAO.Commons;
    using Business.Store;
    using System;
    using Data.DAO.HR.HRCommon;
    using Data.VO.Accounts;
    using Data.VO.Store.StockTransfer;
    using Data.VO.UserAccess;
    using Data.DAO.Store.StockTransfer;
    using Data.Manager;
    using Data.VO.Maintenance;
    using Data.DAO.Maintenance;
    using Data.DAO.Settings;
    using System.Net.Mail;
    using Data.DAO;
    using System.IO;
    using Business.Commons;
    using Data.DAO.Accounts;

    public class UserFDM : FDMBase
    {
        public async Task<IList<UserVO>> GetUsersBy(Search search)
        {
            // Filters by search.Code alone, through UserBE.GetBy.
            return await new UserBE().GetBy(search.Code);
        }
        public async Task<String> Persist(UserVO user, IList<StoreVO> groups)
        {
            // Saves the user together with its list of store groups in one UserBE call and returns
            // that call's string result.
            return await new UserBE().Persist(user, groups);

        }
        public async Task<UserVO> GetCloneUser(Guid sourceUserId)
        {
            return await new UserBE().GetCloneUser(sourceUserId);
        }
        public async Task<string> GetNewCode()
        {
            return await new UserDAO().GetNewCode();
        }
        public async Task<UserVO> GetNewUser()
        {
            return await new UserDAO().GetNewUser();
        }
        public async Task<string> Delete(UserVO user)
        {
            return await new UserBE().Delete(user);
        }
        public async Task<IList<UserMenuVO>> GetMenuUser(UserVO user)
        {
            // Same lookup as UserMenuFDM.GetMenuItems, done through UserMenuBE with the given
            // user.
            return await new Business.UserAccess.UserMenuBE().GetMenuItems(user);
        }
        public async Task<byte[]> GetCompanyImageIco()
        {
            return await new BranchDAO().GetCompanyImageIco();
        }

        public async Task<UserVO> GetAuthorisedForWholeSale(string password)
        {
            // Looks the user up by password alone, through UserBE.
            return await new UserBE().GetAuthorisedForWholeSale(password);
        }
        public async Task<bool> IsAutoTranslater()
        {
            return await new Data.DAO.Settings.CompanySettingDAO().IsAutoTranslater();
        }
        public async Task PersistUserInterface(Guid userId, UserVO.UserInterfaces userInterface)
        {
            // Both preference writes go straight to UserDAO, keyed by user id, with no
            // business-layer step.
            await new UserDAO().PersistUserInterface(userId, userInterface);
        }
        public async Task PersistUserSkinName(Guid userId, String SkinName)
        {
            await new UserDAO().PersistUserSkinName(userId, SkinName);
        }
        public async Task<IList<VoucherPropertiesVO>> GetVoucherPropertyBy(String str, UserVO currentUser)
        {
            return await VoucherPropertiesDAO.GetBy("",currentUser);
        }
        public async Task<IList<StoreVO>> GetGroupsForUser(Search search, StoreVO.Kinds Kind, UserVO user)
        {
            // Passes search.Code, the store kind and the user to UserBE.GetGroupsForUser.
            return await new UserBE().GetGroupsForUser(search.Code, Kind, user);
        }
        public async Task<BranchVO> GetCompanyNameImageIco()
        {
            return await new BranchDAO().GetCompanyNameImageIco();
        }
        /// <summary>
        /// Search criteria nested in UserFDM: BaseFromToSearch plus an integer FromCode and ToCode.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
        }

        public async Task<IList<UserFormTabVO>> FormTabsLoad(UserVO user)
        {
            return await new UserBE().FormTabLoad(user);

        }
        

        public async Task<IList<MaintenanceContractPropertyVO>> GetMaintenanceContractProperty(UserVO currentUser)
        {
            return await new MaintenanceContractPropertyDAO().GetMaintenanceContractProperty(currentUser);
        }
        public async Task<IList<EmployeeRequestPropertyVO>> GetEmployeeRequestProperty(UserVO currentUser)
        {
            return await new EmployeeRequestPropertyDAO().GetEmployeeRequestProperty(currentUser);
        }
        public async Task<IList<MaintenanceRequestPropertyVO>> GetMaintenanceRequestProperty(UserVO currentUser)
        {
            return await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestProperty(currentUser);
        }
        public async Task<IList<MaintenanceJobPropertyVO>> GetMaintenanceJobProperty(UserVO currentUser)
        {
            return await new MaintenanceJobPropertyDAO().GetMaintenanceJobProperty(currentUser);
        }
		
		public async Task<IList<StockTransferPropertyVO>> GetStockTransferProperty(UserVO currentUser)
        {
            return await new StockTransferPropertyDAO().GetStockTransferProperty(currentUser);
        }
        public async Task<StockTransferPropertyVO> GetStockTransferPropertyById(Guid propertyId)
        {
            return await new StockTransferPropertyDAO().GetBy(propertyId);
        }


        public async Task<IList<UserRealEsateVO>> GetUserRealEsates(UserVO user)
        {
            return await new UserBE().GetUserRealEsates(user);
        }
        public async Task<EmployeeRequestPropertyVO> GetEmployeeRequestPropertyBy(Guid id)
        {
            return await new EmployeeRequestPropertyDAO().GetEmployeeRequestPropertyBy(id);
        }

        //adisyon kaydederken API'den gelen garson bilgisinin yetkisini kontrol eder.
        public async Task CheckRepPassword( OrderVO order,string password)
        {
            // The order to check can be loaded with GetOrderForCheckingRepPassword below, which
            // goes through OrderBE.
            await new UserBE().CheckRepPassword(order, password);
        }
        public async Task<OrderVO> GetOrderForCheckingRepPassword(Guid orderId)
        {
            return await new OrderBE().GetOrderForCheckingRepPassword(orderId);
        }
        
        /// <summary>
        /// Returns the real fingerprint manager only when a DigitalPersona library exists on disk
        /// and a FingerprintBE has been built. Otherwise it returns a new NullFingerprintManager.
        /// </summary>
        public IFingerprintManager getFingerprintManager()
        {

            try
            {

                // Any exception thrown while looking up folders or files lands in the outer catch
                // and returns a NullFingerprintManager.
                string programFilesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

                if (!string.IsNullOrEmpty(programFilesFolderPath))
                {
                    // First tries DpSvInfo2.dll under the 32-bit Program Files folder. If that
                    // file is missing, it falls back to DPJasPer.dll under the regular Program
                    // Files folder, not the x86 one.
                    string dpfpDdLibraryPath = System.IO.Path.Combine(programFilesFolderPath, "DigitalPersona", "Bin", "DpSvInfo2.dll");

                    if (!string.IsNullOrEmpty(dpfpDdLibraryPath) && !File.Exists(dpfpDdLibraryPath))
                    {
                        dpfpDdLibraryPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "DigitalPersona", "Bin", "DPJasPer.dll");
                    }
                    // Only the path chosen last is checked here, so when neither file exists no
                    // FingerprintBE is created.
                    if (File.Exists(dpfpDdLibraryPath))
                    {
                        try
                        {
                            // The FingerprintBE is created once per UserFDM instance and reused on
                            // later calls. If its constructor throws, the exception is swallowed
                            // and the field stays null.
                            if (fingerprintBE == null)
                            {
                                fingerprintBE = new FingerprintBE();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch
            {
                return new NullFingerprintManager();
            }
            // This check also covers an empty Program Files path and a missing library. A
            // FingerprintBE cached by an earlier call is still used even when the library check
            // fails on this call.
            if (fingerprintBE == null)
            {
                return new NullFingerprintManager();
            }

            return fingerprintBE.GetFingerprintManager();
        }
        public async Task<UserVO> GetUserByFingerprint(System.Drawing.Image capturedFingerprint)
        {
            // Builds a new UserBE to find the match rather than using the cached FingerprintBE.
            return await new UserBE().GetUserByFingerprint(capturedFingerprint);
        }
     
        /// <summary>
        /// A per-instance cache filled only by getFingerprintManager. It starts null and is never
        /// reset here.
        /// </summary>
        private FingerprintBE fingerprintBE;
    }
}
