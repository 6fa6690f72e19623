/*
 * Defines one generic HR lookup entry, whose EntityKind decides whether it acts as a department,
 * profession, allowance, deduction, skill, document type or another listed kind. Salary fields
 * such as Amount, AmountKind and SalaryElementKind sit beside tree fields (Parent, NodeType) and
 * links to an account, item, employee and cost center, so one class carries the fields for every
 * kind.
 */
using FluentNHibernate.Mapping;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR.Salary;
using Data.VO.Resources;
using System.Collections.Generic;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Store;
using Data.DAO.Commons;

namespace Data.VO.HR
{
    [Audited]
    public class HRDictionaryVO : AppBaseEntity
    {
        #region Enums

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum AmountKinds
        {
            [DescriptionResourceKey("AmountKinds_Amount")]
            Amount,
            [DescriptionResourceKey("AmountKinds_Percentage")]
            Percentage,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum EntityKinds
        {
            [DescriptionResourceKey("Department")]
            Department,
            [DescriptionResourceKey("ProfessionList")]
            Profession,
            [DescriptionResourceKey("AllowanceList")]
            Allowance,
            [DescriptionResourceKey("DeductionList")]
            Deduction,
            [DescriptionResourceKey("OnceOffAllowanceList")]
            OnceOffAllowance,
            [DescriptionResourceKey("OnceOffDeductionList")]
            OnceOffDeduction,
            [DescriptionResourceKey("SkillsList")]
            Skills,
            [DescriptionResourceKey("DocumentTypes")]
            DocumentType,
            [DescriptionResourceKey("LeaseAdditionalFee")]
            LeaseAdditionalFee,
            [DescriptionResourceKey("TaskType")]
            CRMTaskType,
            /// <summary>
            /// LoanCategory and CreditCategory carry no resource key, unlike the other kinds.
            /// </summary>
            LoanCategory,
            CreditCategory
        }

        /// <summary>
        /// EmployeeVO.TotalAllowance leaves out entries of kind BasicSaraly, so giving an allowance
        /// this kind removes its amount from the allowance total.
        /// </summary>
        public enum SalaryElementKinds
        {
            None,
            BasicSaraly,
            OverTime
        }

        #endregion

        #region Primitive Properties

        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        /// <summary>
        /// Both descriptions are looked up from resources by enum value on each read and have no
        /// backing field.
        /// </summary>
        public virtual string AccountTypeDescription => DataHelper.GetDescriptionResource(NodeType);
        public virtual EntityKinds EntityKind { get; set; }
        public virtual string EntityKindDescription => DataHelper.GetDescriptionResource(EntityKind);
        /// <summary>
        /// A byte, so values run from 0 to 255.
        /// </summary>
        public virtual byte ExperienceYears { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual bool IsDefault { get; set; }
        public virtual bool IsBasicSalary { get; set; }
        public virtual AmountKinds AmountKind { get; set; }
        public virtual SalaryElementKinds SalaryElementKind { get; set; }
        public virtual string Note { get; set; }
       
        #endregion

        #region Genaral
        /// <summary>
        /// DistributeByProject uses the shared CommonVO toggle type rather than a bool.
        /// </summary>
        public virtual CommonVO.ToggleOption DistributeByProject { get; set; }
        #endregion

        #region Dependencies

        /// <summary>
        /// Points to another entry of this same type, so entries can form a tree.
        /// </summary>
        public virtual HRDictionaryVO Parent { get; set; }
        public virtual AccountVO Account { get; set; }

        #endregion

        #region Parents

        public virtual IList<OnceOffCalculationEmployeeVO> OnceOffCalculationEmployees { get; set; }

        public virtual EmployeeVO Employee { get; set; }

        public virtual ItemVO Item { get; set; }
        #endregion

        #region Childs

        public virtual CostCenterVO CostCenterMain { get; set; }
        #endregion
    }
}
