/*
 * Builds raw-material (bill of materials) view objects from query results and imports raw-material
 * rows from a spreadsheet. The two search methods read positional object arrays from ItemRawDAO
 * and copy each cell, in a fixed order, into new view objects, so the column order of the DAO
 * queries and the reading order here must match. The import loads every lookup list once, then
 * walks the sheet rows grouped by parent item. It builds one ItemRawVO per row, attaches it to its
 * parent, and passes all parents to MergeList in a single call.
 */
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.DAO.Store.Manufacturing;
using Data.VO;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Data.DAO.Commons.QueryExtension;
using System.Diagnostics.Metrics;
using static Data.DAO.Store.Manufacturing.ItemRawDAO;

namespace Business.Store.Manufacturing
{
    public class ItemRawBE
    {

        /// <summary>
        /// Shared by both search methods and by the final MergeList of the import; the import
        /// creates its other DAOs locally.
        /// </summary>
        private ItemRawDAO _dao = new ItemRawDAO();

        /// <summary>
        /// Each result row is a 41-cell array read by position: 0–3 are the raw-row fields, 4–17
        /// the item with its nine prices, 18–22 the parent item, 23–25 its group, 26–28 the unit,
        /// 29–31 the stage, 32–34 the color, 35–37 the size and 38–40 the store. Inserting or
        /// moving a query column shifts every later field.
        /// </summary>
        public async Task<IList<ItemRawVO>> GetItemRawsBySearch(string code
                                                                  , ItemVO item
                                                                  , ItemVO itemRawParam
                                                                  , Guid? itemGroup
                                                                  , Guid? stageId)
        {

            IList lst = await _dao.GetItemRawsBySearch(code, item, itemRawParam, itemGroup, stageId);
            IList<ItemRawVO> lstVO = new List<ItemRawVO>();
            int counter = 0;
            foreach (object[] itemObj in lst)
            {
                // Resetting the cursor for each row makes every array read from index 0, with each
                // counter++ advancing one cell.
                counter = 0;
                ItemRawVO m = new ItemRawVO();
                // Convert.ToDecimal and Convert.ToString turn a null cell into 0 or an empty
                // string, but the direct (Guid) and enum casts throw on null, so Id and
                // PricePolicy cells must be filled.
                m.Quantity = Convert.ToDecimal(itemObj[counter++]);
                m.ItemPrice = Convert.ToDecimal(itemObj[counter++]);
                m.PricePolicy = (ItemRawVO.PricePolicies)itemObj[counter++];
                m.Note = Convert.ToString(itemObj[counter++]);

                m.Item = new ItemVO();
                m.Item.Id = (Guid)itemObj[counter++];
                m.Item.Code = Convert.ToString(itemObj[counter++]);
                m.Item.Number = Convert.ToString(itemObj[counter++]);
                m.Item.LocalName = Convert.ToString(itemObj[counter++]);
                m.Item.EnglishName = Convert.ToString(itemObj[counter++]);
                m.Item.ManufacturingPrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.SpecialPrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.PurchasePrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.SalePrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.AveragePrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.CostPrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.LastEntryPrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.WholesalePrice = Convert.ToDecimal(itemObj[counter++]);
                m.Item.WholesalePriceHalf = Convert.ToDecimal(itemObj[counter++]);

                m.ItemParent = new ItemVO();
                m.ItemParent.Id = (Guid)itemObj[counter++];
                m.ItemParent.Code = Convert.ToString(itemObj[counter++]);
                m.ItemParent.Number = Convert.ToString(itemObj[counter++]);
                m.ItemParent.LocalName = Convert.ToString(itemObj[counter++]);
                m.ItemParent.EnglishName = Convert.ToString(itemObj[counter++]);
                // Group, unit, stage, color, size and store are filled with code and names only;
                // no Id is read for them.
                m.ItemParent.ItemGroup = new StoreVO();
                m.ItemParent.ItemGroup.Code = Convert.ToString(itemObj[counter++]);
                m.ItemParent.ItemGroup.LocalName = Convert.ToString(itemObj[counter++]);
                m.ItemParent.ItemGroup.EnglishName = Convert.ToString(itemObj[counter++]);
               
                m.Unit = new ItemAttributeVO();
                m.Unit.Code = Convert.ToInt32(itemObj[counter++]);
                m.Unit.LocalName = Convert.ToString(itemObj[counter++]);
                m.Unit.EnglishName = Convert.ToString(itemObj[counter++]);
                
                m.Stage = new ManufacturingStageVO();
                m.Stage.Code = Convert.ToString(itemObj[counter++]);
                m.Stage.LocalName = Convert.ToString(itemObj[counter++]);
                m.Stage.EnglishName = Convert.ToString(itemObj[counter++]);

                m.ItemColor = new ItemAttributeVO();
                m.ItemColor.Code = Convert.ToInt32(itemObj[counter++]);
                m.ItemColor.LocalName = Convert.ToString(itemObj[counter++]);
                m.ItemColor.EnglishName = Convert.ToString(itemObj[counter++]);

                m.ItemSize = new ItemAttributeVO();
                m.ItemSize.Code = Convert.ToInt32(itemObj[counter++]);
                m.ItemSize.LocalName = Convert.ToString(itemObj[counter++]);
                m.ItemSize.EnglishName = Convert.ToString(itemObj[counter++]);

                m.Store = new StoreVO();
                m.Store.Code = Convert.ToString(itemObj[counter++]);
                m.Store.LocalName = Convert.ToString(itemObj[counter++]);
                m.Store.EnglishName = Convert.ToString(itemObj[counter++]);

                lstVO.Add(m);
            }

            return lstVO;
        }

