/*
 * Blazor server page that edits one real-estate record. It loads the record on start, binds each
 * field to DevExpress form controls built directly in the render tree, and runs toolbar actions:
 * save, delete, first, previous, next and last navigation, and referral search. The RealEstate
 * field is the shared state: every render lambda reads it and every change callback writes back
 * into it. All data access goes through _fdm. OnInitializedAsync fills the enum lists before it
 * loads the record, and toolbar actions replace the RealEstate field and then call StateHasChanged
 * to redraw.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Controls;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;

namespace WebRealEstate.Components.Pages.RealEstates
{
    /// <summary>
    /// The route template carries an Id segment, and the page class defines its own render-mode
    /// attribute at the bottom of the file.
    /// </summary>
    [WebCommon.Services.Page.PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.RealEstate)]
    [Route("/RealEstate/RealEstate/{Id}")]
    [ServerRenderMode]
    public class PageRealEstate : WebCommon.Base.PageBase
    {
        /// <summary>
        /// This is the record being edited. The field lambdas capture this field and not a copy, so
        /// replacing it after navigation or save makes the next render show the new record. It
        /// starts as a new, non-null instance because BuildRenderTree reads its members, and Blazor
        /// can render before the awaited load finishes.
        /// </summary>
        private RealEstateVO RealEstate = new RealEstateVO();

        /// <summary>
        /// This page-owned data access object handles every read, save and delete.
        /// </summary>
        FDM.RealEstate.RealEstateFDM _fdm = new FDM.RealEstate.RealEstateFDM();

        /// <summary>
        /// The three lists below feed the combo boxes. They stay empty until InitializeEnumLists
        /// runs in OnInitializedAsync.
        /// </summary>
        private List<EnumItem> NodeTypesList = new List<EnumItem>();
        private List<EnumItem> KindsList = new List<EnumItem>();
        private List<EnumItem> ManagementRevenueKindsList = new List<EnumItem>();

        /// <summary>
        /// The enum lists are filled first, so the combo boxes have data when the loaded record is
        /// drawn.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                InitializeEnumLists();
                // With true, BeginEdit either fetches the record for the current id or creates a
                // new one.
                await BeginEdit(true);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // A short pause comes before the error is shown; the exception is not rethrown, so
                // the page stays up with whatever record it already had.
                await Task.Delay(50);
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Each enum is turned into Value/Text pairs that the combo boxes bind to by property name.
        /// </summary>
        private void InitializeEnumLists()
        {
            NodeTypesList = Items<RealEstateVO.NodeTypes>();
            KindsList = Items<RealEstateVO.Kinds>();
            ManagementRevenueKindsList = Items<RealEstateVO.ManagementRevenueKinds>();
            // This local generic helper keeps the three conversions identical. Value holds the
            // boxed enum value and Text holds its name, both as returned by GetEnumClassList.
            static List<EnumItem> Items<TEnum>() where TEnum : Enum =>
                Data.CommonMethods.CommonMethod.GetEnumClassList<TEnum>().Select(e => new EnumItem { Value = e.Value, Text = e.Name }).ToList();
        }

        /// <summary>
        /// Only the fetchObject branch does anything. When HandleNavigation calls this with false,
        /// the method returns without changes and keeps the record that the caller has already
        /// assigned.
        /// </summary>
        private async Task BeginEdit(bool fetchObject = false)
        {
            if (fetchObject)
            {
                var id = GetEntityId();
                // When the id is missing or equals Guid.Empty, the page opens on a new record from
                // GetNewRealEstate instead of a lookup.
                if (id.HasValue && id.Value != Guid.Empty)
                {
                    RealEstate = await _fdm.GetById(id.Value);
                }
                else
                {
                    RealEstate = await _fdm.GetNewRealEstate(null);
                }
                // Contact is made non-null after either path, so code that reads its members finds
                // an object there.
                RealEstate.Contact ??= new Data.VO.Commons.ContactVO();
            }
        }

        /// <summary>
        /// Each toolbar button maps to one _fdm call. Any exception is caught and shown, so a
        /// failed action leaves the current record in place.
        /// </summary>
        private async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save:
                        // Persist returns the text that is shown to the user as confirmation.
                        var message = await _fdm.Persist(RealEstate);
                        ShowMessage(message, "Confirmation");
                        // Refresh the RealEstate object from database to get the latest values
                        if (RealEstate.Id == Guid.Empty || RealEstate.CostCenterMain != null)
                            RealEstate = await _fdm.GetRealEstateByNumber(RealEstate.Number);
                        // The browser URL is rewritten with the record's id after the save. When
                        // the record was refetched by Number, that id comes from the refetched
                        // record. Otherwise it is the id the record held before saving.
                        await UpdateBrowserUrl(Data.VO.Online.WebMenuVO.PageRoutes.RealEstate, RealEstate.Id, null);
                        StateHasChanged();
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                        // A record that was never saved (empty Id) is not sent for deletion, and
                        // no message is shown.
                        if (RealEstate == null || RealEstate.Id == Guid.Empty)
                            return;
                        var deleteMessage = await _fdm.Delete(RealEstate);
                        ShowMessage(deleteMessage, "Confirmation");
                        // After a delete the page navigates to the route with no id, which makes
                        // the page load a new record.
                        NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.RealEstate, null, false);
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.First:
                        var firstRealEstate = await _fdm.GetFirstRealEstate();
                        await HandleNavigation(firstRealEstate);
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Prev:
                        // Previous and Next step through records by Number. For example, at Number
                        // 7, Prev looks up 6 and Next looks up 8. If the lookup yields null or an
                        // empty Id, HandleNavigation leaves the page unchanged.
                        if (RealEstate == null)
                            return;
                        var prevRealEstate = await _fdm.GetRealEstateByNumber(RealEstate.Number - 1);
                        await HandleNavigation(prevRealEstate);
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Next:
                        if (RealEstate == null)
                            return;
                        var nextRealEstate = await _fdm.GetRealEstateByNumber(RealEstate.Number + 1);
                        await HandleNavigation(nextRealEstate);
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Last:
                        var lastRealEstate = await _fdm.GetLastRealEstate();
                        await HandleNavigation(lastRealEstate);
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.ReferralSearch:
                        // For referral search, the current record is handed back through the event
                        // args as the search data source.
                        e.DataSource = RealEstate;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// A null result or an empty Id is ignored, so stepping past the first or last record, or
        /// into a gap in the numbering, keeps the current record shown.
        /// </summary>
        private async Task HandleNavigation(RealEstateVO realEstate)
        {
            if (realEstate == null || realEstate.Id == Guid.Empty)
                return;

            // The field is replaced before the URL update, so the redraw at the end shows the
            // record the URL names.
            RealEstate = realEstate;
            await UpdateBrowserUrl(Data.VO.Online.WebMenuVO.PageRoutes.RealEstate, realEstate.Id, null);
            await BeginEdit(fetchObject: false);
            StateHasChanged();
        }

        /// <summary>
        /// Input that does not parse as a decimal under the current culture is ignored and the old
        /// value is kept.
        /// </summary>
        private void ManagementRevenueValue_Changed(string value)
        {
            try
            {
                if (decimal.TryParse(value, out decimal result))
                {
                    RealEstate.ManagementRevenueValue = result;
                    // The value is stored even when it is out of range. For example, "150" with
                    // kind Percentage sets 150 and only shows a message.
                    if (RealEstate.ManagementRevenueKind == Data.VO.RealEstate.RealEstateVO.ManagementRevenueKinds.Percentage && RealEstate.ManagementRevenueValue > 100)
                        ShowMessage("The percentage cannot exceed 100 percent", "Confirmation");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals for each call site, so Blazor's diff can match
        /// frames between renders. The title, heading, toolbar and tabs use 0 to 11 at this level.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, Resources.RealEstate)));
            builder.CloseComponent();

            builder.OpenElement(2, "h3");
            builder.AddContent(3, Resources.RealEstate);
            builder.AddContent(4, " : ");
            // The heading shows the record's Code, or the New text when RealEstate is null.
            builder.AddContent(5, RealEstate != null ? RealEstate.Code : Resources.New);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripItem>(6);
            builder.AddComponentParameter(7, "Code", RealEstate.Code);
            builder.AddComponentParameter(8, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // After render, the toolbar component instance is stored in ToolStripCard for later
            // use by the page.
            builder.AddComponentReferenceCapture(9, value => ToolStripCard = (WebToolStripItem)value);
            builder.CloseComponent();

            // Each tab's content is supplied as a method group that is converted to a
            // RenderFragment, and it runs only when DxTabs renders that page.
            builder.OpenComponent<DxTabs>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTabPage>(0);
                tabs.AddComponentParameter(1, "Text", Resources.General);
                tabs.AddAttribute(2, "ChildContent", (RenderFragment)BuildGeneralTab);
                tabs.CloseComponent();

                tabs.OpenComponent<DxTabPage>(3);
                tabs.AddComponentParameter(4, "Text", Resources.Accounts);
                tabs.AddAttribute(5, "ChildContent", (RenderFragment)BuildAccountsTab);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each AddGroup call takes its own region sequence, so the numbers 0 and up inside one
        /// group never clash with another group.
        /// </summary>
        private void BuildGeneralTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                AddGroup(layout, 0, Resources.BasicInformation, group =>
                {
                    AddTextBox(group, 0, Resources.Code, 6, RealEstate.Code, value => RealEstate.Code = value, mandatory: true);
                    // TValue is inferred from the bound property, so each text box is typed to
                    // that property and not to string.
                    AddTextBox(group, 1, Resources.Number, 6, RealEstate.Number, value => RealEstate.Number = value);
                    AddComboBox(group, 2, Resources.NodeType, NodeTypesList, RealEstate.NodeType, value => RealEstate.NodeType = value);
                    AddComboBox(group, 3, Resources.Kind, KindsList, RealEstate.Kind, value => RealEstate.Kind = value);
                    AddTextBox(group, 4, Resources.LocalName, 6, RealEstate.LocalName, value => RealEstate.LocalName = value);
                    AddTextBox(group, 5, Resources.EnglishName, 6, RealEstate.EnglishName, value => RealEstate.EnglishName = value);
                    AddButtonSelect(group, 6, Resources.Parent, SearchKinds.RealEstateMainSub, 12, RealEstate.Parent, value => RealEstate.Parent = value);
                });

                AddGroup(layout, 1, Resources.PropertyInformation, group =>
                {
                    AddTextBox(group, 0, Resources.PropertyZone, 6, RealEstate.PropertyZone, value => RealEstate.PropertyZone = value);
                    AddTextBox(group, 1, Resources.PropertySector, 6, RealEstate.PropertySector, value => RealEstate.PropertySector = value);
                    AddTextBox(group, 2, Resources.PlotNumber, 6, RealEstate.PlotNumber, value => RealEstate.PlotNumber = value);
                    AddTextBox(group, 3, Resources.PropertyNumber, 6, RealEstate.PropertyNumber, value => RealEstate.PropertyNumber = value);
                    AddTextBox(group, 4, Resources.StreetName, 12, RealEstate.StreetName, value => RealEstate.StreetName = value);

                    // The checkbox is written inline without a region. Its sequence numbers 5 to
                    // 10 sit between the region numbers 0 to 4 and 11 at the same level, so no two
                    // frames share a number.
                    group.OpenComponent<WebDxCheckBox>(5);
                    group.AddComponentParameter(6, "LabelText", Resources.CreateCostCenter);
                    // The checkbox becomes read-only once a main cost center is assigned.
                    group.AddComponentParameter(7, "ReadOnly", RealEstate.CostCenterMain != null);
                    group.AddComponentParameter(8, "ColSpanMd", 6);
                    group.AddComponentParameter(9, "Checked", RealEstate.CreateCostCenter);
                    group.AddComponentParameter(10, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => RealEstate.CreateCostCenter = value));
                    group.CloseComponent();

                    AddButtonSelect(group, 11, Resources.CostCenterMain, SearchKinds.CostCentersAll, 6, RealEstate.CostCenterMain, value => RealEstate.CostCenterMain = value);
                });

                AddGroup(layout, 2, Resources.ManagementRevenue, group =>
                {
                    // This group binds only the revenue kind.
                    AddComboBox(group, 0, Resources.RevenueKind, ManagementRevenueKindsList, RealEstate.ManagementRevenueKind, value => RealEstate.ManagementRevenueKind = value);
                });

                AddGroup(layout, 3, Resources.Note, group =>
                {
                    // The memo spans the full row (12 columns), and its TextChanged callback
                    // writes the note back into the record.
                    group.OpenComponent<WebDxMemo>(0);
                    group.AddComponentParameter(1, "LabelText", Resources.Note);
                    group.AddComponentParameter(2, "ColSpanMd", 12);
                    group.AddComponentParameter(3, "Text", RealEstate.Note);
                    group.AddComponentParameter(4, "TextChanged", EventCallback.Factory.Create<string>(this, value => RealEstate.Note = value));
                    group.CloseComponent();
                });
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The first group holds account selectors that search SearchKinds.Accounts. The second
        /// holds item selectors that search SearchKinds.Item, and its last three search
        /// SearchKinds.Vat.
        /// </summary>
        private void BuildAccountsTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                AddGroup(layout, 0, Resources.Accounts, group =>
                {
                    AddButtonSelect(group, 0, Resources.PropertyOwner, SearchKinds.Accounts, 6, RealEstate.PropertyOwner, value => RealEstate.PropertyOwner = value);
                    AddButtonSelect(group, 1, Resources.PropertyRevenue, SearchKinds.Accounts, 6, RealEstate.PropertyRevenue, value => RealEstate.PropertyRevenue = value);
                    AddButtonSelect(group, 2, Resources.UnearnedRevenue, SearchKinds.Accounts, 6, RealEstate.UnearnedRevenue, value => RealEstate.UnearnedRevenue = value);
                    AddButtonSelect(group, 3, Resources.TenantInsurance, SearchKinds.Accounts, 6, RealEstate.TenantInsurance, value => RealEstate.TenantInsurance = value);
                    AddButtonSelect(group, 4, Resources.ManagementRevenue, SearchKinds.Accounts, 6, RealEstate.ManagementRevenue, value => RealEstate.ManagementRevenue = value);
                    AddButtonSelect(group, 5, Resources.ManagementUnearned, SearchKinds.Accounts, 6, RealEstate.ManagementUnearned, value => RealEstate.ManagementUnearned = value);
                    AddButtonSelect(group, 6, Resources.OtherRevenue, SearchKinds.Accounts, 6, RealEstate.OtherRevenue, value => RealEstate.OtherRevenue = value);
                    AddButtonSelect(group, 7, Resources.PropertyExpenses, SearchKinds.Accounts, 6, RealEstate.PropertyExpenses, value => RealEstate.PropertyExpenses = value);
                });

                AddGroup(layout, 1, Resources.Items, group =>
                {
                    AddButtonSelect(group, 0, Resources.PropertyOwnerItem, SearchKinds.Item, 6, RealEstate.PropertyOwnerItem, value => RealEstate.PropertyOwnerItem = value);
                    AddButtonSelect(group, 1, Resources.PropertyRevenueItem, SearchKinds.Item, 6, RealEstate.PropertyRevenueItem, value => RealEstate.PropertyRevenueItem = value);
                    AddButtonSelect(group, 2, Resources.UnearnedRevenueItem, SearchKinds.Item, 6, RealEstate.UnearnedRevenueItem, value => RealEstate.UnearnedRevenueItem = value);
                    AddButtonSelect(group, 3, Resources.TenantInsuranceItem, SearchKinds.Item, 6, RealEstate.TenantInsuranceItem, value => RealEstate.TenantInsuranceItem = value);
                    AddButtonSelect(group, 4, Resources.ManagementRevenueItem, SearchKinds.Item, 6, RealEstate.ManagementRevenueItem, value => RealEstate.ManagementRevenueItem = value);
                    AddButtonSelect(group, 5, Resources.ManagementUnearnedItem, SearchKinds.Item, 6, RealEstate.ManagementUnearnedItem, value => RealEstate.ManagementUnearnedItem = value);
                    AddButtonSelect(group, 6, Resources.OtherRevenueItem, SearchKinds.Item, 6, RealEstate.OtherRevenueItem, value => RealEstate.OtherRevenueItem = value);
                    AddButtonSelect(group, 7, Resources.PropertyExpensesItem, SearchKinds.Item, 6, RealEstate.PropertyExpensesItem, value => RealEstate.PropertyExpensesItem = value);
                    AddButtonSelect(group, 8, Resources.PropertySaleTaxItem, SearchKinds.Vat, 6, RealEstate.PropertySaleTaxItem, value => RealEstate.PropertySaleTaxItem = value);
                    AddButtonSelect(group, 9, Resources.ManagementSaleTaxItem, SearchKinds.Vat, 6, RealEstate.ManagementSaleTaxItem, value => RealEstate.ManagementSaleTaxItem = value);
                    AddButtonSelect(group, 10, Resources.ExemptItem, SearchKinds.Vat, 6, RealEstate.ExemptItem, value => RealEstate.ExemptItem = value);
                });
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion starts a new sequence space, so the inner 0 to 3 do not collide with the
        /// caller's numbers. Groups span the full 12-column row.
        /// </summary>
        private static void AddGroup(RenderTreeBuilder builder, int sequence, string caption, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxFormLayoutGroup>(0);
            builder.AddComponentParameter(1, "Caption", caption);
            builder.AddComponentParameter(2, "ColSpanMd", 12);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Mandatory is added only when it is true, so in all other cases the component's own
        /// default applies. Skipping sequence 2 is allowed because sequence numbers only need to
        /// increase.
        /// </summary>
        private void AddTextBox<TValue>(RenderTreeBuilder builder, int sequence, string labelText, int colSpan, TValue value, Action<TValue> setValue, bool mandatory = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxTextBox<TValue>>(0);
            builder.AddComponentParameter(1, "LabelText", labelText);
            if (mandatory)
                builder.AddComponentParameter(2, "Mandatory", true);
            builder.AddComponentParameter(3, "ColSpanMd", colSpan);
            builder.AddComponentParameter(4, "Value", value);
            // Creating the callback with this as receiver makes the page re-render after the
            // setter runs, so the other fields that read the record refresh.
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The combo boxes always span 6 columns. They bind EnumItem through nameof, so renaming
        /// either property keeps the bindings in step.
        /// </summary>
        private void AddComboBox<TValue>(RenderTreeBuilder builder, int sequence, string labelText, List<EnumItem> data, TValue value, Action<TValue> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxComboBox<TValue>>(0);
            builder.AddComponentParameter(1, "LabelText", labelText);
            builder.AddComponentParameter(2, "Data", data);
            builder.AddComponentParameter(3, "TextFieldName", nameof(EnumItem.Text));
            builder.AddComponentParameter(4, "ValueFieldName", nameof(EnumItem.Value));
            builder.AddComponentParameter(5, "ColSpanMd", 6);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// TModel must derive from AppBaseEntity and have a parameterless constructor. The selected
        /// entity is written back through setModel when the control raises ModelChanged.
        /// </summary>
        private void AddButtonSelect<TModel>(RenderTreeBuilder builder, int sequence, string labelText, SearchKinds searchKind, int colSpan, TModel model, Action<TModel> setModel) where TModel : Data.AppBaseEntity, new()
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxButtonSelect<TModel>>(0);
            builder.AddComponentParameter(1, "LabelText", labelText);
            builder.AddComponentParameter(2, "SearchKind", searchKind);
            builder.AddComponentParameter(3, "ColSpanMd", colSpan);
            builder.AddComponentParameter(4, "Model", model);
            builder.AddComponentParameter(5, "ModelChanged", EventCallback.Factory.Create(this, setModel));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// This is a display pair for combo boxes. Value is typed object so that one list type can
        /// hold any enum's values.
        /// </summary>
        private class EnumItem
        {
            public object Value { get; set; }
            public string Text { get; set; }
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false to InteractiveServerRenderMode turns off prerendering, so the page
            /// renders only in the interactive server circuit.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
