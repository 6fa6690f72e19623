/*
 * Lists the kinds of host the program can run as.
 */
namespace Data.CommonMethods
{
    public enum RuntimePlatforms
    {
        Windows,
        API,
        Web
    }
}
