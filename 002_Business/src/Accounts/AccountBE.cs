/*
 * Manages the chart of accounts: it generates account codes, validates and saves accounts, deletes
 * them, imports them from a data table and builds an aging report for receivables and payables.
 * Saving always runs validation first. Validation can assign a missing code through the same code
 * generator that GetNewAccount uses. Persist may then also create a linked customer or supplier
 * record. ImportFromExcel checks every row through validation before it persists any row. The
 * aging report takes the DAO's per-period result sets and applies end-of-period credits or debits
 * to the oldest period first.
 */
using System;
using System.Collections.Generic;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Commons;
using Business.Tools;
using System.Linq;
using System.Data;
using System.ComponentModel;
using Data;

namespace Business.Accounts
{
    /// <summary>
    /// Business entity for AccountVO. Each method works through the instance-level DAO or through
    /// DAOs it creates locally.
    /// </summary>
    public class AccountBE : BaseBE<AccountVO>
    {
        /// <summary>
        /// Shared by the code generation, validation, child lookup, delete and import methods of
        /// this instance.
        /// </summary>
        private AccountDAO dao = new AccountDAO();
        /// <summary>
        /// Collects the Sub leaves found by GetSubAccounts. It lives on the instance, and
        /// GetChildren returns this same list object.
        /// </summary>
        private IList<AccountVO> subAccounts = new List<AccountVO>();

