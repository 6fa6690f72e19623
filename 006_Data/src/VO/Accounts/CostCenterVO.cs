/*
 * Holds one cost center as an audited NHibernate entity that can form a tree through Parent and
 * may point to a supplier. It also declares the enums used for its node type, object kind, range
 * and date-range choices, and most of those members carry a resource key for their display text.
 * Most properties are plain stored values. CodeName and TypeDescrption are computed on each read,
 * and ActualDeliveryDate substitutes the current time when no real date was ever set. Every member
 * is virtual so NHibernate can build lazy-loading proxies.
 */
using System;
using Data.VO.Resources;
using System.Linq.Expressions;
using Data.VO.Commons;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Envers.Configuration.Attributes;
using Data.DAO.Commons;
using Data.Mapping;

namespace Data.VO.Accounts
{
    /// <summary>
    /// Envers keeps a revision history of this entity's audited changes, so renaming or removing a
    /// mapped property also changes what the audit tables record.
    /// </summary>
    [Audited]
    public class CostCenterVO : AppBaseEntity
    {
        #region constructors

        /// <summary>
        /// NHibernate creates instances through this parameterless constructor when loading rows.
        /// </summary>
        public CostCenterVO()
        {

        }

        #endregion
        #region public methods

        /// <summary>
        /// The members are numbered 0, 1 and 2. All uses a key shared with another entity, so
        /// editing that resource entry changes this text as well.
        /// </summary>
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum RangeKinds
        {
            [DescriptionResourceKey("TemplateVO_Kinds_All")]
            All = 0,
            [DescriptionResourceKey("CostCenter_RangeKinds_InRange")]
            InRange,
            [DescriptionResourceKey("CostCenter_RangeKinds_OutRange")]
            OutRange
        }
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum DateRanges
        {
            /// <summary>
            /// This key is borrowed from the account cash-flow entries. The remaining members run
            /// on from 1 (DateDay) to 13 (YearAge), so inserting a member in the middle shifts
            /// every later number.
            /// </summary>
            [DescriptionResourceKey("AccountVO_CashFlows_None")]
            None = 0,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateDay")]
            DateDay,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateDayOfWeek")]
            DateDayOfWeek,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateMonth")]
            DateMonth,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateMonthYear")]
            DateMonthYear,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateQuarter")]
            DateQuarter,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateQuarterYear")]
            DateQuarterYear,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateWeekOfMonth")]
            DateWeekOfMonth,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateWeekOfYear")]
            DateWeekOfYear,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DateYear")]
            DateYear,
            [DescriptionResourceKey("CostCenterVO_DateRanges_DayAge")]
            DayAge,
            [DescriptionResourceKey("CostCenterVO_DateRanges_MonthAge")]
            MonthAge,
            [DescriptionResourceKey("CostCenterVO_DateRanges_WeekAge")]
            WeekAge,
            [DescriptionResourceKey("CostCenterVO_DateRanges_YearAge")]
            YearAge
        }
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum NodeTypes
        {
            [DescriptionResourceKey("AccountVO_NodeTypes_Sub")]
            Sub = 0,
            [DescriptionResourceKey("AccountVO_NodeTypes_Main")]
            Main = 1
        }
        public enum ObjectKinds
        {
            CostCenter = 0,
            Employee = 1,
        }
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        /// <summary>
        /// Code, Name
        /// </summary>
        public virtual string CodeName
        {
            // String concatenation treats a null as empty, so Code "CC01" with Name "Main" gives
            // "CC01, Main", and a missing code gives ", Main".
            get => Code + ", " + Name;
        }
        public virtual ObjectKinds ObjectKind { get; set; }
        public virtual string Note { get; set; }
        public virtual int TreeLevel { get; set; }
        public virtual NodeTypes Type { get; set; }
        public virtual string TypeDescrption
        {
            // Recomputed from Type on every read and never stored; CostCenterMap does not include
            // it.
            get => Data.DAO.Commons.DataHelper.GetDescriptionResource(Type);
        }
        public virtual string Manager { get; set; }
        /// <summary>
        /// Both dates default to the moment the object is constructed, and loading from the
        /// database replaces them through the setters.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        /// <summary>
        /// Start Date
        /// </summary>
        public virtual DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
            }
        }
        /// <summary>
        /// End Date
        /// </summary>
        public virtual DateTime EndDate
        {
            get
            {
                return _endDate;

            }
            set
            {
                _endDate = value;
            }
        }
        /// <summary>
        /// Approximate Cost
        /// </summary>
        public virtual decimal ApproximateCost { get; set; }
        /// <summary>
        /// Site Supervisor
        /// </summary>
        public virtual string SiteSupervisor { get; set; }
        /// <summary>
        /// Phone Site Supervisor
        /// </summary>
        public virtual string PhoneSiteSupervisor { get; set; }
        /// <summary>
        /// City
        /// </summary>
        public virtual string City { get; set; }
        /// <summary>
        /// Area
        /// </summary>
        public virtual string District { get; set; }
        /// <summary>
        ///مخطط
        /// </summary>
        public virtual string Zone { get; set; }
        /// <summary>
        ///قطعة
        /// </summary>
        public virtual string Plot { get; set; }
        /// <summary>
        /// المساحة 
        /// </summary>
        public virtual string Size { get; set; }
        /// <summary>
        /// Stays at the default DateTime until something is assigned; the getter below tests for
        /// that default.
        /// </summary>
        private DateTime _actualDeliveryDate;
        /// <summary>
        /// تاريخ التسليم الفعلي
        /// </summary>
        public virtual DateTime ActualDeliveryDate
        {
            get
            {
                // Year 1 occurs only for the default DateTime, meaning no date was ever assigned.
                // In that case each read returns the current time, so two reads can give different
                // values.
                if (_actualDeliveryDate.Year < 2)
                {
                    return DateTime.Now;
                }
                else
                    return _actualDeliveryDate;
            }
            set
            {
                _actualDeliveryDate = value;
            }
        }
        /// <summary>
        /// المبلغ الإضافي
        /// </summary>
        public virtual decimal AdditionalAmount { get; set; }
        /// <summary>
        /// المرجع
        /// </summary>
        public virtual string Reference { get; set; }
        /// <summary>
        ///إلزام المشروع
        /// </summary>
        public virtual Data.VO.Commons.CommonVO.ToggleOption ProjectMandatory { get; set; }
        /// <summary>
        /// Cost Center
        /// </summary>
        public virtual CostCenterVO Parent { get; set; }
        /// <summary>
        /// Supplier
        /// </summary>
        public virtual CustomerSupplierVO Supplier { get; set; }
        #endregion
    }
}
