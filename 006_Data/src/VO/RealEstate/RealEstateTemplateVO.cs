/*
 * Maps a named template record with its Kind, TaxKind and optional branch. Kind and TaxKind are
 * stored as columns, and the branch reference never cascades on save. TaxKindReportDescription is
 * not mapped; it turns TaxKind into display text through DataHelper on each read.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.RealEstate
{
    /// <summary>A named template of the real estate screens: a unit type, property type or contract kind.</summary>
    public class RealEstateTemplateVO : AppBaseEntityWithCode
    {
        public enum Kinds { RealEstate, PropertyType, Template, LeasingContract }
        public enum TaxKinds
        {
            Taxed, NonTaxed, Inclusive, Execlusive, IRP, ChannelTax, Before,
            Taxable, HasTax, NonTaxable
        }

        public virtual Kinds Kind { get; set; }
        public virtual TaxKinds TaxKind { get; set; }
        public virtual string TaxKindReportDescription => DataHelper.GetDescriptionResource(TaxKind);
        public virtual BranchVO Branch { get; set; }
    }

    public class RealEstateTemplateMap : EntityWithNameAndUserEditedCreatedDateMapping<RealEstateTemplateVO>
    {
        public RealEstateTemplateMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Kind);
            Map(e => e.TaxKind);
            References(e => e.Branch, "Branch").Cascade.None();
        }
    }
}
