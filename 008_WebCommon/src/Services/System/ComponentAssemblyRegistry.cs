using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WebCommon.Services.System
{
    /// <summary>
    /// Registry class for managing component assemblies that contain Blazor components.
    /// </summary>
    public static class ComponentAssemblyRegistry
    {
        /// <summary>
        /// Gets the collection of registered assemblies.
        /// </summary>
        public static IReadOnlyList<Assembly> Assemblies { get; private set; } = Array.Empty<Assembly>();

        /// <summary>
        /// Adds the current assembly to the registry if it's not already registered.
        /// </summary>
        public static void AddDefaultComponents()
        {
            // Program here is the type of the assembly that holds this registry; it is added at
            // most once, in its existing position after any assemblies that are already
            // registered.
            var currentAssembly = typeof(Program).Assembly;
            if (Assemblies.Count == 0)
            {
                Assemblies = new[] { currentAssembly };
            }
            else if (!Assemblies.Contains(currentAssembly))
            {
                // The list is replaced by a new array rather than mutated, so readers holding the
                // old list never see it change underneath them.
                Assemblies = Assemblies.Concat(new[] { currentAssembly }).ToArray();
            }
        }

        /// <summary>
        /// Initializes the registry with the specified assemblies.
        /// </summary>
        /// <param name="assemblies">The assemblies to register.</param>
        public static void Initialize(params Assembly[] assemblies)
        {
            // Filter out null assemblies and remove duplicates
            Assemblies = assemblies
                .Where(a => a != null)
                .Distinct()
                .ToArray();
        }
    }
}
