/*
 * Manages costing-sheet links that tie a sale invoice item to the purchase invoice items whose
 * cost it draws on, and each link carries a linked quantity. Each link object sits in both the
 * sale item's CostingSheetPurchaseLinks and the purchase item's CostingSheetSaleLinks, and the
 * add, remove and update methods keep both lists in step and refresh the status of both items.
 * AddCostingSheetBy spreads the sale quantity over candidate purchase items and marks them.
 * SaveCostLinks then validates the chosen quantities and creates the links through
 * AddCostingSheetLink. CanLinkCostingSheetPurchaseItem and CanAddQuantityLink supply the
 * eligibility and quantity rules the other methods rely on.
 */
using Data.VO.Commons;
using Data.VO.Store;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Business.Store
{
    
    public class InvoiceCostingSheetBE
    {
        
        /// <summary>
        /// Null inputs or an empty selection return without any change. Existing links to purchase
        /// items outside the selection are removed first. Every entry is then validated before any
        /// link is added, so a throw leaves no new links, although the pruning has already
        /// happened.
        /// </summary>
        public void SaveCostLinks(InvoiceItemVO currentItem, IList<InvoiceItemVO> selectedInvoiceItemList)
        {
            if (currentItem == null || selectedInvoiceItemList == null || selectedInvoiceItemList.Count == 0)
            {
                return;
            }

            var linkList = currentItem.CostingSheetPurchaseLinks;
            if (linkList != null && linkList.Count > 0)
            {
                var selectedIdList = selectedInvoiceItemList.Select(x => x.Id).ToList();
                currentItem.CostingSheetPurchaseLinks = currentItem.CostingSheetPurchaseLinks
                    .Where(x => selectedIdList.Contains(x.PurchaseInvoiceItem.Id))
                    .ToList();
            }

            foreach (var invoiceItemVO in selectedInvoiceItemList)
            {
                if (invoiceItemVO.LinkedQuantity <= 0)
                {
                    throw new Exception("Please enter a link quantity for " + invoiceItemVO.ItemName);
                }

                if (invoiceItemVO.LinkedQuantity > currentItem.RemainingQuantity)
                {
                    throw new Exception($"Link quantity cannot exceed remaining quantity ({invoiceItemVO.RemainingQuantity}) for {invoiceItemVO.Item?.Name}");
                }
            }

            foreach (var invoiceItemVO in selectedInvoiceItemList)
            {
                // Entries that fail the eligibility or quantity rules are skipped here without an
                // error.
                if (CanAddQuantityLink(currentItem, invoiceItemVO, invoiceItemVO.LinkedQuantity))
                {
                    AddCostingSheetLink(currentItem, invoiceItemVO, invoiceItemVO.LinkedQuantity);
                }
            }
        }
        
        public virtual InvoiceItemCostingSheetLinkVO AddCostingSheetLink(InvoiceItemVO currentItem, InvoiceItemVO purchaseItem, decimal linkedQuantity = 0)
        {
            if (!CanLinkCostingSheetPurchaseItem(currentItem, purchaseItem))
            {
                throw new InvalidOperationException("The selected purchase invoice item cannot be linked to this sale invoice item.");
            }

            // A zero or negative quantity means the link covers the sale item's whole Quantity.
            if (linkedQuantity <= 0)
            {
                linkedQuantity = currentItem.Quantity;
            }

            if (!CanAddQuantityLink(currentItem, purchaseItem, linkedQuantity))
            {
                throw new InvalidOperationException($"Cannot link quantity {linkedQuantity}. Please check quantity constraints.");
            }

            // An existing link to the same purchase item has its quantity replaced rather than
            // increased, and the method returns without refreshing status. The check above already
            // counted that link's old quantity, so with a purchase Quantity of 10 and an existing
            // link of 4, at most 6 passes as the new value.
            var link = currentItem.CostingSheetPurchaseLinks.FirstOrDefault(x => x.PurchaseInvoiceItem.Id == purchaseItem.Id);
            if (link != null)
            {
                link.LinkedQuantity = linkedQuantity;
                return link;
            }

            link = new InvoiceItemCostingSheetLinkVO
            {
                SaleInvoiceItem = currentItem,
                PurchaseInvoiceItem = purchaseItem,
                LinkedQuantity = linkedQuantity
            };

            currentItem.CostingSheetPurchaseLinks.Add(link);
            purchaseItem.CostingSheetSaleLinks.Add(link);

            currentItem.RefreshCostingSheetStatus();
            purchaseItem.RefreshCostingSheetStatus();

            return link;
        }
        
        /// <summary>
        /// A purchase item can be linked only when both items belong to invoices, the current
        /// invoice is a sale, the purchase item's Item is flagged as a costing-sheet item, and the
        /// purchase item is not already fully linked.
        /// </summary>
        public virtual bool CanLinkCostingSheetPurchaseItem(InvoiceItemVO currentItem, InvoiceItemVO purchaseItem)
        {
            if (purchaseItem == null)
            {
                return false;
            }

            if (currentItem.Invoice == null || purchaseItem.Invoice == null)
            {
                return false;
            }

            if (currentItem.Invoice.Kind != InvoiceVO.Kinds.Sale)
            {
                return false;
            }

            if (purchaseItem.Item == null || purchaseItem.Item.CostingSheetItem != CommonVO.ToggleOption.Yes)
            {
                return false;
            }

            if (purchaseItem.CostingSheetStatus == InvoiceItemVO.CostingSheetStatuses.FullyCostingSheet)
            {
                return false;
            }

            return true;
        }
        
        public virtual bool CanAddQuantityLink(InvoiceItemVO currentItem, InvoiceItemVO purchaseItem, decimal quantityToLink)
        {
            if (!CanLinkCostingSheetPurchaseItem(currentItem, purchaseItem))
            {
                return false;
            }

            if (quantityToLink <= 0)
            {
                return false;
            }

            // Sums the quantities on all sale links of the purchase item. With a Quantity of 10
            // and 6 already linked, asking for 5 gives 11 and is refused, while asking for 4 is
            // accepted.
            var alreadyUsed = purchaseItem.CostingSheetSaleLinks
                .Where(x => x?.SaleInvoiceItem != null)
                .Sum(x => x.LinkedQuantity);

            if (alreadyUsed + quantityToLink > purchaseItem.Quantity)
            {
                return false;
            }

            return true;
        }
        
        public virtual void RemoveCostingSheetLink(InvoiceItemVO currentItem, InvoiceItemVO purchaseItem)
        {
            if (purchaseItem == null)
            {
                return;
            }

            // A null purchase item or a missing link is a silent no-op; otherwise the single link
            // object is removed from both sides.
            var link = currentItem.CostingSheetPurchaseLinks
                .FirstOrDefault(x => x?.PurchaseInvoiceItem?.Id == purchaseItem.Id);

            if (link == null)
            {
                return;
            }

            currentItem.CostingSheetPurchaseLinks.Remove(link);
            purchaseItem.CostingSheetSaleLinks.Remove(link);

            currentItem.RefreshCostingSheetStatus();
            purchaseItem.RefreshCostingSheetStatus();
        }
        
        public virtual void UpdateCostingSheetLink(InvoiceItemVO currentItem, InvoiceItemVO purchaseItem, decimal newLinkedQuantity)
        {
            if (purchaseItem == null)
            {
                throw new ArgumentNullException(nameof(purchaseItem));
            }

            var link = currentItem.CostingSheetPurchaseLinks.FirstOrDefault(x => x?.PurchaseInvoiceItem?.Id == purchaseItem.Id);
            if (link == null)
            {
                throw new InvalidOperationException("Link not found between these items.");
            }

            if (newLinkedQuantity <= 0)
            {
                throw new ArgumentException("Linked quantity must be greater than 0.");
            }

            // Unlike CanAddQuantityLink, the limit here is the sale item's own Quantity. With a
            // Quantity of 8 and other links totalling 5, a new value of 4 gives 9 and throws.
            var alreadyUsed = currentItem.CostingSheetPurchaseLinks
                .Where(x => x?.PurchaseInvoiceItem?.Id != purchaseItem.Id)
                .Sum(x => x.LinkedQuantity);

            if (alreadyUsed + newLinkedQuantity > currentItem.Quantity)
            {
                throw new InvalidOperationException($"Total linked quantity ({alreadyUsed + newLinkedQuantity}) cannot exceed sale item quantity ({currentItem.Quantity}).");
            }

            link.LinkedQuantity = newLinkedQuantity;
            currentItem.RefreshCostingSheetStatus();
            purchaseItem.RefreshCostingSheetStatus();
        }
        
        /// <summary>
        /// Only an item on a purchase invoice with a positive Quantity can become
        /// FullyCostingSheet. With a Quantity of 10, links of 4 and 6 give FullyCostingSheet, while
        /// links of 4 and 5 leave it NotCostingSheet.
        /// </summary>
        public virtual void RefreshCostingSheetStatus(InvoiceItemVO currentItem)
        {
            if (currentItem.Invoice == null || currentItem.Invoice.Kind != InvoiceVO.Kinds.Purchase)
            {
                currentItem.CostingSheetStatus = InvoiceItemVO.CostingSheetStatuses.NotCostingSheet;
                return;
            }

            if (currentItem.Quantity <= 0)
            {
                currentItem.CostingSheetStatus = InvoiceItemVO.CostingSheetStatuses.NotCostingSheet;
                return;
            }

            var linkedQuantity = currentItem.CostingSheetSaleLinks
                .Where(x => x?.SaleInvoiceItem != null)
                .Sum(x => x.LinkedQuantity);

            currentItem.CostingSheetStatus = linkedQuantity >= currentItem.Quantity
                ? InvoiceItemVO.CostingSheetStatuses.FullyCostingSheet
                : InvoiceItemVO.CostingSheetStatuses.NotCostingSheet;
        }
        
        public void AddCostingSheetBy(InvoiceItemVO currentItem, InvoiceVO purchaseInvoice)
        {
            // Because && binds tighter than ||, this rejects a null invoice, or one that is both
            // not a purchase and has an empty Id.
            if (purchaseInvoice == null || purchaseInvoice.Kind != InvoiceVO.Kinds.Purchase && purchaseInvoice.Id == Guid.Empty)
            {
                throw new ArgumentException("Invalid purchase invoice.");
            }

            // Every item of the purchase invoice gets an even share and is marked selected, and
            // then the whole list is passed to SaveCostLinks.
            AddCostingSheetBy(currentItem, purchaseInvoice.InvoiceItems, true);

            SaveCostLinks(currentItem, purchaseInvoice.InvoiceItems);
        }
        
        public void AddCostingSheetBy(InvoiceItemVO currentItem, IList<InvoiceItemVO> invoiceItemList, bool isSelected = false)
        {
            if (invoiceItemList == null || invoiceItemList.Count == 0)
            {
                throw new ArgumentException("Invoice item list cannot be null or empty.");
            }

            // The share is the sale quantity divided by the item count and truncated to a whole
            // number. Ten over 3 items gives 3 each with 1 left unassigned, and 2 over 3 gives 0,
            // which SaveCostLinks then rejects as a missing link quantity.
            var quantity = (int)decimal.Truncate(currentItem.Quantity / invoiceItemList.Count);
            foreach (var item in invoiceItemList)
            {
                item.LinkedQuantity = quantity;
                item.IsSelected = isSelected;
            }
        }
    }
}
