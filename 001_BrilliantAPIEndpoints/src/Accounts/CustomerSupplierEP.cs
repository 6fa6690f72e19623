/*
 * Declares only an empty class; it registers no endpoint.
 */
using DTO.Management.Accounts;
using DTO.Models.Accounts;
using DTO.Models;
using FastEndpoints;
using BrilliantAPI.Helpers;

namespace BrilliantAPI.Endpoints.Accounts
{
    public class CustomerSupplierEP
    {
    }
}
