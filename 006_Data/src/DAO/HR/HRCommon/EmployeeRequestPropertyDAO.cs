
namespace Data.DAO.HR.HRCommon
{
    public class EmployeeRequestPropertyDAO : RepositoryBase
    {
    }
}
