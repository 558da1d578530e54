/*
 * Finds cleared incoming cheques for one firm, financial year, transaction date and receipt time
 * that are not yet in the interface table's processed set, then writes each cheque's POCODE value
 * into PREDEFINEDISSCODE on the matching interface rows. SaveCTCLApi reads the candidates into a
 * DataTable through a data adapter, copies their columns into parallel lists, and sends one
 * array-bound UPDATE inside a transaction. All state comes from the shared ldclasslibrary object:
 * its open connection, firm number, financial year, adapter slot and error message. Once the try
 * block is entered, the finally block disposes gcConn and sets it to null, so every call needs a
 * freshly opened connection.
 */
using Business;
using Ldcommon;
using globalreports;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace Bradelin
{
    public partial class JournalExporter : BllDisposable
    {
        /// <summary>
        /// Returns String.Empty on success and null on failure, with the reason left in
        /// loLdcommon.gcErrormessage; callers must test for null, not for empty text.
        /// </summary>
        public string SaveCTCLApi(ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcReceipttime)
        {
            string lcSqlcommand = string.Empty;
            // The command is created before the try block, so the connection object must already
            // exist when the method is called.
            OracleCommand loCommand = loLdcommon.gcConn.CreateCommand();
            System.Data.DataTable loTable;
            OracleTransaction loTransaction = null;
            List<String> ldbankcode = null;
            List<DateTime> ldchequedate = null;
            List<String> ldtransno = null;
            List<Double> ldhamt = null;	// table amt
            List<Double> ldamt = null;
            List<Int32> ldsrno = null;
            OracleParameter p0 = null;
            OracleParameter p1 = null; // CHEQUENO
            OracleParameter p2 = null; // REASONCODE
            OracleParameter p4 = null;
            OracleParameter p5 = null;
            OracleParameter p6 = null; // SRNO

            try
            {
                // A closed connection is reported rather than reopened; the finally block still
                // disposes it and clears gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Oracle connection was closed...! Please restart application and try again...!!";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is rejected here; a 32-bit process on a
                // 32-bit OS passes this check.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Please Select X64 Target In Project..!!!!!";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The query joins the cheque, clearing, collection, ledger, bank, group and policy
                // tables on firm code and financial year plus their serial-number links, and sums
                // DRAMT per group, so each distinct cheque combination yields one row with its
                // total in AMT.
                lcSqlcommand = @"SELECT INCOMINGCHEQUE.SRNO,DATATYPE,INCOMINGCHEQUE.CHEQUENO,INCOMINGCHEQUE.CHQDT as CHEQUEDATE,  ";
                lcSqlcommand += @"INCOMINGCHEQUE.CSBANKCODE , ";
                lcSqlcommand += @"BANK_HELP.BANKNAME as CSBANKNAME,";
                lcSqlcommand += @"INCOMINGCHEQUE.AGBANKCODE,LEDGER.ACNO as AGBANKNAME,";
                lcSqlcommand += @"INCOMINGCHEQUE.POCODE as ISSNO,CLIENTNAME,HCLEARING.CLPAY AS HCLEARING_CLPAY,HCLEARING.CNPAY AS HCLEARING_CNPAY,";
                lcSqlcommand += @"ADM_CLENT_POLICY.POLNO as POLICYNO,TRANSDATE,RECEIPTTIME,SUM(DRAMT) as AMT,";
                lcSqlcommand += @"HOCOLL.USRECTYPE,INCOMINGCHEQUE.RECTYPE ";
                lcSqlcommand += @"FROM #INTERFACEDBNAME#.INCOMINGCHEQUE,";
                lcSqlcommand += @"#INTERFACEDBNAME#.HCLEARING,";
                lcSqlcommand += @"#INTERFACEDBNAME#.HOCOLL,";
                lcSqlcommand += @"#INTERFACEDBNAME#.LEDGER, ";
                lcSqlcommand += @"#INTERFACEDBNAME#.BANK_HELP, ";
                lcSqlcommand += @"#INTERFACEDBNAME#.MAINGROUP, ";
                lcSqlcommand += @"#INTERFACEDBNAME#.ADM_CLENT_POLICY ";
                lcSqlcommand += @"WHERE INCOMINGCHEQUE.FIRMCD=HCLEARING.FIRMCD ";
                lcSqlcommand += @"AND INCOMINGCHEQUE.FINYEAR=HCLEARING.FINYEAR ";
                lcSqlcommand += @"AND INCOMINGCHEQUE.SRNO=HCLEARING.CHQSRNO ";

                lcSqlcommand += @"AND HCLEARING.FIRMCD=HOCOLL.FIRMCD ";
                lcSqlcommand += @"AND HCLEARING.FINYEAR=HOCOLL.FINYEAR ";
                lcSqlcommand += @"AND HCLEARING.OCSRNO=HOCOLL.SRNO ";
                lcSqlcommand += @"AND HCLEARING.CHQSRNO=INCOMINGCHEQUE.SRNO ";

                // The (+) marks make ADM_CLENT_POLICY an Oracle outer join, so a collection with
                // no matching policy still returns a row, with POLICYNO null.
                lcSqlcommand += @"AND ADM_CLENT_POLICY.FIRMCD(+)=HOCOLL.FIRMCD ";
                lcSqlcommand += @"AND ADM_CLENT_POLICY.FINYEAR(+)=HOCOLL.FINYEAR ";
                lcSqlcommand += @"AND ADM_CLENT_POLICY.POLSRNO(+)=HOCOLL.POLSRNO ";
                lcSqlcommand += @"AND LEDGER.FIRMCD  =HCLEARING.FIRMCD ";
                lcSqlcommand += @"AND LEDGER.FINYEAR  =HCLEARING.FINYEAR ";
                lcSqlcommand += @"AND LEDGER.SRNO  =HCLEARING.ZNACSRNO ";
                lcSqlcommand += @"AND LEDGER.AC='Y' ";
                lcSqlcommand += @"AND BANK_HELP.BANKCODE=INCOMINGCHEQUE.AGBANKCODE ";
                lcSqlcommand += @"AND MAINGROUP.FIRMCD=INCOMINGCHEQUE.FIRMCD ";
                lcSqlcommand += @"AND MAINGROUP.FINYEAR=INCOMINGCHEQUE.FINYEAR ";
                lcSqlcommand += @"AND MAINGROUP.SRNO=LEDGER.MAINSRNO ";

                lcSqlcommand += @"AND INCOMINGCHEQUE.FIRMCD = :FIRMNO ";
                lcSqlcommand += @"AND INCOMINGCHEQUE.FINYEAR = :FINYR ";
                lcSqlcommand += @"AND HOCOLL.CRECTYPE NOT IN('R','U') ";
                lcSqlcommand += @"AND INCOMINGCHEQUE.OBSRETCD IS NULL ";
                lcSqlcommand += @"AND INCOMINGCHEQUE.INSCO='NIA' ";
                lcSqlcommand += @"AND INCOMINGCHEQUE.RECTYPE !='U'  ";
                // A clearing row qualifies in two ways: a plain entry with RVFLAG 'V' and no
                // reverse receipt type, or a reversal with RVFLAG 'R' whose reverse type is R, U
                // or V; both require CRECTYPE C or L.
                lcSqlcommand += @"AND ((HCLEARING.CRECTYPE IN('C','L') ";
                lcSqlcommand += @"AND HCLEARING.RVFLAG='V' ";
                lcSqlcommand += @"AND HCLEARING.REVERSERECEIPTTYPE IS NULL) OR";
                lcSqlcommand += @"(HCLEARING.CRECTYPE IN('C','L') ";
                lcSqlcommand += @"AND HCLEARING.REVERSERECEIPTTYPE IN('R','U','V')	 ";
                lcSqlcommand += @" AND HCLEARING.RVFLAG ='R')) ";
                lcSqlcommand += @"AND TRANSDATE = :TRDATE ";
                lcSqlcommand += @"AND RECEIPTTIME = :RECTIME ";

                // Excludes a cheque when the interface table already holds a row with the same
                // cheque number, firm, year and transaction date that also has an entry in the
                // status table, so cheques already processed for that date are not picked up
                // again.
                lcSqlcommand += @"AND NOT EXISTS (SELECT * FROM  ";
                lcSqlcommand += @"#INTERFACEDBNAME#.#INTERFACETABLENAME#,  ";
                lcSqlcommand += @"#INTERFACEDBNAME#.#INTERFACESTATUSTABLE#  ";
                lcSqlcommand += @"WHERE #INTERFACESTATUSTABLE#.FIRMCD = #INTERFACETABLENAME#.FIRMCD  ";
                lcSqlcommand += @"AND #INTERFACESTATUSTABLE#.FINYEAR = #INTERFACETABLENAME#.FINYEAR  ";
                lcSqlcommand += @"AND #INTERFACESTATUSTABLE#.INTERFACETABLESRNO = #INTERFACETABLENAME#.SRNO ";
                lcSqlcommand += @"AND #INTERFACETABLENAME#.CHEQUENO = INCOMINGCHEQUE.CHEQUENO ";

                lcSqlcommand += @"AND #INTERFACETABLENAME#.FIRMCD = '#FIRMCODE#' ";
                lcSqlcommand += @"AND #INTERFACETABLENAME#.FINYEAR = #FINYEAR# ";
                lcSqlcommand += @"#CONDITION##NEXTCONDITION# ";
                lcSqlcommand += @"AND TRANSDATE = :TRDATE2) ";

                // MAINGROUP.MAINGROUP is grouped on but not selected, so two ledger rows under
                // different main groups give two result rows for the same cheque.
                lcSqlcommand += @"GROUP BY INCOMINGCHEQUE.SRNO ";
                lcSqlcommand += @",DATATYPE ";
                lcSqlcommand += @",INCOMINGCHEQUE.CHEQUENO ";
                lcSqlcommand += @",INCOMINGCHEQUE.CHQDT ";
                lcSqlcommand += @",INCOMINGCHEQUE.CSBANKCODE ";
                lcSqlcommand += @",BANK_HELP.BANKNAME ";
                lcSqlcommand += @",INCOMINGCHEQUE.AGBANKCODE ";
                lcSqlcommand += @",LEDGER.ACNO ";
                lcSqlcommand += @",INCOMINGCHEQUE.POCODE ";
                lcSqlcommand += @",CLIENTNAME ";
                lcSqlcommand += @",ADM_CLENT_POLICY.POLNO ";
                lcSqlcommand += @",TRANSDATE ";
                lcSqlcommand += @",RECEIPTTIME ";
                lcSqlcommand += @",HOCOLL.USRECTYPE ";
                lcSqlcommand += @",INCOMINGCHEQUE.RECTYPE ";
                lcSqlcommand += @",HCLEARING.CLPAY ";
                lcSqlcommand += @",HCLEARING.CNPAY ";
                lcSqlcommand += @",MAINGROUP.MAINGROUP ";

                loTable = new System.Data.DataTable();
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                // BindByName lets TRDATE and TRDATE2 be matched by name rather than by their
                // position in the text.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("FIRMNO", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("FINYR", OracleDbType.Varchar2).Value = loLdcommon.gnFinancialyear.ToString();
                // Dates are sent as text with a two-digit day, the current culture's abbreviated
                // month name and a four-digit year, and TRDATE2 gets the same value as TRDATE.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("TRDATE", OracleDbType.Varchar2).Value = tdTransactiondate.ToString("dd-MMM-yyyy");
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("RECTIME", OracleDbType.Varchar2).Value = tcReceipttime;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("TRDATE2", OracleDbType.Varchar2).Value = tdTransactiondate.ToString("dd-MMM-yyyy");
                loLdcommon.moDataadapter.Fill(loTable);

                loCommand.CommandType = CommandType.Text;
                // The transaction starts only after the read, so it covers the UPDATE alone.
                loTransaction = loLdcommon.gcConn.BeginTransaction();
                loCommand.Transaction = loTransaction;

                ldbankcode = new List<String>();
                ldchequedate = new List<DateTime>();
                ldtransno = new List<String>();
                ldhamt = new List<Double>();
                ldamt = new List<Double>();
                ldsrno = new List<Int32>();
                // With zero rows the loop does not run, the lists stay empty and the UPDATE below
                // is skipped, but the empty transaction is still committed.
                for (int loRow = 0; loRow <= loTable.Rows.Count - 1; loRow++)
                {
                    // The list named for bank codes receives CHEQUENO, and ldtransno receives
                    // ISSNO (the POCODE column); these later bind to CHQNO and REASONCODE.
                    ldbankcode.Add(Convert.ToString(loTable.Rows[loRow]["CHEQUENO"]));
                    ldtransno.Add(Convert.ToString(loTable.Rows[loRow]["ISSNO"]));
                    // ldhamt and ldamt receive the same AMT value for each row.
                    ldhamt.Add(Convert.ToDouble(loTable.Rows[loRow]["AMT"]));
                    ldamt.Add(Convert.ToDouble(loTable.Rows[loRow]["AMT"]));
                    ldchequedate.Add(Convert.ToDateTime(loTable.Rows[loRow]["CHEQUEDATE"]));
                    ldsrno.Add(Convert.ToInt32(loTable.Rows[loRow]["SRNO"]));
                }

                loCommand.CommandType = CommandType.Text;
                loCommand.CommandText = lcSqlcommand;
                loCommand.BindByName = true;

                // These parameters are created once and given whole arrays below, so a single
                // execution covers every fetched row.
                p0 = new OracleParameter("CHQDT", OracleDbType.Date, ParameterDirection.Input);
                p1 = new OracleParameter("CHQNO", OracleDbType.Char, ParameterDirection.Input);
                p2 = new OracleParameter("REASONCODE", OracleDbType.Char, ParameterDirection.Input);
                p4 = new OracleParameter("HAMT", OracleDbType.Double, ParameterDirection.Input);
                p5 = new OracleParameter("AMOUNT", OracleDbType.Double, ParameterDirection.Input);
                p6 = new OracleParameter("SRNO", OracleDbType.NChar, ParameterDirection.Input);


                // The guard skips the UPDATE when no rows were fetched.
                if (ldbankcode.Count> 0)
                {
                    // Only interface rows with no status-table entry are updated, so rows already
                    // marked as processed keep their PREDEFINEDISSCODE.
                    lcSqlcommand = @"UPDATE #INTERFACEDBNAME#.#INTERFACETABLENAME# ";
                    lcSqlcommand += @" SET #INTERFACETABLENAME#.PREDEFINEDISSCODE = :REASONCODE";
                    lcSqlcommand += @" WHERE #INTERFACETABLENAME#.NCCHQDT = :CHQDT";
                    lcSqlcommand += @" AND #INTERFACETABLENAME#.CHEQUENO=:CHQNO ";

                    lcSqlcommand += @" AND #INTERFACETABLENAME#.FIRMCD = :FIRMNO ";
                    lcSqlcommand += @" AND #INTERFACETABLENAME#.FINYEAR = :FINYR ";
                    lcSqlcommand += @" AND NOT EXISTS (SELECT * FROM  ";
                    lcSqlcommand += @" #INTERFACEDBNAME#.#INTERFACESTATUSTABLE#  ";
                    lcSqlcommand += @" WHERE #INTERFACESTATUSTABLE#.FIRMCD = #INTERFACETABLENAME#.FIRMCD  ";
                    lcSqlcommand += @" AND #INTERFACESTATUSTABLE#.FINYEAR = #INTERFACETABLENAME#.FINYEAR  ";
                    lcSqlcommand += @" AND #INTERFACESTATUSTABLE#.INTERFACETABLESRNO = #INTERFACETABLENAME#.SRNO) ";

                    // Firm number and year are repeated into arrays of the same length because
                    // with array binding each bound parameter needs one value per row; three
                    // cheques give three copies of each.
                    string[] lcFirmnumbers = new string[ldbankcode.Count];
                    string[] lcFinancialyears = new string[ldbankcode.Count];
                    for (int lnIndex = 0; lnIndex < ldbankcode.Count; lnIndex++)
                    {
                        lcFirmnumbers[lnIndex] = loLdcommon.gcFirmnumber;
                        lcFinancialyears[lnIndex] = loLdcommon.gnFinancialyear.ToString();
                    }

                    loCommand.CommandText = lcSqlcommand;
                    // ArrayBindCount tells the provider how many rows the arrays hold; for three
                    // fetched cheques the UPDATE runs three times in one round trip, row i taking
                    // element i of each array.
                    loCommand.ArrayBindCount = ldbankcode.Count;
                    // Clearing removes anything left on the reused command before the new
                    // parameter set is added.
                    loCommand.Parameters.Clear();

                    p0.Value = ldchequedate.ToArray();
                    p1.Value = ldbankcode.ToArray();
                    p2.Value = ldtransno.ToArray();
                    p4.Value = ldhamt.ToArray();
                    p5.Value = ldamt.ToArray();
                    p6.Value = ldsrno.ToArray();

                    loCommand.Parameters.Add(p0);
                    loCommand.Parameters.Add(p1);
                    loCommand.Parameters.Add(p2);
                    loCommand.Parameters.Add(p4);
                    loCommand.Parameters.Add(p5);
                    loCommand.Parameters.Add(p6);
                    loCommand.Parameters.Add("FIRMNO", OracleDbType.Varchar2, lcFirmnumbers, ParameterDirection.Input);
                    loCommand.Parameters.Add("FINYR", OracleDbType.Varchar2, lcFinancialyears, ParameterDirection.Input);

                    // The affected-row count is not checked, so a cheque with no matching
                    // interface row passes silently.
                    loCommand.ExecuteNonQuery();
                }

                // Commit happens on the success path; the catch block has no rollback call, and
                // the connection is disposed in the finally block.
                loTransaction.Commit();

                // Closing before disposing the transaction and command matches the cleanup order
                // used throughout this method; the finally block then disposes the connection
                // itself.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loTransaction != null)
                {
                    loTransaction.Dispose();
                    loTransaction = null;
                }
                if (loCommand != null)
                {
                    if (loCommand.Parameters != null) { loCommand.Parameters.Clear(); }
                    loCommand.Dispose();
                    loCommand = null;
                }
                if (loTable != null)
                {
                    if (loTable.Rows != null) { loTable.Rows.Clear(); }
                    loTable.Dispose();
                    loTable = null;
                }

                if(ldbankcode != null){ldbankcode.Clear();}
                if(ldchequedate != null){ldchequedate.Clear();}
                if(ldtransno != null){ldtransno.Clear();}
                if(ldhamt != null){ldhamt.Clear();}
                if(ldamt != null){ldamt.Clear();}
                if(ldsrno != null){ldsrno.Clear();}

                if(p0 != null){p0.Dispose();}
                if(p1 != null){p1.Dispose();}
                if(p2 != null){p2.Dispose();}
                if(p4 != null){p4.Dispose();}
                if(p5 != null){p5.Dispose();}
                if(p6 != null){p6.Dispose();}

                ldbankcode = null;
                ldchequedate = null;
                ldtransno = null;
                ldhamt = null;
                ldamt = null;
                ldsrno = null;

                p0 = null;
                p1 = null;
                p2 = null;
                p4 = null;
                p5 = null;
                p6 = null;

                // Empty string is the success signal to the caller.
                return String.Empty;
            }
            catch (Exception loEx)
            {
                string tcLineno = String.Empty;

                // The text after the first "line" in the stack trace is appended to the message as
                // a position hint; if no "line" appears, the hint stays empty.
                if (Regex.IsMatch(loEx.StackTrace, "line"))
                {
                    if (Regex.Match(loEx.StackTrace, "line").Index > 0)
                    {
                        tcLineno = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf("line", 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "Error: " + loEx.Message + Environment.NewLine + "Method: " + MethodBase.GetCurrentMethod().Name + ", " + tcLineno;
                // lcSqlcommand holds the last statement built, the SELECT or the UPDATE, so the
                // log shows which step was running when the exception occurred.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, " ", lcSqlcommand);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Null is the failure signal, and gcErrormessage now holds the exception text and
                // the method name.
                return null;
            }
            finally
            {
                // The adapter stored on the shared object is disposed and cleared on every path,
                // so later users of loLdcommon must not rely on moDataadapter.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                    loLdcommon.moDataadapter = null;
                }
                // Disposing and nulling gcConn here means the shared object has no connection
                // after any call that entered the try block, including the early returns.
                if (loLdcommon.gcConn != null)
                {
                    loLdcommon.gcConn.Dispose();
                    loLdcommon.gcConn = null;
                }
            }
        }
    }
}
