/*
 * Edits one classification record, chosen by the route's kind and Id, with an optional parent Id
 * taken from the query string. The PageMode setter turns the route value into ClassificationType.
 * OnInitializedAsync loads the record through BeginEdit, and later OnParametersSetAsync passes
 * reload it; a flag makes the first pass skip so the first load runs only once. The toolbar saves,
 * deletes, starts a new record or returns the current one through ClassificationFDM.
 * BuildRenderTree draws a title, a toolbar and a form whose fields write straight into the
 * Classification object that the page holds.
 */
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;

namespace WebCommon.Components.Pages.Commons
{
    /// <summary>
    /// The Id segment picks the record to edit; the list page uses the same path without the Id
    /// segment.
    /// </summary>
    [PageInfo(WebMenuVO.PageRoutes.Classification)]
    [Route("/General/Classification/{PageMode}/{Id}")]
    [ServerRenderMode]
    public class PageClassification : PageBase
    {
        [Parameter]
        public new string PageMode
        {
            get => base.PageMode;
            set
            {
                base.PageMode = value;
                
                // The parse ignores case, so "product" gives Product; when it fails,
                // ClassificationType keeps its earlier value (null on a fresh page) and the page
                // goes to the error page.
                if (Enum.TryParse<ClassificationVO.ClassificationTypes>(value, true, out var mode))
                {
                    ClassificationType = mode;
                }
                else
                {
                    NavigateToErroPage($"Invalid PageMode: {value}");
                }
            }
        }
        
        [SupplyParameterFromQuery]
        public string Parent { get; set; }

        /// <summary>
        /// Held per page instance, so BeginEdit and the toolbar read this page's own route value.
        /// </summary>
        public ClassificationVO.ClassificationTypes? ClassificationType { get; set; }

        /// <summary>
        /// OnInitializedAsync sets this flag and the first OnParametersSetAsync clears it. Blazor
        /// calls OnParametersSetAsync right after OnInitializedAsync on the first render, so
        /// without the flag the record would be fetched twice.
        /// </summary>
        private bool _skipNextParametersLoad;

