/*
 * Turns store invoices into pharmacy drug-tracking payloads (ProductRSD) and serializes them with
 * Newtonsoft.Json, and looks up error descriptions in a local JSON file. Each public Pharmacy*
 * method first loads the branch pharmacy settings into a shared field, then acts only when the
 * invoice has no RSDNotificationId and both auto-post and integration are switched on. A private
 * converter picks the invoice lines that carry an expiry record, trims each GTIN according to the
 * settings, and returns null when no line qualifies. RSDPost reloads a batch of invoices, sends
 * each one down the sale path, and saves any RSDNotificationId it finds.
 */
using Data;
using Data.DAO.Store;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Data.VO.Store;
using Data.VO.SaudiRSD;


namespace Business.SaudiRSD
{
    public class PharmacyRsdBE
    {
  
       
        /// <summary>
        /// Written at the start of every public Pharmacy* method and read by the converters and
        /// GTIN_Trim, so those private methods depend on one of the public methods having loaded it
        /// first.
        /// </summary>
        Data.VO.Commons.BranchVO _pharmacySetting;

        public async Task PharmacySale(InvoiceVO invoice)
        {

            _pharmacySetting = await new Data.DAO.Commons.BranchDAO().GetPharmacySetting();
            if (_pharmacySetting == null)
            {
                // A missing setting is an error on the sale path, so RSDPost stops at the first
                // invoice that reaches this point.
                throw new BEException("Pharmacy Setting Not Found, please go the Company Branch and set it up",
                    BEException.MessageNumber.NotExsistInProperty);
            }

            // An invoice that already has a notification id is skipped, so it is not converted
            // again.
            if ((string.IsNullOrEmpty(invoice.RSDNotificationId)) && _pharmacySetting.PharamcyAutoPost && _pharmacySetting.PharmacyIntegrationEnable)
            {
                ProductRSD product = convertInvoiceSaleToRSD(invoice);
                // Null means no invoice line had an outgoing expiry record, so there is nothing to
                // serialize.
                if (product == null)
                    return;
                string prodstring = JsonConvert.SerializeObject(product);
            }
        }

        public async Task PharmacyReturnSale(InvoiceVO invoice)
        {
            _pharmacySetting = await new Data.DAO.Commons.BranchDAO().GetPharmacySetting();


            if ((string.IsNullOrEmpty(invoice.RSDNotificationId)) && _pharmacySetting.PharamcyAutoPost && _pharmacySetting.PharmacyIntegrationEnable)
            {
                ProductRSD product = convertInvoiceSaleReturnToRSD(invoice);
                if (product == null)
                    return;
                string prodstring = JsonConvert.SerializeObject(product);
            }
        }

        public async Task PharmacyPurchase(InvoiceVO invoice)
        {

            _pharmacySetting = await new Data.DAO.Commons.BranchDAO().GetPharmacySetting();
            // Unlike the sale path, a missing setting here ends the call quietly instead of
            // throwing.
            if (_pharmacySetting == null) { return; }
            if ((string.IsNullOrEmpty(invoice.RSDNotificationId)) && _pharmacySetting.PharamcyAutoPost && _pharmacySetting.PharmacyIntegrationEnable)
            {
                Data.VO.SaudiRSD.ProductRSD product = convertInvoicePurchaseToRSD(invoice);
                if (product == null)
                    return;

                string prodstring = JsonConvert.SerializeObject(product);
                // Deserializing without a target type gives an untyped Json.NET object tree, not a
                // ProductRSD.
                object conver = JsonConvert.DeserializeObject(prodstring);
            }

        }

        public async Task PharmacyPurchaseReturn(InvoiceVO invoice)
        {
            _pharmacySetting = await new Data.DAO.Commons.BranchDAO().GetPharmacySetting();
            if ((string.IsNullOrEmpty(invoice.RSDNotificationId)) && _pharmacySetting.PharamcyAutoPost && _pharmacySetting.PharmacyIntegrationEnable)
            {
                Data.VO.SaudiRSD.ProductRSD product = convertInvoicePurchaseReturnToRSD(invoice);
                if (product == null)
                    return;
                string prodstring = JsonConvert.SerializeObject(product);
                object conver = JsonConvert.DeserializeObject(prodstring);
            }
        }

