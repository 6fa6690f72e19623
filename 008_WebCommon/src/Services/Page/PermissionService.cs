using System.Reflection;
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;
using Data.CommonMethods;
using Data.VO.Online;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebControls.Controls.ToolStrip;
using static WebControls.Controls.ToolStrip.ToolStrip;

namespace WebCommon.Services.Page;

/// <summary>
/// Service to manage page permissions based on navigation and tool strip actions.
/// </summary>
public class PermissionService : IPermissionService
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly PageInfoService _pageInfoService;

    /// <summary>
    /// Initializes a new instance of <see cref="PermissionService"/>.
    /// </summary>
    /// <param name="httpContextAccessor">The HTTP context accessor.</param>
    /// <param name="pageInfoService">The page info service.</param>
    public PermissionService(IHttpContextAccessor httpContextAccessor, PageInfoService pageInfoService)
    {
        _httpContextAccessor = httpContextAccessor;
        _pageInfoService = pageInfoService;
    }

    /// <summary>
    /// Applies permissions to the specified tool strip filters based on user access and page information.
    /// </summary>
    /// <param name="pageBase">The current page base.</param>
    /// <param name="toolStripFilters">The tool strip filters to update.</param>
    internal async Task ApplyToolStripPermissionsAsync(PageBase pageBase, WebToolStripFilters toolStripFilters)
    {
        var pageInfo = GetPageInfo(pageBase);

        if (pageInfo is not null)
        {
            // BackSteps grows by one per group route and by one more when a mode type exists; for
            // example, two group routes plus a mode type add 3.
            if (pageInfo.PageProjectAttribute?.GroupRouteList is {Length: > 0})
            {
                toolStripFilters.BackSteps += (byte)pageInfo.PageProjectAttribute.GroupRouteList.Length;
            }

            if (pageInfo.PageProjectAttribute?.ModeType is not null)
            {
                toolStripFilters.BackSteps++;
            }

            // Only management users get menu-based permissions; if no menu is found their buttons
            // keep their current state. All other user kinds have these four buttons denied.
            if (OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Management)
            {
                var menu =
                    await new FDM.Online.WebMenuFDM().GetOnlineUserWebMenuBy(pageInfo?.PageRoute,
                        pageBase.PageMode);
                if (menu != null)
                {
                    ApplyButtonPermission(toolStripFilters[ToolStrip.ToolStripButtonType.New], menu.AllowAdd);
                    ApplyButtonPermission(toolStripFilters[ToolStrip.ToolStripButtonType.Edit], menu.AllowEdit);
                    ApplyButtonPermission(toolStripFilters[ToolStrip.ToolStripButtonType.Delete], menu.AllowDelete);
                    ApplyButtonPermission(toolStripFilters[ToolStripButtonType.Print], menu.AllowPrint);
                }
            }
            else
            {
                ApplyButtonPermission(toolStripFilters[ToolStripButtonType.Print], false);
                ApplyButtonPermission(toolStripFilters[ToolStripButtonType.New], false);
                ApplyButtonPermission(toolStripFilters[ToolStripButtonType.Edit], false);
                ApplyButtonPermission(toolStripFilters[ToolStripButtonType.Delete], false);
            }
        }
    }

    /// <summary>
    /// Applies permissions to the specified tool strip card based on user access and page information.
    /// </summary>
    /// <param name="pageBase">The current page base.</param>
    /// <param name="toolStripCard">The tool strip card to update.</param>
    internal async Task ApplyToolStripPermissionsAsync(PageBase pageBase, WebToolStripItem toolStripCard)
    {
        var pageInfo = GetPageInfo(pageBase);
        if (pageInfo is not null)
        {
            // A GUID page mode adds one back step.
            if (Guid.TryParse(pageBase.PageMode, out _))
            {
                toolStripCard.BackSteps++;
            }

            if (OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Management)
            {
                var menu =
                    await new FDM.Online.WebMenuFDM().GetOnlineUserWebMenuBy(pageInfo?.PageRoute, pageBase.PageMode);
                if (menu != null)
                {
                    // Save follows AllowAdd for a new record and AllowEdit for an existing one.
                    var permission = pageBase.IsNew ? menu.AllowAdd : menu.AllowEdit;
                    ApplyButtonPermission(toolStripCard[ToolStripButtonType.Save], permission);
                    ApplyButtonPermission(toolStripCard[ToolStripButtonType.Delete], menu.AllowDelete);
                    ApplyButtonPermission(toolStripCard[ToolStripButtonType.Print], menu.AllowPrint);
                }
            }
            else
            {
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.Modify], false);
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.EditableMode], false);
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.DisableEdition], false);
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.CancelCreation], false);
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.ShowInfo], false);
            }
            // These overrides run after the menu permissions, so Delete is always denied on a new
            // record and Print is denied under the public key whatever the menu allows.
            if (pageBase.IsNew)
            {
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.Delete], false);
            }
            if (OnlineUserSessionManager.IskeyExist && OnlineUserSessionManager.CurrentKey == OnlineUserSessionManager.PublicKey)
            {
                ApplyButtonPermission(toolStripCard[ToolStripButtonType.Print], false);
            }
        }
    }


    #region Private

    /// <summary>
    /// Obtiene la información de la página actual.
    /// </summary>
    /// <param name="pageBase">La página actual.</param>
    /// <returns>Información de la página si está disponible; de lo contrario, null.</returns>
    private IPageInfo? GetPageInfo(PageBase pageBase)
    {
        var attributeList = pageBase.GetType()
            .GetCustomAttributes(typeof(IPageInfo), true)
            .OfType<IPageInfo>()
            .ToList();

        if (attributeList is {Count: > 0} )
        {
            IPageInfo? attribute;
            // This uses the same route-in-path matching as PageInfoService, but here it is checked
            // against the current relative URI; the longest route the path holds wins, and no match
            // yields null.
            if (attributeList.Count > 1)
            {
                var path = pageBase.NavigationManager.ToBaseRelativePath(pageBase.NavigationManager.Uri);
                attribute = attributeList.LongestRouteIn(path);
            }
            else
            {
                attribute = attributeList[0];
            }
            
            return attribute;
        }

        return null;
    }

    private void ApplyButtonPermission(ToolStripItem? toolStripItem, bool hasPermission)
    {
        // A missing button is skipped, so a toolbar that lacks a given button type is not an
        // error.
        if (toolStripItem == null)
        {
            return;
        }
        toolStripItem.HasPermission = hasPermission;
    }

    /// <summary>
    /// Obtiene el valor de una clave específica del RouteValues en el HttpContext.
    /// </summary>
    /// <param name="key">La clave del RouteValue a obtener.</param>
    /// <returns>El valor de la clave si está disponible; de lo contrario, null.</returns>
    private string? GetRouteValue(string key)
    {
        var httpContext = _httpContextAccessor.HttpContext;
        return httpContext?.Request.RouteValues[key]?.ToString();
    }

    #endregion
}
