using System.Linq;
using Data.VO.HR.HRCommon;
using Data.VO;
using DocumentFormat.OpenXml.ExtendedProperties;
using Data.DAO.Commons;
using Data.VO.HR.Attendance;
using System.Runtime.InteropServices.ObjectiveC;
using Data.VO.HR;

namespace Data.DAO.HR.HRCommon
{
    /// <summary>
    /// Besides the RepositoryBase members (GetLastNumber, IsCodeExist, PersistAsync, DeleteAsync)
    /// that OnceOffCalculationSettingBE calls, this reads the settings for the lookups.
    /// </summary>
    public class OnceOffCalculationSettingDAO : RepositoryBase
    {
        /// <summary>
        /// The types whose EntityKind is Deduction; every other type is an allowance.
        /// </summary>
        static readonly OnceOffCalculationSettingVO.Types[] deductionTypes =
        {
            OnceOffCalculationSettingVO.Types.Absent, OnceOffCalculationSettingVO.Types.IncompleteDayCheckOut,
            OnceOffCalculationSettingVO.Types.IncompleteDayTotalHours, OnceOffCalculationSettingVO.Types.Late
        };

        public async Task<OnceOffCalculationSettingVO> GetOnceOffCalculationSetting(Guid onceOffCalculationSettingId)
        {
            return await Session.GetAsync<OnceOffCalculationSettingVO>(onceOffCalculationSettingId);
        }

        /// <summary>
        /// Settings whose code or name contains the text.
        /// </summary>
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculationSettings(string code) => await settings(code, "");

        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculation_AllowanceBy(string code) =>
            await settings(code, "AND setting.Type NOT IN (:types)", query => query.SetParameterList("types", deductionTypes));

        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculation_DeductionBy(string code) =>
            await settings(code, "AND setting.Type IN (:types)", query => query.SetParameterList("types", deductionTypes));

        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculationBy(OnceOffCalculationSettingVO.Types type) =>
            await settings("", "AND setting.Type = :type", query => query.SetParameter("type", type));

        /// <summary>
        /// Settings whose code or name contains the text, only those of the ids when ids are given.
        /// </summary>
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculation(string code, List<Guid> ids) =>
            ids == null || ids.Count == 0 ? await settings(code, "")
                : await settings(code, "AND setting.Id IN (:ids)", query => query.SetParameterList("ids", ids));

        async Task<IList<OnceOffCalculationSettingVO>> settings(string code, string condition, Action<NHibernate.IQuery> bind = null)
        {
            var query = Session.CreateQuery($@"
                FROM OnceOffCalculationSettingVO as setting
                WHERE (setting.Code LIKE :code OR setting.LocalName LIKE :code OR setting.EnglishName LIKE :code) {condition}
                ORDER BY setting.Number")
                .SetParameter("code", "%" + code + "%");
            bind?.Invoke(query);
            return await query.ListAsync<OnceOffCalculationSettingVO>();
        }
    }
}
