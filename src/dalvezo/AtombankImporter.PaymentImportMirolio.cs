/*
 * Turns payment rows from an XML file into a pipe-delimited text file, uploads that file under a
 * random name, and runs the Oracle procedure PROC_REMXML inside a transaction to import it.
 * PaymentImportMirolio works entirely through the ldclasslibrary instance it is given: its
 * connection, firm number, financial year, dump directory and error message field. It reports
 * success by its bool return, with the detail in gcErrormessage. After the procedure runs, it
 * reads PAYMENTS_STG2 into the out table and commits. Once the try block starts, the finally block
 * disposes the shared connection and adapter and sets them to null.
 */
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System;
using System.IO;
using Ldcommon;
using Microsoft.VisualBasic;

using System.Linq;
using System.Diagnostics;
using System.Reflection;
using ftpservertransfer;
using System.Text.RegularExpressions;
using Business;

namespace dalvezo
{
	public partial class AtombankImporter:BllDisposable 
	{
		 /// <summary>
		 /// tcFilepath picks the folder for the local text file, and tcMainFilename is handed to
		 /// the procedure unchanged. Callers must check the return value and then read
		 /// gcErrormessage for the reason or the imported count.
		 /// </summary>
		 public bool PaymentImportMirolio( string tcExportXmlfile,  ldclasslibrary loLdcommon, string tcFilepath, out DataTable tblError,  string tcMainFilename)
        {
            // An out parameter must be assigned on every path, including the two early returns
            // before the try block.
            tblError = null;

            //checking whether connection is open
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                // This return comes before the try block, so the finally block does not run and
                // gcConn stays set in the caller's object.
                loLdcommon.gcErrormessage = "Please Check Database Connection!";
                return false;
            }

            // A 32-bit process on a 64-bit OS is refused outright. Unlike the previous check, this
            // path closes the connection before returning.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = "Build The Exe Project As x64 Only! Goto Your Project Properties --> Build-->Platform Target";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }

               

            OracleTransaction oRaTran = null;
            StreamReader reader = null;
            string tcsql;
            DataTable dt, loDt;
            string lcTempFilepath, lcTextFilePath;
            StreamWriter sw = null;
            bool functionReturnValue;
            string rcOraServerFile;

