/*
 * Builds, validates, saves, deletes and queries real estate units and the lease data tied to them.
 * New and loaded units pass through loadUnitFeatures and getRentPrices, so a unit handed to the
 * caller carries an entry for each unit feature classification and, when it had no prices, one
 * rent price per rental kind. Persist runs validation, then createCostCenter, then the DAO merge,
 * and ImportFromExcel feeds each spreadsheet row through Persist. Several queries return raw
 * object rows that are mapped by column position into partly filled value objects.
 */
using Business.Accounts;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using Humanizer;
using System.Collections;
using System.Data;

namespace Business.RealEstate
{
	public class RealEstateUnitBE
	{
		/// <summary>
		/// DAO used by most methods; GetUnitTypeByTaxKind creates its own instance.
		/// </summary>
		RealEstateUnitDAO dao = new RealEstateUnitDAO();

		public async Task<RealEstateUnitVO> GetNewRealEstateUnit(RealEstateVO parent)
		{
			// The number comes from the DAO's GetLastNumber and the code is its text form, e.g.
			// number 42 gives code "42".
			var realEstateUnit = new RealEstateUnitVO
			{
				Number = await dao.GetLastNumber(),
			};
			realEstateUnit.Code = realEstateUnit.Number.ToString();
			realEstateUnit.RealEstate = parent;
			// Both helpers modify this same object after the parent is set.
			await loadUnitFeatures(realEstateUnit);
			getRentPrices(ref realEstateUnit);
			return realEstateUnit;
		}

		/// <summary>
		/// realEstateUnitId defaults to Guid.Empty when not given.
		/// </summary>
		public async Task<IList<RealEstateUnitVO>> GetAvailableRealEstateUnits(Guid parentId, string code, int fromCode, int toCode, CostCenterVO costCenter, BranchVO branch, string note, RealEstateUnitVO.Statuses? status, Guid unitTypeId, RealEstateVO.Kinds? realEstateKind, IList<Guid> realEstateIds, Guid realEstateUnitId = new Guid())
		{
			var rawData = await dao.GetAvailableRealEstateUnits(parentId, code, fromCode, toCode, costCenter, branch, note, status, unitTypeId, realEstateKind, realEstateIds, realEstateUnitId);
			var list = new List<RealEstateUnitVO>();
			short i;
			// Each row is an object array read by position: id, local name, English name, code,
			// note, photo, status, people allowed. The direct casts need the column types to match
			// exactly; a null photo becomes null, while a null id, status or count makes the
			// unboxing throw.
			foreach (object[] row in rawData)
			{
				i = 0;
				var realEstateUnitVO = new RealEstateUnitVO
				{
					Id = (Guid)row[i++],
					LocalName = row[i++]?.ToString(),
					EnglishName = row[i++]?.ToString(),
					Code = row[i++]?.ToString(),
					Note = row[i++]?.ToString(),
					Photo = (byte[])row[i++],
					Status = (RealEstateUnitVO.Statuses)row[i++],
					PeopleAllowed = (byte)row[i++]
				};


				list.Add(realEstateUnitVO);
			}

			return list;
		}

		private void getRentPrices(ref RealEstateUnitVO realEstateUnit)
		{
			// Existing prices are kept; only a null or empty list is replaced.
			if (realEstateUnit.RentPrices == null || realEstateUnit.RentPrices.Count == 0)
			{
				realEstateUnit.RentPrices = new List<RentPriceVO>();
				// One price per RentalKinds value, each with the same default price and a back
				// reference to the unit; e.g. an enum of three values gives three prices.
				foreach (RentPriceVO.RentalKinds rental in Enum.GetValues(typeof(RentPriceVO.RentalKinds)))
				{
					var rentPrice = new RentPriceVO();
					rentPrice.RentalKind = rental;
					rentPrice.Price = 10M;
					rentPrice.RealEstateUnit = realEstateUnit;
					realEstateUnit.RentPrices.Add(rentPrice);
				}
			}
		}

		public async Task<String> Persist(RealEstateUnitVO realEstateUnit)
		{
			// Validation runs first so no cost center is built for a unit that would be rejected.
			await validation(realEstateUnit);
			await createCostCenter(realEstateUnit);
			return await dao.MergeAsync(realEstateUnit);
		}

		private async Task createCostCenter(RealEstateUnitVO realEstateUnit)
		{
			// A cost center is made only when the unit has none and CreateCostCenter is set; it is
			// placed under the parent real estate's main cost center.
			if (realEstateUnit.CostCenter == null && realEstateUnit.CreateCostCenter)
			{
				var costCenterBE = new CostCenterBE();
				var costCenter = await costCenterBE.GetNew(realEstateUnit.RealEstate.CostCenterMain, CostCenterVO.ObjectKinds.CostCenter);
				// Names join unit and parent names, e.g. "Unit 5" under "Tower A" becomes "Unit 5
				// - Tower A".
				costCenter.LocalName = realEstateUnit.LocalName + " - " + realEstateUnit.RealEstate.LocalName;
				costCenter.EnglishName = realEstateUnit.EnglishName + " - " + realEstateUnit.RealEstate.EnglishName;
				costCenter.Type = CostCenterVO.NodeTypes.Sub;
				costCenter.Parent = realEstateUnit.RealEstate.CostCenterMain;
				// The new cost center is validated and attached to the unit here, before the merge
				// in Persist.
				await costCenterBE.validation(costCenter);
				realEstateUnit.CostCenter = costCenter;
			}
		}

