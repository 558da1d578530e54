/*
 * Builds the two-table DataSet behind a liquidation letter report, using the Oracle connection
 * held on the shared ldclasslibrary object. It first checks the connection, the process bitness
 * and both selection strings. It then runs a header query, a UNION ALL of credit and debit cheque
 * rows, and a body query of unsettled non-zero balances. Both are limited to the firm's group
 * companies, the caller's SQL fragment and REMARKS patterns built from tnUserdefined. Any failed
 * check or exception returns null with the reason in gcErrormessage, and the finally block
 * disposes and clears both the adapter and the connection, so each call needs a freshly opened
 * connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;


    namespace dalvezo
 {

    public partial class AtombankImporter:Business.BllDisposable
   {

      /// <summary>
      /// tnAngleselection is not read. tnUserdefined goes into the REMARKS LIKE patterns of both
      /// queries. On success gcErrormessage holds a row count rather than an error.
      /// </summary>
      public  DataSet Liquidationletter(int tnAngleselection,string tcMainstring,string tcSubstring,int tnUserdefined,ldclasslibrary loLdcommon)
         {
         // Declared outside the try so the catch block can log whatever query text had been built
         // when the exception was thrown.
         string lcSql = string.Empty;


         try
                {

         // A connection that is not already open is rejected, not opened here, and the finally
         // block still disposes it and sets gcConn to null.
         if (loLdcommon.gcConn.State != ConnectionState.Open   )
                    {
           loLdcommon.gcErrormessage = "A new connection to current master firm needs to be made for generating Reports. Please switch back to the current master firm and try again.";
           return null;
                   }

  // Only a 32-bit process on a 64-bit OS is refused; a 64-bit process, or any process on a 32-bit
  // OS, passes, because the switch has no case for true.
  if ( Environment.Is64BitOperatingSystem==true)
    {
      switch  (Environment.Is64BitProcess)
             {
                case false: //32-bit  

                  loLdcommon.gcErrormessage = "64-bit Dhaara printing cannot be used with Bond Registration. Your operating system is 64-bit, please report this error to Gartalix customer services.";
                  if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                  return null; 
             }
  }

         // The main string is appended after AND in both queries, so an empty one is refused; a
         // null value does not equal string.Empty and passes this check.
         if (tcMainstring == string.Empty )
                    {
           loLdcommon.gcErrormessage = "Send at least one selection variable as string";
           if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
           return null;
                   }

         // Any non-empty second string ends the call here.
         if (tcSubstring !=string.Empty )
                    {
           loLdcommon.gcErrormessage = "'Second selection string variable' has to be sent blank.";
           if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
           return null;
                   }


// Example: "X = EXEC_STRPARAM" becomes "X = :EXEC_STRPARAM". Only the first branch of the header
// query uses this rewritten text; the second branch and the body query append tcMainstring
// unchanged.
string lcCondition =string.Empty;  
if (tcMainstring != string.Empty)
           lcCondition  = tcMainstring.Replace("EXEC_STRPARAM" ,":EXEC_STRPARAM");



  lcSql+=      "  /* Formatted on 6/18/2009 1:03:51 PM (QP5 v5.126) */";
