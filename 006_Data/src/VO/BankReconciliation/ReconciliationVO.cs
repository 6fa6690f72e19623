/*
 * Defines a bank reconciliation and its mapping, with balances derived from the lines ticked as
 * cleared. When the line list has entries, DebitSum and CreditSum are summed from the ticked
 * lines; otherwise they return the value last set. ClearedBalance and Difference are computed from
 * these sums on every read. The map stores both sums through their getters, so a save writes the
 * totals of the lines at that moment.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Data.VO.BankReconciliation
{
    /// <summary>
    /// A bank statement reconciliation of one account: the ledger lines ticked as cleared must
    /// bring the beginning balance to the statement's ending balance.
    /// </summary>
    public class ReconciliationVO : AppBaseEntity
    {
        private decimal _debitSum;
        private decimal _creditSum;

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string Note { get; set; }
        public virtual DateTime ReconciliationDate { get; set; } = DateTime.Now;
        public virtual decimal BeginningBalance { get; set; }
        public virtual decimal EndingBalance { get; set; }
        /// <summary>Debits of the cleared lines; taken from the lines when they are loaded.</summary>
        public virtual decimal DebitSum
        {
            // Unticked lines are skipped, and a line with no ledger row adds 0. For example,
            // ticked debits of 300 plus an unticked 200 give 300. An empty or null list falls back
            // to the stored field.
            get => HasLines ? ReconciliationTeachers.Where(o => o.IsReconciled).Sum(o => o.Teacher?.LocalDebit ?? 0) : _debitSum;
            set => _debitSum = value;
        }
        public virtual decimal CreditSum
        {
            get => HasLines ? ReconciliationTeachers.Where(o => o.IsReconciled).Sum(o => o.Teacher?.LocalCredit ?? 0) : _creditSum;
            set => _creditSum = value;
        }
        /// <summary>Example: beginning 1000, cleared debits 300 and credits 100 give 1200.</summary>
        public virtual decimal ClearedBalance => BeginningBalance + DebitSum - CreditSum;
        /// <summary>
        /// For example, ending 1200 against a cleared balance of 1200 gives 0, while ending 1250
        /// gives 50 still to match.
        /// </summary>
        public virtual decimal Difference => EndingBalance - ClearedBalance;
        public virtual AccountVO Account { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual IList<ReconciliationTeacherVO> ReconciliationTeachers { get; set; } = new List<ReconciliationTeacherVO>();

        /// <summary>
        /// A null list counts the same as an empty one, so the sums fall back to their fields
        /// instead of throwing.
        /// </summary>
        private bool HasLines => ReconciliationTeachers != null && ReconciliationTeachers.Count > 0;
    }

    public class ReconciliationMap : EntityWithUserEditedCreatedDateMapping<ReconciliationVO>
    {
        public ReconciliationMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.ReconciliationDate);
            Map(e => e.BeginningBalance);
            Map(e => e.EndingBalance);
            // NHibernate reads these through their getters on save and fills the fields through
            // the setters on load.
            Map(e => e.DebitSum);
            Map(e => e.CreditSum);
            References(e => e.Account, "Account").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            // The list is inverse, so each line's own reconciliation reference writes the foreign
            // key. Removing a line from the list deletes it.
            HasMany(e => e.ReconciliationTeachers).KeyColumn("Reconciliation").Cascade.AllDeleteOrphan().Inverse();
        }
    }
}
