/*
 * Reads the single invoice settings row through NHibernate: the whole entity asynchronously via a
 * session obtained for async work, or just the barcode format length synchronously from the shared
 * Session.
 */
using System;
using System.Threading.Tasks;
using Data.VO.Settings;
using NHibernate.Criterion;

namespace Data.DAO.Settings
{
    public class InvoiceSettingsDAO : RepositoryBase
    {
        public async Task<InvoiceSettingsVO> GetInvoiceSettings()
        {
            var session = await GetSessionForAsyncOperation();

            // Without a row, UniqueResultAsync yields null and that null is passed back as is; no
            // default object is built here.
            var result = await session.CreateQuery(@"
			FROM InvoiceSettingsVO as invoiceSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<InvoiceSettingsVO>();

            return result;
        }

        public byte getBarcodeFormatLength()
        {
            // Read-only projection of one column; SetMaxResults(1) keeps UniqueResult from failing
            // when several settings rows exist.
            byte BarcodeFormatLength = Session.CreateQuery(@"
            SELECT u.BarcodeFormatLength
            FROM InvoiceSettingsVO as u
			")
                .SetMaxResults(1)
                .SetReadOnly(true)
                .UniqueResult<byte>();

            return BarcodeFormatLength;
        }
    }
}
