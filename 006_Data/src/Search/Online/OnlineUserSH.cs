namespace Data.Search.Online
{
    public class OnlineUserSH
    {
    }
}
