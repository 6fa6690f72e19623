/*
 * Defines a chain of generic Fluent NHibernate class maps, where each constructor adds its columns
 * to those its base already mapped. Base constructors run first, so the Id is always mapped before
 * anything else and a concrete entity map only adds its own columns.
 */
using FluentNHibernate.Mapping;

namespace Data.Mapping
{
    /// <summary>
    /// Base Fluent maps: each maps the key and the shared columns its name lists, so a derived map
    /// adds only the entity's own columns.
    /// </summary>
    public class EntityWithIdMapping<T> : ClassMap<T> where T : EntityBase
    {
        public EntityWithIdMapping()
        {
            // GuidComb creates the key on the client when the entity is saved, as a Guid built to
            // sort roughly in creation order.
            Id(e => e.Id).GeneratedBy.GuidComb();
        }
    }

    public class EntityWithUserEditedMapping<T> : EntityWithIdMapping<T> where T : EntityBase
    {
        public EntityWithUserEditedMapping()
        {
            // Maps the UserEdited column with no cascade, so saving an entity never saves or
            // deletes the user it points to, and the user loads only when it is first read.
            References(e => e.UserEdited, "UserEdited").Cascade.None().LazyLoad();
        }
    }

    public class EntityWithUserEditedCreatedDateMapping<T> : EntityWithUserEditedMapping<T> where T : AppBaseEntity
    {
        public EntityWithUserEditedCreatedDateMapping()
        {
            Map(e => e.CreatedDate);
        }
    }

    public class EntityWithNameMapping<T> : EntityWithIdMapping<T> where T : AppBaseEntity
    {
        public EntityWithNameMapping()
        {
            Map(e => e.LocalName);
            Map(e => e.EnglishName);
        }
    }

    public class EntityWithNameAndCreatedDateMapping<T> : EntityWithNameMapping<T> where T : AppBaseEntity
    {
        public EntityWithNameAndCreatedDateMapping()
        {
            Map(e => e.CreatedDate);
        }
    }

    public class EntityWithNameAndUserEditedMapping<T> : EntityWithNameMapping<T> where T : AppBaseEntity
    {
        public EntityWithNameAndUserEditedMapping()
        {
            // Repeats the UserEdited reference because this branch of the chain derives from the
            // name mapping rather than from EntityWithUserEditedMapping.
            References(e => e.UserEdited, "UserEdited").Cascade.None().LazyLoad();
        }
    }

    public class EntityWithNameAndUserEditedCreatedDateMapping<T> : EntityWithNameAndUserEditedMapping<T> where T : AppBaseEntity
    {
        public EntityWithNameAndUserEditedCreatedDateMapping()
        {
            Map(e => e.CreatedDate);
        }
    }
}
