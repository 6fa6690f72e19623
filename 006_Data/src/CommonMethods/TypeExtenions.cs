/*
 * Extension helpers the data layer shares for entities, lists, numbers, dates and types. The proxy
 * helpers read the static RepositoryBase.Session and ask it for real entities in place of
 * NHibernate proxies, so they depend on a session being open. Rounding and age text read
 * AppBaseEntity.Fraction and AppBaseEntity.RightToLeft at call time. List helpers change the list
 * they receive in place, while the filter and tree helpers return new lists and leave the source
 * as it was.
 */
using Data.DAO;
using Data.VO.Resources;
using Newtonsoft.Json.Linq;
using NHibernate;
using NHibernate.Envers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Data.CommonMethods
{
    public static class TypeExtenions
    {

        /// <summary>
        /// Returns the entity unchanged when there is no session, it is null, or its type is not a
        /// proxy; otherwise returns what the session's Load gives for the same Id as T.
        /// </summary>
        public static T Unproxy<T>(this T entity) where T : EntityBase
        {
            // No session ⇒ cannot unproxy
            if (RepositoryBase.Session is null)
                return entity;

            // Null or not a proxy ⇒ return as is
            if (entity is null || !entity.IsProxy())
                return entity;

            // Proxy detected: load the real instance
            if (entity.IsProxy())
            {
                entity = RepositoryBase.Session!.Load<T>(entity.Id);
                return entity;
            }

            return entity;
        }


        /// <summary>
        /// Same decisions as Unproxy, using IsProxyAsync and the session's LoadAsync.
        /// </summary>
        public async static Task<T> UnproxyAsync<T>(this T entity) where T : EntityBase
        {
            // No session ⇒ cannot unproxy
            if (RepositoryBase.Session is null)
                return entity;

            // Null or not a proxy ⇒ return as is
            if (entity is null || !await IsProxyAsync(entity))
                return entity;

            // Proxy detected: load the real instance
            if (await IsProxyAsync(entity))
            {
                entity = await RepositoryBase.Session!.LoadAsync<T>(entity.Id);
                return entity;
            }

            return entity;
        }
        /// <summary>
        /// Replaces each proxy element in its own slot with the session's Get result for its Id; it
        /// reads RepositoryBase.Session directly, so a session must be open.
        /// </summary>
        public static void UnproxyEntityList< T>(this IList< T> list) where T : EntityBase
        {
            for (int i = 0; i < list.Count; i++) 
            { 
                if(list[i].IsProxy()) 
                { 
                    list[i] =  RepositoryBase.Session.Get<T>(list[i].Id); 
                } 
            }   
        }


        public static bool IsProxy(this EntityBase entity)
        {
            // A type counts as a proxy purely by name: any runtime type whose name contains
            // "Proxy", case-sensitively, matches.
            if (entity.GetType().Name.Contains("Proxy"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same name test as IsProxy; nothing is awaited, so the returned task is already complete.
        /// </summary>
        public async static Task<bool> IsProxyAsync(this EntityBase entity)
        {
            if (entity.GetType().Name.Contains("Proxy"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses NHibernate's own proxy test and has each proxy's lazy initializer fetch its target;
        /// the list still holds the proxies, now initialized.
        /// </summary>
        public static void UnproxyList<T>(this IList<T> source)
        {
            foreach (T value in source)
            {
                if (NHibernate.Proxy.NHibernateProxyHelper.IsProxy(value))
                    (value as NHibernate.Proxy.INHibernateProxy).HibernateLazyInitializer.GetImplementation();
            }
        }
    
    
        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Number, so "1,234.50" gives 1234.50
        /// on any machine; null, empty or unparsable text gives zero instead of throwing.
        /// </summary>
        public static decimal ToDecimalBase(this string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                return decimal.Zero;

            decimal outResult;
            if (decimal.TryParse(strValue, NumberStyles.Number, CultureInfo.InvariantCulture, out outResult))
            { 
                return outResult; 
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Starts with an entry labelled HelperName.All keyed -1, then one entry per TEnum member
        /// keyed by its integer value and labelled with its name, e.g. A = 0, B = 1 give All:-1,
        /// A:0, B:1.
        /// </summary>
        public static List<EnumKeyValue> AddAllToEnum<TEnum>(this Enum value) where TEnum : Enum
        {
            List<EnumKeyValue>  result =
            [
                new EnumKeyValue(HelperName.All, -1)
            ];

            foreach (TEnum current in Enum.GetValues(typeof(TEnum)))
            {
                int key = Convert.ToInt32(current);
                string value2 = current.ToString();
                result.Add(new EnumKeyValue(value2, key));
            }

            return result;
        }

        /// <summary>
        /// The action gets each element the predicate accepts, so it can change reference-type
        /// items but cannot replace what a list slot holds.
        /// </summary>
        public static void Modify<T>(this IList<T> list, Func<T, bool> predicate, Action<T> action)
        {
            foreach (var item in list.Where(predicate))
            {
                action(item);
            }
        }

        /// <summary>
        /// Throws on any null argument, then acts on the first match only; a null result from
        /// FirstOrDefault counts as no match and gives false.
        /// </summary>
        public static bool ModifyFirst<T>(this IList<T> list, Func<T, bool> predicate, Action<T> action)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            if (action == null) throw new ArgumentNullException(nameof(action));

            // Find the first matching item
            T item = list.FirstOrDefault(predicate);

            // If found, apply the action and return true
            if (item != null)
            {
                action(item);
                return true;
            }

            // If not found, return false
            return false;
        }

        public static void Modify<T>(this IList<T> list, Func<T, int, bool> predicate, Action<T> action)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (predicate(list[i], i))
                {
                    action(list[i]);
                }
            }
        }

        public static void Modify<T>(this IList<T> list, Action<T> action)
        {
            for (int i = 0; i < list.Count; i++)
            {
                action(list[i]);
            }
        }

        public static void Modify<T>(this IList<T> list, Action<T, int> action)
        {
            for (int i = 0; i < list.Count; i++)
            {
                action(list[i], i);
            }
        }

        /// <summary>
        /// Checks 0 &lt;= index &lt; Count itself, so a bad index throws
        /// ArgumentOutOfRangeException before the action runs.
        /// </summary>
        public static void ModifyAt<T>(this IList<T> list, int index, Action<T> action)
        {
            if (index < 0 || index >= list.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Index is out of range.");
            }

            action(list[index]);
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            // A List<T> takes the items in one AddRange call; any other IList<T> gets them one by
            // one in enumeration order.
            if (list is List<T> concreteList)
            {
                concreteList.AddRange(items);
            }
            else
            {
                foreach (T item in items) list.Add(item);
            }
        }

        public static void AddRange(this IList list, IEnumerable items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Clears only a list holding exactly one null or empty string and then returns true; a
        /// null list, more elements, or one non-empty value leave it as is and give false.
        /// </summary>
        public static bool ClearIfSingleEmpty(this IList<string> list)
        {
            if (list == null) return false;

            if (list.Count == 1 && string.IsNullOrEmpty(list[0]))
            {
                list.Clear();
                return true; // You cleared the list
            }

            return false; // You did not clear
        }

        public static bool ClearIfSingleEmptyOrWhitespace(this IList<string> list)
        {
            if (list == null) return false;

            if (list.Count == 1 && string.IsNullOrWhiteSpace(list[0]))
            {
                list.Clear();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns a new list keeping the first element seen with each Id, in order, e.g. Ids A, B,
        /// A, C give A, B, C; an empty input comes back as the same instance.
        /// </summary>
        public static IList<T> RemoveDuplicatesSet<T>(this IList<T> list) where T : AppBaseEntity
        {
            if (list.Count == 0) // No need to check further if list is empty
                return list;


            IList<T> filteredResult = new List<T>();
            filteredResult.Add(list[0]);

            for (int i = 0; i < list.Count; i++)
            {
                if (!filteredResult.Any(o => o.Id == list[i].Id))
                {
                    filteredResult.Add(list[i]);
                }
            }

            return filteredResult;

        }



        /// <summary>
        /// Appends one new T from its parameterless constructor when no element satisfies the
        /// predicate; the same list is returned, and null comes back as null.
        /// </summary>
        public static IList<T> AddEmptyIfAny<T>(this IList<T> list, Func<T, bool> predicate) where T : AppBaseEntity, new()
        {
            if (list == null) return list;

            if (!list.Any(predicate))
            {
                var newItem = new T();
                list.Add(newItem);
            }

            return list;
        }



        /// <summary>
        /// Any value at or before SqlDateTime.MinValue, default(DateTime) included, becomes today
        /// plus yearOffset years; setToEndOfDay then moves it to its day's last tick, e.g. 10:15
        /// becomes 23:59:59.9999999.
        /// </summary>
        public static DateTime ValidateFuture(this DateTime dateTime, int yearOffset = 10, bool setToEndOfDay = true)
        {
            DateTime baseDate = dateTime <= SqlDateTime.MinValue.Value
                ? DateTime.Now.Date.AddYears(yearOffset)
                : dateTime;

            return setToEndOfDay ? baseDate.Date.AddDays(1).AddTicks(-1) : baseDate;
        }

        public static DateTime ValidateFuture(this DateTime? dateTime, int yearOffset = 10, bool setToEndOfDay = true)
        {
            DateTime baseDate = (dateTime == null || dateTime.Value <= SqlDateTime.MinValue.Value)
                ? DateTime.Now.Date.AddYears(yearOffset)
                : dateTime.Value;

            return setToEndOfDay ? baseDate.Date.AddDays(1).AddTicks(-1) : baseDate;
        }



        /// <summary>
        /// Mirror of ValidateFuture for lower bounds: out-of-range values, and null in the nullable
        /// form, become today minus yearOffset years, and setToStartOfDay truncates to midnight.
        /// </summary>
        public static DateTime ValidatePast(this DateTime dateTime, int yearOffset = 20, bool setToStartOfDay = true)
        {
            DateTime baseDate = dateTime <= SqlDateTime.MinValue.Value
                ? DateTime.Now.Date.AddYears(-yearOffset)
                : dateTime;

            return setToStartOfDay ? baseDate.Date : baseDate;
        }

        public static DateTime ValidatePast(this DateTime? dateTime, int yearOffset = 20, bool setToStartOfDay = true)
        {
            DateTime baseDate = (dateTime == null || dateTime.Value <= SqlDateTime.MinValue.Value)
                ? DateTime.Now.Date.AddYears(-yearOffset)
                : dateTime.Value;

            return setToStartOfDay ? baseDate.Date : baseDate;
        }
        public static DateTime ToStartOfDay(this DateTime dateTime)
        {
            return dateTime.Date;
        }
        public static DateTime ToEndOfDay(this DateTime dateTime)
        {
            return dateTime.Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// Adds the time elapsed since birth to DateTime.MinValue (year 1, month 1, day 1) and
        /// reads that date's year, month and day, each minus one, as the age parts; labels are
        /// Arabic when RightToLeft is set.
        /// </summary>
        public static string FormattedAge(this DateTime dateOfBirth)
        {
            // Calculate the age difference
            TimeSpan ageSpan = DateTime.Now - dateOfBirth;
            // A birth date later than now gives a negative span, and adding it to
            // DateTime.MinValue throws ArgumentOutOfRangeException.
            DateTime ageDate = DateTime.MinValue + ageSpan;

            // Extract years, months, and days
            int years = ageDate.Year - 1;
            int months = ageDate.Month - 1;
            int days = ageDate.Day - 1;

            // Format the result
            if (AppBaseEntity.RightToLeft)
            {
                return $" {years} سنة, {months} أشهر, {days} أيام";
            }
            else
            {
                return $" {years} years, {months} months, {days} days";
            }
        }


        /// <summary>
        /// Hands the root, the list and a matching rule to CommonMethod.BuildTreeFromList; the rule
        /// places an item under a parent when both are null (root level) or the item's selected
        /// parent equals that parent.
        /// </summary>
        public static IList<TSource> ToTree<TSource>(
    this IList<TSource> sourceList,
    Func<TSource, TSource> parentSelector,
    TSource rootParent = null) where TSource : AppBaseEntity
        {
            return CommonMethod.BuildTreeFromList(
                rootParent,
                sourceList,
                (item, parent) =>
                {
                    TSource itemParent = parentSelector(item);

                    // If both parent and itemParent are null, it means we are at the root level
                    if (parent == null && itemParent == null)
                    {
                        return true;
                    }

                    // Check if itemParent equals the current parent
                    return parent != null && itemParent != null && itemParent.Equals(parent);
                });
        }
        public static IList<TSource> GetRootItems<TSource>(this IList<TSource> sourceList, Func<TSource, TSource> parentSelector) where TSource : class
        {
            return sourceList.Where(item => parentSelector(item) is null).ToList();
        }

        /// <summary>
        /// A null parent matches nothing, so top-level items come from GetRootItems instead;
        /// matching uses Equals on the selected parent.
        /// </summary>
        public static IList<TSource> GetChildren<TSource>(this IList<TSource> sourceList, TSource parent, Func<TSource, TSource> parentSelector) where TSource : class
        {
            return sourceList.Where(item => parent is not null && parentSelector(item) is not null && parentSelector(item).Equals(parent)).ToList();
        }

        /// <summary>
        /// Depth first: each child is followed at once by its own subtree, e.g. A with children B
        /// (child D) and C yields B, D, C; parent links must not form a cycle, or the recursion
        /// never ends.
        /// </summary>
        public static IList<TSource> GetAllDescendants<TSource>(this IList<TSource> sourceList, TSource parent, Func<TSource, TSource> parentSelector) where TSource : class
        {
            List<TSource> allDescendants = new();

            foreach (var child in GetChildren(sourceList, parent, parentSelector))
            {
                allDescendants.Add(child);
                var descendants = GetAllDescendants(sourceList, child, parentSelector);
                allDescendants.AddRange(descendants);
            }

            return allDescendants;
        }
        /// <summary>
        /// Rounds to AppBaseEntity.Fraction places with Math.Round's default to-even rule, so 2.345
        /// at two places gives 2.34, then formats with the current culture.
        /// </summary>
        public static string ToRoundedString(this decimal number)
        {
            return Math.Round(number, AppBaseEntity.Fraction).ToString();
        }
        public static string ToCurrencyRateString(this decimal number,int fraction)
        {
            return Math.Round(number, fraction).ToString();

        }
        public static string ToRoundedString(this double number)
        {
            return ToRoundedString(Convert.ToDecimal(number));
        }
        public static string ToFractionString(this decimal number,byte fraction)
        {
            return Math.Round(number, fraction).ToString();
        }
        /// <summary>
        /// Unlike ToDecimalBase this converts with the current culture and rounds to
        /// AppBaseEntity.Fraction; empty text or any conversion exception gives zero.
        /// </summary>
        public static decimal ToRoundedDecimal(this string number)
        {
            try
            {
                if (string.IsNullOrEmpty(number)) return 0;
                var result = Math.Round(Convert.ToDecimal(number), AppBaseEntity.Fraction);
                return result;
            }
            catch (Exception e)
            {
                return decimal.Zero;
            }
            
        }
        /// <summary>
        /// Enum types accept only a defined member name, so "1" fails even if a member has value 1;
        /// Guid and AppBaseEntity-derived types accept text that parses as a Guid; anything else
        /// gives false.
        /// </summary>
        public static bool IsValidPageMode(this Type type, string mode)
        {
            if (string.IsNullOrEmpty(mode)) return false;

            if (type.IsEnum)
                return type.ValidateEnum(mode);
            else if (type == typeof(Guid) || typeof(AppBaseEntity).IsAssignableFrom(type))
                return mode.ValidateGuid();

            return false;
        }
        private static bool ValidateEnum(this Type type, string mode)
        {
            return Enum.IsDefined(type, mode);
        }
        private static bool ValidateGuid(this string mode)
        {
            return Guid.TryParse(mode, out _);
        }
    }
}
