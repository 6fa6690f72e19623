using System;
using System.Reflection;

namespace Data.VO.Resources
{
    /// <summary>Reads a static property or field of a type by name, such as a resource text.</summary>
    public static class Reflector2
    {
        public static object GetStaticData(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            var property = type.GetProperty(name, flags);
            if (property != null)
                return property.GetValue(null);
            return type.GetField(name, flags)?.GetValue(null);
        }
    }
}
