/*
 * Turns an invoice template into a bill object and passes it to
 * SaudiElectronicBillController.calldeveloperportalcompliance, returning whatever that call
 * returns. Header fields, certificate and key, totals, customer, supplier and each detail line are
 * copied onto one MainBillObject, with a single tax subtotal derived from the template totals. Any
 * exception along the way is caught and returned as text, so the caller gets null, a portal result
 * or an error string through the same dynamic value.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Zatca.Entity;
using Zatca.EInvoice.SDK;
using Zatca.EInvoice.SDK.Contracts.Models;
using Zatca.EInvoice.SDK.Contracts;
using Zatca.Core;
using Microsoft.CSharp.RuntimeBinder;

namespace Zatca
{
    public class GeneralCreateXmlAndSend
    {
        /// <summary>
        /// Returns null for a null template; otherwise it returns the compliance call's result or,
        /// on failure, the exception text instead of throwing.
        /// </summary>
        public static dynamic CreateXmlInvoiceAndSend(InvoiceTemplate sender)
        {
            object result;
            if (sender == null)
            {
                result = null;
            }
            else
            {
                try
                {
                    MainBillObject mainBill = new MainBillObject(sender.Code, sender.InvoiceType, sender.TransactionType, sender.LastInvoicePIH, sender.Icv);
                    // The invariant culture keeps the date as yyyy-MM-dd whatever the machine
                    // locale is.
                    mainBill.IssueDate = sender.InvoiceDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    mainBill.CertificateContent = sender.CertificateContent;
                    mainBill.PrivateKeyContent = sender.PrivateKey;
                    // ZatcaUrl is left unset when the link is null or empty. A malformed non-empty
                    // link throws and ends in the catch.
                    if (!string.IsNullOrEmpty(sender.ZatcaLink))
                    {
                        mainBill.ZatcaUrl = new Uri(sender.ZatcaLink);
                    }
                    mainBill.BinarySecurityToken = sender.binarySecurityToken;
                    mainBill.Secret = sender.secret;
                    // A fresh GUID is made on every call, so sending the same template twice gives
                    // two different UUIDs.
                    mainBill.UUid = Guid.NewGuid().ToString();
                    mainBill.EInvoicePath = sender.EInvoicePath;
                    // The taxable amount is the net total minus the tax: a net total of 115 with
                    // tax of 15 gives 100.
                    mainBill.TaxTotal = new InvoiceTaxTotal(
                        sender.InvoiceTaxTotal,
                        sender.InvoiceTotalNet - sender.InvoiceTaxTotal,
                        decimal.Zero, decimal.Zero
                    );
                    List<InvoiceTaxSubtotal> taxSubtotals = new List<InvoiceTaxSubtotal>();
                    // Tax above zero selects 15 percent, category "S" and empty exemption fields.
                    // Zero or negative tax selects 0 percent, category "Z" and the "VATEX-SA-HEA"
                    // reason code with its text.
                    decimal vat = sender.InvoiceTaxTotal > 0 ? 15 : 0;
                    string category = sender.InvoiceTaxTotal > 0 ? "S" : "Z";
                    string ExemptionReasonCode = sender.InvoiceTaxTotal > 0 ? "" : "VATEX-SA-HEA";
                    taxSubtotals.Add(
                        new InvoiceTaxSubtotal(
                            taxAmount: sender.InvoiceTaxTotal,
                            taxableAmount: sender.InvoiceTotalNet - sender.InvoiceTaxTotal,
                            vatPercent: vat,
                            taxCategoryId: category,
                            taxExemptionReasonCode: ExemptionReasonCode,
                            taxExemptionReason: sender.InvoiceTaxTotal > 0 ? "" : "Private healthcare to citizen"
                        )
                    );
                    mainBill.TaxTotal.TaxSubtotal = taxSubtotals;
                    mainBill.Customer = new Supplier(
                        "CRN", sender.CustomerCode, sender.CustomerAddress, sender.CustomerBuildingNo,
                        sender.CustomerCity, sender.CustomerVAT_Id, sender.custName, sender.CustomerPostalCode, "2223", sender.CustomerCity);
                    mainBill.Supplier = new Supplier(
                        "CRN",
                        sender.SupplierVat_no,
                        sender.SupplierAddress,
                        sender.SupplierBuildingNo,
                        sender.SupplierCity,
                        sender.SupplierVat_no,
                        sender.SupplierName,
                        sender.SupplierPostalCode, "2223", sender.SupplierCity
                    );
                    if (sender.TransactionType == 381)
                    {
                        mainBill.InstructionNote = "Credit note for " + sender.custName;
                    }
                    // Line identifiers count from "1" in the order of customClassList.
                    int index = 1;
                    mainBill.InvoiceLines = new List<InvoiceLineData>();
                    foreach (InvoiceD item in sender.customClassList)
                    {
                        // Lines without a tax category default to "S".
                        var tax_category = string.IsNullOrEmpty(item.TaxCategory) ? "S" : item.TaxCategory;
                        if (tax_category == "Z")
                        {
                            // Once any line has category "Z", the customer's SchemeID becomes
                            // "NAT" for the whole invoice, and later lines don't reset it.
                            mainBill.Customer.SchemeID = "NAT";
                        }
                        // Quantity is parsed with the current culture, like the other fields.
                        decimal quantity = decimal.Parse(item.Quantity, System.Globalization.CultureInfo.CurrentCulture);
                        // The line amount is price times quantity before discount, so price 10 and
                        // quantity 3 give 30. Any unparseable numeric string throws, and the whole
                        // invoice goes to the catch.
                        mainBill.InvoiceLines.Add(new InvoiceLineData(
                            index.ToString(),
                            quantity,
                            decimal.Parse(item.ItemPrice) * decimal.Parse(item.Quantity),
                            decimal.Parse(item.TaxAmount),
                            decimal.Parse(item.TotalNet),
                            item.ItemName, decimal.Parse(item.ItemPrice),
                            decimal.Parse(item.PercentageTax), tax_category,
                            decimal.Parse(item.DiscountedMoney)
                        ));
                        index++;
                    }
                    result = SaudiElectronicBillController.calldeveloperportalcompliance(mainBill);
                }
                catch (Exception ex)
                {
                    // The error comes back as a string, so callers must tell this text apart from
                    // a successful result.
                    result = ex.ToString();
                }
            }

            return result;
        }
    }
}
