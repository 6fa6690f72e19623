/*
 * Renders a button-edit field and a selection dialog, and turns what the user picks in the dialog
 * into two-way bound values. In single mode it writes Model and then Id or IdNullable. Multi mode
 * is chosen whenever ModelListChanged or IdListChanged has a handler, and it writes ModelList and
 * IdList. Every pick, clear or Value assignment goes through one of the two Handle…Changed
 * methods. These raise the bound callbacks in a fixed order and then release any wait started by
 * ShowSelection. The dialog reference is captured while rendering, so the dialog can only be
 * opened after the first render.
 */
using Data;

using WebControls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using WebCommon.Components.Dialog;
using Microsoft.AspNetCore.Components.Web;
using WebControls.Controls;
using Data.VO.Commons;

namespace WebCommon.Controls
{
    public class WebDxButtonSelection : ComponentBase, IWebDxButtonSelection
    {
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree. It stays null until the first
        /// render, so opening the dialog before that throws a NullReferenceException.
        /// </summary>
        private SelectionDialog SelectionDialog = null!;
        /// <summary>
        /// Created by ShowSelection and completed with true by either change handler. TrySetResult
        /// makes a second completion harmless.
        /// </summary>
        private TaskCompletionSource<bool>? _selectionTcs;
        #region properties
        private string? DisplayText;

        /// <summary>
        /// In multi mode, joins the non-empty names with ", ". For example, names "A", null and "B"
        /// give "A, B". In single mode it shows Model's Name, or an empty string when there is no
        /// model.
        /// </summary>
        private string Text
        {
            get
            {
                if (IsMultiSelect)
                {
                    return ModelList is null || !ModelList.Cast<dynamic>().Any()
                        ? string.Empty
                        : string.Join(", ", ModelList.Cast<dynamic>().Select(x => x?.Name).Where(n => !string.IsNullOrEmpty(n)));
                }
                return Model?.Name ?? string.Empty;
            }
            set => DisplayText = value;
        }
        [Parameter]
        public bool ReadOnly { get; set; } = false;
        [Parameter]
        public int ColSpanMd { get; set; }

        [Parameter]
        public int ColSpanLg { get; set; }

        [Parameter]
        public int ColSpanXl { get; set; }

        [Parameter]
        public int ColSpanXxl { get; set; }
        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool Visible { get; set; } = true;
        [Parameter]
        public string LabelText { get; set; } = "";

        [Parameter]
        public SelectionDialog.DisplayModes DisplayMode { get; set; }

        [Parameter]
        public SearchKinds SearchKind { get; set; }


        [Parameter]
        public bool IsMultiSelect { get => ModelListChanged.HasDelegate || IdListChanged.HasDelegate; set { } }

        [Parameter]
        public bool IsForm { get; set; } = true;
        [Parameter]

        public AppBaseEntity? Model { get; set; }

        [Parameter]
        public EventCallback<AppBaseEntity?> ModelChanged { get; set; }

        [Parameter]
        public Guid Id { get; set; }

        [Parameter]
        public EventCallback<Guid> IdChanged { get; set; }

        [Parameter]
        public Guid? IdNullable { get; set; }

        [Parameter]
        public EventCallback<Guid?> IdNullableChanged { get; set; }
        [Parameter]
        public IList<AppBaseEntity>? ModelList { get; set; }
        [Parameter]
        public EventCallback<IList<AppBaseEntity>?> ModelListChanged { get; set; }
        [Parameter]
        public IList<Guid>? IdList { get; set; }
        [Parameter]
        public EventCallback<IList<Guid>?> IdListChanged { get; set; }

        [Parameter]
        public EventCallback<AppBaseEntity?> SelectedModelChanged { get; set; }
        [Parameter]
        public EventCallback<IList<AppBaseEntity>?> SelectedModelsListChanged { get; set; }
        [Parameter]
        public EventCallback OnClear { get; set; }
        #endregion