        /// <summary>
        /// Generat new account and set it's code and account type and branch name
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<AccountVO> GetNewAccount(AccountVO parent)
        {
            // Builds an unsaved account. It takes the generated code from GetLastAccountCode, and
            // the account type and branch from the parent when there is one. A null parent yields
            // a root account with no account type or branch copied.
            AccountVO account = new AccountVO();
            AccountFinalDAO daoAccountFinal = new AccountFinalDAO();
            account.Code = await GetLastAccountCode(account, parent); ;
            if (parent != null)
                account.AccountType = parent.AccountType;
            account.Parent = parent;
            if (parent != null)
                if (parent.Branch != null)
                    account.Branch = parent.Branch;

            return account;
        }
        /// <summary>
        /// get last code of account
        /// </summary>
        /// <param name="account"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<long> GetLastAccountCode(AccountVO account, AccountVO parent)
        {
            // A root code is 1000 plus the DAO's last root code.
            if (parent is null)
            {
                // Root accounts are numbered from 1000 upward, so a last root code of 3 gives
                // 1003. This branch does not check whether the code already exists.
                account.Code = Convert.ToInt64(1000 + await dao.GetLastRootCode());
            }
            else if (parent is not null)
            {
                // The first child of a group gets the parent's code followed by AccountLevel + 1
                // zeros. For example, parent 1003 at level 0 gives 10030, and parent 10031 at
                // level 1 gives 1003100. Later children take their code from the DAO.
                bool isFirstItemInGroup = await dao.isFirstItemInGroup(parent.Id);
                if (isFirstItemInGroup)
                    account.Code = Convert.ToInt64(parent.Code.ToString() + "0".PadLeft(parent.AccountLevel + 1, '0'));
                else
                    account.Code = Convert.ToInt64(await dao.GetNewCode(parent));

                // The candidate code is passed through StringLib.GetLastDigit before the
                // uniqueness loop. The loop then works on that result.
                account.Code = Convert.ToInt64(StringLib.GetLastDigit(account.Code.ToString()));
                // Steps the code up by one until the DAO reports it unused. If 10030 and 10031 are
                // both taken, the result is 10032.
                while (await dao.IsExistCode(account))
                {
                    account.Code = account.Code + 1;
                }

            }
            // The method writes the code into account.Code as well as returning it, so callers get
            // the value both ways.
            return account.Code;
        }
        /// <summary>
        /// @Description :    save account
        /// </summary>
        /// <param name="account"></param>
        /// <returns>id account</returns>
        public async System.Threading.Tasks.Task<string> Persist(AccountVO account)
        {
            AccountFinalDAO daoAccountFinal = new AccountFinalDAO();
            CustomerSupplierVO customer = new CustomerSupplierVO();
            CustomerSupplierDAO daoCustomerSupplier = new CustomerSupplierDAO();
            string id;
            // Runs first and throws BEException on any rule it breaks, so nothing below runs for
            // an invalid account. It may also assign account.Code and filter the sub-allocation
            // and cost-center lists.
            await validation(account);
            #region create customer and supplier and add it to account by node type == endchild 

            // A linked customer or supplier is created only for a new account (Guid.Empty id) of
            // node type Sub whose account type is receivable or payable. Receivable gives a
            // Customer; payable gives a Supplier.
            if (account.Id == Guid.Empty && account.Type == AccountVO.NodeTypes.Sub)
            {
                if (account.AccountType == AccountVO.AccountTypes.AccountsReceivable || account.AccountType == AccountVO.AccountTypes.AccountsPayable)
                {
                    customer.NodeType = CustomerSupplierVO.NodeTypes.Sub;
                    customer.LocalName = account.LocalName;
                    customer.EnglishName = account.EnglishName;
                    customer.Account = account;
                    if (account.AccountType == AccountVO.AccountTypes.AccountsReceivable)
                    {
                        // The number comes from the DAO for that kind, and the code is its string
                        // form. Code being non-null is what later marks the record for saving.
                        customer.Number = await daoCustomerSupplier.GetLastNumber(CustomerSupplierVO.Kinds.Customer);
                        customer.Code = customer.Number.ToString();
                        customer.Kind = CustomerSupplierVO.Kinds.Customer;
                    }
                    else if (account.AccountType == AccountVO.AccountTypes.AccountsPayable)
                    {
                        customer.Number = await daoCustomerSupplier.GetLastNumber(CustomerSupplierVO.Kinds.Supplier);
                        customer.Code = customer.Number.ToString();
                        customer.Kind = CustomerSupplierVO.Kinds.Supplier;
                    }
                }
            }

            #endregion

            #region get account final vo from account type on account 
            // The AccountFinal reference is always looked up again from the current AccountType. A
            // value already set on the account is replaced.
            account.AccountFinal = await daoAccountFinal.GetBy(account.AccountType);
            #endregion

            #region calclulate account level
            if (account.Parent is not null)
            {
                // Level is the parent's level plus one, with roots at 0. This is the same
                // AccountLevel that GetLastAccountCode uses to decide how many zeros to append.
                account.AccountLevel = account.Parent.AccountLevel + 1;
            }
            else if (account.Parent is null)
            {
                account.AccountLevel = 0;
            }
            #endregion

            // The account is merged before the customer or supplier, because that record holds a
            // reference to the account.
            id = await dao.MergeAsync(account);
            #region save customer and supplier in case exist code in customer vo 
            if (customer.Code != null)
            {
                // When a customer or supplier was created, its id replaces the account id as the
                // return value.
                id = await daoCustomerSupplier.MergeAsync(customer);
            }
            #endregion

            return id;
        }
        /// <summary>
        /// Fills LocalCredit and LocalDebit from the DAO rows. Column 0 is credit and column 1 is
        /// debit, and a null becomes 0. If several rows come back, the last one wins.
        /// </summary>
        public async System.Threading.Tasks.Task<AccountVO> GetAccountBalance(AccountVO accountAllocater)
        {
            foreach (object[] arrayRow in await dao.GetAccountBalance(accountAllocater))
            {
                accountAllocater.LocalCredit = (arrayRow[0] != null) ? (decimal)arrayRow[0] : 0;
                accountAllocater.LocalDebit = (arrayRow[1] != null) ? (decimal)arrayRow[1] : 0;
            }
            return accountAllocater;
        }

