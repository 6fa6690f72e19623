/*
 * Looks up voucher follow-ups. The search type gathers the date range, voucher and invoice kinds,
 * status and users. GetVoucherFollowupBy hands From, To, VoucherKind, Status, FromUser and
 * InvoiceKind to a new FollowupDAO and returns its list, which may be null.
 */
using Data;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Store;
using System.Threading.Tasks;
namespace FDM.Accounts;
public class VoucherFollowupFDM : FDMBase
{
    public class Search : BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public UserVO FromUser { get; set; }
        public UserVO ToUser { get; set; }
        public VoucherVO.VoucherKinds? VoucherKind { get; set; }
        public InvoiceVO.Kinds? InvoiceKind { get; set; }
        public FollowupVO.Statuses? Status { get; set; }
        public string Note { get; set; }
    }

    public async Task<IList<FollowupVO>?> GetVoucherFollowupBy(Search search)
    {
        return await new FollowupDAO().GetBy(search.From, search.To, search.VoucherKind, search.Status, search.FromUser,
            search.InvoiceKind);
    }
}
