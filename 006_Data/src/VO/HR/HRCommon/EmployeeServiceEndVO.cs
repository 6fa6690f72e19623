/*
 * Records an employee's end of service: transaction, submission and actual end dates, an amount, a
 * linked once-off salary entry, calculation conditions and the vacation orders deducted from
 * accrued working days. DeductedVacationDays and WorkingDaysBalance are computed in memory from
 * the vacation orders and WorkingDays. The mapping makes Code and Number unique and cascades
 * conditions with the record.
 */
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Data.Mapping;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;

namespace Data.VO.HR.HRCommon
{
    [Audited]
    public class EmployeeServiceEndVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; } 
        public virtual string Note { get; set; }
        public virtual DateTime TransactionDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime SubmissionDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime ActualServiceEndDate { get; set; } = DateTime.Now.Date;
        public virtual decimal Amount { get; set; }
        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }
        public virtual decimal DeductedVacationDays
        {
            // Sums VacationDays over the deducted orders and gives 0 when the list is null.
            get { return DeductedVacationOrders?.Sum(o => o.VacationDays) ?? 0m; }
        }
        public virtual decimal WorkingDays { get; set; }
        /// <summary>
        /// Example: WorkingDays 30 with deducted orders of 5 and 2.5 days gives 7.5 deducted and a
        /// balance of 22.5.
        /// </summary>
        public virtual decimal WorkingDaysBalance => WorkingDays - DeductedVacationDays;
        
        public virtual EmployeeVO Employee { get; set; }
        /// <summary>
        /// Starts with a fresh SignatureBase so it is never null on a new record.
        /// </summary>
        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();
        public virtual OnceOffCalculationSettingVO StatusOnceOffCalculation { get; set; }
        public virtual IList<ConditionVO> Conditions { get; set; }
        public virtual IList<VacationOrderVO> DeductedVacationOrders { get; set; }
    }
    public class EmployeeServiceEndMap : EntityBaseMapping<EmployeeServiceEndVO>
    {
        public EmployeeServiceEndMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index("Code").Unique();
            Map(e => e.Number).Unique();
            Map(e => e.ActualServiceEndDate);
            Map(e => e.SubmissionDate);
            Map(e => e.TransactionDate);
            Map(e => e.Note).Length(750);
            Map(e => e.Amount);
            // Merge cascade copies the state of the attached once-off salary entry into the
            // session when this record is merged.
            References(e => e.SalaryOnceOff).Cascade.Merge();
            References(x => x.Employee, "Employee").Not.LazyLoad().Cascade.None().Not.Nullable().Cascade.Merge();
            References(x => x.StatusOnceOffCalculation, "StatusOnceOffCalculation").Not.LazyLoad().Fetch.Select();
            // Conditions are owned by the EmployeeServiceEnd key and deleted when removed or when
            // the record is deleted.
            HasMany(e => e.Conditions).KeyColumn("EmployeeServiceEnd").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().BatchSize(25);
        }
    }
}
