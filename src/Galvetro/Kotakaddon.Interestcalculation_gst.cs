/*
 * Computes interest journal entries, with optional GST, for one firm over a date range and writes
 * them as delimited voucher lines to a text file. Interestcalculation_gst checks the open
 * connection, reads setup and firm rows, builds a branch filter, assembles one large Oracle query
 * from StringTable fragments shaped by its flags, and copies filtered rows into a journal table.
 * Two passes over consecutive rows sharing a code each write one voucher per run, numbered from a
 * counter seeded by the database. All queries share loLdcommon's connection, adapter slot and
 * error message, and the finally block disposes that connection on every exit.
 */
using Business;
using Ldcommon;
using Resources;
using System;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.IO;
using OracleErrortrap;
using System.Reflection;

namespace Galvetro
{
    public partial class Kotakaddon : BllDisposable
    {
        #region GALVETRO GST
        /// <summary>
        /// On success it returns the full interest table, sets tcOutputfile to the written file,
        /// fills tblJvInterest with the filtered journal rows and tblClientmaster with a
        /// three-column copy of them. On any failure it returns null and tcOutputfile is null,
        /// while tblJvInterest keeps its copied rows if a later step fails. The finally block
        /// disposes gcConn and sets it to null, so each call needs a fresh open connection assigned
        /// to loLdcommon beforehand.
        /// </summary>
        public DataTable Interestcalculation_gst(DateTime tdStartdate, DateTime tdEnddate, ldclasslibrary loLdcommon, int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, int tnAngleselection, out string tcOutputfile, int tnActiveclients, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount, int tnApplygst, double tnChargeabove, string tcServicestate, string tcIncomeIntoffsetaccount, int tnIncludePeak, out DataTable tblClientmaster, int tnNetMethod, out DataTable tblJvInterest)
        {
            // ab indexes rows of tblJvInterest in both passes; xx is the running voucher counter,
            // seeded from the voucher query, raised once per written voucher and sent back in the
            // closing query; segmentno is the one segment value every second-pass line carries.
            int ab, segmentno, xx;
            DataTable tblsetups, tblfirms, tblinterestdata, tblMaxvoucherno, tblsegmentvdate;
            // lcAngle and lcinanglecode are branch filter fragments spliced into different parts
            // of the main query, and lcidentifier is a filter list built from sub-branch codes;
            // all three start empty.
            string lcFilepath, lcAngle, lcinanglecode, lcidentifier;
            // lcPrevNarration and lcPreviousCode hold the narration and code of the run being
            // accumulated, and each flush writes them into its lines; lcJvfile is the output path.
            string lcVoucherno, lcTempvoucherno, lcJvfile, lcPrevNarration, lcPreviousCode;
            // Per-run accumulators: lnCurinterest and lnCuroffset grow by the same amount for
            // every row, lnCurjvtotal holds the run's GST total, the four GST amounts are zeroed
            // at each run start, and the four lnPerc rates come from a run's first row when GST
            // applies.
            double lnCuroffset, lnCurinterest, lnCurjvtotal, lncgst, lnsgst, lnigst, lnugst, lnPercgst, lnPercsgst, lnPercigst, lnPercugst;
            // Stays null until the journal file is opened, so cleanup code tests it before
            // closing.
            StreamWriter loSw = null;
            // Declared outside the try so the general catch can log the last query text assembled,
            // even when the failure happens partway through building it or in a later step.
            string tcSql = string.Empty;
            // Both out tables get a value before the try because the catch blocks return without
            // assigning them, and C# requires every out parameter to be assigned on each return
            // path.
            tblClientmaster = null;
            tblJvInterest = null;

            try
            {
                // Cleared first so only the success path, after the file is closed, hands back a
                // path.
                tcOutputfile = null;
                // Nothing is opened here: the caller must supply an already open connection,
                // otherwise the method stops with the message from StringTable entry 1.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected and the connection closed; on a
                // 32-bit OS this check is skipped entirely.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                // The empty table is replaced at once by the table getsetupparameters returns;
                // whether that call worked is judged from gcErrormessage, not from the table.
                tblsetups = new DataTable();
                tblsetups = loLdcommon.getsetupparameters(1, 1);
                // Success is recognised when the first two characters of gcErrormessage equal a
                // fixed StringTable code; on failure the existing message is left in place for the
                // caller. A message shorter than two characters makes Substring throw, which ends
                // in the general catch.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.ReadString(502244))
                {
                    // The setup table is disposed here only on this failure; on success it is
                    // cleared near the end.
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    if (tblsetups != null)
                    {
                        tblsetups.Dispose();
                        tblsetups = null;
                    }

                    return null;
                }
                Convert.ToDateTime(tblsetups.Rows[0][StringTable.ReadString(1394575)]);

                tblfirms = new DataTable();

                // Firm query: fixed fragments with gcFirmnumber concatenated between them; only
                // the first row of the result is read later, for the flag that picks one of two
                // main query bodies.
                tcSql = StringTable.ReadString(1725087);
                tcSql += StringTable.ReadString(1725227);
                tcSql += StringTable.ReadString(1725306) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                // Every query stores its adapter in loLdcommon.moDataadapter, replacing the
                // previous one; the finally block disposes whichever adapter is stored there at
                // the end.
                loLdcommon.moDataadapter = new OracleDataAdapter(tcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblfirms);
                // With no firm row the flag test further down has nothing to read, so the method
                // stops here with its own message.
                if (tblfirms.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1725393);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    if (tblfirms != null)
                    {
                        tblfirms.Dispose();
                        tblfirms = null;
                    }
                    return null;
                }

                // A blank or whitespace-only path falls back to the system temp folder; any other
                // path is used trimmed. A null tcFilepath throws on Trim and ends in the general
                // catch.
                if (tcFilepath.Trim() == "") { lcFilepath = System.IO.Path.GetTempPath(); }
                else { lcFilepath = tcFilepath.Trim(); }
                // If the folder can't be created the method returns null; no message is set at
                // this point.
                if (!loLdcommon.Createdirectory(lcFilepath))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                // All three fragments default to empty, so when the branch test below fails the
                // queries run without any branch filter.
                lcAngle = "";
                lcinanglecode = "";
                lcidentifier = "";

                // Branch filtering applies only when the first character of gcBranchid matches one
                // StringTable value and the whole id differs from another; gnSubho == 1 then
                // chooses the sub-branch lists, and any other value a single-branch filter on
                // gcBranchcode.
                if ((loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089)) && (loLdcommon.gcBranchid != StringTable.ReadString(13092)))
                {
                    if (loLdcommon.gnSubho == 1)
                    {
                        int lnIndex;
                        // Sub-branches are listed inline when the array has at most 75 entries or
                        // the login is individual; larger arrays on a shared login switch to
                        // fragments that embed firm number and user id, so the database resolves
                        // the set itself.
                        if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                        {
                            // Both fragments begin with the same opening piece and get one term
                            // per sub-branch, differing only in the prefix before each code, so
                            // each fits the query it is later spliced into.
                            lcinanglecode = StringTable.ReadString(13103);
                            lcAngle = StringTable.ReadString(13103);
                            for (lnIndex = 0; lnIndex <= (loLdcommon.gaSubbranchho.Length - 1); lnIndex++)
                            {
                                // Each element adds one term to each fragment, and the same
                                // closing fragment ends the term in both lists.
                                lcinanglecode += StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lnIndex] + StringTable.ReadString(375);
                                lcAngle += StringTable.ReadString(1394598) + loLdcommon.gaSubbranchho[lnIndex] + StringTable.ReadString(375);
                                // Joining rule: a connector follows a term when the next element
                                // is non-blank; a blank next element closes the list and stops the
                                // loop, and the last element closes it too. Example: elements A,
                                // B, blank, C yield terms for A and B with one connector between
                                // them, then the closing piece; C is never reached.
                                if (lnIndex + 1 <= (loLdcommon.gaSubbranchho.Length - 1))
                                {
                                    if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != string.Empty)
                                    {
                                        lcinanglecode += StringTable.ReadString(13149);
                                        lcAngle += StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcinanglecode += StringTable.ReadString(13158);
                                        lcAngle += StringTable.ReadString(13158);
                                        // The break stops at the first blank element, so entries
                                        // after it are ignored even if they are non-blank.
                                        break;
                                    }
                                }
                                else
                                {
                                    lcinanglecode += StringTable.ReadString(13158);
                                    lcAngle += StringTable.ReadString(13158);
                                }
                            }

                            // If any of the eight filter flags is 1, a third list, lcidentifier,
                            // is built from gaSubbranchcode with the same joining rule; its column
                            // prefix depends on which flag is set.
                            if (loLdcommon.gnFamilyfilter == 1 ||
                                loLdcommon.gnSubFamilyfilter == 1 ||
                                loLdcommon.gnDealerfilter == 1 ||
                                loLdcommon.gnTeamleaderfilter == 1 ||
                                loLdcommon.gnIntroducerfilter == 1 ||
                                loLdcommon.gnRelationshipfilter == 1 ||
                                loLdcommon.gnCurDealerfilter == 1 ||
                                loLdcommon.gnCrossdealerfilter == 1)
                            {
                                lcidentifier += StringTable.ReadString(13103);
                                for (lnIndex = 0; lnIndex <= (loLdcommon.gaSubbranchcode.Length - 1); lnIndex++)
                                {
                                    // The flags are tested in a fixed order and the first one set
                                    // wins, so with family and dealer both set only the family
                                    // prefix is used. Cross-dealer writes each code twice around a
                                    // joining fragment. The final else is reached only when the
                                    // relationship flag is the one set, since the enclosing test
                                    // guarantees one of the eight.
                                    if (loLdcommon.gnFamilyfilter == 1) lcidentifier += StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else if (loLdcommon.gnSubFamilyfilter == 1) lcidentifier += StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else if (loLdcommon.gnDealerfilter == 1) lcidentifier += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else if (loLdcommon.gnCurDealerfilter == 1) lcidentifier += StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else if (loLdcommon.gnCrossdealerfilter == 1) lcidentifier += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(13323) +
                                        loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else if (loLdcommon.gnTeamleaderfilter == 1) lcidentifier += StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else if (loLdcommon.gnIntroducerfilter == 1) lcidentifier += StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);
                                    else lcidentifier += StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);

                                    // Same rule as the lists above: a connector before a non-blank
                                    // next code, the closing piece and a stop at a blank one, and
                                    // the closing piece after the last code.
                                    if (lnIndex + 1 <= (loLdcommon.gaSubbranchcode.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnIndex + 1].Trim() != string.Empty) lcidentifier += StringTable.ReadString(13149);
                                        else { lcidentifier += StringTable.ReadString(13158); break; }
                                    }
                                    else
                                    {
                                        lcidentifier += StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For large lists both fragments carry the firm number and user id
                            // instead of the codes; the two fragments differ only in their opening
                            // piece.
                            lcinanglecode = StringTable.ReadString(525160);
                            lcinanglecode += StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                            lcinanglecode += StringTable.ReadString(364768);
                            lcAngle = StringTable.ReadString(1394643);
                            lcAngle += StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                            lcAngle += StringTable.ReadString(364768);
                        }
                    }
                    else
                    {
                        // Without sub-branch handling both fragments filter on the single
                        // gcBranchcode.
                        lcinanglecode = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        lcAngle = StringTable.ReadString(1394825) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                    }
                }

                // The main query is built from StringTable fragments; the only run-time values
                // spliced in are firm number, gnFinancialyear, lcAngle and lcinanglecode, start
                // and end dates, the escaped service state and tnChargeabove. Its shape depends on
                // the firm row flag, tnAngleselection, tcServicestate and tnNetMethod, and
                // tnActiveclients can add one fragment.
                tcSql = string.Empty;
                tcSql += StringTable.ReadString(1725466) + StringTable.ReadString(1725515) + StringTable.ReadString(1725606);
                tcSql += StringTable.ReadString(1725703) + StringTable.ReadString(1725810);
                tcSql += StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1265805);
                tcSql += StringTable.ReadString(1726087);
                tcSql += StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1265805);
                tcSql += StringTable.ReadString(1726208);
                tcSql += StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1726329);
                tcSql += StringTable.ReadString(1726420);
                tcSql += StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1726519);
                tcSql += StringTable.ReadString(1726610) + StringTable.ReadString(1726707) + StringTable.ReadString(1726899);
                tcSql += StringTable.ReadString(74556) + StringTable.ReadString(1727008) + StringTable.ReadString(1727148);
                tcSql += StringTable.ReadString(1727406) + StringTable.ReadString(143497) + StringTable.ReadString(1727505);
                tcSql += StringTable.ReadString(1727647) + StringTable.ReadString(1727734) + StringTable.ReadString(1727859);
                tcSql += StringTable.ReadString(1727964) + StringTable.ReadString(68626) + StringTable.ReadString(1728067);
                tcSql += StringTable.ReadString(1728194) + StringTable.ReadString(1728346) + StringTable.ReadString(1728488);
                tcSql += StringTable.ReadString(64390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // lcAngle is spliced here and again further on, while lcinanglecode appears once
                // next to the firm filter; an empty fragment just leaves those places without a
                // branch filter.
                tcSql += StringTable.ReadString(64483) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcAngle;
                // Every date goes through the same format string from StringTable entry 435, so
                // all date literals in the query share one text form; the journal date written to
                // the file uses it too.
                tcSql += StringTable.ReadString(1728656) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                tcSql += StringTable.ReadString(1728761) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                tcSql += StringTable.ReadString(1728872);
                tcSql += StringTable.ReadString(1729186) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                tcSql += StringTable.ReadString(1399583) + StringTable.ReadString(1729297) + StringTable.ReadString(1729356);
                tcSql += StringTable.ReadString(1729516);
                tcSql += StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398866);
                tcSql += StringTable.ReadString(1729627) + StringTable.ReadString(1729754) + StringTable.ReadString(1729871);
                tcSql += StringTable.ReadString(68626);
                tcSql += StringTable.ReadString(64390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcSql += StringTable.ReadString(64483) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcAngle;
                tcSql += StringTable.ReadString(1399240) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                tcSql += StringTable.ReadString(1399349);
                tcSql += StringTable.ReadString(1399474) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                tcSql += StringTable.ReadString(1399583) + StringTable.ReadString(1298462) + StringTable.ReadString(1729986);
                tcSql += StringTable.ReadString(1730077) + StringTable.ReadString(1730164) + StringTable.ReadString(1730257);
                tcSql += StringTable.ReadString(1730320);
                tcSql += StringTable.ReadString(1730385) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcSql += StringTable.ReadString(1730480) + StringTable.ReadString(1730618) + StringTable.ReadString(1730689);
                tcSql += StringTable.ReadString(1730825) + StringTable.ReadString(1731047) + StringTable.ReadString(1731128);
                tcSql += StringTable.ReadString(1731217) + StringTable.ReadString(1731292);
                // The flag from the firm row picks one of two query bodies. Convert.ToInt16 throws
                // on a database null, which ends in the general catch.
                if (Convert.ToInt16(tblfirms.Rows[0][StringTable.ReadString(1731319)]) == 1)
                {
                    tcSql += StringTable.ReadString(1731360) + StringTable.ReadString(1731381) + StringTable.ReadString(1731531);
                    tcSql += StringTable.ReadString(1731612) + loLdcommon.gcFirmnumber + StringTable.ReadString(1731709);
                    tcSql += StringTable.ReadString(1731720) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    tcSql += StringTable.ReadString(1731833) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    tcSql += StringTable.ReadString(606946) + StringTable.ReadString(1731946);
                    tcSql += StringTable.ReadString(1401434) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401519);
                    tcSql += StringTable.ReadString(1401610);
                    tcSql += StringTable.ReadString(1401669) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                    tcSql += StringTable.ReadString(149664) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401801);
                    tcSql += StringTable.ReadString(1731967) + StringTable.ReadString(1732012) + StringTable.ReadString(1732176);
                    tcSql += StringTable.ReadString(1732217) + StringTable.ReadString(1732264) + StringTable.ReadString(1732359);
                    tcSql += StringTable.ReadString(1407751) + StringTable.ReadString(1732430) + StringTable.ReadString(1732568);
                    tcSql += StringTable.ReadString(1732647) + StringTable.ReadString(1732789) + StringTable.ReadString(1732941);
                    tcSql += StringTable.ReadString(1733014) + StringTable.ReadString(1733071);
                    tcSql += StringTable.ReadString(1733211) + loLdcommon.gcFirmnumber + StringTable.ReadString(1731709);
                    tcSql += StringTable.ReadString(1733308);
                }
                else
                {
                    tcSql += StringTable.ReadString(1400803) + StringTable.ReadString(1400832) + StringTable.ReadString(1400905);
                    tcSql += StringTable.ReadString(1401010);
                    tcSql += StringTable.ReadString(1401077) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    tcSql += StringTable.ReadString(1401168) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    tcSql += StringTable.ReadString(1401273) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    tcSql += StringTable.ReadString(1401378) + StringTable.ReadString(1401405);
                    tcSql += StringTable.ReadString(1401434) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401519);
                    tcSql += StringTable.ReadString(1401610);
                    tcSql += StringTable.ReadString(1401669) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                    tcSql += StringTable.ReadString(149664) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401801);
                    tcSql += StringTable.ReadString(1401848) + StringTable.ReadString(1400832) + StringTable.ReadString(1401901);
                    tcSql += StringTable.ReadString(1402018) + StringTable.ReadString(1402131) + StringTable.ReadString(1402240);
                    tcSql += StringTable.ReadString(1402370) + StringTable.ReadString(1402508) + StringTable.ReadString(1401010);
                    tcSql += StringTable.ReadString(1402644) + StringTable.ReadString(1402717) + StringTable.ReadString(1402875);
                    tcSql += StringTable.ReadString(1403031) + StringTable.ReadString(1403179) + StringTable.ReadString(1403286);
                    tcSql += StringTable.ReadString(1403399) + StringTable.ReadString(1403458) + StringTable.ReadString(1403602);
                    tcSql += StringTable.ReadString(1403740) + StringTable.ReadString(1403831) + StringTable.ReadString(1403999);
                    tcSql += StringTable.ReadString(1404165);
                    tcSql += StringTable.ReadString(1404329) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    tcSql += StringTable.ReadString(1401273) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    tcSql += StringTable.ReadString(1404521) + StringTable.ReadString(1404620) + StringTable.ReadString(1404717);
                    tcSql += StringTable.ReadString(1404812) + StringTable.ReadString(1404907) + StringTable.ReadString(1404930);
                    tcSql += StringTable.ReadString(1404981) + StringTable.ReadString(1405104) + StringTable.ReadString(1405223);
                    tcSql += StringTable.ReadString(1405332) + StringTable.ReadString(1733460) + StringTable.ReadString(839942);
                    tcSql += StringTable.ReadString(1733600) + StringTable.ReadString(1733742) + StringTable.ReadString(1405721);
                    tcSql += StringTable.ReadString(168315) + StringTable.ReadString(443388) + StringTable.ReadString(1405865);
                    tcSql += StringTable.ReadString(346731) + StringTable.ReadString(1405936) + StringTable.ReadString(1406084);
                    tcSql += StringTable.ReadString(1405721) + StringTable.ReadString(168315) + StringTable.ReadString(443388);
                    tcSql += StringTable.ReadString(1406228) + StringTable.ReadString(1406295) + StringTable.ReadString(1406360);
                    tcSql += StringTable.ReadString(1406411) + StringTable.ReadString(1403740);
                    tcSql += StringTable.ReadString(1406538) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    tcSql += StringTable.ReadString(1406645) + StringTable.ReadString(1406787) + StringTable.ReadString(1406949);
                    tcSql += StringTable.ReadString(1407046) + StringTable.ReadString(1733886) + StringTable.ReadString(1407268);
                    tcSql += StringTable.ReadString(1407337) + StringTable.ReadString(1407390) + StringTable.ReadString(1407542);
                    tcSql += StringTable.ReadString(326746) + StringTable.ReadString(455323) + StringTable.ReadString(1407688);
                    tcSql += StringTable.ReadString(1407751) + StringTable.ReadString(1407802) + StringTable.ReadString(1407929);
                    tcSql += StringTable.ReadString(1408014) + StringTable.ReadString(1408168) + StringTable.ReadString(1408255);
                    tcSql += StringTable.ReadString(1408342) + StringTable.ReadString(1408504) + StringTable.ReadString(1408617);
                    tcSql += StringTable.ReadString(1408680);
                    tcSql += StringTable.ReadString(1408767) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    tcSql += StringTable.ReadString(1408848) + StringTable.ReadString(1408978) + StringTable.ReadString(1409101);
                }
                tcSql += StringTable.ReadString(1734003) + StringTable.ReadString(1734044) + StringTable.ReadString(1734111);
                tcSql += StringTable.ReadString(3381) + StringTable.ReadString(1734206) + StringTable.ReadString(1734287);
                tcSql += StringTable.ReadString(1734380) + StringTable.ReadString(1734477) + StringTable.ReadString(1734576);
                tcSql += StringTable.ReadString(1734691) + StringTable.ReadString(1734814) + StringTable.ReadString(1734905);
                tcSql += StringTable.ReadString(1735012) + StringTable.ReadString(1735105);
                // tnAngleselection == 2 adds extra fragments here and again near the firm filter;
                // any other value leaves both places unchanged.
                if (tnAngleselection == 2)
                {
                    tcSql += StringTable.ReadString(1411004) + StringTable.ReadString(1411105) + StringTable.ReadString(1411245);
                    tcSql += StringTable.ReadString(1411385) + StringTable.ReadString(1411525) + StringTable.ReadString(1411648);
                    tcSql += StringTable.ReadString(1411753) + StringTable.ReadString(1411889) + StringTable.ReadString(1412012);
                    tcSql += StringTable.ReadString(1412144) + StringTable.ReadString(1412284) + StringTable.ReadString(1412414);
                    tcSql += StringTable.ReadString(1412544) + StringTable.ReadString(1412676) + StringTable.ReadString(1412775);
                    tcSql += StringTable.ReadString(1412880) + StringTable.ReadString(1412985);
                }
                // A null or empty service state uses fixed fragments only; otherwise the state is
                // escaped once and spliced into eight places in the query text.
                if (string.IsNullOrEmpty(tcServicestate))
                {
                    tcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1413325);
                    tcSql += StringTable.ReadString(1413467) + StringTable.ReadString(581353) + StringTable.ReadString(1413121);
                    tcSql += StringTable.ReadString(1413584) + StringTable.ReadString(1413728) + StringTable.ReadString(581680);
                    tcSql += StringTable.ReadString(449939) + StringTable.ReadString(351347) + StringTable.ReadString(449939);
                    tcSql += StringTable.ReadString(1413843);
                    tcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1413325);
                    tcSql += StringTable.ReadString(1413728) + StringTable.ReadString(581680) + StringTable.ReadString(581867);
                    tcSql += StringTable.ReadString(1413121) + StringTable.ReadString(1413584) + StringTable.ReadString(1413728);
                    tcSql += StringTable.ReadString(581680) + StringTable.ReadString(449939) + StringTable.ReadString(351347);
                    tcSql += StringTable.ReadString(449939) + StringTable.ReadString(1413920);
                    tcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1413325);
                    tcSql += StringTable.ReadString(1413467) + StringTable.ReadString(449939) + StringTable.ReadString(1413121);
                    tcSql += StringTable.ReadString(1413584) + StringTable.ReadString(1413467) + StringTable.ReadString(583301);
                    tcSql += StringTable.ReadString(351347) + StringTable.ReadString(449939) + StringTable.ReadString(1413997);
                    tcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1414074);
                    tcSql += StringTable.ReadString(1414214) + StringTable.ReadString(582173) + StringTable.ReadString(1414327);
                    tcSql += StringTable.ReadString(1413121) + StringTable.ReadString(1413584) + StringTable.ReadString(1413728);
                    tcSql += StringTable.ReadString(581680) + StringTable.ReadString(449939) + StringTable.ReadString(351347);
                    tcSql += StringTable.ReadString(449939) + StringTable.ReadString(1414432);
                }
                else
                {
                    // Escaped once up front so any single quote in the state is doubled before it
                    // is placed in the query text.
                    string lcServicestate = Escapeliteral(tcServicestate);
                    tcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582683);
                    tcSql += StringTable.ReadString(581353) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                    tcSql += StringTable.ReadString(975374) + StringTable.ReadString(954612) + StringTable.ReadString(391553);
                    tcSql += StringTable.ReadString(954612) + StringTable.ReadString(1414542);
                    tcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582912);
                    tcSql += StringTable.ReadString(975374) + StringTable.ReadString(975590) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                    tcSql += StringTable.ReadString(975374) + StringTable.ReadString(954612) + StringTable.ReadString(391553);
                    tcSql += StringTable.ReadString(954612) + StringTable.ReadString(1414617);
                    tcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582683);
                    tcSql += StringTable.ReadString(954612) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582683);
                    tcSql += StringTable.ReadString(975782) + StringTable.ReadString(391553) + StringTable.ReadString(954612);
                    tcSql += StringTable.ReadString(1414692);
                    tcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975974) + lcServicestate + StringTable.ReadString(582912);
                    tcSql += StringTable.ReadString(976114) + StringTable.ReadString(976241) + StringTable.ReadString(974886);
                    tcSql += StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                    tcSql += StringTable.ReadString(975374) + StringTable.ReadString(954612) + StringTable.ReadString(391553);
                    tcSql += StringTable.ReadString(954612) + StringTable.ReadString(1414767);
                }
                tcSql += StringTable.ReadString(1735224) + StringTable.ReadString(1735273) + StringTable.ReadString(1735352);
                tcSql += StringTable.ReadString(1735465) + StringTable.ReadString(1735570) + StringTable.ReadString(1735641);
                tcSql += StringTable.ReadString(1735764) + StringTable.ReadString(1735879) + StringTable.ReadString(1735954);
                tcSql += StringTable.ReadString(1736081) + StringTable.ReadString(1736200) + StringTable.ReadString(1736271);
                tcSql += StringTable.ReadString(1736380) + StringTable.ReadString(1736481) + StringTable.ReadString(1736608);
                tcSql += StringTable.ReadString(1736746);
                if (tnAngleselection == 2)
                {
                    tcSql += StringTable.ReadString(1115179) + StringTable.ReadString(1736876) + StringTable.ReadString(1736987);
                }
                tcSql += StringTable.ReadString(1737090) + StringTable.ReadString(1737203);
                // The firm filter and lcinanglecode are spliced together, so the sub-branch list
                // or subquery restricts this part of the query as well.
                tcSql += StringTable.ReadString(1324203) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) + lcinanglecode;
                tcSql += StringTable.ReadString(1737417);
                // Only the value 1 adds this fragment; every other value leaves it out.
                if (tnActiveclients == 1)
                {
                    tcSql += StringTable.ReadString(1220526);
                }
                tcSql += StringTable.ReadString(17069) + StringTable.ReadString(1417756) + StringTable.ReadString(1737506);
                tcSql += StringTable.ReadString(1737636) + StringTable.ReadString(1737723) + StringTable.ReadString(1737836);
                tcSql += StringTable.ReadString(1737947) + StringTable.ReadString(1738050) + StringTable.ReadString(1418553);
                tcSql += StringTable.ReadString(1738188) + StringTable.ReadString(1738241) + StringTable.ReadString(1738375);
                tcSql += StringTable.ReadString(1418969) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcSql += StringTable.ReadString(1419058) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                tcSql += StringTable.ReadString(1419161) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                tcSql += StringTable.ReadString(1419264) + StringTable.ReadString(1738492) + StringTable.ReadString(1738531);
                tcSql += StringTable.ReadString(1738598) + StringTable.ReadString(1738836) + StringTable.ReadString(1739052);
                tcSql += StringTable.ReadString(1739169) + StringTable.ReadString(1739286) + StringTable.ReadString(1739416);
                tcSql += StringTable.ReadString(1739546) + StringTable.ReadString(1739659) + StringTable.ReadString(1739780);
                tcSql += StringTable.ReadString(1739914) + StringTable.ReadString(1739979) + StringTable.ReadString(1740044);
                tcSql += StringTable.ReadString(1740143) + StringTable.ReadString(1740277) + StringTable.ReadString(1740400);
                tcSql += StringTable.ReadString(1740471) + StringTable.ReadString(1740677) + StringTable.ReadString(1404907);
                tcSql += StringTable.ReadString(1740869) + StringTable.ReadString(1740898) + StringTable.ReadString(1741019);
                tcSql += StringTable.ReadString(1741088) + StringTable.ReadString(1741262) + StringTable.ReadString(1741444);
                tcSql += StringTable.ReadString(1741638);
                tcSql += StringTable.ReadString(488176) + StringTable.ReadString(1741693) + StringTable.ReadString(1741798);
                tcSql += StringTable.ReadString(257816) + StringTable.ReadString(29643) + StringTable.ReadString(1741895);
                tcSql += StringTable.ReadString(488176) + StringTable.ReadString(1741693) + StringTable.ReadString(1741974);
                tcSql += StringTable.ReadString(257816) + StringTable.ReadString(29643) + StringTable.ReadString(1742083);
                tcSql += StringTable.ReadString(488176) + StringTable.ReadString(1741693) + StringTable.ReadString(1741798);
                tcSql += StringTable.ReadString(257816) + StringTable.ReadString(29643) + StringTable.ReadString(1742156);
                tcSql += StringTable.ReadString(1742213) + StringTable.ReadString(1742340) + StringTable.ReadString(176665);
                tcSql += StringTable.ReadString(384246) + StringTable.ReadString(1742472);
                tcSql += StringTable.ReadString(1425137) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425194);
                tcSql += StringTable.ReadString(1425283);
                tcSql += StringTable.ReadString(1425348) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                tcSql += StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425508);
                tcSql += StringTable.ReadString(1742563) + StringTable.ReadString(1742610) + StringTable.ReadString(1742681);
                tcSql += StringTable.ReadString(1742740) + StringTable.ReadString(578827) + StringTable.ReadString(1742791);
                tcSql += StringTable.ReadString(1742872) + StringTable.ReadString(1743086) + StringTable.ReadString(1743222);
                tcSql += StringTable.ReadString(1743358) + StringTable.ReadString(1743479);
                // tnNetMethod == 0 selects one long body; any non-zero value selects the other.
                if (tnNetMethod == 0)
                {
                    tcSql += StringTable.ReadString(1743532) + StringTable.ReadString(1743655) + StringTable.ReadString(1743700);
                    tcSql += StringTable.ReadString(1743827) + StringTable.ReadString(854430) + StringTable.ReadString(1743924);
                    tcSql += StringTable.ReadString(1744037) + StringTable.ReadString(1744164) + StringTable.ReadString(1744304);
                    tcSql += StringTable.ReadString(1744478) + StringTable.ReadString(1744630) + StringTable.ReadString(1744760);
                    tcSql += StringTable.ReadString(1744839) + StringTable.ReadString(1744898) + StringTable.ReadString(1744943);
                    tcSql += StringTable.ReadString(1745008) + StringTable.ReadString(1745142) + StringTable.ReadString(1745251);
                    tcSql += StringTable.ReadString(1745372) + StringTable.ReadString(1745528) + StringTable.ReadString(1745662);
                    tcSql += StringTable.ReadString(1428865) + StringTable.ReadString(1745773) + StringTable.ReadString(1745844);
                    tcSql += StringTable.ReadString(1745959) + StringTable.ReadString(1746095) + StringTable.ReadString(1743655);
                    tcSql += StringTable.ReadString(1743700) + StringTable.ReadString(1746170) + StringTable.ReadString(854430);
                    tcSql += StringTable.ReadString(1743924) + StringTable.ReadString(1744037) + StringTable.ReadString(1744164);
                    tcSql += StringTable.ReadString(1744304) + StringTable.ReadString(1744478) + StringTable.ReadString(1744630);
                    tcSql += StringTable.ReadString(1744760) + StringTable.ReadString(1746360) + StringTable.ReadString(1746512);
                    tcSql += StringTable.ReadString(1746573) + StringTable.ReadString(1745008) + StringTable.ReadString(1745142);
                    tcSql += StringTable.ReadString(1745251) + StringTable.ReadString(1746654) + StringTable.ReadString(1745528);
                    tcSql += StringTable.ReadString(1745662) + StringTable.ReadString(1746810) + StringTable.ReadString(1746976);
                    tcSql += StringTable.ReadString(1745844) + StringTable.ReadString(1745959) + StringTable.ReadString(1747057);
                    tcSql += StringTable.ReadString(1747124) + StringTable.ReadString(1747274) + StringTable.ReadString(1747486);
                    tcSql += StringTable.ReadString(1747557) + StringTable.ReadString(1747693) + StringTable.ReadString(1747843);
                    tcSql += StringTable.ReadString(1748005) + StringTable.ReadString(1748201) + StringTable.ReadString(1748375);
                    tcSql += StringTable.ReadString(1748527) + StringTable.ReadString(1748628) + StringTable.ReadString(1748802);
                    tcSql += StringTable.ReadString(1748885) + StringTable.ReadString(1745008) + StringTable.ReadString(1745142);
                    tcSql += StringTable.ReadString(1745251) + StringTable.ReadString(1746654) + StringTable.ReadString(1745528);
                    tcSql += StringTable.ReadString(1745662) + StringTable.ReadString(1746810) + StringTable.ReadString(1748952);
                    tcSql += StringTable.ReadString(1749031) + StringTable.ReadString(1749154) + StringTable.ReadString(1749298);
                    tcSql += StringTable.ReadString(1749373) + StringTable.ReadString(1749531) + StringTable.ReadString(1749751);
                    tcSql += StringTable.ReadString(1749830) + StringTable.ReadString(1749974) + StringTable.ReadString(1750132);
                    tcSql += StringTable.ReadString(1750302) + StringTable.ReadString(1750506) + StringTable.ReadString(1750688);
                    tcSql += StringTable.ReadString(1750848) + StringTable.ReadString(1750957) + StringTable.ReadString(1751139);
                    tcSql += StringTable.ReadString(1751230) + StringTable.ReadString(1751305) + StringTable.ReadString(1751447);
                    tcSql += StringTable.ReadString(1751564) + StringTable.ReadString(1751694) + StringTable.ReadString(1751858);
                    tcSql += StringTable.ReadString(1752000) + StringTable.ReadString(1752119) + StringTable.ReadString(1752293);
                    tcSql += StringTable.ReadString(1749031) + StringTable.ReadString(1749154) + StringTable.ReadString(1752471);
                    tcSql += StringTable.ReadString(1752649) + StringTable.ReadString(1745142) + StringTable.ReadString(1745251);
                    tcSql += StringTable.ReadString(1746654) + StringTable.ReadString(1745528) + StringTable.ReadString(1745662);
                    tcSql += StringTable.ReadString(1746810) + StringTable.ReadString(1752791) + StringTable.ReadString(1752969);
                    tcSql += StringTable.ReadString(1743700) + StringTable.ReadString(1746170) + StringTable.ReadString(854430);
                    tcSql += StringTable.ReadString(1743924) + StringTable.ReadString(1744037) + StringTable.ReadString(1744164);
                    tcSql += StringTable.ReadString(1744304) + StringTable.ReadString(1744478) + StringTable.ReadString(1744630);
                    tcSql += StringTable.ReadString(1744760) + StringTable.ReadString(1746360) + StringTable.ReadString(1746512);
                    tcSql += StringTable.ReadString(1753022);
                }
                else
                {
                    tcSql += StringTable.ReadString(1753200) + StringTable.ReadString(1753307) + StringTable.ReadString(472027);
                    tcSql += StringTable.ReadString(1753432) + StringTable.ReadString(1753553) + StringTable.ReadString(345492);
                    tcSql += StringTable.ReadString(1753644) + StringTable.ReadString(1753739) + StringTable.ReadString(1753860);
                    tcSql += StringTable.ReadString(1753994) + StringTable.ReadString(1754162) + StringTable.ReadString(1754308);
                    tcSql += StringTable.ReadString(1754431) + StringTable.ReadString(1754504) + StringTable.ReadString(463104);
                    tcSql += StringTable.ReadString(1754557) + StringTable.ReadString(1754616) + StringTable.ReadString(1754731);
                    tcSql += StringTable.ReadString(1754834) + StringTable.ReadString(1754949) + StringTable.ReadString(1755099);
                    tcSql += StringTable.ReadString(1755226) + StringTable.ReadString(1755331) + StringTable.ReadString(1755386);
                    tcSql += StringTable.ReadString(1755451) + StringTable.ReadString(1755570) + StringTable.ReadString(1755687);
                    tcSql += StringTable.ReadString(1755814) + StringTable.ReadString(472027) + StringTable.ReadString(1753432);
                    tcSql += StringTable.ReadString(1755883) + StringTable.ReadString(345492) + StringTable.ReadString(1753644);
                    tcSql += StringTable.ReadString(1753739) + StringTable.ReadString(1753860) + StringTable.ReadString(1753994);
                    tcSql += StringTable.ReadString(1754162) + StringTable.ReadString(1754308) + StringTable.ReadString(1754431);
                    tcSql += StringTable.ReadString(1756065) + StringTable.ReadString(1756209) + StringTable.ReadString(1756264);
                    tcSql += StringTable.ReadString(1756339) + StringTable.ReadString(1754731) + StringTable.ReadString(1754834);
                    tcSql += StringTable.ReadString(1754949) + StringTable.ReadString(1755099) + StringTable.ReadString(1755226);
                    tcSql += StringTable.ReadString(1756454) + StringTable.ReadString(1756612) + StringTable.ReadString(1755451);
                    tcSql += StringTable.ReadString(1755570) + StringTable.ReadString(1755687) + StringTable.ReadString(1756687);
                    tcSql += StringTable.ReadString(1756748) + StringTable.ReadString(1756892) + StringTable.ReadString(996393);
                    tcSql += StringTable.ReadString(1757096) + StringTable.ReadString(1757213) + StringTable.ReadString(1757357);
                    tcSql += StringTable.ReadString(1757513) + StringTable.ReadString(1757703) + StringTable.ReadString(1757871);
                    tcSql += StringTable.ReadString(1758017) + StringTable.ReadString(1758112) + StringTable.ReadString(1758278);
                    tcSql += StringTable.ReadString(476376) + StringTable.ReadString(1756339) + StringTable.ReadString(1754731);
                    tcSql += StringTable.ReadString(1754834) + StringTable.ReadString(1754949) + StringTable.ReadString(1755099);
                    tcSql += StringTable.ReadString(1755226) + StringTable.ReadString(1756454) + StringTable.ReadString(1758355);
                    tcSql += StringTable.ReadString(1758428) + StringTable.ReadString(1758555) + StringTable.ReadString(1758680);
                    tcSql += StringTable.ReadString(1758816) + StringTable.ReadString(1758885) + StringTable.ReadString(1759037);
                    tcSql += StringTable.ReadString(199750) + StringTable.ReadString(1759249) + StringTable.ReadString(1759374);
                    tcSql += StringTable.ReadString(1759526) + StringTable.ReadString(1759690) + StringTable.ReadString(1759888);
                    tcSql += StringTable.ReadString(1760064) + StringTable.ReadString(1760218) + StringTable.ReadString(1760321);
                    tcSql += StringTable.ReadString(1760495) + StringTable.ReadString(1760580) + StringTable.ReadString(1760649);
                    tcSql += StringTable.ReadString(1760772) + StringTable.ReadString(1760883) + StringTable.ReadString(1761006);
                    tcSql += StringTable.ReadString(1761164) + StringTable.ReadString(1761300) + StringTable.ReadString(1761413);
                    tcSql += StringTable.ReadString(1761579) + StringTable.ReadString(1758428) + StringTable.ReadString(1758555);
                    tcSql += StringTable.ReadString(1758680) + StringTable.ReadString(1761751) + StringTable.ReadString(1761925);
                    tcSql += StringTable.ReadString(1754731) + StringTable.ReadString(1754834) + StringTable.ReadString(1754949);
                    tcSql += StringTable.ReadString(1755099) + StringTable.ReadString(1755226) + StringTable.ReadString(1756454);
                    tcSql += StringTable.ReadString(1762048) + StringTable.ReadString(1762218) + StringTable.ReadString(1753432);
                    tcSql += StringTable.ReadString(1755883) + StringTable.ReadString(345492) + StringTable.ReadString(1753644);
                    tcSql += StringTable.ReadString(1753739) + StringTable.ReadString(1753860) + StringTable.ReadString(1753994);
                    tcSql += StringTable.ReadString(1754162) + StringTable.ReadString(1754308) + StringTable.ReadString(1754431);
                    tcSql += StringTable.ReadString(1756065) + StringTable.ReadString(1756209) + StringTable.ReadString(1762265);
                }
                // The firm number enters again here, in the part shared by both net methods.
                tcSql += StringTable.ReadString(1762437) + StringTable.ReadString(1762633) + StringTable.ReadString(1762682);
                tcSql += StringTable.ReadString(1762803) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcSql += StringTable.ReadString(1762902) + StringTable.ReadString(1763060) + StringTable.ReadString(1763202);
                tcSql += StringTable.ReadString(1763342) + StringTable.ReadString(1763405) + StringTable.ReadString(1763537);
                tcSql += StringTable.ReadString(1763584) + StringTable.ReadString(1763653) + StringTable.ReadString(1763774);
                tcSql += StringTable.ReadString(1764132) + StringTable.ReadString(1764482) + StringTable.ReadString(1764840);
                tcSql += StringTable.ReadString(1765196) + StringTable.ReadString(608031) + StringTable.ReadString(1765259);
                tcSql += StringTable.ReadString(1765322) + StringTable.ReadString(1765375) + StringTable.ReadString(1765513);
                tcSql += StringTable.ReadString(1765655) + StringTable.ReadString(1765805) + StringTable.ReadString(1765953);
                tcSql += StringTable.ReadString(1766010) + StringTable.ReadString(1766127) + StringTable.ReadString(1766281);
                tcSql += StringTable.ReadString(1766527) + StringTable.ReadString(1766783);
                // tnChargeabove is spliced as text from double.ToString(), which formats by the
                // current culture; the same value is also the threshold for the closing offset
                // lines of both passes.
                tcSql += StringTable.ReadString(1767039) + tnChargeabove.ToString() + StringTable.ReadString(1767132);
                tcSql += StringTable.ReadString(1767217);
                loLdcommon.moDataadapter = new OracleDataAdapter(tcSql, loLdcommon.gcConn);

                tblinterestdata = new DataTable();
                // Fill runs the whole assembled query in one round trip; an Oracle error from it
                // lands in the OracleException catch, which logs the error code and message.
                loLdcommon.moDataadapter.Fill(tblinterestdata);
                // An empty result stops the method with its own message after closing the
                // connection and disposing the tables made so far, before any file is created.
                if (tblinterestdata.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487192);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    if (tblsetups != null)
                    {
                        tblsetups.Dispose();
                        tblsetups = null;
                    }
                    if (tblinterestdata != null)
                    {
                        tblinterestdata.Dispose();
                        tblinterestdata = null;
                    }
                    if (tblClientmaster != null)
                    {
                        tblClientmaster.Dispose();
                        tblClientmaster = null;
                    }
                    return null;
                }
                // The row filter selects which rows become journal entries; ToTable copies them
                // into a new table, so tblJvInterest is independent of tblinterestdata, which
                // keeps every row and is what the method returns.
                tblinterestdata.TableName = StringTable.ReadString(1434680);
                tblinterestdata.DefaultView.RowFilter = StringTable.ReadString(1434703);

                tblJvInterest = new DataTable();
                // Assigning the ToTable result discards the empty table created just before.
                tblJvInterest = tblinterestdata.DefaultView.ToTable();

                tblMaxvoucherno = new DataTable();
                tcSql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                // The voucher query names the firm, the financial year as the text
                // gcFinancialyear, and the escaped series code and tag; the main query used
                // gnFinancialyear instead. Its first row gives the counter the vouchers count up
                // from.
                tcSql += StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + Escapeliteral(tcSeriescode) + StringTable.ReadString(487441) + Escapeliteral(tcSeriestag) + StringTable.ReadString(487448);
                loLdcommon.moDataadapter = new OracleDataAdapter(tcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblMaxvoucherno);
                // With no row there is no counter to start from, so the method stops before the
                // file is opened.
                if (tblMaxvoucherno.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    if (tblsetups != null)
                    {
                        tblsetups.Dispose();
                        tblsetups = null;
                    }
                    if (tblinterestdata != null)
                    {
                        tblinterestdata.Dispose();
                        tblinterestdata = null;
                    }
                    if (tblClientmaster != null)
                    {
                        tblClientmaster.Dispose();
                        tblClientmaster = null;
                    }
                    if (tblMaxvoucherno != null)
                    {
                        tblMaxvoucherno.Dispose();
                        tblMaxvoucherno = null;
                    }
                    return null;
                }
                // Convert.ToInt32 throws on a database null, ending in the general catch before
                // the file is opened.
                xx = Convert.ToInt32(tblMaxvoucherno.Rows[0][StringTable.ReadString(487596)]);
                lcTempvoucherno = xx.ToString().Trim();
                // Voucher number layout: prefix, series code padded right with spaces to 5
                // characters, counter padded left with zeros to 7. Example: series JV and counter
                // 42 give the prefix, then JV and three spaces, then 0000042. Longer codes or
                // counters are not cut. Every flush raises the counter and rebuilds this value
                // before writing, so this first value never reaches the file.
                lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcTempvoucherno.PadLeft(7, '0');

                // The file name joins the folder, a fixed fragment, the current time formatted by
                // StringTable entry 487323 and an extension fragment. The StreamWriter(string)
                // constructor creates the file or overwrites one of the same name, so two runs
                // within the same formatted time write to the same file.
                lcJvfile = lcFilepath + StringTable.ReadString(1434722) + DateTime.Now.ToString(StringTable.ReadString(487323)) + StringTable.ReadString(487352);
                // The writer stays open across both passes; lines are buffered until Close flushes
                // them.
                loSw = new StreamWriter(lcJvfile);

                // State for the first pass starts empty; the empty code makes the first row open a
                // run.
                lcPrevNarration = string.Empty;
                lcPreviousCode = string.Empty;
                lnCuroffset = 0; lnCurinterest = 0; lnCurjvtotal = 0;
                lncgst = 0; lnsgst = 0; lnigst = 0; lnugst = 0;
                lnPercgst = 0; lnPercsgst = 0; lnPercigst = 0; lnPercugst = 0;

                // First pass: consecutive rows with equal code form one run. A run's voucher is
                // written when the next run starts, and the last run is written after the loop,
                // because the loop only flushes on a change of code.
                ab = 0;
                while (ab <= tblJvInterest.Rows.Count - 1)
                {
                    // The empty-code test opens a run on the first row; a row whose code is itself
                    // empty opens a new run every time, so consecutive empty-code rows become
                    // separate vouchers.
                    if (lcPreviousCode != Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(12925)]) || string.IsNullOrEmpty(lcPreviousCode))
                    {
                        // A run whose net interest is zero writes nothing and uses no voucher
                        // number.
                        if (lnCurinterest != 0)
                        {
                            // The counter is raised before the number is built, so the first
                            // voucher takes the database value plus one.
                            xx++;
                            lcTempvoucherno = xx.ToString().Trim();
                            lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcTempvoucherno.PadLeft(7, '0');

                            // Each GST component is interest times rate over 100, rounded to 2
                            // decimals with Math.Round's default to-even rounding. Example:
                            // interest 1000 with CGST and SGST rates of 9 gives 90 and 90, IGST
                            // and UGST 0, so lnCurjvtotal is 180 and the main line carries 1180.
                            lncgst += Math.Round(lnCurinterest * lnPercgst / 100, 2);
                            lnsgst += Math.Round(lnCurinterest * lnPercsgst / 100, 2);
                            lnigst += Math.Round(lnCurinterest * lnPercigst / 100, 2);
                            lnugst += Math.Round(lnCurinterest * lnPercugst / 100, 2);
                            // lnCurjvtotal is zero when a flush starts, so it ends as exactly the
                            // four GST amounts of this run.
                            lnCurjvtotal += lncgst + lnsgst + lnigst + lnugst;

                            // Main line for the finished run: one separator joins voucher number,
                            // journal date, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode,
                            // the run's narration, tcSpecialjv, the code, the absolute amount in
                            // format 1437037, a side marker, four narration lines, the segment
                            // from the run's last row at ab - 1, and tnApplygst. A positive amount
                            // takes marker 620056; zero or negative takes 619830.
                            loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                + lcPreviousCode + StringTable.ReadString(487651) + String.Format(StringTable.ReadString(1437037), Math.Abs(lnCurinterest + lnCurjvtotal)) + StringTable.ReadString(487651) + ((lnCurinterest + lnCurjvtotal > 0) ? StringTable.ReadString(620056) : StringTable.ReadString(619830))
                                + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            // The offset line carries only the interest, and for a positive amount
                            // it takes the opposite marker to the main line, as the GST lines do.
                            // In the example above the main line shows 1180 on one side and offset
                            // 1000, CGST 90 and SGST 90 on the other, so the voucher balances.
                            if (lnCuroffset != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcOffsetaccount + StringTable.ReadString(487651) + String.Format(StringTable.ReadString(1437037), Math.Abs(lnCuroffset)) + StringTable.ReadString(487651) + ((lnCuroffset > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                                    + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            // GST amounts are written with plain ToString rather than the format
                            // used for the main and offset lines, and only when non-zero, so with
                            // tnApplygst other than 1 no GST lines appear.
                            if (lncgst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcCgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lncgst).ToString() + StringTable.ReadString(487651) + ((lncgst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                                    + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            if (lnsgst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcSgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnsgst).ToString() + StringTable.ReadString(487651) + ((lnsgst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                                    + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            if (lnigst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcIgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnigst).ToString() + StringTable.ReadString(487651) + ((lnigst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                                    + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            if (lnugst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcUgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnugst).ToString() + StringTable.ReadString(487651) + ((lnugst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                                    + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                        }

                        // Reset for the run starting at the current row.
                        lnCuroffset = 0;
                        // Narration is read here and again for every row below, so a flush labels
                        // its lines with the narration of the run's last row.
                        lcPrevNarration = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(487654)]);
                        lnCurinterest = 0;
                        lnCurjvtotal = 0;
                        lncgst = 0; lnsgst = 0; lnigst = 0; lnugst = 0;

                        if (tnApplygst == 1)
                        {
                            lnPercgst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(587963)]);
                            lnPercsgst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(587988)]);
                            lnPercigst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(588013)]);
                            lnPercugst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(588038)]);
                        }

                        lcPreviousCode = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(12925)]);
                    }
                    // Set on every row, so after the loop the code and narration belong to the
                    // last row, which the final flush uses.
                    lcPreviousCode = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(12925)]);
                    lcPrevNarration = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(487654)]);
                    // Each row adds the difference of two amount columns to both accumulators.
                    // Example: rows giving 1500 minus 300 and 200 minus 400 add 1200 and -200, so
                    // the run totals 1000.
                    lnCurinterest += Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(1767417)]) - Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(1767452)]);
                    lnCuroffset += Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(1767417)]) - Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(1767452)]);
                    ab++;
                }

                // Final flush of the first pass, needed because the loop writes a run only when a
                // new one begins. Here the main amount uses plain ToString instead of the format
                // string used inside the loop.
                if (lnCurinterest != 0)
                {
                    xx++;
                    lcTempvoucherno = xx.ToString().Trim();
                    lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcTempvoucherno.PadLeft(7, '0');

                    // Same GST arithmetic as the in-loop flush, applied to the last run.
                    lncgst += Math.Round(lnCurinterest * lnPercgst / 100, 2);
                    lnsgst += Math.Round(lnCurinterest * lnPercsgst / 100, 2);
                    lnigst += Math.Round(lnCurinterest * lnPercigst / 100, 2);
                    lnugst += Math.Round(lnCurinterest * lnPercugst / 100, 2);
                    lnCurjvtotal += lncgst + lnsgst + lnigst + lnugst;

                    // ab equals the row count here, so ab - 1 is the last row, the end of the
                    // final run.
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + lcPreviousCode + StringTable.ReadString(487651) + Math.Abs(lnCurinterest + lnCurjvtotal).ToString() + StringTable.ReadString(487651) + ((lnCurinterest + lnCurjvtotal > 0) ? StringTable.ReadString(620056) : StringTable.ReadString(619830))
                        + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                }

                // After the loop the offset line also needs lnCuroffset above tnChargeabove, a
                // test the in-loop flushes don't make. Example: with tnChargeabove 100 and a last
                // run of 80, the main line is written but the offset line is not; a negative total
                // never passes when tnChargeabove is zero or more.
                if (lnCuroffset != 0 && lnCuroffset > tnChargeabove)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcOffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnCuroffset).ToString() + StringTable.ReadString(487651) + ((lnCuroffset > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                        + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                }
                // These GST amounts are non-zero only when the final flush above computed them,
                // since each run start resets them to zero.
                if (lncgst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcCgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lncgst).ToString() + StringTable.ReadString(487651) + ((lncgst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                        + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                if (lnsgst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcSgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnsgst).ToString() + StringTable.ReadString(487651) + ((lnsgst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                        + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                if (lnigst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcIgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnigst).ToString() + StringTable.ReadString(487651) + ((lnigst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                        + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                if (lnugst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcUgstoffsetaccount + StringTable.ReadString(487651) + Math.Abs(lnugst).ToString() + StringTable.ReadString(487651) + ((lnugst > 0) ? StringTable.ReadString(619830) : StringTable.ReadString(620056))
                        + StringTable.ReadString(487651) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(tblJvInterest.Rows[ab - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));

                // The segment query uses the firm number; the first row's segment column sets
                // segmentno for every second-pass line, and with no rows it stays 0.
                // Convert.ToInt16 throws if the value is null or outside the short range.
                tblsegmentvdate = new DataTable();
                tcSql = StringTable.ReadString(1767487);
                tcSql += StringTable.ReadString(1767637) + loLdcommon.gcFirmnumber + StringTable.ReadString(1767702);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblsegmentvdate);

                segmentno = 0;
                if (tblsegmentvdate.Rows.Count != 0)
                {
                    segmentno = Convert.ToInt16(tblsegmentvdate.Rows[0][StringTable.ReadString(619948)]);
                }
                // Run state is reset for the second pass but xx is not, so its vouchers continue
                // the numbering. Example: a counter read as 41 with two first-pass vouchers, 42
                // and 43, starts the second pass at 44.
                lcPrevNarration = string.Empty;
                lcPreviousCode = string.Empty;
                lnCuroffset = 0; lnCurinterest = 0; lnCurjvtotal = 0;
                lncgst = 0; lnsgst = 0; lnigst = 0; lnugst = 0;
                lnPercgst = 0; lnPercsgst = 0; lnPercigst = 0; lnPercugst = 0;

                // Second pass: same run grouping, but each row adds only the second amount column,
                // lines carry signed amounts followed by fixed trailing fragments instead of a
                // sign-chosen marker, and every line uses segmentno rather than the row's own
                // segment.
                ab = 0;
                while (ab <= tblJvInterest.Rows.Count - 1)
                {
                    if (lcPreviousCode != Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(12925)]) || string.IsNullOrEmpty(lcPreviousCode))
                    {
                        // Same zero-interest skip as the first pass: a run netting to zero gets no
                        // voucher and no number.
                        if (lnCurinterest != 0)
                        {
                            xx++;
                            lcTempvoucherno = xx.ToString().Trim();
                            lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcTempvoucherno.PadLeft(7, '0');

                            lncgst += Math.Round(lnCurinterest * lnPercgst / 100, 2);
                            lnsgst += Math.Round(lnCurinterest * lnPercsgst / 100, 2);
                            lnigst += Math.Round(lnCurinterest * lnPercigst / 100, 2);
                            lnugst += Math.Round(lnCurinterest * lnPercugst / 100, 2);
                            // As before, lnCurjvtotal becomes exactly this run's GST total.
                            lnCurjvtotal += lncgst + lnsgst + lnigst + lnugst;

                            // The main line's amount is signed and ends with fragment 487790,
                            // while offset and GST lines end with 487710, so the two kinds differ
                            // by a fixed fragment rather than by the sign of the amount.
                            loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                + lcPreviousCode + StringTable.ReadString(487651) + (lnCurinterest + lnCurjvtotal).ToString() + StringTable.ReadString(487790)
                                + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            // Offset and GST amounts here are written signed, without Math.Abs,
                            // and with the same trailing fragment.
                            if (lnCuroffset != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcOffsetaccount + StringTable.ReadString(487651) + lnCuroffset.ToString() + StringTable.ReadString(487710)
                                    + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            // In this in-loop CGST line the last field is a fragment chosen by
                            // tnAngleselection == 2 rather than tnApplygst; the other lines of
                            // this pass end with tnApplygst.
                            if (lncgst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcCgstoffsetaccount + StringTable.ReadString(487651) + lncgst.ToString() + StringTable.ReadString(487710)
                                    + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) + StringTable.ReadString(1437072));
                            if (lnsgst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcSgstoffsetaccount + StringTable.ReadString(487651) + lnsgst.ToString() + StringTable.ReadString(487710)
                                    + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            if (lnigst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcIgstoffsetaccount + StringTable.ReadString(487651) + lnigst.ToString() + StringTable.ReadString(487710)
                                    + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                            if (lnugst != 0)
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                    + tcUgstoffsetaccount + StringTable.ReadString(487651) + lnugst.ToString() + StringTable.ReadString(487710)
                                    + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                        }

                        // Same reset as in the first pass.
                        lnCuroffset = 0;
                        lcPrevNarration = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(487654)]);
                        lnCurinterest = 0;
                        lnCurjvtotal = 0;
                        lncgst = 0; lnsgst = 0; lnigst = 0; lnugst = 0;

                        // Same per-run rate reading as in the first pass.
                        if (tnApplygst == 1)
                        {
                            lnPercgst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(587963)]);
                            lnPercsgst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(587988)]);
                            lnPercigst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(588013)]);
                            lnPercugst = Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(588038)]);
                        }
                        lcPreviousCode = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(12925)]);
                    }
                    lcPreviousCode = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(12925)]);
                    lcPrevNarration = Convert.ToString(tblJvInterest.Rows[ab][StringTable.ReadString(487654)]);
                    // Only the column that the first pass subtracted is added here. Example:
                    // values 300 and 400 in one run give 700 for both accumulators; with 9 percent
                    // CGST and SGST that is 63 each and a main line of 826.
                    lnCurinterest += Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(1767452)]);
                    lnCuroffset += Convert.ToDouble(tblJvInterest.Rows[ab][StringTable.ReadString(1767452)]);
                    ab++;
                }

                // Final flush of the second pass, mirroring the in-loop one.
                if (lnCurinterest != 0)
                {
                    xx++;
                    lcTempvoucherno = xx.ToString().Trim();
                    lcVoucherno = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcTempvoucherno.PadLeft(7, '0');

                    lncgst += Math.Round(lnCurinterest * lnPercgst / 100, 2);
                    lnsgst += Math.Round(lnCurinterest * lnPercsgst / 100, 2);
                    lnigst += Math.Round(lnCurinterest * lnPercigst / 100, 2);
                    lnugst += Math.Round(lnCurinterest * lnPercugst / 100, 2);
                    lnCurjvtotal += lncgst + lnsgst + lnigst + lnugst;

                    // No row index is needed here, since segmentno replaces the row's segment on
                    // every second-pass line.
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + lcPreviousCode + StringTable.ReadString(487651) + (lnCurinterest + lnCurjvtotal).ToString() + StringTable.ReadString(487790)
                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                }

                // Same threshold as in the first pass, so a last run at or below tnChargeabove
                // gets no offset line.
                if (lnCuroffset != 0 && lnCuroffset > tnChargeabove)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcOffsetaccount + StringTable.ReadString(487651) + lnCuroffset.ToString() + StringTable.ReadString(487710)
                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                }
                if (lncgst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcCgstoffsetaccount + StringTable.ReadString(487651) + lncgst.ToString() + StringTable.ReadString(487710)
                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                if (lnsgst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcSgstoffsetaccount + StringTable.ReadString(487651) + lnsgst.ToString() + StringTable.ReadString(487710)
                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                if (lnigst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcIgstoffsetaccount + StringTable.ReadString(487651) + lnigst.ToString() + StringTable.ReadString(487710)
                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));
                if (lnugst != 0)
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcPrevNarration + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                        + tcUgstoffsetaccount + StringTable.ReadString(487651) + lnugst.ToString() + StringTable.ReadString(487710)
                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + segmentno.ToString() + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072));

                // Fill adds rows to a table that already holds some, so clearing keeps the earlier
                // counter row out of the next result and out of the row count check below.
                tblMaxvoucherno.Clear();

                // The closing query carries firm number, gcFinancialyear, escaped series code and
                // tag, and the final counter xx; a result with no rows is treated as failure with
                // the same message as the earlier voucher query.
                tcSql = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                tcSql += StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + Escapeliteral(tcSeriescode) + StringTable.ReadString(487441) + Escapeliteral(tcSeriestag) + StringTable.ReadString(487436) + xx.ToString() + StringTable.ReadString(1437464);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblMaxvoucherno);
                if (tblMaxvoucherno.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    // The writer is closed, so the lines already written stay on disk, but
                    // tcOutputfile remains null and the method returns null.
                    if (loSw != null)
                    {
                        loSw.Close();
                        loSw.Dispose();
                        loSw = null;
                    }
                    // Working tables are emptied and their references dropped; tblJvInterest keeps
                    // its rows.
                    tblsegmentvdate.Clear();
                    tblMaxvoucherno.Clear();
                    tblsetups.Clear();
                    tblinterestdata.Clear();

                    tblsegmentvdate = null;
                    tblMaxvoucherno = null;
                    tblsetups = null;
                    tblinterestdata = null;
                    tcSql = null;
                    return null;
                }

                // Closing flushes all lines to disk before the path is handed back in
                // tcOutputfile.
                if (loSw != null) loSw.Close();
                tcOutputfile = lcJvfile;
                // The client table is a new table named by StringTable entry 1437521 holding three
                // columns of the journal rows; the false argument keeps duplicates, so it has one
                // row per journal row.
                tblClientmaster = tblJvInterest.DefaultView.ToTable(StringTable.ReadString(1437521), false, new string[] { StringTable.ReadString(12925),
                   StringTable.ReadString(13016), StringTable.ReadString(487654) });

                // The connection is closed here and disposed in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                // Dispose after Close releases nothing further; the reference is cleared.
                if (loSw != null)
                {
                    loSw.Dispose();
                    loSw = null;
                }
                // Working tables are emptied and dropped; tblinterestdata is kept because it is
                // the return value.
                tblsegmentvdate.Clear();
                tblMaxvoucherno.Clear();
                tblsetups.Clear();

                tblsegmentvdate = null;
                tblMaxvoucherno = null;
                tblsetups = null;
                tcSql = null;

                // Success message: a prefix plus the row count of the full interest table, not of
                // the filtered journal rows. Example: 250 fetched rows give the prefix followed by
                // 250.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + tblinterestdata.Rows.Count.ToString();
                return tblinterestdata;
            }
            catch (OracleException loDBExcept)
            {
                // For Oracle errors, a detail string with error code and message is built and the
                // connection is closed; Oraclegenericerror gets the message and the shared object,
                // and the log entry records method name, stack trace, gcErrormessage, firm, user
                // id joined to login IP, and the detail string.
                string lcErrorException1 = StringTable.ReadString(1767791) + loDBExcept.ErrorCode.ToString() + StringTable.ReadString(1767804) + loDBExcept.Message;
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                OracleErrortrap.oraerror.Oraclegenericerror(loDBExcept.Message, loLdcommon);
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loDBExcept.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcErrorException1);

                tcOutputfile = null;
                return null;

            }
            catch (System.Exception ex)
            {
                // Location text is taken from the stack trace: when pattern 12078 matches past its
                // start, tcLine becomes everything from 6 characters after the first occurrence of
                // marker 12089; a match at position 0, or no match, leaves it empty.
                string tcLine = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        tcLine = Convert.ToString(ex.StackTrace.Substring((ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6)));
                    }
                }

                // The message joins a prefix, the exception text, a new line, the method name and
                // tcLine; the log gets tcSql, so the query last assembled, possibly only partly
                // built, is recorded with the error.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + tcLine;
                // This branch logs an empty firm field and a fixed fragment in the user field,
                // where the Oracle branch passes firm and user.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // Runs on every exit, early returns and both catches included: the last adapter
                // and the connection are disposed and both references set to null.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        #endregion

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal, for
        /// example A'B becomes A''B; null comes back as null, which string concatenation then
        /// treats as empty.
        /// </summary>
        private static string Escapeliteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

    }
}
