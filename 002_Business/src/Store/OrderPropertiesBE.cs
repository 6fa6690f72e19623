/*
 * Manages order property definitions through OrderPropertiesDAO. It looks them up by code and
 * seeds two defaults when none exist, and it fetches or creates a definition per order type, kind
 * and touch-screen flag. Deletion refuses default definitions. Persist runs a fixed pipeline:
 * prune empty default-value rows, normalize follow-ups, validate, rebuild item-group links, assign
 * an id number, back-link grids, merge, then stamp RequestType. GetNew supplies the template that
 * GetOrderProperty fills and passes to Persist.
 */
using Data;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Business.Store
{
    public class OrderPropertiesBE
    {
        /// <summary>
        /// Returns the stored properties for the code and user; when none come back, it seeds and
        /// returns the default purchase and sale definitions instead.
        /// </summary>
        public static async Task<IList<OrderPropertiesVO>> GetProbertyBy(string code, UserVO user)
        {

            IList<OrderPropertiesVO> lst = await new OrderPropertiesDAO().GetProbertyBy(code, user);


            if (lst.Count == 0)
            {

                lst = await createDefaultOrderProperty();

            }

            return lst;
        }

        private OrderPropertiesDAO dao = new OrderPropertiesDAO();

        public async Task<string> Delete(OrderPropertiesVO orderProp)
        {
            // Definitions flagged as default (IsDefault 1) cannot be removed; anything else is
            // deleted and the DAO message is returned.
            if (orderProp.IsDefault == 1)
            {
                throw new BEException(orderProp.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty);
            }
            return await dao.DeleteAsync(orderProp);
        }

        /// <summary>
        /// Builds a purchase definition (IdNumber 1, installment excluded) and a sale definition
        /// (IdNumber 2, installment included). Both use code "1", book "A", the admin user and the
        /// local currency, and they are saved together.
        /// </summary>
        private static async Task<IList<OrderPropertiesVO>> createDefaultOrderProperty()
        {

            var dao = new OrderPropertiesDAO();
            var daoUser = new Data.DAO.UserDAO();
            var daoCurrency = new Data.DAO.Accounts.CurrencyDAO();

            IList<OrderPropertiesVO> lst = new List<OrderPropertiesVO>();
            try
            {
                var ordProp = new OrderPropertiesVO();
                ordProp.LocalName = "طلبية شراء";
                ordProp.EnglishName = "Purchase Order";
                ordProp.BookNumber = "A";
                ordProp.OrderUser = await daoUser.GetUserAdmin();
                ordProp.Code = "1";
                ordProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Local);
                ordProp.AutoNumber = 1;
                ordProp.IdNumber = 1;
                ordProp.IsDefault = 1;
                ordProp.OrderKind = OrderVO.Kinds.Normal;
                ordProp.OrderType = OrderVO.OrderTypes.Installment_Excluded;
                ordProp.SpecialNumber = 1;
                // A definition is kept only when CheckCode reports no clash; validate treats a
                // true result as an existing code.
                if (!(await dao.CheckCode(ordProp)))
                {
                    lst.Add(ordProp);
                }

                ordProp = new OrderPropertiesVO();
                ordProp.LocalName = "طلبية مبيع";
                ordProp.EnglishName = "Sale Order";
                ordProp.BookNumber = "A";
                ordProp.OrderUser = await daoUser.GetUserAdmin();
                ordProp.Code = "1";
                ordProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Local);
                ordProp.AutoNumber = 1;
                ordProp.IdNumber = 2;
                ordProp.IsDefault = 1;
                ordProp.OrderKind = OrderVO.Kinds.Normal;
                ordProp.OrderType = OrderVO.OrderTypes.Installment_Included;
                ordProp.SpecialNumber = 1;
                if (!(await dao.CheckCode(ordProp)))
                {
                    lst.Add(ordProp);
                }

                // Persists whatever survived the checks, possibly an empty list, and returns that
                // same list.
                await dao.PersistList(lst);
                return lst;
            }
            catch (Exception)
            {

                // Any failure while building or saving is swallowed and reported as null rather
                // than as an exception.
                return null;
            }
        }

        public async Task<OrderPropertiesVO> GetOrderProperty(OrderVO.OrderTypes orderType, bool isDefault, bool isTouchScreen, OrderVO.Kinds kind = OrderVO.Kinds.Normal)
        {
            OrderPropertiesVO ordProp;
            ordProp = (await dao.GetDefualtProbertyBy(orderType, isDefault, isTouchScreen, kind));
            if (ordProp == null)
            {
                // Names come from the template plus type and kind; for example, EnglishName "
                // Order" with Installment_Included and Normal becomes " OrderInstallment_Included
                // Normal".
                ordProp = await GetNew();
                ordProp.OrderType = orderType;
                ordProp.OrderKind = kind;
                ordProp.LocalName = ordProp.LocalName + ordProp.OrderType.ToString() + " " + Convert.ToString(kind);
                ordProp.EnglishName = ordProp.EnglishName + ordProp.OrderType.ToString() + " " + Convert.ToString(kind);
                ordProp.IsTouchScreen = isTouchScreen;

                if (isDefault)
                    ordProp.IsDefault = 1;
                else ordProp.IsDefault = 0;

                // Persist throws if validate finds the name or code taken; after saving, the same
                // lookup runs again so the caller gets the stored copy.
                await Persist(ordProp);
                ordProp = (await dao.GetDefualtProbertyBy(orderType, isDefault, isTouchScreen, kind));
            }
            return ordProp;

        }

        /// <summary>
        /// Builds a template with the admin user, local currency and empty child lists; Persist
        /// needs the lists non-null because it filters OrderDefaultValueList and iterates
        /// OrderPropertyGrids.
        /// </summary>
        public async Task<OrderPropertiesVO> GetNew()
        {
            var daoUser = new Data.DAO.UserDAO();
            var daoCurrency = new Data.DAO.Accounts.CurrencyDAO();

            var ordProp = new OrderPropertiesVO();
            ordProp.LocalName = "طلبية ";
            ordProp.EnglishName = " Order";
            ordProp.BookNumber = "A";
            ordProp.OrderUser = await daoUser.GetUserAdmin();
            ordProp.Code = Convert.ToString(await dao.getLastIdNumber());
            ordProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Local);
            ordProp.AutoNumber = 1;
            ordProp.IdNumber = await dao.getLastIdNumber();
            ordProp.IsDefault = 0;
            ordProp.SpecialNumber = 1;
            ordProp.OrderPropertyGrids = new List<OrderPropertyGridVO>();
            ordProp.OrderDefaultValueList = new List<OrderDefaultValueVO>();
            ordProp.OrderItemGroups = new List<OrderItemGroupVO>();
            ordProp.OrderPropertyCostCenterList = new List<OrderPropertyCostCenterVO>();
            ordProp.OrderPropertyFollowups = new List<OrderPropertyFollowupVO>();
            return ordProp;

        }

        /// <summary>
        /// Drops null follow-ups and any without an approver, orders the rest by SequenceOrder and
        /// rejects a repeated approver id with CodeExist. It then renumbers from 1 and links each
        /// entry back to the property. For example, sequences 5, 2, 9 become 1, 2, 3 in the order
        /// 2, 5, 9.
        /// </summary>
        private void NormalizeFollowupTemplate(OrderPropertiesVO property)
        {
            if (property.OrderPropertyFollowups == null)
            {
                property.OrderPropertyFollowups = new List<OrderPropertyFollowupVO>();
            }

            IList<OrderPropertyFollowupVO> followups = property.OrderPropertyFollowups
                .Where(x => x != null && x.Approver != null)
                .OrderBy(x => x.SequenceOrder)
                .ToList();

            if (followups.GroupBy(x => x.Approver.Id).Any(x => x.Count() > 1))
            {
                throw new BEException(property.NameDisplay, BEException.MessageNumber.CodeExist);
            }

            for (int i = 0; i < followups.Count; i++)
            {
                followups[i].OrderProperty = property;
                followups[i].SequenceOrder = i + 1;
            }

            property.OrderPropertyFollowups = followups;
        }

        public async Task<string> Persist(OrderPropertiesVO property)
        {
            string msg = "";
            // Keeps a default-value row only if it has a positive quantity or price or names an
            // item, store or cost center; a row with zeros and nulls throughout is dropped.
            property.OrderDefaultValueList = property.OrderDefaultValueList.Where(x => x.Quantity > 0
               || x.ItemPrice > 0
               || x.Item != null
               || x.Store != null
               || x.CostCenter != null).ToList();

            NormalizeFollowupTemplate(property);

            await validate(property);

            // Item-group links are rebuilt only after validation passes, so a failed validation
            // leaves OrderItemGroups untouched.
            bindOrderItemGroups(ref property);

            if (property.IdNumber == 0)
                property.IdNumber = await dao.getLastIdNumber();

            foreach (var item in property.OrderPropertyGrids)
            {
                item.OrderProperty = property;
            }

            msg = await dao.MergeAsync(property);

            // When the form control's id is still empty after the merge, the property is re-read
            // by Id; only the local reference changes, and the caller's object stays as it was.
            if (property.FormControl != null)
                if (property.FormControl.Id == Guid.Empty)
                    property = await dao.GetById(property.Id);

            // Asks the DAO to set RequestType to OrderRequest under the condition "RequestType IS
            // NULL", so an existing request type is kept.
            await dao.UpdateWhereAsync(property, "RequestType", OrderPropertiesVO.RequestTypes.OrderRequest, "RequestType IS NULL");

            return msg;
        }

        /// <summary>
        /// Clears the existing links, or creates the list, and then adds one OrderItemGroupVO per
        /// entry in Groups, so the links mirror Groups exactly; clearing reuses the same list
        /// object.
        /// </summary>
        private void bindOrderItemGroups(ref OrderPropertiesVO property)
        {
            if (property.OrderItemGroups == null)
                property.OrderItemGroups = new List<OrderItemGroupVO>();
            else property.OrderItemGroups.Clear();

            foreach (var item in property.Groups)
            {
                OrderItemGroupVO ord = new OrderItemGroupVO();
                ord.OrderProperty = property;
                ord.ItemGroup = item;
                property.OrderItemGroups.Add(ord);
            }
        }

        private async Task validate(OrderPropertiesVO property)
        {

            if (await dao.IsNameExist(property))
                throw new BEException(property.NameDisplay, BEException.MessageNumber.NameIsExist);

            if (await dao.CheckCode(property))
                throw new BEException(property.Name, BEException.MessageNumber.CodeExist);

            // A form control with no details is set to null, so an empty control is not saved with
            // the property.
            if (property.FormControl != null)
                if (property.FormControl.ControlDetails == null || property.FormControl.ControlDetails.Count == 0)
                    property.FormControl = null;
        }

        /// <summary>
        /// Maps the DAO's untyped rows. Each row is an object array read in fixed order: id, local
        /// and English names, code, book number, order type, then the user's local and English
        /// names. Changing the DAO's column order breaks this mapping.
        /// </summary>
        public async Task<IList<OrderPropertiesVO>> GetOrderPropertyListBy(string code)
        {
            IList lst = ( await dao.GetOrderPropertyListBy(code));

            IList<OrderPropertiesVO> lstConv = new List<OrderPropertiesVO>();

            int i = 0;
            foreach (Object[] item in lst)
            {
                i = 0;
                var ordProp = new OrderPropertiesVO();

                ordProp.Id = (Guid)item[i++];
                ordProp.LocalName = Convert.ToString(item[i++]);
                ordProp.EnglishName = Convert.ToString(item[i++]);
                ordProp.Code = Convert.ToString(item[i++]);
                ordProp.BookNumber = Convert.ToString(item[i++]);
                ordProp.OrderType = (OrderVO.OrderTypes) item[i++];
                // The user here is a partial object that holds only the two names.
                ordProp.OrderUser = new UserVO();
                ordProp.OrderUser.LocalName = Convert.ToString(item[i++]);
                ordProp.OrderUser.EnglishName = Convert.ToString(item[i++]);

                lstConv.Add(ordProp);
            }

            return lstConv;
        }
    }
}
