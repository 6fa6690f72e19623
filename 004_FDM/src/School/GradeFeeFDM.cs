/*
 * Forwards grade fee queries, creation, saving and deletion to GradeFeeBE, and item lookup to
 * GradeFeeDAO. A new helper is built for each call. Grade fees are split by GradeFeeVO.Kinds: both
 * the list query and new-record creation need a kind.
 */
using Business.School;
using Data.DAO.School;
using Data.VO.Accounts;
using Data.VO.School;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.School
{
    public class GradeFeeFDM : FDMBase
    {
        /// <summary>
        /// Search criteria with a code range, a user and a required kind; the kind is not nullable,
        /// so it always holds a value.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }

            public Data.UserVO User { get; set; }

            public GradeFeeVO.Kinds Kind { get; set; }
        }

        /// <summary>
        /// Filters by code within the given kind.
        /// </summary>
        public async Task<IList<GradeFeeVO>> GetGradeFeeBy(string code, GradeFeeVO.Kinds kind) => await new GradeFeeBE().GetGradeFeeBy(code, kind);

        public async Task<String> Delete(GradeFeeVO gradeFee) => await new GradeFeeBE().Delete(gradeFee);

        public async Task<GradeFeeVO> GetNewGradeFee(GradeFeeVO.Kinds kind) => await new GradeFeeBE().GetNewGradeFee(kind);

        public async Task<GradeFeeVO> getGradeFeeIdBy(Guid gradeFeeId) => await new GradeFeeBE().getGradeFeeIdBy(gradeFeeId);

        public async Task<String> Persist(GradeFeeVO gradeFee) => await new GradeFeeBE().Persist(gradeFee);

        /// <summary>
        /// Takes the grade as a customer/supplier record and returns its fee items from the DAO.
        /// </summary>
        public async Task<IList<GradeFeeItemVO>> GetGradeFeeItems(CustomerSupplierVO grade) => await new GradeFeeDAO().GetGradeFeeItems(grade);
    }
}
