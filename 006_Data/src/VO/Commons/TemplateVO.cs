/*
 * Defines an audited, persisted template record with a code, number, kind, account node type and
 * email body. A template may point to a parent template, which lets templates form a tree, and may
 * be tied to a branch and an order property. TemplateMap maps these fields and sets how each
 * reference loads, with none of them cascading.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Resources;
using Data.VO.Store;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Linq.Expressions;

namespace Data.VO.Commons;

[Audited]
public class TemplateVO : AppBaseEntity
{
    public virtual string Code { get; set; }
    public virtual int Number { get; set; }
    public virtual Kinds Kind { get; set; }
    public virtual AccountVO.NodeTypes NodeType { get; set; }
    public virtual String EmailBody { get; set; }

    /// <summary>
    /// Points to another TemplateVO, so templates can nest under a parent. A null value marks a
    /// top-level template.
    /// </summary>
    public virtual TemplateVO Parent { get; set; }
    public virtual BranchVO Branch { get; set; }
    public virtual OrderPropertiesVO OrderProperty { get; set; }
    #region enums           
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum Kinds
    {
        [DescriptionResourceKey("TemplateVO_Kinds_All")]
        All,
        [DescriptionResourceKey("TemplateVO_Kinds_AllVouchers")]
        AllVouchers,
        [DescriptionResourceKey("TemplateVO_Kinds_EntryVoucher")]
        EntryVoucher,
        [DescriptionResourceKey("TemplateVO_Kinds_PaymentVoucher")]
        PaymentVoucher,
        [DescriptionResourceKey("TemplateVO_Kinds_ReceiptVoucher")]
        ReceiptVoucher,
        [DescriptionResourceKey("TemplateVO_Kinds_InvoicesNote")]
        InvoicesNote,
        [DescriptionResourceKey("TemplateVO_Kinds_OrdersNote")]
        OrdersNote,
        [DescriptionResourceKey("TemplateVO_Kinds_ContractConditionNote")]
        ContractConditionNote,           
        [DescriptionResourceKey("TemplateVO_Kinds_MaintenanceRequestNote")]
        MaintenanceRequestNote,
        [DescriptionResourceKey("TemplateVO_Kinds_Floors")]
        Floors,
        /// <summary>
        /// From here on the keys drop the "TemplateVO_Kinds_" prefix used by the earlier members.
        /// </summary>
        [DescriptionResourceKey("WhatsApp")]
        WhatsApp,
        [DescriptionResourceKey("SMSTemplate")]
        SMSTemplate,
        [DescriptionResourceKey("ChequeClassification")]
        ChequeClassification,
        [DescriptionResourceKey("LeaseClassification")]
        LeaseClassification,
        [DescriptionResourceKey("Email")]
        Email
    }         
    #endregion
}
public class TemplateMap : EntityWithNameMapping<TemplateVO>
{
    public TemplateMap()
    {
        Map(e => e.Code);
        Map(x => x.Number);
        Map(x => x.Kind);
        Map(e => e.NodeType);
        // Length int.MaxValue keeps the body from being held to the default string column length,
        // so long email bodies fit.
        Map(e => e.EmailBody).Length(int.MaxValue);
        // Parent loads lazily on first access, while Branch loads eagerly through a separate
        // select. None of the three references cascades, so saving a template leaves the parent,
        // branch and order property untouched.
        References(x => x.Parent, "Parent").Cascade.None().LazyLoad();
        References(e => e.Branch, "Branch").Cascade.None().Not.LazyLoad().Fetch.Select();
        References(e => e.OrderProperty, "OrderProperty").Cascade.None().Not.LazyLoad();
    }
}
