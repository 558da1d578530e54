/*
 * Reads ledger rows from an XML file and builds reversal voucher rows in memory for the entries
 * whose narration contains "REVERSED". Nothing is written to the database. Rows whose led_code
 * starts with "BP" each add a pair of rows to a table named "BP", and rows starting with "62" each
 * add one row to a table named "Redirection". Both tables take their column layout from Oracle
 * queries and then EnsureColumns. Voucher numbers come from the current serial in
 * voucherserieshistory plus a count of rows already built in this run. Status and errors go back
 * through loLdcommon.gcErrormessage, null is returned on failure, and the shared connection gcConn
 * is closed if open before each return.
 */
using System;
using System.Linq;
using System.Data;
using Business;
using System.Text.RegularExpressions;
using System.Reflection;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
namespace quavalor
{
    public partial class dalderia : BllDisposable
    {
        /// <summary>
        /// Returns a DataSet holding the "BP" and "Redirection" tables, or null with gcErrormessage
        /// set. tcJvseriescode numbers the BP vouchers and tcReceiptseries numbers the redirection
        /// vouchers. tcDebitac fills the first row of each BP pair. tcbankcode and tcChequenumber
        /// fill the redirection rows, and tcChequenumber is the first cheque number handed out.
        /// </summary>
        public System.Data.DataSet UpdateReverseBankentries(Ldcommon.ldclasslibrary loLdcommon, string tcxmlfilename, string tcFilepath, string tcJvseriescode, string tcDebitac, string tcNarration1, string tcNarration2, string tcNarration3, string tcNarration4,
            System.DateTime tdJvdate, string tcReceiptseries, string tcbankcode, string tcChequenumber)
        {
            // The returned DataSet, which gets both output tables once the loop is done.
            System.Data.DataSet loDataset = new System.Data.DataSet();
            Oracle.ManagedDataAccess.Client.OracleTransaction loTransaction = default(Oracle.ManagedDataAccess.Client.OracleTransaction);
            Oracle.ManagedDataAccess.Client.OracleCommand loCommand = loLdcommon.gcConn.CreateCommand();

            // loDatatable holds the XML rows, and loDatatabledata holds one serial lookup at a
            // time.
            System.Data.DataTable loDatatable = new System.Data.DataTable();
            System.Data.DataTable loDatatabledata = new System.Data.DataTable();
            // loTempdatatable becomes the "BP" output table and loTempdatatabledreections the
            // "Redirection" table.
            System.Data.DataTable loTempdatatable = new System.Data.DataTable();
            System.Data.DataTable loTempdatatabledreections = new System.Data.DataTable();

            
            try
            {
                //Connection checkup
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database connection is not open";
                    return null;
                }
                else if (System.Environment.Is64BitOperatingSystem)
                {
                    // On a 64-bit OS a 32-bit process is refused before any Oracle work starts.
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "please call oracle (ODAC) 64 bit";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Error messages are laid out as a code, a "|", a heading, then the text and the
                // method name on their own lines.
                if (string.IsNullOrEmpty(tcxmlfilename))
                {
                    loLdcommon.gcErrormessage = "11955|" + "SELTEDOR ERP INFORMATION" + System.Environment.NewLine + "Files not found/XML file name not available" + System.Environment.NewLine + "MODULE NAME: " + MethodBase.GetCurrentMethod().Name;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // File.Exists is false for a missing path and also for one that can't be accessed,
                // so both get the same message.
                if (System.IO.File.Exists(tcxmlfilename) == false)
                {
                    loLdcommon.gcErrormessage = "11940|" + "SELTEDOR ERP INFORMATION" + System.Environment.NewLine + "Import file form not found" + System.Environment.NewLine + "MODULE NAME: " + MethodBase.GetCurrentMethod().Name;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }


                Object lxReadmode = new Object();
                // The XML must supply led_code, Narration, RECAMT_NEW, DebitAccount and
                // AccountCode. Reading a column that is missing throws ArgumentException, which
                // lands in the catch and makes the whole call return null.
                lxReadmode = loDatatable.ReadXml(tcxmlfilename);

                // An XML file that loads with no rows is rejected before any query runs.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "11940|" + "SELTEDOR ERP INFORMATION" + System.Environment.NewLine + "Your data file doesn't have any rows to insert/update in Database" + System.Environment.NewLine + "MODULE NAME: " + MethodBase.GetCurrentMethod().Name;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (loDatatable.Rows.Count > 0)
                {
                    // The queries below are filled only to shape the output tables. Their filter
                    // values are literals, not parameters.
                    string lccommandtext = string.Empty;

                    // Gets masterseries data
                    lccommandtext += "SELECT '' as FIRMNUMBER,"
                                     + "'' as FINYEAR,"
                                     + "seriescode, description,"
                                     + "currentyear, currentmonth,"
                                     + "customeraccount as customercode,"
                                     + "financialyear,firmnumber," + "'N' as WRITESTATUS from SeriesMaster ";
                    lccommandtext += "WHERE firmnumber='' AND ";
                    lccommandtext += "financialyear='' AND ";
                    lccommandtext += "seriescode=''";

                    // Fill adds the query's columns to loTempdatatable, and EnsureColumns below is
                    // given the extra names the BP rows assign. Column lookup by name falls back
                    // to a case-insensitive match, so "CustomerCode" finds the customercode alias.
                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lccommandtext, loLdcommon.gcConn);

                    int lnN; lnN = loLdcommon.moDataadapter.Fill(loTempdatatable);
                    EnsureColumns(loTempdatatable, "VoucherNo,VoucherDate,ChequeNumber,AccountName,BankCode,BankName,DebitAccount,amount,VoucherType,Narration1,Narration2,Narration3,Narration4,locationcode,chequedate,authenticate,slno,firmname,AdjustedAccount");


                    lccommandtext = string.Empty;
                    // The two decode calls pick the sign. For example, cash_debit -5 with
                    // cash_credit 5 gives amount -5 and indicator 'D', while cash_debit 8 gives
                    // amount 8 and 'C'.
                    lccommandtext += "SELECT " + "'' as FIRMNUMBER," + "'' as FINYEAR,"
                                     + "journalentries.voucherno, journalentries.voucherdate,"
                                     + "acchartmaster.accountname as customername,"
                                     + "acchartmaster.accountcode as customercode,"
                                     + "decode(sign(cash_debit),-1,-1*(cash_credit),cash_debit) as amount,"
                                     + "journalentries.vouchertype, journalentries.authenticate, '' as cxmldate,"
                                     + "a.accountcode as bankcode,"
                                     + "journalentries.slno,"
                                     + "acchartmaster.accounttype, 12 as locationcode,"
                                     + "decode(sign(cash_debit),-1,'D','C') drcrindicator,"
                                     + "'' as  narration1," + "'' as  narration2,"
                                     + "'' as  narration3,"
                                     + "'' as  narration4,'0' as chequenumber," + "'0' as chequedate," + "a.accountname as accountname ";
                    // acchartmaster is joined twice: once as acchartmaster for the customer fields
                    // and once as "a" for the bank account code and name.
                    lccommandtext += "FROM JournalEntries  JournalEntries,acchartmaster acchartmaster ,acchartmaster a ";
                    lccommandtext += "WHERE  a.FirmNumber = JournalEntries.FirmNumber AND ";
                    lccommandtext += "a.FinancialYear = JournalEntries.FinancialYear AND ";
                    lccommandtext += "a.AccountCode = JournalEntries.AccountCode AND ";
                    lccommandtext += "JournalEntries.FirmNumber = acchartmaster.FirmNumber AND ";
                    lccommandtext += "JournalEntries.FinancialYear = acchartmaster.financialyear AND ";
                    lccommandtext += "JournalEntries.AccountCode = acchartmaster.accountcode AND ";
                    lccommandtext += "JournalEntries.firmnumber = '' AND  ";
                    lccommandtext += "JournalEntries.financialyear = '' AND ";
                    lccommandtext += "journalentries.vouchertype='BP' AND ";
                    lccommandtext += "journalentries.voucherno='000000'";

                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lccommandtext, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(loTempdatatabledreections);
                    // These names cover every column the redirection rows set that the journal
                    // query doesn't return.
                    EnsureColumns(loTempdatatabledreections, "AccountCode,AdjustedAccount,BankName,ContraAccount,DebitAccount,DocumentType,OTORVOUCHERDATE,OTORVOUCHERNUMBER,REFERENCEACCOUNT,REFERENCEAMOUNT,REFERENCEDATE,REFERENCETYPE,REFERENCEVOUCHERNO,REFERENCEVOUCHERTYPE,firmname");

                    // Each XML row is checked on its own, and rows that match neither prefix with
                    // a reversed narration add nothing.
                    for (int cnt = 0; cnt <= loDatatable.Rows.Count - 1; cnt++)
                    {
                        // Substring(0, 2) throws when led_code has fewer than two characters, and
                        // that aborts the whole run through the catch.
                        if (loDatatable.Rows[cnt]["led_code"].ToString().Substring(0, 2) == "BP")
                        {
                            // IndexOf is case-sensitive and matches anywhere in the narration.
                            // "CHQ REVERSED 12" qualifies, but "Reversed" does not.
                            if (System.Convert.ToString(loDatatable.Rows[cnt]["Narration"]).IndexOf("REVERSED") >= 0)
                            {
                                //Insert
                                loDatatabledata.Clear();
                                // FOR UPDATE asks Oracle to lock the matching history row. The
                                // serial is only read here and is never written back.
                                lccommandtext = "SELECT serialno FROM voucherserieshistory " + "WHERE firmnumber=:firmnumber and financialyear=:financialyear AND vouchertype=:vouchertype FOR UPDATE";
                                Oracle.ManagedDataAccess.Client.OracleCommand loSeriescommand = new Oracle.ManagedDataAccess.Client.OracleCommand(lccommandtext, loLdcommon.gcConn);
                                // BindByName makes the :firmnumber style names bind by name
                                // instead of by the order the parameters are added.
                                loSeriescommand.BindByName = true;
                                // A null firm number, year or series is bound as DBNull.
                                loSeriescommand.Parameters.Add("firmnumber", (object)loLdcommon.gcFirmnumber ?? System.DBNull.Value);
                                loSeriescommand.Parameters.Add("financialyear", (object)loLdcommon.gcFinancialyear ?? System.DBNull.Value);
                                loSeriescommand.Parameters.Add("vouchertype", (object)tcJvseriescode ?? System.DBNull.Value);
                                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loSeriescommand);
                                // loDatatabledata was cleared just before this Fill, so Rows[0]
                                // below is the row from this lookup and not from an earlier match.
                                lnN = loLdcommon.moDataadapter.Fill(loDatatabledata);

                                // PadLeft only pads and never cuts. A serial of 12000000 keeps all
                                // eight digits, which makes the voucher number one character
                                // longer. A null tcJvseriescode throws at PadRight.
                                string lcVoucherno = "";

                                // Voucher number is "BP", then the series code padded or cut to
                                // five characters, then the serial padded to seven digits. For
                                // example, series "JV" with serial 42 gives "BPJV   0000042", and
                                // each pair built before it in this run adds one to the serial.
                                // Rows[0] throws if the series has no history row.
                                lcVoucherno = "BP" + tcJvseriescode.PadRight(5, ' ').Substring(0, 5) + System.Convert.ToString(System.Convert.ToInt64(loDatatabledata.Rows[0]["serialno"]) + loTempdatatable.Rows.Count / 2).PadLeft(7, '0');
                                // gcErrormessage is not set anywhere in this method before this
                                // point. A leftover message that doesn't start with "OK" stops the
                                // run here, and one shorter than two characters throws in
                                // Substring.
                                if (loLdcommon.gcErrormessage != null)
                                {
                                    if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                                    {
                                        loLdcommon.gcErrormessage = loLdcommon.gcErrormessage + "|" + "Please try again";
                                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                        {
                                            loLdcommon.gcConn.Close();
                                        }
                                        return null;
                                    }
                                }

                                // Both rows of a pair share the voucher number, date and absolute
                                // amount. The first takes tcDebitac and appends tcNarration4
                                // straight onto the XML narration.
                                DataRow loDatarow = loTempdatatable.NewRow();

                                loDatarow["VoucherNo"] = lcVoucherno;
                                loDatarow["VoucherDate"] = tdJvdate;
                                loDatarow["CustomerCode"] = "720000";
                                loDatarow["ChequeNumber"] = 0;
                                loDatarow["AccountName"] = "/";
                                loDatarow["BankCode"] = Convert.ToString(loDatatable.Rows[cnt]["led_code"]);
                                loDatarow["BankName"] = "Overdraft Construction Bank";
                                loDatarow["DebitAccount"] = tcDebitac;
                                // Math.Abs turns -250.5 into 250.5, so the sign in RECAMT_NEW
                                // never reaches the output. A DBNull amount throws
                                // InvalidCastException.
                                loDatarow["amount"] = Math.Abs(Convert.ToDouble(loDatatable.Rows[cnt]["RECAMT_NEW"]));
                                loDatarow["VoucherType"] = "BP";
                                loDatarow["Narration1"] = tcNarration1;
                                loDatarow["Narration2"] = tcNarration2;
                                loDatarow["Narration3"] = tcNarration3;
                                loDatarow["Narration4"] = Convert.ToString(loDatatable.Rows[cnt]["Narration"]) + tcNarration4;
                                loDatarow["locationcode"] = 10;
                                loDatarow["chequedate"] = 0;
                                loDatarow["authenticate"] = 0;
                                loDatarow["slno"] = 0;
                                loDatarow["firmname"] = 1;
                                loDatarow["AdjustedAccount"] = 0;
                                loTempdatatable.Rows.Add(loDatarow);

                                // The second row of the pair takes the XML row's own DebitAccount
                                // and puts a "/" between the narration and tcNarration4.
                                loDatarow = loTempdatatable.NewRow();

                                loDatarow["VoucherNo"] = lcVoucherno;
                                loDatarow["VoucherDate"] = tdJvdate;
                                loDatarow["CustomerCode"] = "720000";
                                loDatarow["ChequeNumber"] = 0;
                                loDatarow["AccountName"] = "/";
                                loDatarow["BankCode"] = Convert.ToString(loDatatable.Rows[cnt]["led_code"]);
                                loDatarow["BankName"] = "Overdraft Construction Bank";
                                loDatarow["DebitAccount"] = Convert.ToString(loDatatable.Rows[cnt]["DebitAccount"]);
                                loDatarow["amount"] = Math.Abs(Convert.ToDouble(loDatatable.Rows[cnt]["RECAMT_NEW"]));
                                loDatarow["VoucherType"] = "BP";
                                loDatarow["Narration1"] = tcNarration1;
                                loDatarow["Narration2"] = tcNarration2;
                                loDatarow["Narration3"] = tcNarration3;
                                loDatarow["Narration4"] = Convert.ToString(loDatatable.Rows[cnt]["Narration"]) + "/" + tcNarration4;
                                loDatarow["locationcode"] = 10;
                                loDatarow["chequedate"] = 0;
                                loDatarow["authenticate"] = 0;
                                loDatarow["slno"] = 0;
                                loDatarow["firmname"] = 1;
                                loDatarow["AdjustedAccount"] = 0;
                                loTempdatatable.Rows.Add(loDatarow);
                                // After the pair is built the loop moves on. A BP row whose
                                // narration isn't reversed falls through to the "62" test, which
                                // its prefix can't match, so it adds nothing.
                                continue;
                            }
                        }

                        // Rows starting with "62" add a single redirection row each, numbered from
                        // the receipt series.
                        if (loDatatable.Rows[cnt]["led_code"].ToString().Substring(0, 2) == "62")
                        {
                            if (System.Convert.ToString(loDatatable.Rows[cnt]["Narration"]).IndexOf("REVERSED") >= 0)
                            {
                                //Insert
                                loDatatabledata.Clear();
                                lccommandtext = "SELECT serialno FROM voucherserieshistory " + "WHERE firmnumber=:firmnumber and financialyear=:financialyear AND vouchertype=:vouchertype FOR UPDATE";
                                Oracle.ManagedDataAccess.Client.OracleCommand loSeriescommand = new Oracle.ManagedDataAccess.Client.OracleCommand(lccommandtext, loLdcommon.gcConn);
                                loSeriescommand.BindByName = true;
                                loSeriescommand.Parameters.Add("firmnumber", (object)loLdcommon.gcFirmnumber ?? System.DBNull.Value);
                                loSeriescommand.Parameters.Add("financialyear", (object)loLdcommon.gcFinancialyear ?? System.DBNull.Value);
                                // This lookup is the same as the BP one but keyed on
                                // tcReceiptseries, so the two series keep separate serials.
                                loSeriescommand.Parameters.Add("vouchertype", (object)tcReceiptseries ?? System.DBNull.Value);
                                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loSeriescommand);
                                lnN = loLdcommon.moDataadapter.Fill(loDatatabledata);

                                // As with the BP number, a serial above seven digits makes the
                                // number longer, and a null tcReceiptseries throws at PadRight.
                                string lcVoucherno = "";

                                // Same layout as the BP number but with a "CP" prefix and
                                // tcReceiptseries. For example, series "R1" with serial 7 gives
                                // "CPR1   0000007", and each row redirected before it adds one.
                                lcVoucherno = "CP" + tcReceiptseries.PadRight(5, ' ').Substring(0, 5) + System.Convert.ToString(System.Convert.ToInt64(loDatatabledata.Rows[0]["serialno"]) + loTempdatatabledreections.Rows.Count).PadLeft(7, '0');
                                // This is the same leftover-status check as in the BP branch, with
                                // the same early return.
                                if (loLdcommon.gcErrormessage != null)
                                {
                                    if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                                    {
                                        loLdcommon.gcErrormessage = loLdcommon.gcErrormessage + "|" + "Please try again";
                                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                        {
                                            loLdcommon.gcConn.Close();
                                        }
                                        return null;
                                    }
                                }

                                // NewRow takes the redirection table's columns, including the ones
                                // added by EnsureColumns.
                                DataRow loDatarow = loTempdatatabledreections.NewRow();

                                // The first redirected row takes the cheque number unchanged, and
                                // every later one adds one to the running value. Starting from
                                // "1000", matches at rows 2, 3 and 5 give 1000, 1001 and 1002. A
                                // value that is not numeric makes Convert.ToInt64 throw.
                                tcChequenumber = (loTempdatatabledreections.Rows.Count == 0 ? tcChequenumber : System.Convert.ToString(System.Convert.ToInt64(tcChequenumber) + 1L));

                                loDatarow["VoucherNo"] = lcVoucherno;
                                loDatarow["VoucherDate"] = tdJvdate;
                                // The caller's bank code becomes the account, and the XML row's
                                // DebitAccount becomes the contra account.
                                loDatarow["AccountCode"] = tcbankcode;
                                loDatarow["CustomerCode"] = "720000";
                                loDatarow["BankCode"] = Convert.ToString(loDatatable.Rows[cnt]["led_code"]);
                                // The running cheque number is stored as a string and only changes
                                // for redirection rows.
                                loDatarow["ChequeNumber"] = tcChequenumber;
                                loDatarow["amount"] = Math.Abs(Convert.ToDouble(loDatatable.Rows[cnt]["RECAMT_NEW"]));
                                loDatarow["AccountName"] = "Overdraft Construction Bank";
                                loDatarow["ContraAccount"] = Convert.ToString(loDatatable.Rows[cnt]["DebitAccount"]);
                                loDatarow["chequedate"] = Math.Abs(Convert.ToDouble(loDatatable.Rows[cnt]["RECAMT_NEW"]));
                                loDatarow["VoucherType"] = "BP";
                                loDatarow["DocumentType"] = "BP";
                                loDatarow["Narration1"] = tcNarration1;
                                loDatarow["Narration2"] = tcNarration2;
                                loDatarow["Narration3"] = tcNarration3;
                                loDatarow["Narration4"] = Convert.ToString(loDatatable.Rows[cnt]["Narration"]) + "/" + tcNarration4;
                                loDatarow["locationcode"] = 0;
                                loDatarow["authenticate"] = 0;
                                loDatarow["slno"] = 0;
                                loDatarow["firmname"] = 0;
                                loDatarow["AdjustedAccount"] = 0;
                                loDatarow["OTORVOUCHERNUMBER"] = "0";
                                loDatarow["REFERENCEVOUCHERTYPE"] = "/";
                                loDatarow["OTORVOUCHERDATE"] = "/";
                                // The reference fields point back to the XML row:
                                // REFERENCEVOUCHERNO gets its led_code and REFERENCEACCOUNT its
                                // AccountCode.
                                loDatarow["REFERENCEVOUCHERNO"] = Convert.ToString(loDatatable.Rows[cnt]["led_code"]);
                                loDatarow["REFERENCEACCOUNT"] = Convert.ToString(loDatatable.Rows[cnt]["AccountCode"]);
                                loDatarow["REFERENCEAMOUNT"] = 0;
                                loDatarow["REFERENCETYPE"] = "OTHER";
                                loDatarow["REFERENCEDATE"] = "/";
                                loTempdatatabledreections.Rows.Add(loDatarow);
                            }
                        }
                    }
                }

