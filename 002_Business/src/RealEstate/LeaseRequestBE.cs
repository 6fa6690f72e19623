/*
 * Turns lease requests into leases, creates new requests with fresh codes and numbers, checks and
 * saves requests, and maps raw query rows into request objects. Every data call goes through one
 * DAO instance held for the object's lifetime. Conversion builds an unsaved lease and resolves the
 * tenant by looking up existing customers before falling back to a new one.
 */
using Business.Accounts;
using Business.Commons;
using Data;
using Data.DAO.RealEstate;
using Data.Search.RealEstate;
using Data.VO.RealEstate;
using System.Collections;

namespace Business.RealEstate
{
    public class LeaseRequestBE
    {
        /// <summary>
        /// Created with the instance and reused by every method, so all calls on one object share
        /// this DAO.
        /// </summary>
        private LeaseRequestDAO _dao = new LeaseRequestDAO();

        /// <summary>
        /// Returns a lease filled from the request but does not save it. The tenant is matched by
        /// cell phone, then email, then name, and the first lookup that returns a customer wins.
        /// </summary>
        public async Task<LeaseVO> ConvertLeaseRequestToLease(Guid leaseRequestId)
        {
            LeaseRequestVO leaseRequest = await GetLeaseRequestBy(leaseRequestId);
            LeaseVO lease = await new LeaseBE().GetNewLease();
            lease.RealEstateUnit = leaseRequest.RealEstateUnit;
            lease.RentalKind = leaseRequest.RentalKind;
            // A missing date becomes the current time, so a request with no dates yields a lease
            // that starts and ends now.
            lease.StartDate = leaseRequest.StartDate ?? DateTime.Now;
            lease.EndDate = leaseRequest.EndDate ?? DateTime.Now;
            var B = new CustomerSupplierBE();
            if (!string.IsNullOrEmpty(leaseRequest.TenantCellPhone))
                lease.Tenant = await B.getCustomerSupplierByCellPhone(leaseRequest.TenantCellPhone);
            // Each later lookup runs only if the earlier ones found nothing and its own field is
            // non-empty.
            if (lease.Tenant == null && !string.IsNullOrEmpty(leaseRequest.TenantEmail))
                lease.Tenant = await B.getCustomerSupplierByTenantEmail(leaseRequest.TenantEmail);
            if (lease.Tenant == null && !string.IsNullOrEmpty(leaseRequest.TenantName))
                lease.Tenant = await B.getCustomerSupplierByTenantName(leaseRequest.TenantName);
            if (lease.Tenant == null)
            {
                // No match was found, so a new customer is built and given the request's contact
                // details. It is not saved here.
                lease.Tenant = await B.GetNewCustSupp(null, Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer);
                lease.Tenant.LocalName = leaseRequest.TenantName;
                lease.Tenant.CellPhone = leaseRequest.TenantCellPhone;
                lease.Tenant.Email = leaseRequest.TenantEmail;
            }
            return lease;
        }

        public async Task<LeaseRequestVO> GetLeaseRequestBy(Guid id)
        {
            return await _dao.GetLeaseRequestBy(id);
        }

        public async Task<IList<LeaseRequestVO>> GetLeaseRequestListBy(LeaseRequestSH search)
        {
            // Each row is an object array in a fixed column order, and i is reset to zero for
            // every row.
            IList rawData = await _dao.GetLeaseRequestListBy(search);
            IList<LeaseRequestVO> leaseRequestList = new List<LeaseRequestVO>();
            int i = 0;
            foreach (object[] row in rawData)
            {
                i = 0;
                LeaseRequestVO leaseRequest = new LeaseRequestVO();
                leaseRequest.Id = (Guid)row[i++];
                leaseRequest.Code = Convert.ToString(row[i++]);
                leaseRequest.Number = Convert.ToInt32(row[i++]);
                leaseRequest.TenantName = Convert.ToString(row[i++]);
                leaseRequest.TenantCellPhone =
                    Convert.ToString(row[i++]);
                leaseRequest.TenantEmail = Convert.ToString(row[i++]);
                // An unboxing cast, so the column must hold the enum or its exact underlying type,
                // or the cast throws.
                leaseRequest.RentalKind =
               (RentPriceVO.RentalKinds)row[i++];
                // A null column gives a null date.
                leaseRequest.StartDate = (DateTime?)row[i++];
                leaseRequest.EndDate = (DateTime?)row[i++];
                // The unit's id, code and names are read only when the unit id column is not null.
                // Otherwise i skips the four unit columns so its position still matches the row.
                if (row[i] != null)
                {
                    leaseRequest.RealEstateUnit = new RealEstateUnitVO();
                    leaseRequest.RealEstateUnit.Id = (Guid)row[i++];
                    leaseRequest.RealEstateUnit.Code = Convert.ToString(row[i++]);
                    leaseRequest.RealEstateUnit.LocalName = Convert.ToString(row[i++]);
                    leaseRequest.RealEstateUnit.EnglishName = Convert.ToString(row[i++]);
                }
                else
                    i = i + 4;
                leaseRequestList.Add(leaseRequest);
            }
            return leaseRequestList;
        }

        public async Task<LeaseRequestVO> GetNewLeaseRequest()
        {
            LeaseRequestVO leaseRequest = new LeaseRequestVO();
            // Code and number come from two separate DAO calls on the same empty request.
            leaseRequest.Code = await _dao.GetNextUniqueCode<LeaseRequestVO>(leaseRequest);
            leaseRequest.Number = await _dao.GetNextUniqueNumber<LeaseRequestVO>(leaseRequest);
            return leaseRequest;
        }

        public async Task<string> Persist(LeaseRequestVO leaseRequest)
        {
            // Validation runs first, so a bad request throws before anything is written. It may
            // also fill EndDate.
            Validation(leaseRequest);
            return await _dao.PersistAsync(leaseRequest);
        }

        private void Validation(LeaseRequestVO leaseRequest)
        {
            // TenantName is the only required field. Dates are checked only when StartDate is set:
            // start on the 10th and end on the 5th throws on EndDate, while a missing end is set
            // equal to the start.
            if (string.IsNullOrEmpty(leaseRequest.TenantName))
                throw new BEException("TenantName", BEException.MessageNumber.FieldIsRequired);
            if (leaseRequest.StartDate != null)
            {
                if (leaseRequest.EndDate != null)
                {
                    if (leaseRequest.StartDate > leaseRequest.EndDate)
                        throw new BEException("EndDate", BEException.MessageNumber.DateLessThan);
                }
                else
                    leaseRequest.EndDate = leaseRequest.StartDate;
            }
        }
    }
}
