/*
 * Estate unit record whose changes are audited by Envers. Photo holds raw bytes mapped to a column
 * sized to the largest int length.
 */
using System.ComponentModel.DataAnnotations;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    [Audited()]
    public class EstateUnitVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }
    }

}
