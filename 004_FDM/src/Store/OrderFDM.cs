/*
 * Thin asynchronous facade over the store, order, invoice, cost-centre, floor-plan and OCR layers.
 * Every method builds a fresh business (BE) or data-access (DAO) object, awaits one call on it and
 * returns that result unchanged, so the class keeps no state and its methods can be called in any
 * order. The nested Search class carries the filter criteria, and each query method reads only the
 * subset of its properties that it forwards. Persisting, deleting, status changes and
 * first/previous/next/last navigation follow the same one-call pattern.
 */
using Data.Services.AI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Business.Accounts;
using Business.AI.OCR.OCRInventory;
using Business.Store;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using Data.Search.Store;
using System.Collections;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.Search;
using Data.VO.Store.Reports;


namespace FDM.Store
{
    #region Class

    public class OrderFDM : FDMBase
    {
        #region Search Variables

        /// <summary>
        /// Filter criteria for the query methods below; a property that a given query does not
        /// forward has no effect on that query's result.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            #region Variables

            /// <summary>
            /// Forwarded together with FromTime and ToTime to GetOrderListBy, GetOrderItemStatusBy
            /// and GetInvocieItemVoidListBy, alongside From and To.
            /// </summary>
            public bool UseTime { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            /// <summary>
            /// StatusList, ItemIds, UserIds, PropertyIdList, ItemPrices and GroupIds start as empty
            /// lists, so a new Search forwards empty collections rather than null.
            /// </summary>
            public IList<OrderVO.Statuses> StatusList { get; set; } = new List<OrderVO.Statuses>();
            public bool DueDate { get; set; } = false;
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public IList<Guid> ItemIds { get; set; } = new List<Guid>();
            public IList<Guid> UserIds { get; set; } = new List<Guid>();
            public IList<Guid> PropertyIdList { get; set; } = new List<Guid>();
            public UserVO User { get; set; }
            public string SpecialNumber { get; set; }
            public string BookNumber { get; set; }
            public string Document { get; set; }
            public OrderVO.Kinds? Kind { get; set; }
            public OrderVO.OrderTypes? OrderType { get; set; }
            public OrderVO.Statuses? Status { get; set; }
            public OrderItemVO.ReportModes ReportMode { get; set; }
            public OrderPropertiesVO OrderProperty { get; set; }
            public Guid RepresentativeId { get; set; }
            public AccountVO Account { get; set; }
            public Guid? Currency { get; set; }
            public List<string> ItemPrices { get; set; } = new List<string>();
            public ItemVO Item { get; set; }
            public Guid? Store { get; set; }
            public Guid? ItemGroup { get; set; }
            public Guid RequestId { get; set; }
            public Guid OrderId { get; set; }
            public Guid ItemTransferId { get; set; }
            public Guid? ItemClass { get; set; }
            /// <summary>
            /// OrderKinds, InvoiceKindList, OrderTypes and InvoiceTypeList have no initializer and
            /// stay null until set; they are passed as-is to GetOrderItemStatusBy and
            /// GetInvocieItemVoidListBy.
            /// </summary>
            public List<OrderVO.Kinds> OrderKinds { get; set; }
            public List<InvoiceVO.Kinds> InvoiceKindList { get; set; }
            public List<OrderVO.OrderTypes> OrderTypes { get; set; }
            public List<InvoiceVO.InvoiceTypes> InvoiceTypeList { get; set; }
            public List<Guid> GroupIds { get; set; } = new List<Guid>();
            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO CustomerSupplier { get; set; }
            public ClassificationVO Classification { get; set; }
            /// <summary>
            /// Defaults to All; only GetOrderWorksheetBy reads it.
            /// </summary>
            public OrderWorksheetVO.ItemSupplierVisibility ItemSupplierVisibility { get; set; } =
                OrderWorksheetVO.ItemSupplierVisibility.All;
            public string ClientName { get; set; }
            public string BankName { get; set; }
            public string Note { get; set; }
            /// <summary>
            /// Read only by GetRequestTracking; the GetOrdersBy overload that takes a Search gets
            /// its request type from a separate argument instead.
            /// </summary>
            public OrderPropertiesVO.RequestTypes RequestType { get; set; }

            #endregion

        }

        #endregion

        #region Store

