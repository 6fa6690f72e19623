
namespace Data.DAO.HR.Vacation
{
    public class ReturnVacationDAO : RepositoryBase
    {
    }
}
