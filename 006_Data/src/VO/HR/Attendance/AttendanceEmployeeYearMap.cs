/*
 * Maps an employee-year record: code and number, a required attendance year, an eagerly loaded
 * department, and two owned collections, its days ordered by date and its employee links.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR.Attendance;
using FluentNHibernate.Mapping;
using System;

namespace Data.VO.HR.Attendance
{
    public class AttendanceEmployeeYearMap : EntityWithIdMapping<AttendanceEmployeeYearVO>
    {
        #region Constructors
        public AttendanceEmployeeYearMap()
        {
            Cache.NonStrictReadWrite();

            Map(e => e.Code);
            Map(e => e.Number);

            References(x => x.AttendanceYear, "AttendanceYear")
                .Not.Nullable()
                .Cascade.None()
                .Index("AttendanceEmployeeYear_AttendanceYear");


            References(x => x.Department, "Department")
                .Not.LazyLoad()
                .Cascade.None();


            
            // Days are owned by this record: each day's own reference writes the key, removing a
            // day from the list deletes it, and deleting the record deletes every day, which in
            // turn cascades to their time entries.
            HasMany(e => e.AttendanceEmployeeDays).KeyColumn("AttendanceEmployeeYear")
                                                  .Not.LazyLoad()
                                                  .Inverse()
                                                  .Not.KeyNullable()
                                                  .Not.KeyUpdate()
                                                  .Cascade.AllDeleteOrphan()
                                                  .BatchSize(1095)
                                                  .OrderBy("AttendanceEmployeeDate");


            // Employee links follow the same ownership rules as the days and are loaded eagerly in
            // batches of 25.
            HasMany(x => x.AttendanceEmployees).KeyColumn("AttendanceEmployeeYear")
                                               .Not.LazyLoad()
                                               .Inverse()
                                               .Not.KeyNullable()
                                               .Not.KeyUpdate()
                                               .Cascade.AllDeleteOrphan()
                                               .BatchSize(25);
        }

        #endregion
    }
}
