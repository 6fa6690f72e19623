/*
 * Maps each form-control detail of an employee request property to its table, with second-level
 * caching.
 */
using Data.Mapping;
using Data.VO.HR.HRCommon;

namespace Data.VO.HR.HRCommon
{
    public class EmployeeRequestPropertyDetailMap : EntityWithNameMapping<EmployeeRequestPropertyDetailVO>
    {
        public EmployeeRequestPropertyDetailMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            // The three sub-kind columns are stored separately. The computed Kind and the
            // ControlData object are not mapped.
            Map(e => e.isStatic);
            Map(e => e.ControlType);
            Map(e => e.ControlSequence);
            Map(e => e.ControlName);
            Map(e => e.TextKind);
            Map(e => e.DropDownKind);
            Map(e => e.DateTimeKind);
            Map(e => e.FieldHeight);
            Map(e => e.FieldWidth);
            Map(e => e.IsReadOnly);
            Map(e => e.Show);
            Map(e => e.X);
            Map(e => e.Y);
            Map(e => e.ColumnName);
            // The parent property is fetched with an outer join instead of a separate select.
            References(x => x.EmployeeRequestProperty, "EmployeeRequestProperty").Cascade.None().LazyLoad().Fetch.Join();
        }
    }
}
