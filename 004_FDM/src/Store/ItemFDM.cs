/*
 * Facade between the item screens and the lower layers for items, units, prices, price changes, QR
 * entries, add-ons, raw materials, manufacturing stages and item settings. Each method creates a
 * new ItemBE, ItemDAO, StoreDAO, ItemAttributeBE, ItemRawBE, ManufacturingStageBE or
 * ItemSettingDAO and forwards its arguments, so nothing is shared between calls and no call order
 * is needed. Writes, imports and price calculations go through business classes apart from item
 * settings, while several lookups read a DAO directly. Persist, delete and import calls hand back
 * the lower layer's string result unchanged.
 */
using Business.Settings;
using Business.Store;
using Business.Store.Manufacturing;
using Data;
using Data.CommonMethods;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;
using System.Data;

namespace FDM.Store
{
    public class ItemFDM : FDMBase
    {
        public async Task<ItemVO> GetNewItem(Guid groupId)
        {
            return await new ItemBE().GetNewItem(groupId);
        }
        public async Task<IList<ItemQRVO>> GetItemQR()
        {
            return await new ItemBE().GetItemQR();
        }

        /// <summary>
        /// Persist has four overloads, chosen by argument type: ItemVO, ItemPriceChangeVO, a list
        /// of ItemQRVO and ItemSettingVO.
        /// </summary>
        public async Task<string> Persist(ItemVO item)
        {
            return await new ItemBE().Persist(item);
        }

        public async Task<string> Persist(ItemPriceChangeVO itemPriceChange)
        {
            return await new ItemBE().Persist(itemPriceChange);
        }

        /// <summary>
        /// Asks StoreDAO.GetBy for stores of kind ItemGroup with an empty text argument, which is
        /// the same call GetAllKindBy makes with a caller-chosen kind and text.
        /// </summary>
        public async Task<IList<StoreVO>> ItemGroups()
        {
            return await new StoreDAO().GetBy(StoreVO.Kinds.ItemGroup, "");
        }


        public async Task<string> DeleteById(Guid itemId)
        {
            return await new ItemBE().DeleteById(itemId);
        }

        /// <summary>
        /// Returns the same list as GetManufacturingStageAll below, because both call
        /// ManufacturingStageBE.GetManufacturingStageAll with no filter.
        /// </summary>
        public async Task<IList<ManufacturingStageVO>> getItemRawStageBy()
        {
            return await new ManufacturingStageBE().GetManufacturingStageAll();
        }

        /// <summary>
        /// The unit and the full list of units are both handed to ItemBE.GetNextBarCode, which
        /// produces the returned barcode string.
        /// </summary>
        public async Task<string> GetNextBarCode(ItemUnitVO itemUnit, IList<ItemUnitVO> Units)
        {
            return await new ItemBE().GetNextBarCode(itemUnit, Units);
        }

        /// <summary>
        /// Reads five decimals for the item straight from ItemDAO.getItemPrices, and their order is
        /// fixed by that DAO method.
        /// </summary>
        public async Task<Tuple<decimal, decimal, decimal, decimal, decimal>> GetItemPrices(Guid itemId)
        {
            return await new ItemDAO().getItemPrices(itemId);
        }
        
        public async Task<string> ItemsImport(DataTable dataTable)
        {
            return await new ItemBE().AsyncItemsImport(dataTable);
        }
        
        public async Task<IList<ItemVO>> GetFavoriteItemBy(ItemVO.Favorites favorite)
        {
            return await new ItemDAO().GetFavoriteItemBy(favorite);
        }

        /// <summary>
        /// Price changes can be deleted three ways: by id, as a whole ItemPriceChangeVO, or one
        /// detail row at a time below.
        /// </summary>
        public async Task<string> DeleteItemPriceChangeById(Guid itemPriceChangeID)
        {
            return await new ItemBE().DeleteItemPriceChangeById(itemPriceChangeID);
        }
        
        public async Task<string> DeleteItemPriceChangeDetail(ItemPriceChangeDetailVO itemPriceChangeDetail)
        {
            return await new ItemBE().DeleteItemPriceChangeDetail(itemPriceChangeDetail);
        }

        public async Task<string> DeleteItemPriceChange(ItemPriceChangeVO itemPriceChange)
        {
            return await new ItemBE().DeleteItemPriceChange(itemPriceChange);
        }

        public async Task<ItemVO> GetFirstItem()
        {
            return await new ItemDAO().GetFirstItem();
        }

        public async Task<ItemVO> GetItemByNumber(int number)
        {
            return await new ItemDAO().GetItemByNumber(number);
        }

        public async Task<ItemVO> GetLastItem()
        {
            return await new ItemDAO().GetLastItem();
        }

        public async Task<IList<StoreVO>> GetAllKindBy(StoreVO.Kinds kind,string str)
        {
            return await new StoreDAO().GetBy(kind, str);
        }

        public async Task<IList<ItemVO>> GetFavoriteItemByGroup(Guid groupId)
        {
            // Delegates to the general ItemBE.GetBy query with only the group id set, passing
            // empty text, false, Filters.None and null for the five remaining arguments.
            return await new ItemBE().GetBy(groupId, "", false, ItemVO.Filters.None, null, null, null, null, null);
        }

        public async Task<string> Persist(IList<ItemQRVO> itemQAVOs)
        {
            return await new ItemBE().Persist(itemQAVOs);
        }

        public async Task<IList<ItemVO>> GetItemsBy(Guid groupId)
        {
            return await new ItemDAO().GetItemsBy(groupId);
        }

        /// <summary>
        /// Although it sits in the item facade, this check is answered by ItemAttributeBE.
        /// </summary>
        public async Task<bool> HasUnitTransactions_ForItem(ItemUnitVO itemUnit)
        {
            return await new ItemAttributeBE().HasUnitTransactions_ForItem(itemUnit);
        }

