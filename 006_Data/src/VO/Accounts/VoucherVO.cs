/*
 * Defines the accounting voucher entity, its enums and its NHibernate mapping. VoucherVO carries
 * the header values, a total and a currency rate, references to its type, currency, branch,
 * accounts, settled cheque, lease, invoice, installment, cash-ups, financial year and schedule,
 * and four child lists. VoucherMap stores the scalars and references. Its four collections are
 * inverse, so each child's own reference to the voucher writes the foreign key. Removing a child
 * from a list or deleting the voucher deletes the child row. The description properties and the
 * working values after the "Not stored" comment are not mapped here.
 */
using Data.Mapping;
using Data.VO.Accounts.Cashup;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Resources;
using Data.VO.Settings;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// An accounting voucher (receipt, payment, journal entry...): its lines post to the ledger
    /// (TeacherVO) when it is posted.
    /// </summary>
    [Audited]
    public class VoucherVO : AppBaseEntity
    {
        /// <summary>
        /// Each name also stands in MovementTypes: a voucher's movement type is parsed from its
        /// kind's name.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum VoucherKinds
        {
            /// <summary>
            /// Renaming a member changes the movement type parsed from it, so every name must keep
            /// a matching member in MovementTypes.
            /// </summary>
            [DescriptionResourceKey("VoucherVO_VoucherKinds_Receipt")] Receipt = 0,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_Payment")] Payment = 1,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryVoucher")] EntryVoucher = 2,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryCurrencyDifference")] EntryCurrencyDifference = 3,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryCashBox")] EntryCashBox = 4,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_PreviousBalance")] PreviousBalance = 5,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_ChequeVoucher")] ChequeVoucher = 6,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_InvoiceVoucher")] InvoiceVoucher = 7,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_DebitBalance")] DebitBalance = 8,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_CreditBalance")] CreditBalance = 9,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_TeacherGroupMonthly")] TeacherGroupMonthly = 10,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_EntryVoucherCashUp")] EntryVoucherCashUp = 11,
            [DescriptionResourceKey("VoucherVO_VoucherKinds_OpeningBalance")] OpeningBalance = 12
        }

        /// <summary>How a receipt or payment is paid.</summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum VoucherTypes
        {
            /// <summary>
            /// VoucherPropertyTypeVO uses this enum too, to list the payment types a voucher type
            /// allows.
            /// </summary>
            [DescriptionResourceKey("VoucherVO_VoucherTypes_Cash")] Cash = 0,
            [DescriptionResourceKey("VoucherVO_VoucherTypes_Cheque")] Cheque = 1,
            [DescriptionResourceKey("VoucherVO_VoucherTypes_PDC")] PDC = 2,
            [DescriptionResourceKey("VoucherVO_VoucherTypes_VisaCard")] VisaCard = 3
        }

        public enum VoucherStatuses
        {
            /// <summary>
            /// Unlike the other enums here, these members carry no description keys.
            /// </summary>
            None = 0,
            PDCPayable = 1,
            PDCReceivable = 2
        }

        /// <summary>Who made the voucher: a user, or the program for a closing or a recurring task.</summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum GenerationTypes
        {
            [DescriptionResourceKey("VoucherVO_GenerationType_Manually")] Manually = 0,
            [DescriptionResourceKey("VoucherVO_GenerationType_Automatically")] Automatically = 1,
            /// <summary>
            /// These two members have no description key, unlike the first two.
            /// </summary>
            SchedulingRecurring = 2,
            AutoAccountClosing = 3
        }

        public virtual int Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string SpecialNumber { get; set; }
        public virtual string BookNumber { get; set; }
        public virtual string Document { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// Starts at the time the object is constructed. VoucherDate is mapped, so loading a stored
        /// voucher replaces this value with the saved date.
        /// </summary>
        public virtual DateTime VoucherDate { get; set; } = DateTime.Now;
        public virtual VoucherKinds VoucherKind { get; set; }
        public virtual VoucherTypes VoucherType { get; set; }
        public virtual VoucherStatuses VoucherStatus { get; set; }
        public virtual GenerationTypes GenerationType { get; set; }
        public virtual MovementTypes MovementType { get; set; }
        public virtual bool IsPost { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual string DeletedReason { get; set; }
        public virtual bool IsLocked { get; set; }
        public virtual bool IsCashedUp { get; set; }
        public virtual bool IsPayFromInvoice { get; set; }
        public virtual decimal LocalTotal { get; set; }
        /// <summary>Price of the voucher's currency in the main currency.</summary>
        public virtual decimal CurrencyEquivalent { get; set; } = 1;
        public virtual string BeneficiaryName { get; set; }

        /// <summary>
        /// Computed on every read from the current enum value and not mapped, so they always follow
        /// the kind, type and status.
        /// </summary>
        public virtual string VoucherKindDescription => DAO.Commons.DataHelper.GetDescriptionResource(VoucherKind);
        public virtual string VoucherTypeDescription => DAO.Commons.DataHelper.GetDescriptionResource(VoucherType);
        public virtual string VoucherStatusDescription => DAO.Commons.DataHelper.GetDescriptionResource(VoucherStatus);

        // Not stored: working values of the screens and reports.
        /// <summary>Whether saving the voucher also saves its lines.</summary>
        public virtual bool IsCascadeSave { get; set; }
        public virtual string CommonNote { get; set; }
        public virtual decimal TotalRecords { get; set; }
        public virtual decimal ChequePreviousBlance { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual MaintenanceJobVO MaintenanceJob { get; set; }
        public virtual IList<FileVO> Files { get; set; }

        public virtual VoucherPropertiesVO VoucherProperty { get; set; }
        public virtual CurrencyVO Currency { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO OppositeAccount { get; set; }
        public virtual AccountVO DiscountAccount { get; set; }
        public virtual CustomerSupplierVO Beneficiary { get; set; }
        public virtual Representative.RepresentativeVO Representative { get; set; }
        /// <summary>The cheque a collecting voucher settles.</summary>
        public virtual VoucherChequeVO Cheque { get; set; }
        public virtual LeaseVO Lease { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual InstallmentVO Installment { get; set; }
        /// <summary>The cash-up whose entry voucher this is.</summary>
        public virtual CashUpVO CashUp { get; set; }
        /// <summary>The cash-up that took this voucher in.</summary>
        public virtual CashUpVO VoucherCashUp { get; set; }
        public virtual FinancialYearVO FinancialYear { get; set; }
        public virtual ScheduleRecurringVO ScheduleRecurring { get; set; }

        /// <summary>
        /// All four lists start empty, so lines, cheques, follow-ups and invoice links can be added
        /// to a new voucher without creating the list.
        /// </summary>
        public virtual IList<VoucherItemVO> VoucherItems { get; set; } = new List<VoucherItemVO>();
        public virtual IList<VoucherChequeVO> VoucherCheques { get; set; } = new List<VoucherChequeVO>();
        public virtual IList<FollowupVO> VoucherFollowups { get; set; } = new List<FollowupVO>();
        public virtual IList<InvoiceVoucherVO> InvoiceVouchers { get; set; } = new List<InvoiceVoucherVO>();
    }

    public class VoucherMap : EntityWithUserEditedCreatedDateMapping<VoucherVO>
    {
        public VoucherMap()
        {
            // UserHolding and IsOnHold are not declared in VoucherVO itself, so they come from one
            // of its base types.
            References(e => e.UserHolding, "UserHolding").Cascade.None();
            Map(e => e.IsOnHold);
            // Code and VoucherDate get their own indexes, which speeds up lookups and ranges on
            // those columns; neither index is unique.
            Map(e => e.Code).Index("VoucherVO_Code");
            Map(e => e.Number);
            Map(e => e.SpecialNumber);
            Map(e => e.BookNumber);
            Map(e => e.Document);
            Map(e => e.Note).Length(4000);
            Map(e => e.VoucherDate).Index("VoucherVO_VoucherDate");
            Map(e => e.VoucherKind);
            Map(e => e.VoucherType);
            Map(e => e.VoucherStatus);
            Map(e => e.GenerationType);
            Map(e => e.MovementType);
            Map(e => e.IsPost);
            Map(e => e.IsDeleted);
            Map(e => e.DeletedReason);
            Map(e => e.IsLocked);
            Map(e => e.IsCashedUp);
            Map(e => e.IsPayFromInvoice);
            Map(e => e.LocalTotal);
            // Scale 9 keeps nine decimals of the rate, more than the five kept for a line's main
            // and other amounts. For example, a rate of 0.266666667 is stored whole.
            Map(e => e.CurrencyEquivalent).Precision(19).Scale(9);
            Map(e => e.BeneficiaryName);
            References(e => e.VoucherProperty, "VoucherProperty").Cascade.None();
            References(e => e.Currency, "Currency").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.OppositeAccount, "OppositeAccount").Cascade.None();
            References(e => e.DiscountAccount, "DiscountAccount").Cascade.None();
            References(e => e.Beneficiary, "Beneficiary").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
            References(e => e.Cheque, "Cheque").Cascade.None();
            References(e => e.Lease, "Lease").Cascade.None();
            References(e => e.Invoice, "Invoice").Cascade.None();
            // Installment and ScheduleRecurring are the only references here that cascade. Saving
            // the voucher inserts or updates them, but deleting the voucher leaves them in place,
            // because SaveUpdate does not include delete.
            References(e => e.Installment, "Installment").Cascade.SaveUpdate();
            References(e => e.CashUp, "CashUp").Cascade.None();
            References(e => e.VoucherCashUp, "VoucherCashUp").Cascade.None();
            References(e => e.FinancialYear, "FinancialYear").Cascade.None();
            References(e => e.ScheduleRecurring, "ScheduleRecurring").Cascade.SaveUpdate();
            // Lines and cheques are ordered by ItemOrder on load. BatchSize(25) fetches these
            // lists for up to 25 loaded vouchers in one query. Since the lists are inverse, a
            // line's VoucherMain must be set, or its foreign key stays empty.
            HasMany(e => e.VoucherItems).KeyColumn("VoucherMain").Inverse().Cascade.AllDeleteOrphan().OrderBy("ItemOrder").BatchSize(25);
            HasMany(e => e.VoucherCheques).KeyColumn("VoucherMain").Inverse().Cascade.AllDeleteOrphan().OrderBy("ItemOrder").BatchSize(25);
            // Follow-ups and invoice links are keyed on a Voucher column instead, with no order
            // and no batching.
            HasMany(e => e.VoucherFollowups).KeyColumn("Voucher").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.InvoiceVouchers).KeyColumn("Voucher").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
