/*
 * Imports a pipe-delimited payment file into Oracle and returns a DataTable built from three
 * follow-up queries. getReverspaymentdetails first checks the open connection, the process bitness
 * and the file. It then parses every line into six parallel lists and executes one array-bound
 * statement, with one binding per file line, inside a transaction. Next it loads three result
 * sets: DT_exec drives a loop, DT_qry is searched by a three-column key for each DT_exec row, and
 * loOradatatable receives one new row per DT_exec row, filled either from the match or from
 * defaults. The transaction is committed only after that loop, and the connection held by
 * loLdcommon is disposed on every exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {
        /// <summary>
        /// Returns null on every failure and puts the reason in loLdcommon.gcErrormessage, so
        /// callers must read that field rather than expect an exception. Whatever the outcome, the
        /// finally block disposes loLdcommon.gcConn and sets it to null, so a fresh connection has
        /// to be assigned before the next call.
        /// </summary>
        public DataTable getReverspaymentdetails(string tcPaymentfile, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlcmd = string.Empty;
            // The command is created before any check so that the early-exit paths can dispose it;
            // it is only executed on the array-bound insert path.
            var loCommand = loLdcommon.gcConn.CreateCommand();
            OracleTransaction loOratransaction;

            // Six parallel lists hold one entry per file line at the same index. They must stay
            // equal in length because each becomes one array bound under the same ArrayBindCount.
            List<string> gclist_bill_no = new List<string>();
            List<string> gclist_unique_ref_no = new List<string>();
            List<double> gclist_cheque_amt = new List<double>();
            List<string> gclist_cheque_no = new List<string>();
            List<int> gclist_cheque_date = new List<int>();
            List<int> gclist_act_date = new List<int>();

            DateTime ldActiondate;
            StreamReader gcdisp;
            DataTable loOradatatable;
            DataTable DT_qry;
            DataTable DT_exec;

            try
            {
                // The connection must already be open on entry, because this method never opens
                // it. A closed connection ends the call here, though the finally block still
                // disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Failed, Closed...";
                    return null;
                };

                // On a 64-bit OS a 32-bit process is rejected before any file or database work; on
                // a 32-bit OS the check is skipped.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!(Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = "Pls Execute the appliaction in 64Bit Mode..";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        };
                        return null;
                    }
                };

                // A missing file stops the run before a transaction is started, so nothing has
                // been begun that would need undoing.
                if (!File.Exists(tcPaymentfile))
                {
                    loLdcommon.gcErrormessage = "Payment file " + tcPaymentfile + " doesn't Exist...";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    };
                    return null;
                };

                if (!File.Exists(tcPaymentfile))
                {
                    loLdcommon.gcErrormessage = "Payment file " + tcPaymentfile + " doesn't Exist...";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    };
                    return null;
                };

                // The transaction is begun here and committed only after the final loop, so the
                // array-bound execution below stays uncommitted if any later step throws or
                // returns early.
                loOratransaction = loLdcommon.gcConn.BeginTransaction();
                loCommand.CommandType = CommandType.Text;

                gclist_bill_no = new List<string>();
                gclist_unique_ref_no = new List<string>();
                gclist_cheque_amt = new List<double>();
                gclist_cheque_no = new List<string>();
                gclist_cheque_date = new List<int>();
                gclist_act_date = new List<int>();

                // One timestamp is taken so that both date fragments of the insert text carry the
                // same day.
                ldActiondate = DateTime.Now;
                gcdisp = File.OpenText(tcPaymentfile);

                // Reads until Peek reports end of stream. An empty file leaves all lists empty and
                // is handled by the Count check further down.
                while (gcdisp.Peek() != -1)
                {
                    string[] lcdetails = gcdisp.ReadLine().Split('|');

                    // Every line must split into exactly six fields. A single bad line, including
                    // a blank line that splits into one field, aborts the whole import before
                    // anything reaches the database. For example "A17|5|R9|C55|12|1500.5" passes
                    // with bill A17, action date 5, reference R9, cheque C55, cheque date 12 and
                    // amount 1500.5, while "A17|5|R9" has three fields and stops the run.
                    if ((lcdetails.Length) != 6)
                    {
                        gcdisp.Close();
                        loLdcommon.gcErrormessage = "Not in the proper format Cancelling the Process...";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        };
                        gcdisp?.Dispose();
                        return null;
                    };

                    gclist_bill_no.Add(Convert.ToString(lcdetails[0]));
                    // The action date field must be a whole number that fits Int32; a non-numeric
                    // value throws FormatException and ends in the catch block.
                    gclist_act_date.Add(Convert.ToInt32(lcdetails[1]));
                    gclist_unique_ref_no.Add(Convert.ToString(lcdetails[2]));
                    // Blank cheque numbers are replaced by a string-table default, so the cheque
                    // list never holds a blank entry.
                    gclist_cheque_no.Add(String.IsNullOrWhiteSpace(Convert.ToString(lcdetails[3])) ? StringTable.ReadString(5646) : Convert.ToString(lcdetails[3]));
                    // A blank cheque date becomes 0; otherwise it is parsed as Int16, so it must
                    // lie between -32768 and 32767 or the OverflowException ends in the catch
                    // block. Blank amounts likewise become 0, and non-blank amounts are parsed
                    // with the current culture's number format.
                    gclist_cheque_date.Add(String.IsNullOrWhiteSpace(lcdetails[4].ToString()) ? 0 : Convert.ToInt16(lcdetails[4]));
                    gclist_cheque_amt.Add(String.IsNullOrWhiteSpace(lcdetails[5].ToString()) ? 0 : Convert.ToDouble(lcdetails[5]));

                }
                gcdisp.Close();
                gcdisp?.Dispose();
                // Only a non-empty file reaches the insert. The else branch disposes the
                // uncommitted transaction and the command, then returns null.
                if (gclist_bill_no.Count > 0)
                {
                    // The three string parameters are declared as Char of size 10, the two date
                    // parameters as NChar and the amount as Double. Their values are the list
                    // arrays, which ODP.NET binds element by element under ArrayBindCount.
                    OracleParameter gplist_bill_no = new OracleParameter("gplist_bill_no", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter gplist_unique_ref_no = new OracleParameter("gplist_unique_ref_no", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter gplist_cheque_no = new OracleParameter("gplist_cheque_no", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter gplist_act_date = new OracleParameter("gplist_act_date", OracleDbType.NChar, ParameterDirection.Input);
                    OracleParameter gplist_cheque_date = new OracleParameter("gplist_cheque_date", OracleDbType.NChar, ParameterDirection.Input);
                    OracleParameter gplist_cheque_amt = new OracleParameter("gplist_cheque_amt", OracleDbType.Double, ParameterDirection.Input);

                    // The statement text is assembled from string-table fragments, with the firm
                    // number and the run date concatenated in. In the dd/MM/yyyy format, each '/'
                    // is written as the current culture's date separator.
                    lcSqlcmd = StringTable.ReadString(1226440);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(1226497);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(1226719);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(1226955);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(1226972) + loLdcommon.gcFirmnumber + StringTable.ReadString(1227128) + ldActiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(1227153);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(1227188) + ldActiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(1227251);

                    loCommand.CommandText = lcSqlcmd;
                    loCommand.CommandType = CommandType.Text;

                    // BindByName makes ODP.NET match parameters to placeholders by name, so the
                    // order of the Add calls below does not matter but the names must match the
                    // statement text. ArrayBindCount equal to the number of file lines makes the
                    // single ExecuteNonQuery run the statement once per line; three lines, for
                    // example, bind arrays of length three.
                    loCommand.BindByName = true;
                    loCommand.ArrayBindCount = Convert.ToInt32(gclist_bill_no.Count());

                    gplist_bill_no.Value = gclist_bill_no.ToArray();
                    gplist_unique_ref_no.Value = gclist_unique_ref_no.ToArray();
                    gplist_act_date.Value = gclist_act_date.ToArray();
                    gplist_cheque_no.Value = gclist_cheque_no.ToArray();
                    gplist_cheque_date.Value = gclist_cheque_date.ToArray();
                    gplist_cheque_amt.Value = gclist_cheque_amt.ToArray();

                    // The collection is cleared first because this is the same command object
                    // created at the top of the method.
                    loCommand.Parameters.Clear();
                    loCommand.Parameters.Add(gplist_bill_no);
                    loCommand.Parameters.Add(gplist_unique_ref_no);
                    loCommand.Parameters.Add(gplist_act_date);
                    loCommand.Parameters.Add(gplist_cheque_no);
                    loCommand.Parameters.Add(gplist_cheque_date);
                    loCommand.Parameters.Add(gplist_cheque_amt);
                    loCommand.ExecuteNonQuery();

                    // The parameters are disposed once the execution has returned; the command's
                    // collection still lists them until it is cleared on the way out.
                    gplist_bill_no?.Dispose();
                    gplist_unique_ref_no?.Dispose();
                    gplist_act_date?.Dispose();
                    gplist_cheque_no?.Dispose();
                    gplist_cheque_date?.Dispose();
                    gplist_cheque_amt?.Dispose();
                    gplist_bill_no = null;
                    gplist_unique_ref_no = null;
                    gplist_act_date = null;
                    gplist_cheque_no = null;
                    gplist_cheque_date = null;
                    gplist_cheque_amt = null;

                }
                else
                {
                    // On the empty-file exit the transaction is disposed without a commit.
                    loLdcommon.gcErrormessage = "Empty file... So Cancelling The Process...";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    };
                    loOratransaction?.Dispose();
                    loOratransaction = null;
                    loCommand?.Parameters?.Clear();
                    loCommand?.Dispose();
                    loCommand = null;
                    return null;
                };

                // The parsed lists are no longer needed once the insert has run, so they are
                // emptied and released before the queries.
                gclist_bill_no?.Clear();
                gclist_unique_ref_no?.Clear();
                gclist_cheque_amt?.Clear();
                gclist_cheque_no?.Clear();
                gclist_cheque_date?.Clear();
                gclist_act_date?.Clear();

                gclist_bill_no = null;
                gclist_unique_ref_no = null;
                gclist_cheque_amt = null;
                gclist_cheque_no = null;
                gclist_cheque_date = null;
                gclist_act_date = null;

                DT_qry = new DataTable();
                DT_exec = new DataTable();
                loOradatatable = new DataTable();

                // DT_exec is the driving result set: its rows decide how many rows the loop adds
                // to loOradatatable.
                lcSqlcmd = StringTable.ReadString(1227286);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1227476);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1227676);
                // Fill works on the shared connection, which is already open, and leaves it open
                // for the following queries.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(DT_exec);

                // With no rows to drive the loop the run stops here. The insert has already
                // executed but is never committed, since Commit is only reached after the loop.
                if (DT_exec.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Exist To Process...";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    };
                    loOratransaction?.Dispose();
                    loOratransaction = null;
                    loCommand?.Parameters?.Clear();
                    loCommand?.Dispose();
                    loCommand = null;


                    DT_exec?.Rows?.Clear();
                    DT_exec?.Dispose();
                    DT_exec = null;

                    loOradatatable?.Rows?.Clear();
                    loOradatatable?.Dispose();
                    loOradatatable = null;

                    return null;
                };

                // DT_qry is the lookup set; its text takes the firm number twice and the financial
                // year.
                lcSqlcmd = StringTable.ReadString(1236188);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236269);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236344);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236419);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236498);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236557);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236632);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236703);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236774);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236869);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1236952);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237047);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237164);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237243);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237316);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237397);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237472);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237547);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237614);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237685);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237768);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237857);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237956);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1237999);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238131) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238184) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238253) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238316);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238399);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238502);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238601);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238728);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238851);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1238985);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(DT_qry);
                // A three-column primary key lets Rows.Find look rows up by those three values in
                // this order. If the result holds duplicate keys, setting the key throws and the
                // catch block returns null.
                DT_qry.PrimaryKey = new DataColumn[] { DT_qry.Columns[StringTable.ReadString(12925)], DT_qry.Columns[StringTable.ReadString(1226297)], DT_qry.Columns[StringTable.ReadString(619605)] };

                lcSqlcmd = string.Empty;

                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239010);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239083);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239122);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239191);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239254);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239317);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1234958);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239366);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239409);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239452);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239497);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239570);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1234718);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239619);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(983461);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239666);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239731);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239772);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1234844);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(616971);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(617022);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1239819);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(617242);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(617263);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loOradatatable);
                // loOradatatable keeps the rows its query returned and gains a primary key on
                // three columns. Every row added in the loop must therefore have a key not already
                // present among those rows or earlier additions, or Rows.Add throws
                // ConstraintException.
                loOradatatable.PrimaryKey = new DataColumn[] { loOradatatable.Columns[StringTable.ReadString(12925)], loOradatatable.Columns[StringTable.ReadString(1239856)], loOradatatable.Columns[StringTable.ReadString(619605)] };

                // One new row is built per DT_exec row. The third key value comes from a
                // differently named DT_exec column and is written into the third key column of the
                // new row, so it lines up with both keyed tables.
                for (int i = 0; i <= (DT_exec.Rows.Count - 1); i++)
                {
                    // The key values are passed in the same order as DT_qry.PrimaryKey. When no
                    // row matches, Find returns null and the default branch is taken.
                    DataRow DRfind = DT_qry.Rows.Find(new object[] { DT_exec.Rows[i][StringTable.ReadString(12925)], DT_exec.Rows[i][StringTable.ReadString(1239856)], DT_exec.Rows[i][StringTable.ReadString(551436)] });
                    DataRow DRinsert = loOradatatable.NewRow();

                    // With no match, the key columns and one Int16 column come from DT_exec and
                    // the rest get defaults: 0, empty text, a string-table default or null. The
                    // last column is set to 1 to mark a row built without a lookup match.
                    if (DRfind == null)
                    {
                        DRinsert[StringTable.ReadString(12925)] = DT_exec.Rows[i][StringTable.ReadString(12925)];
                        DRinsert[StringTable.ReadString(1239856)] = DT_exec.Rows[i][StringTable.ReadString(1239856)];
                        DRinsert[StringTable.ReadString(619605)] = DT_exec.Rows[i][StringTable.ReadString(551436)];
                        DRinsert[StringTable.ReadString(1226314)] = StringTable.ReadString(1239869);
                        // A blank source value becomes 0; otherwise it is parsed as Int16, so
                        // values outside -32768..32767 throw and end in the catch block.
                        DRinsert[StringTable.ReadString(1226329)] = (string.IsNullOrWhiteSpace(DT_exec.Rows[i][StringTable.ReadString(1239916)].ToString()) ? 0 : Convert.ToInt16(DT_exec.Rows[i][StringTable.ReadString(1239916)]));
                        DRinsert[StringTable.ReadString(12914)] = StringTable.ReadString(5646);
                        DRinsert[StringTable.ReadString(12948)] = 0;
                        DRinsert[StringTable.ReadString(12965)] = 0;
                        DRinsert[StringTable.ReadString(1239939)] = 0;
                        DRinsert[StringTable.ReadString(1239958)] = StringTable.ReadString(5646);
                        DRinsert[StringTable.ReadString(890032)] = null;
                        DRinsert[StringTable.ReadString(619626)] = "";
                        DRinsert[StringTable.ReadString(1162364)] = "";
                        DRinsert[StringTable.ReadString(619927)] = 0;
                        DRinsert[StringTable.ReadString(619651)] = StringTable.ReadString(5646);
                        DRinsert[StringTable.ReadString(619679)] = StringTable.ReadString(5646);
                        DRinsert[StringTable.ReadString(13001)] = 0;
                        DRinsert[StringTable.ReadString(619737)] = StringTable.ReadString(5646);
                        DRinsert[StringTable.ReadString(487654)] = StringTable.ReadString(5646);
                        DRinsert[StringTable.ReadString(619948)] = 0;
                        DRinsert[StringTable.ReadString(619973)] = 0;
                        DRinsert[StringTable.ReadString(1239977)] = 1;
                    }
                    else
                    {
                        // With a match, the key values and two columns come from DT_exec, and one
                        // double column comes from a further DT_exec column with blank as 0. The
                        // remaining columns are copied from the matched DT_qry row with
                        // conversions, and the last column is set to 0.
                        DRinsert[StringTable.ReadString(12925)] = DT_exec.Rows[i][StringTable.ReadString(12925)].ToString();
                        DRinsert[StringTable.ReadString(1239856)] = Convert.ToInt32(DT_exec.Rows[i][StringTable.ReadString(1239856)]);
                        DRinsert[StringTable.ReadString(619605)] = DT_exec.Rows[i][StringTable.ReadString(551436)].ToString();
                        DRinsert[StringTable.ReadString(1226314)] = DT_exec.Rows[i][StringTable.ReadString(1226314)].ToString();
                        DRinsert[StringTable.ReadString(1226329)] = (string.IsNullOrWhiteSpace(DT_exec.Rows[i][StringTable.ReadString(1239916)].ToString()) ? 0 : Convert.ToInt16(DT_exec.Rows[i][StringTable.ReadString(1239916)]));
                        DRinsert[StringTable.ReadString(12914)] = Convert.ToString(DRfind[StringTable.ReadString(12914)]);
                        // Convert.ToInt64, ToInt16 and ToDateTime throw on DBNull, while
                        // Convert.ToString turns it into an empty string. The numeric and date
                        // columns of the matched row must therefore be filled.
                        DRinsert[StringTable.ReadString(12948)] = Convert.ToInt64(DRfind[StringTable.ReadString(12948)]);
                        DRinsert[StringTable.ReadString(12965)] = Convert.ToInt64(DRfind[StringTable.ReadString(12965)]);
                        DRinsert[StringTable.ReadString(1239939)] = (string.IsNullOrWhiteSpace(DT_exec.Rows[i][StringTable.ReadString(1226352)].ToString()) ? 0 : Convert.ToDouble(DT_exec.Rows[i][StringTable.ReadString(1226352)]));
                        DRinsert[StringTable.ReadString(1239958)] = Convert.ToString(DRfind[StringTable.ReadString(1239958)]);
                        DRinsert[StringTable.ReadString(890032)] = DRfind[StringTable.ReadString(890032)];
                        DRinsert[StringTable.ReadString(1162364)] = Convert.ToString(DRfind[StringTable.ReadString(1162364)]);
                        DRinsert[StringTable.ReadString(619626)] = Convert.ToDateTime(DRfind[StringTable.ReadString(619626)]);
                        DRinsert[StringTable.ReadString(619927)] = Convert.ToInt16(DRfind[StringTable.ReadString(619927)]);
                        DRinsert[StringTable.ReadString(619651)] = Convert.ToString(DRfind[StringTable.ReadString(619651)]);
                        DRinsert[StringTable.ReadString(619679)] = Convert.ToString(DRfind[StringTable.ReadString(619679)]);
                        // This target column is read from a different column name in DT_qry than
                        // the one it is written to.
                        DRinsert[StringTable.ReadString(13001)] = Convert.ToInt16(DRfind[StringTable.ReadString(1239990)]);
                        DRinsert[StringTable.ReadString(619737)] = Convert.ToString(DRfind[StringTable.ReadString(619737)]);
                        DRinsert[StringTable.ReadString(487654)] = Convert.ToString(DRfind[StringTable.ReadString(487654)]);
                        DRinsert[StringTable.ReadString(619948)] = Convert.ToInt16(DRfind[StringTable.ReadString(619948)]);
                        DRinsert[StringTable.ReadString(619973)] = Convert.ToInt16(DRfind[StringTable.ReadString(619973)]);
                        DRinsert[StringTable.ReadString(1239977)] = 0;
                    };

                    // Rows.Add appends the row with RowState Added and checks it against the
                    // primary key.
                    loOradatatable.Rows.Add(DRinsert);
                }

                // Commit is reached only when parsing, the array-bound insert and every iteration
                // of the loop have succeeded.
                loOratransaction.Commit();

                // The reported count is the full table size: rows returned by the third query plus
                // rows added in the loop. For example, 4 loaded rows and 3 DT_exec rows report 7.
                loLdcommon.gcErrormessage = "Records Inserted Successfully..Records No : " + loOradatatable.Rows.Count.ToString();
                lcSqlcmd = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                };
                loOratransaction?.Dispose();
                loOratransaction = null;
                loCommand?.Parameters?.Clear();
                loCommand?.Dispose();
                loCommand = null;

                DT_exec?.Rows?.Clear();
                DT_exec.Dispose();
                DT_exec = null;
                // The returned table is the only object left undisposed, and the caller owns it.
                return loOradatatable;
            }
            catch (Exception ex)
            {
                // The stack trace is tested for a trailing "line" followed by digits. Only then is
                // the text starting six characters after the first "line" occurrence kept for the
                // message.
                string filename = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, "line (\\d+)$"))
                {
                    if (Regex.Match(ex.StackTrace, "line (\\d+)$").Index > 0)
                    {
                        filename = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6));
                    }
                }

                // The message combines the exception text, the method name and that extracted
                // fragment. The error log also receives lcSqlcmd, which holds the last statement
                // text assembled before the failure.
                loLdcommon.gcErrormessage = "Error :" + ex.Message + System.Environment.NewLine + "FileName/Function/Line No : " + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + filename;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSqlcmd);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                };
                return null;
            }
            finally
            {
                // The finally block runs on every return, including the early ones inside try, so
                // the shared adapter and the connection are always disposed and nulled. loLdcommon
                // cannot be reused until a new connection is assigned.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
