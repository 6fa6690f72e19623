/*
 * Supplies the application's user-facing captions, labels, messages and numeric format strings in
 * two languages: Arabic text when AppBaseEntity.RightToLeft is true, English otherwise. Each
 * static member reads that flag again on every get and keeps no state of its own, so the text
 * follows the flag's value at the moment of the read. A caption already copied into a control does
 * not change when the flag flips later. Several members put AppBaseEntity.Fraction into a
 * composite format item such as {0:n2}; callers must pass these to String.Format, or to a
 * display-format setting, together with the amount. Three static methods map invoice kinds,
 * voucher kinds and order type/kind pairs to fixed name strings that do not depend on language.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    namespace CommonMethods
    {
        /// <summary>
        /// The class has no fields and no constructor logic, so there is nothing to initialize or
        /// reset. The only shared inputs are AppBaseEntity.RightToLeft and AppBaseEntity.Fraction,
        /// read on each access. The class is not declared static, so new HelperName() compiles, but
        /// the object has no instance members; every use goes through the type name.
        /// </summary>
        public class HelperName
        {
            /// <summary>
            /// Composite format with a label: Fraction becomes the precision digits of an 'n'
            /// specifier. With Fraction printing as 2, the English text is "{0:n2} = Total Credit",
            /// and String.Format(SumCredit, 1234.5) yields "1,234.50 = Total Credit" under an
            /// English culture. The string is rebuilt on every get, so a later change to Fraction
            /// shows up at the next read; there is no cache to clear.
            /// </summary>
            public static string SumCredit
            {
                get
                {
                    // Both branches start with the same format item, so the amount has the same
                    // precision in either language; only the label after it differs. Group and
                    // decimal marks come from the culture of the formatting call, not from
                    // RightToLeft.
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = إجمالي دائن";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = Total Credit";

                }
            }
            /// <summary>
            /// Built the same way as SumCredit. In the Arabic branch the label follows the closing
            /// brace directly, with no " = " between them. The English branch keeps the "{0:n2} =
            /// Debit Sum" layout when Fraction prints as 2.
            /// </summary>
            public static string DebitSum
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "}مجموع مدين";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = Debit Sum";
                }
            }
            /// <summary>
            /// Bare caption with no format item, so it can be assigned to a header as is. SumCredit
            /// and DebitSum, by contrast, must go through String.Format with the amount first.
            /// </summary>
            public static string TotalDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي مدين";
                    else
                        return "Total Debit";
                }
            }
            /// <summary>
            /// ReturnDate and ReturnNote stand apart from the Return*Total / Return*Count pairs
            /// that follow; they carry no amount or count and embed no format item.
            /// </summary>
            public static string ReturnDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ العودة";
                    else
                        return "Return Date";
                }
            }
            /// <summary>
            /// First of five Total/Count pairs for returns: Cash, Credit, Order, WithoutVoucher and
            /// Invoices. Each pair shares its middle word and differs only in the Total or Count
            /// ending. None embeds a format item, so the figures are formatted separately. The
            /// AdditionalCost pair sits between the Credit and Order pairs and does not affect
            /// them.
            /// </summary>
            public static string ReturnCashTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي المرتجع نقداً";
                    else
                        return "Return Cash Total";
                }
            }
            public static string ReturnCashCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد المرتجع نقداً";
                    else
                        return "Return Cash Count";
                }
            }
            public static string ReturnCreditTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي المرتجع دائن";
                    else
                        return "Return Credit Total";
                }
            }
            public static string ReturnCreditCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد المرتجع دائن";
                    else
                        return "Return Credit Count";
                }
            }


            public static string AdditionalCost
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تكلفة إضافية";
                    else
                        return "Additional Cost";
                }
            }

            /// <summary>
            /// Prompt form of AdditionalCost: both languages put a select verb in front of the same
            /// wording AdditionalCost returns. The two are separate literals, so a change to one
            /// does not reach the other.
            /// </summary>
            public static string SelectAdditionalCost
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اختيار تكلفة إضافية";
                    else
                        return "Select Additional Cost";
                }
            }

            public static string ReturnOrderTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي المرتجع طلبات";
                    else
                        return "Return Order Total";
                }
            }
            public static string ReturnOrderCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد المرتجع طلبات";
                    else
                        return "Return Order Count";
                }
            }

            /// <summary>
            /// Both WithoutVoucher texts contain the same Arabic qualifier that the standalone
            /// WithoutVoucher caption returns further down. All are separate literals, so editing
            /// one does not update the others.
            /// </summary>
            public static string ReturnWithoutVoucherTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي المرتجع بدون قيد";
                    else
                        return "Return Without Voucher Total";
                }
            }
            public static string ReturnWithoutVoucherCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد المرتجع بدون قيد";
                    else
                        return "Return Without Voucher Count";
                }
            }

            public static string ReturnInvoicesTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي المرتجع فواتير";
                    else
                        return "Return Invoices Total";
                }
            }
            public static string ReturnInvoicesCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد المرتجع فواتير";
                    else
                        return "Return Invoices Count";
                }
            }

            public static string ReturnNote
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "بيان العودة";
                    else
                        return "Return Note";
                }
            }
            /// <summary>
            /// Same Arabic words as the label part of SumCredit's Arabic string, but with no format
            /// item, so it fits a header where the amount sits in its own cell. TotalDebit is the
            /// debit counterpart.
            /// </summary>
            public static string TotalCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي دائن";
                    else
                        return "Total Credit";
                }
            }
            /// <summary>
            /// Property, PropertyCode, SaleProperty and PurchaseProperty are plain captions. They
            /// are spread apart in the class but share the English word Property, and each has its
            /// own literals.
            /// </summary>
            public static string Property
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الخصائص";
                    else
                        return "Property";
                }
            }
            /// <summary>
            /// Supplies caption text for a save-to-server action only; reading it saves nothing.
            /// </summary>
            public static string ServerReportSave
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حفظ التقرير على السيرفر";
                    else
                        return "Server Report Save";
                }
            }
            /// <summary>
            /// The four Contracting* members (Retention, Advance, VatAmount, Net) read "Contract
            /// ..." in English, not "Contracting ...". A text search for the member name will not
            /// find these captions in exported reports.
            /// </summary>
            public static string ContractingRetention
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المحتجزات";
                    else
                        return "Contract Retention";
                }
            }
            public static string ContractingAdvance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دفعه مقدمه";
                    else
                        return "Contract Advance";
                }
            }
            public static string ContractingVatAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ضريبة القيمة المضافة";
                    else
                        return "Contract Vat Amount";
                }
            }

            public static string ContractingNet
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الصافي";
                    else
                        return "Contract Net";
                }
            }
            public static string PropertyCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الخاصية";
                    else
                        return "Property Code";
                }
            }
            public static string SaleProperty
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "خصائص المبيع";
                    else
                        return "Sale Property";
                }
            }
            public static string PurchaseProperty
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "خصائص الشراء";
                    else
                        return "Purchase Property";
                }
            }
            /// <summary>
            /// Purchase and ReturnPurchase are captions only. The matching invoice kinds go through
            /// GetInvoiceName, which returns "frmInvoicePurchase" and "frmInvoiceReturnPurchase" no
            /// matter what these texts say.
            /// </summary>
            public static string Purchase
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المشتريات";
                    else
                        return "Purchase";
                }
            }
            public static string ReturnPurchase
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "استرجاع المشتريات";
                    else
                        return "Return Purchase";
                }
            }

            /// <summary>
            /// Card captions (TotalCard, Card, CardInvoiceCount, and CardSum further down) are
            /// separate literals from the cash captions. Editing one set leaves the other
            /// unchanged.
            /// </summary>
            public static string TotalCard
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي البطاقة";
                    else
                        return "Total Card";
                }
            }

            public static string Card
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "البطاقة";
                    else
                        return "Card";
                }
            }
            public static string CardInvoiceCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد البطاقة";
                    else
                        return "Card Invoice Count";
                }
            }
            /// <summary>
            /// Format-only member: no label and no language test, so both modes get the same text.
            /// With Fraction printing as 2 it is "{0:n2}" (1234.5 gives "1,234.50" in an English
            /// culture); with Fraction as 0 it is "{0:n0}" (1234.56 gives "1,235"). DiscountTotal,
            /// TotalNet, TotalProfit, TotalNetExcludingTax and TotalTax return exactly the same
            /// string.
            /// </summary>
            public static string Sum
            {
                get
                {
                    return "{0:n" + AppBaseEntity.Fraction.ToString() + "}";
                }
            }
            /// <summary>
            /// Same output as Sum, but built by its own expression. A change to how discounts are
            /// formatted must be made here and does not touch Sum or the other totals.
            /// </summary>
            public static string DiscountTotal
            {
                get
                {
                    return "{0:n" + AppBaseEntity.Fraction.ToString() + "}";
                }
            }

            /// <summary>
            /// Pairs with TotalNetCaption (header text) and TotalNetLabel (colon-ended prefix).
            /// Only this member takes the amount as its {0} argument.
            /// </summary>
            public static string TotalNet
            {
                get
                {
                    return "{0:n" + AppBaseEntity.Fraction.ToString() + "}";
                }
            }

            /// <summary>
            /// Abbreviated header. InvoiceTotalCaption returns the same English "T.Net" but a
            /// different Arabic text, so the two headers look alike in English and differ in
            /// Arabic.
            /// </summary>
            public static string TotalNetCaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.الصافي";
                    else
                        return "T.Net";
                }
            }
            /// <summary>
            /// Abbreviated the same way as TotalNetCaption in both languages: a short prefix, a
            /// dot, then the noun.
            /// </summary>
            public static string TotalInvoices
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.الفواتير";
                    else
                        return "T.Invoices";
                }
            }

            /// <summary>
            /// ShiftFromTime and ShiftToTime label the two ends of a time range. ShiftEnd,
            /// ShiftHours and ShiftWorkHours are separate headers; ShiftHours and ShiftWorkHours
            /// return different Arabic texts, so they cannot stand in for each other in Arabic
            /// mode.
            /// </summary>
            public static string ShiftFromTime
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوردية من الوقت";
                    else
                        return "Shift From Time";
                }
            }

            public static string ShiftToTime
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوردية إلى الوقت";
                    else
                        return "Shift To Time";
                }
            }

            public static string ShiftEnd
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "انتهاء الوردية";
                    else
                        return "Shift End";
                }
            }

            public static string ShiftHours
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ساعات الوردية";
                    else
                        return "Shift Hours";
                }
            }
            public static string ShiftWorkHours
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ساعات المناوبه";
                    else
                        return "Shift Work Hours";
                }
            }

            public static string Time
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوقت";
                    else
                        return "Time";
                }
            }
            public static string TotalNetInvoiced
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.الصافي فاتورة";
                    else
                        return "T.Net TotalNet Invoiced";
                }
            }
            /// <summary>
            /// English text is "Invoice Balance", without the Total in the member name. It is a
            /// caption only, unlike Balance, which embeds a format item.
            /// </summary>
            public static string TotalInvoiceBalance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد الفواتير";
                    else
                        return "Invoice Balance";
                }
            }
            /// <summary>
            /// Arabic text is the same as BalanceDebit's, while the English differs ("Total Balance
            /// Debit" vs "Balance Debit"). In Arabic mode the two headers cannot be told apart.
            /// </summary>
            public static string TotalBalanceDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد مدين";
                    else
                        return "Total Balance Debit";
                }
            }
            /// <summary>
            /// Mirror of TotalBalanceDebit: the Arabic equals BalanceCredit's Arabic, and only the
            /// English adds the Total prefix.
            /// </summary>
            public static string TotalBalanceCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد دائن";
                    else
                        return "Total Balance Credit";
                }
            }
            /// <summary>
            /// English text drops the RSD prefix of the member name and reads "Notification Id", so
            /// the member is found by name, not by its text.
            /// </summary>
            public static string RSDNotificationId
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم الموافقة";
                    else
                        return "Notification Id";
                }
            }
            public static string TotalNetNotInvoiced
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.الصافي غير الفاتورة";
                    else
                        return "T.Net TotalNet Not Invoiced";
                }
            }
            /// <summary>
            /// PaymentTotal and PaymentTotalCount (further down) form a sum/count caption pair.
            /// PaymentAmount and PaymentLeft are the format-string versions that take the figure as
            /// {0}.
            /// </summary>
            public static string PaymentTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الدفعات";
                    else
                        return "Payment Total";
                }
            }
            /// <summary>
            /// Generic total caption. InvoiceTotalCaption reuses this Arabic text word for word,
            /// while its English is the abbreviation "T.Net".
            /// </summary>
            public static string Total
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الإجمالي";
                    else
                        return "Total";
                }
            }
            /// <summary>
            /// SaleTotal and SaleTotalNet pair as gross and net sale headers; neither embeds a
            /// format item.
            /// </summary>
            public static string SaleTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي المبيعات";
                    else
                        return "Sale Total";
                }
            }
            public static string SaleTotalNet
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي صافي المبيعات";
                    else
                        return "Sale Total Net";
                }
            }
            public static string TipsAmount
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي البقشيش";
                    else
                        return "Tips Amount";
                }
            }
            /// <summary>
            /// Caption text only. The matching invoice kind goes through GetInvoiceName, which
            /// returns "frmInvoiceReturnSale" in either language.
            /// </summary>
            public static string ReturnSale
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "إسترجاع المبيعات";
                    else
                        return "Return Sale";
                }
            }
            /// <summary>
            /// Start of the period captions: movement, duration and balance of a period, then debit
            /// and credit before and during it, their totals, balances before and during, and the
            /// period balance totals. They are headers only; no amount is computed or formatted
            /// here.
            /// </summary>
            public static string PeriodMovement
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حركة الفتره";
                    else
                        return "Period Movement";
                }
            }
            public static string DurationPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفترة";
                    else
                        return "Duration Period";
                }
            }
            public static string BalancePeriod
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "رصيد الفتره";
                    else
                        return "Balance Period";
                }
            }
            public static string DebitPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مدين الفترة";
                    else
                        return "Debit Period";
                }
            }
            public static string CreditPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دائن الفترة";
                    else
                        return "Credit Period";
                }
            }
            /// <summary>
            /// DebitBeforePeriod / CreditBeforePeriod and BeforeTotalDebit / BeforeTotalCredit are
            /// separate literals. In English they differ in word order and by the Total word
            /// ("Debit Before Period" vs "Before Total Debit").
            /// </summary>
            public static string DebitBeforePeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مدين قبل الفترة";
                    else
                        return "Debit Before Period";
                }
            }
            public static string CreditBeforePeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دائن قبل الفترة";
                    else
                        return "Credit Before Period";
                }
            }

            public static string BeforeTotalDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي مدين قبل الفترة";
                    else
                        return "Before Total Debit";
                }
            }

            public static string BeforeTotalCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي دائن قبل الفترة";
                    else
                        return "Before Total Credit";
                }
            }
            /// <summary>
            /// The During* totals parallel the Before* totals above and DebitDuringPeriod /
            /// CreditDuringPeriod below. Each is its own literal, so changing the period wording
            /// means editing all of them.
            /// </summary>
            public static string DuringTotalDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي مدين خلال الفترة";
                    else
                        return "During Total Debit";
                }
            }
            public static string DuringTotalCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي دائن خلال الفترة";
                    else
                        return "During Total Credit";
                }
            }
            public static string BalanceBeforeCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد دائن قبل الفترة";
                    else
                        return "Balance Before Credit";
                }
            }
            public static string BalanceBeforeDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد مدين قبل الفترة";
                    else
                        return "Balance Before Debit";
                }
            }

            public static string DebitDuringPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مدين خلال الفترة";
                    else
                        return "Debit During Period";
                }
            }
            public static string CreditDuringPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دائن خلال الفترة";
                    else
                        return "Credit During Period";
                }
            }


            /// <summary>
            /// Single-column before-period balance, without a debit or credit split.
            /// </summary>
            public static string BalanceBeforePeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد قبل الفترة";
                    else
                        return "Balance Before Period";
                }
            }

            /// <summary>
            /// English text reverses the member name's order and reads "Period Credit Balance", so
            /// the English caption has no Total word.
            /// </summary>
            public static string TotalCreditPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد دائن الفترة";
                    else
                        return "Period Credit Balance";
                }
            }
            /// <summary>
            /// Same reversal as TotalCreditPeriod: the English reads "Period Debit Balance".
            /// </summary>
            public static string TotalDebitPeriod
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد مدين الفترة";
                    else
                        return "Period Debit Balance";
                }
            }

            /// <summary>
            /// English text is "PDC/CUC", two acronyms joined by a slash, while PDCAmountLeft and
            /// PDCCount below use only PDC. Use the acronyms as they stand.
            /// </summary>
            public static string PDC
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الشيكات الاجلة";
                    else
                        return "PDC/CUC";
                }
            }
            /// <summary>
            /// CUSTOMERBALANCE and SUPPLIERBALANCE return upper-case English with a space the
            /// member names lack. A case-sensitive comparison against "Customer Balance" fails.
            /// </summary>
            public static string CUSTOMERBALANCE
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد العملاء";
                    else
                        return "CUSTOMER BALANCE";
                }
            }
            public static string SUPPLIERBALANCE
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد المورد";
                    else
                        return "SUPPLIER BALANCE";
                }
            }
            /// <summary>
            /// Start of the cheque captions: the generic word, the total, collected amount and
            /// count, PDC amount left and count, returned amount and count, and the list title. The
            /// amount/count pairs are plain captions with no format item.
            /// </summary>
            public static string Cheque
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الشيكات";
                    else
                        return "Cheque";
                }
            }
            public static string ChequeTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الشيكات";
                    else
                        return "Cheque Total";
                }
            }
            public static string CollectdChequeAmountPaid
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الشيكات المحصلة";
                    else
                        return "Collectd Cheque Amount Paid";
                }
            }
            public static string CollectdChequeCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الشيكات المحصلة";
                    else
                        return "Collectd Cheque Count";
                }
            }
            public static string PDCAmountLeft
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "متبقي الشيكات الأجله";
                    else
                        return "PDC Amount Left";
                }
            }
            /// <summary>
            /// English text is "PDC Amount Count", so the English header includes Amount even
            /// though the member name does not.
            /// </summary>
            public static string PDCCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الشيكات الأجله";
                    else
                        return "PDC Amount Count";
                }
            }
            public static string ReturnedChequeAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الشيكات المرتجع";
                    else
                        return "Returned Cheque Amount";
                }
            }
            public static string ReturnedChequeCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الشيكات المرتجع";
                    else
                        return "Returned Cheque Count";
                }
            }
            public static string ChequesList
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دليل الشيكات";
                    else
                        return "Cheques List";
                }
            }
            /// <summary>
            /// English is plain "Cheque Count"; the Payment prefix of the member name appears in
            /// neither text.
            /// </summary>
            public static string PaymentChequeCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الشيكات";
                    else
                        return "Cheque Count";
                }
            }
            /// <summary>
            /// CashTotal and CashSum are different literals with different Arabic texts for the
            /// total, so they cannot be swapped without changing what Arabic users see.
            /// </summary>
            public static string CashTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي نقدا";
                    else
                        return "Cash Total";
                }
            }
            public static string Cash
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نقدا";
                    else
                        return "Cash";
                }
            }
            public static string CashSum
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموع نقدا";
                    else
                        return "Cash Sum";
                }
            }
            public static string CardSum
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "مجموع البطاقة";
                    else
                        return "Card Sum";
                }
            }

            public static string CashFlow
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التدفقات نقدية";
                    else
                        return "Cash Flow";
                }
            }

            /// <summary>
            /// Count of cash payments. PaymentChequeCount is the cheque counterpart and
            /// PaymentTotalCount counts all payments.
            /// </summary>
            public static string PaymentCashCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد دفعات نقدا";
                    else
                        return "Payment Cash Count";
                }
            }
            /// <summary>
            /// Generic count caption with no subject, separate from InvoiceCount, LogsCount and the
            /// *Count pairs.
            /// </summary>
            public static string Count
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "العدد";
                    else
                        return "Count";
                }
            }
            /// <summary>
            /// Breaks and TotalBreakHours pair as a list header and its summed hours.
            /// </summary>
            public static string Breaks
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفواصل";
                    else
                        return "Breaks";
                }
            }
            public static string TotalBreakHours
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي ساعات الفواصل";
                    else
                        return "Total Break Hours";
                }
            }
            public static string ExpiryDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الصلاحية";
                    else
                        return "Expiry Date";
                }
            }
            /// <summary>
            /// English text reverses the member name ("Expired Leases"). LeasesExpiryStatus and
            /// LeasesCollection further down are the related lease titles.
            /// </summary>
            public static string LeaseExpired
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عقود الإيجار منتهية الصلاحية";
                    else
                        return "Expired Leases";
                }
            }
            /// <summary>
            /// Upper-case English "RECEIVALBE CHQ" keeps the member name's letters as they stand.
            /// PAYABLECHQ is the counterpart.
            /// </summary>
            public static string RECEIVALBECHQ
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الشيكات المستلمه";
                    else
                        return "RECEIVALBE CHQ";
                }
            }
            /// <summary>
            /// English text ends with "F." and no trailing space, so text appended directly runs
            /// into it. REVENUESDETAILS ends the same way.
            /// </summary>
            public static string EXPENSESDETAILS
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تفاصيل المصاريف من";
                    else
                        return "EXPENSES DETAILS F.";
                }
            }
            public static string REVENUESDETAILS
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تفاصيل الإيرادات من";
                    else
                        return "REVENUES DETAILS F.";
                }
            }
            public static string PAYABLECHQ
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الشيكات المدفوعه";
                    else
                        return "PAYABLE CHQ";
                }
            }
            public static string LeasesExpiryStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة عقود الإيجار";
                    else
                        return "Leases Expiry Status";
                }
            }
            public static string LeasesCollection
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تحصيل الإيجارات";
                    else
                        return "Leases Collection";
                }
            }
            /// <summary>
            /// Bare invoice count header. CardInvoiceCount, MultiInvoiceCount and
            /// CreditInvoiceCount narrow it by payment method.
            /// </summary>
            public static string InvoiceCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الفواتير";
                    else
                        return "Invoice Count";
                }
            }

            /// <summary>
            /// Prefix label: the English ends in a colon and a space, the Arabic in a colon only.
            /// So "T.Net: " + "12.00" reads "T.Net: 12.00" in English, while the Arabic joined the
            /// same way has no gap before the number.
            /// </summary>
            public static string TotalNetLabel
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.الصافي:";
                    else
                        return "T.Net: ";
                }
            }

            /// <summary>
            /// Format-only, same string as Sum. With Fraction printing as 3 it is "{0:n3}", which
            /// turns 12.5 into "12.500" in an English culture.
            /// </summary>
            public static string TotalProfit
            {
                get
                {

                    return "{0:n" + AppBaseEntity.Fraction.ToString() + "}";
                }
            }
            /// <summary>
            /// Same format string as Sum. Its header is TotalNetExcludingTaxaption just below,
            /// whose name is used as it stands.
            /// </summary>
            public static string TotalNetExcludingTax
            {
                get
                {
                    return "{0:n" + AppBaseEntity.Fraction.ToString() + "}";
                }
            }
            /// <summary>
            /// Abbreviated header in both languages, in the style of TotalNetCaption and
            /// TotalTaxCaption.
            /// </summary>
            public static string TotalNetExcludingTaxaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.قبل الضريبة";
                    else
                        return "T.Exclude Tax";
                }
            }
            public static string AccountCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الحساب";
                    else
                        return "Account Code";
                }
            }
            public static string CostCenterCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود مركز الكلفة";
                    else
                        return "CostCenter Code";
                }
            }
            /// <summary>
            /// Start of HR report titles: monthly salary, salary calculation, attendance report,
            /// summary and item, salary detail. These are full titles, not column headers.
            /// </summary>
            public static string SalaryMonthlyReport
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير الراتب الشهري";
                    else
                        return "Salary Monthly Report";
                }
            }
            /// <summary>
            /// English title is "Salary Calculation Report"; the Index in the member name appears
            /// in neither text.
            /// </summary>
            public static string SalaryCalculationIndex
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير حساب الراتب";
                    else
                        return "Salary Calculation Report";
                }
            }
            public static string AttendanceEmployeeReport
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير دوام الموظفين";
                    else
                        return "Attendance Employee Report";
                }
            }
            public static string AttendanceEmployeeSummary
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ملخص حضور الموظفين";
                    else
                        return "Attendance Employee Summary";
                }
            }
            /// <summary>
            /// The Arabic text begins with a space and the English does not. Trim, equality checks
            /// and width calculations all see that extra leading character.
            /// </summary>
            public static string AttendanceEmployeeItem
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return " بطاقة حضور الموظف";
                    else
                        return "Attendance Employee Item";
                }
            }
            public static string SalaryDetailReport
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير تفصيل الرواتب";
                    else
                        return "Salary Detail Report";
                }
            }
            public static string ItemCost
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كلفة المادة";
                    else
                        return "Item Cost";
                }
            }
            public static string Reference
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المرجعية";
                    else
                        return "Reference";
                }
            }
            public static string ProfitCalculation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تسبة الربح";
                    else
                        return "Profit Calculation";
                }
            }
            public static string AccountName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اسم الحساب";
                    else
                        return "Account Name";
                }
            }
            /// <summary>
            /// English text is "Main Account", reversing the member name's word order.
            /// </summary>
            public static string AccountMain
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحساب الرئيسي";
                    else
                        return "Main Account";
                }
            }
            /// <summary>
            /// Tax captions: number, percentage, amount, taxed price and the bare Tax word.
            /// TotalTax and TotalTaxCaption cover the summed tax value and its header separately.
            /// </summary>
            public static string TaxNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرقم الضريبي";
                    else
                        return "Tax Number";
                }
            }
            public static string TaxPercentage
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النسبة الضريبية";
                    else
                        return "Tax Percentage";
                }
            }
            public static string TaxAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "قيمة الضريبة";
                    else
                        return "Tax Amount";
                }
            }
            public static string TaxedPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر شامل الضريبة";
                    else
                        return "Taxed Price";

                }
            }
            public static string Tax
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الضريبة";
                    else
                        return "Tax";
                }
            }
            /// <summary>
            /// Generic special number caption. MaintenanceJobSpecialNumber further down has its own
            /// Arabic and English texts.
            /// </summary>
            public static string SpecialNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم خاص";
                    else
                        return "Special Number";
                }
            }
            /// <summary>
            /// English text adds a " - Items" suffix with a spaced hyphen, the same separator the
            /// ByStatus report titles use.
            /// </summary>
            public static string TaxReturnItems
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الآقرار الضريبي";
                    else
                        return "Tax Return - Items";
                }
            }
            /// <summary>
            /// ReturnInvoices, InvoiceSource and QuantityReturned all begin their Arabic text with
            /// a space, unlike their English texts. Trimmed or compared captions differ by that
            /// leading character.
            /// </summary>
            public static string ReturnInvoices
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return " الفواتير المسترجعه";
                    else
                        return "Return Invoices";
                }
            }
            public static string InvoiceSource
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return " مصدر الفاتورة";
                    else
                        return "Invoice Source";
                }
            }
            public static string QuantityReturned
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return " الكمية المسترجعه";
                    else
                        return "Quantity Returned";
                }
            }
            public static string Transfer
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نقل";
                    else
                        return "Transfer";
                }
            }
            /// <summary>
            /// Format-only twin of Sum for the summed tax. TotalTaxCaption supplies the abbreviated
            /// header shown beside it.
            /// </summary>
            public static string TotalTax
            {
                get
                {
                    return "{0:n" + AppBaseEntity.Fraction.ToString() + "}";
                }
            }
            /// <summary>
            /// Labelled format string for the paid amount. With Fraction 2 the English text is
            /// "{0:n2} = AmountPaid", so formatting 250 gives "250.00 = AmountPaid".
            /// AmountPaidCaption gives the bare label and AmountPaidLabel the colon-ended one.
            /// </summary>
            public static string AmountPaid
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return " = {0:n" + AppBaseEntity.Fraction.ToString() + "} = م.المدفوع";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = AmountPaid";
                }
            }
            /// <summary>
            /// English keeps the run-together "AmountPaid" of the member name, the same spelling
            /// AmountPaid and AmountPaidLabel use.
            /// </summary>
            public static string AmountPaidCaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.المدفوع";
                    else
                        return "AmountPaid";
                }
            }
            /// <summary>
            /// Colon-ended prefix with no trailing space in either language, unlike TotalNetLabel's
            /// English. A caller joining a number must add the gap itself.
            /// </summary>
            public static string AmountPaidLabel
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.المدفوع:";
                    else
                        return "AmountPaid:";
                }
            }
            /// <summary>
            /// Labelled format string for a balance, with the number first in both languages. With
            /// Fraction 2, String.Format with -75 produces "-75.00 = Balance" in an English
            /// culture; the minus sign comes from the n specifier. BalanceCaption and BalanceName
            /// return the bare word.
            /// </summary>
            public static string Balance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = الرصيد";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = Balance";
                }
            }
            /// <summary>
            /// Opening debit and credit captions. BeginningBalance and EndingBalance further down
            /// are separate single-column captions.
            /// </summary>
            public static string OpeningBalanceDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد مدين افتتاحي";
                    else
                        return "Opening Balance Debit";
                }
            }
            public static string OpeningBalanceCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد دائن افتتاحي";
                    else
                        return "Opening Balance Credit";
                }
            }

            /// <summary>
            /// Same texts as BalanceName in both languages, but from separate literals, so one can
            /// change without the other.
            /// </summary>
            public static string BalanceCaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد";
                    else
                        return "Balance";
                }
            }

            public static string BalanceByStore
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد حسب المتجر";
                    else
                        return "Balance By Store";
                }
            }

            /// <summary>
            /// Arabic equals TotalBalanceDebit's Arabic; only the English tells the two apart.
            /// </summary>
            public static string BalanceDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد مدين";
                    else
                        return "Balance Debit";
                }
            }

            /// <summary>
            /// Arabic equals TotalBalanceCredit's Arabic; the English drops the Total prefix.
            /// </summary>
            public static string BalanceCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد دائن";
                    else
                        return "Balance Credit";
                }
            }

            /// <summary>
            /// BalanceDuringCredit and BalanceDuringDebit follow the Balance*Before* pattern with a
            /// during word in place of the before word. The English keeps the direction word last.
            /// </summary>
            public static string BalanceDuringCredit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد دائن خلال الفترة";
                    else
                        return "Balance During Credit";
                }
            }
            public static string BalanceDuringDebit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد مدين خلال الفترة";
                    else
                        return "Balance During Debit";
                }
            }

            public static string RemainingBalance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد المتبقي";
                    else
                        return "Remaining Balance";
                }
            }


            /// <summary>
            /// Maps an invoice kind to a fixed string. Each of the eight listed kinds gets
            /// "frmInvoice" followed by the kind's member name, e.g. Kinds.Sale gives
            /// "frmInvoiceSale" and Kinds.ReturnPurchase gives "frmInvoiceReturnPurchase". The
            /// result ignores RightToLeft, so it is the same in both language modes.
            /// </summary>
            public static string GetInvoiceName(Data.VO.Store.InvoiceVO.Kinds kind)
            {
                switch (kind)
                {
                    case Data.VO.Store.InvoiceVO.Kinds.Sale:
                        return "frmInvoiceSale";
                    case Data.VO.Store.InvoiceVO.Kinds.Purchase:
                        return "frmInvoicePurchase";
                    case Data.VO.Store.InvoiceVO.Kinds.DeliveryNote:
                        return "frmInvoiceDeliveryNote";
                    case Data.VO.Store.InvoiceVO.Kinds.GoodsReceiptNote:
                        return "frmInvoiceGoodsReceiptNote";
                    case Data.VO.Store.InvoiceVO.Kinds.ItemConsumption:
                        return "frmInvoiceItemConsumption";
                    case Data.VO.Store.InvoiceVO.Kinds.ItemOpeningBalance:
                        return "frmInvoiceItemOpeningBalance";
                    case Data.VO.Store.InvoiceVO.Kinds.ReturnPurchase:
                        return "frmInvoiceReturnPurchase";
                    case Data.VO.Store.InvoiceVO.Kinds.ReturnSale:
                        return "frmInvoiceReturnSale";
                    // Any kind not listed above, including a numeric value with no enum member,
                    // lands here and yields the generic "frmInvoice". A newly added kind gets this
                    // result until it has its own case.
                    default:
                        return "frmInvoice";
                }
            }

            /// <summary>
            /// Plain caption, not a format string, unlike ReceiptAmount and ReceiptLeft.
            /// </summary>
            public static string FinalReceivable
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المستحق النهائي";
                    else
                        return "Final Receivable";
                }
            }

            /// <summary>
            /// Count partner of PaymentTotal; the English reads "Payment Total Count".
            /// </summary>
            public static string PaymentTotalCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الدفعات";
                    else
                        return "Payment Total Count";
                }
            }

            public static string FixedAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مبلغ ثابت";
                    else
                        return "Fixed Amount";
                }
            }
            /// <summary>
            /// Labelled format string whose layout differs by language: the Arabic puts the label
            /// and an equals sign before the format item, the English puts the number first. With
            /// Fraction 2 the English is "{0:n2} = AmountLeft", so 80 formats as "80.00 =
            /// AmountLeft".
            /// </summary>
            public static string AmountLeft
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.المتبقي = {0:n" + AppBaseEntity.Fraction.ToString() + "}";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = AmountLeft";
                }
            }
            /// <summary>
            /// Generic amount header, separate from LeasesAmount, CustomerAmount, InsuranceAmount
            /// and the format-string *Amount members.
            /// </summary>
            public static string Amount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المبلغ";
                    else
                        return "Amount";

                }
            }
            public static string LeasesAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مبلغ العقود";
                    else
                        return "Leases Amount";

                }
            }

            /// <summary>
            /// Despite the Label suffix, neither language returns a colon here, unlike
            /// AmountPaidLabel and TotalNetLabel. It follows AmountPaidCaption's style instead.
            /// </summary>
            public static string AmountLeftLabel
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.المتبقي";
                    else
                        return "AmountLeft";
                }
            }

            /// <summary>
            /// Built like Balance, with the label after the number in both languages. With Fraction
            /// 2 the English is "{0:n2} = PaymentAmount", so 1000 formats as "1,000.00 =
            /// PaymentAmount".
            /// </summary>
            public static string PaymentAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = م.المدفوعات";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = PaymentAmount";
                }
            }

            /// <summary>
            /// Remaining-payment form of PaymentAmount, built the same way: number first, label
            /// after it, in both languages.
            /// </summary>
            public static string PaymentLeft
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = متبقي المدفوعات";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = PaymentLeft";
                }
            }
            /// <summary>
            /// Receipt counterpart of PaymentAmount. ReceiptAmountCaption supplies the bare header
            /// and ReceiptLeft the remaining-receipt format.
            /// </summary>
            public static string ReceiptAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = م.المقبوضات";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = ReceiptAmount";
                }
            }
            /// <summary>
            /// RECEIVABLE, PAYABLE, EXPENSES and REVENUES return upper-case English, so a
            /// case-sensitive match against title-case text fails.
            /// </summary>
            public static string RECEIVABLE
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المقبوضات";
                    else
                        return "RECEIVABLE";
                }
            }
            public static string PAYABLE
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المدفوعات";
                    else
                        return "PAYABLE";
                }
            }
            public static string EXPENSES
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نفقات";
                    else
                        return "EXPENSES";
                }
            }
            public static string REVENUES
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الإيرادات";
                    else
                        return "REVENUES";
                }
            }
            /// <summary>
            /// English text is "EXPENSES And REVENUES": upper-case nouns joined by a mixed-case
            /// "And".
            /// </summary>
            public static string ExpensesAndRevenues
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النفقات والإيرادات";
                    else
                        return "EXPENSES And REVENUES";
                }
            }

            /// <summary>
            /// Bare receipt header. Its English ("Receipt Amount") has a space that the label part
            /// of ReceiptAmount ("ReceiptAmount") does not.
            /// </summary>
            public static string ReceiptAmountCaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.المقبوضات";
                    else
                        return "Receipt Amount";
                }
            }

            /// <summary>
            /// AmountShortage and AmountSurplus are paired captions for a shortfall and an excess;
            /// both are labels, not format strings.
            /// </summary>
            public static string AmountShortage
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النقص";
                    else
                        return "Amount Shortage";
                }
            }
            public static string AmountSurplus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الزائد";
                    else
                        return "Amount Surplus";
                }
            }

            /// <summary>
            /// Built like PaymentLeft for receipts: "{0:n2} = ReceiptLeft" in English when Fraction
            /// prints as 2.
            /// </summary>
            public static string ReceiptLeft
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = متبقي المقبوضات";
                    else
                        return "{0:n" + AppBaseEntity.Fraction.ToString() + "} = ReceiptLeft";
                }
            }
            /// <summary>
            /// English text equals Info's English ("Info") while the Arabic texts differ, so in
            /// English mode the two cannot be told apart by text.
            /// </summary>
            public static string AlertInfo
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إنتبه";
                    else
                        return "Info";
                }
            }
            public static string Info
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عام";
                    else
                        return "Info";
                }
            }
            /// <summary>
            /// Payment-method captions: CreditPayment and MultiPayment, then the multi-invoice
            /// count, cash and card totals, and the credit invoice count and total.
            /// </summary>
            public static string CreditPayment
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "على الحساب";
                    else
                        return "Credit Payment";
                }
            }
            public static string MultiPayment
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دفع متعدد";
                    else
                        return "Multi Payment";
                }
            }
            public static string MultiInvoiceCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفواتير المتعدده";
                    else
                        return "Multi Invoice Count";
                }
            }
            /// <summary>
            /// MultiCashTotal and MultiCardTotal are separate literals from CashTotal and
            /// TotalCard; edits to those do not reach these.
            /// </summary>
            public static string MultiCashTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموع النقد متعدد الفاتورة";
                    else
                        return "Multi Cash Total";
                }
            }
            public static string MultiCardTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموع البطاقات متعدد الفاتورة";
                    else
                        return "Multi Card Total";
                }
            }
            public static string CreditInvoiceCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفواتير على الحساب";
                    else
                        return "Credit Invoice Count";
                }
            }
            /// <summary>
            /// English text is "Credit Total", while TotalCredit near the top reads "Total Credit".
            /// The two members also return different Arabic texts, so check the name before
            /// choosing.
            /// </summary>
            public static string CreditTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموع الفواتير على الحساب";
                    else
                        return "Credit Total";
                }
            }
            /// <summary>
            /// Standalone form of the qualifier that also ends the ReturnWithoutVoucher* captions.
            /// </summary>
            public static string WithoutVoucher
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "بدون قيد";
                    else
                        return "Without Voucher";
                }
            }

            /// <summary>
            /// Floor, Gender and Done begin a run of unrelated single-word captions, each
            /// independent of the others.
            /// </summary>
            public static string Floor
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "طابق";
                    else
                        return "Floor";
                }
            }

            public static string Gender
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الجنس";
                    else
                        return "Gender";
                }
            }

            public static string Done
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تم";
                    else
                        return "Done";
                }
            }
            /// <summary>
            /// Flag-style caption for a calculated state; Done is the shorter, separate caption
            /// above.
            /// </summary>
            public static string IsCalculated
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تم الاحتساب";
                    else
                        return "Is Calculated";
                }
            }
            /// <summary>
            /// Deduction and Allowance are per-element captions. The summed forms are
            /// DeductionTotal, AllowanceTotal and their OnceOff variants near the end.
            /// </summary>
            public static string Deduction
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحسومات";
                    else
                        return "Deduction";
                }
            }
            public static string DeductedVacations
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاجازات المقتطعة";
                    else
                        return "Deducted Vacations";
                }
            }
            public static string Allowance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "البدلات";
                    else
                        return "Allowance";
                }
            }
            /// <summary>
            /// Bare Code caption. OrderCode, CustomerCode, EmployeeCode, ItemCode, GroupCode,
            /// SupplierCode and others add the entity, each with its own literals.
            /// </summary>
            public static string Code
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود";
                    else
                        return "Code";
                }
            }
            public static string OrderCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الطلب";
                    else
                        return "Order Code";
                }
            }
            public static string CustomerCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود العميل";
                    else
                        return "Customer Code";
                }
            }
            public static string Project
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المشروع";
                    else
                        return "Project";
                }
            }
            public static string DefaultProject
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المشروع الافتراضي";
                    else
                        return "Default Project";
                }
            }
            public static string Grade
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الصف";
                    else
                        return "Grade";
                }
            }
            public static string RequestQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كميه الطلب";
                    else
                        return "Request Quantity";
                }
            }
            /// <summary>
            /// Point captions: PointsIn and PointsOut read "Points earned" and "Points collected"
            /// in English, so the In/Out of the member names appears in neither text. PointsValue's
            /// Arabic text starts with a space.
            /// </summary>
            public static string Points
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النقاط";
                    else
                        return "Points";
                }
            }

            public static string PointsIn
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النقاط المكتسبة";
                    else
                        return "Points earned";
                }
            }

            public static string PointsOut
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النقاط المحصلة";
                    else
                        return "Points collected";
                }
            }

            public static string PointsValue
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return " قيمة النقاط";
                    else
                        return "Points Value";
                }
            }

            /// <summary>
            /// English text uses lower-case "value", unlike most captions here, which capitalize
            /// each word.
            /// </summary>
            public static string AssetValue
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "قيمه الاصل";
                    else
                        return "Asset value";
                }
            }

            public static string EarnPoints
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كسب نقاط";
                    else
                        return "Earn Points";
                }
            }
            public static string ForEachPoint
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "لكل نقطة";
                    else
                        return "For Each Point";
                }
            }
            public static string Classification
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تصنيف";
                    else
                        return "Classification";
                }
            }
            /// <summary>
            /// English is the run-together "EmployeeCode", while EmployeeNumber and EmployeeName
            /// use a space.
            /// </summary>
            public static string EmployeeCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الموظف";
                    else
                        return "EmployeeCode";
                }
            }
            public static string EmployeeNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم الموظف";
                    else
                        return "Employee Number";
                }
            }
            /// <summary>
            /// Arabic text equals Name's and OnceOffElement's Arabic, so in Arabic mode these three
            /// headers look the same; the English ("Local Name") differs.
            /// </summary>
            public static string LocalName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاسم";
                    else
                        return "Local Name";
                }
            }
            /// <summary>
            /// LocationX and LocationY keep the Latin letters X and Y in their English texts.
            /// Width, Height and Sequence follow as further layout captions.
            /// </summary>
            public static string LocationX
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إحداثيات س";
                    else
                        return "Location X";
                }
            }
            public static string LocationY
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إحداثيات ع";
                    else
                        return "Location Y";
                }
            }
            public static string Width
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عرض";
                    else
                        return "Width";
                }
            }
            public static string Height
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ارتفاع";
                    else
                        return "Height";
                }
            }
            public static string Sequence
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تسلسل";
                    else
                        return "Sequence";
                }
            }
            public static string MovementCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الحركة";
                    else
                        return "Movement Code";
                }
            }
            /// <summary>
            /// English "Cost Center" has a space, while CostCenterCode's English writes "CostCenter
            /// Code".
            /// </summary>
            public static string CostCenter
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مركز الكلفة";
                    else
                        return "Cost Center";
                }
            }
            public static string ApproximateCost
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكلفة التقديرية";
                    else
                        return "Approximate Cost";
                }
            }
            public static string ShippingAddress
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عنوان الشحن";
                    else
                        return "Shipping Address";
                }
            }
            /// <summary>
            /// Member name is used as it stands; its English text reads "Work Address".
            /// </summary>
            public static string WorkAdrees
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عنوان العمل";
                    else
                        return "Work Address";
                }
            }
            /// <summary>
            /// The Arabic text embeds the Latin letters IP. In right-to-left layout, the order in
            /// which that mixed text is displayed follows the renderer's bidirectional rules.
            /// </summary>
            public static string IpAddress
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عنوان IP";
                    else
                        return "IP Address";
                }
            }
            /// <summary>
            /// Start of the student, guardian, driver and bus captions (Student, DrivingWay,
            /// Driver, Guardian, BusSubscription, Bus), followed by Number and Capacity.
            /// </summary>
            public static string StudentNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الابناء";
                    else
                        return "Student Number";
                }
            }
            public static string Student
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الطالب";
                    else
                        return "Student";
                }
            }
            public static string DrivingWay
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "خط السير";
                    else
                        return "Driving Way";
                }
            }
            public static string Driver
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السائق";
                    else
                        return "Driver";
                }
            }
            public static string Guardian
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ولي الأمر";
                    else
                        return "Guardian";
                }
            }
            public static string BusSubscription
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اشتراك الحافله";
                    else
                        return "Bus Subscription";
                }
            }
            public static string Bus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحافله";
                    else
                        return "Bus";
                }
            }
            public static string Number
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم";
                    else
                        return "Number";
                }
            }
            public static string Capacity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعة";
                    else
                        return "Capacity";
                }
            }
            public static string Currency
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "العملة";
                    else
                        return "Currency";
                }
            }
            public static string Country
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الدولة";
                    else
                        return "Country";
                }
            }
            public static string PlateNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم اللوحة";
                    else
                        return "Plate Number";
                }
            }
            /// <summary>
            /// English text shortens to "Credit Card No". This is a caption only and holds no card
            /// data.
            /// </summary>
            public static string CreditCardNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم البطاقة";
                    else
                        return "Credit Card No";
                }
            }
            /// <summary>
            /// EmployeeID and IDExpiry pair as an identity number header and its expiry header.
            /// </summary>
            public static string EmployeeID
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم الهوية";
                    else
                        return "Employee ID";
                }
            }
            public static string IDExpiry
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "انتهاء صلاحية الهوية";
                    else
                        return "ID Expiry";
                }
            }
            public static string Month
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الشهر";
                    else
                        return "Month";
                }
            }
            public static string Name
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاسم";
                    else
                        return "Name";
                }
            }
            public static string Port
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "بوابة";
                    else
                        return "Port";
                }
            }
            /// <summary>
            /// Branch and ToBranch pair as a branch and a target branch caption.
            /// </summary>
            public static string Branch
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفرع";
                    else
                        return "Branch";
                }
            }
            public static string ToBranch
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الى فرع";
                    else
                        return "To Branch";
                }
            }
            public static string Select
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تحديد";
                    else
                        return "Select";
                }
            }
            public static string BookNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دفتر";
                    else
                        return "Book Number";
                }
            }
            public static string Show
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إضهار";
                    else
                        return "Show";
                }
            }
            public static string EmployeeName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اسم الموظف";
                    else
                        return "Employee Name";
                }
            }
            public static string Vacation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاجازة";
                    else
                        return "Vacation";
                }
            }
            /// <summary>
            /// Vacation, LatestVacations and VacationCode. The vacation day-count captions,
            /// starting at VacationDaysDue, sit further down.
            /// </summary>
            public static string LatestVacations
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أحدث الإجازات";
                    else
                        return "Latest Vacations";
                }
            }
            public static string VacationCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الاجازة";
                    else
                        return "Vacation Code";
                }
            }
            public static string EnglishName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاسم الاجنبي";
                    else
                        return "English Name";
                }
            }
            /// <summary>
            /// Maintenance captions: defective, part and kind. MaintenanceElement,
            /// MaintenanceContract and MaintenanceStage appear further down with their own
            /// literals.
            /// </summary>
            public static string MaintenanceDefective
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "العطل";
                    else
                        return "Maintenance Defective";
                }
            }
            public static string Parent
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الأصل";
                    else
                        return "Parent";
                }
            }
            public static string MaintenancePart
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الجزء";
                    else
                        return "Maintenance Part";
                }
            }
            public static string MaintenanceKind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع الصيانة";
                    else
                        return "Maintenance Kind";
                }
            }
            public static string Document
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المستند";
                    else
                        return "Document";
                }
            }
            public static string DocumentType
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع المستند";
                    else
                        return "Document Type";
                }
            }
            public static string UserName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إسم المستخدم";
                    else
                        return "User Name";
                }
            }
            public static string AuthorisedUser
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المستخدم المصرح له";
                    else
                        return "Authorised User";
                }
            }
            public static string CellPhone
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الموبايل";
                    else
                        return "Cell Phone";
                }
            }
            public static string Client
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "العميل";
                    else
                        return "Client";
                }
            }
            /// <summary>
            /// A full sentence rather than a caption. Both texts hard-code the same support team
            /// name in Latin letters, so the Arabic string contains Latin text and both branches
            /// must change together.
            /// </summary>
            public static string SuspendedMessage
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "تم تعليق الترخيص الخاص بك ، يرجى الاتصال بفريق Zentrix";
                    else
                        return "Your License has been suspended, Kindly contact Zentrix support";
                }
            }
            /// <summary>
            /// Confirmation question for closing the application. It only supplies the text;
            /// reading it closes nothing.
            /// </summary>
            public static string ExitMessage
            {
                get
                {

                    if (AppBaseEntity.RightToLeft)
                        return "هل أنت متاكد أنك تريد الخروج من البرنامج ؟";
                    else
                        return "Are you sure you want to close the whole Application?";
                }
            }
            /// <summary>
            /// Combined caption with a slash separator in both languages. Customer and Supplier are
            /// the separate single forms.
            /// </summary>
            public static string CustomerSupplier
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "العميل / المورد";
                    else
                        return "Customer / Supplier";
                }
            }

            /// <summary>
            /// Arabic equals Client's Arabic text; only the English distinguishes Customer from
            /// Client.
            /// </summary>
            public static string Customer
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "العميل";
                    else
                        return "Customer";
                }
            }
            public static string Tenant
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مستأجر";
                    else
                        return "Tenant";
                }
            }
            /// <summary>
            /// RealEstateName returns exactly these two texts too. They are separate literals and
            /// drift apart if only one is edited.
            /// </summary>
            public static string Building
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "البناية";
                    else
                        return "Building";
                }
            }
            public static string MaintenanceElement
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عنصر الصيانة";
                    else
                        return "Maintenance Element";
                }
            }
            public static string SalaryElement
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عنصر الراتب";
                    else
                        return "Salary Element";
                }
            }
            public static string BasicSalary
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "راتب اساسي";
                    else
                        return "Basic Salary";
                }
            }
            /// <summary>
            /// Maps a voucher kind to a fixed string: Receipt gives "frmReceiveVoucher", Payment
            /// "frmPaymentVoucher", EntryVoucher "frmEntryVoucher". Receipt becomes "Receive" in
            /// the result, so the mapping is not the enum member name with a prefix and cannot be
            /// replaced by string building on voucherKind. RightToLeft plays no part.
            /// </summary>
            public static string GetVoucherName(Data.VO.Accounts.VoucherVO.VoucherKinds voucherKind)
            {
                switch (voucherKind)
                {
                    case Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt:
                        return "frmReceiveVoucher";
                    case Data.VO.Accounts.VoucherVO.VoucherKinds.Payment:
                        return "frmPaymentVoucher";
                    case Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher:
                        return "frmEntryVoucher";
                    // Catch-all: any other kind, or a numeric value with no member, returns the
                    // generic "frmVoucher".
                    default:
                        return "frmVoucher";
                }
            }
            public static string Model
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "موديل";
                    else
                        return "Model";
                }
            }
            /// <summary>
            /// Start of the date captions: start, request, transaction, created, submission, upload
            /// and received dates, then FromDate and ToDate, which bound a range, then canceled and
            /// end dates.
            /// </summary>
            public static string StartDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ البداية";
                    else
                        return "Start Date";
                }
            }
            public static string RequestDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الطلب";
                    else
                        return "Request Date";
                }
            }
            public static string TransactionDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الصفقة";
                    else
                        return "Transaction Date";
                }
            }
            public static string CreatedDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الإنشاء";
                    else
                        return "Created Date";
                }
            }
            public static string SubmissionDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ التقديم";
                    else
                        return "Submission Date";
                }
            }
            public static string UploadDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الرفع";
                    else
                        return "Upload Date";
                }
            }

            /// <summary>
            /// A status caption, not a date, although it sits among the date captions.
            /// </summary>
            public static string Submitted
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تم الارسال";
                    else
                        return "Submitted";
                }
            }

            public static string ReceivedDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الإستلام";
                    else
                        return "Received Date";
                }
            }
            public static string SerialNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم متسلسل";
                    else
                        return "Serial Number";
                }
            }
            public static string FromDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "من تاريخ";
                    else
                        return "From Date";
                }
            }
            public static string ToDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إلى تاريخ";
                    else
                        return "To Date";
                }
            }
            public static string CanceledDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الإلغاء";
                    else
                        return "Canceled Date";
                }
            }
            public static string ContractCancel
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إلغاء العقد";
                    else
                        return "Contract Cancel";
                }
            }
            /// <summary>
            /// ReturnFromVacation and VacationRequest are vacation action captions.
            /// VacationRequestList and EmployeeServiceEndList return report titles.
            /// </summary>
            public static string ReturnFromVacation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "العودة من الاجازة";
                    else
                        return "Return From Vacation";
                }
            }
            public static string VacationRequest
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "طلب إجازة";
                    else
                        return "Vacation Request";
                }
            }
            /// <summary>
            /// English title ends in "Report"; the List in the member name appears in neither text.
            /// </summary>
            public static string VacationRequestList
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير طلب الاجازات";
                    else
                        return "Vacation Request Report";
                }
            }
            public static string EmployeeServiceEndList
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير نهاية خدمة الموظف";
                    else
                        return "Employee Service End Report";
                }
            }
            /// <summary>
            /// English is "End of Service Date", adding a Date the member name lacks.
            /// EmployeeServiceEndList above is the related report title.
            /// </summary>
            public static string ServiceEnd
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نهاية خدمة";
                    else
                        return "End of Service Date";
                }
            }
            public static string EndDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ النهاية";
                    else
                        return "End Date";
                }
            }
            /// <summary>
            /// ExpectedEndDate and ActualEndDate pair as planned and real end-date headers.
            /// </summary>
            public static string ExpectedEndDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الانتهاء المتوقع";
                    else
                        return "Expected End Date";
                }
            }
            public static string ActualEndDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الانتهاء الفعلي";
                    else
                        return "Actual End Date";
                }
            }
            /// <summary>
            /// RentalValue and ContractValue are distinct captions with distinct texts in both
            /// languages. ActualRentalValue further down is a third, separate caption.
            /// </summary>
            public static string RentalValue
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اجمالي العقد";
                    else
                        return "Rental Value";
                }
            }
            public static string ContractValue
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "قيمة العقد";
                    else
                        return "Contract Value";
                }
            }
            /// <summary>
            /// English keeps the Is prefix as a word ("Is Converted"). IsInvoiced, IsReadOnly and
            /// IsStatic drop it in their English texts.
            /// </summary>
            public static string IsConverted
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "محولة";
                    else
                        return "Is Converted";
                }
            }
            public static string MaintenanceContract
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عقد الصيانة";
                    else
                        return "Maintenance Contract";
                }
            }
            public static string MaintenanceContractCanceled
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير عقود الصيانة الملغية";
                    else
                        return "Maintenance Contract Canceled";
                }
            }
            public static string LandPhone
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الهاتف الارضي";
                    else
                        return "Land Phone";
                }
            }
            public static string Fax
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "فاكس";
                    else
                        return "Fax";
                }
            }
            public static string Photo
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "صورة";
                    else
                        return "Photo";
                }
            }
            public static string Email
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "البريد الالكتروني";
                    else
                        return "Email";
                }
            }
            /// <summary>
            /// Generic note caption. CheckingNote and DeliveryNote add a qualifier, and
            /// DeliveryNotes is a separate plural caption.
            /// </summary>
            public static string Note
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "البيان";
                    else
                        return "Note";
                }
            }
            public static string CheckingNote
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "بيان الفحص";
                    else
                        return "Checking Note";
                }
            }
            /// <summary>
            /// A caption only. The DeliveryNote invoice kind in GetInvoiceName is separate and maps
            /// to "frmInvoiceDeliveryNote".
            /// </summary>
            public static string DeliveryNote
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "بيان التسليم";
                    else
                        return "Delivery Note";
                }
            }
            public static string DeliveryDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ التسليم";
                    else
                        return "Delivery Date";
                }
            }
            public static string DeliveryNotes
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "بيان التسليمات";
                    else
                        return "Delivery Notes";
                }
            }
            public static string TotalNetDelivered
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "صافي التسليم";
                    else
                        return "Total Net Delivered";
                }
            }

            /// <summary>
            /// GoodsReceiptNote is the full caption and GRN its short English form. Both are
            /// independent of the GoodsReceiptNote invoice kind that GetInvoiceName maps to
            /// "frmInvoiceGoodsReceiptNote".
            /// </summary>
            public static string GoodsReceiptNote
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مذكرات الاستلام";
                    else
                        return "Goods Receipt Note";
                }
            }
            public static string TotalNetLeft
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "صافي المتبقي";
                    else
                        return "Total Net Left";
                }
            }
            public static string GRN
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إستلام";
                    else
                        return "GRN";
                }
            }

            public static string All
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكل";
                    else
                        return "All";
                }
            }
            public static string None
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "لا يوجد";
                    else
                        return "None";
                }
            }
            /// <summary>
            /// Collected, Collection and NotCollected give the collection states and heading; Post
            /// and UnPost do the same for posting.
            /// </summary>
            public static string Collected
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المحصل";
                    else
                        return "Collected";
                }
            }
            public static string Collection
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التحصيل";
                    else
                        return "Collection";
                }
            }
            public static string NotCollected
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "غير المحصل";
                    else
                        return "Not Collected";
                }
            }
            public static string Post
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المرحل";
                    else
                        return "Post";
                }
            }
            /// <summary>
            /// English text "UnPost" keeps the member name's capital P.
            /// </summary>
            public static string UnPost
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الغير مرحل";
                    else
                        return "UnPost";
                }
            }
            public static string PointOfSale
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نقطة مبيع";
                    else
                        return "Point Of Sale";
                }
            }
            public static string IgnorePointOfSale
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تجاهل نقطة مبيع";
                    else
                        return "Ignore Point Of Sale";
                }
            }
            public static string Description
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوصف";
                    else
                        return "Description";
                }
            }
            public static string Store
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المستودع";
                    else
                        return "Store";
                }
            }
            public static string Raw
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الخام";
                    else
                        return "Raw";
                }
            }
            public static string ItemCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود المادة";
                    else
                        return "Item Code";
                }
            }
            public static string ItemName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اسم الماده";
                    else
                        return "Item Name";
                }
            }
            public static string RequestItemPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "طلب سعر السلعة";
                    else
                        return "Request Item Price";
                }
            }
            public static string Requests
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "طلبات الإاحتياج";
                    else
                        return "Requests";

                }
            }
            public static string Items
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المواد";
                    else
                        return "Items";
                }
            }
            /// <summary>
            /// Orders and Order are the plural and singular captions, and OrderSale and
            /// OrderPurchase add the side. GetOrderName, by contrast, builds names from the order
            /// enums without any localization.
            /// </summary>
            public static string Orders
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الطلبيات";
                    else
                        return "Orders";
                }
            }
            public static string Order
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الطلبيه";
                    else
                        return "Order";
                }
            }
            public static string OrderSale
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مبيعات الطلبات";
                    else
                        return "Order Sale";
                }
            }
            public static string OrderPurchase
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مشتريات الطلبات";
                    else
                        return "Order Purchase";
                }
            }

            /// <summary>
            /// Arabic text equals ItemGroupRoot's Arabic, while the English differs ("Main Group
            /// Item" vs "Item Group Root").
            /// </summary>
            public static string MainGroupItem
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموعة المادة الرئيسي";
                    else
                        return "Main Group Item";
                }
            }
            public static string Main
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرئيسي";
                    else
                        return "Main";
                }
            }
            public static string GroupName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اسم المجموعة";
                    else
                        return "Group Name";
                }
            }
            public static string ItemGroupRoot
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموعة المادة الرئيسي";
                    else
                        return "Item Group Root";
                }
            }
            public static string GroupCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود المجموعة";
                    else
                        return "Group Code";
                }
            }
            /// <summary>
            /// QuantityName and Quantity return identical texts in both languages from separate
            /// literals; editing one leaves the other unchanged.
            /// </summary>
            public static string QuantityName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكمية";
                    else
                        return "Quantity";
                }
            }
            public static string QuantityDelivered
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكمية المسلمه";
                    else
                        return "Quantity Delivered";
                }
            }
            public static string Quantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكمية";
                    else
                        return "Quantity";
                }
            }
            /// <summary>
            /// Quantity captions for allocated, available, reorder, total-by, pending and minimum
            /// order amounts. Each is a plain header with no format item.
            /// </summary>
            public static string AllocatedQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكمية المخصصة";
                    else
                        return "Allocated Quantity";
                }
            }
            public static string AvailableQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكمية المتوفرة";
                    else
                        return "Available Quantity";
                }
            }

            public static string ReorderQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إعادة طلب الكمية";
                    else
                        return "Reorder Quantity";
                }
            }

            public static string TotalByQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اجمالي بالكمية";
                    else
                        return "Total By Quantity";
                }
            }

            public static string PendingQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكميةالمعلقه";
                    else
                        return "Pending Quantity";
                }
            }

            public static string MinimumOrderQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحد الأدنى للكمية";
                    else
                        return "Minimum Order Quantity";
                }
            }

            /// <summary>
            /// QuantityInput and QuantityOutput pair as in and out columns, with InputCode between
            /// them and QuantityLeft for what remains.
            /// </summary>
            public static string QuantityInput
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كمية الادخال";
                    else
                        return "Quantity Input";
                }
            }
            public static string InputCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الادخال";
                    else
                        return "Input Code";
                }
            }
            public static string QuantityOutput
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كمية الاخراج";
                    else
                        return "Quantity Output";
                }
            }
            public static string QuantityLeft
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الكمية المتبقيه";
                    else
                        return "Quantity Left";
                }
            }
            /// <summary>
            /// Same texts as BalanceCaption. Both differ from Balance, which is a format string.
            /// </summary>
            public static string BalanceName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد";
                    else
                        return "Balance";
                }
            }
            /// <summary>
            /// Bare discount word. DiscountPercentage and Discount add a % sign in both languages,
            /// and DiscountItem names a discount entry.
            /// </summary>
            public static string DiscountName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الخصم";
                    else
                        return "Discount";
                }
            }
            public static string DiscountItem
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إسم الخصم";
                    else
                        return "Discount Item";
                }
            }
            /// <summary>
            /// Identical texts to Discount further down. The % is literal caption text, not part of
            /// any format item.
            /// </summary>
            public static string DiscountPercentage
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الخصم %";
                    else
                        return "Discount %";
                }
            }
            /// <summary>
            /// Depreciation captions: percentage, accumulated amount, last date, and
            /// DepreciateToDate. LastAllocation and AccumulatedAllocation sit between them as
            /// allocation counterparts.
            /// </summary>
            public static string DepreciationPercentage
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نسبة الإهلاك";
                    else
                        return "Depreciation Percentage";
                }
            }
            public static string AccumulatedDepreciation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموع الإهلاك";
                    else
                        return "Accumulated Depreciation";
                }
            }
            public static string LastDepreciationDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ آخر إهلاك";
                    else
                        return "Last Depreciation Date";
                }
            }
            public static string LastAllocation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "آخر نوزيع";
                    else
                        return "Last Allocation";
                }
            }
            public static string AccumulatedAllocation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مجموع التوزيع";
                    else
                        return "Accumulated Allocation";
                }
            }

            /// <summary>
            /// English reads "Depreciation To" and leaves out the Date in the member name.
            /// </summary>
            public static string DepreciateToDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إهلاك الى";
                    else
                        return "Depreciation To";
                }
            }
            /// <summary>
            /// ItemColorName and ItemSizeName read plain "Color" and "Size" in English.
            /// ItemSizeName returns the same texts as Size.
            /// </summary>
            public static string ItemColorName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اللون";
                    else
                        return "Color";
                }
            }
            public static string ItemSizeName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحجم";
                    else
                        return "Size";
                }
            }
            /// <summary>
            /// PriceName and ItemPrice share the same Arabic text; only the English adds Item.
            /// </summary>
            public static string PriceName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر";
                    else
                        return "Price";
                }
            }
            public static string ItemPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر";
                    else
                        return "Item Price";
                }
            }
            public static string OriginalPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر الأصلي";
                    else
                        return "Original Price";
                }
            }
            public static string AdditionalCostPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر التكلفة الإضافية";
                    else
                        return "Additional Cost Price";
                }
            }
            public static string PricePolicy
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سياسة الأسعار";
                    else
                        return "Price Policy";
                }
            }
            /// <summary>
            /// English is "Annual Rental", not the member name's wording. ForYears follows as a
            /// separate caption.
            /// </summary>
            public static string YearlyRentalPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الإيجار السنوي";
                    else
                        return "Annual Rental";
                }
            }
            public static string ForYears
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "لكل سنة";
                    else
                        return "For Years";
                }
            }

            /// <summary>
            /// English is just "Unit". UnitBarCode and LinkedBarCode follow, and those two return
            /// the same Arabic text.
            /// </summary>
            public static string UnitName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوحده";
                    else
                        return "Unit";
                }
            }
            public static string UnitBarCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "باركود الوحده";
                    else
                        return "Unit BarCode";
                }
            }
            public static string LinkedBarCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "باركود الوحده";
                    else
                        return "Linked BarCode";
                }
            }
            public static string UnitsStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة الوحدات";
                    else
                        return "Units Status";
                }
            }
            public static string Residential
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سكني";
                    else
                        return "Residential";
                }
            }
            public static string Commercial
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تجاري";
                    else
                        return "Commercial";
                }
            }
            /// <summary>
            /// Lease captions: LeaseCode, Lease and LeaseContract. The lease status, collection and
            /// amount captions sit elsewhere in the class.
            /// </summary>
            public static string LeaseCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود العقد";
                    else
                        return "Lease Code";
                }
            }
            public static string Lease
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عقد";
                    else
                        return "Lease";
                }
            }
            public static string LeaseContract
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عقد الإيجار";
                    else
                        return "Lease Contract";
                }
            }
            public static string UnitInvoice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "وحده الفاتورة";
                    else
                        return "Unit Invoice";
                }
            }
            public static string Representative
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المندوب";
                    else
                        return "Representative";
                }
            }
            /// <summary>
            /// Attendance captions: LogIn, LogsCount, Late, Overtime, ActualLogIn, ActualLogOut,
            /// LogOut, Hours, ActualHours, Losthours and HoursDifference. Each is a column header;
            /// nothing is computed here.
            /// </summary>
            public static string LogIn
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دخول";
                    else
                        return "Log In";
                }
            }
            public static string LogsCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد السجلات";
                    else
                        return "Logs Count";
                }
            }
            public static string Late
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "متأخر";
                    else
                        return "Late";
                }
            }
            public static string Overtime
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اضافي";
                    else
                        return "Overtime";
                }
            }
            public static string ActualLogIn
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الدخول الفعلي";
                    else
                        return "Actual LogIn";
                }
            }
            public static string ActualLogOut
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الخروج الفعلي";
                    else
                        return "Actual LogOut";
                }
            }
            public static string LogOut
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "خروج";
                    else
                        return "Log Out";
                }
            }
            public static string Hours
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ساعات";
                    else
                        return "Hours";
                }
            }
            public static string ActualHours
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الساعات الفعلية";
                    else
                        return "Actual Hours";
                }
            }
            /// <summary>
            /// Member name is used as it stands; the English text is "Lost hours" with a lower-case
            /// h.
            /// </summary>
            public static string Losthours
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الساعات الضائعة";
                    else
                        return "Lost hours";
                }
            }

            /// <summary>
            /// Sits among the attendance captions but labels a rental value, separate from
            /// RentalValue.
            /// </summary>
            public static string ActualRentalValue
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الايراد الفعلي";
                    else
                        return "Actual Rental Value";
                }
            }

            public static string HoursDifference
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفرق";
                    else
                        return "Hours Difference";
                }
            }
            public static string Type
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النوع";
                    else
                        return "Type";
                }
            }
            public static string ChequeNumbers
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أرقام الشيكات";
                    else
                        return "Cheque Numbers";
                }
            }
            public static string MovementProperty
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "خصائص الحركة";
                    else
                        return "Movement Property";
                }
            }
            public static string MovementType
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع الحركة";
                    else
                        return "Movement Type";
                }
            }
            /// <summary>
            /// Kind and Category share the same Arabic text, so in Arabic mode the two headers look
            /// the same.
            /// </summary>
            public static string Kind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الصنف";
                    else
                        return "Kind";
                }
            }
            public static string Category
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الصنف";
                    else
                        return "Category";
                }
            }
            /// <summary>
            /// English text is "Currency Equivalent", adding a Currency word the member name lacks.
            /// </summary>
            public static string Equivalent
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التعادل";
                    else
                        return "Currency Equivalent";
                }
            }
            public static string InvoiceCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود الفاتورة";
                    else
                        return "Invoice Code";
                }
            }
            /// <summary>
            /// English drops the Is prefix and reads "Invoiced".
            /// </summary>
            public static string IsInvoiced
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "فاتورة";
                    else
                        return "Invoiced";
                }
            }
            /// <summary>
            /// Additional fee totals: not invoiced, invoiced and overall. ToBeInvoiced follows as
            /// the action caption.
            /// </summary>
            public static string AdditionalFeesNotInvoicedTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الرسوم الإضافية غير المشمولة في الفاتورة";
                    else
                        return "Additional Fees Not Invoiced Total";
                }
            }
            public static string AdditionalFeesInvoicedTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الرسوم الإضافية المشمولة في الفاتورة";
                    else
                        return "Additional Fees Invoiced Total";
                }
            }
            public static string AdditionalFeesTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الرسوم الإضافية";
                    else
                        return "Additional Fees Total";
                }
            }
            public static string ToBeInvoiced
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ارسال الى فاتورة";
                    else
                        return "To Be Invoiced";
                }
            }
            /// <summary>
            /// Invoices, ReceiptVouchers, PaymentVouchers, EntryVouchers and Payments are list
            /// captions. The voucher kinds themselves map to strings through GetVoucherName.
            /// </summary>
            public static string Invoices
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الفواتير";
                    else
                        return "Invoices";
                }
            }
            public static string ReceiptVouchers
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سندات القبض";
                    else
                        return "Receipt Vouchers";
                }
            }
            public static string PaymentVouchers
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سندات الصرف";
                    else
                        return "Payment Vouchers";
                }
            }
            public static string EntryVouchers
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سندات القيد";
                    else
                        return "Entry Vouchers";
                }
            }
            public static string Payments
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الدفعات";
                    else
                        return "Payments";
                }
            }
            public static string InvoiceDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الفاتورة";
                    else
                        return "Invoice Date";
                }
            }
            public static string DueDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الاستحقاق";
                    else
                        return "Due Date";
                }
            }
            /// <summary>
            /// Vacation day captions: due, actual, collected and balance. The English reorders
            /// VacationDaysDue and VacationDaysCollected to "Vacation Due Days" and "Vacation
            /// Collected Days".
            /// </summary>
            public static string VacationDaysDue
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجازات مستحقة";
                    else
                        return "Vacation Due Days";
                }
            }
            public static string ActualVacationDays
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أيام الإجازة الفعلية";
                    else
                        return "Actual Vacation Days";
                }
            }
            public static string VacationDaysCollected
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجازات محصلة";
                    else
                        return "Vacation Collected Days";
                }
            }
            public static string VacationDaysBalance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد أيام الإجازة";
                    else
                        return "Vacation Days Balance";
                }
            }

            /// <summary>
            /// Arabic equals ChangedDate's Arabic; only the English separates "Effective Date" from
            /// "Changed Date".
            /// </summary>
            public static string EffectiveDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ التنفيذ";
                    else
                        return "Effective Date";
                }
            }
            public static string InvoiceKind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع الفاتورة";
                    else
                        return "Invoice Kind";
                }
            }
            /// <summary>
            /// Status and Status_Adjective share the English "Status" and differ only in their
            /// Arabic texts.
            /// </summary>
            public static string Status
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحالة";
                    else
                        return "Status";
                }
            }
            public static string SubscriptionStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة الاشتراك";
                    else
                        return "Subscription Status";
                }
            }
            public static string Status_Adjective
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة";
                    else
                        return "Status";
                }
            }
            /// <summary>
            /// English is "Item Status"; the Row prefix of the member name does not appear.
            /// </summary>
            public static string RowItemStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة المادة";
                    else
                        return "Item Status";
                }
            }
            public static string TotalGross
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اجمالي المبلغ";
                    else
                        return "Total Gross";
                }
            }
            /// <summary>
            /// Header for the TotalTax format string, abbreviated like TotalNetCaption.
            /// </summary>
            public static string TotalTaxCaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "م.الضريبة";
                    else
                        return "T.Tax";
                }
            }
            public static string SalePrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر المبيع";
                    else
                        return "Sale Price";
                }
            }
            /// <summary>
            /// SalesHistoryDate and SalesHistoryWeek are paired titles, by day and by week.
            /// </summary>
            public static string SalesHistoryDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ المبيعات بالايام";
                    else
                        return "Sales History Date";
                }
            }
            public static string SalesHistoryWeek
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ المبيعات بالاسبوع";
                    else
                        return "Sales History Week";
                }
            }
            /// <summary>
            /// Returns the same texts as Building in both languages; the English reads "Building",
            /// not the member name.
            /// </summary>
            public static string RealEstateName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "البناية";
                    else
                        return "Building";
                }
            }
            /// <summary>
            /// English drops the Is prefix: "Read Only".
            /// </summary>
            public static string IsReadOnly
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "قرأه فقط";
                    else
                        return "Read Only";
                }
            }
            public static string MovementDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الحركة";
                    else
                        return "Movement Date";
                }
            }
            public static string Profession
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المهنة";
                    else
                        return "Profession";
                }
            }

            /// <summary>
            /// Belongs with OnceOffElement and the OnceOff totals near the end; each has its own
            /// literals.
            /// </summary>
            public static string OnceOffSalaryEquation
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "معادلات الرواتب الانية";
                    else
                        return "Once Off Salary Equation";
                }
            }
            public static string Nationality
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الجنسية";
                    else
                        return "Nationality";
                }
            }
            public static string ManufacturingDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ التصنيع";
                    else
                        return "Manufacturing Date";
                }
            }
            /// <summary>
            /// Generic date caption. The qualified date captions around it (calculation, order,
            /// birth, joining, purchase, attendance) each have their own text.
            /// </summary>
            public static string Date
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التاريخ";
                    else
                        return "Date";
                }
            }
            public static string CalculationDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الاحتساب";
                    else
                        return "Calculation Date";
                }
            }
            public static string OrderDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الصرف";
                    else
                        return "Order Date";
                }
            }
            public static string Days
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أيام";
                    else
                        return "Days";
                }
            }
            /// <summary>
            /// English is the singular "Day"; Days above is the plural caption.
            /// </summary>
            public static string DayName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "يوم";
                    else
                        return "Day";
                }
            }

            public static string CalculationDays
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أيام الاحتساب";
                    else
                        return "Calculation Days";
                }
            }
            public static string WorkingDays
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أيام العمل";
                    else
                        return "Working Days";
                }
            }
            /// <summary>
            /// English reads "Vacations Per Day", not the member name's wording.
            /// </summary>
            public static string VacationDaysPerDay
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاجازات في اليوم";
                    else
                        return "Vacations Per Day";
                }
            }
            public static string DateOfBirth
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الولادة";
                    else
                        return "Date Of Birth";
                }
            }
            public static string JoiningDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الانضمام";
                    else
                        return "Joining Date";
                }
            }
            public static string PurchaseDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الشراء";
                    else
                        return "Purchase Date";
                }
            }
            public static string Changes
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التغييرات";
                    else
                        return "Changes";
                }
            }
            public static string LastPurchase
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "آخر شراء";
                    else
                        return "Last Purchase";
                }
            }
            public static string PurchasePrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر الشراء";
                    else
                        return "Purchase Price";
                }
            }
            public static string Week
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "أسبوع";
                    else
                        return "Week";
                }
            }
            /// <summary>
            /// Attendance captions: the date, the bare word, the machine, and MachineName. All are
            /// caption text only.
            /// </summary>
            public static string AttendanceDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ الدوام";
                    else
                        return "Attendance Date";
                }
            }
            public static string Attendance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الدوام";
                    else
                        return "Attendance";
                }
            }
            public static string AttendanceMachine
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "آلة الحضور";
                    else
                        return "Attendance Machine";
                }
            }
            public static string MachineName
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اسم الجهاز";
                    else
                        return "Machine Name";
                }
            }
            /// <summary>
            /// Same texts as MaintenanceStage, from separate literals.
            /// </summary>
            public static string Stage
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المرحلة";
                    else
                        return "Stage";
                }
            }
            /// <summary>
            /// Debit and Credit are the bare direction words that the compound captions above
            /// combine with totals, periods and balances.
            /// </summary>
            public static string Debit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مدين";
                    else
                        return "Debit";
                }
            }
            public static string Credit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "دائن";
                    else
                        return "Credit";
                }
            }
            public static string Supplier
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المورد";
                    else
                        return "Supplier";
                }
            }
            public static string SupplierCode
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "كود المورد";
                    else
                        return "Supplier Code";
                }
            }
            public static string ItemSupplier
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مورد المادة";
                    else
                        return "Item Supplier";
                }
            }
            public static string Supervisor
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المشرف";
                    else
                        return "Supervisor";
                }
            }
            public static string Reconciled
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تسويه";
                    else
                        return "Reconciled";
                }
            }

            /// <summary>
            /// BeginningBalance and EndingBalance sit on either side of GetOrderName in the class
            /// but do not interact with it.
            /// </summary>
            public static string BeginningBalance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد البداية";
                    else
                        return "Beginning Balance";
                }
            }

            /// <summary>
            /// Joins the two enum values with an underscore, each printed through Enum.ToString. A
            /// defined member prints as its name and an undefined numeric value as its digits, so
            /// (OrderTypes)99 with (Kinds)7 gives "99_7" when neither value is a member. The first
            /// operand is converted implicitly by concatenation, the second explicitly, with the
            /// same result. No language test is made, so the name is the same in both modes.
            /// </summary>
            public static string GetOrderName(Data.VO.Store.OrderVO.OrderTypes orderType, Data.VO.Store.OrderVO.Kinds orderKind)
            {
                return orderType + "_" + orderKind.ToString();
            }

            public static string EndingBalance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رصيد النهاية";
                    else
                        return "Ending Balance";
                }
            }
            public static string Related
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مرتبط بـ";
                    else
                        return "Related To";
                }
            }
            public static string Links
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ملفات";
                    else
                        return "Links";
                }
            }
            public static string Conditions
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الشروط";
                    else
                        return "Conditions";
                }
            }

            public static string ConversionRate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عامل التحويل";
                    else
                        return "Conversion Rate";
                }
            }
            public static string DeletedReason
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سبب الحذف";
                    else
                        return "Deleted Reason";
                }
            }
            public static string Repeated
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "متكرر";
                    else
                        return "Repeated";
                }
            }
            public static string Priority
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الأولية";
                    else
                        return "Priority";
                }
            }

            /// <summary>
            /// Identical texts to Stage, from separate literals, so each must be edited on its own.
            /// </summary>
            public static string MaintenanceStage
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المرحلة";
                    else
                        return "Stage";
                }
            }
            /// <summary>
            /// CustomerAmount and InsuranceAmount are paired amount captions. InsuranceCompany and,
            /// further down, InsuranceStatus complete the insurance set.
            /// </summary>
            public static string CustomerAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مبلغ العميل";
                    else
                        return "Customer Amount";
                }
            }
            public static string InsuranceAmount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مبلغ التأمين";
                    else
                        return "Insurance Amount";
                }
            }
            public static string InsuranceCompany
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "شركة تأمين";
                    else
                        return "Insurance Company";
                }
            }
            /// <summary>
            /// Financial statement titles: IncomeStatement, BalanceSheet and BalanceByDate.
            /// </summary>
            public static string IncomeStatement
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "قائمة الدخل";
                    else
                        return "Income Statement";
                }
            }
            public static string BalanceSheet
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الميزانية العمومية";
                    else
                        return "Balance Sheet";
                }
            }
            public static string BalanceByDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد بالتاريخ";
                    else
                        return "Balance By Date";

                }
            }
            public static string MaintenanceCompany
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "شركة صيانة";
                    else
                        return "Maintenance Company";
                }
            }
            public static string Beneficiary
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المستفيد";
                    else
                        return "Beneficiary";
                }
            }
            /// <summary>
            /// A short confirmation message, not a caption. It only supplies text and does not
            /// check that any file was saved.
            /// </summary>
            public static string FileHasBeenSaved
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تم حفظ الملف";
                    else
                        return "File has been saved";
                }
            }
            /// <summary>
            /// Start of the terminal settings captions: timeouts, server, baud rate, default flag,
            /// terminal id, upload timeout, trace path, trace and wait flags, delays and terminal
            /// type. Each returns text only.
            /// </summary>
            public static string Timeout
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مؤقت العملية";
                    else
                        return "Time out";
                }
            }
            public static string TransactionTimeout
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مؤقت عملية الدفع";
                    else
                        return "Transaction time out";
                }
            }
            public static string Server
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السيرفر";
                    else
                        return "Server";
                }
            }
            public static string BaudRate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "معدل الباود";
                    else
                        return "Baud rate";
                }
            }
            public static string IsDefault
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "افتراضي";
                    else
                        return "Is default";
                }
            }
            public static string TerminalId
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رقم مكينة الدفع";
                    else
                        return "Terminal id";
                }
            }
            public static string UploadTimeout
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مؤقت لرفع الملفات";
                    else
                        return "Upload timeout";
                }
            }
            public static string TracePath
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مسار التتبع";
                    else
                        return "Trace path";
                }
            }
            /// <summary>
            /// FlgTrace and FlgWaitRes keep their names as they stand; their English texts read
            /// "Flag trace" and "Flag wait resource".
            /// </summary>
            public static string FlgTrace
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تتبع العلامة";
                    else
                        return "Flag trace";
                }
            }
            public static string FlgWaitRes
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "انتظار المصدر";
                    else
                        return "Flag wait resource";
                }
            }
            public static string Delay
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التأخير";
                    else
                        return "Delay";
                }
            }
            /// <summary>
            /// English text is "Delay", the same as Delay's English, while the Arabic texts differ.
            /// In English mode the two captions look the same.
            /// </summary>
            public static string DelayTimeout
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مؤقت التأخير";
                    else
                        return "Delay";
                }
            }
            public static string TerminalType
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع مكينة الدفع";
                    else
                        return "Terminal type";
                }
            }

            /// <summary>
            /// Status report titles: sale and purchase by payment status, order purchase and order
            /// sale by status, then the order-request and transfer-request titles. The English uses
            /// a spaced hyphen between parts.
            /// </summary>
            public static string SaleByPaymentStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المبيعات - حالة الدفع";
                    else
                        return "Sale - Payment Status";
                }
            }
            public static string PurchaseByPaymentStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المشتريات - حالة الدفع";
                    else
                        return "Purchase - Payment Status";
                }
            }
            public static string OrderPurchaseByStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "طلبيات المشتريات - الحالة";
                    else
                        return "Order Purchase - Status";
                }
            }
            public static string OrderSaleByStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "طلبيات المبيع - الحالة";
                    else
                        return "Order Sale - Status";
                }
            }
            /// <summary>
            /// Arabic text is identical to RequestTransferRequestPurchaseByStatus's Arabic. In
            /// Arabic mode the order-request and transfer-request purchase titles read the same,
            /// while the English differs.
            /// </summary>
            public static string RequestOrderRequestPurchaseByStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة احتياج المشتريات - مناقلة";
                    else
                        return "Order Request - Purchase - Status";
                }
            }
            public static string RequestOrderRequestSaleByStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة احتياج الطلبيات - المبيع";
                    else
                        return "Order Request - Sale - Status";
                }
            }

            public static string RequestTransferRequestPurchaseByStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة احتياج المشتريات - مناقلة";
                    else
                        return "Transfer Request - Purchase - Status";
                }
            }
            public static string RequestTransferRequestSaleByStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة احتياج المبيع - مناقلة";
                    else
                        return "Transfer Request - Sale - Status";
                }
            }
            /// <summary>
            /// OrdersByTypes and the two RequestsBy*Types titles group by type rather than by
            /// status.
            /// </summary>
            public static string OrdersByTypes
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع الطلبات";
                    else
                        return "Orders By Types";
                }
            }
            public static string RequestsOrderRequestByTypes
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع الاحتياج - طلبيات";
                    else
                        return "Order Request By Types";
                }
            }
            public static string RequestsTransferRequestByTypes
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع الاحتياج - مناقلة";
                    else
                        return "Transfer Request By Types";
                }
            }
            /// <summary>
            /// Price change captions: CurrentPrice, NewPrice, ChangedDate and InFuture.
            /// CurrentSalesPrice and NewSalesPrice further down are separate sales-price forms.
            /// </summary>
            public static string CurrentPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر الحالي";
                    else
                        return "Current Price";
                }
            }
            public static string NewPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر الجديد";
                    else
                        return "New Price";
                }
            }
            public static string ChangedDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ التنفيذ";
                    else
                        return "Changed Date";
                }
            }
            public static string InFuture
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "في المستقبل";
                    else
                        return "In Future";
                }
            }
            /// <summary>
            /// Calculation and report titles for asset depreciation and for expenses and revenue.
            /// </summary>
            public static string AssetsDepreciationCalc
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حساب استهلاك الأصول";
                    else
                        return "Assets Depreciation Calc";

                }
            }
            public static string ExpensesAndRevenueCalc
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حساب المصروفات والإيرادات";
                    else
                        return "Expenses and Revenue Calc";
                }
            }
            public static string DepreciationAndAmortizationReport
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تقرير الإهلاك والاستهلاك";
                    else
                        return "Depreciation and Amortization Report";
                }
            }
            /// <summary>
            /// Control configuration captions: control type, then the drop-down, date-time and text
            /// kinds, and the static flag. DropDownKind's Arabic text embeds the Latin words "Drop
            /// Down".
            /// </summary>
            public static string ControlType
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع التحكم";
                    else
                        return "Control Type";
                }
            }
            public static string DropDownKind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "Drop Down نوع";
                    else
                        return "Drop Down Kind";
                }
            }
            public static string DateTimeKind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع التاريخ والوقت";
                    else
                        return "Date Time Kind";
                }
            }
            public static string TextKind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع النص";
                    else
                        return "Text Kind";
                }
            }
            /// <summary>
            /// English drops the Is prefix: "Static".
            /// </summary>
            public static string IsStatic
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ثابت";
                    else
                        return "Static";
                }
            }
            /// <summary>
            /// Arabic equals Name's and LocalName's Arabic text; the English is "Once Off Element".
            /// </summary>
            public static string OnceOffElement
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الاسم";
                    else
                        return "Once Off Element";
                }
            }
            /// <summary>
            /// VoucherKind and Voucher are caption texts only; GetVoucherName maps the voucher
            /// kinds themselves.
            /// </summary>
            public static string VoucherKind
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نوع القيد";
                    else
                        return "Voucher Kind";
                }
            }
            public static string Voucher
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "القيد";
                    else
                        return "Voucher";
                }
            }
            public static string SiteSupervisor
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مشرف الموقع";
                    else
                        return "Site Supervisor";
                }
            }

            public static string PhoneSiteSupervisor
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "هاتف مشرف الموقع";
                    else
                        return "Phone Site Supervisor";
                }
            }
            /// <summary>
            /// Address captions from City through Plot, followed by TreeLevel and Manager.
            /// </summary>
            public static string City
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المدينة";
                    else
                        return "City";
                }
            }
            public static string District
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "اسم الحي";
                    else
                        return "District";
                }
            }
            public static string Zone
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المنطقة";
                    else
                        return "Zone";
                }
            }
            public static string Plot
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحوض";
                    else
                        return "Plot";
                }
            }
            public static string TreeLevel
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "مستوى الشجرة";
                    else
                        return "Tree Level";
                }
            }
            public static string Manager
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المدير";
                    else
                        return "Manager";
                }
            }
            public static string LongTime
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "زمن طويل";
                    else
                        return "Long Time";
                }
            }
            public static string ShortTime
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "زمن قصير";
                    else
                        return "Short Time";
                }
            }
            public static string InsuranceStatus
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة التأمين";
                    else
                        return "Insurance Status";
                }
            }
            /// <summary>
            /// Price captions: cost, last entry, average, special, wholesale, half-wholesale and
            /// commission, then the sale price policy.
            /// </summary>
            public static string CostPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر التكلفة";
                    else
                        return "Cost Price";
                }
            }
            public static string LastEntryPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر آخر ادخال";
                    else
                        return "Last Entry Price";
                }
            }
            public static string AveragePrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "متوسط \u200B\u200Bالسعر";
                    else
                        return "Average Price";
                }
            }
            public static string SpecialPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السعر الخاص";
                    else
                        return "Special Price";
                }
            }
            public static string WholesalePrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر الجملة";
                    else
                        return "Wholesale Price";
                }
            }
            public static string WholesalePriceHalf
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "نصف سعر الجملة";
                    else
                        return "Wholesale Price Half";
                }
            }
            public static string CommissionPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر العمولة";
                    else
                        return "Commission Price";
                }
            }
            public static string SalePricePolicy
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سياسة سعر البيع";
                    else
                        return "Sale Price Policy";
                }
            }
            public static string EnableBarcodeFormat
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تمكين تنسيق الباركود";
                    else
                        return "Enable Barcode Format";
                }
            }
            public static string Units
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوحدات";
                    else
                        return "Units";
                }
            }
            public static string TotalBalance
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرصيد الاجمالي";
                    else
                        return "Total Balance";
                }
            }
            /// <summary>
            /// English is the short "S. Included", which spells out neither Price nor Tax.
            /// </summary>
            public static string SalePriceIncludeTax
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "المبيع بعد الضريبة";
                    else
                        return "S. Included";
                }
            }
            /// <summary>
            /// Separate from SpecialNumber; its English is "Job Special Number".
            /// </summary>
            public static string MaintenanceJobSpecialNumber
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرقم الخاص بالوظيفة";
                    else
                        return "Job Special Number";
                }
            }
            public static string Department
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "القسم";
                    else
                        return "Department";
                }
            }
            public static string DefaultAccount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحساب الافتراضي";
                    else
                        return "Default Account";
                }
            }
            /// <summary>
            /// Lock and UnLock pair; UnLock's English is "Unlock" with a lower-case l.
            /// </summary>
            public static string Lock
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "قفل";
                    else
                        return "Lock";
                }
            }
            public static string UnLock
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "فتح القفل";
                    else
                        return "Unlock";
                }
            }
            public static string Reason
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "السبب";
                    else
                        return "Reason";
                }
            }

            public static string NoteUnit
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ورقة نقدية";
                    else
                        return "Note Unit";
                }
            }
            /// <summary>
            /// Same texts as DiscountPercentage; the name Discount gives no hint of the % sign it
            /// returns.
            /// </summary>
            public static string Discount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الخصم %";
                    else
                        return "Discount %";
                }
            }
            /// <summary>
            /// Sales-price change captions, separate from CurrentPrice and NewPrice; Markup follows
            /// as its own caption.
            /// </summary>
            public static string CurrentSalesPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر البيع الحالي";
                    else
                        return "Current Sales Price";
                }
            }
            public static string NewSalesPrice
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "سعر البيع الجديد";
                    else
                        return "New Sales Price";
                }
            }
            public static string Markup
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الزيادة";
                    else
                        return "Markup";
                }
            }
            public static string ContractDate
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "تاريخ العقد";
                    else
                        return "Contract Date";
                }
            }

            /// <summary>
            /// Same texts as ItemSizeName, from separate literals.
            /// </summary>
            public static string Size
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحجم";
                    else
                        return "Size";
                }
            }

            public static string LastModified
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "آخر تعديل";
                    else
                        return "Last Modified";
                }
            }

            public static string AutoRenew
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "التجديد التلقائي";
                    else
                        return "Auto Renew";
                }
            }

            /// <summary>
            /// Three captions carry the same external suffix in both languages: reporting status,
            /// error message and ICV. The ICV name is used as it stands.
            /// </summary>
            public static string ReportingStatusZATCA
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "حالة التقرير - زاتكا";
                    else
                        return "Reporting Status - ZATCA";
                }
            }

            public static string ErrorMessageZATCA
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "رسالة الخطأ - زاتكا";
                    else
                        return "Error Message - ZATCA";
                }
            }

            public static string ICV
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "القيمة الاقتصادية المضافة - زاتكا";
                    else
                        return "ICV - ZATCA";
                }
            }
            public static string Dimension
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الابعاد";
                    else
                        return "Dimension";
                }
            }
            public static string Weight
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الوزن";
                    else
                        return "Weight";
                }
            }
            /// <summary>
            /// Payroll totals: AllowanceTotal, DeductionTotal, their OnceOff variants, and
            /// NetSalary. The variants write "OnceOff" as one word in English.
            /// </summary>
            public static string AllowanceTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي البدلات";
                    else
                        return "Allowance Total";
                }
            }
            public static string DeductionTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الحسومات";
                    else
                        return "Deduction Total";
                }
            }
            public static string OnceOffAllowanceTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي البدلات الانية";
                    else
                        return "OnceOff Allowance Total";
                }
            }
            public static string OnceOffDeductionTotal
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "إجمالي الحسومات الانية";
                    else
                        return "OnceOff Deduction Total";
                }
            }
            public static string NetSalary
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "صافي الراتب";
                    else
                        return "Net Salary";
                }
            }
            public static string Outcome
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "النتيجة";
                    else
                        return "Outcome";
                }
            }
            public static string NextEvent
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الحدث التالي";
                    else
                        return "Next Event";
                }
            }
            public static string Subject
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الموضوع";
                    else
                        return "Subject";
                }
            }

            public static string Shelf
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرف";
                    else
                        return "Shelf";
                }
            }

            public static string MainShelf
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "الرف الرئيسي";
                    else
                        return "Main Shelf";
                }
            }

            /// <summary>
            /// DigitsCount and StartReadingFrom are plain captions placed together; neither carries
            /// a number or format item.
            /// </summary>
            public static string DigitsCount
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "عدد الأرقام";
                    else
                        return "Digits Count";
                }
            }

            public static string StartReadingFrom
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "ابدأ القراءة من";
                    else
                        return "Start Reading From";
                }
            }

            /// <summary>
            /// InvoiceCustomer and IsCustomerBillable share the same Arabic text; only the English
            /// distinguishes them.
            /// </summary>
            public static string InvoiceCustomer
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "فاتورة العميل";
                    else
                        return "Invoice Customer";
                }
            }

            public static string IsCustomerBillable
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                        return "فاتورة العميل";
                    else
                        return "Is Customer Billable";
                }
            }
            /// <summary>
            /// From here on the getters wrap each return in braces; the behavior matches the
            /// brace-less getters above.
            /// </summary>
            public static string FingerprintCaptured
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "تم التقاط البصمة";
                    }
                    else
                    {
                        return "Fingerprint Captured";
                    }
                }
            }
            public static string UnAllocated
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "غير موزّع";
                    }
                    else
                    {
                        return "UnAllocated";
                    }
                }
            }
            /// <summary>
            /// Save and Cancel supply button text only; reading them performs no action.
            /// </summary>
            public static string Save
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "حفظ";
                    }
                    else
                    {
                        return "Save";
                    }
                }
            }
            public static string Cancel
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "إلغاء";
                    }
                    else
                    {
                        return "Cancel";
                    }
                }
            }
            public static string IsSelected
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "محدد";
                    }
                    else
                    {
                        return "Is Selected";
                    }
                }
            }
            /// <summary>
            /// Linking captions: LinkedQty, RemainingQty and LinkQuantity; LinkQuantity's English
            /// "Link Qty" uses the same abbreviation as the other two.
            /// </summary>
            public static string LinkedQty
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "الكمية المرتبطة";
                    }
                    else
                    {
                        return "Linked Qty";
                    }
                }
            }
            /// <summary>
            /// Separate from QuantityLeft; each has its own literals in both languages.
            /// </summary>
            public static string RemainingQty
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "الكمية المتبقية";
                    }
                    else
                    {
                        return "Remaining Qty";
                    }
                }
            }
            public static string LinkQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "كمية الربط";
                    }
                    else
                    {
                        return "Link Qty";
                    }
                }
            }
            /// <summary>
            /// English "T.Net" equals TotalNetCaption's English, while the Arabic equals Total's
            /// Arabic. In English mode an invoice total header and a net total header read the
            /// same.
            /// </summary>
            public static string InvoiceTotalCaption
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "الإجمالي";
                    }
                    else
                    {
                        return "T.Net";
                    }
                }
            }
            /// <summary>
            /// Validation message written as a full sentence; it has no format item for a count.
            /// </summary>
            public static string PleaseSelectAtLeastOneItem
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "الرجاء اختيار صنف واحد على الأقل";
                    }
                    else
                    {
                        return "Please select at least one item";
                    }
                }
            }
            /// <summary>
            /// The message states the rule that the linked quantity must not exceed the current
            /// item quantity but does not enforce it; this member only supplies text.
            /// </summary>
            public static string LinkedQuantityExceedsCurrentItemQuantity
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "الكمية المرتبطة تتجاوز كمية العنصر الحالي";
                    }
                    else
                    {
                        return "Linked quantity exceeds current item quantity";
                    }
                }
            }

            /// <summary>
            /// Last caption in the class; a plain label with no status logic.
            /// </summary>
            public static string Approver
            {
                get
                {
                    if (AppBaseEntity.RightToLeft)
                    {
                        return "الموافق";
                    }
                    else
                    {
                        return "Approver";
                    }
                }
            }

        }

    }
}
