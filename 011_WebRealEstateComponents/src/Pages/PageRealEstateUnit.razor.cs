/*
 * Shows one real estate unit as a server-interactive Blazor page and saves or deletes it through a
 * RealEstateUnitFDM instance. OnInitializedAsync loads the unit from the route Id, or gets a fresh
 * one. BuildRenderTree and its helper fragments bind every editor straight to properties of the
 * shared RealEstateUnit object, so Save persists whatever the bound controls have written into it.
 * Editing rights come only from IsManagement. OnAfterRenderAsync needs the toolstrip reference
 * that is captured during the first render, so it can hide buttons only after that render.
 */
using Data.VO.RealEstate;
using DevExpress.Blazor;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Components.Reusable;
using WebCommon.Controls;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using WebControls.Services;
using Data.VO.Commons;
namespace WebRealEstate.Components.Pages;
using static Data.VO.Online.WebMenuVO;
using Data.Localization;
using Data;
using Data.VO.Accounts;
using Data.VO.RealEstate;
[PageInfo(PageRoutes.RealEstateUnite)]
[Route("/RealEstate/RealEstateUnite/{Id}")]
[PageRealEstateUnit.ServerRenderModeAttribute]
public class PageRealEstateUnit : PageBase
{
    #region Properties
    public bool Enabled { get; set; } = false;

    /// <summary>
    /// The negation of IsManagement. Every editor's ReadOnly or Enabled flag, the visibility of the
    /// attachments tab and the row filtering in both grids follow this value.
    /// </summary>
    private bool ReadOnly
    {
        get => !IsManagement;
    }
    /// <summary>
    /// True only when the route Id is null or empty. PageTitleText is its only reader here.
    /// </summary>
    protected bool IsNewUnit => string.IsNullOrEmpty(Id);

    protected string PageTitleText
    {
        get
        {
            // An existing unit also shows the "new" title while its Name is null, for example on
            // the render that happens before the load finishes.
            return this.IsNewUnit ? "New Real Estate Unit" : this.RealEstateUnit?.Name ?? "New Real Estate Unit";
        }
    }
    /// <summary>
    /// One instance per page, used for loading, creating, persisting and deleting the unit.
    /// </summary>
    private RealEstateUnitFDM _fdm = new RealEstateUnitFDM();

    /// <summary>
    /// Starts as an empty object because Blazor can render while OnInitializedAsync is still
    /// awaiting the load. BuildRenderTree reads RealEstateUnit.Photo without a null check, so this
    /// must never be null.
    /// </summary>
    protected RealEstateUnitVO RealEstateUnit { get; set; } = new RealEstateUnitVO();

    public string testText { get; set; } = "Test Text";


    #endregion Properties

    public PageRealEstateUnit()
    {
        this.FormID = "frmRealEstateUnit";
    }

    #region Methods

    /// <summary>
    /// Loads the unit, then asks for a rerender so the loaded values replace the empty placeholder.
    /// A failed load is reported through ShowException after a 50 ms pause, and the page keeps the
    /// placeholder unit.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            await this.beginEdit();

