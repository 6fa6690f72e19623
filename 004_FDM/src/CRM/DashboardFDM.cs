/*
 * Declares an empty public class in the CRM facade namespace, with no members.
 */
namespace FDM.CRM;

public class DashboardFDM
{
}
