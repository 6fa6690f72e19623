/*
 * Reaches a WhatsApp HTTP API through a static singleton that Initialize builds from stored
 * company settings. The token and base URL come from CompanySettingDAO, one HttpService is shared
 * by five component classes, and a Ping confirms the connection. Several public methods delegate
 * to those components, which read connection details back through the static Instance rather than
 * through their owner. Results and failures reach callers as return values, exceptions, or the
 * static OnError and OnInfo callbacks, and the choice differs by method.
 */
using Data.DTO.ERP.WhatsApp;
using Data.DTO.ERP.WhatsApp.Chat;
using Data.DTO.ERP.WhatsApp.Common;
using Data.DAO.Settings;
using Data.Services.Common;
using Data.VO.Settings;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Business.ERP;

using Business.ERP.BrilliantWhatsApp;

public sealed class BrilliantWhatsAppAPI
{
    #region Instance
    /// <summary>
    /// Replaced on every full Initialize and cleared by Reset; components always read this static,
    /// so calls made through an older API object use the current instance.
    /// </summary>
    public static BrilliantWhatsAppAPI? Instance { get; private set; }
    #endregion
    /// <summary>
    /// Built on each read, so it always carries the current _accessToken, including null after a
    /// failed Ping.
    /// </summary>
    internal AuthenticationHeaderValue AuthenticationHeader => new AuthenticationHeaderValue("Bearer", _accessToken);
    internal string ApiURL => _apiURL;

    #region Fields
    private HttpService _httpService;
    private string? _accessToken;

    private const string _routePrefix = "/WhatsAppAPI";
    private string? _baseUrl;
    #endregion
    #region Properties
    /// <summary>
    /// Base URL plus the route prefix; a base of "host/" is trimmed to "host" in Initialize and
    /// gives "host/WhatsAppAPI".
    /// </summary>
    private string _apiURL => (_baseUrl + _routePrefix);
    #endregion
    #region OnError
    /// <summary>
    /// Process-wide error sink shared by every instance and component; every call uses ?.Invoke, so
    /// it may be left unset.
    /// </summary>
    public static Action<string>? OnError { get; set; }
    #endregion
    #region OnInfo
    public static Action<string>? OnInfo { get; set; }
    #endregion
    #region Components
    /// <summary>
    /// Filled in Initialize; the component fields stay null when Initialize returns early for a
    /// missing token or URL.
    /// </summary>
    CompanySettingVO? _companySetting = null!;
    private ChatBE _chatBE = null!;
    private MessageBE _messageBE = null!;
    private TemplateBE _templateBE = null!;
    private FreeTextBE _freeTextBE = null!;
    private CommonBE _commonBE = null!;
    #endregion

    /// <summary>
    /// Ensures that Brilliant WhatsApp API has been initilization.
    /// </summary>
    /// <param name="reinitialize">if set to <c>true</c>, [reinitialize].</param>
    /// <returns></returns>
    public static async Task Initialize(bool reinitialize = false)
    {
        // An initialized instance is kept unless reinitialize is true; an uninitialized one is
        // always rebuilt, so a failed setup is retried on the next call.
        if (Instance != null && Instance.IsInitialized && !reinitialize)
            return;

        // Instance is assigned before the settings load, so during and after a failed load other
        // callers see an object that is not yet available.
        Instance = new BrilliantWhatsAppAPI();
        // On the new object this field is always null, so settings are loaded on every rebuild.
        Instance._companySetting ??= await new CompanySettingDAO().getCompanySetting();
        Instance._accessToken = Instance._companySetting.BrilliantToken;
        // Trailing slashes are trimmed so that route paths starting with '/' do not produce a
        // double slash.
        Instance._baseUrl = Instance._companySetting.WhatsAppAPIURL?.TrimEnd('/');

        // Missing settings leave Instance set but unavailable, with no exception and no OnError
        // report.
        if (string.IsNullOrEmpty(Instance._accessToken) || string.IsNullOrEmpty(Instance._baseUrl))
            return;

        Instance._httpService = new HttpService(Instance._accessToken);
        Instance._chatBE = new ChatBE(Instance._httpService);
        Instance._templateBE = new TemplateBE(Instance._httpService);
        Instance._freeTextBE = new FreeTextBE(Instance._httpService);
        Instance._commonBE = new CommonBE(Instance._httpService);
        Instance._messageBE = new MessageBE(Instance._httpService);
        try
        {
            // Only an exception from Ping clears the token and URL and so makes IsInitialized
            // false; a null result from a non-401 failure leaves the instance available.
            await Instance.Ping();
        }
        catch (Exception ex)
        {
            Instance._accessToken = null;
            Instance._baseUrl = null;
            throw ex;
        }
    }

