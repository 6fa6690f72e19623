/*
 * Builds, loads, validates, saves and deletes maintenance requests, and keeps the attached
 * maintenance contract's delivered quantities in step with the request's kinds. New and loaded
 * requests get blank grid rows, which are stripped again before merging. Persisting validates
 * first, then charges the contract, then merges. Deleting gives charged quantities back before
 * merging the request marked deleted. The HasDeductedQuantity flag on each request kind is the
 * shared state that stops a row from being charged or given back twice. The list methods turn flat
 * DAO rows into lightly filled requests by column position.
 */
using System;
using System.Threading.Tasks;
using Data.VO.Maintenance;
using Data.VO.Commons;
using Data.VO.Accounts.Representative;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.RealEstate;
using Business.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using static Business.BEException;

namespace Business.Maintenance
{
    public class MaintenanceRequestBE
    {
        /// <summary>
        /// Each instance owns its own DAO, though several read methods below still create a fresh
        /// MaintenanceRequestDAO for their calls.
        /// </summary>
        MaintenanceRequestDAO _dao = new MaintenanceRequestDAO();
        /// <summary>
        /// Hands out a new business object on every get, so no state, the DAO included, is shared
        /// between callers.
        /// </summary>
        public static MaintenanceRequestBE Instance
        {
            get { return new MaintenanceRequestBE(); }
        }

        /// <summary>
        /// Starts an unsaved request for the given property. Number and code come from
        /// getLastCodeNumber, and then 50 kind rows and one empty item row are added as blank grid
        /// lines. Each kind row has quantity 1 but no kind. Validate later removes these rows,
        /// because it keeps only kinds with a kind and a positive quantity, and items with an item.
        /// </summary>
        public async Task<MaintenanceRequestVO> GetNew(MaintenanceRequestPropertyVO maintenanceRequestProperty)
        {
            MaintenanceRequestVO maintenanceRequest = new MaintenanceRequestVO();
            maintenanceRequest.MaintenanceRequestProperty = maintenanceRequestProperty;
            await getLastCodeNumber(maintenanceRequest);

            maintenanceRequest.RequestKinds = new List<MaintenanceRequestKindVO>();
            for (int i = 0; i < 50; i++)
            {
                maintenanceRequest.RequestKinds.Add(new MaintenanceRequestKindVO
                {
                    Quantity = 1M
                });
            }

            maintenanceRequest.RequestItems = new List<MaintenanceRequestItemVO>();
            maintenanceRequest.RequestItems.Add(new MaintenanceRequestItemVO());
            return maintenanceRequest;
        }

        /// <summary>
        /// Sets Number to one past the property's last number, so a last number of 41 gives 42. The
        /// code starts from the DAO's job code passed through StringLib.GetLastDigit. That call is
        /// repeated while the DAO reports the code as existing, so the loop ends only once it
        /// yields a code not yet stored.
        /// </summary>
        private async Task getLastCodeNumber(MaintenanceRequestVO maintenanceRequest)
        {
            maintenanceRequest.Number = await _dao.GetLastNumber(maintenanceRequest.MaintenanceRequestProperty.Id) + 1;
            maintenanceRequest.Code = await _dao.GetMaintenanceJobCode(maintenanceRequest.MaintenanceRequestProperty.Id);
            maintenanceRequest.Code = StringLib.GetLastDigit(maintenanceRequest.Code);
            while (await _dao.isCodeExist(maintenanceRequest))
            {
                maintenanceRequest.Code = StringLib.GetLastDigit(maintenanceRequest.Code);
            }
        }

        /// <summary>
        /// Loads a stored request and appends one blank item row, giving the editing grid an empty
        /// line. A null item list is replaced by an empty one first, so the append cannot fail.
        /// Validate and Delete drop the blank row again before merging.
        /// </summary>
        public async Task<MaintenanceRequestVO> GetMaintenanceRequestById(Guid maintenanceRequestId)
        {
            MaintenanceRequestVO maintenanceRequest = new MaintenanceRequestVO();
            maintenanceRequest = await new MaintenanceRequestDAO().GetMaintenanceRequestById(maintenanceRequestId);

            if (maintenanceRequest.RequestItems == null || maintenanceRequest.RequestItems.Count == 0)
            {
                maintenanceRequest.RequestItems = new List<MaintenanceRequestItemVO>();
            }

            maintenanceRequest.RequestItems.Add(new MaintenanceRequestItemVO());

            return maintenanceRequest;
        }

