/*
 * Renders a rental listings page that searches real estate units and shows them grouped by
 * building in a DevExpress accordion, with one card per unit. On initialization, beginEdit loads
 * the currency short name and presets the shared search object according to the online user's
 * kind. dgSearch then queries units, groups them into realEstateList and loads the listed-date
 * texts. The filter controls and the toolbar text box write into search; a toolbar action or a
 * text change reruns dgSearch, and the render methods read the same fields back. The Show All
 * button and text search switch the accordion between single and multiple expansion by changing
 * currentExpandMode, re-rendering, and then calling ExpandAll or CollapseAll on the captured
 * accordion reference.
 */
using DevExpress.Blazor;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Services.Page;
using static Data.VO.Online.WebMenuVO;
using WebControls.Controls.ToolStrip;
using Data.VO.RealEstate;
using WebCommon.Extinctions;
using WebControls.Extinctions;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Data.Localization;
using Data.CommonMethods;
using Data.VO.Online;
using Data.VO.Accounts;
using Data.VO.Commons;
using WebCommon.Controls;
using WebControls.Controls;

namespace WebRealEstate.Components.Pages
{
    /// <summary>
    /// The custom render-mode attribute declared at the bottom of this class is applied here, so
    /// the page runs as interactive server without prerendering.
    /// </summary>
    [PageInfo(PageRoutes.RealEstateUnite)]
    [Microsoft.AspNetCore.Components.Route("/RealEstate/RealEstateUnite")]
    [PageRealEstateUniteList.InteractiveServerWithoutPrerender]
    public class PageRealEstateUniteList : PageBase
    {
        /// <summary>
        /// Scoped-CSS attribute name added to every element and markup string built below, so that
        /// the component's isolated styles match them; the same text is repeated inside the literal
        /// markup strings and must stay in step with this constant.
        /// </summary>
        private const string CssScope = "b-3mowl4w8mu";
        /// <summary>
        /// Shared by the cell-phone and land-phone branches of RenderUnitCard, which show the same
        /// icon.
        /// </summary>
        private const string PhoneIconMarkup = "<i class=\"fas fa-phone me-2\" style=\"color: #3b82f6;\" b-3mowl4w8mu></i> ";

        /// <summary>
        /// Units returned by the last dgSearch, kept in query order; the toolbar Search button also
        /// receives this list as its data source.
        /// </summary>
        private IList<RealEstateUnitVO> _list;
        private RealEstateUnitFDM _fdm = new RealEstateUnitFDM();
        /// <summary>
        /// Single filter object shared by beginEdit, the filter controls, the text search and
        /// dgSearch; each control writes straight into it, and nothing is queried until dgSearch
        /// runs again.
        /// </summary>
        private RealEstateUnitFDM.Search search = new RealEstateUnitFDM.Search();
        /// <summary>
        /// Accordion data: one RealEstateVO per building that has at least one unit in _list, each
        /// with its RealEstateUnitList replaced by that building's units.
        /// </summary>
        private IList<RealEstateVO> realEstateList = new List<RealEstateVO>();
        /// <summary>
        /// Listed-date text per unit id, replaced as a whole on each search; units missing from it
        /// get a fixed fallback text on their card.
        /// </summary>
        private Dictionary<Guid, string> unitListedDates = new Dictionary<Guid, string>();
        /// <summary>
        /// Binds the Building filter to search.RealEstateIds. The setter copies the value into a
        /// new List and turns null into an empty list, so dgSearch can read Count without a null
        /// check. For a landlord, only the ids of the landlord's own buildings are kept.
        /// </summary>
        private IList<Guid> RealEstateIdList
        {
            get => search.RealEstateIds;
            set
            {
                search.RealEstateIds = value?.Where(id => landlordRealEstateIds == null || landlordRealEstateIds.Contains(id)).ToList() ?? new List<Guid>();
            }
        }
        /// <summary>
        /// Stays null unless beginEdit ran for a landlord; while null, the RealEstateIdList setter
        /// keeps every selected id.
        /// </summary>
        private HashSet<Guid> landlordRealEstateIds;
        private string CurrencyShortName = String.Empty;
        private DxAccordion accordion;
        private DxButton btnShowAll;
        /// <summary>
        /// Value passed to the accordion's ExpandMode parameter; it only takes effect on the
        /// accordion after a re-render.
        /// </summary>
        private AccordionExpandMode currentExpandMode = AccordionExpandMode.SingleOrNone;
        /// <summary>
        /// True while ShowAll runs; it disables the Show All button and makes its wait indicator
        /// visible.
        /// </summary>
        private bool IsExpandModeToggleInProgress;

