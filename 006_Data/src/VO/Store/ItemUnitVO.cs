/*
 * Holds one saleable unit of an item: barcode, prices, conversion rate, gift quantities and
 * dimensions, with an Area derived from Shape. Envers audits the class, and its virtual members
 * let NHibernate proxy it for lazy loading.
 */
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;

namespace Data.VO.Store
{
    /// <summary>
    /// unit of measure . eg. 100 mm length
    /// </summary>
    [AuditedAttribute]
    public class ItemUnitVO : AppBaseEntity
    {
        /// <summary>
        /// Display text for each shape is looked up through the resource key on that value.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Shapes
        {
            [DescriptionResourceKey("ItemUnitVO_Shapes_Square")]
            Square = 0,
            [DescriptionResourceKey("ItemUnitVO_Shapes_Rectangle")]
            Rectangle = 1,
            [DescriptionResourceKey("ItemUnitVO_Shapes_Triangle")]
            Triangle = 2,
            [DescriptionResourceKey("ItemUnitVO_Shapes_Circle")]
            Circle = 3,
            [DescriptionResourceKey("ItemUnitVO_Shapes_Ellipse")]
            Ellipse = 4,
            [DescriptionResourceKey("ItemUnitVO_Shapes_Parallelogram")]
            Parallelogram = 5
        }

        public virtual string BarCode { get; set; }
        public virtual decimal ConversionRate { get; set; }
        public virtual decimal ForGiftQuantity { get; set; }
        public virtual decimal EntitleQuantity { get; set; }
        public virtual decimal SalePrice { get; set; }
        public virtual decimal PurchasePrice { get; set; }
        public virtual decimal Height { get; set; }
        public virtual decimal Width { get; set; }
        private decimal _area = 0;
        /// <summary>
        /// The getter recomputes Area from Shape, Height and Width and stores the result in _area,
        /// so a value set or loaded earlier is returned only when Shape matches none of the named
        /// cases.
        /// </summary>
        public virtual decimal Area
        {
            get
            {
                // Circle and Ellipse take Height and Width as their full axes; Parallelogram is
                // base times height.
                if (Shape == Shapes.Circle)
                {
                    // With Height 10 and Width 10 this gives about 78.54; PI comes in at double
                    // precision before the decimal math.
                    _area = (decimal)System.Math.PI * (Height / 2) * (Width / 2);
                }
                else if (Shape == Shapes.Ellipse)
                {
                    _area = (decimal)System.Math.PI * (Height / 2) * (Width / 2);
                }
                else if (Shape == Shapes.Parallelogram)
                {
                    _area = Height * Width;
                }
                else if (Shape == Shapes.Square || Shape == Shapes.Rectangle)
                {
                    _area = Height * Width;
                }
                else if (Shape == Shapes.Triangle)
                {
                    // Height 4 and Width 3 give an area of 6.
                    _area = (Height * Width / 2);
                }
                return _area;
            }
            set => _area = value;
        }
        public virtual decimal Count { get; set; }
        public virtual bool IsCustomerBillable { get; set; }
        public virtual Shapes Shape { get; set; }

        public virtual ItemVO Item { get; set; }
        public virtual ItemAttributeVO Unit { get; set; }
        /// <summary>
        /// NHibernate fills this lazily from LinkedBarcodeVO rows whose ItemUnit column points at
        /// this unit.
        /// </summary>
        public virtual IList<LinkedBarcodeVO> LinkedBarcodeList { get; set; }
    }
}
