/*
 * Computes depreciation for fixed-asset amortization records and books each new depreciation as a
 * matching debit and credit pair on an entry voucher. In the batch path, GetAmortizationBy loads
 * assets and fills in missing per-day rates. GetForDepreciationCalc then appends one unsaved
 * depreciation per asset, covering the days up to a target date. Persist keeps the positive ones,
 * groups them by branch and passes each group to createAmortizationVoucher, which runs PrePersist
 * on every asset and saves the new depreciations together. The shared voucher field is reset
 * before each group or single persist, so all depreciations in that run add their lines to the
 * same voucher. Deleting a depreciation strips its lines from that voucher, and both deletion
 * paths require the latest entry to go first.
 */
using Business.Accounts;
using Business.FixedAsset;
using Data;
using Data.DAO.Accounts;
using Data.DAO.FixedAsset;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using NHibernate.Mapping;
using System.Data;
using System.Diagnostics.Metrics;
using System.Text;
using static Data.VO.FixedAsset.AmortizationVO;

namespace Business.FixedAsset
{

    public class AmortizationBE
    {

        AmortizationDAO _dao = new AmortizationDAO();
        DepreciationDAO daoDepreciation = new DepreciationDAO();
        /// <summary>
        /// Shared across calls: Persist and createAmortizationVoucher replace it with a fresh
        /// VoucherVO, and createDepreciationVoucher initializes it on first use and then appends
        /// lines to it, so calls on one instance must not overlap.
        /// </summary>
        VoucherVO voucher = new VoucherVO();
        VoucherPropertiesDAO daoProp = new VoucherPropertiesDAO();
        VoucherDAO daoVoucher = new VoucherDAO(); 
        VoucherBE beVoucher = new VoucherBE();

        /// <summary>
        /// Builds an unsaved amortization whose Number comes from the DAO's GetLastNumber and whose
        /// Code is that number as text; when a parent is given, its debit and credit accounts are
        /// copied so the child posts to the same accounts.
        /// </summary>
        public async Task<AmortizationVO> GetNewAmortization(AmortizationVO parent)
        {
            AmortizationDAO d = new AmortizationDAO();

            AmortizationVO amort = new AmortizationVO();

            amort.Number = await d.GetLastNumber();
            amort.Code = amort.Number.ToString();
            amort.Parent = parent;
            if (parent != null)
            {
                amort.AccountCredit = parent.AccountCredit;
                amort.AccountDebit = parent.AccountDebit;
            }
            return amort;
        }
        /// <summary>
        /// Only assets flagged IsDepreciate with a positive CurrentDepreciationAmount (as set by
        /// GetForDepreciationCalc) are kept. Assets with no branch form one group and each branch
        /// forms another; each group gets its own voucher. The returned text joins the save results
        /// of all groups, or is the fixed message when nothing qualifies.
        /// </summary>
        public async Task<string> Persist(IList<AmortizationVO> amortizations, DateTime? calcTo = null)
        {

            StringBuilder msg = new StringBuilder();

            VoucherDAO daoVoucher = new VoucherDAO();
            amortizations = amortizations.Where(o => o.CurrentDepreciationAmount > 0 && o.IsDepreciate).ToList();

            if (amortizations.Count == 0)
            {
                return "There is No deprecation has been calculated";
            }
            IList<AmortizationVO> amortsWithoutBranch = amortizations.Where(o => o.Branch == null).ToList();

            if (amortsWithoutBranch.Count > 0)
            {
                await createAmortizationVoucher(amortsWithoutBranch, msg, calcTo);
            }

            var groupByBranch = amortizations.Where(o => o.Branch != null).GroupBy(o => o.Branch).ToList();

            foreach (var group in groupByBranch)
            {

                // The group's members are not used directly; the full list is filtered again by
                // the branch Id of the group key.
                var amorts = amortizations.Where(o => o.Branch != null && o.Branch.Id == group.Key.Id).ToList();

                await createAmortizationVoucher(amorts, msg, calcTo);
            }
            return msg.ToString();
        }

