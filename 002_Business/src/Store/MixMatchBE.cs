/*
 * Applies mix & match bundle pricing and maintains the policies behind it. Policies are loaded
 * through MixMatchDAO as flat joined rows and grouped into policies, each with nested policy
 * items; they are validated and merged on save. When applied, invoice line discounts are rewritten
 * so that each complete bundle costs the policy's SetAmount. An apply pass first restores earlier
 * mix & match discounts, then runs the active policies in list order, each either by fixed
 * per-item quantities or by a count of whole units. One consumed map, keyed by row reference, is
 * shared by all policies in the pass, so a unit can join at most one bundle.
 */
using Data;
using Data.DAO.Store;
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Store
{
    public class MixMatchBE
    {
        public async Task<IList<MixMatchVO>> GetActivePolicies(DateTime invoiceDate)
        {
            // Rows come back flat, one per policy item; BindActivePolicies folds them into one
            // object per policy.
            var rows = await new MixMatchDAO().GetActiveBy(invoiceDate);
            return BindActivePolicies(rows);
        }

        /// <summary>
        /// Re-applies mix &amp; match discounts on <paramref name="invoice"/> using the currently
        /// active policies. Loads policies from the database itself, so callers only need the
        /// invoice. No-op when there are no items. Respects the invoice property
        /// <see cref="InvoicePropertyVO.IsMixMatchEnable"/>: when disabled, nothing is changed.
        /// </summary>
        public async Task RecalculateMixMatchAsync(InvoiceVO invoice)
        {
            if (invoice?.InvoiceItems == null || invoice.InvoiceItems.Count == 0)
                return;
            // A null property or a false flag stops here, before ApplyMixMatch runs, so mix &
            // match discounts already on the rows stay as they are.
            if (invoice.InvoiceProperty?.IsMixMatchEnable != true)
                return;

            // Policies are filtered by the invoice's own date rather than the current date.
            var policies = await GetActivePolicies(invoice.InvoiceDate);
            ApplyMixMatch(invoice.InvoiceItems, policies);
        }

        /// <summary>
        /// Binds flat <c>Select</c> rows (grouped by <c>MixMatchId</c>) into policies with nested policy items.
        /// </summary>
        private static IList<MixMatchVO> BindActivePolicies(IList<object[]> rows)
        {
            // Keyed by policy id so that repeated header columns across joined rows produce a
            // single policy.
            var policyById = new Dictionary<Guid, MixMatchVO>();

            // This path returns an empty list, not null, the same as when every row is skipped.
            if (rows == null || rows.Count == 0)
                return policyById.Values.ToList();

            foreach (var tuple in rows)
            {
                // MixMatchId, Code, RequiredItemCount, SetAmount, IsActive, FromDate, ToDate,
                // LocalName, EnglishName, MixMatchItemId, RequiredQuantity, ItemId, ItemCode, ItemLatinName, ItemLocalName
                if (tuple == null || tuple.Length < 15)
                    continue;

                // GetGuid returns Guid.Empty for null, DBNull or unparsable values, so such rows
                // cannot create a policy.
                Guid policyId = GetGuid(tuple[0]);
                if (policyId == Guid.Empty)
                    continue;

                // Header fields are taken only from the first row seen for a policy id; later rows
                // for the same id only add items.
                if (!policyById.TryGetValue(policyId, out MixMatchVO policy))
                {
                    policy = new MixMatchVO
                    {
                        Id = policyId,
                        Code = GetString(tuple[1]),
                        RequiredItemCount = GetInt(tuple[2]),
                        SetAmount = GetDecimal(tuple[3]),
                        IsActive = GetBool(tuple[4]),
                        FromDate = GetNullableDateTime(tuple[5]),
                        ToDate = GetNullableDateTime(tuple[6]),
                        LocalName = GetString(tuple[7]),
                        EnglishName = GetString(tuple[8]),
                        PolicyItems = new List<MixMatchItemVO>()
                    };

                    policyById.Add(policyId, policy);
                }

                // A policy row with no item (empty relation or item id) still creates the policy,
                // but it gets no entry in PolicyItems.
                Guid itemRelationId = GetGuid(tuple[9]);
                Guid itemId = GetGuid(tuple[11]);
                if (itemRelationId == Guid.Empty || itemId == Guid.Empty)
                    continue;

                policy.PolicyItems.Add(new MixMatchItemVO
                {
                    Id = itemRelationId,
                    RequiredQuantity = GetDecimal(tuple[10]),
                    Item = new ItemVO
                    {
                        Id = itemId,
                        Code = GetString(tuple[12]),
                        LocalName = GetString(tuple[13]),
                        EnglishName = GetString(tuple[14])
                    }
                });
            }

            // Sorting by Code fixes the evaluation order in ApplyMixMatch, where earlier policies
            // claim quantities first.
            return policyById.Values.OrderBy(o => o.Code).ToList();
        }

        private static string GetString(object value)
        {
            return value == null || value == DBNull.Value ? null : Convert.ToString(value);
        }

        private static int GetInt(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private static decimal GetDecimal(object value)
        {
            return value == null || value == DBNull.Value ? 0M : Convert.ToDecimal(value);
        }

        private static bool GetBool(object value)
        {
            // Null and DBNull read as false rather than throwing.
            return value != null && value != DBNull.Value && Convert.ToBoolean(value);
        }

        private static DateTime? GetNullableDateTime(object value)
        {
            return value == null || value == DBNull.Value ? null : Convert.ToDateTime(value);
        }

        private static Guid GetGuid(object value)
        {
            if (value == null || value == DBNull.Value)
                return Guid.Empty;
            // Provider values already typed as Guid are returned as they are; any other type goes
            // through its string form.
            if (value is Guid guid)
                return guid;
            return Guid.TryParse(Convert.ToString(value), out Guid parsed) ? parsed : Guid.Empty;
        }

        public async Task<string> Persist(MixMatchVO mixMatch)
        {
            ArgumentNullException.ThrowIfNull(mixMatch);

            // Normalizing to an empty list lets the count check below report a missing list as a
            // validation error rather than throwing a NullReferenceException.
            mixMatch.PolicyItems ??= new List<MixMatchItemVO>();

            MixMatchDAO mixMatchDAO = new MixMatchDAO();

            #region field validation

            if (string.IsNullOrWhiteSpace(mixMatch.LocalName))
                throw new BEException("Name ", BEException.MessageNumber.FieldIsNull);

            if (mixMatch.SetAmount < 0)
                throw new BEException("Set amount ", BEException.MessageNumber.FieldIsNull);

            if (mixMatch.PolicyItems.Count == 0)
                throw new BEException("At least one mix and match item is required ", BEException.MessageNumber.FieldIsNull);

            #endregion

            // Code collisions are resolved by repeatedly passing the code through GetLastDigit
            // until the DAO reports it unused, so the saved code may differ from the caller's.
            while (await mixMatchDAO.isCodeExist(mixMatch))
                mixMatch.Code = Tools.StringLib.GetLastDigit(mixMatch.Code);

            // A newly added blank row (no item selected yet) would fail validation,
            // so it's a UI-only placeholder — drop it before persisting.
            mixMatch.PolicyItems = mixMatch.PolicyItems.Where(o => o.Item != null || o.RequiredQuantity > 0).ToList();

            // Rows kept by the filter above need both an item and a positive quantity; a row with
            // only one of the two throws. Each item is linked back to its policy before the merge.
            foreach (MixMatchItemVO mixMatchItem in mixMatch.PolicyItems.Where(o => o != null).ToList())
            {
                mixMatchItem.Policy = mixMatch;
                if (mixMatchItem.Item == null || mixMatchItem.RequiredQuantity <= 0)
                {
                    throw new BEException("Each mix and match item must have item and quantity ", BEException.MessageNumber.FieldIsNull);
                }
            }

            // The DAO's result string is returned unchanged to the caller.
            return await mixMatchDAO.MergeAsync(mixMatch);
        }

        public async Task<string> Delete(MixMatchVO mixMatch)
        {
            ArgumentNullException.ThrowIfNull(mixMatch);

            MixMatchDAO dao = new MixMatchDAO();
            return await dao.Delete(mixMatch);
        }

        public async Task<MixMatchVO> GetNew()
        {
            MixMatchDAO dao = new MixMatchDAO();

            MixMatchVO mixMatch = new MixMatchVO
            {
                IsActive = true,
                RequiredItemCount = 0,
                SetAmount = 0M,
                PolicyItems = new List<MixMatchItemVO>()
            };

            // Starts from the last stored code, moves it on once, then keeps moving it until the
            // DAO reports it unused, as Persist does.
            mixMatch.Code = await dao.GetLastCode();
            mixMatch.Code = Tools.StringLib.GetLastDigit(mixMatch.Code);
            while (await dao.isCodeExist(mixMatch))
                mixMatch.Code = Tools.StringLib.GetLastDigit(mixMatch.Code);
            return mixMatch;
        }

        public async Task<IList<MixMatchVO>> GetBy(string code)
        {
            MixMatchDAO dao = new MixMatchDAO();
            // A null code is passed on as an empty string.
            return await dao.GetBy(code ?? string.Empty);
        }

        public async Task<MixMatchVO> GetById(Guid id)
        {
            // An empty id returns null without querying the DAO.
            if (id == Guid.Empty)
                return null;

            MixMatchDAO dao = new MixMatchDAO();
            return await dao.GetById(id);
        }

        /// <summary>
        /// Applies all active mix &amp; match policies to the invoice items.
        /// Existing mix &amp; match applications are cleared first, then each policy consumes
        /// item quantities in bundles. Consumed quantities are tracked across every policy evaluation.
        /// </summary>
        /// <param name="invoiceItems">Invoice items to evaluate, in invoice order.</param>
        /// <param name="policies">Active policies, in evaluation order.</param>
        public void ApplyMixMatch(IList<InvoiceItemVO> invoiceItems, IList<MixMatchVO> policies)
        {
            if (invoiceItems == null || invoiceItems.Count == 0)
                return;

            // Clearing runs before the policy check, so calling with no policies strips every
            // previous mix & match discount from the rows.
            ClearMixMatch(invoiceItems);

            if (policies == null || policies.Count == 0)
                return;

            // consumed[row] = quantity already allocated to this invoice's policy sets.
            Dictionary<InvoiceItemVO, decimal> consumed = new Dictionary<InvoiceItemVO, decimal>(ReferenceEqualityComparer.Instance);

            // Null and inactive policies are skipped. The shared consumed map means a unit used by
            // an earlier policy is unavailable to later ones.
            foreach (MixMatchVO policy in policies.Where(o => o != null && o.IsActive))
                ApplyPolicy(invoiceItems, policy, consumed);
        }

        /// <summary>
        /// Reverts any mix &amp; match discounting: the original <see cref="InvoiceItemVO.Discount"/>
        /// is restored from <see cref="InvoiceItemVO.MixMatchOriginalDiscount"/> and
        /// <see cref="InvoiceItemVO.DiscountedMoney"/> is set back from it (zero when empty or not numeric).
        /// </summary>
        private static void ClearMixMatch(IList<InvoiceItemVO> invoiceItems)
        {
            foreach (InvoiceItemVO row in invoiceItems.Where(o => o != null && o.IsMixMatchApplied))
            {
                // Restores the text and numeric discount from the value saved when the row was
                // first discounted in an earlier pass.
                row.Discount = row.MixMatchOriginalDiscount;
                row.DiscountedMoney = string.IsNullOrEmpty(row.MixMatchOriginalDiscount)
                    ? 0M
                    : (decimal.TryParse(row.MixMatchOriginalDiscount, out decimal original) ? original : 0M);
                row.MixMatchOriginalDiscount = null;
                row.IsMixMatchApplied = false;
                row.MixMatchName = null;
            }
        }

        private static void ApplyPolicy(IList<InvoiceItemVO> invoiceItems, MixMatchVO policy, Dictionary<InvoiceItemVO, decimal> consumed)
        {
            if (policy.PolicyItems == null || policy.PolicyItems.Count == 0)
                return;

            // A positive RequiredItemCount selects count mode; zero or less selects the per-item
            // quantity mode below.
            if (policy.RequiredItemCount > 0)
            {
                ApplyPolicyByItemCount(invoiceItems, policy, consumed);
                return;
            }

            // The set count is fixed once here. Collection can still fail for a later set, for
            // example when two policy items draw on the same rows, and the loop then stops.
            int setCount = ComputeSetCount(invoiceItems, policy, consumed);
            if (setCount <= 0)
                return;

            for (int set = 0; set < setCount; set++)
            {
                // The snapshot is rebuilt for each set from consumed, which the previous set's
                // discount pass has updated.
                Dictionary<InvoiceItemVO, decimal> remaining = BuildRemainingSnapshot(invoiceItems, consumed);
                List<(InvoiceItemVO row, decimal quantity)> collected = CollectSetRows(invoiceItems, policy, remaining);
                if (collected.Count == 0)
                    break;

                decimal setTotal = collected.Sum(r => r.row.ItemPrice * r.quantity);
                if (setTotal <= 0)
                    break;

                // The discount is the amount by which the bundle's list value exceeds SetAmount.
                // When the bundle is not cheaper, no discount is applied and no further sets are
                // tried.
                decimal discount = setTotal - policy.SetAmount;
                if (discount <= 0)
                    break;

                // Rounding the total first and giving the last row whatever is left makes the
                // shares add up exactly to the rounded discount.
                decimal remainingDiscount = decimal.Round(discount, AppBaseEntity.Fraction);

                for (int i = 0; i < collected.Count; i++)
                {
                    var (row, rowQuantity) = collected[i];
                    decimal rowLineTotal = row.ItemPrice * rowQuantity;

                    decimal share;
                    // Worked example, assuming Fraction is 2: three rows at 10 each with SetAmount
                    // 20 give discount 10. The first two rows get 3.33 each and the last gets
                    // 3.34.
                    if (i == collected.Count - 1)
                    {
                        share = remainingDiscount;
                    }
                    else
                    {
                        decimal proportion = setTotal == 0 ? 0 : rowLineTotal / setTotal;
                        share = decimal.Round(discount * proportion, AppBaseEntity.Fraction);
                        // The clamp keeps an earlier row from taking more than is left, so the
                        // last share never goes negative.
                        if (share > remainingDiscount)
                            share = remainingDiscount;
                    }

                    remainingDiscount -= share;

                    // The original discount is saved only on the first hit in this pass, so later
                    // sets or policies touching the same row still restore the value it had before
                    // mix & match.
                    if (!row.IsMixMatchApplied)
                        row.MixMatchOriginalDiscount = row.Discount;

                    // The share is added on top of the row's existing money discount, and the text
                    // Discount is rewritten to match.
                    decimal newDiscountedMoney = row.DiscountedMoney + share;

                    row.Discount = Convert.ToString(newDiscountedMoney);
                    row.DiscountedMoney = newDiscountedMoney;
                    row.IsMixMatchApplied = true;
                    row.MixMatchName = policy.Name;

                    // Records the quantity used by this set so that later sets and policies see
                    // less of this row.
                    consumed[row] = consumed.GetValueOrDefault(row) + rowQuantity;
                }
            }
        }

        /// <summary>
        /// How many complete sets of this policy can be assembled from the still-available quantities.
        /// </summary>
        private static int ComputeSetCount(IList<InvoiceItemVO> invoiceItems, MixMatchVO policy, Dictionary<InvoiceItemVO, decimal> consumed)
        {
            // Starts at int.MaxValue and is lowered by each qualifying policy item. If no item
            // qualifies, the value is unchanged and 0 is returned.
            int setCount = int.MaxValue;

            foreach (MixMatchItemVO policyItem in policy.PolicyItems.Where(o => o?.Item != null && o.RequiredQuantity > 0))
            {
                // Availability is summed over every row of the same item, excluding rows with an
                // itemSpecialOfferParent and rows with non-positive quantity, minus what has
                // already been consumed.
                decimal available = invoiceItems
                    .Where(o => o?.Item?.Id == policyItem.Item.Id && o.itemSpecialOfferParent == null && o.Quantity > 0)
                    .Sum(o => o.Quantity - consumed.GetValueOrDefault(o));

                if (available < policyItem.RequiredQuantity)
                    return 0;

                // Example: a policy needing A×2 and B×1 on an invoice with A qty 5 and B qty 3
                // gives 2 and 3 possible sets; the minimum, 2, is returned.
                int possibleSets = (int)Math.Floor(available / policyItem.RequiredQuantity);
                if (possibleSets < setCount)
                    setCount = possibleSets;
            }

            return setCount == int.MaxValue ? 0 : setCount;
        }

        private static Dictionary<InvoiceItemVO, decimal> BuildRemainingSnapshot(IList<InvoiceItemVO> invoiceItems, Dictionary<InvoiceItemVO, decimal> consumed)
        {
            Dictionary<InvoiceItemVO, decimal> remaining = new Dictionary<InvoiceItemVO, decimal>(ReferenceEqualityComparer.Instance);
            // Rows without an item or with non-positive quantity are left out; CollectSetRows
            // reads a missing row as 0.
            foreach (InvoiceItemVO row in invoiceItems.Where(o => o?.Item != null && o.Quantity > 0))
                remaining[row] = row.Quantity - consumed.GetValueOrDefault(row);
            return remaining;
        }

        /// <summary>
        /// Collects one complete mix &amp; match set from current remaining quantities.
        /// Returns an empty list when any policy item cannot be satisfied.
        /// </summary>
        private static List<(InvoiceItemVO row, decimal quantity)> CollectSetRows(IList<InvoiceItemVO> invoiceItems, MixMatchVO policy, Dictionary<InvoiceItemVO, decimal> remaining)
        {
            List<(InvoiceItemVO row, decimal quantity)> collected = new List<(InvoiceItemVO row, decimal quantity)>();

            foreach (MixMatchItemVO policyItem in policy.PolicyItems.Where(o => o?.Item != null && o.RequiredQuantity > 0))
            {
                decimal remainingQty = policyItem.RequiredQuantity;

                // Rows are taken greedily in invoice order, and one policy item's quantity may be
                // split across several rows of the same item.
                foreach (InvoiceItemVO row in invoiceItems.Where(o => o?.Item?.Id == policyItem.Item.Id && o.itemSpecialOfferParent == null))
                {
                    if (remainingQty <= 0)
                        break;

                    decimal available = remaining.GetValueOrDefault(row);
                    if (available <= 0)
                        continue;

                    decimal take = Math.Min(available, remainingQty);
                    collected.Add((row, take));
                    // Decrementing the snapshot keeps a row that matches two policy items from
                    // being counted twice within one set.
                    remaining[row] = available - take;
                    remainingQty -= take;
                }

                // One unmet policy item voids the whole set; the partial picks are thrown away
                // with the snapshot.
                if (remainingQty > 0)
                    return new List<(InvoiceItemVO row, decimal quantity)>();
            }

            return collected;
        }

        /// <summary>
        /// Applies a policy that uses <see cref="MixMatchVO.RequiredItemCount"/> as the sum of
        /// item quantities (any combination of the listed policy items), charging
        /// <see cref="MixMatchVO.SetAmount"/> per bundle. Policy item rows only drive which items
        /// qualify; quantities listed there are informational.
        /// </summary>
        private static void ApplyPolicyByItemCount(IList<InvoiceItemVO> invoiceItems, MixMatchVO policy, Dictionary<InvoiceItemVO, decimal> consumed)
        {
            // Only item identity matters in this mode; RequiredQuantity on policy items is not
            // read.
            HashSet<Guid> policyItemIds = policy.PolicyItems
                .Where(o => o?.Item != null)
                .Select(o => o.Item.Id)
                .ToHashSet();

            if (policyItemIds.Count == 0)
                return;

            // Each successful bundle consumes exactly RequiredItemCount units, which the caller
            // guarantees is positive, so the loop ends once units run out or a bundle is not
            // discounted.
            while (true)
            {
                // Eligible rows for this bundle: matching policy items, no special offer parent,
                // at least one whole unit still available.
                List<InvoiceItemVO> eligibleRows = invoiceItems
                    .Where(o => o?.Item != null
                        && policyItemIds.Contains(o.Item.Id)
                        && o.itemSpecialOfferParent == null
                        && Math.Floor(o.Quantity - consumed.GetValueOrDefault(o)) > 0)
                    .ToList();

                // Fractional remainders are floored away, so only whole units count; a row with
                // 2.5 remaining contributes 2.
                decimal availableUnits = eligibleRows.Sum(o => Math.Floor(o.Quantity - consumed.GetValueOrDefault(o)));
                if (availableUnits < policy.RequiredItemCount)
                    break;

                // Snapshot the usable quantities now — picking rows below must not depend on
                // the final discount pass changing `consumed`.
                Dictionary<InvoiceItemVO, decimal> remaining = new Dictionary<InvoiceItemVO, decimal>(ReferenceEqualityComparer.Instance);
                foreach (InvoiceItemVO row in eligibleRows)
                    remaining[row] = Math.Floor(row.Quantity - consumed.GetValueOrDefault(row));

                // Collect rows until the bundle reaches RequiredItemCount units.
                List<(InvoiceItemVO row, decimal quantity)> collected = new List<(InvoiceItemVO row, decimal quantity)>();
                decimal needed = policy.RequiredItemCount;
                // Units are taken in invoice order, not by price. Example: RequiredItemCount 3 and
                // rows A qty 2 and B qty 2 give a first bundle of A×2 and B×1, which leaves one
                // unit and ends the loop.
                foreach (InvoiceItemVO row in eligibleRows)
                {
                    if (needed <= 0)
                        break;

                    decimal available = remaining[row];
                    if (available <= 0)
                        continue;

                    decimal take = Math.Min(available, needed);
                    collected.Add((row, take));
                    remaining[row] -= take;
                    needed -= take;
                }

                // Only reached if the picks fall short of the available-unit check above; the pass
                // stops rather than discounting a partial bundle.
                if (needed > 0)
                    break;

                decimal setTotal = collected.Sum(r => r.row.ItemPrice * r.quantity);
                if (setTotal <= 0)
                    break;

                // With the example above at price 10 each and SetAmount 25, setTotal is 30 and the
                // discount of 5 is split in proportion to each row's line value.
                decimal discount = setTotal - policy.SetAmount;
                if (discount <= 0)
                    break;

                decimal remainingDiscount = decimal.Round(discount, AppBaseEntity.Fraction);

                for (int i = 0; i < collected.Count; i++)
                {
                    var (row, rowQuantity) = collected[i];
                    decimal rowLineTotal = row.ItemPrice * rowQuantity;

                    decimal share;
                    if (i == collected.Count - 1)
                    {
                        share = remainingDiscount;
                    }
                    else
                    {
                        decimal proportion = setTotal == 0 ? 0 : rowLineTotal / setTotal;
                        share = decimal.Round(discount * proportion, AppBaseEntity.Fraction);
                        if (share > remainingDiscount)
                            share = remainingDiscount;
                    }

                    remainingDiscount -= share;

                    // The same rules as the per-item mode hold here: the original discount is
                    // saved on the first hit, shares add to DiscountedMoney, and consumed is
                    // updated for the next bundle.
                    if (!row.IsMixMatchApplied)
                        row.MixMatchOriginalDiscount = row.Discount;

                    decimal newDiscountedMoney = row.DiscountedMoney + share;

                    row.Discount = Convert.ToString(newDiscountedMoney);
                    row.DiscountedMoney = newDiscountedMoney;
                    row.IsMixMatchApplied = true;
                    row.MixMatchName = policy.Name;

                    consumed[row] = consumed.GetValueOrDefault(row) + rowQuantity;
                }
            }
        }
    }
}