        /// <summary>
        /// With the defaults it asks StoreDAO for stores of kind Store with isSubOnly false.
        /// </summary>
        public async Task<IList<StoreVO>> getStoreGroupBy(StoreVO.Kinds kind = StoreVO.Kinds.Store, bool isSubOnly = false)
        {
            return await new StoreDAO().GetForSearchCriteria(kind, isSubOnly);
        }

        /// <summary>
        /// Passes an empty text, false, ItemVO.Filters.None and nulls for the remaining criteria,
        /// so the group id is the only criterion this method supplies.
        /// </summary>
        public async Task<IList<ItemVO>> GetitemsByGroup(Guid groupId)
        {
            return await new ItemBE().GetBy(groupId, "", false, ItemVO.Filters.None, null, null, null, null, null);
        }

        #endregion

        #region Request

        /// <summary>
        /// Guid fields the caller left unset (RequestId, OrderId, ItemTransferId) are forwarded as
        /// Guid.Empty because they are non-nullable.
        /// </summary>
        public async Task<IList<Data.VO.Store.StockTransfer.RequestTrackingVO>> GetRequestTracking(Search search)
        {
            return await new OrderBE().GetRequestTracking(search.RequestType,
                search.From, search.To, search.Branch,
                search.Code, search.ItemIds, search.RequestId,
                search.OrderId, search.ItemTransferId
            );
        }

        #endregion

        #region OrderProperties

        public async Task<string> Delete(OrderPropertiesVO orderProp)
        {
            return await new OrderPropertiesBE().Delete(orderProp);
        }

        public async Task<OrderPropertiesVO> GetNew()
        {
            return await new OrderPropertiesBE().GetNew();
        }

        /// <summary>
        /// Reads through OrderPropertiesDAO directly, without going through OrderPropertiesBE.
        /// </summary>
        public async Task<OrderPropertiesVO> GetBy(Guid id)
        {
            return await new OrderPropertiesDAO().GetById(id);
        }

     

        /// <summary>
        /// Looks up order properties by code through OrderPropertiesBE.
        /// </summary>
        public async Task<IList<OrderPropertiesVO>> GetProbertyBy(string code)
        {
             OrderPropertiesDAO orderPropertyDAO=new OrderPropertiesDAO();
            return await new OrderPropertiesBE().GetOrderPropertyListBy(code);
        }

        /// <summary>
        /// Persist is overloaded by argument type; the overloads route to OrderPropertiesBE,
        /// CustomerSupplierBE or OrderBE.
        /// </summary>
        public async Task<string> Persist(OrderPropertiesVO property)
        {
            return await new OrderPropertiesBE().Persist(property);
        }


        /// <summary>
        /// Passes false for both of CustomerSupplierBE.Persist's extra flags.
        /// </summary>
        public async Task<string> Persist(CustomerSupplierVO customerSupplier)
        {
            return await new CustomerSupplierBE().Persist(customerSupplier, false, false);
        }

        #endregion

        #region FloorPlan

        public async Task<FloorPlanVO> GetFloorPlanBy(Guid floorId)
        {
            FloorPlanDAO dao = new FloorPlanDAO();
            return await dao.getBy(floorId);
        }
        #endregion

        #region Order

        public async Task<OrderVO> GetOrderById(Guid orderId)
        {
            OrderDAO dao = new OrderDAO();
            return await dao.GetOrderById(orderId);
        }

        /// <summary>
        /// Every order created here is of type OrderTypes.Input for the given property; callers
        /// cannot request another type through this method.
        /// </summary>
        public async Task<OrderVO> GetNewOrder(OrderPropertiesVO orderProperty)
        {
            return await new OrderBE().GetNewOrder(orderProperty, OrderVO.OrderTypes.Input);
        }

        /// <summary>
        /// Passes false as OrderBE.Persist's second argument.
        /// </summary>
        public async Task<string> Persist(OrderVO order)
        {
            return await new OrderBE().Persist(order, false);
        }

        /// <summary>
        /// Next and previous start from a given order, while first and last start from an order
        /// property; all four go straight to OrderDAO.
        /// </summary>
        public async Task<OrderVO> GetNextOrder(OrderVO order)
        {
            OrderDAO be = new OrderDAO();
            return await be.GetNextOrder(order);
        }

        /// <summary>
        /// The table, target order and excelRecordMessages are handed unchanged to
        /// OrderBE.ImportFullOrder.
        /// </summary>
        public async Task<string> ImportFullOrder(DataTable dataTable, OrderVO order,
            ExcelRecordMessages excelRecordMessages)
        {
            return await new OrderBE().ImportFullOrder(dataTable, order, excelRecordMessages);
        }

