/*
 * Reads floor plans (tables) and the orders and reference data tied to them through NHibernate, on
 * the session inherited from RepositoryBase. Several queries return untyped rows whose column
 * order is fixed by their SELECT lists. The change-polling methods take the last twice the given
 * interval up to now as their window. Order lookups leave out completed orders and sort newest
 * first, so callers see the latest open order for a table.
 */
using Data.VO.Accounts;
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace Data.DAO.Store
{
    public class FloorPlanDAO : RepositoryBase
    {

        /// <summary>
        /// Loads every floor plan with its floor level fetched in the same query, read-only, so the
        /// entities are not change-tracked.
        /// </summary>
        public async Task<IList<FloorPlanVO>> GetFloorPlan_Tables()
        {
            return await Session.CreateQuery(@"
			FROM FloorPlanVO as floorPlan
            LEFT JOIN FETCH floorPlan.FloorLevel
			").SetReadOnly(true).ListAsync<FloorPlanVO>();
        }
        public async Task<int> GetLastNumber()
        {
            // Projects the highest Number among all floor plans.
            return await Session.QueryOver<FloorPlanVO>().Select(Projections.Max<FloorPlanVO>(o => o.Number)).SingleOrDefaultAsync<int>();
        }
        public async Task<FloorPlanVO.Statuses> GetTableStatus(Guid floorPlanId)
        {
            // Takes Max of Status over the rows with this id, so a single matching row yields its
            // own status.
            return await Session.QueryOver<FloorPlanVO>().Where(o => o.Id == floorPlanId).Select(Projections.Max<FloorPlanVO>(o => o.Status)).SingleOrDefaultAsync<FloorPlanVO.Statuses>();
        }

        /// <summary>
        /// Each row is object[] { Id, Status }. With Interval 500 the window runs from 1000 ms
        /// before now up to now, so a change between two polls is still seen on the next one.
        /// </summary>
        public async Task<IList> GetFloorPlans(double Interval)
        {
            return await Session.CreateQuery(@"
            SELECT floorPlan.Id, floorPlan.Status
			FROM FloorPlanVO as floorPlan
            WHERE
            floorPlan.LastUpdated BETWEEN :lastUpdated AND :now
			").SetReadOnly(true).SetParameter("lastUpdated", DateTime.Now.AddMilliseconds(-Interval * 2)).SetParameter("now", DateTime.Now).ListAsync();
        }

        /// <summary>
        /// Same window as GetFloorPlans, sent through RunHQLAsync; each row also carries
        /// LastUpdated as its third column.
        /// </summary>
        public async Task<IList> GetChangedFloorPlanStatuses(double Interval)
        {
            var parameters = new List<(string name, object value)>
            {
                ("lastUpdated", DateTime.Now.AddMilliseconds(-Interval * 2)),
                ("now", DateTime.Now)
            };

            return await RunHQLAsync(@"
            SELECT floorPlan.Id, floorPlan.Status, floorPlan.LastUpdated
            FROM FloorPlanVO as floorPlan
            WHERE
            floorPlan.LastUpdated BETWEEN :lastUpdated AND :now
            ", parameters);
        }



        public async Task<IList> GetOpenOrderInfoFor(IList<Guid> floorPlanIds)
        {
            // Returns before querying, so no IN clause is built from an empty list.
            if (floorPlanIds == null || floorPlanIds.Count == 0) return new List<object>();

            var parameters = new List<(string name, object value)>
            {
                ("floorPlanIds", floorPlanIds),
                ("status", OrderVO.Statuses.Completed)
            };

            // Each row is object[] { floor plan id, representative English name, order date,
            // number of people }. The left join keeps orders that have no representative, with a
            // null name, and one table can appear once per open order, newest first.
            return await RunHQLAsync(@"
            SELECT ord.FloorPlan.Id, rep.EnglishName, ord.OrderDate, ord.NumberOfPeople
            FROM OrderVO as ord
            LEFT JOIN ord.Representative as rep
            WHERE
            ord.FloorPlan.Id IN (:floorPlanIds)
            AND ord.Status != :status
            ORDER BY ord.CreatedDate DESC
            ", parameters);
        }

        public async Task<(string name, DateTime? OrderDate, int NumberOfPeople)> GetRepresentativeAndOrderDateBy(Guid floorPlanId)
        {
            // SetMaxResults(1) after the newest-first sort keeps only the latest non-completed
            // order, so UniqueResultAsync never sees more than one row.
            OrderVO orderVO = await Session.CreateQuery(@"
            FROM OrderVO as ord
            LEFT JOIN FETCH ord.Representative
            WHERE
            ord.FloorPlan.Id = :floorPlanId
            AND ord.Status != :status
            order by ord.CreatedDate DESC
            ").SetParameter("floorPlanId", floorPlanId)
             .SetParameter("status", OrderVO.Statuses.Completed)
             .SetMaxResults(1)
             .SetReadOnly(true)
             .UniqueResultAsync<OrderVO>();
            // No open order for the table gives (null, null, 0).
            if (orderVO == null) return (null, null, 0);
            return (orderVO.Representative?.EnglishName, orderVO.OrderDate, orderVO.NumberOfPeople);
        }
        public async Task<string> getRepresentativeBy(Guid floorPlanId)
        {
            // Item1 is the representative name from the tuple above; it is null when there is no
            // open order or the order has no representative.
            return (await GetRepresentativeAndOrderDateBy(floorPlanId)).Item1;
        }


        /// <summary>
        /// propertyID must have a value, because .Value throws on null.
        /// </summary>
        public async Task<string> GetPropertyFormNameBy(Guid? propertyID, FloorPlanVO.PropertTypes propertType)
        {
            string propertyForm = string.Empty;
            // Maps the property type to an entity name. The HQL is built only from these fixed
            // names, and any other type returns string.Empty without querying.
            switch (propertType)
            {
                case FloorPlanVO.PropertTypes.Invoice:

                    propertyForm = "InvoicePropertiesVO";
                    break;

                case FloorPlanVO.PropertTypes.Voucher:
                    propertyForm = "VoucherPropertiesVO";
                    break;
                case FloorPlanVO.PropertTypes.Order:
                    propertyForm = "OrderPropertiesVO";
                    break;
                case FloorPlanVO.PropertTypes.MaintenanceContract:
                    propertyForm = "MaintenanceContractPropertyVO";
                    break;
                case FloorPlanVO.PropertTypes.MaintenanceRequest:
                    propertyForm = "MaintenanceRequestPropertyVO";
                    break;
                case FloorPlanVO.PropertTypes.MaintenanceJob:
                    propertyForm = "MaintenanceJobPropertyVO";
                    break;
                case FloorPlanVO.PropertTypes.StockTransfer:
                    propertyForm = "StockTransferPropertyVO";
                    break;
                case FloorPlanVO.PropertTypes.CashUp:
                    propertyForm = "CashUpPropertyVO";
                    break;
                case FloorPlanVO.PropertTypes.ManufacturingProperty:
                    propertyForm = "ManufacturingPropertyVO";
                    break;
                default:
                    return string.Empty;
            }
            string columnName = "EnglishName";
            // Right-to-left mode reads LocalName instead of EnglishName.
            if (AppBaseEntity.RightToLeft)
            {
                columnName = "LocalName";
            }
            return await Session.CreateQuery($@"
            SELECT model.{columnName}
            FROM {propertyForm} as model
            WHERE
                model.Id = :Id
            ").SetParameter("Id", propertyID.Value).SetMaxResults(1).UniqueResultAsync<string>();

        }
        public async Task<CostCenterVO> GetCostCenterByFloorPlan(Guid floorPlanId)
        {
            Guid costCenterId = await Session.CreateQuery(@"
            SELECT floorPlan.CostCenterId
			FROM FloorPlanVO as floorPlan
            WHERE
            floorPlan.Id =:floorPlanId
			").SetReadOnly(true).SetParameter("floorPlanId", floorPlanId).UniqueResultAsync<Guid>();
            // An empty id returns null without running the second query.
            if (costCenterId == Guid.Empty) return null;
            return await Session.CreateQuery(@"
                FROM CostCenterVO as costCenter
                where
                costCenter.Id=:costCenterId
                ").SetParameter("costCenterId", costCenterId).UniqueResultAsync<CostCenterVO>();
        }
        public async Task<FloorPlanVO> getBy(Guid floorId)
        {
            // Returns null when no floor plan has this id.
            return await Session.QueryOver<FloorPlanVO>().Where(o => o.Id == floorId).SingleOrDefaultAsync<FloorPlanVO>();
        }
    }
}
