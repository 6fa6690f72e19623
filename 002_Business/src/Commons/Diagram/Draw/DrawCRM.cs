/*
 * Fills the diagram of task and task-event nodes and links their related records by calling back
 * into the DiagramBE that created this instance. A task gets its representative and each event as
 * children. An event gets its task as a parent when it has none, plus its own representative and
 * the representatives involved as labelled children. Lists missing from an entity are loaded
 * through TaskEventBE before being walked, and existing nodes are reused from the shared
 * entityDictionary.
 */
using Business.Commons.Diagram.Bind;
using Business.CRM;
using Data.VO.Accounts.Representative;
using Data.VO.CRM;
using Data.VO.Commons.Diagram;
using Data.VO.Store;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Commons.Diagram.Draw
{
    internal class DrawCRM
    {
        private DiagramBE _diagramBE;
        private DiagramCRMBE _be = new DiagramCRMBE();

        /// <summary>
        /// The field is always null at this point, so the given DiagramBE is always stored.
        /// </summary>
        public DrawCRM(DiagramBE diagramBE)
        {
            if (_diagramBE == null)
                _diagramBE = diagramBE;
        }

        public async Task BuildTaskRelations(DiagramVO diagram, TaskVO task, MindMapNodeVO node)
        {
            diagram.Value = task;
            // A task without a type shows "---" in place of the type name.
            diagram.Text = $"Code : {task.Code}\nTask Type : {task.TaskType?.Name ?? "---"}\n{task.CreatedDate.ToShortDateString()}";
            diagram.Photo = "campaign.png";

            MindMapNodeVO representativeNode;
            if (task.Representative != null)
            {
                // Built with this task node as parent and linked as a child labelled
                // "Representative"; an already built representative returns its existing node.
                representativeNode = await _diagramBE.BuildMindMapTree(task.Representative, node);
                node.AddChild(representativeNode, "Representative");
            }

            // When the task has no events, TaskEventBE is asked to load them. The call's return
            // value is not used, and the loop below reads task.TaskEventList from the task itself.
            if (task.TaskEventList == null || task.TaskEventList.Count <= 0)
                await new TaskEventBE().GetTaskEventListByTaskId(task);

            foreach (var taskEvent in task.TaskEventList)
            {
                MindMapNodeVO taskEventNode;
                if (_diagramBE.entityDictionary.ContainsKey(taskEvent.Id))
                    taskEventNode = _diagramBE.entityDictionary[taskEvent.Id];
                else
                    taskEventNode = await _diagramBE.BuildMindMapTree(taskEvent, node);

                node.AddChild(taskEventNode);
            }

        }

        internal async Task BuildTaskEventRelations(TaskEventVO taskEvent, MindMapNodeVO node, DiagramVO diagram)
        {
            // An event with an empty ParentList, for example one used as the root, gets its task
            // built and attached above it. A null ParentList makes the comparison false and skips
            // this. When the task is already in the dictionary, its existing node is returned.
            if (node.ParentList?.Count < 1)
            {
                var paraentNode = await _diagramBE.BuildMindMapTree(taskEvent.TaskParent);
                node.AddParent(paraentNode);
            }

            diagram.Value = taskEvent;
            diagram.Text = $"Code : {taskEvent.Code}\nEvent Type : {taskEvent.EventType}\n{taskEvent.CreatedDate.ToShortDateString()}";
            diagram.Photo = "prioritize.png";

            MindMapNodeVO representativeNode;
            if (taskEvent.Representative != null)
            {
                representativeNode = await _diagramBE.BuildMindMapTree(taskEvent.Representative, node);
                node.AddChild(representativeNode, "Representative");
            }

            // Involved representatives are loaded through TaskEventBE only when the event has
            // none, and the loop then reads them from the event.
            if (taskEvent.RepresentativeInvolvedList == null || taskEvent.RepresentativeInvolvedList.Count <= 0)
                await new TaskEventBE().GetRepresentativeInvolvedListBy(taskEvent);

            foreach (var representativeInvolved in taskEvent.RepresentativeInvolvedList)
            {
                var representative = representativeInvolved.Representative;
                MindMapNodeVO involvedNode;
                if (_diagramBE.entityDictionary.ContainsKey(representative.Id))
                    involvedNode = _diagramBE.entityDictionary[representative.Id];
                else
                    involvedNode = await _diagramBE.BuildMindMapTree(representative, node);

                // Each involved representative becomes a child labelled "Involved", separate from
                // the event's own "Representative" link.
                node.AddChild(involvedNode, "Involved");
            }
        }
    }
}