        public async Task<OrderVO> GetOrderBy(string code, OrderPropertiesVO orderProperty)
        {
            OrderDAO dao = new OrderDAO();
            return await dao.GetOrderBy(code, orderProperty);
        }


        public async Task<OrderVO> GetFirstOrder(OrderPropertiesVO property)
        {
            OrderDAO be = new OrderDAO();
            return await be.GetFirstOrder(property);
        }

        public async Task<OrderVO> GetPreviousOrder(OrderVO order)
        {
            OrderDAO be = new OrderDAO();
            return await be.GetPreviousOrder(order);
        }
        public async Task<OrderVO> GetLastOrder(OrderPropertiesVO property)
        {
            OrderDAO be = new OrderDAO();
            return await be.GetLastOrder(property);
        }

        /// <summary>
        /// Code-only lookup; the overload further down filters by order type, kind and a Search.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrdersBy(string code)
        {
           
            return await new OrderDAO().GetOrdersBy(code);

        }

        /// <summary>
        /// Forwards twenty-three Search properties by position. Store, ItemGroup and ItemClass are
        /// all Guid?, so if two of them are swapped the code still compiles. Any added filter must
        /// go in the same position on both sides.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrderListBy(Search search)
        {
            new OrderDAO();
            return await new OrderBE().GetOrderListBy(search.From, search.To, search.DueDate,  search.ItemIds, search.Store,
               search.ItemGroup, search.ItemClass, search.Kind, search.Branch,search.Currency,search.CostCenter, search.ClientName,
               search.BookNumber, search.Document, search.Note, search.UserIds, search.OrderProperty, search.OrderType,
               search.StatusList, search.UseTime, search.FromTime, search.ToTime, search.CustomerSupplier
            );
        }

        /// <summary>
        /// A null costCenterIdList, the default, is passed through as null.
        /// </summary>
        public async Task<IList<CostCenterVO>> GetCostCenterForOrderHeader(CostCenterVO.ObjectKinds objectKind, IList<Guid> costCenterIdList = null)
        {
            return await new CostCenterBE().GetCostCenterForOrderHeader(objectKind, costCenterIdList);
        }
        /// <summary>
        /// Reads Code, From, To, CustomerSupplier, RepresentativeId, CostCenter and Branch from the
        /// search; requestType defaults to the enum's default value.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrdersBy(OrderVO.OrderTypes orderType, OrderVO.Kinds kind, Search search, OrderPropertiesVO.RequestTypes requestType = default)
        {
            return await new OrderDAO().GetOrdersBy(orderType, kind, 
                search.Code,
                search.From, search.To, search.CustomerSupplier,
                search.RepresentativeId, search.CostCenter, search.Branch, requestType
               );
        }

        /// <summary>
        /// An Input order type loads SaleTax entries and every other type loads PurchaseTax
        /// entries, both with an empty name argument.
        /// </summary>
        public async Task<IList<TaxVO>> GetTaxBy(OrderVO.OrderTypes orderType)
        {
            TaxDAO be = new TaxDAO();
            if (orderType == OrderVO.OrderTypes.Input)
                return await be.GetTaxsBy("", TaxVO.TaxKinds.SaleTax);
            return await be.GetTaxsBy("", TaxVO.TaxKinds.PurchaseTax);
        }

        /// <summary>
        /// Passes fifteen positional arguments, including the nullable OrderKinds and OrderTypes
        /// lists; their order must match OrderBE.GetOrderItemStatusBy.
        /// </summary>
        public async Task<IList<OrderItemVO>> GetOrderItemStatusBy(Search search)
        {
            return await new OrderBE().GetOrderItemStatusBy(
                search.From, 
                search.To, 
                search.ItemIds,
                search.Store, 
                search.ItemGroup, 
                search.ItemClass,
                search.Branch, 
                search.ReportMode, 
                search.PropertyIdList, 
                search.OrderKinds, 
                search.OrderTypes, 
                search.GroupIds , 
                search.UseTime, 
                search.FromTime, 
                search.ToTime
            );
        }

        /// <summary>
        /// Only ItemIds is read from the search.
        /// </summary>
        public async Task<IList<OrderItemVO>> GetOrderItems(Search search)
        {
            return await new OrderDAO().GetOrderItems(
                search.ItemIds
            );
        }

