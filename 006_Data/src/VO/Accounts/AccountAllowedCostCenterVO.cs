/*
 * Defines an audited link row between an account and a cost center, carrying a byte sequence
 * number and a note. AccountAllowedCostCenterMap stores both references as eager, non-cascading
 * foreign keys, and indexes the Account column.
 */
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Accounts
{
    [AuditedAttribute()]
    public class AccountAllowedCostCenterVO : AppBaseEntity
    {
        /// <summary>
        /// As a byte, the sequence runs from 0 to 255, and AccountMap orders AllowedCostCenters by
        /// it.
        /// </summary>
        public virtual byte ItemSequence { get; set; } = default!;
        public virtual string Note { get; set; } = default!;

        public virtual AccountVO Account { get; set; } = default!;
        public virtual Data.VO.Accounts.CostCenterVO CostCenter { get; set; } = default!;
      

    }

    public class AccountAllowedCostCenterMap : EntityWithIdMapping<AccountAllowedCostCenterVO>
    {
        public AccountAllowedCostCenterMap()
        {
            Map(e => e.ItemSequence);
            Map(x => x.Note);
            References(x => x.Account, "Account").Cascade.None().Not.LazyLoad().Index("AccountAllowedCC_Account");
            References(x => x.CostCenter, "CostCenter").Cascade.None().Not.LazyLoad();
        }
    }
}
