namespace Data.CommonMethods
{
    public class PaymentMachine
    {
        public string Id
        {
            get
            {
                return TerminalId;
            }
        }

        public string Name
        {
            get
            {
                return TerminalId;
            }
        }

        public bool IsDefault { get; set; }

        /// <summary>
        /// Id and Name both read TerminalId, so changing TerminalId changes both of them. An
        /// instance created without setting anything gets these defaults: serial port COM9 at 9600
        /// baud, server "localhost", tracing off, and Delay enabled. Timeout fields default to
        /// zero.
        /// </summary>
        public string TerminalId { get; set; } = "00000000";
        public string server { get; set; } = "localhost";
        public string PortName { get; set; } = "COM9";
        public int BaudRate { get; set; } = 9600;
        public short Timeout { get; set; }
        public int TxnTimeout { get; set; }
        public int UploadTimeout { get; set; }
        public string TracePath { get; set; } = "";
        public bool FlgTrace { get; set; }
        public bool FlgWaitRes { get; set; }
        public int DelayTimeout { get; set; }
        public bool Delay { get; set; } = true;
        public TerminalTypes TerminalType { get; set; }

        public enum TerminalTypes
        { 
            VeriPhone,
            Ngenius
        }
    }
}
