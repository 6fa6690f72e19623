using Data.VO.Accounts;
using Humanizer;
using System.Globalization;

namespace Data.VO.Reports
{
    /// <summary>The currency an amount is written in: its unit and sub-unit names and decimal places.</summary>
    public class CurrencyInfo
    {
        public CurrencyInfo(CurrencyVO currency)
        {
            LocalName = currency?.LocalName;
            EnglishName = currency?.EnglishName;
            LocalSubName = currency?.LocalSubName;
            EnglishSubName = currency?.EnglishSubName;
            // Two decimal places unless the currency says otherwise.
            Fraction = currency != null && currency.Fraction > 0 ? currency.Fraction : 2;
        }

        public string LocalName { get; }
        public string EnglishName { get; }
        public string LocalSubName { get; }
        public string EnglishSubName { get; }
        public int Fraction { get; }
    }

    /// <summary>
    /// Writes an amount in words for printed documents, in Arabic or English. Example: 1250.50
    /// riyals with halalas gives "One thousand two hundred and fifty Riyal and fifty Halala only".
    /// </summary>
    public class ToWord
    {
        private static readonly CultureInfo Arabic = new("ar");
        private static readonly CultureInfo English = new("en");
        private readonly long _integer;
        private readonly long _fraction;
        private readonly CurrencyInfo _currency;

        public ToWord(decimal number, CurrencyInfo currency)
        {
            _currency = currency;
            number = Math.Abs(Math.Round(number, currency.Fraction));
            _integer = (long)decimal.Truncate(number);
            _fraction = (long)((number - _integer) * (decimal)Math.Pow(10, currency.Fraction));
        }

        public string ConvertToArabic()
        {
            string words = $"{_integer.ToWords(Arabic)} {_currency.LocalName}".Trim();
            if (_fraction > 0)
                words += $" و {_fraction.ToWords(Arabic)} {_currency.LocalSubName}".TrimEnd();
            return $"فقط {words} لا غير";
        }

        public string ConvertToEnglish()
        {
            string words = $"{_integer.ToWords(English)} {_currency.EnglishName}".Trim();
            if (_fraction > 0)
                words += $" and {_fraction.ToWords(English)} {_currency.EnglishSubName}".TrimEnd();
            return char.ToUpper(words[0]) + words[1..] + " only";
        }
    }
}
