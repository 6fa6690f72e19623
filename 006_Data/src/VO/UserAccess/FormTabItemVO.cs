using Data.Mapping;

namespace Data.VO.UserAccess
{
    /// <summary>A tab (or field group) of a form that can be hidden per user; a parent row names the form.</summary>
    public class FormTabItemVO : AppBaseEntity
    {
        public virtual string FormId { get; set; }
        public virtual string TabId { get; set; }
        public virtual FormTabItemVO Parent { get; set; }
    }

    public class FormTabItemMap : EntityWithNameMapping<FormTabItemVO>
    {
        public FormTabItemMap()
        {
            Map(e => e.FormId);
            Map(e => e.TabId);
            References(e => e.Parent, "Parent").Cascade.None().Not.LazyLoad();
        }
    }
}
