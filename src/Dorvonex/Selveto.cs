/*
 * Reads client-related rows from an Oracle connection held on an ldclasslibrary object, and turns
 * earlier-saved XML tables into delimited text files. The five query methods share one pattern.
 * Each checks that the shared connection is open and that a 64-bit OS is not running a 32-bit
 * process. It then builds SQL from string-table fragments plus the escaped firm number and an
 * optional filter or code range, fills one DataTable through the shared adapter, and wraps it in a
 * DataSet. The export method loads five XML tables with ReadXml and writes one text file per
 * table, returning the list of written paths. Every public method returns null on failure with
 * text in gcErrormessage, and its finally block disposes and nulls gcConn and moDataadapter, so
 * the caller must supply a fresh open connection before each call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Ldcommon;
 
using OracleX = Oracle.ManagedDataAccess.Client;
 
namespace Dorvonex
{
    /// <summary>
    /// Keeps no fields of its own: all state, such as the connection, adapter, firm number, user id
    /// and error text, is read from or written to the ldclasslibrary argument of each call.
    /// </summary>
    public class Selveto : Business.BllDisposable
    {
        /// <summary>
        /// Does no setup, because every method takes what it needs from its arguments.
        /// </summary>
        public Selveto()
        {}
        /// <summary>
        /// Returns a DataSet holding one named table of client rows for the current firm and
        /// financial year, or null with gcErrormessage set. A non-empty tcClientfilter takes
        /// precedence over the code range; the range is used only when tnEntireClient is 0. Unlike
        /// the bank, DP and nominee queries, an empty result is treated as failure here.
        /// </summary>
        public DataSet getClientdetails(ldclasslibrary loLdcommon, int tnEntireClient, string tcStartclientcode, string tcEndclientcode, string tcClientfilter)
        {
            string lcSqlstr = string.Empty;
            string lcClientFilter = string.Empty;
 
            try
            {
                // Requires the caller to have opened gcConn already. Even this early return runs
                // the finally block, so gcConn is disposed and set to null here too.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
 
                    loLdcommon.gcErrormessage = ReadText(1870567);
                    return null;
                }
                // Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS the check
                // passes. The connection is closed before returning, and the finally block then
                // disposes it.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = ReadText(1870775);
 
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Quotes in the filter are doubled by SqlValue first, and the stored replacement
                // is applied after that, so the replacement text is not itself quote-doubled. For
                // example "it's" becomes "it''s" before the Replace call. An empty or null filter
                // leaves lcClientFilter as an empty string.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientFilter = ReadText(1870900) + SqlValue(tcClientfilter).Replace(ReadText(30982), ReadText(1870949)) + ReadText(31026);
                }
                // Builds the fixed part of the query by concatenating stored fragments in the
                // listed order. Several ids recur (for example 1872836 and 1875195), so the same
                // fragment is reused at more than one place and the order cannot be changed
                // without changing the query.
                lcSqlstr = ReadText(1870996, 1871079, 1871160, 1871273, 1871386, 1871499, 1871588, 1871643, 1871738, 1871795,
                    1871896, 1313911, 1871957, 1872082, 1872137, 1872192, 1872277, 1872332, 1872389, 1872486,
                    1872601, 1872702, 1872836, 1872996, 396678, 1873043, 1873138, 1873201, 1873264, 1873331,
                    1873396, 1873558, 1873619, 1873680, 1873783, 1873840, 1873897, 1873952, 1874009, 1874066,
                    1874121, 1874176, 1874316, 1874377, 1874454, 1874513, 1874584, 1874647, 1874694, 1874749,
                    1874808, 1874907, 1874968, 1875031, 1872836, 1875094, 1875195, 1875232, 1875273, 1872836,
                    1875350, 1875195, 1875232, 1875451, 1872836, 1875528, 1875195, 1875629, 1875668, 1872836,
                    1875745, 1875195, 1875232, 1875838, 1872836, 1875899, 1875195, 1875232, 1875994, 1872836,
                    1876057, 1875195, 1875232, 1876174, 1872836, 1876241, 1875195, 1875232, 1876340, 1876407,
                    1876464, 1876596, 1876647, 1876698, 1876749, 1876800, 1876851, 1876902, 1876955, 1877000,
                    1877111, 1877232, 1877345, 1877428, 1877535, 1877634, 1877761, 1877886);
                // The financial year goes in through ToString() and is not passed through
                // SqlValue, unlike the text values below.
                lcSqlstr = lcSqlstr + ReadText(1878007) + loLdcommon.gnFinancialyear.ToString() + ReadText(1081995);
                lcSqlstr += ReadText(1878082, 1878185, 1878304, 1878419, 1878629, 1878771);
                // The firm number is passed through SqlValue, so any single quote in it is doubled
                // before it lands between the stored prefix and suffix.
                lcSqlstr = lcSqlstr + ReadText(1879025) + SqlValue(loLdcommon.gcFirmnumber) + ReadText(136157);
                lcSqlstr += ReadText(1879082);
                // The filter is appended after all fixed conditions; when no filter was given this
                // appends an empty string.
                lcSqlstr += lcClientFilter;
                // Any non-zero tnEntireClient means no range restriction. Traced cases: 0 with no
                // filter adds the start/end range; 0 with a filter uses only the filter; 1 with or
                // without a filter adds no range.
                if (tnEntireClient == 0)
                {
                    if (string.IsNullOrWhiteSpace(lcClientFilter))
                    {
                        // A null start or end code makes SqlValue return null, and C# string
                        // concatenation treats null as empty, so the condition is built with
                        // nothing between the stored texts.
                        lcSqlstr = lcSqlstr + ReadText(1879165) + SqlValue(tcStartclientcode) + ReadText(375);
                        lcSqlstr = lcSqlstr + ReadText(1879214) + SqlValue(tcEndclientcode) + ReadText(375);
                    }
                }
                // The adapter is stored on the shared object rather than in a local so the finally
                // block can dispose it on every path.
                loLdcommon.moDataadapter = new OracleX.OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);

                DataTable loDt = new DataTable();

                loLdcommon.moDataadapter.Fill(loDt);

                // No rows counts as failure: the connection is closed, a stored message is set and
                // null is returned, so callers cannot tell an empty result from an error except by
                // gcErrormessage.
                if (loDt.Rows.Count == 0)
                {

                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loLdcommon.gcErrormessage = ReadText(1879263);
                    return null;
                }
                // Cleared once the query has run; the catch block logs lcSqlstr, so an exception
                // after this point would log no SQL text.
                lcSqlstr = null;
                // The DataSet holds exactly this one table, under a name taken from the string
                // table.
                loDt.TableName = ReadText(1718521);

                DataSet loDs = new DataSet();
                loDs.Tables.Add(loDt);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return loDs;
            }
            catch (Exception e)
            {

                // Tries to pull a line-number tail out of the stack trace using stored pattern
                // texts. A match at index 0 is ignored. The substring starts 6 characters after
                // the first occurrence of the second stored text; if IndexOf returns -1, it starts
                // at position 5.
                string stLinNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, ReadText(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, ReadText(12078)).Index > 0)
                    {
                        stLinNo = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(ReadText(12089), 0) + 6));
                    }
                }
                // The stored message text, the exception message, a newline, the method name from
                // reflection and the extracted tail are joined into the error text the caller
                // reads.
                loLdcommon.gcErrormessage = ReadText(12102) + e.Message + Environment.NewLine
                    + ReadText(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ReadText(44135) + stLinNo;
                // Passes the method name, stack trace, composed message, firm number, a stored
                // text and the SQL built so far to the shared error log, so the failing statement
                // can be inspected.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, ReadText(5646), lcSqlstr);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
 
            finally
            {
                // Runs on success, failure and every early return. Both shared objects end up
                // disposed and null, so any later use of gcConn on the same ldclasslibrary needs a
                // new connection assigned first.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
 
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
 
            }
        }

        /// <summary>
        /// Returns a DataSet with one named table of client bank rows for the firm, filtered in the
        /// same way as getClientdetails but without the financial year. An empty result still
        /// yields a DataSet with an empty table rather than null.
        /// </summary>
        public DataSet getClientbankdetails(ldclasslibrary loLdcommon, int tnEntireClient, string tcStartclientcode, string tcEndclientcode, string tcClientfilter)
        {
            string lcSqlstr = string.Empty;
            string lcClientFilter = string.Empty;

            try
            {
                // Same precondition as the other queries: gcConn must already be open, and the
                // finally block disposes it even on this return.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ReadText(1870567);
                    return null;
                }
                // Rejects a 32-bit process on a 64-bit OS and closes the connection before
                // returning null.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = ReadText(1870775);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Builds the optional filter clause the same way as the other queries, escaping
                // quotes before the stored replacement.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientFilter = ReadText(1870900) + SqlValue(tcClientfilter).Replace(ReadText(30982), ReadText(1870949)) + ReadText(31026);
                }
                // Fixed part of the bank query, joined from stored fragments in order.
                lcSqlstr = ReadText(1879304, 1879387, 1879492, 1879579, 1879634, 1879679, 1879708, 1879840, 1879875, 1879908,
                    1879943, 1880012, 1880061, 1880132, 1880233, 1880326, 1880401, 1880504);
                lcSqlstr = lcSqlstr + ReadText(1879025) + SqlValue(loLdcommon.gcFirmnumber) + ReadText(136157);
                // Three stored fragments follow the firm condition; the first is the same text the
                // other queries append after their firm condition.
                lcSqlstr += ReadText(1879082, 1880599, 1880714);
                lcSqlstr += lcClientFilter;
                // The start/end range is added only for tnEntireClient 0 with no filter clause.
                if (tnEntireClient == 0)
                {
                    if (string.IsNullOrWhiteSpace(lcClientFilter))
                    {
                        lcSqlstr = lcSqlstr + ReadText(1879165) + SqlValue(tcStartclientcode) + ReadText(375);
                        lcSqlstr = lcSqlstr + ReadText(1879214) + SqlValue(tcEndclientcode) + ReadText(375);
                    }
                }
                loLdcommon.moDataadapter = new OracleX.OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);

                DataTable loDt = new DataTable();

                // The row count Fill returns does not decide anything; a zero count still falls
                // through to build and return the DataSet.
                int rows = loLdcommon.moDataadapter.Fill(loDt);

                loDt.TableName = ReadText(1880811);
                DataSet loDs = new DataSet();
                loDs.Tables.Add(loDt);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Cleared after the connection is closed, so an exception from here on would log
                // no SQL.
                lcSqlstr = null;

                return loDs;
            }
            catch (Exception e)
            {

                string stLinNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, ReadText(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, ReadText(12078)).Index > 0)
                    {
                        stLinNo = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(ReadText(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = ReadText(12102) + e.Message + Environment.NewLine
                    + ReadText(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ReadText(44135) + stLinNo;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, ReadText(5646), lcSqlstr);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            finally
            {
                // Disposes and nulls the adapter and connection on every path, as in the other
                // methods.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }
        }

        /// <summary>
        /// Returns a DataSet with one named table of client DP rows for the firm, using the same
        /// filter and range rules as the other queries. An empty result is returned as an empty
        /// table, not null.
        /// </summary>
        public DataSet getClientdpdetails(ldclasslibrary loLdcommon, int tnEntireClient, string tcStartclientcode, string tcEndclientcode, string tcClientfilter)
        {
            string lcSqlstr = string.Empty;
            string lcClientFilter = string.Empty;

            try
            {
                // gcConn must be open on entry; the finally block disposes it even on this early
                // return.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {

                    loLdcommon.gcErrormessage = ReadText(1870567);
                    return null;
                }
                // Rejects a 32-bit process on a 64-bit OS, closing the connection first.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = ReadText(1870775);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Optional filter clause, escaped and wrapped as in the other queries.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientFilter = ReadText(1870900) + SqlValue(tcClientfilter).Replace(ReadText(30982), ReadText(1870949)) + ReadText(31026);
                }

                // Fixed part of the DP query. Some fragment ids (1879679, 1879875) also appear in
                // the bank query, so changing the stored text for them changes both queries.
                lcSqlstr = ReadText(1880832, 1880917, 1881016, 1881127, 1881186, 1881217, 1881338, 1881437, 1881468, 1881529,
                    1879679, 1881580, 1881665, 1879875, 1881698, 1881731, 1881786, 1881837, 1881886, 1881933,
                    1881982, 1882073, 1882140, 1882217, 1882298);
                lcSqlstr = lcSqlstr + ReadText(1879025) + SqlValue(loLdcommon.gcFirmnumber) + ReadText(136157);
                // Appends the stored text shared by all queries after the firm condition, plus one
                // fragment specific to this query.
                lcSqlstr += ReadText(1879082, 1882401);
                lcSqlstr += lcClientFilter;
                // Range applied only for tnEntireClient 0 with no filter clause.
                if (tnEntireClient == 0)
                {
                    if (string.IsNullOrWhiteSpace(lcClientFilter))
                    {
                        lcSqlstr = lcSqlstr + ReadText(1879165) + SqlValue(tcStartclientcode) + ReadText(375);
                        lcSqlstr = lcSqlstr + ReadText(1879214) + SqlValue(tcEndclientcode) + ReadText(375);
                    }
                }
                loLdcommon.moDataadapter = new OracleX.OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);

                DataTable loDt = new DataTable();

                // Fill adds the rows to loDt; its count is not checked here.
                loLdcommon.moDataadapter.Fill(loDt);
                loDt.TableName = ReadText(1882458);

                DataSet loDs = new DataSet();
                loDs.Tables.Add(loDt);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Cleared after the connection is closed, as in the other queries.
                lcSqlstr = null;

                return loDs;
            }
            catch (Exception e)
            {

                string stLinNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, ReadText(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, ReadText(12078)).Index > 0)
                    {
                        stLinNo = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(ReadText(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = ReadText(12102) + e.Message + Environment.NewLine
                    + ReadText(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ReadText(44135) + stLinNo;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, ReadText(5646), lcSqlstr);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            finally
            {
                // Disposes and nulls the adapter and connection on every path.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }
        }


        /// <summary>
        /// Returns a DataSet with one named table of client product rows for the firm, or null. As
        /// in getClientdetails, an empty result is reported as failure.
        /// </summary>
        public DataSet getClientProductdetails(ldclasslibrary loLdcommon, int tnEntireClient, string tcStartclientcode, string tcEndclientcode, string tcClientfilter)
        {
            string lcSqlstr = string.Empty;
            string lcClientFilter = string.Empty;

            try
            {
                // gcConn must be open on entry; the finally block disposes it even on this return.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {

                    loLdcommon.gcErrormessage = ReadText(1870567);
                    return null;
                }
                // Rejects a 32-bit process on a 64-bit OS, closing the connection before returning
                // null.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = ReadText(1870775);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Optional filter clause, built as in the other queries.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientFilter = ReadText(1870900) + SqlValue(tcClientfilter).Replace(ReadText(30982), ReadText(1870949)) + ReadText(31026);
                }
                // Fixed part of the product query, joined from stored fragments in order.
                lcSqlstr = ReadText(1882475, 1882558, 1882611, 1882662, 1882715, 1882768, 1882819, 1882898, 1882953, 1883012,
                    1883079, 1883132, 1883195, 1883262, 1883325, 1883388, 1883441, 1883488, 1883533, 1883578,
                    1883621, 1883674, 1883727);
                lcSqlstr = lcSqlstr + ReadText(1879025) + SqlValue(loLdcommon.gcFirmnumber) + ReadText(136157);
                // This query appends its own two fragments after the firm condition instead of the
                // text the other queries use there.
                lcSqlstr += ReadText(1883756, 1883841);
                lcSqlstr += lcClientFilter;
                // Range applied only for tnEntireClient 0 with no filter clause.
                if (tnEntireClient == 0)
                {
                    if (string.IsNullOrWhiteSpace(lcClientFilter))
                    {
                        lcSqlstr = lcSqlstr + ReadText(1879165) + SqlValue(tcStartclientcode) + ReadText(375);
                        lcSqlstr = lcSqlstr + ReadText(1879214) + SqlValue(tcEndclientcode) + ReadText(375);
                    }
                }
            loLdcommon.moDataadapter = new OracleX.OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);

                DataTable loDt = new DataTable();

                int iRes = loLdcommon.moDataadapter.Fill(loDt);

                // No rows means failure: the connection is closed, a stored message is set, the
                // empty table is disposed and null is returned.
                if (loDt.Rows.Count == 0)
                {

                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loLdcommon.gcErrormessage = ReadText(1879263);
                    loDt?.Dispose();
                    return null;
                }
                // The returned DataSet holds only this one named table.
                loDt.TableName = ReadText(1883936);

                DataSet loDs = new DataSet();
                loDs.Tables.Add(loDt);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstr = null;

                return loDs;
            }
            catch (Exception e)
            {

                string stLinNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, ReadText(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, ReadText(12078)).Index > 0)
                    {
                        stLinNo = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(ReadText(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = ReadText(12102) + e.Message + Environment.NewLine
                    + ReadText(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ReadText(44135) + stLinNo;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, ReadText(5646), lcSqlstr);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            finally
            {
                // Disposes and nulls the adapter and connection on every path.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }
        }

        /// <summary>
        /// Returns a DataSet with one named table of client nominee rows for the firm, or null on
        /// error. An empty result still returns a DataSet, and no financial year is used.
        /// </summary>
        public DataSet getClientNomineeDt(ldclasslibrary loLdcommon, int tnEntireClient, string tcStartclientcode, string tcEndclientcode, string tcClientfilter)
        {
            string lcSqlstr = string.Empty;
            string lcClientFilter = string.Empty;

            try
            {
                // gcConn must be open on entry; the finally block disposes it even on this return.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {

                    loLdcommon.gcErrormessage = ReadText(1870567);
                    return null;
                }
                // Rejects a 32-bit process on a 64-bit OS, closing the connection first.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = ReadText(1870775);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Optional filter clause, built as in the other queries.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientFilter = ReadText(1870900) + SqlValue(tcClientfilter).Replace(ReadText(30982), ReadText(1870949)) + ReadText(31026);
                }
                // Fixed part of the nominee query, assembled from the largest set of stored
                // fragments in this class; their order forms the statement.
                lcSqlstr = ReadText(1883963, 1884048, 1884163, 1884295, 1884412, 1884527, 1884654, 1884777, 1884894, 1885021,
                    1885161, 1885317, 1885465, 1885605, 1885757, 1885899, 1886041, 1886181, 1886313, 1886459,
                    1886603, 1886720, 1886845, 1886981, 1887113, 1887232, 1887359, 1887505, 1887635, 1887781,
                    1887820, 1887966, 1888011, 1888060, 1888220, 1888380, 1888540, 1888591, 1888628, 1888729,
                    1888780, 1888907, 1888954, 1889005, 1889046, 1889135, 1889228, 1889253, 1889302, 1889327,
                    1889360, 1889389, 1889494, 1889579, 1889622, 1889713, 1889760, 1889797, 1889840, 1889879,
                    1889930, 1889971, 1890072, 1890183, 1890292, 1890405, 1890522, 1890633, 1890718, 1890843,
                    1890973, 1891096, 1891193, 1891316, 1891443, 1891564, 1891659, 1891764, 1891877, 1891984,
                    1892067, 1892184, 1892309, 1892428, 1892523, 1892638, 1892761, 1892878, 1892971, 1893032,
                    1893121, 1893188, 1893295, 1893410, 1893519, 1893622, 1893735, 1893842, 1893949, 1894062);
                // The firm condition here uses a different stored prefix and suffix than the other
                // four queries, so editing one pair does not affect the other.
                lcSqlstr = lcSqlstr + ReadText(1894153) + SqlValue(loLdcommon.gcFirmnumber) + ReadText(72583);
                lcSqlstr += ReadText(1879082);
                lcSqlstr += lcClientFilter;
                // Range applied only for tnEntireClient 0 with no filter clause.
                if (tnEntireClient == 0)
                {
                    if (string.IsNullOrWhiteSpace(lcClientFilter))
                    {
                        lcSqlstr = lcSqlstr + ReadText(1879165) + SqlValue(tcStartclientcode) + ReadText(375);
                        lcSqlstr = lcSqlstr + ReadText(1879214) + SqlValue(tcEndclientcode) + ReadText(375);
                    }
                }
            loLdcommon.moDataadapter = new OracleX.OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);

                DataTable loDt = new DataTable();

                // The row count from Fill is not used to reject an empty result.
                int iRes = loLdcommon.moDataadapter.Fill(loDt);

                loDt.TableName = ReadText(1894242);

                DataSet loDs = new DataSet();
                loDs.Tables.Add(loDt);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstr = null;

                return loDs;
            }
            catch (Exception e)
            {

                string stLinNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, ReadText(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, ReadText(12078)).Index > 0)
                    {
                        stLinNo = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(ReadText(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = ReadText(12102) + e.Message + Environment.NewLine
                    + ReadText(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ReadText(44135) + stLinNo;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, ReadText(5646), lcSqlstr);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            finally
            {
                // Disposes and nulls the adapter and connection on every path.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }
        }
        /// <summary>
        /// Turns five XML files (client, bank, DP, product, nominee) into five delimited text files
        /// under tcFilepath, or the temp folder if tcFilepath is blank. It returns the table of
        /// written paths, which is also passed out through tblFilename. The connection is needed
        /// only for the one query that gives that table its columns.
        /// </summary>
        public DataTable getcanaraclientexport(ldclasslibrary loLdcommon, string tcFilepath, string tcCanClientFile, string tcCanBnkFile, string tcCanDpFile, string tcProductDetFile, string tcNomineeDtFile, out DataTable tblFilename)
        {
            // Assigned first so the out argument holds a table on every return, including the
            // early null returns below.
            tblFilename = new DataTable();
            System.IO.StreamWriter writer = null;
            string lcFilePath;
            try
            {
                lcFilePath = string.Empty;

                // Like the query methods, this needs an open gcConn, and the finally block
                // disposes it on this return as well.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {

                    loLdcommon.gcErrormessage = ReadText(1);
                    return null;
                }
                // Same 64-bit process check as the query methods, with its own stored message.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = ReadText(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The five input files are checked in order, and the first missing one stops the
                // method with a message that includes its trimmed path. No output file is written
                // unless all five exist.
                if (!System.IO.File.Exists(tcCanClientFile))
                {
                    loLdcommon.gcErrormessage = ReadText(1894257) + tcCanClientFile.Trim() + ReadText(420965);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (!System.IO.File.Exists(tcCanBnkFile))
                {
                    loLdcommon.gcErrormessage = ReadText(1894292) + tcCanBnkFile.Trim() + ReadText(420965);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (!System.IO.File.Exists(tcCanDpFile))
                {
                    loLdcommon.gcErrormessage = ReadText(1894337) + tcCanDpFile.Trim() + ReadText(420965);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (!System.IO.File.Exists(tcProductDetFile))
                {
                    loLdcommon.gcErrormessage = ReadText(1894378) + tcProductDetFile.Trim() + ReadText(420965);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (!System.IO.File.Exists(tcNomineeDtFile))
                {
                    loLdcommon.gcErrormessage = ReadText(1894378) + tcNomineeDtFile.Trim() + ReadText(420965);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Each file is loaded whole into its own DataTable. DataTable.ReadXml cannot infer
                // a schema, so each file must carry one, as a file written with its schema would.
                DataTable loDtClients = new DataTable();
                loDtClients.ReadXml(tcCanClientFile);

                DataTable loDtBankdtl = new DataTable();
                loDtBankdtl.ReadXml(tcCanBnkFile);

                DataTable loDtDPdtl = new DataTable();
                XmlReadMode readMode = loDtDPdtl.ReadXml(tcCanDpFile);

                DataTable loDtProductdt = new DataTable();
                XmlReadMode readModeProduct = loDtProductdt.ReadXml(tcProductDetFile);

                DataTable loDtNomineedtl = new DataTable();
                loDtNomineedtl.ReadXml(tcNomineeDtFile);

                // A blank or whitespace-only path falls back to the system temp folder, whose path
                // ends with a directory separator. A supplied path is trimmed and joined to the
                // file name by plain concatenation.
                if (tcFilepath.Trim() == "")
                {
                    lcFilePath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcFilePath = tcFilepath.Trim();
                }

                //Output table to get file names
                tblFilename = new DataTable();

                string lcSqlStr = string.Empty;

                // The query is run only to fill tblFilename. Fill gives the table its columns,
                // including the one each file path is written to, and any rows it returns stay
                // ahead of the file rows.
                lcSqlStr = ReadText(1894415);

                loLdcommon.moDataadapter = new OracleX.OracleDataAdapter(lcSqlStr, loLdcommon.gcConn);

                int loDt = loLdcommon.moDataadapter.Fill(tblFilename);

                // Stored field separator. RowText places it after every field, including the last
                // one of each group.
                string lcSeparator = ReadText(487651);

                //Client Master file
                string lclogStr = lcFilePath + ReadText(1894532) + loLdcommon.gcUserid.Trim() + ReadText(984424) + DateTime.Now.ToString(ReadText(1894573)) + ReadText(1786139);
                // The path is directory + stored prefix + trimmed user id + stored text + current
                // time in a stored format + stored extension. StreamWriter(path) overwrites an
                // existing file, so two exports by the same user that format to the same time
                // replace each other.
                writer = new System.IO.StreamWriter(lclogStr);
                DataRow dtfilerow;
                dtfilerow = tblFilename.NewRow();
                // The path is recorded before any row is written, so it is listed even if writing
                // fails part way.
                dtfilerow[ReadText(12802)] = lclogStr;
                tblFilename.Rows.Add(dtfilerow);

                // Visits every row in order; an empty table produces an empty file that is still
                // listed.
                for (Int32 plnRowNo = 0; plnRowNo <= loDtClients.Rows.Count - 1; plnRowNo++)
                {
                    DataRow loRow = loDtClients.Rows[plnRowNo];
                    // The product value is read separately so a null, empty or whitespace-only
                    // value can be replaced by a stored default in the line below.
                    string lcBoProduct = Convert.ToString(loRow[ReadText(1895116)]);
                    // One output line per client row. Most fields go through RowText, each
                    // followed by the separator. Two numeric fields go through NumberText, one
                    // field is followed by a fixed stored text instead of the separator, and the
                    // product value is followed by another stored text. A DBNull in a numeric
                    // column throws, which sends the whole export to the catch block.
                    writer.WriteLine(RowText(loRow, lcSeparator, 888238, 888261, 1894602, 1894629, 1894656, 1894683, 1894694, 1894715, 1894728, 1894751, 1894768)
                        + NumberText(loRow, 1894795) + lcSeparator
                        + RowText(loRow, lcSeparator, 1894812, 1894839, 1894860, 1894881, 1894890, 1894911, 1894934)
                        + ColumnText(loRow, 1894949) + ReadText(1894972)
                        + RowText(loRow, lcSeparator, 1894981, 1895012, 1895033, 1895052, 1895085)
                        + (!string.IsNullOrWhiteSpace(lcBoProduct) ? lcBoProduct : ReadText(5646)) + ReadText(1895141)
                        + RowText(loRow, lcSeparator, 1895152, 1895173, 1895196, 1895219, 1895240, 1895263, 1895286, 1895307, 1895328, 1895365,
                            1895392, 1895435, 1895460, 1895497)
                        + NumberText(loRow, 1895526) + lcSeparator
                        + RowText(loRow, lcSeparator, 1895543, 888284, 1895564, 1895579, 1895606, 1895635, 1895664, 1895697, 1895730, 1895763,
                            1895780, 1895799, 1895822, 1895845, 1895868, 1895887, 1895904, 1895921, 1895938, 1895955, 1895972, 1895989));
                }
                // Closed before the next file opens, because the same writer variable is reused
                // for each file.
                writer.Close();

                //Bank Master
                lclogStr = lcFilePath + ReadText(1896010) + loLdcommon.gcUserid.Trim() + ReadText(984424) + DateTime.Now.ToString(ReadText(1894573)) + ReadText(1786139);
                // Bank file, named like the client file but with its own stored prefix.
                writer = new System.IO.StreamWriter(lclogStr);
                dtfilerow = tblFilename.NewRow();
                dtfilerow[ReadText(12802)] = lclogStr;
                tblFilename.Rows.Add(dtfilerow);

                // One line per bank row, written in the table's row order.
                for (Int32 plnRowNo = 0; plnRowNo <= loDtBankdtl.Rows.Count - 1; plnRowNo++)
                {
                    DataRow loRow = loDtBankdtl.Rows[plnRowNo];
                    // Three text fields, two numeric fields converted through double, then one
                    // more text field. NumberText formats with the current culture, so the decimal
                    // mark in the file follows the machine's settings.
                    writer.WriteLine(RowText(loRow, lcSeparator, 888238, 1896047, 1896084)
                        + NumberText(loRow, 1896103) + lcSeparator
                        + NumberText(loRow, 1896128) + lcSeparator
                        + RowText(loRow, lcSeparator, 1896143));
                }
                writer.Close();

                //DP Master
                lclogStr = lcFilePath + ReadText(1896176) + loLdcommon.gcUserid.Trim() + ReadText(984424) + DateTime.Now.ToString(ReadText(1894573)) + ReadText(1786139);
                // DP file, with the same naming scheme and its own prefix.
                writer = new System.IO.StreamWriter(lclogStr);
                dtfilerow = tblFilename.NewRow();
                dtfilerow[ReadText(12802)] = lclogStr;
                tblFilename.Rows.Add(dtfilerow);

                for (Int32 plnRowNo = 0; plnRowNo <= loDtDPdtl.Rows.Count - 1; plnRowNo++)
                {
                    // Every DP field is plain text, trimmed and followed by the separator.
                    writer.WriteLine(RowText(loDtDPdtl.Rows[plnRowNo], lcSeparator, 888238, 1896209, 1896232, 1896247, 1896258, 1896273, 1896290, 1895887));
                }
                writer.Close();

                //Product Details
                lclogStr = lcFilePath + ReadText(1896305) + loLdcommon.gcUserid.Trim() + ReadText(984424) + DateTime.Now.ToString(ReadText(1894573)) + ReadText(1786139);
                // Product file, with the same naming scheme and its own prefix.
                writer = new System.IO.StreamWriter(lclogStr);
                dtfilerow = tblFilename.NewRow();
                dtfilerow[ReadText(12802)] = lclogStr;
                tblFilename.Rows.Add(dtfilerow);

                for (Int32 plnRowNo = 0; plnRowNo <= loDtProductdt.Rows.Count - 1; plnRowNo++)
                {
                    // Writes the product columns in the listed order; the column layout of each
                    // line follows this id list.
                    writer.WriteLine(RowText(loDtProductdt.Rows[plnRowNo], lcSeparator, 888238, 1896336, 1896359, 1896380, 1896403, 1896426, 1896447, 1896496,
                        1896521, 1896550, 1896587, 1896610, 1896643, 1896680, 1896713, 1896746, 1896769, 1896786,
                        1896801, 1896816, 1896829, 1896852));
                }
                writer.Close();

                //Nominee Details
                lclogStr = lcFilePath + ReadText(1896877) + loLdcommon.gcUserid.Trim() + ReadText(984424) + DateTime.Now.ToString(ReadText(1894573)) + ReadText(1786139);
                // Nominee file, with the same naming scheme and its own prefix.
                writer = new System.IO.StreamWriter(lclogStr);
                dtfilerow = tblFilename.NewRow();
                dtfilerow[ReadText(12802)] = lclogStr;
                tblFilename.Rows.Add(dtfilerow);

                for (Int32 plnRowNo = 0; plnRowNo <= loDtNomineedtl.Rows.Count - 1; plnRowNo++)
                {
                    // The nominee line has the longest column list. Some ids (1895365, 1895460)
                    // also appear in the client line, so those columns share their stored names
                    // with the client data.
                    writer.WriteLine(RowText(loDtNomineedtl.Rows[plnRowNo], lcSeparator, 1896910, 1896935, 1896976, 1897009, 1897046, 1895365, 1897071, 1897108,
                        1897161, 1897206, 1897243, 1897292, 1897331, 1897366, 1897417, 1897460, 1897487, 1897534,
                        1897571, 1897608, 1897649, 1897686, 1897727, 1897748, 1897789, 1897814, 1897841, 1897878,
                        1897915, 1897952, 1897981, 1897996, 1898013, 1898042, 1898063, 1898088, 1898117, 1898136,
                        1898165, 1898198, 1895460, 1898225, 1898264, 1898301, 1898338, 1898373, 1898390, 1898413,
                        1898432, 1898457, 1898474, 1898497, 1898516));
                }
                writer.Close();


                // Dispose after Close does no further work; nulling the writer keeps the catch
                // block from closing it again.
                writer?.Dispose();
                writer = null;


                lcSqlStr = null;
                // The input tables are cleared and released once all files are written.
                loDtBankdtl?.Rows?.Clear();
                loDtBankdtl?.Dispose();
                loDtBankdtl = null;
                loDtClients?.Rows?.Clear();
                loDtClients?.Dispose();
                loDtClients = null;
                loDtDPdtl?.Rows?.Clear();
                loDtDPdtl?.Dispose();
                loDtDPdtl = null;
                loDtProductdt?.Rows?.Clear();
                loDtProductdt?.Dispose();
                loDtProductdt = null;

                // The same table object is returned and left in the out parameter.
                return tblFilename;

            }
            catch (Exception e)
            {

                string stLinNo = string.Empty;

                // Closes a half-written file so it is released. The file stays on disk and its
                // path remains in tblFilename, even though null is returned.
                if (writer != null)
                {
                    writer.Close();
                }

                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, ReadText(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, ReadText(12078)).Index > 0)
                    {
                        stLinNo = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(ReadText(12089), 0) + 6));
                    }
                }
                // Builds the error text as the query methods do, but with a different stored text
                // before the line-number tail.
                loLdcommon.gcErrormessage = ReadText(12102) + e.Message + Environment.NewLine
                    + ReadText(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ReadText(12170) + stLinNo.ToString();

                // Logs with the user id in the slot the queries use for a stored text and an empty
                // SQL argument, since no single statement describes an export failure.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, "");
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Disposes and nulls the adapter and connection on every path, so the caller needs
                // a new connection for the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }
        }

        /// <summary>
        /// Looks up each id in Resources.StringTable and joins the results in argument order, so
        /// ReadText(a, b) is the text for a followed by the text for b. An empty id list returns an
        /// empty string.
        /// </summary>
        private static string ReadText(params int[] taIds)
        {
            System.Text.StringBuilder loText = new System.Text.StringBuilder();
            foreach (int lnId in taIds)
            {
                loText.Append(Resources.StringTable.ReadString(lnId));
            }
            return loText.ToString();
        }

        /// <summary>
        /// Doubles every single quote, so "it's" becomes "it''s", which SQL reads as one quote
        /// inside a quoted literal. A null input stays null.
        /// </summary>
        private static string SqlValue(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

        /// <summary>
        /// The column name is itself looked up by id. Convert.ToString turns DBNull into an empty
        /// string, and the result is trimmed; an unknown column name throws from the DataRow
        /// indexer.
        /// </summary>
        private static string ColumnText(DataRow toRow, int tnColumnId)
        {
            return Convert.ToString(toRow[ReadText(tnColumnId)]).Trim();
        }

        /// <summary>
        /// Parses the value as a double and writes it back, so a text value "0012.500" becomes
        /// "12.5". A DBNull or non-numeric value throws.
        /// </summary>
        private static string NumberText(DataRow toRow, int tnColumnId)
        {
            return Convert.ToDouble(toRow[ReadText(tnColumnId)]).ToString().Trim();
        }

        /// <summary>
        /// Appends each column's trimmed text followed by the separator, in id order. For columns
        /// holding "x" and " y ", it returns "x", separator, "y", separator. No ids yields an empty
        /// string.
        /// </summary>
        private static string RowText(DataRow toRow, string tcSeparator, params int[] taColumnIds)
        {
            System.Text.StringBuilder loLine = new System.Text.StringBuilder();
            foreach (int lnColumnId in taColumnIds)
            {
                loLine.Append(ColumnText(toRow, lnColumnId)).Append(tcSeparator);
            }
            return loLine.ToString();
        }
    }
}
