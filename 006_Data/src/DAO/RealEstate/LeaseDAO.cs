using System;
using Data.DAO.Commons;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;

namespace Data.DAO.RealEstate
{
    /// <summary>
    /// Data access for leases: the lease with its units, numbering and duplicate checks, the status
    /// of its units, its payments, and the monthly rows of the lease dashboard.
    /// </summary>
    public class LeaseDAO : RepositoryBase
    {
        /// <summary>The lease joined to its unit, the unit's property and that property's parent, for the filters below.</summary>
        private const string LeaseJoins = @"
            FROM LeaseVO as lease
                JOIN lease.RealEstateUnit as unit
                LEFT JOIN unit.RealEstate as realEstate
                LEFT JOIN realEstate.Parent as parent
                LEFT JOIN unit.UnitType as unitType";

        /// <summary>
        /// Limits the rows to the given properties or their children; an empty or null list keeps
        /// every property. The branch is not a column of a lease or a unit, so it does not filter.
        /// </summary>
        private static string RealEstateCondition(IList<Guid> realEstateIds, List<(string Name, object Value)> parameters)
        {
            if (realEstateIds == null || realEstateIds.Count == 0)
                return "";
            parameters.Add(("realEstateIds", realEstateIds.Distinct().ToList()));
            return " AND (realEstate.Id IN (:realEstateIds) OR parent.Id IN (:realEstateIds))";
        }

