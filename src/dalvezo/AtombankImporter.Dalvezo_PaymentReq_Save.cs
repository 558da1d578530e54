/*
 * Reads payment request rows from an XML file into a DataTable and, inside one Oracle transaction
 * on the caller's connection, either deletes approved requests or inserts new ones. The method
 * first checks its arguments, the connection state and the process bitness, and then loads the
 * file. It copies each needed column into parallel lists, so that every statement runs once
 * through ODP.NET array binding and covers all rows. Results go back through the shared loLdcommon
 * object: the bool reports success, and gcErrormessage carries a code or text. The finally block
 * disposes loLdcommon's connection and sets it to null, so each call needs a freshly opened
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using System.Data.Common;
using System.Data;
namespace dalvezo;

public partial class AtombankImporter : Business.BllDisposable
{
    /// <summary>
    /// Returns true when the chosen action finishes and false after any validation failure or
    /// exception, setting gcErrormessage in both cases. An action other than REMOVE, SAVE or
    /// CONFIRM returns true without touching the database or the message. tcUserAction picks the
    /// branch, tcEntryMethod decides the upload flag written on insert, and tcRequestedBy is stored
    /// on each inserted request. loLdcommon.gcConn must be non-null, because CreateCommand runs
    /// before the try and a null connection throws straight to the caller.
    /// </summary>
    public bool Dalvezo_PaymentReq_Save(string tcPaymentRequestXmlFile, string tcEntryMethod, string tcRequestedBy, string tcUserAction, Ldcommon.ldclasslibrary loLdcommon)
    {

        // Holds the text of the statement being built or last run; the outer catch writes it to
        // the error log, which shows which statement was in progress when the failure happened.
        string lcSqlStatement = string.Empty;
        // Upload flag for inserted rows. It stays 0 unless tcEntryMethod is UPLOAD in any letter
        // case, and then becomes 1. It is pasted into the insert text as a literal, not bound.
        int lnEnteredVoucher = 0; 
        // Created before the try so that every cleanup path can reach it; it belongs to the
        // caller's connection and is later enlisted in the branch's transaction.
        OracleCommand cmd = loLdcommon.gcConn.CreateCommand();
        // Stays null until a branch begins a transaction; the commit, rollback and dispose steps
        // all test for null, so exits taken before that point skip them.
        OracleTransaction cttrns = null;
      
        try
        {
            // Checked first because every later step runs on this connection; the finally block
            // still disposes the connection after this early return.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "chk_0153"; // Database connection is not open
                return false;
            }

            // Rejects a 32-bit process on a 64-bit operating system before any file or database
            // work; on a 32-bit system the check passes.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = "1171031";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }

            // Each required argument is checked in turn for null or empty. The first one missing
            // sets its own message code, closes the connection and returns false. Whitespace-only
            // values pass.
            if (string.IsNullOrEmpty(tcPaymentRequestXmlFile))
            {
                loLdcommon.gcErrormessage = "1171152";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
            if (string.IsNullOrEmpty(tcEntryMethod))
            {
                loLdcommon.gcErrormessage = "1171255";

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
            if (string.IsNullOrEmpty(tcRequestedBy))
            {
                loLdcommon.gcErrormessage = "1171318";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
            if (string.IsNullOrEmpty(tcUserAction))
            {
                loLdcommon.gcErrormessage = "1171381";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
            // Existence is tested only after the name is known to be non-empty, so the Trim in the
            // message cannot hit a null.
            if (!File.Exists(tcPaymentRequestXmlFile))
            {
                loLdcommon.gcErrormessage = "File name: " + tcPaymentRequestXmlFile.Trim() + " does not exists";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
            // DataTable.ReadXml cannot infer a schema, so the file must hold an inline schema
            // describing a table under this name, or the read throws into the outer catch.
            DataTable dt = new DataTable
            {
                TableName = "PaymentReq_Involestment",
            };

            dt.ReadXml(tcPaymentRequestXmlFile);
            // An empty file is rejected before any transaction starts. cttrns is still null here,
            // so its dispose step is skipped and only the table and the command are released.
            if (dt.Rows.Count == 0)
            {
                loLdcommon.gcErrormessage = "No records to update in the excel file.";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (dt != null)
                    dt.Dispose();



                if (cttrns != null)
                    cttrns.Dispose();
                cttrns = null;

                if (cmd != null)
                {
                    if (cmd.Parameters != null)
                    {
                        cmd.Parameters.Clear();
                    }
                    cmd.Dispose();
                }
                cmd = null;
                return false;
            }

            // Parallel lists: entry i of each list comes from row i of the file, and each list
            // becomes one array-bound parameter, so every list a statement binds must have as many
            // entries as the id list. For example, a three-row file yields three ids, three mobile
            // numbers and so on, and each statement then runs three times.
            List<int> lna_RECORDID = new List<int>();
            List<string> lca_MOBILENO = new List<string>();
            List<string> lca_PAYMENTSTATUS = new List<string>();
            List<double> lca_AMOUNT = new List<double>();
            List<string> lca_PARTYCODE = new List<string>();
            List<string> lca_PANNO = new List<string>();
            List<string> lca_BSEISINNO = new List<string>();
            List<string> lca_ERRORMESSAGE = new List<string>();
            List<string> lca_ENTRYDATE = new List<string>();
            List<string> lca_UDATE = new List<string>();
            List<string> lca_USR_NAME = new List<string>();
            List<int> lca_enteredvoucher = new List<int>();
            // Removal path. The comparison is exact, so lowercase action text skips this branch
            // and also fails the SAVE and CONFIRM test.
            if (tcUserAction == "REMOVE")//' Code to remove Dalvezo payments                     
            {
                // The delete and the status update share this transaction, so they are committed
                // together or rolled back together by the outer catch.
                cttrns = loLdcommon.gcConn.BeginTransaction();
                cmd.Transaction = cttrns;

                // Every row is validated and copied before any statement runs, so an early return
                // inside this loop leaves the database unchanged and only disposes the unused
                // transaction.
                for (int R = 0; R <= dt.Rows.Count - 1; R++)
                {
                    // A zero record id stops the removal on the first such row. An empty or
                    // non-numeric cell makes Convert.ToInt32 throw into the outer catch instead.
                    if (Convert.ToInt32(dt.Rows[R]["RECORDID"]) != 0)
                    {
                        lna_RECORDID.Add(Convert.ToInt32(dt.Rows[R]["RECORDID"]));
                    }
                    else
                    {
                        loLdcommon.gcErrormessage = "Record Id is not valid";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        if (dt != null)
                            dt.Dispose();



                        if (cttrns != null)
                            cttrns.Dispose();
                        cttrns = null;

                        if (cmd != null)
                        {
                            if (cmd.Parameters != null)
                            {
                                cmd.Parameters.Clear();
                            }
                            cmd.Dispose();
                        }
                        cmd = null;
                        return false;
                    }
                    // The status must read exactly APPROVED, with the same case and no extra
                    // spaces; one row with any other status aborts the whole batch.
                    if (Convert.ToString(dt.Rows[R]["PAYMENTSTATUS"]) != "APPROVED")
                    {
                        loLdcommon.gcErrormessage = "You can only delete approved payment.";

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        if (dt != null)
                            dt.Dispose();



                        if (cttrns != null)
                            cttrns.Dispose();
                        cttrns = null;

                        if (cmd != null)
                        {
                            if (cmd.Parameters != null)
                            {
                                cmd.Parameters.Clear();
                            }
                            cmd.Dispose();
                        }
                        cmd = null;
                        return false;
                    }
                    // Convert.ToString turns a DBNull cell into an empty string, while a column
                    // missing from the table throws into the outer catch.
                    lca_MOBILENO.Add(Convert.ToString(dt.Rows[R]["MOBILENO"]));
                    lca_PAYMENTSTATUS.Add(Convert.ToString(dt.Rows[R]["PAYMENTSTATUS"]));
                    lca_UDATE.Add(Convert.ToString(dt.Rows[R]["UDATE"]));
                    lca_USR_NAME.Add(Convert.ToString(dt.Rows[R]["USR_NAME"]));
                    lca_enteredvoucher.Add(Convert.ToInt32(dt.Rows[R]["ENTEREDVOUCHER"]));
                }
                // BindByName makes ODP.NET match parameters to placeholders by name rather than by
                // position. The statements below rely on this, because they add parameters in a
                // different order from their placeholders.
                cmd.CommandType = CommandType.Text;
                cmd.BindByName = true;

                // Each parameter object is created once and reused by both statements; before each
                // run its value is replaced with a new array.
                OracleParameter RecordId = new OracleParameter(":RECORDID", OracleDbType.NChar, 10, ParameterDirection.Input);
                OracleParameter MobileNo = new OracleParameter(":MOBILENO", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter PaymentStatus = new OracleParameter(":PAYMENTSTATUS", OracleDbType.Char, 10, ParameterDirection.Input);
                OracleParameter UDate = new OracleParameter(":UDATE", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter USR_Name = new OracleParameter(":USR_NAME", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter EnteredVoucher = new OracleParameter(":ENTEREDVOUCHER", OracleDbType.NChar, 10, ParameterDirection.Input);

                //For payment request
                lcSqlStatement = "";
                // The subquery finds the smallest internal number stored for the given request id,
                // and the delete removes the rows carrying that number. With array binding this
                // runs once per id: for ids 7 and 9 it removes the lowest-numbered entry of
                // request 7, then of request 9.
                lcSqlStatement = " DELETE ep_paymentrequest ";
                lcSqlStatement = lcSqlStatement + " WHERE vchrinternalno IN ";
                lcSqlStatement = lcSqlStatement + " (SELECT min(vchrinternalno) ";
                lcSqlStatement = lcSqlStatement + " FROM ep_paymentrequest ";
                lcSqlStatement = lcSqlStatement + " WHERE npaymentrequestid = :RECORDID ) ";

                cmd.CommandText = lcSqlStatement;

                // Cleared first because the same command and parameter objects carry over from one
                // statement to the next.
                cmd.Parameters.Clear();
                // Each value is an array with one element per row; ArrayBindCount below tells the
                // provider how many elements to send.
                cmd.Parameters.Add(RecordId).Value = lna_RECORDID.ToArray();
                cmd.Parameters.Add(MobileNo).Value = lca_MOBILENO.ToArray();
                cmd.Parameters.Add(UDate).Value = lca_UDATE.ToArray();
                cmd.Parameters.Add(USR_Name).Value = lca_USR_NAME.ToArray();

                // ArrayBindCount equals the number of ids, so every bound array must have exactly
                // that many elements.
                cmd.ArrayBindCount = lna_RECORDID.Count();
                // An id that matches no row deletes nothing and raises no error, so the batch
                // continues.
                int lnResult_Request = cmd.ExecuteNonQuery();

                //Update the table with history
                lcSqlStatement = " UPDATE epRel_PaymentRequest set ";
                // Marks each request as DELETED in the history table. :UDATE must be text in
                // day/month/four-digit-year form for TO_DATE, and a malformed value raises an
                // Oracle error that also rolls back the delete.
                lcSqlStatement = lcSqlStatement + " PAYMENTSTATUS = 'DELETED' ";
                lcSqlStatement = lcSqlStatement + " ,SBUDATE =TO_DATE(:UDATE,'DD/MM/YYYY') ";
                lcSqlStatement = lcSqlStatement + " ,SBUSERID = :USR_NAME ";
                lcSqlStatement = lcSqlStatement + " ,SBENTEREDVOUCHER = :ENTEREDVOUCHER ";
                lcSqlStatement = lcSqlStatement + " WHERE PAYMENTREQUESTID = :RECORDID ";

                cmd.CommandText = lcSqlStatement;

                cmd.Parameters.Clear();
                cmd.Parameters.Add(RecordId).Value = lna_RECORDID.ToArray();
                cmd.Parameters.Add(PaymentStatus).Value = lca_PAYMENTSTATUS.ToArray();
                cmd.Parameters.Add(MobileNo).Value = lca_MOBILENO.ToArray();
                cmd.Parameters.Add(USR_Name).Value = lca_USR_NAME.ToArray();
                cmd.Parameters.Add(UDate).Value = lca_UDATE.ToArray();
                cmd.Parameters.Add(EnteredVoucher).Value = lca_enteredvoucher.ToArray();

                cmd.ArrayBindCount = lna_RECORDID.Count();
                // Runs once per id inside the same transaction as the delete.
                int lnResult = cmd.ExecuteNonQuery();

                // The commit happens only after both statements succeed; the success text then
                // replaces gcErrormessage and the connection is closed at once.
                if (cttrns != null)
                {
                    cttrns.Commit();
                    loLdcommon.gcErrormessage = "Payment Entry deleted successfully.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }

                // Releases this branch's parameter objects; this happens only on the success path,
                // after the commit.
                if (RecordId != null)
                    RecordId.Dispose();

                if (MobileNo != null)
                    MobileNo.Dispose();

                if (PaymentStatus != null)
                    PaymentStatus.Dispose();

                if (UDate != null)

                    UDate.Dispose();

                if (USR_Name != null)
                    USR_Name.Dispose();


                RecordId = null;
                MobileNo = null;
                PaymentStatus = null;
                UDate = null;
                USR_Name = null;
            }
            else if (tcUserAction == "SAVE" || tcUserAction == "CONFIRM")
            {
                //update in the final table and update 
                cttrns = loLdcommon.gcConn.BeginTransaction();
                // SAVE and CONFIRM take this path with identical handling; the command is enlisted
                // in the new transaction before either merge runs.
                cmd.Transaction = cttrns;
                // ToUpper makes the test case-insensitive, so Upload and upload also set the flag
                // to 1; any other entry method leaves it at 0.
                if (tcEntryMethod.ToUpper().Equals("UPLOAD"))
                {
                    lnEnteredVoucher = 1;
                }
                // Unlike the removal path, a zero record id is not an error here: it marks a new
                // request, which is given a fresh id.
                for (int R = 0; R <= dt.Rows.Count - 1; R++)
                {
                    // This inner handler covers only the id step; a failure while reading the
                    // other columns below goes to the outer catch, which rolls back and logs.
                    try
                    {
                        // A non-zero id is used as given, so the merges below skip that row if an
                        // entry with that internal number already exists.
                        if (Convert.ToInt32(dt.Rows[R]["RECORDID"]) != 0)
                        {
                            lna_RECORDID.Add(Convert.ToInt32(dt.Rows[R]["RECORDID"]));
                        }

                        else
                        {
                            // Get_NextID is queried once for each zero-id row, and the single
                            // result row's Get_NextID column becomes that row's id. For example, a
                            // file with two zero-id rows runs the query twice.
                            DataTable l_DT = new DataTable();
                            lcSqlStatement = "SELECT Get_NextID('PAYMENTREQUESTID', 1) AS Get_NextID FROM dual";
                            // The adapter is kept on loLdcommon so that the finally block disposes
                            // it; each zero-id row replaces it with a new one.
                            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(l_DT);
                            lna_RECORDID.Add(Convert.ToInt32(l_DT.Rows[0]["Get_NextID"]));
                            if (l_DT != null)
                                l_DT.Dispose();
                        }

                    }
                    catch (Exception)
                    {
                        // Any failure while reading RECORDID or fetching an id lands here. No
                        // merge has run yet, the connection is closed and false is returned, and
                        // the finally block then disposes the connection and the adapter.
                        loLdcommon.gcErrormessage = "Tabel primary key or field is missing in the excel file. ";

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return false;
                    }

                    lca_MOBILENO.Add(Convert.ToString(dt.Rows[R]["MOBILENO"]));
                    lca_PAYMENTSTATUS.Add(Convert.ToString(dt.Rows[R]["PAYMENTSTATUS"]));
                    // AMOUNT is converted using the current culture's number format; an empty or
                    // non-numeric cell throws into the outer catch, which rolls back.
                    lca_AMOUNT.Add(Convert.ToDouble(dt.Rows[R]["AMOUNT"]));
                    // An empty party code is replaced with a single space, so the bound value is
                    // never an empty string; the next list reads the same column with the same
                    // fallback.
                    lca_PARTYCODE.Add(!string.IsNullOrEmpty(Convert.ToString(dt.Rows[R]["PARTYCODE"])) ? Convert.ToString(dt.Rows[R]["PARTYCODE"]) : " ");
                    lca_PANNO.Add(!string.IsNullOrEmpty(Convert.ToString(dt.Rows[R]["PARTYCODE"])) ? Convert.ToString(dt.Rows[R]["PARTYCODE"]) : " ");
                    // Right-padded to 25 characters: ABC becomes ABC followed by 22 spaces, and a
                    // value of 25 characters or more is left unchanged.
                    lca_BSEISINNO.Add(Convert.ToString(dt.Rows[R]["BSEISINNO"]).PadRight(25));
                    lca_ERRORMESSAGE.Add(Convert.ToString(dt.Rows[R]["ERRORMESSAGE"]));
                    lca_ENTRYDATE.Add(Convert.ToString(dt.Rows[R]["ENTRYDATE"]));
                    lca_UDATE.Add(Convert.ToString(dt.Rows[R]["UDATE"]));
                    lca_USR_NAME.Add(Convert.ToString(dt.Rows[R]["USR_NAME"]));
                    // Every row needs a numeric ENTEREDVOUCHER value, new requests included,
                    // because an empty cell makes Convert.ToInt32 throw.
                    lca_enteredvoucher.Add(Convert.ToInt32(dt.Rows[R]["ENTEREDVOUCHER"]));
                }
                cmd.CommandType = CommandType.Text;
                // Named binding matters most in the first merge below, where the :PARTYCODE
                // placeholder fills several columns from one bound array.
                cmd.BindByName = true;

                OracleParameter RecordId = new OracleParameter(":RECORDID", OracleDbType.NChar, 10, ParameterDirection.Input);
                OracleParameter MobileNo = new OracleParameter(":MOBILENO", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter PaymentStatus = new OracleParameter(":PAYMENTSTATUS", OracleDbType.Char, 10, ParameterDirection.Input);
                OracleParameter Amount = new OracleParameter(":AMOUNT", OracleDbType.NChar, ParameterDirection.Input);
                OracleParameter PartyCode = new OracleParameter(":PARTYCODE", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter PanNo = new OracleParameter(":PANNO", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter BseIsinNo = new OracleParameter(":BSEISINNO", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter ErrorMessage = new OracleParameter(":ERRORMESSAGE", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter EntryDate = new OracleParameter(":ENTRYDATE", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter USR_Name = new OracleParameter(":USR_NAME", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter UDate = new OracleParameter(":UDATE", OracleDbType.Char, ParameterDirection.Input);
                OracleParameter EnteredVoucher = new OracleParameter(":ENTEREDVOUCHER", OracleDbType.NChar, 10, ParameterDirection.Input);
                OracleParameter RequestedBy = new OracleParameter(":REQUESTEDBY", OracleDbType.Varchar2, ParameterDirection.Input);
                OracleParameter EntryMethod = new OracleParameter(":ENTRYMETHOD", OracleDbType.Varchar2, ParameterDirection.Input);



                // The posting date is taken from this machine's clock, while the posting time uses
                // the database server's sysdate, so the two values can come from different clocks.
                System.DateTime ldDatetime = System.DateTime.Today;

                //For payment request
                lcSqlStatement = "";
                // A MERGE with only a NOT MATCHED branch acts as insert-if-absent. The one-row
                // source from dual carries the bound id, and a row is inserted only when no
                // existing vchrinternalno equals that id converted to text.
                lcSqlStatement = " MERGE INTO   ep_paymentrequest ";
                lcSqlStatement = lcSqlStatement + " tgt ";
                lcSqlStatement = lcSqlStatement + " USING ";
                lcSqlStatement = lcSqlStatement + " ( SELECT :RECORDID nRecordId  FROM dual ) SRC ";
                // The insert stores the same id in both npaymentrequestid and vchrinternalno, so
                // running the same file again matches here and inserts nothing for ids already
                // stored.
                lcSqlStatement = lcSqlStatement + " ON ( tgt.vchrinternalno = TO_CHAR(SRC.nRecordId)) ";
                lcSqlStatement = lcSqlStatement + " WHEN NOT MATCHED THEN INSERT ";
                lcSqlStatement = lcSqlStatement + " (npaymentrequestid ";
                lcSqlStatement = lcSqlStatement + ",dpostingdate ";
                lcSqlStatement = lcSqlStatement + " ,dpostingtime ";
                lcSqlStatement = lcSqlStatement + " ,cmode ";
                lcSqlStatement = lcSqlStatement + " ,ctransactionmode ";
                lcSqlStatement = lcSqlStatement + " ,caccountcode ";
                lcSqlStatement = lcSqlStatement + " ,cbrokerpartycd ";
                lcSqlStatement = lcSqlStatement + " ,bankname ";
                lcSqlStatement = lcSqlStatement + " ,branchname ";
                lcSqlStatement = lcSqlStatement + " ,ifsccode ";
                lcSqlStatement = lcSqlStatement + " ,micr ";
                lcSqlStatement = lcSqlStatement + " ,bankaccno ";
                lcSqlStatement = lcSqlStatement + " ,bankaddr1 ";
                lcSqlStatement = lcSqlStatement + " ,bankaddr2 ";
                lcSqlStatement = lcSqlStatement + " ,bankaddr3 ";
                lcSqlStatement = lcSqlStatement + " ,bankcity ";
                lcSqlStatement = lcSqlStatement + " ,accounttype ";
                lcSqlStatement = lcSqlStatement + " ,cheque ";
                lcSqlStatement = lcSqlStatement + " ,chequedate ";
                lcSqlStatement = lcSqlStatement + " ,gstdetails ";
                lcSqlStatement = lcSqlStatement + " ,sgst";
                lcSqlStatement = lcSqlStatement + " ,cgst";
                lcSqlStatement = lcSqlStatement + " ,igst";
                lcSqlStatement = lcSqlStatement + " ,cgstper";
                lcSqlStatement = lcSqlStatement + " ,sgstper";
                lcSqlStatement = lcSqlStatement + " ,igstper";
                lcSqlStatement = lcSqlStatement + " ,nnetamount";
                lcSqlStatement = lcSqlStatement + " ,cpostingno";
                lcSqlStatement = lcSqlStatement + " ,crejuser";
                lcSqlStatement = lcSqlStatement + " ,crejdate";
                lcSqlStatement = lcSqlStatement + " ,crejnarr";
                lcSqlStatement = lcSqlStatement + " ,cpayeemobileno";
                lcSqlStatement = lcSqlStatement + " ,chkcntrlac";
                lcSqlStatement = lcSqlStatement + " ,chkbalname";
                lcSqlStatement = lcSqlStatement + " ,paytostatus";
                lcSqlStatement = lcSqlStatement + " ,payrefnarration";
                lcSqlStatement = lcSqlStatement + " ,payhelpaccountcode";
                lcSqlStatement = lcSqlStatement + " ,cpaymentrefno";
                lcSqlStatement = lcSqlStatement + " ,crefno";
                lcSqlStatement = lcSqlStatement + " ,caccountparentgroup";
                lcSqlStatement = lcSqlStatement + " ,cclosingbalance";
                lcSqlStatement = lcSqlStatement + " ,csetbalancestatus";
                lcSqlStatement = lcSqlStatement + " ,cpartybankname";
                lcSqlStatement = lcSqlStatement + " ,cpartybranchname";
                lcSqlStatement = lcSqlStatement + " ,cpartybranchcode";
                lcSqlStatement = lcSqlStatement + " ,cpartybankaccno";
                lcSqlStatement = lcSqlStatement + " ,cpartybankaccountifsccode";
                lcSqlStatement = lcSqlStatement + " ,cpartybankmicr";
                lcSqlStatement = lcSqlStatement + " ,dpartyname";
                lcSqlStatement = lcSqlStatement + " ,cparty";
                lcSqlStatement = lcSqlStatement + " ,vchrinternalno";
                lcSqlStatement = lcSqlStatement + " ,chkbrokercode";
                lcSqlStatement = lcSqlStatement + " ,cpanno";
                lcSqlStatement = lcSqlStatement + " ,chkpartycode";
                lcSqlStatement = lcSqlStatement + " ,crejflag";
                lcSqlStatement = lcSqlStatement + " ,cchequefilepath";
                lcSqlStatement = lcSqlStatement + " ,entereduser";
                lcSqlStatement = lcSqlStatement + " ,entereddate";
                lcSqlStatement = lcSqlStatement + " ,crequestedby";
                lcSqlStatement = lcSqlStatement + " ,centrymethod";
                lcSqlStatement = lcSqlStatement + " ,nentrytype";
                lcSqlStatement = lcSqlStatement + " ,enteredvoucher";
                lcSqlStatement = lcSqlStatement + " ,nuploaded";
                lcSqlStatement = lcSqlStatement + " )";
                lcSqlStatement = lcSqlStatement + " VALUES ";
                lcSqlStatement = lcSqlStatement + " (SRC.nRecordId ,";
                // The date is placed in the statement as a dd/MM/yyyy literal rather than bound,
                // and its format must stay in step with the 'dd/mm/yyyy' mask in the same TO_DATE
                // call.
                lcSqlStatement = lcSqlStatement + " to_date('" + ldDatetime.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')";
                lcSqlStatement = lcSqlStatement + " ,sysdate ";
                lcSqlStatement = lcSqlStatement + " ,'N' ";
                lcSqlStatement = lcSqlStatement + " ,'B'";
                // The party code placeholder feeds the account code and broker party columns here
                // and several more further down; all of them read the same array element for a
                // given row.
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE ";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,'0e'";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,'N'";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,:Amount";
                lcSqlStatement = lcSqlStatement + " ,'ASPTA'";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,:MOBILENO";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,'TO EP_TRANBILLS'";
                lcSqlStatement = lcSqlStatement + " ,'Dalvezo Mutual Fund'";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,'0'";
                lcSqlStatement = lcSqlStatement + " ,'0'";
                lcSqlStatement = lcSqlStatement + " ,'ACTIVE'";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,'Dalvezo Mutual Fund'";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                lcSqlStatement = lcSqlStatement + " ,SRC.nRecordId";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                lcSqlStatement = lcSqlStatement + " ,:PANNO";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                lcSqlStatement = lcSqlStatement + " ,'N'";
                lcSqlStatement = lcSqlStatement + " ,''";
                // The entered user and entered date come from each row's USR_NAME and UDATE, with
                // UDATE parsed as day/month/four-digit year.
                lcSqlStatement = lcSqlStatement + " ,:USR_NAME ";
                lcSqlStatement = lcSqlStatement + " ,TO_DATE(:UDATE,'DD/MM/YYYY') ";
                lcSqlStatement = lcSqlStatement + " ,:REQUESTEDBY ";
                lcSqlStatement = lcSqlStatement + " ,:ENTRYMETHOD ";
                // The upload flag is written as 0 or 1 into both nentrytype and nuploaded, while
                // enteredvoucher takes each row's own ENTEREDVOUCHER value.
                lcSqlStatement = lcSqlStatement + " ," + lnEnteredVoucher.ToString();
                lcSqlStatement = lcSqlStatement + " ,:ENTEREDVOUCHER ";
                lcSqlStatement = lcSqlStatement + " ," + lnEnteredVoucher.ToString() + " )";
                cmd.CommandText = lcSqlStatement;
                cmd.Parameters.Clear();
                cmd.Parameters.Add(RecordId).Value = lna_RECORDID.ToArray();
                cmd.Parameters.Add(MobileNo).Value = lca_MOBILENO.ToArray();
                cmd.Parameters.Add(Amount).Value = lca_AMOUNT.ToArray();
                cmd.Parameters.Add(EntryDate).Value = lca_ENTRYDATE.ToArray();
                cmd.Parameters.Add(UDate).Value = lca_UDATE.ToArray();
                cmd.Parameters.Add(USR_Name).Value = lca_USR_NAME.ToArray();
                cmd.Parameters.Add(EnteredVoucher).Value = lca_enteredvoucher.ToArray();
                cmd.Parameters.Add(PartyCode).Value = lca_PARTYCODE.ToArray();
                cmd.Parameters.Add(PanNo).Value = lca_PANNO.ToArray();
                // Enumerable.Repeat builds an array holding one copy of the argument per row,
                // because array binding needs every parameter to supply as many values as
                // ArrayBindCount.
                cmd.Parameters.Add(RequestedBy).Value = Enumerable.Repeat(tcRequestedBy, lna_RECORDID.Count).ToArray();
                cmd.Parameters.Add(EntryMethod).Value = Enumerable.Repeat(tcEntryMethod, lna_RECORDID.Count).ToArray();
                cmd.ArrayBindCount = lna_RECORDID.Count();
                // Runs the merge once per row inside the transaction; nothing is committed until
                // both merges have run.
                int lnResult_Request = cmd.ExecuteNonQuery();


                //For controll and sub account
                lcSqlStatement = " MERGE INTO   ep_tranbills ";
                lcSqlStatement = lcSqlStatement + " tgt ";
                lcSqlStatement = lcSqlStatement + " USING ";
                lcSqlStatement = lcSqlStatement + " ( SELECT :RECORDID nRecordId  FROM dual ) src ";
                lcSqlStatement = lcSqlStatement + " ON ( tgt.vchrinternalno = TO_CHAR(SRC.nRecordId)) ";
                lcSqlStatement = lcSqlStatement + " WHEN NOT MATCHED THEN INSERT ";
                lcSqlStatement = lcSqlStatement + " (dpostingdate ";
                lcSqlStatement = lcSqlStatement + " ,dpostingtime ";
                lcSqlStatement = lcSqlStatement + " ,cmode ";
                lcSqlStatement = lcSqlStatement + " ,ctransactionmode ";
                lcSqlStatement = lcSqlStatement + " ,caccountcode ";
                lcSqlStatement = lcSqlStatement + " ,cbrokerpartycd ";
                lcSqlStatement = lcSqlStatement + " ,binstrumentdetails ";
                lcSqlStatement = lcSqlStatement + " ,cpartybranchcode ";
                lcSqlStatement = lcSqlStatement + " ,cpartybranchccode ";
                lcSqlStatement = lcSqlStatement + " ,binstrumentbalance ";
                lcSqlStatement = lcSqlStatement + " ,cpostingno ";
                lcSqlStatement = lcSqlStatement + " ,crejuser ";
                lcSqlStatement = lcSqlStatement + " ,crejdate ";
                lcSqlStatement = lcSqlStatement + " ,crejnarr ";
                lcSqlStatement = lcSqlStatement + " ,cpayeemobileno ";
                lcSqlStatement = lcSqlStatement + " ,caccountparentgroup ";
                lcSqlStatement = lcSqlStatement + " ,cclosingbalance ";
                lcSqlStatement = lcSqlStatement + " ,dpartyname ";
                lcSqlStatement = lcSqlStatement + " ,cparty ";
                lcSqlStatement = lcSqlStatement + " ,vchrinternalno ";
                lcSqlStatement = lcSqlStatement + " ,chkpartycode ";
                lcSqlStatement = lcSqlStatement + " ,cchequefilepath ";
                lcSqlStatement = lcSqlStatement + " ,entereduser ) ";
                lcSqlStatement = lcSqlStatement + " VALUES ";
                lcSqlStatement = lcSqlStatement + "(to_date('" + ldDatetime.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') ";
                lcSqlStatement = lcSqlStatement + " ,sysdate ";
                lcSqlStatement = lcSqlStatement + " ,'N'";
                lcSqlStatement = lcSqlStatement + " ,'B'";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                // The value stored in binstrumentdetails comes from the BSEISINNO list, already
                // padded to 25 characters.
                lcSqlStatement = lcSqlStatement + " ,:BSEISINNO";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,'ASPTA'";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,'TO RCIP_BATCH_EPCONTROL'";
                lcSqlStatement = lcSqlStatement + " ,:MOBILENO";
                lcSqlStatement = lcSqlStatement + " ,'76'";
                lcSqlStatement = lcSqlStatement + " ,0";
                lcSqlStatement = lcSqlStatement + " ,'Dalvezo Mutual Fund '";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,SRC.nRecordId";
                lcSqlStatement = lcSqlStatement + " ,:PARTYCODE";
                lcSqlStatement = lcSqlStatement + " ,''";
                lcSqlStatement = lcSqlStatement + " ,:USR_NAME )";

                cmd.CommandText = lcSqlStatement;

                cmd.Parameters.Clear();
                cmd.Parameters.Add(RecordId).Value = lna_RECORDID.ToArray();
                cmd.Parameters.Add(ErrorMessage).Value = lca_ERRORMESSAGE.ToArray();
                cmd.Parameters.Add(PaymentStatus).Value = lca_PAYMENTSTATUS.ToArray();
                cmd.Parameters.Add(Amount).Value = lca_AMOUNT.ToArray();
                cmd.Parameters.Add(PartyCode).Value = lca_PARTYCODE.ToArray();
                cmd.Parameters.Add(PanNo).Value = lca_PANNO.ToArray();
                cmd.Parameters.Add(BseIsinNo).Value = lca_BSEISINNO.ToArray();
                cmd.Parameters.Add(MobileNo).Value = lca_MOBILENO.ToArray();
                cmd.Parameters.Add(USR_Name).Value = lca_USR_NAME.ToArray();
                // Uses the same row count as the first merge, so both statements cover the same
                // rows in the same order.
                cmd.ArrayBindCount = lna_RECORDID.Count();
                int lnResult_IsinNo = cmd.ExecuteNonQuery();

                // Both merges are committed together; if either throws, control reaches the outer
                // catch before this point and the rollback discards both.
                if (cttrns != null)
                {
                    cttrns.Commit();
                    loLdcommon.gcErrormessage = "Payment entry saved successfully.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }

                // Releases this branch's parameter objects; it runs only on the success path, and
                // the finally block does not touch them.
                if (RecordId != null)
                    RecordId.Dispose();

                if (MobileNo != null)
                    MobileNo.Dispose();

                if (PaymentStatus != null)
                    PaymentStatus.Dispose();

                if (Amount != null)
                    Amount.Dispose();

                if (PartyCode != null)
                    PartyCode.Dispose();

                if (PanNo != null)
                    PanNo.Dispose();

                if (BseIsinNo != null)
                    BseIsinNo.Dispose();

                if (ErrorMessage != null)
                    ErrorMessage.Dispose();

                if (EntryDate != null)
                    EntryDate.Dispose();

                if (USR_Name != null)
                    USR_Name.Dispose();

                if (UDate != null)
                    UDate.Dispose();

                if (EnteredVoucher != null)
                    EnteredVoucher.Dispose();

                if (RequestedBy != null)
                    RequestedBy.Dispose();

                if (EntryMethod != null)
                    EntryMethod.Dispose();

                RecordId = null;
                MobileNo = null;
                PaymentStatus = null;
                Amount = null;
                PartyCode = null;
                PanNo = null;
                BseIsinNo = null;
                ErrorMessage = null;
                EntryDate = null;
                USR_Name = null;
                UDate = null;
                EnteredVoucher = null;
                RequestedBy = null;
                EntryMethod = null;
            }

            // Shared cleanup for both branches and for an unrecognised action, which arrives here
            // with no transaction begun and still returns true.
            if (dt != null)
                dt.Dispose();



            // By this point the transaction has been committed or never begun, so disposing it
            // does not change any saved data.
            if (cttrns != null)
                cttrns.Dispose();
            cttrns = null;

            // Parameters are cleared before disposal so that the command no longer holds the
            // reused parameter objects.
            if (cmd != null)
            {
                if (cmd.Parameters != null)
                {
                    cmd.Parameters.Clear();
                }
                cmd.Dispose();
            }
            cmd = null;
          
            // The lists are emptied and released before returning true; this has no effect on the
            // result.
            if (lna_RECORDID != null)
                lna_RECORDID.Clear();

            if (lca_MOBILENO != null)
                lca_MOBILENO.Clear();

            if (lca_PAYMENTSTATUS != null)
                lca_PAYMENTSTATUS.Clear();

            if (lca_AMOUNT != null)
                lca_AMOUNT.Clear();

            if (lca_PARTYCODE != null)
                lca_PARTYCODE.Clear();

            if (lca_PANNO != null)
                lca_PANNO.Clear();

            if (lca_BSEISINNO != null)
                lca_BSEISINNO.Clear();

            if (lca_ERRORMESSAGE != null)
                lca_ERRORMESSAGE.Clear();

            if (lca_ENTRYDATE != null)
                lca_ENTRYDATE.Clear();

            if (lca_UDATE != null)
                lca_UDATE.Clear();

            if (lca_USR_NAME != null)
                lca_USR_NAME.Clear();

            if (lca_enteredvoucher != null)
                lca_enteredvoucher.Clear();


            lna_RECORDID = null;
            lca_MOBILENO = null;
            lca_PAYMENTSTATUS = null;
            lca_AMOUNT = null;
            lca_PARTYCODE = null;
            lca_PANNO = null;
            lca_BSEISINNO = null;
            lca_ERRORMESSAGE = null;
            lca_ENTRYDATE = null;
            lca_UDATE = null;
            lca_USR_NAME = null;
            lca_enteredvoucher = null;


            return true;
        }
        catch (Exception ex)
        {
            // Takes the number that follows ':line' at the very end of the stack trace, which
            // belongs to this method's frame; it stays 0 when the trace carries no source position
            // information.
            int LineNumber = 0;
            if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line (\d+)$"))
            {
                if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0)
                {
                    LineNumber = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value);
                }
            }
            // The message combines a fixed prefix, the exception text and this method's name, so
            // the caller can see where the failure came from.
            loLdcommon.gcErrormessage = "Customized:Zenritro(com/mug_DalvezoPaymentMaster.cs) " + ex.Message + System.Environment.NewLine + "Method name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line number:" + LineNumber.ToString();
           
            // Rolls back whatever the active branch had executed; when the failure happened before
            // a transaction began, cttrns is null and this step is skipped.
            if (cttrns != null)
            {
                cttrns.Rollback();
            }
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }
             // Logs the method name, the stack trace, the composed message, the firm number, the
             // user id joined with the login address, and the last statement text built.
             loLdcommon.WriteToErrorLog("Customized_Zenritro:" + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlStatement);

            return false;
        }
        finally
        {
            // Runs on every exit from the try, including the early returns, and disposes the
            // adapter left behind by id lookups, if there is one.
            if (loLdcommon.moDataadapter != null)
                loLdcommon.moDataadapter.Dispose();
            loLdcommon.moDataadapter = null;

            loLdcommon.gcConn.Dispose();
            loLdcommon.gcConn = null;

        }
    }
}
