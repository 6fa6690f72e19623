/*
 * Audited entity tying one real-estate unit to its parent lease. Neither link is marked required
 * in its mapping.
 */
using System.ComponentModel.DataAnnotations;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    [Audited()]
    public class LeaseUnitVO : AppBaseEntity
    {
        public virtual LeaseVO LeaseParent { get; set; }
        public virtual RealEstateUnitVO Unit { get; set; }
    }

}
