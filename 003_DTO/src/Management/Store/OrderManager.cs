using AutoMapper;
using Business;
using Business.Accounts;
using Business.Commons;
using Business.Store;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.Store;
using System.Linq;
using static Data.VO.Store.ItemVO;
using static Data.VO.Store.OrderVO;
using static Data.VO.Store.StoreVO;
namespace DTO.Management.Store
{
    /// <summary>
    /// 👤 مدیریت کلاس عمود
    /// 
    /// این کلاس، مرجع رسمی مربوط به فایل عمود است و 
    /// وظیفهٔ پاسخ‌گویی به درخواست‌های مربوط به عملیات 
    /// ثبت، ویرایش، حذف و گزارش‌گیری را بر عهده دارد. 
    /// 
    /// هدف از این کلاس، جداسازی منطق مربوط به عمود 
    /// از سایر بخش‌های سیستم و مدیریت متمرکز آن است.
    /// </summary>
    public class OrderManager : ManagerBase
    {
        /// <summary>
        /// One business object is shared by all calls made through this manager instance.
        /// </summary>
        OrderBE _be = new OrderBE();
        /// <summary>
        /// ایجاد یک فایل عمود جدید
        /// 
        /// این متد بر اساس اطلاعاتی که کاربر وارد کرده است، 
        /// یک رکورد جدید از فایل عمود ساخته و برمی‌گرداند. 
        /// 
        /// نکتهٔ مهم در این عملیات، کنترل مجوز کاربر برای افزودن عمود 
        /// قبل از اجرای عملیات است.
        /// </summary>
        /// <param name="req">
        /// اطلاعات مورد نیاز برای ساخت عمود جدید شامل کُد ویژگی و نوع عمود.
        /// </param>
        /// <returns>
        /// در صورت موفقیت، نمای کاربری از عمود جدید برگردانده می‌شود.
        /// </returns>
        [PermissionHandler("frmOrder", PermissionManager.ActionType.Add)]
        public async Task<OrderDTO> GetNewOrder(OrderNew req)
        {
            OrderPropertiesVO property = null;
            // The property code is optional and must belong to the same order type. When it does
            // not resolve, a null property is passed on and the business layer decides the
            // defaults.
            var id = await CommonBE.GetIdOptionalBy<OrderPropertiesVO>(req.PropertyCode, "PropertyCode", $"AND entity.OrderType = {(int)req.OrderType}");
            if (id != null)
            {
                property = await new OrderPropertiesDAO().GetById(id.Value);
            }

            OrderVO newOrder = await _be.GetNewOrder(property, req.OrderType);
       
            return mapper.Map<OrderDTO>(newOrder);
        }

