/*
 * Audited vacation calculation batch and its mapping. A header with code, number, date, department
 * and an all-employees flag owns a list of VacationEmployeeDetailVO lines, which are saved and
 * deleted with it. CalculateTo and Employee are not mapped in VacationEmployeeMap.
 */
using Data.DAO.Commons;
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class VacationEmployeeVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual DateTime CalculationDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime CalculateTo { get; set; } = DateTime.Now;
        public virtual bool CalcAllEmployees { get; set; }
        public virtual string? Note { get; set; }

        public virtual EmployeeVO? Employee { get; set; }
        public virtual VacationVO Vacation { get; set; }
        public virtual HRDictionaryVO Department { get; set; }
        public virtual IList<VacationEmployeeDetailVO> VacationEmployeeDetails { get; set; }

        public VacationEmployeeVO()
            : base()
        {
        }
    }

    public class VacationEmployeeMap : EntityWithUserEditedMapping<VacationEmployeeVO>
    {
        public VacationEmployeeMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            // Uses the same index name as the code index in VacationOrderMap.
            Map(e => e.Code).Index($"Vacation_Code");
            Map(e => e.Number);
            Map(e => e.CalculationDate);
            Map(e => e.Note);
            Map(e => e.CalcAllEmployees);

            References(e => e.Vacation, "Vacation").Cascade.None().Not.LazyLoad().Fetch.Select();
            References(x => x.Department, "Department").Cascade.None().Not.LazyLoad().Fetch.Select();
            // The collection is inverse, so each detail's VacationEmployee reference writes the
            // key and must point at this header. AllDeleteOrphan deletes details removed from the
            // list, and details load eagerly in batches of 25 parents.
            HasMany(e => e.VacationEmployeeDetails)
                .KeyColumn($"VacationEmployee")
                .Not.LazyLoad().Fetch.Select().Cascade.AllDeleteOrphan()
                .Inverse().Not.KeyNullable().Not.KeyUpdate()
                .BatchSize(25).Fetch.Select(); ;
        }
    }

}