        /// <summary>
        /// Starts a new voucher so every asset in this group posts into one voucher. PrePersist
        /// adds the voucher lines, and the voucher is then attached to each asset's first unsaved
        /// positive depreciation. That entry can be a previous-depreciation entry, which PrePersist
        /// gives no voucher of its own.
        /// </summary>
        async Task createAmortizationVoucher(IList<AmortizationVO> amortizations, StringBuilder msg, DateTime? calcTo = null)
        {

            voucher = new VoucherVO();

            foreach (AmortizationVO amort in amortizations)
            {
                await PrePersist(amort, amort.Branch, calcTo);
                if (amort.Depreciations.Any(o => o.Id == Guid.Empty && o.DepreciationAmount > 0))
                {
                    amort.Depreciations.First(o => o.Id == Guid.Empty && o.DepreciationAmount > 0).Voucher = voucher;
                }

            }

            // All unsaved positive depreciations of the group, across every asset, are saved in
            // one PersistList call, and its result text is added to the shared message.
            var depreciationsToSave = amortizations.SelectMany(o => o.Depreciations).Where(o => o.Id == Guid.Empty && o.DepreciationAmount > 0).ToList();
            string deprecationsResult = await daoDepreciation.PersistList(depreciationsToSave);
            msg.AppendLine(deprecationsResult);
        }



        /// <summary>
        /// Single-asset save: a fresh voucher is started, PrePersist adds any new depreciation
        /// lines, and then the whole amortization is merged.
        /// </summary>
        public async Task<string> Persist(AmortizationVO amort)
        {
            voucher = new VoucherVO();
            await PrePersist(amort, amort.Branch);
            return await _dao.MergeAsync(amort);
        }
        /// <summary>
        /// Merges directly, skipping validation, rate recalculation and voucher creation.
        /// </summary>
        public async Task<string> Merge(AmortizationVO amort)
        {
            return await _dao.MergeAsync(amort);
        }
        /// <summary>
        /// Validates the asset and recalculates its per-day rate before it is saved. It does not
        /// write the amortization itself; the fixed return string leaves saving to the caller. With
        /// no depreciations yet, a positive PreviousdepreciatedAmount and a positive Amount add a
        /// previous-depreciation entry; with nothing depreciated before, depreciation begins at
        /// StartingDate.
        /// </summary>
        public async Task<string> PrePersist(AmortizationVO amort, BranchVO? branch = null, DateTime? calcTo = null)
        {
            validation(amort);


            amort.DepreciationPerDay = GetAmortizationDepreciationPerDayValue(amort);

            if (amort.Depreciations.Count == 0 && amort.PreviousdepreciatedAmount > 0 && amort.Amount > 0)
            {
                await createFirstDepreciationVoucher(amort);
            }
            else if (amort.Depreciations.Count == 0 && amort.PreviousdepreciatedAmount == 0)
            {
                amort.FirstDepreciation = amort.StartingDate;
            }

            // Only unsaved entries that are not previous-depreciation entries receive a number and
            // voucher lines, so the entry added just above is skipped here.
            foreach (DepreciationVO dep in amort.Depreciations)
            {
                if (dep.Id == Guid.Empty && !dep.IsPreviousDepreciation)
                {
                    dep.Number = await daoDepreciation.GetLastNumber();

                    await createDepreciationVoucher(dep, branch, calcTo);
                }

            }



            return "ToBESavedLater";
        }
        /// <summary>
        /// Recomputes the rate only while the asset has no depreciations or a single unsaved one,
        /// and only for Sub nodes with a positive NetAmount. In every other case the stored
        /// DepreciationPerDay is returned unchanged. Example: net 1000, previous 200, 100 days
        /// gives (1000-200)/100 = 8.
        /// </summary>
        public decimal GetAmortizationDepreciationPerDayValue(AmortizationVO amort)
        {
            if (amort.Depreciations.Count == 0 || (amort.Depreciations.Count ==1 && amort.Depreciations[0].Id == Guid.Empty))
            {
                if (amort.NodeType == NodeTypes.Sub)
                {


                    if (amort.NetAmount > 0)
                    {

                        if (amort.Depreciations.Count == 1 && amort.Depreciations[0].Id == Guid.Empty && amort.DepreciationDays != 0)
                        {
                            // A single unsaved entry has already lowered NetAmount and raised
                            // PreviousdepreciatedAmount, so it is added back on both sides.
                            // Example: net 900, entry 100, previous 300, 100 days gives
                            // (900+100-(300-100))/100 = 8. This branch is skipped when there are
                            // zero days.
                            amort.DepreciationPerDay = (amort.NetAmount + amort.Depreciations[0].DepreciationAmount - (amort.PreviousdepreciatedAmount - amort.Depreciations[0].DepreciationAmount)) / amort.DepreciationDays;

                            return amort.DepreciationPerDay;
                        }
                        // With zero days the stored rate is returned, which also avoids a division
                        // by zero below.
                        if (amort.DepreciationDays == 0) { return amort.DepreciationPerDay; }


                        amort.DepreciationPerDay = (amort.NetAmount - amort.PreviousdepreciatedAmount) / amort.DepreciationDays;
                    }
                }
            }
            return amort.DepreciationPerDay;
        }

