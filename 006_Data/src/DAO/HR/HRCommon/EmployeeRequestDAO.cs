
namespace Data.DAO.HR.HRCommon
{
    public class EmployeeRequestDAO : RepositoryBase
    {
    }
}
