/*
 * Fetches one WhatsApp message by its Guid through the shared HttpService and the static
 * BrilliantWhatsAppAPI instance.
 */
using Business.ERP;
using Data.DTO.ERP.WhatsApp;
using Data.Services.Common;
namespace Business.ERP.BrilliantWhatsApp;

internal class MessageBE
{
    #region Properties
    HttpService _httpService;


    #endregion
    private BrilliantWhatsAppAPI Instance => BrilliantWhatsAppAPI.Instance!;

    public MessageBE(HttpService httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// Answers an empty ChatMessageDTO rather than null when the API is unavailable or the server
    /// returns an error, which is also reported through OnError; only a successful body that
    /// deserializes to null yields null.
    /// </summary>
    public async Task<ChatMessageDTO?> GetMessageById(Guid id)
    {
        if (!Instance.IsAvailable)
            return new ChatMessageDTO();

        var response = await _httpService.GetAsync(
            url: Instance.ApiURL + $"/messages/{id}",
            headerValue: Instance.AuthenticationHeader
        );
        string responseJson = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            ErrorDTO? errorDTO = Instance.Deserialize<ErrorDTO>(responseJson);
            BrilliantWhatsAppAPI.OnError?.Invoke(
              $"Error getting message: {errorDTO!.Error} \n(Code: {errorDTO.Code},\n Detail: {errorDTO.Details?.Details?.Trim()} \nTime : {errorDTO.LocalDateTime})"
            );
            return new ChatMessageDTO();
        }
        return Instance.Deserialize<ChatMessageDTO>(responseJson);
    }
}
