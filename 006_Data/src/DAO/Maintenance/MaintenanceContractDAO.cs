namespace Data.DAO.Maintenance
{
    public class MaintenanceContractDAO : RepositoryBase
    {
    }
}
