namespace Data.DAO
{
    /// <summary>
    /// Marks a stored entity as held (open for editing) or releases it, through its IsOnHold
    /// column; saving the entity releases it too. Answers the save message.
    /// </summary>
    public class ObjectStateDAO : RepositoryBase
    {
        public Task<string> SetObjectOnHold(EntityBase entity) => UpdateAsync(entity, nameof(EntityBase.IsOnHold), true);

        public Task<string> SetObjectRelease(EntityBase entity) => UpdateAsync(entity, nameof(EntityBase.IsOnHold), false);
    }
}
