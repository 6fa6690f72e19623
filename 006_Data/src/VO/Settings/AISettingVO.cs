namespace Data.VO.Settings
{
    using Data.Mapping;
    using System.Linq.Expressions;
    public class AISettingVO : AppBaseEntity
    {
        public virtual string OCRAPIKey { get; set; }
        /// <summary>The address of the OCR service; empty for the vendor's own.</summary>
        public virtual string OCRAddress { get; set; }
    }
    public class AISettingMap : EntityBaseMapping<AISettingVO>
    {
        public AISettingMap()
        {
            Cache.NonStrictReadWrite();
            // Keys longer than 500 characters do not fit this column.
            Map(e => e.OCRAPIKey).Length(500);
            Map(e => e.OCRAddress).Length(500);
        }
    }

}
