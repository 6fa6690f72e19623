/*
 * Turns invoice requests into invoice records and back. Each public method first resolves the
 * codes the request carries (invoice property, customer or supplier, tax, item) to entities. It
 * then hands the invoice to the shared InvoiceBE field for defaults, lookup, saving or removal,
 * and maps the result to a DTO with the inherited mapper. Adding and editing follow the same
 * order: set the header fields, pick the customer or supplier, fill the rows, compute row totals
 * with SetRowTotals, clear the data session, then persist. Every public method except
 * GetRowDetails carries a permission attribute, and GetRowDetails prices and taxes one row on a
 * throwaway invoice that nothing here saves.
 */
using AutoMapper;
using Business;
using Business.Commons;
using Business.Store;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.DAO.Accounts;
using Data.DAO.Store;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.Accounts;
using DTO.Models.Store;
using static Business.Store.InvoiceBE;
using static Data.VO.Store.InvoiceVO;

namespace DTO.Management.Store
{
    public class InvoiceManager : ManagerBase
    {
        /// <summary>
        /// One business object per manager, shared by the methods below for defaults, lookup,
        /// saving, removal and pricing.
        /// </summary>
        private InvoiceBE _be = new InvoiceBE();

        [PermissionHandler("frmInvoice", PermissionManager.ActionType.Add)]
        public async Task<InvoiceDTO> GetNewInvoice(InvoiceNew req)
        {
            InvoicePropertiesVO property = null;
            // The property code is looked up only among properties of the requested invoice kind,
            // so a code that belongs to another kind finds nothing. When no id comes back,
            // property stays null and the business layer gets null.
            var propertyId = await CommonBE.GetIdOptionalBy<InvoicePropertiesVO>(req.PropertyCode, nameof(Properties.Resources.PropertyCode),
                        $"AND entity.{nameof(InvoicePropertiesVO.InvoiceKind)} = {(int)req.Kind}");
            if (propertyId != null)
            {
                property = await new InvoicePropertiesDAO().GetBy(propertyId.Value);
            }
            // The new invoice comes from the business layer with its defaults and is only mapped
            // here, never saved.
            InvoiceVO Invoice = await _be.GetNewInvoice(req.Kind, property);
            return mapper.Map<InvoiceDTO>(Invoice);
        }

