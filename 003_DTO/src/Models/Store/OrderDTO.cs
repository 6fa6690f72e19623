/*
 * Order output model: header fields, totals, deletion and status flags, text descriptions of type
 * and status, and nested property, customer or supplier, and item lines.
 */
using Data.VO.Store;
using System.Collections.Generic;

namespace DTO.Models.Store
{
    public class OrderDTO : BaseDTO
    {
        public string Code { get; set; }

        public string SpecialNumber { get; set; }

        public string Note { get; set; }
        public System.DateTime OrderDate { get; set; }
        public OrderVO.OrderTypes OrderType { get; set; }
        /// <summary>
        /// This text and OrderType are separate properties, and nothing in this class keeps them in
        /// step.
        /// </summary>
        public string OrderTypeDescrption { get; set; }
        public virtual decimal DiscountedMoney { get; set; }//الخصم
        public virtual decimal TaxAmountTotal { get; set; }

        public virtual decimal OrderTotalNet { get; set; }
        public virtual decimal TotalGross { get; set; }
        public virtual bool IsDeleted { get; set; }
        public string CustomerSupplierName { get; set; }
        /// <summary>
        /// This text and Status are likewise independent of each other.
        /// </summary>
        public virtual string StatusDescrption { get; set; }
        public virtual OrderVO.Statuses Status { get; set; }

        public OrderPropertyDTO Property { get; set; }
        /// <summary>
        /// This nested object exists alongside the flat CustomerSupplierName; the two are
        /// independent properties.
        /// </summary>
        public DTO.Models.Accounts.CustomerSupplierDTO CustomerSupplier { get; set; }
        public IList<OrderItemDTO> OrderItems { get; set; }


    }



}
