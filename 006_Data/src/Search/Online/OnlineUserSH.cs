namespace Data.Search.Online
{
    /// <summary>The filters of the online user list.</summary>
    public class OnlineUserSH
    {
        public string Text { get; set; }
    }
}
