/*
 * An audited record that pairs an employee salary line with a current and a previous salary
 * element.
 */
using NHibernate.Envers.Configuration.Attributes;
using FluentNHibernate.Mapping;
using Data.Mapping;
using Data.VO.HR.HRCommon;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class SalaryElementCalcEmployeeVO : AppBaseEntity
    {
        public virtual SalaryElementVO SalaryElement { get; set; }
        public virtual SalaryElementVO SalaryElementPrevious { get; set; }
        public virtual SalaryCalcEmployeeVO SalaryCalcEmployee { get; set; }
    }

    public class SalaryElementCalcEmployeeMap : EntityWithIdMapping<SalaryElementCalcEmployeeVO>
    {
        public SalaryElementCalcEmployeeMap()
        {
            // None of the three references cascade, so the elements and the salary line must
            // already be saved on their own.
            References(e => e.SalaryElement, "SalaryElement").Cascade.None();
            References(e => e.SalaryElementPrevious, "SalaryElementPrevious").Cascade.None();
            References(e => e.SalaryCalcEmployee, "SalaryCalcEmployee").Cascade.None();
        }
    }
}
