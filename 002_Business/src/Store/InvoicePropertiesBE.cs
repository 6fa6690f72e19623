/*
 * Business rules for invoice property records: creating blank or seeded ones, validating and
 * saving them, copying, deleting and listing them. Persist is the single path to storage for
 * edited records, copies and the POS touch and item opening balance records. It trims empty child
 * rows, rejects invalid states with BEException, links child rows back to the parent and then
 * merges through the DAO. The seeding methods build fixed records with IsDefault set, which Delete
 * later refuses to remove. GetDefaultPOSTouchProperty creates its record on first use, so a
 * default sale property must already exist by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO;
using Data.DAO;
using Data.VO.Store;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using Data.VO.Commons;
using Data.DAO.Commons;
using Force.DeepCloner;

namespace Business.Store
{
        /// <summary>
        /// Stateless apart from its DAO, so each method can be called on any instance in any order.
        /// </summary>
        public class InvoicePropertiesBE
        {
            /// <summary>
            /// Shared by every method of this instance; CreateItemOpeningBalanceProperty saves
            /// through a second instance and its own DAO instead.
            /// </summary>
            InvoicePropertiesDAO dao = new InvoicePropertiesDAO();

            /// <summary>
            /// Builds an unsaved record for the editor; nothing is written until Persist is called.
            /// </summary>
            public async Task<InvoicePropertiesVO> GetNew()
            {
                CurrencyDAO daoCurrency = new CurrencyDAO();

                InvoicePropertiesVO invoiceProperty = new InvoicePropertiesVO();
                // The code mirrors the next auto number, e.g. a DAO result of 12 gives AutoNumber
                // 12 and Code "12".
                invoiceProperty.AutoNumber = await dao.getLastNumber();

                invoiceProperty.Code = invoiceProperty.AutoNumber.ToString();
                invoiceProperty.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);

                // Child lists start empty rather than null because Persist enumerates the grid and
                // default value lists without null checks.
                invoiceProperty.InvoicePropertyGrid = new List<InvoicePropertyGridVO>();
                invoiceProperty.InvoiceDefaultValueList = new List<InvoiceDefaultValueVO>();
                invoiceProperty.PaymentOptionList = new List<InvoicePropertyPaymentTypeVO>();
                invoiceProperty.CurrencyNoteList = new List<CurrencyNoteVO>();
                return invoiceProperty;
            }

            /// <summary>
            /// Validates, normalises and saves a property, returning the DAO merge result. It
            /// mutates the passed object even when a later check throws, so a caller that catches
            /// the exception holds a partly trimmed record.
            /// </summary>
            public async Task<string> Persist(InvoicePropertiesVO property)
            {
                // Drops default-value rows in which every field is empty or non-positive; a row
                // with only Quantity 0 and ItemPrice 0 is removed, while one with Quantity 1 is
                // kept. The list must not be null here, since it is filtered directly.
                property.InvoiceDefaultValueList = property.InvoiceDefaultValueList.Where(x =>
                    x.Item != null ||
                    x.ItemAccount != null ||
                    x.Unit != null ||
                    x.CostCenter != null ||
                    x.Store != null ||
                    x.Quantity > 0 ||
                    x.ItemPrice > 0 ||
                    !string.IsNullOrEmpty(x.Discount) ||
                    !string.IsNullOrEmpty(x.Note) ||
                    !string.IsNullOrEmpty(x.Reference)
                ).ToList();

                if (await dao.IsNameExist(property))
                    throw new BEException(property.NameDisplay, BEException.MessageNumber.NameIsExist);


                // Automatic follow-up needs a user to follow up; the message uses the code as its
                // subject.
                if (property.AutoFollowup && property.UserFollowup == null)
                    throw new BEException(property.Code, BEException.MessageNumber.UserNameIsRequired);

                if (await dao.CheckCode(property))
                    throw new BEException(property.Code, BEException.MessageNumber.CodeExist);

                // A tip fee type needs a tip item, and any tip item, required or not, must carry a
                // sale account. The message is picked by the right-to-left setting.
                if (property.ActivateTips == InvoicePropertiesVO.FeeTypes.Tip && property.TipItem == null)
                    throw new BEException("Tip Item", BEException.MessageNumber.FieldIsNull);

                if (property.TipItem != null && property.TipItem.SaleAccount == null)
                    throw new BEException(Data.AppBaseEntity.RightToLeft ? "يرجى تحديد حساب المبيعات الخاص ببند الإكرامية للمتابعة." : "Please define the Sale Account for the Tip Item to proceed.", BEException.MessageNumber.SelectAccount);

                // Zero marks an unnumbered record; an existing IdNumber, including one carried by
                // a copy, is kept.
                if (property.IdNumber == 0)
                    property.IdNumber = await dao.getLastIdNumber();

                // A true result from the DAO uniqueness check blocks saving another default. Only
                // defaults are checked, so copies, which InvoicePropertyCopy saves with IsDefault
                // 0, skip it.
                if (property.IsDefault == 1 && await dao.CheckIsUniqueDefault(property))
                    throw new BEException(property.Code, BEException.MessageNumber.OnlyOneIsDefault);

                // A default touch-screen property is always forced to point-of-sale and, as a
                // default, away from manufacturing.
                if (property.IsDefault == 1 && property.IsTouchScreen == true)
                    property.IsPointOfSale = true;

                if (property.IsDefault == 1 )
                    property.IsManufacturing = false;

                // Currency notes without a photo and with a zero or negative amount are discarded
                // first. A null list stays null, which the next check rejects only when notes are
                // shown.
                property.CurrencyNoteList = property.CurrencyNoteList?.Where(x => x.Photo != null || x.Amount > 0).ToList();
                if (property.ShowCurrencyNote)
                {
                    // After trimming, showing notes requires at least one remaining note. A
                    // photo-only note with amount 0 survives the trim but fails the amount check
                    // below.
                    if (property.CurrencyNoteList == null || property.CurrencyNoteList.Count == 0)
                        throw new BEException("Currency Note List", BEException.MessageNumber.FieldIsNull);

                    foreach (var cn in property.CurrencyNoteList)
                    {
                        cn.InvoiceProperty = property;
                        if (cn.Amount <= 0)
                            throw new BEException("Currency Note Amount", BEException.MessageNumber.MustBeGreaterThanZero);
                    }
                }

                // Each grid column must have a non-empty Name and a LocalName not used by another
                // column of this property; the check passes the column's own Id and the parent Id
                // so the DAO can scope it. The list must be non-null.
                foreach (InvoicePropertyGridVO invoicePropertyGrid in property.InvoicePropertyGrid)
                {
                    if (await dao.IsPropertyNameExist(invoicePropertyGrid.GetType(), invoicePropertyGrid.Id, nameof(invoicePropertyGrid.InvoiceProperty), property.Id, invoicePropertyGrid.LocalName) || string.IsNullOrEmpty(invoicePropertyGrid.Name))
                        throw new BEException("Invoice Property Column : " + invoicePropertyGrid.Name, BEException.MessageNumber.NameIsExist);

                    // Links each column to the parent before the merge, so cloned or newly added
                    // columns belong to this record.
                    invoicePropertyGrid.InvoiceProperty = property;
                }

                // A form control with no details, or a contracting VAT with an empty Id, is
                // treated as not chosen and cleared so no empty reference is saved.
                if (property.FormControl != null && property.FormControl.ControlDetails == null)
                    property.FormControl = null;

                if (property.ContractingVat != null && property.ContractingVat.Id == Guid.Empty)
                    property.ContractingVat = null;

                // Must run last, after the parent is final, because it rebuilds the join rows from
                // the Groups selection.
                bindInvoiceItemGroups(ref property);

                return await dao.MergeAsync(property);
            }

            /// <summary>
            /// Replaces InvoiceItemGroups with one join row per selected group, clearing the
            /// existing list in place when there is one. Groups with an empty Id are skipped;
            /// Groups itself must not be null.
            /// </summary>
            private void bindInvoiceItemGroups(ref InvoicePropertiesVO property)
            {
                if (property.InvoiceItemGroups == null)
                    property.InvoiceItemGroups = new List<InvoiceItemGroupVO>();
                else
                    property.InvoiceItemGroups.Clear();

                foreach (var item in property.Groups)
                    if (item.Id != Guid.Empty)
                        property.InvoiceItemGroups.Add(new InvoiceItemGroupVO() { InvoiceProperty = property, ItemGroup = item });
            }

            /// <summary>
            /// Saves a copy of an existing property and returns Persist's result. The copy goes
            /// through all of Persist's validation, so it can fail, for example on a name clash.
            /// </summary>
            public async Task<string> InvoicePropertyCopy(Guid invoicePropertyId)
            {
                var property = await dao.GetBy(invoicePropertyId);
                // A deep clone leaves the loaded source untouched while its fields and child lists
                // are edited for the copy.
                InvoicePropertiesVO invoiceProperty = property.DeepClone();

                // Parent and grid column ids are cleared so the clone carries no identifiers of
                // the source; other child rows keep theirs.
                invoiceProperty.Id = Guid.Empty;
                foreach (InvoicePropertyGridVO item in invoiceProperty.InvoicePropertyGrid)
                    item.Id = Guid.Empty;

                // Both names get a suffix appended so the copy's names differ from the source's
                // and pass the name check.
                invoiceProperty.LocalName += " نسخه من ";
                invoiceProperty.EnglishName += " Copy of ";

                // A fresh auto number and code keep the copy past the code check. IsDefault 0
                // keeps it deletable and out of the default-uniqueness check.
                invoiceProperty.AutoNumber = await dao.getLastNumber();
                invoiceProperty.Code = invoiceProperty.AutoNumber.ToString();
                invoiceProperty.IsDefault = 0;
                return await Persist(invoiceProperty);
            }

            /// <summary>
            /// Builds and saves, in one list, the seeded default properties: one per invoice kind
            /// plus a point-of-sale sale property. Any exception, from the currency lookup or the
            /// save, is swallowed and null is returned instead of the list.
            /// </summary>
            public async Task<IList<InvoicePropertiesVO>> CreateInvoicePropertiesDefault()
            {
                try
                {
                    Data.DAO.UserDAO daoU = new Data.DAO.UserDAO();
                    CurrencyDAO daoCurrency = new CurrencyDAO();
                    var invoicePropertyList = new List<InvoicePropertiesVO>();
                    // Every seeded record uses the main currency, book "A", AutoNumber 1 and
                    // IsPost; each is fetched separately from the DAO.
                    InvoicePropertiesVO invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.Sale,
                        IsDefault = 1,
                        IdNumber = 1,
                        IsPost = true,
                        LocalName = "فاتورة مبيع",
                        EnglishName = "Sale Invoice",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.Purchase,
                        IsDefault = 1,
                        IdNumber = 2,
                        IsPost = true,
                        LocalName = "فاتورة شراء",
                        EnglishName = "Purchase Invoice",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.ReturnSale,
                        IsDefault = 1,
                        IdNumber = 3,
                        IsPost = true,
                        LocalName = "مرتجع مبيع",
                        EnglishName = "Sale Return",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.ReturnPurchase,
                        IsDefault = 1,
                        IdNumber = 4,
                        IsPost = true,
                        LocalName = "مرتجع شراء",
                        EnglishName = "Purchase Return",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.DeliveryNote,
                        IsDefault = 1,
                        IdNumber = 5,
                        IsPost = true,
                        LocalName = "مذكرة تسليم",
                        EnglishName = "Delivery Note",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.GoodsReceiptNote,
                        IsDefault = 1,
                        IdNumber = 6,
                        IsPost = true,
                        LocalName = "مذكرة استلام",
                        EnglishName = "Received Note",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.ItemOpeningBalance,
                        IsDefault = 1,
                        IdNumber = 7,
                        IsPost = true,
                        LocalName = "رصيد المادة",
                        EnglishName = "Item Opening Balance",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    // The point-of-sale record is a second Sale-kind default, told apart by
                    // IsPointOfSale and the code "POS1".
                    invoiceProperty = new InvoicePropertiesVO()
                    {
                        InvoiceKind = InvoiceVO.Kinds.Sale,
                        IsDefault = 1,
                        IdNumber = 7,
                        IsPost = true,
                        IsPointOfSale = true,
                        LocalName = "نقطة مبيع",
                        EnglishName = "Point Of Sale",
                        Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                        BookNumber = "A",
                        Code = "POS1",
                        AutoNumber = 1
                    };
                    invoicePropertyList.Add(invoiceProperty);

                    invoiceProperty = new InvoicePropertiesVO();

                    // Saved directly through the DAO, so none of Persist's checks or normalisation
                    // apply to these records.
                    await dao.PersistList(invoicePropertyList);
                    return invoicePropertyList;
                }
                catch (Exception e)
                {
                    return null;
                }

            }

            /// <summary>
            /// Returns the default touch POS property, creating and re-reading it on first call. If
            /// creation throws, the exception reaches the caller.
            /// </summary>
            public async Task<InvoicePropertiesVO> GetDefaultPOSTouchProperty()
            {
                InvoicePropertiesVO defaultProperty = await dao.GetDefaultPOSTouchProperty();

                if (defaultProperty is null)
                {
                    await createDefaultPOSTouchProperty();
                    defaultProperty = await dao.GetDefaultPOSTouchProperty();
                }

                return defaultProperty;
            }

            /// <summary>
            /// Creates the default touch-screen POS record, taking its posting accounts from the
            /// default Sale property. If that lookup returns null, reading its accounts throws
            /// NullReferenceException before anything is saved.
            /// </summary>
            public async Task createDefaultPOSTouchProperty()
            {
                CurrencyDAO daoCurrency = new CurrencyDAO();
                Data.DAO.UserDAO daoU = new Data.DAO.UserDAO();
                InvoicePropertiesVO invoiceProperty = new InvoicePropertiesVO()
                {
                    InvoiceKind = InvoiceVO.Kinds.Sale,
                    IsDefault = 1,
                    IdNumber = 70,
                    IsPost = true,
                    IsPointOfSale = true,
                    IsTouchScreen = true,
                    LocalName = "نقطة مبيع لمس",
                    EnglishName = "Point Of Sale- Touch",
                    Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                    BookNumber = "A",
                    Code = "POS-Touch1",
                    AutoNumber = 1
                };

                var defaultSaleProperty = await dao.GetInvoicePropertyDefault(InvoiceVO.Kinds.Sale, false);
                // Copies the cost, credit, credit card, debit, discount and stock accounts; other
                // accounts stay unset.
                invoiceProperty.AccountCost = defaultSaleProperty!.AccountCost;
                invoiceProperty.AccountCredit = defaultSaleProperty.AccountCredit;
                invoiceProperty.AccountCreditCard = defaultSaleProperty.AccountCreditCard;
                invoiceProperty.AccountDebit = defaultSaleProperty.AccountDebit;
                invoiceProperty.AccountDiscount = defaultSaleProperty.AccountDiscount;
                invoiceProperty.AccountStock = defaultSaleProperty.AccountStock;

                // Going through Persist applies the default-uniqueness check, so this save is
                // rejected if the DAO finds another default that conflicts.
                await Persist(invoiceProperty);

            }

            /// <summary>
            /// Seeds the item opening balance record alone, with the same values as the matching
            /// entry in CreateInvoicePropertiesDefault, but validated through Persist.
            /// </summary>
            public async Task CreateItemOpeningBalanceProperty()
            {
                InvoicePropertiesBE invoicePropertiesBE = new InvoicePropertiesBE();
                InvoicePropertiesVO invoiceProperty = new InvoicePropertiesVO();
                CurrencyDAO daoCurrency = new CurrencyDAO();
                Data.DAO.UserDAO daoU = new Data.DAO.UserDAO();
                invoiceProperty = new InvoicePropertiesVO()
                {
                    InvoiceKind = InvoiceVO.Kinds.ItemOpeningBalance,
                    IsDefault = 1,
                    IdNumber = 7,
                    IsPost = true,
                    LocalName = "رصيد المادة",
                    EnglishName = "Item Opening Balance",
                    Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                    BookNumber = "A",
                    Code = "1",
                    AutoNumber = 1
                };

                await invoicePropertiesBE.Persist(invoiceProperty);

            }


            /// <summary>
            /// Default properties can never be deleted; others go straight to the DAO.
            /// </summary>
            public async Task<string> Delete(InvoicePropertiesVO invoiceProp)
            {
                if (invoiceProp.IsDefault == 1)
                    throw new BEException(invoiceProp.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty);

                return await dao.DeleteAsync(invoiceProp);
            }

        /// <summary>
        /// Builds light records from the DAO's row arrays, filling only Id, Code, both names and
        /// InvoiceKind.
        /// </summary>
        public async Task<IList<InvoicePropertiesVO>> GetInvoicePropertiesBy(string code)
        {
            var q = await dao.GetInvoicePropertiesBy(code, false);
            IList<InvoicePropertiesVO> invoiceProps = new List<InvoicePropertiesVO>();

            int i = 0;
            foreach (object[] tuple in q)
            {
                // The index restarts for each row because columns are read by position in this
                // fixed order; any change in the DAO's column order breaks the casts.
                i = 0;
                InvoicePropertiesVO invoiceProp = new InvoicePropertiesVO()
                {
                    Id = (Guid)tuple[i++],
                    Code = Convert.ToString(tuple[i++]),
                    LocalName = Convert.ToString(tuple[i++]),
                    EnglishName = Convert.ToString(tuple[i++]),
                    InvoiceKind = (InvoiceVO.Kinds)tuple[i++],

                };
                invoiceProps.Add(invoiceProp);
            }

            return invoiceProps;


        }

            /// <summary>
            /// Returns the property's payment options plus one new entry per payment type not
            /// already present. For example, with one stored option and four enum values, the
            /// result has the stored one and three new ones. The property's own list is not
            /// changed, and it must not be null, since the List constructor rejects null.
            /// </summary>
            public IList<InvoicePropertyPaymentTypeVO> GetAllInvoicePropertyPaymentTypeListBy(InvoicePropertiesVO property)
            {
                var rt = new List<InvoicePropertyPaymentTypeVO>(property.PaymentOptionList);

                foreach (var paymentType in (InvoicePropertiesVO.PaymentTypes[])Enum.GetValues(typeof(InvoicePropertiesVO.PaymentTypes)))
                {
                    // Matches by payment type only; existing entries, including duplicates of a
                    // type, are kept as they are.
                    if (!rt.Any(x => x.PaymentType == paymentType))
                        rt.Add(new InvoicePropertyPaymentTypeVO() { PaymentType = paymentType, InvoiceProperty = property });
                }


                return rt;
            }

            /// <summary>
            /// Rejects a tip item without a sale account, clearing TipItem on the property before
            /// throwing so the bad choice is not kept. TipItem itself must not be null.
            /// </summary>
            internal void ValidateTipItem(InvoicePropertiesVO property)
            {
                if (property.TipItem.SaleAccount == null)
                {
                    property.TipItem = null;
                    throw new BEException(Data.AppBaseEntity.RightToLeft ? "يرجى تحديد حساب المبيعات الخاص ببند الإكرامية للمتابعة." : "Please define the Sale Account for the Tip Item to proceed.", BEException.MessageNumber.SelectAccount);

                }
            }

        /// <summary>
        /// The invoice properties of no branch and of the branch given (all with none). Properties have
        /// no cleared mark, so both searchClearedItems values list them all.
        /// </summary>
        public async Task<IList<InvoicePropertiesVO>> GetInvoicePropertiesList(Guid? branchId, Data.VO.Commons.SearchClearedItems searchClearedItems = Data.VO.Commons.SearchClearedItems.Show)
            => await Data.IndexedObjects.IndexedObjectServices<InvoicePropertiesVO>.GetBy(string.Empty, condition: "AND (entity.Branch IS NULL OR entity.Branch.Id = :branchId OR 1 = :allBranches)",
                parameters: new (string, object)[] { ("branchId", branchId ?? Guid.Empty), ("allBranches", branchId == null ? 1 : 0) });
        }
}
