/*
 * Filter set for a paged, date-bounded order search. It holds a code range, text fields, code
 * filters, list filters, optional type and kind, and an optional time-of-day window.
 */
using Data.VO.Store;
using System;
using System.Collections.Generic;

namespace DTO.Models.Store
{
    public class OrderSearch : SearchPagedBaseWithDate
    {

        /// <summary>
        /// Integer code range; both ends default to 0 when the request omits them.
        /// </summary>
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        /// <summary>
        /// List filters start as empty lists rather than null, so code can enumerate them without a
        /// null check.
        /// </summary>
        public IList<string> ItemCodeList { get; set; } = new List<string>();

        public string SpecialNumber { get; set; }
        public string Note { get; set; }
        public bool DueDate { get; set; }
        public string StoreCode { get; set; }
        public string ItemGroupCode { get; set; }
        public string ItemClassCode { get; set; }
        public IList<string> UserCodeList { get; set; } = new List<string>();

        public IList<OrderVO.Statuses> StatusList { get; set; } = new List<OrderVO.Statuses>();

        /// <summary>
        /// Nullable, so an omitted type or kind stays null and can be told apart from the enum's
        /// first value.
        /// </summary>
        public OrderVO.OrderTypes? OrderType { get; set; }
        public OrderVO.Kinds? Kind { get; set; }
        public string BranchCode { get; set; }
        public string CostCenterCode { get; set; }
        public string CurrencyCode { get; set; }
        public string ClientName { get; set; }
        public string BookNumber { get; set; }
        public string Document { get; set; }


        public string OrderPropertyCode { get; set; }

        /// <summary>
        /// UseTime defaults to false. FromTime and ToTime default to DateTime.MinValue when they
        /// are not sent.
        /// </summary>
        public bool UseTime { get; set; }
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }

    }
}
