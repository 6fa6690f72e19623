/*
 * Static helpers that share no state and can be called in any order: a best-effort daily text log,
 * trimming and capping of a name, display lists built from enum values, depth-first flattening of
 * a parent-child list, and a check of the current Windows user against the Administrators role.
 */
using Data.DAO.Commons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace Data.CommonMethods
{
    public class CommonMethod
    {
        public static void WriteToFile(string Message, string LogName)
        {
            // Any exception, whether from a bad LogName, a denied directory or a locked file, is
            // swallowed by the empty catch, so a failed write leaves no trace and never reaches
            // the caller.
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\Logs";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // One file per log name and day: the short date in the current culture's format
                // has each '/' turned into '_'. Other separators, such as '.' or '-', stay as they
                // are.
                string filepath = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\" + LogName + "_" + DateTime.Now.Date.ToShortDateString().Replace('/', '_') + ".txt";
                if (!File.Exists(filepath))
                {
                    // Create a file to write to.   
                    using StreamWriter sw = File.CreateText(filepath);
                    sw.WriteLine(DateTime.Now.TimeOfDay.ToString() + " => " + Message);
                }
                else
                {
                    using StreamWriter sw = File.AppendText(filepath);
                    sw.WriteLine(DateTime.Now.TimeOfDay.ToString() + " => " + Message);
                }
            }
            catch (Exception)
            { }
        }

        public static string FormatServiceName(string serviceName, int maxLength = 80)
        {
            // Null or empty input returns "" before trimming. A whitespace-only name passes this
            // check and still ends as "" after Trim. With maxLength 6, "  Backup Service " trims
            // to 14 characters and is cut to "Backup".
            if (string.IsNullOrEmpty(serviceName))
            {
                return string.Empty;
            }

            var trimmed = serviceName.Trim();
            if (trimmed.Length > maxLength)
            {
                return trimmed.Substring(0, maxLength);
            }

            return trimmed;
        }

        public static IList<EnumClass<TEnum>> GetEnumClassList<TEnum>() where TEnum : Enum
        {
            return Enum.GetValues(typeof(TEnum)).
                Cast<TEnum>()
                .Select(e => new EnumClass<TEnum>
                {
                    Name = e.GetDescriptionResource(),
                    Value = e
                }).ToList();
        }
        /// <summary>
        /// Keeps the caller's order and any repeats.
        /// </summary>
        public static IList<EnumClass<TEnum>> GetEnumClassList<TEnum>(params TEnum[] selectedValues) where TEnum : Enum
        {
            return selectedValues
                .Select(e => new EnumClass<TEnum>
                {
                    Name = e.GetDescriptionResource(),
                    Value = e
                }).ToList();
        }
        public static IList<EnumClass<TEnum>> GetEnumClassListExclude<TEnum>(params TEnum[]? excludedValues)
            where TEnum : Enum
        {
            // Null or empty exclusions give an empty set, so every value of TEnum is returned.
            var excludeSet = excludedValues is { Length: > 0 }
                ? new HashSet<TEnum>(excludedValues)
                : [];
            return Enum.GetValues(typeof(TEnum)).
                Cast<TEnum>()
                .Where(e => !excludeSet.Contains(e))
                .Select(e => new EnumClass<TEnum>
                {
                    Name = e.GetDescriptionResource(),
                    Value = e
                }).ToList();
        }

        /// <summary>
        /// Depth-first pre-order: each child of parent, as chosen by predicate(item, parent), comes
        /// before all of its descendants and before the next sibling. Parent itself is left out.
        /// With children A and B under P, and A1 under A, the result is [A, A1, B]. A cycle in the
        /// predicate recurses without end.
        /// </summary>
        public static IList<T> BuildTreeFromList<T>(T parent, IList<T> sourceList, Func<T, T, bool> predicate)
            where T : AppBaseEntity
        {
            var resultTree = new List<T>();
            var childes = sourceList.Where(item => predicate(item, parent)).ToList();
            foreach (var item in childes)
            {
                // Add My Current Child
                resultTree.Add(item);
                // add ChilderedTree of Current Child
                var childeredTree = BuildTreeFromList(item, sourceList, predicate);
                resultTree.AddRange(childeredTree);
            }
            return resultTree;
        }
        public static bool IsRunAsAdministrator()
        {
            using var identity = WindowsIdentity.GetCurrent();
            if (identity == null)
            {
                return false;
            }

            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }


    }
}
