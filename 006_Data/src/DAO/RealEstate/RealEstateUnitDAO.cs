/*
 * Reads real estate units through the NHibernate session inherited from RepositoryBase, using HQL
 * strings and LINQ queries for lookups, uniqueness checks, numbering and per-status counts. The
 * main listing path starts in GetRealEstateUnitListBy. It builds one HQL query from optional
 * filters and, in report mode, adds thirteen lease and rent columns. It then passes the raw
 * object[] rows to getRealEstateUnitList, which reads each row by position, so the SELECT column
 * order and the mapper's order of reads must stay in step. The mapper also loads all selected unit
 * features and all monthly rent prices once and attaches them to each unit by Id.
 */
using NHibernate.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Data.VO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Data.DAO.RealEstate
{
    /// <summary>
    /// Repository for RealEstateUnitVO; every method here only reads, through the Session member of
    /// RepositoryBase.
    /// </summary>
    public class RealEstateUnitDAO : RepositoryBase
    {
        /// <summary>
        /// Proposes the next unit number from the highest Number stored across all units, not per
        /// real estate.
        /// </summary>
        public async Task<int> GetLastNumber()
        {

            var lastRecord = await Session.CreateQuery(@"
			 SELECT MAX  (Number) FROM RealEstateUnitVO
			").UniqueResultAsync<int>() ;
            if (lastRecord == 0)
            {
                return 1;
            }
            else
            {
                // Example: a highest Number of 41 returns 42.
                return lastRecord = lastRecord + 1;
            }

        }
        /// <summary>
        /// Returns rows of Id, Code, LocalName and EnglishName. A null or empty search lists every
        /// unit, while a web user of kind Tenant sees only occupied units tied to their own leases.
        /// </summary>
        public async Task<IList> GetRealEstateUnit(string search)
        {
            string searchQuery = "";
            if (!string.IsNullOrEmpty(search))
            {
                // One :search parameter is matched against the code and both names, so a single
                // wrapped value covers all three fields.
                searchQuery = @"
                        WHERE
                        ( realEstateUnit.Code LIKE :search
                        OR realEstateUnit.LocalName LIKE :search
                        OR realEstateUnit.EnglishName LIKE :search )
                    ";
            }

            // The tenant restriction is appended after the search clause, so the connector it
            // needs depends on whether a WHERE is already present.
            if (CommonMethods.UserSessionManager.RuntimePlatform == CommonMethods.RuntimePlatforms.Web
                 && CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind == VO.Online.OnlineUserVO.OnlineUserKind.Tenant)
            {
                // Example: with no search the text becomes ' WHERE realEstateUnit.Id IN ...'; with
                // a search it becomes '... LIKE :search ) AND realEstateUnit.Id IN ...'.
                if (string.IsNullOrEmpty(searchQuery))
                    searchQuery += " WHERE ";
                else
                    searchQuery += " AND ";

                // Keeps units that appear on at least one lease of the current tenant and whose
                // status equals the bound unitStatus.
                searchQuery += @"
                        realEstateUnit.Id IN (
                            SELECT lease.RealEstateUnit.Id
                            FROM LeaseVO AS lease
                            WHERE lease.Tenant.Id = :tenantId
                        )
                        AND realEstateUnit.Status = :unitStatus
                    ";
            }

            var query = Session.CreateQuery(@"
                SELECT   realEstateUnit.Id, realEstateUnit.Code,realEstateUnit.LocalName,realEstateUnit.EnglishName
			    FROM RealEstateUnitVO as realEstateUnit
                " + searchQuery + @"
			");
            // Parameters are bound under the same conditions that added their placeholders, so
            // every named parameter in the final HQL gets a value and none is bound that the text
            // lacks.
            if (!string.IsNullOrEmpty(search))
            {
                // Wrapping in % makes a contains-match; a search of 'A1' is bound as '%A1%'.
                query.SetParameter("search", $"%{search}%");
            }

            if (CommonMethods.UserSessionManager.RuntimePlatform == CommonMethods.RuntimePlatforms.Web
                && CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind == VO.Online.OnlineUserVO.OnlineUserKind.Tenant)
            {
                // The tenant Id comes from the current online user, so this path needs that user's
                // Tenant to be set.
                query.SetParameter("tenantId", CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Tenant.Id);
                query.SetParameter("unitStatus", Data.VO.RealEstate.RealEstateUnitVO.Statuses.Occupied);
            }

            return await query.ListAsync();
        }
        /// <summary>
        /// True when a unit with a different Id already uses this Code. Excluding the unit's own Id
        /// lets an existing unit be saved again with its unchanged code.
        /// </summary>
        public async Task<bool> isCodeExist(RealEstateUnitVO realEstateUnit)
        {

            return await Session.Query<RealEstateUnitVO>()
            .Where(o => o.Code == realEstateUnit.Code && o.Id != realEstateUnit.Id)
            .OrderByDescending(x => x.Code)
            .FirstOrDefaultAsync() != null ? true : false;
        }
        /// <summary>
        /// Loads the full mapped unit by primary key, or null when no unit has that Id.
        /// </summary>
        public async Task<RealEstateUnitVO> GetBy(Guid id)
        {

            return await Session.Query<RealEstateUnitVO>()

                .Where(o => o.Id == id)
                .FirstOrDefaultAsync();
        }
        /// <summary>
        /// Main filtered listing. Each optional filter narrows the result only when a value is
        /// given. Rows are ordered by Number and mapped to RealEstateUnitVO objects by
        /// getRealEstateUnitList. IsReport adds the yearly rent and current-lease columns.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetRealEstateUnitListBy(Guid parentId, string code, int fromCode, int toCode, CostCenterVO costCenter, BranchVO branch, string note = null, RealEstateUnitVO.Statuses? status = null, Guid unitTypeId = new Guid(), RealEstateVO.Kinds? realEstateKind = null, List<Guid> realEstateIds = null, Guid realEstateUnitId = new Guid(),
            bool PaymentCashCount = true, bool CashTotal = true, bool PaymentChequeCount = true, bool ChequeTotal = true, bool IsReport = false, ClassificationVO? classification = null)
        {
            // A toCode of 0 means no upper bound; fromCode 5 with toCode 0 selects units numbered
            // 5 and above.
            if (toCode == 0)
                toCode = int.MaxValue;

            string realEstateUnitIdWhereClause = "";
            // An empty Guid means no single-unit filter; otherwise the unit Id is written into the
            // query text as a literal instead of being bound as a parameter.
            if (realEstateUnitId != Guid.Empty)
            {
                realEstateUnitIdWhereClause = $"AND realEstateUnit.Id ='{realEstateUnitId}'";
            }

            string classificationWhereClause = string.Empty;
            // The classification condition is added only when a classification is passed, and
            // compares by its Id.
            if (classification is not null)
                classificationWhereClause = $"AND realEstateUnit.Classification.Id ='{classification.Id}'";
            var codeQuery = String.Empty;
            StringBuilder selectStringBuilder = new StringBuilder();
            // Besides the code and both names, the text filter also tries Number and Note, so a
            // fragment can match any of five fields.
            if (!string.IsNullOrEmpty(code))
            {
                codeQuery = @"AND ( realEstateUnit.LocalName LIKE :code
                    OR realEstateUnit.EnglishName LIKE :code
                    OR realEstateUnit.Code LIKE :code
                    OR realEstateUnit.Number LIKE :code
                    OR realEstateUnit.Note LIKE :code )";
            }
            // Report mode appends thirteen columns after the twenty-two base ones. The first is
            // the highest yearly rent price. The other twelve are lease fields: Id, Code,
            // RentalKind, StartDate, EndDate, RentalValue, tenant LocalName, EnglishName,
            // CellPhone, LandPhone, Email and UnitCount. getRealEstateUnitList reads them in
            // exactly this order.
            if (IsReport)
            {
                // Each lease field is a COALESCE. It first takes the MAX over Running leases
                // linked directly to the unit. Only when that is null does it take the MAX over
                // leases reached through LeaseUnitVO rows for the unit, whatever their status.
                // Each column is aggregated on its own. Lease Ids are cast to string here and
                // parsed back into a Guid by the mapper.
                selectStringBuilder.Append($", (" +
                    $"SELECT Max(rentPrice.Price) " +
                    $"FROM RentPriceVO as rentPrice " +
                    $"WHERE rentPrice.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND rentPrice.RentalKind = {(int)RentPriceVO.RentalKinds.Yearly}" +
                    $"), COALESCE(" +
                    $"(SELECT MAX(CAST(lease.Id as string)) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(CAST(lu.LeaseParent.Id as string)) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.Code) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.Code) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.RentalKind) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.RentalKind) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.StartDate) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.StartDate) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.EndDate) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.EndDate) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.RentalValue) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.RentalValue) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.Tenant.LocalName) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.Tenant.LocalName) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.Tenant.EnglishName) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.Tenant.EnglishName) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.Tenant.CellPhone) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.Tenant.CellPhone) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.Tenant.LandPhone) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.Tenant.LandPhone) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.Tenant.Email) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.Tenant.Email) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))," +
                    $"COALESCE(" +
                    $"(SELECT MAX(lease.UnitCount) " +
                    $"FROM LeaseVO as lease " +
                    $"WHERE lease.RealEstateUnit.Id = realEstateUnit.Id " +
                    $"AND lease.Status = {(int)LeaseVO.Statuses.Running}" +
                    $"),(SELECT MAX(lu.LeaseParent.UnitCount) " +
                    $"FROM LeaseUnitVO as lu " +
                    $"WHERE lu.Unit.Id = realEstateUnit.Id))");
            }
            // Flag examples: a null costCenter binds costCenter to Guid.Empty and AllcostCenter to
            // 1, so the cost-center test is ignored. A null status binds Available, but AllStatus
            // 1 keeps every status. A null or empty realEstateIds sets allParents to 1 and binds
            // one freshly generated Guid, so the IN list is never empty. A given list keeps units
            // whose real estate, or that real estate's parent, is in it.
            try
            {
                // Every optional filter has the form "test OR 1 = flag", and binding the flag to 1
                // makes the condition true for every row, which switches that filter off. Because
                // the joins are left joins, units without a real estate, cost center, unit type or
                // classification remain in the row set while the matching filters are off.
                var query = Session.CreateQuery($@"
			SELECT realEstateUnit.Id, realEstateUnit.LocalName, realEstateUnit.EnglishName, realEstateUnit.Code, realEstateUnit.Note
            ,realEstateUnit.Photo,realEstateUnit.Status,realEstateUnit.PeopleAllowed,realEstateUnit.WaterMeterCode,realEstateUnit.ElectricityMeterCode          
			,realEstate.Id,realEstate.LocalName, realEstate.EnglishName, realEstate.PropertySector, realEstate.StreetName
            ,unitType.LocalName, unitType.EnglishName
            ,costCenter.LocalName, costCenter.EnglishName
            ,classification.LocalName, classification.EnglishName, classification.Code
            {selectStringBuilder} 

            FROM RealEstateUnitVO as realEstateUnit
            left  join  realEstateUnit.RealEstate as realEstate
			left  join  realEstate.Parent parent
            left  join  realEstateUnit.CostCenter costCenter
            left  join  realEstateUnit.UnitType unitType
            left  join  realEstateUnit.Classification as classification

			WHERE
            ( parent.Id IN (:realEstateIds) OR 1=:allParents OR realEstate.Id IN (:realEstateIds))
            AND ( realEstate.Id =:parentId OR 1=:allItem)
            AND (  costCenter.Id = :costCenter OR 1= :AllcostCenter)
            AND (  realEstateUnit.Status = :status OR 1= :AllStatus)
			AND (  realEstate.Kind = :realEstateKind OR 1= :AllrealEstateKind)
            AND (realEstateUnit.Number BETWEEN :fromCode AND :toCode)
			AND (unitType.Id = :unitTypeId OR 1= :AllunitTypeId)
            {classificationWhereClause}
			{codeQuery}
            {realEstateUnitIdWhereClause}
			Order BY realEstateUnit.Number ASC
			")
                    .SetParameter("parentId", parentId)
                    .SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
                    .SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
                    .SetParameter("costCenter", costCenter != null ? costCenter.Id : Guid.Empty)
                    .SetParameter("AllcostCenter", costCenter != null ? 0 : 1)
                    .SetParameter("unitTypeId", unitTypeId != Guid.Empty ? unitTypeId : Guid.Empty)
                    .SetParameter("AllunitTypeId", unitTypeId != Guid.Empty ? 0 : 1)
                    .SetParameter("status", status != null ? status : RealEstateUnitVO.Statuses.Available)
                    .SetParameter("AllStatus", status != null ? 0 : 1)
                    .SetParameter("realEstateKind", realEstateKind != null ? realEstateKind : RealEstateVO.Kinds.Investment)
                    .SetParameter("AllrealEstateKind", realEstateKind != null ? 0 : 1)
                    .SetParameter("fromCode", fromCode)
                    .SetParameter("toCode", toCode)
                    .SetParameter("allParents", realEstateIds == null || realEstateIds.Count == 0 ? 1 : 0)
                    .SetParameterList("realEstateIds", realEstateIds == null || realEstateIds.Count == 0 ? new List<Guid> { Guid.NewGuid() } : realEstateIds)
                    .SetReadOnly(true);
                // :code exists in the query only when codeQuery was added, so it is bound under
                // the same test, as a contains pattern such as '%B-12%'.
                if (!string.IsNullOrEmpty(code))
                {
                    query.SetParameter("code", $"%{code}%");
                }
                // Each row is an object[] in SELECT order: 22 columns, or 35 when IsReport is
                // true.
                var queryResult = await query.ListAsync();

                // The mapped units are newly built objects filled from the rows, not entities
                // loaded into the session.
                return await getRealEstateUnitList(queryResult);
            }
            catch (Exception e)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Takes the same filters as GetRealEstateUnitListBy but has no classification filter. It
        /// returns unmapped rows of eight unit columns (Id, LocalName, EnglishName, Code, Note,
        /// Photo, Status, PeopleAllowed), without features, rent prices or real estate details.
        /// </summary>
        public async Task<IList> GetAvailableRealEstateUnits(Guid parentId, string code, int fromCode, int toCode, CostCenterVO costCenter, BranchVO branch, string note = null, RealEstateUnitVO.Statuses? status = null, Guid unitTypeId = new Guid(), RealEstateVO.Kinds? realEstateKind = null, IList<Guid> realEstateIds = null, Guid realEstateUnitId = new Guid())
        {
            // As in the listing, a toCode of 0 removes the upper bound on Number.
            if (toCode == 0)
                toCode = int.MaxValue;
            string realEstateUnitIdWhereClause = "";
            if (realEstateUnitId != Guid.Empty)
            {
                realEstateUnitIdWhereClause = $"AND realEstateUnit.Id ='{realEstateUnitId}'";
            }

            // Unlike GetRealEstateUnitListBy, the text condition is always part of the WHERE. code
            // is bound as '%' + code + '%', so a null or empty code gives '%%', which LIKE matches
            // against any non-null field value.
            try
            {
                // The WHERE conditions use the aliases of the left joins declared below, so units
                // whose real estate, parent, cost center or unit type is missing are kept.
                return await Session.CreateQuery($@"
            SELECT realEstateUnit.Id, realEstateUnit.LocalName, realEstateUnit.EnglishName, realEstateUnit.Code, realEstateUnit.Note,realEstateUnit.Photo,realEstateUnit.Status,realEstateUnit.PeopleAllowed
            FROM RealEstateUnitVO as realEstateUnit

			left  join  realEstateUnit.RealEstate parent
			left  join  parent.Parent realEstateParent
            left  join  realEstateUnit.CostCenter costCenter
            left  join  realEstateUnit.UnitType unitType

			WHERE
            ( realEstateParent.Id IN (:realEstateIds) OR 1=:allParents OR parent.Id IN (:realEstateIds))
            AND ( parent.Id =:parentId OR 1=:allItem)
            AND (  costCenter.Id = :costCenter OR 1= :AllcostCenter)
            AND (  realEstateUnit.Status = :status OR 1= :AllStatus)
			AND (  parent.Kind = :realEstateKind OR 1= :AllrealEstateKind)
            AND (realEstateUnit.Number BETWEEN :fromCode AND :toCode)
			AND (unitType.Id = :unitTypeId OR 1= :AllunitTypeId)
			AND
			(
			realEstateUnit.LocalName LIKE :code
			OR realEstateUnit.EnglishName LIKE :code
			OR realEstateUnit.Code LIKE :code
			OR realEstateUnit.Number LIKE :code
            OR realEstateUnit.Note LIKE :code
			)
            {realEstateUnitIdWhereClause}
			Order BY realEstateUnit.Number ASC
			")
                    .SetParameter("parentId", parentId)
                    .SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
                    .SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
                    .SetParameter("costCenter", costCenter != null ? costCenter.Id : Guid.Empty)
                    .SetParameter("AllcostCenter", costCenter != null ? 0 : 1)
                    .SetParameter("unitTypeId", unitTypeId != Guid.Empty ? unitTypeId : Guid.Empty)
                    .SetParameter("AllunitTypeId", unitTypeId != Guid.Empty ? 0 : 1)
                    .SetParameter("status", status != null ? status : RealEstateUnitVO.Statuses.Available)
                    .SetParameter("AllStatus", status != null ? 0 : 1)
                    .SetParameter("realEstateKind", realEstateKind != null ? realEstateKind : RealEstateVO.Kinds.Investment)
                    .SetParameter("AllrealEstateKind", realEstateKind != null ? 0 : 1)
                    .SetParameter("code", "%" + code + "%")
                    .SetParameter("fromCode", fromCode)
                    .SetParameter("toCode", toCode)
                    .SetParameter("allParents", realEstateIds == null || realEstateIds.Count == 0 ? 1 : 0)
                    .SetParameterList("realEstateIds", realEstateIds == null || realEstateIds.Count == 0 ? new List<Guid> { Guid.NewGuid() } : realEstateIds)
                    .SetReadOnly(true)
                    .ListAsync();
            }
            catch (Exception e)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// True when another unit in the same real estate has this LocalName or this EnglishName;
        /// either match is enough, and the unit's own Id is excluded. realEstateUnit.RealEstate
        /// must be set because its Id is read for binding. COUNT comes back as long, and any
        /// non-zero count gives true.
        /// </summary>
        public async Task<bool> isNameExist(RealEstateUnitVO realEstateUnit)
        {

            return await Session.CreateQuery(@"
            SELECT COUNT(*)
			FROM RealEstateUnitVO as realEstateUnit
			WHERE
			( realEstateUnit.LocalName =:localName OR realEstateUnit.EnglishName =:englishName)
			AND realEstateUnit.Id <> :id
			AND realEstateUnit.RealEstate.Id = :realEstateId
			")
                .SetParameter("localName", realEstateUnit.LocalName)
                .SetParameter("englishName", realEstateUnit.EnglishName)
                .SetParameter("id", realEstateUnit.Id)
                .SetParameter("realEstateId", realEstateUnit.RealEstate.Id)
                .SetMaxResults(1)
                .UniqueResultAsync<long>() == 0 ? false : true;
        }

        /// <summary>
        /// Returns the first unit whose Number matches, or null when none does.
        /// </summary>
        public async Task<RealEstateUnitVO> GetRealEstateUnitByNumber(int number)
        {
            return await Session.Query<RealEstateUnitVO>()
                .Where(x => x.Number == number).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Ordering is by Code as the database sorts strings, not by Number, so the first unit is
        /// the lowest code in that ordering; null when there are no units.
        /// </summary>
        public async Task<RealEstateUnitVO> GetFirstRealEstateUnit()
        {
            return await Session.Query<RealEstateUnitVO>()
                .OrderBy(x => x.Code)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Mirror of GetFirstRealEstateUnit: the unit with the highest Code in the database's
        /// string ordering, or null.
        /// </summary>
        public async Task<RealEstateUnitVO> GetLastRealEstateUnit()
        {
            return await Session.Query<RealEstateUnitVO>()
                .OrderByDescending(x => x.Code)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Builds RealEstateUnitVO objects from projection rows by position, advancing index after
        /// each read. Rows of 22 columns end after the classification block. Longer rows also carry
        /// the yearly rent and lease details, and each further optional column is read only if the
        /// row still has it.
        /// </summary>
        private async Task<IList<RealEstateUnitVO>> getRealEstateUnitList(IList list)
        {
            IList<RealEstateUnitVO> units = new List<RealEstateUnitVO>();
            // short is wide enough, since the report row has 35 columns.
            short index = 0;
            // Features and monthly rent prices for all units are loaded once before the loop and
            // filtered per unit in memory, instead of being queried for each row.
            IList<UnitFeatureVO> unitFeatureList = await getRealEstateUnitFeatureList();
            IList<RentPriceVO> rentPriceList = await getRealEstateUnitRentPriceVOList();
            foreach (object[] row in list)
            {
                index = 0;
                RealEstateUnitVO realEstateUnit = new RealEstateUnitVO();
                // Columns 0 to 9 are the unit's own fields.
                realEstateUnit.Id = (Guid)row[index++];
                realEstateUnit.LocalName = row[index++]?.ToString();
                realEstateUnit.EnglishName = row[index++]?.ToString();
                realEstateUnit.Code = row[index++]?.ToString();
                realEstateUnit.Note = row[index++]?.ToString();
                realEstateUnit.Photo = (byte[])row[index++];
                realEstateUnit.Status = (RealEstateUnitVO.Statuses)row[index++];
                realEstateUnit.PeopleAllowed = (byte)row[index++];
                // Convert.ToString turns a null column into an empty string, whereas the
                // ?.ToString() reads above leave null, so the two styles differ when a value is
                // missing.
                realEstateUnit.WaterMeterCode = Convert.ToString(row[index++]);
                realEstateUnit.ElectricityMeterCode = Convert.ToString(row[index++]);
                // Each unit scans the full preloaded lists for entries with its Id; a unit with no
                // match gets an empty list, not null.
                realEstateUnit.UnitFeatures = unitFeatureList.Where(x => x.RealEstateUnit.Id == realEstateUnit.Id).ToList();
                realEstateUnit.RentPrices = rentPriceList.Where(x => x.RealEstateUnit.Id == realEstateUnit.Id).ToList();
                realEstateUnit.RealEstate = new RealEstateVO();
                // Columns 10 to 14 belong to the real estate; only these fields are filled, so the
                // attached RealEstateVO is partial rather than a loaded entity.
                realEstateUnit.RealEstate.Id = (Guid)row[index++];
                realEstateUnit.RealEstate.LocalName = row[index++]?.ToString();
                realEstateUnit.RealEstate.EnglishName = row[index++]?.ToString();
                realEstateUnit.RealEstate.PropertySector = Convert.ToString(row[index++]);
                realEstateUnit.RealEstate.StreetName = Convert.ToString(row[index++]);
                // Columns 15 to 18 hold unit type and cost center names only; their Ids are not
                // selected, so these objects carry names alone.
                realEstateUnit.UnitType = new RealEstateTemplateVO();
                realEstateUnit.UnitType.LocalName = row[index++]?.ToString();
                realEstateUnit.UnitType.EnglishName = row[index++]?.ToString();
                realEstateUnit.CostCenter = new CostCenterVO();
                realEstateUnit.CostCenter.LocalName = row[index++]?.ToString();
                realEstateUnit.CostCenter.EnglishName = row[index++]?.ToString();
                // Column 19, the classification LocalName, decides whether a classification is
                // present; both branches leave index at 22.
                if (row[index] != null)
                {
                    realEstateUnit.Classification = new ClassificationVO();
                    realEstateUnit.Classification.LocalName = row[index++]?.ToString();
                    realEstateUnit.Classification.EnglishName = row[index++]?.ToString();
                    // ClassificationName joins the Name of the real estate and the Name of the
                    // classification with ' / ' between them.
                    realEstateUnit.ClassificationName = realEstateUnit.RealEstate.Name + " / " + realEstateUnit.Classification.Name;
                    realEstateUnit.Classification.Code = Convert.ToString(row[index++]);
                }
                else
                {
                    // Without a classification, an empty ClassificationVO is still attached and
                    // ClassificationName falls back to the real estate name, or to an empty string
                    // when that is null.
                    realEstateUnit.Classification = new ClassificationVO();
                    realEstateUnit.ClassificationName = realEstateUnit.RealEstate.Name ?? "";
                    index += 3;
                }
                // A non-report row has exactly 22 columns, so the unit is complete at this point.
                if (index >= row.Length)
                {
                    units.Add(realEstateUnit);
                }
                else
                {
                    // Column 22 is the highest yearly rent; Convert.ToDecimal yields 0 when the
                    // unit has no yearly price.
                    realEstateUnit.YearlyRentalPrice = Convert.ToDecimal(row[index++]);
                    // Column 23, the lease Id, decides whether a lease was found. When it was,
                    // columns 23 to 34 are read in SELECT order and index ends at 35.
                    if (row[index] != null)
                    {
                        realEstateUnit.Lease = new LeaseVO();
                        // The lease Id arrives as a string because of the CAST in the query, so it
                        // is parsed back into a Guid.
                        realEstateUnit.Lease.Id = new Guid(row[index++].ToString());
                        realEstateUnit.Lease.Code = row[index++]?.ToString();
                        realEstateUnit.Lease.RentalKind = (RentPriceVO.RentalKinds)row[index++];
                        realEstateUnit.Lease.StartDate = Convert.ToDateTime(row[index++]);
                        realEstateUnit.Lease.EndDate = Convert.ToDateTime(row[index++]);
                        realEstateUnit.Lease.RentalValue = Convert.ToDecimal(row[index++]);
                        realEstateUnit.Lease.Tenant = new CustomerSupplierVO();
                        realEstateUnit.Lease.Tenant.LocalName = row[index++]?.ToString();
                        realEstateUnit.Lease.Tenant.EnglishName = row[index++]?.ToString();
                        realEstateUnit.Lease.Tenant.CellPhone = row[index++]?.ToString();
                        realEstateUnit.Lease.Tenant.LandPhone = row[index++]?.ToString();
                        realEstateUnit.Lease.Tenant.Email = row[index++]?.ToString();
                        realEstateUnit.Lease.UnitCount = Convert.ToInt32(row[index++]);
                    }

                    // For the 35-column report row the unit is complete here.
                    if (index >= row.Length)
                    {
                        units.Add(realEstateUnit);
                    }
                    else
                    {
                        // Reached only when columns remain after the lease block; an empty LeaseVO
                        // is created so payment values have a place to go even when no lease was
                        // found.
                        if (realEstateUnit.Lease == null)
                        {
                            realEstateUnit.Lease = new LeaseVO();
                        }
                        // Each optional payment column is read when non-null and skipped
                        // otherwise, and the row length is checked after each one, so a row may
                        // end after any of them.
                        if (row[index] != null)
                        {
                            realEstateUnit.Lease.PaymentCashCount = Convert.ToInt32(row[index++]);
                        }
                        else
                        {
                            index++;
                        }
                        if (index >= row.Length)
                        {
                            units.Add(realEstateUnit);
                        }
                        else
                        {
                            if (row[index] != null)
                            {
                                realEstateUnit.Lease.CashTotal = Convert.ToDecimal(row[index++]);
                            }
                            else
                            {
                                index++;
                            }
                            if (index >= row.Length)
                            {
                                units.Add(realEstateUnit);
                            }
                            else
                            {
                                if (row[index] != null)
                                {
                                    realEstateUnit.Lease.PaymentChequeCount = Convert.ToInt32(row[index++]);
                                }
                                else
                                {
                                    index++;
                                }
                                if (index >= row.Length)
                                {
                                    units.Add(realEstateUnit);
                                }
                                else
                                {
                                    if (row[index] != null)
                                    {
                                        realEstateUnit.Lease.ChequeTotal = Convert.ToDecimal(row[index++]);
                                    }
                                    else
                                    {
                                        index++;
                                    }
                                    // The cheque total is the last column considered, so the unit
                                    // is added whether or not that value was present.
                                    units.Add(realEstateUnit);
                                }
                            }
                        }
                    }
                }
            }

            return units;
        }
        /// <summary>
        /// Loads every Monthly rent price with its unit Id in one cacheable query. Each result
        /// holds only the unit Id, the price and the Monthly kind, which is enough for
        /// getRealEstateUnitList to attach prices by Id.
        /// </summary>
        private async Task<IList<RentPriceVO>> getRealEstateUnitRentPriceVOList()
        {
            IList list = Session.CreateQuery(@"
            SELECT r.id, rentPrice.Price
                FROM RentPriceVO rentPrice
                    LEFT JOIN rentPrice.RealEstateUnit r
                Where
                    rentPrice.RentalKind = :rentalKind

            ").SetParameter("rentalKind", RentPriceVO.RentalKinds.Monthly).SetCacheable(true).List();

            IList<RentPriceVO> result = new List<RentPriceVO>();
            int index = 0;

            foreach (object[] row in list)
            {
                index = 0;
                // A null unit Id means the left join found no unit for this price, so the row is
                // skipped.
                if (row[index] != null)
                {
                    RentPriceVO rentPriceVO = new RentPriceVO();
                    rentPriceVO.RealEstateUnit = new RealEstateUnitVO();
                    rentPriceVO.RealEstateUnit.Id = (Guid)row[index++];
                    rentPriceVO.Price = Convert.ToDecimal(row[index++]);
                    // RentalKind is set from the filter value instead of being read, since the
                    // query returns only Monthly rows.
                    rentPriceVO.RentalKind = RentPriceVO.RentalKinds.Monthly;
                    result.Add(rentPriceVO);
                }
            }
            return result;
        }
        /// <summary>
        /// Loads the LocalName and EnglishName of every feature row with IsSelected true, together
        /// with its unit Id, for getRealEstateUnitList to group by unit.
        /// </summary>
        private async Task<IList<UnitFeatureVO>> getRealEstateUnitFeatureList()
        {
            IList list = Session.CreateQuery(@"
            SELECT r.id, unitFeatures.LocalName, unitFeatures.EnglishName 
                FROM UnitFeatureVO features
                    LEFT JOIN features.UnitFeature unitFeatures
                    LEFT OUTER JOIN unitFeatures.Parent unitFeaturesParent
                    LEFT JOIN features.RealEstateUnit r
                where
                    features.IsSelected = :isSelected
            ").SetParameter("isSelected", true).List();

            IList<UnitFeatureVO> result = new List<UnitFeatureVO>();
            int index = 0;
            foreach (object[] row in list)
            {
                index = 0;
                UnitFeatureVO unitFeatureVO = new UnitFeatureVO();
                unitFeatureVO.RealEstateUnit = new RealEstateUnitVO();
                unitFeatureVO.RealEstateUnit.Id = (Guid)row[index++];
                unitFeatureVO.UnitFeature = new ClassificationVO();
                // Convert.ToString turns a missing feature name into an empty string instead of
                // null.
                unitFeatureVO.UnitFeature.LocalName = Convert.ToString(row[index++]);
                unitFeatureVO.UnitFeature.EnglishName = Convert.ToString(row[index++]);
                result.Add(unitFeatureVO);
            }

            return result;
        }
        /// <summary>
        /// Fetches at most one full unit with exactly this Code, using the query cache; returns
        /// null when no unit has it.
        /// </summary>
        public async Task<RealEstateUnitVO> GetRealEstateUnitByCode(string code)
        {
            var unitByCode = await Session.CreateQuery(@"
            FROM RealEstateUnitVO as realEstateUnit
            WHERE
            realEstateUnit.Code = :code ").SetParameter("code", code).SetCacheable(true).SetMaxResults(1).UniqueResultAsync<RealEstateUnitVO>();
            return unitByCode;
        }

        /// <summary>
        /// Counts units per Status and returns rows of (Status, count) for the given real estates
        /// or their children; an empty list counts every unit. realEstateIds must not be null
        /// because its Count is read.
        /// </summary>
        public async Task<IList> GetUnitsBy(DateTime fromDate, DateTime toDate, List<Guid> realEstateIds, BranchVO branch)
        {
            return await Session.CreateQuery(@"

            SELECT   (realEstateUnit.Status), count(realEstateUnit)
			FROM RealEstateUnitVO as realEstateUnit
            left outer join realEstateUnit.RealEstate as realEstate
            left outer join realEstate.Parent as parent
            WHERE
            ( parent.Id IN (:realEstateIds) OR 1=:allParents OR realEstate.Id IN (:realEstateIds) )
            GROUP BY realEstateUnit.Status
			")
                .SetParameter("allParents", realEstateIds.Count == 0 ? 1 : 0)
                 .SetParameterList("realEstateIds", realEstateIds.Count == 0 ? new List<Guid> { Guid.NewGuid() } : realEstateIds)
                .ListAsync();
        }

        /// <summary>
        /// Same per-Status count, limited to units whose unit type has the given TaxKind. This
        /// overload takes List&lt;Guid&gt;, so an argument of that type binds here, while other
        /// IList&lt;Guid&gt; implementations bind to the next overload.
        /// </summary>
        public async Task<IList> GetUnitTypeByTaxKind(DateTime fromDate, DateTime toDate, List<Guid> realEstateIds, BranchVO branch, RealEstateTemplateVO.TaxKinds taxKind)
        {
            return await Session.CreateQuery(@"

            SELECT   (realEstateUnit.Status), count(realEstateUnit)
			FROM RealEstateUnitVO as realEstateUnit
            left outer join realEstateUnit.UnitType as unitType
            left outer join realEstateUnit.RealEstate as realEstate
            left outer join realEstate.Parent as parent
            WHERE
            ( parent.Id IN (:realEstateIds) OR 1=:allParents OR realEstate.Id IN (:realEstateIds) )
            AND unitType.TaxKind <> NULL
            AND unitType.TaxKind = :taxKind
            GROUP BY realEstateUnit.Status
			")
                .SetParameter("allParents", realEstateIds.Count == 0 ? 1 : 0)
                 .SetParameterList("realEstateIds", realEstateIds.Count == 0 ? new List<Guid> { Guid.NewGuid() } : realEstateIds)
                 .SetParameter("taxKind", taxKind)
                .ListAsync();
        }

        /// <summary>
        /// Adds the real estate filter only when ids are given, so an empty list needs neither a
        /// flag nor an extra Guid. Units without a unit type drop out because TaxKind must match.
        /// The HQL and its named parameters are handed to RunHQLAsync from RepositoryBase.
        /// </summary>
        public async Task<IList> GetUnitTypeByTaxKind(DateTime from, DateTime to, IList<Guid> realEstateIdList, BranchVO branch, RealEstateTemplateVO.TaxKinds taxKind)
        {
            string parents = string.Empty;
            List<(string, object)> parametersList = new List<(string, object)>
            {
                ("taxKind", taxKind)
            };
            if (realEstateIdList.Count > 0)
            {
                // Duplicates are removed before binding; ids {A, A, B} become {A, B}, and that one
                // list serves both IN tests.
                realEstateIdList = realEstateIdList.Distinct().ToList();
                parametersList.Add(("realEstateIds", realEstateIdList));

                parents = " AND ( parent.Id IN (:realEstateIds) OR realEstate.Id IN (:realEstateIds) )";
            }

            string hql = $@"

            SELECT   (realEstateUnit.Status), count(realEstateUnit)
			FROM RealEstateUnitVO as realEstateUnit
            left outer join realEstateUnit.UnitType as unitType
            left outer join realEstateUnit.RealEstate as realEstate
            left outer join realEstate.Parent as parent
            WHERE
                unitType.TaxKind <> NULL AND unitType.TaxKind = :taxKind
                {parents}
            GROUP BY realEstateUnit.Status
			";
            return await RunHQLAsync(hql, parametersList);
        }

        /// <summary>
        /// Selects the RentPrices collection of one unit through HQL and returns its RentPriceVO
        /// elements; an Id with no unit gives an empty list.
        /// </summary>
        public async Task<IList<RentPriceVO>> GetRentPricesByRealEstateUnit(Guid realEstateUnitId)
        {
            return await Session.CreateQuery(@"
            Select realEstateUnit.RentPrices
			FROM RealEstateUnitVO as realEstateUnit

			WHERE realEstateUnit.Id = :realEstateUnitId
			")
                 .SetParameter("realEstateUnitId", realEstateUnitId)
                .ListAsync<RentPriceVO>();
        }
    }
}
