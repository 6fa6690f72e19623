/*
 * Holds one account's aggregated input debit and credit totals, optionally tied to a cost center,
 * as plain settable properties with no logic of their own.
 */
using System;
using System.Data.SqlClient;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using System.Security.Principal;
using System.Net.Sockets;
using Data.VO;
using Data;
using Business;


namespace Business.Accounts
{
    public class AggregatedVoucherItems
    {
        public Guid AccountId { get; set; }
        public Guid? CostCenterId { get; set; }
        public CostCenterVO CostCenter { get; set; }
        public decimal TotalInputDebit { get; set; }
        public decimal TotalInputCredit { get; set; }
    }
}
