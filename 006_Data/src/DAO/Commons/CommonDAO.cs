/*
 * Static and instance helpers that build HQL for cost centers, currencies, the many document
 * property types and generic entity lookups. Nearly all of them work on the shared Session.
 * GetCostCenterKindFromInvoice instead opens its own stateless session scope, which is disposed
 * when it returns. Several helpers splice entity names, property names, joins or extra conditions
 * straight into the query text, so callers must pass valid HQL fragments. GetPropertAll batches
 * nine searches into one IMultiQuery and relies on GetWhereClauseByModelName to emit the :text
 * clause only when a search term is given.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;
using System.Collections;

namespace Data.DAO.Commons
{
    public class CommonDAO : RepositoryBase
    {
        /// <summary>
        /// Reads the CostCenterKind of the default invoice property for this invoice kind and
        /// point-of-sale flag. A property whose IsTouchScreen is null matches either touch-screen
        /// value, and only the first matching row is taken.
        /// </summary>
        private static async Task<VoucherPropertiesVO.CostCenterKinds> GetCostCenterKindFromInvoice(
            InvoiceVO.Kinds kind, bool isPointOfSale, bool isTouchScreen = false)
        {
            // The stateless scope is disposed at the end of the method, after the kind has been
            // read.
            using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
            var invoiceCodeResult = await scope.Session.CreateQuery(@"
            SELECT invoiceProperty.CostCenterKind
			FROM InvoicePropertiesVO as invoiceProperty
			WHERE
            invoiceProperty.InvoiceKind= :InvoiceKind
            AND invoiceProperty.IsDefault =1
			AND invoiceProperty.IsPointOfSale =: isPointOfSale
            AND (invoiceProperty.IsTouchScreen =: isTouchScreen OR invoiceProperty.IsTouchScreen IS NULL)
			")
                 .SetParameter("InvoiceKind", kind)
                 .SetParameter("isPointOfSale", isPointOfSale)
                 .SetParameter("isTouchScreen", isTouchScreen)
                 .SetMaxResults(1)
                 .SetReadOnly(true)
                 .UniqueResultAsync<VoucherPropertiesVO.CostCenterKinds>();

            return invoiceCodeResult;
        }
        /// <summary>
        /// Returns an unexecuted query over Sub cost centers for the caller to list. When
        /// isInvoiceDefault is true, the CostCenterKind passed in is replaced by the kind read from
        /// the default invoice property.
        /// </summary>
        public static async Task<IQuery> GetCostCenters(VoucherPropertiesVO.CostCenterKinds CostCenterKind,
            bool isInvoiceDefault = false, InvoiceVO.Kinds kind = InvoiceVO.Kinds.Purchase, bool isPointOfSale = false
            , bool isTouchScreen = false)
        {
            var objectKind = CostCenterVO.ObjectKinds.CostCenter;
            if (isInvoiceDefault)
            {
                CostCenterKind = await GetCostCenterKindFromInvoice(kind, isPointOfSale, isTouchScreen);
            }
            // EmployeeCostCenter switches the filter to employee entries. All skips the ObjectKind
            // filter and returns the seven-column query with parent names. Any other kind keeps
            // ObjectKind at CostCenter.
            if (CostCenterKind == VoucherPropertiesVO.CostCenterKinds.EmployeeCostCenter)
            {
                objectKind = CostCenterVO.ObjectKinds.Employee;
            }
            else if (CostCenterKind == VoucherPropertiesVO.CostCenterKinds.All)
            {
                // The LEFT OUTER JOIN keeps cost centers that have no Parent; their two parent
                // name columns come back null.
                var iQuery = Session.CreateQuery(@"
			SELECT co.Id,co.LocalName,co.EnglishName,co.Code, co.ProjectMandatory,parent.LocalName,parent.EnglishName
			FROM CostCenterVO as co
            LEFT OUTER JOIN co.Parent parent
            WHERE co.Type =:type
			")
                .SetParameter<CostCenterVO.NodeTypes>("type", CostCenterVO.NodeTypes.Sub)
               .SetCacheable(true);
                return iQuery;
            }

            // This query yields five columns, while the All branch yields seven, so callers
            // reading rows by position must handle both shapes.
            var query = Session.CreateQuery(@"
			SELECT co.Id,co.LocalName,co.EnglishName,co.Code, co.ProjectMandatory
			FROM CostCenterVO as co

            WHERE co.Type =:type
            AND co.ObjectKind = :objectKind
			")
                .SetParameter<CostCenterVO.NodeTypes>("type", CostCenterVO.NodeTypes.Sub)
                .SetParameter<CostCenterVO.ObjectKinds>("objectKind", objectKind)

                .SetCacheable(true);

            return query;
        }
        /// <summary>
        /// The returned IQuery is built on the shared session, so it can still be listed after
        /// this method returns.
        /// </summary>
        public static async Task<IQuery> GetCurrencies()
        {
            // Lists every currency ordered by Type ascending. The method has no await, so the task
            // it returns is already complete.
            return Session.CreateQuery(@"
			FROM CurrencyVO as cur
			Order BY cur.Type ASC
			")
                .SetCacheable(true)
                ;
        }
        /// <summary>
        /// Runs one search across nine property tables in a single IMultiQuery round trip. The
        /// returned IList holds one result list per query, in the order they were added: invoice,
        /// voucher, order, maintenance contract, maintenance request, maintenance job, stock
        /// transfer, cash-up, manufacturing.
        /// </summary>
        public static async Task<IList> GetPropertAll(string text)
        {
            IMultiQuery mq = Session.CreateMultiQuery();

            // Each query gets its own clause because its alias differs. With empty text the clause
            // is empty, and the query returns every row of its table.
            var whereClause = await GetWhereClauseByModelName("invoiceProperty", text);
            var iQuery = Session.CreateQuery(@"
			SELECT invoiceProperty.Id,invoiceProperty.LocalName,invoiceProperty.EnglishName,invoiceProperty.ImageIco,invoiceProperty.InvoiceKind,invoiceProperty.IsPointOfSale
			FROM InvoicePropertiesVO as invoiceProperty
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(iQuery);

            whereClause = await GetWhereClauseByModelName("vou", text);
            IQuery query = Session.CreateQuery(@"
			SELECT
            vou.Id,vou.LocalName,vou.EnglishName,vou.ImageIco,vou.VoucherKind
			FROM VoucherPropertiesVO as vou
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(query);


            whereClause = await GetWhereClauseByModelName("Property", text);
            var iQueryp = Session.CreateQuery(@"
			SELECT
            Property.Id,Property.LocalName,Property.EnglishName,Property.ImageIco
			FROM OrderPropertiesVO as Property
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(iQueryp);


            whereClause = await GetWhereClauseByModelName("maintenanceContractProperty", text);
            var maintenanceContractProperty = Session.CreateQuery(@"
			SELECT
            maintenanceContractProperty.Id,maintenanceContractProperty.LocalName,maintenanceContractProperty.EnglishName,maintenanceContractProperty.ImageIco
			FROM MaintenanceContractPropertyVO as maintenanceContractProperty
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(maintenanceContractProperty);

            whereClause = await GetWhereClauseByModelName("maintenanceRequestProperty", text);
            var maintenanceRequestProperty = Session.CreateQuery(@"
			SELECT
            maintenanceRequestProperty.Id,maintenanceRequestProperty.LocalName,maintenanceRequestProperty.EnglishName,maintenanceRequestProperty.ImageIco
			FROM MaintenanceRequestPropertyVO as maintenanceRequestProperty
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(maintenanceRequestProperty);

            whereClause = await GetWhereClauseByModelName("maintenanceJobProperty", text);
            var maintenanceJobProperty = Session.CreateQuery(@"
			SELECT
            maintenanceJobProperty.Id,maintenanceJobProperty.LocalName,maintenanceJobProperty.EnglishName,maintenanceJobProperty.ImageIco
			FROM MaintenanceJobPropertyVO as maintenanceJobProperty
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(maintenanceJobProperty);

            whereClause = await GetWhereClauseByModelName("stockTransferProperty", text);
            var stockTransferProperty = Session.CreateQuery(@"
			SELECT
            stockTransferProperty.Id,stockTransferProperty.LocalName,stockTransferProperty.EnglishName,stockTransferProperty.ImageIco
			FROM StockTransferPropertyVO as stockTransferProperty
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(stockTransferProperty);

            // Cash-up properties are the only ones given an order, by IdNumber descending; the
            // ORDER BY follows the optional WHERE clause.
            whereClause = await GetWhereClauseByModelName("prop", text);
            var cashUpPropertyQuery = Session.CreateQuery(@"
            SELECT prop.Id,prop.LocalName,prop.EnglishName,prop.ImageIco
			FROM CashUpPropertyVO as prop
            " + whereClause + @"
			Order BY prop.IdNumber DESC
			").SetReadOnly(true);
            mq.Add(cashUpPropertyQuery);

            whereClause = await GetWhereClauseByModelName("manufacturingProperty", text);
            var manufacturingProperty = Session.CreateQuery(@"
			SELECT
            manufacturingProperty.Id,manufacturingProperty.LocalName,manufacturingProperty.EnglishName,manufacturingProperty.ImageIco
			FROM ManufacturingPropertyVO as manufacturingProperty
            " + whereClause + @"
			").SetReadOnly(true);
            mq.Add(manufacturingProperty);

            // The :text parameter is bound once for the whole batch, under the same test that
            // emitted the clauses, so it is set exactly when they refer to it.
            if (!string.IsNullOrEmpty(text))
                mq.SetParameter("text", $"%{text}%");

            var returned = await mq.ListAsync();
            return returned;
        }
        /// <summary>
        /// Builds a WHERE clause that tests local name, English name and code against :text for the
        /// given alias; for example, alias "vou" gives "vou.LocalName LIKE :text OR vou.EnglishName
        /// LIKE :text OR vou.Code LIKE :text". Null or empty text yields an empty string. The
        /// method awaits nothing.
        /// </summary>
        private static async Task<string> GetWhereClauseByModelName(string modelName, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            return $@"
                WHERE
                {modelName}.LocalName LIKE :text
                OR {modelName}.EnglishName LIKE :text
                OR {modelName}.Code LIKE :text
            ";
        }
        /// <summary>
        /// Lists every invoice and voucher property, with no filter, in one IMultiQuery. The result
        /// holds two lists: invoice properties first, then voucher properties.
        /// </summary>
        public static async Task<IList> GetProperty_Invoice_Voucher(string text)
        {
            IMultiQuery mq = Session.CreateMultiQuery();
            var iQuery = Session.CreateQuery(@"
			SELECT invoiceProperty.Id,invoiceProperty.LocalName,invoiceProperty.EnglishName,invoiceProperty.ImageIco,invoiceProperty.InvoiceKind,invoiceProperty.IsPointOfSale
			FROM InvoicePropertiesVO as invoiceProperty

			").SetReadOnly(true);
            mq.Add(iQuery);

            IQuery query = Session.CreateQuery(@"
			SELECT
            vou.Id,vou.LocalName,vou.EnglishName,vou.ImageIco,vou.VoucherKind
			FROM VoucherPropertiesVO as vou

			").SetReadOnly(true);
            mq.Add(query);
            var result = await mq.ListAsync();

            return result;
        }

        /// <summary>
        /// Selects Id, EnglishName and LocalName from every row of the mapped entity, each row as
        /// an object[] of those three values. The Type is formatted into the query text through its
        /// ToString, which gives the full type name.
        /// </summary>
        public async Task<IList> GetEntitySelect(Type type)
        {
            IQuery query = Session.CreateQuery(@$"
                                SELECT 
                                    entity.Id,
                                    entity.EnglishName,
                                    entity.LocalName
                                FROM {type} as entity

            ").SetReadOnly(true);
            var result = await query.ListAsync();

            return result;
        }

        /// <summary>
        /// Returns the entity of the named class with this id, or null if none matches. className
        /// is spliced into the HQL, so it must be a mapped entity name.
        /// </summary>
        public async Task<T> UpdateCurrentRowDataFromDatabase<T>(Guid id, string className) where T : AppBaseEntity
        {
            var result = await Session.CreateQuery(@"
                FROM " + className + @" as entity
                WHERE
                    entity.Id = :id
                ")
                .SetMaxResults(1).SetParameter("id", id)
                .UniqueResultAsync<T>();

            return result;
        }

        /// <summary>
        /// Works like GetEntitySelect, but takes the entity name as a string and adds Code as a
        /// fourth column.
        /// </summary>
        public async Task<IList> getListBy(string entityName)
        {
            IQuery query = Session.CreateQuery(@"
                SELECT 
                        entity.Id,
                        entity.EnglishName,
                        entity.LocalName,
                        entity.Code
                FROM " + entityName + @" as entity
                ").SetReadOnly(true);
            var result = await query.ListAsync();

            return result;
        }
        /// <summary>
        /// Finds the first T whose propertiesName column equals code. leftjoin is inserted right
        /// after the FROM alias, and whereCondition after the equality test. A condition must
        /// therefore begin with its own AND or OR, and may use the "entity" alias or any alias that
        /// leftjoin introduces.
        /// </summary>
        public static async Task<T> GetEntityByCode<T>(string code, string propertiesName = "Code", string whereCondition = "", string leftjoin = "") where T : EntityBase
        {
            // typeof(T).Name, the short class name, serves as the HQL entity name.
            var iQuery = Session.CreateQuery($@"
			FROM {typeof(T).Name} as entity
            {leftjoin}
			WHERE entity.{propertiesName} = :code
            {whereCondition}
			")
               .SetParameter<string>("code", code)
               .SetMaxResults(1)
               .UniqueResultAsync<T>();
            return await iQuery;
        }

        /// <summary>
        /// Works like GetEntityByCode but for a numeric column, with no join or extra condition.
        /// </summary>
        public static async Task<T> GetEntityByNumber<T>(long number, string propertiesName = "Number") where T : EntityBase
        {
            var iQuery = Session.CreateQuery($@"
			FROM {typeof(T).Name} as entity
			WHERE entity.{propertiesName} = :number
			")
               .SetParameter<long>("number", number)
               .SetMaxResults(1)
               .UniqueResultAsync<T>();
            return await iQuery;
        }
        /// <summary>
        /// Returns the ids of every T whose column value is in codeList. SetParameterList expands
        /// the list into one parameter per element, and the ids come back in database order, not in
        /// codeList order.
        /// </summary>
        public static async Task<IList<Guid>> GetIdListBy<T>(IList<string>? codeList, string whereCondition = "", string leftjoin = "", string propertiesName = "Code") where T : EntityBase
        {
            var iQuery = Session.CreateQuery($@"
            SELECT entity.Id
			FROM {typeof(T).Name} as entity
            {leftjoin}
			WHERE entity.{propertiesName} IN (:codeList)
            {whereCondition}
			")
                  .SetParameterList("codeList", codeList)
                  .ListAsync<Guid>();
            return await iQuery;
        }

        /// <summary>
        /// Returns the Id of the first T whose columnName equals code. The Guid? result type lets a
        /// miss come back as null.
        /// </summary>
        public static async Task<Guid?> GetIdBy<T>(string code, string whereCondition = "", string leftjoin = "", string columnName = "Code") where T : EntityBase
        {
            var iQuery = Session.CreateQuery($@"
            SELECT entity.Id
			FROM {typeof(T).Name} as entity
            {leftjoin}
			WHERE entity.{columnName} = (:code)
            {whereCondition}
			")
                  .SetParameter("code", code)
                  .SetMaxResults(1)
                  .UniqueResultAsync<Guid?>();
            return await iQuery;
        }
    }
}
