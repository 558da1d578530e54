/*
 * Runs the checks that decide whether a client's next bill may go ahead, and reads the client's
 * earlier payment ledger lines, using an Oracle connection held on the shared loLdcommon object.
 * Dalvezo_Client_Details runs several settlement and ledger queries in a fixed order. It stops
 * with null and a reason in gcErrormessage at the first check that fails. Otherwise it passes the
 * latest "Payment Succ" voucher date to Paymentrelease and returns that DataSet.
 * Dalvezo_Client_Previous_PayDetails builds one query for user action E or I. Both methods bind
 * client and firm values through CreateClientBoundAdapter, and both close, dispose and null gcConn
 * and moDataadapter in finally, so the caller must attach a fresh open connection before every
 * call.
 */
#define Debug
 
using System;
using System.Reflection;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
namespace dalvezo;


public partial class AtombankImporter : Business.BllDisposable
{

        #region " Get Dalvezo Client Details-DataSet "
/// <summary>
/// Get Payin Details From Tables
/// </summary>
/// <param name="tcClientCode"> Varchar2 ClientCode</param> 
/// <param name="loLdcommon">Ldcommon.ldclasslibrary</param>
/// <returns>Returns a DataSet if its a success else null.</returns>
/// <remarks></remarks>
       public DataSet Dalvezo_Client_Details(string tcClientCode, Ldcommon.ldclasslibrary loLdcommon)
        {

            // Declared before the try so the catch block can log the last SQL text that was built.
            string lcsql = String.Empty;

            try
            {
                // The caller must open the connection. Although this branch returns before any
                // query runs, the finally block still disposes gcConn and sets it to null.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open.";
                    return null;
                }
                //Checks whether it is a 64-bit Operating System. If it is then it checks, whether it is a 64-bit Application//
                if (Environment.Is64BitOperatingSystem == true)
                {
                    // Only a 32-bit process on a 64-bit OS is rejected. On a 32-bit OS the outer
                    // test is false, so execution carries on.
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "This Application is Not 64-Bit, Please Contact Support Team";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                //Previous Bill Details check//

                DataTable ldtPrevBillDussDetails = new DataTable();
                //a)Get Invoice from Client_master - invstamp and invpostdt//
                lcsql = String.Empty;
                // Picks the client's type-'10' settlement row with the latest key. That key is
                // sett_No and sett_type joined and parsed together as one 'dd/mm/yyyy hh24:mi:ss'
                // value, and the correlated subquery finds the maximum per partycode.
                lcsql =
                    @" SELECT   a.loginname,a.invstamp,a.invpostdt from client_sett_mst  a where a.trx_type='10' and
                       to_date(a.sett_No||a.sett_type,'dd/mm/yyyy hh24:mi:ss')=(select max(to_date(sett_no||sett_type,'dd/mm/yyyy hh24:mi:ss')) from client_sett_mst  b 
                      where b.trx_type='10' and a.partycode=b.partycode  ";
                // The subquery has the same exclusions as the outer query, so the maximum key is
                // taken only from rows the outer filter can also return.
                lcsql +=
                  @"
                      and b.invpostdt is not null and b.sett_no <> '2002205' ";

                // This closing parenthesis ends the correlated max() subquery that opened above,
                // so the client and firm filters apply to the outer row.
                lcsql = lcsql + ") and a.partycode = :pclientcode ";
                lcsql = lcsql + " and a.loginname = :pfirmnumber ";
                lcsql +=
                 @" and a.invpostdt is not null and a.sett_No <> '2002205'
                      ";

                // The adapter is kept on loLdcommon.moDataadapter so the finally block can dispose
                // it. Each later query replaces it with a new adapter.
                loLdcommon.moDataadapter = CreateClientBoundAdapter(lcsql, loLdcommon.gcConn, tcClientCode, loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.Fill(ldtPrevBillDussDetails);
                // No qualifying settlement row means there is no earlier invoice to check against,
                // so the method stops here.
                if (ldtPrevBillDussDetails.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Previous Invoice Details Present";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    return null;
                }

                // Only the first row returned is examined. An invstamp of "P" stops the method
                // here, and "Y" stops it in the next check, so only other values continue.
                if (Convert.ToString(ldtPrevBillDussDetails.Rows[0]["invstamp"]) == "P")
                {
                    // The ?. guards against a null cell object. A DBNull value still becomes an
                    // empty string in the message.
                    loLdcommon.gcErrormessage = "Client Previous Bill Payment is Pending. DUSS Cheque No : " + ldtPrevBillDussDetails.Rows[0]["invpostdt"]?.ToString() + " ";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    return null;
                }


                if (Convert.ToString(ldtPrevBillDussDetails.Rows[0]["invstamp"]) == "Y")
                {
                    loLdcommon.gcErrormessage = "Client Previous Bill Payment is Received. DUSS Cheque No : " + ldtPrevBillDussDetails.Rows[0]["invpostdt"]?.ToString() + " ";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    return null;
                }

                // This check and the next both read ledger type-'10' rows. This one only counts
                // rows written by the IntraProcess_Task user.
                DataTable ldtPrevBillDetails = new DataTable();
                //c)Check bill paid or not by ledger - verify mandatory for both dalvezo and backoffice//
                lcsql = String.Empty;
                lcsql = @" select sett_no,sett_type,to_date(voudt,'dd/mm/yyyy')voudt,voucherentryflag from ledger where sett_type='10' and sett_no<> '2002205' ";
                lcsql = lcsql + " and acname = :pclientcode ";
                lcsql = lcsql + " and ldauserid='IntraProcess_Task'";


                lcsql = lcsql + " and loginname = :pfirmnumber ";

                lcsql += @"  order by voudt  ";

                loLdcommon.moDataadapter = CreateClientBoundAdapter(lcsql, loLdcommon.gcConn, tcClientCode, loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.Fill(ldtPrevBillDetails);
                // Any matching row at all blocks the client, whatever its voucherentryflag is.
                if (ldtPrevBillDetails.Rows.Count > 0)
                {
                    loLdcommon.gcErrormessage = " Client Previous Payment entry is not Executed."
                    ;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    ldtPrevBillDetails.Dispose();
                    ldtPrevBillDetails = null;
                    return null;
                }

                DataTable ldtPrevBillStatus = new DataTable();
                //Check previous bill payment status from ledger//
                lcsql = String.Empty;
                // This query has no ldauserid filter, and ordering by voudt descending puts the
                // newest voucher in Rows[0].
                lcsql = @" select sett_no,sett_type,to_date(voudt,'dd/mm/yyyy')voudt,voucherentryflag from ledger where sett_type='10' and sett_no<> '2002205' ";
                lcsql = lcsql + " and loginname = :pfirmnumber ";
                lcsql = lcsql + " and acname = :pclientcode ";
                lcsql += @"  order by voudt desc  ";

                loLdcommon.moDataadapter = CreateClientBoundAdapter(lcsql, loLdcommon.gcConn, tcClientCode, loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.Fill(ldtPrevBillStatus);

                if (ldtPrevBillStatus.Rows.Count > 0)
                {
                    // The newest voucher's flag decides. "P" (pending) and "Y" (received) each
                    // stop the method with the voucher date. Any other flag, or no rows, lets it
                    // continue.
                    if (Convert.ToString(ldtPrevBillStatus.Rows[0]["voucherentryflag"]) == "P")
                    {
                        loLdcommon.gcErrormessage = " Client Previous Bill Payment is Pending. Bill Date : " + ldtPrevBillStatus.Rows[0]["voudt"].ToString() + "";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        ldtPrevBillDussDetails.Dispose();
                        ldtPrevBillDussDetails = null;
                        ldtPrevBillDetails.Dispose();
                        ldtPrevBillDetails = null;
                        ldtPrevBillStatus.Dispose();
                        ldtPrevBillStatus = null;
                        return null;
                    }
                }

                if (ldtPrevBillStatus.Rows.Count > 0)
                {
                    if (Convert.ToString(ldtPrevBillStatus.Rows[0]["voucherentryflag"]) == "Y")
                    {
                        loLdcommon.gcErrormessage = " Client Previous Bill Payment is Received. Bill Date : " + ldtPrevBillStatus.Rows[0]["voudt"].ToString() + "";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        ldtPrevBillDussDetails.Dispose();
                        ldtPrevBillDussDetails = null;
                        ldtPrevBillDetails.Dispose();
                        ldtPrevBillDetails = null;
                        ldtPrevBillStatus.Dispose();
                        ldtPrevBillStatus = null;
                        return null;
                    }
                }

                //d) Check bill paid or not-To check whether payment is run in Ledger by payment succ & drgcr from ledger//

                DataTable ldtDrCrGender = new DataTable();
                lcsql = String.Empty;
                    // An aggregate without GROUP BY always returns exactly one row, so Rows[0]
                    // below exists even when nothing matches. In that case invpostdt is DBNull.
                    lcsql = @" select max(to_date(voudt,'dd/mm/yyyy')) invpostdt from ledger where acname = :pclientcode and narr like '%Payment Succ%'";
                    lcsql += @" and ldauserid='TelexchngProcess_Task'";
                lcsql = lcsql + " and loginname = :pfirmnumber ";
                lcsql += @" ";
                loLdcommon.moDataadapter = CreateClientBoundAdapter(lcsql, loLdcommon.gcConn, tcClientCode, loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.Fill(ldtDrCrGender);

                DateTime ldtasondate = System.DateTime.Today;
                // DBNull.ToString() gives an empty string, so a client with no matching "Payment
                // Succ" voucher takes the else branch. For example, if the latest such voucher is
                // on the 5th, ldtasondate becomes that date at midnight.
                if (!string.IsNullOrWhiteSpace(ldtDrCrGender.Rows[0]["invpostdt"].ToString()))
                {
                    ldtasondate = Convert.ToDateTime(ldtDrCrGender.Rows[0]["invpostdt"]);
                }
                else
                {
                    loLdcommon.gcErrormessage = "Bill No release Details Not Present";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    ldtPrevBillDetails.Dispose();
                    ldtPrevBillDetails = null;
                    ldtPrevBillStatus.Dispose();
                    ldtPrevBillStatus = null;
                    ldtDrCrGender.Dispose();
                    ldtDrCrGender = null;
                    return null;
                }



                // The from-date is today and the remarks are empty. Together with mode 1 and the
                // as-on date found above, these are the only inputs passed to Paymentrelease.
                DateTime ldtfromdate = System.DateTime.Today;
                string lcremarks = string.Empty;
                DataSet ldsBalResult = new DataSet();
                // The returned DataSet needs at least two tables, each with rows. The checks below
                // read Tables[0] and Tables[1] and return null if either is empty.
                ldsBalResult = Paymentrelease(ldtasondate, tcClientCode, loLdcommon, 1, ldtfromdate, lcremarks);

                if (ldsBalResult.Tables[0].Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Client Balance Payment Details is Null.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    ldtPrevBillDetails.Dispose();
                    ldtPrevBillDetails = null;
                    ldtPrevBillStatus.Dispose();
                    ldtPrevBillStatus = null;
                    ldtDrCrGender.Dispose();
                    ldtDrCrGender = null;
                    ldsBalResult = null;
                    return null;
                }

                if (ldsBalResult.Tables[1].Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Client Balance Details is Null.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    ldtPrevBillDetails.Dispose();
                    ldtPrevBillDetails = null;
                    ldtPrevBillStatus.Dispose();
                    ldtPrevBillStatus = null;
                    ldtDrCrGender.Dispose();
                    ldtDrCrGender = null;
                    ldsBalResult = null;
                    return null;
                }

                // This reads the message that loLdcommon holds after Paymentrelease. Any message
                // not starting with "Su" is left unchanged as the reason for the null result.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "Su")
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtPrevBillDussDetails.Dispose();
                    ldtPrevBillDussDetails = null;
                    ldtPrevBillDetails.Dispose();
                    ldtPrevBillDetails = null;
                    ldtPrevBillStatus.Dispose();
                    ldtPrevBillStatus = null;
                    ldtDrCrGender.Dispose();
                    ldtDrCrGender = null;
                    ldsBalResult = null;
                    return null;
                }

                // The message is reset so that callers get exactly "Success" on this path.
                loLdcommon.gcErrormessage = "Success";


                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The four check tables are disposed, but ldsBalResult is not, because it is
                // returned to the caller, who then owns it.
                ldtPrevBillDussDetails.Dispose();
                ldtPrevBillDussDetails = null;
                ldtPrevBillDetails.Dispose();
                ldtPrevBillDetails = null;
                ldtPrevBillStatus.Dispose();
                ldtPrevBillStatus = null;
                ldtDrCrGender.Dispose();
                ldtDrCrGender = null;


                return ldsBalResult;
            }
            catch (Exception ex)
            {   
                // Stays 0 when the stack trace has no ":line N" text, which is the case when no
                // line information is available for the frames.
                int lnlineno = 0;
                
                if (Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    if (Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    {
                        lnlineno = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }
                // MethodBase.GetCurrentMethod().Name yields this method's own name, so the message
                // identifies it without a hard-coded string.
                loLdcommon.gcErrormessage = "Got Exception, Message : " + ex.Message + Environment.NewLine + "Method Name:" + MethodBase.GetCurrentMethod().Name + ", Line No : " + lnlineno.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // lcsql holds the last query built before the failure, which ties the log entry to
                // that statement.
                loLdcommon.WriteToErrorLog("Error in Method :  " + MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcsql);

                return (DataSet)null;
            }
            finally
            {
                // Finally runs after every return above, including the early ones and the
                // successful path. Every call therefore leaves loLdcommon without a connection or
                // an adapter.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = ((Oracle.ManagedDataAccess.Client.OracleConnection)(null));
            }
        }

    #endregion

    #region " Get Dalvezo Client Payment Beyond Period-DataTable "
/// <summary>
/// Get Payin Details From Tables
/// </summary>
/// <param name="tcClientCode"> Varchar2 ClientCode</param>
/// <param name="tcUserAction"> Varchar2 UserAction</param>
/// <param name="tcCalledFrom"> Varchar2 CalledFrom</param> 
/// <param name="loLdcommon">Ldcommon.ldclasslibrary</param> 
/// <returns>Returns a DataTable if its a success else null.</returns>
/// <remarks></remarks>
      
        public DataTable Dalvezo_Client_Previous_PayDetails(string tcClientCode, string tcUserAction, String tcCalledFrom, Ldcommon.ldclasslibrary loLdcommon)
        {

            // As in Dalvezo_Client_Details, this sits outside the try so the catch can log the SQL
            // that failed.
            string lcsql = String.Empty;

            try
            {
                // Returning here still runs the finally block, which disposes and clears gcConn.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open.";
                    return null;
                }
                //Checks whether it is a 64-bit Operating System. If it is then it checks, whether it is a 64-bit Application//
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "This Application is Not 64-Bit, Please Contact Support Team";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                DataTable ldtPrevBillDetails = new DataTable();
                lcsql = String.Empty;

                // Only actions "E" and "I" run the query. Any other value returns the new, empty
                // DataTable rather than null, so callers must check gcErrormessage to tell the two
                // apart.
                if (tcUserAction == "E" || tcUserAction == "I")
                {
                    // invpath comes from the routing row in effect at SYSDATE: its start is on or
                    // before SYSDATE and its end is open or still ahead. The inner ORDER BY runs
                    // before ROWNUM = 1, so when two rows are in effect, the one with the later
                    // ROUTING_WEF wins.
                    lcsql = @"SELECT cm.clientcode,
                    (
    SELECT invpath 
    FROM (
        SELECT sm.invpath 
        FROM SETTLEMENT_ROUTING_DETAILS sm 
        WHERE sm.CLIENTCODE = :pclientcode 
          AND sm.ROUTING_WEF <= SYSDATE 
          AND (sm.ROUTING_TO IS NULL OR sm.ROUTING_TO >= SYSDATE) 
        ORDER BY sm.ROUTING_WEF DESC
    ) WHERE ROWNUM = 1
) AS invpath
,
                

                (SELECT max(to_date(sett_No,'dd/mm/yyyy hh24:mi:ss')) as sett_No from client_sett_mst  b 
                        where b.trx_type='10'  and b.sett_No <> '2002205' and b.partycode = :pclientcode) as sett_no,  
                to_date((SELECT max(to_date(sett_No,'dd/mm/yyyy hh24:mi:ss')) as sett_No from client_sett_mst  b 
                        where b.trx_type='10'  and b.sett_No <> '2002205' and b.partycode = :pclientcode) ,'dd/mm/yyyy hh24:mi:ss') as setdt,
                (SELECT  max(to_date(sett_type,'dd/mm/yyyy hh24:mi:ss')) as sett_type from client_sett_mst  b 
                        where b.trx_type='10' and b.sett_No <> '2002205'  and b.partycode = :pclientcode) as  sett_type,
                                    cm.voudt,cm.voucherentryflag,cm.loginname, cm.narration
                                    FROM ledger cm 
                                    WHERE cm.partycode = :pclientcode ";
                    // Rows must carry the client code in both partycode and acname, have a
                    // narration, and match this product, this user and IS_ACCOUNT 'D'.
                    lcsql +=
              @"
                            and acname = :pclientcode ";
                    lcsql +=
              @"
                            and narration is not null";
                    lcsql +=
              @"
                            and product ='CMBILLVALAN'
                            and ldauserid='IntraProcess_Task'
                            and IS_ACCOUNT = 'D'";
                    // Calls marked "API" skip the filter text from Loginoperatorfilter, so their
                    // query is limited only by the client conditions above.
                    if (tcCalledFrom != "API")
                    {
                        lcsql += loLdcommon.Loginoperatorfilter("cm.loginname", "cm.partycode", 1, true);
                    }

                
                    // The query text only names :pclientcode, so pfirmnumber is bound only if the
                    // appended filter text contains that placeholder.
                    loLdcommon.moDataadapter = CreateClientBoundAdapter(lcsql, loLdcommon.gcConn, tcClientCode, loLdcommon.gcFirmnumber);
                    int rowCount = loLdcommon.moDataadapter.Fill(ldtPrevBillDetails);
                    
                    // The row count is appended directly, for example "Success3" for three rows,
                    // so callers should test the prefix rather than compare the whole message.
                    loLdcommon.gcErrormessage = "Success" + ldtPrevBillDetails.Rows.Count.ToString();
                    
                }
                else
                {
                    loLdcommon.gcErrormessage = "Please Provide Correct UserAction";
                }


                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Clearing lcsql here has no effect on the table that is returned.
                lcsql = null;

                return ldtPrevBillDetails;
            }
            catch (Exception ex)
            {
                // This line-number lookup is the same as in Dalvezo_Client_Details: it stays 0
                // when the trace has no ":line N" text.
                int lnlineno = 0;
                
                if (Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    if (Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    {
                        lnlineno = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }
                loLdcommon.gcErrormessage = "Got Exception, Message : " + ex.Message + Environment.NewLine + "Method Name:" + MethodBase.GetCurrentMethod().Name + ", Line No : " + lnlineno.ToString();

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loLdcommon.WriteToErrorLog("Error in Method :  " + MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcsql);

                return (DataTable)null;
            }
            finally
            {
                // This runs on every return path, including the wrong-action path, so the caller
                // needs a new open connection for the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = ((Oracle.ManagedDataAccess.Client.OracleConnection)(null));
            }
        }

    #endregion

        /// <summary>
        /// Builds a name-bound command on the given connection and adds only the parameters whose
        /// placeholders appear in the SQL text. Every query in this class goes through here instead
        /// of placing the client or firm values into the SQL string.
        /// </summary>
        private static OracleDataAdapter CreateClientBoundAdapter(string tcSql, OracleConnection toConnection, string tcClientCode, object toFirmnumber)
        {
            OracleCommand loCommand = new OracleCommand(tcSql, toConnection);
            // With BindByName on, ":pclientcode" can appear several times in one statement and is
            // still bound once. The routing query in Dalvezo_Client_Previous_PayDetails depends
            // on this.
            loCommand.BindByName = true;
            // This is a plain substring test, so a placeholder written anywhere in the text,
            // including text appended by Loginoperatorfilter, leads to its parameter being added.
            if (tcSql.Contains(":pclientcode"))
            {
                // A null client code is bound as DBNull.Value, so no row can match it in the
                // equality filters.
                loCommand.Parameters.Add("pclientcode", OracleDbType.Varchar2).Value = (object)tcClientCode ?? DBNull.Value;
            }
            if (tcSql.Contains(":pfirmnumber"))
            {
                // The firm number is passed as an object and converted with Convert.ToString
                // before it is bound as Varchar2.
                loCommand.Parameters.Add("pfirmnumber", OracleDbType.Varchar2).Value = Convert.ToString(toFirmnumber);
            }
            return new OracleDataAdapter(loCommand);
        }

}
