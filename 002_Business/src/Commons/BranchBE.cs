using System.Collections;
using Data.DAO.Commons;
using Data.VO.Commons;

namespace Business.Commons
{
    /// <summary>Business rules for branches and the company (the branch of type Company).</summary>
    public class BranchBE
    {
        private readonly BranchDAO dao = new BranchDAO();

        /// <summary>Branches (type Branch) whose code or name contains the text.</summary>
        public async Task<IList<BranchVO>> GetBranchBy(string searchText)
        {
            return await dao.GetBy(searchText, BranchVO.Types.Branch);
        }

        /// <summary>The branches with these codes, holding only Id and Code; an empty list asks nothing.</summary>
        public async Task<IList<BranchVO>> GetBranchListBy(IList<string> branchCodeList)
        {
            if (branchCodeList == null || branchCodeList.Count == 0)
                return new List<BranchVO>();
            IList rows = await dao.GetBranchListBy(branchCodeList);
            return rows.Cast<object[]>().Select(row => new BranchVO { Id = (Guid)row[0], Code = (string)row[1] }).ToList();
        }
    }
}
