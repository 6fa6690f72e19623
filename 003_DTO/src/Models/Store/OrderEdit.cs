/*
 * Input for editing an order, shaped like OrderAdd but with OrderItemEdit lines. OrderType is
 * marked JsonIgnore, so a request body cannot set it. It keeps its enum default unless code
 * assigns it.
 */
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    public class OrderEdit
    {
        public string Code { get; set; }
        public string SpecialNumber { get; set; }
        public string Note { get; set; }
        public System.DateTime OrderDate { get; set; }

        /// <summary>
        /// استهلاك - فاتورة - إرجاع علي استهلاك - ارجاع علي فاتورة
        /// </summary>
        [JsonIgnore]
        public OrderVO.OrderTypes OrderType { get; set; }

        public string CustomerSupplierName { get; set; }
        public string CustomerSupplierCode { get; set; }
        public string PropertyCode { get; set; }
        public IList<OrderItemEdit> OrderItems { get; set; }

    }

}
