using System;

namespace Data.VO.Commons
{
    /// <summary>A report file offered on the report server for a form.</summary>
    public class OnlineReportVO
    {
        public string Name { get; set; }
        public long Size { get; set; }
        public string FormattedSize => $"{Size / 1024d:0.##} KB";
        public DateTime Modified { get; set; }
        public string FormID { get; set; }
        public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Name);
    }
}
