/*
 * Lists the file records attached to an owner, matched by owner id. Optionally the owner type and
 * file kind must match too. Both overloads sort by created date.
 */
using Data.VO.Commons;

namespace Data.DAO.Commons
{
    public class FileDAO : RepositoryBase
    {
        /// <summary>The files attached to one owner, oldest first.</summary>
        public async Task<IList<FileVO>> GetFiles(Guid ownerId)
        {
            return await Session.CreateQuery(@"
                FROM FileVO as file
                WHERE file.OwnerId = :ownerId
                ORDER BY file.CreatedDate")
                .SetParameter("ownerId", ownerId)
                .ListAsync<FileVO>();
        }

        /// <summary>The files of one owner of one owner type and kind, oldest first.</summary>
        public async Task<IList<FileVO>> GetFiles(Guid ownerId, string ownerType, FileVO.Kinds kind)
        {
            // All three conditions must hold, so a file of the same owner id under another owner
            // type is left out.
            return await Session.CreateQuery(@"
                FROM FileVO as file
                WHERE file.OwnerId = :ownerId
                    AND file.OwnerType = :ownerType
                    AND file.Kind = :kind
                ORDER BY file.CreatedDate")
                .SetParameter("ownerId", ownerId)
                .SetParameter("ownerType", ownerType)
                .SetParameter("kind", kind)
                .ListAsync<FileVO>();
        }
    }
}
