/*
 * Sends one branch's sales invoices to the MimeRia service and turns every outcome into a result
 * object instead of an exception. Each public operation first calls EnsureTokenAsync, which
 * returns the bearer token cached in _accessToken or calls AuthenticateAsync to fetch and store
 * one. An empty token ends the operation with a failed result. Validation and both submission
 * methods build the same UAEP1_SaleInvoice body through BuildSaleInvoiceRequest, adding the
 * current financial year read from FinancialYearDAO. Replies are deserialized into typed models or
 * classified by MapInvoiceResponse, and exceptions are caught in every public method.
 */
using Business.UAETax.Interfaces;
using Business.UAETax.MimeRia.Models;
using Data.DAO.Settings;
using Data.Services.Common;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.VO.Store;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using static Data.VO.Store.InvoiceVO;
using PaymentTypes = Business.UAETax.MimeRia.Models.PaymentTypes;

namespace Business.UAETax.MimeRia
{
    /// <summary>
    /// Connects one branch's sales invoices to the MimeRia e-invoicing service: token,
    /// validation, submission, status and cancellation, with failures returned as result objects
    /// rather than thrown.
    /// </summary>
    public class MimeRiaProvider : IUAETaxProvider
    {
        /// <summary>
        /// Shared instance built without a token. It sends the status GET and the validation POST
        /// and deserializes most replies; the other calls create their own HttpService.
        /// </summary>
        HttpService _httpService = new HttpService();
        /// <summary>
        /// Reports MimeRia as the provider kind this class implements.
        /// </summary>
        public BranchVO.Providers Provider => BranchVO.Providers.MimeRia;

        /// <summary>
        /// Used when the constructor gets no base URL. It ends with a slash, so the relative
        /// endpoint paths below can be appended directly.
        /// </summary>
        private const string DefaultBaseUrl = "https://uae-e-invoicing-test.azurewebsites.net/api/v1/ae/";

        /// <summary>
        /// Relative paths are concatenated onto _baseUrl with no separator, so none of them starts
        /// with a slash.
        /// </summary>
        private const string TokenEndpoint = "auth/token/outbound";
        private const string StatusEndpoint = "invoices/status";
        private const string CancelEndpoint = "invoices/cancel";

        private const string Validation = "outbound/validate";

        private const string InvoicesEndpoint = "invoices";
        private const string SaleInvoice = "outbound";
        /// <summary>
        /// Always ends with exactly one slash, whether it is the default or passed in.
        /// </summary>
        private readonly string _baseUrl;

        // Bearer token is fetched on demand, then cached for the provider instance.
        private string _accessToken;

        /// <summary>
        /// A null or blank baseUrl selects DefaultBaseUrl.
        /// </summary>
        public MimeRiaProvider(string baseUrl = null)
        {
            // TrimEnd removes every trailing slash before one is added back, so "x/v1//" becomes
            // "x/v1/" and "x/v1" becomes "x/v1/".
            _baseUrl = string.IsNullOrWhiteSpace(baseUrl) ? DefaultBaseUrl : baseUrl.TrimEnd('/') + "/";
            
        }

        /// <summary>
        /// Posts the branch's client id, secret and UUID to the token endpoint. On success it
        /// stores the returned token in _accessToken and returns the result. A non-success HTTP
        /// status returns null, which EnsureTokenAsync reads as no token. Any exception, including
        /// a null branch, returns a result with Success false and the exception message.
        /// </summary>
        public async Task<IUAEInvoicingTokenResult> AuthenticateAsync(BranchVO branch)
        {
            try
            {
                var request = new UAEInvoicingTokenRequest
                {
                    clientId = branch.clientId,
                    clientSecret = branch.ClientSecret,
                    clientUUID = branch.ClientUUID
                };

                HttpService httpService = new();
                var httpResponse = await httpService.PostAsync(
                    $"{_baseUrl}{TokenEndpoint}",
                    request);

                var raw = await httpResponse.Content.ReadAsStringAsync();

                // The error body is deserialized, but the caller only receives null on this path.
                if (!httpResponse.IsSuccessStatusCode)
                {
                    var apiError = httpService.Deserialize<UAEError>(raw);
                    return null;
                }

                var result = httpService.Deserialize<UAEInvoicingTokenResult>(raw);

                // The token is cached whether or not the result's Success is set. After that,
                // EnsureTokenAsync returns any non-empty cached value without further checks.
                _accessToken = result?.Token;
                return result;
            }
            catch (Exception ex)
            {
                return new UAEInvoicingTokenResult
                {
                    Success = false,
                    Error = ex.Message
                };
            }
        }

