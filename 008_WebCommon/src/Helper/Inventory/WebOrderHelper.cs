/*
 * Supplies the static operations behind a Blazor order-editing page: loading lookup data, starting
 * and finishing an edit, editing the item rows of an order, spreading a footer discount over those
 * rows, configuring DevExpress grid columns, and saving, deleting or updating an order's status. A
 * page typically loads stores, currencies and parameters first, opens an order with
 * BeginEditAsync, changes its OrderItems through the row helpers, copies form fields back with
 * EndEdit and then calls SaveAsync. Most data access goes through the OrderFDM instance passed to
 * each call, and item insertion goes through CommonBE. State lives only in the OrderVO and its
 * OrderItems list, which these methods change in place and which normally ends with one empty row
 * for entering the next item.
 */
using System.Collections;

using Business;
using Business.Commons;
using Business.Store;

using Data;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.VO.Store;

using DevExpress.Blazor;
using DevExpress.XtraPrinting;

using FDM.Store;

using WebCommon.Extinctions;

namespace WebCommon.Helper.Inventory
{
	public class WebOrderHelper
	{
		/// <summary>
		/// Decimal places used for rounding when neither the order property nor the currency gives
		/// one.
		/// </summary>
		private const int AppFraction = 2;

		public static async Task<(IList<StoreVO> StoreVOs, IList<CurrencyVO> CurrencyVOs)> InitializeOrderPageAsync(OrderFDM fdm)
		{
			var storeVOs = await fdm.getStoreGroupBy(StoreVO.Kinds.Store);
			var currencyVOs = await fdm.GetCurrencies();
			return (storeVOs, currencyVOs);
		}

		public static async Task<(ArrayList ObjectLoadLists, TaxVO? TaxDefault, bool IsTaxable, InvoiceSettingsVO? InvoiceSettings)> InitializeOrderParametersAsync
		(OrderFDM fdm, OrderPropertiesVO orderProperty)
		{
			var objectLoadLists = await fdm.GetOrderObjectLoadList(orderProperty);
			var invoiceSettings = await fdm.GetInvoiceSettings();

			// The load list is positional: slot 4 holds the taxable flag and slot 5 the tax list.
			// A short list or a value of another type gives false and a null default tax instead
			// of an exception.
			var isTaxable = objectLoadLists.Count > 4 && objectLoadLists[4] is bool taxable && taxable;

			TaxVO taxDefault = null;
			if (objectLoadLists.Count > 5 && objectLoadLists[5] is IList<TaxVO> taxVOs && taxVOs.Count > 0)
				taxDefault = taxVOs[0];

			return (objectLoadLists, taxDefault, isTaxable, invoiceSettings);
		}

		public static async Task<StoreVO?> ResolveMainStoreAsync(OrderFDM fdm, OrderPropertiesVO orderProperty)
		{
			// A store fixed on the order property takes precedence over the main store.
			if (orderProperty?.Store is not null)
				return orderProperty.Store;

			return await fdm.GetmainStore();
		}

		public static async Task<OrderVO> BeginEditAsync(OrderFDM fdm, OrderPropertiesVO orderProperty, Guid? orderId)
		{
			OrderVO order;
			// A null or empty id opens a new order; any other id loads the saved one. Both paths
			// add a trailing empty row for item entry.
			if (orderId is not null && orderId != Guid.Empty)
			{
				order = await fdm.GetOrderById((Guid)orderId);
				EnsureTrailingEmptyRow(order.OrderItems);
			}
			else
			{
				order = await fdm.GetNewOrder(orderProperty);
				order.Store = orderProperty.Store;
				// The property's client account is only a default and never overwrites one the new
				// order already has.
				if (order.AccountClient is null)
					order.AccountClient = orderProperty.AccountClient;
				EnsureTrailingEmptyRow(order.OrderItems);
			}
			return order;
		}

		public static bool IsStatusReadOnly(OrderVO order)
		{
			return order.Status == OrderVO.Statuses.Closed || order.Status == OrderVO.Statuses.Cancelled || order.Status == OrderVO.Statuses.Printed;
		}

		public static string GetPageTitle(OrderVO order)
		{
			// An unsaved order shows "{property name} - New"; a saved one shows "{property name}
			// #{code}".
			return order.Id == Guid.Empty
				? $"{order.OrderProperty?.Name} - New"
				: $"{order.OrderProperty?.Name} #{order.Code}";
		}