        [PermissionHandler("frmInvoice", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewInvoice(InvoiceAdd req)
        {
            InvoicePropertiesVO property = null;
            InvoiceVO Invoice;
            var propertyId = await CommonBE.GetIdOptionalBy<InvoicePropertiesVO>(req.PropertyCode, nameof(Properties.Resources.PropertyCode),
                        $"AND entity.{nameof(InvoicePropertiesVO.InvoiceKind)} = {(int)req.Kind}");
            if (propertyId != null)
            {
                property = await new InvoicePropertiesDAO().GetBy(propertyId.Value);
            }

            // Adding starts from the same new invoice that GetNewInvoice returns, then overwrites
            // its header with the request's values.
            Invoice = await _be.GetNewInvoice(req.Kind, property);
            Invoice.Code = req.Code;
            Invoice.SpecialNumber = req.SpecialNumber;
            Invoice.Note = req.Note;
            Invoice.InvoiceDate = req.InvoiceDate;
            Invoice.Type = req.Type;
            // Purchase and return purchase invoices look for a supplier; every other kind looks
            // for a customer. Example: Kind ReturnSale gives Customer.
            CustomerSupplierVO.Kinds CustomerSupplierKind = (req.Kind == InvoiceVO.Kinds.Purchase || req.Kind == InvoiceVO.Kinds.ReturnPurchase) 
                ? CustomerSupplierVO.Kinds.Supplier 
                : CustomerSupplierVO.Kinds.Customer;
            Guid? CSKey;

            // A credit invoice goes through the required lookup, whose result is a plain Guid (as
            // its use in GetRowDetails shows), so CSKey is never null on this branch. Other types
            // use the optional lookup and may end with no customer or supplier. Both lookups
            // search only sub nodes of the chosen kind.
            if (req.Type == InvoiceVO.InvoiceTypes.Credit)
            {
                 CSKey = await CommonBE.GetIdOrExceptionBy<CustomerSupplierVO>(req.CustomerSupplierCode, nameof(Properties.Resources.CustomerSupplierCode),
                        $"AND entity.{nameof(CustomerSupplierVO.Kind)} = {(int)CustomerSupplierKind} AND entity.{nameof(CustomerSupplierVO.NodeType)} = {(int)CustomerSupplierVO.NodeTypes.Sub}");
            }
            else
            {
                CSKey = await CommonBE.GetIdOptionalBy<CustomerSupplierVO>(req.CustomerSupplierCode, nameof(Properties.Resources.CustomerSupplierCode),
                        $"AND entity.{nameof(CustomerSupplierVO.Kind)} = {(int)CustomerSupplierKind} AND entity.{nameof(CustomerSupplierVO.NodeType)} = {(int)CustomerSupplierVO.NodeTypes.Sub}");
            }
            

            // When no customer or supplier is found, the invoice keeps whatever GetNewInvoice set.
            // ClientName below is copied from the request either way.
            if (CSKey != null)
            {
                Invoice.CustomerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(CSKey.Value);
            }

            Invoice.ClientName = req.CustomerSupplierName;
            foreach (InvoiceItemAdd item in req.InvoiceItemList)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.ItemPrice = item.ItemPrice;
                invoiceItem.Quantity = item.Quantity;
                invoiceItem.TaxAmount = item.TaxAmount;

                // An empty or unmatched tax code leaves Tax null, and then PercentageTax keeps the
                // new row's default. The request's TaxAmount is stored as given in both cases.
                invoiceItem.Tax = await CommonBE.GetEntityByCodeOptional<TaxVO>(item.TaxCode, nameof(Properties.Resources.TaxCode));
                if (invoiceItem.Tax != null) { invoiceItem.PercentageTax = invoiceItem.Tax.PercentageTax; }

                // Rows without an item code are still added, with no item, unit or store. A found
                // item always gets its main unit and the main store; the request has no say in
                // either.
                if (!String.IsNullOrEmpty(item.ItemCode))
                {
                    invoiceItem.Item = await CommonBE.GetEntityByCode<ItemVO>(item.ItemCode, nameof(Properties.Resources.Code));
                    if (invoiceItem.Item != null)
                    {
                        invoiceItem.Unit = await new ItemUnitDAO().GetMainUnit(invoiceItem.Item);
                        invoiceItem.Store = await new StoreDAO().GetmainStore();
                    }
                }
                Invoice.InvoiceItems.Add(invoiceItem);
            }

            // Totals are set only after all rows exist, and the session is cleared only after
            // every lookup above, right before Persist.
            SetRowTotals(Invoice);
            Data.DAO.RepositoryBase.SessionClear();
            // The message from Persist is returned together with the invoice as it stands after
            // saving, mapped to a DTO.
            string message = await _be.Persist(Invoice);
            InvoiceDTO invoiceDTO = mapper.Map<InvoiceDTO>(Invoice);
            return new ResponseDTO
            {
                Message = message,
                Model = invoiceDTO
            };
        }

        /// <summary>
        /// The rows' totals from the price, quantity, discount and tax the request gave: the gross is
        /// price times quantity, the net excluding tax is the gross less the discount, the net adds
        /// the tax and the total is the gross plus the tax.
        /// </summary>
        private static void SetRowTotals(InvoiceVO invoice)
        {
            foreach (var row in invoice.InvoiceItems)
            {
                // Each step reads a value set on an earlier line, so the order matters: TotalNet
                // needs the new TotalNetExcludingTax and Total needs the new TotalGross. Example:
                // TotalExcludeTax 100, TotalForAveragePrice 90 and TaxAmount 14 give TotalGross
                // 100, TotalNetExcludingTax 90, TotalNet 104 and Total 114.
                row.TotalGross = row.TotalExcludeTax;
                row.TotalNetExcludingTax = row.TotalForAveragePrice;
                row.TotalNet = row.TotalNetExcludingTax + row.TaxAmount;
                row.Total = row.TotalGross + row.TaxAmount;
            }
        }

        [PermissionHandler("frmInvoice", PermissionManager.ActionType.View)]
        public async Task<InvoiceDTO> GetInvoiceBy(InvoiceGet req)
        {
            InvoicePropertiesVO property = null;
            var propertyId = await CommonBE.GetIdOptionalBy<InvoicePropertiesVO>(req.PropertyCode, nameof(Properties.Resources.PropertyCode),
                        $"AND entity.{nameof(InvoicePropertiesVO.InvoiceKind)} = {(int)req.Kind}");
            if (propertyId != null)
            {
                property = await new InvoicePropertiesDAO().GetBy(propertyId.Value);
            }
            // Reading needs the code, the kind and the optional property. Unlike edit and delete,
            // no null check is made on the result before mapping.
            InvoiceVO Invoice = await _be.GetInvoiceByCode(req.Code, req.Kind, property);
            return mapper.Map<InvoiceDTO>(Invoice);
        }

        [PermissionHandler("frmInvoice", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditInvoiceBy(InvoiceEdit req)
        {
            InvoicePropertiesVO property = null;
            InvoiceVO Invoice = null;
            // Editing takes the property from InvoicePropertyCode, not from PropertyCode as the
            // other methods do.
            var propertyId = await CommonBE.GetIdOptionalBy<InvoicePropertiesVO>(req.InvoicePropertyCode, nameof(Properties.Resources.PropertyCode),
                        $"AND entity.{nameof(InvoicePropertiesVO.InvoiceKind)} = {(int)req.Kind}");
            if (propertyId != null)
            {
                property = await new InvoicePropertiesDAO().GetBy(propertyId.Value);
            }

            Invoice = await _be.GetInvoiceByCode(req.Code, req.Kind, property);
            // Editing an invoice that cannot be found fails with ObjectDoesnotExsit before
            // anything is changed.
            if (Invoice == null) { throw new BEException(nameof(Properties.Resources.Code) + " : " + req.Code, BEException.MessageNumber.ObjectDoesnotExsit); }
            // ReadApart runs on the loaded invoice before any field or row is overwritten.
            await ReadApart(Invoice);


            // Code is written back from the request, which is the same code the invoice was found
            // by.
            Invoice.Code = req.Code;
            Invoice.SpecialNumber = req.SpecialNumber;
            Invoice.Note = req.Note;
            Invoice.InvoiceDate = req.InvoiceDate;
            Invoice.Type = req.Type;
            CustomerSupplierVO.Kinds CustomerSupplierKind = (req.Kind == InvoiceVO.Kinds.Purchase || req.Kind == InvoiceVO.Kinds.ReturnPurchase)
             ? CustomerSupplierVO.Kinds.Supplier
             : CustomerSupplierVO.Kinds.Customer;



            Guid? CSKey;

            if (req.Type == InvoiceVO.InvoiceTypes.Credit)
            {
                CSKey = await CommonBE.GetIdOrExceptionBy<CustomerSupplierVO>(req.CustomerSupplierCode, nameof(Properties.Resources.CustomerSupplierCode),
                       $"AND entity.{nameof(CustomerSupplierVO.Kind)} = {(int)CustomerSupplierKind} AND entity.{nameof(CustomerSupplierVO.NodeType)} = {(int)CustomerSupplierVO.NodeTypes.Sub}");
            }
            else
            {
                CSKey = await CommonBE.GetIdOptionalBy<CustomerSupplierVO>(req.CustomerSupplierCode, nameof(Properties.Resources.CustomerSupplierCode),
                        $"AND entity.{nameof(CustomerSupplierVO.Kind)} = {(int)CustomerSupplierKind} AND entity.{nameof(CustomerSupplierVO.NodeType)} = {(int)CustomerSupplierVO.NodeTypes.Sub}");
            }

            // Unlike the add path, a missing customer or supplier clears the one already stored,
            // so an edit can remove it.
            if (CSKey != null)
            {
                Invoice.CustomerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(CSKey.Value);
            }
            else
            {
                Invoice.CustomerSupplier = null;
            }

            Invoice.ClientName = req.CustomerSupplierName;

            // Saved rows whose Id appears in no request row are dropped here, which is how an edit
            // deletes rows. Example: saved rows A, B, C and request rows B, C plus one with an
            // empty Id leave B and C. The loop then updates B and C in place and appends the new
            // row, giving B, C, new.
            Invoice.InvoiceItems = Invoice.InvoiceItems.Where(x =>
            req.InvoiceItemList.Any(y => y.Id == x.Id)).ToList();

            foreach (InvoiceItemEdit invoiceItemEdit in req.InvoiceItemList)
            {
                // The Guid.Empty check keeps a request row with an empty Id from matching a row in
                // the list that also has an empty Id.
                var invoiceItem = Invoice.InvoiceItems.FirstOrDefault(x => x.Id != Guid.Empty && x.Id == invoiceItemEdit.Id);
                // A request row whose Id matches no saved row becomes a new row; its Id stays
                // empty, which the check below uses to append it. A new row appended earlier in this
                // loop keeps its empty Id too and is never matched, so each new row is its own.
                if (invoiceItem == null) { invoiceItem = new InvoiceItemVO(); }
                invoiceItem.ItemPrice = invoiceItemEdit.ItemPrice;
                invoiceItem.Quantity = invoiceItemEdit.Quantity;
                invoiceItem.TaxAmount = invoiceItemEdit.TaxAmount;

                invoiceItem.Tax = await CommonBE.GetEntityByCodeOptional<TaxVO>(invoiceItemEdit.TaxCode, nameof(Properties.Resources.TaxCode));
                if (invoiceItem.Tax != null) { invoiceItem.PercentageTax = invoiceItem.Tax.PercentageTax; }

                if (!String.IsNullOrEmpty(invoiceItemEdit.ItemCode))
                {
                    invoiceItem.Item = await CommonBE.GetEntityByCode<ItemVO>(invoiceItemEdit.ItemCode, nameof(Properties.Resources.Code));
                    if (invoiceItem.Item != null)
                    {
                        invoiceItem.Unit = await new ItemUnitDAO().GetMainUnit(invoiceItem.Item);
                        invoiceItem.Store = await new StoreDAO().GetmainStore();
                    }
                }
                // A matched saved row has a non-empty Id and is written back at the index of that
                // Id. A row created in this loop has an empty Id and is appended.
                if (invoiceItem.Id == Guid.Empty)
                {
                    Invoice.InvoiceItems.Add(invoiceItem);
                }
                else
                {
                    var rowIndex = Invoice.InvoiceItems.ToList().FindIndex(x => x.Id == invoiceItemEdit.Id);
                    Invoice.InvoiceItems[rowIndex] = invoiceItem;
                }
            }

            SetRowTotals(Invoice);
            Data.DAO.RepositoryBase.SessionClear();
            string message = await _be.Persist(Invoice);
            InvoiceDTO invoiceDTO = mapper.Map<InvoiceDTO>(Invoice);

            return new ResponseDTO
            {
                Message = message,
                Model = invoiceDTO
            };
        }

        [PermissionHandler("frmInvoice", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteInvoiceBy(InvoiceGet req)
        {
            InvoicePropertiesVO property = null;
            var propertyId = await CommonBE.GetIdOptionalBy<InvoicePropertiesVO>(req.PropertyCode, nameof(Properties.Resources.PropertyCode),
                        $"AND entity.{nameof(InvoicePropertiesVO.InvoiceKind)} = {(int)req.Kind}");
            if (propertyId != null)
            {
                property = await new InvoicePropertiesDAO().GetBy(propertyId.Value);
            }
            InvoiceVO Invoice = await _be.GetInvoiceByCode(req.Code, req.Kind, property);
            // Deleting a missing invoice fails the same way as editing one.
            if (Invoice == null) { throw new BEException(nameof(Properties.Resources.Code) + " : " + req.Code, BEException.MessageNumber.ObjectDoesnotExsit); }

            await ReadApart(Invoice);
            // RemoveToRecycle gets the loaded, fully read invoice. The response's code and names
            // are read from that same object after the call.
            string message = await _be.RemoveToRecycle(Invoice);
            DeleteBaseWithName response = new DeleteBaseWithName()
            {
                Code = Invoice.Code.ToString(),
                EnglishName = Invoice.EnglishName,
                LocalName = Invoice.LocalName,
                Name = Invoice.Name,
            };
            return new ResponseDTO
            {
                Message = message,
                Model = response
            };
        }

        [PermissionHandler("frmInvoiceIndex", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetInvoiceList(InvoiceSearch req)
        {
            // Both date bounds pass through extension-method checks, and the search gets the
            // checked values, not the raw request dates.
            DateTime fromDate = req.FromDate.ValidatePast(20);
            DateTime toDate = req.ToDate.ValidateFuture(10);
            BranchVO branch = null;
            // An empty branch or shipping-address Id means no filter, and null is passed.
            // Otherwise a stub holding only the Id stands in for the entity, with no database
            // read.
            if (req.BranchId != Guid.Empty)
            {
                branch = new BranchVO() { Id = req.BranchId };
            }
            ContactVO shippingAddress = null;
            if (req.ShippingAddressId != Guid.Empty)
            {
                shippingAddress = new ContactVO() { Id = req.ShippingAddressId };
            }

            Guid? storeId;
            // The store filter matches only internal stores of the leaf type. An unmatched code
            // gives null, which is passed on as it is.
            storeId = await CommonBE.GetIdOptionalBy<StoreVO>(req.StoreCode, nameof(Properties.Resources.StoreCode),
                $" AND entity.{nameof(StoreVO.Kind)} = {(int)StoreVO.Kinds.IntenalStore} AND entity.{nameof(StoreVO.Type)} = {(int)StoreVO.NodeTypes.Leaf}");
            var invoices = await new InvoiceDAO().GetInvoicesBySearch(
                fromDate: fromDate, toDate: toDate
                , dueDate: req.DueDate
                , itemIds: req.ItemIdList, store: storeId, itemGroup: req.ItemGroup, itemClass: req.ItemClass
                , kind: req.Kind, branch: branch, currencyId: req.CurrencyId, costCenterIdList: req.CostCenterIdList
                , clientName: req.ClientName, bookNumber: req.BookNumber,
                document: req.Document, note: req.Note, userIds: req.UserIds, invoicePropertyIdList: req.InvoicePropertyIDList, isPosted: req.IsPosted

                , invoiceType: req.InvoiceType
                , isPointOfSale: req.IsPointOfSale
                , isCashedUp: req.IsCashedUp, isStockEffect: req.IsStockEffect, representativeId: req.RepresentativeId
                , shippingAddress: shippingAddress, useTime: req.UseTime, fromTime: req.FromTime, toTime: req.ToTime
                , invoiceTypes: req.InvoiceTypes, IsRSDPost: req.IsRSDPost, isManufacturingInvoiceList: req.IsManufacturingInvoiceList
                );
            // The request is passed along with the search result to build the paged DTO.
            return mapper.MapPagedResult<InvoiceDTO, InvoiceVO>(invoices, req);
        }

        /// <summary>
        /// Prices and taxes one row for the client without saving anything. The row sits on a
        /// temporary invoice built from the request's kind, the customer or supplier, and the
        /// kind's default property. With IsNewRow true the price comes from GetItemPrice and
        /// overwrites req.ItemPrice; with false the client's price is kept.
        /// </summary>
        public async Task<InvoiceItemDTO> GetRowDetails(UpdateRowDetailsDTO req, bool IsNewRow = true)
        {
            CustomerSupplierVO.Kinds CustomerSupplierKind = (req.Kind == Kinds.Purchase || req.Kind == Kinds.ReturnPurchase)
                ? CustomerSupplierVO.Kinds.Supplier
                : CustomerSupplierVO.Kinds.Customer;
            Guid? customerSupplierKey;

            customerSupplierKey = await CommonBE.GetIdOptionalBy<CustomerSupplierVO>(req.CustomerSupplierCode, nameof(Properties.Resources.CustomerSupplierCode),
                    $"AND entity.{nameof(CustomerSupplierVO.Kind)} = {(int)CustomerSupplierKind} AND entity.{nameof(CustomerSupplierVO.NodeType)} = {(int)CustomerSupplierVO.NodeTypes.Sub}");

            CustomerSupplierVO customerSupplier = null;
            if (customerSupplierKey != null)
            {
                customerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(customerSupplierKey.Value);
            }

            // The item code is required here; its lookup yields a plain Guid, not a nullable one
            // like the customer lookup above.
            Guid Key = await CommonBE.GetIdOrExceptionBy<ItemVO>(req.ItemCode, nameof(Properties.Resources.ItemCode));

            ItemVO Item = await new ItemBE().GetItemById(Key);
            ItemAttributeVO Unit = await new ItemUnitDAO().GetMainUnit(Item);

            InvoicePropertiesVO Property = await new InvoicePropertiesDAO().GetInvoicePropertyDefault(req.Kind, false);

            InvoiceItemVO invoiceItem = new InvoiceItemVO { Item = Item, Unit = Unit, Quantity = req.Quantity };
            IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO> { invoiceItem };
            InvoiceVO Invoice = new InvoiceVO { CustomerSupplier = customerSupplier, InvoiceItems = invoiceItemList, InvoiceProperty = Property, Kind = req.Kind };

            // The back-link is set before pricing and tax run, so the row already refers to its
            // invoice when they do.
            invoiceItem.Invoice = Invoice;

            if (IsNewRow) req.ItemPrice = await _be.GetItemPrice(Invoice, Item, Unit, false);

            invoiceItem.ItemPrice = req.ItemPrice;

            // Sale and return sale use sale tax; every other kind uses purchase tax. So a kind
            // that is neither purchase nor sale gets a customer above but purchase tax here.
            TaxVO.TaxKinds taxType = (req.Kind == InvoiceVO.Kinds.Sale || req.Kind == InvoiceVO.Kinds.ReturnSale) ? TaxVO.TaxKinds.SaleTax : TaxVO.TaxKinds.PurchaseTax;

            // The default tax of that type is fetched even for items that are not taxable; the
            // flag passed next decides whether it is applied.
            TaxVO Tax = await new TaxDAO().GetDefaultTax(taxType);
            // Taxable items get the tax; the result replaces the row built above.
            invoiceItem = _be.InsertTaxForItem(invoiceItemList, Item, 0
                , Tax, Item.TaxKind == ItemVO.TaxKinds.Taxable);

            return mapper.Map<InvoiceItemDTO>(invoiceItem);
        }

    }
}
