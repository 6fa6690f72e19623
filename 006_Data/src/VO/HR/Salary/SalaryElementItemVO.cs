/*
 * Describes a single allowance or deduction amount for a salary element, along with its sequence,
 * note and element type. The two kind enums carry resource keys, and the description properties
 * turn the current enum value into localized text through DataHelper.GetDescriptionResource.
 */
using Data.Mapping;
using Data.VO.Resources;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class SalaryElementItemVO : AppBaseEntity
    {
        #region Enum

        /// <summary>
        /// Only two kinds exist here, so the once-off variants appear only in the reporting enum
        /// below.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ElementKinds
        {
            [DescriptionResourceKey("SalaryElementVO_ElementKinds_Allowance")] Allowance,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_Deduction")]
            Deduction
        }

        /// <summary>
        /// Allowance (0) and Deduction (1) match ElementKinds in both numeric value and resource
        /// key, so converting between the two enums keeps those meanings. The once-off kinds add
        /// values 2 and 3.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ReportElementKinds
        {
            [DescriptionResourceKey("SalaryElementVO_ElementKinds_Allowance")] Allowance,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_Deduction")]
            Deduction,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_OnceOffAllowance")]
            OnceOffAllowance,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_OnceOffDeduction")]
            OnceOffDeduction
        }

        #endregion

        public virtual decimal Amount { get; set; }
        public virtual ElementKinds ElementKind { get; set; }
        public virtual ReportElementKinds ReportElementKind { get; set; }

        /// <summary>
        /// Read-only and unmapped, this is recomputed from the enum on every access.
        /// </summary>
        public virtual string ReportElementKindDescription
        {
            get { return DAO.Commons.DataHelper.GetDescriptionResource(ReportElementKind); }
        }


        public virtual string ElementKindDescription
        {
            get { return DAO.Commons.DataHelper.GetDescriptionResource(ElementKind); }
        }

        public virtual int ItemSequence { get; set; }
        public virtual string Note { get; set; }
        public virtual HRDictionaryVO Element { get; set; }
        public virtual SalaryElementVO SalaryElement { get; set; }
        public virtual SalaryCalcEmployeeVO SalaryCalcEmployee { get; set; }
        public virtual DateTime SalaryMonth { get; set; }
        public virtual int Number { get; set; }
    }

    /// <summary>
    /// Only ElementKind, Amount, Note, ItemSequence, Element and SalaryElement are persisted here.
    /// ReportElementKind, SalaryCalcEmployee, SalaryMonth and Number are left out of this mapping.
    /// Element is required, while SalaryElement may be null, and ElementKind is indexed for lookups
    /// by kind.
    /// </summary>
    public class SalaryElementItemMap : EntityWithNameAndUserEditedMapping<SalaryElementItemVO>
    {
        public SalaryElementItemMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.ElementKind).Index("SalaryElementItemVO_ElementKind");
            Map(e => e.Amount);
            Map(e => e.Note);
            Map(e => e.ItemSequence);
            References(x => x.Element, "Element").LazyLoad().Not.Nullable().Cascade.None();
            References(x => x.SalaryElement, "SalaryElement").LazyLoad().Cascade.None();
        }
    }
}
