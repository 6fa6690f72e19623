/*
 * Holds an employee's salary element with its date, active flag, and the ordered list of element
 * items. Branch is read through the employee and is not stored. The totals come from three decimal
 * amounts that are set directly, not computed from the items, and these amounts are not among the
 * columns mapped by SalaryElementMap.
 */
using Data.VO.Commons;
using Data.VO.Resources;
using System;
using System.Collections.Generic;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Salary
{
    /// <summary>
    /// Envers records a revision for every change to this entity.
    /// </summary>
    [Audited]
    public class SalaryElementVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ElementStatus
        {
            [DescriptionResourceKey("TemplateVO_Kinds_All")]
            All,

            [DescriptionResourceKey("DocumentVO_Statuses_Active")]
            Active,

            [DescriptionResourceKey("ElementStatus_InActive")]
            InActive
        }


        public virtual string Code { get; set; }

        public virtual int Number { get; set; }

        public virtual bool IsActive { get; set; } = true;

        public virtual string Note { get; set; }

        /// <summary>
        /// Only the date part of the current time is kept.
        /// </summary>
        public virtual DateTime ElementDate { get; set; } = DateTime.Now.Date;

        public virtual EmployeeVO Employee { get; set; }

        /// <summary>
        /// Never returns null: without an employee or an employee branch, it returns a new, empty
        /// BranchVO.
        /// </summary>
        public virtual BranchVO Branch
        {
            get
            {
                if (Employee != null && Employee.Branch != null)
                {
                    return Employee.Branch;
                }

                return new BranchVO();
            }
        }

        public virtual decimal BasicSaraly { get; set; }

        public virtual decimal AllowanceSum { get; set; } 

        public virtual decimal DeductionSum { get; set; } 

        /// <summary>
        /// For example, basic 3000 plus allowances 500 minus deductions 200 gives 3300.
        /// </summary>
        public virtual decimal SalaryTotal
        {
            get => AllowanceSum + BasicSaraly - DeductionSum;
        }

        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();
       
        // Detail
        public virtual IList<SalaryElementItemVO> SalaryElementItems { get; set; } = 
            new List<SalaryElementItemVO>();
    }
}
