/*
 * Defines a configurable kind of maintenance contract: its numbering, which tabs and companies
 * screens hide, default debit and credit accounts, branch, cost-center and amortization settings,
 * and the order, request and invoice properties it uses. Order and request numbers are produced by
 * the referenced order-properties entities, which receive this property's Number, so OrderProperty
 * or RequestProperty must be set before calling the generators. The mapping loads most references
 * eagerly and owns the PropertyUsers collection, saving and deleting users together with the
 * property.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using Data.VO.Store;
using Data.VO.UserAccess;
using FluentNHibernate.Mapping;
using System;
using System.Collections.Generic;

namespace Data.VO.Maintenance
{
    public class MaintenanceContractPropertyVO : AppBaseEntity
    {

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual int IsDefault { get; set; }
        public virtual string Note { get; set; }
        public virtual bool HideTabInvoice { get; set; }
        public virtual bool HideTabOrder { get; set; }
        public virtual bool HideTabRequest { get; set; }
        public virtual bool HideTabVoucher { get; set; }
        public virtual bool HideTabMaintenanceKind { get; set; }
        public virtual bool ForceOrder { get; set; }
        public virtual bool HideInsuranceCompany { get; set; }
        public virtual bool HideMaintenanceCompany { get; set; }
        /// <summary>
        /// Raw image bytes; the map gives the column length int.MaxValue so large binary values
        /// fit.
        /// </summary>
        public virtual byte[] ImageIco { get; set; }
        public virtual int IdNumber { get; set; }
        public virtual bool AutoCreateCostCenter { get; set; }
        public virtual CostCenterVO ParentCostCenter { get; set; }
        public virtual Commons.CommonVO.ToggleOption EnableExpenseAndRevenueAllocation { get; set; }

        public virtual AmortizationVO Amortization { get; set; }

        public virtual AccountVO DebitAccount { get; set; }
        public virtual AccountVO CreditAccount { get; set; }

        public virtual BranchVO Branch { get; set; }
        public virtual OrderPropertiesVO RequestProperty { get; set; }

        public virtual OrderPropertiesVO OrderProperty { get; set; }
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }

        public  MaintenanceContractPropertyVO() 
        {
            // Starts PropertyUsers as an empty list so users can be added before the first save;
            // NHibernate puts its own collection in place when loading.
            PropertyUsers = new List<PropertyUserVO>();
        }

        #region methods

        /// <summary>
        /// Passes this property's Number and the caller's generator to
        /// OrderProperty.GenerateOrderNumber, where the two int arguments are decided; a null
        /// OrderProperty throws NullReferenceException.
        /// </summary>
        public virtual void GenerateOrderNumber(Action<int, int> generator)
        {
            OrderProperty.GenerateOrderNumber(Number, generator);
        }

        /// <summary>
        /// Numbers requests with the same order-number routine but through RequestProperty, so
        /// requests and orders follow the same rules with separate settings.
        /// </summary>
        public virtual void GenerateRequestNumber(Action<int, int> generator)
        {
            RequestProperty.GenerateOrderNumber(Number, generator);
        }
        #endregion

        #region Relations

        public virtual IList<PropertyUserVO> PropertyUsers { get; set; }

        #endregion
    }

    public class MaintenanceContractPropertyMap : EntityWithNameMapping<MaintenanceContractPropertyVO>
    {

        public MaintenanceContractPropertyMap()
        {

            Cache.NonStrictReadWrite();

            Map(e => e.Code);

            Map(e => e.Number).Unique();

            Map(e => e.IsDefault);

            Map(e => e.Note);

            Map(e => e.HideTabInvoice);

            Map(e => e.HideTabOrder);

            Map(e => e.HideTabRequest);

            Map(e => e.HideTabVoucher);

            Map(e => e.HideTabMaintenanceKind);

            Map(e => e.ForceOrder);

            Map(e => e.HideInsuranceCompany);

            Map(e => e.HideMaintenanceCompany);

            Map(e => e.ImageIco).Length(int.MaxValue);

            // IdNumber gets a unique key named IdNumber, so two properties cannot share one.
            Map(e => e.IdNumber).UniqueKey("IdNumber");

            Map(e => e.AutoCreateCostCenter);

            References(e => e.ParentCostCenter);

            Map(e => e.EnableExpenseAndRevenueAllocation);

            References(e => e.Amortization, "Amortization").Cascade.Merge().Not.LazyLoad();

            References(e => e.DebitAccount, "DebitAccount").Not.LazyLoad();

            References(e => e.CreditAccount, "CreditAccount").Not.LazyLoad();

            // Branch is explicitly lazy, as are ParentCostCenter and InvoiceProperty by default,
            // while Amortization, both accounts and the request and order properties load with the
            // property.
            References(e => e.Branch, "Branch").Cascade.None().LazyLoad();

            References(e => e.RequestProperty, "RequestProperty").Cascade.None().Not.LazyLoad();

            References(e => e.OrderProperty, "OrderProperty").Cascade.None().Not.LazyLoad();

            References(x => x.InvoiceProperty, "InvoiceProperty").Cascade.None();

            // Inverse means the user rows write the MaintenanceContractProperty key themselves;
            // that key can be neither null nor changed later. AllDeleteOrphan deletes users
            // removed from the list, and BatchSize(25) loads users for up to 25 properties in one
            // query.
            HasMany(e => e.PropertyUsers).KeyColumn("MaintenanceContractProperty").LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25).Fetch.Join();

        }
    }
}
