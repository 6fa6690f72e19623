/*
 * Builds the row lists behind ledger-style reports as TeacherVO rows: one voucher's lines with
 * heading and total rows, account or customer statements, and cost-centre, project and
 * cost-centre-account statements. Each public method fetches rows through a fresh TeacherDAO and
 * copies the chosen currency's amounts into LocalDebit and LocalCredit. It then inserts synthetic
 * rows told apart by MovementType: CurrentBalance for opening balances, GroupBy for monthly
 * summaries, and PreviousDebit or PreviousCredit for closing rows. GetTeacherBy chains the helpers
 * in a fixed order, with aggregation before running balances and summary rows before aging,
 * because later steps find rows by position or by type. No field is shared between calls; state
 * lives only in the list passed along.
 */
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Commons;
using Business.Construction;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Construction;
using Data.VO.Commons;
using Data.VO.Construction;
using KellermanSoftware.CompareNetObjects;
using Data.VO.Accounts;

namespace Business.Accounts
{
    /// <summary>
    /// TeacherBE holds no fields of its own. Each method creates its own TeacherDAO, so calls share
    /// nothing, and every result is a new list that the caller owns.
    /// </summary>
    public class TeacherBE : BaseBE<TeacherVO>
    {
        /// <summary>
        /// Returns null rather than an empty list when the voucher has no rows. Otherwise it
        /// returns the voucher's rows framed by four added rows: a heading built from the first
        /// row, a label before the debit lines, a label before the credit lines and a closing total
        /// row.
        /// </summary>
        public async Task<IList<TeacherVO>> GetByVoucherId(Guid voucherId)
        {
            IList<TeacherVO> teacherList = new List<TeacherVO>();

            teacherList = await new TeacherDAO().GetByVoucherId(voucherId);

            // This is counted before the empty check and before any insert, so it is the number of
            // debit lines, and it later fixes where the credit label goes. That placement assumes
            // the DAO returns every debit line ahead of the credit lines.
            int customerCountTotal = teacherList.Where(o => o.LocalDebit > 0).ToList().Count;

            if (teacherList.Count == 0)
            {
                return null;
            }

            TeacherVO teacher = new TeacherVO();
            teacher.Account = new AccountVO();
            // Both heading texts use the first row's movement number, type and date. The local
            // text takes the type's description resource and the English text the enum name, and
            // ToShortDateString follows the current culture.
            teacher.Account.LocalName = "حركة رقم  : " + teacherList[0].MovementNumber.ToString() + ", من نوع : " + DataHelper.GetDescriptionResource(teacherList[0].MovementType) + ", تاريخ " + teacherList[0].MovementDate.ToShortDateString();
            teacher.Account.EnglishName = " Transaction No : " + teacherList[0].MovementNumber.ToString() + ", Type of : " + teacherList[0].MovementType.ToString() + ", Date: " + teacherList[0].MovementDate.ToShortDateString();
            teacherList.Insert(0, teacher);

            teacher = new TeacherVO();
            teacher.Account = new AccountVO();
            teacher.Account.LocalName = " ........... من المذكورين  ......";
            teacher.Account.EnglishName = " ......... From the Debit Accounts ... ";
            teacherList.Insert(1, teacher);

            teacher = new TeacherVO();
            teacher.Account = new AccountVO();
            teacher.Account.LocalName = " ...........  الى المذكورين ......";
            teacher.Account.EnglishName = " ......... To the Credit Accounts ... ";
            // Two rows now sit before the debit lines, so the credit label goes at the debit count
            // plus two. Example: rows D1, D2, C1 give a count of 2. After the heading and debit
            // label are added the list is H, F, D1, D2, C1, and inserting at 4 yields H, F, D1,
            // D2, T, C1.
            teacherList.Insert(customerCountTotal + 2, teacher);

            teacher = new TeacherVO();
            teacher.Account = new AccountVO();
            // Among the added rows, only the total row is given an account code, the value 1.
            teacher.Account.Code = 1;
            teacher.Account.LocalName = " ...........  مجموع .........  ";
            teacher.Account.EnglishName = " .........  Total .........  ";
            // These sums run over the whole list after the inserts, heading and label rows
            // included; amounts are set only on the voucher's own lines. Example: debits of 70 and
            // 30 and a credit of 100 give a total row with debit 100 and credit 100.
            teacher.LocalCredit = Convert.ToDecimal(teacherList.Sum(o => o.LocalCredit));
            teacher.LocalDebit = Convert.ToDecimal(teacherList.Sum(o => o.LocalDebit));
            teacherList.Add(teacher);
            return teacherList;
        }

        /// <summary>
        /// Fetches ledger rows with aggregation, note, reference, book number and project filters
        /// off and the given propertyID. It then moves the selected currency's columns into the
        /// local ones: Main copies MainDebit and MainCredit, Other copies OtherDebit and
        /// OtherCredit, and a Local currency leaves rows as fetched. No rate is applied, and no
        /// rows are added or reordered.
        /// </summary>
        public async Task<IList<TeacherVO>> GetGeneralLedgerBy(string code, IList<Guid> accountIds, IList<Guid> customerIds, IList<Guid> costCenterIds, DateTime from, DateTime toDate, CurrencyVO currency, int fromCode, int toCode, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool previousBalance, CostCenterVO.RangeKinds rangeKind, bool groupByDate, Guid propertyID)
        {
            TeacherDAO dao = new TeacherDAO();

            IList<TeacherVO> teacherList = new List<TeacherVO>();

            teacherList = await dao.GetTeacherBy(code, accountIds, customerIds, costCenterIds, from, toDate, currency, fromCode, toCode, branch, voucherKind, false, "", "",propertyID, "", false, null, false, false);

            if (currency.Type == CurrencyVO.Types.Main)
            {
                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.MainCredit;
                    o.LocalDebit = o.MainDebit;
                }
            }

            else if (currency.Type == CurrencyVO.Types.Other)
            {

                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.OtherCredit;
                    o.LocalDebit = o.OtherDebit;
                }
            }

