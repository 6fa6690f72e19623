/*
 * Wraps ItemAttributeDAO calls for item attributes, adding rule checks before saving and mapping
 * raw rows to ItemAttributeVO objects on reads. Each method creates its own DAO, so no state is
 * kept between calls. Rule failures are reported by throwing BEException carrying the item's code
 * or the unit's name.
 */
using Data.DAO.Store;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Store
{
    public class ItemAttributeBE
    {
        public async Task<string> Delete(ItemAttributeVO item)
        {
            ItemAttributeDAO dao = new ItemAttributeDAO();
            return await dao.DeleteAsync(item);
        }

        /// <summary>
        /// Builds an unsaved attribute of the given kind whose Code is taken from GetLastCode;
        /// nothing is stored until Persist is called.
        /// </summary>
        public async Task<ItemAttributeVO> GetNewItemAttribute(ItemAttributeVO.Kinds kind)
        {
            ItemAttributeDAO dao = new ItemAttributeDAO();
            ItemAttributeVO item = new ItemAttributeVO()
            {
                Code = await dao.GetLastCode(kind),
                Kind = kind
            };
            return item;
        }

        public async Task<string> Persist(ItemAttributeVO item)
        {
            ItemAttributeDAO dao = new ItemAttributeDAO();
            // Checks run in order (duplicate code, empty local name, duplicate name), and the
            // first failure throws before PersistAsync is reached.
            if (await dao.isCodeExist(item))
                throw new BEException(item.Code.ToString(), (int)BEException.MessageNumber.CodeExist);
            if (item.LocalName == "")
                throw new BEException(item.Code.ToString(), (int)BEException.MessageNumber.NameIsEmpty);
            if (await dao.isNameExist(item))
                throw new BEException(item.Code.ToString(), BEException.MessageNumber.NameIsExist);

            return await dao.PersistAsync(item);
        }

        public async Task<bool> HasUnitTransactions_ForItem(Data.VO.Store.ItemUnitVO itemUnit)
        {
            // This method never returns true: a unit with transactions throws ItemHasMovement,
            // otherwise the result is false.
            if (await new ItemAttributeDAO().HasUnitTransactions_ForItem(itemUnit))
                throw new BEException(itemUnit.Unit.Name, BEException.MessageNumber.ItemHasMovement);
            return false;
        }

        public async Task<IList<ItemAttributeVO>> GetUnitAll()
        {
            IList<ItemAttributeVO> units = new List<ItemAttributeVO>();

            IList results = await new ItemAttributeDAO().GetUnitAll();
            int column = 0;
            // Each row is an object array read by position as Id, Code, Kind, LocalName,
            // EnglishName, so the DAO's column order must match these casts.
            foreach (object[] r in results)
            {
                // Resetting the index makes every row start reading from its first column.
                column = 0;
                ItemAttributeVO lin = new ItemAttributeVO();
                lin.Id = (Guid)r[column++];
                lin.Code = Convert.ToInt32(r[column++]);
                lin.Kind = (ItemAttributeVO.Kinds)r[column++];
                lin.LocalName = Convert.ToString(r[column++]);
                lin.EnglishName = Convert.ToString(r[column++]);
                units.Add(lin);
            }
            return units;
        }

        /// <summary>Item attributes of every kind whose code or name contains the text.</summary>
        public async Task<IList<ItemAttributeVO>> GetItemAttributeListBy(string searchText)
            => await Data.IndexedObjects.IndexedObjectServices<ItemAttributeVO>.GetBy(searchText);
    }
}
