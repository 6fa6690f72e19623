using Data.Mapping;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;

namespace Data.VO.Accounts
{
    /// <summary>
    /// One general-ledger row: a debit or credit on an account, posted from a voucher line in
    /// local, main and other currency, with the movement it belongs to. Audited.
    /// </summary>
    [Audited]
    public class TeacherVO : AppBaseEntity
    {
        public virtual AccountVO Account { get; set; }
        public virtual decimal LocalDebit { get; set; }
        public virtual decimal LocalCredit { get; set; }
        public virtual decimal MainDebit { get; set; }
        public virtual decimal MainCredit { get; set; }
        public virtual decimal OtherDebit { get; set; }
        public virtual decimal OtherCredit { get; set; }
        public virtual DateTime MovementDate { get; set; } = DateTime.Now;
        public virtual int MovementNumber { get; set; }
        public virtual MovementTypes MovementType { get; set; }
        public virtual string Note { get; set; }
        public virtual string Reference { get; set; }
        public virtual int ItemOrder { get; set; }
        public virtual CustomerSupplierVO Customer { get; set; }
        public virtual VoucherVO Voucher { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual ProjectVO Project { get; set; }

        #region Report values, not stored

        public virtual decimal Balance { get; set; }
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual CurrencyVO Currency { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual string BookNumber { get; set; }
        public virtual string Document { get; set; }
        public virtual string ChequeNumbers { get; set; }
        public virtual string MovementProperty { get; set; }
        public virtual VoucherVO.VoucherTypes VoucherType { get; set; }
        public virtual InvoiceVO.InvoiceTypes InvoiceType { get; set; }
        public virtual IList<InvoiceItemVO> InvoiceItemsList { get; set; }
        public virtual IList<AccountAgingVO> AccountAgingList { get; set; }

        #endregion

        /// <summary>
        /// Fills the row as a debit of the voucher's date; the credit amounts are cleared.
        /// </summary>
        public virtual void SetDebit(AccountVO account, decimal localDebit, decimal mainDebit, decimal otherDebit,
            CostCenterVO costCenter, ProjectVO project, MovementTypes movementType, VoucherVO voucher, InvoiceVO invoice,
            int movementNumber, string note, string reference, int itemOrder)
        {
            set(account, costCenter, project, movementType, voucher, invoice, movementNumber, note, reference, itemOrder);
            LocalDebit = localDebit;
            MainDebit = mainDebit;
            OtherDebit = otherDebit;
            LocalCredit = MainCredit = OtherCredit = 0;
        }

        /// <summary>
        /// Fills the row as a credit of the voucher's date; the debit amounts are cleared.
        /// </summary>
        public virtual void SetCredit(AccountVO account, decimal localCredit, decimal mainCredit, decimal otherCredit,
            CostCenterVO costCenter, ProjectVO project, MovementTypes movementType, VoucherVO voucher, InvoiceVO invoice,
            int movementNumber, string note, string reference, int itemOrder)
        {
            set(account, costCenter, project, movementType, voucher, invoice, movementNumber, note, reference, itemOrder);
            LocalCredit = localCredit;
            MainCredit = mainCredit;
            OtherCredit = otherCredit;
            LocalDebit = MainDebit = OtherDebit = 0;
        }

        void set(AccountVO account, CostCenterVO costCenter, ProjectVO project, MovementTypes movementType, VoucherVO voucher,
            InvoiceVO invoice, int movementNumber, string note, string reference, int itemOrder)
        {
            Account = account;
            CostCenter = costCenter;
            Project = project;
            MovementType = movementType;
            Voucher = voucher;
            Invoice = invoice;
            MovementNumber = movementNumber;
            Note = note;
            Reference = reference;
            ItemOrder = itemOrder;
            if (voucher != null)
                MovementDate = voucher.VoucherDate;
        }
    }

    public class TeacherMap : EntityWithIdMapping<TeacherVO>
    {
        public TeacherMap()
        {
            Map(e => e.LocalDebit);
            Map(e => e.LocalCredit);
            Map(e => e.MainDebit);
            Map(e => e.MainCredit);
            Map(e => e.OtherDebit);
            Map(e => e.OtherCredit);
            Map(e => e.MovementDate).Index("TeacherVO_MovementDate");
            Map(e => e.MovementNumber).Index("TeacherVO_MovementNumber");
            Map(e => e.MovementType);
            Map(e => e.Note);
            Map(e => e.Reference);
            Map(e => e.ItemOrder);
            References(x => x.Account, "Account").Cascade.None().Index("TeacherVO_Account");
            References(x => x.Customer, "Customer").Cascade.None();
            References(x => x.Voucher, "Voucher").Cascade.None().Index("TeacherVO_Voucher");
            References(x => x.Invoice, "Invoice").Cascade.None();
            References(x => x.CostCenter, "CostCenter").Cascade.None();
            References(x => x.Project, "Project").Cascade.None();
        }
    }
}
