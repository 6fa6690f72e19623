/*
 * Business logic for real-estate leases. It creates new leases with unique codes and day counts,
 * validates them, and saves them through LeaseDAO. Each save also builds the accounting records
 * for the lease: an entry voucher, a checkout voucher once the lease is finished, amortization
 * schedules for unearned and management revenue, and a sale order request or a sale order,
 * depending on the invoice-flow setting. Unit statuses follow the lease status through
 * SetLeaseUnitTo, and files are attached only after the merge gives the lease an Id. The dashboard
 * and report methods turn the object[] rows that DAO queries return into LeaseReportVO or
 * RealEstateUnitVO lists, merging rows that fall in the same month.
 */
using Business.Accounts;
using Business.Commons;
using Business.FixedAsset;
using Business.HR;
using Business.Settings;
using Business.Store;
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.DAO.RealEstate;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using Data.VO.HR;
using Data.VO.RealEstate;
using Data.VO.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Data.VO.Store;

namespace Business.RealEstate
{
    public class LeaseBE
    {

        /// <summary>
        /// Shared DAO for most lease queries and writes; most other DAOs are created per call.
        /// </summary>
        LeaseDAO _dao = new LeaseDAO();
        /// <summary>
        /// Used by Persist and by the voucher builders to read the real-estate setting without
        /// going through the retrying helper.
        /// </summary>
        RealEstateSettingDAO _daoRealEstateSetting = new RealEstateSettingDAO();
        /// <summary>
        /// Written only by the monthly-recognition branch of GetUnearnedRevenueAmount. Because it
        /// is an instance field, a value set by one call is still present on later calls made on
        /// the same LeaseBE.
        /// </summary>
        private int earnedDaysNumber;
        /// <summary>
        /// Written only by the financial-period branch of GetUnearnedRevenueAmount and read within
        /// the same call.
        /// </summary>
        private int unEarnedDaysNumber;

        /// <summary>
        /// Reads the real-estate setting, asking a fresh DAO a second time when the first read
        /// returns null. The result can still be null after both reads, and callers that
        /// dereference it will throw.
        /// </summary>
        private async Task<RealEstateSettingVO> GetRealEstateSetting()
        {
            var realEstateSetting = await new RealEstateSettingDAO().GetRealEstateSetting();
            if (realEstateSetting == null)
            {
                realEstateSetting = await new RealEstateSettingDAO().GetRealEstateSetting();
            }

            return realEstateSetting;
        }

        /// <summary>
        /// Marking the lease Finished before SetLeaseUnitTo sends its units to Available, since
        /// Finished is neither Inprogress nor Running. Persist then builds the checkout voucher and
        /// stops any running amortizations.
        /// </summary>
        public async Task<string> CheckOutLease(LeaseVO lease)
        {

            lease.Status = LeaseVO.Statuses.Finished;
            lease = await SetLeaseUnitTo(lease);
            return await Persist(lease);
        }
        public async Task<string> CreateLease(LeaseVO lease)
        {
            // Fills the creator and start time before the status check, so even an early return
            // leaves them set on the in-memory lease.
            InitializeCreationTracking(lease);
            // The incoming Status is replaced by the stored one, so the duplicate check below
            // depends on the database and not on what the caller sent. A lease that is not yet
            // stored gets whatever GetleaseStatus returns for its Id.
            lease.Status = await _dao.GetleaseStatus(lease.Id);
            if (lease.Status == LeaseVO.Statuses.Running)
            {
                return "lease " + lease.Code + " has been created Already";
            }

            // Running makes SetLeaseUnitTo mark every unit as Rental, and makes Persist create the
            // entry voucher, the amortizations and the orders.
            lease.Status = LeaseVO.Statuses.Running;
            lease = await SetLeaseUnitTo(lease);
            return await Persist(lease);
        }

        /// <summary>
        /// Returns four lists at fixed positions: 0 is the monthly rental-value summary, 1 is unit
        /// counts per status, 2 is non-taxed unit counts and 3 is taxed unit counts. Callers read
        /// them by position, so the order of the Add calls must stay.
        /// </summary>
        public async Task<ArrayList> GetLeasesDashboard(DateTime fromDate, DateTime toDate, List<Guid> realEstateIds, BranchVO branch)
        {
            ArrayList arrayList = new ArrayList();
            // The result must hold four sublists (cash, collected cheques, returned cheques,
            // totals including tax), because bindRentalValuelist indexes list[0] to list[3].
            var allDataList = await _dao.GetLeaseRentalValueBy(fromDate, toDate, realEstateIds, branch);
            IList<LeaseReportVO> leaseReportList = new List<LeaseReportVO>();
            // The list is passed by ref so the caller's variable receives the month-sorted list
            // that bindRentalValuelist creates at its end.
            bindRentalValuelist(allDataList, ref leaseReportList);
            arrayList.Add(leaseReportList);
            allDataList = await new RealEstateUnitDAO().GetUnitsBy(fromDate, toDate, realEstateIds, branch);
            IList<RealEstateUnitVO> units = new List<RealEstateUnitVO>();
            bindUnits(allDataList, ref units);
            arrayList.Add(units);
            // The tax-kind queries are bound with bindUnits, which reads each row as (status,
            // number), so their rows must keep that two-column shape.
            allDataList = await new RealEstateUnitDAO().GetUnitTypeByTaxKind(fromDate, toDate, realEstateIds, branch, RealEstateTemplateVO.TaxKinds.NonTaxed);
            units = new List<RealEstateUnitVO>();
            bindUnits(allDataList, ref units);
            arrayList.Add(units);
            allDataList = await new RealEstateUnitDAO().GetUnitTypeByTaxKind(fromDate, toDate, realEstateIds, branch, RealEstateTemplateVO.TaxKinds.Taxed);
            units = new List<RealEstateUnitVO>();
            bindUnits(allDataList, ref units);
            arrayList.Add(units);

            return arrayList;
        }


        /// <summary>
        /// Sends the ids to the DAO in slices of at most 2000. Example with 4500 ids: the slices
        /// are 0–2000, 2000–4000 and 4000–4500, and their rows are appended into one list. With
        /// 2000 ids or fewer, the DAO result is returned as is after one call. With no ids, the
        /// loop never runs and an empty list comes back.
        /// </summary>
        public async Task<IList> getLeasePayments(List<Guid> leaseIds, bool isUnitReport = false)
        {

            int startIndex = 0;
            int endIndex = leaseIds.Count;
            bool listJoin = false;
            // Exactly 2000 ids still counts as a single slice; only a larger list switches to
            // joined slices.
            if (leaseIds.Count > 2000)
            {
                endIndex = 2000;
                listJoin = true;
            }

            IList listTemp = new List<IList>();

            // Stops once startIndex reaches or passes the count. After the last short slice
            // startIndex jumps past Count, and the first condition ends the loop.
            while (leaseIds.Count >= startIndex && leaseIds.Count - startIndex != 0)
            {
                // On the final slice endIndex - startIndex can exceed what remains; Take simply
                // returns the rest.
                var leaseIdsPart = leaseIds.Skip(startIndex).Take(endIndex - startIndex).ToList();
                var objMain = await _dao.getLeasePayments(leaseIdsPart, isUnitReport);

                if (listJoin)
                {
                    foreach (var i in objMain)
                    {
                        listTemp.Add(i);
                    }
                }
                else
                {
                    // In single-slice mode the DAO's list object itself becomes the result,
                    // replacing the empty list created above.
                    listTemp = objMain;
                    break;
                }
                startIndex = endIndex;
                endIndex = endIndex + 2000;

            }


            return listTemp;
        }

        /// <summary>
        /// Expects list[0] to list[3] to hold rows for expired, finished, renewed and new leases,
        /// each row being (date, count). Rows are merged per kind and per Month into one
        /// LeaseReportVO. The list is then reordered by StartDate, and the caller sees that order
        /// only because the parameter is ref.
        /// </summary>
        private void bindLeaseExpiryStatus(IList list, ref IList<LeaseReportVO> leaseReportList)
        {

            int count = 0;
            LeaseReportVO leaseReport = new LeaseReportVO();
            // The date column sets StartDate first, and the Month of that new report is then
            // matched against entries already in the list.
            foreach (object[] i in (IList)list[0])
            {
                var lease = new LeaseVO();

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                // When an entry of the same kind and month exists, only the count column is read
                // and added to it; the new LeaseReportVO is discarded.
                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.Expired && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.Expired && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReport.Kind = LeaseReportVO.Kinds.Expired;
                    leaseReportList.Add(leaseReport);
                }

            }

