/*
 * Models a property lease as an Envers-audited NHibernate entity, with LeaseMap mapping it through
 * Fluent NHibernate. LeaseVO keeps the stored contract, check-out, tax and payment-count fields.
 * From them it derives actual days and rent at check-out, balances, tax refunds and payment totals
 * summed from its Vouchers collection. Several totals have a setter that holds a preset value,
 * which is read only while Vouchers is null. Otherwise they are computed from the loaded vouchers,
 * and they give zero when the collection is not initialized. When CheckOutDate is set,
 * DaysNumberActual and every value built on it read RealEstateSetting; LeaseMap does not map that
 * property, so it must be assigned first.
 */
using Data.Mapping;
using System;
using System.Collections.Generic;
using Data.VO.Commons;
using System.Linq;
using Data.DAO.Commons;
using Data.VO.Resources;
using Data.VO.Settings;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.CRM;
using Data.VO.Accounts;
using Data.VO.Store;
using Data.VO.FixedAsset;

namespace Data.VO.RealEstate

{
    /// <summary>
    /// Envers keeps a revision history only for properties mapped in LeaseMap, so computed
    /// properties and unmapped ones such as RealEstateSetting and UnitsName get no history.
    /// </summary>
    [Audited]
    public class LeaseVO : AppBaseEntity
    {
        #region Enums

        /// <summary>
        /// InsuranceReturnStatus reads the InsuranceReturn and InsuranceNotReturn texts through
        /// DataHelper.GetDescriptionResource; the none member carries no resource key.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum InsuranceReturnStatuses
        {
            none,
            [DescriptionResourceKey("InsuranceReturn")]
            InsuranceReturn,
            [DescriptionResourceKey("InsuranceNotReturn")]
            InsuranceNotReturn,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DateSearch
        {
            [DescriptionResourceKey("LeaseVO_StartDate")]
            StartDate,
            [DescriptionResourceKey("LeaseVO_EndDate")]
            EndDate,
            [DescriptionResourceKey("LeaseVO_ContractDate")]
            ContractDate,
            [DescriptionResourceKey("LeaseVO_CheckOutDate")]
            CheckOutDate,
        }

        /// <summary>
        /// Shares its resource keys with DateSearch but starts with an extra VoucherDate member, so
        /// the same names have different numeric values in the two enums: StartDate is 0 in
        /// DateSearch and 1 here.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum LeaseDateSearch
        {
            [DescriptionResourceKey("VoucherDate")]
            VoucherDate,
            [DescriptionResourceKey("LeaseVO_StartDate")]
            StartDate,
            [DescriptionResourceKey("LeaseVO_EndDate")]
            EndDate,
            [DescriptionResourceKey("LeaseVO_ContractDate")]
            ContractDate,
            [DescriptionResourceKey("LeaseVO_CheckOutDate")]
            CheckOutDate,
        }

        /// <summary>
        /// Renew changes FinalTotal and FinalReceivable: Insurance is left out of both unless
        /// IsPreviousInsuranceReturn is set.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("LeaseVO_Kinds_New")]
            New,
            [DescriptionResourceKey("LeaseVO_Kinds_Renew")]
            Renew,
        }

        /// <summary>
        /// ActualRentalValue reads this: a Finished lease with a check-out is billed up to
        /// CheckOutDate, and any other lease up to the current time.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("LeaseVO_Statuses_Inprogress")]
            Inprogress,
            [DescriptionResourceKey("LeaseVO_Statuses_Running")]
            Running,
            [DescriptionResourceKey("LeaseVO_Statuses_Finished")]
            Finished,
        }
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum LeaseTypes
        {
            [DescriptionResourceKey("TemplateVO_Kinds_EntryVoucher")]
            EntryVoucher,
            [DescriptionResourceKey("Invoice")]
            Invoice,
            /// <summary>A lease without rent to post: no entry voucher, order request or invoice is made for it.</summary>
            FreeRent,
        }

        #endregion Enums

        #region Singles

        public virtual string Code { set; get; }

        public virtual Int32 Number { get; set; }

        public virtual Int32 UnitCount { get; set; }