		public async Task<string> ImportFromExcel(RealEstateUnitVO realEstateUnit, DataTable dataTable)
		{
			// Templates and real estates are loaded once, then matched per row by Code against the
			// UnitType and Parent columns.
			var realEstateTemplateList = await new RealEstateTemplateDAO().GetBy("", RealEstateTemplateVO.Kinds.LeasingContract);
			var realEstateList = await new RealEstateDAO().GetAll(RealEstateVO.NodeTypes.NotDefined, "");
			foreach (DataRow dr in dataTable.Rows)
			{
				var realEstateUnitCurrent = new RealEstateUnitVO
				{
					Number = await dao.GetLastNumber()
				};
				realEstateUnitCurrent.Code = realEstateUnitCurrent.Number.ToString();
				// The spreadsheet's Code column replaces the code taken from the number.
				realEstateUnitCurrent.Code = Convert.ToString(dr["Code"]);
				realEstateUnitCurrent.LocalName = Convert.ToString(dr["LocalName"]);
				realEstateUnitCurrent.EnglishName = Convert.ToString(dr["EnglishName"]);
				// An unmatched code leaves UnitType or RealEstate null, which validation then
				// rejects with an exception.
				realEstateUnitCurrent.UnitType = realEstateTemplateList.FirstOrDefault(o => o.Code == dr["UnitType"].ToString());
				realEstateUnitCurrent.RealEstate = realEstateList.FirstOrDefault(o => o.Code == dr["Parent"].ToString());
				realEstateUnitCurrent.Note = Convert.ToString(dr["Note"]);
				// PeopleAllowed is set only when the cell holds a value; an empty cell keeps the
				// default.
				if (dr["PeopleAllowed"] is not null and not DBNull)
				{
					realEstateUnitCurrent.PeopleAllowed = Convert.ToByte(dr["PeopleAllowed"]);
				}
				realEstateUnitCurrent.WaterMeterCode = Convert.ToString(dr["WaterMeterCode"]);
				realEstateUnitCurrent.ElectricityMeterCode = Convert.ToString(dr["ElectricityMeterCode"]);
				realEstateUnitCurrent.CreateCostCenter = realEstateUnit.CreateCostCenter;
				// Each row is persisted on its own, so an exception ends the import with earlier
				// rows already saved.
				await Persist(realEstateUnitCurrent);
			}
			// Reached only when every row saved; the count is the table's row count.
			return $"{dataTable.Rows.Count} Unit have been imported";
		}

		private async Task validation(RealEstateUnitVO realEstateUnit)
		{
			// Checks run in order: parent, name, unique name, unique code, unit type; the first
			// failure throws.
			if (realEstateUnit.RealEstate == null)
			{
				throw new BEException(realEstateUnit.Name, BEException.MessageNumber.SelectParent);
			}
			
			if (string.IsNullOrEmpty(realEstateUnit.Name))
			{
				throw new BEException(realEstateUnit.Code, BEException.MessageNumber.FieldIsNull);
			}

			if (await dao.isNameExist(realEstateUnit))
			{
				throw new BEException(realEstateUnit.Name, BEException.MessageNumber.NameIsExist);
			}

			if (await dao.isCodeExist(realEstateUnit))
			{
				throw new BEException(realEstateUnit.Name, BEException.MessageNumber.CodeExist);
			}

			if (realEstateUnit.UnitType == null)
			{
				throw new BEException("Unit Type", BEException.MessageNumber.FieldIsNull);
			}
		}

		public async Task<string> Delete(RealEstateUnitVO realEstate)
		{
			// Rent prices with an empty Id are dropped before the delete call; RentPrices must not
			// be null here.
			realEstate.RentPrices = realEstate.RentPrices.Where(o => o.Id != Guid.Empty).ToList();
			return await dao.DeleteAsync(realEstate);
		}

		public async Task<RealEstateUnitVO> GetBy(Guid realEstateUnitId)
		{
			var realEstateUnit = await dao.GetBy(realEstateUnitId);
			// Loaded units go through the same feature and price filling as new ones.
			await loadUnitFeatures(realEstateUnit);
			getRentPrices(ref realEstateUnit);
			return realEstateUnit;
		}

