/*
 * Reads voucher allocation lines from an Oracle database through the connection held by an
 * ldclasslibrary object and returns them as named DataTables. Each public method checks the
 * connection state and the process bitness, builds a SQL string, binds the firm number and
 * financial year from that same object, and fills a table through an adapter stored back on it.
 * Each method then rewrites four text columns in every row: rows whose MA_SPECIFIC flag is 1 go
 * through DecryptText, and the others are only trimmed. Every failure returns null and sets
 * gcErrormessage; every catch block also closes the connection and writes to the error log.
 * getcashbankdetails closes the connection on success as well, so the connection has to be
 * reopened before a later call.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Linq;
using Microsoft.VisualBasic;
using Ldcommon;

namespace dalbedor
{
    /// <summary>
    /// Has no state of its own. The connection, firm number, financial year, adapter and error
    /// message it reads or changes all live on the ldclasslibrary passed into each call.
    /// </summary>
    public class Entireexport :Business.BllDisposable
    {
        public Entireexport()
        {

        }
        /// <summary>
        /// get financial voucher
        /// </summary>
        public DataTable getFinancialstatement(DateTime tdStartdate, DateTime tdEnddate, ldclasslibrary loLdcommon,int tnDatasessionid)
        {
            // Declared outside the try so the catch can pass the SQL text to the error log. That
            // text is empty if the failure happened before the string was built.
            var lcStringCommand = string.Empty;
            try
            {
                // An open connection is a precondition. Without one, the method returns null with
                // code E0005 and leaves the connection as it is.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "E0005";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is refused with code E0181. The connection is
                // closed before null is returned, so the caller must reopen it.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "E0181";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                string lcDaterange = "", lcVouchernumber, lcLedger, lcEffectleger, lcEffectCostcenter;                
                var lottogrossdata = new DataTable();                
                // The two dates are formatted as text and spliced into the SQL, not bound. Only
                // the firm number and financial year below are bind variables.
                lcDaterange = "(SELECT TO_DATE('" + tdStartdate.ToString("dd-MMM-yyyy") + "','DD-MM-YYYY') FROM DUAL) AND (SELECT TO_DATE('" + tdEnddate.ToString("dd-MMM-yyyy") + "','DD-MM-YYYY') FROM DUAL)";

                // DISTINCT drops duplicate rows that the joins can produce. DECODE negates
                // allocations whose MA_TYPE is 'INC': an MA_AMOUNT of 250 of that type comes back
                // as -250 in AMOUNT, while other types keep their sign. NVL turns a missing ledger
                // flag into 0, which later selects the plain path.
                lcStringCommand += " SELECT DISTINCT NVL(LG.MA_SPECIFIC,0)MA_SPECIFIC,MF_VOUCHERNUMBER,TO_CHAR(MF_VOUCHERDATE,'DD/MM/YYYY')MF_VOUCHERDATE,DECODE(MA_TYPE,'INC',-MA_AMOUNT,MA_AMOUNT) AMOUNT,";
                lcStringCommand += " MF_EFFECTLEDGER,MF_EFFECTCOSTCENTER,MR_LEDGERSHORTNAME MF_LEDGERSHORTNAME,MR_EFFECTLEDGERSHORTNAME MF_EFFECTLEDGERSHORTNAME,MR_COSTCENTERSHORTNAME,MR_EFFECTCOSTCENTERSHORTNAME MF_EFFECTCOSTCENTERSHORTNAME,MF_VOUCHERREF,MF_CHEQUENUMBER, TO_CHAR(MF_CHEQUEDATE,'DD/MM/YYYY')MF_CHEQUEDATE                            ";
                // The scalar subquery takes a description for this voucher from MCUSTOMERREF.
                // ROWNUM=1 keeps it to one row, so several matches can't raise a too-many-rows
                // error, and NVL falls back to MF_NARRATION when there is no match.
                lcStringCommand += " ,NVL((SELECT VR_DESCRIPTION FROM MCUSTOMERREF WHERE SE_TABLENAME='MFINTRANS' AND NVL(SE_FORMID,0)=0 AND REF_REFERENCE_ID=MFINTRANS.MF_VOUCHERNUMBER  AND VR_COLUMNNAME='ARDESCRIPTION' AND ROWNUM=1)       ";
                // MCY_AMOUNT adds the GST amount to the allocation amount without the INC sign
                // change used for AMOUNT. For example, 100 plus 18 GST gives 118.
                lcStringCommand += " ,MF_NARRATION)MF_NARRATION,MA_AMOUNT+MA_GST_AMOUNT  MCY_AMOUNT,NVL(USR.SE_NAME,'') SE_NAME         ";
                lcStringCommand += " FROM MFINTRANS                                                                                       ";
                lcStringCommand += " JOIN MFINTRANSALLOC ON MA_INTRANSNUMBER=MF_INTRANSNUMBER  AND MA_FIRMNUMBER=MF_FIRMNUMBER AND MA_FINYEAR=MF_FINYEAR   ";
                // The MR derived table collapses MFINTRANSREC rows to one per distinct combination
                // of ledger, cost centre, name and reference columns. It is then joined on the
                // ledger in MA_SPECIFIC and on the transaction's reference number.
                lcStringCommand += " JOIN ( SELECT MR_LEDGERNUMBER,MR_LEDGERSHORTNAME,MR_COSTCENTERNUMBER,MR_COSTCENTERSHORTNAME,MR_EFFECTLEDGERNUMBER,MR_EFFECTLEDGERSHORTNAME,    ";
                lcStringCommand += " MR_EFFECTCOSTCENTERNUMBER,MR_EFFECTCOSTCENTERSHORTNAME,MA_SPECIFIC,MA_INTRANSREFNUMBER FROM MFINTRANSALLOC    ";
                lcStringCommand += " LEFT JOIN   MFINTRANSREC  ON MR_INTRANSREFNUMBER=MA_INTRANSREFNUMBER AND MR_FIRMNUMBER=MA_FIRMNUMBER AND MR_FINYEAR=MA_FINYEAR     ";
                lcStringCommand += "   GROUP BY MR_LEDGERNUMBER,MR_LEDGERSHORTNAME,    ";
                lcStringCommand += " MR_COSTCENTERNUMBER,MR_COSTCENTERSHORTNAME,MR_EFFECTLEDGERNUMBER,MR_EFFECTLEDGERSHORTNAME,MR_EFFECTCOSTCENTERNUMBER,MR_EFFECTCOSTCENTERSHORTNAME,MA_SPECIFIC,MA_INTRANSREFNUMBER ) MR ON MA_SPECIFIC=MR_LEDGERNUMBER AND MA_INTRANSREFNUMBER=MF_INTRANSREFNUMBER ";
                // Joining MLEDGER supplies LG.MA_SPECIFIC, the flag the loop reads, and the user
                // id used to find SE_NAME. The LEFT JOIN keeps ledgers that have no matching user.
                lcStringCommand += " JOIN MLEDGER LG ON LG.MR_LEDGERNUMBER=MR.MA_SPECIFIC  AND LG.MR_FIRMNUMBER=MA_FIRMNUMBER AND LG.MR_FINYEAR=MA_FINYEAR  ";
                lcStringCommand += " LEFT JOIN MASTERSETUP USR ON LG.MA_USERID=USR.MA_USERID  ";
                lcStringCommand += " WHERE MF_VOUCHERDATE BETWEEN " + lcDaterange + " AND MF_FIRMNUMBER=:tcFirmnumber ";
                lcStringCommand += " AND MF_FINYEAR=:tnFinancialyear ";
                // Excludes transactions that a payroll row with ORDER_TRANS_STATUS 3 references
                // for the same firm and year. The IS NOT NULL filter matters: with NOT IN, a
                // single null in the subquery would make the test unknown for every row, and
                // nothing would be returned.
                lcStringCommand += " AND MF_INTRANSNUMBER NOT IN (SELECT ORDER_TRANSNUMBER FROM EMP_PAYROLL_PROCESS WHERE ORDER_TRANS_CMPNY_CODE=MF_FIRMNUMBER AND ORDER_FINYEAR= MF_FINYEAR AND ORDER_TRANS_STATUS=3 AND ORDER_TRANSNUMBER IS NOT NULL )";
                lcStringCommand += " ORDER BY MF_VOUCHERDATE                                                                                                                                                   ";

                // BindByName makes ODP.NET match :tcFirmnumber and :tnFinancialyear by name, not
                // by the order in which they are added.
                var loCommand = new OracleCommand(lcStringCommand, loLdcommon.gcConn) { BindByName = true };
                loCommand.Parameters.Add("tcFirmnumber", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("tnFinancialyear", loLdcommon.gnFinancialyear);
                // The adapter is stored on loLdcommon and replaces any adapter an earlier call
                // left there.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                int lnResult = loLdcommon.moDataadapter.Fill(lottogrossdata);

                // Rewrites four columns of each row in place. The loop reads MA_SPECIFIC, so the
                // query has to keep returning that column.
                for (int i = 0; i <= lottogrossdata.Rows.Count - 1; i++)
                {
                    // A flag of 1 sends the four values through DecryptText. If DecryptText fails
                    // it returns null, the Trim below then throws, and the method lands in its
                    // catch and returns null instead of a partial table.
                    if ((Convert.ToInt32(lottogrossdata.Rows[i]["MA_SPECIFIC"]) == 1))
                    {
                        lcLedger = DecryptText(lottogrossdata.Rows[i]["MF_LEDGERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcEffectleger = DecryptText(lottogrossdata.Rows[i]["MF_EFFECTLEDGERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcEffectCostcenter = DecryptText(lottogrossdata.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcVouchernumber = DecryptText(lottogrossdata.Rows[i]["MF_VOUCHERNUMBER"]?.ToString(), tnDatasessionid, loLdcommon);
                    }
                    else
                    {
                        // Convert.ToString turns a DBNull column into an empty string, so the Trim
                        // calls below don't fail on missing names.
                        lcLedger = Convert.ToString(lottogrossdata.Rows[i]["MF_LEDGERSHORTNAME"]);
                        lcEffectleger = Convert.ToString(lottogrossdata.Rows[i]["MF_EFFECTLEDGERSHORTNAME"]);
                        lcEffectCostcenter = Convert.ToString(lottogrossdata.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"]);
                        lcVouchernumber = Convert.ToString(lottogrossdata.Rows[i]["MF_VOUCHERNUMBER"]);
                    }

                    lottogrossdata.Rows[i]["MF_LEDGERSHORTNAME"] = lcLedger.Trim();
                    lottogrossdata.Rows[i]["MF_EFFECTLEDGERSHORTNAME"] = lcEffectleger.Trim();
                    lottogrossdata.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"] = lcEffectCostcenter.Trim();
                    lottogrossdata.Rows[i]["MF_VOUCHERNUMBER"] = lcVouchernumber.Trim();
                }
                // Marks the rewritten rows as unchanged, so the returned table carries no pending
                // edits.
                lottogrossdata.AcceptChanges();
                // The name identifies the table when it is added to a DataSet or written as XML.
                // DataTable.WriteXml refuses an unnamed table.
                lottogrossdata.TableName = "financialstatement";
                // On success, gcErrormessage is overwritten with a marker plus the row count; 12
                // rows gives "LETS TRY12". An earlier message therefore doesn't survive a
                // successful call.
                loLdcommon.gcErrormessage = "LETS TRY" + lottogrossdata.Rows.Count.ToString();
                return lottogrossdata;
            }
            catch (Exception ex)
            {
                // The location stays 0 unless the stack trace ends in ":line N". Otherwise it is
                // that number N.
                var lnLoction = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line (\d+)$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0)
                    {
                        lnLoction = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }
                // Combines the exception text, the method name from reflection and the extracted
                // line number. The same text is passed to the error log below.
                loLdcommon.gcErrormessage = "Error : " + ex.Message + " :" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Line number:" + lnLoction.ToString();

                // Because the connection is closed after any exception, the caller must reopen it
                // before the next call.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // The log gets the SQL text built so far, which lets the failing query be
                // reproduced. The user id and login IP are joined with no separator.
                loLdcommon.WriteToErrorLog("Error Location:getFinancialstatement", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcStringCommand);
                return null;
            }
        }
        /// <summary>
        /// Maps a coded string to text using two character tables. The first character picks where
        /// a window starts in the first table; each later character is looked up in the second
        /// table and replaced by the window character at the same position. The result is one
        /// character shorter than the input, so a 5-character input yields 4 characters.
        /// </summary>
        private string DecryptText(string lcString, int tnDatasessionid, ldclasslibrary loLdcommon)
        {
            try
            {
                string lcJumbledText = null;
                string lcActualText = null;
                string lcJumbledChar = null;
                int lnStartPos = 0;
                int lnLen = 0;
                int lnjumbleLen = 0;
                string lcJumbleString = null;
                int lnjumblePos = 0;
                string lcDescryptChar = null;
                string lcDecryptString = null;

                lcActualText = "Z0YIDCJXMRSNULVAKP1Q3E672T5948B-";
                lcJumbledText = "a2bcdefg1h3ij4klmnopqr" + "56" + "s78t9" + "uvwxyz" + "uvwxyz";
                // InStr is 1-based and case-sensitive here, and returns 0 when the key character
                // isn't in the table. A null or empty input makes Substring throw, which ends in
                // the catch with a null result. A DBNull column arrives here as an empty string.
                lnStartPos = Strings.InStr(lcActualText, lcString.Substring(0, 1), CompareMethod.Binary);
                // The table is doubled so that the window from the key's position wraps round; the
                // 59-character window is clipped at the doubled table's end.
                lcActualText += lcActualText;
                // When the key isn't found, the window is the whole doubled table, so later
                // positions count from its first character.
                if (lnStartPos > 0) lcActualText = Strings.Mid(lcActualText, lnStartPos, 59);
                lcDecryptString = "";
                // Counts the characters after the key. The loop starts at index 1, so the key
                // itself never appears in the output.
                lnLen = Strings.Len(lcString) - 1;
                for (lnjumbleLen = 1; lnjumbleLen <= lnLen; lnjumbleLen++)
                {
                    // Each character is upper-cased before it is looked up in the second table
                    // with a binary, case-sensitive comparison.
                    lcJumbleString = Strings.UCase(lcString.Substring(lnjumbleLen, 1));
                    lnjumblePos = Strings.InStr(lcJumbledText, lcJumbleString, CompareMethod.Binary);
                    if (lnjumblePos != 0)
                    {
                        // InStr positions are 1-based and Substring is 0-based, hence the minus
                        // one. A position beyond the end of a clipped window makes Substring
                        // throw, and the method then returns null.
                        lcDescryptChar = lcActualText.Substring((lnjumblePos) - 1, 1);
                    }
                    else
                    {
                        // A character missing from the second table passes through unchanged, in
                        // its upper-cased form.
                        lcDescryptChar = lcJumbleString;
                    }
                    lcDecryptString = lcDecryptString + lcDescryptChar;
                }

                // The output is lower-cased and then title-cased by the current culture, so each
                // word starts with a capital. The same input can give different output under
                // cultures with special casing rules.
                lcDecryptString = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lcDecryptString.ToLower());
                return lcDecryptString;
            }
            catch (Exception ex)
            {
                // Uses the same line-number extraction as getFinancialstatement. Conversion.Val
                // only turns the match index into a number for the greater-than-zero test.
                var lnLoction = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line (\d+)$"))
                {
                    if (Conversion.Val(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Index) > 0)
                    {
                        lnLoction = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Function Name:" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Line number:" + lnLoction.ToString();

                // A failure while mapping a single value also closes the shared connection, before
                // the caller's own catch runs.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The SQL argument is empty because no query runs in this method.
                loLdcommon.WriteToErrorLog("Error Location:" + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress,"");
                return null;
            }

        }
        /// <summary>
        /// Builds the same joins and payroll exclusion as getFinancialstatement and also returns
        /// MF_INTRANSNUMBER as INTRANSNUMBER. The table is named before it is filled.
        /// </summary>
        public DataTable getcashbankdetails(DateTime tdStartdate, DateTime tdEnddate, int tnDatasessionid, ldclasslibrary loLdcommon)
        {
            // The bitness check comes before the connection check here. A 32-bit process therefore
            // gets E0181 whatever state the connection is in.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "E0181";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }

            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "E0005";
                return null;
            }

            // Declared after the precondition checks, so those early returns never reach the catch
            // or the error log.
            var lcStringCommand = string.Empty;
            try
            {
                DataTable lottogrossdata;
                lottogrossdata = new DataTable() { TableName = "cashbankdetails" };

                lcStringCommand += " SELECT DISTINCT NVL(LG.MA_SPECIFIC,0)MA_SPECIFIC,MF_VOUCHERNUMBER,TO_CHAR(MF_VOUCHERDATE,'DD/MM/YYYY')MF_VOUCHERDATE,DECODE(MA_TYPE,'INC',-MA_AMOUNT,MA_AMOUNT) AMOUNT,";
                lcStringCommand += " MF_EFFECTLEDGER,MF_EFFECTCOSTCENTER,MR_LEDGERSHORTNAME MF_LEDGERSHORTNAME,MR_EFFECTLEDGERSHORTNAME MF_EFFECTLEDGERSHORTNAME,MR_COSTCENTERSHORTNAME,MR_EFFECTCOSTCENTERSHORTNAME MF_EFFECTCOSTCENTERSHORTNAME,MF_VOUCHERREF,MF_CHEQUENUMBER, TO_CHAR(MF_CHEQUEDATE,'DD/MM/YYYY')MF_CHEQUEDATE ";
                lcStringCommand += " ,NVL((SELECT VR_DESCRIPTION  FROM MCUSTOMERREF WHERE SE_TABLENAME='MFINTRANS' AND NVL(SE_FORMID,0)=0 AND REF_REFERENCE_ID=MFINTRANS.MF_VOUCHERNUMBER  AND VR_COLUMNNAME='ARDESCRIPTION' AND ROWNUM=1)";
                lcStringCommand += " ,MF_NARRATION)MF_NARRATION,MA_AMOUNT+MA_GST_AMOUNT  MCY_AMOUNT,NVL(USR.SE_NAME,'') SE_NAME,MF_INTRANSNUMBER  INTRANSNUMBER    ";
                lcStringCommand += " FROM MFINTRANS                                                                                       ";
                lcStringCommand += " JOIN MFINTRANSALLOC ON MA_INTRANSNUMBER=MF_INTRANSNUMBER  AND MA_FIRMNUMBER=MF_FIRMNUMBER AND MA_FINYEAR=MF_FINYEAR   ";
                lcStringCommand += " JOIN ( SELECT MR_LEDGERNUMBER,MR_LEDGERSHORTNAME,MR_COSTCENTERNUMBER,MR_COSTCENTERSHORTNAME,MR_EFFECTLEDGERNUMBER,MR_EFFECTLEDGERSHORTNAME,    ";
                lcStringCommand += " MR_EFFECTCOSTCENTERNUMBER,MR_EFFECTCOSTCENTERSHORTNAME,MA_SPECIFIC,MA_INTRANSREFNUMBER FROM MFINTRANSALLOC    ";
                lcStringCommand += " LEFT JOIN   MFINTRANSREC  ON MR_INTRANSREFNUMBER=MA_INTRANSREFNUMBER AND MR_FIRMNUMBER=MA_FIRMNUMBER AND MR_FINYEAR=MA_FINYEAR     ";
                lcStringCommand += "   GROUP BY MR_LEDGERNUMBER,MR_LEDGERSHORTNAME,    ";
                lcStringCommand += " MR_COSTCENTERNUMBER,MR_COSTCENTERSHORTNAME,MR_EFFECTLEDGERNUMBER,MR_EFFECTLEDGERSHORTNAME,MR_EFFECTCOSTCENTERNUMBER,MR_EFFECTCOSTCENTERSHORTNAME,MA_SPECIFIC,MA_INTRANSREFNUMBER ) MR ON MA_SPECIFIC=MR_LEDGERNUMBER AND MA_INTRANSREFNUMBER=MF_INTRANSREFNUMBER ";
                lcStringCommand += " JOIN MLEDGER LG ON LG.MR_LEDGERNUMBER=MR.MA_SPECIFIC  AND LG.MR_FIRMNUMBER=MA_FIRMNUMBER AND LG.MR_FINYEAR=MA_FINYEAR  ";
                lcStringCommand += " LEFT JOIN MASTERSETUP USR ON LG.MA_USERID=USR.MA_USERID  ";
                // Only the firm number and financial year are bound, matching the bind variables
                // of getFinancialstatement.
                lcStringCommand += " WHERE MF_FIRMNUMBER=:tcFirmnumber ";
                lcStringCommand += " AND MF_FINYEAR=:tnFinancialyear ";
                lcStringCommand += " AND MF_INTRANSNUMBER NOT IN (SELECT ORDER_TRANSNUMBER FROM EMP_PAYROLL_PROCESS WHERE ORDER_TRANS_CMPNY_CODE=MF_FIRMNUMBER AND ORDER_FINYEAR= MF_FINYEAR AND ORDER_TRANS_STATUS=3 AND ORDER_TRANSNUMBER IS NOT NULL )";
                lcStringCommand += " ORDER BY MF_VOUCHERDATE";

                var loCommand = new OracleCommand(lcStringCommand, loLdcommon.gcConn) { BindByName = true };
                loCommand.Parameters.Add("tcFirmnumber", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("tnFinancialyear", loLdcommon.gnFinancialyear);
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                int lnResult = loLdcommon.moDataadapter.Fill(lottogrossdata);
                // The same per-row rewrite as getFinancialstatement, with the same failure path
                // through DecryptText and Trim.
                for (int i = 0; i <= lottogrossdata.Rows.Count - 1; i++)
                {

                    string lcLedger, lcEffectleger, lcEffectCostcenter, lcVouchernumber;
                    if ((Convert.ToInt32(lottogrossdata.Rows[i]["MA_SPECIFIC"]) == 1))
                    {
                        lcLedger = DecryptText(lottogrossdata.Rows[i]["MF_LEDGERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcEffectleger = DecryptText(lottogrossdata.Rows[i]["MF_EFFECTLEDGERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcEffectCostcenter = DecryptText(lottogrossdata.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcVouchernumber = DecryptText(lottogrossdata.Rows[i]["MF_VOUCHERNUMBER"]?.ToString(), tnDatasessionid, loLdcommon);
                    }
                    else
                    {
                        lcLedger = Convert.ToString(lottogrossdata.Rows[i]["MF_LEDGERSHORTNAME"]);
                        lcEffectleger = Convert.ToString(lottogrossdata.Rows[i]["MF_EFFECTLEDGERSHORTNAME"]);
                        lcEffectCostcenter = Convert.ToString(lottogrossdata.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"]);
                        lcVouchernumber = Convert.ToString(lottogrossdata.Rows[i]["MF_VOUCHERNUMBER"]);
                    }

                    lottogrossdata.Rows[i]["MF_LEDGERSHORTNAME"] = lcLedger.Trim();
                    lottogrossdata.Rows[i]["MF_EFFECTLEDGERSHORTNAME"] = lcEffectleger.Trim();
                    lottogrossdata.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"] = lcEffectCostcenter.Trim();
                    lottogrossdata.Rows[i]["MF_VOUCHERNUMBER"] = lcVouchernumber.Trim();
                }

                // The connection is closed on success too, unlike the other two methods. A caller
                // must reopen it before its next call, or that call returns E0005.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The same success marker as getFinancialstatement. AcceptChanges isn't called, so
                // the rewritten rows keep their Modified state.
                loLdcommon.gcErrormessage = "LETS TRY" + lottogrossdata.Rows.Count.ToString();
                return lottogrossdata;
            }
            catch (Exception ex)
            {
                var lnLoction = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line (\d+)$"))
                {
                    if (Conversion.Val(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Index) > 0)
                    {
                        lnLoction = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Function Name:" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Line number:" + lnLoction.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Logs under a fixed location label, together with the SQL text assembled before
                // the failure.
                loLdcommon.WriteToErrorLog("Error Location:getcashbankdetails", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcStringCommand);
                return null;
            }
        }

        /// <summary>
        /// Returns the allocation lines whose voucher date falls within the range, both bound
        /// dates included whole.
        /// </summary>
        public DataTable getJournalvoucher(DateTime tdStartdate, DateTime tdEnddate, int tnDatasessionid, ldclasslibrary loLdcommon)
        {
            var lcStringCommand = string.Empty;
            try
            {
                // Unlike getcashbankdetails, both precondition checks sit inside the try, although
                // neither can reach the catch because both return directly.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "E0181";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "E0005";
                    return null;
                }

                DataTable lotto;
                lotto = new DataTable();

                string ltrans = string.Empty;
                // Adding 0.99999 of a day (about 86,399 seconds) moves the end date to 23:59:59,
                // so vouchers at any time of the last day are within the range. For example,
                // 05-Mar becomes 05-Mar 23:59:59.
                ltrans = "TO_DATE('" + tdStartdate.ToString("dd-MMM-yyyy") + "') AND TO_DATE('" + tdEnddate.ToString("dd-MMM-yyyy") + "') +0.99999";

                // This query joins MFINTRANSREC directly on the reference number, not through the
                // grouped MR table, and none of its joins match on firm or year. It has no ledger,
                // user, description or payroll joins, so narration comes straight from
                // MF_NARRATION and no payroll rows are excluded.
                lcStringCommand = @"SELECT DISTINCT MF_VOUCHERNUMBER,TO_CHAR(MF_VOUCHERDATE,'DD/MM/YYYY')MF_VOUCHERDATE,DECODE(MA_TYPE,'INC',-MA_AMOUNT,MA_AMOUNT) AMOUNT,
                                MF_EFFECTLEDGER,MF_EFFECTCOSTCENTER,MR_LEDGERSHORTNAME MF_LEDGERSHORTNAME,MR_EFFECTLEDGERSHORTNAME MF_EFFECTLEDGERSHORTNAME,MR_COSTCENTERSHORTNAME,MR_EFFECTCOSTCENTERSHORTNAME MF_EFFECTCOSTCENTERSHORTNAME,MF_VOUCHERREF,MF_NARRATION,MA_AMOUNT+MA_GST_AMOUNT MCY_AMOUNT,MA_SPECIFIC
                                FROM   MFINTRANS
                                JOIN MFINTRANSALLOC ON MA_INTRANSNUMBER=MF_INTRANSNUMBER
                                JOIN MFINTRANSREC ON MR_INTRANSREFNUMBER=MA_INTRANSREFNUMBER
                                WHERE MF_VOUCHERDATE BETWEEN " + ltrans + @"
                                AND MF_FIRMNUMBER=:tcFirmnumber AND MF_FINYEAR=:tnFinancialyear";

                var loCommand = new OracleCommand(lcStringCommand, loLdcommon.gcConn) { BindByName = true };
                loCommand.Parameters.Add("tcFirmnumber", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("tnFinancialyear", loLdcommon.gnFinancialyear);
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                loLdcommon.moDataadapter.Fill(lotto);

                for (int i = 0; i <= lotto.Rows.Count - 1; i++)
                {
                    string lcLedger, lcEffectleger, lcEffectCostcenter, lcVouchernumber;
                    // MA_SPECIFIC comes raw from the allocation row, without NVL. A null flag
                    // makes Convert.ToInt32 throw, and the method then returns null.
                    if ((Convert.ToInt32(lotto.Rows[i]["MA_SPECIFIC"]) == 1))
                    {
                        lcLedger = DecryptText(lotto.Rows[i]["MF_LEDGERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcEffectleger = DecryptText(lotto.Rows[i]["MF_EFFECTLEDGERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcEffectCostcenter = DecryptText(lotto.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"]?.ToString(), tnDatasessionid, loLdcommon);
                        lcVouchernumber = DecryptText(lotto.Rows[i]["MF_VOUCHERNUMBER"]?.ToString(), tnDatasessionid, loLdcommon);
                    }
                    else
                    {
                        lcLedger = Convert.ToString(lotto.Rows[i]["MF_LEDGERSHORTNAME"]);
                        lcEffectleger = Convert.ToString(lotto.Rows[i]["MF_EFFECTLEDGERSHORTNAME"]);
                        lcEffectCostcenter = Convert.ToString(lotto.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"]);
                        lcVouchernumber = Convert.ToString(lotto.Rows[i]["MF_VOUCHERNUMBER"]);
                    }

                    lotto.Rows[i]["MF_LEDGERSHORTNAME"] = lcLedger.Trim();
                    lotto.Rows[i]["MF_EFFECTLEDGERSHORTNAME"] = lcEffectleger.Trim();
                    lotto.Rows[i]["MF_EFFECTCOSTCENTERSHORTNAME"] = lcEffectCostcenter.Trim();
                    lotto.Rows[i]["MF_VOUCHERNUMBER"] = lcVouchernumber.Trim();
                }
                lotto.AcceptChanges();
                // Named for the same reason as the other tables. This success path leaves
                // gcErrormessage untouched and leaves the connection open.
                lotto.TableName = "journalvoucher";
                return lotto;
            }
            catch (Exception ex)
            {
                var lnLoction = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line (\d+)$"))
                {
                    if (Conversion.Val(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Index) > 0)
                    {
                        lnLoction = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Function Name:" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Line number:" + lnLoction.ToString();
                // As in the other methods, an exception closes the shared connection before the
                // error is logged.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                loLdcommon.WriteToErrorLog("Error Location:getJournalvoucher", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcStringCommand);
                return null;
            }
        }
    }
}
