namespace Data.VO.Accounts
{
    /// <summary>
    /// One cell of the customer and supplier aging report: a customer's unpaid amount in one age
    /// period (or its total for the end of the period); never stored.
    /// </summary>
    public class AccountAgingVO : AppBaseEntity
    {
        public virtual string CustomerCode { get; set; }
        public virtual CustomerSupplierVO.Kinds Kind { get; set; }
        public virtual decimal Debit { get; set; }
        public virtual decimal Credit { get; set; }
        public virtual decimal BalancePeriod { get; set; }
        /// <summary>The age range shown, such as "91 - 120" or "> 120".</summary>
        public virtual string DurationPeriod { get; set; }
        /// <summary>Larger for older periods.</summary>
        public virtual int PeriodOrder { get; set; }
        public virtual int DaysPeriod { get; set; }
    }
}
