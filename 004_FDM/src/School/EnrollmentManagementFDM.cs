/*
 * Gives callers one entry point for school enrollments: listing, creating, saving, deleting and
 * loading them. It also offers related lookups on buses, customer hierarchies, school invoice
 * settings, item attributes and vouchers. Each method creates a new business or data access object
 * for one call and returns that call's result unchanged. GetItemAttributeInnerPurchased is the
 * only method that runs synchronously. An enrollment can be loaded by Guid through the business
 * layer or by code straight from the data layer.
 */
using Business.School;
using Data.DAO.Accounts;
using Data.DAO.School;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.School;
using Data.VO.Store;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.School
{
    public class EnrollmentManagementFDM : FDMBase
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public Data.UserVO User { get; set; }
        }

        async public Task<IList<EnrollmentManagementVO>> GetEnrollmentsBy(Search search)
        {
            // Only the inherited Code, From and To reach the business query.
            return await new EnrollmentManagementBE().GetEnrollmentBy(search.Code, search.From, search.To);
        }

        async public Task<string> Delete(EnrollmentManagementVO enrollment)
        {
            return await new EnrollmentManagementBE().Delete(enrollment);

        }

        async public Task<string> Persist(EnrollmentManagementVO enrollment)
        {
            return await new EnrollmentManagementBE().Persist(enrollment);

        }

        async public Task<EnrollmentManagementVO> GetNewEnrollment()
        {
            return await new EnrollmentManagementBE().GetNew();

        }

        async public Task<EnrollmentManagementVO> getEnrollmentBy(System.Guid enrollmentId)
        {
            return await new EnrollmentManagementBE().getBy(enrollmentId);
        }

        /// <summary>
        /// Asks CustomerSupplierDAO for the ids under parentId, so enrollment data is not
        /// consulted.
        /// </summary>
        async public Task<List<System.Guid>> GetAllChildrenIds(System.Guid parentId)
        {
            return await new CustomerSupplierDAO().GetAllChildrenIds(parentId);
        }

        /// <summary>
        /// The count comes straight from the data layer for the given bus, and no business object
        /// sits in between.
        /// </summary>
        async public Task<int> GetFetchingLeft(BusVO bus)
        {
            return await new EnrollmentManagementDAO().GetFetchingLeft(bus);
        }
        /// <summary>
        /// Same route as GetFetchingLeft: a direct data layer count for the given bus.
        /// </summary>
        async public Task<int> GetDroppingLeft(BusVO bus)
        {
            return await new EnrollmentManagementDAO().GetDroppingLeft(bus);
        }


        /// <summary>
        /// Goes through SchoolSettingBE, while SchoolSettingFDM's method of the same name reads
        /// SchoolSettingDAO directly.
        /// </summary>
        async public Task<InvoicePropertiesVO> getSchoolInvoiceProperty()
        {
            return await new Business.Settings.SchoolSettingBE().SchoolInvoiceProperty();

        }

        public object GetItemAttributeInnerPurchased(ItemAttributeVO.Kinds kind, System.Guid itemId, StoreVO store)
        {
            return new ItemAttributeDAO().GetItemAttributeInnerPurchased(kind, itemId, store);
        }

        /// <summary>
        /// The second argument is fixed to true, so callers of this method cannot choose it.
        /// </summary>
        async public Task<string> RemoveToRecycle(VoucherVO voucher)
        {
            return await new Business.Accounts.VoucherBE().RemoveToRecycle(voucher, true);
        }

        /// <summary>
        /// Unlike the Guid overload, this lookup by code asks EnrollmentManagementDAO directly and
        /// returns one enrollment.
        /// </summary>
        async public Task<EnrollmentManagementVO> getEnrollmentBy(string code)
        {
            return await new EnrollmentManagementDAO().GetEnrollmentsBy(code);
        }


    }
}
