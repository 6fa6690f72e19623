/*
 * Validates and normalizes an invoice and its item rows before saving, throwing a BEException with
 * a message number at the first rule that fails. invoiceValidation first checks header fields that
 * the invoice's InvoiceProperty makes mandatory. It then walks each item row: it drops rows
 * without an item, numbers and back-links the rest, and checks prices, notes, tax, subscriptions,
 * serial numbers, expiry dates, returns, cost centers and projects, calling
 * noSaleZeroBalanceValidation for stock. After the loop it checks totals, accounts, client and
 * special number, numbers the conditions, fills the client name and replaces the installment list.
 * Many steps change the invoice, so the caller's object is already modified when a later check
 * throws.
 */
using Business.Accounts;
using Business.Commons;
using Business.Store.Manufacturing;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Construction;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.Store.InvoiceVO;
using _VO = Data.VO.Store;
using VO = Data.VO.Store;

namespace Business.Store
{
    public partial class InvoiceBE
    {
        /// <summary>
        /// Runs checks in a fixed order and stops at the first failure, so the message reports only
        /// the earliest broken rule.
        /// </summary>
        public async Task invoiceValidation(VO.InvoiceVO invoice)
        {
            if (invoice.InvoiceProperty.IsBranchMandatory && invoice.Branch == null)
            {
                throw new BEException(nameof(invoice.Branch), BEException.MessageNumber.FieldIsNull);
            }

            if (invoice.InvoiceProperty.IsRepresentativeMandatory && invoice.Representative == null)
            {
                throw new BEException(nameof(invoice.Representative), BEException.MessageNumber.FieldIsNull);
            }

            // Cost center compulsion uses the Compulsory enum rather than a bool; only the Yes
            // value enforces it here.
            if (invoice.InvoiceProperty.CostCenterCompulsory == Data.VO.Store.InvoicePropertiesVO.Compulsory.Yes && invoice.CostCenter == null)
            {
                throw new BEException("Cost Center", BEException.MessageNumber.CostCenterIsNull);
            }

            // Used only for the serial number uniqueness check on new, unposted invoices further
            // down.
            ItemSerialNumberDAO daoItemSerialNumber = new();

            // Rows without an item are removed before any row check, so the loop can dereference
            // invoiceItem.Item; the filtered list also drives the empty-invoice check after the
            // loop.
            invoice.InvoiceItems = invoice.InvoiceItems.Where(o => o.Item != null).ToList();

            // Rows are renumbered from 1 in list order after filtering; e.g. three rows where the
            // second has no item leave two rows numbered 1 and 2.
            int sequence = 1;

            foreach (var invoiceItem in invoice.InvoiceItems)
            {
                // The back-link matters because noSaleZeroBalanceValidation reads
                // invoiceItem.Invoice to decide whether the row belongs to a sale.
                invoiceItem.Invoice = invoice;

                // On purchases the item object itself is changed as a side effect, recording the
                // client name as its latest supplier.
                if (invoice.Kind == Kinds.Purchase && !string.IsNullOrEmpty(invoice.ClientName))
                {
                    invoiceItem.Item.LatestSupplier = invoice.ClientName;
                }

                invoiceItem.ItemSequence = sequence++;

                // Only negative prices are rejected; a price of exactly zero passes.
                if (invoiceItem.ItemPrice < 0)
                {
                    throw new BEException(invoiceItem.Item?.Name, BEException.MessageNumber.MustBeGreaterThanZero);
                }

                // The note text itself, not the item name, is passed as the message argument.
                if (!string.IsNullOrEmpty(invoiceItem.Note) && invoiceItem.Note.Length > 255)
                {
                    throw new BEException(invoiceItem.Note, BEException.MessageNumber.NoteIsLong);
                }

                // A row without a tax record may not carry any tax; e.g. TaxAmount 0 with
                // PercentageTax 5 throws.
                if (invoiceItem.Tax == null)
                {
                    if (invoiceItem.TaxAmount > 0 || invoiceItem.PercentageTax > 0)
                    {
                        throw new BEException(
                       $"Tax for {invoiceItem.Item.Name}", BEException.MessageNumber.SelectAccount);
                    }
                }

                // For items without serial tracking, a serial list holding entries of another item
                // is cleared; Out is checked first, and when it is cleared the In list is left
                // untouched in this pass.
                if (!invoiceItem.Item.IsSerialNumberActive && invoiceItem.ItemSerialNumbersOut != null && invoiceItem.ItemSerialNumbersOut.Any(o => o.Item != null && o.Item.Id != invoiceItem.Item.Id))
                {
                    invoiceItem.ItemSerialNumbersOut = null;
                }
                else if (!invoiceItem.Item.IsSerialNumberActive && invoiceItem.ItemSerialNumbersIn != null && invoiceItem.ItemSerialNumbersIn.Any(o => o.Item != null && o.Item.Id != invoiceItem.Item.Id))
                {
                    invoiceItem.ItemSerialNumbersIn = null;
                }

                // Commission items need both a representative on the invoice and a positive
                // commission price, checked in that order.
                if (invoiceItem.Item.CommissionApply && invoice.Representative == null)
                {
                    throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.RepresentativeIsNull);
                }

                if (invoiceItem.Item.CommissionApply && invoiceItem.Item.CommissionPrice <= 0)
                {
                    throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.CommissionPriceIsZero);
                }

