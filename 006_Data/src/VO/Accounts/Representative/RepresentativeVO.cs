using Data.Mapping;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.Online;
using Data.VO.RealEstate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts.Representative
{
    /// <summary>
    /// A person who acts for the company or its customers: a sales representative, a landlord, a
    /// sender or receiver of a maintenance request. Representatives form a tree through Parent.
    /// </summary>
    [Audited]
    public class RepresentativeVO : AppBaseEntityWithCode
    {
        /// <summary>All and None are search values only; All also matches rows without a kind.</summary>
        public enum Kinds
        {
            Representative = 0,
            Owner = 1,
            Customer = 2,
            Individual = 3,
            Employee = 4,
            Sender = 5,
            Receiver = 6,
            None = 98,
            All = 99
        }

        public virtual Kinds Kind { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual string IdNumber { get; set; }
        public virtual EmployeeVO.Genders Gender { get; set; }
        public virtual DateTime? DateOfBirth { get; set; }
        public virtual RepresentativeVO Parent { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual ContactVO Contact { get; set; } = new ContactVO();
        public virtual BankVO Bank { get; set; }
        public virtual NationalityVO Nationality { get; set; }
        public virtual OnlineUserVO LandlordUser { get; set; }
        public virtual CustomerSupplierRepresentativeVO CustomerSupplierRepresentative { get; set; }
        /// <summary>The customer to link on save; the link itself is CustomerSupplierRepresentative.</summary>
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        /// <summary>Filled by RealEstateDAO.GetLandlordRealEstateList, not stored with the representative.</summary>
        public virtual IList<LandlordRealEstateVO> LandlordRealEstateList { get; set; }
    }

    public class RepresentativeMap : EntityWithNameAndUserEditedCreatedDateMapping<RepresentativeVO>
    {
        public RepresentativeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Kind);
            Map(e => e.NodeType);
            Map(e => e.Note);
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.IdNumber);
            Map(e => e.Gender);
            Map(e => e.DateOfBirth);
            References(e => e.Parent, "Parent").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.Contact, "Contact").Cascade.SaveUpdate();
            References(e => e.Bank, "Bank").Cascade.None();
            References(e => e.Nationality, "Nationality").Cascade.None();
            References(e => e.LandlordUser, "LandlordUser").Cascade.SaveUpdate();
            References(e => e.CustomerSupplierRepresentative, "CustomerSupplierRepresentative").Cascade.SaveUpdate();
        }
    }
}