        public async Task<string> Delete(MaintenanceRequestVO maintenanceRequest)
        {
            // An already deleted request returns the string "IsDeleted" without touching the
            // contract or the store, so a second Delete gives nothing back twice.
            if (maintenanceRequest.IsDeleted)
            {
                return "IsDeleted";
            }

            // A deletion reason is required. The check comes before RequestReverse, so a rejected
            // delete leaves the contract's quantities unchanged.
            if (string.IsNullOrEmpty(maintenanceRequest.DeletedReason))
            {
                throw new BEException(maintenanceRequest.Code, MessageNumber.NoteIsNull);
            }

            // Gives charged quantities back to the attached contract's kinds in memory before the
            // request is marked deleted and merged.
            RequestReverse(maintenanceRequest);

            // Strips the blank rows added for the grid so they are not merged.
            if (maintenanceRequest.RequestItems != null)
            {
                maintenanceRequest.RequestItems = maintenanceRequest.RequestItems.Where(o => o.Item != null).ToList();
            }

            maintenanceRequest.RequestKinds = maintenanceRequest.RequestKinds.Where(o => o.MaintenanceKind != null).ToList();

            maintenanceRequest.IsDeleted = true;

            return await _dao.MergeAsync(maintenanceRequest);
        }

        /// <summary>
        /// Gives back each request kind's quantity to every contract kind with the same kind id. It
        /// does nothing when there is no contract or no contract kinds. Only rows marked
        /// HasDeductedQuantity are given back, so a quantity that was never deducted is not subtracted.
        /// </summary>
        private void RequestReverse(MaintenanceRequestVO maintenanceRequest)
        {
            if(maintenanceRequest.MaintenanceContract == null || maintenanceRequest.MaintenanceContract.ContractKinds == null)
            {
                return;
            }

            foreach(MaintenanceRequestKindVO maintenanceRequestKind in maintenanceRequest.RequestKinds)
            {
                if(maintenanceRequestKind.MaintenanceKind == null || !maintenanceRequestKind.HasDeductedQuantity)
                {
                    continue;
                }

                // The Any test skips contract kinds with no kind, as the next filter does.
                if (maintenanceRequest.MaintenanceContract.ContractKinds.Any(o => o.MaintenanceKind != null && o.MaintenanceKind.Id == maintenanceRequestKind.MaintenanceKind.Id))
                {
                    // Every matching contract kind is reduced by the full request quantity,
                    // mirroring the charge step. With two matching contract kinds and a request
                    // quantity of 3, each QuantityDelivered drops by 3.
                    Parallel.ForEach(maintenanceRequest.MaintenanceContract.ContractKinds.Where(o => o.MaintenanceKind != null && o.MaintenanceKind.Id == maintenanceRequestKind.MaintenanceKind.Id).ToList(), maintenanceContractKind =>
                    {
                        maintenanceContractKind.QuantityDelivered -= maintenanceRequestKind.Quantity;
                    });
                }
            }
        }

        /// <summary>
        /// Order matters here. Validate throws on bad input before any contract quantity changes.
        /// It also narrows RequestKinds to real rows with back-references, so the charge step only
        /// sees kinds that will be saved.
        /// </summary>
        public async Task<string> Persist(MaintenanceRequestVO maintenanceRequest)
        {
            await validate(maintenanceRequest);
            maintenanceRequest_Contract(maintenanceRequest);
            return await _dao.MergeAsync(maintenanceRequest);
        }

