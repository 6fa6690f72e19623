/*
 * Drives a card payment terminal over one TCP connection by writing one text command per line and
 * reading back one reply line. Connect opens the shared TcpClient, and Send, SendReport and
 * getStatus each write a command on it. Each returns the first line received and logs it with a
 * timestamp to the console and a text file. Pay builds a sale from an invoice, starts it, then
 * polls status every three seconds for about thirty seconds, reading the result JSON on completion
 * and sending cancelTransaction otherwise. updateTransaction pushes a confirmation prompt back to
 * the terminal only when a reply resembles a known card message.
 */
using Data.VO.Store;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Business.Store;
using Data.CommonMethods;

namespace Business.Commons.NgeniusPaymentMachine
{
    public class NgeniusTerminal
    {
        /// <summary>
        /// The one connection shared by every command method; Connect replaces it, and the send
        /// methods check Connected before writing, so a connection must already be open when Send
        /// is called without connectDevice.
        /// </summary>
        private TcpClient tcpClient;
        /// <summary>
        /// A relative path, so the log lands in the process's current directory; it is created on
        /// first write and appended to afterwards.
        /// </summary>
        string logFile = "NgeniusTerminal_Log.txt";

        public string[] typeOfTransaction = new string[] { "eposSale" };
        public string[] parameterType = new string[] { "Numeric", "alphanumeric", "barcode", "boolean" };

