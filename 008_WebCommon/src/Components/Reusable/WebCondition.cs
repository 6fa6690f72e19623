/*
 * Renders one memo and one Remove button for each condition, then an Add button. Add and Remove
 * change the bound list in place and then pass it back through ConditionListChanged. Notes are
 * written straight into each ConditionVO.
 */
using Data.VO.Commons;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using WebControls.Controls;

namespace WebCommon.Components.Reusable
{
    /// <summary>The conditions of a contract in their order, a note each: a condition is added at the end or
    /// removed, in the list itself, which ConditionListChanged hands back (a new list when there was none).</summary>
    public class WebCondition : ComponentBase
    {
        [Parameter] public IList<ConditionVO> ConditionList { get; set; }
        [Parameter] public EventCallback<IList<ConditionVO>> ConditionListChanged { get; set; }

        Task Add()
        {
            ConditionList ??= new List<ConditionVO>();
            // The new condition takes the count before it is added plus one: with two conditions,
            // it gets ItemSequence 3.
            ConditionList.Add(new ConditionVO { ItemSequence = ConditionList.Count + 1 });
            return ConditionListChanged.InvokeAsync(ConditionList);
        }

        Task Remove(ConditionVO condition)
        {
            // The remaining conditions keep their ItemSequence values; only the on-screen labels
            // below renumber.
            ConditionList.Remove(condition);
            return ConditionListChanged.InvokeAsync(ConditionList);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<DxFormLayout>(0);
            b.AddComponentParameter(1, "ChildContent", (RenderFragment)(layout =>
            {
                // Labels count by position, not by ItemSequence. After the second of three is
                // removed, the labels read 1 and 2.
                var number = 0;
                foreach (var condition in ConditionList ?? [])
                {
                    layout.OpenComponent<WebDxMemo>(0);
                    // The memo and the button of a condition are siblings, so the button gets the
                    // tuple key (condition, "remove") to keep the keys unique. Keying on the
                    // condition keeps each editor attached to its condition when one is removed.
                    layout.SetKey(condition);
                    layout.AddComponentParameter(1, "LabelText", (++number).ToString());
                    layout.AddComponentParameter(2, "ColSpanMd", 10);
                    layout.AddComponentParameter(3, "Text", condition.Note);
                    // The note is written into the condition object directly, and
                    // ConditionListChanged is not raised.
                    layout.AddComponentParameter(4, "TextChanged", EventCallback.Factory.Create<string>(this, text => condition.Note = text));
                    layout.CloseComponent();
                    layout.OpenComponent<DxButton>(5);
                    layout.SetKey((condition, "remove"));
                    layout.AddComponentParameter(6, "Text", "Remove");
                    layout.AddComponentParameter(7, "RenderStyle", ButtonRenderStyle.Danger);
                    layout.AddComponentParameter(8, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Remove(condition)));
                    layout.CloseComponent();
                }
                layout.OpenComponent<DxButton>(9);
                layout.AddComponentParameter(10, "Text", "Add");
                layout.AddComponentParameter(11, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Add));
                layout.CloseComponent();
            }));
            b.CloseComponent();
        }
    }
}
