/*
 * Identifies a WhatsApp contact by Guid Id, WaId, phone number and name.
 */
using System;

namespace Data.DTO.ERP.WhatsApp.Common
{
    public class ContactDTO
    {
        public Guid Id { get; set; }
        public string WaId { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
    }
}
