/*
 * Maps UserTrackerVO records on top of the shared name mapping, adding the event, change,
 * target-entity and machine columns.
 */
using System.Linq;
 
using Data.Mapping;

namespace Data
{
    public class UserTrackerMap : EntityWithNameMapping<UserTrackerVO>
    {
        public UserTrackerMap()
        {
            Map(e => e.TransationType);
            Map(e => e.Comments);
            // The change text column is given a length of 4000.
            Map(e => e.Changes).Length(4000);
            Map(e => e.EntityId);
            Map(e => e.Code);
            Map(e => e.OwnerTypeName);
            Map(e => e.ClassName);
            Map(e => e.EventDate);
            Map(e => e.MachineName);

            // The editing user is lazy, but it is fetched by join when the tracker is loaded.
            References(x => x.UserEdited, "UserEdited").Cascade.None().LazyLoad().Fetch.Join();
        }
    }
}
