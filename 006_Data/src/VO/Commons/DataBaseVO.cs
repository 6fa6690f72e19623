namespace Data.VO.Commons
{
    /// <summary>The database a connection is made to, as the user enters it.</summary>
    public class DataBaseVO
    {
        public string Server { get; set; }
        public string DataBaseName { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool IsAudited { get; set; }
        public Connection.DataBaseKinds DataBaseKind { get; set; }
    }
}
