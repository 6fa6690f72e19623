using Data.VO.Commons;

namespace Data.DAO.Commons
{
    public class MessageDAO : RepositoryBase
    {
        /// <summary>
        /// The text of the message with this number in the current language (see AppBaseEntity.Name);
        /// empty when the catalogue has no such number.
        /// </summary>
        public string GetMessage(int number)
        {
            var message = Session.CreateQuery("FROM MessageVO as message WHERE message.Number = :number")
                .SetParameter("number", number)
                .SetMaxResults(1)
                .UniqueResult<MessageVO>();
            return message?.Name ?? string.Empty;
        }

        /// <summary>
        /// True while the number is still free in the catalogue: MessageBE.UpdateMessages writes an
        /// entry only when this answers true, so a second run writes nothing twice.
        /// </summary>
        public async Task<bool> isNumerExist(int number)
        {
            var count = await Session.CreateQuery("SELECT COUNT(message.Id) FROM MessageVO as message WHERE message.Number = :number")
                .SetParameter("number", number)
                .UniqueResultAsync<long>();
            return count == 0;
        }
    }
}
