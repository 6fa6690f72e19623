/*
 * Shows one document record for viewing and editing, and builds its markup in code with a
 * RenderTreeBuilder. On first initialization, beginEdit either loads the document named by the
 * route id, or builds a new one from the Kind, KindId and ParentId query values. The toolbar's
 * button handler then drives saving, deleting, refreshing and leaving the page. GoBack decides
 * where to return from the same Kind/KindId pair that InitializeFromQueryParameters reads. Every
 * form field writes straight into the shared Document object, so the object the toolbar persists
 * is always the one being edited.
 */
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.Online;
using DevExpress.Blazor;
using DevExpress.XtraPrinting.Shape.Native;
using FDM.HR;
using FDM.HR.HRCommon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using static Data.VO.HR.HRCommon.DocumentVO;
using WebCommon.Components.Reusable;
using Data.Localization;
using WebControls;
using DevExpress.Data.Async;
using DevExpress.Data.Async.Helpers;

namespace WebCommon.Components.Pages.Commons.Documents
{
    /// <summary>
    /// The custom render-mode attribute turns prerendering off, so initialization runs once, inside
    /// the interactive server circuit. It does not run a second time for a static prerender pass.
    /// </summary>
    [PageInfo(WebMenuVO.PageRoutes.Document)]
    [Route("/General/Document/{Id}")]
    [PageDocument.InteractiveServerNoPrerender]
    public class PageDocument : PageBase
    {
        /// <summary>
        /// Names a DocumentVO.Kinds member as text, for example "Employee". It is read together
        /// with KindId both when a new document is initialized and when GoBack chooses a return
        /// page.
        /// </summary>
        [SupplyParameterFromQuery]
        public string? Kind { get; set; }

        /// <summary>
        /// The Guid of the owning record for Kind. An empty or unparsable value sends the user to
        /// the document list instead of linking the document to an owner.
        /// </summary>
        [SupplyParameterFromQuery]
        public string? KindId { get; set; }

        /// <summary>The folder a new document is placed in (the one chosen on the list).</summary>
        [SupplyParameterFromQuery]
        public string? ParentId { get; set; }

        /// <summary>
        /// The record every field is bound to. It starts as a blank instance, so the render code
        /// can read its properties before beginEdit has finished.
        /// </summary>
        private DocumentVO Document { get; set; } = new DocumentVO();
        /// <summary>
        /// Every load, create, persist and delete call for this page goes through this one
        /// instance.
        /// </summary>
        private DocumentFDM Fdm { get; set; } = new DocumentFDM();
        /// <summary>
        /// The data source for the sub-documents grid. It starts empty, so the grid renders with no
        /// rows until it is filled.
        /// </summary>
        private IList<DocumentVO> SubDocuments { get; set; } = new List<DocumentVO>();
        /// <summary>
        /// Set through the component reference capture when the sub-documents grid renders.
        /// </summary>
        private IGrid Grid;

        /// <summary>
        /// Filled only when the query names an Employee owner. It is passed to GetNewDocument and
        /// used by GoBack to return to that employee.
        /// </summary>
        private EmployeeVO? _employee = null;
        private CustomerSupplierVO? _customerSupplier = null;
        /// <summary>
        /// The folder named by ParentId, looked up before a new document is created so it can
        /// become that document's parent.
        /// </summary>
        private DocumentVO? _documentParent = null;
        private bool _isRenew = false;

        /// <summary>
        /// The number can be typed only while the document is unsaved. Once Persist has given it an
        /// Id, the field locks.
        /// </summary>
        private bool IsNumberReadOnly
        {
            get
            {
                return Document.Id != Guid.Empty;
            }
        }
        /// <summary>
        /// This is the single switch for the read-only state of the editable fields and the
        /// sub-document buttons. It currently returns true, so every !CanEdit flag evaluates to
        /// false.
        /// </summary>
        private bool CanEdit
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// FormID is assigned in the constructor, so it is already set before any lifecycle method
        /// of the base page runs.
        /// </summary>
        public PageDocument()
        {
            FormID = "frmDocumentItem";
        }

