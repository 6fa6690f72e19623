/*
 * Maps salary elements to their table. Number must be unique and every element must belong to an
 * employee.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR;
using Data.VO.HR.Salary;
namespace Data.VO.HR.Salary
{
    public class SalaryElementMap : EntityWithNameMapping<SalaryElementVO>
    {
        public SalaryElementMap() : base()
        {
            Map(e => e.Code);
            Map(e => e.Number).Unique();
            Map(e => e.IsActive);
            Map(e => e.Note);
            Map(e => e.ElementDate);

            References(x => x.Employee, "Employee").LazyLoad().Not.Nullable().Cascade.None();

            // Items load lazily in ItemSequence order. The item side owns the key, and items
            // removed from the list are deleted.
            HasMany(e=>e.SalaryElementItems).KeyColumn("SalaryElement").LazyLoad().Cascade.AllDeleteOrphan()
                .Inverse().Not.KeyNullable().Not.KeyUpdate().OrderBy("ItemSequence");
        }
    }
}