        /// <summary>
        /// Starts as an empty record so the render tree can read its fields before the first fetch
        /// finishes.
        /// </summary>
        ClassificationVO Classification = new ClassificationVO();
        private ClassificationFDM _fdm = new ClassificationFDM();

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The first load fetches here, and later route changes fetch in OnParametersSetAsync.
                _skipNextParametersLoad = true;
                await BeginEdit(true);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Task.Delay(50);
                ShowException(ex, "Error");
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            if (_skipNextParametersLoad)
            {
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

        /// <summary>
        /// Only a call with fetchObject true loads anything; with false the method leaves
        /// Classification as it is.
        /// </summary>
        private async Task BeginEdit(bool fetchObject = false)
        {
            if (fetchObject)
            {
                // A missing or empty Id means a new record of the route's kind.
                // ClassificationType.Value throws when PageMode did not parse, and the callers'
                // catch blocks show that exception.
                if (GetEntityId() is Guid id && id != Guid.Empty)
                {
                    Classification = await _fdm.GetClassificationBy(id);
                }
                else
                {
                    Classification = await _fdm.GetNew(ClassificationType.Value);

                    // The Parent query value is used only for new records; a value that is not a
                    // Guid, or is Guid.Empty, leaves the parent unset, and otherwise the full
                    // parent record is fetched.
                    if (Guid.TryParse(Parent, out var parent) && parent != Guid.Empty)
                    {
                        Classification.Parent = await _fdm.GetClassificationBy(parent);
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from the FDM calls or the navigation is caught here and shown as an error
        /// message, so a failed button does not break the page.
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Save:
                        // Shows the message that Persist returns, then rewrites the browser URL
                        // with the saved record's Id and kind, so a reload opens this record and
                        // not a new blank one.
                        ShowMessage(await _fdm.Persist(Classification), "Confirmation");
                        await UpdateBrowserUrl(WebMenuVO.PageRoutes.Classification, Classification.Id, pageMode: ClassificationType);
                        StateHasChanged();
                        return;
                    case ToolStrip.ToolStripButtonType.Delete:
                        // A record that was never saved (empty Id) has nothing to delete, so the
                        // button does nothing.
                        if (Classification.Id == Guid.Empty) return;
                        ShowMessage(await _fdm.Delete(Classification), "Confirmation");
                        // After a delete the page goes to the route without an Id, which is the
                        // list page for the same kind.
                        NavigateTo(WebMenuVO.PageRoutes.Classification, PageMode: ClassificationType);
                        return;
                    case ToolStrip.ToolStripButtonType.New:
                        NavigateToNew(WebMenuVO.PageRoutes.Classification, PageMode: ClassificationType);
                        return;
                    case ToolStrip.ToolStripButtonType.List:
                        // The List button does not navigate; it hands the current record back to
                        // the toolbar through e.DataSource.
                        e.DataSource = Classification;
                        return;
                }
            }
            catch (Exception ex) { ShowException(ex, "Error"); }
        }

        private async Task HandleNavigation(ClassificationVO classification)
        {
            // A null record or one with an empty Id is ignored. Unlike Save, the URL update here
            // passes no pageMode.
            if (classification == null || classification.Id == Guid.Empty) return;
            
            Classification = classification;
            await UpdateBrowserUrl(WebMenuVO.PageRoutes.Classification, classification.Id);
            await BeginEdit();
            StateHasChanged();
        }
        
        /// <summary>
        /// The parent picker's search: the classification search (the search kinds have none per
        /// classification kind), for every kind.
        /// </summary>
        private SearchKinds GetParentSearchKind()
        {
            return Classification.ClassificationType switch
            {
                ClassificationVO.ClassificationTypes.Product => SearchKinds.Classification,
                ClassificationVO.ClassificationTypes.Receive => SearchKinds.Classification,
                ClassificationVO.ClassificationTypes.Service => SearchKinds.Classification,
                ClassificationVO.ClassificationTypes.City => SearchKinds.Classification,
                ClassificationVO.ClassificationTypes.Time => SearchKinds.Classification,
                ClassificationVO.ClassificationTypes.Property => SearchKinds.Classification,
                ClassificationVO.ClassificationTypes.Health => SearchKinds.Classification,
                _ => SearchKinds.Classification
            };
        }

        /// <summary>
        /// The discount box shows only for Product and Receive. It follows the loaded record's own
        /// kind, not the kind in the route.
        /// </summary>
        private bool ShowDiscountField => Classification.ClassificationType is ClassificationVO.ClassificationTypes.Product or ClassificationVO.ClassificationTypes.Receive;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Resources.Classification)));
            builder.CloseComponent();

            builder.OpenElement(3, "h3");
            // A record with an empty Id is unsaved, so the heading shows the New label in place of
            // a name.
            builder.AddContent(4, $"{Resources.Classification} - {PageMode} - {(Classification?.Id != Guid.Empty ? Classification.Name : Resources.New)}");
            builder.CloseElement();

            builder.OpenComponent<WebToolStripItem>(5);
            builder.AddComponentParameter(6, "Code", Classification.Code);
            builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // The captured toolbar is stored in ToolStripCard after each render.
            builder.AddComponentReferenceCapture(8, value => ToolStripCard = (WebToolStripItem)value);
            builder.CloseComponent();

