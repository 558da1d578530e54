/*
 * Turns interest figures from the database into a delimited journal-voucher text file, and merges
 * client entries from an XML file into a user filter table. Interestcalculation_gst checks the
 * connection and builds one long query out of StringTable fragments through Sqlpart. It narrows
 * the result into tblJvInterest, numbers vouchers from a series row, writes each line through
 * Journalline with narration filled by PaymentnarrationLegend, and sends the last voucher number
 * back in a second series query. Interestdigitalclifilter reads a schema-bearing XML file, loads a
 * keyed table and adds a row for each XML key it lacks. Both methods share state only through the
 * ldclasslibrary argument (its open connection, its moDataadapter slot and gcErrormessage), and
 * both dispose and null gcConn on exit, so every call needs a freshly opened connection.
 */
namespace InterestJournals {
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    using Oracle.ManagedDataAccess.Client;

    using Ldcommon;
    using LdAddon;

    using Business;

    using Resources;

    /// <summary>
    /// Keeps no fields of its own; every value moves through method arguments, out parameters and
    /// the shared ldclasslibrary object, so one instance can serve several calls as long as each
    /// call gets its own open connection.
    /// </summary>
    public class JournalExporter : BllDisposable {

        #region "Constructor"
        /// <summary>
        /// Nothing to set up, since the class holds no state.
        /// </summary>
        public JournalExporter() { }
        #endregion