        /// <summary>
        /// Charges the contract only when the request status is Approval. Rows already marked
        /// HasDeductedQuantity are skipped during the charge, so a request saved again after
        /// approval is not charged twice, and those rows stay in what is merged.
        /// </summary>
        private void maintenanceRequest_Contract(MaintenanceRequestVO maintenanceRequest)
        {
            // Nothing is charged unless Status equals MaintenanceContractVO.Statuses.Active and a
            // contract with a kind list is attached. Any other status saves the request with no
            // quantity change.
            if(maintenanceRequest.MaintenanceContract == null || maintenanceRequest.MaintenanceContract.ContractKinds == null || maintenanceRequest.Status != MaintenanceContractVO.Statuses.Active)
            {
                return;
            }

            // ToList takes a snapshot of the uncharged rows, so setting HasDeductedQuantity inside
            // the loop does not alter the sequence being iterated.
            foreach (MaintenanceRequestKindVO maintenanceRequestKind in maintenanceRequest.RequestKinds.Where(o => !o.HasDeductedQuantity).ToList())
            {
                if (maintenanceRequestKind.MaintenanceKind == null)
                {
                    continue;
                }

                foreach (MaintenanceContractKindVO maintenanceContractKind in maintenanceRequest.MaintenanceContract.ContractKinds.Where(o => o.MaintenanceKind != null && o.MaintenanceKind.Id == maintenanceRequestKind.MaintenanceKind.Id).ToList())
                {
                    // A contract kind with less left than the requested quantity (or nothing left)
                    // is skipped, and the remaining kinds are still charged.
                    if (maintenanceContractKind.QuantityLeft < maintenanceRequestKind.Quantity)
                    {
                        continue;
                    }

                    // Every matching contract kind with enough left is charged, not just the
                    // first. With two matching contract kinds each having 5 left and a request
                    // quantity of 2, both QuantityDelivered values rise by 2. The flag is set once
                    // any of them is charged.
                    maintenanceContractKind.QuantityDelivered += maintenanceRequestKind.Quantity;
                    maintenanceRequestKind.HasDeductedQuantity = true;
                }
            }
        }

        /// <summary>
        /// Attaches a contract to the request and rebuilds its kind rows from that contract.
        /// Choosing the contract the request already has (same Id) returns at once, so edited rows
        /// are kept.
        /// </summary>
        public void PopulateMaintenanceContract(ref MaintenanceRequestVO maintenanceRequest, MaintenanceContractVO maintenanceContract)
        {
            if(maintenanceRequest.MaintenanceContract != null && maintenanceRequest.MaintenanceContract.Id == maintenanceContract.Id)
            {
                return;
            }

            // Existing kind rows are cleared before the check below. When no contract kind has
            // quantity left, the request has already lost its rows by the time the exception is
            // thrown.
            maintenanceRequest.RequestKinds.Clear();

            // The contract passed in is itself narrowed to kinds with QuantityLeft above zero, and
            // that same object is then attached to the request.
            maintenanceContract.ContractKinds = maintenanceContract.ContractKinds.Where(o => o.QuantityLeft > 0).ToList();

            if (maintenanceContract.ContractKinds.Count == 0)
            {
                throw new BEException(maintenanceRequest?.Code, MessageNumber.NoMaintenanceContractKindLeft);
            }

            // Customer, companies, element, model and unit are copied from the contract, replacing
            // whatever the request held.
            maintenanceRequest.MaintenanceContract = maintenanceContract;
            maintenanceRequest.Customer = maintenanceContract.Customer;
            maintenanceRequest.InsuranceCompany = maintenanceContract.InsuranceCompany;
            maintenanceRequest.MaintenanceCompany = maintenanceContract.MaintenanceCompany;
            maintenanceRequest.MaintenanceElement = maintenanceContract.MaintenanceElement;
            maintenanceRequest.MaintenanceModel = maintenanceContract.MaintenanceModel;
            maintenanceRequest.RealEstateUnit = maintenanceContract.RealEstateUnit;

            // The list was just cleared, so inserting at an increasing position appends one
            // request kind per remaining contract kind, in the contract's order. Each new row
            // points back to the request.
            int position = 0;
            foreach (MaintenanceContractKindVO maintenanceContractKind in maintenanceContract.ContractKinds)
            {
                MaintenanceRequestKindVO maintenanceRequestKind = new MaintenanceRequestKindVO();
                maintenanceRequestKind.MaintenanceKind = maintenanceContractKind.MaintenanceKind;
                maintenanceRequestKind.MaintenanceRequest = maintenanceRequest;

                if(maintenanceContractKind.QuantityLeft == 0)
                {
                    maintenanceRequestKind.Quantity = 0;
                }
                else
                {
                    maintenanceRequestKind.Quantity = 1;
                }


                maintenanceRequest.RequestKinds.Insert(position++, maintenanceRequestKind);
            }
        }

