/*
 * Holds the text of a single chat message button.
 */
using System;
namespace Data.DTO.ERP.WhatsApp
{
    public class ChatMessageButtonDTO
    {
        public String Text { get; set; }
    }
}
