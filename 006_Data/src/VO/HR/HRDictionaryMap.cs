/*
 * Configures the mapping of HRDictionaryVO, one table whose rows serve as departments,
 * professions, salary elements and other lookup kinds, told apart by the EntityKind column.
 * Entries are cached with non-strict read-write. The references to employee, parent entry, account
 * and item load eagerly and pass on no cascades.
 */
using Data.Mapping;
using System;
using System.Linq;
using System.Linq.Expressions;
using Data.VO.Commons;
using FluentNHibernate.Mapping;
using Data.VO.HR.Salary;
using Data.VO.Accounts;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.VO.Store;
using Data.DAO.Accounts;

namespace Data.VO.HR
{
    public class HRDictionaryMap : EntityWithNameMapping<HRDictionaryVO>
    {
        public HRDictionaryMap()
        {
            Cache.NonStrictReadWrite();

            Map(e => e.Number);
            // Code is indexed but not unique, unlike on employees.
            Map(e => e.Code).Index("HRDictionaryVO_Code");
            Map(e => e.NodeType);
            Map(e => e.EntityKind);
            Map(e => e.Amount);
            Map(e => e.AmountKind);
            Map(e => e.SalaryElementKind);
            Map(e => e.Note);
            Map(e => e.ExperienceYears);
            Map(e => e.IsDefault);
            Map(e => e.IsBasicSalary);
            Map(e => e.DistributeByProject);

            References(x => x.Employee, "Employee").Not.LazyLoad().Cascade.None();
            References(x => x.Parent, "Parent").Not.LazyLoad().Cascade.None();
            References(x => x.Account, "Account").Not.LazyLoad().Cascade.None();
            References(x => x.Item, "Item").Not.LazyLoad().Cascade.None();

            References(x => x.CostCenterMain, "CostCenterMain").Not.LazyLoad().Cascade.Merge().Cascade.Delete();

            // Child rows point back to this entry through their Department column, which cannot be
            // null or changed to another entry.
            HasMany(e => e.OnceOffCalculationEmployees).KeyColumn("Department").Cascade.AllDeleteOrphan().Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.Merge().BatchSize(25);
        }
    }
}