        public async Task<AmortizationVO> GetAmortizationByRealEstateId(Guid realEstateId)
        {

            return await _dao.GetAmortizationByRealEstateId(realEstateId);
        }
        /// <summary>
        /// Loads the matching assets and fills in a rate only where the stored DepreciationPerDay
        /// is zero. When accumulated depreciation is still below Amount, PreviousdepreciatedAmount
        /// is cleared first, so the rate is spread over the whole NetAmount. These changes apply to
        /// the loaded objects.
        /// </summary>
        public async Task<IList<AmortizationVO>> GetAmortizationBy(string code, Guid parentId, DateTime from, DateTime to, BranchVO branch, DateTime calcTo, AssetStatuses assetStatuse)
        {

            IList<AmortizationVO> amorts = new List<AmortizationVO>();

            amorts = await _dao.GetBy(code, parentId, from, to, branch,  assetStatuse);

            for (int i = 0; i < amorts.Count; i++)
            {
                if (amorts[i].DepreciationPerDay == 0)
                {
                    if (amorts[i].AccumulatedDepreciation < amorts[i].Amount)
                    {
                        amorts[i].PreviousdepreciatedAmount = 0;
                    }
                    amorts[i].DepreciationPerDay = GetAmortizationDepreciationPerDayValue(amorts[i]);
                }

            }
            return amorts;
        }
        /// <summary>
        /// Adds one unsaved depreciation to each depreciable asset, running up to calcTo. Assets
        /// with NetAmount zero get no entry and keep their current CurrentDepreciationAmount.
        /// </summary>
        public IList<AmortizationVO> GetForDepreciationCalc(IList<AmortizationVO> amortizations, DateTime calcTo)
        {

            DateTime dateBefore = DateTime.Now;

            foreach (AmortizationVO amort in amortizations)
            {
                if (amort.IsDepreciate)
                {
                    // A stopped asset aborts the whole batch, not just that asset.
                    if (amort.IsStopped)
                    {
                        throw new BEException(amort.Name, BEException.MessageNumber.AssetIsSold);
                    }
                    // Removing earlier unsaved entries makes a repeated calculation replace the
                    // pending entry rather than stack on it.
                    amort.Depreciations = amort.Depreciations.Where(o => o.Id != Guid.Empty).ToList();
                    DepreciationVO depreciation = new DepreciationVO();


                    if (amort.NetAmount != 0)
                    {


                        if (amort.Depreciations.Count > 0)
                        {
                            // The latest saved depreciation date marks the end of the last covered
                            // period.
                            dateBefore = amort.Depreciations.OrderBy(x => x.DepreciationDate).ToList()[amort.Depreciations.Count - 1].DepreciationDate;
                        }

                        else
                        {
                            // Stepping back one day makes FirstDepreciation itself count as the
                            // first day in the formula below.
                            dateBefore = amort.FirstDepreciation.AddDays(-1);
                        }


                        // Counts the days from the day after dateBefore through calcTo, inclusive.
                        // Example: last entry on Jan 31 and calcTo on Mar 31 of a non-leap year
                        // gives 58 + 1 = 59 days; FirstDepreciation Jan 1 with calcTo Jan 10 gives
                        // 10.
                        depreciation.DepreciationDaysNumber = (calcTo.Date - dateBefore.AddDays(1).Date).Days + 1;


                        // When calcTo is not past the covered period, the asset is marked zero,
                        // and Persist will then drop it.
                        if (depreciation.DepreciationDaysNumber < 1)
                        {
                            amort.CurrentDepreciationAmount = 0;
                            continue;
                        }
                        depreciation.DepreciationDate = calcTo;
                        depreciation.Amortization = amort;

                        amort.CurrentDepreciationAmount = (amort.DepreciationPerDay) * depreciation.DepreciationDaysNumber;

                        // The amount is capped so the asset never goes below zero; with a rate of
                        // 8, 59 days and net 300, it becomes 300 instead of 472.
                        if (amort.CurrentDepreciationAmount > amort.NetAmount)
                        {
                            amort.CurrentDepreciationAmount = amort.NetAmount;

                        }
                        depreciation.DepreciationAmount = amort.CurrentDepreciationAmount;
                        depreciation.AssetNetAmount = amort.NetAmount - depreciation.DepreciationAmount;
                        amort.Depreciations.Add(depreciation);




                    }

                }
            }


            
            return amortizations;
        }
        public async Task<AmortizationVO> GetAmortizationBy(string code)
        {
            return await _dao.GetByCode(code);
        }

