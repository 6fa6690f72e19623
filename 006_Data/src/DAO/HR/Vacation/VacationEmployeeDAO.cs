
namespace Data.DAO.HR.Vacation
{
    public class VacationEmployeeDAO : RepositoryBase
    {
    }
}