		public static (string EquivalentValue, bool IsEditable) GetCurrencyEquivalentState(CurrencyVO? currency)
		{
			// The local currency, or none, has a fixed equivalent of 1 that the user cannot edit;
			// other currencies start from their stored price.
			if (currency is null || currency.Type == CurrencyVO.Types.Local)
				return ("1", false);
			return (currency.Price.ToString(), true);
		}

		public static void ApplyCustomerToOrder(
			OrderVO order,
			CustomerSupplierVO customer,
			DateTime currentDueDate,
			out DateTime newDueDate)
		{
			newDueDate = currentDueDate;

			// Clearing the customer leaves AccountClient and the due date unchanged.
			if (customer is null)
			{
				order.CustomerSupplier = null;
				order.ClientName = null;
				return;
			}

			order.CustomerSupplier = customer;
			order.ClientName = FormatEntityDisplayText(customer.Code, customer.Name);

			// The customer's own account is used, then its parent's; when neither exists the
			// current account stays.
			if (!order.OrderProperty.IgnoreClientAccount)
			{
				var account = customer.Account ?? customer.Parent?.Account;
				if (account is not null)
					order.AccountClient = account;
			}

			// The new due date counts from the date passed in, so a current due date plus
			// CreditDays of 30 gives a date 30 days later.
			newDueDate = currentDueDate.AddDays(customer.CreditDays);
		}

		public static void EndEdit(
			OrderVO order,
			string code,
			CurrencyVO? currency,
			decimal currencyEquivalent,
			OrderVO.Statuses status,
			string? bookNumber,
			string? document,
			DateTime orderDate,
			DateTime dueDate,
			string? note,
			string? specialNumber,
			decimal totalDiscount)
		{
			order.Code = code;
			order.Currency = currency;
			order.CurrencyEquivalent = currencyEquivalent;
			order.Status = status;
			order.BookNumber = bookNumber;
			order.Document = document;
			order.OrderDate = orderDate;
			order.DueDate = dueDate;
			order.Note = note;
			order.SpecialNumber = specialNumber;
			order.DiscountedMoney = totalDiscount;

			// A reference object whose Name is empty is replaced by null, so the order keeps no
			// blank address, representative, cost center or branch. A null ShippingAddress also
			// passes this check and stays null.
			if (string.IsNullOrEmpty(order.ShippingAddress?.Name)) order!.ShippingAddress = null;
			if (order.Representative is not null && string.IsNullOrEmpty(order.Representative.Name)) order!.Representative = null;
			if (order.CostCenter is not null && string.IsNullOrEmpty(order.CostCenter.Name)) order!.CostCenter = null;
			if (order.Branch is not null && string.IsNullOrEmpty(order.Branch.Name)) order!.Branch = null;
		}

		public static void FooterCalculation(OrderVO order)
		{
			if (order?.OrderItems is null) return;

			// The order discount is the sum of row discounts over rows that hold an item; the
			// trailing empty row is left out.
			order!.DiscountedMoney = order.OrderItems
				.Where(o => o.Item is not null)
				.Sum(o => o.DiscountedMoney);

			var totalGross = order.TotalGross;
			var orderTotalNet = order.OrderTotalNet;
		}