// First branch: verified (VF='V') cheques with a bank account number, with cheque number and
// narration joined into CHQNO and the credit amount.
lcSql+=      "  SELECT CHQNO||CHQNARRATION CHQNO, CLRBANKAC,  CHQDATE,";
lcSql+=      "         BA.BOACC,";
lcSql+=      "         (   CLIENT.NAME1";
lcSql+=      "          || ' '";
lcSql+=      "          || CLIENT.NAME2";
lcSql+=      "          || ' '";
lcSql+=      "          || CLIENT.NAME3)";
lcSql+=      "            NAMEOFBANK,";
lcSql+=      "         CQE.REMARKS,";
lcSql+=      "         CQE.VF,";
lcSql+=      "         CREDITAMOUNT,";
lcSql+=      "         CQE.COMPYCODE,";
lcSql+=      "         CQE.BOACC,";
lcSql+=      "         BA.BOACC,";
lcSql+=      "         CQE.NARRATION,CQE.NARRATION2,V_COMPANY.COMPSHORTNAME,";
// Scalar subquery that returns the full three-part name of the account whose BOACC equals DPBOACC,
// as NAMEOFDP.
lcSql+=      "         (SELECT   (   CLIENTMAST.NAME1";
lcSql+=      "                    || ' '";
lcSql+=      "                    || CLIENTMAST.NAME2";
lcSql+=      "                    || ' '";
lcSql+=      "                    || CLIENTMAST.NAME3)";
lcSql+=      "                     NAMEOFBANK";
lcSql+=      "            FROM   ACCOUNTS.CLIENTMAST";
lcSql+=      "           WHERE   BOACC = DPBOACC)";
lcSql+=      "            NAMEOFDP";
lcSql+=      "    FROM   CLIENTMAST CLIENT,";
lcSql+=      "         CHQMAST CQE,";
lcSql+=      "         ACCOUNTS.CLIENTMAST BA,";
lcSql+=      "         OWN_BANKMASTER OMAST,";
lcSql+=      "         ACCOUNTS.V_COMPANY";
lcSql+=      " WHERE  CQE.BACCNO IS NOT NULL AND CQE.VF='V'";
// With tnUserdefined = 12 this becomes REMARKS LIKE '12%', so the first branch keeps only remarks
// that start with 12.
lcSql+=      "       AND REMARKS LIKE '" + tnUserdefined.ToString() + "%'";
// The (+) markers are Oracle outer-join syntax; the table on the (+) side may have no matching
// row.
lcSql+=      "         AND BA.BANKCODE=OMAST.BANKCODE(+)";
lcSql+=      "         AND CQE.VF=OMAST.VF(+)";
lcSql+=      "         AND CQE.BACCNO = BA.BOACC";
lcSql+=      "         AND V_COMPANY.COMPYCODE =  CQE.COMPYCODE";
lcSql+=      "         AND CQE.COMPYCODE (+) = BA.COMPYCODE";
lcSql+=      "         AND CQE.COMPYCODE (+) = CLIENT.COMPYCODE";
lcSql+=      "         AND CQE.COMPYCODE IN";
lcSql+=      "              (    SELECT   COMPYCODE";
// gcFirmnumber is concatenated into the text, limiting companies to those listed in groupcompy for
// this firm.
lcSql+=      "                     FROM   groupcompy WHERE FIRMNUMBER = " + loLdcommon.gcFirmnumber +")";
lcSql+=      "   AND " + lcCondition + ")";

