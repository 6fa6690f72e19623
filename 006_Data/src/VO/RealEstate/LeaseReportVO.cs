/*
 * Per-month lease summary row. The caller sets the counts and totals, and Month, CollectedTotal
 * and UnCollectedTotal are derived from them.
 */
using System;
using Data.VO.Resources;

namespace Data.VO.RealEstate
{
    public class LeaseReportVO
    {
        public virtual DateTime StartDate { get; set; }

        public string Month
        {
            // Gives the current culture's abbreviated month name followed by the four-digit year.
            get { return StartDate.ToString("MMM yyyy"); }
        }

        public int Count { get; set; }
        public int CashCount { get; set; }
        public int CollectdChequeCount { get; set; }
        public int ReturnedChequeCount { get; set; }
        public int LeaseTotalIncludingTaxCount { get; set; }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("LeaseVO_Kinds_New")]
            New = 0,

            [DescriptionResourceKey("LeaseVO_Kinds_Renew")]
            Renew = 1,

            [DescriptionResourceKey("DocumentVO_Statuses_Expired")]
            Expired = 2,
            
            [DescriptionResourceKey("LeaseVO_Statuses_Finished")]
            Finished = 3
        }

        public virtual Kinds Kind { get; set; }
        public decimal LeaseTotalIncludingTax { get; set; }
        public decimal CashTotal { get; set; }
        public virtual decimal CollectdChequeAmountPaid { get; set; }

        public decimal CollectedTotal
        {
            // Cash plus collected cheque payments; ReturnedChequeAmount is not subtracted.
            get { return CashTotal + CollectdChequeAmountPaid; }
        }

        public virtual decimal UnCollectedTotal
        {
            get
            {
                // A non-positive total gives 0; otherwise the result is the absolute gap. For
                // example, a total of 1000 with 300 cash and 500 in cheques gives 200, and
                // collecting 1200 also gives 200.
                if (LeaseTotalIncludingTax > 0)
                {
                    return Math.Abs(LeaseTotalIncludingTax - CollectedTotal);
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal ReturnedChequeAmount { get; set; }
    }
}
