/*
 * Audited vacation order and its mapping. An order for one employee spans FromDate to ToDate, may
 * be linked to a request, and owns its per-day detail rows. Orders also reference earlier orders
 * through LastVacationOrderParent and through VacationRequestHistory, whose key columns feed the
 * inverse LastVacationOrders lists here and on VacationRequestVO. ActualVacationDays,
 * VacationTypeDescription, VacationType, IsSaved and SignatureBase are not mapped in
 * VacationOrderMap.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class VacationOrderVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual DateTime OrderDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime FromDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime ToDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime? ReturnDate { get; set; }
        public virtual decimal VacationDays { get; set; }
        /// <summary>
        /// Gives the whole days from FromDate to ReturnDate, truncated by TimeSpan.Days, or zero
        /// when there is no return date; a return nine days and 23 hours after the start gives 9.
        /// </summary>
        public virtual decimal ActualVacationDays { get { return ReturnDate.HasValue ? (ReturnDate.Value - FromDate).Days : decimal.Zero; } }
        public virtual decimal Balance { get; set; }
        public virtual decimal Remaining { get; set; }
        public virtual string Note { get; set; }
        public virtual string ReturnNote { get; set; }

        public virtual VacationVO Vacation { get; set; }
        public virtual EmployeeVO? Employee { get; set; }
        public virtual VacationRequestVO VacationRequest { get; set; }
        /// <summary>
        /// Stored in the VacationRequestHistory column, which is the key column of
        /// VacationRequestVO.LastVacationOrders, so setting it adds this order to that request's
        /// list.
        /// </summary>
        public virtual VacationRequestVO VacationRequestHistory { get; set; }

        public virtual IList<VacationOrderDetailVO> VacationOrderDetails { get; set; }
        public virtual IList<VacationOrderVO> LastVacationOrders { get; set; }
        /// <summary>
        /// Self-reference whose column keys the inverse LastVacationOrders collection of the parent
        /// order.
        /// </summary>
        public virtual VacationOrderVO LastVacationOrderParent { get; set; }
        public virtual VacationOrderVO.VacationTypes VacationType { get; set; }
        public virtual string VacationTypeDescription { get { return VacationType.GetDescriptionResource(); } }
        public virtual bool IsSaved { get; set; }

        /// <summary>
        /// Initialized so that a new order always has a SignatureBase instance.
        /// </summary>
        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();

        public virtual OnceOffCalculationSettingVO OnceOffCalculation { get; set; }
        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }
        public virtual bool CreateSalaryOnceOffAllowance { get; set; }
        public virtual decimal OnceOffAmount { get; set; }
        public VacationOrderVO()
            : base()
        {
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum VacationDateTypes
        {
            [DescriptionResourceKey(nameof(LocalResources.OrderDate))]
            OrderDate = 1,
            [DescriptionResourceKey(nameof(LocalResources.StartDate))]
            StartDate = 2,
            [DescriptionResourceKey(nameof(LocalResources.EndDate))]
            EndDate = 3
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum VacationTypes
        {
            [DescriptionResourceKey(nameof(LocalResources.OrderVO_Kinds_Order))]
            Order = 1,
            [DescriptionResourceKey(nameof(LocalResources.VacationType_Redemption))]
            Redemption = 2,
        }
    }

    public class VacationOrderMap : EntityWithUserEditedMapping<VacationOrderVO>
    {
        public VacationOrderMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index($"Vacation_Code");
            // Number carries a unique constraint, while Code is only indexed.
            Map(e => e.Number).Unique();
            Map(e => e.OrderDate);
            Map(e => e.FromDate);
            Map(e => e.ToDate);
            Map(e => e.ReturnDate);
            Map(e => e.Note);
            Map(e => e.ReturnNote);
            Map(e => e.VacationDays);
            Map(e => e.Balance);
            Map(e => e.Remaining);

            Map(e => e.CreateSalaryOnceOffAllowance);
            Map(e => e.OnceOffAmount);

            References(e => e.Vacation, "Vacation").Cascade.None().Not.LazyLoad().Fetch.Select();
            References(e => e.Employee, "Employee").Index($"Employee_Code").Not.Nullable().Cascade.None().Not.LazyLoad().Fetch.Select();
            References(e => e.VacationRequest, "VacationRequest").Cascade.None().Not.LazyLoad().Fetch.Select();
            References(e => e.VacationRequestHistory, "VacationRequestHistory").Cascade.None().Not.LazyLoad();
            References(e => e.LastVacationOrderParent, "LastVacationOrderParent").Cascade.None().Not.LazyLoad();

            References(e => e.OnceOffCalculation, "OnceOffCalculation");
            // Merging the order also merges its linked salary once-off record.
            References(e => e.SalaryOnceOff, "SalaryOnceOff").Cascade.Merge();


            // The collection is inverse with AllDeleteOrphan. Each detail's own VacationOrder
            // reference writes the key, details dropped from the list are deleted, and rows load
            // eagerly in VacationDate order.
            HasMany(e => e.VacationOrderDetails)
                .KeyColumn($"VacationOrder")
                .Not.LazyLoad().Fetch.Select().Cascade.AllDeleteOrphan()
                .Inverse().Not.KeyNullable().Not.KeyUpdate()
                .BatchSize(25).Fetch.Select()
                .OrderBy(o => o.VacationDate);


            // Loaded eagerly through an outer join and merged with the parent, but never deleted
            // with it.
            HasMany(e => e.LastVacationOrders)
                .KeyColumn($"LastVacationOrderParent")
                .Not.LazyLoad().Cascade.Merge()
                .Inverse().Not.KeyNullable().Not.KeyUpdate()
                .BatchSize(25).Fetch.Join();
        }
    }



}
