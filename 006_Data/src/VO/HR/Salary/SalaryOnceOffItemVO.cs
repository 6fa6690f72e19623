/*
 * Holds one employee's line within a once-off allowance or deduction: quantity, amount, element,
 * and links to cost center, project, and calculation records.
 */
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Accounts;
using Data.VO.Construction;
using Data.VO.HR.HRCommon;
using Data.VO.Resources;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class SalaryOnceOffItemVO : AppBaseEntity
    {
        /// <summary>
        /// Quantity defaults to 1, but SalaryOnceOffVO.Total sums only Amount and ignores Quantity.
        /// </summary>
        public virtual decimal Quantity { get; set; } = 1;
        public virtual decimal Amount { get; set; } = 0;
        /// <summary>
        /// Starts false for every new item.
        /// </summary>
        public virtual bool IsCalculated { get; set; } = false;
        public virtual string Note { get; set; }
        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual HRDictionaryVO Element { get; set; }
        public virtual  SalaryCalcEmployeeVO SalaryCalcEmployee { get; set; }
        public virtual OnceOffCalculationSettingVO OnceOffCalculation { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual ProjectVO Project { get; set; }
    }
}
