/*
 * Edits one web menu record on a Blazor page. On initialization it loads an existing menu by
 * entity id, or creates a new one when there is none, and builds the route list for the menu's
 * project module. When the selected route's page project declares a mode type, it also fills a
 * mode list: enum values if that type is an enum, otherwise entities fetched asynchronously.
 * Changing the module clears the route and rebuilds the route list. Changing the route derives the
 * module and rebuilds or resets the mode options. Choosing a mode writes its string form into the
 * menu, which the toolbar then saves or deletes.
 */
using Data;
using Data.CommonMethods;
using Data.VO.Online;
using FDM.Online;
using System.Collections;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Services.Page;
using static Data.VO.Online.WebMenuVO;

namespace WebSettings.Components.Pages
{
    [PageInfo(PageRoutes.Menu)]
    public partial class PageMenu : PageBase
    {
        /// <summary>
        /// The single record all handlers share: beginEdit replaces it, and the change handlers and
        /// toolbar mutate or pass this same instance.
        /// </summary>
        public WebMenuVO WebMenu = new WebMenuVO();
        WebMenuFDM FDM = new WebMenuFDM();

        IList<EnumClass<PageRoutes>> PageRouteList;

        /// <summary>
        /// Applies the same test that beginEdit and PageRoute_Changed use before loading modes: a
        /// route is set and its page project has a non-null ModeType.
        /// </summary>
        bool HasPageMode
        {
            get
            {
                if (WebMenu.PageRoute.HasValue)
                {
                    var pageProject = WebMenuVO.GetPageProject(WebMenu.PageRoute.Value);

                    if (pageProject != null && pageProject.ModeType != null)
                        return true;
                }

                return false;
            }
        }

        IEnumerable PageModeList { get; set; }
        object PageMode { get; set; }

        /// <summary>
        /// Name of the property the mode list items expose as their value: "Value" for enum items
        /// and "Id" for entities.
        /// </summary>
        string PageModeValueFieldName { get; set; }

        public PageMenu()
        {
            FormID = "frmWebMenu";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                await beginEdit();
                // Called after the awaited load so the form re-renders with the loaded menu and
                // its lists.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        async Task beginEdit()
        {
            var entityId = GetEntityId();

            // A null or empty Guid is treated as a new record.
            if (entityId != null && entityId != Guid.Empty)
            {
                WebMenu = await FDM.GetWebMenuBy(entityId.GetValueOrDefault());
            }
            else
            {
                WebMenu = await FDM.GetNewWebMenu();
            }

            // Routes are limited to those of the menu's current project module.
            PageRouteList = CommonMethod.GetEnumClassList<PageRoutes>(FDM.GetPageRouteListBy(WebMenu.ProjectModule).ToArray());

            if (WebMenu.PageRoute.HasValue)
            {                
                var pageProject = GetPageProject(WebMenu.PageRoute.Value);

                if (pageProject != null && pageProject.ModeType != null)
                {
                    if (pageProject.ModeType.IsEnum)
                    {
                        PageModeList = FDM.GetPageModeEnumListBy(pageProject.ModeType);
                        PageModeValueFieldName = nameof(EnumClass<PageRoutes>.Value);

                        // Restores the selected enum from the stored string; if parsing fails,
                        // PageMode stays null.
                        if (!string.IsNullOrEmpty(WebMenu.PageMode))
                        {
                            if (Enum.TryParse(pageProject.ModeType, WebMenu.PageMode, out object enumResult))
                                PageMode = enumResult;
                        }
                    }
                    else
                    {
                        // For entity mode types only the list is loaded; PageMode is not restored
                        // from the stored Id string.
                        PageModeList = await FDM.GetPageModePropertyListBy(pageProject.ModeType);
                        PageModeValueFieldName = nameof(AppBaseEntity.Id);
                    }
                }
            }
        }

        async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
        {
            try
            {
                string result;

                switch (e.ButtonType)
                {
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        return;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Cancel:
                        // Cancel returns the current, possibly edited, menu object as the
                        // toolstrip's data source.
                        e.DataSource = WebMenu;
                        return;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save:
                        result = await FDM.Persist(WebMenu);
                        ShowMessage(result, "Confirmation");
                        return;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        async Task Delete()
        {
            // An unsaved record with an empty Id returns here without deleting, messaging or
            // navigating.
            if (WebMenu.Id == Guid.Empty)
                return;

            string result;
            result = await FDM.Delete(WebMenu);

            ShowMessage(result, "Confirmation");
            NavigateTo(PageRoutes.Menu);
        }

        async Task PageRoute_Changed(PageRoutes? pageRoute)
        {
            try
            {
                WebMenu.PageRoute = pageRoute;
                // The module is derived from the route so the two stay consistent; a null route is
                // passed through as well.
                WebMenu.ProjectModule = FDM.GetProjectModuleBy(WebMenu.PageRoute);

                if (WebMenu.PageRoute.HasValue)
                {
                    var pageProject = GetPageProject(WebMenu.PageRoute.Value);

                    if (pageProject != null && pageProject.ModeType != null)
                    {
                        // In this branch only the list and value field change; the current
                        // PageMode and WebMenu.PageMode are kept.
                        if (pageProject.ModeType.IsEnum)
                        {
                            PageModeList = FDM.GetPageModeEnumListBy(pageProject.ModeType);
                            PageModeValueFieldName = nameof(EnumClass<PageRoutes>.Value);
                        }
                        else
                        {
                            PageModeList = await FDM.GetPageModePropertyListBy(pageProject.ModeType);
                            PageModeValueFieldName = nameof(AppBaseEntity.Id);
                            return;
                        }

                        return;
                    }
                    else
                    {
                        ResetPageMode();
                    }
                }
                else
                {
                    ResetPageMode();
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
            finally
            {
                // Runs on every path, including the early returns above and the catch, so the form
                // always refreshes.
                StateHasChanged();
            }
        }

        void ProjectModules_Changed(ProjectModules? projectModule)
        {
            WebMenu.ProjectModule = projectModule;
            // The route is cleared because the route list is rebuilt for the new module; the page
            // mode is left unchanged here.
            WebMenu.PageRoute = null;

            PageRouteList = CommonMethod.GetEnumClassList<PageRoutes>(FDM.GetPageRouteListBy(WebMenu.ProjectModule).ToArray());
            StateHasChanged();
        }

        void PageMode_Changed(object? mode)
        {
            try
            {
                // Enum items store their underlying value as a string and entities store their Id;
                // any other value, null included, clears both fields.
                if (mode is IEnumClass)
                {
                    WebMenu.PageMode = ((IEnumClass)mode).GetValue().ToString();
                    PageMode = ((IEnumClass)mode).GetValue();
                }
                else if (mode is AppBaseEntity)
                {
                    WebMenu.PageMode = ((AppBaseEntity)mode).Id.ToString();
                    PageMode = (AppBaseEntity)mode;
                }
                else
                {
                    ResetPageMode();
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Clears both the stored string and the selected object so the menu and the picker stay in
        /// step.
        /// </summary>
        void ResetPageMode()
        {
            WebMenu.PageMode = null;
            PageMode = null;
        }
    }
}
