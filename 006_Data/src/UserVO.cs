using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Data
{
    /// <summary>A user of the program: login name, encrypted password, type, branch and cash accounts.</summary>
    public class UserVO : AppBaseEntityWithCode
    {
        public enum UserTypes
        {
            Admin,
            Administrator,
            SuperAdmin,
            System_Admin,
            AdminLogin,
            Supervisor,
            Manager
        }

        public virtual string UserName { get; set; }
        public virtual string PasswordEncrypt { get; set; }
        public virtual UserTypes UserType { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO CashSale { get; set; }
        public virtual AccountVO CashShortage { get; set; }
        public virtual bool IsPost { get; set; }
        public virtual byte[] Fingerprint { get; set; }
    }

    public class UserMap : EntityWithNameAndUserEditedCreatedDateMapping<UserVO>
    {
        public UserMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.UserName);
            Map(e => e.PasswordEncrypt);
            Map(e => e.UserType);
            Map(e => e.IsPost);
            Map(e => e.Fingerprint).Length(int.MaxValue);
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.CashSale, "CashSale").Cascade.None();
            References(e => e.CashShortage, "CashShortage").Cascade.None();
        }
    }
}
