namespace Data.Search
{
    public class ServerSelectSH
    {
    }
}