        /// <summary>
        /// Returns the full interest table on success and null on every failure, with the reason
        /// left in loLdcommon.gcErrormessage. On success tcOutputfile names the written file,
        /// tblJvInterest holds the row-filtered copy that drove the vouchers, and tblClientmaster
        /// holds three columns of that copy. The connection passed in must already be open; it is
        /// closed and disposed before the method returns, whichever way it exits.
        /// </summary>
        public DataTable Interestcalculation_gst(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, int tnAngleselection, out string tcOutputfile, int tnActiveclients, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount, int tnApplygst, double tnChargeabove, string tcServicestate, string tcIncomeIntoffsetaccount, int tnIncludePeak, out DataTable tblClientmaster, int tnNetMethod, out DataTable tblJvInterest, string tcMtfNarrationline1, string tcMtfNarrationline2, string tcMtfNarrationline3, string tcMtfNarrationline4, string tcMtfOffsetaccount, string tcSpanNarrationline1, string tcSpanNarrationline2, string tcSpanNarrationline3, string tcSpanNarrationline4, string tcSpanOffsetaccount) {
            // Declared outside the try so the catch block can hand the last query text to
            // WriteToErrorLog.
            String lcSqlstring = String.Empty;
            #region "Declaration Section"
            DataTable loInterestdata, loSeriesdata, loSetupparameters;
            #pragma warning disable
            String lcBranchhocode, lcBranchrights, lcFilterrights;
#pragma warning restore
            String lcVouchernumber, lcVouchernumbercontrol, lcOutputfile;
            // Starts null so the close checks after the voucher loop can tell whether the file was
            // ever opened.
            StreamWriter sw = null;
            String lcFullstring = string.Empty, lcParticulars = String.Empty;
            // Reused for each of the three amount groups of a row: lnBounceamount and
            // lnChequeamount hold the group's base amount, the three tax figures its components,
            // and lnNetchequeamount their sum.
            double lnChequeamount, lnNetchequeamount, lnBounceamount, lnCGST, lnSGST, lnIGST; 
            #endregion

            //Out variables
            tcOutputfile = null;
            // Out parameters are set up front because C# requires them assigned on every path,
            // including the early returns; null tells the caller nothing was produced.
            tblClientmaster = null;
            tblJvInterest = null;

            
            try {
                #region "Basic validations"
                // The method never opens the connection itself, so a closed one ends the call at
                // once with message 1.
                if (loLdcommon.gcConn.State!=ConnectionState.Open) {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                // Only a 32-bit process on a 64-bit system is refused; a 32-bit system passes this
                // check untouched.
                if (Environment.Is64BitOperatingSystem) {
                    if (! Environment.Is64BitProcess) {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                loSetupparameters = new DataTable();
                // getsetupparameters reports its status through gcErrormessage rather than through
                // its return value, so the check below reads that text instead of the table. The
                // table created on the line above is replaced here.
                loSetupparameters = loLdcommon.getsetupparameters(1,1);
                // The first two characters of the status text must equal the success code; a
                // status shorter than two characters makes Substring throw, which lands in the
                // catch block and also yields null.
                if (loLdcommon.gcErrormessage.Substring(0,2) != StringTable.ReadString(502244)) {
                    if (loLdcommon.gcConn.State==ConnectionState.Open) loLdcommon.gcConn.Close();
                    loSetupparameters?.Dispose();
                    loSetupparameters = null;
                    return null;
                }
                // Reads from the first setup row, so an empty setup table, or a value
                // Convert.ToDateTime cannot turn into a date, throws and is handled by the catch
                // block.
                DateTime ldActivateangleselectdate = Convert.ToDateTime(loSetupparameters.Rows[0][StringTable.ReadString(1394575)]);

                // A blank or whitespace-only path falls back to the system temp folder; any other
                // path is trimmed. The result is later joined to the file name by plain string
                // concatenation, not Path.Combine.
                if (tcFilepath.Trim()=="") {
                    tcFilepath = Path.GetTempPath();
                } else {
                    tcFilepath = tcFilepath.Trim();
                }

                // Createdirectory must report success before any query runs; on false the
                // connection is closed and null returned.
                if (! loLdcommon.Createdirectory(tcFilepath)) {
                    if (loLdcommon.gcConn.State==ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }
                
                #pragma warning disable
                // Start empty so that, when no branch rule applies below, appending lcBranchhocode
                // to the query adds nothing.
                lcBranchhocode = ""; lcBranchrights = ""; lcFilterrights = "";
                #pragma warning restore
                // Branch restriction applies only when the first character of gcBranchid matches
                // entry 13089 and the whole id differs from entry 13092; otherwise all three
                // strings stay empty. Inside, gnSubho chooses between a list of sub-branches and
                // the single current branch.
                if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089)) {
                    if (loLdcommon.gcBranchid != StringTable.ReadString(13092)) {
                        if (loLdcommon.gnSubho == 1) {
                            // Up to 75 sub-branch entries, or any count for an individual login,
                            // are written inline one by one; longer lists for other logins switch
                            // to the firm-and-user fragment in the else branch.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1) {
                                lcBranchrights = StringTable.ReadString(13103);
                                lcBranchhocode = StringTable.ReadString(13103);
                                // Each entry is wrapped between a prefix and fragment 375. After
                                // it, a non-blank next entry adds separator 13149, a blank next
                                // entry adds closer 13158 and stops the loop, and the last entry
                                // adds the closer. Example: entries A, B and a blank give opening,
                                // A, separator, B, closer. An empty array leaves only the opening
                                // fragment with no closer.
                                for (int lnI = 0; lnI <= loLdcommon.gaSubbranchho.Length - 1; lnI++) {
                                    lcBranchrights = lcBranchrights + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lnI] + StringTable.ReadString(375);
                                    lcBranchhocode = lcBranchhocode + StringTable.ReadString(1394598) + loLdcommon.gaSubbranchho[lnI] + StringTable.ReadString(375);
                                    if ((lnI + 1) <= loLdcommon.gaSubbranchho.Length - 1) {
                                        if (loLdcommon.gaSubbranchho[lnI + 1].Trim() != String.Empty) {
                                            lcBranchrights = lcBranchrights + StringTable.ReadString(13149);
                                            lcBranchhocode = lcBranchhocode + StringTable.ReadString(13149);
                                        } else {
                                            lcBranchrights = lcBranchrights + StringTable.ReadString(13158);
                                            lcBranchhocode = lcBranchhocode + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchrights = lcBranchrights + StringTable.ReadString(13158);
                                        lcBranchhocode = lcBranchhocode + StringTable.ReadString(13158);
                                    }
                                }
                                // The filter list is built only when at least one filter flag is
                                // 1, over gaSubbranchcode with the same separator and closing
                                // rules as the branch list. When several flags are set, the first
                                // in the chain below wins: family, sub-family, dealer, current
                                // dealer, cross dealer, team leader, introducer, and the else
                                // branch for the remaining relationship flag.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 ||
                                    loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 ||
                                    loLdcommon.gnCrossdealerfilter == 1) {
                                    lcFilterrights = StringTable.ReadString(13103);
                                    for (int lnI = 0; lnI <= loLdcommon.gaSubbranchcode.Length - 1; lnI++) {
                                        if (loLdcommon.gnFamilyfilter == 1) {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else if (loLdcommon.gnSubFamilyfilter == 1) {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else if (loLdcommon.gnDealerfilter == 1) {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else if (loLdcommon.gnCurDealerfilter == 1) {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else if (loLdcommon.gnCrossdealerfilter == 1) {
                                            // The cross-dealer form reuses the dealer prefix and
                                            // writes the same code twice, joined by fragment
                                            // 13323.
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else if (loLdcommon.gnTeamleaderfilter == 1) {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else if (loLdcommon.gnIntroducerfilter == 1) {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        } else {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                        }
                                        if ((lnI + 1) <= loLdcommon.gaSubbranchcode.Length - 1) {
                                            if (loLdcommon.gaSubbranchcode[lnI + 1].Trim() != String.Empty) {
                                                lcFilterrights = lcFilterrights + StringTable.ReadString(13149);
                                            } else {
                                                lcFilterrights = lcFilterrights + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcFilterrights = lcFilterrights + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            } else {
                                // Instead of listing codes, both strings embed the firm number and
                                // user id between fixed fragments.
                                lcBranchrights = StringTable.ReadString(525160);
                                lcBranchrights = lcBranchrights + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                                lcBranchrights += StringTable.ReadString(364768);
                                lcBranchhocode = StringTable.ReadString(1394643);
                                lcBranchhocode = lcBranchhocode + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                                lcBranchhocode += StringTable.ReadString(364768);
                            }
                        } else {
                            // Without sub-branch rights each string holds just the current
                            // gcBranchcode.
                            lcBranchrights = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            lcBranchhocode = StringTable.ReadString(1394825) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }
                #endregion
                #region "Sql statement"
                // The query is one statement split across many StringTable entries, so the order
                // of every append matters; moving one shifts text into the wrong clause. Dates
                // always go through format 435, and firm number and year are embedded as literal
                // text.
                lcSqlstring = String.Empty;
                // Sqlpart joins its ids in argument order with nothing between them, so an id
                // repeated in a list, such as 142084 here, puts the same text in twice.
                lcSqlstring += Sqlpart(1394878, 1394929, 1395000, 1395101, 1395212, 1395305, 1395511, 1395717, 1395929, 1396141, 1396250, 1396339, 1396456, 1396565, 1396626, 1396764, 142084, 1396863, 1397005, 1397090, 1397215, 1397320, 220952, 1397425, 1397555, 142084, 483400, 1397652, 1397739);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1397818) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The main query uses the numeric gnFinancialyear, while the series queries
                // further down use the string gcFinancialyear.
                lcSqlstring = lcSqlstring + StringTable.ReadString(1397917) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1398022) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1398133) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                lcSqlstring += Sqlpart(1398299);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1398435) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                lcSqlstring += Sqlpart(1398552, 1398720, 1398777, 1396339, 1396456);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1031565) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398866);
                lcSqlstring += Sqlpart(1397090, 1398927, 1399042, 1399157, 1397739);
                lcSqlstring = lcSqlstring + StringTable.ReadString(64390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // lcBranchhocode is appended straight after the financial-year condition and is
                // empty when no branch rule was built.
                lcSqlstring = lcSqlstring + StringTable.ReadString(64483) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcBranchhocode;
                lcSqlstring = lcSqlstring + StringTable.ReadString(1399240) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                lcSqlstring += Sqlpart(1399349);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1399474) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
                lcSqlstring += Sqlpart(1399583, 1399741, 1399929);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1399986) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += Sqlpart(1400067, 1400197, 1400260, 1400387, 1400514, 1400635, 1400803, 1400832, 1400905, 1401010);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1401077) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1401168) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1401273) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring += Sqlpart(1401378, 1401405);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1401434) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401519);
                lcSqlstring += Sqlpart(1401610);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1401669) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                lcSqlstring = lcSqlstring + StringTable.ReadString(149664) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401801);
                lcSqlstring += Sqlpart(1401848, 1400832, 1401901, 1402018, 1402131, 1402240, 1402370, 1402508, 1401010, 1402644, 1402717, 1402875, 1403031, 1403179, 1403286, 1403399, 1403458, 1403602, 1403740, 1403831, 1403999, 1404165);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1404329) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += Sqlpart(1404420);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1401273) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring += Sqlpart(1404521, 1404620, 1404717, 1404812, 1404907, 1404930, 1404981, 1405104, 1405223, 1405332, 1405421, 839942, 1405571, 1405721, 168315, 443388, 1405865, 346731, 1405936, 1406084, 1405721, 168315, 443388, 1406228, 1406295, 1406360, 1406411, 1403740);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1406538) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += Sqlpart(1406645, 1406787, 1406949, 1407046, 1407141, 1407268, 1407337, 1407390, 1407542, 326746, 455323, 1407688, 1407751, 1407802, 1407929, 1408014, 1408168, 1408255, 1408342, 1408504, 1408617, 1408680);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1408767) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += Sqlpart(1408848, 1408978, 1409101, 1409249, 503623, 1409296, 1409397, 1409508, 1409595, 1409694, 1409797, 1409902, 1410023, 1410153, 1410250, 1410363, 1410458, 1410583, 1410708, 1410838);
                // Only the value 2 adds this block; any other angle selection leaves the query
                // without it.
                if (tnAngleselection == 2) {
                    lcSqlstring += Sqlpart(1411004, 1411105, 1411245, 1411385, 1411525, 1411648, 1411753, 1411889, 1412012, 1412144, 1412284, 1412414, 1412544, 1412676, 1412775, 1412880, 1412985);
                }
                // A null or empty service state takes a fixed set of fragments; a given state is
                // instead embedded at eight places in the else branch.
                if (string.IsNullOrEmpty(tcServicestate)) {
                    lcSqlstring += Sqlpart(1413084, 1413121, 1413325, 1413467, 581353, 1413121, 1413584, 1413728, 581680, 449939, 351347, 449939, 1413843);
                    lcSqlstring += Sqlpart(1413084, 1413121, 1413325, 1413728, 581680, 581867, 1413121, 1413584, 1413728, 581680, 449939, 351347, 449939, 1413920);
                    lcSqlstring += Sqlpart(1413084, 1413121, 1413325, 1413467, 449939, 1413121, 1413584, 1413467, 583301, 351347, 449939, 1413997);
                    lcSqlstring += Sqlpart(1413084, 1413121, 1414074, 1414214, 582173, 1414327, 1413121, 1413584, 1413728, 581680, 449939, 351347, 449939, 1414432);
                } else {
                    // Doubling each single quote keeps the state as literal text inside a quoted
                    // SQL value; for example A'B becomes A''B.
                    tcServicestate = tcServicestate.Replace("'", "''");
                    lcSqlstring += Sqlpart(1414507, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975088) + tcServicestate + StringTable.ReadString(582683);
                    lcSqlstring += Sqlpart(581353, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlstring += Sqlpart(975374, 954612, 391553, 954612, 1414542, 1414507, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975088) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlstring += Sqlpart(975374, 975590, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlstring += Sqlpart(975374, 954612, 391553, 954612, 1414617, 1414507, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975088) + tcServicestate + StringTable.ReadString(582683);
                    lcSqlstring += Sqlpart(954612, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582683);
                    lcSqlstring += Sqlpart(975782, 391553, 954612, 1414692, 1414507, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975974) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlstring += Sqlpart(976114, 976241, 974886);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlstring += Sqlpart(975374, 954612, 391553, 954612, 1414767);
                }
                lcSqlstring += Sqlpart(511505, 1414840, 1414933, 1415060, 1415179, 1415264, 1415402, 1415532, 1415617, 1415740, 1415855, 1415997, 1416149, 1416293, 1416451, 1416613, 1416771, 1416850, 1417022, 1417137, 1417313, 1417440);
                lcSqlstring = lcSqlstring + StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // Only the value 1 adds this fragment; any other value adds nothing.
                if (tnActiveclients == 1) {
                    lcSqlstring += Sqlpart(1417668);
                }
                lcSqlstring += Sqlpart(1417731, 1417756, 1400832, 1417807, 1417922, 1418035, 1418217, 1418423, 1418553, 1418618, 1418693, 1418839);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1418969) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1419058) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1419161) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring += Sqlpart(1419264, 1419416, 1400832, 1419459, 1419558, 1419665, 1419805, 1419898, 1420001, 1420131, 1420250, 1420369, 1420501, 1420633, 1420756, 1420892, 1421017, 1421132, 1421342, 1421469, 1421607, 1421690, 1421801, 1421947, 1422083, 1422166, 1422386, 1422596, 1400832, 1422639, 1422736);
                lcSqlstring += Sqlpart(508741, 1422823, 1422944, 368195, 455323, 1423031, 508741, 1422823, 1423114, 368195, 455323, 1423203, 508741, 1422823, 1423288, 495295, 455323, 1423369, 508741, 1422823, 1423446, 368195, 172944, 1423531, 1423612, 1422823, 1423661, 576410, 687956, 1423752);
                lcSqlstring += Sqlpart(508741, 1423839, 1423960, 326746, 172944, 1424047, 326273, 1424130, 1424253, 326746, 172944, 1424368, 367913, 1424130, 1424465, 330972, 455323, 1424592, 508741, 1422823, 1423446, 495295, 690334, 1424683, 1424758, 1424904, 471356, 319660, 1425042);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1425137) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425194);
                lcSqlstring += Sqlpart(1425283);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1425348) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425508);
                lcSqlstring += Sqlpart(1425565, 1425626, 1425715, 1425816, 1400832, 1425873, 1425934, 1425999, 1426211, 1426300, 1426427, 1426687, 1426831, 1426906, 1427001, 1427299, 1427495, 1427625, 1427299, 1427710, 1427835, 1427914, 1428108, 1428227);
                lcSqlstring += Sqlpart(1428302, 1428427, 1428673, 1428865, 1428926, 1428302, 1428427, 1429007, 1428865, 1429197, 1428302, 1428427, 1429276, 1428865, 1429466, 1429547, 1429662, 1429789, 1429987, 1430062, 1429662, 1430179, 1430377, 1429547, 1429662, 1430470);
                lcSqlstring += Sqlpart(1430666, 1430733, 1430788, 1430857, 1431003, 1431068, 1431131, 1431367, 1431587, 1431807, 1432027, 1432275, 1432507, 1432739, 1432971, 1433211, 1433435, 1433659, 1433883, 1434109, 1434182, 1434301, 1434583);
                #endregion
                loInterestdata = new DataTable();
                // The adapter is stored on the shared object and replaced by each later query, and
                // only the last one is disposed in the finally block. Because the connection is
                // already open, Fill uses it and leaves it open.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loInterestdata);
                // An empty result ends the run before any file is created, with message 487192.
                if (loInterestdata.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487192);
                    if (loLdcommon.gcConn.State==ConnectionState.Open) loLdcommon.gcConn.Close();
                    loSetupparameters?.Dispose();
                    loSetupparameters = null;
                    loInterestdata?.Dispose();
                    loInterestdata = null;
                    tblClientmaster?.Dispose();
                    tblClientmaster = null;
                    return null;
                }

                // The row filter is set on the default view, and ToTable copies only the matching
                // rows into tblJvInterest; loInterestdata keeps every row and is what the method
                // finally returns, with that filter still set on its view.
                loInterestdata.TableName = StringTable.ReadString(1434680);  loInterestdata.DefaultView.RowFilter = StringTable.ReadString(1434703);
                tblJvInterest = new DataTable();
                tblJvInterest = loInterestdata.DefaultView.ToTable();

                //Series database - starting
                loSeriesdata = new DataTable();
                // Quotes in series code and tag are doubled the same way as in the service state.
                lcSqlstring = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlstring = lcSqlstring + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487448);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loSeriesdata);
                // A missing series row ends the run with message 487507 before the output file
                // exists.
                if (loSeriesdata.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                    if (loLdcommon.gcConn.State==ConnectionState.Open) loLdcommon.gcConn.Close();
                    loSetupparameters?.Dispose();
                    loSetupparameters = null;
                    loInterestdata?.Dispose();
                    loInterestdata = null;
                    tblClientmaster?.Dispose();
                    tblClientmaster = null;
                    loSeriesdata?.Dispose();
                    loSeriesdata = null;
                    return null;
                }
                // Holds the last number already issued; the loop increments it before each
                // voucher, so with 41 read here the first voucher written is 42.
                Int32 lnLastvoucher = Convert.ToInt32(loSeriesdata.Rows[0][StringTable.ReadString(487596)]);
                lcVouchernumber = lnLastvoucher.ToString().Trim();
                // The control string is prefix 487623, the series code padded with spaces to at
                // least five characters and the number padded with zeros to seven; series JV and
                // number 42 give the prefix, "JV   " and "0000042". It is rebuilt before every
                // voucher.
                lcVouchernumbercontrol = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcVouchernumber.PadLeft(7, '0');
                //Series database - ending
                sw = null;
                // The name is the folder, a fixed part, the current time formatted with 487323 and
                // suffix 487352; StreamWriter given a path creates the file or overwrites an
                // existing one of the same name.
                lcOutputfile = tcFilepath + StringTable.ReadString(1434722) + DateTime.Now.ToString(StringTable.ReadString(487323)) + StringTable.ReadString(487352);
                sw = new StreamWriter(lcOutputfile); 
                lcFullstring = String.Empty; lcParticulars = String.Empty;
                lnChequeamount = 0; lnNetchequeamount = 0; lnBounceamount = 0;
                lnCGST=0; lnSGST = 0; lnIGST = 0;
                DataTable loOgl_branchmaster = new DataTable();
                #region "Injects to write & find"
                // Loads a keyed lookup table whose only use below is testing whether three fixed
                // keys exist in it.
                lcSqlstring = StringTable.ReadString(1434749);
                lcSqlstring += Sqlpart(1434854, 1434945, 1435036, 1435127, 1362462, 1435216, 1435319, 1435434, 1435549, 1435664, 1435779, 1435850, 8885, 1435971, 1436125);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1436230) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += Sqlpart(1436335, 1436735);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loOgl_branchmaster);
                // The primary key is what lets Rows.Find look up the fixed keys in the loop;
                // without one, Find throws.
                loOgl_branchmaster.PrimaryKey = new DataColumn[] { loOgl_branchmaster.Columns[StringTable.ReadString(1436788)] };
                #endregion

                // Each row is handled in three groups in fixed order, MTF, normal and span, and
                // each group with a nonzero base amount takes the next voucher number. Example:
                // last number 41, a row with MTF 0, normal 100 and span 50 gets vouchers 42 and
                // 43; a next row with only normal 10 gets 44, and 44 is what is sent back after
                // the loop.
                for (int lnI1 = 0; lnI1 <= tblJvInterest.Rows.Count - 1; lnI1++) {
                   
                    // lcParticulars becomes the account on each voucher's first line, and
                    // lcFullstring fills the tcPartyname field of every line.
                    lcParticulars = Convert.ToString(tblJvInterest.Rows[lnI1][StringTable.ReadString(12925)]);
                    lcFullstring = Convert.ToString(tblJvInterest.Rows[lnI1][StringTable.ReadString(487654)]);
                    // For mtf narration values
                    string lcjvnarration1 = tcMtfNarrationline1;
                    // The templates are reloaded for each row and group, so placeholders replaced
                    // with one row's figures never carry over into the next row.
                    string lcjvnarration2 = tcMtfNarrationline2;
                    string lcjvnarration3 = tcMtfNarrationline3;
                    string lcjvnarration4 = tcMtfNarrationline4;
                    // Legend substitution happens only when the lookup table holds key 1436805;
                    // otherwise the templates are written unchanged. The normal and span groups
                    // test their own keys the same way.
                    if (loOgl_branchmaster.Rows.Count != 0)
                    {
                        if (loOgl_branchmaster.Rows.Find(new object[] { StringTable.ReadString(1436805) }) != null)
                        {
                            // All three groups pass the same three interest columns, with credit
                            // interest fixed at 0.
                            lcjvnarration1 = this.PaymentnarrationLegend(lcjvnarration1, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration2 = this.PaymentnarrationLegend(lcjvnarration2, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration3 = this.PaymentnarrationLegend(lcjvnarration3, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration4 = this.PaymentnarrationLegend(lcjvnarration4, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                        }
                    }

                    // Each group reads its own three tax columns; their sum is added to the base
                    // amount on the voucher's first line.
                    lnCGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436921)]);
                    lnSGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436948)]);
                    lnIGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436975)]);
                    lnNetchequeamount = lnCGST + lnSGST + lnIGST;
                    lnBounceamount = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437002)]);
                    // The base amount alone decides whether a voucher is written, so a group whose
                    // base is zero is skipped even when its tax columns are not.
                    lnChequeamount =lnBounceamount;
                    if (lnChequeamount != 0) {
                        lnLastvoucher += 1;
                        lcVouchernumber = lnLastvoucher.ToString().Trim();
                        lcVouchernumbercontrol = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcVouchernumber.PadLeft(7, '0');

                        // The first line books base plus taxes against lcParticulars, on side
                        // 620056 when that total is positive and 619830 otherwise; the lines after
                        // it use the reverse mapping, so for same-signed figures they sit
                        // opposite. Example: base 100, CGST 9, SGST 9, IGST 0 gives 118 on 620056,
                        // then 100, 9 and 9 on 619830, and no IGST line.
                        sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, lcParticulars, String.Format(StringTable.ReadString(1437037), Math.Abs(lnChequeamount + lnNetchequeamount)), ((lnChequeamount + lnNetchequeamount) > 0 ? StringTable.ReadString(620056) : StringTable.ReadString(619830)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcMtfOffsetaccount, String.Format(StringTable.ReadString(1437037), Math.Abs(lnChequeamount)), (lnChequeamount > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        // Tax lines appear only for nonzero components, and their amounts use the
                        // default ToString instead of the 1437037 format of the two lines above.
                        if (lnCGST != 0) {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcCgstoffsetaccount, Math.Abs(lnCGST).ToString(), (lnCGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                        if (lnSGST != 0) {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcSgstoffsetaccount, Math.Abs(lnSGST).ToString(), (lnSGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                        if (lnIGST != 0) {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcIgstoffsetaccount, Math.Abs(lnIGST).ToString(), (lnIGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                    }
                    //for normal narration values
                    lcjvnarration1 = tcNarrationline1;
                    lcjvnarration2 = tcNarrationline2;
                    lcjvnarration3 = tcNarrationline3;
                    lcjvnarration4 = tcNarrationline4;
                    if (loOgl_branchmaster.Rows.Count != 0)
                    {
                        if (loOgl_branchmaster.Rows.Find(new object[] { StringTable.ReadString(1437079) }) != null)
                        {
                            lcjvnarration1 = this.PaymentnarrationLegend(lcjvnarration1, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration2 = this.PaymentnarrationLegend(lcjvnarration2, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration3 = this.PaymentnarrationLegend(lcjvnarration3, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration4 = this.PaymentnarrationLegend(lcjvnarration4, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                        }
                    }

                    lnCGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437102)]);
                    lnSGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437135)]);
                    lnIGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437168)]);
                    lnNetchequeamount = lnCGST + lnSGST + lnIGST;
                    lnBounceamount = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437201)]);
                    lnChequeamount = lnBounceamount;
                    // A nonzero normal base takes the number right after any voucher the MTF group
                    // of the same row used.
                    if (lnChequeamount != 0) {
                        lnLastvoucher += 1;
                        lcVouchernumber = lnLastvoucher.ToString().Trim();
                        lcVouchernumbercontrol = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcVouchernumber.PadLeft(7, '0');
                        sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, lcParticulars, String.Format(StringTable.ReadString(1437037), Math.Abs(lnChequeamount + lnNetchequeamount)), ((lnChequeamount + lnNetchequeamount) > 0 ? StringTable.ReadString(620056) : StringTable.ReadString(619830)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcOffsetaccount, String.Format(StringTable.ReadString(1437037), Math.Abs(lnChequeamount)), (lnChequeamount > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        if (lnCGST != 0) {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcCgstoffsetaccount, Math.Abs(lnCGST).ToString(), (lnCGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                        if (lnSGST != 0) {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcSgstoffsetaccount, Math.Abs(lnSGST).ToString(), (lnSGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                        if (lnIGST != 0) {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcIgstoffsetaccount, Math.Abs(lnIGST).ToString(), (lnIGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                    }
                    //for Span narration values
                    lcjvnarration1 = tcSpanNarrationline1;
                    lcjvnarration2 = tcSpanNarrationline2;
                    lcjvnarration3 = tcSpanNarrationline3;
                    lcjvnarration4 = tcSpanNarrationline4;
                    if (loOgl_branchmaster.Rows.Count != 0)
                    {
                        if (loOgl_branchmaster.Rows.Find(new object[] { StringTable.ReadString(1437242) }) != null)
                        {
                            lcjvnarration1 = this.PaymentnarrationLegend(lcjvnarration1, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration2 = this.PaymentnarrationLegend(lcjvnarration2, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration3 = this.PaymentnarrationLegend(lcjvnarration3, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));
                            lcjvnarration4 = this.PaymentnarrationLegend(lcjvnarration4, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436820)]), 0, Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436853)]), Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1436892)]));

                        }
                    }

                    lnCGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437259)]);
                    lnSGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437288)]);
                    lnIGST = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437317)]);
                    lnNetchequeamount = lnCGST + lnSGST + lnIGST;
                    lnBounceamount = Convert.ToDouble(tblJvInterest.Rows[lnI1][StringTable.ReadString(1437346)]);
                    lnChequeamount = lnBounceamount;
                    if (lnChequeamount != 0)
                    {
                        lnLastvoucher += 1;
                        lcVouchernumber = lnLastvoucher.ToString().Trim();
                        lcVouchernumbercontrol = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcVouchernumber.PadLeft(7, '0');

                        sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, lcParticulars, String.Format(StringTable.ReadString(1437037), Math.Abs(lnChequeamount + lnNetchequeamount)), ((lnChequeamount + lnNetchequeamount) > 0 ? StringTable.ReadString(620056) : StringTable.ReadString(619830)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcSpanOffsetaccount, String.Format(StringTable.ReadString(1437037), Math.Abs(lnChequeamount)), (lnChequeamount > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        if (lnCGST != 0)
                        {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcCgstoffsetaccount, Math.Abs(lnCGST).ToString(), (lnCGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                        if (lnSGST != 0)
                        {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcSgstoffsetaccount, Math.Abs(lnSGST).ToString(), (lnSGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                        if (lnIGST != 0)
                        {
                            sw.WriteLine(Journalline(lcVouchernumbercontrol, tdJournaldate, tcExchcode, tnSpecialvallan, tcSpecialbooktypecode, lcFullstring, tcSpecialjv, tcIgstoffsetaccount, Math.Abs(lnIGST).ToString(), (lnIGST > 0 ? StringTable.ReadString(619830) : StringTable.ReadString(620056)), lcjvnarration1, lcjvnarration2, lcjvnarration3, lcjvnarration4, tblJvInterest.Rows[lnI1], tnApplygst));
                        }
                    }
                }
                // Clearing the rows lets the row count after the next Fill reflect only what the
                // second series query returned; the columns stay.
                loSeriesdata.Clear();

                //Updating last series code
                lcSqlstring = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                // The final counter goes into this query; when no voucher was written it is still
                // the number read at the start.
                lcSqlstring = lcSqlstring + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487436) + lnLastvoucher.ToString() + StringTable.ReadString(1437464);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loSeriesdata);
                // No returned row counts as failure: the writer is closed, so lines already
                // written stay in the file, but tcOutputfile remains null and null is returned.
                if (loSeriesdata.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                    if (loLdcommon.gcConn.State==ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (sw != null) sw.Close();
                    sw?.Dispose();
                    sw = null;
                    loSeriesdata.Clear();
                    loSetupparameters.Clear();
                    loInterestdata.Clear();
                    loSeriesdata = null;
                    loSetupparameters = null;
                    loInterestdata = null;
                    lcSqlstring = null;
                    return null;
                }
                // Closing flushes the buffered lines to disk before the file name is handed back.
                if (sw != null) sw.Close();

                tcOutputfile = lcOutputfile;
                // With distinct set to false, every row of tblJvInterest is kept, reduced to three
                // columns in a table named by entry 1437521.
                tblClientmaster = tblJvInterest.DefaultView.ToTable(StringTable.ReadString(1437521), false, StringTable.ReadString(12925), StringTable.ReadString(13016), StringTable.ReadString(487654));

                // Closed here and then disposed again in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                sw?.Dispose(); sw = null;
                loSeriesdata.Clear();
                loSetupparameters.Clear();
                loSeriesdata = null;
                loSetupparameters = null;
                lcSqlstring = null;
                // The count reported is of loInterestdata, so it includes rows the view filter
                // left out of the vouchers.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loInterestdata.Rows.Count.ToString();
                return loInterestdata;
            } catch (Exception loEx) {
                // Builds a module name from the stack trace: when pattern 12078 matches past its
                // start, the text from six characters after the first 12089 marker onward is
                // taken.
                string lcModulename = String.Empty;
                if (Regex.IsMatch(loEx.StackTrace, StringTable.ReadString(12078)))
                    if (Regex.Match(loEx.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        lcModulename = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loEx.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcModulename;
                // The last query text built goes into the log, pointing at the statement that was
                // running when the error came.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                // Clears the output path, then control passes through the finally block to the
                // closing return null.
                tcOutputfile = null;
            } finally {
                // Runs on every exit, including successes and early returns, so the shared
                // connection is always disposed and set to null and cannot be reused by the
                // caller.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
            return null;
        }
      

        /// <summary>
        /// Returns a copy of the filter table holding its database rows plus one new row for each
        /// XML key not already there, or null on failure with the reason in gcErrormessage. The
        /// connection must be open on entry and is disposed before the method returns.
        /// </summary>
        public DataTable Interestdigitalclifilter(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath, int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter, string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno, string tcContractselfilter, int tnIgnoresubbroker, string tcSpanIntxmlfile)
        {
            #region "Declaration Section"
            // Starts null so a failure before the query is built logs no query text.
            String lcSqlstring = null;
            DataTable loXmltable, loUserfilter;
            #endregion

            try
            {
                #region "Basic Validation"
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                // The XML file must exist before anything is read; the message embeds its path.
                if (!File.Exists(tcSpanIntxmlfile))
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(420948) + tcSpanIntxmlfile + StringTable.ReadString(633749);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }
                #endregion
                loXmltable = new DataTable();
                // DataTable.ReadXml cannot infer a schema, so the file has to carry one, such as a
                // file written with XmlWriteMode.WriteSchema; otherwise it throws and the catch
                // returns null.
                System.Data.XmlReadMode xReadMode = loXmltable.ReadXml(tcSpanIntxmlfile); 
                // An XML file without rows ends the call with message 982960.
                if (loXmltable.Rows.Count==0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(982960);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    loXmltable?.Dispose();
                    loXmltable = null;
                    return null;
                }

                #region "Sql statement"
                // The filter rows come from a single query built only from fixed fragments.
                loUserfilter = new DataTable();
                lcSqlstring = StringTable.ReadString(983067);
                lcSqlstring += Sqlpart(983132, 983195, 983260, 983325, 983392, 983461, 983526, 983593, 983662, 983729, 983790, 983857, 983920, 983987, 984056, 984101, 984162, 984223, 984294, 617242, 984355);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loUserfilter);
                // Keying this column drives the Find test, and because new rows are added at once,
                // a second XML row with the same key is found and skipped, so duplicate keys in
                // the file yield one new row.
                loUserfilter.PrimaryKey = new DataColumn[] { loUserfilter.Columns[StringTable.ReadString(984398)] };
                #endregion

                int lnI = 0;
                string fileNamefull;
                while (lnI <= loXmltable.Rows.Count - 1)
                {
                    // Only XML keys missing from the table get a new row; existing rows are never
                    // changed.
                    if (loUserfilter.Rows.Find(new object[] { loXmltable.Rows[lnI][StringTable.ReadString(12925)] })==null)
                    {
                        fileNamefull = string.Empty;
                        // Built from the folder, a fixed part, the transaction date formatted with
                        // 421292, a separator, the trimmed key and suffix 984427, joined by plain
                        // concatenation.
                        fileNamefull = tcFilepath + StringTable.ReadString(984415) + tdTransactiondate.ToString(StringTable.ReadString(421292)) + StringTable.ReadString(984424) + Convert.ToString(loXmltable.Rows[lnI][StringTable.ReadString(12925)]).Trim() + StringTable.ReadString(984427);
                        // Fills the new row from session values, fixed values, empty strings,
                        // zeros and XML columns; column 984602 takes XML column 984621, 984638
                        // takes 984651, 984687 takes 984700 and 984715 takes 487654.
                        DataRow loNewrow = loUserfilter.NewRow();
                        loNewrow[StringTable.ReadString(984436)] = loLdcommon.gcFirmnumber;
                        loNewrow[StringTable.ReadString(984451)] = loLdcommon.gcFinancialyear;
                        loNewrow[StringTable.ReadString(984398)] = loXmltable.Rows[lnI][StringTable.ReadString(12925)];
                        loNewrow[StringTable.ReadString(984468)] = loXmltable.Rows[lnI][StringTable.ReadString(13016)];
                        loNewrow[StringTable.ReadString(984485)] = StringTable.ReadString(984504);
                        loNewrow[StringTable.ReadString(984511)] = tdTransactiondate;
                        loNewrow[StringTable.ReadString(619651)] = "";
                        loNewrow[StringTable.ReadString(619679)] = "";
                        loNewrow[StringTable.ReadString(984530)] = 0;
                        loNewrow[StringTable.ReadString(12802)] = fileNamefull;
                        loNewrow[StringTable.ReadString(984553)] = "";
                        loNewrow[StringTable.ReadString(984566)] = "";
                        loNewrow[StringTable.ReadString(984585)] = loXmltable.Rows[lnI][StringTable.ReadString(984585)];
                        loNewrow[StringTable.ReadString(984602)] = loXmltable.Rows[lnI][StringTable.ReadString(984621)];
                        loNewrow[StringTable.ReadString(984638)] = loXmltable.Rows[lnI][StringTable.ReadString(984651)];
                        loNewrow[StringTable.ReadString(984668)] = 0;
                        loNewrow[StringTable.ReadString(984687)] = loXmltable.Rows[lnI][StringTable.ReadString(984700)];
                        loNewrow[StringTable.ReadString(984715)] = loXmltable.Rows[lnI][StringTable.ReadString(487654)];
                        loNewrow[StringTable.ReadString(984730)] = loXmltable.Rows[lnI][StringTable.ReadString(984730)];
                        // The status column records whether the file named above exists on disk at
                        // this moment.
                        if (File.Exists(fileNamefull)) 
                            loNewrow[StringTable.ReadString(984745)] = StringTable.ReadString(984768);
                        else 
                            loNewrow[StringTable.ReadString(984745)] = StringTable.ReadString(984783);
                        // Adding the row here, inside the loop, is what lets later XML rows with
                        // the same key be skipped.
                        loUserfilter.Rows.Add(loNewrow);
                    }
                    lnI++;
                }
                loXmltable.Clear();
                loXmltable = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                // ToTable returns a separate copy holding both the loaded rows and the added ones.
                return loUserfilter.DefaultView.ToTable();
            }
            catch (Exception loEx)
            {
                string lcModulename = String.Empty;
                if (Regex.IsMatch(loEx.StackTrace, StringTable.ReadString(12078)))
                    if (Regex.Match(loEx.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        lcModulename = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loEx.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcModulename;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // As in the other method, the connection is disposed and nulled on every exit.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Replaces every occurrence of four placeholder tokens, in turn, with the normal, credit,
        /// MTF and span figures written by the default ToString, which follows the current culture;
        /// a template with the normal token and a normal figure of 12.5 gets "12.5" there. A null
        /// template throws NullReferenceException.
        /// </summary>
        public string PaymentnarrationLegend(string tcMainstring, double tnNormalInterest, double tnCreditInterest, double tnMtfInterest, double tnSpanInterest)
        {
            tcMainstring = tcMainstring.Replace(StringTable.ReadString(1221781), tnNormalInterest.ToString().Trim());
            tcMainstring = tcMainstring.Replace(StringTable.ReadString(1221786), tnCreditInterest.ToString().Trim());
            tcMainstring = tcMainstring.Replace(StringTable.ReadString(1221791), tnMtfInterest.ToString().Trim());
            tcMainstring = tcMainstring.Replace(StringTable.ReadString(1226215), tnSpanInterest.ToString().Trim());
            return tcMainstring;
        }

        /// <summary>
        /// Joins the StringTable entries in the order given with no separator; called with no ids
        /// it returns an empty string.
        /// </summary>
        private static string Sqlpart(params int[] taStringids)
        {
            StringBuilder loSql = new StringBuilder();
            foreach (int lnStringid in taStringids)
            {
                loSql.Append(StringTable.ReadString(lnStringid));
            }
            return loSql.ToString();
        }

        /// <summary>
        /// Builds one output line: fourteen fields joined by separator 487651, then a tail wrapping
        /// column 619948 of the interest row and tnApplygst between fixed fragments. Field order is
        /// voucher control, date in format 435, exchange code, tnSpecialvallan, book type code,
        /// party name, tcSpecialjv, account, amount, tcDrcr and the four narrations.
        /// Convert.ToString turns a DBNull column into an empty string.
        /// </summary>
        private static string Journalline(string tcVouchernumbercontrol, DateTime tdJournaldate, string tcExchcode, int tnSpecialvallan, string tcSpecialbooktypecode, string tcPartyname, string tcSpecialjv, string tcAccount, string tcAmount, string tcDrcr, string tcJvnarration1, string tcJvnarration2, string tcJvnarration3, string tcJvnarration4, DataRow loInterestrow, int tnApplygst)
        {
            string lcSeparator = StringTable.ReadString(487651);
            return tcVouchernumbercontrol + lcSeparator + tdJournaldate.ToString(StringTable.ReadString(435)) + lcSeparator + tcExchcode + lcSeparator + tnSpecialvallan.ToString() + lcSeparator + tcSpecialbooktypecode + lcSeparator + tcPartyname + lcSeparator + tcSpecialjv + lcSeparator + tcAccount + lcSeparator + tcAmount + lcSeparator + tcDrcr + lcSeparator + tcJvnarration1 + lcSeparator + tcJvnarration2 + lcSeparator + tcJvnarration3 + lcSeparator + tcJvnarration4 + StringTable.ReadString(1437054) + Convert.ToString(loInterestrow[StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + tnApplygst.ToString() + StringTable.ReadString(1437072);
        }
    }
}