        /// <summary>The lease as stored, with its tenant, unit, extra units, installments, vouchers and
        /// conditions, or null.</summary>
        public async Task<LeaseVO> GetLeaseBy(Guid leaseId)
        {
            var lease = await Session.CreateQuery(@"
            FROM LeaseVO as lease
                LEFT JOIN FETCH lease.Tenant
                LEFT JOIN FETCH lease.RealEstateUnit
            WHERE lease.Id = :id")
                .SetParameter("id", leaseId)
                .UniqueResultAsync<LeaseVO>();
            if (lease != null)
            {
                // A lease this session saved is read again from its row, so its lists are the stored ones.
                await Session.RefreshAsync(lease);
                await NHibernate.NHibernateUtil.InitializeAsync(lease.LeaseUnits);
                await NHibernate.NHibernateUtil.InitializeAsync(lease.InstallmentList);
                await NHibernate.NHibernateUtil.InitializeAsync(lease.Vouchers);
                await NHibernate.NHibernateUtil.InitializeAsync(lease.Conditions);
            }
            return lease;
        }

        /// <summary>The leases with the lowest and the highest number, and the lease of a number; null when there is none.</summary>
        public async Task<LeaseVO> GetFirstLease() => await GetLeaseBy(await this.GetFirst<LeaseVO>());

        public async Task<LeaseVO> GetLastLease() => await GetLeaseBy(await this.GetLast<LeaseVO>());

        public async Task<LeaseVO> GetLeaseByNumber(int number)
        {
            return await GetLeaseBy(await Session.CreateQuery("SELECT lease.Id FROM LeaseVO as lease WHERE lease.Number = :number")
                .SetParameter("number", number)
                .SetMaxResults(1)
                .UniqueResultAsync<Guid>());
        }

        /// <summary>The lease that holds the code, or null; used to link imported vouchers to their lease.</summary>
        public async Task<LeaseVO> GetLeaseIdBy(string code)
        {
            return await Session.CreateQuery("FROM LeaseVO as lease WHERE lease.Code = :code")
                .SetParameter("code", code)
                .SetMaxResults(1)
                .UniqueResultAsync<LeaseVO>();
        }

        public async Task<LeaseVO.Statuses> GetleaseStatus(Guid leaseId)
        {
            return await Session.CreateQuery("SELECT lease.Status FROM LeaseVO as lease WHERE lease.Id = :id")
                .SetParameter("id", leaseId)
                .UniqueResultAsync<LeaseVO.Statuses>();
        }

        public Task<bool> isCodeExist(LeaseVO lease) => this.IsCodeExist<LeaseVO>(lease.Id, lease.Code);

        public async Task<bool> isNumberExist(LeaseVO lease)
        {
            return await Session.CreateQuery("SELECT COUNT(lease.Id) FROM LeaseVO as lease WHERE lease.Number = :number AND lease.Id <> :id")
                .SetParameter("number", lease.Number)
                .SetParameter("id", lease.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>The highest lease number plus one; 1 when there is no lease.</summary>
        public Task<int> GetLastNumber() => this.GetLastNumber<LeaseVO>();

        /// <summary>The unit the lease is stored with, so a lease moved to another unit can free the old one.</summary>
        public async Task<Guid> GetRealEstateUnit(LeaseVO lease)
        {
            return await Session.CreateQuery("SELECT lease.RealEstateUnit.Id FROM LeaseVO as lease WHERE lease.Id = :id")
                .SetParameter("id", lease.Id)
                .UniqueResultAsync<Guid>();
        }

        /// <summary>The stored status of the unit, whatever the unit object in memory says.</summary>
        public async Task<RealEstateUnitVO.Statuses> getRealEstateUnitStatus(RealEstateUnitVO realEstateUnit)
        {
            return await Session.CreateQuery("SELECT unit.Status FROM RealEstateUnitVO as unit WHERE unit.Id = :id")
                .SetParameter("id", realEstateUnit.Id)
                .UniqueResultAsync<RealEstateUnitVO.Statuses>();
        }

        public async Task<IList<ConditionVO>> getLeaseConditions(Guid leaseId)
        {
            return await Session.CreateQuery("FROM ConditionVO as condition WHERE condition.Lease.Id = :id ORDER BY condition.ItemSequence")
                .SetParameter("id", leaseId)
                .ListAsync<ConditionVO>();
        }

        public async Task<IList<LeaseVoucherVO>> getLeaseVouchers(Guid leaseId)
        {
            return await Session.CreateQuery(@"
            FROM LeaseVoucherVO as leaseVoucher
                LEFT JOIN FETCH leaseVoucher.Voucher
            WHERE leaseVoucher.LeaseParent.Id = :id")
                .SetParameter("id", leaseId)
                .ListAsync<LeaseVoucherVO>();
        }

        /// <summary>The link of an invoice to its lease, or null when the invoice is not a lease's.</summary>
        public async Task<LeaseInvoiceVO> getLeaseInvoice(Guid invoiceId)
        {
            return await Session.CreateQuery("FROM LeaseInvoiceVO as leaseInvoice WHERE leaseInvoice.Invoice.Id = :id")
                .SetParameter("id", invoiceId)
                .SetMaxResults(1)
                .UniqueResultAsync<LeaseInvoiceVO>();
        }

        /// <summary>
        /// One row per lease: id, cash count and total, cheque (and PDC) count and total, returned
        /// cheque count and amount, PDC count and amount left, collected cheque count and amount
        /// paid. Deleted vouchers and cheques are left out, returned cheques count only as returned.
        /// </summary>
        public async Task<IList> getLeasePayments(List<Guid> leaseIds, bool isUnitReport = false)
        {
            const string vouchers = "FROM VoucherVO as v WHERE v.Lease.Id = lease.Id AND v.IsDeleted = false";
            const string cheques = "FROM VoucherChequeVO as c JOIN c.VoucherMain as v WHERE v.Lease.Id = lease.Id AND v.IsDeleted = false AND c.IsDeleted = false";
            return await RunHQLAsync($@"
            SELECT lease.Id,
                (SELECT COUNT(v.Id) {vouchers} AND v.VoucherType = :cash AND v.LocalTotal > 0),
                (SELECT COALESCE(SUM(v.LocalTotal), 0) {vouchers} AND v.VoucherType = :cash),
                (SELECT COUNT(c.Id) {cheques} AND v.VoucherType IN (:chequeTypes) AND c.chequeStatus <> :returned),
                (SELECT COALESCE(SUM(c.LocalAmount), 0) {cheques} AND v.VoucherType IN (:chequeTypes) AND c.chequeStatus <> :returned),
                (SELECT COUNT(c.Id) {cheques} AND c.chequeStatus = :returned),
                (SELECT COALESCE(SUM(c.LocalAmount), 0) {cheques} AND c.chequeStatus = :returned),
                (SELECT COUNT(c.Id) {cheques} AND v.VoucherType = :pdc AND c.chequeStatus <> :returned),
                (SELECT COALESCE(SUM(c.AmountLeft), 0) {cheques} AND v.VoucherType = :pdc AND c.chequeStatus <> :returned),
                (SELECT COUNT(c.Id) {cheques} AND v.VoucherType IN (:chequeTypes) AND c.AmountPaid > 0 AND c.chequeStatus <> :returned),
                (SELECT COALESCE(SUM(c.AmountPaid), 0) {cheques} AND v.VoucherType IN (:chequeTypes) AND c.AmountPaid > 0 AND c.chequeStatus <> :returned)
            FROM LeaseVO as lease
            WHERE lease.Id IN (:leaseIds)", new()
            {
                ("cash", VoucherVO.VoucherTypes.Cash),
                ("pdc", VoucherVO.VoucherTypes.PDC),
                ("chequeTypes", new[] { VoucherVO.VoucherTypes.Cheque, VoucherVO.VoucherTypes.PDC }),
                ("returned", VoucherChequeVO.ChequeStatuses.Returned),
                ("leaseIds", leaseIds.Count == 0 ? new List<Guid> { Guid.Empty } : leaseIds)
            });
        }

        /// <summary>One row per tenant: tenant id, number of leases, running leases and the latest end date.</summary>
        public async Task<IList<object[]>> getTenantLeaseInfo(List<Guid> customerIds)
        {
            return await RunHQLAsync<object[]>(@"
            SELECT lease.Tenant.Id, COUNT(lease.Id), SUM(CASE WHEN lease.Status = :running THEN 1 ELSE 0 END), MAX(lease.EndDate)
            FROM LeaseVO as lease
            WHERE lease.Tenant.Id IN (:customerIds)
            GROUP BY lease.Tenant.Id", new()
            {
                ("running", LeaseVO.Statuses.Running),
                ("customerIds", customerIds.Count == 0 ? new List<Guid> { Guid.Empty } : customerIds)
            });
        }

        /// <summary>Rows of every lease's additional fee: id, fee code, local and English name, amount.</summary>
        public async Task<IList> GetLeaseAdditionalFees()
        {
            return await Session.CreateQuery(@"
            SELECT fee.Id, additionalFee.Code, additionalFee.LocalName, additionalFee.EnglishName, fee.Amount
            FROM LeaseAdditionalFeeVO as fee
                JOIN fee.AdditionalFee as additionalFee
            ORDER BY additionalFee.Code").ListAsync();
        }

        /// <summary>Rows of the given leases' additional fees: id, amount with tax, invoiced flag, lease id.</summary>
        public async Task<IList> FetchLeaseAdditionalFees(List<LeaseVO> leases)
        {
            return await RunHQLAsync(@"
            SELECT fee.Id, fee.AmountIncludeTax, fee.IsInvoiced, fee.Lease.Id
            FROM LeaseAdditionalFeeVO as fee
            WHERE fee.Lease.Id IN (:leaseIds)", new() { ("leaseIds", leases.Select(o => o.Id).ToList()) });
        }

        /// <summary>One row per unit that has a lease: latest check-out date, latest start date, unit id and unit status.</summary>
        public async Task<IList<object[]>> GetUnitLeaseDateRanges(List<Guid> unitIds)
        {
            return await RunHQLAsync<object[]>(@"
            SELECT MAX(lease.CheckOutDate), MAX(lease.StartDate), unit.Id, unit.Status
            FROM LeaseVO as lease
                JOIN lease.RealEstateUnit as unit
            WHERE unit.Id IN (:unitIds)
            GROUP BY unit.Id, unit.Status", new() { ("unitIds", unitIds) });
        }

        /// <summary>
        /// The lease list and report: one row per lease in the column order LeaseBE.GetLeaseReportBy
        /// reads. Zero for toCode means no upper bound; an empty id or a null filter keeps all. The
        /// payment flags are kept for the callers: payments come through getLeasePayments.
        /// </summary>
        public async Task<IList> GetLeaseReportBy(string code, DateTime from, DateTime to, Guid parentId, int fromCode, int toCode, CostCenterVO costCenter,
            CustomerSupplierVO tenant, RentPriceVO.RentalKinds? rentalKind, RealEstateUnitVO realEstateUnit, LeaseVO.Statuses? status,
            LeaseVO.Kinds? kind, LeaseVO.DateSearch dateSearch, Guid unitTypeId, List<Guid> realEstateIds, Guid leaseId,
            bool PaymentCashCount, bool CashTotal, bool PaymentChequeCount, bool ChequeTotal, bool YearlyRentalPrice,
            bool ReturnedChequeCount, bool ReturnedChequeAmount, bool PDCCount, bool PDCAmountLeft, bool CollectdChequeCount, bool CollectdChequeAmountPaid)
        {
            var parameters = new List<(string Name, object Value)>
            {
                ("from", from), ("to", to), ("fromCode", fromCode), ("toCode", toCode == 0 ? int.MaxValue : toCode), ("yearly", RentPriceVO.RentalKinds.Yearly)
            };
            var where = $" AND lease.{dateSearch} BETWEEN :from AND :to AND lease.Number BETWEEN :fromCode AND :toCode" + RealEstateCondition(realEstateIds, parameters);
            void Filter(bool apply, string condition, string name, object value)
            {
                if (!apply) return;
                where += condition;
                parameters.Add((name, value));
            }
            Filter(!string.IsNullOrEmpty(code), " AND (lease.Code LIKE :code OR lease.LocalName LIKE :code OR lease.EnglishName LIKE :code OR tenant.LocalName LIKE :code OR tenant.EnglishName LIKE :code)", "code", $"%{code}%");
            Filter(parentId != Guid.Empty, " AND realEstate.Id = :parentId", "parentId", parentId);
            Filter(costCenter != null, " AND unit.CostCenter.Id = :costCenter", "costCenter", costCenter?.Id);
            Filter(tenant != null, " AND tenant.Id = :tenant", "tenant", tenant?.Id);
            Filter(rentalKind != null, " AND lease.RentalKind = :rentalKind", "rentalKind", rentalKind);
            Filter(realEstateUnit != null, " AND unit.Id = :unit", "unit", realEstateUnit?.Id);
            Filter(status != null, " AND lease.Status = :status", "status", status);
            Filter(kind != null, " AND lease.Kind = :kind", "kind", kind);
            Filter(unitTypeId != Guid.Empty, " AND unitType.Id = :unitType", "unitType", unitTypeId);
            Filter(leaseId != Guid.Empty, " AND lease.Id = :leaseId", "leaseId", leaseId);

            return await RunHQLAsync($@"
            SELECT lease.Id, lease.LocalName, lease.EnglishName, lease.Code, lease.Number, lease.RentalKind, lease.StartDate, lease.EndDate, lease.Note,
                lease.Status, lease.Kind, lease.ContractDate, lease.CheckOutDate, lease.RentalValue, lease.Insurance, lease.ManagementRevenueValue, lease.OtherFee,
                lease.CreationStartDateTime, lease.CreationEndDateTime, userCreated.Id, userCreated.LocalName, userCreated.EnglishName,
                tenant.Id, tenant.LocalName, tenant.EnglishName, tenant.CellPhone, tenant.Email,
                unit.Id, unit.LocalName, unit.EnglishName, realEstate.LocalName, realEstate.EnglishName, realEstate.Code,
                unitType.LocalName, unitType.EnglishName, propertyTax.LocalName, propertyTax.EnglishName, managementTax.LocalName, managementTax.EnglishName,
                lease.PropertyTaxAmount, lease.ManagementTaxAmount, unit.Note,
                (SELECT MAX(rentPrice.Price) FROM RentPriceVO as rentPrice WHERE rentPrice.RealEstateUnit.Id = unit.Id AND rentPrice.RentalKind = :yearly),
                classification.LocalName, classification.EnglishName,
                lease.DailyRentalFee, lease.IsPreviousInsuranceReturn, lease.UnitCount, lease.LeaseType, tenant.TaxNumber, lease.IsInsuranceReturn
            {LeaseJoins}
                JOIN lease.Tenant as tenant
                LEFT JOIN lease.UserCreated as userCreated
                LEFT JOIN lease.PropertyTax as propertyTax
                LEFT JOIN lease.ManagementTax as managementTax
                LEFT JOIN lease.Classification as classification
            WHERE 1 = 1 {where}
            ORDER BY lease.Number", parameters);
        }

        /// <summary>Rows [voucher date, count, total] of the leases' cash vouchers dated in the period.</summary>
        public async Task<IList> GetCashTotal(DateTime from, DateTime to, IList<Guid> realEstateIds, BranchVO branch)
        {
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to), ("cash", VoucherVO.VoucherTypes.Cash) };
            return await RunHQLAsync($@"
            SELECT v.VoucherDate, COUNT(v.Id), SUM(v.LocalTotal)
            FROM VoucherVO as v
                JOIN v.Lease as lease
                JOIN lease.RealEstateUnit as unit
                LEFT JOIN unit.RealEstate as realEstate
                LEFT JOIN realEstate.Parent as parent
            WHERE v.IsDeleted = false AND v.VoucherType = :cash AND v.VoucherDate BETWEEN :from AND :to {RealEstateCondition(realEstateIds, parameters)}
            GROUP BY v.VoucherDate", parameters);
        }

        /// <summary>Rows [cheque date, count, amount paid] of the leases' cheques with a payment, returned ones left out.</summary>
        public Task<IList> GetCollectdChequeAmountPaid(DateTime from, DateTime to, IList<Guid> realEstateIds, BranchVO branch)
            => ChequeRows("SUM(c.AmountPaid)", "c.AmountPaid > 0 AND c.chequeStatus <> :returned", from, to, realEstateIds);

        /// <summary>Rows [cheque date, count, amount] of the leases' returned cheques.</summary>
        public Task<IList> GetReturnedChequeAmount(DateTime from, DateTime to, IList<Guid> realEstateIds, BranchVO branch)
            => ChequeRows("SUM(c.LocalAmount)", "c.chequeStatus = :returned", from, to, realEstateIds);

        private async Task<IList> ChequeRows(string sum, string condition, DateTime from, DateTime to, IList<Guid> realEstateIds)
        {
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to), ("returned", VoucherChequeVO.ChequeStatuses.Returned) };
            return await RunHQLAsync($@"
            SELECT c.ChequeDate, COUNT(c.Id), {sum}
            FROM VoucherChequeVO as c
                JOIN c.VoucherMain as v
                JOIN v.Lease as lease
                JOIN lease.RealEstateUnit as unit
                LEFT JOIN unit.RealEstate as realEstate
                LEFT JOIN realEstate.Parent as parent
            WHERE v.IsDeleted = false AND c.IsDeleted = false AND {condition} AND c.ChequeDate BETWEEN :from AND :to {RealEstateCondition(realEstateIds, parameters)}
            GROUP BY c.ChequeDate", parameters);
        }

        /// <summary>Rows [start date, count, total including tax] of the leases starting in the period.</summary>
        public async Task<IList> GetLeaseTotalIncludingTax(DateTime from, DateTime to, IList<Guid> realEstateIds, BranchVO branch)
        {
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to) };
            return await RunHQLAsync($@"
            SELECT lease.StartDate, COUNT(lease.Id),
                SUM(lease.RentalValue + lease.Insurance + lease.ManagementRevenueValue + lease.OtherFee + lease.PropertyTaxAmount + lease.ManagementTaxAmount)
            {LeaseJoins}
            WHERE lease.StartDate BETWEEN :from AND :to {RealEstateCondition(realEstateIds, parameters)}
            GROUP BY lease.StartDate", parameters);
        }

        /// <summary>The four collection sets of the dashboard, in the order LeaseBE merges them: cash, collected cheques, returned cheques, totals.</summary>
        public async Task<IList> GetLeaseRentalValueBy(DateTime from, DateTime to, List<Guid> realEstateIds, BranchVO branch)
        {
            return new ArrayList
            {
                await GetCashTotal(from, to, realEstateIds, branch),
                await GetCollectdChequeAmountPaid(from, to, realEstateIds, branch),
                await GetReturnedChequeAmount(from, to, realEstateIds, branch),
                await GetLeaseTotalIncludingTax(from, to, realEstateIds, branch)
            };
        }

        /// <summary>Rows [unit status, count] of the units whose leases overlap the period.</summary>
        public async Task<IList> GetLeasesStatus(DateTime from, DateTime to, IList<Guid> realEstateIds, BranchVO branch)
        {
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to) };
            return await RunHQLAsync($@"
            SELECT unit.Status, COUNT(DISTINCT unit.Id)
            {LeaseJoins}
            WHERE lease.StartDate <= :to AND lease.EndDate >= :from {RealEstateCondition(realEstateIds, parameters)}
            GROUP BY unit.Status", parameters);
        }

        /// <summary>Rows [unit type tax kind, count] of the running leases whose end date has passed.</summary>
        public async Task<IList> GetLeaseExpiredBy(IList<Guid> realEstateIds, BranchVO branch)
        {
            var parameters = new List<(string Name, object Value)> { ("now", DateTime.Now), ("running", LeaseVO.Statuses.Running) };
            return await RunHQLAsync($@"
            SELECT unitType.TaxKind, COUNT(lease.Id)
            {LeaseJoins}
            WHERE lease.Status = :running AND lease.EndDate < :now AND unitType.TaxKind IS NOT NULL {RealEstateCondition(realEstateIds, parameters)}
            GROUP BY unitType.TaxKind", parameters);
        }

        /// <summary>
        /// Rows [date, count] of the leases whose date property (StartDate, EndDate...) falls in the
        /// period, grouped by that date. Without allStatuses only leases still running count; a kind
        /// and an extra HQL condition (over lease, unit and unitType) narrow the set further.
        /// </summary>
        public async Task<IList> GetLeaseExpiryStatus(DateTime from, DateTime to, IList<Guid> realEstateIds, BranchVO branch, string dateProperty,
            bool allStatuses, LeaseVO.Kinds? kind, string condition, bool withUnitType = false)
        {
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to) };
            var where = RealEstateCondition(realEstateIds, parameters);
            if (!allStatuses)
            {
                where += " AND lease.Status = :running";
                parameters.Add(("running", LeaseVO.Statuses.Running));
            }
            if (kind != null)
            {
                where += " AND lease.Kind = :kind";
                parameters.Add(("kind", kind));
            }
            if (!string.IsNullOrEmpty(condition))
                where += " AND " + condition;
            return await RunHQLAsync($@"
            SELECT lease.{dateProperty}, COUNT(lease.Id)
            {LeaseJoins}
            WHERE lease.{dateProperty} BETWEEN :from AND :to {where}
            GROUP BY lease.{dateProperty}", parameters);
        }
    }
}
