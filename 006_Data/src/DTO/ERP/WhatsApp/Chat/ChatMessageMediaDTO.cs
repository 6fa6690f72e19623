/*
 * Holds one chat media attachment as raw bytes with a file name and media kind. Size is derived
 * from the bytes on each read.
 */
using System;

namespace Data.DTO.ERP.WhatsApp.Chat
{
    public class ChatMessageMediaDTO
    {
        public byte[] File { get; set; }
        /// <summary>
        /// Byte count of File; for example, a 2048-byte array gives 2048.
        /// </summary>
        public long? FileSize
        {
            get
            {
                return File?.Length; // null propagates automatically
            }
        }
        public MediaTypes Type { get; set; }
        public string FileName { get; set; }

        public enum MediaTypes
        {
            Image = 1,
            Video = 2,
            Document = 3,
            Audio = 4
        }
    }
}
