/*
 * Builds or resets the accounting voucher attached to an invoice so that it mirrors the invoice
 * header. An invoice with no voucher gets a new invoice-kind voucher built from the default
 * invoice voucher properties, and those defaults are created first when none exist. A voucher that
 * already has an Id is unposted and emptied of its items instead. In every case the voucher then
 * copies currency, movement type, date and branch from the invoice and points back to it, and the
 * same invoice object is returned.
 */
using Business.Accounts;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.JavaScript;
using System.Threading.Tasks;
using System.Web;

namespace Business.Store
{
    
    public partial class InvoiceBE
    {
        
        private static class PostMergeOperationConfig
        {
            public const int MaxRetryAttempts = 3;
            public const int MaxRetryAttemptsFileI_O = 2;
            public const int MaxRetryAttemptsZatca = 3;
            public const int InitialBackoffMs = 500;
            public const int MaxBackoffMs = 5000;
            public const int BackoffMultiplier = 2;
            public const int OperationTimeoutMs = 30000;
            public const int ZatcaTimeoutMs = 60000;
        }
        
        public enum ItemMovmentTypes
        {
            
            Increase,
            
            Decrease
        }

        private async Task<InvoiceVO> GetInvoiceVoucher(InvoiceVO invoice)
        {
            var voucherDao = new VoucherPropertiesDAO();
            VoucherPropertiesVO voucherProperties = new VoucherPropertiesVO();
            VoucherDAO todoDAO = new VoucherDAO();
            VoucherBE todoBE = new VoucherBE();
            if (invoice.Voucher is null)
            {
                voucherProperties = await voucherDao.GetVoucherPropertyDefault(VoucherVO.VoucherKinds.InvoiceVoucher);
                // When no default properties exist, createDwfualtInvoiceProperty is awaited and
                // the lookup is repeated, so the new voucher is built from stored properties.
                if (voucherProperties is null)
                {
                   await createDwfualtInvoiceProperty();
                   voucherProperties = await voucherDao.GetVoucherPropertyDefault(VoucherVO.VoucherKinds.InvoiceVoucher);

                }
                invoice.Voucher = await todoBE.GetNewVoucher(VoucherVO.VoucherKinds.InvoiceVoucher, voucherProperties);
                invoice.Voucher.VoucherProperty = voucherProperties;
                invoice.Voucher.BookNumber = invoice.BookNumber;
            }
            else if (invoice.Voucher != null && invoice.Voucher.Id != Guid.Empty)
            {
                if (invoice.Voucher != null)
                {
                    // Unposting before clearing lets the voucher lines be rebuilt from the current
                    // invoice rather than added to the lines already posted.
                    await todoBE.voucherUnpost(invoice.Voucher);
                    invoice.Voucher.VoucherItems.Clear();

                }
                else
                {
                    invoice.Voucher = await todoBE.GetNewVoucher(VoucherVO.VoucherKinds.InvoiceVoucher, voucherProperties);
                    invoice.Voucher.VoucherProperty = voucherProperties;
                    invoice.Voucher.VoucherItems = new List<VoucherItemVO>();
                }
            }
             // Keeps only items that already have an Id. A voucher passed in with an empty Id
             // skips both branches above, so any of its unsaved items are dropped here.
             invoice.Voucher.VoucherItems = invoice.Voucher.VoucherItems.Where(o => o.Id != Guid.Empty).ToList();
            invoice.Voucher.Currency = invoice.Currency;
            // The movement type is matched to invoice.Kind by name, and Enum.Parse throws
            // ArgumentException if MovementTypes has no member with that name.
            invoice.Voucher.MovementType = (Data.VO.Accounts.MovementTypes)Enum.Parse(typeof(Data.VO.Accounts.MovementTypes), invoice.Kind.ToString());
            invoice.Voucher.VoucherDate = invoice.InvoiceDate;
            invoice.Voucher.Branch = invoice.Branch;
            invoice.Voucher.Invoice = invoice;

            return invoice;
        }
    }
}
