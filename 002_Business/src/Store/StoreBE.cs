/*
 * Handles the store tree, whose StoreVO nodes carry a Kind such as Store, Shelf or ItemGroup and a
 * NodeType of Node or Leaf. Saving validates first and then persists; when SaveItemGroupRoot is
 * set, it also walks down the subtree and stamps each item with its root group. Several getters
 * turn raw object[] rows from the DAO into StoreVO or ShelfItemVO by column position, so their
 * read order must match the column order of the DAO queries. The shelf quantity list adds every
 * empty leaf shelf and is sorted by top-level parent name, then shelf name.
 */
using Data.DAO.Store;
using Data.VO.Store;
using System;
using Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.Search.Store;
using Data.VO.Commons;
using Data.DAO.Commons;

namespace Business.Store
{
    public class StoreBE
    {
        /// <summary>
        /// Shared DAO for most methods; GetNewStore, Delete and some getters create their own
        /// StoreDAO instead.
        /// </summary>
        StoreDAO dao = new StoreDAO();
        public async Task<string> Persist(StoreVO store)
        {
            await validation(store);
            string id = await dao.PersistAsync(store);
            // When item group roots are updated, the caller gets this fixed text in place of the
            // id returned by PersistAsync.
            if (store.SaveItemGroupRoot)
            {
                await itemGroupRootSave(store);
                return "item Group Root Save have been saved";
            }
            return id;
        }
        private async Task itemGroupRootSave(StoreVO store)
        {
            // Only non-store kinds, such as item groups, go through the subtree walk.
            if (store.Kind == StoreVO.Kinds.Store) { return; }
            await GetAllSubGroups(store);
        }

        /// <summary>
        /// Recursive walk: a leaf loads its items, looks up its root parent and writes that root
        /// into each item's ItemGroupRoot, while a node recurses into each child; a type that is
        /// neither Node nor Leaf does nothing.
        /// </summary>
        public async Task GetAllSubGroups(StoreVO group)
        {
            if (group.Type == StoreVO.NodeTypes.Leaf)
            {
                IList<ItemVO> items = await new ItemDAO().GetItemsBy_ReadyOnly(group.Id);
                StoreVO rootParent = await dao.GetRootParent(group);
                foreach (ItemVO item in items)
                {
                    await dao.UpdateAsync(item, "ItemGroupRoot", rootParent);
                }
            }
            if (group.Type == StoreVO.NodeTypes.Node)
            {
                foreach (StoreVO child in await dao.GetAllChildrenByParentId(group.Id))
                {
                    await GetAllSubGroups(child);
                }
            }
        }



        private async Task validation(StoreVO store)
        {

            // A node may not be its own parent, so a shelf whose parent id equals its own id is
            // rejected.
            if (store.Parent != null && store.Id == store.Parent.Id) { throw new BEException(store.Code.ToString(), BEException.MessageNumber.ParentCanNotBeTheSameItem); }
            if (string.IsNullOrEmpty(store.LocalName)) { throw new BEException(store.Name, BEException.MessageNumber.FieldIsRequired); }
            if (await dao.isCodeExist(store)) { throw new BEException(store.Code.ToString(), BEException.MessageNumber.CodeExist); }

            // The main-store check runs only for new records, whose Id is still Guid.Empty.
            if (store.Id == Guid.Empty && await dao.isMainStoreExist(store))
            {
                throw new BEException(store.Code.ToString(), BEException.MessageNumber.OnlyOneIsDefault);
            }
            if (store.Id == Guid.Empty)
            {
                // New records take the next number for their kind; existing records keep the
                // number they have.
                store.Number = await dao.GetLastNumber(store.Kind);
            }
            if (store.Kind == StoreVO.Kinds.Shelf)
            {
                // A shelf must have a parent; the message names "parent" for a leaf shelf and
                // "store" for a node shelf.
                if (store.Parent == null) { throw new BEException(store.Type == StoreVO.NodeTypes.Leaf ? "parent" : "store", BEException.MessageNumber.FieldIsNull); }
                // A node shelf cannot sit under another shelf, so only a leaf may hang below a
                // shelf.
                if (store.Parent.Kind == StoreVO.Kinds.Shelf && store.Type == StoreVO.NodeTypes.Node) { throw new BEException("type", BEException.MessageNumber.SelectType); }

            }

        }