            try
            {
                // A missing input file is reported, not thrown. Because this return is inside the
                // try block, the finally block still disposes the connection.
                if (File.Exists(tcExportXmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "Export file not found. Filepath - " + tcExportXmlfile + "! Application will exit.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    functionReturnValue = false; return functionReturnValue;
                }

              

                
               

               
                tcsql = "";
               
                dt = new DataTable();
                // DataTable.ReadXml needs the file to carry its own schema, for example one
                // written with WriteXml and a schema. Otherwise it throws, and the catch block
                // reports the error.
                dt.ReadXml(tcExportXmlfile);

              
                loDt = new DataTable();
                
               
                //Export export fiie a text file
                lcTempFilepath =string.Empty;
                if (tcFilepath.Trim() == "")
                {
                    lcTempFilepath = Path.GetTempPath();
                }
                else
                {
                    lcTempFilepath = tcFilepath.Trim();
                }
                // The name holds only the day, month and four-digit year. A second run on the same
                // day in the same folder overwrites the earlier file, because this StreamWriter
                // constructor truncates.
                lcTextFilePath = Path.Combine(lcTempFilepath, DateTime.Now.ToString("ddMMyyyy") +  ".txt");
                sw = null;

                sw = new StreamWriter(lcTextFilePath);
                // Each row becomes one line with 29 pipe-terminated segments, in a fixed order.
                // Inserting or removing a segment shifts every later column, including the empty
                // placeholders. A missing column name throws ArgumentException.
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {


                    string tcData = string.Empty;

                    tcData = dt.Rows[i]["SRLNO"] + "|";
                    tcData = tcData + dt.Rows[i]["BANKDATABASENAME"] + "|";
                    tcData = tcData + dt.Rows[i]["BANKPRODUCTCODE"] + "|";
                    tcData = tcData + dt.Rows[i]["SUMMARYCODE"] + "|";
                    tcData = tcData + dt.Rows[i]["BANKACCOUNTNUMBER"] + "|";
                    tcData = tcData + "|";

                    // Round-tripping through double strips trailing zeros: "100.00" becomes "100"
                    // and "1500.50" becomes "1500.5". A DBNull value or non-numeric text throws
                    // here and lands in the catch block.
                    tcData = tcData + Convert.ToString(Convert.ToDouble(dt.Rows[i]["SETUPYEAR"])) + "|";
                    tcData = tcData + dt.Rows[i]["SETUPMONTH"] + "|";
                    tcData = tcData + dt.Rows[i]["RECEIPTNO"] + "|";
                    tcData = tcData + Convert.ToString(dt.Rows[i]["CHEQUEDATE"]) + "|";
                    tcData = tcData + Convert.ToString(Convert.ToDouble(dt.Rows[i]["CHEQUEAMOUNT"])) + "|";

                    tcData = tcData + dt.Rows[i]["BANK_CODE"] + "|";

                    tcData = tcData + dt.Rows[i]["EMAIL_ID"] + "|";
                    tcData = tcData + dt.Rows[i]["ADDRESS1"] + "|";
                    tcData = tcData + dt.Rows[i]["ADDRESS2"] + "|";
                    tcData = tcData + dt.Rows[i]["ADDRESS3"] + "|";
                    tcData = tcData + "|";
                    tcData = tcData + dt.Rows[i]["CLIENT_NAME"] + "|";
                    tcData = tcData + Convert.ToString(dt.Rows[i]["FULLDOLUTION"]) + "|";
                    tcData = tcData + dt.Rows[i]["FULLDOLUTION_FORMATTED"] + "|";
                    tcData = tcData + Convert.ToString(dt.Rows[i]["REMARKS_UDFFIELD"]) + "|";
                    tcData = tcData + Convert.ToString(dt.Rows[i]["ACADAMICYEAR"]) + "|";
                    tcData = tcData + dt.Rows[i]["RECEIPTDT"] + "|";
                    tcData = tcData + dt.Rows[i]["BANKACCOUNTDESC"] + "|";
                    tcData = tcData + dt.Rows[i]["IMPORTCOLLEGE"] + "|";
                    tcData = tcData + dt.Rows[i]["SEMESTER"] + "|";

                    tcData = tcData + "|";
                    tcData = tcData + "|";
                    tcData = tcData + "|";
                    sw.WriteLine(tcData);
                }

                // The writer must be closed so its buffered lines are on disk before the upload
                // reads the file.
                if (sw != null)
                    sw.Close();
                // The server copy gets a name unrelated to the local date-based name. This same
                // name is what the procedure receives as @tfilename.
                rcOraServerFile = Path.GetRandomFileName() + ".txt";

                WebRequestput.Serverfileupload("", lcTextFilePath, rcOraServerFile, loLdcommon);

                // Serverfileupload is expected to leave a message beginning with "OK" in
                // gcErrormessage; anything else counts as failure. That message is then
                // overwritten, so the upload's own text is not kept.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    loLdcommon.gcErrormessage = "Error connecting Ftp Server. Tranaction rolling back. Application will exit!"; 
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dt?.Rows?.Clear();
                    dt?.Dispose();
                    loDt?.Rows?.Clear();
                    loDt?.Dispose();



                    oRaTran?.Dispose();
                    oRaTran = null;
                    tcsql = null;
                    sw?.Dispose();
                    reader?.Dispose();
                    sw = null;
                    reader = null;
                    functionReturnValue = false; return functionReturnValue;
                }
               
                

               
                // The transaction begins only after a successful upload, so a failed upload never
                // leaves one open.
                oRaTran = loLdcommon.gcConn.BeginTransaction();
             
                // BindByName is not set, so ODP.NET binds these parameters by position. The order
                // of the Add calls below must match the procedure's argument order, whatever the
                // "@" names say.
                OracleCommand oraCmd = new OracleCommand
                {

                    CommandText = "PROC_REMXML",
                    CommandType = CommandType.StoredProcedure,
                    Connection = loLdcommon.gcConn,
                    Transaction = oRaTran
                };



                OracleParameter OraApr;

                // The sizes are fixed Char lengths: 10 for firm, 9 for financial year, and 100 for
                // each file or path value.
                OraApr = new OracleParameter("@firm_number", OracleDbType.Char, 10);
                OraApr.Value = loLdcommon.gcFirmnumber;
                oraCmd.Parameters.Add(OraApr);

                OracleParameter Oraappno_new;
                Oraappno_new = new OracleParameter("@financial_year", OracleDbType.Char, 9);
                Oraappno_new.Value = loLdcommon.gcFinancialyear;
                oraCmd.Parameters.Add(Oraappno_new);

                OracleParameter Orafvdt_new;
                Orafvdt_new = new OracleParameter("@tfilename", OracleDbType.Char, 100);
                Orafvdt_new.Value = rcOraServerFile;
                oraCmd.Parameters.Add(Orafvdt_new);

                OracleParameter Orafvdt_main;
                Orafvdt_main = new OracleParameter("@tmainfilename", OracleDbType.Char, 100);
                Orafvdt_main.Value = tcMainFilename;
                oraCmd.Parameters.Add(Orafvdt_main);

                OracleParameter Orafvdt_return;
                // This is an input parameter, like the others; it carries gcOracledmpdir to the
                // procedure.
                Orafvdt_return = new OracleParameter("@Tvirtualpath", OracleDbType.Char, 100);

                Orafvdt_return.Value = loLdcommon.gcOracledmpdir;
                oraCmd.Parameters.Add(Orafvdt_return);
                // Any Oracle error raised by the procedure propagates to the catch block before
                // Commit is reached.
                oraCmd.ExecuteNonQuery();

                tblError = new DataTable();
                tcsql = "";
                // These columns are read from the staging table the procedure fills, on the same
                // connection, and returned to the caller through tblError.
                tcsql = tcsql + "Select ID, CALLDATE, CORE_ID, CORE_NAME, CLIENT_NAME, ";
                tcsql = tcsql + "SETUPMONTH, SETUPYEAR, SEMESTER, ACADAMICYEAR, IMPORTCOLLEGE, BANK_CODE, ";
                tcsql = tcsql + "AMOUNT, CHEQUENO, CHEQUEAMOUNT, SUMMARYCODE, ";
                tcsql = tcsql + "CHEQUEDESC, CHEQUEDATE, DDDATE, RECEIPTDT, RECEIPTNO, RECEIPTYEAR,  ";
                tcsql = tcsql + "RECEIPTMONTH, RECEIPTNOINIT, FULLDOLUTIONMODE, ";
                tcsql = tcsql + "REMARKS_UDFFIELD, PASSED_FIELD_A22_TEXT, BILLNO, BANKACCOUNTDESC, ";
                tcsql = tcsql + "REFERAL_AMT, REFERAL_NAME ";
                tcsql = tcsql + "from PAYMENTS_STG2 ";

                loLdcommon.moDataadapter = new OracleDataAdapter(tcsql, loLdcommon.gcConn);
                int lnCount = loLdcommon.moDataadapter.Fill(tblError);
                // The count reported is every row in PAYMENTS_STG2 at the time of the read.
                loLdcommon.gcErrormessage = "No. of Successfully imported records : " + tblError.Rows.Count;

                // The commit comes after the staging read, so the procedure's work and the read
                // are seen within one transaction.
                oRaTran.Commit();
                    //-----if connection is open -------
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                dt?.Rows?.Clear();
                dt?.Dispose();
                loDt?.Rows?.Clear();
                loDt?.Dispose();
                
                oRaTran?.Dispose();
                oRaTran = null;
                oraCmd?.Parameters?.Clear();
                if (oraCmd != null)
                {
                    oraCmd.Dispose();
                }

                tcsql = null;
                OraApr?.Dispose();
                Oraappno_new?.Dispose();
                Orafvdt_return?.Dispose();
                Orafvdt_main?.Dispose();
                Orafvdt_return?.Dispose();
                OraApr = null;
                Oraappno_new = null;
                Orafvdt_return = null;
                Orafvdt_main = null;
                Orafvdt_return = null;
                sw?.Dispose();
                reader?.Dispose();
                sw = null;
                reader = null;
                functionReturnValue = true; return functionReturnValue;





            }
            catch (Exception loerr)
            {
                
                // If the stack trace has no ":line" text, for example because no symbol file is
                // present, the reported line stays 0.
                int lnErrorLine = 0;
                // The line number is the number after the first ":line" in the stack trace.
                if (Regex.IsMatch(loerr.StackTrace, @":line"))
                {
                    if (Regex.Match(loerr.StackTrace, @":line").Index > 0)
                    {
                        lnErrorLine = Convert.ToInt32(Regex.Match(loerr.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }
                if (reader != null)
                {
                    reader.Close();
                }
                reader?.Dispose();

                // The method name comes from reflection, so it follows the method if it is
                // renamed.
                loLdcommon.gcErrormessage = "Error: " + loerr.Message + Environment.NewLine + "FunctionName:" +  MethodBase.GetCurrentMethod().Name + ":Line No:" + lnErrorLine.ToString();
                // The log gets the full stack trace, the composed message, and the firm and user
                // identity from the shared object.
                loLdcommon.WriteToErrorLog("PAYMENTIMPORT", loerr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, "");
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // On failure the caller gets null, not an empty table, so it must check before
                // reading rows.
                tblError = null;
                functionReturnValue = false;
                
                return functionReturnValue;
            }
            finally
            {
                // The finally block runs after every return inside the try block, both success and
                // failure. It leaves loLdcommon with no connection, so the caller must assign a
                // new one before calling again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }

        }
		
	}
}