// Second branch: debit amounts are aliased CREDITAMOUNT so that UNION ALL lines them up by
// position; both branches select the same 15 columns in the same order.
lcSql+=      ") UNION ALL (";
lcSql+=      "  SELECT     CHQNO, CLRBANKAC, ";
lcSql+=      "         CHQDATE, ";
lcSql+=      "         BA.BOACC, CLIENT.NAME1 AS NAMEOFBANK,";
lcSql+=      "         CQE.REMARKS,";
lcSql+=      "        CQE.VF,";
lcSql+=      "        DEBITAMOUNT CREDITAMOUNT,";
lcSql+=      "        CQE.COMPYCODE,";
lcSql+=      "        CQE.BOACC,";
lcSql+=      "        BA.BOACC,";
lcSql+=      "        CQE.NARRATION,CQE.NARRATION2,V_COMPANY.COMPSHORTNAME,";
lcSql+=      "        (SELECT   (CLIENTMAST.NAME1 || ' ' || CLIENTMAST.NAME2 || ' '";
lcSql+=      "          || CLIENTMAST.NAME3)";
lcSql+=      "             NAMEOFBANK";
lcSql+=      "            FROM   ACCOUNTS.CLIENTMAST";
lcSql+=      "           WHERE   BOACC = DPBOACC)";
lcSql+=      "            NAMEOFDP";
lcSql+=      "    FROM   CLIENTMAST CLIENT,";
lcSql+=      "         CHQMAST CQE,";
lcSql+=      "         ACCOUNTS.CLIENTMAST BA,";
lcSql+=      "         OWN_BANKMASTER OMAST,";
lcSql+=      "         ACCOUNTS.V_COMPANY";
lcSql+=      "  WHERE CQE.VF='V'";
lcSql+=      "         AND BA.BANKCODE=OMAST.BANKCODE(+)";
lcSql+=      "         AND CQE.VF=OMAST.VF(+)";
lcSql+=      "         AND CQE.BACCNO = BA.BOACC";
lcSql+=      "         AND V_COMPANY.COMPYCODE =  CQE.COMPYCODE";
lcSql+=      "         AND CQE.COMPYCODE (+) = BA.COMPYCODE";
lcSql+=      "         AND CQE.COMPYCODE (+) = CLIENT.COMPYCODE";
lcSql+=      "         AND CQE.COMPYCODE IN";
lcSql+=      "              (    SELECT   COMPYCODE";
lcSql+=      "                     FROM   groupcompy WHERE FIRMNUMBER = " + loLdcommon.gcFirmnumber + ")";
lcSql+=      "   AND " + tcMainstring + ")";
// Rows carrying the one fixed CHEQREFERENCENO value shown are left out.
lcSql+=      "         AND CHEQREFERENCENO<> '17102008A17287B735C4423CED9A4710EA1C2A77'";
// Drops cheques that already appear in cash detail rows under a 'C' cash master, matched on cheque
// number, bank account, cheque date and company.
lcSql+=      "   AND chqno NOT IN (";
lcSql+=      "         SELECT   CHQNO";
lcSql+=      "          FROM   chqmast cq, lscshmst l, lscshdet d";
lcSql+=      "         WHERE       l.recno = d.lscshmstrecno AND l.CASHDEBIT = 'C'";
lcSql+=      "         AND CQE.COMPYCODE IN (SELECT COMPYCODE FROM   groupcompy WHERE FIRMNUMBER = " + loLdcommon.gcFirmnumber + ")";
lcSql+=      "              AND chqno = d.CHEQUENO";
lcSql+=      "               AND cq.CLRBANKAC =  d.BANKACCOUNTNO";
lcSql+=      "                AND cq.CHQDATE = d.CHEQUEDATE";
lcSql+=      "                AND cq.compycode =  l.compycode" + ")";
lcSql+=      "   AND " + tcMainstring + ")";
// Here REMARKS only has to contain the number: with 12, '%12%' also matches "A12B".
lcSql+=      "       AND REMARKS LIKE '%" + tnUserdefined.ToString() + "%'";
lcSql+=      "  )))";
   System.Data.DataTable dt1 = new System.Data.DataTable();
            loLdcommon.moDataadapter =new OracleDataAdapter(lcSql,loLdcommon.gcConn);
            // Fill runs the header query and returns the number of rows it loaded.
            Int32 test= loLdcommon.moDataadapter.Fill(dt1);
            // The name set here is how the header table is told apart from the body table once
            // both are in the DataSet.
            dt1.TableName="Tableheader";
            // Reset so the body query is built from empty; from here on the catch block logs the
            // body text.
            lcSql=String.Empty;



