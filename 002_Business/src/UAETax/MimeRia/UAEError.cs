/*
 * Holds a success flag plus message and detail text describing an operation's outcome.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{

    public class UAEError : IUAEError
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
    }

}