        /// <summary>
        /// Throws a BEException at the first failed rule. It also normalises the request: blank
        /// kind and item rows are dropped, each remaining row gets its back-reference, and an empty
        /// item list becomes null.
        /// </summary>
        private async Task validate(MaintenanceRequestVO maintenanceRequest)
        {
            if (maintenanceRequest.MaintenanceRequestProperty == null)
            {
                throw new BEException(maintenanceRequest.Code, MessageNumber.PropertyNotSelected);
            }

            if(maintenanceRequest.MaintenanceElement == null)
            {
                throw new BEException(Data.CommonMethods.HelperName.MaintenanceElement, MessageNumber.FieldIsNull);
            }

            if (maintenanceRequest.MaintenanceModel == null)
            {
                throw new BEException(Data.CommonMethods.HelperName.Model, MessageNumber.FieldIsNull);
            }

            if (maintenanceRequest.Customer == null)
            {
                throw new BEException(Data.CommonMethods.HelperName.Client, MessageNumber.FieldIsNull);
            }
            
            if (maintenanceRequest.RequestKinds == null)
            {
                throw new BEException(Data.CommonMethods.HelperName.MaintenanceKind, MessageNumber.FieldIsNull);
            }            

            // The code and number uniqueness checks run against the DAO before any rows are
            // filtered. A Number of 0 is rejected as taken, so the request must already be
            // numbered, as GetNew does.
            if (await _dao.isCodeExist(maintenanceRequest))
            {
                throw new BEException(maintenanceRequest.Code, MessageNumber.NumerExist);
            }
            
            if (maintenanceRequest.Number == 0 || await _dao.isNumberExist(maintenanceRequest))
            {
                throw new BEException(maintenanceRequest.Number.ToString(), MessageNumber.NumerExist);
            }

            // Keeps only rows with a kind and a quantity above zero, which removes GetNew's 50
            // placeholder rows. If nothing is left, the grid is reported empty.
            maintenanceRequest.RequestKinds = maintenanceRequest.RequestKinds.Where(o => o.MaintenanceKind != null && o.Quantity > 0).ToList();

            if (maintenanceRequest.RequestKinds.Count == 0)
            {
                throw new BEException("Kind", MessageNumber.GridIsEmpty);
            }

            // rowNumber counts the kept rows, so "Row: 2" names the second row after filtering,
            // not the second grid line before it.
            int rowNumber = 0;
            foreach (MaintenanceRequestKindVO maintenanceRequestKind in maintenanceRequest.RequestKinds)
            {
                rowNumber++;
                if(maintenanceRequestKind.MaintenanceDefective == null)
                {
                    throw new BEException(Data.CommonMethods.HelperName.MaintenanceDefective, MessageNumber.FieldIsNull);
                }                

                if (maintenanceRequestKind.MaintenancePart == null)
                {
                    throw new BEException(Data.CommonMethods.HelperName.MaintenancePart, MessageNumber.FieldIsNull);
                }

                maintenanceRequestKind.MaintenanceRequest = maintenanceRequest;

                // Weight and the three dimensions must each be above zero only when the property
                // shows them. Otherwise any values pass, zero included.
                if(maintenanceRequest.MaintenanceRequestProperty.ShowWeightAndDimension == CommonVO.ToggleOption.Show)
                {
                    if (maintenanceRequestKind.Weight <= 0)
                    {
                        throw new BEException("Row: " + rowNumber + " \nWeight", MessageNumber.MustBeGreaterThanZero);
                    }

                    if (maintenanceRequestKind.DimensionLength <= 0)
                    {
                        throw new BEException("Row: " + rowNumber + " \nDimension Length", MessageNumber.MustBeGreaterThanZero);
                    }

                    if (maintenanceRequestKind.DimensionWidth <= 0)
                    {
                        throw new BEException("Row: " + rowNumber + " \nDimension Width", MessageNumber.MustBeGreaterThanZero);
                    }

                    if (maintenanceRequestKind.DimensionHeight <= 0)
                    {
                        throw new BEException("Row: " + rowNumber + " \nDimension Height", MessageNumber.MustBeGreaterThanZero);
                    }
                }
            }

            if (maintenanceRequest.RequestItems != null)
            {
                maintenanceRequest.RequestItems = maintenanceRequest.RequestItems.Where(o => o.Item != null).ToList();

                foreach (MaintenanceRequestItemVO maintenanceRequestItem in maintenanceRequest.RequestItems)
                {
                    maintenanceRequestItem.MaintenanceRequest = maintenanceRequest;
                }
            }

            // An item list left empty by the filter is stored as null, and a missing list stays
            // null.
            if(maintenanceRequest.RequestItems != null && maintenanceRequest.RequestItems.Count == 0)
            {
                maintenanceRequest.RequestItems = null;
            }
        }

