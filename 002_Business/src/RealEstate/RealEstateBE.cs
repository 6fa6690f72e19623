/*
 * Manages real-estate records: building new ones with the next number, validating and saving them
 * with an optional new cost center, and deleting them unless a child check blocks it. It also maps
 * raw query rows into value objects for lists, drop-downs and unit searches. It merges a
 * landlord's existing real-estate links with every real estate into one list. Each method creates
 * its own DAO, so calls share no state.
 */
using Business.Accounts;
using Data;
using Data.DAO.RealEstate;
using Data.VO.Commons;
using Data.VO.RealEstate;
using System.Collections;

namespace Business.RealEstate
{
    public class RealEstateBE
    {

        /// <summary>
        /// The code is the number as text. The parent is stored as given and may be null.
        /// </summary>
        public async Task<RealEstateVO> GetNewRealEstate(RealEstateVO parent)
        {
            RealEstateDAO dao = new RealEstateDAO();
            RealEstateVO realEstate = new RealEstateVO();
            realEstate.Number = await dao.GetLastNumber();
            realEstate.Code = realEstate.Number.ToString();
            realEstate.Parent = parent;
            return realEstate;
        }

        /// <summary>
        /// Validation comes first, so no cost center is built for an invalid record. The cost
        /// center is then attached before the record is handed to PersistAsync.
        /// </summary>
        public async Task<string> Persist(RealEstateVO realEstate)
        {
            RealEstateDAO dao = new RealEstateDAO();
            await validation(realEstate, dao);
            await createCostCenter(realEstate);
            return await dao.PersistAsync(realEstate);
        }

        private async Task createCostCenter(RealEstateVO realEstate)
        {
            // A cost center is built only when none is set, the node is a MasterAccount, and
            // CreateCostCenter is true. Because CostCenterMain must be null here, both the GetNew
            // argument and the Parent assigned below are null.
            if (realEstate.CostCenterMain == null &&
                realEstate.NodeType == RealEstateVO.NodeTypes.MasterAccount &&
                realEstate.CreateCostCenter)
            {
                CostCenterBE be = new CostCenterBE();
                var costCenter = await be.GetNew(realEstate.CostCenterMain, Data.VO.Accounts.CostCenterVO.ObjectKinds.CostCenter);
                costCenter.LocalName = realEstate.LocalName;
                costCenter.EnglishName = realEstate.EnglishName;
                costCenter.Type = Data.VO.Accounts.CostCenterVO.NodeTypes.Sub;
                costCenter.Parent = realEstate.CostCenterMain;
                // The cost center is checked before it is attached, so if this throws, realEstate
                // is left unchanged.
                await be.validation(costCenter);
                realEstate.CostCenterMain = costCenter;
            }
        }

        private async Task validation(RealEstateVO realEstate, RealEstateDAO dao)
        {

            // Checks run in order and stop at the first failure. With a duplicate code and an
            // empty local name, the error reported is CodeExist, not NameIsEmpty.
            if (realEstate.Parent != null && realEstate.Id == realEstate.Parent.Id)
                throw new BEException(realEstate.Code, BEException.MessageNumber.ParentCanNotBeTheSameItem);
            if (realEstate.NodeType == RealEstateVO.NodeTypes.MasterAccount && realEstate.Parent == null)
                throw new BEException(realEstate.Name, BEException.MessageNumber.SelectParent);
            if (await dao.isCodeExist(realEstate))
                throw new BEException(realEstate.Name, BEException.MessageNumber.CodeExist);
            if (string.IsNullOrEmpty(realEstate.LocalName))
                throw new BEException(realEstate.Code, BEException.MessageNumber.NameIsEmpty);
        }

