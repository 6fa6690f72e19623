/*
 * Prepares new invoices and posts saved ones into stock and accounting. GetNewInvoice builds an
 * unsaved invoice from an invoice property template. InsertItemsIntoInvoiceItemOpeningBalance
 * builds one row per stock item for an opening balance. InvoiceItemPost flags linked goods receipt
 * and delivery notes as imported, then records stock going in or out. InvoiceTeacherPost picks the
 * journal entries by invoice kind and type, and the Teacher_* and TeacherPerpetual_* helpers fill
 * invoice.Voucher and persist it. The class fields invoiceSettings and invoiceSetting hold the
 * inventory system; addContractionVoucher runs last and appends retention, advance and VAT lines
 * to the same voucher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Data;
using Data.VO;
using Data.VO.Store;
using Data.DAO.Store;
using System.Data;
using Data.DAO;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using Business.Accounts;

using Data.VO.Settings;
using Data.VO.Commons;
using NHibernate.Transform;
using NHibernate.Linq;
using DocumentFormat.OpenXml.Presentation;
using Data.DAO.Settings;
using DocumentFormat.OpenXml.Wordprocessing;
using Business.Tools;

using System.IO.Compression;
using Data.CommonMethods;
using static Data.VO.Settings.InvoiceSettingsVO;
using Business.Commons;
using System.Collections;
using DocumentFormat.OpenXml.EMMA;
using DocumentFormat.OpenXml.Drawing.ChartDrawing;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Office.CustomUI;

namespace Business.Store
{
    public partial class InvoiceBE

    {
        /// <summary>
        /// Builds the template by filling an invoice from the property's defaults in a fixed order:
        /// numbering, currency rate, tax, date, point-of-sale number, rows, accounts, followup,
        /// installments, customer, status and branch. The invoice is only returned; the caller
        /// decides whether to save it.
        /// </summary>
        public async Task<InvoiceVO> GetNewInvoice(InvoicePropertiesVO invoiceProperty)
        {
            InvoiceVO invoice = new InvoiceVO();
            TaxDAO daoTax = new TaxDAO();
            TaxVO tax = null;
            TaxSettingDAO daoTaxSetting = new TaxSettingDAO();


            // From here on the method reads the unproxied object; the caller's variable is not
            // changed, because only the parameter is reassigned.
            invoiceProperty = invoiceProperty.Unproxy();
            // The numbering call may hand back a different instance, so its result replaces the
            // local invoice before any other field is set.
            invoice = await getLastCodeNumber(invoice, invoiceProperty).ConfigureAwait(false);


            invoice.Currency = invoiceProperty.Currency;
            // The main currency gets a rate of 1 and any other currency uses its Price. With a
            // null currency, CurrencyEquivalent keeps the value set by the InvoiceVO constructor.
            if (invoice.Currency != null)
            {
                if (invoice.Currency.Type == CurrencyVO.Types.Main)
                    invoice.CurrencyEquivalent = 1;
                else
                    invoice.CurrencyEquivalent = invoice.Currency.Price;
            }
            
            invoice.Branch = invoiceProperty.Branch;
            // When the company is not taxable, tax stays null, and every row below then gets
            // PercentageTax 0 and a null Tax.
            if (await daoTaxSetting.isCompanyTaxable())
            {
                tax = new TaxVO();
                // The property's DefaultTax wins. Without one, Purchase and ReturnSale invoices
                // ask for the SaleTax default and all other kinds ask for the PurchaseTax default.
                if (invoiceProperty.DefaultTax != null)
                {
                    tax = invoiceProperty.DefaultTax;
                }
                else if (invoiceProperty.InvoiceKind == InvoiceVO.Kinds.Purchase || invoiceProperty.InvoiceKind == InvoiceVO.Kinds.ReturnSale)
                {

                    tax = await daoTax.GetDefaultTax(TaxVO.TaxKinds.SaleTax);

                }
                else
                {
                    tax = await daoTax.GetDefaultTax(TaxVO.TaxKinds.PurchaseTax);

                }
            }

            // Only the date part is kept, so the time of day is midnight.
            invoice.InvoiceDate = DateTime.Now.Date;
            if (invoiceProperty.IsPointOfSale)
            {
                // The number is looked up by this property's Id and then passed through
                // StringLib.GetLastDigitAsync. Non point-of-sale invoices keep whatever
                // SpecialNumber the numbering step gave them.
                invoice.SpecialNumber =await _dao.GetLastSpecialNumber(invoiceProperty.Id);
                invoice.SpecialNumber = await StringLib.GetLastDigitAsync(invoice.SpecialNumber);
            }

            invoice.InvoiceItems = new List<InvoiceItemVO>();
            // When InvoiceDefaultValueList is null, the comparison `i < null` is false, so the
            // loop is skipped instead of throwing.
            for (int i = 0; i < invoiceProperty.InvoiceDefaultValueList?.Count; i++)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO
                {
                    Invoice = invoice,
                    PercentageTax = tax != null ? tax.PercentageTax : 0,
                    Tax = tax,
                    Item = invoiceProperty.InvoiceDefaultValueList[i].Item,
                    Unit = invoiceProperty.InvoiceDefaultValueList[i].Unit,
                    Store = invoiceProperty.InvoiceDefaultValueList[i].Store,
                    CostCenter = invoiceProperty.InvoiceDefaultValueList[i].CostCenter,
                    ItemAccount = invoiceProperty.InvoiceDefaultValueList[i].ItemAccount,
                    ItemCost = invoiceProperty.InvoiceDefaultValueList[i].ItemPrice,
                    Quantity = invoiceProperty.InvoiceDefaultValueList[i].Quantity,
                    Note = invoiceProperty.InvoiceDefaultValueList[i].Note,
                    Reference = invoiceProperty.InvoiceDefaultValueList[i].Reference
                };
   
                invoice.InvoiceItems.Add(invoiceItem);

            }

            // Fifty blank rows always follow the default rows, each carrying the same tax. For
            // example, 3 default rows give 53 items.
            for (int i = 0; i < 50; i++)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Invoice = invoice;
                invoiceItem.PercentageTax = tax != null ? tax.PercentageTax : 0;
                invoiceItem.Tax = tax;

                invoice.InvoiceItems.Add(invoiceItem);
            }

            invoice.InvoiceProperty = invoiceProperty;
            invoice.Kind = invoiceProperty.InvoiceKind;
            invoice.BookNumber = invoiceProperty.BookNumber;

            invoice.AccountCredit = invoiceProperty.AccountCredit;
            invoice.AccountDebit = invoiceProperty.AccountDebit;
            invoice.AccountDiscount = invoiceProperty.AccountDiscount;
            // Point-of-sale invoices get no automatic followup and no installment list.
            if (!invoice.InvoiceProperty.IsPointOfSale)
            {
                if (invoice.InvoiceProperty.AutoFollowup)
                {


                    FollowupBE followupBE = new FollowupBE();
                    // The followup is created with a null argument and then tied to this invoice,
                    // stamped with the current time and addressed to the property's UserFollowup.
                    var followup = await followupBE.GetNewVoucherFollowup(null);

                    followup.Invoice = invoice;
                    followup.SendDate = DateTime.Now;
                    followup.ToUser = invoice.InvoiceProperty.UserFollowup;

                    // The list is created only when absent, so followups already on the invoice
                    // are kept.
                    if (invoice.Followups == null)
                    {
                        invoice.Followups = new List<FollowupVO>();
                    }
                    invoice.Followups.Add(followup);

                }
                // Ten empty installments are prepared for the user to fill in.
                invoice.InstallmentList = await new InstallmentBE().GetNewEmptyInstallmentList(invoice, 10).ConfigureAwait(false);
            }


            // The null-conditional leaves Representative null when there is no current user.
            invoice.Representative = AppBaseEntity.Instance.UserCurrentStatic?.Representative;

            if (invoiceProperty.DefaultCustomer != null)
            {
                invoice.CustomerSupplier = invoiceProperty.DefaultCustomer;
                invoice.ClientName = invoiceProperty.DefaultCustomer?.Name;
            }
            invoice.Status = invoiceProperty.DefaultStatus;

            // The branch is decided here, replacing the value set earlier: the property's branch
            // when present, otherwise the session user's branch.
            if (invoice.InvoiceProperty.Branch != null)
            {
                invoice.Branch = invoice.InvoiceProperty.Branch;
            }
            else
            {
                invoice.Branch = UserSessionManager.CurrentUser.Branch;
            }
            return invoice;

        }

        /// <summary>
        /// Builds one row per stock item for an opening balance. Each row is placed in the main
        /// store and uses the item's unit whose ConversionRate is 1. The rows are returned and are
        /// not added to invoice.InvoiceItems.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> InsertItemsIntoInvoiceItemOpeningBalance(InvoiceVO invoice)
        {
            IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO>();
            var dao = new ItemDAO();
            var stroeDao= new StoreDAO();
            var mainStore =await stroeDao.GetmainStore();
            var items = await dao.getAllStockItems();
            for (int i = 0; i < items.Count; i++)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Invoice = invoice;
                invoiceItem.Item = items[i];
                // Single throws InvalidOperationException when an item has no unit with rate 1, or
                // more than one.
                invoiceItem.Unit = items[i].Units.Single(o=> o.ConversionRate == 1).Unit;
                invoiceItem.Store = mainStore;
                invoiceItemList.Add(invoiceItem);
            }

            return invoiceItemList;
        }

        /// <summary>
        /// Runs before the journal entries. It sets import flags on linked notes, moves stock by
        /// invoice kind, and fills UserEdited if it is empty. The invoice returned by each movement
        /// call replaces the local one.
        /// </summary>
        public async Task<InvoiceVO> InvoiceItemPost(InvoiceVO invoice)
        {
           
            // For sale or purchase invoices with contraction, every linked goods receipt note and
            // delivery note is flagged as imported. The invoice itself is left unflagged.
            if ((invoice.Kind == InvoiceVO.Kinds.Sale && invoice.Type == InvoiceVO.InvoiceTypes.Sales_with_Contraction) || (invoice.Kind == InvoiceVO.Kinds.Purchase && invoice.Type == InvoiceVO.InvoiceTypes.Purchase_with_Contraction))
            {
                for (int i = 0; i < invoice.GoodsReceiptNote.Count; i++)
                {
                    invoice.GoodsReceiptNote[i].IsImported = true;
                }

                for (int i = 0; i < invoice.DeliveryNotes.Count; i++)
                {
                    if (!invoice.DeliveryNotes[i].IsImported)
                    {
                        invoice.DeliveryNotes[i].IsImported = true;
                    }
                }
            }
            else if (invoice.InvoiceProperty.ReturnType == InvoicePropertiesVO.ReturnTypes.GRN_DeliveryNote)
            {
                invoice.IsImported = true;

                for (int i = 0; i < invoice.GoodsReceiptNote.Count; i++)
                {
                    invoice.GoodsReceiptNote[i].IsImported = true;
                }
                for (int i = 0; i < invoice.DeliveryNotes.Count; i++)
                {
                    invoice.DeliveryNotes[i].IsImported = true;
                }

            }


            // These outgoing kinds reduce stock. A kind that is in neither list gets no stock
            // movement.
            if (invoice.Kind == (InvoiceVO.Kinds.Sale) || invoice.Kind == (InvoiceVO.Kinds.ReturnPurchase) || invoice.Kind == (InvoiceVO.Kinds.DispatchOrder) || invoice.Kind == InvoiceVO.Kinds.DeliveryNote)
            {
                invoice = await ItemMovemenPost(invoice, ItemMovmentTypes.Decrease);
            }

            // These incoming kinds increase stock.
            if (invoice.Kind == (InvoiceVO.Kinds.Purchase) || invoice.Kind == (InvoiceVO.Kinds.ReturnSale) || invoice.Kind == (InvoiceVO.Kinds.GoodsReceiptNote) || invoice.Kind == InvoiceVO.Kinds.GoodsReceiptNote || invoice.Kind == (InvoiceVO.Kinds.ImportOrder))
            {

                invoice = await ItemMovemenPost(invoice, ItemMovmentTypes.Increase);
            }
            // An editor already recorded is kept; only an empty one is filled with the current
            // user.
            if (invoice.UserEdited == null)
                invoice.UserEdited = AppBaseEntity.Instance.UserCurrentStatic;
            return invoice;
        }

        /// <summary>
        /// Posts the journal entries. It reloads the settings, recomputes the totals from the rows,
        /// and picks the entries by kind and type. It then removes the voucher of an opening
        /// balance, appends contraction lines, and returns a message.
        /// </summary>
        public async Task<string> InvoiceTeacherPost(InvoiceVO invoice)
        {
            var daoTeacher = new TeacherDAO();

            // The settings are read again on each call, so the perpetual-versus-period check below
            // uses the stored value. The same object is passed to TeacherPerpetual_Sale.
            invoiceSettings= await daoInvoiceSettings.GetInvoiceSettings();

            // The totals are rebuilt from the rows before any entry is made, so the voucher
            // reflects the current rows. For example, rows with Total 100 and 50 give InvoiceTotal
            // 150.
            invoice.InvoiceTotal = invoice.InvoiceItems.Sum(o => o.Total);
            invoice.DiscountedMoney = invoice.InvoiceItems.Sum(o => o.DiscountedMoney);
            // For Sale, ReturnPurchase and ImportOrder, only the listed payment types get a
            // debit-side entry. Perpetual cost entries are added for Sale and ReturnPurchase only.
            // Other types, such as Opening_Balance, get nothing in this branch.
            if (invoice.Kind == InvoiceVO.Kinds.Sale || invoice.Kind == InvoiceVO.Kinds.ReturnPurchase || invoice.Kind == InvoiceVO.Kinds.ImportOrder)
            {
                if (invoice.Type == InvoiceVO.InvoiceTypes.Cash || invoice.Type == InvoiceVO.InvoiceTypes.Credit || invoice.Type == InvoiceVO.InvoiceTypes.Storage_Account || invoice.Type == InvoiceVO.InvoiceTypes.Sales_with_Contraction || invoice.Type == InvoiceVO.InvoiceTypes.CreditCard || invoice.Type == InvoiceVO.InvoiceTypes.MultiPayment)
                {
                    await Teacherset2Debit(invoice);
                    if (invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                    {
                        if (invoice.Kind == InvoiceVO.Kinds.Sale)
                        {
                            await TeacherPerpetual_Sale(invoice,invoiceSettings);
                        }
                        else if (invoice.Kind == InvoiceVO.Kinds.ReturnPurchase)
                        {
                            invoice =await TeacherPerpetual_ReturnPurchase(invoice);
                        }
                    }

                }

            }
            else if (invoice.Kind == InvoiceVO.Kinds.Purchase || invoice.Kind == InvoiceVO.Kinds.DispatchOrder)
            {
                if (invoice.Type == InvoiceVO.InvoiceTypes.Cash || invoice.Type == InvoiceVO.InvoiceTypes.Credit || invoice.Type == InvoiceVO.InvoiceTypes.Storage_Account || invoice.Type == InvoiceVO.InvoiceTypes.Purchase_with_Contraction)
                {
                    await Teacherset2Credit(invoice);

                }
            }
            else if (invoice.Kind == InvoiceVO.Kinds.ReturnSale)
            {
                // Every ReturnSale type except Opening_Balance posts here. In the perpetual system
                // it also reverses cost through TeacherPerpetual_ReturnSale.
                if (invoice.Type != InvoiceVO.InvoiceTypes.Opening_Balance)
                {
                    await Teacherset2Credit(invoice);
                    if (invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                    {
                        invoice =await TeacherPerpetual_ReturnSale(invoice);
                    }

                }
            }
            else if (invoice.Kind == InvoiceVO.Kinds.GoodsReceiptNote)
            {
                invoice = await Teacher_GoodsReceiptNote(invoice);
            }
            else if (invoice.Kind == InvoiceVO.Kinds.DeliveryNote)
            {
                invoice = await Teacher_DeliveryNote(invoice);
            }
            // An opening balance ends up without a voucher. The Id is captured first because the
            // link is then cleared. The invoice is merged without the voucher before the voucher
            // is deleted by Id, so the saved invoice no longer points at it.
            if (invoice.Type == InvoiceVO.InvoiceTypes.Opening_Balance && invoice.Voucher!=null)
            {
              var  beVoucher = new VoucherBE();
                var voucherId = invoice.Voucher.Id;
                await beVoucher.RemoveToRecycle(invoice.Voucher, true);
                invoice.Voucher = null;
                await _dao.MergeAsync(invoice);
                await beVoucher.VoucherDeleteById(voucherId);
            }

            // Contraction lines are added after the main entries, to the voucher those entries
            // built.
            invoice = await addContractionVoucher(invoice);
            
            // The message puts the code and the name on separate lines.
            return invoice.Code + "\n" + invoice.Name + "\n  has been Posted";
        }
        /// <summary>
        /// Builds the entry for a goods receipt note, only when the property asks for delivery
        /// entries. The debit goes to the stock account (perpetual) or to AccountDebit (period or
        /// return-only), and DeliveryTempAccount is credited. It reads the invoiceSetting field as
        /// already loaded and does not reload it. The variable creditItem is reused for every line,
        /// whether debit or credit.
        /// </summary>
        async Task<InvoiceVO> Teacher_GoodsReceiptNote(InvoiceVO invoice) 
        {

            if (!invoice.InvoiceProperty.CreateDeliveryEntry)
                return invoice;
            invoice = await GetInvoiceVoucher(invoice);
            string note = $"Goods Receipt Note, {invoice.Type}, {invoice.Code}, {invoice.Note}";
            VoucherItemVO creditItem = null;
            // Rows without a cost center are summed into one debit line, and each cost-center row
            // gets its own line below. For example, rows of 100 (no cost center) and 40 (center A)
            // give lines of 100 and 40. The credit of invoice.TotalGross then balances them when
            // it equals 140.
            decimal totalGross = invoice.InvoiceItems.Where(o => o.CostCenter == null).Sum(o => o.TotalGross);

            // is return only or inventory system is period
            if (invoice.InvoiceProperty.IsReturnOnly || invoiceSetting.InventorySystem==InvoiceSettingsVO.InventorySystems.Period)
            {
                creditItem = new VoucherItemVO();
                creditItem.Account = invoice.AccountDebit;
                creditItem.InputDebit = totalGross;
                creditItem.VoucherMain = invoice.Voucher;
                creditItem.Note = note;
                invoice.Voucher.VoucherItems.Add(creditItem);

                
            }
            else if(invoiceSetting.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
            {
                // This branch is reached only when the property is not return-only, because the
                // return-only check comes first.
                creditItem = new VoucherItemVO();
                creditItem.Account = invoice.InvoiceProperty.AccountStock;
                creditItem.InputDebit = totalGross;
                creditItem.VoucherMain = invoice.Voucher;
                creditItem.Note = note;
                invoice.Voucher.VoucherItems.Add(creditItem);
            }

            // The cost center
            foreach (var invoiceItem in invoice.InvoiceItems.Where(o => o.CostCenter != null).ToList())
            {

                creditItem = new VoucherItemVO();
                


                if (invoiceSetting.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                {
                    creditItem.Account = invoice.InvoiceProperty.AccountStock;
                }
                else if (invoiceSetting.InventorySystem== InvoiceSettingsVO.InventorySystems.Period)
                {
                    creditItem.Account = invoice.AccountDebit;
                }


                creditItem.InputDebit = invoiceItem.TotalGross;
                creditItem.VoucherMain = invoice.Voucher;
                creditItem.Note = note;

                creditItem.CostCenter = invoiceItem.CostCenter;

                invoice.Voucher.VoucherItems.Add(creditItem);
            }

            // The temporary delivery account takes the whole invoice TotalGross as the single
            // credit line.
            creditItem = new VoucherItemVO();
            creditItem.Account = invoice.InvoiceProperty.DeliveryTempAccount;
            creditItem.InputCredit = invoice.TotalGross;
            creditItem.VoucherMain = invoice.Voucher;
            creditItem.Note = note;
            invoice.Voucher.VoucherItems.Add(creditItem);


            VoucherBE beVoucher = new VoucherBE();
            await beVoucher.PersistVoucher(invoice.Voucher);


            return invoice;
        }

        /// <summary>
        /// Builds the entry for a delivery note, only when the property asks for delivery entries.
        /// Stock or AccountCredit is credited and DeliveryTempAccount is debited with the same
        /// totalGross, so the two sides match.
        /// </summary>
        async Task<InvoiceVO> Teacher_DeliveryNote(InvoiceVO invoice) 
        {
            if (!invoice.InvoiceProperty.CreateDeliveryEntry)
                return invoice;
            invoice = await GetInvoiceVoucher(invoice);
            VoucherItemVO creditItem = null;
            decimal totalGross = 0;
            if (invoiceSetting.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
            {
                IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO>();
                // This list supplies the item history that the perpetual cost calculation below
                // reads.
                invoiceItemList = await getInvoiceItemList_ForPerpetual(invoice, invoiceSetting, invoiceItemList);


                foreach (var item in invoice.InvoiceItems)
                {
                    creditItem = new VoucherItemVO();
                    // The cost calculation uses the setting's stock policy. Only the cost in Item1
                    // is added to totalGross; the per-row costs become one stock credit further
                    // down.
                    var creditCost =await calcCurrentDebit_ForPerpetual(item, creditItem, invoiceItemList,invoiceSetting.StockPolicy);
                    decimal currentDebit = creditCost.Item1;
                    creditItem = creditCost.Item2;
                    totalGross += currentDebit;

                }
            }
            string note = $"Delivery Note, {invoice.Type}, {invoice.Code}, {invoice.Note}";

            // is return only == true or inventory system is period
            if (invoice.InvoiceProperty.IsReturnOnly||invoiceSetting.InventorySystem == InvoiceSettingsVO.InventorySystems.Period)
            {
                // If any row has a cost center, every row gets its own credit line, and rows
                // without one carry a null CostCenter. Otherwise a single line carries the whole
                // TotalGross.
                if (invoice.InvoiceItems.Where(o=>o.CostCenter!=null).ToList().Count >0)
                {
                    foreach (var invoiceItem in invoice.InvoiceItems)
                    {
                        creditItem = new VoucherItemVO();
                        creditItem.Account = invoice.AccountCredit;
                        creditItem.InputCredit = invoiceItem.TotalGross;
                        creditItem.VoucherMain = invoice.Voucher;
                        creditItem.CostCenter = invoiceItem.CostCenter;
                        creditItem.Note = note;
                        invoice.Voucher.VoucherItems.Add(creditItem);

                    }
                    totalGross = invoice.TotalGross;
                }
                else
                {
                    creditItem = new VoucherItemVO();
                    creditItem.Account = invoice.AccountCredit;
                    creditItem.InputCredit = invoice.TotalGross;
                    creditItem.VoucherMain = invoice.Voucher;
                    creditItem.Note = note;
                    invoice.Voucher.VoucherItems.Add(creditItem);
                    totalGross = invoice.TotalGross;
                }
            }
            // is perpetual
            else if (invoiceSetting.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
            {
               
                creditItem = new VoucherItemVO();
                creditItem.Account = invoice.InvoiceProperty.AccountStock;
                creditItem.InputCredit = totalGross;
                creditItem.VoucherMain = invoice.Voucher;
                creditItem.Note = note;
                invoice.Voucher.VoucherItems.Add(creditItem);

            }

            // The debit to the temporary account uses the same totalGross as the credit side. This
            // holds in every branch, because totalGross is set before this point.
            creditItem = new VoucherItemVO();
            creditItem.Account = invoice.InvoiceProperty.DeliveryTempAccount;
            creditItem.InputDebit = totalGross;
            creditItem.VoucherMain = invoice.Voucher;
            creditItem.Note = note;
            invoice.Voucher.VoucherItems.Add(creditItem);

            VoucherBE beVoucher = new VoucherBE();
            await beVoucher.PersistVoucher(invoice.Voucher);
            return invoice;
        }
        /// <summary>
        /// Appends contracting lines to invoice.Voucher, which must already exist, and persists it.
        /// The checks run in this order: feature off, empty-Id VAT treated as none, a VAT amount
        /// without an account throws, and both retention and advance at zero returns. An opening
        /// balance returns, and a negative net throws. Kinds other than the four handled below add
        /// nothing.
        /// </summary>
        async Task<InvoiceVO> addContractionVoucher(InvoiceVO invoice)
        {
            if (!invoice.InvoiceProperty.ContractingEnable)
                return invoice;
            // A VAT object whose Id is Guid.Empty counts as not selected, so the next check treats
            // it as missing.
            if (invoice.ContractingVat != null  && invoice.ContractingVat.Id==Guid.Empty)
            {
                invoice.ContractingVat = null;
            }
            if (invoice.ContractingVat == null && invoice.ContractingVatAmount>0)
            {
                throw new BEException("Vat", BEException.MessageNumber.SelectAccount);
            }
            // When retention and advance are both zero the method returns here, even if a VAT
            // amount is set.
            if (invoice.ContractingRetention == 0 && invoice.ContractingAdvance == 0)
            {
                return invoice;
            }

            if(invoice.Type==InvoiceVO.InvoiceTypes.Opening_Balance)    
                return invoice;

            if (invoice.ContractingNet < 0)
            {
                throw new BEException("Contracting Net", BEException.MessageNumber.MustBeGreaterThanZero);
            }
            // Sale and ReturnPurchase debit the retention, advance and VAT accounts and credit
            // AccountDebit for the customer. For example, retention 50, advance 200 and VAT 30
            // give 280 on each side. A zero retention or advance still adds a line with a zero
            // amount.
            if (invoice.Kind == InvoiceVO.Kinds.Sale || invoice.Kind == InvoiceVO.Kinds.ReturnPurchase)
            {
                addVoucherItem(ref invoice, invoice.AccountRetention, null, invoice.ContractingRetention, "Retention", TrialBalanceVO.Styles.Debit);
                addVoucherItem(ref invoice, invoice.AccountDebit,invoice.CustomerSupplier, invoice.ContractingRetention, "Retention", TrialBalanceVO.Styles.Credit);

                addVoucherItem(ref invoice, invoice.AccountAdvance,null, invoice.ContractingAdvance, "Advance Payment", TrialBalanceVO.Styles.Debit);
                addVoucherItem(ref invoice, invoice.AccountDebit,invoice.CustomerSupplier, invoice.ContractingAdvance, "Advance Payment", TrialBalanceVO.Styles.Credit);

                if (invoice.ContractingVat != null && invoice.ContractingVatAmount > 0)
                {
                    addVoucherItem(ref invoice, invoice.ContractingVat.AccountTax, null, invoice.ContractingVatAmount, "Vat", TrialBalanceVO.Styles.Debit);
                    addVoucherItem(ref invoice, invoice.AccountDebit,invoice.CustomerSupplier, invoice.ContractingVatAmount, "Vat", TrialBalanceVO.Styles.Credit);
                }
                var beVoucher = new VoucherBE();
                await beVoucher.PersistVoucher(invoice.Voucher);
            }
            else if (invoice.Kind == InvoiceVO.Kinds.Purchase || invoice.Kind == InvoiceVO.Kinds.ReturnSale)
            {
                addVoucherItem(ref invoice, invoice.AccountRetention, null, invoice.ContractingRetention, "Retention", TrialBalanceVO.Styles.Credit);
                addVoucherItem(ref invoice, invoice.AccountCredit,invoice.CustomerSupplier, invoice.ContractingRetention, "Retention", TrialBalanceVO.Styles.Debit);

                addVoucherItem(ref invoice, invoice.AccountCredit,invoice.CustomerSupplier, invoice.ContractingAdvance, "Advance Payment", TrialBalanceVO.Styles.Debit);
                addVoucherItem(ref invoice, invoice.AccountAdvance, null, invoice.ContractingAdvance, "Advance Payment", TrialBalanceVO.Styles.Credit);

                if (invoice.ContractingVat != null && invoice.ContractingVatAmount > 0)
                {
                    addVoucherItem(ref invoice, invoice.AccountCredit,invoice.CustomerSupplier, invoice.ContractingVatAmount, "Vat", TrialBalanceVO.Styles.Debit);
                    addVoucherItem(ref invoice, invoice.ContractingVat.AccountTax, null, invoice.ContractingVatAmount, "Vat", TrialBalanceVO.Styles.Credit);
                }
                var beVoucher = new VoucherBE();
                await beVoucher.PersistVoucher(invoice.Voucher);
            }
            
            return invoice;
        }

      

        /// <summary>
        /// Adds one line to the invoice's voucher. A null account throws BEException, using the
        /// note as the field name. The amount goes to InputDebit or InputCredit depending on the
        /// style.
        /// </summary>
        private void addVoucherItem(ref InvoiceVO invoice, AccountVO account,CustomerSupplierVO customer, decimal amount, string note,TrialBalanceVO.Styles style)
        {
            if (account == null)
            {
                throw new BEException(note, BEException.MessageNumber.SelectAccount);
            }
            var creditItem = new VoucherItemVO();
            if (style == TrialBalanceVO.Styles.Debit)            
                creditItem.InputDebit = amount;            
            else            
                creditItem.InputCredit = amount;

            creditItem.Account = account;
            // The customer is attached only when one is given and the invoice is not a Cash
            // invoice.
            if (invoice.Type != InvoiceVO.InvoiceTypes.Cash&& customer!=null)            
                creditItem.CustomerSupplier = customer;
            
            creditItem.Note = note;
            creditItem.VoucherMain = invoice.Voucher;
            invoice.Voucher.VoucherItems.Add(creditItem);
        }

       

        /// <summary>
        /// Makes the perpetual cost entries for a sale return. An invoice that is already posted is
        /// first unposted with toBeSavedLater set. Profit is reset, each stock row gets a matching
        /// credit and debit pair, and the voucher takes the invoice's currency and branch before it
        /// is persisted.
        /// </summary>
        async Task<InvoiceVO> TeacherPerpetual_ReturnSale(InvoiceVO invoice)
        {
            var daoInvoice = new InvoiceDAO();
            var beVoucher = new VoucherBE();
            VoucherItemVO creditItem = null;
            decimal currentCredit = 0;
            if (invoice.IsPost)
            {
                await InvoiceUnPost(invoice, toBeSavedLater: true);
            }

            invoice.InvoiceProfit = 0;

            // Rows whose item has IsAccount true, or that track serial numbers, are skipped. An
            // IsAccount of null counts as not true, so those rows are kept.
            foreach (var item in invoice.InvoiceItems.Where(o=> o.Item.IsAccount!=true && !o.Item.IsSerialNumberActive).ToList())
            {
                creditItem = new VoucherItemVO();




                creditItem.Account = GetStockAccountForPrepetual_ReturnSale(item);
                // currentCredit is passed by ref, and the value it holds after the call is used
                // for both lines of the pair. The credit and the debit therefore always match.
                CalculateCurrentCredit_Perpetual_ReturnSale(item, ref currentCredit);

                creditItem.InputCredit = currentCredit;

                // The invoice note is used when it is not empty; otherwise a note is built from
                // the kind description, the code and the row.
                creditItem.Note = !string.IsNullOrEmpty(invoice.Note)
                 ? invoice.Note
                 : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, item);

                creditItem.VoucherMain = invoice.Voucher;
                invoice.Voucher.VoucherItems.Add(creditItem);


                #region Debit Stock

                creditItem = new VoucherItemVO();

                creditItem.Account = GetPerpetualAccountDebit_SaleReturn(item.Item, invoice.InvoiceProperty);
                creditItem.InputDebit = currentCredit;
                creditItem.VoucherMain = invoice.Voucher;

                creditItem.Note = !string.IsNullOrEmpty(invoice.Note)
                    ? invoice.Note
                    : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, item);

                invoice.Voucher.VoucherItems.Add(creditItem);
                #endregion


            }


            // The currency, rate and branch are copied onto the voucher just before it is
            // persisted, so they follow the invoice as posted.
            invoice.Voucher.Currency = invoice.Currency;
            invoice.Voucher.CurrencyEquivalent = invoice.CurrencyEquivalent;
            invoice.Voucher.Branch = invoice.Branch;

            await beVoucher.PersistVoucher(invoice.Voucher);
            return invoice;
        }
    }
}
