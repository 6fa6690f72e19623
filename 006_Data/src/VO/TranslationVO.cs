using Data.Mapping;

namespace Data.VO
{
    /// <summary>The user's own caption of a label or grid column of a form, in both languages.</summary>
    public class TranslationVO : AppBaseEntityWithCode
    {
        public virtual string FormID { get; set; }
        public virtual string ControlID { get; set; }
        public virtual bool IsGridColumn { get; set; }
        public virtual bool IsShow { get; set; }
    }

    public class TranslationMap : EntityWithNameMapping<TranslationVO>
    {
        public TranslationMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.FormID).Index("Translation_FormID");
            Map(e => e.ControlID);
            Map(e => e.IsGridColumn);
            Map(e => e.IsShow);
        }
    }
}