        public async Task<IList<ItemAttributeVO>> GetUnitAll()
        {
            return await new ItemAttributeBE().GetUnitAll();
        }

        public async Task<IList<ManufacturingStageVO>> GetManufacturingStageAll()
        {
            return await new ManufacturingStageBE().GetManufacturingStageAll();
        }

        /// <summary>
        /// Because the method is not async and dereferences search while building the call, a null
        /// search throws at call time rather than inside the returned task. Code, Item, ItemRaw,
        /// ItemGroup and StageId are read from an InvoiceFDM.Search, not from a search type of this
        /// class.
        /// </summary>
        public Task<IList<ItemRawVO>> GetItemRawsBySearch(InvoiceFDM.Search search)
        {
            return new ItemRawBE().GetItemRawsBySearch(search.Code, search.Item, search.ItemRaw, search.ItemGroup, search.StageId);
        }

        /// <summary>
        /// The Excel import methods pass the table and the ExcelRecordMessages object through
        /// unchanged, to ItemBE or, for raw items, to ItemRawBE.
        /// </summary>
        public async Task<string> ImportItemUnit_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            return await new ItemBE().ImportItemUnit_FromExcel(dataTable, excelRecordMessages);
        }

        public async Task<IList<ItemVO>> GetItemListBy(IList<Guid> ids, string unitBarCode, string groupName)
        {
            return await new ItemBE().GetItemListBy(ids, unitBarCode, groupName);
        }

        public async Task<string> ImportRawItems_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            return await new ItemRawBE().ImportRawItems_FromExcel(dataTable, excelRecordMessages);
        }

        public async Task<IList<ItemVO>> GetItemsBy(List<Guid> itemIds)
        {
            return await new ItemBE().GetItemsBy(itemIds);
        }

        public async Task<string> ImportUnitsPrice_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            return await new ItemBE().ImportUnitsPrice_FromExcel(dataTable, excelRecordMessages);
        }

        /// <summary>
        /// Because item is passed by ref, ItemBE.SalePriceFormulaCalculate may replace the caller's
        /// ItemVO reference as well as change its fields.
        /// </summary>
        public void SalePriceFormulaCalculate(ref ItemVO item)
        {
            new ItemBE().SalePriceFormulaCalculate(ref item);
        }

        public async Task<IList<ItemPriceChangeVO>> GetItemPriceChangesByEffectDate(DateTime fromDate,DateTime toDate, ItemVO item)
        {
            return await new ItemBE().GetItemPriceChangesByEffectDate(fromDate,toDate, item);
        }

        public async Task<ItemPriceChangeVO> GetItemPriceChangeVOByID(Guid itemPriceChangeId)
        {
            // An empty id returns null at once without creating ItemBE, so callers must handle a
            // null result.
            if (itemPriceChangeId==Guid.Empty)
            {
                return null;
            }
            return await new ItemBE().GetItemPriceChangeVOByID(itemPriceChangeId);
        }

        public async Task<ItemPriceChangeVO> GetNewItemPriceChangeVO()
        {
            return await new ItemBE().GetNewItemPriceChangeVO();
        }

        public async Task<string> ImportItemPrices_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            return await new ItemBE().ImportItemPrices_FromExcel(dataTable, excelRecordMessages);
        }

        /// <summary>
        /// Returns no value, and the item and the bool flag go unchanged to
        /// ItemBE.CalacPriceIncludedTax.
        /// </summary>
        public async Task CalacPriceIncludedTax(ItemVO item,bool IsSalePriceIncludeTaxFocused)
        {
            await new ItemBE().CalacPriceIncludedTax(item, IsSalePriceIncludeTaxFocused);
        }


        /// <summary>
        /// Generic lookup where T must derive from AppBaseEntity, and className is forwarded with
        /// the id to ItemDAO.getOneRecordById.
        /// </summary>
        public async Task<T> getOneRecordById<T>(Guid id, string className) where T : AppBaseEntity
        {
            return await new ItemDAO().getOneRecordById<T>(id, className);
        }

        public async Task<IList<ItemQRVO>> GetItemQRList(string itemCode)
        {
            return await new ItemBE().GetItemQRList(itemCode);
        }

        public async Task<ItemSettingVO> GetItemSetting()
        {
            return await new ItemSettingDAO().GetItemSetting();
        }

        /// <summary>
        /// Settings are saved directly through ItemSettingDAO.PersistAsync with no business-layer
        /// step, unlike the other Persist overloads.
        /// </summary>
        public async Task<string> Persist(ItemSettingVO itemSetting)
        {
            return await new ItemSettingDAO().PersistAsync(itemSetting);
        }

        /// <summary>
        /// Synchronous, it returns the string from ItemBE.ExportaddOnsListToExcel for the given
        /// folder and add-ons list.
        /// </summary>
        public string ExportaddOnsListToExcel(string selectedFolderPath, IList<AddOnsVO> addOnsList)
        {
            return new ItemBE().ExportaddOnsListToExcel(selectedFolderPath, addOnsList);
        }

        public async Task<string> ImportItemAddOnsFromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            return await new ItemBE().ImportItemAddOnsFromExcel(dataTable, excelRecordMessages);
        }

        /// <summary>
        /// Both add-on price setters are synchronous, return nothing and run ItemBE's matching
        /// method on the given AddOnsVO.
        /// </summary>
        public void SetItemPriceIncludeTaxForAddOns(AddOnsVO addOns)
        {
            new ItemBE().SetItemPriceIncludeTaxForAddOns(addOns);
        }

        public void SetItemPriceForAddOns(AddOnsVO addOns)
        {
            new ItemBE().SetItemPriceForAddOns(addOns);
        }
    }
}
