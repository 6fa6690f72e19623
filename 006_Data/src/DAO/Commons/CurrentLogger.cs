/*
 * Exposes one NLog logger, created once for this class, as the static Instance; the private
 * constructor prevents instantiation.
 */
using NLog;

namespace Data.DAO.Commons
{
    public class CurrentLogger
    {
        private CurrentLogger()
        {

        }
        public static Logger Instance { get { return _logger; } }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
