/*
 * Defines one audited line of an account allocation and its map. Each line stores its amounts,
 * notes and the allocator flag, and points to its parent allocation through the
 * AccountAllocationParent column.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts.Allocation
{
    /// <summary>
    /// One account line of an allocation; the allocator line is the one whose amount is spread.
    /// </summary>
    [Audited]
    public class AccountAllocationItemVO : AppBaseEntity
    {
        /// <summary>
        /// Stored as a byte, so line numbers run from 0 to 255.
        /// </summary>
        public virtual byte ItemSequence { get; set; }
        public virtual decimal Debit { get; set; }
        public virtual decimal Credit { get; set; }
        public virtual bool IsAccountAllocator { get; set; }
        public virtual string Note { get; set; }
        public virtual string Reference { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual AccountAllocationVO AccountAllocationParent { get; set; }
    }

    public class AccountAllocationItemMap : EntityWithIdMapping<AccountAllocationItemVO>
    {
        public AccountAllocationItemMap()
        {
            Map(e => e.ItemSequence);
            Map(e => e.Debit);
            Map(e => e.Credit);
            Map(e => e.IsAccountAllocator);
            Map(e => e.Note);
            Map(e => e.Reference);
            // The account is loaded together with the line, so its data can be read without
            // another query once the lines are fetched.
            References(e => e.Account, "Account").Cascade.None().Not.LazyLoad();
            References(e => e.AccountAllocationParent, "AccountAllocationParent").Cascade.None();
        }
    }
}