        public async Task<IList<OrderVO>> GetOrdersForSelectById(IList<Guid> orderIds, IList<Guid> orderItemIds)
        {
            return await new OrderDAO().GetOrdersForSelectById(orderIds, orderItemIds);
        }

        /// <summary>
        /// Includes ItemSupplierVisibility, which is All unless the caller changed it.
        /// </summary>
        public async Task<IList<OrderWorksheetVO>> GetOrderWorksheetBy(Search search)
        {
            return await new OrderBE().GetOrderWorksheetBy(search.From, search.To, search.Branch, search.CustomerSupplier,
                search.ItemIds, search.ItemGroup, search.Classification, search.Store, search.ItemSupplierVisibility
            );
        }

        /// <summary>
        /// Returns an untyped ArrayList, so callers must cast its elements to whatever OrderBE puts
        /// in it.
        /// </summary>
        public async Task<ArrayList> GetOrderDashboardBy(DateTime fromdate, DateTime todate)
        {
            return await new OrderBE().GetOrderDashboardBy(fromdate, todate);
        }
        /// <summary>
        /// Passes the already loaded list together with From, To and StatusList to OrderBE.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrderListDisplay(IList<OrderVO> orderList, Search search)
        {

            return await new OrderBE().GetOrderListDisplay(orderList, search.From, search.To, search.StatusList);
        }
        /// <summary>
        /// Synchronous, unlike the other members; returns OrderBE's string for the chosen folder
        /// and order.
        /// </summary>
        public string ExportOrderItemsToExcel(string selectedFolderPath, OrderVO order)
        {
            OrderBE orderBe= new OrderBE();
            return orderBe.ExportOrderItemsToExcel(selectedFolderPath, order);
        }

        #endregion

        #region Invoice

        /// <summary>
        /// Reads both invoice filter lists, which are null unless set, plus the time-of-day fields.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvocieItemVoidListBy(Search search)
        {
            return await new InvoiceBE().GetInvocieItemVoidListBy(search.From, search.To, search.ItemIds,
                search.Store, search.ItemGroup, search.ItemClass, search.Branch,
                search.PropertyIdList, search.InvoiceKindList, search.InvoiceTypeList, search.GroupIds
               , search.UseTime, search.FromTime, search.ToTime
            );
        }

        public async Task<IList<InvoicePropertiesVO>> GetInvoicePropertiesBy()
        {
            return await new InvoicePropertiesBE().GetInvoicePropertiesBy("");
        }

        public async  Task<InvoiceVO> GetInvoiceBy(Guid invoiceId)
        {
            return await new InvoiceDAO().GetBy(invoiceId);
        }

        #endregion

        #region

        /// <summary>
        /// Cancellation records: new, load by id, persist, lookup by order and delete all route to
        /// OrderBE.
        /// </summary>
        public async Task<OrderCanceledVO> GetNewOrderCanceled(OrderVO order)
        {
            return await new OrderBE().GetNewOrderCanceled(order);

        }
        public async Task<OrderCanceledVO> GetOrderCanceledBy(Guid id)
        {
            return await new OrderBE().GetOrderCanceledBy(id);
        }


        public async Task<string> Persist(OrderCanceledVO orderCanceled)
        {
            return await new OrderBE().Persist(orderCanceled);

        }

        /// <summary>
        /// Returns only the id of the cancellation record linked to the order, not the record
        /// itself.
        /// </summary>
        public async Task<Guid> GetOrderCanceledByOrder(OrderVO order)
        {
            return await new OrderBE().GetOrderCanceledByOrder(order);

        }
        /// <summary>
        /// Status, Kind and OrderType are nullable and are forwarded as null unless set; OrderId is
        /// forwarded as Guid.Empty when unset.
        /// </summary>
        public async Task<IList<OrderCanceledVO>> GetOrderCanceledListBy(Search search)
        {
            return await new OrderBE().GetOrderCanceledListBy(search.From, search.To,
                search.OrderId, search.Status, search.Kind, search.OrderType);

        }

        public async Task<string> Delete(OrderCanceledVO orderCanceled)
        {
            return await new OrderBE().Delete(orderCanceled);
        }
        #endregion

