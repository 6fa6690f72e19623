/*
 * Builds, checks, posts, unposts, saves, clones, deletes and imports accounting vouchers, and maps
 * raw DAO rows into VoucherVO graphs for reports and dashboards. PersistVoucher drives a save.
 * voucherAggregate merges rows when the invoice asks for it, and voucherValidation drops empty
 * rows and enforces the rules. voucherPost prices the rows through setVoucherPrices and builds
 * each row's TeacherVO records, and voucherUnpost zeroes those records when posting is off.
 * TeacherVO records that lose their side are gathered in a list and deleted only after the voucher
 * is merged. The static price fields are shared by every instance, voucherChequeList belongs to
 * one instance, and imports build and save one voucher per voucherCode group.
 */
using Business.Tools;
using Business.Commons;
using Business.Construction;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Representative;
using Data.DAO.Commons;
using Data.DAO.RealEstate;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.Accounts.CustomerSupplierVO;
using static Data.VO.Accounts.VoucherVO;
using static Data.VO.Accounts.AccountVO;

namespace Business.Accounts
{
    public class VoucherBE : BaseBE<VoucherVO>
    {
        /// <summary>
        /// Main-currency price shared by every VoucherBE in the process. setVoucherPrices loads it
        /// through CurrencyDAO.GetPrice only while it is zero. Once a non-zero price has been read,
        /// all later vouchers reuse it without another query.
        /// </summary>
        static decimal mainCurrencyPrice;
        /// <summary>
        /// Cached Other-type currency, also static and shared by every instance. setVoucherPrices
        /// queries it only while it is null. When no such currency exists, the query repeats on
        /// each call and the Other amounts of the rows are left untouched.
        /// </summary>
        static CurrencyVO other;
        /// <summary>
        /// Cheques queued by setVoucherCheque for deletion. deleteRemovedVoucherCheques deletes
        /// whatever the list holds near the end of PersistVoucher. Nothing in this class removes
        /// entries, so the list lives as long as the instance.
        /// </summary>
        readonly IList<VoucherChequeVO> voucherChequeList = new List<VoucherChequeVO>();
        VoucherDAO _daoVoucher = new VoucherDAO();
        IList<Guid> InvoiceIdPaymentStatus = new List<Guid>();
        IList<Guid> invoiceVoucherIds = new List<Guid>();
        /// <summary>
        /// DAO for voucher properties. VoucherClone reads the requested target property through it.
        /// </summary>
        VoucherPropertiesDAO _daoVoucherProperty = new VoucherPropertiesDAO();

        #region Report

        /// <summary>
        /// Maps the two result sets of the lease voucher report into one flat list. Set 0 holds
        /// vouchers with their lease, tenant and unit columns. Set 1 holds cheque rows, and each
        /// becomes its own VoucherVO whose Cheque carries the cheque data. Set 0 rows are added
        /// first, so the cheque rows can reuse their LeaseVO objects.
        /// </summary>
        public async Task<IList<Data.VO.Accounts.VoucherVO>> GetLeaseVouvherReportBy(string code, DateTime from, DateTime to, Guid parentId, int fromCode, int toCode, Data.VO.Accounts.CostCenterVO costCenter, Data.VO.Accounts.CustomerSupplierVO tenant, Data.VO.RealEstate.RentPriceVO.RentalKinds? rentalKind, Data.VO.RealEstate.RealEstateUnitVO realEstateUnit, Data.VO.RealEstate.LeaseVO.Statuses? status, Data.VO.RealEstate.LeaseVO.Kinds? kind, Data.VO.RealEstate.LeaseVO.LeaseDateSearch leaseDateSearch, Guid unitTypeId, List<Guid> realEstateIds)
        {
            IList dataObjectList = await _daoVoucher.GetLeaseVouvherReportBy(code, from, to, parentId, fromCode, toCode, costCenter, tenant, rentalKind, realEstateUnit, status, kind, leaseDateSearch, unitTypeId, realEstateIds);
            IList<Data.VO.Accounts.VoucherVO> voucherList = new List<Data.VO.Accounts.VoucherVO>();



            // Set 0 layout is positional: columns 0 to 17 are voucher fields, 18 to 39 the lease,
            // tenant and unit, 40 the voucher status and 41 the tenant cell phone. Direct casts
            // such as (Guid) or (bool) need a value in the column. The Convert calls turn a null
            // column into 0, an empty string or DateTime.MinValue.
            foreach (object[] obj in (IList)dataObjectList[0])
            {
                Data.VO.Accounts.VoucherVO voucher = new Data.VO.Accounts.VoucherVO();

                voucher.Id = (Guid)obj[0];
                voucher.Code = (int)obj[1];
                voucher.LocalTotal = (decimal)obj[2];
                voucher.VoucherDate = (DateTime)obj[3];
                voucher.IsPost = (bool)obj[4];
                voucher.BookNumber = (string)obj[5];
                voucher.Note = voucher.CommonNote = (string)obj[6];
                voucher.VoucherKind = (Data.VO.Accounts.VoucherVO.VoucherKinds)obj[7];
                voucher.VoucherType = (Data.VO.Accounts.VoucherVO.VoucherTypes)obj[8];
                // A null column 9 means the voucher has no cheque, and Cheque then stays null.
                // When a cheque exists, only its id is filled from this set.
                if (obj[9] != null)
                {
                    voucher.Cheque = new Data.VO.Accounts.VoucherChequeVO();
                    voucher.Cheque.Id = (Guid)obj[9];
                }
                voucher.IsDeleted = (bool)obj[10];
                voucher.SpecialNumber = (string)obj[11];
                voucher.Currency = new Data.VO.Accounts.CurrencyVO() { LocalName = (string)obj[12], EnglishName = (string)obj[13] };
                voucher.OppositeAccount = new Data.VO.Accounts.AccountVO() { LocalName = (string)obj[14], EnglishName = (string)obj[15] };
                voucher.UserEdited = new Data.UserVO() { LocalName = (string)obj[16], EnglishName = (string)obj[17] };

                voucher.Lease = new Data.VO.RealEstate.LeaseVO()
                {
                    Id = (Guid)obj[18],
                    Number = Convert.ToInt32(obj[19]),
                    Code = Convert.ToString(obj[20]),
                    RentalValue = Convert.ToDecimal(obj[21]),
                    RentalKind = (Data.VO.RealEstate.RentPriceVO.RentalKinds)obj[22],
                    Kind = (Data.VO.RealEstate.LeaseVO.Kinds)obj[23],
                    StartDate = Convert.ToDateTime(obj[24]),
                    EndDate = Convert.ToDateTime(obj[25]),
                    Status = (Data.VO.RealEstate.LeaseVO.Statuses)obj[26],
                    Insurance = Convert.ToDecimal(obj[27]),
                    ManagementRevenueValue = Convert.ToDecimal(obj[28]),
                    OtherFee = Convert.ToDecimal(obj[29]),
                    Discount = Convert.ToDecimal(obj[30]),
                    CheckOutDate = Convert.ToDateTime(obj[31]),
                    CheckOuOtherCharge = Convert.ToDecimal(obj[32]),
                    InsuranceReturn = Convert.ToDecimal(obj[33]),
                    Tenant = new CustomerSupplierVO() { LocalName = Convert.ToString(obj[34]), EnglishName = Convert.ToString(obj[35]), CellPhone = Convert.ToString(obj[41]) },
                    RealEstateUnit = new RealEstateUnitVO() { LocalName = Convert.ToString(obj[36]), EnglishName = Convert.ToString(obj[37]), RealEstate = new RealEstateVO() { LocalName = Convert.ToString(obj[38]), EnglishName = Convert.ToString(obj[39]) } }

                };
                voucher.VoucherStatus = (Data.VO.Accounts.VoucherVO.VoucherStatuses)obj[40];
                voucherList.Add(voucher);
            }
            // Set 1 uses a different layout: 0 to 10 are cheque and bank fields, 11 to 32 the
            // lease, 33 the status, 34 the date, 35 the tenant cell phone, 36 the note and 37 the
            // voucher type. Each row becomes a separate VoucherVO whose LocalTotal equals the
            // cheque amount.
            foreach (object[] obj in (IList)dataObjectList[1])
            {
                Data.VO.Accounts.VoucherVO voucher = new Data.VO.Accounts.VoucherVO();
                // Searches the list built so far, which by now includes cheque vouchers added
                // earlier in this loop. If a lease is missing from set 0, its first cheque builds
                // the LeaseVO and later cheques of that lease reuse it. Example: two cheques for
                // lease L, absent from set 0, end up referencing one LeaseVO object.
                var voucherfilter = voucherList.FirstOrDefault(o => o.Lease != null && o.Lease.Id == (Guid)obj[11]);
                if (voucherfilter != null)
                {
                    // The LeaseVO instance is shared with the matched voucher, so a later change
                    // to one voucher's lease shows in the other as well.
                    voucher.Lease = voucherfilter.Lease;
                    voucher.VoucherDate = (DateTime)obj[34];
                    voucher.Code = Convert.ToInt32(obj[1]);
                    voucher.Id = (Guid)obj[0];

                    voucher.Cheque = new Data.VO.Accounts.VoucherChequeVO();
                    voucher.Cheque.Id = (Guid)obj[2];
                    voucher.Cheque.ChequeNumber = Convert.ToString(obj[3]);
                    voucher.Cheque.ChequeDate = (DateTime)obj[4];
                    voucher.LocalTotal = voucher.Cheque.LocalAmount = (decimal)obj[5];
                    voucher.Cheque.AmountPaid = (decimal)obj[6];
                    voucher.Cheque.AmountLeft = (decimal)obj[7];
                    voucher.Cheque.chequeStatus = (Data.VO.Accounts.VoucherChequeVO.ChequeStatuses)obj[8];
                    // A BankVO is always attached, even when column 9 is null. In that case its
                    // names stay unset.
                    voucher.Cheque.Bank = new Data.VO.Accounts.BankVO();
                    if (obj[9] != null)
                    {
                        voucher.Cheque.Bank.LocalName = Convert.ToString(obj[9]);
                        voucher.Cheque.Bank.EnglishName = Convert.ToString(obj[10]);
                    }

                    voucher.Cheque.Note = voucher.CommonNote = Convert.ToString(obj[36]);
                    voucher.VoucherType = (Data.VO.Accounts.VoucherVO.VoucherTypes)obj[37];
                    voucherList.Add(voucher);
                }
                else
                {
                    // No earlier row carries this lease, so the lease, tenant and unit are built
                    // from this row's own columns 11 to 35.
                    voucher.Code = Convert.ToInt32(obj[1]);
                    voucher.Id = (Guid)obj[0];

                    voucher.Cheque = new Data.VO.Accounts.VoucherChequeVO();
                    voucher.Cheque.Id = (Guid)obj[2];
                    voucher.Cheque.ChequeNumber = Convert.ToString(obj[3]);
                    voucher.Cheque.ChequeDate = (DateTime)obj[4];
                    voucher.LocalTotal = voucher.Cheque.LocalAmount = (decimal)obj[5];
                    voucher.Cheque.AmountPaid = (decimal)obj[6];
                    voucher.Cheque.AmountLeft = (decimal)obj[7];
                    voucher.Cheque.chequeStatus = (Data.VO.Accounts.VoucherChequeVO.ChequeStatuses)obj[8];
                    voucher.Cheque.Bank = new Data.VO.Accounts.BankVO();
                    if (obj[9] != null)
                    {
                        voucher.Cheque.Bank.LocalName = Convert.ToString(obj[9]);
                        voucher.Cheque.Bank.EnglishName = Convert.ToString(obj[10]);
                    }
                    voucher.Lease = new Data.VO.RealEstate.LeaseVO()
                    {
                        Id = (Guid)obj[11],
                        Number = Convert.ToInt32(obj[12]),
                        Code = Convert.ToString(obj[13]),
                        RentalValue = Convert.ToDecimal(obj[14]),
                        RentalKind = (Data.VO.RealEstate.RentPriceVO.RentalKinds)obj[15],
                        Kind = (Data.VO.RealEstate.LeaseVO.Kinds)obj[16],
                        StartDate = Convert.ToDateTime(obj[17]),
                        EndDate = Convert.ToDateTime(obj[18]),
                        Status = (Data.VO.RealEstate.LeaseVO.Statuses)obj[19],
                        Insurance = Convert.ToDecimal(obj[20]),
                        ManagementRevenueValue = Convert.ToDecimal(obj[21]),
                        OtherFee = Convert.ToDecimal(obj[22]),
                        Discount = Convert.ToDecimal(obj[23]),
                        CheckOutDate = Convert.ToDateTime(obj[24]),
                        CheckOuOtherCharge = Convert.ToDecimal(obj[25]),
                        InsuranceReturn = Convert.ToDecimal(obj[26]),
                        Tenant = new CustomerSupplierVO() { LocalName = Convert.ToString(obj[27]), EnglishName = Convert.ToString(obj[28]), CellPhone = Convert.ToString(obj[35]) },
                        RealEstateUnit = new RealEstateUnitVO() { LocalName = Convert.ToString(obj[29]), EnglishName = Convert.ToString(obj[30]), RealEstate = new RealEstateVO() { LocalName = Convert.ToString(obj[31]), EnglishName = Convert.ToString(obj[32]) } }
                    };
                    voucher.VoucherStatus = (Data.VO.Accounts.VoucherVO.VoucherStatuses)obj[33];
                    voucher.VoucherDate = (DateTime)obj[34];
                    voucher.Cheque.Note = voucher.CommonNote = Convert.ToString(obj[36]);
                    voucher.VoucherType = (Data.VO.Accounts.VoucherVO.VoucherTypes)obj[37];
                    voucherList.Add(voucher);
                }
            }

            return voucherList;
        }


        /// <summary>
        /// Builds the row note for a single invoice payment. It uses right-to-left wording when
        /// AppBaseEntity.RightToLeft is set and English otherwise. The amount is rounded with
        /// Decimal.Round to AppBaseEntity.Fraction places, which rounds midpoints to even: 12.345
        /// with Fraction 2 gives 12.34, and 12.355 gives 12.36. Nothing is awaited, so the returned
        /// Task is already complete.
        /// </summary>
        public async Task<string> GenerateVoucherRowNoteForInvoicePayment(InvoiceVoucherVO invoiceVoucher)
        {
            string returnString = string.Empty;
            if (AppBaseEntity.RightToLeft)
            {
                returnString = $"دفعه {Decimal.Round(invoiceVoucher.AmountPaid, AppBaseEntity.Fraction)} على فاتوره {invoiceVoucher.Invoice.KindDescrption}, كود: {invoiceVoucher.Invoice.Code}";
            }
            else
            {
                returnString = $"Payment {Decimal.Round(invoiceVoucher.AmountPaid, AppBaseEntity.Fraction)} For Invoice {invoiceVoucher.Invoice.KindDescrption}, Code: {invoiceVoucher.Invoice.Code}";
            }

            return returnString;
        }


        /// <summary>
        /// Builds one note naming several invoices, each as its kind and code, joined by " , ";
        /// amounts are left out. Example: codes 5 and 9 give "X Invoice - Code: 5 , Y Invoice -
        /// Code: 9" in English. An empty list gives an empty string, and a link with a null Invoice
        /// throws NullReferenceException.
        /// </summary>
        public async Task<string> GenerateVoucherRowNoteForInvoicePayment(IList<InvoiceVoucherVO> invoiceVoucherList)
        {
            string singleInvoice = string.Empty;
            IList<string> CombineInvoices = new List<string>();

            foreach (InvoiceVoucherVO invoiceVoucher in invoiceVoucherList)
            {
                if (AppBaseEntity.RightToLeft)
                {
                    singleInvoice = ($"فاتوره {invoiceVoucher.Invoice.KindDescrption} - كود: {invoiceVoucher.Invoice.Code}");
                }
                else
                {
                    singleInvoice = $"{invoiceVoucher.Invoice.KindDescrption} Invoice - Code: {invoiceVoucher.Invoice.Code}";
                }

                CombineInvoices.Add(singleInvoice);
            }

            return string.Join(" , ", CombineInvoices);

        }

        #endregion


