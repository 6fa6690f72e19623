/*
 * Business rules for fixed assets and their depreciation: creating, validating, importing and
 * deleting assets, computing depreciation entries, and posting each entry as a debit/credit pair
 * on an entry voucher. A batch run calls GetForDepreciationCalc, which appends one unsaved
 * depreciation per eligible asset, then Persist(list, date), which groups the assets by branch and
 * has createFixedAssetVoucher post one voucher per group through createDepreciationVoucher. Saving
 * a single asset goes through Persist(asset): validation, an opening depreciation for amounts
 * depreciated earlier, vouchers for new depreciations, then a merge. The voucher field is state
 * shared across calls on one instance, because createDepreciationVoucher appends to it unless
 * asked to start a new one, so calls on one instance must not interleave. Throughout, a
 * depreciation whose Id is the empty Guid counts as not yet saved.
 */
using Business.Accounts;
using Business.Commons;
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.FixedAsset;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using KellermanSoftware.CompareNetObjects;
using NHibernate.Util;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static Data.VO.Accounts.VoucherVO;
using static Data.VO.FixedAsset.FixedAssetVO;

namespace Business.FixedAsset
{
    public class FixedAssetBE
    {
        private FixedAssetDAO _dao = new FixedAssetDAO();
        /// <summary>
        /// Holds the voucher being built across successive createDepreciationVoucher calls. It is
        /// replaced only when IsNewvoucher is true or when it has no VoucherProperty, so later
        /// calls keep adding lines to the same voucher.
        /// </summary>
        private VoucherVO voucher = new VoucherVO();
        private VoucherPropertiesDAO daoProp = new VoucherPropertiesDAO();
        private VoucherDAO daoVoucher = new VoucherDAO();
        VoucherBE beVoucher = new VoucherBE();

        /// <summary>
        /// Prefills a new asset: Number comes from the DAO, Code is that number as text, and the
        /// method defaults to straight-line. With a parent, the asset, credit and debit accounts
        /// are copied from it, so a child starts with its parent's postings.
        /// </summary>
        public async Task<FixedAssetVO> GetNewFixedAsset(FixedAssetVO parent)
        {
            FixedAssetDAO dao = new FixedAssetDAO();
            FixedAssetVO fix = new FixedAssetVO();
            fix.Number = await dao.GetLastNumber();
            fix.Code = fix.Number.ToString();
            fix.DepreciationMethod = DepreciationMethods.Straightline;
            fix.Parent = parent;
            if (parent != null)
            {
                fix.AccountAsset = parent.AccountAsset;
                fix.AccountCredit = parent.AccountCredit;
                fix.AccountDebit = parent.AccountDebit;
            }
            return fix;

        }

