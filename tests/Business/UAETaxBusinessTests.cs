/*
 * Checks that a sale invoice sent through UAETaxManager can be read back by the id the submission
 * returns. The test logs in a new user and builds goods and a sale invoice with a customer tax
 * number and one row. It then starts a local e-invoicing server and points the static service
 * address at it. Finally it submits the invoice and compares the status read back against the
 * invoice.
 */
using Business.Commons;
using Business.UAETax;
using Business.UAETax.MimeRia.Models;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Microsoft.AspNetCore.Builder;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

[Collection("Database")]
public class UAETaxBusinessTests
{
    [Fact]
    public async Task A_sale_invoice_submitted_to_the_UAE_e_invoicing_provider_reads_back_by_its_id()
    {
        LogIn(await NewUser());
        var goods = await StoreBusinessTests.NewGoods();
        var invoice = await StoreBusinessTests.NewInvoice(InvoiceVO.Kinds.Sale, goods);
        invoice.ClientName = "Customer";
        invoice.CustomerSupplier = new CustomerSupplierVO { TaxNumber = "100234567890003" };
        StoreBusinessTests.Row(invoice, goods, 2, 50);
        // Port 0 lets the system pick a free port; the bound address is read from Urls once the
        // server has started.
        await using var provider = new UAEInvoicing.UAEInvoicingServer().Build("http://127.0.0.1:0");
        await provider.StartAsync();
        // The address is static, so it is set after StartAsync, when Urls holds the real port, and
        // before the manager makes any call.
        ServiceAddresses.UAEInvoicingUrl = provider.Urls.First() + "/api/v1/ae/";
        var branch = new BranchVO { Provider = BranchVO.Providers.MimeRia, clientId = "client", ClientSecret = "secret", ClientUUID = Guid.NewGuid().ToString() };
        var manager = new UAETaxManager();

        var submitted = await manager.SubmitSaleInvoice(branch, invoice);
        Assert.True(submitted.Success, submitted.Message);
        var status = (UAEP1_InvoiceStatusResponse)await manager.GetInvoiceStatusAsync(branch, submitted.Id);
        Assert.True(status.Success);
        Assert.Equal(invoice.Code, status.Data.Header.InvoiceNo);
        Assert.Equal("100234567890003", status.Data.Header.CustomerTRN);
        // The row added with 2 and 50 should come back as lines whose price times quantity totals
        // 100.
        Assert.Equal(100m, status.Data.Lines.Sum(o => o.UnitPrice * o.Quantity));
    }
}