        public async Task PharmacyTransfer(InvoiceVO invoice)
        {

           
            _pharmacySetting = await new Data.DAO.Commons.BranchDAO().GetPharmacySetting();
            if ((string.IsNullOrEmpty(invoice.RSDNotificationId)) && _pharmacySetting.PharamcyAutoPost && _pharmacySetting.PharmacyIntegrationEnable)
            {
                // Transfers use the purchase mapping, so lines are selected by their incoming
                // expiry record.
                Data.VO.SaudiRSD.ProductRSD product = convertInvoicePurchaseToRSD(invoice);
                if (product == null)
                    return;
                string prodstring = JsonConvert.SerializeObject(product);
                object conver = JsonConvert.DeserializeObject(prodstring);
            }

        }

        public async Task PharmacyCancelTransfer(InvoiceVO invoice)
        {
            _pharmacySetting = await new Data.DAO.Commons.BranchDAO().GetPharmacySetting();
            if ((string.IsNullOrEmpty(invoice.RSDNotificationId)) && _pharmacySetting.PharamcyAutoPost && _pharmacySetting.PharmacyIntegrationEnable)
            {
                Data.VO.SaudiRSD.ProductRSD product = convertInvoicePurchaseToRSD(invoice);
                if (product == null)
                    return;
                string prodstring = JsonConvert.SerializeObject(product);
                object conver = JsonConvert.DeserializeObject(prodstring);
            }
        }

        /// <summary>
        /// Compares each entry's CODE, as a string, with error.Message and takes the second
        /// DESCRIPTION of that entry, so the last matching entry wins. It returns an empty string
        /// when nothing matches and null when the file could not be read.
        /// </summary>
        public string ReturngetErrorMsg(dynamic error)
        {
            var errorjson = GetErrorsMsg();
            string err = "";
            if (errorjson== null)
                    return null;
            for (int i = 0; i < errorjson.Count; i++)
            {
                if (errorjson[i].CODE.ToString() == error.Message)
                    err = errorjson[i].ERRORCODEDESC[1].DESCRIPTION;
            }
            return err;

        }

        public List<RsdItem> GetErrorsMsg()
        {
            try
            {
                // The relative path is resolved against the process's current working directory,
                // not the assembly folder.
                using (StreamReader r = new StreamReader(@"./ErrorCodes.json"))
                {
                    var json = r.ReadToEnd();
                    return JsonConvert.DeserializeObject<List<RsdItem>>(json);
                }
            }
            catch (Exception ex)
            {
                // Any failure to read or parse the file becomes null, which callers must treat as
                // "no error table".
                return null;
            }
        }
        /// <summary>
        /// Sale mapping: only lines with ItemExpiryDateOut are included. SN comes from Item.Number,
        /// BN is the invoice code, and XD is the outgoing expiry date.
        /// </summary>
        ProductRSD convertInvoiceSaleToRSD(InvoiceVO invoice)
        {
            ProductRSD product = new ProductRSD();
            product.TOGLN = _pharmacySetting.PharamcyGLN;
            product.DOCTORID = null;
            product.PATIENTNATIONALID = null;
            product.PRESCRIPTIONID = invoice.Code;
            // In a custom .NET format string, "/" is replaced by the current culture's date
            // separator, so the text can differ between machines with different cultures.
            product.PRESCRIPTIONDATE = invoice.InvoiceDate.ToString("MM/dd/yyyy");
            foreach (InvoiceItemVO item in invoice.InvoiceItems)
            {
                if (item.ItemExpiryDateOut != null)
                {
                    PRODUCTLIST p = new PRODUCTLIST();
                    p.GTIN = item.Item.Code;
                    GTIN_Trim(ref p);
                    p.SN = item.Item.Number;
                    p.BN = invoice.Code;
                    p.XD = item.ItemExpiryDateOut.ExpiryDateOut.ToString("MM/dd/yyyy");
                    product.PRODUCTLIST.Add(p);
                }
            }
            if (product.PRODUCTLIST.Count == 0)
                return null;
            return product;
        }