            return teacherList;
        }


        /// <summary>
        /// Builds an account or customer statement. The steps run in this order: fetch, convert
        /// currency, filter and sort by party, insert opening rows, aggregate, compute running
        /// balances, add monthly or closing rows, then attach aging. The party is the customer when
        /// more than one customer id is passed and the account otherwise. customerIds must not be
        /// null, because its Count is read in several places.
        /// </summary>
        public async Task<IList<TeacherVO>> GetTeacherBy(string code, IList<Guid> accountIds, IList<Guid> customerIds, IList<Guid> costCenterIds, DateTime from, DateTime toDate, CurrencyVO currency, int fromCode, int toCode, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool previousBalance, CostCenterVO.RangeKinds rangeKind, bool groupByDate, bool aggregationAccounts, bool isFullFetched, string note, string reference, bool aggregationEntryVouchers, string bookNumber, bool viewInvoiceDetails, bool showChequeNumbers, bool enableAging, int periodDays, int periodCount, CommonVO.ToggleOption fetchAll)
        {
            TeacherDAO dao = new TeacherDAO();

            IList<TeacherVO> teacherList = new List<TeacherVO>();

            // The full-fetched DAO query is used only when the flag is set and fetchAll is On. It
            // takes no property, book number or project filter. The other query takes the book
            // number and an empty property id.
            if (isFullFetched && fetchAll == CommonVO.ToggleOption.On)
            {
                teacherList = await dao.GetFullFetchedTeacherBy(code, accountIds, customerIds, costCenterIds, from, toDate, currency, fromCode, toCode, branch, voucherKind, aggregationAccounts, note, reference, viewInvoiceDetails, showChequeNumbers);
            }
            else
            {
                teacherList = await dao.GetTeacherBy(code, accountIds, customerIds, costCenterIds, from, toDate, currency, fromCode, toCode, branch, voucherKind, aggregationAccounts, note, reference, Guid.Empty, bookNumber, viewInvoiceDetails, null, showChequeNumbers, false);
            }

            // A row held in the report's own foreign currency takes its stored foreign amount; any
            // other amount is the local amount multiplied by currency.Price. Debit and credit are
            // decided separately, so a zero foreign debit falls back to conversion. Example: Price
            // 0.5 and a row with LocalDebit 200 in another currency give 100. Main currency has no
            // branch here, so those rows keep their local amounts.
            if (currency.Type == CurrencyVO.Types.Other)
            {
                foreach (var o in teacherList)
                {
                    if (o.OtherDebit != 0 && o.Currency != null && o.Currency.Id == currency.Id)
                    {
                        o.LocalDebit = o.OtherDebit;
                    }
                    else
                    {
                        o.LocalDebit = o.LocalDebit * currency.Price;
                    }
                    if (o.OtherCredit != 0 && o.Currency != null && o.Currency.Id == currency.Id)
                    {
                        o.LocalCredit = o.OtherCredit;
                    }
                    else
                    {
                        o.LocalCredit = o.LocalCredit * currency.Price;
                    }
                }
            }
            //ترتيب الحركات حسب الزبون او الحساب
            if (customerIds.Count > 1)
            {
                // Rows lacking the sort key are dropped here, which lets later steps read Customer
                // or Account for that mode. OrderBy is stable, so rows with the same code keep the
                // DAO's order.
                teacherList = teacherList.Where(o => o.Customer != null).OrderBy(o => o.Customer.Code).ToList();
            }
            else
            {
                teacherList = teacherList.Where(o => o.Account != null).OrderBy(o => o.Account.Code).ToList();
            }

            List<TeacherVO> creditDebitTeacherList = new List<TeacherVO>();

            IList<AccountPreviousBalance> accountPreviousBalanceList = new List<AccountPreviousBalance>();
            if (previousBalance)
            {
                // The opening balance covers everything up to the last second of the day before
                // from: one day is subtracted and the time is set to 23:59:59. This puts movements
                // made on the from day inside the period, not in the opening.
                DateTime prevFromDate = from;
                prevFromDate = prevFromDate.AddDays(-1);
                prevFromDate = new DateTime(prevFromDate.Year, prevFromDate.Month, prevFromDate.Day, 23, 59, 59);
                IList teacherPreviousList = await dao.GetPreviousBalance(code, accountIds, customerIds, costCenterIds, new DateTime(1999, 1, 1), prevFromDate, currency, fromCode, toCode, branch, voucherKind, true,new List<Guid>());
                int customerIndex = 1;
                foreach (var currentItem in teacherPreviousList)
                {
                    // Each result row is read as an object array holding debit at index 0, credit
                    // at index 1 and the party id at index 2. The cast throws if a row has any
                    // other shape.
                    object[] currentItem2 = (object[])currentItem;
                    {
                        if (currentItem2 is object[] item)
                        {
                            TeacherVO teacher = new TeacherVO();
                            teacher.Id = (Guid)item[2];
                            teacher.Account = new AccountVO();
                            // The id is first matched against the movement rows' accounts, with a
                            // DAO lookup as the fallback when no row has that account. With
                            // several customers, the block below matches the same id against
                            // customer ids instead.
                            teacher.Account = teacherList.FirstOrDefault(o => o.Account != null && o.Account.Id == (Guid)item[2])?.Account;
                            if (teacher.Account == null)
                            {
                                teacher.Account = await dao.GetAccount_ForTeacherBy(teacher.Id);
                            }

                            // Example: debit 500 and credit 200 give a Balance of 300 and the
                            // previous-debit note. A net of zero or less gets the previous-credit
                            // note.
                            teacher.LocalDebit = (decimal)item[0];
                            teacher.LocalCredit = (decimal)item[1];
                            teacher.Balance = (decimal)item[0] - (decimal)item[1];
                            teacher.MovementDate = from;
                            teacher.MovementType = MovementTypes.CurrentBalance;
                            // The raw debit and credit are stored apart from the row because
                            // CalculateBalances later rewrites the row's amounts to one net side.
                            // The monthly and closing rows read these stored amounts instead.
                            AccountPreviousBalance accountPreviousBalance = new AccountPreviousBalance();
                            accountPreviousBalance.LocalCredit = teacher.LocalCredit;
                            accountPreviousBalance.LocalDebit = teacher.LocalDebit;
                            accountPreviousBalanceList.Add(accountPreviousBalance);
                            if (teacher.LocalDebit - teacher.LocalCredit > 0)
                            {
                                teacher.Note = DataHelper.GetDescriptionResource(MovementTypes.PreviousDebit);
                            }
                            else
                            {
                                teacher.Note = DataHelper.GetDescriptionResource(MovementTypes.PreviousCredit);
                            }
                            // With several customers, each opening row has to be placed just
                            // before that customer's first movement, so the running balance for
                            // that customer starts from it. The position is searched again for
                            // every customer, because the balances come in no set order and
                            // earlier inserts shift the indexes.
                            if (customerIds.Count > 1)
                            {
                                // With several customers, the opening row copies the customer and
                                // account from that customer's first movement. When the customer
                                // has no movement, both stay null.
                                TeacherVO c = teacherList.FirstOrDefault(o => o.Customer != null && o.Customer.Id == teacher.Id);
                                teacher.Customer = c?.Customer;
                                teacher.Account = c?.Account;
                                customerIndex = FindIndexByCustomerId(teacherList, teacher.Id);
                                // Nothing is inserted when the customer has no movement in the
                                // list, because the index is then -1.
                                if (customerIndex >= 0)
                                {
                                    teacherList.Insert(customerIndex, teacher);
                                }
                            }
                            else
                            {
                                if (teacherList.Any(o => o.Customer != null))
                                {
                                    // In single mode, the opening row takes the customer of the
                                    // list's first row if any row has a customer, tying it to the
                                    // same party as the movements.
                                    teacher.Customer = teacherList.First().Customer;
                                }
                                // With a single customer or account, the opening row goes at the
                                // top so it comes before all of that party's movements; with
                                // several accounts it goes before its own account's first movement.
                                int accountIndex = teacherList.ToList().FindIndex(o => o.Account != null && o.Account.Id == teacher.Account?.Id);
                                teacherList.Insert(Math.Max(accountIndex, 0), teacher);
                            }
                            // The opening amounts are kept under the account the row ends up on.
                            accountPreviousBalance.AccountId = teacher.Account?.Id ?? Guid.Empty;
                        }
                    }
                }
            }
            Guid accountID = Guid.Empty;
            // The tracked key starts as an empty account id, movement number 0 and the GroupBy
            // type, and a row merges only when it equals the tracked key. This runs after the
            // opening rows are placed and before the balances are computed, so merged amounts feed
            // the running balance.
            aggregationTeacherList(ref teacherList, accountID, aggregationAccounts, aggregationEntryVouchers);
            // The list must be grouped contiguously by party, which the sort and opening placement
            // provide. Opening rows come out of this call with their amounts on one side only.
            CalculateBalances(teacherList, customerIds);
            if (groupByDate)
            {
                // Monthly summary mode: it adds one row per account and calendar month, dated the
                // last day of that month. The row's Balance holds the month's net movement with
                // the opening debit and credit folded in once (the opening rows are left out of
                // the sums), and its own amounts are set to zero so they do not count twice.
                teacherList = teacherList.OrderByDescending(o => o.MovementDate).ToList();
                // Each group is one account and calendar month. The account object is taken from
                // the first row with that id. Example: an opening debit of 100, credit of 0, and
                // March movements of debit 50 and credit 20 give LocalDebit 150 and LocalCredit
                // 20, so a Balance of 130. Subtracting the negated opening debit adds it. The
                // opening amounts are looked up per account, so every month group of that account
                // receives them.
                List<TeacherVO> GroupByDateTeacher = teacherList
                    .OrderByDescending(x => x.MovementDate) // Ensure ordering is by date in descending order
                    .GroupBy(x => new { x.MovementDate.Year, x.MovementDate.Month, x.Account.Id })
                    .Select(teacherMonthlyGroup => new TeacherVO
                    {
                        Id = teacherMonthlyGroup.Key.Id,
                        Account = teacherList.FirstOrDefault(o => o.Account.Id == teacherMonthlyGroup.Key.Id).Account,
                        LocalCredit = teacherMonthlyGroup.Where(x => x.MovementType != MovementTypes.CurrentBalance).Sum(x => x.LocalCredit) + getAccountPreviousBalance(accountPreviousBalanceList, teacherMonthlyGroup.Key.Id, true),
                        LocalDebit = teacherMonthlyGroup.Where(x => x.MovementType != MovementTypes.CurrentBalance).Sum(x => x.LocalDebit) - -(getAccountPreviousBalance(accountPreviousBalanceList, teacherMonthlyGroup.Key.Id, false)),
                        MovementDate = new DateTime(teacherMonthlyGroup.Key.Year, teacherMonthlyGroup.Key.Month, DateTime.DaysInMonth(teacherMonthlyGroup.Key.Year, teacherMonthlyGroup.Key.Month)),
                    })
                    .ToList();


                foreach (var item in GroupByDateTeacher)
                {
                    item.Balance = (item.LocalDebit - item.LocalCredit);
                    (item.LocalCredit, item.LocalDebit) = (0, 0);
                    if (item.Balance > 0)
                    {
                        item.Reference = DataHelper.GetDescriptionResource(MovementTypes.PreviousDebit) ?? "";
                    }
                    else
                    {
                        item.Reference = DataHelper.GetDescriptionResource(MovementTypes.PreviousCredit) ?? ""; ;
                    }
                    item.MovementType = MovementTypes.GroupBy;

                    // Each summary row is first placed right after the earliest same-account row
                    // dated before the month's last day. If there is none, IndexOf returns -1 and
                    // the row goes to index 0. The final stable sort by date decides the order,
                    // and rows with equal dates keep their relative order from this step.
                    var predecessor = teacherList.OrderBy(o => o.MovementDate).FirstOrDefault(o => o.Account.Id == item.Account.Id && o.MovementDate < item.MovementDate);
                    int indexOfPrevious = teacherList.IndexOf(predecessor);
                    teacherList.Insert(indexOfPrevious + 1, item);
                }
                teacherList = teacherList.OrderBy(o => o.MovementDate).ToList();
            }
            else if (!groupByDate)
            {
                List<TeacherVO> transferTeacherList = new List<TeacherVO>();
                // Closing rows: one per account when one customer or fewer is asked for, and one
                // per customer otherwise. Account grouping leaves out opening rows and adds the
                // stored opening amounts later. Customer grouping sums every row of the customer,
                // opening rows included, whose amounts CalculateBalances has already reduced to
                // the net side.
                if (customerIds.Count <= 1)
                {
                    transferTeacherList = teacherList.GroupBy(row => new { row.Account.Id })
                   .Select(teacherAccountBalance => new TeacherVO()
                   {
                       Id = teacherAccountBalance.Key.Id,
                       Account = teacherList.FirstOrDefault(o => o.Account.Id == teacherAccountBalance.Key.Id).Account,
                       LocalCredit = teacherAccountBalance.Where(x => x.MovementType != MovementTypes.CurrentBalance).Sum(x => x.LocalCredit),
                       LocalDebit = teacherAccountBalance.Where(x => x.MovementType != MovementTypes.CurrentBalance).Sum(x => x.LocalDebit),
                       MovementDate = from
                   }).ToList();
                }
                else if (customerIds.Count > 1)
                {
                    // Rows without a customer are left out of this grouping. The customer object
                    // comes from that customer's first row.
                    transferTeacherList = teacherList.Where(o => o.Customer != null).GroupBy(row => new { row.Customer.Id })
                       .Select(teacherAccountBalance => new TeacherVO()
                       {
                           Id = teacherAccountBalance.Key.Id,
                           Customer = teacherList.FirstOrDefault(o => o.Customer != null && o.Customer.Id == teacherAccountBalance.Key.Id).Customer,
                           LocalCredit = teacherAccountBalance.Sum(x => x.LocalCredit),
                           LocalDebit = teacherAccountBalance.Sum(x => x.LocalDebit),
                           MovementDate = from
                       }).ToList();
                }
                if (customerIds.Count <= 1)
                {
                    foreach (var teacher in transferTeacherList)
                    {
                        if (accountPreviousBalanceList.Any(x => x.AccountId == teacher.Account.Id))
                        {
                            // Only the first stored entry for the account is used here. Example:
                            // opening debit 100 and credit 40 with period debit 300 and credit 200
                            // give 300 + 100 - (200 + 40) = 160, which makes a PreviousDebit row.
                            teacher.Balance = teacher.LocalDebit + accountPreviousBalanceList.First(x => x.AccountId == teacher.Account.Id).LocalDebit - (teacher.LocalCredit + accountPreviousBalanceList.First(x => x.AccountId == teacher.Account.Id).LocalCredit);
                        }
                        else
                        {
                            teacher.Balance = (teacher.LocalDebit - teacher.LocalCredit);
                        }
                        // Closing rows are dated toDate and typed by the sign of the balance, with
                        // zero counting as PreviousCredit. Inserting at Count appends them after
                        // every movement row.
                        teacher.MovementDate = toDate;
                        if (teacher.Balance > 0)
                        {
                            teacher.MovementType = MovementTypes.PreviousDebit;
                        }
                        else
                        {
                            teacher.MovementType = MovementTypes.PreviousCredit;
                        }
                        teacherList.Insert(teacherList.Count, teacher);
                    }
                }
                else if (customerIds.Count > 1)
                {
                    foreach (var dr in transferTeacherList)
                    {
                        // Example: a customer with an opening row already reduced to debit 100,
                        // plus movements of debit 50 and credit 80, gives 150 - 80 = 70, which
                        // makes a PreviousDebit row.
                        dr.Balance = (dr.LocalDebit - dr.LocalCredit);
                        dr.MovementDate = toDate;
                        if (dr.Balance > 0)
                        {
                            dr.MovementType = MovementTypes.PreviousDebit;
                        }
                        else
                        {
                            dr.MovementType = MovementTypes.PreviousCredit;
                        }
                        // The backward search finds the customer's last row, so the closing row
                        // lands right after that customer's block. Searches for other customers
                        // are unaffected, since the inserted row carries only this customer's id.
                        int index = FindIndexByCustomerId(teacherList, dr.Customer.Id, false);
                        teacherList.Insert(index + 1, dr);
                    }
                }
            }

            // Aging runs last because it attaches results to rows found by position, and those
            // positions must already include the opening and closing rows.
            await getTeacherAgingReport(enableAging, periodDays, periodCount, teacherList, from, toDate, customerIds, currency.Id, branch, costCenterIds);
            return teacherList;

        }

        /// <summary>
        /// Get Aging report for Customer only for aging
        /// Aging  => reporting unpaid invoice 
        /// </summary>
        private async Task getTeacherAgingReport(bool enableAging, int periodDays, int periodCount, IList<TeacherVO> teachers, DateTime fromDate, DateTime toDate, IList<Guid> customerIds, Guid? currency, BranchVO branch, IList<Guid> costCenterIds, int countPeriod = 30, int daysPeriodAging = 4)
        {
            if (customerIds.Count > 0 & enableAging)
            {
                // Grouping by id and keeping each group's first element gives one customer object
                // per id, even when rows hold separate instances of the same customer.
                IList<CustomerSupplierVO> customerList = teachers
               .Where(o => o.Customer != null)
                   .Select(o => o.Customer)
               .GroupBy(c => c.Id)
               .Select(g => g.First())
               .ToList();

                int index = 0;
                var accountType = AccountVO.AccountTypes.AccountsReceivable;
                foreach (CustomerSupplierVO currentCustomer in customerList)
                {
                    if (teachers.LastOrDefault(o => o.Customer != null && o.Customer.Id == currentCustomer.Id).Balance > 0)
                    {
                        accountType = AccountVO.AccountTypes.AccountsReceivable;
                    }
                    else
                    {
                        accountType = AccountVO.AccountTypes.AccountsReceivable;
                    }
                    IList<AccountAgingVO> accountAgingList = await new AccountBE().GetAccountAgingReportBy(accountType, fromDate, toDate, currentCustomer, currency, branch, null, periodCount, periodDays);
                    // With one customer, the aging goes on the final row of the list, which in the
                    // non-monthly path is the appended closing row. With several customers, it
                    // goes on the customer's first row, which is the opening row when opening
                    // balances were requested and placed.
                    if (customerIds.Count == 1)
                    {
                        index = teachers.Count - 1;
                    }
                    else
                    {
                        index = FindIndexByCustomerId(teachers, currentCustomer.Id);
                    }
                    teachers[index].AccountAgingList = accountAgingList.ToList();
                }
            }
        }

        /// <summary>
        /// Computes a running balance in list order. An opening row sets the balance outright and
        /// is rewritten to show its net on one side, while a movement row adds its debit minus
        /// credit. The balance restarts at zero when the party changes (the account with one
        /// customer or fewer, the customer otherwise). Example: an opening for A with net 100
        /// followed by an A debit of 30 gives 130; a following B credit of 20 with no opening gives
        /// -20.
        /// </summary>
        public void CalculateBalances(IList<TeacherVO> teachers, IList<Guid> customerIds)
        {
            if (teachers == null || !teachers.Any()) return;

            decimal balance = 0;

            Guid previousAccountId = Guid.Empty;
            Guid previousCustomerId = Guid.Empty;
            foreach (var item in teachers)
            {
                if (item.MovementType == MovementTypes.CurrentBalance)
                {
                    balance = item.LocalDebit - item.LocalCredit;
                    item.Balance = balance;
                    // Example: a net of 300 becomes debit 300 and credit 0; a net of -50 becomes
                    // debit 0 and credit 50.
                    item.LocalDebit = Math.Max(balance, 0);
                    item.LocalCredit = Math.Abs(Math.Min(balance, 0));
                    previousAccountId = item.Account == null ? Guid.Empty : item.Account.Id;
                    previousCustomerId = item.Customer?.Id ?? Guid.Empty;
                }
                else
                {
                    // The empty-id guard prevents a reset before any party has been seen, when the
                    // balance is still zero. An opening row sets the tracked id to its own party,
                    // so the movements right after it continue from its balance. Movement rows
                    // must have an Account, because its Id is read without a check.
                    if ((customerIds.Count <= 1 && previousAccountId != item.Account.Id && previousAccountId != Guid.Empty) ||
                        (customerIds.Count > 1 && previousCustomerId != item.Customer?.Id && previousCustomerId != Guid.Empty))
                    {
                        balance = 0;
                    }

                    balance += (item.LocalDebit - item.LocalCredit);
                    item.Balance = balance;

                    // The tracked ids now come from this row for comparison with the next one.
                    // Rows of one party must be adjacent, or the balance restarts at every break.
                    previousAccountId = item.Account.Id;
                    previousCustomerId = item.Customer?.Id ?? Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Scans from the front to find the customer's first row, or from the back to find its last
        /// when ascendingOrder is false. Rows without a customer are skipped, and -1 means no row
        /// matches.
        /// </summary>
        public int FindIndexByCustomerId(IList<TeacherVO> list, Guid customerId, bool ascendingOrder = true)
        {
            if (ascendingOrder)
            {
                for (int i = 0; i <= list.Count - 1; i++)
                {
                    if (list[i].Customer != null && list[i].Customer.Id == customerId)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].Customer != null && list[i].Customer.Id == customerId)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds up every stored entry for the account on the chosen side: debit by default, credit
        /// when isCredit is true. Several entries for one account are summed together.
        /// </summary>
        private decimal getAccountPreviousBalance(IList<AccountPreviousBalance> accountPreviousBalanceList, Guid accountId, bool isCredit = false)
        {
            // An empty list means no opening balances were requested, so zero is returned. An
            // account with no opening entry also gives zero.
            if (accountPreviousBalanceList.Count == 0)
            {
                return 0;
            }

            if (isCredit)
            {
                return accountPreviousBalanceList.Where(x => x.AccountId == accountId).Sum(x => x.LocalCredit);
            }

            return accountPreviousBalanceList.Where(x => x.AccountId == accountId).Sum(x => x.LocalDebit);

        }

        /// <summary>
        /// Agregate the accounts list or entry vouchers into one row for each account or entry, and 
        /// displays vouchers note on the row,
        /// remove extra rows from the list
        /// </summary>
        private void aggregationTeacherList(ref IList<TeacherVO> list, Guid accountID, bool aggregationAccounts, bool aggregationEntryVouchers)
        {
            if (!aggregationAccounts && !aggregationEntryVouchers)
            {
                return;
            }

            int movementNumber = 0;
            MovementTypes movementType = MovementTypes.GroupBy;
            IList<TeacherVO> teacherVoucherNoteRemovedList = new List<TeacherVO>();
            for (int i = 0; i < list.Count; i++)
            {
                if (aggregationEntryVouchers == false && list[i].MovementType == MovementTypes.EntryVoucher)
                { //لا تقوم بعملية التجميع بسبب إلغاء تجميع قيود اليومية 
                    continue;
                } // end if 

                if (aggregationAccounts == false && list[i].MovementType != MovementTypes.EntryVoucher)
                {
                    continue;
                }
                // The note carried forward is the invoice note for an invoice row, and the voucher
                // note for a voucher row without an invoice, which is also copied onto that row.
                // Otherwise it is the row's own note.
                string removedVoucherNote = list[i].Note;

                if (list[i].Voucher == null)
                {
                    removedVoucherNote = list[i].Note;
                }
                else if (list[i].Voucher != null && list[i].Invoice == null)
                {
                    removedVoucherNote = list[i].Voucher.Note;
                    list[i].Note = list[i].Voucher.Note;
                }
                else if (list[i].Invoice != null)
                {
                    removedVoucherNote = list[i].Invoice.Note;
                }

                // Only rows that are not merged update the tracked key. Skipped ineligible rows
                // leave it unchanged, so a run can continue across them.
                if (accountID == list[i].Account.Id && movementNumber == list[i].MovementNumber && movementType == list[i].MovementType)
                {
                    //الحركات الدائنة 
                    if (list[i].LocalCredit > 0 && list.First(o => o.Account.Id == accountID && o.MovementType == movementType && o.MovementNumber == movementNumber).LocalCredit > 0)
                    {//إذا وجد كلفة أخرى للحساب ذاته بنفس تاريخ القيد ونوع الحركة
                        list.First(o => o.Account.Id == accountID && o.MovementType == movementType && o.MovementNumber == movementNumber).LocalCredit += list[i].LocalCredit;
                        teacherVoucherNoteRemovedList.Add(list[i]);//بالتالي يتم حذف تلك الحركة من القائمة

                        if (!(string.IsNullOrEmpty(removedVoucherNote)))
                        {
                            // The kept row's note is replaced whenever the merged row's note is
                            // non-empty, so the last merged row that has a note wins.
                            list.First(o => o.Account.Id == accountID && o.MovementType == movementType && o.MovementNumber == movementNumber).Note = removedVoucherNote;
                        }
                        continue;
                    }

                    //الحركات المدينة 
                    if (list[i].LocalDebit > 0 && list.First(o => o.Account.Id == accountID && o.MovementType == movementType && o.MovementNumber == movementNumber).LocalDebit > 0)
                    {//إذا وجد كلفة أخرى للحساب ذاته بنفس تاريخ القيد ونوع الحركة
                        list.First(o => o.Account.Id == accountID && o.MovementType == movementType && o.MovementNumber == movementNumber).LocalDebit += list[i].LocalDebit;
                        teacherVoucherNoteRemovedList.Add(list[i]);//بالتالي يتم حذف تلك الحركة من القائمة

                        if (!(string.IsNullOrEmpty(removedVoucherNote)))
                        {
                            list.First(o => o.Account.Id == accountID && o.MovementType == movementType && o.MovementNumber == movementNumber).Note = removedVoucherNote;
                        }
                        continue;
                    }
                }

                // Reaching this point means the row stays, and its key becomes the one that later
                // rows are compared with.
                accountID = list[i].Account.Id;
                movementNumber = list[i].MovementNumber;
                movementType = list[i].MovementType;
            }
            // Except builds a new list without the merged rows. As a set operation, it also yields
            // each distinct element only once.
            list = list.Except(teacherVoucherNoteRemovedList).ToList();
        }

        /// <summary>
        /// Builds the cost-centre statement. It fetches rows filtered by projects and maps the Main
        /// or Other columns into the local ones. Only the CostCenter report type gets opening rows
        /// and running balances. Rows without a cost centre are always dropped, and then either
        /// monthly rows are added or one closing row per centre that compares its spend with the
        /// centre's ApproximateCost.
        /// </summary>
        public async Task<IList<TeacherVO>> GetCostCenterTeacherBy(string code, IList<Guid> accountIds, IList<Guid> customerIds, IList<Guid> costCenterIds, DateTime from, DateTime toDate, CurrencyVO currency, int fromCode, int toCode, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool previousBalance, CostCenterVO.RangeKinds rangeKind, bool groupByDate,List<Guid> projectIds, ReportTypes reportType)
        {
            TeacherDAO dao = new TeacherDAO();

            IList<TeacherVO> teacherList = new List<TeacherVO>();


            teacherList = await dao.GetTeacherBy(code, accountIds, customerIds, costCenterIds, from, toDate, currency, fromCode, toCode, branch, voucherKind,false,"","",Guid.Empty, "", false, projectIds, false);

            if (currency.Type == CurrencyVO.Types.Main)
            {
                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.MainCredit;
                    o.LocalDebit = o.MainDebit;
                }
            }

            else if (currency.Type == CurrencyVO.Types.Other)
            {

                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.OtherCredit;
                    o.LocalDebit = o.OtherDebit;
                }
            }

            List<TeacherVO> creditDebitTeacherList = new List<TeacherVO>();
            decimal balance = 0;


            if (reportType == ReportTypes.CostCenter)
            {
                if (previousBalance)
                {
                    // Unlike GetTeacherBy, this opening query ends at from itself and passes false
                    // and the project ids.
                    IList teacherPreviousList = await dao.GetPreviousBalance(code, accountIds, customerIds, costCenterIds, new DateTime(1999, 1, 1), from, currency, fromCode, toCode, branch, voucherKind, false, projectIds);
                    foreach (var currentItem in teacherPreviousList)
                    {
                        object[] currentItem2 = (object[])currentItem;
                        {
                            if (currentItem2 is object[] item)
                            {
                                // Opening rows are made only for cost centres that have movements
                                // in the period.
                                if (teacherList.Any(o =>
                                        o.CostCenter != null && o.CostCenter.Id == (Guid)item[2]))
                                {
                                    TeacherVO teacher = new TeacherVO();
                                    teacher.Id = (Guid)item[2];
                                    teacher.CostCenter = new CostCenterVO();
                                    teacher.CostCenter = teacherList.FirstOrDefault(o => o.CostCenter != null && o.CostCenter.Id == teacher.Id)?.CostCenter;
                                    if (teacher.CostCenter == null)
                                    {
                                        teacher.CostCenter = await dao.GetEntityById<CostCenterVO>(teacher.Id);
                                    }

                                    teacher.LocalDebit = (decimal)item[0];
                                    teacher.LocalCredit = (decimal)item[1];
                                    teacher.Balance = (decimal)item[0] - (decimal)item[1];
                                    teacher.MovementDate = from;
                                    teacher.MovementType = MovementTypes.CurrentBalance;
                                    if (teacher.LocalDebit - teacher.LocalCredit > 0)
                                    {
                                        teacher.Note = DataHelper.GetDescriptionResource(MovementTypes.PreviousDebit);
                                    }
                                    else
                                    {
                                        teacher.Note = DataHelper.GetDescriptionResource(MovementTypes.PreviousCredit);
                                    }
                                    // Each opening row is inserted at index 0; the stable sort by
                                    // cost-centre code then keeps it ahead of its own centre's
                                    // movements.
                                    teacherList.Insert(0, teacher);
                                }
                            }
                        }
                    }
                }

                int index = 0;
                Guid costCenterId = Guid.Empty;
                teacherList = teacherList.Where(o => o.CostCenter != null).OrderBy(o => o.CostCenter.Code).ToList();
                index = 0;

                //Start :: Calculate teacher`s Totals balance
                for (; index < teacherList.Count; index++)
                {

                    if (teacherList[index].MovementType == MovementTypes.CurrentBalance)
                    {
                        // Opening rows set the running balance outright, and the result is shown
                        // on one side only. Movement rows restart the balance at zero whenever
                        // the cost centre changes.
                        balance = teacherList[index].LocalDebit - teacherList[index].LocalCredit;
                        // Example: an opening net of -80 becomes debit 0 and credit 80, and a
                        // following debit of 30 for the same centre gives a Balance of -50.
                        teacherList[index].Balance = balance;
                        if (balance > 0)
                        {
                            teacherList[index].LocalDebit = balance;
                            teacherList[index].LocalCredit = 0;
                        }
                        else
                        {
                            teacherList[index].LocalDebit = 0;
                            teacherList[index].LocalCredit = Math.Abs(balance);
                        }
                        costCenterId = teacherList[index].CostCenter.Id;
                    }
                    else
                    {
                        if (costCenterId != teacherList[index].CostCenter.Id)
                        {
                            balance = 0;
                        }                        
                        teacherList[index].Balance = balance = balance + (teacherList[index].LocalDebit - teacherList[index].LocalCredit);
                        costCenterId = teacherList[index].CostCenter.Id;
                    }
                }
                //End :: Calculate teacher`s Totals balance
            }

            // This applies to every report type, so the grouping below can read CostCenter
            // directly.
            teacherList = teacherList.Where(o => o.CostCenter != null).ToList();
            if (groupByDate)
            {
                teacherList = teacherList.OrderByDescending(o => o.MovementDate).ToList();
                // Month groups here sum every row, opening rows included; for the CostCenter
                // report those rows already hold their net on one side. Example: an opening credit
                // of 80 and a debit of 30 in one month give a Balance of -50 and a previous-credit
                // reference.
                List<TeacherVO> GroupByDateTeacher = teacherList
                .OrderByDescending(x => x.MovementDate) // Ensure ordering is by date in descending order
                .GroupBy(x => new { x.MovementDate.Year, x.MovementDate.Month, x.CostCenter.Id })
                .Select(teacherMonthlyGroup => new TeacherVO
                {
                    Id = teacherMonthlyGroup.Key.Id,
                    CostCenter = teacherList.FirstOrDefault(o => o.CostCenter.Id == teacherMonthlyGroup.Key.Id).CostCenter,
                    LocalCredit = teacherMonthlyGroup.Sum(x => x.LocalCredit),
                    LocalDebit = teacherMonthlyGroup.Sum(x => x.LocalDebit),
                    MovementDate = new DateTime(teacherMonthlyGroup.Key.Year, teacherMonthlyGroup.Key.Month, DateTime.DaysInMonth(teacherMonthlyGroup.Key.Year, teacherMonthlyGroup.Key.Month)),
                })
                .ToList();


                foreach (var item in GroupByDateTeacher)
                {
                    item.Balance = (item.LocalDebit - item.LocalCredit);
                    (item.LocalCredit, item.LocalDebit) = (0, 0);
                    if (item.Balance > 0)
                    {
                        item.Reference = DataHelper.GetDescriptionResource(MovementTypes.PreviousDebit) ?? "";
                    }
                    else
                    {
                        item.Reference = DataHelper.GetDescriptionResource(MovementTypes.PreviousCredit) ?? ""; ;
                    }
                    item.MovementType = MovementTypes.GroupBy;

                    // Each monthly row goes right after the earliest earlier row of its cost
                    // centre, or at index 0 when there is none, before the final stable sort by
                    // date.
                    var predecessor = teacherList.OrderBy(o => o.MovementDate).FirstOrDefault(o => o.CostCenter.Id == item.CostCenter.Id && o.MovementDate < item.MovementDate);
                    int indexOfPrevious = teacherList.IndexOf(predecessor);
                    teacherList.Insert(indexOfPrevious + 1, item);
                }
                teacherList = teacherList.OrderBy(o => o.MovementDate).ToList();
            }
            // يمكن تجميع الحسابات هنا لجعل رصيدهم دفعة واحدة
            else if (!groupByDate)
            {
                List<TeacherVO> transferTeacherList = new List<TeacherVO>();
                // One summary row per cost centre sums all its rows. It is dated from and appended
                // at the end, unlike the ledger's closing rows, which are dated toDate.
                transferTeacherList = teacherList.GroupBy(row => new { row.CostCenter.Id })
                .Select(teacherAccountBalance => new TeacherVO()
                {
                    Id = teacherAccountBalance.Key.Id,
                    CostCenter = teacherList.FirstOrDefault(o => o.CostCenter.Id == teacherAccountBalance.Key.Id).CostCenter,
                    LocalCredit = teacherAccountBalance.Sum(x => x.LocalCredit),
                    LocalDebit = teacherAccountBalance.Sum(x => x.LocalDebit),
                    MovementDate = from
                }).ToList();

                // The label texts switch to their local-language versions when
                // AppBaseEntity.RightToLeft is set.
                string appCostResource = "App. Cost:";
                string withinRangeResource = "Within Range:";
                string outOfRangeResource = "Out of Range:";

                if (AppBaseEntity.RightToLeft)
                {
                    appCostResource = "الكلفة:";
                    withinRangeResource = "ضمن الموازنه:";
                    outOfRangeResource = "خارج الموازنه:";
                }

                foreach (var teacher in transferTeacherList)
                {
                    teacher.Balance = (teacher.LocalDebit - teacher.LocalCredit);
                    // The remaining budget is ApproximateCost minus the absolute balance. Example:
                    // a cost of 1000 and a balance of -300 leave 700, labelled within range; a
                    // balance of 1200 leaves -200, labelled out of range. Exactly zero also counts
                    // as out of range.
                    balance = teacher.CostCenter.ApproximateCost - Math.Abs(teacher.Balance);

                    if (balance > 0)
                    {
                        teacher.Reference = withinRangeResource +  Decimal.Round(balance, 2).ToString();
                    }
                    else
                    {
                        teacher.Reference = outOfRangeResource + Decimal.Round(balance, 2).ToString();
                    }
                    // The note shows the approximate cost rounded to two places. The row type
                    // follows the sign of the balance, with zero giving PreviousCredit.
                    teacher.Note = appCostResource + Decimal.Round(teacher.CostCenter.ApproximateCost, 2).ToString();
                    if (teacher.Balance > 0)
                    {
                        teacher.MovementType = MovementTypes.PreviousDebit;
                    }
                    else
                    {
                        teacher.MovementType = MovementTypes.PreviousCredit;
                    }
                    teacherList.Insert(teacherList.Count, teacher);
                }

            }
            return teacherList;

        }

        /// <summary>
        /// Builds the project statement. It has the same shape as the cost-centre statement but is
        /// keyed by Project, and it applies opening rows and running balances for every report
        /// type. Rows without a project are dropped before the balances are computed.
        /// </summary>
        public async Task<IList<TeacherVO>> GetProjectTeacherBy(string code, IList<Guid> accountIds, IList<Guid> customerIds, IList<Guid> costCenterIds, DateTime from, DateTime toDate, CurrencyVO currency, int fromCode, int toCode, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool previousBalance, CostCenterVO.RangeKinds rangeKind, bool groupByDate, List<Guid> projectIds, ReportTypes reportType)
        {
            TeacherDAO dao = new TeacherDAO();

            IList<TeacherVO> teacherList = new List<TeacherVO>();


            teacherList = await dao.GetTeacherBy(code, accountIds, customerIds, costCenterIds, from, toDate, currency, fromCode, toCode, branch, voucherKind,false,"","", Guid.Empty, "", false, projectIds, false);


            if (currency.Type == CurrencyVO.Types.Main)
            {
                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.MainCredit;
                    o.LocalDebit = o.MainDebit;
                }
            }

            else if (currency.Type == CurrencyVO.Types.Other)
            {

                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.OtherCredit;
                    o.LocalDebit = o.OtherDebit;
                }
            }

            List<TeacherVO> creditDebitTeacherList = new List<TeacherVO>();
            decimal balance = 0;

            if (previousBalance)
            {
                // As for cost centres, the opening query ends at from and passes false and the
                // project ids. A row is added only for projects that have movements.
                IList teacherPreviousList = await dao.GetPreviousBalance(code, accountIds, customerIds, costCenterIds, new DateTime(1999, 1, 1), from, currency, fromCode, toCode, branch, voucherKind, false, projectIds);
                foreach (var currentItem in teacherPreviousList)
                {
                    object[] currentItem2 = (object[])currentItem;
                    {
                        if (currentItem2 is object[] item)
                        {
                            // An opening row is added only for projects that have movements in
                            // the period.
                            if (teacherList.Any(o =>
                                    o.Project != null && o.Project.Id == (Guid)item[2]))
                            {
                                TeacherVO teacher = new TeacherVO();
                                teacher.Id = (Guid)item[2];
                                teacher.Project = new ProjectVO();
                                teacher.Project = teacherList.FirstOrDefault(o => o.Project != null && o.Project.Id == teacher.Id)?.Project;
                                if (teacher.Project == null)
                                {
                                    teacher.Project = await dao.GetEntityById<ProjectVO>(teacher.Id);
                                }

                                teacher.LocalDebit = (decimal)item[0];
                                teacher.LocalCredit = (decimal)item[1];
                                teacher.Balance = (decimal)item[0] - (decimal)item[1];
                                teacher.MovementDate = from;
                                teacher.MovementType = MovementTypes.CurrentBalance;
                                if (teacher.LocalDebit - teacher.LocalCredit > 0)
                                {
                                    teacher.Note = DataHelper.GetDescriptionResource(MovementTypes.PreviousDebit);
                                }
                                else
                                {
                                    teacher.Note = DataHelper.GetDescriptionResource(MovementTypes.PreviousCredit);
                                }
                                // Each opening row is inserted at index 0; the stable sort by
                                // project code then keeps it ahead of its project's movements.
                                teacherList.Insert(0, teacher);
                            }
                        }
                    }
                }
            }

            int index = 0;
            Guid costCenterId = Guid.Empty;
            teacherList = teacherList.Where(o => o.Project != null).OrderBy(o => o.Project.Code).ToList();
            index = 0;

            //Start :: Calculate teacher`s Totals balance
            for (; index < teacherList.Count; index++)
            {

                if (teacherList[index].MovementType == MovementTypes.CurrentBalance)
                {
                    balance = teacherList[index].LocalDebit - teacherList[index].LocalCredit;
                    teacherList[index].Balance = balance;
                    // Opening rows keep their net only in Balance, and their debit and credit are
                    // zeroed, so the monthly and closing sums below count movements alone. A
                    // movement row restarts at zero whenever its project differs from the last
                    // movement row's project; opening rows do not update that tracked id.
                    teacherList[index].LocalDebit = 0;
                    teacherList[index].LocalCredit = 0;
                }
                else
                {
                    if (costCenterId != teacherList[index].Project.Id)
                    {
                        balance = 0;
                    }
                    teacherList[index].Balance = balance = balance + (teacherList[index].LocalDebit - teacherList[index].LocalCredit);
                    costCenterId = teacherList[index].Project.Id;
                }
            }
            //End :: Calculate teacher`s Totals balance

            if (groupByDate)
            {
                teacherList = teacherList.OrderByDescending(o => o.MovementDate).ToList();
                // Monthly rows are made per project and calendar month by summing every row;
                // because opening rows are zeroed, Balance is the month's net movement. Example: a
                // debit of 40 and a credit of 10 in one month give a Balance of 30 and a
                // previous-debit reference.
                List<TeacherVO> GroupByDateTeacher = teacherList
                .OrderByDescending(x => x.MovementDate) // Ensure ordering is by date in descending order
                .GroupBy(x => new { x.MovementDate.Year, x.MovementDate.Month, x.Project.Id })
                .Select(teacherMonthlyGroup => new TeacherVO
                {
                    Id = teacherMonthlyGroup.Key.Id,
                    Project = teacherList.FirstOrDefault(o => o.Project.Id == teacherMonthlyGroup.Key.Id).Project,
                    LocalCredit = teacherMonthlyGroup.Sum(x => x.LocalCredit),
                    LocalDebit = teacherMonthlyGroup.Sum(x => x.LocalDebit),
                    MovementDate = new DateTime(teacherMonthlyGroup.Key.Year, teacherMonthlyGroup.Key.Month, DateTime.DaysInMonth(teacherMonthlyGroup.Key.Year, teacherMonthlyGroup.Key.Month)),
                })
                .ToList();


                foreach (var item in GroupByDateTeacher)
                {
                    item.Balance = (item.LocalDebit - item.LocalCredit);
                    (item.LocalCredit, item.LocalDebit) = (0, 0);
                    if (item.Balance > 0)
                    {
                        item.Reference = DataHelper.GetDescriptionResource(MovementTypes.PreviousDebit) ?? "";
                    }
                    else
                    {
                        item.Reference = DataHelper.GetDescriptionResource(MovementTypes.PreviousCredit) ?? ""; ;
                    }
                    item.MovementType = MovementTypes.GroupBy;

                    var predecessor = teacherList.OrderBy(o => o.MovementDate).FirstOrDefault(o => o.Project.Id == item.Project.Id && o.MovementDate < item.MovementDate);
                    int indexOfPrevious = teacherList.IndexOf(predecessor);
                    teacherList.Insert(indexOfPrevious + 1, item);
                }
                teacherList = teacherList.OrderBy(o => o.MovementDate).ToList();
            }
            // يمكن تجميع الحسابات هنا لجعل رصيدهم دفعة واحدة
            else if (!groupByDate)
            {
                List<TeacherVO> transferTeacherList = new List<TeacherVO>();
                // One closing row per project sums all its rows. It is dated from and appended at
                // the end.
                transferTeacherList = teacherList.GroupBy(row => new { row.Project.Id })
                .Select(teacherAccountBalance => new TeacherVO()
                {
                    Id = teacherAccountBalance.Key.Id,
                    Project = teacherList.FirstOrDefault(o => o.Project.Id == teacherAccountBalance.Key.Id).Project,
                    LocalCredit = teacherAccountBalance.Sum(x => x.LocalCredit),
                    LocalDebit = teacherAccountBalance.Sum(x => x.LocalDebit),
                    MovementDate = from
                }).ToList();

                string appCostResource = "App. Cost:";
                string withinRangeResource = "Within Range:";
                string outOfRangeResource = "Out of Range:";

                if (AppBaseEntity.RightToLeft)
                {
                    appCostResource = "الكلفة:";
                    withinRangeResource = "ضمن الموازنه:";
                    outOfRangeResource = "خارج الموازنه:";
                }

                foreach (var teacher in transferTeacherList)
                {

                    teacher.Balance = (teacher.LocalDebit - teacher.LocalCredit);
                    // Example: an ApproximateCost of 500 and a balance of 450 leave 50, within
                    // range; a balance of -600 leaves -100, out of range.
                    balance = teacher.Project.ApproximateCost - Math.Abs(teacher.Balance);
                
                    if (balance > 0)
                    {
                        teacher.Reference = withinRangeResource + Decimal.Round(balance, 2).ToString();
                    }
                    else
                    {
                        teacher.Reference = outOfRangeResource + Decimal.Round(balance, 2).ToString();
                    }
                    teacher.Note = appCostResource + Decimal.Round(teacher.Project.ApproximateCost, 2).ToString();

                    if (teacher.Balance > 0)
                    {
                        teacher.MovementType = MovementTypes.PreviousDebit;
                    }
                    else
                    {
                        teacher.MovementType = MovementTypes.PreviousCredit;
                    }
                    teacherList.Insert(teacherList.Count, teacher);
                }

            }
            return teacherList;

        }


        /// <summary>
        /// Returns the raw rows for the cost-centre account report, fetched with the project list
        /// and the flag for ignoring cost centres in invoice vouchers. After the Main or Other
        /// columns are mapped into the local ones, each row's Balance is its own debit minus
        /// credit, not a running total. No rows are added, removed or sorted.
        /// </summary>
        public async Task<IList<TeacherVO>> GetCostCenterAccountTeacherBy(string code, IList<Guid> accountIds, IList<Guid> customerIds, IList<Guid> costCenterIds, DateTime from, DateTime toDate, CurrencyVO currency, int fromCode, int toCode, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool previousBalance, CostCenterVO.RangeKinds rangeKind, bool groupByDate, bool ignoreCostCenterInInvoiceVoucher, IList<Guid> projectIdList)
        {
            TeacherDAO dao = new TeacherDAO();

            IList<TeacherVO> teacherList = new List<TeacherVO>();


            teacherList = await dao.GetTeacherBy(code, accountIds, customerIds, costCenterIds, from, toDate, currency, fromCode, toCode, branch, voucherKind, false,"","", Guid.Empty, "", false, projectIdList, false, ignoreCostCenterInInvoiceVoucher);

            if (currency.Type == CurrencyVO.Types.Local)
            {
                foreach (var o in teacherList)
                {
                    o.Balance = o.LocalDebit - o.LocalCredit;
                }
            }

            else if (currency.Type == CurrencyVO.Types.Main)
            {

                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.MainCredit;
                    o.LocalDebit = o.MainDebit;
                    o.Balance = o.LocalDebit - o.LocalCredit;
                }

            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {

                foreach (var o in teacherList)
                {
                    o.LocalCredit = o.OtherCredit;
                    o.LocalDebit = o.OtherDebit;
                    o.Balance = o.LocalDebit - o.LocalCredit;
                }

            }


            return teacherList;

        }



    }
}
