/*
 * Passes recent-activity queries straight to a new LastActivitiesBE on each call: the current
 * user's last working forms, and the weather as a string.
 */
using Business;
using System.Collections.Generic;

namespace FDM
{
    using Data;
    using System.Threading.Tasks;

    public  class LastActivitiesFDM
    {
		public async Task<IList<UserTrackerVO>> getLastWorkingForms(UserVO currentUser)
        {
            return await new LastActivitiesBE().getLastWorkingForms(currentUser);
        }
        public async Task<string> getWeather()
        {
            return await new LastActivitiesBE().getWeather();
        }
    }
}
