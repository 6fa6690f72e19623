/*
 * Carries one row of a monthly salary report: an amount, its element, and the employee, together
 * with references to the calculation, element item, or once-off item it came from. It is a plain
 * class, not an AppBaseEntity. ReportElementKinds merges regular allowance and deduction rows with
 * once-off rows into one list, and ReportElementKindDescription turns the kind into localized text
 * through DataHelper.
 */
using Data.VO.Resources;

namespace Data.VO.HR.Salary
{
    public class SalaryMonthlyReportVO
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ReportElementKinds
        {
            [DescriptionResourceKey("SalaryElementVO_ElementKinds_Allowance")]
            Allowance,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_Deduction")]
            Deduction,

            /// <summary>
            /// These once-off kinds reuse the resource keys of SalaryOnceOffVO.Kinds, so both show
            /// the same text.
            /// </summary>
            [DescriptionResourceKey("SalaryElementVO_ElementKinds_OnceOffAllowance")]
            OnceOffAllowance,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_OnceOffDeduction")]
            OnceOffDeduction
        }

        public virtual SalaryCalculatedElementItemVO SalaryCalculatedElementItem { get; set; }
        public virtual SalaryOnceOffItemVO SalaryOnceOffItem { get; set; }
        public virtual SalaryCalculationVO SalaryCalculation { get; set; }
        public virtual HRDictionaryVO Element { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual SalaryElementItemVO SalaryElementItem { get; set; }
        public virtual SalaryOnceOffVO.Kinds SalaryOnceOffKinds { get; set; }
        /// <summary>
        /// Amount starts at 0 until a row is filled.
        /// </summary>
        public virtual decimal Amount { get; set; } = 0;
        public virtual string Note { get; set; }
        public virtual ReportElementKinds ReportElementKind { get; set; }
        public virtual string ReportElementKindDescription
        {
            get => Data.DAO.Commons.DataHelper.GetDescriptionResource(ReportElementKind);
        }
    }
}
