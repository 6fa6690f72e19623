/*
 * Records an employee's return from vacation: the vacation order and employee it belongs to, the
 * expected and actual return dates, a code, a number and a note, with change history kept by
 * Envers.
 */
using Data.VO.Commons;
using System;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class ReturnVacationVO : AppBaseEntity
    {
        #region Primitive Properties

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual DateTime? ExpectedDate { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// ReturnDate defaults to today's date without the time part.
        /// </summary>
        public virtual DateTime ReturnDate { get; set; } = DateTime.Now.Date;
        public virtual SignatureBase SignatureBase { get; set; } = new SignatureBase();

        #endregion

        #region Dependencies

        public virtual VacationOrderVO VacationOrder { get; set; }
        public virtual EmployeeVO Employee { get; set; }

        #endregion
    }
}