		public static (decimal TotalDiscount, bool IsStillCalculating) OrderFooterDiscount(
		bool isDiscountInclusiveTax,
		OrderFDM fdm, IList<OrderItemVO> orderItems,
		decimal totalDiscount, bool isStillCalculating,
		string discountInput, decimal totalGross, decimal orderTotal)
		{
			// Nothing is recalculated for empty input, an empty grid, or while a previous pass is
			// still running; the incoming values are returned unchanged.
			if ((string.IsNullOrEmpty(discountInput) || orderItems.Count == 0) || isStillCalculating)
			{
				return (totalDiscount, isStillCalculating);
			}

			// The discount base is the tax-inclusive total or the gross total; a zero base returns
			// early and the formula is never evaluated.
			decimal baseAmount = isDiscountInclusiveTax ? orderTotal : totalGross;
			if (baseAmount == 0)
				return (totalDiscount, isStillCalculating);

			totalDiscount = (decimal)fdm.FormulaCalculation(discountInput, baseAmount);

			var items = orderItems.Where(o => o.Item is not null).ToList();
			// The share of each row is its TotalGross over itemsBase. Example: a discount of 30 on
			// a gross total of 300 with rows of 100 and 200 gives 10 and 20. Each share is rounded
			// to two places, so 10 over three equal rows gives 3.33 each, 9.99 in total.
			decimal itemsBase = isDiscountInclusiveTax ? items.Sum(o => o.TotalGross) : baseAmount;
			isStillCalculating = true;
			foreach (var item in items)
			{
				decimal itemBase = isDiscountInclusiveTax ? item.TotalGross : item.TotalGross;
				decimal distributed = itemsBase > 0 ? (totalDiscount * itemBase / itemsBase) : 0;
				item.DiscountedMoney = decimal.Round(distributed, AppFraction);
				// Discount receives the rounded money amount as text, so the row shows the amount
				// rather than the entered formula.
				item.Discount = item.DiscountedMoney.ToString();
			}
			isStillCalculating = false;

			return (totalDiscount, isStillCalculating);
		}

		public static void QuantityRound(IList<OrderItemVO> orderItems, int rowHandle, OrderPropertiesVO orderProperty)
		{
			// An out-of-range row handle or a switched-off setting leaves the quantity as it is;
			// decimal.Round rounds midpoints to even.
			if (orderProperty.QuantityRound && rowHandle >= 0 && rowHandle < orderItems.Count)
				orderItems[rowHandle].Quantity = decimal.Round(orderItems[rowHandle].Quantity, orderProperty.QuantityFraction);
		}

		public static void ItemPriceRound(IList<OrderItemVO> orderItems, int rowHandle, OrderPropertiesVO orderProperty, CurrencyVO? currency)
		{
			if (!orderProperty.ItemPriceRound || rowHandle < 0 || rowHandle >= orderItems.Count)
				return;

			// A positive ItemPriceFraction wins; otherwise the currency's fraction, or two places
			// with no currency. Example: 12.3456 with fraction 2 gives 12.35.
			orderItems[rowHandle].ItemPrice = orderProperty.ItemPriceFraction > 0
				? decimal.Round(orderItems[rowHandle].ItemPrice, orderProperty.ItemPriceFraction)
				: decimal.Round(orderItems[rowHandle].ItemPrice, currency is not null ? currency.Fraction : AppFraction);
		}

		public static void EnsureTrailingEmptyRow(IList<OrderItemVO> orderItems)
		{
			if (orderItems is null)
				return;

			// A row is added only when the list is empty or its last row holds an item, so
			// repeated calls never stack empty rows. The sequence is 1-based: three filled rows
			// give a new row with ItemSequence 4.
			if (orderItems.Count == 0 || orderItems[orderItems.Count - 1].Item is not null)
				orderItems.Add(new OrderItemVO { ItemSequence = orderItems.Count + 1 });
		}

		public static async Task InsertItemAsync(
				WebCommon.Base.PageBase page,
				DxGrid grid,
				OrderVO order,
				int rowHandle,
				decimal itemPrice,
				decimal itemQuantity,
				ItemAttributeVO secondaryUnit,
				StoreVO mainStore,
				TaxVO taxDefault,
				bool isTaxable,
				InvoiceSettingsVO invoiceSettings,
				string code)
		{
			// The passed row handle is replaced by the count of filled rows, so the insert targets
			// the first row after them.
			rowHandle = order.OrderItems.Count(o => o.Item is not null);

			var result = await new CommonBE().InsertOrderItemAsync(new OrderItemInsertRequest
			{
				Order = order,
				OrderItems = order.OrderItems,
				RowHandle = rowHandle,
				Code = code,
				ItemPrice = itemPrice,
				ItemQuantity = itemQuantity,
				SecondaryUnit = secondaryUnit,
				MainStore = mainStore,
				TaxDefault = taxDefault,
				IsTaxable = isTaxable,
				InvoiceSettings = invoiceSettings,
				SelectItemsAsync = async _ =>
				{
					// The item picker is the page's multi-selection dialog for items.
					return await page.SelectionDialog!
						.OpenMultiSelectionAsync<ItemVO>(SearchKinds.Item);
				},
				SelectParentOrderItemAsync = async _ =>
				{
					return null;
				},
				NotifyAsync = async message =>
				{
					page.ShowMessage(message, "Confirmation");
					await Task.CompletedTask;
				},
				PlaySoundItemInsert = order?.OrderProperty?.IsPlayingSound ?? false ? null : null
			});

			// On failure nothing is reloaded; a warning is shown only when the result carries one.
			if (!result.Success)
			{
				if (!string.IsNullOrEmpty(result.Warning))
					page.ShowWarning(result.Warning, "Warning");
				return;
			}

			// The grid is reloaded before focusing so that NextRowHandle refers to the refreshed
			// rows.
			grid.Reload();
			grid.SetFocusedRowIndex(result.NextRowHandle);
		}

