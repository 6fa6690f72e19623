/*
 * Builds a mind map of linked store, CRM and accounts records as a graph of MindMapNodeVO nodes,
 * starting from one saved entity. StartBuildingMindMapTree clears the shared entityDictionary and
 * calls BuildMindMapTree. That method creates a node, registers it by entity Id, then branches on
 * the entity's runtime type. Invoices and orders are expanded here through DiagramStoreBE lookups,
 * while tasks, task events and representatives go to DrawCRM and DrawAccounts, which call back
 * into BuildMindMapTree. Related records are attached as parents (orders above invoices, requests
 * above purchase orders, delivery notes above sale invoices) or as children, and the dictionary
 * keeps each entity to a single node however many paths reach it. NodeExists, FindNode and
 * UpdateNodeLevels then walk the finished graph downward through Children only.
 */
using Business.Commons.Diagram.Bind;
using Data;
using Data.VO.CRM;
using Data.VO.Commons.Diagram;
using Data.VO.Store;
using Data.VO.Accounts.Representative;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Business.Store;
using Business.CRM;

namespace Business.Commons.Diagram.Draw
{
    /// <summary>
    /// This class will build the mind map as a tree structure while navigating all referenced objects
    /// which has only one parent. For referenced objects which has more than one parents, it will 
    /// be except:
    /// - For DiagramValueType.StoreInvoice: we will categorize two:
    ///      - That invoice which does not has order, and directly created within the system. In this case 
    ///        the invoice will be relate only to stock entry.
    ///      - That invoice which created based on order(s). In this case, there will be an order(s) 
    ///        relate to the invoice.
    /// - For DiagramValueType.StoreOrder: the order will be:
    ///      - That order/request which has list of invoices. In this case one or more invoices have been
    ///        created based on this order.
    ///      - That order/request which is created based on another request. The another request is the 
    ///        source for this request.
    /// </summary>
    public class DiagramBE
    {
        /// <summary>
        /// Maps entity Id to the one node built for it during the current build. It is shared by
        /// every recursive call and by DrawCRM, which reads it directly, so it is internal rather
        /// than private.
        /// </summary>
        internal IDictionary<Guid, MindMapNodeVO> entityDictionary = new Dictionary<Guid, MindMapNodeVO>();
        /// <summary>
        /// Created lazily on the first task or task event and bound to this instance, so its
        /// recursive calls use the same entityDictionary.
        /// </summary>
        private DrawCRM drawCRM;
        /// <summary>
        /// Created lazily on the first representative, bound to this instance like drawCRM.
        /// </summary>
        private DrawAccounts drawAccounts;

        /// <summary>
        /// Entry point for one diagram. It rejects a null entity and an unsaved one (Id equal to
        /// Guid.Empty), then empties the dictionary so no node from an earlier build on this
        /// instance is reused. It returns the node of the starting entity, which is then linked to
        /// the rest of the graph.
        /// </summary>
        public async Task<MindMapNodeVO> StartBuildingMindMapTree<T>(T entity) where T : AppBaseEntity
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (entity.Id == Guid.Empty)
                throw new ArgumentException("The object is empty and must be saved first before proceeding. Please save the entity and try again.", nameof(entity));

            entityDictionary.Clear();
            return await BuildMindMapTree(entity);
        }

        /// <summary>
        /// Returns the node for an entity, building it and, recursively, its related records.
        /// parentMindNode is passed to the node constructor, and the Purchase order branch also
        /// uses it to decide whether to look upward for a source request. An entity already in the
        /// dictionary returns its existing node at once, so callers may call this freely for shared
        /// records.
        /// </summary>
        internal async Task<MindMapNodeVO> BuildMindMapTree<T>(T entity, MindMapNodeVO parentMindNode = null) where T : AppBaseEntity
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Check if already exist within the mind map to avoid cycles
            if (entityDictionary.ContainsKey(entity.Id))
                return entityDictionary[entity.Id];

            // Prepare the node and put it into mind map
            var diagram = new DiagramVO();
            // The node is registered before any relations are built. A relation that leads back to
            // this entity then finds this node in the dictionary and returns it, instead of
            // recursing without end.
            var Node = new MindMapNodeVO(diagram, parentMindNode);
            if (!entityDictionary.ContainsKey(entity.Id))
                entityDictionary.Add(entity.Id, Node);

