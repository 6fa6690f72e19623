/*
 * Imitates a tree view and an accordion with plain list markup: the tree keeps its expanded and
 * selected nodes by key and rebuilds its node list whenever parameters, the mapping or a declared
 * node change, while the accordion keeps its expanded and selected items by reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    public interface ITreeViewNodeInfo
    {
        string Text { get; }
        object DataItem { get; }
        ITreeViewNodeInfo Parent { get; }
        IEnumerable<ITreeViewNodeInfo> Children { get; }
    }

    sealed class TreeNode : ITreeViewNodeInfo
    {
        public string Text { get; set; }
        public object DataItem { get; set; }
        public object Key { get; set; }
        public string NavigateUrl, IconCssClass, CssClass, Target;
        public TreeNode ParentNode;
        public readonly List<TreeNode> Nodes = new();
        public ITreeViewNodeInfo Parent => ParentNode;
        public IEnumerable<ITreeViewNodeInfo> Children => Nodes;
        public IEnumerable<TreeNode> Self() => Nodes.SelectMany(n => n.Self()).Prepend(this);
    }

    public class TreeViewNodeEventArgs { public ITreeViewNodeInfo NodeInfo { get; internal set; } }
    public class TreeViewNodeClickEventArgs : TreeViewNodeEventArgs { }

    /// <summary>A tree of nodes, declared as DxTreeViewNode's or built from a flat Data list with a
    /// DxTreeViewDataMapping (a node's parent is the item whose Key equals its ParentKey). A click on
    /// a node selects it (AllowSelectNodes), raises NodeClick and expands or collapses it; the filter
    /// panel shows the nodes whose text contains the filter, with their parents.</summary>
    public class DxTreeView : DxComponent
    {
        [Parameter] public object Data { get; set; }
        [Parameter] public RenderFragment DataMappings { get; set; }
        [Parameter] public RenderFragment Nodes { get; set; }
        [Parameter] public bool AllowSelectNodes { get; set; }
        [Parameter] public bool ShowFilterPanel { get; set; }
        [Parameter] public string FilterString { get; set; }
        [Parameter] public EventCallback<string> FilterStringChanged { get; set; }
        [Parameter] public int FilterMinLength { get; set; }
        /// <summary>
        /// NodeExpandCollapseAction and AnimationType are never read in this stub, so a click on
        /// any node with children toggles it and nothing is animated, whereas the DevExpress tree
        /// view lets the action choose how nodes expand and animates the change.
        /// </summary>
        [Parameter] public TreeViewNodeExpandCollapseAction NodeExpandCollapseAction { get; set; }
        [Parameter] public LayoutAnimationType AnimationType { get; set; }
        [Parameter] public EventCallback<TreeViewNodeEventArgs> SelectionChanged { get; set; }
        [Parameter] public EventCallback<TreeViewNodeClickEventArgs> NodeClick { get; set; }
        [Parameter] public Action<TreeViewNodeEventArgs> AfterExpand { get; set; }

        internal DxTreeViewDataMapping Mapping { get; set; }
        internal readonly List<TreeNode> staticRoots = new();
        readonly HashSet<object> expanded = new();
        object selected;
        List<TreeNode> roots;

        internal void Refresh() { roots = null; StateHasChanged(); }
        protected override void OnParametersSet() => roots = null;

        List<TreeNode> Roots => roots ??= Data == null || Mapping == null ? staticRoots : Build();

        List<TreeNode> Build()
        {
            var nodes = DxData.Items(Data).Select(i => new TreeNode
            {
                DataItem = i, Key = DxData.Get(i, Mapping.Key) ?? i, Text = DxData.Format(DxData.Get(i, Mapping.Text), null),
            }).ToList();
            var byKey = nodes.GroupBy(n => n.Key).ToDictionary(g => g.Key, g => g.First());
            var result = new List<TreeNode>();
            foreach (var n in nodes)
            {
                var parentKey = Mapping.ParentKey == null ? null : DxData.Get(n.DataItem, Mapping.ParentKey);
                if (parentKey != null && byKey.TryGetValue(parentKey, out var p) && p != n && !p.Self().Contains(n) && !n.Self().Contains(p))
                { n.ParentNode = p; p.Nodes.Add(n); }
                else result.Add(n);
            }
            return result;
        }

        IEnumerable<TreeNode> All => Roots.SelectMany(r => r.Self());
        static object KeyOf(TreeNode n) => n.Key ?? n;

        public IEnumerable<ITreeViewNodeInfo> GetNodesInfo(Func<ITreeViewNodeInfo, bool> predicate) => All.Where(n => predicate(n)).ToList();
        public void ExpandAll() { foreach (var n in All) expanded.Add(KeyOf(n)); StateHasChanged(); }
        public void CollapseAll() { expanded.Clear(); StateHasChanged(); }

        public void SetNodeExpanded(Func<ITreeViewNodeInfo, bool> predicate, bool expand)
        {
            foreach (var n in All.Where(n => predicate(n)).ToList()) { if (expand) expanded.Add(KeyOf(n)); else expanded.Remove(KeyOf(n)); }
            StateHasChanged();
        }

        public void ExpandToNode(Func<ITreeViewNodeInfo, bool> predicate)
        {
            foreach (var n in All.Where(n => predicate(n)).ToList())
                for (var p = n.ParentNode; p != null; p = p.ParentNode) expanded.Add(KeyOf(p));
            StateHasChanged();
        }

        public void SelectNode(Func<ITreeViewNodeInfo, bool> predicate)
        {
            var n = All.FirstOrDefault(n => predicate(n));
            if (n == null) return;
            selected = KeyOf(n);
            for (var p = n.ParentNode; p != null; p = p.ParentNode) expanded.Add(KeyOf(p));
            StateHasChanged();
        }

        async Task Clicked(TreeNode n)
        {
            if (AllowSelectNodes && !Equals(selected, KeyOf(n)))
            {
                selected = KeyOf(n);
                await SelectionChanged.InvokeAsync(new TreeViewNodeEventArgs { NodeInfo = n });
            }
            await NodeClick.InvokeAsync(new TreeViewNodeClickEventArgs { NodeInfo = n });
            if (n.Nodes.Count > 0) Toggle(n);
        }

        void Toggle(TreeNode n)
        {
            if (expanded.Remove(KeyOf(n))) return;
            expanded.Add(KeyOf(n));
            AfterExpand?.Invoke(new TreeViewNodeEventArgs { NodeInfo = n });
        }

        string Filter => FilterString?.Length >= Math.Max(1, FilterMinLength) ? FilterString : null;
        bool Shown(TreeNode n) => Filter == null || n.Self().Any(x => x.Text?.Contains(Filter, StringComparison.CurrentCultureIgnoreCase) == true);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "dx-treeview");
            DxData.Cascade<DxTreeView>(b, this, c => { c.AddContent(0, DataMappings); c.AddContent(1, Nodes); });
            if (ShowFilterPanel)
            {
                b.OpenElement(8, "input");
                b.AddAttribute(9, "type", "search");
                b.AddAttribute(10, "class", "form-control form-control-sm mb-1");
                b.AddAttribute(11, "value", FilterString);
                b.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async e => { FilterString = e.Value as string; await FilterStringChanged.InvokeAsync(FilterString); }));
                b.CloseElement();
            }
            RenderNodes(b, Roots, 0);
            b.CloseElement();
        }

        void RenderNodes(RenderTreeBuilder b, List<TreeNode> nodes, int level)
        {
            b.OpenElement(20, "ul");
            b.AddAttribute(21, "class", "list-unstyled mb-0");
            foreach (var n in nodes.Where(Shown))
            {
                b.OpenElement(22, "li");
                b.OpenElement(23, "div");
                b.AddAttribute(24, "class", string.Join(" ", "d-flex align-items-center", Equals(selected, KeyOf(n)) ? "bg-primary text-white" : null, n.CssClass));
                b.AddAttribute(25, "style", $"padding-left:{level}em");
                if (n.Nodes.Count > 0)
                    Button(b, expanded.Contains(KeyOf(n)) || Filter != null ? "▾" : "▸", EventCallback.Factory.Create(this, () => Toggle(n)), "btn btn-sm btn-link p-0 me-1");
                if (n.IconCssClass != null) b.AddMarkupContent(26, $"<span class=\"{n.IconCssClass} me-1\"></span>");
                b.OpenElement(27, n.NavigateUrl != null ? "a" : "span");
                b.AddAttribute(28, "href", n.NavigateUrl);
                b.AddAttribute(29, "target", n.Target);
                b.AddAttribute(30, "role", "button");
                b.AddAttribute(31, "onclick", EventCallback.Factory.Create(this, () => Clicked(n)));
                b.AddContent(32, n.Text);
                b.CloseElement();
                b.CloseElement();
                if (n.Nodes.Count > 0 && (expanded.Contains(KeyOf(n)) || Filter != null)) RenderNodes(b, n.Nodes, level + 1);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Field names of a DxTreeView's data items: Text, Key and ParentKey.</summary>
    public class DxTreeViewDataMapping : ComponentBase
    {
        [CascadingParameter] internal DxTreeView Tree { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string Key { get; set; }
        [Parameter] public string ParentKey { get; set; }

        protected override void OnParametersSet()
        {
            if (Tree == null || Tree.Mapping == this) return;
            Tree.Mapping = this;
            Tree.Refresh();
        }
    }

    /// <summary>A declared node of a DxTreeView; its Nodes are its children.</summary>
    public class DxTreeViewNode : ComponentBase, IDisposable
    {
        [CascadingParameter] internal DxTreeView Tree { get; set; }
        [CascadingParameter] internal DxTreeViewNode ParentNode { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string NavigateUrl { get; set; }
        [Parameter] public string IconCssClass { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string Target { get; set; }
        [Parameter] public RenderFragment Nodes { get; set; }
        readonly TreeNode node = new();

        List<TreeNode> Siblings => ParentNode?.node.Nodes ?? Tree?.staticRoots;

        protected override void OnInitialized()
        {
            node.ParentNode = ParentNode?.node;
            Siblings?.Add(node);
        }

        protected override void OnParametersSet()
        {
            var changed = (node.Text, node.NavigateUrl, node.IconCssClass, node.CssClass, node.Target) != (Text, NavigateUrl, IconCssClass, CssClass, Target);
            (node.Text, node.NavigateUrl, node.IconCssClass, node.CssClass, node.Target) = (Text, NavigateUrl, IconCssClass, CssClass, Target);
            if (changed) Tree?.Refresh();
        }

        public void Dispose()
        {
            Siblings?.Remove(node);
            Tree?.Refresh();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            DxData.Cascade<DxTreeViewNode>(b, this, Nodes);
        }
    }

    public interface IAccordionItemInfo
    {
        object DataItem { get; }
        string Text { get; }
        bool HasChildren { get; }
        bool Expanded { get; }
    }

    sealed class AccordionItemInfo : IAccordionItemInfo
    {
        public object DataItem { get; init; }
        public string Text { get; init; }
        public bool HasChildren { get; init; }
        public bool Expanded { get; init; }
    }

    public class AccordionSelectionChangedEventArgs
    {
        public IEnumerable<IAccordionItemInfo> SelectedItems { get; internal set; }
    }

    /// <summary>Collapsible items: declared DxAccordionItem's, or Data's items with their children
    /// (the DxAccordionDataMapping's Children field). A header click expands the item (one at a time
    /// per level unless ExpandMode is Multiple) and selects it.</summary>
    public class DxAccordion : DxComponent
    {
        [Parameter] public object Data { get; set; }
        [Parameter] public RenderFragment DataMappings { get; set; }
        [Parameter] public RenderFragment Items { get; set; }
        [Parameter] public RenderFragment<IAccordionItemInfo> ItemHeaderTextTemplate { get; set; }
        [Parameter] public RenderFragment<IAccordionItemInfo> ItemContentTemplate { get; set; }
        [Parameter] public AccordionExpandMode ExpandMode { get; set; }
        /// <summary>
        /// ExpandCollapseAction, AnimationType and both expand-button display modes are never read
        /// in this stub, so any header click toggles an item and the arrow shows whenever it has
        /// content, whereas the DevExpress accordion applies these settings.
        /// </summary>
        [Parameter] public AccordionExpandCollapseAction ExpandCollapseAction { get; set; }
        [Parameter] public NavigationSelectionMode SelectionMode { get; set; }
        [Parameter] public LayoutAnimationType AnimationType { get; set; }
        [Parameter] public AccordionExpandButtonDisplayMode RootItemExpandButtonDisplayMode { get; set; }
        [Parameter] public AccordionExpandButtonDisplayMode SubItemExpandButtonDisplayMode { get; set; }
        [Parameter] public EventCallback<AccordionSelectionChangedEventArgs> SelectionChanged { get; set; }

        internal DxAccordionDataMapping Mapping { get; set; }
        readonly HashSet<object> expanded = new(ReferenceEqualityComparer.Instance);
        object selected;

        List<object> Children(object item) => DxData.Items(DxData.Get(item, Mapping?.Children ?? "Items"));
        bool HasContent(object item) => ItemContentTemplate != null || Children(item).Count > 0;
        internal void Refresh() => StateHasChanged();

        public void ExpandAll()
        {
            void Add(List<object> items) { foreach (var i in items) if (HasContent(i)) { expanded.Add(i); Add(Children(i)); } }
            Add(DxData.Items(Data));
            StateHasChanged();
        }

        public void CollapseAll() { expanded.Clear(); StateHasChanged(); }

        async Task Clicked(object item, List<object> siblings)
        {
            if (!expanded.Remove(item) && HasContent(item))
            {
                if (ExpandMode != AccordionExpandMode.Multiple) foreach (var s in siblings) expanded.Remove(s);
                expanded.Add(item);
            }
            var allow = Mapping?.AllowSelection == null || DxData.Get(item, Mapping.AllowSelection) is not false;
            if (SelectionMode == NavigationSelectionMode.Single && allow && !ReferenceEquals(selected, item))
            {
                selected = item;
                await SelectionChanged.InvokeAsync(new AccordionSelectionChangedEventArgs { SelectedItems = new[] { Info(item) } });
            }
        }

        IAccordionItemInfo Info(object item) => new AccordionItemInfo
        {
            DataItem = item, Text = DxData.Format(DxData.Get(item, Mapping?.Text ?? "Text"), null), HasChildren = Children(item).Count > 0, Expanded = expanded.Contains(item),
        };

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            DxData.Cascade<DxAccordion>(b, this, DataMappings);
            Open(b, "div", "dx-accordion list-group");
            b.AddContent(10, Items);
            if (Data != null) RenderItems(b, DxData.Items(Data), 0);
            b.CloseElement();
        }

        void RenderItems(RenderTreeBuilder b, List<object> items, int level)
        {
            foreach (var item in items)
            {
                var info = Info(item);
                b.OpenElement(20, "div");
                b.AddAttribute(21, "class", "list-group-item" + (ReferenceEquals(selected, item) ? " active" : ""));
                b.AddAttribute(22, "style", $"padding-left:{level + 1}em;cursor:pointer");
                b.AddAttribute(23, "onclick", EventCallback.Factory.Create(this, () => Clicked(item, items)));
                if (HasContent(item)) b.AddContent(24, expanded.Contains(item) ? "▾ " : "▸ ");
                if (ItemHeaderTextTemplate != null) b.AddContent(25, ItemHeaderTextTemplate(info)); else b.AddContent(26, info.Text);
                b.CloseElement();
                if (!expanded.Contains(item)) continue;
                if (ItemContentTemplate != null) b.AddContent(27, ItemContentTemplate(info));
                RenderItems(b, Children(item), level + 1);
            }
        }
    }

    /// <summary>Field names of a DxAccordion's data items.</summary>
    public class DxAccordionDataMapping : ComponentBase
    {
        [CascadingParameter] internal DxAccordion Accordion { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string Children { get; set; }
        [Parameter] public string AllowSelection { get; set; }

        protected override void OnParametersSet()
        {
            if (Accordion == null || Accordion.Mapping == this) return;
            Accordion.Mapping = this;
            Accordion.Refresh();
        }
    }

    /// <summary>A declared accordion item: its header toggles its Items.</summary>
    public class DxAccordionItem : DxComponent
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public bool Expanded { get; set; }
        [Parameter] public RenderFragment Items { get; set; }
        bool? open;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var expanded = open ?? Expanded;
            Open(b, "div", "list-group-item");
            b.OpenElement(10, "div");
            b.AddAttribute(11, "role", "button");
            b.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, () => open = !expanded));
            b.AddContent(13, (Items != null ? (expanded ? "▾ " : "▸ ") : "") + Text);
            b.CloseElement();
            if (expanded && Items != null)
            {
                b.OpenElement(14, "div");
                b.AddAttribute(15, "class", "list-group ms-3");
                b.AddContent(16, Items);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
