/*
 * Handles company-wide settings: saving the settings record, sending a test email through the
 * configured SMTP account, applying WhatsApp connection values from JSON, and reading or saving
 * the entity deletion reasons. One CompanySettingDAO held in a field serves both saves. The
 * reasons are read through a separate EntityDeletedReasonDAO. The methods share no other state, so
 * they can be called in any order.
 */
using System.Text.Json;
using Business.Accounts;
using Business.Store;
using Data;
using Data.DAO.Settings;
using Data.Emailing;
using Data.Emailing.Reminder;
using Data.VO.Accounts;
using Data.VO.Settings;
using Data.VO.Store;

namespace Business.Settings
{
    public class CompanySettingBE
    {

        CompanySettingDAO dao = new CompanySettingDAO();

        /// <summary>
        /// Builds an email template for the purchase order type name and resets ReminderEmail
        /// before saving. Both steps run even if the save then fails, and the DAO's string result
        /// is returned as is.
        /// </summary>
        public async Task<string> Persist(CompanySettingVO companySetting)
        {
            EntityEmailTemplate emailTemp = new EntityEmailTemplate();
            emailTemp.CreateTemplate("VO.Purchases.PurchaseOrderVO");
            ReminderEmail.Reset();
            return await dao.PersistAsync(companySetting);
        }

        /// <summary>
        /// Sends one message from the configured account back to the same address to check the SMTP
        /// values. Any exception during setup or sending is swallowed and reported as false, so the
        /// caller learns only success or failure, not the reason.
        /// </summary>
        public async Task<bool> EmailTest(CompanySettingVO companySetting)
        {
            try
            {
                // This assignment overwrites Signature on the caller's object, so the fixed
                // signature stays there after the test.
                companySetting.Signature = "<br/><br/>Kind Regards,<br/> Sample Software Solutions<br/>";
                MailUtility mailUtility = new MailUtility(companySetting.Signature, companySetting.SmtpHost,
                               companySetting.Port, companySetting.Email, companySetting.EmailPassword);

                mailUtility.Recipient = companySetting.Email;
                mailUtility.Subject = "Email testing " + companySetting.Name + " Date :" + DateTime.Now.ToLongDateString();
                await mailUtility.Send(null, true, null, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the WhatsApp URL and token from a JSON object into the settings and returns true
        /// if at least one of them was applied. Only string values count: for
        /// {"BrilliantToken":"abc"} only BrilliantToken is set and the result is true. A number
        /// under either key, a non-object root, malformed JSON, null settings or blank text all
        /// give false.
        /// </summary>
        public bool TryApplyWhatsAppJson(CompanySettingVO companySetting, string json)
        {
            if (companySetting == null || string.IsNullOrWhiteSpace(json)) return false;
            try
            {
                var applied = false;
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object) return false;
                if (root.TryGetProperty("BrilliantWhatsAppURL", out var urlEl) && urlEl.ValueKind == JsonValueKind.String)
                {
                    companySetting.WhatsAppAPIURL = urlEl.GetString();
                    applied = true;
                }
                if (root.TryGetProperty("BrilliantToken", out var tokenEl) && tokenEl.ValueKind == JsonValueKind.String)
                {
                    companySetting.BrilliantToken = tokenEl.GetString();
                    applied = true;
                }
                return applied;
            }
            catch (JsonException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the whole reasons list through the settings DAO, passing 50 as its second
        /// argument.
        /// </summary>
        public async Task<string> Persist(IList<EntityDeletedReasonVO> entityDeletedReasons)
        {
            return await dao.PersistList(entityDeletedReasons, 50);
        }
        /// <summary>
        /// Returns the stored reasons. When none are stored, it returns three unsaved defaults for
        /// vouchers, invoices and orders, each keyed by the simple name of its VO type.
        /// </summary>
        public async Task<IList<EntityDeletedReasonVO>> getEntityDeletedReasons()
        {
            EntityDeletedReasonDAO deletedDao = new EntityDeletedReasonDAO();
            IList<EntityDeletedReasonVO>
                        entityDeletedReasons = new List<EntityDeletedReasonVO>();
            entityDeletedReasons = await deletedDao.GetEntityDeletedReasons();
            if (entityDeletedReasons.Count == 0)
            {
                EntityDeletedReasonVO entityDeletedReason = new EntityDeletedReasonVO();
                entityDeletedReason.LocalName = "السندات";
                entityDeletedReason.EnglishName = "Voucher";
                entityDeletedReason.EntityName = typeof(VoucherVO).Name;
                entityDeletedReasons.Add(entityDeletedReason);

                entityDeletedReason = new EntityDeletedReasonVO();
                entityDeletedReason.LocalName = "الفواتير";
                entityDeletedReason.EnglishName = "Invoice";
                entityDeletedReason.EntityName = typeof(InvoiceVO).Name;
                entityDeletedReasons.Add(entityDeletedReason);

                entityDeletedReason = new EntityDeletedReasonVO();
                entityDeletedReason.LocalName = "الطلبيات";
                entityDeletedReason.EnglishName = "Order";
                entityDeletedReason.EntityName = typeof(OrderVO).Name;
                entityDeletedReasons.Add(entityDeletedReason);
            }
            return entityDeletedReasons;
        }
    }
}
