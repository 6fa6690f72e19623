/*
 * Join entity pairing a representative, as landlord, with a real estate. IsShow is a boolean
 * stored for each pair.
 */
using System.ComponentModel.DataAnnotations;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.RealEstate
{
    public class LandlordRealEstateVO : AppBaseEntity
    {
        public virtual Data.VO.Accounts.Representative.RepresentativeVO Landlord { get; set; }
        public virtual RealEstateVO RealEstate { get; set; }
        public virtual bool IsShow { get; set; }
    }

}
