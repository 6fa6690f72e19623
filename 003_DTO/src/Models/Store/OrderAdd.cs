/*
 * Input for creating an order: header fields, the customer or supplier by name and code, a
 * property code, and item lines as OrderItemAdd entries. OrderType carries JsonIgnore, so
 * System.Text.Json neither reads nor writes it. It keeps its enum default unless code sets it.
 */
using Data.VO.Store;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    public class OrderAdd
    {
        public string Code { get; set; }
        public string SpecialNumber { get; set; }
        public string Note { get; set; }
        public System.DateTime OrderDate { get; set; }
        /// <summary>
        /// استهلاك - فاتورة - إرجاع علي استهلاك - ارجاع علي فاتورة - طلب
        /// </summary>
        [JsonIgnore]
        public OrderVO.OrderTypes OrderType { get; set; }

        public string CustomerSupplierName { get; set; }
        public string CustomerSupplierCode { get; set; }
        public string PropertyCode { get; set; }
        public IList<OrderItemAdd> OrderItems { get; set; }

    }

}
