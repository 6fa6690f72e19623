/*
 * Holds search filter criteria: a date range, a type, a filter expression, a branch and a
 * currency. Nested enums list the choices for periods, posting state, point of sale and collection
 * status. Each enum member carries a resource key for its display text. A single shared instance
 * is created on first access to Instance.
 */
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Accounts;
using System;

namespace Data.VO.Commons
{
    [AuditedAttribute]
    public class SearchParameterVO
    {
        /// <summary>
        /// The public setter lets any code replace the shared instance. Setting it to null makes
        /// the next read of Instance create a fresh, empty one.
        /// </summary>
        public static SearchParameterVO SearchParameter { get; set; }

        public static SearchParameterVO Instance
        {
            get
            {
                if (SearchParameter == null)
                {
                    SearchParameter = new SearchParameterVO();
                }
                return SearchParameter;
            }
        }

        /// <summary>
        /// The class attribute names the resource type, and each member's key selects its localized
        /// description.
        /// </summary>
        [Resources.DescriptionResourceClass(typeof(Resources.LocalResources))]
        public enum DateRanges
        {
            [Resources.DescriptionResourceKey("AccountVO_CashFlows_None")]
            None,
            /// <summary>
            /// The explicit values make this enum 0, 3 and 9, so converting from an integer must
            /// use these numbers, not positions.
            /// </summary>
            [Resources.DescriptionResourceKey("CostCenterVO_DateRanges_DateMonth")]
            DateMonth = 3,
            [Resources.DescriptionResourceKey("CostCenterVO_DateRanges_DateYear")]
            DateYear = 9,
        }
        [Resources.DescriptionResourceClass(typeof(Resources.LocalResources))]
        public enum Periods
        {
            /// <summary>
            /// These values follow declaration order, from None at 0 to All at 5. Inserting a
            /// member shifts every later value.
            /// </summary>
            [Resources.DescriptionResourceKey("AccountVO_CashFlows_None")]
            None,
            [Resources.DescriptionResourceKey("Past24Hours")]
            Past24Hours,
            [Resources.DescriptionResourceKey("PastWeek")]
            PastWeek,
            [Resources.DescriptionResourceKey("PastMonth")]
            PastMonth,
            [Resources.DescriptionResourceKey("PastYear")]
            PastYear,
            [Resources.DescriptionResourceKey("TemplateVO_Kinds_All")]
            All
        }
        [Resources.DescriptionResourceClass(typeof(Resources.LocalResources))]
        public enum IsPosted
        {
            /// <summary>
            /// All is 0, so an unset field of this type reads as All.
            /// </summary>
            [Resources.DescriptionResourceKey("TemplateVO_Kinds_All")]
            All,
            [Resources.DescriptionResourceKey("IsPosted")]
            IsPosted,
            [Resources.DescriptionResourceKey("UnPosted")]
            UnPosted,
        }
        [Resources.DescriptionResourceClass(typeof(Resources.LocalResources))]
        public enum PointOfSale
        {
            [Resources.DescriptionResourceKey("InvoiceVO_Kinds_PointOfSale")]
            PointOfSale,
            [Resources.DescriptionResourceKey("IgnorePointOfSale")]
            IgnorePointOfSale,
        }

        [Resources.DescriptionResourceClass(typeof(Resources.LocalResources))]
        public enum CashedUp
        {
            [Resources.DescriptionResourceKey("VoucherStatuses_NotCollected")]
            NotCollected,
            [Resources.DescriptionResourceKey("VoucherChequeVO_ChequeStatuses_Collected")]
            Collected,
        }

        /// <summary>
        /// When unset, both dates hold DateTime.MinValue.
        /// </summary>
        public virtual DateTime FromDate { get; set; }
        public virtual DateTime ToDate { get; set; }
        public virtual string Type { get; set; }
        public virtual string FilterExpression { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual CurrencyVO Currency { get; set; }
    }
}