        public virtual RentPriceVO.RentalKinds RentalKind { get; set; }
        /// <summary>
        /// The description properties are computed and not mapped; each one resolves the enum
        /// value's resource text when it is read.
        /// </summary>
        public virtual string RentalKindDescription => DataHelper.GetDescriptionResource(RentalKind);

        public virtual Kinds Kind { get; set; }
        public virtual string KindDescription => DataHelper.GetDescriptionResource(Kind);

        public virtual DateTime ContractDate { get; set; }

        public virtual DateTime StartDate { get; set; }

        public virtual DateTime EndDate { get; set; }

        /// <summary>
        /// Contracted day count. The daily tax amounts divide by it and return zero when it is 0.
        /// </summary>
        public virtual Int32 DaysNumber { get; set; }

        /// <summary>
        /// Whole days from now to EndDate, truncated toward zero. It turns negative once EndDate
        /// has passed and reads 0 for anything under one day on either side.
        /// </summary>
        public virtual Int32 DaysLeft => (EndDate - DateTime.Now).Days;

        public virtual Decimal DailyRentalFee { get; set; }

        /// <summary>
        /// Contracted rent; FinalTotal, FinalReceivable and both check-out balances start from it.
        /// </summary>
        public virtual Decimal RentalValue { get; set; }

        public virtual Decimal UnearnedRevenueAmount { get; set; }

        public virtual Decimal EarnedRevenueAmount { get; set; }

        public virtual string Note { get; set; }

        public virtual Statuses Status { get; set; }
        public virtual string StatusDescription => DataHelper.GetDescriptionResource(Status);

        public virtual LeaseTypes LeaseType { get; set; }
        public virtual string LeaseTypeDescription => DataHelper.GetDescriptionResource(LeaseType);

        public virtual Decimal Insurance { get; set; }

        public virtual Decimal ManagementRevenueValue { get; set; }

        public virtual Decimal OtherFee { get; set; }


        public virtual string EntryVoucherNote { get; set; }

        public virtual UserVO UserCreated { get; set; }

        public virtual DateTime? CreationStartDateTime { get; set; }

        public virtual DateTime? CreationEndDateTime { get; set; }

        /// <summary>
        /// Null unless both creation timestamps are set; a start at 10:00 and an end at 10:05 give
        /// five minutes.
        /// </summary>
        public virtual TimeSpan? CreationPeriod => CreationStartDateTime == null || CreationEndDateTime == null ? null : CreationEndDateTime.Value - CreationStartDateTime.Value;

        public virtual bool IsMultiUnits { get; set; }

        string _unitsName;
        public virtual string UnitsName
        {
            get { return _unitsName; }
            set { _unitsName = value; }
        }

        public virtual DateTime? CheckOutDate { get; set; }

        public virtual Decimal Discount { get; set; }

        /// <summary>
        /// Added, not subtracted, in SubTotal.
        /// </summary>
        public virtual decimal CheckOuOtherCharge { get; set; }
        public virtual decimal CheckOutChargeDays { get; set; }

        /// <summary>
        /// Counts in BalanceCheckOutNet only while IsInsuranceReturn is true.
        /// </summary>
        public virtual Decimal InsuranceReturn { get; set; }

        public virtual string CheckOutNote { get; set; }

        public virtual bool IsInsuranceReturn { get; set; }

        /// <summary>
        /// Not mapped in LeaseMap, so a loaded lease has it null until a caller assigns it.
        /// DaysNumberActual dereferences it whenever CheckOutDate has a value.
        /// </summary>
        RealEstateSettingVO realEstateSetting;
        public virtual RealEstateSettingVO RealEstateSetting { get { return realEstateSetting; } set { realEstateSetting = value; } }

        /// <summary>
        /// Days from StartDate to CheckOutDate, counting the first day under FirstDayInclude: a
        /// check-out nine days after the start gives 10 in that mode and 9 otherwise. Without a
        /// check-out it is 0, which zeroes ActualTotalRental and the actual tax amounts.
        /// TimeSpan.Days drops any part-day, so the time of day on either date can lower the count
        /// by one.
        /// </summary>
        public virtual Int32 DaysNumberActual
        {
            get
            {
                if (CheckOutDate != null)
                {
                  if(realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.FirstDayInclude)
                  {
                     return ((DateTime)CheckOutDate - StartDate).Days + 1;
                  }
                  else
                  {
                     return ((DateTime)CheckOutDate - StartDate).Days;
                  }
                }

                return 0;
            }
        }

