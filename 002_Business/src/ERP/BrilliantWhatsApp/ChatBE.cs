/*
 * Reads WhatsApp chat message history over HTTP for the BrilliantWhatsAppAPI singleton. Both
 * methods use the HttpService handed in by BrilliantWhatsAppAPI.Initialize and read connection
 * details from the static Instance on each access, so they follow whichever instance is current.
 * Failures go to the static OnError callback instead of being thrown: the first method answers an
 * empty history and the second answers null.
 */
using Business.ERP;
using Data.DTO.ERP.WhatsApp;
using Data.DTO.ERP.WhatsApp.Chat;
using Data.Services.Common;

namespace Business.ERP.BrilliantWhatsApp;

public class ChatBE
{
    #region Properties
    private HttpService _httpService;


    #endregion
    /// <summary>
    /// Re-read on every access; after Reset the static is null, and the null-forgiving operator
    /// does not stop a NullReferenceException here.
    /// </summary>
    private BrilliantWhatsAppAPI Instance => BrilliantWhatsAppAPI.Instance!;

    public ChatBE(HttpService httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// Returns an empty ChatHistoryDTO rather than null when the API is unavailable or the request
    /// fails; only a successful body that deserializes to null yields null.
    /// </summary>
    public async Task<ChatHistoryDTO?> GetChatHistoryBy(string waId)
    {
        if (!Instance.IsAvailable)
            return new ChatHistoryDTO();

        var response = await _httpService.GetAsync(
            url: Instance.ApiURL + $"/chats/{waId}/messages",
            headerValue: Instance.AuthenticationHeader
        );
        string responseJson = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            ErrorDTO? errorDTO = Instance.Deserialize<ErrorDTO>(responseJson);
            BrilliantWhatsAppAPI.OnError?.Invoke(
              $"Error sending template: {errorDTO!.Error} \n(Code: {errorDTO.Code},\n Detail: {errorDTO.Details?.Details?.Trim()} \nTime : {errorDTO.LocalDateTime})"
            );
            return new ChatHistoryDTO();
        }
        return Instance.Deserialize<ChatHistoryDTO>(responseJson);
    }

    /// <summary>
    /// Asks for messages older than chatMessage by sending its MessageId as the messagesId query
    /// value; Contact must be non-null because its WaId forms the path.
    /// </summary>
    internal async Task<ChatHistoryDTO?> GetOlderMessagesBy(ChatMessageDTO chatMessage)
    {
        if (!Instance.IsAvailable)
            return null;

        var response = await _httpService.GetAsync(
            url: Instance.ApiURL + $"/chats/{chatMessage.Contact!.WaId}/messages?messagesId=" + chatMessage.MessageId,
            headerValue: Instance.AuthenticationHeader
        );
        string responseJson = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            ErrorDTO? errorDTO = Instance.Deserialize<ErrorDTO>(responseJson);
            BrilliantWhatsAppAPI.OnError?.Invoke(
              $"Error sending template: {errorDTO!.Error} \n(Code: {errorDTO.Code},\n Detail: {errorDTO.Details?.Details?.Trim()} \nTime : {errorDTO.LocalDateTime})"
            );
            return null;
        }
        return Instance.Deserialize<ChatHistoryDTO>(responseJson);
    }
}