        public PageRealEstateUniteList()
        {
            FormID = "frmRealEstateUnitList";
        }

        /// <summary>
        /// Order matters: beginEdit must fill search (for a landlord, RealEstateIds) before
        /// dgSearch, because dgSearch throws for a landlord with an empty id list.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            try
            {
                await beginEdit();
                await dgSearch();
                if (!IsPrivateUser)
                {
                    // Runs the Show All click callback through the button reference captured in
                    // RenderShowAllButton, so users other than private users start with every
                    // building expanded.
                    await btnShowAll.Click.InvokeAsync();
                }
            }
            catch (Exception exc)
            {
                // Any failure in the three steps, including the landlord "no Real Estate"
                // exception from dgSearch, ends here; the message is shown after a 50 ms pause.
                await Task.Delay(50);
                ShowException(exc, "Error");
            }
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // Only on the first render, once the toolbar reference has been captured: Edit, Delete
            // and Copy are hidden for everyone, and Add is hidden unless the user is management.
            if (firstRender)
            {
                ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.Hide();
                ToolStripFilters[ToolStrip.ToolStripButtonType.Delete]?.Hide();
                ToolStripFilters[ToolStrip.ToolStripButtonType.Copy]?.Hide();

                if (!IsManagement)
                    ToolStripFilters[ToolStrip.ToolStripButtonType.Add]?.Hide();

                // Re-renders the page after the toolbar buttons have been hidden.
                StateHasChanged();
            }
        }

        private async Task dgSearch()
        {
            // A landlord whose building filter is empty would otherwise query without a building
            // restriction, so the search stops with an exception that each caller catches and
            // shows.
            if (OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Landlord && search.RealEstateIds.Count == 0)
            {
                throw new Exception("You don't have Real Estate to display");
            }

            // The query, grouping and date lookup run inside Task.Run, and the whole task is
            // passed to ShowProcessing together with the "Processing" and "Please wait..." texts.
            await Task.Run(async () =>
            {
                _list = await _fdm.GetRealEstateUnitListBy(search);

                // Group units by RealEstate manually since we need this for the Accordion
                realEstateList = _list
                    .GroupBy(u => u.RealEstate.Id)
                    .Select(g =>
                    {
                        // GroupBy keeps groups in the order their first unit appears. For example,
                        // units A1 and A2 in building X and B1 in building Y give [X{A1,A2},
                        // Y{B1}]. The building object is taken from the group's first unit and has
                        // its unit list overwritten.
                        var realEstate = g.First().RealEstate;
                        realEstate.RealEstateUnitList = g.ToList();
                        return realEstate;
                    })
                    .ToList();

                // Uses the ids of every unit returned, including units in all buildings, so each
                // card can look up its own listed date.
                await getUnitListedDate(_list.Select(x => x.Id).ToList());

            }).ShowProcessing(this, "Processing", "Please wait...");
        }

        /// <summary>
        /// Loads the currency name used by GetPriceParts, then presets search by user kind:
        /// management and unknown kinds see only Available units, clients get IsReport, and
        /// landlords are limited to their own buildings.
        /// </summary>
        public async Task beginEdit()
        {
            CurrencyShortName = await _fdm.GetCurrencyShortName();

            switch (OnlineUserSessionManager.CurrentOnlineUser.UserKind)
            {
                case OnlineUserVO.OnlineUserKind.Management:
                    search.Status = RealEstateUnitVO.Statuses.Available;
                    break;

                case OnlineUserVO.OnlineUserKind.Landlord:
                    // The landlord's building ids become both the initial filter and the permitted
                    // set that the RealEstateIdList setter uses later, so the Building filter
                    // cannot add a building the landlord does not own.
                    var landlordRealEstates = await _fdm.GetLandlordRealEstateList(OnlineUserSessionManager.CurrentOnlineUser.Landlord);
                    search.RealEstateIds = landlordRealEstates.Select(x => x.RealEstate.Id).ToList();
                    landlordRealEstateIds = new HashSet<Guid>(search.RealEstateIds);
                    break;

                case OnlineUserVO.OnlineUserKind.Client:
                    search.IsReport = true;
                    break;

                default:
                    search.Status = RealEstateUnitVO.Statuses.Available;
                    break;
            }
        }