        /// <summary>
        /// Returns lightweight items holding only Id, code and names, read from cells 0–3 of each
        /// row.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemRawBy(Guid groupId, string code)
        {

            IList lst = await _dao.GetItemRawBy(groupId, code);
            IList<ItemVO> lstVO = new List<ItemVO>();
            int counter = 0;
            foreach (object[] itemObj in lst)
            {
                counter = 0;
                var m = new ItemVO();
                m.Id = (Guid)itemObj[counter++];
                m.Code = Convert.ToString(itemObj[counter++]);
                m.LocalName = Convert.ToString(itemObj[counter++]);
                m.EnglishName = Convert.ToString(itemObj[counter++]);

                lstVO.Add(m);
            }

            return lstVO;
        }
        /// <summary>
        /// Expects the columns ParentItemCode, ItemCode, Quantity, ItemPrice, PricePolicy,
        /// UnitNumber, StageCode, ItemColorCode, ItemSizeCode and StoreCode. Any failed lookup or
        /// conversion throws before MergeList, so nothing from the sheet is merged. The result is
        /// the count of attached rows as a string, e.g. "12".
        /// </summary>
        public async Task<String> ImportRawItems_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            // --Check Validation ParentItemCode
            ItemBE itemBE = new ItemBE();
            ItemRawDAO daoItemRaw = new ItemRawDAO();
            ItemUnitDAO daoMU = new ItemUnitDAO();
            ItemAttributeDAO daoUnit = new ItemAttributeDAO();
            StoreDAO daoStore = new StoreDAO();
            ManufacturingStageDAO daoStage = new ManufacturingStageDAO();

            // Parent codes are resolved with an extra filter limiting them to manufacturing item
            // classes; an empty result aborts the import.
            var itemParentList = await itemBE.getItemsByCode(dataTable, "ParentItemCode",
                "AND itemClass.IsManufacturing = true");
            if (itemParentList == null || itemParentList.Count == 0)
            {
                throw new Exception("there is no Manufacturing Items");
            }

            var itemList = await itemBE.getItemsByCode(dataTable, "ItemCode", "");

            IList<StoreVO> storeList = new List<StoreVO>();
            // Each lookup list is fetched once and reused for every row; stores come only from
            // StoreVO.Kinds.Group entries.
            storeList = await daoStore.GetBy(StoreVO.Kinds.Group, string.Empty);

            IList<ItemAttributeVO> UnitList = new List<ItemAttributeVO>();
            UnitList = await daoUnit.GetBy(ItemAttributeVO.Kinds.Unit, string.Empty,null);

            IList<ItemAttributeVO> colorList = new List<ItemAttributeVO>();
            colorList = await daoUnit.GetBy(ItemAttributeVO.Kinds.Color, string.Empty,null);

            IList<ItemAttributeVO> sizeList = new List<ItemAttributeVO>();
            sizeList = await daoUnit.GetBy(ItemAttributeVO.Kinds.Size, string.Empty,null); // Size

