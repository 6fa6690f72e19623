/*
 * Reads customer and supplier records through NHibernate HQL, LINQ and QueryOver queries on the
 * session inherited from RepositoryBase. Most queries filter by Kind, and many also filter by
 * NodeType or by the Parent grouping. Some return whole CustomerSupplierVO entities. Others return
 * untyped lists of object[] projection rows, which callers or the private converters read by fixed
 * column position, so a SELECT and its reader must change together. The numbering helpers
 * (GetLastNumber, GetFirsNumber, getByNumber and the Previous/Next/First/Last navigation) build on
 * one another. GetAllAsync first assembles optional HQL condition strings, then binds the matching
 * parameters inside ExecuteWithSessionAsync.
 */
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.HR;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;


namespace Data.DAO.Accounts
{
    /// <summary>
    /// Data-access class for CustomerSupplierVO and its related link, price, contact and card-log
    /// entities; queries run on the inherited Session, GetSessionForAsyncOperation or
    /// ExecuteWithSessionAsync.
    /// </summary>
    public class CustomerSupplierDAO : RepositoryBase
    {



        /// <summary>
        /// HQL fragment that eagerly fetches the record's Account, its Parent and the Parent's
        /// Account, and its Branch. The aliases parent and branch it declares become usable in the
        /// WHERE clause of any query that interpolates it after its own FROM and joins.
        /// </summary>
        private string LeftJoinFetch()
        {
            return @"LEFT JOIN FETCH customerSupplier.Account
                    LEFT JOIN FETCH customerSupplier.Parent as parent
                    LEFT JOIN FETCH customerSupplier.Parent.Account
                    LEFT OUTER JOIN FETCH customerSupplier.Branch as branch";
        }

        /// <summary>
        /// Every record of one kind and node type, ordered by Code; the result may be served from
        /// the query cache.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetAll(CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType)
        {
            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier

			WHERE customerSupplier.NodeType =:nodeType
			AND customerSupplier.Kind =:kind

			Order BY customerSupplier.Code ASC
			")
            .SetParameter("nodeType", nodeType)
            .SetParameter("kind", kind)
            .SetCacheable(true)
            .ListAsync<CustomerSupplierVO>();

        }

