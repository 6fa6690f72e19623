/*
 * Declares LicenseFDM with no members, so nothing here runs.
 */
using System.Security.Cryptography;

namespace FDM.License
{
    public class LicenseFDM
    {
    }
}