        /// <summary>
        /// The getter returns the list or the single model, depending on the mode. The setter
        /// starts SetModelAsync without awaiting it.
        /// </summary>
        public object? Value
        {
            get
            {
                return IsMultiSelect ? ModelList : Model;
            }
            set => SetModelAsync(value);
        }
        /// <summary>
        /// Assigns the dynamic value to ModelList or Model according to the mode, runs the matching
        /// handler and re-renders. Any exception, including a runtime binder error when the value's
        /// type does not fit, is caught and ignored.
        /// </summary>
        private async Task SetModelAsync(dynamic? value)
        {
            try
            {
                if (IsMultiSelect)
                {
                    ModelList = value;
                    await HandleSelectedModelsListChanged();
                }
                else
                {
                    Model = value;
                    await HandleSelectedModelChanged();
                }
                StateHasChanged();
            }
            catch (Exception)
            {
            }
        }
        private void OnButtonClick(string text)
        {
            SelectionDialog.OpenSelection("");
        }
        /// <summary>
        /// Sets Model to null and empties ModelList in place regardless of mode, which also empties
        /// the list object the parent passed in. It then notifies through the handler for the
        /// current mode, and finally raises OnClear with this component as its argument.
        /// </summary>
        private async Task OnButtonClear(object sender)
        {
            Model = null;
            if (ModelList != null)
                ModelList?.Clear();
            if (IsMultiSelect)
                await HandleSelectedModelsListChanged();
            else
                await HandleSelectedModelChanged();
            if (OnClear.HasDelegate)
            {
                await OnClear.InvokeAsync(this);
            }
        }
        /// <summary>
        /// Copies the dialog's items into a new List. Cast throws InvalidCastException if an item
        /// is not an AppBaseEntity.
        /// </summary>
        private async Task OnMultipleSelection(System.Collections.IEnumerable selectedItems)
        {
            ModelList = selectedItems.Cast<AppBaseEntity>().ToList();
            await HandleSelectedModelsListChanged();

        }
        /// <summary>
        /// ModelListChanged is raised first; invoking an EventCallback that has no delegate does
        /// nothing. IdList is then rebuilt from the entities' Id values, after which IdListChanged
        /// and SelectedModelsListChanged are raised. Only at the end is a pending ShowSelection
        /// released.
        /// </summary>
        private async Task HandleSelectedModelsListChanged()
        {
            await ModelListChanged.InvokeAsync(ModelList);
            // A null ModelList (e.g. only IdList bound) yields an empty id list.
            IdList = ModelList?.Select(x => x.Id).ToList() ?? new List<Guid>();
            if (IdListChanged.HasDelegate)
            {
                await IdListChanged.InvokeAsync(IdList);
            }
            if (SelectedModelsListChanged.HasDelegate)
            {
                await SelectedModelsListChanged.InvokeAsync(ModelList);
            }
            _selectionTcs?.TrySetResult(true);
        }
        /// <summary>
        /// An item that is not an AppBaseEntity, null included, becomes a null Model. The handler
        /// then reports this as a cleared selection with Guid.Empty.
        /// </summary>
        private async Task OnSingleSelection(object? selectedItem)
        {
            Model = selectedItem as AppBaseEntity;
            await HandleSelectedModelChanged();
        }
        /// <summary>
        /// Id falls back to Guid.Empty when there is no model. IdChanged takes priority: IdNullable
        /// is only updated and raised when IdChanged has no handler, so binding both leaves
        /// IdNullable unchanged.
        /// </summary>
        private async Task HandleSelectedModelChanged()
        {
            await ModelChanged.InvokeAsync(Model);
            Id = Model?.Id ?? Guid.Empty;
            if (IdChanged.HasDelegate)
            {
                await IdChanged.InvokeAsync(Id);
            }
            else if (IdNullableChanged.HasDelegate)
            {
                IdNullable = Model?.Id;
                await IdNullableChanged.InvokeAsync(IdNullable);
            }
            if (SelectedModelChanged.HasDelegate)
            {
                await SelectedModelChanged.InvokeAsync(Model);
            }
            _selectionTcs?.TrySetResult(true);
        }

        /// <summary>
        /// Only the Enter key reacts. The text typed so far is passed to the dialog as its starting
        /// search text.
        /// </summary>
        private void OnKeyDown(KeyboardEventArgs e, string text)
        {
            if (e.Key == "Enter")
            {
                SelectionDialog.OpenSelection(text); // Wird nur ausgeführt, wenn Enter gedrückt wird
            }
        }
        /// <summary>
        /// Opens the dialog with an empty search and waits until a selection handler completes the
        /// source. Each call replaces any earlier source, so only the most recent caller is
        /// released.
        /// </summary>
        public async Task ShowSelection()
        {
            _selectionTcs = new TaskCompletionSource<bool>();
            SelectionDialog.OpenSelection("");
            await _selectionTcs.Task;
        }

        /// <summary>
        /// The sequence numbers are constants from 0 to 22, as Blazor's render diffing expects. The
        /// button edit gets the layout and state parameters, the computed Text and three callbacks.
        /// The dialog gets the display mode, the search kind, LabelText as its title, the two
        /// selection callbacks and the current mode.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxButtonEdit>(0);
            builder.AddComponentParameter(1, "LabelText", LabelText);
            builder.AddComponentParameter(2, "ColSpanMd", ColSpanMd);
            builder.AddComponentParameter(3, "ColSpanLg", ColSpanLg);
            builder.AddComponentParameter(4, "ColSpanXl", ColSpanXl);
            builder.AddComponentParameter(5, "ColSpanXxl", ColSpanXxl);
            builder.AddComponentParameter(6, "Enabled", Enabled);
            builder.AddComponentParameter(7, "Visible", Visible);
            builder.AddComponentParameter(8, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(9, "IsForm", IsForm);
            builder.AddComponentParameter(10, "Text", Text);
            // The edit control reports a tuple of key event and current text, which is unpacked
            // here into OnKeyDown's two arguments.
            builder.AddComponentParameter(11, "OnKeyDown",
                EventCallback.Factory.Create<(KeyboardEventArgs, string)>(this, x => OnKeyDown(x.Item1, x.Item2)));
            builder.AddComponentParameter(12, "OnButtonClick",
                EventCallback.Factory.Create<string>(this, new Action<string>(OnButtonClick)));
            builder.AddComponentParameter(13, "OnButtonClear",
                EventCallback.Factory.Create(this, new Func<object, Task>(OnButtonClear)));
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n\r\n");
            builder.OpenComponent<SelectionDialog>(15);
            builder.AddComponentParameter(16, "DisplayMode", DisplayMode);
            builder.AddComponentParameter(17, "SearchKind", SearchKind);
            builder.AddComponentParameter(18, "Title", LabelText);
            builder.AddComponentParameter(19, "OnMultipleSelection",
                EventCallback.Factory.Create<System.Collections.IEnumerable>(this, new Func<System.Collections.IEnumerable, Task>(OnMultipleSelection)));
            builder.AddComponentParameter(20, "OnSingleSelection",
                EventCallback.Factory.Create<object>(this, new Func<object, Task>(OnSingleSelection)));
            builder.AddComponentParameter(21, "IsMultiSelect", IsMultiSelect);
            // Stores the rendered dialog instance so that button clicks, Enter and ShowSelection
            // can call OpenSelection on it.
            builder.AddComponentReferenceCapture(22, value => SelectionDialog = (SelectionDialog)value);
            builder.CloseComponent();
        }
    }
}