        /// <summary>
        /// Posts the invoice body to the outbound endpoint with a Bearer header and deserializes
        /// the reply into UAEP1_SaleInvoiceResponce. If authentication fails, the exception thrown
        /// here ends in the catch, so the caller gets Success false and the message.
        /// </summary>
        public async Task<IUAESaleInvoiceResponce> SubmitSaleInvoice(BranchVO branch, InvoiceVO invoice)
        {
            try
            {
                var token = await EnsureTokenAsync(branch);
                if (string.IsNullOrEmpty(token))
                    throw new InvalidOperationException(
                        "Authentication failed: Unable to acquire a valid authentication token. " +
                        "Please verify that the Client ID, Client Secret, and Client UUID are " +
                        "properly configured for the current branch.");

                // The financial year is read on every call. Its start and end become
                // InvoiceStartDate and InvoiceEndDate, and a null year leaves both null.
                var request = BuildSaleInvoiceRequest(branch, invoice, await new FinancialYearDAO().GetCurrentFinancialYear());
                HttpService httpService = new(token);
                var httpResponse = await httpService.PostAsync(
                    $"{_baseUrl}{SaleInvoice}",
                    request, new AuthenticationHeaderValue("Bearer", token));


                var raw = await httpResponse.Content.ReadAsStringAsync();

                // The HTTP status is not inspected, so an error body is deserialized the same way
                // and fills only the properties it matches.
                var result = _httpService.Deserialize<UAEP1_SaleInvoiceResponce>((raw));

                return result;
            }
            catch (Exception ex)
            {
                var result = new UAEP1_SaleInvoiceResponce
                {
                    Success = false,
                    Message = ex.Message
                };
                return result;
            }
        }
        /// <summary>
        /// Issues a GET to the outbound path followed by the invoice Guid and deserializes the
        /// reply into the status model. Any failure, including authentication, returns Success
        /// false with Data null, and the exception text is not kept.
        /// </summary>
        public async Task<IUAEInvoiceStatusResponse> GetInvoiceStatusAsync(BranchVO branch, Guid invoiceId)
        {
            try
            {
                var token = await EnsureTokenAsync(branch);
                if (string.IsNullOrEmpty(token))
                    throw new InvalidOperationException(
                        "Authentication failed - check clientId / ClientSecret / ClientUUID in the branch.");
                // The Guid is formatted in its default hyphenated form, giving base + "outbound/"
                // + the Guid.
                var url = _baseUrl + SaleInvoice + $"/{invoiceId}";
                var response = await _httpService.GetAsync(url, new AuthenticationHeaderValue("Bearer", token));
                var raw = await response.Content.ReadAsStringAsync();

                return _httpService.Deserialize<UAEP1_InvoiceStatusResponse>((raw));
            }
            catch (Exception)
            {
                var result = new UAEP1_InvoiceStatusResponse
                {
                    Success = false,
                };
                return result;
            }
        }
        /// <summary>
        /// Posts the invoice id, a fixed type code and a fixed reason to the cancel endpoint.
        /// PostModelAsync returns the reply as a string, which MapInvoiceResponse classifies. An
        /// authentication failure returns Failed directly instead of throwing.
        /// </summary>
        public async Task<IUAEInvoicingResult> CancelInvoiceAsync(BranchVO branch, string invoiceId)
        {
            try
            {
                var token = await EnsureTokenAsync(branch);
                if (string.IsNullOrEmpty(token))
                    return Failed("Authentication failed - check clientId / ClientSecret / ClientUUID in the branch.");

                var body = new { invoiceId = invoiceId, typeCode = "381", reason = "Cancellation by issuer" };
                var httpService = new HttpService(token);
                var response = await httpService.PostModelAsync(
                    $"{_baseUrl}{CancelEndpoint}",
                    body);
                return MapInvoiceResponse(response, true);
            }
            catch (Exception ex)
            {
                return Failed(ex.Message);
            }
        }