        /// <summary>
        /// Maps the DAO's flat rows by position: Id, code, the customer's local and English names,
        /// then three cost center columns.
        /// </summary>
        public async Task<IList<MaintenanceRequestVO>> GetMaintenanceRequestsBy_ForSelect(string searchText)
        {
            IList objects = await new MaintenanceRequestDAO().GetMaintenanceRequestsBy_ForSelect(searchText);
            IList<MaintenanceRequestVO> maintenanceRequests = new List<MaintenanceRequestVO>();
            int index = 0;
            foreach (object[] obj in objects)
            {
                index = 0;
                MaintenanceRequestVO maintenanceRequest = new MaintenanceRequestVO();
                maintenanceRequest.Id = (Guid)obj[index++];
                maintenanceRequest.Code = Convert.ToString(obj[index++]);
                
                maintenanceRequest.Customer = new CustomerSupplierVO();
                maintenanceRequest.Customer.LocalName = Convert.ToString(obj[index++]);
                maintenanceRequest.Customer.EnglishName = Convert.ToString(obj[index++]);
                
                maintenanceRequest.CostCenter = new CostCenterVO();
                // CostCenter is always set, but it stays empty when the cost center id column is
                // null. Index then skips all three cost center columns.
                if (obj[index] != null)
                {
                    maintenanceRequest.CostCenter.Id = (Guid)obj[index++];
                    maintenanceRequest.CostCenter.LocalName = Convert.ToString(obj[index++]);
                    maintenanceRequest.CostCenter.EnglishName = Convert.ToString(obj[index++]);
                }
                else
                {
                    index += 3;
                }

                maintenanceRequests.Add(maintenanceRequest);
            }
            return maintenanceRequests;
        }