		private static async Task ApplySingleItemToRowAsync(
			OrderVO order,
			IList<OrderItemVO> orderItems,
			int rowHandle,
			ItemVO item,
			decimal itemPrice,
			decimal itemQuantity,
			ItemAttributeVO secondaryUnit,
			StoreVO mainStore,
			TaxVO taxDefault,
			bool isTaxable,
			OrderFDM fdm)
		{
			// Fills one existing row from a selected item. The quantity defaults to 1, the order's
			// store wins over the main store, and a given secondary unit wins over the item's main
			// unit.
			if (rowHandle < 0 || rowHandle >= orderItems.Count)
				return;

			var orderItem = orderItems[rowHandle];
			orderItem.Item = item;
			orderItem.OrderParent = order;
			orderItem.Quantity = itemQuantity > 0 ? itemQuantity : 1;
			orderItem.Store = order.Store ?? mainStore;
			orderItem.Unit = secondaryUnit ?? await fdm.GetMainUnit(item);
			orderItem.CostCenter = order.CostCenter;

			// A percentage-based price is calculated from the order; otherwise a price of zero
			// means the price is looked up, and any other value is used as given.
			if (item.IsPricePercentage)
				orderItem.ItemPrice = fdm.SalePricePercentageCalculate(item, order);
			else if (itemPrice == 0)
				orderItem.ItemPrice = await fdm.GetItemPrice(order, item, secondaryUnit, false);
			else
				orderItem.ItemPrice = itemPrice;

			if (isTaxable && taxDefault is not null)
			{
				orderItem.Tax = taxDefault;
				orderItem.PercentageTax = taxDefault.PercentageTax;
			}
		}

		public static void DeleteOrderItem(IList<OrderItemVO> orderItems, int rowHandle, OrderPropertiesVO orderProperty)
		{
			if (rowHandle < 0 || rowHandle >= orderItems.Count)
				return;

			// Avoid keeps the row but zeroes its quantity and marks it Removed. Delete removes the
			// row only when it holds an item, so the trailing empty row survives; other kinds
			// change nothing.
			if (orderProperty.RemoveRowKind == InvoicePropertiesVO.RemoveRowKinds.Avoid)
			{
				orderItems[rowHandle].Quantity = 0;
				orderItems[rowHandle].RowStatus = InvoiceItemVO.RowStatuses.Removed;
			}
			else if (orderProperty.RemoveRowKind == InvoicePropertiesVO.RemoveRowKinds.Delete && orderItems[rowHandle].Item is not null)
			{
				orderItems.RemoveAt(rowHandle);
			}
		}

		public static void CopyFieldFromPreviousRow(IList<OrderItemVO> orderItems, int rowHandle, string fieldName)
		{
			// Row 0 has no previous row, so it and out-of-range handles are ignored.
			if (rowHandle <= 0 || rowHandle >= orderItems.Count)
				return;

			var prev = orderItems[rowHandle - 1];
			var current = orderItems[rowHandle];

			switch (fieldName)
			{
				case nameof(OrderItemVO.ItemPrice):
					current.ItemPrice = prev.ItemPrice;
					break;
				case nameof(OrderItemVO.ItemColor):
					current.ItemColor = prev.ItemColor;
					break;
				case nameof(OrderItemVO.Name):
				// Name and InputCode both copy the item itself with its unit; a field name not
				// listed is a no-op.
				case nameof(OrderItemVO.InputCode):
					current.Item = prev.Item;
					current.Unit = prev.Unit;
					break;
				case nameof(OrderItemVO.ItemSize):
					current.ItemSize = prev.ItemSize;
					break;
				case nameof(OrderItemVO.Quantity):
					current.Quantity = prev.Quantity;
					break;
				case nameof(OrderItemVO.Store):
					current.Store = prev.Store;
					break;
				case nameof(OrderItemVO.Discount):
					current.Discount = prev.Discount;
					current.DiscountedMoney = prev.DiscountedMoney;
					break;
				case nameof(OrderItemVO.Note):
					current.Note = prev.Note;
					break;
			}
		}