        /// <summary>
        /// Rent due at check-out. For 10 actual days at 50 a day, a discount of 20 and an other
        /// charge of 30, it is 500 - 20 + 30 = 510.
        /// </summary>
        public virtual decimal SubTotal => ActualTotalRental - Discount + CheckOuOtherCharge;

        /// <summary>
        /// Zero before check-out even while the lease runs; ActualRentalValue gives the rent
        /// accrued so far.
        /// </summary>
        public virtual Decimal ActualTotalRental
        {
            get
            {
                if (CheckOutDate != null)
                    return DaysNumberActual * DailyRentalFee;

                return decimal.Zero;
            }
        }

        /// <summary>
        /// Unlike DaysNumberActual, this ignores FirstDayInclude and strips the time from StartDate
        /// only, so a Finished lease checked out nine days after its start is billed 9 days. A
        /// lease that is not Finished, or is Finished without CheckOutDate, accrues up to
        /// DateTime.Now, and before StartDate it returns zero.
        /// </summary>
        public virtual Decimal ActualRentalValue
        {
            get
            {
                if (Status == Statuses.Finished && CheckOutDate != null)

                    return (Convert.ToDateTime(CheckOutDate) - new DateTime(StartDate.Year, StartDate.Month, StartDate.Day)).Days * DailyRentalFee;
                else if ((DateTime.Now - StartDate).Days < 0)
                {
                    return decimal.Zero;
                }

                return (DateTime.Now - StartDate).Days * DailyRentalFee;
            }
        }

        /// <summary>
        /// Empty until check-out; after that, the resource text for returned or not returned,
        /// chosen by IsInsuranceReturn.
        /// </summary>
        public virtual string InsuranceReturnStatus
        {
            get
            {
                if (CheckOutDate == null)
                {
                    return string.Empty;
                }
                if (IsInsuranceReturn)
                {
                    return DataHelper.GetDescriptionResource(InsuranceReturnStatuses.InsuranceReturn);
                }
                else
                {
                    return DataHelper.GetDescriptionResource(InsuranceReturnStatuses.InsuranceNotReturn);
                }
            }
        }

        /// <summary>
        /// Matters only for renewals: with Kind Renew and this flag false, Insurance is excluded
        /// from FinalTotal and FinalReceivable.
        /// </summary>
        public virtual bool IsPreviousInsuranceReturn { get; set; }

        public virtual bool AutoRenew { get; set; }
        #endregion Singles

        #region Aggregates

        /// <summary>
        /// Holds a value given through the setter. LeaseMap does not map it, so it lives only in
        /// memory.
        /// </summary>
        decimal _cashTotal;
        /// <summary>
        /// Sums LocalTotal of every Cash voucher, zero and negative ones included. An uninitialized
        /// lazy Vouchers collection gives zero without being enumerated, and a non-null Vouchers
        /// bypasses any preset value.
        /// </summary>
        public virtual decimal CashTotal
        {
            get
            {
                if (_cashTotal > 0 && Vouchers == null)
                    return _cashTotal;

                return Vouchers != null && NHibernateUtil.IsInitialized(Vouchers) ? Vouchers.Where(o => o.VoucherType == VoucherVO.VoucherTypes.Cash).Sum(x => x.LocalTotal) : decimal.Zero;
            }
            set
            {
                _cashTotal = value;
            }
        }

        decimal _chequeTotal;
        /// <summary>
        /// Covers Cheque and PDC vouchers and sums each non-returned cheque's LocalAmount rather
        /// than the voucher total, so a voucher with some cheques returned counts only the rest.
        /// </summary>
        public virtual decimal ChequeTotal
        {
            get
            {
                if (_chequeTotal > 0 && Vouchers == null)
                    return _chequeTotal;

                if (Vouchers == null || !NHibernateUtil.IsInitialized(Vouchers))
                    return decimal.Zero;

                var chequeVouchers = Vouchers.Where(o => o.VoucherType == VoucherVO.VoucherTypes.Cheque || o.VoucherType == VoucherVO.VoucherTypes.PDC).ToList();

                decimal ChequesAmount = decimal.Zero;
                foreach (var cheques in chequeVouchers)
                {
                    // Returned cheques are left out here and reported separately by
                    // ReturnedChequeAmount. A null VoucherCheques counts as empty, as in the
                    // other cheque totals.
                    ChequesAmount += (cheques.VoucherCheques ?? Enumerable.Empty<VoucherChequeVO>()).Where(o => o.chequeStatus != VoucherChequeVO.ChequeStatuses.Returned).Sum(o => o.LocalAmount);
                }
                return ChequesAmount;
            }
            set
            {
                _chequeTotal = value;
            }
        }