        // Pre-validates an invoice against MimeRia rules before it is submitted.
        public async Task<IUAEValidateResponse> ValidateInvoiceAsync(BranchVO branch, InvoiceVO invoice)
        {
            try
            {
                // The throw stays inside the try, so a null invoice becomes Validated false with
                // this message rather than an exception.
                if (invoice == null)
                    throw new ArgumentNullException(nameof(invoice), "The specified invoice cannot be null. Please provide a valid invoice object to proceed.");

                var token = await EnsureTokenAsync(branch);
                if (string.IsNullOrEmpty(token))
                    throw new InvalidOperationException(
                        "Authentication failed: Unable to retrieve a valid access token. " +
                        "Please verify the Client ID, Client Secret, and Client UUID configured for this branch.");

                // This is the same body that submission sends, posted to the validate endpoint
                // instead.
                var request = BuildSaleInvoiceRequest(branch, invoice, await new FinancialYearDAO().GetCurrentFinancialYear());
                var httpResponse = await _httpService.PostAsync(
                    $"{_baseUrl}{Validation}",
                    request,
                    new AuthenticationHeaderValue("Bearer", token));
                var raw = await httpResponse.Content.ReadAsStringAsync();
                // The reply is deserialized regardless of HTTP status.
                return _httpService.Deserialize<UAEP1_ValidateResponse>((raw));
            }
            catch (Exception ex)
            {
                var result = new UAEP1_ValidateResponse
                {
                    Validated = false,
                    Error = ex.Message
                };
                return result;
            }
        }

        /// <summary>
        /// Posts the same body as SubmitSaleInvoice, but to the invoices endpoint, and reports the
        /// outcome through MapInvoiceResponse. A null invoice returns Failed before any token
        /// request is made.
        /// </summary>
        public async Task<IUAEInvoicingResult> SubmitSaleInvoiceAsync(BranchVO branch, InvoiceVO invoice)
        {
            try
            {
                if (invoice == null) return Failed("Sale invoice is required.");
                var token = await EnsureTokenAsync(branch);
                if (string.IsNullOrEmpty(token))
                    return Failed("Authentication failed - check clientId / ClientSecret / ClientUUID in the branch.");

                var request = BuildSaleInvoiceRequest(branch, invoice, await new FinancialYearDAO().GetCurrentFinancialYear());
                HttpService httpService = new(token);
                var response = await httpService.PostModelAsync(
                    $"{_baseUrl}{InvoicesEndpoint}",
                    request);
                return MapInvoiceResponse(response, true);
            }
            catch (Exception ex)
            {
                return Failed(ex.Message);
            }
        }

        /// <summary>
        /// Callers treat a null or empty return as an authentication failure. A fresh result counts
        /// only when it is non-null and Success is true. Nothing in this class clears _accessToken,
        /// so once a token is cached it is reused for the instance's lifetime.
        /// </summary>
        private async Task<string> EnsureTokenAsync(BranchVO branch)
        {
            if (!string.IsNullOrEmpty(_accessToken)) return _accessToken;
            var tokenResult = await AuthenticateAsync(branch);
            return tokenResult != null && tokenResult.Success ? tokenResult.Token : null;
        }

