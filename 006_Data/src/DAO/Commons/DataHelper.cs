using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Data.DAO.Settings;
using Data.VO.Resources;
using Data.VO.Store;

namespace Data.DAO.Commons
{
    public static class DataHelper
    {
        /// <summary>
        /// The localized text of an enum value: its DescriptionResourceKey read from the resource class
        /// the attribute or the enum names; the value's name when it has none.
        /// </summary>
        public static string GetDescriptionResource(this Enum value)
        {
            if (value == null)
                return string.Empty;
            var field = value.GetType().GetField(value.ToString());
            var key = field?.GetCustomAttribute<DescriptionResourceKeyAttribute>();
            if (key == null)
                return value.ToString();
            key.DescriptionResourceClass ??= value.GetType().GetCustomAttribute<DescriptionResourceClassAttribute>()?.Type ?? typeof(LocalResources);
            return key.Description ?? value.ToString();
        }

        /// <summary>The barcode length of the invoice settings.</summary>
        public static byte BarcodeFormatLength => new InvoiceSettingsDAO().getBarcodeFormatLength();

        /// <summary>Every invoice type, for a search that names none.</summary>
        public static IList<InvoiceVO.InvoiceTypes> InvoiceTypeList => Enum.GetValues<InvoiceVO.InvoiceTypes>().ToList();
    }
}
