/*
 * Groups a store code, branch code, cutoff date and invoice item movements into one stock
 * adjustment.
 */
using Data.VO.Store;
using System;
using System.Collections.Generic;

namespace Data.VO.Commons.Excel
{
    public class StockAdjustment
    {
        public string StoreCode { get; set; }
        public string BranchCode { get; set; }
        public DateTime ToDate { get; set; }
        public IList<InvoiceItemMovementVO> InvoiceItemMovementList { get; set; }
    }
}