		public static void MoveOrderItemUp(IList<OrderItemVO> orderItems, int rowHandle)
		{
			// The swap needs a row above, so row 0 cannot move up and the last row cannot move
			// down.
			if (rowHandle <= 0 || rowHandle >= orderItems.Count)
				return;
			(orderItems[rowHandle], orderItems[rowHandle - 1]) = (orderItems[rowHandle - 1], orderItems[rowHandle]);
		}

		public static void MoveOrderItemDown(IList<OrderItemVO> orderItems, int rowHandle)
		{
			if (rowHandle < 0 || rowHandle >= orderItems.Count - 1)
				return;
			(orderItems[rowHandle], orderItems[rowHandle + 1]) = (orderItems[rowHandle + 1], orderItems[rowHandle]);
		}

		public static void ApplyStoreOnOrderItems(IList<OrderItemVO> orderItems, StoreVO store)
		{
			if (store is null || orderItems is null)
				return;
			foreach (var item in orderItems)
			{
				// Only rows that hold an item get the store; empty entry rows are left unchanged.
				if (item.Item is not null)
					item.Store = store;
			}
		}

		public static void MoveHiddenOrderItemsToBottom(IList<OrderItemVO> orderItems)
		{
			if (orderItems is null || !orderItems.Any(o => o.itemSpecialOfferParent is not null))
				return;
			var items = new List<OrderItemVO>();
			// The loop walks from the bottom up so that RemoveAt does not shift rows not yet
			// visited; the Contains check keeps the same instance from being collected twice.
			for (int i = orderItems.Count - 1; i > 0; i--)
			{
				if (orderItems[i].itemSpecialOfferParent is not null && !items.Contains(orderItems[i]))
				{
					items.Add(orderItems[i]);
					orderItems.RemoveAt(i);
				}
			}
			foreach (var item in items)
				orderItems.Add(item);
		}

		public static IList<OrderItemVO> PrepareOrderItemsForDisplay(IList<OrderItemVO> orderItems)
		{
			if (orderItems == null)
				return new List<OrderItemVO>();

			// Removed rows are hidden, but an empty row is kept even when marked Removed. The
			// result is a new list holding the same row objects, so adding the trailing row does
			// not change the source list.
			var items = orderItems
				.Where(o => o.RowStatus != InvoiceItemVO.RowStatuses.Removed || o.Item == null)
				.ToList();

			EnsureTrailingEmptyRow(items);
			return items;
		}

