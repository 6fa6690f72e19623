using Data.Mapping;

namespace Data.VO.Commons
{
    /// <summary>
    /// One numbered user message of the catalogue that MessageBE writes: Arabic text in LocalName,
    /// English text in EnglishName. BEException.MessageNumber names the numbers.
    /// </summary>
    public class MessageVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
    }

    public class MessageMap : EntityWithNameMapping<MessageVO>
    {
        public MessageMap()
        {
            Map(e => e.Number).Unique();
        }
    }
}
