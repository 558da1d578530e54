/*
 * Both methods work against the open connection held by the shared loLdcommon object, and every
 * exit path ends in a finally block that disposes that connection and sets it to null, so each
 * call uses it up. UpfrontSaveExpirydate reads an XML file into a table and collects the accmpl
 * value of each row whose is_print is "YES". It then runs one array-bound Oracle PL/SQL block
 * inside a transaction that sets endda on pmitem for each of those values. Upfrontrefund reads a
 * GST XML file and, for each row, builds a bill number from the series start number plus the row
 * index, writing pipe-delimited journal lines to a text file. Failures set gcErrormessage and
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Sydalia {
    //Sales Account Population
    public partial class utinew : Business.BllDisposable
    {
        // To Update the Expiry Date for the Series Items
        /// <summary>
        /// Method that Updates the Expiry Days for the Series Items
        /// </summary>
        public string UpfrontSaveExpirydate(

            Ldcommon.ldclasslibrary loLdcommon,
            string tcXmlfile,
            DateTime tdEnddate)
        {
            // Declared outside the try so the catch block can pass whatever SQL was built to the
            // error log.
            string tcSql = string.Empty;
            try
            {
                // Check if the connection object is still open.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    // Even this early return runs the finally block, so the connection is disposed
                    // and nulled despite not being open.
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(1);
                    return null;
                }
                // Only a 32-bit process on a 64-bit OS is rejected with message 205; on a 32-bit
                // OS this check passes.
                if (System.Environment.Is64BitOperatingSystem == true)
                {

                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }



                if (!System.IO.File.Exists(tcXmlfile))
                {
                    loLdcommon.gcErrormessage = "File ' " + tcXmlfile + "' not find in current path" + "LdAddon:Uptront_Refund.Upfrontrefund() ";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }
                System.Data.DataTable odt = new System.Data.DataTable();
                // ReadXml infers the schema from the file; the is_print and accmpl columns used
                // below must exist, or the indexer throws and the catch block handles it.
                System.Data.XmlReadMode mode = odt.ReadXml(tcXmlfile);

                // An empty file is treated as an error: the table is disposed and null is
                // returned.
                if (odt.Rows.Count == 0)
                {

                    loLdcommon.gcErrormessage = "LdAddon:Uptront_Refund.Upfrontrefund(). No data found in the XML. ";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    odt?.Dispose();
                    return null;

                }
                List<string> olQuery = new List<string>();

                // The match is exact and case-sensitive, so "yes" or a DBNull value (which
                // Convert.ToString turns into "") is skipped, while duplicates are kept. Example:
                // rows (YES, A1), (NO, A2), (YES, A3) give olQuery = [A1, A3].
                for (int lnColumns = 0; lnColumns <= odt.Rows.Count - 1; lnColumns++)
                {
                    if (Convert.ToString(odt.Rows[lnColumns]["is_print"]) == "YES")
                    {
                        olQuery.Add(Convert.ToString(odt.Rows[lnColumns]["accmpl"]));
                    }

                }
                // When no row qualifies, no SQL runs and the method still returns "Y".
                if (olQuery.Count > 0)
                {
                    var insertCommand = loLdcommon.gcConn.CreateCommand();
                    var transaction = loLdcommon.gcConn.BeginTransaction();
                    insertCommand.Transaction = transaction;

                    // The accmpl parameter is a fixed-length Char of size 10, while the firm
                    // parameter is a Varchar2 with no size.
                    var prgParameter = new global::Oracle.ManagedDataAccess.Client.OracleParameter("inAccmpl", Oracle.ManagedDataAccess.Client.OracleDbType.Char, 10, global::System.Data.ParameterDirection.Input);
                    var prgFirm = new global::Oracle.ManagedDataAccess.Client.OracleParameter("inFirm", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2, global::System.Data.ParameterDirection.Input);


                    tcSql = "begin   ";
                    // The end date is written into the SQL as a literal with a day, a month
                    // abbreviation and a four-digit year. The .NET side takes the abbreviation
                    // from the current culture, so it must match the month names Oracle accepts
                    // for 'Mon'.
                    tcSql = tcSql + "update    pmitem set endda=to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-Mon-yyyy')" + "\n";
                    tcSql = tcSql + "where firm=:inFirm and accmpl=:inAccmpl; ";
                    tcSql = tcSql + "end;";


                    insertCommand.CommandText = tcSql;
                    insertCommand.CommandType = CommandType.Text;
                    // BindByName binds :inFirm and :inAccmpl by name rather than by position.
                    insertCommand.BindByName = true;
                    // With ArrayBindCount set to n, the block runs n times in one round trip, so
                    // each parameter value must be an array of exactly n elements.
                    insertCommand.ArrayBindCount = Convert.ToInt32(olQuery.Count());

                    prgParameter.Value = olQuery.ToArray();
                    // The firm number is repeated n times so each execution pairs the same firm
                    // with a different accmpl.
                    prgFirm.Value = Enumerable.Repeat(Convert.ToString(loLdcommon.gcFirmnumber), olQuery.Count).ToArray();

                    insertCommand.Parameters.Clear();
                    insertCommand.Parameters.Add(prgParameter);
                    insertCommand.Parameters.Add(prgFirm);


                    // Commit is reached only if all array executions return without throwing;
                    // otherwise control goes straight to the catch block.
                    var n = insertCommand.ExecuteNonQuery();

                    transaction.Commit();
                    transaction?.Dispose();
                    transaction = null;
                    insertCommand?.Parameters?.Clear();
                    insertCommand?.Dispose();
                    prgParameter?.Dispose();
                    prgParameter = null;
                    prgFirm?.Dispose();
                    prgFirm = null;



                }
                // On success the table is released and the connection closed before returning "Y";
                // the finally block still disposes the connection afterwards.
                olQuery?.Clear();
                odt?.Dispose();
                odt = null;

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                return "Y";




            }
            catch (Exception loEx)
            {
                string tcCallstack = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, ":line "))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, ":line ").Index > 0)
                    {
                        tcCallstack = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(":line ", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + loEx.Message + System.Environment.NewLine + " In class utinew and function " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". StackTrac ." + tcCallstack;
                // The log receives the method name, full stack trace, composed message and the SQL
                // text built so far.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, "", "LIVE", tcSql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones, so the caller must provide a
                // fresh connection before calling either method again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }



        }

        /// <summary>
        /// Returns a copy of the GST XML table and, through tcOutputfile, the path of the journal
        /// text file it wrote.
        /// </summary>
        public System.Data.DataTable Upfrontrefund
            (Ldcommon.ldclasslibrary loLdcommon,
            int tnDatasessionid,
            string tcFilepath,
            string tcSeriescode,
            string tcSeriestag,
            string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, out string tcOutputfile, string tcGstxmlfile, string tcCgstaccount, string tcSgstaccount, string tcIgstaccount)
        {
            string tcSql = string.Empty;
            try
            {
                // The out parameter must be assigned on every path, so it is set before any early
                // return.
                tcOutputfile = null;
                // Check if the connection object is still open.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(1);
                    return null;
                }
                if (System.Environment.Is64BitOperatingSystem == true)
                {

                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                string tcFileName;
                // A blank or whitespace-only path falls back to the system temp folder. The file
                // name below is joined by plain concatenation, so a supplied path needs a trailing
                // separator, as GetTempPath's result has.
                if (tcFilepath.Trim() == "")
                {
                    tcFileName = System.IO.Path.GetTempPath();
                }
                else
                {
                    tcFileName = tcFilepath.Trim();
                }
                if (loLdcommon.Createdirectory(tcFileName) == false)
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return null;

                }

                if (!System.IO.File.Exists(tcGstxmlfile))
                {
                    loLdcommon.gcErrormessage = "LdAddon:Uptront_Refund.Upfrontrefund(). GST xml file do not exists";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }
                System.Data.DataTable odtXml = new System.Data.DataTable();
                // Rows must have LINE_AMT, IGST, CGST, SGST, accmpl and PROCESS_ID columns, or the
                // lookups below throw.
                System.Data.XmlReadMode mode = odtXml.ReadXml(tcGstxmlfile);

                if (odtXml.Rows.Count == 0)
                {

                    loLdcommon.gcErrormessage = "LdAddon:Uptront_Refund.Upfrontrefund(). No data found in the XML. ";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    odtXml?.Dispose();
                    return null;

                }
                // The name is set on the source table; DefaultView.ToTable copies it to the
                // returned table.
                odtXml.TableName = "Exceldetail";

                System.Data.DataTable odt = new System.Data.DataTable();

                System.IO.StreamWriter objReader = null;

                // The name is the folder, "SalesAccounting", a timestamp from DateTime.Now, and
                // ".txt"; the StreamWriter constructor creates the file or overwrites an existing
                // one.
                string fileName = tcFileName + "SalesAccounting" + System.DateTime.Now.ToString("ddmmyyhh24mi") + ".txt";


                objReader = new System.IO.StreamWriter(fileName);
                string tcLinequery = string.Empty;
                // The same series lookup runs once per XML row. odt is cleared first so Fill
                // always leaves the current result in row 0.
                for (int lnCols = 0; lnCols <= odtXml.Rows.Count - 1; lnCols++)
                {
                    odt.Clear();
                    // When STNOSERRUNS is 'A', the number comes back left-padded to 10 digits with
                    // zeros. The Convert.ToInt32 below strips that padding again, and each row
                    // adds its index, so the rows of one run take consecutive numbers.
                    tcSql = "Select DECODE(SFITSRCBKS.STNOSERRUNS,'A',lpad(to_char(SFITSRCBKS.STFIRSTNO),10,'0'),to_char(SFITSRCBKS.STFIRSTNO) ) stfirstno";
                    tcSql = tcSql + "\n" + " from SFITSRCBKS";
                    tcSql = tcSql + "\n" + " where firm=:inFirm";
                    tcSql = tcSql + " and year=:inYear and SERIES =:inSeries and SRTAG=:inSrtag" + "\n";

                    var loAdapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(tcSql, loLdcommon.gcConn);
                    loAdapter.SelectCommand.BindByName = true;
                    loAdapter.SelectCommand.Parameters.Add("inFirm", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = Convert.ToString(loLdcommon.gcFirmnumber);
                    loAdapter.SelectCommand.Parameters.Add("inYear", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = Convert.ToString(loLdcommon.gcFinancialyear);
                    loAdapter.SelectCommand.Parameters.Add("inSeries", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = tcSeriescode;
                    loAdapter.SelectCommand.Parameters.Add("inSrtag", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = tcSeriestag;
                    // The adapter is stored on loLdcommon so the finally block can dispose it.
                    loLdcommon.moDataadapter = loAdapter;
                    int lnFetched = loLdcommon.moDataadapter.Fill(odt);

                    // When the series has no row, the writer is closed and null is returned; any
                    // lines written for earlier rows remain in the file.
                    if (odt.Rows.Count == 0)
                    {
                        if (objReader != null) { objReader.Close(); }
                        loLdcommon.gcErrormessage = "LdAddon:Uptront_Refund.Upfrontrefund(). Could not find series number ";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        objReader?.Dispose();
                        odt?.Dispose();
                        return null;
                    }
                    int lnLastnumber;
                    // The row index is added to the start number. Example: stfirstno "0000000120"
                    // at row 3 gives 123.
                    lnLastnumber = Convert.ToInt32(odt.Rows[0]["stfirstno"]) + lnCols;
                    string tcLastBillnumber = lnLastnumber.ToString().Trim();

                    // The key is "2", the series code padded right to 5 characters, then the
                    // number padded left to 7 with zeros. Example: series "AB", number 123 gives
                    // "2AB   0000123". PadLeft never truncates, so numbers longer than 7 digits
                    // lengthen the key.
                    tcLinequery = "2" + tcSeriescode.PadRight(5, ' ') + tcLastBillnumber.PadLeft(7, '0');
                    // A row with a zero LINE_AMT writes no lines but still uses up a number,
                    // because lnCols keeps advancing.
                    if (Convert.ToDouble(odtXml.Rows[lnCols]["LINE_AMT"]) != 0)
                    {
                        // The accmpl account line carries the gross total LINE_AMT + IGST + CGST +
                        // SGST (example: 100, 18, 0, 0 gives 118). Its amount is followed by " | "
                        // rather than "-D|".
                        objReader.WriteLine(tcLinequery + '|' + tdJournaldate.ToString("dd-MMM-yyyy") + '|' + tcExchcode + '|' + tnSpecialvallan.ToString() + '|' + tcSpecialbooktypecode + '|' + Convert.ToString(odtXml.Rows[lnCols][Resources.StringTable.ReadString(487654)]) + '|' + tcSpecialjv + '|' + Convert.ToString(odtXml.Rows[lnCols]["accmpl"]) + '|' + Convert.ToString(Convert.ToDouble(odtXml.Rows[lnCols]["LINE_AMT"]) + Convert.ToDouble(odtXml.Rows[lnCols]["IGST"]) + Convert.ToDouble(odtXml.Rows[lnCols]["CGST"]) + Convert.ToDouble(odtXml.Rows[lnCols]["SGST"])) + " | " + tcNarrationline1 + '|' + tcNarrationline2 + '|' + tcNarrationline3 + '|' + tcNarrationline4 + "|" + Convert.ToString(odtXml.Rows[lnCols]["PROCESS_ID"]) + "|");

                        // The offset account line carries only LINE_AMT, marked with the "-D"
                        // suffix.
                        objReader.WriteLine(tcLinequery + '|' + tdJournaldate.ToString("dd-MMM-yyyy") + '|' + tcExchcode + '|' + tnSpecialvallan.ToString() + '|' + tcSpecialbooktypecode + '|' + Convert.ToString(odtXml.Rows[lnCols][Resources.StringTable.ReadString(487654)]) + '|' + tcSpecialjv + '|' + tcOffsetaccount + '|' + Convert.ToString(odtXml.Rows[lnCols]["LINE_AMT"]) + "-D|" + tcNarrationline1 + '|' + tcNarrationline2 + '|' + tcNarrationline3 + '|' + tcNarrationline4 + "|" + Convert.ToString(odtXml.Rows[lnCols]["PROCESS_ID"]) + "|");

                        // The IGST account line is written only when IGST is nonzero.
                        if (Convert.ToDouble(odtXml.Rows[lnCols]["IGST"]) != 0)
                        {
                            objReader.WriteLine(tcLinequery + '|' + tdJournaldate.ToString("dd-MMM-yyyy") + '|' + tcExchcode + '|' + tnSpecialvallan.ToString() + '|' + tcSpecialbooktypecode + '|' + Convert.ToString(odtXml.Rows[lnCols][Resources.StringTable.ReadString(487654)]) + '|' + tcSpecialjv + '|' + tcIgstaccount + '|' + Convert.ToString(odtXml.Rows[lnCols]["IGST"]) + "-D|" + tcNarrationline1 + '|' + tcNarrationline2 + '|' + tcNarrationline3 + '|' + tcNarrationline4 + "|" + Convert.ToString(odtXml.Rows[lnCols]["PROCESS_ID"]) + "|");
                        }
                        // A nonzero CGST writes both the CGST and the SGST lines; the SGST line
                        // follows CGST alone, so it is written even if SGST is zero and skipped
                        // when CGST is zero.
                        if (Convert.ToDouble(odtXml.Rows[lnCols]["CGST"]) != 0)
                        {
                            objReader.WriteLine(tcLinequery + '|' + tdJournaldate.ToString("dd-MMM-yyyy") + '|' + tcExchcode + '|' + tnSpecialvallan.ToString() + '|' + tcSpecialbooktypecode + '|' + Convert.ToString(odtXml.Rows[lnCols][Resources.StringTable.ReadString(487654)]) + '|' + tcSpecialjv + '|' + tcCgstaccount + '|' + Convert.ToString(odtXml.Rows[lnCols]["CGST"]) + "-D|" + tcNarrationline1 + '|' + tcNarrationline2 + '|' + tcNarrationline3 + '|' + tcNarrationline4 + "|" + Convert.ToString(odtXml.Rows[lnCols]["PROCESS_ID"]) + "|");
                            objReader.WriteLine(tcLinequery + '|' + tdJournaldate.ToString("dd-MMM-yyyy") + '|' + tcExchcode + '|' + tnSpecialvallan.ToString() + '|' + tcSpecialbooktypecode + '|' + Convert.ToString(odtXml.Rows[lnCols][Resources.StringTable.ReadString(487654)]) + '|' + tcSpecialjv + '|' + tcSgstaccount + '|' + Convert.ToString(odtXml.Rows[lnCols]["SGST"]) + "-D|" + tcNarrationline1 + '|' + tcNarrationline2 + '|' + tcNarrationline3 + '|' + tcNarrationline4 + "|" + Convert.ToString(odtXml.Rows[lnCols]["PROCESS_ID"]) + "|");
                        }
                    }

                }
                // Closing flushes the buffered lines before the path is handed back through
                // tcOutputfile.
                if (objReader != null) { objReader.Close(); }
                tcOutputfile = fileName;




                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tcSql = null;
                odt?.Dispose();
                odt = null;
                // The count reported is all XML rows, including those skipped for a zero LINE_AMT.
                loLdcommon.gcErrormessage = "LdAddon:Uptront_Refund.Upfrontrefund() Process Succesfull. No of Roboj created:" + odtXml.Rows.Count.ToString();
                // No filter or sort is set on DefaultView here, so the copy holds every row of
                // odtXml.
                return odtXml.DefaultView.ToTable();



            }
            catch (Exception loEx)
            {

                string tcCallstack = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, ":line "))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, ":line ").Index > 0)
                    {
                        tcCallstack = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(":line ", 0) + 6));
                    }
                }
                // Built the same way as the message in UpfrontSaveExpirydate's catch block, from
                // string 12102, the exception message and the trimmed stack text.
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + loEx.Message + System.Environment.NewLine + " In class utinew and function " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". StackTrac ." + tcCallstack;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, "", "LIVE", tcSql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // A failure clears the out path, so a partly written file is not reported to the
                // caller.
                tcOutputfile = null;
                return null;


            }
            finally
            {

                // As in UpfrontSaveExpirydate, the adapter and the connection are disposed and
                // nulled on every exit.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }






        }


    }
}
