/*
 * A supplier or customer: names in two languages, VAT number, postal address parts, country code,
 * email and phone.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEParty
{
    string Name { get; set; }
    string NameArabic { get; set; }
    string VatNumber { get; set; }    // TRN
    string Address { get; set; }
    string BuildingNumber { get; set; }
    string Street { get; set; }
    string City { get; set; }
    string PostalCode { get; set; }
    string Country { get; set; }      // ISO code (e.g., AE)
    string Email { get; set; }
    string Phone { get; set; }
}
