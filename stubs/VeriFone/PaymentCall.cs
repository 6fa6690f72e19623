// Stand-in for the Verifone card terminal's payment library: the device is not attached to this
// machine, so a payment is never approved and the answer says why.
using Data.CommonMethods;

namespace VeriFonePayment
{
    public class PaymentResponse
    {
        public bool IsSuccessful { get; set; }
        public string ResponseMessage { get; set; }
        public string ApprovalCode { get; set; }
        public string CreditCardNumber { get; set; }
    }

    public class PaymentCall
    {
        private PaymentMachine setting;

        public void setVeriPhoneSetting(PaymentMachine paymentMachine)
        {
            setting = paymentMachine;
        }

        /// <summary>Asks the terminal of the machine setting for the amount; declined, as no terminal answers.</summary>
        public PaymentResponse PaymentResponse(string reference, decimal amount, PaymentMachine paymentMachine)
        {
            var machine = paymentMachine ?? setting;
            return new PaymentResponse
            {
                IsSuccessful = false,
                ResponseMessage = $"Payment {reference} of {amount} declined: no Verifone terminal {machine?.TerminalId} is attached on {machine?.PortName}."
            };
        }
    }
}