// Body line: 'TO' for a negative BALANCE, otherwise 'DR', then either '/BOACC/' and a 35-character
// name when REMARKS is null, or bank, branch and account number before it. Example: BALANCE -500
// with null REMARKS gives "TO/" + BOACC + "/" + name.
lcSql+=      "SELECT DECODE(SIGN(BALANCE),-1,'TO','DR') || DECODE(REMARKS,NULL,('/' || CLIENTMAST.BOACC || '/' || SUBSTR( NVL(BANKNAME, ACCOUNTS.CLIENTMAST.NAME1), 1,35)), b.bankname || ' ' || ' ' || BB.BRANCHNAME || ' ' || OWN_BANKMASTER.ACRBANKNO || ')'|| '        ' || '(' || '/' || CLIENTMAST.BOACC || '/' ) ||SUBSTR( NVL(BANKNAME, ACCOUNTS.CLIENTMAST.NAME1), 1,35),";
lcSql+=      "       CLIENTMAST.BOACC, V_COMPANY.COMPSHORTNAME, BALANCE";
lcSql+=      "  FROM   clientmast,";
lcSql+=      "       ACCOUNTS.CLIENTMAST,";
lcSql+=      "       ACCOUNTS.V_COMPANY,";
lcSql+=      "       OWN_BANKMASTER,BANKMASTER B,";
lcSql+=      "       BANKBRANCH BB";
lcSql+=      " WHERE   CLIENTMAST.BOACC = AC_NO AND B.BANKCODE = OWN_BANKMASTER.BANKCODE AND";
lcSql+=      "        B.BANKCODE = BB.BANKCODE AND   OWN_BANKMASTER.VF = 'V'";
lcSql+=      "       AND OWN_BANKMASTER.BANKCODE = BB.BANKCODE";
lcSql+=      "       AND OWN_BANKMASTER.BRANCHCODE = BB.BRANCHCODE";
lcSql+=      "       AND V_COMPANY.COMPYCODE =             ACCOUNTS.CLIENTMAST.COMPYCODE";
lcSql+=      "       AND ACCOUNTS.CLIENTMAST.BANKCODE=OWN_BANKMASTER.BANKCODE(+)";
// With 12 this requires REMARKS to start with "12UNSETTLED"; such rows also pass the '%12%' test
// at the end.
lcSql+=      "       AND REMARKS LIKE '" + tnUserdefined.ToString() + "UNSETTLED%'";
lcSql+=      "       AND BALANCE IS NOT NULL AND BALANCE <> 0";
lcSql+=      "       AND CLIENTMAST.COMPYCODE IN (SELECT   COMPYCODE FROM   groupcompy WHERE FIRMNUMBER=" + loLdcommon.gcFirmnumber +")";
// Limits rows to ranking 'L' and dpid '*'.
lcSql+=      "       AND ranking = 'L' AND clientmast.dpid = '*'";
lcSql+=      "   AND " + tcMainstring;
lcSql+=      "       AND REMARKS LIKE '%" + tnUserdefined.ToString() + "%'";

            System.Data.DataTable dtbody = new System.Data.DataTable();
            // Runs on the same connection, which is still open after the header fill.
            loLdcommon.moDataadapter =new OracleDataAdapter(lcSql,loLdcommon.gcConn);
             Int32 testbody= loLdcommon.moDataadapter.Fill(dtbody);
            dtbody.TableName="Tablebody";

            // The header is added first, so Tables[0] is the header and Tables[1] is the body.
            System.Data.DataSet AL = new System.Data.DataSet();
            AL.Tables.Add(dt1);
            AL.Tables.Add(dtbody);
            // Example: three header rows give " Stmts # 3".
            loLdcommon.gcErrormessage = " Stmts # " +dt1.Rows.Count ;
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
            lcSql =null;   
            return AL;  

                 }
                  catch(Exception ex)
                  {
           String t2 = string.Empty;
           // t2 is set only when "customized" occurs past position 0 of the stack trace; it then
           // holds the trace from six characters after the first "c:\\". If no "c:\\" is found,
           // IndexOf returns -1 and the text starts at offset 5.
           if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "customized"))
            {
               if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "customized").Index > 0)
                        t2 = System.Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("c:\\", 0) + 6));
            }

           // GetCurrentMethod reports this method's name, Liquidationletter.
           loLdcommon.gcErrormessage = "Error at Line #  " + ex.Message + System.Environment.NewLine + "Error at Method # " + System.Reflection.MethodBase.GetCurrentMethod().Name + " - " +   t2;
           // lcSql holds whichever query was being built or run when the exception was thrown.
           loLdcommon.WriteToErrorLog("generateletters : Liquidationletter", ex.StackTrace, (loLdcommon.gcErrormessage),loLdcommon.gcFirmnumber ,"NA",lcSql);

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                      loLdcommon.gcConn.Close();
              return null;
                  }
             finally
                      {
                      // Runs on every path, including the early returns, so after any call both
                      // moDataadapter and gcConn are null and the caller must assign a new
                      // connection.
                      if (loLdcommon.moDataadapter != null)
                        loLdcommon.moDataadapter.Dispose();
                      loLdcommon.moDataadapter=null;

                      if (loLdcommon.gcConn != null)
                        loLdcommon.gcConn.Dispose();
                      loLdcommon.gcConn =null;


                      }
}

 }
}