        // HANDLE LOCK

        public async Task<bool> Lock(VoucherVO voucher)
        {
            // Toggles IsLocked and writes only that column through UpdateAsync. A null or unsaved
            // voucher returns false without any change. A false result can therefore mean either a
            // rejected call or a voucher that is now unlocked.
            if (voucher == null || voucher.Id == Guid.Empty)
            {
                return false;
            }
            voucher.IsLocked = !voucher.IsLocked;
            await _daoVoucher.UpdateAsync(voucher, "IsLocked", voucher.IsLocked);
            return voucher.IsLocked;
        }

        // GET NEW VOUCHER

        public async Task<VoucherVO> GetNewVoucherBy(VoucherKinds kind, VoucherPropertiesVO voucherProperty)
        {
            // With no property given, the default property for the kind is loaded. The opposite
            // and discount accounts are copied here because GetNewVoucher leaves them unset.
            // voucherValidation rejects a receipt or payment that lacks either account.
            if (voucherProperty == null)
            {
                voucherProperty = await new VoucherPropertiesDAO().GetVoucherPropertyDefault(kind);
            }
            VoucherVO voucher = await GetNewVoucher(kind, voucherProperty);

            voucher.OppositeAccount = voucherProperty.AccountOpposite;
            voucher.DiscountAccount = voucherProperty.AccountDiscount;
            return voucher;

        }

        public async Task<VoucherVO> GetNewVoucher(VoucherKinds kind, VoucherPropertiesVO voucherProperty)
        {

            // Creates an unsaved voucher from a property. voucherProperty must not be null, since
            // its branch, date, currency and default rows are read directly. Number and code are
            // one above the DAO's current maxima: maxima 41 and 17 give 42 and 18. A null maximum
            // converts to 0, so the first voucher gets 1. Both values are provisional, because
            // voucherValidation and getLastCodeNumber may replace the code at save time.
            VoucherVO voucher = new VoucherVO();

            CurrencyDAO currencyDao = new CurrencyDAO();
            voucher.VoucherProperty = voucherProperty;
            voucher.Branch = voucherProperty.Branch;

            voucher.VoucherDate = voucherProperty.VoucherDate;

            object[] obj = await _daoVoucher.GetMaxNumberAndCode(kind, voucherProperty);

            voucher.Number = Convert.ToInt32(obj[0]) + 1;
            voucher.Code = Convert.ToInt32(obj[1]) + 1;

            voucher.VoucherKind = kind;

            voucher.Currency = voucherProperty.Currency;
            // CurrencyEquivalent starts at 1 whatever the currency. setVoucherPrices multiplies
            // Main and Other amounts by it, so a voucher in a foreign currency keeps a rate of 1
            // unless the caller sets the real one.
            voucher.CurrencyEquivalent = 1;

            voucher.VoucherCheques = new List<VoucherChequeVO>();
            voucher.VoucherFollowups = new List<FollowupVO>();

            voucher.VoucherItems = new List<VoucherItemVO>();

            // Each default value of the property becomes a prefilled row carrying its account,
            // note, customer and cost center.
            for (int i = 0; i < voucher.VoucherProperty.VoucherDefaultValueList.Count; i++)
            {
                VoucherItemVO voucherItem = new VoucherItemVO()
                {
                    Account = voucher.VoucherProperty.VoucherDefaultValueList[i].Account,
                    Note = voucher.VoucherProperty.VoucherDefaultValueList[i].Note,
                    CustomerSupplier = voucher.VoucherProperty.VoucherDefaultValueList[i].CustomerSupplier
                    ,
                    CostCenter = voucher.VoucherProperty.VoucherDefaultValueList[i].CostCenter
                };
                // Default rows take only the credit side for receipts and only the debit side for
                // payments. Other kinds take both sides.
                switch (voucher.VoucherKind)
                {
                    case VoucherKinds.Receipt:
                        voucherItem.InputCredit = voucher.VoucherProperty.VoucherDefaultValueList[i].Credit;
                        break;
                    case VoucherKinds.Payment:
                        voucherItem.InputDebit = voucher.VoucherProperty.VoucherDefaultValueList[i].Debit;
                        break;
                    default:
                        voucherItem.InputCredit = voucher.VoucherProperty.VoucherDefaultValueList[i].Credit;
                        voucherItem.InputDebit = voucher.VoucherProperty.VoucherDefaultValueList[i].Debit;
                        break;
                }

                voucher.VoucherItems.Add(voucherItem);
            }

            // Fifty empty rows are appended. They have zero amounts, and voucherValidation removes
            // every row whose InputCredit plus InputDebit is not positive, so they never reach the
            // ledger. Example: three defaults give 53 rows before validation.
            for (int index = 0; index < 50; index++)
            {
                voucher.VoucherItems.Add(new VoucherItemVO());
            }


            // With AutoFollowup on, one unsaved follow-up is added. It is sent now, from the admin
            // user to the property's UserFollowup, and PersistVoucher gives it a number at save
            // time.
            if (voucher.VoucherProperty.AutoFollowup)
            {
                FollowupBE followupBE = new FollowupBE();
                FollowupVO followup = await followupBE.GetNewVoucherFollowup(null);
                followup.Voucher = voucher;
                followup.SendDate = DateTime.Now;
                followup.FromUser = await new Data.DAO.UserDAO().GetUserAdmin();
                followup.ToUser = voucher.VoucherProperty.UserFollowup;
                voucher.VoucherFollowups.Add(followup);
            }

            return voucher;
        }

        // GET OBJECT LIST

        public async Task<ArrayList> GetObjectList(VoucherPropertiesVO voucherProperty, VoucherKinds kind, Guid voucherId, CostCenterVO.ObjectKinds objectKind)
        {
            // Returns four entries in a fixed order that callers read by position: cost centers,
            // currencies, the voucher property and projects. DAO result sets 0, 1 and 3 feed the
            // three lists. Set 2 supplies a property only when none was passed in.
            IList dataObjectList = await _daoVoucher.GetObjectsList(voucherProperty, kind, objectKind);
            ArrayList returnList = new ArrayList();

            IList<CostCenterVO> costCenterList = await Business.Commons.CommonBE.GetCostCenters(((IList)dataObjectList[0]));
            returnList.Add(costCenterList);

            IList<CurrencyVO> currencyList = await Business.Commons.CommonBE.Getcurrencies((IList)dataObjectList[1]);
            returnList.Add(currencyList);


            IList<ProjectVO> projectList;
            if (voucherProperty == null)
            {
                // With no property passed, the loop keeps the last property in set 2. An empty set
                // leaves null, which is still added as entry 2.
                foreach (VoucherPropertiesVO prop in (IList)dataObjectList[2])
                {
                    voucherProperty = prop;
                }

            }
            returnList.Add(voucherProperty);
            projectList = await Business.Construction.ProjectBE.GetProjects((IList)dataObjectList[3]);
            returnList.Add(projectList);


            return returnList;
        }

