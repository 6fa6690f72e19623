/*
 * Describes an employee as an audited NHibernate entity: identity and personal fields, bank
 * details, references to lookup entities, and child lists of skills, documents, vacation orders
 * and salary items. Members are virtual so NHibernate can build lazy proxies. Salary figures are
 * computed on read. BasicSalary and VacationBalances each run a new DAO query by Id, while
 * allowances and deductions are summed from the loaded SalaryElements list, so TotalSalary mixes a
 * database call with in-memory data.
 */
using FluentNHibernate.Mapping;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.Online;
using Data.VO.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Construction;
using Data.DAO.HR;
using Data.DAO.HR.Vacation;
using Data.VO.HR.Vacation;

namespace Data.VO.HR
{
    [Audited]
    public class EmployeeVO : AppBaseEntity
    {
        #region Enums

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum EmployeeStatuses
        {
            [DescriptionResourceKey("Employed")]
            Employed,
            [DescriptionResourceKey("Left")]
            Left,
            [DescriptionResourceKey("TemplateVO_Kinds_All")]
            All,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Genders
        {
            [DescriptionResourceKey("Genders_Male")]
            Male,
            [DescriptionResourceKey("Genders_Female")]
            Female,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum MaritalStatuses
        {
            /// <summary>
            /// Numbering starts at 1, so an unset MaritalStatus (0) matches none of the named
            /// values.
            /// </summary>
            [DescriptionResourceKey("MaritalStatuses_Single")]
            Single = 1,
            [DescriptionResourceKey("MaritalStatuses_Married")]
            Married,
            [DescriptionResourceKey("MaritalStatuses_Divorced")]
            Divorced,
            [DescriptionResourceKey("MaritalStatuses_Widow")]
            Widow,
        }

        #endregion

        #region Primitive Properties

        public virtual string EmployeeID { get; set; }
        public virtual DateTime? IDExpiry { get; set; }
        public virtual string SurName { get; set; }
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual string Note { get; set; }
        public virtual MaritalStatuses MaritalStatus { get; set; }
        public virtual Genders Gender { get; set; }
        public virtual string WorkingDays { get; set; }
        public virtual DateTime? ServiceEndDate { get; set; }
        /// <summary>
        /// New instances default to today's date with the time cut off, and values loaded from the
        /// database replace these.
        /// </summary>
        public virtual DateTime DateOfBirth { get; set; } = DateTime.Now.Date;
        public virtual DateTime JoiningDate { get; set; } = DateTime.Now.Date;

        #region Helper Properties

        /// <summary>
        /// Runs a query keyed by Id on every read, so reading it in a loop costs one round trip
        /// each time.
        /// </summary>
        public virtual decimal BasicSalary => new SalaryElementDAO().GetBasicSalaryByEmployeeId(Id);

        /// <summary>
        /// Elements whose dictionary kind is BasicSaraly are skipped because the basic amount
        /// already comes from BasicSalary. A null or empty list gives zero.
        /// </summary>
        public virtual decimal TotalAllowance => 
            SalaryElements?.Count > 0 ?
            SalaryElements.Where(o => o.ElementKind == SalaryElementItemVO.ElementKinds.Allowance && o.Element.SalaryElementKind != HRDictionaryVO.SalaryElementKinds.BasicSaraly)
            .Sum(o => o.Amount) : decimal.Zero;

        public virtual decimal TotalDeduction =>
            SalaryElements?.Count > 0 ?
            SalaryElements.Where(o => o.ElementKind == SalaryElementItemVO.ElementKinds.Deduction)
            .Sum(o => o.Amount) : decimal.Zero;

        /// <summary>
        /// Example: a basic salary of 5000, allowances of 500 and 300, and one deduction of 200
        /// give 5000 + 800 - 200 = 5600.
        /// </summary>
        public virtual decimal TotalSalary => BasicSalary + TotalAllowance - TotalDeduction;

        #endregion


        #endregion

        #region Dependencies

        public virtual string IBAN { get; set; }
        public virtual string BankAccountNumber { get; set; }
        public virtual HRDictionaryVO Department { get; set; }
        public virtual HRDictionaryVO Profession { get; set; }
        public virtual NationalityVO Nationality { get; set; }
        public virtual ClassificationVO Classification { get; set; }
        public virtual BankVO Bank { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO AccruedSalaryAccount { get; set; }
        public virtual OnlineUserVO EmployeeUser { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();
        /// <summary>
        /// Contact and EmploymentDetail start as empty objects, so a new employee has them ready to
        /// fill in and to save along with it.
        /// </summary>
        public virtual ContactVO Contact { get; set; } = new ContactVO();
        public virtual EmploymentDetailVO EmploymentDetail { get; set; } = new EmploymentDetailVO();
        public virtual ProjectVO DefaultProject { get; set; }
        
        #endregion

        #region Parents

        public virtual IList<OnceOffCalculationEmployeeVO> OnceOffCalculationEmployees { get; set; }

        #endregion

        #region Childs

        public virtual IList<VacationOrderVO> VacationOrders { get; set; }
        /// <summary>
        /// Builds a fresh list from a DAO query on each access, so changes made to the returned
        /// list are not kept.
        /// </summary>
        public virtual IList<VacationBalanceReportVO> VacationBalances => new VacationBalanceReportDAO().GetVacationSummaryBalanceByEmployeeId(Id);

        public virtual IList<SalaryOnceOffItemVO> SalaryOnceOffs { get; set; }
        
        public virtual IList<SalaryElementItemVO> SalaryElements { get; set; }
        
        /// <summary>
        /// Skills and Documents start as empty lists, so items can be added before the first save
        /// without a null check.
        /// </summary>
        public virtual IList<EmployeeSkillVO> Skills { get; set; } = new List<EmployeeSkillVO>();

        public virtual IList<DocumentVO> Documents { get; set; } = new List<DocumentVO>();

        #endregion
    }
}
