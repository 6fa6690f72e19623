/*
 * Records one allowed payment type for an InvoicePropertiesVO, with a display description resolved
 * from the enum value and a cached Fluent NHibernate mapping.
 */
using Data.DAO.Commons;
using Data.Mapping;

namespace Data.VO.Store
{
    public class InvoicePropertyPaymentTypeVO : AppBaseEntity
    {
        #region Properties
        public virtual InvoicePropertiesVO.PaymentTypes PaymentType { get;  set; }
        /// <summary>
        /// This value is computed on every read through DataHelper, and since the map below does
        /// not include it, it is never stored.
        /// </summary>
        public virtual string PaymentTypeDiscription => DataHelper.GetDescriptionResource(this.PaymentType);
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }


        #endregion
    }

    public class InvoicePropertyPaymentTypeMap : EntityWithIdMapping<InvoicePropertyPaymentTypeVO>
    {
        public InvoicePropertyPaymentTypeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.PaymentType);
            References(e => e.InvoiceProperty, "InvoiceProperty").LazyLoad();
        }
    }
}
