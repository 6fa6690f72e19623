/*
 * Builds, numbers, validates and saves maintenance contracts, together with their optional sales
 * order request, cost centre, amortization entry, kinds and conditions. GetNew and the
 * getFirst/getLast/ById loaders prepare a contract for editing. They make sure an order request
 * exists, or append a blank item row to it. Persist runs a fixed chain: validate, which renumbers,
 * then cost-centre creation, then order clean-up, then amortization, and finally the DAO merge.
 * Blank order rows added while loading are removed in that chain before saving.
 */
using Business.Accounts;
using Business.Commons;
using Business.FixedAsset;
using Business.Store;
using Business.Tools;
using Data.DAO.Maintenance;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.Maintenance.MaintenanceContractVO;

namespace Business.Maintenance
{
    public class MaintenanceContractBE
    {
        MaintenanceContractDAO _dao = new MaintenanceContractDAO();
        /// <summary>
        /// The property is set before numbering because getLastCodeNumber reads its Id. A new
        /// contract has a null Code, so it always gets a fresh number and code. Its installment
        /// list comes from InstallmentBE with 10 passed as the count argument.
        /// </summary>
        public async Task<MaintenanceContractVO> GetNew(MaintenanceContractPropertyVO maintenanceContractProperty, OrderPropertiesVO requestProperty)
        {
            MaintenanceContractVO maintenanceContract = new MaintenanceContractVO();
            maintenanceContract.MaintenanceContractProperty = maintenanceContractProperty;
            await getLastCodeNumber(maintenanceContract);
            await GetNewOrderRequest(maintenanceContract, requestProperty);
            maintenanceContract.InstallmentList = await new InstallmentBE().GetNewEmptyInstallmentList(maintenanceContract, 10);
            return maintenanceContract;

        }

        /// <summary>
        /// Picks the order properties in this order: the caller's, then the contract property's
        /// RequestProperty, then an Item/Sale order property fetched from OrderPropertiesBE.
        /// Whichever is chosen, a new SaleItem order is built from it.
        /// </summary>
        async private Task GetNewOrderRequest(MaintenanceContractVO maintenanceContract, OrderPropertiesVO requestProperty)
        {
            

            if (requestProperty != null)
            {
                maintenanceContract.OrderRequest = await new OrderBE().GetNewOrder(requestProperty, OrderVO.OrderTypes.SaleItem);
            }else if (maintenanceContract.MaintenanceContractProperty != null
                    && maintenanceContract.MaintenanceContractProperty.RequestProperty != null)
            {
                maintenanceContract.OrderRequest = await new OrderBE().GetNewOrder(maintenanceContract.MaintenanceContractProperty.RequestProperty, OrderVO.OrderTypes.SaleItem);

            }
            else
            {
                requestProperty = await new OrderPropertiesBE().GetOrderProperty(OrderVO.OrderTypes.Item, true,false, OrderVO.Kinds.Sale);
                maintenanceContract.OrderRequest = await new OrderBE().GetNewOrder(requestProperty, OrderVO.OrderTypes.SaleItem);
            }
        }
        /// <summary>
        /// Returns null when the property has no contract. Otherwise the order request gets an
        /// extra blank row, using the property's own request settings.
        /// </summary>
        async public Task<MaintenanceContractVO> getLast(Guid maintenanceContractPropertyId)
        {
            MaintenanceContractVO maintenanceContract = await _dao.getLast(maintenanceContractPropertyId);

            if (maintenanceContract == null)
            {
                return null;
            }
            await OrderRequestAddNewRow(maintenanceContract, maintenanceContract.MaintenanceContractProperty.RequestProperty);
            return maintenanceContract;
        }
        async public Task<MaintenanceContractVO> getFirst(Guid maintenanceContractPropertyId)
        {
            MaintenanceContractVO maintenanceContract = await _dao.getFirst(maintenanceContractPropertyId);
            // Like getLast, a missing contract gives null.
            if (maintenanceContract == null)
            {
                return null;
            }
            await OrderRequestAddNewRow(maintenanceContract, maintenanceContract.MaintenanceContractProperty.RequestProperty);
            return maintenanceContract;
        }
        /// <summary>
        /// Unlike getFirst/getLast, this uses the request properties passed in by the caller when
        /// it has to build a new order request.
        /// </summary>
        async public Task<MaintenanceContractVO> GetMaintenanceContractById(Guid maintenanceContractId, OrderPropertiesVO requestProperty)
        {
            MaintenanceContractVO maintenanceContract = await new MaintenanceContractDAO().GetMaintenanceContractById(maintenanceContractId);
            await OrderRequestAddNewRow(maintenanceContract, requestProperty);
            return maintenanceContract;
        }