        /// <summary>
        /// When the depreciation has a voucher, its credit and debit lines are found by matching
        /// amount and account and then removed. If other lines remain, the shared voucher is saved
        /// again. If none remain, the depreciation is only removed from its amortization's list,
        /// the amortization is merged, and DeleteAsync is not reached.
        /// </summary>
        public async Task<string> DeleteDepreciation(DepreciationVO depreciation)
        {

            VoucherItemVO? item;

            if (depreciation.Voucher != null)
            {

                item = depreciation.Voucher.VoucherItems.Where(o => o.InputCredit == depreciation.DepreciationAmount && o.Account.Id == depreciation.Amortization.AccountCredit.Id).FirstOrDefault();
                if (item != null)
                {
                    depreciation.Voucher.VoucherItems.Remove(item);
                }

                item = depreciation.Voucher.VoucherItems.Where(o => o.InputDebit == depreciation.DepreciationAmount && o.Account.Id == depreciation.Amortization.AccountDebit.Id).FirstOrDefault();
                if (item != null)
                {
                    depreciation.Voucher.VoucherItems.Remove(item);
                }


                if (depreciation.Voucher.VoucherItems.Count > 0)
                {
                    await beVoucher.PersistVoucher(depreciation.Voucher);

                }
                else
                {
                    depreciation.Amortization.Depreciations.Remove(depreciation);

                    return await _dao.MergeAsync(depreciation.Amortization);

                }
            }
            
            // The amortization link is cleared before merging. The voucher reference is dropped
            // only while at least two lines remain, so the still-used voucher is left in place
            // when the depreciation is deleted.
            depreciation.Amortization = null;
            if (depreciation.Voucher != null)
            {
                if (depreciation.Voucher.VoucherItems.Count >= 2)
                {
                    depreciation.Voucher = null;
                }
            }
            await _dao.MergeAsync(depreciation);

          

            return await _dao.DeleteAsync(depreciation);
        }

