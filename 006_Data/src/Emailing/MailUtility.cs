using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Data.Emailing
{
    /// <summary>
    /// Sends e-mail through the company's SMTP account. Recipient takes a comma- or
    /// semicolon-separated list; empty entries are skipped. The signature ends every body.
    /// </summary>
    public class MailUtility
    {
        private readonly string _signature;
        private readonly string _host;
        private readonly int _port;
        private readonly string _email;
        private readonly string _password;

        public MailUtility(string signature, string host, int port, string email, string password)
        {
            _signature = signature;
            _host = host;
            _port = port;
            _email = email;
            _password = password;
        }

        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// Sends the message. Errors are swallowed unless throwOnError is set, as a reminder that
        /// cannot be mailed must not stop its caller.
        /// </summary>
        public async Task Send(IList<Attachment> attachments = null, bool isBodyHtml = true, string cc = null, bool throwOnError = false)
        {
            try
            {
                using var message = new MailMessage { From = new MailAddress(_email), Subject = Subject ?? string.Empty, Body = (Body ?? string.Empty) + _signature, IsBodyHtml = isBodyHtml };
                foreach (var to in Split(Recipient))
                    message.To.Add(to);
                foreach (var copy in Split(cc))
                    message.CC.Add(copy);
                foreach (var attachment in attachments ?? Array.Empty<Attachment>())
                    message.Attachments.Add(attachment);
                using var client = new SmtpClient(_host, _port) { EnableSsl = true, Credentials = new NetworkCredential(_email, _password) };
                await client.SendMailAsync(message);
            }
            catch (Exception) when (!throwOnError)
            {
            }
        }

        private static IEnumerable<string> Split(string addresses) =>
            (addresses ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }
}
