using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A share, in percent, of a main account that is allocated to a sub account.
    /// </summary>
    [Audited]
    public class AccountSubVO : AppBaseEntity
    {
        public virtual byte ItemSequence { get; set; }
        public virtual decimal Percentage { get; set; }
        public virtual AccountVO AccountMain { get; set; }
        public virtual AccountVO AccountSub { get; set; }
    }

    public class AccountSubMap : EntityWithIdMapping<AccountSubVO>
    {
        public AccountSubMap()
        {
            Map(e => e.ItemSequence);
            Map(e => e.Percentage).Precision(19).Scale(5);
            References(e => e.AccountMain, "AccountMain").Cascade.None();
            References(e => e.AccountSub, "AccountSub").Cascade.None().Not.LazyLoad();
        }
    }
}
