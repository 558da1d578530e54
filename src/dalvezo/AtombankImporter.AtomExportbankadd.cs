/*
 * Builds new payment voucher rows from an exported XML file and returns them, together with the
 * pending voucher rows already in the database, as one DataTable. The caller supplies an open
 * connection and session values through loLdcommon; the method checks that connection, the process
 * bitness and the XML file, then runs one query for the pending rows. It then checks the series
 * tag and the date lock, reads the XML, and for each row with a voucher number builds a new row
 * from a serial counter and two series setup lookups. Each built voucher is logged to a CSV file,
 * whose path comes back through tcFilename and whose totals are passed to setUserImportFilesstat.
 * On every path that enters the try block, the finally block disposes and clears loLdcommon.gcConn
 * and moDataadapter.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {
       

        public DataTable AtomExportbankadd(string tcYesbankXmlfile, Ldcommon.ldclasslibrary loLdcommon, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, String tdVoucherdate, string tcSeriescode, string tcSeriestag, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcCashbankcode, string tcExchangecode, string tcFilepath, DateTime tdshortdate, out string tcFilename,int tnPurpose)
        {
            #region declarations
            // The out parameter must be set before any return; it stays null on every failure path
            // and gets the log file path only on success.
            tcFilename = null;
            DataTable dtreturn = new DataTable();
            // The caller owns opening the connection; this check sits before the try block, so
            // returning here skips the finally and leaves gcConn undisposed.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Database connection is not in Open State..!";
                return null;
            }
            // A 32-bit process on a 64-bit OS is rejected; the connection is closed and null
            // returned only when it was open.
            if (Environment.Is64BitOperatingSystem)
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Operating System is 64 bit. But Current Process is running on 32 bit." + Environment.NewLine;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                        return null;
                    }
                }
            StreamReader objReader = null;
            StreamWriter objWriter = null;
            string lcQuery = null;
            DateTime ldVcrdateprefix;
            DataTable dtpaymstr;
            string lcUserpath;
            string lcFinalfile;
            int lnTotalrecs;
            int lnTotalsucessrecsend;
            DataTable dtmstrrecords;
            OracleDataAdapter loAdapter;
            #endregion
            #region dataprocessing

            try
            {
                // The XML file is checked before any database work, so a missing file costs no
                // query.
                if (System.IO.File.Exists(tcYesbankXmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "[dacore][ExpYesbankimport][Error:atom-xml file not exist..]" + tcYesbankXmlfile + " file not exist..";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                   
                }
                //query for checking main rows
                lcQuery = string.Empty;
                #region Primary table

                // Selects CASHBANKTRAN rows for the session firm, voucher date, financial year and
                // series tag whose voucher numbers are still pending (STATUS 0) in FIRM_BANKIMPORT
                // for the same date, joined to SERACCT on series, SLCD and year month; the XML_
                // aliases become the column names that the built rows below write to.
                lcQuery = "SELECT  CASHBANKTRAN.VOUCHERNO XML_VOUCHERNO,";
                lcQuery += " CASHBANKTRAN.VCHRDATE XML_VCHRDATE,";
                lcQuery += " CASHBANKTRAN.BANKCODE XML_BANKCODE,";
                lcQuery += " CASHBANKTRAN.PAYMODE XML_PAYMODE,";
                lcQuery += " CASHBANKTRAN.CHECKNO XML_CHECKNO,";
                lcQuery += " CASHBANKTRAN.CHECKDATE XML_CHECKDATE,";
                lcQuery += " CASHBANKTRAN.NARRATION1 XML_NARRATION1,";
                lcQuery += " CASHBANKTRAN.NARRATION1 XML_NARRATION2,";
                lcQuery += " CASHBANKTRAN.NARRATION1 XML_NARRATION3,";
                lcQuery += " CASHBANKTRAN.NARRATION1 XML_NARRATION4,";
                lcQuery += " CASHBANKTRAN.IEBRCODE XML_IEBRCODE,";

                lcQuery += " SERACCT.SERACCT_CODE XML_SERACCT_CODE,";
                lcQuery += " CASHBANKTRAN.AMOUNT XML_AMOUNT,";
                lcQuery += " CASHBANK.NARRATION XML_NARRATION,";
                lcQuery += " CASHBANK.CHEQUENO XML_XMLFILENAME,";
                lcQuery += " CASHBANK.CHEQUENO2 XML_CHANGE_TRANSACTION_TYPE,";
                lcQuery += " SERACCT.PARTYCODE XML_PARTYCODE,";
                lcQuery += " CASHBANK.ENTEREDBY XML_ENTEREDBY,";
                lcQuery += " CASHBANK.CANCELLED XML_CANCELLED ";
                lcQuery += " FROM CASHBANKTRAN,";
                lcQuery += " CASHBANK,";
                lcQuery += " SERACCT ";
                lcQuery += " WHERE SERACCT.SERIES = CASHBANKTRAN.SERIES";
                lcQuery += " AND SERACCT.SLCD = CASHBANKTRAN.SLCD";
                lcQuery += " AND SERACCT.YEARMONTH = CASHBANKTRAN.YEARMONTH";
                lcQuery += " AND CASHBANKTRAN.CBCODE = :FIRMNUMBER";
                lcQuery += " AND CASHBANKTRAN.VCHRDATE = :VCHRDATE";
                lcQuery += " AND CASHBANKTRAN.YEARMONTH = :YEARMONTH";
                lcQuery += " AND CASHBANKTRAN.SERIES = :SERIESTAG";
                lcQuery += " AND CASHBANKTRAN.VOUCHERNO IN";
                lcQuery += " (SELECT VOUCHERNO FROM FIRM_BANKIMPORT WHERE BANKDATE = :VCHRDATE";
                lcQuery += " AND FIRM_CODE = :FIRMCODE";
                lcQuery += " AND STATUS =0 AND CASHBANKTRAN.CBCODE = :FIRMNUMBER";
                lcQuery += " AND SERIES = :SERIESTAG";
                lcQuery += " AND YEARMONTH = :YEARMONTH) ";

                // BindByName is needed because VCHRDATE, FIRMNUMBER, SERIESTAG and YEARMONTH each
                // appear twice in the text; binding by name lets one parameter fill both places.
                loAdapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("FIRMNUMBER", loLdcommon.gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("VCHRDATE", loLdcommon.Get_Ocidate(tdVoucherdate, true));
                loAdapter.SelectCommand.Parameters.Add("YEARMONTH", loLdcommon.gcFinancialyear);
                loAdapter.SelectCommand.Parameters.Add("SERIESTAG", tcSeriestag);
                loAdapter.SelectCommand.Parameters.Add("FIRMCODE", loLdcommon.gcFirmcode);
                loLdcommon.moDataadapter = loAdapter;
                // dtreturn first holds these fetched rows, and the new vouchers are appended after
                // them, so the result mixes existing and built rows.
                loLdcommon.moDataadapter.Fill(dtreturn);
                // The built rows assign each of these names, so they must exist in dtreturn before
                // the loop adds its first row.
                EnsureColumns(dtreturn, "XML_SLCD,XML_TRAN_CD,XML_CHEQUEBALANCE,XML_CBCODE,XML_ENTITY_TYPE,XML_REF_ENTITY_CODE,XML_ORG_CODE,XML_TRANSACTIONTYPE,XML_CHANGE_AEATRX,XML_REMARKS,XML_ACCOUNTCODE,PURPOSE");

                #endregion

                // The tag is checked only after the primary query has run, so a non-PV call still
                // pays for that query before it returns null.
                if (tcSeriestag.Trim() != "PV")
                {
                    loLdcommon.gcErrormessage = "[dacore][AtomExportbankadd][Error:Please select only PV records..]";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (objReader != null)
                    {
                        objReader.Dispose();
                    }
                    objReader = null;
                    if (objWriter != null)
                    {
                        objWriter.Dispose();
                    }
                    objWriter = null;
                    lcQuery = null;
                    dtreturn.Dispose();
                    dtreturn = null;
                    return null;
                }

                // The voucher date must be in dd-MM-yyyy form; any other form throws
                // FormatException and ends in the catch block.
                ldVcrdateprefix = DateTime.ParseExact(tdVoucherdate, "dd-MM-yyyy", new CultureInfo("en-US"));

                //check date is in lockstat or not
                if (loLdcommon.checklockstatus("CASH BANK", "11000001", "11000001", 0, "11000001", ldVcrdateprefix, true) != 1)
                {
                    // Reached when the lock check returns anything but 1; this branch sets no
                    // message of its own and leaves gcErrormessage as it was.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (objReader != null)
                    {
                        objReader.Dispose();
                    }
                    objReader = null;
                    if (objWriter != null)
                    {
                        objWriter.Dispose();
                    }
                    objWriter = null;
                    lcQuery = null;
                    dtreturn.Dispose();
                    dtreturn = null;
                    return null;
                }


                dtpaymstr = new DataTable();
                // Every column later read from the XML rows (XML_VOUCHERNO, XML_CHEQUENODT,
                // XML_AMOUNT, XML_SERIAL, XML_ENTITY_TYPE, XML_REF_ENTITY_CODE, XML_CHEQUEDATE)
                // must come out of this read, or the first access to it throws.
                System.Data.XmlReadMode tst = dtpaymstr.ReadXml(tcYesbankXmlfile);
                dtmstrrecords = new DataTable();
                lcUserpath = string.Empty;
                // An empty or all-blank path sends the log to the system temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcUserpath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcUserpath = tcFilepath.Trim();
                }

                //log file creation strats
                string logFileName = System.IO.Path.GetRandomFileName() + ".csv";
                // The name joins RELBANK_, the trimmed bank code, a ddMMyyyyhhmmss stamp with
                // 12-hour hh and a random name ending in .csv; the random part keeps two runs in
                // the same second apart.
                lcFinalfile = System.IO.Path.Combine(lcUserpath, "RELBANK_" + tcCashbankcode.Trim() + "_" + DateTime.Now.ToString("ddMMyyyyhhmmss") + "_" + logFileName);
                objWriter = new StreamWriter(lcFinalfile);
                // The total counts every XML row, including rows skipped below for a blank voucher
                // number, so total minus success gives the skipped count.
                lnTotalrecs = dtpaymstr.Rows.Count;
                lnTotalsucessrecsend = 0;
                for (int lnCcnt = 0; lnCcnt <= dtpaymstr.Rows.Count - 1; lnCcnt++)
                {
                    // Rows with a null or empty voucher number are skipped silently, with no log
                    // line and no built row.
                    if (string.IsNullOrEmpty(Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_VOUCHERNO"])) == false)
                    {
                        lcQuery = string.Empty;
                        // The same table is refilled on each pass; without Clear, Fill would
                        // append and Rows[0] could hold an earlier SERNO.
                        dtmstrrecords.Clear();
                        lcQuery = "SELECT SERNO FROM SHARDAT WHERE FIRM_CODE = :FIRMNUMBER AND SERIES ='TP'";
                        lcQuery = lcQuery + " AND YEARMONTH = :YEARMONTH AND SERIES_CODE = :SERIESCODE AND SERIES_TAG = :SERIESTAG";
                        loAdapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                        loAdapter.SelectCommand.BindByName = true;
                        loAdapter.SelectCommand.Parameters.Add("FIRMNUMBER", loLdcommon.gcFirmnumber);
                        loAdapter.SelectCommand.Parameters.Add("YEARMONTH", loLdcommon.gcFinancialyear);
                        loAdapter.SelectCommand.Parameters.Add("SERIESCODE", tcSeriescode);
                        loAdapter.SelectCommand.Parameters.Add("SERIESTAG", tcSeriestag);
                        loLdcommon.moDataadapter = loAdapter;
                        loLdcommon.moDataadapter.Fill(dtmstrrecords);
                        // A missing TP counter row aborts the whole run, and vouchers already
                        // built in this run are dropped along with dtreturn.
                        if (dtmstrrecords.Rows.Count == 0)
                        {
                            loLdcommon.gcErrormessage = "[dacore][AtomExportbankadd][Error:sharra is missing for tp series..]";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            if (objReader != null)
                            {
                                objReader.Dispose();
                            }
                            objReader = null;
                            if (objWriter != null)
                            {
                                objWriter.Dispose();
                            }
                            objWriter = null;
                            lcQuery = null;
                            dtmstrrecords.Rows.Clear();
                            dtmstrrecords.Dispose();
                            dtpaymstr.Rows.Clear();
                            dtpaymstr.Dispose();
                            dtreturn.Dispose();
                            dtreturn = null;
                            return null;
                        }
                        else
                        {
                            // The new serial is SERNO + 1, plus one for each voucher built before
                            // it in this run. The counter is read but never written back here.
                            string lnserialno = Convert.ToString((Convert.ToInt32(dtmstrrecords.Rows[0]["SERNO"]) + 1 + lnTotalsucessrecsend)).Trim();
                            // The series code is right-padded to five places and the serial
                            // left-padded to seven; with code AB, SERNO 41 and two vouchers
                            // already built, the serial is 41+1+2 = 44 and the number is PV, AB
                            // plus three spaces, then 0000044.
                            string voucherno = "PV" + tcSeriescode.PadRight(5, ' ') + lnserialno.PadLeft(7, '0');
                            string lcentryby = string.Empty;
                            string tran_cd1 = "11000001";
                            string lcnarration = "";
                            string lcmode = "SB";

                            string particular = "";
                            // Looks up the series type for this XML voucher number and exchange
                            // code; if no row matches, Rows[0] below throws and the catch block
                            // returns null.
                            DataTable dtSeriestype = new DataTable();
                            lcQuery = "select SERIES_TYPE from SERIESSETUP";
                            lcQuery += " WHERE";
                            lcQuery = lcQuery + " FIRM_CODE = :FIRMNUMBER";
                            lcQuery = lcQuery + " AND VOUCHERNO = :VOUCHERNO";
                            lcQuery = lcQuery + " AND EXCHANGE_CODE = :EXCHANGECODE";
                            lcQuery += " AND ROWNUM = 1";
                            loAdapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                            loAdapter.SelectCommand.BindByName = true;
                            loAdapter.SelectCommand.Parameters.Add("FIRMNUMBER", loLdcommon.gcFirmnumber);
                            loAdapter.SelectCommand.Parameters.Add("VOUCHERNO", Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_VOUCHERNO"]));
                            loAdapter.SelectCommand.Parameters.Add("EXCHANGECODE", tcExchangecode);
                            loLdcommon.moDataadapter = loAdapter;
                            loLdcommon.moDataadapter.Fill(dtSeriestype);
                            string lcexchangecode = tcExchangecode;

                            // The type is parsed to a number before comparing, so a stored value
                            // of 0 in any numeric form matches "0".
                            string Series_type = Convert.ToInt16(dtSeriestype.Rows[0]["SERIES_TYPE"]).ToString();
                            if (Series_type == "0")
                            {
                                // Only type 0 replaces the exchange code with FNCALYR from the
                                // header table; when no header row exists, the passed exchange
                                // code is kept.
                                dtSeriestype.Clear();
                                lcQuery = "select FNCALYR from SERIESSETUP_HDR";
                                lcQuery += " WHERE";
                                lcQuery = lcQuery + " FIRM_CODE = :FIRMNUMBER";
                                lcQuery = lcQuery + " AND VOUCHERNO = :VOUCHERNO";
                                lcQuery += " AND ROWNUM = 1";
                                loAdapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                                loAdapter.SelectCommand.BindByName = true;
                                loAdapter.SelectCommand.Parameters.Add("FIRMNUMBER", loLdcommon.gcFirmnumber);
                                loAdapter.SelectCommand.Parameters.Add("VOUCHERNO", Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_VOUCHERNO"]));
                                loLdcommon.moDataadapter = loAdapter;
                                loLdcommon.moDataadapter.Fill(dtSeriestype);
                                if (dtSeriestype.Rows.Count != 0)
                                {
                                    lcexchangecode = Convert.ToString(dtSeriestype.Rows[0]["FNCALYR"]);
                                }
                            }
                            dtSeriestype.Dispose();
                            DataTable dtsystemdate = new DataTable();
                            lcQuery = "select sysdate as sysdate from dual";
                            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(dtsystemdate);

                            DateTime AAT_SYSTEM_DATE = Convert.ToDateTime(dtsystemdate.Rows[0]["sysdate"]);
                            dtsystemdate.Dispose();

                            

                            // Most fields of the built row are fixed: the account codes all hold
                            // 11000001, both file name and change transaction type hold SB, and
                            // the transaction type is "0"; only the voucher number, amounts,
                            // cheque data, entity fields and narrations vary.
                            DataRow drnewrows = dtreturn.NewRow();
                            drnewrows["XML_VOUCHERNO"] = voucherno;
                            drnewrows["XML_VCHRDATE"] = ldVcrdateprefix;
                            drnewrows["XML_BANKCODE"] = tcCashbankcode;
                            // XML_PAYMODE gets the exchange code chosen above, not a payment mode
                            // read from the XML.
                            drnewrows["XML_PAYMODE"] = lcexchangecode;
                            drnewrows["XML_CHECKNO"] = dtpaymstr.Rows[lnCcnt]["XML_CHEQUENODT"].ToString();
                            drnewrows["XML_SLCD"] = "11000001";
                            // The amount goes through double and back to text in the current
                            // culture, so under a culture with a '.' decimal, 1500.50 becomes
                            // 1500.5.
                            drnewrows["XML_AMOUNT"] = Convert.ToString((Convert.ToDouble(dtpaymstr.Rows[lnCcnt]["XML_AMOUNT"])));
                            drnewrows["XML_ENTEREDBY"] = lcentryby;
                            drnewrows["XML_TRAN_CD"] = tran_cd1;
                            // The party code is the XML voucher number in upper case.
                            drnewrows["XML_PARTYCODE"] = Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_VOUCHERNO"]).ToUpper();
                            drnewrows["XML_AMOUNT"] = Convert.ToString((Convert.ToDouble(dtpaymstr.Rows[lnCcnt]["XML_AMOUNT"])));
                            drnewrows["XML_NARRATION"] = lcnarration;
                            drnewrows["XML_NARRATION1"] = tcNarrationline1;
                            drnewrows["XML_NARRATION2"] = tcNarrationline2;
                            drnewrows["XML_NARRATION3"] = tcNarrationline3;
                            drnewrows["XML_NARRATION4"] = tcNarrationline4;
                            drnewrows["XML_IEBRCODE"] = "0";
                            drnewrows["XML_SERACCT_CODE"] = "11000001";
                            // XML_CHEQUEBALANCE takes the XML_SERIAL value of the source row.
                            drnewrows["XML_CHEQUEBALANCE"] = Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_SERIAL"]);
                            drnewrows["XML_CBCODE"] = "11000001";
                            drnewrows["XML_ENTITY_TYPE"] = Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_ENTITY_TYPE"]);
                            drnewrows["XML_REF_ENTITY_CODE"] = Convert.ToString(dtpaymstr.Rows[lnCcnt]["XML_REF_ENTITY_CODE"]);
                            drnewrows["XML_XMLFILENAME"] = lcmode;
                            drnewrows["XML_ORG_CODE"] = "11000001";
                            int XMLFILESIZE = 0;
                            drnewrows["XML_TRANSACTIONTYPE"] = Convert.ToString(XMLFILESIZE);
                            drnewrows["XML_CANCELLED"] = particular;
                            drnewrows["XML_CHANGE_AEATRX"] = "11000001";
                            drnewrows["XML_CHANGE_TRANSACTION_TYPE"] = "SB";
                            drnewrows["XML_REMARKS"] = "";
                            drnewrows["XML_CHECKDATE"] = dtpaymstr.Rows[lnCcnt]["XML_CHEQUEDATE"].ToString();
                            drnewrows["XML_ACCOUNTCODE"] = "11000001";
                            // The caller's purpose code is stored on every built row, and not on
                            // the fetched rows.
                            drnewrows["PURPOSE"] = tnPurpose;
                            dtreturn.Rows.Add(drnewrows);
                            // One line per built voucher; the success counter below also feeds the
                            // next serial number, so it must grow only after a row is added.
                            objWriter.WriteLine("successfuly upl" + Convert.ToString(voucherno));
                            lnTotalsucessrecsend = lnTotalsucessrecsend + 1;
                        }
                    }
                }

                // The writer is closed before FileInfo reads the length, so the size passed on
                // includes all buffered lines.
                if (objWriter != null)
                {
                    objWriter.Close();
                }
                // Records the log file, exchange code, total and success counts, file size and
                // last write time against the BANKEXPORT import type.
                loLdcommon.setUserImportFilesstat(DateTime.Now, "BANKEXPORT", lcFinalfile.Trim(), tcExchangecode, "11000001", 0, lnTotalrecs, lnTotalsucessrecsend, new FileInfo(lcFinalfile).Length, System.IO.File.GetLastWriteTime(lcFinalfile), 0, 0.00);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log path is returned only here, after the file is complete and closed.
                tcFilename = lcFinalfile;
                if (objReader != null)
                {
                    objReader.Dispose();
                }
                objReader = null;
                if (objWriter != null)
                {
                    objWriter.Dispose();
                }
                objWriter = null;
                lcQuery = null;
                // The working tables are released here; dtreturn is kept because it is the result.
                dtmstrrecords.Rows.Clear();
                dtmstrrecords.Dispose();
                dtpaymstr.Rows.Clear();
                dtpaymstr.Dispose();
                return dtreturn;
            }
            catch (Exception loEx)
            {

                // Stays 0 when the stack trace carries no line information.
                int ErrorLineNum = 0;
                // The line number is the number after the first ":line " in the stack trace.
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, "line"))
                {
                    // A match at index 0 is treated as no match, so the number is parsed only when
                    // "line" appears after the start of the trace.
                    if (System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, "line").Index > 0)
                    {
                        ErrorLineNum = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }

                // Closing the writer here keeps the partial log file from staying open after a
                // failure; its path is not returned.
                if (objReader != null)
                {
                    objReader.Close();
                }
                if (objWriter != null)
                {
                    objWriter.Close();
                }
                // The message names the current method and the parsed line number; the text is
                // also passed to WriteToErrorLog with the stack trace, firm and user.
                loLdcommon.gcErrormessage = "[dacore][ExpYesbankimport][ExpYesbankimport:Error" + loEx.Message + Environment.NewLine + "Category:" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "Line Number:" + ErrorLineNum;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, "");
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // The finally block runs after every return inside try and after the catch, so a
                // caller must supply a new connection before calling again; the returns before the
                // try block skip it.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            #endregion
        }
    }

}
