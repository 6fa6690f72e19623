/*
 * Business-side wrapper over FileDAO that saves, deletes and updates the note of FileVO records; a
 * file with an empty OwnerId cannot be saved.
 */
namespace Business.Commons;

public class FileBE {
    private Data.DAO.Commons.FileDAO dao = new();

    public async Task<string> Persist(IList<Data.VO.Commons.FileVO> list) {
        // The whole list is checked first, so one file without an owner stops the batch before any
        // file is written. The files are then saved one at a time, in order.
        if (list.Any(o => o.OwnerId == Guid.Empty)) {
            throw new BEException("", BEException.MessageNumber.InvalidFormat);
        }


        foreach (var o in list) {
            await dao.PersistAsync(o);
        }


        return "Saved";
    }


    public async Task<string> Persist(Data.VO.Commons.FileVO file) {
        if (file.OwnerId == Guid.Empty) {
            throw new BEException("", BEException.MessageNumber.InvalidFormat);
        }


        await dao.PersistAsync(file);


        return "Saved";

    }

    public async Task Delete(Data.VO.Commons.FileVO file) {
        await dao.DeleteAsync(file);
    }

    public async Task UpdateCurrentRow(Data.VO.Commons.FileVO file) {
        await dao.UpdateAsync(file, nameof(Data.VO.Commons.FileVO.Note), file.Note);
    }
}
