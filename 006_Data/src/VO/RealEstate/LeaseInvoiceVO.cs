/*
 * Entity tying one store invoice to its parent lease. A lease may have several such rows.
 */
using System.ComponentModel.DataAnnotations;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    public class LeaseInvoiceVO : AppBaseEntity
    {
        public virtual LeaseVO LeaseParent { get; set; }
        public virtual Data.VO.Store.InvoiceVO Invoice { get; set; }
    }
}
