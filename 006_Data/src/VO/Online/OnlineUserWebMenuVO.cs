namespace Data.VO.Online
{
    /// <summary>One web menu entry an online user may open, with what the user may do there.</summary>
    public class OnlineUserWebMenuVO : AppBaseEntity
    {
        public virtual OnlineUserVO OnlineUser { get; set; }
        public virtual WebMenuVO WebMenu { get; set; }
        public virtual bool IsShow { get; set; }
        /// <summary>Set, it gives every right below.</summary>
        public virtual bool AllowAll { get; set { field = value; if (value) AllowAdd = AllowDelete = AllowEdit = AllowPrint = AllowTranslation = true; } }
        public virtual bool AllowAdd { get; set; }
        public virtual bool AllowDelete { get; set; }
        public virtual bool AllowEdit { get; set; }
        public virtual bool AllowPrint { get; set; }
        public virtual bool AllowTranslation { get; set; }
    }
}
