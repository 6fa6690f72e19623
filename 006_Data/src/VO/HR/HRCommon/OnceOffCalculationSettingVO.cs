/*
 * Audited rule for a once-off deduction or allowance tied to an attendance or service event type,
 * with a minute range, a formula or fixed amount and a target element. The entity kind and the
 * type's display text are derived from Type in memory and are not mapped, so only Type is
 * persisted.
 */
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System;
using Data.DAO.Commons;
using Data.VO.Resources;
using System.Linq.Expressions;
using Data.Mapping;

namespace Data.VO.HR.HRCommon
{
    [Audited]
    public class OnceOffCalculationSettingVO:AppBaseEntity
    {
        /// <summary>
        /// Not stored; EntityKind derives it from Type.
        /// </summary>
        public enum EntityKinds
        {
            Deduction,
            Allowance
        }
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Types
        {
            [DescriptionResourceKey("Late")]
            Late,
            [DescriptionResourceKey("IncompleteDayCheckOut")]
            IncompleteDayCheckOut,
            [DescriptionResourceKey("Absent")]
            Absent,
            [DescriptionResourceKey("WorkingDays_Overtime_Checkout")]
            WorkingDays_Overtime_Checkout,
            [DescriptionResourceKey("Weekend")]
            Weekend,
            [DescriptionResourceKey("Holiday")]
            Holiday,
            [DescriptionResourceKey("DayOff")]
            DayOff,
            [DescriptionResourceKey("IncompleteDayTotalHours")]
            IncompleteDayTotalHours,
            [DescriptionResourceKey("WorkingDays_Overtime_TotalHours")]
            WorkingDays_Overtime_TotalHours,
            [DescriptionResourceKey("EndOfService")]
            EndOfService,
            [DescriptionResourceKey("vacation_allowance")]
            vacation_allowance,
        }

        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual Types Type { get; set; }
        /// <summary>
        /// Late, IncompleteDayCheckOut, IncompleteDayTotalHours and Absent give Deduction; every
        /// other type, such as Weekend or EndOfService, gives Allowance, so a new enum member
        /// defaults to Allowance unless added here.
        /// </summary>
        public virtual EntityKinds EntityKind => Type == Types.Absent || Type==Types.IncompleteDayCheckOut || Type==Types.IncompleteDayTotalHours || Type==Types.Late ? EntityKinds.Deduction: EntityKinds.Allowance;

        /// <summary>
        /// FromMinute and ToMinute are both stored as whole minutes and mapped as plain columns.
        /// </summary>
        public virtual int FromMinute { get; set; }

        public virtual int ToMinute { get; set; }
        /// <summary>
        /// Looks up the resource text of Type on every read.
        /// </summary>
        public virtual string TypeDescription => DataHelper.GetDescriptionResource(Type);
        public virtual string MathEquation { get; set; }
        public virtual decimal Amount { get; set; }
        /// <summary>
        /// Selects whether the rule pays Amount directly or uses MathEquation, which holds up to
        /// 500 characters in the mapping.
        /// </summary>
        public virtual bool IsFixedAmount { get; set; }
        public virtual HRDictionaryVO Element { get; set; }
    }
    public class OnceOffCalculationSettingMap : Data.Mapping.EntityWithNameMapping<OnceOffCalculationSettingVO>
    {
        public OnceOffCalculationSettingMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Number);
            // Code must be unique and is indexed.
            Map(e => e.Code).Unique().Index("Code");
            Map(e => e.MathEquation).Length(500);
            Map(e => e.Type);
            Map(e => e.IsFixedAmount);
            Map(e => e.Amount);
            Map(e => e.FromMinute);
            Map(e => e.ToMinute);

            References(x => x.Element, "Element").Not.LazyLoad().Cascade.None();
        }
    }
}