        /// <summary>
        /// Cash plus non-returned cheque amounts; BalanceRemaining subtracts it from
        /// FinalReceivable.
        /// </summary>
        public virtual Decimal PaymentTotal => CashTotal + ChequeTotal;

        /// <summary>
        /// The computed cash count plus the stored PaymentChequeCount, as text: 2 cash and 3
        /// cheques give "5".
        /// </summary>
        public virtual string PaymentTotalCount => (this.PaymentCashCount + this.PaymentChequeCount).ToString();

        int _paymentCashCount;
        /// <summary>
        /// Counts Cash vouchers with a positive LocalTotal, so it can disagree with CashTotal,
        /// which also sums zero and negative cash vouchers.
        /// </summary>
        public virtual Int32 PaymentCashCount
        {
            get
            {
                if (_paymentCashCount > 0 && Vouchers == null)
                    return _paymentCashCount;

                return Vouchers != null && NHibernateUtil.IsInitialized(Vouchers) ? Vouchers.Where(o => o.LocalTotal > 0 && o.VoucherType == VoucherVO.VoucherTypes.Cash).Count() : 0;
            }
            set
            {
                _paymentCashCount = value;
            }
        }

        /// <summary>
        /// Stored column, not derived from Vouchers as the cash count is.
        /// </summary>
        public virtual Int32 PaymentChequeCount { get; set; }

        /// <summary>
        /// Contract total before taxes. With rent 1000, insurance 200, management 100 and other fee
        /// 50, a New lease gives 1350, and a Renew whose previous insurance was not returned gives
        /// 1150.
        /// </summary>
        public virtual Decimal FinalTotal => Kind == Kinds.Renew && !IsPreviousInsuranceReturn ? RentalValue + ManagementRevenueValue + OtherFee : RentalValue + Insurance + ManagementRevenueValue + OtherFee;

        decimal _finalTotalIncludingTax;
        /// <summary>
        /// A positive value set here overrides FinalTotal plus property and management tax. It is
        /// not mapped, so a freshly loaded lease computes it until the setter is called;
        /// UnCollectedTotal depends on it.
        /// </summary>
        public virtual decimal FinalTotalIncludingTax
        {
            get { return _finalTotalIncludingTax > 0 ? _finalTotalIncludingTax : FinalTotal + PropertyTaxAmount + ManagementTaxAmount; }
            set { _finalTotalIncludingTax = value; }
        }

        /// <summary>
        /// FinalTotal's formula plus both tax amounts, with no override, so it can differ from
        /// FinalTotalIncludingTax once that has been set.
        /// </summary>
        public virtual Decimal FinalReceivable => Kind == Kinds.Renew && !IsPreviousInsuranceReturn ? RentalValue + ManagementRevenueValue + OtherFee + PropertyTaxAmount + ManagementTaxAmount : RentalValue + Insurance + ManagementRevenueValue + OtherFee + PropertyTaxAmount + ManagementTaxAmount;

        /// <summary>
        /// ActualTotalRental is zero before check-out, so until then this equals RentalValue.
        /// </summary>
        public virtual Decimal BalanceCheckOut => RentalValue - ActualTotalRental;

        public virtual Decimal BalanceRemaining => FinalReceivable - PaymentTotal;
        /// <summary>
        /// Amount owed back at check-out. Continuing the SubTotal example with rent 600, a returned
        /// insurance of 200 and tax refunds of 30, it is 600 - 510 + 200 + 30 = 320.
        /// </summary>
        public virtual decimal BalanceCheckOutNet => RentalValue - SubTotal + (IsInsuranceReturn ? InsuranceReturn : 0) + (PropertyTaxRefund + ManagementTaxRefund);

