/*
 * Holds the state of one file transfer for display: progress, bytes moved, speed, remaining time,
 * both paths and the file's place in a batch.
 */
using System;


namespace Data.Services.Common
{

    public class FTPServerService
    {
        public double Progress { get; set; }
        public long TransferredBytes { get; set; }
        public double TransferSpeed { get; set; }
        public TimeSpan ETA { get; set; }
        public string RemotePath { get; set; }
        public string LocalPath { get; set; }
        public int FileIndex { get; set; }
        public int FileCount { get; set; }
    }
}
