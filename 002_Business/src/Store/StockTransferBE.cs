/*
 * Holds the business rules for transfers of stock between stores. GetNewStockTransfer builds an
 * unsaved transfer from a transfer property, a code and fifty blank rows. Persist runs a fixed
 * sequence: validation, then setMovement, then numbering, then the entry voucher, then order
 * delivery updates, and only then the DAO insert or merge. Delete reverses the voucher and the
 * delivered quantities before removing the transfer. The two ImportFromExcel overloads turn
 * DataTable rows into transfer rows or into saved transfers. GetBySearch and
 * FetchStockTransferListItems rebuild partial objects from positional DAO projection rows.
 */
using Business.Accounts;
using Business.Commons;
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.DAO.Store.StockTransfer;
using Data.VO.Accounts;
using Data.VO;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Data.CommonMethods.TypeExtenions;


namespace Business.Store
{
    /// <summary>
    /// Holds no per-call state of its own apart from the shared dao field, so callers can create
    /// one instance and reuse it.
    /// </summary>
    public class StockTransferBE
    {

        /// <summary>
        /// Shared by getLastCodeNumber, OrderRequestMvement, GetBySearch and the DataTable import.
        /// Persist and Delete create their own StockTransferDAO, and validation uses the one
        /// Persist passes in.
        /// </summary>
        StockTransferDAO dao = new StockTransferDAO();
        /// <summary>
        /// mainStore is used only to pre-fill the From and To store of the blank rows and may be
        /// null, as the DataTable import passes it. When stockTransferProperty is null, the stored
        /// default is used. If no default exists, one is created and read back, so the returned
        /// transfer always carries a property unless creation itself fails.
        /// </summary>
        public async Task<StockTransferVO> GetNewStockTransfer(StoreVO mainStore, StockTransferPropertyVO stockTransferProperty)
        {
            StockTransferVO stock = new StockTransferVO();
            CurrencyDAO daoCurrency = new CurrencyDAO();

            if (stockTransferProperty == null)
            {
                stockTransferProperty = await new StockTransferPropertyDAO().GetDefault();
                if (stockTransferProperty == null)
                {
                    await new StockTransferPropertyBE().CreteDefaultStockTransferProperty();
                    stockTransferProperty = await new StockTransferPropertyDAO().GetDefault();

                }
            }

            stock.StockTransferProperty = stockTransferProperty;
            // CurrencyEquivalent is taken from the property currency's Price, so the property must
            // have a currency or this line throws.
            stock.Currency = stock.StockTransferProperty.Currency;
            stock.CurrencyEquivalent = stock.StockTransferProperty.Currency.Price;
            stock.StoreFrom = stock.StockTransferProperty.StoreFrom;
            stock.StoreTo = stock.StockTransferProperty.StoreTo;
            stock.BookNumber = stock.StockTransferProperty.BookNumber;
            stock.Document = stock.StockTransferProperty.Document;
            stock.Branch = stock.StockTransferProperty.Branch;
            stock.ToBranch = stock.StockTransferProperty.ToBranch;
            stock.AccountCredit = stock.StockTransferProperty.AccountCredit;
            stock.AccountDebit = stock.StockTransferProperty.AccountDebit;
            stock.CustomerSupplier = stock.StockTransferProperty.CustomerSupplier;
            // Runs after StockTransferProperty is set, because the number and code lookups are
            // scoped by that property.
            await getLastCodeNumber(stock);
            stock.TransferItems = new List<StockTransferItemVO>();
            // Fifty empty rows are added as editing slots. Any row still without an Item is
            // dropped by validation before saving.
            for (int i = 0; i < 50; i++)
            {
                StockTransferItemVO en = new StockTransferItemVO();
                en.StoreFrom = mainStore;
                en.StoreTo = mainStore;
                
                stock.TransferItems.Add(en);
            }
            return stock;
        }

        /// <summary>
        /// Fills Number and Code from the last values stored for the transfer's property, then
        /// changes the code until no saved transfer uses it.
        /// </summary>
        async Task getLastCodeNumber(StockTransferVO stockTransfer)
        {
            stockTransfer.Number = await dao.getLastNumber(stockTransfer.StockTransferProperty);
            stockTransfer.Code = await dao.GetLastCode(stockTransfer.StockTransferProperty);
            // The stored last code is converted to a string and passed through
            // StringLib.GetLastDigit once before the uniqueness loop starts.
            stockTransfer.Code = StringLib.GetLastDigit(Convert.ToString(stockTransfer.Code));

            // Each pass applies GetLastDigit to the current code again. The loop ends only when
            // dao.isCodeExist stops finding the code, so it depends on GetLastDigit producing a
            // different code each time.
            while (await dao.isCodeExist(stockTransfer))
            {
                stockTransfer.Code = StringLib.GetLastDigit(stockTransfer.Code);
            }
        }

