/*
 * Models an audited currency record whose ISO code is derived rather than stored. The persisted
 * CurrencyCode string is matched against the fixed table in CurrencyCodeList, and the matching
 * CurrencyCodes member is mapped to the code in its IsoCode attribute. For example, "ar-AE" gives
 * AE, which gives "AED". CurrencyIsoCode runs this chain on each read, so it follows any change to
 * CurrencyCode.
 */
using Data.VO.Resources;
using Newtonsoft.Json;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Data.VO.Accounts
{
    /// <summary>
    /// Envers keeps a revision history of changes to this entity.
    /// </summary>
    [Audited]
    public class CurrencyVO : AppBaseEntity
    {

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string LocalSubName { get; set; }
        public virtual string EnglishSubName { get; set; }
        public virtual string ShortName { get; set; }
        public virtual decimal Price { get; set; }
        public virtual decimal Price2 { get; set; }
        public virtual int Fraction { get; set; }

        /// <summary>
        /// Must equal one of the table strings exactly, such as "en-US" or "Euro"; any other value
        /// makes CurrencyIsoCode null.
        /// </summary>
        public virtual string CurrencyCode { get; set; }

        public virtual string CurrencyIsoCode
        {
            get
            {
                return GetIsoCode();
            }
        }
        public virtual string Note { get; set; }
        public virtual Types Type { get; set; }

        /// <summary>
        /// Two members share "ZAR": both "en-ZA" and "Rand" resolve to the same ISO code.
        /// </summary>
        public enum CurrencyCodes
        {
            [IsoCode("AED")]
            AE,//امارات


            [IsoCode("SAR")]
            SA,//ریال سعودی


            [IsoCode("KWD")]
            KW,//کویت


            [IsoCode("EGP")]
            EG,//مصر


            [IsoCode("SYP")]
            SY,//سوریه


            [IsoCode("ZAR")]
            ZA,//آفریقای جنوبی


            [IsoCode("USD")]
            US,//امریکا


            [IsoCode("GBP")]
            GBP,//پوند


            [IsoCode("THB")]
            Baht,//بات تایلندی


            [IsoCode("SZL")]
            Swaziland,//فرانک سوازیلند


            [IsoCode("EUR")]
            Euro,//یورو


            [IsoCode("ZAR")]
            Rand,//راند آفریقای جنوبی
        }

        private string GetIsoCode()
        {
            // Null or empty CurrencyCode skips the lookup and yields null.
            if (string.IsNullOrEmpty(this.CurrencyCode))
                return null;
            // Case-sensitive exact match, so "euro" finds nothing; the first match wins.
            var code = CurrencyCodeList.FirstOrDefault(c => c.Value == this.CurrencyCode);
            if (code != null && code.Key is CurrencyCodes currency1)
                return GetIsoCode(currency1);
            return null;
        }

        private string GetIsoCode(CurrencyCodes currency)
        {
            // Enum members are fields, so reflection reads the member's IsoCode attribute by its
            // name.
            var attribute = currency.GetType()
                                    .GetField(currency.ToString())
                                    .GetCustomAttributes(typeof(IsoCodeAttribute), false)
                                    .SingleOrDefault() as IsoCodeAttribute;

            // With no attribute, the member name itself is returned, e.g. "GBP".
            return attribute?.Code ?? currency.ToString();
        }

        /// <summary>
        /// Kept out of JSON output; a new list is built on every access.
        /// </summary>
        [JsonIgnore]
        public virtual IList<CommonMethods.EnumKeyValue> CurrencyCodeList
        {
            get
            {
                return new List<CommonMethods.EnumKeyValue>()
                {

                    new CommonMethods.EnumKeyValue("ar-AE", CurrencyCodes.AE),
                    new CommonMethods.EnumKeyValue("ar-SA", CurrencyCodes.SA),
                    new CommonMethods.EnumKeyValue("ar-KW", CurrencyCodes.KW),
                    new CommonMethods.EnumKeyValue("ar-EG", CurrencyCodes.EG),
                    new CommonMethods.EnumKeyValue("ar-SY", CurrencyCodes.SY),
                    new CommonMethods.EnumKeyValue("en-ZA", CurrencyCodes.ZA),
                    new CommonMethods.EnumKeyValue("en-US", CurrencyCodes.US),
                    new CommonMethods.EnumKeyValue("GBP", CurrencyCodes.GBP),
                    new CommonMethods.EnumKeyValue("Baht", CurrencyCodes.Baht),
                    new CommonMethods.EnumKeyValue("Swaziland-Franc", CurrencyCodes.Swaziland),
                    new CommonMethods.EnumKeyValue("Euro", CurrencyCodes.Euro),
                    new CommonMethods.EnumKeyValue("Rand", CurrencyCodes.Rand),
                };
            }
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Types
        {
            [DescriptionResourceKey("CurrencyVO_Types_Local")]
            Local,
            [DescriptionResourceKey("CurrencyVO_Types_Main")]
            Main,
            [DescriptionResourceKey("CurrencyVO_Types_Other")]
            Other,
        }
    }
}
