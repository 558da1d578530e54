/*
 * Produces two results from an Oracle connection held on a shared ldclasslibrary object: an
 * interest journal text file with GST lines, and a client list merged with parties read from an
 * XML file. Interestcalculation_gst builds one long query from StringTable text fragments (through
 * Getsqltext) with dates, firm number and financial year spliced in, keeps rows with positive
 * debit interest, groups consecutive rows by party into numbered vouchers and writes
 * pipe-separated journal lines. Interestdigitalclifilter loads client rows by query, keys them on
 * a column matched against XML party_code values, and appends rows for XML parties not yet
 * present. Both methods report status in loLdcommon.gcErrormessage and return null on failure.
 * Each call ends in a finally block that disposes and nulls loLdcommon.gcConn and moDataadapter,
 * so the caller must supply a fresh open connection before every call.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace Galvinia
{
    /// <summary>
    /// The methods keep their working state in locals and in the ldclasslibrary object passed to
    /// each call.
    /// </summary>
    public class Fisdomaddon : Business.BllDisposable
    {
        /// <summary>
        /// On success returns the full query table, meaning all fetched rows and not only the
        /// filtered ones. It also sets tcOutputfile to the written journal file, tblClientmaster to
        /// a party projection of the filtered rows, and gcErrormessage to a row count. On failure
        /// it returns null, and gcErrormessage holds an error key set here or whatever
        /// getsetupparameters or Createdirectory left there.
        /// </summary>
        public DataTable Interestcalculation_gst(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon,
            int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1,
            string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount,
            DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, int tnAngleselection, out string tcOutputfile,
            int tnActiveclients, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount,
            int tnApplygst,double tnChargeabove,string tcServicestate,string tcIncomeIntoffsetaccount, int tnIncludePeak, out DataTable tblClientmaster)
        {
            // Declared outside the try so the catch can log the SQL text that was being built or
            // run.
            string lcSqlcommand = string.Empty;

            // C# requires out parameters to be assigned on every path. tblClientmaster is set here
            // before the try so the catch's return compiles, while tcOutputfile is set at the
            // start of the try and again in the catch.
            tblClientmaster = null;

            try
            {
                tcOutputfile = null;
                // The caller must open gcConn first. This early exit returns null without closing
                // anything, though the finally block still disposes the connection object.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "msgconnservernotopen";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is refused with msgplatfordincompatble, and the
                // connection is closed before returning.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "msgplatfordincompatble";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }
                }

                DataTable tblSetupParameters = new DataTable();
                tblSetupParameters = loLdcommon.getsetupparameters(1, 1);

                // getsetupparameters signals success by a gcErrormessage starting with "0,"; any
                // other value is left in place for the caller. A message shorter than two
                // characters makes Substring throw, which ends in the catch block.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "0,")
                {

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblSetupParameters?.Dispose();
                    tblSetupParameters = null;
                    return null;
                }

                string lcWritepath;
                // Blank or whitespace-only paths fall back to the system temp folder; other paths
                // are used trimmed. A null path throws and ends in the catch.
                if (tcFilepath.Trim() == "")
                {
                    lcWritepath = Path.GetTempPath();
                }
                else
                {
                    lcWritepath = tcFilepath.Trim();
                }

                // Createdirectory must succeed before the file can be written. On false the method
                // returns null without setting gcErrormessage itself.
                if (loLdcommon.Createdirectory(lcWritepath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                lcSqlcommand = string.Empty;

                // The query is built by appending StringTable fragments in a fixed order, each
                // continuing the SQL text of the one before, so moving, dropping or duplicating a
                // piece changes the statement. Dates go in as dd/MM/yyyy text and the firm number
                // as plain text, so the surrounding fragments must supply any quoting or
                // conversion the SQL needs.
                lcSqlcommand += Getsqltext(1843842, 1843879, 1843960, 161597, 1741693, 1741798, 161860, 29643, 1844031, 161597, 1741693,
                    1741974, 257816, 29643, 1844112, 161597, 1741693, 1741798, 257816, 29643, 1844187, 1742213, 1742340, 176665, 384246, 1844246);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1844335) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(1425194);
                lcSqlcommand += StringTable.ReadString(1844398);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1425348) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(1401756);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1425437) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(1425508);
                lcSqlcommand += Getsqltext(1844469, 1856353, 1844681, 1844772, 1844883, 1844962, 1845023, 1844772, 1844883, 1844962, 1845140,
                    1844772, 1844883, 1845257, 1845344, 1844772, 1844883, 1845441, 1845528, 560115, 1856450);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1856505) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1856590, 1735273, 1856715, 1856828, 1856933);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1846390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // This is the only place the numeric gnFinancialyear is used; the voucher lookups
                // below use the string gcFinancialyear instead.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1846465) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1846655) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                lcSqlcommand += Getsqltext(1857024, 1846910, 986778, 1846941, 1846970, 1847079, 1847192);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1847265) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1847368) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                lcSqlcommand += StringTable.ReadString(1847487);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1847504) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(915876);
                lcSqlcommand += StringTable.ReadString(1847557);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1847600) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(1847677);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1029522) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(1847718);
                lcSqlcommand += Getsqltext(1847769, 1847848, 1857176, 1857211, 1857294, 1857357, 1857482, 1857618, 1857675, 1857716);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1857839) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1857926, 1847903, 1847934, 1848068, 1848139, 1848216, 1848241, 1848348, 1848473, 1848645,
                    1848241, 1848348, 1848722, 1848894, 67760, 387765, 67760, 1849003, 1848216, 1848241, 1848348, 1849062, 1848894,
                    1849232, 1848241, 1848348, 1848722, 1848894, 67760, 387765, 67760, 1849309, 1848216, 1848241, 1848348, 1848473,
                    67760, 1848241, 1848348, 1849368, 1849542, 387765, 67760, 1849619, 1848216, 1848241, 1848348, 1849062, 1849678,
                    1849787, 1848241, 1848348, 1848722, 1848894, 67760, 387765, 67760, 1849864, 1849921, 1849968, 1850033, 1850132,
                    1850223, 1850280, 1850375, 1850462, 1850575, 1850698, 1850813, 1850914, 1851058);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1851133) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1858062, 1858139, 1858200, 1858235, 1858310, 1858381, 1858478, 1858573, 1858666, 1858787,
                    1858836, 1858873, 1858990);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1859091) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1859170) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1859263) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                lcSqlcommand += Getsqltext(1859356, 1851253, 460241, 303066, 303133, 303208, 303287, 303370, 303455, 303556, 460407);

                // When tnAngleselection equals 2, extra fragments are added here and in a second
                // block further down. The same value switches the flag at the end of each journal
                // line from "*" to "I".
                if (tnAngleselection == 2)
                {
                    lcSqlcommand += Getsqltext(918113, 918206, 918338, 918470, 918602, 918717, 918814, 918941, 919056, 919179, 919311,
                        919432, 919553, 919676, 919767, 919864, 1851294);
                }

                lcSqlcommand += Getsqltext(1851385, 1851500, 1851615, 1851730, 1851845, 1859490, 1859589, 1859696, 1852097, 1859815,
                    1859888, 1859997, 1860110, 1860209, 1860284, 1860405, 1860530, 1860641, 1853067, 1853140, 1853328, 1860771, 1860852,
                    1860967, 1861074, 1861127, 1861242, 1861349);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1861382) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1861443, 1861542);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1861585) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1861656, 1861765);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1861802) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1861869, 1861964);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1862039) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1862134, 1862278, 1862408);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1862437) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcommand += Getsqltext(1862494, 1862589, 1862628);

                if (tnAngleselection == 2)
                {
                    lcSqlcommand += StringTable.ReadString(940418);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1855525) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlcommand += StringTable.ReadString(1855622);
                    lcSqlcommand += StringTable.ReadString(940903);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1855853) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlcommand += StringTable.ReadString(1855936);
                }

                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1856057) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1856136) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                lcSqlcommand += StringTable.ReadString(1856215);

                // The adapter is stored on loLdcommon so the finally block can dispose it. Fill
                // runs the assembled text as one command on gcConn.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                DataTable tblRecords = new DataTable();
                loLdcommon.moDataadapter.Fill(tblRecords);

                // An empty result ends the call with norecordfound, and no file is created because
                // the writer is opened only later.
                if (tblRecords.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "norecordfound";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblSetupParameters?.Dispose();
                    tblSetupParameters = null;
                    tblRecords?.Dispose();
                    tblRecords = null;
                    return null;
                }

                tblRecords.TableName = "getrecords";
                // The filter keeps only rows whose transactionname is one of the two literals and
                // whose interestamount is positive. ToTable copies them to a new table in the
                // query's order, and tblRecords itself keeps all rows. The grouping loop below
                // starts a new voucher whenever party_code changes from the previous row. The
                // query's ordering must therefore place each party's rows together, or that party
                // gets several vouchers.
                tblRecords.DefaultView.RowFilter = " ((transactionname='Interest on Debit(DELV)' and interestamount > 0) or (transactionname='Interest on Debit(CM)' and interestamount > 0))";
                var Getvalidrows = tblRecords.DefaultView.ToTable();
                DataTable tblidentifyvoucher;
                tblidentifyvoucher = new DataTable();
                // Voucher configuration is looked up by firm, string financial year, series code
                // and series tag. Single quotes in the series code and tag are doubled so they
                // stay inside SQL string literals.
                lcSqlcommand = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''")
                    + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487448);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                int lnFilCount2 = loLdcommon.moDataadapter.Fill(tblidentifyvoucher);

                if (tblidentifyvoucher.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "msgvoucherconfignotfound";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    Getvalidrows?.Dispose();
                    tblidentifyvoucher?.Dispose();
                    tblSetupParameters?.Dispose();
                    Getvalidrows = null;
                    tblidentifyvoucher = null;
                    tblSetupParameters = null;
                    tblRecords?.Dispose();
                    tblRecords = null;
                    return null;
                }
                // The first row's loc_voucher_no is the base number. Each party group increments
                // it before its lines are written, so with a base of 100 the first party's voucher
                // uses 101. Parties that stay below the threshold still consume a number.
                Int32 lnVchno = Convert.ToInt32(tblidentifyvoucher.Rows[0]["loc_voucher_no"]);
                string lcVchno;
                string lcVoucherno;
                lcVchno = lnVchno.ToString().Trim();
                // Voucher text is a StringTable prefix, then the series code padded right with
                // spaces to 5 characters, then the number zero-padded to 7 digits. Series "AB" and
                // number 101 give prefix + "AB   " + "0000101". PadRight and PadLeft never
                // truncate, so longer codes or numbers widen the field.
                lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcVchno.PadLeft(7, '0');
                StreamWriter sw = null;
                // The name joins the folder with a backslash, INTDFIS_ and the current local time
                // as yyyyMMddhhmmss, where hh is the 12-hour clock hour. StreamWriter given a path
                // replaces any existing file of that name.
                string FilePath = lcWritepath + "\\INTDFIS_" + System.DateTime.Now.ToString("yyyyMMddhhmmss") + ".txt";
                sw = new StreamWriter(FilePath);
                string lcCurrpartycode = string.Empty;
                string lcPrevpartycode = string.Empty;
                // lnDramount and lnCradjdr add the same interest amounts for the current party:
                // the first drives the party line and GST, the second the offset line. lnDrcrsum
                // holds the party's GST total, which is added to the party line. The rates stay 0
                // unless tnApplygst is 1, which keeps every GST amount at 0 and suppresses the GST
                // lines.
                double lnCradjdr = 0;
                double lnDramount = 0;
                double lnDrcrsum = 0;
                double lnCgst = 0;
                double lnSgst = 0;
                double lnIgst = 0;
                double lnUgst = 0;
                double lnCgstrate = 0;
                double lnSgstrate = 0;
                double lnIgstrate = 0;
                double lnUgstrate = 0;
                // lnloop is read by Journalline as well as by the loop: Journalline takes
                // transactiondirection from row lnloop - 1, the last row already added. At a party
                // change lnloop points at the new party's first row, so the previous party's last
                // row is used. After the loop, lnloop - 1 is the final row.
                Int32 lnloop = 0;

                // The local function captures lcVoucherno, lcCurrpartycode and lnloop and reads
                // their values at call time, so the flush code must write before those variables
                // move on to the next party. It joins voucher number, journal date, exchange code,
                // tnSpecialvallan, book type code, current party code, tcSpecialjv, ledger code,
                // amount, the given separator text and the four narration lines with "|". It then
                // appends StringTable texts around transactiondirection and the angle flag.
                string Journalline(string tcLedgercode, double tnAmount, string tcAmountseparator)
                {
                    return lcVoucherno + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|"
                        + tcSpecialbooktypecode + "|" + lcCurrpartycode + "|" + tcSpecialjv + "|" + tcLedgercode + "|" + tnAmount.ToString()
                        + tcAmountseparator + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4
                        + StringTable.ReadString(1437054) + Convert.ToString(Getvalidrows.Rows[lnloop - 1]["transactiondirection"])
                        + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "I" : "*") + StringTable.ReadString(1437072);
                }

                while (lnloop <= (Getvalidrows.Rows.Count - 1))
                {

                    // A group ends when party_code differs from the previous row or when no
                    // previous code exists yet. The first row therefore always starts a group, and
                    // so does every row after one whose party_code is empty or null, since
                    // Convert.ToString turns DBNull into an empty string.
                    if ((lcPrevpartycode != Convert.ToString(Getvalidrows.Rows[lnloop]["party_code"])) || (string.IsNullOrEmpty(lcPrevpartycode)))
                    {
                        // The finished party is written only when its interest total is nonzero
                        // and above tnChargeabove. For example, take interest rows of 30 and 50,
                        // tnChargeabove 75, and CGST and SGST rates of 9. The total is 80, CGST
                        // and SGST are each Math.Round(80*9/100, 2) = 7.2, and lnDrcrsum is 14.4.
                        // The party line then carries 94.4 with one separator text, and the
                        // offset, CGST and SGST lines carry 80, 7.2 and 7.2 with the other.
                        if ((lnDramount != 0) && (lnDramount > tnChargeabove))
                        {
                            lnCgst = lnCgst + Math.Round(lnDramount * lnCgstrate / 100, 2);
                            lnSgst = lnSgst + Math.Round(lnDramount * lnSgstrate / 100, 2);
                            lnIgst = lnIgst + Math.Round(lnDramount * lnIgstrate / 100, 2);
                            lnUgst = lnUgst + Math.Round(lnDramount * lnUgstrate / 100, 2);
                            lnDrcrsum = lnDrcrsum + lnCgst + lnSgst + lnIgst + lnUgst;
                            sw.WriteLine(Journalline(lcPrevpartycode, lnDramount + lnDrcrsum, StringTable.ReadString(487790)));
                            if (lnCradjdr != 0)
                            {
                                sw.WriteLine(Journalline(tcOffsetaccount, lnCradjdr, StringTable.ReadString(487710)));
                            }
                            if (lnCgst != 0)
                            {
                                sw.WriteLine(Journalline(tcCgstoffsetaccount, lnCgst, StringTable.ReadString(487710)));
                            }
                            if (lnSgst != 0)
                            {
                                sw.WriteLine(Journalline(tcSgstoffsetaccount, lnSgst, StringTable.ReadString(487710)));
                            }
                            if (lnIgst != 0)
                            {
                                sw.WriteLine(Journalline(tcIgstoffsetaccount, lnIgst, StringTable.ReadString(487710)));
                            }
                            if (lnUgst != 0)
                            {
                                sw.WriteLine(Journalline(tcUgstoffsetaccount, lnUgst, StringTable.ReadString(487710)));
                            }
                        }
                        // Accumulators and the voucher number move to the new party only after the
                        // previous party's lines are written. Moving these lines above the flush
                        // would write the old party's amounts under the new voucher and party
                        // code.
                        lnCradjdr = 0;
                        lnVchno = lnVchno + 1;
                        lcVchno = lnVchno.ToString().Trim();
                        lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcVchno.PadLeft(7, '0');

                        // The party field in each journal line comes from a column whose name is
                        // read from StringTable, while the ledger code on the party's own line is
                        // party_code.
                        lcCurrpartycode = Convert.ToString(Getvalidrows.Rows[lnloop][StringTable.ReadString(487654)]);
                        lnDramount = 0;
                        lnDrcrsum = 0;
                        lnCgst = 0;
                        lnSgst = 0;
                        lnIgst = 0;
                        lnUgst = 0;
                        // Rates come from the first row of each party and are kept for all of that
                        // party's rows.
                        if (tnApplygst == 1)
                        {
                            lnCgstrate = Convert.ToDouble(Getvalidrows.Rows[lnloop]["cgstrate"]);
                            lnSgstrate = Convert.ToDouble(Getvalidrows.Rows[lnloop]["sgstrate"]);
                            lnIgstrate = Convert.ToDouble(Getvalidrows.Rows[lnloop]["igstrate"]);
                            lnUgstrate = Convert.ToDouble(Getvalidrows.Rows[lnloop]["ugstrate"]);
                        }
                        lcPrevpartycode = Convert.ToString(Getvalidrows.Rows[lnloop]["party_code"]);
                    }
                    // Both codes are refreshed on every row, so after the loop they describe the
                    // last row and the final flush below uses them.
                    lcPrevpartycode = Convert.ToString(Getvalidrows.Rows[lnloop]["party_code"]);
                    lcCurrpartycode = Convert.ToString(Getvalidrows.Rows[lnloop][StringTable.ReadString(487654)]);
                    // The filter kept only positive interestamount values, so both totals only
                    // grow within a group.
                    lnDramount = lnDramount + Convert.ToDouble(Getvalidrows.Rows[lnloop]["interestamount"]);
                    lnCradjdr = lnCradjdr + Convert.ToDouble(Getvalidrows.Rows[lnloop]["interestamount"]);
                    lnloop = lnloop + 1;
                }

                // The last party is flushed here because the loop only writes a group when the
                // next one starts. If the filter left no rows, the loop never runs, every total
                // stays 0 and the file is created empty. The offset line has its own threshold
                // test, which matches the party test because both totals hold the same sum. The
                // GST amounts can only be nonzero if the block above ran.
                if ((lnDramount != 0) && (lnDramount > tnChargeabove))
                {
                    lnCgst = lnCgst + Math.Round(lnDramount * lnCgstrate / 100, 2);
                    lnSgst = lnSgst + Math.Round(lnDramount * lnSgstrate / 100, 2);
                    lnIgst = lnIgst + Math.Round(lnDramount * lnIgstrate / 100, 2);
                    lnUgst = lnUgst + Math.Round(lnDramount * lnUgstrate / 100, 2);
                    lnDrcrsum = lnDrcrsum + lnCgst + lnSgst + lnIgst + lnUgst;
                    sw.WriteLine(Journalline(lcPrevpartycode, lnDramount + lnDrcrsum, StringTable.ReadString(487790)));
                }
                if ((lnCradjdr != 0) && (lnCradjdr > tnChargeabove))
                {
                    sw.WriteLine(Journalline(tcOffsetaccount, lnCradjdr, StringTable.ReadString(487710)));
                }
                if (lnCgst != 0)
                {
                    sw.WriteLine(Journalline(tcCgstoffsetaccount, lnCgst, StringTable.ReadString(487710)));
                }
                if (lnSgst != 0)
                {
                    sw.WriteLine(Journalline(tcSgstoffsetaccount, lnSgst, StringTable.ReadString(487710)));
                }
                if (lnIgst != 0)
                {
                    sw.WriteLine(Journalline(tcIgstoffsetaccount, lnIgst, StringTable.ReadString(487710)));
                }
                if (lnUgst != 0)
                {
                    sw.WriteLine(Journalline(tcUgstoffsetaccount, lnUgst, StringTable.ReadString(487710)));
                }

                // A second lookup reuses tblidentifyvoucher after Clear and passes the last
                // voucher number used, or the base number if no group started. The code only
                // checks that it returns a row. If none comes back, the method returns null with
                // msgvoucherconfignotfound, the file already written stays on disk and
                // tcOutputfile remains null.
                tblidentifyvoucher.Clear();
                lcSqlcommand = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''")
                    + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487436) + lnVchno.ToString() + StringTable.ReadString(1437464);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                int lnFilCount3 = loLdcommon.moDataadapter.Fill(tblidentifyvoucher);

                if (tblidentifyvoucher.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "msgvoucherconfignotfound";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    sw?.Dispose();
                    Getvalidrows?.Dispose();
                    tblidentifyvoucher?.Dispose();
                    tblSetupParameters?.Dispose();
                    Getvalidrows = null;
                    tblidentifyvoucher = null;
                    tblSetupParameters = null;
                    tblRecords?.Dispose();
                    tblRecords = null;
                    return null;
                }

                // Closing flushes the buffered lines. The file is complete only after this, and
                // tcOutputfile is set only afterwards.
                if (sw != null)
                {
                    sw.Close();
                }

                tcOutputfile = FilePath;

                // tblClientmaster holds party_code, client_name and the StringTable-named party
                // column for every filtered row. Distinct is false, so a party with several
                // interest rows appears several times.
                tblClientmaster = Getvalidrows.DefaultView.ToTable(StringTable.ReadString(1437521), false,
                    new string[] { "party_code", "client_name", StringTable.ReadString(487654) });

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                sw?.Dispose();
                Getvalidrows?.Dispose();
                tblidentifyvoucher?.Dispose();
                tblSetupParameters?.Dispose();
                Getvalidrows = null;
                tblidentifyvoucher = null;
                tblSetupParameters = null;
                // The count reported covers all fetched rows. The returned tblRecords still holds
                // them all, since RowFilter only affects its DefaultView, and it is handed to the
                // caller without being disposed.
                loLdcommon.gcErrormessage = "numorecordfetched," + tblRecords.Rows.Count.ToString();
                return tblRecords;
            }


            catch (System.Exception _Ex)
            {
                string lcTrackstr = string.Empty;

                // The line-number text is taken only when the stack trace contains "line " after
                // its first character. The substring starts 6 characters past the index of a
                // StringTable text, so if that text is absent IndexOf gives -1 and the substring
                // starts at index 5.
                if (Regex.IsMatch(_Ex.StackTrace, "line "))
                {
                    if (Regex.Match(_Ex.StackTrace, "line ").Index > 0)
                    {
                        lcTrackstr = Convert.ToString(_Ex.StackTrace.Substring(_Ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "msgerrorwhileexecution," + _Ex.Message + System.Environment.NewLine + "`" + MethodBase.GetCurrentMethod().Name + " Existing on Line Number" +
                        lcTrackstr;
                // lcSqlcommand holds whichever SQL text was assigned last before the failure: the
                // main query or a voucher lookup.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, _Ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlcommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // The finally block runs after every return, including the early ones, so gcConn
                // and moDataadapter are disposed and set to null each time. The caller must assign
                // a new open connection before the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        /// <summary>
        /// Checks the XML file path, reads its parties, loads client rows by a query built only
        /// from StringTable text, and appends a row for each XML party missing from them. Returns a
        /// copy of the merged table, or null with gcErrormessage set on failure.
        /// </summary>
        public DataTable Interestdigitalclifilter(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection,
          int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath,
          int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter,
          string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract,
          double tnStartcontractno, double tnEndcontractno, string tcContractselfilter, int tnIgnoresubbroker, string tcSpanIntxmlfile)
        {
            // Still null in the catch if the failure came before the query text was built.
            string lcSqlcommand = null;

            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "msgconnservernotopen";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "msgplatfordincompatble";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // File.Exists also returns false for a null or empty path, so those cases end here
                // with this message rather than an exception.
                if (!File.Exists(tcSpanIntxmlfile))
                {
                    loLdcommon.gcErrormessage = "File in path " + tcSpanIntxmlfile + " is not found.  Please check and try again.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                DataTable tblSpanInterestxml = new DataTable();
                // ReadXml loads the file's rows into the empty table, using an inline schema if
                // the file has one and inferring columns otherwise. The code below needs
                // party_code, client_name, sec_payin and the other columns it reads. An empty
                // result ends with a StringTable message.
                XmlReadMode xmlr = tblSpanInterestxml.ReadXml(tcSpanIntxmlfile);

                if (tblSpanInterestxml.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(982960);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblSpanInterestxml?.Dispose();
                    tblSpanInterestxml = null;
                    return null;
                }
                DataTable tblClientVal = new DataTable();
                lcSqlcommand = Getsqltext(983067, 983132, 983195, 983260, 983325, 983392, 983461, 983526, 983593, 983662, 983729,
                    983790, 983857, 983920, 983987, 984056, 984101, 984162, 984223, 984294, 617242, 984355);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                int lnFilvalCount = loLdcommon.moDataadapter.Fill(tblClientVal);
                // The primary key is one column whose name comes from StringTable text, and
                // Rows.Find below matches XML party_code values against it. Setting the key throws
                // if the query returned duplicate or null values in that column, which ends in the
                // catch.
                tblClientVal.PrimaryKey = new DataColumn[] { tblClientVal.Columns[StringTable.ReadString(984398)] };

                for (int lnLoop = 0; lnLoop <= tblSpanInterestxml.Rows.Count - 1; lnLoop++)
                {
                    // Only parties missing from the table are added. Each added row joins the key
                    // index, so a party listed twice in the XML is added once.
                    if (tblClientVal.Rows.Find(tblSpanInterestxml.Rows[lnLoop]["party_code"]) == null)
                    {
                        string lcFileName = string.Empty;
                        // The per-party path is tcFilepath, a backslash, delv_, the transaction
                        // date as yyyyMMdd, an underscore, the trimmed party code and .xml. For
                        // folder F and party code " AB1 " it is F\delv_<yyyyMMdd>_AB1.xml.
                        lcFileName = tcFilepath + "\\delv_" + tdTransactiondate.ToString("yyyyMMdd") + "_" + Convert.ToString(tblSpanInterestxml.Rows[lnLoop]["party_code"]).Trim() + ".xml";

                        // Every column set here must exist in the query result, or the indexer
                        // throws and the call ends in the catch. Firm and year come from
                        // loLdcommon and execid is fixed as SPAN. clienttotbrok and nodebrokerage
                        // are 0, several text fields are empty, and the remaining values are
                        // copied from the XML row.
                        DataRow dr = tblClientVal.NewRow();
                        dr["firm_id"] = loLdcommon.gcFirmnumber;
                        dr["fin_year"] = loLdcommon.gcFinancialyear;
                        dr[StringTable.ReadString(984398)] = tblSpanInterestxml.Rows[lnLoop]["party_code"];
                        dr[StringTable.ReadString(984468)] = tblSpanInterestxml.Rows[lnLoop]["client_name"];
                        dr["execid"] = "SPAN";

                        dr["trade_date"] = tdTransactiondate;
                        dr["sec_payin_string"] = "";
                        dr["funs_payin_string"] = "";

                        dr["clienttotbrok"] = 0;
                        dr["filename"] = lcFileName;
                        dr["printfilename"] = "";
                        dr[StringTable.ReadString(984566)] = "";

                        dr["sec_payin"] = tblSpanInterestxml.Rows[lnLoop]["sec_payin"];
                        dr[StringTable.ReadString(984602)] = tblSpanInterestxml.Rows[lnLoop][StringTable.ReadString(984621)];
                        dr[StringTable.ReadString(984638)] = tblSpanInterestxml.Rows[lnLoop][StringTable.ReadString(984651)];
                        dr["nodebrokerage"] = 0;
                        dr[StringTable.ReadString(984687)] = tblSpanInterestxml.Rows[lnLoop][StringTable.ReadString(984700)];
                        dr[StringTable.ReadString(984715)] = tblSpanInterestxml.Rows[lnLoop][StringTable.ReadString(487654)];
                        dr[StringTable.ReadString(984730)] = tblSpanInterestxml.Rows[lnLoop][StringTable.ReadString(984730)];

                        // The file column records whether the per-party XML file already exists: a
                        // StringTable text when it does, "Path Not Found" when it does not.
                        if (File.Exists(lcFileName))
                        {
                            dr["file"] = StringTable.ReadString(984768);
                        }
                        else
                        {
                            dr["file"] = "Path Not Found";
                        }

                        tblClientVal.Rows.Add(dr);
                    }
                }
                // Closed here on success; the finally block still disposes the connection object
                // afterwards.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlcommand = null;
                tblSpanInterestxml?.Dispose();
                tblSpanInterestxml = null;
                // No RowFilter is set on this view, so ToTable returns a new table holding every
                // queried row plus the added ones.
                return tblClientVal.DefaultView.ToTable();
            }

            catch (System.Exception _Ex)
            {
                string lcTrackstr = string.Empty;

                if (Regex.IsMatch(_Ex.StackTrace, "line "))
                {
                    if (Regex.Match(_Ex.StackTrace, "line ").Index > 0)
                    {
                        lcTrackstr = Convert.ToString(_Ex.StackTrace.Substring(_Ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "msgerrorwhileexecution," + _Ex.Message + System.Environment.NewLine + "`" +
                        MethodBase.GetCurrentMethod().Name + " Existing on Line Number" + lcTrackstr;

                // lcSqlcommand is null here when the failure happened before the client query was
                // built, for example inside ReadXml.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, _Ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlcommand);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Concatenates the StringTable texts in argument order. An id passed twice inserts its
        /// text twice, and no ids give an empty string. The callers rely on that order to form
        /// valid SQL.
        /// </summary>
        private static string Getsqltext(params int[] taStringids)
        {
            string lcText = string.Empty;
            foreach (int lnStringid in taStringids)
            {
                lcText = lcText + StringTable.ReadString(lnStringid);
            }
            return lcText;
        }
    }
}
