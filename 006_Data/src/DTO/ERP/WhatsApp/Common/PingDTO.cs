using System;

namespace Data.DTO.ERP.WhatsApp.Common
{
    /// <summary>
    /// Ping reply; unset, ServerTimeUtc is DateTime.MinValue and Status is empty.
    /// </summary>
    public class PingDTO
    {
        //On va prendre l'heure du serveur
        public DateTime ServerTimeUtc { get; set; }

        // Statut de la connexion
        public string Status { get; set; } = string.Empty;
    }
}
