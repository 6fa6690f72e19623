// Stand-in for the translation service: answers translate_a/single in its array format
// [[["translated","source",...]],...,"source language"], with the text unchanged, since no
// translation engine is to be had here. A request without q or tl is refused.
namespace Translate
{
    public class TranslateServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5096";

        public static async Task Main(string[] args)
        {
            await new TranslateServer().Build(args.FirstOrDefault() ?? DefaultUrl).RunAsync();
        }

        public WebApplication Build(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.MapGet("/translate_a/single", (string q, string tl, string sl) =>
            {
                if (string.IsNullOrEmpty(q) || string.IsNullOrEmpty(tl))
                    return Results.BadRequest();
                var source = string.IsNullOrEmpty(sl) || sl == "auto" ? "und" : sl;
                return Results.Json(new object[] { new object[] { new object[] { q, q, null, null, 1 } }, null, source });
            });
            return app;
        }
    }
}
