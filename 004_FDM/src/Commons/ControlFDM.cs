/*
 * Reads a form's control details from ControlDAO by form and property id, and hands layout
 * commands and deletion to ControlBE. The three alignment methods return nothing, so their effect
 * is whatever ControlBE does to the list it is given.
 */
using Data.DAO.Commons;
using Data.VO.Commons;
using Business.Commons;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class ControlFDM
    {
        public async Task<IList<ControlDetailsVO>> GetControlsBy(string formID, string propertyId)
        {
            return await new ControlDAO().GetByFormID(formID, propertyId);
        }
        public void AlignLeft(IList<ControlDetailsVO> controlDetails)
        {
            new ControlBE().AlignLeft(controlDetails);
        }
        public void AlignVerticalSpace( IList<ControlDetailsVO> controlDetails)
        {
            new ControlBE().AlignVerticalSpace(controlDetails);
        }
        public void MakeSameWidth(IList<ControlDetailsVO> controlDetails)
        {
            new ControlBE().MakeSameWidth(controlDetails);
        }
        public async Task<string> Delete(ControlVO controlForm)
        {
            return await new ControlBE().Delete(controlForm);
        }



    }
}
