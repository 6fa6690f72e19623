/*
 * Loads manufacturing invoices and moves between them in Number order within one manufacturing
 * property. GetFirst, GetLast, GetNext and GetPrevious first find a target number with a Min or
 * Max projection over that property's invoices, then load the invoice through the private
 * property-and-number lookup. When no neighbour exists, navigation falls back to the last or first
 * invoice, so it stops at the ends. Other members fetch by id or by purchase-invoice code, map a
 * purchase invoice to its manufacturing invoice, and list the linked sale invoices.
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
    public class ManufacturingInvoiceDAO : RepositoryBase
    {
        public async Task<ManufacturingInvoiceVO> GetManufacturingInvoiceBy(Guid manufacturingInvoiceId)
        {
            // The fetch join loads the manufacturing property in the same query, so no further
            // lazy load is needed to reach it.
            return await Session.CreateQuery(@"
            From ManufacturingInvoiceVO mi
            LEFT JOIN FETCH mi.ManufacturingProperty mp

            WHERE mi.Id= :manufacturingInvoiceId
            ")
            .SetParameter("manufacturingInvoiceId", manufacturingInvoiceId)
            .UniqueResultAsync<ManufacturingInvoiceVO>();
        }
        public async Task<int> getLastNumber()
        {
            // Takes the highest Number across all properties, not per property. An empty table
            // yields 0.
            return await Session.CreateQuery(@"
            SELECT MAX(mi.Number)
            From ManufacturingInvoiceVO mi")
              .UniqueResultAsync<int>();
        }
        public async Task<ManufacturingInvoiceVO> GetFirst(ManufacturingInvoiceVO manufacturingInvoice)
        {
            
            var number = await GetNumberBy(
                    manufacturingInvoice.ManufacturingProperty.Id,
                        Projections.Min);
            manufacturingInvoice = await GetManufacturingInvoiceBy(manufacturingInvoice, number);
            return manufacturingInvoice;
        }
        private async Task<ManufacturingInvoiceVO> GetManufacturingInvoiceBy(ManufacturingInvoiceVO manufacturingInvoice,int number)
        {
            // Number is matched only within the given property, so the same number under another
            // property is never picked. The SelectMode fetches load lazy properties along with the
            // row.
            return await Session.QueryOver<ManufacturingInvoiceVO>()
                .Where(o => o.ManufacturingProperty.Id == manufacturingInvoice.ManufacturingProperty.Id
                    && o.Number == number)
                   .Fetch(SelectMode.FetchLazyProperties)
                                  .Fetch(SelectMode.FetchLazyPropertyGroup)
                                  .FutureValue().GetValueAsync();

        }

        private async Task<int> GetNumberBy( Guid propertyId, Func<string, AggregateProjection> projectionFun)
        {
            // projectionFun is Projections.Min or Projections.Max applied to Number. With no
            // invoices for the property the aggregate is null and comes back as 0.
            return await Session.QueryOver<ManufacturingInvoiceVO>()
                .Select(projectionFun("Number"))
                .And(o => o.ManufacturingProperty.Id == propertyId)
                .SingleOrDefaultAsync<int>();         
        }

        public async Task<ManufacturingInvoiceVO> GetNext(ManufacturingInvoiceVO manufacturingInvoice)
        {
            try
            {
                // Example with numbers 3, 5 and 8: from 5 the smallest number above is 8. From 8
                // none is found, the result is 0, and GetLast reloads 8.
                var number = await GetNextNumber(manufacturingInvoice.Number
                                          , manufacturingInvoice.ManufacturingProperty.Id
                                          , Projections.Min);
                if (number == 0)
                {
                    return await GetLast(manufacturingInvoice);
                }
                return await GetManufacturingInvoiceBy(manufacturingInvoice, number);
            }
            catch (Exception e)
            {
                // Any failure, including a null ManufacturingProperty on the argument, yields null
                // instead of an exception.
                return null;
            }

        }

        public async Task<ManufacturingInvoiceVO> GetPrevious(ManufacturingInvoiceVO manufacturingInvoice)
        {
            // With numbers 3, 5 and 8, current 5 takes the largest number below it, 3.
            var number = await GetInvoicePreviousNumber(manufacturingInvoice.Number
                                        , manufacturingInvoice.ManufacturingProperty.Id
                                        , Projections.Max);
            // With nothing below, this returns the first invoice, so previous on the first invoice
            // stays put.
            if (number == 0)
            {
                return await GetFirst(manufacturingInvoice);
            }
            return await GetManufacturingInvoiceBy(manufacturingInvoice, number);

        }

        public async Task<ManufacturingInvoiceVO> GetLast(ManufacturingInvoiceVO manufacturingInvoice)
        {
            // Max over the property's numbers picks its highest-numbered invoice.
            var number = await GetNumberBy(manufacturingInvoice.ManufacturingProperty.Id,
                       Projections.Max);
            manufacturingInvoice = await GetManufacturingInvoiceBy(manufacturingInvoice, number);
            return manufacturingInvoice;
        }

        private async Task<int> GetNextNumber(int currentNumber, Guid propertyId, Func<string, AggregateProjection> projectionFun)
        {
            try
            {

                return await Session.QueryOver<ManufacturingInvoiceVO>()
                    .Select(projectionFun("Number"))
                    .And(o => o.ManufacturingProperty.Id == propertyId)
                    .And(o => o.Number > currentNumber)
                      .SingleOrDefaultAsync<int>();
            }
            catch (Exception e)
            {
                 // On a query failure the current number comes back, so the caller reloads the
                 // same invoice.
                 return currentNumber;
            }

        }

        private async Task<int> GetInvoicePreviousNumber(int currentNumber, Guid PropertyId, Func<string, AggregateProjection> projectionFun)
        {
            try
            {

                return await Session.QueryOver<ManufacturingInvoiceVO>()
                    .Select(projectionFun("Number"))
                    .And(o => o.ManufacturingProperty.Id == PropertyId)
                    .And(o => o.Number < currentNumber)
                     .SingleOrDefaultAsync<int>();
            }
            catch (Exception e)
            {
                // A failure returns the current number, so GetPrevious reloads the current
                // invoice.
                return currentNumber;
            }

        }

        public async Task<ManufacturingInvoiceVO> GetByCode(string code, Guid propertyId)
        {
            // The condition on purchaseInvoice.Code drops invoices without a purchase invoice
            // despite the left join. The fetch loads the purchase invoice with the result.
            return await Session.CreateQuery(@"
        FROM ManufacturingInvoiceVO mi
        LEFT JOIN FETCH mi.PurchaseInvoice as purchaseInvoice
        where mi.ManufacturingProperty.Id = :propertyId 
        and purchaseInvoice.Code = :code")
        .SetParameter("propertyId", propertyId)
        .SetParameter("code", code)
         .UniqueResultAsync<ManufacturingInvoiceVO>();
        }
        public async Task<Guid> GetManufacturingInvoiceByPurchaseId(Guid purchaseInvoiceId)
        {
            // Returns only the Id. When no manufacturing invoice links to the purchase invoice,
            // the result is Guid's default value.
            return await Session.CreateQuery(@"
            SELECT mi.Id
            FROM ManufacturingInvoiceVO mi
            LEFT JOIN mi.PurchaseInvoice as purchaseInvoice
            WHERE purchaseInvoice.Id = :purchaseInvoiceId
            ")
            .SetParameter("purchaseInvoiceId", purchaseInvoiceId)
            .UniqueResultAsync<Guid>();
        }


        public async Task<IList> GetSaleInvoicesByManufacturingInvoiceId(Guid manufacturingInvoiceId)
        {
            // Selects 18 columns of the linked sale invoices, lowest Number first. Rows flagged
            // IsDeleted are included, and the flag is returned for the caller to check.
            var hql = @"
SELECT
    inv.Id,
    inv.Code,
    inv.Number,
    inv.BookNumber,
    inv.InvoiceDate,
    inv.InvoiceTotal,
    inv.DiscountedMoney,
    inv.InvoiceTotalNet,
    inv.InvoiceTaxTotal,
    inv.Kind,
    inv.Type,
    inv.IsPost,
    inv.ClientName,
    inv.Document,
    inv.Note,
    inv.SpecialNumber,
    inv.ManufacturingInvoiceId,
    inv.IsDeleted
FROM InvoiceVO inv
WHERE inv.ManufacturingInvoiceId = :manufacturingInvoiceId
ORDER BY inv.Number ASC
";

            // Each name/value pair binds one named placeholder in the HQL when passed to
            // RunHQLAsync.
            var parameters = new List<(string Name, object Value)>
    {
        ("manufacturingInvoiceId", manufacturingInvoiceId)
    };

            return await RunHQLAsync(hql, parameters);
        }



    }
}
