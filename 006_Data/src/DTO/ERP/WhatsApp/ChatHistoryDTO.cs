/*
 * Pairs one chat summary with the list of its messages.
 */
using Data.DTO.ERP.WhatsApp;
using System.Collections.Generic;
using Data.DTO.ERP.WhatsApp.Chat;

namespace Data.DTO.ERP.WhatsApp
{
    public class ChatHistoryDTO
    {
        public ChatDTO Chat { get; set; }
        public IList<ChatMessageDTO> ChatMessagList { get; set; }
    }
}
