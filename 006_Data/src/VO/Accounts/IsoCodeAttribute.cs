/*
 * Holds a read-only currency code for enum members, read back through reflection.
 */
using System;

namespace Data.VO.Accounts
{
    using System;

    [AttributeUsage(AttributeTargets.Field)]
    public class IsoCodeAttribute : Attribute
    {
        public string Code { get; }

        public IsoCodeAttribute(string code)
        {
            Code = code;
        }
    }
}