        /// <summary>
        /// Only the monthly rent is used. If RentPrices is null, has no monthly entry, or the
        /// monthly price is 0, all three parts are empty, so the card shows no price. A monthly
        /// price of 1500 gives (CurrencyShortName, 1500 as text from ConvertToString, "/Monthly").
        /// </summary>
        public (string Currency, string Price, string Period) GetPriceParts(RealEstateUnitVO unit)
        {
            var price = unit.RentPrices?
                .FirstOrDefault(x => x.RentalKind == RentPriceVO.RentalKinds.Monthly)
                ?.Price ?? 0;

            if (price == 0)
                return (string.Empty, string.Empty, string.Empty);

            return (CurrencyShortName, price.ConvertToString(), "/Monthly");
        }

        /// <summary>
        /// Maps a unit status to the CSS class of its badge; any status not listed falls back to
        /// the Available style.
        /// </summary>
        private string GetStatusClass(RealEstateUnitVO.Statuses status)
        {
            return status switch
            {
                RealEstateUnitVO.Statuses.Available => "status-available",
                RealEstateUnitVO.Statuses.Booked => "status-booked",
                RealEstateUnitVO.Statuses.Occupied => "status-occupied",
                RealEstateUnitVO.Statuses.UnderMaintenance => "status-maintenance",
                RealEstateUnitVO.Statuses.OutOfService => "status-outofservice",
                _ => "status-available"
            };
        }

        /// <summary>
        /// Replaces the whole dictionary with the result for the given ids, so entries from an
        /// earlier search do not carry over.
        /// </summary>
        private async Task getUnitListedDate(IList<Guid> unitIdList)
        {
            unitListedDates = await _fdm.GetUnitListedDatesList(unitIdList);
        }

        /// <summary>
        /// Called both by clicking a unit card and by its View Details button; it navigates to the
        /// unit route with the unit id.
        /// </summary>
        private void ViewUnitDetails(Guid unitId)
        {
            NavigateTo(PageRoutes.RealEstateUnite, unitId);

            Console.WriteLine($"Viewing details for unit {unitId}");
        }

        /// <summary>
        /// A null or empty photo gets a fixed remote placeholder image; otherwise the bytes are
        /// turned into an inline image source with the image/jpeg type.
        /// </summary>
        private string getUnitImage(byte[] photo)
        {
            if (photo == null || photo.Length == 0)
            {
                return "https://images.unsplash.com/photo-1580587771525-78b9dba3b914?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60";
            }

            return photo.ToBase64ImageSource("image/jpeg", "");
        }

        /// <summary>
        /// The switch reads the accordion's current ExpandMode, not currentExpandMode. Because the
        /// button's callback is created with this page as receiver, the page re-renders when the
        /// method ends, which shows the cleared progress flag and the new label.
        /// </summary>
        private async Task ShowAll()
        {
            IsExpandModeToggleInProgress = true;

            switch (accordion.ExpandMode)
            {
                // If several items can be expanded, switch back to a single one
                case AccordionExpandMode.Multiple:
                    // The mode change is rendered first, and then there is a 50 ms wait, so the
                    // accordion has received the new ExpandMode parameter before CollapseAll runs.
                    currentExpandMode = AccordionExpandMode.SingleOrNone;
                    StateHasChanged();
                    await Task.Delay(50);
                    accordion.CollapseAll();
                    break;
                // If only one is expanded, switch to expanding all
                case AccordionExpandMode.SingleOrNone:
                    // Multiple mode must reach the accordion before ExpandAll; otherwise the
                    // accordion would still be limited to a single open item.
                    currentExpandMode = AccordionExpandMode.Multiple;
                    StateHasChanged();
                    await Task.Delay(50);
                    accordion.ExpandAll();
                    break;
            }
            IsExpandModeToggleInProgress = false;
        }

        /// <summary>
        /// Stores the toolbar text in search.Flexi, reruns the search, and then opens every
        /// building in the result. The mode is switched to Multiple first when needed, using the
        /// same render-then-wait step as ShowAll. Errors from the search, such as the landlord
        /// check, are shown rather than thrown.
        /// </summary>
        public async Task tbSearch_TextChange(string flexi)
        {
            try
            {
                search.Flexi = flexi;

                await dgSearch();

                if (accordion.ExpandMode == AccordionExpandMode.SingleOrNone)
                {
                    currentExpandMode = AccordionExpandMode.Multiple;
                    StateHasChanged();
                    await Task.Delay(50);
                }

                accordion.ExpandAll();

                StateHasChanged();
            }
            catch (Exception exc)
            {
                ShowException(exc, "Error");
            }
        }

