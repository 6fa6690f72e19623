/*
 * Builds, saves and deletes account allocations, each of which is booked as an entry voucher whose
 * lines mirror the allocation lines. Persist drives the save path. Validation first filters the
 * lines and balances debit against credit by moving the difference onto the non-allocator lines.
 * Then CreateAccountAllocationEntryVoucher gets a new or cleared voucher from
 * CreateAllocationVoucher, adds one voucher line per allocation line and persists it through the
 * shared VoucherBE, and only after that is the allocation merged. Reads map positional DAO rows
 * into view objects, and deletion sends the linked voucher to the recycle bin before removing the
 * allocation.
 */
using System.Collections;
using Data.DAO.Accounts.Allocation;
using Data.VO.Accounts;
using Data.VO.Accounts.Allocation;
namespace Business.Accounts.Allocation;
public class AccountAllocationBE
{
    private readonly AccountAllocationDAO _dao = new AccountAllocationDAO();
    /// <summary>
    /// Voucher logic used to create, unpost and persist the allocation's voucher; the delete path
    /// uses its own separate instance.
    /// </summary>
    private readonly VoucherBE beVoucher = new VoucherBE();

    /// <summary>
    /// Returns allocations filtered by date range, number range and an optional code as the DAO
    /// applies them, one view object per raw row, in the DAO's row order.
    /// </summary>
    public async Task<IList<AccountAllocationVO>> GetAccountAllocations(DateTime fromDate, DateTime toDate, int fromCode, int toCode, string? code)
    {
        IList m = await _dao.GetAccountAllocations(fromDate, toDate, fromCode, toCode, code);
        IList<AccountAllocationVO> ls = new List<AccountAllocationVO>();
        // Rows are object arrays read by position: 0 Id, 1 Number, 2 Code, 3 and 4 names, 5 date,
        // 6 amount, 7 to 9 the allocator account's code and names. A reordered column, or a null
        // in a column unboxed to a value type, makes the cast throw.
        foreach (Object[] x in m)
        {
            AccountAllocationVO ve = new AccountAllocationVO
            {
                Id = (Guid)x[0],
                Number = (int)x[1],
                Code = (string)x[2],
                LocalName = (string)x[3],
                EnglishName = (string)x[4],
                AllocationDate = (DateTime)x[5],
                AllocationAmount = (decimal)x[6],
                AccountAllocator = new AccountVO { Code = (long)x[7], LocalName = (string)x[8], EnglishName = (string)x[9]!, },
            };
            ls.Add(ve);
        }
        return ls;
    }

    /// <summary>
    /// Builds a template for a new allocation and saves nothing. The number comes from the DAO's
    /// getLastNumber and the code is its decimal text, so 15 gives Code "15".
    /// </summary>
    public async Task<AccountAllocationVO> getNewAccountAllocation()
    {
        AccountAllocationVO accountAllocation = new AccountAllocationVO();
        accountAllocation.Number = await _dao.getLastNumber();
        accountAllocation.Code = accountAllocation.Number.ToString();
        return accountAllocation;
    }
    /// <summary>
    /// Order matters. Validation may trim lines, change amounts or throw before anything is
    /// written. The voucher is persisted next. Only a new allocation (empty Id) gets its number
    /// read again, just before MergeAsync, whose string result is returned.
    /// </summary>
    public async Task<string> Persist(AccountAllocationVO accountAllocation)
    {
        Validation(accountAllocation);
        await CreateAccountAllocationEntryVoucher(accountAllocation);
        if (accountAllocation.Id == Guid.Empty)
            accountAllocation.Number = await _dao.getLastNumber();
        return await _dao.MergeAsync(accountAllocation);
    }

