/*
 * Renders a button-edit field together with a selection modal for entities of type T, and reports
 * the chosen item or items back to the parent through several two-way binding callbacks.
 * BuildRenderTree places a WebDxButtonEdit whose key, button and clear callbacks drive the
 * SelectionModal, which is captured by reference. The modal answers through OnSingleSelection or
 * OnMultipleSelection, and these fan out to the model, id and list callbacks. Multi-select mode is
 * not passed in but inferred from which list callbacks are bound. ShowSelection lets callers await
 * a selection through a TaskCompletionSource that the change handlers complete.
 */
using DevExpress.Blazor;
using DevExpress.Blazor.Internal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Text.Json;
using WebControls.Controls;
using WebCommon.Controls;
using Data;

namespace WebCommon.Controls
{
    public class WebDxButtonSelect<T>:ComponentBase, IWebDxButtonSelect  
        where T : AppBaseEntity, new()
    {

        /// <summary>
        /// The field is forced disabled when the search kind matches the signed-in user's own
        /// scope. That means a branch search for a user who has a branch, or a hospital, doctor or
        /// pharmacy search for an online user of that same kind. Any exception while reading the
        /// session users is swallowed, and the field then stays enabled.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
		  
			
			try
			{
				if ((SearchKind == Data.VO.Commons.SearchKinds.branch && Data.CommonMethods.UserSessionManager.CurrentUser.Branch != null) ||
					(SearchKind == Data.VO.Commons.SearchKinds.Hospital && Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind == Data.VO.Online.OnlineUserVO.OnlineUserKind.Hospital) ||
					(SearchKind == Data.VO.Commons.SearchKinds.Doctor && Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind == Data.VO.Online.OnlineUserVO.OnlineUserKind.Doctor) ||
					(SearchKind == Data.VO.Commons.SearchKinds.Pharmacy && Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind == Data.VO.Online.OnlineUserVO.OnlineUserKind.Pharmacy))
				{
					// ForceDisabled is only set here and never reset; through EffectiveEnabled it
					// overrides the Enabled parameter.
					ForceDisabled = true;
				} 
			}
			catch(Exception ex)
			{

			}
		    
	
	}

        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so it is null until the component
        /// has rendered once.
        /// </summary>
        private  SelectionModal<T> SelectionModal;

        /// <summary>
        /// Created by ShowSelection and completed by either change handler. TrySetResult makes
        /// repeat completions on an already finished source do nothing.
        /// </summary>
        private TaskCompletionSource<bool> _selectionTcs;
        private string DisplayText;
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string LabelText { get; set; } = "";
        [Parameter] public bool IsForm { get; set; } = true;
        [Parameter] public int ColSpanMd { get; set; }
        [Parameter] public int ColSpanLg { get; set; }
        [Parameter] public int ColSpanXl { get; set; }
        [Parameter] public int ColSpanXxl { get; set; }
        [Parameter] public SelectionModal<T>.DisplayModes DisplayMode{get;set; }
        [Parameter] public Data.VO.Commons.SearchKinds SearchKind{get;set; }
        /// <summary>
        /// The getter reads which callbacks are bound, so a value passed for IsMultiSelect has no
        /// effect. For example, binding only IdList makes this true even when ModelList is null.
        /// </summary>
        [Parameter] public bool IsMultiSelect
        {
            get
            {
                return this.ModelListChanged.HasDelegate || this.IdListChanged.HasDelegate;
            }
            set
            {
                 // Do nothing, IsMultiSelect is determined by the presence of ModelListChanged or IdListChanged
            }
            
        }
        private string Text
        {
            get
            {
                // For example, names "A", null, "" and "B" display as "A, B", because null items
                // and empty names are dropped. In single mode the text is Model's Name, or empty
                // when Model is null.
                if (IsMultiSelect)
                    return ModelList != null && ModelList.Any()
                        ? string.Join(", ", ModelList.Select(x => x?.Name).Where(n => !string.IsNullOrEmpty(n)))
                        : string.Empty;
                return Model?.Name ?? string.Empty;
            }
            set
            {
                DisplayText = value;
            }
        }

        [Parameter] public T Model { get; set; }
        [Parameter] public EventCallback<T> ModelChanged { get; set; }

