/*
 * Reads an owner's files through FileDAO and sends saving, deleting and row refreshes to FileBE,
 * with a new object for each call.
 */
using Business.Commons;
using Data.DAO.Commons;
using Data.VO.Commons;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class FileFDM:FDMBase
    {
        public async Task<IList<FileVO>> GetFiles(Guid ownerId)
        {
            return await new FileDAO().GetFiles(ownerId);
        }

        public async Task<string> Persist(IList<FileVO> list)
        {
            return await new FileBE().Persist(list);
        }

        public async Task<string> Persist(FileVO file)
        {
            return await new FileBE().Persist(file);
        }

        public async Task Delete(FileVO file)
        {
            await new FileBE().Delete(file);
        }

        public async Task UpdateCurrentRow(FileVO file)
        {
             await new FileBE().UpdateCurrentRow(file);
        }
        /// <summary>
        /// Virtual, so a subclass may change how files are listed. This version narrows by owner
        /// type and file kind as well as by owner id.
        /// </summary>
        public virtual async Task<IList<FileVO>> GetFileList(Guid ownerId, string ownerType, FileVO.Kinds kind)
        {
            return await new FileDAO().GetFiles(ownerId, ownerType, kind);
        }
    }
}
