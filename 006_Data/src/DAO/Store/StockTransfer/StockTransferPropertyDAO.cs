/*
 * Reads stock transfer properties, the records that scope transfer numbering, through NHibernate
 * queries on the inherited session. The methods cover text search, the next IdNumber, uniqueness
 * checks on Code and on the default flag, default lookup, and the list of properties a given user
 * may pick. That list query runs on a session from GetSessionForAsyncOperation rather than
 * Session. It returns lightweight property objects holding only id, names and icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Store.StockTransfer;

namespace Data.DAO.Store.StockTransfer;

public class StockTransferPropertyDAO : RepositoryBase
{
    /// <summary>
    /// Returns properties whose LocalName, EnglishName or Code contains code. A null code becomes
    /// %% and matches every non-null value.
    /// </summary>
    public async Task<IList<StockTransferPropertyVO>> GetProbertyBy
    (string code)
    {
        return await Session
            .CreateQuery(@"
			FROM StockTransferPropertyVO as stockTransferProperty
			WHERE
			stockTransferProperty.LocalName LIKE :code
			OR stockTransferProperty.EnglishName LIKE :code
			OR stockTransferProperty.Code LIKE :code
			")
            .SetParameter("code", "%" + code + "%")
            .ListAsync<StockTransferPropertyVO>();
    }

    /// <summary>
    /// Returns the next IdNumber: the highest existing value plus one, or 1 when the highest is 0.
    /// Sorting in descending order with SetMaxResults(1) gives UniqueResult the single row it
    /// needs.
    /// </summary>
    public async Task<int> getLastIdNumber()
    {
        var result = await Session.CreateQuery(@"
            SELECT stockTransferProperty.IdNumber
			FROM StockTransferPropertyVO as stockTransferProperty
			Order BY stockTransferProperty.IdNumber DESC
			")
            .SetMaxResults(1)
            .SetReadOnly(true)
            .UniqueResultAsync<int>();
        if (result == 0)
        {
            return 1;
        }
        return result + 1;
    }

    public async Task<StockTransferPropertyVO> GetBy(Guid propertyId)
    {
        return await Session.CreateQuery(@"
			FROM StockTransferPropertyVO as stockTransferProperty
			WHERE
			stockTransferProperty.Id =:propertyId

			")
            .SetParameter("propertyId", propertyId)
            .UniqueResultAsync<StockTransferPropertyVO>();
    }

    /// <summary>
    /// Returns true when a different property already has this Code. Excluding the property's own
    /// Id lets it keep its code on update.
    /// </summary>
    public async Task<bool> CheckCode(StockTransferPropertyVO prop)
    {
        var result = await Session.CreateQuery(@"
            SELECT COUNT (stockTransferProperty.Id)
			FROM StockTransferPropertyVO as stockTransferProperty
			WHERE
			stockTransferProperty.Code = : code
			AND stockTransferProperty.Id <> :id
			")
            .SetParameter("code", prop.Code)
            .SetParameter("id", prop.Id)
            .SetReadOnly(true)
            .UniqueResultAsync<long>();
        if (result == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when another property is already flagged default.
    /// </summary>
    public async Task<bool> CheckIsUniqueDefault(StockTransferPropertyVO prop)
    {
        // Excluding prop.Id keeps the property being saved from counting against itself, so saving
        // the current default again returns false.
        var result = await Session.CreateQuery(@"
            SELECT COUNT (*)
			FROM StockTransferPropertyVO as stockTransferProperty
			WHERE

            stockTransferProperty.IsDefault = 1
			AND stockTransferProperty.Id <> :id

			")
            .SetParameter("id", prop.Id)
            .SetReadOnly(true)
            .UniqueResultAsync<long>();
        if (result == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// SetMaxResults(1) keeps UniqueResult from failing if several properties are flagged default.
    /// With no ORDER BY, which of them comes back is not fixed. Returns null when no property is
    /// flagged.
    /// </summary>
    public async Task<StockTransferPropertyVO> GetDefault()
    {
        return await Session.CreateQuery(@"
			FROM StockTransferPropertyVO as stockTransferProperty
			WHERE
			stockTransferProperty.IsDefault = 1

			")
            .SetMaxResults(1)
            .SetReadOnly(true)
            .UniqueResultAsync<StockTransferPropertyVO>();
    }

    /// <summary>
    /// Id-only variant of GetDefault, with the same single-row limit and unordered choice.
    /// </summary>
    public async Task<Guid> GetStockTransferPropertyDefaultId
   ()
    {
        return await Session.CreateQuery(@"
            SELECT stockTransferProperty.Id
			FROM StockTransferPropertyVO as stockTransferProperty
			WHERE
			stockTransferProperty.IsDefault = 1

			")
            .SetMaxResults(1)
            .SetReadOnly(true)
            .UniqueResultAsync<Guid>();
    }

    /// <summary>
    /// Admins are treated as having no user, which sets both flags to 1 and returns every property;
    /// only the local variable is cleared. For other users, a user with a Branch sees only
    /// properties on that branch, and properties with no branch drop out because their left-joined
    /// branch id is null. Without a user branch, the branch filter is off. A property passes the
    /// user filter when PropertyUserVO links it to the user, or when it has no PropertyUserVO links
    /// at all.
    /// </summary>
    public async Task<IList<StockTransferPropertyVO>> GetStockTransferProperty
    (
     UserVO currentUser
    )
    {
        if (currentUser.UserType == UserVO.UserTypes.Admin)
        {
            currentUser = null;
        }

        IList result = await (await GetSessionForAsyncOperation(default)).CreateQuery(@"
            SELECT stockTransferProperty.Id,stockTransferProperty.LocalName,stockTransferProperty.EnglishName,stockTransferProperty.ImageIco
			FROM StockTransferPropertyVO as stockTransferProperty

            LEFT JOIN stockTransferProperty.Branch as branch

			WHERE
            (branch.Id= :branchId OR 1=:AllBranchs)
            AND
            (
                stockTransferProperty.Id IN (SELECT propertyUser.StockTransferProperty.Id from PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                OR 1 =:AllUsers
                OR
                (
                    (SELECT COUNT(*) from PropertyUserVO as propertyUser WHERE propertyUser.StockTransferProperty.Id = stockTransferProperty.Id) = 0
                )
            )
			")
            .SetParameter("user", currentUser != null ? currentUser.Id : Guid.Empty)
            .SetParameter("AllUsers", currentUser == null ? 1 : 0)
            .SetParameter("branchId", currentUser != null && currentUser.Branch != null ? currentUser.Branch.Id : Guid.Empty)
            .SetParameter("AllBranchs", currentUser != null && currentUser.Branch != null ? 0 : 1)
            .SetReadOnly(true)
            .ListAsync();

        IList<StockTransferPropertyVO> stockTransferPropertyList = new List<StockTransferPropertyVO>();
        StockTransferPropertyVO stockTransferPropertyVO;
        // Each row is an object array in SELECT order. Convert.ToString turns a null name into an
        // empty string, and the byte[] cast leaves a null icon null.
        foreach (IList res in result)
        {
            stockTransferPropertyVO = new StockTransferPropertyVO();
            stockTransferPropertyVO.Id = (Guid)res[0];
            stockTransferPropertyVO.LocalName = Convert.ToString(res[1]);
            stockTransferPropertyVO.EnglishName = Convert.ToString(res[2]);
            stockTransferPropertyVO.ImageIco = (byte[])res[3];
            stockTransferPropertyList.Add(stockTransferPropertyVO);
        }
        return stockTransferPropertyList;
    }
}
