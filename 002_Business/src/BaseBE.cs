/*
 * Builds display text by joining a caller message and catalogue text for a message number,
 * separated by a newline, the same layout BEException.Message uses.
 */
using Data.DAO.Commons;
// Usings
using NHibernate;
using NHibernate.Linq;
using System.Linq.Expressions;
using Data;

namespace Business
{
    public class BaseBE<T> where T : EntityBase
    {
        public string GetMessage(string message, int messageNumber)
        {
            MessageDAO messageDAO = new MessageDAO();
            return message + "\n" + messageDAO.GetMessage(messageNumber);
        }

        /// <summary>
        /// Casts the enum to its number and delegates, so both overloads give identical text.
        /// </summary>
        public string GetMessage(string message, BEException.MessageNumber messageNumber)
        {
            return GetMessage(message, (int)messageNumber);
        }
    }
}