    private async Task CreateAccountAllocationEntryVoucher(AccountAllocationVO accountAllocation)
    {
        // Must run first: it supplies the voucher and strips its lines without an Id, so the lines
        // added below are the only new ones.
        await CreateAllocationVoucher(accountAllocation);
        // ItemSequence follows list order from 1, so three lines get 1, 2 and 3.
        byte itemSequense = 1;
        foreach (AccountAllocationItemVO x in accountAllocation.AccountAllocationItems)
        {
            x.AccountAllocationParent = accountAllocation;
            x.ItemSequence = itemSequense++;
            // Adds one voucher line per allocation line, copying account, amounts and reference.
            // An empty note falls back to the allocation code joined with the date's default
            // string form.
            VoucherItemVO item = new VoucherItemVO
            {
                Account = x.Account,
                InputCredit = x.Credit,
                InputDebit = x.Debit,
                Note = !string.IsNullOrEmpty(x.Note) ? x.Note : accountAllocation.Code + accountAllocation.AllocationDate,
                Reference = x.Reference,
                VoucherMain = accountAllocation.Voucher,
            };
            accountAllocation.Voucher.VoucherItems.Add(item);
        }
        // AllocationAmount becomes the allocator line's debit plus credit, so credit 100 and debit
        // 0 gives 100. With no allocator line the amount is left unchanged.
        AccountAllocationItemVO? allocatorItem = accountAllocation.AccountAllocationItems.FirstOrDefault(o => o.IsAccountAllocator)!;
        if (allocatorItem != null)
        { accountAllocation.AllocationAmount = allocatorItem.Credit + allocatorItem.Debit; }
        // The voucher is saved before Persist merges the allocation itself.
        await beVoucher.PersistVoucher(accountAllocation.Voucher);
    }

    /// <summary>
    /// Prepares accountAllocation.Voucher. When there is none, or it has no Id, a new entry voucher
    /// is built from the default EntryVoucher property and takes that property's currency. When it
    /// is already saved, it is unposted and its lines are cleared so they can be rebuilt.
    /// </summary>
    private async Task CreateAllocationVoucher(AccountAllocationVO accountAllocation)
    {
        Data.DAO.Accounts.VoucherPropertiesDAO daoVoucherProperty = new();
        VoucherPropertiesVO voucherProperty = new VoucherPropertiesVO();
        if (accountAllocation.Voucher == null || accountAllocation.Voucher.Id == Guid.Empty)
        {
            voucherProperty = await daoVoucherProperty.GetVoucherPropertyDefault(Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher, null);
            accountAllocation.Voucher = await beVoucher.GetNewVoucher(Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher, voucherProperty);
            accountAllocation.Voucher.Currency = voucherProperty.Currency;
            accountAllocation.Voucher.VoucherProperty = voucherProperty;
        }
        else if (accountAllocation.Voucher != null && accountAllocation.Voucher.Id != Guid.Empty)
        {
            if (accountAllocation.Voucher == null)
            {
                accountAllocation.Voucher = await beVoucher.GetNewVoucher(Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher, voucherProperty);

                accountAllocation.Voucher.VoucherProperty = voucherProperty;
                accountAllocation.Voucher.VoucherItems = new List<VoucherItemVO>();
            }
            else
            {
                await beVoucher.voucherUnpost(accountAllocation.Voucher!);
                accountAllocation.Voucher.VoucherItems.Clear();
            }
        }
        // Drops every voucher line without an Id before the caller adds the new lines.
        accountAllocation.Voucher.VoucherItems = accountAllocation.Voucher.VoucherItems.Where(o => o.Id != Guid.Empty).ToList();
        // On both the new and the reused path, the voucher is marked as a settlement and dated
        // with the allocation date.
        accountAllocation.Voucher.MovementType = Data.VO.Accounts.MovementTypes.Settlement;
        accountAllocation.Voucher.VoucherDate = accountAllocation.AllocationDate;
        accountAllocation.Voucher.IsCascadeSave = true;
    }

