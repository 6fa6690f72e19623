/*
 * Manages voucher property settings. Listing, creating, saving, deleting and default setup go
 * through a new VoucherPropertiesBE for each call, while single lookups by id read
 * VoucherPropertiesDAO directly.
 */
using Business.Accounts;
using Data;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using System.Threading.Tasks;
namespace FDM.Accounts;

public class VoucherPropertiesFDM : FDMBase
{
    public class VoucherPropertiesSearch : BaseFromToSearch
    {
        public UserVO User { get; set; }
        public string SpecialNumber { get; set; }
        public string BookNumber { get; set; }
        public string Document { get; set; }
        public VoucherVO.VoucherKinds VoucherKind { get; set; }
    }


    public async Task<IList<VoucherPropertiesVO>?> GetBy(VoucherPropertiesSearch search)
    {
        // Filters only by the inherited Code.
        return await new VoucherPropertiesBE().GetVoucherPropertiesBy(search.Code);
    }
    public async Task<VoucherPropertiesVO?> GetNew() => await new VoucherPropertiesBE().GetNew();
    public async Task<string> Persist(VoucherPropertiesVO property)
    {
        return await new VoucherPropertiesBE().Persist(property);
    }
    public async Task<string> Delete(VoucherPropertiesVO voucherProp)
    {
        return await new VoucherPropertiesBE().Delete(voucherProp);
    }
    /// <summary>
    /// GetBy(Guid) and GetById both call VoucherPropertiesDAO.GetBy with the same id, so either can
    /// be used.
    /// </summary>
    public async Task<VoucherPropertiesVO?> GetBy(Guid id)
    {
        var db = new VoucherPropertiesDAO();
        return await db.GetBy(id);
    }
    /// <summary>
    /// Hands off to createDefualtVouchers on the business object, and the caller gets no result
    /// back.
    /// </summary>
    public async Task CreateDefualtVouchers() => await new VoucherPropertiesBE().createDefualtVouchers();
    public async Task<VoucherPropertiesVO?> GetById(Guid id) => await new VoucherPropertiesDAO().GetBy(id);

}
