/*
 * Audited allocation record holding a code, number, date, amount and note, a Kind of Percentage
 * unless set otherwise, its items, and links to a voucher, branch and allocator account.
 */
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;


namespace Data.VO.Accounts.Allocation
{
    /// <summary>
    /// Envers keeps a revision history of this entity's changes.
    /// </summary>
    [Audited]
    public class AccountAllocationVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        /// <summary>
        /// Set to local time at construction, so an unset date is never DateTime.MinValue.
        /// </summary>
        public virtual DateTime AllocationDate { get; set; } = DateTime.Now;
        public virtual decimal AllocationAmount { get; set; }
        public virtual string Note { get; set; }
        public virtual Kinds Kind { get; set; } = Kinds.Percentage;


        /// <summary>
        /// Display text for each member is looked up in LocalResources under the member's key.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("AmountKinds_Percentage")]
            Percentage = 0,


            [DescriptionResourceKey("AccountAllocationVO_Kinds_Equally")]
            Equally = 1,
        }
        /// <summary>
        /// Starts empty so items can be added without a null check; because the mapping is inverse,
        /// each item must reference this parent.
        /// </summary>
        public virtual IList<AccountAllocationItemVO> AccountAllocationItems { get; set; } = new List<AccountAllocationItemVO>();
        public virtual VoucherVO Voucher { get; set; }


        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO AccountAllocator { get; set; }
    }
}
