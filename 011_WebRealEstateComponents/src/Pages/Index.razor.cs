/*
 * Renders a welcome page made of several demonstration blocks, all built directly in
 * BuildRenderTree: a grid with two navigation cards, a data-bound accordion of financial products
 * with a details popup, a static accordion, and a button that opens a multi-select account picker.
 * The accordion gets its tree from the lazily built FinancialProducts list. Selecting a leaf
 * stores it in SelectedItem and raises DetailsPopupVisible, which the popup reads on the next
 * render to show that item's title and HTML details. The picker is reached through a captured
 * component reference, and the choice it confirms is written into SelectedData, which the list
 * under the button renders.
 */
using DevExpress.Blazor;
using Data.VO.Accounts;
using Data.VO.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Controls;
using WebControls;
using WebRealEstate.Services;

namespace WebRealEstate.Components.Pages;
/// <summary>
/// Applies the nested attribute below, so the page runs in interactive server mode without
/// prerendering.
/// </summary>
[Index.InteractiveServerModeAttribute]
public class Index: WebCommon.Base.PageBase
{
        #region Property
        /// <summary>
        /// Attribute name added to each element this page opens and to its style tag. The same name
        /// is also spelled out literally inside the inline markup strings, so all of them must be
        /// changed together with this value.
        /// </summary>
        private const string CssScope = "b-lk0d0cvtwf";

        /// <summary>
        /// Inline style block written at the top of the page output. It defines the fp-* classes
        /// used by the accordion headers and the popup body, and the icon classes named in the
        /// product data. The icon rules load SVG masks or backgrounds from paths relative to the
        /// page.
        /// </summary>
        private const string PageStyle = "<style b-lk0d0cvtwf>\r\n    .fp-header {\r\n        display: flex;\r\n        flex-flow: row nowrap;\r\n        align-items: center;\r\n        flex: 1 1 100%;\r\n        font-weight: 400;\r\n        --fp-color-primary: var(--bs-primary);\r\n    }\r\n\r\n    .fp-sub-header {\r\n        font-size: 0.75rem;\r\n        padding: 0.25rem 0;\r\n    }\r\n\r\n    .fp-badge {\r\n        display: inline-block;\r\n        height: 1rem;\r\n        width: 1rem;\r\n        padding: 0.125rem 0;\r\n        margin-right: 0.5rem;\r\n        border-radius: 50%;\r\n        text-align: center;\r\n        font-size: 0.75rem;\r\n        line-height: 1;\r\n    }\r\n\r\n    .fp-badge-primary {\r\n        background-color: var(--bs-primary);\r\n        color: var(--bs-white);\r\n    }\r\n\r\n    .fp-badge-success {\r\n        background-color: var(--bs-success);\r\n        color: var(--bs-white);\r\n    }\r\n\r\n    .fp-info {\r\n        display: flex;\r\n        flex-flow: column nowrap;\r\n        line-height: 1;\r\n    }\r\n\r\n    .fp-sub-title {\r\n        font-size: 0.875rem;\r\n        font-weight: 600;\r\n        color: var(--fp-color-primary);\r\n    }\r\n\r\n        .fp-sub-title:not(:empty) {\r\n            margin-top: 0.25rem;\r\n        }\r\n\r\n    .fp-command-ctr {\r\n        margin-left: auto;\r\n    }\r\n\r\n    .fp-icon {\r\n        display: inline-block;\r\n        width: 1rem;\r\n        height: 1rem;\r\n        flex: 0 0 auto;\r\n        margin-right: 0.5rem;\r\n    }\r\n\r\n    .fp-icon-bonus {\r\n        background-color: var(--fp-color-primary);\r\n        -webkit-mask-image: url(\"images/icons/bonus.svg\");\r\n        mask-image: url(\"images/icons/bonus.svg\");\r\n    }\r\n\r\n    .fp-icon-total {\r\n        background-color: var(--fp-color-primary);\r\n        -webkit-mask-image: url(\"images/icons/total.svg\");\r\n        mask-image: url(\"images/icons/total.svg\");\r\n    }\r\n\r\n    .fp-icon-credit {\r\n        background-image: url(\"images/icons/credit-card.svg\");\r\n    }\r\n\r\n    .fp-icon-debit {\r\n        background-image: url(\"images/icons/debit-card.svg\");\r\n    }\r\n\r\n    .fp-details {\r\n        text-align: center;\r\n    }\r\n\r\n    .fp-details-btn-ctr {\r\n        margin-top: 1.5rem;\r\n    }\r\n\r\n        .fp-details-btn-ctr > * {\r\n            display: block;\r\n            width: 100%;\r\n        }\r\n\r\n        .fp-details-btn-ctr > :not(:first-child) {\r\n            margin-top: 0.5rem;\r\n        }\r\n\r\n    h1 {\r\n        font-size: 2rem;\r\n        line-height: 1;\r\n        margin-bottom: 0.25rem;\r\n    }\r\n\r\n    .bill-info {\r\n        --color-opacity: 0.5;\r\n        color: rgba(var(--bs-body-color-rgb, 0, 0, 0), var(--color-opacity));\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        margin-top: 1rem;\r\n        font-size: 0.625rem;\r\n    }\r\n\r\n        .bill-info .fp-icon-bill {\r\n            --color-opacity: 0.54;\r\n            background-color: currentColor;\r\n            -webkit-mask-image: url(\"images/icons/link.svg\");\r\n            mask-image: url(\"images/icons/link.svg\");\r\n            margin-right: 0.5rem;\r\n        }\r\n</style>\r\n";

