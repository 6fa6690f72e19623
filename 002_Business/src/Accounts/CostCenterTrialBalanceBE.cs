/*
 * Builds cost-center trial balance reports in four layouts: general, monthly comparison, monthly
 * and yearly. Each public method fetches amount rows from the DAO and adds, as rows with no
 * amounts set, the records GetAllExceptacc returns for the Ids not already present. It then
 * rebuilds the list in depth-first tree order, with each Main row rolled up from its Sub
 * descendants. A layout-specific filter then trims rows and adds a Total row, plus a header row
 * when a cost center is given. The tree walk and the roll-up share instance fields: TreeList
 * collects the ordered output, and decimal accumulators hold the running sums for the Main row
 * being processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Business.Accounts {
    public class CostCenterTrialBalanceBE {
        private Data.DAO.Accounts.CostCenterTrialBalanceDAO _dao = new CostCenterTrialBalanceDAO();
        /// <summary>
        /// Output of PopulateTreeView, filled in depth-first order; it lives on the instance and
        /// the shown code never clears it, so its Code check also sees rows added by earlier calls
        /// on the same object.
        /// </summary>
        IList<TrialBalanceVO> TreeList = new List<TrialBalanceVO>();
        /// <summary>
        /// Running totals for one Main row: PopulateTreeView zeroes all of them before each Main,
        /// GetSumAllSub adds Sub descendants into them, and PopulateTreeView then copies them onto
        /// that Main row. SumBalanceDebit and SumBalanceCredit are kept apart so that only their
        /// difference is written.
        /// </summary>
        decimal childrenDebitSum;
        decimal childrenCreditSum;
        decimal SumBalanceDebit;
        decimal SumBalanceCredit;
        decimal beforeSelectedPeriodDebit;
        decimal beforeSelectedPeriodCredit;
        decimal duringSelectedPeriodDebit;
        decimal duringSelectedPeriodCredit;

        /// <summary>
        /// Same pattern per calendar month plus the two month totals, filled only from Sub rows.
        /// </summary>
        decimal JanuaryDebitSum;
        decimal JanuaryCreditSum;
        decimal FebruaryDebitSum;
        decimal FebruaryCreditSum;
        decimal MarchDebitSum;
        decimal MarchCreditSum;
        decimal AprilDebitSum;
        decimal AprilCreditSum;
        decimal MayDebitSum;
        decimal MayCreditSum;
        decimal JuneDebitSum;
        decimal JuneCreditSum;
        decimal JulyDebitSum;
        decimal JulyCreditSum;
        decimal AugustDebitSum;
        decimal AugustCreditSum;
        decimal SeptemberDebitSum;
        decimal SeptemberCreditSum;
        decimal OctoberDebitSum;
        decimal OctoberCreditSum;
        decimal NovemberDebitSum;
        decimal NovemberCreditSum;
        decimal DecemberDebitSum;
        decimal DecemberCreditSum;
        decimal MonthCreditTotalSum;
        decimal MonthDebitTotalSum;

        /// <summary>
        /// Same pattern for the three year columns used by the yearly layout.
        /// </summary>
        decimal Year1Debit;
        decimal Year1Credit;
        decimal Year2Debit;
        decimal Year2Credit;
        decimal Year3Debit;
        decimal Year3Credit;

        /// <summary>
        /// Order matters: the filter needs the rolled-up Main amounts and the indented names that
        /// addTheRestOfAccounts produces through PopulateTreeView. The DAO query here receives null
        /// as its last argument; costCenterMain is used only as the tree root and for the header
        /// row.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetGeneralTrialBalance(bool showParent, bool showZeroAccount, CurrencyVO currency, BranchVO branch, int treeLevel,
            DateTime fromDate,DateTime toDate,Data.VO.Accounts.CostCenterVO costCenterMain)
        {
            var list = new List<TrialBalanceVO>() as IList<TrialBalanceVO>;
            list = await _dao.GetCostCenterGeneralTrialBalance(showZeroAccount, currency, branch,fromDate,toDate,null);
            list = await addTheRestOfAccounts(list, costCenterMain);
            list = TrialBalanceFilter(list, showParent, showZeroAccount, treeLevel,costCenterMain);
            return list;
        }

        /// <summary>
        /// Completes the tree: it asks for every record whose Id is not among the fetched rows and
        /// wraps each one as a TrialBalanceVO carrying only code, names, level, node type, Id and
        /// parent link. Amount properties of these added rows are not set here, so added Main rows
        /// get amounts from the roll-up and added Sub rows keep the TrialBalanceVO defaults.
        /// </summary>
        private async System.Threading.Tasks.Task<IList<TrialBalanceVO>> addTheRestOfAccounts(IList<TrialBalanceVO> list, Data.VO.Accounts.CostCenterVO costCenterMain){
		var dao = new Data.DAO.Accounts.AccountDAO();
		var Ids = new List<Guid>();
		IList<Data.VO.Accounts.CostCenterVO> accounts = new List<Data.VO.Accounts.CostCenterVO>();
		// The Ids of the fetched report rows form the exclusion list passed to GetAllExceptacc.
		Ids = list.Select(o => o.Id).ToList();

		accounts = await _dao.GetAllExceptacc(Ids);
		foreach (var account in accounts)
		{
			var moderatedAccount = new TrialBalanceVO();
			moderatedAccount.Code = account.Code;
			moderatedAccount.LocalName = account.LocalName;
			moderatedAccount.EnglishName = account.EnglishName;
			moderatedAccount.TreeLevel = account.TreeLevel;
			// The record's Type is cast straight to the account NodeTypes enum, so the numeric
			// values must line up for Main and Sub to be recognised in the tree walk and the
			// filters.
			moderatedAccount.NodeType = (Data.VO.Accounts.AccountVO.NodeTypes)account.Type;
			moderatedAccount.Id = account.Id;
			// Without a parent, ParentId and ParentTreeLevel stay as TrialBalanceVO sets them by
			// default.
			if(account.Parent!=null)
			{
				moderatedAccount.ParentId = account.Parent.Id;
				moderatedAccount.ParentTreeLevel = account.Parent.TreeLevel;
			}
			list.Add(moderatedAccount);
		}
		// The walk starts at the selected cost center's Id, or at Guid.Empty when none is given;
		// rows whose parent chain does not lead to that start are never reached and drop out of
		// the returned list.
		return PopulateTreeView(list, costCenterMain!=null ?costCenterMain.Id: Guid.Empty);
    }

         /// <summary>
         /// Depth-first pre-order walk: each child of parentId is appended to TreeList and its own
         /// children follow straight after, so every row sits directly above its subtree. Example:
         /// parentId with children B (Main, code 1) and C (Sub, code 2), and B with child D, yields
         /// B, D, C.
         /// </summary>
         private IList<TrialBalanceVO> PopulateTreeView(IList<TrialBalanceVO> list ,Guid parentId)
        {
            // The second OrderBy sorts the whole set again by Code; since LINQ ordering is stable,
            // NodeType order only decides between rows with equal Code. The ToList snapshots the
            // children before the recursion runs.
            foreach (var item in list.Where(x => x.ParentId.Equals(parentId)).OrderBy(o => o.NodeType).ToList().OrderBy(o => o.Code).ToList())
            {
                // A row whose Code is already in TreeList is skipped together with its whole
                // subtree, so a duplicated code appears only once.
                if (!TreeList.Any(o => o.Code == item.Code))
                {

                    // Main rows get freshly zeroed accumulators and then the sum of all Sub rows
                    // below them; any amounts the DAO put on a Main row are overwritten. Nested
                    // Mains are summed from Sub rows directly, not from each other, so no amount
                    // is counted twice.
                    if (item.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Main)
                    {
                        childrenDebitSum = 0;
                         childrenCreditSum = 0 ;
                         SumBalanceDebit = 0;
                         SumBalanceCredit = 0;
                         beforeSelectedPeriodCredit = 0;
                         beforeSelectedPeriodDebit = 0;
                         duringSelectedPeriodCredit = 0;
                         duringSelectedPeriodDebit = 0;
                         JanuaryDebitSum = 0;
                         JanuaryCreditSum = 0;
                         FebruaryDebitSum = 0;
                         FebruaryCreditSum = 0;
                         MarchDebitSum = 0;
                         MarchCreditSum = 0;
                         AprilDebitSum = 0;
                         AprilCreditSum = 0;
                         MayDebitSum = 0;
                         MayCreditSum = 0;
                         JuneDebitSum = 0;
                         JuneCreditSum = 0;
                         JulyDebitSum = 0;
                         JulyCreditSum = 0;
                         AugustDebitSum = 0;
                         AugustCreditSum = 0;
                         SeptemberDebitSum = 0;
                         SeptemberCreditSum = 0;
                         OctoberDebitSum = 0;
                         OctoberCreditSum = 0;
                         NovemberDebitSum = 0;
                         NovemberCreditSum = 0;
                         DecemberDebitSum = 0;
                         DecemberCreditSum = 0;
                         MonthDebitTotalSum = 0;
                         MonthCreditTotalSum = 0;
                         Year1Credit = 0;
                         Year1Debit = 0;
                         Year2Credit = 0;
                         Year2Debit = 0;
                         Year3Credit = 0;
                         Year3Debit = 0;
                        GetSumAllSub(item, list);
                       
                        item.Debit = childrenDebitSum;
                        item.Credit = childrenCreditSum;
                         // Only the net side is written: debit 500 and credit 200 give
                         // BalanceDebit 300; equal sums fall to the else branch and write
                         // BalanceCredit 0. The other side keeps whatever value the row came with.
                         if(SumBalanceDebit > SumBalanceCredit)
                        {
                            item.BalanceDebit = SumBalanceDebit - SumBalanceCredit;
                        } 
                        else
                        {
                            item.BalanceCredit = SumBalanceCredit - SumBalanceDebit;
                        }
                        item.BeforeSelectedPeriodCredit = beforeSelectedPeriodCredit;
                        item.BeforeSelectedPeriodDebit = beforeSelectedPeriodDebit;
                        item.DuringSelectedPeriodCredit = duringSelectedPeriodCredit;
                        item.DuringSelectedPeriodDebit = duringSelectedPeriodDebit;

                        item.JanuaryDebit = JanuaryDebitSum;
                        item.JanuaryCredit = JanuaryCreditSum;
                        item.FebruaryDebit = FebruaryDebitSum;
                        item.FebruaryCredit = FebruaryCreditSum;
                        item.MarchDebit = MarchDebitSum;
                        item.MarchCredit = MarchCreditSum;
                        item.AprilDebit = AprilDebitSum;
                        item.AprilCredit = AprilCreditSum;
                        item.MayDebit = MayDebitSum;
                        item.MayCredit = MayCreditSum;
                        item.JuneDebit = JuneDebitSum;
                        item.JuneCredit = JuneCreditSum;
                        item.JulyDebit = JulyDebitSum;
                        item.JulyCredit = JulyCreditSum;
                        item.AugustDebit = AugustDebitSum;
                        item.AugustCredit = AugustCreditSum;
                        item.SeptemberDebit = SeptemberDebitSum;
                        item.SeptemberCredit = SeptemberCreditSum;
                        item.OctoberDebit = OctoberDebitSum;
                        item.OctoberCredit = OctoberCreditSum;
                        item.NovemberDebit = NovemberDebitSum;
                        item.NovemberCredit = NovemberCreditSum;
                        item.DecemberDebit = DecemberDebitSum;
                        item.DecemberCredit = DecemberCreditSum;
                        item.MonthDebitTotal = MonthDebitTotalSum;
                        item.MonthCreditTotal = MonthCreditTotalSum;
                        item.Year1Debit = Year1Debit;
                        item.Year1Credit = Year1Credit;
                        item.Year2Debit = Year2Debit;
                        item.Year2Credit = Year2Credit;
                        item.Year3Debit = Year3Debit;
                        item.Year3Credit = Year3Credit;
                        // PadRight on an empty string yields TreeLevel spaces, indenting the name
                        // by depth, so level 2 gives two spaces; a negative TreeLevel would make
                        // PadRight throw.
                        item.LocalName = "".PadRight(item.TreeLevel) + item.LocalName;
                        item.EnglishName = "".PadRight(item.TreeLevel) + item.EnglishName;
                        



                    }
                    else
                    {
                        // Sub rows get two extra spaces, so a level-2 Sub is indented four spaces
                        // and sits to the right of the Main rows at its depth.
                        item.LocalName = "".PadRight(item.TreeLevel + 2) + item.LocalName;
                        item.EnglishName = "".PadRight(item.TreeLevel + 2) + item.EnglishName;
                    }

                    // The row is added before its children are walked, which gives the
                    // parent-above-children order; the recursive call returns the same TreeList
                    // object.
                    TreeList.Add(item);

                    TreeList = PopulateTreeView(list, item.Id);
                }
            }
            return TreeList;
        }

        /// <summary>
        /// Adds every Sub row found below item, at any depth, into the shared accumulators: Sub
        /// children are added and any other child is descended into, while children of a Sub row
        /// are not visited. It only adds, so the caller must zero the accumulators first. Example:
        /// Main M with Sub S1 (debit 100) and Main N holding Sub S2 (debit 40) leaves
        /// childrenDebitSum at 140.
        /// </summary>
        private void GetSumAllSub(TrialBalanceVO item, IList<TrialBalanceVO> list)
        {
            foreach (var x in list.Where(o => o.ParentId == item.Id).OrderBy(o => o.NodeType).ToList())
            {
                if (x.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub)
                {
                    childrenDebitSum += x.Debit;
                    childrenCreditSum += x.Credit;
                    SumBalanceDebit += x.BalanceDebit;
                    SumBalanceCredit += x.BalanceCredit;
                    beforeSelectedPeriodDebit += x.BeforeSelectedPeriodDebit;
                    beforeSelectedPeriodCredit += x.BeforeSelectedPeriodCredit;
                    duringSelectedPeriodDebit += x.DuringSelectedPeriodDebit;
                    duringSelectedPeriodCredit += x.DuringSelectedPeriodCredit;

                    JanuaryDebitSum += x.JanuaryDebit;
                    JanuaryCreditSum += x.JanuaryCredit;
                    FebruaryDebitSum += x.FebruaryDebit;
                    FebruaryCreditSum += x.FebruaryCredit;
                    MarchDebitSum += x.MarchDebit;
                    MarchCreditSum += x.MarchCredit;
                    AprilDebitSum += x.AprilDebit;
                    AprilCreditSum += x.AprilCredit;
                    MayDebitSum += x.MayDebit;
                    MayCreditSum += x.MayCredit;
                    JuneDebitSum += x.JuneDebit;
                    JuneCreditSum += x.JuneCredit;
                    JulyDebitSum += x.JulyDebit;
                    JulyCreditSum += x.JulyCredit;
                    AugustDebitSum += x.AugustDebit;
                    AugustCreditSum += x.AugustCredit;
                    SeptemberDebitSum += x.SeptemberDebit;
                    SeptemberCreditSum += x.SeptemberCredit;
                    OctoberDebitSum += x.OctoberDebit;
                    OctoberCreditSum += x.OctoberCredit;
                    NovemberDebitSum += x.NovemberDebit;
                    NovemberCreditSum += x.NovemberCredit;
                    DecemberDebitSum += x.DecemberDebit;
                    DecemberCreditSum += x.DecemberCredit;
                    MonthDebitTotalSum += x.MonthDebitTotal;
                    MonthCreditTotalSum += x.MonthCreditTotal;

                    Year1Debit += x.Year1Debit;
                    Year1Credit += x.Year1Credit;
                    Year2Debit += x.Year2Debit;
                    Year2Credit += x.Year2Credit;
                    Year3Debit += x.Year3Debit;
                    Year3Credit += x.Year3Credit;
                }
                else
                {
                    GetSumAllSub(x , list);
                }
            }
        }

        /// <summary>
        /// Applies the general layout's display options to the tree-ordered list and appends a
        /// Total row, plus a cost center header row when one is selected and parents are shown.
        /// Each Where builds a new list in the same order, so the tree order survives.
        /// </summary>
        private IList<TrialBalanceVO> TrialBalanceFilter(IList<TrialBalanceVO> list, bool showParent, bool showZeroAccount, int treeLevel, Data.VO.Accounts.CostCenterVO costCenterMain)
        {
           
            // Hiding parents keeps only Sub rows, leaving a flat list of leaf amounts.
            if (!showParent)
            {
                list = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).ToList();
            }
            // The zero rule depends on showParent: leaf-only lists drop rows whose net balance is
            // zero, for example BalanceDebit 50 and BalanceCredit 50, while tree lists drop only
            // rows where all four amounts are zero. With showZeroAccount true nothing is dropped
            // here.
            if (!showZeroAccount && !showParent)
            {
                list = list.Where(o => o.BalanceCredit != o.BalanceDebit).ToList();
            }else if(!showZeroAccount && showParent)
            {
                list = list.Where(o => o.Credit != 0 || o.Debit != 0 || o.BalanceCredit != 0 || o.BalanceDebit != 0).ToList();
            }
            // The level cap applies last; a treeLevel of 0 keeps only top-level rows.
            list = list.Where(o => o.TreeLevel <= treeLevel).ToList();


            // With parents shown and a level below 100, the Total sums the level-0 Main rows,
            // whose rolled-up amounts already cover their Sub rows; otherwise it sums the Sub rows
            // left in the list, so Main rows never add to it.
            if (showParent && treeLevel <100)
            {

                var trialBalanceVO = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    Debit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.Debit),
                    Credit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.Credit),
                    BalanceDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.BalanceDebit),
                    BalanceCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.BalanceCredit),
                    IsBalanceSheetTotal = true,
                    NodeType = Data.VO.Accounts.AccountVO.NodeTypes.Main

                };
                // Inserting at list.Count appends, so the Total row comes last.
                list.Insert(list.Count, trialBalanceVO);

			// The header row repeats the Total figures under the cost center's names at position
			// 0, level 0 and an empty parent; it is added only in this branch, not when parents
			// are hidden or treeLevel is 100 or more.
			if(costCenterMain!=null)
			{
				var costCenterVO = new TrialBalanceVO();
				costCenterVO.Debit = trialBalanceVO.Debit;
				costCenterVO.Credit = trialBalanceVO.Credit;
				costCenterVO.BalanceDebit = trialBalanceVO.BalanceDebit;
				costCenterVO.BalanceCredit = trialBalanceVO.BalanceCredit;
				costCenterVO.LocalName = costCenterMain.LocalName;
				costCenterVO.EnglishName = costCenterMain.EnglishName;
				costCenterVO.TreeLevel =0;
				costCenterVO.ParentId = System.Guid.Empty;
				costCenterVO.NodeType = Data.VO.Accounts.AccountVO.NodeTypes.Main;
				list.Insert(0, costCenterVO);
			}


            }
            else if (!showParent || treeLevel >=100)
            {

                // This branch is the exact complement of the one above, so a Total row is always
                // appended.
                var trialBalanceVO = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    Debit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Debit),
                    Credit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Credit),
                    BalanceDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.BalanceDebit),
                    BalanceCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.BalanceCredit),
                    IsBalanceSheetTotal = true,
                    NodeType = Data.VO.Accounts.AccountVO.NodeTypes.Main

                };


                list.Insert(list.Count, trialBalanceVO);
            }

            return list;
        }

        /// <summary>
        /// Same fetch, fill and roll-up sequence as the general report, using the DAO's monthly
        /// comparison query with type and numbers passed through unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetMonthlyComparisonTrialBalance(TrialBalanceVO.Types type, int numbers,
            DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch, bool showParent,
            bool showZeroAccount, int treeLevel , Data.VO.Accounts.CostCenterVO costCenterMain)
        {
            var list = new List<TrialBalanceVO>() as IList<TrialBalanceVO>;
            list = await _dao.GetMonthlyComparisonTrialBalance(type, numbers, fromDate, toDate, currency, branch);
            list = await addTheRestOfAccounts(list, costCenterMain);
            list = FilterMonthlyComparisonTrialBalance(list, showParent	, showZeroAccount,	treeLevel, costCenterMain);
            return list;

        }

        private IList<TrialBalanceVO> FilterMonthlyComparisonTrialBalance(IList<TrialBalanceVO> list,bool  showParent, bool showZeroAccount, int treeLevel, Data.VO.Accounts.CostCenterVO costCenterMain)
        { 
			// The Total is computed before any filtering, so it covers every Sub row in the tree,
			// including ones the zero and level filters then hide.
			var row = getMonthlyComparisonTrialBalance(list); 
          
            if (!showParent)
            { 
                list = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).ToList();
				
            }

            if (!showZeroAccount && !showParent)
            {
                // With parents hidden, a row stays only when its month credit and debit totals add
                // up to more than zero; with parents shown, either total being non-zero is enough.
                list = list.Where(o => (o.MonthCreditTotal + o.MonthDebitTotal) > 0).ToList();
            }else if(!showZeroAccount && showParent)
            {
                list = list.Where(o => o.MonthCreditTotal !=0 || o.MonthDebitTotal !=0 ).ToList();
            }
            list = list.Where(o => o.TreeLevel <= treeLevel).ToList();
            // The Total goes last; the cost center header, if any, goes first and copies every
            // month column of the Total, and here it is added whether or not parents are shown.
            list.Insert(list.Count, row);
				
			if(costCenterMain!=null)
			{
				var costCenterVO = new TrialBalanceVO
				{ 
					LocalName = costCenterMain.LocalName,
                    EnglishName = costCenterMain.EnglishName, 
					TreeLevel = 0,
					ParentId = System.Guid.Empty,
					NodeType = Data.VO.Accounts.AccountVO.NodeTypes.Main,
					JanuaryCredit = row.JanuaryCredit,
                    JanuaryDebit = row.JanuaryDebit,
                    FebruaryCredit = row.FebruaryCredit, 
					FebruaryDebit = row.FebruaryDebit,
					MarchCredit = row.MarchCredit,
					MarchDebit = row.MarchDebit,
					AprilCredit = row.AprilCredit, 
					AprilDebit = row.AprilDebit, 
					MayCredit = row.MayCredit, 
					MayDebit = row.MayDebit,
					JuneCredit =row.JuneCredit, 
					JuneDebit = row.JuneDebit,
					JulyCredit = row.JulyCredit,  
					JulyDebit = row.JulyDebit,
					AugustCredit = row.AugustCredit, 
					AugustDebit= row.AugustDebit,
					SeptemberCredit = row.SeptemberCredit,
					SeptemberDebit = row.SeptemberDebit,
					OctoberCredit = row.OctoberCredit,
					OctoberDebit  = row.OctoberDebit,
					NovemberCredit = row.NovemberCredit,
					NovemberDebit =row.NovemberDebit,
					DecemberCredit = row.DecemberCredit, 
					DecemberDebit = row.DecemberDebit, 
					MonthCreditTotal = row.MonthCreditTotal, 
					MonthDebitTotal = row.MonthDebitTotal,
				};
				list.Insert(0, costCenterVO);
			}
            return list;
        }
 

        /// <summary>
        /// Sums each month's credit and debit, and the two month totals, over Sub rows only,
        /// because Main rows already hold the roll-up of their Sub descendants and would double the
        /// figures. No NodeType or TreeLevel is set on this row.
        /// </summary>
        TrialBalanceVO getMonthlyComparisonTrialBalance(IList<TrialBalanceVO> list)
        {
            var trialBalanceVO = new TrialBalanceVO
            {
                LocalName = "الاجمالي",
                EnglishName = "Total",
                JanuaryCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.JanuaryCredit),
                JanuaryDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.JanuaryDebit),
                FebruaryCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.FebruaryCredit),
                FebruaryDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.FebruaryDebit),
                MarchCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.MarchCredit),
                MarchDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.MarchDebit),
                AprilCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.AprilCredit),
                AprilDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.AprilDebit),
                MayCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.MayCredit),
                MayDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.MayDebit),
                JuneCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.JuneCredit),
                JuneDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.JuneDebit),
                JulyCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.JulyCredit),
                JulyDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.JulyDebit),
                AugustCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.AugustCredit),
                AugustDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.AugustDebit),
                SeptemberCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.SeptemberCredit),
                SeptemberDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.SeptemberDebit),
                OctoberCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.OctoberCredit),
                OctoberDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.OctoberDebit),
                NovemberCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.NovemberCredit),
                NovemberDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.NovemberDebit),
                DecemberCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.DecemberCredit),
                DecemberDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.DecemberDebit),
                MonthCreditTotal = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.MonthCreditTotal),
                MonthDebitTotal = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.MonthDebitTotal),


            };

            return trialBalanceVO;
        }

         /// <summary>
         /// Same fetch, fill and roll-up sequence with the DAO's monthly query; type and numbers
         /// are passed through unchanged.
         /// </summary>
         public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetMonthlyTrialBalance(TrialBalanceVO.Types type, int numbers,
            DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch,bool  showParent, bool showZeroAccount, int treeLevel , Data.VO.Accounts.CostCenterVO costCenterMain)
        {
            var list = new List<TrialBalanceVO>() as IList<TrialBalanceVO>;
            list = await _dao.GetMonthlyTrialBalance(type,numbers, fromDate, toDate, currency, branch);
             list = await addTheRestOfAccounts(list, costCenterMain);
            list = FilterMonthlyTrialBalance(list, showParent, showZeroAccount,	treeLevel,costCenterMain);
            return list;

        }

        /// <summary>
        /// Unlike the comparison layouts, the Total here is computed after filtering and covers
        /// only the before-period and during-period columns, so hidden rows do not count towards
        /// it.
        /// </summary>
        private IList<TrialBalanceVO> FilterMonthlyTrialBalance(IList<TrialBalanceVO> list,bool showParent,
            bool  showZeroAccount, int treeLevel ,Data.VO.Accounts.CostCenterVO costCenterMain)
        {
             if (!showParent)
            {
                list = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).ToList();
            }

            if (!showZeroAccount && !showParent)
            {
                // The zero rule uses MonthlyBalanceCredit and MonthlyBalanceDebit: leaf-only lists
                // drop rows where the two are equal, tree lists drop rows where both are zero.
                list = list.Where(o => o.MonthlyBalanceCredit != o.MonthlyBalanceDebit).ToList();
            }else if(!showZeroAccount && showParent)
            {
                list = list.Where(o => o.MonthlyBalanceCredit !=0 || o.MonthlyBalanceDebit !=0).ToList();
            }
            
            list = list.Where(o => o.TreeLevel <= treeLevel).ToList();

             // This placeholder is replaced in both branches below.
             var trialBalanceVO = new TrialBalanceVO();
             
			// With parents shown, the Total sums Sub rows only to skip the rolled-up Main rows,
			// and a cost center header with the same four figures is inserted first. With parents
			// hidden the list holds only Sub rows, so summing every row gives the same kind of
			// total, and no header is added.
			if(showParent)
			{
				 trialBalanceVO = new TrialBalanceVO
				{
					LocalName = "الاجمالي",
					EnglishName = "Total",
					BeforeSelectedPeriodCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.BeforeSelectedPeriodCredit),
					BeforeSelectedPeriodDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.BeforeSelectedPeriodDebit),
					DuringSelectedPeriodCredit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.DuringSelectedPeriodCredit),
					DuringSelectedPeriodDebit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.DuringSelectedPeriodDebit), 
				};
				if(costCenterMain!=null)
				{
					var costCenterVO = new TrialBalanceVO();
					costCenterVO.BeforeSelectedPeriodCredit = trialBalanceVO.BeforeSelectedPeriodCredit;
					costCenterVO.BeforeSelectedPeriodDebit = trialBalanceVO.BeforeSelectedPeriodDebit;
					costCenterVO.DuringSelectedPeriodCredit = trialBalanceVO.DuringSelectedPeriodCredit;
					costCenterVO.DuringSelectedPeriodDebit = trialBalanceVO.DuringSelectedPeriodDebit;
					costCenterVO.LocalName = costCenterMain.LocalName;
					costCenterVO.EnglishName = costCenterMain.EnglishName;
					costCenterVO.TreeLevel = 0;
					costCenterVO.ParentId = System.Guid.Empty;
					costCenterVO.NodeType = Data.VO.Accounts.AccountVO.NodeTypes.Main;
					list.Insert(0, costCenterVO);
				}
				
			}else
			{
				trialBalanceVO = new TrialBalanceVO
				{
					LocalName = "الاجمالي",
					EnglishName = "Total",
					BeforeSelectedPeriodCredit = list.Sum(o => o.BeforeSelectedPeriodCredit),
					BeforeSelectedPeriodDebit = list.Sum(o => o.BeforeSelectedPeriodDebit),
					DuringSelectedPeriodCredit = list.Sum(o => o.DuringSelectedPeriodCredit),
					DuringSelectedPeriodDebit = list.Sum(o => o.DuringSelectedPeriodDebit), 
				};
			}
            // The Total row is appended in both cases.
            list.Insert(list.Count, trialBalanceVO);

            return list;
        }

         /// <summary>
         /// Same fetch, fill and roll-up sequence with the DAO's yearly query; type and numbers are
         /// passed through unchanged.
         /// </summary>
         public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetYearlyTrialBalance(TrialBalanceVO.Types type, int numbers,
            DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch,bool  showParent, bool showZeroAccount, int treeLevel ,Data.VO.Accounts.CostCenterVO costCenterMain)
        {
            var list = new List<TrialBalanceVO>() as IList<TrialBalanceVO>;
            list = await _dao.GetYearlyTrialBalance(type, numbers, fromDate, toDate, currency, branch);
			list = await addTheRestOfAccounts(list, costCenterMain);
            list = FilterYearlyTrialBalance(list, showParent, showZeroAccount, treeLevel, costCenterMain);
            return list;

        }

        /// <summary>
        /// The Total is taken from the unfiltered list before any trimming, as in the monthly
        /// comparison layout. The level limit arrives here as accountLevel and plays the same role
        /// as treeLevel elsewhere.
        /// </summary>
        private IList<TrialBalanceVO> FilterYearlyTrialBalance(IList<TrialBalanceVO> list,bool showParent,
            bool showZeroAccount,int accountLevel ,Data.VO.Accounts.CostCenterVO costCenterMain)
        {
			var row = geYearlyTrialBalance(list);
		
            if (!showParent)
            {
                list = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).ToList();
            }
            // The zero rule ignores showParent: a row stays when at least one of the three years
            // has debit plus credit above zero, so Year1 at 0 and 0 with Year2 at 10 and 0 is
            // kept.
            if (!showZeroAccount )
            {
                list = list.Where(o => (o.Year1Credit + o.Year1Debit) > 0 || (o.Year2Credit + o.Year2Debit) > 0 || (o.Year3Credit + o.Year3Debit) > 0)
							.ToList();
            }
            list = list.Where(o => o.TreeLevel <= accountLevel).ToList();
             

            
            // The Total goes last and the cost center header, when given, goes first with the
            // three years' figures, regardless of showParent.
            list.Insert(list.Count, row );
			if(costCenterMain!=null)
			{
				var costCenterVO = new TrialBalanceVO
				{
					LocalName = costCenterMain.LocalName,
					EnglishName = costCenterMain.EnglishName,   
					TreeLevel = 0,
					ParentId = System.Guid.Empty,
					NodeType = Data.VO.Accounts.AccountVO.NodeTypes.Main,
					Year1Credit = row.Year1Credit,
					Year1Debit	= row.Year1Debit	,
					Year2Credit	= row.Year2Credit,
					Year2Debit	= row.Year2Debit,
					Year3Credit	= row.Year3Credit,
					Year3Debit	= row.Year3Debit
				};
				list.Insert(0, costCenterVO);
			}
            return list;
        }

		/// <summary>
		/// Sums the three year columns over Sub rows only, leaving out the rolled-up Main rows so
		/// each amount is counted once.
		/// </summary>
		TrialBalanceVO geYearlyTrialBalance(IList<TrialBalanceVO> list){
			return new TrialBalanceVO
			{
				LocalName = "الاجمالي",
				EnglishName = "Total",
				Year1Credit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Year1Credit),
				Year1Debit  = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Year1Debit),
				Year2Credit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Year2Credit),
				Year2Debit  = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Year2Debit),
				Year3Credit = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Year3Credit),
				Year3Debit  = list.Where(o => o.NodeType == Data.VO.Accounts.AccountVO.NodeTypes.Sub).Sum(o => o.Year3Debit),


			};
		}
    }
}