            // Check the type of entity to of the object to start building the mind map tree
            if (entity is InvoiceVO)
            {
                var bediagramStore = new DiagramStoreBE();
                var invoice = (InvoiceVO)(object)entity;
                diagram.Kind = DiagramVO.DiagramKinds.Invoice;
                diagram.Value = invoice;
                diagram.Photo = "POS.png";
                // Finds the orders whose items produced this invoice's items. Each order becomes a
                // parent of the invoice node, so orders sit above invoices.
                var OrderList = await bediagramStore.GetOrderListByInvoiceItemList(invoice.InvoiceItems.Select(x=>x.Id).ToList());

                foreach (var order in OrderList)
                {
                    if (this.entityDictionary.ContainsKey(order.Id))
                    {
                        parentMindNode = this.entityDictionary[order.Id];
                        Node.AddParent(parentMindNode);
                    }
                    else
                    {
                        // Built without a parent argument, so a Purchase order reached from here
                        // takes the branch that looks up its source request.
                        parentMindNode = await BuildMindMapTree(order);
                        // Places the parent one level above this invoice. For example, an invoice
                        // at Level 2 gives its order Level 1.
                        parentMindNode.Level = Node.Level - 1;
                        Node.AddParent(parentMindNode);
                    }
                }

                // Specific node customization
                switch (invoice.Kind)
                {
                    case InvoiceVO.Kinds.Sale:
                        diagram.Text = "Sale Invoice";
                        diagram.Photo = "SaleInvoice.png";
                        break;
                    case InvoiceVO.Kinds.Purchase:
                        diagram.Text = "Purchase Invoice";
                        diagram.Photo = "InvoicePurchase.png";
                        break;
                    case InvoiceVO.Kinds.ReturnSale:
                        diagram.Text = "Return Sale Invoice";
                        diagram.Photo = "deductionOneOff.png";
                        break;
                    case InvoiceVO.Kinds.ReturnPurchase:
                        diagram.Text = "Return Purchase Invoice";
                        diagram.Photo = "deductionOneOff.png";
                        break;
                    case InvoiceVO.Kinds.DeliveryNote:
                        diagram.Text = "Delivery Note";
                        diagram.Photo = "DeliveryNote.png";
                        break;
                    case InvoiceVO.Kinds.GoodsReceiptNote:
                        diagram.Text = "Goods Receipt Note";
                        break;
                    case InvoiceVO.Kinds.ItemOpeningBalance:
                        diagram.Text = "Item Opening Balance";
                        break;
                    case InvoiceVO.Kinds.ItemConsumption:
                        diagram.Text = "Item Consumption";
                        break;
                    case InvoiceVO.Kinds.ReturnItemConsumption:
                        diagram.Text = "Return Item Consumption";
                        break;
                    case InvoiceVO.Kinds.Sale_ReturnSale:
                        diagram.Text = "Sale & Return Sale";
                        break;
                    case InvoiceVO.Kinds.Purchase_ReturnPurchase:
                        diagram.Text = "Purchase & Return Purchase";
                        break;
                    case InvoiceVO.Kinds.Transfer:
                        diagram.Text = "Transfer";
                        break;
                    default:
                        break;
                }
                // Appends type, code and short date to the caption. For example, a Sale invoice
                // with code S-10 reads "Sale Invoice", then "Type : …", "Code : S-10" and the
                // date, each on its own line.
                diagram.Text = $"{diagram.Text}\nType : {invoice.TypeDescrption}\nCode : {invoice.Code}\n{invoice.InvoiceDate.ToShortDateString()}";


                // Check if the invoice has delivery note list
                switch (invoice.Kind)
                {
                    case InvoiceVO.Kinds.Sale:
                    case InvoiceVO.Kinds.ReturnSale:
                        {
                            // Delivery notes are fetched only when the invoice carries none, and
                            // the fetched list is stored back on the invoice.
                            if (invoice.DeliveryNotes == null || invoice.DeliveryNotes.Count <= 0)
                                invoice.DeliveryNotes = await bediagramStore.GetDeliveryNoteListByInvoiceId(invoice.Id);

                            foreach (var deliveryNote in invoice.DeliveryNotes)
                            {
                                MindMapNodeVO packingNodeVO;
                                if (this.entityDictionary.ContainsKey(deliveryNote.Id))
                                    packingNodeVO = this.entityDictionary[deliveryNote.Id];
                                else
                                    packingNodeVO = await BuildMindMapTree(deliveryNote);

                                // Delivery notes become parents of the sale or return-sale
                                // invoice, so they are drawn above it.
                                Node.AddParent(packingNodeVO);
                            }

                        }
                        break;
                    case InvoiceVO.Kinds.DeliveryNote:
                        {
                            MindMapNodeVO invoiceNodeVO;
                            // For a delivery note, the invoice it belongs to is loaded if not
                            // already attached; when none is found, no link is added.
                            if (invoice.Invoice == null)
                                invoice.Invoice = await bediagramStore.GetInvoiceByDeliveryNoteId(invoice.Id);

                            if (invoice.Invoice != null)
                            {
                                if (this.entityDictionary.ContainsKey(invoice.Invoice.Id))
                                    invoiceNodeVO = this.entityDictionary[invoice.Invoice.Id];
                                else
                                    invoiceNodeVO = await BuildMindMapTree(invoice.Invoice, Node);

                                // The owning invoice becomes a child of the delivery note,
                                // matching the parent link added from the invoice side.
                                Node.AddChild(invoiceNodeVO);
                            }

                        }
                        break;
                    default:
                        break;
                }


            }
            else if (entity is OrderVO)
            {
                var bediagramStore = new DiagramStoreBE();
                var order = (OrderVO)(object)entity;
                diagram.Kind = DiagramVO.DiagramKinds.Order;
                diagram.Value = order;

                // Check the kind of order
                switch (order.Kind)
                {
                    case OrderVO.Kinds.Purchase:
                        {

                            #region Add only one node for Maintenance Request
                            // Gather nodes from this node to the paraent nodes
                            diagram.Photo = "Orders.png";
                            // Looks upward for a source request only when this order was reached
                            // without a parent, for example as the root or from an invoice, and at
                            // least one item has a RequestItemSource. A null OrderItems makes the
                            // comparison false and skips the lookup. An order built from its
                            // request's branch below already has that request as parent, so it is
                            // not fetched again.
                            if (parentMindNode == null && order.OrderItems?.Count(x => x.RequestItemSource != null) > 0)
                            {
                                var ids = order.OrderItems.Where(x => x.RequestItemSource != null).Select(x => x.RequestItemSource.Id).ToList();
                                var request = await bediagramStore.GetRequestByOrderItemList(ids);
                                if (request != null)
                                {
                                    if (this.entityDictionary.ContainsKey(request.Id))
                                    {
                                        parentMindNode = this.entityDictionary[request.Id];
                                        Node.AddParent(parentMindNode);
                                    }
                                    else
                                    {
                                        // Built without a parent, so the request becomes a parent
                                        // above this order and is then expanded through its own
                                        // Maintenance branch.
                                        parentMindNode = await BuildMindMapTree(request);
                                        parentMindNode.Level = Node.Level - 1;
                                        Node.AddParent(parentMindNode);
                                    }
                                }
                            }
                            #endregion

                            switch (order.OrderType)
                            {
                                case OrderVO.OrderTypes.Purchase:
                                    diagram.Text = "Purchase Order";
                                    diagram.Photo = "BooksAdd.png";
                                    break;
                                case OrderVO.OrderTypes.Sale:
                                    diagram.Text = "Sale Order";
                                    diagram.Photo = "CostCenterItemSummary.png";
                                    break;
                                default:
                                    break;
                            }
                            // Composes the caption from the order type text, status, code and
                            // short order date; order types without a case keep only the last
                            // three lines.
                            diagram.Text = $"{diagram.Text}\nStatus : {order.StatusDescrption}\nCode : {order.Code}\n{order.OrderDate.ToShortDateString()}";
                            // Invoices produced from this order's items become its children, with
                            // this node passed as their parent.
                            var invoiceList = await bediagramStore.GetInvoiceListByOrderItemList(order.OrderItems.Select(x=>x.Id).ToList());
                            foreach (var invoice in invoiceList)
                            {
                                MindMapNodeVO invoiceNodeVO;
                                if (this.entityDictionary.ContainsKey(invoice.Id))
                                    invoiceNodeVO = this.entityDictionary[invoice.Id];
                                else
                                    invoiceNodeVO = await BuildMindMapTree(invoice, Node);

                                Node.AddChild(invoiceNodeVO);
                            }

                        }
                        break;
                    // A Maintenance order is a request; the orders created from its items are
                    // attached below it as children.
                    case OrderVO.Kinds.Maintenance:
                        {

                            #region Add multi node for Maintenance Request
                            // Gather nodes from this node to the child nodes
                            diagram.Text = $"Request\nStatus : {order.StatusDescrption}\nCode : {order.Code}\n{order.OrderDate.ToShortDateString()}";
                            diagram.Photo = "MaintenanceRequestList.png";
                            // Each order found by the request's item ids is built with this node
                            // as parent, so its Purchase branch skips the upward request lookup.
                            var requestList = await bediagramStore.GetOrderListByRequestItemList(order.OrderItems.Select(x=>x.Id).ToList());
                            foreach (var request in requestList)
                            {
                                MindMapNodeVO requestNodeVO;
                                if (this.entityDictionary.ContainsKey(request.Id))
                                    requestNodeVO = this.entityDictionary[request.Id];
                                else
                                    requestNodeVO = await BuildMindMapTree(request, Node);

                                Node.AddChild(requestNodeVO);
                            } 
                            #endregion
                        }
                        break;
                    default:
                        break;
                }

            }
            else if (entity is TaskVO)
            {
                if (drawCRM == null)
                    drawCRM = new DrawCRM(this);

                // DrawCRM fills the node's diagram and links the task's representative and events
                // through BuildMindMapTree.
                await drawCRM.BuildTaskRelations(diagram, (TaskVO)(object)entity, Node);
            }
            else if (entity is TaskEventVO)
            {
                if (drawCRM == null)
                    drawCRM = new DrawCRM(this);

                // DrawCRM links the event to its parent task, its representative and the
                // representatives involved.
                await drawCRM.BuildTaskEventRelations((TaskEventVO)(object)entity, Node, diagram);
            }
            else if (entity is RepresentativeVO)
            {
                if(drawAccounts == null)
                    drawAccounts = new DrawAccounts(this);
                
                await drawAccounts.BuildRepresentativeRelations((RepresentativeVO)(object)entity, Node, diagram);
            }
            else
            {
                // Any entity type not handled above stops the whole build with an exception.
                throw new Exception($"Unsupported entity type '{entity.GetType().Name}' for building mind map tree.");
            }

