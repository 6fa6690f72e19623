using BrilliantAPI.Commons;
using Data.CommonMethods;
using DTO.Management;
using DTO.Models;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Common;

/// <summary>
/// Logs the user in and keeps the user's session key in the HTTP session, so the next requests of
/// this client run as that user (Program restores the key on each request).
/// </summary>
public class UserLoginEP : Endpoint<UserLoginDTO, ResponseDTO>
{
    public override void Configure()
    {
        Post("User/Login");
        AllowAnonymous();
    }
    public override async Task<ResponseDTO> ExecuteAsync(UserLoginDTO req, CancellationToken ct)
    {
        var resp = await new UserManager().LogIn(req);
        HttpContext.Session.SetObject(APIHelperName.UserSessionKey, UserSessionManager.CurrentKey);
        return resp;
    }
}
