/*
 * Binds an optional online-user login toggle: enabling creates or enables the record, disabling
 * drops unsaved records or disables saved ones, then notifies the parent.
 */
using Data.VO.Online;
using Microsoft.AspNetCore.Components;

namespace WebCommon.Components.Reusable;

public partial class WebOnlineUser
{
    [Parameter]
    public OnlineUserVO? OnlineUser { get; set; }

    [Parameter]
    public EventCallback<OnlineUserVO> OnlineUserChanged { get; set; }

    /// <summary>
    /// A null OnlineUser reads as disabled.
    /// </summary>
    private bool EnableOnlineUser => OnlineUser?.EnableLogIn == Data.VO.Commons.CommonVO.ToggleOption.Enable;

    private async Task OnEnableChanged(bool enable)
    {
        if (enable)
        {
            OnlineUser ??= new OnlineUserVO();
            OnlineUser.EnableLogIn = enable ? Data.VO.Commons.CommonVO.ToggleOption.Enable : Data.VO.Commons.CommonVO.ToggleOption.Disable;
        }
        else
        {
            // A Guid.Empty Id is treated as a record not yet saved, so it is discarded rather than
            // kept as disabled.
            if (OnlineUser?.Id == Guid.Empty)
            {
                OnlineUser = null;
            }
            else
            {
                OnlineUser!.EnableLogIn = enable ? Data.VO.Commons.CommonVO.ToggleOption.Enable : Data.VO.Commons.CommonVO.ToggleOption.Disable;
            }
        }
        // Raised on every toggle so the parent's two-way binding receives the updated or null
        // value.
        await OnlineUserChanged.InvokeAsync(OnlineUser);
    }
}
