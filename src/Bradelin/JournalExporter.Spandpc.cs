/*
 * Builds one large Oracle query from resource fragments, the caller's date range, firm number,
 * financial year and option flags, then runs it over the connection held by loLdcommon. It walks
 * the returned rows and writes a pipe-delimited journal file. Consecutive rows that share a
 * PartyKey form one voucher, which is written as a party line, an offset-account line and up to
 * four GST lines. Its number comes from a series lookup made when the voucher is flushed. Every
 * path but success returns null and leaves a message in gcErrormessage; success returns the query
 * rows, and the finally block disposes and clears both the adapter and the connection on
 * loLdcommon.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using System.Data;

using Oracle.ManagedDataAccess.Client;

using System.Text.RegularExpressions;
using Resources;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {
        /// <summary>
        /// Expects loLdcommon.gcConn to be open on entry, and uses that connection for the main
        /// query and for every series lookup. tnClearbalance, tnIgnoreSebimtf and tnApplygst act as
        /// flags only when they equal 1; any other value takes the other branch. On success
        /// tcOutputfile receives the written file path and the query rows are returned. On any
        /// failure it returns null, tcOutputfile stays null and gcErrormessage explains why. The
        /// connection is disposed whatever the outcome, so a caller must supply a new open
        /// connection before calling again.
        /// </summary>
        public DataTable Spandpc(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, int tnClearbalance, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, out string tcOutputfile, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount, int tnApplygst, string tcServicestate, int tnIgnoreSebimtf, string tcExchangeFilter)
        {
            // Declared outside the try block so the catch block can pass the last built SQL text,
            // whether the main query or a series lookup, to the error log.
            string lcSqlcmd = string.Empty;
            string lcOutputpath;
            // An out parameter must be assigned before any return, and setting it here means every
            // early exit reports no file. The only place that sets a real path is after the writer
            // has been closed on the success path.
            tcOutputfile = null;
            // Full path of the output text file, built from the output folder plus a timestamped
            // name once the main query has filled its table.
            string lc_filename;
            DataTable loDatatable;
            DataTable loSeriestable;
            StreamWriter loFilewriter;
            // Declared and cleared alongside loFilewriter, and closed and disposed on each exit
            // path in the same way.
            StreamWriter loFilereader;

            // Settlement number written on every line of the current voucher; it is overwritten on
            // each row, so a voucher carries the value from its group's last row.
            string lcSettlmntNo;
            // Party key of the group being accumulated; it becomes the account field of the
            // voucher's party line when the group is flushed.
            string lcPartyKeyNew;
            // lnNetAmount is the group's summed turnover and goes on the offset-account line. Its
            // non-zero test decides whether a group produces any output at all, so a group whose
            // turnover sums to exactly zero is skipped silently.
            double lnNetAmount;
            // Sum of the four GST amounts for the current voucher, computed only at flush time and
            // added to the turnover on the party line.
            double lnTotalAmount;
            // Accumulates the same turnover values as lnNetAmount, row by row; it is the base that
            // the GST percentages are applied to and the first part of the party-line amount.
            double lnTurnoverlacs;
            // The four GST amounts start at zero for each group and are filled in only when a
            // voucher is flushed with a series found. A zero amount suppresses its line, so with
            // GST off only the party and offset lines are written.
            double lnCgstamount;
            double lnSgstamount;
            double lnIgstamount;
            double lnUgstamount;
            // Percentages are read from the first row of each party group only, and only when
            // tnApplygst is 1; later rows of the same group cannot change them.
            double lnCgstpercentage;
            double lnSgstpercentage;
            double lnIgstpercentage;
            double lnUgstpercentage;
            // Voucher number shared by every line of one voucher; it is rebuilt from the series
            // lookup for each voucher flushed.
            string lcjvno;
            try
            {
                // Nothing is queried unless the connection is already open. This early return
                // still runs the finally block, which disposes the connection and sets it to null
                // on loLdcommon.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Required for data extraction";
                    return null;
                }
                // On a 64-bit operating system the method refuses to run in a 32-bit process and
                // returns null with a configuration message; on a 32-bit operating system this
                // check is skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!(Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = "Please configure IIS to support 64 bit dll";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // A blank or whitespace-only tcFilepath falls back to the system temp folder;
                // otherwise the trimmed value is used as the output folder.
                if (tcFilepath.Trim() == "")
                {
                    lcOutputpath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcOutputpath = tcFilepath.Trim();
                }
                // If the folder cannot be created the method returns null after closing the
                // connection; this branch sets no gcErrormessage of its own.
                if (!(loLdcommon.Createdirectory(lcOutputpath)))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The main query text is assembled by appending resource fragments in a fixed
                // order, so fragments, spliced values and the conditional pieces further down must
                // stay in this sequence for the statement to remain valid.
                loDatatable = new DataTable();
                lcSqlcmd = string.Empty;
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2079718);
                // Dates are spliced into the SQL as text using the format string read from one
                // shared resource entry; every date splice in the query uses that same entry, so
                // changing it changes all of them at once.
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2079763) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2079810);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2079899);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2079954) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(889195);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(916103) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2080051);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080104);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080159);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080216);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080420);
                // The firm number is spliced between two fixed fragments as plain text, and the
                // same pattern is repeated wherever the query needs the firm.
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080473) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080546);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080627);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080706) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2080801);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1008427) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2080850);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080903);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2080958);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081063);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081172);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081283);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081392);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081447);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081534);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081676);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081795);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2081941);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082054);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1404907);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082200);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082241);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082280);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082351);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082517);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(713334);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082753);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2082921);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2083071);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2083176);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2083312);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2083466);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2083696);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2083908);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2084068);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2084272);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2084420);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2084568);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2084792);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(959898);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2084998);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085196);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085344);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085377);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085430);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085521);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085610);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085764);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085833);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085912);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2085987);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086058);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086137);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086244);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086349);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086432);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086539);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086666) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The exchange filter passes through EscapeFilterList, then one resource fragment
                // inside that result is replaced by another before it is placed between two fixed
                // fragments.
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086731) + EscapeFilterList(tcExchangeFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(2086788)) + StringTable.ReadString(31026);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2086827) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2086916);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(911042) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2086961);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087006);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087057);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087191);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087347);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087446);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087505);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087576);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087708);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087777);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1417756);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087866);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087993);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2088116);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2088237);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2088427);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2088627);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2088752);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2088898);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089032);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089103);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089188);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089348);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1422596);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087866);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087993);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089522);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089656);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089757);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089824);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2089966);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090110);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090227);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090389);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090478);
                // tnClearbalance equal to 1 selects one fragment and any other value selects the
                // alternative, so exactly one of the two is always present in the query.
                if (tnClearbalance == 1)
                {
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090680);
                }
                else
                {
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090759);
                }
                // When tnIgnoreSebimtf is 1, extra fragments are inserted at four separate points
                // of the query; all four insertions are tied to the same flag and have to be kept
                // in step when the query is edited.
                if (tnIgnoreSebimtf == 1)
                {
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090838);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2090935);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091060);
                }
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091192) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The financial year spliced here is the numeric gnFinancialyear converted to
                // text; the series lookups further down use gcFinancialyear instead.
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1846465) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                if (tnIgnoreSebimtf == 1)
                {
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091265);
                }
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(334962);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091374);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091479);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091592);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2087866);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091645);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091736);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091833);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091948);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092080);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092205);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092324);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092425);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092482);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092634);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092790);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092861);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2092982);
                if (tnIgnoreSebimtf == 1)
                {
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093112);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093199);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093316);
                }
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093439) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                if (tnIgnoreSebimtf == 1)
                {
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(2091265);
                }
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093508);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093617);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093726);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093811);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2093914);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094025);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094134);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094177);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094304);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094422);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094533);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094618);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094699);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094839) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094916) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1070298);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(832930) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2095017);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095056);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095161);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095188);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094533);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095313);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095418);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095576) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095667) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1070298);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(832930) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2095017);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095056);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(492722);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095782);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095831);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095930);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096023);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096116);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094533);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094618);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094699);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094839) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094916) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1070298);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(832930) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2095017);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095056);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(745675);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096235);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(202484);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096316);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096395);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096430);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096547);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096656);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096763);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2094533);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095313);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095418);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095576) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095667) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1070298);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(832930) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2095017);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2095056);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(745675);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096895);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2096994);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2097091);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2097184);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2097223);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2097383);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2097496);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2097599);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098013);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098110);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098221);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098519);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098671);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098774);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(608448);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098865) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2098966) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(596790);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099081);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099170);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099261);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(507999);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099338);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099381);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099492);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099591);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099690);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099793);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(745675);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099874);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2099967);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100054);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100139);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(494669);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100234);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100301);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100362);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100465);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100556);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100663);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100770);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100881);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2100992);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101089);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101170);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101245);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101372);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101451);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101548);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101639);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101738);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101831);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2101936);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102027);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102239);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102286);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102416);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102539);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102675);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102798);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2102932);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103066);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103181);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103298);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103399);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103561);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103717);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103879);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2103928);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104049);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104183);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104310);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104448);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104584);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104673);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104706);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104821);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104948);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105063);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105195);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105325);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105412);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105469);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105530);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105623);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105740);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105825);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2105908) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106003);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106145);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106277);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106370) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106477);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106631);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106801);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2106844);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107030);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107204);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107392);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107505);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107657);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107772);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2107954);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2104584);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108075);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108154);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108306);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108446);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108598);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108687);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2108901);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109137);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109178);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109283);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109386);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109505);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109560);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109607);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109694);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109783);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2109898);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110005);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(25747);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(531918);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(560742);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(531748);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110088);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(532106);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(532217);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110191);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110306);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110421);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110528);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110643);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110756);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2110869);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111005);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111149);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111293);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111437);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111534);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111643);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111783);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2111910);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112046);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112190);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112324);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1207979);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112427);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112552);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112669);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112786);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2112897);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(26845);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113018);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(361107);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113200);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113245);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(141491);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113356);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113492);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(176665);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(384246);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113609);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113664);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(26845);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113733);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113792);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113998);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(722088);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114067);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114255);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114382);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(854479);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(361060);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114518);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114635);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114702);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114916);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2114993);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115066);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115262);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115392);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(26845);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115461);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(361107);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(361060);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115643);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(141491);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113356);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113492);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(176665);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(384246);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2113609);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115752);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115805);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2115876);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(409939);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(692180);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116094);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116294);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116434);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116582);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(330972);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116653);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116776);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2116849);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(199823);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(717142);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117069);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117271);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117407);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117492);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117543);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(378439);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(471862);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117737);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2117873);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118087);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118283);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118425);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118571);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118705);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118774);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2118861);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119095);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(861480);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119192);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119408);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119564);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(409939);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(696696);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119728);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119874);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2119971);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(190611);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(721305);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120215);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120435);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120595);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120787);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120850);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120913);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2120976);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121037);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121096);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121167);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121309);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121443);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121512);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121652);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121784);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121853) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2121944);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122088);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(1785545) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122163);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(976492);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122286) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122387);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122539);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122610);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122709);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122816);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2122905);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2123018);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2123148);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2123235);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2123365);
                lcSqlcmd = lcSqlcmd + StringTable.ReadString(2123511);
                // The adapter is stored on loLdcommon, and each later series lookup replaces it
                // with a new one; the finally block disposes whichever adapter is current at exit.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                // Filling the table opens no connection of its own here because the connection is
                // already open. The loop below reads the columns PartyKey, SettlmntNo, turnover
                // and the four GST percentage columns by name, so the query has to return those
                // columns. DataRow name lookup ignores case, which is why cgstpercentage and
                // Sgstpercentage resolve regardless of their spelling.
                loLdcommon.moDataadapter.Fill(loDatatable);
                loSeriestable = new DataTable();
                loFilewriter = null;
                loFilereader = null;
                // The file name is ST_ followed by the local time to the second, so two runs
                // writing to the same folder in the same second produce the same name, and the
                // second writer replaces the first file's contents.
                lc_filename = lcOutputpath + "\\ST_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
                // The file is created before any row is examined, so a query with no rows still
                // leaves an empty file on disk even though the method then returns null.
                loFilewriter = new StreamWriter(lc_filename);
                // Group state starts empty, so the first row always opens a new group and no flush
                // happens before it, because lnNetAmount is still zero.
                lcSettlmntNo = string.Empty;
                lcPartyKeyNew = string.Empty;
                lcjvno = string.Empty;
                lnNetAmount = 0;
                lnTotalAmount = 0;
                lnTurnoverlacs = 0;
                lnCgstamount = 0;
                lnSgstamount = 0;
                lnIgstamount = 0;
                lnUgstamount = 0;
                lnCgstpercentage = 0;
                lnSgstpercentage = 0;
                lnIgstpercentage = 0;
                lnUgstpercentage = 0;
                // One pass over the rows in the order returned. Rows of one party only merge into
                // a single voucher when they are adjacent, so a party that appears in two separate
                // runs of rows yields two vouchers.
                for (int lnTrav = 0; lnTrav <= loDatatable.Rows.Count - 1; lnTrav++)
                {
                    // A group break happens when the party key changes or when the held key is
                    // empty. An empty PartyKey in the data therefore breaks again on the next row,
                    // so each such row forms its own group.
                    if ((lcPartyKeyNew != Convert.ToString(loDatatable.Rows[lnTrav]["PartyKey"])) || string.IsNullOrEmpty(lcPartyKeyNew))
                    {
                        // The previous group is flushed only if its summed turnover is non-zero;
                        // for example, rows of +500 and -500 for one party produce no lines and no
                        // series lookup.
                        if (lnNetAmount != 0)
                        {
                            // The series table is reused across vouchers, so it is cleared first;
                            // otherwise Fill would append a second row and the number would still
                            // be taken from the stale first row.
                            loSeriestable.Clear();
                            // The series lookup is filtered by firm, financial year, series code
                            // and series tag. Single quotes in the code and tag are doubled before
                            // splicing so they stay inside their literals.
                            lcSqlcmd = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                            lcSqlcmd = lcSqlcmd + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487448);
                            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(loSeriestable);
                            // A missing series aborts the whole export. Lines already written for
                            // earlier vouchers stay in the closed file, but tcOutputfile remains
                            // null and null is returned.
                            if (loSeriestable.Rows.Count == 0)
                            {
                                if (!(loFilewriter == null))
                                {
                                    loFilewriter.Close();
                                }
                                if (!(loFilereader == null))
                                {
                                    loFilereader.Close();
                                }
                                loLdcommon.gcErrormessage = "Invalid or missing series";
                                if (loLdcommon.gcConn.State == ConnectionState.Open)
                                {
                                    loLdcommon.gcConn.Close();
                                }
                                loFilewriter?.Dispose();
                                loFilewriter = null;
                                loFilereader?.Dispose();
                                loFilereader = null;
                                loSeriestable?.Rows?.Clear();
                                loSeriestable?.Dispose();
                                loDatatable?.Rows?.Clear();
                                loDatatable?.Dispose();
                                return null;
                            }
                            else
                            {
                                // The voucher number is one less than the DecimalMode value of the
                                // first series row; a DecimalMode of 15 gives 14. A null
                                // DecimalMode makes Convert.ToInt32 throw, and the export ends in
                                // the catch block.
                                string lcSeriescodeno = (Convert.ToInt32(loSeriestable.Rows[0]["DecimalMode"]) - 1).ToString().Trim();
                                // The series code is padded to five characters but not cut, and
                                // the number is zero-filled to seven digits. For example, code AB
                                // and number 14 give JV, then AB followed by three spaces, then
                                // 0000014. A code longer than five characters lengthens the
                                // voucher number.
                                lcjvno = "JV" + tcSeriescode.PadRight(5, ' ') + lcSeriescodeno.PadLeft(7, '0');
                                // Each GST amount is the group turnover times its percentage,
                                // rounded to two decimals with Math.Round's default to-even rule.
                                // For example, turnover 1000 at 9 percent CGST and 9 percent SGST
                                // gives 90 and 90. A midpoint such as 0.125 rounds to 0.12.
                                lnCgstamount = lnCgstamount + Math.Round(lnTurnoverlacs * lnCgstpercentage / 100, 2);
                                lnSgstamount = lnSgstamount + Math.Round(lnTurnoverlacs * lnSgstpercentage / 100, 2);
                                lnIgstamount = lnIgstamount + Math.Round(lnTurnoverlacs * lnIgstpercentage / 100, 2);
                                lnUgstamount = lnUgstamount + Math.Round(lnTurnoverlacs * lnUgstpercentage / 100, 2);
                                // Continuing the example, the total of 180 is added to the
                                // turnover of 1000 on the party line, giving 1180. Because
                                // lnTotalAmount is reset to zero at each group start, this sum
                                // covers only the current voucher.
                                lnTotalAmount = lnTotalAmount + lnCgstamount + lnSgstamount + lnIgstamount + lnUgstamount;
                            }
                            // The party line carries the group's party key and turnover plus GST;
                            // the text after the amount is a resource fragment that distinguishes
                            // it from the offset lines. Amounts use double.ToString, so their
                            // decimal separator and digits follow the current thread culture.
                            loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + lcPartyKeyNew + "|" + (lnTurnoverlacs + lnTotalAmount).ToString() + StringTable.ReadString(487790) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));

                            if (lnNetAmount != 0)
                            {
                                // The offset line posts the plain summed turnover, 1000 in the
                                // example, to tcOffsetaccount. It differs from the party line only
                                // in the account, the amount and the fragment after the amount.
                                loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcOffsetaccount + "|" + lnNetAmount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                            }
                            // Each GST amount goes to its own offset account, and a zero amount
                            // writes no line. With the example percentages only the CGST and SGST
                            // lines appear, and each posts 90.
                            if (lnCgstamount != 0)
                            {
                                loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcCgstoffsetaccount + "|" + lnCgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                            }
                            if (lnSgstamount != 0)
                            {
                                loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcSgstoffsetaccount + "|" + lnSgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                            }
                            if (lnIgstamount != 0)
                            {
                                loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcIgstoffsetaccount + "|" + lnIgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                            }
                            if (lnUgstamount != 0)
                            {
                                loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcUgstoffsetaccount + "|" + lnUgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                            }
                        }
                        // From here the new group begins: totals and percentages are reset, and
                        // the settlement and party key are taken from the current row. This step
                        // runs whether or not the previous group was flushed.
                        lnNetAmount = 0;
                        lcSettlmntNo = Convert.ToString(loDatatable.Rows[lnTrav]["SettlmntNo"]);
                        lnTurnoverlacs = 0;
                        lnTotalAmount = 0;
                        lnCgstamount = 0;
                        lnSgstamount = 0;
                        lnIgstamount = 0;
                        lnUgstamount = 0;
                        lnCgstpercentage = 0;
                        lnSgstpercentage = 0;
                        lnIgstpercentage = 0;
                        lnUgstpercentage = 0;
                        if (tnApplygst == 1)
                        {
                            lnCgstpercentage = Convert.ToDouble(loDatatable.Rows[lnTrav]["cgstpercentage"]);
                            lnSgstpercentage = Convert.ToDouble(loDatatable.Rows[lnTrav]["Sgstpercentage"]);
                            lnIgstpercentage = Convert.ToDouble(loDatatable.Rows[lnTrav]["igstpercentage"]);
                            lnUgstpercentage = Convert.ToDouble(loDatatable.Rows[lnTrav]["ugstpercentage"]);
                        }
                        lcPartyKeyNew = Convert.ToString(loDatatable.Rows[lnTrav]["PartyKey"]);
                    }
                    // Every row, including the first one of a group, refreshes the party and
                    // settlement, so the flushed voucher uses the settlement number of its last
                    // row.
                    lcPartyKeyNew = Convert.ToString(loDatatable.Rows[lnTrav]["PartyKey"]);
                    lcSettlmntNo = Convert.ToString(loDatatable.Rows[lnTrav]["SettlmntNo"]);
                    lnNetAmount = lnNetAmount + Convert.ToDouble(loDatatable.Rows[lnTrav]["turnover"]);
                    lnTurnoverlacs = lnTurnoverlacs + Convert.ToDouble(loDatatable.Rows[lnTrav]["turnover"]);
                }
                // The last group never meets a party change inside the loop, so it is flushed here
                // with the same series lookup, numbering and GST arithmetic as the flushes inside
                // the loop.
                if (lnNetAmount != 0)
                {
                    loSeriestable.Clear();
                    lcSqlcmd = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                    lcSqlcmd = lcSqlcmd + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + tcSeriestag.Replace("'", "''") + StringTable.ReadString(487448);
                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(loSeriestable);
                    // As in the loop, a missing series at this final flush returns null and leaves
                    // earlier vouchers in the file without reporting its path.
                    if (loSeriestable.Rows.Count == 0)
                    {
                        if (!(loFilewriter == null))
                        {
                            loFilewriter.Close();
                        }
                        if (!(loFilereader == null))
                        {
                            loFilereader.Close();
                        }
                        loLdcommon.gcErrormessage = "Invalid or missing series";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        loFilewriter?.Dispose();
                        loFilewriter = null;
                        loFilereader?.Dispose();
                        loFilereader = null;
                        loSeriestable?.Rows?.Clear();
                        loSeriestable?.Dispose();
                        loDatatable?.Rows?.Clear();
                        loDatatable?.Dispose();
                        return null;
                    }
                    else
                    {
                        string lcSeriescodeno = (Convert.ToInt32(loSeriestable.Rows[0]["DecimalMode"]) - 1).ToString().Trim();
                        lcjvno = "JV" + tcSeriescode.PadRight(5, ' ') + lcSeriescodeno.PadLeft(7, '0');
                        lnCgstamount = lnCgstamount + Math.Round(lnTurnoverlacs * lnCgstpercentage / 100, 2);
                        lnSgstamount = lnSgstamount + Math.Round(lnTurnoverlacs * lnSgstpercentage / 100, 2);
                        lnIgstamount = lnIgstamount + Math.Round(lnTurnoverlacs * lnIgstpercentage / 100, 2);
                        lnUgstamount = lnUgstamount + Math.Round(lnTurnoverlacs * lnUgstpercentage / 100, 2);
                        lnTotalAmount = lnTotalAmount + lnCgstamount + lnSgstamount + lnIgstamount + lnUgstamount;

                    }
                    loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + lcPartyKeyNew + "|" + (lnTurnoverlacs + lnTotalAmount).ToString() + StringTable.ReadString(487790) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                }
                // Writes the final group's offset line, gated on the same non-zero net amount as
                // the party line above it.
                if (lnNetAmount != 0)
                {
                    loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcOffsetaccount + "|" + lnNetAmount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                }
                // These four lines sit outside the net-amount check, but the GST amounts were
                // reset to zero at the last group start and are computed only in the final flush.
                // They can therefore be non-zero only when that flush has run.
                if (lnCgstamount != 0)
                {
                    loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcCgstoffsetaccount + "|" + lnCgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                }
                if (lnSgstamount != 0)
                {
                    loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcSgstoffsetaccount + "|" + lnSgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                }
                if (lnIgstamount != 0)
                {
                    loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcIgstoffsetaccount + "|" + lnIgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                }
                if (lnUgstamount != 0)
                {
                    loFilewriter.WriteLine(lcjvno + "|" + tdJournaldate.ToString(StringTable.ReadString(435)) + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcSettlmntNo + "|" + tcSpecialjv + "|" + tcUgstoffsetaccount + "|" + lnUgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + StringTable.ReadString(2123583));
                }
                // The writer is closed before the path is handed back, so buffered lines are on
                // disk before the caller opens the file.
                if (!(loFilewriter == null))
                {
                    loFilewriter.Close();
                }

                // The path is reported even when the next check finds no rows, but in that case
                // the method returns null.
                tcOutputfile = lc_filename;
                // With no rows the loop wrote nothing, so the file exists but is empty. The method
                // then returns null with a message after closing the connection and releasing both
                // tables.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Ledger data to Export";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loFilewriter?.Dispose();
                    loFilewriter = null;
                    loFilereader?.Dispose();
                    loFilereader = null;
                    loSeriestable?.Rows?.Clear();
                    loSeriestable?.Dispose();
                    loDatatable?.Rows?.Clear();
                    loDatatable?.Dispose();
                    return null;
                }
                // The count reported is the number of query rows, not the number of vouchers or
                // lines written.
                loLdcommon.gcErrormessage = "Data Export completed for " + loDatatable.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loFilewriter?.Dispose();
                loFilewriter = null;
                loFilereader?.Dispose();
                loFilereader = null;
                loSeriestable?.Rows?.Clear();
                loSeriestable?.Dispose();
                // On success the query table is returned undisposed, so the caller owns it. The
                // series table has already been released.
                return loDatatable;
            }
            catch (Exception e)
            {
                // The catch block covers failures in the query build, any Fill, the conversions
                // and the file writes, and every one of them returns null with tcOutputfile still
                // null.
                string cmthname = string.Empty;
                // The stack-trace tail is extracted only when the word line appears past the first
                // character. The text taken starts six characters after that first occurrence;
                // otherwise cmthname stays empty.
                if ((Regex.IsMatch(e.StackTrace, "line")))
                {
                    if ((Regex.Match(e.StackTrace, "line").Index > 0))
                    {
                        cmthname = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf("line", 0) + 6));
                    }
                }
                // The message combines the exception text with this method's name, obtained
                // through reflection, and the extracted stack-trace tail.
                loLdcommon.gcErrormessage = "Error: " + e.Message + Environment.NewLine + "Function: " + MethodBase.GetCurrentMethod().Name + "; stack info : " + cmthname;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log call receives the last SQL assigned to lcSqlcmd, which is the series
                // lookup if the failure happened during or after a flush, or the main query if it
                // happened earlier. The file writer is not closed on this path.
                loLdcommon.WriteToErrorLog("customized", e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlcmd);
                return null;
            }
            finally
            {
                // The finally block runs after every return, including the early ones. The last
                // adapter is disposed and cleared from loLdcommon.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection is disposed and set to null on loLdcommon after every call, so
                // loLdcommon needs a new open connection before this method or anything else uses
                // gcConn again.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