        /// <summary>
        /// Set by the reference capture on the data-bound accordion once it renders, and null
        /// before the first render.
        /// </summary>
        private DxAccordion accordion;
        /// <summary>
        /// Backing cache for FinancialProducts, null until the property is first read.
        /// </summary>
        private IEnumerable<FinancialProductInfo> _items;
        private bool ShowModal;
        /// <summary>
        /// Filled by the reference capture on the picker component after its first render.
        /// OpenSelection relies on it being set.
        /// </summary>
        private SelectionModal<AccountVO> SelectionModal;

        [Inject]
        ProtectedSessionStorage sessionStorage { get; set; }
        /// <summary>
        /// Read from the toggledSidebar query-string value and passed into the card link URLs.
        /// </summary>
        [SupplyParameterFromQuery(Name = "toggledSidebar")]
        public bool ToggledSidebar { get; set; }

        /// <summary>
        /// Drives the popup's Visible parameter. Selecting a leaf or running an Apply action sets
        /// it true, and the popup's VisibleChanged callback writes it back to false.
        /// </summary>
        private bool DetailsPopupVisible { get; set; } = false;
        /// <summary>
        /// Leaf product last selected in the accordion, or null once the selection is cleared. The
        /// popup reads its Title, Details and Apply.
        /// </summary>
        private FinancialProductInfo SelectedItem { get; set; }
        private UserProfile UserProfile { get; set; } = new UserProfile();
        /// <summary>
        /// Built on first read and then reused, so the accordion receives the same instances on
        /// every render. Root entries carry a badge class and children. Leaves carry an icon class,
        /// a subtitle and Details HTML that the popup renders as markup.
        /// </summary>
        private IEnumerable<FinancialProductInfo> FinancialProducts => _items ?? (_items = new List<FinancialProductInfo>
    {
        new FinancialProductInfo
        {
            // Root group: it has Items, so AllowSelection is false. While collapsed, its header
            // shows a badge with the child count.
            Title = "Checking account",
            BadgeCssClass = "fp-badge-primary",
            Items = new List<FinancialProductInfo>
            {
                new FinancialProductInfo
                {
                    Title = "Available balance",
                    IconCssClass = "fp-icon fp-icon-total",
                    SubTitle = "$36,750",
                    Details = @"
                                    <h1>$36,750</h1>
                                    <small>Available balance as of today</small>",
                },
                new FinancialProductInfo
                {
                    Title = "Rewards",
                    IconCssClass = "fp-icon fp-icon-bonus",
                    SubTitle = "$250",
                    Details = @"
                                    <h1>$250</h1>
                                    <small>Auto-redeemed at the end of the billing cycle</small>",
                }
            }
        },
        new FinancialProductInfo
        {
            Title = "Credit cards",
            BadgeCssClass = "fp-badge-primary",
            Items = new List<FinancialProductInfo>
            {
                new FinancialProductInfo
                {
                    // Credit card details nest a bill-info row, and the fp-icon-bill span there
                    // uses the link icon mask defined in PageStyle.
                    Title = "Cash Rewards Credit Card",
                    IconCssClass = "fp-icon fp-icon-credit",
                    SubTitle = "...1206",
                    Details = @"
                                    <h1>$36,500</h1>
                                    <div>
                                        <small>Last statement balance</small>
                                        <div class=""bill-info"">
                                            <span class=""fp-icon fp-icon-bill""></span>
                                            <span>XXXX XXXX XXXX 1206</span>
                                        </div>
                                </div>",
                },
                new FinancialProductInfo
                {
                    Title = "Travel Rewards Credit Card",
                    IconCssClass = "fp-icon fp-icon-debit",
                    SubTitle = "...7020",
                    Details = @"
                                    <h1>$10,000</h1>
                                    <div>
                                        <small>Last statement balance</small>
                                        <div class=""bill-info"">
                                            <span class=""fp-icon fp-icon-bill""></span>
                                            <span>XXXX XXXX XXXX 7020</span>
                                        </div>
                                    </div>",
                }
            }
        },
        new FinancialProductInfo
        {
            Title = "Financing offers",
            BadgeCssClass = "fp-badge-success",
            Items = new List<FinancialProductInfo>
            {
                new FinancialProductInfo
                {
                    // The only leaf with an Apply action, so only its header and its popup show an
                    // Apply Now button. The lambda captures the page and sets DetailsPopupVisible.
                    Title = "New car (dealer)",
                    SubTitle = "4.3% APR*",
                    Apply = () => DetailsPopupVisible = true,
                    Details = @"
                                    <h1>4.3% APR</h1>
                                    <small>Fixed annual percentage rate</small>",
                }
            }
        }
    });

