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
    /// Data access for maintenance jobs: a job with its detail lines, their stages and stage items,
    /// numbering per job property, duplicate checks and the link of an invoice to its job.
    /// </summary>
    public class MaintenanceJobDAO : RepositoryBase
    {
        /// <summary>The job with its details, each detail's stage and items, and its invoices; null when no job has the id.</summary>
        public async Task<MaintenanceJobVO> GetMaintenanceJobById(Guid maintenanceJobId)
        {
            var job = await Session.CreateQuery(@"
            FROM MaintenanceJobVO as job
                LEFT JOIN FETCH job.MaintenanceJobProperty
                LEFT JOIN FETCH job.Customer
            WHERE job.Id = :id")
                .SetParameter("id", maintenanceJobId)
                .UniqueResultAsync<MaintenanceJobVO>();
            if (job == null)
                return null;
            await NHibernateUtil.InitializeAsync(job.MaintenanceJobInvoices);
            await NHibernateUtil.InitializeAsync(job.MaintenanceJobDetails);
            foreach (var detail in job.MaintenanceJobDetails)
            {
                if (detail.MaintenanceJobStage != null)
                    await NHibernateUtil.InitializeAsync(detail.MaintenanceJobStage.MaintenanceStageItems);
            }
            return job;
        }

        private async Task<MaintenanceJobVO> GetMaintenanceJobByNumber(int number, Guid maintenanceJobPropertyId)
        {
            var id = await Session.CreateQuery("SELECT job.Id FROM MaintenanceJobVO as job WHERE job.Number = :number AND job.MaintenanceJobProperty.Id = :propertyId")
                .SetParameter("number", number)
                .SetParameter("propertyId", maintenanceJobPropertyId)
                .SetMaxResults(1)
                .UniqueResultAsync<Guid?>();
            return id == null ? null : await GetMaintenanceJobById(id.Value);
        }

        /// <summary>The highest job number of the property; 0 when it has no job.</summary>
        public async Task<int> GetLastNumber(Guid maintenanceJobPropertyId)
        {
            return await Session.CreateQuery("SELECT MAX(job.Number) FROM MaintenanceJobVO as job WHERE job.MaintenanceJobProperty.Id = :propertyId")
                .SetParameter("propertyId", maintenanceJobPropertyId)
                .UniqueResultAsync<int>();
        }

        private async Task<int> GetFirstNumber(Guid maintenanceJobPropertyId)
        {
            return await Session.CreateQuery("SELECT MIN(job.Number) FROM MaintenanceJobVO as job WHERE job.MaintenanceJobProperty.Id = :propertyId")
                .SetParameter("propertyId", maintenanceJobPropertyId)
                .UniqueResultAsync<int>();
        }

        public async Task<MaintenanceJobVO> getFirst(Guid maintenanceJobPropertyId)
            => await GetMaintenanceJobByNumber(await GetFirstNumber(maintenanceJobPropertyId), maintenanceJobPropertyId);

        public async Task<MaintenanceJobVO> getLast(Guid maintenanceJobPropertyId)
            => await GetMaintenanceJobByNumber(await GetLastNumber(maintenanceJobPropertyId), maintenanceJobPropertyId);

        /// <summary>Steps by exactly one number, so a gap in the numbering gives null.</summary>
        public async Task<MaintenanceJobVO> getNext(int number, Guid maintenanceJobPropertyId)
            => await GetMaintenanceJobByNumber(number + 1, maintenanceJobPropertyId);

        public async Task<MaintenanceJobVO> getPrevious(int number, Guid maintenanceJobPropertyId)
            => await GetMaintenanceJobByNumber(number - 1, maintenanceJobPropertyId);

        /// <summary>
        /// The job list: jobs created in the period whose number lies between the codes (zero for
        /// toCode: no upper bound), of the branch through their property (a property of no branch
        /// serves all); the representative is the sender or the receiver; each filter left null or
        /// empty keeps all.
        /// </summary>
        public async Task<IList<MaintenanceJobVO>> GetMaintenanceJobsBy(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, string code,
            CustomerSupplierVO customer, CustomerSupplierVO insuranceCompany, CustomerSupplierVO maintenanceCompany, RealEstateUnitVO realEstateUnit,
            RepresentativeVO representative, MaintenanceJobPropertyVO maintenanceJobProperty, MaintenanceJobVO.Statuses? status, MaintenanceRequestVO.Priorities? priority)
        {
            var parameters = new List<(string Name, object Value)> { ("from", from), ("to", to), ("fromCode", fromCode), ("toCode", toCode == 0 ? int.MaxValue : toCode) };
            var where = "job.CreatedDate BETWEEN :from AND :to AND job.Number BETWEEN :fromCode AND :toCode";
            where += parameters.Given(
                (string.IsNullOrEmpty(code) ? null : $"%{code}%", " AND (job.Code LIKE :code OR job.SpecialNumber LIKE :code OR customer.LocalName LIKE :code OR customer.EnglishName LIKE :code)", "code"),
                (branch?.Id, " AND (jobProperty.Branch IS NULL OR jobProperty.Branch.Id = :branch)", "branch"),
                (customer?.Id, " AND customer.Id = :customer", "customer"),
                (insuranceCompany?.Id, " AND job.InsuranceCompany.Id = :insuranceCompany", "insuranceCompany"),
                (maintenanceCompany?.Id, " AND job.MaintenanceCompany.Id = :maintenanceCompany", "maintenanceCompany"),
                (realEstateUnit?.Id, " AND job.RealEstateUnit.Id = :unit", "unit"),
                (representative?.Id, " AND (job.Sender.Id = :representative OR job.Receiver.Id = :representative)", "representative"),
                (maintenanceJobProperty?.Id, " AND jobProperty.Id = :property", "property"),
                (status, " AND job.Status = :status", "status"),
                (priority, " AND job.Priority = :priority", "priority"));
            return await RunHQLAsync<MaintenanceJobVO>($@"
            FROM MaintenanceJobVO as job
                LEFT JOIN FETCH job.Customer as customer
                LEFT JOIN FETCH job.MaintenanceJobProperty as jobProperty
            WHERE {where}
            ORDER BY job.Number", parameters);
        }

        /// <summary>The code of the property's job with the highest number; null when it has no job.</summary>
        public async Task<string> GetMaintenanceJobCode(Guid maintenanceJobPropertyId)
        {
            return await Session.CreateQuery(@"
            SELECT MAX(job.Code) FROM MaintenanceJobVO as job
            WHERE job.MaintenanceJobProperty.Id = :propertyId
            AND job.Number = (SELECT MAX(job2.Number) FROM MaintenanceJobVO as job2 WHERE job2.MaintenanceJobProperty.Id = :propertyId)")
                .SetParameter("propertyId", maintenanceJobPropertyId)
                .UniqueResultAsync<string>();
        }

        /// <summary>Whether another job holds the code.</summary>
        public Task<bool> isCodeExist(MaintenanceJobVO maintenanceJob) => this.IsCodeExist<MaintenanceJobVO>(maintenanceJob.Id, maintenanceJob.Code);

        /// <summary>Whether another job of the same property holds the number.</summary>
        public async Task<bool> isNumberExist(MaintenanceJobVO maintenanceJob)
        {
            return await Session.CreateQuery(@"
            SELECT COUNT(job.Id) FROM MaintenanceJobVO as job
            WHERE job.Number = :number AND job.MaintenanceJobProperty.Id = :propertyId AND job.Id <> :id")
                .SetParameter("number", maintenanceJob.Number)
                .SetParameter("propertyId", maintenanceJob.MaintenanceJobProperty.Id)
                .SetParameter("id", maintenanceJob.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>The link of an invoice to its job (by the invoice's id) with the job's details loaded; null when the invoice is no job's.</summary>
        public async Task<MaintenanceJobInvoiceVO> GetMaintenanceJobInvoiceById(Guid invoiceId)
        {
            var link = await Session.CreateQuery("FROM MaintenanceJobInvoiceVO as link WHERE link.Invoice.Id = :id")
                .SetParameter("id", invoiceId)
                .SetMaxResults(1)
                .UniqueResultAsync<MaintenanceJobInvoiceVO>();
            if (link != null)
                await GetMaintenanceJobById(link.MaintenanceJob.Id);
            return link;
        }
    }
}
