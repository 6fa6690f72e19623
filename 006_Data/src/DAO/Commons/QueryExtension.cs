/*
 * Extension methods that build HQL query strings by splicing an entity type name, optional join
 * text and optional condition fragments into fixed templates. They run the queries and reduce the
 * result to a flag, a count, an id, a next number or a code. Duplicate checks exclude the row with
 * the caller's own id, so an entity being edited never matches itself. Navigation helpers (first,
 * previous, next, last) pick a row through a subquery over the same entity, rewriting the alias
 * "entity" to "entity2" in caller fragments so they fit that subquery. Mapping helpers read
 * NHibernate class metadata to build a flat projection over scalar properties and left-joined
 * associations, returning the query plus a map from property key to column position in each result
 * row.
 */
using Microsoft.Extensions.Logging;
using NHibernate;
using NHibernate.Exceptions;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using System.Collections;
using static NHibernate.Engine.Query.CallableParser;

namespace Data.DAO.Commons
{
    /// <summary>
    /// Most methods ignore the RepositoryBase instance they extend and query the static
    /// RepositoryBase.Session; only IsNameExist (ExecuteWithSessionAsync) and IsNumberExist
    /// (GetSessionForAsyncOperation) obtain their session differently.
    /// </summary>
    public static class QueryExtension
    {
        /// <summary>
        /// The conditions of the filters that are given (a value other than null), each value added
        /// to the parameters under its name; a list query appends them to its WHERE clause.
        /// </summary>
        public static string Given(this List<(string Name, object Value)> parameters, params (object Value, string Condition, string Name)[] filters)
        {
            var where = "";
            // Filters with a null Value are skipped, and conditions are concatenated in order with
            // no separator, so each condition must carry its own leading keyword and reference its
            // parameter by Name; e.g. (5, " AND a.X = :x", "x") and (null, " AND a.Y = :y", "y")
            // return " AND a.X = :x" and add ("x", 5); no filters returns "".
            foreach (var (value, condition, name) in filters.Where(filter => filter.Value != null))
            {
                where += condition;
                parameters.Add((name, value));
            }
            return where;
        }

