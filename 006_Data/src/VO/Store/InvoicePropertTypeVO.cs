/*
 * Links an invoice type value to an InvoicePropertiesVO, with Envers auditing and a Fluent
 * NHibernate mapping that caches rows in the second-level cache.
 */
using Data.DAO.Commons;
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store
{
    [Audited]
    public class InvoicePropertyTypeVO : AppBaseEntity
    {

        #region Properties
        public virtual InvoiceVO.InvoiceTypes Type { get; set; }
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
        #endregion
    }

    public class InvoicePropertyTypeMap : EntityWithIdMapping<InvoicePropertyTypeVO>
    {
        public InvoicePropertyTypeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Type);
            // The foreign key column is named InvoiceProperty, and LazyLoad defers fetching the
            // parent properties until this reference is first read.
            References(e => e.InvoiceProperty, "InvoiceProperty").LazyLoad();
        }
    }
}