        /// <summary>
        /// beginEdit handles its own exceptions. The catch here is a second guard that shows any
        /// error instead of letting it break the circuit.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await beginEdit();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // The toolbar reference exists only after the first render.
            if (firstRender)
            {
                // Button permissions are applied to the captured toolbar. StateHasChanged then
                // forces one more render so the changed HasPermission flags become visible.
                CheckPermission();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Employee users get Save and Delete turned off. All other users keep the toolbar's
        /// default permissions.
        /// </summary>
        private void CheckPermission()
        {
            if (IsEmployee)
            {
                ToolStripCard[ToolStrip.ToolStripButtonType.Save].HasPermission = false;
                ToolStripCard[ToolStrip.ToolStripButtonType.Delete].HasPermission = false;
            }
        }

        /// <summary>
        /// Chooses between editing and creating. A route id that gives a non-empty Guid loads that
        /// document. Any other result, including null or Guid.Empty, builds a new document from the
        /// query values.
        /// </summary>
        private async Task beginEdit()
        {
            try
            {
                // The pattern match rejects a null or non-Guid result as well as the empty Guid,
                // so all three go to the creation branch.
                if (GetEntityId() is Guid gId && gId != Guid.Empty)
                {
                    Document = await Fdm.GetEmployeeDocumentBy(gId);
                    // Only a document of NodeType Main has children. This matches the Visible
                    // condition on the sub-documents tab.
                    if (Document.NodeType == AccountVO.NodeTypes.Main)
                    {
                        await LoadSubDocuments();
                    }
                }
                else
                {
                    await InitializeFromQueryParameters();

                    // The parent-document argument is the folder the ParentId query value names;
                    // without one (or with the empty id of "All") a new document starts without a
                    // parent.
                    if (Guid.TryParse(ParentId, out var parentId) && parentId != Guid.Empty)
                        _documentParent = await Fdm.GetEmployeeDocumentBy(parentId);
                    // The owner is loaded first, because the new document is built from the
                    // employee, the optional parent folder and the customer/supplier fields as
                    // they stand at this point.
                    Document = await Fdm.GetNewDocument(_employee, _documentParent, default, null, _customerSupplier);
                }

                // A re-render is requested because the awaited loads finish after the first render
                // has already used the blank Document.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Resolves the owner of a new document. If both values are absent, it returns with no
        /// owner. If they are present but invalid, it navigates back to the list.
        /// </summary>
        private async Task InitializeFromQueryParameters()
        {
            // Plain creation, with neither value given, is allowed and leaves _employee null.
            if (string.IsNullOrEmpty(Kind) && string.IsNullOrEmpty(KindId))
            {
                return;
            }

            // Three checks must all pass: the kind must parse, the id must parse, and the id must
            // not be empty. With Kind=Employee and a valid id, the employee is fetched. Any other
            // parsed kind is accepted but loads nothing.
            if (Enum.TryParse<DocumentVO.Kinds>(Kind, out var kind) && Guid.TryParse(KindId, out var id) && id != Guid.Empty)
            {
                switch (kind)
                {
                    case DocumentVO.Kinds.Employee:
                        _employee = await Fdm.GetEmployeeById(id);
                        break;
                }
            }
            else
            {
                // A half-filled or malformed pair, for example a Kind with no KindId, abandons the
                // page and goes to the document list.
                NavigateTo(WebMenuVO.PageRoutes.Document);
                return;
            }
        }

        /// <summary>
        /// Called only for Main documents. It re-renders so the grid shows the current SubDocuments
        /// list, and it reports errors instead of throwing.
        /// </summary>
        private async Task LoadSubDocuments()
        {
            try
            {
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }
        /// <summary>
        /// Each toolbar action is handled here. The toolbar reads e.Cancel and e.DataSource back
        /// after the awaited handler returns.
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Add:
                        // Add is cancelled only when GoBack navigated away. When GoBack returns
                        // false, the toolbar's own Add handling goes ahead.
                        if (GoBack())
                        {
                            e.Cancel = true;
                        }
                        break;
                    case ToolStrip.ToolStripButtonType.Save:
                        // Persist returns the text shown to the user as confirmation.
                        var message = await Fdm.Persist(Document);
                        ShowMessage(message, "Confirmation");

                        // A newly created document sends the user back to its owner or list. An
                        // existing document stays open after saving.
                        if (IsNew)
                        {
                            GoBack();
                        }
                        break;
                    case ToolStrip.ToolStripButtonType.Delete:
                        await DeleteDocument();
                        break;
                    case ToolStrip.ToolStripButtonType.Refresh:
                        // Refresh hands the current in-memory Document back to the toolbar as its
                        // data source.
                        e.DataSource = Document;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Returns true when it navigated, and false when the caller should keep its default
        /// behaviour. With no query values it returns false. With Kind=Employee, a valid id and a
        /// loaded employee, it opens that employee's page and returns true.
        /// </summary>
        private bool GoBack()
        {
            // A document opened without an owner context has nowhere specific to return to.
            if (string.IsNullOrEmpty(Kind) && string.IsNullOrEmpty(KindId))
            {
                return false;
            }

            if (Enum.TryParse<DocumentVO.Kinds>(Kind, out var kind) && Guid.TryParse(KindId, out var id) && id != Guid.Empty)
            {
                switch (kind)
                {
                    case DocumentVO.Kinds.Employee:
                        // The employee must have been loaded by InitializeFromQueryParameters. A
                        // document opened by id never sets _employee, so this branch returns
                        // false.
                        if (_employee is not null)
                            NavigateTo(WebMenuVO.PageRoutes.Employee, _employee.Id);
                        else
                        {
                            return false;
                        }
                        break;
                    // Kinds other than Employee have no return page, so the caller keeps its
                    // default behaviour.
                    default:
                        return false;
                }
            }
            else
            {
                // Malformed query values fall back to the document list and still count as
                // navigated.
                NavigateTo(WebMenuVO.PageRoutes.Document);
            }

            return true;
        }

        private async Task SaveDocument()
        {
        }

        /// <summary>
        /// Deletes the saved document, shows the server's message and then returns to the list.
        /// </summary>
        private async Task DeleteDocument()
        {
            try
            {
                // An unsaved document has nothing to delete on the server, so the method stops
                // quietly.
                if (Document.Id == Guid.Empty)
                    return;

                var message = await Fdm.Delete(Document);

                ShowMessage(message, "Confirmation");

                // The user leaves the page after deleting, so the deleted record is not left open
                // for editing.
                NavigateTo(WebMenuVO.PageRoutes.Document);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Assigns the parent chosen in the selector and re-renders so the field shows the new
        /// value.
        /// </summary>
        private void Parent_Changed(DocumentVO parent)
        {
            Document.Parent = parent;
            this.StateHasChanged();
        }

        /// <summary>
        /// Assigns the cost center chosen in the selector and re-renders so the field shows the new
        /// value.
        /// </summary>
        private void CostCenter_Changed(CostCenterVO costCenter)
        {
            Document.CostCenter = costCenter;
            this.StateHasChanged();
        }

        /// <summary>
        /// Fills the English name from the local name only while the English name is empty, so text
        /// the user typed is never overwritten. For example, typing a local name when EnglishName
        /// is "" fills it in; typing it again once EnglishName has text changes nothing.
        /// </summary>
        private async Task OnLocalNameChanged(string value)
        {
            if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(Document.EnglishName))
            {
                Document.EnglishName = await TranslateToEnglish(value);
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Does the same in reverse: a non-empty English name fills LocalName only while LocalName
        /// is empty.
        /// </summary>
        private async Task OnEnglishNameChanged(string value)
        {
            if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(Document.LocalName))
            {
                Document.LocalName = await TranslateToArabic(value);
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Completes with an empty string for any input text.
        /// </summary>
        private async Task<string> TranslateToEnglish(string text)
        {
            return await Task.FromResult(string.Empty);
        }

        private async Task<string> TranslateToArabic(string text)
        {
            return await Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Opens the creation page for a child document, passing this document's id as parentId. It
        /// does this only once the document has been saved and has an id.
        /// </summary>
        private async Task AddSubDocument()
        {
            try
            {
                if (Document.Id != Guid.Empty)
                {
                    NavigationManager.NavigateTo($"/Archive/Document/0?parentId={Document.Id}");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task EditSubDocument()
        {
        }

        private async Task DeleteSubDocument()
        {
        }

        /// <summary>
        /// Sequence numbers are fixed constants for each call site, not counters. Blazor matches
        /// them between renders to compute diffs, so each open or add call keeps its own number
        /// even when it is inside a branch.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, Resources.Document);
                title.AddContent(3, " : ");
                // Document is never assigned null in this class, so the code is shown here.
                // Resources.New appears only if Document is null.
                title.AddContent(4, Document != null ? Document.Code : Resources.New);
            }));
            builder.CloseComponent();

            builder.OpenElement(5, "h3");
            builder.AddContent(6, Resources.Document);
            builder.AddContent(7, " : ");
            builder.AddContent(8, Document != null ? Document.Code : Resources.New);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripItem>(9);
            builder.AddComponentParameter(10, "Code", Document.Code);
            builder.AddComponentParameter(11, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // The toolbar instance captured here is what CheckPermission and OnAfterRender rely
            // on.
            builder.AddComponentReferenceCapture(12, value => ToolStripCard = (WebToolStripItem)value);
            builder.CloseComponent();

            builder.OpenComponent<DxTabs>(13);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTabPage>(15);
                tabs.AddComponentParameter(16, "Text", Resources.GeneralInformation);
                tabs.AddAttribute(17, "ChildContent", (RenderFragment)BuildGeneralTab);
                tabs.CloseComponent();

                tabs.OpenComponent<DxTabPage>(18);
                tabs.AddComponentParameter(19, "Text", Resources.Attachments);
                // Attachments need a saved owner, so this tab stays disabled until the document
                // has an Id.
                tabs.AddComponentParameter(20, "Enabled", Document.Id != Guid.Empty);
                tabs.AddAttribute(21, "ChildContent", (RenderFragment)(attachments =>
                {
                    attachments.OpenComponent<WebAttachments>(22);
                    attachments.AddComponentParameter(23, "OwnerClass", Document);
                    attachments.CloseComponent();
                }));
                tabs.CloseComponent();

                tabs.OpenComponent<DxTabPage>(24);
                tabs.AddComponentParameter(25, "Text", Resources.Documents);
                // The same NodeType test that beginEdit uses before loading children, so the tab
                // appears only for documents that can have sub-documents.
                tabs.AddComponentParameter(26, "Visible", Document.NodeType == AccountVO.NodeTypes.Main);
                tabs.AddAttribute(27, "ChildContent", (RenderFragment)BuildSubDocumentsTab);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildGeneralTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutGroup>(2);
                layout.AddComponentParameter(3, "Caption", Resources.Document);
                layout.AddComponentParameter(4, "ColSpanMd", 12);
                layout.AddAttribute(5, "ChildContent", (RenderFragment)BuildDocumentFields);
                layout.CloseComponent();

                // The photo group is added to the tree only when the document already has photo
                // bytes.
                if (Document.Photo != null)
                {
                    layout.OpenComponent<DxFormLayoutGroup>(6);
                    layout.AddComponentParameter(7, "Caption", Resources.Photo);
                    layout.AddComponentParameter(8, "ColSpanMd", 12);
                    layout.AddAttribute(9, "ChildContent", (RenderFragment)(photo =>
                    {
                        photo.OpenComponent<WebPicture>(10);
                        photo.AddComponentParameter(11, "ColSpanMd", 12);
                        photo.AddComponentParameter(12, "Photo", Document.Photo);
                        // Replaces the stored bytes with the new image without forcing a
                        // re-render. EventCallback re-renders this component after the callback
                        // anyway.
                        photo.AddComponentParameter(13, "PhotoChanged", EventCallback.Factory.Create<byte[]>(this, value => Document.Photo = value));
                        photo.CloseComponent();
                    }));
                    layout.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private void BuildDocumentFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxTextBox<string>>(0);
            builder.AddComponentParameter(1, "LabelText", Resources.Code);
            // Code is always read-only. The ValueChanged binding is kept so the textbox keeps its
            // usual two-way setup.
            builder.AddComponentParameter(2, "ReadOnly", true);
            builder.AddComponentParameter(3, "ColSpanMd", 6);
            builder.AddComponentParameter(4, "Value", Document.Code);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Document.Code = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<int>>(6);
            builder.AddComponentParameter(7, "LabelText", Resources.Number);
            // Read-only for a saved document, because IsNumberReadOnly depends on the Id.
            builder.AddComponentParameter(8, "ReadOnly", IsNumberReadOnly);
            builder.AddComponentParameter(9, "ColSpanMd", 6);
            builder.AddComponentParameter(10, "Value", Document.Number);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Document.Number = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<string>>(12);
            builder.AddComponentParameter(13, "LabelText", Resources.DocumentCode);
            builder.AddComponentParameter(14, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(15, "ColSpanMd", 6);
            builder.AddComponentParameter(16, "Value", Document.DocumentCode);
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Document.DocumentCode = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<HRDictionaryVO>>(18);
            builder.AddComponentParameter(19, "LabelText", Resources.DocumentType);
            builder.AddComponentParameter(20, "SearchKind", SearchKinds.HRDictionaryDocumentTypeSub);
            builder.AddComponentParameter(21, "ColSpanMd", 6);
            builder.AddComponentParameter(22, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(23, "Model", Document.DocumentType);
            builder.AddComponentParameter(24, "ModelChanged", EventCallback.Factory.Create<HRDictionaryVO>(this, value => Document.DocumentType = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<string>>(25);
            builder.AddComponentParameter(26, "LabelText", Resources.LocalName);
            builder.AddComponentParameter(27, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(28, "ColSpanMd", 6);
            // Each name box gets the other name as its translation source, so the control can
            // offer a translation from the sibling field.
            builder.AddComponentParameter(29, "TranslationSource", Document.EnglishName);
            builder.AddComponentParameter(30, "Value", Document.LocalName);
            builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Document.LocalName = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<string>>(32);
            builder.AddComponentParameter(33, "LabelText", Resources.EnglishName);
            builder.AddComponentParameter(34, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(35, "ColSpanMd", 6);
            builder.AddComponentParameter(36, "TranslationSource", Document.LocalName);
            builder.AddComponentParameter(37, "Value", Document.EnglishName);
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Document.EnglishName = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxDateEdit<DateTime>>(39);
            builder.AddComponentParameter(40, "LabelText", Resources.IssueDate);
            builder.AddComponentParameter(41, "ColSpanMd", 6);
            builder.AddComponentParameter(42, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(43, "Date", Document.IssueDate);
            builder.AddComponentParameter(44, "DateChanged", EventCallback.Factory.Create<DateTime>(this, value => Document.IssueDate = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxDateEdit<DateTime>>(45);
            builder.AddComponentParameter(46, "LabelText", Resources.ExpiryDate);
            builder.AddComponentParameter(47, "ColSpanMd", 6);
            builder.AddComponentParameter(48, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(49, "Date", Document.ExpiryDate);
            builder.AddComponentParameter(50, "DateChanged", EventCallback.Factory.Create<DateTime>(this, value => Document.ExpiryDate = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<string>>(51);
            builder.AddComponentParameter(52, "LabelText", Resources.IssuePlace);
            builder.AddComponentParameter(53, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(54, "ColSpanMd", 6);
            builder.AddComponentParameter(55, "Value", Document.IssuePlace);
            builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Document.IssuePlace = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<DocumentVO>>(57);
            builder.AddComponentParameter(58, "LabelText", Resources.Parent);
            builder.AddComponentParameter(59, "SearchKind", SearchKinds.DocumentMain);
            builder.AddComponentParameter(60, "Model", Document.Parent);
            builder.AddComponentParameter(61, "ColSpanMd", 6);
            // An employee-owned document keeps its parent. The selector is both read-only and
            // disabled whenever Employee is set.
            builder.AddComponentParameter(62, "ReadOnly", !CanEdit || Document?.Employee != null);
            builder.AddComponentParameter(63, "SelectedModelChanged", EventCallback.Factory.Create<DocumentVO>(this, Parent_Changed));
            builder.AddComponentParameter(64, "Enabled", Document.Employee == null);
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<CostCenterVO>>(65);
            builder.AddComponentParameter(66, "LabelText", Resources.CostCenter);
            builder.AddComponentParameter(67, "SearchKind", SearchKinds.CostCentersAll);
            builder.AddComponentParameter(68, "Model", Document.CostCenter);
            builder.AddComponentParameter(69, "ColSpanMd", 6);
            builder.AddComponentParameter(70, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(71, "SelectedModelChanged", EventCallback.Factory.Create<CostCenterVO>(this, CostCenter_Changed));
            builder.CloseComponent();

            builder.OpenComponent<WebDxComboBox<DocumentVO.Statuses>>(72);
            builder.AddComponentParameter(73, "LabelText", Resources.Status);
            builder.AddComponentParameter(74, "Data", CommonMethod.GetEnumClassList<DocumentVO.Statuses>());
            builder.AddComponentParameter(75, "TextFieldName", "Value");
            builder.AddComponentParameter(76, "ColSpanMd", 6);
            // A cancelled document keeps its status: once Status is Cancel, the combo locks, even
            // when CanEdit is true.
            builder.AddComponentParameter(77, "ReadOnly", !CanEdit || Document.Status == DocumentVO.Statuses.Cancel);
            builder.AddComponentParameter(78, "Value", Document.Status);
            builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<DocumentVO.Statuses>(this, value => Document.Status = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxMemo>(80);
            builder.AddComponentParameter(81, "LabelText", Resources.Note);
            builder.AddComponentParameter(82, "ColSpanMd", 12);
            builder.AddComponentParameter(83, "ReadOnly", !CanEdit);
            builder.AddComponentParameter(84, "Text", Document.Note);
            builder.AddComponentParameter(85, "TextChanged", EventCallback.Factory.Create<string>(this, value => Document.Note = value));
            builder.CloseComponent();
        }

        private void BuildSubDocumentsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-end mb-2");
            // Each button gets its own region sequence (2, 3, 4), so their inner sequence numbers
            // 0 to 5 do not collide.
            AddSubDocumentButton(builder, 2, Resources.AddDocument, AddSubDocument, ButtonRenderStyle.Primary, "me-2");
            AddSubDocumentButton(builder, 3, Resources.EditDocument, EditSubDocument, ButtonRenderStyle.Secondary, "me-2");
            AddSubDocumentButton(builder, 4, Resources.DeleteDocument, DeleteSubDocument, ButtonRenderStyle.Danger, null);
            builder.CloseElement();

            builder.OpenComponent<DxGrid>(5);
            builder.AddComponentParameter(6, "Data", SubDocuments);
            builder.AddComponentParameter(7, "CssClass", "w-100");
            builder.AddComponentParameter(8, "ColumnResizeMode", GridColumnResizeMode.NextColumn);
            builder.AddComponentParameter(9, "ShowFilterRow", true);
            builder.AddComponentParameter(10, "AllowSelectRowByClick", true);
            builder.AddAttribute(11, "Columns", (RenderFragment)(columns =>
            {
                // DxGrid binds FieldName strings by property name, so renaming a DocumentVO
                // property means changing the matching string here as well.
                AddGridColumn(columns, 12, "Code", Resources.Code, "150px");
                AddGridColumn(columns, 13, "Number", Resources.Number, "100px");
                AddGridColumn(columns, 14, "LocalName", Resources.LocalName, "200px");
                AddGridColumn(columns, 15, "EnglishName", Resources.EnglishName, "200px");
                AddGridColumn(columns, 16, "DocumentCode", Resources.DocumentCode, "150px");
                // The date columns format with dd/MM/yyyy. For example, 5 March 2024 shows as
                // 05/03/2024.
                AddGridColumn(columns, 17, "IssueDate", Resources.IssueDate, "120px", "dd/MM/yyyy");
                AddGridColumn(columns, 18, "ExpiryDate", Resources.ExpiryDate, "120px", "dd/MM/yyyy");
                AddGridColumn(columns, 19, "IssuePlace", Resources.IssuePlace, "150px");
                AddGridColumn(columns, 20, "StatusDescription", Resources.Status, "120px");
            }));
            // The grid reference is stored through IGrid after a cast to the concrete DxGrid.
            builder.AddComponentReferenceCapture(21, value => Grid = (DxGrid)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one toolbar button for sub-documents. The region lets every caller reuse the
        /// same inner sequence numbers.
        /// </summary>
        private void AddSubDocumentButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> click, ButtonRenderStyle renderStyle, string? cssClass)
        {
            // Opening a region starts a fresh sequence scope, so the numbers inside do not clash
            // with the caller's numbers or with another call to this helper.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxButton>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, click));
            builder.AddComponentParameter(3, "RenderStyle", renderStyle);
            if (cssClass != null)
            {
                builder.AddComponentParameter(4, "CssClass", cssClass);
            }
            // All three buttons follow CanEdit, so changing that property enables or disables them
            // together.
            builder.AddComponentParameter(5, "Enabled", CanEdit);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one grid column inside its own region. DisplayFormat is set only when a format
        /// is passed.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string width, string? displayFormat = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            builder.AddComponentParameter(3, "Width", width);
            // Leaving out the parameter when there is no format lets the grid keep its default
            // display for text and number columns.
            if (displayFormat != null)
            {
                builder.AddComponentParameter(4, "DisplayFormat", displayFormat);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Passing false to InteractiveServerRenderMode turns off prerendering while keeping
        /// interactive server rendering.
        /// </summary>
        private sealed class InteractiveServerNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
