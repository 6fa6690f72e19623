/*
 * Holds one row of an item order worksheet report: stock figures, the last purchase, seven dated
 * sales figures and seven weekly sales figures, plus supplier, currency, branch and cost centre
 * references. Read-only properties derive display strings and a reorder suggestion from the stored
 * values. A date before year 1900 counts as absent, which covers the unset DateTime default of
 * year 1. ReorderQuantity never goes below zero, and SalesTotal adds up only the weekly
 * quantities. A nested enum lists three options whose display text comes from resource keys.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Resources;

namespace Data.VO.Store.Reports;

public class OrderWorksheetVO : AppBaseEntity
{
    /// <summary>
    /// Starts as a new instance so that reading nested members of an unfilled row does not throw;
    /// the same holds for Item and Unit.
    /// </summary>
    public virtual StoreVO ItemGroup { get; set; } = new();

    //Item Data
    public virtual ItemVO Item { get; set; } = new();
    public virtual string Code { get; set; }
    public virtual string InputCode { get; set; }
    public virtual int Number { get; set; }

    //Calculate
    public virtual decimal PendingQuantity { get; set; }
    public virtual decimal ActualBalance { get; set; }

    //Default Purchase
    public virtual decimal LastPurchase { get; set; }
    public virtual DateTime LastPurchaseDate { get; set; }

    public string LastPurchaseQuantityDate
    {
        get
        {
            // A date before 1900 still shows the rounded quantity, but without the date part.
            // decimal.Round rounds half to even, so 12.345 prints as "12.34".
            if (LastPurchaseDate.Year < 1900)
                return $"{decimal.Round(LastPurchase, 2)}";
            // The date is formatted with the current culture's short date pattern.
            return $"{decimal.Round(LastPurchase, 2)} ,Date: {LastPurchaseDate.ToShortDateString()}";
        }
    }

    public virtual decimal MinimumOrderQuantity { get; set; }


    public virtual ItemAttributeVO Unit { get; set; } = new();

    public virtual decimal ReorderQuantity
    {
        get
        {
            // For example, a minimum of 100 with balance 30 and pending 20 gives 50. A balance of
            // 90 with pending 20 gives -10, which is returned as 0.
            var value = MinimumOrderQuantity - (ActualBalance + PendingQuantity);

            if (value > 0) return value;

            return 0;
        }
    }


    /// <summary>
    /// Each dated pair is matched by its index, so SalesDate1 goes with SalesQuantity1, through to
    /// index 7.
    /// </summary>
    public virtual DateTime SalesDate1 { get; set; }
    public virtual DateTime SalesDate2 { get; set; }
    public virtual DateTime SalesDate3 { get; set; }
    public virtual DateTime SalesDate4 { get; set; }
    public virtual DateTime SalesDate5 { get; set; }
    public virtual DateTime SalesDate6 { get; set; }
    public virtual DateTime SalesDate7 { get; set; }

    public virtual decimal SalesQuantity1 { get; set; }
    public virtual decimal SalesQuantity2 { get; set; }
    public virtual decimal SalesQuantity3 { get; set; }
    public virtual decimal SalesQuantity4 { get; set; }
    public virtual decimal SalesQuantity5 { get; set; }
    public virtual decimal SalesQuantity6 { get; set; }
    public virtual decimal SalesQuantity7 { get; set; }

    public string SalesQuantityDate1
    {
        get
        {
            // Unlike LastPurchaseQuantityDate, a missing date blanks the whole text, including the
            // quantity.
            if (SalesDate1.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity1, 2)} ,Date: {SalesDate1.ToShortDateString()}";
        }
    }

    public string SalesQuantityDate2
    {
        get
        {
            if (SalesDate2.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity2, 2)} ,Date: {SalesDate2.ToShortDateString()}";
        }
    }

    public string SalesQuantityDate3
    {
        get
        {
            if (SalesDate3.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity3, 2)} ,Date: {SalesDate3.ToShortDateString()}";
        }
    }

    public string SalesQuantityDate4
    {
        get
        {
            if (SalesDate4.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity4, 2)} ,Date: {SalesDate4.ToShortDateString()}";
        }
    }

    public string SalesQuantityDate5
    {
        get
        {
            if (SalesDate5.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity5, 2)} ,Date: {SalesDate5.ToShortDateString()}";
        }
    }

    public string SalesQuantityDate6
    {
        get
        {
            if (SalesDate6.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity6, 2)} ,Date: {SalesDate6.ToShortDateString()}";
        }
    }

    public string SalesQuantityDate7
    {
        get
        {
            if (SalesDate7.Year < 1900)
                return "";
            return $"{decimal.Round(SalesQuantity7, 2)} ,Date: {SalesDate7.ToShortDateString()}";
        }
    }

    /// <summary>
    /// Week numbers pair with SalesWeekQuantity by index, and no computed property here reads them.
    /// </summary>
    public virtual int SalesWeek1 { get; set; }
    public virtual int SalesWeek2 { get; set; }
    public virtual int SalesWeek3 { get; set; }
    public virtual int SalesWeek4 { get; set; }
    public virtual int SalesWeek5 { get; set; }
    public virtual int SalesWeek6 { get; set; }
    public virtual int SalesWeek7 { get; set; }

    public virtual decimal SalesWeekQuantity1 { get; set; }
    public virtual decimal SalesWeekQuantity2 { get; set; }
    public virtual decimal SalesWeekQuantity3 { get; set; }
    public virtual decimal SalesWeekQuantity4 { get; set; }
    public virtual decimal SalesWeekQuantity5 { get; set; }
    public virtual decimal SalesWeekQuantity6 { get; set; }
    public virtual decimal SalesWeekQuantity7 { get; set; }

    /// <summary>
    /// The dated SalesQuantity values are not included; only the seven weekly quantities are
    /// summed.
    /// </summary>
    public decimal SalesTotal =>
        SalesWeekQuantity1 + SalesWeekQuantity2 + SalesWeekQuantity3 + SalesWeekQuantity4 + SalesWeekQuantity5 +
        SalesWeekQuantity6 + SalesWeekQuantity7;

    /// <summary>
    /// These references have no initializer, so they stay null until they are assigned.
    /// </summary>
    public virtual CustomerSupplierVO Supplier { get; set; }
    public virtual CurrencyVO Currency { get; set; }
    public virtual BranchVO Branch { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }

    /// <summary>
    /// Display text for each member is looked up by key in LocalResources.
    /// </summary>
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum ItemSupplierVisibility
    {
        [DescriptionResourceKey("TemplateVO_Kinds_All")]
        All,

        [DescriptionResourceKey("ShowItemSupplier")]
        ShowItemSupplier,

        [DescriptionResourceKey("ShowNoneItemSupplier")]
        ShowNoneItemSupplier
    }
}
