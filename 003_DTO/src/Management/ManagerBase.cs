/*
 * One static AutoMapper instance, built from every registered profile, is shared by all managers
 * deriving from this class. The class also loads an entity graph a few association steps deep
 * through the NHibernate session and then clears the session, so the loaded objects stay usable
 * detached from it.
 */
using AutoMapper;
using Business;
using Data;
using Microsoft.Extensions.Logging;
using DTO.Models;
using DTO.Models.Accounts;
using DTO.Models.Store;
using DTO.Models.RealEstate;

namespace DTO.Management
{
    public class ManagerBase
    {

        static ILoggerFactory loggerFactory = new LoggerFactory();
        /// <summary>
        /// Static and built once for the type, so a manager can only map types whose profile is
        /// added in this list.
        /// </summary>
        public static IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.AddProfile<AccountProfile>();

            cfg.AddProfile<Models.Commons.BranchProfile>();

            cfg.AddProfile<VoucherPropertyProfile>();

            cfg.AddProfile<VoucherProfile>();

            cfg.AddProfile<VoucherItemProfile>();

            cfg.AddProfile<VoucherChequeProfile>();

            cfg.AddProfile<CustomerSupplierProfile>();

            cfg.AddProfile<OrderPropertyProfile>();

            cfg.AddProfile<OrderProfile>();

            cfg.AddProfile<OrderItemProfile>();

            cfg.AddProfile<ItemProfile>();

            cfg.AddProfile<InvoicePropertyProfile>();

            cfg.AddProfile<InvoiceProfile>();

            cfg.AddProfile<InvoiceItemProfile>();

            cfg.AddProfile<StoreProfile>();

            cfg.AddProfile<RealEstateProfile>();

            cfg.AddProfile<RealEstateUnitProfile>();

            cfg.AddProfile<RealEstateTemplateProfile>();

            cfg.AddProfile<LeaseProfile>();

            cfg.AddProfile<CurrencyProfile>();
            cfg.AddProfile<ItemAttributeProfile>();
            cfg.AddProfile<TaxProfile>();
            cfg.AddProfile<TeacherProfile>();
            cfg.AddProfile<Models.Store.InvoiceItemMovementProfile>();
            cfg.AddProfile<Models.Accounts.CostCenterProfile>();
            cfg.AddProfile<Models.HR.EmployeeProfile>();
            cfg.AddProfile<Models.HR.HRDictionaryProfile>();

        }).CreateMapper();

        /// <summary>
        /// The business saves records read apart from its session, as the screens hand them in: what
        /// the record reaches in a few steps (an invoice's rows, voucher and its lines, their
        /// references) is loaded, then the session lets it go.
        /// </summary>
        protected static async Task ReadApart(object record)
        {
            // Loading has to finish before the session is cleared, because proxies still
            // uninitialized at that point can no longer be filled from it; the reference-equality
            // set compares objects by identity, not by entity Equals.
            await Load(record, 3, new HashSet<object>(ReferenceEqualityComparer.Instance));
            Data.DAO.RepositoryBase.SessionClear();
        }

        private static async Task Load(object value, int depth, HashSet<object> seen)
        {
            // Stops on null, once depth drops below zero, or on an object already visited, which
            // also breaks cycles such as row back to its invoice.
            if (value == null || depth < 0 || !seen.Add(value))
                return;
            await NHibernate.NHibernateUtil.InitializeAsync(value);
            // A collection does not use up a step: its elements are visited at the same depth as
            // the collection itself.
            if (value is global::System.Collections.IEnumerable list)
            {
                foreach (var element in list.Cast<object>().ToList())
                    await Load(element, depth, seen);
                return;
            }
            // GetClass gives the real entity type behind a proxy; a type with no class metadata is
            // not walked further.
            var metadata = Data.DAO.RepositoryBase.Session.SessionFactory.GetClassMetadata(NHibernate.NHibernateUtil.GetClass(value));
            if (metadata == null)
                return;
            // Only association-typed properties are followed, one step deeper each; from depth 3,
            // objects reached at depth 0 are initialized but go no further.
            foreach (var name in metadata.PropertyNames.Where((_, i) => metadata.PropertyTypes[i].IsAssociationType))
                await Load(metadata.GetPropertyValue(value, name), depth - 1, seen);
        }
    }

}