        /// <summary>
        /// Delegates straight to ImportEntryVoucherList. The passed voucher only supplies its kind
        /// and property.
        /// </summary>
        public async Task ImportEntryVoucher(DataTable dataTable, VoucherVO voucher, Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
        {

            await ImportEntryVoucherList(dataTable, voucher, excelRecordMessages);

        }

        #region Persist Voucher

        /// <summary>
        /// Saves a voucher and returns the DAO message, or the placeholder text when this method
        /// does not merge it. Order matters here. Aggregation runs before validation so merged rows
        /// are checked. Validation removes empty rows before cheques and TeacherVO records are
        /// built. voucherPost always runs, so LocalTotal and the records exist, and only then may
        /// the partial-posting block zero them. Removed cheques, stale TeacherVO records and files
        /// are handled after the merge, once the voucher id is known.
        /// </summary>
        public async Task<string> PersistVoucher(VoucherVO voucher)
        {
            string msg = "to be Saved later";

            await voucherAggregate(voucher);

            await voucherValidation(voucher);

            // Numbers new follow-ups in sequence: the first takes getLastNumber() and the rest
            // count up from it, for example 120, 121, 122. Saved follow-ups keep their numbers. If
            // getLastNumber returns 0, index stays 0 and the next new follow-up asks the DAO
            // again.
            int index = 0;
            FollowupDAO daoVoucherFollowup = new FollowupDAO();
            foreach (FollowupVO fvu in voucher.VoucherFollowups)
            {
                if (fvu.Id == Guid.Empty && index == 0)
                {
                    fvu.Number = await daoVoucherFollowup.getLastNumber();
                    index = fvu.Number;
                }
                else if (fvu.Id == Guid.Empty && index > 0)
                {
                    index++;
                    fvu.Number = index;
                }
            }

            await setVoucherCheque(voucher);

            IList<TeacherVO> teacherItemsDelete = new List<TeacherVO>();

            await voucherPost(voucher, teacherItemsDelete);

            #region Partial Posting
            // The three branches together unpost the voucher when AppBaseEntity.IsAutoPost is off
            // and either an attached invoice has PostAnyway false, or no invoice is attached and
            // the property's IsPost is off. With auto-post on, or with PostAnyway true, the
            // posting from voucherPost stands. Unposting rechecks the lock date and may throw.
            if (!AppBaseEntity.IsAutoPost && voucher.Invoice is not null && voucher.Invoice.PostAnyway == false)
            {
                await voucherUnpost(voucher);
            }
            else if ((!voucher.VoucherProperty.IsPost && !AppBaseEntity.IsAutoPost) && voucher.Invoice is not null && voucher.Invoice.PostAnyway == false)
            {
                await voucherUnpost(voucher);
            }
            else if ((!voucher.VoucherProperty.IsPost && !AppBaseEntity.IsAutoPost) && voucher.Invoice is null)
            {
                await voucherUnpost(voucher);
            }
            #endregion Partial Posting

            // A new voucher whose code is already taken gets a fresh code and number here, just
            // before the merge.
            await getLastCodeNumber(voucher, voucher.VoucherProperty);

            // Runs after the final IsPost is known, so LockWithPost locks a posted voucher and
            // unlocks an unposted one.
            lockWithPost(ref voucher);
            if (voucher.UserEdited == null)
                voucher.UserEdited = AppBaseEntity.Instance.UserCurrentStatic;

            // Cascade saves, and invoice, cheque and cash-up vouchers, are not written here. For
            // them msg keeps the placeholder, patchTeacherIds is skipped, and saving is left to
            // the caller.
            if (
                !voucher.IsCascadeSave &&
                voucher.VoucherKind != VoucherKinds.InvoiceVoucher &&
                voucher.VoucherKind != VoucherKinds.ChequeVoucher &&
                voucher.VoucherKind != VoucherKinds.EntryVoucherCashUp
                )
            {
                msg = await _daoVoucher.MergeAsync(voucher);

                if (voucher.Id == Guid.Empty)
                {
                    // A new voucher takes its id from the static AuditableListener.entityId right
                    // after MergeAsync. At this point the VoucherVO itself still holds Guid.Empty.
                    voucher.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
                }

                await patchTeacherIds(voucher);
            }

            // The removed cheques, then the stale TeacherVO records, then the files are written
            // after the voucher merge, in this order.
            await deleteRemovedVoucherCheques();

            await deleteRemovedTeacherItems(teacherItemsDelete);

            await filesPersist(voucher);

            return msg;
        }

        /// <summary>
        /// After a merge, rows already saved may still hold TeacherVO objects with an empty Id.
        /// Their ids are fetched in one DAO call and copied in. Later code that tests Id !=
        /// Guid.Empty, such as voucherPost and voucherUnpost callers, then treats these records as
        /// saved.
        /// </summary>
        async Task patchTeacherIds(VoucherVO voucher)
        {
            if (voucher.VoucherItems == null || voucher.VoucherItems.Count == 0)
            {
                return;
            }
            // Only saved rows with at least one empty-id teacher record are looked up. The ?.
            // operator makes a missing record compare as null rather than Guid.Empty, so absent
            // records never qualify a row.
            IList<Guid> voucherItemIds = (from vi in voucher.VoucherItems where vi.Id != Guid.Empty && (vi.TeacherDebit?.Id == Guid.Empty || vi.TeacherCredit?.Id == Guid.Empty || vi.TeacherDiscount?.Id == Guid.Empty) select vi.Id).ToList();
            if (voucherItemIds.Count == 0)
            {
                return;
            }
            IList<object[]> vItemTeachers = await _daoVoucher.GetVoucherItemTeacherIds(voucherItemIds);

            foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
            {
                // Each DAO row is [item id, debit id, credit id, discount id]. A null id column
                // leaves the matching record untouched.
                object[] r = vItemTeachers.FirstOrDefault(r => (Guid)r[0] == voucherItem.Id);
                if (r != null)
                {
                    if (voucherItem.TeacherDebit?.Id == Guid.Empty && r[1] != null)
                    {
                        voucherItem.TeacherDebit.Id = (Guid)r[1];
                    }
                    if (voucherItem.TeacherCredit?.Id == Guid.Empty && r[2] != null)
                    {
                        voucherItem.TeacherCredit.Id = (Guid)r[2];
                    }
                    if (voucherItem.TeacherDiscount?.Id == Guid.Empty && r[3] != null)
                    {
                        voucherItem.TeacherDiscount.Id = (Guid)r[3];
                    }
                }
            }
        }

        /// <summary>
        /// Every attached file takes the voucher id as OwnerId, and the whole list is merged in one
        /// call; no files means no call. It runs last in PersistVoucher, after a new voucher has
        /// received its id.
        /// </summary>
        async Task filesPersist(VoucherVO voucher)
        {
            if (voucher.Files == null || voucher.Files.Count == 0)
            {
                return;
            }
            foreach (FileVO file in voucher.Files)
            {
                file.OwnerId = voucher.Id;
            }
            await _daoVoucher.MergeList(voucher.Files);

        }

        /// <summary>
        /// Acts only when the property's LockWithPost is set: a posted voucher is locked and an
        /// unposted one unlocked. Without that setting IsLocked is left as it is, including any
        /// manual lock set through Lock.
        /// </summary>
        void lockWithPost(ref VoucherVO voucher)
        {
            if (voucher.IsPost && voucher.VoucherProperty.LockWithPost)
            {
                voucher.IsLocked = true;
            }
            else if (!voucher.IsPost && voucher.VoucherProperty.LockWithPost)
            {
                voucher.IsLocked = false;
            }
        }

        /// <summary>
        /// Runs only when the attached invoice's property has VoucherAggregate set; vouchers
        /// without an invoice skip it. Groups are processed one by one, and each may remove rows
        /// and add a merged one.
        /// </summary>
        async Task voucherAggregate(VoucherVO voucher)
        {
            if (voucher.Invoice?.InvoiceProperty.VoucherAggregate != true)
                return;

            List<AggregatedVoucherItems> aggregatedVoucherItems = GetAggregatedVoucherItems(voucher.VoucherItems);

            foreach (AggregatedVoucherItems aggregatedItem in aggregatedVoucherItems)
            {
                await ProcessAggregatedItem(voucher, aggregatedItem);
            }
        }

        /// <summary>
        /// Groups rows that have an account by cost-center id and account id, and totals both input
        /// sides. Example: account A with (cc1, debit 100), (cc1, credit 30) and (no cost center,
        /// debit 50) gives group A/cc1 with 100 and 30, and group A/none with 50. Descending order
        /// puts groups without a cost center last, because null sorts below any Guid.
        /// </summary>
        List<AggregatedVoucherItems> GetAggregatedVoucherItems(IEnumerable<VoucherItemVO> voucherItems) =>
            (from item in voucherItems
             where item.Account != null
             group item by new
             {
                 CostCenterId = item.CostCenter?.Id,
                 AccountId = item.Account.Id
             } into itemGroup
             select new AggregatedVoucherItems()
             {
                 CostCenterId = itemGroup.Key.CostCenterId,
                 AccountId = itemGroup.Key.AccountId,
                 TotalInputDebit = itemGroup.Sum(v => v.InputDebit),
                 TotalInputCredit = itemGroup.Sum(v => v.InputCredit)
             })
            .OrderByDescending(item => item.CostCenterId)
            .ToList();

        async Task ProcessAggregatedItem(VoucherVO voucher, AggregatedVoucherItems aggregatedItem)
        {
            // A group that matches no row is ignored.
            IList<VoucherItemVO> matchingItems = await GetMatchingVoucherItems(voucher, aggregatedItem);

            if (!matchingItems.Any())
                return;

            // The merged row is the first matching row itself, changed in place. Even a single
            // match therefore gets its amounts netted.
            var consolidatedItem = CreateConsolidatedVoucherItem(matchingItems.First(), aggregatedItem);

            // With several matches, all of them are removed and the first, now holding the totals,
            // is added back at the end of the list, so row order changes.
            if (matchingItems.Count > 1)
            {
                foreach (var item in matchingItems)
                {
                    voucher.VoucherItems.Remove(item);
                }
                voucher.VoucherItems.Add(consolidatedItem);
            }
        }

        /// <summary>
        /// Finds the rows for a group. It first looks for the same account and the same cost-center
        /// id, and, if none match, for rows of that account without a cost center. The search runs
        /// on the thread pool through Task.Run and reads the voucher's row list from there.
        /// </summary>
        async Task<IList<VoucherItemVO>> GetMatchingVoucherItems(VoucherVO voucher, AggregatedVoucherItems aggregatedItem)
        {
            return await Task.Run(() =>
            {
                var matchingItems = voucher.VoucherItems
                    .Where(v => v.Account?.Id == aggregatedItem.AccountId &&
                               v.CostCenter?.Id == aggregatedItem.CostCenterId)
                    .ToList();

                if (!matchingItems.Any())
                {
                    matchingItems = voucher.VoucherItems
                        .Where(v => v.Account?.Id == aggregatedItem.AccountId &&
                                    v.CostCenter == null)
                        .ToList();
                }

                return matchingItems;
            });
        }

        /// <summary>
        /// Nets the totals onto one side when both are positive. Debit 100 and credit 30 give debit
        /// 70 and credit 0; debit 30 and credit 100 give credit 70 and debit 0. When only one side
        /// has a total, both totals are copied as they are.
        /// </summary>
        VoucherItemVO CreateConsolidatedVoucherItem(VoucherItemVO baseItem, AggregatedVoucherItems aggregatedItem)
        {
            var consolidatedItem = baseItem;
            consolidatedItem.InputCredit = aggregatedItem.TotalInputCredit;
            consolidatedItem.InputDebit = aggregatedItem.TotalInputDebit;

            if (aggregatedItem.TotalInputCredit > 0 &&
                aggregatedItem.TotalInputDebit > 0)
            {
                var netAmount = aggregatedItem.TotalInputDebit - aggregatedItem.TotalInputCredit;
                if (netAmount > 0)
                {
                    consolidatedItem.InputCredit = 0;
                    consolidatedItem.InputDebit = netAmount;
                }
                else
                {
                    consolidatedItem.InputDebit = 0;
                    consolidatedItem.InputCredit = Math.Abs(netAmount);
                }
            }

            if (consolidatedItem.InputCredit + consolidatedItem.InputDebit == 0)
            {
                consolidatedItem.InputCredit = baseItem.InputCredit;
                consolidatedItem.InputDebit = baseItem.InputDebit;
            }

            return consolidatedItem;
        }

        /// <summary>
        /// Deletes the collected TeacherVO records in one call; an empty list makes no call.
        /// </summary>
        async Task deleteRemovedTeacherItems(IList<TeacherVO> teacherItemsDelete)
        {
            if (teacherItemsDelete.Count > 0)
            {
                TeacherDAO daoTeacher = new TeacherDAO();
                await daoTeacher.DeleteListAsync(teacherItemsDelete);
            }
        }

        #endregion Persist Voucher

        #region Remove to Recycle

        /// <summary>
        /// Moves a voucher to the recycle state. Cheque vouchers go to
        /// VoucherChequeBE.DeleteVoucher and return "OK". Other vouchers are reloaded when they
        /// have no rows and keep only their saved rows. They are then unposted, which zeroes their
        /// TeacherVO amounts and rechecks the lock date, their cheque-generated vouchers are
        /// recycled, and they are flagged IsDeleted. With toMergeNow false nothing is written and
        /// the placeholder text is returned.
        /// </summary>
        public async Task<string> RemoveToRecycle(VoucherVO voucher, bool toMergeNow = true)
        {
            if (voucher.VoucherKind == VoucherKinds.ChequeVoucher)
            {
                await new VoucherChequeBE().DeleteVoucher(voucher);
                return "OK";
            }
            if (voucher.VoucherItems == null || voucher.VoucherItems.Count == 0)
            {
                voucher = await _daoVoucher.getById(voucher.Id);
            }
            // Unsaved rows, such as blank entry rows, are dropped, so only saved rows are unposted
            // and merged.
            voucher.VoucherItems = voucher.VoucherItems.Where(o => o.Id != Guid.Empty).ToList();

            await voucherUnpost(voucher);

            await voucherChequesRemoveToRecycle(voucher);


            voucher.IsDeleted = true;
            if (toMergeNow)
            {
                return await _daoVoucher.MergeAsync(voucher);
            }
            return "to be saved later";
        }

        public async Task<string> VoucherClone(Guid voucherId, Guid voucherPropertyId)
        {
            // Both ids are required. An empty one throws MustBeGreaterThanZero before anything is
            // loaded.
            if (voucherId == Guid.Empty || voucherPropertyId == Guid.Empty)
            {
                throw new BEException("", BEException.MessageNumber.MustBeGreaterThanZero);
            }


            VoucherVO voucherOrginal = await _daoVoucher.getByIdSessionLoad(voucherId);

            VoucherPropertiesVO voucherPropertyVO = await _daoVoucherProperty.GetBy(voucherPropertyId);

            // A new journal-entry voucher supplies the number, code, follow-ups and 50 blank rows.
            // The kind is then overwritten from the source voucher. The blank rows are dropped by
            // validation because their amounts are zero.
            VoucherVO clone = await GetNewVoucher(VoucherVO.VoucherKinds.EntryVoucher, voucherPropertyVO);
            // Header fields are copied from the source voucher. The date is an exception and is
            // set to now, and the property is the one requested.
            clone.BookNumber = voucherOrginal.BookNumber;
            clone.Branch = voucherOrginal.Branch;
            clone.Currency = voucherOrginal.Currency;
            clone.CurrencyEquivalent = voucherOrginal.CurrencyEquivalent;
            clone.Document = voucherOrginal.Document;
            clone.IsPost = voucherOrginal.IsPost;
            clone.MovementType = voucherOrginal.MovementType;
            clone.SpecialNumber = voucherOrginal.SpecialNumber;
            clone.VoucherDate = DateTime.Now;
            // The source kind replaces EntryVoucher. voucherValidation then throws
            // PropertyMustBeCorrespond unless the requested property has that same kind.
            clone.VoucherKind = voucherOrginal.VoucherKind;
            clone.VoucherProperty = voucherPropertyVO;
            clone.VoucherStatus = voucherOrginal.VoucherStatus;
            clone.VoucherType = voucherOrginal.VoucherType;

            // Rows copy account, cost center, customer, amounts and notes, but not ids or
            // TeacherVO records, so posting creates new records for the clone. They are appended
            // after the property's default rows and the blank rows, and any defaults carrying
            // amounts stay in the clone.
            foreach (VoucherItemVO voucherItemVO in voucherOrginal.VoucherItems)
            {
                VoucherItemVO itemVO = new VoucherItemVO()
                {
                    Account = voucherItemVO.Account,
                    CostCenter = voucherItemVO.CostCenter,
                    CustomerSupplier = voucherItemVO.CustomerSupplier,
                    Discount = voucherItemVO.Discount,
                    DiscountedMoney = voucherItemVO.DiscountedMoney,
                    ItemOrder = voucherItemVO.ItemOrder,
                    InputCredit = voucherItemVO.InputCredit,
                    InputDebit = voucherItemVO.InputDebit,
                    MainCredit = voucherItemVO.MainCredit,
                    MainDebit = voucherItemVO.MainDebit,
                    Number = voucherItemVO.Number,
                    OtherCredit = voucherItemVO.OtherCredit,
                    OtherDebit = voucherItemVO.OtherDebit,
                    Reference = voucherItemVO.Reference,
                    Note = voucherItemVO.Note,
                    VoucherMain = clone
                };
                clone.VoucherItems.Add(itemVO);
            }

            // The clone is marked AutoAccountClosing and then saved through the full
            // PersistVoucher path, including the posting rules and a possible new code.
            clone.GenerationType = VoucherVO.GenerationTypes.AutoAccountClosing;
            return await PersistVoucher(clone);
        }

        #endregion remove to recycle

        #region Delete
        /// <summary>
        /// Hard-deletes a voucher by id, in this order. The recurring schedule's link to the
        /// voucher is cleared and saved. Its invoice links are cleared and merged after the
        /// repository session is cleared. Any maintenance-contract link is undone. Finally the
        /// voucher row is deleted and the DAO message is returned.
        /// </summary>
        public async Task<string> VoucherDeleteById(Guid id)
        {
            VoucherVO voucher = await _daoVoucher.getById(id);

            if (voucher.ScheduleRecurring != null && voucher.ScheduleRecurring.EntryVoucher != null)
            {
                voucher.ScheduleRecurring.EntryVoucher = null;
                await _daoVoucher.PersistAsync(voucher);
            }

            if (voucher.InvoiceVouchers != null && voucher.InvoiceVouchers.Count > 0)
            {
                voucher.InvoiceVouchers.Clear();

                RepositoryBase.SessionClear();

                await _daoVoucher.MergeAsync(voucher);
            }

            var daoContract = new Data.DAO.Maintenance.MaintenanceContractDAO();

            // check if voucher generate from contract
            MaintenanceContractVoucherVO maintenanceContractVoucher = new MaintenanceContractVoucherVO();
            MaintenanceContractVoucherVO contractVoucherVo = await daoContract.getMaintenanceContractVoucherByVoucherId(voucher.Id);
            maintenanceContractVoucher = contractVoucherVo;

            // For a voucher raised from a maintenance contract, the contract's maintenance voucher
            // is recycled and the link is dropped from the contract's list. The contract is then
            // merged, and the link row itself is deleted last.
            if (maintenanceContractVoucher != null)
            {
                VoucherBE voucherBE = new VoucherBE();

                await voucherBE.RemoveToRecycle(maintenanceContractVoucher.MaintenanceVoucher);  //delete voucher and remove from contract
                maintenanceContractVoucher.MaintenanceContract.ContractVouchers = maintenanceContractVoucher.MaintenanceContract.ContractVouchers.Where(x => x.Id != maintenanceContractVoucher.Id).ToList();

                await daoContract.MergeAsync(maintenanceContractVoucher);

                await daoContract.DeleteAsync(maintenanceContractVoucher);//delete connection between voucher and contract
            }

            return await _daoVoucher.DeleteAsync(voucher);
        }

        #endregion Delete

        #region Post / Unpost

        /// <summary>
        /// Toggles posting. An unsaved voucher throws TransactionMustBeSavedFirst. Validation runs
        /// first and may renumber the code and drop empty rows. A posted voucher is unposted and
        /// merged, returning the VoucherUnpost message; if voucherUnpost returns false because
        /// there are no rows, RecordLocked is thrown. An unposted voucher is posted together with
        /// its cheque-generated vouchers, locked per LockWithPost and merged, and its stale
        /// TeacherVO records are then deleted.
        /// </summary>
        public async Task<string> VoucherPost(VoucherVO voucher)
        {
            if (voucher.Id == Guid.Empty)
            {
                throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.TransactionMustBeSavedFirst);
            }
            await voucherValidation(voucher);

            IList<TeacherVO> teacherItemsDelete = new List<TeacherVO>();
            if (voucher.IsPost == true)
            {
                if (!await voucherUnpost(voucher))
                {
                    throw new BEException("lock Transaction", BEException.MessageNumber.RecordLocked);
                }

                await _daoVoucher.MergeAsync(voucher);
                return GetMessage(voucher.Code.ToString(), BEException.MessageNumber.VoucherUnpost);
            }
            await voucherPost(voucher, teacherItemsDelete);

            // Vouchers generated from this voucher's cheques are posted with the same deletion
            // list, so their stale records go out in the same delete call.
            foreach (VoucherChequeVO voucherCheque in voucher.VoucherCheques)
            {
                if (voucherCheque.Vouchers != null)
                {
                    voucher.VoucherCheques = voucher.VoucherCheques.Where(o => o.LocalAmount > 0).ToList();
                    foreach (VoucherVO voucherGenerted in voucherCheque.Vouchers)
                    {
                        if (voucherGenerted != null)
                        {
                            await voucherPost(voucherGenerted, teacherItemsDelete);
                        }
                    }
                    voucherCheque.IsDeleted = false;
                }
            }

            lockWithPost(ref voucher);

            await _daoVoucher.MergeAsync(voucher);
            await deleteRemovedTeacherItems(teacherItemsDelete);
            return GetMessage(voucher.Code.ToString(), BEException.MessageNumber.VoucherPost);
        }

        /// <summary>
        /// Loads the voucher by id and toggles its posting through VoucherPost.
        /// </summary>
        public async Task<string> VoucherPostById(Guid id)
        {
            VoucherVO voucher = await _daoVoucher.getById(id);

            return await VoucherPost(voucher);

        }

        /// <summary>
        /// Reverses posting without deleting records: every TeacherVO amount on the credit, debit
        /// and discount records is set to 0, and IsPost becomes false. With no rows it returns
        /// false and changes nothing. A voucher dated on or before the lock date, or outside a
        /// closed fiscal year, throws. Invoice links are then revalidated, so their payment status
        /// no longer counts this saved, unposted voucher, and LockWithPost unlocks it.
        /// </summary>
        public async Task<bool> voucherUnpost(VoucherVO voucher)
        {
            if (voucher.VoucherItems == null || voucher.VoucherItems.Count == 0) return false;

            voucher = TypeExtenions.Unproxy(voucher);

            await checkLockTransactions(voucher);

            foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
            {
                // item kreditor
                if (voucherItem.TeacherCredit != null)
                {
                    voucherItem.TeacherCredit.LocalCredit = 0;
                    voucherItem.TeacherCredit.MainCredit = 0;
                    voucherItem.TeacherCredit.OtherCredit = 0;

                    // discount kreditor
                    if (voucherItem.TeacherDiscount != null)
                    {
                        voucherItem.TeacherDiscount.LocalCredit = 0;
                        voucherItem.TeacherDiscount.MainCredit = 0;
                        voucherItem.TeacherDiscount.OtherCredit = 0;
                    }
                }

                // item debitor
                if (voucherItem.TeacherDebit != null)
                {
                    voucherItem.TeacherDebit.LocalDebit = 0;
                    voucherItem.TeacherDebit.MainDebit = 0;
                    voucherItem.TeacherDebit.OtherDebit = 0;

                    // discount debitor
                    if (voucherItem.TeacherDiscount != null)
                    {
                        voucherItem.TeacherDiscount.LocalDebit = 0;
                        voucherItem.TeacherDiscount.MainDebit = 0;
                        voucherItem.TeacherDiscount.OtherDebit = 0;
                    }
                }
            }
            voucher.IsPost = false;

            await InvoiceVouchersValidation(voucher);

            lockWithPost(ref voucher);
            return true;
        }

        /// <summary>
        /// VoucherPost toggles, so this unposts a posted voucher, while an unposted one is posted
        /// instead.
        /// </summary>
        public async Task<string> VoucherUnpostById(Guid vucherId)
        {
            VoucherVO voucher = await _daoVoucher.getById(vucherId);

            return await VoucherPost(voucher);
        }
        #endregion Unpost

        #region Validation

