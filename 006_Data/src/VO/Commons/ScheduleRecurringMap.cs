/*
 * Maps a recurring schedule: kind, date range, interval, weekday flags, monthly and yearly
 * options, occurrence count, amount and cheque number. It also maps links to currency, vouchers,
 * asset and amortization, none of which cascade.
 */
namespace Data.VO.Commons
{
    public class ScheduleRecurringMap : EntityBaseMapping<ScheduleRecurringVO>
    {
        public ScheduleRecurringMap()
        {
            Map(x => x.Kind);
            Map(x => x.StartDate);
            Map(x => x.EndDate);
            Map(x => x.Every);
            Map(x => x.Monday);
            Map(x => x.Tuesday);
            Map(x => x.Wednesday);
            Map(x => x.Thursday);
            Map(x => x.Friday);
            Map(x => x.Saturday);
            Map(x => x.Sunday);
            Map(x => x.MonthlyOnDay);
            Map(x => x.MonthlyStartType);
            Map(x => x.YearlyOnDate);
            Map(x => x.OccurrenceNumber);
            Map(x => x.Amount);
            Map(x => x.ChequeNumber);
            // Currency, FixedAsset and Amortization keep default lazy loading, unlike the two
            // voucher references.
            References(x => x.Currency, "Currency").Cascade.None();
            References(x => x.EntryVoucher, "EntryVoucher").Cascade.None().Not.LazyLoad();
            References(x => x.VoucherCheque, "VoucherCheque").Cascade.None().Not.LazyLoad();
            References(x => x.FixedAsset, "FixedAsset").Cascade.None();
            References(x => x.Amortization, "Amortization").Cascade.None();
            // The schedule owns its tasks, which load eagerly in TaskDate order. Removing a task
            // from the collection deletes it. Because the collection is inverse, each task's own
            // reference writes the non-null, non-updatable key, so it must point back to this
            // schedule.
            HasMany(e => e.RecurringTasks)
                .KeyColumn("ScheduleRecurring")
                .Not.LazyLoad()
                .Cascade.AllDeleteOrphan()
                .Inverse()
                .Not.KeyNullable()
                .Not.KeyUpdate()
                .OrderBy("TaskDate");
        }
    }
}
