/*
 * Reads a comma-separated bank file into a DataTable whose columns come from a database query,
 * checking each line against reference tables read over the Oracle connection held in loLdcommon.
 * The method first runs five queries and keys the resulting tables so lines can be matched with
 * Rows.Find. It then reads the file, skips the first line, and keeps only lines whose third field
 * matches a key in loBankData. For each kept line it builds an output row and fills a status
 * column from the checks done against loDpnoData, loYesBankData and loRecordData. The method
 * returns the filled table, or null on any failure, and reports the outcome in
 * loLdcommon.gcErrormessage.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Business;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using LdAddon;
using Ldcommon;
using Ldmasters;
using System.Data;
using Resources;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {
        /// <summary>
        /// Returns null both for expected failures and for exceptions, so callers must read
        /// gcErrormessage to learn why. Any early return placed before the try block does not reach
        /// the finally, and the connection there stays open and assigned. Once the try is entered,
        /// the connection is disposed and set to null on every path, so the caller must assign a
        /// new open connection before calling again.
        /// </summary>
        public DataTable Yesbank(string tcYesbankfile, Ldcommon.ldclasslibrary loLdcommon, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters)
        {
            var lcSQl = string.Empty;

            // The connection must already be open. The method never opens it, and it returns here
            // without closing or disposing it.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection is not Open";
                return null;
            }

            // Check for Platfrom
            if (Environment.Is64BitOperatingSystem)
            {
                // The bitness check applies only on a 64-bit system, where a 32-bit process is
                // rejected. On a 32-bit system no check runs. This path closes the connection but
                // does not dispose it, because it is outside the try.
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Application Folder is Not Compatimple With Current Bit (x32 or x64) Version.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }
            // Declared before the try so the catch can close the reader. It stays null until every
            // query has succeeded.
            StreamReader galReaddata = null;
            try
            {
                if (!File.Exists(tcYesbankfile))
                {
                    loLdcommon.gcErrormessage = "File '" + tcYesbankfile + "' Not Exists. Please Contact DIC Department.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                var loBankData = new DataTable();
                var loExportYesBankData = new DataTable();
                var loDpnoData = new DataTable();

                lcSQl = StringTable.ReadString(1121226);
                lcSQl += StringTable.ReadString(1121309);
                lcSQl += StringTable.ReadString(1121376);
                lcSQl += StringTable.ReadString(1121463);
                lcSQl += StringTable.ReadString(1121544);
                lcSQl += StringTable.ReadString(1121617);
                lcSQl += StringTable.ReadString(1121704);
                lcSQl += StringTable.ReadString(1121759);
                lcSQl += StringTable.ReadString(1121834);
                lcSQl += StringTable.ReadString(1121901);
                lcSQl += StringTable.ReadString(1121974);
                lcSQl += StringTable.ReadString(1122035);
                lcSQl += StringTable.ReadString(1122106);
                lcSQl += StringTable.ReadString(1122191);
                lcSQl += StringTable.ReadString(1122280);
                lcSQl += StringTable.ReadString(1122355);
                lcSQl += StringTable.ReadString(1122426);
                lcSQl += StringTable.ReadString(984162);
                lcSQl += StringTable.ReadString(1122497);
                lcSQl += StringTable.ReadString(1122574);
                lcSQl += StringTable.ReadString(1122647);
                lcSQl += StringTable.ReadString(1122730);
                lcSQl += StringTable.ReadString(617242);
                lcSQl += StringTable.ReadString(617263);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQl, loLdcommon.gcConn);
                // Filled first so its columns exist for NewRow below. Any rows this query returns
                // stay in the returned table and are counted in the final success message.
                var dataAdapter1 = loLdcommon.moDataadapter.Fill(loExportYesBankData);

                lcSQl = StringTable.ReadString(44267);
                lcSQl += StringTable.ReadString(44346);
                lcSQl += StringTable.ReadString(44680);
                lcSQl += StringTable.ReadString(1122779);
                lcSQl += StringTable.ReadString(1122850);
                // The firm number is spliced directly into the SQL text between two fixed
                // fragments. The same pattern is used for the queries filling loYesBankData and
                // loRecordData.
                lcSQl = lcSQl + StringTable.ReadString(46057) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSQl += StringTable.ReadString(1122889);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQl, loLdcommon.gcConn);
                var dataAdapter = loLdcommon.moDataadapter.Fill(loDpnoData);
                // This single-column key makes Rows.Find at the loDpnoRow lookup possible. If the
                // query returns duplicate key values, setting PrimaryKey throws, and the catch
                // block handles it.
                loDpnoData.PrimaryKey = new DataColumn[] { loDpnoData.Columns[StringTable.ReadString(735630)] };

                lcSQl = StringTable.ReadString(1122970);
                lcSQl += StringTable.ReadString(1123061);
                lcSQl += StringTable.ReadString(1123164);
                lcSQl += StringTable.ReadString(1123265);
                lcSQl += StringTable.ReadString(1123332);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQl, loLdcommon.gcConn);
                var dataAdapter2 = loLdcommon.moDataadapter.Fill(loBankData);
                // The key lets each file line be matched on its third field, which is compared as
                // read, without trimming or padding.
                loBankData.PrimaryKey = new DataColumn[] { loBankData.Columns[StringTable.ReadString(1123415)] };

                var loYesBankData = new DataTable();
                lcSQl = StringTable.ReadString(1096557);
                lcSQl += StringTable.ReadString(1123442);
                lcSQl += StringTable.ReadString(1123535);
                lcSQl += StringTable.ReadString(1123654);
                lcSQl += StringTable.ReadString(1123759);
                lcSQl = lcSQl + StringTable.ReadString(48181) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSQl += StringTable.ReadString(1096881);
                lcSQl += StringTable.ReadString(1123878);
                lcSQl += StringTable.ReadString(1123999);
                lcSQl += StringTable.ReadString(766228);
                lcSQl += StringTable.ReadString(1124112);
                lcSQl += StringTable.ReadString(1124167);
                lcSQl += StringTable.ReadString(1124240);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQl, loLdcommon.gcConn);
                var dataAdapter3 = loLdcommon.moDataadapter.Fill(loYesBankData);

                // This table is keyed and searched for every kept line, so an empty result ends
                // the import before the file is opened. The finally still runs and disposes the
                // connection.
                if (loYesBankData.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Data Found";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loYesBankData?.Rows?.Clear();
                    loYesBankData?.Dispose();
                    loDpnoData?.Rows?.Clear();
                    loDpnoData?.Dispose();
                    loBankData?.Rows?.Clear();
                    loBankData?.Dispose();
                    loBankData = null;
                    galReaddata?.Dispose();
                    return null;
                }
                // This is a two-part key. Lookups must pass the key value from loDpnoRow and the
                // reference number padded to 25 characters, so the stored second column must hold
                // values padded the same way.
                loYesBankData.PrimaryKey = new DataColumn[] { loYesBankData.Columns[StringTable.ReadString(12925)], loYesBankData.Columns[StringTable.ReadString(620533)] };

                var loRecordData = new DataTable();
                lcSQl = StringTable.ReadString(1124400);
                lcSQl += StringTable.ReadString(1124517);
                lcSQl += StringTable.ReadString(1124628);
                lcSQl += StringTable.ReadString(1124725);
                lcSQl += StringTable.ReadString(1124824);
                lcSQl = lcSQl + StringTable.ReadString(1124891) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQl, loLdcommon.gcConn);
                var dataAdapter4 = loLdcommon.moDataadapter.Fill(loRecordData);
                // This is a four-part key used only for the existing-record check. It is matched
                // against the firm key and the raw file fields 10, 8 and 7, in that order.
                loRecordData.PrimaryKey = new DataColumn[] { loRecordData.Columns[StringTable.ReadString(12925)], loRecordData.Columns[StringTable.ReadString(1124968)], loRecordData.Columns[StringTable.ReadString(1124995)], loRecordData.Columns[StringTable.ReadString(619626)] };

                galReaddata = File.OpenText(tcYesbankfile);

                // The first line is read and discarded as a header. For an empty file ReadLine
                // returns null, Peek returns -1, and the loop never runs, so the result has no
                // file rows.
                string lcRecord = galReaddata.ReadLine();

                while ((galReaddata.Peek() != -1))
                {
                    lcRecord = galReaddata.ReadLine();
                    string[] lcRecordData = lcRecord.Split(',');
                    // Fields are split on every comma, so a blank line or a field containing a
                    // comma changes the count. Any line without exactly 15 fields abandons the
                    // whole import, and rows already built are not returned.
                    if (lcRecordData.Length != 15)
                    {
                        galReaddata.Close();
                        loLdcommon.gcErrormessage = "Error in file reading";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        loRecordData?.Rows?.Clear();
                        loRecordData?.Dispose();
                        loYesBankData?.Rows?.Clear();
                        loYesBankData?.Dispose();
                        loDpnoData?.Rows?.Clear();
                        loDpnoData?.Dispose();
                        loBankData?.Rows?.Clear();
                        loBankData?.Dispose();
                        loBankData = null;
                        if (galReaddata != null)
                            galReaddata.Close();
                        galReaddata?.Dispose();
                        return null;
                    }

                    // Lines whose third field has no match in loBankData are skipped without any
                    // message.
                    if (loBankData.Rows.Find(new object[] { lcRecordData[2] }) != null)
                    {
                        // Records to be Imported
                        DataRow loNewRow = loExportYesBankData.NewRow();

                        //1. Bank File Column
                        loNewRow[StringTable.ReadString(1125178)] = lcRecordData[0];
                        loNewRow[StringTable.ReadString(1125211)] = lcRecordData[1];
                        loNewRow[StringTable.ReadString(1125230)] = lcRecordData[2];
                        loNewRow[StringTable.ReadString(1125269)] = lcRecordData[3];
                        loNewRow[StringTable.ReadString(1125302)] = lcRecordData[4];
                        loNewRow[StringTable.ReadString(1125327)] = lcRecordData[5];
                        loNewRow[StringTable.ReadString(1125366)] = lcRecordData[6];
                        // Convert.ToDateTime parses using the current culture. An unparsable date
                        // throws, and the catch block reports it.
                        loNewRow[StringTable.ReadString(1125395)] = Convert.ToDateTime(lcRecordData[7]);
                        loNewRow[StringTable.ReadString(620182)] = lcRecordData[8];
                        loNewRow[StringTable.ReadString(619626)] = Convert.ToDateTime(lcRecordData[9]);
                        // TryParse only validates the fee. The original text, not the parsed
                        // result, is stored. A failure aborts the whole import, and the second
                        // file field is named in the message.
                        if (double.TryParse(lcRecordData[10], out double result))
                        {
                            loNewRow[StringTable.ReadString(1125420)] = lcRecordData[10];
                        }
                        else
                        {
                            loLdcommon.gcErrormessage = "FEE Value is Other than Numaric : " + Convert.ToString(lcRecordData[1]) + ".";
                            galReaddata.Close();
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loRecordData?.Rows?.Clear();
                            loRecordData?.Dispose();
                            loYesBankData?.Rows?.Clear();
                            loYesBankData?.Dispose();
                            loDpnoData?.Rows?.Clear();
                            loDpnoData?.Dispose();
                            loBankData?.Rows?.Clear();
                            loBankData?.Dispose();
                            loBankData = null;
                            if (galReaddata != null)
                                galReaddata.Close();
                            galReaddata?.Dispose();
                            return null;
                        }
                        loNewRow[StringTable.ReadString(1125581)] = lcRecordData[11];
                        loNewRow[StringTable.ReadString(1125604)] = lcRecordData[12];
                        loNewRow[StringTable.ReadString(1125641)] = lcRecordData[13];
                        loNewRow[StringTable.ReadString(1125682)] = lcRecordData[14];

                        // This stays empty when the marker is absent. It then pads to 25 spaces
                        // below, passes the length check, and is used as-is in the transaction
                        // lookup.
                        string lcRefNo = string.Empty;
                        // IndexOf gives -1 when the marker is absent, and the else branch then
                        // takes the default reference.
                        if (Convert.ToString(lcRecordData[14]).IndexOf(StringTable.ReadString(1125709)) != -1)
                        {
                            // The reference starts two characters after the index where the marker
                            // is found.
                            int lnStart = Convert.ToString(lcRecordData[14]).IndexOf(StringTable.ReadString(1125709)) + 2;
                            // The end marker's position minus one. If lnEnd is below lnStart (end
                            // marker absent, at index 1 or too early), the rest of the string from
                            // lnStart is taken. Otherwise the length is lnEnd - lnStart; for
                            // example, start marker at 4 and end at 20 give lnStart 6, lnEnd 19
                            // and a length of 13.
                            int lnEnd = Convert.ToString(lcRecordData[14]).IndexOf(StringTable.ReadString(1125714)) - 1;
                            if (lnEnd < lnStart)
                            {
                                loNewRow[StringTable.ReadString(1125717)] = Convert.ToString(lcRecordData[14]).Substring(lnStart);
                                lcRefNo = Convert.ToString(lcRecordData[14]).Substring(lnStart);
                            }
                            else
                            {
                                // lnEnd becomes the substring length. Equal start and end give an
                                // empty reference.
                                lnEnd -= lnStart;
                                loNewRow[StringTable.ReadString(1125717)] = Convert.ToString(lcRecordData[14]).Substring(lnStart, lnEnd);
                                lcRefNo = Convert.ToString(lcRecordData[14]).Substring(lnStart, lnEnd);
                            }
                        }
                        else
                        {
                            loNewRow[StringTable.ReadString(1125717)] = StringTable.ReadString(5646);
                        }

                        // PadRight only lengthens shorter strings. A trimmed reference of 30
                        // characters stays at 30 and triggers the message below, while one of 12
                        // characters becomes 25 and matches the padded key form in loYesBankData.
                        lcRefNo = lcRefNo.Trim().PadRight(25, ' ');
                        if (lcRefNo.Length != 25)
                        {
                            // This status value may be replaced by the checks below when a
                            // loDpnoRow is found.
                            loNewRow[StringTable.ReadString(1125746)] = StringTable.ReadString(1125781) + lcRefNo.Trim() + StringTable.ReadString(1125812);
                        }
                        else
                        {
                            loNewRow[StringTable.ReadString(1125746)] = StringTable.ReadString(5646);
                        }

                        // The key is the 13th field trimmed and padded to 10. For example, "AB12"
                        // becomes "AB12" followed by six spaces. When no row matches, the output
                        // row keeps only the file columns and the status set above.
                        DataRow loDpnoRow = loDpnoData.Rows.Find(new object[] { Convert.ToString(lcRecordData[12]).Trim().PadRight(10, ' ') });
                        if (loDpnoRow != null)
                        {
                            DataRow loTrxnRow = loYesBankData.Rows.Find(new object[] { loDpnoRow[StringTable.ReadString(12925)], lcRefNo });
                            if (loTrxnRow != null)
                            {
                                loNewRow[StringTable.ReadString(12925)] = loDpnoRow[StringTable.ReadString(12925)];
                                loNewRow[StringTable.ReadString(13016)] = loDpnoRow[StringTable.ReadString(13016)];
                                loNewRow[StringTable.ReadString(984715)] = loDpnoRow[StringTable.ReadString(487654)];
                                // The key and the two columns from loDpnoRow, plus one value from
                                // the transaction row, are copied only when both lookups succeed.
                                loNewRow[StringTable.ReadString(1125867)] = loTrxnRow[StringTable.ReadString(620163)];

                                // A specific value in the transaction row sets a fixed status and
                                // skips the existing-record check. Otherwise the status is
                                // overwritten only if loRecordData already holds a row with the
                                // same firm key, fee and file fields 8 and 7.
                                if (Convert.ToString(loTrxnRow[StringTable.ReadString(1125892)]).Trim() == StringTable.ReadString(1125913))
                                {
                                    loNewRow[StringTable.ReadString(1125746)] = StringTable.ReadString(1125932);
                                }
                                else if (loRecordData.Rows.Find(new object[] { loDpnoRow[StringTable.ReadString(12925)], lcRecordData[10], lcRecordData[8], lcRecordData[7] }) != null)
                                {
                                    loNewRow[StringTable.ReadString(1125746)] = StringTable.ReadString(1125977) + lcRefNo.Trim() + StringTable.ReadString(1126008);
                                }
                            }
                            else
                            {
                                // A loDpnoRow was found but no transaction matched the padded
                                // reference number, so the reference is reported in the status.
                                loNewRow[StringTable.ReadString(1125746)] = StringTable.ReadString(1125781) + lcRefNo.Trim() + StringTable.ReadString(420965);
                            }
                        }

                        // Each line whose bank field matched is added whatever its status, so
                        // problems are reported per row in the status column rather than by
                        // aborting.
                        loExportYesBankData.Rows.Add(loNewRow);
                    }
                }
                galReaddata.Close();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSQl = null;
                // The count includes any rows the first query returned as well as rows added from
                // the file.
                loLdcommon.gcErrormessage = "Yesbank Data Imported. Records: " + loExportYesBankData.Rows.Count.ToString();

                loRecordData?.Rows?.Clear();
                loRecordData?.Dispose();
                loYesBankData?.Rows?.Clear();
                loYesBankData?.Dispose();
                loDpnoData?.Rows?.Clear();
                loDpnoData?.Dispose();
                loBankData?.Rows?.Clear();
                loBankData?.Dispose();
                loBankData = null;
                galReaddata?.Dispose();
                return loExportYesBankData;
            }
            catch (Exception ex)
            {
                // The pattern reads ":line N" at the end of the stack trace, which is the frame of
                // this method. When the trace has no line information, lnLineNo stays 0.
                int lnLineNo = 0;
                if (System.Text.RegularExpressions.Regex
                   .IsMatch(ex.StackTrace, @":line (\d+)$"))
                {
                    if (Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0)
                    {
                        lnLineNo = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }
                if (galReaddata != null)
                    galReaddata.Close();
                galReaddata?.Dispose();
                loLdcommon.gcErrormessage = "Yesbank Data Not Imported. Catch Error: " + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + " , at Line No :" + lnLineNo.ToString();
                // lcSQl holds the text of the last query built, so a failing query is logged with
                // its SQL. It is null only if the exception happens after the success path clears
                // it.
                loLdcommon.WriteToErrorLog("CATCH", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSQl);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs even after the "No Data Found", file-format and fee returns. The
                // adapter may still be null when the try returns before the first query.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection is disposed even after a successful import, so the caller's
                // loLdcommon ends with no connection.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
