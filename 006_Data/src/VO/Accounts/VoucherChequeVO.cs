/*
 * Audited entity for one cheque on a voucher, holding its bank, number, dates, amounts and a
 * status. Several getters compute their values instead of returning stored fields: AmountLeft from
 * the amounts and the status, the Payment and Receipt figures from the owning voucher's kind
 * (VoucherMain) and the status, and the amount-in-words strings from VoucherMain's currency.
 * VoucherMain must be set before those getters are read. Assigning Vouchers also updates
 * LastVoucherDate from the last voucher in the list.
 */
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Reports;
using Data.VO.Resources;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Data.VO.Accounts
{
    [Audited]
    public class VoucherChequeVO : AppBaseEntity
    {
        public VoucherChequeVO() : base() { }

        decimal _localAmount;
        decimal _amountPaid;
        decimal _amountLeft;
        decimal _discount;
        IList<VoucherVO> _vouchers;
        /// <summary>
        /// Both dates start at the moment the object is constructed, so a new cheque stays dated
        /// "now" until a real value is assigned.
        /// </summary>
        DateTime _chequeDate = DateTime.Now;
        DateTime? _lastVoucherDate = DateTime.Now;
        decimal _paymentAmount;
        decimal _paymentLeft;
        decimal _receiptAmount;
        decimal _receiptLeft;

        /// <summary>
        /// Each status is shown as text looked up in LocalResources by its key;
        /// ChequeStatusDescription reads the current status this way.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ChequeStatuses
        {
            [DescriptionResourceKey("VoucherChequeVO_ChequeStatuses_Ready")]
            Ready = 0,
            [DescriptionResourceKey("VoucherChequeVO_ChequeStatuses_Delivered")]
            Delivered = 1,
            [DescriptionResourceKey("VoucherChequeVO_ChequeStatuses_Returned")]
            Returned = 2,
            [DescriptionResourceKey("VoucherChequeVO_ChequeStatuses_Collected")]
            Collected = 3,
            [DescriptionResourceKey("VoucherChequeVO_ChequeStatuses_PartiallyCollected")]
            PartiallyCollected = 4
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DateSearch
        {
            [DescriptionResourceKey("ChequeDate")]
            ChequeDate = 0,
            [DescriptionResourceKey("VoucherDate")]
            VoucherDate = 1,
            [DescriptionResourceKey("CollectionDate")]
            CollectionDate = 2
        }

        public virtual int Number { get; set; }
        public virtual string Note { get; set; }
        public virtual string BankName { get; set; }
        public virtual string ChequeNumber { get; set; } = "";
        public virtual BankVO Bank { get; set; }
        public virtual TemplateVO Classification { get; set; }
        public virtual DateTime ChequeDate
        {
            get
            {
                return _chequeDate;
            }
            set
            {
                _chequeDate = value;
            }
        }

        /// <summary>
        /// Three-letter month name and four-digit year of ChequeDate, formatted with the thread's
        /// current culture.
        /// </summary>
        public virtual string Month
        {
            get
            {
                return _chequeDate.ToString("MMM yyyy");
            }
        }
        public virtual decimal LocalAmount
        {
            get { return _localAmount; }
            set { _localAmount = value; }
        }
        public virtual decimal MainAmount { get; set; }
        public virtual decimal OtherAmount { get; set; }
        public virtual decimal AmountPaid
        {
            get { return _amountPaid; }
            set { _amountPaid = value; }
        }
        public virtual decimal AmountLeft
        {
            get
            {
                // A collected cheque has nothing outstanding, whatever the amounts. Otherwise the
                // result is local amount minus (paid + discount): for example, 1000 − (600 + 50) =
                // 350. The result goes negative when paid plus discount is more than the local
                // amount.
                if (chequeStatus == VoucherChequeVO.ChequeStatuses.Collected) return 0;
                return _localAmount - (_amountPaid + Discount);
            }
            set { _amountLeft = value; }
        }
        public virtual decimal Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }
        public virtual int ItemOrder { get; set; }
        public virtual VoucherVO VoucherMain { get; set; }
        public virtual IList<VoucherVO> Vouchers
        {
            get { return _vouchers; }
            set
            {
                _vouchers = value;
                // Relies on the list's order: the last element's VoucherDate becomes
                // LastVoucherDate. A null or empty list keeps the previous value, which at first
                // is the construction time.
                if (_vouchers != null && _vouchers.Count > 0)
                    _lastVoucherDate = _vouchers[_vouchers.Count - 1].VoucherDate;
            }
        }

        public virtual DateTime? LastVoucherDate
        {
            get { return _lastVoucherDate; }
            set { _lastVoucherDate = value; }
        }

        /// <summary>
        /// Defaults to Ready, because Ready is the enum's zero value.
        /// </summary>
        public virtual ChequeStatuses chequeStatus { get; set; }
        public virtual string ChequeStatusDescription
        {
            get { return DataHelper.GetDescriptionResource(chequeStatus); }
        }

        public virtual bool IsDeleted { get; set; }
        public virtual string CustomerSupplierName { get; set; }
        public virtual string CustomerSupplierCellPhone { get; set; }

        /// <summary>
        /// Spells LocalAmount in Arabic words in VoucherMain's currency, so VoucherMain must not be
        /// null.
        /// </summary>
        public virtual string LocalTotalToArabic
        {
            get
            {
                ToWord tw = new ToWord(LocalAmount, new CurrencyInfo(VoucherMain.Currency));
                return tw.ConvertToArabic();
            }
        }
        /// <summary>
        /// English counterpart of LocalTotalToArabic, with the same need for VoucherMain.
        /// </summary>
        public virtual string LocalTotalToEnglish
        {
            get
            {
                ToWord tw = new ToWord(LocalAmount, new CurrencyInfo(VoucherMain.Currency));
                return tw.ConvertToEnglish();
            }
        }

        public virtual decimal PaymentAmount
        {
            get
            {
                // On a payment voucher the full LocalAmount is returned and any stored value is
                // ignored. On other kinds the stored value is returned, which is zero until
                // assigned.
                if (VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Payment) return LocalAmount;
                return _paymentAmount;
            }
            set
            {
                _paymentAmount = value;
            }
        }
        public virtual decimal PaymentLeft
        {
            get
            {
                // Only a collected cheque on a payment voucher yields its local amount; every
                // other combination yields zero. The getter depends only on voucher kind and
                // status.
                if (VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Payment && chequeStatus == VoucherChequeVO.ChequeStatuses.Collected)
                    return _localAmount;
                return decimal.Zero;
            }
            set
            {
                _paymentLeft = value;
            }
        }
        public virtual decimal ReceiptAmount
        {
            get
            {
                // Receipt mirror of PaymentAmount: receipt vouchers return LocalAmount, and other
                // kinds return the stored value.
                if (VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Receipt) return LocalAmount;
                return _receiptAmount;
            }
            set
            {
                _receiptAmount = value;
            }
        }
        public virtual decimal ReceiptLeft
        {
            get
            {
                // Receipt mirror of PaymentLeft: a collected cheque on a receipt voucher returns
                // its local amount, and all else returns zero.
                if (VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Receipt && chequeStatus == VoucherChequeVO.ChequeStatuses.Collected)
                    return _localAmount;
                return decimal.Zero;
            }
            set
            {
                _receiptLeft = value;
            }
        }

    }
}
