/*
 * NHibernate mapping for voucher property settings: scalar layout and behaviour options, account
 * and other references, and four child collections keyed by the VoucherProperty column.
 */
using FluentNHibernate.Mapping;
using Data.Mapping;
using System.Data;
using System.Linq;
 
using Data.VO.Accounts;

public class VoucherPropertiesMap : EntityWithNameMapping<VoucherPropertiesVO>
    {

    public VoucherPropertiesMap()
        {
            // Second-level cache entries use non-strict read-write mode.
            Cache.NonStrictReadWrite();

            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.SpecialNumber);
            Map(e => e.BookNumber);
            Map(e => e.Document);

            Map(e => e.Note);
            Map(e => e.VoucherKind);
            Map(e => e.CostCenterKind);
            Map(e => e.IsPost);
            Map(e => e.IsDefault);
            Map(e => e.FormWidth);
            Map(e => e.FormHeight);
            // A length of int.MaxValue lets the icon use the largest column type the dialect
            // offers.
            Map(e => e.ImageIco).Length(int.MaxValue);
            // Schema generation adds a unique constraint named "IdNumber" on this column.
            Map(e => e.IdNumber).UniqueKey("IdNumber");
            Map(e => e.AutoFollowup);
            Map(e => e.LockFooterAccounts);
            Map(e => e.HideFooterAccounts);
            Map(e => e.PrintAfterSave);
            Map(e => e.PrintAfterSaveOnly);
            Map(e => e.BalancingEntryVoucher);
            Map(e => e.IgnoreLayoutDesign);
            Map(e => e.HeaderHeight);
            Map(e => e.HeaderWidth);
            Map(e => e.HeaderTop);
            Map(e => e.IsBranchMandatory);
            Map(e => e.LockWithPost);
            Map(e => e.ViewReturnInvoices);
            // These references load eagerly and have no cascade, so saving a voucher property
            // never saves a currency, account, cost center, branch or user.
            References(e => e.Currency, "Currency").Cascade.None().Not.LazyLoad();
            References(x => x.AccountOpposite, "AccountOpposite").Cascade.None().Not.LazyLoad();
            References(x => x.AccountBank, "AccountBank").Cascade.None().Not.LazyLoad();
            References(x => x.AccountPDC, "AccountPDC").Cascade.None().Not.LazyLoad();
            References(x => x.AccountDiscount, "AccountDiscount").Cascade.None().Not.LazyLoad();
            References(x => x.CostCenter, "CostCenter").Cascade.None().Not.LazyLoad();
            References(e => e.Branch, "Branch").Cascade.None().Not.LazyLoad();
            References(e => e.UserFollowup, "UserFollowup").Cascade.None().Not.LazyLoad();
            // The form control is loaded lazily, and every save or delete cascades to it.
            References(x => x.FormControl, "FormControl").Cascade.All().LazyLoad();


            // The child rows own the foreign key because the collection is inverse, and the key
            // can be neither null nor moved to another parent. Rows are loaded eagerly by a
            // separate select in batches of 25 and ordered by SequenceOrder. Removed rows are not
            // deleted as orphans.
            HasMany(e => e.VoucherPropertyGrid)
                   .KeyColumn("VoucherProperty")
                   .Inverse()
                   .Not.KeyNullable()
                   .Not.KeyUpdate()
                   .Not.LazyLoad()
                   .Fetch.Select()
                   .OrderBy("SequenceOrder")
                   .Cascade.All()
                   .BatchSize(25);


            // Extra-lazy collection in which removing a user from the collection deletes that row,
            // through orphan deletion.
            HasMany(e => e.PropertyUsers).
            KeyColumn("VoucherProperty").
            Inverse().Not.KeyNullable().Not.KeyUpdate().
            ExtraLazyLoad().Cascade.AllDeleteOrphan().Fetch.Join().BatchSize(25);


            // Maps like the grid collection but has no ordering, and rows removed from the
            // collection are deleted.
            HasMany(e => e.VoucherPropertyTypes)
                   .KeyColumn("VoucherProperty")
                   .Inverse()
                   .Not.KeyNullable()
                   .Not.KeyUpdate()
                   .Not.LazyLoad()
                   .Fetch.Select()
                   .Cascade.AllDeleteOrphan()
                   .BatchSize(25)
                   .Fetch.Select();


            // Not inverse, so the parent side writes the key column. The list loads eagerly and
            // deletes removed rows.
            HasMany(e => e.VoucherDefaultValueList)
            .KeyColumn("VoucherProperty")
            .Not.LazyLoad()
            .Cascade.AllDeleteOrphan();

        }
    }
