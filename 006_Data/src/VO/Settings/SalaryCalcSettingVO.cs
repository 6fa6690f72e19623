/*
 * Maps the salary calculation settings to one table through NHibernate: a month type and three
 * flags that switch off vacation checks, each in its own column.
 */
using Data.Mapping;
using Data.VO.Resources;

namespace Data.VO.Settings
{
    /// <summary>
    /// The single row of salary calculation settings: how a month is counted and which vacation
    /// checks are skipped.
    /// </summary>
    public class SalaryCalcSettingVO : AppBaseEntity
    {
        /// <summary>
        /// Member display texts come from LocalResources under each member's key.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum MonthTypes
        {
            [DescriptionResourceKey("MonthTypes_CurrentMonth")]
            CurrentMonth,
            [DescriptionResourceKey("MonthTypes_Days30")]
            Days30,
        }

        public virtual MonthTypes MonthType { get; set; }
        public virtual bool IgnoreVacationOrderBalance { get; set; }
        public virtual bool IgnoreVacationRequestBalance { get; set; }
        public virtual bool IgnoreVacationReturnDelay { get; set; }
    }

    public class SalaryCalcSettingMap : EntityWithIdMapping<SalaryCalcSettingVO>
    {
        public SalaryCalcSettingMap()
        {
            // Non-strict read-write caching keeps loaded settings in the second-level cache
            // without locking, so a change may briefly go unseen elsewhere.
            Cache.NonStrictReadWrite();
            Map(e => e.MonthType);
            Map(e => e.IgnoreVacationOrderBalance);
            Map(e => e.IgnoreVacationRequestBalance);
            Map(e => e.IgnoreVacationReturnDelay);
        }
    }
}
