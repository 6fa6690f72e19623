/*
 * Defines a two-value enumeration whose members are Processing and Done.
 */
using FastEndpoints;
using System.Collections.Concurrent;

namespace BrilliantAPI.Endpoints.System
{
    public enum TaskStatus
    {
        Processing, Done, 
    }
}