            // Stages are fetched only for StageCode values that occur in the sheet.
            IList<ManufacturingStageVO> manufacturingStageList = await getManufacturingStages(dataTable);

            int counter = 0;
            string cellValue = string.Empty;
            // Rows are visited parent by parent, not in sheet order. Rows whose ParentItemCode
            // matches none of the returned parents are never visited, so they are skipped without
            // error.
            foreach (ItemVO itemParent in itemParentList)
            {
                DataRow[] dr = dataTable.AsEnumerable()
                    .Where(row => row["ParentItemCode"].ToString().Equals(itemParent.Code)).ToArray();

                if (itemParent.ItemRaws == null)
                {
                    itemParent.ItemRaws = new List<ItemRawVO>();
                }

                foreach (var item in dr)
                {
                    // CurrentRow advances before validation, so after an exception it counts the
                    // rows visited up to and including the failing one; because of the grouping
                    // this is not the sheet's own row index.
                    excelRecordMessages.CurrentRow++;
                    // --Check Validation ItemCode
                    var itemCode = Convert.ToString(item["ItemCode"]);
                    if (!itemList.Any(o => o.Code.Equals(itemCode)))
                        throw new Exception("Item Code " + itemCode + " not exist");

                    ItemRawVO itemRaw = new ItemRawVO();
                    itemRaw.Item = itemList.First(o => o.Code.Equals(Convert.ToString(item["ItemCode"])));
                    itemRaw.Quantity = Convert.ToDecimal(item["Quantity"]);
                    itemRaw.ItemPrice = Convert.ToDecimal(item["ItemPrice"]);
                    cellValue = Convert.ToString(item["PricePolicy"]);
                    // An empty cell leaves the default policy; a filled one must be an enum member
                    // name or numeric value, or Enum.Parse throws.
                    if (!string.IsNullOrEmpty(cellValue))
                    {
                        var value = (ItemRawVO.PricePolicies)Enum.Parse(typeof(ItemRawVO.PricePolicies), cellValue);
                        itemRaw.PricePolicy = value;
                    }
                    // UnitNumber is required: First throws when no unit has that integer code.
                    // Stage, color, size and store use the same First lookup, but only when their
                    // cells are non-empty.
                    itemRaw.Unit = UnitList.First(o => o.Code.Equals(Convert.ToInt32(item["UnitNumber"])));
                    cellValue = Convert.ToString(item["StageCode"]);
                    if (!string.IsNullOrEmpty(cellValue))
                        itemRaw.Stage = manufacturingStageList.First(o => o.Code.Equals(cellValue));
                    int cellValueInt = 0;
                    if (!string.IsNullOrEmpty(Convert.ToString(item["ItemColorCode"])))
                    {
                        cellValueInt = Convert.ToInt32(item["ItemColorCode"]);
                        itemRaw.ItemColor = colorList.First(o => o.Code.Equals(cellValueInt));
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(item["ItemSizeCode"])))
                    {
                        cellValueInt = Convert.ToInt32(item["ItemSizeCode"]);
                        itemRaw.ItemSize = sizeList.First(o => o.Code.Equals(cellValueInt));
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(item["StoreCode"])))
                        itemRaw.Store = storeList.First(o => o.Code.Equals(Convert.ToString(item["StoreCode"])));

                    // The new row points back to its parent and is appended after whatever
                    // ItemRaws already holds.
                    itemRaw.ItemParent = itemParent;
                    itemParent.ItemRaws.Add(itemRaw);
                    counter++;
                }
            }

            // Every parent is passed, including parents that gained no rows.
            await _dao.MergeList(itemParentList);

            return $"{counter}";
        }

        /// <summary>
        /// Collects the distinct StageCode strings of all sheet rows in first-seen order; an empty
        /// cell adds an empty string.
        /// </summary>
        private async Task<IList<ManufacturingStageVO>> getManufacturingStages(DataTable dataTable)
        {
            IList<string> codeList = new List<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                string code = Convert.ToString(row["StageCode"]);
                if (!codeList.Contains(code))
                {
                    codeList.Add(code);
                }
            }

            return await new ManufacturingStageDAO().GetManufacturingStagesBy(codeList);
        }


    }
}
