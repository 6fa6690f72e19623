/*
 * Returns teacher records for a search request as DTOs. The request dates go through ValidatePast
 * and ValidateFuture. Account IDs come from the request's account numbers, or from its
 * customer/supplier codes when the numbers resolve to none. Ledger settings then shape the
 * business-layer query, and the result is mapped to TeacherDTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Accounts;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using DTO.Models.Accounts;
using Business;
using Business.Commons;
using Data.DAO.Settings;

namespace DTO.Management.Accounts
{
    public class TeacherManager : ManagerBase
    {
        TeacherBE _be = new TeacherBE();
        public async Task<IList<TeacherDTO>> GetTeacherList(TeacherSearch req)
        {
            DateTime fromDate = req.FromDate.ValidatePast(20);
            DateTime toDate = req.ToDate.ValidateFuture(10);
            // Account numbers are turned into strings before the lookup, and a null number list is
            // passed on as null.
            IList<Guid> accountIDList = await CommonBE.GetIdListOptionalBy<AccountVO>(req.AccountNumberList?.Select(number => number.ToString()).ToList(), "AccountCodeList");
            IList<Guid> customerSupplierIDList = new List<Guid>();
            // The fallback fills both the account ID list and the customer/supplier ID list from
            // the matching customer/supplier accounts.
            if (accountIDList.Count == 0)
            {
                var customerSupplierBE = new CustomerSupplierBE();
                var customerSupplierList = await customerSupplierBE.GetCustomerSupplierAccountListBy(req.CustomerSupplierCodeList, req.CustomerSupplierKind);
                (accountIDList, customerSupplierIDList) = await customerSupplierBE.GetCustomerSupplierAccountIdListBy(customerSupplierList);
            }
            IList<Guid> costCenterIDList = new List<Guid>();
            // If neither lookup yields an account, the request fails with FieldIsRequired under
            // "AccountCodeList".
            if (accountIDList == null || accountIDList.Count == 0)
                throw new BEException("AccountCodeList", BEException.MessageNumber.FieldIsRequired);
            CurrencyVO localCurrency = await new CurrencyBE().GetLocalCurrency();
            var ledgerSetting = await new CustomerSupplierSettingDAO().GetLedgerSetting();
            // The cost-center list is always empty here. GroupByDate, AggregationAccounts and
            // AggregationEntryVouchers default to false when their setting is null.
            IList<TeacherVO> teacherList = await _be.GetTeacherBy("", accountIDList.ToList(), customerSupplierIDList.ToList(), costCenterIDList.ToList(), fromDate, toDate,
                   localCurrency, 0, 0, null, null, true, CostCenterVO.RangeKinds.All, (bool)(ledgerSetting["GroupByDate"] ?? false), (bool)(ledgerSetting["AggregationAccounts"] ?? false),
                   false,"","", (bool)(ledgerSetting["AggregationEntryVouchers"] ?? false),"",false,true,(bool)ledgerSetting["EnableAging"], (int)ledgerSetting["PeriodDays"], (int)ledgerSetting["PeriodCount"], (Data.VO.Commons.CommonVO.ToggleOption)ledgerSetting["FetchAll"]);
            return mapper.MapList<TeacherDTO>(teacherList);
        }
    }
}
