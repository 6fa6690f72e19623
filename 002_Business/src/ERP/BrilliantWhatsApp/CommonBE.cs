/*
 * Checks that the configured WhatsApp API answers and accepts the token, using the shared
 * HttpService and the static BrilliantWhatsAppAPI instance. BrilliantWhatsAppAPI.Initialize relies
 * on this check throwing before it undoes its setup.
 */
using Business.ERP;
using Data.DTO.ERP.WhatsApp;
using Data.DTO.ERP.WhatsApp.Common;
using Data.Services.Common;

namespace Business.ERP.BrilliantWhatsApp;
internal class CommonBE
{
    #region Properties
    private HttpService _httpService;

    #endregion
    private BrilliantWhatsAppAPI Instance => BrilliantWhatsAppAPI.Instance!;

    public CommonBE(HttpService httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// A 401 response throws UnauthorizedAccessException, which Initialize turns into clearing the
    /// token and URL; any other error status is only reported through OnError and returns null, as
    /// does an unavailable API, and Initialize does not treat null as a failure.
    /// </summary>
    public async Task<PingDTO?> Ping()
    {
        try
        {
            if (!Instance.IsAvailable)
                return null;
            var response = await _httpService.GetAsync(
           url: Instance.ApiURL + "/Ping",
           headerValue: Instance.AuthenticationHeader
       );
            string responseJson = await response.Content.ReadAsStringAsync();
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(
                    $"Unauthorized access to Brilliant WhatsApp API. Please check your access token.");
            }
            if (!response.IsSuccessStatusCode)
            {
                ErrorDTO? errorDTO = Instance.Deserialize<ErrorDTO>(responseJson);
                BrilliantWhatsAppAPI.OnError?.Invoke(
                  $"Error sending template: {errorDTO!.Error} \n(Code: {errorDTO.Code},\n Detail: {errorDTO.Details?.Details?.Trim()} \nTime : {errorDTO.LocalDateTime})"
                );
                return null;
            }
            return Instance.Deserialize<PingDTO>(responseJson);

        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

}
