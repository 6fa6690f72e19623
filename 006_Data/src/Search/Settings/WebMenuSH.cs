namespace Data.Search.Settings
{
    public class WebMenuSH
    {
    }
}
