using Data.Mapping;
using Data.VO.Construction;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// One line of a voucher. Posting converts the entered amounts into local, main and other
    /// currency and writes them to the ledger rows TeacherDebit, TeacherCredit and TeacherDiscount.
    /// </summary>
    [Audited]
    public class VoucherItemVO : AppBaseEntity
    {
        private decimal _inputDebit;
        private decimal _inputCredit;

        public virtual int ItemOrder { get; set; }
        public virtual int Number { get; set; }
        public virtual string Note { get; set; }
        public virtual string Reference { get; set; }
        /// <summary>The debit as entered, in the voucher's currency; entering it also sets LocalDebit, which posting converts.</summary>
        public virtual decimal InputDebit
        {
            get => _inputDebit;
            set => LocalDebit = _inputDebit = value;
        }
        public virtual decimal InputCredit
        {
            get => _inputCredit;
            set => LocalCredit = _inputCredit = value;
        }
        public virtual decimal LocalDebit { get; set; }
        public virtual decimal LocalCredit { get; set; }
        public virtual decimal MainDebit { get; set; }
        public virtual decimal MainCredit { get; set; }
        public virtual decimal OtherDebit { get; set; }
        public virtual decimal OtherCredit { get; set; }
        /// <summary>Discount percentage of the line.</summary>
        public virtual decimal Discount { get; set; }
        /// <summary>Discount amount of the line, posted to the voucher's discount account.</summary>
        public virtual decimal DiscountedMoney { get; set; }

        public virtual VoucherVO VoucherMain { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual ProjectVO Project { get; set; }
        public virtual TeacherVO TeacherDebit { get; set; }
        public virtual TeacherVO TeacherCredit { get; set; }
        public virtual TeacherVO TeacherDiscount { get; set; }
        public virtual TeacherVO TeacherTax { get; set; }
        /// <summary>The voucher's cheques, handed to a line for printing; not stored.</summary>
        public virtual IList<VoucherChequeVO> VoucherCheques { get; set; }
    }

    public class VoucherItemMap : EntityWithIdMapping<VoucherItemVO>
    {
        public VoucherItemMap()
        {
            Map(e => e.ItemOrder);
            Map(e => e.Number);
            Map(e => e.Note).Length(4000);
            Map(e => e.Reference);
            // Read back into the fields, so loading a line leaves its posted amounts as stored.
            Map(e => e.InputDebit).Access.CamelCaseField(Prefix.Underscore);
            Map(e => e.InputCredit).Access.CamelCaseField(Prefix.Underscore);
            Map(e => e.LocalDebit);
            Map(e => e.LocalCredit);
            Map(e => e.MainDebit).Precision(19).Scale(5);
            Map(e => e.MainCredit).Precision(19).Scale(5);
            Map(e => e.OtherDebit).Precision(19).Scale(5);
            Map(e => e.OtherCredit).Precision(19).Scale(5);
            Map(e => e.Discount);
            Map(e => e.DiscountedMoney);
            References(e => e.VoucherMain, "VoucherMain").Index("VoucherItemVO_VoucherMain").Cascade.None();
            References(e => e.Account, "Account").Cascade.None();
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
            References(e => e.Project, "Project").Cascade.None();
            References(e => e.TeacherDebit, "TeacherDebit").Cascade.All();
            References(e => e.TeacherCredit, "TeacherCredit").Cascade.All();
            References(e => e.TeacherDiscount, "TeacherDiscount").Cascade.All();
            References(e => e.TeacherTax, "TeacherTax").Cascade.All();
        }
    }
}
