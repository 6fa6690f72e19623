/*
 * Applies per-field stock transfer settings to a DevExpress grid: for fields marked shown, it sets
 * each column's width, position and caption. When no settings exist, every column falls back to a
 * default width. Grid changes are batched between BeginUpdate and EndUpdate, with EndUpdate in a
 * finally block and exceptions swallowed. Two lookups answer visibility and width for a single
 * column by name, mapping ExpiryDate to either expiry field.
 */
using System;
using System.Collections.Generic;
using DevExpress.Blazor;
using Data.VO.Store.StockTransfer;
using WebControls.Services;


namespace WebCommon.Helper.Inventory
{
    public class WebStockTransferHelper
    {
        public static void SetStockTransferGridConfigurations(
    DxGrid grid,
    StockTransferPropertyVO stockTransferProperty)
        {
            // These three columns keep their existing width in both the configured path and the
            // default path.
            var ignoreWidthColumns = new[] { "Quantity", "ItemPrice", "Total" };

            // A null settings object or an empty list falls back to default widths.
            if (stockTransferProperty?.StockTransferPropertyGrids == null || stockTransferProperty.StockTransferPropertyGrids.Count <= 0)
            {
                // หาก StockTransferPropertyGrids เป็น null หรือมีไม่เพียงพอ ให้ตั้งค่าเป็นค่าปกติทั้งหมด
                SetDefaultColumnValues(grid, ignoreWidthColumns);
            }
            else
            {
                SetStockTransferGridConfigurations(grid, stockTransferProperty, (propertyGrid, column) =>
                {
                    if (!ignoreWidthColumns.Contains(propertyGrid.FieldId))
                        column.Width = $"{propertyGrid.FieldWidth * 2}px";
                    // SequenceOrder is one-based while VisibleIndex is zero-based, so 3 becomes 2.
                    column.VisibleIndex = propertyGrid.SequenceOrder - 1;
                    column.Caption = propertyGrid.Name;
                }, true);
            }
        }

        private static void SetDefaultColumnValues(DxGrid grid, string[] ignoreWidthColumns)
        {
            try
            {
                grid.BeginUpdate();
                var columns = grid.GetColumns().OfType<DxGridDataColumn>().ToList();
                columns.ForEach(x =>
                {
                    if (!ignoreWidthColumns.Contains(x.Name))
                        x.Width = $"{WebHelper.DefaultGridColumnWidth}px";
                });
            }
            catch (Exception ex)
            {

            }
            finally
            {
                grid.EndUpdate();
            }
        }
        public static void SetStockTransferGridConfigurations(
    DxGrid grid,
    StockTransferPropertyVO stockTransferProperty,
    Action<StockTransferPropertyGridVO, DxGridDataColumn> action,bool IsGrid = false)
        {
            grid.BeginUpdate();
            try
            {
                var currentColumns = grid.GetColumns().OfType<DxGridDataColumn>().ToList();
                // Only shown entries take part, ordered by SequenceOrder; columns with hidden
                // entries or no entry keep their current settings.
                var sortedPropertyGrids = stockTransferProperty?.StockTransferPropertyGrids?
                    .Where(o => o.IsShow)
                    .OrderBy(o => o.SequenceOrder)
                    .ToList() ?? new List<StockTransferPropertyGridVO>();

                for (int i = 0; i < sortedPropertyGrids.Count; i++)
                {
                    var propertyGrid = sortedPropertyGrids[i];

                    // Columns are matched where Name equals FieldId; an entry with no such column
                    // is skipped.
                    var column = currentColumns.FirstOrDefault(x => x.Name == propertyGrid.FieldId);

                    if (column != null)
                    {
                        if (column.Name.Contains("ExpiryDate") || sortedPropertyGrids.Any(o => o.FieldId.Equals(column.Name)))
                        {
                            action(propertyGrid, column);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                grid.EndUpdate();
            }
        }
        public static bool GetColumnVisibility(string name, StockTransferPropertyVO stockTransferProperty, bool isXSmallScreen)
        {
            if (stockTransferProperty?.StockTransferPropertyGrids is null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            // An exact FieldId match wins; only the name ExpiryDate falls back to the
            // ItemExpiryDateOut or ItemExpiryDateIn.ExpiryDate entry, whichever comes first.
            var propertyGrid =
                stockTransferProperty.StockTransferPropertyGrids.FirstOrDefault(o => o.FieldId.Equals(name)) ??
                (name.Equals("ExpiryDate")
                    ? stockTransferProperty.StockTransferPropertyGrids.FirstOrDefault(x =>
                        x.FieldId?.Equals("ItemExpiryDateOut") == true ||
                        x.FieldId?.Equals("ItemExpiryDateIn.ExpiryDate") == true)
                    : null);

            // A column is visible only when its entry exists, is marked shown, and the screen is
            // not extra-small.
            return propertyGrid != null && !isXSmallScreen && propertyGrid.IsShow;
        }
        public static string GetColumnWidth(string name, StockTransferPropertyVO stockTransferProperty, bool ignoreWidth)
        {
            if (stockTransferProperty?.StockTransferPropertyGrids is null || string.IsNullOrEmpty(name))
            {
                // With no settings or an empty name, the default width applies.
                return $"{WebHelper.DefaultGridColumnWidth}px";
            }

            var propertyGrid =
                stockTransferProperty.StockTransferPropertyGrids.FirstOrDefault(o => o.FieldId.Equals(name)) ??
                (name.Equals("ExpiryDate")
                    ? stockTransferProperty.StockTransferPropertyGrids.FirstOrDefault(x =>
                        x.FieldId?.Equals("ItemExpiryDateOut") == true ||
                        x.FieldId?.Equals("ItemExpiryDateIn.ExpiryDate") == true)
                    : null);

            // If settings exist but no entry matches, or if ignoreWidth is set, the width is an
            // empty string; otherwise FieldWidth is used undoubled, e.g. 60 gives "60px".
            if (propertyGrid == null) return "";

            return !ignoreWidth ? $"{propertyGrid.FieldWidth}px" : "";
        }
    }
}