		private static async Task loadUnitFeatures(RealEstateUnitVO realEstateUnit)
		{
			// All UnitFeatures classifications of the Sub node type are fetched on every call.
			var featureList = await new ClassificationDAO().GetClassificationBy(string.Empty, ClassificationVO.ClassificationTypes.UnitFeatures, Data.VO.Accounts.AccountVO.NodeTypes.Sub);
			if (realEstateUnit.UnitFeatures == null)
			{
				realEstateUnit.UnitFeatures = new List<UnitFeatureVO>();
			}
			// Only classifications whose Id is not yet linked are added, e.g. five classifications
			// and three linked features add two entries; existing entries stay as they are.
			var newFeatures = featureList.Where(o => !realEstateUnit.UnitFeatures.Any(p => p.UnitFeature.Id == o.Id)).ToList();
			foreach (var featureNew in newFeatures)
			{
				var unitFeature = new UnitFeatureVO();
				unitFeature.UnitFeature = featureNew;
				unitFeature.RealEstateUnit = realEstateUnit;
				realEstateUnit.UnitFeatures.Add(unitFeature);
			}
		}

		public async Task<IList<RealEstateUnitVO>> GetUnitTypeByTaxKind(DateTime from, DateTime to, IList<Guid> realEstateIdList, BranchVO branch, RealEstateTemplateVO.TaxKinds taxKind)
		{
			var realEstateUnitsRaw = await new RealEstateUnitDAO().GetUnitTypeByTaxKind(from, to, realEstateIdList, branch, taxKind);
			var list = new List<RealEstateUnitVO>();
			short i;
			// Only Status and Number are read from each row, by position.
			foreach (object[] row in realEstateUnitsRaw)
			{
				i = 0;
				var realEstateUnitVO = new RealEstateUnitVO
				{
					Status = (RealEstateUnitVO.Statuses)row[i++],
					Number = Convert.ToInt32(row[i++])
				};
				list.Add(realEstateUnitVO);
			}
			return list;
		}

		public async Task<IList<LeaseVO>> GetUnitLeaseDateRanges(IList<Guid> unitIdList)
		{
			// An empty id list returns at once without a query.
			if (unitIdList.Count == 0)
			{
				return new List<LeaseVO>();
			}
			var leaseDao = new LeaseDAO();
			List<IList> rawData = new List<IList>();
			// Ids go out in batches of at most 1900, e.g. 4000 ids make three calls of 1900, 1900
			// and 200; results are combined in order and a null batch result is skipped.
			foreach (var currentList in unitIdList.Chunk(1900))
			{
				var dataChunk = await leaseDao.GetUnitLeaseDateRanges(currentList.ToList())
					as IEnumerable<IList>;
				if (dataChunk != null)
				{
					rawData.AddRange(dataChunk);
				}
			}
			var list = new List<LeaseVO>();
			var i = 0;
			// Row columns by position: check-out date, start date, unit id, unit status; only
			// those fields are filled.
			foreach (object[] row in rawData)
			{
				i = 0;
				var lease = new LeaseVO
				{
					CheckOutDate = Convert.ToDateTime(row[i++]),
					StartDate = Convert.ToDateTime(row[i++]),
					RealEstateUnit = new RealEstateUnitVO
					{
						Id = (Guid)row[i++],
						Status = (RealEstateUnitVO.Statuses)row[i++],
					}
				};

				list.Add(lease);
			}
			return list;
		}

		public async Task<Dictionary<Guid, string>> GetUnitListedDatesList(IList<Guid> unitIdList)
		{
			// Labels come only from lease rows, so a unit id with no rows gets no entry.
			var realEstateUnitsRaw = await GetUnitLeaseDateRanges(unitIdList);
			Dictionary<Guid, string> realDatesEstateUnitsLabel = new Dictionary<Guid, string>();
			string leaseLabel = string.Empty;
			foreach (var realEstateUnit in realEstateUnitsRaw)
			{
				// Reserved units get "since" plus the humanized start date; the four statuses
				// below get "listed" plus the humanized check-out date.
				switch (realEstateUnit.RealEstateUnit.Status)
				{
					case RealEstateUnitVO.Statuses.Reserved:
						leaseLabel = Data.Localization.Resources.Since + " " + realEstateUnit.StartDate.Humanize();
						break;
					case RealEstateUnitVO.Statuses.Available:
					case RealEstateUnitVO.Statuses.Rented:
					case RealEstateUnitVO.Statuses.Idle:
					case RealEstateUnitVO.Statuses.NearToExpire:
						leaseLabel = Data.Localization.Resources.Listed + " " + realEstateUnit.CheckOutDate.Humanize();
						break;
				}

				// A unit appearing in several rows keeps the label of its last row; a status not
				// handled above reuses the previous row's label, or an empty one for the first
				// row.
				realDatesEstateUnitsLabel[realEstateUnit.RealEstateUnit.Id] = leaseLabel;
			}

			return realDatesEstateUnitsLabel;
		}

        /// <summary>Real estate units whose code or name contains the text.</summary>
        public async Task<IList<RealEstateUnitVO>> GetRealEstateUnitBy(string searchText)
            => await Data.IndexedObjects.IndexedObjectServices<RealEstateUnitVO>.GetBy(searchText);
	}
}
