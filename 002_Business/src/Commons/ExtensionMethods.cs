/*
 * Extension methods shared by the business layer: list helpers, string parsing and cleanup,
 * expression evaluation, Excel export of DataTables and of rejected import rows, allocation of
 * unique codes and numbers through a RepositoryBase, and reflection-based binding of query rows to
 * AppBaseEntity models. Binding runs from BindResultsToOneModelsAsync into the maxDepth overload
 * of BindResultsToModelsAsync, which fills each row's model through the recursive
 * BindDataToEntity. The other BindResultsToModelsAsync overload binds inline and only one
 * reference level deep. The AddToNewRecordToExcel overloads all end in addToNewRecordToExcel, and
 * the ExcelRecordMessages overloads also advance CurrentRow.
 */
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Business.Tools;
using ClosedXML.Excel;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.DAO.Commons;
using Expressive;


namespace Business.Commons;

public static class ExtensionMethods {
    /// <summary>
    /// Runs the action at once over source, enumerating it a single time; unlike a LINQ operator
    /// nothing is deferred, and an exception from the action stops the loop and leaves the rest
    /// unvisited.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
        foreach (var item in source) {
            action(item);
        }
    }

    /// <summary>
    /// Inserting at index 0 shifts every existing element one place, so each call costs time in
    /// proportion to the list length.
    /// </summary>
    public static void AddToFront<T>(this List<T> list, T item) {
        list.Insert(0, item);
    }

    /// <summary>
    /// Appends the items of list that source does not already hold, keeping their order. p starts
    /// at the end and grows, so each Insert acts as an append. Contains uses T's default equality
    /// and also sees items added earlier in this loop, so source [1,2] with list [2,3,3] ends as
    /// [1,2,3].
    /// </summary>
    public static void AddListBE<T>(this IList<T> source, IList<T> list) {
        var p = source.Count;
        foreach (var t in list) {
            if (source.Contains(t)) continue;
            source.Insert(p++, t);
        }
    }


    /// <summary>
    /// The same append loop without the Contains check, so source [1,2] plus list [2,3] ends as
    /// [1,2,2,3].
    /// </summary>
    public static void AddListAllowingDuplicates<T>(this IList<T> source, IList<T> list) {
        var p = source.Count;
        foreach (var t in list) {
            source.Insert(p++, t);
        }
    }

    /// <summary>
    /// Appends a second copy of every item. The loop walks a ToList snapshot, so adding to list
    /// during the loop does not disturb enumeration. [a,b] becomes [a,b,a,b], and the return value
    /// is a separate copy typed as non-generic IList.
    /// </summary>
    public static IList AddEach<TItem>(this IList<TItem> list) {
        foreach (var item in list.ToList()) {
            list.Add(item);
        }
        return list.ToList();
    }

    public static bool IsEmailAddressValid(this string emailaddress) {
        try {
            const string pattern = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$";
            Match match = Regex.Match(emailaddress, pattern);
            return match.Success;
        } catch (FormatException) {
            return false;
        }
    }

    public static IList<string> GetSubStrings(this string input, string start, string end) {
        // Both delimiters are escaped so they match literally. The lazy (.*?) takes the shortest
        // text up to the next end, so "[a][b]" with "[" and "]" yields ["a","b"]. Because . does
        // not match newlines, a pair split across lines is not found, and no match gives an empty
        // list.
        var output = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        var matches = output.Matches(input);
        IList<string> list = new List<string>();
        foreach (Match match in matches) {
            list.Add(match.Groups[1].Value);
        }

        return list;
    }

    public static string NameFormatForIdcardReader(this string input) {
        // Each comma becomes a space, then each run of exactly three spaces is cut to one in a
        // single pass. "DOE,,,JOHN" becomes "DOE   JOHN" and then "DOE JOHN", while "DOE, JOHN"
        // keeps its two spaces.
        input = input.Replace(",", " ");
        input = input.Replace("   ", " ");
        return input;
    }

    public static string ArabicDecodeUnicode(this string encodedString) {
        // Reverses text whose UTF-8 bytes were read as Windows-1252: each char goes back to its
        // single 1252 byte, and the byte sequence is decoded again as UTF-8, so multi-byte
        // characters are rebuilt.
        var encodedBytes = System.Text.Encoding.GetEncoding("Windows-1252").GetBytes(encodedString);
        return System.Text.Encoding.UTF8.GetString(encodedBytes);
    }


    public static string ReplaceWithZero(this string input, string start, string end) {
        // A backslash goes before start and before end, so a single punctuation delimiter such as
        // ( or [ matches literally. The lazy .*? then replaces each delimited span, delimiters
        // included, with "0": "a(b)c(d)" with "(" and ")" gives "a0c0".
        var regex = new Regex($@"\{start}.*?\{end}");
        return regex.Replace(input, "0");
    }

    public static int? TryParseNullableInt(this string text, string message) {
        // Blank or whitespace-only text means no value and returns null instead of throwing.
        if (string.IsNullOrWhiteSpace(text))
            return null;
        // int.TryParse uses the current culture and accepts surrounding whitespace, so " 42 "
        // gives 42. "4.2" or a value outside int range throws BEException with the caller's
        // message.
        if (!int.TryParse(text, out var ret)) {
            throw new BEException(message, BEException.MessageNumber.InvalidFormat);
        }

        return ret;
    }

    public static decimal EvaluateExpression(this decimal amount, string equation) {
        try {
            // Function and keyword names in the equation are parsed without regard to case. Any
            // parse or evaluation failure, including a result that Convert.ToDecimal cannot
            // handle, returns 0 instead of throwing.
            var expression = new Expression(equation, ExpressiveOptions.IgnoreCaseForParsing);
            var result = expression.Evaluate();
            return Convert.ToDecimal(result);
        } catch (Exception) {
            return decimal.Zero;
        }
    }

    public static T? EntityClone<T>(this T obj) {
        // MemberwiseClone is protected on object, so it is reached through reflection with the
        // Instance and NonPublic flags. The copy is shallow and shares referenced objects and
        // collections with the original. The runtime type is used, so a derived instance is cloned
        // whole, and a null obj throws NullReferenceException at GetType.
        var method = obj!.GetType().GetMethod("MemberwiseClone",
            BindingFlags.Instance | BindingFlags.NonPublic);
        var method2 = method?.Invoke(obj, null);
        return (T?)method2;
    }


    public static void SaveDataTableToExcel(this DataTable dataTable, string filePath) {
        // Row 1 holds the column names and data starts at row 2. Excel cells are 1-based, hence i
        // + 2 and j + 1 against the zero-based DataTable indexes. The using declaration disposes
        // the workbook after SaveAs.
        using var wb = new XLWorkbook();
        // Add a new worksheet with a specified name
        var worksheet = wb.Worksheets.Add("Sheet1");
        // Write the column headers
        for (var i = 1; i <= dataTable.Columns.Count; i++) {
            worksheet.Cell(1, i).Value = dataTable.Columns[i - 1].ColumnName;
        }

        // Write the data
        for (var i = 0; i < dataTable.Rows.Count; i++) {
            for (var j = 0; j < dataTable.Columns.Count; j++) {
                // The column's declared DataType sets the cell value type, so strings, numbers,
                // dates and booleans arrive as typed cells that Excel can sort and sum. In each of
                // these branches DBNull becomes an empty string.
                switch (Type.GetTypeCode(dataTable.Columns[j].DataType)) {
                    case TypeCode.String:
                        worksheet.Cell(i + 2, j + 1).Value =
                            dataTable.Rows[i][j] == DBNull.Value ? "" : (string)dataTable.Rows[i][j];
                        break;
                    case TypeCode.Int32:
                        worksheet.Cell(i + 2, j + 1).Value =
                            dataTable.Rows[i][j] == DBNull.Value ? "" : (int)dataTable.Rows[i][j];
                        break;
                    case TypeCode.UInt64:
                        worksheet.Cell(i + 2, j + 1).Value =
                            dataTable.Rows[i][j] == DBNull.Value ? "" : (ulong)dataTable.Rows[i][j];
                        break;
                    case TypeCode.Decimal:
                        worksheet.Cell(i + 2, j + 1).Value =
                            dataTable.Rows[i][j] == DBNull.Value ? "" : (decimal)dataTable.Rows[i][j];
                        break;
                    case TypeCode.DateTime:
                        worksheet.Cell(i + 2, j + 1).Value =
                            dataTable.Rows[i][j] == DBNull.Value ? "" : (DateTime)dataTable.Rows[i][j];
                        break;
                    case TypeCode.Boolean:
                        worksheet.Cell(i + 2, j + 1).Value =
                            dataTable.Rows[i][j] == DBNull.Value ? "" : (bool)dataTable.Rows[i][j];
                        break;
                    case TypeCode.Double:
                        if (dataTable.Rows[i][j] == DBNull.Value) {
                            worksheet.Cell(i + 2, j + 1).Value = string.Empty;
                        } else {
                            worksheet.Cell(i + 2, j + 1).Value = (double)dataTable.Rows[i][j];
                        }

                        break;
                    // UInt32, Int64, Single and every other type are written through ToString, so
                    // they arrive as text cells; DBNull.ToString gives an empty string.
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.Single:
                    default:
                        worksheet.Cell(i + 2, j + 1).Value = dataTable.Rows[i][j].ToString();
                        break;
                }
            }
        }

        var opt = new SaveOptions();
        //has to be here since this data is generated it will throw an error when saving without it
        filePath = Path.Combine(@"C:\Temp", filePath);
        // Conditional format ranges are not merged and no calculation chain part is written, which
        // removes that work at save time.
        opt.ConsolidateConditionalFormatRanges = false;
        opt.GenerateCalculationChain = false;

        wb.SaveAs(filePath, opt);
    }

    /// <summary>
    /// Copies a row into newDataTable through its value array, so the source row may belong to
    /// another table. Values are matched by position, and an array longer than the target's column
    /// list makes the assignment throw.
    /// </summary>
    public static void addToNewRecordToExcel(this DataTable newDataTable, DataRow newRow, string FailureReason = "") {
        var newRecord = newDataTable.NewRow();

        newRecord.ItemArray = newRow.ItemArray;

        // The reason is written only when a "Failure Reason" column exists, and it overwrites
        // whatever the copied array held in that position. Newlines become " - ", so "Bad
        // date\nMissing code" is stored as "Bad date - Missing code".
        if (newDataTable.Columns.Contains("Failure Reason"))
            newRecord["Failure Reason"] = FailureReason.Replace("\n", " - ");

        newDataTable.Rows.Add(newRecord);
    }

    public static void AddToNewRecordToExcel(this DataTable newDataTable, IGrouping<object, DataRow>? newRowList,
        string FailureReason = "") {
        // Every row of the group gets the same reason. A null group throws when it is enumerated.
        foreach (var row in newRowList)
            addToNewRecordToExcel(newDataTable, row, FailureReason);
    }

    public static void AddToNewRecordToExcel(this DataTable newDataTable, IList<DataRow> newRowList,
        string FailureReason = "") {
        foreach (var row in newRowList)
            addToNewRecordToExcel(newDataTable, row, FailureReason);
    }

    public static void AddToNewRecordToExcel(this ExcelRecordMessages excelRecordMessages,
        IGrouping<object, DataRow>? newRowList,
        string FailureReason = "") {
        // CurrentRow advances by the row count before the rows are appended. Count() enumerates
        // the group, so a null group throws here before anything is recorded.
        excelRecordMessages.CurrentRow += newRowList.Count();
        AddToNewRecordToExcel(excelRecordMessages.UnProcessRecords, newRowList, FailureReason);
    }

    public static void AddToNewRecordToExcel(this ExcelRecordMessages excelRecordMessages, IList<DataRow> newRowList,
        string FailureReason = "") {
        // Same bookkeeping as the grouping overload: CurrentRow moves past the rejected rows, and
        // those rows are then copied into UnProcessRecords.
        excelRecordMessages.CurrentRow += newRowList.Count();
        AddToNewRecordToExcel(excelRecordMessages.UnProcessRecords, newRowList, FailureReason);
    }


    public static async Task<string> GetLastCodePlusOne<T>(this Data.DAO.RepositoryBase repositoryBase,
        string whereCondition = "", string internalWhereCondition = "", string leftjoin = "",
        string columnName = "Code") where T : Data.AppBaseEntity {
        // The filters, join and column name go unchanged to GetLastCode, and its result passes
        // through GetLastDigit to give the candidate code.
        return (await repositoryBase.GetLastCode<T>(whereCondition, internalWhereCondition, leftjoin,
            columnName)).GetLastDigit();
    }


    public static async Task<string> GetNextUniqueCode<T>(this RepositoryBase repositoryBase, T t, string code = "",
        string whereCondition = "", string internalWhereCondition = "", string leftjoin = "",
        string columnName = "Code") where T : AppBaseEntity {
        // A code from the caller is kept when IsCodeExist reports it unused for this entity's Id
        // under the same filters. An empty code goes straight to generation.
        if (!string.IsNullOrEmpty(code) &&
            !await repositoryBase.IsCodeExist<T>(t.Id, code, whereCondition, leftjoin, columnName))
            return code;
        code = await repositoryBase.GetLastCodePlusOne<T>(whereCondition, internalWhereCondition, leftjoin,
            columnName);
        // Starting from the candidate after the last code, GetLastDigit is applied again for each
        // code that already exists. The loop ends only when IsCodeExist returns false.
        while (await repositoryBase.IsCodeExist<T>(t.Id, code, whereCondition, leftjoin, columnName)) {
            code = code.GetLastDigit();
        }

        return code;
    }

    public static async Task<int> GetNextUniqueNumber<T>(this RepositoryBase repositoryBase, T t, int number = 0,
        string whereCondition = "",
        string leftjoin = "") where T : AppBaseEntity {
        // whereCondition is prefixed in two ways: IsNumberExist gets it as an extra AND clause and
        // GetLastNumber as a full WHERE clause. "Type = 1" becomes "AND Type = 1" and "WHERE Type
        // = 1", and an empty condition stays empty in both.
        var andWhereClause = string.IsNullOrEmpty(whereCondition) ? "" : "AND " + whereCondition;

        // A number from the caller is considered only when it is positive, so 0 or below goes
        // straight to generation.
        if (number > 0 && !await repositoryBase.IsNumberExist<T>(t.Id, number, andWhereClause, leftjoin))
            return number;

        var whereClause = string.IsNullOrEmpty(whereCondition) ? "" : "WHERE " + whereCondition;
        var nNumber = await repositoryBase.GetLastNumber<T>(whereClause, leftjoin);
        number = nNumber;
        // Probing starts at the value GetLastNumber returned, not one past it, and steps by one.
        // If it returns 7 and both 7 and 8 are taken, the result is 9.
        while (await repositoryBase.IsNumberExist<T>(t.Id, number, andWhereClause, leftjoin)) {
            number = ++nNumber;
        }

        return number;
    }

    public static string GetOrdinal(this int number) {
        if (number <= 0) {
            throw new ArgumentOutOfRangeException(nameof(number), "Number must be greater than zero.");
        }

        // 11, 12 and 13 take "th" whatever their last digit, so the last two digits are checked
        // first. 112 gives "112th", 22 gives "22nd" and 101 gives "101st".
        var lastTwoDigits = number % 100;
        var lastDigit = number % 10;

        if (lastTwoDigits is >= 11 and <= 13) {
            return $"{number}th";
        }

        return lastDigit switch {
            1 => $"{number}st",
            2 => $"{number}nd",
            3 => $"{number}rd",
            _ => $"{number}th"
        };
    }

    /// <summary>
    /// Binds SQL query results to a list of model entities
    /// </summary>
    /// <typeparam name="T">The entity type to bind to</typeparam>
    /// <param name="repositoryBase"></param>
    /// <param name="whereCondition"></param>
    /// <returns>List of populated entities</returns>
    public static async Task<IList<T>> BindResultsToModelsAsync<T>(this RepositoryBase repositoryBase,
        string whereCondition = null) where T : AppBaseEntity, new() {
        // Execute the query and get results
        var (results, propertyMap) = await repositoryBase.ExecuteAndBindEntityMappingAsync<T>(whereCondition);

        // A null result or zero rows returns an empty list, never null.
        if (results == null || results.Count == 0) {
            return new List<T>();
        }

        // Get all properties of the entity type
        var entityProperties = typeof(T).GetProperties();

        // Identify reference properties (those that are AppBaseEntity types)
        var referenceProperties = entityProperties
            .Where(p => typeof(AppBaseEntity).IsAssignableFrom(p.PropertyType))
            .ToDictionary(p => p.Name, p => p);

        var models = new List<T>();

        // Trace information
        var currentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        var currentUser = "app-user";
        Console.WriteLine(
            $"-- Binding data to {typeof(T).Name} models on {currentTime} UTC by {currentUser}");

        // Process each row in the results
        foreach (var row in results.Cast<object[]>()) {
            // Each row must be an object[]. The Cast sits outside the per-property try blocks, so
            // any other row type throws InvalidCastException out of the method. A new model for
            // each row leaves unmapped properties at their defaults.
            var model = new T();

            // Bind standard properties
            foreach (var prop in entityProperties.Where(p => !referenceProperties.ContainsKey(p.Name))) {
                try {
                    // propertyMap gives the row index of the column named like the property. A
                    // property with no column, an index past the row's end, a null value or no
                    // setter is skipped.
                    if (propertyMap.TryGetValue(prop.Name, out var index) && index < row.Length) {
                        var value = row[index];
                        if (value != null && prop.CanWrite) {
                            // Handle type conversion
                            try {
                                // A value whose type is already compatible is set as it is, and
                                // anything else goes through Convert.ChangeType, for example a
                                // long 5 into an int property. A failed conversion is logged and
                                // leaves the property at its default, and the rest of the row is
                                // still bound.
                                if (prop.PropertyType.IsAssignableFrom(value.GetType())) {
                                    prop.SetValue(model, value);
                                } else {
                                    // Try to convert the type
                                    var convertedValue = Convert.ChangeType(value, prop.PropertyType);
                                    prop.SetValue(model, convertedValue);
                                }
                            } catch (Exception ex) {
                                Console.WriteLine(
                                    $"-- Warning: Failed to convert value for property {prop.Name}: {ex.Message}");
                                // Skip problematic conversions
                            }
                        }
                    }
                } catch (Exception ex) {
                    Console.WriteLine($"-- Error binding property {prop.Name}: {ex.Message}");
                }
            }

            // Bind reference properties (like Department, Company, etc.)
            foreach (var refProp in referenceProperties) {
                try {
                    var propName = refProp.Key;
                    var prop = refProp.Value;

                    // Look for Id field (like DepartmentId)
                    var idFieldName = propName + "Id";

                    // A reference property such as Department is built only when a DepartmentId
                    // column exists and holds a non-null value; otherwise the property stays
                    // unset. The new instance gets Id, LocalName and EnglishName from
                    // DepartmentId, DepartmentLocalName and DepartmentEnglishName, and nothing
                    // deeper is filled.
                    if (propertyMap.TryGetValue(idFieldName, out var idIndex) && idIndex < row.Length &&
                        row[idIndex] != null) {
                        // Create the referenced entity
                        var refEntity = Activator.CreateInstance(prop.PropertyType);

                        // Set Id if property exists
                        var idProp = prop.PropertyType.GetProperty("Id");
                        if (idProp != null && idProp.CanWrite) {
                            var idValue = row[idIndex];
                            if (idValue != null) {
                                try {
                                    // When the column's runtime type differs from the Id property
                                    // type, Convert.ChangeType is tried. A failure is logged, and
                                    // the entity keeps its default Id but is still attached to the
                                    // model.
                                    if (!idProp.PropertyType.IsAssignableFrom(idValue.GetType())) {
                                        idValue = Convert.ChangeType(idValue, idProp.PropertyType);
                                    }

                                    idProp.SetValue(refEntity, idValue);
                                } catch (Exception ex) {
                                    Console.WriteLine(
                                        $"-- Warning: Failed to set Id for {propName}: {ex.Message}");
                                }
                            }
                        }

                        // Set LocalName if available
                        var localNameFieldName = propName + "LocalName";
                        if (propertyMap.TryGetValue(localNameFieldName, out var localNameIndex) &&
                            localNameIndex < row.Length) {
                            var localNameProperty = prop.PropertyType.GetProperty("LocalName");
                            if (localNameProperty is { CanWrite: true } && row[localNameIndex] != null) {
                                try {
                                    // LocalName is assigned without conversion, so a column of
                                    // another type makes SetValue throw; the error is logged and
                                    // that name is skipped.
                                    localNameProperty.SetValue(refEntity, row[localNameIndex]);
                                } catch (Exception ex) {
                                    Console.WriteLine(
                                        $"-- Warning: Failed to set LocalName for {propName}: {ex.Message}");
                                }
                            }
                        }

                        // Set EnglishName if available
                        var engNameField = propName + "EnglishName";
                        if (propertyMap.TryGetValue(engNameField, out var engNameIndex) &&
                            engNameIndex < row.Length) {
                            var nameProperty = prop.PropertyType.GetProperty("EnglishName");
                            if (nameProperty is { CanWrite: true } && row[engNameIndex] != null) {
                                try {
                                    nameProperty.SetValue(refEntity, row[engNameIndex]);
                                } catch (Exception ex) {
                                    Console.WriteLine(
                                        $"-- Warning: Failed to set EnglishName for {propName}: {ex.Message}");
                                }
                            }
                        }

                        // Set the reference property
                        prop.SetValue(model, refEntity);
                    }
                } catch (Exception ex) {
                    Console.WriteLine($"-- Error binding reference property {refProp.Key}: {ex.Message}");
                }
            }

            models.Add(model);
        }

        Console.WriteLine($"-- Successfully bound {models.Count} records to {typeof(T).Name} models");
        return models;
    }

    /// <summary>
    /// Binds SQL query results to a single model entity
    /// </summary>
    /// <typeparam name="T">The entity type to bind to</typeparam>
    /// <param name="repositoryBase"></param>
    /// <param name="whereCondition"></param>
    /// <param name="maxDepth"></param>
    /// <returns>A populated entity or null if no results</returns>
    public static async Task<T?> BindResultsToOneModelsAsync<T>(this RepositoryBase repositoryBase,
        string whereCondition = null, int maxDepth = 2) where T : AppBaseEntity, new() {
        // Get all results and return the first one
        var models = await repositoryBase.BindResultsToModelsAsync<T>(whereCondition, maxDepth);
        // Every matching row is still bound. Only the first model is returned, or null when there
        // are none.
        return models is { Count: > 0 } ? models[0] : null;
    }

    /// <summary>
    /// Binds SQL query results to a list of model entities
    /// </summary>
    /// <typeparam name="T">The entity type to bind to</typeparam>
    /// <param name="repositoryBase"></param>
    /// <param name="whereCondition"></param>
    /// <param name="maxDepth">Maximum recursion depth for nested objects</param>
    /// <returns>List of populated entities</returns>
    public static async Task<IList<T>> BindResultsToModelsAsync<T>(this RepositoryBase repositoryBase,
        string whereCondition = null, int maxDepth = 2) where T : AppBaseEntity, new() {
        // Execute the query and get results
        var (results, propertyMap) = await repositoryBase.ExecuteAndBindEntityMappingAsync<T>(whereCondition, maxDepth);

        if (results == null || results.Count == 0) {
            return new List<T>();
        }

        // Get all properties of the entity type
        var entityProperties = typeof(T).GetProperties();
        var models = new List<T>();

        // Trace information
        var currentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        var currentUser = "app-user";
        Console.WriteLine(
            $"-- Binding data to {typeof(T).Name} models on {currentTime} UTC by {currentUser}");

        // Process each row in the results
        foreach (var row in results.Cast<object[]>()) {
            // Each row starts at depth 1 with an empty prefix, so top-level columns are matched by
            // the bare property name.
            var model = new T();

            // Process the row and bind to the model
            BindDataToEntity(model, row, propertyMap, entityProperties, "", 1, maxDepth);

            models.Add(model);
        }

        Console.WriteLine($"-- Successfully bound {models.Count} records to {typeof(T).Name} models");
        return models;
    }

    /// <summary>
    /// Fills entity from one flat row. Scalar properties come from columns named prefix_Property,
    /// or just Property at the top level. Reference properties are created from their prefixId
    /// column and then filled recursively with a longer prefix. The same row and propertyMap are
    /// shared through the whole recursion.
    /// </summary>
    private static void BindDataToEntity(object entity, object[] row,
        Dictionary<string, int> propertyMap, PropertyInfo[] entityProperties,
        string propertyPrefix, int currentDepth, int maxDepth) {
        // Identify reference properties (those that are AppBaseEntity types)
        var referenceProperties = entityProperties
            .Where(p => typeof(AppBaseEntity).IsAssignableFrom(p.PropertyType))
            .ToDictionary(p => p.Name, p => p);

        // Bind standard properties
        foreach (var prop in entityProperties.Where(p => !referenceProperties.ContainsKey(p.Name))) {
            try {
                // With prefix "Department", the Code property is read from column
                // "Department_Code"; with prefix "Department_Company", it is read from
                // "Department_Company_Code".
                var fullPropName = string.IsNullOrEmpty(propertyPrefix)
                    ? prop.Name
                    : $"{propertyPrefix}_{prop.Name}";

                if (propertyMap.TryGetValue(fullPropName, out var index) && index < row.Length) {
                    var value = row[index];
                    if (value != null && prop.CanWrite) {
                        // Handle type conversion
                        try {
                            if (prop.PropertyType.IsAssignableFrom(value.GetType())) {
                                prop.SetValue(entity, value);
                            } else {
                                // Try to convert the type
                                var convertedValue = Convert.ChangeType(value, prop.PropertyType);
                                prop.SetValue(entity, convertedValue);
                            }
                        } catch (Exception ex) {
                            Console.WriteLine(
                                $"-- Warning: Failed to convert value for property {fullPropName}: {ex.Message}");
                            // Skip problematic conversions
                        }
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine($"-- Error binding property {prop.Name}: {ex.Message}");
            }
        }

        // Bind reference properties (like Department, Company, etc.) up to maxDepth
        if (currentDepth < maxDepth) {
            // References are followed only while currentDepth < maxDepth. With the default
            // maxDepth of 2, the model's Department is created and its scalar columns are bound at
            // depth 2, but Department's own references stay null. A maxDepth of 1 or less binds no
            // references at all.
            foreach (var refProp in referenceProperties) {
                try {
                    var propName = refProp.Key;
                    var prop = refProp.Value;
                    var propertyType = prop.PropertyType;

                    // Build the field prefix for this reference property
                    var refPropertyPrefix = string.IsNullOrEmpty(propertyPrefix)
                        ? propName
                        : $"{propertyPrefix}_{propName}";

                    // Look for Id field (like CompanyId)
                    var idFieldName = $"{refPropertyPrefix}Id";

                    // The Id column joins the prefix and the name with no underscore, unlike
                    // scalar columns: a top-level Company uses "CompanyId", and a Company under
                    // Department uses "Department_CompanyId".
                    if (propertyMap.TryGetValue(idFieldName, out var idIndex) && idIndex < row.Length &&
                        row[idIndex] != null) {
                        // Create the referenced entity
                        var refEntity = Activator.CreateInstance(propertyType);

                        // Set Id if property exists
                        var idProp = propertyType.GetProperty("Id");
                        if (idProp is { CanWrite: true }) {
                            var idValue = row[idIndex];
                            if (idValue != null) {
                                try {
                                    if (!idProp.PropertyType.IsAssignableFrom(idValue.GetType())) {
                                        idValue = Convert.ChangeType(idValue, idProp.PropertyType);
                                    }

                                    idProp.SetValue(refEntity, idValue);
                                } catch (Exception ex) {
                                    Console.WriteLine(
                                        $"-- Warning: Failed to set Id for {propName}: {ex.Message}");
                                }
                            }
                        }

                        // Set LocalName if available
                        var localNameProp = propertyType.GetProperty("LocalName");
                        // The names are set before the recursive pass. If the row also has
                        // prefix_Id, prefix_LocalName or prefix_EnglishName columns, that pass
                        // overwrites these values with them.
                        var localNameField = $"{refPropertyPrefix}LocalName";
                        // LocalName and EnglishName are copied without type conversion. A type
                        // mismatch throws inside SetValue and is logged, and the entity is kept.
                        if (localNameProp != null && propertyMap.TryGetValue(localNameField, out var localNameIndex) &&
                            localNameIndex < row.Length && localNameProp.CanWrite && row[localNameIndex] != null) {
                            try {
                                localNameProp.SetValue(refEntity, row[localNameIndex]);
                            } catch (Exception ex) {
                                Console.WriteLine(
                                    $"-- Warning: Failed to set LocalName for {propName}: {ex.Message}");
                            }
                        }

                        // Set EnglishName if available
                        var enNameProp = propertyType.GetProperty("EnglishName");
                        var enNameField = $"{refPropertyPrefix}EnglishName";
                        if (enNameProp is { CanWrite: true } && propertyMap.TryGetValue(enNameField, out var enNameIndex) &&
                            enNameIndex < row.Length && row[enNameIndex] != null) {
                            try {
                                enNameProp.SetValue(refEntity, row[enNameIndex]);
                            } catch (Exception ex) {
                                Console.WriteLine(
                                    $"-- Warning: Failed to set EnglishName for {propName}: {ex.Message}");
                            }
                        }

                        // Recursively process this referenced entity's properties if we haven't
                        // reached max depth yet
                        if (currentDepth + 1 <= maxDepth) {
                            // Get all properties of this entity type
                            var refEntityProperties = propertyType.GetProperties();

                            // Recursively process this entity's properties
                            BindDataToEntity(
                                refEntity,
                                row,
                                propertyMap,
                                refEntityProperties,
                                refPropertyPrefix,
                                currentDepth + 1,
                                maxDepth);
                        }

                        // Set the reference property
                        prop.SetValue(entity, refEntity);
                    }
                } catch (Exception ex) {
                    // A failure anywhere in one reference, including Activator.CreateInstance
                    // throwing for a type with no public parameterless constructor, is logged.
                    // That reference stays unset while the others continue.
                    Console.WriteLine($"-- Error binding reference property {refProp.Key}: {ex.Message}");
                }
            }
        }
    }


    public static string GetCronDescription(this Data.Services.Common.CronScheduleService cronScheduleService) {
        CronExpressionDescriptor.Options option = new CronExpressionDescriptor.Options {
            Use24HourTimeFormat = true,
            Locale = "en"
        };

        
        // The schedule's CronExpression is described in English with 24-hour times, whatever the
        // current culture.
        return CronExpressionDescriptor.ExpressionDescriptor.GetDescription(cronScheduleService.CronExpression, option);
    }

    /// <summary>True when the text equals one of the values (ordinal comparison).</summary>
    public static bool EqualsAny(this string value, params string[] values) => values.Contains(value);

    /// <summary>True when the flags value shares at least one set bit with the given flags.</summary>
    public static bool HasAnyFlag<T>(this T value, T flags) where T : struct, Enum
        => (Convert.ToInt64(value) & Convert.ToInt64(flags)) != 0;
}
