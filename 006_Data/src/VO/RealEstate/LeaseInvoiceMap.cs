/*
 * Maps the cached link between a lease and an invoice. Both sides are required, load eagerly and
 * never cascade, and LeaseParent is indexed.
 */
using System;
using System.Linq;
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class LeaseInvoiceMap : EntityWithIdMapping<LeaseInvoiceVO>
    {
        public LeaseInvoiceMap()
        {
            Cache.NonStrictReadWrite();
            References(x => x.LeaseParent, "LeaseParent").Cascade.None().Not.LazyLoad().Not.Nullable()
                .Index("LeaseParent");
            References(x => x.Invoice, "Invoice").Cascade.None().Not.LazyLoad().Not.Nullable();
        }
    }
}
