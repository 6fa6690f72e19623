/*
 * Turns raw database rows and DAO results into value objects for lookups, and resolves codes to
 * entities or ids under one error policy built on BEException. The property loaders read several
 * result sets from a single DAO call and map each set to a form name and code, keeping only the
 * first row seen for each id. InsertOrderItemAsync is the largest path. It resolves an item from a
 * code or a selection callback and fills one or more order rows. It then rounds the price, applies
 * tax and rounds the quantity, and for sales it adds special-offer rows through the private
 * helpers below. The class holds no fields; each call builds the BE and DAO objects it needs.
 */
using Business.HR;
using Business.Store;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.HR.HRCommon;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Linq.Expressions;
using static Data.VO.Store.StoreVO;

namespace Business.Commons
{
    /// <summary>
    /// Mixes static helpers with a few instance methods. Since there is no instance state, a fresh
    /// CommonBE can be created for each call.
    /// </summary>
    public class CommonBE
    {
        /// <summary>
        /// Expects each row as an object[] of Id, LocalName, EnglishName, Code and
        /// ProjectMandatory, with optional parent LocalName and EnglishName in columns 5 and 6. The
        /// returned list always starts with an empty CostCenterVO ahead of the mapped rows, so
        /// three input rows yield four entries.
        /// </summary>
        public static async Task<IList<CostCenterVO>> GetCostCenters(IList list)
        {
            IList<CostCenterVO> CostCenters = new List<CostCenterVO>();
            CostCenters.Add(new CostCenterVO());
            foreach (object[] Row in list)
            {
                CostCenterVO CostCenter = new CostCenterVO();
                CostCenter.Id = (Guid)Row[0];
                CostCenter.LocalName = (string)Row[1];
                CostCenter.EnglishName = (string)Row[2];
                CostCenter.Code = (string)Row[3];
                // A null in column 4 falls back to ToggleOption.NotUsed instead of failing the
                // enum cast.
                CostCenter.ProjectMandatory = (CommonVO.ToggleOption)(Row[4] ?? CommonVO.ToggleOption.NotUsed);


                // Only wider rows carry parent names. Convert.ToString turns a null or DBNull
                // parent name into an empty string rather than throwing.
                if (Row.Length > 5)
                {
                    CostCenter.Parent = new CostCenterVO();
                    CostCenter.Parent.LocalName = Convert.ToString(Row[5]);
                    CostCenter.Parent.EnglishName = Convert.ToString(Row[6]);
                }
                CostCenters.Add(CostCenter);
            }
            return CostCenters;
        }
        /// <summary>
        /// Copies the untyped list into a typed one in the same order. The foreach casts each
        /// element to CurrencyVO, so any other element type throws InvalidCastException, while null
        /// elements are copied as null.
        /// </summary>
        public static async Task<IList<CurrencyVO>> Getcurrencies(IList list)
        {
            IList<CurrencyVO> Currencies = new List<CurrencyVO>();
            foreach (CurrencyVO Currency in list)
            {
                Currencies.Add(Currency);
            }
            return Currencies;
        }


