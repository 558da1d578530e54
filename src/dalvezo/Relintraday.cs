/*
 * Relintraday runs intraday client queries against an Oracle database, saves intraday pay requests
 * read from an XML file in one transaction, and writes payout and detail text files built from
 * request, transfer and NEFT/RTGS XML files. Every public method works on the connection and data
 * adapter held by the caller's ldclasslibrary object and expects that connection to be open
 * already. Each reports its outcome in gcErrormessage, and in its finally block disposes and nulls
 * both the adapter and the connection, so the caller must supply a newly opened connection before
 * each call. SQL text is concatenated from StringTable fragments, and failures are logged through
 * WriteToErrorLog together with the SQL built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.IO;
using System.Xml;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using Resources;

namespace dalvezo
{
    // Inherits from the BLLDisposable class.
    public class Relintraday : Business.BllDisposable
    {
        #region "Constructors"

        // Class constructor.
        public Relintraday()
        {
        }
        #endregion

        #region "Class Functions/Methods"

        /// <summary>
        /// Description: Doubles the single quotes of a value that is placed in a SQL text literal.
        /// </summary>
        /// <param name="toValue"> Value to be placed in the SQL text.</param>
        /// <returns> The escaped text.</returns>
        private static string SqlLiteral(object toValue)
        {
            // Convert.ToString turns a null argument into an empty string, so null gives an empty
            // literal rather than an exception. Doubling each single quote keeps a quote inside
            // the value from ending the SQL literal early, e.g. O'Hara becomes O''Hara. Client
            // numbers, exchange codes and voucher codes pass through here; the firm number,
            // financial year, voucher type and batch number are concatenated into the SQL as they
            // are.
            return Convert.ToString(toValue).Replace("'", "''");
        }

        /// <summary>
        /// Description: Method use to Generate and clinet Grid details.
        /// </summary>
        /// <param name="tcClientCode">Ņ Specifies the Client Code.</param>
        /// <returns> DataTable object is returned.</returns>
        /// <remarks></remarks>
        public System.Data.DataTable Dalvezo_Client_GridDetails(string tcClientCode, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared before the try so the catch block can hand whatever SQL had been built to
            // WriteToErrorLog; a failure before assembly starts logs the empty string.
            string lcCursql = string.Empty;
            // The pre-checks below return null without querying, and every return in this try,
            // early or not, still passes through the finally block.
            try
            {
                // Checks the Connection state of the Oracle connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // The switch on the constant 1 always enters its single case, so its only
                    // effect is to set the connection error text; the method then returns null
                    // without attempting a query.
                    switch (1)
                    {
                        // 1.Connection cannot be established to the database
                        case 1:
                            {
                                loLdcommon.gcErrormessage = "Connection cannot be established to the database: 1";
                                break;
                            }
                    }
                    // Returns the nothing if there is no open connection
                    return null;
                }

                // Checks the OS platform and application compatibility
                if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess == false)
                {
                    // A 64-bit operating system running this code in a 32-bit process is rejected
                    // with code 205 before any SQL is built; the connection is closed here and
                    // then disposed by the finally block.
                    loLdcommon.gcErrormessage = "Unable to load one or more of the requested types. Retrieve the LoaderExceptions property for more information: 205";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Declaring the required objects
                System.Data.DataTable dtclient = new System.Data.DataTable();

                // The query text is the concatenation of these StringTable fragments in this exact
                // order; inserting, removing or reordering a fragment changes the SQL sent to
                // Oracle.
                lcCursql = string.Empty;
                lcCursql += StringTable.ReadString(403064);
                lcCursql += StringTable.ReadString(1358700);
                lcCursql += StringTable.ReadString(1358797);
                lcCursql += StringTable.ReadString(1358894);
                lcCursql += StringTable.ReadString(1358995);
                lcCursql += StringTable.ReadString(1359098);
                lcCursql += StringTable.ReadString(1359191);
                lcCursql += StringTable.ReadString(1359284);
                lcCursql += StringTable.ReadString(1359373);
                lcCursql += StringTable.ReadString(1359470);
                lcCursql += StringTable.ReadString(1359559);
                lcCursql += StringTable.ReadString(1359654);
                lcCursql += StringTable.ReadString(1359751);
                lcCursql += StringTable.ReadString(1359844);
                // The firm number and the client code each appear in the text twice, here and a
                // few fragments further down, so a change to how either is inserted must be made
                // in both places. The firm number is appended as it is, while the client code is
                // escaped by SqlLiteral.
                lcCursql = lcCursql + StringTable.ReadString(1359933) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcCursql = lcCursql + StringTable.ReadString(1360012) + SqlLiteral(tcClientCode) + StringTable.ReadString(39421);
                lcCursql += StringTable.ReadString(1360085);
                lcCursql += StringTable.ReadString(1360198);
                lcCursql += StringTable.ReadString(1360307);
                lcCursql += StringTable.ReadString(1360384);
                lcCursql += StringTable.ReadString(1360481);
                lcCursql = lcCursql + StringTable.ReadString(1360556) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcCursql = lcCursql + StringTable.ReadString(1360657) + SqlLiteral(tcClientCode) + StringTable.ReadString(31026);
                lcCursql += StringTable.ReadString(1360752);

                //Create and execute the oleade instance
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                // Fill the data set
                loLdcommon.moDataadapter.Fill(dtclient);

                // An empty result is treated as a failure rather than returned as an empty table:
                // the caller gets null and gcErrormessage ends with the client code, e.g. "...For
                // the given Client:C001" for client C001. The table is disposed before returning.
                if (dtclient.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Client information does not exis or disabled or For the given Client:" + tcClientCode;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dtclient?.Dispose();
                    return null;
                }

                // DataTable serialization such as WriteXml and lookups by name in a DataSet use
                // this TableName, so the result appears under this name.
                dtclient.TableName = "RELCLIENTINTRADAY";

                // On success gcErrormessage still holds a status line with the row count appended,
                // e.g. three rows give "Data retrived successfully. No. of records: 3".
                loLdcommon.gcErrormessage = "Data retrived successfully. No. of records: " + dtclient.Rows.Count.ToString();

                // Close the Oracle Connection
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close(); // Close the Oracle Connection
                }
                lcCursql = null;
                // Return the datatable
                return dtclient;

            }
            catch (Exception ex)
            {
                int lnErrline = 0;// This will hold the error line number in the library.
                // Get the error line in this library.
                if (Regex.IsMatch(ex.StackTrace, @"line \d+$"))
                {
                    //Searches the regular strings contains in the given pattern @"line\d+$"
                    if (Regex.Match(ex.StackTrace, @"line \d+$").Index > 0)
                    {
                        //Converting the matched line number
                        lnErrline = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line (\d+)$").Groups[1].Value);
                    }
                }
                // Build the error string
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Refer: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". line: " + lnErrline.ToString();

                // Checks the connection state and close the connection
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log receives the fragment-prefixed method name, the stack trace, the message
                // just built, the firm number, the user id and login IP address joined into one
                // string, and the SQL text current at the time of the failure.
                loLdcommon.WriteToErrorLog(StringTable.ReadString(1360863) + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcCursql);
                return null;
            }
            finally
            {
                // Objects destruction
                loLdcommon.moDataadapter?.Dispose();
                // The adapter is disposed and cleared on every exit path, successful or not, so no
                // adapter stays on the shared object between calls.
                loLdcommon.moDataadapter = null;
                // Connection Closing
                loLdcommon.gcConn.Dispose();
                // Disposing here, after the try or catch has already closed the connection, and
                // then setting gcConn to null means the shared object holds no connection after
                // this method; any further call with the same object needs an open connection
                // assigned to gcConn first.
                loLdcommon.gcConn = null;

            }
        }


        /// <summary>
        /// Description: Method use to view Generate and clinet Grid details.
        /// </summary>
        /// <returns> DataTable object is returned.</returns>
        /// <remarks></remarks>
        public System.Data.DataTable Dalvezo_Client_IntraDay_Verification(Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcCursql = string.Empty;
            try
            {
                // Checks the Connection state of the Oracle connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    switch (1)
                    {
                        // 1.Connection cannot be established to the database
                        case 1:
                            {
                                loLdcommon.gcErrormessage = "Connection cannot be established to the database: 1";
                                break;
                            }
                    }
                    // Returns the nothing if there is no open connection
                    return null;
                }

                // Checks the OS platform and application compatibility
                if (Environment.Is64BitOperatingSystem == true)
                {
                    // Written as two nested tests, this rejects the same case as the client grid
                    // method: a 64-bit operating system with a 32-bit process.
                    if (Environment.Is64BitProcess == false)
                    {
                        switch (1)
                        {
                            case 1:
                                {
                                    loLdcommon.gcErrormessage = "Unable to load one or more of the requested types. Retrieve the LoaderExceptions property for more information: 205";
                                    // Checks the connection state and close the connection
                                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                    {
                                        loLdcommon.gcConn.Close();
                                    }
                                    break;
                                }
                        }
                        return null;
                    }
                }

                // Declaring the required objects
                System.Data.DataTable dtclient = new System.Data.DataTable();

                // Unlike the client grid query, no client code is inserted into this text; the
                // firm number is the only value concatenated in, so the result depends only on the
                // firm and the database contents.
                lcCursql = string.Empty;
                lcCursql += StringTable.ReadString(1360918);
                lcCursql += StringTable.ReadString(1360935);
                lcCursql += StringTable.ReadString(1361030);
                lcCursql += StringTable.ReadString(1361105);
                lcCursql += StringTable.ReadString(1361168);
                lcCursql += StringTable.ReadString(1361267);
                lcCursql += StringTable.ReadString(1361346);
                lcCursql += StringTable.ReadString(1361451);
                lcCursql += StringTable.ReadString(1361546);
                lcCursql += StringTable.ReadString(1361627);
                lcCursql += StringTable.ReadString(1361710);
                lcCursql += StringTable.ReadString(1361801);
                lcCursql += StringTable.ReadString(1361900);
                lcCursql += StringTable.ReadString(1362007);
                lcCursql += StringTable.ReadString(1362122);
                lcCursql += StringTable.ReadString(1362209);
                lcCursql += StringTable.ReadString(1362278);
                lcCursql += StringTable.ReadString(1362365);
                lcCursql += StringTable.ReadString(1362462);
                lcCursql += StringTable.ReadString(1362475);
                lcCursql += StringTable.ReadString(1362542);
                lcCursql += StringTable.ReadString(1362581);
                lcCursql += StringTable.ReadString(1362648);
                lcCursql = lcCursql + StringTable.ReadString(1362677) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcCursql += StringTable.ReadString(1362750);
                lcCursql += StringTable.ReadString(1362833);
                lcCursql += StringTable.ReadString(1362904);
                lcCursql += StringTable.ReadString(1362999);
                lcCursql += StringTable.ReadString(1363110);
                lcCursql += StringTable.ReadString(1363223);
                lcCursql += StringTable.ReadString(1363353);
                lcCursql += StringTable.ReadString(1363483);
                lcCursql += StringTable.ReadString(1363617);
                lcCursql += StringTable.ReadString(1363718);
                lcCursql += StringTable.ReadString(1170305);
                lcCursql += StringTable.ReadString(1363825);

                //Create and execute the oleade instance
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                // Fill the data set
                loLdcommon.moDataadapter.Fill(dtclient);

                // No rows returns null with the message "Data not found."; the catch block also
                // returns null, so callers can only tell the two apart through gcErrormessage.
                if (dtclient.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Data not found.";
                    // Close the Oracle Connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close(); // Close the Oracle Connection
                    }
                    lcCursql = null;
                    dtclient = null;
                    return null;
                }
                // The result is named differently from the client grid table, so both can sit side
                // by side in one DataSet or be told apart when serialized.
                dtclient.TableName = "RELCLIENTINTRADAYVER";

                loLdcommon.gcErrormessage = "Data retrived successfully. No. of records: " + dtclient.Rows.Count.ToString();

                // Close the Oracle Connection
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close(); // Close the Oracle Connection
                }
                // Return the datatable
                return dtclient;

            }
            catch (Exception ex)
            {
                int lnErrline = 0;// This will hold the error line number in the library.
                // Get the error line in this library.
                if (Regex.IsMatch(ex.StackTrace, @"line \d+$"))
                {
                    //Searches the regular strings contains in the given pattern @"line\d+$"
                    if (Regex.Match(ex.StackTrace, @"line \d+$").Index > 0)
                    {
                        //Converting the matched line number
                        lnErrline = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line (\d+)$").Groups[1].Value);
                    }
                }
                // Build the error string
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Refer: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". line: " + lnErrline.ToString();

                // Checks the connection state and close the connection
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The literal method name is used as the prefix and the reflected name follows it,
                // so the name of this method appears twice in the logged text.
                loLdcommon.WriteToErrorLog("Dalvezo_Client_IntraDay_Verification :" + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcCursql);
                return null;
            }
            finally
            {
                // Objects destruction
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                // Connection Closing
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
        }




        /// <summary>
        /// Description: Method use to save the Intraday pay requests of the XML file.
        /// </summary>
        /// <param name=" tcIntraDayPayReqXmlFile "> Path of the Intraday XML file. </param>
        /// <param name=" tnBatchno"> This will return the generated batch no for Intraday Payrequest.</param>
        /// <returns> Return boolean.</returns>
        /// <remarks></remarks>        
        public bool Dalvezo_IntraDayPayReq_Save(string tcIntraDayPayReqXmlFile, Ldcommon.ldclasslibrary loLdcommon, out int tnBatchno)
        {

            // To generate SQL
            string lcCursql = string.Empty;
            //To get NextDayIntradaybatchno
            tnBatchno = 0;

            // Receives the value read by the batch query below; it is written into the SQL of the
            // second insert block and returned through tnBatchno on success, while every failure
            // path leaves tnBatchno at 0.
            int lnmaxbatchno = 0;
            // lnNSECMCount counts rows whose SETTLEMENTNO is "IF1" and lnNSEFOCount counts all
            // other accepted rows; each count decides whether its insert block runs.
            int lnNSECMCount = 0;
            int lnNSEFOCount = 0;

            // The command is created from gcConn before the try and before the open-state check;
            // it is enlisted in the transaction once BeginTransaction has run.
            OracleCommand dcommand = loLdcommon.gcConn.CreateCommand();
            // Kept outside the try so the catch block can roll back; it stays null until
            // BeginTransaction, so a failure before the inserts skips the rollback.
            OracleTransaction dtTransaction = null;

            try
            {
                //Connection to be open
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    switch (1)
                    {
                        // 1.Connection cannot be established to the database
                        case 1:
                            {
                                loLdcommon.gcErrormessage = "Connection cannot be established to the database: 1";
                                break;
                            }
                    }
                    return false;
                }
                // Checks the Os platform and application compatibility
                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        switch (1)
                        {
                            // 205.DTL loader error 
                            case 1:
                                {
                                    loLdcommon.gcErrormessage = "Unable to load one or more of the requested types. Retrieve the LoaderExceptions property for more information: 205";
                                    // Checks the connection state and close the connection
                                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                    {
                                        loLdcommon.gcConn.Close();
                                    }
                                    break;
                                }
                        }
                        return false;
                    }
                }

                // Only an empty path and a path that File.Exists rejects are caught here; an
                // existing file that is not readable XML makes ReadXml throw, which reaches the
                // catch block and returns false.
                if (string.IsNullOrEmpty(tcIntraDayPayReqXmlFile))
                {
                    loLdcommon.gcErrormessage = "Credit XML file is not specified: 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }
                else if (!File.Exists(tcIntraDayPayReqXmlFile))
                {
                    loLdcommon.gcErrormessage = "Following file containing intraday payout details does not exists:" + tcIntraDayPayReqXmlFile.Trim() + ": 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                //Declaring Object
                System.Data.DataTable dtIntradayPayReq = new System.Data.DataTable() { TableName = StringTable.ReadString(1171493) };

                //Read Payrequest File
                System.Data.XmlReadMode DLIntraPayReqstatus = dtIntradayPayReq.ReadXml(tcIntraDayPayReqXmlFile);

                // ReadXml infers the columns from the file, and a file with no data rows stops
                // here with false. Columns read later, such as SETTLEMENTNO, BATCHNO and CLIENTNO,
                // must exist in the file or the row loop throws.
                if (dtIntradayPayReq.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Empty data found in XML.";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dtIntradayPayReq?.Dispose();
                    dtIntradayPayReq = null;
                    // Return false
                    return false;
                }

                System.Data.DataTable dtBatchno = new System.Data.DataTable();

                //To Get Max Batchno
                lcCursql = StringTable.ReadString(1364282);
                // The max-batch query runs before the transaction begins, so it is not part of it
                // and sees only data already committed.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                Int32 oledataadapter = loLdcommon.moDataadapter.Fill(dtBatchno);

                // Only the first column of the first row is read; with no rows lnmaxbatchno stays
                // 0, and a DBNull cell makes Convert.ToInt32 throw, which ends in the catch block
                // with false.
                if (dtBatchno.Rows.Count > 0)
                {
                    lnmaxbatchno = Convert.ToInt32(dtBatchno.Rows[0][0]);
                }

                dtBatchno?.Dispose();

                dtBatchno = null;

                //Object Initialization Process
                List<int> lLnbatchNoarr = new List<int>();
                // Two groups of parallel lists are filled from the XML rows: the lists ending in
                // Next for rows with SETTLEMENTNO "IF1", and the others for the remaining rows.
                // Within a group, index i of every list belongs to the same XML row, because each
                // row adds exactly one item to every list of its group. Array binding later
                // depends on these equal lengths and this alignment.
                List<int> lLnbatchNoarrNext = new List<int>();
                List<string> lLcclientno = new List<string>();
                List<string> lLcclientType = new List<string>();
                List<string> lLcclientnoNext = new List<string>();
                List<string> lLcnewrefnoNext = new List<string>();
                List<string> lLctag = new List<string>();
                List<string> lLcbranchcode = new List<string>();
                List<string> lLcsubbrokercode = new List<string>();
                List<string> lLcnewrefno = new List<string>();
                List<string> lLcScriptname = new List<string>();
                List<string> lLcsymbol = new List<string>();
                List<string> lLcacctsettlementdate = new List<string>();
                List<string> lLcinsttype = new List<string>();
                List<string> lLctime = new List<string>();
                List<string> lLcrefno = new List<string>();
                List<double> lLcAveragePrice = new List<double>();
                List<string> lLcScriptnameNext = new List<string>();
                List<DateTime> lLcAveragedate = new List<DateTime>();
                List<DateTime> lLcAveragedateNext = new List<DateTime>();

                // Begins the database transaction
                dtTransaction = loLdcommon.gcConn.BeginTransaction();
                // The transaction starts before the rows are checked, but no statement runs on it
                // until the whole loop has finished, so the validation failures inside the loop
                // return before anything is written.
                dcommand.Transaction = dtTransaction;

                //Fetch Client Data From Xml
                for (int loopvar = 0; loopvar <= dtIntradayPayReq.Rows.Count - 1; loopvar++)
                {
                    // The inner try covers only the SETTLEMENTNO and BATCHNO reads: a missing
                    // column or a BATCHNO that cannot become an integer ends the method with "No
                    // Unique Row with Batchno.", whatever the actual cause.
                    try
                    {
                        // Example: a row with SETTLEMENTNO "IF1" goes to the Next lists even with
                        // BATCHNO 0; a row with SETTLEMENTNO "1" and BATCHNO 57 goes to the other
                        // lists; a row with SETTLEMENTNO "1" and BATCHNO 0 stops the whole save
                        // with false. The comparison is exact and case-sensitive, so "if1" or "
                        // IF1" counts as an ordinary row.
                        if (Convert.ToString(dtIntradayPayReq.Rows[loopvar]["SETTLEMENTNO"]) == "IF1")
                        {
                            lLnbatchNoarrNext.Add(Convert.ToInt32(dtIntradayPayReq.Rows[loopvar]["BATCHNO"]));
                        }
                        else if (Convert.ToInt32(dtIntradayPayReq.Rows[loopvar]["BATCHNO"]) != 0)
                        {
                            lLnbatchNoarr.Add(Convert.ToInt32(dtIntradayPayReq.Rows[loopvar]["BATCHNO"]));
                        }
                        else
                        {
                            // One zero batch number rejects the whole file; rows already
                            // classified are not saved because no statement has been executed yet.
                            loLdcommon.gcErrormessage = "Empty batch number found in data.";
                            // Checks the connection state and close the connection
                            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            // Return false

                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        loLdcommon.gcErrormessage = "No Unique Row with Batchno.";
                        // Checks the connection state and close the connection
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        // Return false

                        return false;
                    }

                    // SETTLEMENTNO is tested again with the same comparison as above, so each row
                    // lands in the same group for its other fields as for its batch number,
                    // keeping the lists of each group equal in length.
                    if (Convert.ToString(dtIntradayPayReq.Rows[loopvar]["SETTLEMENTNO"]) == "IF1")
                    {
                        // IF1 rows supply only the client number, reference, script name and
                        // average date besides the batch number.
                        lnNSECMCount = lnNSECMCount + 1;
                        lLcclientnoNext.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar]["CLIENTNO"]));
                        lLcnewrefnoNext.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364581)]));
                        lLcScriptnameNext.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364596)]));
                        lLcAveragedateNext.Add(Convert.ToDateTime(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364876)]));
                    }
                    else
                    {
                        lnNSEFOCount = lnNSEFOCount + 1;
                        lLcclientno.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar]["CLIENTNO"]));
                        // For these four optional fields a null or empty value is stored as an
                        // empty string; the column itself must still exist in the XML, otherwise
                        // the row indexer throws and the catch block rolls back.
                        lLcclientType.Add(string.IsNullOrEmpty(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364637)])) ? "" : Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364637)]));
                        lLctag.Add(string.IsNullOrEmpty(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364660)])) ? "" : Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364660)]));
                        lLcbranchcode.Add(string.IsNullOrEmpty(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364677)])) ? "" : Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364677)]));
                        lLcsubbrokercode.Add(string.IsNullOrEmpty(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364694)])) ? "" : Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364694)]));
                        lLcnewrefno.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364581)]));
                        lLcScriptname.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364596)]));
                        lLcsymbol.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364715)]));
                        lLcacctsettlementdate.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364754)]));
                        lLcinsttype.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364791)]));
                        lLctime.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1173158)]));
                        lLcrefno.Add(Convert.ToString(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364836)]));
                        lLcAveragePrice.Add(Convert.ToDouble(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364855)]));
                        lLcAveragedate.Add(Convert.ToDateTime(dtIntradayPayReq.Rows[loopvar][StringTable.ReadString(1364876)]));
                    }
                }

                // BindByName makes ODP.NET match each parameter to its placeholder by
                // ParameterName, so the order of the Parameters.Add calls below does not matter,
                // but each name read from StringTable must match a placeholder in the statement it
                // is bound to.
                dcommand.CommandType = CommandType.Text;
                dcommand.BindByName = true;

                // Setting the required parameters
                OracleParameter bind0 = new OracleParameter(StringTable.ReadString(1364901), OracleDbType.Char, ParameterDirection.Input);
                // The parameters are created once and reused: bind18 is bound in both insert
                // blocks, and bind4 and bind5 in both statements of the second block. Each
                // statement clears the collection before adding its own set, so a parameter object
                // is in the collection of only one statement at a time.
                OracleParameter bind1 = new OracleParameter(StringTable.ReadString(1364934), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind2 = new OracleParameter(StringTable.ReadString(1364959), OracleDbType.NChar, 10, ParameterDirection.Input);
                OracleParameter bind3 = new OracleParameter(StringTable.ReadString(1364982), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind4 = new OracleParameter(StringTable.ReadString(1171955), OracleDbType.NChar, 10, ParameterDirection.Input);
                OracleParameter bind5 = new OracleParameter(StringTable.ReadString(486805), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind6 = new OracleParameter(StringTable.ReadString(1171995), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind7 = new OracleParameter(StringTable.ReadString(1365015), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind8 = new OracleParameter(StringTable.ReadString(1365042), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind9 = new OracleParameter(StringTable.ReadString(1365063), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind10 = new OracleParameter(StringTable.ReadString(1365084), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind11 = new OracleParameter(StringTable.ReadString(1365109), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind12 = new OracleParameter(StringTable.ReadString(1365136), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind13 = new OracleParameter(StringTable.ReadString(1365161), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind14 = new OracleParameter(StringTable.ReadString(1365184), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind15 = new OracleParameter(StringTable.ReadString(1365215), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind16 = new OracleParameter(StringTable.ReadString(1365248), OracleDbType.Char, ParameterDirection.Input);
                OracleParameter bind17 = new OracleParameter(StringTable.ReadString(1365271), OracleDbType.NChar, 10, ParameterDirection.Input);
                OracleParameter bind18 = new OracleParameter(StringTable.ReadString(1365296), OracleDbType.Date, 20, ParameterDirection.Input);

                DateTime lddate = System.DateTime.Today;

                //query to insert the next day data into INTRADAYPAYREQ
                if (lnNSECMCount > 0)
                {
                    // This insert runs only when at least one IF1 row exists, so the command is
                    // never executed with zero-length arrays.
                    lcCursql = string.Empty;
                    lcCursql += StringTable.ReadString(1365319);
                    lcCursql += StringTable.ReadString(1365396);
                    lcCursql += StringTable.ReadString(1365419);
                    lcCursql += StringTable.ReadString(1365516);
                    lcCursql += StringTable.ReadString(1365613);
                    lcCursql += StringTable.ReadString(1365722);
                    lcCursql += StringTable.ReadString(1365749);
                    lcCursql += StringTable.ReadString(1365828);
                    lcCursql += StringTable.ReadString(1365941);
                    lcCursql += StringTable.ReadString(1366062);
                    // The firm number is appended as it is, not through a bind parameter, so it is
                    // the same for every array element of the statement.
                    lcCursql = lcCursql + StringTable.ReadString(1366175) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);

                    dcommand.CommandText = lcCursql;
                    dcommand.Parameters.Clear();

                    // Five arrays of equal length are bound; with ArrayBindCount set to that
                    // length, one ExecuteNonQuery call runs the statement once per element, e.g.
                    // three IF1 rows give arrays of three and three executions of the insert in a
                    // single call.
                    dcommand.Parameters.Add(bind0).Value = lLcclientnoNext.ToArray();
                    dcommand.Parameters.Add(bind1).Value = lLcnewrefnoNext.ToArray();
                    dcommand.Parameters.Add(bind2).Value = lLnbatchNoarrNext.ToArray();
                    dcommand.Parameters.Add(bind3).Value = lLcScriptnameNext.ToArray();
                    dcommand.Parameters.Add(bind18).Value = lLcAveragedateNext.ToArray();
                    dcommand.ArrayBindCount = lLnbatchNoarrNext.Count();

                    // The command carries the transaction, so these rows stay invisible to other
                    // sessions until Commit.
                    dcommand.ExecuteNonQuery();
                }

                //query to insert FO data into INTRADAYPAYREQ
                if (lnNSEFOCount > 0)
                {
                    // Runs only when non-IF1 rows exist; it issues two array-bound statements in
                    // sequence, both sized by lLnbatchNoarr.Count, within the same transaction as
                    // the IF1 block.
                    lcCursql = string.Empty;
                    lcCursql += StringTable.ReadString(1366260);
                    lcCursql += StringTable.ReadString(1365396);
                    lcCursql += StringTable.ReadString(1365419);
                    lcCursql += StringTable.ReadString(1366347);
                    lcCursql += StringTable.ReadString(1366436);
                    lcCursql += StringTable.ReadString(1366547);
                    lcCursql += StringTable.ReadString(1366652);
                    lcCursql += StringTable.ReadString(1366745);
                    lcCursql += StringTable.ReadString(1366838);
                    lcCursql += StringTable.ReadString(1366939);
                    lcCursql += StringTable.ReadString(1367044);
                    // The max batch number read before the transaction is written into the SQL
                    // text as a literal, so every array element of this statement gets the same
                    // value.
                    lcCursql = lcCursql + StringTable.ReadString(1367153) + lnmaxbatchno.ToString();
                    // Several fragments here are the same StringTable entries used by the IF1
                    // insert and by the statement that follows, so editing one of those entries
                    // changes more than one statement.
                    lcCursql += StringTable.ReadString(1365722);
                    lcCursql += StringTable.ReadString(1365749);
                    lcCursql += StringTable.ReadString(1367232);
                    lcCursql += StringTable.ReadString(1367339);
                    lcCursql += StringTable.ReadString(1366062);
                    lcCursql = lcCursql + StringTable.ReadString(1366175) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);

                    dcommand.CommandText = lcCursql;
                    dcommand.Parameters.Clear();

                    dcommand.Parameters.Add(bind4).Value = lLnbatchNoarr.ToArray();
                    dcommand.Parameters.Add(bind5).Value = lLcclientno.ToArray();
                    dcommand.Parameters.Add(bind6).Value = lLcnewrefno.ToArray();
                    dcommand.Parameters.Add(bind7).Value = lLcclientType.ToArray();
                    dcommand.Parameters.Add(bind8).Value = lLctag.ToArray();
                    dcommand.Parameters.Add(bind9).Value = lLcbranchcode.ToArray();
                    dcommand.Parameters.Add(bind10).Value = lLcsubbrokercode.ToArray();
                    dcommand.Parameters.Add(bind11).Value = lLcScriptname.ToArray();
                    dcommand.Parameters.Add(bind12).Value = lLcsymbol.ToArray();
                    dcommand.Parameters.Add(bind17).Value = lLcAveragePrice.ToArray();
                    dcommand.Parameters.Add(bind18).Value = lLcAveragedate.ToArray();
                    dcommand.ArrayBindCount = lLnbatchNoarr.Count();

                    // Success is judged by the absence of an exception, not by the count
                    // ExecuteNonQuery returns; an error in any element throws into the catch
                    // block, which rolls back.
                    int loledataadapter = dcommand.ExecuteNonQuery();

                    // The second statement reuses bind4 and bind5 with the same batch and client
                    // arrays, so its element i refers to the same XML row as element i of the
                    // insert above.
                    lcCursql = string.Empty;
                    lcCursql += StringTable.ReadString(1367454);
                    lcCursql += StringTable.ReadString(1365396);
                    lcCursql += StringTable.ReadString(1367533);
                    lcCursql += StringTable.ReadString(1367630);
                    lcCursql += StringTable.ReadString(1365722);
                    lcCursql += StringTable.ReadString(1367743);
                    lcCursql += StringTable.ReadString(1367842);
                    lcCursql = lcCursql + StringTable.ReadString(1367957) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                    lcCursql += StringTable.ReadString(1368042);
                    lcCursql += StringTable.ReadString(1368143);

                    dcommand.CommandText = lcCursql;
                    dcommand.Parameters.Clear();

                    dcommand.Parameters.Add(bind4).Value = lLnbatchNoarr.ToArray();
                    dcommand.Parameters.Add(bind5).Value = lLcclientno.ToArray();
                    // Settlement date, instrument type, reference and time are bound as text
                    // exactly as read from the XML; none of these four is converted.
                    dcommand.Parameters.Add(bind13).Value = lLcacctsettlementdate.ToArray();
                    dcommand.Parameters.Add(bind14).Value = lLcinsttype.ToArray();
                    dcommand.Parameters.Add(bind16).Value = lLcrefno.ToArray();
                    dcommand.Parameters.Add(bind15).Value = lLctime.ToArray();
                    dcommand.ArrayBindCount = lLnbatchNoarr.Count();

                    loledataadapter = dcommand.ExecuteNonQuery();
                }

                // Checks the transaction object 
                if (dtTransaction != null)
                {
                    // Commit covers every statement of both blocks at once; if any of them threw,
                    // control went to the catch block, which rolls back, so this call keeps either
                    // all of its inserted rows or none.
                    dtTransaction.Commit();//Commits the database transaction.
                    loLdcommon.gcErrormessage = "Data saved successfully.";

                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }

                // tnBatchno is set only here, on success, to the value read by the max-batch
                // query; the code adds nothing to it, so a query result of 57 is returned as 57.
                tnBatchno = lnmaxbatchno;
                // Everything from here to the return only releases tables, lists, the command and
                // parameter objects; none of it affects the data already committed.
                dtIntradayPayReq?.Rows?.Clear();
                dtIntradayPayReq?.Dispose();
                dtTransaction?.Dispose();
                dtTransaction = null;
                dcommand?.Parameters?.Clear();
                dcommand?.Dispose();
                dcommand = null;

                lLnbatchNoarr?.Clear();
                lLnbatchNoarrNext?.Clear();
                lLcclientno?.Clear();
                lLcclientType?.Clear();
                lLcclientnoNext?.Clear();
                lLcnewrefnoNext?.Clear();
                lLctag?.Clear();
                lLcbranchcode?.Clear();
                lLcsubbrokercode?.Clear();
                lLcnewrefno?.Clear();
                lLcScriptname?.Clear();
                lLcsymbol?.Clear();
                lLcacctsettlementdate?.Clear();
                lLcinsttype?.Clear();
                lLctime?.Clear();
                lLcrefno?.Clear();
                lLcAveragePrice?.Clear();
                lLcScriptnameNext?.Clear();
                lLcAveragedate?.Clear();

                lLnbatchNoarr = null;
                lLnbatchNoarrNext = null;
                lLcclientno = null;
                lLcclientType = null;
                lLcclientnoNext = null;
                lLcnewrefnoNext = null;
                lLctag = null;
                lLcbranchcode = null;
                lLcsubbrokercode = null;
                lLcnewrefno = null;
                lLcScriptname = null;
                lLcsymbol = null;
                lLcacctsettlementdate = null;
                lLcinsttype = null;
                lLctime = null;
                lLcrefno = null;
                lLcAveragePrice = null;
                lLcScriptnameNext = null;
                lLcAveragedate = null;
                bind0?.Dispose();
                bind1?.Dispose();
                bind2?.Dispose();
                bind3?.Dispose();
                bind4?.Dispose();
                bind5?.Dispose();
                bind6?.Dispose();
                bind7?.Dispose();
                bind8?.Dispose();
                bind9?.Dispose();
                bind10?.Dispose();
                bind11?.Dispose();
                bind12?.Dispose();
                bind13?.Dispose();
                bind14?.Dispose();
                bind15?.Dispose();
                bind16?.Dispose();
                bind17?.Dispose();
                bind18?.Dispose();
                bind0 = null;
                bind1 = null;
                bind2 = null;
                bind3 = null;
                bind4 = null;
                bind5 = null;
                bind6 = null;
                bind7 = null;
                bind8 = null;
                bind9 = null;
                bind10 = null;
                bind11 = null;
                bind12 = null;
                bind13 = null;
                bind14 = null;
                bind15 = null;
                bind16 = null;
                bind17 = null;
                bind18 = null;
                return true;
            }
            catch (Exception ex)
            {
                int lnErrline = 0;// This will hold the error line number in the library.
                // Get the error line in this library.
                if (Regex.IsMatch(ex.StackTrace, @"line \d+$"))
                {
                    //Searches the regular strings contains in the given pattern @"line\d+$"
                    if (Regex.Match(ex.StackTrace, @"line \d+$").Index > 0)
                    {
                        //Converting the matched line number
                        lnErrline = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line (\d+)$").Groups[1].Value);
                    }
                }
                // Build the error string

                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Refer: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". line: " + lnErrline.ToString();

                // Checks the transaction object and rollback the Transaction
                if (dtTransaction != null)
                {
                    // Rollback runs only when BeginTransaction was reached; a failure before that,
                    // such as in ReadXml or the max-batch query, has written nothing.
                    dtTransaction.Rollback();
                }

                // Checks the connection state and close the connection
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // The literal prefix names this method and the reflected name follows it, so the
                // logged text carries the name twice; the SQL passed is the last statement built,
                // which is usually the one that failed.
                loLdcommon.WriteToErrorLog("Dalvezo_IntraDayPayReq_Save :" + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcCursql);
                // Return false

                return false;
            }
            finally
            {
                // Objects destruction
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // Connection Closing
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
        }

 

        /// <summary>
        /// Description: Method use to generate the Intraday payout files.
        /// </summary>
        /// <param name="tcIntraDayPayReqXmlfile ">Ņ Specifies the IntradayPayout XML File FilaPath.</param>
        /// <param name="tcTrfFilename ">Ņ Specifies the TransferFile File FilaPath.</param>
        /// <param name="tcNeftRtgsFilename ">Ņ Specifies the NeftRtgs File FilaPath.</param>
        /// <param name="tdVoucherdate ">Ņ Specifies the Voucher Date.</param>
        /// <param name="tcExchangecode ">Ņ Specifies the Stock Exchange.</param>
        /// <param name="tcDirectorypath ">Ņ Specifies the Directory in which the Generated txt fille to beplaced.</param>
        /// <returns> Path of the generated payout file.</returns>
        /// <remarks></remarks>
        public string Dalvezo_IntraDayPayOut(string tcIntraDayPayReqXmlfile, string tcTrfFilename, string tcNeftRtgsFilename, System.DateTime tdVoucherdate, string tcExchangecode, string tcDirectorypath, Ldcommon.ldclasslibrary loLdcommon)
        {

            // To generate the SQL string
            string lcCursql = string.Empty;
            // Declared before the try so the catch block can close them; closing flushes the lines
            // already written when a later step fails.
            StreamWriter lsw = null;
            StreamWriter lsw1 = null;

            try
            {
                // Checks the connection state of the Oracle database
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    switch (1)
                    {
                        // 1.Connection cannot be established to the database
                        case 1:
                            {
                                loLdcommon.gcErrormessage = "Connection cannot be established to the database: 1";
                                break;
                            }
                    }
                    // Return nothing.
                    return null;
                }

                // Checks the OS platform and application compatibility
                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        switch (1)
                        {

                            // 205.DTL loader error 
                            case 1:
                                {
                                    loLdcommon.gcErrormessage = "Unable to load one or more of the requested types. Retrieve the LoaderExceptions property for more information: 205";
                                    // Checks the connection state and close the connection
                                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                    {
                                        loLdcommon.gcConn.Close();
                                    }
                                    break;
                                }
                        }
                        return null;
                    }
                }


                // Each input path is tcDirectorypath joined directly with a file name, with no
                // separator added, so the directory must end with one, e.g. "out\" + "req.xml".
                // The emptiness test applies to the joined text, so it fails only when both parts
                // are empty; an empty file name with a non-empty directory reaches File.Exists,
                // which returns false for a directory, and gives the missing-file message.
                if (string.IsNullOrEmpty(tcDirectorypath + tcIntraDayPayReqXmlfile))
                {
                    loLdcommon.gcErrormessage = "IntraDay XML file is not specified: 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                else if (!File.Exists(tcDirectorypath + tcIntraDayPayReqXmlfile))
                {
                    loLdcommon.gcErrormessage = "Following file containing intraday payout details does not exists:" + tcDirectorypath + tcIntraDayPayReqXmlfile + ": 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (string.IsNullOrEmpty(tcDirectorypath + tcTrfFilename))
                {
                    loLdcommon.gcErrormessage = "Dalvezo Transfer file is not specified: 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                else if (!File.Exists(tcDirectorypath + tcTrfFilename))
                {
                    loLdcommon.gcErrormessage = "Following file containing intraday entitlement details does not exists:" + tcDirectorypath + tcTrfFilename.Trim() + ": 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (string.IsNullOrEmpty(tcDirectorypath + tcNeftRtgsFilename))
                {
                    loLdcommon.gcErrormessage = "Dalvezo NEFT RTGS file is not specified: 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                else if (!File.Exists(tcDirectorypath + tcNeftRtgsFilename))
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1368682) + tcDirectorypath + tcNeftRtgsFilename.Trim() + ": 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Declaring the required objects
                System.Data.DataTable dtIntraDayPayReq = new System.Data.DataTable();
                // All five tables are created up front so each early return below can dispose
                // every one of them in the same block, including tables not yet filled.
                System.Data.DataTable dtTransfer = new System.Data.DataTable();
                System.Data.DataTable dtNeftRtgs = new System.Data.DataTable();
                System.Data.DataTable dtIntraday = new System.Data.DataTable();
                System.Data.DataTable dtVoucher = new System.Data.DataTable();

                // Read the xml files
                System.Data.XmlReadMode IntraDayPayReqstatus = dtIntraDayPayReq.ReadXml(tcDirectorypath + tcIntraDayPayReqXmlfile);

                // Check the data
                if (dtIntraDayPayReq.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1368741);
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // The writers are still null at this point, so their disposal here does
                    // nothing; the table disposals release the data read from the XML files.
                    lsw?.Dispose();
                    lsw1?.Dispose();
                    dtIntraday?.Dispose();
                    dtIntraDayPayReq?.Dispose();
                    dtNeftRtgs?.Dispose();
                    dtVoucher?.Dispose();
                    dtTransfer?.Dispose();
                    lsw = null;
                    lsw1 = null;
                    dtIntraday = null;
                    dtIntraDayPayReq = null;
                    dtNeftRtgs = null;
                    dtVoucher = null;
                    dtTransfer = null;
                    return null;
                }

                // sorting the datatable  
                dtIntraDayPayReq.DefaultView.Sort = "CLIENTNO ASC";
                // ToTable returns a new table holding the rows in CLIENTNO order, so output lines
                // are written in ascending client order as the sort compares the values read from
                // the file. Setting CLIENTNO as primary key throws if two request rows share a
                // client number, which ends the method through the catch block with null.
                dtIntraDayPayReq = dtIntraDayPayReq.DefaultView.ToTable();
                dtIntraDayPayReq.PrimaryKey = new DataColumn[] { dtIntraDayPayReq.Columns["CLIENTNO"] };


                // Read the transfer file
                System.Data.XmlReadMode Transferstatus = dtTransfer.ReadXml(tcDirectorypath + tcTrfFilename);

                // Check the data
                if (dtTransfer.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Empty data found in Default Transfer File.";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    lsw?.Dispose();
                    lsw1?.Dispose();
                    dtIntraday?.Dispose();
                    dtIntraDayPayReq?.Dispose();
                    dtNeftRtgs?.Dispose();
                    dtVoucher?.Dispose();
                    dtTransfer?.Dispose();
                    lsw = null;
                    lsw1 = null;
                    dtIntraday = null;
                    dtIntraDayPayReq = null;
                    dtNeftRtgs = null;
                    dtVoucher = null;
                    dtTransfer = null;
                    return null;
                }

                // Read the NEFT RTGS file
                System.Data.XmlReadMode NEFTRTGSstatus = dtNeftRtgs.ReadXml(tcDirectorypath + tcNeftRtgsFilename);

                // Check the data
                if (dtNeftRtgs.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Empty data found in NEFT RTGS.";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    // Disposing
                    lsw?.Dispose();
                    lsw1?.Dispose();
                    dtIntraday?.Dispose();
                    dtIntraDayPayReq?.Dispose();
                    dtNeftRtgs?.Dispose();
                    dtVoucher?.Dispose();
                    dtTransfer?.Dispose();
                    lsw = null;
                    lsw1 = null;
                    dtIntraday = null;
                    dtIntraDayPayReq = null;
                    dtNeftRtgs = null;
                    dtVoucher = null;
                    dtTransfer = null;
                    return null;
                }

                // Checks the transfer file
                if (dtNeftRtgs.Rows.Count != 2)
                {
                    // Exactly two rows are required because Rows[0] and Rows[1] are read by
                    // position further down; the order of the rows in the file therefore decides
                    // which account, voucher code and counter each payout path uses.
                    loLdcommon.gcErrormessage = "2 Rows must exists i.e 1. NEFT row and 1. RTGS row";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Dispose disposables
                    lsw?.Dispose();
                    lsw1?.Dispose();
                    dtIntraday?.Dispose();
                    dtIntraDayPayReq?.Dispose();
                    dtNeftRtgs?.Dispose();
                    dtVoucher?.Dispose();
                    dtTransfer?.Dispose();
                    lsw = null;
                    lsw1 = null;
                    dtIntraday = null;
                    dtIntraDayPayReq = null;
                    dtNeftRtgs = null;
                    dtVoucher = null;
                    dtTransfer = null;
                    return null;
                }

                // This query fills dtIntraday, which the loop searches per client for
                // ldrBankbranch; the firm number is inserted twice, as it is.
                lcCursql = string.Empty;
                lcCursql += StringTable.ReadString(1369261);
                lcCursql += StringTable.ReadString(1369314);
                lcCursql += StringTable.ReadString(1369405);
                lcCursql += StringTable.ReadString(1369508);
                lcCursql += StringTable.ReadString(1369599);
                lcCursql += StringTable.ReadString(1369710);
                lcCursql = lcCursql + StringTable.ReadString(1369914) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcCursql += StringTable.ReadString(1369995);
                lcCursql += StringTable.ReadString(1370116);
                lcCursql += StringTable.ReadString(1370266);
                lcCursql += StringTable.ReadString(1370408);
                lcCursql += StringTable.ReadString(1370535);
                lcCursql += StringTable.ReadString(1370681);
                lcCursql += StringTable.ReadString(1370819);
                lcCursql += StringTable.ReadString(1370963);
                lcCursql += StringTable.ReadString(1371097);
                lcCursql += StringTable.ReadString(1371224);
                lcCursql += StringTable.ReadString(1371273);
                lcCursql += StringTable.ReadString(1371398);
                lcCursql += StringTable.ReadString(1371536);
                lcCursql += StringTable.ReadString(1371645);
                lcCursql += StringTable.ReadString(1371791);
                lcCursql += StringTable.ReadString(1371894);
                lcCursql += StringTable.ReadString(1371991);
                lcCursql = lcCursql + StringTable.ReadString(1372082) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcCursql += StringTable.ReadString(1372173);
                lcCursql += StringTable.ReadString(1372307);
                lcCursql += StringTable.ReadString(1372432);
                lcCursql += StringTable.ReadString(1372553);
                lcCursql += StringTable.ReadString(1372683);
                lcCursql += StringTable.ReadString(1372804);
                lcCursql += StringTable.ReadString(1372903);
                lcCursql += StringTable.ReadString(1373002);
                lcCursql += StringTable.ReadString(1373107);
                lcCursql += StringTable.ReadString(1373212);
                lcCursql += StringTable.ReadString(1373301);
                lcCursql += StringTable.ReadString(1373400);
                lcCursql += StringTable.ReadString(1373509);
                lcCursql += StringTable.ReadString(1373616);

                // Create and execute the oleadapter
                loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtIntraday); // Fill the datatable

                // dtDDPO is filled by a second query and keyed on a column named from StringTable
                // so the loop can look up a client with Rows.Find; a duplicate value in that
                // column makes setting the key throw.
                System.Data.DataTable dtDDPO = new System.Data.DataTable();
                lcCursql = StringTable.ReadString(1373750);
                lcCursql += StringTable.ReadString(1373845);
                lcCursql += StringTable.ReadString(1373940);
                lcCursql += StringTable.ReadString(1374059);
                lcCursql += StringTable.ReadString(1374180);
                lcCursql = lcCursql + StringTable.ReadString(1374354) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcCursql += StringTable.ReadString(1374423);
                lcCursql += StringTable.ReadString(1374559);
                lcCursql += StringTable.ReadString(1374636);
                lcCursql += StringTable.ReadString(1374755);
                lcCursql += StringTable.ReadString(1374878);
                lcCursql += StringTable.ReadString(1374993);
                lcCursql += StringTable.ReadString(1375141);
                lcCursql += StringTable.ReadString(1375226);

                // Create and execute the oleadapter
                loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                Int32 oledataadapter = loLdcommon.moDataadapter.Fill(dtDDPO); // Fill the datatable

                // Create constraint for the datatable
                dtDDPO.PrimaryKey = new DataColumn[] { dtDDPO.Columns[StringTable.ReadString(1375345)] };

                // dtFilepath is filled from a query and then gets one added row holding the
                // generated file path; that row is added only in memory.
                System.Data.DataTable dtFilepath = new System.Data.DataTable();
                lcCursql = StringTable.ReadString(502249);
                loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                oledataadapter = loLdcommon.moDataadapter.Fill(dtFilepath); // Fill the datatable

                // Setting the required variables for a file
                string lcFilePath = tcDirectorypath;
                string lcFileWriteLocation = string.Empty;
                int lnfileline = 0;

                // For creating the temp directory
                if (loLdcommon.Createdirectory(lcFilePath) == false)
                {
                    // Createdirectory receives the directory as passed; when it reports failure
                    // the method returns null before any output file is opened.
                    loLdcommon.gcErrormessage = "Creation of specified directory failed: 1";
                    // Checks the connection state and close the connection
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // For creating the temp path of the file
                if (lcFilePath.Trim() == "")
                {
                    // With a blank directory the files go to the temp folder; the path from
                    // Path.GetTempPath ends with a separator, so the file name can be appended
                    // directly.
                    lcFileWriteLocation = Path.GetTempPath();
                }
                else
                {
                    // A non-blank directory is used trimmed and otherwise as given; it must end
                    // with a separator, or the file name is glued onto the last folder name.
                    lcFileWriteLocation = lcFilePath.Trim();
                }


                // Writing the file
                string lcfilepath = lcFileWriteLocation + "RIL" + DateTime.Now.ToString("ddMMyyyyhhmmss") + ".dat".Trim();
                // The name is "RIL", the current time as ddMMyyyyhhmmss, then ".dat"; hh is the
                // 12-hour hour, so a run at 14:07:09 ends in 020709. StreamWriter creates the file
                // or overwrites one of the same name. The Details file calls DateTime.Now again,
                // so its time part can differ from this one by a second.
                lsw = new System.IO.StreamWriter(lcfilepath);
                DataRow dr = dtFilepath.NewRow();
                dr["FILEPATH"] = lcfilepath;
                dtFilepath.Rows.Add(dr);
                lsw1 = new System.IO.StreamWriter(lcFileWriteLocation + "Details" + DateTime.Now.ToString("ddMMyyyyhhmmss") + ".dat".Trim());

                // Setting the required parameters
                int lnftscount = Convert.ToInt32(dtTransfer.Rows[0]["PRICODE"]);
                // Rows[1] of the NEFT/RTGS table seeds lnNefrcount and Rows[0] seeds lnRtgscount;
                // these local counters number the clients handled through dtDDPO and advance only
                // in memory.
                int lnNefrcount = Convert.ToInt32(dtNeftRtgs.Rows[1]["PRICODE"]);
                int lnRtgscount = Convert.ToInt32(dtNeftRtgs.Rows[0]["PRICODE"]);
                // lnfilecount starts at the first transfer row's PRICODE and is reassigned for
                // each client below; when no branch assigns it for a client, the value from the
                // previous client is written again.
                int lnfilecount = lnftscount;
                // This is the default voucher code. It is used when a bank/branch row has no code
                // of its own, at line 1266. The assignments at lines 1322 and 1329 change it for
                // the current client only; it is reset at the start of each client in the loop.
                string lctranrefno = Convert.ToString(dtTransfer.Rows[0]["CHARGESACCNO"]);
                // lcbankaccountno is the default account; lcAccountno is reset to it at the start
                // of every client and replaced when a branch below supplies another account.
                string lcbankaccountno = Convert.ToString(dtTransfer.Rows[0]["FNSSETTLNAME"]);
                string lcVouchertype = StringTable.ReadString(620133);
                string lcFiller1 = "";
                string lcFiller2 = "";
                string lcFiller3 = "";
                string lcFiller4 = "";

                // One payout line and one detail line are written per request row, in client
                // order; a failure at any client stops the run and leaves the earlier lines in
                // both files.
                for (int lnRow = 0; lnRow <= dtIntraDayPayReq.Rows.Count - 1; lnRow++)
                {
                    lcCursql = string.Empty;
                    // These fixed values are read afresh from StringTable for each client and
                    // written unchanged into the payout line.
                    string lcFixedvalue1 = StringTable.ReadString(619830);
                    string lcFixedvalue2 = StringTable.ReadString(619754);
                    string lcFixedvalue3 = StringTable.ReadString(620056);
                    string lcFixedvalue4 = StringTable.ReadString(1128469);
                    string lcFixedvalue5 = StringTable.ReadString(503480);
                    int lnFixedvalue = 0;
                    string lcAccountno = lcbankaccountno;
                    lctranrefno = Convert.ToString(dtTransfer.Rows[0]["CHARGESACCNO"]);

                    // Finds the exchange of the client
                    System.Data.DataTable dtExchange = new System.Data.DataTable();
                    // The first exchange query filters on firm, client and the requested exchange
                    // code; one column of its first row is read, so a query that returns no rows
                    // makes Rows[0] throw and ends the method in the catch block.
                    lcCursql = StringTable.ReadString(1128472);
                    lcCursql += StringTable.ReadString(1128539);
                    lcCursql = lcCursql + StringTable.ReadString(1128634) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcCursql = lcCursql + StringTable.ReadString(1128709) + SqlLiteral(dtIntraDayPayReq.Rows[lnRow]["CLIENTNO"]) + StringTable.ReadString(375);
                    lcCursql = lcCursql + StringTable.ReadString(1128784) + SqlLiteral(tcExchangecode) + StringTable.ReadString(375);
                    lcCursql += StringTable.ReadString(1128855);
                    lcCursql += StringTable.ReadString(1128956);
                    loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                    int lnExchangerows = loLdcommon.moDataadapter.Fill(dtExchange);
                    string lcExchangecode = tcExchangecode;
                    // When that value is 0, a second query without the exchange filter runs and
                    // its first row supplies the exchange code written for this client; if it also
                    // returns nothing, tcExchangecode is kept. Example: requested exchange X,
                    // value 0 and a fallback row holding Y write Y.
                    if (Convert.ToInt16(dtExchange.Rows[0][StringTable.ReadString(755523)]) == 0)
                    {
                        dtExchange.Clear();
                        lcCursql = StringTable.ReadString(1129037);
                        lcCursql += StringTable.ReadString(1128539);
                        lcCursql = lcCursql + StringTable.ReadString(1128634) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                        lcCursql = lcCursql + StringTable.ReadString(1128709) + SqlLiteral(dtIntraDayPayReq.Rows[lnRow]["CLIENTNO"]) + StringTable.ReadString(375);
                        lcCursql += StringTable.ReadString(1128855);
                        lcCursql += StringTable.ReadString(1128956);
                        loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.Fill(dtExchange);
                        if (dtExchange.Rows.Count != 0)
                        {
                            lcExchangecode = Convert.ToString(dtExchange.Rows[0][StringTable.ReadString(619651)]);
                        }
                    }

                    string lcVoucherno = string.Empty;
                    string lcPayoutmode = string.Empty;
                    // Both reference codes default to ten spaces, which is what the line carries
                    // for a client when no row supplies them.
                    string lcRefcode1 = string.Empty.PadLeft(10, ' ');
                    string lcRefcode2 = string.Empty.PadLeft(10, ' ');
                    // dtIntraday is searched with a filter expression built from StringTable text
                    // and the raw client number; only the first matching row is used, and with no
                    // match the client is handled through dtDDPO instead.
                    DataRow[] ldrBankbranch = dtIntraday.Select(StringTable.ReadString(1375484) + Convert.ToString(dtIntraDayPayReq.Rows[lnRow]["CLIENTNO"]) + StringTable.ReadString(375));
                    string lcLine, lcDetailline;
                    if (ldrBankbranch.Length != 0)
                    {
                        string lcRowvouchercode = string.Empty;
                        int lnVoucherno;
                        string lcVouchernumber;
                        // When the row's trimmed payout mode equals the StringTable text, the
                        // account, voucher code and counter come from Rows[0] of the NEFT/RTGS
                        // table; otherwise they come from the client's own account and the
                        // transfer row for that account.
                        if (Convert.ToString(ldrBankbranch[0][StringTable.ReadString(1375511)]).Trim() == StringTable.ReadString(1375542))
                        {
                            lcAccountno = Convert.ToString(dtNeftRtgs.Rows[0][StringTable.ReadString(1375551)]);
                            lcRowvouchercode = Convert.ToString(dtNeftRtgs.Rows[0]["CHARGESACCNO"]);
                            // The counter is read from Rows[0]'s PRICODE and then written back
                            // plus one in the in-memory table, so the next client on this path
                            // gets the next number, e.g. 100 then 101; the XML file itself is not
                            // rewritten.
                            lnfilecount = Convert.ToInt32(dtNeftRtgs.Rows[0]["PRICODE"]);
                            dtNeftRtgs.Rows[0]["PRICODE"] = Convert.ToInt64(dtNeftRtgs.Rows[0]["PRICODE"]) + 1L;
                            lcRefcode1 = Convert.ToString(ldrBankbranch[0][StringTable.ReadString(1375568)]);
                            lcRefcode2 = Convert.ToString(ldrBankbranch[0][StringTable.ReadString(1375591)]);
                        }
                        else
                        {
                            lcAccountno = Convert.ToString(ldrBankbranch[0][StringTable.ReadString(620163)]);
                            // The transfer row is found by the client's account number; with no
                            // match, the voucher code stays empty and lnfilecount keeps its
                            // earlier value.
                            DataRow[] ldrTransfer = dtTransfer.Select(StringTable.ReadString(1375620) + Convert.ToString(ldrBankbranch[0][StringTable.ReadString(620163)]) + StringTable.ReadString(375));
                            if (ldrTransfer.Length != 0)
                            {
                                lcRowvouchercode = Convert.ToString(ldrTransfer[0]["CHARGESACCNO"]);
                                // Same read-then-increment pattern as above, but on the matched
                                // transfer row's own counter column, so each account in the
                                // transfer table numbers its clients separately.
                                lnfilecount = Convert.ToInt32(ldrTransfer[0][StringTable.ReadString(1375641)]);
                                ldrTransfer[0][StringTable.ReadString(1375641)] = Convert.ToInt64(ldrTransfer[0][StringTable.ReadString(1375641)]) + 1L;
                            }
                            lcRefcode1 = Convert.ToString(ldrBankbranch[0][StringTable.ReadString(1375568)]);
                            lcRefcode2 = Convert.ToString(ldrBankbranch[0][StringTable.ReadString(1375591)]);
                        }
                        if (string.IsNullOrEmpty(lcRowvouchercode))
                        {
                            lcRowvouchercode = lctranrefno;
                        }

                        // Gets the next voucher number
                        lcCursql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                        // The firm number, financial year and voucher type are inserted as they
                        // are and the voucher code through SqlLiteral; the number column of the
                        // first returned row gives the voucher number.
                        lcCursql = lcCursql + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + SqlLiteral(lcRowvouchercode) + StringTable.ReadString(487441) + lcVouchertype + StringTable.ReadString(487448);
                        loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                        dtVoucher = new System.Data.DataTable();
                        loLdcommon.moDataadapter.Fill(dtVoucher);
                        // A missing voucher number for any client ends the whole run with null.
                        // The writers are closed first, so lines for earlier clients stay in both
                        // files on disk.
                        if (dtVoucher.Rows.Count == 0)
                        {
                            if (lsw != null)
                            {
                                lsw.Close();
                            }
                            if (lsw1 != null)
                            {
                                lsw1.Close();
                            }
                            loLdcommon.gcErrormessage = StringTable.ReadString(1375658) + lcRowvouchercode + StringTable.ReadString(1375695);
                            // Checks the connection state and close the connection
                            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            lsw?.Dispose();
                            lsw1?.Dispose();
                            dtDDPO?.Dispose();
                            dtIntraday?.Dispose();
                            dtFilepath?.Dispose();
                            dtIntraDayPayReq?.Dispose();
                            dtNeftRtgs?.Dispose();
                            dtVoucher?.Dispose();
                            dtTransfer?.Dispose();
                            lsw = null;
                            lsw1 = null;
                            dtDDPO = null;
                            dtIntraday = null;
                            dtFilepath = null;
                            dtIntraDayPayReq = null;
                            dtNeftRtgs = null;
                            dtVoucher = null;
                            dtTransfer = null;
                            return null;
                        }
                        lnVoucherno = Convert.ToInt32(dtVoucher.Rows[0][StringTable.ReadString(487596)]);
                        lcVouchernumber = lnVoucherno.ToString().Trim();
                        // The voucher number is the StringTable prefix, the code padded with
                        // spaces to five characters and the number padded with zeros to seven,
                        // e.g. code AB and number 42 give the prefix, "AB   " and "0000042". A
                        // code longer than five characters is not cut.
                        lcVoucherno = StringTable.ReadString(620133) + lcRowvouchercode.PadRight(5, ' ') + lcVouchernumber.PadLeft(7, '0');
                        lcPayoutmode = Convert.ToString(ldrBankbranch[0][StringTable.ReadString(1375511)]);
                    }
                    else
                    {
                        // The client must have a row in dtDDPO: Find returns null otherwise, and
                        // reading the payout mode from it throws, ending the run through the catch
                        // block with null.
                        DataRow ldrPayout = dtDDPO.Rows.Find(new object[] { dtIntraDayPayReq.Rows[lnRow]["CLIENTNO"] });
                        lcPayoutmode = Convert.ToString(ldrPayout[StringTable.ReadString(1375511)]);
                        // A payout mode equal to the StringTable text uses Rows[1] of the
                        // NEFT/RTGS table and lnNefrcount; any other mode uses Rows[0] and
                        // lnRtgscount.
                        if (lcPayoutmode.Trim().Equals(StringTable.ReadString(1141688)))
                        {
                            lctranrefno = Convert.ToString(dtNeftRtgs.Rows[1]["CHARGESACCNO"]);
                            lcAccountno = Convert.ToString(dtNeftRtgs.Rows[1][StringTable.ReadString(1375551)]);
                            // The counter is used and then advanced, so with lnNefrcount at 200
                            // the first such client gets 200 and the next 201.
                            lnfilecount = lnNefrcount;
                            lnNefrcount++;
                        }
                        else
                        {
                            lctranrefno = Convert.ToString(dtNeftRtgs.Rows[0]["CHARGESACCNO"]);
                            lcAccountno = Convert.ToString(dtNeftRtgs.Rows[0][StringTable.ReadString(1375551)]);
                            lnfilecount = lnRtgscount;
                            lnRtgscount++;
                        }

                        // Gets the next voucher number
                        lcCursql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                        // Same voucher query as on the bank-branch path, keyed on lctranrefno, the
                        // code just taken from the NEFT/RTGS row.
                        lcCursql = lcCursql + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + SqlLiteral(lctranrefno) + StringTable.ReadString(487441) + lcVouchertype + StringTable.ReadString(487448);
                        loLdcommon.moDataadapter = new global::Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCursql, loLdcommon.gcConn);
                        dtVoucher = new System.Data.DataTable();
                        loLdcommon.moDataadapter.Fill(dtVoucher);
                        if (dtVoucher.Rows.Count == 0)
                        {
                            if (lsw != null)
                            {
                                lsw.Close();
                            }
                            if (lsw1 != null)
                            {
                                lsw1.Close();
                            }
                            loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                            // Checks the connection state and close the connection
                            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            lsw?.Dispose();
                            lsw1?.Dispose();
                            dtDDPO?.Dispose();
                            dtIntraday?.Dispose();
                            dtFilepath?.Dispose();
                            dtIntraDayPayReq?.Dispose();
                            dtNeftRtgs?.Dispose();
                            dtVoucher?.Dispose();
                            dtTransfer?.Dispose();
                            lsw = null;
                            lsw1 = null;
                            dtDDPO = null;
                            dtIntraday = null;
                            dtFilepath = null;
                            dtIntraDayPayReq = null;
                            dtNeftRtgs = null;
                            dtVoucher = null;
                            dtTransfer = null;
                            return null;
                        }
                        int lnNextvoucherno = Convert.ToInt32(dtVoucher.Rows[0][StringTable.ReadString(487596)]);
                        string lcNextvouchernumber = lnNextvoucherno.ToString().Trim();
                        if (ldrPayout != null)
                        {
                            lcRefcode1 = Convert.ToString(ldrPayout[StringTable.ReadString(1375568)]);
                            lcRefcode2 = Convert.ToString(ldrPayout[StringTable.ReadString(1375591)]);
                        }
                        // Same voucher number layout as the bank-branch path, built from the code
                        // chosen for this client.
                        lcVoucherno = StringTable.ReadString(620133) + lctranrefno.PadRight(5, ' ') + lcNextvouchernumber.PadLeft(7, '0');
                        lcPayoutmode = Convert.ToString(ldrPayout[StringTable.ReadString(1375511)]);
                        lnftscount++;
                    }

                    // Builds the payout line
                    lcLine = string.Empty;
                    // Every field is followed by the StringTable separator, so field positions are
                    // fixed by the order of these lines; the empty fillers produce empty fields,
                    // and lnfileline, never changed from 0, writes 0 on every line.
                    lcLine = lcVoucherno + StringTable.ReadString(487651);
                    // The caller's voucher date is formatted with a StringTable format string; the
                    // current date is not used for this field.
                    lcLine = lcLine + tdVoucherdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651);
                    lcLine = lcLine + lcAccountno + StringTable.ReadString(487651);
                    lcLine = lcLine + lcExchangecode + StringTable.ReadString(487651);
                    lcLine = lcLine + dtIntraDayPayReq.Rows[lnRow][StringTable.ReadString(984715)].ToString() + StringTable.ReadString(487651);
                    lcLine = lcLine + lnfilecount.ToString().Trim() + StringTable.ReadString(487651);
                    // The amount is converted to double and back to text under the current
                    // culture, which drops trailing zeros, e.g. 1500.50 in the XML becomes 1500.5;
                    // the same value is written again a few fields later.
                    lcLine = lcLine + Convert.ToString(Convert.ToDouble(dtIntraDayPayReq.Rows[lnRow][StringTable.ReadString(1375750)])) + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFixedvalue1 + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFixedvalue2 + StringTable.ReadString(487651);
                    lcLine = lcLine + Convert.ToString(dtIntraDayPayReq.Rows[lnRow]["CLIENTNO"]) + StringTable.ReadString(487651);
                    lcLine = lcLine + Convert.ToString(Convert.ToDouble(dtIntraDayPayReq.Rows[lnRow][StringTable.ReadString(1375750)])) + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFixedvalue3 + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFiller1 + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFiller2 + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFiller3 + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFiller4 + StringTable.ReadString(487651);
                    lcLine = lcLine + Convert.ToString(lnfileline) + StringTable.ReadString(487651);
                    lcLine += StringTable.ReadString(1375771);
                    lcLine = lcLine + lcRefcode1 + StringTable.ReadString(487651);
                    lcLine = lcLine + Convert.ToString(dtIntraDayPayReq.Rows[lnRow][StringTable.ReadString(1375776)]) + StringTable.ReadString(487651);
                    lcLine = lcLine + lcRefcode2 + StringTable.ReadString(487651);
                    lcLine = lcLine + Convert.ToString(dtIntraDayPayReq.Rows[lnRow][StringTable.ReadString(1375793)]) + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFixedvalue4 + StringTable.ReadString(487651);
                    // The batch number is copied as text from the request row, so this field
                    // carries whatever the XML holds.
                    lcLine = lcLine + Convert.ToString(dtIntraDayPayReq.Rows[lnRow]["BATCHNO"]) + StringTable.ReadString(487651);
                    lcLine = lcLine + Convert.ToString(lnFixedvalue) + StringTable.ReadString(487651);
                    lcLine = lcLine + lcFixedvalue5 + StringTable.ReadString(487651);
                    lcLine += StringTable.ReadString(487651);
                    lcLine += StringTable.ReadString(1146953);
                    lcLine = lcLine + lcPayoutmode + StringTable.ReadString(487651);
                    lcLine += StringTable.ReadString(1141739);
                    lcLine += StringTable.ReadString(1375810);
                    // WriteLine appends the platform newline after the assembled line; nothing
                    // reaches disk for certain until the writer is closed.
                    lsw.WriteLine(lcLine);

                    // Builds the details line
                    lcDetailline = string.Empty;
                    // The detail line pairs the client with its voucher number, counter and
                    // amount; here the amount is copied as read, without the double conversion, so
                    // 1500.50 stays 1500.50.
                    lcDetailline = Convert.ToString(dtIntraDayPayReq.Rows[lnRow]["CLIENTNO"]) + StringTable.ReadString(487651);
                    lcDetailline = lcDetailline + lcVoucherno + StringTable.ReadString(487651);
                    lcDetailline = lcDetailline + lnfilecount.ToString().Trim() + StringTable.ReadString(487651);
                    lcDetailline = lcDetailline + dtIntraDayPayReq.Rows[lnRow][StringTable.ReadString(1375750)].ToString() + StringTable.ReadString(487651);
                    lsw1.WriteLine(lcDetailline);
                    lnftscount++;
                }



                // Closes the writeline
                if (lsw != null)
                {
                    // Closing flushes both writers, so both files are complete on disk before the
                    // success message is set.
                    lsw.Close();
                }
                if (lsw1 != null)
                {
                    lsw1.Close();
                }

                loLdcommon.gcErrormessage = "File Generated Successfully.";
                lcCursql = null;
                // Disposing
                lsw?.Dispose();
                lsw1?.Dispose();
                dtDDPO?.Dispose();
                dtIntraday?.Dispose();
                dtFilepath?.Dispose();
                dtIntraDayPayReq?.Dispose();
                dtNeftRtgs?.Dispose();
                dtVoucher?.Dispose();
                dtTransfer?.Dispose();
                lsw = null;
                lsw1 = null;
                dtDDPO = null;
                dtIntraday = null;
                dtFilepath = null;
                dtIntraDayPayReq = null;
                dtNeftRtgs = null;
                dtVoucher = null;
                dtTransfer = null;
                // Only the RIL file path is returned; the Details file is written in the same
                // folder, but its path is not returned.
                return lcfilepath;
            }
            catch (Exception ex)
            {
                int lnErrline = 0;// This will hold the error line number in the library.
                // The writers are closed before the message is built so lines already written are
                // flushed even though the run failed.
                if (lsw != null)
                {
                    lsw.Close();
                }
                if (lsw1 != null)
                {
                    lsw1.Close();
                }
                // Get the error line in this library.
                if (Regex.IsMatch(ex.StackTrace, @"line \d+$"))
                {
                    //Searches the regular strings contains in the given pattern @"line\d+$"
                    if (Regex.Match(ex.StackTrace, @"line \d+$").Index > 0)
                    {
                        //Converting the matched line number
                        lnErrline = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line (\d+)$").Groups[1].Value);
                    }
                }
                // Build the error string
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Refer: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". line: " + lnErrline.ToString();

                // Checks the connection state and close the connection
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The literal prefix is the same text the save method uses; the reflected name
                // after it is that of this method, which tells the two apart in the log.
                loLdcommon.WriteToErrorLog("Dalvezo_IntraDayPayReq_Save :" + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcCursql);
                return null;
            }


            finally
            {
                // Objects destruction
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // Connection Closing
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
        }






        #endregion    
    }
}
