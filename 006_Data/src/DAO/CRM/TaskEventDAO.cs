namespace Data.DAO.CRM
{
    public class TaskEventDAO : RepositoryBase
    {
    }
}
