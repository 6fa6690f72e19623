/*
 * Translates text into English or Arabic by sending it to the configured translate URL as a GET
 * query, leaving the source language to automatic detection. The translated segments are gathered
 * from the response JSON. Any failure, from the network call to a response without a translation,
 * comes back as an empty string, so callers cannot tell a failure from blank input.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace Business.Commons
{
    public class GoogleTranslateBE
    {
        private readonly HttpClient _httpClient;

        public GoogleTranslateBE()
        {
            _httpClient = new HttpClient();
        }

        public async Task<string> TranslateToEnglishAsync(string text)
        {
            return await TranslateInternalAsync(text, "en");
        }
        public async Task<string> TranslateToArabicAsync(string text)
        {
            return await TranslateInternalAsync(text, "ar");
        }
        private async Task<string> TranslateInternalAsync(string text, string targetLang)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // UrlEncode turns 'a b&c' into 'a+b%26c', so spaces and ampersands inside the text
            // cannot break the query string.
            var encoded = HttpUtility.UrlEncode(text);
            var url = $"{ServiceAddresses.TranslateUrl}?client=gtx&sl=auto&tl={targetLang}&dt=t&q={encoded}";

            try
            {
                var response = await _httpClient.GetStringAsync(url);
                var json = JsonNode.Parse(response);

                // The translated text sits in the first element of each segment of the first
                // array; all segments are joined, so longer text split into several segments
                // is returned whole.
                var translated = json?[0] is JsonArray segments
                    ? string.Concat(segments.Select(s => s?[0]?.GetValue<string>()))
                    : null;
                if (translated == null)
                {
                    // Caught by the handler below, so callers see an empty string rather than this
                    // exception.
                    throw new Exception("Translation not found in API response");
                }

                return translated;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
    }
}
