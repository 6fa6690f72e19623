/*
 * Coordinates a manufacturing invoice with the purchase and sale invoices it holds, delegating
 * invoice work to a shared InvoiceBE. A new manufacturing invoice is seeded from a
 * ManufacturingProperty whose purchase and sale invoice properties produce two blank invoices.
 * Persist stamps and validates both invoices, saves the sale invoice before the purchase invoice,
 * unposts the sale if the purchase save fails, and only then merges the manufacturing invoice.
 * BuildSaleInvoice and CreateSaleInvoice derive a further sale invoice from a saved manufacturing
 * invoice's purchase rows. GetSaleInvoices lists invoices the DAO returns for a manufacturing
 * invoice id.
 */
using Business.Tools;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.DAO.Store.Manufacturing;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Store.Manufacturing;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Store.Manufacturing
{
    public class ManufacturingInvoiceBE
    {

        /// <summary>
        /// The same InvoiceBE instance handles validation, saving, unposting and recycling of the
        /// linked invoices.
        /// </summary>
        private ManufacturingInvoiceDAO _dao = new ManufacturingInvoiceDAO();
        private InvoiceBE invoiceBE = new InvoiceBE();

        /// <summary>
        /// Reloads the record by Id, so only the argument's Id matters, and reloads the sale
        /// invoice in full. Both linked invoices go to the recycle step first; the manufacturing
        /// invoice is deleted last, and the DAO's message is returned.
        /// </summary>
        public async Task<string> Delete(ManufacturingInvoiceVO manufacturingInvoice)
        {

            manufacturingInvoice = await _dao.GetEntityById<ManufacturingInvoiceVO>(manufacturingInvoice.Id);
            manufacturingInvoice.SaleInvoice = await new InvoiceDAO().GetBy(manufacturingInvoice.SaleInvoice.Id);



            if (manufacturingInvoice.PurchaseInvoice != null)
                await invoiceBE.RemoveToRecycle(manufacturingInvoice.PurchaseInvoice);

            if (manufacturingInvoice.SaleInvoice != null)
                await invoiceBE.RemoveToRecycle(manufacturingInvoice.SaleInvoice);

            return await _dao.DeleteAsync(manufacturingInvoice);
        }
        /// <summary>
        /// Without an argument the default ManufacturingProperty is used and must exist; otherwise
        /// the property is re-read by Id. The purchase property is checked first, so a missing sale
        /// property throws after the unsaved purchase invoice is built.
        /// </summary>
        public async Task<ManufacturingInvoiceVO> GetNew_ManufacturingInvoice(ManufacturingPropertyVO manufacturingProperty = null)
        {
            ManufacturingInvoiceVO manufacturingInvoice = new ManufacturingInvoiceVO();
            if (manufacturingProperty == null)
            {
                manufacturingInvoice.ManufacturingProperty = await new ManufacturingPropertyDAO().GetDefaultManufacturingPropertyBy();
                if (manufacturingInvoice.ManufacturingProperty == null)
                {
                    throw new BEException($"Manufacturing Property", BEException.MessageNumber.FieldIsNull);
                }
            }
            else
            {
                manufacturingInvoice.ManufacturingProperty = await new ManufacturingPropertyDAO().GetManufacturingPropertyBy(manufacturingProperty.Id);
            }

            if (manufacturingInvoice.ManufacturingProperty.InvoicePurchaseProperty == null)
            {
                throw new BEException($"Invoice Purchase Property", BEException.MessageNumber.FieldIsNull);
            }
            manufacturingInvoice.PurchaseInvoice = await new InvoiceBE().GetNewInvoice(manufacturingInvoice.ManufacturingProperty.InvoicePurchaseProperty);
            if (manufacturingInvoice.ManufacturingProperty.InvoiceSaleProperty == null)
            {
                throw new BEException($"Invoice Sale Property", BEException.MessageNumber.FieldIsNull);
            }
            manufacturingInvoice.SaleInvoice = await new InvoiceBE().GetNewInvoice(manufacturingInvoice.ManufacturingProperty.InvoiceSaleProperty);
            return manufacturingInvoice;
        }
        /// <summary>
        /// The returned string is MergeAsync's message; the earlier save messages are overwritten.
        /// </summary>
        public async Task<string> Persist(ManufacturingInvoiceVO manufacturingInvoice)
        {
            string msg = string.Empty;

            // A new code and number are assigned only when the invoice has not been saved yet.
            if (manufacturingInvoice.Id == Guid.Empty)
                await getLastCodeNumber(manufacturingInvoice);
            // The sale invoice takes the manufacturing code as its Document and copies
            // SpecialNumber and Note from the purchase invoice, with a null Note stored as an
            // empty string.
            manufacturingInvoice.PurchaseInvoice.UserEdited = AppBaseEntity.Instance.UserCurrentStatic;
            manufacturingInvoice.SaleInvoice.UserEdited = AppBaseEntity.Instance.UserCurrentStatic;
            manufacturingInvoice.SaleInvoice.Document = manufacturingInvoice.Code;
            manufacturingInvoice.SaleInvoice.SpecialNumber = manufacturingInvoice.PurchaseInvoice?.SpecialNumber;
            manufacturingInvoice.SaleInvoice.Note = manufacturingInvoice.PurchaseInvoice?.Note ?? string.Empty;
            // Type comes from the first type listed on the sale invoice's property; with none
            // listed, Type is left unchanged.
            var saleInvoiceType = manufacturingInvoice.SaleInvoice.InvoiceProperty.InvoicePropertyTypes.FirstOrDefault();
            if (saleInvoiceType != null)
            {
                manufacturingInvoice.SaleInvoice.Type = saleInvoiceType.Type;
            }
            
            // Both invoices are validated before either is saved.
            await invoiceBE.invoiceValidation(manufacturingInvoice.SaleInvoice);
            await invoiceBE.invoiceValidation(manufacturingInvoice.PurchaseInvoice);

            // If saving the purchase invoice throws, the already saved sale invoice is unposted by
            // Id and the exception is rethrown, so the manufacturing invoice is not merged.
            msg = await invoiceBE.Persist(manufacturingInvoice.SaleInvoice, true);            
            try
            {
                msg = await invoiceBE.Persist(manufacturingInvoice.PurchaseInvoice, true);
            }
            catch (System.Exception ex)
            {
                await invoiceBE.InvoiceUnpost(manufacturingInvoice.SaleInvoice.Id, null);
                throw ex;
            }


            msg = await _dao.MergeAsync(manufacturingInvoice);
            // Runs only when Id is still empty after the merge and the sale invoice has a voucher.
            // The voucher is re-read, then given the next code and number through two separate
            // field updates, code first.
            if (manufacturingInvoice.Id == Guid.Empty && manufacturingInvoice.SaleInvoice.Voucher != null)
            {
                VoucherDAO daoVoucher = new VoucherDAO();
                VoucherVO voucher = await daoVoucher.GetVoucherMiniBy(manufacturingInvoice.SaleInvoice.Voucher.Code, manufacturingInvoice.SaleInvoice.Voucher.VoucherProperty.Id);
                voucher.Code = await daoVoucher.GetLastCode(voucher.VoucherKind, voucher.VoucherProperty);
                await daoVoucher.UpdateAsync(voucher, "Code", voucher.Code);
                voucher.Number = await daoVoucher.getLastNumber(voucher.VoucherKind, voucher.VoucherProperty);
                await daoVoucher.UpdateAsync(voucher, "Number", voucher.Number);
            }
            return msg;
        }
        /// <summary>
        /// The code is the last stored code passed through StringLib.GetLastDigit, repeated while
        /// IsCodeExist reports it in use. The number is independent, e.g. a last number of 41 gives
        /// 42.
        /// </summary>
        private async Task getLastCodeNumber(ManufacturingInvoiceVO manufacturingInvoice)
        {
            manufacturingInvoice.Code = await _dao.GetLastCode(typeof(ManufacturingInvoiceVO));
            manufacturingInvoice.Code = StringLib.GetLastDigit(manufacturingInvoice.Code);
            while (await _dao.IsCodeExist(typeof(ManufacturingInvoiceVO), manufacturingInvoice.Id, manufacturingInvoice.Code))
            {
                manufacturingInvoice.Code = StringLib.GetLastDigit(manufacturingInvoice.Code);
            }
            manufacturingInvoice.Number = await _dao.getLastNumber() + 1;
        }


        /// <summary>
        /// Requires a saved manufacturing invoice, a sale invoice property and a loaded
        /// PurchaseInvoice, which is read without a null check. Returns an unsaved sale invoice
        /// whose header is copied from the purchase invoice and linked back through
        /// ManufacturingInvoiceId.
        /// </summary>
        public async Task<InvoiceVO> BuildSaleInvoice(ManufacturingInvoiceVO manufacturingInvoice)
        {
            if (manufacturingInvoice.Id == Guid.Empty) {
                throw new BEException($"Manufacturing Invoice", BEException.MessageNumber.FieldIsNull);
            }

            if (manufacturingInvoice.ManufacturingProperty?.InvoiceSaleProperty == null)
            {
                throw new BEException($"Invoice Sale Property", BEException.MessageNumber.FieldIsNull);
            }


            InvoiceVO saleInvoice = await invoiceBE.GetNewInvoice(manufacturingInvoice.ManufacturingProperty.InvoiceSaleProperty);

            // === ‌دریافت فاکتور خرید برای انتقال کالاها
            InvoiceVO purchaseInvoice = manufacturingInvoice.PurchaseInvoice;
            saleInvoice.InvoiceDate = purchaseInvoice.InvoiceDate;
            saleInvoice.DueDate = purchaseInvoice.DueDate;
            saleInvoice.Note = purchaseInvoice.Note;
            saleInvoice.Document = manufacturingInvoice.Code;
            saleInvoice.CurrencyEquivalent = purchaseInvoice.CurrencyEquivalent;
            saleInvoice.Currency = purchaseInvoice.Currency;
            saleInvoice.CustomerSupplier = purchaseInvoice.CustomerSupplier;
            saleInvoice.Branch = purchaseInvoice.Branch;
            saleInvoice.Store = purchaseInvoice.Store;
            saleInvoice.AccountDebit = purchaseInvoice.AccountDebit;
            saleInvoice.AccountCredit = purchaseInvoice.AccountCredit;
            saleInvoice.ManufacturingInvoiceId = manufacturingInvoice.Id;

            saleInvoice.SpecialNumber = purchaseInvoice?.SpecialNumber;
            saleInvoice.Document = purchaseInvoice?.Code;
            // Removes any rows the new invoice came with, so only copied purchase rows remain.
            saleInvoice.InvoiceItems.Clear();



            // Rows without an Item are dropped, and a null list yields no rows. Sale rows are
            // renumbered from 1 while PurchaseItemRow keeps the source sequence. For example,
            // purchase rows 1, 2 (no item) and 3 become sale rows 1 and 2, pointing to purchase
            // rows 1 and 3.
            var itemsInInvoice = purchaseInvoice.InvoiceItems?.Where(o => o.Item != null).ToList() ?? new List<InvoiceItemVO>();

            int itemRowNumber = 1;
            foreach (var purchaseItem in itemsInInvoice)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO
                {
                    Item = purchaseItem.Item,
                    Quantity = purchaseItem.Quantity,
                    ItemPrice = purchaseItem.ItemPrice,
                    Unit = purchaseItem.Unit,
                    Store = purchaseItem.Store ?? saleInvoice.Store,

                    Discount = purchaseItem.Discount,
                    DiscountedMoney = purchaseItem.DiscountedMoney,
                    Note = purchaseItem.Note,
                    ItemSequence = itemRowNumber++,
                    PurchaseItemRow = purchaseItem.ItemSequence 
                };

                saleInvoice.InvoiceItems.Add(invoiceItem);

            }

            var saleInvoiceType = saleInvoice.InvoiceProperty.InvoicePropertyTypes?.FirstOrDefault();
            if (saleInvoiceType != null)
            {
                saleInvoice.Type = saleInvoiceType.Type;
            }

            return saleInvoice;
        }

        /// <summary>
        /// Validates and saves the built invoice, discarding the save message, so
        /// BuildSaleInvoice's preconditions apply.
        /// </summary>
        public async Task<InvoiceVO> CreateSaleInvoice(ManufacturingInvoiceVO manufacturingInvoice)
        {
            InvoiceVO saleInvoice = await BuildSaleInvoice(manufacturingInvoice);
            await invoiceBE.invoiceValidation(saleInvoice);
            await invoiceBE.Persist(saleInvoice, true);
            return saleInvoice;
        }
        /// <summary>
        /// Each row is an 18-cell array read by index. The direct (Guid), (DateTime), (decimal) and
        /// (bool) casts need that exact non-null type, while a null cell 16 leaves
        /// ManufacturingInvoiceId null.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetSaleInvoices(Guid manufacturingInvoiceId)
        {

            IList lst = await _dao.GetSaleInvoicesByManufacturingInvoiceId(manufacturingInvoiceId);
            IList<InvoiceVO> lstVO = new List<InvoiceVO>();

            foreach (object[] itemObj in lst)
            {
                InvoiceVO m = new InvoiceVO();
                m.Id = (Guid)itemObj[0];
                m.Code = Convert.ToString(itemObj[1]);
                m.Number = Convert.ToInt32(itemObj[2]);
                m.BookNumber = Convert.ToString(itemObj[3]);
                m.InvoiceDate = (DateTime)itemObj[4];
                m.InvoiceTotal = (decimal)itemObj[5];
                m.DiscountedMoney = (decimal)itemObj[6];
                m.InvoiceTotalNet = (decimal)itemObj[7];
                m.InvoiceTaxTotal = (decimal)itemObj[8];
                m.Kind = (InvoiceVO.Kinds)itemObj[9];
                m.Type = (InvoiceVO.InvoiceTypes)itemObj[10];
                m.IsPost = (bool)(itemObj[11]);
                m.ClientName = Convert.ToString(itemObj[12]);
                m.Document = Convert.ToString(itemObj[13]);
                m.Note = Convert.ToString(itemObj[14]);
                m.SpecialNumber = Convert.ToString(itemObj[15]);
                m.ManufacturingInvoiceId = itemObj[16] == null ? null : (Guid?)itemObj[16];
                m.IsDeleted = Convert.ToBoolean(itemObj[17]);

                lstVO.Add(m);
            }

            return lstVO;
        }
    }
}
