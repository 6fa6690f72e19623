/*
 * Holds one employee request: its number and code, a request date, a status, free text and a JSON
 * payload, linked to a branch, a department, an employee and the request type it was raised under.
 * The mapping stores these fields with length limits and requires the request type, while
 * StatusesDescription and DynamicData have no mapping and live only in memory.
 */
using Data.VO.Commons;
using System;
using System.Data;
using System.Linq.Expressions;
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Resources;


namespace Data.VO.HR.HRCommon
{
    public class EmployeeRequestVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("")]
            InProgress,
            [DescriptionResourceKey("")]
            Submitted,
            [DescriptionResourceKey("")]
            Approved,
            [DescriptionResourceKey("")]
            Rejected
        }
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual string SpecialNumber { get; set; }
        public virtual string Description { get; set; }
        public virtual string Note { get; set; }
        public virtual DateTime RequestDate { get; set; }
        public virtual Statuses Status { get; set; }

        private string _statusesDescription;
        public virtual string StatusesDescription
        {
            // Returns the stored text when it is non-empty; otherwise it looks up the resource
            // description of the current Status, so clearing the text makes it follow Status
            // again.
            get { return string.IsNullOrEmpty(_statusesDescription) ? DataHelper.GetDescriptionResource(Status) : _statusesDescription; }
            set { _statusesDescription = value; }
        }
        public virtual string JsonData { get; set; }
        /// <summary>
        /// Not mapped, so any table put here is lost when the entity is reloaded.
        /// </summary>
        public virtual DataTable DynamicData { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual HRDictionaryVO Department { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual EmployeeRequestPropertyVO EmployeeRequestProperty { get; set; }
    }
    public class EmployeeRequestMap : EntityWithNameMapping<EmployeeRequestVO>
    {
        public EmployeeRequestMap()
        {
            Cache.NonStrictReadWrite();
            Map(x => x.Number);
            Map(x => x.Code).Index("Code");
            Map(x => x.SpecialNumber);
            // Description is limited to 1500 characters and Note to 750 in the column definitions.
            Map(x => x.Description).Length(1500);
            Map(x => x.Note).Length(750);
            Map(x => x.RequestDate).Index("RequestDate");
            Map(x => x.Status);
            // The JSON payload column holds up to 8000 characters.
            Map(x => x.JsonData).Length(8000);
            References(x => x.Branch, "Branch").Not.LazyLoad().Cascade.None();
            References(x => x.Department, "DepartmentID").Not.LazyLoad().Cascade.None();
            References(x => x.Employee, "EmployeeID").Not.LazyLoad().Cascade.None();
            // Every request must reference a request type; saving without one fails at the
            // database.
            References(x => x.EmployeeRequestProperty, "EmployeeRequestPropertyID").Not.Nullable().Not.LazyLoad().Cascade.None();
        }
    }
}