        /// <summary>
        /// Queries by the declared type name T as written, without removing "Proxy", and limits the
        /// result to one row before reading it.
        /// </summary>
        public static async Task<T> GetEntityById<T>(this RepositoryBase repositoryBase, Guid id) where T : EntityBase
        {

            var item = await RepositoryBase.Session.CreateQuery(@"
			FROM " + typeof(T).Name + $@" as entity
			WHERE entity.Id = :id
			")
			.SetParameter("id", id)
			.SetMaxResults(1)
			.UniqueResultAsync<T>();
            return item;
        }

        /// <summary>
        /// Only the runtime type of the instance is used, with "Proxy" removed from its name, so
        /// any instance of an entity type can look up the Id of the first row whose Code equals the
        /// given code.
        /// </summary>
        public static async Task<Guid> GetEntityIdByCode(this EntityBase entityBase, string code)
        {
            var entity = entityBase.GetType().Name.Replace("Proxy", "");
            var item = await RepositoryBase.Session.CreateQuery($@"
            SELECT entity.Id
			FROM " + entity + $@" as entity
			WHERE entity.Code = :code
			")
			.SetParameter("code", code)
			.SetMaxResults(1)
			.UniqueResultAsync<Guid>();
            return item;
        }

        /// <summary>
        /// A null entity throws; an empty LocalName returns true without querying. Otherwise it
        /// looks for another row (Id differs) whose LocalName or EnglishName equals the entity's,
        /// and records the colliding name in NameDisplay. The optional leftjoin goes after the FROM
        /// alias and whereCondition after the Id test, so whereCondition must start with AND.
        /// </summary>
        public static async Task<bool> IsNameExist<T>(this RepositoryBase repositoryBase, T appBaseEntity, string whereCondition = "", string leftjoin = "") where T : AppBaseEntity
        {
            if (appBaseEntity is null)
            {
                throw new ArgumentNullException(nameof(appBaseEntity));
            }

            if (string.IsNullOrEmpty(appBaseEntity.LocalName))
            {
                return true;
            }

            var entityName = typeof(T).Name.Replace("Proxy", "");

            // Runs through ExecuteWithSessionAsync with the session it supplies, rather than the
            // static session most other methods use.
            var result = await repositoryBase.ExecuteWithSessionAsync(async session =>
            {
                return await session.CreateQuery($@"
                    SELECT entity.LocalName, entity.EnglishName
                    FROM {entityName} as entity
                        {leftjoin}
                    WHERE
                        (entity.LocalName = :localName OR entity.EnglishName = :englishName)
                        AND entity.Id <> :id
                        {whereCondition}
                ")
                .SetParameter("localName", appBaseEntity.LocalName)
                .SetParameter("englishName", appBaseEntity.EnglishName)
                .SetParameter("id", appBaseEntity.Id)
                .SetMaxResults(1)
                .UniqueResultAsync<object[]>();
            });

            // The projection selects exactly two columns, so a matching row arrives as a
            // two-element array; no match gives null and falls through to clearing NameDisplay.
            if (result != null && result.Length == 2)
            {
                var localName = Convert.ToString(result[0]);
                var englishName = Convert.ToString(result[1]);
                // LocalName wins over EnglishName: for an entity ("A", "B") and a found row ("X",
                // "B"), the local test fails and NameDisplay becomes "B"; the method still returns
                // true when neither name compares equal.
                if (!string.IsNullOrEmpty(localName) && localName.Equals(appBaseEntity.LocalName))
                {
                    appBaseEntity.NameDisplay = localName;
                }
                else if (!string.IsNullOrEmpty(englishName) && englishName.Equals(appBaseEntity.EnglishName))
                {
                    appBaseEntity.NameDisplay = englishName;
                }
                else
                {
                    appBaseEntity.NameDisplay = null;
                }
                return true;
            }

            appBaseEntity.NameDisplay = null;
            return false;
        }

        /// <summary>
        /// Scopes the LocalName check to one parent: parentName is spliced in as a property path,
        /// so "Category" yields entity.Category.Id = :parentId, and rows under other parents never
        /// count.
        /// </summary>
        public static async Task<bool> IsPropertyNameExist(this RepositoryBase repositoryBase, Type entity, Guid id, string parentName, Guid parentId, string localName)
        {
            var entityName = entity.Name.Replace("Proxy", "");
            var count = await RepositoryBase.Session.CreateQuery($@"
            SELECT COUNT (*)
			FROM {entityName} as entity
			WHERE
			entity.LocalName =:localName
			AND entity.Id <> :id
            AND entity.{parentName}.Id = :parentId
			")
		    .SetParameter("localName", localName)
            .SetParameter("id", id)
            .SetParameter("parentId", parentId)
			.UniqueResultAsync<long>();

            return count != 0;
        }

        /// <summary>
        /// columnName picks which property holds the code (default Code), and andCondition is
        /// appended raw after the Id test, so it must start with AND; the query runs read-only and
        /// any count above zero means the code is taken.
        /// </summary>
        public static async Task<bool> IsCodeExist(this RepositoryBase repositoryBase, Type entity, Guid id, string code, string columnName = "Code", string andCondition = "")
        {
            var entityName = entity.Name.Replace("Proxy", "");
            var count = await RepositoryBase.Session.CreateQuery($@"
            SELECT COUNT (*)
			FROM {entityName} as entity
			WHERE
			entity.{columnName} =:code
			AND entity.Id <> :id
            {andCondition}
			")
            .SetParameter("code", code)
            .SetParameter("id", id).
            SetReadOnly(true).UniqueResultAsync<long>();

            return count != 0;
        }

        /// <summary>
        /// Same check keyed by the generic type, using the declared name of T without removing
        /// "Proxy", and allowing a leftjoin fragment between FROM and WHERE.
        /// </summary>
        public static async Task<bool> IsCodeExist<T>(this RepositoryBase repositoryBase, Guid id, string code, string whereCondition = "",
            string leftjoin = "", string columnName = "Code") where T : AppBaseEntity
        {
            var entity = typeof(T).Name;
            var count = await RepositoryBase.Session.CreateQuery($@"
            SELECT COUNT (*)
			FROM {entity} as entity
                {leftjoin}
			WHERE
			entity.{columnName} =:code
			AND entity.Id <> :id
            {whereCondition}
			")
            .SetParameter("code", code)
            .SetParameter("id", id).
            SetReadOnly(true).UniqueResultAsync<long>();

            return count != 0;
        }

        /// <summary>
        /// Returns COUNT(columnName) over every row of the entity; the query has no WHERE clause,
        /// so no filter narrows the count.
        /// </summary>
        public static async Task<long> CountFor(this RepositoryBase repositoryBase, Type entity, Guid id,
            string columnName = "Id")
        {
            var entityName = entity.Name.Replace("Proxy", "");
            var count = await RepositoryBase.Session.CreateQuery($@"
            SELECT COUNT ({columnName})
			FROM {entityName} as entity
			")
            .UniqueResultAsync<long>();

            return count;
        }

        /// <summary>
        /// The template has no WHERE keyword, so whereCondition must supply its own; the
        /// synchronous UniqueResult runs on a thread-pool thread through Task.Run.
        /// </summary>
        [Obsolete("This method is deprecated. Use GetLastNumber<T>() with generic type parameter instead for better type safety and performance. The generic version provides compile-time type checking and eliminates the need to pass Type parameters at runtime.")]
        public static async Task<int> GetLastNumber(this RepositoryBase repositoryBase, Type entity, string whereCondition = "", string leftjoin = "")
        {
            var entity2 = entity.Name.Replace("Proxy", "");
            var query = RepositoryBase.Session.CreateQuery($@"
            SELECT MAX(entity.Number)
			FROM {entity2} as entity
                {leftjoin}
                {whereCondition}
			").SetReadOnly(true);
            var maxNumber = (await Task.Run(() => query.UniqueResult<int?>())) ?? 0;
            // A null maximum (no rows) becomes 0, and 0 maps to 1; otherwise the maximum plus one
            // is returned, e.g. max 7 gives 8.
            return maxNumber == 0 ? 1 : maxNumber += 1;
        }


        /// <summary>
        /// Next free Number for T: no rows gives a null maximum and returns 1, max 7 returns 8; as
        /// in the Type overload, whereCondition must start with its own WHERE.
        /// </summary>
        public static async Task<int> GetLastNumber<T>(this RepositoryBase repositoryBase, string whereCondition = "", string leftjoin = "") where T : class
        {
            var entity2 = typeof(T).Name.Replace("Proxy", "");
            var maxNumber = await RepositoryBase.Session.CreateQuery($@"
            SELECT MAX(entity.Number)
			FROM {entity2} as entity
                {leftjoin}
                {whereCondition}
			").SetReadOnly(true).UniqueResultAsync<int?>();
            return !maxNumber.HasValue ? 1 : maxNumber.Value + 1;
        }

        /// <summary>
        /// Gets its session from GetSessionForAsyncOperation and resumes without the captured
        /// context (ConfigureAwait(false)); a nonzero count of other rows with the same Number
        /// means the number is in use.
        /// </summary>
        public static async Task<bool> IsNumberExist<T>(this RepositoryBase repositoryBase, Guid id, int number, string whereCondition = "",
            string leftjoin = "") where T : AppBaseEntity
        {
            var entity = typeof(T).Name;
            var session = await RepositoryBase.GetSessionForAsyncOperation();
            var count = await session.CreateQuery($@"
            SELECT COUNT (*)
			FROM {entity} as entity
                {leftjoin}
			WHERE
			entity.Number =:number
			AND entity.Id <> :id
            {whereCondition}
			")
            .SetParameter("number", number)
            .SetParameter("id", id)
            .SetReadOnly(true).UniqueResultAsync<long>().ConfigureAwait(false);
            return count != 0;
        }

        /// <summary>
        /// Returns the largest columnName value among rows whose Number equals the highest Number.
        /// internalWhereCondition filters only the subquery and must bring its own WHERE;
        /// whereCondition follows the outer WHERE and must start with AND. With no matching row the
        /// result is "0".
        /// </summary>
        [Obsolete("This method is deprecated. Use GetLastCode<T>() with generic type parameter instead for better type safety and performance. The generic version provides compile-time type checking and eliminates the need to pass Type parameters at runtime.")]
        public static async Task<string> GetLastCode(this RepositoryBase repositoryBase, Type entity, string whereCondition = "", string internalWhereCondition = "", string leftjoin = "", string columnName = "Code")
        {
            // The subquery aliases the entity as entity2, so every "entity" in the join text is
            // rewritten to match it.
            var leftjoin2 = leftjoin.Replace("entity", "entity2");
            var entity2 = entity.Name.Replace("Proxy", "");
            var query = $@"
            SELECT MAX(entity.{columnName})
			FROM {entity2} as entity
                {leftjoin}
            WHERE entity.Number = (SELECT MAX ( entity2.Number ) FROM {entity2} as entity2 {leftjoin2} {internalWhereCondition})
                {whereCondition}
			";
            var maxCode = await RepositoryBase.Session.CreateQuery(query).SetReadOnly(true)
                .SetMaxResults(1)
                .UniqueResultAsync<string>();
            return maxCode ?? "0";
        }

        /// <summary>
        /// Generic counterpart of the code lookup above: same subquery on the highest Number, same
        /// rules for the two condition fragments, and "0" when nothing matches.
        /// </summary>
        public static async Task<string> GetLastCode<T>(this RepositoryBase repositoryBase, string whereCondition = "", 
            string internalWhereCondition = "", string leftjoin = "", string columnName = "Code") where T : AppBaseEntity
        {
            var leftjoin2 = leftjoin.Replace("entity", "entity2");
            var entity2 = typeof(T).Name.Replace("Proxy", "");
            var query = $@"
            SELECT MAX(entity.{columnName})
			FROM {entity2} as entity
                {leftjoin}
            WHERE entity.Number = (SELECT MAX ( entity2.Number ) FROM {entity2} as entity2 {leftjoin2} {internalWhereCondition})
                {whereCondition}
			";
            var maxCode = await RepositoryBase.Session.CreateQuery(query).SetReadOnly(true)
                .SetMaxResults(1)
                .UniqueResultAsync<string>();
            return maxCode ?? "0";
        }

        /// <summary>
        /// Returns the Id of the row whose Number equals the minimum of columnName. whereCondition
        /// is passed bare, without a keyword; it becomes "Where ..." (aliased entity2) inside the
        /// subquery and "AND ..." in the outer query, so one filter narrows both.
        /// </summary>
        public static async Task<Guid> GetFirst<T>(this RepositoryBase repositoryBase, string whereCondition = "", string leftjoin = "", string columnName = "Number") where T : AppBaseEntity
        {
            var entity = typeof(T).Name.Replace("Proxy", "");
            var whereCondition2 = string.Empty;

            if (!string.IsNullOrEmpty(whereCondition))
            {
                whereCondition2 = "Where " + whereCondition.Replace("entity", "entity2");
                whereCondition = "AND " + whereCondition;
            }
            var leftjoin2 = leftjoin.Replace("entity", "entity2");
            var itemId = await RepositoryBase.Session.CreateQuery($@"
                    SELECT entity.Id
                    FROM {entity} as entity
                        {leftjoin}
                    WHERE 
                        entity.Number = (SELECT MIN(entity2.{columnName}) FROM {entity} as entity2 {leftjoin2} {whereCondition2})
                        {whereCondition}
                ")
            .SetMaxResults(1)
            .UniqueResultAsync<Guid>();
            return itemId;
        }

        /// <summary>
        /// Finds the Id of the row whose Number equals the largest columnName below number:
        /// existing numbers 3, 7 and 12 with number 10 give the row numbered 7. The subquery
        /// already has a WHERE, so the bare whereCondition gets an AND prefix for both levels.
        /// </summary>
        public static async Task<Guid> GetPrevious<T>(this RepositoryBase repositoryBase, int number, string whereCondition = "", string leftjoin = "", string columnName = "Number") where T : AppBaseEntity
        {
            var entity = typeof(T).Name.Replace("Proxy", "");
            var whereConditionPrevious = string.Empty;
            if (!string.IsNullOrEmpty(whereCondition))
            {
                whereCondition = "AND " + whereCondition;
                whereConditionPrevious = whereCondition.Replace("entity", "entity2");
            }
            var leftjoin2 = leftjoin.Replace("entity", "entity2");
            var itemId = await RepositoryBase.Session.CreateQuery($@"
                    SELECT entity.Id
                    FROM {entity} as entity
                        {leftjoin}
                    WHERE 
                        entity.Number = (SELECT MAX(entity2.{columnName}) FROM {entity} as entity2 {leftjoin2}
                                            WHERE entity2.{columnName} < {number} {whereConditionPrevious})
                        {whereCondition}
                ")
            .SetMaxResults(1)
            .UniqueResultAsync<Guid>();
            return itemId;
        }

        /// <summary>
        /// Mirror of GetPrevious using the smallest columnName above number: numbers 3, 7 and 12
        /// with number 10 give the row numbered 12.
        /// </summary>
        public static async Task<Guid> GetNext<T>(this RepositoryBase repositoryBase, int number, string whereCondition = "", string leftjoin = "", string columnName = "Number") where T : AppBaseEntity
        {
            var entity = typeof(T).Name.Replace("Proxy", "");
            var whereConditionNext = string.Empty;
            if (!string.IsNullOrEmpty(whereCondition))
            {
                whereCondition = "AND " + whereCondition;
                whereConditionNext = whereCondition.Replace("entity", "entity2");
            }
            var leftjoin2 = leftjoin.Replace("entity", "entity2");
            var itemId = await RepositoryBase.Session.CreateQuery($@"
                    SELECT entity.Id
                    FROM {entity} as entity
                        {leftjoin}
                    WHERE 
                        entity.Number = (SELECT MIN(entity2.{columnName}) FROM {entity} as entity2 {leftjoin2}
                                            WHERE entity2.{columnName} > {number} {whereConditionNext})
                        {whereCondition}
                ")
            .SetMaxResults(1)
            .UniqueResultAsync<Guid>();
            return itemId;
        }

        /// <summary>
        /// Like GetFirst, but the subquery takes the maximum of columnName, giving the Id of the
        /// highest-numbered row that passes the filter.
        /// </summary>
        public static async Task<Guid> GetLast<T>(this RepositoryBase repositoryBase, string whereCondition = "", string leftjoin = "", string columnName = "Number") where T : AppBaseEntity
        {
            var entity = typeof(T).Name.Replace("Proxy", "");
            var whereCondition2 = string.Empty;

            if (!string.IsNullOrEmpty(whereCondition))
            {
                whereCondition2 = "Where " + whereCondition.Replace("entity", "entity2");
                whereCondition = "AND " + whereCondition;
            }
            var leftjoin2 = leftjoin.Replace("entity", "entity2");
            var itemId = await RepositoryBase.Session.CreateQuery($@"
                    SELECT entity.Id
                    FROM {entity} as entity
                        {leftjoin}
                    WHERE 
                        entity.Number = (SELECT MAX(entity2.{columnName}) FROM {entity} as entity2 {leftjoin2} {whereCondition2})
                        {whereCondition}
                ")
            .SetMaxResults(1)
            .UniqueResultAsync<Guid>();
            return itemId;
        }

        /// <summary>
        /// Builds a flat HQL projection for T: the identifier, every scalar property, and for each
        /// many-to-one property the joined row's Id, LocalName and EnglishName. Components and
        /// collections are skipped. The returned map gives each key's index in a result row, e.g.
        /// property Customer adds keys CustomerId, CustomerLocalName and CustomerEnglishName.
        /// </summary>
        public static (string query, Dictionary<string, int> entityMapping) GetEntityMapping<T>(this RepositoryBase repositoryBase, string whereCondition = null) where T : AppBaseEntity
        {
            var metadata = SessionFactoryGenerator.SessionFactory.GetClassMetadata(typeof(T))
                as NHibernate.Persister.Entity.AbstractEntityPersister;
            var entityName = typeof(T).Name;

            // The root alias is the type name without "VO", lowercased, e.g. "ProductVO" gives
            // "product"; whereCondition must refer to the entity through this alias.
            var alias = entityName.Replace("VO", "").ToLower().ToString();
            var selectedProperties = new List<string>();
            var joinClauses = new List<string>();
            var propertyMap = new Dictionary<string, int>();

            int colIndex = 0;

            // partie ID
            var idProperty = metadata.IdentifierPropertyName;
            selectedProperties.Add($"{alias}.{idProperty}");
            // The identifier always takes column 0; colIndex then advances once per selected
            // column, so map values follow the SELECT order exactly.
            propertyMap[idProperty] = colIndex++;

            foreach (var prop in metadata.PropertyNames)
            {
                var type = metadata.GetPropertyType(prop);

                if (!type.IsCollectionType && !type.IsComponentType && !type.IsEntityType)
                {
                    selectedProperties.Add($"{alias}.{prop}");
                    propertyMap[prop] = colIndex++;
                }
                else if (type.IsEntityType)
                {
                    // eviter les conflites des noms
                    var joinAlias = prop.Replace("VO", "").ToLower().ToString();

                    // A left outer join keeps rows whose association is null; the three joined
                    // columns then come back null instead of dropping the row.
                    joinClauses.Add($"left outer join {alias}.{prop} {joinAlias}");
                    selectedProperties.Add($"{joinAlias}.Id");
                    propertyMap[prop + "Id"] = colIndex++;

                    selectedProperties.Add($"{joinAlias}.LocalName");
                    propertyMap[prop + "LocalName"] = colIndex++;

                    selectedProperties.Add($"{joinAlias}.EnglishName");
                    propertyMap[prop + "EnglishName"] = colIndex++;
                }
            }

            var query = $"SELECT {string.Join(", ", selectedProperties)} FROM {entityName} {alias}";
            if (joinClauses.Count > 0)
                query += " " + string.Join(" ", joinClauses);
            if (!string.IsNullOrEmpty(whereCondition))
                query += $" WHERE {whereCondition}";

            return (query, propertyMap);
        }

        /// <summary>
        /// Runs the generated query on the static session and returns the raw rows together with
        /// the key-to-index map used to read them.
        /// </summary>
        public static async Task<(IList results, Dictionary<string, int> entityMapping)> ExecuteAndBindEntityMappingAsync<T>(this RepositoryBase repositoryBase, string whereCondition = null) where T : AppBaseEntity, new()
        {
            var (sqlQuery, entityMapping) = GetEntityMapping<T>(repositoryBase, whereCondition);
            var results = await RepositoryBase.Session.CreateQuery(sqlQuery).ListAsync();
            return (results, entityMapping);
        }

        /// <summary>
        /// Depth-limited variant: associations are followed recursively up to maxDepth levels, and
        /// a joined entity's LocalName and EnglishName are selected only if its mapping has them.
        /// </summary>
        public static (string query, Dictionary<string, int> entityMapping) GetEntityMapping<T>(this RepositoryBase repositoryBase, string whereCondition = null, int maxDepth = 2) where T : AppBaseEntity
        {
            var metadata = SessionFactoryGenerator.SessionFactory.GetClassMetadata(typeof(T))
                as NHibernate.Persister.Entity.AbstractEntityPersister;
            var entityName = typeof(T).Name;

            var alias = entityName.Replace("VO", "").ToLower();
            var selectedProperties = new List<string>();
            var joinClauses = new List<string>();
            var propertyMap = new Dictionary<string, int>();

            int colIndex = 0;

            var idProperty = metadata.IdentifierPropertyName;
            selectedProperties.Add($"{alias}.{idProperty}");
            propertyMap[idProperty] = colIndex++;

            // The root entity is level 1; with the default maxDepth of 2, associations of the root
            // are joined and their own scalar properties are selected.
            ProcessEntityProperties(metadata, alias, selectedProperties, joinClauses, propertyMap, ref colIndex, 1, maxDepth);

            var query = $"SELECT {string.Join(", ", selectedProperties)} FROM {entityName} {alias}";
            if (joinClauses.Count > 0)
                query += " " + string.Join(" ", joinClauses);
            if (!string.IsNullOrEmpty(whereCondition))
                query += $" WHERE {whereCondition}";

            return (query, propertyMap);
        }

        /// <summary>
        /// Walks one entity's mapped properties, appending select columns, join clauses and map
        /// entries, with the shared propertyIndex passed by ref so indices stay contiguous across
        /// recursion. Keys and aliases below level 1 are prefixed with the parent alias and an
        /// underscore, so identical property names on different joined entities don't overwrite
        /// each other's map entries.
        /// </summary>
        private static void ProcessEntityProperties(NHibernate.Persister.Entity.AbstractEntityPersister metadata,
            string parentAlias,
            List<string> selectedProperties,
            List<string> joinClauses,
            Dictionary<string, int> propertyMap,
            ref int propertyIndex,
            int currentDepth,
            int maxDepth)
        {
            foreach (var prop in metadata.PropertyNames)
            {
                var type = metadata.GetPropertyType(prop);

                // Propriétés simples
                if (!type.IsCollectionType && !type.IsComponentType && !type.IsEntityType)
                {
                    selectedProperties.Add($"{parentAlias}.{prop}");
                    // At level 2 under alias "customer", property Phone is stored as
                    // "customer_Phone"; at level 1 the bare name is used.
                    string keyName = currentDepth > 1 ? $"{parentAlias}_{prop}" : prop;
                    propertyMap[keyName] = propertyIndex++;
                }
                // Relations entité - seulement si on n'a pas atteint la profondeur max
                else if (type.IsEntityType && currentDepth < maxDepth)
                {
                    var joinAlias = prop.Replace("VO", "").ToLower();
                    if (currentDepth > 1)
                    {
                        // Prefixing nested join aliases, e.g. "customer_address", keeps them
                        // distinct from aliases produced at other levels.
                        joinAlias = $"{parentAlias}_{joinAlias}";
                    }

                    joinClauses.Add($"left outer join {parentAlias}.{prop} {joinAlias}");
                    selectedProperties.Add($"{joinAlias}.Id");

                    string idKeyName = currentDepth > 1 ? $"{parentAlias}_{prop}Id" : $"{prop}Id";
                    propertyMap[idKeyName] = propertyIndex++;

                    // Obtenir les noms des entités associées
                    var associatedClassName = type.ReturnedClass;
                    var associatedMetadata = SessionFactoryGenerator.SessionFactory.GetClassMetadata(associatedClassName)
                        as NHibernate.Persister.Entity.AbstractEntityPersister;

                    // Name columns are added only when the associated mapping declares the
                    // property, so entities without LocalName or EnglishName still produce a valid
                    // query.
                    if (associatedMetadata != null && Array.IndexOf(associatedMetadata.PropertyNames, "LocalName") >= 0)
                    {
                        selectedProperties.Add($"{joinAlias}.LocalName");
                        string localNameKey = currentDepth > 1 ? $"{parentAlias}_{prop}LocalName" : $"{prop}LocalName";
                        propertyMap[localNameKey] = propertyIndex++;
                    }

                    if (associatedMetadata != null && Array.IndexOf(associatedMetadata.PropertyNames, "EnglishName") >= 0)
                    {
                        selectedProperties.Add($"{joinAlias}.EnglishName");
                        string englishNameKey = currentDepth > 1 ? $"{parentAlias}_{prop}EnglishName" : $"{prop}EnglishName";
                        propertyMap[englishNameKey] = propertyIndex++;
                    }

                    // Continuer récursivement si on n'a pas atteint la profondeur max
                    if (currentDepth + 1 <= maxDepth && associatedMetadata != null)
                    {
                        ProcessEntityProperties(associatedMetadata,
                                               joinAlias,
                                               selectedProperties,
                                               joinClauses,
                                               propertyMap,
                                               ref propertyIndex,
                                               currentDepth + 1,
                                               maxDepth);
                    }
                }
            }
        }

        /// <summary>
        /// Executes the depth-limited projection on the static session; rows are read through the
        /// returned map, whose nested keys carry the underscore prefixes.
        /// </summary>
        public static async Task<(IList results, Dictionary<string, int> entityMapping)> ExecuteAndBindEntityMappingAsync<T>(this RepositoryBase repositoryBase, string whereCondition = null, int maxDepth = 2) where T : AppBaseEntity, new()
        {
            var (sqlQuery, entityMapping) = GetEntityMapping<T>(repositoryBase, whereCondition, maxDepth);
            var results = await RepositoryBase.Session.CreateQuery(sqlQuery).ListAsync();
            return (results, entityMapping);
        }



    }
}
