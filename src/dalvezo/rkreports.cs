/*
 * Builds and runs Oracle report queries for a dealer and client dashboard, and returns the rows as
 * DataTables or a DataSet. Each query method opens its own OracleConnection from a data source,
 * user and password passed in. It then builds the SQL text piece by piece in lcSqlstrdebug and
 * fills the result through an OracleDataAdapter kept on the caller's loLdcommon object. Extra
 * filter text from loLdcommon.Loginoperatorfilter is spliced into that SQL. Row counts and error
 * text reach the caller through loLdcommon.gcErrormessage, because failures are caught and never
 * rethrown. Each query method's finally block closes and disposes its own connection,
 * loLdcommon.gcConn and loLdcommon.moDataadapter, and leaves the last two null.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using Business;
using System.Security.AccessControl;
using System.Data.Common;



namespace dalvezo
{
    /// <summary>
    /// Has no fields of its own, and each query method works only on its arguments. Any state
    /// shared between calls lives on the loLdcommon instance that is passed in: its adapter, its
    /// gcConn and its message text.
    /// </summary>
    public class rkreports : Business.BllDisposable
    {
        public rkreports()
        {
        }
       
        /// <summary>
        /// Returns one row per client and segment for the capital dashboard after recomputing three
        /// net columns in memory, keeping only rows where all three are nonzero. It returns null
        /// when the query finds no rows, and an empty table with columns but no rows when rows
        /// exist but none pass. When anything throws, it returns the table as filled so far.
        /// loLdcommon.gcConn must be non-null on entry, because finally reads its State.
        /// </summary>
        public System.Data.DataTable RkCapitalDashboard(bool tbOnlyTradedClient, String tcSpanpassword, String tcRkuser, String tcRkpassword, String tcRkdatastring, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside try so that the catch block can pass whatever SQL had been built to
            // the error log.
            string lcSqlstrdebug = String.Empty;
            // Stays empty if the failure happens before Fill, and that empty table is what the
            // catch path returns.
            System.Data.DataTable lodt = new System.Data.DataTable();
            // Created empty before try so that finally can read State and call Dispose even when
            // building or opening the real connection below throws.
            OracleConnection lcRkConn = new OracleConnection();
            try
            {
                // The connection string holds only the Data Source, user id and password keys
                // taken from the three arguments, so pooling and timeouts keep the provider's
                // defaults.
                lcRkConn = new OracleConnection("Data Source=" + tcRkdatastring + ";" + "user id=" + tcRkuser + ";" + "password=" + tcRkpassword);
                lcRkConn.Open();
                lcSqlstrdebug = "";
                lcSqlstrdebug += "SELECT ";
                lcSqlstrdebug += "A.CLIENT_ID AS MR_CODE, A.SEGMENT, ";
                // BRANCH is the branch code on the client's balance row B. SUB_BROKER is the name
                // found by looking that branch code up as a client id in BROKER_CLIENT through
                // join E. RM_NAME comes through the remisier chain C, D and F.
                lcSqlstrdebug += "A.COL AS COMPANY_NAME, B.BRANCH_CODE AS BRANCH, E.CLIENT_NAME AS SUB_BROKER, F.CLIENT_NAME AS RM_NAME, ";
                // ACTIVE_DATE: when the client-master row has no CLOSE_DATE, this is the first
                // non-null of ACTIVATE_DATE, MAPIN_DATE and the literal '01-JAN-1901'; when it has
                // one, it is G.akad. A client with only MAPIN_DATE set gets MAPIN_DATE, and one
                // with neither date gets the literal.
                lcSqlstrdebug += "DECODE(G.CLOSE_DATE, NULL, COALESCE(ACTIVATE_DATE,MAPIN_DATE,'01-JAN-1901'), G.akad) AS ACTIVE_DATE,G.STATUS, G.CLOSE_DATE, ";
                lcSqlstrdebug += "B.A2_AMT_LEDGER_BALANCE AS LEDGER_BALANCE, B.A2_AMT_COLLATERAL_VALUE, ";
                lcSqlstrdebug += "B.A2_AMT_SPAN_MARGIN_PRINT AS TOT_SPAN_MARGIN, ";
                lcSqlstrdebug += "B.A2_AMT_EXPOSURE_MARGIN_PRINT AS TOT_EXPOSURE_MARGIN, ";
                lcSqlstrdebug += "B.A2_AMT_TOTAL_MARGIN_REQD_PRINT AS TOT_MARGIN_REQ, B.A2_MTM_PNL_BSE_CAPS AS MTM_BSE_CASH, B.A2_MTM_PNL_NSE_CAPS AS MTM_NSE_CASH, ";
                // CLI_NET_AMT as the SQL first computes it: with dealer_exposure_margin 20,000 and
                // total margin required 50,000, it is 30,000. When dealer_exposure_margin is zero,
                // negative or NULL (no H row), the test is not true and the net collateral
                // available is used instead.
                lcSqlstrdebug += "(case when dealer_exposure_margin >0 then a2_amt_total_margin_reqd_print-dealer_exposure_margin else B.A2_AMT_NET_COLLATERAL_AVBL end) AS CLI_NET_AMT ";
                lcSqlstrdebug += "FROM ";          
                lcSqlstrdebug += "( ";
                // First member of the union: each open client (CLOSE_DATE IS NULL) from
                // BROKER_CLIENT, tagged 'CAPS'. The id 'SSS' is left out, and TRIM means padded
                // forms such as 'SSS ' are left out too.
                lcSqlstrdebug += "SELECT DISTINCT CLIENT_ID, TO_DATE(CREATE_DATE) AS CREATE_DATE,'CAPS' AS SEGMENT FROM RKNET8.BROKER_CLIENT WHERE CLOSE_DATE IS NULL AND TRIM(CLIENT_ID) <> 'SSS'           ";
                // UNION ALL keeps duplicates. A client with an open account and positions
                // therefore gets one row per segment tag, and one per trade date within a position
                // segment.
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'FUTPOS' AS SEGMENT FROM ( ";
                // BALQTY nets each client's quantity per trade date: TRADE_TYPE '1' adds and any
                // other value subtracts, so buying 100 and selling 40 gives 60.
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                // INSTRUMENT_GROUP '2' feeds the 'FUTPOS' tag. The next two branches repeat the
                // same netting for group '3' ('CURRPOS') and group '1' ('OPTPOS'), each skipping
                // the id 'SSS' and SETTLEMENT_FLAG 'E'.
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '2' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' "; 
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'CURRPOS' AS SEGMENT FROM ( ";
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '3' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'OPTPOS' AS SEGMENT FROM ( ";
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '1' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += ") A ";
                // LEFT OUTER joins keep every client from A even when a lookup finds no match. B
                // is limited to SEGMENT_INDICATOR '1', ACCOUNT_CURRENCY '1' and RECORD_TYPE '10'.
                // Should several B rows match one client, that client's row repeats once per
                // match.
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.NET_ACCOUNT_CURRENCY B ON (A.CLIENT_ID = B.CLIENT_ID AND B.SEGMENT_INDICATOR = '1' AND B.ACCOUNT_CURRENCY = '1' AND B.RECORD_TYPE = '10')  ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.BROKER_CLIENT E ON (B.BRANCH_CODE = E.CLIENT_ID)  ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.CLIENT_BROKER_RELATION C ON (A.CLIENT_ID=C.CLIENT_ID) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.REMISIER_BRANCH_RELATION D ON (C.REMISIER_CODE=D.REMISIER_CODE) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.REMISIER F ON (D.REMISIER_CODE = F.REMISIER_CODE) ";
                // Only the client-master row with SHARE_CODE 'A01' is joined; it supplies
                // ACTIVE_DATE, STATUS and CLOSE_DATE.
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.CLIENT_MASTER G ON (A.CLIENT_ID = G.TRADING_ID AND G.SHARE_CODE = 'A01') ";
                // NET_DEALER_POSITION has no schema prefix, so it resolves in the connecting
                // user's schema or through a synonym visible to that user. It supplies
                // dealer_exposure_margin for CLI_NET_AMT.
                lcSqlstrdebug += "LEFT OUTER JOIN NET_DEALER_POSITION H ON (A.CLIENT_ID=H.CLIENT_ID) ";
                // The text returned by Loginoperatorfilter is spliced in as it stands after the
                // joins, ahead of the optional traded-client clause and ORDER BY.
                lcSqlstrdebug += loLdcommon.Loginoperatorfilter("Y", "", 2, true);
                // The appended clause begins with AND, so it only forms valid SQL when the
                // Loginoperatorfilter text has already opened a WHERE condition. It restricts the
                // result to client ids listed in RKNET.TB_CLIENT_TRADED_LAST_7_DAYS.
                if (tbOnlyTradedClient)
                {
                    lcSqlstrdebug += "AND A.CLIENT_ID IN (SELECT CLIENT_ID FROM RKNET.TB_CLIENT_TRADED_LAST_7_DAYS)  ";
                }
                lcSqlstrdebug += "ORDER BY A.CLIENT_ID ";
                // The adapter is stored on loLdcommon rather than kept local; that is how finally
                // reaches it to dispose it. Any adapter already held there is replaced.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                // lcRkConn is already open, so Fill uses it as it is and leaves it open afterwards
                // for finally to close.
                int liReccnt = loLdcommon.moDataadapter.Fill(lodt);
                if (lodt.Rows.Count > 0)
                {
                    // Setting Expression turns a column into a computed column, evaluated for each
                    // row from the named columns. These three values are therefore recalculated in
                    // memory and no longer come from Oracle. Every name used in an expression must
                    // exist as a column in lodt.
                    lodt.Columns["CLI_NET_AMT"].Expression = "TOT_MARGIN_REQ-DEALER_EXPOSURE";
                    // MTM_NET adds the four named MTM columns, so values of 100, -30, 0 and 20
                    // give 90.
                    lodt.Columns["MTM_NET"].Expression = "MTM_BSE_CASH+MTM_BSE_DERIVATIVE+MTM_NSE_CASH+MTM_NSE_DERIVATIVE";
                    // CLI_NET_SPAN_MARGIN is derived from the recomputed CLI_NET_AMT: with
                    // CLI_NET_AMT 30,000, SPAN_NET_OPTION_PREMIUM 5,000 and DEALER_SPAN 10,000, it
                    // is 15,000.
                    lodt.Columns["CLI_NET_SPAN_MARGIN"].Expression = "CLI_NET_AMT-SPAN_NET_OPTION_PREMIUM-DEALER_SPAN";
                    // Select keeps only rows where all three derived values are nonzero and sorts
                    // them by MR_CODE. A row where any one of them is 0 is dropped.
                    System.Data.DataRow[] filterrows = lodt.Select("CLI_NET_AMT <> 0 AND MTM_NET <> 0 AND CLI_NET_SPAN_MARGIN <> 0", "MR_CODE");
                    // Reports the count before the filter above, so the message can show more rows
                    // than the method returns.
                    loLdcommon.gcErrormessage = "No. of result found = " + lodt.Rows.Count.ToString();
                    // CopyToDataTable throws InvalidOperationException on an empty set of rows.
                    // The empty case therefore returns Clone instead, which has the same columns
                    // and no rows.
                    if (filterrows.Length == 0)
                    {
                        return lodt.Clone();
                    }
                    // Copies the kept rows, in MR_CODE order, into a new table with lodt's
                    // columns.
                    return filterrows.CopyToDataTable();
                }
                else
                {
                    // No rows gives null rather than an empty table, unlike the exception path
                    // below, which returns lodt.
                    loLdcommon.gcErrormessage = "Sorry! No Result Found.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        // finally repeats this close, and its State check turns the second attempt
                        // into a no-op.
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }           
            catch (Exception exp)
            {
                // Holds the location fragment for the message, and stays empty when the stack
                // trace yields none.
                String MyErrString = string.Empty;
                {
                    // Takes the part of the stack trace that starts after the first ":line ", to
                    // show where the failure happened. The trace is left out when
                    // "line" is not found or stands at position 0.
                    if (Regex.IsMatch(exp.StackTrace, "line")) 
                    {
                        if (Regex.Match(exp.StackTrace, "line").Index > 0)
                        {
                            MyErrString = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6));
                        }
                    }
                }
                // Overwrites gcErrormessage with the exception message, the method name found
                // through reflection and the location fragment. Since the method still returns
                // normally, this text is how the caller learns of the failure.
                loLdcommon.gcErrormessage = "There is  a Problem While Getting Data From MVC.  ERROR:"
                    + exp.Message + Environment.NewLine + "Base Error In Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + MyErrString;
                // Passes along the SQL text built up to the point of failure. A failure inside
                // Fill logs the whole query, while one during building logs a partial query.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exp.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT_ID", lcSqlstrdebug);
                // Returns lodt, which is empty or partly filled, rather than null. The return
                // value alone therefore does not tell a failure apart from a successful but small
                // result.
                return lodt;
            }
            finally
            {
                // This method never uses gcConn, yet here it is closed, disposed and set to null.
                // It must be non-null on entry, and any later call through the same loLdcommon
                // needs a new gcConn assigned first.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (lcRkConn.State == System.Data.ConnectionState.Open)
                {
                    lcRkConn.Close();
                }
                // Disposes and clears the shared adapter, so loLdcommon does not keep an adapter
                // bound to the connection disposed below.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
                // If the constructor call inside try threw, this disposes the placeholder made
                // before try. If Open threw, it disposes the real connection.
                lcRkConn.Dispose();
            }

        }
        /// <summary>
        /// Returns, per client, sums of signed VWAP rates for trades stamped since midnight today.
        /// It returns null when there are none, and the table as filled so far when anything
        /// throws. It shares RkCapitalDashboard's connection handling, error reporting and gcConn
        /// precondition.
        /// </summary>
        public System.Data.DataTable RkCapitalMtm(String tcRkuser, String tcRkpassword, String tcRkdatastring, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlstrdebug = String.Empty;
            System.Data.DataTable lodt = new System.Data.DataTable();
            OracleConnection lcRkConn = new OracleConnection();
            try
            {
                lcRkConn = new OracleConnection("Data Source=" + tcRkdatastring + ";" + "user id=" + tcRkuser + ";" + "password=" + tcRkpassword);
                lcRkConn.Open();
                lcSqlstrdebug = "";
                // Sign rule: a trade with CONTRACT_DATE today or later counts -1 for BUY_SELL '1'
                // and +1 otherwise, and an older contract flips that. Two of today's contracts, a
                // '1' at 100 and a sell at 105, give -100 + 105 = 5.
                lcSqlstrdebug += "SELECT DISTINCT A.CLIENT_ID, SUM((CASE WHEN CONTRACT_DATE >= TRUNC(SYSDATE) THEN DECODE(BUY_SELL,'1',-1,1) ELSE DECODE(BUY_SELL,'1',1,-1) END) *VWAP_RATE) AS AMOUNT ";
                // TIME_STAMP >= TRUNC(SYSDATE) keeps rows stamped since midnight on the database's
                // current day, and only rows with declaration type 'O' are used.
                lcSqlstrdebug += "FROM ITRK.A53_OUR_TRADE_MVC A WHERE A2_DECLARATION_TYPE='O' AND TIME_STAMP >= TRUNC(SYSDATE) ";
                // The filter text follows a WHERE that is already open and comes before GROUP BY.
                // This call passes false as the last argument, where the dashboard methods pass
                // true.
                lcSqlstrdebug += loLdcommon.Loginoperatorfilter("Y", "", 2, false);
                lcSqlstrdebug += "GROUP BY A.CLIENT_ID ";
                // ORDER BY 1 sorts on the first selected column, CLIENT_ID.
                lcSqlstrdebug += "ORDER BY 1";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                loLdcommon.moDataadapter.Fill(lodt);
                // Same null-on-empty rule as RkCapitalDashboard, but no computed columns or row
                // filter are applied.
                if (lodt.Rows.Count > 0)
                {
                    loLdcommon.gcErrormessage = "No. of result found = " + lodt.Rows.Count.ToString();
                }
                else
                {
                    loLdcommon.gcErrormessage = "Sorry! No Result Found.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                return lodt;
            }
            catch (Exception exp)
            {
                String MyErrString = string.Empty;
                {
                    // Same stack-trace trimming as in RkCapitalDashboard.
                    if (Regex.IsMatch(exp.StackTrace, "line"))
                    {
                        if (Regex.Match(exp.StackTrace, "line").Index > 0)
                        {
                            MyErrString = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6));
                        }
                    }
                }
                loLdcommon.gcErrormessage = "There is  a Problem While Getting Data From MVC.  ERROR:"
                    + exp.Message + Environment.NewLine + "Base Error In Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + MyErrString;
                // Logs the method name, the trace, the message and the SQL built so far, as the
                // other methods do.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exp.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT_ID", lcSqlstrdebug);
                return lodt;
            }
            finally
            {
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (lcRkConn.State == System.Data.ConnectionState.Open)
                {
                    lcRkConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
                lcRkConn.Dispose();
            }

        }

        /// <summary>
        /// Counterpart of RkCapitalDashboard whose base set is tagged 'COMM', with futures
        /// positions taken from instrument group '4'. The filled table is returned whole after its
        /// three computed columns are replaced, with no nonzero filter. It returns null when there
        /// are no rows and the partial table on failure.
        /// </summary>
        public System.Data.DataTable RkCommodityDashboard(bool tbOnlyTradedClient, String tcSpanpassword, String tcRkuser, String tcRkpassword, String tcRkdatastring, Ldcommon.ldclasslibrary loLdcommon)   
        {
            string lcSqlstrdebug = String.Empty;
            System.Data.DataTable lodt = new System.Data.DataTable();
            OracleConnection lcRkConn = new OracleConnection();
            try
            {
                lcRkConn = new OracleConnection("Data Source=" + tcRkdatastring + ";" + "user id=" + tcRkuser + ";" + "password=" + tcRkpassword);
                lcRkConn.Open();
                lcSqlstrdebug = "";                                
                lcSqlstrdebug += "SELECT A.CLIENT_ID AS MR_CODE, A.SEGMENT, ";
                lcSqlstrdebug += "A.COL AS COMPANY_NAME, B.BRANCH_CODE AS BRANCH, E.CLIENT_NAME AS SUB_BROKER, F.CLIENT_NAME AS RM_NAME, ";
                lcSqlstrdebug += "DECODE(G.CLOSE_DATE, NULL, COALESCE(ACTIVATE_DATE,MAPIN_DATE,'01-JAN-1901'), G.akad) AS ACTIVE_DATE,G.STATUS, G.CLOSE_DATE, ";
                // MARGIN_TRADING here, and MTM_NSE_ENRG_DERIVATIVE below, are the literal 0 in
                // every row.
                lcSqlstrdebug += "B.A2_AMT_LEDGER_BALANCE AS LEDGER_BALANCE,0 AS MARGIN_TRADING, B.A2_AMT_COLLATERAL_VALUE, ";
                lcSqlstrdebug += "B.A2_AMT_SPAN_MARGIN_PRINT AS TOT_SPAN_MARGIN, ";
                lcSqlstrdebug += "B.A2_AMT_EXPOSURE_MARGIN_PRINT AS TOT_EXPOSURE_MARGIN, ";
                lcSqlstrdebug += "B.A2_AMT_TOTAL_MARGIN_REQD_PRINT AS TOT_MARGIN_REQ, ";
                lcSqlstrdebug += "B.A2_MTM_PNL_BSE_COMM AS MTM_BSE_COMM,B.A2_MTM_PNL_BSE_QUANTEX AS MTM_BSE_QX, B.A2_MTM_PNL_MCX AS MTM_MCX, ";
                lcSqlstrdebug += "B.A2_MTM_PNL_NCDEX AS MTM_NCDEX, B.A2_MTM_PNL_NSE_COMM AS MTM_NSE_COMM,0 AS MTM_NSE_ENRG_DERIVATIVE, ";
                lcSqlstrdebug += "(case when dealer_exposure_margin >0 then a2_amt_total_margin_reqd_print-dealer_exposure_margin else B.A2_AMT_NET_COLLATERAL_AVBL end) AS CLI_NET_AMT ";
                lcSqlstrdebug += "FROM  ";
                lcSqlstrdebug += "( ";
                // Same open-client list as the capital query, tagged 'COMM' instead of 'CAPS'.
                lcSqlstrdebug += "SELECT DISTINCT CLIENT_ID, TO_DATE(CREATE_DATE) AS CREATE_DATE,'COMM' AS SEGMENT FROM RKNET8.BROKER_CLIENT WHERE CLOSE_DATE IS NULL AND TRIM(CLIENT_ID) <> 'SSS'                                    ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'FUTPOS' AS SEGMENT FROM ( ";
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                // Only instrument group '4' is netted here, and its rows are tagged 'FUTPOS' as in
                // the capital query.
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '4' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += ") A ";
                // B accepts any SEGMENT_INDICATOR except '0' and 'C'. A client with balance rows
                // in several such segments therefore appears once per matching B row.
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.NET_ACCOUNT_CURRENCY B ON (A.CLIENT_ID = B.CLIENT_ID AND B.SEGMENT_INDICATOR NOT IN ('0','C') AND B.ACCOUNT_CURRENCY = '1' AND B.RECORD_TYPE = '10')  ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.BROKER_CLIENT E ON (B.BRANCH_CODE = E.CLIENT_ID)  ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.CLIENT_BROKER_RELATION C ON (A.CLIENT_ID=C.CLIENT_ID) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.REMISIER_BRANCH_RELATION D ON (C.REMISIER_CODE=D.REMISIER_CODE) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.REMISIER F ON (D.REMISIER_CODE = F.REMISIER_CODE) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.CLIENT_MASTER G ON (A.CLIENT_ID = G.TRADING_ID AND G.SHARE_CODE = 'A01') ";
                lcSqlstrdebug += "LEFT OUTER JOIN NET_DEALER_POSITION H ON (A.CLIENT_ID=H.CLIENT_ID) ";
                // The filter text is spliced in after the joins, as in the capital dashboard.
                lcSqlstrdebug += loLdcommon.Loginoperatorfilter("Y", "", 2, true);
                lcSqlstrdebug += "ORDER BY A.CLIENT_ID ";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                int liReccnt = loLdcommon.moDataadapter.Fill(lodt);
                if (lodt.Rows.Count > 0)
                {
                    // Same computed-column rewrite as the capital dashboard, except that MTM_NET
                    // adds the BSE and NSE commodity columns to the two derivative columns.
                    lodt.Columns["CLI_NET_AMT"].Expression = "TOT_MARGIN_REQ-DEALER_EXPOSURE";
                    lodt.Columns["MTM_NET"].Expression = "MTM_BSE_COMM+MTM_BSE_DERIVATIVE+MTM_NSE_COMM+MTM_NSE_DERIVATIVE";
                    lodt.Columns["CLI_NET_SPAN_MARGIN"].Expression = "CLI_NET_AMT-SPAN_NET_OPTION_PREMIUM-DEALER_SPAN";
                    loLdcommon.gcErrormessage = "No. of result found = " + lodt.Rows.Count.ToString();
                    // Rows whose derived values are zero are kept, unlike in RkCapitalDashboard.
                    return lodt;
                }
                else
                {
                    loLdcommon.gcErrormessage = "Sorry! No Result Found.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }
            catch (Exception exp)
            {
                String MyErrString = string.Empty;
                {
                    if (Regex.IsMatch(exp.StackTrace, "line"))
                    {
                        if (Regex.Match(exp.StackTrace, "line").Index > 0)
                        {
                            MyErrString = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6));
                        }
                    }
                }
                loLdcommon.gcErrormessage = "There is  a Problem While Getting Data From MVC.  ERROR:"
                    + exp.Message + Environment.NewLine + "Base Error In Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + MyErrString;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exp.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT_ID", lcSqlstrdebug);
                return lodt;
            }
            finally
            {
               if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (lcRkConn.State == System.Data.ConnectionState.Open)
                {
                    lcRkConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
                lcRkConn.Dispose();
            }

        }
        /// <summary>
        /// Returns per-client totals for the F&amp;O, CURR and COMM columns, both raw and scaled by
        /// each client's slab ratio, for clients on slab-tagging rows with AKAD inside the last 180
        /// days. An empty result still comes back as a table rather than null, and a failure
        /// returns the table as filled so far.
        /// </summary>
        public System.Data.DataTable RkExchangeTurn(DateTime tdTransactiondate, String tcRkuser, String tcRkpassword, String tcRkdatastring, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlstrdebug = String.Empty;
            System.Data.DataTable lodt = new System.Data.DataTable();
            OracleConnection lcRkConn = new OracleConnection();
            try
            {
                string lcRkuserconstring = "Data Source=" + tcRkdatastring + ";" + "user id=" + tcRkuser + ";" + "password=" + tcRkpassword;
                bool lbBindRkuser = false;
                // If the filter text contains 'ALL' in any letter case, it is dropped and replaced
                // with a clause that matches on the login user name. Otherwise the text is spliced
                // in as it stands at the end of the slab-tagging subquery.
                string lcstringapex = loLdcommon.Loginoperatorfilter("Y", "", 2, true); 
                if (lcstringapex.ToUpper().Contains("ALL"))
                {
                    // INSTR(:tcRkuser, U.USER_NAME) > 0 keeps rows whose USER_NAME appears
                    // anywhere inside the bound value, so a USER_NAME of 'AB' matches 'XABY'. A
                    // NULL USER_NAME makes INSTR return NULL, and the row is dropped.
                    lcstringapex = " AND INSTR(:tcRkuser,U.USER_NAME)>0";
                    // Records that the SQL now carries a bind variable, so a parameter must be
                    // added to the command before Fill.
                    lbBindRkuser = true;
                }
               
                lcRkConn = new OracleConnection(lcRkuserconstring);
                lcRkConn.Open();
                lcSqlstrdebug = "";
                // The outer select renames the raw period totals and adds slab-scaled copies.
                // Column names containing & are double-quoted because Oracle does not allow & in
                // unquoted identifiers.
                lcSqlstrdebug += "SELECT DISTINCT CLIENT_ID,CLIENT_NAME,COMPANY,SLABNAME,SLABRATIO, ";
                lcSqlstrdebug += "\"PREV_WEEK_F&O\" AS \"PRE_WEEK_F&O\", PREV_WEEK_CURR AS PRE_WEEK_CURR, PREV_WEEK_COMM AS DER_COMMODITYC, ";
                lcSqlstrdebug += "\"WEEK_F&O\" AS \"F&O\", WEEK_CURR AS CURRENCY,WEEK_COMM AS DER_COMMODITY,\"PREV_MONTH_F&O\" AS \"PRE_MONTH_F&O\", ";
                lcSqlstrdebug += "PREV_MONTH_CURR AS PRE_MONTH_CURR,PREV_MONTH_COMM AS PRE_MONTH_COMM, ";
                // Each scaled column is the raw total times SLABRATIO divided by 2, so a WEEK_F&O
                // of 200,000 with SLABRATIO 0.5 gives 50,000. The scaled copies reuse names such
                // as WEEK_F&O, while the raw weekly F&O total is exposed as F&O.
                lcSqlstrdebug += "\"WEEK_F&O\"*SLABRATIO/2  AS \"WEEK_F&O\",WEEK_CURR*SLABRATIO/2 AS WEEK_CURR,WEEK_COMM*SLABRATIO/2 AS WEEK_COMM,\"MONTH_F&O\"*SLABRATIO/2 AS \"MONTH_F&O\", ";
                lcSqlstrdebug += "MONTH_CURR*SLABRATIO/2 AS MONTH_CURR,MONTH_COMM*SLABRATIO/2 AS MONTH_COMM ";
                lcSqlstrdebug += "FROM  ";
                lcSqlstrdebug += "( ";
                // Middle level: sums each client's totals per slab. NVL makes a client that is
                // reached only through the right outer join, with no trade rows, show 0 instead of
                // NULL.
                lcSqlstrdebug += "SELECT  U.CLIENT_ID,SLABRATIO,SLABID,SLABNAME, U.CLIENT_NAME,COMPANY,  ";
                lcSqlstrdebug += "SUM(NVL(B.\"PREV_WEEK_F&O\",0)) AS \"PREV_WEEK_F&O\",  ";
                lcSqlstrdebug += "SUM(NVL(B.PREV_WEEK_CURR,0)) AS PREV_WEEK_CURR, ";
                lcSqlstrdebug += "SUM(NVL(B.PREV_WEEK_COMM,0)) AS PREV_WEEK_COMM,  ";
                lcSqlstrdebug += "SUM(NVL(B.\"PREV_MONTH_F&O\",0)) AS \"PREV_MONTH_F&O\", ";
                lcSqlstrdebug += "SUM(NVL(B.PREV_MONTH_CURR,0)) AS PREV_MONTH_CURR, ";
                lcSqlstrdebug += "SUM(NVL(B.PREV_MONTH_COMM,0)) AS PREV_MONTH_COMM, ";
                lcSqlstrdebug += "SUM(NVL(B.\"WEEK_F&O\",0)) AS \"WEEK_F&O\",SUM(NVL(B.WEEK_CURR,0)) AS WEEK_CURR,SUM(NVL(B.WEEK_COMM,0)) AS WEEK_COMM, ";
                lcSqlstrdebug += "SUM(NVL(B.\"MONTH_F&O\",0)) AS \"MONTH_F&O\",SUM(NVL(B.MONTH_CURR,0)) AS MONTH_CURR,SUM(NVL(B.MONTH_COMM,0)) AS MONTH_COMM ";
                lcSqlstrdebug += "FROM  ";
                lcSqlstrdebug += "( ";
                // The inner aggregation reduces the trade rows to one row per CLIENT_ID, and NVL
                // around SUM turns a group whose values are all NULL into 0.
                lcSqlstrdebug += "SELECT A.CLIENT_ID, NVL(SUM(A.SECURITY_PREV_WEEK_COMM),0) AS PREV_WEEK_COMM, NVL(SUM(A.SECURITY_PREV_WEEK_CURR),0) AS PREV_WEEK_CURR, ";
                lcSqlstrdebug += "NVL(SUM(A.\"SECURITY_PREV_WEEK_F&O\"),0) AS \"PREV_WEEK_F&O\", NVL(SUM(A.SECURITY_PREV_MONTH_COMM),0) AS PREV_MONTH_COMM, NVL(SUM(A.SECURITY_PREV_MONTH_CURR),0) AS PREV_MONTH_CURR, ";
                lcSqlstrdebug += "NVL(SUM(A.\"SECURITY_PREV_MONTH_F&O\"),0) AS \"PREV_MONTH_F&O\", NVL(SUM(A.SECURITY_WEEK_COMM),0) AS WEEK_COMM, NVL(SUM(A.SECURITY_WEEK_CURR),0) AS WEEK_CURR, NVL(SUM(A.\"SECURITY_WEEK_F&O\"),0) AS \"WEEK_F&O\", ";
                lcSqlstrdebug += "NVL(SUM(A.SECURITY_MONTH_COMM),0) AS MONTH_COMM, NVL(SUM(A.SECURITY_MONTH_CURR),0) AS MONTH_CURR, NVL(SUM(A.\"SECURITY_MONTH_F&O\"),0) AS \"MONTH_F&O\" ";
                lcSqlstrdebug += "FROM ";
                lcSqlstrdebug += "( ";
                lcSqlstrdebug += "SELECT  A.CLIENT_ID, ";
                // DIMENSION is the absolute gap in days between the row's effective date and
                // whichever is later of the transaction date and SYSDATE. The effective date is
                // CONTRACT_DATE for SEGMENT_INDICATOR '4' and SETTLEMENT_DATE otherwise. For
                // example, an effective date 10 days before a future transaction date gives 10.
                lcSqlstrdebug += "ABS( CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END - DECODE(SIGN(TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "')-SYSDATE),1,'" + tdTransactiondate.ToString("dd-MMM-yyyy") + "',SYSDATE)) DIMENSION, ";
                lcSqlstrdebug += "FACE_VALUE * QUANTITY * ( CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) AS EXECUTED_QUANTITY, ";
                // TAG is plain 'SECURITY_TO_BE' unless the transaction date is after SYSDATE. In
                // that case it gains '_NEXT_<n>_DAYS', with n = CEIL(transaction date - SYSDATE),
                // so 2.3 days ahead gives 'SECURITY_TO_BE_NEXT_3_DAYS'. The date text uses the
                // current .NET culture's month abbreviation and is read by TO_DATE without a mask,
                // so the session's default date format and language must accept it.
                lcSqlstrdebug += "TO_CHAR(CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END, 'DD-MON-YYYY') AS TIMEFRAME,  'SECURITY_TO_BE' || DECODE(SIGN(TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "')-SYSDATE),1,'_NEXT_' || CEIL(TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "')-SYSDATE) || '_DAYS','') AS TAG,   ";
                // TAG1 chooses between two fixed labels using the same test of whether the
                // transaction date lies in the future.
                lcSqlstrdebug += "DECODE(SIGN(TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "')-SYSDATE),1,'SECURITY_NEXT_ABS_DAYS','SECURITY_INT_MARK_TO_MARKET') AS TAG1,         ";
                // WEEK_FLAG is nonzero only when the effective date minus the transaction date is
                // exactly 0, which means the same day with a midnight time part. A row not in
                // segment '4' then contributes its signed FACE_VALUE * QUANTITY.
                lcSqlstrdebug += "CASE WHEN (CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END)-TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "') = 0 ";
                lcSqlstrdebug += "AND SEGMENT_INDICATOR <>'4' THEN FACE_VALUE * QUANTITY * (CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) ";
                lcSqlstrdebug += "WHEN (CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END)-TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "') = 0 ";
                // A segment '4' row is further multiplied by EXCHANGE_RATE_PRINT and by 100 for
                // exchange code 'MCX', or by NSE_CUR_MULTIPLIER otherwise, then rounded to 2
                // places. Face value 1, quantity 10, side '1', rate 82.5 and multiplier 1000 give
                // 825,000, and the same row on 'MCX' gives 82,500.
                lcSqlstrdebug += "AND SEGMENT_INDICATOR ='4' THEN  ROUND(FACE_VALUE * QUANTITY * (CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) * EXCHANGE_RATE_PRINT * (CASE WHEN EXCHANGE_CODE = 'MCX' THEN 100 ELSE NSE_CUR_MULTIPLIER END),2) ";
                lcSqlstrdebug += "ELSE 0 END WEEK_FLAG, ";
                lcSqlstrdebug += "CASE WHEN (CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END)-TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "') = 0 ";
                lcSqlstrdebug += "AND SEGMENT_INDICATOR <>'4' THEN FACE_VALUE * QUANTITY * (CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) ";
                lcSqlstrdebug += "WHEN (CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END)-TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "') = 0 ";
                lcSqlstrdebug += "AND SEGMENT_INDICATOR ='4' THEN  ROUND(FACE_VALUE * QUANTITY * (CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) * EXCHANGE_RATE_PRINT * (CASE WHEN EXCHANGE_CODE = 'MCX' THEN 100 ELSE NSE_CUR_MULTIPLIER END),2) ";
                // WEEK_FLAG_PLAIN, and MONTH_FLAG below, repeat the WEEK_FLAG expression exactly,
                // so all three hold the same value in each row.
                lcSqlstrdebug += "ELSE 0 END WEEK_FLAG_PLAIN, ";
                lcSqlstrdebug += "CASE WHEN (CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END)-TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "') = 0 ";
                lcSqlstrdebug += "AND SEGMENT_INDICATOR <>'4' THEN FACE_VALUE * QUANTITY * (CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) ";
                lcSqlstrdebug += "WHEN (CASE WHEN SEGMENT_INDICATOR ='4' THEN CONTRACT_DATE ELSE SETTLEMENT_DATE END)-TO_DATE('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "') = 0 ";
                lcSqlstrdebug += "AND SEGMENT_INDICATOR ='4' THEN  ROUND(FACE_VALUE * QUANTITY * (CASE WHEN SIDE_CODE = '1' THEN 1 ELSE -1 END) * EXCHANGE_RATE_PRINT * (CASE WHEN EXCHANGE_CODE = 'MCX' THEN 100 ELSE NSE_CUR_MULTIPLIER END),2) ELSE 0 END MONTH_FLAG ";
                // Rows come from TRADE_RECORD_NOT_CALCULATED, skipping PRODUCT_TYPE '1' and '2'
                // and SETTLEMENT_FLAG 'E'. A NULL in PRODUCT_TYPE or SETTLEMENT_FLAG also fails
                // these <> tests, so that row is skipped as well.
                lcSqlstrdebug += "FROM TRADE_RECORD_NOT_CALCULATED A ";
                lcSqlstrdebug += "WHERE ";
                lcSqlstrdebug += "A.PRODUCT_TYPE <>'1' AND A.PRODUCT_TYPE <>'2' ";
                lcSqlstrdebug += "AND A.SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += ") A ";
                lcSqlstrdebug += "GROUP BY A.CLIENT_ID) B ";
                // The RIGHT OUTER JOIN keeps every row of the slab-tagging set C. A tagged client
                // with no qualifying trades still appears, and its sums come out as 0 through NVL.
                lcSqlstrdebug += "RIGHT OUTER JOIN  ";
                lcSqlstrdebug += "(SELECT B.CLIENT_ID,D.CLIENT_NAME, SLABNAME,SLABRATIO,SLABID,A.USER_ID,U.USER_NAME  ";
                // COMPANY gives one listed client id a longer exchange list, and every other
                // client gets 'F&O,CURR,COMM'.
                lcSqlstrdebug += ",(CASE WHEN B.CLIENT_ID = 'CAD0664' THEN 'CAPS,COMM,F&O,CURR' ELSE 'F&O,CURR,COMM' END)AS COMPANY  ";
                // MFAT is 'YES' whenever KYC_STATUS holds any value, and 'NO' when it is NULL.
                lcSqlstrdebug += ",DECODE(B.KYC_STATUS,NULL,'NO','YES')AS MFAT ";
                lcSqlstrdebug += ",ASSIGNED_EXCHANGE  ";
                lcSqlstrdebug += "FROM DEALER_SLAB_TAGGING A   ";
                lcSqlstrdebug += "LEFT OUTER JOIN DEALER_SLAB_TAGGING_BROKERS B ON A.OPENING_ID = B.OPENING_ID  ";
                lcSqlstrdebug += "LEFT OUTER  JOIN RKNET.DEALER_SLAB_TYPE E ON A.SLABID=E.SLABTYPEID  ";
                lcSqlstrdebug += "LEFT OUTER JOIN  ";
                lcSqlstrdebug += "( ";
                // U reduces the user master to one row per DEALER_TRADING_ID carrying the latest
                // AKAD. That maximum is taken over both the rows grouped by broker id and the rows
                // grouped by the dealer id itself.
                lcSqlstrdebug += "SELECT DEALER_TRADING_ID,MAX(AKAD) AKAD FROM ( ";
                lcSqlstrdebug += "SELECT DEALER_TRADING_ID,BROKERID,MAX(AKAD) AKAD FROM RKNET.A01_USER_MSTR WHERE BROKERID IS NOT NULL GROUP BY DEALER_TRADING_ID,BROKERID  ";
                lcSqlstrdebug += "UNION ALL  ";
                lcSqlstrdebug += "SELECT DEALER_TRADING_ID,DEALER_TRADING_ID,MAX(AKAD) AKAD FROM RKNET.A01_USER_MSTR WHERE DEALER_TRADING_ID IS NOT NULL GROUP BY DEALER_TRADING_ID ";
                lcSqlstrdebug += ")A GROUP BY DEALER_TRADING_ID  ";
                lcSqlstrdebug += ")U ON A.USER_ID = U.DEALER_TRADING_ID  ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.DEALER_SLAB_TYPE D ON A.SLABID=D.SLABTYPEID  ";
                // ROUND(SYSDATE-180,0) snaps to the nearest midnight, and +0.99999 of a day (about
                // 23:59:59) moves to the end of that day, so AKAD must fall after that instant.
                // When SYSDATE-180 is past noon, the rounding goes forward and the cutoff becomes
                // the end of the following day.
                lcSqlstrdebug += "WHERE A.AKAD > ROUND(SYSDATE-180,0)+0.99999       ";
                // Either the bound user-name clause or the raw filter text lands here inside
                // subquery C. It narrows the tagged clients before the right outer join.
                lcSqlstrdebug += lcstringapex;                                         
                lcSqlstrdebug += ")C ON C.CLIENT_ID= B.CLIENT_ID  ";
                lcSqlstrdebug += "GROUP BY U.CLIENT_ID,SLABRATIO,SLABID,SLABNAME,U.CLIENT_NAME,COMPANY   ";
                lcSqlstrdebug += ") A ";               
                // A local adapter is used first so that the parameter can be attached to its
                // SelectCommand before the adapter is handed to loLdcommon.
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                if (lbBindRkuser)
                {
                    // ODP.NET binds by position unless BindByName is set. With a single
                    // placeholder, position and name agree; adding another bind variable to this
                    // SQL would make their order matter.
                    loAdapter.SelectCommand.Parameters.Add(new OracleParameter("tcRkuser", tcRkuser));
                }
                loLdcommon.moDataadapter = loAdapter;
                // There is no null-on-empty branch here: an empty result comes back as an empty
                // table, and the message reports a count of 0.
                int liReccnt = loLdcommon.moDataadapter.Fill(lodt);            
                loLdcommon.gcErrormessage = "No. of result found = " + lodt.Rows.Count.ToString();
                return lodt;
            }
            catch (Exception exp)
            {
                String MyErrString = string.Empty;
                {
                    if (Regex.IsMatch(exp.StackTrace, "line"))
                    {
                        if (Regex.Match(exp.StackTrace, "line").Index > 0)
                        {
                            MyErrString = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6));
                        }
                    }
                }
                loLdcommon.gcErrormessage = "There is  a Problem While Getting Data From MVC.  ERROR:"
                    + exp.Message + Environment.NewLine + "Base Error In Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + MyErrString;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exp.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT_ID", lcSqlstrdebug);
                return lodt;
            }
            finally
            {
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (lcRkConn.State == System.Data.ConnectionState.Open)
                {
                    lcRkConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
                lcRkConn.Dispose();

            }

        }
        /// <summary>
        /// Returns report lines from REPORT_DAILY_BROKERAGE_TURNOVER for one of two client groups
        /// chosen by tnAngleselection, packed into two text columns, P1 and P2. Any value other
        /// than 1 takes the second branch at each choice below. The table is returned even when
        /// empty, and the partial table is returned on failure.
        /// </summary>
        public System.Data.DataTable RkDealerClientTurn(int tnAngleselection, String tcRkuser, String tcRkpassword, String tcRkdatastring, DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlstrdebug = String.Empty;
            System.Data.DataTable lodt = new System.Data.DataTable();
            OracleConnection lcRkConn = new OracleConnection();
            try
            {
                lcRkConn = new OracleConnection("Data Source=" + tcRkdatastring + ";" + "user id=" + tcRkuser + ";" + "password=" + tcRkpassword);
                lcRkConn.Open();
                lcSqlstrdebug = "";
                // With 1, the select yields the constant strings 'P1' and 'P2', and DISTINCT
                // reduces them to at most one row. Otherwise P1 and P2 join report fields with
                // '-'.
                if (tnAngleselection == 1)
                {
                    lcSqlstrdebug += "SELECT DISTINCT 'P1' AS P1, ";
                    lcSqlstrdebug += "'P2' AS P2 ";
                }
                else
                {
                    lcSqlstrdebug += "SELECT ";
                    // In Oracle a NULL field adds nothing to a || chain, so 'comm', NULL and 'X'
                    // joined this way give 'comm--X'.
                    lcSqlstrdebug += "COMPANY_NAME || '-' || SEGMENT || '-' || A5_OUR_OR_BRANCH || '-' || CLEARING_HOUSE || '-' || A2_PARTICIPANT_TYPE P1, ";
                    lcSqlstrdebug += "TURNOVER_IN_LACS || '-' || NO_OF_TRADES || '-' || APPROX_VALUE_IN_LACS || '-' || BROKERAGE || '-' || PART P2 ";
                }
                lcSqlstrdebug += "FROM  ";
                lcSqlstrdebug += "( ";
                lcSqlstrdebug += "SELECT * FROM RKEXCHANGE.REPORT_DAILY_BROKERAGE_TURNOVER ";
                // A value of 1 keeps client ids that do not start with 'A'; any other value keeps
                // only ids that start with 'A'.
                if (tnAngleselection == 1)
                {
                    lcSqlstrdebug += "WHERE CLIENT_ID NOT LIKE ('A%') ";
                }
                else
                {
                    lcSqlstrdebug += "WHERE CLIENT_ID LIKE ('A%') ";
                }
                // Drops rows whose TURNOVER_IN_LACS holds the heading text 'TURNOVER IN LACS' in
                // any letter case.
                lcSqlstrdebug += "AND UPPER(TURNOVER_IN_LACS) <> 'TURNOVER IN LACS' ";
                // Lower bound: the latest TRADE_DATE on or after the first day of the month two
                // months back, with its time part removed by the to_char and to_date round trip.
                // Together with the upper bound below, only dates from that latest day up to
                // tdTransactiondate remain, and the range is empty when tdTransactiondate is
                // earlier.
                lcSqlstrdebug += "AND TRADE_DATE >=to_date(to_char((SELECT MAX(TRADE_DATE) FROM RKEXCHANGE.REPORT_DAILY_BROKERAGE_TURNOVER where TRADE_DATE>=to_date(to_char(add_months(trunc(sysdate,'MM'),-2),'DD-MON-YYYY'),'DD-MON-YYYY') ) ,'DD-MON-YYYY'),'DD-MON-YYYY') ";
                // The filter text is spliced in between the two date bounds, with false as its
                // last argument.
                lcSqlstrdebug += loLdcommon.Loginoperatorfilter("Y", "", 2, false);
                // tdTransactiondate goes in as text with an explicit 'DD-MON-YYYY' mask, so its
                // month abbreviation must match the session's date language.
                lcSqlstrdebug += "AND TRADE_DATE <=to_date('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "','DD-MON-YYYY') ";
                lcSqlstrdebug += "GROUP BY ";
                lcSqlstrdebug += "COMPANY_NAME, ";
                lcSqlstrdebug += "SEGMENT, ";
                lcSqlstrdebug += "A5_OUR_OR_BRANCH, ";
                lcSqlstrdebug += "CLEARING_HOUSE, ";
                // Grouping by every listed column, including file_id, PART and TRADE_DATE, turns
                // identical report lines into a single row.
                lcSqlstrdebug += "A2_PARTICIPANT_TYPE,CLIENT_ID,PART,file_id,TURNOVER_IN_LACS, ";
                lcSqlstrdebug += "NO_OF_TRADES, ";
                lcSqlstrdebug += "APPROX_VALUE_IN_LACS, ";
                lcSqlstrdebug += "BROKERAGE,TRADE_DATE ";
                lcSqlstrdebug += ") ";
                lcSqlstrdebug += "INNER JOIN ";
                lcSqlstrdebug += "( ";
                // T holds the TRADE_FILES rows named 'missingclient.txt' from the latest such
                // CREATE_DATE up to tdTransactiondate, using the same latest-day window as above.
                lcSqlstrdebug += "SELECT * FROM RKNET.TRADE_FILES WHERE FILENAME = 'missingclient.txt' ";
                lcSqlstrdebug += "AND CREATE_DATE >=to_date(to_char((SELECT MAX(CREATE_DATE) FROM RKNET.TRADE_FILES where CREATE_DATE>=to_date(to_char(add_months(trunc(sysdate,'MM'),-2),'DD-MON-YYYY'),'DD-MON-YYYY') ),'DD-MON-YYYY'),'DD-MON-YYYY') ";
                lcSqlstrdebug += "AND CREATE_DATE <=to_date('" + tdTransactiondate.ToString("dd-MMM-yyyy") + "','DD-MON-YYYY') ";
                lcSqlstrdebug += ")T ";
                lcSqlstrdebug += "ON ";
                // The join compares a literal with T.FILENAME, which T already fixes, so each
                // report row pairs with every row of T. The final GROUP BY then collapses the
                // repeats.
                lcSqlstrdebug += "'missingclient.txt' = T.FILENAME ";
                lcSqlstrdebug += "WHERE ";
                lcSqlstrdebug += "('P1' = SEGMENT) ";
                // Keeps clients whose TRADING_ACCOUNT row has ACTIVE 'Y' and whose branch code is
                // a BROKER_CLIENT id not marked ACTION_SUMMARY 'D'.
                lcSqlstrdebug += "AND CLIENT_ID IN ";
                lcSqlstrdebug += "( ";
                lcSqlstrdebug += "SELECT TRADING_ID FROM RKNET8.TRADING_ACCOUNT ";
                lcSqlstrdebug += "WHERE BRANCH_CODE IN ";
                lcSqlstrdebug += "( ";
                lcSqlstrdebug += "SELECT ";
                lcSqlstrdebug += "DISTINCT CLIENT_ID ";
                lcSqlstrdebug += "FROM RKNET8.BROKER_CLIENT ";
                lcSqlstrdebug += "WHERE ACTION_SUMMARY <> 'D' ";
                lcSqlstrdebug += ") ";
                lcSqlstrdebug += "AND ACTIVE = 'Y' ";
                lcSqlstrdebug += ") ";
                // For the listed client ids, COMPANY_NAME must equal the mapped value. For any
                // other id, COMPANY_NAME is compared with itself, which passes unless it is NULL.
                lcSqlstrdebug += "AND COMPANY_NAME = (CASE WHEN CLIENT_ID = 'A26936' THEN 'comm' ";
                lcSqlstrdebug += "WHEN CLIENT_ID = 'A26935' THEN 'comm' ";
                lcSqlstrdebug += "WHEN CLIENT_ID = 'A17159' THEN 'fno' ";
                lcSqlstrdebug += "WHEN CLIENT_ID = 'A17160' THEN 'fno' ";
                lcSqlstrdebug += "WHEN CLIENT_ID = 'A16629' THEN 'master' ";
                lcSqlstrdebug += "WHEN CLIENT_ID = 'A26613' THEN 'fno' ";
                lcSqlstrdebug += "WHEN CLIENT_ID = 'A18163' THEN 'comm' ELSE COMPANY_NAME END) ";
                // Selection 1 excludes these same two ids and any other value requires them, on
                // top of the 'A' prefix rule above.
                if (tnAngleselection == 1)
                {
                    lcSqlstrdebug += "AND CLIENT_ID NOT IN ('A17159','A17160') ";
                }
                else
                {
                    lcSqlstrdebug += "AND CLIENT_ID IN ('A17159','A17160') ";
                }
                // Grouping by the two literals does not change the groups; the remaining columns
                // make each distinct report line a single row.
                lcSqlstrdebug += "GROUP BY ";
                lcSqlstrdebug += "'P1', ";
                lcSqlstrdebug += "'P2', ";
                lcSqlstrdebug += "COMPANY_NAME , ";
                lcSqlstrdebug += "SEGMENT, ";
                lcSqlstrdebug += "A5_OUR_OR_BRANCH, ";
                lcSqlstrdebug += "CLEARING_HOUSE, ";
                lcSqlstrdebug += "A2_PARTICIPANT_TYPE, ";
                lcSqlstrdebug += "TURNOVER_IN_LACS, ";
                lcSqlstrdebug += "NO_OF_TRADES, ";
                lcSqlstrdebug += "APPROX_VALUE_IN_LACS, ";
                lcSqlstrdebug += "BROKERAGE, ";
                lcSqlstrdebug += "PART, ";
                lcSqlstrdebug += "file_id, ";
                lcSqlstrdebug += "TRADE_DATE ";
                // ORDER BY 1,2 sorts on the P1 text, then the P2 text.
                lcSqlstrdebug += "ORDER BY 1,2 ";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                int liReccnt = loLdcommon.moDataadapter.Fill(lodt);

                loLdcommon.gcErrormessage = "No. of result found = " + lodt.Rows.Count.ToString();



                return lodt;
            }
            catch (Exception exp)
            {
                String MyErrString = string.Empty;
                {
                    if (Regex.IsMatch(exp.StackTrace, "line"))
                    {
                        if (Regex.Match(exp.StackTrace, "line").Index > 0)
                        {
                            MyErrString = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6));
                        }
                    }
                }
                loLdcommon.gcErrormessage = "There is  a Problem While Getting Data From MVC.  ERROR:"
                    + exp.Message + Environment.NewLine + "Base Error In Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + MyErrString;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exp.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT_ID", lcSqlstrdebug);
                return lodt;
            }
            finally
            {
               if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }


                if (lcRkConn.State == System.Data.ConnectionState.Open)
                {
                    lcRkConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
                lcRkConn.Dispose();

            }

        }
        /// <summary>
        /// Runs four queries on one connection and returns them as a DataSet in a fixed order:
        /// slab-tagged clients, per-client margin and holding values, per-company holdings, and a
        /// fourth table. Tables are added only after all four fills succeed, so an exception during
        /// the queries returns a DataSet with no tables. The method never returns null.
        /// </summary>
        public DataSet RkUnderlyingDashboard(DateTime tdTransactiondate, String tcRkuser, String tcRkpassword, String tcRkdatastring, Ldcommon.ldclasslibrary loLdcommon)                      
        {
            string lcSqlstrdebug = String.Empty;
            DataSet lotbl = new DataSet();
            System.Data.DataTable loDt1 = new System.Data.DataTable();
            System.Data.DataTable loDt2 = new System.Data.DataTable();
            System.Data.DataTable loDt3 = new System.Data.DataTable();
            System.Data.DataTable loDt4 = new System.Data.DataTable();
            OracleConnection lcRkConn = new OracleConnection();
            try
            {
                string lcRkuserconstring = "Data Source=" + tcRkdatastring + ";" + "user id=" + tcRkuser + ";" + "password=" + tcRkpassword;
                bool lbBindRkuser = false;
                // Same 'ALL' handling as RkExchangeTurn: filter text containing 'ALL' is replaced
                // by a bound match on the login user name.
                string lcstringapex = loLdcommon.Loginoperatorfilter("Y", "", 2, true);                                                                                                
                if (lcstringapex.ToUpper().Contains("ALL"))
                {
                    lcstringapex = " AND INSTR(:tcRkuser,U.USER_NAME)>0";
                    lbBindRkuser = true;
                }
                lcRkConn = new OracleConnection(lcRkuserconstring);                
                lcRkConn.Open();
                lcSqlstrdebug = "";
                // Query 1 lists each tagged client once (DISTINCT), with slab data, branch codes
                // from both the tagging row and BROKER_CLIENT, and an MFAT flag that is 'YES' when
                // KYC_STATUS is not NULL.
                lcSqlstrdebug += "SELECT DISTINCT A.CLIENT_ID,B.CLIENT_NAME,SLABID,SLABNAME AS SLAB,COMPANY,NETSETTLEMENT, ";
                lcSqlstrdebug += "MULTIGEN,E.BRANCH_CODE AS BRANCHCODE,B.BRANCH_CODE,BETTER_UNDERLYING BETTER_THAN_UNDERLYING,DECODE(B.KYC_STATUS,NULL,'NO','YES')AS MFAT ";
                lcSqlstrdebug += ", (CASE WHEN A.CLIENT_ID='CAD0664' THEN 'CAPS,COMM,F&O,CURR' ELSE 'F&O,CURR,COMM' END) AS ASSIGNED_EXCHANGE ";
                lcSqlstrdebug += "FROM DEALER_SLAB_TAGGING A ";
                lcSqlstrdebug += "LEFT OUTER JOIN DEALER_SLAB_TAGGING_BROKERS B ON A.OPENING_ID = B.OPENING_ID ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.BROKER_CLIENT E ON (A.CLIENT_ID = E.CLIENT_ID) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.DEALER_SLAB_TYPE C ON A.SLABID=C.SLABTYPEID ";
                lcSqlstrdebug += "LEFT OUTER JOIN  ";
                lcSqlstrdebug += "( ";
                lcSqlstrdebug += "SELECT DEALER_TRADING_ID,MAX(AKAD) AKAD FROM ( ";
                lcSqlstrdebug += "SELECT DEALER_TRADING_ID,BROKERID,MAX(AKAD) AKAD FROM RKNET.A01_USER_MSTR WHERE BROKERID IS NOT NULL GROUP BY DEALER_TRADING_ID,BROKERID ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT DEALER_TRADING_ID,DEALER_TRADING_ID,MAX(AKAD) AKAD FROM RKNET.A01_USER_MSTR WHERE DEALER_TRADING_ID IS NOT NULL GROUP BY DEALER_TRADING_ID ";
                lcSqlstrdebug += ")A GROUP BY DEALER_TRADING_ID ";
                lcSqlstrdebug += ")U ON A.USER_ID = U.DEALER_TRADING_ID ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.DEALER_SLAB_TYPE D ON A.SLABID=D.SLABTYPEID ";
                // Same 180-day AKAD cutoff as RkExchangeTurn, followed by the user-name clause or
                // the filter text.
                lcSqlstrdebug += "WHERE A.AKAD > ROUND(SYSDATE-180,0)+0.99999  ";
                lcSqlstrdebug += lcstringapex;                
                lcSqlstrdebug += " ";
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                if (lbBindRkuser)
                {
                    loAdapter.SelectCommand.Parameters.Add(new OracleParameter("tcRkuser", tcRkuser));
                }
                loLdcommon.moDataadapter = loAdapter;
                // loDt1 is filled through this adapter, and each later query puts a new adapter on
                // loLdcommon.moDataadapter in its place.
                loLdcommon.moDataadapter.Fill(loDt1);
                
                lcSqlstrdebug = "";
                lcSqlstrdebug += "SELECT ";
                lcSqlstrdebug += "A.CLIENT_ID,A.SEGMENT,A.COL AS COMPANY_NAME,B.BRANCH_CODE AS BRANCH,E.CLIENT_NAME AS SUB_BROKER,F.CLIENT_NAME AS RM_NAME,DECODE(G.CLOSE_DATE,NULL,COALESCE(ACTIVATE_DATE,MAPIN_DATE,'01-JAN-1901'),G.akad) AS ACTIVE_DATE,G.STATUS,G.CLOSE_DATE,B.A2_AMT_LEDGER_BALANCE AS LEDGER_BALANCE,B.A2_AMT_COLLATERAL_VALUE,B.A2_AMT_SPAN_MARGIN_PRINT AS TOT_SPAN_MARGIN,B.A2_AMT_EXPOSURE_MARGIN_PRINT AS TOT_EXPOSURE_MARGIN, ";
                lcSqlstrdebug += "B.A2_AMT_TOTAL_MARGIN_REQD_PRINT AS TOT_MARGIN_REQ,B.A2_MTM_PNL_BSE_CAPS AS MTM_BSE_CASH,B.A2_MTM_PNL_bse_equity AS MTM_bse_equity,B.A2_MTM_PNL_NSE_CAPS AS MTM_NSE_CASH,0 AS MTM_NSE_INDEX_DERIVATIVE,0 as mtm_nse_stock_derivative, ";
                // Here CLI_NET_AMT subtracts dealer exposure from the collateral value rather than
                // from the total margin required, as the capital dashboard does. Without a
                // positive dealer exposure it falls back to the net collateral available.
                lcSqlstrdebug += "(case when dealer_exposurE_margin >0 then b.a2_amt_collateral_value-dealer_exposure_margin else B.A2_AMT_NET_COLLATERAL_AVBL end) AS CLI_NET_AMT ";
                lcSqlstrdebug += ",DEALER_SPAN ";
                lcSqlstrdebug += ",DEALER_EXPOSURE ";
                // CLIENT_LINK repeats the CLI_NET_AMT test: it holds the client id when that
                // amount is positive, and otherwise '', which Oracle treats as NULL.
                lcSqlstrdebug += ",CASE WHEN (CASE WHEN dealer_exposurE_margin >0 then b.a2_amt_collateral_value-dealer_exposure_margin else B.A2_AMT_NET_COLLATERAL_AVBL end) >0 THEN A.CLIENT_ID ELSE '' END CLIENT_LINK ";
                // The holding value is (GR_CLOSE_BAL - PUR_TRADES) * MM_CLOSE_RATE. PERCENTAGE
                // divides it by GR_CLOSE_BAL and multiplies by 100, and DECODE returns 0 when
                // GR_CLOSE_BAL is 0 so there is no division by zero. A balance of 100, PUR_TRADES
                // 20 and rate 50 give 4,000 for both.
                lcSqlstrdebug += ",DECODE(GR_CLOSE_BAL,0,0,(((GR_CLOSE_BAL-PUR_TRADES)*MM_CLOSE_RATE)/GR_CLOSE_BAL)*100) AS PERCENTAGE,((GR_CLOSE_BAL-PUR_TRADES)*MM_CLOSE_RATE) AS CLI_HOLDING_VALUE ";
                // TOT_HOLDING_VALUE uses the same expression as CLI_HOLDING_VALUE.
                lcSqlstrdebug += ",((GR_CLOSE_BAL-PUR_TRADES)*MM_CLOSE_RATE) AS TOT_HOLDING_VALUE ";
                lcSqlstrdebug += "FROM ";
                lcSqlstrdebug += "( ";
                // The base set A repeats the capital dashboard's union of open 'CAPS' clients with
                // netted futures, currency and option positions.
                lcSqlstrdebug += "SELECT DISTINCT CLIENT_ID, TO_DATE(CREATE_DATE) AS CREATE_DATE,'CAPS' AS SEGMENT FROM RKNET8.BROKER_CLIENT WHERE CLOSE_DATE IS NULL AND TRIM(CLIENT_ID) <> 'SSS'  ";           
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'FUTPOS' AS SEGMENT FROM ( ";
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '2' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'CURRPOS' AS SEGMENT FROM ( ";
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '3' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT CLIENT_ID,TRADE_DATE AS CREATE_DATE,'OPTPOS' AS SEGMENT FROM ( ";
                lcSqlstrdebug += "SELECT B.CLIENT_ID,B.TRADE_DATE,SUM(QUANTITY*(CASE WHEN TRADE_TYPE = '1' THEN 1 ELSE -1 END)) AS BALQTY FROM RKNET.TRADE_RECORD B ";
                lcSqlstrdebug += "WHERE TO_DATE(B.TRADE_DATE) ";
                lcSqlstrdebug += "AND INSTRUMENT_GROUP = '1' AND CLIENT_ID <> 'SSS' AND SETTLEMENT_FLAG <> 'E' ";
                lcSqlstrdebug += "GROUP BY B.CLIENT_ID,B.TRADE_DATE) WHERE BALQTY <> 0 OR TRADE_DATE ";
                lcSqlstrdebug += ") A ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.NET_ACCOUNT_CURRENCY B ON (A.CLIENT_ID = B.CLIENT_ID AND B.SEGMENT_INDICATOR = '1' AND B.ACCOUNT_CURRENCY = '1' AND B.RECORD_TYPE = '10') ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.BROKER_CLIENT E ON (B.BRANCH_CODE = E.CLIENT_ID) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.CLIENT_BROKER_RELATION C ON (A.CLIENT_ID=C.CLIENT_ID) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.REMISIER_BRANCH_RELATION D ON (C.REMISIER_CODE=D.REMISIER_CODE) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET.REMISIER F ON (D.REMISIER_CODE = F.REMISIER_CODE) ";
                lcSqlstrdebug += "LEFT OUTER JOIN RKNET8.CLIENT_MASTER G ON (A.CLIENT_ID = G.TRADING_ID AND G.SHARE_CODE = 'A01') ";
                lcSqlstrdebug += ",NET_DEALER_POSITION H ";
                // GB sums only the positive closing balances per client for instrument 'EQ' and
                // book 11, so balances of 30, -10 and 5 give 35.
                lcSqlstrdebug += ",(SELECT GR_CLIENT_CODE,SUM(DECODE(SIGN(GR_CLOSE_BAL),1,GR_CLOSE_BAL,0)) AS GR_CLOSE_BAL FROM CSOSR2.GR_BALRPT_TABLE WHERE GR_INSTRUMENT_TYPE ='EQ' AND GR_BOOK_TYPE =11 GROUP BY GR_CLIENT_CODE) GB ";
                lcSqlstrdebug += ",(SELECT A.CLIENT_ID, ITRK.udf_sp_Client_holding_LIVE (A.CLIENT_ID) PUR_TRADES FROM AML.KRA_CLIENT_TEMPLATE A GROUP BY A.CLIENT_ID) I ";
                
                // J takes, per TRADING_ID, the highest CLOSE_RATE on the latest DATE1 in
                // EXCHHOLDING. It is limited to fixed magarPGA and MAP_CODE values and leaves out
                // one trading id.
                lcSqlstrdebug += ",(SELECT  TRADING_ID, MAX(CLOSE_RATE) MM_CLOSE_RATE FROM (SELECT TRADING_ID,CLOSE_RATE FROM RKNET8.EXCHHOLDING ";
                lcSqlstrdebug += "WHERE DATE1 = (SELECT MAX(DATE1) DATE1 FROM RKNET8.EXCHHOLDING) AND magarPGA ='026003' ";
                lcSqlstrdebug += "AND MAP_CODE ='MSCX2090902525' AND trading_id<>'ACBPMPATSPSBO00' GROUP BY TRADING_ID,CLOSE_RATE) GROUP BY TRADING_ID) J   ";
                // The old-style (+) joins make GB, I, H and J optional, the same way the LEFT OUTER
                // JOINs above do.
                lcSqlstrdebug += "WHERE A.CLIENT_ID = GB.GR_CLIENT_CODE(+) ";
                lcSqlstrdebug += "AND A.CLIENT_ID = I.CLIENT_ID(+) ";
                lcSqlstrdebug += "AND A.CLIENT_ID = H.CLIENT_ID(+) ";
                lcSqlstrdebug += "AND A.CLIENT_ID = J.TRADING_ID(+) ";
                lcSqlstrdebug += "ORDER BY A.CLIENT_ID ";                
                lcSqlstrdebug += " ";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                loLdcommon.moDataadapter.Fill(loDt2);

                lcSqlstrdebug = "";
                // Query 3 pivots by COMPANY_NAME: CO_CAPS_HOLDING sums the rows tagged 'CAPS',
                // CO_DER_HOLDING those tagged 'DER', and CO_TOTAL_HOLDING both, so 1,000 and 500
                // give a total of 1,500.
                lcSqlstrdebug += "SELECT COMPANY_NAME , SUM((CASE WHEN SH='CAPS' THEN HOLDING ELSE 0 END)) AS CO_CAPS_HOLDING, SUM((CASE WHEN SH='DER' THEN HOLDING ELSE 0 END)) AS CO_DER_HOLDING , (SUM(HOLDING)) AS CO_TOTAL_HOLDING ";
                lcSqlstrdebug += "FROM ( ";
                // 'CAPS' rows value each trade as CURRLOT * BUY_SELL * VWAP_RATE. They cover BSE
                // segment '1' trades in series BE or EQ with declaration type 'O' and SELF_CLIENT
                // 'Y', only for clients absent from BROKER_CLIENT.
                lcSqlstrdebug += "SELECT company_name, segment, SUM(CURRLOT*BUY_SELL*VWAP_RATE) AS HOLDING,'CAPS' as sh ";
                lcSqlstrdebug += "FROM ITRK.A53_OUR_TRADE_MVC A ";
                // REMCOM is matched on the first three characters of SCRIP_SYMBOL. As a LEFT JOIN
                // it never removes trade rows, but several REMCOM matches would repeat a trade in
                // the sum.
                lcSqlstrdebug += "LEFT JOIN REMTRK.REMCOM B ON (SUBSTR(A.SCRIP_SYMBOL,1,3) = B.SCRIP_SYMBOL) ";
                lcSqlstrdebug += "WHERE A.SEGMENT_INDICATOR = '1' AND ACCOUNT_TYPE ='1' AND SERIES IN ('BE','EQ') AND EXCHANGE_CODE = 'BSE' AND A2_DECLARATION_TYPE = 'O' AND SELF_CLIENT = 'Y' ";
                lcSqlstrdebug += "AND A.CLIENT_ID NOT IN ( SELECT CLIENT_ID FROM RKNET8.BROKER_CLIENT ) ";
                lcSqlstrdebug += "AND A.COMPANY_NAME IS NOT NULL ";
                lcSqlstrdebug += "GROUP BY company_name, segment ";
                lcSqlstrdebug += "UNION ALL ";
                lcSqlstrdebug += "SELECT COMPANY_NAME, 'DER' AS SEGMENT, SUM(B.GR_CLOSE_BAL) AS HOLDING ,'DER' AS sh ";
                lcSqlstrdebug += "FROM CSOSR2.GR_BALRPT_TABLE A ";
                lcSqlstrdebug += "LEFT OUTER JOIN ( SELECT DISTINCT GR_CLIENT_CODE, SUM(GR_CLOSE_BAL) AS GR_CLOSE_BAL FROM CSOSR2.GR_BALRPT_TABLE ";
                lcSqlstrdebug += "WHERE GR_INSTRUMENT_TYPE = 'EQ' AND GR_BOOK_TYPE='11'  AND GR_LINE_NO = '12' ";
                lcSqlstrdebug += " GROUP BY GR_CLIENT_CODE  ) B ";
                lcSqlstrdebug += "ON A.GR_CLIENT_CODE = B.GR_CLIENT_CODE ";
                lcSqlstrdebug += "LEFT OUTER JOIN CDSL.DALVEZO_CO_COLLATERAL C ON C.CLIENT_ID =A.GR_CLIENT_CODE ";
                lcSqlstrdebug += "WHERE A.GR_INSTRUMENT_TYPE = 'DP' AND A.GR_BOOK_TYPE=03  AND A.GR_LINE_NO = '08' AND A.GR_COMP_CODE <>  'ESISL' AND A.GR_CLIENT_CODE ";
                // Only clients in ALL_TRADED_CLIENTS with share code 'DP' and POA 'YES' qualify.
                // Grouping by company name and company code can give one company several 'DER'
                // rows, which the outer GROUP BY adds together.
                lcSqlstrdebug += "IN ( SELECT CLIENT_ID FROM ITRK32.ALL_TRADED_CLIENTS WHERE SHARE_CODE = 'DP' AND POA ='YES' )GROUP BY COMPANY_NAME, A.gr_comp_code )  ";
                lcSqlstrdebug += "GROUP BY COMPANY_NAME ";
               
                lcSqlstrdebug += " ";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                loLdcommon.moDataadapter.Fill(loDt3);

                lcSqlstrdebug = "";                
                lcSqlstrdebug += ";";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrdebug, lcRkConn);
                loLdcommon.moDataadapter.Fill(loDt4);
                 
                // Tables are added in query order, so consumers can read them by position 0 to 3;
                // this point is reached only when all four fills succeeded.
                lotbl.Tables.Add(loDt1);
                lotbl.Tables.Add(loDt2);
                lotbl.Tables.Add(loDt3);
                lotbl.Tables.Add(loDt4);
                // The reported count covers loDt1's rows only.
                loLdcommon.gcErrormessage = "No. of result found = " + loDt1.Rows.Count.ToString();
                
            }
            catch (Exception exp)
            {
                String MyErrString = string.Empty;
                {
                    if (Regex.IsMatch(exp.StackTrace, "line"))
                    {
                        if (Regex.Match(exp.StackTrace, "line").Index > 0)
                        {
                            MyErrString = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6));
                        }
                    }
                }
                loLdcommon.gcErrormessage = "There is  a Problem While Getting Data From MVC.  ERROR:"
                    + exp.Message + Environment.NewLine + "Base Error In Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + MyErrString;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exp.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT_ID", lcSqlstrdebug);
               
            }
            finally
            {
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }


                if (lcRkConn.State == System.Data.ConnectionState.Open)
                {
                    lcRkConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
                lcRkConn.Dispose();

            }

            // Returned after finally on both success and failure. Callers tell the two apart
            // through gcErrormessage or the number of tables.
            return lotbl;

        }

        /// <summary>
        /// Returns one entry from a fixed comma-separated list, chosen by today's day of the month
        /// on the local clock: day 1 gives 'Z', day 3 gives 'A' and day 31 gives 'Z5'. DateTime.Day
        /// runs from 1 to 31 and the list splits into 32 entries, so the first entry is never
        /// chosen.
        /// </summary>
        public string stringapex()
        {
            return "Z,Z,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z1,Z2,Z3,Z4,Z5".Split(new string[] { "," }, StringSplitOptions.None).GetValue(DateTime.Now.Day).ToString();
        }
    }
}
