/*
 * Records the part of a shelf quantity record placed on one shelf. Both the shelf and the parent
 * record are required, and neither is saved through this row.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>The quantity of a shelf quantity record allocated to one shelf.</summary>
public class ShelfQuantityItemVO : AppBaseEntity
{
    /// <summary>
    /// The part of the item's store balance placed on this shelf.
    /// </summary>
    public virtual decimal AllocatedQuantity { get; set; }
    public virtual StoreVO Shelf { get; set; }
    public virtual ShelfQuantityVO ShelfQuantity { get; set; }
}

public class ShelfQuantityItemMap : EntityWithIdMapping<ShelfQuantityItemVO>
{
    public ShelfQuantityItemMap()
    {
        Map(e => e.AllocatedQuantity);
        References(e => e.Shelf, "Shelf").Not.Nullable().Cascade.None();
        // The parent record's inverse list depends on this column, so it must be set before
        // saving.
        References(e => e.ShelfQuantity, "ShelfQuantity").Not.Nullable().Cascade.None();
    }
}
