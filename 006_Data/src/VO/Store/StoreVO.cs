using Data.Mapping;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store;

/// <summary>
/// A node of the store tree. One tree holds stores, shelves and item groups, told apart by Kind;
/// Type tells a folder node from a leaf.
/// </summary>
[Audited]
public class StoreVO : AppBaseEntity
{
    public enum Kinds { Store = 0, ItemGroup, Shelf, Main, Default, IntenalStore, Individual, DiscountItemGroup, Item, MaintenanceStore, Group, Real, All, Stock, Class, Asset, IGrpCustomer }
    public enum NodeTypes { Node = 0, Leaf, Sub, Individual, All, LeaveOnly, Tree, Account, Store }
    public enum ServiceOptions { Goods = 0, Sellable, ServiceCenter, Add, Bus }

    public virtual string Code { get; set; }
    public virtual int Number { get; set; }
    public virtual string Note { get; set; }
    public virtual bool IsMain { get; set; }
    public virtual bool IsShow { get; set; }
    public virtual byte[] Photo { get; set; }
    public virtual int ArgbColor { get; set; }
    public virtual Kinds Kind { get; set; }
    public virtual NodeTypes Type { get; set; }
    public virtual ServiceOptions ServiceOption { get; set; }
    /// <summary>Not stored: asks the save to create the root item group with the store.</summary>
    public virtual bool SaveItemGroupRoot { get; set; }
    /// <summary>Not stored: the balance of an item in this store, filled for display.</summary>
    public virtual decimal? ItemBalance { get; set; }
    public virtual StoreVO Parent { get; set; }
    public virtual BranchVO Branch { get; set; }
}

public class StoreMap : EntityWithNameAndUserEditedCreatedDateMapping<StoreVO>
{
    public StoreMap()
    {
        Cache.NonStrictReadWrite();
        Map(e => e.Code).Index("StoreVO_Code");
        Map(e => e.Number);
        Map(e => e.Note);
        Map(e => e.IsMain);
        Map(e => e.IsShow);
        Map(e => e.Photo).Length(int.MaxValue);
        Map(e => e.ArgbColor);
        Map(e => e.Kind).Index("StoreVO_Kind");
        Map(e => e.Type);
        Map(e => e.ServiceOption);
        References(e => e.Parent, "Parent").Cascade.None();
        References(e => e.Branch, "Branch").Cascade.None();
    }
}
