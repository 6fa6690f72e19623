/*
 * Manages HR dictionary entries of several kinds, among them departments, allowances, deductions,
 * loan and credit categories and once-off elements, and stores them through HRDictionaryDAO.
 * Persist runs validation first, which can rewrite the basic-salary flags and prune once-off rows.
 * It then numbers new entries, attaches a cost center to departments and merges the result. A
 * default basic-salary allowance coded "bs01" is created on demand and cannot be deleted. The
 * lookups either map raw query rows, append unsaved fixed entries to search results, or step
 * through the records of one kind ordered by Number.
 */
using Business.HR.Salary;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.VO.Accounts;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.HR;

public class HRDictionaryBE
{
    Data.DAO.HR.HRDictionaryDAO _dao;

    public HRDictionaryBE()
    {
        _dao = new Data.DAO.HR.HRDictionaryDAO();
    }

    /// <summary>
    /// Builds an unsaved entry whose Number comes from the DAO's GetLastNumber for the kind and
    /// whose Code is that number as text, so 17 gives "17". A department also gets one empty
    /// once-off calculation row.
    /// </summary>
    public async Task<HRDictionaryVO> getNewHRDictionary(HRDictionaryVO.EntityKinds entityKind)
    {
        HRDictionaryVO hRDictionary = new HRDictionaryVO();
        hRDictionary.Number = await _dao.GetLastNumber(entityKind);
        hRDictionary.Code = hRDictionary.Number.ToString();
        hRDictionary.EntityKind = entityKind;
        if (hRDictionary.EntityKind == HRDictionaryVO.EntityKinds.Department)
        {
            hRDictionary.OnceOffCalculationEmployees = new List<OnceOffCalculationEmployeeVO>();
            OnceOffCalculationEmployeeVO onceOffCalculationEmployee = new OnceOffCalculationEmployeeVO()
            {
            };
            hRDictionary.OnceOffCalculationEmployees.Add(onceOffCalculationEmployee);
        }
        return hRDictionary;
    }


    /// <summary>
    /// If nothing comes back, or any row is not a basic-salary element, the default basic salary is
    /// ensured through SalaryElementBE. The same query then runs again, and its rows are returned
    /// as they are.
    /// </summary>
    public async Task<IList<HRDictionaryVO>> GetBy(HRDictionaryVO.EntityKinds kind, string code)
    {
        IList<HRDictionaryVO> basicSalaries = await _dao.GetBy(kind, code);

        if (basicSalaries.Count == 0 || basicSalaries.Any(o => o.SalaryElementKind != HRDictionaryVO.SalaryElementKinds.BasicSaraly))
        {
            await new SalaryElementBE().CreateBasicSalary();
            basicSalaries = await _dao.GetBy(kind, code);
        }
        return basicSalaries;
    }

    /// <summary>
    /// Each raw row is an object array in the order Id, Code, EnglishName, LocalName, parent Id.
    /// </summary>
    public async Task<IList<HRDictionaryVO>> GetBy(HRDictionaryVO.EntityKinds kind)
    {
        IList query1 = await _dao.GetBy(kind);
        IList<HRDictionaryVO> result = new List<HRDictionaryVO>();

        foreach (object[] obj in query1)
        {
            // The counter walks the columns, so after the four named fields it points at index 4,
            // the parent Id. The parent is set only when that column is non-null, and it carries
            // just its Id.
            int i = 0;
            HRDictionaryVO department = new()
            {
                Id = (Guid)obj[i++],
                Code = Convert.ToString(obj[i++]),
                EnglishName = Convert.ToString(obj[i++]),
                LocalName = Convert.ToString(obj[i++]),
            };

            if (obj[i] != null)
            {
                department.Parent = new HRDictionaryVO()
                {
                    Id = (Guid)obj[i],
                };
            }

            result.Add(department);
        }
        return result;
    }
    /// <summary>
    /// Validation comes first because it may change SalaryElementKind, IsDefault and IsBasicSalary,
    /// and it can throw before a number is taken or a cost center is built. Only new entries (Id
    /// empty) take a fresh Number. The cost center is attached before MergeAsync so it is part of
    /// the object being merged.
    /// </summary>
    public async Task<string> Persist(HRDictionaryVO instanse)
    {
        await validation(instanse);

        if (instanse.Id == Guid.Empty)
            instanse.Number = await _dao.GetLastNumber(instanse.EntityKind);

        await createDepartmentCostCenter(instanse);
        return await _dao.MergeAsync(instanse);

    }

