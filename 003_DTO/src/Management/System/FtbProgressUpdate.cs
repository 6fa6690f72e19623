/*
 * Progress report carrying a percentage, completion flag, message and UTC creation timestamp.
 */
using System;

namespace DTO.Management.System
{
    public class FtbProgressUpdate
    {
        public int Percentage { get; set; }
        public bool IsComplete { get; set; }
        public string Message { get; set; } = string.Empty;
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }
}
