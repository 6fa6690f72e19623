/*
 * Maps a once-off salary item to its table. Every reference is loaded eagerly, and only the parent
 * once-off is cascaded.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR;
using Data.VO.HR.Salary;

namespace Data.VO.HR.Salary

{
    public class SalaryOnceOffItemMap : EntityWithNameMapping<SalaryOnceOffItemVO>
    {
        public SalaryOnceOffItemMap()
        {
            Map(e => e.Amount);
            Map(e => e.Note);
            Map(e => e.IsCalculated);
            Map(e => e.Quantity);
            References(x => x.Element, "Element").Not.LazyLoad().Cascade.None();
            // Merging an item also merges its parent SalaryOnceOffVO. The other references are
            // never cascaded.
            References(x => x.SalaryOnceOff, "SalaryOnceOff").Not.LazyLoad().Cascade.Merge();
            References(x => x.Employee, "Employee").Not.LazyLoad().Cascade.None();
            References(x => x.OnceOffCalculation, "OnceOffCalculation").Not.LazyLoad().Cascade.None();
            References(x => x.SalaryCalcEmployee, "SalaryCalcEmployee").Not.LazyLoad().Cascade.None();
            References(x => x.CostCenter, "CostCenter").Not.LazyLoad().Cascade.None();
            References(x => x.Project, "Project").Not.LazyLoad().Cascade.None();
        }
    }
}
