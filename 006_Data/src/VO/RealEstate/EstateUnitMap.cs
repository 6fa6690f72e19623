/*
 * Maps an estate unit's code, number, note and photo columns.
 */
using System;
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class EstateUnitMap : EntityWithNameMapping<EstateUnitVO>
    {
        public EstateUnitMap()
        {
            // Code and Number get separate unique keys, so each must be unique on its own.
            Map(e => e.Code).UniqueKey("UK_Code");
            Map(e => e.Number).UniqueKey("UK_Number");
            Map(x => x.Note);
            Map(e => e.Photo).Length(Int32.MaxValue);
        }
    }
}
