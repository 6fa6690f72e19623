using AutoMapper;
using Data;

namespace DTO.Management.System
{
    /// <summary>
    /// Database connection settings sent to and returned from the hosted site.
    /// </summary>
    public class DataBaseDTO
    {
        public string Server { get; set; }
        public string DataBaseName { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool IsAudited { get; set; }
        public Connection.DataBaseKinds DataBaseKind { get; set; }
    }

    public class DataBaseProfile : Profile
    {
        public DataBaseProfile()
        {
            CreateMap<Connection, DataBaseDTO>();
        }
    }

    /// <summary>
    /// Progress of an update download, handed on after each step.
    /// </summary>
    public class UpdateDownloadDTO
    {
        public enum UpdateStatus { DownloadProcessing, DownloadCompleted, ExtractingZIPFile, SetIISSettings, Finished }
        public UpdateStatus Status { get; set; }
        public double Progress { get; set; }
    }
}