        /// <summary>
        /// Mutates the given assets in place and returns the same list. Each depreciable asset with
        /// a non-zero NetAmount either gets one new unsaved depreciation dated calculateTo, with
        /// CurrentDepreciationAmount set to its amount, or gets CurrentDepreciationAmount 0 when it
        /// is already depreciated up to that date. A sold, depreciable asset aborts the whole call.
        /// </summary>
        public IList<FixedAssetVO> GetForDepreciationCalc(IList<FixedAssetVO> list, DateTime calculateTo)
        {
            foreach (FixedAssetVO item in list)
            {

                if (item.IsDepreciate)
                {

                    if (item.IsSold)
                    {
                        throw new BEException(item.Name, BEException.MessageNumber.AssetIsSold);
                    }

                    // Drops unsaved entries left over from an earlier calculation, so repeated
                    // runs do not stack several pending depreciations on one asset.
                    item.Depreciations = item.Depreciations.Where(o => o.Id != Guid.Empty).ToList();

                    if (item.NetAmount != 0)
                    {
                        DepreciationVO newDep;
                        if (item.Depreciations.Count > 0)
                        {
                            // Sorting ascending and taking the last index gives the latest saved
                            // depreciation date.
                            DateTime date = item.Depreciations.OrderBy(x => x.DepreciationDate).ToList()[item.Depreciations.Count - 1].DepreciationDate;
                            // TimeSpan.Days truncates, so a gap under 24 hours counts as 0 and the
                            // asset is skipped. Without this skip, DepreciaionCalculation would
                            // throw for zero days and stop the whole batch. An asset with no saved
                            // depreciation is never skipped here, so a LastDepreciationDate on or
                            // after calculateTo still throws.
                            if ((calculateTo - date).Days < 1)
                            {
                                item.Depreciations = item.Depreciations.Where(o => o.Id != Guid.Empty).ToList();
                                item.CurrentDepreciationAmount = 0;
                                continue;
                            }
                        }
                        newDep = new DepreciationVO();
                        newDep.DepreciationDate = calculateTo;
                        newDep.FixedAsset = item;
                        newDep = DepreciaionCalculation(newDep);
                        item.CurrentDepreciationAmount = newDep.DepreciationAmount;
                        item.Depreciations.Add(newDep);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Deletes an asset only after deleteValidation passes; otherwise a BEException propagates
        /// and nothing is deleted.
        /// </summary>
        public async Task<string> Delete(FixedAssetVO fix)
        {
            await deleteValidation(fix);
            return await _dao.DeleteAsync(fix);

        }

        /// <summary>
        /// Runs in two passes. The first collects every parent code and account code from the table
        /// so parents and accounts load in one query each. The second builds one asset per row and
        /// saves it through Persist(FixedAssetVO), so each row gets the full single-asset
        /// validation.
        /// </summary>
        public async Task ImportFullOrder(DataTable dataTable, FixedAssetVO fixedAsset, ExcelRecordMessages excelRecordMessages)
        {

            List<string> fixedAssetCodes = new List<string>();
            List<string> accountCodes = new List<string>();
            foreach (DataRow dr in dataTable.Rows)
            {
                fixedAssetCodes.Add(Convert.ToString(dr["ParentCode"]));
                accountCodes.Add(Convert.ToString(dr["AccountCreditCode"]));
                accountCodes.Add(Convert.ToString(dr["AccountDebitCode"]));
                accountCodes.Add(Convert.ToString(dr["AccountAssetCode"]));

            };
            fixedAssetCodes = fixedAssetCodes.Distinct().ToList();
            accountCodes = accountCodes.Distinct().ToList();

            IList<Data.VO.FixedAsset.FixedAssetVO> parents = await new Data.DAO.FixedAsset.FixedAssetDAO().GetBy(fixedAssetCodes, true);
            IList<Data.VO.Accounts.AccountVO> accounts = await new Data.DAO.Accounts.AccountDAO().GetBy(accountCodes, true);

            foreach (DataRow dr in dataTable.Rows)
            {
                // The counter is advanced before the row is parsed, so it points at the failing
                // row when a conversion, Enum.Parse or Persist throws. Such an exception stops the
                // import of any later rows.
                excelRecordMessages.CurrentRow++;
                FixedAssetVO p = new FixedAssetVO();
                p.Code = Convert.ToString(dr["Code"]);
                p.LocalName = Convert.ToString(dr["LocalName"]);
                p.EnglishName = Convert.ToString(dr["EnglishName"]);
                p.Note = Convert.ToString(dr["Note"]);
                p.PurchaseDate = Convert.ToDateTime(dr["PurchaseDate"]);
                p.Amount = Convert.ToDecimal(dr["PurchaseAmount"]);
                p.LastDepreciationDate = Convert.ToDateTime(dr["LastDepreciationDate"]);
                p.PreviousdepreciatedAmount = Convert.ToDecimal(dr["PreviousdepreciatedAmount"]);
                p.DepreciationAnnualPercentage = Convert.ToDecimal(dr["DepreciationAnnualPercentage"]);
                p.DepreciationMethod = (DepreciationMethods)Enum.Parse(typeof(DepreciationMethods), Convert.ToString(dr["DepreciationMethod"]));
                // An unmatched parent or account code leaves the reference null. For a Sub node, a
                // missing parent then fails validation with SelectParent.
                p.Parent = parents.FirstOrDefault(o => o.Code.Equals(Convert.ToString(dr["ParentCode"])));
                p.AccountCredit = accounts.FirstOrDefault(o => o.Code.Equals(Convert.ToInt64(dr["AccountCreditCode"])));
                p.AccountDebit = accounts.FirstOrDefault(o => o.Code.Equals(Convert.ToInt64(dr["AccountDebitCode"])));
                p.AccountAsset = accounts.FirstOrDefault(o => o.Code.Equals(Convert.ToInt64(dr["AccountAssetCode"])));

                await Persist(p);
            };

        }

        /// <summary>
        /// A child lookup runs only for Main nodes. Any attached depreciation, saved or not, also
        /// blocks deletion.
        /// </summary>
        private async Task deleteValidation(FixedAssetVO fix)
        {
            bool hasChilds = (fix.NodeType == NodeTypes.Main);
            if (hasChilds)
                hasChilds = await _dao.GetChildren(fix);

            if (hasChilds)
                throw new BEException(fix.Name, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            if (fix.Depreciations != null && fix.Depreciations.Count > 0)
                throw new BEException(fix.Name, BEException.MessageNumber.CanNOTDeleteHaveDependencies);

        }

        /// <summary>
        /// Removes the depreciation from its asset's collection and merges the asset, so the
        /// removal is saved with the asset. Unlike DeleteDepreciation, this leaves the linked
        /// voucher untouched.
        /// </summary>
        public async Task<string> Delete(DepreciationVO depreciation)
        {
            FixedAssetDAO dao = new FixedAssetDAO();
            isLastDepreciation(depreciation);
            depreciation.FixedAsset.Depreciations.Remove(depreciation);
            return await dao.MergeAsync(depreciation.FixedAsset);
        }

        /// <summary>
        /// Throws unless this depreciation falls on the same calendar day as the asset's latest
        /// depreciation, so deletions must run newest-first. The depreciation is expected to be in
        /// its asset's list, which therefore is not empty.
        /// </summary>
        public void isLastDepreciation(DepreciationVO depreciation)
        {
            DateTime lastDate = depreciation.FixedAsset.Depreciations.OrderBy(x => x.DepreciationDate).ToList()[depreciation.FixedAsset.Depreciations.Count - 1].DepreciationDate;
            if (depreciation.DepreciationDate.Date != lastDate.Date)
                throw new BEException(depreciation.FixedAsset.Name, BEException.MessageNumber.CanNotDeleteMiddleDepreciation);
        }

        /// <summary>
        /// Posts depreciations prepared by GetForDepreciationCalc. Only assets with a positive
        /// current amount take part, which guarantees each one holds an unsaved depreciation.
        /// </summary>
        public async Task<string> Persist(IList<FixedAssetVO> fixedAssetList, DateTime calcToDate)
        {
            DepreciationDAO daoDepreciation = new DepreciationDAO();
            StringBuilder stringBuilder = new StringBuilder();

            fixedAssetList = fixedAssetList.Where(o => o.CurrentDepreciationAmount > 0 && o.IsDepreciate).ToList();
            if (fixedAssetList.Count == 0)
                return "There is No deprecation has been calculated";

            // Assets without a branch share one voucher. Assets with a branch are grouped by
            // Branch, and each group gets its own voucher, so one voucher never mixes branches.
            IList<FixedAssetVO> fixedAssets_without_branch = fixedAssetList.Where(o => o.Branch == null).ToList();
            await createFixedAssetVoucher(fixedAssets_without_branch, stringBuilder, calcToDate, daoDepreciation);


            var newIFixedAssetsList = fixedAssetList.Where(o => o.Branch != null).GroupBy(o => o.Branch);

            foreach (var fixedAssets in newIFixedAssetsList)
            {
                IList<FixedAssetVO> fixedAsset_by_branch = fixedAssets.ToList();
                await createFixedAssetVoucher(fixedAsset_by_branch, stringBuilder, calcToDate, daoDepreciation);

            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// For each unsaved depreciation, this assigns a number and adds its lines to a voucher.
        /// Only the first call starts a new voucher, so every depreciation in the group lands on
        /// one voucher, which is saved again after each addition. It then saves the unsaved
        /// depreciations and merges the first asset of the group.
        /// </summary>
        private async Task createFixedAssetVoucher(IList<FixedAssetVO> fixedAssets, StringBuilder stringBuilder, DateTime calcToDate, DepreciationDAO daoDepreciation)
        {

            if (fixedAssets == null || fixedAssets.Count == 0)
                return;

            bool IsNewvoucher = true;
            // set for Depreciation Number
            foreach (FixedAssetVO fixedAsset in fixedAssets)
            {
                foreach (DepreciationVO dep in fixedAsset.Depreciations)
                {

                    if (dep.Id == Guid.Empty)
                    {
                        dep.Number = await daoDepreciation.GetLastNumber();
                        await createDepreciationVoucher(dep, IsNewvoucher, fixedAsset.Branch, calcToDate);
                        IsNewvoucher = false;
                    }
                }
            }

            // The first unsaved depreciation of the first asset is flagged here. The loop below
            // skips it, and any other IsFirst entry with an equal amount, leaving it to the merge
            // of fixedAssets[0] at the end.
            DepreciationVO firstDepreciation = fixedAssets[0].Depreciations.FirstOrDefault(o => o.Id == Guid.Empty);
            firstDepreciation.IsFirst = true;
            foreach (FixedAssetVO fixedAsset in fixedAssets)
            {
                foreach (DepreciationVO dep in fixedAsset.Depreciations)
                {

                    if (firstDepreciation.IsFirst && dep.IsFirst && firstDepreciation.DepreciationAmount == dep.DepreciationAmount)
                    {
                        continue;
                    }

                    if (dep.Id == Guid.Empty)
                    {
                        await daoDepreciation.PersistAsync(dep);
                    }
                }
            }

            await _dao.MergeAsync(fixedAssets[0]);
        }

        /// <summary>
        /// Order matters here. Validation can rewrite Code and assign Number, and the opening
        /// depreciation must be in the list before vouchers are created for new entries. The merge
        /// then saves the asset together with its depreciation changes.
        /// </summary>
        public async Task<string> Persist(FixedAssetVO fixedAsset)
        {
            await validation(fixedAsset);
            await createFirstDepreciationVoucher(fixedAsset);
            await createNewDepreciationVoucher(fixedAsset);
            return await _dao.MergeAsync(fixedAsset);
        }

        /// <summary>
        /// Each qualifying depreciation gets its own new voucher. Opening entries, saved entries
        /// and zero amounts are skipped.
        /// </summary>
        private async Task createNewDepreciationVoucher(FixedAssetVO fixedAsset)
        {
            foreach (DepreciationVO dep in fixedAsset.Depreciations)
            {

                if (!dep.IsPreviousDepreciation && dep.Id == Guid.Empty && dep.DepreciationAmount > 0)
                {
                    await createDepreciationVoucher(dep, true, fixedAsset.Branch);
                }

            }

        }

        /// <summary>
        /// Records depreciation that happened before the asset was entered, only when the asset has
        /// no depreciations yet. Example: Amount 10000 with PreviousdepreciatedAmount 4000 gives
        /// AssetNetAmount 6000, dated LastDepreciationDate. IsPreviousDepreciation keeps this entry
        /// out of voucher posting.
        /// </summary>
        private async Task createFirstDepreciationVoucher(FixedAssetVO fixedAsset)
        {
            if (fixedAsset.Depreciations.Count == 0 && fixedAsset.PreviousdepreciatedAmount > 0 && fixedAsset.Amount > 0)
            {
                DepreciationDAO daoDepreciation = new DepreciationDAO();
                DepreciationVO depreciation = new DepreciationVO();
                depreciation.DepreciationAmount = fixedAsset.PreviousdepreciatedAmount;
                depreciation.DepreciationDate = fixedAsset.LastDepreciationDate;
                depreciation.Number = await daoDepreciation.GetLastNumber();
                depreciation.AssetNetAmount = fixedAsset.Amount - fixedAsset.PreviousdepreciatedAmount;
                depreciation.FixedAsset = fixedAsset;
                depreciation.IsPreviousDepreciation = true;
                fixedAsset.Depreciations.Add(depreciation);
            }
        }

        /// <summary>
        /// Most checks throw a BEException. A clashing code is instead replaced, and an empty
        /// recurring schedule is detached rather than rejected.
        /// </summary>
        private async Task validation(FixedAssetVO fixedAsset)
        {
            if (fixedAsset.Parent != null && fixedAsset.Id == fixedAsset.Parent.Id)
                throw new BEException(fixedAsset.Code, BEException.MessageNumber.ParentCanNotBeTheSameItem);
            if (fixedAsset.NodeType == NodeTypes.Sub && fixedAsset.DepreciationAnnualPercentage <= 0)
                throw new BEException(fixedAsset.Code, BEException.MessageNumber.MustBeGreaterThanZero);
            if (string.IsNullOrEmpty(fixedAsset.LocalName))
                throw new BEException(fixedAsset.Code, BEException.MessageNumber.FieldIsRequired);
            if (fixedAsset.NodeType == NodeTypes.Sub && fixedAsset.Parent == null)
                throw new BEException(fixedAsset.Name, BEException.MessageNumber.SelectParent);
            // Counts every depreciation in the list, including the opening entry and unsaved ones,
            // against the purchase Amount.
            if (fixedAsset.Depreciations.Sum(o => o.DepreciationAmount) > fixedAsset.Amount)
                throw new BEException(fixedAsset.Amount.ToString(), BEException.MessageNumber.DepreciationAmountGreaterThanFixedAsset);

            if (await _dao.isCodeExist(fixedAsset.Code, fixedAsset.Id))
                await getLastCode(fixedAsset);

            // A schedule with no tasks loses its link to the asset.
            if (fixedAsset.ScheduleRecurring != null && fixedAsset.ScheduleRecurring.RecurringTasks.Count == 0)
            {
                fixedAsset.ScheduleRecurring.FixedAsset = null;
            }

            if (fixedAsset.ScheduleRecurring != null && fixedAsset.ScheduleRecurring.RecurringTasks.Count > 0)
            {
                // Exact duplicates are collapsed first with RecurringTaskVOComparer. Any two
                // remaining tasks on the same calendar day then reject the save.
                fixedAsset.ScheduleRecurring.RecurringTasks = fixedAsset.ScheduleRecurring.RecurringTasks.Distinct(new RecurringTaskVOComparer()).ToList();

                if (fixedAsset.ScheduleRecurring.RecurringTasks.GroupBy(x => x.TaskDate.Date)
                         .Where(g => g.Count() > 1).Select(y => y.Key).ToList().Count > 0)
                    throw new BEException("Task Date is Duplicated", BEException.MessageNumber.NoDuplicate);
            }

            // Only a new asset gets a fresh Number, which replaces any number prefilled by
            // GetNewFixedAsset.
            if (fixedAsset.Id == Guid.Empty)
                fixedAsset.Number = await _dao.GetLastNumber();

        }

        /// <summary>
        /// Starts from the next number and keeps passing the code through StringLib.GetLastDigit
        /// until isCodeExist reports no clash for this Id.
        /// </summary>
        private async Task getLastCode(FixedAssetVO fixedAsset)
        {
            fixedAsset.Code = (await _dao.GetLastNumber()).ToString();
            while (await _dao.isCodeExist(fixedAsset.Code, fixedAsset.Id))
                fixedAsset.Code = StringLib.GetLastDigit(fixedAsset.Code);
        }

        /// <summary>
        /// Adds a debit line on AccountDebit and a credit line on AccountCredit, both for the
        /// depreciation amount, then saves the voucher. With IsNewvoucher false, the lines go onto
        /// whatever voucher this instance built last.
        /// </summary>
        public async Task<DepreciationVO> createDepreciationVoucher(DepreciationVO depreciation, bool IsNewvoucher = false, BranchVO branch = null, DateTime? calcToDate = null)
        {
            if (IsNewvoucher)
                voucher = new VoucherVO();
            // The default EntryVoucher property for the branch is tried first, then any
            // EntryVoucher property. GetNewVoucher then replaces the voucher object entirely, and
            // its follow-ups are cleared.
            if (voucher.VoucherProperty == null)
            {
                voucher.VoucherProperty = await daoProp.GetVoucherPropertyDefault(VoucherKinds.EntryVoucher, branch);//voucher proprties with the isDefault equal to true 
                if (voucher.VoucherProperty == null)
                    voucher.VoucherProperty = await daoProp.GetVoucherPropertyBy(VoucherKinds.EntryVoucher, branch);
                voucher = await beVoucher.GetNewVoucher(VoucherKinds.EntryVoucher, voucher.VoucherProperty);
                voucher.VoucherFollowups.Clear();
            }
            voucher.IsCascadeSave = true;
            voucher.Branch = depreciation.FixedAsset?.Branch;
            if (calcToDate.HasValue)
                voucher.VoucherDate = calcToDate.Value;

            // The amount in the note is rounded to 2 places, so 123.456 shows as 123.46, while the
            // lines keep the full amount.
            string note = $"Depreciation : {decimal.Round(depreciation.DepreciationAmount, 2)} for {depreciation.FixedAsset.Name} for period of {depreciation.DepreciationDaysNumber} Days";
            voucher.VoucherItems.Add(new VoucherItemVO() { VoucherMain = voucher, Account = depreciation.FixedAsset.AccountDebit, InputDebit = depreciation.DepreciationAmount, Note = note });
            voucher.VoucherItems.Add(new VoucherItemVO() { VoucherMain = voucher, Account = depreciation.FixedAsset.AccountCredit, InputCredit = depreciation.DepreciationAmount, Note = note });
            voucher.IsCascadeSave = true;
            voucher.GenerationType = depreciation.GenerationType;
            // Lines whose debit plus credit is not positive are dropped, so a zero-amount
            // depreciation adds nothing. If no line remains at all, no voucher is saved and the
            // depreciation gets no voucher.
            voucher.VoucherItems = voucher.VoucherItems.Where(o => o.InputCredit + o.InputDebit > 0).ToList();
            if (voucher.VoucherItems.Count == 0)
            {
                depreciation.Voucher = null;
                return depreciation;
            }
            // The voucher is saved on every call, so a shared voucher is rewritten as each
            // depreciation is added.
            string txtMeesage = await beVoucher.PersistVoucher(voucher);
            depreciation.Voucher = voucher;
            return depreciation;
        }

        /// <summary>
        /// Days come from checkLastDepreciationDate, and zero or negative days throw. Declining
        /// balance uses NetAmount and straight-line uses Amount; any other method leaves
        /// DepreciationAmount as it was. Example, straight-line: Amount 36500, 10 percent, 30 days
        /// gives 36500 × 0.10 / 365 × 30 = 300.
        /// </summary>
        public DepreciationVO DepreciaionCalculation(DepreciationVO depreciation)
        {
            if (depreciation.FixedAsset.NetAmount == 0)
                throw new BEException(depreciation.FixedAsset.Name, BEException.MessageNumber.MustBeGreaterThanZero);
            if (depreciation.FixedAsset.IsSold)
                throw new BEException(depreciation.FixedAsset.Name, BEException.MessageNumber.AssetIsSold);
            depreciation = checkLastDepreciationDate(depreciation);
            if (depreciation.DepreciationDaysNumber <= 0)
                throw new BEException($" Asset : {depreciation.FixedAsset.Name}, Depreciation Days : {depreciation.DepreciationDaysNumber}", BEException.MessageNumber.DepreciationDateInRange);

            if (depreciation.FixedAsset.DepreciationMethod == DepreciationMethods.DecliningBalance)
            {
                depreciation.DepreciationAmount = depreciation.FixedAsset.NetAmount
                                    * ((depreciation.FixedAsset.DepreciationAnnualPercentage) / 100)
                                    / 365 * depreciation.DepreciationDaysNumber;

            }
            else if (depreciation.FixedAsset.DepreciationMethod == DepreciationMethods.Straightline)
            {
                depreciation.DepreciationAmount = depreciation.FixedAsset.Amount
                                    * ((depreciation.FixedAsset.DepreciationAnnualPercentage) / 100)
                                    / 365 * depreciation.DepreciationDaysNumber;
            }
            // Caps the amount at NetAmount so an asset is never depreciated below zero. For
            // example, a computed 300 against a NetAmount of 120 becomes 120.
            if (depreciation.DepreciationAmount > depreciation.FixedAsset.NetAmount)
                depreciation.DepreciationAmount = depreciation.FixedAsset.NetAmount;
            depreciation.AssetNetAmount = depreciation.FixedAsset.Amount - depreciation.DepreciationAmount - depreciation.FixedAsset.AccumulatedDepreciation;
            return depreciation;
        }

        /// <summary>
        /// This also strips unsaved depreciations from the asset's list as a side effect. The
        /// period starts at the latest saved depreciation date, or at the asset's
        /// LastDepreciationDate when none is saved. Whole days only are counted: a 30-day gap gives
        /// 30, and a same-day date gives 0.
        /// </summary>
        public DepreciationVO checkLastDepreciationDate(DepreciationVO depreciation)
        {
            depreciation.FixedAsset.Depreciations = depreciation.FixedAsset.Depreciations.Where(o => o.Id != Guid.Empty).ToList();
            DateTime depreciationDateLast;
            if (depreciation.FixedAsset.Depreciations?.Count > 0)
                depreciationDateLast = depreciation.FixedAsset.Depreciations.OrderBy(x => x.DepreciationDate).ToList()[depreciation.FixedAsset.Depreciations.Count - 1].DepreciationDate;
            else
                depreciationDateLast = depreciation.FixedAsset.LastDepreciationDate;

            depreciation.DepreciationDaysNumber = (depreciation.DepreciationDate - depreciationDateLast).Days;
            return depreciation;
        }

        /// <summary>
        /// Removes this depreciation's two lines from its voucher, matched by amount and account;
        /// when two entries share both, the first matching line goes. If other lines remain, the
        /// voucher is saved with them. If none remain, the depreciation is removed through its
        /// asset and the method returns early.
        /// </summary>
        public async Task<string> DeleteDepreciation(DepreciationVO depreciation)
        {
            if (depreciation.Voucher != null)
            {
                VoucherItemVO vi = depreciation.Voucher.VoucherItems.Where(o => o.InputCredit == depreciation.DepreciationAmount && o.Account.Id == depreciation.FixedAsset.AccountCredit.Id).FirstOrDefault();
                if (vi != null)
                    depreciation.Voucher.VoucherItems.Remove(vi);
                vi = depreciation.Voucher.VoucherItems.Where(o => o.InputDebit == depreciation.DepreciationAmount && o.Account.Id == depreciation.FixedAsset.AccountDebit.Id).FirstOrDefault();
                if (vi != null)
                    depreciation.Voucher.VoucherItems.Remove(vi);
                if (depreciation.Voucher.VoucherItems.Count > 0)
                {
                    await beVoucher.PersistVoucher(depreciation.Voucher);
                }
                else
                {
                    depreciation.FixedAsset.Depreciations.Remove(depreciation);
                    return await _dao.MergeAsync(depreciation.FixedAsset);
                }

            }
            // The depreciation is detached from its asset before deletion. Its voucher link is
            // cleared while that voucher still holds two or more lines, so the merge and delete
            // below do not carry the voucher that still has other postings.
            depreciation.FixedAsset = null;
            if (depreciation.Voucher != null && depreciation.Voucher.VoucherItems.Count >= 2)
                depreciation.Voucher = null;
            await _dao.MergeAsync(depreciation);
            return await _dao.DeleteAsync(depreciation);
        }
    }
}
