
namespace Data.DAO.HR
{
    public class HRDictionaryDAO : RepositoryBase
    {
    }
}
