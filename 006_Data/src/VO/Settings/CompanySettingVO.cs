/*
 * Holds one company's settings for mail, SMS, WhatsApp and display options as an audited
 * NHibernate entity, and CompanySettingMap maps each property to its own column. Envers, through
 * the Audited attribute, keeps a revision history of changes to these rows. The nested enums are
 * stored through their properties, and their resource keys give display text from LocalResources,
 * the class named by DescriptionResourceClass.
 */
namespace Data.VO.Settings
{
    using Data.Mapping;
    using Data.VO.Resources;
    using NHibernate.Envers.Configuration.Attributes;
    using System.ComponentModel;
    [Audited]
    public class CompanySettingVO : AppBaseEntity
    {
        public virtual bool IsSewingCompany { get; set; }
        public virtual bool IsAutoTranslater { get; set; }
        public virtual bool DeleteTemplateAfterOpenning { get; set; }
        public virtual string BackgroundImagePath { get; set; }
        public virtual string Email { get; set; }
        public virtual string EmailPassword { get; set; }
        public virtual string Signature { get; set; }
        /// <summary>
        /// These initializers only take effect on objects created with new; when NHibernate loads a
        /// row, it sets each property from the stored column, null included.
        /// </summary>
        public virtual string SmtpHost { get; set; } = "smtp-mail.outlook.com";
        public virtual int Port { get; set; } = 587;
        public virtual string SmsUserName { get; set; } = "sampleuser";
        public virtual string SmsPassword { get; set; }
        public virtual string SmsUrl { get; set; }
        public virtual string SmsApiParameter { get; set; }
        public virtual string SmsSenderName { get; set; } = "Sample Sender";
        public virtual string SmsPhoneNumber { get; set; }
        public virtual string CountryCode { get; set; }
        public virtual int SelectionRowHeight { get; set; }
        public virtual string BrilliantToken { get; set; }
        public virtual string WhatsAppAPIURL { get; set; }
        public virtual SmsUserTypes SmsUserType { get; set; }
        /// <summary>
        /// Display text for each member is looked up by its DescriptionResourceKey in
        /// LocalResources.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SmsUserTypes
        {
            [Description("Admin"), DescriptionResourceKey("UserVO_UserTypes_Admin")]
            Admin = 0,
            [DescriptionResourceKey("UserVO_UserTypes_Supervisor")]
            User = 1

        }
        public virtual SmsLanguages SmsLanguage { get; set; }
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SmsLanguages
        {
            [DescriptionResourceKey("CompanySetting_Arabic")]
            Arabic = 0,
            [DescriptionResourceKey("CompanySetting_English")]
            English = 1
        }

        public virtual SmsProviders SmsProvider { get; set; }
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SmsProviders
        {
            [DescriptionResourceKey("CompanySetting_Waselny")]
            Waselny = 0,
            [DescriptionResourceKey("CompanySetting_JawalSms")]
            JawalSms = 1,
            [DescriptionResourceKey("CompanySetting_Broadnet")]
            Broadnet = 2,
            /// <summary>
            /// None is the only provider with no resource key.
            /// </summary>
            None = 3
        }
    }

    /// <summary>
    /// Unlike the manufacturing maps, this map sets no second-level cache, and it names no columns,
    /// so each column takes its property's name.
    /// </summary>
    public class CompanySettingMap : EntityWithNameAndUserEditedCreatedDateMapping<CompanySettingVO>
    {
        public CompanySettingMap()
        {
            Map(e => e.IsSewingCompany);
            Map(e => e.IsAutoTranslater);
            Map(e => e.DeleteTemplateAfterOpenning);
            // The string columns here set no Length, so NHibernate's default length of 255 applies
            // to each of them.
            Map(e => e.BackgroundImagePath);
            Map(e => e.Email);
            Map(e => e.EmailPassword);
            Map(e => e.Signature);
            Map(e => e.SmtpHost);
            Map(e => e.Port);
            Map(e => e.SmsUserName);
            Map(e => e.SmsPassword);
            Map(e => e.SmsUrl);
            Map(e => e.SmsApiParameter);
            Map(e => e.SmsSenderName);
            Map(e => e.SmsPhoneNumber);
            Map(e => e.CountryCode);
            Map(e => e.SelectionRowHeight);
            Map(e => e.BrilliantToken);
            Map(e => e.WhatsAppAPIURL);
            // The three enum properties are mapped with no explicit type, so their column format
            // follows Fluent NHibernate's enum convention.
            Map(e => e.SmsUserType);
            Map(e => e.SmsLanguage);
            Map(e => e.SmsProvider);
        }
    }

}
