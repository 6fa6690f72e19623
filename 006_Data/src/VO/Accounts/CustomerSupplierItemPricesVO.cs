/*
 * Holds a sale and purchase price that applies to one item and unit for one customer or supplier.
 * The code shown for the row is chosen from the barcode, then the item's code, then a stored
 * fallback.
 */
using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Resources;

namespace Data.VO.Accounts
{
    /// <summary>
    /// Envers audits this entity's own columns but does not require the referenced item, unit or
    /// customer to be audited.
    /// </summary>
    [Audited(TargetAuditMode = RelationTargetAuditMode.NotAudited)]
    public class CustomerSupplierItemPricesVO : AppBaseEntity
    {

        #region public properties
        /// <summary>
        /// Note
        /// </summary>
        public virtual string Note { get; set; }
        /// <summary>
        /// Bar Code
        /// </summary>
        public virtual string BarCode { get; set; }
        /// <summary>
        /// Code
        /// </summary>
        public virtual string CodeDisplay { 
           get { 
               // The barcode wins when present, otherwise the item's code is used, and only when
               // neither exists is the value last assigned through the setter returned. For
               // example, BarCode "" with an item coded "A10" returns "A10".
               if (string.IsNullOrEmpty(BarCode) && Item != null) 
                   return Item.Code;
               else if (!string.IsNullOrEmpty(BarCode)) 
                   return BarCode;
               else return _codeDisplay; 
           } 
           set => _codeDisplay = value; 
       }
        private string _codeDisplay;
        /// <summary>
        /// Item
        /// </summary>
        public virtual ItemVO Item { get; set; }
        /// <summary>
        /// Customer Supplier
        /// </summary>
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
      
        public virtual ItemAttributeVO Unit { get; set; }
        /// <summary>
        /// Sale Price
        /// </summary>
        public virtual decimal SalePrice { get; set; }
        /// <summary>
        /// Purchase Price
        /// </summary>
        public virtual decimal PurchasePrice { get; set; }

        #endregion

        #region constructors
        public CustomerSupplierItemPricesVO()
        {

        }

        #endregion
    }

}