        /// <summary>
        /// When an order request exists, a blank item is added so that one more line can be
        /// entered. It is linked back to its parent order. ContractOrderRequest_PerPersist later
        /// removes items that still have no Item.
        /// </summary>
        async private Task OrderRequestAddNewRow(MaintenanceContractVO maintenanceContract, OrderPropertiesVO requestProperty)
        {
            if (maintenanceContract.OrderRequest == null)
            {
                await GetNewOrderRequest(maintenanceContract, requestProperty);
            }
            else
            {
                OrderItemVO orderItem = new OrderItemVO();
                orderItem.OrderParent = maintenanceContract.OrderRequest;
                maintenanceContract.OrderRequest.OrderItems.Add(orderItem);
            }
        }
        async public Task<string> Delete(MaintenanceContractVO maintenanceContract)
        {
            return await _dao.DeleteAsync(maintenanceContract);

        }
        /// <summary>
        /// The order matters. validate may reassign Code and Number, and it ensures a Customer.
        /// AutoCreateCostCenter then builds its name from those values. Order and amortization
        /// preparation follow, and everything is merged in one call at the end.
        /// </summary>
        async public Task<string> Persist(MaintenanceContractVO maintenanceContract)
        {
            await validate(maintenanceContract);
            await AutoCreateCostCenter(maintenanceContract);
            await ContractOrderRequest_PerPersist(maintenanceContract);
            await CreateAmortization(maintenanceContract);
            return await _dao.MergeAsync(maintenanceContract);

        }

        /// <summary>
        /// Does nothing when allocation is off or the contract property has no parent amortization.
        /// A child amortization is made only once per contract, and only when ContractValue is
        /// above zero. It covers StartDate to EndDate for the full contract value and posts to the
        /// property's debit and credit accounts.
        /// </summary>
        async private Task CreateAmortization(MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.MaintenanceContractProperty.EnableExpenseAndRevenueAllocation == CommonVO.ToggleOption.No 
                || maintenanceContract.MaintenanceContractProperty.Amortization == null )
            {
                return;
            }
            AmortizationBE beAmortization = new AmortizationBE();
            Data.VO.FixedAsset.AmortizationVO amortizationParent = new Data.VO.FixedAsset.AmortizationVO();