        /// <summary>
        /// The code is the next number for the kind, and the parent is set only when it is a Node.
        /// For a shelf the parent argument must be given, because its Kind is read: a shelf
        /// directly under a Store becomes a Node, and any other shelf becomes a Leaf.
        /// </summary>
        public async Task<StoreVO> GetNewStore(StoreVO.Kinds kind, StoreVO parent = null)
        {
            StoreDAO dao = new StoreDAO();
            StoreVO store = new StoreVO();
            store.Code = Convert.ToString(await dao.GetLastNumber(kind));
            store.Kind = kind;
            if (parent?.Type == StoreVO.NodeTypes.Node) { store.Parent = parent; }
            if (kind == StoreVO.Kinds.Shelf)
            {
                if (parent.Kind == StoreVO.Kinds.Store) { store.Type = StoreVO.NodeTypes.Node; } else { store.Type = StoreVO.NodeTypes.Leaf; }
            }
            return store;
        }

        public async Task<string> Delete(StoreVO store)
        {
            StoreDAO daoStore = new StoreDAO();

            // The main store can never be deleted.
            if (store.IsMain) { throw new BEException(store.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty); }
            return await daoStore.DeleteAsync(store);

        }

        public async Task<IList<StoreVO>> GetDiscountItemGroupsBy(StoreVO.Kinds kinds, DiscountVO discount)
        {

            // With no discount groups, one freshly generated Guid is put in the list, so the DAO
            // always receives a non-empty id list.
            List<Guid> discountGroupIds = new List<Guid>();
            if (discount != null && discount.DiscountItemGroups != null && discount.DiscountItemGroups.Count > 0)
            {
                discountGroupIds = discount.DiscountItemGroups.Where(o => o.ItemGroup != null).Select(o => o.ItemGroup.Id).ToList();
            }
            else { discountGroupIds.Add(Guid.NewGuid()); }

            IList<StoreVO> stores = await new StoreDAO().GetDiscountItemGroupsBy(discountGroupIds, StoreVO.Kinds.ItemGroup);
            // The discount's own groups are added after the query and flagged IsShow; entries with
            // no ItemGroup are skipped.
            if (discount != null && discount.DiscountItemGroups != null && discount.DiscountItemGroups.Count > 0)
            {
                foreach (var discountGroup in discount.DiscountItemGroups)
                {
                    if (discountGroup.ItemGroup != null)
                    {
                        discountGroup.ItemGroup.IsShow = true;
                        stores.Add(discountGroup.ItemGroup);
                    }
                }
            }
            // Codes are strings, so they sort as text: "10" comes before "9".
            stores = stores.OrderBy(o => o.Code).ToList();
            return stores;
        }

        public async Task<IList<StoreVO>> GetItemGroupsBy(DiscountVO discountItem)
        {
            IList objects = await new DiscountDAO().GetItemGroupsBy(discountItem);
            IList<StoreVO> stores = new List<StoreVO>();
            // Each row holds id, code, local name and English name, in that order.
            foreach (object[] objects1 in objects)
            {
                StoreVO store = new StoreVO();
                store.Id = (Guid)objects1[0];
                store.Code = Convert.ToString(objects1[1]);
                store.LocalName = Convert.ToString(objects1[2]);
                store.EnglishName = Convert.ToString(objects1[3]);
                stores.Add(store);
            }

            return stores;
        }

