/*
 * Reads and checks maintenance contracts through the inherited NHibernate session. Contract
 * numbers are kept per contract property, so the number lookup and the first, last, next and
 * previous methods all take the property id. Each of these turns a number into an id and then
 * loads the contract through GetMaintenanceContractById, which fetches the property, customer and
 * order request and then initialises the contract's lists. LoadMaintenanceContract copies those
 * loaded lists onto an instance the caller already holds. The search assembles its WHERE clause
 * from the optional filters, and the invoice and voucher lookups go from a linked document back to
 * its contract.
 */
using System;
using Data.DAO.Commons;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using NHibernate;

namespace Data.DAO.Maintenance
{
    /// <summary>
    /// Data access for maintenance contracts: a contract with its lists, numbering per contract
    /// property, duplicate checks, its requests, and the links of invoices and vouchers to it.
    /// </summary>
    public class MaintenanceContractDAO : RepositoryBase
    {
        /// <summary>The contract with its property, order request and lists loaded; null when no contract has the id.</summary>
        public async Task<MaintenanceContractVO> GetMaintenanceContractById(Guid maintenanceContractId)
        {
            // The LEFT JOIN FETCH clauses keep contracts that lack a property, customer or order
            // request, and load the references they do have in the same query.
            var contract = await Session.CreateQuery(@"
            FROM MaintenanceContractVO as contract
                LEFT JOIN FETCH contract.MaintenanceContractProperty
                LEFT JOIN FETCH contract.Customer
                LEFT JOIN FETCH contract.OrderRequest
            WHERE contract.Id = :id")
                .SetParameter("id", maintenanceContractId)
                .UniqueResultAsync<MaintenanceContractVO>();
            // When no contract has the id, nothing is initialised and null is returned.
            if (contract != null)
            {
                // The lists are loaded one after another once the contract is in hand.
                // OrderRequest?.OrderItems passes null when the contract has no order request.
                foreach (var list in new object[] { contract.ContractKinds, contract.ContractConditions, contract.ContractOrders, contract.ContractInvoices, contract.ContractVouchers, contract.InstallmentList, contract.OrderRequest?.OrderItems })
                    await NHibernateUtil.InitializeAsync(list);
            }
            return contract;
        }

        public async Task<MaintenanceContractVO> GetMaintenanceContractByNumber(int number, Guid maintenanceContractPropertyId)
        {
            // Only the id is selected, and the contract is then loaded through
            // GetMaintenanceContractById so it comes back with the same references and lists
            // loaded. SetMaxResults(1) limits the query to a single id even if two contracts of
            // the property share the number.
            var id = await Session.CreateQuery("SELECT contract.Id FROM MaintenanceContractVO as contract WHERE contract.Number = :number AND contract.MaintenanceContractProperty.Id = :propertyId")
                .SetParameter("number", number)
                .SetParameter("propertyId", maintenanceContractPropertyId)
                .SetMaxResults(1)
                .UniqueResultAsync<Guid?>();
            // A null id means that no contract of the property has the number, and no second query
            // runs.
            return id == null ? null : await GetMaintenanceContractById(id.Value);
        }

        /// <summary>The highest contract number of the property; 0 when it has none.</summary>
        public async Task<int> GetLastNumber(Guid maintenanceContractPropertyId)
        {
            // getLast uses this number to find the last contract.
            return await Session.CreateQuery("SELECT MAX(contract.Number) FROM MaintenanceContractVO as contract WHERE contract.MaintenanceContractProperty.Id = :propertyId")
                .SetParameter("propertyId", maintenanceContractPropertyId)
                .UniqueResultAsync<int>();
        }

        public async Task<MaintenanceContractVO> getFirst(Guid maintenanceContractPropertyId)
        {
            // The lowest number of the property is resolved and then loaded through the number
            // lookup, the same way as getLast.
            var number = await Session.CreateQuery("SELECT MIN(contract.Number) FROM MaintenanceContractVO as contract WHERE contract.MaintenanceContractProperty.Id = :propertyId")
                .SetParameter("propertyId", maintenanceContractPropertyId)
                .UniqueResultAsync<int>();
            return await GetMaintenanceContractByNumber(number, maintenanceContractPropertyId);
        }

        /// <summary>
        /// This takes two queries: one for the highest number and one to load the contract that
        /// holds it.
        /// </summary>
        public async Task<MaintenanceContractVO> getLast(Guid maintenanceContractPropertyId)
            => await GetMaintenanceContractByNumber(await GetLastNumber(maintenanceContractPropertyId), maintenanceContractPropertyId);

        /// <summary>The property's contract with the next higher (lower) number; null at the end.</summary>
        public Task<MaintenanceContractVO> getNext(int number, Guid maintenanceContractPropertyId) => GetNeighbour(number, maintenanceContractPropertyId, "MIN", ">");

        public Task<MaintenanceContractVO> getPrevious(int number, Guid maintenanceContractPropertyId) => GetNeighbour(number, maintenanceContractPropertyId, "MAX", "<");

        /// <summary>
        /// Next is the smallest number above the given one, and previous is the largest number
        /// below it. For example, with numbers 3, 5 and 9, number 5 gives 9 as next and 3 as
        /// previous, while number 9 has no next, so MIN returns null. The aggregate and comparison
        /// are written into the HQL text, and they come only from getNext and getPrevious.
        /// </summary>
        private async Task<MaintenanceContractVO> GetNeighbour(int number, Guid maintenanceContractPropertyId, string aggregate, string comparison)
        {
            var neighbour = await Session.CreateQuery($"SELECT {aggregate}(contract.Number) FROM MaintenanceContractVO as contract WHERE contract.MaintenanceContractProperty.Id = :propertyId AND contract.Number {comparison} :number")
                .SetParameter("propertyId", maintenanceContractPropertyId)
                .SetParameter("number", number)
                .UniqueResultAsync<int?>();
            // A null neighbour means the end of the property's numbering, and null is returned
            // without loading anything.
            return neighbour == null ? null : await GetMaintenanceContractByNumber(neighbour.Value, maintenanceContractPropertyId);
        }

        /// <summary>Contracts whose code or customer's name contains the text, by number.</summary>
        public async Task<IList<MaintenanceContractVO>> GetMaintenanceContracts(string text)
        {
            // A null text gives the pattern "%%", which matches any non-null code. The customer is
            // left-joined, so contracts without a customer can still match on their code.
            return await Session.CreateQuery(@"
            FROM MaintenanceContractVO as contract LEFT JOIN FETCH contract.Customer as customer
            WHERE contract.Code LIKE :text OR customer.LocalName LIKE :text OR customer.EnglishName LIKE :text
            ORDER BY contract.Number")
                .SetParameter("text", $"%{text}%")
                .ListAsync<MaintenanceContractVO>();
        }

        /// <summary>Loads the lists of the given contract in place.</summary>
        public async Task LoadMaintenanceContract(MaintenanceContractVO maintenanceContract)
        {
            // The contract is reloaded by id. Only the lists and the order request are copied onto
            // the caller's instance; its other fields stay as they were.
            var contract = await GetMaintenanceContractById(maintenanceContract.Id);
            // When no stored contract has the id, the caller's instance is left unchanged.
            if (contract == null)
                return;
            maintenanceContract.ContractKinds = contract.ContractKinds;
            maintenanceContract.ContractConditions = contract.ContractConditions;
            maintenanceContract.ContractOrders = contract.ContractOrders;
            maintenanceContract.ContractInvoices = contract.ContractInvoices;
            maintenanceContract.ContractVouchers = contract.ContractVouchers;
            maintenanceContract.InstallmentList = contract.InstallmentList;
            // The order request is copied too, so the caller receives it with its OrderItems
            // already loaded.
            maintenanceContract.OrderRequest = contract.OrderRequest;
        }

        /// <summary>
        /// The contract list: contracts whose date (the one the search names; check-out is the cancel
        /// date) lies in the period and whose number lies between the codes (zero for toCode: no upper
        /// bound); each filter left null or empty keeps all.
        /// </summary>
        public async Task<IList<MaintenanceContractVO>> GetMaintenanceContractsBy(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, string code,
            CostCenterVO costCenter, CustomerSupplierVO customer, LeaseVO.DateSearch dateSearch, CustomerSupplierVO insuranceCompany, CustomerSupplierVO maintenanceCompany,
            MaintenanceModuleVO maintenanceElement, MaintenanceModuleVO maintenanceModel, RealEstateUnitVO realEstateUnit, RentPriceVO.RentalKinds? rentalKind,
            RepresentativeVO representative, MaintenanceContractPropertyVO maintenanceContractProperty)
        {
            // CheckOutDate is mapped to CanceledDate. Any other DateSearch value's name is used
            // directly as a contract property name, so each such value must match a mapped date
            // property of MaintenanceContractVO.
            var date = dateSearch == LeaseVO.DateSearch.CheckOutDate ? nameof(MaintenanceContractVO.CanceledDate) : dateSearch.ToString();
            // A toCode of zero becomes int.MaxValue, so the number range has no upper bound. For
            // example, fromCode 10 with toCode 0 keeps numbers from 10 upward.
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to), ("fromCode", fromCode), ("toCode", toCode == 0 ? int.MaxValue : toCode) };
            // The date range and number range are always part of the clause; the optional filters
            // are appended after them.
            var where = $"contract.{date} BETWEEN :from AND :to AND contract.Number BETWEEN :fromCode AND :toCode";
            where += parameters.Given(
                (string.IsNullOrEmpty(code) ? null : $"%{code}%", " AND (contract.Code LIKE :code OR customer.LocalName LIKE :code OR customer.EnglishName LIKE :code)", "code"),
                (branch?.Id, " AND contract.Branch.Id = :branch", "branch"),
                (costCenter?.Id, " AND contract.CostCenter.Id = :costCenter", "costCenter"),
                (customer?.Id, " AND customer.Id = :customer", "customer"),
                (insuranceCompany?.Id, " AND contract.InsuranceCompany.Id = :insuranceCompany", "insuranceCompany"),
                (maintenanceCompany?.Id, " AND contract.MaintenanceCompany.Id = :maintenanceCompany", "maintenanceCompany"),
                (maintenanceElement?.Id, " AND contract.MaintenanceElement.Id = :element", "element"),
                (maintenanceModel?.Id, " AND contract.MaintenanceModel.Id = :model", "model"),
                (realEstateUnit?.Id, " AND contract.RealEstateUnit.Id = :unit", "unit"),
                (rentalKind, " AND contract.RentalKind = :rentalKind", "rentalKind"),
                (representative?.Id, " AND contract.Representative.Id = :representative", "representative"),
                (maintenanceContractProperty?.Id, " AND contract.MaintenanceContractProperty.Id = :property", "property"));
            // The alias customer declared here is the one the code and customer filters refer to.
            return await RunHQLAsync<MaintenanceContractVO>($@"
            FROM MaintenanceContractVO as contract
                LEFT JOIN FETCH contract.Customer as customer
                LEFT JOIN FETCH contract.MaintenanceContractProperty
            WHERE {where}
            ORDER BY contract.Number", parameters);
        }

        /// <summary>The code of the property's contract with the highest number; null when it has none.</summary>
        public async Task<string> GetLastMaintenanceContractCode(Guid maintenanceContractPropertyId)
        {
            // The subquery finds the property's highest number, and the outer MAX picks a single
            // code even if several contracts share that number. When the property has no
            // contracts, no row matches and MAX gives null.
            return await Session.CreateQuery(@"
            SELECT MAX(contract.Code) FROM MaintenanceContractVO as contract
            WHERE contract.MaintenanceContractProperty.Id = :propertyId
            AND contract.Number = (SELECT MAX(contract2.Number) FROM MaintenanceContractVO as contract2 WHERE contract2.MaintenanceContractProperty.Id = :propertyId)")
                .SetParameter("propertyId", maintenanceContractPropertyId)
                .UniqueResultAsync<string>();
        }

        public Task<bool> isCodeExist(MaintenanceContractVO maintenanceContract) => this.IsCodeExist<MaintenanceContractVO>(maintenanceContract.Id, maintenanceContract.Code);

        /// <summary>Whether another contract of the same property holds the number.</summary>
        public async Task<bool> isNumberExist(MaintenanceContractVO maintenanceContract)
        {
            // The contract's own id is excluded, so saving an existing contract with its own
            // number is not a duplicate. Numbers are only compared within the same property:
            // number 7 in one property does not clash with number 7 in another.
            return await Session.CreateQuery(@"
            SELECT COUNT(contract.Id) FROM MaintenanceContractVO as contract
            WHERE contract.Number = :number AND contract.MaintenanceContractProperty.Id = :propertyId AND contract.Id <> :id")
                .SetParameter("number", maintenanceContract.Number)
                .SetParameter("propertyId", maintenanceContract.MaintenanceContractProperty?.Id ?? Guid.Empty)
                .SetParameter("id", maintenanceContract.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>How many maintenance requests were made under the contract.</summary>
        public async Task<int> IsContractHasAnyRequest(Guid maintenanceContractId)
        {
            // The result is a count of requests, not a flag, and zero means no requests. The HQL
            // COUNT comes back as a long and is narrowed to an int.
            return (int)await Session.CreateQuery("SELECT COUNT(request.Id) FROM MaintenanceRequestVO as request WHERE request.MaintenanceContract.Id = :id")
                .SetParameter("id", maintenanceContractId)
                .UniqueResultAsync<long>();
        }

        /// <summary>The link of an invoice to its contract, with the contract; null when the invoice is no contract's.</summary>
        public async Task<MaintenanceContractInvoiceVO> getMaintenanceContractInvoice(Guid invoiceId)
        {
            // The inner JOIN FETCH returns a link only together with its contract, and it loads
            // that contract's invoice links in the same query.
            return await Session.CreateQuery(@"
            FROM MaintenanceContractInvoiceVO as link
                JOIN FETCH link.MaintenanceContract as contract
                LEFT JOIN FETCH contract.ContractInvoices
            WHERE link.MaintenanceInvoice.Id = :id")
                .SetParameter("id", invoiceId)
                .SetMaxResults(1)
                .UniqueResultAsync<MaintenanceContractInvoiceVO>();
        }

        /// <summary>The link of a voucher to its contract, with the contract; null when the voucher is no contract's.</summary>
        public async Task<MaintenanceContractVoucherVO> getMaintenanceContractVoucherByVoucherId(Guid voucherId)
        {
            // As with invoices, the link is returned only together with its contract, and the
            // contract's voucher links are loaded in the same query.
            return await Session.CreateQuery(@"
            FROM MaintenanceContractVoucherVO as link
                JOIN FETCH link.MaintenanceContract as contract
                LEFT JOIN FETCH contract.ContractVouchers
            WHERE link.MaintenanceVoucher.Id = :id")
                .SetParameter("id", voucherId)
                .SetMaxResults(1)
                .UniqueResultAsync<MaintenanceContractVoucherVO>();
        }
    }
}