    /// <summary>
    /// Sends the WhatsApp message view using WhatsApp Template.
    /// </summary>
    /// <param name="phoneNumber">The phone number.</param>
    /// <returns></returns>
    public async Task sendTemplate(string phoneNumber, string templateName, IList<string>? parameterList = null)
    {
        // Never throws: an uninitialized instance returns silently and any exception goes to
        // OnError; this overload does not inspect the PostModelAsync result.
        try
        {
            if (!IsInitialized)
                return;

            // LanguageCode "en" overrides the class default "en_US"; ParameterList stays null when
            // no parameters are given.
            var payload = new tTemplateDTO()
            {
                RecipientPhoneNumber = phoneNumber,
                TemplateName = templateName,
                LanguageCode = "en"
                ,
            };
            if (parameterList is not null)
            {
                payload.ParameterList = parameterList.Select(x => new tTemplateParameter()
                {
                    Type = "text",
                    Text = x
                }).ToList();
            }
            await _httpService.PostModelAsync(_apiURL + "/WhatsApp/Template", payload);
        }
        catch (Exception ex)
        {
            OnError?.Invoke(ex.Message);
        }
    }

    /// <summary>
    /// Sends the WhatsApp message view using WhatsApp Template.
    /// </summary>
    /// <param name="phoneNumber">The phone number.</param>
    /// <param name="templateName">Name of the template.</param>
    /// <param name="parameterList">The parameter list.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException">Phone number is required. - phoneNumber</exception>
    /// <exception cref="System.ArgumentException">Template name is required. - templateName</exception>
    public async Task sendTemplate(string phoneNumber, string templateName, IList<(string Value, string Name)>? parameterList = null)
    {
        // The ArgumentExceptions below are caught by this method's own catch, so callers learn of
        // them only through OnError.
        try
        {
            if (!IsInitialized)
                return;

            if (string.IsNullOrWhiteSpace(phoneNumber))
                throw new ArgumentException("Phone number is required.", nameof(phoneNumber));

            if (string.IsNullOrWhiteSpace(templateName))
                throw new ArgumentException("Template name is required.", nameof(templateName));

            var payload = new tTemplateDTO()
            {
                RecipientPhoneNumber = phoneNumber,
                TemplateName = templateName,
                LanguageCode = "en"
                ,
            };
            if (parameterList is not null)
            {
                // Each tuple becomes a named text parameter; ("42", "amount") gives Type text,
                // Text 42, Name amount.
                payload.ParameterList = parameterList.Select(x => new tTemplateParameter()
                {
                    Type = "text",
                    Text = x.Value,
                    Name = x.Name
                }).ToList();
            }
            var response = await _httpService.PostAsync<tTemplateDTO>(_apiURL + "/WhatsApp/Template", payload, new AuthenticationHeaderValue("Bearer", _accessToken));

            // Read the response content (may be error details or success message)
            string content = await response.Content.ReadAsStringAsync();

            // Check for error status codes
            if (!response.IsSuccessStatusCode)
            {
                ErrorDTO? errorDTO = Deserialize<ErrorDTO>(content);
                OnError?.Invoke(
                  $"Error sending template: {errorDTO!.Error} (Code: {errorDTO.Code}, Detail: {errorDTO.Details?.Details?.Trim()} Time : {errorDTO.LocalDateTime})"
                );
                return;
            }
            OnInfo?.Invoke("Template sent successfully to " + phoneNumber + ".");
        }
        catch (Exception ex)
        {
            OnError?.Invoke(ex.Message);
        }
    }

