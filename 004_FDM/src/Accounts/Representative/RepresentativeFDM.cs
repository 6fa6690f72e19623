/*
 * Gives access to representative records. Every method creates a new DAO or business object for
 * that call and awaits it, so no state is kept between calls. Reads by id and the unfiltered
 * listing go straight to RepresentativeDAO. Building a new record, deleting, saving, filtered
 * search and id-reader lookups go through RepresentativeBE. A landlord's real-estate list comes
 * from RealEstateBE.
 */
using Business.Accounts.Representative;
using Business.RealEstate;
using Data;
using Data.DAO.Accounts.Representative;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.RealEstate;
using System.Threading.Tasks;
namespace FDM.Accounts.Representative;
public class RepresentativeFDM : FDMBase
{
    public class RepresentativeSearch : BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public Guid ParentId { get; set; }
        public RepresentativeVO.Kinds Kinds { get; set; }
    }

    public async Task<RepresentativeVO?> GetRepresentativeBy(Guid id) => await new RepresentativeDAO().GetRepresentativeBy(id);

    public async Task<RepresentativeVO?> GetNewRepresentative(RepresentativeVO parent, RepresentativeVO.Kinds kind) => await new RepresentativeBE().GetNewRepresentative(parent, kind);

    public async Task<string> Delete(Guid id) => await new RepresentativeBE().Delete(id);

    /// <summary>
    /// The first argument is always an empty string and the third and fifth are always null, so
    /// only main and kind come from the caller.
    /// </summary>
    public async Task<IList<RepresentativeVO>> GetAll(AccountVO.NodeTypes main, RepresentativeVO.Kinds kind) => await new RepresentativeDAO().GetAll(
        "", main, null, kind, null);

    /// <summary>
    /// Passes ParentId, the inherited Code and Kinds, in that order.
    /// </summary>
    public async Task<IList<RepresentativeVO>> GetBy(RepresentativeSearch search) => await new RepresentativeBE().GetBy(search.ParentId, search.Code, search.Kinds);

    public async Task<string> Persist(RepresentativeVO representative)
    {
        return await new RepresentativeBE().Persist(representative);
    }
    public async Task<RepresentativeVO?> GetDataFromIdReader(RepresentativeVO representative)
    {
        return await new RepresentativeBE().GetDataFromIdReader(representative);
    }
    public async Task<IList<LandlordRealEstateVO>?> GetLandlordRealEsateList(RepresentativeVO landlord)
    {
        return await new RealEstateBE().GetLandlordRealEsateList(landlord);
    }
}
