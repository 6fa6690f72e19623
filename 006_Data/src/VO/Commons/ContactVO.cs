/*
 * Holds a customer's or supplier's phone, messaging, photo, fax, email, web and address details,
 * persisted through NHibernate with the mapping below.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;
using Data.VO.Accounts;

namespace Data.VO.Commons;

/// <summary>
/// Envers keeps a revision history of changes to this entity's audited properties.
/// </summary>
[Audited]
public class ContactVO:AppBaseEntity
{
    /// <summary>
    /// Members stay virtual so NHibernate can build lazy-loading proxies.
    /// </summary>
    public virtual String LandPhone { get; set; }
    public virtual String CellPhone { get; set; }
    public virtual String WaId { get; set; }
    public virtual Byte[] Photo { get; set; }
    public virtual String Fax { get; set; }
    public virtual String Email { get; set; }
    public virtual String WebSite { get; set; }
    public virtual String HomeAdrees { get; set; }
    public virtual String WorkAdrees { get; set; }
    public virtual String PostCode { get; set; }
    public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    public ContactVO() { }
}

public class ContactMap : EntityWithNameAndUserEditedCreatedDateMapping<ContactVO>
{
    public ContactMap()
    {
        Map(e => e.LandPhone);
        Map(e => e.CellPhone);
        Map(e => e.WaId);
        Map(e => e.Photo);
        Map(e => e.Fax);
        Map(e => e.Email);
        Map(e => e.WebSite);
        Map(e => e.HomeAdrees);
        Map(e => e.WorkAdrees);
        Map(e => e.PostCode);
        // Cascade.None means saving or deleting a contact leaves the linked customer or supplier
        // untouched, so that entity must already be persisted.
        References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
    }
}

