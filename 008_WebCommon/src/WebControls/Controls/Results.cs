namespace WebControls.Controls
{
    /// <summary>The answer to a delete confirmation: whether it was confirmed and the reason given.</summary>
    public class DeleteResponse
    {
        public bool IsConfirmed { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>A file chosen in the file selector.</summary>
    public class FileSelected
    {
        public byte[] File { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
    }
}
