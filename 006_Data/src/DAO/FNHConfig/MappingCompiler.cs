using FluentNHibernate;

namespace Data.DAO.FNHConfig
{
    /// <summary>Builds, once, the persistence model of every Fluent map in this assembly.</summary>
    public static class MappingCompiler
    {
        private static PersistenceModel _model;

        public static PersistenceModel GetCompiledModel()
        {
            if (_model == null)
            {
                var model = new PersistenceModel();
                model.AddMappingsFromAssembly(typeof(MappingCompiler).Assembly);
                _model = model;
            }
            return _model;
        }
    }
}
