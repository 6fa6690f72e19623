/*
 * Tells FluentNHibernate how to store ItemUnitVO: its columns, indexes, references and barcode
 * collection, with non-strict read-write second-level caching.
 */
using Data.Mapping;
using FluentNHibernate.Mapping;

namespace Data.VO.Store
{
    public class ItemUnitMap : EntityWithNameMapping<ItemUnitVO>
    {
        public ItemUnitMap()
        {
            Cache.NonStrictReadWrite();


            // The unique index makes the database reject a second item unit with the same barcode.
            Map(e => e.BarCode).Index("ItemUnitVO_Code").Unique();
            Map(x => x.ConversionRate);
            Map(x => x.PurchasePrice);
            Map(x => x.SalePrice);
            Map(x => x.EntitleQuantity);
            Map(x => x.ForGiftQuantity);
            Map(x => x.Height);
            Map(x => x.Width);
            Map(x => x.Area);
            Map(x => x.Shape);
            Map(x => x.Count);
            Map(x => x.IsCustomerBillable);

            References(x => x.Unit, "Unit").Index("Unit_Unit").Cascade.None();
            References(x => x.Item, "Item").Index("Item_Unit").Cascade.None();

            // Inverse leaves the ItemUnit key to LinkedBarcodeVO, so changing this list alone
            // writes nothing.
            HasMany(x => x.LinkedBarcodeList)
               .LazyLoad()
               .KeyColumn("ItemUnit")
               .Inverse()
               .Cascade.None();
        }
    }
}
