/*
 * Declares an internal class in the CRM namespace with no members.
 */
using Business.ERP;
using Data.CommonMethods;
using Data.DAO.Settings;
using Data.Services.Common;
using Data.VO.Commons;

namespace Business.CRM;

#nullable disable
internal class DashboardBE
{
}
