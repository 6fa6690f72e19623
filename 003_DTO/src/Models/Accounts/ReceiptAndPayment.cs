/*
 * Names the two directions, Receipt and Payment.
 */
namespace DTO.Models.Accounts
{
    public enum ReceiptAndPayment { Receipt, Payment }
}
