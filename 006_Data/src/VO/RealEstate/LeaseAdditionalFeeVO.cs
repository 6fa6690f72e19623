/*
 * Audited fee line on a lease, whose fee kind is an HR dictionary entry. Amount, Tax and
 * AmountIncludeTax are stored separately; nothing here derives one from the others.
 */
using System.ComponentModel.DataAnnotations;
using Data.VO.Accounts;
using Data.VO.HR;
using Data.VO.Store;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    [Audited()]
    public class LeaseAdditionalFeeVO : AppBaseEntity
    {
        public virtual LeaseVO Lease { get; set; }
        public virtual HRDictionaryVO AdditionalFee { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual decimal Tax { get; set; }
        public virtual decimal AmountIncludeTax { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// Stored independently of Invoice, so the flag and the link can disagree.
        /// </summary>
        public virtual bool IsInvoiced { get; set; }
    }

}