        /// <summary>
        /// ثبت فایل عمود جدید در سیستم
        /// 
        /// این متد پس از بررسی مجوز کاربر، اطلاعات فایل عمود را 
        /// ذخیره می‌کند و در صورت وجود ردیف‌های مرتبط، آن‌ها را نیز 
        /// به‌درستی ایجاد و تنظیم می‌کند.
        /// </summary>
        /// <param name="req">
        /// اطلاعات فایل عمود به همراه ردیف‌های مربوط به آن
        /// که از سمت کاربر وارد شده است.
        /// </param>
        [PermissionHandler("frmOrder", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewOrder(OrderAdd req)
        {
            OrderPropertiesVO property = null;
            var id = await CommonBE.GetIdOptionalBy<OrderPropertiesVO>(req.PropertyCode, "PropertyCode", $"AND entity.OrderType = {(int)req.OrderType}");
            if (id != null)
            {
                property = await new OrderPropertiesDAO().GetById(id.Value);
            }
            OrderVO entity = await _be.GetNewOrder(property, req.OrderType);
     
            entity.Code = req.Code;
            entity.SpecialNumber = req.SpecialNumber;
            entity.Note = req.Note;
            entity.OrderDate = req.OrderDate;


            // Customer orders look up the Customer kind and every other order type looks up
            // Supplier. Only individual nodes qualify, so a group code resolves to nothing.
            var customerSupplierKind = req.OrderType==OrderTypes.Sale ? Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer : Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier;
            var customerSupplierId = await CommonBE.GetIdOptionalBy<Data.VO.Accounts.CustomerSupplierVO>(req.CustomerSupplierCode, "CustomerSupplierCode", $"AND entity.Kind = {(int)customerSupplierKind} AND entity.NodeType = {(int)Data.VO.Accounts.CustomerSupplierVO.NodeTypes.Sub}");
            if (customerSupplierId !=null)
            {
                entity.CustomerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(customerSupplierId.Value);
            }

            entity.ClientName = req.CustomerSupplierName;
            foreach (var row in req.OrderItems)
            {
                var orderItem = new Data.VO.Store.OrderItemVO();
                orderItem.Item = await CommonBE.GetEntityOrThrowByCode<Data.VO.Store.ItemVO>(row.ItemCode, nameof(row.ItemCode));
                UpdateOrderRowDetailsDTO data1 = new UpdateOrderRowDetailsDTO()
                {
                    ItemCode = row.ItemCode,
                    CustomerSupplierCode = req.CustomerSupplierCode,
                    Quantity = row.Quantity,
                    Type = req.OrderType
                };
                // The row built here carries its item, main unit, price and tax from the lookup.
                // The cost, price and quantity set after this come from the request and overwrite
                // the computed price.
                orderItem = await GetRowDetailsVO(data1);
                if (orderItem.Item != null)
                {
                    // The main unit and main store are set only when an item was resolved. The
                    // store is always the main store and is never taken from the request.
                    orderItem.Unit = await new ItemUnitDAO().GetMainUnit(orderItem.Item);
                    orderItem.Store = await new StoreDAO().GetmainStore();
                }

                orderItem.ItemCost = row.ItemCost;
                orderItem.ItemPrice = row.ItemPrice;
                orderItem.Quantity = row.Quantity;

                entity.OrderItems.Add(orderItem);
                orderItem = null;
            }
            
     
            // The code returned by Persist is sent back as the message, next to the mapped order.
            Data.DAO.RepositoryBase.SessionClear();
            var orderCode = await _be.Persist(entity);
      
            return new ResponseDTO() { Message=orderCode, Model = mapper.Map<OrderDTO>(entity) };
        
        }


        /// <summary>
        /// دریافت اطلاعات یک فایل عمود بر اساس شماره کُد
        /// 
        /// این متد، با توجه به مجوز کاربر، اطلاعات مربوط به یک فایل عمود
        /// را بازیابی می‌کند و در انتها یک نمای امن از داده‌ها را 
        /// در اختیار مرورگر قرار می‌دهد.
        /// </summary>
        /// <param name="req">
        /// اطلاعات شناسایی فایل عمود موردنظر، شامل شماره کُد آن.
        /// </param>
        /// <returns>
        /// اطلاعات فایل عمود متناسب با شماره داده‌شده.
        /// </returns>
        /// <exception cref="Exceptions.NotFound">
        /// در صورت یافت نشدن فایل عمود با شمارهٔ داده‌شده، عملیات متوقف می‌شود.
        /// </exception>
        [PermissionHandler("frmOrder", PermissionManager.ActionType.View)]
        public async Task<OrderDTO> GetOrderBy(OrderGet req)
        {
            OrderPropertiesVO property = null;
            var id = await CommonBE.GetIdOptionalBy<OrderPropertiesVO>(req.PropertyCode, "PropertyCode", $"AND entity.OrderType = {(int)req.OrderType}");
            if (id != null)
            {
                property = await new OrderPropertiesDAO().GetById(id.Value);
            }
            var entity = await _be.GetOrderBy(req.Code, req.OrderType, property);
         
            return mapper.Map<OrderDTO>(entity);
        }
        /// <summary>
        /// ویرایش اطلاعات یک فایل عمود موجود
        /// 
        /// این متد علاوه بر بررسی مجوز کاربر، 
        /// فایل عمود موردنظر را بازیابی و تغییرات ارسال‌شده را اعمال می‌کند.
        /// 
        /// در صورت وجود ردیف‌های جدید یا ردیف‌هایی که نیاز به اصلاح دارند
        /// ویرایش دقیق آن‌ها نیز به‌صورت همزمان انجام می‌شود.
        /// </summary>
        /// <param name="req">
        /// اطلاعات ارسال‌شده برای ویرایش فایل عمود 
        /// شامل مقادیر جدید فایل و ردیف‌های مرتبط.
        /// </param>
        /// <returns>
        /// اطلاعات به‌روزشدهٔ فایل عمود پس از ویرایش.
        /// </returns>
        /// <exception cref="Exceptions.NotFound">
        /// در صورت یافت نشدن فایل عمود اصلی عملیات ویرایش انجام نمی‌شود.
        /// </exception>
        [PermissionHandler("frmOrder", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditOrderBy(OrderEdit req)
        {
            OrderPropertiesVO property = null;
            var id = await CommonBE.GetIdOptionalBy<OrderPropertiesVO>(req.PropertyCode, "PropertyCode", $"AND entity.OrderType = {(int)req.OrderType}");
            if (id != null)
            {
                property = await new OrderPropertiesDAO().GetById(id.Value);
            }
            OrderVO entity = await _be.GetOrderBy(req.Code,req.OrderType, property);
            await ReadApart(entity);
       
            entity.Code = req.Code;
            entity.SpecialNumber = req.SpecialNumber;
            entity.Note = req.Note;
            entity.OrderDate = req.OrderDate;
            // Existing rows whose Id is missing from the request are dropped here, so leaving a
            // row out of an edit deletes it from the order. This filter runs before the loop, so
            // only rows still listed can be matched below.
            entity.OrderItems = entity.OrderItems.Where(x => req.OrderItems.Any(y => y.Id == x.Id)).ToList();

            var customerSupplierKind = req.OrderType == OrderTypes.Sale ? Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer : Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier;
            var customerSupplierId = await CommonBE.GetIdOptionalBy<Data.VO.Accounts.CustomerSupplierVO>(req.CustomerSupplierCode, "CustomerSupplierCode", $"AND entity.Kind = {(int)customerSupplierKind} AND entity.NodeType = {(int)Data.VO.Accounts.CustomerSupplierVO.NodeTypes.Sub}");
            if (customerSupplierId != null )
            {
                // The customer or supplier is reloaded only when none is set or the resolved Id
                // differs from the current one, which avoids a needless fetch when it is
                // unchanged.
                if (entity.CustomerSupplier == null || entity.CustomerSupplier?.Id != customerSupplierId)
                {
                    entity.CustomerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(customerSupplierId.Value);
                }
                
            }
            else
            {
                // A code that does not resolve to an individual of the matching kind clears the
                // customer or supplier on the order. It does not keep the previous one.
                entity.CustomerSupplier = null;
            }

            entity.ClientName = req.CustomerSupplierName;
            foreach (var orderItemEdit in req.OrderItems)
            {
                // پیدا کردن ردیف بر اساس شناسه (Id)
                var orderItem = entity.OrderItems
                    .FirstOrDefault(x => x.Id != Guid.Empty && x.Id == orderItemEdit.Id);

                // A row is rebuilt from scratch when its Id has no match, when it has no item, or
                // when the request names a different item code. A rebuilt row gets a fresh unit,
                // store, price and tax, the same as a row in a new order.
                if (orderItem == null || orderItem.Item == null || !orderItem.Item.Code.Equals(orderItemEdit.ItemCode))
                {
                    // ایجاد ردیف جدید
                    orderItem = new Data.VO.Store.OrderItemVO();
                    orderItem.Item = await CommonBE.GetEntityOrThrowByCode<Data.VO.Store.ItemVO>(orderItemEdit.ItemCode, nameof(orderItemEdit.ItemCode));
                    UpdateOrderRowDetailsDTO data1 = new UpdateOrderRowDetailsDTO()
                    {
                        ItemCode = orderItemEdit.ItemCode,
                        CustomerSupplierCode = req.CustomerSupplierCode,
                        Quantity = orderItemEdit.Quantity,
                        Type = req.OrderType
                    };
                    orderItem = await GetRowDetailsVO(data1);
                    if (orderItem.Item != null)
                    {
                        orderItem.Unit = await new ItemUnitDAO().GetMainUnit(orderItem.Item);
                        orderItem.Store = await new StoreDAO().GetmainStore();
                    }
                }

                // مپ کردن داده‌های جدید روی OrderItem
                orderItem.ItemCost = orderItemEdit.ItemCost;
                orderItem.ItemPrice = orderItemEdit.ItemPrice;
                orderItem.Quantity = orderItemEdit.Quantity;

                // اگر ردیف جدید باشه به لیست اضافه می‌کنیم
                if (orderItem.Id == Guid.Empty)
                {
                    entity.OrderItems.Add(orderItem);
                }
                else
                {
                    // اگر ردیف قدیمی باشه جایگزین می‌کنیم
                    var index = entity.OrderItems.ToList().FindIndex(x => x.Id == orderItemEdit.Id);
                    // The position is looked up by the request row's Id. The replacement therefore
                    // lands where the original row was, and the order of the rows is kept.
                    entity.OrderItems[index] = orderItem;
                }
                orderItem = null;
            }
          
            Data.DAO.RepositoryBase.SessionClear();
            var orderCode =  await _be.Persist(entity);
            return new ResponseDTO() { Message = orderCode,Model = mapper.Map<OrderDTO>(entity)};
        }

        /// <summary>
        /// حذف یک فایل عمود از سیستم
        /// 
        /// این متد، پس از بررسی دسترسی‌های کاربر، فایل عمود موردنظر را 
        /// پیدا کرده و آن را حذف می‌کند. 
        /// 
        /// همچنین اطلاعاتی مربوط به نتیجهٔ عملیات حذف در پاسخ 
        /// به کاربر بازگردانده خواهد شد.
        /// </summary>
        /// <param name="req">
        /// اطلاعات مربوط به فایل عمود موردنظر که باید حذف شود.
        /// </param>
        /// <returns>
        /// خروجی مربوط به نتیجهٔ عملیات حذف فایل عمود.
        /// </returns>
        /// <exception cref="Exceptions.NotFound">
        /// در صورت یافت نشدن فایل عمود اصلی، عملیات حذف انجام نمی‌شود.
        /// </exception>
        [PermissionHandler("frmOrder", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteOrderBy(OrderGet req)
        {
            OrderPropertiesVO property = null;
            var id = await CommonBE.GetIdOptionalBy<OrderPropertiesVO>(req.PropertyCode, "PropertyCode", $"AND entity.OrderType = {(int)req.OrderType}");
            if (id != null)
            {
                property = await new OrderPropertiesDAO().GetById(id.Value);
            }
            OrderVO entity = await _be.GetOrderBy(req.Code, req.OrderType, property);
            await ReadApart(entity);
         
            // The order is moved to the recycle area instead of being removed outright. The
            // response repeats its code and names so the client can show what was removed.
            var o = await _be.RemoveToRecycle(entity);

            return new ResponseDTO()
            {
                Message = o, Model = new DeleteBaseWithName()
            {
                Code = entity.Code,
                EnglishName = entity.EnglishName,
                LocalName = entity.LocalName,
                Name = entity.Name
            }};
        }


        /// <summary>
        /// دریافت فهرست فایل‌های عمود
        /// 
        /// این متد، فهرستی از فایل‌های عمود را بر اساس فیلترهای ارائه‌شده 
        /// و مجوزهای دسترسی کاربر بازیابی می‌کند.
        /// 
        /// همچنین اطلاعات مربوط به صفحه‌بندی و تعداد رکوردها
        /// در پاسخ قرار داده می‌شوند.
        /// </summary>
        /// <param name="req">
        /// پارامترهای جست‌وجو و فیلترگذاری فایل‌های عمود، 
        /// شامل بازهٔ تاریخ، انبار، ارز و سایر شرایط جست‌وجو.
        /// </param>
        /// <returns>
        /// فهرست فایل‌های عمودی که با شرایط داده‌شده مطابقت دارند.
        /// </returns>
        [PermissionHandler("frmOrderIndex", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetOrderList(OrderSearch req)
        {
            // The date range passes through ValidatePast and ValidateFuture before it is used as a
            // filter.
            var fromDate = req.FromDate.ValidatePast();
            var toDate = req.ToDate.ValidateFuture();

            BranchVO? branch = null;
            CostCenterVO? costCenter = null;
            OrderPropertiesVO? property = null;
            IList<Guid> items = [];
            // A store filter matches only stores whose kind and node type are both Individual. An
            // unknown code gives a null storeId.
            Guid? storeId = await CommonBE.GetIdOptionalBy<StoreVO>(req.StoreCode, "StoreCode", $" AND entity.Kind = {(int)StoreVO.Kinds.Individual} AND entity.Type = {(int)StoreVO.NodeTypes.Individual}");
            Guid? exchangeRateId = null;
            Guid? exchangeRatePackageId = null;
            IList<Guid> users = [];
            Guid? currencyId;
            // An empty or null currency code falls back to the local currency.
            if (string.IsNullOrEmpty(req.CurrencyCode))
            {
                var l = await new CurrencyBE().GetLocalCurrency();
                currencyId = l.Id;
            }
            else
            {
                // A currency code that does not resolve leaves currencyId null. The forced Value
                // read in the call below then throws InvalidOperationException.
                currencyId = await CommonBE.GetIdOptionalBy<Data.VO.Accounts.CurrencyVO>(req.CurrencyCode, nameof(req.CurrencyCode));
            }
            var fullDataEntity = await _be.GetOrderListBy(fromDate, toDate,req.DueDate, items,storeId, exchangeRateId, exchangeRatePackageId,
                req.Kind, branch, currencyId!.Value, costCenter, req.ClientName, req.BookNumber, req.Document, req.Note, users, property,req.OrderType,req.StatusList ,
                req.UseTime, req.FromTime, req.ToTime, null);
            return mapper.MapPagedResult<OrderDTO, OrderVO>(fullDataEntity, req);
   

        }

        /// <summary>
        /// IsNewRow defaults to true, so a price is looked up unless the caller asks to keep its
        /// own.
        /// </summary>
        public async Task<OrderItemDTO> GetRowDetails(UpdateOrderRowDetailsDTO req,bool IsNewRow = true)
        {
            var result = await GetRowDetailsVO(req, IsNewRow);
            return mapper.Map<OrderItemDTO>(result);
        }
        /// <summary>
        /// دریافت یک ردیف عمود جدید
        /// 
        /// این متد بر اساس مشخصات ارسالی، یک ردیف عمود جدید
        /// همراه با کالا، واحد اصلی، قیمت و مالیات آن را برمی‌گرداند.
        /// </summary>
        /// <param name="req">
        /// اطلاعات اولیهٔ مورد نیاز برای ایجاد یه ردیف عمود جدید
        /// </param>
        /// <returns>
        /// خروجی اطلاعات پایه ردیف عمود جدید .
        /// </returns>
        /// <exception cref="Exceptions.NotFound">
        /// در صورت یافت نشدن کالای مربوط به ردیف عمود، عملیات متوقف می‌شود
        /// </exception>
        private async Task<OrderItemVO> GetRowDetailsVO(UpdateOrderRowDetailsDTO req, bool IsNewRow = true)
        {
            var type = req.Type == OrderTypes.Sale ? Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer : Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier;
            var id = await CommonBE.GetIdOptionalBy<Data.VO.Accounts.CustomerSupplierVO>(req.CustomerSupplierCode, "CustomerSupplierCode", $"AND entity.Kind = {(int)type} AND entity.NodeType = {(int)Data.VO.Accounts.CustomerSupplierVO.NodeTypes.Sub}");
            Data.VO.Accounts.CustomerSupplierVO? customerSupplier = null;
            if (id != null)
            {
                customerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(id.Value);
            }
            // An item code that cannot be found throws here, before any unit, price or tax lookup.
            var itemId = await CommonBE.GetIdOrExceptionBy<ItemVO>(req.ItemCode, nameof(req.ItemCode));

            Data.VO.Store.ItemVO item = await new ItemBE().GetItemById(itemId);
            Data.VO.Store.ItemAttributeVO unit = await new ItemUnitDAO().GetMainUnit(item);
            // Price and tax for a single row use the default property for the order type, not the
            // property of the order being edited.
            Data.VO.Store.OrderPropertiesVO? property = await new OrderPropertiesDAO().GetDefualtProbertyBy(req.Type, true, false, OrderVO.Kinds.Individual);  
            var orderItem = new Data.VO.Store.OrderItemVO()
            {
                Item = item,
                Unit = unit,
                Quantity = req.Quantity
            };

            var orderItemList = new List<Data.VO.Store.OrderItemVO>() { orderItem};

            var data = new Data.VO.Store.OrderVO()
            {

                CustomerSupplier = customerSupplier,
                OrderItems = orderItemList,
                OrderProperty = property, 
                OrderType = req.Type
            };
            // The row is linked back to a temporary order that exists only to carry the customer
            // or supplier, the property and the type into the price and tax lookups. Nothing in
            // this method saves it.
            orderItem.OrderParent = data;

            // When IsNewRow is false, the price the caller sent is kept and no price lookup is
            // done.
            if (IsNewRow)
            {
               req.ItemPrice = await _be.GetItemPrice(data, item, unit, false);
            }

            orderItem.ItemPrice = req.ItemPrice;
            // Purchase orders use the default purchase tax and sale orders the default sale
            // tax.
            var taxKind = req.Type == OrderTypes.Purchase ? Data.VO.Accounts.TaxVO.TaxKinds.PurchaseTax : Data.VO.Accounts.TaxVO.TaxKinds.SaleTax;
            var tax =  await new TaxDAO().GetDefaultTax(taxKind);
            // The last argument is true only for taxable items. The row returned by
            // InsertTaxForItem replaces the local row.
            orderItem = await _be.InsertTaxForItem(orderItemList, item, 0, tax, item.TaxKind == ItemVO.TaxKinds.Taxable);
            return orderItem;
        }


    }
}
