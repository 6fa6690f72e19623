/*
 * Entity tying one store order to its parent lease. A lease may have several such rows.
 */
using System.ComponentModel.DataAnnotations;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    public class LeaseOrderVO : AppBaseEntity
    {
        public virtual LeaseVO LeaseParent { get; set; }
        public virtual Data.VO.Store.OrderVO LeaseOrder { get; set; }
    }
}
