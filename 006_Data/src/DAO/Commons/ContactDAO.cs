/*
 * Searches ContactVO records, fetching each contact's customer or supplier in the same query, for
 * a term found anywhere in name or phone fields. Every method wraps the term in % and marks its
 * query cacheable. One variant also filters by a set of customer ids and caps the result at 1000
 * rows.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;

namespace Data.DAO.Commons
{
    public class ContactDAO : RepositoryBase
    {
        /// <summary>
        /// Returns up to 1000 contacts whose customer is in customerIds and whose name or cell
        /// phone contains code. An empty id list means all customers.
        /// </summary>
        public async Task<IList<ContactVO>> GetContactBy(IList<Guid> customerIds, DateTime from, DateTime to, string code, BranchVO branch)
        {
            IQuery query = Session.CreateQuery(@"
			FROM ContactVO as contact
           left  join FETCH contact.CustomerSupplier customer
			WHERE
			(
                ( customer.Id IN (:CustomerIds) OR 1= :AllCustomerIds)
                AND (
			         contact.LocalName LIKE :code
			        OR contact.EnglishName LIKE :code
			        OR contact.CellPhone LIKE :code
                    )
			)
			");
            // SetParameterList is never handed an empty list. With no ids, it gets a single
            // Guid.Empty and AllCustomerIds is 1, so the test reads IN (Guid.Empty) OR 1=1 and
            // passes for every contact. A null code becomes "%%", which matches any non-null name
            // or phone.
            var result = await query
                .SetParameterList("CustomerIds", customerIds.Count == 0 ? new List<Guid> { Guid.Empty } : customerIds)
                .SetParameter("AllCustomerIds", customerIds.Count == 0 ? 1 : 0)
                .SetParameter("code", "%" + code + "%")
                .SetCacheable(true)
                .SetMaxResults(1000)
                .ListAsync<ContactVO>();

            return result;
        }

        /// <summary>
        /// Lists contacts of one customer or supplier whose name, phones or home address contain
        /// search. The test on customer.Id drops contacts without a customer, so the left join acts
        /// as an inner join here.
        /// </summary>
        public async Task<IList<ContactVO>> getContactListByCustomerSupplier(Guid customerSupplierId, string search)
        {
            var result = await Session.CreateQuery(@"
		   FROM ContactVO as contact
           left  join FETCH contact.CustomerSupplier customer
		   WHERE
           customer.Id =:CustomerId
            AND
            (
                contact.LocalName LIKE :code
			    OR contact.EnglishName LIKE :code
			    OR contact.CellPhone LIKE :code
                OR contact.HomeAdrees LIKE :code
                OR contact.LandPhone LIKE :code
            )
		   ")
             .SetParameter("CustomerId", customerSupplierId)
              .SetParameter("code", $"%{search}%")

             .SetCacheable(true)
             .ListAsync<ContactVO>();
            return result;
        }

        /// <summary>
        /// Runs the same search over all contacts. Here the left join keeps contacts that have no
        /// customer and fetches the customer for the rest.
        /// </summary>
        public async Task<IList<ContactVO>> getContactListByCustomerSupplier( string search)
        {
            var result = await Session.CreateQuery(@"
		   FROM ContactVO as contact
           left  join FETCH contact.CustomerSupplier customer
		   WHERE
            (
                contact.LocalName LIKE :code
			    OR contact.EnglishName LIKE :code
			    OR contact.CellPhone LIKE :code
                OR contact.HomeAdrees LIKE :code
                OR contact.LandPhone LIKE :code
            )
		   ")
              .SetParameter("code", $"%{search}%")

             .SetCacheable(true)
             .ListAsync<ContactVO>();
            return result;
        }
    }
}
