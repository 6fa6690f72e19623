/*
 * Finds the records of one entity type for a selection list by building an HQL query from the
 * type's class name through the shared RepositoryBase.Session. A record matches when its LocalName
 * or EnglishName contains the search text (and its Code, when the type has a Code property), or
 * when its id is in the search's id list; an optional extra clause can narrow the match further.
 * GetBy feeds a single id into the same query and then drops excluded ids in memory. Each small
 * derived class only fixes the entity type, and DocumentTypeService narrows the HR dictionary to
 * one kind by passing a condition.
 */
using System.Collections;
using Data.DAO;
using Data.Search;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;

namespace Data.IndexedObjects
{
    /// <summary>
    /// The records of one entity that a selection list needs: those whose name, or code where the
    /// entity has one, contains the search text, and those whose id the search lists.
    /// </summary>
    public class IndexedObjectServices<T> where T : AppBaseEntity
    {
        /// <summary>
        /// The condition is pasted after the closing parenthesis of the match clause exactly as
        /// given, so it must begin with AND or OR, and every :name it uses must be bound through
        /// parameters.
        /// </summary>
        public static async Task<IEnumerable> GetNeededSearchObjects(ServerSelectSH search, string condition = "", params (string Name, object Value)[] parameters)
        {
            // The Code test is done by reflection on T, and str() turns the code into text so that
            // numeric codes can be matched with LIKE too.
            var hasCode = typeof(T).GetProperty("Code") != null;
            // SearchText is used before Text, and an empty or null text gives '%%', which matches
            // every non-null name. When IdList is null or empty, a list holding only Guid.Empty is
            // bound so that the IN clause always gets at least one value.
            var query = RepositoryBase.Session.CreateQuery($@"
                FROM {typeof(T).Name} as entity
                WHERE (entity.LocalName LIKE :text OR entity.EnglishName LIKE :text {(hasCode ? "OR str(entity.Code) LIKE :text" : "")}
                    OR entity.Id IN (:ids))
                    {condition}")
                .SetParameter("text", "%" + (search.SearchText ?? search.Text ?? "") + "%")
                .SetParameterList("ids", search.IdList?.Count > 0 ? search.IdList : new List<Guid> { Guid.Empty });
            // Binds each extra named value that the condition refers to, after the text and id
            // parameters are already set.
            foreach (var parameter in parameters)
                query.SetParameter(parameter.Name, parameter.Value);
            // The result is the IList<T> returned by ListAsync; GetBy depends on that when it
            // casts the IEnumerable back.
            return await query.ListAsync<T>();
        }

        /// <summary>
        /// The same search for the business lookups, as a typed list: the records whose name or code
        /// contains the text, or whose id is the one given, that meet the condition, less the excluded ids.
        /// </summary>
        public static async Task<IList<T>> GetBy(string text, IList<Guid> excludedIds = null, Guid id = default, string condition = "", params (string Name, object Value)[] parameters)
        {
            // The single id goes in as a one-item IdList, so with the default Guid.Empty only the
            // text decides which rows come back. A null text becomes "", which matches all rows
            // that meet the condition.
            var list = (IList<T>)await GetNeededSearchObjects(new ServerSelectSH { SearchText = text ?? "", IdList = new List<Guid> { id } }, condition, parameters);
            // Exclusion is done in memory after the query has run. For example, if the text
            // matches rows A, B and C and excludedIds holds B, the result is A and C. A null
            // excludedIds returns the list unchanged.
            return excludedIds == null ? list : list.Where(e => !excludedIds.Contains(e.Id)).ToList();
        }
    }