                if (invoiceItem.Item.NoteCompulsory && string.IsNullOrEmpty(invoiceItem.Note))
                {
                    throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.NoteIsNull);
                }

                if (invoiceItem.Item.CostCenterCompulsory && invoiceItem.CostCenter == null)
                {
                    throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.CostCenterIsNull);
                }

                // The row counts itself once, so a count above 1 means another row in this invoice
                // has the same note; e.g. two rows with note "A" give 2 and throw without a
                // database call. Only a note unique within the invoice is checked against stored
                // rows through _dao.
                if (invoiceItem.Item.NoDuplicateNote && !string.IsNullOrEmpty(invoiceItem.Note))
                {
                    var isItemNoteExist = invoice.InvoiceItems.Where(o => string.Equals(o.Note, invoiceItem.Note)).ToList().Count > 1;

                    if (!isItemNoteExist)
                    {
                        isItemNoteExist = await _dao.IsInvoiceItemNoteExist(invoiceItem);
                    }

                    if (isItemNoteExist)
                    {
                        throw new BEException("Note " + invoiceItem.Note, BEException.MessageNumber.NoteIsDuplicated);
                    }
                }

                // ItemClass is unproxied and written back before its Subscription flag is read
                // below.
                invoiceItem.Item.ItemClass = await invoiceItem.Item.ItemClass.UnproxyAsync();

                // Return sales skip these rules. Comparing nullable dates with < yields false when
                // either is null, which is why both null checks are listed separately; a range
                // where to precedes from also fails.
                if (invoice.Kind != Kinds.ReturnSale)
                {
                    if (invoiceItem.Item.ItemClass.Subscription && invoiceItem.InvoiceItemSubscription != null && invoiceItem.InvoiceItemSubscription.Subscriber == null)
                    {
                        throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.FieldIsNull);
                    }
                    if (invoiceItem.Item.ItemClass.Subscription && invoiceItem.InvoiceItemSubscription != null &&
                        (invoiceItem.InvoiceItemSubscription.SubscriptionToDate < invoiceItem.InvoiceItemSubscription.SubscriptionFromDate ||
                        (invoiceItem.InvoiceItemSubscription.SubscriptionToDate == null ||
                        invoiceItem.InvoiceItemSubscription.SubscriptionFromDate == null)))
                    {
                        throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.FromDateSmallerThanToDate);
                    }
                    // A valid subscription is linked back to its row; for item classes without
                    // subscriptions any attached subscription is dropped.
                    if (invoiceItem.Item.ItemClass.Subscription && invoiceItem.InvoiceItemSubscription != null && invoiceItem.InvoiceItemSubscription.Subscriber != null)
                    {
                        invoiceItem.InvoiceItemSubscription.InvoiceItem = invoiceItem;
                    }
                    else if (!invoiceItem.Item.ItemClass.Subscription)
                    {
                        invoiceItem.InvoiceItemSubscription = null;
                    }
                }

                // Unlike the block above, this check also covers return sales, so a return-sale
                // subscription without a subscriber fails here with ", Subscriber" in the message.
                if (invoiceItem.Item.ItemClass.Subscription && invoiceItem.InvoiceItemSubscription != null && invoiceItem.InvoiceItemSubscription.Subscriber == null)
                {
                    throw new BEException(invoiceItem.Item.Name + ", Subscriber", BEException.MessageNumber.FieldIsNull);
                }

                // Stock check per row, run before the serial number handling.
                await noSaleZeroBalanceValidation(invoice, invoiceItem, daoInvoiceItemMovement);

                // Incoming kinds drop blank serials and then require one serial per unit; e.g.
                // quantity 3 with entries "S1", "", "S2" leaves 2 and throws. A null incoming list
                // skips these checks entirely.
                if (invoiceItem.Item.IsSerialNumberActive)
                {
                    if (invoice.Kind == Kinds.Purchase || invoice.Kind == Kinds.ReturnSale || invoice.Kind == Kinds.Production)
                    {
                        if (invoiceItem.ItemSerialNumbersIn != null)
                        {
                            invoiceItem.ItemSerialNumbersIn = invoiceItem.ItemSerialNumbersIn.Where(o => !string.IsNullOrEmpty(o.SerialNumber)).ToList();

                            if (invoiceItem.Item.IsSerialNumberActive && invoiceItem.Quantity != invoiceItem.ItemSerialNumbersIn.Count)
                            {
                                throw new BEException(
                                    $"{invoiceItem.Item.Name}", BEException.MessageNumber.NoSerialNumberOrQuantityWrongSelected);
                            }

                            var itemSerialNummbers = invoiceItem.ItemSerialNumbersIn.Select(o => o.SerialNumber).ToList();

                            // Uniqueness against stored serials is queried only for invoices that
                            // are neither posted nor yet given an Id.
                            if (!invoice.IsPost && invoice.Id == Guid.Empty)
                            {
                                if (await daoItemSerialNumber.isSerialNumberExist(invoiceItem.Id, itemSerialNummbers))
                                {
                                    throw new BEException(
                                        $"{invoiceItem.Item.Name}", BEException.MessageNumber.ItemOrStoreAlreadyExist);
                                }
                            }
                        }
                    }
                    else if (invoice.Kind == Kinds.Sale || invoice.Kind == Kinds.ReturnPurchase || invoice.Kind == Kinds.Packing)
                    {
                        // Outgoing kinds need a non-empty list before blanks are filtered, and the
                        // filtered count must equal the quantity; a fractional quantity such as
                        // 2.5 can never match a count.
                        if (invoiceItem.ItemSerialNumbersOut == null || invoiceItem.ItemSerialNumbersOut.Count == 0)
                        {
                            throw new BEException(
                             $"{invoiceItem.Item.Name}", BEException.MessageNumber.NoSerialNumberOrQuantityWrongSelected);
                        }

                        invoiceItem.ItemSerialNumbersOut = invoiceItem.ItemSerialNumbersOut.Where(o => !string.IsNullOrEmpty(o.SerialNumber)).ToList();

                        if (invoiceItem.Quantity != invoiceItem.ItemSerialNumbersOut.Count)
                        {
                            throw new BEException(
                                    $"{invoiceItem.Item.Name}", BEException.MessageNumber.NoSerialNumberOrQuantityWrongSelected);
                        }
                    }
                }

                // Outgoing kinds must name which expiry batch the item leaves from.
                if (invoice.Kind == Kinds.Sale || invoice.Kind == Kinds.ReturnPurchase || invoice.Kind == Kinds.Packing)
                {
                    if (invoiceItem.Item.UseExpiryDate && invoiceItem.ItemExpiryDateOut == null)
                    {
                        throw new BEException($"{invoiceItem.Item.Name}", BEException.MessageNumber.ExpiryItemIsNull);
                    }
                }

                // An incoming expiry batch cannot be reduced below what was already sold from it;
                // e.g. QuantitySold 8 with Quantity 5 throws.
                if (invoiceItem.Item.UseExpiryDate && invoiceItem.ItemExpiryDateIn != null && invoiceItem.ItemExpiryDateIn.QuantitySold > invoiceItem.Quantity)
                {
                    throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.QuantityHasBeenSold);
                }

                // When the property is on, a sale price below the item's cost price is rejected
                // and both values appear in the message.
                if (invoice.Kind == Kinds.Sale && invoice.InvoiceProperty.ValidateSalePriceMoreCost &&
                    invoiceItem.ItemPrice != invoiceItem.Item.CostPrice && invoiceItem.ItemPrice < invoiceItem.Item.CostPrice)
                {
                    throw new BEException($"{invoiceItem.ItemPrice} < {invoiceItem.Item.CostPrice}",
                        BEException.MessageNumber.TheAmountMustBeGreaterThan);
                }

                // The row quantity may not exceed the amount _dao returns for this row and its
                // source row; on success QuantityReturned is set to the row quantity.
                if (invoiceItem.InvoiceItemReturn != null)
                {
                    var quantityReturned = await _dao.GetSumItemQuantityReturned(invoiceItem.Id, invoiceItem.InvoiceItemReturn.InvoiceItemSource.Id);

                    if (invoiceItem.Quantity > quantityReturned)
                    {
                        throw new BEException(invoiceItem.Item.Name + " For Return Left", BEException.MessageNumber.NoQuantityInStock);
                    }

                    invoiceItem.InvoiceItemReturn.QuantityReturned = invoiceItem.Quantity;
                }

                // Raw entries with an empty Id are removed; any exception from the filtering is
                // swallowed and the list left as it was.
                if (invoiceItem.Item.ItemRaws != null)
                {
                    try
                    {
                        invoiceItem.Item.ItemRaws = invoiceItem.Item.ItemRaws.Where(o => o.Id != Guid.Empty).ToList();
                    }
                    catch (Exception) { }
                }

                // Gives the item an empty barcode list when none was supplied, so it is never null
                // after validation.
                if (invoiceItem.Item.LinkedBarcodeList == null)
                {
                    invoiceItem.Item.LinkedBarcodeList = new List<Data.VO.Store.LinkedBarcodeVO>();
                }

                // Unproxied so that ProjectMandatory can be read from a loaded object in the next
                // check.
                if (invoiceItem.CostCenter != null)
                {
                    invoiceItem.CostCenter = await invoiceItem.CostCenter.UnproxyAsync();
                }

                // Cost center and project can each make the other mandatory; the messages carry
                // the row number.
                if (invoiceItem.CostCenter?.ProjectMandatory == Data.VO.Commons.CommonVO.ToggleOption.Yes && invoiceItem.Project == null)
                {
                    throw new BEException($"Row: {invoiceItem.ItemSequence} \nProject ", BEException.MessageNumber.FieldIsNull);
                }
                if (invoiceItem.Project?.CostCenterMandatory == Data.VO.Commons.CommonVO.ToggleOption.Yes && invoiceItem.CostCenter == null)
                {
                    throw new BEException($"Row: {invoiceItem.ItemSequence} \nCost Center ", BEException.MessageNumber.FieldIsNull);
                }

                // A nonzero remainder mod 1 means a fractional part; e.g. 2.5 % 1 is 0.5 and
                // throws when the item requires whole quantities.
                if ((invoiceItem.Quantity % 1) != 0 && invoiceItem.Item.QuantityIsInteger == Data.VO.Commons.CommonVO.ToggleOption.Yes)
                {
                    throw new BEException($"Row : {invoiceItem.ItemSequence}\nQuantity - 1 , 23 , 456", BEException.MessageNumber.InvalidFormat);
                }

                // Sales order rows taken from an order that forbids exceeding may not ask for more
                // than is left; e.g. QuantityLeft 4 with Quantity 5 throws.
                if (invoice.Type == _VO.InvoiceVO.InvoiceTypes.SalesOrder &&
                    invoiceItem.OrderItemSource != null &&
                    invoiceItem.OrderItemSource.OrderParent.OrderProperty.NotAllowedExceedingQuantity == Data.VO.Commons.CommonVO.ToggleOption.Yes &&
                    invoiceItem.OrderItemSource.QuantityLeft < invoiceItem.Quantity)
                {
                    throw new BEException($"Row : {invoiceItem.ItemSequence}\nQuantity : {invoiceItem.OrderItemSource.QuantityLeft} < {invoiceItem.Quantity}",
                        BEException.MessageNumber.QuantityExceedsAvailable);
                }
            }

            // Reached when every row lacked an item or none was given, since the loop then ran
            // over an empty list.
            if (invoice.InvoiceItems.Count == 0)
            {
                throw new BEException("", BEException.MessageNumber.NoItemInserted);
            }

            // Any row with a tax percentage above 100 fails the whole invoice.
            if (invoice.InvoiceItems.Where(o => o.PercentageTax > 100).ToList().Count > 0)
            {
                throw new BEException("", BEException.MessageNumber.WrongPercentageValue);
            }

            // Credit invoices must name a credit account.
            if (invoice.Type == InvoiceVO.InvoiceTypes.Credit ||
                invoice.Type == InvoiceVO.InvoiceTypes.Credit ||
                invoice.Type == InvoiceVO.InvoiceTypes.Credit)
            {
                if (invoice.AccountCredit == null)
                {
                    throw new BEException("", BEException.MessageNumber.AccountCreditIsNull);
                }
            }

            // Credit invoices also need a customer or supplier unless the invoice property turns
            // this off.
            if (!invoice.InvoiceProperty.IgnoreClientCreditValidation &&
           invoice.Type == InvoiceVO.InvoiceTypes.Credit && invoice.CustomerSupplier == null)
            {
                throw new BEException(invoice.Code, BEException.MessageNumber.NoClientSelected);
            }

            // Production and packing invoices always need a customer or supplier, and further down
            // a credit account.
            if (invoice.Kind == Kinds.Production || invoice.Kind == Kinds.Packing)
            {
                if (invoice.CustomerSupplier == null)
                {
                    throw new BEException("", BEException.MessageNumber.NoClientSelected);
                }
            }

            // Every row needs a store and, below, a unit; the message does not name the row.
            if (invoice.InvoiceItems.Any(o => o.Store == null))
            {
                throw new BEException("", BEException.MessageNumber.StoreIsNull);
            }

            // A zero gross total is rejected except on orders, packing and production; a negative
            // total does not trigger this check.
            if (invoice.Type != InvoiceVO.InvoiceTypes.SalesOrder && invoice.Type != InvoiceVO.InvoiceTypes.PurchaseOrder && invoice.TotalGross == 0
                && invoice.Kind != Kinds.Packing && invoice.Kind != Kinds.Production)
            {
                throw new BEException("", BEException.MessageNumber.MustBeGreaterThanZero);
            }

            if (invoice.InvoiceItems.Any(o => o.Unit == null))
            {
                throw new BEException("", BEException.MessageNumber.UnitIsNull);
            }

            if ((invoice.Kind == Kinds.Packing || invoice.Kind == Kinds.Production) && invoice.AccountCredit == null)
            {
                throw new BEException("", BEException.MessageNumber.AccountCreditIsNull);
            }

            // A debit account is required except on stock transfers, purchase orders, packing,
            // production and item opening balances.
            if (invoice.Type != InvoiceVO.InvoiceTypes.StockTransfer
                && invoice.Kind != Kinds.Packing && invoice.Type != InvoiceVO.InvoiceTypes.PurchaseOrder && invoice.Kind != Kinds.Production

                && invoice.AccountDebit == null && invoice.Kind != Kinds.ItemOpeningBalance)
            {
                throw new BEException("", BEException.MessageNumber.AccountDebitIsNull);
            }

            // Checks the typed client name, and runs before the name is copied from
            // CustomerSupplier below, so only a name already set passes.
            if (invoice.InvoiceProperty.IsClientCompulsory && string.IsNullOrEmpty(invoice.ClientName))
            {
                throw new BEException("", BEException.MessageNumber.NoClientSelected);
            }

            // Queries stored invoices only when uniqueness is enabled and a special number was
            // entered.
            if (invoice.InvoiceProperty.UniqueSpecialNumber && !string.IsNullOrEmpty(invoice.SpecialNumber) && await _dao.IsSpecialNumberTaken(invoice))
            {
                throw new BEException("Special Number " + invoice.SpecialNumber, BEException.MessageNumber.NoDuplicate);
            }

            // Conditions are numbered from 1 and linked to the invoice, mirroring the item rows.
            if (invoice.Conditions != null)
            {
                int itemSequence = 1;

                foreach (var item in invoice.Conditions)
                {
                    item.ItemSequence = itemSequence++;
                    item.Invoice = invoice;
                }
            }

            // The customer's name fills ClientName only when it is empty, so a typed name is kept.
            if (invoice.CustomerSupplier != null && string.IsNullOrEmpty(invoice.ClientName))
            {
                invoice.ClientName = invoice.CustomerSupplier.Name;
            }

            // Runs last, after all item and header checks; the invoice's list is replaced by
            // whatever InstallmentBE.Validation returns.
            invoice.InstallmentList = await new InstallmentBE().Validation(invoice.InstallmentList, invoice);
        }

        /// <summary>
        /// Skipped for auto-transfer and on-hold invoices; otherwise applies only to sale rows
        /// outside POS returns whose item forbids selling below zero stock. The quantity is scaled
        /// by getConversionRate. For a saved row only growth over OriginalQuantity is checked; e.g.
        /// 3 units at ratio 12 give 36, minus original 24 leaves 12, and a balance of 10 gives -2
        /// and throws, while reductions pass. A new row subtracts the full scaled quantity from the
        /// balance. It depends on invoiceValidation having set invoiceItem.Invoice.
        /// </summary>
        public async Task noSaleZeroBalanceValidation(VO.InvoiceVO invoice, VO.InvoiceItemVO invoiceItem, InvoiceItemMovementDAO daoInvoiceItemMovement)
        {
            if (invoice.InvoiceProperty.AutoTransfer)
            {
                return;
            }

            if (!invoice.InvoiceOnHold)
            {
                if (invoiceItem.Invoice != null && (invoiceItem.Invoice.Kind == Kinds.Sale || invoiceItem.Invoice.Kind == Kinds.Sale))
                {
                    if (invoiceItem.Invoice.Type != InvoiceTypes.POSReturn && invoiceItem.Item.NoSaleZeroBalance)
                    {
                        decimal invQTY = invoiceItem.Quantity;
                        decimal ratio = await getConversionRate(invoiceItem);
                        decimal currentQuantity = invQTY * ratio;

                        if (invoiceItem.Id != Guid.Empty)
                        {
                            decimal quantityDifference = currentQuantity - invoiceItem.OriginalQuantity;
                            if (quantityDifference >= 0)
                            {
                                var itemBalance = await daoInvoiceItemMovement.GetItemBalanceBy(invoiceItem.Item, invoiceItem.Store) - quantityDifference;

                                if (itemBalance < 0)
                                {
                                    throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.NoQuantityInStock);
                                }
                            }
                        }
                        else
                        {
                            var itemBalance = await daoInvoiceItemMovement.GetItemBalanceBy(invoiceItem.Item, invoiceItem.Store) - currentQuantity;

                            if (itemBalance < 0)
                            {
                                throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.NoQuantityInStock);
                            }
                        }
                    }
                }
            }
        }
    }
}