        /// <summary>
        /// Stored count column; ReturnedChequeAmount below does not update it.
        /// </summary>
        public virtual Decimal ReturnedChequeCount { get; set; }

        decimal _returnedChequeAmount;
        /// <summary>
        /// Sums LocalAmount of Returned cheques on Cheque and PDC vouchers, so ChequeTotal plus
        /// this gives every cheque amount on those vouchers.
        /// </summary>
        public virtual Decimal ReturnedChequeAmount
        {
            get
            {
                if (_returnedChequeAmount > 0 && Vouchers == null)
                    return _returnedChequeAmount;

                if (Vouchers == null || !NHibernateUtil.IsInitialized(Vouchers))
                    return decimal.Zero;

                // This local sums amounts, not a count, and hides the ReturnedChequeCount property
                // inside the getter.
                decimal ReturnedChequeCount = decimal.Zero;
                foreach (var vouchers in Vouchers)
                {
                    if (vouchers.VoucherType == VoucherVO.VoucherTypes.Cheque || vouchers.VoucherType == VoucherVO.VoucherTypes.PDC)
                    {
                        if (vouchers.VoucherCheques != null)
                        {
                            ReturnedChequeCount += vouchers.VoucherCheques.Where(c => c.chequeStatus == VoucherChequeVO.ChequeStatuses.Returned).Sum(c => c.LocalAmount);
                        }
                    }
                }
                return ReturnedChequeCount;
            }
            set
            {
                _returnedChequeAmount = value;
            }
        }

        public virtual Decimal PDCCount { get; set; }

        decimal _pdcAmountLeft;
        /// <summary>
        /// Outstanding AmountLeft of non-returned cheques on PDC vouchers only; plain Cheque
        /// vouchers are not included.
        /// </summary>
        public virtual Decimal PDCAmountLeft
        {
            get
            {
                if (_pdcAmountLeft > 0 && Vouchers == null)
                    return _pdcAmountLeft;

                if (Vouchers == null || !NHibernateUtil.IsInitialized(Vouchers))
                    return decimal.Zero;

                decimal ChequesAmount = decimal.Zero;
                foreach (var vouchers in Vouchers)
                {
                    if (vouchers.VoucherType == VoucherVO.VoucherTypes.PDC && vouchers.VoucherCheques != null)
                    {
                        ChequesAmount += vouchers.VoucherCheques.Where(c => c.chequeStatus != VoucherChequeVO.ChequeStatuses.Returned).Sum(c => c.AmountLeft);
                    }

                }
                return ChequesAmount;
            }
            set
            {
                _pdcAmountLeft = value;
            }
        }

        public virtual Decimal CollectdChequeCount { get; set; }

        decimal _collectdChequeAmountPaid;
        /// <summary>
        /// AmountPaid of non-returned cheques on Cheque and PDC vouchers; the AmountPaid &gt; 0
        /// filter keeps zero and negative amounts out.
        /// </summary>
        public virtual Decimal CollectdChequeAmountPaid
        {
            get
            {
                if (_collectdChequeAmountPaid > 0 && Vouchers == null)
                    return _collectdChequeAmountPaid;

                if (Vouchers == null || !NHibernateUtil.IsInitialized(Vouchers))
                    return decimal.Zero;

                decimal ChequesAmountPaid = decimal.Zero;
                foreach (var vouchers in Vouchers)
                {
                    if (vouchers.VoucherType == VoucherVO.VoucherTypes.Cheque || vouchers.VoucherType == VoucherVO.VoucherTypes.PDC)
                    {
                        if (vouchers.VoucherCheques != null)
                        {
                            ChequesAmountPaid += vouchers.VoucherCheques.Where(c => c.AmountPaid > 0 && c.chequeStatus != VoucherChequeVO.ChequeStatuses.Returned).Sum(c => c.AmountPaid);
                        }
                    }

                }

                return ChequesAmountPaid;
            }
            set
            {
                _collectdChequeAmountPaid = value;
            }
        }

        /// <summary>
        /// Cash counts in full while cheques count only by AmountPaid, so an unpaid cheque raises
        /// PaymentTotal but not this.
        /// </summary>
        public virtual decimal CollectedTotal => this.CashTotal + this.CollectdChequeAmountPaid;

