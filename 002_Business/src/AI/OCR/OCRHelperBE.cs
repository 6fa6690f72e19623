using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Collections.Generic;

namespace Business.AI.OCR
{
    /// <summary>
    /// Builds a sample JSON for a type in which each value is a type hint such as "string|null" or
    /// "Int32|0", for use in AI prompts.
    /// </summary>
    internal class OCRHelperBE
    {
        /// <summary>
        /// Build a JSON string with default values per property for the given type T.
        /// Collections are represented as JSON arrays (inner item representation is repeated).
        /// </summary>
        public string BuildTypeDefaultJsonWithCollectionsAsArray<T>()
        {
            Type t = typeof(T);
            var root = new Dictionary<string, object>();

            var props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in props)
            {
                // Only public instance properties appear, keyed by their CLR names, which is why
                // the model's reply binds by name.
                root[p.Name] = BuildRepresentation(p.PropertyType, depth: 0);
            }

            var options = new JsonSerializerOptions { WriteIndented = true };
            return JsonSerializer.Serialize(root, options);
        }

        private static object BuildRepresentation(Type propType, int depth)
        {
            // Caps nesting so self-referencing types stop instead of recursing forever.
            if (depth > 6)
            {
                return "[MaxDepthReached]";
            }
            // Primitive / common types
            if (propType == typeof(string))
            {
                return "string|null";
            }

            // Nullable
            var underlying = Nullable.GetUnderlyingType(propType);
            if (underlying != null)
            {
                // Gives the CLR type name, so decimal? appears as "Decimal|null" and not as a JSON
                // type.
                return $"{underlying.Name}|null";
            }

            // Collections -> array of item representation
            if (IsCollectionType(propType, out Type itemType))
            {
                var itemRep = BuildRepresentation(itemType, depth + 1);
                // Return JSON array with single item representation
                // This indicates repetition of the item structure.
                return new object[] { itemRep };
            }

            // Common value types
            if (propType.IsPrimitive || propType.IsEnum || propType == typeof(decimal) || propType == typeof(DateTime) || propType == typeof(TimeSpan) || propType == typeof(Guid))
            {
                // Use Activator.CreateInstance to get the CLR default value
                var defVal = Activator.CreateInstance(propType)?.ToString() ?? "null";
                return $"{propType.Name}|{defVal}";
            }

            // Complex object -> recursive dictionary of its public instance properties
            if (propType.IsClass)
            {
                var nested = new Dictionary<string, object>();
                var nestedProps = propType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var np in nestedProps)
                {
                    nested[np.Name] = BuildRepresentation(np.PropertyType, depth + 1);
                }
                return nested;
            }

            // Fallback
            return propType.Name;
        }

        private static bool IsCollectionType(Type t, out Type itemType)
        {
            itemType = null;

            // Skip string (strings are IEnumerable<char> but we don't want to treat them as collections)
            if (t == typeof(string))
            {
                return false;
            }

            // Arrays
            if (t.IsArray)
            {
                itemType = t.GetElementType();
                return true;
            }

            // Generic IEnumerable<T>, IList<T>, ICollection<T>, List<T>
            if (t.IsGenericType)
            {
                var genericDef = t.GetGenericTypeDefinition();
                // Matched on the generic definition; other generic collections fall through to the
                // interface scan below.
                if (genericDef == typeof(List<>) || genericDef == typeof(IList<>) || genericDef == typeof(IEnumerable<>) || genericDef == typeof(ICollection<>))
                {
                    itemType = t.GetGenericArguments()[0];
                    return true;
                }
            }

            // Check interfaces for IEnumerable<T>
            var enumerableInterface = t.GetInterfaces().FirstOrDefault(i => i.IsGenericType
                && (i.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                 || i.GetGenericTypeDefinition() == typeof(IList<>)
                 || i.GetGenericTypeDefinition() == typeof(ICollection<>)));
            if (enumerableInterface != null)
            {
                itemType = enumerableInterface.GetGenericArguments()[0];
                return true;
            }

            return false;
        }
    }
}