        public async Task<IList<StoreVO>> GetStoreListBy(IList<string> storeCodeList)
        {
            // A null or empty code list returns an empty list without running a query.
            if (storeCodeList == null || storeCodeList.Count == 0) { return new List<StoreVO>(); }
            IList listTemp = await new StoreDAO().GetStoreListBy(storeCodeList, StoreVO.Kinds.Store);
            IList<StoreVO> list = new List<StoreVO>();
            Int32 index = 0;
            // Each row holds id, code and kind, in that order.
            foreach (object[] objects in listTemp)
            {
                index = 0;
                StoreVO store = new StoreVO();
                store.Id = (Guid)objects[index++];
                store.Code = Convert.ToString(objects[index++]);
                store.Kind = (StoreVO.Kinds)objects[index++];
                list.Add(store);
            }
            return list;
        }
        public async Task<IList<StoreVO>> GetStoreBy(string code = "", StoreVO.Kinds kind = StoreVO.Kinds.Store, StoreVO.NodeTypes nodeType = StoreVO.NodeTypes.Node)
        {
            IList listTemp = await dao.GetStoreBy(code, kind, nodeType );
            Int32 index = 0;
            IList<StoreVO> list = new List<StoreVO>();
            // Row layout: id, code, local name, English name, node type, photo, colour, then
            // parent id, local name and English name; the parent is built only when the parent id
            // column is not null.
            foreach (object[] objects in listTemp)
            {
                index = 0;
                StoreVO store = new StoreVO();
                store.Id = (Guid)objects[index++];
                store.Code = Convert.ToString(objects[index++]);
                store.LocalName = Convert.ToString(objects[index++]);
                store.EnglishName = Convert.ToString(objects[index++]);
                store.Type= (StoreVO.NodeTypes)(objects[index++]);
                store.Photo = (byte[])(objects[index++]);
                store.ArgbColor = Convert.ToInt32(objects[index++]);
                if ( objects[index]!=null)
                {
                    store.Parent =new StoreVO();
                    store.Parent.Id = (Guid)objects[index++];
                    store.Parent.LocalName= Convert.ToString(objects[index++]);
                    store.Parent.EnglishName = Convert.ToString(objects[index++]);
                }
                
                list.Add(store);
            }
            return list;
        }


        /// <summary>
        /// Each row has 26 columns: shelf item id and quantity, six shelf columns, seven parent
        /// columns, seven grandparent columns, then four item columns; index tracks the position,
        /// so the read order must match the query.
        /// </summary>
        public async Task<IList<ShelfItemVO>> GetShelfQuantityListBy(ShelfQuantitySH search)
        {
            IList listTemp = await dao.GetShelfQuantityListBy(search);
            IList<ShelfItemVO> list = new List<ShelfItemVO>();
            Int32 index = 0;
            foreach (object[] objects in listTemp)
            {
                index = 0;
                ShelfItemVO shelfItem = new ShelfItemVO();
                shelfItem.Id = (Guid)objects[index++];
                shelfItem.Quantity = Convert.ToDecimal(objects[index++]);
                shelfItem.Shelf = new StoreVO();
                shelfItem.Shelf.Id = (Guid)objects[index++];
                shelfItem.Shelf.Code = Convert.ToString(objects[index++]);
                shelfItem.Shelf.LocalName = Convert.ToString(objects[index++]);
                shelfItem.Shelf.EnglishName = Convert.ToString(objects[index++]);
                shelfItem.Shelf.Type=(StoreVO.NodeTypes)(objects[index++]);
                shelfItem.Shelf.Kind = (StoreVO.Kinds) (objects[index++]);
                shelfItem.Shelf.Parent = new StoreVO();
                shelfItem.Shelf.Parent.Id = (Guid)objects[index++];
                shelfItem.Shelf.Parent.Code = Convert.ToString(objects[index++]);
                shelfItem.Shelf.Parent.LocalName = Convert.ToString(objects[index++]);
                shelfItem.Shelf.Parent.EnglishName = Convert.ToString(objects[index++]);
                shelfItem.Shelf.Parent.Type = (StoreVO.NodeTypes)(objects[index++]);
                shelfItem.Shelf.Parent.Kind = (StoreVO.Kinds) (objects[index++]);
                shelfItem.Shelf.Parent.ArgbColor = Convert.ToInt32(objects[index++]);
                if (objects[index]!=null)
                {
                    shelfItem.Shelf.Parent.Parent = new StoreVO();
                    shelfItem.Shelf.Parent.Parent.Id = (Guid)objects[index++];
                    shelfItem.Shelf.Parent.Parent.Code = Convert.ToString(objects[index++]);
                    shelfItem.Shelf.Parent.Parent.LocalName = Convert.ToString(objects[index++]);
                    shelfItem.Shelf.Parent.Parent.EnglishName = Convert.ToString(objects[index++]);
                    shelfItem.Shelf.Parent.Parent.Type = (StoreVO.NodeTypes) (objects[index++]);
                    shelfItem.Shelf.Parent.Parent.Kind = (StoreVO.Kinds)(objects[index++]);
                    shelfItem.Shelf.Parent.Parent.ArgbColor = Convert.ToInt32(objects[index++]);
                    // When the grandparent is a non-store node and the parent is not a store, the
                    // parent replaces the grandparent, so the grouping key becomes the parent.
                    if (shelfItem.Shelf.Parent.Parent.Kind != StoreVO.Kinds.Store &&
                        shelfItem.Shelf.Parent.Parent.Type == StoreVO.NodeTypes.Node &&
                        shelfItem.Shelf.Parent.Kind != StoreVO.Kinds.Store
                        )
                    {
                        shelfItem.Shelf.Parent.Parent = shelfItem.Shelf.Parent;  
                    }
                }
                else
                {
                    // With no grandparent, its seven columns are skipped so the item still starts
                    // at column 22, and the parent stands in as grandparent so the later sort by
                    // Shelf.Parent.Parent.Name has a value.
                    index = index+7;
                    shelfItem.Shelf.Parent.Parent = shelfItem.Shelf.Parent;
                }
                shelfItem.Item = new ItemVO();
                shelfItem.Item.Id = (Guid)objects[index++];
                shelfItem.Item.Code = Convert.ToString(objects[index++]);
                shelfItem.Item.LocalName = Convert.ToString(objects[index++]);
                shelfItem.Item.EnglishName = Convert.ToString(objects[index++]);
                list.Add(shelfItem);
            }
            // Empty leaf shelves are added and the whole list is sorted before it is returned.
            list = await AddEmptyShelveListWithStore(list);

            return list;
        }

