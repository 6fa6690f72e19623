/*
 * Holds an account's earlier balance for one customer as separate local credit and debit totals.
 */
namespace Business.Accounts{
    using NHibernate.Cfg;
    using System;
    using System.Data.SqlClient;

    public class AccountPreviousBalance
    {        
        public virtual Guid AccountId { get; set; }
        public virtual Guid CustomerId { get; set; }
        /// <summary>
        /// No net balance is computed here.
        /// </summary>
        public virtual decimal LocalCredit { get; set; }
        public virtual decimal LocalDebit { get; set; }
    }
}
