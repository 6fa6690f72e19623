/*
 * Server-side Blazor page that loads one user record with its menu rights, real estates, form tabs
 * and customer item groups, then edits and saves or deletes it. BeginEdit fills the shared User
 * and _itemGroups fields, and both the markup, built by hand in BuildRenderTree, and the toolstrip
 * handlers read from them. Save sends both fields to FDM, then reloads through BeginEdit so the
 * page shows stored data. Every field editor writes straight back into User through its change
 * callback, so unsaved edits live only in that object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DevExpress.Blazor;
using Data;
using Data.CommonMethods;
using WebCommon.Base;
using WebCommon.Services.Page;
using Data.VO.Online;
using Data.VO.UserAccess;
using Data.VO.Store;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using FDM;


namespace WebSettings.Components.Pages
{
    [PageInfo(WebMenuVO.PageRoutes.User)]
    [Route("/Settings/User/{Id}")]
    [RenderModeInteractiveServer(false)]
    public class PageUser : PageBase
    {
        /// <summary>
        /// Filled only by BeginEdit, so it is null during any render that happens before loading
        /// finishes; it feeds the user type combo box.
        /// </summary>
        private IList<EnumClass<UserVO.UserTypes>> UserTypeList;

        private DxTreeList MenuTree;

        /// <summary>
        /// Starts as an empty object so a render made while OnInitializedAsync is still awaiting
        /// can read User.Code and the other bound properties without a null check.
        /// </summary>
        private UserVO User = new UserVO();

        /// <summary>
        /// Single data-access object used for every load, save and delete on this page.
        /// </summary>
        private FDM.UserFDM FDM = new FDM.UserFDM();

        /// <summary>
        /// Only passed, unchanged, to GetGroupsForUser when item groups are loaded.
        /// </summary>
        private FDM.UserFDM.Search _search = new FDM.UserFDM.Search();

        /// <summary>
        /// Shown in the Item Groups tab and sent to FDM.Persist together with User, so edits to
        /// these rows are saved with the user.
        /// </summary>
        private IList<StoreVO> _itemGroups = new List<StoreVO>();

        public PageUser()
        {
            FormID = "frmUserItem";
        }

        /// <summary>
        /// Loading failures are caught here and shown as a message, so the page still renders with
        /// the default empty User.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await BeginEdit();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// User must be assigned first, because each later load takes it as an argument; the child
        /// lists are then replaced with what FDM returns for that user.
        /// </summary>
        private async Task BeginEdit()
        {
            // A missing or empty id takes the new-user branch; only a real id is cast and looked
            // up.
            if (GetEntityId() != null && GetEntityId() != System.Guid.Empty)
            {
                User = await FDM.GetUserByIdWeb((System.Guid)GetEntityId());
            }
            else
            {
                User = await this.FDM.GetNewUser();
            }

            User.UserMenu = await this.FDM.GetMenuUser(User);

            User.UserRealEsates = await this.FDM.GetUserRealEsates(User);

            User.UserFormTabs = await this.FDM.FormTabsLoad(User);

            _itemGroups = await this.FDM.GetGroupsForUser(_search, StoreVO.Kinds.IGrpCustomer, User);

            UserTypeList = CommonMethod.GetEnumClassList<UserVO.UserTypes>();

            // Needed because BeginEdit is also called from Persist and Delete, which change fields
            // after the first render.
            StateHasChanged();

        }

        /// <summary>
        /// A null selection leaves the current user type unchanged.
        /// </summary>
        private void UserType_Changed(UserVO.UserTypes? t)
        {
            if (t != null)
                User.UserType = (UserVO.UserTypes)t;
        }

        /// <summary>
        /// Saves, then reloads when User has an id, and shows the message FDM returned after that
        /// reload.
        /// </summary>
        private async Task Persist()
        {
            string s = await FDM.Persist(User, _itemGroups);

            if (User.Id != Guid.Empty)   // After find ResponseId Load data again. Because we want to show new records detils in web page  
            {
                // The browser address is set to carry the saved id before the data is reloaded.
                await UpdateBrowserUrl(WebMenuVO.PageRoutes.User, User.Id);
                await BeginEdit();
            }

            ShowMessage(s, "Confirmation");
        }

        /// <summary>
        /// Deleting is only attempted for a user that already has an id.
        /// </summary>
        private async Task Delete()
        {
            if (User.Id == Guid.Empty) return; // کاربر جدید را نمی تواند پاک کنید

            string s = await FDM.Delete(User);
            ShowMessage(s, "Confirmation");
            // Navigates to the list route without an id, without forcing a full page load;
            // BeginEdit then refreshes the fields.
            NavigationManager.NavigateTo("/Settings/User", false, false);
            await BeginEdit();
        }

        /// <summary>
        /// Buttons other than Delete, DataRefresh and Save are ignored here.
        /// </summary>
        private async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
        {

            if (e.ButtonType == WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete)
            {
                await this.Delete();
            }
            else if (e.ButtonType == WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.DataRefresh)
            {
                // Refresh reloads nothing; it hands the current in-memory User back to the
                // toolstrip through the event arguments.
                e.DataSource = User;
            }
            else if (e.ButtonType == WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save)
            {
                await this.Persist();
            }

        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match elements between
        /// renders; nested fragments and regions restart their own numbering at zero.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "User")));
            builder.CloseComponent();

            // An empty id shows "New User", otherwise the name, with a null name or User giving an
            // empty caption.
            string caption = User?.Id == Guid.Empty ? "New User" : (User?.Name ?? "");

            builder.OpenElement(2, "h3");
            builder.AddContent(3, "User - ");
            builder.AddContent(4, caption);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripItem>(5);
            builder.AddComponentParameter(6, "Code", User.Code);
            builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // Keeps a reference to the rendered toolstrip in ToolStripCard.
            builder.AddComponentReferenceCapture(8, value => ToolStripCard = (WebToolStripItem)value);
            builder.CloseComponent();

            builder.OpenComponent<DxTabs>(9);
            // Tab sequences 0 to 5 become region keys in AddTabPage, so each tab's inner numbering
            // stays separate.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
            {
                AddTabPage(tabs, 0, "General", BuildGeneralTab);
                AddTabPage(tabs, 1, "User Access", BuildUserAccessTab);
                // Rows are keyed by nested property paths; each row's Parent.Id links it under its
                // parent to form the tree.
                AddTabPage(tabs, 2, "Form Tabs", content => AddTreeList(content, User.UserFormTabs, "FormTabItem.Id", "FormTabItem.Parent.Id",
                    ("FormTabItem.Name", "Tab"),
                    ("IsShow", "Show")));
                AddTabPage(tabs, 3, "Real Estate", content => AddTreeList(content, User.UserRealEsates, "RealEstate.Id", "RealEstate.Parent.Id",
                    ("RealEstate.Code", "Code"),
                    ("RealEstate.Name", "Name"),
                    ("IsShow", "Show")));
                AddTabPage(tabs, 4, "Item Groups", content => AddTreeList(content, _itemGroups, "Id", "Parent.Id",
                    ("Code", "Code"),
                    ("Name", "Name")));
                AddTabPage(tabs, 5, "Followup Users", BuildFollowupUsersTab);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wrapping in a region keyed by the caller's sequence lets every tab reuse inner sequences
        /// 0 to 2 without clashing.
        /// </summary>
        private static void AddTabPage(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxTabPage>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the field layout followed by the online-user editor below it in the same tab.
        /// </summary>
        private void BuildGeneralTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddComponentParameter(1, "CssClass", "p-3");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutGroup>(0);
                layout.AddComponentParameter(1, "Caption", "General");
                layout.AddComponentParameter(2, "ColSpanLg", 12);
                // The method group is converted to a RenderFragment, so the fields are rebuilt on
                // each render from User's current values.
                layout.AddAttribute(3, "ChildContent", (RenderFragment)BuildGeneralFields);
                layout.CloseComponent();
            }));
            builder.CloseComponent();

            // The user's web login; a user's login is a management one.
            builder.OpenComponent<WebCommon.Components.Reusable.WebOnlineUser>(3);
            builder.AddComponentParameter(4, "OnlineUser", User.OnlineUser);
            builder.AddComponentParameter(5, "OnlineUserChanged", EventCallback.Factory.Create<OnlineUserVO>(this, v =>
            {
                User.OnlineUser = v;
                if (v != null) v.UserKind = OnlineUserVO.OnlineUserKind.Management;
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each helper call takes its own outer sequence, 0 to 17, which is used as a region key so
        /// the helpers' inner numbers do not collide.
        /// </summary>
        private void BuildGeneralFields(RenderTreeBuilder builder)
        {
            AddTextBox(builder, 0, "Number", 6, User.Number, v => User.Number = v);
            AddTextBox(builder, 1, "Code", 6, User.Code, v => User.Code = v);
            AddTextBox(builder, 2, "Local Name", 6, User.LocalName, v => User.LocalName = v);
            AddTextBox(builder, 3, "English Name", 6, User.EnglishName, v => User.EnglishName = v);
            AddTextBox(builder, 4, "User Name", 6, User.UserName, v => User.UserName = v);
            AddTextBox(builder, 5, "Password", 6, User.Password, v => User.Password = v, password: true);

            // The combo box is written inline, in its own region, because it binds an enum value
            // against a list instead of going through AddTextBox.
            builder.OpenRegion(6);
            builder.OpenComponent<WebDxComboBox<UserVO.UserTypes>>(0);
            builder.AddComponentParameter(1, "LabelText", "User Type");
            builder.AddComponentParameter(2, "ColSpanMd", 6);
            // The combo shows each list item's "Name" and stores its "Value" into User.UserType.
            builder.AddComponentParameter(3, "TextFieldName", "Name");
            builder.AddComponentParameter(4, "ValueFieldName", "Value");
            builder.AddComponentParameter(5, "Data", UserTypeList);
            builder.AddComponentParameter(6, "Value", User.UserType);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<UserVO.UserTypes>(this, v => User.UserType = v));
            builder.CloseComponent();
            builder.CloseRegion();

            // T is inferred from the property type, so this box edits MaxDiscount in its own type
            // rather than as a string.
            AddTextBox(builder, 7, "Max Discount", 3, User.MaxDiscount, v => User.MaxDiscount = v);
            AddTextBox(builder, 8, "Email", 6, User.Email, v => User.Email = v);
            AddTextBox(builder, 9, "Cell Phone", 6, User.CellPhone, v => User.CellPhone = v);

            AddCheckBox(builder, 10, "Touch UI", User.IsTouchUIMode, v => User.IsTouchUIMode = v);
            AddCheckBox(builder, 11, "Report Lock", User.ReportDesignLock, v => User.ReportDesignLock = v);
            AddCheckBox(builder, 12, "Print Design Lock", User.PrintDesignLock, v => User.PrintDesignLock = v);
            AddCheckBox(builder, 13, "Quantity Lock", User.QuantityLock, v => User.QuantityLock = v);
            AddCheckBox(builder, 14, "Item Price Lock", User.ItemPriceLock, v => User.ItemPriceLock = v);
            AddCheckBox(builder, 15, "Unlock Customer Limit", User.UnlockCustomerLimit, v => User.UnlockCustomerLimit = v);

            AddTextBox(builder, 16, "Folder Path", 6, User.FilesPath, v => User.FilesPath = v);
            AddTextBox(builder, 17, "Template Path", 6, User.TemplateFilePath, v => User.TemplateFilePath = v);
        }

        /// <summary>
        /// The Password parameter is emitted only when requested; skipping sequence 2 is allowed
        /// because sequence numbers only need to increase.
        /// </summary>
        private void AddTextBox<T>(RenderTreeBuilder builder, int sequence, string label, int colSpan, T value, Action<T> setValue, bool password = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxTextBox<T>>(0);
            builder.AddComponentParameter(1, "LabelText", label);
            if (password)
                builder.AddComponentParameter(2, "Password", true);
            builder.AddComponentParameter(3, "ColSpanMd", colSpan);
            builder.AddComponentParameter(4, "Value", value);
            // The callback runs setValue with the new value, writing it into User.
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Check boxes always take three columns on medium screens, while text box width is chosen
        /// per call.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxCheckBox>(0);
            builder.AddComponentParameter(1, "LabelText", label);
            builder.AddComponentParameter(2, "ColSpanMd", 3);
            builder.AddComponentParameter(3, "Checked", value);
            builder.AddComponentParameter(4, "CheckedChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The menu rights tree uses the "Menu.Id" and "Menu.Parent.Id" paths for its hierarchy,
        /// shows all rows and allows a single selected row.
        /// </summary>
        private void BuildUserAccessTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxTreeList>(0);
            builder.AddComponentParameter(1, "Data", User.UserMenu);
            builder.AddComponentParameter(2, "KeyFieldName", "Menu.Id");
            builder.AddComponentParameter(3, "ParentKeyFieldName", "Menu.Parent.Id");
            builder.AddComponentParameter(4, "ShowAllRows", true);
            builder.AddComponentParameter(5, "SelectionMode", TreeListSelectionMode.Single);
            builder.AddAttribute(6, "Columns", (RenderFragment)(columns => AddColumns<DxTreeListDataColumn>(columns,
                ("Menu.MenuType", "Menu Type"),
                ("Menu.Name", "Name"),
                ("IsShow", "Show"),
                ("AllowAll", "All"),
                ("AllowAdd", "Add"),
                ("AllowEdit", "Edit"),
                ("AllowDelete", "Delete"),
                ("AllowPrint", "Print"),
                ("AllowView", "View"),
                ("AllowTranslation", "Translation"))));
            builder.CloseComponent();
        }

        /// <summary>
        /// A flat grid, not a tree, since follow-up users are listed without a parent key.
        /// </summary>
        private void BuildFollowupUsersTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxGrid>(0);
            builder.AddComponentParameter(1, "Data", User.FollowupUsers);
            builder.AddAttribute(2, "Columns", (RenderFragment)(columns => AddColumns<DxGridDataColumn>(columns,
                ("SeenUser.Code", "Code"),
                ("SeenUser.Name", "Name"))));
            builder.CloseComponent();
        }

        /// <summary>
        /// data is typed as object so lists of different row types can share this helper; the key
        /// and parent key paths build the tree, and each tuple becomes one column.
        /// </summary>
        private static void AddTreeList(RenderTreeBuilder builder, object data, string keyFieldName, string parentKeyFieldName, params (string FieldName, string Caption)[] columns)
        {
            builder.OpenComponent<DxTreeList>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "KeyFieldName", keyFieldName);
            builder.AddComponentParameter(3, "ParentKeyFieldName", parentKeyFieldName);
            builder.AddAttribute(4, "Columns", (RenderFragment)(content => AddColumns<DxTreeListDataColumn>(content, columns)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each column gets a region keyed by its index, so two columns give regions 0 and 1, each
        /// with inner sequences 0 to 2; the IComponent constraint is required by OpenComponent.
        /// </summary>
        private static void AddColumns<TColumn>(RenderTreeBuilder builder, params (string FieldName, string Caption)[] columns) where TColumn : IComponent
        {
            for (int i = 0; i < columns.Length; i++)
            {
                builder.OpenRegion(i);
                builder.OpenComponent<TColumn>(0);
                builder.AddComponentParameter(1, "FieldName", columns[i].FieldName);
                builder.AddComponentParameter(2, "Caption", columns[i].Caption);
                builder.CloseComponent();
                builder.CloseRegion();
            }
        }

    }


}
