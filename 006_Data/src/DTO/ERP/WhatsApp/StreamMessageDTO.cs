/*
 * Holds one streamed message's sender, content and UTC instant. LocalDateTime is computed from
 * that instant on each read.
 */
using System;

namespace Data.DTO.ERP.WhatsApp
{
    public class StreamMessageDTO
    {
        public string From { get; set; }
        public string Content { get; set; }
        public DateTimeOffset DateTimeUTC { get; set; }
        public DateTime LocalDateTime { get { return DateTimeUTC.ToLocalTime().DateTime; } }
    }
}
