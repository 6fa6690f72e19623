/*
 * Holds one employee's line within a salary calculation: the component amounts, a derived net
 * figure, and links to the parent calculation, once-off items and computed element amounts.
 * SalaryCalculatedElementItemVO stores one computed amount for each salary element item on such a
 * line, and its mapping ties it back to the line.
 */
using System;
using System.Collections.Generic;
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class SalaryCalcEmployeeVO : AppBaseEntity
    {
        public virtual decimal BasicSalary { get; set; }
        public virtual decimal AllowanceTotal { get; set; }
        public virtual decimal DeductionTotal { get; set; }
        public virtual decimal OnceOffAllowanceTotal { get; set; }
        public virtual decimal OnceOffDeductionTotal { get; set; }

        /// <summary>
        /// Derived from the components on every read. For example, 1000 basic + 200 allowance + 50
        /// once-off allowance − (100 deduction + 30 once-off deduction) gives 1120. The empty
        /// setter discards any assigned value, so the figure always follows the components.
        /// </summary>
        public virtual decimal NetSalaryTotal
        {
            get { return BasicSalary + AllowanceTotal + OnceOffAllowanceTotal - (DeductionTotal + OnceOffDeductionTotal); }
            set { }
        }

        public virtual int WorkingDays { get; set; }
        public virtual string Note { get; set; }
        public virtual string Reference { get; set; }
        public virtual DateTime? ServiceEndDate { get; set; }

        /// <summary>
        /// These are initialised to empty lists, so items can be added to a new line without a null
        /// check.
        /// </summary>
        public virtual IList<SalaryOnceOffItemVO> SalaryOnceOffItems { get; set; } = new List<SalaryOnceOffItemVO>();
        public virtual SalaryCalculationVO SalaryCalculation { get; set; }
        public virtual EmployeeVO Employee { get; set; }

        /// <summary>
        /// Each new line creates its own fresh element record rather than sharing one.
        /// </summary>
        public virtual SalaryElementCalcEmployeeVO SalaryElementCalcEmployee { get; set; } =
            new SalaryElementCalcEmployeeVO();

        public virtual IList<SalaryCalculatedElementItemVO> SalaryCalculatedElementItems { get; set; } =
            new List<SalaryCalculatedElementItemVO>();
        
        /// <summary>
        /// Unlike the other collections, this has no initializer and stays null until it is
        /// assigned.
        /// </summary>
        public virtual List<SalaryCalculatedElementItemVO> ElementItemDetails { get; set; }
        
    }

    [Audited]
    public class SalaryCalculatedElementItemVO : AppBaseEntity       
    {
        public virtual decimal Amount { get; set; }
        public virtual string Note { get; set; }
        public virtual SalaryCalcEmployeeVO SalaryCalcEmployee { get; set; }
        public virtual SalaryElementItemVO SalaryElementItem { get; set; }
    }

    /// <summary>
    /// Both references are required. The line reference is indexed and lazy, while the element item
    /// is loaded eagerly with its row. Notes are limited to 520 characters, and rows use the
    /// non-strict read-write cache.
    /// </summary>
    public class SalaryCalculatedElementItemMap : EntityWithNameAndUserEditedMapping<SalaryCalculatedElementItemVO>
    {
        public SalaryCalculatedElementItemMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Amount);
            Map(e => e.Note).Length(520);
            References(x => x.SalaryCalcEmployee, "SalaryCalcEmployee").Index("SalaryCalculated_SalaryCalcEmployee").LazyLoad().Cascade.None().Not.Nullable();
            References(x => x.SalaryElementItem, "SalaryElementItem").Cascade.None().Not.LazyLoad().Not.Nullable();
        }
    }
}
