/*
 * Extension methods that return the next code after a given one by incrementing the number inside
 * it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Business.Tools
{
    public static class StringLib
    {
        /// <summary>
        /// Increments the last run of digits and keeps the text around it: "INV-0099A" gives
        /// "INV-100A", with the leading zeros dropped. A code with no digits gets "0001" appended,
        /// and null, empty or a digit run too large for a long gives "0001".
        /// </summary>
        public static string GetLastDigit(this string code)
        {
            if (code == null || string.IsNullOrEmpty(code))
                return "0001";
            try
            {
                var matches = Regex.Matches(code, @"\d+");
                if (matches.Count == 0)
                {
                    return code + "0001";
                }

                var lastMatch = matches[matches.Count - 1];
                long number = Convert.ToInt64(lastMatch.Value);
                number++;
                
                return code.Substring(0, lastMatch.Index) + number.ToString() + code.Substring(lastMatch.Index + lastMatch.Length);
            }
            catch (Exception)
            {
                return "0001";
            }
        }

        [Obsolete("Use the synchronous GetLastDigit method instead. This async method does not provide any async benefits and uses a different implementation.")]
        public static async Task<string> GetLastDigitAsync(this string code)
        {
            if (code == null || string.IsNullOrEmpty(code))
                return "0001";
            try
            {
                // Splits on runs of non-digits. If the code ends with digits, the tail is
                // incremented after the prefix ("AB12" gives "AB13"). Otherwise only the first
                // piece is used and returned on its own: "12AB" gives "13", while "AB" fails to
                // parse and gives "0001".
                String[] separate = Regex.Split(code, @"\D+");
                Int64 num = 0;
                int pos = 0;
                if (!string.IsNullOrEmpty(separate[separate.Length - 1]))
                {
                    num = Convert.ToInt64(separate[separate.Length - 1]);
                    pos = code.Length - separate[separate.Length - 1].Length;
                }
                else
                {
                    num = Convert.ToInt64(separate[0]);
                    pos = code.Length - separate[0].Length;

                    num++;
                    return Convert.ToString(num);
                }
                string bef = code.Substring(0, pos);

                num++;

                return bef + num.ToString();
            }
            catch (Exception)
            {
                return "0001";
            }
        }
    }
}