        // --- builders ---------------------------------------------------------
        // Required by UAE: invoiceNo, documentType, transactionType, documentDate,
        // paymentType, paymentDueDate, currency, currencyExchangeRate.
        private static UAEValidationRequest BuildValidationRequest(BranchVO branch, InvoiceVO invoice)
        {
            // A blank Code falls back to the invoice Id, a blank VatRegNo falls back to the branch
            // name, and a missing currency falls back to "AED". A missing customer gives an empty
            // BuyerTaxId.
            var customer = invoice.CustomerSupplier;
            return new UAEValidationRequest
            {
                InvoiceId = !string.IsNullOrWhiteSpace(invoice.Code) ? invoice.Code : invoice.Id.ToString(),
                TaxpayerId = string.IsNullOrWhiteSpace(branch.VatRegNo) ? branch.Name : branch.VatRegNo,
                BuyerTaxId = customer?.TaxNumber ?? string.Empty,
                IssueDate = invoice.InvoiceDate,
                TotalAmount = invoice.InvoiceTotalNet,
                Currency = invoice.Currency?.Code ?? "AED"
            };
        }

        /// <summary>
        /// Builds the body for validation and both submission paths. InvoiceNo falls back to
        /// Id.ToString() when Code is blank. Due and financial-year dates are preformatted as
        /// month/day/year strings, and PaymentTypeEnum comes from MapPaymentType. Customer
        /// registration, address, account and card fields fall back to fixed placeholder values
        /// when the customer data is empty.
        /// </summary>
        private static UAEP1_SaleInvoice BuildSaleInvoiceRequest(
            BranchVO branch,
            InvoiceVO invoice, FinancialYearVO financialYear)
        {
            // Invoice items with a null Item are skipped. For each kept line, VatCategory defaults
            // to "S" and UnitOfMeasure to "H87" when empty. Both TypeOfGoodsOrServices and
            // ItemClassificationIdentifier are "Good" when ItemClass.StockEffect is true and
            // "Service" otherwise.
            return new UAEP1_SaleInvoice
            {
                InvoiceNo = !string.IsNullOrWhiteSpace(invoice.Code) ? invoice.Code : invoice.Id.ToString(),
                DocumentType = "380",
                DocumentDate = invoice.InvoiceDate,
                InvoiceStartDate = financialYear?.FinancialYearStart.ToString("MM/dd/yyyy"),
                InvoiceEndDate = financialYear?.FinancialYearEnd.ToString("MM/dd/yyyy"),
                TransactionType = "00000000",
                PaymentTypeEnum = MapPaymentType(invoice.Type),
                PaymentDueDate = invoice.DueDate.ToString("MM/dd/yyyy"),
                Currency = invoice.Currency?.CurrencyIsoCode ?? "AED",
                CurrencyExchangeRate = invoice.Currency.Price,
                CustomerName = invoice.ClientName,
                CustomerCountry = "AE",
                CustomerCity = "Dubai",
                CustomerTRN = invoice.CustomerSupplier?.TaxNumber,
                TaxScheme = "VAT",
                RegistrationNo = string.IsNullOrEmpty(invoice.CustomerSupplier?.TaxNumber) ? "TL-123456" : invoice.CustomerSupplier?.TaxNumber,
                RegistrationType = Business.UAETax.MimeRia.Models.RegistrationType.TL,
                ElectronicId = "1040193425",
                CustomerState = "DXB",
                CustomerAddress = string.IsNullOrEmpty(invoice.CustomerSupplier?.WorkAdrees) ? "DXB, Dubai, AE" : invoice.CustomerSupplier?.WorkAdrees,
                InvoiceNote = invoice.Note,
                InvoiceLines = invoice.InvoiceItems
                    .Where(x => x.Item != null).Select(x => new InvoiceLine
                    {
                        ItemName = x.Item.Name,
                        ItemType = "Goods",
                        VatCategory = string.IsNullOrEmpty(x.Tax.TaxCategory) ? "S" : x.Tax.TaxCategory,
                        TypeOfGoodsOrServices = x.Item.ItemClass.StockEffect ? "Good" : "Service",
                        UnitPrice = x.ItemPrice,
                        UnitOfMeasure = string.IsNullOrEmpty(x.Unit.ISOCode) ? "H87" : x.Unit.ISOCode,
                        Quantity = x.Quantity,
                        LineDiscount = x.DiscountedMoney,
                        ItemClassificationIdentifier = x.Item.ItemClass.StockEffect ? "Good" : "Service"
                    })
                    .ToList(),

                PaymentAccountNo = invoice.CustomerSupplier?.Account?.AccountCode ?? "0000000000",
                PaymentAccountName = invoice.CustomerSupplier?.Account?.Name ?? "Brilliant ERP",
                PaymentServiceProvider = "Brilliant ERP",
                PaymentCardNo = string.IsNullOrEmpty(invoice.CustomerSupplier?.IBAN) ? "0000000000" : invoice.CustomerSupplier?.IBAN
            };
        }

