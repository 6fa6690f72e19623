/*
 * Loads manufacturing property records together with their linked sale and purchase invoice
 * properties. Records can be fetched by id, as the default one, or as a projected list, and the
 * next AutoNumber can be computed. It also fetches the first invoice property found for a given
 * invoice kind.
 */
using System.Collections;
using Data.VO.HR;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Exceptions;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using Data.VO.Store;
using NHibernate.Transform;
using NHibernate.Dialect.Schema;
using static Data.VO.Commons.CommonVO;
using Data.VO.Store.Manufacturing;



namespace Data.DAO.Store.Manufacturing
{
    public class ManufacturingPropertyDAO : RepositoryBase
    {
        public async Task<ManufacturingPropertyVO> GetManufacturingPropertyBy(Guid mpId)
        {
            // Both links are fetch-joined so they load with the property in one query, and the
            // result may be served from the query cache.
            return await Session.CreateQuery(@"
            From ManufacturingPropertyVO mp
            LEFT JOIN FETCH mp.InvoiceSaleProperty invoiceSaleProperty
            LEFT JOIN FETCH mp.InvoicePurchaseProperty invoicePurchaseProperty

            WHERE mp.Id= :mpId
            ")
            .SetParameter("mpId", mpId)
            .SetCacheable(true)
            
            .UniqueResultAsync<ManufacturingPropertyVO>();
        }

        public async Task<ManufacturingPropertyVO> GetDefaultManufacturingPropertyBy()
        {
            // Expects one property flagged IsDefault. If none is flagged, null is returned.
            return await Session.CreateQuery(@"
            From ManufacturingPropertyVO mp
            LEFT JOIN FETCH mp.InvoiceSaleProperty invoiceSaleProperty
            LEFT JOIN FETCH mp.InvoicePurchaseProperty invoicePurchaseProperty

            WHERE mp.IsDefault= :isDefault
            ")
            .SetParameter("isDefault", true)
            .UniqueResultAsync<ManufacturingPropertyVO>();
        }

        public async Task<int> getLastNumber()
        {

            var number = await Session.CreateQuery(@"
            SELECT MAX(mp.AutoNumber)
			FROM ManufacturingPropertyVO as mp
			")
            .SetMaxResults(1)
            .SetReadOnly(true)
                .UniqueResultAsync<int>();
            // Returns the next AutoNumber. A maximum of 7 gives 8, and an empty table makes MAX
            // null, read as 0, so 1.
            return number + 1;
        }

        public async Task<IList> getManufacturingPropertyList()
        {
            // The left joins add no columns. Each row is an object[] of the eight projected fields
            // in this order, sorted by local name.
            return await Session.CreateQuery(@"
            select mp.Id,mp.Code,mp.AutoNumber, mp.IdNumber, mp.IsDefault,mp.ImageIco
            ,mp.LocalName, mp.EnglishName

            From ManufacturingPropertyVO mp
            LEFT JOIN mp.InvoiceSaleProperty invoiceSaleProperty
            LEFT JOIN mp.InvoicePurchaseProperty invoicePurchaseProperty

            order by mp.LocalName
            ")
                .ListAsync();
        }



        public async Task<InvoicePropertiesVO> getFirstInvoiceProperty(InvoiceVO.Kinds kind)
        {
            // With no ORDER BY, which matching row comes first is up to the database.
            return await Session.CreateQuery(@"
            From InvoicePropertiesVO ip
            where
            ip.InvoiceKind= :kind

            ")
            .SetParameter("kind", kind)
            .SetMaxResults(1)
            .UniqueResultAsync<InvoicePropertiesVO>();
        }
    
    }
}
