/*
 * Builds an Oracle query from resource-table text plus optional exchange, book type, settlement
 * and firm filters. It runs the query on the connection held by loLdcommon and stores the filled
 * DataTable in fourthTable. The outcome is reported through loLdcommon.gcErrormessage. A closed
 * connection, or a 32-bit process on a 64-bit OS, returns early with a message. Success leaves a
 * message with the row count. An exception leaves a message with the method name and a parsed line
 * number, then writes an error log entry. The caller must open loLdcommon.gcConn before calling.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {

        public void getTurninclbrok(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode,
            int tnStartsettlement, int tnEndSettlement, System.DateTime tdStartdate, System.DateTime tdEnddate,
            int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring,
            int tnIgnoreexchange, int tnSebiturnover, int tnAdjustrefund, string tcFirmnumber, Ldcommon.ldclasslibrary loLdcommon)
        {
            // This is declared outside the try so the catch block can log whatever SQL had been
            // built when the failure happened, or an empty string if none had been built yet.
            string lcSqlstring = string.Empty;

            try
            {
                // The method does not open the connection itself. Returning here leaves
                // fourthTable and the adapter untouched.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(1);
                    return;
                }

                if (Environment.Is64BitOperatingSystem == true)
                {
                    // Only this early exit closes the connection. The closed-connection exit above
                    // and the normal path leave its state as it is.
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return;
                    }
                }

                string lcWhereexch = string.Empty;
                string lcWherebook = string.Empty;
                string lcwheresett = string.Empty;
                string lcWherefirm = string.Empty;

                string lcTablename = string.Empty;
                string lcTablename2 = string.Empty;

                DataTable loDatatable = new DataTable();

                // The exchange filter applies only when tnEntireexchange is 0. A null code becomes
                // empty, and single quotes are doubled so the value cannot end the quoted literal
                // early.
                lcWhereexch = tnEntireexchange == 0 ? Resources.StringTable.ReadString(2146862) + (tcExchangecode ?? string.Empty).Replace("'", "''") + Resources.StringTable.ReadString(375) : "";
                // Both flags must be 0, so choosing the entire exchange also drops the book type
                // filter even when tnEntirebooktype is 0.
                lcWherebook = tnEntireexchange == 0 && tnEntirebooktype == 0 ? Resources.StringTable.ReadString(2146935) + (tcBooktypecode ?? string.Empty).Replace("'", "''") + Resources.StringTable.ReadString(375) : "";

                lcwheresett = "";
                if (tnEntireexchange == 0 && tnEntirebooktype == 0)
                {
                    // With equal bounds a single-value fragment is used. With 5 and 9, the result
                    // is fragment + "5" + fragment + "9" + closing fragment. Integers need no
                    // quote escaping.
                    if (tnStartsettlement == tnEndSettlement)
                    {
                        lcwheresett = Resources.StringTable.ReadString(2147016) + tnStartsettlement.ToString();
                    }
                    else
                    {
                        lcwheresett = Resources.StringTable.ReadString(2147083) + tnStartsettlement.ToString() + Resources.StringTable.ReadString(2147152) + tnEndSettlement.ToString() + Resources.StringTable.ReadString(5646);
                    }
                }

                lcWherefirm = tnIgnorefirmnumber == 0 ? Resources.StringTable.ReadString(2147221) + (tcFirmnumber ?? string.Empty).Replace("'", "''") + Resources.StringTable.ReadString(375) : "";


                // The test is "> 0", so a match at position 0 does not trigger the replacement.
                if (tcMainstring.IndexOf(Resources.StringTable.ReadString(2137008)) > 0)
                {
                    tcMainstring = tcMainstring.Replace(Resources.StringTable.ReadString(2147298), Resources.StringTable.ReadString(2147313));
                }


                // Math.Abs makes negative selections pick the same tables as positive ones, so
                // -207 behaves like 207. Any value not listed leaves both table names empty. For
                // int.MinValue, Math.Abs throws, and the catch block handles it.
                int PassArg = Math.Abs(tnAngleselection);
                switch (PassArg)
                {
                    case 7:
                    case 207:
                        lcTablename2 = Resources.StringTable.ReadString(2147356);
                        lcTablename = Resources.StringTable.ReadString(2147518);
                        break;
                    case 17:
                    case 217:
                        lcTablename2 = Resources.StringTable.ReadString(2147635);
                        lcTablename = Resources.StringTable.ReadString(2147793);
                        break;
                }


                PassArg = Math.Abs(tnAngleselection);

                // Only 17 and 217 take this query shape. Every other value, including unlisted
                // ones, takes the else branch.
                if (PassArg == 17 || PassArg == 217)
                {
                    lcSqlstring = Resources.StringTable.ReadString(403064) + lcTablename2;
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2147906);
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2148015);
                    // Both dates are rendered as text with the same resource format string and
                    // spliced into the SQL rather than passed as parameters.
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2148134) + tdStartdate.ToString(Resources.StringTable.ReadString(435)) + Resources.StringTable.ReadString(833966);
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2148229) + tdEnddate.ToString(Resources.StringTable.ReadString(435)) + Resources.StringTable.ReadString(2148322);
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2148466) + lcWhereexch + lcWherebook;
                    // tcMainstring (possibly rewritten above) and tcSubstring are appended
                    // verbatim after the built filters. Empty filters add nothing.
                    lcSqlstring = lcSqlstring + lcwheresett + lcWherefirm + tcMainstring + tcSubstring + Resources.StringTable.ReadString(5646) + lcTablename;
                }
                else
                {
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(403064) + lcTablename2;
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2147906);
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2148569) + tdStartdate.ToString(Resources.StringTable.ReadString(435)) + Resources.StringTable.ReadString(833966);
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2148783) + tdEnddate.ToString(Resources.StringTable.ReadString(435)) + Resources.StringTable.ReadString(2148874);
                    lcSqlstring = lcSqlstring + Resources.StringTable.ReadString(2149018) + lcWhereexch + lcWherebook;
                    lcSqlstring = lcSqlstring + lcwheresett + lcWherefirm + tcMainstring + tcSubstring + Resources.StringTable.ReadString(5646) + lcTablename;
                }

                // The adapter is kept on loLdcommon, replacing any adapter stored there before.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // fourthTable is assigned only when Fill succeeds. On an exception it keeps its
                // previous value.
                fourthTable = loDatatable;
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception ex)
            {
                // PassLineno stays 0 unless the pattern matches past the start of the stack trace
                // and the digits following the second marker (offset by 6) parse as an integer.
                int PassLineno = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, Resources.StringTable.ReadString(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, Resources.StringTable.ReadString(12078)).Index > 0)
                    {
                        int.TryParse(System.Text.RegularExpressions.Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf(Resources.StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out PassLineno);
                    }
                }
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + ex.Message + System.Environment.NewLine + Resources.StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + Resources.StringTable.ReadString(12170) + Convert.ToString(PassLineno);
                // The log entry carries the firm number and the SQL text, so the failing statement
                // can be inspected afterwards.
                loLdcommon.WriteToErrorLog(Resources.StringTable.ReadString(2149123), ex.StackTrace, loLdcommon.gcErrormessage, tcFirmnumber, Resources.StringTable.ReadString(5646), lcSqlstring);
            }
        }
    }
}
