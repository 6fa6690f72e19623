using Business.HR.Attendance;
using Data.DAO.HR.Attendance;
using Data.VO.HR.Attendance;

namespace FDM.HR.Attendance;

/// <summary>
/// Shift
/// </summary>
public class ShiftFDM
{
    #region Search
    /// <summary>
    /// Search criteria for shifts; only Text is forwarded by GetShiftListBy. FromTime and ToTime
    /// start at the current moment when the object is created.
    /// </summary>
    public class Search : BaseFromToSearch
    {
        /// <summary>
        /// The only filter that reaches the business layer when listing shifts.
        /// </summary>
        public string Text { get; set; }
        public DateTime ToTime { get; set; } = DateTime.Now;
        public DateTime FromTime { get; set; } = DateTime.Now;
    }
    #endregion Search

    #region Delete

    /// <summary>
    /// Delete Shift
    /// </summary>
    /// <param name="shift"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <string>Delete(ShiftVO shift)
        => await new ShiftDAO().DeleteAsync(shift);

    #endregion Delete

    #region Get

    /// <summary>
    /// New Shift
    /// </summary>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <ShiftVO>GetNewShift()
        => await new ShiftBE().GetNewShift();

    /// <summary>
    /// Shift By Id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <ShiftVO>GetShiftById(Guid id)
        => await new ShiftDAO().GetShiftById(id);

    /// <summary>
    /// List of Shifts
    /// </summary>
    /// <param name="search"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <IList<ShiftVO>>GetShiftListBy(ShiftFDM.Search search)
        => await new ShiftBE().GetShiftListBy(search.Text);

    #endregion Get

    #region Persist

    /// <summary>
    /// Persist ShiftEmployee
    /// </summary>
    /// <param name="shiftEmployee"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <string>Persist(ShiftVO shiftEmployee)
        => await new ShiftBE().Persist(shiftEmployee);

    #endregion Persist
}
