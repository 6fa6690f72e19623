/*
 * Stores a web login and maps it: the user name, indexed for lookup, the encrypted password, the
 * login kind, an on/off log-in switch, the page opened after login, and one reference for each
 * possible person behind it. Model picks among those references by UserKind. The granted web menus
 * are owned child rows, saved and deleted with the login.
 */
using System.Collections.Generic;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.HR;

namespace Data.VO.Online
{
    /// <summary>A web login: a tenant, landlord, employee or management user with the web menus it may open.</summary>
    public class OnlineUserVO : AppBaseEntity
    {
        public enum OnlineUserKind
        {
            None, Management, Employee, Tenant, Landlord, Admin, Customer, Client, External, Public, Regular,
            RealEstateTenant, ServicePersonel, Settings, Doctor, Hospital, Pharmacy, Managemant
        }

        public virtual string UserName { get; set; }
        public virtual string PasswordEncrypt { get; set; }
        /// <summary>The plain password while it is edited; only PasswordEncrypt is stored.</summary>
        public virtual string Password { get; set; }
        /// <summary>
        /// Nullable. A null kind, like Management and every kind but Tenant, Landlord and Employee,
        /// makes Model return Management.
        /// </summary>
        public virtual OnlineUserKind? UserKind { get; set; }
        public virtual CommonVO.ToggleOption EnableLogIn { get; set; }
        public virtual WebMenuVO.PageRoutes? LoginAction { get; set; }
        public virtual CustomerSupplierVO Tenant { get; set; }
        public virtual RepresentativeVO Landlord { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual UserVO Management { get; set; }
        /// <summary>
        /// Starts empty, so menus can be granted before the login is first saved.
        /// </summary>
        public virtual IList<OnlineUserWebMenuVO> OnlineUserWebMenuList { get; set; } = new List<OnlineUserWebMenuVO>();

        /// <summary>The person behind the login, by its kind.</summary>
        public virtual AppBaseEntity Model => UserKind switch
        {
            OnlineUserKind.Tenant => Tenant,
            OnlineUserKind.Landlord => Landlord,
            OnlineUserKind.Employee => Employee,
            _ => Management
        };
    }

    public class OnlineUserMap : EntityWithNameMapping<OnlineUserVO>
    {
        public OnlineUserMap()
        {
            Map(e => e.UserName).Index("OnlineUser_UserName");
            Map(e => e.PasswordEncrypt);
            Map(e => e.UserKind);
            Map(e => e.EnableLogIn);
            Map(e => e.LoginAction);
            References(e => e.Tenant, "Tenant").Cascade.None();
            References(e => e.Landlord, "Landlord").Cascade.None();
            References(e => e.Employee, "Employee").Cascade.None();
            References(e => e.Management, "Management").Cascade.None();
            // Inverse and owned: the key is written from each OnlineUserWebMenuVO's OnlineUser,
            // and removing an entry from the list deletes it.
            HasMany(e => e.OnlineUserWebMenuList).KeyColumn("OnlineUser").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
