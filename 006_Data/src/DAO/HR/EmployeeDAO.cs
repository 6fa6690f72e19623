
namespace Data.DAO.HR
{
    public class EmployeeDAO : RepositoryBase
    {
    }
}