        /// <summary>
        /// Computes a single depreciation for a date the user chose. Unsaved entries are dropped,
        /// and the start is either the latest saved date or LastDepreciationDate. The chosen date
        /// is then clamped between that start and DepreciateToDate.
        /// </summary>
        public DepreciationVO DepreciaionCalculation(DepreciationVO depreciation)
        {
            if (depreciation.Amortization.IsStopped)
            {
                throw new BEException(depreciation.Amortization.Name, BEException.MessageNumber.AssetIsSold);
            }

            depreciation.Amortization.Depreciations = depreciation.Amortization.Depreciations.Where(o => o.Id != Guid.Empty).ToList();

            DateTime dateBefore;

            if (depreciation.Amortization.Depreciations.Count == 0)
            {
                dateBefore = depreciation.Amortization.LastDepreciationDate;
            }
            else
            {
                dateBefore = depreciation.Amortization.Depreciations.OrderBy(x => x.DepreciationDate).ToList()[depreciation.Amortization.Depreciations.Count - 1].DepreciationDate;
            }

            // detect if date sent by user is greater than amort depreciate to date
            if (depreciation.DepreciationDate > depreciation.Amortization.DepreciateToDate)
            {
                depreciation.DepreciationDate = depreciation.Amortization.DepreciateToDate;
            }
            if (depreciation.DepreciationDate < dateBefore)
            {
                depreciation.DepreciationDate = dateBefore;

            }

            // The first depreciation counts both end days, while later ones count from the day
            // after the previous date. Example: start Jan 1 and date Jan 10 gives 10 days the
            // first time but 9 later.
            if (depreciation.Amortization.Depreciations != null && depreciation.Amortization.Depreciations.Count == 0)
            {
                depreciation.DepreciationDaysNumber = (depreciation.DepreciationDate - dateBefore).Days + 1;

            }
            else
            {
                depreciation.DepreciationDaysNumber = (depreciation.DepreciationDate - dateBefore).Days;
                // Days equal to zero means the date lies less than a whole day from
                // DepreciateToDate, that is, within the final day of the asset.
                if (depreciation.DepreciationDate.Subtract(depreciation.Amortization.DepreciateToDate).Days == 0)
                {
                    if (depreciation.DepreciationDate == depreciation.Amortization.DepreciateToDate)
                    {
                        // On exactly the final date the day count is taken from the incoming
                        // AssetNetAmount plus the full NetAmount divided by the rate; the amount
                        // itself is computed again below.
                        depreciation.DepreciationAmount = depreciation.Amortization.NetAmount;
                        depreciation.DepreciationDaysNumber = Convert.ToInt32((depreciation.AssetNetAmount + depreciation.DepreciationAmount) / depreciation.Amortization.DepreciationPerDay);
                    }
                    else
                    {
                        depreciation.DepreciationDaysNumber = depreciation.DepreciationDate.Subtract(dateBefore).Days;
                        depreciation.DepreciationAmount = depreciation.Amortization.DepreciationPerDay * depreciation.DepreciationDaysNumber;

                    }

                    if (depreciation.DepreciationAmount > depreciation.Amortization.NetAmount)
                    {
                        depreciation.DepreciationAmount = depreciation.Amortization.NetAmount;
                    }
                    depreciation.AssetNetAmount = depreciation.Amortization.NetAmount - depreciation.DepreciationAmount;
                    decimal value = 0.99M;
                    if ((depreciation.AssetNetAmount - depreciation.Amortization.DepreciationPerDay) < value)
                        depreciation.DepreciationDaysNumber = Convert.ToInt32((depreciation.AssetNetAmount + depreciation.DepreciationAmount) / depreciation.Amortization.DepreciationPerDay);
                }
                else
                {
                    depreciation.DepreciationDaysNumber = depreciation.DepreciationDate.Subtract(dateBefore).Days;
                }
            }
            // The amount is always recomputed from rate times days, which replaces any amount set
            // in the final-day branch above, and is then capped at NetAmount.
            depreciation.DepreciationAmount = depreciation.Amortization.DepreciationPerDay * depreciation.DepreciationDaysNumber;

            if (depreciation.DepreciationAmount > depreciation.Amortization.NetAmount)
            {
                depreciation.DepreciationAmount = depreciation.Amortization.NetAmount;
            }
            depreciation.AssetNetAmount = depreciation.Amortization.NetAmount - depreciation.DepreciationAmount;
            decimal value2 = 0.99M;
            // On the final day, a remainder smaller than one day's rate plus 0.99 is added to this
            // entry, so the asset ends at exactly zero. Example: net 100.50, rate 10 and 10 days
            // give 100 and leave 0.50; this block raises the amount to 100.50 and leaves 0.
            if ((depreciation.DepreciationDate.Subtract(depreciation.Amortization.DepreciateToDate).Days == 0) && (depreciation.AssetNetAmount - depreciation.Amortization.DepreciationPerDay) < value2)
            {
                depreciation.DepreciationAmount += depreciation.AssetNetAmount;
                depreciation.AssetNetAmount = depreciation.Amortization.NetAmount - depreciation.DepreciationAmount;
            }


            return depreciation;
        }


