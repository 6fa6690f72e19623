/*
 * Links one customer or supplier to one representative as a row of its own, audited by NHibernate
 * Envers so each change to a link is kept in history. Both references are mapped without cascade,
 * so both ends must be saved first.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts.Representative
{
    /// <summary>
    /// Links a customer or supplier to one of its representatives.
    /// </summary>
    [Audited]
    public class CustomerSupplierRepresentativeVO : AppBaseEntity
    {
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
    }

    public class CustomerSupplierRepresentativeMap : EntityWithIdMapping<CustomerSupplierRepresentativeVO>
    {
        public CustomerSupplierRepresentativeMap()
        {
            References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
        }
    }
}
