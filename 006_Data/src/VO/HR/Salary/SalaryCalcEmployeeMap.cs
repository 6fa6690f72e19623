/*
 * Maps the per-employee salary result to table columns with FluentNHibernate, on top of the name
 * and user-edited columns set by the base mapping. Money totals, working days and notes are plain
 * columns, while the calculation, the employee and the child item lists are foreign-key relations.
 */
using Data.Mapping;
using FluentNHibernate.Mapping;

namespace Data.VO.HR.Salary
{
    public class SalaryCalcEmployeeMap : EntityWithNameAndUserEditedMapping<SalaryCalcEmployeeVO>
    {
        public SalaryCalcEmployeeMap()
        {
            Map(e => e.BasicSalary);
            Map(e => e.AllowanceTotal);
            Map(e => e.DeductionTotal);
            Map(e => e.OnceOffAllowanceTotal);
            Map(e => e.OnceOffDeductionTotal);
            Map(e => e.NetSalaryTotal);
            Map(e => e.Note);
            Map(e => e.WorkingDays);
            Map(e => e.ServiceEndDate).Nullable();
            Map(e => e.Reference).Length(900);

            // Calculation and employee are required and never cascaded, so saving or deleting this
            // row leaves them untouched.
            References(e => e.SalaryCalculation, "SalaryCalculation").Cascade.None().LazyLoad().Not.Nullable();
            References(e => e.Employee, "Employee").Cascade.None().LazyLoad().Not.Nullable();
            // Unlike the two references above, this one has a cascade setting, so operations on
            // this row can reach the linked record.
            References(e => e.SalaryElementCalcEmployee, "SalaryElementCalcEmployee").LazyLoad().Cascade.Merge().Cascade.Delete();

            // Only merge cascades here, so removing an item from this list does not delete its
            // row. An item stands without a result until its salary is calculated.
            HasMany(e => e.SalaryOnceOffItems)
                .KeyColumn("SalaryCalcEmployee")
                .LazyLoad()
                .Cascade.Merge()
                .Not.KeyUpdate()
                .BatchSize(25);

            // This row owns its calculated items: the items write the foreign key themselves, and
            // removing one from the list deletes its row.
            HasMany(e => e.SalaryCalculatedElementItems)
                .KeyColumn("SalaryCalcEmployee")
                .LazyLoad()
                .Cascade.AllDeleteOrphan()
                .Inverse()
                .Not.KeyNullable()
                .Not.KeyUpdate()
                .BatchSize(25);
        }
    }
}
