/*
 * Bundles a token and tenant name with a chat message and a message status; either may be unset.
 */
using Data.DTO.ERP.WhatsApp.Chat;
using System;

namespace Data.DTO.ERP.WhatsApp
{
    public class StreamDTO
    {
        public String Token { get; set; }
        public string TenantName { get; set; }
        public ChatMessageDTO Message { get; set; }
        public ChatMessageStatusDTO MessageStatus { get; set; }
    }
}