		public static async Task ImportRequestOrdersAsync(
			Data.VO.Store.OrderVO targetOrder,
			IList<Data.VO.Store.OrderVO> sourceOrders,
			decimal defaultItemQuantity,
			ItemAttributeVO secondaryUnit,
			StoreVO mainStore,
			TaxVO taxDefault,
			bool isTaxable,
			InvoiceSettingsVO invoiceSettings,
			OrderFDM fdm)
		{
			if (sourceOrders is null || sourceOrders.Count == 0)
				return;

			// All source orders must share one currency type; on a mix, or on no source orders,
			// the target is left untouched.
			var firstType = sourceOrders[0].Currency.Type;
			if (sourceOrders.Any(o => o.Currency.Type != firstType))
				return;

			targetOrder.Currency = sourceOrders[0].Currency;
			var first = sourceOrders[0];
			// The note comes only from the first source order, or is built from its code when that
			// order has no note.
			targetOrder.Note = string.IsNullOrEmpty(first.Note)
				? "Order Code : " + first.Code
				: first.Note;

			// Imported rows start right after the filled rows, so the first one lands in the
			// existing empty row, which assumes filled rows come first in the list.
			int rowIndex = targetOrder.OrderItems.Count(o => o.Item is not null);

			var allSourceItems = sourceOrders
				.SelectMany(so => so.OrderItems.Where(i => i.Id != Guid.Empty));

			foreach (var sourceItem in allSourceItems)
			{
				// A source row already linked through RequestItemSource is skipped, so importing
				// the same request twice adds no duplicates; rows with nothing left or not Active
				// are skipped too.
				if (targetOrder.OrderItems.Any(o => o.RequestItemSource?.Id == sourceItem.Id))
					continue;
				if (sourceItem.QuantityLeft <= 0 || sourceItem.RowStatus != InvoiceItemVO.RowStatuses.Active)
					continue;

				EnsureCapacityAt(targetOrder.OrderItems, rowIndex);

				var target = targetOrder.OrderItems[rowIndex];
				target.Item = sourceItem.Item;
				target.OrderParent = targetOrder;
				// The remaining quantity, not the original one, is carried over to the target row.
				target.Quantity = sourceItem.QuantityLeft;
				target.ItemPrice = sourceItem.ItemPrice;
				target.Store = sourceItem.Store;
				target.ItemColor = sourceItem.ItemColor;
				target.ItemSize = sourceItem.ItemSize;
				target.CostCenter = sourceItem.CostCenter;
				target.Note = sourceItem.Note?.ToString();
				target.RequestItemSource = sourceItem;
				target.Discount = sourceItem.Discount;
				target.DiscountedMoney = sourceItem.DiscountedMoney;
				target.Unit = secondaryUnit ?? await fdm.GetMainUnit(sourceItem.Item);

				rowIndex++;
			}

			// The order discount is rebuilt over all target rows, including rows that were there
			// before the import.
			targetOrder.DiscountedMoney = targetOrder.OrderItems.Sum(o => o.DiscountedMoney);

			// Customer, account and shipping address come from the first source order, and only
			// when it has a customer.
			if (first.CustomerSupplier is not null)
			{
				targetOrder.CustomerSupplier = first.CustomerSupplier;
				targetOrder.AccountClient = first.AccountClient;
				targetOrder.ShippingAddress = first.ShippingAddress;
			}

			EnsureTrailingEmptyRow(targetOrder.OrderItems);
		}

		private static void EnsureCapacityAt(IList<OrderItemVO> items, int index)
		{
			// Pads the list with empty rows up to and including index, each with the next 1-based
			// sequence; an index already present adds nothing. Example: 3 rows and index 4 add
			// rows with sequence 4 and 5.
			while (items.Count <= index)
				items.Add(new OrderItemVO { ItemSequence = items.Count + 1 });
		}

		public static async Task<AccountVO?> GetCustomerSupplierAccountAsync(OrderVO order, OrderFDM fdm)
		{
			// The lookup order is the customer's account, then a fetched account, then the order's
			// current AccountClient; only a fetched account is stored on the order.
			if (order.CustomerSupplier?.Account is not null)
				return order.CustomerSupplier.Account;

			if (order.CustomerSupplier is not null)
			{
				var account = await fdm.GetCustomerSupplierAccount(order.CustomerSupplier);
				if (account is not null)
				{
					order.AccountClient = account;
					return account;
				}
			}
			return order.AccountClient;
		}

		public static async Task<(AccountVO Account, string FullCode)> GetAccountByEntityAsync(AppBaseEntity entity, OrderFDM fdm)
		{
			return await fdm.GetAccountBy(entity);
		}

		public static void SetOrderGridConfigurations(DxGrid grid, OrderPropertiesVO orderProperty)
		{
			// Quantity and ItemPrice keep their own width; every other column gets a width.
			string[] ignoreWidthColumns = { "Quantity", "ItemPrice" };

			if (orderProperty.OrderPropertyGrids is not null && orderProperty.OrderPropertyGrids.Count > 0)
			{
				SetOrderGridConfigurations(grid, orderProperty, (propertyGrid, column) =>
				{
					if (!ignoreWidthColumns.Contains(propertyGrid.FieldId))
						column.MinWidth = propertyGrid.FieldWidth * 2;
					column.VisibleIndex = propertyGrid.SequenceOrder - 1;
					column.DataRowEditorVisible = !propertyGrid.IsReadOnly;
				});
			}
			else
			{
				SetDefaultColumnValues(grid, ignoreWidthColumns);
			}
		}

