/*
 * Fluent NHibernate mapping for the entity that links one voucher to one invoice and records the
 * amount paid, amount left, a note and a reference. Both references are required and loaded
 * eagerly. Version-based optimistic locking rejects stale concurrent saves, and dynamic update
 * writes only the columns that changed.
 */
using Data.Mapping;
using Data.VO.Accounts;
using NHibernate.Envers.Configuration.Attributes;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Data.VO.Store;

public class InvoiceVoucherMap : EntityWithIdMapping<InvoiceVoucherVO>
{
    public InvoiceVoucherMap()
    {
        Cache.NonStrictReadWrite();
        OptimisticLock.Version().DynamicUpdate();

        Map(e => e.AmountPaid);
        Map(e => e.AmountLeft);
        Map(e => e.Note);
        Map(e => e.Reference);

        References(e => e.Voucher, "Voucher").Not.Nullable().Not.LazyLoad().Cascade.Merge();
        References(e => e.Invoice, "Invoice").Index("VoucherInvoice_Invoice").Not.Nullable().Not.LazyLoad();

        // The child rows hold the foreign key in their InvoiceVoucher column, because the
        // collection is inverse. Children are loaded eagerly, 25 owners per batch, and a missing
        // child row is skipped instead of raising an error.
        HasMany(e => e.InvoiceItemVouchers).KeyColumn("InvoiceVoucher").Not.LazyLoad()
            .Cascade.AllDeleteOrphan().Cascade.Merge().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25)
            .NotFound.Ignore();
    }
}
