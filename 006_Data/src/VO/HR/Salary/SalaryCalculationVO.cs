/*
 * Represents one salary run: header data such as code, number, month and selection filters, plus
 * the employee lines it produced. Each total property sums the matching figure over
 * SalaryCalcEmployees when that list has any entries. Otherwise it falls back to a backing field
 * that the setter fills, so a run with no lines still reports the totals assigned to it. The
 * mapping stores these totals as columns and owns the employee lines through an inverse
 * one-to-many that cascades every operation and deletes orphans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class SalaryCalculationVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        /// <summary>
        /// Both dates default to today's local date at midnight when the object is created.
        /// </summary>
        public virtual DateTime CalcDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime SalaryMonth { get; set; } = DateTime.Now.Date;
        private decimal _basicSalaryTotal;

        /// <summary>
        /// While lines exist, the total is their sum. For example, lines of 1000 and 1500 give
        /// 2500, whatever the setter last stored. The stored field is used only when the list is
        /// empty.
        /// </summary>
        public virtual decimal BasicSalaryTotal
        {
            get
            {
                if (SalaryCalcEmployees.Count > 0)
                {
                    return SalaryCalcEmployees.Sum(o => o.BasicSalary);
                }
                else
                    return _basicSalaryTotal;
            }
            // Setting the total changes only the fallback field; it never alters the individual
            // lines.
            set
            {
                _basicSalaryTotal = value;

            }
        }

        private decimal _allowanceTotal;

        public virtual decimal AllowanceTotal
        {
            get
            {
                if (SalaryCalcEmployees.Count > 0)
                {
                    return SalaryCalcEmployees.Sum(o => o.AllowanceTotal);
                }
                else
                    return _allowanceTotal;
            }
            set
            {
                _allowanceTotal = value;

            }
        }

        private decimal _deductionTotal;

        public virtual decimal DeductionTotal
        {
            get
            {
                if (SalaryCalcEmployees.Count > 0)
                {
                    return SalaryCalcEmployees.Sum(o => o.DeductionTotal);
                }
                else
                    return _deductionTotal;
            }
            set
            {
                _deductionTotal = value;

            }
        }
        private decimal _onceOffAllowanceTotal;

        public virtual decimal OnceOffAllowanceTotal
        {
            get
            {
                if (SalaryCalcEmployees.Count > 0)
                {
                    return SalaryCalcEmployees.Sum(o => o.OnceOffAllowanceTotal);
                }
                else
                    return _onceOffAllowanceTotal;
            }
            set
            {
                _onceOffAllowanceTotal = value;

            }
        }


        private decimal _onceOffDeductionTotal;

        public virtual decimal OnceOffDeductionTotal
        {
            get
            {
                if (SalaryCalcEmployees.Count > 0)
                {
                    return SalaryCalcEmployees.Sum(o => o.OnceOffDeductionTotal);
                }
                else
                    return _onceOffDeductionTotal;
            }
            set
            {
                _onceOffDeductionTotal = value;

            }
        }

        /// <summary>
        /// Computed from the five totals above and not mapped, so it is never stored. For example,
        /// 2500 + 300 + 0 − (200 + 50) gives 2550.
        /// </summary>
        public virtual decimal NetSalaryTotal
        {
            get { return BasicSalaryTotal + AllowanceTotal + OnceOffAllowanceTotal - (DeductionTotal + OnceOffDeductionTotal); }
        }



        private int _employeeCount = 0;

        /// <summary>
        /// Counts only lines that reference an employee. With three lines and one lacking an
        /// employee, the result is 2. If every line lacks an employee, the result is 0 and the
        /// stored field is not used.
        /// </summary>
        public virtual int EmployeeCount
        {
            get
            {
                if (SalaryCalcEmployees.Count > 0)
                {
                    return SalaryCalcEmployees.Count(o => o.Employee != null);
                }
                else
                    return _employeeCount;
            }
            set
            {
                _employeeCount = value;

            }
        }
        public virtual bool IgnorOnceOffAllowance { get; set; }
        public virtual bool IgnorOnceOffDeduction { get; set; }
        /// <summary>
        /// A new run defaults to including all employees.
        /// </summary>
        public virtual bool CalcAllEmployees { get; set; } = true;

        public virtual string Note { get; set; }
        public virtual Commons.BranchVO Branch { get; set; }
        public virtual HRDictionaryVO Department { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual IList<SalaryCalcEmployeeVO> SalaryCalcEmployees { get; set; } = new List<SalaryCalcEmployeeVO>();
        public virtual bool IsEntryVoucherCreated { get; set; }
        public virtual Accounts.VoucherVO EntryVoucher { get; set; }
    }

    public class SalaryCalculationMap : EntityWithNameAndUserEditedMapping<SalaryCalculationVO>
    {
        public SalaryCalculationMap()
        {
            // Code and Number must each be unique across runs.
            Map(e => e.Code).Unique();
            Map(e => e.Number).Unique();
            Map(e => e.Note);
            Map(e => e.SalaryMonth);
            Map(e => e.CalcDate);
            Map(e => e.BasicSalaryTotal);
            Map(e => e.AllowanceTotal);
            Map(e => e.DeductionTotal);
            Map(e => e.OnceOffAllowanceTotal);
            Map(e => e.OnceOffDeductionTotal);
            Map(e => e.EmployeeCount);
            Map(e => e.IgnorOnceOffAllowance);
            Map(e => e.IgnorOnceOffDeduction);
            Map(e => e.CalcAllEmployees);
            References(x => x.Branch, "Branch").LazyLoad().Cascade.None();
            References(x => x.Department, "Department").LazyLoad().Cascade.None();
            References(x => x.Employee, "Employee").LazyLoad().Cascade.None();
            // Cascade.All means that saving or deleting a run also saves or deletes its entry
            // voucher.
            References(x => x.EntryVoucher, "EntryVoucher").Cascade.All().LazyLoad();
            // The lines are loaded eagerly, in batches of 25 for lazy proxies. Because the
            // association is inverse, each line's own SalaryCalculation reference supplies the
            // foreign key, so a line must point back to its run before it is saved. A line removed
            // from this list is deleted as an orphan.
            HasMany(e => e.SalaryCalcEmployees).KeyColumn("SalaryCalculation").Not.LazyLoad()
                        .Cascade.AllDeleteOrphan().Inverse()
                        .Not.KeyNullable().Not.KeyUpdate()                        
                        .BatchSize(25);
        }
    }

}
