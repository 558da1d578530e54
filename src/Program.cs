/*
 * Runs one public instance method of a business class named on the command line, converting the
 * typed arguments to its parameters and printing what it returns. FindMethods finds the overloads
 * by name, and Inputs and Convert pick the first one the arguments fit. ReadSettings and
 * CreateSession build the Ldcommon session from the settings file and the environment, and Main
 * opens its connection only when the method takes that session. After the call the job object is
 * disposed, and the result and each out parameter are printed through Print and Text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Backoffice
{
    /// <summary>
    /// Starts one job of the business layer: Namespace.Class.Method and its arguments. The session
    /// comes from backoffice.settings.json, each value overridable by the environment variable
    /// BACKOFFICE_ and its name.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: Backoffice Namespace.Class.Method [argument ...] (DateTime as yyyy-MM-dd, DataTable as its XML file)";

        /// <summary>
        /// Exit codes: 2 when the job name or its arguments don't fit, 1 when the database cannot
        /// be opened or the job returns null or false, and 0 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            var loOut = Console.Out;
            // A name whose type or method is not found gives null here, which ends in the usage
            // message below.
            var laMethods = args.Length == 0 ? null : FindMethods(args[0]);
            // Only overloads whose typed inputs match the argument count are tried.
            // Arbitrageinterest has nine inputs, so it needs ten arguments counting the job name.
            var laCandidates = laMethods?.Where(m => Inputs(m).Count() == args.Length - 1).ToList();
            if (laCandidates == null || laCandidates.Count == 0)
            {
                // When overloads exist but none has that many inputs, their signatures are listed
                // to show what the job takes.
                Console.Error.WriteLine(Usage + (laMethods?.Count > 0 ? "; " + args[0] + " takes " + string.Join(" or ", laMethods.Select(Signature)) : string.Empty));
                return 2;
            }
            object[] laValues = null;
            // Each candidate is converted in turn, and laValues keeps the values of the first that
            // converts. FirstOrDefault stops there, so a later overload never overwrites them.
            var loMethod = laCandidates.FirstOrDefault(m => (laValues = Convert(m, args.Skip(1).ToArray())) != null);
            if (loMethod == null)
            {
                Console.Error.WriteLine("the arguments don't fit " + args[0] + Signature(laCandidates[0]));
                return 2;
            }

            // The settings are read and the session built for every job, even one that takes no
            // session, so a missing settings file ends the run here with an exception.
            var loSession = CreateSession(ReadSettings());
            // The connection is opened before the job runs because Arbitrageinterest, for one,
            // refuses a closed connection. Jobs without the Ldcommon session never touch the
            // database.
            if (loMethod.GetParameters().Any(p => p.ParameterType == typeof(Ldcommon.ldclasslibrary)))
            {
                try
                {
                    loSession.gcConn.Open();
                }
                catch (Oracle.ManagedDataAccess.Client.OracleException loEx)
                {
                    loOut.WriteLine("error: the database cannot be reached: " + loEx.Message);
                    return 1;
                }
            }
            // Convert left the session and out slots null. The Ldcommon slot gets the opened
            // session, and each of the other two session types gets a new empty object.
            for (int i = 0; i < laValues.Length; i++)
            {
                var loType = loMethod.GetParameters()[i].ParameterType;
                if (loType == typeof(Ldcommon.ldclasslibrary)) laValues[i] = loSession;
                else if (loType == typeof(LdAddon.ldclasslibrary)) laValues[i] = new LdAddon.ldclasslibrary();
                else if (loType == typeof(Ldmasters.ldclasslibrary)) laValues[i] = new Ldmasters.ldclasslibrary();
            }

            // The declaring class needs a public parameterless constructor, and each run gets its
            // own instance.
            var loJob = Activator.CreateInstance(loMethod.DeclaringType);
            object lvResult;
            try
            {
                // Invoke writes the values of out parameters back into laValues, which the loop
                // below prints.
                lvResult = loMethod.Invoke(loJob, laValues);
            }
            catch (TargetInvocationException loEx)
            {
                // A job whose own error handling fails (on a hidden text, say) ends here, not in a crash.
                lvResult = null;
                // The job's exception is unwrapped to its type and message. The run then prints a
                // null result and exits 1.
                loOut.WriteLine("error: " + loEx.InnerException.GetType().Name + ": " + loEx.InnerException.Message);
            }
            finally
            {
                (loJob as IDisposable)?.Dispose();
            }
            Print(loOut, lvResult);
            // An out table or data set prints its name with a colon and then the table; any other
            // out value prints as name=value.
            foreach (var loParameter in loMethod.GetParameters().Where(p => p.IsOut))
            {
                object lvValue = laValues[loParameter.Position];
                loOut.WriteLine(loParameter.Name + (lvValue is DataTable || lvValue is DataSet ? ":" : "=" + Text(lvValue)));
                if (lvValue is DataTable || lvValue is DataSet) Print(loOut, lvValue);
            }
            // The session message is printed whether it reports success or an error, since jobs
            // also leave text such as a feed count there.
            if (!string.IsNullOrEmpty(loSession.gcErrormessage))
                loOut.WriteLine("gcErrormessage: " + loSession.gcErrormessage);
            // A void job's Invoke also yields null, so it exits 1 as well. Any other result,
            // including an empty table, exits 0.
            return lvResult == null || false.Equals(lvResult) ? 1 : 0;
        }

        /// <summary>
        /// The text after the last dot is the method and the rest is the full type name within this
        /// assembly. For example, belbenix.ArbitrageInterestService.Arbitrageinterest gives type
        /// belbenix.ArbitrageInterestService and method Arbitrageinterest. A name with no dot, a
        /// leading dot or an unknown type gives null, and only methods the type declares itself are
        /// found.
        /// </summary>
        private static List<MethodInfo> FindMethods(string tcJob)
        {
            int lnDot = tcJob.LastIndexOf('.');
            var loType = lnDot > 0 ? typeof(Program).Assembly.GetType(tcJob.Substring(0, lnDot)) : null;
            return loType?.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.Name == tcJob.Substring(lnDot + 1)).ToList();
        }

        private static string Signature(MethodInfo toMethod) =>
            "(" + string.Join(", ", Inputs(toMethod).Select(p => p.ParameterType.Name + " " + p.Name)) + ")";

        private static bool IsSession(Type toType) =>
            toType == typeof(Ldcommon.ldclasslibrary) || toType == typeof(LdAddon.ldclasslibrary) || toType == typeof(Ldmasters.ldclasslibrary);

        // The parameters a user types: all but the sessions and the out parameters.
        private static IEnumerable<ParameterInfo> Inputs(MethodInfo toMethod) =>
            toMethod.GetParameters().Where(p => !p.IsOut && !IsSession(p.ParameterType));

        /// <summary>
        /// Builds the argument array for one overload, taking the typed arguments in order, one for
        /// each input parameter. It returns null when any text fails to convert, so that Main can
        /// try the next overload.
        /// </summary>
        private static object[] Convert(MethodInfo toMethod, string[] taArguments)
        {
            var laParameters = toMethod.GetParameters();
            var laValues = new object[laParameters.Length];
            int lnNext = 0;
            try
            {
                foreach (var loParameter in laParameters)
                {
                    // A ref parameter is converted to its element type. Out parameters and
                    // sessions take no typed argument.
                    var loType = loParameter.ParameterType.IsByRef ? loParameter.ParameterType.GetElementType() : loParameter.ParameterType;
                    if (loParameter.IsOut || IsSession(loType)) continue;
                    string lcText = taArguments[lnNext++];
                    if (loType == typeof(DataTable))
                    {
                        var loTable = new DataTable();
                        // The argument is the path of an XML file, which ReadXml loads into the
                        // table.
                        loTable.ReadXml(lcText);
                        laValues[loParameter.Position] = loTable;
                    }
                    else
                        laValues[loParameter.Position] = loType == typeof(DateTime)
                            ? DateTime.ParseExact(lcText, "yyyy-MM-dd", CultureInfo.InvariantCulture)
                            : System.Convert.ChangeType(lcText, loType, CultureInfo.InvariantCulture);
                }
                return laValues;
            }
            catch (Exception loEx) when (loEx is FormatException || loEx is InvalidCastException || loEx is OverflowException || loEx is IOException || loEx is UnauthorizedAccessException || loEx is System.Xml.XmlException)
            {
                // Only conversion, file and XML errors count as a misfit; any other exception
                // escapes Convert.
                return null;
            }
        }

        private static Dictionary<string, string> ReadSettings()
        {
            // BACKOFFICE_SETTINGS can name another settings file; otherwise the file beside the
            // executable is read.
            string lcFile = Environment.GetEnvironmentVariable("BACKOFFICE_SETTINGS") ?? Path.Combine(AppContext.BaseDirectory, "backoffice.settings.json");
            var loSettings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(lcFile));
            // Values in the file must be JSON strings, since they fill a string dictionary. Only
            // keys already in the file can be overridden: with gcUserid in the file and
            // BACKOFFICE_gcUserid set, the environment value wins.
            foreach (var lcKey in loSettings.Keys.ToList())
                loSettings[lcKey] = Environment.GetEnvironmentVariable("BACKOFFICE_" + lcKey) ?? loSettings[lcKey];
            return loSettings;
        }

        /// <summary>The session of the settings: each setting fills the ldclasslibrary field of its name.</summary>
        public static Ldcommon.ldclasslibrary CreateSession(Dictionary<string, string> toSettings)
        {
            // ConnectionString must be present in the settings, or the lookup throws here.
            var loSession = new Ldcommon.ldclasslibrary { gcConn = new Oracle.ManagedDataAccess.Client.OracleConnection(toSettings["ConnectionString"]) };
            foreach (var loField in typeof(Ldcommon.ldclasslibrary).GetFields())
            {
                // Settings that name no public field are ignored, and fields with no setting keep
                // their defaults.
                if (!toSettings.TryGetValue(loField.Name, out var lcValue)) continue;
                // A string-array setting is a comma list, so "B1, B2," becomes B1 and B2, with
                // blanks dropped and entries trimmed. Other fields convert with the invariant
                // culture, so an int field takes "1" and a bool field takes "true".
                if (loField.FieldType == typeof(string[]))
                    loField.SetValue(loSession, lcValue.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
                else
                    loField.SetValue(loSession, System.Convert.ChangeType(lcValue, loField.FieldType, CultureInfo.InvariantCulture));
            }
            return loSession;
        }

        /// <summary>
        /// Formats a value for output. Null and DBNull print as empty, a midnight date as
        /// yyyy-MM-dd, a date with a time with its seconds, and anything else in the invariant
        /// culture.
        /// </summary>
        private static string Text(object tvValue) => tvValue switch
        {
            null => string.Empty,
            DBNull => string.Empty,
            DateTime ldDate => ldDate.TimeOfDay == TimeSpan.Zero ? ldDate.ToString("yyyy-MM-dd") : ldDate.ToString("yyyy-MM-dd HH:mm:ss"),
            _ => System.Convert.ToString(tvValue, CultureInfo.InvariantCulture)
        };

        private static void Print(TextWriter toOut, object tvResult)
        {
            // A DataSet prints every table and a DataTable just itself. Anything else prints as
            // text, and null prints nothing.
            var laTables = tvResult is DataSet loSet ? loSet.Tables.Cast<DataTable>() : tvResult is DataTable loOne ? new[] { loOne } : null;
            if (laTables == null)
            {
                if (tvResult != null) toOut.WriteLine(Text(tvResult));
                return;
            }
            foreach (var loTable in laTables)
            {
                // Each table prints a tab-separated header of column names, then one tab-separated
                // line per row, with no blank line between tables.
                toOut.WriteLine(string.Join("\t", loTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow loRow in loTable.Rows)
                    toOut.WriteLine(string.Join("\t", loRow.ItemArray.Select(Text)));
            }
        }
    }
}