        [Parameter] public Guid Id { get; set; }
        [Parameter] public EventCallback<Guid> IdChanged { get; set; }

        [Parameter] public Guid? IdNullable { get; set; }
        [Parameter] public EventCallback<Guid?> IdNullableChanged { get; set; }

        [Parameter] public IList<T> ModelList { get; set; }
        [Parameter] public EventCallback<IList<T>> ModelListChanged { get; set; }

        [Parameter] public IList<Guid> IdList { get; set; }
        [Parameter] public EventCallback<IList<Guid>> IdListChanged { get; set; }

        [Parameter] public EventCallback<T> SelectedModelChanged { get; set; }
        [Parameter] public EventCallback<IList<T>> SelectedModelsListChanged { get; set; }

        [Parameter] public EventCallback OnClear { get; set; }

        private bool ForceDisabled { get; set; }

        private bool EffectiveEnabled => !ForceDisabled && Enabled;

        /// <summary>
        /// The setter starts SetModelAsync without awaiting it, so it returns before the parent
        /// callbacks have run.
        /// </summary>
        object IWebDxButtonSelect.Value
        {
           
            get
            {
                return IsMultiSelect ? ModelList : Model;
            }
            set
            {
                
                _ = SetModelAsync(value);
            }
        }

        private async Task SetModelAsync(object value)
        {
			try
			{
			

                // A value of the wrong type makes the cast throw before anything is assigned. That
                // exception, like any thrown by the callbacks, is caught below, and
                // StateHasChanged is then skipped.
                if (IsMultiSelect)
                {
                    ModelList = (IList<T>)value;
                    await HandleSelectedModelsListChanged();
                }
                else
                {
                    
                    Model = (T)value;
                    await HandleSelectedModelChanged();
                }

               

                // Re-renders so Text reflects the value set through the interface.
                StateHasChanged();
            }
            catch( Exception ex)
            {

            }
            
        }
        /// <summary>
        /// Unlike OnKeyDown, the button always opens the modal with an empty search string.
        /// </summary>
        private void OnButtonClick(string text)
        {
            // text لزوما همان مقداری که سرچ می کنیم نبست باید از ابتدای این فیلد خوانده شود
            this.SelectionModal.OpenSelection("");
        }

        private async Task OnButtonClear(object sender)
        {
            
            T oldInstance = Model;
            Model = null;
            // The bound list is emptied in place rather than replaced, so the same list object is
            // then passed to the list callbacks.
            if(ModelList != null) ModelList.Clear();
            if (IsMultiSelect)
            {
               
                await HandleSelectedModelsListChanged();
            }
            else
            {
                await HandleSelectedModelChanged();
            }
            if (this.OnClear.HasDelegate)
            {
                // The handler receives this component as its argument.
                await this.OnClear.InvokeAsync(this);
            }
        }

        private async Task OnMultipleSelection(IList<T> selectedItems)
        {
            ModelList = selectedItems;
            await HandleSelectedModelsListChanged();
        }

        private async Task HandleSelectedModelsListChanged()
        {
            // Invoked without a HasDelegate check, since invoking an unbound EventCallback does
            // nothing.
            await this.ModelListChanged.InvokeAsync(ModelList);

            // Ids are rebuilt from the current list; a null list gives an empty IdList, and items
            // with ids g1 and g2 give [g1, g2].
            IdList = ModelList?.Select(x => x.Id).ToList() ?? new List<Guid>();
            if (this.IdListChanged.HasDelegate)
            {
                await this.IdListChanged.InvokeAsync(IdList);
            }

            if (this.SelectedModelsListChanged.HasDelegate)
            {
                await this.SelectedModelsListChanged.InvokeAsync(ModelList);
            }

            // Releases a pending ShowSelection call, if there is one.
            _selectionTcs?.TrySetResult(true);
        }

        private async Task OnSingleSelection(T selectedItem)
        {
            Model = selectedItem;
            await HandleSelectedModelChanged();
        }

