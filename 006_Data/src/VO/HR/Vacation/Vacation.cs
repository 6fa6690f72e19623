/*
 * Defines a vacation type: a day count with a ForYears period, whether days are working or
 * calendar days, whether the amount is calculated or fixed, and how it affects salary and end of
 * service. It can also link to a once-off calculation setting and element. Each enum member
 * carries a resource key, and the matching description properties look up localized text for the
 * current value through DataHelper.
 */
using Data.Mapping;
using Data.VO.Resources;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class VacationVO : AppBaseEntity
    {
        #region Enum
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum VacationKinds
        {
            [DescriptionResourceKey("WorkingDays")] WorkingDays,
            [DescriptionResourceKey("CalendarDay")] CalendarDay
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum CalculationKinds
        {
            [DescriptionResourceKey("Calculation")] Calculation,
            [DescriptionResourceKey("Fixed")] Fixed
        }


        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SalaryEffects
        {
            [DescriptionResourceKey("IncludeInCalculation")]
            IncludeInCalculation,
            [DescriptionResourceKey("ExcludeFromCalculation")]
            ExcludeFromCalculation
        }

        /// <summary>
        /// None reuses an existing resource key for its label instead of having its own.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum EndOfServiceEffects
        {
            [DescriptionResourceKey("AccountVO_CashFlows_None")] None,
            [DescriptionResourceKey("DeductFromEndOfService")]
            DeductFromEndOfService,
            [DescriptionResourceKey("AddedToEndOfService")] AddedToEndOfService
        }


        #endregion

        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual int VacationDays { get; set; }
        public virtual VacationKinds VacationKind { get; set; }

        /// <summary>
        /// This description and the two below are unmapped and recomputed from their enum on every
        /// read.
        /// </summary>
        public virtual string VacationKindDescription
        {
            get { return DAO.Commons.DataHelper.GetDescriptionResource(VacationKind); }
        }

        public virtual CalculationKinds CalculationKind { get; set; }

        public virtual string CalculationKindDescription
        {
            get { return DAO.Commons.DataHelper.GetDescriptionResource(CalculationKind); }
        }

        public virtual SalaryEffects SalaryEffect { get; set; }

        public virtual string SalaryEffectDescription
        {
            get { return DAO.Commons.DataHelper.GetDescriptionResource(SalaryEffect); }
        }

        public virtual string Note { get; set; }
        public virtual EndOfServiceEffects EndOfServiceEffect { get; set; }
        public virtual HRCommon.OnceOffCalculationSettingVO OnceOffCalculation { get; set; }
        public virtual HRDictionaryVO OnceOffElement { get; set; }
        /// <summary>
        /// New vacation types default to a one-year period.
        /// </summary>
        public virtual int ForYears { get; set; } = 1;
        
    }

    /// <summary>
    /// Every scalar and enum field is mapped. Code is indexed but, unlike in SalaryCalculationMap,
    /// neither Code nor Number is declared unique. The two references use the default cascade and
    /// laziness and may be null.
    /// </summary>
    public class VacationMap : EntityWithNameMapping<VacationVO>
    {
        public VacationMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index("Vacation_Code");
            Map(e => e.Number);
            Map(e => e.VacationKind);
            Map(e => e.CalculationKind);
            Map(e => e.VacationDays);
            Map(e => e.ForYears);
            Map(e => e.Note);
            Map(e => e.EndOfServiceEffect);
            Map(e => e.SalaryEffect);
            References(e => e.OnceOffCalculation, "OnceOffCalculation");
            References(e => e.OnceOffElement, "OnceOffElement");
        }
    }
}
