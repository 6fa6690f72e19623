namespace Data.DAO.CRM
{
    public class TaskDAO : RepositoryBase
    {
    }
}
