/*
 * Holds the employment terms of an employee: the kind of employment and its joining, resigning and
 * leaving dates, with change history kept by Envers.
 */
using System;
using Data.VO.Resources;
using Data.Mapping;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.HR
{
    [Audited]
    public class EmploymentDetailVO : AppBaseEntity
    {
        #region Enums
        
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum EmployeeKinds
        {
            /// <summary>
            /// Permanent is 0, so any detail whose EmployeeKind was never set counts as Permanent.
            /// </summary>
            [DescriptionResourceKey("EmployeeKinds_Permanent")]
            Permanent,
            [DescriptionResourceKey("EmployeeKinds_Contract")]
            Contract,
            [DescriptionResourceKey("EmployeeKinds_Casual")]
            Casual,
        }

        #endregion

        #region Primitive Properties

        /// <summary>
        /// Defaults to the current date and time, unlike EmployeeVO, whose default dates drop the
        /// time part.
        /// </summary>
        public virtual DateTime JoiningDate { get; set; } = DateTime.Now;
        public virtual EmployeeKinds EmployeeKind { get; set; }
        public virtual DateTime? ResigningDate { get; set; }
        public virtual DateTime? LeavingDate { get; set; }
        #endregion
    }
}
