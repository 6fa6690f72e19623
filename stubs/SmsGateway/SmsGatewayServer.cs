// Stand-in for the SMS gateway: the websms request of user, pass, sid (sender), mno (numbers), type
// (3 plain text, 4 Unicode) and text. Nothing is sent to a phone: each accepted message is kept in
// Messages and answered with its id; a missing field is refused.
using System.Collections.Concurrent;

namespace SmsGateway
{
    public class SmsGatewayServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5097";

        public record Message(string Id, string User, string Sender, string[] Numbers, int Type, string Text);

        public ConcurrentQueue<Message> Messages { get; } = new();

        public static async Task Main(string[] args)
        {
            await new SmsGatewayServer().Build(args.FirstOrDefault() ?? DefaultUrl).RunAsync();
        }

        public WebApplication Build(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.MapGet("/websmpp/websms", (string user, string pass, string sid, string mno, int? type, string text) =>
            {
                if (new[] { user, pass, sid, mno, text }.Any(string.IsNullOrEmpty) || type is not (3 or 4))
                    return Results.Text("Error: user, pass, sid, mno, type (3 or 4) and text are required.", statusCode: 400);
                var message = new Message(Guid.NewGuid().ToString("N"), user, sid,
                    mno.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries), type.Value, text);
                Messages.Enqueue(message);
                return Results.Text($"Response: {message.Id}, Numbers: {message.Numbers.Length}");
            });
            return app;
        }
    }
}