        /// <summary>
        /// Add opens the unit page for a new record, ActionSelectedFromList reruns the search with
        /// the current filters, and Search hands the loaded unit list back to the toolbar. Other
        /// button types are ignored.
        /// </summary>
        private async Task ToolStripButton_Click(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Add:
                        NavigateToNew(PageRoutes.RealEstateUnite);
                        break;

                    case ToolStrip.ToolStripButtonType.ActionSelectedFromList:
                        await dgSearch();
                        break;

                    case ToolStrip.ToolStripButtonType.Search:
                        e.DataSource = _list;
                        break;
                }
            }
            catch (Exception exc)
            {
                ShowException(exc, "Error");
            }
        }

        /// <summary>
        /// The render tree is written by hand. Each sequence number is a literal tied to its source
        /// position, and the Blazor diff uses these numbers to match frames between renders. Keep
        /// them literal and unique within each method when adding frames; the helper methods carry
        /// on the numbering used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Resources.PrimeRealEstateRentalListings)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            // The toolbar hosts the free-text search, the Show All button and the filter form. Its
            // reference is captured into ToolStripFilters, which OnAfterRenderAsync uses to hide
            // buttons.
            builder.OpenComponent<WebToolStripFilters>(4);
            builder.AddComponentParameter(5, "Mode", WebToolStripFilters.SearchCardMode.Collapsible);
            builder.AddComponentParameter(6, "ToolStripMode", WebToolStripFilters.ToolStripModes.Standard);
            builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStripButton_Click));
            builder.AddComponentParameter(8, "SearchText", search.Flexi);
            builder.AddComponentParameter(9, "SearchTextChanged", EventCallback.Factory.Create<string>(this, tbSearch_TextChange));
            builder.AddAttribute(10, "ExtraButton", (RenderFragment)RenderShowAllButton);
            builder.AddAttribute(27, "ExtraComponents", (RenderFragment)RenderFilters);
            builder.AddComponentReferenceCapture(103, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();
            builder.AddMarkupContent(104, "\r\n\r\n");

            // The accordion lists realEstateList. Both templates cast DataItem to RealEstateVO, so
            // the list must only hold building objects. The captured reference is what ShowAll,
            // tbSearch_TextChange and the Show All label read.
            builder.OpenComponent<DxAccordion>(105);
            builder.AddComponentParameter(106, "AnimationType", LayoutAnimationType.Slide);
            builder.AddComponentParameter(107, "Data", realEstateList);
            builder.AddComponentParameter(108, "ExpandCollapseAction", AccordionExpandCollapseAction.HeaderClick);
            builder.AddComponentParameter(109, "ExpandMode", currentExpandMode);
            builder.AddComponentParameter(110, "SelectionMode", NavigationSelectionMode.Single);
            builder.AddComponentParameter(111, "RootItemExpandButtonDisplayMode", AccordionExpandButtonDisplayMode.Start);
            builder.AddComponentParameter(112, "SubItemExpandButtonDisplayMode", AccordionExpandButtonDisplayMode.End);
            builder.AddAttribute(113, "ItemHeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header => RenderItemHeader(header, (RealEstateVO)context.DataItem)));
            builder.AddAttribute(134, "ItemContentTemplate", (RenderFragment<IAccordionItemInfo>)(context => content => RenderItemContent(content, (RealEstateVO)context.DataItem)));
            builder.AddComponentReferenceCapture(275, value => accordion = (DxAccordion)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Disabled while a toggle is in progress, so a second click cannot start another toggle
        /// before the first finishes. The captured btnShowAll is what OnInitializedAsync invokes.
        /// </summary>
        private void RenderShowAllButton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxButton>(11);
            builder.AddComponentParameter(12, "RenderStyle", ButtonRenderStyle.Secondary);
            builder.AddComponentParameter(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAll));
            builder.AddComponentParameter(14, "Enabled", !IsExpandModeToggleInProgress);
            builder.AddAttribute(15, "ChildContent", (RenderFragment<RenderFragment>)(context => RenderShowAllContent));
            builder.AddComponentReferenceCapture(26, value => btnShowAll = (DxButton)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Before the accordion reference exists, accordion is null, so the label falls back to
        /// Expand All; it reads Collapse All only while the accordion is in Multiple mode.
        /// </summary>
        private void RenderShowAllContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "d-flex");
            builder.AddAttribute(18, CssScope);
            builder.OpenComponent<DxWaitIndicator>(19);
            builder.AddComponentParameter(20, "Visible", IsExpandModeToggleInProgress);
            builder.CloseComponent();
            builder.AddMarkupContent(21, " ");
            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "class", "mx-2");
            builder.AddAttribute(24, CssScope);
            builder.AddContent(25, accordion?.ExpandMode == AccordionExpandMode.Multiple ? Resources.CollapseAll : Resources.ExpandAll);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the filter controls in a full-width form layout inside the collapsible toolbar
        /// card.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(28);
            builder.AddComponentParameter(29, "CssClass", "w-100");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)RenderFilterItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each filter control binds its value to a property of search. Changing a value does not
        /// run a query; the search runs on a toolbar action or text change.
        /// </summary>
        private void RenderFilterItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxComboBox<RealEstateUnitVO.Statuses?>>(31);
            builder.AddComponentParameter(32, "LabelText", Resources.Status);
            builder.AddComponentParameter(33, "ColSpanMd", 4);
            builder.AddComponentParameter(34, "TextFieldName", "Name");
            builder.AddComponentParameter(35, "ValueFieldName", "Value");
            builder.AddComponentParameter(36, "Data", CommonMethod.GetEnumClassList<RealEstateUnitVO.Statuses>());
            builder.AddComponentParameter(37, "Value", search.Status);
            // A null status from the combo box clears the status filter that beginEdit may have
            // set to Available.
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<RealEstateUnitVO.Statuses?>(this, value => search.Status = value));
            builder.CloseComponent();
            builder.AddMarkupContent(39, "\r\n\r\n");

            builder.OpenComponent<WebDxComboBox<RealEstateVO.Kinds?>>(40);
            builder.AddComponentParameter(41, "LabelText", Resources.Kind);
            builder.AddComponentParameter(42, "ColSpanMd", 4);
            builder.AddComponentParameter(43, "TextFieldName", "Name");
            builder.AddComponentParameter(44, "ValueFieldName", "Value");
            builder.AddComponentParameter(45, "Data", CommonMethod.GetEnumClassList<RealEstateVO.Kinds>());
            builder.AddComponentParameter(46, "Value", search.RealEstateKind);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<RealEstateVO.Kinds?>(this, value => search.RealEstateKind = value));
            builder.CloseComponent();
            builder.AddMarkupContent(48, "\r\n\r\n");

            builder.OpenComponent<WebDxTextBox<int>>(49);
            builder.AddComponentParameter(50, "LabelText", Resources.FromCode);
            builder.AddComponentParameter(51, "ColSpanMd", 4);
            builder.AddComponentParameter(52, "Value", search.FromCode);
            builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<int>(this, value => search.FromCode = value));
            builder.CloseComponent();
            builder.AddMarkupContent(54, "\r\n\r\n");

            builder.OpenComponent<WebDxTextBox<int>>(55);
            builder.AddComponentParameter(56, "LabelText", Resources.ToCode);
            builder.AddComponentParameter(57, "ColSpanMd", 4);
            builder.AddComponentParameter(58, "Value", search.ToCode);
            builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<int>(this, value => search.ToCode = value));
            builder.CloseComponent();
            builder.AddMarkupContent(60, "\r\n\r\n");

            builder.OpenComponent<WebDxButtonSelect<CostCenterVO>>(61);
            builder.AddComponentParameter(62, "LabelText", Resources.CostCenter);
            builder.AddComponentParameter(63, "SearchKind", SearchKinds.CostCentersAll);
            builder.AddComponentParameter(64, "ColSpanMd", 4);
            builder.AddComponentParameter(65, "Model", search.CostCenter);
            builder.AddComponentParameter(66, "ModelChanged", EventCallback.Factory.Create<CostCenterVO>(this, value => search.CostCenter = value));
            builder.CloseComponent();
            builder.AddMarkupContent(67, "\r\n\r\n");

            builder.OpenComponent<WebDxButtonSelect<RealEstateVO>>(68);
            builder.AddComponentParameter(69, "LabelText", Resources.Building);
            builder.AddComponentParameter(70, "IsMultiSelect", true);
            builder.AddComponentParameter(72, "SearchKind", SearchKinds.RealEstateMainSub);
            builder.AddComponentParameter(73, "ColSpanMd", 4);
            builder.AddComponentParameter(74, "IdList", RealEstateIdList);
            // The Building selection goes through the RealEstateIdList setter, which replaces a
            // null list with an empty one and, for a landlord, drops ids outside the landlord's
            // buildings.
            builder.AddComponentParameter(75, "IdListChanged", EventCallback.Factory.Create<IList<Guid>>(this, value => RealEstateIdList = value));
            builder.CloseComponent();
            builder.AddMarkupContent(76, "\r\n\r\n");

            builder.OpenComponent<WebDxButtonSelect<RealEstateTemplateVO>>(77);
            builder.AddComponentParameter(78, "LabelText", Resources.UnitType);
            builder.AddComponentParameter(79, "SearchKind", SearchKinds.RealEstateContractTemplate);
            builder.AddComponentParameter(80, "ColSpanMd", 4);
            builder.AddComponentParameter(81, "Id", search.RealEstateUnitTypeId);
            // Unit type is bound by id and stored directly in search.RealEstateUnitTypeId.
            builder.AddComponentParameter(82, "IdChanged", EventCallback.Factory.Create<Guid>(this, value => search.RealEstateUnitTypeId = value));
            builder.CloseComponent();
            builder.AddMarkupContent(83, "\r\n\r\n");

            builder.OpenComponent<WebDxButtonSelect<BranchVO>>(84);
            builder.AddComponentParameter(85, "LabelText", Resources.Branch);
            builder.AddComponentParameter(86, "SearchKind", SearchKinds.branch);
            builder.AddComponentParameter(87, "ColSpanMd", 4);
            builder.AddComponentParameter(88, "Model", search.Branch);
            builder.AddComponentParameter(89, "ModelChanged", EventCallback.Factory.Create<BranchVO>(this, value => search.Branch = value));
            builder.CloseComponent();
            builder.AddMarkupContent(90, "\r\n\r\n");

            builder.OpenComponent<WebDxButtonSelect<ClassificationVO>>(91);
            builder.AddComponentParameter(92, "LabelText", Resources.Classification);
            builder.AddComponentParameter(93, "SearchKind", SearchKinds.Classification);
            builder.AddComponentParameter(94, "ColSpanMd", 4);
            builder.AddComponentParameter(95, "Model", search.Classification);
            builder.AddComponentParameter(96, "ModelChanged", EventCallback.Factory.Create<ClassificationVO>(this, value => search.Classification = value));
            builder.CloseComponent();
            builder.AddMarkupContent(97, "\r\n\r\n");

            builder.OpenComponent<WebDxTextBox<string>>(98);
            builder.AddComponentParameter(99, "LabelText", Resources.Note);
            builder.AddComponentParameter(100, "ColSpanMd", 4);
            builder.AddComponentParameter(101, "Value", search.Note);
            builder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => search.Note = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// A building with units gets a badge showing its unit count; a building without units gets
        /// the extra sub-header class instead, and no badge. Below that come the name and a "sector
        /// - street" subtitle.
        /// </summary>
        private void RenderItemHeader(RenderTreeBuilder builder, RealEstateVO realEstate)
        {
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "fp-header " + (realEstate.RealEstateUnitList.Count > 0 ? null : "fp-sub-header"));
            builder.AddAttribute(116, CssScope);
            if (realEstate.RealEstateUnitList.Count > 0)
            {
                builder.OpenElement(117, "span");
                builder.AddAttribute(118, "class", "fp-badge fp-badge-primary");
                builder.AddAttribute(119, CssScope);
                builder.AddContent(120, realEstate.RealEstateUnitList?.Count);
                builder.CloseElement();
            }
            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "fp-info");
            builder.AddAttribute(123, CssScope);
            builder.OpenElement(124, "span");
            builder.AddAttribute(125, CssScope);
            builder.AddContent(126, realEstate.Name);
            builder.CloseElement();
            builder.AddMarkupContent(127, " ");
            builder.OpenElement(128, "span");
            builder.AddAttribute(129, "class", "fp-sub-title");
            builder.AddAttribute(130, CssScope);
            builder.AddContent(131, realEstate.PropertySector);
            builder.AddContent(132, " - ");
            builder.AddContent(133, realEstate.StreetName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the building heading with its sector and street, then a grid with one card per
        /// unit in the building's RealEstateUnitList, as set by dgSearch.
        /// </summary>
        private void RenderItemContent(RenderTreeBuilder builder, RealEstateVO realEstate)
        {
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "py-3 px-3");
            builder.AddAttribute(137, "tabindex", "0");
            builder.AddAttribute(138, CssScope);
            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "mb-5");
            builder.AddAttribute(141, CssScope);

            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "building-header");
            builder.AddAttribute(144, CssScope);
            builder.AddMarkupContent(145, "<i class=\"dx-icon-home building-icon\" b-3mowl4w8mu></i> ");
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, CssScope);
            builder.OpenElement(148, "h2");
            builder.AddAttribute(149, "class", "h3 fw-bold text-dark mb-1");
            builder.AddAttribute(150, CssScope);
            builder.AddContent(151, realEstate.Name);
            builder.CloseElement();
            builder.AddMarkupContent(152, " ");
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "d-flex align-items-center text-muted");
            builder.AddAttribute(155, CssScope);
            builder.AddMarkupContent(156, "<i class=\"dx-icon-map me-1\" b-3mowl4w8mu></i> ");
            builder.OpenElement(157, "span");
            builder.AddAttribute(158, CssScope);
            builder.AddContent(159, realEstate.PropertySector);
            builder.AddContent(160, ", ");
            builder.AddContent(161, realEstate.StreetName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(162, " ");

            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "unit-grid");
            builder.AddAttribute(165, CssScope);
            foreach (var unit in realEstate.RealEstateUnitList)
            {
                RenderUnitCard(builder, unit);
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The whole card and its View Details button both call ViewUnitDetails with this unit's
        /// id. Price parts come from GetPriceParts, so a unit without a monthly price shows empty
        /// price spans.
        /// </summary>
        private void RenderUnitCard(RenderTreeBuilder builder, RealEstateUnitVO unit)
        {
            builder.OpenElement(166, "div");
            builder.AddAttribute(167, "class", "unit-card property-card");
            builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewUnitDetails(unit.Id)));
            builder.AddAttribute(169, CssScope);

            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "style", "position: relative;");
            builder.AddAttribute(172, CssScope);
            builder.OpenElement(173, "img");
            // Shows the unit photo, or the placeholder image chosen in getUnitImage when there is
            // no photo.
            builder.AddAttribute(174, "src", getUnitImage(unit.Photo));
            builder.AddAttribute(175, "alt", unit.Name);
            builder.AddAttribute(176, "class", "unit-image");
            builder.AddAttribute(177, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(178, " ");
            builder.OpenElement(179, "div");
            // The badge class combines a fixed base class with the status class from
            // GetStatusClass, while the badge text is the unit's StatusDescription.
            builder.AddAttribute(180, "class", "unit-status-badge " + GetStatusClass(unit.Status));
            builder.AddAttribute(181, CssScope);
            builder.AddContent(182, unit.StatusDescription);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(183, " ");

            builder.OpenElement(184, "div");
            builder.AddAttribute(185, "class", "unit-content");
            builder.AddAttribute(186, CssScope);

            builder.OpenElement(187, "div");
            builder.AddAttribute(188, "class", "unit-header");
            builder.AddAttribute(189, CssScope);
            builder.OpenElement(190, "h3");
            builder.AddAttribute(191, "class", "unit-title");
            builder.AddAttribute(192, CssScope);
            builder.AddContent(193, unit.Name);
            builder.CloseElement();
            builder.AddMarkupContent(194, " ");
            builder.OpenElement(195, "div");
            builder.AddAttribute(196, "class", "unit-price");
            builder.AddAttribute(197, CssScope);
            var price = GetPriceParts(unit);
            builder.OpenElement(198, "span");
            builder.AddAttribute(199, "class", "price-currency");
            builder.AddAttribute(200, CssScope);
            builder.AddContent(201, price.Currency);
            builder.CloseElement();
            builder.AddMarkupContent(202, " ");
            builder.OpenElement(203, "span");
            builder.AddAttribute(204, "class", "price-amount");
            builder.AddAttribute(205, CssScope);
            builder.AddContent(206, price.Price);
            builder.CloseElement();
            builder.AddMarkupContent(207, " ");
            builder.OpenElement(208, "span");
            builder.AddAttribute(209, "class", "price-period");
            builder.AddAttribute(210, CssScope);
            builder.AddContent(211, price.Period);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Tenant details appear only when the unit has a lease with a tenant and the unit is
            // not Available.
            if (unit.Lease?.Tenant != null && unit.Status != RealEstateUnitVO.Statuses.Available)
            {
                var tenant = unit.Lease.Tenant;
                builder.OpenElement(212, "div");
                builder.AddAttribute(213, "class", "tenant-info");
                builder.AddAttribute(214, CssScope);
                builder.OpenElement(215, "div");
                builder.AddAttribute(216, "class", "tenant-name");
                builder.AddAttribute(217, CssScope);
                builder.AddMarkupContent(218, "<i class=\"fa-solid fa-user me-2\" style=\"color: #22c55e;\" b-3mowl4w8mu></i> ");
                builder.OpenElement(219, "span");
                builder.AddAttribute(220, CssScope);
                builder.AddContent(221, tenant.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(222, " ");
                builder.OpenElement(223, "div");
                builder.AddAttribute(224, "class", "d-flex align-items-center flex-wrap gap-3");
                builder.AddAttribute(225, CssScope);
                // Only one phone number is shown: the cell phone when it is not blank, otherwise
                // the land phone. The email line is checked on its own.
                if (!string.IsNullOrWhiteSpace(tenant.CellPhone))
                {
                    builder.OpenElement(226, "div");
                    builder.AddAttribute(227, "class", "tenant-detail");
                    builder.AddAttribute(228, CssScope);
                    builder.AddMarkupContent(229, PhoneIconMarkup);
                    builder.OpenElement(230, "span");
                    builder.AddAttribute(231, CssScope);
                    builder.AddContent(232, tenant.CellPhone);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (!string.IsNullOrWhiteSpace(tenant.LandPhone))
                {
                    builder.OpenElement(233, "div");
                    builder.AddAttribute(234, "class", "tenant-detail");
                    builder.AddAttribute(235, CssScope);
                    builder.AddMarkupContent(236, PhoneIconMarkup);
                    builder.OpenElement(237, "span");
                    builder.AddAttribute(238, CssScope);
                    builder.AddContent(239, tenant.LandPhone);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (!string.IsNullOrWhiteSpace(tenant.Email))
                {
                    builder.OpenElement(240, "div");
                    builder.AddAttribute(241, "class", "tenant-detail");
                    builder.AddAttribute(242, CssScope);
                    builder.AddMarkupContent(243, "<i class=\"fa-solid fa-envelope me-2\" style=\"color: #f97316;\" b-3mowl4w8mu></i> ");
                    builder.OpenElement(244, "span");
                    builder.AddAttribute(245, CssScope);
                    builder.AddContent(246, tenant.Email);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(247, "p");
            builder.AddAttribute(248, "class", "unit-details");
            builder.AddAttribute(249, CssScope);
            // UnitType is read without a null check, so every unit shown needs a unit type.
            builder.AddContent(250, unit.UnitType.Name);
            builder.CloseElement();
            builder.AddMarkupContent(251, " ");

            builder.OpenElement(252, "div");
            builder.AddAttribute(253, "class", "unit-badges");
            builder.AddAttribute(254, CssScope);
            // One badge per unit feature, showing the name of the feature it refers to.
            foreach (var feature in unit.UnitFeatures)
            {
                builder.OpenElement(255, "span");
                builder.AddAttribute(256, "class", "badge");
                builder.AddAttribute(257, CssScope);
                builder.AddContent(258, feature.UnitFeature.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(259, " ");

            builder.OpenElement(260, "div");
            builder.AddAttribute(261, "class", "unit-footer");
            builder.AddAttribute(262, CssScope);
            builder.OpenElement(263, "div");
            builder.AddAttribute(264, "class", "unit-listed");
            builder.AddAttribute(265, CssScope);
            builder.AddMarkupContent(266, "<i class=\"dx-icon-clock me-1\" b-3mowl4w8mu></i> ");
            // Uses the text loaded by getUnitListedDate for this unit. When the dictionary has no
            // entry, a fixed text is built from Resources.Listed, the number 2 and
            // Resources.DaysAgo.
            builder.AddContent(267, unitListedDates.ContainsKey(unit.Id) ? unitListedDates[unit.Id] : Resources.Listed + " 2 " + Resources.DaysAgo);
            builder.CloseElement();
            builder.AddMarkupContent(268, " ");
            builder.OpenComponent<DxButton>(269);
            builder.AddComponentParameter(270, "Text", Resources.ViewDetails);
            builder.AddComponentParameter(271, "RenderStyle", ButtonRenderStyle.Link);
            builder.AddComponentParameter(272, "IconCssClass", "dx-icon-chevronright");
            builder.AddComponentParameter(273, "IconPosition", ButtonIconPosition.AfterText);
            builder.AddComponentParameter(274, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewUnitDetails(unit.Id)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Render mode applied to this page: interactive server with prerendering turned off.
        /// OnInitializedAsync therefore runs once, on the interactive circuit, instead of also
        /// running during a prerender pass.
        /// </summary>
        private sealed class InteractiveServerWithoutPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
