/*
 * Reports a status change for one WhatsApp message with its contact and an optional error. Local
 * date-time and time of day are derived from the stored UTC instant on each read.
 */
using System;
using Data.DTO.ERP.WhatsApp.Common;

namespace Data.DTO.ERP.WhatsApp.Chat
{
    public class ChatMessageStatusDTO
    {
        public string MessageId { get; set; }
        public WhatsAppMessageStatus Status { get; set; }

        public DateTimeOffset DateTimeUTC { get; set; }
        /// <summary>
        /// Converts to the machine's local zone, then drops the offset, so the result has
        /// DateTimeKind.Unspecified.
        /// </summary>
        public DateTime LocalDateTime { get { return DateTimeUTC.ToLocalTime().DateTime; } }
        public TimeSpan Time { get { return LocalDateTime.TimeOfDay; } }
        public Data.DTO.ERP.WhatsApp.Common.ContactDTO Contact { get; set; }
        public Data.DTO.ERP.WhatsApp.Common.ErrorDTO? Error { get; set; }

        /// <summary>
        /// Values start at 1, so a default Status of 0 matches no named member.
        /// </summary>
        public enum WhatsAppMessageStatus
        {
            Sent = 1,
            Delivered = 2,
            Read = 3,
            Failed = 4,
            Played = 5
        }
    }
}
