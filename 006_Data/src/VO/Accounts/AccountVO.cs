/*
 * Defines the audited account entity of a chart of accounts, its nested enums that carry
 * description resources, and its Fluent NHibernate mapping. AccountMap persists the stored fields.
 * Balances, remaining budget and display strings are computed on each read from the debit, credit
 * and budget values. Accounts form a tree through Parent. Each account owns its sub-allocation and
 * allowed cost-center rows, which the mapping saves and deletes with the account. Enum
 * descriptions come from DataHelper.GetDescriptionResource, using the resource key on each member.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.Resources;
using FluentNHibernate.Mapping;
using NHibernate;
using NHibernate.Envers.Configuration.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Data.VO.Accounts
{
    /// <summary>
    /// Envers also audits the referenced entities and keeps a modified flag for each property in
    /// the revision rows.
    /// </summary>
    [AuditedAttribute(TargetAuditMode = NHibernate.Envers.Configuration.Attributes.RelationTargetAuditMode.Audited, WithModifiedFlag = true)]
    public class AccountVO : AppBaseEntity
    {
        public virtual long Code { get; set; } = default!;
        public virtual String AccountCode { get; set; } = default!;
        /// <summary>
        /// For example, Code 1101 and the inherited Name "Cash" give "1101 : Cash".
        /// </summary>
        public virtual string CodeName => Code.ToString() + " : " + Name;
        /// <summary>
        /// Returns EnglishName when RightToLeft is false and LocalName otherwise. It is left out of
        /// JSON output.
        /// </summary>
        [JsonIgnore]
        public virtual string NameDisplay => !RightToLeft ? EnglishName : LocalName;

        public virtual int AccountLevel { get; set; } = default!;
   
        public virtual decimal Budget { get; set; } = default!;
        public virtual NodeTypes Type { get; set; } = default!;
        public virtual bool IsAccountAllocation { get; set; } = default!;
        public virtual bool IsCostCenterMandatory { get; set; } = default!;
        [JsonIgnore]
        public virtual AccountTypes AccountType { get; set; } = default!;
        /// <summary>
        /// The getter looks up the localized text from AccountType on every read.
        /// </summary>
        public virtual string AccountTypeDescription
        {
            get
            {
                return DataHelper.GetDescriptionResource(AccountType);
            }
            set { _accountTypeDescription = value; }
        }
        private string _accountTypeDescription = default!;
        public virtual CashFlows CashFlow { get; set; } = default!;
        public virtual string CashFlowDescription
        {
            get
            {
                return DataHelper.GetDescriptionResource(CashFlow);
            }
        }


        /// <summary>
        /// These four totals do not appear in AccountMap, so this mapping neither loads nor saves
        /// them.
        /// </summary>
        public virtual decimal LocalCredit { get; set; } = default!;
        public virtual decimal MainCredit { get; set; } = default!;
        public virtual decimal LocalDebit { get; set; } = default!;
        public virtual decimal MainDebit { get; set; } = default!;
        /// <summary>
        /// This is a signed debit-minus-credit balance: debit 500 and credit 200 give 300, while
        /// debit 500 and credit 700 give -200.
        /// </summary>
        public virtual decimal LocalBalance => LocalDebit - LocalCredit;
        /// <summary>
        /// At most one of the next two properties is non-zero. With debit 500 and credit 700,
        /// LocalBalanceDebit is 0 and LocalBalanceCredit is 200, and both are 0 when the totals are
        /// equal.
        /// </summary>
        public virtual decimal LocalBalanceDebit => LocalDebit > LocalCredit ? LocalDebit - LocalCredit : 0;
        public virtual decimal LocalBalanceCredit => LocalCredit > LocalDebit ? LocalCredit - LocalDebit : 0;


        public virtual decimal MainBalance => MainDebit - MainCredit;
        /// <summary>
        /// Budget 1000 with LocalBalance 300 leaves 700. A credit balance makes LocalBalance
        /// negative and so raises Remained above Budget.
        /// </summary>
        public virtual decimal Remained => Budget - LocalBalance;
        public virtual string Note { get; set; } = default!;

        public virtual decimal OpeningCredit { get; set; } = default!;
        public virtual decimal OpeningDebit { get; set; } = default!;


        /// <summary>
        /// Both lists start empty, so a new account can take child rows before it is saved.
        /// </summary>
        public virtual IList<Data.VO.Accounts.AccountSubVO> AccountSubAllocations { get; set; } = [];
        public virtual IList<AccountAllowedCostCenterVO> AllowedCostCenters { get; set; } = [];

        public virtual AccountFinalVO AccountFinal { get; set; } = default!;
        public virtual Data.VO.Accounts.AccountVO Parent { get; set; } = default!;
        public virtual Data.VO.Commons.BranchVO Branch { get; set; } = default!;
        /// <summary>
        /// AccountMap persists the AccountType, CashFlow and Type fields, so renaming or
        /// renumbering members of those enums changes how existing rows are read back.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum AccountSelectKinds
        {
            [DescriptionResourceKey("Account")] Account = 0,
            [DescriptionResourceKey("CustomerSupplierVO_Customer")] Customer = 1,
            [DescriptionResourceKey("CustomerSupplierVO_Supplier")] Supplier = 2
        }
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum AccountTypes
        {
            [DescriptionResourceKey("AccountVO_AccountTypes_Income")] Income = 0,
            [DescriptionResourceKey("AccountVO_AccountTypes_Expense")] Expense = 1,
            [DescriptionResourceKey("AccountVO_AccountTypes_FixedAssest")] FixedAssest = 2,
            [DescriptionResourceKey("AccountVO_AccountTypes_Bank")] Bank = 3,
            [DescriptionResourceKey("AccountVO_AccountTypes_Loan")] Loan = 4,
            [DescriptionResourceKey("AccountVO_AccountTypes_CreditCard")] CreditCard = 5,
            [DescriptionResourceKey("AccountVO_AccountTypes_Equity")] Equity = 6,
            [DescriptionResourceKey("AccountVO_AccountTypes_AccountsReceivable")] AccountsReceivable = 7,
            [DescriptionResourceKey("AccountVO_AccountTypes_OtherCurrentAssest")] OtherCurrentAssest = 8,
            [DescriptionResourceKey("AccountVO_AccountTypes_OtherAssest")] OtherAssest = 9,
            [DescriptionResourceKey("AccountVO_AccountTypes_AccountsPayable")] AccountsPayable = 10,
            [DescriptionResourceKey("AccountVO_AccountTypes_OtherCurrentLiability")] OtherCurrentLiability = 11,
            [DescriptionResourceKey("AccountVO_AccountTypes_LongTermLiability")] LongTermLiability = 12,
            [DescriptionResourceKey("AccountVO_AccountTypes_CostofGoodsSold")] CostofGoodsSold = 13,
            [DescriptionResourceKey("AccountVO_AccountTypes_OtherIncome")] OtherIncome = 14,
            [DescriptionResourceKey("AccountVO_AccountTypes_OtherExpense")] OtherExpense = 15
        }
          

        

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum CashFlows
        {
            [DescriptionResourceKey("AccountVO_CashFlows_None")] None = 0,
            [DescriptionResourceKey("AccountVO_CashFlows_Operating")] Operating = 1,
            [DescriptionResourceKey("AccountVO_CashFlows_Investing")] Investing = 2,
            [DescriptionResourceKey("AccountVO_CashFlows_Financing")] Financing = 3
        }
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum NodeTypes
        {
            [DescriptionResourceKey("AccountVO_NodeTypes_Sub")] Sub = 0,
            [DescriptionResourceKey("AccountVO_NodeTypes_Main")] Main = 1
        }
    }

    public class AccountMap : EntityWithNameMapping<AccountVO>
    {

        public AccountMap()
        {
            // A non-strict read-write second-level cache takes no locks, so it may briefly serve
            // stale data after a concurrent update.
            Cache.NonStrictReadWrite();
            // The schema enforces unique Code values through this named unique key.
            Map(e => e.Code).UniqueKey("AccountVO_Code");

            Map(e => e.AccountCode);
            Map(x => x.Budget);

            Map(x => x.Type);
            Map(x => x.AccountLevel);
            Map(x => x.AccountType);
            Map(x => x.CashFlow);
            Map(x => x.Note);
            Map(x => x.IsAccountAllocation);
            Map(x => x.IsCostCenterMandatory);

            Map(x => x.OpeningCredit);
            Map(x => x.OpeningDebit);

            // Parent loads lazily, and the index supports lookups of an account's children.
            References(x => x.Parent, "Parent").Index("AccountParent").Cascade.None().LazyLoad();
            References(x => x.AccountFinal, "AccountFinal").Cascade.None();
            // Join fetching lets Branch load in the same SQL statement as the account when
            // NHibernate honors the fetch mode.
            References(x => x.Branch, "Branch").Cascade.None().LazyLoad().Fetch.Join();

            // Because the collection is inverse, each child row's own reference writes the
            // AccountMain key, so adding to the list alone does not link it. Being extra lazy,
            // Count and indexed access can query the database without loading every row. Rows load
            // ordered by ItemSequence, 25 at a time.
            HasMany(e => e.AccountSubAllocations).KeyColumn("AccountMain").ExtraLazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().OrderBy("ItemSequence").BatchSize(25);
            // The key column "Account" is the column that AccountAllowedCostCenterMap references,
            // so each link row must have its Account set before it is saved.
            HasMany(e => e.AllowedCostCenters).KeyColumn("Account").ExtraLazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().OrderBy("ItemSequence").BatchSize(25);

        }
    }
}
