/*
 * Holds three members of the importer. One decodes a string by character substitution and returns
 * it in title case. One reads rows from an XML payment file and writes them to Oracle as two
 * array-bound statements in one transaction. One fills placeholder tokens in a narration template.
 * Both methods that take loLdcommon report failures through its gcErrormessage and WriteToErrorLog
 * and close its shared connection on error; the updater also disposes that connection and sets it
 * to null on every exit, so each call needs a freshly opened connection.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Reflection;
using System.IO;
using Ldcommon;
using Resources;
using System.Text.RegularExpressions;

namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {
        #region decrption

        /// <summary>
        /// The first character of the input is a key that rotates the substitution table and is not
        /// part of the output. Each later character is uppercased and looked up in the second
        /// table; its 1-based position picks the output character from the rotated table, and
        /// characters not found pass through unchanged. Returns null on any exception, with the
        /// reason in loLdcommon.gcErrormessage.
        /// </summary>
        private string SubstituteToProperCase(string tcStringtodecrypt, int tcshiftvalue, ldclasslibrary loLdcommon)
        {
            try
            {
                string lccrtdncrpt = null;
                string lcstrenc = null;
                string lcreplace = null;

                int i = 0;
                int lcfindpos = 0;
                int lcstrl = 0;
                int lcstrpos = 0;
                string lcstr1 = null;
                string lcstrfnl = null;

                lcstrenc = "frtayuivbobpndezghjkmqswxl";
                // The lookup table is uppercased because every input character is uppercased
                // before lookup, so matching ignores the input's case.
                lcstr1 = Strings.UCase("_caxscvbgyhjkioplqwmznert");

                // An empty input has no key character and decodes to an empty string.
                lcfindpos = Strings.InStr(lcstrenc, Strings.Left(tcStringtodecrypt, 1), CompareMethod.Binary);

                // Doubling the table lets a 26-character window start at any position and wrap
                // around; a key at position 20 yields characters 20 to 26 followed by 1 to 19.
                // When the key is not in the table, the doubled, unrotated table is kept, and
                // lookups only ever reach its first half.
                lcstrenc = lcstrenc + lcstrenc;
                if (lcfindpos > 0)
                    lcstrenc = lcstrenc.Substring(lcfindpos - 1, 26);

                lccrtdncrpt = "";
                // Starting at zero-based index 1 with an inclusive upper bound of Len minus 1
                // skips the key and visits every other character once.
                lcstrl = Strings.Len(tcStringtodecrypt) - 1;
                i = 1;
                while (i <= lcstrl)
                {
                    lcreplace = Strings.UCase(tcStringtodecrypt.Substring(i, 1));
                    // InStr is 1-based and returns 0 for no match, which is why the lookup
                    // subtracts one and why zero takes the pass-through branch.
                    lcstrpos = Strings.InStr(lcstr1, lcreplace, CompareMethod.Binary);
                    if (lcstrpos != 0)
                        lcstrfnl = lcstrenc.Substring(lcstrpos - 1, 1);
                    else
                        lcstrfnl = lcreplace;

                    lccrtdncrpt = lccrtdncrpt + lcstrfnl;
                    i = i + 1;
                }

                // ToTitleCase uses the current culture and capitalizes the first letter of each
                // word, so "AB CD" becomes "Ab Cd".
                lccrtdncrpt = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lccrtdncrpt.ToLower());
                return lccrtdncrpt;
            }
            catch (Exception e)
            {
                // The line number stays 0 when the stack trace carries no ":line" marker;
                // otherwise only the digits after the first marker are kept.
                int lnLineno = 0;
                if (Regex.IsMatch (e.StackTrace, ":line"))
                { 
	                    if (Regex.Match(e.StackTrace, ":line").Index > 0)
                            lnLineno = Convert.ToInt32(Regex.Match(e.StackTrace, @":line (\d+)").Groups[1].Value);
		        }
                
                loLdcommon.gcErrormessage = "Error: " + e.Message + Environment.NewLine + "Method :" + MethodBase.GetCurrentMethod().Name + "  /Line No:" + lnLineno.ToString();
                // The shared connection is closed here even though this method never uses it, so
                // callers must reopen it after a failed decode.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                loLdcommon.WriteToErrorLog("relTryCatchDecpt", e.StackTrace, loLdcommon.gcErrormessage, "", "", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the fixed text "Update: " on success and null on every failure, with the reason
        /// left in loLdcommon.gcErrormessage. The finally block disposes loLdcommon.gcConn and sets
        /// it to null even after the early validation returns.
        /// </summary>
        public string UpdateReversalpaymentrequesy(string tcPaymentfile, ldclasslibrary loLdcommon)
        {
            string lcErrmsg = string.Empty ;
            OracleCommand loOraCommand = loLdcommon.gcConn.CreateCommand();
            OracleTransaction loOraTrans = null;
            DataTable ldtSource;
            List<string> clientcode;
            List<int> Coltrxno;
            List<string> Colrequest, cesrequest, colpaymenttype;
            OracleParameter Praypaymentdate, Prayrequest, prayclientcode, prayulrefno, prayordcovered;

           
            try
            {

                //Connection
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection is not open in order to Update.";

                    return null;
                }

                //Checking operating system bit Verion
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Enable 32-bit application in Application Pool from IIS Explorer";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();

                    return null;
                }
               
                //Checking valid payment file path
                if (!File.Exists(tcPaymentfile))
                {
                    loLdcommon.gcErrormessage = "Incorrect Input File [" + tcPaymentfile + "] in Rcypaymentlib.UpdateRejectionInRequest.";
                    loLdcommon.gcConn.Close();
                    return null;
                }
                 //Checking valid payment file path

                if (!File.Exists(tcPaymentfile))
                {
                    loLdcommon.gcErrormessage = "Incorrect Input File [" + tcPaymentfile + "] in Rcypaymentlib.UpdateRejectionInRequest.";
                    loLdcommon.gcConn.Close();
                    return null;
                }
                ldtSource = new DataTable();
                // Every row must carry the Clientcode, Transactionno, RequestDATE, PAYMENTTYPE and
                // RequestNo columns; a missing column or a value that fails conversion throws into
                // the catch.
                ldtSource.ReadXml(tcPaymentfile);

                clientcode = new List<string>();
                Coltrxno = new List<int>();
                Colrequest = new List<string>();
                colpaymenttype = new List<string>();
                cesrequest = new List<string>();

                // The transaction starts before the rows are converted, so a conversion failure in
                // the loop still reaches the rollback with nothing written.
                loOraTrans = loLdcommon.gcConn.BeginTransaction();
                loOraCommand.CommandType = CommandType.Text;
                // With BindByName, parameters are matched to the SQL placeholders by name, so the
                // order in which they are added does not matter.
                loOraCommand.BindByName = true;
                Praypaymentdate = new OracleParameter("Paymentdate", OracleDbType.Char);
                prayclientcode = new OracleParameter("Clientcode", OracleDbType.Char);

                Prayrequest = new OracleParameter("Requestno", OracleDbType.Char);
                prayordcovered = new OracleParameter("ordcoveredunder", OracleDbType.Char);
                prayulrefno = new OracleParameter("ulrefno", OracleDbType.NChar);
                // Builds parallel lists in which index i of every list comes from row i. Request
                // dates become dd-MMM-yyyy strings, with the month abbreviation taken from the
                // current culture.
                for (int i = 0; i <= ldtSource.Rows.Count - 1; i++)
                {
                    clientcode.Add(Convert.ToString(ldtSource.Rows[i]["Clientcode"]));
                    Coltrxno.Add(Convert.ToInt32(ldtSource.Rows[i]["Transactionno"]));
                    Colrequest.Add(Convert.ToDateTime(ldtSource.Rows[i]["RequestDATE"]).ToString("dd-MMM-yyyy"));
                    colpaymenttype.Add(Convert.ToString(ldtSource.Rows[i]["PAYMENTTYPE"]));
                    cesrequest.Add(Convert.ToString(ldtSource.Rows[i]["RequestNo"]));
                }
                // An empty file skips both statements, commits an empty transaction and leaves
                // "Update: 0" in gcErrormessage.
                if (clientcode.Count > 0)
                {
                    // The statement text is assembled from string-table entries with the firm
                    // number spliced in. lcErrmsg keeps the last text built so that the catch can
                    // log it.
                    lcErrmsg = StringTable.ReadString(1225267);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225312);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225369);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225482) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225555);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225652);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225745);

                    loOraCommand.CommandText = lcErrmsg;
                    // With ArrayBindCount N, each parameter value must be an array of N elements,
                    // and one ExecuteNonQuery runs the statement N times; three rows give
                    // three-element arrays and three executions.
                    loOraCommand.ArrayBindCount = Convert.ToInt32(clientcode.Count);

                    // The same command object is reused, so old binds are cleared before each
                    // statement.
                    loOraCommand.Parameters.Clear();
                    loOraCommand.Parameters.Add(Prayrequest).Value = colpaymenttype.ToArray();
                    loOraCommand.Parameters.Add(prayclientcode).Value = clientcode.ToArray();
                    loOraCommand.Parameters.Add(prayulrefno).Value = Coltrxno.ToArray();
                    loOraCommand.Parameters.Add(Praypaymentdate).Value = Colrequest.ToArray();
                    loOraCommand.ExecuteNonQuery();

                    lcErrmsg = StringTable.ReadString(1225907);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1225998);
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1226079) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    // The financial year is also spliced into the second statement's text.
                    lcErrmsg = lcErrmsg + StringTable.ReadString(1226144) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);

                    loOraCommand.CommandText = lcErrmsg;
                    loOraCommand.ArrayBindCount = Convert.ToInt32(cesrequest.Count);
                    loOraCommand.Parameters.Clear();
                    loOraCommand.Parameters.Add(prayordcovered).Value = cesrequest.ToArray();
                    loOraCommand.ExecuteNonQuery();
                }
                // The commit follows both statements, so either both statements' rows are written
                // or neither is.
                loOraTrans.Commit();
                // The row count is reported only through gcErrormessage; the return value never
                // carries it.
                loLdcommon.gcErrormessage = "Update: " + ldtSource.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                loOraTrans?.Dispose();
                loOraTrans = null;

                loOraCommand?.Parameters?.Clear();
                loOraCommand?.Dispose();
                loOraCommand = null;

                ldtSource?.Rows?.Clear();
                ldtSource?.Dispose();

                Praypaymentdate?.Dispose();
                prayclientcode?.Dispose();
       
                Prayrequest?.Dispose();
                prayordcovered?.Dispose();
                prayulrefno?.Dispose();

                Praypaymentdate = null;
                prayclientcode = null;
       
                Prayrequest = null;
                prayordcovered = null;
                prayulrefno = null;

                clientcode?.Clear();
                Coltrxno?.Clear();
                Colrequest?.Clear();
                colpaymenttype?.Clear();
                cesrequest?.Clear();

                clientcode = null;
                Coltrxno = null;
                Colrequest = null;
                colpaymenttype = null;
                cesrequest = null;
                return "Update: ";
            }
            catch (Exception e)
            {
                string lnLineno = string.Empty;
                // loOraTrans is still null when the failure happens before the transaction begins,
                // so the rollback is skipped.
                if (loOraTrans != null)
                {
                    loOraTrans.Rollback();
                }

                if (Regex.IsMatch(e.StackTrace, ":line"))
                {
                    if (Regex.Match(e.StackTrace, ":line").Index > 0)
                        lnLineno = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(":line", startIndex: 0) + 6));
		        }
                
                loLdcommon.gcErrormessage =
                    "Error: " + e.Message + Environment.NewLine + "Method :" + MethodBase.GetCurrentMethod().Name + "  /Line No:" + lnLineno;

                // lcErrmsg is empty if the failure happened before any statement text was built.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcErrmsg);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                return null;
            }
            finally
            {
                // Runs after every return path, so loLdcommon.gcConn is always null afterwards and
                // must be set up again before the next database call.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        #endregion
        #region Narration Funcation
        /// <summary>
        /// Replaces each placeholder with its value in the order shown, case-sensitively and at
        /// every occurrence, so "CHQ &lt;CHEQUENO&gt; &lt;CLIENTCODE&gt;" with "123" and "A01"
        /// gives "CHQ 123 A01". A value that itself contains a later placeholder is replaced again
        /// by that later step, and a null template throws.
        /// </summary>
        public string getNarrationstring(string tcNarrationstring, string tcChqnumber, string tcClientcode, string tcBankname, string tcBankacnumber, string tcTokennumber, string tcBankcode)
        {
            tcNarrationstring = tcNarrationstring.Replace ("<CHEQUENO>", tcChqnumber);
            tcNarrationstring = tcNarrationstring.Replace ("<CLIENTCODE>", tcClientcode);
            tcNarrationstring = tcNarrationstring.Replace ("<BANKNAME>", tcBankname);
            tcNarrationstring = tcNarrationstring.Replace ("<BANKACOUNT>", tcBankacnumber);
            tcNarrationstring = tcNarrationstring.Replace ("<BANKCODE>", tcBankcode);
            tcNarrationstring = tcNarrationstring.Replace ("<UNIQUECODE>", tcTokennumber);

            return tcNarrationstring;
        }

        #endregion
    }
}