        /// <summary>
        /// Follows FinalTotalIncludingTax, so a preset override changes it. With 1500 due, 400 cash
        /// and 300 paid on cheques, it is 800.
        /// </summary>
        public virtual decimal UnCollectedTotal => this.FinalTotalIncludingTax - this.CollectedTotal;

        /// <summary>
        /// A null LeaseAdditionalFees gives zero. The not-invoiced and invoiced totals split the
        /// list on IsInvoiced and together equal AdditionalFeesTotal, all amounts including tax.
        /// </summary>
        public virtual decimal AdditionalFeesNotInvoicedTotal
        {
            get
            {
                var InvoiceDetails = this.LeaseAdditionalFees;
                return InvoiceDetails == null ? decimal.Zero : InvoiceDetails.Where(x => !x.IsInvoiced).Sum(x => x.AmountIncludeTax);
            }
        }

        public virtual decimal AdditionalFeesInvoicedTotal
        {
            get
            {
                var InvoiceDetails = this.LeaseAdditionalFees;
                return InvoiceDetails == null ? decimal.Zero : InvoiceDetails.Where(x => x.IsInvoiced).Sum(x => x.AmountIncludeTax);
            }
        }

        public virtual decimal AdditionalFeesTotal
        {
            get
            {
                var InvoiceDetails = this.LeaseAdditionalFees;
                return InvoiceDetails == null ? decimal.Zero : InvoiceDetails.Sum(x => x.AmountIncludeTax);
            }
        }

        #endregion Aggregates

        #region Taxes
        public virtual TaxVO PropertyTax { get; set; }
        public virtual AccountVO PropertyTaxAccount { get; set; }
        public virtual decimal PropertyTaxPercentage { get; set; }
        public virtual decimal PropertyTaxAmount { get; set; }
        public virtual bool IsTaxRefund { get; set; }

        /// <summary>
        /// Contracted daily share of the property tax: 300 over a DaysNumber of 30 gives 10. The
        /// decimal division is not rounded here.
        /// </summary>
        public virtual decimal PropertyTaxDailyAmount
        {
            get
            {
                if (DaysNumber == 0)
                    return default;
                return PropertyTaxAmount / DaysNumber;
            }
        }
        /// <summary>
        /// Daily share times actual days, so 12 actual days at 10 give 120. Before check-out
        /// DaysNumberActual is 0, and this is zero.
        /// </summary>
        public virtual decimal PropertyTaxAmountActual
        {
            get
            {
                if (DaysNumberActual == 0)
                    return default;
                return PropertyTaxDailyAmount * DaysNumberActual;
            }
        }
        /// <summary>
        /// With IsTaxRefund set, the unused part of the tax: 300 - 120 = 180 in the example above.
        /// Before check-out the whole tax counts as refund, and when actual days exceed DaysNumber
        /// the result is negative.
        /// </summary>
        public virtual decimal PropertyTaxRefund
        {
            get
            {
                if (IsTaxRefund)
                {
                    return PropertyTaxAmount - PropertyTaxAmountActual;
                }
                return 0;
            }
        }

        public virtual TaxVO ManagementTax { get; set; }
        public virtual AccountVO ManagementTaxAccount { get; set; }
        public virtual decimal ManagementTaxPercentage { get; set; }
        public virtual decimal ManagementTaxAmount { get; set; }
        /// <summary>
        /// Same scheme as the property tax: the amount over contracted days, times actual days, and
        /// refunded only under the shared IsTaxRefund flag.
        /// </summary>
        public virtual decimal ManagementTaxDailyAmount
        {
            get
            {
                if (DaysNumber == 0)
                    return default;
                return ManagementTaxAmount / DaysNumber;
            }
        }
        public virtual decimal ManagementTaxAmountActual
        {
            get
            {
                if (DaysNumberActual == 0)
                    return default;
                return ManagementTaxDailyAmount * DaysNumberActual;
            }
        }
        public virtual decimal ManagementTaxRefund
        {
            get
            {
                if (IsTaxRefund)
                {
                    return ManagementTaxAmount - ManagementTaxAmountActual;
                }
                return 0;
            }
        }
        #endregion Taxes
        #region Complexes