            builder.OpenComponent<DxTabs>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTabPage>(11);
                tabs.AddComponentParameter(12, "Text", Resources.Classification);
                tabs.AddAttribute(13, "ChildContent", (RenderFragment)(page =>
                {
                    page.OpenComponent<DxFormLayout>(14);
                    page.AddAttribute(15, "ChildContent", (RenderFragment)(layout =>
                    {
                        layout.OpenComponent<DxFormLayoutGroup>(16);
                        layout.AddComponentParameter(17, "Caption", Resources.Classification);
                        layout.AddComponentParameter(18, "ColSpanMd", 12);
                        // The form fields are built in BuildFields, which continues the sequence
                        // numbers from 20 onward.
                        layout.AddAttribute(19, "ChildContent", (RenderFragment)BuildFields);
                        layout.CloseComponent();
                    }));
                    page.CloseComponent();
                }));
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder fields)
        {
            // Each field gets its value from Classification and writes changes straight back into
            // it through ValueChanged. Nothing is saved until the Save button calls Persist.
            fields.OpenComponent<WebDxTextBox<string>>(20);
            fields.AddComponentParameter(21, "LabelText", Resources.Code);
            fields.AddComponentParameter(22, "ColSpanMd", 6);
            fields.AddComponentParameter(23, "Value", Classification.Code);
            fields.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Classification.Code = value));
            fields.CloseComponent();

            fields.OpenComponent<WebDxComboBox<AccountVO.NodeTypes>>(25);
            fields.AddComponentParameter(26, "LabelText", Resources.Type);
            // The combo lists the NodeTypes enum and uses each entry's Value member as the bound
            // value.
            fields.AddComponentParameter(27, "Data", CommonMethod.GetEnumClassList<AccountVO.NodeTypes>());
            fields.AddComponentParameter(28, "ValueFieldName", "Value");
            fields.AddComponentParameter(29, "ColSpanMd", 6);
            // The node type can be chosen only while the record is new; once it has an Id the
            // combo is read-only.
            fields.AddComponentParameter(30, "ReadOnly", Classification.Id != Guid.Empty);
            fields.AddComponentParameter(31, "Value", Classification.NodeType);
            fields.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<AccountVO.NodeTypes>(this, (AccountVO.NodeTypes value) => Classification.NodeType = value));
            fields.CloseComponent();

            fields.OpenComponent<WebDxTextBox<string>>(33);
            fields.AddComponentParameter(34, "LabelText", Resources.LocalName);
            fields.AddComponentParameter(35, "ColSpanMd", 6);
            fields.AddComponentParameter(36, "Value", Classification.LocalName);
            fields.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Classification.LocalName = value));
            fields.CloseComponent();

            fields.OpenComponent<WebDxTextBox<string>>(38);
            fields.AddComponentParameter(39, "LabelText", Resources.EnglishName);
            fields.AddComponentParameter(40, "ColSpanMd", 6);
            fields.AddComponentParameter(41, "Value", Classification.EnglishName);
            fields.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Classification.EnglishName = value));
            fields.CloseComponent();

            fields.OpenComponent<WebDxButtonSelect<ClassificationVO>>(43);
            fields.AddComponentParameter(44, "LabelText", Resources.Parent);
            // The search kind comes from GetParentSearchKind, and the chosen parent record is
            // stored in Classification.Parent.
            fields.AddComponentParameter(45, "SearchKind", GetParentSearchKind());
            fields.AddComponentParameter(46, "ColSpanMd", 6);
            fields.AddComponentParameter(47, "Model", Classification.Parent);
            fields.AddComponentParameter(48, "ModelChanged", EventCallback.Factory.Create<ClassificationVO>(this, (ClassificationVO value) => Classification.Parent = value));
            fields.CloseComponent();

            if (ShowDiscountField)
            {
                // The sequence numbers are fixed constants, so Blazor's diff matches this optional
                // box correctly each time it appears or disappears.
                fields.OpenComponent<WebDxTextBox<string>>(49);
                fields.AddComponentParameter(50, "LabelText", Resources.Discount);
                fields.AddComponentParameter(51, "ColSpanMd", 6);
                fields.AddComponentParameter(52, "Value", Classification.Discount);
                fields.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Classification.Discount = value));
                fields.CloseComponent();
            }

            fields.OpenComponent<WebDxMemo>(54);
            fields.AddComponentParameter(55, "LabelText", Resources.Note);
            fields.AddComponentParameter(56, "ColSpanMd", 12);
            fields.AddComponentParameter(57, "Text", Classification.Note);
            fields.AddComponentParameter(58, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => Classification.Note = value));
            fields.CloseComponent();
        }

        /// <summary>
        /// Renders in interactive server mode with no prerender pass, so the lifecycle methods
        /// above run only on the live circuit.
        /// </summary>
        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(prerender: false);
        }
    }
}