        /// <summary>
        /// Cuts the first PharamcyCodeReadFrom characters from the GTIN. With a setting of 2,
        /// "0612345" becomes "12345". A setting of zero or less leaves the code unchanged, and a
        /// code shorter than the count makes String.Remove throw ArgumentOutOfRangeException.
        /// </summary>
        void GTIN_Trim(ref PRODUCTLIST productCurrent)
        {
            if (_pharmacySetting.PharamcyCodeReadFrom > 0)
            {
               productCurrent.GTIN = productCurrent.GTIN.Remove(0, _pharmacySetting.PharamcyCodeReadFrom);

            }
            
        } 
        /// <summary>
        /// Return-sale mapping: lines are selected by ItemExpiryDateIn, DOCTORID is the fixed text
        /// "1", and PRESCRIPTIONDATE is left unset.
        /// </summary>
        ProductRSD convertInvoiceSaleReturnToRSD(InvoiceVO invoice)
        {
            ProductRSD product = new ProductRSD();
            product.TOGLN = _pharmacySetting.PharamcyGLN;
            product.DOCTORID ="1";
            product.PATIENTNATIONALID = null;
            product.PRESCRIPTIONID = invoice.Code;
            foreach (InvoiceItemVO item in invoice.InvoiceItems)
            {
                if (item.ItemExpiryDateIn != null)
                {
                    PRODUCTLIST p = new PRODUCTLIST();
                    p.GTIN = item.Item.Code;
                    GTIN_Trim(ref p);
                    p.SN = item.Item.Number;
                    p.BN = invoice.Code;
                    p.XD = item.ItemExpiryDateIn.ExpiryDate.ToString("MM/dd/yyyy");
                    product.PRODUCTLIST.Add(p);
                }
            }
            if (product.PRODUCTLIST.Count == 0)
                return null;
            return product;
        }

        /// <summary>
        /// Purchase mapping: lines are selected by ItemExpiryDateIn, and SN takes Item.Code rather
        /// than Item.Number, so SN and the untrimmed GTIN share the same source.
        /// </summary>
        ProductRSD convertInvoicePurchaseToRSD(InvoiceVO invoice)
        {
            ProductRSD product = new ProductRSD();
            product.TOGLN = _pharmacySetting.PharamcyGLN;
            product.DOCTORID = null;
            product.PATIENTNATIONALID = null;
            product.PRESCRIPTIONID = invoice.Code;
            product.PRESCRIPTIONDATE = invoice.InvoiceDate.ToString("MM/dd/yyyy");
            foreach (InvoiceItemVO item in invoice.InvoiceItems)
            {
                if (item.ItemExpiryDateIn != null)
                {
                    PRODUCTLIST p = new PRODUCTLIST();
                    p.GTIN = item.Item.Code;
                    GTIN_Trim(ref p);
                    p.SN = item.Item.Code;
                    p.BN = invoice.Code;
                    p.XD = item.ItemExpiryDateIn.ExpiryDate.ToString("MM/dd/yyyy");
                    product.PRODUCTLIST.Add(p);
                }
            }
            if (product.PRODUCTLIST.Count == 0)
                return null;
            return product;
        }


        /// <summary>
        /// Purchase-return mapping: lines are selected by ItemExpiryDateOut, and neither
        /// PRESCRIPTIONID nor PRESCRIPTIONDATE is set.
        /// </summary>
        ProductRSD convertInvoicePurchaseReturnToRSD(InvoiceVO invoice)
        {
            ProductRSD product = new ProductRSD();
            product.TOGLN = _pharmacySetting.PharamcyGLN;
            product.DOCTORID = null;
            product.PATIENTNATIONALID = null;
            foreach (InvoiceItemVO item in invoice.InvoiceItems)
            {
                if (item.ItemExpiryDateOut != null)
                {
                    PRODUCTLIST p = new PRODUCTLIST();
                    p.GTIN = item.Item.Code;
                    GTIN_Trim(ref p);
                    p.SN = item.Item.Code;
                    p.BN = invoice.Code;
                    p.XD = item.ItemExpiryDateOut.ExpiryDateOut.ToString("MM/dd/yyyy");
                    product.PRODUCTLIST.Add(p);
                }
            }
            if (product.PRODUCTLIST.Count == 0)
                return null;
            return product;
        }

        /// <summary>
        /// Invoices are processed one at a time in list order, and each await finishes before the
        /// next one starts. An exception from PharmacySale ends the loop, so the invoices after it
        /// are not processed.
        /// </summary>
        public async Task RSDPost(IList<InvoiceVO> invoices)
        {
            InvoiceDAO dao = new InvoiceDAO();
            for (int i = 0; i < invoices.Count; ++i)
                    {
                // Only the Id of each passed invoice is used; the invoice is loaded again through
                // the RSD-specific query.
                var temp = await dao.GetInvoiceById_ForRSD(invoices[i].Id);
                if (temp != null)

                        {
                    await PharmacySale(temp);
                            // The notification id is written to storage only when it is non-empty,
                            // through a single-column update.
                            if (!string.IsNullOrEmpty(temp.RSDNotificationId))
                            {
                                    await dao.UpdateAsync(temp, nameof(InvoiceVO.RSDNotificationId), temp.RSDNotificationId);
                            }
                        }
                    }

                        }




                    }
    }