            // Same merge for finished leases; kinds never merge with each other, so one month can
            // hold up to four entries.
            foreach (object[] i in (IList)list[1])
            {

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);
                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.Finished && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.Finished && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReport.Kind = LeaseReportVO.Kinds.Finished;
                    leaseReportList.Add(leaseReport);
                }

            }

            foreach (object[] i in (IList)list[2])
            {

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.Renew && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.Renew && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReport.Kind = LeaseReportVO.Kinds.Renew;
                    leaseReportList.Add(leaseReport);
                }

            }
            foreach (object[] i in (IList)list[3])
            {

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.New && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.New && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReportList.Add(leaseReport);
                    leaseReport.Kind = LeaseReportVO.Kinds.New;
                }

            }
            // remove from posted and add to exit expired
            foreach (var gr in leaseReportList.GroupBy(leaseRep => leaseRep.Month))
            {
                // For each month with renewals, the renewal count is taken off that month's
                // expired count. Example: 10 expired and 3 renewed in one month leave Expired at
                // 7; more renewals than expirations give a negative count.
                if (gr.Any(x => x.Kind == LeaseReportVO.Kinds.Renew))
                {

                    var postedCount = gr.FirstOrDefault(x => x.Kind == LeaseReportVO.Kinds.Renew).Count;
                    var exitExpired = gr.FirstOrDefault(x => x.Kind == LeaseReportVO.Kinds.Expired);

                    if (exitExpired != null)
                    {
                        // exitExpired is the same object that sits in the list, so IndexOf finds
                        // it by reference and the update lands on that entry.
                        int count2 = leaseReportList[leaseReportList.IndexOf(exitExpired)].Count;
                        leaseReportList[leaseReportList.IndexOf(exitExpired)].Count = count2 - postedCount;
                    }
                }
            }



            // Replaces the ref variable with a new sorted list; the caller's original list object
            // is not reordered.
            leaseReportList = leaseReportList.OrderBy(o => o.StartDate).ToList();
        }

        /// <summary>
        /// Each row is (unit status, unit-type tax kind, number). The direct casts need the boxed
        /// values to unbox to the enums' underlying type, or they throw InvalidCastException. The
        /// rows are appended to the passed list, which is also returned.
        /// </summary>
        private IList<RealEstateUnitVO> bindUnitTaxKind(IList dataList, ref IList<RealEstateUnitVO> units)
        {
            short index = 0;

            foreach (object[] rs in dataList)
            {
                index = 0;
                var unit = new RealEstateUnitVO();
                unit.UnitType = new RealEstateTemplateVO();
                unit.Status = (RealEstateUnitVO.Statuses)rs[index++];
                unit.UnitType.TaxKind = (RealEstateTemplateVO.TaxKinds)rs[index++];
                unit.Number = Convert.ToInt32(rs[index++]);

                units.Add(unit);
            }

            return units;
        }

        /// <summary>
        /// Each row is (unit status, number), and the status is cast directly to the enum. Units
        /// are appended to the list the caller passed, and that same list is returned.
        /// </summary>
        private IList<RealEstateUnitVO> bindUnits(IList dataList, ref IList<RealEstateUnitVO> units)
        {
            short index = 0;

            foreach (object[] rs in dataList)
            {
                index = 0;
                var unit = new RealEstateUnitVO()
                {
                    Status = (RealEstateUnitVO.Statuses)rs[index++],
                    Number = Convert.ToInt32(rs[index++])
                };

                units.Add(unit);
            }

            return units;
        }
        /// <summary>
        /// Expects four sublists whose rows are (date, count, amount): cash receipts, collected
        /// cheques, returned cheques, and lease totals including tax. All four metrics of a month
        /// share one LeaseReportVO, found by Month with no Kind filter. A month that appears in
        /// only one sublist gets an entry whose other metrics stay zero.
        /// </summary>
        private void bindRentalValuelist(IList list, ref IList<LeaseReportVO> leaseReportList)
        {
            int count = 0;
            LeaseReportVO leaseReport = new LeaseReportVO();
            // Example: two cash rows for the same month with counts 2 and 3 and totals 100 and 150
            // become one entry with CashCount 5 and CashTotal 250.
            foreach (object[] i in (IList)list[0])
            {
                var lease = new LeaseVO();
                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);
               
                // Both First calls below find the same entry, so the count column and then the
                // amount column are added to it in that order.
                if (leaseReportList.Any(o =>  o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).CashCount += Convert.ToInt32(i[count++]);
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).CashTotal += Convert.ToDecimal(i[count++]);

                }
                else
                {

                    leaseReport.CashCount = Convert.ToInt32(i[count++]);
                    leaseReport.CashTotal = Convert.ToDecimal(i[count++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            // Collected cheques fill CollectdChequeCount and CollectdChequeAmountPaid on the
            // month's entry, creating one if no earlier sublist had that month.
            foreach (object[] i in (IList)list[1])
            {

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);
                if (leaseReportList.Any(o =>  o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).CollectdChequeCount += Convert.ToInt32(i[count++]);
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).CollectdChequeAmountPaid += Convert.ToDecimal(i[count++]);

                }
                else
                {
                    leaseReport.CollectdChequeCount = Convert.ToInt32(i[count++]);
                    leaseReport.CollectdChequeAmountPaid = Convert.ToDecimal(i[count++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            // Returned cheques go into ReturnedChequeCount and ReturnedChequeAmount in the same
            // way.
            foreach (object[] i in (IList)list[2])
            {

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o =>  o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).ReturnedChequeCount += Convert.ToInt32(i[count++]);
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).ReturnedChequeAmount += Convert.ToDecimal(i[count++]);

                }
                else
                {

                    leaseReport.ReturnedChequeCount = Convert.ToInt32(i[count++]);
                    leaseReport.ReturnedChequeAmount = Convert.ToDecimal(i[count++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            // Lease totals including tax go into LeaseTotalIncludingTaxCount and
            // LeaseTotalIncludingTax in the same way.
            foreach (object[] i in (IList)list[3])
            {

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o =>  o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).LeaseTotalIncludingTaxCount += Convert.ToInt32(i[count++]);
                    leaseReportList.First(o =>  o.Month.Equals(leaseReport.Month)).LeaseTotalIncludingTax += Convert.ToDecimal(i[count++]);
                }
                else
                {
                    leaseReport.LeaseTotalIncludingTaxCount = Convert.ToInt32(i[count++]);
                    leaseReport.LeaseTotalIncludingTax = Convert.ToDecimal(i[count++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            // The new sorted list reaches the caller only through the ref parameter.
            leaseReportList = leaseReportList.OrderBy(o => o.StartDate).ToList();
           
        }

      

        /// <summary>
        /// Writes only the Classification column through UpdateAsync and leaves the rest of the
        /// lease untouched.
        /// </summary>
        public async Task<string> LeaseUpdateClassification(LeaseVO lease)
        {
            // A classification that is null or has an empty Id is stored as null, which clears it.
            if (lease.Classification == null || lease.Classification.Id == Guid.Empty)
            {
                return await _dao.UpdateAsync(lease, nameof(LeaseVO.Classification), null);
            }
            else
            {
                return await _dao.UpdateAsync(lease, nameof(LeaseVO.Classification), lease.Classification);
            }
        }


        /// <summary>
        /// Delete a lease
        /// </summary>
        /// <param name="lease">Lease to delete</param>
        public async Task<string> Delete(LeaseVO lease)
        {
            // Deletion is refused while an amortization is attached, and the amortization's name
            // is shown so the user can delete it first.
            if (lease.Amortization != null)
            {
                throw new BEException(lease.Amortization.Name, BEException.MessageNumber.DeleteAmortizationFirst);
            }


            // When the lease has vouchers or its unit is not Available, the units are freed and
            // the vouchers detached and merged before the delete. Lease.Vouchers must not be null
            // here.
            if (lease.Vouchers.Count > 0 || lease.RealEstateUnit.Status != RealEstateUnitVO.Statuses.Available || lease.Amortization != null)
            {
                lease = await SetLeaseUnitTo(lease, RealEstateUnitVO.Statuses.Available);
                // Clears each voucher's Lease link, walking the list from the end, so the receipts
                // stay in the system after the lease row is deleted. This matches what
                // IsToBeDeleted tells the user.
                int count = lease.Vouchers.Count - 1;
                if (count > -1)
                {
                    for (int i = count; i > -1; i--)
                    {
                        lease.Vouchers[i].Lease = null;
                    }
                }

                // The merge saves the freed unit statuses and the detached vouchers before
                // DeleteAsync removes the lease.
                await _dao.MergeAsync(lease);
            }

            return await _dao.DeleteAsync(lease);
        }

        /// <summary>
        /// Sets the status of the main unit and of every LeaseUnits unit, and rebuilds UnitsName.
        /// An explicit setStatus wins. Otherwise Inprogress maps to Reseved, Running maps to
        /// Rental, and every other lease status maps to Available. Nothing here awaits, so it
        /// finishes synchronously. RealEstateUnit and LeaseUnits must both be non-null.
        /// </summary>
        private async Task<LeaseVO> SetLeaseUnitTo(LeaseVO lease, RealEstateUnitVO.Statuses? setStatus = null)
        {
            RealEstateUnitVO.Statuses status = RealEstateUnitVO.Statuses.Available;

            if (setStatus.HasValue)
            {
                status = setStatus.Value;
            }
            else if (lease.Status == LeaseVO.Statuses.Inprogress)
            {
                status = RealEstateUnitVO.Statuses.Reseved;
            }
            else if (lease.Status == LeaseVO.Statuses.Running)
            {
                status = RealEstateUnitVO.Statuses.Rental;
            }

            // The main unit is set separately, because LeaseUnits may hold only the additional
            // units.
            lease.RealEstateUnit.Status = status;

            // UnitsName is rebuilt from empty on every call, so repeated calls do not pile up
            // names.
            lease.UnitsName = "";

            // Each name is prefixed with " , ". Example: units A and B give " , A , B", leading
            // separator included.
            for (int n = 0; n < lease.LeaseUnits.Count; n++)

            {
                lease.UnitsName += " , " + lease.LeaseUnits[n].Unit.Name;
                lease.LeaseUnits[n].Unit.Status = status;
            }

            return lease;

        }

        /// <summary>
        /// Builds an unsaved lease with a fresh code and number, creation tracking, a one-year
        /// yearly rental, a day count that follows the setting, the default lease type and an empty
        /// installment list. ImportFromExcel and LeaseClone start from this lease and then
        /// overwrite its fields.
        /// </summary>
        public async Task<LeaseVO> GetNewLease()
        {


            LeaseVO lease = new LeaseVO();

            // Code and number come first; LeaseValidation re-checks both when the lease is saved.
            lease = await getLastCodeNumber(lease);

            InitializeCreationTracking(lease);
            lease.RentalKind = RentPriceVO.RentalKinds.YearlyNextYear;
            // Adding 364 days gives the day before the same date next year in a non-leap span, so
            // the default term is one year.
            lease.EndDate = lease.StartDate.AddDays(364);

            var realEstateSetting = await GetRealEstateSetting();
            if (realEstateSetting == null)
            {
                realEstateSetting = await GetRealEstateSetting();
            }

            // EndDateIncluded counts both end points, so the default term gives 365 days;
            // EndDateNotIncluded gives 364. Any other DaysCalculationType leaves DaysNumber as it
            // was.
            if (realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.EndDateIncluded)
            {
                lease.DaysNumber = (lease.EndDate - lease.StartDate).Days + 1;
            }
            else if (realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.EndDateNotIncluded)
            {
                lease.DaysNumber = (lease.EndDate - lease.StartDate).Days;
            }

            // This reads the setting a further time without the null retry, so a missing setting
            // throws here.
            lease.LeaseType = (await new RealEstateSettingDAO().GetRealEstateSetting()).DefaultLeaseType;
            // Installments are built from the finished lease, after the dates, day count and lease
            // type are set.
            lease.InstallmentList = await new InstallmentBE().GetNewEmptyInstallmentList(lease);
            return lease;
        }

        /// <summary>
        /// Fills UserCreated and CreationStartDateTime only when they are empty, so a lease keeps
        /// its first creator and start time across later saves.
        /// </summary>
        private static void InitializeCreationTracking(LeaseVO lease)
        {
            // AppBaseEntity.Instance.UserCurrentStatic is used as the creator only when none is
            // set.
            lease.UserCreated = lease.UserCreated ?? AppBaseEntity.Instance.UserCurrentStatic;
            var start = lease.CreationStartDateTime ?? (lease.CreationStartDateTime = DateTime.Now);
            // A lease with no Id has not been stored yet, so any end time on it is cleared;
            // FinalizeCreationTracking then stamps it at save time.
            if (lease.Id == Guid.Empty)
            {
                lease.CreationEndDateTime = null;
            }
        }

        /// <summary>
        /// Sets CreationEndDateTime to the current time only for a lease that has no Id, has a
        /// start time and has no end time yet. Persist calls InitializeCreationTracking just before
        /// this, which guarantees the start time and clears the end time for such leases, so every
        /// first save is stamped.
        /// </summary>
        private static void FinalizeCreationTracking(LeaseVO lease)
        {
            if (lease.Id != Guid.Empty)
            {
                return;
            }

            if (!lease.CreationStartDateTime.HasValue || lease.CreationEndDateTime.HasValue)
            {
                return;
            }

            lease.CreationEndDateTime = DateTime.Now;
        }

        /// <summary>
        /// Asks the DAO for the next unique code and the last number. It then applies
        /// StringLib.GetLastDigit to the code until isCodeExist reports it free.
        /// </summary>
        private async Task<LeaseVO> getLastCodeNumber(LeaseVO lease)
        {

            // The empty strings and "Code" are passed to GetNextUniqueCode as they stand; the
            // lease's current code is the starting point.
            lease.Code = await _dao.GetNextUniqueCode(lease, lease.Code, "", "", "", "Code");

            lease.Number = await _dao.GetLastNumber();



            // Each pass makes one more database call, and the loop ends only when a code not yet
            // in use is produced.
            while (await _dao.isCodeExist(lease) == true)
            {
                lease.Code = StringLib.GetLastDigit(lease.Code);
            }

            return lease;

        }

        public void getLeasePayments(ref IList<LeaseVO> leases)
        {
            var leaseIds = leases.Select(o => o.Id).ToList();

            foreach (var lease in leases)
            {
                int index = 0;
                int listIndex = 0;
                IList dataList = null;

                foreach (object[] obj in dataList)
                {
                    index = 1;

                    var leaseId = (Guid)obj[0];

                    listIndex = leases.IndexOf(leases.Single(o => o.Id == leaseId));

                    leases[listIndex].PaymentCashCount = Convert.ToInt32(obj[index++]);
                    leases[listIndex].CashTotal = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].PaymentChequeCount = Convert.ToInt32(obj[index++]);
                    leases[listIndex].ChequeTotal = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].ReturnedChequeCount = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].ReturnedChequeAmount = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].PDCCount = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].PDCAmountLeft = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].CollectdChequeCount = Convert.ToDecimal(obj[index++]);
                    leases[listIndex].CollectdChequeAmountPaid = Convert.ToDecimal(obj[index++]);
                }



            }



        }

        /// <summary>
        /// Returns the part of the rental value not yet earned, based on UnearnedRevenueKind. No
        /// unearned revenue, or an investment property, gives 0. Full-lease recognition defers the
        /// whole RentalValue. Monthly recognition treats the days up to the end of the start month
        /// as earned. Financial-period recognition defers the days after the current financial year
        /// end. The daily fee is recomputed on the lease as a side effect.
        /// </summary>
        public async Task<decimal> GetUnearnedRevenueAmount(LeaseVO lease)
        {
            RealEstateSettingVO _realEstateSetting =
                    await GetRealEstateSetting();
            if (_realEstateSetting == null)
            {
                await GetRealEstateSetting();
            }

            // With NoUnearnedRevenue everything counts as earned at once, so nothing is deferred.
            if (_realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.NoUnearnedRevenue)
            {
                return 0;
            }

            // Leases on investment property defer nothing; their earned part is credited to the
            // owner account instead. RealEstate is dereferenced whenever a unit is set.
            if (lease.RealEstateUnit != null && lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Investment)
            {
                return 0;
            }

            // DailyRentalFee must be current before any branch multiplies it by a day count.
            CalculateDailyRentalFee(ref lease);

            // Earned days run from the start date to the last day of the start month. Example: a
            // lease starting on the 20th of a 31-day month earns 11 days. With DaysNumber 365 and
            // a daily fee of 10, the code below returns (365 - 11) × 10 = 3540.
            if (_realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.MonthlyRecognition)
            {
                var _endMonthDate = new DateTime(lease.StartDate.Year, lease.StartDate.Month, DateTime.DaysInMonth(lease.StartDate.Year, lease.StartDate.Month));
                var _startDate = new DateTime(lease.StartDate.Year, lease.StartDate.Month, lease.StartDate.Day);
                earnedDaysNumber = (_endMonthDate - _startDate).Days; 
            }
            else if (_realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.FullLeaseRecognition)
            {
                // The whole rental value is deferred and recognized later, for example through the
                // amortization that CreateLeaseAmortization builds.
                return lease.RentalValue;
            }
            else if (_realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.FinancialPeriodRecognition)
            {
                // Uses the current financial year's end, not the one containing the lease start.
                // ProcessFinancialPeriod, in contrast, uses the year of the lease start.
                var _finEndDate = await new FinancialYearDAO().GetCurrentFinancialYearEnd();
                var _leaseTotalDays = (lease.EndDate - lease.StartDate).Days;
                // Deferred days are the lease days that fall after the financial year end.
                // Example: a lease ending 100 days after the year end has 100 unearned days.
                unEarnedDaysNumber = (lease.EndDate - _finEndDate).Days;

                if (unEarnedDaysNumber <= 0)
                {
                    return 0;
                }

                // The deferral is capped at the lease's own length. Example: a lease lying
                // entirely after the year end, 60 days long, ending 90 days past the year end,
                // defers 60 days and not 90.
                if (_leaseTotalDays <= unEarnedDaysNumber)
                {
                    return lease.DailyRentalFee * _leaseTotalDays;
                }

                return lease.DailyRentalFee * unEarnedDaysNumber;
            }

            // When the lease is no longer than the earned days, nothing is deferred; otherwise the
            // remaining days are charged at the daily fee.
            if (lease.DaysNumber > earnedDaysNumber)
            {
                return lease.DailyRentalFee * (lease.DaysNumber - earnedDaysNumber);
            }

            return 0;
        }

        /// <summary>
        /// Spreads RentalValue evenly over DaysNumber. Example: 36500 over 365 days gives 100 per
        /// day. A zero or negative day count gives a fee of 0 instead of dividing by zero.
        /// </summary>
        public void CalculateDailyRentalFee(ref LeaseVO lease)
        {
            if (lease.DaysNumber <= 0)
            {
                lease.DailyRentalFee = 0;
                return;
            }

            lease.DailyRentalFee = lease.RentalValue / lease.DaysNumber;
        }

        /// <summary>
        /// Creates and saves one lease per DataTable row, reading columns by name. A row that fails
        /// to convert or validate throws out of the loop; rows already saved stay saved. The
        /// returned count is the table's row count.
        /// </summary>
        public async Task<string> ImportFromExcel(DataTable dataTable)
        {
            RealEstateUnitDAO daoRealEstateUnit = new RealEstateUnitDAO();
            CustomerSupplierDAO daoCustomerSupplier = new CustomerSupplierDAO();

            foreach (DataRow dr in dataTable.Rows)
            {
                // Each row starts from GetNewLease, so the generated code, number and installments
                // exist before the row's values overwrite them.
                var lease = await GetNewLease();
                lease.RentalValue = Convert.ToDecimal(dr["RentalValue"]);

                // An empty Insurance cell becomes 0 instead of failing Convert.ToDecimal.
                if (string.IsNullOrEmpty(Convert.ToString(dr["Insurance"])))
                {
                    lease.Insurance = 0;
                }
                else
                {
                    lease.Insurance = Convert.ToDecimal(dr["Insurance"]);
                }

                lease.Note = dr["Note"].ToString();
                // Enum.Parse accepts the enum member name, and also a numeric string, from the
                // RentalKind column.
                lease.RentalKind = (RentPriceVO.RentalKinds)Enum.Parse(typeof(RentPriceVO.RentalKinds), dr["RentalKind"].ToString());
                lease.StartDate = Convert.ToDateTime(dr["StartDate"]);
                lease.EndDate = Convert.ToDateTime(dr["EndDate"]);

                var realEstateSetting = await GetRealEstateSetting();

                // The day count follows the same rule as GetNewLease, but uses the row's own start
                // and end dates.
                if (realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.EndDateIncluded)
                {
                    lease.DaysNumber = (lease.EndDate - lease.StartDate).Days + 1;
                }
                else if (realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.EndDateNotIncluded)
                {
                    lease.DaysNumber = (lease.EndDate - lease.StartDate).Days;
                }


                // Unlike CalculateDailyRentalFee, this has no guard: a zero day count throws
                // DivideByZeroException.
                lease.DailyRentalFee = lease.RentalValue / lease.DaysNumber;
                lease.RealEstateUnit = await daoRealEstateUnit.GetRealEstateUnitByCode(dr["UnitCode"].ToString());
                lease.Tenant = await daoCustomerSupplier.GetBy(CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Sub, dr["TenantCode"].ToString());
                // The row's Code replaces the generated one; LeaseValidation swaps it for a new
                // unique code if it already exists.
                lease.Code = Convert.ToString(dr["Code"]);
                lease.ContractDate = Convert.ToDateTime(dr["ContractDate"]);
                lease.ManagementRevenueValue = Convert.ToDecimal(dr["ManagementRevenueValue"]);
                lease.OtherFee = Convert.ToDecimal(dr["OtherFee"]);
                // The status is never set here, so which vouchers, amortizations and orders
                // Persist creates depends on the status the new lease already carries.
                await Persist(lease);

            }
            return dataTable.Rows.Count + " have been imported";
        }

        /// <summary>
        /// Builds an unsaved renewal of a Finished lease that starts the day after the old end
        /// date. It keeps the old daily fee, tenant, fees, taxes and units. When
        /// checlRealEstateUnitIsAvailable is true, each unit's stored status must be Available, or
        /// a BEException is thrown. The caller must save the result.
        /// </summary>
        public async Task<LeaseVO> LeaseClone(LeaseVO lease, bool checlRealEstateUnitIsAvailable = true)
        {
            // Only Finished leases can be cloned; the BEException carries the lease code.
            if (lease.Status != LeaseVO.Statuses.Finished)
            {
                throw new BEException(lease.Code, BEException.MessageNumber.LeaseNotFinalized);
            }

            LeaseVO newLease = await GetNewLease();

            // Example: an old lease ending on the 31st gives a renewal starting on the 1st of the
            // next month.
            newLease.StartDate = lease.EndDate.AddDays(1);
            // The end date is start plus the old DaysNumber, so the new span in days equals the
            // old DaysNumber. Example: 365 gives an end date 365 days after the new start.
            newLease.EndDate = newLease.StartDate.AddDays(lease.DaysNumber);
            newLease.DaysNumber = (newLease.EndDate - newLease.StartDate).Days;
            newLease.DailyRentalFee = lease.DailyRentalFee;
            // The rental value is rebuilt from the daily fee, not copied. Example: fee 100 × 365
            // days = 36500.
            newLease.RentalValue = newLease.DailyRentalFee * newLease.DaysNumber;
            newLease.ManagementRevenueValue = lease.ManagementRevenueValue;
            newLease.Tenant = lease.Tenant;

            // Without the availability check the main unit is not copied, so the renewal keeps
            // whatever unit GetNewLease gave it.
            if (checlRealEstateUnitIsAvailable)
            {
                await checlRealEstateUnitAvailibilty(lease.RealEstateUnit);
                newLease.RealEstateUnit = lease.RealEstateUnit;
            }

            // The old IsInsuranceReturn becomes IsPreviousInsuranceReturn. CreateLeaseEntryVoucher
            // credits insurance again on a renewal only when the previous insurance was returned.
            newLease.IsPreviousInsuranceReturn = lease.IsInsuranceReturn;
            newLease.Insurance = lease.Insurance;
            newLease.OtherFee = lease.OtherFee;
            newLease.RentalKind = lease.RentalKind;
            newLease.Kind = LeaseVO.Kinds.Renew;
            newLease.IsMultiUnits = lease.IsMultiUnits;
            newLease.ManagementTaxAccount = lease.ManagementTaxAccount;
            newLease.ManagementTaxAmount = lease.ManagementTaxAmount;
            newLease.ManagementTaxPercentage = lease.ManagementTaxPercentage;
            newLease.ManagementTax = lease.ManagementTax;
            newLease.PropertyTaxAccount = lease.PropertyTaxAccount;
            newLease.PropertyTaxAmount = lease.PropertyTaxAmount;
            newLease.PropertyTaxPercentage = lease.PropertyTaxPercentage;
            newLease.PropertyTax = lease.PropertyTax;

            // Each extra unit is checked when required, then linked to the new lease through a new
            // LeaseUnitVO that points at the same unit object.
            foreach (LeaseUnitVO oldLeaseUnit in lease.LeaseUnits)
            {
                if (checlRealEstateUnitIsAvailable)
                {
                    await checlRealEstateUnitAvailibilty(oldLeaseUnit.Unit);
                }

                LeaseUnitVO leaseUnit = new LeaseUnitVO()
                {
                    LeaseParent = newLease,
                    Unit = oldLeaseUnit.Unit
                };
                newLease.LeaseUnits.Add(leaseUnit);
            }

            return newLease;
        }

        /// <summary>
        /// Reads the unit's stored status through the DAO and throws RealEstateUnitIsNotAvailable,
        /// with the unit name, for anything other than Available.
        /// </summary>
        private async Task checlRealEstateUnitAvailibilty(RealEstateUnitVO realEstateUnit)
        {
            if (await _dao.getRealEstateUnitStatus(realEstateUnit) != RealEstateUnitVO.Statuses.Available)
            {
                throw new BEException(realEstateUnit.Name, BEException.MessageNumber.RealEstateUnitIsNotAvailable);
            }
        }

        /// <summary>
        /// Saves a lease together with everything derived from it. Validation comes first, because
        /// it can change the code, number, vouchers and installments. Then come the entry voucher,
        /// the checkout voucher if one is needed, the amortizations, the unit statuses and the
        /// orders. Creation tracking and the merge follow, and files are saved last because they
        /// need the lease Id. An exception in any step stops the save, but records already
        /// persisted by earlier steps stay saved.
        /// </summary>
        public async Task<string> Persist(LeaseVO lease)
        {
            RealEstateSettingVO realEstateSetting = await _daoRealEstateSetting.GetRealEstateSetting();

            // Validation throws on missing unit, tenant or accounts, and on units that are not
            // available, before any voucher or order is written.
            await LeaseValidation(lease);

            // Returns at once unless the lease is Running and not of type Invoice.
            await CreateLeaseEntryVoucher(lease);
            // A checkout voucher is built only for a Finished lease without a saved one, so saving
            // a finished lease again does not rebuild a stored checkout voucher.
            if (lease.Status == LeaseVO.Statuses.Finished)
            {
                if (lease.EntryVoucherCheckOut == null || lease.EntryVoucherCheckOut.Id == Guid.Empty)
                {
                    await CreateCheckOutEntryVoucher(lease, realEstateSetting);

                }

            }

            // Both amortization steps receive the setting read at the top, so they work from the
            // same snapshot.
            await CreateLeaseAmortization(lease, realEstateSetting);
            await CreateManagementRevenue(lease, realEstateSetting);
            // Unit statuses are set from the final lease status just before the orders are built
            // and the lease is merged.
            lease = await SetLeaseUnitTo(lease);
            await createOrderRequest(lease, realEstateSetting);
            await createOrder(lease, realEstateSetting);

            // Running Initialize before Finalize guarantees a start time, so a lease without an Id
            // always gets its end time stamped here.
            InitializeCreationTracking(lease);
            FinalizeCreationTracking(lease);
            // A null installment list, which LeaseValidation produces when it is empty, becomes an
            // empty list before the merge.
            if (lease.InstallmentList == null)
            {
                lease.InstallmentList = new List<InstallmentVO>();
            }

            // On the web platform, a tenant that was never stored is saved first, and only for a
            // lease that is itself new.
            if (UserSessionManager.RuntimePlatform == RuntimePlatforms.Web && lease.Tenant != null && lease.Tenant.Id == Guid.Empty && lease.Id == Guid.Empty)
            {
                await new CustomerSupplierBE().Persist(lease.Tenant, true);
            }

            // The merge message is what Persist returns to its callers.
            string msg = await _dao.MergeAsync(lease);

            // Runs after the merge, so filesPersist can give the files the Id of a lease saved for
            // the first time.
            await filesPersist(lease);
            return msg;
        }

        /// <summary>
        /// Builds and saves a sale order request once per lease. It skips the POS invoice flow,
        /// leases that are not Running, free-rent leases, and leases that already have a request.
        /// If every built line lacks an item, the request is dropped.
        /// </summary>
        private async Task createOrderRequest(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            // Under the POS invoice flow createOrder handles invoicing, so no request is made.
            if (realEstateSetting.InvoiceFlow == RealEstateSettingVO.InvoiceFlows.UsePosInvoiceGenerated)
            {
                return;
            }

            if (lease.Status != LeaseVO.Statuses.Running)
            {
                return;
            }

            if (lease.LeaseType == LeaseVO.LeaseTypes.FreeRent)
            {
                return;
            }

            // An existing OrderRequest is never rebuilt, so later changes to the amounts do not
            // reach it.
            if (lease.OrderRequest != null)
            {
                return;
            }

            await createRequestItems(lease, realEstateSetting);
            // Lines without an item are removed before counting; an empty request is cleared
            // rather than saved.
            lease.OrderRequest.OrderItems = lease.OrderRequest.OrderItems.Where(o => o.Item != null).ToList();
            if (lease.OrderRequest.OrderItems.Count == 0)
            {
                lease.OrderRequest = null;
                return;
            }

            lease.OrderRequest.CustomerSupplier = lease.Tenant;
            // The client account is the tenant's account, falling back to the tenant parent's
            // account; with neither a tenant account nor a parent, this throws.
            lease.OrderRequest.AccountClient = lease.Tenant.Account;
            if (lease.OrderRequest.AccountClient == null)
            {

                lease.OrderRequest.AccountClient = lease.OrderRequest.CustomerSupplier.Parent.Account;
            }

            lease.OrderRequest.Note = lease.EntryVoucherNote;
            // The request is validated by OrderBE before it is saved.
            if (lease.OrderRequest != null && lease.OrderRequest.OrderItems.Count > 0)
            {
                OrderBE orderBE = new OrderBE();

                await orderBE.orderValidation(lease.OrderRequest);
                await orderBE.Persist(lease.OrderRequest);
            }
            else
            {
                lease.OrderRequest = null;
            }
        }

        /// <summary>
        /// Creates a new sale order from the setting's RequestProperty and adds one line, at
        /// quantity 1 in the item's main unit, for each positive amount. A positive
        /// EarnedRevenueAmount adds two lines, one for the owner item and one for the revenue item,
        /// each priced at the full earned amount. Any needed item missing on the real estate throws
        /// FieldIsNull with its label.
        /// </summary>
        private async Task createRequestItems(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            OrderBE OrderBE = new OrderBE();
            var orderProperty = realEstateSetting.RequestProperty;
            if (orderProperty == null)
            {
                return;
            }


            ItemUnitDAO daoItemUnit = new ItemUnitDAO();


            // The setting's request property decides the order's numbering and defaults; a null
            // property returned earlier without creating an order.
            lease.OrderRequest = await OrderBE.GetNewOrder(orderProperty, OrderVO.OrderTypes.Sale);
            OrderItemVO orderItem;


            // Every line gets the store from the request property and the main unit from
            // ItemUnitDAO.
            if (lease.EarnedRevenueAmount > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.PropertyOwnerItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Property Owner Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.EarnedRevenueAmount;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                lease.OrderRequest.OrderItems.Add(orderItem);
            }

            if (lease.EarnedRevenueAmount > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.PropertyRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Property Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.EarnedRevenueAmount;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                lease.OrderRequest.OrderItems.Add(orderItem);
            }

            // Unearned revenue becomes its own line, priced at UnearnedRevenueAmount.
            if (lease.UnearnedRevenueAmount > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.UnearnedRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Unearned Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.UnearnedRevenueAmount;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                lease.OrderRequest.OrderItems.Add(orderItem);
            }

            if (lease.ManagementRevenueValue > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.ManagementRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Management Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.ManagementRevenueValue;
                orderItem.Quantity = 1;
                orderItem.Store = orderProperty.Store;
                lease.OrderRequest.OrderItems.Add(orderItem);
            }

            if (lease.OtherFee > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.OtherRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Other Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.OtherFee;
                orderItem.Quantity = 1;
                orderItem.Store = orderProperty.Store;
                lease.OrderRequest.OrderItems.Add(orderItem);
            }
        }

        /// <summary>
        /// Builds the sale order for a Running, non-free lease unless the flow uses
        /// request-generated invoices. Under the POS flow, a lease that already has both orders and
        /// invoices is left alone, so an order that has been invoiced is not rebuilt.
        /// </summary>
        private async Task createOrder(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            // Under the request flow, createOrderRequest does the work, so no order is made here.
            if (realEstateSetting.InvoiceFlow == RealEstateSettingVO.InvoiceFlows.UseRequestInvoiceGenerated)
            {
                return;
            }

            if (lease.Status != LeaseVO.Statuses.Running)
            {
                return;
            }

            if (lease.LeaseType == LeaseVO.LeaseTypes.FreeRent)
            {
                return;
            }

            if (realEstateSetting.InvoiceFlow == RealEstateSettingVO.InvoiceFlows.UseRequestInvoiceGenerated && lease.LeaseOrders != null && lease.LeaseOrders.Count > 0)
            {
                return;
            }

            // Under the POS flow, an order is rebuilt only while no invoice exists for the lease.
            if (realEstateSetting.InvoiceFlow == RealEstateSettingVO.InvoiceFlows.UsePosInvoiceGenerated && lease.LeaseOrders != null && lease.LeaseOrders.Count > 0 && lease.LeaseInvoices != null && lease.LeaseInvoices.Count > 0)
            {
                return;
            }

            await createOrderItems(lease, realEstateSetting);
        }

        /// <summary>
        /// Fills one sale order with a line for each positive amount and chooses a tax for each
        /// taxable item. It then validates and saves the order through OrderBE and links a new
        /// order to the lease. If no line was added, it throws NoOrders, so a Running lease with an
        /// order property but all amounts zero cannot be saved. A null OrderProperty skips
        /// everything.
        /// </summary>
        private async Task createOrderItems(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            OrderBE OrderBE = new OrderBE();
            var orderProperty = realEstateSetting.OrderProperty;
            if (orderProperty == null)
            {
                return;
            }


            ItemUnitDAO daoItemUnit = new ItemUnitDAO();

            OrderVO order;
            // Under the POS flow the first existing order is reused: its lines are cleared and
            // rebuilt, so it keeps its identity and amounts follow the lease.
            if (realEstateSetting.InvoiceFlow == RealEstateSettingVO.InvoiceFlows.UsePosInvoiceGenerated && lease.LeaseOrders != null && lease.LeaseOrders.Count > 0)
            {
                lease.LeaseOrders[0].LeaseOrder.OrderItems.Clear();
                order = lease.LeaseOrders[0].LeaseOrder;
            }
            else
            {
                order = await OrderBE.GetNewOrder(orderProperty, OrderVO.OrderTypes.Sale);
            }




            OrderItemVO orderItem;
            // Investment property bills the earned part to the owner item. Its tax comes from the
            // item's own SaleTax and may be missing. Rental property uses the revenue item, and
            // composite property gets no earned line here.
            if (lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Investment && lease.EarnedRevenueAmount > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.PropertyOwnerItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Property Owner Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.EarnedRevenueAmount;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                if (orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    orderItem.Tax = orderItem.Item.SaleTax;
                    if (orderItem.Tax != null)
                    {
                        orderItem.PercentageTax = orderItem.Tax.PercentageTax;
                    }
                }

                order.OrderItems.Add(orderItem);
            }
            else if (lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Rental && lease.EarnedRevenueAmount > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.PropertyRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Property Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.EarnedRevenueAmount;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                // For rental property, a taxed unit type takes the property sale tax and any other
                // unit type takes the exempt tax. A missing tax on a taxable item throws
                // FieldIsNull with the real estate's code and name.
                if (orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    if (lease.RealEstateUnit.UnitType.TaxKind == RealEstateTemplateVO.TaxKinds.Taxed)
                    {
                        orderItem.Tax = lease.RealEstateUnit.RealEstate.PropertySaleTaxItem;
                    }
                    else
                    {
                        orderItem.Tax = lease.RealEstateUnit.RealEstate.ExemptItem;
                    }



                    if (orderItem.Tax == null)
                    {
                        throw new BEException(lease.RealEstateUnit.RealEstate.Code + ", " + lease.RealEstateUnit.RealEstate.Name + " Property Tax", BEException.MessageNumber.FieldIsNull);
                    }

                    orderItem.PercentageTax = orderItem.Tax.PercentageTax;
                }

                order.OrderItems.Add(orderItem);
            }

            // The unearned line follows the same tax choice by unit type as the rental earned
            // line, whatever the property kind.
            if (lease.UnearnedRevenueAmount > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.UnearnedRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Unearned Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.UnearnedRevenueAmount;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                if (orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    if (lease.RealEstateUnit.UnitType.TaxKind == RealEstateTemplateVO.TaxKinds.Taxed)
                    {
                        orderItem.Tax = lease.RealEstateUnit.RealEstate.PropertySaleTaxItem;
                    }
                    else
                    {
                        orderItem.Tax = lease.RealEstateUnit.RealEstate.ExemptItem;
                    }

                    if (orderItem.Tax == null)
                    {
                        throw new BEException(lease.RealEstateUnit.RealEstate.Code + ", " + lease.RealEstateUnit.RealEstate.Name + " Property Tax", BEException.MessageNumber.FieldIsNull);
                    }

                    orderItem.PercentageTax = orderItem.Tax.PercentageTax;
                }

                order.OrderItems.Add(orderItem);
            }

            // Management revenue on a taxable item must have ManagementSaleTaxItem on the real
            // estate, or FieldIsNull is thrown.
            if (lease.ManagementRevenueValue > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.ManagementRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Management Revenue Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.ManagementRevenueValue;
                orderItem.Quantity = 1;
                orderItem.Store = orderProperty.Store;
                if (orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable && orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    orderItem.Tax = lease.RealEstateUnit.RealEstate.ManagementSaleTaxItem;
                    if (orderItem.Tax == null)
                    {
                        throw new BEException(lease.RealEstateUnit.RealEstate.Code + ", " + lease.RealEstateUnit.RealEstate.Name + " Management Tax", BEException.MessageNumber.FieldIsNull);
                    }

                    orderItem.PercentageTax = orderItem.Tax.PercentageTax;
                }

                order.OrderItems.Add(orderItem);
            }

            // Insurance takes the tax from its item's SaleTax; when that is missing, the line goes
            // out with no tax.
            if (lease.Insurance > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.TenantInsuranceItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Insurance Item", BEException.MessageNumber.FieldIsNull);
                }
                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.Insurance;
                orderItem.Store = orderProperty.Store;
                orderItem.Quantity = 1;
                if (orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    orderItem.Tax = orderItem.Item.SaleTax;
                    if (orderItem.Tax != null)
                    {
                        orderItem.PercentageTax = orderItem.Tax.PercentageTax;
                    }
                }

                order.OrderItems.Add(orderItem);
            }

            // Other fees on a taxable item also use ManagementSaleTaxItem, which is required here
            // as well.
            if (lease.OtherFee > 0)
            {
                orderItem = new OrderItemVO();

                orderItem.Item = lease.RealEstateUnit.RealEstate.OtherRevenueItem;
                if (orderItem.Item == null)
                {
                    throw new BEException("Other Revenue Item", BEException.MessageNumber.FieldIsNull);
                }

                orderItem.Unit = await daoItemUnit.GetMainUnit(orderItem.Item);
                orderItem.MainUnit = orderItem.Unit;
                orderItem.ItemPrice = lease.OtherFee;
                orderItem.Quantity = 1;
                orderItem.Store = orderProperty.Store;
                // The tax percentage is copied from the chosen tax onto the line so the order can
                // compute it.
                if (orderItem.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    orderItem.Tax = lease.RealEstateUnit.RealEstate.ManagementSaleTaxItem;

                    if (orderItem.Tax == null)
                    {
                        throw new BEException(lease.RealEstateUnit.RealEstate.Code + ", " + lease.RealEstateUnit.RealEstate.Name + " Management Tax", BEException.MessageNumber.FieldIsNull);
                    }

                    orderItem.PercentageTax = orderItem.Tax.PercentageTax;
                }

                order.OrderItems.Add(orderItem);
            }

            // The client account falls back to the tenant parent's account, as in
            // createOrderRequest.
            order.CustomerSupplier = lease.Tenant;
            order.AccountClient = lease.Tenant.Account;
            if (order.AccountClient == null)
            {

                order.AccountClient = order.CustomerSupplier.Parent.Account;
            }

            order.Note = lease.EntryVoucherNote;
            // Only an order with lines is validated and saved.
            if (order != null && order.OrderItems.Count > 0)
            {
                await OrderBE.orderValidation(order);
                await OrderBE.Persist(order);
                // A LeaseOrderVO link is added only when the order still has an empty Id after
                // OrderBE.Persist. A reused order that already has an Id is not linked again.
                if (order.Id == Guid.Empty)
                {
                    LeaseOrderVO leaseOrder = new LeaseOrderVO();
                    leaseOrder.LeaseOrder = order;
                    leaseOrder.LeaseParent = lease;
                    if (lease.LeaseOrders == null)
                    {
                        lease.LeaseOrders = new List<LeaseOrderVO>();
                    }

                    lease.LeaseOrders.Add(leaseOrder);
                }
            }

            // An order left with no lines throws NoOrders, which stops the whole Persist.
            if (order != null && order.OrderItems.Count == 0)
            {
                throw new BEException("Order Items", BEException.MessageNumber.NoOrders);
            }
        }



        /// <summary>
        /// Gives each attached file the lease Id as OwnerId and merges the files. Persist calls
        /// this right after MergeAsync, with no other save in between.
        /// </summary>
        private async Task filesPersist(LeaseVO lease)
        {
            // When the lease object still has no Id after the merge, the Id is taken from the
            // static AuditableListener.entityId.
            if (lease.Id == Guid.Empty)
            {
                lease.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
            }

            if (lease.Files == null || lease.Files.Count == 0)
            {
                return;
            }

            // Files are linked by OwnerId and not through a navigation property, so the Id must be
            // set before MergeList.
            foreach (var file in lease.Files)
            {
                file.OwnerId = lease.Id;
            }

            await _dao.MergeList(lease.Files);
        }


        public void ResetLeaseSetting()
        {
        }
        /// <summary>
        /// Splits the checkout balance into earned and unearned parts according to
        /// UnearnedRevenueKind. Financial-period recognition and the non-month-end monthly/full
        /// split make the two parts add up to BalanceCheckOut. Other kinds leave both parts as
        /// passed in.
        /// </summary>
        private async Task<(decimal unearnedBalance, decimal earnedBalance)> CalcDebitCheckout(decimal unearnedBalance, decimal earnedBalance, LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            // Without unearned revenue, the whole balance is earned.
            if (realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.NoUnearnedRevenue)
            {
                earnedBalance = lease.BalanceCheckOut;
                return (unearnedBalance, earnedBalance);
            }

            // A missing checkout date defaults to the lease end date; the value stays on the lease
            // and is saved with it.
            if (!lease.CheckOutDate.HasValue)
            {
                lease.CheckOutDate = lease.EndDate;
            }

            // daysLeft is worked out here, but the financial-period branch recomputes its own day
            // count.
            DateTime lastDayCheckOutDate = GetLastDayOfMonth(lease.CheckOutDate.Value);
            int daysLeft = CalculateDaysLeft(lease, lastDayCheckOutDate);
            // ProcessFinancialPeriod returns (earned, unearned), and the deconstruction below
            // keeps that order while this method returns (unearned, earned).
            if (realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.FinancialPeriodRecognition)
            {
                (earnedBalance, unearnedBalance) = await ProcessFinancialPeriod(earnedBalance, unearnedBalance, lease, daysLeft);
            }
            else if (realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.MonthlyRecognition || realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.FullLeaseRecognition)
            {
                // Both monthly and full-lease recognition use the same split, driven by daysLeft.
                ProcessMonthlyOrFullPeriod(ref unearnedBalance, ref earnedBalance, lease, realEstateSetting, daysLeft);
            }

            return (unearnedBalance, earnedBalance);
        }

        /// <summary>
        /// Example: any date in a 30-day month gives the 30th of that month.
        /// </summary>
        private DateTime GetLastDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        /// <summary>
        /// When the lease ends before the last day of the checkout month, counts the days from
        /// checkout to the lease end; otherwise counts the days left in the checkout month after
        /// the checkout day. Example: checkout on the 10th of a 30-day month, with the lease ending
        /// later, gives 20. With the lease ending on the 25th of that month, it gives 15.
        /// </summary>
        private int CalculateDaysLeft(LeaseVO lease, DateTime lastDayCheckOutDate)
        {
            return lease.EndDate.Date < lastDayCheckOutDate
                ? (lease.EndDate - lease.CheckOutDate.Value).Days
                : (DateTime.DaysInMonth(lease.CheckOutDate.Value.Year, lease.CheckOutDate.Value.Month) - lease.CheckOutDate.Value.Day);
        }

        /// <summary>
        /// Splits the checkout balance at the end of the financial year that contains the lease
        /// start. Days up to that year end are earned at the daily fee, and the rest of the balance
        /// is unearned. A checkout after that year end makes the whole balance earned.
        /// </summary>
        private async Task<(decimal earnedBalance, decimal unearnedBalance)> ProcessFinancialPeriod(decimal earnedBalance, decimal unearnedBalance, LeaseVO lease, int daysLeft)
        {
            var financeEndOfMonthDate = await new FinancialYearDAO().GetLeaseFinancialYearEnd(lease.StartDate);
            // The daysLeft passed in is replaced by the days from checkout to that year end.
            daysLeft = (financeEndOfMonthDate - lease.CheckOutDate.Value).Days;

            // Example: fee 100, year end 40 days after checkout, balance 10000 gives earned 4000
            // and unearned 6000. A checkout past the year end gives earned 10000 and unearned 0.
            if (daysLeft < 0)
            {
                earnedBalance = lease.BalanceCheckOut;
                unearnedBalance = 0;
            }
            else
            {
                earnedBalance = lease.DailyRentalFee * daysLeft;
                unearnedBalance = lease.BalanceCheckOut - earnedBalance;
            }

            return (earnedBalance, unearnedBalance);
        }

        /// <summary>
        /// With MonthEndUnearnedRecognition, any days left make the whole balance unearned and
        /// leave the earned value as passed in. No days left sets earned to the fee times daysLeft.
        /// Without it, the balance is split at the daily fee. Example: fee 100, 20 days left,
        /// balance 5000 gives earned 2000 and unearned 3000.
        /// </summary>
        private void ProcessMonthlyOrFullPeriod(ref decimal unearnedBalance, ref decimal earnedBalance, LeaseVO lease, RealEstateSettingVO realEstateSetting, int daysLeft)
        {
            // The monthly setting decides whether the balance waits for month end or is split by
            // days.
            if (realEstateSetting.MonthEndUnearnedRecognition)
            {
                if (daysLeft > 0)
                {
                    unearnedBalance = lease.BalanceCheckOut;
                }
                else
                {
                    earnedBalance = lease.DailyRentalFee * daysLeft;
                }
            }
            else
            {
                // Unearned is the remainder, so the two parts always add up to BalanceCheckOut in
                // this branch.
                earnedBalance = lease.DailyRentalFee * daysLeft;
                unearnedBalance = lease.BalanceCheckOut - earnedBalance;
            }
        }

        /// <summary>
        /// Builds and saves the double-entry checkout voucher for a finished lease. It posts other
        /// charges, insurance return, discount, the remaining balance split into earned and
        /// unearned, and tax refunds. Lines that end up zero are dropped, and a voucher with no
        /// lines is unposted and detached instead of saved.
        /// </summary>
        private async Task CreateCheckOutEntryVoucher(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            // An in-progress lease has nothing to settle.
            if (lease.Status == LeaseVO.Statuses.Inprogress)
            {
                return;
            }
            RealEstateSettingVO _realEstateSetting = await GetRealEstateSetting();

            VoucherBE voucherBE = new VoucherBE();

            // A new checkout voucher takes the checkout voucher property, then the general entry
            // voucher property, then the default entry voucher property.
            if (lease.EntryVoucherCheckOut == null)
            {
                var prop = new VoucherPropertiesVO();
                prop = (await _daoRealEstateSetting.GetRealEstateSetting()).EntryVoucherPropertyCheckOut;
                if (prop == null)
                {
                    prop = (await _daoRealEstateSetting.GetRealEstateSetting()).EntryVoucherProperty;
                }

                if (prop == null)
                {
                    prop = await new VoucherPropertiesDAO().GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucher);
                }
                lease.EntryVoucherCheckOut = await voucherBE.GetNewVoucher(VoucherVO.VoucherKinds.EntryVoucher, prop);
            }
            else if (lease.EntryVoucherCheckOut.LocalTotal > 0 && lease.EntryVoucherCheckOut.LocalTotal == lease.BalanceCheckOut)
            {
                // An unsaved voucher whose total already equals the checkout balance keeps only
                // its lines that have an Id and is not rebuilt; Persist only calls this for
                // checkout vouchers without an Id.
                lease.EntryVoucherCheckOut.VoucherItems =
                                    lease.EntryVoucherCheckOut.VoucherItems
                                        .Where(o => o.Id != Guid.Empty)
                                        .ToList();

                return;
            }

            // Every other path rebuilds the lines from scratch, so edits to the lease amounts
            // replace the old lines.
            lease.EntryVoucherCheckOut.VoucherItems.Clear();

            lease.EntryVoucherCheckOut.Note = lease.CheckOutNote;
            lease.EntryVoucherCheckOut.SpecialNumber = lease.Code;


            VoucherItemVO voucherItem = new VoucherItemVO();

            // Other charges debit the tenant and credit the other-fee account with the same
            // amount.
            if (lease.CheckOuOtherCharge > 0)
            {
                voucherItem.Account = lease.TenantAccount;
                voucherItem.CustomerSupplier = lease.Tenant;
                voucherItem.InputDebit = lease.CheckOuOtherCharge;
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);


                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.OtherFeeAccount;
                voucherItem.InputCredit = lease.CheckOuOtherCharge;
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);
            }

            // Returned insurance debits the insurance account and credits the tenant.
            if (lease.IsInsuranceReturn)
            {
                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.InsuranceAccount;
                voucherItem.InputDebit = lease.InsuranceReturn;
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.TenantAccount;
                voucherItem.CustomerSupplier = lease.Tenant;
                voucherItem.InputCredit = lease.InsuranceReturn;
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);
            }

            // The discount debits the revenue or owner account chosen by getRevenueOrOwnerAccount
            // and credits the tenant. A zero discount leaves both lines at zero, and the filter
            // below removes them.
            voucherItem = new VoucherItemVO();

            var account = getRevenueOrOwnerAccount(lease);

            voucherItem.Account = account.Key;
            voucherItem.CustomerSupplier = account.Value;

            voucherItem.InputDebit = lease.Discount;
            voucherItem.Note = lease.CheckOutNote;
            lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

            voucherItem = new VoucherItemVO();
            voucherItem.Account = lease.TenantAccount;
            voucherItem.CustomerSupplier = lease.Tenant;
            voucherItem.InputCredit = lease.Discount;
            voucherItem.Note = lease.CheckOutNote;
            lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

            // Balances within plus or minus CheckoutAdjustment post no balance lines. Example: an
            // adjustment of 5 ignores a balance of 3 but posts one of 100.
            if (lease.BalanceCheckOut > _realEstateSetting.CheckoutAdjustment)
            {
                decimal unearnedBalance = 0;
                decimal earnedBalance = 0;

                (unearnedBalance, earnedBalance) = await CalcDebitCheckout(unearnedBalance, earnedBalance, lease, realEstateSetting);

                voucherItem = new VoucherItemVO();
                // A positive unearned part is debited to the unearned account; zero or negative
                // goes to the credit side.
                voucherItem.Account = lease.UnearnedRevenue;

                if (unearnedBalance > 0)
                {
                    voucherItem.InputDebit = Math.Abs(unearnedBalance);
                }
                else
                {
                    voucherItem.InputCredit = Math.Abs(unearnedBalance);
                }
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

                // The earned part is debited to the revenue or owner account, and the tenant is
                // credited the full balance. When the parts add up to the balance, the voucher
                // stays balanced.
                voucherItem = new VoucherItemVO();
                account = getRevenueOrOwnerAccount(lease);
                voucherItem.Account = account.Key;
                voucherItem.CustomerSupplier = account.Value;
                voucherItem.InputDebit = Math.Abs(earnedBalance);
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);


                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.TenantAccount;
                voucherItem.CustomerSupplier = lease.Tenant;
                voucherItem.InputCredit = Math.Abs(lease.BalanceCheckOut);
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

            }
            else if (lease.BalanceCheckOut < -_realEstateSetting.CheckoutAdjustment)
            {
                // A negative balance beyond the tolerance is reversed: the tenant is debited and
                // the revenue or owner account credited with its absolute value.
                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.TenantAccount;
                voucherItem.CustomerSupplier = lease.Tenant;
                voucherItem.InputDebit = Math.Abs(lease.BalanceCheckOut);
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);
                voucherItem = new VoucherItemVO();

                account = getRevenueOrOwnerAccount(lease);

                voucherItem.Account = account.Key;
                voucherItem.CustomerSupplier = account.Value;
                voucherItem.InputCredit = Math.Abs(lease.BalanceCheckOut);
                voucherItem.Note = lease.CheckOutNote;
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);
            }


            // Each tax refund posts two lines whose side depends on the refund's sign. A positive
            // refund debits the tax account and credits the tenant; a negative one does the
            // opposite. A zero refund leaves both lines empty, and the filter removes them.
            if (lease.IsTaxRefund)
            {
                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.PropertyTaxAccount;
                voucherItem.Note = lease.CheckOutNote;
                if (lease.PropertyTaxRefund > 0)
                {
                    voucherItem.InputDebit = lease.PropertyTaxRefund;
                }
                else if (lease.PropertyTaxRefund < 0)
                {
                    voucherItem.InputCredit = Math.Abs(lease.PropertyTaxRefund);
                }

                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.TenantAccount;
                voucherItem.CustomerSupplier = lease.Tenant;
                voucherItem.Note = lease.CheckOutNote;

                if (lease.PropertyTaxRefund > 0)
                {

                    voucherItem.InputCredit = lease.PropertyTaxRefund;

                }
                else if (lease.PropertyTaxRefund < 0)
                {
                    voucherItem.InputDebit = Math.Abs(lease.PropertyTaxRefund);
                }
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.ManagementTaxAccount;
                voucherItem.Note = lease.CheckOutNote;
                if (lease.ManagementTaxRefund > 0)
                {
                    voucherItem.InputDebit = Math.Abs(lease.ManagementTaxRefund);
                }
                else if (lease.ManagementTaxRefund < 0)
                {
                    voucherItem.InputCredit = Math.Abs(lease.ManagementTaxRefund);
                }

                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.TenantAccount;
                voucherItem.CustomerSupplier = lease.Tenant;
                voucherItem.Note = lease.CheckOutNote;
                if (lease.ManagementTaxRefund > 0)
                {
                    voucherItem.InputCredit = Math.Abs(lease.ManagementTaxRefund);
                }
                else if (lease.ManagementTaxRefund < 0)
                {
                    voucherItem.InputDebit = Math.Abs(lease.ManagementTaxRefund);
                }
                lease.EntryVoucherCheckOut.VoucherItems.Add(voucherItem);

            }

            // IsCascadeSave is set so the voucher's lines are saved with it.
            lease.EntryVoucherCheckOut.IsCascadeSave = true;
            // Lines whose debit plus credit is not positive are removed, which drops the zero
            // lines built above.
            lease.EntryVoucherCheckOut.VoucherItems =
                lease.EntryVoucherCheckOut.VoucherItems.Where(o => o.InputCredit + o.InputDebit > 0).ToList();
            // An empty voucher is unposted and unlinked in both directions, so the lease no longer
            // points to it.
            if (lease.EntryVoucherCheckOut.VoucherItems.Count == 0)
            {
                await voucherBE.voucherUnpost(lease.EntryVoucherCheckOut);

                lease.EntryVoucherCheckOut.Lease = null;
                lease.EntryVoucherCheckOut = null;

                return;
            }
            // Saved through VoucherBE before Persist merges the lease.
            await voucherBE.PersistVoucher(lease.EntryVoucherCheckOut);

        }


        /// <summary>
        /// When DistributeUnearnedRevenue is on, gives a Running lease with unearned revenue one
        /// amortization under a per-property parent, creating the parent the first time. When the
        /// lease is Finished, the existing amortization is stopped at the checkout date. An
        /// amortization that already exists on a running lease is left as it is.
        /// </summary>
        async Task CreateLeaseAmortization(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            // With distribution off, no amortization is created or stopped.
            if (!realEstateSetting.DistributeUnearnedRevenue)
            {
                return;
            }

            AmortizationBE beAmortization = new AmortizationBE();

            var amortizationParent = new AmortizationVO();

            if (lease.Status == LeaseVO.Statuses.Running && lease.UnearnedRevenueAmount != 0)
            {
                if (lease.Amortization == null)
                {
                    if (lease.Amortization == null)
                    {
                        // Amortizations are grouped under one parent per real estate, looked up by
                        // the real estate's Id.
                        amortizationParent = await beAmortization.GetAmortizationByRealEstateId(lease.RealEstateUnit.RealEstate.Id);
                    }
                    else
                    {
                        amortizationParent = lease.Amortization.Parent;
                    }


                    // A missing parent is created as a Main node named after the real estate,
                    // saved, then read back by code so the child links to the stored parent.
                    if (amortizationParent == null)
                    {
                        amortizationParent = await beAmortization.GetNewAmortization(null);
                        amortizationParent.LocalName = lease.RealEstateUnit.RealEstate.LocalName;
                        amortizationParent.EnglishName = lease.RealEstateUnit.RealEstate.EnglishName;
                        amortizationParent.NodeType = AmortizationVO.NodeTypes.Main;
                        amortizationParent.RealEstate = lease.RealEstateUnit.RealEstate;
                        await beAmortization.Persist(amortizationParent);
                        amortizationParent = await beAmortization.GetAmortizationBy(amortizationParent.Code);
                    }

                    // The child amortization belongs to the lease and is named after the lease
                    // code and the unit.
                    lease.Amortization = await beAmortization.GetNewAmortization(amortizationParent);
                    lease.Amortization.LocalName = "lease Code " + lease.Code + " / Unit " + lease.RealEstateUnit.LocalName;
                    lease.Amortization.EnglishName = "lease Code " + lease.Code + " / Unit " + lease.RealEstateUnit.EnglishName;
                    // Amount is the full rental value and the earned part counts as already
                    // depreciated, so only the unearned part is spread. Example: rental 12000 with
                    // 1000 earned leaves 11000 to spread.
                    lease.Amortization.Amount = lease.RentalValue;
                    lease.Amortization.PreviousdepreciatedAmount = lease.EarnedRevenueAmount;
                    lease.Amortization.StartingDate = lease.StartDate;
                    lease.Amortization.DepreciateToDate = lease.EndDate;
                    // The first depreciation date follows the unearned-revenue kind; see
                    // getLeaseUnearnedDate.
                    lease.Amortization.FirstDepreciation = await getLeaseUnearnedDate(lease, realEstateSetting);
                    lease.Amortization.AccountDebit = lease.UnearnedRevenue;
                    lease.Amortization.AccountCredit = lease.PropertyRevenue;
                    if (realEstateSetting.CostCenterCalculating == RealEstateSettingVO.CostCenterCalculatings.Unit)
                    {
                        lease.Amortization.CostCenterCredit = lease.RealEstateUnit.CostCenter;
                    }

                    lease.Amortization.Lease = lease;
                    lease.Amortization = lease.Amortization;
                    // PrePersist is used here, not Persist; the lease merge in Persist follows.
                    await beAmortization.PrePersist(lease.Amortization);
                }

            }



            else if (lease.Status == LeaseVO.Statuses.Finished && lease.UnearnedRevenueAmount != 0 && lease.Amortization != null)
            {
                // The amortization stops on the checkout date; the cast throws
                // InvalidOperationException if a finished lease has no CheckOutDate.
                lease.Amortization.IsStopped = true;
                lease.Amortization.StoppedDate = (DateTime)lease.CheckOutDate;
                await beAmortization.PrePersist(lease.Amortization);
            }
        }


        /// <summary>
        /// Like CreateLeaseAmortization, but for management revenue. It creates an amortization of
        /// ManagementRevenueValue over the lease term when DistributeManagementRevenue is on and
        /// the lease is Running, and stops it when the lease is Finished.
        /// </summary>
        async Task CreateManagementRevenue(LeaseVO lease, RealEstateSettingVO realEstateSetting)

        {
            // With distribution off, management revenue is neither created nor stopped.
            if (!realEstateSetting.DistributeManagementRevenue)
            {
                return;
            }

            AmortizationBE beAmortization = new AmortizationBE();

            var amortizationParent = new AmortizationVO();

            // Only a Running lease with non-zero management revenue and no management amortization
            // gets a new one.
            if (lease.Status == LeaseVO.Statuses.Running && lease.ManagementRevenueValue != 0)
            {
                if (lease.ManagementRevenueAmortization == null)
                {
                    if (lease.ManagementRevenueAmortization == null)
                    {
                        amortizationParent = await beAmortization.GetAmortizationByRealEstateId(lease.RealEstateUnit.RealEstate.Id);
                    }
                    else
                    {
                        amortizationParent = lease.ManagementRevenueAmortization.Parent;
                    }

                    if (amortizationParent == null)
                    {
                        amortizationParent = await beAmortization.GetNewAmortization(null);
                        amortizationParent.LocalName = lease.RealEstateUnit.RealEstate.LocalName;
                        amortizationParent.EnglishName = lease.RealEstateUnit.RealEstate.EnglishName;

                        amortizationParent.NodeType = AmortizationVO.NodeTypes.Main;
                        amortizationParent.RealEstate = lease.RealEstateUnit.RealEstate;
                        await beAmortization.Persist(amortizationParent);
                        amortizationParent = await beAmortization.GetAmortizationBy(amortizationParent.Code);
                    }

                    // When the lease amortization was just built and not yet saved, this one takes
                    // the next number and the same code with "1" appended. Example: code "105"
                    // gives "1051". It does not ask GetNewAmortization for a number.
                    if (lease.Amortization != null && lease.Amortization.Id == Guid.Empty)
                    {
                        lease.ManagementRevenueAmortization = new AmortizationVO
                        {
                            Number = lease.Amortization.Number + 1,
                            Code = lease.Amortization.Code + 1.ToString(),
                            Parent = amortizationParent,
                        };
                    }
                    else
                    {
                        lease.ManagementRevenueAmortization = await beAmortization.GetNewAmortization(amortizationParent);
                    }

                    lease.ManagementRevenueAmortization.LocalName = $"lease Code {lease.Code} / Unit {lease.RealEstateUnit.LocalName}/Management Revenue";
                    lease.ManagementRevenueAmortization.EnglishName = $"lease Code {lease.Code} / Unit {lease.RealEstateUnit.EnglishName}/Management Revenue";
                    lease.ManagementRevenueAmortization.Amount = lease.ManagementRevenueValue;
                    lease.ManagementRevenueAmortization.PreviousdepreciatedAmount = 0;
                    lease.ManagementRevenueAmortization.StartingDate = lease.StartDate;
                    lease.ManagementRevenueAmortization.DepreciateToDate = lease.EndDate;
                    // The accounts are the real estate's management unearned and management
                    // revenue accounts. The unearned one is on the credit side here.
                    lease.ManagementRevenueAmortization.AccountCredit = lease.RealEstateUnit.RealEstate.ManagementUnearned;
                    lease.ManagementRevenueAmortization.AccountDebit = lease.RealEstateUnit.RealEstate.ManagementRevenue;
                    if (realEstateSetting.CostCenterCalculating == RealEstateSettingVO.CostCenterCalculatings.Unit)
                    {
                        lease.ManagementRevenueAmortization.CostCenterCredit = lease.RealEstateUnit.CostCenter;
                    }

                    lease.ManagementRevenueAmortization.Lease = lease;

                    await beAmortization.PrePersist(lease.ManagementRevenueAmortization);
                }




            }

            else if (lease.Status == LeaseVO.Statuses.Finished && lease.UnearnedRevenueAmount != 0 && lease.ManagementRevenueAmortization != null)
            {
                lease.ManagementRevenueAmortization.IsStopped = true;
                lease.ManagementRevenueAmortization.StoppedDate = (DateTime)lease.CheckOutDate;
                await beAmortization.PrePersist(lease.ManagementRevenueAmortization);
            }
        }

        /// <summary>
        /// Builds and saves the contract entry voucher for a Running lease that is not of type
        /// Invoice. The tenant is debited the final total and the tax amounts. Earned and unearned
        /// revenue, insurance, management revenue, other fees and taxes are credited. A small
        /// difference can be balanced through the settlement account. The voucher is rebuilt on
        /// each save.
        /// </summary>
        private async Task<LeaseVO> CreateLeaseEntryVoucher(LeaseVO lease)
        {
            // Non-running leases keep whatever entry voucher they have.
            if (lease.Status != LeaseVO.Statuses.Running)
            {
                return lease;
            }

            // Invoice-type leases are billed through orders and get no entry voucher.
            if (lease.LeaseType == LeaseVO.LeaseTypes.Invoice)
            {
                return lease;
            }

            VoucherBE voucherBE = new VoucherBE();

            // A new voucher takes the entry voucher property, or the default entry voucher
            // property when none is set.
            if (lease.EntryVoucher == null)
            {
                var prop = (await _daoRealEstateSetting.GetRealEstateSetting()).EntryVoucherProperty;
                if (prop == null)
                {
                    prop = await new VoucherPropertiesDAO().GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucher);
                }

                lease.EntryVoucher = await voucherBE.GetNewVoucher(VoucherVO.VoucherKinds.EntryVoucher, prop);
            }


            // Clearing and rebuilding the lines means amount changes replace the old lines instead
            // of adding to them.
            lease.EntryVoucher.VoucherItems.Clear();



            string localNote = "";
            // Every line note repeats the lease code, unit code and name, and tenant name, in a
            // right-to-left language or in English depending on AppBaseEntity.RightToLeft.
            if (AppBaseEntity.RightToLeft)
            {
                localNote = $"كود العقد :{lease.Code},كود الوحده:{lease.RealEstateUnit.Code}, إسم الوحده:{lease.RealEstateUnit.Name}, إسم المستأجر:{lease.Tenant.Name}";
            }
            else
            {
                localNote = $"lease Code :{lease.Code},Unit Code:{lease.RealEstateUnit.Code}, Unit Name:{lease.RealEstateUnit.Name}, Tenant Name:{lease.Tenant.Name}";
            }

            VoucherItemVO voucherItem;
            // Starts true; a renewal whose previous insurance was not returned sets it false, and
            // then insurance is not credited again.
            bool isAllowedToPay = true;

            if (lease.Kind == LeaseVO.Kinds.Renew && !lease.IsPreviousInsuranceReturn)
            {
                isAllowedToPay = false;
            }

            lease.EntryVoucher.VoucherDate = lease.ContractDate;
            lease.EntryVoucher.Note = lease.EntryVoucherNote;
            lease.EntryVoucher.SpecialNumber = lease.Code;

            // The first line debits the tenant account with the lease's FinalTotal.
            voucherItem = new VoucherItemVO();
            voucherItem.Account = lease.TenantAccount;
            voucherItem.CustomerSupplier = lease.Tenant;

            if (isAllowedToPay)
            {
                voucherItem.InputDebit = lease.FinalTotal;
            }
            else
            {
                voucherItem.InputDebit = lease.FinalTotal;
            }

            if (AppBaseEntity.RightToLeft)
            {
                voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
            }
            else
            {
                voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
            }
            lease.EntryVoucher.VoucherItems.Add(voucherItem);

            voucherItem = new VoucherItemVO();
            // Investment property credits the earned part to the property-owner account, and names
            // the owner's customer/supplier only when that account is a receivable or payable.
            // Other property credits property revenue. PropertyOwner must be set; LeaseValidation
            // requires it for Running leases.
            if (lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Investment)
            {
                voucherItem.Account = lease.PropertyOwner;


                if (voucherItem.Account.AccountType == AccountVO.AccountTypes.AccountsReceivable || voucherItem.Account.AccountType == AccountVO.AccountTypes.AccountsPayable)
                {
                    voucherItem.CustomerSupplier = lease.RealEstateUnit.RealEstate.CustomerSupplierOwner;
                }
                else
                {
                    voucherItem.CustomerSupplier = null;
                }


            }
            else
            {
                voucherItem.Account = lease.PropertyRevenue;
            }
            voucherItem.InputCredit = lease.EarnedRevenueAmount;

            if (AppBaseEntity.RightToLeft)
            {
                voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
            }
            else
            {
                voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
            }
            lease.EntryVoucher.VoucherItems.Add(voucherItem);

            // The unearned part goes to the unearned revenue account; CreateLeaseAmortization
            // later spreads it.
            voucherItem = new VoucherItemVO();
            voucherItem.Account = lease.UnearnedRevenue;
            voucherItem.InputCredit = lease.UnearnedRevenueAmount;
            if (AppBaseEntity.RightToLeft)
            {
                voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
            }
            else
            {
                voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
            }
            lease.EntryVoucher.VoucherItems.Add(voucherItem);

            // Insurance is credited only when allowed, as set above.
            if (isAllowedToPay)
            {
                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.InsuranceAccount;
                voucherItem.InputCredit = lease.Insurance;
                if (AppBaseEntity.RightToLeft)
                {
                    voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
                }
                else
                {
                    voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
                }
                lease.EntryVoucher.VoucherItems.Add(voucherItem);
            }


            // Management revenue and other fees are always added here; zero amounts are filtered
            // out below.
            voucherItem = new VoucherItemVO();
            voucherItem.Account = lease.ManagementRevenue;
            voucherItem.InputCredit = lease.ManagementRevenueValue;
            if (AppBaseEntity.RightToLeft)
            {
                voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
            }
            else
            {
                voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
            }
            lease.EntryVoucher.VoucherItems.Add(voucherItem);


            voucherItem = new VoucherItemVO();
            voucherItem.Account = lease.OtherFeeAccount;
            voucherItem.InputCredit = lease.OtherFee;
            if (AppBaseEntity.RightToLeft)
            {
                voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
            }
            else
            {
                voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
            }
            lease.EntryVoucher.VoucherItems.Add(voucherItem);


            // Tax lines are added only when the lease has the tax account; the tenant is then
            // debited the sum of both tax amounts.
            if (lease.PropertyTaxAccount != null)
            {
                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.PropertyTaxAccount;
                voucherItem.InputCredit = lease.PropertyTaxAmount;
                if (AppBaseEntity.RightToLeft)
                {
                    voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
                }
                else
                {
                    voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
                }
                lease.EntryVoucher.VoucherItems.Add(voucherItem);
            }

            if (lease.ManagementTaxAccount != null)
            {
                voucherItem = new VoucherItemVO();
                voucherItem.Account = lease.ManagementTaxAccount;
                voucherItem.InputCredit = lease.ManagementTaxAmount;
                if (AppBaseEntity.RightToLeft)
                {
                    voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
                }
                else
                {
                    voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
                }
                lease.EntryVoucher.VoucherItems.Add(voucherItem);
            }

            voucherItem = new VoucherItemVO();
            voucherItem.Account = lease.TenantAccount;
            voucherItem.CustomerSupplier = lease.Tenant;
            voucherItem.InputDebit = lease.PropertyTaxAmount + lease.ManagementTaxAmount;

            if (AppBaseEntity.RightToLeft)
            {
                voucherItem.Note = localNote + ", حساب: " + voucherItem.Account?.Name;
            }
            else
            {
                voucherItem.Note = localNote + ", Account: " + voucherItem.Account?.Name;
            }
            lease.EntryVoucher.VoucherItems.Add(voucherItem);


            lease.EntryVoucher.IsCascadeSave = true;

            // Zero lines are dropped before the account check, so an unset account on a
            // zero-amount line does not cause an error.
            lease.EntryVoucher.VoucherItems = lease.EntryVoucher.VoucherItems.Where(o => o.InputCredit + o.InputDebit > 0).ToList();
            // Any remaining line without an account throws AcountIsNull with the voucher code. A
            // voucher that was never saved is first detached from the lease.
            if (lease.EntryVoucher.VoucherItems.Any(o=>o.Account==null))
            {
                string voucherCode = lease.EntryVoucher.Code.ToString();
                if (lease.EntryVoucher.Id == Guid.Empty)
                {
                    lease.EntryVoucher = null;
                }
                throw new BEException(voucherCode, BEException.MessageNumber.AcountIsNull);
            }
            // With no lines left, the voucher is unposted and detached, and the lease is returned
            // without one.
            if (lease.EntryVoucher.VoucherItems.Count == 0)
            {
                await voucherBE.voucherUnpost(lease.EntryVoucher);
                lease.EntryVoucher = null;
                return lease;
            }

            // Example: credits 10000 and debits 9999.5 give a difference of 0.5.
            decimal creditsum = lease.EntryVoucher.VoucherItems.Sum(o => o.InputCredit);
            decimal debitSum = lease.EntryVoucher.VoucherItems.Sum(o => o.InputDebit);
            decimal diff = creditsum - debitSum;

            if (diff != 0)
            {
                var realEstateSetting = await GetRealEstateSetting();
                // The settlement line is added only when settlement is enabled, SettlementLessThan
                // is positive and a settlement account is set. Otherwise the voucher is saved with
                // its difference.
                if (realEstateSetting.EnableSettlement && realEstateSetting.SettlementLessThan > 0 && realEstateSetting.SettlementAccount != null)
                {
                    voucherItem = new VoucherItemVO();

                    voucherItem.Account = realEstateSetting.SettlementAccount;
                    // The settlement line takes the lighter side: a debit when credits exceed
                    // debits, otherwise a credit. In the example above it debits 0.5.
                    if (debitSum < creditsum)
                    {
                        voucherItem.InputDebit = Math.Abs(diff);
                    }
                    else
                    {
                        voucherItem.InputCredit = Math.Abs(diff);
                    }
                    lease.EntryVoucher.VoucherItems.Add(voucherItem);
                }
            }


            string msg = await voucherBE.PersistVoucher(lease.EntryVoucher);
            return lease;
        }

        /// <summary>
        /// Returns the first amortization date for the unearned revenue: the last day of the start
        /// month for monthly recognition, the start date for full-lease recognition, and the last
        /// day of the month of the current financial year end for financial-period recognition. Any
        /// other kind, including NoUnearnedRevenue, throws NotSupportedException.
        /// </summary>
        private async Task<DateTime> getLeaseUnearnedDate(LeaseVO lease, RealEstateSettingVO realEstateSetting)
        {
            // A missing setting falls back to the current time.
            if (realEstateSetting == null)
            {
                return DateTime.Now;
            }

            if (realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.MonthlyRecognition)
            {
                return new DateTime(lease.StartDate.Year, lease.StartDate.Month, DateTime.DaysInMonth(lease.StartDate.Year, lease.StartDate.Month));
            }


            else if (realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.FullLeaseRecognition)
            {
                return lease.StartDate;
            }
            else if (realEstateSetting.UnearnedRevenueKind == RealEstateSettingVO.UnearnedRevenueKinds.FinancialPeriodRecognition)
            {
                // The current financial year end is used, as in GetUnearnedRevenueAmount, not the
                // year of the lease start.
                var d = await new FinancialYearDAO().GetCurrentFinancialYearEnd();

                return new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));
            }
            else
            {
                throw new NotSupportedException();
            }


        }


        /// <summary>
        /// Chooses the account and optional customer/supplier that checkout revenue lines use.
        /// Investment property uses the owner account, naming the owner only for receivable or
        /// payable accounts. Composite and rental property use property revenue. Any other kind
        /// uses property revenue if the entry voucher already posts to it, else the owner.
        /// </summary>
        private KeyValuePair<AccountVO, CustomerSupplierVO> getRevenueOrOwnerAccount(LeaseVO lease)
        {
            // PropertyOwner must be non-null for investment property, because its AccountType is
            // read.
            if (lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Investment)
            {
                if (lease.PropertyOwner.AccountType == AccountVO.AccountTypes.AccountsReceivable || lease.PropertyOwner.AccountType == AccountVO.AccountTypes.AccountsPayable)
                {
                    return new KeyValuePair<AccountVO, CustomerSupplierVO>(lease.PropertyOwner, lease.RealEstateUnit.RealEstate.CustomerSupplierOwner);
                }
                else
                {
                    return new KeyValuePair<AccountVO, CustomerSupplierVO>(lease.PropertyOwner, null);
                }
            }
            else if (lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Composite || lease.RealEstateUnit.RealEstate.Kind == RealEstateVO.Kinds.Rental)
            {
                return new KeyValuePair<AccountVO, CustomerSupplierVO>(lease.PropertyRevenue, null);
            }

            else
            {
                // For other kinds the lease's EntryVoucher must exist, since its lines are
                // searched for the property revenue account.
                if (lease.EntryVoucher.VoucherItems.Any(o => o.Account != null && o.Account.Id == lease.PropertyRevenue.Id))
                {
                    return new KeyValuePair<AccountVO, CustomerSupplierVO>(lease.PropertyRevenue, null);
                }


                return new KeyValuePair<AccountVO, CustomerSupplierVO>(lease.PropertyOwner, lease.RealEstateUnit.RealEstate.CustomerSupplierOwner);
            }


        }

        /// <summary>
        /// Checks and normalizes a lease before Persist builds anything from it. It throws
        /// BEException for a missing unit or tenant, for missing accounts on Running leases, and
        /// for units that are not available on new leases. It also renumbers conditions, prunes
        /// fees and cheques, validates installments, and frees the old unit when an existing lease
        /// moved to another unit.
        /// </summary>
        async Task LeaseValidation(LeaseVO lease)
        {
            Guid realEstateUnitId;

            // Only finished leases keep a checkout date, so amortizations and checkout
            // calculations never see one on an active lease.
            if (lease.Status != LeaseVO.Statuses.Finished)
            {
                lease.CheckOutDate = null;
            }

            // A duplicate code is replaced with the next unique one rather than rejected.
            if (await _dao.isCodeExist(lease))
            {
                lease.Code = await _dao.GetNextUniqueCode(lease, lease.Code, "", "", "", "Code");
            }

            // Unit and tenant are required for every status; the lease code names the lease in the
            // message.
            if (lease.RealEstateUnit == null)
            {
                throw new BEException(lease.Code, BEException.MessageNumber.LeaseWithoutRealEstateUnit);

            }

            if (lease.Tenant == null)
            {
                throw new BEException(lease.Code, BEException.MessageNumber.NoClientSelected);

            }

            // A new lease never carries over an entry voucher object, so CreateLeaseEntryVoucher
            // creates a fresh one.
            if (lease.Id == Guid.Empty)
            {
                lease.EntryVoucher = null;
            }

            // Running leases must have every account the entry voucher posts to. Management
            // revenue is required only when there is earned revenue.
            if (lease.Status == LeaseVO.Statuses.Running)
            {
                if (lease.TenantAccount == null)
                {
                    throw new BEException("Tenant", BEException.MessageNumber.SelectAccount);
                }

                if (lease.PropertyOwner == null)
                {
                    throw new BEException("Property Owner", BEException.MessageNumber.SelectAccount);
                }

                if (lease.PropertyRevenue == null)
                {
                    throw new BEException("Property Revenue ", BEException.MessageNumber.SelectAccount);
                }

                if (lease.UnearnedRevenue == null)
                {
                    throw new BEException("Unearned Revenue", BEException.MessageNumber.SelectAccount);
                }
                if (lease.InsuranceAccount == null)
                {
                    throw new BEException("Insurance Account", BEException.MessageNumber.SelectAccount);
                }

                if (lease.EarnedRevenueAmount > 0 && lease.ManagementRevenue == null)
                {
                    throw new BEException(" Management Revenue ", BEException.MessageNumber.SelectAccount);
                }

                if (lease.OtherFeeAccount == null)
                {
                    throw new BEException(" Other Fee Account ", BEException.MessageNumber.SelectAccount);
                }
            }

            // Cheques with a zero or negative local amount are dropped from every voucher on the
            // lease.
            if (lease.Vouchers != null)
            {
                foreach (var vouchert in lease.Vouchers)
                {
                    // Removed from the stored list itself: a voucher the session holds can't have it replaced.
                    foreach (var cheque in vouchert.VoucherCheques.Where(o => o.LocalAmount <= 0).ToList())
                    {
                        vouchert.VoucherCheques.Remove(cheque);
                    }
                }
            }

            // Only a lease that is not yet stored has its units checked, so saving an existing
            // lease does not trip over its own Rental units.
            bool checkUnitAvailibilty = lease.Id == Guid.Empty;
            if (checkUnitAvailibilty)
            {
                checkUnitAvailibilty = await _dao.getRealEstateUnitStatus(lease.RealEstateUnit) != RealEstateUnitVO.Statuses.Available;
            }
            if (checkUnitAvailibilty)
            {
                throw new BEException(lease.RealEstateUnit.Code + "," + lease.RealEstateUnit.Name, BEException.MessageNumber.RealEstateUnitIsNotAvailable);
            }

            // Each extra unit of a new lease must also be Available; the first one that is not
            // stops the save.
            if (lease.Id == Guid.Empty && lease.LeaseUnits != null && lease.LeaseUnits.Count > 0)
            {
                foreach (var leaseUnit in lease.LeaseUnits)
                {
                    if (await _dao.getRealEstateUnitStatus(leaseUnit.Unit) != RealEstateUnitVO.Statuses.Available)
                    {
                        throw new BEException(leaseUnit.Unit.Code + "," + leaseUnit.Unit.Name, BEException.MessageNumber.RealEstateUnitIsNotAvailable);
                    }
                }
            }



            // The number is redrawn from GetLastNumber until it is unused.
            while (await _dao.isNumberExist(lease))
            {
                lease.Number = await _dao.GetLastNumber();
            }

            int index = 0;

            // Conditions are numbered 1, 2, 3 in list order and pointed back at this lease.
            if (lease.Conditions != null)
            {
                index = 1;
                foreach (ConditionVO c in lease.Conditions)
                {
                    c.ItemSequence = index++;
                    c.Lease = lease;
                }
            }

            // Earned amounts below 0.01, negative ones included, are stored as zero, so later
            // greater-than-zero checks skip them.
            if (lease.EarnedRevenueAmount < 0 || lease.EarnedRevenueAmount < 0.01M)
            {
                lease.EarnedRevenueAmount = 0;
            }

            // The count is the extra LeaseUnits plus the main unit. Example: two extra units give
            // 3.
            lease.UnitCount = lease.LeaseUnits.Count + 1;

            // Fee rows without an AdditionalFee, such as the blank entry row AddAddationalFees
            // keeps, are dropped, and the rest are linked to the lease.
            if (lease.LeaseAdditionalFees != null)
            {
                lease.LeaseAdditionalFees = lease.LeaseAdditionalFees.Where(x => x.AdditionalFee != null).ToList();
                foreach (var item in lease.LeaseAdditionalFees)
                {
                    item.Lease = lease;
                }
            }

            // InstallmentBE may return a replaced list; it is stored back on the lease.
            lease.InstallmentList = await new InstallmentBE().Validation(lease.InstallmentList, lease).ConfigureAwait(false);

            // An empty installment list becomes null; Persist turns it back into an empty list
            // before the merge.
            if (lease.InstallmentList == null || lease.InstallmentList.Count == 0)
            {
                lease.InstallmentList = null;
            }




            // For a stored lease, the unit Id is read from the database to compare with the unit
            // now on the lease.
            if (lease.Id != Guid.Empty)
            {
                realEstateUnitId = await _dao.GetRealEstateUnit(lease);
            }
            else
            {
                realEstateUnitId = lease.RealEstateUnit.Id;
            }

            // When the lease moved to another unit, the old unit is set to Available through a
            // column update on a stub holding only its Id.
            if (realEstateUnitId != lease.RealEstateUnit.Id)
            {
                RealEstateUnitVO realEstateUnit = new RealEstateUnitVO();
                realEstateUnit.Id = realEstateUnitId;

                await _dao.UpdateAsync(realEstateUnit, nameof(RealEstateUnitVO.Status), RealEstateUnitVO.Statuses.Available);
            }


        }

        /// <summary>
        /// Calls the DAO in batches of 2000 customer ids and gathers every returned row into one
        /// list. Each row must be an IList, or Cast throws. An empty input returns an empty list.
        /// </summary>
        public async Task<IList> getTenantLeaseInfo(List<Guid> customerListId)
        {
            List<IList> list = new List<IList>();
            List<Guid> customers = new List<Guid>();
            // The parameter is reassigned to what remains after each batch, so the caller's list
            // is left unchanged.
            while (customerListId.Any())
            {
                customers = customerListId.Take(2000).ToList();
                customerListId = customerListId.Skip(2000).ToList();
                var objectmain = await _dao.getTenantLeaseInfo(customers);
                // Cast<IList> checks each row lazily while AddRange copies them.
                list.AddRange(objectmain.Cast<IList>());
            }

            return list;
        }

        /// <summary>
        /// Each row is (Id, fee code, local name, English name, amount). Only those fields of the
        /// fee dictionary entry are filled.
        /// </summary>
        public async Task<IList<LeaseAdditionalFeeVO>> GetLeaseAdditionalFees()
        {
            var allDataList = await new LeaseDAO().GetLeaseAdditionalFees();
            IList<LeaseAdditionalFeeVO> leaseAdditionalFeeList = new List<LeaseAdditionalFeeVO>();
            int index = 0;
            // The index restarts at 0 for each row because the columns are read in order.
            foreach (object[] rs in allDataList)
            {
                index = 0;
                var leaseAdditionalFee = new LeaseAdditionalFeeVO
                {
                    Id = (Guid)rs[index++],
                    AdditionalFee = new HRDictionaryVO()
                    {
                        Code = Convert.ToString(rs[index++]),
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++])
                    },
                    Amount = Convert.ToDecimal(rs[index++])

                };
                leaseAdditionalFeeList.Add(leaseAdditionalFee);
            }

            return leaseAdditionalFeeList;
        }


        /// <summary>
        /// Maps each DAO row to a LeaseVO by column position. Nullable groups are checked for null
        /// and skipped by their width when missing: 1 for dates, 3 for the creator, 2 for unit type
        /// and taxes. The boolean flags are only passed to the DAO; this mapping reads a fixed
        /// column order.
        /// </summary>
        public async Task<IList<LeaseVO>> GetLeaseReportBy(string code, DateTime from, DateTime to, Guid parentId, int fromCode, int toCode, CostCenterVO costCenter,
            CustomerSupplierVO tenant, RentPriceVO.RentalKinds? rentalKind, RealEstateUnitVO realEstateUnit, LeaseVO.Statuses? status,
            LeaseVO.Kinds? kind, LeaseVO.DateSearch dateSearch,
             Guid unitTypeId
            , List<Guid> realEstateIds, Guid leaseId = new Guid()
            , bool PaymentCashCount = true, bool CashTotal = true, bool PaymentChequeCount = true, bool ChequeTotal = true, bool YearlyRentalPrice = true
            , bool ReturnedChequeCount = false, bool ReturnedChequeAmount = false, bool PDCCount = false, bool PDCAmountLeft = false, bool CollectdChequeCount = false, bool CollectdChequeAmountPaid = false)
        {


            // The column order the DAO returns must match the reads below one for one; inserting a
            // column shifts every later field.
            var allDataList = await new LeaseDAO().GetLeaseReportBy(code, from, to, parentId, fromCode, toCode, costCenter, tenant, rentalKind, realEstateUnit, status,
                          kind, dateSearch, unitTypeId, realEstateIds, leaseId, PaymentCashCount, CashTotal, PaymentChequeCount, ChequeTotal, YearlyRentalPrice, ReturnedChequeCount, ReturnedChequeAmount, PDCCount, PDCAmountLeft, CollectdChequeCount, CollectdChequeAmountPaid);

            int index = 0;
            var leaseList = new List<LeaseVO>();
            foreach (object[] rs in allDataList)
            {
                index = 0;
                LeaseVO lease = new LeaseVO();

                lease.Id = (Guid)rs[index++];
                lease.LocalName = Convert.ToString(rs[index++]);
                lease.EnglishName = Convert.ToString(rs[index++]);
                lease.Code = Convert.ToString(rs[index++]);
                lease.Number = Convert.ToInt32(rs[index++]);
                lease.RentalKind = (RentPriceVO.RentalKinds)rs[index++];
                lease.StartDate = (DateTime)rs[index++];
                lease.EndDate = (DateTime)rs[index++];
                lease.Note = Convert.ToString(rs[index++]);
                lease.Status = (LeaseVO.Statuses)rs[index++];
                lease.Kind = (LeaseVO.Kinds)rs[index++];
                lease.ContractDate = Convert.ToDateTime(rs[index++]);
                // A null checkout date is skipped by advancing the index, keeping later columns
                // aligned.
                if (rs[index] != null)
                {
                    lease.CheckOutDate = Convert.ToDateTime(rs[index++]);
                }
                else
                {
                    index++;
                }

                lease.RentalValue = Convert.ToDecimal(rs[index++]);
                lease.Insurance = Convert.ToDecimal(rs[index++]);
                lease.ManagementRevenueValue = Convert.ToDecimal(rs[index++]);
                lease.OtherFee = Convert.ToDecimal(rs[index++]);

                if (rs[index] != null)
                {
                    lease.CreationStartDateTime = Convert.ToDateTime(rs[index++]);
                }
                else
                {
                    index++;
                }

                if (rs[index] != null)
                {
                    lease.CreationEndDateTime = Convert.ToDateTime(rs[index++]);
                }
                else
                {
                    index++;
                }

                // The creator's Id, local name and English name come together; a null Id skips all
                // three.
                if (rs[index] != null)
                {
                    lease.UserCreated = new UserVO
                    {
                        Id = (Guid)rs[index++],
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++])
                    };
                }
                else
                {
                    // Three columns are skipped so the tenant columns line up.
                    index += 3;
                }

                lease.Tenant = new CustomerSupplierVO();
                lease.Tenant.Id = (Guid)rs[index++];
                lease.Tenant.LocalName = Convert.ToString(rs[index++]);
                lease.Tenant.EnglishName = Convert.ToString(rs[index++]);
                lease.Tenant.CellPhone = Convert.ToString(rs[index++]);
                lease.Tenant.Email = Convert.ToString(rs[index++]);

                // Only the names and code of the real estate are read; its Id stays empty.
                lease.RealEstateUnit = new RealEstateUnitVO
                {
                    Id = (Guid)rs[index++],
                    LocalName = Convert.ToString(rs[index++]),
                    EnglishName = Convert.ToString(rs[index++]),
                    RealEstate = new RealEstateVO
                    {
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++]),
                        Code = Convert.ToString(rs[index++])
                    }
                };

                // Unit type, property tax and management tax each take two columns, local and
                // English name, or are skipped as two when the first is null.
                if (rs[index] != null)
                {
                    lease.RealEstateUnit.UnitType = new RealEstateTemplateVO
                    {
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++]),
                    };
                }
                else
                {
                    index += 2;
                }


                if (rs[index] != null)
                {
                    lease.PropertyTax = new TaxVO
                    {
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++])
                    };
                }
                else
                {
                    index += 2;
                }

                if (rs[index] != null)
                {
                    lease.ManagementTax = new TaxVO
                    {
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++])
                    };
                }
                else
                {
                    index += 2;
                }

                lease.PropertyTaxAmount = Convert.ToDecimal(rs[index++]);
                lease.ManagementTaxAmount = Convert.ToDecimal(rs[index++]);
                lease.RealEstateUnit.Note = Convert.ToString(rs[index++]);

                if (rs[index] != null)
                {
                    lease.RealEstateUnit.YearlyRentalPrice = Convert.ToDecimal(rs[index++]);
                }
                else
                {
                    index++;
                }
                // A shorter row ends after the yearly rental price; such leases are added with the
                // later fields left at their defaults.
                if (index >= rs.Length)
                {
                    leaseList.Add(lease);
                    continue;
                }
                if (rs[index] != null)
                {
                    lease.Classification = new TemplateVO
                    {
                        LocalName = Convert.ToString(rs[index++]),
                        EnglishName = Convert.ToString(rs[index++])
                    };
                }
                else
                {
                    index += 2;
                }
                // Rows that reach this point must carry all the remaining columns, through
                // IsInsuranceReturn.
                lease.DailyRentalFee = Convert.ToDecimal(rs[index++]);
                lease.IsPreviousInsuranceReturn = Convert.ToBoolean(rs[index++]);
                lease.UnitCount = Convert.ToInt32(rs[index++]);
                if (rs[index] != null)
                {
                    lease.LeaseType = (LeaseVO.LeaseTypes)rs[index++];
                }
                else
                {
                    index++;
                }
                lease.Tenant.TaxNumber = Convert.ToString(rs[index++]);

                lease.IsInsuranceReturn = Convert.ToBoolean(rs[index++]);
                leaseList.Add(lease);
            }

            return leaseList;
        }

        /// <summary>
        /// Builds a month-by-month collection summary from four DAO queries: cash receipts,
        /// collected cheques, returned cheques and lease totals including tax. Each row is (date,
        /// count, amount), and all metrics for a month merge into one LeaseReportVO. The result is
        /// sorted by the StartDate of the first row seen for each month.
        /// </summary>
        public async Task<IList<LeaseReportVO>> GetLeasesCollection(DateTime from, DateTime to, IList<Guid> realEstateIdList, BranchVO branch)
        {

            // Each query is run through a new LeaseDAO.
            var dataList = await new LeaseDAO().GetCashTotal(from, to, realEstateIdList, branch);

            IList<LeaseReportVO> leaseReportList = new List<LeaseReportVO>();
            int index = 0;
            int index2 = 0;

            LeaseReportVO leaseReport = new LeaseReportVO();
            foreach (object[] i in dataList)
            {
                var lease = new LeaseVO();

                index = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[index++]);

                // Example: cash rows for the same month with counts 1 and 2 and totals 500 and 700
                // give CashCount 3 and CashTotal 1200.
                if (leaseReportList.Any(o => o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).CashCount += Convert.ToInt32(i[index++]);
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).CashTotal += Convert.ToDecimal(i[index++]);
                }
                else
                {
                    leaseReport.CashCount = Convert.ToInt32(i[index++]);
                    leaseReport.CashTotal = Convert.ToDecimal(i[index++]);
                    leaseReportList.Add(leaseReport);
                }
            }

            // A month that first appears in a later query gets an entry whose earlier metrics stay
            // zero.
            dataList = await new LeaseDAO().GetCollectdChequeAmountPaid(from, to, realEstateIdList, branch);

            foreach (object[] i in dataList)
            {
                index2 = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[index2++]);


                if (leaseReportList.Any(o => o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).CollectdChequeCount += Convert.ToInt32(i[index2++]);
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).CollectdChequeAmountPaid += Convert.ToDecimal(i[index2++]);

                }
                else
                {
                    leaseReport.CollectdChequeCount = Convert.ToInt32(i[index2++]);
                    leaseReport.CollectdChequeAmountPaid = Convert.ToDecimal(i[index2++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            dataList = await new LeaseDAO().GetReturnedChequeAmount(from, to, realEstateIdList, branch);

            foreach (object[] i in dataList)
            {
                index2 = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[index2++]);


                if (leaseReportList.Any(o => o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).ReturnedChequeCount += Convert.ToInt32(i[index2++]);
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).ReturnedChequeAmount += Convert.ToDecimal(i[index2++]);

                }
                else
                {
                    leaseReport.ReturnedChequeCount = Convert.ToInt32(i[index2++]);
                    leaseReport.ReturnedChequeAmount = Convert.ToDecimal(i[index2++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            dataList = await new LeaseDAO().GetLeaseTotalIncludingTax(from, to, realEstateIdList, branch);

            foreach (object[] i in dataList)
            {
                index = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[index++]);


                if (leaseReportList.Any(o => o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).LeaseTotalIncludingTaxCount += Convert.ToInt32(i[index++]);
                    leaseReportList.First(o => o.Month.Equals(leaseReport.Month)).LeaseTotalIncludingTax += Convert.ToDecimal(i[index++]);
                }
                else
                {
                    leaseReport.LeaseTotalIncludingTaxCount = Convert.ToInt32(i[index++]);
                    leaseReport.LeaseTotalIncludingTax = Convert.ToDecimal(i[index++]);
                    leaseReportList.Add(leaseReport);
                }

            }

            // Sorting happens after all four merges, so entries added by later queries fall into
            // date order.
            leaseReportList = leaseReportList.OrderBy(o => o.StartDate).ToList();
            return leaseReportList;
        }

        /// <summary>
        /// Each row is (unit status, number); the status is cast directly to the enum.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetLeasesStatus(DateTime from, DateTime to, IList<Guid> realEstateIdList, BranchVO branch)
        {
            var allDataList = await new LeaseDAO().GetLeasesStatus(from, to, realEstateIdList, branch);
            IList<RealEstateUnitVO> units = new List<RealEstateUnitVO>();
            short index = 0;
            foreach (object[] rs in allDataList)
            {
                index = 0;
                var unit = new RealEstateUnitVO()
                {
                    Status = (RealEstateUnitVO.Statuses)rs[index++],
                    Number = Convert.ToInt32(rs[index++])
                };

                units.Add(unit);
            }

            return units;
        }

        /// <summary>
        /// Each row is (unit-type tax kind, number). Only the tax kind and Number are filled on the
        /// returned units.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetLeaseExpiredBy(IList<Guid> realEstateIdList, BranchVO branch)
        {
            var allDataList = await _dao.GetLeaseExpiredBy(realEstateIdList, branch);
            IList<RealEstateUnitVO> units = new List<RealEstateUnitVO>();
            short index = 0;
            foreach (object[] rs in allDataList)
            {
                index = 0;
                var unit = new RealEstateUnitVO();
                unit.UnitType = new RealEstateTemplateVO();
                unit.UnitType.TaxKind = (RealEstateTemplateVO.TaxKinds)rs[index++];
                // Index was already advanced past the tax kind, so this reads column 1.
                unit.Number = Convert.ToInt32(rs[index]);

                units.Add(unit);
            }

            return units;

        }


        /// <summary>
        /// Builds monthly counts of expired, finished, renewed and new leases from separate
        /// expiry-status queries, merging rows of the same kind and month. Renewals are then taken
        /// off each month's expired count, and the list is sorted by StartDate.
        /// </summary>
        public async Task<IList<LeaseReportVO>> GetLeaseExpiredBy(DateTime from, DateTime to, IList<Guid> realEstateIdList, BranchVO branch)
        {
            IList<LeaseReportVO> leaseReportList = new List<LeaseReportVO>();


            int count = 0;           

            // Expired counts come from the EndDate query with the flag false, limited to new
            // leases.
            var expireanduncollected = await _dao.GetLeaseExpiryStatus(from, to, realEstateIdList, branch, nameof(LeaseVO.EndDate), false, LeaseVO.Kinds.New, "");
            LeaseReportVO leaseReport = new LeaseReportVO();
            foreach (object[] i in expireanduncollected)
            {
                var lease = new LeaseVO();

                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.Expired && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.Expired && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReport.Kind = LeaseReportVO.Kinds.Expired;
                    leaseReportList.Add(leaseReport);
                }

            }

            // Finished counts come from the EndDate query restricted to unit types that have a tax
            // kind.
            var hasUnitType = await _dao.GetLeaseExpiryStatus(from, to, realEstateIdList, branch, nameof(LeaseVO.EndDate), true, null, $"unitType.TaxKind IS NOT NULL", true);
            foreach (object[] i in hasUnitType)
            {
                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.Finished && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.Finished && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReport.Kind = LeaseReportVO.Kinds.Finished;
                    leaseReportList.Add(leaseReport);
                }
            }


            // Renewal counts come from the StartDate query limited to renewed leases.
            var leaseStauts = await _dao.GetLeaseExpiryStatus(from, to, realEstateIdList, branch, nameof(LeaseVO.StartDate), true, LeaseVO.Kinds.Renew, "");
            foreach (object[] i in leaseStauts)
            {
                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.Renew && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.Renew && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    leaseReport.Count = Convert.ToInt32(i[count++]);
                    leaseReport.Kind = LeaseReportVO.Kinds.Renew;
                    leaseReportList.Add(leaseReport);
                }

            }

            var allStatus = await _dao.GetLeaseExpiryStatus(from, to, realEstateIdList, branch, nameof(LeaseVO.StartDate), true, LeaseVO.Kinds.Renew, "");
            foreach (object[] i in allStatus)
            {
                count = 0;
                leaseReport = new LeaseReportVO();
                leaseReport.StartDate = Convert.ToDateTime(i[count++]);

                if (leaseReportList.Any(o => o.Kind == LeaseReportVO.Kinds.New && o.Month.Equals(leaseReport.Month)))
                {
                    leaseReportList.First(o => o.Kind == LeaseReportVO.Kinds.New && o.Month.Equals(leaseReport.Month)).Count += Convert.ToInt32(i[count++]);
                }
                else
                {
                    // Count is still 1 here, because only the date was read, so this reads the
                    // count column.
                    leaseReport.Count = Convert.ToInt32(i[count]);
                    leaseReportList.Add(leaseReport);
                    leaseReport.Kind = LeaseReportVO.Kinds.New;
                }

            }

            // remove from posted and add to exit expired
            foreach (var gr in leaseReportList.GroupBy(leaseRep => leaseRep.Month))
            {
                // Example: 8 expired and 2 renewed in a month leave Expired at 6.
                if (gr.Any(x => x.Kind == LeaseReportVO.Kinds.Renew))
                {
                    var postedCount = gr.FirstOrDefault(x => x.Kind == LeaseReportVO.Kinds.Renew).Count;
                    var exitExpired = gr.FirstOrDefault(x => x.Kind == LeaseReportVO.Kinds.Expired);

                    if (exitExpired != null)
                    {
                        int expCount = leaseReportList[leaseReportList.IndexOf(exitExpired)].Count;
                        leaseReportList[leaseReportList.IndexOf(exitExpired)].Count = expCount - postedCount;
                    }
                }
            }

            leaseReportList = leaseReportList.OrderBy(o => o.StartDate).ToList();
            return leaseReportList;
        }

        /// <summary>
        /// Renews each Running lease with AutoRenew set: it reloads the lease, checks it out,
        /// clones it and saves the clone. Renewals stop at the first exception, and the ones
        /// already done stay saved. The message reports how many were renewed.
        /// </summary>
        public async Task<string> AutoRenewLeaseList(IList<LeaseVO> leaseList)
        {
            // Leases that are not Running, or have AutoRenew off, are dropped before anything is
            // loaded.
            leaseList = leaseList.Where(x => x.AutoRenew && x.Status == LeaseVO.Statuses.Running).ToList();
            var realEstateSetting = await new RealEstateSettingDAO().GetRealEstateSetting();
            int count = 0;

            foreach (var item in leaseList)
            {
                // The stored lease is reloaded so checkout works on saved data, not on the
                // caller's copy.
                LeaseVO lease = await new LeaseDAO().GetLeaseBy(item.Id);
                lease.RealEstateSetting = realEstateSetting;
                // CheckOutLease runs first, setting the lease's units to Available and persisting
                // it as Finished, before LeaseClone checks the status and unit availability.
                await CheckOutLease(lease);
                LeaseVO newLease = await LeaseClone(lease);
                await Persist(newLease);
                count++;
            }
            // A zero count means no lease passed the filter.
            return count > 0 ? $"Auto-renewal process completed successfully. A total of {count} lease(s) have been renewed." :
                           "No leases were selected for auto-renewal. Please ensure you have chosen at least one lease with the auto-renewal option enabled.";


        }

        /// <summary>
        /// Only Running leases may auto-renew; for any other status, AutoRenew is turned off on the
        /// passed lease and LeaseNotFinalized is thrown.
        /// </summary>
        public void CheckIfUserCanAutoRenewLease(LeaseVO lease)
        {
            if (lease.Status != LeaseVO.Statuses.Running)
            {
                lease.AutoRenew = false;
                throw new BEException("AutoRenew", BEException.MessageNumber.LeaseNotFinalized);
            }
        }

        /// <summary>
        /// Loads one lease and then fills its related data with separate queries: tenant parent,
        /// installments, full unit, conditions, invoices, vouchers, entry voucher, amortization and
        /// orders. Returns null when no lease matches.
        /// </summary>
        public async Task<LeaseVO> GetLeaseBy(Guid leaseId)
        {
            // The number argument passed to BindResultsToModelsAsync is 2 here and 3 for some of
            // the related queries below.
            var leaseList = await (new LeaseDAO()).BindResultsToModelsAsync<LeaseVO>($"lease = '{leaseId}'", 2);

            if (leaseList == null || leaseList?.Count == 0)
            {
                return null;
            }
            var lease = leaseList[0];
            // The loaded lease must have a Tenant, since its Id is read for the parent lookup.
            lease.Tenant.Parent = await new CustomerSupplierDAO().getCustomerSupplierParent(lease.Tenant.Id);
            lease.InstallmentList = await new InstallmentDAO().BindResultsToModelsAsync<InstallmentVO>($"installment.Lease = '{leaseId}'", 2);
            lease.RealEstateUnit = await new RealEstateUnitDAO().GetBy(lease.RealEstateUnit.Id);
            lease.Conditions = await _dao.getLeaseConditions(leaseId);
            lease.LeaseInvoices = await _dao.BindResultsToModelsAsync<LeaseInvoiceVO>($"leaseinvoice.LeaseParent.Id = '{leaseId}'", 3);
            lease.LeaseVouchers = await _dao.getLeaseVouchers(leaseId);
            lease.EntryVoucher = await _dao.BindResultsToOneModelsAsync<VoucherVO>($"lease.Id = '{leaseId}'", 3);
            lease.Amortization = await _dao.BindResultsToOneModelsAsync<AmortizationVO>($"amortization.Lease.Id = '{leaseId}'", 2);
            lease.LeaseOrders = await _dao.BindResultsToModelsAsync<LeaseOrderVO>($"leaseparent.Id = '{leaseId}'", 3);


            // leaseList[0] is the same object as lease, so it carries every related list filled
            // above.
            return leaseList[0];

        }

        /// <summary>
        /// Builds the delete confirmation, listing each receipt voucher code numbered from 1. The
        /// message states that the vouchers remain, which matches Delete detaching them.
        /// Lease.Vouchers must not be null.
        /// </summary>
        public string IsToBeDeleted(LeaseVO lease)
        {
            StringBuilder vouchers = new StringBuilder();
            for (int i = 0; i < lease.Vouchers.Count; i++)
            {
                vouchers.Append($" {i + 1}) Voucher Code: {lease.Vouchers[i].Code} \n");
            }

            var message = $"This Lease has : \n {lease.Vouchers.Count} Receipt Vouchers \n {vouchers} \n Are you sure about Deleting this Lease Code: {lease.Code} \n\n Note: after Deleting this lease, the receipt voucher Will remain in the system";
            // AppBaseEntity.RightToLeft picks the right-to-left language version of the same
            // message.
            if (AppBaseEntity.RightToLeft)
            {
                message = $"هذه العقد لدية : \n {lease.Vouchers.Count} سندات قبض  \n {vouchers} \n هل انت متاكد من حذف عقد : {lease.Code} \n\n ملاحظة: بعد حذف العقد تماما, سندات القبض سوف تبقى في البرنامج";
            }

            return message;
        }

        /// <summary>
        /// Turns a fee dictionary entry into a lease fee and puts it into the editable list,
        /// keeping a blank row at the end for the next entry. With rowHandle, that row is replaced.
        /// Without it, the fee fills the last row only when it is blank. The list must not be
        /// empty, and rowHandle must be in range.
        /// </summary>
        public IList<LeaseAdditionalFeeVO> AddAddationalFees(IList<LeaseAdditionalFeeVO> leaseAdditionalFeesList, HRDictionaryVO additionalFee, int? rowHandle)
        {
            // A null selection returns the list unchanged.
            if (additionalFee == null)
            {
                return leaseAdditionalFeesList;
            }

            LeaseAdditionalFeeVO leaseAdditionalFee = new LeaseAdditionalFeeVO();
            leaseAdditionalFee.AdditionalFee = additionalFee;
            leaseAdditionalFee.Note = additionalFee.Note;
            // With an item, the amounts come from the item's sale price, tax and price including
            // tax; otherwise from the dictionary entry's Amount.
            if (additionalFee.Item != null)
            {
                leaseAdditionalFee.Amount = additionalFee.Item.SalePrice;
                leaseAdditionalFee.Tax = additionalFee.Item.TaxedPrice;
                leaseAdditionalFee.AmountIncludeTax = additionalFee.Item.SalePriceIncludeTax;

                // For account-type items, the new fee has no Account yet, so it takes the item's
                // SaleAccount when there is one.
                if (leaseAdditionalFee.AdditionalFee.Item.IsAccount)
                {
                    if (leaseAdditionalFee.Account != null)
                    {
                        leaseAdditionalFee.Account = leaseAdditionalFee.Account;
                    }
                    else if (leaseAdditionalFee.AdditionalFee.Item.SaleAccount != null)
                    {
                        leaseAdditionalFee.Account = leaseAdditionalFee.AdditionalFee.Item.SaleAccount;
                    }
                }
            }
            else
            {
                leaseAdditionalFee.Amount = additionalFee.Amount;
            }
            // Example: rows [A, blank] with rowHandle 1 first get a blank appended, giving [A,
            // blank, blank], then index 1 is replaced, giving [A, new, blank].
            if (rowHandle != null)
            {
                if (leaseAdditionalFeesList[(int)rowHandle].AdditionalFee == null)
                {
                    leaseAdditionalFeesList.Add(new LeaseAdditionalFeeVO());
                }
                leaseAdditionalFeesList[(int)rowHandle] = leaseAdditionalFee;
            }
            else
            {
                // If the last row already holds a fee, nothing is added and the new fee is
                // discarded.
                if (leaseAdditionalFeesList[leaseAdditionalFeesList.Count - 1].AdditionalFee == null)
                {
                    leaseAdditionalFeesList[leaseAdditionalFeesList.Count - 1] = leaseAdditionalFee;
                    leaseAdditionalFeesList.Add(new LeaseAdditionalFeeVO());
                }
            }
            return leaseAdditionalFeesList;
        }

        /// <summary>
        /// Invoices every fee that is not yet invoiced and has an item, as one cash sale invoice to
        /// the tenant with one line per fee. It marks those fees invoiced, links the invoice to the
        /// lease, and saves the lease through the full Persist. It returns a message and no invoice
        /// when nothing qualifies.
        /// </summary>
        public async Task<(LeaseVO lease, string msg)> CreateAdditionalFeeInvoice(LeaseVO lease, IList<LeaseAdditionalFeeVO> dataSource)
        {

            // Fees without an item are never invoiced here.
            var leaseAdditionalFees = dataSource.Where(o => o.IsInvoiced == false && o.AdditionalFee != null && o.AdditionalFee.Item != null).ToList();
            if (leaseAdditionalFees == null || leaseAdditionalFees.Count == 0)
            {
                return (lease, "no additional fees to invoice");
            }

            AdditionalFeeInvoiceVO additionalFeeInvoice = new AdditionalFeeInvoiceVO();

            InvoiceBE invoiceBE = new InvoiceBE();

            string invoiceNote = $"invoice for additional fees {leaseAdditionalFees.Count}";

            // The invoice is a cash sale debited to the tenant's account from CustomerSupplierBE.
            InvoiceVO invoice = await invoiceBE.GetNewInvoice(InvoiceVO.Kinds.Sale, null);
            invoice.Type = InvoiceVO.InvoiceTypes.Cash;
            invoice.CustomerSupplier = lease.Tenant;
            invoice.AccountDebit = await new CustomerSupplierBE().GetCustomerSupplierAccoun(lease.Tenant);
            invoice.Note = invoiceNote;
            // The store comes from any line the new invoice already has, otherwise from the main
            // store.
            var store = invoice.InvoiceItems.FirstOrDefault()?.Store;
            if (store == null)
            {
                store = await new StoreDAO().GetmainStore();
            }

            foreach (var item in leaseAdditionalFees)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Invoice = invoice;
                invoiceItem.Note = invoiceNote;
                invoiceItem.Quantity = 1;
                invoiceItem.Store = store;
                invoiceItem.ItemPrice = item.Amount;
                if (item.AdditionalFee.Item != null)
                {
                    invoiceItem.Item = item.AdditionalFee.Item;
                    invoiceItem.Tax = item.AdditionalFee.Item.SaleTax;
                    invoiceItem.PercentageTax = item.AdditionalFee.Item.DefaultTaxPercentage;
                    // The unit is the item unit with conversion rate 1; an item without such a
                    // unit makes FirstOrDefault return null, and reading Unit then throws.
                    invoiceItem.Unit = item.AdditionalFee.Item.Units.Where(o => o.ConversionRate == 1).FirstOrDefault().Unit;
                    if (item.AdditionalFee.Item.IsAccount)
                    {
                        if (item.Account != null)
                        {
                            invoiceItem.ItemAccount = item.Account;
                        }
                        else if (item.AdditionalFee.Item.SaleAccount != null)
                        {
                            invoiceItem.ItemAccount = item.AdditionalFee.Item.SaleAccount;
                        }
                    }
                }
                // Fees are marked invoiced before the invoice is saved, so a failed save leaves
                // them marked on the in-memory objects.
                item.IsInvoiced = true;
                item.Invoice = invoice;
                invoice.InvoiceItems.Add(invoiceItem);
            }

            // The invoice is saved first, then reloaded by Id so the lease links to the stored
            // version.
            string msg = await invoiceBE.Persist(invoice);

            invoice = await invoiceBE.GetInvoiceById(invoice.Id);
            additionalFeeInvoice.Lease = lease;
            additionalFeeInvoice.Invoice = invoice;
            lease.AdditionalFeeInvoiceList.Add(additionalFeeInvoice);

            // Saving the lease runs the whole Persist pipeline, vouchers and orders included, and
            // its message replaces the invoice message.
            msg = await Persist(lease);

            return (lease, msg);
        }

        /// <summary>
        /// Undoes CreateAdditionalFeeInvoice: it releases the fees billed on the invoice, unlinks
        /// the invoice from the lease, saves the lease, and then sends the invoice to the recycle
        /// bin. The lease is saved before the invoice is removed, so the lease no longer points at
        /// it.
        /// </summary>
        public async Task<string> DeleteAdditionalFeeInvoice(LeaseVO lease, AdditionalFeeInvoiceVO additionalFeeInvoice)
        {
            if (additionalFeeInvoice == null)
            {
                throw new BEException("Additional Fee Invoice", BEException.MessageNumber.FieldIsNull);
            }

            if (additionalFeeInvoice.Invoice == null)
            {
                throw new BEException("Invoice", BEException.MessageNumber.FieldIsNull);
            }

            // Each pass over an invoice line clears the first fee still pointing at the invoice.
            // One line was made per fee, so every linked fee is released.
            foreach (var item in additionalFeeInvoice.Invoice.InvoiceItems)
            {
                var leaseAdditionalFee = lease.LeaseAdditionalFees.Where(o => o.Invoice?.Id == additionalFeeInvoice.Invoice.Id).FirstOrDefault();
                if (leaseAdditionalFee != null)
                {
                    leaseAdditionalFee.Invoice = null;
                    leaseAdditionalFee.IsInvoiced = false;
                }
            }






            // The invoice reference is kept locally, because it is cleared on the link before the
            // link is removed.
            var invoice = additionalFeeInvoice.Invoice;
            additionalFeeInvoice.Invoice = null;
            lease.AdditionalFeeInvoiceList.Remove(additionalFeeInvoice);

            await Persist(lease);



            InvoiceBE invoiceBE = new InvoiceBE();



            // RemoveToRecycle's message is what the caller receives.
            return await invoiceBE.RemoveToRecycle(invoice);
        }

        /// <summary>
        /// Computes tax and gross from the net Amount, using the item's sale tax or the default
        /// sale tax. Example: 15% on 200 gives tax 30 and gross 230. Fees without an item are left
        /// as they are.
        /// </summary>
        public async Task CalculateAdditionalFeeAmount(LeaseAdditionalFeeVO leaseAdditionalFee)
        {
            if (leaseAdditionalFee.AdditionalFee.Item == null)
            {
                return;
            }

            // The default sale tax is read only when the item has none.
            var tax = leaseAdditionalFee.AdditionalFee.Item.SaleTax != null ?
                leaseAdditionalFee.AdditionalFee.Item.SaleTax :
                await new TaxDAO().GetDefaultTax(TaxVO.TaxKinds.SaleTax);

            // The percentage is divided by 100 after multiplying by the amount.
            leaseAdditionalFee.Tax = tax.PercentageTax * leaseAdditionalFee.Amount / 100;
            leaseAdditionalFee.AmountIncludeTax = leaseAdditionalFee.Tax + leaseAdditionalFee.Amount;
        }

        /// <summary>
        /// The reverse of CalculateAdditionalFeeAmount: derives net and tax from the gross
        /// AmountIncludeTax. Example: 230 at 15% gives 230 / 1.15 = 200 and tax 30.
        /// </summary>
        public async Task CalculateAdditionalFeeAmountIncludeTax(LeaseAdditionalFeeVO leaseAdditionalFee)
        {
            if (leaseAdditionalFee.AdditionalFee.Item == null)
            {
                return;
            }

            var tax = leaseAdditionalFee.AdditionalFee.Item.SaleTax != null ?
                leaseAdditionalFee.AdditionalFee.Item.SaleTax :
                await new TaxDAO().GetDefaultTax(TaxVO.TaxKinds.SaleTax);

            // The net amount is the gross divided by one plus the rate.
            leaseAdditionalFee.Amount = leaseAdditionalFee.AmountIncludeTax / (1 + tax.PercentageTax / 100);
            leaseAdditionalFee.Tax = leaseAdditionalFee.AmountIncludeTax - leaseAdditionalFee.Amount;
        }

        /// <summary>
        /// Loads the additional fees for many leases in batches of 2000 and assigns each lease the
        /// fees whose lease Id matches. A lease with no fees gets an empty list. A null or empty
        /// input returns at once.
        /// </summary>
        public async Task FetchLeaseAdditionalFees(IList<LeaseVO> leaseList)
        {
            if (leaseList == null || leaseList.Count <= 0)
            {
                return;
            }

            // Batches work as in getLeasePayments: one call for 2000 leases or fewer, otherwise
            // consecutive slices of 2000.
            int startIndex = 0;
            int endIndex = leaseList.Count;
            bool listJoin = false;
            if (leaseList.Count > 2000)
            {
                endIndex = 2000;
                listJoin = true;
            }
            IList<LeaseAdditionalFeeVO> LeaseAdditionalFeeList = new List<LeaseAdditionalFeeVO>();
            // Each row is (Id, amount including tax, invoiced flag, lease Id); only those fields
            // are filled.
            while (leaseList.Count >= startIndex && leaseList.Count - startIndex != 0)
            {
                var leasePart = leaseList.Skip(startIndex).Take(endIndex - startIndex).ToList();
                var objMain = await _dao.FetchLeaseAdditionalFees(leasePart);

                int index;
                foreach (object[] rs in objMain)
                {
                    index = 0;
                    var leaseAdditionalFee = new LeaseAdditionalFeeVO
                    {
                        Id = (Guid)rs[index++],
                        AmountIncludeTax = Convert.ToDecimal(rs[index++]),
                        IsInvoiced = Convert.ToBoolean(rs[index++]),
                        Lease = new LeaseVO
                        {
                            Id = (Guid)rs[index++]
                        }
                    };
                    LeaseAdditionalFeeList.Add(leaseAdditionalFee);
                }
                
                // In single-batch mode the loop ends after its first pass.
                if (!listJoin)
                {
                    break;
                }
                startIndex = endIndex;
                endIndex = endIndex + 2000;

            }

            // The lambda passed to Modify sets each lease's LeaseAdditionalFees, replacing any
            // earlier list on that lease.
            leaseList.Modify(x =>
            {
                x.LeaseAdditionalFees = LeaseAdditionalFeeList.Where(y => y.Lease.Id == x.Id).ToList();
            });



        }

        /// <summary>
        /// Returns an unsaved renewal of a Finished lease, after the unit availability checks, with
        /// fresh creation tracking; the caller must Persist it.
        /// </summary>
        public async Task<LeaseVO> RenewLease(LeaseVO lease)
        {
            LeaseVO newLease = await LeaseClone(lease);
            // The creator falls back to the session's current user, not the AppBaseEntity user
            // that InitializeCreationTracking uses.
            newLease.UserCreated = newLease.UserCreated ?? UserSessionManager.CurrentUser;
            var start = newLease.CreationStartDateTime ?? (newLease.CreationStartDateTime = DateTime.Now);
            // The end time is cleared so FinalizeCreationTracking stamps it when the renewal is
            // first saved.
            newLease.CreationEndDateTime = null;

            return newLease;
        }

        /// <summary>
        /// Builds the checkout confirmation, listing each receipt voucher code numbered from 1 and
        /// warning that the lease cannot be edited afterwards. A null lease throws
        /// ArgumentNullException, and Vouchers must not be null.
        /// </summary>
        public string GetCheckOutMessage(LeaseVO lease)
        {
            if(lease is null)
            {
                throw new ArgumentNullException(nameof(lease));
            }
            StringBuilder vouchers = new StringBuilder();
            for (int i = 0; i < lease.Vouchers.Count; i++)
            {
                vouchers.Append($" {i + 1}) Voucher Code: {lease.Vouchers[i].Code} \n");
            }

            var message = $"This Lease has : \n {lease.Vouchers.Count} Receipt Vouchers \n {vouchers} \n Are you sure about Finalise and CheckOut the lease agreement this Lease Code: {lease.Code} \n\n Note: after CheckOuting, you will NOT be able to modify the lease details";
            // The right-to-left choice comes from the current user session here, while
            // IsToBeDeleted reads AppBaseEntity.RightToLeft.
            if (UserSessionManager.CurrentUserSession.RightToLeft)
            {
                message = $"هذه العقد لدية : \n {lease.Vouchers.Count} سندات قبض  \n {vouchers} \n هل انت متاكد من إنهاء العقد: {lease.Code} \n\n ملاحظة: بعد إنهاء العقد لن تستطيع التعديل في بيانات العقد";
            }
            return message;
        }
    }












}
