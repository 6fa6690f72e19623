/*
 * Configures how EmployeeVO is stored through Fluent NHibernate: plain columns, indexed unique
 * identifiers, single references to lookup and owned entities, and four one-to-many collections
 * keyed by an Employee column. The constructor runs when the mappings are built. The options
 * chained on each line decide how that association loads and which save and delete operations pass
 * through it.
 */
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Online;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.Online;
using System;
using System.Linq;
using System.Linq.Expressions;
using Data.DAO.Construction;

namespace Data.VO.HR
{
    public class EmployeeMap : EntityWithNameMapping<EmployeeVO>
    {
        public EmployeeMap()
            : base()
        {
            // Employees are held in NHibernate's second-level cache with non-strict read-write,
            // which takes no locks, so a change made elsewhere can be read late.
            Cache.NonStrictReadWrite();

            Map(e => e.EmployeeID).Index("EmployeeVO_EmployeeID");
            Map(e => e.IDExpiry);
            // Number and Code each get a unique constraint, so saving a second employee with the
            // same value fails at the database.
            Map(e => e.Number).Unique().Index("EmployeeVO_Number");
            Map(e => e.Code).Unique().Index("EmployeeVO_Code");
            Map(e => e.Note);

            Map(e => e.SurName);

            Map(e => e.MaritalStatus);
            Map(e => e.DateOfBirth);
            Map(e => e.JoiningDate);
            Map(e => e.ServiceEndDate);
            Map(e => e.Gender);

            Map(e => e.IBAN);
            Map(e => e.BankAccountNumber);

            // Contact and EmploymentDetail cascade all operations, so the instances EmployeeVO
            // creates by default are saved and deleted together with the employee.
            References(x => x.Contact, "Contact").Not.LazyLoad().Cascade.All();
            References(x => x.EmploymentDetail, "EmploymentDetail").Not.LazyLoad().Cascade.All();
            
            References(x => x.Department, "Department").Not.LazyLoad().Cascade.None();
            References(x => x.Profession, "Profession").Not.LazyLoad().Cascade.None();

            References(e => e.Nationality, "Nationality").Cascade.None().Not.LazyLoad();
            References(e => e.AccruedSalaryAccount, "AccruedSalaryAccount").Cascade.None().Not.LazyLoad();
            References(e => e.Bank, "Bank").Cascade.None().Not.LazyLoad();
            References(x => x.CostCenter, "CostCenter").Not.LazyLoad().Cascade.Merge().Cascade.Delete();

            References(e => e.Branch, "Branch").Cascade.None().Not.LazyLoad().Fetch.Select();
            References(x => x.Classification, "Classification").Cascade.None().LazyLoad().Fetch.Join();
            References(x => x.DefaultProject, "DefaultProject").Cascade.None().Not.LazyLoad();

            References(e => e.EmployeeUser, "EmployeeUser").Cascade.AllDeleteOrphan().Not.LazyLoad();

            // Inverse means each skill's own Employee reference writes the key. The key can't be
            // null or be moved to another employee, and BatchSize(25) loads these lists for up to
            // 25 employees in one query.
            HasMany(e => e.Skills).KeyColumn("Employee").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);

            HasMany(e => e.Documents).KeyColumn("Employee").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);

            HasMany(e => e.OnceOffCalculationEmployees).KeyColumn("Employee").Cascade.AllDeleteOrphan().Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.Merge().BatchSize(25);

            HasMany(e => e.VacationOrders).KeyColumn("Employee").Fetch.Select().ExtraLazyLoad().BatchSize(25).ReadOnly();
        }
    }
}
