/*
 * Represents a once-off salary allowance or deduction header that owns a list of items, one per
 * employee line. Total is worked out lazily from the item amounts and then cached in a private
 * field. EmployeesName builds display text from the employees of the items. Total and
 * IsCalculatedPercentage are not mapped by SalaryOnceOffMap, so they live only in memory.
 */
using System.Collections.Generic;
using Data.VO.Resources;
using Data.VO.Commons;
using System.Linq;
using System;
using System.Text;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Salary
{
    [Audited]
    public class SalaryOnceOffVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("SalaryElementVO_ElementKinds_OnceOffAllowance")]
            OnceOffAllowance,

            [DescriptionResourceKey("SalaryElementVO_ElementKinds_OnceOffDeduction")]
            OnceOffDeduction,
        }

        /// <summary>
        /// Cache for Total. A value of 0 means it has not been computed yet.
        /// </summary>
        private decimal _total;
        private decimal _isCalculatedPercentage;

        public virtual string Code { get; set; }
        public virtual string MultiEntryCode { get; set; }
        public virtual int Number { get; set; }
        public virtual Kinds Kind { get; set; }
        public virtual string KindDescription
        {
            get => Data.DAO.Commons.DataHelper.GetDescriptionResource(Kind);
        }
        public virtual string Note { get; set; }
        /// <summary>
        /// When the cache is 0 and items exist, the getter sums the item amounts and caches the
        /// result. For example, items of 100 and 250 give 350. Adding a 50 item later still returns
        /// 350, because only a cache of 0 is recomputed. A true sum of 0 is recomputed on every
        /// read. Setting Total to 0 forces a fresh sum on the next read.
        /// </summary>
        public virtual decimal Total
        {
            get
            {
                if (_total == 0 && SalaryOnceOffItems != null && SalaryOnceOffItems.Count > 0)
                {
                    return this._total = this.SalaryOnceOffItems.Sum(o => o.Amount);
                }
                else
                {
                    return this._total;
                }
            }
            set => this._total = value;
        }
        public virtual DateTime OnceOffDate { get; set; } = DateTime.Now;
        public virtual DateTime EffectiveDate { get; set; } = DateTime.Now;
        public virtual decimal IsCalculatedPercentage
        {
            get => this._isCalculatedPercentage;
            set => this._isCalculatedPercentage = value;
        }
        public virtual BranchVO Branch { get; set; }

        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();

        /// <summary>
        /// Joins the item employee names, with ", " after each name, so the result always ends with
        /// a trailing separator. It returns an empty string when there are no items, and it throws
        /// if any item has no Employee.
        /// </summary>
        public virtual string EmployeesName
        {
            get
            {
                System.Text.StringBuilder result = new System.Text.StringBuilder();
                if (this.SalaryOnceOffItems != null && SalaryOnceOffItems.Count > 0)
                {
                    for (int i = 0; i < this.SalaryOnceOffItems.Count; i++)
                    {
                        result.Append($"{this.SalaryOnceOffItems[i].Employee.Name}, ");
                    }
                }
                return result.ToString();
            }
        }

        // Detail
        public virtual IList<SalaryOnceOffItemVO> SalaryOnceOffItems { get; set; } = new List<SalaryOnceOffItemVO>();
    }
}
