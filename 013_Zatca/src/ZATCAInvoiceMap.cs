/*
 * Copies a store invoice into a ZATCA invoice template, passes it to
 * GeneralCreateXmlAndSend.CreateXmlInvoiceAndSend, and writes the returned chain hash, QR,
 * counter, error text and statuses back onto the same invoice. The company, customer and line
 * items supply the template's fields. NormalizeBase64 prepares the certificate text before it is
 * handed on.
 */
using Data.VO.Store;
using System;
using System.Text;

namespace Zatca;

public class ZATCAInvoiceMap
{
    public void Map(ref InvoiceVO invoice)
    {

        Zatca.Entity.InvoiceTemplate zATCAInvoice = new Zatca.Entity.InvoiceTemplate();

        zATCAInvoice.Code = invoice.Code;
        // An empty or null PihZATCA leaves LastInvoicePIH at whatever default InvoiceTemplate
        // gives it.
        if (!string.IsNullOrEmpty(invoice.PihZATCA))
        {
            zATCAInvoice.LastInvoicePIH = invoice.PihZATCA;

        }
        zATCAInvoice.Icv = Convert.ToString(invoice.ICV);
        zATCAInvoice.InvoiceDate = invoice.InvoiceDate;
        // invoice.Company is read here without a null check, so Map needs a company set on every
        // invoice.
        zATCAInvoice.CertificateContent = NormalizeBase64(invoice.Company.CertificateContent);
        zATCAInvoice.PrivateKey = invoice.Company.PrivateKey;
        zATCAInvoice.ZatcaLink = invoice.Company.ZatcaLink;
        zATCAInvoice.binarySecurityToken = invoice.Company.BinarySecurityToken;
        zATCAInvoice.secret = invoice.Company.Secret;
        zATCAInvoice.InvoiceTaxTotal = invoice.InvoiceTaxTotal;
        // Only return sales set TransactionType; every other kind keeps the template's default.
        if (invoice.Kind == InvoiceVO.Kinds.ReturnSale)
        {
            zATCAInvoice.TransactionType = 381;
        }
        zATCAInvoice.InvoiceTotalNet = invoice.InvoiceTotalNet;
        zATCAInvoice.EInvoicePath = invoice.Company?.EInvoicePath;


        // Without a customer, all customer fields stay at their template defaults.
        if (invoice.CustomerSupplier != null)
        {
            zATCAInvoice.CustomerCode = invoice.CustomerSupplier.Code;
            zATCAInvoice.CustomerIdNumber = invoice.CustomerSupplier.IdNumber;
            zATCAInvoice.CustomerAddress = invoice.CustomerSupplier.WorkAdrees;
            zATCAInvoice.CustomerBuildingNo = invoice.CustomerSupplier.ResidencyNumber;
            zATCAInvoice.CustomerCity = invoice.CustomerSupplier.WorkAdrees;
            zATCAInvoice.CustomerVAT_Id = invoice.CustomerSupplier.TaxNumber;
            zATCAInvoice.custName = Convert.ToString(invoice.CustomerSupplier.Name);
            zATCAInvoice.CustomerPostalCode = invoice.CustomerSupplier.PostCode;
        }
        zATCAInvoice.SupplierAddress = invoice.Company.Address;
        zATCAInvoice.SupplierName = invoice.Company.Name;
        zATCAInvoice.SupplierVat_no = invoice.Company.VatRegNo;


        // A null item list leaves customClassList unset, while an empty list yields an empty one.
        if (invoice.InvoiceItems != null)
        {
            zATCAInvoice.customClassList = new System.Collections.Generic.List<Zatca.Entity.InvoiceD>();

            foreach (var invoiceItem in invoice.InvoiceItems)
            {
                Entity.InvoiceD invoiceD=new Zatca.Entity.InvoiceD();
                invoiceD.Quantity = Convert.ToString(invoiceItem.Quantity);
                invoiceD.ItemPrice = Convert.ToString(invoiceItem.ItemPrice);
                invoiceD.TaxAmount = Convert.ToString(invoiceItem.TaxAmount);
                invoiceD.TotalNet = Convert.ToString(invoiceItem.TotalNet);
                // Each line item must carry an Item, since its name is read directly.
                invoiceD.ItemName = invoiceItem.Item.Name;
                invoiceD.PercentageTax = Convert.ToString(invoiceItem.PercentageTax);
                // A line with no Tax keeps the template's default TaxCategory.
                if (invoiceItem.Tax != null)
                {
                    invoiceD.TaxCategory = invoiceItem.Tax.TaxCategory;
                }
                invoiceD.DiscountedMoney = Convert.ToString(invoiceItem.DiscountedMoney);
                zATCAInvoice.customClassList.Add(invoiceD);
            }
        }



        var result = GeneralCreateXmlAndSend.CreateXmlInvoiceAndSend(zATCAInvoice);

        // A null result leaves the invoice exactly as it was before the call.
        if (result != null)
        {
            invoice.PihZATCA = result.Pih;
            invoice.TaxQR = result.QR;
            invoice.ICV = Convert.ToInt32(result.ICV);
            invoice.ErrorMessageZATCA = result.ErrorMsg;


            // Statuses are copied only when a clearance response came back, and the validation
            // status also needs validationResults.
            if (result.clearanceResponse != null)
            {


                invoice.ReportingStatusZATCA = result.clearanceResponse.reportingStatus;

                if (result.clearanceResponse != null && result.clearanceResponse.validationResults != null)
                {

                    invoice.ValidationResultsStatusZATCA = result.clearanceResponse.validationResults.status;


                }

            }
        }
    }


    private static string NormalizeBase64(string value)
    {
        // Null, empty or whitespace input is returned untouched and is not trimmed.
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        value = value.Trim();
        // Already base64 text.
        if (!value.StartsWith("TUlJ", StringComparison.Ordinal))
        {
            return value;
        }

        // Decoded text replaces the input only when it begins with "MII". Invalid base64 or any
        // other decoded prefix returns the trimmed value, so " abc " comes back as "abc".
        try
        {
            var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(value));
            if (decoded.StartsWith("MII", StringComparison.Ordinal))
            {
                return decoded;
            }
        }
        catch (FormatException)
        {
            // Not valid base64, use original value.
        }

        return value;
    }

}
