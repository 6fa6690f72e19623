/*
 * Passes installment requests to InstallmentBE, creating a new one for each call. It covers
 * reading one by id, listing by a search, creating new installments for an owning entity and
 * saving one with that entity.
 */
using Business.Accounts;
using Business.Commons;
using Data;
using Data.VO.Commons;
using Data.VO.Accounts;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using static Data.VO.Commons.InstallmentVO;

namespace FDM.Commons
{
    public class InstallmentFDM
    {

        /// <summary>
        /// Filter bag for GetInstallmentListBy; the caller fills it and the method unpacks it into
        /// separate arguments.
        /// </summary>
        public class Search
        {
            public DateTime From { get; set; }
            public DateTime To { get; set; }
            public decimal Amount { get; set; }
            public string Note { get; set; }

            /// <summary>
            /// Nullable, so a search need not name an entity.
            /// </summary>
            public Guid? EntityId { get; set; }
            public InstallmentVO.InstallmentTypes InstallmentType { get; set; }

        }
        public async Task<InstallmentVO> GetInstallmentById(Guid id)
        {
            return await new InstallmentBE().GetInstallmentById(id);
        }
        public async Task<IList<InstallmentVO>> GetInstallmentListBy(Search search)
        {
            // Passes From, To, EntityId and InstallmentType from the search, in that order.
            return await new InstallmentBE().GetInstallmentListBy(search.From, search.To,search.EntityId,search.InstallmentType);
        }
        public async Task<InstallmentVO> GetNewInstallment(AppBaseEntity appBaseEntity)
        {
            return await new InstallmentBE().GetNewInstallment(appBaseEntity);
        }
        /// <summary>
        /// This overload also passes the installments the caller already holds, together with the
        /// entity.
        /// </summary>
        public async Task<InstallmentVO> GetNewInstallment(IList<InstallmentVO> installmentList,AppBaseEntity appBaseEntity)
        {
            return await new InstallmentBE().GetNewInstallment(installmentList, appBaseEntity);
        }
        /// <summary>
        /// The owning entity is passed with the installment being saved.
        /// </summary>
        public async Task<string> Persist(InstallmentVO installment, AppBaseEntity appBaseEntity)
        {
            return await new InstallmentBE().Persist(installment, appBaseEntity);
        }

    }
}
