/*
 * Extension methods that plug the persistence model returned by MappingCompiler.GetCompiledModel
 * into a Fluent NHibernate mapping configuration. Both methods reject a null configuration with
 * ArgumentNullException, apply the same compiled model, and return the configuration they were
 * given so that further calls can be chained.
 */
using System;
using FluentNHibernate.Cfg;

namespace Data.DAO.FNHConfig
{
    public static class MappingCompilerExtensions
    {
        public static MappingConfiguration AddPrecompiledMappings(this MappingConfiguration mappingConfiguration)
        {
            if (mappingConfiguration == null)
            {
                throw new ArgumentNullException(nameof(mappingConfiguration));
            }

            mappingConfiguration.UsePersistenceModel(MappingCompiler.GetCompiledModel());
            return mappingConfiguration;
        }
        public static MappingConfiguration UsePrecompiledModel(this MappingConfiguration mappingConfiguration)
        {
            if (mappingConfiguration == null)
            {
                throw new ArgumentNullException(nameof(mappingConfiguration));
            }

            mappingConfiguration.UsePersistenceModel(MappingCompiler.GetCompiledModel());
            return mappingConfiguration;
        }
    }
}
