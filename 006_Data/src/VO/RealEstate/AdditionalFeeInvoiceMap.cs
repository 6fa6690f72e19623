/*
 * Maps the additional-fee invoice entity's required, indexed invoice and lease links, with rows
 * kept in the nonstrict read-write second-level cache.
 */
using System;
using System.Linq;
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class AdditionalFeeInvoiceMap : EntityWithNameAndUserEditedMapping<AdditionalFeeInvoiceVO>
    {
        public AdditionalFeeInvoiceMap()
        {
            Cache.NonStrictReadWrite();
            // The invoice is fetched in the same select through a join.
            References(e => e.Invoice, "Invoice").Index("AdditionalFeeInvoice_Invoice").Not.Nullable().Not.LazyLoad().Fetch.Join();
            References(e => e.Lease, "Lease").Index("AdditionalFeeInvoice_Lease").Not.Nullable().Cascade.None();
        }
    }
}