        /// <summary>
        /// When the shared voucher has no VoucherProperty yet, it is started from the branch's
        /// default entry-voucher property, or from GetVoucherPropertyBy if there is no default. It
        /// is then replaced by a new voucher with its follow-ups and items cleared. Later calls
        /// reuse it for as long as VoucherProperty stays set.
        /// </summary>
        async Task createDepreciationVoucher(DepreciationVO depreciation, BranchVO? branch = null, DateTime? calcTo = null)
        {
            string note;


            if (voucher.VoucherProperty == null)
            {

                voucher.VoucherProperty = await daoProp.GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucher ,branch);

                if (voucher.VoucherProperty == null)
                {
                    voucher.VoucherProperty = await daoProp.GetVoucherPropertyBy(VoucherVO.VoucherKinds.EntryVoucher , branch);
                }
                

                voucher = await beVoucher.GetNewVoucher(VoucherVO.VoucherKinds.EntryVoucher, voucher.VoucherProperty);
                voucher.VoucherFollowups.Clear();

                voucher.Branch = depreciation.Amortization?.Branch;

                voucher.VoucherItems.Clear();

            }
            // The note shows the amount rounded to two decimals, but the posted amounts below are
            // not rounded.
            note = $"Depreciation : {Math.Round(depreciation.DepreciationAmount, 2)} for {depreciation.Amortization.Name} for period of {depreciation.DepreciationDaysNumber} Days";


            // Each depreciation adds a debit and a credit line for the same amount, so the voucher
            // stays balanced however many assets share it.
            voucher.VoucherItems.Add(new VoucherItemVO()
            {
                VoucherMain = voucher,
                Account = depreciation.Amortization.AccountDebit,
                InputDebit = depreciation.DepreciationAmount,
                CostCenter = depreciation.Amortization.CostCenterDebit,

                Note = note
            });

            voucher.VoucherItems.Add(new VoucherItemVO()
            {
                VoucherMain = voucher,
                Account = depreciation.Amortization.AccountCredit,
                InputCredit = depreciation.DepreciationAmount,
                CostCenter = depreciation.Amortization.CostCenterCredit,
                Note = note
            });
            voucher.IsCascadeSave = true;

            voucher.GenerationType = depreciation.GenerationType;
            if (calcTo != null && calcTo!=null)
                voucher.VoucherDate = (DateTime)calcTo;

            // The voucher is saved after every depreciation, so a shared voucher is written again
            // each time it gains lines.
            note = await beVoucher.PersistVoucher(voucher);

            depreciation.Voucher = voucher;
        }


