/*
 * Searches transactions of several kinds through TransactionBE and loads single voucher cheques
 * through VoucherChequeDAO. Its nested Search is a separate type from SettingsFDM.Search. Here
 * Currency is a nullable id, and IsVoucher, IsInvoice and IsOrder are passed on as separate flags.
 */
using System;
using Data.VO.Settings;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Settings;
using Data.VO.Accounts;
using static Data.VO.Settings.TransactionVO;
using Data.DAO.Accounts;

namespace FDM.Settings
{
    public class TransactionFDM : FDMBase
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public string Note { get; set; }

            public int ToCode { get; set; }
            public Data.UserVO User { get; set; }
            public Guid ID { get; set; }
            public bool IsPosted { get; set; }
            public bool IsVoucher { get; set; }
            public bool IsInvoice { get; set; }
            public bool IsOrder { get; set; }
            public VoucherVO.VoucherKinds? VoucherKind { get; set; }
            public Data.VO.Store.InvoiceVO.Kinds? InvoiceKind { get; set; }
            /// <summary>
            /// Empty by default, so the search receives an empty list rather than null when no
            /// users are set.
            /// </summary>
            public List<Guid> UserIds { get; set; } = new List<Guid>();
            public Guid? Currency { get; set; }
            public string SpecialNumber { get; set; }
            public SearchParameters SearchParameter { get; set; }

            public string BookNumber { get; set; }
            public string Document { get; set; }
        }

        async public Task<IList<TransactionVO>> GetBy(Search search)
        {
            // Arguments are positional: dates, currency id, users, kinds, branch, the inherited
            // Code, the three kind flags, then SearchParameter. Reordering fields in this call
            // silently changes which filter each value feeds.
            return await new TransactionBE().GetSearchFor(search.From, search.To, search.Currency, search.UserIds, search.VoucherKind, search.InvoiceKind, search.Branch, search.Code, search.IsVoucher, search.IsInvoice, search.IsOrder, search.SearchParameter);
        }

        async public Task<VoucherChequeVO> GetChequeById(Guid chequeId)
        {
            // Loads one cheque straight from VoucherChequeDAO, with no business object involved.
            return await new VoucherChequeDAO().GetChequeById(chequeId);
        }

    }
}
