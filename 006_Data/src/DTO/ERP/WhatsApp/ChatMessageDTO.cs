using Data.DTO.ERP.WhatsApp.Common;

namespace Data.DTO.ERP.WhatsApp
{
    /// <summary>A chat message as the WhatsApp service returns it.</summary>
    public class ChatMessageDTO
    {
        public enum WhatsAppMessageTypes { Text = 1, Image = 2, Video = 3, Document = 4, Audio = 5 }

        public string MessageId { get; set; }
        public ContactDTO Contact { get; set; }
    }
}
