/*
 * Sends classification deletes, saves and new-record creation to ClassificationBE, and single
 * reads and filtered lists straight to ClassificationDAO. Each call makes a fresh object, so
 * nothing is kept between calls.
 */
using Business.Commons;
using Data.DAO.Commons;
using Data.VO.Commons;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class ClassificationFDM:FDMBase
    {
        /// <summary>
        /// Search filter for GetAllBy, which also reads Code from the inherited BaseFromToSearch.
        /// </summary>
        public class Search:BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public ClassificationVO.ClassificationTypes ClassificationType { get; set; }
        }

        public async Task<string> Delete(Data.VO.Commons.ClassificationVO classification)
        {
            return await new ClassificationBE().Delete(classification);
        }
        /// <summary>
        /// Not async: the business layer's task is returned as is, so any exception it holds
        /// surfaces when the caller awaits it.
        /// </summary>
        public Task<string> Persist(ClassificationVO classification)
        {
             return new ClassificationBE().Persist(classification);
        }

        public async Task<ClassificationVO>GetNew(ClassificationVO.ClassificationTypes classificationType)
        {
            return await new ClassificationBE().GetNew(classificationType);
        }

        public async Task<ClassificationVO> GetClassificationBy(System.Guid classificationId)
        {
            return await new ClassificationDAO().GetBy(classificationId);
        }

        /// <summary>
        /// Passes search.Code and search.ClassificationType to the DAO.
        /// </summary>
        public async Task<IList<ClassificationVO>> GetAllBy(Search search)
        {
            return await new ClassificationDAO().GetAllBy(search.Code, search.ClassificationType);
        }
    }
}
