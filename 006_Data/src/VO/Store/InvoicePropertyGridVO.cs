/*
 * Stores per-field grid settings (visibility, read-only flag, width and display order) that belong
 * to one InvoicePropertiesVO, audited by Envers and mapped with Fluent NHibernate.
 */
using Data.DAO.Commons;
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers;
using NHibernate.Envers.Configuration.Attributes;


namespace Data.VO.Store
{
    [Audited]
    public class InvoicePropertyGridVO : AppBaseEntity
    {

        #region Properties

        public virtual string FieldId { get; set; }
        public virtual bool IsShow { get; set; }
        public virtual bool IsReadOnly { get; set; }
        public virtual int FieldWidth { get; set; }
        /// <summary>
        /// Holds the field's position in the grid; nothing here enforces that the values are unique
        /// or within a range.
        /// </summary>
        public virtual int SequenceOrder { get; set; }
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
        #endregion

    }

    /// <summary>
    /// This map derives from EntityWithNameMapping, while the sibling maps derive from
    /// EntityWithIdMapping.
    /// </summary>
    public class InvoicePropertyGridMap : EntityWithNameMapping<InvoicePropertyGridVO>
    {
        public InvoicePropertyGridMap()
        {
            Cache.NonStrictReadWrite();
           
            Map(e => e.FieldId);
            Map(e => e.IsShow);
            Map(e => e.FieldWidth);
            Map(e => e.SequenceOrder);
            Map(e => e.IsReadOnly);
            // The foreign key column is InvoiceProperty, and the parent properties are loaded only
            // when this reference is first accessed.
            References(e => e.InvoiceProperty, "InvoiceProperty").LazyLoad();
        }
    }
}