        #region Selection demo
        /// <summary>
        /// Accounts confirmed in the picker. When this holds at least one item, the list under the
        /// Open Selection button shows each entry's CodeName.
        /// </summary>
        private IList<AccountVO> SelectedData = new List<AccountVO>();
        private List<Product> Products = new List<Product>();
        #endregion
        #endregion

        #region Layout
        /// <summary>
        /// Builds the whole page by hand. Each sequence number is a fixed constant for its call
        /// site, which lets the renderer match frames between renders, so new calls need new
        /// numbers rather than renumbered old ones. Open and Close calls must pair up in nesting
        /// order, or the tree is invalid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the document title to Welcome through its child content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Welcome")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.AddMarkupContent(4, PageStyle);

            // Outer wrapper with the main-content class. The grid inside holds a header row and a
            // card row spaced 3rem apart.
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "main-content");
            builder.AddAttribute(7, CssScope);
            // The two grid rows name the areas header and cards, and each grid item's Area must
            // match one of those names to be placed.
            builder.OpenComponent<DxGridLayout>(8);
            builder.AddComponentParameter(9, "CssClass", "welcome-gridlayout");
            builder.AddComponentParameter(10, "RowSpacing", "3rem");
            builder.AddAttribute(11, "Rows", (RenderFragment)(rows =>
            {
                rows.OpenComponent<DxGridLayoutRow>(12);
                rows.AddComponentParameter(13, "Height", "auto");
                rows.AddComponentParameter(14, "Areas", "header");
                rows.CloseComponent();
                rows.AddMarkupContent(15, "\r\n            ");
                rows.OpenComponent<DxGridLayoutRow>(16);
                rows.AddComponentParameter(17, "Height", "auto");
                rows.AddComponentParameter(18, "Areas", "cards");
                rows.CloseComponent();
            }));
            builder.AddAttribute(19, "Items", (RenderFragment)(items =>
            {
                items.OpenComponent<DxGridLayoutItem>(20);
                items.AddComponentParameter(21, "Area", "header");
                items.AddComponentParameter(22, "CssClass", "title");
                items.AddAttribute(23, "Template", (RenderFragment)(header =>
                {
                    header.AddMarkupContent(24, "<div class=\"title-header-text\" b-lk0d0cvtwf>Hello World!</div>\r\n                    ");
                    header.AddMarkupContent(25, "<div class=\"title-content-text\" b-lk0d0cvtwf>Welcome to your new DevExpress Blazor Application</div>");
                }));
                items.CloseComponent();
                items.AddMarkupContent(26, "\r\n            ");
                items.OpenComponent<DxGridLayoutItem>(27);
                items.AddComponentParameter(28, "Area", "cards");
                items.AddComponentParameter(29, "CssClass", "welcome-cards");
                items.AddAttribute(30, "Template", (RenderFragment)(cards =>
                {
                    cards.OpenComponent<NavLink>(31);
                    cards.AddComponentParameter(32, "class", "welcome-card");
                    // UrlGenerator.GetUrl receives the target path and the current ToggledSidebar
                    // value. The second card's link is built the same way.
                    cards.AddComponentParameter(33, "href", UrlGenerator.GetUrl("/counter", ToggledSidebar));
                    cards.AddAttribute(34, "ChildContent", (RenderFragment)(card =>
                    {
                        card.AddMarkupContent(35, "<svg class=\"welcome-card-img\" alt=\"counter card\" b-lk0d0cvtwf><use href=\"images/cards.svg#counter\" b-lk0d0cvtwf></use></svg>\r\n                        ");
                        card.AddMarkupContent(36, "<div class=\"welcome-card-text\" b-lk0d0cvtwf>Counter</div>\r\n                        <div class=\"welcome-card-back\" b-lk0d0cvtwf></div>");
                    }));
                    cards.CloseComponent();
                    cards.AddMarkupContent(37, "\r\n                    ");
                    cards.OpenComponent<NavLink>(38);
                    cards.AddComponentParameter(39, "class", "welcome-card");
                    cards.AddComponentParameter(40, "href", UrlGenerator.GetUrl("/Home1", ToggledSidebar));
                    cards.AddAttribute(41, "ChildContent", (RenderFragment)(card =>
                    {
                        card.AddMarkupContent(42, "<svg class=\"welcome-card-img\" alt=\"weather card\" b-lk0d0cvtwf><use href=\"images/cards.svg#weather\" b-lk0d0cvtwf></use></svg>\r\n                        ");
                        card.AddMarkupContent(43, "<div class=\"welcome-card-text\" b-lk0d0cvtwf>Home7</div>\r\n                        <div class=\"welcome-card-back\" b-lk0d0cvtwf></div>");
                    }));
                    cards.CloseComponent();
                }));
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n\r\n\r\n");

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "cw-480");
            builder.AddAttribute(47, CssScope);
            // Data-bound accordion over FinancialProducts. Single selection together with
            // SingleOrNone expansion means at most one leaf is selected and at most one root group
            // is open at a time.
            builder.OpenComponent<DxAccordion>(48);
            builder.AddComponentParameter(49, "Data", FinancialProducts);
            builder.AddComponentParameter(50, "SelectionMode", NavigationSelectionMode.Single);
            builder.AddComponentParameter(51, "SelectionChanged", EventCallback.Factory.Create<AccordionSelectionChangedEventArgs>(this, SelectionChanged));
            builder.AddComponentParameter(52, "ExpandMode", AccordionExpandMode.SingleOrNone);
            builder.AddComponentParameter(53, "AnimationType", LayoutAnimationType.Slide);
            builder.AddComponentParameter(54, "RootItemExpandButtonDisplayMode", AccordionExpandButtonDisplayMode.End);
            builder.AddComponentParameter(55, "SubItemExpandButtonDisplayMode", AccordionExpandButtonDisplayMode.None);
            // Maps each item's children to the Items property and its selectability to
            // AllowSelection, both by property name. As a result, only leaves (no Items, or an
            // empty list) can be selected, and root groups only expand and collapse.
            builder.AddAttribute(56, "DataMappings", (RenderFragment)(mappings =>
            {
                mappings.OpenComponent<DxAccordionDataMapping>(57);
                mappings.AddComponentParameter(58, "AllowSelection", "AllowSelection");
                mappings.AddComponentParameter(59, "Children", "Items");
                mappings.CloseComponent();
            }));
            // Header template run for every accordion item, with context.HasChildren separating
            // groups from leaves. A leaf such as Available balance gets the class "fp-header
            // fp-sub-header", while Checking account gets "fp-header " with a trailing space.
            builder.AddAttribute(60, "ItemHeaderTextTemplate", (RenderFragment<IAccordionItemInfo>)(context => header =>
            {
                var item = (FinancialProductInfo)context.DataItem;
                header.OpenElement(61, "div");
                header.AddAttribute(62, "class", "fp-header " + (context.HasChildren ? null : "fp-sub-header"));
                header.AddAttribute(63, CssScope);
                // The badge with the child count appears only for a collapsed group. For example,
                // collapsed Credit cards shows 2, and expanding it hides the badge.
                if (context.HasChildren && !context.Expanded)
                {
                    header.OpenElement(64, "span");
                    header.AddAttribute(65, "class", "fp-badge " + item.BadgeCssClass);
                    header.AddAttribute(66, CssScope);
                    header.AddContent(67, item.Items.Count);
                    header.CloseElement();
                }
                // The icon span is written only when IconCssClass is non-empty, so the financing
                // offer leaf renders without one.
                if (!string.IsNullOrEmpty(item.IconCssClass))
                {
                    header.OpenElement(68, "span");
                    header.AddAttribute(69, "class", item.IconCssClass);
                    header.AddAttribute(70, CssScope);
                    header.CloseElement();
                }
                header.OpenElement(71, "div");
                header.AddAttribute(72, "class", "fp-info");
                header.AddAttribute(73, CssScope);
                header.OpenElement(74, "span");
                header.AddAttribute(75, CssScope);
                header.AddContent(76, item.Title);
                header.CloseElement();
                header.AddMarkupContent(77, "\r\n                    ");
                header.OpenElement(78, "span");
                header.AddAttribute(79, "class", "fp-sub-title");
                header.AddAttribute(80, CssScope);
                header.AddContent(81, item.SubTitle);
                header.CloseElement();
                header.CloseElement();
                // Apply button for items that have an Apply action. The surrounding div stops the
                // click from propagating, so pressing the button does not also reach the accordion
                // item header.
                if (item.Apply != null)
                {
                    header.OpenElement(82, "div");
                    header.AddAttribute(83, "class", "fp-command-ctr");
                    header.AddEventStopPropagationAttribute(84, "onclick", true);
                    header.AddAttribute(85, CssScope);
                    header.OpenComponent<DxButton>(86);
                    header.AddComponentParameter(87, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, item.Apply));
                    header.AddComponentParameter(88, "RenderStyle", ButtonRenderStyle.Primary);
                    header.AddComponentParameter(89, "Text", "Apply Now");
                    header.CloseComponent();
                    header.CloseElement();
                }
                header.CloseElement();
            }));
            // Stores the rendered accordion instance in the accordion field.
            builder.AddComponentReferenceCapture(90, value => accordion = (DxAccordion)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(91, "\r\n");

            // Details popup bound two-way to DetailsPopupVisible: Visible passes the flag in, and
            // VisibleChanged writes it back when the popup closes itself. HeaderText is null when
            // nothing is selected.
            builder.OpenComponent<DxPopup>(92);
            builder.AddComponentParameter(93, "HeaderText", SelectedItem?.Title);
            builder.AddComponentParameter(94, "MinWidth", "300px");
            builder.AddComponentParameter(95, "ShowCloseButton", false);
            builder.AddComponentParameter(96, "Visible", DetailsPopupVisible);
            builder.AddComponentParameter(97, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => DetailsPopupVisible = value));
            builder.AddAttribute(98, "BodyContentTemplate", (RenderFragment<IPopupElementInfo>)(context => body =>
            {
                body.OpenElement(99, "div");
                body.AddAttribute(100, "class", "fp-details");
                body.AddAttribute(101, CssScope);
                // Details HTML is inserted as markup, not as text, so its tags render as elements.
                body.AddContent(102, new MarkupString(SelectedItem?.Details));
                body.AddMarkupContent(103, "\r\n            ");
                body.OpenElement(104, "div");
                body.AddAttribute(105, "class", "fp-details-btn-ctr");
                body.AddAttribute(106, CssScope);
                // Apply Now appears in the body only when the selected item has an Apply action.
                if (SelectedItem?.Apply != null)
                {
                    body.OpenComponent<DxButton>(107);
                    body.AddComponentParameter(108, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, SelectedItem.Apply));
                    body.AddComponentParameter(109, "RenderStyle", ButtonRenderStyle.Primary);
                    body.AddComponentParameter(110, "Text", "Apply Now");
                    body.CloseComponent();
                }
                body.OpenComponent<DxButton>(111);
                // Close invokes the popup's own CloseCallback, which hides the popup and reports
                // false through VisibleChanged.
                body.AddComponentParameter(112, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, context.CloseCallback));
                body.AddComponentParameter(113, "RenderStyle", ButtonRenderStyle.Secondary);
                body.AddComponentParameter(114, "Text", "Close");
                body.CloseComponent();
                body.CloseElement();
                body.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(115, "\r\n\r\n");

            // Static accordion built from declared items rather than data. Shapes starts expanded
            // with three child items.
            builder.OpenComponent<DxAccordion>(116);
            builder.AddAttribute(117, "Items", (RenderFragment)(items =>
            {
                items.OpenComponent<DxAccordionItem>(118);
                items.AddComponentParameter(119, "Text", "Shapes");
                items.AddComponentParameter(120, "Expanded", true);
                items.AddAttribute(121, "Items", (RenderFragment)(shapes =>
                {
                    shapes.OpenComponent<DxAccordionItem>(122);
                    shapes.AddComponentParameter(123, "Text", "Circle");
                    shapes.CloseComponent();
                    shapes.AddMarkupContent(124, "\r\n                ");
                    shapes.OpenComponent<DxAccordionItem>(125);
                    shapes.AddComponentParameter(126, "Text", "Triangle");
                    shapes.CloseComponent();
                    shapes.AddMarkupContent(127, "\r\n                ");
                    shapes.OpenComponent<DxAccordionItem>(128);
                    shapes.AddComponentParameter(129, "Text", "Square");
                    shapes.CloseComponent();
                }));
                items.CloseComponent();
                items.AddMarkupContent(130, "\r\n        ");
                items.OpenComponent<DxAccordionItem>(131);
                items.AddComponentParameter(132, "Text", "Templates");
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(133, "\r\n\r\n        ");
            builder.AddMarkupContent(134, "<h3 b-lk0d0cvtwf>Parent Page</h3>\r\n\r\n");

            builder.OpenComponent<DxButton>(135);
            builder.AddComponentParameter(136, "Text", "Open Selection");
            builder.AddComponentParameter(137, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSelection));
            builder.CloseComponent();
            builder.AddMarkupContent(138, "\r\n\r\n");

            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "mt-3");
            builder.AddAttribute(141, CssScope);
            // The Selected Items heading and list are written only when SelectedData is non-null
            // and non-empty, while the outer div is written either way. Each list entry reuses the
            // same sequence numbers inside the loop, as repeated frames from one call site do.
            if (SelectedData != null && SelectedData.Any())
            {
                builder.AddMarkupContent(142, "<h5 b-lk0d0cvtwf>Selected Items:</h5>\r\n        ");
                builder.OpenElement(143, "ul");
                builder.AddAttribute(144, CssScope);
                foreach (var product in SelectedData)
                {
                    builder.OpenElement(145, "li");
                    builder.AddAttribute(146, CssScope);
                    builder.AddContent(147, product.CodeName);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(148, "\r\n\r\n");

            // Account picker in multi-select mode. Confirmed choices arrive through
            // OnMultipleSelection, and visibility changes update ShowModal.
            builder.OpenComponent<SelectionModal<AccountVO>>(149);
            builder.AddComponentParameter(150, "IsVisibleChanged", EventCallback.Factory.Create<bool>(this, visible => ShowModal = visible));
            builder.AddComponentParameter(151, "OnMultipleSelection", EventCallback.Factory.Create<IList<AccountVO>>(this, OnSelectionConfirmed));
            builder.AddComponentParameter(152, "SearchKind", SearchKinds.Accounts);
            builder.AddComponentParameter(153, "Title", "Select Products");
            builder.AddComponentParameter(154, "IsMultiSelect", true);
            // Reference capture that OpenSelection needs. It is set only after this component has
            // rendered once.
            builder.AddComponentReferenceCapture(155, value => SelectionModal = (SelectionModal<AccountVO>)value);
            builder.CloseComponent();
        }
        #endregion

        #region Lifecycle
        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// Handles accordion selection. Only leaves are selectable, so a non-empty selection holds
        /// one leaf, which becomes SelectedItem and opens the popup. An empty selection clears
        /// SelectedItem but leaves the popup flag unchanged.
        /// </summary>
        private void SelectionChanged(AccordionSelectionChangedEventArgs args)
        {
            if (args.SelectedItems.Any())
            {
                // Under Single selection mode, FirstOrDefault returns the one selected item. Its
                // DataItem is the FinancialProductInfo instance taken from FinancialProducts.
                SelectedItem = (FinancialProductInfo)args.SelectedItems.FirstOrDefault().DataItem;
                DetailsPopupVisible = true;
            }
            else
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Fills Products with five sample entries before the first render.
        /// </summary>
        protected override void OnInitialized()
        {
            // Generate sample products
            Products = GetProducts();
        }

        #endregion

        #region Selection events
        /// <summary>
        /// Handler for the Open Selection button. The button exists only after the first render, by
        /// which time the picker reference has been captured.
        /// </summary>
        private void OpenSelection()
        {
            // The modal shows itself; it reports its closing through IsVisibleChanged.
            ShowModal = true;
            SelectionModal.OpenSelection();
        }

        /// <summary>
        /// Receives the picker's confirmed list through OnMultipleSelection.
        /// </summary>
        private void OnSelectionConfirmed(IList<AccountVO> selectedItems)
        {
            // The list passed in is kept as given, not copied. A cancelled selection comes as an
            // empty list, which empties the list under the button.
            SelectedData = selectedItems;
            // Requests a re-render so the list under the button shows the new selection.
            this.StateHasChanged();
        }

        private void OnSelectionCancelled()
        {
        }
        #endregion


        #region Data helpers
        /// <summary>
        /// Node of the accordion tree. For groups, Items holds the children. Title, SubTitle,
        /// IconCssClass and Details describe leaves, and BadgeCssClass styles a group's count
        /// badge.
        /// </summary>
        private class FinancialProductInfo
        {
            public string Title { get; set; }
            public string SubTitle { get; set; }
            public string Details { get; set; }
            public string IconCssClass { get; set; }
            public string BadgeCssClass { get; set; }
            /// <summary>
            /// Children read through the accordion's Children mapping. A null or empty list marks a
            /// leaf.
            /// </summary>
            public List<FinancialProductInfo> Items { get; set; }
            /// <summary>
            /// Optional action behind the Apply Now buttons in the header and the popup.
            /// </summary>
            public Action Apply { get; set; }

            /// <summary>
            /// True only when there are no children. The accordion reads it through the
            /// AllowSelection mapping.
            /// </summary>
            public bool AllowSelection => Items == null || !Items.Any();
        }

        /// <summary>
        /// Returns a new list on each call, holding five sample products with Ids 1 to 5.
        /// </summary>
        private List<Product> GetProducts()
        {
            return new List<Product>
            {
                new Product { Id = 1, Name = "Laptop", Price = 999.99m },
                new Product { Id = 2, Name = "Mouse", Price = 29.99m },
                new Product { Id = 3, Name = "Keyboard", Price = 89.99m },
                new Product { Id = 4, Name = "Monitor", Price = 299.99m },
                new Product { Id = 5, Name = "Headphones", Price = 199.99m }
            };
        }
        #endregion
        #region Selection models

        public class Product
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
            public decimal Price { get; set; }

            /// <summary>
            /// Formats the name, a dollar sign and the price with two decimals, e.g. Id 2 gives
            /// "Mouse - $29.99". The decimal separator follows the current culture.
            /// </summary>
            public override string ToString() => $"{Name} - ${Price:F2}";
        }
        #endregion

        #region Render mode
        /// <summary>
        /// Render mode attribute applied to this page. It is nested and private, so it serves only
        /// this class.
        /// </summary>
        private sealed class InteractiveServerModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns prerendering off, so the page first renders once the interactive
            /// server connection exists. A new mode object is returned on each read.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
        #endregion
    }
