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
using Microsoft.Web.Administration;
using Data.VO.PACT.Projects;
using Name = Data.VO.Lookup.Name;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Newtonsoft.Json.Linq;
using Data.BI.CriteriaBuilder.ChoiceType;
using Data.CustomRepresentation.ChoiceType;
using NHibernate.Type;
using NHibernate.Hql.Ast;
using NHibernate;
using Data.BI;
using Humanizer;
using System.Data.SqlClient;
using Data.VO.HR.AttendanceConfiguration;

namespace Data.DAO.HR.HRCommon
{
    /// <summary>
    /// All data access comes from RepositoryBase. EmployeeServiceEndBE calls GetLastNumber,
    /// GetLastCode, IsCodeExist, MergeAsync, UpdateAsync and DeleteAsync on this class.
    /// </summary>
    public class EmployeeServiceEndDAO : RepositoryBase
    {

    }
}