        /// <summary>
        /// @Description :save validation for account
        /// </summary>
        /// <param name="account"></param>
        private async System.Threading.Tasks.Task validation(AccountVO account)
        {
            #region check if account selected itself as parent
            // A parent whose Id equals the account's own Id is rejected. For two new accounts this
            // compares Guid.Empty with Guid.Empty, which also throws.
            if (account.Parent is not null && account.Id == account.Parent.Id)
            {
                throw new BEException(account.Code.ToString(), BEException.MessageNumber.ParentCanNotBeTheSameItem);
            }
            #endregion
            if (string.IsNullOrEmpty(account.LocalName))
            {
                throw new BEException("LocalName", BEException.MessageNumber.FieldIsNull);
            }
            // A zero code means none was chosen, so one is generated here using the account's own
            // parent.
            if (account.Code == 0)
            {
                account.Code = await GetLastAccountCode(account, account.Parent);
            }
            #region check if exist code in account
            // Runs after any generated code is assigned, so a generated code goes through the same
            // existence check as a typed one.
            if (await dao.IsExistCode(account))
            {
                throw new BEException(account.Code.ToString(), BEException.MessageNumber.CodeExist);
            }
            #endregion

            #region check if exist name in account
            if (await dao.IsExistName(account))
            {
                throw new BEException(account.Name, BEException.MessageNumber.NameIsExist);
            }
            #endregion

            #region remove items in account sub allocation if percentage equle zero 
            // A collection whose runtime type name contains "PersistentGenericBag" is left as it
            // is. Any other collection is replaced by a new list that keeps only entries with a
            // percentage above zero.
            if (!account.AccountSubAllocations.GetType().Name.Contains("PersistentGenericBag"))
            {
                account.AccountSubAllocations = account.AccountSubAllocations.Where(o => o.Percentage > 0).ToList();
            }
            #endregion

            #region remove items in allowed cost center if cost center null
            if (account.AllowedCostCenters is not null && account.AllowedCostCenters.Count > 0)
            {
                // Rows with no cost center are dropped before the duplicate check, so the
                // CostCenter.Id lookup below never sees a null. Two rows with the same cost center
                // id throw NoDuplicate.
                account.AllowedCostCenters = account.AllowedCostCenters.Where(o => o.CostCenter != null).ToList();
                if (account.AllowedCostCenters.GroupBy(x => x.CostCenter.Id).Any(g => g.Count() > 1))
                {
                    throw new BEException(account.Name, BEException.MessageNumber.NoDuplicate);
                }
                foreach (AccountAllowedCostCenterVO dr in account.AllowedCostCenters)
                {
                    // Points each remaining row back to this account, so the rows refer to the
                    // account being saved.
                    dr.Account = account;
                }
            }
            #endregion

            #region check if node type is allow to add children and parent null
            // A Sub (leaf) node must hang under a parent. Only non-Sub nodes may be roots.
            if (account.Type == AccountVO.NodeTypes.Sub && account.Parent is null)
            {
                throw new BEException("Parent", BEException.MessageNumber.FieldIsNull);
            }
            #endregion


            #region check if account is allocater 
            if (account.IsAccountAllocation)
            {
                // An allocation account must be a Sub node with at least one sub-allocation left
                // after the zero-percentage filter above.
                if (account.Type != AccountVO.NodeTypes.Sub)
                {
                    throw new BEException(account.Name, BEException.MessageNumber.SelectType);
                }
                else if (account.AccountSubAllocations.Count == 0)
                {
                    throw new BEException(account.Name, BEException.MessageNumber.CantSaveWithNoSubAccount);
                }

                // Sequence numbers start at 1 and follow the list order.
                byte itemSequnceNumber = 1;
                foreach (AccountSubVO item in account.AccountSubAllocations)
                {
                    item.ItemSequence = itemSequnceNumber++;
                    item.AccountMain = account;
                    // Each percentage is rounded to 5 decimal places before summing. Three shares
                    // of 33.333333 become 33.33333 each and sum to 99.99999, which passes.
                    item.Percentage = decimal.Round(item.Percentage, 5);
                }
                decimal percentage = Math.Abs(account.AccountSubAllocations.Sum(o => o.Percentage));
                // The absolute sum must lie between 99.99 and 100.01 inclusive. A sum of 99.98 or
                // 100.02 throws.
                if (percentage > 100.01M || percentage < 99.99M)
                {
                    throw new BEException(account.Name, BEException.MessageNumber.AccountAllocatorOutOfPercentageLimt);
                }
            }


            #endregion
        }
        /// <summary>
        /// Loads every account once, then walks the tree in memory from the given account. Only Sub
        /// leaves are returned; group nodes are passed through.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<AccountVO>> GetChildren(AccountVO account)
        {
            IList<AccountVO> accounts = new List<AccountVO>();
            accounts = await dao.GetAll();
            GetSubAccounts(accounts, account.Id);

            return subAccounts;
        }
        private void GetSubAccounts(IList<AccountVO> allAccounts, Guid accountParentId)
        {
            // Direct children are matched on Parent.Id and ordered by node type. A non-Sub child
            // is searched recursively, so leaves at any depth under the starting account are
            // collected.
            foreach (AccountVO a in allAccounts.Where(o => o.Parent != null && o.Parent.Id == accountParentId).OrderBy(o => o.Type).ToList())
            {
                if (a.Type == AccountVO.NodeTypes.Sub)
                    subAccounts.Add(a);
                else
                    GetSubAccounts(allAccounts, a.Id);
            }
        }
        /// <summary>
        /// @Description :delet account 
        /// </summary>
        /// <param name="account"></param>
        /// <returns>retourn " " if success</returns>
        public async System.Threading.Tasks.Task<string> Delete(AccountVO account)
        {
            // A null account returns an empty string without touching the DAOs.
            if (account is null)
                return "";
            TeacherDAO daoTeacher = new TeacherDAO();

            #region check if cash flow is not null  => account has movement
            // Any CashFlow other than None blocks deletion.
            if(account.CashFlow != AccountVO.CashFlows.None)
            {
                throw new BEException(account.Name, BEException.MessageNumber.AccountCanNotDeleted);
            }
            #endregion
            
            #region check if account has movement  => account has movement
            // The movement check goes through TeacherDAO. A true result throws AccountHasmovement.
            if (await daoTeacher.GetAccountHasMovement(account) == true)
            {
                throw new BEException(account.Name, BEException.MessageNumber.AccountHasmovement);
            }
            #endregion

            #region check if account has child node
            // An account that still has child accounts throws, so a group can only be deleted
            // after its children are removed.
            if (await dao.GetAccountChildren(account))
            {
                throw new BEException(account.Name, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            }
            #endregion
            // The account is reloaded by id, and it is that loaded instance that is passed to
            // DeleteAsync rather than the caller's object.
            account = await dao.GetAccountById(account.Id);
            return await dao.DeleteAsync(account);
        }
        /// <summary>
        /// @Description :get account aging report filtered by param
        /// </summary>
        /// <param name="accountType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="customerSupplier"></param>
        /// <param name="currency"></param>
        /// <param name="branch"></param>
        /// <param name="costCenter"></param>
        /// <param name="countPeriod"></param>
        /// <param name="daysPeriodAging"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<IList<AccountAgingVO>> GetAccountAgingReportBy(AccountVO.AccountTypes? accountType, DateTime from, DateTime to, CustomerSupplierVO customerSupplier, Guid? currency, BranchVO branch, CostCenterVO costCenter, int countPeriod, int daysPeriodAging)
        {
            // With no account type, both receivable and payable reports are built and
            // concatenated. The signs are then flipped on customer rows whose credit exceeds debit
            // and on supplier rows whose debit exceeds credit.
            if (accountType is null)
            {
                var customers = await GetAccountAgingReportBy(AccountVO.AccountTypes.AccountsReceivable, from, to, customerSupplier, currency, branch, costCenter, countPeriod, daysPeriodAging);
                var Suppliers = await GetAccountAgingReportBy(AccountVO.AccountTypes.AccountsPayable, from, to, customerSupplier, currency, branch, costCenter, countPeriod, daysPeriodAging);
                var customersAndSuppliers = customers.Concat(Suppliers).ToList();
                foreach (AccountAgingVO item in customersAndSuppliers)
                {
                    if (item.Kind == CustomerSupplierVO.Kinds.Customer && item.Credit > item.Debit)
                    {
                        item.Debit = -item.Debit;
                        item.Credit = -item.Credit;
                        item.BalancePeriod = -item.BalancePeriod;
                    }
                    else if (item.Kind == CustomerSupplierVO.Kinds.Supplier && item.Debit > item.Credit)
                    {
                        item.Debit = -item.Debit;
                        item.Credit = -item.Credit;
                        item.BalancePeriod = -item.BalancePeriod;

                    }
                }
                return customersAndSuppliers;
            }
            IList<AccountAgingVO> accountAgings = new List<AccountAgingVO>();
            // Returns a list of result sets. The last set holds end-of-period totals per customer
            // or supplier. The earlier sets are the aging periods, with index 0 holding the oldest
            // period.
            var TAccountAging = await dao.GetAccountAging(
                accountType.Value,
                from,
                to,
                customerSupplier,
                currency,
                branch,
                costCenter,
                 countPeriod,
                 daysPeriodAging
                );
            // Reads the end-of-period set first. For receivables, column 5 becomes Credit and
            // column 6 Debit; for other types the two are swapped. These totals seed the amounts
            // that the periods below consume.
            System.Collections.IList result = (System.Collections.IList)TAccountAging[TAccountAging.Count - 1];
            IList<AccountAgingVO> endPeriod = new List<AccountAgingVO>();
            int tableRowIndexIn2 = 0;
            foreach (object[] arrayRow in result)
            {

                tableRowIndexIn2++;
                AccountAgingVO accountAging = new AccountAgingVO();
                // Columns 0 to 3 are id, customer code, local name and English name, the same
                // layout used for the period rows below.
                accountAging.Id = (Guid)arrayRow[0];
                accountAging.CustomerCode = Convert.ToString(arrayRow[1]);
                accountAging.LocalName = Convert.ToString(arrayRow[2]);
                accountAging.EnglishName = Convert.ToString(arrayRow[3]);

                if (accountType.Value == AccountVO.AccountTypes.AccountsReceivable)
                {
                    accountAging.Credit = Convert.ToDecimal(arrayRow[5]);
                    accountAging.Debit = Convert.ToDecimal(arrayRow[6]);
                    accountAging.BalancePeriod = accountAging.Credit - accountAging.Debit;

                }
                else
                {
                    accountAging.Debit = Convert.ToDecimal(arrayRow[5]);
                    accountAging.Credit = Convert.ToDecimal(arrayRow[6]);
                    accountAging.BalancePeriod = accountAging.Debit - accountAging.Credit;

                }
                endPeriod.Add(accountAging);
            }
            // Walks the period sets from oldest to newest. Only ids present in the end-of-period
            // set are emitted; only these period rows go into the returned list.
            for (int i = 0; i < TAccountAging.Count - 1; i++)
            {
                result = (System.Collections.IList)TAccountAging[i];
                foreach (object[] arrayRow in result)
                {
                    AccountAgingVO accountAging = new AccountAgingVO();
                    accountAging.Id = (Guid)arrayRow[0];
                    if (endPeriod.Any(o => o.Id == accountAging.Id))
                    {
                        if (i == 0)
                        {
                            // With daysPeriodAging 30 and countPeriod 3, index 0 is labelled ">
                            // 90". Index 1 gets " 61 - 90" and index 2 gets " 31 - 60".
                            // PeriodOrder counts down from the number of sets minus 1, so 4 sets
                            // give 3, 2 and 1.
                            accountAging.DurationPeriod = $"> {daysPeriodAging * countPeriod}";
                            accountAging.PeriodOrder = TAccountAging.Count - (i + 1);
                        }
                        else
                        {
                            accountAging.DurationPeriod = $" {(((daysPeriodAging * (countPeriod - i)) + 1))} - {((daysPeriodAging * (countPeriod - i)) + daysPeriodAging)}";
                            accountAging.PeriodOrder = TAccountAging.Count - (i + 1);
                        }
                        accountAging.DaysPeriod = daysPeriodAging;
                        accountAging.CustomerCode = Convert.ToString(arrayRow[1]);
                        accountAging.LocalName = Convert.ToString(arrayRow[2]);
                        accountAging.EnglishName = Convert.ToString(arrayRow[3]);

                        if (accountType.Value == AccountVO.AccountTypes.AccountsReceivable)
                        {
                            accountAging.Debit = Convert.ToDecimal(arrayRow[5]);
                            // The period's Credit is the credit still unallocated from the
                            // end-of-period row, not that period's own credit.
                            accountAging.Credit = endPeriod.FirstOrDefault(o => o.Id == accountAging.Id).Credit;
                            accountAging.BalancePeriod = accountAging.Credit - accountAging.Debit;
                            // A surplus is carried forward to the next period and this period's
                            // balance becomes 0. Otherwise the remaining credit is used up and the
                            // shortfall becomes this period's balance after the sign flip. For
                            // example, with credit 500 and period debits of 300 and then 400, the
                            // periods show 0 and 200.
                            if (accountAging.BalancePeriod > 0)
                            {
                                endPeriod.FirstOrDefault(o => o.Id == accountAging.Id).Credit = accountAging.BalancePeriod;
                                accountAging.BalancePeriod = 0;
                            }
                            else
                            {
                                endPeriod.FirstOrDefault(o => o.Id == accountAging.Id).Credit = 0;
                            }
                            accountAging.BalancePeriod = accountAging.BalancePeriod * -1;
                        }
                        else if (accountType.Value == AccountVO.AccountTypes.AccountsPayable)
                        {
                            accountAging.Credit = Convert.ToDecimal(arrayRow[5]);
                            // Mirrors the receivable case with debit and credit swapped. The
                            // remaining end-of-period debit is applied to period credits, oldest
                            // first.
                            accountAging.Debit = endPeriod.FirstOrDefault(o => o.Id == accountAging.Id).Debit;
                            accountAging.BalancePeriod = accountAging.Debit - accountAging.Credit;
                            if (accountAging.BalancePeriod > 0)
                            {
                                endPeriod.FirstOrDefault(o => o.Id == accountAging.Id).Debit = accountAging.BalancePeriod;
                                accountAging.BalancePeriod = 0;
                            }
                            else
                            {
                                endPeriod.FirstOrDefault(o => o.Id == accountAging.Id).Debit = 0;
                            }
                            accountAging.BalancePeriod = accountAging.BalancePeriod * -1;
                        }
                        // Column 4 holds the Customer or Supplier kind. The combined report uses
                        // it to decide which rows to sign-flip.
                        accountAging.Kind = (CustomerSupplierVO.Kinds)arrayRow[4];
                        accountAgings.Add(accountAging);
                    }
                }
            }
            return accountAgings;
        }
        public async System.Threading.Tasks.Task<string> ImportFromExcel(AccountVO account, DataTable dataTable)
        {
            // Counts lines for the error messages. In the first pass it advances only for rows
            // whose code is new.
            int rowIndex = 1;
            if (dataTable == null)
            {
                throw new Exception("You Didn't choose a file");
            }
            #region check validation before save
            // Pass one validates every new row and persists nothing. Any bad row throws before the
            // database is changed.
            foreach (DataRow dr in dataTable.Rows)
            {
                #region code Validation
                if (string.IsNullOrEmpty(dr["Number"].ToString().Trim()))
                {
                    throw new Exception($"the field Number in line {rowIndex} is empty. Please fill it in ");
                }


                // Rows whose Number already exists are skipped in both passes. Convert.ToInt64
                // throws if Number is not numeric.
                if (!await dao.CheckIfAccountExistByCode(Convert.ToInt64(dr["Number"])))
                {
                    if (string.IsNullOrEmpty(dr["LocalName"].ToString().Trim()))
                    {
                        throw new Exception($"the field LocalName in line {rowIndex} is empty. Please fill it in ");
                    }
                    if (string.IsNullOrEmpty(dr["EnglishName"].ToString().Trim()))
                    {
                        throw new Exception($"the field EnglishName in line {rowIndex} is empty. Please fill it in ");
                    }
                    if (string.IsNullOrEmpty(dr["Type"].ToString().Trim()))
                    {
                        throw new Exception($"the field Type in line {rowIndex} is empty. Please fill it in ");
                    }
                    if (string.IsNullOrEmpty(dr["AccountType"].ToString().Trim()))
                    {
                        throw new Exception($"the field AccountType in line {rowIndex} is empty. Please fill it in ");
                    }
                    AccountVO accountCurrent = new AccountVO();
                    rowIndex++;


                    #region codrToSaveVO
                    #region template code

                    if (dr.Table.Columns.Contains("Number") && !string.IsNullOrEmpty(dr["Number"].ToString()))
                    {
                        accountCurrent.Code = Convert.ToInt64(dr["Number"]);

                    }
                    else
                    {
                        accountCurrent.Code = await GetLastAccountCode(accountCurrent, account.Parent);
                    }

                    accountCurrent.LocalName = Convert.ToString(dr["LocalName"]);
                    accountCurrent.EnglishName = Convert.ToString(dr["EnglishName"]);
                    // Enum.Parse throws for a Type or AccountType text that names no member of the
                    // enum.
                    accountCurrent.Type = (AccountVO.NodeTypes)Enum.Parse(typeof(AccountVO.NodeTypes), Convert.ToString(dr["Type"]));
                    accountCurrent.AccountType = (AccountVO.AccountTypes)Enum.Parse(typeof(AccountVO.AccountTypes), Convert.ToString(dr["AccountType"]));
                    if (!string.IsNullOrEmpty(Convert.ToString(dr["ParentNumber"])
                        .Trim()))
                        accountCurrent.Parent = await dao.GetAccountByCode(Convert.ToInt64(dr["ParentNumber"]));
                    // A blank or unknown ParentNumber falls back to the template account's parent.
                    // In this pass a parent that appears earlier in the same file is not yet in
                    // the database, so this fallback is what gets validated.
                    if (accountCurrent.Parent == null)
                    {
                        accountCurrent.Parent = account.Parent;
                    }

                    accountCurrent.CashFlow = account.CashFlow;

                    #endregion
                    #endregion


                    #region persist
                    // Runs the same checks as Persist, so duplicate codes or names, a Sub without
                    // a parent and allocation rules all stop the import here.
                    await validation(accountCurrent);
                    #endregion

                }
                #endregion
            }
            #endregion



            #region Save In Database

            // Pass two saves the new rows in file order. A row whose ParentNumber points to an
            // account created earlier in the same file will now find it, so parents must come
            // before their children in the table.
            rowIndex = 1;
            foreach (DataRow dr in dataTable.Rows)
            {
                AccountVO accountCurrent = new AccountVO();


                #region get vo from template


                if (await dao.GetAccountByCode(Convert.ToInt64(dr["Number"])) == null)
                {
                    #region parent


                    if (string.IsNullOrEmpty(dr["ParentNumber"].ToString().Trim()))
                    {
                        accountCurrent.Parent = account.Parent;
                    }
                    else
                    {
                        var parent = await dao.GetAccountByCode(Convert.ToInt64(dr["ParentNumber"]));
                        // In this pass a ParentNumber that matches no account throws, where pass
                        // one fell back to the template's parent.
                        if (parent == null)
                        {
                            throw new Exception($"the field AccountType in line {rowIndex} is empty. Please fill it in ");
                        }

                        accountCurrent.Parent = parent; ;
                    }

                    #endregion


                    #region codrToSaveVO
                    #region template code

                    if (dr.Table.Columns.Contains("Number") && !string.IsNullOrEmpty(dr["Number"].ToString()))
                    {
                        accountCurrent.Code = Convert.ToInt64(dr["Number"]);

                    }
                    else
                    {
                        accountCurrent.Code = await GetLastAccountCode(accountCurrent, account.Parent);
                    }

                    accountCurrent.LocalName = Convert.ToString(dr["LocalName"]);
                    accountCurrent.EnglishName = Convert.ToString(dr["EnglishName"]);
                    accountCurrent.Type = (AccountVO.NodeTypes)Enum.Parse(typeof(AccountVO.NodeTypes), Convert.ToString(dr["Type"]));
                    accountCurrent.AccountType = (AccountVO.AccountTypes)Enum.Parse(typeof(AccountVO.AccountTypes), Convert.ToString(dr["AccountType"]));

                    // Every imported account takes its CashFlow from the template account.
                    accountCurrent.CashFlow = account.CashFlow;
                    // The optional Code column fills AccountCode, which is separate from the
                    // numeric Code taken from Number.
                    if (dr.Table.Columns.Contains("Code") && !string.IsNullOrEmpty(dr["Code"].ToString()))
                    {
                        accountCurrent.AccountCode = Convert.ToString(dr["Code"]);
                    }
                    #endregion
                    #endregion


                    #region persist

                    // Persist validates each row again, so an account saved by an earlier row can
                    // still make a later row fail.
                    await Persist(accountCurrent);
                    #endregion



                }


                #endregion

            }
            #endregion


            // The count covers every row in the table, including rows skipped because their Number
            // already existed.
            return $"{dataTable.Rows.Count} have been imported";

        }





        public async System.Threading.Tasks.Task<IList<AccountVO>> GetAccountListBy(string code)
        {
            AccountDAO daoAccount = new AccountDAO();
            // Uses a fresh DAO instance rather than the shared field. Any filtering by code is
            // done by the DAO.
            return await daoAccount.GetBy(code);
        }
        /// <summary>
        /// Resolves an account and a "Code : Name" label from either an account or a
        /// customer/supplier. An account with code 1003 and name Cash gives "1003 : Cash".
        /// </summary>
        public async System.Threading.Tasks.Task<(AccountVO accountBy, string codeAndName)> GetAccountBy(AppBaseEntity appBaseEntity)
        {
            #region if account 
            if (appBaseEntity is AccountVO)
            {
                AccountVO accountBy = appBaseEntity as AccountVO;
                return new(accountBy, $"{accountBy.Code} : {accountBy.Name}");
            }
            #endregion

            #region if customer or supplier 
            if (appBaseEntity is CustomerSupplierVO)
            {
                CustomerSupplierVO customerSupplierBy = appBaseEntity as CustomerSupplierVO;
                // A customer or supplier is resolved through CustomerSupplierBE, which supplies
                // both values in the returned pair.
                return await new CustomerSupplierBE().GetAccountBy(customerSupplierBy);
            }
            #endregion
            // Any other entity, or null, gives a pair of two nulls.
            return new(null, null);
        }



        /// <summary>Accounts whose code or name contains the text, less the excluded ids.</summary>
        public async Task<IList<AccountVO>> GetAccountBy(string searchText, IList<Guid> lstId = null)
            => (await new AccountDAO().GetBy(searchText ?? string.Empty)).Where(a => lstId == null || !lstId.Contains(a.Id)).ToList();
    }
}
