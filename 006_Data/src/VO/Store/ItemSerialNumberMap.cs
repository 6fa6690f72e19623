/*
 * Maps item serial numbers with Fluent NHibernate: the serial is required and indexed, and
 * many-to-one references link it to its item, colour, size and invoice lines.
 */
using Data.Mapping;
using FluentNHibernate.Mapping;
using System;

namespace Data.VO.Store
{
    public class ItemSerialNumberMap : EntityWithIdMapping<ItemSerialNumberVO>
    {

        public ItemSerialNumberMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.SerialNumber).Index("ItemSerialNumber").Not.Nullable();
            Map(e => e.ItemPurchasePrice);
            Map(e => e.Note);
            Map(e => e.ItemSalePrice);
            Map(e => e.Reference);
            Map(e => e.ManufacturingDate);
            References(x => x.Item, "Item").Cascade.None().Not.LazyLoad().Not.Nullable();
            References(x => x.ItemColorIn, "ItemColorIn").Not.LazyLoad().Cascade.None();
            References(x => x.ItemSizeIn, "ItemSizeIn").Not.LazyLoad().Cascade.None();
            // Cascade.None means saving a serial never saves these references. Only InvoiceItemIn
            // is required, so InvoiceItemOut may stay null.
            References(x => x.InvoiceItemIn, "InvoiceItemIn").Cascade.None().LazyLoad().Not.Nullable();
            References(x => x.InvoiceItemOut, "InvoiceItemOut").Cascade.None().LazyLoad();
        }
    }
}
