using Data.Tools;
using Data.BI.CriteriaBuilder;
using System.Linq;
using Data.VO.Lookup;
using Data.VO.HR.HRCommon;
using Data.VO;
using DocumentFormat.OpenXml.ExtendedProperties;
using DPFPShrNET;
using Data.DAO.Commons;
using Data.VO.PACT;
using Data.VO.Inventory;
using Data.VO.Banking;
using Data.VO.HR.HrCalculations;
using Data.VO.Accounting;
using Data.VO.HR.Attendance;
using Data.VO.Production;
using Data.VO.Accounting.Budget;
using System.Runtime.InteropServices.ObjectiveC;
using Microsoft.Web.Administration;
using Data.VO.HR;
using Data.VO.PACT.Projects;
using Name = Data.VO.Lookup.Name;

namespace Data.DAO.HR.HRCommon
{
    /// <summary>
    /// All data access comes from RepositoryBase. OnceOffCalculationSettingBE calls GetLastNumber,
    /// IsCodeExist, PersistAsync and DeleteAsync on this class.
    /// </summary>
    public class OnceOffCalculationSettingDAO : RepositoryBase
    {

    }
}
