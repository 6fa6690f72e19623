/*
 * Looks up manufacturing stages by partial code, by id, or by a list of exact codes.
 */
using System.Collections;
using Data.VO.HR;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Exceptions;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using Data.VO.Store;
using NHibernate.Transform;
using NHibernate.Dialect.Schema;
using static Data.VO.Commons.CommonVO;
using Data.VO.Store.Manufacturing;



namespace Data.DAO.Store.Manufacturing
{
    public class ManufacturingStageDAO : RepositoryBase
    {

        public async Task<IList> GetManufacturingStagesBy(string code)
        {
            // The code is wrapped in % for a substring match, so abc finds XabcY. A null code
            // becomes %% and matches every non-null code. Rows are object[] of the five projected
            // fields.
            return await Session.CreateQuery(@"
            SELECT mStage.Id,mStage.Code,mStage.Number,mStage.LocalName,mStage.EnglishName
			FROM ManufacturingStageVO as mStage
			WHERE
			mStage.Code LIKE :code
			")
            .SetParameter("code", "%" + code + "%")
            .SetReadOnly(true)
            .ListAsync();
        }

        public async Task<ManufacturingStageVO> GetManufacturingStageBy(Guid manufacturingStageId)
        {
            return await Session.CreateQuery(@"
			FROM ManufacturingStageVO as mStage
			WHERE
			mStage.Id LIKE :manufacturingStageId
			")
            .SetParameter("manufacturingStageId", manufacturingStageId)
            .UniqueResultAsync<ManufacturingStageVO>();
        }

        public async Task<IList<ManufacturingStageVO>> GetManufacturingStagesBy(IList<string> stageCodeList)
        {
            // A null or empty list returns null without querying, so callers must check for null
            // rather than for an empty list.
            if (stageCodeList == null || stageCodeList.Count == 0)
            {
                return null;
            }
            // Codes are matched exactly, and codes with no stage are simply absent from the
            // result.
            return await Session.CreateQuery(@"
            FROM ManufacturingStageVO as mStage
            WHERE
            mStage.Code IN (:stageCodeList)
             ")
            .SetParameterList("stageCodeList", stageCodeList)
            .ListAsync<ManufacturingStageVO>();
        }
    }
}
