/*
 * Defines a Fluent NHibernate filter named "GlobalFilter" that takes a single string parameter
 * called "name".
 */
using FluentNHibernate.Mapping;
using NHibernate;
using System;


namespace Data.DAO.FNHConfig
{
    public class GlobalConditionFilter : FilterDefinition
    {
        public GlobalConditionFilter()
        {
            WithName("GlobalFilter")
                .AddParameter("name", NHibernateUtil.String);
        }
    }
}
