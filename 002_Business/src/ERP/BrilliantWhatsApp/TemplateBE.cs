/*
 * Asks the WhatsApp API to resend an existing message as a template, passing the signed-in user's
 * company name as its one parameter.
 */
using Business.ERP;
using Data.CommonMethods;
using Data.DTO.ERP.WhatsApp;
using Data.DTO.ERP.WhatsApp.Chat;
using Data.DTO.ERP.WhatsApp.Common;
using Data.Services.Common;

namespace Business.ERP.BrilliantWhatsApp;

internal class TemplateBE
{
    #region Properties
    HttpService _httpService;
    #endregion

    private BrilliantWhatsAppAPI Instance => BrilliantWhatsAppAPI.Instance!;

    public TemplateBE(HttpService httpService)
    {
        _httpService = httpService;
    }


    /// <summary>
    /// Throws InvalidOperationException when the API is unavailable or the server returns an error,
    /// the latter after ThrowBrilliantWhatsAppAPISendError has called OnError; this method has no
    /// catch.
    /// </summary>
    internal async Task<ChatMessageDTO> ResendMessageAsTemplate(ChatMessageStatusDTO messageStatus)
    {
        if (!Instance.IsAvailable)
            throw new InvalidOperationException("Component has not been initialized. Call Initialize() before executing operations.");

        // The parameter text is null when there is no current user or company, because both
        // lookups use the null-conditional operator.
        object payload = new
        {
            type = "text",
            text = UserSessionManager.CurrentUser?.Company?.Name,
            name = "company_name",
        };

        var response = await _httpService.PostAsync(
                   url: Instance.ApiURL + $"/Messages/Templates/{messageStatus.MessageId}",
                   payload: payload,
                   headerValue: Instance.AuthenticationHeader);

        string responseContent = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            ErrorDTO? errorResponse = Instance.Deserialize<ErrorDTO>(responseContent);
            throw Instance.ThrowBrilliantWhatsAppAPISendError(errorResponse);
        }
        return Instance.Deserialize<ChatMessageDTO>(responseContent);
    }
}