        public async Task<bool> HasRelationship(Guid voucherId)
        {
            DepreciationDAO dao = new DepreciationDAO();
            return await dao.HasRelationship(voucherId);

        }
        /// <summary>
        /// Adds a previous-depreciation entry and no voucher lines; it stands for what was
        /// depreciated before the asset was entered. Example: Amount 1000 and previous 300 give an
        /// entry of 300 with asset net 700. A leased asset uses FirstDepreciation as its date;
        /// otherwise, when called from PrePersist, FirstPreviousDepreciationDate applies.
        /// </summary>
        async Task createFirstDepreciationVoucher(AmortizationVO amort)
        {
            DepreciationDAO dao = new DepreciationDAO();


            DepreciationVO depreciation = new DepreciationVO();
            depreciation.DepreciationAmount = amort.PreviousdepreciatedAmount;

            depreciation.Number = await dao.GetLastNumber();


            depreciation.AssetNetAmount = amort.Amount - amort.PreviousdepreciatedAmount;

            depreciation.Amortization = amort;
            depreciation.IsPreviousDepreciation = true;

            if (amort.Lease != null)
            {
                depreciation.DepreciationDate = amort.FirstDepreciation;

            }
            else if (amort.Depreciations?.Count == 0 && amort.PreviousdepreciatedAmount > 0)
            {

                depreciation.DepreciationDate = amort.FirstPreviousDepreciationDate;
            }
            else if (amort.Depreciations?.Count == 0 && amort.PreviousdepreciatedAmount == 0)
            {

                depreciation.DepreciationDate = amort.LastDepreciationDate;
            }
            amort.Depreciations.Add(depreciation);
        }
        /// <summary>
        /// Throws BEException when the asset is its own parent, has no LocalName, is a Sub node
        /// without a parent, or has depreciations whose total exceeds Amount.
        /// </summary>
        void validation(AmortizationVO amort)
        {
            if (amort.Parent != null && amort.Id == amort.Parent.Id)
            {
                throw new BEException(amort.Code, BEException.MessageNumber.ParentCanNotBeTheSameItem);
            }

            if (string.IsNullOrEmpty(amort.LocalName))
            {
                throw new BEException(amort.Code, BEException.MessageNumber.FieldIsNull);
            }

            if (amort.NodeType == AmortizationVO.NodeTypes.Sub && amort.Parent == null)
            {
                throw new BEException(amort.Name, BEException.MessageNumber.SelectParent);
            }

            if (amort.Depreciations.Sum(o => o.DepreciationAmount) > amort.Amount)
            {
                throw new BEException(amort.Amount.ToString(), BEException.MessageNumber.DepreciatedAmountGreatherThanOriginalAmount);
            }

            // A schedule with no recurring tasks has its link back to the amortization cleared.
            if (amort.ScheduleRecurring != null && amort.ScheduleRecurring.RecurringTasks.Count == 0)
            {
                amort.ScheduleRecurring.Amortization = null;
            }
        }

        /// <summary>
        /// Allows only the depreciation whose date, ignoring time, equals the latest date in its
        /// amortization's list, which keeps deletions in descending order.
        /// </summary>
        public void isLastDepreciation(DepreciationVO depreciation)
        {
            if (depreciation == null || depreciation.Amortization == null)
            {
                throw new ArgumentNullException("depreciation", "Depreciation or Amortization cannot be null");
            }

            DateTime dep = depreciation.Amortization.Depreciations.OrderBy(x => x.DepreciationDate).ToList()[depreciation.Amortization.Depreciations.Count - 1].DepreciationDate;

            if (depreciation.DepreciationDate.Date != dep.Date)
            {
                throw new BEException(depreciation.Amortization.Name, BEException.MessageNumber.DeleteMustBeDoneByDescendingOrder);
            }
        }
        /// <summary>
        /// Validation runs first. A linked lease is unlinked and merged before the amortization is
        /// deleted.
        /// </summary>
        public async Task<string> Delete(AmortizationVO amort)
        {

            await deleteValidation(amort);

            if (amort.Lease != null)
            {
                amort.Lease.Amortization = null;
                await _dao.MergeAsync(amort.Lease);
            }
            return await _dao.DeleteAsync(amort);
        }

        private async Task deleteValidation(AmortizationVO amort)
        {
            // Only Main nodes are checked for children through the DAO; Sub nodes go straight to
            // the depreciation check.
            bool hasChild = amort.NodeType == AmortizationVO.NodeTypes.Main;

            if (hasChild)
            {
                hasChild = await _dao.GetChildren(amort);
            }

            if (hasChild)
            {
                throw new BEException(amort.Name, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            }

            // Any depreciation on the asset blocks deletion, so each one must be removed first
            // through DeleteDepreciation.
            if (amort.Depreciations !=null && amort.Depreciations.Count > 0)
            {
                throw new BEException(amort.Name, BEException.MessageNumber.DeleteMustBeDoneByDescendingOrder);
            }

        }

    }

  
}
