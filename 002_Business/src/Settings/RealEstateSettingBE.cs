/*
 * Declares an empty business class for real estate settings.
 */
using Data.DAO.Settings;
using Data.VO.Settings;

namespace Business.Settings
{
    public class RealEstateSettingBE
    {
    }
}
