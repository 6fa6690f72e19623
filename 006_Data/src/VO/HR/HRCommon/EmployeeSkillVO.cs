/*
 * Audited link between an employee and a skill, with years of experience and a note; the mapping
 * requires both the skill and the employee.
 */
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System.Linq.Expressions;
using Data.Mapping;

namespace Data.VO.HR.HRCommon
{
    [Audited]
    public class EmployeeSkillVO : AppBaseEntity
    {
        /// <summary>
        /// Stored as a byte, so the value must fit 0 to 255.
        /// </summary>
        public virtual byte ExperienceYears { get; set; }
        public virtual string Note { get; set; }
        public virtual HRDictionaryVO Skill { get; set; }
        public virtual EmployeeVO Employee { get; set; }
    }
    public class EmployeeSkillMap : EntityBaseMapping<EmployeeSkillVO>
    {
        public EmployeeSkillMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.ExperienceYears);
            // Note is limited to 500 characters.
            Map(e => e.Note).Length(500);
            References(x => x.Skill, "Skill").Not.LazyLoad().Cascade.None().Not.Nullable();
            References(x => x.Employee, "Employee").Not.LazyLoad().Cascade.None().Not.Nullable();
        }
    }
}
