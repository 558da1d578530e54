/*
 * Builds two caret-separated journal voucher text files from a single Oracle turnover query. One
 * file takes rows whose four amount columns total above zero, the other rows whose total is below
 * zero. The query text is assembled from numbered StringTable fragments through Joinquerytext,
 * with firm number, financial year, dates and the caller's filter spliced in. Each pass walks the
 * same rows in query order, keeps running totals per control value and per ctrltype1 group, and
 * stamps each group with a voucher number read from a sequence query. The shared ldclasslibrary
 * object supplies the connection, firm and year, and receives error text.
 */
using Business;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Reflection;
using Resources;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {
        /// <summary>
        /// Returns a copy of the queried rows and sets tcOutputdrfile and tcOutputcrfile to the two
        /// written paths. On failure it returns null, usually with the reason in gcErrormessage; a
        /// failure during the credit pass leaves tcOutputdrfile already holding the debit path.
        /// Rows whose amounts total exactly zero go into neither file. The connection in loLdcommon
        /// must already be open. The finally block disposes and nulls gcConn and moDataadapter on
        /// every return, so each call needs a fresh connection.
        /// </summary>
        public DataTable Turnovercharges(DateTime tdStartdate, DateTime tdEnddate, ldclasslibrary loLdcommon, int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag,
                                    string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount,
                                    string tcServoffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, string tcSaudafilter, int tnAngleselection, out string tcOutputdrfile, out string tcOutputcrfile)
        {
            // Declared outside the try so the catch block can log the last query text that was
            // built.
            string lcStringQry = string.Empty;
            string lcFilepath;
            DataTable loTbljv;
            StreamWriter sw = null;
            string lcFilename, lcControlName, lcjvno, lcoldcontrolname;
            // lnnetamt totals the current run of equal control values, lnnetamtsv totals the
            // dr_amt+dr_tds parts of the current ctrltype1 group, and lnnetamtins totals the
            // cr_amt+cr_tds parts of that group.
            double lnnetamt, lnnetamtsv, lnnetamtins;

            // Out parameters must be assigned before any return, so both start null and are filled
            // only after each file is closed.
            tcOutputdrfile = null;
            tcOutputcrfile = null;

            //try block starts here
            try
            {
                //Condition For Check Connection is Open or not
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // The connection is not open here, so nothing is closed; the finally block
                    // still disposes it.
                    loLdcommon.gcErrormessage = "Database Not Connected, Connection Closed." + Environment.NewLine + "Please Retry.";
                    return null;
                }

                //Condition For Check OS
                if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
                {
                    // A 32-bit process on a 64-bit OS is refused, and the connection is closed
                    // before returning.
                    loLdcommon.gcErrormessage = "The Applications is designed for use on 64-bit Operating System process. Operating has detected that machine is running 64-bit Operating systems. ";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                //Condition Check for Blank filepath and set temp path'
                if (tcFilepath.Trim() == "") { lcFilepath = Path.GetTempPath(); }
                else { lcFilepath = tcFilepath.Trim(); }

                //Condition Check and Create Directory
                if (!loLdcommon.Createdirectory(lcFilepath))
                {
                    // This method sets no message of its own on this path.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Holds the turnover rows; both passes read it, and a copy of it is what the
                // method returns.
                DataTable loTbltojv = new DataTable();

                // Fragments are concatenated in argument order, and repeated ids such as 346731 or
                // 79345 insert the same text again, so reordering the arguments changes the query.
                lcStringQry = Joinquerytext(1057669, 1057694, 1057801, 1057904, 1058011, 1058126, 1058247, 1058377, 1058513, 1058636, 1058753, 1058836, 1058919, 346731,
                    1058994, 1059117, 168315, 168366, 1059228, 346731, 1059295, 1059117, 168315, 168366, 1059416, 593759, 1059485, 142145, 1059608, 79345, 1059738,
                    1059928, 1060128, 1060264, 1060462, 1060652, 440408, 1060852, 440732, 379304, 79345, 1059738, 1061050, 1060128, 1061240, 1060462, 1061428, 440408,
                    440544, 440732, 407427, 170793, 172944, 1061618, 593759, 1061864, 142145, 1059608, 79345, 1059738, 1059928, 1060128, 1060264, 1060462, 1060652,
                    440408, 1060852, 440732, 379304, 79345, 1059738, 1061050, 1060128, 1061240, 1060462, 1061428, 440408, 440544, 440732, 407427, 326746, 172944,
                    1061989, 1062235, 1062367, 1062474, 1062587, 1062688, 773324, 1062809, 82370, 1062926, 1063104, 1063292, 1063415, 1063601, 1063779, 1063967,
                    1064090, 774212, 598219, 82370, 1062926, 1064276, 1063292, 1064454, 1063601, 1064630, 1063967, 1064808, 774212, 1064984, 1065033, 1065315,
                    1065525, 1065580, 1065657, 1065766, 1065867, 1065956, 1066108);
                // Fragment 375 follows each spliced financial year and firm number value.
                lcStringQry = lcStringQry + StringTable.ReadString(1066246) + loLdcommon.gcFinancialyear + StringTable.ReadString(375);
                lcStringQry = lcStringQry + Joinquerytext(1066339, 1066477, 1066560, 1066734, 1066855, 1066993, 1067131, 1067269, 1067415, 1067549, 1067699, 1067831);
                // The "dd/MMM/yyyy" format takes the month abbreviation from the current culture.
                lcStringQry = lcStringQry + StringTable.ReadString(1007309) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(1068037);
                lcStringQry = lcStringQry + StringTable.ReadString(1068096);
                lcStringQry = lcStringQry + StringTable.ReadString(1068240) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStringQry = lcStringQry + Joinquerytext(1068372, 1068520, 1068692, 1068872, 1068993, 1069096, 1069209, 1069318, 1069502, 1069634, 1069800, 1069970);
                lcStringQry = lcStringQry + StringTable.ReadString(1070150) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStringQry = lcStringQry + StringTable.ReadString(1070221);
                lcStringQry = lcStringQry + StringTable.ReadString(934987) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(1070298);
                lcStringQry = lcStringQry + StringTable.ReadString(934987) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcStringQry = lcStringQry + Joinquerytext(1070341, 1070420, 1070493, 1070564, 1070637);
                // tcSaudafilter is appended verbatim, so the caller must pass it as ready query
                // text.
                lcStringQry = lcStringQry + StringTable.ReadString(1070710) + tcSaudafilter;
                lcStringQry = lcStringQry + Joinquerytext(1070783, 1070852, 1070921, 1070986, 1071073, 1071180, 1071271, 1071356, 700508, 1071483, 1071562, 1071641,
                    1071718, 1071747, 1071840, 1071935, 1072030, 1072121, 1072190, 1072283, 1072368, 1072465, 1072564);
                lcStringQry = lcStringQry + StringTable.ReadString(1072740) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStringQry = lcStringQry + Joinquerytext(1072817, 1072900, 1073003, 1073114, 1073201, 1073316, 1073407, 1073500, 1073615, 1073720, 1073813, 1073920,
                    1074019, 1074110, 1074197, 1074306, 1074423, 1074548, 1074641, 791200, 1074726, 1074827, 1074938, 1075057, 1075172, 1075295, 1075404, 1075497,
                    1075600, 1075705, 1075891, 1076081, 1076315, 1076557, 1076849, 1077147, 1077184, 1077243, 1077332, 1077417, 1077506, 1077638, 1077703, 1077792,
                    1077877, 1077966, 1078093);
                lcStringQry = lcStringQry + StringTable.ReadString(1078176) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStringQry = lcStringQry + Joinquerytext(1078249, 1078346);
                lcStringQry = lcStringQry + StringTable.ReadString(1078433) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStringQry = lcStringQry + Joinquerytext(1078508, 1078595);

                // The adapter is stored on loLdcommon so the finally block can dispose it. Fill
                // leaves an already open connection open.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcStringQry, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTbltojv);

                // No files exist yet at this point, because the writer is created only after this
                // check.
                if (loTbltojv.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Debit Records Found.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loTbltojv != null)
                    {
                        if (loTbltojv.Rows != null)
                            loTbltojv.Rows.Clear();
                        loTbltojv.Dispose();
                    }
                    return null;
                }
                loTbltojv.TableName = "ldexport";

                // On success gcErrormessage holds this row count, so a non-empty message does not
                // by itself mean failure.
                loLdcommon.gcErrormessage = "Debit Records Count " + loTbltojv.Rows.Count;

                loTbljv = new DataTable();
                sw = null;
                // The name is the folder, a backslash, "jv_self_", a ddMMyyyyHHmmss timestamp and
                // ".txt". StreamWriter overwrites any file of the same name.
                lcFilename = lcFilepath + @"\jv_self_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
                sw = new StreamWriter(lcFilename);
                lcControlName = string.Empty;
                lcjvno = string.Empty;
                lcoldcontrolname = string.Empty;
                lnnetamt = 0;
                lnnetamtsv = 0; lnnetamtins = 0;

                // Example with rows in the form (ctrltype1, control, dr_amt, cr_amt): (A,X,100,0),
                // (A,X,0,50), (A,Y,30,0), (B,Z,0,20). Row 0 opens group A and fetches its number.
                // At row 2 the control change writes X for 150. At row 3 it writes Y for 30, then
                // closes group A by writing 130 to tcOffsetaccount and 50 to tcServoffsetaccount,
                // and fetches B's number. After the loop it writes Z for 20 and 20 to
                // tcServoffsetaccount.
                for (int i = 0; i <= loTbltojv.Rows.Count - 1; i++)
                {

                    // The control flush runs before the group check, so a run that ends at a group
                    // boundary is written with the outgoing group's lcControlName and lcjvno.
                    if (lnnetamt > 0)
                    {
                        // lcoldcontrolname holds the previous row's control, because it is
                        // reassigned on every row. Runs are therefore detected by adjacency only,
                        // and a control value that reappears later starts a new line.
                        if (lcoldcontrolname != Convert.ToString(loTbltojv.Rows[i]["control"]))
                        {
                            // The fields are voucher number, journal date, exchange code,
                            // tnSpecialvallan, book type, ctrltype1, tcSpecialjv, control and
                            // amount, followed by fragment 487710, the four narration lines and
                            // fragment 1078765. The double amount uses default current-culture
                            // formatting.
                            sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + lcoldcontrolname + @"^" + lnnetamt + StringTable.ReadString(487710) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                            lnnetamt = 0;
                            lcoldcontrolname = Convert.ToString(loTbltojv.Rows[i]["control"]);
                        }
                    }

                    // True on the first row and whenever ctrltype1 changes. An empty or DBNull
                    // ctrltype1 keeps lcControlName empty, so every such row re-enters here and
                    // reads the sequence again.
                    if (string.IsNullOrEmpty(lcControlName) || lcControlName != Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]))
                    {

                        if (lcControlName != Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]))
                        {
                            // Closes the previous group by writing its summed debit parts against
                            // tcOffsetaccount, but only if that sum is positive.
                            if (!string.IsNullOrEmpty(lcControlName) && lnnetamtsv > 0)
                            {
                                sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcOffsetaccount + @"^" + lnnetamtsv + StringTable.ReadString(487790) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                            }
                        }

                        if (lcControlName != Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]))
                        {

                            if (!string.IsNullOrEmpty(lcControlName) && lnnetamtins > 0)
                            {
                                // Closes the previous group by writing its summed credit parts
                                // against tcServoffsetaccount, again only if positive.
                                sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcServoffsetaccount + @"^" + lnnetamtins + StringTable.ReadString(487790) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                            }
                        }

                        // Clearing loTbljv makes Rows[0] below come from this lookup rather than
                        // an earlier one.
                        lnnetamtsv = 0;
                        lnnetamtins = 0;
                        loTbljv.Clear();

                        //Start Get Sidewise Last JV No -------------------------------------------------------------

                        lcStringQry = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                        // Single quotes in the series code and tag are doubled before they are
                        // spliced between the 487441 fragments.
                        lcStringQry = lcStringQry + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode?.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag?.Replace("'", "''") + StringTable.ReadString(487448);
                        loLdcommon.moDataadapter = new OracleDataAdapter(lcStringQry, loLdcommon.gcConn);
                        var returnLjvvalues = loLdcommon.moDataadapter.Fill(loTbljv);

                        // Closing the writer flushes the partly written debit file, which stays on
                        // disk.
                        if (loTbljv.Rows.Count == 0)
                        {
                            if (sw != null)
                            {
                                sw.Close();
                            }
                            //Error msg : Last Sequence Number not found
                            loLdcommon.gcErrormessage = "Last Sequence Number not found";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            if (loTbljv != null)
                            {
                                loTbljv.Dispose();
                            }
                            loTbljv = null;

                            if (loTbltojv != null)
                            {
                                if (loTbltojv.Rows != null)
                                    loTbltojv.Rows.Clear();
                                loTbltojv.Dispose();
                            }
                            return null;
                        }
                        //Set Last JV Number

                        int lnjvno = Convert.ToInt32(loTbljv.Rows[0]["SEQ_NO"]) - 1;
                        var lnjv = lnjvno.ToString().Trim();

                        // The voucher number is "GAMA", then the series code padded right to 5
                        // characters, then SEQ_NO-1 zero-padded to 7 digits. For example, series
                        // "AB" with SEQ_NO 42 gives "GAMAAB   0000041". PadRight never truncates,
                        // so longer codes make the number longer.
                        lcjvno = "GAMA" + tcSeriescode.PadRight(5, ' ') + lnjv.PadLeft(7, '0');

                        // Updated only after the closing lines above, so those lines carry the old
                        // group's name.
                        lcControlName = Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]);
                    }

                    lcoldcontrolname = Convert.ToString(loTbltojv.Rows[i]["control"]);

                    // Only rows whose four amounts total above zero count in this pass, even
                    // though single columns may be negative.
                    if ((Convert.ToDouble(loTbltojv.Rows[i]["dr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["dr_tds"]) +
                        Convert.ToDouble(loTbltojv.Rows[i]["cr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["cr_tds"]) > 0))
                    {
                        lnnetamt += (Convert.ToDouble(loTbltojv.Rows[i]["dr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["dr_tds"]) +
                                    Convert.ToDouble(loTbltojv.Rows[i]["cr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["cr_tds"]));


                        // The credit and debit parts add up to the row total, but each part may
                        // have either sign. The offset lines can therefore be skipped while the
                        // control line is still written.
                        lnnetamtins += Convert.ToDouble(loTbltojv.Rows[i]["cr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["cr_tds"]);
                        lnnetamtsv += Convert.ToDouble(loTbltojv.Rows[i]["dr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["dr_tds"]);

                    }
                }

                // After the loop, the last control run and the last group are still open and are
                // flushed here in the same order as inside the loop.
                if (lnnetamt > 0)
                {
                    sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + lcoldcontrolname + @"^" + lnnetamt + StringTable.ReadString(487710) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                }
                if (lnnetamtsv > 0)
                {
                    sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcOffsetaccount + @"^" + lnnetamtsv + StringTable.ReadString(487790) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                }

                if (lnnetamtins > 0)
                {
                    sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcServoffsetaccount + @"^" + lnnetamtins + StringTable.ReadString(487790) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                }
                if (sw != null)
                {
                    sw.Close();
                }

                // The debit path is published only once its writer has been closed.
                tcOutputdrfile = lcFilename;

                // CR JV File

                sw = null;

                // The timestamp is read again, and fragment 1078866 takes the place of ".txt" as
                // the ending.
                lcFilename = lcFilepath + @"\jv_self_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + StringTable.ReadString(1078866);
                sw = new StreamWriter(lcFilename);
                // All running state is reset so the credit pass starts exactly as the debit pass
                // did.
                lcControlName = string.Empty;
                lcjvno = string.Empty;
                lcoldcontrolname = string.Empty;
                lnnetamt = 0;
                lnnetamtsv = 0; lnnetamtins = 0;

                for (int i = 0; i <= loTbltojv.Rows.Count - 1; i++)
                {

                    // Mirrors the debit pass for negative totals.
                    if (lnnetamt < 0)
                    {
                        if (lcoldcontrolname != Convert.ToString(loTbltojv.Rows[i]["control"]))
                        {
                            // The magnitude is written via Math.Abs, and fragment 487790 here
                            // replaces the 487710 used for control lines in the debit pass.
                            sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + lcoldcontrolname + @"^" + Math.Abs(lnnetamt) + StringTable.ReadString(487790) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                            lnnetamt = 0;
                            lcoldcontrolname = Convert.ToString(loTbltojv.Rows[i]["control"]);
                        }
                    }

                    if (string.IsNullOrEmpty(lcControlName) || lcControlName != Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]))
                    {

                        if (lcControlName != Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]))
                        {
                            if (!string.IsNullOrEmpty(lcControlName) && lnnetamtsv < 0)
                            {
                                // Credit-pass offset lines use fragment 487710, the reverse of the
                                // debit pass.
                                sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcOffsetaccount + @"^" + Math.Abs(lnnetamtsv) + StringTable.ReadString(487710) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                            }
                        }

                        if (lcControlName != Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]))
                        {

                            if (!string.IsNullOrEmpty(lcControlName) && lnnetamtins < 0)
                            {
                                sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcServoffsetaccount + @"^" + Math.Abs(lnnetamtins) + StringTable.ReadString(487710) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                            }
                        }

                        lnnetamtsv = 0;
                        lnnetamtins = 0;
                        loTbljv.Clear();

                        //Start Get Sidewise Last JV No -------------------------------------------------------------

                        lcStringQry = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                        // The sequence is read again for every group in this pass, independently
                        // of the debit pass.
                        lcStringQry = lcStringQry + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode?.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag?.Replace("'", "''") + StringTable.ReadString(487448);
                        loLdcommon.moDataadapter = new OracleDataAdapter(lcStringQry, loLdcommon.gcConn);
                        var returnLjvvalues = loLdcommon.moDataadapter.Fill(loTbljv);

                        // At this point tcOutputdrfile already holds the finished debit file path.
                        if (loTbljv.Rows.Count == 0)
                        {
                            if (sw != null)
                            {
                                sw.Close();
                            }
                            //Error msg : Last Sequence Number not found
                            loLdcommon.gcErrormessage = "Last Sequence Number not found";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            if (loTbljv != null)
                            {
                                loTbljv.Dispose();
                            }
                            loTbljv = null;

                            if (loTbltojv != null)
                            {
                                if (loTbltojv.Rows != null)
                                    loTbltojv.Rows.Clear();
                                loTbltojv.Dispose();
                            }
                            return null;
                        }
                        //Set Last JV Number

                        int lnjvno = Convert.ToInt32(loTbljv.Rows[0]["SEQ_NO"]) - 1;
                        var lnjv = lnjvno.ToString().Trim();

                        lcjvno = "GAMA" + tcSeriescode.PadRight(5, ' ') + lnjv.PadLeft(7, '0');

                        lcControlName = Convert.ToString(loTbltojv.Rows[i]["ctrltype1"]);
                    }

                    lcoldcontrolname = Convert.ToString(loTbltojv.Rows[i]["control"]);
                    // Only rows whose four amounts total below zero count in this pass.
                    if ((Convert.ToDouble(loTbltojv.Rows[i]["dr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["dr_tds"]) +
                    Convert.ToDouble(loTbltojv.Rows[i]["cr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["cr_tds"]) < 0))
                    {
                        lnnetamt += (Convert.ToDouble(loTbltojv.Rows[i]["dr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["dr_tds"]) +
                                Convert.ToDouble(loTbltojv.Rows[i]["cr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["cr_tds"]));


                        lnnetamtins += Convert.ToDouble(loTbltojv.Rows[i]["cr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["cr_tds"]);
                        lnnetamtsv += Convert.ToDouble(loTbltojv.Rows[i]["dr_amt"]) + Convert.ToDouble(loTbltojv.Rows[i]["dr_tds"]);

                    }
                }

                // Flushes the last open run and group of the credit pass.
                if (lnnetamt < 0)
                {
                    sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + lcoldcontrolname + @"^" + Math.Abs(lnnetamt) + StringTable.ReadString(487790) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                }
                if (lnnetamtsv < 0)
                {
                    sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcOffsetaccount + @"^" + Math.Abs(lnnetamtsv) + StringTable.ReadString(487710) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                }

                if (lnnetamtins < 0)
                {
                    sw.WriteLine(lcjvno + @"^" + tdJournaldate.ToString("dd/MMM/yyyy") + @"^" + tcExchcode + @"^" + tnSpecialvallan + @"^" + tcSpecialbooktypecode + @"^" + lcControlName + @"^" + tcSpecialjv + @"^" + tcServoffsetaccount + @"^" + Math.Abs(lnnetamtins) + StringTable.ReadString(487710) + tcNarrationline1 + @"^" + tcNarrationline2 + @"^" + tcNarrationline3 + @"^" + tcNarrationline4 + StringTable.ReadString(1078765));
                }
                if (sw != null)
                {
                    sw.Close();
                }

                tcOutputcrfile = lcFilename;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (sw != null)
                {
                    sw.Dispose();
                }

                lcStringQry = null;

                // loTbltojv is not disposed here because its rows are copied on the next line.
                if (loTbljv != null)
                {
                    if (loTbljv.Rows != null)
                        loTbljv.Rows.Clear();
                    loTbljv.Dispose();
                }

                // Nothing sets a filter or sort on this local table's view, so the copy holds
                // every row in query order.
                return loTbltojv.DefaultView.ToTable();

            }
            catch (Exception loEx)
            {
                string lcMehodName = string.Empty;

                // Stack traces contain ":line N" only when symbol information is available;
                // otherwise lcMehodName stays empty.
                if (Regex.IsMatch(loEx.StackTrace, @":line [0-9]+"))
                {
                    if (Regex.Match(loEx.StackTrace, @":line [0-9]+").Index > 0)
                    {
                        lcMehodName = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(":line ", 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "Error: " + loEx.Message + Environment.NewLine + "Method Name   : " + MethodBase.GetCurrentMethod().Name + "   Error Line Number: " + lcMehodName;
                // The logged query is whichever one was built last, which may be a sequence lookup
                // rather than the turnover query.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcStringQry);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Both outputs are cleared so the caller gets no paths from a failed run.
                tcOutputdrfile = null;
                tcOutputcrfile = null;

                return null;
            }
            finally
            {
                // Runs on every return, early ones included, and leaves the adapter and connection
                // on loLdcommon null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Concatenates StringTable.ReadString for each id, in the given order, with no separator
        /// added, so the fragments must carry their own spacing. An empty id list yields an empty
        /// string.
        /// </summary>
        private static string Joinquerytext(params int[] tnTextids)
        {
            StringBuilder loQuery = new StringBuilder();
            foreach (int lnTextid in tnTextids)
            {
                loQuery.Append(StringTable.ReadString(lnTextid));
            }
            return loQuery.ToString();
        }
    }
}
