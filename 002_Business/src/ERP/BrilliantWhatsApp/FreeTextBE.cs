/*
 * Sends free-text WhatsApp messages that carry a document, photo or video. Each method builds an
 * anonymous JSON payload from BrilliantWhatsAppDTO, posts it with the shared HttpService and
 * bearer header, and deserializes the reply into a ChatMessageDTO. Unlike the chat and message
 * readers, these methods throw when the API is unavailable or the server answers with an error,
 * after also reporting to OnError.
 */
using Business.ERP;
using Data.DTO.ERP.WhatsApp;
using Data.DTO.ERP.WhatsApp.Chat;
using Data.Services.Common;

namespace Business.ERP.BrilliantWhatsApp;
internal class FreeTextBE
{
    #region Properties
    HttpService _httpService;

    #endregion
    private BrilliantWhatsAppAPI Instance => BrilliantWhatsAppAPI.Instance!;

    public FreeTextBE(HttpService httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// Only the document route sends mimeType; Media must be non-null, and a NullReferenceException
    /// from it is reported and rethrown by the catch below.
    /// </summary>
    internal async Task<ChatMessageDTO?> SendFreeTextDocument(BrilliantWhatsAppDTO bWhatsAppDTO)
    {
        try
        {
            if (!Instance.IsAvailable)
                throw new InvalidOperationException("Component has not been initialized. Call Initialize() before executing operations.");

            var payload = new
            {
                phone = bWhatsAppDTO.Phone,
                body = bWhatsAppDTO.Body,
                file = bWhatsAppDTO.Media.File,
                fileName = bWhatsAppDTO.Media.FileName,
                mimeType = bWhatsAppDTO.Media.MimeType,
            };


            var response = await _httpService.PostAsync(
                url: Instance.ApiURL + "/Messages/FreeText/Document",
                payload: payload,
                headerValue: Instance.AuthenticationHeader);

            string responseContent = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                ErrorDTO? errorResponse = Instance.Deserialize<ErrorDTO>(responseContent);
                // ThrowBrilliantWhatsAppAPISendError already calls OnError with the formatted
                // message, and the catch then calls it again with the same text, so handlers see
                // two reports for each HTTP error.
                throw Instance.ThrowBrilliantWhatsAppAPISendError(errorResponse);
            }
            return Instance.Deserialize<ChatMessageDTO>(responseContent);
        }
        catch (Exception ex)
        {
            BrilliantWhatsAppAPI.OnError?.Invoke(ex.Message);
            throw ex;
        }
    }

    /// <summary>
    /// Shared sender for photo and video. T is the inferred anonymous payload type, and subURL is
    /// appended to ApiURL, so "/Messages/FreeText/Photo" posts to the API root plus that path.
    /// </summary>
    private async Task<ChatMessageDTO?> SendFreeText<T>(T payload, string subURL)
    {
        try
        {
            if (!Instance.IsAvailable)
                throw new InvalidOperationException("Component has not been initialized. Call Initialize() before executing operations.");

            var response = await _httpService.PostAsync(
                   url: Instance.ApiURL + subURL,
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
        catch (Exception ex)
        {
            BrilliantWhatsAppAPI.OnError?.Invoke(ex.Message);
            throw ex;
        }
    }

    internal async Task<ChatMessageDTO?> SendPhoto(BrilliantWhatsAppDTO bWhatsAppDTO)
    {
        // The payload is built before SendFreeText's try block, so a null Media throws here with
        // no OnError report; the availability check also comes after this step.
        var payload = new
        {
            phone = bWhatsAppDTO.Phone,
            body = bWhatsAppDTO.Body,
            file = bWhatsAppDTO.Media.File,
            fileName = bWhatsAppDTO.Media.FileName,
        };
        return await SendFreeText(payload, "/Messages/FreeText/Photo");
    }

    internal async Task<ChatMessageDTO?> SendVideo(BrilliantWhatsAppDTO bWhatsAppDTO)
    {
        var payload = new
        {
            phone = bWhatsAppDTO.Phone,
            body = bWhatsAppDTO.Body,
            file = bWhatsAppDTO.Media.File,
            fileName = bWhatsAppDTO.Media.FileName,
        };
        return await SendFreeText(payload, "/Messages/FreeText/Video");
    }
}
