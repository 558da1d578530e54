/*
 * Two database routines that work on an Oracle connection held by the shared ldclasslibrary
 * object. UpfrontIncome builds one query text from resource string fragments, splicing in the
 * deposit and GST account codes, firm number, financial year and a date range. It fills a
 * DataTable and returns it. UpdateBankAccountBalance reads rows from an XML file and runs one
 * array-bound statement for all of them inside a transaction. Both report their outcome through
 * gcErrormessage and return null or false on failure. Once a method's try block is entered, its
 * finally block disposes gcConn and sets it to null, so the caller must set up a fresh open
 * connection before the next call.
 */
namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Returns the filled table, or null when a check fails, no rows match or an exception
        /// occurs; the caller tells these apart only by reading gcErrormessage afterwards.
        /// </summary>
        public System.Data.DataTable UpfrontIncome(Ldcommon.ldclasslibrary loLdcommon,
            System.DateTime tdStartdate, System.DateTime tdEnddate,
            string tcDepositac, string tcSGSTac, string tcCGSTac, string tcIGSTac)
        {
            // This return and the checks below run before the try block, so the finally cleanup
            // does not run for them: gcConn stays assigned, and here it is not even closed.
            if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection not open";
                return null;
            }

            // A 32-bit process on a 64-bit OS is refused with string-table message 205; on a
            // 32-bit OS the check passes.
            if ((System.Environment.Is64BitOperatingSystem))
            {
                if ((!System.Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }

            // Checked in the order deposit, CGST, IGST, SGST, and the first blank one decides the
            // message; each failure closes the connection but leaves it undisposed.
            if (string.IsNullOrWhiteSpace(tcDepositac))
            {
                loLdcommon.gcErrormessage = "Deposit A/c can't be empty";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            if (string.IsNullOrWhiteSpace(tcCGSTac))
            {
                loLdcommon.gcErrormessage = "CGST A/c can't be empty";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            if (string.IsNullOrWhiteSpace(tcIGSTac))
            {
                loLdcommon.gcErrormessage = "IGST A/c can't be empty";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            if (string.IsNullOrWhiteSpace(tcSGSTac))
            {
                loLdcommon.gcErrormessage = "SGST A/c can't be empty";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            // Doubles single quotes, so a code like A'B becomes A''B and stays inside a quoted SQL
            // literal; firm number and year further down are not treated this way.
            tcDepositac = tcDepositac.Replace("'", "''");
            tcSGSTac = tcSGSTac.Replace("'", "''");
            tcCGSTac = tcCGSTac.Replace("'", "''");
            tcIGSTac = tcIGSTac.Replace("'", "''");

            string lcSqlcommand = string.Empty;
            try
            {
                // The text is assembled from fixed fragment ids: a repeated block per account
                // (deposit, SGST, CGST, then IGST), followed by two filter sections. Reordering
                // these lines changes the generated SQL.
                lcSqlcommand = Resources.StringTable.ReadString(488105);
                lcSqlcommand += Resources.StringTable.ReadString(488176);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488211) + tcDepositac + Resources.StringTable.ReadString(488296);
                lcSqlcommand += Resources.StringTable.ReadString(488327);
                lcSqlcommand += Resources.StringTable.ReadString(257816);
                lcSqlcommand += Resources.StringTable.ReadString(29643);
                lcSqlcommand += Resources.StringTable.ReadString(488398);
                lcSqlcommand += Resources.StringTable.ReadString(488176);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488211) + tcSGSTac + Resources.StringTable.ReadString(488296);
                lcSqlcommand += Resources.StringTable.ReadString(488459);
                lcSqlcommand += Resources.StringTable.ReadString(257816);
                lcSqlcommand += Resources.StringTable.ReadString(29643);
                lcSqlcommand += Resources.StringTable.ReadString(488530);
                lcSqlcommand += Resources.StringTable.ReadString(488176);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488211) + tcCGSTac + Resources.StringTable.ReadString(488296);
                lcSqlcommand += Resources.StringTable.ReadString(488327);
                lcSqlcommand += Resources.StringTable.ReadString(257816);
                lcSqlcommand += Resources.StringTable.ReadString(29643);
                lcSqlcommand += Resources.StringTable.ReadString(488587);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488642) + tcIGSTac + Resources.StringTable.ReadString(488731);
                lcSqlcommand += Resources.StringTable.ReadString(488836);
                lcSqlcommand += Resources.StringTable.ReadString(488913);
                lcSqlcommand += Resources.StringTable.ReadString(488944);
                lcSqlcommand += Resources.StringTable.ReadString(489015);
                lcSqlcommand += Resources.StringTable.ReadString(489118);
                lcSqlcommand += Resources.StringTable.ReadString(489211);
                // Both filter sections restrict by firm number, financial year, the same four
                // account codes and the start and end dates; a change to one section usually needs
                // the same change in the other.
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489338) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489409) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489470) + tcDepositac + Resources.StringTable.ReadString(489539) + tcSGSTac + Resources.StringTable.ReadString(489539) + tcCGSTac + Resources.StringTable.ReadString(489539) + tcIGSTac + Resources.StringTable.ReadString(489572);
                // Dates print as two-digit day, abbreviated month and four-digit year. No culture
                // is passed, so the month abbreviation comes from the current thread culture.
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489595) + tdStartdate.ToString("dd-MMM-yyyy") + Resources.StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489664) + tdEnddate.ToString("dd-MMM-yyyy") + Resources.StringTable.ReadString(65816);
                lcSqlcommand += Resources.StringTable.ReadString(489733);
                lcSqlcommand += Resources.StringTable.ReadString(489758);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488642) + tcDepositac + Resources.StringTable.ReadString(489831);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488642) + tcSGSTac + Resources.StringTable.ReadString(489944);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488642) + tcCGSTac + Resources.StringTable.ReadString(490051);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(488642) + tcIGSTac + Resources.StringTable.ReadString(490158);
                lcSqlcommand += Resources.StringTable.ReadString(490265);
                lcSqlcommand += Resources.StringTable.ReadString(488913);
                lcSqlcommand += Resources.StringTable.ReadString(488944);
                lcSqlcommand += Resources.StringTable.ReadString(489015);
                lcSqlcommand += Resources.StringTable.ReadString(489118);
                lcSqlcommand += Resources.StringTable.ReadString(489211);
                // This second section mirrors the first but opens with different fragments (490342
                // and 490401 instead of 489338 and 489470).
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(490342) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(375);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489409) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(490401) + tcDepositac + Resources.StringTable.ReadString(489539) + tcSGSTac + Resources.StringTable.ReadString(489539) + tcCGSTac + Resources.StringTable.ReadString(489539) + tcIGSTac + Resources.StringTable.ReadString(489572);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489595) + tdStartdate.ToString("dd-MMM-yyyy") + Resources.StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(489664) + tdEnddate.ToString("dd-MMM-yyyy") + Resources.StringTable.ReadString(65816);

                // The adapter is stored on the shared object, which is why the finally block
                // disposes it and clears that field.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                System.Data.DataTable ldt = new System.Data.DataTable();
                loLdcommon.moDataadapter.Fill(ldt);
                // An empty result is reported as null, not as an empty table, and the table is
                // disposed before returning.
                if (ldt.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No record found";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    ldt?.Dispose();
                    return null;
                }

                // For example, 12 rows set the message to "Record found = 12".
                loLdcommon.gcErrormessage = "Record found = " + ldt.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlcommand = null;
                return ldt;
            }
            catch (System.Exception loException)
            {
                string lcOffendingMethodName = string.Empty;
                // The text after "Line No" is taken from the stack trace only when the pattern
                // matches past position 0; otherwise it stays empty.
                if (System.Text.RegularExpressions.Regex.IsMatch(loException.StackTrace, "at [A-Za-z_]*"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loException.StackTrace, "at [A-Za-z_]*").Index > 0)
                    {
                        lcOffendingMethodName = System.Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf("at [A-Za-z_]*", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + loException.Message + System.Environment.NewLine + "Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + "  Line No : " + lcOffendingMethodName;
                // The SQL built so far is logged with the error, so a failure partway through
                // assembly logs a partial command.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, Resources.StringTable.ReadString(5646), lcSqlcommand);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after the returns in both try and catch. The returned table stays usable,
                // but the adapter and connection are disposed and both fields are null.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }



        /// <summary>
        /// Returns true after committing, including when the file has no rows, and false on any
        /// failure, with gcErrormessage set. The connection must be open.
        /// </summary>
        public bool UpdateBankAccountBalance(string tcFileName, string tcExchangecode, System.DateTime tdRecorddate, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlcommand = string.Empty;
            // This runs before the try block, so gcConn must be non-null here; an exception from
            // this line is not caught or logged.
            Oracle.ManagedDataAccess.Client.OracleCommand loSqlcommand = loLdcommon.gcConn.CreateCommand();
            Oracle.ManagedDataAccess.Client.OracleTransaction loSqlTransaction = null;
            try
            {
                // Unlike UpfrontIncome, this check is inside the try block, so even this early
                // false leaves gcConn disposed and null.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection not open";
                    return false;
                }

                if ((System.Environment.Is64BitOperatingSystem))
                {

                    if ((!System.Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return false;
                    }
                }

                // A missing or unreadable file throws here, before any transaction exists, and
                // goes to the catch with loSqlTransaction still null.
                System.Data.DataTable loutable = new System.Data.DataTable();
                loutable.ReadXml(tcFileName);

                loSqlcommand.CommandType = System.Data.CommandType.Text;
                // The transaction is begun before the update so that every array-bound row commits
                // or rolls back together.
                loSqlTransaction = loLdcommon.gcConn.BeginTransaction();
                loSqlcommand.Transaction = loSqlTransaction;


                System.Collections.Generic.List<int> receiptnolist = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<string> receiptprefixlist = new System.Collections.Generic.List<string>();

                System.Collections.Generic.List<double> lnindiramastamountlist = new System.Collections.Generic.List<double>();

                System.Collections.Generic.List<string> gcupdateset = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> small_id_list = new System.Collections.Generic.List<string>();

                // The two lists are filled in the same loop, so index i in each refers to the same
                // XML row. A missing SRSID or AMOUNT column, or a null AMOUNT, throws and triggers
                // rollback.
                for (int i = 0; i <= loutable.Rows.Count - 1; i++)
                {
                    small_id_list.Add(System.Convert.ToString(loutable.Rows[i]["SRSID"]));
                    lnindiramastamountlist.Add(System.Convert.ToDouble(loutable.Rows[i]["AMOUNT"]));
                }



                loSqlcommand.CommandType = System.Data.CommandType.Text;
                loSqlcommand.CommandText = lcSqlcommand;
                // Parameters are matched to placeholders by name ("small_id_list",
                // "lnindiramastamount"), so renaming one requires the same change in the SQL text.
                loSqlcommand.BindByName = true;



                // Ids are bound as Char and amounts as Double, each as an input array.
                Oracle.ManagedDataAccess.Client.OracleParameter param_small_id_list = new Oracle.ManagedDataAccess.Client.OracleParameter("small_id_list", Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                Oracle.ManagedDataAccess.Client.OracleParameter param_lnindiramastamountlist = new Oracle.ManagedDataAccess.Client.OracleParameter("lnindiramastamount", Oracle.ManagedDataAccess.Client.OracleDbType.Double, System.Data.ParameterDirection.Input);

                // With zero rows no statement runs; the empty transaction is committed and the
                // method still returns true.
                if (small_id_list.Count > 0)
                {
                    lcSqlcommand = Resources.StringTable.ReadString(490661);
                    // Firm number, exchange code and record date are spliced into the text rather
                    // than bound. A null exchange code yields null from ?. and joins as an empty
                    // string.
                    lcSqlcommand = lcSqlcommand + Resources.StringTable.ReadString(490736) + loLdcommon.gcFirmnumber + Resources.StringTable.ReadString(490771) + tcExchangecode?.Replace("'", "''") + Resources.StringTable.ReadString(490808) + tdRecorddate.ToString("dd-MMM-yyyy") + Resources.StringTable.ReadString(490865);
                    lcSqlcommand += Resources.StringTable.ReadString(491069);
                    lcSqlcommand += Resources.StringTable.ReadString(491335);
                    lcSqlcommand += Resources.StringTable.ReadString(491374);
                    lcSqlcommand += Resources.StringTable.ReadString(491453);
                    lcSqlcommand += Resources.StringTable.ReadString(491500);
                    lcSqlcommand += Resources.StringTable.ReadString(491621);
                    loSqlcommand.CommandText = lcSqlcommand;


                    // ArrayBindCount tells the provider how many elements to bind. For 3 XML rows
                    // it is 3, and the statement runs three times with (id[0],amount[0]) through
                    // (id[2],amount[2]) in one call.
                    loSqlcommand.ArrayBindCount = System.Convert.ToInt32(System.Linq.Enumerable.Count(small_id_list));

                    // Clearing first ensures each parameter object appears only once on the
                    // command.
                    loSqlcommand.Parameters.Clear();

                    param_small_id_list.Value = small_id_list.ToArray();
                    param_lnindiramastamountlist.Value = lnindiramastamountlist.ToArray();

                    Oracle.ManagedDataAccess.Client.OracleParameter small_id_list_param = loSqlcommand.Parameters.Add(param_small_id_list);
                    Oracle.ManagedDataAccess.Client.OracleParameter lnindiramastamountlist_param = loSqlcommand.Parameters.Add(param_lnindiramastamountlist);

                    // The affected-row total is not checked, so ids that match nothing still
                    // commit and return true.
                    int returnValue = loSqlcommand.ExecuteNonQuery();
                }


                // Commits every array-bound update at once; anything thrown before this point
                // leads to rollback in the catch.
                loSqlTransaction.Commit();

                // Manual cleanup on the success path. The finally block then disposes the
                // connection regardless.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loSqlTransaction?.Dispose();
                loSqlTransaction = null;
                loSqlcommand?.Parameters?.Clear();
                if (loSqlcommand != null)
                {
                    loSqlcommand.Dispose();
                    loSqlcommand = null;
                }
                loutable?.Dispose();
                loutable = null;
                param_small_id_list?.Dispose();
                param_lnindiramastamountlist?.Dispose();
                param_small_id_list = null;
                param_lnindiramastamountlist = null;
                receiptnolist?.Clear();
                receiptprefixlist?.Clear();
                lnindiramastamountlist?.Clear();
                gcupdateset?.Clear();
                small_id_list?.Clear();
                receiptnolist = null;
                receiptprefixlist = null;
                lnindiramastamountlist = null;
                gcupdateset = null;
                small_id_list = null;
                return true;
            }
            catch (System.Exception loException)
            {
                // This stays 0 unless the stack-trace text after the match parses as an integer.
                int lnOffendingLineno = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(loException.StackTrace, "at [A-Za-z_]*"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loException.StackTrace, "at [A-Za-z_]*").Index > 0)
                    {
                        int.TryParse(loException.StackTrace.Substring((loException.StackTrace.IndexOf("at [A-Za-z_]*", 0) + 6)), out lnOffendingLineno);
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + loException.Message + System.Environment.NewLine + "Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + "  Line No : " + lnOffendingLineno.ToString();
                // Rolls back only when a transaction was begun and still has a connection;
                // failures before BeginTransaction skip this.
                if (loSqlTransaction != null)
                {
                    if (loSqlTransaction.Connection != null)
                    {
                        loSqlTransaction.Rollback();
                    }
                }
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log entry uses the method name twice in a row as its label and passes the
                // user id joined with the login IP address, plus the SQL text built so far.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name + System.Reflection.MethodBase.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, (loLdcommon.gcUserid + loLdcommon.gcLoginipaddress), lcSqlcommand);
                return false;
            }
            finally
            {
                // Also clears the shared adapter field, even though this method never sets it,
                // then disposes and nulls gcConn on every path.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
