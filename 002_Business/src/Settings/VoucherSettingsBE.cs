/*
 * Saves the single voucher-settings row. It then copies IsPost into the app-wide
 * AppBaseEntity.IsAutoPost and resets lease settings.
 */
using Data.DAO.Settings;
using Data.VO.Settings;

namespace Business.Settings
{
    public class VoucherSettingsBE
    {
        public async Task<string> Persist(VoucherSettingsVO voucherSettings)
        {
            VoucherSettingsDAO voucherSettingsDAO =new VoucherSettingsDAO();
            
            // A new row is refused once one exists; the stored row itself is saved again.
            if (voucherSettings.Id == Guid.Empty && await voucherSettingsDAO.GetRowsCount() > 0)
            {
                throw new BEException("", BEException.MessageNumber.OnlyOneIsDefault);
            }
            string result = await voucherSettingsDAO.PersistAsync(voucherSettings);
            // This runs only after PersistAsync returns, so a failed save leaves the global flag
            // unchanged.
            Data.AppBaseEntity.IsAutoPost = voucherSettings.IsPost;
            new RealEstate.LeaseBE().ResetLeaseSetting();
            return result;
        }
 }
}
