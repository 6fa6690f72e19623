using Data.VO.Revision;
using Data.VO.Store;
using NHibernate;
using NHibernate.Envers;

namespace Data.DAO.Revision
{
    /// <summary>The audit history that Envers records of the audited entities.</summary>
    public class RevisionDAO : RepositoryBase
    {
        /// <summary>The revisions recorded of the entity, oldest first, numbered 1, 2... for display; each carries the entity's id.</summary>
        public async Task<IList<RevisionVO>> GetRevisionsById(EntityBase entityBase)
        {
            var revisions = await Session.Auditer().GetRevisionsAsync(NHibernateUtil.GetClass(entityBase), entityBase.Id);
            return revisions.Select((number, index) => new RevisionVO { Id = entityBase.Id, RevisionNumber = number, RevisionDisplayNumber = index + 1 }).ToList();
        }

        /// <summary>The invoice as the revision recorded it, or null.</summary>
        public async Task<InvoiceVO> GetInvoiceRevision(RevisionVO revision) => await Session.Auditer().FindAsync<InvoiceVO>(revision.Id, revision.RevisionNumber);
    }
}
