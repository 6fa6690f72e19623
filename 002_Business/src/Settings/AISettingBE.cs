/*
 * Declares an empty business class for settings with no members.
 */
using Data.DAO;
using Data.VO;
using Data.VO.Settings;

namespace Business.Settings
{
    public class AISettingBE
    {       

    }
}
