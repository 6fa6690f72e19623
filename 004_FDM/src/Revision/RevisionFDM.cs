/*
 * Fetches the stored revisions of any entity by passing it to RevisionDAO.
 */
using Data.DAO.Revision;
using Data;
using Data.VO.Revision;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Revision
{
    public class RevisionFDM : FDMBase
    {
        public async Task<IList<RevisionVO>> GetRevisionsById(EntityBase entityBase) => await new RevisionDAO().GetRevisionsById(entityBase);
    }
}