            this.StateHasChanged();
        }
        catch (Exception ex)
        {

            await Task.Delay(50);
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// Runs its body only on the first render. ToolStripCard is assigned by the component reference
    /// capture in BuildRenderTree, so it is not set until that render has finished. The indexer
    /// results are null-checked, so a missing button is skipped. The closing StateHasChanged
    /// rerenders the page so the hidden buttons disappear.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            if (!this.IsManagement)
            {
                // Management Button Visibility
                this.ToolStripCard[ToolStrip.ToolStripButtonType.New]?.Hide();
                this.ToolStripCard[ToolStrip.ToolStripButtonType.Save]?.Hide();
                this.ToolStripCard[ToolStrip.ToolStripButtonType.Delete]?.Hide();
            }
            this.StateHasChanged();
        }
    }

    #endregion Methods

    #region Logic

    /// <summary>
    /// Takes the existing-unit branch only when GetEntityId yields a Guid that is not Guid.Empty. A
    /// null result, a non-Guid result or Guid.Empty all fall to the else branch. There,
    /// non-management users are sent to the RealEstateUnite route, but the method carries on after
    /// that call and still fetches a new unit.
    /// </summary>
    private async Task beginEdit()
    {
        if (this.GetEntityId() is Guid guid && guid != Guid.Empty)
        {
            this.RealEstateUnit = await this._fdm.GetById(guid);
        }
        else
        {
            if (!IsManagement)
            {
                this.NavigateTo(PageRoutes.RealEstateUnite);
            }
            this.RealEstateUnit = await this._fdm.GetNewRealEstateUnit();
        }
    }

    /// <summary>
    /// Handles toolstrip clicks for Delete, Print and Save. Any other button type falls through the
    /// switch and does nothing. If the fdm call throws, the exception is shown and no navigation
    /// happens, because navigation always comes after the call.
    /// </summary>
    private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        try
        {
            switch (e.ButtonType)
            {
                case ToolStrip.ToolStripButtonType.Delete:
                    {
                        // A unit that was never saved has an empty Id, so there is nothing to
                        // delete. The method returns without a message or navigation.
                        if (this.RealEstateUnit.Id == Guid.Empty) return;
                        // The message text comes from the fdm. The page navigates before showing
                        // it, which is the reverse of the Save branch.
                        string result = await this._fdm.Delete(this.RealEstateUnit);
                        this.NavigateTo(PageRoutes.RealEstateUnite);
                        this.ShowMessage(result);
                    }
                    break;

                case ToolStrip.ToolStripButtonType.Print:
                    // Nothing is printed here. The unit is only handed back to the toolstrip
                    // through the event args.
                    e.DataSource = this.RealEstateUnit;
                    break;

                case ToolStrip.ToolStripButtonType.Save:
                    // Persists the object exactly as the bound editors and grid edits left it.
                    // Then it shows the returned message and leaves the page.
                    string returnResult = await this._fdm.Persist(this.RealEstateUnit);
                    this.ShowMessage(returnResult);
                    this.NavigateTo(PageRoutes.RealEstateUnite);
                    break;
            }
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// Opens the LeaseRequest route with a single query pair, Unit, set to the unit's Guid text. If
    /// RealEstateUnit were null, the value would be null instead. Exceptions are shown rather than
    /// thrown.
    /// </summary>
    private void btnRequestUnit_Click(MouseEventArgs args)
    {
        try
        {
            PageRoutes routes = PageRoutes.LeaseRequest;
            Dictionary<string, string> pairs = new()
            {
                { "Unit", this.RealEstateUnit?.Id.ToString() }
            };
            this.NavigateToNewWithQuery(routes, pairs);
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
    }
        /// <summary>
        /// Shared by both grids. Only management users get row edits copied into the data item. For
        /// anyone else the edit is dropped.
        /// </summary>
        private void Grid_EditModelSaving(GridEditModelSavingEventArgs e)
    {
        if (!this.IsManagement) return;
        e.CopyChangesToDataItem();
    }

    private void GridRentPrice_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        if (!this.IsManagement) return;
        // Makes the row object itself the edit model, so cell edits change the RentPriceVO held in
        // RealEstateUnit.RentPrices. The cast throws if a row of another type reaches this grid.
        e.EditModel = (RentPriceVO)e.DataItem;
    }

    private void GridUnitFeatures_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        if (!this.IsManagement) return;
        // Same as the rent price handler, but for UnitFeatureVO rows of
        // RealEstateUnit.UnitFeatures.
        e.EditModel = (UnitFeatureVO)e.DataItem;
    }

    #endregion Logic

    #region Layout

    /// <summary>
    /// Builds the page by hand in a fixed order: browser title, heading, toolstrip, optional photo,
    /// tabs. Each sequence number is a constant tied to its call site, as Blazor diffing needs, so
    /// a new item must get its own unused number rather than renumbering the others.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, this.PageTitleText)));
        builder.CloseComponent();

        builder.OpenElement(2, "h1");
        builder.AddAttribute(3, "b-zjae9wyzeu");
        builder.AddContent(4, Resources.Unit);
        builder.AddContent(5, ": ");
        builder.AddContent(6, this.RealEstateUnit?.Name);
        builder.CloseElement();

        builder.OpenComponent<WebToolStripItem>(7);
        builder.AddComponentParameter(8, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, this.ToolStrip_ButtonClick));
        builder.AddAttribute(9, "ExtraButton", (RenderFragment)this.RenderRequestUnitButton);
        // Reassigned on every render. OnAfterRenderAsync depends on it being set after the first
        // render.
        builder.AddComponentReferenceCapture(10, component => this.ToolStripCard = (WebToolStripItem)component);
        builder.CloseComponent();

        // The photo block appears when a photo exists or the user is management. Its Enabled flag
        // equals IsManagement, so other users only ever see an existing photo, read-only.
        if (this.RealEstateUnit.Photo != null || this.IsManagement)
        {
            builder.OpenComponent<WebPicture>(11);
            builder.AddComponentParameter(12, "LabelText", "Photo");
            builder.AddComponentParameter(13, "ColSpanMd", 12);
            builder.AddComponentParameter(14, "IsForm", false);
            builder.AddComponentParameter(15, "CssClass", "w-100");
            builder.AddComponentParameter(16, "Enabled", !this.ReadOnly);
            builder.AddComponentParameter(17, "Photo", this.RealEstateUnit.Photo);
            // New image bytes go straight into the unit and are stored only when Save persists it.
            builder.AddComponentParameter(18, "PhotoChanged", EventCallback.Factory.Create<byte[]>(this, value => this.RealEstateUnit.Photo = value));
            builder.CloseComponent();
        }

        builder.OpenComponent<DxTabs>(19);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)this.RenderTabPages);
        builder.CloseComponent();
    }

    /// <summary>
    /// Passed to the toolstrip as its ExtraButton fragment. Unlike New, Save and Delete, it is
    /// never hidden for non-management users.
    /// </summary>
    private void RenderRequestUnitButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxButton>(0);
        builder.AddComponentParameter(1, "RenderStyle", ButtonRenderStyle.Info);
        builder.AddComponentParameter(2, "RenderStyleMode", ButtonRenderStyleMode.Outline);
        builder.AddComponentParameter(3, "IconCssClass", "fa-jelly fa-regular fa-plus");
        builder.AddComponentParameter(4, "Text", Resources.RequestUnit);
        builder.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, this.btnRequestUnit_Click));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds four tabs. The attachments tab is hidden for read-only users and disabled while the
    /// unit has an empty Id, which is the case for an unsaved unit.
    /// </summary>
    private void RenderTabPages(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxTabPage>(0);
        builder.AddComponentParameter(1, "Text", Resources.General);
        builder.AddComponentParameter(2, "TabIconCssClass", "tabs-icon-home tabs-icon");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)this.RenderGeneralTab);
        builder.CloseComponent();

        builder.OpenComponent<DxTabPage>(4);
        builder.AddComponentParameter(5, "Text", Resources.Attachments);
        builder.AddComponentParameter(6, "TabIconCssClass", "tabs-icon-products tabs-icon");
        builder.AddComponentParameter(7, "Visible", !this.ReadOnly);
        builder.AddComponentParameter(8, "Enabled", this.RealEstateUnit.Id != Guid.Empty);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)this.RenderAttachmentsTab);
        builder.CloseComponent();

        builder.OpenComponent<DxTabPage>(10);
        builder.AddComponentParameter(11, "Text", Resources.RentPrice);
        builder.AddComponentParameter(12, "TabIconCssClass", "tabs-icon-support tabs-icon");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)this.RenderRentPriceTab);
        builder.CloseComponent();

        builder.OpenComponent<DxTabPage>(14);
        builder.AddComponentParameter(15, "Text", Resources.Features);
        builder.AddComponentParameter(16, "TabIconCssClass", "tabs-icon-support tabs-icon");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)this.RenderFeaturesTab);
        builder.CloseComponent();
    }

    /// <summary>
    /// The groups start at sequences 0, 4 and 8 because AddFormGroup uses sequence through
    /// sequence+3, so four numbers per group fit exactly.
    /// </summary>
    private void RenderGeneralTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxFormLayout>(0);
        builder.AddComponentParameter(1, "CssClass", "w-100");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
        {
            AddFormGroup(layout, 0, Resources.UnitInformation, this.RenderUnitInformation);
            AddFormGroup(layout, 4, Resources.UnitMeterCode, this.RenderUnitMeterCodes);
            AddFormGroup(layout, 8, Resources.GeneralInformation, this.RenderGeneralInformation);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// AddTextBox uses sequence through sequence+5, so its calls step by 10. The Number box is
    /// always read-only and has no change callback, so Number is never edited on this page.
    /// </summary>
    private void RenderUnitInformation(RenderTreeBuilder builder)
    {
        this.AddTextBox(builder, 0, Resources.Code, this.RealEstateUnit.Code, value => this.RealEstateUnit.Code = value);

        builder.OpenComponent<WebDxTextBox<string>>(10);
        builder.AddComponentParameter(11, "LabelText", Resources.Number);
        builder.AddComponentParameter(12, "ColSpanMd", 6);
        builder.AddComponentParameter(13, "Value", Convert.ToString(this.RealEstateUnit.Number));
        builder.AddComponentParameter(14, "ReadOnly", true);
        builder.CloseComponent();

        this.AddTextBox(builder, 20, Resources.LocalName, this.RealEstateUnit.LocalName, value => this.RealEstateUnit.LocalName = value);
        this.AddTextBox(builder, 30, Resources.EnglishName, this.RealEstateUnit.EnglishName, value => this.RealEstateUnit.EnglishName = value);

        // Picks the parent real estate. The choice is written back into RealEstateUnit.RealEstate.
        builder.OpenComponent<WebDxButtonSelect<RealEstateVO>>(40);
        builder.AddComponentParameter(41, "LabelText", Resources.Parent);
        builder.AddComponentParameter(42, "SearchKind", SearchKinds.RealEstateMainSub);
        builder.AddComponentParameter(43, "ColSpanMd", 6);
        builder.AddComponentParameter(44, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(45, "Model", this.RealEstateUnit.RealEstate);
        builder.AddComponentParameter(46, "ModelChanged", EventCallback.Factory.Create<RealEstateVO>(this, value => this.RealEstateUnit.RealEstate = value));
        builder.CloseComponent();

        // Status uses the RealEstateUnitVO.Statuses enum as its value type, and a selection writes
        // straight to RealEstateUnit.Status.
        builder.OpenComponent<WebDxComboBox<RealEstateUnitVO.Statuses>>(50);
        builder.AddComponentParameter(51, "LabelText", Resources.Status);
        builder.AddComponentParameter(52, "ValueFieldName", "Value");
        builder.AddComponentParameter(53, "ColSpanMd", 6);
        builder.AddComponentParameter(54, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(55, "Value", this.RealEstateUnit.Status);
        builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<RealEstateUnitVO.Statuses>(this, value => this.RealEstateUnit.Status = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxMemo>(60);
        builder.AddComponentParameter(61, "LabelText", Resources.Note);
        builder.AddComponentParameter(62, "ColSpanMd", 12);
        builder.AddComponentParameter(63, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(64, "Text", this.RealEstateUnit.Note);
        builder.AddComponentParameter(65, "TextChanged", EventCallback.Factory.Create<string>(this, value => this.RealEstateUnit.Note = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// The two meter codes use sequences 0 and 10, with the same spacing rule as the other
    /// AddTextBox calls.
    /// </summary>
    private void RenderUnitMeterCodes(RenderTreeBuilder builder)
    {
        this.AddTextBox(builder, 0, Resources.ElectricityMeterCode, this.RealEstateUnit.ElectricityMeterCode, value => this.RealEstateUnit.ElectricityMeterCode = value);
        this.AddTextBox(builder, 10, Resources.WaterMeterCode, this.RealEstateUnit.WaterMeterCode, value => this.RealEstateUnit.WaterMeterCode = value);
    }

    /// <summary>
    /// Unit type, classification and cost center are button selects that each write the chosen
    /// object back onto the unit. PeopleAllowed goes through AddTextBox, with TValue inferred from
    /// that property's type.
    /// </summary>
    private void RenderGeneralInformation(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WebDxButtonSelect<RealEstateTemplateVO>>(0);
        builder.AddComponentParameter(1, "LabelText", Resources.UnitType);
        builder.AddComponentParameter(2, "SearchKind", SearchKinds.RealEstateContractTemplate);
        builder.AddComponentParameter(3, "ColSpanMd", 6);
        builder.AddComponentParameter(4, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(5, "Model", this.RealEstateUnit.UnitType);
        builder.AddComponentParameter(6, "ModelChanged", EventCallback.Factory.Create<RealEstateTemplateVO>(this, value => this.RealEstateUnit.UnitType = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxButtonSelect<ClassificationVO>>(10);
        builder.AddComponentParameter(11, "LabelText", Resources.Classification);
        builder.AddComponentParameter(12, "SearchKind", SearchKinds.Classification);
        builder.AddComponentParameter(13, "ColSpanMd", 6);
        builder.AddComponentParameter(14, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(15, "Model", this.RealEstateUnit.Classification);
        builder.AddComponentParameter(16, "ModelChanged", EventCallback.Factory.Create<ClassificationVO>(this, value => this.RealEstateUnit.Classification = value));
        builder.CloseComponent();

        this.AddTextBox(builder, 20, Resources.PeopleAllowed, this.RealEstateUnit.PeopleAllowed, value => this.RealEstateUnit.PeopleAllowed = value);

        builder.OpenComponent<WebDxButtonSelect<CostCenterVO>>(30);
        builder.AddComponentParameter(31, "LabelText", Resources.CostCenter);
        builder.AddComponentParameter(32, "SearchKind", SearchKinds.CostCentersAll);
        builder.AddComponentParameter(33, "ColSpanMd", 6);
        builder.AddComponentParameter(34, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(35, "Model", this.RealEstateUnit.CostCenter);
        builder.AddComponentParameter(36, "ModelChanged", EventCallback.Factory.Create<CostCenterVO>(this, value => this.RealEstateUnit.CostCenter = value));
        builder.CloseComponent();

        // Only toggles the CreateCostCenter flag on the unit. Nothing on this page acts on the
        // flag.
        builder.OpenComponent<WebDxCheckBox>(40);
        builder.AddComponentParameter(41, "LabelText", Resources.CreateCostCenter);
        builder.AddComponentParameter(42, "ColSpanMd", 6);
        builder.AddComponentParameter(43, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(44, "Checked", this.RealEstateUnit.CreateCostCenter);
        builder.AddComponentParameter(45, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => this.RealEstateUnit.CreateCostCenter = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// Gives the attachments control the whole unit as its owner.
    /// </summary>
    private void RenderAttachmentsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WebAttachments>(0);
        builder.AddComponentParameter(1, "OwnerClass", this.RealEstateUnit);
        builder.CloseComponent();
    }

    /// <summary>
    /// Read-only users see a new filtered list that keeps rows where any of Price, MaxPrice or
    /// MinPrice is above zero. For example, Price 0, MinPrice 0, MaxPrice 500 is kept, and an
    /// all-zero row is hidden. Management users get the live list. The rental kind column is never
    /// editable, and the price columns are editable only for management.
    /// </summary>
    private void RenderRentPriceTab(RenderTreeBuilder builder)
    {
        IList<RentPriceVO> rentPrices = this.ReadOnly
            ? this.RealEstateUnit.RentPrices.Where(x => x.Price > 0 || x.MaxPrice > 0 || x.MinPrice > 0).ToList()
            : this.RealEstateUnit.RentPrices;

        builder.OpenComponent<DxGrid>(0);
        builder.AddComponentParameter(1, "Data", rentPrices);
        builder.AddComponentParameter(2, "PageSize", 15);
        builder.AddComponentParameter(3, "EditMode", GridEditMode.EditCell);
        builder.AddComponentParameter(4, "CustomizeEditModel", EventCallback.Factory.Create<GridCustomizeEditModelEventArgs>(this, this.GridRentPrice_CustomizeEditModel));
        builder.AddComponentParameter(5, "EditModelSaving", EventCallback.Factory.Create<GridEditModelSavingEventArgs>(this, this.Grid_EditModelSaving));
        builder.AddComponentParameter(6, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
        builder.AddComponentParameter(7, "TextWrapEnabled", false);
        builder.AddAttribute(8, "Columns", (RenderFragment)(columns =>
        {
            AddColumn(columns, 0, "RentalKindDescription", Resources.RentalKind, "50%", false);
            AddColumn(columns, 10, "Price", Resources.Price, "15%", this.IsManagement);
            AddColumn(columns, 20, "MinPrice", Resources.MinPrice, "15%", this.IsManagement);
            AddColumn(columns, 30, "MaxPrice", Resources.MaxPrice, "10%", this.IsManagement);
        }));
        builder.CloseComponent();
    }

    private void RenderFeaturesTab(RenderTreeBuilder builder)
    {
        // Read-only users see only features with IsSelected set. Management users get the live
        // list, so they can select or clear any feature.
        IList<UnitFeatureVO> unitFeatures = this.ReadOnly
            ? this.RealEstateUnit.UnitFeatures.Where(x => x.IsSelected).ToList()
            : this.RealEstateUnit.UnitFeatures;

        builder.OpenComponent<DxGrid>(0);
        builder.AddComponentParameter(1, "Data", unitFeatures);
        builder.AddComponentParameter(2, "PageSize", 15);
        builder.AddComponentParameter(3, "EditMode", GridEditMode.EditCell);
        builder.AddComponentParameter(4, "CustomizeEditModel", EventCallback.Factory.Create<GridCustomizeEditModelEventArgs>(this, this.GridUnitFeatures_CustomizeEditModel));
        builder.AddComponentParameter(5, "EditModelSaving", EventCallback.Factory.Create<GridEditModelSavingEventArgs>(this, this.Grid_EditModelSaving));
        builder.AddComponentParameter(6, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
        builder.AddComponentParameter(7, "TextWrapEnabled", false);
        builder.AddAttribute(8, "Columns", (RenderFragment)(columns =>
        {
            AddColumn(columns, 0, "UnitFeature.Parent.Name", Resources.Parent, "15%", false);
            AddColumn(columns, 10, "IsSelected", Resources.Select, "15%", this.IsManagement);
            AddColumn(columns, 20, "UnitFeature.Name", Resources.Name, "50%", false);
            AddColumn(columns, 30, "Description", Resources.Description, "15%", this.IsManagement);
            // Quantity is the only column given a display format, taken from WebHelper.
            AddColumn(columns, 40, "Quantity", Resources.Quantity, "10%", this.IsManagement, WebHelper.FractionDigitHideZeroShowNegative);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a labelled, half-width text box and uses sequence through sequence+5, so callers must
    /// leave at least six numbers between calls. Its read-only state always follows the page's
    /// ReadOnly, and setValue receives each changed value.
    /// </summary>
    private void AddTextBox<TValue>(RenderTreeBuilder builder, int sequence, string labelText, TValue value, Action<TValue> setValue)
    {
        builder.OpenComponent<WebDxTextBox<TValue>>(sequence);
        builder.AddComponentParameter(sequence + 1, "LabelText", labelText);
        builder.AddComponentParameter(sequence + 2, "ColSpanMd", 6);
        builder.AddComponentParameter(sequence + 3, "ReadOnly", this.ReadOnly);
        builder.AddComponentParameter(sequence + 4, "Value", value);
        builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a fragment in a full-width captioned group and uses sequence through sequence+3.
    /// </summary>
    private static void AddFormGroup(RenderTreeBuilder builder, int sequence, string caption, RenderFragment content)
    {
        builder.OpenComponent<DxFormLayoutGroup>(sequence);
        builder.AddComponentParameter(sequence + 1, "Caption", caption);
        builder.AddComponentParameter(sequence + 2, "ColSpanMd", 12);
        builder.AddAttribute(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a grid column and uses sequence through sequence+4, plus sequence+5 only when
    /// displayFormat is not null. Callers step by 10, which leaves room for both cases.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string width, bool editorVisible, string displayFormat = null)
    {
        builder.OpenComponent<DxGridDataColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "FieldName", fieldName);
        builder.AddComponentParameter(sequence + 2, "Caption", caption);
        builder.AddComponentParameter(sequence + 3, "Width", width);
        builder.AddComponentParameter(sequence + 4, "DataRowEditorVisible", editorVisible);
        if (displayFormat != null)
        {
            builder.AddComponentParameter(sequence + 5, "DisplayFormat", displayFormat);
        }
        builder.CloseComponent();
    }

    /// <summary>
    /// Applied to the page class. Passing false to InteractiveServerRenderMode turns off
    /// prerendering, so the lifecycle methods run only in the interactive circuit.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }

    #endregion Layout
}
