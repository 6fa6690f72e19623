/*
 * Converts a BEException into a serialisable error payload with a status code, both message parts,
 * the numeric code and its enum name.
 */
using Business;
using Data;
using System;

namespace Data.VO.Commons
{
    public class ExceptionVO {

        public int StatusCode { get; set; }

        public string MainMessage { get; set; }

        public string DetailMessage { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorType { get; set; }

        /// <summary>
        /// Local time taken when the object is constructed, not when the exception was thrown.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;

      
        public static ExceptionVO FromBEException(BEException exception, int statusCode = 400)
        {
            return new ExceptionVO
            {
                StatusCode = statusCode,
                MainMessage = exception.MainMessage,
                DetailMessage = exception.DetailMessage,
                ErrorCode = exception.HResult,
                ErrorType = Enum.IsDefined(typeof(BEException.MessageNumber), exception.HResult)
                            ? ((BEException.MessageNumber)exception.HResult).ToString()
                            : "UnknownError"
            };
        }
       
    }
}
