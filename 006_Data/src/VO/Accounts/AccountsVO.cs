/*
 * Declares two enums of the accounts area: ReportTypes, with one member for cost centers and one
 * for projects, and MovementTypes, the document and posting kinds of the ledger, whose members
 * mostly point through attribute keys at description texts in LocalResources.
 */
using Data.VO.Resources;

namespace Data.VO.Accounts
{
    /// <summary>
    /// Neither member sets a value, so CostCenter is 0 and is what an unset ReportTypes field
    /// holds.
    /// </summary>
    public enum ReportTypes
    {
        CostCenter,
        Project
    }
        /// <summary>
        /// The class attribute pairs LocalResources with the DescriptionResourceKey on each member;
        /// the keys reuse the prefixes of the invoice, voucher and order types.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
    public enum MovementTypes
    {
        /// <summary>
        /// Only Sale is numbered explicitly; each later member takes the next integer, so Payment
        /// is 7, Request 22 and SpecialCredit 28, and inserting a member anywhere before the end
        /// renumbers every member after it.
        /// </summary>
        [DescriptionResourceKey("InvoiceVO_Kinds_Sale")]
        Sale=0,
        [DescriptionResourceKey("InvoiceVO_Kinds_Purchase")]
        Purchase,
        [DescriptionResourceKey("InvoiceVO_Kinds_ReturnSale")]
        ReturnSale,
        [DescriptionResourceKey("InvoiceVO_Kinds_ReturnPurchase")]
        ReturnPurchase,
        [DescriptionResourceKey("InvoiceVO_Kinds_DeliveryNote")]
        DeliveryNote,
        [DescriptionResourceKey("InvoiceVO_Kinds_GoodsReceiptNote")]
        GoodsReceiptNote,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_Receipt")]
        Receipt,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_Payment")]
        Payment,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryVoucher")]
        EntryVoucher,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryCurrencyDifference")]
        EntryCurrencyDifference,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryCashBox")]
        EntryCashBox,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_PreviousBalance")]
        PreviousBalance,
        /// <summary>
        /// ChequeVoucher, like InvoiceVoucher further down, carries no DescriptionResourceKey.
        /// </summary>
        ChequeVoucher,
        [DescriptionResourceKey("InvoiceVO_Kinds_ItemOpeningBalance")]
        ItemOpeningBalance,
        InvoiceVoucher,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_DebitBalance")]
        DebitBalance,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_CreditBalance")]
        CreditBalance,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_TeacherGroupMonthly")]
        TeacherGroupMonthly,
        [DescriptionResourceKey("InvoiceVO_Kinds_ItemConsumption")]
        ItemConsumption,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryVoucherCashUp")]
        EntryVoucherCashUp,
        [DescriptionResourceKey("VoucherVO_VoucherKinds_OpeningBalance")]
        OpeningBalance,
        [DescriptionResourceKey("OrderVO_Kinds_Order")]
        Order,
        [DescriptionResourceKey("OrderVO_Kinds_Request")]
        Request,
        // Ledger report rows and postings that no document kind names.
        PreviousDebit,
        PreviousCredit,
        CurrentBalance,
        GroupBy,
        Settlement,
        SpecialCredit,
    }
}
