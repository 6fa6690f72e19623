/*
 * Report row for vacation balance movements. Each instance carries dates, due and collected day
 * counts and a movement kind, and derives its balance and a localized kind description when read.
 * No mapping is declared here, and the enum members take the default values 0, 1 and 2.
 */
using Data.DAO.Commons;
using Data.VO.Resources;
using System;

namespace Data.VO.HR.Vacation
{
    public class VacationBalanceReportVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual DateTime MovementDate { get; set; }
        public virtual DateTime FromDate { get; set; }
        public virtual DateTime ToDate { get; set; }
        public virtual decimal VacationDaysDue { get; set; }
        public virtual decimal VacationDaysCollected { get; set; }
        /// <summary>
        /// Has no setter, so it is computed on every read; for example, 30 days due and 12.5
        /// collected give 17.5.
        /// </summary>
        public virtual decimal VacationDaysBalance { get { return VacationDaysDue - VacationDaysCollected; } }
        public virtual string Note { get; set; }

        public virtual VacationBalanceReportVO.MovmenetKinds MovmenetKind { get; set; }
        public virtual string MovmenetKindDescription { get { return MovmenetKind.GetDescriptionResource(); } }

        public virtual VacationVO Vacation { get; set; }
        public virtual EmployeeVO Employee { get; set; }

        public VacationBalanceReportVO()
            : base()
        {
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum MovmenetKinds
        {
            [DescriptionResourceKey("Due")]
            VacationDue,
            [DescriptionResourceKey(nameof(LocalResources.VoucherChequeVO_ChequeStatuses_Collected))]
            VacationCollected,
            [DescriptionResourceKey(nameof(LocalResources.VacationType_Redemption))]
            VacationRedemption,
        }
    }
}
