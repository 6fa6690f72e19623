/*
 * Fluent NHibernate mapping for AccountAllocationVO: maps its scalar columns, loads its voucher,
 * branch and allocator references eagerly, and owns its collection of items.
 */
using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.Accounts.Allocation
{
    public class AccountAllocationMap : EntityWithNameMapping<AccountAllocationVO>
    {
        public AccountAllocationMap()
        {
            Map(e => e.Code);
            Map(x => x.Number);
            Map(x => x.Note);
            Map(x => x.Kind);
            Map(x => x.AllocationAmount);
            Map(x => x.AllocationDate);
            // Merges cascade to the voucher, while branch and allocator are only referenced and
            // never cascaded.
            References(e => e.Voucher, "Voucher").Cascade.Merge().Not.LazyLoad();
            References(e => e.Branch, "Branch").Cascade.None().Not.LazyLoad();
            References(e => e.AccountAllocator, "AccountAllocator").Cascade.None().Not.LazyLoad();
            // Inverse means each item row holds the AccountAllocationParent key; AllDeleteOrphan
            // deletes items removed from the list, which loads lazily in ItemSequence order.
            HasMany(e => e.AccountAllocationItems).KeyColumn("AccountAllocationParent")
              .LazyLoad()
              .Cascade.AllDeleteOrphan()
              .Not.KeyNullable()
              .Not.KeyUpdate()
              .OrderBy("ItemSequence")
              .BatchSize(25)
              .Inverse();
        }
    }
}
