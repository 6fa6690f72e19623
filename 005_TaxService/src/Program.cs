/*
 * Entry point with an empty Main, so running the program does nothing.
 */
namespace TaxService
{
    class Program
    {
        static void Main(string[] args)
        {
        }
    }

}
