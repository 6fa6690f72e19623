/*
 * Facade for the floor plan (table layout) that sends each call to a newly created business or DAO
 * object and returns that object's awaited result unchanged. Table layouts, floors, cost centers
 * and order properties go through business classes. Some lookups by table id go straight to
 * OrderDAO or FloorPlanDAO. No state is kept between calls, so the methods can be called in any
 * order. Only getRepresentativeBy builds on another method here, the combined representative and
 * order-date lookup.
 */
namespace FDM.Store
{
    using Business;
    using Business.Accounts;
    using Business.Commons;
    using Business.Store;
    using Data.DAO.Accounts;
    using Data.DAO.Store;
    using Data.VO;
    using Data.VO.Accounts;
    using Data.VO.Commons;
    using Data.VO.Store;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class FloorPlanFDM : FDMBase
    {
        public async Task<IList<Data.VO.Store.FloorPlanVO>> GetFloorPlan_Tables()
        {
            return await new FloorPlanBE().GetFloorPlan_Tables();
        }
        /// <summary>
        /// Passes objectKind to CostCenterBE.GetCostCenterForOrderHeader, so the list returned is
        /// the order-header list for that kind.
        /// </summary>
        public async Task<IList<Data.VO.Accounts.CostCenterVO>> GetCostCenters(CostCenterVO.ObjectKinds objectKind)
        {
            return await new CostCenterBE().GetCostCenterForOrderHeader(objectKind);
        }
        /// <summary>
        /// This overload takes a list. The single-plan overload below takes the same isPerist flag,
        /// which defaults to false and is passed unchanged to FloorPlanBE.
        /// </summary>
        public async Task<String> Persist(IList<FloorPlanVO> floorPlans, bool isPerist = false)
        {
            return await new FloorPlanBE().Persist(floorPlans, isPerist);
        }
        public async Task<String> Persist(FloorPlanVO floorPlan, bool isPerist = false)
        {
            return await new FloorPlanBE().Persist(floorPlan, isPerist);
        }
        /// <summary>
        /// Both floor queries pass an empty string, TemplateVO.Kinds.Floors and false. This one
        /// goes through GetFloorPlanTable_ByBranch, and GetFloors goes through the generic GetBy.
        /// </summary>
        public async Task<IList<TemplateVO>> GetFloorPlanTable_ByBranch()
        {
            return await new TemplateBE().GetFloorPlanTable_ByBranch("", TemplateVO.Kinds.Floors, false);
        }
        public async Task<IList<TemplateVO>> GetFloors()
        {
            return await new TemplateBE().GetBy("", TemplateVO.Kinds.Floors, false);
        }




        public async Task<String> Delete(FloorPlanVO floorPlan)
        {
            return await new FloorPlanBE().Delete(floorPlan);
        }
        //Masaya login oldu ise geriye orderId döner
        public async Task<Guid> GetOrderId_ForTable(Guid floorPlanId)
        {
            // Reads directly from OrderDAO, with no business-layer step in between.
            return await new OrderDAO().GetOrderId_ForTable(floorPlanId);
        }
         
        public async Task<OrderPropertiesVO> GetOrderProperty(OrderVO.OrderTypes orderType, bool isDefault = true, bool isTouchScreen = false)
        {
            return await new OrderPropertiesBE().GetOrderProperty(orderType, isDefault, isTouchScreen);
        }

        //Masanın  adisyonu varsa getirir
        public async Task<OrderVO> GetOrderByFloorId(Guid floorPlanId)
        {
            return await new OrderDAO().GetOrderByFloorPlanId(floorPlanId);
        }
        
        //Masanın statüsünü getirir
        public async Task<FloorPlanVO.Statuses> GetTableStatus(Guid floorPlanId)
        {
            return await new FloorPlanDAO().GetTableStatus(floorPlanId);
        }

        //Masanın statüsünü değiştirir
        public async Task UpdateFloorPlanStatus(FloorPlanVO floorPlan, FloorPlanVO.Statuses status)
        {
            await new FloorPlanBE().UpdateFloorPlanStatus(floorPlan, status);
        }

        //Masa Yeşile düştügunde masayı getirir. (Siparişin masaya bittiğinden emin olduktan sonra yeşile getirir.
        public async Task<IList<FloorPlanVO>> GetFloorPlans(double Interval)
        {
            // Interval is passed to FloorPlanBE unchanged, and the snapshot query below takes the
            // same kind of value.
            return await new FloorPlanBE().GetFloorPlans(Interval);
        }

        //Masanın statüs snapshot'ını getirir.
        public async Task<IList<FloorPlanStatusSnapshot>> GetFloorPlanStatusSnapshots(double Interval)
        {
            return await new FloorPlanBE().GetFloorPlanStatusSnapshots(Interval);
        }

        // floorPlanId için tek DAO çağrısıyla hem RepresentativeName'ı hem de
        // OrderDate'ı (Total Time) alır.
        public async Task<(string Representative, DateTime? OrderDate, int OrderType)> GetRepresentativeAndOrderDateBy(Guid floorPlanId)
        {
            return await new FloorPlanDAO().GetRepresentativeAndOrderDateBy(floorPlanId);
        }

        // Geriye uyumluluk için ince sarmalayıcı.
        public async Task<string> getRepresentativeBy(Guid floorPlanId)
        {
            // Runs the combined lookup and keeps only the representative name, discarding
            // OrderDate and OrderType. Callers that also need the date can call
            // GetRepresentativeAndOrderDateBy once instead of making two lookups.
            var (repName, _, _) = await GetRepresentativeAndOrderDateBy(floorPlanId);
            return repName;
        }

        public async Task<String> GetCostCenterNameBy(Guid costCenterId)
        {
            return await new CostCenterBE().GetCostCenterNameBy(costCenterId);
        }

    }
}
