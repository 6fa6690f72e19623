/*
 * Vacation redemption record and its mapping, holding the order date, days, balance, notes and an
 * optional once-off salary allowance with its amount. Unlike the other vacation entities, it has
 * no audit attribute and no cache setting, and its base mapping is
 * EntityWithUserEditedCreatedDateMapping.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using System;

namespace Data.VO.HR.Vacation
{
    public class VacationRedemptionVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual DateTime OrderDate { get; set; }
        public virtual decimal VacationDays { get; set; }
        public virtual decimal Balance { get; set; }
        public virtual string Note { get; set; }
        public virtual string ReturnNote { get; set; }
        public virtual decimal Remaining { get; set; }

        public virtual VacationVO Vacation { get; set; }
        public virtual EmployeeVO? Employee { get; set; }
        public virtual OnceOffCalculationSettingVO OnceOffCalculation { get; set; }
        public virtual HRDictionaryVO OnceOffElement { get; set; }
        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }
        public virtual bool CreateSalaryOnceOffAllowance { get; set; }
        public virtual decimal OnceOffAmount { get; set; }

        /// <summary>
        /// Has no explicit base call, though C# still calls the parameterless base constructor.
        /// </summary>
        public VacationRedemptionVO()
        {
        }
    }

    public class VacationRedemptionMap : EntityWithUserEditedCreatedDateMapping<VacationRedemptionVO>
    {
        public VacationRedemptionMap()
            : base()
        {
            Map(x => x.Number);
            Map(x => x.Code);
            Map(x => x.OrderDate);
            Map(x => x.VacationDays);
            Map(x => x.Balance);
            Map(x => x.Note);
            Map(x => x.ReturnNote);
            Map(x => x.Remaining);
            Map(x => x.CreateSalaryOnceOffAllowance);
            Map(x => x.OnceOffAmount);

            // Vacation and Employee take their column names from the mapping conventions in
            // effect, while the other references name their columns explicitly.
            References(x => x.Vacation);
            References(x => x.Employee);
            References(e => e.OnceOffCalculation, "OnceOffCalculation");
            References(e => e.OnceOffElement, "OnceOffElement");
            // Merging a redemption also merges its linked salary once-off record; the other
            // references do not cascade.
            References(e => e.SalaryOnceOff, "SalaryOnceOff").Cascade.Merge();

        }
    }
}