    /// <summary>
    /// Only a department that has no main cost center gets one. CostCenterBE.GetNew builds it under
    /// the parent department's main cost center, or under none when there is no parent. It takes
    /// the department's names and type Sub, is checked by CostCenterBE.validation and is attached
    /// to the entry rather than saved here.
    /// </summary>
    private async Task createDepartmentCostCenter(HRDictionaryVO instanse)
    {
        if (instanse.EntityKind == HRDictionaryVO.EntityKinds.Department && instanse.CostCenterMain == null)
        {
            Data.VO.Accounts.CostCenterVO parrent = null;
            if (instanse.Parent != null)
            {
                parrent = instanse.Parent.CostCenterMain;
            }
            Business.Accounts.CostCenterBE costCenterBE = new Business.Accounts.CostCenterBE();
            Data.VO.Accounts.CostCenterVO costCenter = await costCenterBE.GetNew(parrent, CostCenterVO.ObjectKinds.CostCenter);
            costCenter.LocalName = instanse.LocalName;
            costCenter.EnglishName = instanse.EnglishName;
            costCenter.Type = CostCenterVO.NodeTypes.Sub;
            await costCenterBE.validation(costCenter);
            instanse.CostCenterMain = costCenter;
        }
    }

    async Task validation(HRDictionaryVO instanse)
    {
        // An entry that names itself as its own parent is rejected.
        if (instanse.Parent != null && instanse.Id == instanse.Parent.Id)
        {
            throw new BEException(instanse.Code, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
        }

        // These four kinds need an Account unless they are the basic salary. A Deduction without
        // an Account throws FieldIsNull, but the "bs01" basic salary passes without one.
        if (instanse.EntityKind == HRDictionaryVO.EntityKinds.Allowance ||
            instanse.EntityKind == HRDictionaryVO.EntityKinds.Deduction ||
            instanse.EntityKind == HRDictionaryVO.EntityKinds.LoanCategory ||
            instanse.EntityKind == HRDictionaryVO.EntityKinds.CreditCategory)
        {
            if (instanse.SalaryElementKind != HRDictionaryVO.SalaryElementKinds.BasicSaraly && instanse.Account == null)
                throw new BEException(instanse.Code, BEException.MessageNumber.FieldIsNull);
        }


        if (string.IsNullOrEmpty(instanse.Name))
            throw new BEException(instanse.Name, BEException.MessageNumber.FieldIsNull);

        // The exact code "bs01" with the basic-salary kind is promoted to the default basic
        // salary. IsBasicSalary on its own forces the kind. Only one default basic salary may
        // exist, as checked by IsDefaultExist.
        if (instanse.SalaryElementKind == HRDictionaryVO.SalaryElementKinds.BasicSaraly
                && instanse.Code.Equals("bs01"))
        {
            instanse.IsDefault = true;
            instanse.IsBasicSalary = true;
        }
        if (instanse.IsBasicSalary)
        {
            instanse.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.BasicSaraly;
        }
        if (instanse.IsDefault && instanse.IsBasicSalary)
        {
            instanse.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.BasicSaraly;
            if (await _dao.IsDefaultExist(instanse))
                throw new BEException(instanse.Code, BEException.MessageNumber.OnlyOneIsDefault);

        }

        // Rows without a setting are dropped, duplicates are removed by the row type's equality,
        // and each remaining row points back to this entry as its Department. For example, three
        // rows where one has no setting and the other two are equal leave a single row.
        if (instanse.OnceOffCalculationEmployees != null
            && instanse.OnceOffCalculationEmployees.Count > 0)
        {
            instanse.OnceOffCalculationEmployees =
                    instanse.OnceOffCalculationEmployees.Where(o => o.OnceOffCalculationSetting != null)
                    .ToList();
            instanse.OnceOffCalculationEmployees =
                    instanse.OnceOffCalculationEmployees.Distinct().ToList();

            foreach (OnceOffCalculationEmployeeVO onceOffCalculationEmployee in instanse.OnceOffCalculationEmployees)
            {
                onceOffCalculationEmployee.Department = instanse;
            }
        }
    }

    /// <summary>
    /// Only a default basic salary is blocked. Every other entry goes straight to DeleteAsync.
    /// </summary>
    public async Task<string> Delete(HRDictionaryVO instanse)
    {
        if (instanse.SalaryElementKind == HRDictionaryVO.SalaryElementKinds.BasicSaraly
            && instanse.IsDefault)
        {
            throw new BEException(instanse.Code, BEException.MessageNumber.CanNOTDeleteDefaultProperty);
        }
       
        return await _dao.DeleteAsync(instanse);
    }

    /// <summary>
    /// Returns at once if the DAO reports that a basic salary exists. Otherwise the entry goes
    /// through Persist, so validation sees code "bs01" with the basic-salary kind, sets
    /// IsBasicSalary, skips the Account check and runs the single-default check.
    /// </summary>
    public async Task CreateBasicSalary()
    {

        if (await _dao.isBasicSaralyExist())
            return;

        HRDictionaryVO instanse = new HRDictionaryVO();
        instanse.Code = "bs01";
        instanse.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.BasicSaraly;
        instanse.IsDefault = true;
        instanse.NodeType = AccountVO.NodeTypes.Main;
        instanse.EntityKind = HRDictionaryVO.EntityKinds.Allowance;
        instanse.LocalName = "الراتب الاساسي";
        instanse.EnglishName = "Basic Saraly";
        instanse.Amount = 1;
        await Persist(instanse);
    }

    /// <summary>
    /// A null or empty entityKinds list falls back to entityKind alone. Unsaved entries follow the
    /// DAO rows: "Quantity01" when addFormulaQuantity is true, four end-of-service entries when
    /// type is EndOfService, and "Days Of The Month" for any other type. A null type adds none of
    /// these. For example, addFormulaQuantity true with EndOfService gives the DAO rows plus five
    /// entries.
    /// </summary>
    public async Task<IList<HRDictionaryVO>> GetBy(string code, HRDictionaryVO.EntityKinds entityKind, AccountVO.NodeTypes nodeType, bool addFormulaQuantity = false, OnceOffCalculationSettingVO.Types? type = null, List<HRDictionaryVO.EntityKinds> entityKinds = null)
    {
        if (entityKinds == null || entityKinds.Count == 0)
            entityKinds = new List<HRDictionaryVO.EntityKinds>() { entityKind };
        IList<HRDictionaryVO> result = await new HRDictionaryDAO().GetBy(code, entityKinds, nodeType);
        if (addFormulaQuantity)
        {
            // Each appended entry is default, has node type Main and amount 1, and takes the
            // requested entityKind.
            HRDictionaryVO instanse = new HRDictionaryVO();
            instanse.Code = "Quantity01";
            instanse.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.None;
            instanse.IsDefault = true;
            instanse.NodeType = AccountVO.NodeTypes.Main;
            instanse.EntityKind = entityKind;
            instanse.LocalName = "الكمية";
            instanse.EnglishName = "Quantity";
            instanse.Amount = 1;

            result.Add(instanse);
        }
        if (type.HasValue && type.Value == OnceOffCalculationSettingVO.Types.EndOfService)
        {
            HRDictionaryVO instanse = new HRDictionaryVO();
            instanse.Code = "EndOfServiceDate";
            instanse.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.None;
            instanse.IsDefault = true;
            instanse.NodeType = AccountVO.NodeTypes.Main;
            instanse.EntityKind = entityKind;
            instanse.LocalName = "تاريخ نهاية الخدمة";
            instanse.EnglishName = "End Of Service Date";
            instanse.Amount = 1;
            result.Add(instanse);

            HRDictionaryVO instanse0 = new HRDictionaryVO();
            instanse0.Code = "WorkingDays";
            instanse0.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.None;
            instanse0.IsDefault = true;
            instanse0.NodeType = AccountVO.NodeTypes.Main;
            instanse0.EntityKind = entityKind;
            instanse0.LocalName = "أيام العمل (نهاية الخدمة)";
            instanse0.EnglishName = "Working Days (End Of Service)";
            instanse0.Amount = 1;
            result.Add(instanse0);

            HRDictionaryVO instanse1 = new HRDictionaryVO();
            instanse1.Code = "DeductedDays";
            instanse1.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.None;
            instanse1.IsDefault = true;
            instanse1.NodeType = AccountVO.NodeTypes.Main;
            instanse1.EntityKind = entityKind;
            instanse1.LocalName = "الأيام المخصومة (نهاية الخدمة)";
            instanse1.EnglishName = "Deducted Days (End Of Service)";
            instanse1.Amount = 1;
            result.Add(instanse1);

            HRDictionaryVO instanse2 = new HRDictionaryVO();
            instanse2.Code = "JoiningDate";
            instanse2.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.None;
            instanse2.IsDefault = true;
            instanse2.NodeType = AccountVO.NodeTypes.Main;
            instanse2.EntityKind = entityKind;
            instanse2.LocalName = "تاريخ الالتحاق (نهاية الخدمة)";
            instanse2.EnglishName = "Joining Date (End Of Service)";
            instanse2.Amount = 1;
            result.Add(instanse2);

        }
        if (type.HasValue && type.Value != OnceOffCalculationSettingVO.Types.EndOfService)
        {
            HRDictionaryVO instanse = new HRDictionaryVO();
            instanse.Code = "Days Of The Month";
            instanse.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.None;
            instanse.IsDefault = true;
            instanse.NodeType = AccountVO.NodeTypes.Main;
            instanse.EntityKind = entityKind;
            instanse.LocalName = "أيام الشهر";
            instanse.EnglishName = "Days Of The Month";
            instanse.Amount = 1;
            result.Add(instanse);

        }

        return result;
    }
    /// <summary>
    /// Each of these navigation methods limits the search to one kind by writing the enum name into
    /// the where text and orders by Number, returning the Id it finds. GetPrevious and GetNext step
    /// from the given entry's Number.
    /// </summary>
    public async Task<Guid> GetFirst(HRDictionaryVO.EntityKinds entityKind)
    {
        string whereCondition = $"entity.EntityKind = '{entityKind.ToString()}'";
        return await _dao.GetFirst<HRDictionaryVO>(whereCondition, "", "Number");
    }

    public async Task<Guid> GetPrevious(HRDictionaryVO hRDictionary)
    {
        string whereCondition = $"entity.EntityKind = '{hRDictionary.EntityKind.ToString()}'";
        return await _dao.GetPrevious<HRDictionaryVO>(hRDictionary.Number, whereCondition, "", "Number");
    }
    public async Task<Guid> GetNext(HRDictionaryVO hRDictionary)
    {
        string whereCondition = $"entity.EntityKind = '{hRDictionary.EntityKind.ToString()}'";
        return await _dao.GetNext<HRDictionaryVO>(hRDictionary.Number, whereCondition, "", "Number");
    }

    public async Task<Guid> GetLast(HRDictionaryVO.EntityKinds entityKind)
    {
        string whereCondition = $"entity.EntityKind = '{entityKind.ToString()}'";
        return await _dao.GetLast<HRDictionaryVO>(whereCondition, "", "Number");
    }


    /// <summary>
    /// HR dictionary entries whose code or name contains the text; with a once-off calculation type,
    /// only the once-off elements of its kind (deduction or allowance). Entries have no cleared mark,
    /// so both searchClearedItems values list them all.
    /// </summary>
    public async Task<IList<HRDictionaryVO>> GetHrDictionaryBy(string searchText, OnceOffCalculationSettingVO.Types? type, Data.VO.Commons.SearchClearedItems searchClearedItems = Data.VO.Commons.SearchClearedItems.Show)
    {
        if (type == null)
            return await Data.IndexedObjects.IndexedObjectServices<HRDictionaryVO>.GetBy(searchText);
        // The kind comes from a temporary OnceOffCalculationSettingVO that works out its
        // EntityKind from Type. A deduction maps to OnceOffDeduction and anything else to
        // OnceOffAllowance, and the kind is passed as a named query parameter.
        var kind = new OnceOffCalculationSettingVO { Type = type.Value }.EntityKind == OnceOffCalculationSettingVO.EntityKinds.Deduction
            ? HRDictionaryVO.EntityKinds.OnceOffDeduction : HRDictionaryVO.EntityKinds.OnceOffAllowance;
        return await Data.IndexedObjects.IndexedObjectServices<HRDictionaryVO>.GetBy(searchText, condition: "AND entity.EntityKind = :kind", parameters: ("kind", kind));
    }
}
