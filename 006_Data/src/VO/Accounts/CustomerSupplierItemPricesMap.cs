/*
 * Maps a price row specific to one customer or supplier: note, barcode and both prices become
 * columns, plus references to the item, the customer or supplier, and the unit, none of which
 * cascade on save or delete.
 */
using Data.Mapping;
using Data.VO.Accounts;
using System.Linq.Expressions;

namespace Data.VO.Accounts
{
    public class CustomerSupplierItemPricesMap : EntityWithNameMapping<CustomerSupplierItemPricesVO>
    {
        public CustomerSupplierItemPricesMap()
            : base()
        {
            Map(e => e.Note);
            Map(e => e.BarCode);
            Map(e => e.SalePrice);
            Map(e => e.PurchasePrice);
            References(x => x.Item, "Item").Cascade.None();
            References(x => x.CustomerSupplier, "CustomerSupplier").Cascade.None();
            References(x => x.Unit, "Unit").Cascade.None();
        }
    }

}
