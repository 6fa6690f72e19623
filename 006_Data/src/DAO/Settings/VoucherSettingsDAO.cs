/*
 * Reads the stored voucher settings, or new defaults when no row is saved, and counts the saved
 * settings rows.
 */
using Data.VO.Settings;

namespace Data.DAO.Settings
{
    public class VoucherSettingsDAO : RepositoryBase
    {
        /// <summary>The settings row, or default settings while none is saved.</summary>
        public async Task<VoucherSettingsVO> GetVoucherSettings() =>
            await Session.CreateQuery("FROM VoucherSettingsVO").SetMaxResults(1).UniqueResultAsync<VoucherSettingsVO>() ?? new VoucherSettingsVO();

        /// <summary>
        /// A count of 0 tells stored settings from the defaults that GetVoucherSettings returns.
        /// </summary>
        public async Task<long> GetRowsCount() =>
            await Session.CreateQuery("SELECT COUNT(s.Id) FROM VoucherSettingsVO as s").UniqueResultAsync<long>();
    }
}
