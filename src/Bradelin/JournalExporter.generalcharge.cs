/*
 * Turns a comma-separated charge file plus database rows into a tilde-separated journal text file.
 * It first checks the connection, the process bitness, the input file and four tax charge codes.
 * It then reads the file into a table shaped by a database query, keeps the rows with a nonzero
 * amount and array-binds them into one bulk statement, followed by a second statement. A further
 * query returns the rows to export, and for each qualifying row the method fetches a series number
 * and writes debit and credit lines. Results go back through gcErrormessage, the out file path and
 * the returned table, and the finally block disposes and clears the adapter and connection shared
 * through loLdcommon.
 */
using System;
using System.Data;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using Resources;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {
        /// <summary>
        /// Returns a copy of the exported rows on success and null on any failure, with the reason
        /// left in loLdcommon.gcErrormessage. tcOutputfile is set only on success, so callers
        /// should test the return value before using it. The connection on loLdcommon must already
        /// be open, and it is disposed and set to null before this method returns, so a fresh
        /// connection is needed for the next call.
        /// </summary>
        public DataTable generalcharge(Ldcommon.ldclasslibrary loLdcommon, Int32 tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, DateTime tdJournaldate, string tcSpecialbooktypecode, Int32 tnSpecialvallan, out string tcOutputfile, string tcCgstchargecode, string tcSgstchargecode, string tcIgstchargecode, string tcUgstchargecode, string tcImportfilename)
        {
            // Holds the most recently built SQL text so the catch block can log the statement that
            // was running when an error occurred.
            String lcSql = String.Empty;
            // The command is created before the try block and is reused for the bulk statement and
            // the follow-up statement below.
            OracleCommand objOrcmd = loLdcommon.gcConn.CreateCommand();

            // An out parameter must be assigned on every path, so it starts as null and is set to
            // the file path only after the file is fully written.
            tcOutputfile = null;
            try
            {
                // Nothing is attempted without an already open connection. This method never opens
                // one itself.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection is not open.";
                    return null;
                }
                // On a 64-bit operating system, a 32-bit process is rejected before any work is
                // done. The connection is closed first so the caller is not left holding an open
                // session.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Process Configuration mismatch (Connection is x86@x64). It should be x64@x64.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Every validation failure below follows the same pattern: set the message, close
                // the connection if it is open, and return null. The finally block still runs and
                // disposes the connection.
                if (!File.Exists(tcImportfilename))
                {
                    loLdcommon.gcErrormessage = "Unable to find exclusion policy file " + tcImportfilename + ".";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // All four tax charge codes must be non-empty strings. A null or empty code stops
                // the export before any database or file work.
                if (string.IsNullOrEmpty(tcCgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please pass CGST chargecode.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcSgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please pass SGST chargecode.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcIgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please pass IGST chargecode.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcUgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please pass UGST chargecode.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                #region"ForExcludedPolicycode"

                // The query text is assembled from string-table fragments. Its result supplies
                // both the existing rows and the column set that the file rows below are written
                // into.
                lcSql = StringTable.ReadString(2149173);
                lcSql += StringTable.ReadString(2149272);
                lcSql += StringTable.ReadString(2149381);
                lcSql += StringTable.ReadString(2149506);
                lcSql += StringTable.ReadString(2149619);
                lcSql += StringTable.ReadString(2149720);
                lcSql += StringTable.ReadString(2149813);
                lcSql += StringTable.ReadString(2149898);
                lcSql += StringTable.ReadString(2150007);
                lcSql += StringTable.ReadString(2150116);
                lcSql += StringTable.ReadString(2150205);
                lcSql += StringTable.ReadString(2150322);
                lcSql += StringTable.ReadString(2150439);
                lcSql += StringTable.ReadString(2150556);
                lcSql += StringTable.ReadString(2150673);
                lcSql += StringTable.ReadString(2150790);
                lcSql += StringTable.ReadString(2150907);
                lcSql += StringTable.ReadString(2151010);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                DataTable dtchargecd = new DataTable();
                // Fill adds the query's columns and rows to dtchargecd, so the table already holds
                // database rows before the file rows are appended to it.
                int Reccount = loLdcommon.moDataadapter.Fill(dtchargecd);
                StreamReader sr = null;
                #region"ReadExclsnPolicynoFile"
                // The import file is read line by line to the end. Each line becomes one new row
                // in dtchargecd.
                sr = File.OpenText(tcImportfilename);
                string[] lcvar;
                DataRow dr;
                while (sr.Peek() != -1)
                {
                    // Splitting is a plain comma split with no quoting. A value containing a comma
                    // produces extra fields, and an empty line yields one field; both cases are
                    // rejected by the count check.
                    lcvar = sr.ReadLine().Split(',');
                    // A line must split into exactly 17 fields. The first line that does not
                    // aborts the whole import, and rows added from earlier lines are discarded
                    // along with it.
                    if (lcvar.Length != 17)
                    {
                        sr.Close();
                        loLdcommon.gcErrormessage = "Unable to find 17 required cols in data file file " + tcImportfilename;
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (sr != null)
                        {
                            sr.Dispose();
                        }
                        sr = null;
                        return null;
                    }
                    dr = dtchargecd.NewRow();
                    // Each of the 17 fields is stored under a column name taken from the string
                    // table. A name the query did not return makes the row indexer throw, and the
                    // catch block reports it.
                    dr[StringTable.ReadString(2151273)] = Convert.ToString(lcvar[0]);
                    dr[StringTable.ReadString(12925)] = Convert.ToString(lcvar[1]);
                    dr[StringTable.ReadString(2151290)] = Convert.ToString(lcvar[2]);
                    dr[StringTable.ReadString(2151321)] = Convert.ToString(lcvar[3]);
                    dr[StringTable.ReadString(2151346)] = Convert.ToString(lcvar[4]);
                    // Numeric fields are converted with the current culture's number format. Text
                    // that does not parse throws a FormatException, which the catch block handles.
                    dr[StringTable.ReadString(502841)] = Convert.ToDouble(lcvar[5]);
                    dr[StringTable.ReadString(12914)] = Convert.ToString(lcvar[6]);
                    dr[StringTable.ReadString(2151365)] = Convert.ToString(lcvar[7]);
                    dr[StringTable.ReadString(2151388)] = Convert.ToDouble(lcvar[8]);
                    dr[StringTable.ReadString(2151411)] = Convert.ToString(lcvar[9]);
                    dr[StringTable.ReadString(2151424)] = Convert.ToDouble(lcvar[10]);
                    dr[StringTable.ReadString(2151451)] = Convert.ToDouble(lcvar[11]);
                    dr[StringTable.ReadString(2151478)] = Convert.ToDouble(lcvar[12]);
                    dr[StringTable.ReadString(2151505)] = Convert.ToDouble(lcvar[13]);
                    dr[StringTable.ReadString(2151532)] = Convert.ToDouble(lcvar[14]);
                    dr[StringTable.ReadString(2151559)] = Convert.ToDouble(lcvar[15]);
                    dr[StringTable.ReadString(2151586)] = Convert.ToString(lcvar[16]);

                    dtchargecd.Rows.Add(dr);
                }
                if (sr != null)
                {
                    sr.Close();
                }
                if (sr != null)
                {
                    sr.Dispose();
                }
                sr = null;
                #endregion

                // A blank output folder falls back to the user's temp folder. Otherwise the
                // trimmed path is used as given.
                if (tcFilepath.Trim() == "")
                {
                    tcFilepath = Path.GetTempPath();
                }
                else
                {
                    tcFilepath = tcFilepath.Trim();
                }
                // If the folder cannot be created, the method closes the connection and returns
                // null. No message is set at this point.
                if (loLdcommon.Createdirectory(tcFilepath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // The lists below are parallel arrays, one per bind parameter. They are always
                // appended together, so index n in every list refers to the same source row.
                bool lnHasdata = false;
                List<string> lclcPstkpolicynolist = new List<string>();
                List<string> lclcChargetypecodelist = new List<string>();
                List<string> lclcChargecodelist = new List<string>();
                List<string> lclcPstkendorsenolist = new List<string>();
                List<string> lclcchargelevelList = new List<string>();
                List<Double> lclcTaxamountlist = new List<Double>();
                List<string> lclc_dummytransnumberlist = new List<string>();
                List<string> lclcchargelevelcodelist = new List<string>();
                List<Double> lclcpolicyendorseinslotno = new List<Double>();
                List<string> lclcPstkpolicycwlist = new List<string>();
                var cgstchargecodelist = new List<Double>();
                var sgstchargecodelist = new List<Double>();
                var igstchargecodelist = new List<Double>();
                var ugstchargecodelist = new List<Double>();
                var totalchargecodelist = new List<Double>();
                var extrachargecodelist = new List<Double>();
                var cgstschemecodelist = new List<string>();

                // Scans both the database rows and the file rows in dtchargecd. Only rows whose
                // amount column is nonzero are collected; for example, rows with amounts 0, 12.5
                // and -3 yield two entries.
                for (int i = 0; i <= dtchargecd.Rows.Count - 1; i++)
                {
                    // The comparison is numeric, so a zero written as 0.00 is skipped as well.
                    if (Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(502841)]) != 0)
                    {
                        lnHasdata = true;
                        lclcPstkpolicynolist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151273)]));
                        lclcChargetypecodelist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(12925)]));
                        lclcChargecodelist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151290)]));
                        lclcPstkendorsenolist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151321)]));
                        lclcchargelevelList.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151346)]));
                        lclcTaxamountlist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(502841)]));
                        lclc_dummytransnumberlist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(12914)]));
                        lclcchargelevelcodelist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151365)]));
                        lclcpolicyendorseinslotno.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151388)]));
                        lclcPstkpolicycwlist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151411)]));
                        // The tax, total and extra values are read from columns named by different
                        // string-table entries than the ones written from the file fields above.
                        cgstchargecodelist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151607)]));
                        sgstchargecodelist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151634)]));
                        igstchargecodelist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151661)]));
                        ugstchargecodelist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151688)]));
                        totalchargecodelist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151715)]));
                        extrachargecodelist.Add(Convert.ToDouble(dtchargecd.Rows[i][StringTable.ReadString(2151742)]));
                        cgstschemecodelist.Add(Convert.ToString(dtchargecd.Rows[i][StringTable.ReadString(2151586)]));
                    }
                }
                // When every row has a zero amount there is nothing to bind. The export stops with
                // "No Data available".
                if (lnHasdata==false)
                {
                    loLdcommon.gcErrormessage="No Data available";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dtchargecd?.Rows?.Clear();
                    dtchargecd?.Dispose();
                    return null;
                }
                DataTable dtOracle = new DataTable();

                // Because lnHasdata is true at this point, the list holds at least one entry, so
                // this block runs whenever execution reaches it.
                if (lclcChargetypecodelist.Count > 0)
                {
                    // The first three parameters are fixed-width character parameters of 10, 10
                    // and 14. The rest take their size from the bound arrays.
                    OracleParameter pnBflpolicynolistparam = new OracleParameter(StringTable.ReadString(2151854), OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter pnBflchargetypecodelistparam = new OracleParameter(StringTable.ReadString(486805), OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter pnBflchargecodelistparam = new OracleParameter(StringTable.ReadString(2151875), OracleDbType.Char, 14, ParameterDirection.Input);
                    OracleParameter pnBflchargeamountlistparam = new OracleParameter(StringTable.ReadString(2151910), OracleDbType.Char);
                    OracleParameter pnBflchargelevellistparam = new OracleParameter(StringTable.ReadString(2151939), OracleDbType.Char);
                    OracleParameter pnBflchargelevelcodelistparam = new OracleParameter(StringTable.ReadString(2151962), OracleDbType.Double);
                    OracleParameter pnBflchargelevelslotnolistparam = new OracleParameter(StringTable.ReadString(2151995), OracleDbType.Char);
                    OracleParameter pnBflendorsenolistparam = new OracleParameter(StringTable.ReadString(2152024), OracleDbType.Char);
                    OracleParameter pnBflendorseslotnolistparam = new OracleParameter(StringTable.ReadString(2152051), OracleDbType.Double);
                    OracleParameter pnBflpolicycwlistparam = new OracleParameter(StringTable.ReadString(2152078), OracleDbType.Char);
                    OracleParameter pnBflcgstlistparam = new OracleParameter(StringTable.ReadString(2152095), OracleDbType.Double);
                    OracleParameter pnBflsgstlistparam = new OracleParameter(StringTable.ReadString(2152126), OracleDbType.Double);
                    OracleParameter pnBfligstlistparam = new OracleParameter(StringTable.ReadString(2152157), OracleDbType.Double);
                    OracleParameter pnBflugstlistparam = new OracleParameter(StringTable.ReadString(2152188), OracleDbType.Double);
                    OracleParameter pnBfltotalchargelistparam = new OracleParameter(StringTable.ReadString(2152219), OracleDbType.Double);
                    OracleParameter pnBflextrachargelistparam = new OracleParameter(StringTable.ReadString(2152250), OracleDbType.Double);
                    OracleParameter pnBflcgstschemelistparam = new OracleParameter(StringTable.ReadString(2152281), OracleDbType.Char);

                    lcSql = StringTable.ReadString(2152306);
                    lcSql += StringTable.ReadString(2152614);
                    lcSql += StringTable.ReadString(2152938);

                    objOrcmd.CommandText = lcSql;
                    objOrcmd.CommandType = CommandType.Text;
                    // With BindByName on, parameters are matched to placeholders by name. The
                    // order in which they are added below therefore does not have to follow the
                    // SQL text.
                    objOrcmd.BindByName = true;
                    // Array binding runs the statement once per element in a single round trip.
                    // For example, 3 collected rows give ArrayBindCount 3, and every parameter
                    // array must have exactly 3 elements, which the parallel lists guarantee.
                    objOrcmd.ArrayBindCount = Convert.ToInt32(lclcChargetypecodelist.Count());
                    pnBflpolicynolistparam.Value = lclcPstkpolicynolist.ToArray();
                    pnBflchargetypecodelistparam.Value = lclcChargetypecodelist.ToArray();
                    pnBflchargecodelistparam.Value = lclcChargecodelist.ToArray();
                    pnBflchargeamountlistparam.Value = lclcPstkendorsenolist.ToArray();
                    pnBflchargelevellistparam.Value = lclcchargelevelList.ToArray();
                    pnBflchargelevelcodelistparam.Value = lclcTaxamountlist.ToArray();
                    pnBflchargelevelslotnolistparam.Value = lclc_dummytransnumberlist.ToArray();
                    pnBflendorsenolistparam.Value = lclcchargelevelcodelist.ToArray();
                    pnBflendorseslotnolistparam.Value = lclcpolicyendorseinslotno.ToArray();
                    pnBflpolicycwlistparam.Value = lclcPstkpolicycwlist.ToArray();
                    pnBflcgstlistparam.Value = cgstchargecodelist.ToArray();
                    pnBflsgstlistparam.Value = sgstchargecodelist.ToArray();
                    pnBfligstlistparam.Value = igstchargecodelist.ToArray();
                    pnBflugstlistparam.Value = ugstchargecodelist.ToArray();
                    pnBfltotalchargelistparam.Value = totalchargecodelist.ToArray();
                    pnBflextrachargelistparam.Value = extrachargecodelist.ToArray();
                    pnBflcgstschemelistparam.Value = cgstschemecodelist.ToArray();

                    objOrcmd.Parameters.Clear();
                    objOrcmd.Parameters.Add(pnBflpolicynolistparam);
                    objOrcmd.Parameters.Add(pnBflchargetypecodelistparam);
                    objOrcmd.Parameters.Add(pnBflchargecodelistparam);
                    objOrcmd.Parameters.Add(pnBflchargeamountlistparam);
                    objOrcmd.Parameters.Add(pnBflchargelevellistparam);
                    objOrcmd.Parameters.Add(pnBflchargelevelcodelistparam);
                    objOrcmd.Parameters.Add(pnBflchargelevelslotnolistparam);
                    objOrcmd.Parameters.Add(pnBflendorsenolistparam);
                    objOrcmd.Parameters.Add(pnBflendorseslotnolistparam);
                    objOrcmd.Parameters.Add(pnBflpolicycwlistparam);
                    objOrcmd.Parameters.Add(pnBflcgstlistparam);
                    objOrcmd.Parameters.Add(pnBflsgstlistparam);
                    objOrcmd.Parameters.Add(pnBfligstlistparam);
                    objOrcmd.Parameters.Add(pnBflugstlistparam);
                    objOrcmd.Parameters.Add(pnBfltotalchargelistparam);
                    objOrcmd.Parameters.Add(pnBflextrachargelistparam);
                    objOrcmd.Parameters.Add(pnBflcgstschemelistparam);
                    // One ExecuteNonQuery sends all collected rows at once.
                    int lnTemprowsaffected = objOrcmd.ExecuteNonQuery();

                    // The follow-up statement has no parameters. ArrayBindCount is reset to 0 so
                    // that it runs once as an ordinary statement rather than as an array-bound
                    // batch.
                    objOrcmd.CommandText = StringTable.ReadString(2153298);
                    objOrcmd.Parameters.Clear();
                    objOrcmd.ArrayBindCount = 0;
                    objOrcmd.CommandType = CommandType.Text;
                    int lnupdate = objOrcmd.ExecuteNonQuery();

                    // The parameters are disposed and cleared after both statements have run,
                    // because the command's parameter collection was already emptied before the
                    // second statement.
                    pnBflpolicynolistparam?.Dispose();
                    pnBflchargetypecodelistparam?.Dispose();
                    pnBflchargecodelistparam?.Dispose();
                    pnBflchargeamountlistparam?.Dispose();
                    pnBflchargelevellistparam?.Dispose();
                    pnBflchargelevelcodelistparam?.Dispose();
                    pnBflchargelevelslotnolistparam?.Dispose();
                    pnBflendorsenolistparam?.Dispose();
                    pnBflendorseslotnolistparam?.Dispose();
                    pnBflpolicycwlistparam?.Dispose();
                    pnBflcgstlistparam?.Dispose();
                    pnBflsgstlistparam?.Dispose();
                    pnBfligstlistparam?.Dispose();
                    pnBflugstlistparam?.Dispose();
                    pnBfltotalchargelistparam?.Dispose();
                    pnBflextrachargelistparam?.Dispose();
                    pnBflcgstschemelistparam?.Dispose();

                    pnBflpolicynolistparam = null;
                    pnBflchargetypecodelistparam = null;
                    pnBflchargecodelistparam = null;
                    pnBflchargeamountlistparam = null;
                    pnBflchargelevellistparam = null;
                    pnBflchargelevelcodelistparam = null;
                    pnBflchargelevelslotnolistparam = null;
                    pnBflendorsenolistparam = null;
                    pnBflendorseslotnolistparam = null;
                    pnBflpolicycwlistparam = null;
                    pnBflcgstlistparam = null;
                    pnBflsgstlistparam = null;
                    pnBfligstlistparam = null;
                    pnBflugstlistparam = null;
                    pnBfltotalchargelistparam = null;
                    pnBflextrachargelistparam = null;
                    pnBflcgstschemelistparam = null;
                }

                lclcChargetypecodelist?.Clear();
                lclcTaxamountlist?.Clear();

                lclcChargetypecodelist = null;
                lclcTaxamountlist = null;
                #endregion

                // Builds the export query from string-table fragments. loLdcommon.gcFirmnumber is
                // concatenated directly into the text in three places, each closed by the same
                // fragment.
                lcSql = "";
                lcSql += StringTable.ReadString(2153413);
                lcSql += StringTable.ReadString(580104);
                lcSql += StringTable.ReadString(580191);
                lcSql += StringTable.ReadString(2153500);
                lcSql += StringTable.ReadString(2153615);
                lcSql += StringTable.ReadString(2153734);
                lcSql += StringTable.ReadString(2153833);
                lcSql += StringTable.ReadString(2153967);
                lcSql += StringTable.ReadString(2154062);
                lcSql += StringTable.ReadString(2154392);
                lcSql += StringTable.ReadString(2154602);
                lcSql += StringTable.ReadString(2154812);
                lcSql += StringTable.ReadString(2155022);
                lcSql += StringTable.ReadString(2155232);
                lcSql += StringTable.ReadString(2155442);
                lcSql += StringTable.ReadString(2155652);
                lcSql += StringTable.ReadString(2155767);
                lcSql += StringTable.ReadString(2155945);
                lcSql += StringTable.ReadString(2156131);
                lcSql += StringTable.ReadString(2156393);
                lcSql += StringTable.ReadString(2156498);
                lcSql = lcSql + StringTable.ReadString(2156583) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(2156662);
                lcSql += StringTable.ReadString(2156794);
                lcSql = lcSql + StringTable.ReadString(2156887) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(2156974);
                lcSql += StringTable.ReadString(2157120);
                lcSql = lcSql + StringTable.ReadString(2157213) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(2157300);
                lcSql += StringTable.ReadString(562968);
                lcSql += StringTable.ReadString(563001);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // The result rows drive the whole journal write below. An empty result ends the
                // export with "No records fetched" before any file is created.
                loLdcommon.moDataadapter.Fill(dtOracle);
                if (dtOracle.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records fetched";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dtchargecd?.Rows?.Clear();
                    dtchargecd?.Dispose();
                    dtchargecd = null;
                    lcSql = null;
                    return null;
                }

                dtOracle.TableName = "indimflrawtmp";

                DataTable dtseries = new DataTable();
                StreamWriter sw = null;
                // The file name is the folder plus cgengcharge and a timestamp in day-month-year
                // order with a 12-hour clock, separated by underscores and hyphens. The path is
                // joined with a backslash, not with Path.Combine.
                string lcwritefile = tcFilepath + @"\cgengcharge" + System.DateTime.Now.ToString("dd-MM-yyyy_hh-mm-ss") + ".txt";
                sw = new StreamWriter(lcwritefile);
                string lcBankcode = string.Empty;
                string lcAdjustedseries = string.Empty;
                string lcAdjustedseriescode = string.Empty;
                string lcNarration1 = string.Empty;
                string lcNarration2 = string.Empty;
                string lcNarration3 = string.Empty;
                string lcNarration4 = string.Empty;
                // These values carry over between loop iterations. A row that skips the series
                // lookup keeps the series, bank code and amounts from an earlier row.
                Double lcChargeamt = 0;
                Double lcgstamt = 0;
                Double lcsgstamt = 0;
                Double lcigstamt = 0;

                // A row is exported only when all three status columns read exactly "0" as text.
                // Any other value, including "0.0", skips the row entirely.
                for (int i = 0; i <= dtOracle.Rows.Count - 1; i++)
                {
                    if (Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2157490)]) == "0")
                    {
                        if (Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2157523)]) == "0")
                        {
                            if (Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2157556)]) == "0")
                            {
                                // The first row always fetches a series. Later rows fetch a new
                                // one only when their charge amount is nonzero, so each written
                                // charge block gets its own series number.
                                if (i == 0 || Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(587936)]) != 0)
                                {
                                    dtseries.Clear();
                                    lcSql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                                    // The series code and tag are embedded in the SQL text with
                                    // single quotes doubled, so a value such as O'Neil is sent as
                                    // O''Neil inside the literal.
                                    lcSql = lcSql + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487448);

                                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                                    loLdcommon.moDataadapter.Fill(dtseries);
                                    // A missing series aborts the export. The partly written file
                                    // is closed but left on disk, and tcOutputfile stays null.
                                    if (dtseries.Rows.Count == 0)
                                    {
                                        if (sw != null)
                                        {
                                            sw.Close();
                                        }

                                        loLdcommon.gcErrormessage = "Unable to get series";
                                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                                        {
                                            loLdcommon.gcConn.Close();
                                        }
                                        if (sw != null)
                                        {
                                            sw.Dispose();
                                        }
                                        sw = null;
                                        dtchargecd?.Rows?.Clear();
                                        dtchargecd?.Dispose();
                                        dtchargecd = null;
                                        dtseries?.Rows?.Clear();
                                        dtseries?.Dispose();
                                        dtseries = null;

                                        return null;
                                    }
                                    int lcSeriesno = Convert.ToInt32(dtseries.Rows[0][StringTable.ReadString(487596)]);
                                    string lcseriesstring = lcSeriesno.ToString().Trim();
                                    // The series key is H, then the series code padded on the
                                    // right to 5 characters, then the number zero-padded to 7
                                    // digits. For example, code JV and number 42 give "HJV
                                    // 0000042". A code longer than 5 characters is not shortened.
                                    lcAdjustedseries = "H" + tcSeriescode.PadRight(5, ' ') + lcseriesstring.PadLeft(7, '0');
                                    lcBankcode = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(487654)]);

                                }
                                // The account code for the charge line comes from the row itself,
                                // not from the series lookup.
                                lcAdjustedseriescode = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2151365)]);
                                // A non-blank row narration replaces the four caller-supplied
                                // lines. It is trimmed, padded to 180 characters and cut into four
                                // 45-character pieces; for example, 100 characters fill piece 1,
                                // piece 2, 10 characters of piece 3, and leave piece 4 all spaces.
                                // Text beyond 180 characters is dropped.
                                if (!string.IsNullOrEmpty(Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2151586)]).Trim()))
                                {
                                    lcNarration1 = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2151586)]).Trim().PadRight(180, ' ').Substring(0, 45);
                                    lcNarration2 = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2151586)]).Trim().PadRight(180, ' ').Substring(45, 45);
                                    lcNarration3 = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2151586)]).Trim().PadRight(180, ' ').Substring(90, 45);
                                    lcNarration4 = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2151586)]).Trim().PadRight(180, ' ').Substring(135, 45);
                                }
                                else
                                {
                                    lcNarration1 = tcNarrationline1;
                                    lcNarration2 = tcNarrationline2;
                                    lcNarration3 = tcNarrationline3;
                                    lcNarration4 = tcNarrationline4;
                                }

                                // Charge lines are written only for a nonzero charge amount. A
                                // first row with a zero amount still fetches a series but writes
                                // nothing in this block.
                                if (Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(587936)]) != 0)
                                {
                                    lcChargeamt = Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(587936)]);
                                    // Each tax amount is the first column minus the second,
                                    // because the second is multiplied by -1. For example, 9 and 0
                                    // give 9, while 0 and 9 give -9.
                                    lcgstamt = Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157589)]) + Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157616)]) * -1;
                                    lcsgstamt = Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157643)]) + Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157670)]) * -1;
                                    lcigstamt = Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157697)]) + Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157724)]) * -1;

                                    // Writes the combined line: the row's account code, the
                                    // absolute value of charge plus the three taxes, and the row's
                                    // own debit/credit flag. For example, charge 100 with CGST 9
                                    // and SGST 9 writes 118. Fields are joined with tildes, the
                                    // date is written as yyyyMMdd, and a fixed string-table suffix
                                    // ends the line.
                                    sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                    tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(12925)]) + "~" + Math.Abs(Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(587936)]) + lcgstamt + lcsgstamt + lcigstamt) + "~" + Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(12914)]) + "~" + lcNarration1 +
                                                    "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));

                                    // Writes the offsetting charge line against
                                    // lcAdjustedseriescode for the absolute charge. The flag is
                                    // reversed: "C" becomes "D", and any other value becomes "C".
                                    sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                    tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + lcAdjustedseriescode + "~" + Math.Abs(lcChargeamt) + "~" + (Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(12914)]) == "C" ? "D" : "C") + "~" + lcNarration1 +
                                                    "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));

                                    // Each nonzero tax gets its own line against the caller's
                                    // charge code. A positive amount is written as C and a
                                    // negative amount as D, with the absolute value; a zero tax
                                    // writes no line.
                                    if (lcgstamt != 0)
                                    {
                                        sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                 tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + tcCgstchargecode + "~" + Math.Abs(lcgstamt) + "~" + (lcgstamt > 0 ? "C" : "D") + "~" + lcNarration1 +
                                                         "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));
                                    }
                                    if (lcsgstamt != 0)
                                    {
                                        sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                 tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + tcSgstchargecode + "~" + Math.Abs(lcsgstamt) + "~" + (lcsgstamt > 0 ? "C" : "D") + "~" + lcNarration1 +
                                                        "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));
                                    }
                                    if (lcigstamt != 0)
                                    {
                                        sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                 tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + tcIgstchargecode + "~" + Math.Abs(lcigstamt) + "~" + (lcigstamt > 0 ? "C" : "D") + "~" + lcNarration1 +
                                                           "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));
                                    }
                                }

                                // A nonzero extra amount produces its own two-line entry. This
                                // entry uses a freshly fetched series, separate from the charge
                                // block's series.
                                if (Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157788)]) != 0)
                                {
                                    dtseries.Clear();
                                    lcSql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                                    lcSql = lcSql + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487448);

                                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                                    int lnfld = loLdcommon.moDataadapter.Fill(dtseries);
                                    if (dtseries.Rows.Count == 0)
                                    {
                                        if (sw != null)
                                        {
                                            sw.Close();
                                        }

                                        loLdcommon.gcErrormessage = "Unable to get series";
                                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                                        {
                                            loLdcommon.gcConn.Close();
                                        }
                                        if (sw != null)
                                        {
                                            sw.Dispose();
                                        }
                                        sw = null;
                                        dtchargecd?.Rows?.Clear();
                                        dtchargecd?.Dispose();
                                        dtchargecd = null;
                                        dtseries?.Rows?.Clear();
                                        dtseries?.Dispose();
                                        dtseries = null;

                                        return null;
                                    }
                                    // The same series query and key layout as the charge block are
                                    // used here, so the extra entry gets its own header key.
                                    int lcSeriesno = Convert.ToInt32(dtseries.Rows[0][StringTable.ReadString(487596)]);
                                    string lcseriesstring = lcSeriesno.ToString().Trim();
                                    lcAdjustedseries = "H" + tcSeriescode.PadRight(5, ' ') + lcseriesstring.PadLeft(7, '0');
                                    lcBankcode = Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(487654)]);

                                    // The extra amount is debited to the row's account and
                                    // credited to the account in the second column. The amount is
                                    // written as stored, without taking its absolute value, and
                                    // the two flags are fixed.
                                    sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                       tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(12925)]) + "~" + Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157788)]) + "~" + "D" + "~" + lcNarration1 +
                                                       "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));
                                    sw.WriteLine(lcAdjustedseries + "~" + tdJournaldate.ToString("yyyyMMdd") + "~" + tcExchcode + "~" + tnSpecialvallan.ToString() + "~" +
                                                      tcSpecialbooktypecode + "~" + lcBankcode + "~" + tcSpecialjv + "~" + Convert.ToString(dtOracle.Rows[i][StringTable.ReadString(2157809)]) + "~" + Convert.ToDouble(dtOracle.Rows[i][StringTable.ReadString(2157788)]) + "~" + "C" + "~" + lcNarration1 +
                                                      "~" + lcNarration2 + "~" + lcNarration3 + "~" + lcNarration4 + StringTable.ReadString(2157751));
                                }
                            }
                        }
                    }
                }

                // The writer is closed before tcOutputfile is set, so the caller only receives a
                // path to a file that has been fully flushed.
                if (sw != null)
                {
                    sw.Close();
                }
                tcOutputfile = lcwritefile;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (sw != null)
                {
                    sw.Dispose();
                }
                sw = null;
                dtchargecd?.Rows?.Clear();
                dtchargecd?.Dispose();
                dtchargecd = null;
                dtseries?.Rows?.Clear();
                dtseries?.Dispose();
                dtseries = null;

                // The success message reports the number of rows returned by the export query, not
                // the number of lines written to the file.
                loLdcommon.gcErrormessage = "Additional charge excel file process completed. Row count " + dtOracle.Rows.Count;
                // The caller receives a new table built from the default view, separate from
                // dtOracle.
                return dtOracle.DefaultView.ToTable();

            }
            catch (Exception ex)
            {
                // The stack trace is shortened to the text after its first "  at " marker, but
                // only when that marker does not start the trace.
                String lcExceptionStacktrace = String.Empty;

                if (Regex.IsMatch(ex.StackTrace, "  at "))
                {
                    if (Regex.Match(ex.StackTrace, "  at ").Index > 0)
                    {
                        lcExceptionStacktrace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("  at ", 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "Errors: " + ex.Message + Environment.NewLine + "Trace in: " +
                                                              MethodBase.GetCurrentMethod().Name + " - " + lcExceptionStacktrace;
                // The error log records the method name, the full stack trace, the built message
                // and the last SQL text assembled, which may be a query that finished successfully
                // before the failure.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "",
                                           "System error!", lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Any file already partly written is left on disk. tcOutputfile is set back to
                // null so the caller cannot mistake it for a finished export.
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // Runs after every return inside the try block as well as after the catch. The
                // shared adapter and connection are disposed and set to null, so loLdcommon cannot
                // reuse the connection after this call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