        /// <summary>
        /// Maps each flat DAO row by fixed position into a summary request, and the layout keeps 25
        /// columns whatever is null. Columns 0 to 5 are Id, Code, RequestDate, Note, IsDeleted and
        /// DeletedReason. Columns 6 to 8 hold the property id and names, 9 priority, 10 status, and
        /// 11 to 13 the customer names and cell phone. Name pairs follow: 14-15 insurance company,
        /// 16-17 maintenance company, 18-19 element, 20-21 model and 22-23 unit, with Total at 24.
        /// </summary>
        public async Task<IList<MaintenanceRequestVO>> GetMaintenanceRequestsBy(DateTime from, DateTime to, int fromCode, int toCode,
            BranchVO branch, string code, CustomerSupplierVO customer, CustomerSupplierVO insuranceCompany, CustomerSupplierVO maintenanceCompany,
            MaintenanceModuleVO maintenanceElement, MaintenanceModuleVO maintenanceModel, RealEstateUnitVO realEstateUnit,
            RentPriceVO.RentalKinds? rentalKind, RepresentativeVO representative, MaintenanceRequestPropertyVO maintenanceRequestProperty,
            MaintenanceContractVO.Statuses? status, MaintenanceRequestVO.Priorities? priority)
        {
            IList objects = await new MaintenanceRequestDAO().GetMaintenanceRequestsBy(from, to, fromCode, toCode, branch, code, customer, insuranceCompany, maintenanceCompany, maintenanceElement, maintenanceModel,
                                                                                       realEstateUnit, rentalKind, representative, maintenanceRequestProperty, status, priority);
            IList<MaintenanceRequestVO> maintenanceRequests = new List<MaintenanceRequestVO>();
            int index = 0;
            foreach (object[] obj in objects)
            {
                index = 0;
                MaintenanceRequestVO maintenanceRequest = new MaintenanceRequestVO();
                maintenanceRequest.Id = (Guid)obj[index++];
                maintenanceRequest.Code = Convert.ToString(obj[index++]);
                maintenanceRequest.RequestDate = Convert.ToDateTime(obj[index++]);
                maintenanceRequest.Note = Convert.ToString(obj[index++]);
                maintenanceRequest.IsDeleted = Convert.ToBoolean(obj[index++]);
                maintenanceRequest.DeletedReason = Convert.ToString(obj[index++]);

                maintenanceRequest.MaintenanceRequestProperty = new MaintenanceRequestPropertyVO();
                maintenanceRequest.MaintenanceRequestProperty.Id = (Guid)obj[index++];
                maintenanceRequest.MaintenanceRequestProperty.LocalName = Convert.ToString(obj[index++]);
                maintenanceRequest.MaintenanceRequestProperty.EnglishName = Convert.ToString(obj[index++]);
                // A null priority leaves Priority at its default, but index still moves past its
                // column so later columns keep their positions.
                if (obj[index] != null)
                {
                    maintenanceRequest.Priority = (MaintenanceRequestVO.Priorities)obj[index++];
                }
                else
                {
                    index++;
                }
                maintenanceRequest.Status = (MaintenanceContractVO.Statuses)obj[index++];

                maintenanceRequest.Customer = new CustomerSupplierVO();
                maintenanceRequest.Customer.LocalName = Convert.ToString(obj[index++]);
                maintenanceRequest.Customer.EnglishName = Convert.ToString(obj[index++]);
                
                maintenanceRequest.Customer.CellPhone = Convert.ToString(obj[index++]);

                // For each optional pair, the first column decides. When it is null, the related
                // object stays null and both columns are skipped, so an absent insurance company
                // still leaves Total at column 24.
                if(obj[index] != null)
                {
                    maintenanceRequest.InsuranceCompany = new CustomerSupplierVO();
                    maintenanceRequest.InsuranceCompany.LocalName = Convert.ToString(obj[index++]);
                    maintenanceRequest.InsuranceCompany.EnglishName = Convert.ToString(obj[index++]);
                }
                else
                {
                    index+=2;
                }

                if (obj[index] != null)
                {
                    maintenanceRequest.MaintenanceCompany = new CustomerSupplierVO();
                    maintenanceRequest.MaintenanceCompany.LocalName = Convert.ToString(obj[index++]);
                    maintenanceRequest.MaintenanceCompany.EnglishName = Convert.ToString(obj[index++]);
                }
                else
                {
                    index += 2;
                }

                if (obj[index] != null)
                {
                    maintenanceRequest.MaintenanceElement = new MaintenanceModuleVO();
                    maintenanceRequest.MaintenanceElement.LocalName = Convert.ToString(obj[index++]);
                    maintenanceRequest.MaintenanceElement.EnglishName = Convert.ToString(obj[index++]);
                }
                else
                {
                    index += 2;
                }

                if (obj[index] != null)
                {
                    maintenanceRequest.MaintenanceModel = new MaintenanceModuleVO();
                    maintenanceRequest.MaintenanceModel.LocalName = Convert.ToString(obj[index++]);
                    maintenanceRequest.MaintenanceModel.EnglishName = Convert.ToString(obj[index++]);
                }
                else
                {
                    index += 2;
                }

                if (obj[index] != null)
                {
                    maintenanceRequest.RealEstateUnit = new RealEstateUnitVO();
                    maintenanceRequest.RealEstateUnit.LocalName = Convert.ToString(obj[index++]);
                    maintenanceRequest.RealEstateUnit.EnglishName = Convert.ToString(obj[index++]);
                }
                else
                {
                    index += 2;
                }

                maintenanceRequest.Total = Convert.ToDecimal(obj[index++]);
                maintenanceRequests.Add(maintenanceRequest);
            }
            return maintenanceRequests;
        }

        /// <summary>Maintenance requests whose code or name contains the text.</summary>
        public async Task<IList<MaintenanceRequestVO>> GetMaintenanceRequestBy(string searchText)
            => await Data.IndexedObjects.IndexedObjectServices<MaintenanceRequestVO>.GetBy(searchText);
    }
}
