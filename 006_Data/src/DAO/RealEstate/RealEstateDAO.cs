using System;
using Data.DAO.Commons;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.CommonMethods;
using Data.VO.Accounts.Representative;
using Data.VO.RealEstate;

namespace Data.DAO.RealEstate
{
    /// <summary>
    /// Data access for the property tree: numbering, duplicate codes, children, the list and
    /// drop-down rows, the properties a landlord is linked to, and navigation by number.
    /// </summary>
    public class RealEstateDAO : RepositoryBase
    {
        /// <summary>The fourteen columns that RealEstateBE reads first from every list row.</summary>
        private const string ListColumns = @"realEstate.Photo, realEstate.LocalName, realEstate.EnglishName, realEstate.Code, realEstate.Note, realEstate.Id,
            realEstate.PropertyZone, realEstate.PropertySector, realEstate.PlotNumber, realEstate.StreetName, realEstate.PropertyNumber,
            realEstate.Landlord, realEstate.NodeType, contact.CellPhone";

        /// <summary>The highest property number plus one; 1 when there is none.</summary>
        public Task<int> GetLastNumber() => this.GetLastNumber<RealEstateVO>();

        public Task<bool> isCodeExist(RealEstateVO realEstate) => this.IsCodeExist<RealEstateVO>(realEstate.Id, realEstate.Code);

        /// <summary>Whether any property or unit stands under the property.</summary>
        public async Task<bool> GetChildren(RealEstateVO realEstate)
        {
            return await Session.CreateQuery(@"
            SELECT COUNT(child.Id) FROM RealEstateVO as child WHERE child.Parent.Id = :id")
                .SetParameter("id", realEstate.Id).UniqueResultAsync<long>() > 0
                || await Session.CreateQuery("SELECT COUNT(unit.Id) FROM RealEstateUnitVO as unit WHERE unit.RealEstate.Id = :id")
                .SetParameter("id", realEstate.Id).UniqueResultAsync<long>() > 0;
        }

        public async Task<RealEstateVO> GetById(Guid id)
        {
            return await Session.GetAsync<RealEstateVO>(id);
        }

        /// <summary>The properties of a node type whose code or name holds the text; NotDefined (or null) takes every node type.</summary>
        public async Task<IList<RealEstateVO>> GetAll(RealEstateVO.NodeTypes? nodeType, string code)
        {
            var parameters = new List<(string Name, object Value)> { ("code", $"%{code}%") };
            var nodeCondition = "";
            if (nodeType != null && nodeType != RealEstateVO.NodeTypes.NotDefined)
            {
                nodeCondition = " AND realEstate.NodeType = :nodeType";
                parameters.Add(("nodeType", nodeType));
            }
            return await RunHQLAsync<RealEstateVO>($@"
            FROM RealEstateVO as realEstate
            WHERE (realEstate.Code LIKE :code OR realEstate.LocalName LIKE :code OR realEstate.EnglishName LIKE :code) {nodeCondition}
            ORDER BY realEstate.Number", parameters);
        }

        public Task<IList<RealEstateVO>> GetAll(string code) => GetAll(null, code);

        /// <summary>List rows (the fourteen columns, the parent's id and names, then the kind) of the properties under a parent (every one for an empty id) matching the text.</summary>
        public async Task<IList> GetRealEstateListBy(string code, Guid parentId)
        {
            return await Session.CreateQuery($@"
            SELECT {ListColumns}, parent.Id, parent.LocalName, parent.EnglishName, realEstate.Kind
            FROM RealEstateVO as realEstate
                LEFT JOIN realEstate.Contact as contact
                LEFT JOIN realEstate.Parent as parent
            WHERE (parent.Id = :parentId OR :parentId = :empty)
            AND (realEstate.Code LIKE :code OR realEstate.LocalName LIKE :code OR realEstate.EnglishName LIKE :code)
            ORDER BY realEstate.Number")
                .SetParameter("parentId", parentId)
                .SetParameter("empty", Guid.Empty)
                .SetParameter("code", $"%{code}%")
                .ListAsync();
        }

        /// <summary>
        /// Drop-down rows (the fourteen columns, then the kind) matching the text, of one node type
        /// when given. With filterUser, a user linked to some properties sees only those; a user
        /// linked to none sees all.
        /// </summary>
        public async Task<IList> GetAllForDropDownList(string code, bool filterUser = true, RealEstateVO.NodeTypes? nodeType = null)
        {
            var parameters = new List<(string Name, object Value)> { ("code", $"%{code}%") };
            var where = "";
            if (nodeType != null)
            {
                where += " AND realEstate.NodeType = :nodeType";
                parameters.Add(("nodeType", nodeType));
            }
            var user = UserSessionManager.CurrentUser;
            if (filterUser && user != null)
            {
                where += @" AND (realEstate.Id IN (SELECT link.RealEstate.Id FROM UserRealEsateVO as link WHERE link.UserRealEstate.Id = :user)
                    OR NOT EXISTS (SELECT link.Id FROM UserRealEsateVO as link WHERE link.UserRealEstate.Id = :user))";
                parameters.Add(("user", user.Id));
            }
            return await RunHQLAsync($@"
            SELECT {ListColumns}, realEstate.Kind
            FROM RealEstateVO as realEstate
                LEFT JOIN realEstate.Contact as contact
            WHERE (realEstate.Code LIKE :code OR realEstate.LocalName LIKE :code OR realEstate.EnglishName LIKE :code) {where}
            ORDER BY realEstate.Number", parameters);
        }

        public async Task<IList<LandlordRealEstateVO>> GetLandlordRealEstateList(RepresentativeVO landlord)
        {
            return await Session.CreateQuery(@"
            FROM LandlordRealEstateVO as link
                JOIN FETCH link.RealEstate
            WHERE link.Landlord.Id = :landlord")
                .SetParameter("landlord", landlord.Id)
                .ListAsync<LandlordRealEstateVO>();
        }

        public async Task<RealEstateVO> GetRealEstateByNumber(int number)
        {
            return await Session.CreateQuery("FROM RealEstateVO as realEstate WHERE realEstate.Number = :number")
                .SetParameter("number", number).SetMaxResults(1).UniqueResultAsync<RealEstateVO>();
        }

        public async Task<RealEstateVO> GetFirstRealEstate()
            => await GetRealEstateByNumber(await Session.CreateQuery("SELECT MIN(realEstate.Number) FROM RealEstateVO as realEstate").UniqueResultAsync<int>());

        public async Task<RealEstateVO> GetLastRealEstate()
            => await GetRealEstateByNumber(await GetLastNumber() - 1);
    }
}