        /// <summary>
        /// Checks and normalizes a voucher before posting or saving, and every failure throws
        /// BEException. Besides checking, it changes the voucher. It may renumber the code, removes
        /// rows without a positive amount, clears empty cost centers and may add a settlement row.
        /// It also links the recurring schedule, fills the beneficiary and updates invoice payment
        /// statuses.
        /// </summary>
        public async Task voucherValidation(VoucherVO voucher)
        {
            // Branch
            if (voucher.VoucherProperty.IsBranchMandatory && voucher.Branch == null)
            {
                throw new BEException("Branch", BEException.MessageNumber.FieldIsNull);
            }

            // Only saved vouchers are checked for a clashing code, and a code of 0 is treated the
            // same way. With NewGlNumberIfDoublicated set, a new code is generated; otherwise
            // CodeExist is thrown.
            bool isCodeExist = voucher.Id != Guid.Empty ? await _daoVoucher.isCodeExist(voucher) : false;
            if (isCodeExist || voucher.Code == 0)
            {
                VoucherSettingsVO voucherSetting = await new VoucherSettingsDAO().GetVoucherSettings();
                if (voucherSetting.NewGlNumberIfDoublicated)
                {
                    await getLastCodeNumber(voucher, voucher.VoucherProperty, true);
                }
                else
                {
                    throw new BEException($"{voucher.Code},\n You may enable voucher Settings New Gl Number If Doublicated", BEException.MessageNumber.CodeExist);
                }
            }

            // Keeps rows whose InputCredit plus InputDebit is positive. This removes the blank
            // entry rows, and also any row whose sides sum to zero or less, such as a debit of -5.
            voucher.VoucherItems = voucher.VoucherItems.Where(o => o.InputCredit + o.InputDebit > 0).ToList();

            // Voucher notes and row notes are each limited to 255 characters.
            if (!String.IsNullOrEmpty(voucher.Note) && voucher.Note.Length > 255)
            {
                throw new BEException(voucher.Note, BEException.MessageNumber.NoteIsNull);
            }

            // Row numbers in messages start at 1 and count only the rows left after the filter.
            // They can therefore differ from the rows the user saw when blank rows sat in between.
            Int32 index = 1;
            foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
            {
                if (voucherItem.Account == null)
                {
                    throw new BEException("\n Row: " + index.ToString() + "\n Amount: " + (voucherItem.InputCredit + voucherItem.InputDebit).ToString(), BEException.MessageNumber.SelectAccount);
                }
                // A cost center with an empty id is treated as no cost center.
                if (voucherItem.CostCenter != null && voucherItem.CostCenter.Id == Guid.Empty)
                {
                    voucherItem.CostCenter = null;
                }
                if (!String.IsNullOrEmpty(voucherItem.Note) && voucherItem.Note.Length > 255)
                {
                    throw new BEException("Row: " + index.ToString(), BEException.MessageNumber.NoteIsLong);
                }

                voucherItem.Account = TypeExtenions.Unproxy(voucherItem.Account);
                // Payable and receivable accounts need a customer or supplier, and every other
                // account must have none.
                if (voucherItem.Account.AccountType == AccountTypes.AccountsPayable || voucherItem.Account.AccountType == AccountTypes.AccountsReceivable)
                {
                    if (voucherItem.CustomerSupplier == null)
                    {
                        throw new BEException(voucherItem.Account.CodeName + "\n Row: " + index.ToString(), BEException.MessageNumber.NoClientSelected);
                    }
                }
                if (voucherItem.Account.AccountType != AccountTypes.AccountsPayable && voucherItem.Account.AccountType != AccountTypes.AccountsReceivable && voucherItem.CustomerSupplier != null)
                {
                    throw new BEException(voucherItem.Account.CodeName + "\n Row: " + index.ToString(), BEException.MessageNumber.CustomerSupplierWithReceivablePayableOnly);
                }

                if (voucherItem.CustomerSupplier != null)
                {
                    // The row's customer is passed, together with this voucher, to
                    // CustomerSupplierBE.GetCustomerByid. Its result is not used here, and an
                    // exception from it stops validation.
                    await new CustomerSupplierBE().GetCustomerByid(voucherItem.CustomerSupplier.Id, voucher, true);
                }
                // A project whose start date is unset (before 1900, as on the project lists the
                // screens read) takes the current time. Its expected end date does too when it is
                // unset.
                if (voucherItem.Project != null)
                {
                    if (voucherItem.Project.StartDate.Year < 1900)
                    {
                        voucherItem.Project.StartDate = DateTime.Now;
                        if (voucherItem.Project.ExpectedEndDate.Year < 1900)
                        {
                            voucherItem.Project.ExpectedEndDate = DateTime.Now;
                        }
                    }
                }
                // Three cost center and project rules apply. A cost center with ProjectMandatory
                // needs a project, a project with CostCenterMandatory needs a cost center, and an
                // account with IsCostCenterMandatory needs a cost center.
                if (voucherItem.CostCenter?.ProjectMandatory == Data.VO.Commons.CommonVO.ToggleOption.On && voucherItem.Project == null)
                {
                    throw new BEException($"Row: {index} \nProject ", BEException.MessageNumber.FieldIsNull);
                }
                if (voucherItem.Project?.CostCenterMandatory == Data.VO.Commons.CommonVO.ToggleOption.On && voucherItem.CostCenter == null)
                {
                    throw new BEException($"Row: {index} \nCost Center ", BEException.MessageNumber.FieldIsNull);
                }
                if (voucherItem.Account?.IsCostCenterMandatory == true && voucherItem.CostCenter == null)
                {
                    throw new BEException($"Row: {index} \nCost Center ", BEException.MessageNumber.FieldIsNull);
                }
                index++;
            }

            // If filtering leaves no rows, GridIsEmpty is thrown.
            if (voucher.VoucherItems.Count == 0)
            {
                throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.GridIsEmpty);
            }
            if (voucher.VoucherItems.Any(o => (o.InputCredit + o.InputDebit == 0)))
            {
                throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.MustBeGreaterThanZero);
            }