        /// <summary>
        /// Set only from tcpClient.Connected at the end of Connect and in Disconnect, so it is not
        /// refreshed if the link drops between those calls.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Opens a new TcpClient to the given host and port. A failed connect only writes the
        /// exception message to the console; the finally block then reads Connected, which is
        /// false, so callers learn of the failure from the false return.
        /// </summary>
        public bool Connect(string server = "localhost", int port = 8085)
        {
            try
            {
                tcpClient = new TcpClient();
                tcpClient.Connect(server, port);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                IsConnected = tcpClient.Connected;
            }


            return IsConnected;
        }
        /// <summary>
        /// Closes the shared client if one exists and copies its Connected state into IsConnected;
        /// before any Connect this does nothing.
        /// </summary>
        public void Disconnect()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
                IsConnected = tcpClient.Connected;
            }
        }

        /// <summary>
        /// Writes one command line and returns the first reply line, or null when no connection is
        /// open or the stream has ended. With connectDevice true it first connects using
        /// paymentMachine.server and PortName, where PortName must hold a decimal integer or
        /// Convert.ToInt32 throws.
        /// </summary>
        public string Send(TransactionTypes transactionType, string message, PaymentMachine paymentMachine, bool connectDevice = false)
        {
            if (connectDevice)
            {
                if (!Connect(paymentMachine.server, Convert.ToInt32(paymentMachine.PortName)))
                    return null;
                // Before a sale starts the terminal must report idle, with a status containing "No
                // TXN" or "SYSTEM IDLE"; any other status is returned without sending the start
                // command, and Pay, receiving it as a non-empty reply, goes on to poll.
                if (transactionType == TransactionTypes.StartTransaction)
                {
                    string status = getStatus(paymentMachine);
                    if (status == null || (!status.Contains("No TXN") & !status.Contains("SYSTEM IDLE")))
                        return status;
                }
            }

            if (tcpClient != null && tcpClient.Connected)
            {

                NetworkStream stream = tcpClient.GetStream();

                // The writer and reader wrap the shared stream and are not disposed, since
                // disposing them would also close the network stream.
                StreamWriter writer = new StreamWriter(stream);
                StreamReader reader = new StreamReader(stream);

                writer.WriteLine(message);
                writer.Flush();

                string logMessage;
                while (true)
                {
                    string receivedMessage = reader.ReadLine();

                    // An end-of-day reply triggers a Z report over the same connection, and the
                    // report's reply is returned in place of the original line.
                    if (receivedMessage != null && receivedMessage.Contains("EOD"))
                        receivedMessage = SendReport(paymentMachine);
                    logMessage = "[" + DateTime.Now.ToString() + "]" + receivedMessage + "\r\n";
                    if (logMessage.Length > 0)
                    {
                        Console.WriteLine(logMessage);
                        if (!File.Exists(logFile))
                            File.Create(logFile).Close();
                        StreamWriter logWriter = File.AppendText(logFile);
                        logWriter.Write(logMessage);
                        logWriter.Close();
                        return receivedMessage;
                    }
                    else
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
                }
            }

            return null;
        }

        /// <summary>
        /// Requests a Z report with report(Z, false), connecting first when needed, and returns the
        /// first reply line; if that connect fails, Connected stays false and null is returned.
        /// </summary>
        public string SendReport(PaymentMachine paymentMachine)
        {
            string message = "report(Z, false)";
            string logMessage;

            if (tcpClient == null || !tcpClient.Connected)
                Connect(paymentMachine.server, Convert.ToInt32(paymentMachine.PortName));

            if (tcpClient.Connected)
            {

                NetworkStream stream = tcpClient.GetStream();

                StreamWriter writer = new StreamWriter(stream);
                StreamReader reader = new StreamReader(stream);

                writer.WriteLine(message);
                writer.Flush();

                while (true)
                {
                    string receivedMessage = reader.ReadLine();

                    logMessage = "[" + DateTime.Now.ToString() + "]" + receivedMessage + "\r\n";
                    if (logMessage.Length > 0)
                    {
                        Console.WriteLine(logMessage);
                        if (!File.Exists(logFile))
                            File.Create(logFile).Close();
                        StreamWriter logWriter = File.AppendText(logFile);
                        logWriter.Write(logMessage);
                        logWriter.Close();
                        return receivedMessage;
                    }
                    else
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
                }
            }

            return null;
        }

        /// <summary>
        /// Serializes with Newtonsoft defaults and the declared property names, giving for example
        /// {"success":false,"amount":"1250","sourceid":"42","type":"eposSale"}.
        /// </summary>
        public string startTransaction(NgeniusTransaction ngeniusTransaction)
        {
            return JsonConvert.SerializeObject(ngeniusTransaction);
        }

        /// <summary>
        /// Runs a full card sale for the invoice and returns a two-item list: index 0 is the
        /// completion flag as a bool, index 1 the last status or summary text. The invoice is
        /// passed by ref and gets Sourceid, ApprovalCode and CreditCardNumber written back.
        /// </summary>
        public ArrayList Pay(ref InvoiceVO invoice, PaymentMachine paymentMachine)
        {
            string sourceid, cardType, authCode = "";
            bool complete;
            string status = string.Empty;
            // Sourceid is cleared only at the normal end of this method, so a value found here
            // comes from an earlier call that returned early; its result is fetched and reported
            // to the terminal before a new sale starts.
            if (!string.IsNullOrEmpty(invoice.Sourceid))
            {
                status = Send(TransactionTypes.GetResult, "getResult(" + invoice.Sourceid + ")", paymentMachine);
                // This amount is the rounded total as current-culture text with its decimal mark,
                // such as 12.5, unlike the minor-unit form built below.
                updateTransaction(paymentMachine, $"{Math.Round(invoice.InvoiceTotalNet, 2)}", status, true, invoice.Sourceid);
            }
            ArrayList arrayList = new ArrayList();
            // A fresh random non-negative number identifies the new sale and is stored on the
            // invoice at once, so any early return below leaves it there for the next call.
            NgeniusTransaction ngeniusTransaction = new NgeniusTransaction()
            {
                sourceid = $"{new Random().Next()}",
            };
            invoice.Sourceid =ngeniusTransaction.sourceid;
            ngeniusTransaction.type = "eposSale";
            ngeniusTransaction.amount = $"{Math.Round(invoice.InvoiceTotalNet, 2):F2}";
            // The amount is sent without separators, so a value rounded to two places becomes an
            // integer count of minor units; 12.50 becomes "1250". A value with no fraction digits,
            // such as 12, is formatted as 12.00 and becomes "1200".
            ngeniusTransaction.amount= ngeniusTransaction.amount.Replace(",", "");
            ngeniusTransaction.amount = ngeniusTransaction.amount.Replace(".", "");

            // connectDevice is true here, so this call opens the connection that every later
            // command in this method reuses.
            status = Send(TransactionTypes.StartTransaction, "startTransaction " + startTransaction(ngeniusTransaction), paymentMachine, true);
            
            // Null means no connection or no reply, and the sale is reported as not complete with
            // that status.
            if (string.IsNullOrEmpty(status))
            {
                arrayList.Add(false);
                arrayList.Add(status);
                return arrayList;
            }

            complete = false;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // The 30 second limit is checked only before each pass, and each pass waits 3 seconds
            // before asking, so a pass begun at 29 s finishes its poll after 32 s; about ten polls
            // fit in the window.
            while (!complete && stopwatch.Elapsed.TotalSeconds < 30)
            {
                Task.Delay(3000).Wait();
                status = getStatus(paymentMachine);

                if (string.IsNullOrEmpty(status))
                {
                    arrayList.Add(complete);
                    arrayList.Add(status);
                    return arrayList;
                }
                // After an end-of-day reply the Z report response replaces the status and is
                // stored as the approval code, and the JSON parse below then works on that
                // response.
                if (!string.IsNullOrEmpty(status) && status.Contains("EOD"))
                {
                    status = Send(TransactionTypes.SendReport, "report(Z, false)", paymentMachine);
                    invoice.ApprovalCode = status;
                }
                // A case-sensitive match on lowercase "error" ends the sale at once, leaving
                // Sourceid set for the next call.
                if (!string.IsNullOrEmpty(status) && status.Contains("error"))
                {
                    
                    invoice.ApprovalCode = status;
                    arrayList.Add(complete);
                    arrayList.Add(status);
                    return arrayList;
                }
                try
                {
                    // The reply may carry text before its JSON body, so parsing starts at the
                    // first brace. With no brace IndexOf gives -1 and Substring throws, as do bad
                    // JSON and a missing complete property; the catch turns each of these into an
                    // updateTransaction call and the loop polls again.
                    int jsonStartIndex = status.IndexOf('{');
                    using (JsonDocument document = JsonDocument.Parse(status.Substring(jsonStartIndex)))
                    {
                        JsonElement root = document.RootElement;
                        complete = root.GetProperty("complete").GetBoolean();

                        // On completion updateTransaction runs twice, first with isComplete false
                        // and no sourceid, then with the real flag and the terminal's sourceid;
                        // each call sends only if the status resembles a known card message.
                        if (complete)
                        {
                            updateTransaction(paymentMachine, ngeniusTransaction.amount, status, false);
                            authCode = root.GetProperty("authCode").ToString();
                            cardType = root.GetProperty("cardType").ToString();
                            sourceid = root.GetProperty("sourceid").ToString();

                            // A blank authCode after trimming falls back to the terminal's
                            // sourceid as the approval code.
                            authCode = authCode.Trim();
                            if (string.IsNullOrEmpty(authCode))
                            {
                                invoice.ApprovalCode = sourceid;
                            }
                            else
                            {
                                invoice.ApprovalCode = authCode;
                            }
                            invoice.CreditCardNumber = cardType;
                            updateTransaction(paymentMachine, ngeniusTransaction.amount, status, complete, sourceid);
                            // The status becomes a readable summary, for example "Payment is True,
                            // authCode: 123456, cardType: Debit".
                            status = $"Payment is {complete}, authCode: {authCode}, cardType: {cardType}";
                            if (!string.IsNullOrEmpty(sourceid))
                                Send(TransactionTypes.GetResult, "getResult(" + sourceid + ")", paymentMachine);
                        }
                    }
                }
                catch (Exception)
                {
                    updateTransaction(paymentMachine, ngeniusTransaction.amount, status, complete);
                }
            }
            stopwatch.Stop();
            // A sale still incomplete after the window is cancelled on the terminal, and the
            // cancel reply becomes the returned status.
            if (!complete)
            {
                status = Send(TransactionTypes.CancelTransaction, "cancelTransaction()", paymentMachine, false);
                updateTransaction(paymentMachine, ngeniusTransaction.amount, status, complete);
            }
            arrayList.Add(complete);
            arrayList.Add(status);
            // Clearing Sourceid marks the sale as settled whether or not it completed, so the next
            // Pay skips the leftover lookup.
            invoice.Sourceid = string.Empty;
            return arrayList;
        }

        /// <summary>
        /// Sends a confirmation prompt only when msg resembles one of the known card messages and
        /// returns Send's reply; otherwise it returns an empty string without sending anything.
        /// </summary>
        public string updateTransaction(PaymentMachine paymentMachine, string amount, string msg, bool isComplete = false, string sourceid = "")
        {
            string message = String.Empty;
            string[] expectedResponses = new string[]
            {
                    "No card detected. Cancelling transaction",
                    "Error reading card, remove card and click OK to retry",
                    "Card Declined",
                    "Please swipe card for this transaction",
                    "Transaction terminated, remove card and click OK",
                    "Please insert card in chip and pin reader",
                    "Card expired",
                    "PIN Entry cancelled by user, remove card and click OK",
                    "PIN Entry timed out, remove card and click OK",
                    "Card Declined Offline",
                    "Refer to payment device for further instructions",
                    "Error processing transaction, remove card and click OK",
                    "Card Not Accepted",
            };

            if (!string.IsNullOrEmpty(msg))
            {
                foreach (string expectedResponse in expectedResponses)
                {
                    // The match counts the characters that stand at the same place in both, and
                    // the threshold is 80% of the prompt length. For "Card Declined" (13 chars) the
                    // threshold is 10.
                    int similarityThreshold = (int)(expectedResponse.Length * 0.8);
                    // Characters are compared by position from the start, so a prompt matches only
                    // when msg begins with it, and the same prompt after other text would not line
                    // up. For "Card expired" (12 chars) 9 matching places suffice.
                    if (CountCommonCharacters(msg, expectedResponse) >= similarityThreshold)
                    {
                        message = msg;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(message))
                return string.Empty;

            {
                // Interpolating the anonymous object uses its ToString, so the command reads as
                // updateTransaction({ isComplete = False, amount = 1250, ... }) with C# casing for
                // booleans.
                var options = new
                {
                    isComplete = isComplete,
                    amount = amount,
                    auth_id = "0",
                    ptroIn = "0",
                    sourceid = sourceid,
                    currency = "0784",
                    display = true,
                    message = message,
                    position = "confirm",
                    parameterType = "alphanumeric",
                    key = "OK",
                };
                return Send(TransactionTypes.UpdateTransaction, $"updateTransaction({options})", paymentMachine);
            }
        }
        /// <summary>
        /// Counts the places, up to the shorter length, where both strings hold the same character;
        /// the comparison is case-sensitive.
        /// </summary>
        private int CountCommonCharacters(string str1, string str2)
        {
            return str1.Zip(str2).Count(o => o.First == o.Second);
        }

        /// <summary>
        /// Asks for the terminal's state on the existing connection and returns the first reply
        /// line, or null when not connected; unlike Send it never connects and does not handle
        /// end-of-day replies.
        /// </summary>
        public string getStatus(PaymentMachine paymentMachine)
        {
            string message = "getStatus()";

            if (tcpClient != null && tcpClient.Connected)
            {
                NetworkStream stream = tcpClient.GetStream();

                StreamWriter writer = new StreamWriter(stream);
                StreamReader reader = new StreamReader(stream);

                writer.WriteLine(message);
                writer.Flush();

                while (true)
                {
                    string receivedMessage = reader.ReadLine();

                    string logMessage = "[" + DateTime.Now.ToString() + "]" + receivedMessage + "\r\n";
                    if (logMessage.Length > 0)
                    {
                        Console.WriteLine(logMessage);
                        if (!File.Exists(logFile))
                            File.Create(logFile).Close();
                        StreamWriter logWriter = File.AppendText(logFile);
                        logWriter.Write(logMessage);
                        logWriter.Close();
                        return receivedMessage;
                    }
                    else
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
                }
            }

            return null;
        }

        /// <summary>
        /// Sends the Z report command through Send without connecting, so it returns null unless a
        /// connection is already open.
        /// </summary>
        public string PrintReport(PaymentMachine paymentMachine)
        {
            return Send(TransactionTypes.SendReport, "report(Z, false)", paymentMachine);
        }

       
        /// <summary>
        /// Only StartTransaction changes Send's behaviour, by adding the idle check; the other
        /// values just label the call.
        /// </summary>
        public enum TransactionTypes
        {
            StartTransaction = 1,
            UpdateTransaction,
            CancelTransaction,
            GetResult,
            SendReport,
        }
    }

    /// <summary>
    /// The start-command payload serialized by startTransaction; Pay never sets success, so it is
    /// sent as false.
    /// </summary>
    public class NgeniusTransaction
    {
        public bool success { get; set; }
        public string amount { get; set; }
        public string sourceid { get; set; }
        public string type { get; set; }
    }
}
