namespace Data.Search.Settings
{
    /// <summary>The filters of the web menu list.</summary>
    public class WebMenuSH
    {
        public string Text { get; set; }
        public bool FetchHiddenMenu { get; set; }
    }
}
