namespace Data.DAO.Maintenance
{
    public class MaintenanceContractPropertyDAO : RepositoryBase
    {
    }
}