        // --- payment type mapping ---------------------------------------------
        // The shared InvoiceVO.InvoiceTypes enum has Cash, Credit and CreditCard among others.
        // Map it to the UAE provider payment type codes.
        private static PaymentTypes MapPaymentType(InvoiceTypes invoiceType)
            => invoiceType switch
            {
                InvoiceTypes.Cash => PaymentTypes.InCash,
                InvoiceTypes.Credit => PaymentTypes.CreditTransfer,
                InvoiceTypes.CreditCard => PaymentTypes.BankCard,
                _ => PaymentTypes.InCash
            };

        // --- response mapping -------------------------------------------------
        private static UAEInvoicingResult MapInvoiceResponse(string raw, bool okOnParse)
        {
            // Any exception, such as malformed JSON, becomes Success false with the parser
            // message, and raw is kept.
            try
            {
                // Case-insensitive matching lets keys like "ReferenceId" or "REFERENCEID" fill the
                // lowercase properties of UAEInvoiceApiResponse.
                var jsonSerializerOptions = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                };
                var parsed = System.Text.Json.JsonSerializer.Deserialize<UAEInvoiceApiResponse>(raw, jsonSerializerOptions);
                // A JSON literal null deserializes to null and lands here.
                if (parsed == null) return new UAEInvoicingResult { Success = false, RawResponse = raw, Error = "Unreadable provider response." };

                // Any non-blank error or message counts as failure. {"id":"A1","status":"ok"}
                // gives Success true, while {"id":"A1","message":"done"} gives Success false.
                var hasError = !string.IsNullOrWhiteSpace(parsed.error) || !string.IsNullOrWhiteSpace(parsed.message);
                // ReferenceId prefers referenceId over id. ErrorCode prefers code over error, and
                // Error prefers message over error. For {"error":"E1"}, both ErrorCode and Error
                // are "E1".
                return new UAEInvoicingResult
                {
                    Success = !hasError,
                    ReferenceId = parsed.referenceId ?? parsed.id,
                    Status = parsed.status,
                    ErrorCode = parsed.code ?? parsed.error,
                    Error = parsed.message ?? parsed.error,
                    RawResponse = raw
                };
            }
            catch (Exception ex) { return new UAEInvoicingResult { Success = false, RawResponse = raw, Error = ex.Message }; }
        }

        /// <summary>
        /// Sets only Success and Error, so RawResponse, ReferenceId and Status stay at their
        /// defaults.
        /// </summary>
        private static UAEInvoicingResult Failed(string error) =>
            new UAEInvoicingResult { Success = false, Error = error };

        /// <summary>
        /// Property names are the token reply's JSON keys as they stand.
        /// </summary>
        private class UAETokenApiResponse
        {
            public string access_token { get; set; }
            public string token_type { get; set; }
            public int? expires_in { get; set; }
            public string scope { get; set; }
            public string error { get; set; }
            public string error_description { get; set; }
        }

        /// <summary>
        /// Holds the fields MapInvoiceResponse reads from a submission or cancellation reply.
        /// </summary>
        private class UAEInvoiceApiResponse
        {
            public string id { get; set; }
            public string referenceId { get; set; }
            public string status { get; set; }
            public string code { get; set; }
            public string error { get; set; }
            public string message { get; set; }
        }
    }
}
