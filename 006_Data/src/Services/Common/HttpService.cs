using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace Data.Services.Common
{
    /// <summary>
    /// JSON over HTTP for the outside services (e-invoicing, WhatsApp gateway). A token given to the
    /// constructor goes as a Bearer header on every request that names no header of its own.
    /// </summary>
    public class HttpService
    {
        private static readonly HttpClient client = new HttpClient();
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        private readonly string _token;

        public HttpService() { }

        public HttpService(string token)
        {
            _token = token;
        }

        public Task<HttpResponseMessage> GetAsync(string url, AuthenticationHeaderValue headerValue = null, CancellationToken cancellationToken = default)
        {
            return client.SendAsync(NewRequest(HttpMethod.Get, url, headerValue), cancellationToken);
        }

        /// <summary>Posts the payload as JSON and hands back the response as it came.</summary>
        public Task<HttpResponseMessage> PostAsync<T>(string url, T payload, AuthenticationHeaderValue headerValue = null)
        {
            var request = NewRequest(HttpMethod.Post, url, headerValue);
            request.Content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
            return client.SendAsync(request);
        }

        /// <summary>Posts the payload as JSON and returns the body of the answer, whatever its status.</summary>
        public async Task<string> PostModelAsync<T>(string url, T payload)
        {
            using var response = await PostAsync(url, payload);
            return await response.Content.ReadAsStringAsync();
        }

        public T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, jsonOptions);
        }

        /// <summary>Reads a streamed answer line by line until it ends or is cancelled; blank lines are skipped.</summary>
        public async Task StreamAsync(string url, Action<string> onMessage, AuthenticationHeaderValue headerValue = null, CancellationToken cancellationToken = default)
        {
            using var response = await client.SendAsync(NewRequest(HttpMethod.Get, url, headerValue), HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();
            using var reader = new StreamReader(await response.Content.ReadAsStreamAsync(cancellationToken));
            string line;
            while ((line = await reader.ReadLineAsync(cancellationToken)) != null)
            {
                if (line.Length > 0)
                    onMessage(line);
            }
        }

        private HttpRequestMessage NewRequest(HttpMethod method, string url, AuthenticationHeaderValue headerValue)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Authorization = headerValue ?? (string.IsNullOrEmpty(_token) ? null : new AuthenticationHeaderValue("Bearer", _token));
            return request;
        }
    }
}
