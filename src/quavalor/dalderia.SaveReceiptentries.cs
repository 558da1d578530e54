/*
 * Applies a receipt span XML file to the database and recases strings by remapping characters.
 * SaveReceiptentries needs an Oracle connection that is already open on the shared ldclasslibrary
 * object. It reads the file into a DataTable, gathers four parallel value lists from its rows, and
 * runs six array-bound statements in one transaction, committing only if all succeed.
 * RemapToProperCase maps each character after the first through two resource alphabets, then
 * title-cases the result. Both methods report failure without throwing: they set gcErrormessage,
 * close the connection if it is open, and return false or null.
 */
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace quavalor
{
    public partial class dalderia : Business.BllDisposable
    {

        /// <summary>
        /// Returns true only after every statement has run and the transaction is committed. The
        /// caller must open gcConn beforehand, and each return path after the first check leaves it
        /// closed, so a later call needs the connection reopened. The firm number, financial year
        /// and user id are read from loLdcommon and spliced into the SQL text, while per-row values
        /// are passed as bind arrays.
        /// </summary>
        public bool SaveReceiptentries(Ldcommon.ldclasslibrary loLdcommon, string tcReceiptspanxmlfile)
        {
            // When the connection is not open nothing is touched: the message is set and false is
            // returned without starting a transaction.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(1);
                return false;
            }
            // A 32-bit process on a 64-bit OS is rejected before any transaction starts; on a
            // 32-bit OS this check is skipped.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    //Give an error if it is a 32 bit process on a 64 bit system
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }
            }

            // lcSqlStmt is declared outside the try so the catch block can log the most recently
            // built statement text. If an ExecuteNonQuery throws, that is the statement that
            // failed.
            string lcSqlStmt = string.Empty;
            // One transaction covers all six statements below. The command is attached to it, so
            // each ExecuteNonQuery runs inside it and a Rollback in the catch undoes every earlier
            // update.
            var loOracleTransaction = loLdcommon.gcConn.BeginTransaction();

            OracleCommand loOracleCommand;
            loOracleCommand = loLdcommon.gcConn.CreateCommand();
            loOracleCommand.Transaction = loOracleTransaction;

            try
            {

                // An empty path or an absent file ends the call with false before any SQL runs.
                // The second message wraps the path between two resource texts.
                if (string.IsNullOrEmpty(tcReceiptspanxmlfile))
                {
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(551334);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                if (!File.Exists(tcReceiptspanxmlfile))
                {
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(420948) + tcReceiptspanxmlfile + Resources.StringTable.ReadString(420965);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                //Get values for update of lnrowid of pt_rcts
                List<string> loLnrowidlist = new List<string>();
                // The four lists are filled in step, so index i in each list refers to the same
                // XML row. Array binding pairs the i-th elements of all bound arrays, so every
                // statement below relies on this alignment.
                List<string> loSpanidlist = new List<string>();
                List<string> loLcCompanyid = new List<string>();
                List<string> loMemberid = new List<string>();

                DataTable loandata2 = new DataTable();
                // Columns come from the file. If it lacks a column named by one of the resource
                // keys, the row indexer throws and the catch path rolls back.
                loandata2.ReadXml(tcReceiptspanxmlfile);
                for (int loCntr = 0; loCntr <= loandata2.Rows.Count - 1; loCntr++)
                {
                    // Rows whose key column is null or empty are skipped entirely, so none of
                    // their four values are collected; Convert.ToString turns DBNull into an empty
                    // string. Example: three rows with a blank key in the middle row give lists of
                    // length 2, holding rows 0 and 2.
                    if (!string.IsNullOrEmpty(Convert.ToString(loandata2.Rows[loCntr][Resources.StringTable.ReadString(551409)])))
                    {
                        loSpanidlist.Add(Convert.ToString(loandata2.Rows[loCntr][Resources.StringTable.ReadString(551409)]));
                        loLnrowidlist.Add(Convert.ToString(loandata2.Rows[loCntr][Resources.StringTable.ReadString(551436)]));
                        loLcCompanyid.Add(Convert.ToString(loandata2.Rows[loCntr][Resources.StringTable.ReadString(486780)]));
                        loMemberid.Add(Convert.ToString(loandata2.Rows[loCntr][Resources.StringTable.ReadString(551465)]));
                    }

                }

                //Update value of trn_ln of pt_rcts on pt_rct_span
                if (loLnrowidlist.Count > 0)
                {
                    // Each statement is assembled from resource fragments, with the firm number
                    // and financial year concatenated into the text rather than bound. If no row
                    // qualified, this whole block is skipped.
                    lcSqlStmt = string.Empty;
                    lcSqlStmt = Resources.StringTable.ReadString(551504);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(551603) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(551672);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(551759) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);

                    loOracleCommand.CommandText = lcSqlStmt;
                    loOracleCommand.CommandType = CommandType.Text;
                    loOracleCommand.BindByName = true;
                    // ArrayBindCount makes ExecuteNonQuery run the statement once per array
                    // element, so every bound array must hold exactly this many values. All six
                    // statements take this count from loLnrowidlist.
                    loOracleCommand.ArrayBindCount = Convert.ToInt32(loLnrowidlist.Count);

                    // Three Char input parameters are created once and reused by several
                    // statements. Because BindByName is set, they are matched to placeholders by
                    // their resource names, not by their order in the collection.
                    OracleParameter loInputlnrowid = new OracleParameter(Resources.StringTable.ReadString(551838), OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter loInputenterno = new OracleParameter(Resources.StringTable.ReadString(551871), OracleDbType.Char, 14, ParameterDirection.Input);
                    OracleParameter loInputcnumber = new OracleParameter(Resources.StringTable.ReadString(551894), OracleDbType.Char, 10, ParameterDirection.Input);

                    // loInputlnrowid carries the values of loSpanidlist and loInputenterno carries
                    // those of loLnrowidlist. The third parameter gets no value until the second
                    // statement.
                    loInputlnrowid.Value = loSpanidlist.ToArray();
                    loInputenterno.Value = loLnrowidlist.ToArray();

                    // Parameters.Clear runs before each statement so the collection holds only the
                    // parameters that statement binds. The parameter objects keep their Value
                    // arrays between statements.
                    loOracleCommand.Parameters.Clear();
                    loOracleCommand.Parameters.Add(loInputlnrowid);
                    OracleParameter loOutputlnrowid = loOracleCommand.Parameters.Add(loInputenterno);

                    int result3 = loOracleCommand.ExecuteNonQuery();

                    //Update value of sln of pt_rcts on pt_rct_span
                    lcSqlStmt = string.Empty;
                    // The second statement binds all three arrays: span ids, loLnrowidlist values
                    // and company ids, all of the same length.
                    lcSqlStmt = Resources.StringTable.ReadString(551929);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552026) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552093);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552178);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(550866) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);

                    loOracleCommand.CommandText = lcSqlStmt;
                    loOracleCommand.CommandType = CommandType.Text;
                    loOracleCommand.BindByName = true;
                    loOracleCommand.ArrayBindCount = Convert.ToInt32(loLnrowidlist.Count);

                    // The fresh ToArray copies have the same contents as before, since the lists
                    // do not change after the read loop.
                    loInputlnrowid.Value = loSpanidlist.ToArray();
                    loInputenterno.Value = loLnrowidlist.ToArray();
                    loInputcnumber.Value = loLcCompanyid.ToArray();
                    loOracleCommand.Parameters.Clear();
                    loOracleCommand.Parameters.Add(loInputlnrowid);
                    loOracleCommand.Parameters.Add(loInputenterno);
                    loOracleCommand.Parameters.Add(loInputcnumber);
                    int result4 = loOracleCommand.ExecuteNonQuery();

                    //Update value of lnbillln of pt_rcts on pt_rct_span
                    lcSqlStmt = string.Empty;
                    lcSqlStmt = Resources.StringTable.ReadString(552279);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552348) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552415);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552500) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);

                    loOracleCommand.CommandText = lcSqlStmt;
                    loOracleCommand.CommandType = CommandType.Text;
                    loOracleCommand.BindByName = true;
                    loOracleCommand.ArrayBindCount = Convert.ToInt32(loLnrowidlist.Count);

                    // The third statement binds only the loLnrowidlist array and still runs once
                    // per row.
                    loInputenterno.Value = loLnrowidlist.ToArray();
                    loOracleCommand.Parameters.Clear();
                    loOracleCommand.Parameters.Add(loInputenterno);
                    int result5 = loOracleCommand.ExecuteNonQuery();

                    //Update the Revision records
                    lcSqlStmt = string.Empty;
                    lcSqlStmt = Resources.StringTable.ReadString(552577);
                    // The trimmed user id is spliced into the text between two resource fragments,
                    // so every row of the array bind gets the same value.
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552670) + loLdcommon.gcUserid.Trim() + Resources.StringTable.ReadString(552733);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552740);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552819) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552884);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(552965);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553060) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);

                    loOracleCommand.CommandText = lcSqlStmt;
                    loOracleCommand.CommandType = CommandType.Text;
                    loOracleCommand.BindByName = true;
                    loOracleCommand.ArrayBindCount = Convert.ToInt32(loLnrowidlist.Count);

                    // loInputlnrowid and loInputenterno still hold their earlier arrays, so only
                    // the company id array is set here before all three parameters are re-added.
                    loInputcnumber.Value = loLcCompanyid.ToArray();
                    loOracleCommand.Parameters.Clear();
                    loOracleCommand.Parameters.Add(loInputlnrowid);
                    loOracleCommand.Parameters.Add(loInputenterno);
                    loOracleCommand.Parameters.Add(loInputcnumber);
                    int result7 = loOracleCommand.ExecuteNonQuery();

                    //Update the Revision records
                    lcSqlStmt = string.Empty;
                    lcSqlStmt = Resources.StringTable.ReadString(553135);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553240) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553319);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553414);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553523) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);

                    // A new parameter object with the same resource name, type and size replaces
                    // loInputcnumber and receives the company id array. The other two parameters
                    // are reused unchanged.
                    loInputcnumber = new OracleParameter(Resources.StringTable.ReadString(551894), OracleDbType.Char, 10, ParameterDirection.Input);
                    loOracleCommand.CommandText = lcSqlStmt;
                    loOracleCommand.CommandType = CommandType.Text;
                    loOracleCommand.BindByName = true;
                    loOracleCommand.ArrayBindCount = Convert.ToInt32(loLnrowidlist.Count);
                    loInputcnumber.Value = loLcCompanyid.ToArray();
                    loOracleCommand.Parameters.Clear();
                    loOracleCommand.Parameters.Add(loInputlnrowid);
                    OracleParameter loOutputlnrowid1 = loOracleCommand.Parameters.Add(loInputenterno);
                    OracleParameter loOutputenterno1 = loOracleCommand.Parameters.Add(loInputcnumber);
                    int result8 = loOracleCommand.ExecuteNonQuery();

                    //Update the Revision records
                    lcSqlStmt = Resources.StringTable.ReadString(553612);
                    // This sixth statement is not reset to empty first; the assignment above
                    // simply overwrites the previous text. Here the firm number is followed by a
                    // different resource fragment than in the other statements.
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553685) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(553726);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553763);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(553911);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554006);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554282);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554315);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554376);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554467);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554524);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554561);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554693);
                    lcSqlStmt = lcSqlStmt + Resources.StringTable.ReadString(554728);

                    // A fourth parameter, Char of size 4, carries the member id array. This
                    // statement binds it together with the span id array only.
                    OracleParameter loInputcompanyname1 = new OracleParameter(Resources.StringTable.ReadString(554858), OracleDbType.Char, 4, ParameterDirection.Input);

                    loOracleCommand.CommandText = lcSqlStmt;
                    loOracleCommand.CommandType = CommandType.Text;
                    loOracleCommand.BindByName = true;
                    loOracleCommand.ArrayBindCount = Convert.ToInt32(loLnrowidlist.Count);
                    loInputcompanyname1.Value = loMemberid.ToArray();
                    loOracleCommand.Parameters.Clear();
                    loOracleCommand.Parameters.Add(loInputlnrowid);
                    OracleParameter loOutputlnrowid4 = loOracleCommand.Parameters.Add(loInputcompanyname1);
                    int result14 = loOracleCommand.ExecuteNonQuery();
                }

                // Commit is reached only if no statement threw. With no qualifying rows nothing
                // was executed, but the commit still happens and the call returns true.
                loOracleTransaction.Commit();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                int lnLineNumber = 0;
                // lnLineNumber stays 0 unless the pattern is found past the start of the stack trace.
                // Then the text from six characters after the marker onward is converted to the
                // number.
                if (Regex.IsMatch(ex.StackTrace, Resources.StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, Resources.StringTable.ReadString(12078)).Index > 0)
                    {
                        int.TryParse(Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf(Resources.StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out lnLineNumber);
                    }
                }
                // The message joins a resource prefix, the exception text, a newline, the method
                // name and the parsed line number, which is 0 when none was found.
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + ex.Message + Environment.NewLine + Resources.StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + Resources.StringTable.ReadString(12170) + lnLineNumber.ToString();
                // The log also receives lcSqlStmt, the last statement text built before the
                // failure, together with the firm number and user id.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSqlStmt);
                // Rollback undoes every statement that ran before the exception. For example, a
                // failure in the fourth statement also discards the first three updates.
                if (loOracleTransaction != null)
                {
                    loOracleTransaction.Rollback();
                }
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
        }


        /// <summary>
        /// Recases a string by character substitution followed by title-casing. Any exception,
        /// including one from an empty or null input at Substring(0, 1), makes it return null, so
        /// callers must test for null.
        /// </summary>
        private string RemapToProperCase(string StringToConvert, int firmnumber, Ldcommon.ldclasslibrary tcldcommon)
        {
            try
            {
                string cProper = null;
                string AlphabetString = null;
                string DesiredString = null;
                int Element = 0;
                int i = 0;
                int Length = 0;
                string ThisLetter = null;
                int ThisPosition = 0;
                AlphabetString = Resources.StringTable.ReadString(12228);
                DesiredString = Resources.StringTable.ReadString(12347);
                // Determines how the new string should be cased.
                Element = Strings.InStr(AlphabetString, StringToConvert.Substring(0, 1), Constants.vbBinaryCompare);
                // Doubling the alphabet lets a 59-character window start at Element. The start
                // index Element - 1 + 1 - 1 reduces to Element - 1, so the window begins at the
                // matched character. When Element is 0, the whole doubled string is used instead.
                AlphabetString = AlphabetString + AlphabetString;
                if (Element > 0)
                {
                    AlphabetString = AlphabetString.Substring(Element - 1 + 1 - 1, 59);
                }
                cProper = "";
                // Length is one less than the input length, and the loop reads index i for i from
                // 1 to Length. The first character therefore only chooses the window and never
                // reaches the output. Example: "Xabc" gives Length 3 and processes a, b and c,
                // producing three characters; a one-character input produces an empty string.
                Length = Strings.Len(StringToConvert) - 1;
                // Change the case of passed string..
                var loopTo = Length;
                for (i = 1; i <= loopTo; i++)
                {
                    // Each character is uppercased before it is looked up in DesiredString, also
                    // by binary comparison. A match at position p selects the p-th character of
                    // the window.
                    ThisLetter = Strings.UCase(StringToConvert.Substring(i + 1 - 1, 1));
                    ThisPosition = Strings.InStr(DesiredString, ThisLetter, Constants.vbBinaryCompare);
                    if (ThisPosition != 0)
                    {
                        cProper = cProper + AlphabetString.Substring(ThisPosition - 1 + 1 - 1, 1);
                    }
                    else
                    {
                        // Characters not found in DesiredString pass through in their uppercased
                        // form.
                        cProper = cProper + ThisLetter;
                    }
                }

                // The final ToLower and current-culture ToTitleCase set the casing, so the window
                // decides only which characters appear, not their case.
                cProper = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cProper.ToLower());

                return cProper;
            }
            catch (Exception ex)
            {
                int lnLineNumber = 0;
                if (Regex.IsMatch(ex.StackTrace, Resources.StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, Resources.StringTable.ReadString(12078)).Index > 0)
                    {
                        int.TryParse(Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf(Resources.StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out lnLineNumber);
                    }
                }
                tcldcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + ex.Message + Environment.NewLine + Resources.StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + Resources.StringTable.ReadString(12170) + lnLineNumber.ToString();

                // Unlike SaveReceiptentries, this catch closes the shared connection before
                // writing the log. It logs a resource text in place of the method name and passes
                // empty firm, user and SQL values.
                if (tcldcommon.gcConn.State == ConnectionState.Open)
                {
                    tcldcommon.gcConn.Close();
                }
                tcldcommon.WriteToErrorLog(Resources.StringTable.ReadString(554885), ex.StackTrace, tcldcommon.gcErrormessage, "", "", "");

                // null is the only failure signal returned; the details are left in
                // tcldcommon.gcErrormessage.
                return null;
            }
        }
    }
}