		private static void SetDefaultColumnValues(DxGrid grid, string[] ignoreWidthColumns)
		{
			// An exception while setting widths is swallowed, and EndUpdate in finally always
			// closes the update started here.
			try
			{
				grid.BeginUpdate();

				var columns = grid.GetColumns().OfType<DxGridDataColumn>().ToList();
				columns.ForEach(column =>
				{
					// Default widths are matched by column Name, not by field.
					if (!ignoreWidthColumns.Contains(column.Name))
						column.Width = $"{WebControls.Services.WebHelper.DefaultGridColumnWidth}px";
				});
			}
			catch (Exception)
			{}
			finally
			{
				grid.EndUpdate();
			}
		}

		public static void SetOrderGridConfigurations(DxGrid grid, OrderPropertiesVO orderProperty, Action<OrderPropertyGridVO, DxGridDataColumn> action)
		{
			grid.BeginUpdate();
			try
			{
				var columns = grid.GetColumns().OfType<DxGridDataColumn>().ToList();
				// Only settings marked IsShow are applied, in sequence order; a setting without a
				// column of the same Name is skipped.
				var orderPropertyGrids = orderProperty.OrderPropertyGrids
					.Where(o => o.IsShow)
					.OrderBy(o => o.SequenceOrder)
					.ToList();

				foreach (var propertyGrid in orderPropertyGrids)
				{
					var column = columns.FirstOrDefault(x => x.Name == propertyGrid.FieldId);
					if (column is not null)
						action?.Invoke(propertyGrid, column);
				}
			}
			catch { }
			finally
			{
				grid.EndUpdate();
			}
		}

		public static OrderPropertyGridVO GetGridSetting(OrderPropertiesVO orderProperty, string name)
		{
			// Returns null when no setting exists for the name; callers treat that as "use
			// defaults".
			if (orderProperty?.OrderPropertyGrids is null || orderProperty.OrderPropertyGrids.Count <= 0 || string.IsNullOrEmpty(name))
				return null!;
			return orderProperty.OrderPropertyGrids.FirstOrDefault(o => o.FieldId == name)!;
		}

		public static bool GetColumnVisibility(string name, OrderPropertiesVO orderProperty, bool isXSmallScreen)
		{
			var setting = GetGridSetting(orderProperty, name);
			// Extra-small screens hide every column; with no setting a column is visible on larger
			// screens, otherwise IsShow decides.
			if (setting is null) return !isXSmallScreen;
			return setting is not null && !isXSmallScreen && setting.IsShow;
		}

		public static string GetColumnWidth(string name, OrderPropertiesVO orderProperty, bool ignoreWidth = false)
		{
			var setting = GetGridSetting(orderProperty, name);
			if (setting is null) return $"{WebControls.Services.WebHelper.DefaultGridColumnWidth}px";
			// An unconfigured column gets the default width; a configured one gets its FieldWidth,
			// or an empty string when ignoreWidth is set.
			return ignoreWidth ? "" : $"{setting.FieldWidth}px";
		}

		public static async Task<string> SaveAsync(OrderVO order, OrderFDM fdm)
		{
			// The order discount is recalculated from the rows before the order is persisted.
			FooterCalculation(order);
			return await fdm.Persist(order);
		}

		public static async Task<string> DeleteAsync(OrderVO order, OrderFDM fdm)
		{
			// An order that was never saved has nothing to remove, so an empty string returns
			// without calling the FDM.
			if (order.Id == Guid.Empty)
				return string.Empty;
			return await fdm.RemoveToRecycle(order);
		}

		public static async Task<string> UpdateOrderStatusAsync(OrderVO order, OrderFDM fdm)
		{
			return await fdm.UpdateOrderStatus(order);
		}

		public static string FormatEntityDisplayText(string code, string name)
		{
			// Both values empty give an empty string, a missing code gives the name alone, and
			// otherwise "code : name", so "C01" and "North" give "C01 : North".
			if (string.IsNullOrEmpty(code) && string.IsNullOrEmpty(name))
				return string.Empty;
			return string.IsNullOrEmpty(code) ? name! : $"{code} : {name}";
		}
	}
}
