namespace Business.Commons
{
    /// <summary>
    /// Where the outside services are reached: the report FTP server, the UAE e-invoicing provider,
    /// the translation service and the server-location lookup of the web settings page. A program sets these from its appsettings.json section
    /// "ServiceAddresses"; the defaults point at this machine.
    /// </summary>
    public static class ServiceAddresses
    {
        public static string FtpHost { get; set; } = "ftp://127.0.0.1";
        public static string FtpUser { get; set; } = "enterprise";
        public static string FtpPassword { get; set; } = "enterprise";
        public static string UAEInvoicingUrl { get; set; } = "http://127.0.0.1:5095/api/v1/ae/";
        public static string TranslateUrl { get; set; } = "http://127.0.0.1:5096/translate_a/single";
        public static string IpInfoUrl { get; set; } = "http://127.0.0.1:5099/json/";
    }
}
