/*
 * Maps an additional fee charged on a lease. It covers amounts, note and invoicing flag, required
 * lease and fee-type links, and optional account and invoice links.
 */
using System;
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class LeaseAdditionalFeeMapping : EntityWithIdMapping<LeaseAdditionalFeeVO>
    {
        public LeaseAdditionalFeeMapping()
        {
            Map(x => x.Amount).Not.Nullable();
            Map(x => x.Note).Length(500);
            Map(x => x.Tax);
            Map(x => x.AmountIncludeTax);
            Map(x => x.IsInvoiced);
            References(x => x.Lease, "Lease").Not.Nullable();
            References(x => x.AdditionalFee, "AdditionalFee").Not.Nullable();
            References(x => x.Account, "Account");
            // Saving or deleting a fee never saves or deletes its invoice.
            References(x => x.Invoice, "Invoice").Cascade.None();
        }
    }
}
