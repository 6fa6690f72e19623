/*
 * Reads follow-up records through NHibernate HQL queries on the session inherited from
 * RepositoryBase. It offers the next free follow-up number, a filtered list for a send-date range,
 * the follow-ups of one voucher, and a single follow-up by id.
 */
using Data.VO.Accounts;
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Accounts
{
    public class FollowupDAO : RepositoryBase
    {
        /// <summary>
        /// The next number is the highest stored Number plus one, so with numbers 1..41 saved this
        /// returns 42.
        /// </summary>
        public async Task<int> getLastNumber()
        {
            return (await Session.CreateQuery(@"
			Select MAX (fu.Number)
            FROM FollowupVO as fu
			")
                .UniqueResultAsync<int>()) + 1;
        }

        public async Task<IList<FollowupVO>> GetBy(DateTime fromDate, DateTime toDate, VoucherVO.VoucherKinds? voucherKind, FollowupVO.Statuses? status, UserVO fromUser, InvoiceVO.Kinds? invoiceKind)
        {
            // Each optional filter pairs a value parameter with an "All" flag. A null argument
            // sets the flag to 1, which makes "1=:All..." true so that condition matches every
            // row. A non-null argument sets the flag to 0, so the value comparison decides. When a
            // voucher or invoice kind is given, follow-ups without a voucher or invoice are
            // dropped, because the joined column is null.
            IQuery q = Session.CreateQuery(@"

			FROM FollowupVO as fu
			LEFT JOIN FETCH fu.Voucher as voucher
			LEFT JOIN FETCH fu.Invoice as invoice
			
			WHERE 
			(fu.SendDate BETWEEN :fromDate AND :toDate)
			AND 
			(
				(voucher.VoucherKind =: voucherKind OR 1=:AllvoucherKind )
				AND
				( invoice.Kind =: invoiceKind OR 1=:AllinvoiceKind )
			)

			AND ( fu.Status =: status OR 1=:AllStatus )
			AND ( fu.FromUser =: fromUser OR 1=:AllFromUser )
			
            Order BY fu.Number DESC
			")
            .SetParameter<DateTime>("fromDate", fromDate)
            .SetParameter<DateTime>("toDate", toDate)
            .SetParameter("voucherKind", voucherKind == null ? null : voucherKind)
            .SetParameter("AllvoucherKind", voucherKind == null ? 1 : 0)
            .SetParameter("invoiceKind", invoiceKind == null ? null : invoiceKind)
            .SetParameter("AllinvoiceKind", invoiceKind == null ? 1 : 0)
            .SetParameter("status", status == null ? null : status)
            .SetParameter("AllStatus", status == null ? 1 : 0)
            .SetParameter("fromUser", fromUser != null ? fromUser : null)
            .SetParameter("AllFromUser", fromUser == null ? 1 : 0)
            .SetCacheable(true);

            // Results are newest number first, and the query is marked cacheable, so repeated
            // identical calls may be served from the query cache.
            return await q.ListAsync<FollowupVO>();
        }

        /// <summary>
        /// Lists every follow-up of one voucher by the voucher's Id, ordered by Number descending.
        /// </summary>
        public async Task<IList<FollowupVO>> GetFollowupByVoucherId(System.Guid id)
        {
            return await Session.CreateQuery(@"
			FROM FollowupVO as fu
			WHERE fu.Voucher.Id = :id
            Order BY fu.Number DESC
			")
						.SetParameter("id", id)
                        .SetCacheable(true)
                        .ListAsync<FollowupVO>();
        }

        public async Task<FollowupVO> GetFollowupById(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM FollowupVO as fu
			WHERE fu.Id = :id
			")
						.SetParameter("id", id)
                        .SetCacheable(true)
						.UniqueResultAsync<FollowupVO>();
        }

    }
}
