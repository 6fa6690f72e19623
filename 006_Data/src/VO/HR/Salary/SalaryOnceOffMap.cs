/*
 * Maps once-off salary headers, indexes Kind, and stores items with their parent.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR;
using Data.VO.HR.Salary;
namespace Data.VO.HR.Salary
{
    public class SalaryOnceOffMap : EntityWithNameMapping<SalaryOnceOffVO>
    {
        public SalaryOnceOffMap() : base()
        {
            Map(e => e.Code);
            Map(e => e.MultiEntryCode);
            Map(e => e.Number);
            Map(e => e.EffectiveDate);
            Map(e => e.OnceOffDate);
            // The index on Kind speeds up filtering allowances apart from deductions.
            Map(e => e.Kind).Index("SalaryOnceOff_Kind");
            Map(e => e.Note);
            References(x => x.Branch, "Branch").Not.LazyLoad().Cascade.None();

            // Items load eagerly. The item side owns the key, and removed items are deleted.
            HasMany(e => e.SalaryOnceOffItems).KeyColumn("SalaryOnceOff")
                .Not.LazyLoad()
                .Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate();
        }
    }
}
