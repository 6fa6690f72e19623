using System.Linq.Expressions;
using Data.DAO.Commons;
using Data.VO.Commons;

namespace Business.Commons
{
    public class PatientBE
    {
        public async Task<IList<PatientVO>> GetPatientBy(string searchText)
            => await new SelectionEntitiesDAO().GetBy<PatientVO>(searchText);
    }

    public class TechnicianBE
    {
        /// <summary>Technicians whose code or name contains the text; cleared ones only with Show.</summary>
        public async Task<IList<TechnicianVO>> GetTechnicianBy(string searchText, SearchClearedItems searchClearedItems = SearchClearedItems.Show)
            => await new SelectionEntitiesDAO().GetBy<TechnicianVO>(searchText, searchClearedItems == SearchClearedItems.Hide ? t => !t.IsCleared : null);
    }

    public class PartnerTypeBE
    {
        /// <summary>Partner types whose code or name contains the text and that meet the predicate; cleared ones only with Show.</summary>
        public async Task<IList<PartnerTypeVO>> GetPartnerTypeBy(string searchText, SearchClearedItems searchClearedItems, Expression<Func<PartnerTypeVO, bool>> predicate)
        {
            var list = await new SelectionEntitiesDAO().GetBy(searchText, predicate);
            return searchClearedItems == SearchClearedItems.Hide ? list.Where(p => !p.IsCleared).ToList() : list;
        }
    }

    public class UserGroupBE
    {
        /// <summary>User groups whose code or name contains the text, less the excluded ids.</summary>
        public async Task<IList<UserGroupVO>> GetUserGroupBy(string searchText, IList<Guid> excludedIds)
            => await new SelectionEntitiesDAO().GetBy<UserGroupVO>(searchText, excludedIds: excludedIds);
    }
}
