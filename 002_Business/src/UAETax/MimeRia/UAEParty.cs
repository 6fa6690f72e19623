/*
 * Describes one invoice party, either supplier or customer, by a name in two languages, VAT
 * number, postal address parts and contact details; Country defaults to "AE" when not set.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAEParty : IUAEParty
    {
        public string Name { get; set; }
        public string NameArabic { get; set; }
        public string VatNumber { get; set; }   // TRN
        public string Address { get; set; }
        public string BuildingNumber { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; } = "AE";
        public string Email { get; set; }
        public string Phone { get; set; }
    }

}
