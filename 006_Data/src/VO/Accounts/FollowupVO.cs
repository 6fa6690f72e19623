/*
 * Holds a follow-up request between two users about a voucher, an invoice or an order, with its
 * send date, status and note, and maps it with Fluent NHibernate. Status is stored as its enum
 * value and shown through StatusDescription, which reads the localized text named on each enum
 * member.
 */
using Data.Mapping;
using Data.VO.Resources;
using Data.VO.Store;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A follow-up request sent from one user to another about a voucher, an invoice or an order.
    /// </summary>
    public class FollowupVO : AppBaseEntityWithCode
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_Pending")] Pending = 0,
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_InProgress")] InProgress = 1,
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_Completed")] Completed = 2,
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_Rejected")] Rejected = 3
        }

        /// <summary>
        /// Defaults to the local time when the object is built; a loaded row gets the stored value
        /// instead.
        /// </summary>
        public virtual DateTime SendDate { get; set; } = DateTime.Now;
        public virtual Statuses Status { get; set; }
        public virtual string Note { get; set; }
        public virtual UserVO FromUser { get; set; }
        public virtual UserVO ToUser { get; set; }
        public virtual VoucherVO Voucher { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual OrderVO OrderVO { get; set; }

        /// <summary>
        /// Computed on each read and absent from FollowupMap, so it is never stored.
        /// </summary>
        public virtual string StatusDescription => DAO.Commons.DataHelper.GetDescriptionResource(Status);
    }

    public class FollowupMap : EntityWithIdMapping<FollowupVO>
    {
        public FollowupMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.SendDate);
            Map(e => e.Status);
            Map(e => e.Note);
            // No reference cascades, so the users, voucher, invoice and order must already be
            // persisted before the follow-up is flushed.
            References(e => e.FromUser, "FromUser").Cascade.None();
            References(e => e.ToUser, "ToUser").Cascade.None();
            References(e => e.Voucher, "Voucher").Cascade.None();
            References(e => e.Invoice, "Invoice").Cascade.None();
            References(e => e.OrderVO, "OrderVO").Cascade.None();
        }
    }
}
