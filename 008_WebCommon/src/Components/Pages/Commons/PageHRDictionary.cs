/*
 * Edits one HR dictionary record as an interactive server page, where the PageMode route segment
 * picks the entity kind and that kind decides which fields are shown. Route parameters reach the
 * PageMode setter, which fills EntityKind. BeginEdit then loads the record by id through _fdm, or
 * asks _fdm for a new record of that kind. All editors write straight into the shared HRDictionary
 * object. Toolstrip clicks save, delete or move between records, and _skipNextParametersLoad stops
 * the first parameter pass from repeating the load that initialization already did.
 */
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.Online;
using Data.VO.Store;
using DevExpress.Blazor;
using DevExpress.Data;
using FDM;
using FDM.HR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using WebCommon.Controls;

namespace WebCommon.Components.Pages.Commons
{
    /// <summary>
    /// The route carries two segments: the kind name, which goes to PageMode, and the record id.
    /// The render-mode attribute is the nested class declared at the end of this page.
    /// </summary>
    [PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.HRDictionary)]
    [Route("/General/HRDictionary/{PageMode}/{Id}")]
    [PageHRDictionary.InteractiveServerWithoutPrerender]
    public class PageHRDictionary : PageBase
    {
        public PageHRDictionary()
        {
            // FormID is set once in the constructor, before any parameter arrives, so it stays the
            // same for every entity kind this page shows.
            FormID = "frmHRDictionaryList_Profession";
        }

        #region HRDictionary ########################################################################################
        /// <summary>
        /// The record on screen. It starts as an empty object so the first render has something to
        /// bind to. BeginEdit and HandleNavigation replace it as a whole, and every editor and grid
        /// reads from or writes into the current instance.
        /// </summary>
        HRDictionaryVO HRDictionary = new HRDictionaryVO();
        /// <summary>
        /// Data access for this page: loading by id, creating a new record for a kind, saving,
        /// deleting, and looking up the first, previous, next and last ids.
        /// </summary>
        private HRDictionaryFDM _fdm = new HRDictionaryFDM();
        #endregion

        #region Parameters ##########################################################################################
        [Parameter]
        public new string PageMode
        {
            get => base.PageMode;
            // Parsing ignores case, so the segment "allowance" gives EntityKinds.Allowance. A name
            // that does not parse leaves EntityKind at its earlier value (null on the first set)
            // and sends the user to the error page.
            set
            {
                base.PageMode = value;
                if (Enum.TryParse<HRDictionaryVO.EntityKinds>(value, true, out var parsedKind))
                {
                    EntityKind = parsedKind;
                }
                else
                {
                    NavigateToErroPage("Invalid PageMode: " + value);
                }
            }
        }

        #endregion

        #region Properties ##########################################################################################

        /// <summary>
        /// Captured when the once-off grid renders. It stays null until that tab has been rendered,
        /// which is why DeleteEmployee_Click checks it first.
        /// </summary>
        private DevExpress.Blazor.IGrid? OnceOffEmployeesGrid { get; set; }
        /// <summary>
        /// Held per page instance. The PageMode setter writes it, and the visibility checks,
        /// new-record creation and navigation read it.
        /// </summary>
        public HRDictionaryVO.EntityKinds? EntityKind { get; set; }

        /// <summary>
        /// Set during initialization and cleared by the first OnParametersSetAsync call, so only
        /// that one call is skipped.
        /// </summary>
        private bool _skipNextParametersLoad;

        /// <summary>
        /// Visible برای EntityKind های Allowance, Deduction, OnceOffAllowance, OnceOffDeduction (2, 3, 4, 5)
        /// </summary>
        private bool ShowAmountFields => EntityKind is HRDictionaryVO.EntityKinds.Allowance
            or HRDictionaryVO.EntityKinds.Deduction
            or HRDictionaryVO.EntityKinds.OnceOffAllowance
            or HRDictionaryVO.EntityKinds.OnceOffDeduction;

        /// <summary>
        /// Visible برای EntityKind های Allowance, Deduction (2, 3)
        /// </summary>
        private bool ShowDistributeByProject => EntityKind is HRDictionaryVO.EntityKinds.Allowance
            or HRDictionaryVO.EntityKinds.Deduction;

        /// <summary>
        /// Only the Allowance kind shows the IsDefault and BasicSalary checkboxes.
        /// </summary>
        private bool ShowAllowanceFlags => EntityKind == HRDictionaryVO.EntityKinds.Allowance;

        /// <summary>
        /// Visible برای EntityKind های LeaseAdditionalFee (8)
        /// </summary>
        private bool ShowLeaseAdditionalFeeFields => EntityKind == HRDictionaryVO.EntityKinds.LeaseAdditionalFee;

        /// <summary>
        /// نمایش بخش پرسنل موقت - فقط برای Profession و NodeType.Detail
        /// </summary>
        private bool ShowOnceOffEmployees => HRDictionary.EntityKind == HRDictionaryVO.EntityKinds.Profession &&
                                              HRDictionary.NodeType == AccountVO.NodeTypes.Sub;
        #endregion

        #region Events  #############################################################################################

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The first load fetches here, and later route changes fetch in OnParametersSetAsync.
                // BeginEdit does nothing when fetchObject is false.
                _skipNextParametersLoad = true;
                // Passing true makes BeginEdit fetch: an existing record when an id is present,
                // otherwise a new one for EntityKind.
                await BeginEdit(true);
                // Asks for a render so the loaded record replaces the empty placeholder.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Task.Delay(50);
                // Errors from the first load are shown on the page instead of stopping the
                // component.
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Runs after initialization and again each time the route parameters change on the same
        /// component instance. For example, going from one record id to another under the same kind
        /// reloads the record here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (_skipNextParametersLoad)
            {
                // The flag is cleared before returning, so the next parameter change fetches
                // normally.
                _skipNextParametersLoad = false;
                return;
            }

            try
            {
                await BeginEdit(true);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        #endregion

        #region Methods  ############################################################################################

        /// <summary>
        /// Without fetchObject nothing happens. With it, HRDictionary is replaced by the stored
        /// record, or by a fresh record built by _fdm for the current EntityKind.
        /// </summary>
        private async Task BeginEdit(bool fetchObject = false)
        {
            if (fetchObject)
            {
                // A null id and Guid.Empty both count as "no record", and both lead to a new
                // record. Building that new record needs EntityKind, which the PageMode setter has
                // set.
                if (GetEntityId() is { } entityId && entityId != Guid.Empty)
                {
                    HRDictionary = await _fdm.GetBy(entityId);
                }
                else
                {
                    HRDictionary = await _fdm.getNewHRDictionary(EntityKind.Value);
                }
            }
        }

        /// <summary>
        /// Handles the toolstrip buttons. Button types with no case here do nothing, and any
        /// exception from _fdm is shown as an error message.
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save:
                    {
                        // Save sends the whole edited object, shows the returned result, and then
                        // goes to the HRDictionary route with the kind name, for example
                        // "Allowance".
                        var result = await _fdm.Persist(HRDictionary);
                        ShowMessage(result, "Confirmation");
                        NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.HRDictionary, EntityKind.ToString() , false);
                        break;
                    }
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                    {
                        // A record that was never saved has an empty Id, so Delete returns quietly
                        // with no message.
                        if (HRDictionary == null || HRDictionary.Id == Guid.Empty)
                            return;

                        var result = await _fdm.Delete(HRDictionary);
                        ShowMessage(result, "Confirmation");
                        NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.HRDictionary, EntityKind.ToString() , false);
                        break;
                    }
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Search:
                        // Search passes the current record back to the toolstrip through the event
                        // args instead of calling _fdm.
                        e.DataSource = HRDictionary;
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.FirstRec:
                    {
                        // First and Last look up by entity kind, while Previous and Next work from
                        // the current record. In every case Guid.Empty means there is no such
                        // record, and the page stays as it is.
                        var firstId = await _fdm.GetFirst(EntityKind.Value);
                        if (firstId != Guid.Empty)
                        {
                            var vo = await _fdm.GetBy(firstId);
                            await HandleNavigation(vo);
                        }
                        break;
                    }
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.PreviousRec:
                    {
                        var prevId = await _fdm.GetPrevious(HRDictionary);
                        if (prevId != Guid.Empty)
                        {
                            var vo = await _fdm.GetBy(prevId);
                            await HandleNavigation(vo);
                        }
                        break;
                    }
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.NextRec:
                    {
                        var nextId = await _fdm.GetNext(HRDictionary);
                        if (nextId != Guid.Empty)
                        {
                            var vo = await _fdm.GetBy(nextId);
                            await HandleNavigation(vo);
                        }
                        break;
                    }
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.LastRec:
                    {
                        var lastId = await _fdm.GetLast(EntityKind.Value);
                        if (lastId != Guid.Empty)
                        {
                            var vo = await _fdm.GetBy(lastId);
                            await HandleNavigation(vo);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Shared by the four move buttons. An empty or missing result is ignored, so the current
        /// record stays on screen.
        /// </summary>
        private async Task HandleNavigation(HRDictionaryVO dictionary)
        {
            if (dictionary == null || dictionary.Id == Guid.Empty)
                return;

            HRDictionary = dictionary;
            // Keeps the address bar in step with the shown record by writing its id and the kind
            // name into the URL.
            await UpdateBrowserUrl(Data.VO.Online.WebMenuVO.PageRoutes.HRDictionary, dictionary.Id, EntityKind.ToString());
            StateHasChanged();
        }

        /// <summary>
        /// Removes the focused once-off employee from the in-memory list. It makes no _fdm call, so
        /// the change lives only in HRDictionary until the record is saved or replaced.
        /// </summary>
        private void DeleteEmployee_Click()
        {
            try
            {
                if (OnceOffEmployeesGrid == null || HRDictionary.OnceOffCalculationEmployees == null)
                    return;

                // A negative index means no row has focus, so there is nothing to remove.
                var focusedIndex = OnceOffEmployeesGrid.GetFocusedRowIndex();
                if (focusedIndex < 0)
                    return;

                // The as cast gives null when the row is not a once-off employee item, and the
                // method then does nothing.
                var focusedRow = OnceOffEmployeesGrid.GetDataItem(focusedIndex) as OnceOffCalculationEmployeeVO;
                if (focusedRow == null)
                    return;

                HRDictionary.OnceOffCalculationEmployees.Remove(focusedRow);
                // Re-renders so the grid drops the removed row.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        #endregion

        #region Layout  #############################################################################################

        /// <summary>
        /// Builds, in order, the browser title, the heading, the toolstrip and the tabs. The
        /// sequence numbers are fixed literals, so Blazor can match frames between renders even
        /// when the conditional tab is added or removed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, HRDictionary.EntityKindDescription)));
            builder.CloseComponent();

            builder.OpenElement(3, "h3");
            // A saved record shows its code and an unsaved one shows the New resource. For an
            // unsaved allowance this reads "<kind description> - New".
            builder.AddContent(4, HRDictionary.EntityKindDescription + " - " +
                                  (HRDictionary?.Id != Guid.Empty ? HRDictionary.Code : Data.Localization.Resources.New));
            builder.CloseElement();

            builder.OpenComponent<WebToolStripItem>(5);
            builder.AddComponentParameter(6, "Code", HRDictionary.Code);
            builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // Keeps a reference to the rendered toolstrip in the base class's ToolStripCard.
            builder.AddComponentReferenceCapture(8, component => ToolStripCard = (WebToolStripItem)component);
            builder.CloseComponent();

            builder.OpenComponent<DxTabs>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTabPage>(11);
                tabs.AddComponentParameter(12, "Text", Data.Localization.Resources.General);
                tabs.AddAttribute(13, "ChildContent", (RenderFragment)BuildGeneralTab);
                tabs.CloseComponent();

                // This reads HRDictionary on every render. When the user changes NodeType on a new
                // Profession record, the callback re-renders the page and the tab appears or
                // disappears.
                if (ShowOnceOffEmployees)
                {
                    tabs.OpenComponent<DxTabPage>(14);
                    tabs.AddComponentParameter(15, "Text", Data.Localization.Resources.OnceOffCalculation);
                    tabs.AddAttribute(16, "ChildContent", (RenderFragment)BuildOnceOffEmployeesTab);
                    tabs.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts the general fields in one form-layout group that spans the full 12-column width.
        /// </summary>
        private void BuildGeneralTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutGroup>(2);
                layout.AddComponentParameter(3, "Caption", Data.Localization.Resources.General);
                layout.AddComponentParameter(4, "ColSpanMd", 12);
                layout.AddAttribute(5, "ChildContent", (RenderFragment)BuildGeneralFields);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each editor gets the current value and a callback that writes back into HRDictionary.
        /// The callbacks are created with this page as receiver, so each change re-renders the page
        /// and the Show* flags are checked again.
        /// </summary>
        private void BuildGeneralFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxTextBox<string>>(0);
            builder.AddComponentParameter(1, "LabelText", Data.Localization.Resources.Code);
            builder.AddComponentParameter(2, "ColSpanMd", 6);
            builder.AddComponentParameter(3, "Value", HRDictionary.Code);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => HRDictionary.Code = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxComboBox<AccountVO.NodeTypes>>(5);
            builder.AddComponentParameter(6, "LabelText", Data.Localization.Resources.NodeType);
            builder.AddComponentParameter(7, "Data", CommonMethod.GetEnumClassList<AccountVO.NodeTypes>());
            builder.AddComponentParameter(8, "ValueFieldName", "Value");
            builder.AddComponentParameter(9, "ColSpanMd", 6);
            // NodeType can be chosen only while the record is unsaved; once it has an Id the combo
            // is read-only. Parent follows the same rule below.
            builder.AddComponentParameter(10, "ReadOnly", HRDictionary.Id != Guid.Empty);
            builder.AddComponentParameter(11, "Value", HRDictionary.NodeType);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<AccountVO.NodeTypes>(this, value => HRDictionary.NodeType = value));
            builder.CloseComponent();

            // The item picker appears only for the LeaseAdditionalFee kind.
            if (ShowLeaseAdditionalFeeFields)
            {
                builder.OpenComponent<WebDxButtonSelect<ItemVO>>(13);
                builder.AddComponentParameter(14, "LabelText", Data.Localization.Resources.Item);
                builder.AddComponentParameter(15, "SearchKind", SearchKinds.Item);
                builder.AddComponentParameter(16, "ColSpanMd", 6);
                builder.AddComponentParameter(17, "Model", HRDictionary.Item);
                builder.AddComponentParameter(18, "ModelChanged", EventCallback.Factory.Create<ItemVO>(this, value => HRDictionary.Item = value));
                builder.CloseComponent();
            }

            // Amount, amount kind and account appear together for the two allowance kinds and the
            // two deduction kinds, and for no other kind.
            if (ShowAmountFields)
            {
                builder.OpenComponent<WebDxTextBox<decimal>>(19);
                builder.AddComponentParameter(20, "LabelText", Data.Localization.Resources.Amount);
                builder.AddComponentParameter(21, "ColSpanMd", 6);
                builder.AddComponentParameter(22, "Value", HRDictionary.Amount);
                builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => HRDictionary.Amount = value));
                builder.CloseComponent();

                builder.OpenComponent<WebDxComboBox<HRDictionaryVO.AmountKinds>>(24);
                builder.AddComponentParameter(25, "LabelText", Data.Localization.Resources.Kind);
                builder.AddComponentParameter(26, "Data", CommonMethod.GetEnumClassList<HRDictionaryVO.AmountKinds>());
                builder.AddComponentParameter(27, "ValueFieldName", "Value");
                builder.AddComponentParameter(28, "ColSpanMd", 6);
                builder.AddComponentParameter(29, "Value", HRDictionary.AmountKind);
                builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<HRDictionaryVO.AmountKinds>(this, value => HRDictionary.AmountKind = value));
                builder.CloseComponent();

                builder.OpenComponent<WebDxButtonSelect<AccountVO>>(31);
                builder.AddComponentParameter(32, "LabelText", Data.Localization.Resources.Account);
                builder.AddComponentParameter(33, "SearchKind", SearchKinds.Accounts);
                builder.AddComponentParameter(34, "ColSpanMd", 6);
                builder.AddComponentParameter(35, "Model", HRDictionary.Account);
                builder.AddComponentParameter(36, "ModelChanged", EventCallback.Factory.Create<AccountVO>(this, value => HRDictionary.Account = value));
                builder.CloseComponent();
            }

            if (ShowDistributeByProject)
            {
                builder.OpenComponent<WebDxCheckBox>(37);
                builder.AddComponentParameter(38, "LabelText", Data.Localization.Resources.DistributeByProject);
                // DistributeByProject is stored as a ToggleOption. Only Yes shows as checked, and
                // unchecking the box writes No.
                builder.AddComponentParameter(39, "Checked", HRDictionary.DistributeByProject == CommonVO.ToggleOption.Yes);
                builder.AddComponentParameter(40, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value =>
                    HRDictionary.DistributeByProject = value ? CommonVO.ToggleOption.Yes : CommonVO.ToggleOption.No));
                builder.AddComponentParameter(41, "ColSpanMd", 4);
                builder.CloseComponent();
            }

            if (ShowAllowanceFlags)
            {
                builder.OpenComponent<WebDxCheckBox>(42);
                builder.AddComponentParameter(43, "LabelText", Data.Localization.Resources.IsDefault);
                builder.AddComponentParameter(44, "ColSpanMd", 4);
                builder.AddComponentParameter(45, "Checked", HRDictionary.IsDefault);
                builder.AddComponentParameter(46, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => HRDictionary.IsDefault = value));
                builder.CloseComponent();

                builder.OpenComponent<WebDxCheckBox>(47);
                builder.AddComponentParameter(48, "LabelText", Data.Localization.Resources.BasicSalary);
                builder.AddComponentParameter(49, "ColSpanMd", 4);
                builder.AddComponentParameter(50, "Checked", HRDictionary.IsBasicSalary);
                builder.AddComponentParameter(51, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => HRDictionary.IsBasicSalary = value));
                builder.CloseComponent();
            }

            // LocalName and EnglishName are shown for every entity kind.
            builder.OpenComponent<WebDxTextBox<string>>(52);
            builder.AddComponentParameter(53, "LabelText", Data.Localization.Resources.LocalName);
            builder.AddComponentParameter(54, "ColSpanMd", 6);
            builder.AddComponentParameter(55, "Value", HRDictionary.LocalName);
            builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => HRDictionary.LocalName = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<string>>(57);
            builder.AddComponentParameter(58, "LabelText", Data.Localization.Resources.EnglishName);
            builder.AddComponentParameter(59, "ColSpanMd", 6);
            builder.AddComponentParameter(60, "Value", HRDictionary.EnglishName);
            builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value => HRDictionary.EnglishName = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<HRDictionaryVO>>(62);
            builder.AddComponentParameter(63, "LabelText", Data.Localization.Resources.Parent);
            builder.AddComponentParameter(64, "SearchKind", SearchKinds.HRDictionary);
            builder.AddComponentParameter(65, "ColSpanMd", 6);
            // Like NodeType, the parent can only be set before the first save.
            builder.AddComponentParameter(66, "ReadOnly", HRDictionary.Id != Guid.Empty);
            builder.AddComponentParameter(67, "Model", HRDictionary.Parent);
            builder.AddComponentParameter(68, "ModelChanged", EventCallback.Factory.Create<HRDictionaryVO>(this, value => HRDictionary.Parent = value));
            builder.CloseComponent();

            // The note memo spans the full 12-column width.
            builder.OpenComponent<WebDxMemo>(69);
            builder.AddComponentParameter(70, "LabelText", Data.Localization.Resources.Note);
            builder.AddComponentParameter(71, "ColSpanMd", 12);
            builder.AddComponentParameter(72, "Text", HRDictionary.Note);
            builder.AddComponentParameter(73, "TextChanged", EventCallback.Factory.Create<string>(this, value => HRDictionary.Note = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the once-off tab: a delete button above a grid bound to the record's employee
        /// list. Focused rows are enabled so DeleteEmployee_Click can find the row to remove.
        /// </summary>
        private void BuildOnceOffEmployeesTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-3");
            builder.OpenComponent<DxButton>(2);
            builder.AddComponentParameter(3, "Text", Data.Localization.Resources.DeleteEmployee);
            builder.AddComponentParameter(4, "IconCssClass", "bi bi-trash");
            builder.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteEmployee_Click));
            builder.AddComponentParameter(6, "RenderStyle", ButtonRenderStyle.Danger);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<DxGrid>(7);
            // The grid shows the same list instance that DeleteEmployee_Click changes, so a
            // removal shows after the next render.
            builder.AddComponentParameter(8, "Data", HRDictionary.OnceOffCalculationEmployees);
            builder.AddComponentParameter(9, "CssClass", "w-100");
            builder.AddComponentParameter(10, "ColumnResizeMode", GridColumnResizeMode.NextColumn);
            builder.AddComponentParameter(11, "AllowSelectRowByClick", true);
            builder.AddComponentParameter(12, "FocusedRowEnabled", true);
            builder.AddAttribute(13, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DxGridDataColumn>(14);
                // Dotted field names make the grid read nested properties, such as the code of
                // each row's Employee.
                columns.AddComponentParameter(15, "FieldName", "Employee.Code");
                columns.AddComponentParameter(16, "Caption", Data.Localization.Resources.Code);
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(17);
                columns.AddComponentParameter(18, "FieldName", "Employee.Name");
                columns.AddComponentParameter(19, "Caption", Data.Localization.Resources.Name);
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(20);
                columns.AddComponentParameter(21, "FieldName", "OnceOffCalculationSetting.Name");
                columns.AddComponentParameter(22, "Caption", Data.Localization.Resources.OnceOffCalculation);
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(23);
                columns.AddComponentParameter(24, "FieldName", "Note");
                columns.AddComponentParameter(25, "Caption", Data.Localization.Resources.Note);
                columns.CloseComponent();
            }));
            // Stores the grid instance so the delete button can ask for its focused row.
            builder.AddComponentReferenceCapture(26, grid => OnceOffEmployeesGrid = (DxGrid)grid);
            builder.CloseComponent();
        }

        /// <summary>
        /// Turns off prerendering for interactive server mode. The page's lifecycle methods
        /// therefore run only in the interactive circuit, and are not run a second time by a
        /// prerender pass.
        /// </summary>
        private sealed class InteractiveServerWithoutPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(prerender: false);
        }

        #endregion
    }
}
