/*
 * Runs an HQL query read-only through a session from ExecuteWithSessionAsync in the base class,
 * capped at MaxRows rows, and turns each result into a string-keyed dictionary. MapRows picks the
 * keys by row shape. An object[] projection becomes Col1..ColN, an EntityBase becomes its readable
 * public properties, and anything else becomes a single Value entry. NormalizeValue replaces
 * non-string enumerables with their type name, so nested collections are not expanded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;

namespace Data.DAO.AI
{
    /// <summary>
    /// ينفّذ استعلامات HQL للقراءة فقط عبر NHibernate.
    /// </summary>
    public class AiHqlChatDAO : RepositoryBase
    {
        /// <summary>
        /// Passed to SetMaxResults, so a query matching 200 rows returns only the first 50.
        /// </summary>
        public const int MaxRows = 50;

        /// <summary>
        /// تنفيذ استعلام قراءة فقط — إرجاع صفوف كقواميس أعمدة Col1..ColN بحد أقصى MaxRows.
        /// </summary>
        public async Task<IReadOnlyList<Dictionary<string, object>>> ExecuteReadOnlyAsync(
            string hql,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(hql))
            {
                // Blank or whitespace-only text returns an empty list without opening a session.
                return Array.Empty<Dictionary<string, object>>();
            }

            return await ExecuteWithSessionAsync(async session =>
            {
                // SetReadOnly marks loaded entities read-only in the session, so changes to them
                // are not flushed back.
                IList raw = await session.CreateQuery(hql)
                    .SetReadOnly(true)
                    .SetMaxResults(MaxRows)
                    .ListAsync(cancellationToken);

                return MapRows(raw);
            });
        }

        /// <summary>
        /// الصف إما object[] من SELECT حقول، أو EntityBase واحد من FROM بدون SELECT،
        /// أو قيمة واحدة (عدد، …).
        /// </summary>
        private static List<Dictionary<string, object>> MapRows(IList rawRows)
        {
            var result = new List<Dictionary<string, object>>(rawRows.Count);

            foreach (object item in rawRows)
            {
                var dict = new Dictionary<string, object>(StringComparer.Ordinal);

                switch (item)
                {
                    case object[] fields:
                        for (int i = 0; i < fields.Length; i++)
                        {
                            // Keys are 1-based, so a select of two fields yields Col1 and Col2.
                            dict[$"Col{i + 1}"] = NormalizeValue(fields[i]);
                        }

                        break;
                    case EntityBase entity:
                        WriteEntityFields(dict, entity);
                        break;
                    default:
                        // Single-value results, such as a count, go under the one key Value.
                        dict["Value"] = NormalizeValue(item);
                        break;
                }

                result.Add(dict);
            }

            return result;
        }

        private static void WriteEntityFields(IDictionary<string, object> row, EntityBase entity)
        {
            Type t = entity.GetType();
            PropertyInfo[] props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo p in props)
            {
                if (!p.CanRead)
                {
                    continue;
                }

                object v;
                try
                {
                    v = p.GetValue(entity);
                }
                catch
                {
                    // A getter that throws drops only that property's key, not the whole row.
                    continue;
                }

                if (v == null)
                {
                    row[p.Name] = null;
                    continue;
                }

                // Nullable is unwrapped first, so an int? property counts as scalar.
                Type vt = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (IsScalar(vt))
                {
                    row[p.Name] = NormalizeValue(v);
                    continue;
                }

                // A referenced entity is written as its Id, or as its ToString text when Id is
                // Guid.Empty. Other non-scalar values, such as collections, add no key.
                if (v is EntityBase eb)
                {
                    row[p.Name] = eb.Id != Guid.Empty ? eb.Id : eb.ToString();
                }
            }
        }

        private static bool IsScalar(Type type) =>
            type.IsPrimitive
            || type.IsEnum
            || type == typeof(string)
            || type == typeof(decimal)
            || type == typeof(Guid)
            || type == typeof(DateTime)
            || type == typeof(DateTimeOffset)
            || type == typeof(TimeSpan);

        /// <summary>القيمة القابلة للتعداد (غير النص) تُستبدل باسم نوعها.</summary>
        private static object NormalizeValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is IEnumerable en && value is not string)
            {
                // A list of three items becomes its runtime type name, such as List`1, not its
                // contents.
                return en.GetType().Name ?? "";
            }

            return value;
        }
    }
}
