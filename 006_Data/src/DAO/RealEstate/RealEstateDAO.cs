namespace Data.DAO.RealEstate
{
    public class RealEstateDAO : RepositoryBase
    {
    }
}
