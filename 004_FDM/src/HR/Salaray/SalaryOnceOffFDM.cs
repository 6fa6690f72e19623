/*
 * Exposes salary once-off records and their items to the UI, creating a fresh SalaryOnceOffBE or
 * SalaryOnceOffDAO on each call, so the class keeps no state. Reads by id or string and record
 * navigation go to the DAO. New records, saving, deleting, searches, multi-item allowance and
 * deduction sets, and Excel import go through the business layer. Navigation and new-record
 * methods all take a Kinds value. The nested Search feeds the same ten filters to both the record
 * search and the item search.
 */
using Business.HR.Salary;
using Data;
using Data.CommonMethods;
using Data.DAO.HR;
using Data.VO.HR;
using Data.VO.HR.Salary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.HR.Salaray
{
    public class SalaryOnceOffFDM : FDMBase
    {
        public class Search : BaseFromToSearchWithEmployee
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public UserVO User { get; set; }

            /// <summary>
            /// Nullable, so the kind filter can be left unset; both searches pass it through as is.
            /// </summary>
            public SalaryOnceOffVO.Kinds? Kind { get; set; }

            public string Note { get; set; }

            /// <summary>
            /// Starts as an empty list, so callers can add user ids without a null check and both
            /// searches receive a list object unless it is reassigned.
            /// </summary>
            public List<Guid> UserIds { get; set; } = new List<Guid>();

            /// <summary>
            /// Passed as the last argument of both searches; the business layer decides how it is
            /// used.
            /// </summary>
            public bool isEffectiveDate { get; set; }
        }

        /// <summary>
        /// حساب الاجر بناءا على اليوميه وهل هتحتسب مع الراتب وسبب الخصم
        /// </summary>
        /// <param name="salaryOnceOffItem">اجر</param>
        /// <param name="salaryOnceOffItem.IsMonthlySalary">هل هيتحتسب مع المرتب</param>
        /// <param name="salaryOnceOffItem.Amount">مبلغ البدل والخصم او قيمة اليومية والعدد</param>
        /// <param name="salaryOnceOffItem.Number">عدد الايام</param>
        /// <param name="salaryOnceOffItem.Due">سبب الخصم</param>
        /// <param name="salaryOnceOffItem.Kind">نوع الضريبة</param>
        public async Task<decimal> AmountCalaculate(SalaryOnceOffItemVO salaryOnceOffItem) => await new SalaryOnceOffBE().AmountCalaculate(salaryOnceOffItem);

        public async Task<SalaryOnceOffVO> GetById(Guid id) => await new SalaryOnceOffDAO().GetBy(id);

        public async Task<string> Delete(SalaryOnceOffVO salaryOnceOff) => await new SalaryOnceOffBE().Delete(salaryOnceOff);

        /// <summary>
        /// Passes From, To, FromCode, ToCode, Kind, the base class's Branch and Employee, Note,
        /// UserIds and isEffectiveDate, in that order, and returns the matching once-off records.
        /// </summary>
        public async Task<IList<SalaryOnceOffVO>> GetSalaryOnceOffListBy(Search search)
        {
            return await new SalaryOnceOffBE().GetSalaryOnceOffListBy(
                search.From,
                search.To,
                search.FromCode,
                search.ToCode,
                search.Kind,
                search.Branch,
                search.Employee,
                search.Note,
                search.UserIds,
                search.isEffectiveDate);
        }

        /// <summary>
        /// Takes the same ten arguments in the same order as GetSalaryOnceOffListBy, but returns
        /// individual item objects instead of the records that contain them.
        /// </summary>
        public async Task<IList<SalaryOnceOffItemVO>> GetByItemSearch(Search search)
        {
            return await new SalaryOnceOffBE().GetByItemSearch(
                search.From,
                search.To,
                search.FromCode,
                search.ToCode,
                search.Kind,
                search.Branch,
                search.Employee,
                search.Note,
                search.UserIds,
                search.isEffectiveDate);
        }

        public async Task<SalaryOnceOffVO> GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds kind) => await new SalaryOnceOffBE().GetNewSalaryOnceOff(kind);

        public async Task<string> Persist(SalaryOnceOffVO salaryOnceOff) => await new SalaryOnceOffBE().Persist(salaryOnceOff);

        /// <summary>
        /// This overload also passes an item list and an employee, so the record and its items
        /// reach the business layer in one call.
        /// </summary>
        public async Task<string> Persist(SalaryOnceOffVO salaryOnceOff, IList<SalaryOnceOffItemVO> salaryOnceOffItemsList, EmployeeVO employee) => await new SalaryOnceOffBE().Persist(salaryOnceOff, salaryOnceOffItemsList, employee);

        /// <summary>
        /// Moves from the given number within one kind and returns the whole record, not just an
        /// id; GetPreviousSalaryOnceOff follows the same pattern.
        /// </summary>
        public async Task<SalaryOnceOffVO> GetNextSalaryOnceOff(int number, SalaryOnceOffVO.Kinds kind) => await new SalaryOnceOffDAO().GetNextSalaryOnceOff(number, kind);

        public async Task<SalaryOnceOffVO> GetFirstSalaryOnceOff(SalaryOnceOffVO.Kinds kind) => await new SalaryOnceOffDAO().GetFirstSalaryOnceOff(kind);

        public async Task<SalaryOnceOffVO> GetPreviousSalaryOnceOff(int number, SalaryOnceOffVO.Kinds kind) => await new SalaryOnceOffDAO().GetPreviousSalaryOnceOff(number, kind);

        public async Task<SalaryOnceOffVO> GetLastSalaryOnceOff(SalaryOnceOffVO.Kinds kind) => await new SalaryOnceOffDAO().GetLastSalaryOnceOff(kind);

        public async Task<SalaryOnceOffVO> GetSalaryOnceOffBy(string str) => await new SalaryOnceOffDAO().GetSalaryOnceOffBy(str);

        /// <summary>
        /// Returns a non-generic ArrayList, so callers must cast each element to its actual type.
        /// </summary>
        public async Task<ArrayList> GetSalaryOnceOffObjects() => await new SalaryOnceOffBE().GetSalaryOnceOffObjects();

        public async Task<SalaryOnceOffVO> GetNewMultipleDeductionsAndAllowances(SalaryOnceOffVO.Kinds kind, IList<SalaryOnceOffItemVO> salaryOnceOffItemsList) => await new SalaryOnceOffBE().GetNewMultipleDeductionsAndAllowances(kind, salaryOnceOffItemsList);

        /// <summary>
        /// Despite its name, this takes an existing record object and an item list rather than a
        /// bare id.
        /// </summary>
        public async Task<SalaryOnceOffVO> GetMultipleDeductionsAndAllowancesById(SalaryOnceOffVO salaryOnceOff, IList<SalaryOnceOffItemVO> salaryOnceOffItemsList) => await new SalaryOnceOffBE().GetMultipleDeductionsAndAllowancesById(salaryOnceOff, salaryOnceOffItemsList);

        /// <summary>
        /// Import Excel Sheet
        /// </summary>
        /// <param name="kind">البدل \ اجازات خاصه</param>
        /// <param name="dataTable">البيانات المراد ادخالها</param>
        /// <param name="excelRecordMessages">الرساله</param>
        public async Task<string> ImportSalaryOnceOff(SalaryOnceOffVO.Kinds kind, DataTable dataTable, ExcelRecordMessages excelRecordMessages) => await new SalaryOnceOffBE().ImportFromExcelSalaryOnceOff(kind, dataTable, excelRecordMessages);
    }
}
