/*
 * Builds a three-table report DataSet from the Oracle connection held on the shared loLdcommon
 * object. It runs three SQL statements built from StringTable fragments, joined with the date
 * range, financial year, group code and branch filter clauses. The method first checks the
 * connection, the process bitness and the firm filter, then derives the branch clauses and runs
 * the first query. The branchcheck value from that first query is both a gate and part of the text
 * of the second and third queries. Failures set gcErrormessage and return null instead of
 * throwing, and the finally block always disposes and clears both moDataadapter and gcConn on
 * loLdcommon.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Text.RegularExpressions;
using Business;
using Resources;

/// <summary>
/// Holds no state of its own; every value the queries need comes in through parameters or the
/// ldclasslibrary object.
/// </summary>
public class LedgerReportService : BllDisposable
{
    public LedgerReportService()
    {}
    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; a null value converts to an empty string, giving an empty literal.
    /// </summary>
    private static string EscapeLiteral(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    /// <summary>
    /// Returns a DataSet whose tables are named Table1, Table2 and Table3 in query order, or null
    /// with gcErrormessage set; in both cases loLdcommon.gcConn is disposed and set to null before
    /// the caller regains control.
    /// </summary>
    public DataSet getJournalacctbifur(DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcDbfalias, string tcMainstring, string tcSubstring, string tcFirmfilter, ldclasslibrary loLdcommon, string tcGroupcode)
    {
        // Declared outside the try so the catch block can log the statement that was being built
        // or run when the failure happened.
        string lcSqlstring = string.Empty;

        try
        {
            DataTable loCtabledatamain;
            DataTable loCtabledatasales;
            DataTable loCtabledatacostofsales;
            string lcMainstringfinal;
            string lcSubstringfinal;
            string lcCompunfirmnumber;
            string lhBranchhofirm;
            // A null group code stays null, and C# string concatenation then adds nothing to the
            // queries; any other value has its quotes doubled.
            string lcGroupcode = tcGroupcode == null ? tcGroupcode : tcGroupcode.Replace("'", "''");

            // The connection must already be open; even this early return passes through the
            // finally block, which disposes gcConn.
            if (!(loLdcommon.gcConn.State == ConnectionState.Open))
            {
                loLdcommon.gcErrormessage = "Invalid parameters.";
                return null;
            }


            // On a 64-bit operating system only a 64-bit process may continue; on a 32-bit system
            // the check is skipped.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "This method requires the 64 Bit version of the clientlibrary";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return null;
                }
            }

            // The value 1 requires a non-empty tcFirmfilter, and the filter clauses built below
            // use tcFirmfilter for every value other than 0.
            if (tnIgnorefirmnumber == 1)
            {
                if (string.IsNullOrEmpty(tcFirmfilter))
                {
                    loLdcommon.gcErrormessage = "Invalid Firmfilter";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return null;
                }
            }

            // Stays empty unless the branch id starts with "H" and is not "HO00", in which case it
            // becomes a condition on xbranchcode.
            lhBranchhofirm = "";
            if (loLdcommon.gcBranchid != null)
            {
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO00")
                    {
                        // Builds a parenthesised OR list from gaSubbranchho and stops at the first
                        // blank entry. For {"B1","B2",""} the first pass appends B1 and " or", and
                        // the second appends B2 and ")", giving "( xbranchcode= 'B1' or
                        // xbranchcode= 'B2')".
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnI = 0;
                            lhBranchhofirm = "(";
                            for (lnI = 0; lnI <= loLdcommon.gaSubbranchho.Length - 1; lnI++)
                            {
                                lhBranchhofirm = lhBranchhofirm + " xbranchcode= '" + EscapeLiteral(loLdcommon.gaSubbranchho[lnI]) + "'";
                                // True while a next element exists; the next element's content
                                // then decides between joining with " or" and closing the list
                                // early.
                                if ((lnI + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                {
                                    if (!(loLdcommon.gaSubbranchho[lnI + 1].Trim() == string.Empty))
                                    {
                                        lhBranchhofirm = lhBranchhofirm + " or";
                                    }
                                    else
                                    {
                                        lhBranchhofirm = lhBranchhofirm + ")";
                                        break;
                                    }
                                }
                                else
                                {
                                    // Reached on the final element, so a list with no blank
                                    // entries is closed after its last code.
                                    lhBranchhofirm = lhBranchhofirm + ")";
                                }
                            }
                        }
                        else
                        {
                            // Without sub-branches, the condition is a single equality on
                            // gcBranchcode.
                            lhBranchhofirm = " xbranchcode = '" + EscapeLiteral(loLdcommon.gcBranchcode) + "'";
                        }
                    }
                }
            }


            // Two forms of the same firm condition: one on xbranchcode and one on L.branchcode.
            // With 0 each is an exact match on gcFirmnumber; otherwise each tests whether the
            // branch code occurs inside tcFirmfilter, e.g. filter "B1,B2" gives "
            // CHARINDEX(xbranchcode, 'B1,B2') > 0 ".
            lcCompunfirmnumber = (tnIgnorefirmnumber == 0) ? " xbranchcode = '" + EscapeLiteral(loLdcommon.gcFirmnumber) + "'" : " CHARINDEX(xbranchcode, '" + tcFirmfilter.Replace("'", "''") + "') > 0 ";
            lcMainstringfinal = (tnIgnorefirmnumber == 0) ? " L.branchcode = '" + EscapeLiteral(loLdcommon.gcFirmnumber) + "'" : " CHARINDEX(L.branchcode, '" + tcFirmfilter.Replace("'", "''") + "') > 0 ";



            // First statement: both dates are formatted with the pattern read from entry 435, and
            // the financial year, group code and both branch clauses are placed between fixed
            // fragments, with the L.branchcode condition last.
            lcSqlstring = string.Empty;
            lcSqlstring += StringTable.ReadString(1718969);
            lcSqlstring += StringTable.ReadString(563394);
            lcSqlstring += StringTable.ReadString(1719012);
            lcSqlstring += StringTable.ReadString(1719099);
            lcSqlstring += StringTable.ReadString(1719220) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1719309);
            lcSqlstring += StringTable.ReadString(1719352) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468);
            lcSqlstring += StringTable.ReadString(1719441);
            lcSqlstring += StringTable.ReadString(1719564);
            lcSqlstring += StringTable.ReadString(1719679);
            lcSqlstring += StringTable.ReadString(1719819);
            lcSqlstring += StringTable.ReadString(1719940);
            lcSqlstring += StringTable.ReadString(1720057) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(365262);
            lcSqlstring += StringTable.ReadString(1720146) + lcGroupcode + StringTable.ReadString(375) + lhBranchhofirm + lcCompunfirmnumber;
            lcSqlstring += StringTable.ReadString(1720221);
            lcSqlstring += StringTable.ReadString(1720240);
            lcSqlstring += StringTable.ReadString(563394);
            lcSqlstring += StringTable.ReadString(1720283);
            lcSqlstring += StringTable.ReadString(1720380);
            lcSqlstring += StringTable.ReadString(1720522) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1719309);
            lcSqlstring += StringTable.ReadString(1720595) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468);
            lcSqlstring += StringTable.ReadString(1720668);
            lcSqlstring += StringTable.ReadString(1720777);
            lcSqlstring += StringTable.ReadString(1720900);
            lcSqlstring += StringTable.ReadString(1721007) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(365262);
            lcSqlstring += StringTable.ReadString(1721080) + lhBranchhofirm + lcCompunfirmnumber;
            lcSqlstring += StringTable.ReadString(558861);
            lcSqlstring += StringTable.ReadString(1360918);
            lcSqlstring += StringTable.ReadString(1721171);
            lcSqlstring += StringTable.ReadString(1721270);
            lcSqlstring += StringTable.ReadString(1721351);
            lcSqlstring += StringTable.ReadString(1721493);
            lcSqlstring += StringTable.ReadString(1721586) + lcGroupcode + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(1721653) + lcMainstringfinal;

            // FIRST TABLE
            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
            // The adapter is kept on loLdcommon so the finally block can dispose the last one
            // created.
            loCtabledatamain = new DataTable();
            int ln2 = loLdcommon.moDataadapter.Fill(loCtabledatamain);


            // Only the first row is read. A null or blank branchcheck rejects the request, and a
            // result with no rows throws here, which the catch turns into a null return with a
            // logged message.
            if (string.IsNullOrEmpty(Convert.ToString(loCtabledatamain.Rows[0]["branchcheck"]).Trim()))
            {
                loLdcommon.gcErrormessage = "Invalid Branch for this company";

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (!(loCtabledatamain == null))
                {
                    loCtabledatamain.Dispose();
                    loCtabledatamain = null;
                }

                return null;
            }

            // Named so callers can find each table by name in the returned DataSet.
            loCtabledatamain.TableName = "Table1";


            // Carries the first query's result into the second and third statements, so those two
            // cannot be built before the first query has run.
            lcSubstringfinal = Convert.ToString(loCtabledatamain.Rows[0]["branchcheck"]) + StringTable.ReadString(39421);

            // SECOND TABLE
            loCtabledatasales = new DataTable();
            // Second statement: it opens like the first but appends fragment 582912 after the
            // group code, and it places the firm clause before the branch clause, each wrapped in
            // fragment 5646.
            lcSqlstring = string.Empty;
            lcSqlstring += StringTable.ReadString(1721921);
            lcSqlstring += StringTable.ReadString(563394);
            lcSqlstring += StringTable.ReadString(1721962);
            lcSqlstring += StringTable.ReadString(1720283);
            lcSqlstring += StringTable.ReadString(1719099);
            lcSqlstring += StringTable.ReadString(1719220) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1719309);
            lcSqlstring += StringTable.ReadString(1719352) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468);
            lcSqlstring += StringTable.ReadString(1719441);
            lcSqlstring += StringTable.ReadString(1719564);
            lcSqlstring += StringTable.ReadString(1719679);
            lcSqlstring += StringTable.ReadString(1719819);
            lcSqlstring += StringTable.ReadString(1719940);
            lcSqlstring += StringTable.ReadString(1720057) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(365262);
            lcSqlstring += StringTable.ReadString(1720146) + lcGroupcode + StringTable.ReadString(582912);
            lcSqlstring += StringTable.ReadString(1722051);
            lcSqlstring += StringTable.ReadString(1720221);
            lcSqlstring += StringTable.ReadString(1722152);
            lcSqlstring += StringTable.ReadString(1722189);
            lcSqlstring += StringTable.ReadString(1722220);
            lcSqlstring += StringTable.ReadString(1722335);
            lcSqlstring += StringTable.ReadString(1722460);
            lcSqlstring += StringTable.ReadString(1722626);
            lcSqlstring += StringTable.ReadString(1722770);
            lcSqlstring += StringTable.ReadString(1722914);
            lcSqlstring += StringTable.ReadString(1723054);
            lcSqlstring += StringTable.ReadString(1723192);
            lcSqlstring += StringTable.ReadString(1723322);
            lcSqlstring += StringTable.ReadString(1723476) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
            lcSqlstring += StringTable.ReadString(1723587) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
            lcSqlstring += StringTable.ReadString(1723698) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
            lcSqlstring += StringTable.ReadString(5646) + lcCompunfirmnumber + lhBranchhofirm + StringTable.ReadString(5646);
            lcSqlstring += StringTable.ReadString(1723809);
            lcSqlstring += StringTable.ReadString(1723860);
            lcSqlstring += StringTable.ReadString(1723941);
            lcSqlstring += StringTable.ReadString(1724028);
            lcSqlstring += StringTable.ReadString(1724127);
            // lcSubstringfinal is embedded here, so the text of this statement varies with the
            // branchcheck value.
            lcSqlstring += StringTable.ReadString(1724240) + lcSubstringfinal + StringTable.ReadString(1724307);
            lcSqlstring += StringTable.ReadString(1724316);
            lcSqlstring += StringTable.ReadString(1724415);
            lcSqlstring += StringTable.ReadString(1724460);
            lcSqlstring += StringTable.ReadString(1724525);
            lcSqlstring += StringTable.ReadString(1724608);

            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
            int ln3 = loLdcommon.moDataadapter.Fill(loCtabledatasales);
            // This message stays set when the method goes on to return the DataSet, so a non-empty
            // gcErrormessage alone does not mean the call failed.
            loLdcommon.gcErrormessage = "Failed at " + loCtabledatamain.Rows.Count.ToString();



            // Closing here does not stop the third query, because DataAdapter.Fill opens a closed
            // connection itself and closes it again afterwards.
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }

            loCtabledatasales.TableName = "Table2";


            // THIRD TABLE
            loCtabledatacostofsales = new DataTable();
            // Third statement: mostly the first statement's fragments in a slightly different
            // order, with lcSubstringfinal added before the L.branchcode condition and two
            // fragments appended at the end.
            lcSqlstring = string.Empty;
            lcSqlstring += StringTable.ReadString(1718969);
            lcSqlstring += StringTable.ReadString(563394);
            lcSqlstring += StringTable.ReadString(1719012);
            lcSqlstring += StringTable.ReadString(1719099);
            lcSqlstring += StringTable.ReadString(1719220) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1719309);
            lcSqlstring += StringTable.ReadString(1719352) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468);
            lcSqlstring += StringTable.ReadString(1719441);
            lcSqlstring += StringTable.ReadString(1719564);
            lcSqlstring += StringTable.ReadString(1719679);
            lcSqlstring += StringTable.ReadString(1720057) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(365262);
            lcSqlstring += StringTable.ReadString(1719819);
            lcSqlstring += StringTable.ReadString(1719940);
            lcSqlstring += StringTable.ReadString(1720146) + lcGroupcode + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(1720221);
            lcSqlstring += StringTable.ReadString(1720240);
            lcSqlstring += StringTable.ReadString(563394);
            lcSqlstring += StringTable.ReadString(1724760);
            lcSqlstring += StringTable.ReadString(1720380);
            lcSqlstring += StringTable.ReadString(1720522) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1719309);
            lcSqlstring += StringTable.ReadString(1720595) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468);
            lcSqlstring += StringTable.ReadString(1720777);
            lcSqlstring += StringTable.ReadString(1721007) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(365262);
            lcSqlstring += StringTable.ReadString(1720668);
            lcSqlstring += StringTable.ReadString(1720900);
            lcSqlstring += StringTable.ReadString(1721080) + lhBranchhofirm + lcCompunfirmnumber;
            lcSqlstring += StringTable.ReadString(558861);
            lcSqlstring += StringTable.ReadString(1360918);
            lcSqlstring += StringTable.ReadString(1724861);
            lcSqlstring += StringTable.ReadString(1721493);
            lcSqlstring += StringTable.ReadString(1721586) + lcGroupcode + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(1724954) + lcSubstringfinal + StringTable.ReadString(5720);
            lcSqlstring += StringTable.ReadString(1721653) + lcMainstringfinal;
            lcSqlstring += StringTable.ReadString(307838);
            lcSqlstring += StringTable.ReadString(307946);
            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
            int ln4 = loLdcommon.moDataadapter.Fill(loCtabledatacostofsales);
            loCtabledatacostofsales.TableName = "Table3";


            // Tables are added in query order, so index 0, 1 and 2 match Table1, Table2 and
            // Table3.
            DataSet loCtabledataset = new DataSet();
            loCtabledataset.Tables.Add(loCtabledatamain);
            loCtabledataset.Tables.Add(loCtabledatasales);
            loCtabledataset.Tables.Add(loCtabledatacostofsales);

            // Harmless if Fill has already closed the connection; the close is skipped when the
            // state is not Open.
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }

            lcSqlstring = null; // make it null

            return loCtabledataset;
        }
        //###################################################################
        // EXCEPTION
        //###################################################################
        catch (Exception loEx)
        {
            int lnline = 0;
            if (Regex.IsMatch(loEx.StackTrace, "Line"))
            {
                // Requires the match to sit after the start of the trace, not at position 0.
                if (Regex.Match(loEx.StackTrace, "Line").Index > 0)
                {
                    // Parses the digits that start six characters after the first "Line" in the
                    // stack trace. For "Line: 57" this yields 57; Math.Min keeps the start inside
                    // the string, and lnline stays 0 when no digits follow.
                    int.TryParse(Regex.Match(loEx.StackTrace.Substring(Math.Min(loEx.StackTrace.IndexOf("Line", 0) + 6, loEx.StackTrace.Length)), @"^\d+").Value, out lnline);
                }
            }
            // Replaces any earlier message, including the "Failed at" row-count text, with the
            // exception message, the method name and the parsed line.
            loLdcommon.gcErrormessage = "Failed at------------------- >> " + loEx.Message + Environment.NewLine + "Method ------------------- > " + System.Reflection.MethodBase.GetCurrentMethod().Name + " at line ------------------- > " + lnline.ToString();

            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }

            // Logs the stack trace and message together with the firm number, the user id joined
            // to the login IP address, and the SQL text held at the time of failure.
            loLdcommon.WriteToErrorLog(StringTable.ReadString(1725048), loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstring);
            return null;
        }
        //################################
        // FINALLY
        //################################
        finally 
        {
            // Runs after every return path, including the early validation returns, so the adapter
            // and connection on loLdcommon are always released.
            if (loLdcommon.moDataadapter != null)
            {
                loLdcommon.moDataadapter.Dispose();
            }
            loLdcommon.moDataadapter = null;
            if (loLdcommon.gcConn != null)
            {
                loLdcommon.gcConn.Dispose();
            }
            // The caller must assign a new open connection to gcConn before calling again, since
            // the open-state check at the top reads it.
            loLdcommon.gcConn = null; 
        }
    }

}