        public async Task<string> Delete(RealEstateVO realEstate)
        {
            RealEstateDAO dao = new RealEstateDAO();
            // Only PostingAccount nodes are checked for children, and the && keeps the DAO query
            // from running for other node types, which are deleted without a check.
            if (realEstate.NodeType == RealEstateVO.NodeTypes.PostingAccount &&
                await dao.GetChildren(realEstate))
                throw new BEException(realEstate.Name, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            return await dao.DeleteAsync(realEstate);
        }

        public async Task<IList<RealEstateUnitVO>> GetRealEstateUnit(string search)
        {
            RealEstateUnitDAO dao = new RealEstateUnitDAO();
            // Each row holds id, code, local name and English name in that order.
            IList rawData = await dao.GetRealEstateUnit(search);
            IList<RealEstateUnitVO> realEstateUnitList = new List<RealEstateUnitVO>();
            int i;
            foreach (object[] row in rawData)
            {
                i = 0;
                RealEstateUnitVO realEstateUnit = new RealEstateUnitVO();
                realEstateUnit.Id = (Guid)row[i++];
                realEstateUnit.Code = Convert.ToString(row[i++]);
                realEstateUnit.LocalName = Convert.ToString(row[i++]);
                realEstateUnit.EnglishName = Convert.ToString(row[i++]);
                realEstateUnitList.Add(realEstateUnit);
            }
            return realEstateUnitList;
        }

        public async Task<IList<RealEstateVO>> GetRealEstateListBy(string code, Guid parentId)
        {
            RealEstateDAO dao = new RealEstateDAO();
            IList rawData = await dao.GetRealEstateListBy(code, parentId);
            return BindingRealEstateRawData(rawData);
        }

        /// <summary>
        /// Shared mapper for list and drop-down queries. Fourteen fixed columns come first, then
        /// the row length picks the tail. With fifteen columns, the last is Kind. With more,
        /// columns fourteen to sixteen are the parent id and names, read only when the parent id is
        /// not null; an eighteenth is Kind.
        /// </summary>
        private IList<RealEstateVO> BindingRealEstateRawData(IList rawData)
        {
            IList<RealEstateVO> realEstateList = new List<RealEstateVO>();
            int i;
            foreach (object[] row in rawData)
            {
                i = 0;
                RealEstateVO realEstate = new RealEstateVO();
                realEstate.Photo = (byte[])row[i++];
                realEstate.LocalName = Convert.ToString(row[i++]);
                realEstate.EnglishName = Convert.ToString(row[i++]);
                realEstate.Code = Convert.ToString(row[i++]);
                realEstate.Note = Convert.ToString(row[i++]);
                realEstate.Id = (Guid)row[i++];
                realEstate.PropertyZone = Convert.ToString(row[i++]);
                realEstate.PropertySector = Convert.ToString(row[i++]);
                realEstate.PlotNumber = Convert.ToString(row[i++]);
                realEstate.StreetName = Convert.ToString(row[i++]);
                realEstate.PropertyNumber = Convert.ToInt32(row[i++]);
                realEstate.Landlord = Convert.ToString(row[i++]);
                realEstate.NodeType = (RealEstateVO.NodeTypes)row[i++];
                realEstate.Contact = new ContactVO() { CellPhone = Convert.ToString(row[i++]) };
                // With 18 columns and row[14] null, the parent stays null and i stays at 14, but
                // Kind is still read from the fixed index 17. Rows of 16 or 17 columns set a
                // parent but no Kind.
                if (row.Length == 15)
                {
                    realEstate.Kind = (RealEstateVO.Kinds)row[i++];
                }
                else if (row.Length > 15 && row[14] != null)
                {
                    realEstate.Parent = new RealEstateVO();
                    realEstate.Parent.Id = (Guid)row[i++];
                    realEstate.Parent.LocalName = Convert.ToString(row[i++]);
                    realEstate.Parent.EnglishName = Convert.ToString(row[i++]);
                }
                if (row.Length == 18)
                {
                    realEstate.Kind = (RealEstateVO.Kinds)row[17];
                }
                realEstateList.Add(realEstate);
            }
            return realEstateList;
        }

        public async Task<IList<RealEstateVO>> GetAllForDropDownList(
            string code, bool filetrUser = true,
            RealEstateVO.NodeTypes? nodeType = null)
        {
            RealEstateDAO dao = new RealEstateDAO();
            // The flag and node type are passed straight to the DAO, and the rows go through the
            // same mapper as GetRealEstateListBy.
            IList rawData = await dao.GetAllForDropDownList(code,
                filetrUser, nodeType);
            return BindingRealEstateRawData(rawData);
        }

        public async Task<IList<LandlordRealEstateVO>> GetLandlordRealEsateList(
            Data.VO.Accounts.Representative.RepresentativeVO landlord)
        {
            // Loads every real estate with an empty code and the user flag off. It then takes the
            // landlord's existing links and appends an unlinked entry for each real estate not
            // already linked, matched by Id. For example, three real estates with one existing
            // link give that link plus two new entries.
            IList<RealEstateVO> _listMain = await GetAllForDropDownList(
                "", false);
            RealEstateDAO dao = new RealEstateDAO();
            var result = await dao.GetLandlordRealEstateList(landlord);
            foreach (var realEstate in _listMain)
            {
                // Any scans the result each time, so the cost grows with both list sizes.
                if (!result.Any(o => o.RealEstate.Id == realEstate.Id))
                {
                    LandlordRealEstateVO ccp = new LandlordRealEstateVO();
                    ccp.RealEstate = realEstate;
                    ccp.Landlord = landlord;
                    result.Add(ccp);
                }
            }
            return result;
        }




        /// <summary>Real estates whose code or name contains the text, less the excluded ids.</summary>
        public async Task<IList<RealEstateVO>> GetRealEstateBy(string searchText, IList<Guid> excludedIds = null)
            => (await new RealEstateDAO().GetAll(searchText ?? string.Empty)).Where(r => excludedIds == null || !excludedIds.Contains(r.Id)).ToList();
    }
}
