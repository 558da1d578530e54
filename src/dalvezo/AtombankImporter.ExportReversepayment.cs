/*
 * Turns a payment file into new receipt rows and, for flagged file rows, pairs of journal rows,
 * and returns both sets as an in-memory DataSet. The payment file is read into six aligned lists,
 * and those lists are array-bound into one Oracle statement. Then several queries load the
 * acknowledgement rows, initiated records, narration templates and the receipt and journal tables.
 * Each acknowledgement row is matched to initiated records, and every match produces one receipt
 * row with a freshly looked-up document number. When the file row carries a flag of 1, the match
 * also produces two journal rows. All state is shared through loLdcommon (connection, data
 * adapter, error message), and the connection is disposed before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Data.SqlClient;
using globalreports;
using Business;
using Resources;
using System.IO;
using System.Xml.Serialization;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Linq;

namespace dalvezo
{
    public partial class AtombankImporter:BllDisposable
    {

        #region ExportReversepayment
        /// <summary>
        /// Returns a DataSet holding the receipt table and the journal table, or null with
        /// loLdcommon.gcErrormessage set. loLdcommon.gcConn must be non-null and already open. The
        /// finally block disposes the connection and sets it to null on every path, including
        /// success and early returns. A caller therefore has to supply a fresh open connection
        /// before each call.
        /// </summary>
        public DataSet ExportReversepayment(Ldcommon.ldclasslibrary loLdcommon,string tcPaymentfile,string tcDebitAc,string tcJvseriescode,string tcReceiptseriescode,DateTime tdTransactiondate,DateTime tdJvdate,string tcJvNarrationcode,string tcJvnarration1,string tcJvnarration2, string tcJvnarration3,string tcJvnarration4,DateTime tdRecdate,string tcRecNarrationcode,string tcRecnarration1,string tcRecnarration2, string tcRecnarration3,string tcRecnarration4)
        {
            string lcCommanacsql = string.Empty;
            // The command is created before the try block, so a null gcConn raises an exception
            // that the catch below does not handle.
            OracleCommand loOraclecmd = loLdcommon.gcConn.CreateCommand();
            OracleTransaction loTrans;
            DataTable dtPaymentExcel;
            DataTable dtInitiateAck;
            DataTable dtAckGenerated;
            List<string> lstorderno;
            List<string> lstusercode;
            List<double> lstamount;
            List<string> lstProductcode;
            List<int> lstacyear;
            List<int> lstpartyslno;
            string lcRecnarration = string.Empty;
            string lcRecnarration2 = string.Empty;
            string lcRecnarration3 = string.Empty; ;
            string lcRecnarration4 = string.Empty;
            // ltDocDate is the run date that gets spliced as text into the array-bound statement
            // further down; it is reset to the current time at the start of processing.
            DateTime ltDocDate = DateTime.Now;


            DataTable dtRecpay;

            DataTable dtJournal;


            string lcProductcode;
            // Holds the narration templates that are later looked up by product code for each
            // receipt row.
            DataTable dtwfInitiate = new DataTable();

            DataTable dtVoucherTable;

            try
            {
                // The connection is never opened here; a closed one ends the call at once. The
                // finally block still disposes the connection after this return.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Could not open connection";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected before any file or database work,
                // with the connection closed and null returned.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Platform mismatch, this is a 64 bit OS, Please use x64 build!";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }


                        return null;
                    }
                }

                // The file is checked before the transaction is begun, so a missing path returns
                // without any database work.
                if (!System.IO.File.Exists(tcPaymentfile))
                {
                    loLdcommon.gcErrormessage = "File not found, Path '" + tcPaymentfile + "'";

                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }


                    return null;
                }


                if (!System.IO.File.Exists(tcPaymentfile))
                {
                    loLdcommon.gcErrormessage = "File not found, Path '" + tcPaymentfile + "'";

                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                    return null;
                }

                loTrans = loLdcommon.gcConn.BeginTransaction();

                loOraclecmd.CommandType = CommandType.Text;


                // The debit account is required because it becomes the account on the second
                // journal row of every pair. It is also spliced into the initiated-records query.
                if ((string.IsNullOrWhiteSpace(tcDebitAc)))
                {
                    loLdcommon.gcErrormessage = "Debit account not found!";

                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }


                    loTrans.Dispose(); loTrans = null;

                    return null;
                }

                dtPaymentExcel = new DataTable();
                dtInitiateAck = new DataTable();
                dtAckGenerated = new DataTable();


                lstorderno = new List<string>();
                lstusercode = new List<string>();
                lstamount = new List<double>();
                lstProductcode = new List<string>();
                lstacyear = new List<int>();
                lstpartyslno = new List<int>();
                lcRecnarration = string.Empty;
                lcRecnarration2 = string.Empty;
                lcRecnarration3 = string.Empty;
                lcRecnarration4 = string.Empty;
                ltDocDate = DateTime.Now;
              
                                             
                // The table has no columns defined beforehand, and DataTable.ReadXml does not
                // infer a schema. The file must therefore carry its own inline schema, or this
                // call throws into the catch block.
                dtPaymentExcel.ReadXml(tcPaymentfile);
                
                // Each file row adds exactly one entry to each of the six lists, so index lnI
                // refers to the same file row in all of them. The array binding below and the flag
                // lookup inside the main loop both depend on this alignment.
                for (int lnI = 0; lnI <= dtPaymentExcel.Rows.Count - 1; lnI++)
                {
                    lstorderno.Add(Convert.ToString(dtPaymentExcel.Rows[lnI]["INVOICENO"]));
                    // A blank or non-numeric PARTYSLNO has no default and throws, which ends the
                    // whole call in the catch block with null.
                    lstpartyslno.Add(Convert.ToInt32(dtPaymentExcel.Rows[lnI]["PARTYSLNO"]));
                    lstusercode.Add(Convert.ToString(dtPaymentExcel.Rows[lnI][StringTable.ReadString(619605)]));
                    // A blank product code is replaced by a fixed string table value, so the bound
                    // array never carries an empty code.
                    lstProductcode.Add((string.IsNullOrWhiteSpace(Convert.ToString(dtPaymentExcel.Rows[lnI]["PRODUCTCODE"]))) ? StringTable.ReadString(5646) : Convert.ToString(dtPaymentExcel.Rows[lnI]["PRODUCTCODE"]));
                    // A blank flag or amount becomes 0. Only a flag value of exactly 1 later makes
                    // journal rows, so blank behaves the same as 0.
                    lstacyear.Add((string.IsNullOrWhiteSpace(dtPaymentExcel.Rows[lnI][StringTable.ReadString(1226329)].ToString()) ? 0 : Convert.ToInt32( dtPaymentExcel.Rows[lnI][StringTable.ReadString(1226329)])));
                    lstamount.Add((string.IsNullOrWhiteSpace(dtPaymentExcel.Rows[lnI]["AMOUNT"].ToString()) ? 0 : Convert.ToDouble(dtPaymentExcel.Rows[lnI]["AMOUNT"])));

                }


                // With an empty file the bulk statement is skipped, but the acknowledgement query
                // below still runs.
                if (lstorderno.Count > 0)
                {
                    // Six named input parameters. The three Char ones have size 10; the last three
                    // take an integer, integer and double array each.
                    OracleParameter lmOrderno = new OracleParameter("v1", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter lmpartycode = new OracleParameter("v2", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter lmProductCode = new OracleParameter("v3", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter lmslno = new OracleParameter("v4", OracleDbType.NChar, ParameterDirection.Input);
                    OracleParameter lmacyear = new OracleParameter("v5", OracleDbType.NChar, ParameterDirection.Input);
                    OracleParameter lmAmount = new OracleParameter("v6", OracleDbType.Double, ParameterDirection.Input);

                    // The statement text is assembled from string table entries. The firm number
                    // and run date are inserted as literal text rather than bound.
                    lcCommanacsql = StringTable.ReadString(1226440);
                    lcCommanacsql = lcCommanacsql + StringTable.ReadString(1226497);
                    lcCommanacsql = lcCommanacsql + StringTable.ReadString(1226719);
                    lcCommanacsql = lcCommanacsql + StringTable.ReadString(1226955);
                    // The date text is two-digit day, two-digit month and four-digit year. In a
                    // .NET custom format the slash becomes the current culture's date separator.
                    lcCommanacsql = lcCommanacsql + StringTable.ReadString(1226972) + loLdcommon.gcFirmnumber + StringTable.ReadString(1227128) + ltDocDate.ToString("dd/MM/yyyy") + StringTable.ReadString(1227153);
                    lcCommanacsql = lcCommanacsql + StringTable.ReadString(1227188) + ltDocDate.ToString("dd/MM/yyyy") + StringTable.ReadString(1227251);
                    loOraclecmd.CommandText = lcCommanacsql;

                    loOraclecmd.CommandType = CommandType.Text;
                    // With BindByName the parameters are matched to v1 to v6 by name. This is why
                    // adding v4 before v3 further down has no effect on which values go where.
                    loOraclecmd.BindByName = true;
                    // ArrayBindCount makes Oracle execute the statement once per element, taking
                    // element i from every parameter's array. All six arrays have this length
                    // because every file row added one entry to each list.
                    loOraclecmd.ArrayBindCount = Convert.ToInt32(lstorderno.Count());


                    lmOrderno.Value = lstorderno.ToArray();
                    lmpartycode.Value = lstusercode.ToArray();
                    lmProductCode.Value = lstProductcode.ToArray();
                    lmslno.Value = lstpartyslno.ToArray();
                    lmacyear.Value = lstacyear.ToArray();
                    lmAmount.Value = lstamount.ToArray();
                    // The command's parameter collection is emptied first so only these six
                    // parameters are bound to the statement.
                    loOraclecmd.Parameters.Clear();
                    loOraclecmd.Parameters.Add(lmOrderno);
                    loOraclecmd.Parameters.Add(lmpartycode);
                    loOraclecmd.Parameters.Add(lmslno);
                    loOraclecmd.Parameters.Add(lmProductCode);
                    loOraclecmd.Parameters.Add(lmacyear);
                    loOraclecmd.Parameters.Add(lmAmount);
                    // One call sends every file row in a single round trip; an error on any
                    // element throws into the catch block.
                    loOraclecmd.ExecuteNonQuery();

                    // The parameters are released right after execution; the command itself is
                    // cleared and disposed only at the end of the success path.
                    lmOrderno.Dispose();
                    lmpartycode.Dispose();
                    lmslno.Dispose();
                    lmProductCode.Dispose();
                    lmacyear.Dispose();
                    lmAmount.Dispose();

                    lmOrderno = null;
                    lmpartycode = null;
                    lmslno = null;
                    lmProductCode = null;
                    lmacyear = null;
                    lmAmount = null;

                }

                // The acknowledgement rows loaded here take no parameters. They drive the main
                // loop: each row is one candidate for receipt and journal rows.
                lcCommanacsql = StringTable.ReadString(1227286);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1227476);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1227676);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtAckGenerated);

                // When there are no acknowledgement rows, the call stops with "NO records found".
                // The working tables are disposed and null is returned, and the finally block
                // still disposes the connection.
                if (dtAckGenerated.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "NO records found";

                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }


                    dtAckGenerated.Dispose();
                    dtAckGenerated = null;

                    dtInitiateAck.Dispose();
                    dtInitiateAck = null;

                    dtPaymentExcel.Dispose();
                    dtPaymentExcel = null;






                    return null;
                }


                dtwfInitiate = new DataTable();


                // Loads the narration templates for the firm. They are searched by product code
                // inside the loop, and the first match supplies the four narration templates.
                lcCommanacsql = StringTable.ReadString(1227790);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1227901);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228031);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228140);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228249);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228358);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228465);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228558) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228651);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtwfInitiate);


                // The largest query loads the initiated records that acknowledgement rows are
                // matched against. It takes the firm number several times, the debit account and
                // the financial year as spliced text.
                lcCommanacsql = StringTable.ReadString(1228674);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228765);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228838);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228913);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1228986);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229065);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229156);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229239);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229322);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229401);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229478);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229563);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229664);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229773);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1229842);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230022);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230111);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230192);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(612301);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230289);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230364);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230445);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230510);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230611);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230706);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230777);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230874);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1230983);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231086);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231193);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231290);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231393);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231478);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231553);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231638);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231713);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231776);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231849);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1231968);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232079);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232211);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232276);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232391);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232496);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232628);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232721);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232853);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(545811);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1232987);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233098);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233205);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233272) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // Single quotes in the debit account are doubled so the value stays one SQL
                // literal, for example AB'C becomes AB''C.
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233343) + tcDebitAc.Replace("'", "''") + StringTable.ReadString(375);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233410);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233477) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233548);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233657);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233724);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233856);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1233986) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234063);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(545732) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234140);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234241);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234381);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(420642);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234517);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234568);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234627);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtInitiateAck);

                // The three-column primary key requires unique combinations in the loaded rows.
                // Duplicates make this assignment throw into the catch block.
                dtInitiateAck.PrimaryKey = new DataColumn[] { dtInitiateAck.Columns[StringTable.ReadString(486780)], dtInitiateAck.Columns["USER_CODE"], dtInitiateAck.Columns["PARTYSLNO"] };


                // The receipt table is loaded from the database and then extended in memory. Every
                // column name set on the new receipt rows below must exist in this result, or the
                // assignment throws.
                lcCommanacsql = string.Empty;
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616024);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234718);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234775);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(983461);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234844);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616528);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616583);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234913);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616455);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234958);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616638);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616709);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616780);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616851);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1234999);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235044);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235097);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235182);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235251);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616971);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(617022);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235300);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235357);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235406);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(617242);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(617263);


                dtRecpay = new DataTable();
                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtRecpay);


                // The journal table is loaded the same way. Its result must contain every column
                // the journal rows set below, including ACYEAR, SERIES_CODE, HUSERACCOUNTCODE,
                // NARRATION4 and Pdate.
                lcCommanacsql = string.Empty;
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616024);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616095);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616154);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616221);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616264);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616331);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616402);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616455);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616528);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616583);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616638);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616709);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616780);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616851);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616922);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(616971);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(1235473);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(617242);
                lcCommanacsql = lcCommanacsql + StringTable.ReadString(617263);

                dtJournal = new DataTable();
                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtJournal);

                lcProductcode = string.Empty;


                // One working table is reused for every document-number lookup and cleared before
                // each fill, so Rows[0] is always the latest result.
                dtVoucherTable = new DataTable();

                // An acknowledgement row with no matching initiated record produces no rows at
                // all; it is passed over silently.
                for (int lnTableRow = 0; lnTableRow <= dtAckGenerated.Rows.Count - 1; lnTableRow++)
                {
                    // The filter is plain text with quoted strings and an unquoted number. For
                    // example ORDERNO A1, USER_CODE U1 and PARTYSLNO 3 give ORDERNO = 'A1' AND
                    // USER_CODE = 'U1' AND PARTYSLNO = 3.
                    DataRow[] dr = dtInitiateAck.Select("ORDERNO = '" + Convert.ToString(dtAckGenerated.Rows[lnTableRow]["ORDERNO"]) + "' AND USER_CODE = '" + Convert.ToString(dtAckGenerated.Rows[lnTableRow]["USER_CODE"]) + "' AND PARTYSLNO = " + Convert.ToInt32(dtAckGenerated.Rows[lnTableRow]["PARTYSLNO"]).ToString());
                    if (dr.Count() > 0)
                    {
                        int lnGenrow = 0;
                        // Every matching initiated record yields one receipt row. It yields two
                        // journal rows as well when the file flag for this acknowledgement row is
                        // 1.
                        while (lnGenrow <= dr.Count() - 1)
                        {
                            lcProductcode = Convert.ToString(dtAckGenerated.Rows[lnTableRow]["PRODUCTCODE"]);
                            // The template is chosen by the acknowledgement row's product code,
                            // not the matched record's. When several templates match, only the
                            // first is used.
                            DataRow[] drNarration = dtwfInitiate.Select(StringTable.ReadString(1235648) + lcProductcode + StringTable.ReadString(375));

                            if (drNarration.Count() > 0)
                            {
                                // Each of the four narrations comes from one template plus six
                                // values from the matched record. The first value is padded to 8
                                // characters, cut to 8 and trimmed, so AB stays AB and ABCDEFGHIJ
                                // becomes ABCDEFGH.
                                lcRecnarration = getNarrationstring(drNarration[0]["NARRATION"].ToString(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235687)]).PadRight(8, ' ').Substring(0, 8).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(486780)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1146134)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(620533)]).Trim(), Convert.ToString(dr[lnGenrow]["PARTYSLNO"]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235708)]).Trim());
                                lcRecnarration2 = getNarrationstring(drNarration[0]["NARRATION1"].ToString(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235687)]).PadRight(8, ' ').Substring(0, 8).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(486780)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1146134)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(620533)]).Trim(), Convert.ToString(dr[lnGenrow]["PARTYSLNO"]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235708)]).Trim());
                                lcRecnarration3 = getNarrationstring(drNarration[0]["NARRATION2"].ToString(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235687)]).PadRight(8, ' ').Substring(0, 8).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(486780)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1146134)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(620533)]).Trim(), Convert.ToString(dr[lnGenrow]["PARTYSLNO"]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235708)]).Trim());
                                lcRecnarration4 = getNarrationstring(drNarration[0]["NARRATION3"].ToString(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235687)]).PadRight(8, ' ').Substring(0, 8).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(486780)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1146134)]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(620533)]).Trim(), Convert.ToString(dr[lnGenrow]["PARTYSLNO"]).Trim(), Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235708)]).Trim());
                            }
                            else
                            {
                                // Without a template, the receipt narrations fall back to the
                                // journal narration texts passed in by the caller.
                                lcRecnarration = tcJvnarration1;
                                lcRecnarration2 = tcJvnarration2;
                                lcRecnarration3 = tcJvnarration3;
                            }

                            dtVoucherTable.Clear();
                            // A new number is fetched for every receipt row, using the firm
                            // number, financial year and quote-doubled receipt series code.
                            lcCommanacsql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487441) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcReceiptseriescode?.Replace("'", "''") + StringTable.ReadString(1235731);
                            loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(dtVoucherTable);

                            DataRow loNewRow;

                            // The document number is a fixed prefix, the series padded or cut to 5
                            // characters, and GI_NO zero-padded to 7 digits. Series RC with GI_NO
                            // 42 gives the prefix, then "RC   ", then 0000042. An empty lookup
                            // result or a null series code throws here into the catch block.
                            string lcNewDocNumber = StringTable.ReadString(620061) + tcReceiptseriescode.PadRight(5, ' ').Substring(0, 5) + Convert.ToString(dtVoucherTable.Rows[0]["GI_NO"]).PadLeft(7, '0');

                            // Most receipt values are copied from the matched initiated record.
                            // Only the document number, dates, status, narrations and a few
                            // constants are set here.
                            loNewRow = dtRecpay.NewRow();
                            loNewRow[StringTable.ReadString(619605)] = lcNewDocNumber;
                            loNewRow["VDATE"] = tdRecdate;
                            loNewRow[StringTable.ReadString(1235798)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235798)]);
                            loNewRow[StringTable.ReadString(619651)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(619651)]);
                            loNewRow["ORDERNO"] = Convert.ToString(dr[lnGenrow]["ORDERNO"]);
                            // The receipt amount comes from the matched record, whereas the
                            // journal rows take their amount from the acknowledgement row.
                            loNewRow["AMOUNT"] = Convert.ToDouble(dr[lnGenrow][StringTable.ReadString(1235819)]);
                            // TDATE receives the matched record's STATUS text unchanged.
                            loNewRow["TDATE"] = Convert.ToString(dr[lnGenrow]["STATUS"]);
                            loNewRow[StringTable.ReadString(1235842)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235842)]);
                            loNewRow[StringTable.ReadString(486780)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(486780)]);
                            // The status flips on an exact, case-sensitive comparison. REPEAT
                            // becomes CREATED; CREATED or any other value becomes REPEAT.
                            loNewRow["STATUS"] = (Convert.ToString(dr[lnGenrow]["STATUS"]) == "REPEAT" ? "CREATED" : "REPEAT");
                            loNewRow["NARRATION"] = lcRecnarration;
                            loNewRow["NARRATION1"] = lcRecnarration2;
                            loNewRow["NARRATION2"] = lcRecnarration3;
                            loNewRow["NARRATION3"] = lcRecnarration4;
                            loNewRow[StringTable.ReadString(1235857)] = 0;
                            loNewRow[StringTable.ReadString(620533)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(620533)]);
                            loNewRow[StringTable.ReadString(1235708)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235708)]);
                            // The stored value is a fixed prefix followed by the source value
                            // padded or cut to exactly 8 characters.
                            loNewRow[StringTable.ReadString(1235876)] = StringTable.ReadString(1235897) + Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235876)]).PadRight(8, ' ').Substring(0, 8);
                            loNewRow[StringTable.ReadString(1235902)] = 1;
                            loNewRow["PARTYSLNO"] = Convert.ToInt32(dr[lnGenrow]["PARTYSLNO"]);
                            // These three lines rotate values among three columns. Pdate takes the
                            // first source column, that column takes the second, and the second
                            // takes the old Pdate.
                            loNewRow["Pdate"] = Convert.ToInt32(dr[lnGenrow][StringTable.ReadString(1235923)]);
                            loNewRow[StringTable.ReadString(1235923)] = Convert.ToInt32(dr[lnGenrow][StringTable.ReadString(1235954)]);
                            loNewRow[StringTable.ReadString(1235954)] = Convert.ToInt32(dr[lnGenrow]["Pdate"]);
                            loNewRow[StringTable.ReadString(1235977)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(1235977)]);

                            // The row is added only to the in-memory table; no adapter Update in
                            // this method writes it to the database.
                            dtRecpay.Rows.Add(loNewRow);


                            // The flag is taken from the payment file row with the same order
                            // number, user code and PARTYSLNO as the generated row, using the 0
                            // default for a blank value as when the lists were filled.
                            string lcAckOrderno = Convert.ToString(dtAckGenerated.Rows[lnTableRow]["ORDERNO"]).Trim();
                            // The acknowledgement keys are trimmed here and the file values are
                            // trimmed in the lookup, so padding from fixed-width columns does not
                            // stop a match.
                            string lcAckUsercode = Convert.ToString(dtAckGenerated.Rows[lnTableRow]["USER_CODE"]).Trim();
                            int lnAckPartyslno = Convert.ToInt32(dtAckGenerated.Rows[lnTableRow]["PARTYSLNO"]);
                            // The flag test scans every file row by index. A file row with order
                            // A1, user U1, PARTYSLNO 3 and flag 1 makes journal rows for the
                            // matching acknowledgement row; flag 0 or blank does not.
                            if (Enumerable.Range(0, lstorderno.Count).Any(lnFileRow => lstorderno[lnFileRow].Trim() == lcAckOrderno && lstusercode[lnFileRow].Trim() == lcAckUsercode && lstpartyslno[lnFileRow] == lnAckPartyslno && lstacyear[lnFileRow] == 1))
                            {
                                dtVoucherTable.Clear();
                                // The journal number lookup uses the journal series code and a
                                // different trailing string table entry than the receipt lookup.
                                lcCommanacsql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487441) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcJvseriescode?.Replace("'", "''") + StringTable.ReadString(619456);
                                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommanacsql, loLdcommon.gcConn);
                                loLdcommon.moDataadapter.Fill(dtVoucherTable);

                                // The journal document number is built the same way as the receipt
                                // number, but with its own prefix and the journal series code.
                                // Both rows of the pair share this number.
                                string lcNewJvDocNumber = StringTable.ReadString(487623) + tcJvseriescode.PadRight(5, ' ').Substring(0, 5) + Convert.ToString(dtVoucherTable.Rows[0]["GI_NO"]).PadLeft(7, '0');

                                DataRow loNewJvrow;

                                // The first journal row of the pair takes its account from the
                                // matched initiated record.
                                loNewJvrow = dtJournal.NewRow();
                                loNewJvrow[StringTable.ReadString(619605)] = lcNewJvDocNumber;
                                loNewJvrow["VDATE"] = tdJvdate;
                                loNewJvrow[StringTable.ReadString(619651)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(619651)]);
                                loNewJvrow["ACYEAR"] = Convert.ToInt32(dr[lnGenrow]["ACYEAR"]);
                                loNewJvrow["SERIES_CODE"] = StringTable.ReadString(5646);
                                loNewJvrow["ORDERNO"] = Convert.ToString(dr[lnGenrow]["ORDERNO"]);


                                // Both journal rows receive the same fixed HUSERACCOUNTCODE value.
                                loNewJvrow["HUSERACCOUNTCODE"] = "0101020001";
                                loNewJvrow[StringTable.ReadString(486780)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(486780)]);

                                // Both journal rows use the acknowledgement row's AMOUNT, so the
                                // two rows always carry the same amount.
                                loNewJvrow["AMOUNT"] = Convert.ToDouble(dtAckGenerated.Rows[lnTableRow]["AMOUNT"]);

                                // The first row keeps the matched STATUS in TDATE, while the
                                // second row stores the flipped status.
                                loNewJvrow["TDATE"] = Convert.ToString(dr[lnGenrow]["STATUS"]);
                                loNewJvrow["NARRATION"] = tcJvnarration1;

                                loNewJvrow["NARRATION1"] = tcJvnarration2;

                                loNewJvrow["NARRATION2"] = tcJvnarration3;

                                loNewJvrow["NARRATION3"] = tcJvnarration4;

                                // NARRATION4 and Pdate are set to 0 on both rows rather than
                                // copied from the matched record.
                                loNewJvrow["NARRATION4"] = 0;

                                loNewJvrow["PARTYSLNO"] = Convert.ToInt32(dr[lnGenrow]["PARTYSLNO"]);


                                loNewJvrow["Pdate"] = 0;
                                dtJournal.Rows.Add(loNewJvrow);



                                // The second journal row repeats the number, date, year, series,
                                // order and amount of the first. It differs only in account and
                                // TDATE.
                                loNewJvrow = dtJournal.NewRow();
                                loNewJvrow[StringTable.ReadString(619605)] = lcNewJvDocNumber;
                                loNewJvrow["VDATE"] = tdJvdate;
                                loNewJvrow[StringTable.ReadString(619651)] = Convert.ToString(dr[lnGenrow][StringTable.ReadString(619651)]);
                                loNewJvrow["ACYEAR"] = Convert.ToInt32(dr[lnGenrow]["ACYEAR"]);
                                loNewJvrow["SERIES_CODE"] = StringTable.ReadString(5646);
                                loNewJvrow["ORDERNO"] = Convert.ToString(dr[lnGenrow]["ORDERNO"]);


                                loNewJvrow["HUSERACCOUNTCODE"] = "0101020001";
                                // The caller's debit account is used here, which is why an empty
                                // debit account is rejected at the start.
                                loNewJvrow[StringTable.ReadString(486780)] = tcDebitAc;

                                loNewJvrow["AMOUNT"] = Convert.ToDouble(dtAckGenerated.Rows[lnTableRow]["AMOUNT"]);

                                loNewJvrow["TDATE"] = (Convert.ToString(dr[lnGenrow]["STATUS"]) == "REPEAT" ? "CREATED"   : "REPEAT" );
                                loNewJvrow["NARRATION"] = tcJvnarration1;
                                loNewJvrow["NARRATION1"] = tcJvnarration2;

                                loNewJvrow["NARRATION2"] = tcJvnarration3;

                                loNewJvrow["NARRATION3"] = tcJvnarration4;

                                loNewJvrow["NARRATION4"] = 0;

                                loNewJvrow["PARTYSLNO"] = Convert.ToInt32(dr[lnGenrow]["PARTYSLNO"]);


                                loNewJvrow["Pdate"] = 0;
                                dtJournal.Rows.Add(loNewJvrow);
                            }

                            // The index advances after both the receipt and any journal rows exist
                            // for this match.
                            lnGenrow = lnGenrow + 1;

                        }
                    }

                }

                // gcErrormessage carries a status text even on success. It reports the count of
                // receipt rows, which excludes journal rows.
                loLdcommon.gcErrormessage = "Number of Operations to be done :" + dtRecpay.Rows.Count.ToString();


                // The connection can be closed here because every table is already filled and the
                // DataSet work below is in memory only.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }



                // The names given here identify the two tables inside the returned DataSet.
                dtRecpay.TableName = "TEMP_ACK_GENERATION";
                dtJournal.TableName = "TEMP_JOURNAL_DET";


                // The two returned tables now belong to the DataSet and are not disposed here,
                // unlike the working tables below.
                DataSet loDS = new DataSet();
                loDS.Tables.Add(dtRecpay);
                loDS.Tables.Add(dtJournal);
                // The catch block logs lcCommanacsql as the failing SQL, so an exception after
                // this point would log no SQL text.
                lcCommanacsql = null;
                // The lookup and working tables are emptied and disposed because none of them
                // leave the method.
                dtwfInitiate?.Rows?.Clear();
                dtwfInitiate?.Dispose();

                dtAckGenerated?.Rows?.Clear();
                dtAckGenerated?.Dispose();

                dtInitiateAck?.Rows?.Clear();
                dtInitiateAck?.Dispose();

                dtPaymentExcel?.Rows?.Clear();
                dtPaymentExcel?.Dispose();

                dtVoucherTable?.Rows?.Clear();
                dtVoucherTable?.Dispose();


                // The transaction object and the command are released before returning the
                // DataSet.
                loTrans?.Dispose();
                loTrans = null;
                loOraclecmd?.Parameters?.Clear();
                loOraclecmd?.Dispose();
                loOraclecmd = null;


                // The six file lists are emptied and dropped; their contents are no longer needed
                // once the rows are built.
                lstorderno?.Clear();
                lstusercode?.Clear();
                lstamount?.Clear();
                lstProductcode?.Clear();
                lstacyear?.Clear();
                lstpartyslno?.Clear();

                lstorderno = null;
                lstusercode = null;
                lstamount = null;
                lstProductcode = null;
                lstacyear = null;
                lstpartyslno = null;
                return loDS;

            }

            catch (Exception ex)
            {
                // lcPos receives the stack trace text after the first "line" marker, when one is
                // found after position 0.
                string lcPos = string.Empty;

                // A stack trace carries line numbers only when symbol files are available, so
                // lcPos can stay empty.
                if (Regex.IsMatch(ex.StackTrace, @"(line [0-9]+)") == true)
                {
                    if (Regex.Match(ex.StackTrace, @"(line [0-9]+)").Index > 0) { lcPos = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6)); }
                }

                // The message combines the exception text, the current method's name and the
                // extracted position for the caller to show.
                loLdcommon.gcErrormessage = "ERROR: " + ex.Message + System.Environment.NewLine + "ERROR ON MODULE: " + MethodBase.GetCurrentMethod().Name + " LINE POS : " + lcPos;


                // The log entry also records the firm number and the last SQL text built before
                // the failure.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcCommanacsql);

                // Any failure returns null after closing the connection; the finally block then
                // disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }


                return null;
            }
            finally
            {
                // The finally block runs after every return, including the early ones, so the
                // shared adapter is always released and cleared.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                    loLdcommon.moDataadapter = null;
                }

                // Disposing and nulling gcConn means any later use of loLdcommon.gcConn needs a
                // new connection assigned first.
                if (loLdcommon.gcConn != null)
                {
                    loLdcommon.gcConn.Dispose();
                    loLdcommon.gcConn = null;
                }
            }
        }
        #endregion

    }
}
