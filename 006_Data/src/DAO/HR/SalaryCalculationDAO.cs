
namespace Data.DAO.HR
{
    public class SalaryCalculationDAO : RepositoryBase
    {
    }
}
