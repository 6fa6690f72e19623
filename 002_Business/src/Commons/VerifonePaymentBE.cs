/*
 * Sends an invoice's net total to a Verifone payment machine and returns the machine's response.
 */
using Data;
using Data.VO.Accounts;
using Data.VO.Store;
using System;
using Data.CommonMethods;
using VD = VeriFonePayment;
namespace Business.Commons
{
    public class VerifonePaymentBE
    {
        /// <summary>
        /// The invoice code makes each transaction unique. The amount is rounded to
        /// AppBaseEntity.Fraction decimals, so 10.456 becomes 10.46 when Fraction is 2.
        /// </summary>
        public VD.PaymentResponse Pay(ref InvoiceVO invoice, PaymentMachine paymentMachine)
        {
            var paymentCall = new VD.PaymentCall();
            // pass the invoice code to make every transaction of verifone unique
            var Res=  paymentCall.PaymentResponse(invoice.Code, Math.Round(invoice.InvoiceTotalNet, AppBaseEntity.Fraction), paymentMachine);
           
            return Res;
        }
    }
}