        private async Task<IList<ShelfItemVO>> AddEmptyShelveListWithStore(IList<ShelfItemVO> shelfItemList)
        {
            // Only leaf shelves from GetMainBy are added; each entry gets a Shelf but no Item and
            // no quantity.
            IList<StoreVO> shlveStoreVOList = (await dao.GetMainBy(string.Empty,StoreVO.Kinds.Shelf)).Where(x=>x.Type==StoreVO.NodeTypes.Leaf).ToList();
            foreach (StoreVO shelf in shlveStoreVOList)
            {
                ShelfItemVO shelfItem = new ShelfItemVO();
                shelfItem.Shelf = shelf;
                // A shelf directly under a store uses that store as its grandparent, so the sort
                // key below is set.
                if (shelf.Parent.Kind == StoreVO.Kinds.Store)
                {
                    shelfItem.Shelf.Parent.Parent= shelf.Parent;
                }
                shelfItemList.Add(shelfItem);
            }
            // The list is sorted by grandparent name, which is the store for most rows, and then
            // by shelf name.
            return shelfItemList.OrderBy(x=>x.Shelf.Parent.Parent.Name).ThenBy(x=>x.Shelf.Name).ToList();
        }

        /// <summary>
        /// Saves one shelf–item pairing after the checks below.
        /// </summary>
        public async Task<string> Persist(ShelfItemVO shelfItem)
        {
            await validation(shelfItem);
            return await dao.PersistAsync(shelfItem);
        }

        private async Task validation(ShelfItemVO shelfItem)
        {
            // Both shelf and item must be present with a non-empty id, and a pairing the DAO
            // already holds is rejected as a duplicate.
            if (shelfItem.Shelf == null || shelfItem.Shelf.Id == Guid.Empty) { throw new BEException("Shelf", BEException.MessageNumber.FieldIsRequired); }
            if (shelfItem.Item == null || shelfItem.Item.Id == Guid.Empty) { throw new BEException("Item", BEException.MessageNumber.FieldIsRequired); }
            if (await dao.IsShelfItemExist(shelfItem)) { throw new BEException("Shelf Item", BEException.MessageNumber.NoteIsDuplicated); }
        }
    }
}
