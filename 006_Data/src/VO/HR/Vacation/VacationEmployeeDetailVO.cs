/*
 * Audited per-employee vacation calculation line, together with its mapping. Each row records the
 * period, the day counts and the daily accrual rate for one employee, and belongs to one
 * VacationEmployeeVO that loads these lines through its own collection.
 */
using Data.DAO.Commons;
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class VacationEmployeeDetailVO : AppBaseEntity
    {
        public virtual DateTime CalculateFrom { get; set; }
        /// <summary>
        /// Defaults to the current date and time, with the time of day included, while
        /// CalculateFrom defaults to DateTime.MinValue.
        /// </summary>
        public virtual DateTime CalculateTo { get; set; } = DateTime.Now;

        public virtual decimal VacationDays { get; set; }
        public virtual int CalculationDays { get; set; }
        public virtual decimal VacationDaysPerDay { get; set; }

        public virtual EmployeeVO? Employee { get; set; }
        public virtual VacationEmployeeVO VacationEmployee { get; set; }

        public VacationEmployeeDetailVO()
            : base()
        {
        }
    }

    public class VacationEmployeeDetailMap : EntityWithIdMapping<VacationEmployeeDetailVO>
    {
        public VacationEmployeeDetailMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.CalculateFrom);
            Map(e => e.CalculateTo);
            Map(e => e.VacationDays);
            Map(e => e.CalculationDays);
            Map(e => e.VacationDaysPerDay);

            // Both references are non-nullable, so a line needs both an employee and a parent set
            // before it is flushed.
            References(e => e.Employee, "Employee").Index($"Employee_Code").Not.Nullable().Cascade.None().Not.LazyLoad().Fetch.Select();
            References(x => x.VacationEmployee, "VacationEmployee").Not.Nullable().Cascade.None().Not.LazyLoad();
        }
    }
}
