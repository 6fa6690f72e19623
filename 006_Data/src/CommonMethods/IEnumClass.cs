using System.Linq;

namespace Data.CommonMethods
{
    /// <summary>
    /// Interface to represent wrapper enumeration.
    /// </summary>
    /// <remarks>
    /// Trick taken from: http://stackoverflow.com/a/424414/2530528
    /// </remarks>
    public interface IEnumClass
    {
        /// <summary>
        /// Returns the underlying value that the wrapper enumeration represents.
        /// </summary>
        object GetValue();
    }

 

}