        private async Task HandleSelectedModelChanged()
        {
            
            // Model is reported first, then the id forms, then SelectedModelChanged, so the parent
            // sees the model before the id changes.
            await this.ModelChanged.InvokeAsync(Model);

            // A cleared model gives Guid.Empty here but null for IdNullable.
            Id = Model?.Id ?? Guid.Empty;
            // IdChanged wins: IdNullableChanged is notified only when IdChanged is unbound, and
            // IdNullable is only refreshed in that case.
            if (this.IdChanged.HasDelegate)
            {
                await this.IdChanged.InvokeAsync(Id);
            }
            else if (this.IdNullableChanged.HasDelegate)
            {
                IdNullable = Model?.Id;
                await this.IdNullableChanged.InvokeAsync(IdNullable);
            }

            if (SelectedModelChanged.HasDelegate)
            {
                await this.SelectedModelChanged.InvokeAsync(Model);
            }

            _selectionTcs?.TrySetResult(true);
        }

        /// <summary>
        /// Only Enter opens the modal, and the typed text is handed to it as the starting search.
        /// </summary>
        private void OnKeyDown(KeyboardEventArgs e, string text)
        {
            if (e.Key == "Enter")
            {
                    this.SelectionModal.OpenSelection(text);
            }
        }

        /// <summary>
        /// The returned task finishes only when one of the change handlers runs, whether from a
        /// selection or from clearing. A new source replaces any earlier one, so an earlier waiter
        /// is no longer completed.
        /// </summary>
        public async Task ShowSelection()
        {
            _selectionTcs = new TaskCompletionSource<bool>();
            SelectionModal.OpenSelection("");
            await _selectionTcs.Task; // Wait until user finishes selection
        }

        /// <summary>
        /// Sequence numbers 0 to 22 are fixed literals, as Blazor diffing needs. The button edit
        /// receives EffectiveEnabled rather than Enabled, and the modal reuses LabelText as its
        /// title.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxButtonEdit>(0);
            builder.AddComponentParameter(1, "LabelText", LabelText);
            builder.AddComponentParameter(2, "ColSpanMd", ColSpanMd);
            builder.AddComponentParameter(3, "ColSpanLg", ColSpanLg);
            builder.AddComponentParameter(4, "ColSpanXl", ColSpanXl);
            builder.AddComponentParameter(5, "ColSpanXxl", ColSpanXxl);
            builder.AddComponentParameter(6, "Enabled", EffectiveEnabled);
            builder.AddComponentParameter(7, "Visible", Visible);
            builder.AddComponentParameter(8, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(9, "IsForm", IsForm);
            builder.AddComponentParameter(10, "Text", Text);
            // The button edit reports a key event together with the current text as a tuple, which
            // is unpacked into OnKeyDown.
            builder.AddComponentParameter(11, "OnKeyDown",
                EventCallback.Factory.Create<(KeyboardEventArgs, string)>(this,
                    new Action<(KeyboardEventArgs, string)>(x => OnKeyDown(x.Item1, x.Item2))));
            builder.AddComponentParameter(12, "OnButtonClick",
                EventCallback.Factory.Create<string>(this, new Action<string>(OnButtonClick)));
            builder.AddComponentParameter(13, "OnButtonClear",
                EventCallback.Factory.Create(this, new Func<object, Task>(OnButtonClear)));
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n\r\n");
            builder.OpenComponent<SelectionModal<T>>(15);
            builder.AddComponentParameter(16, "DisplayMode", DisplayMode);
            builder.AddComponentParameter(17, "SearchKind", SearchKind);
            builder.AddComponentParameter(18, "Title", LabelText);
            builder.AddComponentParameter(19, "OnMultipleSelection",
                EventCallback.Factory.Create<IList<T>>(this, new Func<IList<T>, Task>(OnMultipleSelection)));
            builder.AddComponentParameter(20, "OnSingleSelection",
                EventCallback.Factory.Create<T>(this, new Func<T, Task>(OnSingleSelection)));
            // The modal gets the same inferred mode, so it calls back through OnMultipleSelection
            // or OnSingleSelection to match.
            builder.AddComponentParameter(21, "IsMultiSelect", IsMultiSelect);
            // Captures the modal instance that OnButtonClick, OnKeyDown and ShowSelection call
            // OpenSelection on.
            builder.AddComponentReferenceCapture(22, value => this.SelectionModal = (SelectionModal<T>)value);
            builder.CloseComponent();
        }
    }
}
