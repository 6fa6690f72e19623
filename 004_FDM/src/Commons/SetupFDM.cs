using Business;
using Business.Accounts;
using Business.Commons;
using Business.Settings;
using Data;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Settings;
using System.Threading.Tasks;

namespace FDM.Commons
{
    /// <summary>
    /// Steps of the initial setup. Each method saves one entity through its own business object.
    /// </summary>
    public class SetupFDM : FDMBase
    {
        public async Task CurrencyPersist(CurrencyVO currency)
        {
           await new CurrencyBE().Persist(currency);
        }

        /// <summary>
        /// The current user is set only after the save completes. If Persist throws, the static
        /// user stays as it was.
        /// </summary>
        public async Task AdminPersist(UserVO user)
        {
            await new UserBE().Persist(user, null);
            Data.AppBaseEntity.Instance.UserCurrentStatic = user;
        }

        /// <summary>
        /// The company is stored as a BranchVO through the branch logic.
        /// </summary>
        public async Task CompanyPersist(BranchVO company)
        {
            await new BranchBE().Persist(company);
        }

        public async Task FinancialYearPersist(VoucherSettingsVO voucherSettings)
        {
            await new VoucherSettingsBE().Persist(voucherSettings);
        }
        /// <summary>
        /// Saves the financial year for the given branch, so the branch must already exist.
        /// </summary>
        public async Task<string> Persist(FinancialYearVO financialYear, BranchVO branch)
        {
             return await new FinancialYearBE().Persist(financialYear, branch);
        }

    }
}
