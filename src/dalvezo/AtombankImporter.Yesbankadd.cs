/*
 * Imports a bank XML file of payment vouchers. Each row that has a voucher number gets a series
 * voucher number, its raw bank rows are copied into EXPRESSEXPORTMASTER, and a summary row is
 * added to the table returned to the caller. Yesbankadd works through the shared state of
 * loLdcommon: gcConn must already be open, moDataadapter is replaced for every query, and failures
 * are reported through gcErrormessage. Before reading the file it checks the process bitness, the
 * file's existence, the series tag and a lock status, and returns null if any check fails. A text
 * log names each voucher added, and its record counts and file details are registered through
 * setUserImportFilesstat after the loop.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Oracle.ManagedDataAccess.Client;
using Business;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {
        /// <summary>
        /// Returns the summary table, or null when a check fails or an exception is caught.
        /// tdShortdate both filters the raw rows and fills several date columns. tnCommodity
        /// chooses between the two INSERT layouts, and tnPurpose is copied into ENABLEADDON on
        /// every output row.
        /// </summary>
        public DataTable Yesbankadd(string tcYesbankXmlfile, Ldcommon.ldclasslibrary loLdcommon, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, DateTime tdVoucherdate, string tcSeriescode, string tcSeriestag, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcCashbankcode, string tcExchangecode, string tcFilepath, DateTime tdShortdate, int tnCommodity, out string tcFilename,int tnPurpose)
        {
            DataTable loVouchers = new DataTable();
            tcFilename = null;
            // This check and the bitness check below sit outside the try block. Their returns
            // therefore skip the finally block, so the adapter and gcConn are not disposed on
            // these paths.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Data base connection is not opened";
                return null;
            }
            // A 32-bit process on a 64-bit OS is refused. The connection is known to be open from
            // the check above, so it is closed and null is returned.
            if (Environment.Is64BitOperatingSystem)
            {
                if (Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Please Open Client in X64 Bit Version";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                        return null;
                    }
                }
            }
            StreamReader ioStreamReader = null;
            StreamWriter ioStreamwriter = null;

            try
            {

                // This is checked before any query runs, so a missing file costs no database work.
                if (File.Exists(tcYesbankXmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "Xml Filename Does not exists.  " + tcYesbankXmlfile + " is not existing.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loVouchers != null)
                    {
                        loVouchers.Dispose();
                        loVouchers = null;
                    }
                    return null;
                }

                string lcQuery = String.Empty;
                // The query cross-joins two single-column subqueries: the ribbon name tagged
                // USERIMP and the USI counter from SETUPLASTNO. Whatever rows it returns stay in
                // loVouchers ahead of the voucher rows added in the loop, with IMPPROCESS and
                // NEXTNUMBER filled. Voucher rows leave those two columns unset.
                lcQuery = "SELECT A.RIBBONAME AS IMPPROCESS , B.USERIMPORTFILESID AS NEXTNUMBER FROM " + ""
                          + "(SELECT RIBBONAME FROM SETUPFIRMRIBBON WHERE RIBBONTAG = 'USERIMP') A ," + ""
                          + "(SELECT (USERIMPORTFILESID )as USERIMPORTFILESID FROM SETUPLASTNO WHERE SERIESCODE='USI' AND SERIESTAG='USI'"
                          + " " + ")B";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loVouchers);
                // The loop writes every name in this list on each voucher row. A column that is
                // written below but is missing from the table makes the DataRow indexer throw, and
                // that error ends in the catch block.
                EnsureColumns(loVouchers, "VOUCHERNUMBER,IMEXPORTDATE,CASHBANKCODE,EXCHANGECODE,NARRATION1,NARRATION2,NARRATION3,AMOUNT,PREVAMOUNT,REFNARR1,PORTAMT,REFCODE,NARRATIONLINE1,NARRATIONLINE2,NARRATIONLINE3,NARRATIONLINE4,REFDATE,REFNAR4,REFNAR5,REFNAR6,REFNAR7,REFDATE1,REFDATE2,REFDATE3,REFCODE1,REFCODE3,REFNARR3,REFNARR12,REFPARTY,ENABLEADDON");
                // The tag must be USI, with surrounding spaces ignored. The same tag filters
                // RAWYESBANK below, and every voucher number built in the loop starts with USI.
                if (tcSeriestag.Trim() != "USI")
                {
                    loLdcommon.gcErrormessage = "Please create Seriestag USI in series master before processing import.";
                    {
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (ioStreamReader != null) ioStreamReader.Dispose();
                        if (ioStreamwriter != null) ioStreamwriter.Dispose();
                        lcQuery = null;
                        return null;
                    }
                }

                // checklockstatus must return exactly 1 for the voucher date. Any other result
                // ends the import before the XML file is read.
                if (loLdcommon.checklockstatus("13", "N", "N", 0, "N", tdVoucherdate, true) != 1)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (ioStreamReader != null) ioStreamReader.Dispose();
                    if (ioStreamwriter != null) ioStreamwriter.Dispose();
                    lcQuery = null;
                    if (loVouchers != null)
                    {
                        loVouchers.Dispose();
                        loVouchers = null;
                    }
                    return null;
                }



                DataTable ldtVoucher = new DataTable();
                XmlReadMode lcReadmode;
                // DTDs are ignored and no resolver is set, so external references in the file are
                // not fetched. DataTable.ReadXml does not infer a schema the way DataSet does, so
                // the file has to carry an inline schema. The loop expects the columns
                // VOUCHERNUMBER, YBLREFNO, AMOUNT, TransactionDate, BeneficiaryAccountName and
                // BeneficiaryAccount, and a missing one throws into the catch block.
                using (XmlReader loXmlreader = XmlReader.Create(tcYesbankXmlfile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    lcReadmode = ldtVoucher.ReadXml(loXmlreader);
                }

                DataTable ldtTemp = new DataTable();
                String lcFilepath = String.Empty;
                // A blank or empty tcFilepath puts the log in the user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }

                // GetRandomFileName already returns a name with an extension, so the log name ends
                // in two extensions, for example "abcd1234.xyz.txt".
                String lcGenFilename = Path.GetRandomFileName() + ".txt";
                // The log path is folder/cashbank_yyyyMMddhhmm_random.txt. "hh" is the 12-hour
                // clock, so 14:05 and 02:05 both give "0205". The random part keeps the name
                // unique.
                String lcImportFilename = Path.Combine(lcFilepath, tcCashbankcode.Trim() + "_" +
                                          DateTime.Now.ToString("yyyyMMddhhmm") + "_" + lcGenFilename);

                // The StreamWriter constructor creates or overwrites the file at once. The log
                // therefore stays on disk even if a later check returns null.
                ioStreamwriter = new StreamWriter(lcImportFilename);

                // lnRecords counts every row read, including rows skipped for a blank voucher
                // number. lnImpecords counts only rows added to the output, and it also sets the
                // voucher-number offset.
                Int32 lnRecords = ldtVoucher.Rows.Count;
                Int32 lnImpecords = 0;

                for (int i = 0; i <= ldtVoucher.Rows.Count - 1; i++)
                {


                    // Convert.ToString turns DBNull into an empty string, so null, DBNull and
                    // empty voucher numbers are all skipped without using up a voucher number. A
                    // value made only of spaces is not skipped.
                    if (!string.IsNullOrEmpty(Convert.ToString(ldtVoucher.Rows[i]["VOUCHERNUMBER"])))
                    {
                        lcQuery = string.Empty;
                        ldtTemp.Clear();
                        // The parameters are the same on every pass, so this query returns the
                        // same rows each time, and only the first row's LASTNUMBER is used.
                        lcQuery = "SELECT * FROM RAWYESBANK " + " WHERE FIRMNUMBER = :FIRMNUMBER " +
                                  " AND FINANCIALYEAR = :FINANCIALYEAR " + "AND  SERIESCODE = :SERIESCODE " + "AND SERIESTAG = :SERIESTAG ";


                        loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("FIRMNUMBER", loLdcommon.gcFirmnumber));
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("FINANCIALYEAR", loLdcommon.gcFinancialyear));
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("SERIESCODE", tcSeriescode));
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("SERIESTAG", tcSeriestag));
                        var flt = loLdcommon.moDataadapter.Fill(ldtTemp);
                        // Because the query does not change between passes, an empty result
                        // normally appears on the first voucher row, before any INSERT has run.
                        // Every table and the writer are released here because this return
                        // bypasses the cleanup at the end of the try block.
                        if (ldtTemp.Rows.Count == 0)
                        {
                            loLdcommon.gcErrormessage = "Please process import after booking vouchers in series master.";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            if (ioStreamReader != null) ioStreamReader.Dispose();
                            if (ioStreamwriter != null) ioStreamwriter.Dispose();
                            lcQuery = null;
                            if (ldtTemp != null)
                            {
                                ldtTemp.Rows.Clear();
                                ldtTemp.Dispose();
                            }
                            if (ldtVoucher != null)
                            {
                                ldtVoucher.Rows.Clear();
                                ldtVoucher.Dispose();
                            }
                            if (loVouchers != null)
                            {
                                loVouchers.Dispose();
                                loVouchers = null;
                            }
                            return null;
                        }
                        // The first voucher number is one below the series' LASTNUMBER, and each
                        // voucher imported before it in this run adds one. For example, a
                        // LASTNUMBER of 125 gives "124", then "125". This relies on the caller
                        // having already booked the series before the import.
                        string lcVouchernumber = (Convert.ToInt32(ldtTemp.Rows[0]["LASTNUMBER"]) - 1 + lnImpecords).ToString().Trim();

                        string lcSeriescode = "";
                        // Worked example: series code "BK" and number "124" give "USI" + "BK   " +
                        // "0000124" = "USIBK   0000124". PadRight and PadLeft never shorten, so a
                        // series code longer than 5 characters or a number longer than 7 digits
                        // makes the result longer than 15.
                        lcSeriescode = "USI" + tcSeriescode.PadRight(5, ' ') +
                                       lcVouchernumber.PadLeft(7, '0');

                        // These fixed values go into output columns below. BPV goes to PREVAMOUNT,
                        // the narration to REFNARR1, YSBADMIN to REFCODE, G to REFDATE2 and
                        // YBSREFNO to REFCODE3. The INSERT writes 'G', 'YSBADMIN' and 'YBSREFNO'
                        // as its own literals rather than from these variables.
                        string lcVouchertypecode = "BPV";
                        string lcNarration = "IMPORTED .  YESBANKSYSTEM";
                        string lcEnterby = "YSBADMIN";
                        string lcVerifyedtype = "G";
                        string lcGstpsrefcode = "YBSREFNO"; ;

                        // The value stays 0 and reaches REFDATE3 as the text "0".
                        int lnLastnotrved = 0;
                        // The bank file's voucher number is the key for everything that follows.
                        // It is matched to ACCOUNTCODE in the exchange lookups and to
                        // CUSTOMERREFNO in the raw rows, and it feeds the duplicate guard on the
                        // INSERT.
                        string lcRefno = Convert.ToString(ldtVoucher.Rows[i]["VOUCHERNUMBER"]);
                        DataTable ldtExchacde = new DataTable();
                        lcQuery = "SELECT EXCHANGECODE,NVL(BALANCEMATCH,0) BALANCEMATCH FROM SETUPEXCHANGE WHERE FIRMNUMBER = :FIRMNUMBER " +
                                  "AND ACCOUNTCODE = :REFNO " + "AND EXCHANGECODE = :EXCHANGECODE";
                        loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("FIRMNUMBER", loLdcommon.gcFirmnumber));
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("REFNO", lcRefno));
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("EXCHANGECODE", tcExchangecode));
                        var flt1 = loLdcommon.moDataadapter.Fill(ldtExchacde);
                        string lcExchangecodematch = tcExchangecode;
                        // No row for the requested exchange, or a BALANCEMATCH of 0 (NVL also maps
                        // null to 0), falls back to any exchange for this account code and takes
                        // the first row's code. If that lookup finds nothing, the requested
                        // exchange code is kept.
                        if (ldtExchacde.Rows.Count == 0 || Convert.ToInt16(ldtExchacde.Rows[0]["BALANCEMATCH"]) == 0)
                        {
                            ldtExchacde.Clear();
                            lcQuery = "SELECT EXCHANGECODE,NVL(BALANCEMATCH,0) BALANCEMATCH FROM SETUPEXCHANGE WHERE FIRMNUMBER = :FIRMNUMBER " +
                                      "AND ACCOUNTCODE = :REFNO";
                            loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                            loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("FIRMNUMBER", loLdcommon.gcFirmnumber));
                            loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("REFNO", lcRefno));
                            var flt2 = loLdcommon.moDataadapter.Fill(ldtExchacde);
                            if (ldtExchacde.Rows.Count != 0)
                            {
                                lcExchangecodematch = Convert.ToString(ldtExchacde.Rows[0]["EXCHANGECODE"]);
                            }
                        }

                        DataTable ldtCycledate = new DataTable();
                        // The billing date is read from CONTROL through a scalar subquery on DUAL.
                        // More than one CONTROL row makes Oracle raise an error, and no row gives
                        // a null that Convert.ToDateTime cannot convert; both end in the catch
                        // block. Only the date part is used below.
                        lcQuery = "SELECT (SELECT P_DATETIME FROM CONTROL) BILLDATE FROM DUAL";
                        loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.Fill(ldtCycledate);
                        DateTime ibilldate = Convert.ToDateTime(ldtCycledate.Rows[0]["BILLDATE"]);
                        ldtCycledate.Clear();

                        // A tnCommodity of 0 picks the layout that fills SHORTDATE, BANKDATE and
                        // CHEQUEDATE. Any other value picks the layout with TAXEXCHANGECODE, the
                        // tax columns and GSTPSREFCODE, which also binds :EXCHANGECODE.
                        if (tnCommodity == 0)
                        {
                            // Apart from the literals, each column is copied from the matching
                            // RAWYESBANK column. IMPORTEDDATE gets the short date and
                            // EXMASTERDETAIL gets the bill date. SHORTDATE, BANKDATE and VALUEDATE
                            // get the short date, ENTERDATE and CHECKTIME get the bill date, and
                            // VOUCHERDATE and CHEQUEDATE get the voucher date.
                            lcQuery =
                                      "INSERT INTO EXPRESSEXPORTMASTER (IMEXMASTERID,MODULECODE,FIRMNUMBER,FINANCIALYEAR,SERIESCODE,SERIESTAG,IMPORTEDDATE,EXMASTERDETAIL,";
                            lcQuery = lcQuery + "AMOUNT,PARTYCODE,NARRATIONLINE1,NARRATIONLINE2,NARRATIONLINE3,NARRATIONLINE4,CASHBANKCODE,VOUCHERTYPECODE,EXCHANGECODE,VOUCHERNUMBER,";
                            lcQuery = lcQuery + "SHORTDATE,BANKDATE,VALUEDATE,ENTERDATE,CHECKTIME,VOUCHERDATE,CHEQUEDATE,VERIFYEDTYPE,ENTERBY,UPLOADRATE,EDITLOCK,RESTRICTEDIT,CHECKUSER,CHECKSTATUS) SELECT ";
                            lcQuery = lcQuery + "SEQ_IMEXPORTMASTERID.NEXTVAL,MODULECODE,:FIRMNUMBER,FINANCIALYEAR,SERIESCODE,SERIESTAG,";
                            // Dates are embedded as literals. The month abbreviation comes from
                            // the current culture and must be one that Oracle's DD-MON-YYYY mask
                            // accepts in the session language. The time of day is dropped.
                            lcQuery = lcQuery + "TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "AMOUNT,PARTYCODE,NARRATIONLINE1,NARRATIONLINE2,NARRATIONLINE3,NARRATIONLINE4,CASHBANKCODE,VOUCHERTYPECODE,EXCHANGECODE,VOUCHERNUMBER,";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')," +
                                      "TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')," +
                                      "TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')," +
                                      "TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + tdVoucherdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')," +
                                      "TO_DATE(" + "'" + tdVoucherdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            // The trailing literals fill VERIFYEDTYPE, ENTERBY, UPLOADRATE,
                            // EDITLOCK, RESTRICTEDIT, CHECKUSER and CHECKSTATUS in that order.
                            // Oracle stores the empty string for CHECKUSER as NULL.
                            lcQuery = lcQuery + "'G'" + ",'YSBADMIN'," + "0,'N','N','',0 FROM RAWYESBANK";
                            lcQuery = lcQuery + " WHERE FIRMNUMBER = :FIRMNUMBER AND CUSTOMERREFNO = :REFNO";
                            lcQuery = lcQuery + " AND SHORTDATE = TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')";
                            lcQuery = lcQuery + " AND BILLDATE = TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')";
                            // Rows are copied only for this firm, this reference and the exact
                            // short and bill dates. They are also copied only while no
                            // EXPRESSEXPORTMASTER row has a VOUCHERNUMBER equal to the reference,
                            // so re-importing a stored reference copies nothing. With BindByName,
                            // the single REFNO parameter fills both places where :REFNO appears.
                            lcQuery = lcQuery + " AND NOT EXISTS (SELECT 1 FROM EXPRESSEXPORTMASTER WHERE VOUCHERNUMBER = :REFNO)";
                        }
                        else
                        {
                            // In this layout TAXEXCHANGECODE gets the requested exchange code, not
                            // the matched one. VALUEDATE and ENTERDATE get the bill date, and
                            // VOUCHERDATE and CHECKTIME get the voucher date.
                            lcQuery =
                                      "INSERT INTO EXPRESSEXPORTMASTER (IMEXMASTERID,MODULECODE,FIRMNUMBER,TAXEXCHANGECODE,FINANCIALYEAR,SERIESCODE,SERIESTAG,IMPORTEDDATE,EXMASTERDETAIL,";
                            lcQuery = lcQuery + "AMOUNT,PARTYCODE,NARRATIONLINE1,NARRATIONLINE2,NARRATIONLINE3,NARRATIONLINE4,CASHBANKCODE,VOUCHERTYPECODE,EXCHANGECODE,VOUCHERNUMBER,";
                            lcQuery = lcQuery + "VALUEDATE,ENTERDATE,VOUCHERDATE,CHECKTIME,VERIFYEDTYPE,ENTERBY,UPLOADRATE,EDITLOCK,RESTRICTEDIT,CHECKUSER,CHECKSTATUS,";
                            lcQuery = lcQuery + "TAXDEDUCTEDFALG,TAXDEDUCTEDAMT,ENABLETAX,ENABLEDEDUCTION,ACQUISITIONCOST,TAXCATEGORYID,CAPITALCATEGORYID,TAXAPPLICABLERATE,TAXAPPLICABLERATECONDITION,GSTPSREFCODE) SELECT ";
                            lcQuery = lcQuery + "SEQ_IMEXPORTMASTERID.NEXTVAL,MODULECODE,:FIRMNUMBER,";
                            lcQuery = lcQuery + ":EXCHANGECODE,FINANCIALYEAR,SERIESCODE,SERIESTAG,";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "AMOUNT,PARTYCODE,NARRATIONLINE1,NARRATIONLINE2,NARRATIONLINE3,NARRATIONLINE4,CASHBANKCODE,VOUCHERTYPECODE,EXCHANGECODE,VOUCHERNUMBER,";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')," +
                                      "TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "TO_DATE(" + "'" + tdVoucherdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')," +
                                      "TO_DATE(" + "'" + tdVoucherdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY'),";
                            lcQuery = lcQuery + "'G'" + ",'YSBADMIN'," + "0,'N','N','',0,";
                            // The nine zeros fill TAXDEDUCTEDFALG through
                            // TAXAPPLICABLERATECONDITION in column order. 'YBSREFNO' then goes to
                            // GSTPSREFCODE.
                            lcQuery = lcQuery + "0" + ",0,0,0,0,0,0,0,0,";
                            lcQuery = lcQuery + "'" + "YBSREFNO" + "'" + " FROM RAWYESBANK";
                            lcQuery = lcQuery + " WHERE FIRMNUMBER = :FIRMNUMBER AND CUSTOMERREFNO = :REFNO";
                            lcQuery = lcQuery + " AND SHORTDATE = TO_DATE(" + "'" + tdShortdate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')";
                            lcQuery = lcQuery + " AND BILLDATE = TO_DATE(" + "'" + ibilldate.ToString("dd-MMM-yyyy") + "'" + ",'DD-MON-YYYY')";
                            lcQuery = lcQuery + " AND NOT EXISTS (SELECT 1 FROM EXPRESSEXPORTMASTER WHERE VOUCHERNUMBER = :REFNO)";
                        }

                        // The INSERT runs through the adapter's Fill, which executes the command
                        // text. The INSERT returns no result set, so ldtCycledate, already
                        // cleared, receives no rows.
                        loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("FIRMNUMBER", loLdcommon.gcFirmnumber));
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("REFNO", lcRefno));
                        // Only the commodity statement contains :EXCHANGECODE. It binds
                        // tcExchangecode, not lcExchangecodematch.
                        if (tnCommodity != 0)
                        {
                            loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("EXCHANGECODE", tcExchangecode));
                        }
                        loLdcommon.moDataadapter.Fill(ldtCycledate);
                        // The output row is added whether or not the INSERT copied any rows.
                        // Several column names do not match their values: PORTAMT holds the bank
                        // voucher number, REFNAR5 the transaction date, REFNAR6 the beneficiary
                        // name and REFDATE1 the beneficiary account.
                        DataRow loDatarow = loVouchers.NewRow();
                        loDatarow["VOUCHERNUMBER"] = lcSeriescode;
                        // The bill date is stored as text in dd-MMM-yyyy form, not as a DateTime.
                        loDatarow["IMEXPORTDATE"] = ibilldate.ToString("dd-MMM-yyyy");
                        loDatarow["CASHBANKCODE"] = tcCashbankcode;
                        loDatarow["EXCHANGECODE"] = lcExchangecodematch;
                        loDatarow["NARRATION1"] = ldtVoucher.Rows[i]["YBLREFNO"].ToString();
                        loDatarow["NARRATION2"] = "N";
                        // The amount is parsed with the current culture and written back as text.
                        // Worked example: "1500.50" becomes 1500.5 and is stored as "1500.5", so
                        // trailing zeros are lost. A value that is not a number throws into the
                        // catch block.
                        loDatarow["AMOUNT"] = Convert.ToString(System.Convert.ToDouble(ldtVoucher.Rows[i]["AMOUNT"]));
                        loDatarow["PREVAMOUNT"] = lcVouchertypecode;
                        loDatarow["REFNARR1"] = lcNarration;
                        loDatarow["PORTAMT"] = Convert.ToString(ldtVoucher.Rows[i]["VOUCHERNUMBER"]);
                        loDatarow["AMOUNT"] = Convert.ToString(System.Convert.ToDouble(ldtVoucher.Rows[i]["AMOUNT"]));
                        loDatarow["REFCODE"] = lcEnterby;
                        loDatarow["NARRATIONLINE1"] = tcNarrationline1;
                        loDatarow["NARRATIONLINE2"] = tcNarrationline2;
                        loDatarow["NARRATIONLINE3"] = tcNarrationline3;
                        loDatarow["NARRATIONLINE4"] = tcNarrationline4;
                        loDatarow["NARRATION3"] = ".";
                        loDatarow["REFDATE"] = "N";
                        loDatarow["REFNAR5"] = Convert.ToString(ldtVoucher.Rows[i]["TransactionDate"]);
                        loDatarow["REFNAR4"] = "N";
                        loDatarow["REFNAR6"] = Convert.ToString(ldtVoucher.Rows[i]["BeneficiaryAccountName"]);
                        loDatarow["REFDATE1"] = Convert.ToString(ldtVoucher.Rows[i]["BeneficiaryAccount"]);
                        loDatarow["REFDATE2"] = lcVerifyedtype;
                        loDatarow["REFNAR7"] = "N";
                        loDatarow["REFDATE3"] = System.Convert.ToString(lnLastnotrved);
                        loDatarow["REFCODE3"] = lcGstpsrefcode;
                        loDatarow["REFCODE1"] = "N";
                        loDatarow["REFNARR3"] = "G";
                        loDatarow["REFNARR12"] = "YESBANKSYSTEM";
                        loDatarow["REFPARTY"] = "N";
                        // tnPurpose is stored unchanged in ENABLEADDON.
                        loDatarow["ENABLEADDON"]= tnPurpose;
                        loVouchers.Rows.Add(loDatarow);

                        // Each voucher adds one log line, for example "Voucher USIBK   0000124".
                        ioStreamwriter.WriteLine("Voucher " + Convert.ToString(lcSeriescode));
                        // The counter goes up only after the row is added, so the next voucher row
                        // gets the next number.
                        lnImpecords++;

                        // These tables are created fresh on each pass, so they are released here
                        // rather than after the loop.
                        if (ldtCycledate != null)
                        {
                            ldtCycledate.Rows.Clear();
                            ldtCycledate.Dispose();
                        }
                        if (ldtExchacde != null)
                        {
                            ldtExchacde.Rows.Clear();
                            ldtExchacde.Dispose();
                        }
                    }

                }

                // The writer is closed before the file's length and last-write time are read. This
                // flushes the buffered lines so the reported size includes them.
                if (ioStreamwriter != null)
                {
                    ioStreamwriter.Close();
                }

                // The call registers the log with the records read, the records imported, the
                // log's size and its last write time. It runs before the connection is closed
                // below.
                var lcResult = loLdcommon.setUserImportFilesstat(DateTime.Now, "YESBNK", lcImportFilename.Trim(),
                    tcExchangecode, "N", 0, lnRecords, lnImpecords, new FileInfo(lcImportFilename).Length,
                    File.GetLastWriteTime(lcImportFilename), 0, 0);

                // The connection is closed here and disposed in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (ioStreamReader != null) ioStreamReader.Dispose();
                if (ioStreamwriter != null) ioStreamwriter.Dispose();
                lcQuery = null;
                if (ldtTemp != null)
                {
                    ldtTemp.Rows.Clear();
                    ldtTemp.Dispose();
                }
                if (ldtVoucher != null)
                {
                    ldtVoucher.Rows.Clear();
                    ldtVoucher.Dispose();
                }
                // The returned table holds any rows from the first query, followed by one row per
                // voucher added.
                return loVouchers;
            }
            catch (Exception ex)
            {
                Int32 lnErrline = 0;
                // Without RegexOptions.Multiline, $ matches only at the end of the trace or before
                // a final newline. The pattern therefore reads the last frame, which is this
                // method, and gives the line here whose call failed. Without file and line
                // information in the trace, lnErrline stays 0.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"\.cs:line\s(\d+)$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"\.cs:line\s(\d+)$").Index > 0)
                    {
                        lnErrline = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"\.cs:line\s(\d+)$").Groups[1].Value);
                    }
                }
                if (ioStreamReader != null)
                {
                    ioStreamReader.Close();
                }
                if (ioStreamwriter != null)
                {
                    ioStreamwriter.Close();
                }
                if (ioStreamReader != null)
                    ioStreamReader.Dispose();
                if (ioStreamwriter != null)
                    ioStreamwriter.Dispose();

                // The message has the form "<exception message>", a newline, then "Method
                // Yesbankadd() Error on Line No :<n>".
                loLdcommon.gcErrormessage = "" + ex.Message + Environment.NewLine + "Method " +
                                            System.Reflection.MethodBase.GetCurrentMethod().Name +
                                            "()" +
                                            " Error on Line No :" + lnErrline.ToString();
                // The error is logged under code 930 together with the stack trace, the message,
                // the firm and the user.
                loLdcommon.WriteToErrorLog("930", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber,
                    loLdcommon.gcUserid, "");
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // The finally block runs after every return inside the try block and after the
                // catch block. Because gcConn is disposed and set to null, loLdcommon cannot run
                // another query until the caller assigns a new connection.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
