/*
 * Defines an audited entry of a maintenance request and its mapping. An entry can reference a
 * kind, part and defective module, and it holds quantity, price, up to three photos and the item's
 * weight and dimensions. Total is recomputed as quantity × price on every read. Dimension is a
 * text view built from three numeric fields: reading it formats them, and assigning it parses text
 * back into them. Only the three numeric fields are mapped, not the text form.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceRequestKindVO : AppBaseEntity
    {
        /// <summary>
        /// This caches the last computed or assigned total, and the next read replaces it.
        /// </summary>
        private decimal _total;
        public virtual decimal Quantity { get; set; }
        public virtual decimal Price { get; set; }
        public virtual decimal Total
        {
            get 
            {
                // For example, quantity 3 and price 12.5 give 37.5. An assigned Total lasts only
                // until the next read.
                _total = Quantity * Price;
                return _total;
            }
            set
            {
                _total = value;
            }
        }
        public virtual string Note { get; set; }
        public virtual string Description { get; set; }
        public virtual byte[] Photo1 { get; set; }
        public virtual byte[] Photo2 { get; set; }
        public virtual byte[] Photo3 { get; set; }
        public virtual string FileName { get; set; }
        public virtual bool Repeated { get; set; }
        public virtual bool HasDeductedQuantity { get; set; }
        public virtual int ItemSequence { get; set; }
        public virtual decimal Weight { get; set; }
        public virtual decimal DimensionLength { get; set; }
        public virtual decimal DimensionWidth { get; set; }
        public virtual decimal DimensionHeight { get; set; }
        /// <summary>
        /// This property is not mapped; it reads and writes the three mapped dimension fields.
        /// </summary>
        public virtual string Dimension
        {
            get
            {
                // A Fraction of 2 gives format F2, so 1.5 prints as "1.50". Zero or a negative
                // value prints whole numbers. Numbers are formatted in the current culture.
                string format = Fraction > 0 ? "F" + Fraction : "F0";
                return $"{DimensionLength.ToString(format)} × {DimensionWidth.ToString(format)} × {DimensionHeight.ToString(format)}";
            }

            set
            {
                try
                {
                    // Text is split on '×' or lowercase 'x', so "10 x 20.5 x 3" gives 10, 20.5 and
                    // 3. Parts after the third are ignored, and parsing follows the current
                    // culture.
                    var lengths = value.Trim().Split(new char[] { '×', 'x' }, StringSplitOptions.RemoveEmptyEntries);
                    // Text with fewer than three parts, such as "10 x 20", sets all three
                    // dimensions to zero.
                    if (lengths.Length >= 3)
                    {
                        DimensionLength = decimal.Parse(lengths[0].Trim());
                        DimensionWidth = decimal.Parse(lengths[1].Trim());
                        DimensionHeight = decimal.Parse(lengths[2].Trim());
                    }
                    else
                    {
                        DimensionLength = decimal.Zero;
                        DimensionWidth = decimal.Zero;
                        DimensionHeight = decimal.Zero;
                    }
                }
                catch (FormatException)
                {
                    throw;
                }
                catch (Exception)
                {
                    DimensionLength = decimal.Zero;
                    DimensionWidth = decimal.Zero;
                    DimensionHeight = decimal.Zero;
                }
            }

        }
        public virtual MaintenanceModuleVO MaintenanceKind { get; set; }
        public virtual MaintenanceModuleVO MaintenancePart { get; set; }
        public virtual MaintenanceModuleVO MaintenanceDefective { get; set; }
        public virtual MaintenanceRequestVO MaintenanceRequest { get; set; }
    }
    /// <summary>
    /// Total is mapped, so the computed quantity × price is what gets stored.
    /// </summary>
    public class MaintenanceRequestKindMap : EntityWithIdMapping<MaintenanceRequestKindVO>
    {
        public MaintenanceRequestKindMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Quantity);
            Map(e => e.Price);
            Map(e => e.Total);
            Map(e => e.Description);
            Map(e => e.Photo1).Length(int.MaxValue);
            Map(e => e.Photo2).Length(int.MaxValue);
            Map(e => e.Photo3).Length(int.MaxValue);
            Map(e => e.Note).Length(750);
            Map(x => x.FileName);
            Map(e => e.Repeated);
            Map(e => e.HasDeductedQuantity);
            Map(e => e.ItemSequence);
            Map(e => e.Weight);
            Map(e => e.DimensionLength);
            Map(e => e.DimensionWidth);
            Map(e => e.DimensionHeight);
            References(x => x.MaintenanceKind, "MaintenanceKind").Cascade.None();
            References(x => x.MaintenancePart, "MaintenancePart").Cascade.None();
            References(x => x.MaintenanceDefective, "MaintenanceDefective").Cascade.None();
            // Each entry must belong to a request.
            References(x => x.MaintenanceRequest, "MaintenanceRequest").Cascade.None().Not.Nullable();
        }
    }
}