        public async Task<string> UpdateInvoiceStatus(InvoiceVO invoice)
        {
            return await new InvoiceBE().UpdateInvoiceStatus(invoice);
        }

        public async Task<string> UpdateOrderStatus(OrderVO order)
        {
            return await new OrderBE().UpdateOrderStatus(order);
        }

        public async Task<CostCenterVO> GetCostCenterBy(Guid costCenterId)
        {
            return await new CostCenterDAO().GetById(costCenterId);
        }

        /// <summary>
        /// Requests the default property for type Input and kind Normal, passing true and false as
        /// the two flags.
        /// </summary>
        public async Task<OrderPropertiesVO> GetDefualtOrderPurchesProberty()
        {
            return await new OrderPropertiesDAO()
                .GetDefualtProbertyBy(OrderVO.OrderTypes.Input, true, false, OrderVO.Kinds.Normal);
        }
        public async Task<IList<StoreVO>> GetStoreListBy(OrderPropertiesVO orderProperty)
        {
            return await new OrderBE().GetStoreListBy(orderProperty);
        }
        public async Task<CostCenterVO> GetCostCenterByFloorPlan(Guid floorPlanId)
        {
            return await new FloorPlanDAO().GetCostCenterByFloorPlan(floorPlanId);
        }

        public async Task<ArrayList> GetOrderObjectLoadList(OrderPropertiesVO orderProperty)
        {
            return await new OrderBE().GetOrderObjectLoadList(orderProperty);
        }

        /// <summary>
        /// Returns AccountBE's tuple unchanged, so the caller receives both the account and the
        /// message.
        /// </summary>
        public async Task<(AccountVO Account, string Message)> GetAccountBy(AppBaseEntity appBaseEntity)
        {
            return await new AccountBE().GetAccountBy(appBaseEntity);
        }

        /// <summary>
        /// OrderBE.GetOrderPropertyCostCenterBy is called without await; its return value becomes
        /// the task's result directly.
        /// </summary>
        public async Task<IList<OrderPropertyCostCenterVO>> GetOrderPropertyCostCenterBy(
            IList<OrderPropertyCostCenterVO> orderPropertyCostCenterList, IList<CostCenterVO> costCenterList)
        {
            return new OrderBE().GetOrderPropertyCostCenterBy(orderPropertyCostCenterList, costCenterList);
        }

        public async Task<IList<InvoiceDisplayVO>> GetInvoiceListDisplay(InvoiceDisplaySH search)
        {
            return await new InvoiceBE().GetInvoiceListDisplay(search);
        }

        /// <summary>
        /// Two overloads: one works from an order and a file path, the other from a prepared
        /// OCRService.
        /// </summary>
        public async Task OcrOrder(OrderVO order, string filePath)
        {
             await new OCRInventoryBE().OCROrder(order, filePath);
        }
        public async Task OcrOrder(OCRService ocrService)
        {
            await new OCRInventoryBE().OCROrder( ocrService);
        }
        /// <summary>
        /// Passes false and OrderVO.Kinds.Normal along with the requested order type.
        /// </summary>
        public async Task<Guid> GetOrderPropertyDefaultId(OrderVO.OrderTypes orderType)
        {
            return await new OrderPropertiesDAO().GetOrderPropertyDefaultId(orderType, false, OrderVO.Kinds.Normal);
        }
        

      public async  Task<OrderVO> GetOrderByFloorPlanId(Guid floorPlanId, OrderPropertiesVO orderProperty)
        {
            return await new OrderBE().GetOrderByFloorPlanId(floorPlanId, orderProperty);
        }

        /// <summary>
        /// Passes the order and the target floor plan to OrderBE.Merge and returns its string.
        /// </summary>
        public async Task<string> Merge(OrderVO order, FloorPlanVO tagetfloorPlan)
        {
            return await new OrderBE().Merge(order, tagetfloorPlan);
        }
        public async Task UpdateFloorPlanStatus(FloorPlanVO floorPlan, FloorPlanVO.Statuses status)
        {
            await new FloorPlanBE().UpdateFloorPlanStatus(floorPlan, status);
        }

        /// <summary>
        /// printLastOrder defaults to false and is forwarded unchanged.
        /// </summary>
        public async Task<IList<OrderItemVO>> PrepareOrderForReport(OrderVO order, bool printLastOrder = false)
        {
            return await new OrderBE().PrepareOrderForReport(order, printLastOrder);
        }
    }
    #endregion
}
