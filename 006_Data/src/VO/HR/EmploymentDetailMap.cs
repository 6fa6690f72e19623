/*
 * Maps the employment kind and the joining, resigning and leaving dates of EmploymentDetailVO to
 * columns.
 */
using Data.Mapping;
using FluentNHibernate.Mapping;

namespace Data.VO.HR
{
    public class EmploymentDetailMap : EntityWithIdMapping<EmploymentDetailVO>
    {
        public EmploymentDetailMap()
        {
            Map(e => e.EmployeeKind);
            Map(e => e.JoiningDate);
            Map(e => e.ResigningDate);
            Map(e => e.LeavingDate);
        }
    }
}
