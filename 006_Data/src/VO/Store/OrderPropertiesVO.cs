/*
 * Defines the settings record for one kind of order: numbering, order type, form and tile layout,
 * rounding, required fields, approval, follow-up, and default references such as branch, store,
 * currency and cost center. Changes to it are audited by Envers. Its CompleteType decides whether
 * OrderItemVO rows measure completion by quantity or by net amount. The user, follow-up and group
 * lists start empty, so items can be added to them without a null check.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Resources;
using Data.VO.UserAccess;
using NHibernate.Envers.Configuration.Attributes;
using NHibernate.Hql.Ast.ANTLR.Tree;

namespace Data.VO.Store;

[Audited]
public class OrderPropertiesVO : AppBaseEntity
{
    #region Properties

    public virtual string Code { get; set; }
    public virtual int AutoNumber { get; set; }
    public virtual int IdNumber { get; set; }
    public virtual OrderVO.OrderTypes OrderType { get; set; }
    public virtual OrderVO.CostCenterReadKinds CostCenterReadKind { get; set; }
    public virtual OrderVO.Kinds OrderKind { get; set; }
    /// <summary>
    /// The book number is "A" until it is assigned.
    /// </summary>
    public virtual string BookNumber { get { return _bookNumber; } set { _bookNumber = value; } }
    public virtual string Document { get; set; }
    /// <summary>
    /// SpecialNumber is passed first to the delegate given to GenerateOrderNumber. That method
    /// computes nothing itself and returns nothing.
    /// </summary>
    public virtual int SpecialNumber { get; set; }

    /// <summary>Hands this property's starting number and the given number to the generator.</summary>
    public virtual void GenerateOrderNumber(int number, Action<int, int> generator) => generator(SpecialNumber, number);
    public virtual int FormWidth { get; set; }
    public virtual int FormHeight { get; set; }
    public virtual string Note { get; set; }
    public virtual int IsDefault { get; set; }
    public virtual CustomerSupplierVO.PricePolicies PricePolicy { get; set; }
    public virtual byte[] ImageIco { get; set; }
    public virtual bool ShowCostCenterInHeader { get; set; }
    public virtual IList<OrderPropertyCostCenterVO> OrderPropertyCostCenterList { get; set; }
    public virtual bool PrintAfterSaveOnly { get; set; }
    public virtual bool PrintAfterSave { get; set; }
    public virtual bool IsTouchScreen { get; set; }
    public virtual bool IsPlayingSound { get; set; }
    public virtual bool IsDiscountInclusiveTax { get; set; }
    public virtual InvoicePropertiesVO.RemoveRowKinds RemoveRowKind { get; set; }
    public virtual bool IsFullScreen { get; set; }
    public virtual bool CloseAfterSaving { get; set; }
    public virtual bool IsProfitCalculationAmount { get; set; }
    public virtual bool IsLayoutLocked { get; set; }
    /// <summary>
    /// The tile sizes have fixed defaults until they are set, and IgnoreLayoutDesign starts as
    /// true.
    /// </summary>
    public virtual decimal GroupTileWidth { get; set; } = 225;
    public virtual decimal GroupTileHeight { get; set; } = 182;
    public virtual decimal ItemTileWidth { get; set; } = 150.3009m;
    public virtual decimal ItemTileHeight { get; set; } = 150.3009m;
    public virtual bool IgnoreLayoutDesign { get; set; } = true;
    public virtual int HeaderWidth { get; set; }
    public virtual int HeaderHeight { get; set; }
    public virtual int HeaderTop { get; set; }
    public virtual bool QuantityRound { get; set; }
    public virtual int QuantityFraction { get; set; }
    public virtual bool ItemPriceRound { get; set; }
    public virtual int ItemPriceFraction { get; set; }
    public virtual bool IsRepresentativeMandatory { get; set; }
    /// <summary>
    /// A new record defaults to OrderRequest, because it is the zero value.
    /// </summary>
    public virtual RequestTypes RequestType { get; set; }
    public virtual bool IsBranchMandatory { get; set; }
    /// <summary>
    /// OrderItemVO.OrderRowStatus reads this setting. Quantity compares delivered with ordered
    /// quantity, and any other value compares delivered with net amount.
    /// </summary>
    public virtual CompleteTypes CompleteType { get; set; }
    public virtual bool IsApprovalMandatory { get; set; }
    public virtual bool AutoFollowup { get; set; }
    public virtual UserVO UserFollowup { get; set; }
    public virtual decimal ApprovalAmount { get; set; }
    public virtual CommonVO.ToggleOption NotAllowedExceedingQuantity { get; set; }
    public virtual bool RepPasswordRequest { get; set; }
    public virtual bool IgnoreClientAccount { get; set; }
    public virtual BranchVO Branch { get; set; }
    public virtual UserVO OrderUser { get; set; }
    public virtual CurrencyVO Currency { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual InvoicePropertiesVO.Compulsory CostCenterCompulsory { get; set; }
    public virtual AccountVO AccountClient { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual IList<OrderPropertyGridVO> OrderPropertyGrids { get; set; }
    public virtual IList<OrderItemGroupVO> OrderItemGroups { get; set; }
    public virtual ControlVO FormControl { get; set; }
    public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
    public virtual IList<OrderDefaultValueVO> OrderDefaultValueList { get; set; }
    /// <summary>
    /// These three lists start empty. The other lists have no initializer and stay null until they
    /// are assigned or loaded.
    /// </summary>
    public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
    public virtual IList<OrderPropertyFollowupVO> OrderPropertyFollowups { get; set; } = new List<OrderPropertyFollowupVO>();
    public virtual IList<StoreVO> Groups { get; set; } = new List<StoreVO>();
    private string _bookNumber = "A";

    #region Enum
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum RequestTypes
    {
        [DescriptionResourceKey("OrderRequest")]
        OrderRequest = 0,
        [DescriptionResourceKey("TransferRequest")]
        TransferRequest = 1,
        /// <summary>
        /// QuotationRequest has no resource key and gets the value 2 because it follows
        /// TransferRequest.
        /// </summary>
        QuotationRequest
    }

    [DescriptionResourceClass(typeof(LocalResources))]
    public enum CompleteTypes
    {
        /// <summary>
        /// Quantity is 0, so it is the CompleteType of a new record until one is set.
        /// </summary>
        [DescriptionResourceKey("SubscriptionEffectKinds_Quantity")]
        Quantity = 0,
        [DescriptionResourceKey("AmountKinds_Amount")]
        Amount = 1
    }
    #endregion
    #endregion
}