                // The table names are how a caller tells the two results apart inside the DataSet.
                loTempdatatable.TableName = "BP";
                loTempdatatabledreections.TableName = "Redirection";

                loDataset.Tables.Add(loTempdatatable);
                loDataset.Tables.Add(loTempdatatabledreections);

                // Null is returned only when both tables are empty, so a run that builds only
                // redirection rows still succeeds.
                if (loTempdatatable.Rows.Count == 0)
                {
                    if (loTempdatatabledreections.Rows.Count == 0)
                    {
                        loLdcommon.gcErrormessage = "11942|" + "There are not enough details to insert. Check please" + "|" + MethodBase.GetCurrentMethod().Name;
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The count covers every row of the BP table, which is two per reversed BP entry,
                // and redirection rows are left out. For example, three BP reversals and four
                // redirections report 6.
                loLdcommon.gcErrormessage = "OK|Total Reversal Records Updated: " + loTempdatatable.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The DataSet is disconnected, so it stays usable after the connection is closed.
                return loDataset;

            }
            catch (System.Exception excep)
            {
                int lnErrLineNo;
                lnErrLineNo = 0;

                if (System.Text.RegularExpressions.Regex.IsMatch(excep.StackTrace, @":line (\d+)$"))
                {
                    // This guard keeps a match at the very start of the trace from being read as a
                    // line number.
                    if (System.Text.RegularExpressions.Regex.Match(excep.StackTrace, @":line (\d+)$").Index > 0)
                    {
                        lnErrLineNo = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(excep.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }

                // The message uses the same code, heading and module layout as the checks above,
                // with the line number added after a "|".
                loLdcommon.gcErrormessage = "11955|" + "SELTEDOR ERP INFORMATION" + System.Environment.NewLine + excep.Message + System.Environment.NewLine + "MODULE NAME: " + MethodBase.GetCurrentMethod().Name + "|LINE NO: " + lnErrLineNo.ToString();

                if ((loTransaction != null))
                {
                    loTransaction.Rollback();
                }

                // The connection is closed here too, so a failed call leaves gcConn closed just
                // like a successful one.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // The user id and login IP address are joined into one argument for the log entry.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, excep.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");


                // Every exception, whatever its step, ends the call with null, and gcErrormessage
                // holds the details.
                return null;
            }
        }

    }

}
