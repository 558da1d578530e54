/*
 * Reads an XML file into a DataTable and writes each row into a dated text file as one
 * semicolon-separated line of ten trimmed columns. On success it returns the table and sets the
 * output path. A failure instead sets gcErrormessage, returns null and leaves tcOutputfile empty.
 * Checks run in order: an open connection, then a 64-bit process on a 64-bit OS, then an existing
 * XML file, then a creatable output directory. Every exit after the first check closes the shared
 * connection on loLdcommon.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Data;
using Business;
using Ldcommon;

namespace quavalor
{
    public partial class dalderia : BllDisposable
    {


        public DataTable ftfrontendPortfolioexport(ldclasslibrary loLdcommon, string tcXmlfile, out string tcOutputfile,
                                                   string tcFilepath) {
            // An out parameter must be set on every path, so it is assigned here; only a full
            // success replaces it.
            tcOutputfile = string.Empty;
            // Declared outside the try so the catch can close a writer left open by an exception
            // during the export.
            StreamWriter loData = null;

            try {
                // The export itself never uses the connection. This return comes before any path
                // that closes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = " Not Open ";
                    return null;
                }

                // A 32-bit process is rejected only on a 64-bit OS; on a 32-bit OS any process
                // continues.
                if (Environment.Is64BitOperatingSystem) {
                    if (!
                        Environment.Is64BitProcess)
                        //if came by IIS 32bit Mode
                    {
                        loLdcommon.gcErrormessage =
                            " Dll should be started by IIS in 64-bit mode to run on 64-bit machine.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                if (!File.Exists(tcXmlfile)) {
                    loLdcommon.gcErrormessage = "XML File : " + tcXmlfile + " Does not exist";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                string lcFilepath;

                // A blank or whitespace-only path falls back to the user temp folder. A null
                // tcFilepath throws on Trim and ends in the catch.
                if (tcFilepath.Trim() == "") {
                    lcFilepath = Path.GetTempPath();
                } else {
                    lcFilepath = tcFilepath.Trim();
                }

                if (loLdcommon.Createdirectory(lcFilepath) == false) {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                DataTable loDtableData = new DataTable();

                loDtableData.ReadXml(tcXmlfile);


                // The name carries only the day, in the form yyyy-MM-dd_Data.Txt.
                // StreamWriter(string) truncates an existing file, so a second export on the same
                // day into the same folder overwrites the first.
                string lcOutputfile = Path.Combine(lcFilepath, DateTime.Now.ToString("yyyy-MM-dd") + @"_Data.Txt");
                loData = new StreamWriter(lcOutputfile);


                // Every listed column must exist in the XML, otherwise the indexer throws and the
                // catch closes the file and returns null. DBNull values become empty fields.
                for (int lnI = 0; lnI <= loDtableData.Rows.Count - 1; lnI++) {
                    loData.WriteLine(
                        Convert.ToString(loDtableData.Rows[lnI]["fundname"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["description"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["type"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["amounttype"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["chargebasis"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["kickbacksplitmethod"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["value"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["vatpercentage"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["includevat"]).Trim() + ";" +
                        Convert.ToString(loDtableData.Rows[lnI]["exclusionsallowed"]).Trim());
                }


                // Closing flushes the buffered lines to disk before the path is handed back.
                if (loData != null) {
                    loData.Close();
                }

                // Set only after the writer is closed, so a caller never receives the path of a
                // partly written file.
                tcOutputfile = lcOutputfile;

                if (loLdcommon.gcConn.State == ConnectionState.Open) {
                    loLdcommon.gcConn.Close();
                }

                return loDtableData;
            } catch (Exception ex) {
                int lnLineNumber = 0;
                // Takes the first ":line N" number from the stack trace, which appears only when
                // debug symbols are available. A match at index 0 is ignored, and without a match
                // the number stays 0.
                if (Regex.IsMatch(ex.StackTrace, @":line \d+")) {
                    if (Regex.Match(ex.StackTrace, @":line \d+").Index > 0) {
                        lnLineNumber = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }

                // Combines the exception text with the current method's name and the extracted
                // line number, which is 0 when none was found.
                loLdcommon.gcErrormessage = "Something went wrong..!" + ex.Message + Environment.NewLine +
                                            "  Location is [ " + MethodBase.GetCurrentMethod().Name + " ] and line number [ " + lnLineNumber.ToString();

                if (loData != null) {
                    loData.Close();
                }
                // Logs the stack trace together with the composed message and the firm number; the
                // two trailing arguments are passed as empty strings.
                loLdcommon.WriteToErrorLog("Data Not Exported..Contact support@vendor.example", ex.StackTrace,
                    loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", "");
                if (loLdcommon.gcConn.State == ConnectionState.Open) {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
        }
    }
}
