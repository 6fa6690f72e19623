/*
 * Base entity that adds a text code and an integer number.
 */
using Data.VO.Accounts;
using Data.VO.Commons.Reminder;

namespace Data
{
    public class AppBaseEntityWithCode : AppBaseEntity
    {
        public virtual string Code { get; set; }

        public virtual int Number { get; set; }

    }
}