    /// <summary>
    /// Removes lines whose debit plus credit is not above zero. It then throws BEException with the
    /// allocation code if no lines are left or any line lacks an account. SingleOrDefault throws if
    /// more than one line is marked as allocator.
    /// </summary>
    private void Validation(AccountAllocationVO accountAllocation)
    {
        accountAllocation.AccountAllocationItems = accountAllocation.AccountAllocationItems.Where(o => o.Credit + o.Debit > 0).ToList();
        if (accountAllocation.AccountAllocationItems.Count == 0)
        {
            throw new BEException(accountAllocation.Code, BEException.MessageNumber.GridIsEmpty);
        }
        if (accountAllocation.AccountAllocationItems.Any(o => o.Account == null))
        {
            throw new BEException(accountAllocation.Code, BEException.MessageNumber.SelectAccount);
        }
        AccountAllocationItemVO allocatorItem = accountAllocation.AccountAllocationItems.Where(o => o.IsAccountAllocator).SingleOrDefault()!;

        var totalDebit = accountAllocation.AccountAllocationItems.Sum(o => o.Debit);
        var totalCredit = accountAllocation.AccountAllocationItems.Sum(o => o.Credit);
        var totalDiff = totalDebit - totalCredit;
        // Without an allocator line there is no side to spread a difference on.
        if (allocatorItem == null && totalDiff != 0)
        {
            throw new BEException(accountAllocation.Code, BEException.MessageNumber.DebitCreditNotEqual);
        }
        decimal singleUnitDiff = 0;
        // Each pass divides the difference by the count of all lines, the allocator included. It
        // moves that share on every non-allocator line, on the side the allocator leaves empty:
        // credits when the allocator's credit is 0, debits when its debit is 0, raised or lowered
        // so the gap shrinks. Example: allocator credit 100 with debits 40 and 50 gives a
        // difference of -10 and a share of 10/3. After three passes the remaining 0.37 is under
        // 0.9.
        while (totalDiff != 0)
        {
            singleUnitDiff = totalDiff / accountAllocation.AccountAllocationItems.Count;
            singleUnitDiff = Math.Abs(singleUnitDiff);
            // A remainder under 0.9, or any difference when only the allocator line remains, is placed
            // entirely on the first line so the loop ends.
            if (Math.Abs(totalDiff) < .9M || !accountAllocation.AccountAllocationItems.Any(o => !o.IsAccountAllocator))
            {
                totalDiff = Math.Abs(totalDiff);
                // Whichever line sits first in the list takes the whole remainder, with the same
                // side and direction rules as the shared passes.
                if (allocatorItem.Credit == 0 && totalDebit > totalCredit)
                {
                    accountAllocation.AccountAllocationItems[0].Credit += totalDiff;
                }
                else if (allocatorItem.Credit == 0 && totalDebit < totalCredit)
                {
                    accountAllocation.AccountAllocationItems[0].Credit -= totalDiff;
                }
                else if (allocatorItem.Debit == 0 && totalDebit > totalCredit)
                {
                    accountAllocation.AccountAllocationItems[0].Debit -= totalDiff;

                }
                else if (allocatorItem.Debit == 0 && totalDebit < totalCredit)
                {
                    accountAllocation.AccountAllocationItems[0].Debit += totalDiff;
                }
                totalDiff = 0;
                return;
            }
            foreach (AccountAllocationItemVO item in accountAllocation.AccountAllocationItems)
            {
                if (!item.IsAccountAllocator)
                {
                    if (allocatorItem.Credit == 0 && totalDebit > totalCredit)
                    {
                        item.Credit += singleUnitDiff;

                    }
                    else if (allocatorItem.Credit == 0 && totalDebit < totalCredit)
                    {
                        item.Credit -= singleUnitDiff;

                    }
                    else if (allocatorItem.Debit == 0 && totalDebit > totalCredit)
                    {
                        item.Debit -= singleUnitDiff;

                    }
                    else if (allocatorItem.Debit == 0 && totalDebit < totalCredit)
                    {
                        item.Debit += singleUnitDiff;

                    }
                }
            }
            // Totals are recomputed from the adjusted lines so the next pass works only on what is
            // left.
            totalDebit = accountAllocation.AccountAllocationItems.Sum(o => o.Debit);
            totalCredit = accountAllocation.AccountAllocationItems.Sum(o => o.Credit);
            totalDiff = totalDebit - totalCredit;
        }
    }
    /// <summary>
    /// Loads the allocation by Id and hands it to the overload below.
    /// </summary>
    public async Task<string> DeleteAccountAllocation(Guid id)
    {
        AccountAllocationVO accountAllocation = await _dao.GetById(id);
        return await DeleteAccountAllocation(accountAllocation);
    }
    /// <summary>
    /// The linked voucher goes to the recycle bin first, with the flag true. Then the allocation is
    /// deleted and the DAO's string result is returned.
    /// </summary>
    public async Task<string> DeleteAccountAllocation(AccountAllocationVO accountAllocation)
    {
        VoucherBE voucherBE = new VoucherBE();
        await voucherBE.RemoveToRecycle(accountAllocation.Voucher!, true);
        return await _dao.DeleteAsync(accountAllocation);
    }
}
