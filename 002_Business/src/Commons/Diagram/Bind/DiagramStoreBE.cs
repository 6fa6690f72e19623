/*
 * Rebuilds order and invoice object graphs from the flat object[] rows returned by OrderDAO and
 * InvoiceDAO queries. Each method reads a row by a position counter that is reset for every row,
 * so the column order of each DAO query decides which value lands in which property. Methods that
 * read item-level rows group them by parent Id; the first row's parent object becomes the returned
 * parent, and all the group's items are attached to it. The other rows' parent objects are
 * dropped, and their items keep pointing at them.
 */
using Data;
using Data.DAO.Store;
using Data.VO.Store;
using NHibernate.Collection.Generic;

namespace Business.Commons.Diagram.Bind
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly.
    /// </summary>
    class DiagramStoreBE
    {
        public void OrederRequest()
        {
        }

        /// <summary>
        /// Expects eight columns per row: item Id, source item Id, order Id, code, date, status,
        /// kind and type. For example, rows for items 1 and 2 of order A and item 3 of order B give
        /// two orders, A with two items and B with one.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrderListByRequestItemList(IList<Guid> requestItemIDList)
        {
            var OI = await new OrderDAO().GetOrderListByRequestItemList(requestItemIDList);
            IList<OrderItemVO> ois = new List<OrderItemVO>();

            int i = 0;

            foreach (object[] oi in OI)
            {
                // Resetting to zero makes every row start reading at its first column.
                i = 0;
                ois.Add(new OrderItemVO
                {
                    Id = (Guid)oi[i++],
                    RequestItemSource = new OrderItemVO
                    {
                        Id = (Guid)oi[i++]
                    },
                    OrderParent = new OrderVO
                    {
                        Id = (Guid)oi[i++],
                        Code = Convert.ToString(oi[i++]),
                        OrderDate = Convert.ToDateTime(oi[i++]),
                        Status = (OrderVO.Statuses)oi[i++],
                        Kind = (OrderVO.Kinds)oi[i++],
                        OrderType = (OrderVO.OrderTypes)oi[i++]
                    }
                });
            }

            // GroupBy keeps the order in which each parent Id first appears in the rows, so the
            // returned orders follow the DAO's row order.
            List<OrderVO> ordersToreturn = ois
             .GroupBy(oi => oi.OrderParent.Id)
             .Select(g =>
             {
                 var order = g.First().OrderParent;
                 order.OrderItems = g.ToList();
                 return order;
             })
             .ToList();

            return ordersToreturn;
        }

        /// <summary>
        /// Mirrors GetOrderListByRequestItemList for invoices: the columns are invoice item Id,
        /// source order item Id, invoice Id, code, date, payment status, kind and type, and rows
        /// are grouped by invoice Id.
        /// </summary>
        internal async Task<IList<InvoiceVO>> GetInvoiceListByOrderItemList(IList<Guid> orderItemIDList)
        {
            var values = await new InvoiceDAO().GetInvoiceListByOrderItemList(orderItemIDList);
            IList<InvoiceItemVO> invoiceItems = new List<InvoiceItemVO>();

            int i = 0;

            foreach (object[] value in values)
            {
                i = 0;
                invoiceItems.Add(new InvoiceItemVO
                {
                    Id = (Guid)value[i++],
                    OrderItemSource = new OrderItemVO
                    {
                        Id = (Guid)value[i++]
                    },
                    Invoice = new InvoiceVO
                    {
                        Id = (Guid)value[i++],
                        Code = Convert.ToString(value[i++]),
                        InvoiceDate = Convert.ToDateTime(value[i++]),
                        PaymentStatus = (InvoiceVO.PaymentStatuses)value[i++],
                        Kind = (InvoiceVO.Kinds)value[i++],
                        Type = (InvoiceVO.InvoiceTypes)value[i++]
                    }
                });
            }

            List<InvoiceVO> ordersToreturn = invoiceItems
             .GroupBy(iI => iI.Invoice.Id)
             .Select(g =>
             {
                 var invoice = g.First().Invoice;
                 invoice.InvoiceItems = g.ToList();
                 return invoice;
             })
             .ToList();

            return ordersToreturn;
        }

        /// <summary>
        /// Same column layout as GetOrderListByRequestItemList, except the second column may be
        /// null.
        /// </summary>
        internal async Task<IList<OrderVO>> GetOrderListByInvoiceItemList(IList<Guid> invoiceItemIDList)
        {
            var OI = await new InvoiceDAO().GetOrderListByInvoiceItemList(invoiceItemIDList);
            IList<OrderItemVO> ois = new List<OrderItemVO>();

            int i = 0;

            foreach (object[] oi in OI)
            {
                i = 0;
                var order = new OrderItemVO
                {
                    Id = (Guid)oi[i++]
                };
                // The counter advances even when the value is null, so the order columns stay
                // aligned. Casting null to Guid would throw, so a null source leaves
                // RequestItemSource unset and the value is re-read with i - 1.
                if (oi[i++] != null)
                    order.RequestItemSource = new OrderItemVO
                    {
                        Id = (Guid)oi[i - 1]
                    };
                order.OrderParent = new OrderVO
                {
                    Id = (Guid)oi[i++],
                    Code = Convert.ToString(oi[i++]),
                    OrderDate = Convert.ToDateTime(oi[i++]),
                    Status = (OrderVO.Statuses)oi[i++],
                    Kind = (OrderVO.Kinds)oi[i++],
                    OrderType = (OrderVO.OrderTypes)oi[i++]
                };
                ois.Add(order);
            }

            List<OrderVO> ordersToreturn = ois
             .GroupBy(oi => oi.OrderParent.Id)
             .Select(g =>
             {
                 var order = g.First().OrderParent;
                 order.OrderItems = g.ToList();
                 return order;
             })
             .ToList();

            return ordersToreturn;
        }

        /// <summary>
        /// Rows have seven columns, with no source item. Only the first order group is returned,
        /// and the result is null when the query yields no rows.
        /// </summary>
        internal async Task<OrderVO> GetRequestByOrderItemList(IList<Guid> orderItemIDList)
        {
            var OI = await new OrderDAO().GetRequestByOrderItemList(orderItemIDList);
            IList<OrderItemVO> ois = new List<OrderItemVO>();

            int i = 0;

            foreach (object[] oi in OI)
            {
                i = 0;
                ois.Add(new OrderItemVO
                {
                    Id = (Guid)oi[i++],
                    OrderParent = new OrderVO
                    {
                        Id = (Guid)oi[i++],
                        Code = Convert.ToString(oi[i++]),
                        OrderDate = Convert.ToDateTime(oi[i++]),
                        Status = (OrderVO.Statuses)oi[i++],
                        Kind = (OrderVO.Kinds)oi[i++],
                        OrderType = (OrderVO.OrderTypes)oi[i++]
                    }
                });
            }

            OrderVO ordersToreturn = ois
             .GroupBy(oi => oi.OrderParent.Id)
             .Select(g =>
             {
                 var order = g.First().OrderParent;
                 order.OrderItems = g.ToList();
                 return order;
             })
             .ToList()
             .FirstOrDefault();

            return ordersToreturn;
        }

        /// <summary>
        /// Each row becomes its own InvoiceVO from six columns, with no grouping and no items
        /// attached.
        /// </summary>
        internal async Task<IList<InvoiceVO>> GetDeliveryNoteListByInvoiceId(Guid InvoiceId)
        {
            var values = await new InvoiceDAO().GetDeliveryNoteListByInvoiceId(InvoiceId);
            IList<InvoiceVO> Invoices = new List<InvoiceVO>();

            int i = 0;

            foreach (object[] value in values)
            {
                i = 0;
                var Invoice = new InvoiceVO
                {
                    Id = (Guid)value[i++],
                    Code = Convert.ToString(value[i++]),
                    InvoiceDate = Convert.ToDateTime(value[i++]),
                    PaymentStatus = (InvoiceVO.PaymentStatuses)value[i++],
                    Kind = (InvoiceVO.Kinds)value[i++],
                    Type = (InvoiceVO.InvoiceTypes)value[i++]
                };
                Invoices.Add(Invoice);
            }

            return Invoices;
        }
        
        /// <summary>
        /// The DAO returns a single row rather than a list. An InvoiceVO is built only when that
        /// row is an object[] whose first value is not null; otherwise the method returns null.
        /// </summary>
        internal async Task<InvoiceVO> GetInvoiceByDeliveryNoteId(Guid deliveryNoteId)
        {
            var values = await new InvoiceDAO().GetInvoiceByDeliveryNoteId(deliveryNoteId);
            InvoiceVO Invoice = null;

            int i = 0;

            if (values is object[] value && value[i] is not null)
            {
                i = 0;
                Invoice = new InvoiceVO
                {
                    Id = (Guid)value[i++],
                    Code = Convert.ToString(value[i++]),
                    InvoiceDate = Convert.ToDateTime(value[i++]),
                    PaymentStatus = (InvoiceVO.PaymentStatuses)value[i++],
                    Kind = (InvoiceVO.Kinds)value[i++],
                    Type = (InvoiceVO.InvoiceTypes)value[i++]
                };
            }
            
                
            return Invoice;
        }
    }
}
