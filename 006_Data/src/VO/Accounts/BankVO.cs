using Data.Mapping;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A bank; a visa bank must be linked to the account its card payments go to.
    /// </summary>
    [Audited]
    public class BankVO : AppBaseEntityWithCode
    {
        public virtual string Note { get; set; }
        public virtual bool IsVisaAccount { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual BranchVO Branch { get; set; }
    }

    public class BankMap : EntityWithNameMapping<BankVO>
    {
        public BankMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.IsVisaAccount);
            References(e => e.Account, "Account").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
        }
    }
}
