/*
 * Maps the customer and supplier entity to its table with Fluent NHibernate, as plain columns,
 * references to other entities and five child lists. References use Cascade.None except Account
 * and TenantUser, so saving a customer also saves those two. Parent, classification, bank, taxes
 * and the other references must already be persisted. The child lists are inverse and cascade
 * every change, so they live and die with the customer.
 */
using Data.Mapping;

namespace Data.VO.Accounts
{
    public class CustomerSupplierMap : EntityWithNameAndUserEditedCreatedDateMapping<CustomerSupplierVO>
    {
        public CustomerSupplierMap()
        {
            // Non-strict read-write second-level caching updates cached customers without locks,
            // so another session may briefly read a stale copy after an edit.
            Cache.NonStrictReadWrite();
            // A named index on Code lets lookups by code avoid a table scan.
            Map(e => e.Code).Index("CustomerSupplierVO_Code");
            Map(e => e.Number);
            Map(e => e.Gender);
            Map(e => e.IdNumber);
            Map(e => e.IDExpiry);
            Map(e => e.CardNumber);
            Map(e => e.CardExpiryDate);
            Map(e => e.CardIssueDate);
            Map(e => e.MaritalStatus);
            Map(e => e.TaxNumber);
            Map(e => e.DateOfBirth);
            Map(e => e.IsActive);
            Map(e => e.Kind);
            Map(e => e.NodeType);
            Map(e => e.AddAcountByDefault);
            Map(e => e.PricePolicy);
            Map(e => e.SpecialPriceNotDefinedPolicy);
            Map(e => e.Note);
            Map(e => e.IsCompany);
            Map(e => e.IsToTransfer);
            Map(e => e.CreditLimit);
            Map(e => e.SalesREP);
            Map(e => e.IBAN);
            Map(e => e.CreditDays);
            Map(e => e.LandPhone);
            Map(e => e.CellPhone);
            // Length int.MaxValue makes the schema use an unbounded binary column, so pictures of
            // any size fit.
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.Fax);
            Map(e => e.Email);
            Map(e => e.WebSite);
            Map(e => e.HomeAdrees);
            Map(e => e.WorkAdrees);
            Map(e => e.PostCode);
            Map(e => e.ResidencyNumber);
            Map(e => e.ResidencyType);
            Map(e => e.SponsorName);
            Map(e => e.SponsorNumber);
            Map(e => e.SponsorType);
            Map(e => e.ResidencyExpiryDate);
            Map(e => e.DiscountCardNumber);
            Map(e => e.DiscountCardExpiryDate);
            Map(e => e.OpeningBalance);
            Map(e => e.IsLead);
            References(e => e.Parent, "Parent").Cascade.None();
            References(e => e.Classification, "Classification").Cascade.None();
            // Saving a customer saves the account made for it.
            References(e => e.Account, "Account").Cascade.SaveUpdate();
            References(e => e.Discount, "Discount").Cascade.None();
            References(e => e.Bank, "Bank").Cascade.None();
            References(e => e.Nationality, "Nationality").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            // Like Account, the tenant user is saved or updated together with the customer.
            References(e => e.TenantUser, "TenantUser").Cascade.SaveUpdate();
            References(e => e.SaleTax, "SaleTax").Cascade.None();
            References(e => e.PurchaseTax, "PurchaseTax").Cascade.None();
            // The rows of these lists refer back to the customer through a CustomerSupplier column.
            HasMany(e => e.CustomerSupplierItemPrices).KeyColumn("CustomerSupplier").Inverse().Cascade.AllDeleteOrphan().BatchSize(25);
            // Inverse means each child row's own CustomerSupplier reference writes the key column.
            // A row added to one of these lists must point back to the customer, or its key column
            // is not filled. AllDeleteOrphan deletes a row removed from its list, and deletes all
            // the rows when the customer is deleted. BatchSize 25 loads a list for up to 25
            // customers in one query.
            HasMany(e => e.ContactList).KeyColumn("CustomerSupplier").Inverse().Cascade.AllDeleteOrphan().BatchSize(25);
            HasMany(e => e.Documents).KeyColumn("CustomerSupplier").Inverse().Cascade.AllDeleteOrphan().BatchSize(25);
            HasMany(e => e.Representatives).KeyColumn("CustomerSupplier").Inverse().Cascade.AllDeleteOrphan().BatchSize(25);
            HasMany(e => e.CardLogList).KeyColumn("CustomerSupplier").Inverse().Cascade.AllDeleteOrphan().BatchSize(25);
        }
    }
}