        public virtual RealEstateUnitVO RealEstateUnit { get; set; }

        /// <summary>
        /// Initialized so a new lease can take units before it is saved; NHibernate puts its own
        /// collection in place on load.
        /// </summary>
        public virtual IList<LeaseUnitVO> LeaseUnits { get; set; } = new List<LeaseUnitVO>();

        public virtual CustomerSupplierVO Tenant { get; set; }

        /// <summary>
        /// Mapped inverse with no cascade, so vouchers are saved on their own. The totals above
        /// read it only once it is initialized.
        /// </summary>
        public virtual IList<VoucherVO> Vouchers { get; set; }
        /// <summary>
        /// Null when Vouchers is null. Otherwise it holds the cheques of Cheque and PDC vouchers
        /// with a positive LocalTotal, returned cheques included. Unlike the totals, it enumerates
        /// Vouchers without checking NHibernateUtil.IsInitialized.
        /// </summary>
        public virtual IList<VoucherChequeVO> VoucherChequeList => Vouchers?.Where(voucher => voucher.LocalTotal > 0 && (voucher.VoucherType == VoucherVO.VoucherTypes.Cheque || voucher.VoucherType == VoucherVO.VoucherTypes.PDC))
                                                                             .SelectMany(voucher => voucher.VoucherCheques ?? Enumerable.Empty<VoucherChequeVO>())
                                                                             .ToList();

        /// <summary>
        /// Every Cash voucher whatever its amount, so it can hold more entries than
        /// PaymentCashCount counts.
        /// </summary>
        public virtual IList<VoucherVO> VoucherCashList => Vouchers?.Where(o => o.VoucherType == VoucherVO.VoucherTypes.Cash).ToList();


        public virtual IList<ConditionVO> Conditions { get; set; }

        /// <summary>
        /// Mapped with Cascade.All, so saving or deleting the lease does the same to this voucher
        /// and to EntryVoucherCheckOut.
        /// </summary>
        public virtual VoucherVO EntryVoucher { get; set; }
        public virtual VoucherVO EntryVoucherCheckOut { get; set; }

        public virtual AccountVO TenantAccount { get; set; }

        public virtual AccountVO PropertyOwner { get; set; }

        public virtual AccountVO PropertyRevenue { get; set; }

        public virtual AccountVO UnearnedRevenue { get; set; }

        public virtual AccountVO InsuranceAccount { get; set; }

        public virtual AccountVO ManagementRevenue { get; set; }

        public virtual AccountVO OtherFeeAccount { get; set; }

        public virtual AmortizationVO Amortization { get; set; }

        public virtual AmortizationVO ManagementRevenueAmortization { get; set; }

        public virtual TemplateVO Classification { get; set; }

        public virtual OrderVO OrderRequest { get; set; }

        public virtual IList<LeaseOrderVO> LeaseOrders { get; set; }

        public virtual IList<LeaseInvoiceVO> LeaseInvoices { get; set; }

        public virtual IList<AdditionalFeeInvoiceVO> AdditionalFeeInvoiceList { get; set; }

        public virtual IList<LeaseVoucherVO> LeaseVouchers { get; set; }

        public virtual IList<LeaseAdditionalFeeVO> LeaseAdditionalFees { get; set; }

        public virtual IList<FileVO> Files { get; set; }

        public virtual IList<InstallmentVO> InstallmentList { get; set; }

