/*
 * Exposes customer and supplier operations as a thin async facade: each method builds a fresh
 * CustomerSupplierBE, CustomerSupplierDAO, RepresentativeBE or LeaseBE and awaits one call on it,
 * returning that result unchanged. Plain reads such as GetAll, GetFirst, GetLast, GetNext,
 * GetPrevious and the main-account lookup go straight to the DAO. Saving, deleting, importing,
 * transferring and the filtered list go through the business layer. The class declares no fields
 * and each call builds its own object, so no state is shared and the methods may be called in any
 * order. The nested Search type carries the filter values unpacked by GetCustomerSupplyListBy.
 */
namespace FDM.Accounts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using Business.Accounts;
    using Business.Accounts.Representative;
    using Business.RealEstate;
    using Business.Settings;
    using Data;
    using Data.DAO.Accounts;
    using Data.VO.Accounts;
    using Data.VO.Accounts.Representative;
    using Data.VO.Commons;
    using Data.VO.Construction;
    using Data.VO.CRM;
    using Data.VO.RealEstate;
    using FDM;

    /// <summary>
    /// FDM.Accounts.CustomerSupplierFDM
    /// </summary>
    /// <date>11/07/2009</date>
    public class CustomerSupplierFDM : FDMBase
    {
        /// <summary>
        /// Searching class for filtering.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            /// <summary>
            /// Gets/sets FromCode for filtering.
            /// </summary>
            /// <date>03/07/2009 22:17</date>
            public int FromCode { get; set; }

            /// <summary>
            /// Gets/sets ToCode for filtering.
            /// </summary>
            /// <date>03/07/2009 22:17</date>
            public int ToCode { get; set; }

            /// <summary>
            /// Forwarded as the second argument of CustomerSupplierBE.GetAll; Guid.Empty when the
            /// caller leaves it unset.
            /// </summary>
            public System.Guid ParentId { get; set; }

            /// <summary>
            /// Has no initialiser, so it stays null unless the caller assigns a list, and null is
            /// then what reaches the business layer.
            /// </summary>
            public IList<System.Guid> RepIds { get; set; }

            /// <summary>
            /// Guid.Empty when unset; passed to the business layer as given.
            /// </summary>
            public System.Guid CustomerId { get; set; }

            /// <summary>
            /// Holds the enum's zero value when unset, and that value is forwarded as the kind
            /// filter.
            /// </summary>
            public CustomerSupplierVO.Kinds Kind { get; set; }

            /// <summary>
            /// False by default; passed as the last argument of the filtered lookup.
            /// </summary>
            public bool IncludeLeads { get; set; }
        }

        /// <summary>
        /// Reads straight from the DAO, skipping the business layer, for the given kind and node
        /// type.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> GetAll(CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType)
        {
            return await new CustomerSupplierDAO().GetAll(kind, nodeType);
        }

        /// <summary>
        /// It gets all the customer suppliers from a database using necessary search parameters.
        /// </summary>
        /// <param name="search">Search parameters (search string, filter string, start item number, max item number.</param>
        /// <returns>All customers from a database</returns>
        /// <date>17.03.2008</date>
        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> GetCustomerSupplyListBy(Search search)
        {
            // Several of these arguments are Guids or lists, so a swapped position would still
            // compile. The order is Code, ParentId, Kind, the base To date, RepIds, CustomerId,
            // IncludeLeads.
            return await new CustomerSupplierBE().GetAll(search.Code, search.ParentId, search.Kind, search.To, search.RepIds, search.CustomerId, search.IncludeLeads);
        }

        /// <summary>
        /// The business layer builds the new record from the given parent and kind, and that record
        /// is returned as is.
        /// </summary>
        public async System.Threading.Tasks.Task<CustomerSupplierVO> GetNewCustSupp(CustomerSupplierVO parent, CustomerSupplierVO.Kinds kind)
        {
            return await new CustomerSupplierBE().GetNewCustSupp(parent, kind);
        }

        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> GetCustomerSuppliersByMainAccount(Guid mainAccountId)
        {
            return await new CustomerSupplierDAO().GetCustomerSuppliersByMainAccount(mainAccountId);
        }

        /// <summary>
        /// It persists the customer.
        /// </summary>
        /// <param name="custSupp">Customer or Supplier</param>
        /// <param name="addAccount">It gets whether the main account is formed by its own view/credit rights or accepts the parent's.</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<string> Persist(CustomerSupplierVO custSupp, bool addAccount)
        {
            // The third argument is fixed to false, so callers of this facade cannot set it.
            // addAccount is passed through as given.
            return await new CustomerSupplierBE().Persist(custSupp, addAccount, false);
        }

        public async System.Threading.Tasks.Task<string> Delete(CustomerSupplierVO custSupp)
        {
            return await new CustomerSupplierBE().Delete(custSupp);
        }

        public async System.Threading.Tasks.Task<CustomerSupplierVO> GetDataFromIdReader(CustomerSupplierVO custSupp)
        {
            return await new CustomerSupplierBE().GetDataFromIdReader(custSupp);
        }

        /// <summary>
        /// The whole DataTable and the template record go to the business layer in one call, and
        /// the returned string comes back unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<string> ImportFromExcel(CustomerSupplierVO custSupp, DataTable list, bool addAccount)
        {
            return await new CustomerSupplierBE().ImportFromExcel(custSupp, list, addAccount);
        }

        public async System.Threading.Tasks.Task<CustomerSupplierVO> GetLast(CustomerSupplierVO.Kinds kind)
        {
            return await new CustomerSupplierDAO().GetLast(kind);
        }

        public async System.Threading.Tasks.Task<string> Transfer(IList<CustomerSupplierVO> list, CustomerSupplierVO fromCategory, CustomerSupplierVO toCategory)
        {
            return await new CustomerSupplierBE().Transfer(list, fromCategory, toCategory);
        }

        public async System.Threading.Tasks.Task<CustomerSupplierVO> GetFirst(CustomerSupplierVO.Kinds kind)
        {
            return await new CustomerSupplierDAO().GetFirst(kind);
        }

        /// <summary>
        /// GetNext and GetPrevious pass the number and kind to the DAO unchanged. Any behaviour at
        /// either end of the sequence is decided there.
        /// </summary>
        public async System.Threading.Tasks.Task<CustomerSupplierVO> GetNext(int number, CustomerSupplierVO.Kinds kind)
        {
            return await new CustomerSupplierDAO().GetNext(number, kind);
        }

        public async System.Threading.Tasks.Task<CustomerSupplierVO> GetPrevious(int number, CustomerSupplierVO.Kinds kind)
        {
            return await new CustomerSupplierDAO().GetPrevious(number, kind);
        }

        /// <summary>
        /// Goes through RepresentativeBE rather than CustomerSupplierBE for the representative link
        /// record.
        /// </summary>
        public async System.Threading.Tasks.Task<string> DeleteCustomerSupplierRepresentative(CustomerSupplierRepresentativeVO customerSupplierRepresentative)
        {
            return await new RepresentativeBE().DeleteCustomerSupplierRepresentative(customerSupplierRepresentative);
        }

        public async System.Threading.Tasks.Task<AccountVO> GetCustomerSupplierAccoun(CustomerSupplierVO customerSupplier)
        {
            return await new CustomerSupplierBE().GetCustomerSupplierAccoun(customerSupplier);
        }

        /// <summary>
        /// Returns no value, so the caller gets back only completion; UpdateOpeningBalance and
        /// getCustSuppContact behave the same way.
        /// </summary>
        public async System.Threading.Tasks.Task GetCustomerSupplierCode(CustomerSupplierVO custSupp)
        {
            await new CustomerSupplierBE().GetCustomerSupplierCode(custSupp);
        }

        public async System.Threading.Tasks.Task UpdateOpeningBalance(CustomerSupplierVO customerSupplier)
        {
            await new CustomerSupplierBE().UpdateOpeningBalance(customerSupplier);
        }

        /// <summary>
        /// Two overloads share this name. This one goes through the business layer with codes, a
        /// read-only flag and an existing list, while the Guid overload below reads the DAO
        /// directly.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(List<string> customerCodes, bool readOnly, IList<CustomerSupplierVO> customerSuppliers)
        {
            return await new CustomerSupplierBE().GetCustomerSuppliersBy(customerCodes, readOnly, customerSuppliers);
        }

        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(System.Guid id)
        {
            return await new CustomerSupplierDAO().GetCustomerSuppliersBy(id);
        }

        /// <summary>
        /// Lease data comes from LeaseBE and is returned as a non-generic IList.
        /// </summary>
        public async System.Threading.Tasks.Task<IList> getTenantLeaseInfo(List<Guid> customerListId)
        {
            return await new LeaseBE().getTenantLeaseInfo(customerListId);
        }

        public async System.Threading.Tasks.Task<string> ImportItemSpecialPricesFromExcel(DataTable dataTable, CustomerSupplierVO custSupp)
        {
            return await new CustomerSupplierBE().ImportItemSpecialPricesFromExcel(dataTable, custSupp);
        }

        public async System.Threading.Tasks.Task getCustSuppContact(CustomerSupplierVO custSupp)
        {
            await new CustomerSupplierBE().getCustSuppContact(custSupp);
        }

        public async System.Threading.Tasks.Task<IList<CardLogVO>> GetCardLogListBy(CustomerSupplierVO custSupp)
        {
            return await new CustomerSupplierBE().GetCardLogListBy(custSupp);
        }

        public async System.Threading.Tasks.Task<IList<RepresentativeVO>> GetRepresentativeList()
        {
            // Guid.Empty, an empty string and Kinds.None are passed as the filter values, and the
            // list is whatever RepresentativeBE.GetBy returns for them.
            return await new RepresentativeBE().GetBy(Guid.Empty, string.Empty, RepresentativeVO.Kinds.None);
        }
    }
}
