/*
 * Forwards once-off calculation setting requests to a new DAO or BE instance on each call. List
 * and single reads go to OnceOffCalculationSettingDAO. New records, saving, deleting and equation
 * calculation go through OnceOffCalculationSettingBE.
 */
using Business.HR.HRCommon;
using Data;
using Data.DAO.HR.HRCommon;
using Data.VO.HR.HRCommon;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.HRCommon
{
    public class OnceOffCalculationSettingFDM
    {
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculationSettings(string code) => await new OnceOffCalculationSettingDAO().GetOnceOffCalculationSettings(code);

        public async Task<string> Delete(OnceOffCalculationSettingVO onceOffCalculationSetting) => await new OnceOffCalculationSettingBE().Delete(onceOffCalculationSetting);

        public async Task<OnceOffCalculationSettingVO> GetNewOnceOffCalculationSetting() => await new OnceOffCalculationSettingBE().GetNewOnceOffCalculationSetting();

        public async Task<OnceOffCalculationSettingVO> GetOnceOffCalculationSetting(Guid onceOffCalculationSettingId) => await new OnceOffCalculationSettingDAO().GetOnceOffCalculationSetting(onceOffCalculationSettingId);

        public async Task<string> Persist(OnceOffCalculationSettingVO onceOffCalculationSetting) => await new OnceOffCalculationSettingBE().Persist(onceOffCalculationSetting);

        /// <summary>
        /// Returns no value, so anything the calculation produces can only be seen through the
        /// passed setting or the business layer's own effects.
        /// </summary>
        public async Task calcMathEquation(OnceOffCalculationSettingVO onceOffCalculationSetting)
        {
            await (new OnceOffCalculationSettingBE()).calcMathEquation(onceOffCalculationSetting);
        }

    }
}
