/*
 * Audited vacation request and its mapping. A request for one employee covers FromDate to ToDate
 * with requested days and a balance. It lists the orders that point back to it through their
 * VacationRequestHistory column. SignatureBase is initialized but not mapped in
 * VacationRequestMap.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class VacationRequestVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual DateTime RequestDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime FromDate { get; set; } = DateTime.Now.Date;
        public virtual DateTime ToDate { get; set; } = DateTime.Now.Date;
        public virtual decimal RequestDays { get; set; }
        public virtual decimal Balance { get; set; }
        public virtual string Note { get; set; }

        public virtual VacationVO Vacation { get; set; }
        public virtual EmployeeVO? Employee { get; set; }
        public virtual IList<VacationOrderVO> LastVacationOrders { get; set; }

        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();
        public VacationRequestVO()
            : base()
        {
        }
    }

    public class VacationRequestMap : EntityWithUserEditedMapping<VacationRequestVO>
    {
        public VacationRequestMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index($"Request_Code");
            // Number gets a unique constraint, while Code has only a plain index.
            Map(e => e.Number).Unique();
            Map(e => e.RequestDate);
            Map(e => e.FromDate);
            Map(e => e.ToDate);
            Map(e => e.Note);
            Map(e => e.RequestDays);
            Map(e => e.Balance);

            References(e => e.Vacation, "Vacation").Cascade.None().Not.LazyLoad().Fetch.Select();
            References(e => e.Employee, "Employee").Index($"Employee_Code").Not.Nullable().Cascade.None().Not.LazyLoad().Fetch.Select();

            // The collection is inverse and keyed on VacationOrderVO.VacationRequestHistory, so
            // only that order-side reference links an order here. The list loads eagerly in
            // batches of 25, and merging the request merges its orders, but deletes do not
            // cascade.
            HasMany(e => e.LastVacationOrders)
                .KeyColumn($"VacationRequestHistory")
                .Not.LazyLoad().Cascade.Merge()
                .Inverse().Not.KeyNullable().Not.KeyUpdate()
                .BatchSize(25);
        }
    }
}
