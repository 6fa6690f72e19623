/*
 * Routes a lookup request to the data service that serves its reference name and returns that
 * service's results as a non-generic IEnumerable. The name is matched case-sensitively and exactly
 * against fixed string cases. Most cases pass the whole ServerSelectSH to a static
 * GetNeededSearchObjects, which does any filtering. Setting and AccountTypes instead deserialize
 * binary data from a service into VO types, and Location goes through the business-layer
 * LocationBE.
 */
using Business;
using Business.Accounts;
using Business.Online;
using Business.RealEstate;
using Data;
using Data.Search;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Commons;

public partial class ServerSelectBE
{
    public async Task<IList<T>> Call<T>() where T : AppBaseEntity, new()
    {
        return null;
    }

    /// <summary>
    /// Callers must handle a null result. A name with no matching case, including a null
    /// ReferenceName (which matches no case label), skips the switch and reaches the final return
    /// null.
    /// </summary>
    public async Task<IEnumerable> Call(ServerSelectSH search)
    {
        switch (search.ReferenceName)
        {
            case "Setting":
                // Uses only search.CompanyId. The raw settings for that company are turned into
                // SettingVO objects by BinaryConvertion, so no other search field narrows the
                // result.
                return BinaryConvertion.Deserialize<Data.VO.Other.SettingVO>(await new Data.CustomerSupplierSettingServices().GetByCompany(search.CompanyId));

            case "Location":
                // Ignores every field of search and returns whatever LocationBE.Get yields.
                return await new Business.LocationBE().Get();

            case "Accounts":
                return await Data.IndexedObjects.AccountServices.GetNeededSearchObjects(search);

            case "AccountTypes":
                // The name AccountTypes is answered with every currency from
                // CurrenciesService.GetAll, deserialized as CurrencyVO, with no filtering from
                // search.
                return BinaryConvertion.Deserialize<Data.VO.Accounts.CurrencyVO>(await new Data.CurrenciesService().GetAll());

            case "CostCenters":
                {
                    // CostCenters is served by CustomerSupplierServices, while CostCenterExtended
                    // below uses CostCenterService. Changing one mapping does not change the
                    // other.
                    return await Data.IndexedObjects.CustomerSupplierServices.GetNeededSearchObjects(search);

                }

            case "RepresentativesExtended":
                return await Data.IndexedObjects.RepresentativeServices.GetNeededSearchObjects(search);

            case "CostCenterExtended":
                return await Data.IndexedObjects.CostCenterService.GetNeededSearchObjects(search);

            case "Projects":
                return await Data.IndexedObjects.ProjectServices.GetNeededSearchObjects(search);

            case "Sources":
                // Sources is served by UserServices.
                return await Data.IndexedObjects.UserServices.GetNeededSearchObjects(search);

            case "Mediums":
                // Mediums is served by the common TemplateServices.
                return await Data.IndexedObjects.Commons.TemplateServices.GetNeededSearchObjects(search);

            case "Branch":
                return await Data.IndexedObjects.BranchServices.GetNeededSearchObjects(search);

            case "Stores":
                return await Data.IndexedObjects.Store.StoreServices.GetNeededSearchObjects(search);

            case "ItemAttribute":
                return await Data.IndexedObjects.Store.ItemAttributeServices.GetNeededSearchObjects(search);

            case "Items":
                return await Data.IndexedObjects.ItemServices.GetNeededSearchObjects(search);

            case "Bank":
                return await Data.IndexedObjects.BankServices.GetNeededSearchObjects(search);

            case "Tax":
                return await Data.IndexedObjects.TaxServices.GetNeededSearchObjects(search);

            case "VoucherProperty":
                return await Data.IndexedObjects.VoucherPropertiesServices.GetNeededSearchObjects(search);

            case "InvoiceProperties":
                return await Data.IndexedObjects.StoreModule.InvoicePropertiesService.GetNeededSearchObjects(search);

            case "Buildings":
                return await Data.IndexedObjects.RealEstate.RealEstateServices.GetNeededSearchObjects(search);

            case "UnitTemplate":
                return await Data.IndexedObjects.RealEstate.RealEstateTemplateServices.GetNeededSearchObjects(search);

            case "Nationality":
                return await Data.IndexedObjects.NationalityServices.GetNeededSearchObjects(search);

            case "Units":
                return await Data.IndexedObjects.RealEstate.RealEstateUnitServices.GetNeededSearchObjects(search);

            case "HRDictionary":
                return await Data.IndexedObjects.HRDictionaryServices.GetNeededSearchObjects(search);

            case "EmployeeParhams":
                // The key must be spelled EmployeeParhams exactly as written here for employee
                // results to be returned.
                return await Data.IndexedObjects.HR.EmployeeServices.GetNeededSearchObjects(search);

            case "DocumentType":
                return await Data.IndexedObjects.HR.HRCommon.DocumentTypeService.GetNeededSearchObjects(search);

            case "TechnicianModule":
                return await Data.IndexedObjects.Maintenance.MaintenanceModuleServices.GetNeededSearchObjects(search);

            case "TechnicianProperty":
                return await Data.IndexedObjects.Maintenance.MaintenanceRequestPropertyServices.GetNeededSearchObjects(search);

            // These three Technician keys map to three different maintenance services: modules,
            // request properties and requests.
            case "TechnicianChanges":
                return await Data.IndexedObjects.Maintenance.MaintenanceRequestServices.GetNeededSearchObjects(search);


            case "CreditsAndLoanActivity":
                return await Data.IndexedObjects.ClassificationServices.GetNeededSearchObjects(search);
            // Both VacationHoursContract and VacationRequest fall through to VacationServices,
            // while the half-pay and end-of-service requests below use their own services.
            case "VacationHoursContract":
            case "VacationRequest":
                return await Data.IndexedObjects.HR.Vacation.VacationServices.GetNeededSearchObjects(search);
            case "VacationHalfPayRequest":
                return await Data.IndexedObjects.HR.Vacation.VacationRequestServices.GetNeededSearchObjects(search);
            case "VacationEndOfServiceRequest":
                return await Data.IndexedObjects.HR.Vacation.EndOfServiceRequestServices.GetNeededSearchObjects(search);
            case "OnceOffSetting":
                return await Data.IndexedObjects.HR.HRCommon.OnceOffCalculationSettingServices.GetNeededSearchObjects(search);

            case "Tasks":
                return await Data.IndexedObjects.CRM.TaskServices.GetNeededSearchObjects(search);

            case "Menu":
                // Menu is the last known key. Any other name falls out of the switch.
                return await Data.IndexedObjects.Online.WebMenuTypeServices.GetNeededSearchObjects(search);
        }
        // Reached for unknown names.
        return null;
    }
}
