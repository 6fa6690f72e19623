/*
 * Entity pairing one store invoice with the lease it bills. It has no Audited attribute, unlike
 * several entities beside it.
 */
using System.ComponentModel.DataAnnotations;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    public class AdditionalFeeInvoiceVO : AppBaseEntity
    {
        public virtual Data.VO.Store.InvoiceVO Invoice { get; set; }
        public virtual LeaseVO Lease { get; set; }
    }

}
