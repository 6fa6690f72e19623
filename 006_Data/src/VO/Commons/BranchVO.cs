/*
 * Holds a branch or company record as an NHibernate entity, together with its electronic-invoice
 * and pharmacy integration settings. Every property is virtual, which lets NHibernate substitute
 * lazy-loading proxies. Defaults set by property and field initializers apply only to objects
 * built in code; values loaded from the database replace them.
 */
namespace Data.VO.Commons
{
    using Data.VO.Resources;
    using NHibernate.Envers.Configuration.Attributes;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Envers keeps revisions of this entity's own values, while referenced entities such as
    /// Contact are linked without needing audit history of their own.
    /// </summary>
    [Audited(TargetAuditMode = RelationTargetAuditMode.NotAudited)]
    public class BranchVO : AppBaseEntity
    {

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }

        public virtual byte[] ImageIco { get; set; }

        public virtual bool HeaderFull { get; set; }
        public virtual string TaxNumber { get; set; }
        public virtual string TaxAgent { get; set; }
        public virtual string TaxAgentNumber { get; set; }

        public virtual bool IsBranchEnabled { get; set; }

        #region zatca

        /// <summary>
        /// These string defaults describe the electronic-invoice submission and stay until code or
        /// a loaded row assigns other values.
        /// </summary>
        public virtual string InvoicePortalType { get; set; } = "1";
        public virtual string Category { get; set; } = "events";

        public virtual string DevelopProviderName { get; set; } = "RenteLor";
        public virtual string DevelopGUID { get; set; } = "00000000-0000-0000-0000-000000000000";
        public virtual string DevelopVersionNumber { get; set; } = "0.2";

        #endregion
        #region integration

        /// <summary>
        /// Starting with a new ContactVO means Contact is never null on a fresh instance, but the
        /// setter accepts null, so callers reading it after assignment or loading cannot rely on
        /// that.
        /// </summary>
        private ContactVO _contact = new ContactVO();
        public virtual ContactVO Contact
        {
            get
            {
                return _contact;
            }
            set
            {
                _contact = value;
            }
        }
        /// <summary>
        /// An unset Type is Branch, because Branch has the enum's default value of 0.
        /// </summary>
        public virtual Types Type { get; set; }
        /// <summary>
        /// Each member's DescriptionResourceKey names its text inside LocalResources, the class
        /// given here.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Types
        {
            [DescriptionResourceKey("BranchVO_Types_Branch")]
            Branch = 0,
            [DescriptionResourceKey("BranchVO_Types_Company")]
            Company = 1
        }

        public virtual string PharamcyUserName { get; set; }
        public virtual string PharamcyPassword { get; set; }
        public virtual string PharamcyGLN { get; set; }
        public virtual bool PharamcyAutoPost { get; set; }

        public virtual bool PharmacyIntegrationEnable { get; set; }

        public virtual int PharamcyCodeReadFrom { get; set; }

        public virtual bool ZatcaEnable { get; set; }

        public virtual string CertificateContent { get; set; }

        public virtual string PrivateKey { get; set; }

        public virtual string ZatcaLink { get; set; }
        public virtual string BinarySecurityToken { get; set; }


        public virtual string Secret { get; set; }

        public virtual string EInvoicePath { get; set; }

        public virtual string NameEnglish { get; set; }

        public virtual string Address { get; set; }

        public virtual string VatRegNo { get; set; }

        public virtual string UnitNameEnglish { get; set; }

        public virtual string Otp { get; set; }

        public virtual string clientId { get; set; }

        public virtual string ClientSecret { get; set; }


        public virtual string ClientUUID { get; set; }


        /// <summary>
        /// Provider starts as MimeRia, since that member has the enum's default value of 0.
        /// </summary>
        public virtual Providers Provider { get; set; }

        #endregion


        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Providers
        {
            [DescriptionResourceKey("MimeRia")]
            MimeRia = 0
        }


    }
}
