/*
 * Describes one customer or supplier as an audited NHibernate entity, covering identity and
 * residency details, contacts, pricing and credit settings, tax and bank links, and child lists of
 * item prices, contacts, documents, representatives and card logs. SumLocalDebit and
 * SumLocalCredit load both account totals together through TeacherDAO the first time either is
 * read while both cached sums are still zero, then reuse them. SumBalance subtracts one total from
 * the other. The enums declared here carry resource keys for their display text.
 */
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using static Data.VO.Accounts.AccountVO;

namespace Data.VO.Accounts
{
    /// <summary>
    /// With the default target mode, Envers expects referenced entities to be audited as well,
    /// unlike CustomerSupplierItemPricesVO.
    /// </summary>
    [Audited]
    public class CustomerSupplierVO : AppBaseEntity
    {


        #region constructors
        public CustomerSupplierVO()
        {
        }
        #endregion

        #region public methods
        /// <summary>
        /// Customer and Supplier are 0 and 1, and None takes 2 by position.
        /// </summary>
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("CustomerSupplierVO_Customer")]
            Customer = 0,
            [DescriptionResourceKey("CustomerSupplierVO_Supplier")]
            Supplier = 1,
            // A lookup filter: customers and suppliers alike.
            None
        }
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum NodeTypes
        {
            [DescriptionResourceKey("AccountVO_NodeTypes_Sub")]
            Sub = 0,
            [DescriptionResourceKey("AccountVO_NodeTypes_Main")]
            Main = 1
        }
        /// <summary>
        /// Values are explicit and skip 3, so Days60 is 4 and Days90 is 5, and a cast from 3 gives
        /// a value with no name or resource key. None reuses the price-policy None key for its
        /// text.
        /// </summary>
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum CreditTerms
        {
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_None")]
            None = 0,

            [DescriptionResourceKey("CustomerSupplierVO_CreditTerms_Days30")]
            Days30 = 1,
            [DescriptionResourceKey("CustomerSupplierVO_CreditTerms_Days45")]
            Days45 = 2,
            [DescriptionResourceKey("CustomerSupplierVO_CreditTerms_Days60")]
            Days60 = 4,
            [DescriptionResourceKey("CustomerSupplierVO_CreditTerms_Days90")]
            Days90 = 5

        }

        /// <summary>
        /// Several members borrow keys from item, invoice and settings resources, so their display
        /// text follows those entries; LatestPrice is shown through a key named for the latest sale
        /// price.
        /// </summary>
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum PricePolicies
        {
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_None")]
            None = 0,
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_FromItemCard")]
            FromItemCard = 1,
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_LatestSalePrice")]
            LatestPrice = 2,
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_SpecialSalePrice")]
            SpecialPrice = 3,
            [DescriptionResourceKey("InvoiceSettingsVO_ProfitCalculationPolicies_CostPrice")]
            CostPrice = 4,
            [DescriptionResourceKey("InvoiceVO_Kinds_Sale")]
            SalePrice = 5,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_WholesalePrice")]
            WholesalePrice = 6,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_WholesalePriceHalf")]
            WholesalePriceHalf = 7,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_LastEntryPrice")]
            LastEntryPrice = 8,
            [DescriptionResourceKey("InvoiceSettingsVO_StockPolicies_Average")]
            Average = 9,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_PurchasePrice")]
            PurchasePrice = 10
        }
        /// <summary>
        /// Numbered independently of PricePolicies: FromItemCard is 0 here but 1 there, so
        /// converting between the two enums by number gives the wrong member.
        /// </summary>
        [DescriptionResourceClass(typeof(Data.VO.Resources.LocalResources))]
        public enum SpecialPriceNotDefinedPolicies
        {
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_FromItemCard")]
            FromItemCard = 0,
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_LatestSalePrice")]
            LatestPrice = 1
        }

        /// <summary>
        /// Treats both cached sums being zero as not yet loaded. In that case it asks
        /// TeacherDAO.GetCustomerSupplyAccountBalance to fill credit and debit by reference, in
        /// that order, and then returns the debit. A party whose real totals are both zero triggers
        /// the query on every read.
        /// </summary>
        public virtual decimal GetSumLocalDebitAsync()
        {
            if (_sumLocalDebit == 0 && _sumLocalCredit == 0)
            {
                new Data.DAO.Accounts.TeacherDAO().GetCustomerSupplyAccountBalance(this, ref _sumLocalCredit, ref _sumLocalDebit);
            }
            return _sumLocalDebit;
        }
        /// <summary>
        /// Uses the same check as the debit method, so whichever is called first loads both sums
        /// and the other then returns without a query.
        /// </summary>
        public virtual decimal GetSumLocalCreditAsync()
        {
            if (_sumLocalDebit == 0 && _sumLocalCredit == 0)
            {
                new Data.DAO.Accounts.TeacherDAO().GetCustomerSupplyAccountBalance(this, ref _sumLocalCredit, ref _sumLocalDebit);
            }
            return _sumLocalCredit;
        }
        #endregion

        #region public properties

        public virtual string Code { get; set; }
        /// <summary>
        /// Code - Name
        /// </summary>
        public virtual string CodeName
        {
            // Concatenation treats a null as empty, so Code "C5" with Name "Store" gives "C5,
            // Store".
            get => Code + ", " + Name;
        }

        public virtual int Number { get; set; }

        /// <summary>
        /// Gender and MaritalStatus reuse the employee enums, so their members and texts come from
        /// EmployeeVO.
        /// </summary>
        public virtual EmployeeVO.Genders Gender { get; set; }

        /// <summary>
        /// Identity Card Number
        /// </summary>
        public virtual string IdNumber { get; set; }

        /// <summary>
        /// Nullable, so a party can have no ID expiry, whereas the card dates below are kept as
        /// free text.
        /// </summary>
        public virtual DateTime? IDExpiry { get; set; }

        public virtual string CardNumber { get; set; }
        public virtual string CardExpiryDate { get; set; }
        public virtual string CardIssueDate { get; set; }
        public virtual EmployeeVO.MaritalStatuses MaritalStatus { get; set; }
        /// <summary>
        /// Tax Card Number
        /// </summary>
        public virtual string TaxNumber { get; set; }

        /// <summary>
        /// Date Of Birth
        /// </summary>
        private DateTime _dateOfBirth = DateTime.Now;
        /// <summary>
        /// Returns the construction time from its backing field until a value is assigned.
        /// </summary>
        public virtual DateTime DateOfBirth
        {
            get
            {
                return _dateOfBirth;
            }
            set
            {
                _dateOfBirth = value;
            }
        }

        /// <summary>
        /// Starts true on new instances, and a loaded row replaces it.
        /// </summary>
        public virtual bool IsActive { get; set; } = true;

        /// <summary>
        /// Customer Or Supplier
        /// </summary>
        public virtual Kinds Kind { get; set; }

        /// <summary>
        /// Main Or Subsidiary
        /// </summary>
        public virtual NodeTypes NodeType { get; set; }

        /// <summary>
        /// Parent
        /// </summary>
        public virtual CustomerSupplierVO Parent { get; set; }
        /// <summary>
        /// Classification
        /// </summary>
        public virtual ClassificationVO Classification { get; set; }

        /// <summary>
        /// Account
        /// </summary>
        public virtual AccountVO Account { get; set; }
        /// <summary>
        /// Add acount by default
        /// </summary>
        public virtual bool AddAcountByDefault { get; set; }

        public virtual PricePolicies PricePolicy { get; set; }

        public virtual SpecialPriceNotDefinedPolicies SpecialPriceNotDefinedPolicy { get; set; }
        /// <summary>
        /// Note
        /// </summary>
        public virtual string Note { get; set; }

        public virtual bool IsCompany { get; set; }
        /// <summary>
        /// حوالة
        /// </summary>
        public virtual bool IsToTransfer { get; set; }

        public virtual decimal CreditLimit { get; set; }

        public virtual string SalesREP { get; set; }

        public virtual string IBAN { get; set; }

        public virtual int CreditDays { get; set; }

        /// <summary>
        /// Land Phone
        /// </summary>
        public virtual string LandPhone { get; set; }

        /// <summary>
        /// Cell Phone
        /// </summary>
        public virtual string CellPhone { get; set; }

        /// <summary>
        /// Photo
        /// </summary>
        public virtual byte[] Photo { get; set; }

        /// <summary>
        /// Fax
        /// </summary>
        public virtual string Fax { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public virtual string Email { get; set; }

        /// <summary>
        /// web Site
        /// </summary>
        public virtual string WebSite { get; set; }

        /// <summary>
        /// Home Adrees
        /// </summary>
        public virtual string HomeAdrees { get; set; }

        /// <summary>
        /// Work Adrees
        /// </summary>
        public virtual string WorkAdrees { get; set; }

        /// <summary>
        ///الرمز البريدي
        /// </summary>
        public virtual string PostCode { get; set; }

        /// <summary>
        /// Residency Number
        /// </summary>
        public virtual string ResidencyNumber { get; set; }

        /// <summary>
        /// Residency Type
        /// </summary>
        public virtual string ResidencyType { get; set; }

        /// <summary>
        /// Sponsor Name
        /// </summary>
        public virtual string SponsorName { get; set; }

        /// <summary>
        /// Sponsor Number
        /// </summary>
        public virtual string SponsorNumber { get; set; }

        /// <summary>
        /// Sponsor Type
        /// </summary>
        public virtual string SponsorType { get; set; }

        /// <summary>
        /// Residency Expiry Date
        /// </summary>
        public virtual DateTime ResidencyExpiryDate { get; set; } = DateTime.Now;

        /// <summary>
        /// الخصم
        /// </summary>
        public virtual DiscountVO Discount { get; set; }
        /// <summary>
        /// Discount Card Number
        /// </summary>
        public virtual string DiscountCardNumber { get; set; }

        /// <summary>
        /// Discount Card Expiry Date
        /// </summary>
        public virtual DateTime? DiscountCardExpiryDate { get; set; } = DateTime.Now.AddYears(1);



        public virtual decimal OpeningBalance { get; set; }

        /// <summary>
        /// Cached debit total; zero counts as not yet loaded, both in the getter and in
        /// GetSumLocalDebitAsync.
        /// </summary>
        private decimal _sumLocalDebit;
        public virtual decimal SumLocalDebit
        {
            // The getter writes the fetched value back to the field, so after the first load it
            // returns the cached total. Assigning a nonzero value through the setter stops the
            // lazy query for both sums.
            get => _sumLocalDebit = GetSumLocalDebitAsync();
            set
            {
                _sumLocalDebit = value;
            }
        }

        private decimal _sumLocalCredit;
        public virtual decimal SumLocalCredit
        {
            // Follows the same pattern as SumLocalDebit, and setting both sums back to 0 makes the
            // next read query again.
            get => _sumLocalCredit = GetSumLocalCreditAsync();
            set => _sumLocalCredit = value;
        }
        public virtual decimal SumBalance
        {
            // Debit minus credit, so debit 500 and credit 200 give a balance of 300, and a party
            // with more credit goes negative. Reading it can trigger the balance load.
            get { return SumLocalDebit - SumLocalCredit; }
        }

        /// <summary>
        /// العقد
        /// </summary>
        public virtual Guid LeaseId { get; set; }
        /// <summary>
        /// اسم العقار
        /// </summary>
        public virtual string RealEstateName { get; set; }
        /// <summary>
        /// وحدة العقار
        /// </summary>
        public virtual string RealEstateUnit { get; set; }


        public virtual string RepresentativeListNames
        {
            get
            {
                // Representatives has no initializer and may be null, and an empty list also
                // yields an empty string. Each entry's Representative must be non-null for the
                // join.
                if (Representatives != null && Representatives.Count > 0)
                {
                    // Names are joined in list order with ", ", so two representatives give
                    // "first, second".
                    return string.Join(", ", Representatives?.Select(r => r.Representative.Name) ?? Enumerable.Empty<string>());
                }
                return "";
            }
        }
        /// <summary>
        /// هل هو عميل مرتقب
        /// </summary>
        public virtual CommonVO.ToggleOption IsLead { get; set; }

        /// <summary>
        /// Unlike ContactList, Documents and CardLogList, this list and Representatives start null
        /// on a new instance, so callers must create them before adding entries.
        /// </summary>
        public virtual IList<CustomerSupplierItemPricesVO> CustomerSupplierItemPrices { get; set; }

        public virtual IList<ContactVO> ContactList { get; set; } = new List<ContactVO>();
        public virtual IList<HR.HRCommon.DocumentVO> Documents { get; set; }= new List<HR.HRCommon.DocumentVO>();
        public virtual IList<VO.Accounts.Representative.CustomerSupplierRepresentativeVO> Representatives { get; set; }
        public virtual IList<CRM.CardLogVO> CardLogList { get; set; } = new List<CRM.CardLogVO>();
        public virtual BankVO Bank { get; set; }
        public virtual NationalityVO Nationality { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual Online.OnlineUserVO TenantUser { get; set; }
        public virtual TaxVO SaleTax { get; set; }
        public virtual TaxVO PurchaseTax { get; set; }
        #endregion
    }
}
