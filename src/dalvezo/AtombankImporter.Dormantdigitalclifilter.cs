/*
 * Builds a table of new rows from a client XML file, using a database query to give the table its
 * columns, but only when the connection is open, the process is 64-bit on a 64-bit OS and a
 * firm-keyed dependency query returns rows. One method does the whole job: it reads the XML, fills
 * an empty result table from the first query, checks the second query's row count, then copies
 * each XML row into a result row with fixed defaults. Failures set loLdcommon.gcErrormessage and
 * return null. On every exit the finally block disposes and nulls the shared adapter and
 * connection, so loLdcommon needs a fresh open connection before the next call.
 */
using System;
using System.Data;
using Business;
using Ldcommon;
using Resources;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Reflection;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {
        #region Commodity Dormant Digital CLI
        /// <summary>
        /// Returns null on any failure, with the reason in gcErrormessage; otherwise it returns one
        /// added row per XML row.
        /// </summary>
        public DataTable Dormantdigitalclifilter(DateTime tdTransactiondate, ldclasslibrary loLdcommon, string tcDormantXmlfile)
        {
            string lcSql = null;
            DataTable loDependency;  //Dependency
            DataTable loTemp;     //final generated datatable

            try
            {
                // Checked before anything else so no query runs on a closed connection; the
                // finally block still disposes the connection on this path.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // A 32-bit process on a 64-bit OS is rejected; on a 32-bit OS the check is
                // skipped.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess != true)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                        return null;
                    }
                }

                DataTable loClientMaster = new DataTable();//xml data table

                // The copy loop reads columns by name from this table, so a file lacking any of
                // them throws and ends in the catch block.
                XmlReadMode loXmlReadMode = loClientMaster.ReadXml(tcDormantXmlfile);
                // An empty file stops here, before any query runs.
                if (loClientMaster.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(982960);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                    loClientMaster?.Rows?.Clear();
                    loClientMaster?.Dispose();
                    lcSql = null;
                    return null;
                }

                loTemp = new DataTable();

                #region Select for table ndc_client_master
                lcSql = StringTable.ReadString(983067);
                lcSql = lcSql + StringTable.ReadString(983132);
                lcSql = lcSql + StringTable.ReadString(983195);
                lcSql = lcSql + StringTable.ReadString(983260);
                lcSql = lcSql + StringTable.ReadString(983325);
                lcSql = lcSql + StringTable.ReadString(983392);
                lcSql = lcSql + StringTable.ReadString(983461);
                lcSql = lcSql + StringTable.ReadString(983526);
                lcSql = lcSql + StringTable.ReadString(983593);
                lcSql = lcSql + StringTable.ReadString(983662);
                lcSql = lcSql + StringTable.ReadString(983729);
                lcSql = lcSql + StringTable.ReadString(983790);
                lcSql = lcSql + StringTable.ReadString(983857);
                lcSql = lcSql + StringTable.ReadString(983920);
                lcSql = lcSql + StringTable.ReadString(983987);
                lcSql = lcSql + StringTable.ReadString(984056);
                lcSql = lcSql + StringTable.ReadString(984101);
                lcSql = lcSql + StringTable.ReadString(984162);
                lcSql = lcSql + StringTable.ReadString(984223);
                lcSql = lcSql + StringTable.ReadString(984294);
                lcSql = lcSql + StringTable.ReadString(617242);
                lcSql = lcSql + StringTable.ReadString(984355);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Fill gives loTemp the query's columns, which the loop assigns by name; any rows
                // the query returns stay in the result ahead of the added rows.
                int intret = loLdcommon.moDataadapter.Fill(loTemp);
                #endregion

                loDependency = new DataTable();
                lcSql = StringTable.ReadString(1078881);
                lcSql = lcSql + StringTable.ReadString(1192178);
                // The dependency query is keyed on the current firm number.
                lcSql = lcSql + StringTable.ReadString(1192265) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                intret = loLdcommon.moDataadapter.Fill(loDependency);

                // loDependency is used only for its row count; no rows means no result rows are
                // built.
                if (loDependency.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1079152) + loLdcommon.gcFirmnumber + StringTable.ReadString(1221796);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                    loClientMaster?.Rows?.Clear();
                    loClientMaster?.Dispose();
                    loDependency?.Rows?.Clear();
                    loDependency?.Dispose();
                    lcSql = null;
                    return null;
                }

                // The index runs from 0 to Count - 1, so 3 XML rows add 3 result rows.
                int intloop = 0;
                while (intloop <= (loClientMaster.Rows.Count - 1))
                {
                    DataRow loRow;
                    loRow = loTemp.NewRow();

                    // Firm number and financial year are the same on every row.
                    loRow[StringTable.ReadString(984436)] = loLdcommon.gcFirmnumber;
                    loRow[StringTable.ReadString(984451)] = loLdcommon.gcFinancialyear;

                    // Some columns are copied from an XML column of another name, some from the
                    // same name, and the rest get empty strings, zeros, fixed text or the
                    // transaction date.
                    loRow[StringTable.ReadString(984398)] = loClientMaster.Rows[intloop][StringTable.ReadString(12925)];
                    loRow[StringTable.ReadString(984468)] = loClientMaster.Rows[intloop][StringTable.ReadString(13016)];
                    loRow[StringTable.ReadString(984485)] = StringTable.ReadString(1221901);
                    loRow[StringTable.ReadString(984511)] = tdTransactiondate;
                    loRow[StringTable.ReadString(619651)] = "";
                    loRow[StringTable.ReadString(619679)] = "";
                    loRow[StringTable.ReadString(984530)] = 0;
                    loRow[StringTable.ReadString(12802)] = "";
                    loRow[StringTable.ReadString(984553)] = "";
                    loRow[StringTable.ReadString(984566)] = "";

                    loRow[StringTable.ReadString(984585)] = loClientMaster.Rows[intloop][StringTable.ReadString(984585)];
                    loRow[StringTable.ReadString(984602)] = loClientMaster.Rows[intloop][StringTable.ReadString(984621)];
                    loRow[StringTable.ReadString(984638)] = loClientMaster.Rows[intloop][StringTable.ReadString(984638)];
                    // Set to 0 rather than copied from the XML.
                    loRow[StringTable.ReadString(984668)] = 0;
                    loRow[StringTable.ReadString(984687)] = loClientMaster.Rows[intloop][StringTable.ReadString(984700)];
                    loRow[StringTable.ReadString(984715)] = loClientMaster.Rows[intloop][StringTable.ReadString(487654)];
                    loRow[StringTable.ReadString(984730)] = loClientMaster.Rows[intloop][StringTable.ReadString(984730)];
                    loRow[StringTable.ReadString(984745)] = StringTable.ReadString(984783);
                    loTemp.Rows.Add(loRow);
                    intloop = intloop + 1;
                }

                // Closing here ends the successful path; the finally block then disposes the
                // connection as well.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                loClientMaster?.Rows?.Clear();
                loClientMaster?.Dispose();
                loDependency?.Rows?.Clear();
                loDependency?.Dispose();
                lcSql = null;
                // loTemp's default view has no filter or sort set, so ToTable returns a new table
                // with all rows in their order.
                return loTemp.DefaultView.ToTable();
            }

            catch (Exception ex)
            {

                string lcTrace = string.Empty;

                // lcTrace is filled only when the pattern matches past the start of the trace;
                // otherwise it stays empty.
                if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        // Takes the text from 6 characters past the found marker; if the marker is
                        // absent, IndexOf gives -1 and the text starts at index 5.
                        lcTrace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcTrace;
                // lcSql holds whichever query text was built last when the exception occurred, or
                // null if none was built yet.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                return null;
            }
            finally
            {
                // Runs after every return and after the catch, so adapter and connection are
                // disposed and cleared whether the method succeeded or not.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        #endregion Commodity Dormant Digital CLI

    }
}