    /// <summary>
    /// Sends the WhatsApp message view using WhatsApp Free-Text (not a WhatsApp Template).
    /// The chatbot can only send a plain text message if 24hours WA session has been started.
    /// </summary>
    /// <param name="phoneNumber">The phone number.</param>
    /// <param name="message">The message.</param>
    /// <returns></returns>
    /// <exception cref="System.InvalidOperationException">Component has not been initialized. Call Initialize() before executing operations.</exception>
    /// <exception cref="System.ArgumentException">
    /// Phone number is required. - phoneNumber
    /// or
    /// Message is required. - message
    /// </exception>
    public async Task<ChatMessageDTO?> sendFreeText(string phoneNumber, string message)
    {
        // Unlike sendTemplate, this rethrows: validation and HTTP errors go to OnError and then
        // propagate, and an HTTP error is reported twice because
        // ThrowBrilliantWhatsAppAPISendError also invokes OnError.
        try
        {
            if (!IsInitialized)
                throw new InvalidOperationException(
                        "Component has not been initialized. Call Initialize() before executing operations.");

            if (string.IsNullOrWhiteSpace(phoneNumber))
                throw new ArgumentException("Phone number is required.", nameof(phoneNumber));

            if (string.IsNullOrWhiteSpace(message))
                throw new ArgumentException("Message is required.", nameof(message));

            var payload = new
            {
                phone = phoneNumber,
                body = message
            };

            var response = await _httpService.PostAsync(
                _apiURL + "/Messages/FreeText/Text", payload, new AuthenticationHeaderValue("Bearer", _accessToken));

            string responseContent = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                ErrorDTO? errorResponse = Deserialize<ErrorDTO>(responseContent);
                throw ThrowBrilliantWhatsAppAPISendError(errorResponse);
            }

            return Deserialize<ChatMessageDTO>(responseContent);
        }
        catch (Exception ex)
        {
            OnError?.Invoke(ex.Message);
            throw ex;
        }
    }

    public async Task<bool> Check24hSession(string phoneNumber)
    {
        // Every failure ends as false rather than an exception, including a missing HttpService,
        // an error status, invalid JSON or a null body.
        try
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                throw new ArgumentException("Phone number is required.", nameof(phoneNumber));

            var payload = new
            {
                phone = phoneNumber.Replace(" ", "").Replace("+", "")
            };

            var response = await _httpService.PostAsync(
                _apiURL + "/Sessions/24h", payload, new AuthenticationHeaderValue("Bearer", _accessToken));

            string responseContent = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }
            return Deserialize<SessionCheckResponseDTO>(responseContent).IsIn24hSession;
        }
        catch (Exception ex)
        {
            OnError?.Invoke("Error checking 24h session: " + ex.Message);
            return false;
        }
    }

    public async Task<IList<ChatDTO>> GetChats()
    {
        // Returns an empty list when uninitialized or on an error status, but a successful body of
        // JSON null gives null.
        if (!IsInitialized)
            return new List<ChatDTO>();

        var response = await _httpService.GetAsync(

            url: _apiURL + "/chats",
            headerValue: new AuthenticationHeaderValue("Bearer", _accessToken)
            );
        var responseContent = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            ErrorDTO? errorDTO = Deserialize<ErrorDTO>(responseContent);
            OnError?.Invoke(
              $"Error sending template: {errorDTO!.Error} \n(Code: {errorDTO.Code},\n Detail: {errorDTO.Details?.Details?.Trim()} \nTime : {errorDTO.LocalDateTime})"
            );
            return new List<ChatDTO>();
        }
        return Deserialize<IList<ChatDTO>>(responseContent);
    }

    /// <summary>
    /// These wrappers need the components created by Initialize; when it returned early they are
    /// null, and awaiting the null task produced by ?. throws NullReferenceException just as plain
    /// member access does.
    /// </summary>
    public async Task<ChatHistoryDTO?> GetChatHistoryBy(string waId)
        => await _chatBE?.GetChatHistoryBy(waId);

    /// <summary>
    /// Makes ChatBE's internal older-messages lookup available outside the assembly.
    /// </summary>
    public async Task<ChatHistoryDTO?> GetOlderMessagesBy(ChatMessageDTO chatMessage)
        => await _chatBE.GetOlderMessagesBy(chatMessage);

    public async Task<ChatMessageDTO?> GetMessageById(Guid id)
        => await _messageBE?.GetMessageById(id);

    public async Task<ChatMessageDTO?> ResendMessageAsTemplate(ChatMessageStatusDTO messageStatus)
        => await _templateBE?.ResendMessageAsTemplate(messageStatus);
    public async Task<ChatMessageDTO?> SendFreeTextDocument(BrilliantWhatsAppDTO bWhatsAppDTO)
        => await _freeTextBE.SendFreeTextDocument(bWhatsAppDTO);

    public async Task<ChatMessageDTO?> SendFreeTextVideo(BrilliantWhatsAppDTO bWhatsAppDTO) => await _freeTextBE.SendVideo(bWhatsAppDTO);

    public async Task<ChatMessageDTO?> SendFreeTextPhoto(BrilliantWhatsAppDTO bWhatsAppDTO)
        => await _freeTextBE.SendPhoto(bWhatsAppDTO);

    /// <summary>
    /// Used by Initialize as the connection check; CommonBE decides which failures throw.
    /// </summary>
    public async Task<PingDTO?> Ping()
        => await _commonBE.Ping();
    /// <summary>
    /// Starts the stream receive data / event notification.
    /// </summary>
    /// <param name="onMessage">Callback function to process incoming messages</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Task</returns>
    public async void StartReceivedStreamAsync(Action<StreamDTO> onMessage,
        CancellationToken cancellationToken = default)
    {
        // Because the method is async void, callers cannot await it or catch its errors, so every
        // outcome is reported through OnError or OnInfo.
        if (!IsInitialized)
        {
            OnError?.Invoke("BrilliantWhatsAppAPI is not initialized. Call Initialize() first.");
            return;
        }
        try
        {
            string url = _apiURL + "/Receive/Stream";

            await _httpService.StreamAsync(
                url,
                onMessage: (line) =>
                {
                    try
                    {
                        // Lines equal to this ping marker are skipped; every other line is parsed
                        // as one StreamDTO.
                        if (line.Equals("\": ping\""))
                            return;
                        var data = Deserialize<StreamDTO>(line);
                        onMessage?.Invoke(data);
                    }
                    catch (Exception ex)
                    {
                        // Parse and handler errors are caught for each line, so one bad message
                        // does not end the stream.
                        OnError?.Invoke("Message handler error: " + ex.Message);
                    }
                },
                headerValue: new AuthenticationHeaderValue("Bearer", _accessToken),
                cancellationToken: cancellationToken
            );
        }
        catch (HttpIOException)
        {
            // An HttpIOException opens a new connection by calling this method again with the same
            // callback and token; the call is not awaited and checks initialization again first.
            StartReceivedStreamAsync(onMessage, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            OnInfo?.Invoke("Received stream cancelled.");
        }
        catch (Exception ex)
        {
            OnError?.Invoke("Stream error: " + ex.Message);
        }
    }

    /// <summary>
    /// Clears only the static reference; an existing object keeps its fields, but its components
    /// then fail because they read Instance.
    /// </summary>
    public static void Reset()
    {
        Instance = null;
    }

    /// <summary>
    /// Builds new options on each call: property names match without regard to case, numbers may
    /// arrive as strings, and enums accept camelCase names or integers. Invalid JSON throws
    /// JsonException.
    /// </summary>
    internal T? Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new JsonStringEnumConverter(
                JsonNamingPolicy.CamelCase, // e.g., enum values in camelCase
                allowIntegerValues: true          // allows int to enum conversion
            ) }
        });
    }

    /// <summary>
    /// Returns the exception for the caller to throw after sending the same message to OnError; a
    /// null errorResponse throws ArgumentNullException instead.
    /// </summary>
    public InvalidOperationException ThrowBrilliantWhatsAppAPISendError(ErrorDTO errorResponse)
    {
        ArgumentNullException.ThrowIfNull(errorResponse, nameof(errorResponse));
        string errorMessage = $"Error Brilliant WhatsAPP API: {errorResponse.Error} \n" +
                              $"(Code: {errorResponse.Code},\n " +
                              $"Detail: {errorResponse.Details?.Details?.Trim()} \n" +
                              $"Time : {errorResponse.LocalDateTime})";

        OnError?.Invoke(errorMessage);

        return new InvalidOperationException(errorMessage);
    }

    /// <summary>
    /// All three must be set; Initialize nulls the token and URL after a failed Ping, which is
    /// enough to make this false.
    /// </summary>
    private bool IsInitialized => !string.IsNullOrEmpty(_accessToken) && !string.IsNullOrEmpty(_baseUrl) && _httpService is not null;
    public bool IsAvailable => IsInitialized;
}
/// <summary>
/// Request body for the template endpoint; both sendTemplate overloads set LanguageCode to "en".
/// </summary>
public class tTemplateDTO
{
    public string TemplateName { get; set; }
    public string LanguageCode { get; set; } = "en_US";
    public string RecipientPhoneNumber { get; set; }
    public IList<tTemplateParameter> ParameterList { get; set; }
}

public class tTemplateParameter
{
    public string Type { get; set; }
    public string Text { get; set; }
    public string? Name { get; set; }
}
/// <summary>
/// Check24hSession reads only IsIn24hSession.
/// </summary>
public class SessionCheckResponseDTO
{
    public string Phone { get; set; }

    public bool IsIn24hSession { get; set; }

    public TimeSpan? TimeLeft { get; set; }
}
/// <summary>
/// Error body shape; formatted messages read Error, Code, the trimmed Details.Details and
/// LocalDateTime, guarding only Details against null.
/// </summary>
public class ErrorDTO
{
    public string Error { get; set; } = string.Empty;

    public string Code { get; set; } = string.Empty;

    public string Type { get; set; } = string.Empty;
    public CustomErrorDetailsDTO Details { get; set; }

    public DateTimeOffset OccurredAtUtc { get; set; }

    /// <summary>
    /// Returns the local DateTime from OccurredAtUtc
    /// </summary>
    public DateTime LocalDateTime => OccurredAtUtc.ToLocalTime().DateTime;
}

public class CustomErrorDetailsDTO
{
    public string Type { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Details { get; set; } = string.Empty;
    public string FbTraceId { get; set; } = string.Empty;
}
