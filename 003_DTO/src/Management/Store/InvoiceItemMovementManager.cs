/*
 * Answers two store inventory queries: a paged general inventory filtered by date range, item
 * codes and a store, and a full item movement list for one item and store restricted to delivery
 * movements. Both methods pass the request dates through ValidatePast and ValidateFuture, turn
 * codes into ids through CommonBE, query the data layer, and convert the result with the inherited
 * mapper.
 */
using System;
using DTO.Models;
using DTO.Models.Store;
using Data.CommonMethods;
using System.Collections.Generic;
using Business.Commons;
using System.Threading.Tasks;
using Data.VO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace DTO.Management.Store
{
    public class InvoiceItemMovementManager : ManagerBase
    {
        /// <summary>
        /// Business object kept for the lifetime of this manager; only GetInvoiceItemMovement uses
        /// it.
        /// </summary>
        private Business.Store.InvoiceItemMovementBE _be = new Business.Store.InvoiceItemMovementBE();

        public async Task<PagedResultDTO> GetGeneralInventory(DTO.Models.Store.InvoiceGeneralInventorySearch req)
        {
            DateTime fromDate = req.FromDate.ValidatePast();
            DateTime toDate = req.ToDate.ValidateFuture();

            // The list of item codes is turned into ids; the second argument is the request field
            // name that goes with those codes.
            IList<Guid> itemIdList = await CommonBE.GetIdListOptionalBy<ItemVO>(req.ItemCodeList, "ItemCodeList");
            // Always empty here, so no group ids ever reach the query.
            IList<Guid> groupIdList = new List<Guid>();

            // The store is looked up by Code and limited to stores of the Default kind; the result
            // is nullable and is passed on as is.
            Guid? storeId = await CommonBE.GetIdOptionalBy<StoreVO>(
                req.StoreCode,
                "StoreCode",
                $"AND entity.Kind = {(int)StoreVO.Kinds.Default}",
                "",
                "Code"
            );

            // Price columns the DAO is asked to include on each inventory row.
            IList<string> includes = new List<string>
            {
                "CostPrice",
                "AveragePrice",
                "LastEntryPrice"
            };

            // The three middle nulls and the last null are left unset; BalanceBefore and
            // BalanceAfter come straight from the request.
            var list = await new Data.DAO.Store.InvoiceItemMovementDAO().GetGeneralInventory(
                fromDate,
                toDate,
                itemIdList,
                storeId,
                null,
                null,
                null,
                includes,
                groupIdList,
                req.BalanceBefore,
                req.BalanceAfter,
                null
            );
            // The request is passed along with the list to build the paged result.
            return mapper.MapPagedResult<DTO.Models.Store.InvoiceItemMovementDTO, InvoiceItemMovementVO>(list, req);
        }

        public async Task<IList<DTO.Models.Store.InvoiceItemMovementDTO>> GetInvoiceItemMovement(DTO.Models.Store.InvoiceItemMovementSearch req)
        {
            DateTime fromDate = req.FromDate.ValidatePast();
            DateTime toDate = req.ToDate.ValidateFuture();

            ItemVO? item = null;

            Guid? itemId = await CommonBE.GetIdOptionalBy<ItemVO>(
                req.ItemCode,
                "ItemCode",
                "",
                "",
                "Code"
            );

            // Only the Id is set on the item; if no code resolves, item stays null.
            if (itemId != null)
                item = new ItemVO { Id = itemId.Value };


            Guid? storeId = await CommonBE.GetIdOptionalBy<StoreVO>(
                req.StoreCode,
                "StoreCode",
                $"AND entity.Kind = {(int)StoreVO.Kinds.Default}",
                "",
                "Code"
            );


            // These three empty lists are passed for the items, invoices and invoice items
            // arguments.
            IList<Guid> itemIdList = new List<Guid>();
            IList<Guid> invoiceIdList = new List<Guid>();
            IList<Guid> invoiceItemIdList = new List<Guid>();

            // Only the dates, item, store and the ByDelivery filter carry values; zeros, empty
            // strings and nulls fill the other arguments.
            var list = await _be.GetItemMovementBy(
                fromDate,
                toDate,
                null, // kind
                null, // invoiceType
                0, // invoiceNo
                0, // invoiceItemNo
                item, // item
                "", // invoiceDescription
                "", // itemDescription
                null, // itemAttribute1
                null, // itemAttribute2
                storeId, // store
                itemIdList, // items
                null, // invoice properties
                "", // billingCode
                invoiceIdList, // invoices
                null, // branch
                invoiceItemIdList, // invoiceItems
                null, // customerSupplier
                null, // costCenter
                 InvoiceVO.MovementFilters.ByDelivery
            );

            return mapper.MapList<DTO.Models.Store.InvoiceItemMovementDTO>(list, false);
        }
    }
}
