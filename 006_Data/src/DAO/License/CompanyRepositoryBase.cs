using NHibernate;

namespace Data.DAO.License
{
    /// <summary>
    /// Base of the DAOs of the maker's central company and licence database, which is a licence
    /// server. This build reaches no such server and configures no connection to it, so Session is
    /// always null: every company, log and licence path through it refuses.
    /// </summary>
    public class CompanyRepositoryBase
    {
        public static ISession Session => null;
    }
}