        /// <summary>
        /// Saves a new or existing transfer and returns the DAO's result string. Any BEException
        /// from validation aborts the save before anything is written.
        /// </summary>
        public async Task<string> Persist(StockTransferVO stockTransfer)
        {
            StockTransferDAO dao = new StockTransferDAO();

            // Must come first: it drops rows without an Item, which setMovement would otherwise
            // dereference. It also rejects rows with no Unit and may fill in the default property.
            await validation(stockTransfer, dao);
            // Rebuilds the stock movements from the current rows and marks the transfer as posted,
            // whether it is new or edited.
            await setMovement(stockTransfer);
            // Only a new transfer, with an empty Id, is numbered here, and this replaces the
            // number set when it was built. An edited transfer keeps its number.
            if (stockTransfer.Id == Guid.Empty) stockTransfer.Number = await dao.getLastNumber(stockTransfer.StockTransferProperty);
            // With IsWithVoucher on, the voucher is created or updated. With it off, an existing
            // voucher is removed. With it off and no voucher, nothing happens.
            if (stockTransfer.IsWithVoucher)
            {
                await setStockTransferVoucher(stockTransfer);
            }
            else if (!stockTransfer.IsWithVoucher && stockTransfer.Voucher != null)
            {
                await deleteStockTransferVoucher(stockTransfer); 
            }

            

            // Runs before the merge because, on an edit, it reads each row's previously stored
            // quantity from the database. Once the merge writes the new quantities, that old value
            // would be lost.
            await OrderRequestMvement(stockTransfer);

            // The choice between insert and merge follows the same Id test used for numbering
            // above.
            if (stockTransfer.Id == Guid.Empty) return await dao.PersistAsync(stockTransfer);
            else return await dao.MergeAsync(stockTransfer);
        }

        /// <summary>
        /// Adds each row's quantities to the delivered totals of the order item the row came from.
        /// When every item of that order has nothing left, the order is marked Executed.
        /// </summary>
        public async Task OrderRequestMvement(StockTransferVO stockTransfer)
        {
            foreach (var transferItem in stockTransfer.TransferItems)
            {
                // Only rows created from an order item are counted. Other rows leave order data
                // untouched.
                if (transferItem.RequestItemSource != null)
                {
                    OrderDAO daoOrder = new OrderDAO();

                    // On an edit, the row's quantity as stored before this save (none for a row
                    // added during the edit) is subtracted before the current row quantity is
                    // added, so a resave does not count it twice. Example: delivered 10, stored 4,
                    // row now 6 gives 10 - 4 + 6 = 12.
                    if (stockTransfer.Id != Guid.Empty)
                    {
                        var storedQuantity = await dao.GetTransferItemQuantity(transferItem.Id);
                        transferItem.RequestItemSource.QuantityDelivered = transferItem.RequestItemSource.QuantityDelivered - storedQuantity.Item1;
                        transferItem.RequestItemSource.MainQuantityDelivered = transferItem.RequestItemSource.MainQuantityDelivered - storedQuantity.Item2;
                    }
                    transferItem.RequestItemSource.QuantityDelivered = transferItem.RequestItemSource.QuantityDelivered + transferItem.Quantity;
                    // The order item's MainUnit follows the transfer row's main unit, which
                    // setMovement set earlier in Persist.
                    transferItem.RequestItemSource.MainUnit = transferItem.MainUnit;
                    transferItem.RequestItemSource.MainQuantityDelivered = transferItem.RequestItemSource.MainQuantityDelivered + transferItem.MainQuantity;
                    transferItem.RequestItemSource.MainUnit = transferItem.MainUnit;

                    // ItemsToRecalculate refers to the same list object as the parent order's
                    // OrderItems, so the items from GetOrderItemsBeside are handed to AddListBE on
                    // that list, which the Sum below reads.
                    var ItemsToRecalculate = transferItem.RequestItemSource.OrderParent.OrderItems;

                    var AdditionalItems = await daoOrder.GetOrderItemsBeside(transferItem.RequestItemSource.OrderParent);
                    ItemsToRecalculate.AddListBE(AdditionalItems);

                    // The Sum uses OrderItems only. Example: items with QuantityLeft 0 and 0 give
                    // 0, so the order is marked Executed. If one item still has 3 left, the order
                    // is not changed.
                    if (transferItem.RequestItemSource.OrderParent.OrderItems.Sum(o => o.QuantityLeft) <= 0)
                    {

                        // The status is written straight through UpdateAsync on the order,
                        // separately from the transfer's later insert or merge.
                        await dao.UpdateAsync(transferItem.RequestItemSource.OrderParent, "Status", OrderVO.Statuses.Executed);
                    }
                }

            }
        }

        /// <summary>
        /// A voucher that was never saved, with an empty Id, is just detached. A saved one is sent
        /// to the recycle bin through VoucherBE.
        /// </summary>
        private async Task deleteStockTransferVoucher(StockTransferVO stockTransfer)
        {
            if (stockTransfer.Voucher.Id == Guid.Empty)
            {
                stockTransfer.Voucher = null;
                return;
            }
            VoucherBE beVoucher = new VoucherBE();
            await beVoucher.RemoveToRecycle(stockTransfer.Voucher, true);
        }

        /// <summary>
        /// Builds or updates an entry voucher with one debit line and one credit line, each for the
        /// transfer Total, so the two sides always balance. The voucher is then persisted on its
        /// own.
        /// </summary>
        private async Task setStockTransferVoucher(StockTransferVO stockTransfer)
        {
            VoucherBE beVoucher = new VoucherBE();
            VoucherPropertiesVO voucherProperty = new VoucherPropertiesVO();
            VoucherPropertiesDAO daoVP = new VoucherPropertiesDAO();

            // A transfer without a voucher gets a new entry voucher based on the default
            // entry-voucher property.
            if (stockTransfer.Voucher == null)
            {
                voucherProperty = await daoVP.GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucher, null);
                stockTransfer.Voucher = await beVoucher.GetNewVoucher(VoucherVO.VoucherKinds.EntryVoucher, voucherProperty);
            }
            stockTransfer.Voucher.Currency = stockTransfer.Currency;
            stockTransfer.Voucher.CurrencyEquivalent = stockTransfer.CurrencyEquivalent;
            stockTransfer.Voucher.Branch = stockTransfer.Branch;
            stockTransfer.Voucher.Note = stockTransfer.Note;
            // BookNumber and Document come from the voucher's own property, not from the transfer,
            // unlike currency, branch and note.
            stockTransfer.Voucher.BookNumber = stockTransfer.Voucher.VoucherProperty.BookNumber;
            stockTransfer.Voucher.Document = stockTransfer.Voucher.VoucherProperty.Document;
            
