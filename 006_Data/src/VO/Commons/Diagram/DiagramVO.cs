/*
 * Holds one diagram element: its text, photo and value, and enums for its type and kind. A new
 * Guid is assigned per instance, so each node has a distinct Id unless one is assigned.
 */
using System;

namespace Data.VO.Commons.Diagram
{
    public class DiagramVO
    {
        public enum DiagramKinds
        {
            Request,
            Order,
            Invoice,
        }
        public enum DiagramTypes
        {
            Pic,
        }

        public Guid Id { get; set; } = System.Guid.NewGuid();
        public string Text { get; set; }
        public object Photo { get; set; }
        public object Value { get; set; }
        public DiagramTypes Type { get; set; }
        public DiagramKinds Kind { get; set; }
    }
}
