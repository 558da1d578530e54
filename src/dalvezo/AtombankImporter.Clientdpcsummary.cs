/*
 * Builds and runs two Oracle queries over a start and end date and returns the second query's rows
 * as a table named "DpcSummary", or null on any failure, with the reason left in
 * loLdcommon.gcErrormessage. Before any SQL runs, the method checks that the shared connection on
 * loLdcommon is open and that a 64-bit operating system is running a 64-bit process. A probe query
 * then runs, and any rows it returns abort the call with a list of dates. Both statements are
 * assembled from numbered StringTable fragments, with dates, the firm number, the financial year
 * and the charge threshold spliced in as literal text. The finally block disposes and nulls the
 * shared adapter and connection, so each call uses up the connection it is handed.
 */
using System;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using System.Data;
using System.Diagnostics;
using System.Data.Common;
using Ldcommon;
using Resources;



namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {


        // to retrieve the DPC Summary report data between the dates required
        public DataTable Clientdpcsummary(System.DateTime tdStartdate, System.DateTime tdEnddate, ldclasslibrary loLdcommon, int tnDatasessionid,
                                           int  tnCreditInterest,
                        int tnExcludefo,
                              int tnSetoff, string tcExchangecode, int tnIncludemargin, double tnChargeabove)
        {

            // Declared outside the try so the catch block can pass the statement text built so far
            // to the error log. Depending on where an exception is thrown, the logged text is a
            // partial probe statement, a partial or complete second statement, or null once the
            // text has been cleared near the end of the success path.
            string lcSqlstatement = string.Empty;
            // Everything that can fail sits inside this try: resource lookups, the two Fill calls
            // and the date conversions. Any exception ends in the catch, which returns null. The
            // finally block runs after every return, including the early returns from the checks
            // and from the probe, so no path leaves the connection or adapter on loLdcommon
            // undisposed.
            try
            {

                // Precondition: loLdcommon.gcConn must be assigned and already Open. Any other
                // state, including Closed, Broken or Connecting, fails here without touching the
                // database. Because the finally block disposes and nulls gcConn even on this path,
                // a caller that reuses the same loLdcommon must assign and open a fresh connection
                // before every call.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {

                    // The text is this sentence followed by exactly one line break. The appended
                    // empty string adds nothing. Callers can tell this failure from the others
                    // only by reading gcErrormessage, because every failure path returns the same
                    // null.
                    loLdcommon.gcErrormessage = "Error in Database Connection" + Environment.NewLine + "";
                    // The finally block still runs after this return, so the connection that was
                    // not open is disposed and gcConn is set to null.
                    return null;
                }



                // The bitness rule applies only on a 64-bit operating system. On a 32-bit
                // operating system this condition is false and the method goes straight on to
                // build the probe query.
                if (Environment.Is64BitOperatingSystem == true)
                {


                    // A 32-bit process on a 64-bit operating system is rejected before any SQL is
                    // built or run. A 64-bit process passes this check and continues.
                    if (Environment.Is64BitProcess == false)
                    {

                        // This message replaces whatever gcErrormessage held before the call, as
                        // do all the later assignments to it.
                        loLdcommon.gcErrormessage = "Error please run the executable in 64 bit mode";
                        // The connection is open at this point, having passed the first check.
                        // Closing it here ends the session before the return, and the finally
                        // block then disposes it and clears the reference.
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {

                            loLdcommon.gcConn.Close();

                        }



                        // Returns null with the bitness message set. The finally block disposes
                        // the connection and nulls both shared references, as on every other exit.
                        return null;
                    }
                }



                // Receives only the probe query's rows. It is never returned to the caller, and it
                // is cleared and disposed on both the abort path and the success path.
                DataTable loDataTable = new System.Data.DataTable();

                #region "Select SQL Statement"


                // The probe statement is assembled strictly in sequence, each fragment appended
                // after the previous one. Moving, duplicating or dropping a line therefore changes
                // the SQL text itself. The text of each fragment lives in the resource table under
                // its number.
                lcSqlstatement = StringTable.ReadString(888894);
                // The start date is spliced in as eight digits (a four-digit year, a two-digit
                // month and a two-digit day) between fragments 888933 and 888984. The same closing
                // fragment follows the start date again in the second statement, with a different
                // opener.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(888933) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(888984);
                // This fragment sits between the start-date splice and the end-date splice, so its
                // place in the sequence matters for the text around both dates.
                lcSqlstatement += StringTable.ReadString(889067);
                // The end date is placed between 889120 and 889195. Throughout this method, every
                // splice closed by fragment 889195 carries the end date, never the start date.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(889120) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                // The start date is spliced a second time, closed by 889285. The start, end, start
                // sequence with these three closing fragments is repeated early in the second
                // statement, where each date gets a different opening fragment.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(889234) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(889285);
                lcSqlstatement += StringTable.ReadString(889336);
                lcSqlstatement += StringTable.ReadString(889480);
                // Fragment 65816 closes this start-date splice and also the end-date splice that
                // follows. It closes both kinds in the second statement as well, so the closing
                // fragment alone does not show which date precedes it.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(889565) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                // The end date again, placed after fragment 889654 and closed by the shared
                // fragment 65816.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(889654) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                // The firm number is taken from loLdcommon.gcFirmnumber through its string form
                // and placed between 889741 and 889816. The same value is spliced many more times
                // into the second statement, each time with its own opener and with 39421 or 375
                // as the closer.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(889741) + loLdcommon.gcFirmnumber + StringTable.ReadString(889816);
                lcSqlstatement += StringTable.ReadString(889863);
                lcSqlstatement += StringTable.ReadString(889936);
                lcSqlstatement += StringTable.ReadString(307838);
                // This is the last fragment of the probe statement. Nothing else is appended
                // before the adapter runs the text.
                lcSqlstatement += StringTable.ReadString(889989);

                #endregion

                // The adapter is stored on the shared loLdcommon.moDataadapter field so that the
                // finally block can dispose whichever adapter was assigned last, on success or on
                // failure.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                // Fill runs the probe on the connection that is already open and loads its rows
                // into loDataTable. With an already open connection, a data adapter leaves it open
                // after Fill, so the second query can run on the same session.
                loLdcommon.moDataadapter.Fill(loDataTable);
                // This test is reversed from a usual lookup: rows from the probe mean failure, and
                // zero rows let the method go on to build the second statement. For example, a
                // probe returning three rows aborts with three dates listed, while an empty probe
                // result proceeds.
                if (loDataTable.Rows.Count != 0)
                {
                    // Collects the dates of the probe rows as text. It starts empty, and each row
                    // adds one entry to it.
                    string lcErrormessage1 = string.Empty;
                    // The index runs from 0 to Count minus 1 inclusive, so every probe row is
                    // visited once, in the order the query returned them.
                    for (int loitem = 0; loitem <= loDataTable.Rows.Count - 1; loitem++)
                    {

                        // The column named by resource 890032 is converted to DateTime and
                        // formatted as yyyyMMdd, followed by a comma. For example, two rows give
                        // two eight-digit stamps, each followed by a comma, so the list always
                        // ends with a comma. A DBNull in that column makes Convert.ToDateTime
                        // throw InvalidCastException, and the call then ends in the catch block
                        // with its generic error message instead of this list.
                        lcErrormessage1 = lcErrormessage1 + Convert.ToDateTime(loDataTable.Rows[loitem][StringTable.ReadString(890032)]).ToString("yyyyMMdd") + ",";
                    }

                    // The list is appended directly after the colon and space, trailing comma
                    // included. This becomes the only explanation the caller gets for the null
                    // returned below.
                    loLdcommon.gcErrormessage = "No Contracts for the dates: " + lcErrormessage1;

                    // The connection is closed before the early return. The finally block then
                    // disposes it and nulls the reference regardless.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // The probe table was created above and is never null here, so the
                    // null-conditional operators always go through. Clearing and disposing it
                    // releases the probe rows before the method returns.
                    loDataTable?.Rows?.Clear();
                    loDataTable?.Dispose();
                    // Returns null with the date list in gcErrormessage. The finally block
                    // disposes the probe adapter and the connection.
                    return null;
                }


                #region "Actcode"
                // Receives the rows of the main statement. The caller gets a copy of this table
                // made at the end of the success path, not this instance.
                DataTable loresultTable = new System.Data.DataTable();

                // The plain assignment here, rather than an append, throws away the probe text.
                // Appending instead would send the probe and the main statement to Oracle as one
                // combined command text.
                lcSqlstatement = StringTable.ReadString(890158);
                lcSqlstatement += StringTable.ReadString(890181);
                // From here the main statement grows only by appending. Its final text is every
                // fragment below, in this exact order, with the date, firm, year and threshold
                // values placed where the splices stand.
                lcSqlstatement += StringTable.ReadString(890304);
                lcSqlstatement += StringTable.ReadString(890427);
                lcSqlstatement += StringTable.ReadString(890542);
                lcSqlstatement += StringTable.ReadString(890718);
                lcSqlstatement += StringTable.ReadString(890771);
                lcSqlstatement += StringTable.ReadString(890937);
                // The run of fragments 891060, 891119, 891182, 891273 and 891400 that starts here
                // appears again, in the same order, a little further on. Editing any one of these
                // resource entries changes both places at once.
                lcSqlstatement += StringTable.ReadString(891060);
                lcSqlstatement += StringTable.ReadString(891119);
                lcSqlstatement += StringTable.ReadString(891182);
                lcSqlstatement += StringTable.ReadString(891273);
                lcSqlstatement += StringTable.ReadString(891400);
                lcSqlstatement += StringTable.ReadString(891527);
                // Fragments 891273 and 891400, which end the run just above, follow this fragment
                // as a pair here too.
                lcSqlstatement += StringTable.ReadString(891681);
                lcSqlstatement += StringTable.ReadString(891273);
                lcSqlstatement += StringTable.ReadString(891400);
                // The pair 890718 and 890771 that follows this fragment appeared earlier after
                // 890542. Reused fragments mean a change to one resource string changes every spot
                // that appends it.
                lcSqlstatement += StringTable.ReadString(891831);
                lcSqlstatement += StringTable.ReadString(890718);
                lcSqlstatement += StringTable.ReadString(890771);
                lcSqlstatement += StringTable.ReadString(891993);
                lcSqlstatement += StringTable.ReadString(892187);
                lcSqlstatement += StringTable.ReadString(892345);
                lcSqlstatement += StringTable.ReadString(891060);
                lcSqlstatement += StringTable.ReadString(891119);
                lcSqlstatement += StringTable.ReadString(891182);
                lcSqlstatement += StringTable.ReadString(891273);
                lcSqlstatement += StringTable.ReadString(891400);
                lcSqlstatement += StringTable.ReadString(892470);
                lcSqlstatement += StringTable.ReadString(984806);
                // The firm number enters the main statement here for the first time, between
                // 892786 and 39421. Fragment 39421 closes the firm number in several later splices
                // as well.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(892786) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcSqlstatement += StringTable.ReadString(892865);
                lcSqlstatement += StringTable.ReadString(984948);
                lcSqlstatement += StringTable.ReadString(985071);
                lcSqlstatement += StringTable.ReadString(893588);
                // The first date splice of the main statement is the end date, not the start date,
                // placed between 893663 and 893708.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(893663) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(893708);
                lcSqlstatement += StringTable.ReadString(893745);
                lcSqlstatement += StringTable.ReadString(985190);
                lcSqlstatement += StringTable.ReadString(985239);
                lcSqlstatement += StringTable.ReadString(985278);
                // Three groups begin with fragment 893963 and end with 985435 and 985458. They
                // differ in their middle fragments and are separated by 894174, 894266 and 894500.
                // Their order matters like every other append.
                lcSqlstatement += StringTable.ReadString(893963);
                lcSqlstatement += StringTable.ReadString(985311);
                lcSqlstatement += StringTable.ReadString(985396);
                lcSqlstatement += StringTable.ReadString(985435);
                lcSqlstatement += StringTable.ReadString(985458);
                lcSqlstatement += StringTable.ReadString(894174);
                lcSqlstatement += StringTable.ReadString(893963);
                lcSqlstatement += StringTable.ReadString(985311);
                lcSqlstatement += StringTable.ReadString(985471);
                lcSqlstatement += StringTable.ReadString(985435);
                lcSqlstatement += StringTable.ReadString(985458);
                lcSqlstatement += StringTable.ReadString(894266);
                lcSqlstatement += StringTable.ReadString(893963);
                lcSqlstatement += StringTable.ReadString(985510);
                lcSqlstatement += StringTable.ReadString(985597);
                lcSqlstatement += StringTable.ReadString(985435);
                lcSqlstatement += StringTable.ReadString(985458);
                lcSqlstatement += StringTable.ReadString(894500);
                // This repeats the start, end, start pattern of the probe, with the same closing
                // fragments (888984, 889195, 889285) but new opening fragments. The two statements
                // therefore share those three resource entries.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(894543) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(888984);
                lcSqlstatement += StringTable.ReadString(985666);
                // The end date, closed by 889195 as everywhere else in this method.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(894627) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                // The start date again, closed by 889285, the same closer the probe used after its
                // second start-date splice.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(894694) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(889285);
                lcSqlstatement += StringTable.ReadString(985693);
                lcSqlstatement += StringTable.ReadString(985865);
                lcSqlstatement += StringTable.ReadString(985948);
                lcSqlstatement += StringTable.ReadString(985977);
                lcSqlstatement += StringTable.ReadString(986102);
                lcSqlstatement += StringTable.ReadString(986215);
                lcSqlstatement += StringTable.ReadString(986242);
                lcSqlstatement += StringTable.ReadString(895441);
                lcSqlstatement += StringTable.ReadString(895494);
                lcSqlstatement += StringTable.ReadString(895581);
                lcSqlstatement += StringTable.ReadString(895666);
                lcSqlstatement += StringTable.ReadString(895735);
                lcSqlstatement += StringTable.ReadString(895798);
                lcSqlstatement += StringTable.ReadString(895865);
                // The firm number, this time closed by fragment 375. That closer recurs after
                // several later firm-number splices.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(895940) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The only place the financial year enters the SQL. loLdcommon.gnFinancialyear is
                // converted with ToString and placed between 896007 and 5646, so whatever digits
                // it holds are written into the statement text as they stand.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(896007) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlstatement += StringTable.ReadString(896110);
                // The end date closed by 65816, the closing fragment the probe also used for both
                // of its dates.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(896173) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                lcSqlstatement += StringTable.ReadString(896210);
                lcSqlstatement += StringTable.ReadString(896311);
                lcSqlstatement += StringTable.ReadString(896466);
                lcSqlstatement += StringTable.ReadString(896537);
                lcSqlstatement += StringTable.ReadString(896642);
                lcSqlstatement += StringTable.ReadString(896867);
                lcSqlstatement += StringTable.ReadString(896982);
                lcSqlstatement += StringTable.ReadString(897089);
                lcSqlstatement += StringTable.ReadString(897180);
                lcSqlstatement += StringTable.ReadString(897267);
                lcSqlstatement += StringTable.ReadString(897336);
                lcSqlstatement += StringTable.ReadString(897389);
                lcSqlstatement += StringTable.ReadString(986293);
                lcSqlstatement += StringTable.ReadString(986420);
                lcSqlstatement += StringTable.ReadString(986539);
                lcSqlstatement += StringTable.ReadString(986650);
                lcSqlstatement += StringTable.ReadString(897766);
                lcSqlstatement += StringTable.ReadString(986727);
                lcSqlstatement += StringTable.ReadString(897854);
                lcSqlstatement += StringTable.ReadString(897889);
                lcSqlstatement += StringTable.ReadString(986778);
                lcSqlstatement += StringTable.ReadString(898061);
                lcSqlstatement += StringTable.ReadString(898074);
                lcSqlstatement += StringTable.ReadString(898165);
                lcSqlstatement += StringTable.ReadString(898256);
                lcSqlstatement += StringTable.ReadString(898343);
                lcSqlstatement += StringTable.ReadString(898468);
                lcSqlstatement += StringTable.ReadString(986893);
                lcSqlstatement += StringTable.ReadString(898719);
                lcSqlstatement += StringTable.ReadString(898830);
                lcSqlstatement += StringTable.ReadString(898947);
                lcSqlstatement += StringTable.ReadString(899064);
                lcSqlstatement += StringTable.ReadString(987006);
                lcSqlstatement += StringTable.ReadString(899413);
                lcSqlstatement += StringTable.ReadString(899575);
                lcSqlstatement += StringTable.ReadString(899761);
                lcSqlstatement += StringTable.ReadString(899945);
                lcSqlstatement += StringTable.ReadString(900119);
                lcSqlstatement += StringTable.ReadString(900299);
                lcSqlstatement += StringTable.ReadString(900424);
                lcSqlstatement += StringTable.ReadString(900467);
                lcSqlstatement += StringTable.ReadString(900631);
                lcSqlstatement += StringTable.ReadString(900750);
                lcSqlstatement += StringTable.ReadString(900799);
                lcSqlstatement += StringTable.ReadString(900892);
                // Fragments 167518, 168315 and 168366 recur many times through this stretch and
                // further down. Each group here starts with 167518 and closes with 168315 and
                // 168366, varying only in the fragments between them.
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(987133);
                lcSqlstatement += StringTable.ReadString(987244);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(168366);
                lcSqlstatement += StringTable.ReadString(987444);
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(987133);
                lcSqlstatement += StringTable.ReadString(987527);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(168366);
                lcSqlstatement += StringTable.ReadString(987725);
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(987808);
                lcSqlstatement += StringTable.ReadString(987919);
                lcSqlstatement += StringTable.ReadString(901935);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(168366);
                lcSqlstatement += StringTable.ReadString(902071);
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(987808);
                lcSqlstatement += StringTable.ReadString(988121);
                lcSqlstatement += StringTable.ReadString(902356);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(168366);
                lcSqlstatement += StringTable.ReadString(988319);
                lcSqlstatement += StringTable.ReadString(900424);
                lcSqlstatement += StringTable.ReadString(902575);
                lcSqlstatement += StringTable.ReadString(902682);
                lcSqlstatement += StringTable.ReadString(902741);
                lcSqlstatement += StringTable.ReadString(988408);
                lcSqlstatement += StringTable.ReadString(988624);
                lcSqlstatement += StringTable.ReadString(903321);
                lcSqlstatement += StringTable.ReadString(988842);
                lcSqlstatement += StringTable.ReadString(903675);
                lcSqlstatement += StringTable.ReadString(989056);
                lcSqlstatement += StringTable.ReadString(904025);
                lcSqlstatement += StringTable.ReadString(900750);
                lcSqlstatement += StringTable.ReadString(904082);
                lcSqlstatement += StringTable.ReadString(904131);
                lcSqlstatement += StringTable.ReadString(900424);
                lcSqlstatement += StringTable.ReadString(904214);
                lcSqlstatement += StringTable.ReadString(989266);
                lcSqlstatement += StringTable.ReadString(989466);
                lcSqlstatement += StringTable.ReadString(989672);
                lcSqlstatement += StringTable.ReadString(904882);
                lcSqlstatement += StringTable.ReadString(989806);
                lcSqlstatement += StringTable.ReadString(905207);
                lcSqlstatement += StringTable.ReadString(905337);
                lcSqlstatement += StringTable.ReadString(905464);
                lcSqlstatement += StringTable.ReadString(990008);
                lcSqlstatement += StringTable.ReadString(990142);
                lcSqlstatement += StringTable.ReadString(906103);
                lcSqlstatement += StringTable.ReadString(906243);
                lcSqlstatement += StringTable.ReadString(906375);
                lcSqlstatement += StringTable.ReadString(906507);
                lcSqlstatement += StringTable.ReadString(906655);
                lcSqlstatement += StringTable.ReadString(990229);
                // The firm number again, with opener 906999 and the shared closer 39421.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(906999) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcSqlstatement += StringTable.ReadString(907098);
                lcSqlstatement += StringTable.ReadString(907232);
                lcSqlstatement += StringTable.ReadString(907357);
                lcSqlstatement += StringTable.ReadString(907501);
                lcSqlstatement += StringTable.ReadString(908024);
                lcSqlstatement += StringTable.ReadString(908202);
                // Opener 908295 is used twice in a row: first with the end date and closer 908370,
                // then with the start date and closer 908496. The same opening text therefore
                // precedes both dates, and only the closers differ.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(908295) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(908370);
                lcSqlstatement += StringTable.ReadString(908403);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(908295) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(908496);
                lcSqlstatement += StringTable.ReadString(908557);
                lcSqlstatement += StringTable.ReadString(908881);
                lcSqlstatement += StringTable.ReadString(909021);
                lcSqlstatement += StringTable.ReadString(909148);
                lcSqlstatement += StringTable.ReadString(909308);
                lcSqlstatement += StringTable.ReadString(909482);
                lcSqlstatement += StringTable.ReadString(909672);
                lcSqlstatement += StringTable.ReadString(990413);
                lcSqlstatement += StringTable.ReadString(910100);
                lcSqlstatement += StringTable.ReadString(910260);
                lcSqlstatement += StringTable.ReadString(910412);
                lcSqlstatement += StringTable.ReadString(910564);
                // The firm number between 910752 and 39421.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(910752) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcSqlstatement += StringTable.ReadString(990629);
                // Opener 911042 takes the start date here and the end date two splices later, and
                // both are closed by 908370. The start-date splice comes first, and swapping the
                // two lines would swap the dates in the text.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(911042) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(908370);
                lcSqlstatement += StringTable.ReadString(990785);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(911042) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(908370);
                lcSqlstatement += StringTable.ReadString(911437);
                lcSqlstatement += StringTable.ReadString(911548);
                lcSqlstatement += StringTable.ReadString(911661);
                lcSqlstatement += StringTable.ReadString(911768);
                lcSqlstatement += StringTable.ReadString(911950);
                lcSqlstatement += StringTable.ReadString(912090);
                lcSqlstatement += StringTable.ReadString(912228);
                lcSqlstatement += StringTable.ReadString(912360);
                lcSqlstatement += StringTable.ReadString(912496);
                // The firm number between 912609 and the shared closer 375.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(912609) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(912700);
                lcSqlstatement += StringTable.ReadString(912890);
                lcSqlstatement += StringTable.ReadString(913092);
                lcSqlstatement += StringTable.ReadString(913203);
                lcSqlstatement += StringTable.ReadString(913415);
                lcSqlstatement += StringTable.ReadString(913625);
                lcSqlstatement += StringTable.ReadString(913827);
                lcSqlstatement += StringTable.ReadString(913914);
                lcSqlstatement += StringTable.ReadString(914112);
                lcSqlstatement += StringTable.ReadString(914298);
                lcSqlstatement += StringTable.ReadString(914397);
                lcSqlstatement += StringTable.ReadString(914607);
                lcSqlstatement += StringTable.ReadString(914811);
                lcSqlstatement += StringTable.ReadString(163883);
                lcSqlstatement += StringTable.ReadString(914934);
                lcSqlstatement += StringTable.ReadString(914997);
                lcSqlstatement += StringTable.ReadString(915060);
                lcSqlstatement += StringTable.ReadString(915119);
                lcSqlstatement += StringTable.ReadString(915128);
                lcSqlstatement += StringTable.ReadString(915143);
                lcSqlstatement += StringTable.ReadString(915236);
                lcSqlstatement += StringTable.ReadString(915321);
                lcSqlstatement += StringTable.ReadString(161597);
                lcSqlstatement += StringTable.ReadString(990941);
                lcSqlstatement += StringTable.ReadString(915608);
                lcSqlstatement += StringTable.ReadString(161860);
                lcSqlstatement += StringTable.ReadString(161903);
                lcSqlstatement += StringTable.ReadString(991153);
                lcSqlstatement += StringTable.ReadString(915746);
                // The start date between 991214 and 915876. A dense run of splices follows: end
                // date, start date, firm number and start date again, each with its own opener.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(991214) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(915876);
                lcSqlstatement += StringTable.ReadString(991295);
                lcSqlstatement += StringTable.ReadString(991378);
                // Opener 991467 takes the end date here, closed by 889195, and the start date on
                // the next line, closed by 916182.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(991467) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(991467) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(916182);
                // The firm number between 991550 and 375, placed between two start-date splices.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(991550) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(991627) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                lcSqlstatement += StringTable.ReadString(589303);
                lcSqlstatement += StringTable.ReadString(991722);
                lcSqlstatement += StringTable.ReadString(991785);
                lcSqlstatement += StringTable.ReadString(991844);
                lcSqlstatement += StringTable.ReadString(991891);
                lcSqlstatement += StringTable.ReadString(991922);
                lcSqlstatement += StringTable.ReadString(992003);
                // Fragments 372602 and 372655 appear here and again a little further on. The
                // fragments around them alternate between this block's own entries and repeated
                // ones, so the order of lines cannot be rearranged.
                lcSqlstatement += StringTable.ReadString(372466);
                lcSqlstatement += StringTable.ReadString(372503);
                lcSqlstatement += StringTable.ReadString(372602);
                lcSqlstatement += StringTable.ReadString(372655);
                lcSqlstatement += StringTable.ReadString(372811);
                lcSqlstatement += StringTable.ReadString(372973);
                lcSqlstatement += StringTable.ReadString(373078);
                lcSqlstatement += StringTable.ReadString(373238);
                lcSqlstatement += StringTable.ReadString(373394);
                lcSqlstatement += StringTable.ReadString(373556);
                lcSqlstatement += StringTable.ReadString(373661);
                lcSqlstatement += StringTable.ReadString(373821);
                lcSqlstatement += StringTable.ReadString(345492);
                lcSqlstatement += StringTable.ReadString(372602);
                lcSqlstatement += StringTable.ReadString(372655);
                lcSqlstatement += StringTable.ReadString(373872);
                lcSqlstatement += StringTable.ReadString(372973);
                lcSqlstatement += StringTable.ReadString(374028);
                lcSqlstatement += StringTable.ReadString(373238);
                lcSqlstatement += StringTable.ReadString(374182);
                lcSqlstatement += StringTable.ReadString(373556);
                lcSqlstatement += StringTable.ReadString(374338);
                lcSqlstatement += StringTable.ReadString(992076);
                lcSqlstatement += StringTable.ReadString(992111);
                lcSqlstatement += StringTable.ReadString(686075);
                // The firm number, then the end date and then the start date, both of the dates
                // behind opener 820956 and closer 65816. The same firm, end, start arrangement
                // with the same date opener and closer appears again shortly below.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(992220) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(992273);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(820956) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                lcSqlstatement += StringTable.ReadString(992328);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(820956) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                lcSqlstatement += StringTable.ReadString(992385);
                lcSqlstatement += StringTable.ReadString(992404);
                lcSqlstatement += StringTable.ReadString(992479);
                lcSqlstatement += StringTable.ReadString(992526);
                lcSqlstatement += StringTable.ReadString(992553);
                lcSqlstatement += StringTable.ReadString(992640);
                lcSqlstatement += StringTable.ReadString(992719);
                lcSqlstatement += StringTable.ReadString(992758);
                lcSqlstatement += StringTable.ReadString(992863);
                lcSqlstatement += StringTable.ReadString(992920);
                // Fragments 993136 and 993263 occur as a pair twice in this stretch, and 993671
                // occurs twice as well. A change to any of those resource entries appears in both
                // places.
                lcSqlstatement += StringTable.ReadString(993136);
                lcSqlstatement += StringTable.ReadString(993263);
                lcSqlstatement += StringTable.ReadString(993445);
                lcSqlstatement += StringTable.ReadString(993671);
                lcSqlstatement += StringTable.ReadString(993851);
                lcSqlstatement += StringTable.ReadString(993136);
                lcSqlstatement += StringTable.ReadString(993263);
                lcSqlstatement += StringTable.ReadString(994067);
                lcSqlstatement += StringTable.ReadString(993671);
                lcSqlstatement += StringTable.ReadString(994293);
                lcSqlstatement += StringTable.ReadString(384246);
                lcSqlstatement += StringTable.ReadString(994356);
                lcSqlstatement += StringTable.ReadString(2290);
                lcSqlstatement += StringTable.ReadString(144512);
                lcSqlstatement += StringTable.ReadString(994471);
                lcSqlstatement += StringTable.ReadString(994689);
                lcSqlstatement += StringTable.ReadString(994819);
                lcSqlstatement += StringTable.ReadString(995045);
                lcSqlstatement += StringTable.ReadString(995273);
                lcSqlstatement += StringTable.ReadString(995497);
                lcSqlstatement += StringTable.ReadString(994689);
                lcSqlstatement += StringTable.ReadString(995715);
                lcSqlstatement += StringTable.ReadString(995941);
                lcSqlstatement += StringTable.ReadString(996169);
                lcSqlstatement += StringTable.ReadString(996393);
                lcSqlstatement += StringTable.ReadString(191669);
                lcSqlstatement += StringTable.ReadString(996458);
                lcSqlstatement += StringTable.ReadString(996565);
                lcSqlstatement += StringTable.ReadString(799467);
                // The firm number between 996638 and 375, starting the second firm, end, start
                // arrangement that uses opener 820956 for both dates.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(996638) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(996695);
                // The end date behind opener 820956 and closer 65816, the same opener and closer
                // the next line uses for the start date.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(820956) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                lcSqlstatement += StringTable.ReadString(996754);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(820956) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(65816);
                lcSqlstatement += StringTable.ReadString(996815);
                lcSqlstatement += StringTable.ReadString(996912);
                lcSqlstatement += StringTable.ReadString(996975);
                lcSqlstatement += StringTable.ReadString(997004);
                lcSqlstatement += StringTable.ReadString(997264);
                lcSqlstatement += StringTable.ReadString(997402);
                lcSqlstatement += StringTable.ReadString(917185);
                lcSqlstatement += StringTable.ReadString(997479);
                lcSqlstatement += StringTable.ReadString(997566);
                lcSqlstatement += StringTable.ReadString(997645);
                lcSqlstatement += StringTable.ReadString(997720);
                lcSqlstatement += StringTable.ReadString(997817);
                lcSqlstatement += StringTable.ReadString(997922);
                lcSqlstatement += StringTable.ReadString(998035);
                lcSqlstatement += StringTable.ReadString(998156);
                lcSqlstatement += StringTable.ReadString(998257);
                lcSqlstatement += StringTable.ReadString(920278);
                lcSqlstatement += StringTable.ReadString(920341);
                lcSqlstatement += StringTable.ReadString(998358);
                lcSqlstatement += StringTable.ReadString(998443);
                lcSqlstatement += StringTable.ReadString(998607);
                lcSqlstatement += StringTable.ReadString(998773);
                lcSqlstatement += StringTable.ReadString(998850);
                lcSqlstatement += StringTable.ReadString(999010);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(929765);
                lcSqlstatement += StringTable.ReadString(999079);
                lcSqlstatement += StringTable.ReadString(999265);
                lcSqlstatement += StringTable.ReadString(930285);
                lcSqlstatement += StringTable.ReadString(999453);
                // The start date between 937446 and 922278, followed by fragment 924788. The same
                // closer and the same follower come after later start-date and end-date splices,
                // so 922278 does not show which date it closes.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(937446) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(999633);
                lcSqlstatement += StringTable.ReadString(999730);
                lcSqlstatement += StringTable.ReadString(999862);
                lcSqlstatement += StringTable.ReadString(1000068);
                lcSqlstatement += StringTable.ReadString(1000274);
                lcSqlstatement += StringTable.ReadString(1000385);
                lcSqlstatement += StringTable.ReadString(1000585);
                // From here, several blocks end with 257959 and 407488 followed by one fragment
                // particular to each block, and the next block opens with 132812 and 921019. The
                // shared fragments make each block's distinct lines the places where blocks
                // differ.
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(1000656);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(929765);
                lcSqlstatement += StringTable.ReadString(999079);
                lcSqlstatement += StringTable.ReadString(999265);
                lcSqlstatement += StringTable.ReadString(1000713);
                // The start date between 1000885 and 922278, again followed by 924788, mirroring
                // the splice in the previous block.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1000885) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1001012);
                lcSqlstatement += StringTable.ReadString(1001113);
                lcSqlstatement += StringTable.ReadString(1001249);
                lcSqlstatement += StringTable.ReadString(1001447);
                lcSqlstatement += StringTable.ReadString(1001645);
                lcSqlstatement += StringTable.ReadString(1001748);
                lcSqlstatement += StringTable.ReadString(1001940);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(925929);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(929765);
                lcSqlstatement += StringTable.ReadString(1002007);
                lcSqlstatement += StringTable.ReadString(1002195);
                lcSqlstatement += StringTable.ReadString(1002385);
                // The start date between 1002559 and 922278, the last start-date splice in this
                // run of blocks. The blocks after it switch to the end date.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1002559) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1002689);
                lcSqlstatement += StringTable.ReadString(1002776);
                lcSqlstatement += StringTable.ReadString(1001249);
                lcSqlstatement += StringTable.ReadString(1001447);
                lcSqlstatement += StringTable.ReadString(1001645);
                lcSqlstatement += StringTable.ReadString(1001748);
                lcSqlstatement += StringTable.ReadString(1001940);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(927233);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(927284);
                lcSqlstatement += StringTable.ReadString(1002897);
                lcSqlstatement += StringTable.ReadString(1003087);
                lcSqlstatement += StringTable.ReadString(1003279);
                // The end date with opener 937840 and closer 922278. The same opener, closer and
                // fragments 1002897, 1003087 and 1003279 before it appear again in a later block.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(937840) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1003455);
                lcSqlstatement += StringTable.ReadString(1003564);
                lcSqlstatement += StringTable.ReadString(1003681);
                lcSqlstatement += StringTable.ReadString(1003885);
                lcSqlstatement += StringTable.ReadString(1004089);
                lcSqlstatement += StringTable.ReadString(1004198);
                lcSqlstatement += StringTable.ReadString(1000585);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(928880);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(1004396);
                lcSqlstatement += StringTable.ReadString(1004493);
                lcSqlstatement += StringTable.ReadString(1004685);
                lcSqlstatement += StringTable.ReadString(935775);
                // The end date behind opener 924675, which a later block uses again with the same
                // closer.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(924675) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1004879);
                lcSqlstatement += StringTable.ReadString(1004992);
                lcSqlstatement += StringTable.ReadString(1005115);
                lcSqlstatement += StringTable.ReadString(1005317);
                lcSqlstatement += StringTable.ReadString(1005519);
                lcSqlstatement += StringTable.ReadString(1005626);
                lcSqlstatement += StringTable.ReadString(1000585);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(929700);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(929765);
                lcSqlstatement += StringTable.ReadString(1002897);
                lcSqlstatement += StringTable.ReadString(1003087);
                lcSqlstatement += StringTable.ReadString(1003279);
                // This repeats the opener 937840, closer 922278 and preceding trio of an earlier
                // block. The fragments after the splice differ, so the two blocks are not
                // identical.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(937840) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1005822);
                lcSqlstatement += StringTable.ReadString(1005913);
                lcSqlstatement += StringTable.ReadString(1006040);
                lcSqlstatement += StringTable.ReadString(1006240);
                lcSqlstatement += StringTable.ReadString(1006440);
                lcSqlstatement += StringTable.ReadString(999453);
                lcSqlstatement += StringTable.ReadString(1006545);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(930082);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(921019);
                lcSqlstatement += StringTable.ReadString(927284);
                lcSqlstatement += StringTable.ReadString(1002897);
                lcSqlstatement += StringTable.ReadString(1003087);
                lcSqlstatement += StringTable.ReadString(1003279);
                // The end date behind opener 924675 and closer 922278, the second use of this
                // pairing.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(924675) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1006614);
                lcSqlstatement += StringTable.ReadString(1006715);
                lcSqlstatement += StringTable.ReadString(1006040);
                lcSqlstatement += StringTable.ReadString(1006240);
                lcSqlstatement += StringTable.ReadString(923165);
                lcSqlstatement += StringTable.ReadString(923246);
                lcSqlstatement += StringTable.ReadString(1006545);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(931231);
                lcSqlstatement += StringTable.ReadString(1006826);
                lcSqlstatement += StringTable.ReadString(1006935);
                lcSqlstatement += StringTable.ReadString(1007038);
                lcSqlstatement += StringTable.ReadString(931603);
                lcSqlstatement += StringTable.ReadString(925134);
                lcSqlstatement += StringTable.ReadString(925237);
                lcSqlstatement += StringTable.ReadString(925421);
                lcSqlstatement += StringTable.ReadString(925605);
                lcSqlstatement += StringTable.ReadString(1007129);
                // Opener 1007309 with closer 51720 appears here and again a little below, after an
                // identical preceding run of 925134, 925237, 925421, 925605 and 1007129.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1007309) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(51720);
                lcSqlstatement += StringTable.ReadString(932345);
                lcSqlstatement += StringTable.ReadString(1002897);
                lcSqlstatement += StringTable.ReadString(1007424);
                lcSqlstatement += StringTable.ReadString(925605);
                lcSqlstatement += StringTable.ReadString(1007614);
                // Opener 1007800 takes the end date with closer 932462 here, and with closer
                // 922278 further down, so the same opener needs a different closer in each place.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1007800) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(932462);
                lcSqlstatement += StringTable.ReadString(932529);
                lcSqlstatement += StringTable.ReadString(932600);
                lcSqlstatement += StringTable.ReadString(1007921);
                lcSqlstatement += StringTable.ReadString(1008095);
                lcSqlstatement += StringTable.ReadString(1008269);
                // The end date between 1008427 and 933363.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1008427) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(933363);
                lcSqlstatement += StringTable.ReadString(933432);
                lcSqlstatement += StringTable.ReadString(925134);
                lcSqlstatement += StringTable.ReadString(925237);
                lcSqlstatement += StringTable.ReadString(925421);
                lcSqlstatement += StringTable.ReadString(925605);
                lcSqlstatement += StringTable.ReadString(1007129);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1007309) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(51720);
                lcSqlstatement += StringTable.ReadString(1008522);
                lcSqlstatement += StringTable.ReadString(1008682);
                lcSqlstatement += StringTable.ReadString(1008938);
                lcSqlstatement += StringTable.ReadString(1009194);
                lcSqlstatement += StringTable.ReadString(1009330);
                // Opener 1009542 takes the end date with closer 51720, the closer also used after
                // 1007309.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1009542) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(51720);
                lcSqlstatement += StringTable.ReadString(1009690);
                lcSqlstatement += StringTable.ReadString(1009870);
                lcSqlstatement += StringTable.ReadString(257216);
                lcSqlstatement += StringTable.ReadString(1010106);
                lcSqlstatement += StringTable.ReadString(1004396);
                lcSqlstatement += StringTable.ReadString(1004493);
                lcSqlstatement += StringTable.ReadString(1004685);
                lcSqlstatement += StringTable.ReadString(935775);
                // Opener 1007309, used earlier with closer 51720, takes the end date here with
                // closer 922278. The next end-date splice repeats this exact opener and closer.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1007309) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1010195);
                lcSqlstatement += StringTable.ReadString(1010308);
                lcSqlstatement += StringTable.ReadString(1010431);
                lcSqlstatement += StringTable.ReadString(1010641);
                lcSqlstatement += StringTable.ReadString(1010851);
                lcSqlstatement += StringTable.ReadString(1010966);
                lcSqlstatement += StringTable.ReadString(1011156);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(1011235);
                lcSqlstatement += StringTable.ReadString(257216);
                lcSqlstatement += StringTable.ReadString(1010106);
                lcSqlstatement += StringTable.ReadString(1004396);
                lcSqlstatement += StringTable.ReadString(1004493);
                lcSqlstatement += StringTable.ReadString(1004685);
                lcSqlstatement += StringTable.ReadString(935775);
                // The end date behind 1007309 and 922278 again. The fragments before and after it
                // match the previous block except for a few entries.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1007309) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(924788);
                lcSqlstatement += StringTable.ReadString(1011302);
                lcSqlstatement += StringTable.ReadString(1011415);
                lcSqlstatement += StringTable.ReadString(1010431);
                lcSqlstatement += StringTable.ReadString(1010641);
                lcSqlstatement += StringTable.ReadString(1010851);
                lcSqlstatement += StringTable.ReadString(1010966);
                lcSqlstatement += StringTable.ReadString(1011156);
                lcSqlstatement += StringTable.ReadString(823507);
                lcSqlstatement += StringTable.ReadString(407488);
                lcSqlstatement += StringTable.ReadString(1011538);
                lcSqlstatement += StringTable.ReadString(257216);
                lcSqlstatement += StringTable.ReadString(1010106);
                lcSqlstatement += StringTable.ReadString(932600);
                lcSqlstatement += StringTable.ReadString(1011605);
                lcSqlstatement += StringTable.ReadString(1011775);
                lcSqlstatement += StringTable.ReadString(1011947);
                // The end date between 1012103 and 922278, followed by 1012196, a follower that
                // the end-date splice two blocks on shares.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1012103) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(1012196);
                lcSqlstatement += StringTable.ReadString(1012321);
                lcSqlstatement += StringTable.ReadString(1012432);
                lcSqlstatement += StringTable.ReadString(1003681);
                lcSqlstatement += StringTable.ReadString(1003885);
                lcSqlstatement += StringTable.ReadString(1004089);
                lcSqlstatement += StringTable.ReadString(1012551);
                lcSqlstatement += StringTable.ReadString(1000585);
                lcSqlstatement += StringTable.ReadString(823507);
                lcSqlstatement += StringTable.ReadString(396715);
                lcSqlstatement += StringTable.ReadString(1012735);
                lcSqlstatement += StringTable.ReadString(257216);
                lcSqlstatement += StringTable.ReadString(1010106);
                lcSqlstatement += StringTable.ReadString(1004396);
                lcSqlstatement += StringTable.ReadString(1001249);
                lcSqlstatement += StringTable.ReadString(1012808);
                lcSqlstatement += StringTable.ReadString(1013008);
                // The end date behind opener 1007800, now with closer 922278 instead of the 932462
                // used earlier.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1007800) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(922278);
                lcSqlstatement += StringTable.ReadString(1012196);
                lcSqlstatement += StringTable.ReadString(1013192);
                lcSqlstatement += StringTable.ReadString(1013301);
                lcSqlstatement += StringTable.ReadString(1005115);
                lcSqlstatement += StringTable.ReadString(1005317);
                lcSqlstatement += StringTable.ReadString(1005519);
                lcSqlstatement += StringTable.ReadString(1013420);
                lcSqlstatement += StringTable.ReadString(1001940);
                lcSqlstatement += StringTable.ReadString(823507);
                lcSqlstatement += StringTable.ReadString(396715);
                lcSqlstatement += StringTable.ReadString(1013602);
                lcSqlstatement += StringTable.ReadString(1013673);
                lcSqlstatement += StringTable.ReadString(1013700);
                lcSqlstatement += StringTable.ReadString(1013749);
                lcSqlstatement += StringTable.ReadString(1013840);
                lcSqlstatement += StringTable.ReadString(1013933);
                lcSqlstatement += StringTable.ReadString(1014016);
                lcSqlstatement += StringTable.ReadString(1014065);
                lcSqlstatement += StringTable.ReadString(1014209);
                lcSqlstatement += StringTable.ReadString(1014355);
                lcSqlstatement += StringTable.ReadString(1014489);
                lcSqlstatement += StringTable.ReadString(1014538);
                lcSqlstatement += StringTable.ReadString(1014682);
                lcSqlstatement += StringTable.ReadString(1014824);
                lcSqlstatement += StringTable.ReadString(1014958);
                lcSqlstatement += StringTable.ReadString(1015027);
                lcSqlstatement += StringTable.ReadString(1015177);
                lcSqlstatement += StringTable.ReadString(1015325);
                lcSqlstatement += StringTable.ReadString(1015422);
                lcSqlstatement += StringTable.ReadString(1015586);
                lcSqlstatement += StringTable.ReadString(1015748);
                lcSqlstatement += StringTable.ReadString(1015825);
                lcSqlstatement += StringTable.ReadString(1015979);
                lcSqlstatement += StringTable.ReadString(1016131);
                lcSqlstatement += StringTable.ReadString(1016200);
                lcSqlstatement += StringTable.ReadString(1016225);
                lcSqlstatement += StringTable.ReadString(1016332);
                lcSqlstatement += StringTable.ReadString(1016441);
                lcSqlstatement += StringTable.ReadString(1016544);
                lcSqlstatement += StringTable.ReadString(1016653);
                lcSqlstatement += StringTable.ReadString(1016762);
                lcSqlstatement += StringTable.ReadString(1016871);
                lcSqlstatement += StringTable.ReadString(1016972);
                lcSqlstatement += StringTable.ReadString(1017081);
                lcSqlstatement += StringTable.ReadString(1017188);
                lcSqlstatement += StringTable.ReadString(1017295);
                lcSqlstatement += StringTable.ReadString(1017404);
                lcSqlstatement += StringTable.ReadString(1017513);
                lcSqlstatement += StringTable.ReadString(1017616);
                lcSqlstatement += StringTable.ReadString(1017733);
                lcSqlstatement += StringTable.ReadString(1017850);
                lcSqlstatement += StringTable.ReadString(1017971);
                lcSqlstatement += StringTable.ReadString(1018074);
                lcSqlstatement += StringTable.ReadString(1018163);
                lcSqlstatement += StringTable.ReadString(1018252);
                // Fragment 132812 begins many groups from here down. Because one resource entry is
                // appended at each of these points, editing it changes every such group together.
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(957557);
                lcSqlstatement += StringTable.ReadString(1018337);
                lcSqlstatement += StringTable.ReadString(1018481);
                lcSqlstatement += StringTable.ReadString(1018564);
                lcSqlstatement += StringTable.ReadString(1018696);
                lcSqlstatement += StringTable.ReadString(463724);
                lcSqlstatement += StringTable.ReadString(1018739);
                lcSqlstatement += StringTable.ReadString(1018768);
                lcSqlstatement += StringTable.ReadString(1018831);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(957557);
                lcSqlstatement += StringTable.ReadString(957646);
                lcSqlstatement += StringTable.ReadString(1018940);
                lcSqlstatement += StringTable.ReadString(1019080);
                lcSqlstatement += StringTable.ReadString(1018696);
                lcSqlstatement += StringTable.ReadString(463724);
                lcSqlstatement += StringTable.ReadString(1018739);
                lcSqlstatement += StringTable.ReadString(1019232);
                lcSqlstatement += StringTable.ReadString(1019291);
                lcSqlstatement += StringTable.ReadString(1019400);
                lcSqlstatement += StringTable.ReadString(1019493);
                lcSqlstatement += StringTable.ReadString(1019574);
                lcSqlstatement += StringTable.ReadString(1019659);
                lcSqlstatement += StringTable.ReadString(1019756);
                lcSqlstatement += StringTable.ReadString(1019865);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(1019970);
                lcSqlstatement += StringTable.ReadString(947563);
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(1020106);
                lcSqlstatement += StringTable.ReadString(1020264);
                lcSqlstatement += StringTable.ReadString(1020394);
                // Fragments 78983 and 409939 sit in the middle of a group that later repeats its
                // tail of 1020845, 1020972, 688846 and 379373. The fragments in these groups come
                // from widely separated resource numbers.
                lcSqlstatement += StringTable.ReadString(78983);
                lcSqlstatement += StringTable.ReadString(409939);
                lcSqlstatement += StringTable.ReadString(1020505);
                lcSqlstatement += StringTable.ReadString(1020687);
                lcSqlstatement += StringTable.ReadString(1020845);
                lcSqlstatement += StringTable.ReadString(1020972);
                lcSqlstatement += StringTable.ReadString(688846);
                lcSqlstatement += StringTable.ReadString(379373);
                lcSqlstatement += StringTable.ReadString(1021081);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(168366);
                lcSqlstatement += StringTable.ReadString(259697);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(947654);
                lcSqlstatement += StringTable.ReadString(1021245);
                lcSqlstatement += StringTable.ReadString(1021409);
                lcSqlstatement += StringTable.ReadString(1021541);
                lcSqlstatement += StringTable.ReadString(67687);
                lcSqlstatement += StringTable.ReadString(199823);
                lcSqlstatement += StringTable.ReadString(1021654);
                lcSqlstatement += StringTable.ReadString(1021838);
                lcSqlstatement += StringTable.ReadString(1020845);
                lcSqlstatement += StringTable.ReadString(1020972);
                lcSqlstatement += StringTable.ReadString(688846);
                lcSqlstatement += StringTable.ReadString(379373);
                lcSqlstatement += StringTable.ReadString(1022044);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(449939);
                lcSqlstatement += StringTable.ReadString(259697);
                lcSqlstatement += StringTable.ReadString(1022210);
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(1022265);
                lcSqlstatement += StringTable.ReadString(1022300);
                lcSqlstatement += StringTable.ReadString(1022367);
                lcSqlstatement += StringTable.ReadString(1022492);
                lcSqlstatement += StringTable.ReadString(1022593);
                lcSqlstatement += StringTable.ReadString(1022660);
                lcSqlstatement += StringTable.ReadString(1022719);
                lcSqlstatement += StringTable.ReadString(1022830);
                lcSqlstatement += StringTable.ReadString(1022982);
                lcSqlstatement += StringTable.ReadString(1023069);
                lcSqlstatement += StringTable.ReadString(1023221);
                lcSqlstatement += StringTable.ReadString(1023318);
                lcSqlstatement += StringTable.ReadString(385668);
                lcSqlstatement += StringTable.ReadString(1023411);
                lcSqlstatement += StringTable.ReadString(1023549);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(1023683);
                lcSqlstatement += StringTable.ReadString(1023710);
                lcSqlstatement += StringTable.ReadString(1023769);
                // Another group opens with 132812, followed by 1023874, 947563, 167518 and
                // 1020106, a sequence that matches an earlier group except for its second
                // fragment.
                lcSqlstatement += StringTable.ReadString(132812);
                lcSqlstatement += StringTable.ReadString(1023874);
                lcSqlstatement += StringTable.ReadString(947563);
                lcSqlstatement += StringTable.ReadString(167518);
                lcSqlstatement += StringTable.ReadString(1020106);
                lcSqlstatement += StringTable.ReadString(1024010);
                lcSqlstatement += StringTable.ReadString(1024129);
                lcSqlstatement += StringTable.ReadString(142084);
                lcSqlstatement += StringTable.ReadString(483400);
                lcSqlstatement += StringTable.ReadString(1024230);
                lcSqlstatement += StringTable.ReadString(1024412);
                lcSqlstatement += StringTable.ReadString(1024586);
                lcSqlstatement += StringTable.ReadString(1024722);
                lcSqlstatement += StringTable.ReadString(80131);
                lcSqlstatement += StringTable.ReadString(179137);
                lcSqlstatement += StringTable.ReadString(1024839);
                lcSqlstatement += StringTable.ReadString(1025025);
                lcSqlstatement += StringTable.ReadString(957314);
                lcSqlstatement += StringTable.ReadString(954543);
                lcSqlstatement += StringTable.ReadString(168315);
                lcSqlstatement += StringTable.ReadString(449939);
                lcSqlstatement += StringTable.ReadString(259697);
                lcSqlstatement += StringTable.ReadString(257959);
                lcSqlstatement += StringTable.ReadString(224828);
                lcSqlstatement += StringTable.ReadString(1025146);
                lcSqlstatement += StringTable.ReadString(1025235);
                lcSqlstatement += StringTable.ReadString(1024010);
                lcSqlstatement += StringTable.ReadString(1024129);
                lcSqlstatement += StringTable.ReadString(142084);
                lcSqlstatement += StringTable.ReadString(483400);
                lcSqlstatement += StringTable.ReadString(1020505);
                lcSqlstatement += StringTable.ReadString(1025397);
                lcSqlstatement += StringTable.ReadString(955893);
                lcSqlstatement += StringTable.ReadString(1025506);
                lcSqlstatement += StringTable.ReadString(1025646);
                lcSqlstatement += StringTable.ReadString(188813);
                lcSqlstatement += StringTable.ReadString(188894);
                lcSqlstatement += StringTable.ReadString(1025767);
                lcSqlstatement += StringTable.ReadString(957195);
                lcSqlstatement += StringTable.ReadString(954361);
                lcSqlstatement += StringTable.ReadString(1025957);
                lcSqlstatement += StringTable.ReadString(172895);
                lcSqlstatement += StringTable.ReadString(168366);
                lcSqlstatement += StringTable.ReadString(228768);
                lcSqlstatement += StringTable.ReadString(1026014);
                lcSqlstatement += StringTable.ReadString(1026075);
                lcSqlstatement += StringTable.ReadString(1026184);
                lcSqlstatement += StringTable.ReadString(1026293);
                lcSqlstatement += StringTable.ReadString(1026414);
                lcSqlstatement += StringTable.ReadString(1026533);
                lcSqlstatement += StringTable.ReadString(1026574);
                lcSqlstatement += StringTable.ReadString(1026639);
                lcSqlstatement += StringTable.ReadString(1026750);
                lcSqlstatement += StringTable.ReadString(1026861);
                lcSqlstatement += StringTable.ReadString(1026944);
                lcSqlstatement += StringTable.ReadString(1027051);
                lcSqlstatement += StringTable.ReadString(1027183);
                lcSqlstatement += StringTable.ReadString(1027264);
                lcSqlstatement += StringTable.ReadString(1027387);
                // The start date between 1027517 and 264140, the first date splice in the final
                // stretch of the statement.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1027517) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(264140);
                lcSqlstatement += StringTable.ReadString(1027600);
                lcSqlstatement += StringTable.ReadString(1027689);
                lcSqlstatement += StringTable.ReadString(1027778);
                lcSqlstatement += StringTable.ReadString(1027893);
                lcSqlstatement += StringTable.ReadString(1027998);
                lcSqlstatement += StringTable.ReadString(1028111);
                lcSqlstatement += StringTable.ReadString(1028216);
                lcSqlstatement += StringTable.ReadString(1028388);
                lcSqlstatement += StringTable.ReadString(1028580);
                lcSqlstatement += StringTable.ReadString(1028625);
                lcSqlstatement += StringTable.ReadString(1028728);
                lcSqlstatement += StringTable.ReadString(781994);
                lcSqlstatement += StringTable.ReadString(779610);
                // The end date (closer 889195) alternates with the start date (closers 1028872 and
                // 1029143) over four lines, each splice behind a different opener.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1028813) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(444160) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1028872);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1028949) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1029056) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1029143);
                lcSqlstatement += StringTable.ReadString(1029222);
                lcSqlstatement += StringTable.ReadString(1029269);
                lcSqlstatement += StringTable.ReadString(1029374);
                lcSqlstatement += StringTable.ReadString(257816);
                lcSqlstatement += StringTable.ReadString(29643);
                // Opener 1029522 takes the start date twice in this stretch, with closer 1029581
                // the first time and 1029764 the second. The end dates between them keep the
                // 889195 closer.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1029461) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1029522) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1029581);
                lcSqlstatement += StringTable.ReadString(1029626);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1029703) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1029522) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1029764);
                lcSqlstatement += StringTable.ReadString(1029845);
                lcSqlstatement += StringTable.ReadString(1029930);
                lcSqlstatement += StringTable.ReadString(5887);
                lcSqlstatement += StringTable.ReadString(1030124);
                lcSqlstatement += StringTable.ReadString(1030177);
                lcSqlstatement += StringTable.ReadString(1030300);
                lcSqlstatement += StringTable.ReadString(1030405);
                lcSqlstatement += StringTable.ReadString(471919);
                // The same end, start, end, start alternation continues, and closer 1029581
                // follows a start date again.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1030464) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1030543) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1029581);
                lcSqlstatement += StringTable.ReadString(1030620);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1030715) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(149664) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1030786);
                lcSqlstatement += StringTable.ReadString(1030849);
                lcSqlstatement += StringTable.ReadString(1030954);
                lcSqlstatement += StringTable.ReadString(1031132);
                lcSqlstatement += StringTable.ReadString(1031187);
                lcSqlstatement += StringTable.ReadString(1031312);
                lcSqlstatement += StringTable.ReadString(142084);
                lcSqlstatement += StringTable.ReadString(483400);
                // The last block of date splices: end dates keep closer 889195, and the start
                // dates use closers 1029581, 1031628 and 1031746.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1031419) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(916103) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1029581);
                lcSqlstatement += StringTable.ReadString(1030620);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1031500) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1031565) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1031628);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1031691) + tdEnddate.ToString("yyyyMMdd") + StringTable.ReadString(889195);
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(934987) + tdStartdate.ToString("yyyyMMdd") + StringTable.ReadString(1031746);
                // From here to the threshold, only fixed fragments are appended, with no further
                // date or firm values.
                lcSqlstatement += StringTable.ReadString(220180);
                lcSqlstatement += StringTable.ReadString(8631);
                lcSqlstatement += StringTable.ReadString(1031791);
                lcSqlstatement += StringTable.ReadString(1031834);
                lcSqlstatement += StringTable.ReadString(1031901);
                lcSqlstatement += StringTable.ReadString(1031990);
                lcSqlstatement += StringTable.ReadString(1032079);
                lcSqlstatement += StringTable.ReadString(1032152);
                lcSqlstatement += StringTable.ReadString(1032225);
                lcSqlstatement += StringTable.ReadString(1032298);
                lcSqlstatement += StringTable.ReadString(1032369);
                lcSqlstatement += StringTable.ReadString(1032398);
                lcSqlstatement += StringTable.ReadString(1032469);
                lcSqlstatement += StringTable.ReadString(1032560);
                lcSqlstatement += StringTable.ReadString(1032649);
                lcSqlstatement += StringTable.ReadString(1032716);
                lcSqlstatement += StringTable.ReadString(1032807);
                lcSqlstatement += StringTable.ReadString(1032896);
                lcSqlstatement += StringTable.ReadString(1032959);
                lcSqlstatement += StringTable.ReadString(1033022);
                lcSqlstatement += StringTable.ReadString(1033085);
                lcSqlstatement += StringTable.ReadString(1033148);
                lcSqlstatement += StringTable.ReadString(1033203);
                lcSqlstatement += StringTable.ReadString(1033258);
                lcSqlstatement += StringTable.ReadString(1033313);
                // tnChargeabove is the final piece and has no closing fragment, so the statement
                // text ends with its string form. For example, a threshold of 1500 appends the
                // digits 1500 and nothing follows them. double.ToString() follows the current
                // culture's number format.
                lcSqlstatement = lcSqlstatement + StringTable.ReadString(1033366) + tnChargeabove.ToString();

                #endregion

                // A new adapter for the main statement replaces the reference in moDataadapter. It
                // runs on the same connection, which is still open after the probe Fill.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                // Unlike the probe, zero rows here is not treated as an error. An empty result
                // still goes through to the success return as an empty table.
                loLdcommon.moDataadapter.Fill(loresultTable);
                // The name "DpcSummary" identifies this table for the caller.
                loresultTable.TableName = "DpcSummary";

                // Set on success, so gcErrormessage holds status text rather than an error after a
                // good call. The row count is appended with no space: 42 rows gives "sub-header:
                // Data Processed42".
                loLdcommon.gcErrormessage = "sub-header: Data Processed" + loresultTable.Rows.Count.ToString();
                // The connection is closed here on the success path. The finally block then
                // disposes it and nulls the reference.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }


                // Clears the statement text. If anything after this line threw, the catch block
                // would log null as the SQL.
                lcSqlstatement = null;
                // The probe table, empty on this path, is cleared and disposed, because only the
                // main result leaves the method.
                loDataTable?.Rows?.Clear();
                loDataTable?.Dispose();

                // Neither a row filter nor a sort is set on the default view here, so ToTable
                // returns a new DataTable with every row of the result in its filled order. The
                // caller receives that copy rather than loresultTable.
                return loresultTable.DefaultView.ToTable();




            }
            catch (Exception ex)
            {

                // Stays empty unless the stack trace mentions the form name matched below, so the
                // file name part of the message is often blank.
                string lcFormName = string.Empty;
                // A case-sensitive match of the literal text anywhere in the stack trace. A trace
                // without it leaves lcFormName empty.
                if (Regex.IsMatch(ex.StackTrace, "frmactiveclient"))
                {

                    // A match at position 0 is excluded, so the name is extracted only when the
                    // text appears after the start of the trace.
                    if (Regex.Match(ex.StackTrace, "frmactiveclient").Index > 0)
                    {


                        // IndexOf finds the first ".cs" anywhere in the trace, not necessarily the
                        // one near the matched text. The substring starts six characters after it,
                        // which drops ".cs" and the next three characters. For example, with ".cs"
                        // at index 120, the name runs from index 126 to the end of the trace.
                        lcFormName = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(".cs", 0) + 6));

                    }
                }

                // Composes the error text: the exception message, a line break, then "Error In: "
                // with this method's name, then ",File Name : " and lcFormName, which may be
                // empty. This replaces any message set earlier in the call.
                loLdcommon.gcErrormessage = "Error Message: " + ex.Message + Environment.NewLine + "Error In: " + MethodBase.GetCurrentMethod().Name + ",File Name : " + lcFormName;
                // The log receives the method name, the stack trace, the composed message, an
                // empty string, the text "159" and the SQL text as it stood when the failure
                // happened.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", Convert.ToString(159), lcSqlstatement);
                // The exception may come after the connection was opened by the caller or after a
                // Fill, so it is closed here if still open. Disposal follows in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Every failure returns null, and gcErrormessage holds the only detail about what
                // went wrong.
                return null;
            }
            finally
            {


                // Runs after every return above, including the early ones. Disposing and nulling
                // the shared adapter keeps the last adapter from outliving the call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection is disposed and the shared reference nulled after every call.
                // loLdcommon.gcConn is always null afterwards, so the next call needs a newly
                // assigned, open connection.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }





        }



    }

}
