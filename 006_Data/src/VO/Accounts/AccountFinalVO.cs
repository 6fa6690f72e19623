using Data.Mapping;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A final account (balance sheet, income statement...) that accounts close into; the finals
    /// form a tree through Parent.
    /// </summary>
    public class AccountFinalVO : AppBaseEntity
    {
        public enum Kinds
        {
            BalanceSheet = 0,
            IncomeStatement = 1,
            Operation = 2
        }

        public virtual string Code { get; set; }
        public virtual Kinds Kind { get; set; }
        public virtual bool IsDefault { get; set; }
        public virtual AccountFinalVO Parent { get; set; }
    }

    public class AccountFinalMap : EntityWithNameMapping<AccountFinalVO>
    {
        public AccountFinalMap()
        {
            Map(e => e.Code);
            Map(e => e.Kind);
            Map(e => e.IsDefault);
            References(e => e.Parent, "Parent").Cascade.None();
        }
    }
}
