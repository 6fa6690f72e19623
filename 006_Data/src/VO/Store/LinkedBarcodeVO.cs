/*
 * Maps an extra barcode to the item unit it finds. The unit is required and the item is optional.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>A further barcode that finds an item unit.</summary>
public class LinkedBarcodeVO : AppBaseEntity
{
    public virtual string BarCode { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemUnitVO ItemUnit { get; set; }
}

public class LinkedBarcodeMap : EntityWithIdMapping<LinkedBarcodeVO>
{
    public LinkedBarcodeMap()
    {
        // The index serves lookups of a scanned barcode.
        Map(e => e.BarCode).Index("LinkedBarcodeVO_BarCode");
        References(e => e.Item, "Item").Cascade.None();
        // Only the unit is required; the Item column may be empty.
        References(e => e.ItemUnit, "ItemUnit").Not.Nullable().Cascade.None();
    }
}
