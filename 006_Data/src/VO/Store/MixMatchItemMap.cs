/*
 * Maps a mix-match item row: its required quantity, plus required keys to its policy and to its
 * item, both loaded eagerly and the item through a join.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Resources;
using NHibernate.Envers.Synchronization;

namespace Data.VO.Store;

public class MixMatchItemMap : EntityWithIdMapping<MixMatchItemVO>
{
    public MixMatchItemMap() : base()
    {
        Map(e => e.RequiredQuantity);
        References(e => e.Policy, "MixMatchPolicyId").Not.Nullable().Not.LazyLoad();
        References(e => e.Item, "ItemId").Not.Nullable().Not.LazyLoad().Fetch.Join();
    }
}
