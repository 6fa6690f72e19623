/*
 * Wraps a WebFilePerview. The child is created in the render tree, captured by reference, and then
 * initialized after rendering with the owner's Id and class name.
 */
using Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace WebCommon.Components.Reusable
{
    /// <summary>The files attached to a record: the file gallery of the owner (its Id and class name), editable.</summary>
    public class WebAttachments : ComponentBase
    {
        WebFilePerview gallery;
        Guid shown;
        [Parameter] public AppBaseEntity OwnerClass { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The gallery reference exists only after the first render. Shown starts as
            // Guid.Empty, so an owner whose Id is empty never loads, and the same owner never
            // loads twice.
            if (gallery == null || OwnerClass == null || OwnerClass.Id == shown) return;
            shown = OwnerClass.Id;
            await gallery.Initialize(OwnerClass.Id, OwnerClass.GetType().Name);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<WebFilePerview>(0);
            // Editing is switched off only when the owner's Id is Guid.Empty; a null owner also
            // yields true.
            b.AddComponentParameter(1, "AllowEdit", OwnerClass?.Id != Guid.Empty);
            b.AddComponentReferenceCapture(2, r => gallery = (WebFilePerview)r);
            b.CloseComponent();
        }
    }
}
