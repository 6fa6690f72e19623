/*
 * Runs NHibernate HQL queries over item units (an item's units of measure, each with a conversion
 * rate and bar code) and hands back entities, projected rows mapped into value objects, or yes/no
 * answers. Most methods use the inherited Session, while GetMainUnit and GetUnitsSelect open their
 * own stateless session scope and dispose it before returning. The bar code checks and
 * GetNextBarCode work together when a unit's bar code is assigned or validated.
 * GetByItemUnitBarCode borrows an extra fetch clause from ItemDAO so the returned item comes with
 * its related data already loaded.
 */
using Data.VO.Store;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
	public class ItemUnitDAO : RepositoryBase
	{
		/// <summary>
		/// Uses the session-wrapping helper rather than Session directly and orders by
		/// ConversionRate descending, so the largest unit comes first.
		/// </summary>
		public async Task<IList<ItemUnitVO>> GetBy(Guid itemId)
		{
			return await ExecuteWithSessionAsync(async session =>
				await session.CreateQuery(@"
			        FROM ItemUnitVO as itemUnit
			        WHERE
			        itemUnit.Item.Id =: itemId
                    ORDER BY itemUnit.ConversionRate DESC
			    ")
				.SetParameter("itemId", itemId)
				.SetCacheable(true)
				.ListAsync<ItemUnitVO>()
			);
		}
		public async Task<IList<ItemUnitVO>> GetByItemIds(Guid itemIds)
		{
			return await Session.CreateQuery(@"
			FROM ItemUnitVO as itemUnit
			WHERE
			itemUnit.Item.Id =: itemId
            ORDER BY itemUnit.ConversionRate DESC
			")
			.SetParameter("itemId", itemIds).SetCacheable(true)
			.ListAsync<ItemUnitVO>();
		}

		/// <summary>
		/// Counts other units with the same bar code, excluding the unit itself by Id so that
		/// re-saving an existing unit does not count against it.
		/// </summary>
		public async Task<bool> IsExistCode(ItemUnitVO unit)
		{
			if (await Session.CreateQuery(@"
			SELECT COUNT (*) FROM ItemUnitVO as itemUnit
			WHERE
			itemUnit.BarCode =:code
			AND itemUnit.Id <> :id

			")
				.SetParameter("code", unit.BarCode).SetParameter("id", unit.Id)
				.UniqueResultAsync<long>() == 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Checks three places in turn and stops at the first hit: unit bar codes, linked bar
		/// codes, then item codes. Blank or whitespace input is never reported as taken. An empty
		/// RecordId means a new record, so the Id exclusion clause is left out and the id parameter
		/// is not bound.
		/// </summary>
		public async Task<bool> IsBarCodeExist(string barCode, Guid RecordId, Guid? itemId = null)
		{
			if (string.IsNullOrWhiteSpace(barCode))
				return false;

			var barCodeCountQuery =
				@"
                    SELECT 1
                    FROM ItemUnitVO as itemUnit
                    LEFT JOIN itemUnit.Item as item
                    WHERE itemUnit.BarCode = :barCode" + (RecordId != Guid.Empty ? " AND itemUnit.Id <> :id" : string.Empty) + @"
                    AND (item.Id <> :itemId)        
                ";
			var query = Session.CreateQuery(barCodeCountQuery)
				.SetParameter("barCode", barCode)
				.SetParameter("itemId", itemId ?? Guid.Empty)
				.SetMaxResults(1);

			if (RecordId != Guid.Empty)
				query.SetParameter("id", RecordId);

			var barCodeResult = await query.ListAsync();
			if (barCodeResult != null && barCodeResult.Count > 0)
				return true;

			var linkedBarCodeCountQuery =
				@"
                    SELECT 1
                    FROM LinkedBarcodeVO as linkedBarcode
                    WHERE linkedBarcode.BarCode = :barCode" + (RecordId != Guid.Empty ? " AND linkedBarcode.Id <> :id" : string.Empty) + @"
                ";

			var query2 = Session.CreateQuery(linkedBarCodeCountQuery)
				.SetParameter("barCode", barCode)
				.SetMaxResults(1);

			if (RecordId != Guid.Empty)
				query2.SetParameter("id", RecordId);

			var linkedBarCodeResult = await query2.ListAsync();
			if (linkedBarCodeResult != null && linkedBarCodeResult.Count > 0)
				return true;

			var itemCodeBarCodeCountQuery =
				@"
                    SELECT 1
                    FROM ItemVO as item
                    WHERE " + (itemId.HasValue && itemId.Value != Guid.Empty ? "(item.Code = :barCode AND item.Id <> :itemId)" : "item.Code = :barCode") + @"
                ";
			// itemId is bound only when the clause that uses it was added; binding a parameter the
			// query does not contain would fail.
			var query3 = Session.CreateQuery(itemCodeBarCodeCountQuery)
				.SetParameter("barCode", barCode)
				.SetMaxResults(1);

			if (itemId.HasValue && itemId.Value != Guid.Empty)
				query3.SetParameter("itemId", itemId.Value);

			var itemCodeBarCodeResult = await query3.ListAsync();
			return itemCodeBarCodeResult != null && itemCodeBarCodeResult.Count > 0;
		}

		/// <summary>
		/// Returns null for a null item, otherwise one ItemAttributeVO per unit built from the
		/// projected columns.
		/// </summary>
		public async Task<IList<ItemAttributeVO>> GetItemUnits(ItemVO item)
		{
			if (item == null) return null;

			var units = await Session.CreateQuery(
			@"
            SELECT unit.Id,unit.Code, unit.LocalName, unit.EnglishName
            ,itemUnit.ConversionRate
            FROM ItemUnitVO as itemUnit
            JOIN itemUnit.Unit as unit
            WHERE itemUnit.Item.Id =:itemId
            ")
			.SetParameter("itemId", item.Id).SetCacheable(true)
			.ListAsync();
			IList<ItemAttributeVO> result = new List<ItemAttributeVO>();

			int i = 0;

			foreach (Object[] row in units)
			{
				// The index restarts for each row and its reads must follow the order of the
				// SELECT list: Id, Code, LocalName, EnglishName, ConversionRate.
				i = 0;
				ItemAttributeVO ItemUnitObj = new ItemAttributeVO();
				ItemUnitObj.Id = (Guid)row[i++];
				ItemUnitObj.Code = Convert.ToInt32(row[i++]);
				ItemUnitObj.LocalName = row[i++].ToString();
				ItemUnitObj.EnglishName = row[i++].ToString();
				ItemUnitObj.ConversionRate = Convert.ToDecimal(row[i++]);
				result.Add(ItemUnitObj);
			}
			return result;
		}
		/// <summary>
		/// The main unit is the one whose conversion rate is exactly 1. SetMaxResults(1) keeps
		/// UniqueResult from throwing if more than one unit has that rate.
		/// </summary>
		public async Task<ItemAttributeVO> GetMainUnit(ItemVO item)
		{
			if (item == null) return null;
			await using var session = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
			var itemAttribute = await session.Session.
			CreateQuery(@"
SELECT unit
FROM ItemUnitVO as itemUnit
JOIN itemUnit.Unit as unit
WHERE itemUnit.Item.Id = :itemId
AND itemUnit.ConversionRate = :conversionRate
")
				.SetParameter("itemId", item.Id)
				.SetParameter("conversionRate", 1.0m)
				.SetMaxResults(1)
				.SetReadOnly(true)
				.SetCacheable(true)
				.UniqueResultAsync<ItemAttributeVO>();
			return itemAttribute;
		}

		public async Task<ItemAttributeVO> GetUnitBy(string itemCode, string unitCode)
		{
			var itemUnit = await Session.CreateQuery(
			@"
			FROM ItemUnitVO as itemUnit
			LEFT JOIN FETCH itemUnit.Item as item
			LEFT JOIN FETCH itemUnit.Unit as unit
			WHERE
            item.Code =:itemCode
			AND unit.Code=:unitCode
			")
			.SetParameter("itemCode", itemCode)
			.SetParameter("unitCode", unitCode).SetMaxResults(1).SetCacheable(true)
			.UniqueResultAsync<ItemUnitVO>();
			if (itemUnit != null)
				return itemUnit.Unit;
			else
				return null;
		}

		/// <summary>
		/// Takes the highest stored bar code and adds unitsCount + 1 to it. Sorting by length first
		/// makes "1005" rank above "999", so for "1005" and unitsCount 2 the result is "1008". With
		/// no bar codes, Convert.ToInt32(null) is 0 and the result is unitsCount + 1. A non-numeric
		/// or overflowing value falls back to the item code followed by "1".
		/// </summary>
		public async Task<string> GetNextBarCode(ItemUnitVO itemUnit, int unitsCount)
		{
			var result = Session.CreateQuery(@"
			SELECT BarCode FROM ItemUnitVO
			WHERE BarCode IS NOT NULL
			ORDER BY LENGTH(BarCode) DESC, BarCode DESC
			").SetMaxResults(1);
			try
			{
				int newResult = Convert.ToInt32(await result.UniqueResultAsync()) + unitsCount;
				newResult++;
				return newResult.ToString();
			}
			catch (Exception)
			{
				return itemUnit.Item.Code + "1";
			}
		}

		public async Task<ItemVO> GetByItemUnitBarCode(string barCode)
		{
			if (string.IsNullOrEmpty(barCode))
				return null;
			// The returned fragment is inserted between the joins and WHERE, so it has to be valid
			// HQL join text.
			string query = await new ItemDAO().ItemFetch();
			var itemUnit = await Session.CreateQuery(
			$@"
			FROM ItemUnitVO as itemUnit
			LEFT JOIN FETCH itemUnit.Item as item
			LEFT JOIN FETCH itemUnit.Unit as unit
            {query}
			WHERE
			itemUnit.BarCode = :barCode
AND (item.InActive = 0 OR item.InActive is NULL)
			")
			.SetParameter("barCode", barCode).SetMaxResults(1)
			.UniqueResultAsync<ItemUnitVO>();
			if (itemUnit != null)
				return itemUnit.Item;
			else
				return null;
		}
		public async Task<IList<ItemUnitVO>> GetUnits(ItemVO item)
		{
			return await Session.CreateQuery(@"
			FROM ItemUnitVO as itemUnit
			LEFT JOIN FETCH itemUnit.Unit as unit
			WHERE
		   itemUnit.Item.Id = :itemId
			")
			.SetParameter("itemId", item.Id)
			   .SetCacheable(true)
			.ListAsync<ItemUnitVO>();
		}

		/// <summary>
		/// Projects the columns into new ItemUnitVO objects instead of loading entities. Item is
		/// set to the argument rather than loaded. Because of the LEFT JOIN, Unit may be null.
		/// </summary>
		public async Task<IList<ItemUnitVO>> GetUnitsSelect(ItemVO item)
		{
			if (item == null)
			{
				return new List<ItemUnitVO>();
			}

			await using var session = await StatelessSessionScope.CreateStatelessSessionScopeAsync();

			var results = await session.Session.CreateQuery(
				@"
			SELECT itemUnit.Id, itemUnit.BarCode, itemUnit.ConversionRate,
				   itemUnit.SalePrice, itemUnit.PurchasePrice,
				   itemUnit.ForGiftQuantity, itemUnit.EntitleQuantity,
				   itemUnit.Height, itemUnit.Width, itemUnit.Area,
				   itemUnit.Shape, itemUnit.Count, itemUnit.IsCustomerBillable,
				   unit
			FROM ItemUnitVO as itemUnit
			LEFT JOIN itemUnit.Unit as unit
			WHERE itemUnit.Item.Id = :itemId
			ORDER BY itemUnit.ConversionRate DESC
			")
				.SetParameter("itemId", item.Id)
				.SetCacheable(true)
				.ListAsync();

			IList<ItemUnitVO> result = new List<ItemUnitVO>();
			// The assignment order in the initializer must match the SELECT list, since every
			// index++ advances by one column.
			foreach (Object[] row in results)
			{
				var index = 0;
				var itemUnit = new ItemUnitVO
				{
					Id = (Guid)row[index++],
					BarCode = row[index++] as string,
					ConversionRate = Convert.ToDecimal(row[index++]),
					SalePrice = Convert.ToDecimal(row[index++]),
					PurchasePrice = Convert.ToDecimal(row[index++]),
					ForGiftQuantity = Convert.ToDecimal(row[index++]),
					EntitleQuantity = Convert.ToDecimal(row[index++]),
					Height = Convert.ToDecimal(row[index++]),
					Width = Convert.ToDecimal(row[index++]),
					Area = Convert.ToDecimal(row[index++]),
					Shape = (ItemUnitVO.Shapes)row[index++],
					Count = Convert.ToDecimal(row[index++]),
					IsCustomerBillable = Convert.ToBoolean(row[index++]),
					Unit = row[index++] as ItemAttributeVO,
					Item = item
				};
				result.Add(itemUnit);
			}

			return result;

		}
		/// <summary>
		/// Queries in batches of 2000 ids to keep the IN list bounded. For example, 4500 ids run
		/// three queries of 2000, 2000 and 500, and the results are appended in order. Caching is
		/// off for these queries.
		/// </summary>
		public async Task<IList<ItemUnitVO>> GetUnits(IList<Guid> itemIds, bool readOnly = false)
		{
			if (itemIds == null || itemIds.Count == 0)
			{
				return new List<ItemUnitVO>();
			}


			List<ItemUnitVO> itemUnits = new List<ItemUnitVO>();
			var i = 0;
			while (i < itemIds.Count)
			{
				var nextIds = itemIds.Skip(i).Take(2000).ToList();

				itemUnits.AddRange(await Session.CreateQuery(
					@"
			FROM ItemUnitVO as itemUnit
			LEFT JOIN FETCH itemUnit.Unit as unit
			WHERE
            itemUnit.Item.Id IN (:itemId)
			")
				.SetParameterList("itemId", nextIds)
				.SetReadOnly(readOnly)
				.SetCacheable(false)
				.ListAsync<ItemUnitVO>());
				i += 2000;
			}

			return itemUnits;
		}
		public async Task<ItemAttributeVO> GetUnitById(Guid id)
		{
			return await Session.CreateQuery(@"
			FROM ItemAttributeVO as att
			WHERE
			att.Id =:id
			")
			.SetParameter("id", id).SetCacheable(true)
			.UniqueResultAsync<ItemAttributeVO>();
		}
		/// <summary>
		/// Gives the same answer as IsExistCode but runs the count query read-only.
		/// </summary>
		public async Task<bool> isCodeExist(ItemUnitVO itemUnit)
		{
			if (await Session.CreateQuery(@"
			SELECT COUNT(*)
            FROM ItemUnitVO as itemUnit

            WHERE
            itemUnit.BarCode= :barCode
            AND itemUnit.Id <> :id
			")
				.SetParameter("barCode", itemUnit.BarCode).SetParameter("id", itemUnit.Id)
							.SetReadOnly(true).UniqueResultAsync<long>()
				== 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// Returns an empty list without querying when no bar codes are given, because an empty IN
		/// list cannot be sent.
		/// </summary>
		public async Task<IList<ItemUnitVO>> GetItemUnitsBy(List<string> barCodes)
		{
			if (barCodes == null || barCodes.Count == 0)
			{
				return new List<ItemUnitVO>();
			}

			return await Session.CreateQuery(@"
            FROM ItemUnitVO as itemUnit
            WHERE
            itemUnit.BarCode IN (:barCodes)
            ")
			.SetParameterList("barCodes", barCodes)
			.ListAsync<ItemUnitVO>();
		}
	}
}
