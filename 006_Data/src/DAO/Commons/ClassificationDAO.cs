/*
 * Reads ClassificationVO rows through the inherited Session with HQL. It can list them by
 * classification type, by node type, or by both, each with an optional search term. It can also
 * look one up by id, check whether a code is already taken, and find the highest code for a type.
 * The methods keep no state of their own: each builds its query, binds its parameters and awaits
 * NHibernate's async list or unique-result call. The list queries and the id lookup are cacheable,
 * while the count and max queries are read-only.
 */
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Data.DAO.Commons
{
    public class ClassificationDAO:RepositoryBase
    {
        /// <summary>
        /// Returns classifications of one type. When code is non-empty, the list is narrowed to
        /// rows whose local name, English name or code contains it.
        /// </summary>
        public async Task<IList<ClassificationVO>> GetAllBy(string code, ClassificationVO.ClassificationTypes classificationType)
        {
            var codeQuery = string.Empty;

            // The :code clause and its parameter are added under the same test, so an empty code
            // never leaves an unbound :code in the query.
            if (!string.IsNullOrEmpty(code))
            {
                codeQuery = @" AND
            (
                classification.LocalName LIKE :code
			    OR classification.EnglishName LIKE :code
			    OR classification.Code LIKE :code
            )";
            }
            var query = Session.CreateQuery(@"
		   FROM ClassificationVO as classification
		   WHERE
           classification.ClassificationType =:classificationType
            " + codeQuery + @"
		   ")
             .SetParameter("classificationType", classificationType)
             .SetCacheable(true);
            // Wraps the term in % so LIKE matches it anywhere; for example, "12" matches a code of
            // "A120".
            if (!string.IsNullOrEmpty(code))
                query.SetParameter("code", $"%{code}%");
            var result = await query.ListAsync<ClassificationVO>();
            return result;
        }

        /// <summary>
        /// Takes no filter and returns every classification whose NodeType is Sub, bound with the
        /// AccountVO.NodeTypes enum.
        /// </summary>
        public async Task<IList<ClassificationVO>> GetAllBy( )
        {
            var result = await Session.CreateQuery(@"
		    FROM ClassificationVO as classification
            WHERE
            classification.NodeType =:nodeType
		   ")
             .SetCacheable(true)
              .SetParameter<AccountVO.NodeTypes>("nodeType",AccountVO.NodeTypes.Sub)

             .ListAsync<ClassificationVO>();
            return result;
        }

        /// <summary>
        /// Runs the same search as GetAllBy(code, type), but also requires NodeType to equal
        /// nodeType.
        /// </summary>
        public async Task<IList<ClassificationVO>> GetClassificationBy(string code,
            ClassificationVO.ClassificationTypes classificationType, AccountVO.NodeTypes nodeType)
        {
            var codeQuery = string.Empty;

            if (!string.IsNullOrEmpty(code))
            {
                codeQuery = @" AND
            (
                classification.LocalName LIKE :code
			    OR classification.EnglishName LIKE :code
			    OR classification.Code LIKE :code
            )";
            }
            var query = Session.CreateQuery(@"
		   FROM ClassificationVO as classification
		   WHERE
           classification.ClassificationType =:classificationType
            AND classification.NodeType =:nodeType
            " + codeQuery + @"
		   ")
             .SetParameter("classificationType", classificationType)
             .SetParameter("nodeType", nodeType)
             .SetCacheable(true);
            if (!string.IsNullOrEmpty(code))
                query.SetParameter("code", $"%{code}%");
            var result = await query.ListAsync<ClassificationVO>();
            return result;
        }

        /// <summary>
        /// Returns the classification with this id, or null when no row has it.
        /// </summary>
        public async Task<ClassificationVO> GetBy(Guid classificationId)
        {
            var result = await Session.CreateQuery(@"
		   FROM ClassificationVO as classification
		   WHERE
           classification.Id =:classificationId
		   ")
            .SetParameter("classificationId", classificationId)
             .SetCacheable(true)
             .UniqueResultAsync<ClassificationVO>();

            return result;
        }
        /// <summary>
        /// Counts other classifications of the same type that already use this code. The Id
        /// &lt;&gt; test leaves out the row itself, so an edited record is not flagged against its
        /// own code.
        /// </summary>
        public async Task<bool> isCodeExist(ClassificationVO classification)
        {
            var count = await Session.CreateQuery(@"
			SELECT COUNT(*) FROM ClassificationVO as classification

            WHERE classification.Code= :code
            AND classification.ClassificationType= :classificationType
            AND classification.Id <> :classificationId
			")
                .SetParameter("code", classification.Code)
                .SetParameter("classificationType", classification.ClassificationType)
                .SetParameter("classificationId", classification.Id)
                .SetReadOnly(true)
                .UniqueResultAsync<long>();
            if (count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the largest Code for the type. The database compares codes as strings, so "9"
        /// ranks above "10". The result is null when no row of that type exists.
        /// </summary>
        public async Task<string> GetLastCode(ClassificationVO.ClassificationTypes classificationType)
        {
            var clsCode = await Session.CreateQuery(@"
			SELECT MAX (classification.Code) FROM ClassificationVO as classification
            WHERE
            classification.ClassificationType= :classificationType
			")
            .SetMaxResults(1)
                .SetParameter("classificationType", classificationType)
                .SetReadOnly(true)
                .UniqueResultAsync<string>();
            return clsCode;
        }
    }
}