        /// <summary>
        /// Loads every document property kind in one DAO call and flattens the result sets into one
        /// list. ListProp[0] through ListProp[6] are always read, as invoices, vouchers, orders,
        /// maintenance contracts, maintenance requests, maintenance jobs and stock transfers. The
        /// cash-up and manufacturing sets are read only when more sets come back. Each row starts
        /// with Id, LocalName, EnglishName and an icon byte array. Each set skips ids already
        /// added, so the first set holding an id wins: an id in both the invoice and order sets
        /// stays an invoice.
        /// </summary>
        public async Task<IList<InvoicePropertiesVO>> GetPropertAll(string text)
        {
            IList<InvoicePropertiesVO> properties = new List<InvoicePropertiesVO>();

            IList ListProp = await CommonDAO.GetPropertAll(text);
            InvoicePropertiesVO CurrentProp = null;
            // i is a running column index, reset to 0 for each row so every mapping reads its
            // columns in order with Row[i++].
            int i = 0;
            foreach (object[] Row in (ListProp[0] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();
                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmInvoice";
                CurrentProp.Code = "Invoice";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.Invoice;
                // Invoice rows carry two extra columns: the invoice kind at index 4 and a
                // point-of-sale flag at index 5.
                CurrentProp.InvoiceKind = (InvoiceVO.Kinds)Row[i++];
                CurrentProp.IsPointOfSale = Convert.ToBoolean(Row[i++]);
                // A point-of-sale invoice is routed to the touch form instead of the regular
                // invoice form, with its own code.
                if (CurrentProp.IsPointOfSale)
                {
                    CurrentProp.Document = "frmPointOfSaleTouch";
                    CurrentProp.Code = "Point Of Sale";
                }
                // The Count check only skips the search on an empty list. The Any call is what
                // drops a row whose id was already added from this or an earlier set.
                if (properties.Count != 0)
                {
                    if (properties.Any(o => o.Id == CurrentProp.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            foreach (object[] Row in (ListProp[1] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();
                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmVoucher";
                CurrentProp.Code = "Voucher";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.Voucher;

                // Both checks read the voucher kind column at index 4, and only the second
                // advances i. An opening balance kind selects the opening balance form, an entry
                // voucher kind selects the entry voucher form, and any other kind keeps the plain
                // voucher form.
                if ((VoucherVO.VoucherKinds)Row[i] == VoucherVO.VoucherKinds.OpeningBalance)
                {
                    CurrentProp.Document = "frmOpeningBalance";
                    CurrentProp.Code = "Opening Balance";
                }

                if ((VoucherVO.VoucherKinds)Row[i++] == VoucherVO.VoucherKinds.EntryVoucher)
                {
                    CurrentProp.Document = "frmEntryVoucher";
                    CurrentProp.Code = "Entry Balance";
                }

                if (properties.Count != 0)
                {

                    if (properties.Any(o => o.Id == CurrentProp.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }

            // Order, maintenance and stock transfer rows have only the four shared columns, so
            // each of these sets just fixes its own form name, code and property type.
            foreach (object[] Row in (ListProp[2] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();
                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmOrder";
                CurrentProp.Code = "Order";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.Order;

                if (properties.Count != 0)
                {
                    if (properties.Any(o => CurrentProp.Id == o.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            foreach (object[] Row in (ListProp[3] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();

                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmMaintenanceContract";
                CurrentProp.Code = "Maintenance Contract";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.MaintenanceContract;

                if (properties.Count != 0)
                {

                    if (properties.Any(o => CurrentProp.Id == o.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            foreach (object[] Row in (ListProp[4] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();

                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmMaintenanceRequest";
                CurrentProp.Code = "Maintenance Request";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.MaintenanceRequest;

                if (properties.Count != 0)
                {
                    if (properties.Any(o => CurrentProp.Id == o.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            foreach (object[] Row in (ListProp[5] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();

                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmMaintenanceJob";
                CurrentProp.Code = "Maintenance Job";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.MaintenanceJob;


                if (properties.Count != 0)
                {
                    if (properties.Any(o => CurrentProp.Id == o.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }


            foreach (object[] Row in (ListProp[6] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();

                CurrentProp.Id = (Guid)Row[i++];
                // Code is set before the names here. This makes no difference, because each value
                // reads its own column.
                CurrentProp.Code = "Stock Transfer";
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmStockTransfer";
                CurrentProp.PropertType = FloorPlanVO.PropertTypes.StockTransfer;

                if (properties.Count != 0)
                {
                    if (properties.Any(o => CurrentProp.Id == o.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            // The cash-up and manufacturing sets at indexes 7 and 8 are read only when the DAO
            // returns more than seven result sets.
            if (ListProp.Count > 7)
            {
                foreach (object[] Row in (ListProp[7] as IList))
                {
                    i = 0;
                    CurrentProp = new InvoicePropertiesVO();

                    CurrentProp.Id = (Guid)Row[i++];
                    CurrentProp.Code = "CashUp";
                    CurrentProp.LocalName = Convert.ToString(Row[i++]);
                    CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                    CurrentProp.ImageIco = (byte[])Row[i++];
                    CurrentProp.Document = "frmCashUp";
                    CurrentProp.PropertType = FloorPlanVO.PropertTypes.CashUp;

                    if (properties.Count != 0)
                    {
                        if (properties.Any(o => CurrentProp.Id == o.Id))
                        {
                            continue;
                        }
                    }
                    properties.Add(CurrentProp);
                }
                foreach (object[] Row in (ListProp[8] as IList))
                {


                    i = 0;
                    CurrentProp = new InvoicePropertiesVO();

                    CurrentProp.Id = (Guid)Row[i++];
                    CurrentProp.Code = "ManufacturingProperty";
                    CurrentProp.Document = "frmManufacturingInvoice";
                    CurrentProp.LocalName = Convert.ToString(Row[i++]);
                    CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                    CurrentProp.ImageIco = (byte[])Row[i++];
                    CurrentProp.PropertType = FloorPlanVO.PropertTypes.ManufacturingProperty;

                    if (properties.Count != 0)
                    {
                        if (properties.Any(o => CurrentProp.Id == o.Id))
                        {
                            continue;
                        }
                    }
                    properties.Add(CurrentProp);
                }
            }
            return properties;
        }
        /// <summary>
        /// Uses the same mapping as the first two result sets of GetPropertAll, for invoices and
        /// vouchers only; the other sets from the same DAO call are ignored. PropertType is not
        /// assigned here, so it keeps its default value.
        /// </summary>
        public async Task<IList<InvoicePropertiesVO>> GetProperty_Invoice_Voucher(string text)
        {
            IList<InvoicePropertiesVO> properties = new List<InvoicePropertiesVO>();

            IList ListProp = await CommonDAO.GetPropertAll(text);


            InvoicePropertiesVO CurrentProp = null;
            int i = 0;

            //Invoice
            foreach (object[] Row in (ListProp[0] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();
                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmInvoice";
                CurrentProp.Code = "Invoice";
                CurrentProp.InvoiceKind = (InvoiceVO.Kinds)Row[i++];
                CurrentProp.IsPointOfSale = Convert.ToBoolean(Row[i++]);
                if (CurrentProp.IsPointOfSale)
                {
                    CurrentProp.Document = "frmPointOfSaleTouch";
                    CurrentProp.Code = "Point Of Sale";
                }
                if (properties.Count != 0)
                {
                    if (properties.Any(o => o.Id == CurrentProp.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            //Voucher
            foreach (object[] Row in (ListProp[1] as IList))
            {
                i = 0;
                CurrentProp = new InvoicePropertiesVO();
                CurrentProp.Id = (Guid)Row[i++];
                CurrentProp.LocalName = Convert.ToString(Row[i++]);
                CurrentProp.EnglishName = Convert.ToString(Row[i++]);
                CurrentProp.ImageIco = (byte[])Row[i++];
                CurrentProp.Document = "frmVoucher";
                CurrentProp.Code = "Voucher";
                // As in GetPropertAll, both comparisons read the same kind column, and the second
                // one moves the index past it.
                if ((VoucherVO.VoucherKinds)Row[i] == VoucherVO.VoucherKinds.OpeningBalance)
                {
                    CurrentProp.Document = "frmOpeningBalance";
                    CurrentProp.Code = "Opening Balance";
                }

                if ((VoucherVO.VoucherKinds)Row[i++] == VoucherVO.VoucherKinds.EntryVoucher)
                {
                    CurrentProp.Document = "frmEntryVoucher";
                    CurrentProp.Code = "Entry Balance";
                }

                if (properties.Count != 0)
                {

                    if (properties.Any(o => o.Id == CurrentProp.Id))
                    {
                        continue;
                    }
                }
                properties.Add(CurrentProp);
            }
            return properties;
        }



        //helpers
        public static async Task<IList<T>> GetEntitySelect<T>(Type type) where T : AppBaseEntity
        {
            // Each row is read as Id, EnglishName, LocalName, which is a different column order
            // from the cost center and property rows. type is instantiated with
            // Activator.CreateInstance and cast to T, so it needs a public parameterless
            // constructor and must be T or derive from it.
            EmployeeRequestPropertyDAO AppUserDAO = new EmployeeRequestPropertyDAO();
            IList Result = await new CommonDAO().GetEntitySelect(type);
            List<T> Entities = new List<T>();
            foreach (object[] Row in Result)
            {
                T Entity = (T)Activator.CreateInstance(type);
                if (Entity != null)
                {
                    Entity.Id = (Guid)Row[0];
                    Entity.EnglishName = Convert.ToString(Row[1]);
                    Entity.LocalName = Convert.ToString(Row[2]);
                }
                Entities.Add(Entity);
            }
            return Entities;
        }
        /// <summary>
        /// Always demands a result. An empty code throws FieldIsRequired naming propertiesName, and
        /// a code with no match throws ObjectDoesnotExsit naming the code. propertiesName is also
        /// the column the DAO matches the code against.
        /// </summary>
        [Obsolete("This method is deprecated. Use modern one.")]
        public static async Task<T> GetEntityByCode<T>(string code, string propertiesName = "Code", string whereCondition = "", string leftjoin = "") where T : EntityBase
        {
            if (string.IsNullOrEmpty(code))
            {
                throw new BEException(propertiesName, BEException.MessageNumber.FieldIsRequired);
            }
            T Entity = await CommonDAO.GetEntityByCode<T>(code, propertiesName, whereCondition, leftjoin);
            if (Entity == null)
            {
                throw new BEException(code, BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Entity;
        }

        /// <summary>
        /// Shared core of the code lookups, where each check is switched on by a non-empty string.
        /// If propertyName is set, an empty code throws FieldIsRequired; otherwise an empty code
        /// returns null without a query. If EntityName is set, a missing entity throws
        /// ObjectDoesnotExsit with a message such as "Store : S01"; otherwise null is returned.
        /// columnName picks the column matched against code.
        /// </summary>
        private static async Task<T> GetEntityByCode<T>(string code, string propertyName, string columnName = "Code", string whereCondition = "", string leftjoin = "", string EntityName = "") where T : EntityBase
        {
            if (string.IsNullOrEmpty(code))
            {
                if (!string.IsNullOrEmpty(propertyName))
                {
                    throw new BEException(propertyName, BEException.MessageNumber.FieldIsRequired);
                }
                return null;
            }
            T Entity = await CommonDAO.GetEntityByCode<T>(code, columnName, whereCondition, leftjoin);
            if (!string.IsNullOrEmpty(EntityName) && Entity == null)
            {
                throw new BEException(EntityName + " : " + code, BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Entity;
        }
        /// <summary>
        /// Passes an empty propertyName and moves propertyName into the EntityName slot. An empty
        /// code therefore returns null, but a non-empty code that matches nothing throws.
        /// </summary>
        public static async Task<T> GetEntityByCodeOptional<T>(string code, string propertyName, string columnName = "Code", string whereCondition = "", string leftjoin = "") where T : EntityBase
        {
            return await GetEntityByCode<T>(code, "", columnName, whereCondition, leftjoin, propertyName);
        }

        /// <summary>
        /// Requires both a code and a match. With an empty propertyName and an empty code the core
        /// returns null, and the null check here still throws, with a message starting " : ".
        /// </summary>
        public static async Task<T> GetEntityOrThrowByCode<T>(string code, string propertyName, string columnName = "Code", string whereCondition = "", string leftjoin = "") where T : EntityBase
        {
            T Entity = await GetEntityByCode<T>(code, propertyName, columnName, whereCondition, leftjoin, "");
            if (Entity == null)
            {
                throw new BEException(propertyName + " : " + code, BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Entity;
        }


        /// <summary>
        /// propertiesName names the column matched against number. A miss throws ObjectDoesnotExsit
        /// with the number as text.
        /// </summary>
        public static async Task<T> GetEntityByNumber<T>(long number, string propertiesName = "Number") where T : EntityBase
        {

            T Entity = await CommonDAO.GetEntityByNumber<T>(number, propertiesName);
            if (Entity == null)
            {
                throw new BEException((number).ToString(), BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Entity;
        }

        /// <summary>
        /// A null or empty list returns an empty list without querying, or throws FieldIsRequired
        /// when propertyName is set. Otherwise the DAO resolves the codes against columnName. The
        /// result can be shorter than the input when some codes match nothing.
        /// </summary>
        public static async Task<IList<Guid>> GetIdListBy<T>(IList<string> codeList, string propertyName = "", string whereCondition = "", string leftjoin = "", string columnName = "Code") where T : EntityBase
        {
            if (codeList == null || codeList.Count <= 0)
            {
                if (!string.IsNullOrEmpty(propertyName))
                {
                    throw new BEException(propertyName, BEException.MessageNumber.FieldIsRequired);
                }
                return new List<Guid>();
            }
            return await CommonDAO.GetIdListBy<T>(codeList, whereCondition, leftjoin, columnName);
        }

        /// <summary>
        /// Never throws for a missing or empty list, since no propertyName is passed down. It
        /// throws only when codes were given and none of them resolved. A partial match, such as
        /// two of three codes, returns just the two ids. errorCodeList joins the codes with ", "
        /// for the error message.
        /// </summary>
        public static async Task<IList<Guid>> GetIdListOptionalBy<T>(IList<string> codeList, string propertyName, string whereCondition = "", string leftjoin = "") where T : EntityBase
        {
            var errorCodeList = String.Join(", ", codeList ?? new List<string>());
            var Result = await GetIdListBy<T>(codeList, whereCondition: whereCondition, leftjoin: leftjoin, columnName: "Code");
            if (Result.Count == 0)
            {
                if (codeList?.Count > 0)
                {
                    throw new BEException(propertyName + " : " + errorCodeList, BEException.MessageNumber.ObjectDoesnotExsit);
                }
            }
            return Result;
        }

        /// <summary>
        /// A null codeList makes String.Join throw ArgumentNullException before any lookup. An
        /// empty list throws FieldIsRequired when propertyName is set. Otherwise it returns an
        /// empty result, which the Count check turns into ObjectDoesnotExsit. Partial matches pass
        /// without error.
        /// </summary>
        public static async Task<IList<Guid>> GetIdListOrThrowExceptionBy<T>(IList<string> codeList, string propertyName = "", string whereCondition = "", string leftjoin = "") where T : EntityBase
        {
            var errorCodeList = String.Join(", ", codeList);

            var Result = await GetIdListBy<T>(codeList, propertyName, whereCondition, leftjoin, columnName: "Code");
            if (Result.Count == 0)
            {
                throw new BEException(propertyName + " : " + String.Join(", ", codeList), BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Result;
        }

        /// <summary>
        /// Follows the same policy as the private GetEntityByCode but returns only the id, and
        /// propertyName guards against an empty code. IsRequired is a string: when non-empty, a
        /// missing id throws ObjectDoesnotExsit with IsRequired, " : " and the code as the message.
        /// With both strings empty, a missing or empty code yields null.
        /// </summary>
        public static async Task<Guid?> GetIdBy<T>(string code, string propertyName = "", string whereCondition = "", string leftjoin = "", string columnName = "Code", string IsRequired = "") where T : EntityBase
        {
            if (string.IsNullOrEmpty(code))
            {
                if (!string.IsNullOrEmpty(propertyName))
                {
                    throw new BEException(propertyName, BEException.MessageNumber.FieldIsRequired);
                }
                return null;
            }
            Guid? Result = await CommonDAO.GetIdBy<T>(code, whereCondition, leftjoin, columnName);
            if (!string.IsNullOrEmpty(IsRequired) && !Result.HasValue)
            {
                throw new BEException(IsRequired + " : " + code, BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Result;
        }
        /// <summary>
        /// Maps a null id from GetIdBy to Guid.Empty, so an empty code and an unknown code both
        /// come back as Guid.Empty unless one of the error checks throws first.
        /// </summary>
        public static async Task<Guid> GetIdOrDefaultBy<T>(string code, string propertyName = "", string whereCondition = "", string leftjoin = "", string columnName = "Code", string IsRequired = "") where T : EntityBase
        {
            var Result = await GetIdBy<T>(code, propertyName, whereCondition, leftjoin, columnName, IsRequired);
            return Result.HasValue ? Result.GetValueOrDefault() : Guid.Empty;
        }
        /// <summary>
        /// Swaps the roles. An empty code returns null quietly, while a non-empty code with no
        /// match throws, labelled with propertyName.
        /// </summary>
        public static async Task<Guid?> GetIdOptionalBy<T>(string code, string propertyName, string whereCondition = "", string leftjoin = "", string columnName = "Code") where T : EntityBase
        {
            return await GetIdBy<T>(code, "", whereCondition, leftjoin, columnName, propertyName);
        }
        /// <summary>
        /// Same as GetIdOptionalBy, with a null id turned into Guid.Empty.
        /// </summary>
        public static async Task<Guid> GetIdOptionalOrDefaultBy<T>(string code, string propertyName, string whereCondition = "", string leftjoin = "", string columnName = "Code") where T : EntityBase
        {
            var Result = await GetIdOptionalBy<T>(code, propertyName, whereCondition, leftjoin, columnName);
            return Result.HasValue ? Result.GetValueOrDefault() : Guid.Empty;
        }

        /// <summary>
        /// Passes propertyName both as the empty-code guard and as the missing-id label, so GetIdBy
        /// already throws for most failures. The check below still covers an empty propertyName
        /// with an empty code, where GetIdBy returns null.
        /// </summary>
        public static async Task<Guid> GetIdOrExceptionBy<T>(string code, string propertyName, string whereCondition = "", string leftjoin = "", string columnName = "Code") where T : EntityBase
        {
            var Result = await GetIdBy<T>(code, propertyName, whereCondition, leftjoin, columnName, propertyName);

            if (!Result.HasValue)
            {
                throw new BEException(propertyName + " : " + code, BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return Result.GetValueOrDefault();
        }

        /// <summary>
        /// Places the item for request.Code, or the items a caller picks, into the order's rows
        /// starting at request.RowHandle, and reports where the next entry should go. Callbacks on
        /// the request handle item selection, bus parent selection, sound and notifications, and
        /// request.OrderItems is changed in place. Without a resolved item or a selection callback
        /// it returns Success false, and an empty selection returns Success true with nothing
        /// inserted. NextRowHandle adds inserted items and gift rows: from row 4, two items, one
        /// with two gift rows, give 4 + 2 + 2 = 8.
        /// </summary>
        public async Task<OrderItemInsertResult> InsertOrderItemAsync(OrderItemInsertRequest request)
        {
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(request.Order);

            // Uses the request's own list if it has one, otherwise the order's list. When both are
            // null it creates a list and stores it on the order too, so later changes are visible
            // through request.Order.
            request.OrderItems ??= request.Order.OrderItems ?? (request.Order.OrderItems = new List<OrderItemVO>());

            // Pads with empty rows so RowHandle is a valid index. With Count 2 and RowHandle 4,
            // three rows are added for a Count of 5.
            while (request.OrderItems.Count <= request.RowHandle)
            {
                request.OrderItems.Add(new OrderItemVO());
            }

            var code = request.Code ?? string.Empty;
            var itemCurrent = request.Item;
            var secondaryUnit = request.SecondaryUnit;
            var mainStore = request.MainStore;
            IList<ItemVO> itemList = new List<ItemVO>();
            var insertedCount = 0;
            var giftRowsCount = 0;

            var orderBE = new OrderBE();
            var itemUnitDAO = new ItemUnitDAO();

            // The typed code is recorded on the starting row before any lookup, so it stays there
            // even when no item is found.
            request.OrderItems[request.RowHandle].InputCode = code;

            // Lookup order: an item passed on the request wins, then an item code match. Only when
            // no secondary unit was given does it try a unit barcode and finally a barcode format
            // match.
            if (!string.IsNullOrWhiteSpace(code) && itemCurrent == null)
            {
                itemCurrent = await new ItemBE().GetItemByCode_Select(code);
            }

            if (itemCurrent == null && secondaryUnit == null && !string.IsNullOrWhiteSpace(code))
            {
                itemCurrent = await new ItemUnitDAO().GetByItemUnitBarCode(code);

                if (itemCurrent == null)
                {
                    itemCurrent = await new ItemDAO().GetItemBybarcodeFormat(code);
                }

                // When the code was a unit barcode, the unit that owns that barcode becomes the
                // secondary unit. SingleOrDefault throws InvalidOperationException if two units of
                // the item share the barcode.
                if (itemCurrent != null)
                {
                    secondaryUnit = itemCurrent.Units
                        .SingleOrDefault(o => o.BarCode == code)?.Unit;
                }
            }

            if (itemCurrent == null)
            {
                // With no item and no selection callback the method stops, leaving the rows only
                // padded and stamped with the input code.
                if (request.SelectItemsAsync == null)
                {
                    return new OrderItemInsertResult
                    {
                        OrderItems = request.OrderItems,
                        NextRowHandle = request.RowHandle,
                        Warning = "Item selection is not available.",
                        Success = false
                    };
                }

                var selectedItems = await request.SelectItemsAsync(new OrderItemInsertSelectionRequest
                {
                    Order = request.Order,
                    OrderItems = request.OrderItems,
                    CurrentItem = null,
                    Code = code,
                    Filter = ItemVO.Filters.SaleItems
                });

                // A null selection counts as empty, which returns success with NextRowHandle
                // unchanged.
                itemList = selectedItems ?? new List<ItemVO>();

                if (itemList.Count == 0)
                {
                    return new OrderItemInsertResult
                    {
                        OrderItems = request.OrderItems,
                        NextRowHandle = request.RowHandle,
                        Success = true
                    };
                }
            }
            else
            {
                itemList.Add(itemCurrent);
            }

            // The main store is loaded at most once per call. It is used for rows when the order
            // has no store, and always for gift rows.
            mainStore ??= await new StoreDAO().GetmainStore();

            // currentRowHandle moves as rows are filled or inserted. request.RowHandle stays the
            // starting row, used for the result and the cost center.
            var currentRowHandle = request.RowHandle;

            foreach (var itemCurrent1 in itemList)
            {
                if (itemCurrent1 == null)
                {
                    continue;
                }

                // Extends the list again, because bus handling and gift rows can move
                // currentRowHandle past the end.
                while (request.OrderItems.Count <= currentRowHandle)
                {
                    request.OrderItems.Add(new OrderItemVO());
                }

                // Items whose group is a bus service are attached as child rows of a parent item.
                // If the current row is empty, the parent is chosen through
                // SelectParentOrderItemAsync. The item is skipped when there is no callback or the
                // callback returns null. ItemGiftParentRow falls back to the current row when the
                // callback gives 0 or less.
                if (itemCurrent1.ItemGroup?.ServiceOption == ServiceOptions.Bus)
                {
                    if (request.OrderItems[currentRowHandle].Item == null)
                    {
                        if (request.SelectParentOrderItemAsync == null)
                        {
                            continue;
                        }

                        var parentRowResult = await request.SelectParentOrderItemAsync(new OrderItemInsertSelectionRequest
                        {
                            Order = request.Order,
                            OrderItems = request.OrderItems,
                            CurrentItem = itemCurrent1,
                            Code = code,
                            Filter = ItemVO.Filters.SaleItems
                        });

                        if (parentRowResult == null)
                        {
                            continue;
                        }

                        request.OrderItems[currentRowHandle].itemSpecialOfferParent = parentRowResult.Item;
                        request.OrderItems[currentRowHandle].ItemGiftParentRow = parentRowResult.ItemGiftParentRow > 0
                            ? parentRowResult.ItemGiftParentRow
                            : currentRowHandle;
                    }

                    // Finds the head of the block. If the current row has no parent item, it is
                    // the head and its own item is the parent. Otherwise the loop walks up to the
                    // nearest row without itemSpecialOfferParent, stopping at row 0.
                    var parentRow = request.OrderItems[currentRowHandle];
                    var originalParentRow = currentRowHandle;
                    ItemVO item;
                    if (parentRow.itemSpecialOfferParent == null)
                    {
                        item = parentRow.Item;
                    }
                    else
                    {
                        item = parentRow.itemSpecialOfferParent;

                        while (originalParentRow > 0)
                        {
                            originalParentRow--;
                            parentRow = request.OrderItems[originalParentRow];
                            if (parentRow.itemSpecialOfferParent == null)
                            {
                                break;
                            }
                        }
                    }

                    // Walks down from the head, numbering child rows 1, 2, 3 in ItemGiftParentRow,
                    // and inserts a new child row at the first position past the block, copying
                    // the head's RowStatus. For a head at row 2 with children at 3 and 4, those
                    // children get 1 and 2, and a new row at 5 numbered 3 becomes the row filled
                    // below.
                    for (var i = 1; i < request.OrderItems.Count; i++)
                    {
                        originalParentRow++;

                        if (originalParentRow >= request.OrderItems.Count ||
                            request.OrderItems[originalParentRow].itemSpecialOfferParent == null)
                        {
                            request.OrderItems.Insert(originalParentRow, new OrderItemVO());
                            request.OrderItems[originalParentRow].itemSpecialOfferParent = item;
                            request.OrderItems[originalParentRow].ItemGiftParentRow = i;
                            request.OrderItems[originalParentRow].RowStatus = parentRow.RowStatus;
                            currentRowHandle = originalParentRow;
                            break;
                        }

                        request.OrderItems[originalParentRow].ItemGiftParentRow = i;
                    }
                }

                // The sound plays once for each item placed, before the row is filled.
                request.PlaySoundItemInsert?.Invoke();

                request.OrderItems[currentRowHandle].Item = itemCurrent1;
                request.OrderItems[currentRowHandle].OrderParent = request.Order;

                var itemPrice = request.ItemPrice;
                var itemQuantity = request.ItemQuantity;

                // Applies to priced or weighed barcodes: a single resolved item with the barcode
                // format enabled, a typed code and no unit barcode match. Price and quantity are
                // then cut from fixed positions in the code, with 1-based start positions. For
                // code 2012345012505 with start 8, 5 digits and 2 decimals, the price digits 01250
                // become 012.50, that is 12.50.
                if (itemCurrent1.EnableBarcodeFormat && itemList.Count == 1 && secondaryUnit == null && !string.IsNullOrWhiteSpace(code))
                {
                    // Any failure in slicing or parsing is swallowed, and values already parsed
                    // are kept. A valid price followed by a bad quantity still sets the price, and
                    // the quantity stays request.ItemQuantity.
                    try
                    {
                        if (itemCurrent1.PriceDigits > 0)
                        {
                            var priceCode = code.Substring(itemCurrent1.PriceDigitStart - 1, itemCurrent1.PriceDigits);
                            priceCode = priceCode.Insert(priceCode.Length - itemCurrent1.PriceDecimal, ".");
                            itemPrice = Convert.ToDecimal(priceCode, System.Globalization.CultureInfo.InvariantCulture);
                            // A zero divisor or multiplier means no scaling, so the parsed value
                            // is kept unchanged.
                            itemPrice = itemCurrent1.PriceDivision != 0 ? itemPrice / itemCurrent1.PriceDivision : itemPrice;
                            itemPrice = itemCurrent1.PriceMultiplication != 0 ? itemPrice * itemCurrent1.PriceMultiplication : itemPrice;
                        }

                        if (itemCurrent1.QuantityDigits > 0)
                        {
                            // Quantity follows the same steps. For digits 1234 with 3 decimals the
                            // value is 1.234.
                            var quantityCode = code.Substring(itemCurrent1.QuantityDigitStart - 1, itemCurrent1.QuantityDigits);
                            itemQuantity = Convert.ToDecimal(quantityCode.Insert(quantityCode.Length - itemCurrent1.QuantityDecimal, "."), System.Globalization.CultureInfo.InvariantCulture);
                            itemQuantity = itemCurrent1.QuantityDivision != 0 ? itemQuantity / itemCurrent1.QuantityDivision : itemQuantity;
                            itemQuantity = itemCurrent1.QuantityMultiplication != 0 ? itemQuantity * itemCurrent1.QuantityMultiplication : itemQuantity;
                        }
                    }
                    catch
                    {
                    }
                }

                request.OrderItems[currentRowHandle].Quantity = itemQuantity;
                // The order's store wins over the main store. An explicit secondary unit wins over
                // the item's main unit.
                request.OrderItems[currentRowHandle].Store = request.Order.Store ?? mainStore;
                request.OrderItems[currentRowHandle].Unit = secondaryUnit ?? await itemUnitDAO.GetMainUnit(itemCurrent1);

                // A percentage-priced item is always priced from the order. A zero price is looked
                // up. Any other value, from the barcode or the request, is used directly.
                if (request.OrderItems[currentRowHandle].Item.IsPricePercentage)
                {
                    request.OrderItems[currentRowHandle].ItemPrice = orderBE.SalePricePercentageCalculate(request.OrderItems[currentRowHandle].Item, request.Order);
                }
                else if (itemPrice == 0M)
                {
                    request.OrderItems[currentRowHandle].ItemPrice = await orderBE.GetItemPrice(request.Order, itemCurrent1, secondaryUnit, false);
                }
                else
                {
                    request.OrderItems[currentRowHandle].ItemPrice = itemPrice;
                }

                // Price rounding, tax and quantity rounding run in this order on the row just
                // filled.
                ApplyOrderItemPriceRound(request.OrderItems[currentRowHandle], request.Order);
                await ApplyOrderItemTaxAsync(request.OrderItems, itemCurrent1, currentRowHandle, request.TaxDefault, request.IsTaxable, request.Order.OrderType);
                ApplyOrderItemQuantityRound(request.OrderItems[currentRowHandle], request.Order);

                // After each item an empty row is appended at the end of the list, and the cursor
                // moves to the row after the one just filled.
                request.OrderItems.Add(new OrderItemVO());
                currentRowHandle++;
                insertedCount++;

                // Special offers apply only to sales orders with offers enabled both in the
                // invoice settings and on the item. Gift rows are added starting at
                // currentRowHandle, the row after the item.
                if (request.Order.OrderType == OrderVO.OrderTypes.Sales &&
                    request.InvoiceSettings?.IsSpecialOfferEnable == true &&
                    itemCurrent1.IsSpecialOfferEnable)
                {
                    await AddSpecialOffersForOrderAsync(
                        request.OrderItems,
                        itemCurrent1,
                        currentRowHandle,
                        mainStore,
                        request.TaxDefault,
                        request.IsTaxable,
                        request.InvoiceSettings.ShowSpecialOfferNotification,
                        request.NotifyAsync);

                    // Steps over the gift rows just placed after the item and counts them, so the
                    // next item lands after them and NextRowHandle accounts for them.
                    while (currentRowHandle < request.OrderItems.Count &&
                           request.OrderItems[currentRowHandle].Item != null &&
                           request.OrderItems[currentRowHandle].itemSpecialOfferParent != null)
                    {
                        currentRowHandle++;
                        giftRowsCount++;
                    }
                }
            }

            // Only the starting row gets the order's cost center, and only when that row still
            // exists in the list.
            if (request.RowHandle < request.OrderItems.Count)
            {
                request.OrderItems[request.RowHandle].CostCenter = request.Order.CostCenter;
            }

            return new OrderItemInsertResult
            {
                OrderItems = request.OrderItems,
                NextRowHandle = request.RowHandle + insertedCount + giftRowsCount,
                InsertedItemsCount = insertedCount,
                LastInsertedItem = itemList.LastOrDefault(),
                SecondaryUnit = secondaryUnit,
                Success = true
            };
        }

        /// <summary>
        /// Rounds only when the order property asks for it. It uses the property's own fraction
        /// when that is above 0, and the currency fraction otherwise. Math.Round on a decimal
        /// rounds halves to even, so 2.125 to 2 places gives 2.12, while 12.3456 gives 12.35.
        /// </summary>
        private static void ApplyOrderItemPriceRound(OrderItemVO orderItem, OrderVO order)
        {
            if (order.OrderProperty.ItemPriceRound)
            {
                if (order.OrderProperty.ItemPriceFraction > 0)
                {
                    orderItem.ItemPrice = Math.Round(orderItem.ItemPrice, order.OrderProperty.ItemPriceFraction);
                }
                else
                {
                    orderItem.ItemPrice = Math.Round(orderItem.ItemPrice, order.Currency.Fraction);
                }
            }
        }

        /// <summary>
        /// Quantity rounding is controlled separately from price rounding and uses only
        /// QuantityFraction, with no currency fallback.
        /// </summary>
        private static void ApplyOrderItemQuantityRound(OrderItemVO orderItem, OrderVO order)
        {
            if (order.OrderProperty.QuantityRound)
            {
                orderItem.Quantity = Math.Round(orderItem.Quantity, order.OrderProperty.QuantityFraction);
            }
        }

        /// <summary>
        /// The item's sale tax on sales, or purchase tax on purchases, comes first. If there is
        /// none and the item is Taxable, the given default is used, and the default tax of the
        /// matching kind is loaded when none was passed. Other order types use only a default that
        /// was passed in. With no tax found, Tax, TaxAmount and PercentageTax are cleared on the
        /// row at rowHandle.
        /// </summary>
        private static async Task ApplyOrderItemTaxAsync(
            IList<OrderItemVO> orderItems,
            ItemVO itemCurrent,
            int rowHandle,
            TaxVO taxDefault,
            bool isTaxable,
            OrderVO.OrderTypes orderType)
        {
            TaxVO taxItem = null;
            if (orderType == OrderVO.OrderTypes.Sales)
            {
                if (itemCurrent.SaleTax != null)
                {
                    taxItem = itemCurrent.SaleTax;
                }
            }
            else if (orderType == OrderVO.OrderTypes.Purchase)
            {
                if (itemCurrent.PurchaseTax != null)
                {
                    taxItem = itemCurrent.PurchaseTax;
                }
            }

            if (taxItem == null && itemCurrent.TaxKind == ItemVO.TaxKinds.Taxable)
            {
                if (taxDefault == null && orderType == OrderVO.OrderTypes.Purchase)
                {
                    taxDefault = await new TaxDAO().GetDefaultTax(TaxVO.TaxKinds.PurchaseTax);
                }
                else if (taxDefault == null && orderType == OrderVO.OrderTypes.Sales)
                {
                    taxDefault = await new TaxDAO().GetDefaultTax(TaxVO.TaxKinds.SaleTax);
                }
                taxItem = taxDefault;
            }

            if (taxItem != null)
            {
                // The tax is unwrapped with Unproxy before it is stored on the row.
                taxItem = taxItem.Unproxy<TaxVO>();
                ApplyTaxToOrderItem(taxItem, orderItems[rowHandle], isTaxable);
            }
            else
            {
                orderItems[rowHandle].Tax = null;
                orderItems[rowHandle].TaxAmount = 0;
                orderItems[rowHandle].PercentageTax = 0;
            }
        }

        /// <summary>
        /// A non-taxable order or a NonTaxable item clears the row's tax even when a tax was
        /// chosen. Otherwise the row takes the tax and its percentage. TaxAmount is not set here.
        /// </summary>
        private static void ApplyTaxToOrderItem(TaxVO tax, OrderItemVO orderItem, bool isTaxable)
        {
            if (!isTaxable || orderItem.Item.TaxKind == ItemVO.TaxKinds.NonTaxable)
            {
                orderItem.Tax = null;
                orderItem.PercentageTax = 0;
            }
            else
            {
                orderItem.Tax = tax;
                orderItem.PercentageTax = tax.PercentageTax;
            }
        }

        /// <summary>
        /// rowHandle is the row after the item just inserted, so rowHandle - 1 is the item's own
        /// row, and its quantity drives the offer. That row's ItemGiftParentRow becomes the key
        /// that tags its gift rows: when it is 0 it is set to rowHandle, otherwise the existing
        /// value is reused. For an item at row 3, rowHandle is 4 and a fresh item row is tagged 4.
        /// </summary>
        private static async Task AddSpecialOffersForOrderAsync(
            IList<OrderItemVO> orderItems,
            ItemVO itemCurrent,
            int rowHandle,
            StoreVO mainStore,
            TaxVO taxDefault,
            bool isTaxable,
            bool showNotification,
            Func<string, Task> notifyAsync)
        {
            var itemCurrentQuantity = orderItems[rowHandle - 1].Quantity;
            var parentRow = rowHandle;

            if (orderItems[rowHandle - 1].ItemGiftParentRow == 0)
            {
                orderItems[rowHandle - 1].ItemGiftParentRow = parentRow;
            }
            else
            {
                parentRow = orderItems[rowHandle - 1].ItemGiftParentRow;
            }

            // With Equal, gift rows are added only when the quantity matches exactly, and this
            // item's existing gifts are removed when it does not. With Every, existing gifts are
            // removed and one full set is added for each whole multiple.
            if (itemCurrent.SpecialOfferKind == ItemVO.SpecialOfferKinds.Special)
            {
                if (itemCurrent.SpecialQuantityKind == ItemVO.SpecialQuantityKinds.Equal && itemCurrent.SpecialQuantity == itemCurrentQuantity)
                {
                    await AddSpecialItemsRecurringAsync(
                        orderItems,
                        itemCurrent.ItemSpecialOffers,
                        rowHandle,
                        mainStore,
                        false,
                        taxDefault,
                        isTaxable,
                        parentRow);
                }
                else if (itemCurrent.SpecialQuantityKind == ItemVO.SpecialQuantityKinds.Equal &&
                         itemCurrentQuantity != itemCurrent.SpecialQuantity)
                {
                    DeductItemSpecialOffers(orderItems, itemCurrent, parentRow);
                }
                else if (itemCurrent.SpecialQuantityKind == ItemVO.SpecialQuantityKinds.Every)
                {
                    // The int cast truncates the decimal quotient: quantity 7 with SpecialQuantity
                    // 3 gives 2 sets, and quantity 2 gives none.
                    var count = (int)(itemCurrentQuantity / itemCurrent.SpecialQuantity);
                    if (orderItems.Any(o => o.itemSpecialOfferParent != null && o.ItemGiftParentRow == parentRow && o.itemSpecialOfferParent.Id.Equals(itemCurrent.Id)))
                    {
                        DeductItemSpecialOffers(orderItems, itemCurrent, parentRow);
                    }
                    while (count > 0)
                    {
                        await AddSpecialItemsRecurringAsync(
                            orderItems,
                            itemCurrent.ItemSpecialOffers,
                            rowHandle,
                            mainStore,
                            false,
                            taxDefault,
                            isTaxable,
                            parentRow);
                        count--;
                    }
                }
            }
            else if (itemCurrent.SpecialOfferKind == ItemVO.SpecialOfferKinds.Discount)
            {
                // Discount offers change the item's own row instead of adding rows.
                ApplySpecialItemDiscount(itemCurrent, orderItems, itemCurrentQuantity, rowHandle - 1);
            }

            // The notification is sent for any offer kind, even when no gift row was added, as
            // long as it is enabled and a callback exists.
            if (showNotification && notifyAsync != null)
            {
                await notifyAsync("Special Offer\n" + itemCurrent.SpecialOfferKindDescription);
            }
        }

        /// <summary>
        /// Removes gift rows tagged with this parent key whose parent item is itemCurrent. The
        /// matches are copied with ToList first, so removal does not change the sequence being
        /// enumerated.
        /// </summary>
        private static void DeductItemSpecialOffers(IList<OrderItemVO> orderItems, ItemVO itemCurrent, int parentRow)
        {
            foreach (var item in orderItems.Where(o => o.Item != null && o.ItemGiftParentRow == parentRow && o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.Id == itemCurrent.Id).ToList())
            {
                orderItems.Remove(item);
            }
        }

        /// <summary>
        /// Writes one gift row per offer starting at rowHandle. When the target row already holds
        /// an item, a blank row is inserted first, so existing rows shift down. The order comes
        /// from the first row's OrderParent, and tax defaults to Sales when there is no order.
        /// </summary>
        private static async Task AddSpecialItemsRecurringAsync(
            IList<OrderItemVO> orderItems,
            IList<ItemSpecialOfferVO> itemSpecialOffers,
            int rowHandle,
            StoreVO mainStore,
            bool isQuantityCollect,
            TaxVO taxDefault,
            bool isTaxable,
            int parentRow)
        {
            var be = new OrderBE();
            var daoItemUnit = new ItemUnitDAO();
            var orderParent = orderItems.FirstOrDefault()?.OrderParent;
            foreach (var itemSpecialOffer in itemSpecialOffers)
            {
                if (orderItems[rowHandle].Item != null)
                {
                    orderItems.Insert(rowHandle, new OrderItemVO { OrderParent = orderItems[rowHandle].OrderParent });
                }

                orderItems[rowHandle].Item = itemSpecialOffer.ItemSpecial;
                orderItems[rowHandle].itemSpecialOfferParent = itemSpecialOffer.ItemParent;
                orderItems[rowHandle].ItemGiftParentRow = parentRow;
                orderItems[rowHandle].Quantity = itemSpecialOffer.Quantity;
                orderItems[rowHandle].Discount = itemSpecialOffer.Discount;

                // None looks up the gift item's normal price, and Amount uses the fixed offer
                // price. Any other kind leaves ItemPrice as the new row had it.
                if (itemSpecialOffer.SalePriceKind == ItemSpecialOfferVO.SalePriceKinds.None)
                {
                    orderItems[rowHandle].ItemPrice = await be.GetItemPrice(orderParent, itemSpecialOffer.ItemSpecial, null, false);
                }
                else if (itemSpecialOffer.SalePriceKind == ItemSpecialOfferVO.SalePriceKinds.Amount)
                {
                    orderItems[rowHandle].ItemPrice = itemSpecialOffer.SalePrice;
                }

                orderItems[rowHandle].Store = mainStore;
                orderItems[rowHandle].Unit = await daoItemUnit.GetMainUnit(itemSpecialOffer.ItemSpecial);

                await ApplyOrderItemTaxAsync(orderItems, itemSpecialOffer.ItemSpecial, rowHandle, taxDefault, isTaxable, orderParent?.OrderType ?? OrderVO.OrderTypes.Sales);

                // When quantities are collected and the gift item's total quantity across rows
                // exceeds 1, the first matching row's quantity goes up by one. The row after the
                // one just written is then replaced with a blank row before the next offer.
                if (isQuantityCollect)
                {
                    if (orderItems.Where(o => o.Item != null && o.Item.Id == itemSpecialOffer.ItemSpecial.Id).Sum(o => o.Quantity) > 1)
                    {
                        var first = orderItems.First(o => o.Item != null && o.Item.Id == itemSpecialOffer.ItemSpecial.Id);
                        first.Quantity++;

                        if (first.Quantity > 1)
                        {
                            rowHandle++;
                            orderItems[rowHandle] = new OrderItemVO();
                            continue;
                        }
                    }
                }

                // Moves to the next row and adds a blank one if the cursor reached the end. It
                // then appends a further blank row at the end that copies that row's OrderParent.
                rowHandle++;

                if (orderItems.Count == rowHandle)
                {
                    orderItems.Add(new OrderItemVO());
                }

                orderItems.Add(new OrderItemVO { OrderParent = orderItems[rowHandle].OrderParent });
            }
        }

        /// <summary>
        /// rowHandle here is the item's own row. Every sets the row's discount from the item's
        /// discount text. Equal copies the discount only when the quantity matches SpecialQuantity
        /// exactly, and any other case leaves the row's discount unchanged.
        /// </summary>
        private static void ApplySpecialItemDiscount(ItemVO itemCurrent, IList<OrderItemVO> orderItems, decimal itemCurrentQuantity, int rowHandle)
        {
            if (itemCurrent.SpecialQuantityKind == ItemVO.SpecialQuantityKinds.Every)
            {
                var dStr = string.IsNullOrEmpty(itemCurrent.Discount) ? "0" : itemCurrent.Discount;
                var percentageString = string.Empty;
                // A discount like "10%" keeps its percent sign, and a plain number is kept as is.
                // An empty one, or one that parses to 0, is cleared to empty. A non-numeric value
                // throws FormatException.
                if (itemCurrent.Discount.Contains("%"))
                {
                    dStr = itemCurrent.Discount.Replace("%", string.Empty);
                    percentageString = "%";
                }
                // The text is reparsed and reformatted with the current culture, so "10.0%" is
                // stored as "10%".
                var number = Convert.ToDouble(dStr);
                orderItems[rowHandle].Discount = number == 0 ? string.Empty : $"{number}{percentageString}";
            }
            else if (itemCurrent.SpecialQuantityKind == ItemVO.SpecialQuantityKinds.Equal && itemCurrent.SpecialQuantity == itemCurrentQuantity)
            {
                orderItems[rowHandle].Discount = itemCurrent.Discount;
            }
        }
        #region Arabic Days
        /// <summary>
        /// Returns the Arabic name of the given day. A value outside the seven DayOfWeek members
        /// returns an empty string.
        /// </summary>
        public static string DayOfWeekArabic(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Friday:
                    return "الجمعة";
                case DayOfWeek.Saturday:
                    return "السبت";
                case DayOfWeek.Sunday:
                    return "الاحد";
                case DayOfWeek.Monday:
                    return "الاثنين";
                case DayOfWeek.Tuesday:
                    return "الثلاثاء";
                case DayOfWeek.Wednesday:
                    return "الاربعاء";
                case DayOfWeek.Thursday:
                    return "الخميس";
            }
            return "";
        }
        #endregion
    }
}
