/*
 * An audited record that ties an employee and a department to a once-off calculation setting and
 * carries a note, with the Fluent NHibernate mapping that stores it.
 */
using System;
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class OnceOffCalculationEmployeeVO : AppBaseEntity
    {
        public virtual string Note { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual HRDictionaryVO Department { get; set; }
        public virtual HRCommon.OnceOffCalculationSettingVO OnceOffCalculationSetting { get; set; }
    }

    public class OnceOffCalculationEmployeeMap : EntityWithIdMapping<OnceOffCalculationEmployeeVO>
    {
        public OnceOffCalculationEmployeeMap()
        {
            Map(e => e.Note);
            
            References(e => e.Employee, "Employee").Cascade.None().LazyLoad();
            References(e => e.Department, "Department").Cascade.None().LazyLoad();
            // The setting is required, but the employee and department may be null. None of the
            // three references cascade, so saving this record does not save the rows it points to.
            References(e => e.OnceOffCalculationSetting, "OnceOffCalculationSetting").Cascade.None().LazyLoad().Not.Nullable();
        }
    }
}
