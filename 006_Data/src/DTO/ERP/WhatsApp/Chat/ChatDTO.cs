/*
 * Summarizes one chat for a list with its last message, message id, contact and Unix timestamp;
 * Time is recomputed from the timestamp on every read.
 */
using Data.DTO.ERP.WhatsApp.Common;
using System;

namespace Data.DTO.ERP.WhatsApp.Chat
{
    public class ChatDTO
    {
        public string LastMessage { get;set;}
        public long? Timestamp { get; set; }
        public string Time { get { return FormatTimestamp(this.Timestamp); } }
        public string MessageId {  get; set; }

        public Data.DTO.ERP.WhatsApp.Common.ContactDTO Contact { get; set; }

        /// <summary>
        /// Converts Unix seconds to local time and compares calendar dates against the local clock.
        /// Null gives "--", today gives 24-hour HH:mm such as 14:05, and the previous day gives
        /// "Yesterday". Any other day, including a future one, gives yyyy-MM-dd.
        /// </summary>
        public static string FormatTimestamp(long? timestamp)
        {
            if (!timestamp.HasValue)
            {
                return "--";
            }

            // FromUnixTimeSeconds throws ArgumentOutOfRangeException for seconds outside its
            // supported range.
            DateTimeOffset chatTime = DateTimeOffset.FromUnixTimeSeconds(timestamp.Value).ToLocalTime();
            DateTimeOffset now = DateTimeOffset.Now;

            if (chatTime.Date == now.Date)
            {
                return $"{chatTime:HH:mm}";
            }

            if (chatTime.Date == now.AddDays(-1).Date)
            {
                return "Yesterday";
            }

            return chatTime.ToString("yyyy-MM-dd");
        }
    }
}