        /// <summary>
        /// Ids of the direct children of parentId only; grandchildren are not included.
        /// </summary>
        public async Task<List<Guid>> GetAllChildrenIds(Guid parentId)
        {
            return (await Session.CreateQuery(
            @"
			SELECT customerSupplier.Id
            FROM CustomerSupplierVO as customerSupplier
			WHERE
            customerSupplier.Parent.Id = :parentId
			")
           .SetParameter("parentId", parentId)
           .ListAsync<Guid>()).ToList();

        }

        /// <summary>
        /// True when the parent has no direct children yet; parent must be non-null because its Id
        /// is read before querying.
        /// </summary>
        public async Task<bool> isFirstItemInGroup(CustomerSupplierVO parent)
        {
            if (await Session.CreateQuery(
            @"
			SELECT COUNT (*) FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Parent.Id = :parentId
			")
            .SetParameter("parentId", parent.Id)
            .UniqueResultAsync<long>() == 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Next Number to assign inside one parent group of one kind, computed as MAX(Number) plus
        /// one within that group.
        /// </summary>
        public async Task<int> GetLastNumberByGroup(Guid parentId, CustomerSupplierVO.Kinds kind)
        {
            var lastNumber = await Session.CreateQuery(
            @"
			SELECT MAX (Number) FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
            AND customerSupplier.Parent.Id =:parentId
			")
            .SetParameter("kind", kind)
            .SetParameter("parentId", parentId)
            .UniqueResultAsync<int>();

            // A maximum of 0 is treated as an empty group. Example: a group whose highest Number
            // is 7 yields 8, and a group reporting 0 yields 1.
            if (lastNumber == 0)
            {
                return 1;
            }
            return lastNumber + 1;

        }

        /// <summary>
        /// Price rows of one customer or supplier, with the Item fetched in the same query and rows
        /// ordered by the item's Number.
        /// </summary>
        public async Task<IList<CustomerSupplierItemPricesVO>> CustomerSupplierItemPrices(CustomerSupplierVO customerSupplier)
        {

            return await Session.CreateQuery(
            @"
            FROM CustomerSupplierItemPricesVO as itemPrice
            LEFT JOIN FETCH itemPrice.CustomerSupplier as custSupp
            LEFT JOIN FETCH itemPrice.Item as item

			WHERE
            custSupp.Id =:customerSupplierId
			Order BY  item.Number ASC
			")
            .SetParameter("customerSupplierId", customerSupplier.Id)
            .SetCacheable(true)
            .ListAsync<CustomerSupplierItemPricesVO>();
        }

        /// <summary>
        /// Search returning untyped object[] rows of 20 columns: Id, Number, Code, LocalName,
        /// EnglishName, CellPhone, LandPhone, Fax, Email, Note, Photo, the parent's two names,
        /// Gender, TaxNumber, the classification's two names, CreatedDate and the nationality's two
        /// names. customerSupplierList reads this same layout. An empty parentId runs a flat
        /// filtered search; any other parentId searches that parent's subtree.
        /// </summary>
        public async Task<IList> GetAllAsync(string code, Guid parentId, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType = CustomerSupplierVO.NodeTypes.Sub, bool? isActive = null, bool? isCompany = null, List<Guid> parentIds = null, Guid? representativeId = null, IList<Guid> repIds = null, CustomerSupplierVO customerParent = null, Guid? customerId = null, bool includeLeads = false)
        {

            // Per-kind row cap read from the settings DAO; it is applied only in the
            // empty-parentId branch, through SetMaxResults.
            var limit = await new Settings.CustomerSupplierSettingDAO().GetCustomerSupplierLimit(kind);


            // A null list becomes empty so the Count checks below work; an empty list later
            // switches the parent-id filter off.
            if (parentIds is null)
                parentIds = new List<Guid>();

            // Assigned inside the session lambda by whichever branch runs, then completed with the
            // optional parameters.
            IQuery q = null;

            string representativeCondition = "";
            string whereClause = string.Empty;

            // A representative filter is added only if the representative is linked to at least
            // one customer. When the count is 0, representativeCondition stays empty and the
            // search is not narrowed by representative at all.
            if (representativeId != null)
            {
                if (await ExecuteWithSessionAsync(async s =>
                      await s.CreateQuery($@"SELECT COUNT (customer.Id)
                        FROM CustomerSupplierRepresentativeVO customerSupplierRepresentative
                        LEFT OUTER JOIN customerSupplierRepresentative.Representative representative
                        LEFT OUTER JOIN customerSupplierRepresentative.CustomerSupplier as customer
                        WHERE
                        representative.Id ='{representativeId}'
                         ").UniqueResultAsync<long>()) > 0)
                {
                    representativeCondition = $@"AND customerSupplier.Id IN
                (SELECT customer.Id
                FROM CustomerSupplierRepresentativeVO customerSupplierRepresentative
                LEFT JOIN customerSupplierRepresentative.Representative representative
                LEFT JOIN customerSupplierRepresentative.CustomerSupplier as customer
                WHERE
                representative.Id ='{representativeId}'
                )";
                }

            }

            // The :repIds parameter in this condition is bound further down under the same
            // null-and-count test, so the placeholder exists exactly when a value is bound for it.
            string repIdsCondition = "";
            if (repIds != null && repIds.Count > 0)
            {
                repIdsCondition = @"AND customerSupplier.Id IN
                (SELECT customer.Id
                FROM CustomerSupplierRepresentativeVO customerSupplierRepresentative
                LEFT OUTER JOIN customerSupplierRepresentative.Representative representative
                LEFT OUTER JOIN customerSupplierRepresentative.CustomerSupplier as customer
                WHERE
                representative.Id IN (:repIds)
                ) ";
            }


            // Uses the parent alias, and is only interpolated into the empty-parentId query.
            string parentCondition = "";
            if (customerParent != null)
            {
                parentCondition = $@"AND parent.Id = '{customerParent.Id}'";
            }

            // Neither null nor Guid.Empty narrows the search to a single record.
            string customerIdCondition = "";
            if (customerId != null && customerId != Guid.Empty)
            {
                customerIdCondition = $@"AND customerSupplier.Id = '{customerId}'";
            }

            // Only the non-empty-parentId query uses this condition. The flat query always carries
            // its own LIKE block, which also covers DiscountCardNumber.
            string codeCondition = "";
            if (code != null && code != "")
            {
                codeCondition = @"AND (
            customerSupplier.LocalName LIKE :code
            OR customerSupplier.EnglishName LIKE :code
            OR customerSupplier.Code LIKE :code
            OR customerSupplier.Number LIKE :code
            OR customerSupplier.CellPhone LIKE :code
            OR customerSupplier.LandPhone LIKE :code
            )";
            }

            // Leads are excluded unless requested. A NULL IsLead counts as not a lead, and :isLead
            // is bound further down under the same test.
            if(!includeLeads)
            {
                whereClause += " AND ( customerSupplier.IsLead = :isLead OR customerSupplier.IsLead IS NULL)";
            }



            // Both query shapes and all parameter bindings happen on the session s that
            // ExecuteWithSessionAsync passes in.
            return await ExecuteWithSessionAsync(async s =>
             {



                 // Optional filters use the form "field = :value OR 1 = :allFlag". Example: when
                 // isActive is null, allActive is 1, so the IsActive test is bypassed even though
                 // true is bound as a placeholder. Records with a null Branch always match. When
                 // the current user has no branch, AllBranch is 1 and every branch matches. A null
                 // or empty code becomes the pattern %%, which matches any row where at least one
                 // searched field is non-null.
                 if (parentId == Guid.Empty)
                 {

                     q = s.CreateQuery(
                     $@"
                        SELECT customerSupplier.Id,customerSupplier.Number,customerSupplier.Code,customerSupplier.LocalName,customerSupplier.EnglishName
                        ,customerSupplier.CellPhone,customerSupplier.LandPhone,customerSupplier.Fax,customerSupplier.Email,customerSupplier.Note,customerSupplier.Photo
                        ,customerSupplier.Parent.LocalName,customerSupplier.Parent.EnglishName
                        ,customerSupplier.Gender,customerSupplier.TaxNumber
                        ,classification.LocalName,classification.EnglishName
                        ,customerSupplier.CreatedDate
                        ,nationality.LocalName,nationality.EnglishName

                        FROM CustomerSupplierVO as customerSupplier
                        LEFT OUTER JOIN customerSupplier.Classification as classification
                        LEFT OUTER JOIN customerSupplier.Nationality as nationality
                        LEFT OUTER JOIN customerSupplier.Parent as parent
                        {LeftJoinFetch()}
                        WHERE
                        customerSupplier.NodeType =:nodeType
			            AND customerSupplier.Kind =:kind
	                    AND (customerSupplier.IsActive =:isActive OR 1 =:allActive)
                        AND (customerSupplier.IsCompany =:isCompany OR 1 =:allCompany)
                        AND ( (customerSupplier.Branch.Id = :branch OR 1= :AllBranch) OR customerSupplier.Branch is null)
                        AND
                        (
                        customerSupplier.LocalName LIKE :code
                        OR customerSupplier.EnglishName LIKE :code
                        OR customerSupplier.Code LIKE :code
                        OR customerSupplier.Number LIKE :code
                        OR customerSupplier.CellPhone LIKE :code
                        OR customerSupplier.LandPhone LIKE :code
                        OR customerSupplier.DiscountCardNumber LIKE :code
                        )
                        AND ( customerSupplier.Parent.Id IN (:parentIds) OR 1= :AllParentIds)
                        {representativeCondition}
                        {repIdsCondition}
                        {parentCondition}
                        {customerIdCondition}
                        {whereClause}
                        Order BY customerSupplier.Number ASC
                        ")
                      .SetParameter("nodeType", nodeType)
                      .SetParameter("kind", kind)
                      .SetParameter("code", "%" + code + "%")
                      .SetParameter("isActive", isActive.HasValue ? isActive : true)
                      .SetParameter("allActive", isActive.HasValue ? 0 : 1)
                      .SetParameter("isCompany", isCompany.HasValue ? isCompany : true)
                      .SetParameter("allCompany", isCompany.HasValue ? 0 : 1)
                      .SetParameter("branch", AppBaseEntity.Instance.UserCurrentStatic.Branch != null ? AppBaseEntity.Instance.UserCurrentStatic.Branch.Id : Guid.Empty)
                      .SetParameter("AllBranch", AppBaseEntity.Instance.UserCurrentStatic.Branch != null ? 0 : 1)
                      .SetCacheable(true)
                      .SetParameterList("parentIds", parentIds.Count == 0 ?  new List<Guid> { Guid.Empty } : parentIds)
                      .SetParameter("AllParentIds", parentIds.Count == 0 ? 1 : 0)
                      .SetReadOnly(true)
                      .SetMaxResults(limit);

                 }
                 else
                 {
                     // Matches records whose parent, or whose parent's parent, is parentId. Rows
                     // come back ordered by Code with no row cap. CacheMode.Refresh lets the
                     // session put results into the second-level cache without reading from it.
                     q = s.CreateQuery(
                     $@"
                        SELECT customerSupplier.Id,customerSupplier.Number,customerSupplier.Code,customerSupplier.LocalName,customerSupplier.EnglishName
                        ,customerSupplier.CellPhone,customerSupplier.LandPhone,customerSupplier.Fax,customerSupplier.Email,customerSupplier.Note,customerSupplier.Photo
                        ,customerSupplier.Parent.LocalName,customerSupplier.Parent.EnglishName
                        ,customerSupplier.Gender,customerSupplier.TaxNumber
                        ,classification.LocalName,classification.EnglishName
                        ,customerSupplier.CreatedDate
                        ,nationality.LocalName,nationality.EnglishName

                        FROM CustomerSupplierVO as customerSupplier
                        LEFT OUTER JOIN customerSupplier.Classification as classification
                        LEFT OUTER JOIN customerSupplier.Nationality as nationality
                        {LeftJoinFetch()}
                        WHERE
			            ( customerSupplier.Parent.Id =:parentId OR customerSupplier.Parent.Parent.Id =:parentId OR customerSupplier.Parent.Parent.Id =:parentId )
                        AND customerSupplier.NodeType =:nodeType
			            AND customerSupplier.Kind =:kind
                        AND ( (customerSupplier.Branch.Id = :branch OR 1= :AllBranch) OR customerSupplier.Branch is null)
                        {repIdsCondition}
                        {codeCondition}
                        {customerIdCondition}
                        {whereClause}
                        Order BY customerSupplier.Code ASC
                        ")
                    .SetParameter("nodeType", nodeType)
                    .SetParameter("kind", kind)
                    .SetParameter("parentId", parentId)
                    .SetParameter("branch", AppBaseEntity.Instance.UserCurrentStatic.Branch != null ? AppBaseEntity.Instance.UserCurrentStatic.Branch.Id : Guid.Empty)
                      .SetParameter("AllBranch", AppBaseEntity.Instance.UserCurrentStatic.Branch != null ? 0 : 1)
                    .SetCacheable(true)
                    .SetCacheMode(NHibernate.CacheMode.Refresh)
                    .SetReadOnly(true);

                     // Binds :code only when codeCondition was added, using the same test as when
                     // the condition was built, so the parameter and its placeholder stay in step.
                     if (code != null && code != "")
                     {

                         q.SetParameter("code", "%" + code + "%");
                     }
                 }

                 // An empty or null repIds list gets no IN clause and no binding.
                 if (repIds != null && repIds.Count > 0)
                 {
                     q.SetParameterList("repIds", repIds);
                 }

                 // The value bound here is the one a record must hold in IsLead to be kept as a
                 // non-lead.
                 if(!includeLeads)
                 {
                     q.SetParameter("isLead", CommonVO.ToggleOption.No);
                 }

                 // Returns the raw projection rows; callers convert them by column index.
                 return await q.ListAsync();
             });
        }

        /// <summary>
        /// Customers and suppliers linked to one representative, read through the link entity as
        /// 17-column rows and turned into entities by ConvertCustSuppByRepresentative.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> getCustSuppByRepresentative(RepresentativeVO representative)
        {


            var q = await Session.CreateQuery(
            @"
            SELECT customerSupplier.Id,customerSupplier.Kind,customerSupplier.Number,customerSupplier.Code,customerSupplier.LocalName,customerSupplier.EnglishName
            ,account.Id,account.Code,account.LocalName,account.EnglishName
            ,parent.Id,parent.LocalName,parent.EnglishName
            ,accountParent.Id,accountParent.Code,accountParent.LocalName,accountParent.EnglishName

            FROM CustomerSupplierRepresentativeVO custRep
            LEFT JOIN custRep.CustomerSupplier customerSupplier
            LEFT OUTER JOIN customerSupplier.Account as account
            LEFT OUTER JOIN customerSupplier.Parent as parent
            LEFT OUTER JOIN parent.Account as accountParent
            WHERE
            custRep.Representative.Id =:representativeId
")


            .SetParameter("representativeId", representative.Id)
            .ListAsync();

            // The column order of the SELECT above is what the converter expects; changing one
            // requires changing the other.
            return ConvertCustSuppByRepresentative(q);

        }

        /// <summary>
        /// Builds lightweight entities from 17-column rows: 0 Id, 1 Kind, 2 Number, 3 Code, 4–5
        /// names, 6–9 account, 10–12 parent, 13–16 parent's account. A running index walks each
        /// row, and a missing optional group is skipped by its width.
        /// </summary>
        private IList<CustomerSupplierVO> ConvertCustSuppByRepresentative(IList list)
        {
            IList<CustomerSupplierVO> ls = new List<CustomerSupplierVO>();
            int ind = 0;

            foreach (object[] row in list)
            {
                // The index is reset for every row, so a row abandoned partway through, as a
                // duplicate code is, does not shift the next one.
                ind = 0;
                CustomerSupplierVO customerSupplier = new CustomerSupplierVO();
                {
                    customerSupplier.Id = (Guid)row[ind++];
                    customerSupplier.Kind = (CustomerSupplierVO.Kinds)row[ind++];
                    customerSupplier.Number = Convert.ToInt32(row[ind++]);
                    customerSupplier.Code = Convert.ToString(row[ind++]);
                    // Only the first row for each Code is kept; later rows with the same code,
                    // such as a customer linked several times, are dropped. Convert.ToString turns
                    // a null code into an empty string, so Equals never runs on null.
                    if (!ls.Any(o => o.Code.Equals(customerSupplier.Code)))
                    {
                        customerSupplier.LocalName = Convert.ToString(row[ind++]);
                        customerSupplier.EnglishName = Convert.ToString(row[ind++]);
                        // The account's Id column decides whether the account group is present.
                        // Example: with no account, the index jumps from 6 to 10 so the parent
                        // group is read next.
                        if (row[ind] != null)
                        {
                            customerSupplier.Account = new AccountVO();
                            customerSupplier.Account.Id = (Guid)row[ind++];
                            customerSupplier.Account.Code = Convert.ToInt64(row[ind++]);
                            customerSupplier.Account.LocalName = Convert.ToString(row[ind++]);
                            customerSupplier.Account.EnglishName = Convert.ToString(row[ind++]);
                        }
                        else
                        {
                            ind = ind + 4;
                        }

                        // The parent group is 3 columns wide, so a missing parent moves the index
                        // from 10 to 13.
                        if (row[ind] != null)
                        {
                            customerSupplier.Parent = new CustomerSupplierVO();
                            customerSupplier.Parent.Id = (Guid)row[ind++];
                            customerSupplier.Parent.LocalName = Convert.ToString(row[ind++]);
                            customerSupplier.Parent.EnglishName = Convert.ToString(row[ind++]);
                        }
                        else
                        {
                            ind = ind + 3;
                        }
                        // In the query the parent's account is joined through the parent, so a
                        // non-null value here implies Parent was set just above.
                        if (row[ind] != null)
                        {
                            customerSupplier.Parent.Account = new AccountVO();
                            customerSupplier.Parent.Account.Id = (Guid)row[ind++];
                            customerSupplier.Parent.Account.Code = Convert.ToInt64(row[ind++]);
                            customerSupplier.Parent.Account.LocalName = Convert.ToString(row[ind++]);
                            customerSupplier.Parent.Account.EnglishName = Convert.ToString(row[ind++]);
                        }
                        ls.Add(customerSupplier);
                    }
                }
            }
            return ls;
        }


        /// <summary>
        /// Sub records of one kind whose Code appears in the list. readOnly is passed straight to
        /// SetReadOnly, which controls whether the session tracks changes on the loaded entities.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(List<string> customerCodes, bool readOnly, CustomerSupplierVO.Kinds kind)
        {
            return await Session.CreateQuery(
            @"
            FROM CustomerSupplierVO as custSupp
			WHERE
            custSupp.Code IN (:customerCodes)
            AND custSupp.NodeType =:nodeType
            AND custSupp.Kind =:kind
			")
            .SetParameterList("customerCodes", customerCodes)
            .SetParameter("nodeType", CustomerSupplierVO.NodeTypes.Sub)
            .SetParameter("kind", kind)
            .SetReadOnly(readOnly)
            .ListAsync<CustomerSupplierVO>();
        }
        /// <summary>
        /// Maps the 20-column rows produced by GetAllAsync into entities. Kind is not in the row,
        /// so it is taken from the argument.
        /// </summary>
        private async Task<IList<CustomerSupplierVO>> customerSupplierList(IList list, CustomerSupplierVO.Kinds kind)
        {
            IList<CustomerSupplierVO> ls = new List<CustomerSupplierVO>();
            foreach (object[] row in list)
            {
                CustomerSupplierVO cs = new CustomerSupplierVO();
                {
                    // Columns are read by fixed position and must match the SELECT in GetAllAsync.
                    cs.Id = (Guid)row[0];
                    cs.Number = Convert.ToInt32(row[1]);
                    cs.Code = Convert.ToString(row[2]);
                    cs.LocalName = Convert.ToString(row[3]);
                    cs.EnglishName = Convert.ToString(row[4]);
                    cs.CellPhone = Convert.ToString(row[5]);
                    cs.LandPhone = Convert.ToString(row[6]);
                    cs.Fax = Convert.ToString(row[7]);
                    cs.Email = Convert.ToString(row[8]);
                    cs.Note = Convert.ToString(row[9]);
                    // Photo is stored only when present and must be a byte array.
                    cs.Photo = row[10] != null ? (byte[])row[10] : null;
                    // Parent gets only its names here, and only when the first parent name is
                    // non-null.
                    if (row[11] != null)
                    {
                        cs.Parent = new CustomerSupplierVO();
                        cs.Parent.LocalName = Convert.ToString(row[11]);
                        cs.Parent.EnglishName = Convert.ToString(row[12]);
                    }
                    if (row[13] != null)
                    {
                        cs.Gender = (EmployeeVO.Genders)row[13];
                    }
                    cs.TaxNumber = Convert.ToString(row[14]);
                    // Classification and Nationality objects are always created; missing names
                    // become empty strings through Convert.ToString.
                    cs.Classification = new ClassificationVO();
                    cs.Classification.LocalName = Convert.ToString(row[15]);
                    cs.Classification.EnglishName = Convert.ToString(row[16]);
                    // Convert.ToDateTime turns a null cell into DateTime.MinValue.
                    cs.CreatedDate = Convert.ToDateTime(row[17]);
                    cs.Nationality = new NationalityVO();
                    cs.Nationality.LocalName = Convert.ToString(row[18]);
                    cs.Nationality.EnglishName = Convert.ToString(row[19]);
                    cs.Kind = kind;
                    ls.Add(cs);
                }
            }
            return ls;
        }


        /// <summary>
        /// Steps one Number down. Number 1 is first raised to 2 and then decremented, so it stays
        /// 1; example: 5 gives 4 and 1 gives 1. A missing number yields null.
        /// </summary>
        public async Task<CustomerSupplierVO> GetPrevious(int number, CustomerSupplierVO.Kinds kind)
        {
            if (number == 1)
                number = number + 1;
            return await getByNumber(--number, kind);
        }

        /// <summary>
        /// Tries number + 1 and, if no record has that number, returns the record at the original
        /// number. Example: 5 tries 6 and falls back to 5.
        /// </summary>
        public async Task<CustomerSupplierVO> GetNext(int number, CustomerSupplierVO.Kinds kind)
        {
            var customerSupplier = await getByNumber(++number, kind);
            if (customerSupplier == null) customerSupplier = await getByNumber(number - 1, kind);
            return customerSupplier;
        }

        /// <summary>
        /// Record with the lowest Number of the kind, or the one numbered 1 when GetFirsNumber
        /// reports 0.
        /// </summary>
        public async Task<CustomerSupplierVO> GetFirst(CustomerSupplierVO.Kinds kind)
        {

            var firstNumber = await GetFirsNumber(kind);

            return await getByNumber(firstNumber, kind);
        }

        /// <summary>
        /// GetLastNumber returns the next free number, so it is decremented to reach the current
        /// highest. Example: a highest Number of 12 gives 13 and then 12; with no records, 1
        /// becomes 0.
        /// </summary>
        public async Task<CustomerSupplierVO> GetLast(CustomerSupplierVO.Kinds kind)
        {
            var lastNumber = await GetLastNumber(kind);

            return await getByNumber(--lastNumber, kind);
        }

        /// <summary>
        /// One record of the kind with this Number, from any node type. SetMaxResults(1) keeps
        /// UniqueResultAsync to a single row even when numbers repeat.
        /// </summary>
        public async Task<CustomerSupplierVO> getByNumber(int number, CustomerSupplierVO.Kinds kind)
        {
            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
			AND customerSupplier.Number =:number
			")
            .SetParameter("kind", kind)
            .SetParameter("number", number)
            .SetCacheable(true)
            .SetMaxResults(1)
            .UniqueResultAsync<CustomerSupplierVO>();

        }

        /// <summary>
        /// A record matches either when its own Account is the main account, or when it has no
        /// Account but its Parent's Account is that account.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerSuppliersByMainAccount(Guid mainAccountId)
        {
            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as custSup

			WHERE

            (
			    custSup.Parent IS NOT NULL
			    AND	custSup.Account IS NULL
			    AND custSup.Parent.Account.Id =:mainAccountId
            )
            OR
            custSup.Account.Id =:mainAccountId
			Order BY custSup.Code ASC
			")
                .SetParameter("mainAccountId", mainAccountId)
                .SetCacheable(true)
                .ListAsync<CustomerSupplierVO>();
        }

        /// <summary>
        /// Returns MAX(Number) + 1 for the kind, the next number to use, not the current maximum; a
        /// maximum of 0 gives 1.
        /// </summary>
        public async Task<int> GetLastNumber(CustomerSupplierVO.Kinds kind)
        {

            var lastNumber = await Session.CreateQuery(@"
			 SELECT MAX  (Number) FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
			")
            .SetParameter("kind", kind)
            .UniqueResultAsync<int>();

            if (lastNumber == 0)
                return 1;

            return (lastNumber + 1);
        }

        /// <summary>
        /// Lowest Number of the kind; 0 is reported as 1.
        /// </summary>
        public async Task<int> GetFirsNumber(CustomerSupplierVO.Kinds kind)
        {

            var firstNumber = await Session.CreateQuery(@"
			 SELECT MIN  (Number) FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
			")
            .SetParameter("kind", kind)
            .UniqueResultAsync<int>();

            if (firstNumber == 0)
                return 1;

            return (firstNumber);
        }
        /// <summary>
        /// True when a different record (another Id) of the same kind already uses this Code.
        /// Excluding the record's own Id lets an edited record keep its code. At most one row is
        /// fetched because only presence matters.
        /// </summary>
        public async Task<bool> IsCodeExist(CustomerSupplierVO custSupp, CustomerSupplierVO.Kinds kind)
        {


            if (
            (await Session
            .CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
			AND customerSupplier.Code =:code
			AND customerSupplier.Id <> :id
			Order BY customerSupplier.Code ASC
			")
        .SetParameter("kind", kind)
        .SetParameter("code", custSupp.Code)
        .SetParameter("id", custSupp.Id)
        .SetMaxResults(1)
        .ListAsync<CustomerSupplierVO>())
        .Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Loads one record by Id together with its item-price collection and the LeftJoinFetch
        /// associations. It uses the session from GetSessionForAsyncOperation instead of Session.
        /// </summary>
        public async Task<CustomerSupplierVO> GetCustomerSupplierBy(Guid id)
        {

            return await (await GetSessionForAsyncOperation())
            .CreateQuery(
            $@"
			FROM CustomerSupplierVO as customerSupplier
			LEFT JOIN FETCH customerSupplier.CustomerSupplierItemPrices as itemPrice

            {LeftJoinFetch()}
			WHERE customerSupplier.Id = :id
			")
            .SetParameter("id", id)
            .UniqueResultAsync<CustomerSupplierVO>();
        }

        /// <summary>
        /// Record of one kind and node type with this exact Code; UniqueResultAsync expects at most
        /// one match.
        /// </summary>
        public async Task<CustomerSupplierVO> GetBy(CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType, string code)
        {
            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
			AND customerSupplier.NodeType =:nodeType
            AND customerSupplier.Code = :code
			")
            .SetParameter("kind", kind)
            .SetParameter("nodeType", nodeType)
            .SetParameter("code", code)
            .SetCacheable(true)
            .UniqueResultAsync<CustomerSupplierVO>();
        }
        /// <summary>
        /// Search that excludes one record by Id, for example the one being edited. Results are
        /// capped at 1000 and are read-only.
        /// </summary>
        /// <summary>
        /// Sub customers and suppliers whose code, name or phone contains the text, and the one of
        /// the id, that meet the condition; by code, at most 1000.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetBy(string text, Guid id, System.Linq.Expressions.Expression<Func<CustomerSupplierVO, bool>> condition = null)
        {
            // A null text becomes empty, and Contains with empty text matches any non-null value,
            // so an empty search lists Sub records generally. The record with the given id matches
            // whatever its node type or text.
            text ??= string.Empty;
            var query = Session.Query<CustomerSupplierVO>().Where(c => c.Id == id || (c.NodeType == CustomerSupplierVO.NodeTypes.Sub
                && (c.Code.Contains(text) || c.LocalName.Contains(text) || c.EnglishName.Contains(text) || c.CellPhone.Contains(text))));
            // The extra condition is ANDed onto the whole filter, so it can remove the id record
            // as well.
            if (condition != null)
                query = query.Where(condition);
            // Ordered by Code and capped at 1000 before execution.
            return await query.OrderBy(c => c.Code).Take(1000).ToListAsync();
        }

        /// <summary>
        /// Search by code, names, Number or phones within one kind and node type, excluding one
        /// record by Id, for example the one being edited. Results are capped at 1000 and are
        /// read-only.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(string code, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType, Guid customerSupplierId)
        {

            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			LEFT JOIN Fetch customerSupplier.Parent as parent
            LEFT JOIN Fetch customerSupplier.Account as account
			WHERE customerSupplier.Kind =:kind
			AND ( customerSupplier.Id <> :customerSupplierId)
			AND customerSupplier.NodeType =:nodeType
			AND
			(
			customerSupplier.Code LIKE :code
			OR customerSupplier.LocalName LIKE :code
			OR customerSupplier.EnglishName LIKE :code
			OR customerSupplier.Number LIKE :code
			OR customerSupplier.LandPhone LIKE :code
			OR customerSupplier.CellPhone LIKE :code
			)
			Order BY customerSupplier.Code ASC
			")
            .SetParameter("kind", kind)
            .SetParameter("nodeType", nodeType)
            .SetParameter("code", "%" + code + "%")
            .SetParameter("customerSupplierId", customerSupplierId)
            .SetCacheable(true)
            .SetMaxResults(1000)
            .SetReadOnly(true)
            .ListAsync<CustomerSupplierVO>();
        }
        /// <summary>
        /// Search within one kind and node type. When parentAccount is null, AllParentAccount is 1
        /// and Guid.Empty is bound only as a placeholder. Otherwise only records whose parent's
        /// Account is that account match, so records without a parent drop out. Results are capped
        /// at 500.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetAll(string code, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType, AccountVO parentAccount)
        {

            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			LEFT JOIN Fetch customerSupplier.Parent as parent
            LEFT JOIN Fetch customerSupplier.ContactList as contactList
			WHERE customerSupplier.Kind =:kind
			AND ( parent.Account.Id =:parentAccountId OR 1=:AllParentAccount)
			AND customerSupplier.NodeType =:nodeType
			AND
			(
			customerSupplier.Code LIKE :code
			OR customerSupplier.LocalName LIKE :code
			OR customerSupplier.EnglishName LIKE :code
			OR customerSupplier.LandPhone LIKE :code
			OR customerSupplier.CellPhone LIKE :code
			)
			Order BY customerSupplier.Code ASC
			")
            .SetParameter("kind", kind)
            .SetParameter("nodeType", nodeType)
            .SetParameter("code", "%" + code + "%")
			.SetParameter("parentAccountId", parentAccount != null ? parentAccount.Id : Guid.Empty)
            .SetParameter("AllParentAccount", parentAccount == null ? 1 : 0)
            .SetMaxResults(500)
            .SetCacheMode(NHibernate.CacheMode.Refresh)
            .SetCacheable(true)
            .ListAsync<CustomerSupplierVO>();
        }

        /// <summary>
        /// First record with this exact cell phone, loaded with item prices and the LeftJoinFetch
        /// associations.
        /// </summary>
        public async Task<CustomerSupplierVO> GetCustomerSupplierByPhone(string cellPhone)
        {
            return await Session.CreateQuery(
            $@"
			FROM CustomerSupplierVO as customerSupplier
			LEFT JOIN FETCH customerSupplier.CustomerSupplierItemPrices as itemPrice

            {LeftJoinFetch()}
			WHERE customerSupplier.CellPhone = :cellPhone
			")
            .SetParameter("cellPhone", cellPhone)
            .SetMaxResults(1)
            .UniqueResultAsync<CustomerSupplierVO>();
        }

        /// <summary>
        /// Counts matches across all kinds and node types, so a supplier's phone also counts as
        /// existing.
        /// </summary>
        public async Task<bool> isClientPhoneExist(string cellPhone)
        {
            if (await Session.CreateQuery(
            @"
            SELECT COUNT(*)
			FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.CellPhone = :cellPhone
			")
            .SetParameter("cellPhone", cellPhone)
            .UniqueResultAsync<long>() == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Only the argument's Id is used; the returned instance is whatever Session.LoadAsync
        /// gives for that Id in the current session.
        /// </summary>
        public async Task<CustomerSupplierVO> UnProxy(CustomerSupplierVO parent)
        {

            parent = await Session.LoadAsync<CustomerSupplierVO>(parent.Id);
            return parent;
        }

        /// <summary>
        /// Same shape as IsCodeExist but compares Number: true when another record of the kind
        /// already uses this number.
        /// </summary>
        public async Task<bool> IsNumberExist(CustomerSupplierVO custSupp, CustomerSupplierVO.Kinds kind)
        {


            if (
            (await Session
            .CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind
			AND customerSupplier.Number =:number
			AND customerSupplier.Id <> :id
			Order BY customerSupplier.Code ASC
			")
        .SetParameter("kind", kind)
        .SetParameter("number", custSupp.Number)
        .SetParameter("id", custSupp.Id)
        .SetMaxResults(1)
        .SetCacheable(true)
        .ListAsync<CustomerSupplierVO>())
        .Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Next code as text, taken from the record with the highest Number plus one, not from
        /// existing codes. Example: highest Number 41 gives "42"; no records gives "1".
        /// </summary>
        public async Task<string> GetLastCode(CustomerSupplierVO.Kinds kind)
        {

            var customerSuppliers = await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as customerSupplier
			WHERE customerSupplier.Kind =:kind

			Order BY customerSupplier.Number Desc
			")
            .SetParameter("kind", kind)
            .SetMaxResults(1)
            .ListAsync<CustomerSupplierVO>();

            if (customerSuppliers.Count == 0)
            {
                return "1";
            }
            else
            {
                return (customerSuppliers[0].Number + 1).ToString();
            }
        }

        /// <summary>
        /// Counts Sub records whose parent's Account is accountId. The long count is cast to int,
        /// and any exception yields 0.
        /// </summary>
        public async Task<int> GetNumberofAccounts(Guid accountId)
        {
            try
            {
                return (int)await Session.CreateQuery(
                @"
			 SELECT COUNT (customerSupplier.Number) FROM CustomerSupplierVO as customerSupplier
			LEFT JOIN customerSupplier.Parent as parent
			LEFT JOIN customerSupplier.Account as account
			WHERE
			parent.Account.Id =:accountId
			AND customerSupplier.NodeType =:nodeType
			")
                .SetParameter("accountId", accountId)
                .SetParameter("nodeType", CustomerSupplierVO.NodeTypes.Sub)
                .UniqueResultAsync<long>();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns an empty list without querying when no codes are given.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetBy(CustomerSupplierVO.NodeTypes nodeType, List<string> customerSupplierCodes, CustomerSupplierVO.Kinds kind)
        {
            if (customerSupplierCodes is null || customerSupplierCodes.Count == 0) return new List<CustomerSupplierVO>();

            return await Session.CreateQuery(
            @"
			FROM CustomerSupplierVO as co

			WHERE co.NodeType =:nodeType
            AND co.Kind =:kind
			AND co.Code IN (:code)

			")
            .SetParameter("nodeType", nodeType)
            .SetParameter("kind", kind)
            .SetParameterList("code", customerSupplierCodes)
            .SetCacheable(true)
            .ListAsync<CustomerSupplierVO>();
        }

        /// <summary>
        /// Untyped 10-column rows: Id, Code and the two names, then the account's Code and names,
        /// then the parent account's Code and names.
        /// </summary>
        public async Task<IList> GetBy(IList<Guid> ids)
        {

            return await Session.CreateQuery(
            @"
            SELECT customerSupplier.Id,customerSupplier.Code,customerSupplier.LocalName,customerSupplier.EnglishName
            ,account.Code,account.LocalName,account.EnglishName
            ,accountParent.Code,accountParent.LocalName,accountParent.EnglishName

			FROM CustomerSupplierVO as customerSupplier
            LEFT OUTER JOIN customerSupplier.Account as account
            LEFT OUTER JOIN customerSupplier.Parent as parent
            LEFT OUTER JOIN parent.Account as accountParent
			WHERE
			customerSupplier.Id IN (:ids)
			")
            .SetParameterList("ids", ids)
            .ListAsync();
        }

        /// <summary>
        /// Direct Sub children of a parent, loaded read-only.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(Guid parentId)
        {
            return await Session.CreateQuery(
            @"

            FROM CustomerSupplierVO as customerSupplier

            WHERE
			customerSupplier.Parent.Id =:parentId
            AND customerSupplier.NodeType =:nodeType
            ")
            .SetParameter("nodeType", CustomerSupplierVO.NodeTypes.Sub)
            .SetParameter("parentId", parentId)

            .SetReadOnly(true)
            .ListAsync<CustomerSupplierVO>();
        }

        /// <summary>
        /// QueryOver load by Id with Parent and Parent.Account fetched eagerly. FutureValue defers
        /// the query until GetValueAsync runs it.
        /// </summary>
        public async Task<CustomerSupplierVO> GetCustomerSupplierBy_Lite(Guid customerSupplierId)
        {
            return await Session.QueryOver<CustomerSupplierVO>()
                    .Where(x => x.Id == customerSupplierId)
                         .Fetch(x => x.Parent).Eager
                         .Fetch(x => x.Parent.Account).Eager
                         .FutureValue<CustomerSupplierVO>().GetValueAsync();
        }

        /// <summary>
        /// Contacts of one customer or supplier, with the owner fetched in the same query.
        /// </summary>
        public async Task<IList<ContactVO>> GetContactListByCustomerSupplierId(Guid id)
        {

            var q = Session.CreateQuery(
                @"
            FROM ContactVO as contact
            LEFT JOIN FETCH contact.CustomerSupplier as customerSupplier
            WHERE
            customerSupplier.Id =:id
            ")
             .SetParameter("id", id)
             .SetCacheable(true);
            // On the web platform caching is turned off again; this has to happen before ListAsync
            // executes the query.
            if (UserSessionManager.RuntimePlatform == RuntimePlatforms.Web)
            {
                q.SetCacheable(false);
            }
            return await q.ListAsync<ContactVO>();
        }

        /// <summary>
        /// Returns the Parent association of the record with this Id as an entity, limited to one
        /// result.
        /// </summary>
        public async Task<CustomerSupplierVO> getCustomerSupplierParent(Guid clientId)
        {
            return (await Session.CreateQuery(
            @"
            Select customerSupplier.Parent
			FROM CustomerSupplierVO as customerSupplier

			WHERE customerSupplier.Id = :clientId
			")
            .SetParameter("clientId", clientId)
            .SetMaxResults(1)
            .UniqueResultAsync<CustomerSupplierVO>());
        }

        /// <summary>
        /// One six-column row per representative link: customer Id and names, then representative
        /// Id and names. A customer with several representatives appears once per link.
        /// </summary>
        public async Task<IList> GetCustomerSupplierRepresentativeListBy(IList<Guid> customerIdList)
        {
            return (await Session.CreateQuery(
                @"
                    SELECT customerSupplier.Id , customerSupplier.LocalName , customerSupplier.EnglishName
                        , rep.Id , rep.LocalName , rep.EnglishName
                    FROM CustomerSupplierRepresentativeVO as customerSupplierRep
                        LEFT JOIN customerSupplierRep.CustomerSupplier as customerSupplier
                        LEFT JOIN customerSupplierRep.Representative as rep
                    WHERE
                        customerSupplier.Id IN (:customerIdList)
                ")
                .SetParameterList("customerIdList", customerIdList)
                .SetCacheable(true)
                .ListAsync());
        }

        /// <summary>
        /// Twelve-column rows for records of one kind matching the codes: the record's Id, Code and
        /// names, then the same four for its account and for its parent's account.
        /// </summary>
        public async Task<IList> GetCustomerSupplierAccountListBy(IList<string> customerCodeList, CustomerSupplierVO.Kinds customerSupplierKind)
        {
            return (await Session.CreateQuery(
                @"
                    SELECT customerSupplier.Id , customerSupplier.Code , customerSupplier.LocalName , customerSupplier.EnglishName
                        , account.Id , account.Code , account.LocalName , account.EnglishName
                        , ParentAccount.Id , ParentAccount.Code , ParentAccount.LocalName , ParentAccount.EnglishName
                    FROM CustomerSupplierVO as customerSupplier
                        LEFT OUTER JOIN customerSupplier.Parent as parent
                        LEFT OUTER JOIN customerSupplier.Account as account
                        LEFT OUTER JOIN parent.Account as ParentAccount
                    WHERE
                        customerSupplier.Code IN (:customerCodeList)
                        And
                        customerSupplier.Kind = :Kind

                ")
                .SetParameter("Kind", customerSupplierKind)
                .SetParameterList("customerCodeList", customerCodeList)
                .SetCacheable(true)
                .ListAsync());
        }

        /// <summary>
        /// Card-log projection of five columns for one customer or supplier. With SetMaxResults(1)
        /// and no ORDER BY, the list holds at most one row.
        /// </summary>
        public async Task<IList> GetCardLogListBy(CustomerSupplierVO customerSupplier)
        {
            return (await Session.CreateQuery(
            @"
            SELECT CardLog.Id ,CardLog.CardNumber,CardLog.ActionDate,CardLog.Note
                ,customerSupplier.Id
			FROM CardLogVO as CardLog
                LEFT JOIN CardLog.CustomerSupplier as customerSupplier                

			WHERE 
                customerSupplier.Id = :customerSupplierId
			")
             .SetParameter("customerSupplierId", customerSupplier.Id)
             .SetMaxResults(1)
             .ListAsync());
        }

        /// <summary>
        /// Looks up one record by an arbitrary property named at runtime and returns a six-column
        /// row or null.
        /// </summary>
        public async Task<object> getCustomerSupplierBy(string columnName, string text)
        {
            // The column name is concatenated into the HQL, so anything that is not a letter or
            // underscore followed by letters, digits, underscores or dots returns null without
            // querying.
            if (!Regex.IsMatch(columnName, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
            {
                return null;
            }
            string clause = columnName + " = :text";
            // Either name field is matched when the caller asks for LocalName or EnglishName.
            if (columnName.Equals("LocalName") || columnName.Equals("EnglishName"))
            {
                clause = "(LocalName = :text OR EnglishName = :text)";
            }
            // The search value itself is bound as :text rather than written into the query;
            // UniqueResultAsync returns the single object[] row, capped at one.
            return (await Session.CreateQuery(
                        @"
            SELECT customerSupplier.Id , customerSupplier.Code , customerSupplier.LocalName , customerSupplier.EnglishName
                ,customerSupplier.CellPhone, customerSupplier.Email
			FROM CustomerSupplierVO as customerSupplier              

			WHERE 
                " + clause + @"
			")
                        .SetParameter("text", text)
                        .SetMaxResults(1)
                        .UniqueResultAsync());
        }
    }
}
