/*
 * Tracks how much of one maintenance kind a contract covers, how much has been delivered and how
 * much remains.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceContractKindVO : AppBaseEntity
    {
        private decimal _quantityLeft;

        public virtual decimal Quantity { get; set; }
        public virtual decimal QuantityDelivered { get; set; }
        public virtual decimal QuantityLeft
        {
            // The getter recomputes the remainder on every read and overwrites the field: Quantity
            // 10 and QuantityDelivered 4 give 6. A value passed to the setter is therefore lost at
            // the next read.
            get { return _quantityLeft = Quantity - QuantityDelivered; }
            set { _quantityLeft = value; }
        }
        public virtual string Note { get; set; }
        public virtual MaintenanceModuleVO MaintenanceKind { get;set; }
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }

    }

    public class MaintenanceContractKindMap : EntityWithIdMapping<MaintenanceContractKindVO>
    {
        public MaintenanceContractKindMap()
        {
            Cache.NonStrictReadWrite();

            Map(e => e.Quantity);

            Map(e => e.QuantityDelivered);

            // Mapping the computed remainder stores it as its own column so queries can use it.
            // When NHibernate loads a row, the setter receives the stored value, but reads still
            // return Quantity minus QuantityDelivered.
            Map(e => e.QuantityLeft);

            Map(e => e.Note);

            References(x => x.MaintenanceKind, "MaintenanceKind").Cascade.None().Not.Nullable();
            // Both references are required and never cascade, so the kind and the contract are
            // saved on their own.
            References(x => x.MaintenanceContract, "MaintenanceContract").Cascade.None().Not.Nullable();
        }
    }
}