            // Journal-like kinds must balance on their input sides. A difference is tolerated only
            // through settlementByCreatingEntry, when the invoice has SettlementByRound, its
            // property has SettlementByEntry and the difference is within SettlementLessAmount;
            // otherwise DebitCreditNotEqual is thrown. Example: debits 1000 against credits 999.98
            // with a limit of 0.05 may add a settlement row, while the same amounts with no
            // invoice throw.
            if (voucher.VoucherKind == VoucherKinds.EntryVoucher || voucher.VoucherKind == VoucherKinds.InvoiceVoucher || voucher.VoucherKind == VoucherKinds.ChequeVoucher || voucher.VoucherKind == VoucherKinds.EntryVoucherCashUp || voucher.VoucherKind == VoucherKinds.OpeningBalance)
            {
                decimal subDebit = voucher.VoucherItems.Sum(o => o.InputCredit);
                decimal subCredit = voucher.VoucherItems.Sum(o => o.InputDebit);
                if (subDebit - subCredit != 0)
                {
                    bool isSavePossible = false;

                    if (voucher.Invoice != null && voucher.Invoice.SettlementByRound && voucher.Invoice.InvoiceProperty.SettlementByEntry)

                    {
                        isSavePossible = settlementByCreatingEntry(ref voucher, subCredit, subDebit);
                    }


                    if (!isSavePossible)
                    {
                        throw new BEException($"{voucher.Code}", BEException.MessageNumber.DebitCreditNotEqual);
                    }
                }
            }
            else
            {
                // Applies to receipts, payments and other single-sided kinds. Every row needs an
                // account, receipts and payments need both an opposite and a discount account, and
                // PDC or cheque types need at least one cheque.
                if (voucher.VoucherItems.Any(o => o.Account == null))
                {
                    throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.SelectAccount);
                }
                if (voucher.OppositeAccount == null)
                {
                    if (voucher.VoucherKind == VoucherKinds.Receipt || voucher.VoucherKind == VoucherKinds.Payment)
                    {
                        throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.SelectAccount);
                    }
                }
                if (voucher.DiscountAccount == null)
                {
                    if (voucher.VoucherKind == VoucherKinds.Receipt || voucher.VoucherKind == VoucherKinds.Payment)
                    {
                        throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.SelectAccount);
                    }
                }
                if (voucher.VoucherType == VoucherTypes.PDC || voucher.VoucherType == VoucherTypes.Cheque)
                {
                    if (voucher.VoucherCheques == null || voucher.VoucherCheques.Count == 0)
                    {
                        throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.ChequesAmountDifferent);
                    }
                }
                // Cheque totals must equal the rows' amounts less discount: rows of 1000 with a 50
                // discount need cheques totalling 950. For a live voucher only non-deleted cheques
                // count, and for a deleted voucher all cheques count.
                if (voucher.VoucherCheques != null && voucher.VoucherCheques.Count > 0 && !voucher.IsDeleted
                    && voucher.VoucherCheques.Where(o => o.IsDeleted == false).Sum(o => o.LocalAmount) != voucher.VoucherItems.Sum(o => o.InputCredit + o.InputDebit - o.DiscountedMoney)
                    || (voucher.IsDeleted && voucher.VoucherCheques.Sum(o => o.LocalAmount) != voucher.VoucherItems.Sum(o => (o.InputCredit + o.InputDebit - o.DiscountedMoney))))
                {
                    throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.ChequesAmountDifferent);
                }

            }

            // Points the recurring schedule back at this voucher.
            if (voucher.ScheduleRecurring != null)
            {
                voucher.ScheduleRecurring.EntryVoucher = voucher;
            }

            // The voucher kind must equal the property's kind.
            if (voucher.VoucherKind != voucher.VoucherProperty.VoucherKind)
            {
                throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.PropertyMustBeCorrespond);
            }

            // When every row names the same customer or supplier and the first is not null, it
            // becomes the beneficiary; an explicit beneficiary is never replaced. Reading row 0 is
            // possible because an empty grid has already thrown.
            if (voucher.Beneficiary is null && voucher.VoucherItems[0].CustomerSupplier is not null && AllVoucherItemsHaveSameCustomerSupplier(voucher))
            {
                voucher.Beneficiary = voucher.VoucherItems[0].CustomerSupplier;
                voucher.BeneficiaryName = voucher.VoucherItems[0].CustomerSupplier.Name;
            }



            // Invoice links are checked after the rows are final, since their totals are compared
            // with the row amounts.
            await InvoiceVouchersValidation(voucher);

            // InstallmentBE.ValidationVoucher receives the voucher by reference as the final step.
            new Business.Commons.InstallmentBE().ValidationVoucher(ref voucher);
        }

        /// <summary>
        /// Returns false for a null voucher or one with no rows. Otherwise it returns whether every
        /// row's CustomerSupplier equals the first row's, so rows that all have none return true.
        /// </summary>
        public bool AllVoucherItemsHaveSameCustomerSupplier(VoucherVO voucher)
        {
            if (voucher == null || voucher.VoucherItems == null || !voucher.VoucherItems.Any())
                return false;

            var firstCustomerSupplier = voucher.VoucherItems.First().CustomerSupplier;

            return voucher.VoucherItems.All(item => item.CustomerSupplier == firstCustomerSupplier);
        }


        /// <summary>
        /// Balances Local amounts, not input amounts. A row with both sides positive loses its
        /// credit first: debit 100 with credit 40 keeps only the debit. An unbalanced voucher goes
        /// to settlementByCreatingEntry when the invoice property allows it, and otherwise throws
        /// with the difference in the message. A voucher whose sides are both zero also throws.
        /// </summary>
        void CheckMoneyDifference(VoucherVO voucher)
        {
            decimal debits = 0, credits = 0;
            foreach (VoucherItemVO item in voucher.VoucherItems)
            {
                if (item.LocalDebit > 0 && item.LocalCredit > 0)
                {
                    item.LocalCredit = 0;
                }
                debits += item.LocalDebit;
                credits += item.LocalCredit;
            }
            if (debits - credits != 0)
            {
                if (voucher.Invoice != null && voucher.Invoice.InvoiceProperty.SettlementByEntry)
                {
                    settlementByCreatingEntry(ref voucher, debits, credits);
                }
                else
                {
                    throw new BEException($"voucher.Code: {voucher.Code}, Difference = {debits - credits}", BEException.MessageNumber.DebitCreditNotEqual);
                }
            }
            if (debits + credits == 0)
            {
                throw new BEException("", BEException.MessageNumber.DebitCreditNotEqual);
            }
        }

        /// <summary>
        /// Adds one row on the settlement account that closes the gap. The difference is taken as
        /// an absolute value, and above the invoice property's SettlementLessAmount the method
        /// returns false and adds nothing. Example: debits 500.00 and credits 499.97 give 0.03,
        /// which becomes a credit row when the limit is 0.05. A missing settlement account throws.
        /// The result is rechecked through CheckMoneyDifference, which comes back here only if the
        /// voucher is still unbalanced.
        /// </summary>
        bool settlementByCreatingEntry(ref VoucherVO voucher, decimal debits, decimal credits)
        {
            decimal difference = (debits - credits);
            if (difference < 0)
                difference *= -1;

            if (difference > voucher.Invoice.InvoiceProperty.SettlementLessAmount)
                return false;

            if (voucher.Invoice.InvoiceProperty.SettlementAccount == null)
            {
                throw new BEException("Settlement Account", BEException.MessageNumber.SelectAccount);
            }
            VoucherItemVO voucherItem = new VoucherItemVO();
            if (debits > credits)
            {
                voucherItem.LocalDebit = 0;
                voucherItem.LocalCredit = difference;
            }
            else
            {
                voucherItem.LocalDebit = difference;
                voucherItem.LocalCredit = 0;
            }
            voucherItem.Account = voucher.Invoice.InvoiceProperty.SettlementAccount;
            voucherItem.VoucherMain = voucher;

            voucher.VoucherItems.Add(voucherItem);

            CheckMoneyDifference(voucher);

            return true;
        }

        /// <summary>
        /// Deletes the cheques gathered in voucherChequeList in one call; an empty list returns at
        /// once.
        /// </summary>
        async Task deleteRemovedVoucherCheques()
        {
            if (voucherChequeList.Count == 0) return;

            VoucherChequeDAO daoVoucherCheque = new VoucherChequeDAO();
            await daoVoucherCheque.DeleteListAsync(voucherChequeList);
        }

        /// <summary>
        /// Replaces code and number with the DAO's last values for the kind and property. This
        /// happens when a new voucher's code already exists, or always when generateAnyway is set.
        /// If the new code still clashes, it is replaced by StringLib.GetLastDigit of its text
        /// until isCodeExist reports no clash.
        /// </summary>
        async Task getLastCodeNumber(VoucherVO voucher, VoucherPropertiesVO voucherProperty, bool generateAnyway = false)
        {
            if ((voucher.Id == Guid.Empty && await _daoVoucher.isCodeExist(voucher)) || generateAnyway)
            {
                voucher.Code = await _daoVoucher.GetLastCode(voucher.VoucherKind, voucher.VoucherProperty);
                voucher.Number = await _daoVoucher.getLastNumber(voucher.VoucherKind, voucher.VoucherProperty);

                while (await _daoVoucher.isCodeExist(voucher))
                {
                    voucher.Code = Convert.ToInt32(StringLib.GetLastDigit(voucher.Code.ToString()));
                }
            }
        }

        /// <summary>
        /// Imports journal rows grouped by voucherCode. Account, cost-center, customer and supplier
        /// codes are gathered once, and each set is fetched in one query, so the loop only searches
        /// memory. For each group, every row overwrites the header fields, so the last row's values
        /// win. Each row adds one line, and the voucher is then saved and replaced by a fresh one
        /// of the same kind and property.
        /// </summary>
        async Task ImportEntryVoucherList(DataTable dataTable, VoucherVO voucher, Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
        {
            VoucherBE voucherBE = new VoucherBE();
            // Only the kind and property of the passed voucher are used. It is replaced by a new
            // voucher that already holds the default and blank rows, and its follow-ups are kept.
            voucher = await voucherBE.GetNewVoucher(voucher.VoucherKind, voucher.VoucherProperty);

            var dtGroup = dataTable.AsEnumerable().GroupBy(r => new { voucherCode = r["voucherCode"] }).ToList();

            List<Int64> accountCodes = new List<long>();
            List<string> costCenterCodes = new List<string>();
            List<string> customerCodes = new List<string>();
            List<string> supplierCodes = new List<string>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (dr["AccountCode"] != DBNull.Value)
                {
                    accountCodes.Add(Convert.ToInt64(dr["AccountCode"]));
                }
                if (dr["CostCenterCode"] != DBNull.Value)
                {
                    costCenterCodes.Add(Convert.ToString(dr["CostCenterCode"]));
                }
                if (dr["CustomerCode"] != DBNull.Value)
                {
                    customerCodes.Add(Convert.ToString(dr["CustomerCode"]));
                }
                if (dr["SupplierCode"] != DBNull.Value)
                {
                    supplierCodes.Add(Convert.ToString(dr["SupplierCode"]));
                }

            }
            accountCodes = accountCodes.Distinct().ToList();
            costCenterCodes = costCenterCodes.Distinct().ToList();
            customerCodes = customerCodes.Distinct().ToList();
            supplierCodes = supplierCodes.Distinct().ToList();
            var accounts = await new AccountDAO().GetAllIncludingPayableReceivableBy(AccountVO.NodeTypes.Sub, accountCodes);
            var costCenters = await new Data.DAO.Accounts.CostCenterDAO().GetBy(CostCenterVO.NodeTypes.Sub, costCenterCodes);
            var customers = await new CustomerSupplierDAO().GetBy(CustomerSupplierVO.NodeTypes.Sub, customerCodes, Kinds.Customer);
            var suppliers = await new CustomerSupplierDAO().GetBy(CustomerSupplierVO.NodeTypes.Sub, supplierCodes, Kinds.Supplier);


            foreach (var voucherGroup in dtGroup)
            {
                foreach (DataRow dr in voucherGroup.ToList())
                {
                    // CurrentRow advances before the row is read, so after an exception it points
                    // at the failing row.
                    excelRecordMessages.CurrentRow++;

                    voucher.Code = Convert.ToInt32(dr["voucherCode"]);
                    voucher.BookNumber = Convert.ToString(dr["BookNumber"]);
                    voucher.SpecialNumber = Convert.ToString(dr["SpecialNumber"]);
                    voucher.Note = Convert.ToString(dr["Note"]);
                    voucher.Document = Convert.ToString(dr["Document"]);
                    voucher.VoucherDate = Convert.ToDateTime(dr["VoucherDate"]);
                    VoucherItemVO voucherItem = new VoucherItemVO();
                    // An amount that fails to parse becomes 0 through TryParse. A row with both
                    // amounts at 0 is later dropped by validation instead of failing.
                    Decimal testAmount;
                    Decimal.TryParse(Convert.ToString(dr["Credit"]), out testAmount);
                    voucherItem.InputCredit = testAmount;
                    Decimal.TryParse(Convert.ToString(dr["Debit"]), out testAmount);
                    voucherItem.InputDebit = testAmount;
                    voucherItem.Note = Convert.ToString(dr["RowNote"]);
                    voucherItem.Reference = Convert.ToString(dr["Reference"]);
                    // The account is required, and an unknown code throws SelectAccount with that
                    // code. A customer applies only to receivable accounts and a supplier only to
                    // payable ones; a code given on any other account is ignored.
                    voucherItem.Account = accounts.FirstOrDefault(o => o.Code == Convert.ToInt64(dr["AccountCode"]));
                    if (voucherItem.Account == null)
                    {
                        throw new BEException(Convert.ToString(dr["AccountCode"]), BEException.MessageNumber.SelectAccount);
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(dr["CustomerCode"])) && voucherItem.Account.AccountType == AccountTypes.AccountsReceivable)
                    {
                        voucherItem.CustomerSupplier = customers.FirstOrDefault(o => o.Code == Convert.ToString(dr["CustomerCode"]));
                    }
                    else if (!string.IsNullOrEmpty(Convert.ToString(dr["SupplierCode"])) && voucherItem.Account.AccountType == AccountTypes.AccountsPayable)
                    {
                        voucherItem.CustomerSupplier = suppliers.FirstOrDefault(o => o.Code == Convert.ToString(dr["SupplierCode"]));
                    }
                    voucherItem.CostCenter = costCenters.FirstOrDefault(o => o.Code == Convert.ToString(dr["CostCenterCode"]));
                    voucher.VoucherItems.Add(voucherItem);
                }
                // PersistVoucher may give the group a new code if the imported one already exists.
                await voucherBE.PersistVoucher(voucher);
                voucher = await voucherBE.GetNewVoucher(voucher.VoucherKind, voucher.VoucherProperty);
            }

            // The repository session is cleared only after every group has been saved; an
            // exception skips this step.
            RepositoryBase.SessionClear();
        }

        /// <summary>
        /// Checks a voucher's invoice links and refreshes each invoice's payment status. It does
        /// nothing without links, and a voucher with links may have only one row. A zero AmountPaid
        /// is filled from the item-level payments. A link is kept only if it is saved, paid a
        /// positive amount, or belongs to a return invoice with any non-zero amount.
        /// </summary>
        async Task InvoiceVouchersValidation(VoucherVO voucher)
        {
            if (voucher.InvoiceVouchers == null || voucher.InvoiceVouchers.Count == 0) return;
            if (voucher.VoucherItems.Count > 1)
            {
                throw new BEException(voucher.Code.ToString(), BEException.MessageNumber.InvoiceVoucheraccouontNeedMoreThanOneAccount);
            }
            if (voucher.InvoiceVouchers.Any(o => o.InvoiceItemVouchers != null))
            {
                foreach (InvoiceVoucherVO IVVo in voucher.InvoiceVouchers)
                {
                    if (IVVo.AmountPaid == 0 && IVVo.InvoiceItemVouchers != null && IVVo.InvoiceItemVouchers.Count > 0)
                    {
                        IVVo.AmountPaid = IVVo.InvoiceItemVouchers.Sum(o => o.AmountPaid);
                    }
                }
            }
            voucher.InvoiceVouchers = voucher.InvoiceVouchers.Where(o => o.Id != Guid.Empty || o.AmountPaid > 0
                || (o.Invoice.Kind == InvoiceVO.Kinds.ReturnSale || o.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase) && o.AmountPaid != 0).ToList();
            // The links' paid amounts less their ReturnTotalNet may not exceed the voucher's row
            // total. Example: links of 300 and 200 against a row of 450 throw.
            if (voucher.InvoiceVouchers.Sum(o => o.AmountPaid - o.ReturnTotalNet) > voucher.VoucherItems.Sum(o => (o.InputCredit + o.InputDebit)))
            {
                throw new BEException($"Invoices Total: {voucher.InvoiceVouchers.Sum(o => o.AmountPaid)} > Voucher amount: {voucher.VoucherItems.Sum(o => (o.InputCredit + o.InputDebit))}", BEException.MessageNumber.InvoicesAmountLBiggerThenVoucherAmount);
            }

            foreach (InvoiceVoucherVO InvoiceVoucher in voucher.InvoiceVouchers)
            {
                InvoiceVoucher.Voucher = voucher;
                // An unset InvoiceTime takes the invoice date, which is written at once through
                // UpdateAsync.
                if (InvoiceVoucher.Invoice.InvoiceTime <= DateTime.MinValue)
                {
                    InvoiceVoucher.Invoice.InvoiceTime = InvoiceVoucher.Invoice.InvoiceDate;
                    await _daoVoucher.UpdateAsync(InvoiceVoucher.Invoice, "InvoiceTime", InvoiceVoucher.Invoice.InvoiceTime);
                }

                if (InvoiceVoucher.Invoice != null)
                {
                    // Missing invoice items are loaded, and items without an Item are dropped;
                    // order items without one are dropped further down.
                    if (InvoiceVoucher.Invoice.InvoiceItems == null)
                    {
                        InvoiceVoucher.Invoice.InvoiceItems = await new InvoiceDAO().GetInvoiceItems(InvoiceVoucher.Invoice.Id);
                    }
                    InvoiceVoucher.Invoice.InvoiceItems = InvoiceVoucher.Invoice.InvoiceItems.Where(o => o.Item != null).ToList();
                }

                foreach (InvoiceItemVO invoiceItem in InvoiceVoucher.Invoice.InvoiceItems)
                {
                    if (invoiceItem.OrderItemSource != null && invoiceItem.OrderItemSource.RequestItemSource != null)
                    {
                        invoiceItem.OrderItemSource.RequestItemSource.OrderParent.OrderItems =
                              invoiceItem.OrderItemSource.RequestItemSource.OrderParent.OrderItems.Where(o => o.Item != null).ToList();
                    }
                }
            }

            // Makes one entry per distinct invoice. The Id of each temporary link holds the
            // invoice id, not a link id.
            IList<InvoiceVoucherVO> invoiceVouchers = voucher.InvoiceVouchers.GroupBy(x => new { Id = x.Invoice.Id })
                                                            .Select(invoiceItem => new InvoiceVoucherVO() { Id = invoiceItem.Key.Id })
                                                            .ToList();
            foreach (InvoiceVoucherVO InvoiceVoucher in invoiceVouchers)
            {
                decimal amountPaidTotal;
                // This voucher's own payments count only when it is posted or new; a saved,
                // unposted voucher counts only other vouchers' payments. Returns are then added.
                // Example: invoice total 1000, other payments 600, this voucher 300 and returns
                // 100 give 1000, so Completely with AmountLeft 0. With 200 here the sum is 900, so
                // Partially with AmountLeft 100. A sum above 1000 throws.
                if (voucher.IsPost || voucher.Id == Guid.Empty)
                {
                    decimal amountPaid = await new InvoiceVoucherDAO().getAmountPaidExceptFor(InvoiceVoucher.Id, voucher.Id);
                    amountPaidTotal = amountPaid + voucher.InvoiceVouchers.Where(o => o.Invoice.Id == InvoiceVoucher.Id).Sum(o => o.AmountPaid);
                }
                else
                {
                    decimal amountPaid = await new InvoiceVoucherDAO().getAmountPaidExceptFor(InvoiceVoucher.Id, voucher.Id);
                    amountPaidTotal = amountPaid;
                }

                decimal amountReturn = await new InvoiceVoucherDAO().getReturnTotalNetBy(InvoiceVoucher.Id);
                amountPaidTotal += amountReturn;

                decimal invoiceTotalNet = voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).Invoice.InvoiceTotalNet;
                if (amountPaidTotal > invoiceTotalNet)
                {
                    throw new BEException($"{amountPaidTotal} > {invoiceTotalNet}", BEException.MessageNumber.InvoicesAmountLBiggerThenInvoiceAmount);
                }

                if (amountPaidTotal == invoiceTotalNet)
                {
                    voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).Invoice.PaymentStatus = InvoiceVO.PaymentStatuses.Completely;
                }
                else if (amountPaidTotal > 0)
                {
                    voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).Invoice.PaymentStatus = InvoiceVO.PaymentStatuses.Partially;
                }
                else
                {
                    voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).Invoice.PaymentStatus = InvoiceVO.PaymentStatuses.Unpaid;
                }

                // The payment status is written straight to the invoice through UpdateAsync,
                // before the voucher itself is saved.
                await _daoVoucher.UpdateAsync(voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).Invoice, "PaymentStatus", voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).Invoice.PaymentStatus);
                voucher.InvoiceVouchers.First(o => o.Invoice.Id == InvoiceVoucher.Id).AmountLeft = invoiceTotalNet - amountPaidTotal;
            }
        }

        // SAVE TABLES 
        #region Save Tables

        async Task setVoucherCheque(VoucherVO voucher)
        {
            // Drops cheques with no positive amount and returns when none remain. New cheques get
            // numbers counting from getLastNumber, with the first taking that value itself: 57
            // gives 57, 58, 59. Each cheque is linked back to the voucher.
            voucher.VoucherCheques = voucher.VoucherCheques.Where(o => o.LocalAmount > 0).ToList();
            if (voucher.VoucherCheques.Count == 0)
            {
                return;
            }

            VoucherChequeDAO daoVoucherCheque = new VoucherChequeDAO();
            int chequeNumber = await daoVoucherCheque.getLastNumber();

            voucher.VoucherCheques = voucher.VoucherCheques.Where(o => o.IsDeleted == false).ToList();
            foreach (VoucherChequeVO voucherCheque in voucher.VoucherCheques)
            {
                voucherCheque.VoucherMain = voucher;

                if (voucherCheque.Number == 0)
                {
                    voucherCheque.Number = chequeNumber++;
                }

                // SAVE DELETED CHEQUE SEPARATLY
                if (voucherCheque.IsDeleted)
                {
                    voucherChequeList.Add(voucherCheque);
                }
            }
        }


        /// <summary>
        /// Fills row order and the Main and Other amounts from the Local amounts. Local currency:
        /// Main is Local over the main price, rounded to 5 places (100 at 3.75 gives 26.66667), and
        /// Other is Local over the other price, unrounded. Main currency: the entered amount
        /// becomes Main, and Local is that times CurrencyEquivalent (100 at 3.75 gives 375). Other
        /// currency: the entered amount becomes Other, Local is that times CurrencyEquivalent, and
        /// Main is Local over the main price. A zero price makes these divisions throw
        /// DivideByZeroException.
        /// </summary>
        async Task setVoucherPrices(VoucherVO voucher)
        {
            CurrencyDAO daoCurrency = new CurrencyDAO();
            if (mainCurrencyPrice == 0)
            {
                mainCurrencyPrice = await daoCurrency.GetPrice(CurrencyVO.Types.Main);
            }
            decimal otherCurrencyPrice = new decimal();
            if (other == null)
            {
                other = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Other);
            }
            if (other != null)
            {
                otherCurrencyPrice = other.Price;
            }

            int itemOrder = 1;
            foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
            {
                voucherItem.ItemOrder = itemOrder++;
                voucherItem.VoucherMain = voucher;

                if (voucher.Currency.Type == CurrencyVO.Types.Local)
                {
                    voucherItem.MainCredit = Decimal.Round(voucherItem.LocalCredit / mainCurrencyPrice, 5);
                    voucherItem.MainDebit = Decimal.Round(voucherItem.LocalDebit / mainCurrencyPrice, 5);
                    if (other != null)
                    {
                        voucherItem.OtherCredit = voucherItem.LocalCredit / otherCurrencyPrice;
                        voucherItem.OtherDebit = voucherItem.LocalDebit / otherCurrencyPrice;
                    }
                }
                else if (voucher.Currency.Type == CurrencyVO.Types.Main)
                {
                    voucherItem.MainCredit = voucherItem.LocalCredit;
                    voucherItem.MainDebit = voucherItem.LocalDebit;
                    voucherItem.LocalCredit = voucherItem.MainCredit * voucher.CurrencyEquivalent;
                    voucherItem.LocalDebit = voucherItem.MainDebit * voucher.CurrencyEquivalent;
                    if (other != null)
                    {
                        voucherItem.OtherCredit = voucherItem.LocalCredit / otherCurrencyPrice;
                        voucherItem.OtherDebit = voucherItem.LocalDebit / otherCurrencyPrice;
                    }
                }
                else if (voucher.Currency.Type == CurrencyVO.Types.Other)
                {
                    voucherItem.OtherCredit = voucherItem.LocalCredit;
                    voucherItem.OtherDebit = voucherItem.LocalDebit;
                    voucherItem.LocalCredit = voucherItem.LocalCredit * voucher.CurrencyEquivalent;
                    voucherItem.LocalDebit = voucherItem.LocalDebit * voucher.CurrencyEquivalent;
                    voucherItem.MainCredit = voucherItem.LocalCredit / mainCurrencyPrice;
                    voucherItem.MainDebit = voucherItem.LocalDebit / mainCurrencyPrice;
                }

            }
        }




        /// <summary>
        /// Drops cheques without a positive amount, then skips cheques without generated vouchers.
        /// For the rest, each generated voucher is unposted and flagged IsDeleted, and so is its
        /// cheque.
        /// </summary>
        async Task voucherChequesRemoveToRecycle(VoucherVO voucher)
        {
            voucher.VoucherCheques = voucher.VoucherCheques.Where(o => o.LocalAmount > 0).ToList();
            foreach (VoucherChequeVO voucherCheque in voucher.VoucherCheques)
            {
                if (voucherCheque?.Vouchers == null) continue;
                foreach (VoucherVO voucherGenerted in voucherCheque?.Vouchers)
                {
                    if (voucherGenerted != null)
                    {
                        await voucherUnpost(voucherGenerted);


                        voucherGenerted.IsDeleted = true;
                        voucherCheque.IsDeleted = true;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the TeacherVO records of every row and marks the voucher posted. Rows are priced
        /// first, then the lock date is checked, then LocalTotal is rebuilt from zero. All records
        /// share one movement number: a new voucher takes GetLastMovementNumber, while a saved one
        /// reuses its first credit record's number or the DAO's number for the voucher. Records
        /// that change side or end up empty go into teacherItemsDelete. The method returns true for
        /// the handled kinds and false for any other kind.
        /// </summary>
        async Task<bool> voucherPost(VoucherVO voucher, IList<TeacherVO> teacherItemsDelete)
        {
            await setVoucherPrices(voucher);
            await checkLockTransactions(voucher);

            bool isSaved = false;

            voucher.LocalTotal = 0;

            TeacherDAO daoTeacher = new TeacherDAO();
            int movementNumber;
            if (voucher.Id == Guid.Empty)
            {
                movementNumber = await daoTeacher.GetLastMovementNumber();
            }
            else
            {
                var teachers = voucher.VoucherItems.Where(o => o.TeacherCredit != null).ToList().Where(o => o.TeacherCredit.MovementNumber > 0).ToList();
                movementNumber = teachers.Count > 0 ? teachers[0].TeacherCredit.MovementNumber : await daoTeacher.GetMovementNumberByVoucherId(voucher.Id);
            }

            // Journal-like kinds keep one record per row, on the row's own side, and the debit
            // wins when both sides are positive. Saved records on the other side and saved
            // discount records are queued for deletion. Rows with no amount lose all their
            // records. LocalTotal sums debits only: rows of debit 500 and credit 500 give 500.
            if (voucher.VoucherKind == VoucherKinds.EntryVoucher || voucher.VoucherKind == VoucherKinds.OpeningBalance || voucher.VoucherKind == VoucherKinds.ChequeVoucher || voucher.VoucherKind == VoucherKinds.EntryVoucherCashUp)
            {
                foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
                {
                    initializeTeachers(voucherItem);
                    voucherItem.VoucherMain = voucher;

                    #region Reset Teachers because the Voucher could be changed from Payment to Receipt or reverse

                    if (voucherItem.LocalDebit > 0)
                    {
                        // fix error of changing the voucher type
                        if (voucherItem.TeacherDebit == null && voucherItem.TeacherCredit != null && voucherItem.TeacherCredit.Id != Guid.Empty)
                        {
                            voucherItem.TeacherDebit = new TeacherVO();
                            teacherItemsDelete.Add(voucherItem.TeacherCredit);
                        }


                        voucherItem.TeacherDebit.SetDebit(voucherItem.Account, voucherItem.LocalDebit,
                            voucherItem.MainDebit, voucherItem.OtherDebit,
                            voucherItem.CostCenter, voucherItem.Project,
                            voucher.MovementType, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);
                        voucherItem.TeacherDebit.Customer = voucherItem.CustomerSupplier;

                        if (voucherItem.TeacherCredit != null && voucherItem.TeacherCredit.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherCredit);
                        }
                        voucherItem.TeacherCredit = null;

                        if (voucherItem.TeacherDiscount != null && voucherItem.TeacherDiscount.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherDiscount);
                        }
                        voucherItem.TeacherDiscount = null;
                        voucher.LocalTotal += voucherItem.LocalDebit;
                    }
                    else if (voucherItem.LocalCredit > 0)
                    {
                        // fix error of changing the voucher type
                        if (voucherItem.TeacherCredit == null && voucherItem.TeacherDebit != null && voucherItem.TeacherDebit.Id != Guid.Empty)
                        {
                            voucherItem.TeacherCredit = new TeacherVO();
                            teacherItemsDelete.Add(voucherItem.TeacherDebit);
                        }


                        voucherItem.TeacherCredit.SetCredit(voucherItem.Account, voucherItem.LocalCredit,
                            voucherItem.MainCredit, voucherItem.OtherCredit,
                            voucherItem.CostCenter, voucherItem.Project,
                            voucher.MovementType, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);
                        voucherItem.TeacherCredit.Customer = voucherItem.CustomerSupplier;

                        if (voucherItem.TeacherDebit != null && voucherItem.TeacherDebit.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherDebit);
                        }
                        voucherItem.TeacherDebit = null;

                        if (voucherItem.TeacherDiscount != null && voucherItem.TeacherDiscount.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherDiscount);
                        }
                        voucherItem.TeacherDiscount = null;
                    }
                    else
                    {
                        voucherItem.TeacherCredit = null;
                        voucherItem.TeacherDebit = null;
                        voucherItem.TeacherDiscount = null;
                    }
                    #endregion

                }
                isSaved = true;
            }
            else if (voucher.VoucherKind == VoucherKinds.Receipt)
            {
                // A receipt uses three rows per item. The item account is credited with the
                // full amount. The opposite account is debited with the amount less the discount,
                // and the discount account is debited with the discount. Example: credit 1000 with
                // discount 50 gives opposite 950 and discount 50, so both sides total 1000.
                foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
                {
                    initializeTeachers(voucherItem);
                    voucherItem.TeacherCredit.SetCredit(voucherItem.Account, voucherItem.LocalCredit,
                        voucherItem.MainCredit, voucherItem.OtherCredit,
                        voucherItem.CostCenter, voucherItem.Project,
                        MovementTypes.Payment, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);

                    voucherItem.TeacherDebit.SetDebit(voucher.OppositeAccount, voucherItem.LocalCredit - voucherItem.DiscountedMoney,
                        voucherItem.MainCredit - voucherItem.DiscountedMoney, voucherItem.OtherCredit - voucherItem.DiscountedMoney,
                        null, null,
                        MovementTypes.Payment, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);

                    voucherItem.TeacherDiscount.SetDebit(voucher.DiscountAccount, voucherItem.DiscountedMoney,
                        voucherItem.DiscountedMoney, voucherItem.DiscountedMoney,
                        null, null,
                        MovementTypes.Payment, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);

                    ValidateTeacherAccount(voucherItem.TeacherDebit);
                    ValidateTeacherAccount(voucherItem.TeacherDiscount);

                    voucherItem.TeacherCredit.Customer = voucherItem.CustomerSupplier;
                    // LocalTotal sums the full credited amounts, before discount.
                    voucher.LocalTotal += voucherItem.LocalCredit;
                }

                // A cheque-type receipt marks the voucher as PDCPayable each time it is posted.
                if (voucher.VoucherType == VoucherTypes.Cheque)
                {
                    voucher.VoucherStatus = VoucherStatuses.PDCPayable;
                }

                isSaved = true;
            }
            else if (voucher.VoucherKind == VoucherKinds.Payment)
            {
                // Payments mirror receipts. The row account is debited in full, the opposite
                // account is credited with the amount less discount and the discount account with
                // the discount; 1000 with a 50 discount credits 950 and 50.
                foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
                {
                    initializeTeachers(voucherItem);
                    voucherItem.TeacherDebit.SetDebit(voucherItem.Account, voucherItem.LocalDebit,
                        voucherItem.MainDebit, voucherItem.OtherDebit,
                        voucherItem.CostCenter, voucherItem.Project,
                        MovementTypes.Receipt, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);


                    voucherItem.TeacherCredit.SetCredit(voucher.OppositeAccount, voucherItem.LocalDebit - voucherItem.DiscountedMoney,
                        voucherItem.MainDebit - voucherItem.DiscountedMoney, voucherItem.OtherDebit - voucherItem.DiscountedMoney,
                        null, null,
                        MovementTypes.Receipt, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);

                    voucherItem.TeacherDiscount.SetCredit(voucher.DiscountAccount, voucherItem.DiscountedMoney,
                        voucherItem.DiscountedMoney, voucherItem.DiscountedMoney,
                        null, null,
                        MovementTypes.Receipt, voucher, null, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);

                    ValidateTeacherAccount(voucherItem.TeacherCredit);
                    ValidateTeacherAccount(voucherItem.TeacherDiscount);


                    // The credit row gets the movement number again after SetCredit. The receipt
                    // branch does not repeat this step.
                    voucherItem.TeacherCredit.MovementNumber = movementNumber;
                    voucherItem.TeacherDebit.Customer = voucherItem.CustomerSupplier;
                    // LocalTotal sums the full debited amounts, before discount.
                    voucher.LocalTotal += voucherItem.LocalDebit;
                }


                isSaved = true;
            }
            else if (voucher.VoucherKind == VoucherKinds.InvoiceVoucher)
            {
                // Invoice vouchers follow the journal rules but pass voucher.Invoice to each
                // record. A row with no amount also loses its TeacherTax.
                foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
                {
                    initializeTeachers(voucherItem);

                    #region Reset Teachers because the Voucher could be changed from Payment to Receipt or reverse

                    if (voucherItem.LocalDebit > 0)
                    {
                        voucherItem.TeacherDebit.SetDebit(voucherItem.Account, voucherItem.LocalDebit,
                            voucherItem.MainDebit, voucherItem.OtherDebit,
                            voucherItem.CostCenter, voucherItem.Project,
                            voucher.MovementType, voucher, voucher.Invoice, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);
                        voucherItem.TeacherDebit.Customer = voucherItem.CustomerSupplier;

                        if (voucherItem.TeacherCredit != null && voucherItem.TeacherCredit.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherCredit);
                        }
                        voucherItem.TeacherCredit = null;

                        if (voucherItem.TeacherDiscount != null && voucherItem.TeacherDiscount.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherDiscount);
                        }
                        voucherItem.TeacherDiscount = null;
                        voucher.LocalTotal += voucherItem.LocalDebit;
                    }
                    else if (voucherItem.LocalCredit > 0)
                    {
                        voucherItem.TeacherCredit.SetCredit(voucherItem.Account, voucherItem.LocalCredit,
                            voucherItem.MainCredit, voucherItem.OtherCredit,
                            voucherItem.CostCenter, voucherItem.Project,
                            voucher.MovementType, voucher, voucher.Invoice, movementNumber, voucherItem.Note, voucherItem.Reference, voucherItem.ItemOrder);
                        voucherItem.TeacherCredit.Customer = voucherItem.CustomerSupplier;

                        if (voucherItem.TeacherDebit != null && voucherItem.TeacherDebit.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherDebit);
                        }
                        voucherItem.TeacherDebit = null;

                        if (voucherItem.TeacherDiscount != null && voucherItem.TeacherDiscount.Id != Guid.Empty)
                        {
                            teacherItemsDelete.Add(voucherItem.TeacherDiscount);
                        }
                        voucherItem.TeacherDiscount = null;
                    }
                    else
                    {
                        voucherItem.TeacherCredit = null;
                        voucherItem.TeacherDebit = null;
                        voucherItem.TeacherDiscount = null;
                        voucherItem.TeacherTax = null;
                    }
                    #endregion

                }
                isSaved = true;
            }

            // The voucher is marked posted and not deleted for every kind, including kinds that
            // none of the branches above handled.
            voucher.IsPost = true;
            voucher.IsDeleted = false;


            // Saved records that end up with no amount are queued for deletion, such as the saved
            // discount record of a receipt posted again without a discount. Only the discount
            // record is also detached from its row, and a new zero discount record stays on the
            // row.
            foreach (VoucherItemVO voucherItem in voucher.VoucherItems)
            {
                if (voucherItem.TeacherCredit != null && voucherItem.TeacherCredit.Id != Guid.Empty && (voucherItem.TeacherCredit.LocalDebit + voucherItem.TeacherCredit.LocalCredit) == 0)
                {
                    teacherItemsDelete.Add(voucherItem.TeacherCredit);
                }

                if (voucherItem.TeacherDebit != null && voucherItem.TeacherDebit.Id != Guid.Empty && (voucherItem.TeacherDebit.LocalDebit + voucherItem.TeacherDebit.LocalCredit) == 0)
                {
                    teacherItemsDelete.Add(voucherItem.TeacherDebit);
                }

                if (voucherItem.TeacherDiscount != null && voucherItem.TeacherDiscount.Id != Guid.Empty && (voucherItem.TeacherDiscount.LocalDebit + voucherItem.TeacherDiscount.LocalCredit) == 0)
                {
                    teacherItemsDelete.Add(voucherItem.TeacherDiscount);
                    voucherItem.TeacherDiscount = null;
                }

            }

            return isSaved;
        }

        /// <summary>
        /// Rejects vouchers in closed periods, comparing dates without their time. A voucher dated
        /// on or before the lock date throws RecordLocked with the lock date: with lock date D, a
        /// voucher on D fails and one on D plus a day passes. When the current fiscal year has
        /// CloseOutsideFiscalYear, dates before its start or after its end also throw.
        /// </summary>
        async Task checkLockTransactions(VoucherVO voucher)
        {
            var daoTaxSettings = new TaxSettingDAO();
            var date = await daoTaxSettings.GetTaxSetting();
            var lockDate = date.LockTransactions;
            var day = new DateTime(lockDate.Year, lockDate.Month, lockDate.Day);
            var currentDay = new DateTime(voucher.VoucherDate.Year, voucher.VoucherDate.Month, voucher.VoucherDate.Day);
            if (currentDay <= day)
            {
                throw new BEException(day.ToShortDateString(), BEException.MessageNumber.RecordLocked);
            }

            Data.DAO.Settings.FinancialYearDAO daoFinancialYear = new Data.DAO.Settings.FinancialYearDAO();
            FinancialYearVO financialYearVo = await daoFinancialYear.GetCurrentFinancialYear();
            if (financialYearVo != null && financialYearVo.CloseOutsideFiscalYear)
            {
                if (voucher.VoucherDate.Date < financialYearVo.FinancialYearStart.Date || voucher.VoucherDate.Date > financialYearVo.FinancialYearEnd.Date)
                {
                    throw new BEException(voucher.VoucherDate.ToShortDateString(), BEException.MessageNumber.RecordLocked);
                }
            }
        }

        /// <summary>
        /// Creates any missing credit, debit or discount record, so the posting code can call
        /// SetDebit and SetCredit without null checks.
        /// </summary>
        void initializeTeachers(VoucherItemVO voucherItem)
        {
            if (voucherItem.TeacherCredit == null)
            {
                voucherItem.TeacherCredit = new TeacherVO();
            }
            if (voucherItem.TeacherDebit == null)
            {
                voucherItem.TeacherDebit = new TeacherVO();
            }
            if (voucherItem.TeacherDiscount == null)
            {
                voucherItem.TeacherDiscount = new TeacherVO();
            }
        }

        /// <summary>
        /// Returns early unless both account and customer are set, so it only acts on records that
        /// carry a customer. For an account that is neither payable nor receivable, the customer is
        /// removed and CustomerSupplierWithReceivablePayableOnly is thrown.
        /// </summary>
        void ValidateTeacherAccount(TeacherVO teacher)
        {
            if (teacher.Account == null || teacher.Customer == null) return;

            if (teacher.Account.AccountType == AccountTypes.AccountsPayable || teacher.Account.AccountType == AccountTypes.AccountsReceivable)
            {
                if (teacher.Customer == null)
                {
                    throw new BEException(teacher.Account.CodeName + "\n Row: ", BEException.MessageNumber.NoClientSelected);
                }
            }
            if (teacher.Account.AccountType != AccountTypes.AccountsPayable && teacher.Account.AccountType != AccountTypes.AccountsReceivable && teacher.Customer != null)
            {
                teacher.Customer = null;
                throw new BEException(teacher.Account.CodeName + "\n Row: ", BEException.MessageNumber.CustomerSupplierWithReceivablePayableOnly);
            }
        }


        #endregion Save Tables
        #endregion Validation

        #region Import Vouchers

        /// <summary>
        /// Imports receipts or payments from rows grouped by voucherCode and returns the number of
        /// groups as text. Code lists are gathered only from rows with an AccountCode, and each of
        /// those master lists is fetched once; currencies, branches, representatives and banks are
        /// loaded in full. The passed voucher's opposite and discount accounts are applied to every
        /// new voucher, and auto follow-ups are removed.
        /// </summary>
        public async Task<string> ImportVoucher(DataTable dataTable, VoucherVO voucher, Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
        {
            VoucherBE voucherBE = new VoucherBE();

            var dtGroup = dataTable.AsEnumerable().GroupBy(r => new { voucherCode = r["voucherCode"] }).ToList();

            List<Int64> accountCodes = new List<long>();
            List<string> costCenterCodes = new List<string>();
            List<string> customerCodes = new List<string>();
            List<string> supplierCodes = new List<string>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(dr["AccountCode"])))
                {
                    accountCodes.Add(Convert.ToInt64(dr["AccountCode"]));
                    costCenterCodes.Add(Convert.ToString(dr["CostCenterCode"]));
                    customerCodes.Add(Convert.ToString(dr["CustomerCode"]));
                    supplierCodes.Add(Convert.ToString(dr["SupplierCode"]));
                }
            }
            accountCodes = accountCodes.Distinct().ToList();
            costCenterCodes = costCenterCodes.Distinct().ToList();
            customerCodes = customerCodes.Distinct().ToList();
            supplierCodes = supplierCodes.Distinct().ToList();
            var accounts = await new AccountDAO().GetAllIncludingPayableReceivableBy(AccountVO.NodeTypes.Sub, accountCodes);
            var costCenters = await new Data.DAO.Accounts.CostCenterDAO().GetBy(CostCenterVO.NodeTypes.Sub, costCenterCodes);
            var customers = await new CustomerSupplierDAO().GetBy(CustomerSupplierVO.NodeTypes.Sub, customerCodes, Kinds.Customer);
            var suppliers = await new CustomerSupplierDAO().GetBy(CustomerSupplierVO.NodeTypes.Sub, supplierCodes, Kinds.Supplier);
            var currencies = await new CurrencyDAO().GetBy("");
            var branches = await new BranchDAO().GetBy("", BranchVO.Types.Branch);
            var representatives = await new RepresentativeDAO().GetAll("");
            var banks = await new BankDAO().GetBanks("");

            AccountVO oppositeAccount = voucher.OppositeAccount;
            AccountVO discountAccount = voucher.DiscountAccount;
            int counter = 0;
            foreach (var voucherGroup in dtGroup)
            {
                voucher = await voucherBE.GetNewVoucher(voucher.VoucherKind, voucher.VoucherProperty);
                voucher.OppositeAccount = oppositeAccount;
                voucher.DiscountAccount = discountAccount;
                voucher.VoucherFollowups.Clear();
                counter++;
                foreach (DataRow dr in voucherGroup.ToList())
                {
                    excelRecordMessages.CurrentRow++;

                    decimal testAmount = new decimal();
                    // A VoucherOrCheque value of 0 marks a voucher row, which overwrites the
                    // header, so the last such row in a group wins, and adds one line. An unknown
                    // currency code falls back to the local currency, and Enum.Parse throws on a
                    // type name it does not know.
                    if (Convert.ToInt32(dr["VoucherOrCheque"]) == 0)
                    {
                        voucher.Code = Convert.ToInt32(dr["voucherCode"]);
                        voucher.BookNumber = Convert.ToString(dr["BookNumber"]);
                        voucher.SpecialNumber = Convert.ToString(dr["SpecialNumber"]);
                        voucher.Note = Convert.ToString(dr["Note"]);
                        voucher.Document = Convert.ToString(dr["Document"]);
                        voucher.VoucherDate = Convert.ToDateTime(dr["VoucherDate"]);
                        voucher.Currency = currencies.FirstOrDefault(o => o.Code.Equals(Convert.ToString(dr["CurrencyCode"])));
                        if (voucher.Currency == null)
                        {
                            voucher.Currency = currencies.FirstOrDefault(o => o.Type == CurrencyVO.Types.Local);
                        }
                        voucher.Branch = branches.FirstOrDefault(o => o.Code.Equals(Convert.ToString(dr["BranchCode"])));
                        voucher.Beneficiary = customers.FirstOrDefault(o => o.Code == Convert.ToString(dr["BeneficiaryCode"]));
                        voucher.Representative = representatives.FirstOrDefault(o => o.Code == Convert.ToString(dr["RepCode"]));
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["Type"])))
                        {
                            voucher.VoucherType = (Data.VO.Accounts.VoucherVO.VoucherTypes)Enum.Parse(typeof(Data.VO.Accounts.VoucherVO.VoucherTypes), Convert.ToString(dr["Type"]));
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["LeaseCode"])))
                        {
                            voucher.Lease = await new LeaseDAO().GetLeaseIdBy(Convert.ToString(dr["LeaseCode"]));
                        }
                        VoucherItemVO voucherItem = new VoucherItemVO();

                        Decimal.TryParse(Convert.ToString(dr["Amount"]), out testAmount);
                        // The single amount is placed on the credit side for receipts and on the
                        // debit side for payments. Other kinds get no amount, and validation then
                        // drops the row.
                        if (voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                        {
                            voucherItem.InputCredit = testAmount;
                        }
                        else if (voucher.VoucherKind == VoucherVO.VoucherKinds.Payment)
                        {

                            voucherItem.InputDebit = testAmount;
                        }
                        voucherItem.Note = Convert.ToString(dr["RowNote"]);
                        voucherItem.Reference = Convert.ToString(dr["Reference"]);
                        voucherItem.Account = accounts.FirstOrDefault(o => o.Code == Convert.ToInt64(dr["AccountCode"]));

                        // An unknown account code stops the whole import with SelectAccount.
                        // Groups saved before it stay saved.
                        if (voucherItem.Account == null)
                        {
                            throw new BEException(Convert.ToString(dr["AccountCode"]), BEException.MessageNumber.SelectAccount);
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["CustomerCode"])) && voucherItem.Account.AccountType == AccountTypes.AccountsReceivable)
                        {
                            voucherItem.CustomerSupplier = customers.FirstOrDefault(o => o.Code == Convert.ToString(dr["CustomerCode"]));
                        }
                        else if (!string.IsNullOrEmpty(Convert.ToString(dr["SupplierCode"])) && voucherItem.Account.AccountType == AccountTypes.AccountsPayable)
                        {
                            voucherItem.CustomerSupplier = suppliers.FirstOrDefault(o => o.Code == Convert.ToString(dr["SupplierCode"]));
                        }

                        voucherItem.CostCenter = costCenters.FirstOrDefault(o => o.Code == Convert.ToString(dr["CostCenterCode"]));
                        voucher.VoucherItems.Add(voucherItem);
                    }
                    else if (voucher.VoucherType != VoucherVO.VoucherTypes.Cash)
                    {
                        // Any other row is a cheque, used only when the voucher type is not Cash.
                        // The type is the one set by earlier voucher rows of the group, so a
                        // cheque row placed before them sees the type the new voucher started
                        // with. A cheque amount that is zero or fails to parse skips the row.
                        if (voucher.VoucherCheques == null)
                        {
                            voucher.VoucherCheques = new List<VoucherChequeVO>();
                        }
                        VoucherChequeVO cheque = new VoucherChequeVO();
                        Decimal.TryParse(Convert.ToString(dr["ChequeAmount"]), out testAmount);
                        if (testAmount == 0)
                        {
                            continue;
                        }
                        cheque.LocalAmount = testAmount;
                        cheque.ChequeNumber = Convert.ToString(dr["ChequeNumber"]);
                        cheque.Bank = banks.FirstOrDefault(o => o.Code == Convert.ToString(dr["ChequeBankCode"]));
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["ChequeDate"])))
                        {
                            cheque.ChequeDate = Convert.ToDateTime(dr["ChequeDate"]);
                        }
                        cheque.LocalName = Convert.ToString(dr["ChequePayerName"]);
                        cheque.Note = Convert.ToString(dr["ChequeNote"]);
                        // PDC cheques start as Ready. Cheque vouchers take ChequeStatus from the
                        // row, or Ready when it is blank. Other types keep the default status.
                        if (voucher.VoucherType == VoucherVO.VoucherTypes.PDC)
                        {
                            cheque.chequeStatus = VoucherChequeVO.ChequeStatuses.Ready;
                        }
                        else if (voucher.VoucherType == VoucherVO.VoucherTypes.Cheque)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(dr["ChequeStatus"])))
                            {
                                cheque.chequeStatus = (VoucherChequeVO.ChequeStatuses)Enum.Parse(typeof(VoucherChequeVO.ChequeStatuses), Convert.ToString(dr["ChequeStatus"]));
                            }
                            else
                            {
                                cheque.chequeStatus = VoucherChequeVO.ChequeStatuses.Ready;
                            }
                        }
                        voucher.VoucherCheques.Add(cheque);
                    }
                }
                // During the save, validation requires the cheque total to equal the rows less
                // discount for any voucher that has cheques.
                await voucherBE.PersistVoucher(voucher);
                voucher = await voucherBE.GetNewVoucher(voucher.VoucherKind, voucher.VoucherProperty);
            }


            RepositoryBase.SessionClear();

            return $"{counter}";
        }

        #endregion import


        /// <summary>
        /// Collects dashboard data as an ArrayList of eight lists in a fixed order: post-dated
        /// cheques, receipt cheques, payment cheques, expense detail, income detail, the revenue
        /// and income summary, customer balances and supplier balances. Callers read them by
        /// position, so this order has to stay.
        /// </summary>
        public async Task<ArrayList> GetVouchersBy(DateTime fromdate, DateTime todate)
        {
            ArrayList BalanceChats = new ArrayList();
            IList dataobjList = await new VoucherChequeDAO().GetVoucherPDC(fromdate, todate);

            IList<VoucherChequeVO> PdcChartList = new List<VoucherChequeVO>();
            bindPDClist(dataobjList, ref PdcChartList);
            BalanceChats.Add(PdcChartList);

            dataobjList = await new VoucherChequeDAO().GetVoucherPaymentReciveCheq(fromdate, todate, VoucherKinds.Receipt);
            IList<VoucherChequeVO> vouchersRecivableChq = new List<VoucherChequeVO>();
            bindVouchersRecivelist(dataobjList, ref vouchersRecivableChq);
            BalanceChats.Add(vouchersRecivableChq);

            dataobjList = await new VoucherChequeDAO().GetVoucherPaymentReciveCheq(fromdate, todate, VoucherKinds.Payment);
            IList<VoucherChequeVO> vouchersPayableChq = new List<VoucherChequeVO>();
            bindVouchersRecivelist(dataobjList, ref vouchersPayableChq);
            BalanceChats.Add(vouchersPayableChq);

            dataobjList = await new TeacherDAO().GetAccountStatmentSummary(fromdate, todate, AccountTypes.Expense);
            IList<TeacherVO> ExpensesDetail = new List<TeacherVO>();
            bindExpensesRevenseDetaillist(dataobjList, ref ExpensesDetail);
            BalanceChats.Add(ExpensesDetail);

            dataobjList = await new TeacherDAO().GetAccountStatmentSummary(fromdate, todate, AccountTypes.Income);
            IList<TeacherVO> RevenseDetail = new List<TeacherVO>();
            bindExpensesRevenseDetaillist(dataobjList, ref RevenseDetail);
            BalanceChats.Add(RevenseDetail);

            dataobjList = await new TeacherDAO().GetRevenseIncomeSummary(fromdate, todate);
            IList<TeacherVO> ExpensesRevense = new List<TeacherVO>();
            bindExpensesRevenseDetaillist(dataobjList, ref ExpensesRevense);
            BalanceChats.Add(ExpensesRevense);

            dataobjList = await new TeacherDAO().GetCustomerSupplierBalance(fromdate, todate, Kinds.Customer);
            IList<TeacherVO> CustomerBalanceCustomer = new List<TeacherVO>();
            CustomerBalanceSupplierlist(dataobjList, ref CustomerBalanceCustomer, Kinds.Customer);
            BalanceChats.Add(CustomerBalanceCustomer);

            dataobjList = await new TeacherDAO().GetCustomerSupplierBalance(fromdate, todate, Kinds.Supplier);
            IList<TeacherVO> CustomerBalanceSupplier = new List<TeacherVO>();
            CustomerBalanceSupplierlist(dataobjList, ref CustomerBalanceSupplier, Kinds.Supplier);
            BalanceChats.Add(CustomerBalanceSupplier);

            return BalanceChats;
        }


        /// <summary>
        /// Reads two result sets with the same layout: 0 kind, 2 amount, 3 paid, 4 discount, 5
        /// status and 6 date; column 1 is not read. Only cheques whose AmountLeft is positive are
        /// kept.
        /// </summary>
        IList<VoucherChequeVO> bindPDClist(IList list, ref IList<VoucherChequeVO> PdcChartList)
        {
            foreach (object[] r in (IList)list[0])
            {
                VoucherChequeVO voucherLocalList = new VoucherChequeVO();
                voucherLocalList.VoucherMain = new VoucherVO();
                voucherLocalList.VoucherMain.VoucherKind = (VoucherVO.VoucherKinds)r[0];
                voucherLocalList.LocalAmount = Convert.ToDecimal(r[2]);
                voucherLocalList.AmountPaid = Convert.ToDecimal(r[3]);
                voucherLocalList.Discount = Convert.ToDecimal(r[4]);
                voucherLocalList.chequeStatus = (VoucherChequeVO.ChequeStatuses)r[5];
                voucherLocalList.ChequeDate = Convert.ToDateTime(r[6]);

                if (voucherLocalList.AmountLeft > 0)
                {
                    PdcChartList.Add(voucherLocalList);
                }
            }

            foreach (object[] r in (IList)list[1])
            {
                VoucherChequeVO voucherLocalList = new VoucherChequeVO();
                voucherLocalList.VoucherMain = new VoucherVO();
                voucherLocalList.VoucherMain.VoucherKind = (VoucherVO.VoucherKinds)r[0];
                voucherLocalList.LocalAmount = Convert.ToDecimal(r[2]);
                voucherLocalList.AmountPaid = Convert.ToDecimal(r[3]);
                voucherLocalList.Discount = Convert.ToDecimal(r[4]);
                voucherLocalList.chequeStatus = (VoucherChequeVO.ChequeStatuses)r[5];
                voucherLocalList.ChequeDate = Convert.ToDateTime(r[6]);

                if (voucherLocalList.AmountLeft > 0)
                {
                    PdcChartList.Add(voucherLocalList);
                }
            }
            return PdcChartList;
        }

        /// <summary>
        /// Maps every row: 0 amount, 1 paid, 2 discount, 3 status and 5 number; column 4 is not
        /// read.
        /// </summary>
        IList<VoucherChequeVO> bindVouchersRecivelist(IList list, ref IList<VoucherChequeVO> vouchersRecivableChq)
        {
            foreach (object[] r in list)
            {
                VoucherChequeVO voucherLocalList = new VoucherChequeVO();
                voucherLocalList.LocalAmount = Convert.ToDecimal(r[0]);
                voucherLocalList.AmountPaid = Convert.ToDecimal(r[1]);
                voucherLocalList.Discount = Convert.ToDecimal(r[2]);
                voucherLocalList.chequeStatus = (VoucherChequeVO.ChequeStatuses)r[3];
                voucherLocalList.Number = Convert.ToInt32(r[5]);
                vouchersRecivableChq.Add(voucherLocalList);
            }
            return vouchersRecivableChq;
        }

        /// <summary>
        /// Income amounts arrive with the opposite sign and are negated into Balance and
        /// LocalCredit, so -2500 becomes 2500. Other types go to Balance and LocalDebit as they
        /// are. Zero balances are skipped.
        /// </summary>
        IList<TeacherVO> bindExpensesRevenseDetaillist(IList list, ref IList<TeacherVO> ExpensesDetail)
        {
            foreach (object[] r in list)
            {
                TeacherVO TeacherVOwList = new TeacherVO();
                TeacherVOwList.Account = new AccountVO();
                TeacherVOwList.Account.AccountType = (AccountVO.AccountTypes)r[0];
                TeacherVOwList.Account.EnglishName = (String)r[1];
                if (TeacherVOwList.Account.AccountType == AccountVO.AccountTypes.Income)
                {
                    TeacherVOwList.Balance = (-1) * Convert.ToDecimal(r[2]);
                    TeacherVOwList.LocalCredit = (-1) * Convert.ToDecimal(r[2]);
                }
                else
                {
                    TeacherVOwList.Balance = Convert.ToDecimal(r[2]);
                    TeacherVOwList.LocalDebit = Convert.ToDecimal(r[2]);
                }
                if (TeacherVOwList.Balance != 0)
                { ExpensesDetail.Add(TeacherVOwList); }
            }
            return ExpensesDetail;
        }

        /// <summary>
        /// Keeps rows whose LocalDebit is positive and whose kind is Customer or Supplier. The
        /// columns are debit, credit, movement date and kind.
        /// </summary>
        IList<TeacherVO> CustomerBalanceSupplierlist(IList list, ref IList<TeacherVO> CustomerBalanceSupplier, Kinds Kind)
        {
            foreach (object[] r in list)
            {
                TeacherVO TeacherVOBalanceList = new TeacherVO();
                TeacherVOBalanceList.Customer = new CustomerSupplierVO();
                TeacherVOBalanceList.LocalDebit = Convert.ToDecimal(r[0]);
                TeacherVOBalanceList.LocalCredit = Convert.ToDecimal(r[1]);
                TeacherVOBalanceList.MovementDate = Convert.ToDateTime(r[2]);
                TeacherVOBalanceList.Customer.Kind = (Kinds)r[3];
                if (TeacherVOBalanceList.LocalDebit > 0 && TeacherVOBalanceList.Customer.Kind == Kinds.Customer ||
                    TeacherVOBalanceList.LocalDebit > 0 && TeacherVOBalanceList.Customer.Kind == Kinds.Supplier)
                {
                    CustomerBalanceSupplier.Add(TeacherVOBalanceList);
                }
            }
            return CustomerBalanceSupplier;
        }

        #region  Voucher Invoice

        /// <summary>
        /// Fills a few status fields from the DAO rows. With several rows the last one wins, and
        /// with none the voucher holds only the id, which is set in every case.
        /// </summary>
        public async Task<VoucherVO> GetVoucher_For_InvoiceBy(Guid voucherId)
        {

            VoucherVO voucher = new VoucherVO();

            IList dataObjectList = await _daoVoucher.GetVoucher_For_InvoiceBy(voucherId);
            foreach (object[] obj in dataObjectList)
            {
                voucher.CreatedDate = Convert.ToDateTime(obj[0]);
                voucher.IsPost = Convert.ToBoolean(obj[1]);
                voucher.IsDeleted = Convert.ToBoolean(obj[2]);
                voucher.SpecialNumber = Convert.ToString(obj[3]);
            }
            voucher.Id = voucherId;

            return voucher;
        }
        #endregion Voucher Invoice

        /// <summary>
        /// fromDate is cut to midnight, while toDate is passed with its time. The result holds one
        /// entry, the list of kind totals.
        /// </summary>
        public async Task<ArrayList> GetVouchersDashboardDataBy(DateTime fromDate, DateTime toDate)
        {

            ArrayList VouchersDashboardData = new ArrayList();
            IList dataObjectList = await new VoucherDAO().GetVouchersDashboardDataBy(fromDate.Date, toDate);
            BindVouchersKindData((IList)dataObjectList[0], ref VouchersDashboardData);

            return VouchersDashboardData;
        }

        /// <summary>
        /// Each row gives the kind, the local total and the record count, read in that order.
        /// </summary>
        void BindVouchersKindData(IList rawData, ref ArrayList vouchersDashboardData)
        {
            IList<VoucherVO> voucherList = new List<VoucherVO>();
            int i = 0;
            foreach (object[] obj in rawData)
            {
                i = 0;
                VoucherVO voucher = new VoucherVO();

                voucher.VoucherKind = (Data.VO.Accounts.VoucherVO.VoucherKinds)obj[i++];
                voucher.LocalTotal = Convert.ToDecimal(obj[i++]);
                voucher.TotalRecords = Convert.ToDecimal(obj[i++]);

                voucherList.Add(voucher);
            }
            vouchersDashboardData.Add(voucherList);
        }
        /// <summary>
        /// Maps the voucher list query using a running column index. Optional joined groups are
        /// detected by their first column; when it is null, the index skips the whole group. The
        /// skips are 1 column for the cheque, 5 for the property, 2 for the branch, 1 for the
        /// second account name, 16 for the lease and 3 for the representative. Any change to the
        /// query's columns must keep these counts in step.
        /// </summary>
        public async Task<IList<VoucherVO>> GetVoucherListBy(string code, DateTime from, DateTime to, int fromCode, int toCode, string specialNumber,
                         string bookNumber, string document, Data.UserVO user, VoucherKinds? voucherKind, Data.VO.Accounts.VoucherVO.VoucherTypes? voucherType,
                         bool? isPosted, VoucherPropertiesVO voucherProperty, BranchVO branch, List<Guid> userIds, string beneficiaryName, CustomerSupplierVO customerSupplier)

        {
            IList dataObjectList = await new VoucherDAO().GetVoucherListBy(code, from, to, fromCode, toCode, specialNumber,
                                                                            bookNumber, document, user, voucherKind, voucherType,
                                                                            isPosted, voucherProperty, branch, userIds
                                                                            , beneficiaryName, customerSupplier
                );

            IList<VoucherVO> voucherList = new List<VoucherVO>();
            int i = 0;
            foreach (object[] obj in dataObjectList)
            {
                i = 0;
                VoucherVO voucher = new VoucherVO();

                voucher.Id = (Guid)obj[i++];
                voucher.Code = Convert.ToInt32(obj[i++]);
                voucher.LocalTotal = Convert.ToDecimal(obj[i++]);
                voucher.VoucherDate = Convert.ToDateTime(obj[i++]);
                voucher.IsPost = Convert.ToBoolean(obj[i++]);
                voucher.BookNumber = Convert.ToString(obj[i++]);
                voucher.Note = Convert.ToString(obj[i++]);
                voucher.VoucherKind = (Data.VO.Accounts.VoucherVO.VoucherKinds)obj[i++];
                voucher.VoucherType = (Data.VO.Accounts.VoucherVO.VoucherTypes)obj[i++];
                if (obj[i] != null)
                {
                    voucher.Cheque = new Data.VO.Accounts.VoucherChequeVO();
                    voucher.Cheque.Id = (Guid)obj[i++];
                }
                else { i++; }
                voucher.IsDeleted = Convert.ToBoolean(obj[i++]);
                voucher.SpecialNumber = Convert.ToString(obj[i++]);

                voucher.Currency = new Data.VO.Accounts.CurrencyVO();
                voucher.Currency.LocalName = Convert.ToString(obj[i++]);
                voucher.Currency.EnglishName = Convert.ToString(obj[i++]);

                voucher.OppositeAccount = new Data.VO.Accounts.AccountVO();
                voucher.OppositeAccount.LocalName = Convert.ToString(obj[i++]);
                voucher.OppositeAccount.EnglishName = Convert.ToString(obj[i++]);
                voucher.UserEdited = new Data.UserVO() { LocalName = (string)obj[i++], EnglishName = (string)obj[i++] };

                voucher.Document = Convert.ToString(obj[i++]);
                voucher.BeneficiaryName = Convert.ToString(obj[i++]);
                // The property is joined optionally, like the branch below: a voucher without one
                // skips its five columns.
                if (obj[i] != null)
                {
                    voucher.VoucherProperty = new VoucherPropertiesVO();
                    voucher.VoucherProperty.Id = (Guid)obj[i++];
                    voucher.VoucherProperty.Code = Convert.ToString(obj[i++]);
                    voucher.VoucherProperty.LocalName = Convert.ToString(obj[i++]);
                    voucher.VoucherProperty.EnglishName = Convert.ToString(obj[i++]);
                    voucher.VoucherProperty.VoucherKind = (Data.VO.Accounts.VoucherVO.VoucherKinds)obj[i++];
                }
                else { i += 5; }
                if (obj[i] != null)
                {
                    voucher.Branch = new Data.VO.Commons.BranchVO();
                    voucher.Branch.LocalName = Convert.ToString(obj[i++]);
                    voucher.Branch.EnglishName = Convert.ToString(obj[i++]);
                }
                else { i += 2; }

                voucher.Account = new Data.VO.Accounts.AccountVO();
                // The account name becomes "first / second" when the second column is present, and
                // just the first name otherwise.
                voucher.Account.LocalName = (Convert.ToString(obj[i++]) ?? "");

                if (obj[i] != null)
                {
                    voucher.Account.LocalName += " / " + Convert.ToString(obj[i++]);
                }
                else { i++; }



                if (obj[i] != null)
                {
                    voucher.Lease = new Data.VO.RealEstate.LeaseVO();
                    voucher.Lease.Code = Convert.ToString(obj[i++]);
                    voucher.Lease.Tenant = new Data.VO.Accounts.CustomerSupplierVO();
                    voucher.Lease.Tenant.LocalName = Convert.ToString(obj[i++]);
                    voucher.Lease.Tenant.EnglishName = Convert.ToString(obj[i++]);

                    voucher.Lease.RealEstateUnit = new Data.VO.RealEstate.RealEstateUnitVO();
                    voucher.Lease.RealEstateUnit.LocalName = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.EnglishName = Convert.ToString(obj[i++]);

                    voucher.Lease.RealEstateUnit.RealEstate = new Data.VO.RealEstate.RealEstateVO();
                    voucher.Lease.RealEstateUnit.RealEstate.LocalName = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.EnglishName = Convert.ToString(obj[i++]);

                    voucher.Lease.RealEstateUnit.RealEstate.Landlord = Convert.ToString(obj[i++]);

                    voucher.Lease.RealEstateUnit.RealEstate.Contact = new Data.VO.Commons.ContactVO();
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.LandPhone = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.CellPhone = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.Fax = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.Email = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.WebSite = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.HomeAdrees = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.WorkAdrees = Convert.ToString(obj[i++]);
                    voucher.Lease.RealEstateUnit.RealEstate.Contact.PostCode = Convert.ToString(obj[i++]);
                }
                else
                {
                    // The 16 lease columns are the code, 2 tenant names, 2 unit names, 2
                    // real-estate names, the landlord and 8 contact fields.
                    i += 16;
                }
                if (obj[i] != null)
                {

                    voucher.Representative = new Data.VO.Accounts.Representative.RepresentativeVO();

                    voucher.Representative.Code = Convert.ToString(obj[i++]);

                    voucher.Representative.LocalName = Convert.ToString(obj[i++]);
                    voucher.Representative.EnglishName = Convert.ToString(obj[i++]);
                }
                else
                {
                    i += 3;
                }

                // The last two columns supply the opposite account only when the earlier opposite
                // name was empty.
                if (obj[i] != null && string.IsNullOrEmpty(voucher.OppositeAccount.LocalName))
                {
                    voucher.OppositeAccount.LocalName = Convert.ToString(obj[i++]);
                    voucher.OppositeAccount.EnglishName = Convert.ToString(obj[i++]);
                }

                voucherList.Add(voucher);
            }
            return voucherList;
        }

        /// <summary>
        /// An empty type list allows every type. Otherwise a type outside the list throws
        /// NotExsistInProperty with the given description.
        /// </summary>
        public void CheckVoucherTypesByProperty(IList<VoucherVO.VoucherTypes> voucherPropertyTypes, VoucherVO.VoucherTypes voucherType, string voucherTypeDescription)
        {
            if (voucherPropertyTypes.Count > 0 && !voucherPropertyTypes.Contains(voucherType))
            {
                throw new BEException(voucherTypeDescription, BEException.MessageNumber.NotExsistInProperty);
            }
        }

        /// <summary>
        /// With no property given, the default property for the kind is used, and the lookup is by
        /// code within that property.
        /// </summary>
        public async Task<VoucherVO> GetVoucherByCode(int code, VoucherKinds voucherKind, VoucherPropertiesVO voucherProperty)
        {
            if (voucherProperty is null)
            {
                voucherProperty = await new VoucherPropertiesDAO().GetVoucherPropertyDefault(voucherKind);
            }

            return await new VoucherDAO().GetVoucherByCode(Convert.ToInt32(code), voucherProperty.Id, true);
        }

        /// <summary>
        /// A null argument throws ArgumentNullException. The invoice's and the voucher's link
        /// collections are cleared and merged before the link itself is deleted, and the DAO
        /// message is returned.
        /// </summary>
        public async Task<string> DeleteInvoiceVoucher(InvoiceVoucherVO invoiceVoucher)
        {
            if (invoiceVoucher is null)
            {
                throw new ArgumentNullException(nameof(invoiceVoucher));
            }

            if (invoiceVoucher.Invoice != null && invoiceVoucher.Invoice.InvoiceVouchers != null && invoiceVoucher.Invoice.InvoiceVouchers.Count > 0)
            {
                invoiceVoucher.Invoice.InvoiceVouchers.Clear();
                await _daoVoucher.MergeAsync(invoiceVoucher.Invoice);
            }
            if (invoiceVoucher.Voucher != null && invoiceVoucher.Voucher.InvoiceVouchers != null && invoiceVoucher.Voucher.InvoiceVouchers.Count > 0)
            {
                invoiceVoucher.Voucher.InvoiceVouchers.Clear();
                await _daoVoucher.MergeAsync(invoiceVoucher.Voucher);
            }


            return await _daoVoucher.DeleteAsync(invoiceVoucher);
        }

        /// <summary>
        /// The account comes from CustomerSupplierBE.GetAccountBy for the customer. Both values are
        /// set on the row whatever the message says, and the message is returned.
        /// </summary>
        public async Task<string> SetCustomerSupplier(VoucherItemVO voucherItem, CustomerSupplierVO customerSupplier)
        {
            var (account, message) = await new CustomerSupplierBE().GetAccountBy(customerSupplier);

            voucherItem.CustomerSupplier = customerSupplier;
            voucherItem.Account = account;

            return message;
        }

        /// <summary>
        /// After the amounts are refreshed through InvoiceVoucherBE, unsaved links are dropped when
        /// at least one saved link exists. When none is saved, all links stay.
        /// </summary>
        public async Task RefreshInvoiceVoucherList(Data.VO.Accounts.VoucherVO voucher)
        {
            await new Business.Store.InvoiceVoucherBE().getAmountPaid_ReturnTotalNetBy(voucher);

            if (voucher.InvoiceVouchers != null)
            {
                if (voucher.InvoiceVouchers.Any(o => o.Id != Guid.Empty))
                {
                    voucher.InvoiceVouchers = voucher.InvoiceVouchers.Where(o => o.Id != Guid.Empty).ToList();
                }
            }
        }

        /// <summary>
        /// Loads a voucher and replaces its Representative with the unproxied object.
        /// </summary>
        internal async Task<VoucherVO> GetById(Guid id)
        {
            var voucher = await new VoucherDAO().getById(id);

            voucher.Representative = await TypeExtenions.UnproxyAsync(voucher.Representative);

            return voucher;
        }

        /// <summary>
        /// Prepares a voucher for printing. It keeps only live cheques with a positive amount,
        /// unproxies the lease and attaches the cheque list to the first row. It then lets the DAO
        /// fill maintenance job data and returns only the rows that have an account.
        /// </summary>
        internal async Task<IList<VoucherItemVO>> PrepareVoucherForReport(VoucherVO voucher)
        {
            if (voucher.VoucherCheques != null && voucher.VoucherCheques.Count > 0)
            {
                voucher.VoucherCheques = voucher.VoucherCheques.Where(o => o.LocalAmount > 0 && o.IsDeleted == false).ToList();
            }
            if (voucher.Lease != null)
            {
                voucher.Lease = TypeExtenions.Unproxy(voucher.Lease);
            }

            if (voucher.VoucherItems.Count > 0 && voucher.VoucherCheques != null && voucher.VoucherCheques.Count > 0)
            {
                voucher.VoucherItems[0].VoucherCheques = voucher.VoucherCheques;
            }

            await _daoVoucher.GetMaintenanceJob(voucher);

            return voucher.VoucherItems.Where(o => o.Account is not null).ToList();
        }
    }
}
