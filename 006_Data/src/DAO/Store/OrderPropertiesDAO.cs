/*
 * Reads order-property records through the NHibernate session inherited from RepositoryBase. Some
 * methods return full entities with currency, cost center, user, branch, client and, in most
 * cases, grids fetched in the same query; others return lightweight projections, either copied
 * into new OrderPropertiesVO objects or left as raw rows. The lookups by id and by default
 * settings then run a second query through LoadFollowupTemplate to attach the ordered follow-up
 * steps. Other methods compute the next IdNumber or AutoNumber, check code uniqueness within an
 * order type, and search by name fragments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataCommon;
using Data.VO.Store;
using NHibernate;

namespace Data.DAO.Store
{
    public class OrderPropertiesDAO : RepositoryBase
    {
        /// <summary>
        /// Lists the order properties visible to a user as light objects, without fetched
        /// relations. The user must not be null, because its UserType is read before any null
        /// check.
        /// </summary>
        public async Task<IList<OrderPropertiesVO>> GetProbertyBy(string code, UserVO user)
        {

            // An admin is treated as having no user. Both AllUsers and AllBranchs then become 1,
            // so the user and branch filters are switched off.
            if (user.UserType == UserVO.UserTypes.Admin)
            {
                user = null;
            }

            // AND binds tighter than OR here, so the branch test attaches only to the clause for
            // properties that have no PropertyUser rows. A row therefore passes when it is
            // assigned to the user, when AllUsers is 1, or when it has no assignments and also
            // matches the branch (or AllBranchs is 1). Guid.Empty fills the id parameters when
            // there is no user or branch, and the matching flag disables them.
            var list = await Session.CreateQuery(@"
            SELECT Property.Id,Property.IdNumber,Property.LocalName,Property.EnglishName,Property.ImageIco,Property.OrderKind
			FROM OrderPropertiesVO as Property

			LEFT JOIN Property.Branch as branch

			WHERE
			(Property.Id IN (SELECT propertyUser.OrderProperty.Id from PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user )
            OR 1 =:AllUsers)
            OR
            (
                (SELECT COUNT(propertyUser.OrderProperty.Id) from PropertyUserVO as propertyUser WHERE propertyUser.OrderProperty.Id = Property.Id) = 0
            )
            AND (branch.Id= :branchId OR 1=:AllBranchs)
			ORDER BY Property.IdNumber
			")
           .SetParameter("user", user != null ? user.Id : Guid.Empty)
           .SetParameter("AllUsers", user == null ? 1 : 0)
           .SetReadOnly(true)
           .SetParameter("branchId", user != null && user.Branch != null ? user.Branch.Id : Guid.Empty)
           .SetParameter("AllBranchs", user != null && user.Branch != null ? 0 : 1)

           .ListAsync();

            // Each projected row arrives as an untyped list in SELECT order: Id, IdNumber,
            // LocalName, EnglishName, ImageIco and OrderKind at indexes 0 to 5.
            var propertyList = new List<OrderPropertiesVO>();
            foreach (IList item in list)
            {

                var Property = new OrderPropertiesVO();
                Property.Id = (Guid)item[0];
                Property.IdNumber = Convert.ToInt32(item[1]);
                Property.LocalName = Convert.ToString(item[2]);
                Property.EnglishName = Convert.ToString(item[3]);
                Property.ImageIco = (byte[])item[4];
                // OrderKind can be null in the row. The cast is skipped then, so the property
                // keeps its default kind.
                if (item[5] != null)
                {
                    Property.OrderKind = (OrderVO.Kinds)item[5];
                }
                propertyList.Add(Property);
            }

            return propertyList;

        }

        /// <summary>
        /// Finds the default (or non-default) property for an order type and kind. A row whose
        /// IsTouchScreen is null matches either touch-screen setting.
        /// </summary>
        public async Task<OrderPropertiesVO> GetDefualtProbertyBy(OrderVO.OrderTypes orderType, bool isDefault = true, bool isTouchScreen = false, OrderVO.Kinds kind = OrderVO.Kinds.Order)
        {
            // SetMaxResults(1) caps the result at one row, so UniqueResult sees a single match
            // even when several properties satisfy the filter.
            var Orderprop = await Session.CreateQuery(@"
			FROM OrderPropertiesVO as Property

			LEFT JOIN FETCH Property.Currency
			LEFT JOIN FETCH Property.CostCenter
			LEFT JOIN FETCH Property.OrderUser
			LEFT JOIN FETCH Property.Branch
			LEFT JOIN FETCH Property.AccountClient
			LEFT JOIN FETCH Property.OrderPropertyGrids

			WHERE
			Property.OrderType = :orderType
			AND Property.IsDefault = :isDefault
            AND (Property.IsTouchScreen = :isTouchScreen OR Property.IsTouchScreen is null)
            AND Property.OrderKind= :kind
			")
           .SetParameter("orderType", orderType)
           .SetParameter("isDefault", isDefault)
           .SetParameter("isTouchScreen", isTouchScreen)
           .SetParameter("kind", kind)
           .SetMaxResults(1)
           .UniqueResultAsync<OrderPropertiesVO>();

            // The follow-up steps are not among the fetched joins, so they are loaded by a
            // separate query. A null result passes straight through.
            await LoadFollowupTemplate(Orderprop);
            return Orderprop;
        }

        /// <summary>
        /// Runs the same filter as GetDefualtProbertyBy, with isDefault fixed to true, but selects
        /// only the Id.
        /// </summary>
        public async Task<Guid> GetOrderPropertyDefaultId(OrderVO.OrderTypes orderType, bool isTouchScreen = false, OrderVO.Kinds kind = OrderVO.Kinds.Order)
        {
            bool isDefault = true;

            var orderPropertyDefaultId = await Session.CreateQuery(@"
            SELECT Property.Id
			FROM OrderPropertiesVO as Property

			LEFT JOIN FETCH Property.Currency
			LEFT JOIN FETCH Property.CostCenter
			LEFT JOIN FETCH Property.OrderUser
			LEFT JOIN FETCH Property.Branch
			LEFT JOIN FETCH Property.AccountClient
			LEFT JOIN FETCH Property.OrderPropertyGrids

			WHERE
			Property.OrderType = :orderType
			AND Property.IsDefault = :isDefault
            AND (Property.IsTouchScreen = :isTouchScreen OR Property.IsTouchScreen is null)
            AND Property.OrderKind= :kind
			")
           .SetParameter("orderType", orderType)
           .SetParameter("isDefault", isDefault)
           .SetParameter("isTouchScreen", isTouchScreen)
           .SetParameter("kind", kind)
           .SetMaxResults(1)
           .UniqueResultAsync<Guid>();


            return orderPropertyDefaultId;
        }
        /// <summary>
        /// Loads one property by its numeric IdNumber, with relations fetched. Follow-ups are not
        /// loaded here.
        /// </summary>
        public async Task<OrderPropertiesVO> GetByIdNumber(int IdNumber)
        {
            // SetCacheable(true) lets NHibernate's query cache answer repeated lookups of the same
            // IdNumber.
            var orderProperty = await Session.CreateQuery(@"
			FROM OrderPropertiesVO as Property

			LEFT JOIN FETCH Property.Currency
			LEFT JOIN FETCH Property.CostCenter
			LEFT JOIN FETCH Property.OrderUser
			LEFT JOIN FETCH Property.Branch
			LEFT JOIN FETCH Property.AccountClient
			LEFT JOIN FETCH Property.OrderPropertyGrids

			WHERE
			Property.IdNumber = :IdNumber
			")
           .SetParameter("IdNumber", IdNumber)
           .SetCacheable(true)
           .UniqueResultAsync<OrderPropertiesVO>();

            return orderProperty;
        }

        /// <summary>
        /// Loads one property by Guid with its relations except the grids, then attaches its
        /// follow-up steps.
        /// </summary>
        public async Task<OrderPropertiesVO> GetById(Guid id)
        {

            var Orderprop = await Session.CreateQuery(@"
			FROM OrderPropertiesVO as Property

			LEFT JOIN FETCH Property.Currency
			LEFT JOIN FETCH Property.CostCenter
			LEFT JOIN FETCH Property.OrderUser
			LEFT JOIN FETCH Property.Branch
			LEFT JOIN FETCH Property.AccountClient

			WHERE
			Property.Id= :Id
			")
           .SetParameter("Id", id)
           .UniqueResultAsync<OrderPropertiesVO>();

            await LoadFollowupTemplate(Orderprop);

            return Orderprop;
        }

        /// <summary>
        /// Replaces OrderPropertyFollowups on the given entity with its follow-up rows, ordered by
        /// SequenceOrder and with Approver fetched. A null property is ignored.
        /// </summary>
        private async Task LoadFollowupTemplate(OrderPropertiesVO property)
        {
            if (property == null)
            {
                return;
            }

            var followupList = await Session.CreateQuery(@"
                FROM OrderPropertyFollowupVO as followup
                LEFT JOIN FETCH followup.Approver
                WHERE followup.OrderProperty.Id = :orderPropertyId
                ORDER BY followup.SequenceOrder
                ")
            .SetParameter("orderPropertyId", property.Id)
            .ListAsync<OrderPropertyFollowupVO>();

            property.OrderPropertyFollowups = followupList;
        }

        /// <summary>
        /// Suggests the next IdNumber as the highest existing one plus one. For example, if the top
        /// IdNumber is 7 it returns 8.
        /// </summary>
        public async Task<int> getLastIdNumber()
        {
            var OrderProp = await Session.CreateQuery(@"
			FROM OrderPropertiesVO as prop
			Order BY prop.IdNumber DESC
			")
            .SetMaxResults(1)
            .UniqueResultAsync<OrderPropertiesVO>();
            // With no rows at all, numbering starts at 1.
            if (OrderProp == null)
            {
                return 1;
            }
            var lastNumber = OrderProp.IdNumber + 1;
            return lastNumber;
        }

        /// <summary>
        /// Same scheme as getLastIdNumber, but on AutoNumber. For example, if the top AutoNumber is
        /// 41 it returns 42, and with an empty table it returns 1.
        /// </summary>
        public async Task<int> getLastNumber()
        {
            var OrderProp = await Session.CreateQuery(@"
			FROM OrderPropertiesVO as property
			Order BY property.AutoNumber DESC
			")
            .SetMaxResults(1)
            .UniqueResultAsync<OrderPropertiesVO>();
            if (OrderProp == null)
            {
                return 1;
            }
            var lastNumber = OrderProp.AutoNumber + 1;
            return lastNumber;
        }

        /// <summary>
        /// Searches local and English names for the fragment anywhere in the text. For example,
        /// "inv" becomes the pattern "%inv%". A null code concatenates as empty, giving "%%".
        /// </summary>
        public async Task<IList<OrderPropertiesVO>> GetProbertyBy(string code)
        {

            // Fetch-joining the OrderPropertyGrids collection repeats the root row once per grid.
            // DistinctRootEntityResultTransformer collapses those repeats back to one entity each.
            return await Session.CreateQuery(@"
			FROM OrderPropertiesVO as Property

			LEFT JOIN FETCH Property.Currency
			LEFT JOIN FETCH Property.CostCenter
			LEFT JOIN FETCH Property.OrderUser
			LEFT JOIN FETCH Property.Branch
			LEFT JOIN FETCH Property.AccountClient
			LEFT JOIN FETCH Property.OrderPropertyGrids

			WHERE
			Property.LocalName LIKE :code
			OR Property.EnglishName LIKE :code

			ORDER BY Property.IdNumber
			")
           .SetParameter("code", "%" + code + "%")
           .SetCacheable(true)

           .SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer())

           .ListAsync<OrderPropertiesVO>();
        }

        /// <summary>
        /// Returns true when another property, one with a different Id, has the same Code within
        /// the same OrderType. Passing the entity's own Id keeps it from counting against itself.
        /// </summary>
        public async Task<bool> CheckCode(OrderPropertiesVO prop)
        {
            var countProduct = await Session.CreateQuery(@"
            SELECT COUNT (orderProperty.Id)
			FROM OrderPropertiesVO as orderProperty
			WHERE
			orderProperty.Code = : code
			AND orderProperty.Id <> :id
			AND orderProperty.OrderType = :OrderType
			")
             .SetParameter("code", prop.Code)
             .SetParameter("id", prop.Id)
             .SetParameter("OrderType", prop.OrderType)
             .UniqueResultAsync<long>();
            if (countProduct > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists light projections filtered by order type and kind, with the same six-column layout
        /// and mapping as the user-filtered GetProbertyBy.
        /// </summary>
        public async Task<IList<OrderPropertiesVO>> GetProbertiesBy(OrderVO.Kinds kind, OrderVO.OrderTypes orderType)
        {
            var list = await Session.CreateQuery(@"
            SELECT Property.Id,Property.IdNumber,Property.LocalName,Property.EnglishName,Property.ImageIco,Property.OrderKind
			FROM OrderPropertiesVO as Property

			LEFT JOIN Property.Branch as branch

			WHERE
			Property.OrderType = :orderType
            AND Property.OrderKind= :kind
			ORDER BY Property.IdNumber
			")
           .SetReadOnly(true)
           .SetParameter("kind", kind)
           .SetParameter("orderType", orderType)
           .ListAsync();

            var propertyList = new List<OrderPropertiesVO>();
            foreach (IList item in list)
            {

                var Property = new OrderPropertiesVO();
                Property.Id = (Guid)item[0];
                Property.IdNumber = Convert.ToInt32(item[1]);
                Property.LocalName = Convert.ToString(item[2]);
                Property.EnglishName = Convert.ToString(item[3]);
                Property.ImageIco = (byte[])item[4];
                if (item[5] != null)
                {
                    Property.OrderKind = (OrderVO.Kinds)item[5];
                }


                propertyList.Add(Property);
            }

            return propertyList;
        }

        /// <summary>
        /// Lists every property ordered by IdNumber, without ImageIco. OrderKind therefore sits at
        /// index 4 instead of 5.
        /// </summary>
        public async Task<IEnumerable<OrderPropertiesVO>> GetOrderProperties()
        {
            var list = await Session.CreateQuery(@"
            SELECT Property.Id,Property.IdNumber,Property.LocalName,Property.EnglishName,Property.OrderKind
			FROM OrderPropertiesVO as Property

			LEFT JOIN Property.Branch as branch

			ORDER BY Property.IdNumber
			")
           .SetReadOnly(true)
           .ListAsync();

            var propertyList = new List<OrderPropertiesVO>();
            foreach (IList item in list)
            {

                var Property = new OrderPropertiesVO();
                Property.Id = (Guid)item[0];
                Property.IdNumber = Convert.ToInt32(item[1]);
                Property.LocalName = Convert.ToString(item[2]);
                Property.EnglishName = Convert.ToString(item[3]);
                if (item[4] != null)
                {
                    Property.OrderKind = (OrderVO.Kinds)item[4];
                }


                propertyList.Add(Property);
            }

            return propertyList;
        }

        /// <summary>
        /// Returns raw rows rather than entities. Each row holds Id, LocalName, EnglishName, Code,
        /// BookNumber and OrderType, then the order user's LocalName and EnglishName, which are
        /// null when there is no user because of the outer join.
        /// </summary>
        public async Task<IList> GetOrderPropertyListBy(string code)
        {
            return await Session.CreateQuery(@"
			SELECT 
                Property.Id, Property.LocalName,Property.EnglishName
                , Property.Code, Property.BookNumber, Property.OrderType
                , orderUser.LocalName , orderUser.EnglishName
            FROM OrderPropertiesVO as Property
			LEFT OUTER JOIN Property.OrderUser as orderUser

			WHERE
			Property.LocalName LIKE :code
			OR Property.EnglishName LIKE :code

			ORDER BY Property.IdNumber
			")
          .SetParameter("code", "%" + code + "%")

          .SetReadOnly(true)

          .ListAsync();
        }

    }
}
