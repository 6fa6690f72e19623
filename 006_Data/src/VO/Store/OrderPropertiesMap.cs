/*
 * Maps the order property, the template that orders are created from. It stores numbering, form
 * layout, rounding, approval and mandatory-field settings as columns. It links the template to its
 * defaults, such as branch, currency, client account and store. It also owns its cost centers,
 * grid columns, item groups, default values, follow-ups and user rights.
 */
using Data.Mapping;

namespace Data.VO.Store;

public class OrderPropertiesMap : EntityWithNameMapping<OrderPropertiesVO>
{
    public OrderPropertiesMap()
    {
        // Properties are cached across sessions without locking, so an edit may not show in
        // another session at once.
        Cache.NonStrictReadWrite();
        Map(e => e.Code).Index("OrderProperty_Code");
        Map(e => e.AutoNumber);
        Map(e => e.IdNumber);
        Map(e => e.OrderType);
        Map(e => e.CostCenterReadKind);
        Map(e => e.OrderKind);
        Map(e => e.BookNumber);
        Map(e => e.Document);
        Map(e => e.SpecialNumber);
        Map(e => e.FormWidth);
        Map(e => e.FormHeight);
        Map(e => e.Note);
        Map(e => e.IsDefault);
        Map(e => e.PricePolicy);
        // The icon gets a large-object column.
        Map(e => e.ImageIco).Length(int.MaxValue);
        Map(e => e.ShowCostCenterInHeader);
        Map(e => e.PrintAfterSaveOnly);
        Map(e => e.PrintAfterSave);
        Map(e => e.IsTouchScreen);
        Map(e => e.IsPlayingSound);
        Map(e => e.IsDiscountInclusiveTax);
        Map(e => e.RemoveRowKind);
        Map(e => e.IsFullScreen);
        Map(e => e.CloseAfterSaving);
        Map(e => e.IsProfitCalculationAmount);
        Map(e => e.IsLayoutLocked);
        Map(e => e.GroupTileWidth);
        Map(e => e.GroupTileHeight);
        Map(e => e.ItemTileWidth);
        Map(e => e.ItemTileHeight);
        Map(e => e.IgnoreLayoutDesign);
        Map(e => e.HeaderWidth);
        Map(e => e.HeaderHeight);
        Map(e => e.HeaderTop);
        Map(e => e.QuantityRound);
        Map(e => e.QuantityFraction);
        Map(e => e.ItemPriceRound);
        Map(e => e.ItemPriceFraction);
        Map(e => e.IsRepresentativeMandatory);
        Map(e => e.RequestType);
        Map(e => e.IsBranchMandatory);
        Map(e => e.CompleteType);
        Map(e => e.IsApprovalMandatory);
        Map(e => e.AutoFollowup);
        Map(e => e.ApprovalAmount);
        Map(e => e.NotAllowedExceedingQuantity);
        Map(e => e.RepPasswordRequest);
        Map(e => e.IgnoreClientAccount);
        Map(e => e.CostCenterCompulsory);
        References(e => e.UserFollowup, "UserFollowup").Cascade.None();
        References(e => e.Branch, "Branch").Cascade.None();
        References(e => e.OrderUser, "OrderUser").Cascade.None();
        // Currency, client account and store are fetched with the property because a new order
        // takes them as defaults.
        References(e => e.Currency, "Currency").Cascade.None().Not.LazyLoad();
        References(e => e.CostCenter, "CostCenter").Cascade.None();
        References(e => e.AccountClient, "AccountClient").Cascade.None().Not.LazyLoad();
        References(e => e.Store, "Store").Cascade.None().Not.LazyLoad();
        // Cascade.All saves the form control with the property and deletes it when the property is
        // deleted.
        References(e => e.FormControl, "FormControl").Cascade.All().LazyLoad();
        References(e => e.InvoiceProperty, "InvoiceProperty").Cascade.None();
        // These child lists are inverse, so each child's OrderProperty sets the key.
        // OrderPropertyCostCenterMap makes that reference not nullable, so it must be set before
        // saving.
        HasMany(e => e.OrderPropertyCostCenterList).KeyColumn("OrderProperty").Cascade.AllDeleteOrphan().Inverse();
        // Grid columns are fetched eagerly with the property.
        HasMany(e => e.OrderPropertyGrids).KeyColumn("OrderProperty").Cascade.AllDeleteOrphan().Inverse().Not.LazyLoad();
        HasMany(e => e.OrderItemGroups).KeyColumn("OrderProperty").Cascade.AllDeleteOrphan().Inverse();
        HasMany(e => e.OrderDefaultValueList).KeyColumn("OrderProperty").Cascade.AllDeleteOrphan().Inverse();
        // Reading a property replaces its follow-up list with the one loaded (OrderPropertiesDAO), so no orphans are deleted.
        HasMany(e => e.OrderPropertyFollowups).KeyColumn("OrderProperty").Cascade.All().Inverse();
        // This list is not inverse, so NHibernate writes the OrderProperty key itself, updating
        // the child rows after the property row is inserted.
        HasMany(e => e.PropertyUsers).KeyColumn("OrderProperty").Cascade.AllDeleteOrphan();
        // Links to item groups go through the join table OrderPropertyGroup. With Cascade.None
        // only the link rows are written, never the groups.
        HasManyToMany(e => e.Groups).Table("OrderPropertyGroup").ParentKeyColumn("OrderProperty").ChildKeyColumn("ItemGroup").Cascade.None();
    }
}
