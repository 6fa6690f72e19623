/*
 * Builds and reads the Base64 QR payload for an invoice as tag-length-value records. ConvertToQR
 * checks its inputs, then writes five fields in a fixed order (seller name, VAT number, timestamp,
 * total, VAT total) through ConvertStringtoHex, which appends each record as hex text to one
 * shared StringBuilder. CovertToBase64 then turns that hex text back into bytes and Base64-encodes
 * them. DecodedBase64 goes the other way: it splits the bytes into at most six field strings and
 * labels them by their position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TaxService.SaudiTax
{
    public class SaudiQR
    {

        /// <summary>
        /// When invoiceTime is given, only its time of day replaces the time in invoiceDateTime,
        /// and the date is kept.
        /// </summary>
        public string ConvertToQR(string SellerName, string VatNumber, DateTime invoiceDateTime, decimal invoiceTotal, decimal vatTotal, DateTime? invoiceTime = null)
        {
            if (invoiceTime != null)
            {
                // This constructor drops milliseconds, and the result has
                // DateTimeKind.Unspecified.
                invoiceDateTime = new DateTime(invoiceDateTime.Year, invoiceDateTime.Month, invoiceDateTime.Day, invoiceTime.Value.Hour, invoiceTime.Value.Minute, invoiceTime.Value.Second);
            }

            // Validate QR parameters 

            if (HasInvalidQRParameter(SellerName, VatNumber, invoiceDateTime, invoiceTotal, vatTotal))
            {
                // Callers get an empty string instead of an exception when validation fails, so
                // they must check for it.
                return "";
            }

            StringBuilder output = new StringBuilder();
            // The post-increment in each call below numbers the tags 1 to 5 in call order, so
            // reordering the calls renumbers the fields.
            int tagNumber = 1;

            // 1. Seller Name
            ConvertStringtoHex(tagNumber++, SellerName, ref output);

            // 2. Seller VAT
            ConvertStringtoHex(tagNumber++, (VatNumber), ref output);

            // 3. Invoice date
            //"2022-09-03T11:35:00Z"
            StringBuilder dateTimeStr = new StringBuilder();
            // The "s" format gives yyyy-MM-ddTHH:mm:ss, and "Z" is appended as text only: the
            // value is not converted to UTC.
            dateTimeStr.Append(string.Format("{0:s}", invoiceDateTime));
            dateTimeStr.Append("Z");
            ConvertStringtoHex(tagNumber++, dateTimeStr.ToString(), ref output);

            // 4. Invoice total with vat
            invoiceTotal = decimal.Round(invoiceTotal, 2);
            // "F" uses the current culture's separator. A culture that writes "115,00" has it
            // turned into "115.00" on the next line, so the payload always uses a dot.
            string calculated = invoiceTotal.ToString("F");
            calculated = calculated.Replace(",", ".");
            ConvertStringtoHex(tagNumber++, calculated, ref output);

            // 5. Invoice VAT total
            vatTotal = decimal.Round(vatTotal, 2);
            calculated = vatTotal.ToString("F");
            calculated = calculated.Replace(",", ".");
            ConvertStringtoHex(tagNumber++, calculated, ref output);

            return CovertToBase64(output.ToString());
        }

        /// <summary>
        /// Validate QR parameters 
        /// </summary>
        private bool HasInvalidQRParameter(string sellerName, string vatNumber, DateTime invoiceDateTime, decimal invoiceTotal, decimal vatTotal)
        {
            // Returns true when a parameter is invalid.
            if (string.IsNullOrEmpty(sellerName))
            {
                // Only the seller name, the date and the total are checked here; VAT number and
                // VAT total pass through unchecked.
                return true;
            }
            // Check invoice date time
            if (invoiceDateTime < DateTime.MinValue || invoiceDateTime.Year < 2000)
            {
                return true;
            }

            // Check invoice total
            if (invoiceTotal <= 0)
            {
                return true;
            }


            return false;

        }


        /// <summary>
        /// Convert QRCode fields to hex string
        /// </summary>
        private void ConvertStringtoHex(int tagNumber, string tagValue, ref StringBuilder stringBuilder)
        {
            byte[] valueBytes = Encoding.UTF8.GetBytes(tagValue);
            string lengthHexStr;
            // The length is written in hex and padded to two digits when needed: a 3-byte value
            // gives "3", which becomes "03".
            lengthHexStr = $"{valueBytes.Length:X}";
            string leadingZero = "0";
            if (lengthHexStr.Length > 1)
            {
                leadingZero = "";
            }

            // Worked example: tag 1 with value "Bob" (bytes 42 6F 62) appends "0103426F62".
            stringBuilder.Append($"0{tagNumber}{leadingZero}{lengthHexStr}");

            foreach (var dataByte in valueBytes)
            {
                // The byte is widened to a char of the same numeric value, so each UTF-8 byte is
                // written as exactly two hex digits.
                Int32 unicode = Convert.ToInt32(Convert.ToChar(dataByte));
                stringBuilder.Append($"{unicode:X2}");
            }
        }

        private string CovertToBase64(string HexStr)
        {

            // Takes each even index and parses two hex digits into one byte, so "0103426F62"
            // becomes the bytes 01 03 42 6F 62 before encoding.
            return Convert.ToBase64String(Enumerable.Range(0, HexStr.Length)
                                .Where(x => x % 2 == 0)
                                .Select(x => Convert.ToByte(HexStr.Substring(x, 2), 16))
                                .ToArray());
        }


        /// <summary>
        /// Convert base64 to plain text
        /// </summary>
        /// <returns>plain text</returns>
        public string DecodedBase64(string base64)
        {

            string TLVString;

            // Convert.FromBase64String throws FormatException on input that is not valid Base64.
            byte[] qrCodeBytes = Convert.FromBase64String(base64);

            // Each field is read as one tag byte, one length byte and that many value bytes.
            // At most 6 pieces are returned.
            int numberOfResult = 6;
            List<string> values = new List<string>();
            // Each step advances by the two header bytes plus the declared length. The "i + 1"
            // bound makes sure a length byte exists before it is read.
            for (int i = 0; i + 1 < qrCodeBytes.Length && values.Count < numberOfResult; i += 2 + qrCodeBytes[i + 1])
            {
                // The length is clamped to the bytes that remain, so a truncated last field yields
                // its partial value instead of reading past the array.
                int len = Math.Min(qrCodeBytes[i + 1], qrCodeBytes.Length - i - 2);
                values.Add(Encoding.UTF8.GetString(qrCodeBytes, i + 2, len));
            }
            string[] results = values.ToArray();

            int cnt = 0;

            StringBuilder output = new StringBuilder();

            foreach (string fieldValue in results)
            {
                // Labels are chosen by position alone, so cnt must advance once per field for the
                // labels to line up with tags 1 to 5.
                if (cnt == 0)
                {
                    output.Append($"\n Seller Name:");
                }
                else if (cnt == 1)
                {
                    output.Append($"\n Vat number: ");
                }
                else if (cnt == 2)
                {
                    output.Append($"\n Invoice date: ");
                }
                else if (cnt == 3)
                {
                    output.Append($"\n Invoice total: ");

                    TLVString = fieldValue;

                    // Removes every character outside the listed printable ASCII set before the
                    // total is shown.
                    TLVString = Regex.Replace(TLVString, @"[^ !""#$%&'()*+,-./0-9:;<=>?@A-Z\[\\\]^_`a-z{|}~]", "");
                    if (!string.IsNullOrEmpty(TLVString))
                    {
                        output.Append($"{TLVString}{Environment.NewLine}");
                    }


                    cnt++;
                    continue;
                }
                else if (cnt == 4)
                {
                    output.Append($"\n Vat total: ");
                    TLVString = fieldValue;
                    TLVString = Regex.Replace(TLVString, @"[^ !""#$%&'()*+,-./0-9:;<=>?@A-Z\[\\\]^_`a-z{|}~]", "");
                    if (!string.IsNullOrEmpty(TLVString))
                    {
                        output.Append($"{TLVString}{Environment.NewLine}");
                    }
                    cnt++;
                    continue;
                }

                cnt++;

                TLVString = fieldValue;

                // Collects any run of leading control characters. When there is one, every
                // occurrence of that run is removed from the value on the next branch.
                TLVString = new string(TLVString.TakeWhile(char.IsControl).ToArray());


                if (!string.IsNullOrEmpty(TLVString))
                {

                    output.Append($"{fieldValue.Replace(TLVString, "")}{Environment.NewLine}");
                }
                else
                {
                    TLVString = fieldValue;
                    // Fields without leading control characters go through this replacement, and
                    // the remainder is appended only if it is not empty.
                    TLVString = Regex.Replace(TLVString, @"^[0 - 9]([.,][0 - 9]{ 1,3})?$", "");

                    if (!string.IsNullOrEmpty(TLVString))
                    {
                        output.Append($"{TLVString}{Environment.NewLine}");
                    }
                }
            }

            // Remove last character new line feed
            if (output.Length > 0)
            {
                // Removes the last character of the output, which is the final character of the
                // line break appended after the last field.
                output = output.Remove(output.Length - 1, 1);
            }
            return output.ToString();

        }

    }
}
