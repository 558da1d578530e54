/*
 * Marks or unmarks client accounts as dormant in bulk, reading client codes from an XML file and
 * writing status updates and log rows through a database link inside one Oracle transaction.
 * Clientmarkdormantsave first checks the shared connection, the process bitness and the file. It
 * then loads the file into a DataTable and pads each client_code into a list, which it flushes in
 * array-bound batches of up to 100,000 codes. Each flush runs one UPDATE on boparam2 and then a
 * series of INSERTs into boparamlog2. The dormant flag decides which status transition is made and
 * which log entry types are written, and NarrationParameter supplies the per-row narration array
 * for inserts that bind :narration. Results come back through the returned string and
 * gcErrormessage on the shared ldclasslibrary object, whose connection is disposed once the try
 * block is entered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Business;
using System.IO;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {

        /// <summary>
        /// this function will Save Dormant data from file
        /// </summary>
        /// <param name="loLdcommon">loLdcommon : common class</param>
        /// <param name="tcDormantfile">tcDormantfile : File Path</param>
        /// <param name="tldormant">tldormant : True -Save Dormant ,False : Save UnDormant</param>
        /// <returns>Returns String</returns>
        public string Clientmarkdormantsave(string tcDormantfile, ldclasslibrary loLdcommon, bool tldormant, string tcRemark)
        {
            // Declared outside the try so the catch block can pass the most recently built
            // statement to the error log. It stays empty if the failure happens before any SQL is
            // composed, for example while the XML file is being read.
            string lcSql = string.Empty;
            string lcReturnvalue = string.Empty;
            // The caller's remark is later stamped with the time by NarrationParameter for every
            // insert that binds :narration.
            string lcRemark = tcRemark;

            // The command is created on the caller's connection before the try, so a null gcConn
            // throws here. That exception bypasses both the error message and the finally cleanup.
            OracleCommand cmd = loLdcommon.gcConn.CreateCommand();

            // Stays null until the file has been read, so the catch block's conditional Rollback
            // does nothing when validation or XML parsing fails before the transaction starts.
            OracleTransaction oTrans = default;

            System.Data.DataTable loDatatable;
            List<string> lcNselist;
            OracleParameter loParameter;
            try
            {
                // Precondition: the caller must open gcConn first. This early return still runs
                // the finally block, so the connection is disposed and gcConn is set to null even
                // though nothing was done.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Error-Connection not open";
                    return null;
                }

                // On a 64-bit OS a 32-bit process is refused with an error message. On a 32-bit OS
                // the check is skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        // Unlike the first check, this path closes the connection explicitly
                        // before returning, and finally then disposes it.
                        loLdcommon.gcErrormessage = "Error-Installed Ledger is not Compatible.(Please Install 64Bit Ledger)";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                // A missing file returns null with the path embedded in gcErrormessage. No
                // transaction exists yet, so nothing needs rolling back.
                if (File.Exists(tcDormantfile) == false)
                {
                    loLdcommon.gcErrormessage = "Error-" + "Pls try after sometime " + tcDormantfile + " File Not found";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                loDatatable = new System.Data.DataTable();
                // DTDs are ignored and no XmlResolver is set, so the reader fetches nothing
                // external while loading. DataTable.ReadXml does not infer a schema, so the file
                // must carry an inline schema that defines a client_code column; otherwise the
                // read throws and the catch block reports it.
                using (XmlReader loXmlreader = XmlReader.Create(tcDormantfile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    System.Data.XmlReadMode loXmlMode = loDatatable.ReadXml(loXmlreader);
                }

                // Collects the padded client codes of the current batch. It is flushed and emptied
                // each time it reaches 100,000 entries, and once more at the last row.
                lcNselist = new List<string>();

                // One transaction spans every batch. The commit below therefore covers the whole
                // file, and a failure in any statement also undoes batches that have already
                // executed.
                oTrans = loLdcommon.gcConn.BeginTransaction();

                cmd.CommandType = CommandType.Text;
                // Placeholders are matched by name rather than by position, so :client_code and
                // :narration bind correctly whatever order the parameters are added in.
                cmd.BindByName = true;
                // This single parameter object is reused by every statement: each statement clears
                // the collection, assigns a fresh array copy of the batch and adds the parameter
                // again.
                loParameter = new OracleParameter("client_code", OracleDbType.Char);

                // Trace for 250,000 rows: the list reaches 100,000 at i = 99,999 and again at i =
                // 199,999, and each time the full set of statements runs. At i = 249,999 it holds
                // 50,000 codes and the last-row branch flushes them. With exactly 100,000 rows the
                // first branch handles the final row, so the else-if is not reached and nothing is
                // written twice. With no rows the loop never runs and an empty transaction is
                // committed.
                for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
                {

                    // Each code is right-padded with spaces to 10 characters, so 12345 becomes
                    // 12345 followed by five spaces. Longer codes are left unchanged, a DBNull
                    // cell converts to an empty string and becomes ten spaces, and a missing
                    // client_code column throws here.
                    lcNselist.Add(Convert.ToString(loDatatable.Rows[i]["client_code"]).PadRight(10, Convert.ToChar(" ")));
                    // The size test runs after the add, so a full batch holds exactly 100,000
                    // codes. It is checked before the last-row test, so a batch that fills on the
                    // final row is flushed only once.
                    if (lcNselist.Count == 100000)
                    {
                        // Dormant direction. The update and every insert are array-bound, so each
                        // one executes once per code in the list.
                        if (tldormant == true)
                        {
                            if (lcNselist.Count > 0)
                            {
                                // Moves matching CLM rows from pr_yn 'C' to 'N', sets num2 to 1,
                                // stamps date8 and date9, and writes a pr_status text ending with
                                // the firm number. Rows already at 'N' do not match, so rerunning
                                // the same codes changes no status rows, although the inserts
                                // below still add log rows for every code.
                                lcSql = "update boparam2@" + "ledger" + " set pr_yn =  'N', date8 = sysdate, date9 = current_date, ";
                                lcSql = lcSql + "num2 = 1,umess1 = '" + "ledger" + "', pr_status = 'Adjusted via Dormant Form." + loLdcommon.gcFirmnumber + "' where tableid like 'CLM%' ";
                                // The match is made on to_number(acno), so acno is compared
                                // numerically against each bound code rather than as text.
                                lcSql += "and pr_yn = 'C' and to_number(acno) = :client_code ";

                                cmd.CommandText = lcSql;
                                // ArrayBindCount must equal the length of every bound array. Here
                                // it is the batch size, and ExecuteNonQuery runs the statement
                                // once per element.
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                // Clearing before each re-add matters because the previous
                                // statement may have left a :narration parameter, which would have
                                // no matching placeholder in this statement.
                                cmd.Parameters.Clear();
                                // ToArray copies the list, so the later Clear on lcNselist does
                                // not alter arrays that are already bound.
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.ExecuteNonQuery();

                                // Adds a CLSCA credit log row per code. Its narration is fixed in
                                // the SQL text, so only :client_code is bound.
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CLSCA','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                // gcFirmnumber is placed in the SQL text itself, unquoted, as the
                                // institutionid value. sysdate fills date3 and entdt, and entat
                                // receives the time of day as HH24:MI:SS text.
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows = cmd.ExecuteNonQuery();

                                // CLOSE log rows also fill header3 with a fixed label, alongside a
                                // fixed narration.
                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus, entby,";
                                lcSql += "entdt, entat, lstby,lstdt,lstat, datetimestamp, header3,narration)";
                                lcSql = lcSql + "values ('CLOSE','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form','Ledger - dalvezo (exe)')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows1 = cmd.ExecuteNonQuery();

                                // These CDMRM debit inserts take their narration from the caller's
                                // remark, so each one needs a second bind array sized to the same
                                // batch count as :client_code.
                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql += "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                // NarrationParameter reads the clock when it is called, so
                                // separate statements in a long run may carry different minute
                                // stamps.
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows4 = cmd.ExecuteNonQuery();
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows5 = cmd.ExecuteNonQuery();
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                cmd.ExecuteNonQuery();
                                // Replacing the list starts the next batch empty. The arrays
                                // already handed to the parameter are separate copies and are
                                // unaffected.
                                lcNselist.Clear();
                                lcNselist = new List<string>();
                            }
                        }
                        else
                        {
                            // Reversal direction, using the same array-binding pattern as the
                            // dormant path.
                            if (lcNselist.Count > 0)
                            {
                                // Moves CLM rows from pr_yn 'N' back to 'C' and rewrites the dates
                                // and pr_status. num2 is not touched here, so it keeps the value
                                // the dormant update set. Codes with no row at 'N' leave boparam2
                                // unchanged, but their log rows are still inserted.
                                lcSql = "update boparam2@" + "ledger" + " set pr_yn =  'C', date8 = sysdate, date9 = current_date, ";
                                lcSql = lcSql + "umess1 = '" + "ledger" + "', pr_status = 'Revesal.Adjusted via Dormant Form." + loLdcommon.gcFirmnumber + "' where tableid like 'CLM%' ";
                                lcSql += "and pr_yn = 'N' and to_number(acno) = :client_code ";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows7 = cmd.ExecuteNonQuery();

                                // Reversal logs a CLMCA credit with a fixed narration and a CLOSE
                                // row with the same header3 label as the dormant path, then CMRM
                                // and CDMRM rows carrying the timestamped remark.
                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CLMCA','C', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form Revsersal')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows8 = cmd.ExecuteNonQuery();

                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus, entby,";
                                lcSql += "entdt, entat, lstby,lstdt,lstat, datetimestamp, header3,narration)";
                                lcSql = lcSql + "values ('CLOSE','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form','Ledger - dalvezo (exe)')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows9 = cmd.ExecuteNonQuery();

                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql += "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CMRM','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                cmd.ExecuteNonQuery();
                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CMRM','C', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows11 = cmd.ExecuteNonQuery();
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows13 = cmd.ExecuteNonQuery();
                                lcNselist.Clear();
                                lcNselist = new List<string>();
                            }
                        }

                    }
                    else if (i == loDatatable.Rows.Count - 1)
                    {
                        // Last-row flush. It runs only when the final row did not itself complete
                        // a 100,000 batch, and it writes the remaining codes with the same
                        // statement sequence as the batch branch for the chosen direction.
                        if (tldormant == true)
                        {
                            if (lcNselist.Count > 0)
                            {
                                // In the 250,000-row trace this update covers the final 50,000
                                // codes.
                                lcSql = "update boparam2@" + "ledger" + " set pr_yn =  'N', date8 = sysdate, date9 = current_date, ";
                                lcSql = lcSql + "num2 = 1,umess1 = '" + "ledger" + "', pr_status = 'Adjusted via Dormant Form." + loLdcommon.gcFirmnumber + "' where tableid like 'CLM%' ";
                                lcSql += "and pr_yn = 'C' and to_number(acno) = :client_code ";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.ExecuteNonQuery();

                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CLSCA','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows = cmd.ExecuteNonQuery();

                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql += "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp, header3,narration)";
                                lcSql = lcSql + "values ('CLOSE','C', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form','Ledger - dalvezo (exe)')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows1 = cmd.ExecuteNonQuery();

                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql += "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows4 = cmd.ExecuteNonQuery();
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                cmd.ExecuteNonQuery();
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows7 = cmd.ExecuteNonQuery();
                                lcNselist.Clear();

                            }
                        }
                        else
                        {
                            if (lcNselist.Count > 0)
                            {
                                // Reversal tail: the same transition from 'N' back to 'C' as
                                // above, over the codes left after the last full batch.
                                lcSql = "update boparam2@" + "ledger" + " set pr_yn =  'C', date8 = sysdate, date9 = current_date, ";
                                lcSql = lcSql + "umess1 = '" + "ledger" + "', pr_status = 'Revesal.Adjusted via Dormant Form." + loLdcommon.gcFirmnumber + "' where tableid like 'CLM%' ";
                                lcSql += "and pr_yn = 'N' and to_number(acno) = :client_code ";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows14 = cmd.ExecuteNonQuery();

                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CLMCA','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form Revsersal')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.ExecuteNonQuery();

                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus, entby,";
                                lcSql += "entdt, entat, lstby,lstdt,lstat, datetimestamp, header3,narration)";
                                lcSql = lcSql + "values ('CLOSE','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp,'From Ledger by Dormant Form','Ledger - dalvezo (exe)')";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                int ln_rows16 = cmd.ExecuteNonQuery();

                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql += "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CMRM','C', '" + "ledger" + "' , ";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                cmd.ExecuteNonQuery();
                                lcSql = "insert into boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CMRM','C', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                int ln_rows18 = cmd.ExecuteNonQuery();
                                lcSql = "insert into  boparamlog2@" + "ledger" + "(xntype, drcr, refno, acno,qty, xnvalue, date3, institutionid, sequenceno, opstatus,";
                                lcSql = lcSql + "entby, entdt, entat, lstby,lstdt,lstat, datetimestamp,narration)";
                                lcSql = lcSql + "values ('CDMRM','D', '" + "ledger" + "' ,";
                                lcSql = lcSql + " :client_code ,";
                                lcSql = lcSql + "0,0,sysdate," + loLdcommon.gcFirmnumber + ",0,0,'" + "ledger" + "',sysdate,to_char(sysdate,'HH24:MI:SS'),'','','',";
                                lcSql = lcSql + "current_timestamp, :narration)";

                                cmd.CommandText = lcSql;
                                cmd.ArrayBindCount = Convert.ToInt32(lcNselist.Count);
                                cmd.Parameters.Clear();
                                loParameter.Value = lcNselist.ToArray();
                                cmd.Parameters.Add(loParameter);
                                cmd.Parameters.Add(NarrationParameter(lcRemark, lcNselist.Count));
                                cmd.ExecuteNonQuery();
                            }

                        }

                    }
                }

                // The commit is reached only after every batch has executed. Any exception before
                // this point sends control to the catch block's Rollback.
                oTrans.Commit();
           
                oTrans.Dispose();
                // oTrans is nulled after disposal so that, if a later cleanup step throws, the
                // catch block skips Rollback instead of calling it on a disposed transaction.
                oTrans = null;
                cmd?.Parameters?.Clear();
                cmd?.Dispose();

                cmd = null;

                // The row count is taken before the rows are cleared, because Rows.Count would
                // read 0 afterwards.
                int lnRowcount = loDatatable.Rows.Count;
                loDatatable?.Rows?.Clear();
                loDatatable?.Dispose();



                loParameter?.Dispose();
                loParameter = null;
                lcNselist?.Clear();
               
                lcNselist = null;
       
                // On success gcErrormessage carries the row count after the success text, so a
                // 250-row file gives Error-Success250, while the return value omits the count.
                // Callers therefore detect success by the Success text or by a non-null return,
                // not by the Error- prefix.
                loLdcommon.gcErrormessage = "Error-" + "Success" + lnRowcount.ToString();

                // The connection is closed here and then disposed in finally, so the caller cannot
                // reuse it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                lcReturnvalue = "Error-" + "Success";
                return lcReturnvalue;
            }
            catch (Exception ex)
            {
                string lcStackmessage = string.Empty;
                // Rollback undoes every batch executed so far. oTrans is still null if the failure
                // came before BeginTransaction, and then nothing is rolled back.
                oTrans?.Rollback();
                // The stack text is trimmed only when it contains account_codified_process
                // somewhere after its first character. The substring starts six characters after
                // the first "at ", so a trace that begins with three spaces and "at " at index 3
                // is cut from index 9.
                if ((Regex.IsMatch(ex.StackTrace, "account_codified_process").Equals(true)))
                {
                    if (Regex.Match(ex.StackTrace, "account_codified_process").Index > 0)
                        lcStackmessage = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("at ", 0) + 6));
                }

                // The message combines the exception text, the method name and the optional
                // trimmed stack text. The log call also receives lcSql, the last statement built
                // before the failure.
                loLdcommon.gcErrormessage = "Error-" + ex.Message + Environment.NewLine + "Function-" + MethodBase.GetCurrentMethod().Name + "-" + lcStackmessage;
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber , "dalvezo" , lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Failure is signalled by null, with the details left in gcErrormessage.
                return null;
            }
            finally
            {

                // finally runs on every path once the try block is entered, including the early
                // null returns. The adapter and connection on loLdcommon are therefore disposed
                // and nulled, and the caller must supply a new connection before calling again.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Builds the :narration bind array: the remark followed by the local time in dd/MM/yyyy
        /// HH:mm format in parentheses, repeated tnCount times so the array length matches the
        /// command's ArrayBindCount. A count of 3 yields three identical strings, and a null remark
        /// concatenates as empty, leaving only the bracketed time. A count of 0 gives an empty
        /// array and a negative count makes Enumerable.Repeat throw. The parameter is named to
        /// match the :narration placeholder under BindByName.
        /// </summary>
        private static OracleParameter NarrationParameter(string tcRemark, int tnCount)
        {
            string lcNarration = tcRemark + " (" + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ")";
            OracleParameter loNarration = new OracleParameter("narration", OracleDbType.Varchar2);
            loNarration.Value = Enumerable.Repeat(lcNarration, tnCount).ToArray();
            return loNarration;
        }
    }
}
