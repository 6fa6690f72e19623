/*
 * Declares the status filter, date choice and object kind enums of the fixed-asset area, each
 * member pointing through a DescriptionResourceKey at a text in LocalResources.
 */
using Data.VO.Accounts;
using Data.VO.Resources;

namespace Data.VO.FixedAsset
{
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum AssetStatuses
    {
        /// <summary>
        /// Explicit values 0 to 4 pair each status with its Exclude counterpart; All is 0, so it is
        /// the default of an unset field.
        /// </summary>
        [DescriptionResourceKey("TemplateVO_Kinds_All")]
        All = 0,
        [DescriptionResourceKey("DepreciationKinds_IsStopped")]
        IsStopped = 1,
        [DescriptionResourceKey("DepreciationKinds_ExcludeIsStopped")]
        ExcludeIsStopped = 2,
        [DescriptionResourceKey("ItemSerialNumberVO_Statuses_Sold")]
        IsSold = 3,
        [DescriptionResourceKey("ItemSerialNumberVO_Statuses_ExcludeIsSold")]
        ExcludeIsSold = 4,
    }
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum DateSearch
    {
        [DescriptionResourceKey("DepreciationDate")]
        DepreciationDate,
        [DescriptionResourceKey("PurchaseDate")]
        PurchaseDate
    }
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum ObjectKinds
    {
        /// <summary>
        /// Numbering starts at 1, so default(ObjectKinds) is 0 and names no member; DateSearch
        /// above, left unnumbered, defaults to DepreciationDate.
        /// </summary>
        [DescriptionResourceKey("AccountVO_AccountTypes_FixedAssest")]
        FixedAssest = 1,
        [DescriptionResourceKey("ObjectKinds_Amortization")]
        Amortization = 2
    }
}