            // A saved voucher keeps its lines, and the lines are updated in place. Each Single
            // call requires exactly one line with InputDebit greater than 0 and exactly one with
            // InputCredit greater than 0, otherwise it throws.
            if (stockTransfer.Voucher.Id != Guid.Empty)
            {
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputDebit > 0).Account = stockTransfer.AccountDebit;
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputDebit > 0).InputDebit = stockTransfer.Total;
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputDebit > 0).Note = stockTransfer.Note;
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputDebit > 0).VoucherMain = stockTransfer.Voucher;
                 
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputCredit > 0).Account = stockTransfer.AccountCredit;
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputCredit > 0).InputCredit = stockTransfer.Total;
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputCredit > 0).Note = stockTransfer.Note;
                stockTransfer.Voucher.VoucherItems.Single(o => o.InputCredit > 0).VoucherMain = stockTransfer.Voucher;
            }
            else
            {
                // An unsaved voucher has its lines rebuilt from scratch, so repeated saves before
                // the first write do not pile up lines.
                stockTransfer.Voucher.VoucherItems.Clear();
                
                VoucherItemVO voucherItem = new VoucherItemVO();
                voucherItem.Account = stockTransfer.AccountDebit;
                // A customer or supplier is attached to a line only when that line's account is
                // receivable or payable. Other account types leave it empty.
                if(stockTransfer.AccountDebit.AccountType == AccountVO.AccountTypes.AccountsReceivable || stockTransfer.AccountDebit.AccountType == AccountVO.AccountTypes.AccountsPayable)
                    voucherItem.CustomerSupplier = stockTransfer.CustomerSupplier;

                // Example: Total 500 gives a debit line of 500 on AccountDebit and a credit line
                // of 500 on AccountCredit.
                voucherItem.InputDebit = stockTransfer.Total;
                voucherItem.Note = stockTransfer.Note;
                voucherItem.VoucherMain = stockTransfer.Voucher;
                stockTransfer.Voucher.VoucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = stockTransfer.AccountCredit;
                if (stockTransfer.AccountCredit.AccountType == AccountVO.AccountTypes.AccountsReceivable || stockTransfer.AccountCredit.AccountType == AccountVO.AccountTypes.AccountsPayable)
                    voucherItem.CustomerSupplier = stockTransfer.CustomerSupplier;

                voucherItem.InputCredit = stockTransfer.Total;
                voucherItem.Note = stockTransfer.Note;
                voucherItem.VoucherMain = stockTransfer.Voucher;
                stockTransfer.Voucher.VoucherItems.Add(voucherItem);
            }
            // Set before PersistVoucher so the voucher lines are saved together with the voucher.
            stockTransfer.Voucher.IsCascadeSave = true;

            await beVoucher.PersistVoucher(stockTransfer.Voucher);
        }

        /// <summary>
        /// Adds the table's rows to an existing, unsaved transfer without saving it. A null table
        /// returns an empty string and changes nothing.
        /// </summary>
        public async Task<string> ImportFromExcel(StockTransferVO stockTransfer, DataTable dataTable)
        {
            if (dataTable == null)
            {
                return "";
            }
            ItemDAO daoItem = new ItemDAO();
            ItemUnitDAO dao = new ItemUnitDAO();
            int index = 0;
            foreach (DataRow dr in dataTable.Rows)
            {
                StockTransferItemVO stockTransferItem = new StockTransferItemVO();
                // The Code column is first matched against item codes. If no item matches, it is
                // tried as a unit barcode.
                stockTransferItem.Item = await daoItem.GetItemByCode(dr["Code"].ToString());
                if (stockTransferItem.Item == null)
                {
                    stockTransferItem.Item = await dao.GetByItemUnitBarCode(dr["Code"].ToString());
                    if (stockTransferItem.Item == null) continue;
                    // For a barcode match, the row's unit is the unit that carries that barcode,
                    // which may differ from the main unit.
                    stockTransferItem.Unit = stockTransferItem.Item.Units.First(o => o.BarCode == dr["Code"].ToString()).Unit;
                }
                // For a match by item code, the unit with ConversionRate 1 is used. First throws
                // if the item has no such unit.
                if (stockTransferItem.Unit == null)
                    stockTransferItem.Unit = stockTransferItem.Item.Units.First(o => o.ConversionRate == 1).Unit;
                stockTransferItem.StoreFrom = stockTransfer.StoreFrom;
                stockTransferItem.StoreTo = stockTransfer.StoreTo;
                stockTransferItem.Quantity = Convert.ToDecimal(dr["Quantity"]);
                stockTransferItem.ItemPrice = Convert.ToDecimal(dr["ItemPrice"]);
                // index starts at 0 and rises per accepted row, so the imported rows go to the top
                // in table order, ahead of rows already in the list such as the fifty blank ones.
                stockTransfer.TransferItems.Insert(index++, stockTransferItem);
            }
            // The count is the table's row count, so rows skipped for an unknown code are still
            // counted.
            return $"{dataTable.Rows.Count} have been imported";
        }

        /// <summary>
        /// Replaces each row's movements with exactly two: an incoming one at StoreTo and an
        /// outgoing one at StoreFrom. It also numbers the rows from 1 and links them to the
        /// transfer. Every row must already have a non-null Item and Unit.
        /// </summary>
        private async Task setMovement(StockTransferVO stockTransfer)
        {
            int sequence = 1;
            // Units for all distinct items are loaded in one call and then matched in memory for
            // each row.
            IList<Guid> itemIdList = stockTransfer.TransferItems.Select(o => o.Item.Id).Distinct().ToList();
            IList<ItemUnitVO> itemUnitList = await new ItemUnitDAO().GetUnits(itemIdList, false);
            foreach (StockTransferItemVO transferItem in stockTransfer.TransferItems)
            {
                
                // Clearing first means saving the same transfer again rebuilds the two movements
                // instead of adding more.
                transferItem.InvoiceItemMovements.Clear();
                InvoiceItemMovementVO movement = new InvoiceItemMovementVO();

                transferItem.ItemSequence = sequence++;
                transferItem.StockTransfer = stockTransfer;
                ItemUnitVO itemUnit = itemUnitList.FirstOrDefault(o => o.Item.Id == transferItem.Item.Id && o.Unit.Id == transferItem.Unit.Id);
                // Main quantities are stored in the item's base unit. Example: a unit with
                // ConversionRate 12 and Quantity 3 gives MainQuantity 36 in the rate-1 unit. A
                // rate-1 unit keeps 3 in the same unit.
                if(itemUnit.ConversionRate != 1)
                {
                    transferItem.MainQuantity = transferItem.Quantity * itemUnit.ConversionRate;
                    // The loaded units must contain exactly one unit with ConversionRate 1 for the
                    // item, or Single throws.
                    transferItem.MainUnit = itemUnitList.Single(o => o.ConversionRate == 1 && o.Item.Id == transferItem.Item.Id).Unit;
                }
                else if (itemUnit.ConversionRate == 1)
                {
                    transferItem.MainQuantity = transferItem.Quantity;
                    transferItem.MainUnit = itemUnit.Unit;
                }

                // The incoming movement records the base-unit quantity in Unit and the entered
                // quantity in SecondaryUnit at the destination store.
                movement.MovementDate = stockTransfer.TransferDate;
                movement.StockTransferItem = transferItem;
                movement.MovementDate = stockTransfer.TransferDate;
                movement.Store = transferItem.StoreTo;
                movement.Unit = transferItem.MainUnit;
                movement.SecondaryUnit = transferItem.Unit;
                movement.MainQuantityIn = transferItem.MainQuantity;
                movement.SecondaryQuantityIn = transferItem.Quantity;
                movement.Item = transferItem.Item;

                transferItem.InvoiceItemMovements.Add(movement);

                // The second movement mirrors the first, with Out quantities at the source store.
                movement = new InvoiceItemMovementVO();

                movement.MovementDate = stockTransfer.TransferDate;
                movement.StockTransferItem = transferItem;
                movement.MovementDate = stockTransfer.TransferDate;
                movement.Store = transferItem.StoreFrom;
                movement.Unit = transferItem.MainUnit;
                movement.SecondaryUnit = transferItem.Unit;
                movement.MainQuantityOut = transferItem.MainQuantity;
                movement.SecondaryQuantityOut = transferItem.Quantity;
                movement.Item = transferItem.Item;

                transferItem.InvoiceItemMovements.Add(movement);
            }
            // Any transfer that goes through Persist ends up posted.
            stockTransfer.IsPost = true;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure throws a BEException, so only one
        /// problem is reported per save attempt. The balance check runs last for each row, after
        /// that row's format checks.
        /// </summary>
        private async Task validation(StockTransferVO stockTransfer, StockTransferDAO dao)
        {
            // The filtered list replaces TransferItems itself, so the rows without an Item are
            // also gone from what the later steps and the DAO save.
            stockTransfer.TransferItems = stockTransfer.TransferItems.Where(o => (o.Item != null)).ToList();
            
            if (stockTransfer.StoreTo == null || stockTransfer.StoreFrom == null)
            {
                throw new BEException("Store From OR Store To", BEException.MessageNumber.FieldIsNull);
            }
            // Filled before isCodeExist, which receives the whole transfer.
            if(stockTransfer.StockTransferProperty == null)
                stockTransfer.StockTransferProperty = await dao.GetStockTransferPropertyDefault();
            // For an edited transfer this relies on isCodeExist not counting the transfer's own
            // saved record, or every edit would be rejected.
            if (await dao.isCodeExist(stockTransfer))
            {
                throw new BEException(stockTransfer.Code, BEException.MessageNumber.CodeExist);
            }
            if (stockTransfer.TransferItems.Count == 0)
            {
                throw new BEException("", BEException.MessageNumber.NoItemInserted);
            }
            // Runs before the per-row loop so that setMovement never meets a row without a unit.
            if (stockTransfer.TransferItems.Any(o=>o.Unit == null))
            {
                throw new BEException("", BEException.MessageNumber.UnitIsNull);
            }
            int index = 1;
            foreach (StockTransferItemVO stockTransferItem in stockTransfer.TransferItems)
            {
                if (stockTransferItem.StoreTo == null || stockTransferItem.StoreFrom == null)
                {
                    throw new BEException("Store From OR Store To", BEException.MessageNumber.FieldIsNull);
                }
                if (stockTransferItem.StoreFrom.Id == stockTransferItem.StoreTo.Id)
                {
                    throw new BEException("", BEException.MessageNumber.StockTransferStoreToEqualStoreFrom);
                }
                if (stockTransferItem.StoreTo == null || stockTransferItem.StoreFrom == null)
                {
                    throw new BEException("Store From OR Store To", BEException.MessageNumber.FieldIsNull);
                }
                // Only stores that are not of type Tree may be used. A Tree store on either side
                // is rejected.
                if(stockTransferItem.StoreTo.Type == StoreVO.NodeTypes.Tree || stockTransferItem.StoreFrom.Type == StoreVO.NodeTypes.Tree)
                {
                    throw new BEException("Store From OR Store To must be Sub store ONLY", BEException.MessageNumber.FieldIsNull);
                }
                // Example: Quantity 2.5 for an item whose QuantityIsInteger is Yes gives 2.5 % 1 =
                // 0.5, so the save fails and the message gives the row number from index.
                if ((stockTransferItem.Quantity % 1) != 0 && stockTransferItem.Item.QuantityIsInteger == CommonVO.ToggleOption.Yes)
                {
                    throw new BEException($"Row : {index}\nQuantity - 1 , 23 , 456", BEException.MessageNumber.InvalidFormat);
                }
                // index counts only rows that survived the Item filter, so row numbers here can
                // differ from the grid position when empty rows sit between filled ones.
                await checkItemBalanceBy(stockTransferItem);
                index++;
            }

        }

        /// <summary>
        /// Removes a transfer after undoing its voucher and order effects, and returns the DAO's
        /// delete result.
        /// </summary>
        public async Task<string> Delete(StockTransferVO stockTransfer)
        {
            StockTransferDAO dao = new StockTransferDAO();
            // Rows without an Item are dropped first, as in validation.
            stockTransfer.TransferItems = stockTransfer.TransferItems.Where(o => (o.Item != null)).ToList();
            if(stockTransfer.TransferItems.Any(o=>o.Item == null))
                stockTransfer = await dao.GetById(stockTransfer.Id);
            // A linked voucher is always sent to the recycle bin here, whatever IsWithVoucher
            // says.
            if (stockTransfer.Voucher != null)
            {
               
                VoucherBE voucherBE = new VoucherBE();
                VoucherDAO voucherDAO = new VoucherDAO();
                await voucherBE.RemoveToRecycle(stockTransfer.Voucher, true);
            }
            bool updateOrder = false;

            foreach (var transferItem in stockTransfer.TransferItems)
            {
                // Only saved rows, with a non-empty Id, that came from an order item have their
                // quantities subtracted. Example: delivered 10, row quantity 4 gives 6.
                if (transferItem.RequestItemSource != null && transferItem.Id != Guid.Empty)
                {
                    transferItem.RequestItemSource.QuantityDelivered -= transferItem.Quantity;
                    transferItem.RequestItemSource.MainQuantityDelivered -= transferItem.MainQuantity;
                    updateOrder = true;
                }
            }

            // The reduced delivered quantities are merged before the delete, so the order items
            // keep the corrected totals after the transfer is gone.
            if(updateOrder)
                await dao.MergeAsync(stockTransfer);

            return await dao.DeleteAsync(stockTransfer);
        }

        /// <summary>
        /// Applies only to items flagged NoSaleZeroBalance. Other items may be transferred beyond
        /// their balance.
        /// </summary>
        public async Task checkItemBalanceBy(StockTransferItemVO invoiceItem)
        {
            if (!invoiceItem.Item.NoSaleZeroBalance)
                return;
            decimal curItemBalance = await new InvoiceItemMovementDAO().GetItemBalanceBy(invoiceItem.Item, invoiceItem.StoreFrom);
            // The balance at the source store is compared with the row's entered Quantity.
            // Example: balance 5 and Quantity 7 give -2, so the transfer is refused and the item
            // name is reported.
            if (curItemBalance - invoiceItem.Quantity < 0)
            {

                throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.NoQuantityInStock);
            }
        }
        /// <summary>
        /// Checks each row's stores against the property's allowed From and To lists. An empty list
        /// places no limit on that side, and two empty lists skip the check entirely.
        /// </summary>
        public void CheckItemListStoreBy(StockTransferPropertyVO stockTransferProperty, IList<StockTransferItemVO> stockTransferItemList)
        {
            if (stockTransferProperty.StoreListFromFiltered.Count == 0 && stockTransferProperty.StoreListToFiltered.Count == 0)
                return;
                // Reassigning the parameter only filters the local view. The caller's list is not
                // changed.
                stockTransferItemList = stockTransferItemList.Where(x=>x.Item != null).ToList();
            for (int i =0; i < stockTransferItemList.Count; i++)
            {
                StockTransferItemVO row = stockTransferItemList[i];
                // A row fails when the From list is non-empty and none of its entries has this
                // row's StoreFrom. The reported row number is i + 1 among rows that have an Item.
                if (stockTransferProperty.StoreListFromFiltered.Count != 0 && !stockTransferProperty.StoreListFromFiltered.Any(x => x.StoreFrom.Id == row.StoreFrom.Id))
                {
                    throw new BEException($"The {row.StoreFrom.Name} for the specified {row.Item.Name} at row {i+1}.", BEException.MessageNumber.NotExsistInProperty);
                }
                if (stockTransferProperty.StoreListToFiltered.Count != 0 && !stockTransferProperty.StoreListToFiltered.Any(x => x.StoreTo.Id == row.StoreTo.Id))
                {
                    throw new BEException($"The {row.StoreTo.Name} for the specified {row.Item.Name} at row {i + 1}.", BEException.MessageNumber.NotExsistInProperty);
                }
            }

           
        }
        /// <summary>
        /// Same integer rule as in validation, for a single row. The quantity is reset to 0 before
        /// the throw, so the caller's row keeps 0 after the exception.
        /// </summary>
        public void CheckItemQuantity(ref StockTransferItemVO stockTransferItem)
        {
            if ((stockTransferItem.Quantity % 1) != 0 && stockTransferItem.Item.QuantityIsInteger == CommonVO.ToggleOption.Yes)
            {
                stockTransferItem.Quantity = 0;
                throw new BEException($"Quantity - 1 , 23 , 456", BEException.MessageNumber.InvalidFormat); 
            }
        }

        /// <summary>
        /// Each distinct Code in the table becomes one transfer that is saved through Persist.
        /// Rejected rows and groups are collected in UnProcessRecords, which is written to a
        /// workbook when not empty.
        /// </summary>
        public async Task<string> ImportFromExcel(DataTable dataTable, Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
        {
            // Rows whose every field is DBNull or blank text are dropped before any other
            // processing.
            dataTable = dataTable.Rows.Cast<DataRow>()
            .Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string)))
            .CopyToDataTable();
            // ToList runs the grouping at once, so a non-empty Code that Convert.ToInt32 cannot
            // read throws here, before any transfer is built.
            var groups = dataTable.AsEnumerable()
                .Where(r => !string.IsNullOrEmpty(r["Code"].ToString()))
                .GroupBy(r => new
                {
                    Code = Convert.ToInt32(r["Code"])
                }).ToList();

            // Branches, stores (from both store columns) and items are each loaded in one batch
            // call. Each row is then matched in memory by code.
            IList<string> branches = dataTable.AsEnumerable().Where(row => !String.IsNullOrEmpty(row["Branch"].ToString())).Select(row => row["Branch"].ToString()).Distinct().ToList();
            IList<BranchVO> branchList = await new BranchBE().GetBranchListBy(branches);

            IList<string> stores = dataTable.AsEnumerable().SelectMany(row => new[] { row["FromStore"]?.ToString(), row["ToStore"]?.ToString() }).Where(store => !string.IsNullOrEmpty(store)).Distinct().ToList();
            IList<StoreVO> storeList = await new StoreBE().GetStoreListBy(stores);

            IList<string> itemCodes = dataTable.AsEnumerable().Where(row => !String.IsNullOrEmpty(row["ItemCode"].ToString())).Select(row => row["ItemCode"].ToString()).Distinct().ToList();
            IList<ItemVO> itemList = await new ItemDAO().GetItemsBy(itemCodes, "");

            // Grouping is by the Code text, so all rows sharing a Code form a single transfer and
            // take their header values from the group's first row.
            var groupedData = dataTable.AsEnumerable()
                .Where(row => !string.IsNullOrEmpty(row["Code"].ToString()))
                .GroupBy(row => row["Code"].ToString())
                .ToList();

            int numberOfGroupedRow = groupedData.Count;

            var invalidCodeRows = dataTable.AsEnumerable()
                .Where(row => string.IsNullOrEmpty(row["Code"].ToString()))
                .ToList();

            // Rows with an empty Code belong to no group and are only reported.
            if (invalidCodeRows.Count > 0)
            {
                excelRecordMessages.AddToNewRecordToExcel(invalidCodeRows, "The 'Code' field for this record is empty.");
            }


            ItemUnitDAO itemUnitDAO = new ItemUnitDAO();
            // Each group is handled independently. A failure in one group is caught below and does
            // not stop the others.
            foreach (var group in groupedData)
            {
                List<DataRow> acceptedRows = new List<DataRow>();
                // Becomes true only after all rows are read, and tells the catch block whether a
                // failure came from Persist or from the header checks.
                bool rowsRead = false;
                try
                {
                    DataRow firstRecord = group.First();

                    string Code = Convert.ToString(group.Key);

                    if (string.IsNullOrEmpty(Code))
                    {
                        excelRecordMessages.AddToNewRecordToExcel(group, "The 'Code' field is required.");
                        continue;
                    }

                    // Builds the transfer from the default property and clears the fifty blank
                    // rows, so only imported rows remain.
                    StockTransferVO stockTransfer = await GetNewStockTransfer(null, null);
                    stockTransfer.TransferItems.Clear();
                    stockTransfer.Code = Code;

                    // A code already used by a saved transfer rejects the whole group.
                    if (await dao.isCodeExist(stockTransfer))
                    {
                        excelRecordMessages.AddToNewRecordToExcel(group, "The 'Code' already exists in the database.");
                        continue;
                    }

                    if (string.IsNullOrEmpty(Convert.ToString(firstRecord["Date"])))
                    {
                        excelRecordMessages.AddToNewRecordToExcel(group, "The 'Date' field is required.");
                        continue;
                    }
                    stockTransfer.TransferDate = Convert.ToDateTime(firstRecord["Date"]);

                    // Dates earlier than 1 January 1753 are refused, as the message states. This
                    // path also advances CurrentRow by the group size, because the per-row loop
                    // that would count these rows is skipped.
                    if (stockTransfer.TransferDate < new DateTime(1753, 1, 1))
                    {
                        excelRecordMessages.CurrentRow += group.Count();
                        excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, "The 'Date' field for this record contains a value earlier than 01/01/1753, which is not supported by the database.");
                        continue;
                    }

                    stockTransfer.SpecialNumber = Convert.ToString(firstRecord["SpecialNumber"]);
                    stockTransfer.BookNumber = Convert.ToString(firstRecord["BookNumber"]);
                    stockTransfer.Document = Convert.ToString(firstRecord["Document"]);
                    stockTransfer.Note = Convert.ToString(firstRecord["Note"]);

                    // An empty Branch keeps the property's default branch. A code not found in
                    // branchList sets Branch to null.
                    string Branch = Convert.ToString(firstRecord["Branch"]);
                    if (!string.IsNullOrEmpty(Branch))
                    {
                        stockTransfer.Branch = branchList.FirstOrDefault(x => x.Code == Branch);
                    }

                    // Each row is checked on its own. A rejected row is reported and left out, and
                    // the rest of the group still forms the transfer.
                    foreach (DataRow reconRow in group)
                    {
                        try
                        {
                            // Counted before any check, so every row read from the group advances
                            // CurrentRow, whether it is accepted or not.
                            excelRecordMessages.CurrentRow++;
                            StockTransferItemVO stockTransferItem = new StockTransferItemVO();
                       

                            stockTransferItem.Note = Convert.ToString(reconRow["RowNote"]);

                            string ItemCode = Convert.ToString(reconRow["ItemCode"]);
                            if (string.IsNullOrEmpty(ItemCode))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'ItemCode' field is required.");
                                continue;
                            }
                            stockTransferItem.Item =  itemList.FirstOrDefault(x => x.Code.Equals(ItemCode));

                            if (stockTransferItem.Item == null)
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'ItemCode' does not exist in the database.");
                                continue;
                            }

                            string UnitCode = Convert.ToString(reconRow["UnitCode"]);
                            string UnitBarcode = Convert.ToString(reconRow["UnitBarcode"]);
                            if (string.IsNullOrEmpty(UnitCode) && string.IsNullOrEmpty(UnitBarcode))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "Either 'UnitCode' or 'UnitBarcode' field is required.");
                                continue;
                            }

                            // UnitCode takes priority. Example: UnitCode "5" with no unit of code
                            // 5 on the item falls through to UnitBarcode, if one was given. A
                            // non-numeric UnitCode rejects the row without trying the barcode.
                            if (!string.IsNullOrEmpty(UnitCode))
                            {
                                int unitCode;
                                if (!int.TryParse(UnitCode, out unitCode))
                                {
                                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'UnitCode' field must be a number.");
                                    continue;
                                }

                                var unitAttr = stockTransferItem.Item.Units.FirstOrDefault(x => x.Unit.Code == unitCode);
                                stockTransferItem.Unit = unitAttr?.Unit;
                            }

                            // The barcode is tried only when UnitCode gave no unit.
                            if ((stockTransferItem.Unit == null) && (!string.IsNullOrEmpty(UnitBarcode)))
                            {
                                var unitBarcode = stockTransferItem.Item.Units.FirstOrDefault(x => x.BarCode.Equals(UnitBarcode));
                                stockTransferItem.Unit = unitBarcode?.Unit;
                            }

                            if (stockTransferItem.Unit == null)
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "Could not find a matching unit with the provided 'UnitCode' or 'UnitBarcode'.");
                                continue;
                            }

                            string FromStore = Convert.ToString(reconRow["FromStore"]);
                            if (string.IsNullOrEmpty(FromStore))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'FromStore' field is required.");
                                continue;
                            }
                            stockTransferItem.StoreFrom = storeList.FirstOrDefault(x => x.Code.Equals(FromStore));

                            if (stockTransferItem.StoreFrom == null)
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'FromStore' does not exist in the database.");
                                continue;
                            }

                            string ToStore = Convert.ToString(reconRow["ToStore"]);
                            if (string.IsNullOrEmpty(ToStore))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'ToStore' field is required.");
                                continue;
                            }
                            stockTransferItem.StoreTo = storeList.FirstOrDefault(x => x.Code.Equals(ToStore));

                            if (stockTransferItem.StoreTo == null)
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'ToStore' does not exist in the database.");
                                continue;
                            }

                            string Quantity = Convert.ToString(reconRow["Quantity"]);

                            if (string.IsNullOrEmpty(Quantity))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'Quantity' field is required.");
                                continue;
                            }
                            if (!decimal.TryParse(Quantity, out decimal quantity))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'Quantity' field must be a number.");
                                continue;
                            }

                            stockTransferItem.Quantity = quantity;

                            string Price = Convert.ToString(reconRow["Price"]);
                            decimal price = 0;
                            // Price is optional and stays 0 when blank. Only a non-blank value
                            // that does not parse rejects the row.
                            if (!string.IsNullOrEmpty(Price) && !decimal.TryParse(Price, out price))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, "The 'Price' field must be a number.");
                                continue;
                            }

                            stockTransferItem.ItemPrice = price;
                            stockTransferItem.Reference = Convert.ToString(reconRow["Reference"]);
                            stockTransfer.TransferItems.Add(stockTransferItem);
                            // The accepted rows are kept so they can be reported if Persist later
                            // fails, since rejected rows were already reported.
                            acceptedRows.Add(reconRow);
                        }
                        catch (Exception e)
                        {
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(reconRow, e.Message);
                        }
                    }
                    // Rows rejected above are simply missing from the transfer. If none are left,
                    // or Persist fails validation, the rows still in the transfer are reported
                    // below with the error message.
                    rowsRead = true;
                    await Persist(stockTransfer);
                }
                catch (Exception e)
                {
                    // After all rows were read, only the accepted rows are reported, so rejected
                    // rows are not listed twice. Otherwise the whole group is reported with the
                    // error.
                    if (rowsRead)
                    {
                        foreach (DataRow acceptedRow in acceptedRows)
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(acceptedRow, e.Message);
                    }
                    else
                        excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, e.Message);
                }
            }
          

            // The workbook name is built from unpadded date and time parts, so for example day 1,
            // month 12 and day 11, month 2 both yield "112".
            if (excelRecordMessages.UnProcessRecords.Rows.Count > 0)
            {
                excelRecordMessages.UnProcessRecordsExcelFileName = $@"UnSaved_StockTransfer_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
                excelRecordMessages.UnProcessRecords.SaveDataTableToExcel( excelRecordMessages.UnProcessRecordsExcelFileName);
            }
            // The saved count is the number of non-empty rows minus the number of reported rows.
            return $"A total of {dataTable.Rows.Count - excelRecordMessages.UnProcessRecords.Rows.Count} records were saved successfully.";
        }

        /// <summary>
        /// Wraps the DAO search and turns each projection row into a partial StockTransferVO for
        /// listing. No transfer rows are loaded, and the Branch objects carry only their names.
        /// </summary>
        public async Task<IList<StockTransferVO>> GetBySearch(DateTime from, DateTime to, int fromCode, int toCode, Guid? store, Guid? storeTo, Guid? currency, string bookNumber, string document, BranchVO branch, IList<Guid> userIds, bool? isPosted, IList<Guid> itemIds, StockTransferPropertyVO stockTransferProperty, BranchVO toBranch)
        {
            IList stockTransferList = await dao.GetBySearch(from, to, fromCode, toCode, store, storeTo, currency, bookNumber, document, branch, userIds, isPosted, itemIds, stockTransferProperty, toBranch);
            IList<StockTransferVO> stockTransfersChildList = new List<StockTransferVO>();

            int b = 0;
            // Columns are read by position with b, so this order must match the DAO projection
            // exactly: id, code, book number, date, total, both stores, posted flag, property id
            // and names, then the branch pair and the to-branch pair.
            foreach (object[] objects in stockTransferList)
            {
                b = 0;

                StockTransferVO stock = new StockTransferVO();
                stock.Id = (Guid)objects[b++];
                stock.Code = Convert.ToString(objects[b++]);
                stock.BookNumber = Convert.ToString(objects[b++]);
                stock.TransferDate = Convert.ToDateTime(objects[b++]);
                stock.Total = Convert.ToDecimal(objects[b++]);
                stock.StoreFrom = (StoreVO)objects[b++];
                stock.StoreTo = (StoreVO)objects[b++];
                stock.IsPost = Convert.ToBoolean(objects[b++]);
                stock.StockTransferProperty = new StockTransferPropertyVO();
                stock.StockTransferProperty.Id = (Guid)objects[b++];
                stock.StockTransferProperty.LocalName = Convert.ToString(objects[b++]);
                stock.StockTransferProperty.EnglishName = Convert.ToString(objects[b++]);
                // A null in the first branch column leaves Branch null.
                if (objects[b] != null)
                {
                    stock.Branch = new BranchVO();
                    stock.Branch.LocalName = Convert.ToString(objects[b++]);
                    stock.Branch.EnglishName = Convert.ToString(objects[b++]);
                }
                else
                {
                    // Skipping both branch columns keeps b pointing at the to-branch pair.
                    b += 2;
                }
                // The to-branch pair is last, so no skip is needed when it is null.
                if (objects[b] != null)
                {
                    stock.ToBranch = new BranchVO();
                    stock.ToBranch.LocalName = Convert.ToString(objects[b++]);
                    stock.ToBranch.EnglishName = Convert.ToString(objects[b++]);
                }

                stockTransfersChildList.Add(stock);
            }
            return stockTransfersChildList;
        }
        /// <summary>
        /// Loads the rows of many transfers in one query and attaches them by transfer Id. Null or
        /// empty input does nothing.
        /// </summary>
        internal async Task FetchStockTransferListItems(IList<StockTransferVO> stockTransferList)
        {
            if (stockTransferList == null || stockTransferList.Count <= 0)
                return;

            // Only the transfer Ids are sent to the DAO.
            var stkTransIds = stockTransferList.Select(x => x.Id).ToList();
            IList itemsList = await new StockTransferDAO().FetchStockTransferListItemsBy(stkTransIds);

            // Every transfer's TransferItems is set to null first. A transfer with no rows in the
            // result therefore ends with null, not an empty list.
            stockTransferList.Modify(x => x.TransferItems = null);
            int b = 0;
            // Each projection row is read by position in the order item, unit, source store,
            // destination store, then owning transfer Id. The item, unit and stores are new
            // partial objects holding only their id, code and names.
            foreach (Object[] objects in itemsList)
            {
                b = 0;

                StockTransferItemVO criItem = new StockTransferItemVO();
                criItem.Id = (Guid)objects[b++];
                criItem.Quantity = Convert.ToDecimal(objects[b++]);
                criItem.ItemPrice = Convert.ToDecimal(objects[b++]);
                criItem.Note = Convert.ToString(objects[b++]);

                criItem.Item = new ItemVO();
                criItem.Item.Id = (Guid)objects[b++];
                criItem.Item.Code = Convert.ToString(objects[b++]);
                criItem.Item.LocalName = Convert.ToString(objects[b++]);
                criItem.Item.EnglishName = Convert.ToString(objects[b++]);

                criItem.Unit = new ItemAttributeVO();
                criItem.Unit.Id = (Guid)objects[b++];
                criItem.Unit.Code = Convert.ToInt32(objects[b++]);
                criItem.Unit.LocalName = Convert.ToString(objects[b++]);
                criItem.Unit.EnglishName = Convert.ToString(objects[b++]);

                criItem.StoreFrom = new  StoreVO();
                criItem.StoreFrom.Id = (Guid)objects[b++];
                criItem.StoreFrom.Code = Convert.ToString(objects[b++]);
                criItem.StoreFrom.LocalName = Convert.ToString(objects[b++]);
                criItem.StoreFrom.EnglishName = Convert.ToString(objects[b++]);

                criItem.StoreTo = new  StoreVO();
                criItem.StoreTo.Id = (Guid)objects[b++];
                criItem.StoreTo.Code = Convert.ToString(objects[b++]);
                criItem.StoreTo.LocalName = Convert.ToString(objects[b++]);
                criItem.StoreTo.EnglishName = Convert.ToString(objects[b++]);

                // The last column is the owning transfer's Id, which is used to find the transfer
                // in stockTransferList.
                Guid clearId = (Guid)objects[b++];
                StockTransferVO stock = stockTransferList.FirstOrDefault(x => x.Id == clearId);
                // The list is created on the first row for each transfer, after the reset above.
                stock.TransferItems ??= new List<StockTransferItemVO>();
                criItem.StockTransfer = stock;
                stock.TransferItems.Add(criItem);
            }
        }
    }
}
