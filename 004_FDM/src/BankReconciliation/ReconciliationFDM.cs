/*
 * Gives callers one entry point for bank reconciliations. Each call builds its own helper: a
 * ReconciliationBE for creating, saving, deleting, refreshing teachers and Excel import or export,
 * or a ReconciliationDAO for lookups and moving from record to record. No instance keeps state, so
 * the methods can be called in any order. The nested Search class gathers the filter values, with
 * the date range and branch coming from BaseFromToSearch. Account balances are read from the
 * accounts AccountDAO, not the reconciliation one.
 */
using Business.BankReconciliation;
using Data.DAO.BankReconciliation;
using Data.VO.Accounts;
using Data.VO.BankReconciliation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.BankReconciliation
{
    public class ReconciliationFDM : FDMBase
    {
        public async Task<ReconciliationVO> GetNewReconciliation(ReconciliationVO reconciliation)
        {
            return await new ReconciliationBE().GetNewReconciliation(reconciliation);
        }

        /// <summary>
        /// Lookups are overloaded by Guid, by String code and by Search; the first two return one
        /// reconciliation and the Search form returns a list.
        /// </summary>
        public async Task<ReconciliationVO> GetReconciliationBy(Guid reconciliationId)
        {
            return await new ReconciliationDAO().GetReconciliationBy(reconciliationId);
        }

        public async Task<String> Persist(ReconciliationVO reconciliation)
        {
            return await new ReconciliationBE().Persist(reconciliation);
        }

        public async Task<String> ReconciliationDelete(Guid ReconciliationId)
        {
            return await new ReconciliationBE().ReconciliationDelete(ReconciliationId);
        }

        public async Task<ReconciliationVO> GetReconciliationBy(String code)
        {
            return await new ReconciliationDAO().GetReconciliationBy(code);
        }

        public async Task<ReconciliationVO> GetFirst()
        {
            return await new ReconciliationDAO().GetFirst();
        }

        public async Task<ReconciliationVO> GetLast()
        {
            return await new ReconciliationDAO().GetLast();
        }

        /// <summary>
        /// The number goes unchanged to the DAO, which decides which record is the next one;
        /// GetPrevious works the same way.
        /// </summary>
        public async Task<ReconciliationVO> GetNext(Int32 number)
        {
            return await new ReconciliationDAO().GetNext(number);
        }

        public async Task<ReconciliationVO> GetPrevious(Int32 number)
        {
            return await new ReconciliationDAO().GetPrevious(number);
        }

        public class Search : BaseFromToSearch
        {
            public Int32 FromCode { get; set; }
            public Int32 ToCode { get; set; }
            public String? Note { get; set; }
            public Guid AccountId { get; set; }
            /// <summary>
            /// The id lists start out empty rather than null, so callers can add ids without
            /// creating the lists first.
            /// </summary>
            public List<Guid> UserIds { get; set; } = new List<Guid>();
            public List<Guid> CustomerIds { get; set; } = new List<Guid>();
            public List<Guid> CostCenterIds { get; set; } = new List<Guid>();
            public CostCenterVO? CostCenter { get; set; } = null;
            public CurrencyVO? Currency { get; set; } = null;
        }

        public async Task<IList<ReconciliationVO>> GetReconciliationBy(Search search)
        {
            // Unpacks the search into the DAO's positional parameters in this order: date range,
            // code range, account, branch, customer ids, user ids and note text.
            return await new ReconciliationDAO().GetReconciliationBy(search.From, search.To, search.FromCode, search.ToCode,
                search.AccountId, search.Branch,
                search.CustomerIds, search.UserIds, search.Note);
        }

        public async Task<Decimal> GetAccountBalance(Guid accountId, DateTime toDate)
        {
            // Uses the fully qualified accounts AccountDAO to read the balance of accountId up to
            // toDate.
            return await new Data.DAO.Accounts.AccountDAO().GetAccountBalance(accountId, toDate);
        }

        public void SaveDataTableToExcel(DataTable UnFoundRecords, String fileName)
        {
            // Calls a static method on ReconciliationBE, so no instance is created here.
            ReconciliationBE.SaveDataTableToExcel(UnFoundRecords, fileName);
        }

        public async Task<String> RefreshTeachers(ReconciliationVO reconciliation)
        {
            return await new ReconciliationBE().RefreshTeachers(reconciliation);
        }
        public String ExportToExcel(ReconciliationVO reconciliation)
        {
            return new ReconciliationBE().ExportToExcel(reconciliation);
        }

        /// <summary>
        /// Both lists are passed by ref, so if the BE assigns new lists the caller sees them; the
        /// returned String is whatever the BE gives back.
        /// </summary>
        public String ImportReconciliationFromExcel(DataTable list, ref IList<ReconciliationTeacherVO> teacherDebitList, ref IList<ReconciliationTeacherVO> teacherCreditList)
        {
            return new ReconciliationBE().ImportReconciliationFromExcel(list, ref teacherDebitList, ref teacherCreditList);
        }
    }
}