        #endregion Complexes
    }

    /// <summary>
    /// Maps only stored fields; computed properties, preset totals, RealEstateSetting, UnitsName
    /// and Files get no column.
    /// </summary>
    public class LeaseMap : EntityWithNameAndUserEditedCreatedDateMapping<LeaseVO>
    {
        public LeaseMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.UnitCount);
            Map(e => e.RentalKind);
            Map(e => e.Kind);
            Map(e => e.ContractDate);
            Map(e => e.StartDate);
            Map(e => e.EndDate);
            Map(e => e.DaysNumber);
            Map(e => e.DailyRentalFee);
            Map(e => e.RentalValue);
            Map(e => e.UnearnedRevenueAmount);
            Map(e => e.EarnedRevenueAmount);
            Map(e => e.Note);
            Map(e => e.Status);
            Map(e => e.LeaseType);
            Map(e => e.Insurance);
            Map(e => e.ManagementRevenueValue);
            Map(e => e.OtherFee);
            Map(e => e.EntryVoucherNote);
            // With Cascade.None, saving a lease writes only the foreign key and never pushes
            // changes into the referenced user, taxes or accounts.
            References(e => e.UserCreated, "UserCreated").Cascade.None();
            Map(e => e.CreationStartDateTime);
            Map(e => e.CreationEndDateTime);
            Map(e => e.IsMultiUnits);
            Map(e => e.CheckOutDate);
            Map(e => e.Discount);
            Map(e => e.CheckOuOtherCharge);
            Map(e => e.CheckOutChargeDays);
            Map(e => e.InsuranceReturn);
            Map(e => e.CheckOutNote);
            Map(e => e.IsInsuranceReturn);
            Map(e => e.IsPreviousInsuranceReturn);
            Map(e => e.AutoRenew);
            Map(e => e.PaymentChequeCount);
            Map(e => e.ReturnedChequeCount);
            Map(e => e.PDCCount);
            Map(e => e.CollectdChequeCount);
            References(e => e.PropertyTax, "PropertyTax").Cascade.None();
            References(e => e.PropertyTaxAccount, "PropertyTaxAccount").Cascade.None();
            Map(e => e.PropertyTaxPercentage);
            Map(e => e.PropertyTaxAmount);
            Map(e => e.IsTaxRefund);
            References(e => e.ManagementTax, "ManagementTax").Cascade.None();
            References(e => e.ManagementTaxAccount, "ManagementTaxAccount").Cascade.None();
            Map(e => e.ManagementTaxPercentage);
            Map(e => e.ManagementTaxAmount);
            // Merging a lease also merges its unit.
            References(e => e.RealEstateUnit, "RealEstateUnit").Cascade.Merge();
            // With Inverse, the lease side does not write the key column, and AllDeleteOrphan
            // deletes a unit once it is removed from the list; the other child lists below work
            // the same way on their own key columns.
            HasMany(e => e.LeaseUnits).KeyColumn("LeaseParent").Inverse().Cascade.AllDeleteOrphan();
            References(e => e.Tenant, "Tenant").Cascade.None();
            // Vouchers load under the Lease key but are never saved, updated or deleted through
            // the lease.
            HasMany(e => e.Vouchers).KeyColumn("Lease").Inverse().Cascade.None();
            HasMany(e => e.Conditions).KeyColumn("Lease").Inverse().Cascade.AllDeleteOrphan();
            // The only references that cascade save, update and delete are this one and
            // EntryVoucherCheckOut.
            References(e => e.EntryVoucher, "EntryVoucher").Cascade.All();
            References(e => e.EntryVoucherCheckOut, "EntryVoucherCheckOut").Cascade.All();
            References(e => e.TenantAccount, "TenantAccount").Cascade.None();
            References(e => e.PropertyOwner, "PropertyOwner").Cascade.None();
            References(e => e.PropertyRevenue, "PropertyRevenue").Cascade.None();
            References(e => e.UnearnedRevenue, "UnearnedRevenue").Cascade.None();
            References(e => e.InsuranceAccount, "InsuranceAccount").Cascade.None();
            References(e => e.ManagementRevenue, "ManagementRevenue").Cascade.None();
            References(e => e.OtherFeeAccount, "OtherFeeAccount").Cascade.None();
            References(e => e.Amortization, "Amortization").Cascade.None();
            References(e => e.ManagementRevenueAmortization, "ManagementRevenueAmortization").Cascade.None();
            References(e => e.Classification, "Classification").Cascade.None();
            References(e => e.OrderRequest, "OrderRequest").Cascade.None();
            HasMany(e => e.LeaseOrders).KeyColumn("LeaseParent").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.LeaseInvoices).KeyColumn("LeaseParent").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.AdditionalFeeInvoiceList).KeyColumn("Lease").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.LeaseVouchers).KeyColumn("LeaseParent").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.LeaseAdditionalFees).KeyColumn("Lease").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.InstallmentList).KeyColumn("Lease").Inverse().Cascade.AllDeleteOrphan();
        }
    }

}