    /// <summary>
    /// These classes add no members; calling a static method through one of them, as in
    /// AccountServices.GetBy, runs the generic query for that entity.
    /// </summary>
    public class AccountServices : IndexedObjectServices<AccountVO> { }
    public class CustomerSupplierServices : IndexedObjectServices<CustomerSupplierVO> { }
    public class RepresentativeServices : IndexedObjectServices<RepresentativeVO> { }
    public class CostCenterService : IndexedObjectServices<CostCenterVO> { }
    public class ProjectServices : IndexedObjectServices<ProjectVO> { }
    public class UserServices : IndexedObjectServices<UserVO> { }
    public class BranchServices : IndexedObjectServices<BranchVO> { }
    public class ItemServices : IndexedObjectServices<VO.Store.ItemVO> { }
    public class BankServices : IndexedObjectServices<BankVO> { }
    public class TaxServices : IndexedObjectServices<TaxVO> { }
    public class VoucherPropertiesServices : IndexedObjectServices<VoucherPropertiesVO> { }
    public class NationalityServices : IndexedObjectServices<NationalityVO> { }
    public class HRDictionaryServices : IndexedObjectServices<VO.HR.HRDictionaryVO> { }
    public class ClassificationServices : IndexedObjectServices<ClassificationVO> { }
}

namespace Data.IndexedObjects.Commons
{
    public class TemplateServices : IndexedObjectServices<TemplateVO> { }
}

namespace Data.IndexedObjects.Store
{
    public class StoreServices : IndexedObjectServices<VO.Store.StoreVO> { }
    public class ItemAttributeServices : IndexedObjectServices<VO.Store.ItemAttributeVO> { }
}

namespace Data.IndexedObjects.StoreModule
{
    public class InvoicePropertiesService : IndexedObjectServices<VO.Store.InvoicePropertiesVO> { }
}

namespace Data.IndexedObjects.RealEstate
{
    public class RealEstateServices : IndexedObjectServices<VO.RealEstate.RealEstateVO> { }
    public class RealEstateTemplateServices : IndexedObjectServices<VO.RealEstate.RealEstateTemplateVO> { }
    public class RealEstateUnitServices : IndexedObjectServices<VO.RealEstate.RealEstateUnitVO> { }
}

namespace Data.IndexedObjects.HR
{
    public class EmployeeServices : IndexedObjectServices<VO.HR.EmployeeVO> { }
}

namespace Data.IndexedObjects.HR.HRCommon
{
    /// <summary>Document types are the HR dictionary entries of that kind.</summary>
    public class DocumentTypeService
    {
        /// <summary>
        /// Runs the shared search over HR dictionary entries with an extra AND clause and binds
        /// :kind to the DocumentType kind, so entries of other kinds never match.
        /// </summary>
        public static Task<IEnumerable> GetNeededSearchObjects(ServerSelectSH search)
            => IndexedObjectServices<VO.HR.HRDictionaryVO>.GetNeededSearchObjects(search, "AND entity.EntityKind = :kind", ("kind", VO.HR.HRDictionaryVO.EntityKinds.DocumentType));
    }
    public class OnceOffCalculationSettingServices : IndexedObjectServices<VO.HR.HRCommon.OnceOffCalculationSettingVO> { }
}

namespace Data.IndexedObjects.HR.Vacation
{
    public class VacationServices : IndexedObjectServices<VO.HR.Vacation.VacationVO> { }
    public class VacationRequestServices : IndexedObjectServices<VO.HR.Vacation.VacationRequestVO> { }
    public class EndOfServiceRequestServices : IndexedObjectServices<VO.HR.HRCommon.EmployeeServiceEndVO> { }
}

namespace Data.IndexedObjects.Maintenance
{
    public class MaintenanceModuleServices : IndexedObjectServices<VO.Maintenance.MaintenanceModuleVO> { }
    public class MaintenanceRequestPropertyServices : IndexedObjectServices<VO.Maintenance.MaintenanceRequestPropertyVO> { }
    public class MaintenanceRequestServices : IndexedObjectServices<VO.Maintenance.MaintenanceRequestVO> { }
}

namespace Data.IndexedObjects.CRM
{
    public class TaskServices : IndexedObjectServices<VO.CRM.TaskVO> { }
}

namespace Data.IndexedObjects.Online
{
    public class WebMenuTypeServices : IndexedObjectServices<VO.Online.WebMenuVO> { }
}
