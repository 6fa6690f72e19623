/*
 * Builds a mind-map graph in which each node wraps a DiagramVO and is known by that element's Id.
 * AddParent and AddChild keep both sides linked, so a parent's Children and a child's ParentList
 * agree. Each parent can also hold a text label per child, keyed by the child's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Data.VO.Commons.Diagram
{
    public class MindMapNodeVO
    {
        public DiagramVO Node { get; set; }
        public int Level { get; set; }
        public IList<MindMapNodeVO> ParentList { get; set; } = new List<MindMapNodeVO>();
        public IList<MindMapNodeVO> Children { get; set; } = new List<MindMapNodeVO>();
        private IDictionary<Guid, string> _childrenText = new Dictionary<Guid, string>();

        public MindMapNodeVO(DiagramVO node, MindMapNodeVO parentNode)
        {
            // Only the first parent sets the depth: a root is 0, and a child of a level-2 node is
            // 3. Later parents added through AddParent leave Level unchanged.
            Level = parentNode != null ? parentNode.Level + 1 : 0;
            Node = node;
            AddParent(parentNode);
        }
        public void AddParent(MindMapNodeVO parentNode)
        {
            if (parentNode == null)
            {
                return;
            }
            // Links are matched by Node.Id, so adding the same parent twice creates no duplicate
            // link in either list.
            if (!ParentList.Any(x => x.Node.Id == parentNode.Node.Id))
            {
                parentNode.AddChild(this);
                ParentList.Add(parentNode);
            }
        }

        public void AddChild(MindMapNodeVO childNode, string text = "")
        {
            if (!Children.Any(x => x.Node.Id == childNode.Node.Id))
            {
                Children.Add(childNode);
            }
            // The label is set even when the child was already present. Empty or null text keeps
            // any earlier label.
            SetChildrenText(childNode, text);
        }
        private void SetChildrenText(MindMapNodeVO child, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (_childrenText.ContainsKey(child.Node.Id))
            {
                _childrenText[child.Node.Id] = text;
                return;
            }
            _childrenText.Add(child.Node.Id, text);
        }
        public string GetChildrenText(MindMapNodeVO child)
        {
            // A child with no stored label yields an empty string rather than an error.
            if (!_childrenText.ContainsKey(child.Node.Id))
            {
                return string.Empty;
            }
            return _childrenText[child.Node.Id];
        }
    }
}
