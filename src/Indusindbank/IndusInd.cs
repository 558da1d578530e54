/*
 * Turns bank payment response files into voucher rows, and writes transaction extracts out to
 * delimited text files. All database work goes through the Oracle connection and data adapter held
 * on the ldclasslibrary argument. The import reads one pipe-delimited response file and stages its
 * successful lines in a keyed table. It matches each staged row against ledger and customer
 * lookups filtered by the references it collected, and emits debit or credit voucher rows; lines
 * whose status isn't successful, lines that can't be staged, and staged rows that find no match
 * land in a failure table. The export picks a layout by option name, finds a free numbered file
 * name, runs one query and writes one text line per result row. Both methods need gcConn open on
 * entry, report problems through gcErrormessage and a null result, and dispose the shared adapter
 * and the connection in their finally blocks, so each call needs a freshly opened connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Diagnostics;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using Business;
using Resources;

namespace Indusindbank
{
    /// <summary>
    /// Holds no fields of its own. Every method takes the connection, data adapter, firm number,
    /// financial year, user details and message slots from the ldclasslibrary argument, and writes
    /// its errors and warnings back into that same object.
    /// </summary>
    public class IndusInd : BllDisposable
    {
        /// <summary>
        /// Nothing to set up here; all working state arrives through the arguments of each call.
        /// </summary>
        public IndusInd()
        {

        }
        /// <summary>
        /// Returns a DataSet of three tables: loMasterDt (debit voucher rows), loMainDt (credit
        /// voucher rows) and loFailTable (lines that could not become vouchers). On any validation
        /// failure or exception it returns null with gcErrormessage set. tcRecSeriescode numbers
        /// debit vouchers and tcPayseriescode numbers credit vouchers. tcExchange is copied
        /// unchanged into every voucher row. When both file paths are given, only the debit file is
        /// read and only debit vouchers are produced.
        /// </summary>
        public DataSet ImportIndusindbankresponse(ldclasslibrary loLdcommon,string tcDebitfile, string tcCreditfile,string tcRecSeriescode,string tcPayseriescode,string tcExchange)
        {
            // Declared outside the try so the catch block can write the most recently assembled
            // query text into the error log.
            string lcSqlstring = string.Empty;
            try
            {
                // The caller must hand over an open connection. This early return still passes
                // through the finally block, which disposes gcConn and sets it to null, so the
                // caller's connection is gone even though nothing was imported.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    #region

                    loLdcommon.gcErrormessage = "Connection should be in open status only"; return null;

                    #endregion
                }
                // Of the OS and process combinations, only a 32-bit process on a 64-bit OS is
                // stopped here; on a 32-bit OS the inner test is skipped entirely.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        #region

                        loLdcommon.gcErrormessage = "Please change the Target Platform to x86 in Project Settings/Build in Visual Studio";
                        // Closed here so the connection is released before returning; the finally
                        // block then disposes it as well.
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                        #endregion
                    }
                }

                // A null or empty path turns that side of the import off. If both flags end up
                // true, the debit flag takes precedence everywhere it is tested below: for which
                // file is opened, for which fields feed each lookup, and for which voucher table
                // is filled.
                bool lbisDebit = !string.IsNullOrEmpty(tcDebitfile);
                bool lbisCredit = !string.IsNullOrEmpty(tcCreditfile);

                if (lbisDebit)
                {
                    #region

                    if (string.IsNullOrEmpty(tcDebitfile))
                    {
                        #region

                        loLdcommon.gcErrormessage = "Debit File must be specified";

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                        #endregion
                    }
                    
                    // A path that is given but names no existing file stops the import with a
                    // message naming the trimmed path. The connection is closed here and disposed
                    // afterwards by the finally block.
                    if (!File.Exists(tcDebitfile))
                    {
                        #region

                        loLdcommon.gcErrormessage = "Debit File '" + tcDebitfile.Trim() + "' doesn't exists";
                        
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                        #endregion
                    }

                    #endregion
                }

                // The credit path gets the same existence check independently, so when both paths
                // are given both files must exist, even though only the debit file is read later.
                if (lbisCredit)
                {
                    #region

                    if (string.IsNullOrEmpty(tcCreditfile))
                    {
                        #region

                        loLdcommon.gcErrormessage = "Debit File must be specified";

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                        #endregion

                    }

                    if (!File.Exists(tcCreditfile))
                    {
                        #region

                        loLdcommon.gcErrormessage = "Debit File '" + tcCreditfile.Trim() + "' doesn't exists";
                       
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                        #endregion

                    }

                    #endregion
                }
                
                // These two strings grow into SQL filter fragments listing reference numbers.
                // lccNarration ends up appended to the ledger query and lccNarration2 to the
                // customer query, so those lookups fetch only rows that can match lines from the
                // file.
                string lccNarration = string.Empty;
                string lccNarration2 = string.Empty;
                // Declared outside the reading block so the reader can be closed after the loop,
                // and so the format-error path can dispose it before returning.
                StreamReader loSw = null;
                
                #region Query Definition

                lcSqlstring = string.Empty;

                // The first query text is assembled piece by piece from StringTable entries;
                // nothing from the caller is spliced into it.
                lcSqlstring = StringTable.ReadString(616024);
                lcSqlstring += StringTable.ReadString(1794315);
                lcSqlstring += StringTable.ReadString(1234775);
                lcSqlstring += StringTable.ReadString(983461);
                lcSqlstring += StringTable.ReadString(1234844);
                lcSqlstring += StringTable.ReadString(616528);
                lcSqlstring += StringTable.ReadString(616583);
                lcSqlstring += StringTable.ReadString(1234913);
                lcSqlstring += StringTable.ReadString(616455);
                lcSqlstring += StringTable.ReadString(1234958);
                lcSqlstring += StringTable.ReadString(616638);
                lcSqlstring += StringTable.ReadString(616709);
                lcSqlstring += StringTable.ReadString(616780);
                lcSqlstring += StringTable.ReadString(616851);
                lcSqlstring += StringTable.ReadString(1234999);
                lcSqlstring += StringTable.ReadString(1235044);
                lcSqlstring += StringTable.ReadString(1235097);
                lcSqlstring += StringTable.ReadString(1235182);
                lcSqlstring += StringTable.ReadString(1235251);
                lcSqlstring += StringTable.ReadString(616971);
                lcSqlstring += StringTable.ReadString(617022);
                lcSqlstring += StringTable.ReadString(1235300);
                lcSqlstring += StringTable.ReadString(1235357);
                lcSqlstring += StringTable.ReadString(1794390);
                lcSqlstring += StringTable.ReadString(1794459);
                lcSqlstring += StringTable.ReadString(1794510);
                lcSqlstring += StringTable.ReadString(617242);
                lcSqlstring += StringTable.ReadString(617263);

                // loMasterDt and loMainDt are filled from the same query text, so the debit and
                // credit voucher tables start with identical columns and with whatever rows the
                // query returns. Voucher rows are later added to loMasterDt for a debit file and
                // to loMainDt for a credit file.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable loMasterDt = new System.Data.DataTable();

                int rows_affected = loLdcommon.moDataadapter.Fill(loMasterDt);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable loMainDt = new System.Data.DataTable();

                rows_affected = loLdcommon.moDataadapter.Fill(loMainDt);

                // This second query supplies the schema for the response-row tables. Every column
                // the code later writes by name (unique_ref_no through run_no, plus
                // exception_error on the failure table) must come back from it, or those
                // assignments throw.
                lcSqlstring = StringTable.ReadString(1794557);
                lcSqlstring += StringTable.ReadString(1794638);
                lcSqlstring += StringTable.ReadString(1794715);
                lcSqlstring += StringTable.ReadString(1794778);
                lcSqlstring += StringTable.ReadString(1794847);
                lcSqlstring += StringTable.ReadString(1794906);
                lcSqlstring += StringTable.ReadString(1794981);
                lcSqlstring += StringTable.ReadString(1795046);
                lcSqlstring += StringTable.ReadString(1795113);
                lcSqlstring += StringTable.ReadString(1795180);
                lcSqlstring += StringTable.ReadString(1795247);
                lcSqlstring += StringTable.ReadString(1795324);
                lcSqlstring += StringTable.ReadString(1795401);
                lcSqlstring += StringTable.ReadString(1795478);
                lcSqlstring += StringTable.ReadString(1795555);
                lcSqlstring += StringTable.ReadString(1795632);
                lcSqlstring += StringTable.ReadString(1795709);
                lcSqlstring += StringTable.ReadString(1795786);
                lcSqlstring += StringTable.ReadString(1795863);
                lcSqlstring += StringTable.ReadString(617242);
                lcSqlstring += StringTable.ReadString(617263);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable loNewTable = new System.Data.DataTable();

                rows_affected = loLdcommon.moDataadapter.Fill(loNewTable);

                // The three-column key makes Rows.Add throw a ConstraintException when a file
                // repeats the same unique_ref_no, cust_ref_no and third-column combination. The
                // catch inside the reading loop then routes that repeat to the failure table
                // instead of staging it twice.
                loNewTable.PrimaryKey = new DataColumn[] { loNewTable.Columns["unique_ref_no"], loNewTable.Columns["cust_ref_no"], loNewTable.Columns[StringTable.ReadString(1795986)] };

                // loPartyCodeDt and loFailTable are filled from the same query as loNewTable, so
                // the failure table shares the staging columns. Unlike loNewTable, loFailTable has
                // no primary key, so duplicates are accepted there.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable loPartyCodeDt = new System.Data.DataTable();

                rows_affected = loLdcommon.moDataadapter.Fill(loPartyCodeDt);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable loFailTable = new System.Data.DataTable();

                rows_affected = loLdcommon.moDataadapter.Fill(loFailTable);

                // These three are created only after the file has been read, because the ledger
                // and customer queries depend on the reference filters collected from it.
                DataTable loLedgerDt = null;
                DataTable loCustDt = null;
                DataTable loSeqDt = null;

                // Reset to true for each staged row in the voucher loop, and cleared when either
                // the ledger lookup or the customer lookup finds nothing.
                bool lbRetineCustomerCheck = true;
                DataRow[] loDrcust = null;
                DataRow[] loDrLdg = null;
                #endregion

                // File.Exists returns false for a null or empty path, so with neither path given
                // this whole block is skipped. In that case loNewTable keeps only what its query
                // returned, and both narration filters stay empty.
                if (File.Exists(tcDebitfile) || File.Exists(tcCreditfile))
                {
                    #region Loading the data into response datatables

                    // Debit is read in preference to credit when both paths are set; the credit
                    // file is opened only when no debit path was given.
                    if (lbisDebit)
                    {
                        loSw = File.OpenText(tcDebitfile);
                    }
                    else
                    {
                        loSw = File.OpenText(tcCreditfile);
                    }
                    string lcLine = string.Empty;

                    string[] loLineSplit;
                    // Peek returns -1 at end of file, so every remaining line is read, including
                    // blank ones. A blank line splits into a single field and fails the format
                    // check below, aborting the whole import.
                    while (loSw.Peek() != -1)
                    {
                        lcLine = loSw.ReadLine();
                        loLineSplit = lcLine.Split('|');

                        // A usable line has 18 or 19 pipe-separated fields, meaning 17 or 18
                        // pipes; only indices 0 through 17 are read. For example, 18 values
                        // followed by a trailing pipe give 19 fields with an empty last one, which
                        // is accepted and ignored. Any line with a different field count rejects
                        // the entire file, not just that line.
                        if (loLineSplit.Length > 19 || loLineSplit.Length < 18)
                        {
                            // Aborting mid-file closes the reader and disposes every table built
                            // so far, then returns null. Voucher rows from earlier lines are not
                            // returned, and the finally block still disposes the connection.
                            loSw.Close();
                            loLdcommon.gcErrormessage = "File Format is not proper \n Please Check the given file";

                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            if (loSw != null)
                            {
                                loSw.Dispose();
                                loSw = null;
                            }
                            if (loPartyCodeDt != null)
                            {
                                loPartyCodeDt.Dispose();
                                loPartyCodeDt = null;
                            }
                            if (loNewTable != null)
                            {
                                loNewTable.Dispose();
                                loNewTable = null;
                            }
                            if (loFailTable != null)
                            {
                                loFailTable.Dispose();
                                loFailTable = null;
                            }
                            if (loMainDt != null)
                            {
                                loMainDt.Dispose();
                                loMainDt = null;
                            }
                            if (loMasterDt != null)
                            {
                                loMasterDt.Dispose();
                                loMasterDt = null;
                            }
                            return null;
                        }
                        // Only an exact, case-sensitive match on field 11 counts as successful.
                        // Any other status text goes straight to the failure table without being
                        // staged or used in the lookups.
                        if (loLineSplit[11] == "Successful")
                        {
                            try
                            {
                                // Staging runs inside its own try, so a failed date conversion, a
                                // missing column or a duplicate key sends just this line to the
                                // failure table while the loop moves on to the next line.
                                DataRow lrow2 = loNewTable.NewRow();

                                lrow2["unique_ref_no"] = loLineSplit[0];
                                lrow2["cust_ref_no"] = loLineSplit[1];
                                lrow2["bene_name"] = loLineSplit[2];
                                lrow2["cust_acc_number"] = loLineSplit[3];
                                // Builds value_date from three two-character slices of field 4,
                                // taken in reverse order and joined with separators from
                                // StringTable; the character at index 0 is dropped. For example,
                                // "0123456" yields "56", separator, "34", separator, "12". A field
                                // shorter than 7 characters makes Substring throw, and the line is
                                // recorded as a failure.
                                lrow2["value_date"] = loLineSplit[4].ToString().Substring(5, 2) + StringTable.ReadString(1796043) + loLineSplit[4].ToString().Substring(3, 2) + StringTable.ReadString(1796046) + loLineSplit[4].ToString().Substring(1, 2);
                                lrow2[StringTable.ReadString(1795986)] = loLineSplit[5];
                                lrow2["currency_code"] = loLineSplit[6];
                                lrow2["trans_amt"] = loLineSplit[7];
                                lrow2["cheque_no"] = loLineSplit[8];
                                lrow2["ifsc_code"] = loLineSplit[9];
                                lrow2["bic_code"] = loLineSplit[10];
                                lrow2["trans_status"] = loLineSplit[11];
                                lrow2["reject_reason"] = loLineSplit[12];
                                lrow2["rejection_details"] = loLineSplit[13];
                                lrow2["bene_bank"] = loLineSplit[14];
                                lrow2["bene_reimburse_bank"] = loLineSplit[15];
                                lrow2["trans_type"] = loLineSplit[16];
                                lrow2["run_no"] = loLineSplit[17];

                                // This Add is where the primary key is enforced. The narration
                                // entries below are appended only after it succeeds, so duplicate
                                // or failing lines never enter the lookup filters.
                                loNewTable.Rows.Add(lrow2);

                                // For a debit file, field 0 (unique_ref_no) goes into the ledger
                                // filter and field 1 (cust_ref_no) into the customer filter; the
                                // credit branch swaps them. This mirrors the voucher loop, where
                                // debit rows look up the ledger by unique_ref_no and credit rows
                                // by cust_ref_no.
                                if (lbisDebit)
                                {
                                    // The first entry begins with one StringTable fragment and
                                    // each later entry with another. Each value is wrapped in a
                                    // further pair of fragments after its single quotes are
                                    // doubled. Two debit lines with refs U1 and U2 thus give
                                    // opening+prefix+U1+suffix, then joiner+prefix+U2+suffix, and
                                    // a closing fragment is added after the loop.
                                    lccNarration += (string.IsNullOrEmpty(lccNarration)) ? StringTable.ReadString(813473) : StringTable.ReadString(13149);
                                    lccNarration = lccNarration + StringTable.ReadString(1796326) + Convert.ToString(loLineSplit[0]).Replace("'", "''") + StringTable.ReadString(1222648);
                                    lccNarration2 += (string.IsNullOrEmpty(lccNarration2)) ? StringTable.ReadString(813473) : StringTable.ReadString(13149);
                                    lccNarration2 = lccNarration2 + StringTable.ReadString(1796379) + Convert.ToString(loLineSplit[1]).Replace("'", "''") + StringTable.ReadString(1222648);
                                }
                                else
                                {
                                    lccNarration += (string.IsNullOrEmpty(lccNarration)) ? StringTable.ReadString(813473) : StringTable.ReadString(13149);
                                    lccNarration = lccNarration + StringTable.ReadString(1796326) + Convert.ToString(loLineSplit[1]).Replace("'", "''") + StringTable.ReadString(1222648);
                                    lccNarration2 += (string.IsNullOrEmpty(lccNarration2)) ? StringTable.ReadString(813473) : StringTable.ReadString(13149);
                                    lccNarration2 = lccNarration2 + StringTable.ReadString(1796379) + Convert.ToString(loLineSplit[0]).Replace("'", "''") + StringTable.ReadString(1222648);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A message containing the phrase anywhere past its first
                                // character gets the column-mismatch explanation; every other
                                // exception, including a duplicate key or a short date field, gets
                                // the generic StringTable text.
                                string error_column = string.Empty;
                                if (ex.Message.IndexOf("cannot be mapped to a column") > 0)
                                {
                                    error_column = "Column name given in Bank Response Format and Column names given in BankStatementFormatBusiness Class are mismatching";
                                }
                                else
                                {
                                    error_column = StringTable.ReadString(1796644);
                                }
                                // The failure row copies the raw fields and keeps value_date
                                // exactly as it appeared in the file, not reordered. An exception
                                // thrown while filling this row leaves this catch and reaches the
                                // outer catch, which ends the whole import with null.
                                DataRow errow = loFailTable.NewRow();

                                errow["unique_ref_no"] = loLineSplit[0];
                                errow["cust_ref_no"] = loLineSplit[1];
                                errow["bene_name"] = loLineSplit[2];
                                errow["cust_acc_number"] = loLineSplit[3];
                                errow["value_date"] = loLineSplit[4].ToString();
                                errow[StringTable.ReadString(1795986)] = loLineSplit[5];
                                errow["currency_code"] = loLineSplit[6];
                                errow["trans_amt"] = loLineSplit[7];
                                errow["cheque_no"] = loLineSplit[8];
                                errow["ifsc_code"] = loLineSplit[9];
                                errow["bic_code"] = loLineSplit[10];
                                errow["trans_status"] = loLineSplit[11];
                                errow["reject_reason"] = loLineSplit[12];
                                errow["rejection_details"] = loLineSplit[13];
                                errow["bene_bank"] = loLineSplit[14];
                                errow["bene_reimburse_bank"] = loLineSplit[15];
                                errow["trans_type"] = loLineSplit[16];
                                errow["run_no"] = loLineSplit[17];
                                errow["exception_error"] = error_column;
                                loFailTable.Rows.Add(errow);
                            }
                        }
                        else
                        {
                            // A non-successful line is copied into the failure table with three
                            // columns replaced by a fixed StringTable value and a fixed
                            // exception_error text. Like the staging path, it reads indices up to
                            // 17, which the field-count check has already guaranteed exist.
                            DataRow erow = loFailTable.NewRow();

                            erow["unique_ref_no"] = loLineSplit[0];
                            erow["cust_ref_no"] = loLineSplit[1];
                            erow["bene_name"] = loLineSplit[2];
                            erow["cust_acc_number"] = loLineSplit[3];
                            erow["value_date"] = loLineSplit[4].ToString();
                            erow[StringTable.ReadString(1795986)] = loLineSplit[5];
                            erow["currency_code"] = loLineSplit[6];
                            erow["trans_amt"] = loLineSplit[7];
                            erow["cheque_no"] = loLineSplit[8];
                            erow["ifsc_code"] = loLineSplit[9];
                            erow["bic_code"] = loLineSplit[10];
                            erow["trans_status"] = loLineSplit[11];
                            erow["reject_reason"] = StringTable.ReadString(5646);
                            erow["rejection_details"] = StringTable.ReadString(5646);
                            // bene_bank receives field 11, the status text, rather than field 14
                            // as in the other row copies; the failure-table pass further down may
                            // rewrite this column again.
                            erow["bene_bank"] = loLineSplit[11];
                            erow["bene_reimburse_bank"] = StringTable.ReadString(5646);
                            erow["trans_type"] = loLineSplit[16];
                            erow["run_no"] = loLineSplit[17];
                            erow["exception_error"] = "Transaction Status was not successful";
                            loFailTable.Rows.Add(erow);
                        }
                    }
                    #endregion
                }

                // On a normal finish the reader is closed here. On the format-error path it was
                // already disposed and set to null, but that path returns before reaching this
                // point.
                if (loSw != null)
                {
                    loSw.Close();
                    loSw.Dispose();
                }

                #region Query

                // The closing fragment is added only when at least one entry exists. With no
                // successful lines, both filters stay empty and the ledger and customer queries
                // below run with nothing appended.
                lccNarration += (!string.IsNullOrEmpty(lccNarration)) ? StringTable.ReadString(141092) : "";
                lccNarration2 += (!string.IsNullOrEmpty(lccNarration2)) ? StringTable.ReadString(141092) : "";

                // Ledger lookup: StringTable text with the firm number spliced in, followed by the
                // reference filter collected from the file.
                lcSqlstring = StringTable.ReadString(1796700);
                lcSqlstring += StringTable.ReadString(1796781);
                lcSqlstring += StringTable.ReadString(1796844);
                lcSqlstring += StringTable.ReadString(1796907);
                lcSqlstring += StringTable.ReadString(1796980);
                lcSqlstring += StringTable.ReadString(1797061);
                lcSqlstring += StringTable.ReadString(1797140);
                lcSqlstring += StringTable.ReadString(1797213);
                lcSqlstring += StringTable.ReadString(1797290);
                lcSqlstring += StringTable.ReadString(1797367);
                lcSqlstring += StringTable.ReadString(1797442);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1797535) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += StringTable.ReadString(1797590);
                lcSqlstring += StringTable.ReadString(1797681);
                lcSqlstring += lccNarration;

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLedgerDt = new System.Data.DataTable();

                rows_affected = loLdcommon.moDataadapter.Fill(loLedgerDt);

                // Sets a two-column key on the ledger result. If the query returned two rows with
                // the same pair of values, setting the key throws, and the outer catch ends the
                // import with null.
                loLedgerDt.PrimaryKey = new DataColumn[] { loLedgerDt.Columns[StringTable.ReadString(12925)], loLedgerDt.Columns["cust_ref_no"] };

                // Customer lookup, built the same way as the ledger lookup but filtered by
                // lccNarration2.
                lcSqlstring = StringTable.ReadString(1797780);
                lcSqlstring += StringTable.ReadString(1797897);
                lcSqlstring += StringTable.ReadString(1798029);
                lcSqlstring += StringTable.ReadString(1798132);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1798235) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += lccNarration2;

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loCustDt = new System.Data.DataTable();

                rows_affected = loLdcommon.moDataadapter.Fill(loCustDt);

                // The customer key columns are named through StringTable; as with the ledger
                // table, duplicate key pairs in the result make this assignment throw.
                loCustDt.PrimaryKey = new DataColumn[] { loCustDt.Columns[StringTable.ReadString(1798320)], loCustDt.Columns[StringTable.ReadString(620533)] };

                #endregion

                // A single table is reused for every voucher-number query. It is cleared before
                // each fill because Fill appends rows, and without the clear Rows[0] would keep
                // returning the first sequence value.
                loSeqDt = new System.Data.DataTable();
                lbRetineCustomerCheck = true;
                loDrLdg = null;
                loDrcust = null;

                #region Voucher Rows

                // Walks the staged rows by index. Rows that find both lookups become vouchers; the
                // rest are copied into the failure table.
                if (loNewTable.Rows.Count > 0)
                {
                    int lnRow = 0;
                    while (loNewTable.Rows.Count > lnRow)
                    {
                        lbRetineCustomerCheck = true;
                        // The lookup keys follow the same debit/credit swap used when building the
                        // narration filters. Each Select filter is the value wrapped in
                        // StringTable fragments, and when several rows match, only the first of
                        // each is used below.
                        if (lbisDebit)
                        {
                            loDrLdg = loLedgerDt.Select(StringTable.ReadString(1798343) + loNewTable.Rows[lnRow]["unique_ref_no"]?.ToString() + StringTable.ReadString(375));
                            loDrcust = loCustDt.Select(StringTable.ReadString(1798380) + loNewTable.Rows[lnRow]["cust_ref_no"]?.ToString() + StringTable.ReadString(375));
                        }
                        else
                        {
                            loDrLdg = loLedgerDt.Select(StringTable.ReadString(1798343) + loNewTable.Rows[lnRow]["cust_ref_no"]?.ToString() + StringTable.ReadString(375));
                            loDrcust = loCustDt.Select(StringTable.ReadString(1798380) + loNewTable.Rows[lnRow]["unique_ref_no"]?.ToString() + StringTable.ReadString(375));
                        }

                        // A staged row becomes a voucher only when both the ledger lookup and the
                        // customer lookup find at least one row.
                        if (loDrLdg.Count() == 0 || loDrcust.Count() == 0)
                        {
                            lbRetineCustomerCheck = false;
                        }

                        if (lbRetineCustomerCheck)
                        {
                            if (lbisDebit)
                            {
                                // Debit vouchers go into loMasterDt using the receipt series code.
                                DataRow loDebitRow = loMasterDt.NewRow();
                                loSeqDt.Clear();

                                // Fetches the next sequence value for this firm, financial year
                                // and receipt series. A null series code becomes empty here, and
                                // any single quotes are doubled before being spliced into the
                                // query.
                                lcSqlstring = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487441) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + (tcRecSeriescode ?? string.Empty).Replace("'", "''") + StringTable.ReadString(1235731);

                                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                                rows_affected = loLdcommon.moDataadapter.Fill(loSeqDt);

                                // Voucher number = StringTable prefix + series code padded or cut
                                // to exactly 5 characters + sequence value zero-padded to 7
                                // digits. For example, "RC" with sequence 42 gives prefix+"RC
                                // "+"0000042", and "RECEIPTS" is cut to "RECEI". A null series
                                // code throws at PadRight, and an empty sequence result throws at
                                // Rows[0]; both end the import through the outer catch.
                                string lcVoucherNo = StringTable.ReadString(620061) + tcRecSeriescode.PadRight(5, ' ').Substring(0, 5) + Convert.ToString(loSeqDt.Rows[0][StringTable.ReadString(619523)]).ToString().PadLeft(7, '0');

                                loDebitRow[StringTable.ReadString(619605)] = lcVoucherNo;
                                loDebitRow[StringTable.ReadString(619626)] = Convert.ToString(loNewTable.Rows[lnRow]["value_date"]);
                                loDebitRow[StringTable.ReadString(1235798)] = Convert.ToString(loDrcust[0][StringTable.ReadString(1364836)]);
                                loDebitRow[StringTable.ReadString(619651)] = tcExchange;
                                loDebitRow[StringTable.ReadString(487654)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(487654)]);
                                loDebitRow[StringTable.ReadString(619757)] = Convert.ToDouble(loNewTable.Rows[lnRow]["trans_amt"]);
                                loDebitRow[StringTable.ReadString(619805)] = StringTable.ReadString(620056);
                                loDebitRow[StringTable.ReadString(1235842)] = StringTable.ReadString(619754);
                                loDebitRow[StringTable.ReadString(486780)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(12925)]);
                                loDebitRow[StringTable.ReadString(12914)] = StringTable.ReadString(619830);
                                loDebitRow[StringTable.ReadString(619835)] = Convert.ToString(loNewTable.Rows[lnRow]["bic_code"]);
                                loDebitRow[StringTable.ReadString(619858)] = StringTable.ReadString(5646);
                                loDebitRow[StringTable.ReadString(619881)] = StringTable.ReadString(5646);
                                loDebitRow[StringTable.ReadString(619904)] = StringTable.ReadString(5646);
                                loDebitRow[StringTable.ReadString(1235857)] = 0;
                                loDebitRow[StringTable.ReadString(620533)] = Convert.ToString(loNewTable.Rows[lnRow]["unique_ref_no"]);
                                loDebitRow[StringTable.ReadString(1235708)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(620163)]);
                                loDebitRow[StringTable.ReadString(1235876)] = StringTable.ReadString(1798411);
                                loDebitRow[StringTable.ReadString(1235902)] = 0;
                                // Convert.ToInt16 throws for values outside -32768 to 32767 or for
                                // non-numeric text, which ends the import through the outer catch.
                                loDebitRow[StringTable.ReadString(619948)] = Convert.ToInt16(loDrLdg[0][StringTable.ReadString(619948)]);
                                loDebitRow[StringTable.ReadString(619973)] = 0;
                                loDebitRow[StringTable.ReadString(1235923)] = 0;
                                loDebitRow[StringTable.ReadString(1235954)] = 0;
                                loDebitRow[StringTable.ReadString(1235977)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(1798428)]);
                                // This column is set to 1 for debit vouchers and 2 for credit
                                // vouchers, which marks the direction of each row.
                                loDebitRow[StringTable.ReadString(1798453)] = 1;
                                loDebitRow[StringTable.ReadString(1798478)] = ' ';
                                loMasterDt.Rows.Add(loDebitRow);
                            }
                            else if (lbisCredit)
                            {
                                // Credit vouchers go into loMainDt using the pay series code. The
                                // number is built the same way as for debits, but with its own
                                // prefix and sequence query suffix.
                                DataRow loCreditRow = loMainDt.NewRow();
                                loSeqDt.Clear();

                                lcSqlstring = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487441) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + (tcPayseriescode ?? string.Empty).Replace("'", "''") + StringTable.ReadString(620066);

                                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                                rows_affected = loLdcommon.moDataadapter.Fill(loSeqDt);

                                string lcVoucherNo = StringTable.ReadString(620133) + tcPayseriescode.PadRight(5, ' ').Substring(0, 5) + Convert.ToString(loSeqDt.Rows[0][StringTable.ReadString(619523)]).ToString().PadLeft(7, '0');

                                loCreditRow[StringTable.ReadString(619605)] = lcVoucherNo;
                                loCreditRow[StringTable.ReadString(619626)] = Convert.ToString(loNewTable.Rows[lnRow]["value_date"]);
                                loCreditRow[StringTable.ReadString(1235798)] = Convert.ToString(loDrcust[0][StringTable.ReadString(1364836)]);
                                // Unlike the debit row, this row does not set the reference column
                                // taken from unique_ref_no or three of the other debit-only
                                // columns, so those keep the table's default values.
                                loCreditRow[StringTable.ReadString(1235977)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(1798428)]);
                                loCreditRow[StringTable.ReadString(619651)] = tcExchange;
                                loCreditRow[StringTable.ReadString(487654)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(487654)]);
                                loCreditRow[StringTable.ReadString(1235876)] = StringTable.ReadString(1798411);
                                loCreditRow[StringTable.ReadString(619757)] = Convert.ToDouble(loNewTable.Rows[lnRow]["trans_amt"]);
                                loCreditRow[StringTable.ReadString(1235842)] = StringTable.ReadString(619754);
                                loCreditRow[StringTable.ReadString(486780)] = Convert.ToString(loDrLdg[0][StringTable.ReadString(12925)]);
                                // The two type columns receive the same two StringTable values as
                                // in the debit row, but swapped between them.
                                loCreditRow[StringTable.ReadString(619805)] = StringTable.ReadString(619830);
                                loCreditRow[StringTable.ReadString(12914)] = StringTable.ReadString(620056);
                                loCreditRow[StringTable.ReadString(619835)] = Convert.ToString(loNewTable.Rows[lnRow]["bic_code"]);
                                loCreditRow[StringTable.ReadString(619858)] = StringTable.ReadString(5646);
                                loCreditRow[StringTable.ReadString(619881)] = StringTable.ReadString(5646);
                                loCreditRow[StringTable.ReadString(619904)] = StringTable.ReadString(5646);
                                loCreditRow[StringTable.ReadString(1235857)] = 0;
                                loCreditRow[StringTable.ReadString(1235902)] = 0;
                                loCreditRow[StringTable.ReadString(619948)] = Convert.ToInt16(loDrLdg[0][StringTable.ReadString(619948)]);
                                loCreditRow[StringTable.ReadString(619973)] = 0;
                                loCreditRow[StringTable.ReadString(1235923)] = 0;
                                loCreditRow[StringTable.ReadString(1798453)] = 2;
                                loMainDt.Rows.Add(loCreditRow);
                            }
                        }
                        else
                        {
                            // A staged row that failed either lookup is copied back into the
                            // failure table, with the reject fields blanked and the StringTable
                            // message written as the exception text.
                            DataRow loUnmatchedRow = loFailTable.NewRow();

                            loUnmatchedRow["unique_ref_no"] = Convert.ToString(loNewTable.Rows[lnRow]["unique_ref_no"]);
                            loUnmatchedRow["cust_ref_no"] = Convert.ToString(loNewTable.Rows[lnRow]["cust_ref_no"]);
                            loUnmatchedRow["bene_name"] = Convert.ToString(loNewTable.Rows[lnRow]["bene_name"]);
                            loUnmatchedRow["cust_acc_number"] = Convert.ToString(loNewTable.Rows[lnRow]["cust_acc_number"]);
                            loUnmatchedRow["value_date"] = Convert.ToString(loNewTable.Rows[lnRow]["value_date"]);
                            loUnmatchedRow[StringTable.ReadString(1795986)] = Convert.ToString(loNewTable.Rows[lnRow][StringTable.ReadString(1795986)]);
                            loUnmatchedRow["currency_code"] = Convert.ToString(loNewTable.Rows[lnRow]["currency_code"]);
                            loUnmatchedRow["trans_amt"] = Convert.ToString(loNewTable.Rows[lnRow]["trans_amt"]);
                            loUnmatchedRow["cheque_no"] = Convert.ToString(loNewTable.Rows[lnRow]["cheque_no"]);
                            loUnmatchedRow["ifsc_code"] = Convert.ToString(loNewTable.Rows[lnRow]["ifsc_code"]);
                            loUnmatchedRow["bic_code"] = Convert.ToString(loNewTable.Rows[lnRow]["bic_code"]);
                            loUnmatchedRow["trans_status"] = Convert.ToString(loNewTable.Rows[lnRow]["trans_status"]);
                            loUnmatchedRow["reject_reason"] = StringTable.ReadString(5646);
                            loUnmatchedRow["rejection_details"] = StringTable.ReadString(5646);
                            loUnmatchedRow["bene_bank"] = Convert.ToString(loNewTable.Rows[lnRow]["bene_bank"]);
                            loUnmatchedRow["bene_reimburse_bank"] = StringTable.ReadString(5646);
                            loUnmatchedRow["trans_type"] = Convert.ToString(loNewTable.Rows[lnRow]["trans_type"]);
                            loUnmatchedRow["run_no"] = Convert.ToString(loNewTable.Rows[lnRow]["run_no"]);
                            loUnmatchedRow["exception_error"] = StringTable.ReadString(1798497);
                            loFailTable.Rows.Add(loUnmatchedRow);
                        }
                        lnRow++;
                    }
                }

                // Post-pass over every failure-table row, whatever produced it, including any rows
                // the failure query itself returned. Each row whose reference is found in the
                // ledger result gets its bene_bank rewritten using the matching ledger row.
                if (loFailTable.Rows.Count > 0)
                {
                    int lnFailRow = 0;
                    while (lnFailRow < loFailTable.Rows.Count)
                    {
                        if (lbisDebit)
                        {
                            loDrLdg = loLedgerDt.Select(StringTable.ReadString(1798343) + loFailTable.Rows[lnFailRow]["unique_ref_no"]?.ToString() + StringTable.ReadString(375));
                        }
                        else
                        {
                            loDrLdg = loLedgerDt.Select(StringTable.ReadString(1798343) + loFailTable.Rows[lnFailRow]["cust_ref_no"]?.ToString() + StringTable.ReadString(375));
                        }

                        if (loDrLdg.Count() > 0)
                        {
                            if (lbisDebit)
                            {
                                // Debit: bene_bank becomes bic_code + a StringTable separator +
                                // the ledger column's value. For example, bic_code B with ledger
                                // value L becomes B, separator, L.
                                loFailTable.Rows[lnFailRow]["bene_bank"] = loFailTable.Rows[lnFailRow]["bic_code"].ToString() + StringTable.ReadString(5646) + Convert.ToString(loDrLdg[0][StringTable.ReadString(12925)]);
                            }
                            else
                            {
                                // Credit: every occurrence of the trimmed ledger value inside
                                // bic_code is replaced with StringTable text. If the ledger value
                                // trims to an empty string, String.Replace throws
                                // ArgumentException and the import ends through the outer catch.
                                loFailTable.Rows[lnFailRow]["bene_bank"] = loFailTable.Rows[lnFailRow]["bic_code"].ToString().Replace(Convert.ToString(loDrLdg[0][StringTable.ReadString(12925)]).Trim(), StringTable.ReadString(1798610));
                            }
                        }
                        lnFailRow++;
                    }
                }

                #endregion

                #region Final Table

                // Callers can find the three result tables by these names or by position: master
                // at 0, main at 1, failure at 2.
                loMasterDt.TableName = StringTable.ReadString(620665);
                loFailTable.TableName = "loFailTable";
                loMainDt.TableName = StringTable.ReadString(1798644);
                DataSet loDs = new DataSet();
                loDs.Tables.Add(loMasterDt);
                loDs.Tables.Add(loMainDt);
                loDs.Tables.Add(loFailTable);
                lcSqlstring = null;

                #endregion

                #region DataTable Dispose

                // Only the helper tables are disposed here. The three tables placed in the DataSet
                // stay alive because the returned DataSet now holds them.
                if (loLedgerDt != null)
                {
                    if (loLedgerDt.Rows != null)
                    {
                        loLedgerDt.Rows.Clear();
                    }
                    loLedgerDt.Dispose();
                }
                if (loCustDt != null)
                {
                    if (loCustDt.Rows != null)
                    {
                        loCustDt.Rows.Clear();
                    }
                    loCustDt.Dispose();
                }
                if (loPartyCodeDt != null)
                {
                    if (loPartyCodeDt.Rows != null)
                    {
                        loPartyCodeDt.Rows.Clear();
                    }
                    loPartyCodeDt.Dispose();
                }
                if (loNewTable != null)
                {
                    if (loNewTable.Rows != null)
                    {
                        loNewTable.Rows.Clear();
                    }
                    loNewTable.Dispose();
                }
                if (loSeqDt != null)
                {
                    if (loSeqDt.Rows != null)
                    {
                        loSeqDt.Rows.Clear();
                    }
                    loSeqDt.Dispose();
                }
                #endregion
                // Returning passes through the finally block, so the connection is disposed even
                // on success.
                return loDs;

            }
            catch (Exception ex)
            {

                // Stays 0 when no ":line N" marker is found, which happens when the stack trace
                // carries no source position information.
                int lnLineNumber = 0;
                
                if (Regex.IsMatch(ex.StackTrace, @":line \d+") &&
                    Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    
                    lnLineNumber = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value);

                // The message combines the exception text, the method name and the extracted
                // source position; callers read it from gcErrormessage after a null return.
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Error Stack: "
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ";Line Number:" + lnLineNumber;
                
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // The log receives the user id joined directly to the login IP address, plus the
                // last query text assembled before the failure.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace,
                    loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress,
                    lcSqlstring);

                return null;
                
            }
            finally
            {
                // Runs on every return inside the try, including the validation returns, so the
                // shared adapter and connection are released and nulled on those paths too.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
        }
        /// <summary>
        /// Exports one kind of text file per call, chosen by the trimmed tcOptiontype:
        /// "BATCH_OUTPUT" uses tdTransactionDate, "MASTER" uses the start and end dates, and a
        /// third option keyed by StringTable uses the date range and the exchange. The returned
        /// DataSet holds four tables in order: created file paths, batch rows, master rows and
        /// third-option rows. Tables for options that did not run are left empty.
        /// </summary>
        public DataSet SuntekExport(string tcFilepath, string tcExchange, DateTime tdTransactionDate, DateTime tdStartDate,DateTime tdEndDate , string tcOptiontype, ldclasslibrary loLdcommon)
        {
            string lcSqlstring = string.Empty;
            // The writers are declared outside the try so the catch block can close and dispose
            // whichever of them were opened before a failure.
            StreamWriter loSW = null;
            StreamWriter loSW2 = null;
            StreamWriter loSW3 = null;

            try
            {

                // Needs an open connection. This return still runs the finally block, which
                // disposes the connection and sets gcConn to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    #region

                    loLdcommon.gcErrormessage = "Connection should be in open status only"; return null;

                    #endregion

                }
                // Same bitness rule as the import: only a 32-bit process on a 64-bit OS is
                // refused.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        #region

                        loLdcommon.gcErrormessage = "Please change the Target Platform to x86 in Project Settings/Build in Visual Studio";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                        #endregion
                    }
                }

                // A blank path falls back to the temp folder. A null tcFilepath throws at Trim,
                // which ends in the catch with a null result.
                string lcFilePath = string.IsNullOrEmpty(tcFilepath.Trim()) ? Path.GetTempPath() : tcFilepath.Trim();
                // Single quotes in the exchange value are doubled before it is spliced into
                // queries as a literal.
                string lcExchange = (tcExchange ?? string.Empty).Replace("'", "''");

                // loDt comes from a query and serves as the list of files produced by this call;
                // each option that runs adds one row holding its export path.
                lcSqlstring = StringTable.ReadString(502249);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable loDt = new System.Data.DataTable();

                int rows_affected = loLdcommon.moDataadapter.Fill(loDt);

                DataRow loDr = null;
                DataTable loMasterDt = new System.Data.DataTable();
                string lcLine = string.Empty;

                // Only an exact match after trimming runs this block; the comparison is
                // case-sensitive.
                if (tcOptiontype.Trim() == "BATCH_OUTPUT")
                {
                    #region

                    int lnExpfileno = 0;

                    lnExpfileno++;

                    string lcExportfile = string.Empty;

                    // Names follow the pattern folder\BATCH_OUTPUT<yyyyMMdd><n>.TXT with n
                    // starting at 1, so a second run on the same day finds ...1.TXT and moves on
                    // to ...2.TXT.
                    lcExportfile = lcFilePath + @"\" + "BATCH_OUTPUT" + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";

                    try
                    {

                        // Probes n = 1, 2, … until a name is free. If every name up to 999 exists,
                        // n reaches 1000, that name is built, and the loop ends with ...1000.TXT
                        // chosen without being checked.
                        while (lnExpfileno <= 999)
                        {
                            if (System.IO.File.Exists(lcExportfile))
                            {
                                lnExpfileno++;
                                lcExportfile = lcFilePath + @"\" + "BATCH_OUTPUT" + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";
                            }
                            else
                            {
                                lcExportfile = lcFilePath + @"\" + "BATCH_OUTPUT" + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An exception while probing names becomes a warning and does not stop the
                        // export; the last name built is still used.
                        loLdcommon.gcWarningmessage = "could not get the file re-name as the File Number Exceeded the Limit" + lcExportfile + ".";
                    }
                    #endregion

                    // Records the chosen path in the file-list table returned to the caller.
                    loDr = loDt.NewRow();
                    loDr[StringTable.ReadString(12802)] = lcExportfile;
                    loDt.Rows.Add(loDr);

                    // Opening the writer creates the file, or overwrites it if the name already
                    // exists.
                    loSW = new StreamWriter(lcExportfile);

                    #region

                    // The batch query mixes StringTable text with the firm number, the transaction
                    // date and the escaped exchange, spliced in at several points.
                    lcSqlstring = StringTable.ReadString(1798762);
                    lcSqlstring += StringTable.ReadString(1798809);
                    lcSqlstring += StringTable.ReadString(1798898);
                    lcSqlstring += StringTable.ReadString(1799060);
                    lcSqlstring += StringTable.ReadString(1799187);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1799248) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    // Dates are formatted with a pattern read from StringTable before being placed
                    // into the query text.
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1799331) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1799426);
                    lcSqlstring += StringTable.ReadString(358023);
                    lcSqlstring += StringTable.ReadString(1799463);
                    lcSqlstring += StringTable.ReadString(1799532);
                    lcSqlstring += StringTable.ReadString(1799593);
                    lcSqlstring += StringTable.ReadString(1799682);
                    lcSqlstring += StringTable.ReadString(1799787);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1799850) + loLdcommon.gcFirmnumber + StringTable.ReadString(136157);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1799939) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1799426);
                    lcSqlstring += StringTable.ReadString(1800038);
                    lcSqlstring += StringTable.ReadString(358023);
                    lcSqlstring += StringTable.ReadString(1800147);
                    lcSqlstring += StringTable.ReadString(1800218);
                    lcSqlstring += StringTable.ReadString(1800277);
                    lcSqlstring += StringTable.ReadString(1800366);
                    lcSqlstring += StringTable.ReadString(1800457);
                    lcSqlstring += StringTable.ReadString(1800564);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1800633) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1800720) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1800817);
                    lcSqlstring += StringTable.ReadString(1800852);
                    lcSqlstring += StringTable.ReadString(1800955);
                    lcSqlstring += StringTable.ReadString(1801060);
                    lcSqlstring += StringTable.ReadString(1801165);
                    lcSqlstring += StringTable.ReadString(1801270);
                    lcSqlstring += StringTable.ReadString(1801375);
                    lcSqlstring += StringTable.ReadString(1801480);
                    lcSqlstring += StringTable.ReadString(1801585);
                    lcSqlstring += StringTable.ReadString(564023);
                    lcSqlstring += StringTable.ReadString(1801690);
                    lcSqlstring += StringTable.ReadString(1801761);
                    lcSqlstring += StringTable.ReadString(1801834);
                    lcSqlstring += StringTable.ReadString(1801877);
                    lcSqlstring += StringTable.ReadString(1801974);
                    lcSqlstring += StringTable.ReadString(1802071);
                    lcSqlstring += StringTable.ReadString(1802170);
                    lcSqlstring += StringTable.ReadString(1802291);
                    lcSqlstring += StringTable.ReadString(1802418);
                    lcSqlstring += StringTable.ReadString(1802545);
                    lcSqlstring += StringTable.ReadString(1802672);
                    lcSqlstring += StringTable.ReadString(1802799);
                    lcSqlstring += StringTable.ReadString(1802884);
                    lcSqlstring += StringTable.ReadString(1802991);
                    lcSqlstring += StringTable.ReadString(1803131);
                    lcSqlstring += StringTable.ReadString(1803246);
                    lcSqlstring += StringTable.ReadString(1803361);
                    lcSqlstring += StringTable.ReadString(1803470);
                    lcSqlstring += StringTable.ReadString(1803612);
                    lcSqlstring += StringTable.ReadString(1803725);
                    lcSqlstring += StringTable.ReadString(1803838);
                    lcSqlstring += StringTable.ReadString(1803945);
                    lcSqlstring += StringTable.ReadString(1804040);
                    lcSqlstring += StringTable.ReadString(1804161);
                    lcSqlstring += StringTable.ReadString(1804282);
                    lcSqlstring += StringTable.ReadString(1804403);
                    lcSqlstring += StringTable.ReadString(1804514);
                    lcSqlstring += StringTable.ReadString(1804625);
                    lcSqlstring += StringTable.ReadString(1804736);
                    lcSqlstring += StringTable.ReadString(1804847);
                    lcSqlstring += StringTable.ReadString(1804972);
                    lcSqlstring += StringTable.ReadString(1805097);
                    lcSqlstring += StringTable.ReadString(1805222);
                    lcSqlstring += StringTable.ReadString(1805347);
                    lcSqlstring += StringTable.ReadString(1805376);
                    lcSqlstring += StringTable.ReadString(1805463);
                    lcSqlstring += StringTable.ReadString(1805550);
                    lcSqlstring += StringTable.ReadString(1805637);
                    lcSqlstring += StringTable.ReadString(1805754);
                    lcSqlstring += StringTable.ReadString(1805871);
                    lcSqlstring += StringTable.ReadString(1805988);
                    lcSqlstring += StringTable.ReadString(1806105);
                    lcSqlstring += StringTable.ReadString(1806222);
                    lcSqlstring += StringTable.ReadString(1806303);
                    lcSqlstring += StringTable.ReadString(1806400);
                    lcSqlstring += StringTable.ReadString(1806534);
                    lcSqlstring += StringTable.ReadString(1806641);
                    lcSqlstring += StringTable.ReadString(1806748);
                    lcSqlstring += StringTable.ReadString(1806849);
                    lcSqlstring += StringTable.ReadString(1806534);
                    lcSqlstring += StringTable.ReadString(1806983);
                    lcSqlstring += StringTable.ReadString(1807090);
                    lcSqlstring += StringTable.ReadString(1807191);
                    lcSqlstring += StringTable.ReadString(1807280);
                    lcSqlstring += StringTable.ReadString(1807393);
                    lcSqlstring += StringTable.ReadString(1807506);
                    lcSqlstring += StringTable.ReadString(1806534);
                    lcSqlstring += StringTable.ReadString(1806641);
                    lcSqlstring += StringTable.ReadString(1806983);
                    lcSqlstring += StringTable.ReadString(1807619);
                    lcSqlstring += StringTable.ReadString(1807726);
                    lcSqlstring += StringTable.ReadString(1807851);
                    lcSqlstring += StringTable.ReadString(1807976);
                    lcSqlstring += StringTable.ReadString(1808101);
                    lcSqlstring += StringTable.ReadString(1808226);
                    lcSqlstring += StringTable.ReadString(1808265);
                    lcSqlstring += StringTable.ReadString(1808358);
                    lcSqlstring += StringTable.ReadString(1808459);
                    lcSqlstring += StringTable.ReadString(1808584);
                    lcSqlstring += StringTable.ReadString(1808705);
                    lcSqlstring += StringTable.ReadString(1808843);
                    lcSqlstring += StringTable.ReadString(1808983);
                    lcSqlstring += StringTable.ReadString(1809044);
                    lcSqlstring += StringTable.ReadString(1809157);
                    lcSqlstring += StringTable.ReadString(1809293);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1809447) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1809516) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1799426);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1809603) + lcExchange + StringTable.ReadString(1809664);
                    lcSqlstring += StringTable.ReadString(1809675);
                    lcSqlstring += StringTable.ReadString(1809726);
                    lcSqlstring += StringTable.ReadString(1809825);
                    lcSqlstring += StringTable.ReadString(1809912);
                    lcSqlstring += StringTable.ReadString(1810007);
                    lcSqlstring += StringTable.ReadString(1810181);
                    lcSqlstring += StringTable.ReadString(1810359);
                    lcSqlstring += StringTable.ReadString(1810589);
                    lcSqlstring += StringTable.ReadString(1810895);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1811225) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1811276);
                    lcSqlstring += StringTable.ReadString(1811315);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1811225) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1811414);
                    lcSqlstring += StringTable.ReadString(1811541);
                    lcSqlstring += StringTable.ReadString(1811671);
                    lcSqlstring += StringTable.ReadString(1811764);
                    lcSqlstring += StringTable.ReadString(1811829);
                    lcSqlstring += StringTable.ReadString(1811898);
                    lcSqlstring += StringTable.ReadString(1811953);
                    lcSqlstring += StringTable.ReadString(1812000);
                    lcSqlstring += StringTable.ReadString(1812190);
                    lcSqlstring += StringTable.ReadString(1812380);
                    lcSqlstring += StringTable.ReadString(1812570);
                    lcSqlstring += StringTable.ReadString(1812760);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1811225) + tdTransactionDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1811414);
                    lcSqlstring += StringTable.ReadString(1812944);
                    lcSqlstring += StringTable.ReadString(1813076);
                    lcSqlstring += StringTable.ReadString(1813226);
                    lcSqlstring += StringTable.ReadString(1813307);
                    lcSqlstring += StringTable.ReadString(1813380);
                    lcSqlstring += StringTable.ReadString(1813467);
                    lcSqlstring += StringTable.ReadString(1813588);
                    lcSqlstring += StringTable.ReadString(1813673);
                    lcSqlstring += StringTable.ReadString(1813792);
                    lcSqlstring += StringTable.ReadString(1813905);
                    lcSqlstring += StringTable.ReadString(1814035);
                    lcSqlstring += StringTable.ReadString(1814110);
                    lcSqlstring += StringTable.ReadString(1814233);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1814320) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1814401);
                    lcSqlstring += StringTable.ReadString(1814516);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1814637) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1814736);
                    lcSqlstring += StringTable.ReadString(1814868);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1814989) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1815090);
                    lcSqlstring += StringTable.ReadString(1815201);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1815324) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1815427);
                    lcSqlstring += StringTable.ReadString(1815546);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1815615) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1815686);
                    lcSqlstring += StringTable.ReadString(1172094);
                    lcSqlstring += StringTable.ReadString(1815791);
                    lcSqlstring += StringTable.ReadString(1815981);

                    #endregion

                    // All result rows are loaded into loMasterDt, which is also returned as the
                    // second table of the DataSet.
                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);

                    rows_affected = loLdcommon.moDataadapter.Fill(loMasterDt);

                    int mnX = 0;

                    // Writes one line per result row, in query order; an empty result leaves an
                    // empty file.
                    while (mnX <= loMasterDt.Rows.Count - 1)
                    {
                        lcLine = Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816010)])
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1375345)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1375551)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816027)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816040)])
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816065)])
                            + StringTable.ReadString(1816082) + Convert.ToDouble(loMasterDt.Rows[mnX][StringTable.ReadString(1816091)]).ToString()
                            + StringTable.ReadString(12909) + Convert.ToDouble(loMasterDt.Rows[mnX][StringTable.ReadString(1816120)]).ToString()
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816151)])
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(620004)])
                            + StringTable.ReadString(12909) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816172)]).Trim().PadLeft(2, '0')
                            + StringTable.ReadString(12909) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816193)]).Trim().PadLeft(2, '0')
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX]["ifsc_code"])
                            + StringTable.ReadString(1816218) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(620533)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816259)])
                            + StringTable.ReadString(487651) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1816290)])
                            + StringTable.ReadString(1816315) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(1125717)]).Trim()
                            + StringTable.ReadString(1816340) + Convert.ToString(loMasterDt.Rows[mnX][StringTable.ReadString(13016)]).Trim()
                            + StringTable.ReadString(487651).PadRight(31, '|');

                        loSW.WriteLine(lcLine);

                        mnX++;
                    }
                }

                // Created whatever the option, so the DataSet always has its third table even when
                // the master export doesn't run.
                DataTable loDt2 = new System.Data.DataTable();

                // Master export: same file-naming scheme with a MASTER prefix, a query over the
                // start-to-end date range, and a four-column line per row.
                if (tcOptiontype.Trim() == "MASTER")
                {
                    #region

                    int lnExpfileno = 0;

                    lnExpfileno++;

                    string lcExportfile = string.Empty;

                    // Same probing as the batch block: n counts up from 1 and stops at the first
                    // free name, or at 1000.
                    lcExportfile = lcFilePath + @"\" + "MASTER" + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";

                    try
                    {

                        while (lnExpfileno <= 999)
                        {
                            if (System.IO.File.Exists(lcExportfile))
                            {
                                lnExpfileno++;
                                lcExportfile = lcFilePath + @"\" + "MASTER" + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";
                            }
                            else
                            {
                                lcExportfile = lcFilePath + @"\" + "MASTER" + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        loLdcommon.gcWarningmessage = "could not get the file re-name as the File Number Exceeded the Limit" + lcExportfile + ".";
                    }
                    #endregion

                    // Records the master export path as another row in the file-list table.
                    loDr = loDt.NewRow();
                    loDr[StringTable.ReadString(12802)] = lcExportfile;
                    loDt.Rows.Add(loDr);

                    loSW2 = new StreamWriter(lcExportfile);

                    #region

                    // Filters by firm number and by tdStartDate and tdEndDate, each formatted with
                    // the StringTable date pattern.
                    lcSqlstring = StringTable.ReadString(1816437);
                    lcSqlstring += StringTable.ReadString(1816554);
                    lcSqlstring += StringTable.ReadString(1816635);
                    lcSqlstring += StringTable.ReadString(1816708);
                    lcSqlstring += StringTable.ReadString(1816753);
                    lcSqlstring += StringTable.ReadString(1816864);
                    lcSqlstring += StringTable.ReadString(1817028);
                    lcSqlstring += StringTable.ReadString(1817129);
                    lcSqlstring += StringTable.ReadString(1817218);
                    lcSqlstring += StringTable.ReadString(1817366);
                    lcSqlstring += StringTable.ReadString(1817506);
                    lcSqlstring += StringTable.ReadString(1817603);
                    lcSqlstring += StringTable.ReadString(1817757);
                    lcSqlstring += StringTable.ReadString(1817850);
                    lcSqlstring += StringTable.ReadString(1817984);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1818111) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1818196);
                    lcSqlstring += StringTable.ReadString(1818303);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1818382) + tdStartDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(41422);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1818415) + tdEndDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(39540);

                    #endregion

                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);

                    rows_affected = loLdcommon.moDataadapter.Fill(loDt2);

                    int m = 0;
                    while (m <= loDt2.Rows.Count - 1)
                    {
                        // Four values per line, joined by StringTable separators; the amount is
                        // printed through double ToString, so trailing zeros after the decimal
                        // point are dropped.
                        lcLine = Convert.ToString(loDt2.Rows[m][StringTable.ReadString(1375345)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToDouble(loDt2.Rows[m][StringTable.ReadString(1818512)]).ToString()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt2.Rows[m][StringTable.ReadString(1818539)]).Trim()
                            + StringTable.ReadString(1818552) + Convert.ToString(loDt2.Rows[m][StringTable.ReadString(1816151)])
                            + StringTable.ReadString(487651);

                        loSW2.WriteLine(lcLine);

                        m++;
                    }
                }

                // Always created, so the DataSet has its fourth table even when the third option
                // doesn't run.
                DataTable loDt3 = new System.Data.DataTable();

                // The third option's key text comes from StringTable; the trimmed tcOptiontype
                // must equal it exactly.
                if (tcOptiontype.Trim() == StringTable.ReadString(1818573))
                {
                    #region

                    int lnExpfileno = 0;

                    lnExpfileno++;

                    string lcExportfile = string.Empty;

                    // The file prefix comes from StringTable and is appended directly to the
                    // folder, so any separator between folder and name has to come from that
                    // entry.
                    lcExportfile = lcFilePath + StringTable.ReadString(1818616) + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";

                    try
                    {

                        while (lnExpfileno <= 999)
                        {
                            if (System.IO.File.Exists(lcExportfile))
                            {
                                lnExpfileno++;
                                lcExportfile = lcFilePath + StringTable.ReadString(1818616) + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";
                            }
                            else
                            {
                                lcExportfile = lcFilePath + StringTable.ReadString(1818616) + System.DateTime.Now.ToString("yyyyMMdd") + lnExpfileno + ".TXT";
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        loLdcommon.gcWarningmessage = "could not get the file re-name as the File Number Exceeded the Limit" + lcExportfile + ".";
                    }
                    #endregion

                    loDr = loDt.NewRow();
                    loDr[StringTable.ReadString(12802)] = lcExportfile;
                    loDt.Rows.Add(loDr);

                    // Creates or overwrites the chosen file, as in the other two blocks.
                    loSW3 = new StreamWriter(lcExportfile);

                    #region

                    // This query filters by firm number, the date range and the exchange, each of
                    // which is spliced into more than one place in the text.
                    lcSqlstring = StringTable.ReadString(1818631);
                    lcSqlstring += StringTable.ReadString(1818676);
                    lcSqlstring += StringTable.ReadString(1818769);
                    lcSqlstring += StringTable.ReadString(1818878);
                    lcSqlstring += StringTable.ReadString(1818993);
                    lcSqlstring += StringTable.ReadString(1819098);
                    lcSqlstring += StringTable.ReadString(1819254);
                    lcSqlstring += StringTable.ReadString(1819410);
                    lcSqlstring += StringTable.ReadString(1819562);
                    lcSqlstring += StringTable.ReadString(1819665);
                    lcSqlstring += StringTable.ReadString(1819768);
                    lcSqlstring += StringTable.ReadString(1819871);
                    lcSqlstring += StringTable.ReadString(1819968);
                    lcSqlstring += StringTable.ReadString(1820055);
                    lcSqlstring += StringTable.ReadString(1820148);
                    lcSqlstring += StringTable.ReadString(1820223);
                    lcSqlstring += StringTable.ReadString(1820338);
                    lcSqlstring += StringTable.ReadString(1820395);
                    lcSqlstring += StringTable.ReadString(1820539);
                    lcSqlstring += StringTable.ReadString(1820681);
                    lcSqlstring += StringTable.ReadString(1820796);
                    lcSqlstring += StringTable.ReadString(1820968);
                    lcSqlstring += StringTable.ReadString(825398);
                    lcSqlstring += StringTable.ReadString(1821136);
                    lcSqlstring += StringTable.ReadString(1821304);
                    lcSqlstring += StringTable.ReadString(1821476);
                    lcSqlstring += StringTable.ReadString(1821579);
                    lcSqlstring += StringTable.ReadString(1821749);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1821915) + lcExchange + StringTable.ReadString(39421);
                    lcSqlstring += StringTable.ReadString(1822008);
                    lcSqlstring += StringTable.ReadString(1822095);
                    lcSqlstring += StringTable.ReadString(1822257);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1822411) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring += StringTable.ReadString(1822508);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1818382) + tdStartDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(15492);
                    lcSqlstring += StringTable.ReadString(1822599);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1822688) + tdEndDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1822725);
                    lcSqlstring += StringTable.ReadString(1822768);
                    lcSqlstring += StringTable.ReadString(1822797);
                    lcSqlstring += StringTable.ReadString(1822826);
                    lcSqlstring += StringTable.ReadString(1822883);
                    lcSqlstring += StringTable.ReadString(1822966);
                    lcSqlstring += StringTable.ReadString(1823051);
                    lcSqlstring += StringTable.ReadString(1823132);
                    lcSqlstring += StringTable.ReadString(1823292);
                    lcSqlstring += StringTable.ReadString(1823452);
                    lcSqlstring += StringTable.ReadString(1823608);
                    lcSqlstring += StringTable.ReadString(1823687);
                    lcSqlstring += StringTable.ReadString(1823766);
                    lcSqlstring += StringTable.ReadString(1823845);
                    lcSqlstring += StringTable.ReadString(1823924);
                    lcSqlstring += StringTable.ReadString(1823997);
                    lcSqlstring += StringTable.ReadString(1824074);
                    lcSqlstring += StringTable.ReadString(1824143);
                    lcSqlstring += StringTable.ReadString(1824230);
                    lcSqlstring += StringTable.ReadString(1824277);
                    lcSqlstring += StringTable.ReadString(1824392);
                    lcSqlstring += StringTable.ReadString(1824495);
                    lcSqlstring += StringTable.ReadString(1824596);
                    lcSqlstring += StringTable.ReadString(1824738);
                    lcSqlstring += StringTable.ReadString(1824880);
                    lcSqlstring += StringTable.ReadString(1824979);
                    lcSqlstring += StringTable.ReadString(1825121);
                    lcSqlstring += StringTable.ReadString(1825263);
                    lcSqlstring += StringTable.ReadString(1825356);
                    lcSqlstring += StringTable.ReadString(1825494);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1825636) + lcExchange + StringTable.ReadString(72583);
                    lcSqlstring += StringTable.ReadString(1825717);
                    lcSqlstring += StringTable.ReadString(1825794);
                    lcSqlstring += StringTable.ReadString(1825924);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1079457) + loLdcommon.gcFirmnumber + StringTable.ReadString(72583);
                    lcSqlstring += StringTable.ReadString(1826047);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1822688) + tdStartDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(41422);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1826132) + tdEndDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(41422);

                    #endregion

                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);

                    rows_affected = loLdcommon.moDataadapter.Fill(loDt3);

                    // One output line per result row, written in query order.
                    int v = 0;
                    while (v <= loDt3.Rows.Count - 1)
                    {
                        // Each line starts with a StringTable prefix followed by fourteen column
                        // values; most are trimmed, and they are joined by StringTable separators.
                        lcLine = StringTable.ReadString(1826233) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(735630)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826238)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826259)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826282)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826301)])
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826322)])
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826341)])
                            + StringTable.ReadString(1826360) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826371)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826388)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826405)]).Trim()
                            + StringTable.ReadString(1816082) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826422)])
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826437)]).Trim()
                            + StringTable.ReadString(487651) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826446)]).Trim()
                            + StringTable.ReadString(1826459) + Convert.ToString(loDt3.Rows[v][StringTable.ReadString(1826490)]).Trim();

                        loSW3.WriteLine(lcLine);

                        v++;
                    }
                }

                #region
                // Closing flushes buffered text to disk; the Dispose calls below then have nothing
                // left to release.
                if (loSW != null)
                {
                    loSW.Close();
                }
                if (loSW2 != null)
                {
                    loSW2.Close();
                }
                if (loSW3 != null)
                {
                    loSW3.Close();
                }
                #endregion

                #region DataTable and Streamwriter Dispose

                // Each writer is nulled after disposal so the catch block can't close it a second
                // time.
                if (loSW != null)
                {
                    loSW.Dispose();
                    loSW = null;
                }
                if (loSW2 != null)
                {
                    loSW2.Dispose();
                    loSW2 = null;
                }
                if (loSW3 != null)
                {
                    loSW3.Dispose();
                    loSW3 = null;
                }
                #endregion

                #region Final Table

                // Table order matters to callers: file list, batch rows, master rows, then
                // third-option rows.
                DataSet loDs = new DataSet();
                loDs.Tables.Add(loDt);
                loDs.Tables.Add(loMasterDt);
                loDs.Tables.Add(loDt2);
                loDs.Tables.Add(loDt3);
                lcSqlstring = null;
                return loDs;
                #endregion
            }
            catch (Exception ex)
            {
                // Same ":line N" extraction as in the import, for the message written to
                // gcErrormessage.
                int lnLineNumber = 0;
                if (Regex.IsMatch(ex.StackTrace, @":line \d+") &&
                    Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                {
                    lnLineNumber = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value);
                }
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Error Stack: "
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ";Line Number:" + lnLineNumber;

                // This log entry passes gcUserid alone, without the login IP that the import
                // appends.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace,
                    loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid,
                    lcSqlstring);

                // Writers opened before the failure are closed here so their files are released;
                // whatever lines were written so far stay in those files.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loSW != null)
                {
                    loSW.Close();
                }
                if (loSW2 != null)
                {
                    loSW2.Close();
                }
                if (loSW3 != null)
                {
                    loSW3.Close();
                }
                if (loSW != null)
                {
                    loSW.Dispose();
                }
                if (loSW2 != null)
                {
                    loSW2.Dispose();
                }
                if (loSW3 != null)
                {
                    loSW3.Dispose();
                }
                return null;
            }
            finally
            {
                // Runs on every exit from the try, so the caller's connection is disposed and
                // gcConn nulled after each call, successful or not.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
