/*
 * Stores, deletes and reads floor plans through a FloorPlanDAO. Every save goes through validate,
 * which fills in a missing Number and requires both names, and then either persists or merges the
 * object. Delete hides a floor plan tied to a cost center instead of removing it. The read methods
 * turn raw object[] query rows into FloorPlanVO or FloorPlanStatusSnapshot objects, and the
 * snapshot method adds open order details to occupied floor plans.
 */
using Data.VO.Store;
using System;
using System.Collections;
using System.Linq;
using Data.DAO.Store;
using Data.CommonMethods;
using NHibernate.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Store
{
    public class FloorPlanBE
    {
        FloorPlanDAO _dao = new FloorPlanDAO();
        /// <summary>
        /// Saves each item in order, one after another; a validation failure stops the loop with
        /// the earlier items already saved, and a completed loop returns "OK" instead of the DAO's
        /// return values.
        /// </summary>
        public async Task<string> Persist(IList<FloorPlanVO> floorPlans, bool isPersist = false)
        {
            foreach (var fp in floorPlans)
            {
                await Persist(fp, isPersist);
            }
            return "OK";
        }
        public async Task<string> Persist(FloorPlanVO floorPlan, bool isPersist = false)
        {

            await validate(floorPlan);

            if (isPersist)
            {
                return await _dao.PersistAsync(floorPlan);
            }
            else
            {
                return await _dao.MergeAsync(floorPlan);
            }
        }
        private async Task validate(FloorPlanVO floorPlan)
        {
            // A Number of 0 means none has been assigned, so the next one is the DAO's last number
            // plus one, e.g. a last number of 14 gives 15. This runs before the name check, so a
            // floor plan that fails validation may already have had its Number changed.
            if (floorPlan.Number == 0)
            {
                floorPlan.Number = await _dao.GetLastNumber() + 1;
            }
            if (string.IsNullOrEmpty(floorPlan.LocalName) || string.IsNullOrEmpty(floorPlan.EnglishName))
            {
                throw new BEException("Table Name", BEException.MessageNumber.FieldIsNull);
            }
        }
        public async Task<string> Delete(FloorPlanVO floorPlan)
        {
            // A floor plan with a cost center is only hidden and saved again through Persist,
            // which merges and validates, so its row stays; one without a cost center is deleted.
            if (floorPlan.CostCenterId != Guid.Empty)
            {
                floorPlan.Hide = true;
                return await Persist(floorPlan);
            }
            else
            {
                return await _dao.DeleteAsync(floorPlan);
            }
        }
        public async Task UpdateFloorPlanStatus(FloorPlanVO floorPlan, FloorPlanVO.Statuses status)
        {
            floorPlan.Status = status;
            floorPlan.LastUpdated = DateTime.Now;
            // Each column is written by its own call, and LastUpdated holds local time.
            await _dao.UpdateAsync(floorPlan, nameof(FloorPlanVO.Status), floorPlan.Status);
            await _dao.UpdateAsync(floorPlan, nameof(FloorPlanVO.LastUpdated), floorPlan.LastUpdated);
        }
        public async Task<IList<FloorPlanVO>> GetFloorPlans(double Interval)
        {
            var floorPlansTemp = await _dao.GetFloorPlans(Interval);
            IList<FloorPlanVO> floorPlans = new List<FloorPlanVO>();
            // Each row holds the id at index 0 and the status at index 1; these are the only two
            // fields set on the returned objects.
            foreach (object[] item in floorPlansTemp)
            {
                FloorPlanVO floorPlan = new FloorPlanVO();
                floorPlan.Id = (Guid)item[0];
                floorPlan.Status = (FloorPlanVO.Statuses)item[1];
                floorPlans.Add(floorPlan);
            }



            return floorPlans;
        }
        public async Task<IList<FloorPlanStatusSnapshot>> GetFloorPlanStatusSnapshots(double Interval)
        {
            var floorPlansTemp = await _dao.GetChangedFloorPlanStatuses(Interval);
            IList<FloorPlanStatusSnapshot> snapshots = new List<FloorPlanStatusSnapshot>();

            foreach (object[] item in floorPlansTemp)
            {
                snapshots.Add(new FloorPlanStatusSnapshot
                {
                    FloorPlanId = (Guid)item[0],
                    Status = (FloorPlanVO.Statuses)item[1],
                    LastUpdated = item[2] as DateTime?
                });
            }

            if (snapshots.Count == 0)
                return snapshots;

            var occupiedFloorPlanIds = snapshots
                .Where(o => o.Status == FloorPlanVO.Statuses.Occupied)
                .Select(o => o.FloorPlanId)
                .Distinct()
                .ToList();

            if (occupiedFloorPlanIds.Count == 0)
                return snapshots;

            var openOrderInfoTemp = await _dao.GetOpenOrderInfoFor(occupiedFloorPlanIds);
            var assignedFloorPlanIds = new HashSet<Guid>();
            foreach (object item in openOrderInfoTemp)
            {
                var values = (object[])item;
                var floorPlanId = (Guid)values[0];

                // HashSet.Add returns false for an id already seen, so only the first open-order
                // row per floor plan is used and later rows for the same floor plan are skipped.
                if (!assignedFloorPlanIds.Add(floorPlanId))
                    continue;

                var snapshot = snapshots.FirstOrDefault(o => o.FloorPlanId == floorPlanId);
                if (snapshot == null)
                    continue;

                snapshot.RepresentativeName = values[1] as string;
                snapshot.OrderDate = values[2] as DateTime?;
                snapshot.NumberOfPeople = values[3] == null ? 0 : Convert.ToInt32(values[3]);
            }

            return snapshots;
        }


          public async Task<IList<FloorPlanVO>> GetFloorPlan_Tables()
         {
          var floorPlans = await new FloorPlanDAO().GetFloorPlan_Tables();

          // Each property name is awaited in turn, so all are set before the list is
          // returned.
          foreach (var fp in floorPlans.Where(x => !string.IsNullOrEmpty(x.PropertyFormID) && x.PropertyID != null && x.PropertyID != Guid.Empty))
          {
              fp.PropertyName = await new FloorPlanDAO().GetPropertyFormNameBy(fp.PropertyID, fp.PropertType);
          }

          return floorPlans;
         }
    }
}
