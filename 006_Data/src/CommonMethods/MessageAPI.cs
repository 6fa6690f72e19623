/*
 * Builds WhatsApp Web links and opens them in the system's default handler. Phone numbers are
 * normalized with a country code read from company settings. WhatsAppOpen first normalizes the
 * number with VerifyCellPhoneNumber and then starts a shell process for the URL. GetWhatsAppURL
 * only builds the URL and leaves the number as given. VerifyCellPhoneNumbers splits a delimited
 * list of numbers and sends each one through the same normalization.
 */
using Data.DAO.Settings;
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Data.CommonMethods
{
    public class MessageAPI
    {
        public async Task<bool> WhatsAppOpen(string cellPhone, string message = "")
        {
            try
            {
                if (string.IsNullOrEmpty(cellPhone))
                    return false;

                cellPhone = await VerifyCellPhoneNumber(cellPhone);
                if (string.IsNullOrEmpty(cellPhone))
                    return false;

                string safeMessage = Uri.EscapeDataString(message ?? "");

                string url = "https://web.whatsapp.com";

                // With no message, the plain WhatsApp Web home page opens and the phone number is
                // not used.
                if (string.IsNullOrEmpty(message))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = url,
                        UseShellExecute = true
                    });
                }
                else
                {
                    url = $"https://web.whatsapp.com/send?phone={cellPhone}&text={safeMessage}";

                    Process.Start(new ProcessStartInfo
                    {
                        FileName = url,
                        UseShellExecute = true
                    });
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The phone number goes into the URL as given, without normalization or escaping. Only the
        /// message text is escaped. An empty phone returns the bare home URL.
        /// </summary>
        public async Task<string> GetWhatsAppURL(string cellPhone, string message = "")
        {
            string url = "https://web.whatsapp.com";
            try
            {
                if (string.IsNullOrEmpty(cellPhone))
                    return url;

                string safeMessage = Uri.EscapeDataString(message ?? "");

                if (string.IsNullOrEmpty(message))
                {
                    url = $"https://web.whatsapp.com/send?phone={cellPhone}";
                }
                else
                {

                    url = $"https://web.whatsapp.com/send?phone={cellPhone}&text={safeMessage}";
                }

                return url;
            }
            catch (Exception)
            {
                return url;
            }
        }

        public async Task<string> VerifyCellPhoneNumber(string cellPhone)
        {
            try
            {
                if (string.IsNullOrEmpty(cellPhone))
                    return "";

                // Only short numbers with a single leading zero are rewritten. Numbers that start
                // with "00", or that are 13 or more characters long, are returned unchanged.
                // Example: "0501234567" becomes "501234567", and with country code "971" it
                // becomes "971501234567". If the country code is empty, the zero is still dropped.
                if (cellPhone.Length < 13 && cellPhone.StartsWith("00") == false && cellPhone.StartsWith("0"))
                {
                    cellPhone = cellPhone.Remove(0, 1);
                    string countryCode = await new CompanySettingDAO().getCountryCode();
                    if (string.IsNullOrEmpty(countryCode) == false)
                    {
                        cellPhone = cellPhone.Insert(0, countryCode);
                    }
                }

                return cellPhone;
            }
            catch (Exception)
            {
                return cellPhone ?? "";
            }
        }

        /// <summary>
        /// Splits the text on runs of non-digits and rebuilds it in the same StringBuilder. Each
        /// token gets a "," before it is normalized, and that comma counts toward the length check.
        /// So "050123, 052456" becomes "&lt;code&gt;50123,&lt;code&gt;52456,".
        /// </summary>
        public async Task<StringBuilder> VerifyCellPhoneNumbers(StringBuilder toNumbers)
        {
            string[] numbers = Regex.Split(toNumbers.ToString(), @"\D+");
            toNumbers.Clear();
            foreach (var number in numbers)
            {
                if (!string.IsNullOrEmpty(number))
                    toNumbers.Append(await VerifyCellPhoneNumber(number + ","));
            }
            return toNumbers;
        }
    }
}
