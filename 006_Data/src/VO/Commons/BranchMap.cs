/*
 * Maps the branch entity: code, number, logo image, tax and e-invoicing settings, pharmacy
 * integration settings and client credentials are plain columns. The contact is the only
 * reference.
 */
using Data.Mapping;

namespace Data.VO.Commons
{
    public class BranchMap : EntityWithNameAndUserEditedCreatedDateMapping<BranchVO>
    {
        public BranchMap()
        {
            Map(e => e.Code);
            // Cascade.All saves, updates and deletes the contact together with the branch, so a
            // contact must not be shared with another branch that still uses it.
            References(e => e.Contact, "Contact").Cascade.All();
            Map(e => e.Number);
            // Length(int.MaxValue) sizes the column for large image data instead of the default
            // column length.
            Map(e => e.ImageIco).Length(int.MaxValue);
            Map(e => e.HeaderFull);
            Map(e => e.TaxNumber);
            Map(e => e.TaxAgent);
            Map(e => e.TaxAgentNumber);
            Map(e => e.IsBranchEnabled);
            Map(e => e.InvoicePortalType);
            Map(e => e.Category);
            Map(e => e.DevelopProviderName);
            Map(e => e.DevelopGUID);
            Map(e => e.DevelopVersionNumber);
            Map(e => e.Type);
            Map(e => e.PharamcyUserName);
            Map(e => e.PharamcyPassword);
            Map(e => e.PharamcyGLN);
            Map(e => e.PharamcyAutoPost);
            Map(e => e.PharmacyIntegrationEnable);
            Map(e => e.PharamcyCodeReadFrom);
            Map(e => e.ZatcaEnable);
            Map(e => e.CertificateContent);
            Map(e => e.PrivateKey);
            Map(e => e.ZatcaLink);
            Map(e => e.BinarySecurityToken);
            Map(e => e.Secret);
            Map(e => e.EInvoicePath);
            Map(e => e.NameEnglish);
            Map(e => e.Address);
            Map(e => e.VatRegNo);
            Map(e => e.UnitNameEnglish);
            Map(e => e.Otp);
            Map(e => e.clientId);
            Map(e => e.ClientSecret);
            Map(e => e.ClientUUID);
            Map(e => e.Provider);
        }
    }

}
