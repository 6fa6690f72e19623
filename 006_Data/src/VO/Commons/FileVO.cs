/*
 * Stores an attachment of any record, found by OwnerId and OwnerType rather than by a foreign key,
 * with a byte content column, a path column and an optional employee document link.
 */
using System;
using Data.Mapping;
using Data.VO.HR.HRCommon;

namespace Data.VO.Commons
{
    /// <summary>A file attached to any record, found by the owner's id and type.</summary>
    public class FileVO : AppBaseEntity
    {
        public enum Kinds { File, Photo }

        public virtual Guid OwnerId { get; set; }
        public virtual string OwnerType { get; set; }
        public virtual Kinds Kind { get; set; }
        public virtual string FileName { get; set; }
        public virtual string ContentType { get; set; }
        public virtual byte[] ArrayContent { get; set; }
        public virtual string Path { get; set; }
        public virtual string Note { get; set; }
        public virtual DocumentVO EmployeeDocument { get; set; }
    }

    public class FileMap : EntityWithNameAndUserEditedCreatedDateMapping<FileVO>
    {
        public FileMap()
        {
            // OwnerId alone does not say which kind of record owns the file, so lookups pair it
            // with OwnerType; the index serves the OwnerId part.
            Map(e => e.OwnerId).Index("File_OwnerId");
            Map(e => e.OwnerType);
            Map(e => e.Kind);
            Map(e => e.FileName);
            Map(e => e.ContentType);
            // Length int.MaxValue maps the content to a large binary column.
            Map(e => e.ArrayContent).Length(int.MaxValue);
            Map(e => e.Path);
            Map(e => e.Note);
            References(e => e.EmployeeDocument, "EmployeeDocument").Cascade.None();
        }
    }
}
