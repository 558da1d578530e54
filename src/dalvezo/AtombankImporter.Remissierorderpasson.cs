/*
 * Reads order pass-on rows for one firm, narrowed by branch or dealer rules, and bulk-loads
 * brokerage template rows into the database through a server-side file and a stored procedure.
 * Both methods share one Ldcommon.ldclasslibrary: they need its gcConn open on entry, report their
 * outcome in gcErrormessage, and close the connection before returning. Remissierorderpasson
 * builds parameterised SQL from the branch settings and fills a DataTable through moDataadapter.
 * getBrokerageonlineofflineSave writes a pipe-delimited file, uploads it, then runs
 * ldsql.i_brok_spreadsheet_uplo inside a transaction. Its finally block disposes moDataadapter and
 * gcConn and sets both to null, so a new connection must be assigned before either method runs
 * again.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using System.IO;
using System.Net.Mail;
using Business;
using System.Collections.Generic;


namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {


        /// <summary>
        /// Method to get Remissier order passon data
        /// </summary>
        /// <param name="loLdcommon"></param>
        /// <returns></returns>
        public DataTable Remissierorderpasson(Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the SQL text to
            // WriteToErrorLog.
            string lccommand = null;
            try
            {
                // A closed connection returns null with a message code and nothing else; the
                // caller must open gcConn first.
                if (loLdcommon.gcConn.State != ConnectionState.Open) { loLdcommon.gcErrormessage = "MSG1596"; return null;}
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (!System.Environment.Is64BitProcess)
                    {
                        // A 32-bit process on a 64-bit OS is refused: the code is set, the
                        // connection closed, and null returned.
                        loLdcommon.gcErrormessage = "MSG2045"; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } return null;
                    }
                }
                //
                DataTable tblRoanalysis;
                string lccondition = string.Empty;
                string lccondition1 = string.Empty;
                // BindByName is required because the firmnumber parameter is added after the
                // branch parameters but appears before them in the SQL; positional binding would
                // send each value to the wrong placeholder.
                OracleCommand loCmdselect = new OracleCommand { BindByName = true };
                // Branch filtering applies only to branch ids starting with "1", other than
                // "100000"; every other id gets only the firm filter.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "1")
                {
                    if (loLdcommon.gcBranchid == "100000")
                    { }
                    else
                    {
                        // gnSubho == 1 filters by the sub-branch head office list; otherwise a
                        // single getbranch(user_name) = :branchcode test is used.
                        if (loLdcommon.gnSubho == 1)
                        {
                            //Subho dealers
                            int lnsubho = 0;
                            // The ho-list stops after the first entry whose successor is blank, so
                            // trailing blank slots are left out, though the first entry is always
                            // added.
                            lccondition = " and getbranch(user_name)  in (";
                            for (lnsubho = 0; lnsubho <= loLdcommon.gaSubbranchho.Length - 1; lnsubho++)
                            {
                                lccondition = lccondition + ":ho" + lnsubho + ",";
                                loCmdselect.Parameters.Add("ho" + lnsubho, OracleDbType.Char).Value = loLdcommon.gaSubbranchho[lnsubho];
                                //
                                if ((lnsubho + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnsubho + 1].Trim() != string.Empty)
                                    {
                                        lccondition = lccondition + "";
                                    }
                                    else
                                    { lccondition = lccondition + ""; break; }
                                }
                            }
                            // Example: gaSubbranchho {"H1","H2",""} yields " and
                            // getbranch(user_name)  in (:ho0,:ho1)" with ho0="H1" and ho1="H2".
                            lccondition = lccondition.TrimEnd(',') + ")";
                            //
                            //deaker condition
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                // When several filter flags are set, the first one in the if-chain
                                // below wins, and the same column is used for every code in
                                // gaSubbranchcode.
                                lnsubho = 0;
                                lccondition1 = lccondition1 + " and ((";
                                for (lnsubho = 0; lnsubho <= loLdcommon.gaSubbranchcode.Length - 1; lnsubho++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                        lccondition1 = lccondition1 + " user_name = :sb" + lnsubho + " or ";
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                        lccondition1 = lccondition1 + " family = :sb" + lnsubho + " or ";
                                    else if (loLdcommon.gnDealerfilter == 1)
                                        lccondition1 = lccondition1 + " getbranch(user_name) = :sb" + lnsubho + " or ";
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                        lccondition1 = lccondition1 + " ldsql.f_current_branch(user_name)= :sb" + lnsubho + " or ";
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                        lccondition1 = lccondition1 + " getbranch(user_name) = :sb" + lnsubho + " or ldsql.f_current_branch(user_name)= :sb" + lnsubho + " or ";
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                        lccondition1 = lccondition1 + " teamleader = :sb" + lnsubho + " or ";
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                        lccondition1 = lccondition1 + " introducercode = :sb" + lnsubho + " or ";
                                    else
                                        lccondition1 = lccondition1 + " relationshipmgr_code = :sb" + lnsubho + " or ";
                                    // With the cross-dealer filter :sbN appears twice in the SQL,
                                    // which one named parameter can serve because binding is by
                                    // name.
                                    loCmdselect.Parameters.Add("sb" + lnsubho, OracleDbType.Char).Value = loLdcommon.gaSubbranchcode[lnsubho];
                                    //
                                    if ((lnsubho + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnsubho + 1].Trim() != string.Empty)
                                        {
                                            lccondition1 = lccondition1 + "";
                                        }
                                        else
                                        { lccondition1 = lccondition1 + ""; break; }
                                    }
                                }
                                // Cutting 4 characters removes the trailing " or ". Example with
                                // the dealer filter and codes {"A1","B2",""}: " and ((
                                // getbranch(user_name) = :sb0 or  getbranch(user_name) = :sb1))".
                                lccondition1 = lccondition1.Substring(0, lccondition1.Length - 4) + "))";
                            }
                        }
                        else
                        {
                            lccondition = " and getbranch(user_name) = :branchcode";
                            loCmdselect.Parameters.Add("branchcode", OracleDbType.Char).Value = loLdcommon.gcBranchcode;
                        }

                 
                    }
                }
                //
                tblRoanalysis = new DataTable();
                //Header Part  
                lccommand = "SELECT final_query_id, EMAIL, settlementno, to_char(cheque_date,'dd/mm/yyyy') as cheque_date, TO_CHAR(payin_date,'DD/MM/YYYY') as payin_date, inv_no, SEBI, UCC_CDSL ,tranx_ctgry,TO_CHAR(tranx_date,'DD/MM/YYYY') AS tranx_date,TO_CHAR(order_exec_date,'DD/MM/YYYY') AS order_exec_date, order_no, order_nored, Client_CODE, productcode,product_code2, productname,pname, buysell,Trade_NO, PLAN_TYPE, sub_plantype, cash_deriv, qty, AMOUNT,brokcat, brokerage1, brokerage, brokerage2,  brokerage3, details, ac_no,branchcode, firmnumber, TEM_NUM_NO, NSE_SEB_NOT_NO,INTERNAL_REF,exchsegment FROM (8POINTELINT9508) ";
                // The firm filter is appended first as the WHERE clause, and the branch and dealer
                // conditions after it. Those start with "and".
                lccommand = lccommand+ " where FIRMNUMBER = :firmnumber";
                loCmdselect.Parameters.Add("firmnumber", OracleDbType.Char).Value = loLdcommon.gcFirmnumber;
                // Order matters: the branch condition and then the dealer condition are ANDed
                // after the firm WHERE clause.
                lccommand = lccommand + lccondition + lccondition1;
                loCmdselect.CommandText = lccommand;
                loCmdselect.Connection = loLdcommon.gcConn;
                // The adapter is stored on the shared object; getBrokerageonlineofflineSave later
                // disposes whatever is held there.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCmdselect);
                int lnrec = loLdcommon.moDataadapter.Fill(tblRoanalysis);
                // After filling, gcErrormessage holds the row count rather than an "OK" code.
                tblRoanalysis.TableName = "Remissier";
                //
                loLdcommon.gcErrormessage = "Records Returned: " + tblRoanalysis.Rows.Count;
                // The connection is closed before returning, so a caller that reuses gcConn must
                // reopen it.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                //
                return tblRoanalysis.DefaultView.ToTable();
            }
            catch (System.Exception ex)
            {
                // The catch reads the text after the first ":line" in the stack trace to report a
                // line number; when no trace line ends in ":line N", the value stays empty.
                string lccErrentrypoint = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace.ToString(), @":\s*line\s*(\d+)\s*$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace.ToString(), @":\s*line\s*(\d+)\s*$").Index > 0)
                        lccErrentrypoint = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(@":line", 0) + 6));
                }
                // The full error text replaces gcErrormessage, and the method returns null, so
                // callers tell failure apart by the null result.
                loLdcommon.gcErrormessage = "Error: " + ex.Message + System.Environment.NewLine + "Class Name: " + nameof(AtombankImporter) + " , Method Name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , line No:" + lccErrentrypoint.ToString();
                //
                loLdcommon.WriteToErrorLog((System.Reflection.MethodBase.GetCurrentMethod().Name), ex.StackTrace.ToString(), loLdcommon.gcErrormessage, "", "DalvezoTrading", lccommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                return null;
            }
        }//Method Ends



        /// <summary>
        /// Writes the brokerage online/offline template data to a file, uploads it to the server
        /// and loads it with ldsql.i_brok_spreadsheet_uplo
        /// upload for template file we using new template file/160572
        /// </summary>
        /// <param name="tblBrokonlineoffline"></param>
        /// <param name="tcFilepath"></param>
        /// <param name="loLdcommon"></param>
        public void getBrokerageonlineofflineSave(DataTable tblBrokonlineoffline, string tcFilepath, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can roll back a transaction that has
            // begun.
            OracleTransaction loOratransaction = null;

            try
            {
                // Like Remissierorderpasson, the method needs an open connection and a 64-bit
                // process; every exit still passes through the finally block below.
                if (loLdcommon.gcConn.State != ConnectionState.Open) { loLdcommon.gcErrormessage = "MSG1596"; return; }

                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (!System.Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "MSG2045"; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } return;
                    }
                }

                // Declared early so each early exit can call Dispose on it while it is still null.
                // The check that follows needs the caller to have left gcErrormessage starting
                // with "OK"; any other value stops the method without changing the message.
                StreamWriter objStreamWriter = null;
                //Error Messgae
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                { if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } loOratransaction?.Dispose(); loOratransaction = null; tblBrokonlineoffline?.Rows?.Clear(); tblBrokonlineoffline?.Dispose(); objStreamWriter?.Dispose(); return; }
                // An empty table ends the run. Like every early exit here, it also clears and
                // disposes the caller's DataTable, so the caller must not reuse it.
                if (tblBrokonlineoffline.Rows.Count == 0)
                { loLdcommon.gcErrormessage = "Templatefile data not found"; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } loOratransaction?.Dispose(); loOratransaction = null; tblBrokonlineoffline?.Rows?.Clear(); tblBrokonlineoffline?.Dispose(); objStreamWriter?.Dispose(); return; }
                //
                // Open the file to write.
                string lcFolder = string.Empty;
                if (!loLdcommon.Createdirectory(tcFilepath))
                { loLdcommon.gcErrormessage = "Directory does not exits"; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } loOratransaction?.Dispose(); loOratransaction = null; tblBrokonlineoffline?.Rows?.Clear(); tblBrokonlineoffline?.Dispose(); objStreamWriter?.Dispose(); return; }
                // A blank path falls back to the temp folder, though Createdirectory has already
                // been called with the untrimmed value.
                if (tcFilepath.Trim() == "")
                {
                    lcFolder = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcFolder = tcFilepath.Trim();
                }
                //

                string path = lcFolder + @"\" + System.IO.Path.GetRandomFileName() + ".txt";
                // The local file gets a random name, so runs do not overwrite each other. Its
                // layout is the row count, then a "|" line, then one line per row.
                objStreamWriter = new StreamWriter(path);

                //
                //Records Count
                objStreamWriter.WriteLine(tblBrokonlineoffline.Rows.Count.ToString());
                objStreamWriter.WriteLine("|");
                //Detail Part
                foreach (DataRow dr in tblBrokonlineoffline.Rows)
                {
                    // Each line holds 14 pipe-separated fields in this fixed order; only DATA_DATE
                    // is reformatted, e.g. to "05/03/2024" as dd/MM/yyyy, and DOC_NO, the prices,
                    // quantities and ids are written as stored.
                    objStreamWriter.WriteLine($@"{dr["DOC_NO"]}" + "|" + $@"{dr["TRADECODE"].ToString().Trim()}" + "|" + $@"{dr["INSTRUMENT"].ToString().Trim()}" + "|" + $@"{dr["SYMBOL"].ToString().Trim()}" + "|" + $@"{dr["QUANTITY"].ToString().Trim()}" + "|" + $@"{dr["RECEIVED_DATE"].ToString().Trim()}" + "|" + $@"{Convert.ToDateTime(dr["DATA_DATE"]).ToString("dd/MM/yyyy")}" + "|" + $@"{dr["BUY_SELL"].ToString().Trim()}" + "|" + $@"{dr["ORDER_TYPE"].ToString().Trim()}" + "|" + $@"{dr["LIMIT_PRICE"]}" + "|" + $@"{dr["TRIGGER_PRICE"]}" + "|" + $@"{dr["DISCLOSED_QTY"]}" + "|" + $@"{dr["UNIQUE_REFERENCE_ID"]}" + "|" + $@"{dr["ALGO_IND"]}");
                }
                // Closing flushes the writer, so the file is complete before it is uploaded.
                if (objStreamWriter != null) { objStreamWriter.Close(); }
                //upload template file to server
                string cFileName = System.IO.Path.GetRandomFileName() + ".txt";
                // The server copy gets a second random name, and that name, not the local path, is
                // passed to the procedure as Tcfilepath. The check after the upload reads
                // gcErrormessage again, so the upload must leave it starting with "OK" on success.
                ftpservertransfer.WebRequestput.Serverfileupload("", path,cFileName, loLdcommon);
                //
                //Error Messgae
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK") { loOratransaction?.Dispose(); loOratransaction = null; tblBrokonlineoffline?.Rows?.Clear(); tblBrokonlineoffline?.Dispose(); objStreamWriter?.Dispose(); return; }
                //

                loOratransaction = loLdcommon.gcConn.BeginTransaction();
                // The transaction starts only after a successful upload, so a failed upload leaves
                // nothing to roll back.
                OracleCommand loCmdsp = new OracleCommand
                {
                    CommandText = "ldsql.i_brok_spreadsheet_uplo",
                    CommandType = CommandType.StoredProcedure,
                    Connection = loLdcommon.gcConn,
                    Transaction = loOratransaction

                };
                //SP Parameters List
                OracleParameter loCpfirmnumber = new OracleParameter("Tfirmnumber", OracleDbType.Char, 10);
                // Char sizes follow the procedure's declared widths: 10 for the firm number and
                // 100 for the file name.
                loCmdsp.Parameters.Add(loCpfirmnumber).Value = loLdcommon.gcFirmnumber;
                //
                OracleParameter loCompath = new OracleParameter("Tcfilepath", OracleDbType.Char, 100);
                loCmdsp.Parameters.Add(loCompath).Value = cFileName;
                //
                OracleParameter loCo_recordname = new OracleParameter("To_recordname", OracleDbType.Char, 10000);
                // The procedure reports its result through this output parameter, sized for long
                // messages up to 10000 characters.
                loCo_recordname.Direction = ParameterDirection.Output;
                // A result that does not start with "OK" rolls back and is copied into
                // gcErrormessage; an "OK" result commits and leaves gcErrormessage as the caller
                // set it.
                OracleParameter loCoremark = loCmdsp.Parameters.Add(loCo_recordname);
                //
                //5. Execute
                int lrec = loCmdsp.ExecuteNonQuery();
                //Error Message
                if (loCoremark.Value.ToString().Trim().Substring(0, 2) != "OK")
                { loOratransaction.Rollback(); loLdcommon.gcErrormessage = loCoremark.Value.ToString().Trim(); if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } }
                //Commit Transaction
                else
                    loOratransaction.Commit();
                //
                loOratransaction?.Dispose(); loOratransaction = null;
                // Parameters, command, DataTable and writer are released on the success path; the
                // finally block then releases the adapter and connection.
                loCmdsp?.Parameters?.Clear(); loCmdsp?.Dispose();
                //
                tblBrokonlineoffline?.Rows?.Clear(); tblBrokonlineoffline?.Dispose();
                //
                loCpfirmnumber?.Dispose(); loCompath?.Dispose(); loCpfirmnumber = null; loCompath = null;
                objStreamWriter?.Dispose();
                //
                return;
            }
            catch (Exception ex)
            {
                // Null-conditional because the exception may come before BeginTransaction or after
                // the transaction has been disposed and set to null.
                loOratransaction?.Rollback();
                //
                string lccErrentrypoint = string.Empty;
                // Multiline lets "$" match at the end of each stack-trace line, so a ":line N" on
                // any frame counts, not only on the last one.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace.ToString(), @":\s*line\s*(\d+)\s*$", System.Text.RegularExpressions.RegexOptions.Multiline))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace.ToString(), @":\s*line\s*(\d+)\s*$", System.Text.RegularExpressions.RegexOptions.Multiline).Index > 0)
                        lccErrentrypoint = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(@":line", 0) + 6));
                }
                //
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Class Name: " + this.GetType().Name.ToString() + " , Method Name: " + MethodBase.GetCurrentMethod().Name + " , line No:" + lccErrentrypoint.ToString();
                // Unlike Remissierorderpasson, no SQL text is logged, and the class name comes
                // from the runtime type.
                loLdcommon.WriteToErrorLog($@"{MethodBase.GetCurrentMethod().Name}", ex.StackTrace.ToString(), loLdcommon.gcErrormessage, "", "DalvezoTrading", "");
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                return;
            }
            finally
            {
                // Runs after every return in the try and catch, including the early validation
                // exits.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose(); loLdcommon.moDataadapter=null;
                // Setting gcConn to null means the shared object holds no connection afterwards;
                // the caller must assign and open a new one before the next call.
                loLdcommon.gcConn.Dispose(); loLdcommon.gcConn=null;

            }
        }//Method Ends



    }//Class Ends
}//Namespace Ends
