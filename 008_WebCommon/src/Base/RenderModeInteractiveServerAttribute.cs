using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace WebCommon.Base
{
    /// <summary>A page rendered interactively on the server, prerendered or not.</summary>
    public sealed class RenderModeInteractiveServerAttribute(bool prerender = true) : RenderModeAttribute
    {
        public override IComponentRenderMode Mode { get; } = new InteractiveServerRenderMode(prerender);
    }
}
