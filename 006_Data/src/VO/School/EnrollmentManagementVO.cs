/*
 * Records a student's enrollment and maps it to its table. The enrollment points at the student's
 * customer account, the guardian, the bus and the fee invoice. It also owns a list of conditions
 * that is saved, removed and ordered along with it. The attributes on the bus subscription enum
 * pair each member with a key in LocalResources for its display text.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Resources;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;

namespace Data.VO.School
{
    /// <summary>
    /// A student's enrollment: the guardian, the bus subscription, the sales invoice of the fees
    /// and the conditions agreed. Audited.
    /// </summary>
    [Audited]
    public class EnrollmentManagementVO : AppBaseEntityWithCode
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum BusSubscriptions
        {
            [DescriptionResourceKey("AccountVO_CashFlows_None")]
            No,
            [DescriptionResourceKey("Fetching")]
            OneWay_Departure,
            [DescriptionResourceKey("Dropping")]
            Back,
            [DescriptionResourceKey("RoundTrip")]
            RoundTrip,
        }

        public virtual int StudentNumber { get; set; }
        public virtual BusSubscriptions BusSubscription { get; set; }
        public virtual CustomerSupplierVO Student { get; set; }
        public virtual RepresentativeVO Guardian { get; set; }
        public virtual BusVO Bus { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual IList<ConditionVO> Conditions { get; set; } = new List<ConditionVO>();
    }

    public class EnrollmentManagementMap : EntityWithNameAndUserEditedCreatedDateMapping<EnrollmentManagementVO>
    {
        public EnrollmentManagementMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.StudentNumber);
            Map(e => e.BusSubscription);
            // Merging an enrollment also merges the student record, while the guardian, bus and
            // invoice are left alone. Student and guardian load together with the enrollment.
            References(x => x.Student, "Student").Cascade.Merge().Not.LazyLoad();
            References(x => x.Guardian, "Guardian").Cascade.None().Not.LazyLoad();
            References(x => x.Bus, "Bus").Cascade.None();
            References(x => x.Invoice, "Invoice").Cascade.None();
            // Conditions are saved with the enrollment, deleted once removed from the list, and
            // read back sorted by ItemSequence. Each condition's EnrollmentManagement column holds
            // the key.
            HasMany(e => e.Conditions).KeyColumn("EnrollmentManagement").Inverse().Cascade.AllDeleteOrphan().OrderBy("ItemSequence");
        }
    }
}
