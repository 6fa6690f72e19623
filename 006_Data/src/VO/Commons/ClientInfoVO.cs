namespace Data.VO.Commons
{
    /// <summary>A client company, kept in the central company database (see Data.DAO.License.CompanyRepositoryBase).</summary>
    public class ClientInfoVO : AppBaseEntity
    {
    }

    /// <summary>A log entry of a client company, kept in the central company database.</summary>
    public class CompanyLogVO : AppBaseEntity
    {
    }
}
