// Stand-in for the Emirates ID card reader: the plug-in that opens the reader's toolkit and the card
// data it returns. No reader is attached to these machines, so reading a card says so; the data
// classes carry the fields the customer, representative and employee screens copy from a card.
namespace AE.EmiratesId.IdCard.DataModels
{
    public class CardPublicData
    {
        public string IdNumber { get; set; }
        public string CardNumber { get; set; }
        public byte[] CardHolderPhoto { get; set; }
        public NonModifiablePublicData NonModifiablePublicData { get; set; }
        public ModifiablePublicData ModifiablePublicData { get; set; }
        public HomeAddress HomeAddress { get; set; }
        public WorkAddress WorkAddress { get; set; }
    }

    public class NonModifiablePublicData
    {
        public string FullNameArabic { get; set; }
        public string FullNameEnglish { get; set; }
        public string Gender { get; set; }
        public string NationalityArabic { get; set; }
        public string NationalityEnglish { get; set; }
        public string DateOfBirth { get; set; }
        public string IssueDate { get; set; }
        public string ExpiryDate { get; set; }
    }

    public class ModifiablePublicData
    {
        public string OccupationTypeArabic { get; set; }
        public string OccupationTypeEnglish { get; set; }
        public string MaritalStatusCode { get; set; }
        public string ResidencyNumber { get; set; }
        public string ResidencyTypeCode { get; set; }
        public string ResidencyExpiryDate { get; set; }
        public string SponsorName { get; set; }
        public string SponsorTypeCode { get; set; }
        public string SponsorUnifiedNumber { get; set; }
    }

    public class HomeAddress
    {
        public string AreaArabic { get; set; }
        public string BuildingNameArabic { get; set; }
        public string StreetArabic { get; set; }
        public string FlatNumber { get; set; }
        public string LandPhoneNumber { get; set; }
        public string MobilePhoneNumber { get; set; }
    }

    public class WorkAddress
    {
        public string BuildingNameArabic { get; set; }
        public string StreetArabic { get; set; }
        public string CityArabic { get; set; }
        public string Email { get; set; }
        public string LandPhoneNumber { get; set; }
        public string PoBox { get; set; }
    }
}

namespace Plugins.IDReaderUAE2
{
    using AE.EmiratesId.IdCard.DataModels;

    public class IDCardReaderV2
    {
        /// <summary>Opens the reader and reads the inserted card's public data.</summary>
        public CardPublicData InitializeToolkit() =>
            throw new InvalidOperationException("No Emirates ID card reader is attached to this machine.");
    }
}