            if (maintenanceContract.ContractValue > 0 && maintenanceContract.Amortization == null)
            {
                amortizationParent = maintenanceContract.MaintenanceContractProperty.Amortization;

                if (amortizationParent == null)
                {
                    amortizationParent = await beAmortization.GetNewAmortization(null);
                    amortizationParent.LocalName = maintenanceContract.LocalName;
                    amortizationParent.EnglishName = maintenanceContract.EnglishName;
                    amortizationParent.NodeType = Data.VO.FixedAsset.AmortizationVO.NodeTypes.Sub;
                    await beAmortization.Persist(amortizationParent);
                    amortizationParent = await beAmortization.GetAmortizationBy(amortizationParent.Code);
                }
                // The child is named from the contract code, so code "15" gives
                // "maintenanceContract Code 15".
                maintenanceContract.Amortization = await beAmortization.GetNewAmortization(amortizationParent);
                maintenanceContract.Amortization.LocalName = "maintenanceContract Code " + maintenanceContract.Code;
                maintenanceContract.Amortization.EnglishName = "maintenanceContract Code " + maintenanceContract.Code;
                maintenanceContract.Amortization.Amount = maintenanceContract.ContractValue;
                maintenanceContract.Amortization.StartingDate = maintenanceContract.StartDate;
                maintenanceContract.Amortization.DepreciateToDate = maintenanceContract.EndDate;
                maintenanceContract.Amortization.FirstDepreciation = maintenanceContract.StartDate;
                maintenanceContract.Amortization.AccountDebit = maintenanceContract.MaintenanceContractProperty.DebitAccount;
                maintenanceContract.Amortization.AccountCredit = maintenanceContract.MaintenanceContractProperty.CreditAccount;
               
                // PrePersist only prepares the amortization; it is saved as part of the contract
                // merge that follows.
                await beAmortization.PrePersist(maintenanceContract.Amortization, null);
            }

        }
        /// <summary>
        /// Only runs for an unsaved contract (empty Id) with no cost centre, and only when the
        /// property enables auto-creation. The name joins code, number and customer name, so code
        /// "7" and number 7 give "7 - 7 - &lt;customer name&gt;". The cost centre is validated here
        /// but saved with the contract.
        /// </summary>
        async private Task AutoCreateCostCenter(MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.CostCenter == null && maintenanceContract.Id == Guid.Empty && maintenanceContract.MaintenanceContractProperty.AutoCreateCostCenter) {

                CostCenterBE costCenterBE = new CostCenterBE();
                maintenanceContract.CostCenter = await costCenterBE.GetNew(maintenanceContract.MaintenanceContractProperty.ParentCostCenter, Data.VO.Accounts.CostCenterVO.ObjectKinds.CostCenter);
                maintenanceContract.CostCenter.LocalName = $"{maintenanceContract.Code} - {maintenanceContract.Number} - {maintenanceContract.Customer.LocalName}";
                maintenanceContract.CostCenter.EnglishName = $"{maintenanceContract.Code} - {maintenanceContract.Number} - {maintenanceContract.Customer.EnglishName}";
                await costCenterBE.validation(maintenanceContract.CostCenter);
            }
        }
        /// <summary>
        /// A new code and number are assigned when any of these holds: the current code exists, is
        /// null, or is "0", or the number is taken. The DAO code check runs before the null test.
        /// Number becomes the property's last number plus one, so 41 becomes 42.
        /// </summary>
        async private Task getLastCodeNumber(MaintenanceContractVO maintenanceContract)
        {
            bool isCodeExistvar = (await _dao.isCodeExist(maintenanceContract) || maintenanceContract.Code == null
                    || string.Equals(maintenanceContract.Code, "0"));

            if (!isCodeExistvar)
            {
                isCodeExistvar = await _dao.isNumberExist(maintenanceContract);
            }

            if (isCodeExistvar)
            {
                maintenanceContract.Number = await _dao.GetLastNumber(maintenanceContract.MaintenanceContractProperty.Id) + 1;
                // The last code for the property is passed through StringLib.GetLastDigit. This
                // repeats while the result is still in use, so the loop ends only on an unused
                // code.
                maintenanceContract.Code = await _dao.GetLastMaintenanceContractCode(maintenanceContract.MaintenanceContractProperty.Id);
                maintenanceContract.Code = StringLib.GetLastDigit(maintenanceContract.Code);
                while (await _dao.isCodeExist(maintenanceContract))
                {
                    maintenanceContract.Code = StringLib.GetLastDigit(maintenanceContract.Code);
                }

            }
        }
        /// <summary>
        /// Blank rows are dropped first. If none remain, OrderRequest is set to null so that no
        /// empty order is saved. Otherwise customer, branch and representative are copied from the
        /// contract.
        /// </summary>
        async private Task ContractOrderRequest_PerPersist(MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.OrderRequest == null) { return; }
            maintenanceContract.OrderRequest.Representative = maintenanceContract.Representative;
            maintenanceContract.OrderRequest.OrderItems = maintenanceContract.OrderRequest.OrderItems.Where(o => o.Item != null).ToList();
            if (maintenanceContract.OrderRequest.OrderItems.Count == 0)
            {
                maintenanceContract.OrderRequest = null;
                return;
            }
            maintenanceContract.OrderRequest.CustomerSupplier = maintenanceContract.Customer;
            maintenanceContract.OrderRequest.Branch = maintenanceContract.Branch;
            maintenanceContract.OrderRequest.AccountClient = maintenanceContract.Customer.Account;
            // A customer with no account of its own falls back to its parent's account.
            if (maintenanceContract.OrderRequest.AccountClient == null)
            {
                maintenanceContract.OrderRequest.AccountClient = maintenanceContract.OrderRequest.CustomerSupplier.Parent.Account;
            }
            if (maintenanceContract.OrderRequest != null && maintenanceContract.OrderRequest.OrderItems.Count > 0)
            {
                OrderBE orderBE = new OrderBE();
                // The order is validated and its unit equivalents are set before the contract
                // merge saves it.
                await orderBE.orderValidation(maintenanceContract.OrderRequest);
                await orderBE.ItemUnitEquivalent(maintenanceContract.OrderRequest);
            }
            else { maintenanceContract.OrderRequest = null; }

        }
        /// <summary>
        /// Replaces the caller's list with the maintenance orders of the contract that are not
        /// cancelled. It throws NoOrders when none are left.
        /// </summary>
        public void GetMaintenanceContractOrders(MaintenanceContractVO maintenanceContract, ref IList<OrderVO> orders)
        {

            orders = maintenanceContract.ContractOrders.
                Where(o => o.MaintenanceOrder != null && o.MaintenanceOrder.Status != OrderVO.Statuses.Canceled).
                Select(o => o.MaintenanceOrder).ToList();

            if (orders.Count == 0)
            {
                throw new BEException(maintenanceContract.Code, BEException.MessageNumber.NoOrders);
            }

        }
        /// <summary>
        /// Customer is checked first because numbering and cost-centre naming depend on it. After
        /// renumbering, the number is checked again, so a clash that remains still throws
        /// NumerExist.
        /// </summary>
        async private Task validate(MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.Customer == null)
                throw new BEException(maintenanceContract.Code, BEException.MessageNumber.AddClient);

            await getLastCodeNumber(maintenanceContract);

            if (await _dao.isNumberExist(maintenanceContract))
            {
                throw new BEException(maintenanceContract.Number.ToString(), BEException.MessageNumber.NumerExist);
            }
            if (maintenanceContract.MaintenanceContractProperty == null)
            {
                throw new BEException(maintenanceContract.Code, BEException.MessageNumber.PropertyNotSelected);
            }
            if (maintenanceContract.OrderRequest != null && maintenanceContract.OrderRequest.UserEdited == null)
            {
                // If nobody is recorded as the order's editor, the current application user is
                // stamped on it.
                maintenanceContract.OrderRequest.UserEdited = Data.AppBaseEntity.Instance.UserCurrentStatic;
            }
            // The installment list is replaced with whatever InstallmentBE.Validation returns.
            maintenanceContract.InstallmentList = await new InstallmentBE().Validation(maintenanceContract.InstallmentList, maintenanceContract);
        }
        async public Task<string> DeleteById(Guid maintenanceContractId)
        {

            // A contract referenced by any request is refused before it is loaded.
            if (await _dao.IsContractHasAnyRequest(maintenanceContractId) > 0) { throw new BEException("", BEException.MessageNumber.CanNOTDeleteHaveDependencies); }

            var maintenanceContract = await _dao.GetMaintenanceContractById(maintenanceContractId);

            return await Delete(maintenanceContract);
        }

        /// <summary>
        /// When the property sets ForceOrder, at least one contract order is required. The order
        /// request is then cleaned the same way as during Persist.
        /// </summary>
        public async Task ValidateForceOrder(MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.MaintenanceContractProperty.ForceOrder)
            {
                if (maintenanceContract.ContractOrders == null || maintenanceContract.ContractOrders.Count == 0)
                {
                    throw new BEException(maintenanceContract.Code, BEException.MessageNumber.NoOrders);
                }
            }
            await ContractOrderRequest_PerPersist(maintenanceContract);
        }

        /// <summary>
        /// The kinds list is created on first use. Adding the same kind twice, matched by Id,
        /// throws NoDuplicate. The new link row points back to the contract.
        /// </summary>
        public void AddMaintenanceContractKind(MaintenanceModuleVO maintenanceKind, ref MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.ContractKinds == null)
            {
                maintenanceContract.ContractKinds = new List<MaintenanceContractKindVO>();
            }
            if (maintenanceContract.ContractKinds.Any(o => o.MaintenanceKind.Id == maintenanceKind.Id))
            {
                throw new BEException(maintenanceContract.Number.ToString(), BEException.MessageNumber.NoDuplicate);
            }
            MaintenanceContractKindVO maintenanceContractKind = new MaintenanceContractKindVO();
            maintenanceContractKind.MaintenanceKind = maintenanceKind;
            maintenanceContractKind.MaintenanceContract =maintenanceContract;
            maintenanceContract.ContractKinds.Add(maintenanceContractKind);

        }
        /// <summary>
        /// It returns "Deleted" even when the item was not in the list.
        /// </summary>
        public string DeleteMaintenanceContractKind(MaintenanceContractKindVO maintenanceContractKind, ref MaintenanceContractVO maintenanceContract)
        {
            maintenanceContract.ContractKinds.Remove(maintenanceContractKind);
            return "Deleted";

        }

        /// <summary>
        /// A condition's note is copied from the template's Name, and the list is created on first
        /// use.
        /// </summary>
        public void AddMaintenanceCondition(TemplateVO template, ref MaintenanceContractVO maintenanceContract)
        {
            ConditionVO maintenanceContractCondition = new ConditionVO();
            maintenanceContractCondition.MaintenanceContract = maintenanceContract;
            maintenanceContractCondition.Note = template.Name;

            if (maintenanceContract.ContractConditions == null)
            {
                maintenanceContract.ContractConditions = new List<ConditionVO>();
            }

            maintenanceContract.ContractConditions.Add(maintenanceContractCondition);
        }


        /// <summary>
        /// EndDate is StartDate plus a fixed day count for the rental kind: 7 weekly, 30 monthly,
        /// 182 semiannual, 365 annual. Any other kind adds 1 day. For a monthly contract, day 1
        /// gives day 31.
        /// </summary>
        public void SetContractEndDate(ref MaintenanceContractVO maintenanceContract)
        {
            int duration = 1;

            switch (maintenanceContract.RentalKind)
            {
                case RentPriceVO.RentalKinds.Semiannual:
                    duration = 182;
                    break;
                case RentPriceVO.RentalKinds.Monthly:
                    duration = 30;
                    break;
                case RentPriceVO.RentalKinds.Weekly:
                    duration = 7;
                    break;
                case RentPriceVO.RentalKinds.Annual:
                    duration = 365;
                    break;
            }

            maintenanceContract.EndDate = maintenanceContract.StartDate.AddDays(duration);

        }




        /// <summary>
        /// This overload removes a condition, not a kind, and like the other overload it always
        /// reports "Deleted".
        /// </summary>
        public string DeleteMaintenanceContractKind(ConditionVO maintenanceContractCondition, ref MaintenanceContractVO maintenanceContract)
        {
            maintenanceContract.ContractConditions.Remove(maintenanceContractCondition);
            return "Deleted";
        }
    }
}
