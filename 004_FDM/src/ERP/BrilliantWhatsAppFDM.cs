/*
 * Loads contacts through ContactBE.GetWaIdContactList and reports through ReportDAO, creating a
 * new object per call; the optional propertyId defaults to null and is passed on unchanged.
 */
#nullable disable
using Business.Commons;
using Business.ERP.BrilliantWhatsApp;
using Data.DAO.Commons;
using Data.VO.Commons;

namespace FDM.ERP;

public class BrilliantWhatsAppFDM
{
    private BrilliantWhatsAppBE _be = new BrilliantWhatsAppBE();

    #region get

    public async Task<IList<ContactVO>> GetContactList()
        => await new ContactBE().GetWaIdContactList();

    public async Task<IList<ReportVO>> GetReportsBy(string FormID, string mode, Guid? propertyId = null)
         => await new ReportDAO().GetReportsBy(FormID, mode, propertyId);

    #endregion get

}
