
namespace Data.DAO.HR.HRCommon
{
    public class DocumentDAO : RepositoryBase
    {
    }
}
