/*
 * Holds database connection settings together with the parameters of a background service, and
 * moves them between a Connection, a ServiceParameters object and an XML config file. The copying
 * constructor takes the connection fields from an existing Connection. SetServiceParameters and
 * GetServiceParameters convert between the text and integer forms used here and in
 * ServiceParameters. GetConnectionService reads config.xml from a given folder and returns a new
 * instance rather than changing the one it is called on.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Data.VO.Commons.Reminder;
using Data.VO.HR.Attendance;
using Data.VO.Store;

namespace Data
{
    [Serializable]
    public class ConnectionService : Connection
    {
        public AttendanceMachineVO.DeleteExistingDataTypes DeleteExistingData { get; set; }
        /// <summary>
        /// Defaults to 7, the same as ServiceParameters.StartFromDays.
        /// </summary>
        public int StartFromDays { get; set; } = 7;

        public ConnectionService()
        {
        }

        /// <summary>
        /// Copies the connection settings one by one. StartFromDays and DeleteExistingData keep
        /// their defaults until SetServiceParameters is called.
        /// </summary>
        public ConnectionService(Connection connection)
        {
            DBType = connection.DBType;
            ConnectionStringWithoutDB = connection.ConnectionStringWithoutDB;
            ConnectionString = connection.ConnectionString;
            Dialect = connection.Dialect;
            Driver = connection.Driver;
            IntegratedSecurity = connection.IntegratedSecurity;
            Server = connection.Server;
            DataBaseName = connection.DataBaseName;
            DataBaseCode = connection.DataBaseCode;
            User = connection.User;
            DataBaseKind = connection.DataBaseKind;
            Password = connection.Password;
            DataBaseFile = connection.DataBaseFile;
            IsAudited = connection.IsAudited;
            IsReadOnly = connection.IsReadOnly;
            UserName = connection.UserName;
            UseSecondLevelCache = connection.UseSecondLevelCache;
            UseSlidingExpiration = connection.UseSlidingExpiration;
            DefaultExpiration = connection.DefaultExpiration;
            this.command_timeout = connection.command_timeout;
        }


        /// <summary>
        /// SetValuesFromVOObject
        /// </summary>
        public void SetServiceParameters(ServiceParameters serviceParameters)
        {
            // Each numeric value changes form as it is copied. An expiration of 300 becomes "300",
            // and a port of "4370" becomes 4370. A port text that is not numeric makes
            // Convert.ToInt32 throw FormatException.
            DefaultExpiration = Convert.ToString(serviceParameters.DefaultExpiration);
            CronExprission = serviceParameters.CronExprission;
            IPAddress = serviceParameters.IPAddress;
            MachinePort = Convert.ToInt32(serviceParameters.MachinePort);
            StartFromDays = serviceParameters.StartFromDays;
            DeleteExistingData = serviceParameters.DeleteExistingData;
        }

        /// <summary>
        /// return Serlised In Stratup path -> Config.xml file 
        /// </summary>
        public ConnectionService GetConnectionService(string StartupPath)
        {
            // The path is joined with a backslash, so a StartupPath of "svc" gives
            // "svc\config.xml".
            var fileName = StartupPath + "\\" + "config.xml";

            // A missing file raises a plain Exception before any deserialization is attempted.
            if (!File.Exists(fileName))
                throw new Exception("Con't found service config file");

            ConnectionService result;

            // Deserialize Singleton (Service Connection ) from config file : #For Auto starup Service 
            var serializer = new XmlSerializer(typeof(ConnectionService));
            using (var reader = new StreamReader(fileName))
            {
                // XmlSerializer builds a fresh ConnectionService from the XML. The using block
                // closes the reader even if deserialization throws.
                result = (ConnectionService)serializer.Deserialize(reader);
            }

            return result;
        }

        public ServiceParameters GetServiceParameters()
        {
            // Reverses SetServiceParameters, so the expiration text "300" comes back as 300 and
            // the port 4370 comes back as "4370". An expiration text that is not numeric throws
            // FormatException here.
            return new ServiceParameters
            {
                DefaultExpiration = Convert.ToInt32(this.DefaultExpiration),
                CronExprission = CronExprission,
                IPAddress = IPAddress,
                MachinePort = Convert.ToString(MachinePort),
                StartFromDays = StartFromDays,
                DeleteExistingData = DeleteExistingData
            };
        }

    }

    /// <summary>
    /// Plain settings object with defaults: 300 for expiration, Hourly schedule, port "4370" and 7
    /// start days. DestinationPath is a public field that neither conversion method in
    /// ConnectionService copies.
    /// </summary>
    public class ServiceParameters
    {
        public int DefaultExpiration { get; set; } = 300;
        public ItemPriceChangeVO.CronExprission CronExprission { get; set; } = ItemPriceChangeVO.CronExprission.Hourly;
        public string IPAddress { get; set; }
        public string MachinePort { get; set; } = "4370";
        public int StartFromDays { get; set; } = 7;
        public string DestinationPath;
        public AttendanceMachineVO.DeleteExistingDataTypes DeleteExistingData { get; set; }
    }
}
