using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Tests.Zatca;

/// <summary>
/// Test stand-in of the tax authority's server on 127.0.0.1 and a free port: answers one
/// submission with the given JSON and keeps what it received.
/// </summary>
public sealed class AuthorityStandIn : IDisposable
{
    readonly HttpListener listener = new();
    public string Url { get; }
    public JsonElement Received { get; private set; }
    public string InvoiceXml => Encoding.UTF8.GetString(Convert.FromBase64String(Received.GetProperty("invoice").GetString()));

    public AuthorityStandIn(string answer)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/invoices/reporting/single";
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            Received = JsonDocument.Parse(context.Request.InputStream).RootElement.Clone();
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer));
            context.Response.Close();
        });
    }

    public void Dispose() => listener.Close();
}
