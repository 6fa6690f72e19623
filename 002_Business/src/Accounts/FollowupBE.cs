/*
 * Builds and saves follow-up records: a new one gets its code from the data layer's last number,
 * and saving requires both users to be set.
 */
using System;
using System.Threading.Tasks;

using Data;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using Data.VO.HR;


namespace Business.Accounts
{
    public class FollowupBE : BaseBE<FollowupVO>
    {

        public async Task<string> Persist(FollowupVO followup)
        {
            FollowupDAO dao = new FollowupDAO();
            // Number is overwritten from the DAO on every save, whatever the caller set, and
            // before the user check runs.
            followup.Number = await dao.getLastNumber();
            if (followup.FromUser == null || followup.ToUser == null)
            {
                throw new BEException(followup.Code, BEException.MessageNumber.FieldIsRequired);
            }

            return await dao.PersistAsync(followup);
        }

        public async Task<FollowupVO> GetNewVoucherFollowup(UserVO toUser = null)
        {
            FollowupDAO dao = new FollowupDAO();
            FollowupVO followup = new FollowupVO();
            followup.Code = (await dao.getLastNumber()).ToString();
            followup.ToUser = toUser;
            return followup;
        }

    }
}
