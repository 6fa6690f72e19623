/*
 * Maps CurrencyVO to its table with a read-write second-level cache, and requires Code and Number
 * each to be unique across currencies through named unique keys.
 */
using Data.Mapping;
using Data.VO;
using System;
using System.Linq.Expressions;
using Data.VO.Accounts;

namespace Data.VO.Accounts
{
    public class CurrencyMap : EntityWithNameMapping<CurrencyVO>
    {
        public CurrencyMap()
            : base()
        {
            Cache.ReadWrite();
            Map(e => e.Code).UniqueKey("CurrencyVO_Code");
            Map(e => e.Number).UniqueKey("CurrencyVO_Number");
            Map(x => x.LocalSubName);
            Map(x => x.EnglishSubName);
            Map(x => x.ShortName);
            // Precision 19 with scale 9 leaves 10 digits before the decimal point and 9 after it,
            // while Price keeps the default column settings.
            Map(x => x.Price2).Precision(19).Scale(9);
            Map(x => x.Price);
            Map(x => x.Fraction);
            Map(x => x.Type);
            Map(x => x.Note);
            Map(x => x.CurrencyCode);
        }
    }
}
