/*
 * Defines the user entity and its Fluent map. UserMap inherits the id, the two names, UserEdited
 * and CreatedDate, and adds every other stored column. The plain Password has no mapping, so only
 * PasswordEncrypt reaches the database. The permission and follow-up lists are owned by the user:
 * they are saved and deleted with it, and a child removed from a list is deleted.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Online;
using Data.VO.Store;
using Data.VO.UserAccess;

namespace Data
{
    /// <summary>A user of the program: login name, encrypted password, type, branch and cash accounts.</summary>
    public class UserVO : AppBaseEntityWithCode
    {
        /// <summary>
        /// The map stores this enum as a column, so renaming or reordering its members can change
        /// how rows already stored read back.
        /// </summary>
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

        public enum UserInterfaces
        {
            Standard,
            Touch
        }

        public virtual string UserName { get; set; }
        public virtual string PasswordEncrypt { get; set; }
        public virtual UserTypes UserType { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO CashSale { get; set; }
        public virtual AccountVO CashShortage { get; set; }
        public virtual bool IsPost { get; set; }
        /// <summary>
        /// Mapped with an unlimited length so that the whole fingerprint template fits in one
        /// binary column.
        /// </summary>
        public virtual byte[] Fingerprint { get; set; }
        /// <summary>The plain password while it is edited; only PasswordEncrypt is stored.</summary>
        public virtual string Password { get; set; }
        public virtual string Email { get; set; }
        public virtual string CellPhone { get; set; }
        public virtual decimal MaxDiscount { get; set; }
        public virtual bool IsTouchUIMode { get; set; }
        public virtual UserInterfaces UserInterface { get; set; }
        public virtual string SkinName { get; set; }
        public virtual bool ReportDesignLock { get; set; }
        public virtual bool PrintDesignLock { get; set; }
        public virtual bool QuantityLock { get; set; }
        public virtual bool ItemPriceLock { get; set; }
        public virtual bool UnlockCustomerLimit { get; set; }
        public virtual string FilesPath { get; set; }
        public virtual string TemplateFilePath { get; set; }
        public virtual AccountVO AccountReceiptCashBox { get; set; }
        public virtual AccountVO AccountPaymentCashBox { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual OnlineUserVO OnlineUser { get; set; }
        /// <summary>
        /// Each list starts empty, so a new user can have children added before the first save
        /// without a null check.
        /// </summary>
        public virtual IList<UserMenuVO> UserMenu { get; set; } = new List<UserMenuVO>();
        public virtual IList<UserFormTabVO> UserFormTabs { get; set; } = new List<UserFormTabVO>();
        public virtual IList<UserRealEsateVO> UserRealEsates { get; set; } = new List<UserRealEsateVO>();
        public virtual IList<UserItemGroupVO> UserItemGroups { get; set; } = new List<UserItemGroupVO>();
        public virtual IList<FollowupUserVO> FollowupUsers { get; set; } = new List<FollowupUserVO>();
        public virtual IList<UserAccountVO> HiddenAccounts { get; set; } = new List<UserAccountVO>();
    }

    public class UserMap : EntityWithNameAndUserEditedCreatedDateMapping<UserVO>
    {
        public UserMap()
        {
            // Code and Number come from the base entity class, which the name mapping does not
            // cover, so they are mapped here.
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
            Map(e => e.Email);
            Map(e => e.CellPhone);
            Map(e => e.MaxDiscount);
            Map(e => e.IsTouchUIMode);
            Map(e => e.UserInterface);
            Map(e => e.SkinName);
            Map(e => e.ReportDesignLock);
            Map(e => e.PrintDesignLock);
            Map(e => e.QuantityLock);
            Map(e => e.ItemPriceLock);
            Map(e => e.UnlockCustomerLimit);
            Map(e => e.FilesPath);
            Map(e => e.TemplateFilePath);
            References(e => e.AccountReceiptCashBox, "AccountReceiptCashBox").Cascade.None();
            References(e => e.AccountPaymentCashBox, "AccountPaymentCashBox").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
            // Unlike the other references, this one cascades everything: saving or deleting the
            // user also saves or deletes its online user.
            References(e => e.OnlineUser, "OnlineUser").Cascade.All();
            // Inverse means the child's own reference writes the key column, so a child must point
            // back to the user. AllDeleteOrphan deletes a child once it is removed from the list.
            // UserMenu and HiddenAccounts each use a UserCurrent column in their own tables.
            HasMany(e => e.UserMenu).KeyColumn("UserCurrent").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.UserFormTabs).KeyColumn("UserForm").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.UserRealEsates).KeyColumn("UserRealEstate").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.UserItemGroups).KeyColumn("UserGroup").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.FollowupUsers).KeyColumn("OwnerUser").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.HiddenAccounts).KeyColumn("UserCurrent").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
