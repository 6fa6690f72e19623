/*
 * Maps DocumentVO to its table with the Fluent NHibernate mapping API, on top of
 * EntityBaseMapping. Most references load eagerly, and attached files are saved and deleted along
 * with the document. Status is read through its getter when saved, so the column holds the derived
 * Expired or Active value rather than the raw backing field.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
namespace Data.VO.HR.HRCommon
{
    public class EmployeeDocumentMap : EntityBaseMapping<DocumentVO>
    {
        public EmployeeDocumentMap() : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Number);
            // Each document Code must be unique, and the index speeds lookups by code.
            Map(e => e.Code).Unique().Index("EmployeeDocumentVO_Code");
            Map(e=>e.DocumentCode);
            Map(e => e.IssueDate);
            Map(e => e.ExpiryDate);
            Map(e => e.IssuePlace);
            Map(e => e.Note);
            Map(e => e.Status);
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e=>e.NodeType);
            References(x => x.Parent, "Parent").Not.LazyLoad().Cascade.None();
            // Merging a document also merges the previous document it points to. The other
            // references are left untouched.
            References(x => x.PreviousDocument, "PreviousDocument").Not.LazyLoad().Cascade.Merge();
            References(x => x.Employee, "Employee").Not.LazyLoad().Cascade.None();
            References(x => x.CustomerSupplier, "CustomerSupplier").Not.LazyLoad().Cascade.None();
            References(x => x.DocumentType, "DocumentType").Not.LazyLoad().Cascade.None();
            // CostCenter is the only reference here that is not eagerly loaded.
            References(x => x.CostCenter, "CostCenter").Cascade.None();

            // FileVO owns the EmployeeDocument key (Inverse). Files removed from the collection
            // are deleted (AllDeleteOrphan), and they load in batches of 25.
            HasMany(e => e.Files).KeyColumn("EmployeeDocument")
                .Not.LazyLoad()
                .Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
        }
    }
}
