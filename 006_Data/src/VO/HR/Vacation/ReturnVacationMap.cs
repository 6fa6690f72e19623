/*
 * FluentNHibernate mapping for ReturnVacationVO that adds its code, number, return and expected
 * dates and note to the user-edited base columns. It indexes the code and eagerly links each row
 * to a vacation order and an employee.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.Resources;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using NHibernate.Mapping;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Data.VO.HR.Vacation
{
    public class ReturnVacationMap : EntityWithUserEditedMapping<ReturnVacationVO>
    {
        public ReturnVacationMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index($"{nameof(ReturnVacationVO)}_Code");
            Map(e => e.Number);
            Map(e => e.ReturnDate);
            Map(e => e.ExpectedDate);
            Map(e => e.Note);
            // Merging a return record also merges its vacation order, while the employee reference
            // never cascades.
            References(x => x.VacationOrder, "VacationOrder").Cascade.Merge().Not.LazyLoad();
            References(e => e.Employee, "Employee").Cascade.None().Not.LazyLoad().Fetch.Select();
        }
    }
}