            // Put it within dictionary
            if (!entityDictionary.ContainsKey(entity.Id))
                entityDictionary.Add(entity.Id, Node);

            // The node is returned whether or not its relations attached it as a child or a parent
            // of the caller's node; callers decide how to link it.
            return Node;
        }

        /// <summary>
        /// This method will throw exception if the entity already exists
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="parentMindNode"></param>
        private void checkIfNodeExists<T>(T entity, MindMapNodeVO parentMindNode = null) where T : AppBaseEntity
        {
            // Throws when the entity's Id is already in the dictionary. The message names the Id
            // and type, and either the parent node's text and value type (with "Untitled" or
            // "Unknown" for missing parts) or that the entity was at root level.
            if (entityDictionary.ContainsKey(entity.Id))
            {
                string errorMessage = $"Duplicate entity ID '{entity.Id}' found while building mind map tree. " +
                                     $"Entity type: '{entity.GetType().Name}'";
                
                // Add context about where the duplicate was found
                if (parentMindNode != null)
                {
                    errorMessage += $", Parent node: '{parentMindNode.Node?.Text ?? "Untitled"}', " +
                                   $"Parent node value type: '{parentMindNode.Node?.Value?.GetType().Name ?? "Unknown"}'";
                }
                else
                {
                    errorMessage += $", Location: Root level (no parent node)";
                }
                
                errorMessage += ".";
                
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Sometimes, we need to check if a node exists within the mind map tree before adding it for example does not add a card about the third part
        /// </summary>
        /// <param name="root"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public bool NodeExists(MindMapNodeVO root, Func<DiagramVO, bool> predicate)
        {
            // Depth-first, pre-order search that follows Children only, so nodes reachable only
            // through a ParentList are not checked. It stops at the first node whose DiagramVO
            // matches.
            if (root == null)
                return false;

            if (predicate(root.Node))
                return true;

            foreach (var child in root.Children)
            {
                if (NodeExists(child, predicate))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This method find specific node within the mind map
        /// </summary>
        /// <param name="root"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public MindMapNodeVO FindNode(MindMapNodeVO root, Func<DiagramVO, bool> predicate)
        {
            // Same depth-first walk as NodeExists but returns the first matching node in
            // pre-order, or null when none matches or root is null.
            if (root == null)
                return null;

            if (predicate(root.Node))
                return root;

            foreach (var child in root.Children)
            {
                var findNode = FindNode(child, predicate);
                if (findNode != null)
                    return findNode;
            }

            return null;
        }

        /// <summary>
        /// When adding a new node and this node is with no parent, then this methode will used to update all the levels of the nodes within this mind map
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public MindMapNodeVO UpdateNodeLevels(MindMapNodeVO root)
        {
            // Sets each child's Level to its parent's Level plus one, recursively down through
            // Children. For example, a root at Level 0 gives children Level 1 and grandchildren
            // Level 2. A node reached through two paths keeps the level from the path visited
            // last.
            if (root == null)
                return null;

            foreach (var child in root.Children)
            {
                child.Level = root.Level + 1;
                UpdateNodeLevels(child);
            }

            return root;
        }
    }
}
