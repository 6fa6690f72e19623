/*
 * Payment means with explicit numeric codes, so casting BankCard to int gives 48 and
 * MutuallyDefined gives 999.
 */
namespace Business.UAETax.MimeRia.Models;


public enum PaymentTypes
{
    InCash = 10,
    Cheque = 20,
    CreditTransfer = 30,
    DebitTransfer = 31,
    PaymentToBankAccount = 42,
    BankCard = 48,
    DirectDebit = 49,
    PaymentByPostgiro = 50,
    PromissoryNote = 60,
    ClearingBetweenPartners = 97,
    MutuallyDefined = 999
}
