/*
 * Carries one outgoing WhatsApp message: phone, text body, message type and an optional media
 * attachment holding file bytes, name, MIME type, and fields for a report and its data.
 */
using Data.VO.Commons;
using System;
using static Data.DTO.ERP.WhatsApp.ChatMessageDTO;

namespace Data.DTO.ERP.WhatsApp
{
    public class BrilliantWhatsAppDTO
    {
        public String Phone { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// WhatsAppMessageTypes is nested in ChatMessageDTO and is brought in by the static using.
        /// </summary>
        public WhatsAppMessageTypes Type { get; set; }
        public BWADocument Media { get; set; }
    }

    public class BWADocument
    {
        public string FileName { get; set; }
        public byte[] File { get; set; }
        public string MimeType { get; set; }
        public string FormId { get; set; }
        public ReportVO Report { get; set; }
        /// <summary>
        /// Declared dynamic, so its members are resolved at run time and the compiler does not
        /// check them.
        /// </summary>
        public dynamic ReportData { get; set; }
    }
}
