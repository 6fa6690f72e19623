/*
 * A Blazor component that shows the contacts of one customer/supplier in a DevExpress grid, with
 * Refresh, Add, Edit and Delete buttons above it. The grid binds straight to
 * CustomerSupplier.ContactList, which _fdm fills on initialization and on refresh. Add persists
 * the whole record through _fdm and reloads it, while Edit and Delete only change the in-memory
 * list. Each button handler catches exceptions and shows them in the shared message box. Edit and
 * Delete read the focused row through the grid reference captured while rendering.
 */
using Data.VO.Commons;
using FDM.Accounts;
using DevExpress.Blazor;
using DevExpress.Printing.Native;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebCommon.Components.Dialog;
using WebCommon.Services.Components;
using WebControls.Controls;

namespace WebCommon.Components.Reusable
{
    public class WebContactList : ComponentBase
    {
        private CustomerSupplierFDM _fdm = new CustomerSupplierFDM();

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is null until the grid has
        /// rendered once.
        /// </summary>
        private IGrid Grid;

        /// <summary>
        /// Required: the component reads and mutates its ContactList directly.
        /// </summary>
        [Parameter]
        public Data.VO.Accounts.CustomerSupplierVO CustomerSupplier { get; set; } = null!;

        [Inject]
        private CommonUIComponentsService commonUIComponentsService { get; set; } = null!;
        /// <summary>
        /// Dialog and message box are shared instances owned by the injected service, not by this
        /// component.
        /// </summary>
        private WebContactDialog ContactDialog => commonUIComponentsService.ContactDialog;
        private WebDxMessageBox MessageBox => commonUIComponentsService.MessageBox;

        /// <summary>
        /// Errors are shown instead of thrown, so the component still renders after a failed load.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try { await _fdm.getCustSuppContact(CustomerSupplier); }
            catch (Exception ex) { MessageBox.ShowException(ex, "Error"); }
        }

        /// <summary>
        /// Exceptions are not caught here; AddContact relies on its own try block, while the
        /// Refresh button calls this through RefreshContacts.
        /// </summary>
        public async Task dgSearch()
        {
            await _fdm.getCustSuppContact(CustomerSupplier);
        }

        private async Task RefreshContacts()
        {
            try { await dgSearch(); }
            catch (Exception ex) { MessageBox.ShowException(ex, "Error"); }
        }

        private async Task AddContact()
        {
            try
            {
                // Passing null opens the dialog for a new contact; any result that is not a
                // ContactVO, including null, leaves the list untouched.
                if (await ContactDialog.ShowPopUp(null) is not ContactVO contact)
                    return;
                // The contact is linked back to its owner before being added, then the whole
                // customer/supplier is persisted and reloaded.
                contact.CustomerSupplier = CustomerSupplier;
                CustomerSupplier.ContactList.Add(contact); await _fdm.Persist(CustomerSupplier, false);
                await dgSearch();
            }
            catch (Exception ex) { MessageBox.ShowException(ex, "Error"); }
        }

        private async Task EditContact()
        {
            try
            {
                // A negative focused index means no row is focused, so there is nothing to edit.
                if (Grid.GetFocusedRowIndex() < 0)
                    return;

                if (Grid.GetDataItem(Grid.GetFocusedRowIndex()) is not ContactVO contact)
                    return; 

                if (await ContactDialog.ShowPopUp(contact) is not ContactVO contactEdit)
                    return;
                
                //quebra de pereferencia.
                var index = CustomerSupplier.ContactList.IndexOf(contact);
                // IndexOf uses the list's equality check to find the original row; if it is no
                // longer in the list (index -1), the edited copy is discarded. The replacement is
                // not persisted here.
                if (index >= 0)
                {
                    CustomerSupplier.ContactList[index] = contactEdit;
                }
            }
            catch (Exception ex) { MessageBox.ShowException(ex, "Error"); }
        }

        private async Task DeleteContact()
        {
            try
            {
                if (Grid.GetFocusedRowIndex() < 0)
                    return;

                if (Grid.GetDataItem(Grid.GetFocusedRowIndex()) is not ContactVO contact)
                    return;

                // Remove drops the first matching item only in memory; nothing is sent to _fdm.
                CustomerSupplier.ContactList.Remove(contact);
            }
            catch (Exception ex) { MessageBox.ShowException(ex, "Error"); }
        }

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match nodes between
        /// renders; helpers open regions so their own numbering can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "component-container flex-column w-100");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "buttons-group m-2");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex flex-row flex-wrap");

            // Each button gets its own region number (6 to 9), keeping their inner sequence
            // numbers from clashing.
            AddButton(builder, 6, ButtonRenderStyle.Secondary, ButtonRenderStyleMode.Outline, RefreshContacts, Data.Localization.Resources.Refresh, "fa-solid fa-arrows-rotate");
            AddButton(builder, 7, ButtonRenderStyle.Primary, null, AddContact, Data.Localization.Resources.Add, "fa-solid fa-plus");
            AddButton(builder, 8, ButtonRenderStyle.Info, null, EditContact, Data.Localization.Resources.Edit, "fa-solid fa-pen-to-square");
            AddButton(builder, 9, ButtonRenderStyle.Danger, null, DeleteContact, Data.Localization.Resources.Delete, "fa-regular fa-trash-can");

            // These three closes end the flex row, the button group and the outer container, so
            // the grid renders after the container div rather than inside it.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<DxGrid>(10);
            // The list instance itself is passed, so in-place edits and removals show on the next
            // render.
            builder.AddComponentParameter(11, "Data", CustomerSupplier.ContactList);
            builder.AddComponentParameter(12, "FocusedRowEnabled", true);
            builder.AddComponentParameter(13, "SelectionMode", GridSelectionMode.Single);
            // Column numbers 0 to 4 belong to the fragment's own builder, not to this one.
            builder.AddAttribute(14, "Columns", (RenderFragment)(columns =>
            {
                AddColumn(columns, 0, "Name", Data.Localization.Resources.Name);
                AddColumn(columns, 1, "LandPhone", Data.Localization.Resources.LandPhone);
                AddColumn(columns, 2, "CellPhone", Data.Localization.Resources.CellPhone);
                AddColumn(columns, 3, "Fax", Data.Localization.Resources.Fax);
                AddColumn(columns, 4, "Email", Data.Localization.Resources.Email);
            }));
            // The DxGrid instance is stored through its IGrid interface for the focused-row calls.
            builder.AddComponentReferenceCapture(15, value => Grid = (DxGrid)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Creating the callback with this as receiver makes the component re-render after the
        /// handler's task completes. RenderStyleMode is only set when a value is given, leaving
        /// DxButton's own default otherwise.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int region, ButtonRenderStyle style, ButtonRenderStyleMode? styleMode, Func<Task> onClick, string text, string iconCssClass)
        {
            builder.OpenRegion(region);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "me-2 mb-2");
            builder.OpenComponent<DxButton>(2);
            builder.AddComponentParameter(3, "RenderStyle", style);
            if (styleMode.HasValue)
                builder.AddComponentParameter(4, "RenderStyleMode", styleMode.Value);
            builder.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(6, "Text", text);
            builder.AddComponentParameter(7, "IconCssClass", iconCssClass);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// FieldName must match a ContactVO property name; the caption is the localized header
        /// text.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int region, string fieldName, string caption)
        {
            builder.OpenRegion(region);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
