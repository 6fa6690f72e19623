using System;
using NHibernate.Proxy;
using Newtonsoft.Json.Serialization;

namespace Data.CommonMethods
{
    /// <summary>Serializes a lazy-loading proxy as the entity it stands for, without the proxy's own members.</summary>
    public class NHibernateContractResolver : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            if (typeof(INHibernateProxy).IsAssignableFrom(objectType))
                return base.CreateContract(objectType.BaseType);
            return base.CreateContract(objectType);
        }
    }
}
