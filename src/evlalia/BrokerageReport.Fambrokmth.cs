/*
 * Builds and runs one report query for a date range on an Oracle connection held by the
 * ldclasslibrary object passed in, and returns the rows as a DataTable, or null with the reason in
 * gcErrormessage. Fambrokmth first checks the connection, the process bitness and six slab values.
 * It then joins the SQL text from numbered StringTable fragments, slab literals, formatted dates
 * and filter clauses. Firm, branch and product lists arrive as strings split on "{;}": BindList
 * writes matching placeholders into the text, and AddBindValues later adds one parameter per value
 * under the same names. BuildBranchFilter adds further text from the branch settings on the shared
 * object, and the finally block disposes and clears the adapter and connection fields.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Ldcommon;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace evlalia
{
    public partial class BrokerageReport : Business.BllDisposable
    {
        /// <summary>
        /// Returns the filled table on success. On a rejected input or an exception it returns null
        /// and leaves the reason in loLdcommon.gcErrormessage, which on success holds the fetched
        /// row count instead. The caller must pass in a gcConn that is already open, and after the
        /// call that field is null, so a new connection is needed before the next call.
        /// </summary>
        public DataTable Fambrokmth(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter,
                string tcProductFilter, double tnFirstbrok, double tnSecondbrok, double tnThirdbrok,
                double tnFourthbrok, double tnFifthbrok, double tnSixthbrok, ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass it to the error log. It is null
            // if the failure comes before the text is started, and only partly built if the
            // failure comes while the text is being joined.
            string lcSpQueryString = null;

            try
            {
                // The method never opens the connection itself, so a connection that is not open
                // is rejected at once; the finally block still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {


                    loLdcommon.gcErrormessage = "RP_PPN-Error in opening database connection";
                    // Returns before anything else touches the connection.
                    return null;
                }

                // Rejects a 32-bit process running on a 64-bit operating system; on a 32-bit
                // operating system this check is skipped.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess != true)
                    {

                        loLdcommon.gcErrormessage = "RP_PPNSP64-Error while connecting external share drives,Please call Quick Support Upload applications";
                        // Each early exit closes the connection itself, and the finally block then
                        // disposes it.
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }

                }

                // Only the case where all six slabs are zero is rejected here. With the ordering
                // checks below, 0,0,0,0,0,5 is accepted, while 5,0,0,0,0,0 fails at the
                // second-slab check.
                if (tnFirstbrok == 0 && tnSecondbrok == 0 && tnThirdbrok == 0 && tnFourthbrok == 0 && tnFifthbrok == 0 && tnSixthbrok == 0)
                {
                    loLdcommon.gcErrormessage = "SBNSP-Subbroker Commission Comparison-Atleast first slab should be filled";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }

                // These five checks need the slabs to be non-decreasing. Each one uses a strict
                // less-than, so equal neighbours such as 2,2 pass. They stop at the first pair
                // that is out of order, and each failure closes the connection and returns null.
                if (tnSecondbrok < tnFirstbrok)
                {
                    loLdcommon.gcErrormessage = "SBNSP-Subbroker Commission Comparison-Second slab should be greater than first slab";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }

                if (tnThirdbrok < tnSecondbrok)
                {
                    loLdcommon.gcErrormessage = "SBNSP-Subbroker Commission Comparison-Third slab should be greater than second slab";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }

                if (tnFourthbrok < tnThirdbrok)
                {
                    loLdcommon.gcErrormessage = "SBNSP-Subbroker Commission Comparison-Fourth slab should be greater than third slab";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }
                if (tnFifthbrok < tnFourthbrok)
                {
                    loLdcommon.gcErrormessage = "SBNSP-Subbroker Commission Comparison-Fifth slab should be greater than fourth slab";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }
                if (tnSixthbrok < tnFifthbrok)
                {
                    loLdcommon.gcErrormessage = "SBNSP-Subbroker Commission Comparison-Sixth slab should be greater than fifth slab";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }

                // Filled once by the adapter below; it stays empty if the query returns no rows.
                DataTable dtbl = new DataTable();
                // Each kind of filter is built three times, numbered 1 to 3, because each of the
                // three query sections below takes its own copy with its own column prefix. An
                // empty string means that filter adds nothing to its section.
                string brchselect1 = "";
                string brchselect2 = "";
                string brchselect3 = "";
                string brchfilter1 = "";
                string brchfilter2 = "";
                string brchfilter3 = "";
                string pridfilter1 = "";
                string pridfilter2 = "";
                string pridfilter3 = "";

                // A firm list such as "A{;}B" becomes "and (e.brcode = :firm0 or e.brcode =
                // :firm1)" in the first copy, with d. and then no prefix in the other two copies.
                // The values themselves are bound later and are not written into the text.
                if (tcFirmfilter.Trim() != string.Empty)
                {
                    brchselect1 = brchselect1 + "and (e.brcode" + " = " + BindList(tcFirmfilter, "firm", " or e.brcode" + " = ") + ")";
                    brchselect2 = brchselect2 + "and (d.brcode" + " = " + BindList(tcFirmfilter, "firm", " or d.brcode" + " = ") + ")";
                    brchselect3 = brchselect3 + "and (brcode" + " = " + BindList(tcFirmfilter, "firm", " or brcode" + " = ") + ")";

                }
                if (tcBranchFilter.Trim() != string.Empty)
                {
                    // Branch clauses follow the same pattern, with their opening and separator
                    // text taken from StringTable and the placeholder name brch.
                    brchfilter1 = brchfilter1 + StringTable.ReadString(769726) + BindList(tcBranchFilter, "brch", StringTable.ReadString(769767)) + ")";
                    brchfilter2 = brchfilter2 + StringTable.ReadString(769806) + BindList(tcBranchFilter, "brch", StringTable.ReadString(769851)) + ")";
                    brchfilter3 = brchfilter3 + StringTable.ReadString(769894) + BindList(tcBranchFilter, "brch", StringTable.ReadString(769957)) + ")";
                }
                if (tcProductFilter.Trim() != string.Empty)
                {
                    // Product clauses use the name prod, and each clause ends with a space before
                    // the next fragment.
                    pridfilter1 = pridfilter1 + StringTable.ReadString(395646) + BindList(tcProductFilter, "prod", StringTable.ReadString(395697)) + ")" + " ";
                    pridfilter2 = pridfilter2 + StringTable.ReadString(650573) + BindList(tcProductFilter, "prod", StringTable.ReadString(1437552)) + ")" + " ";
                    pridfilter3 = pridfilter3 + StringTable.ReadString(1437603) + BindList(tcProductFilter, "prod", StringTable.ReadString(1437668)) + ")" + " ";
                }


                // The text is built in a fixed order: a leading fragment, fourteen slab blocks,
                // two fixed fragments, then three query sections and the closing fragments.
                lcSpQueryString = "";

                lcSpQueryString += StringTable.ReadString(1448905);

                // The fourteen blocks form seven pairs, and the two blocks of a pair differ only
                // in their opening fragment and in the fragment after 588259. The first pair uses
                // only the first slab, put where the middle pairs put their upper value. The
                // middle five pairs each use two adjacent slabs, upper first and lower second. The
                // last pair puts the sixth slab where the middle pairs put their lower value. Slab
                // values go into the text through ToString and are not bound.
                lcSpQueryString += StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449109) + tnFirstbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(756525) + StringTable.ReadString(588561) + StringTable.ReadString(396715);

                lcSpQueryString += StringTable.ReadString(1449217) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449109) + tnFirstbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                // Second pair: the second slab is the upper value and the first slab is the lower
                // value.
                lcSpQueryString += StringTable.ReadString(1449457) + StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449109) + tnSecondbrok.ToString() + StringTable.ReadString(5646)
                    + StringTable.ReadString(1449524) + tnFirstbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1449625) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449109) + tnSecondbrok.ToString() + StringTable.ReadString(5646)
                    + StringTable.ReadString(1449524) + tnFirstbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                // Third pair: third and second slabs. The later pairs move up one slab each in the
                // same way.
                lcSpQueryString += StringTable.ReadString(1449690) + StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449109) + tnThirdbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnSecondbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1449850) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449109) + tnThirdbrok.ToString() + StringTable.ReadString(5646)
                    + StringTable.ReadString(1449524) + tnSecondbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1449917) + StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449109) + tnFourthbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnThirdbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1449986) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449109) + tnFourthbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnThirdbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1450053) + StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449109) + tnFifthbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnFourthbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1450122) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449109) + tnFifthbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnFourthbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1450191) + StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449109) + tnSixthbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnFifthbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1450262) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449109) + tnSixthbrok.ToString() + StringTable.ReadString(365262)
                    + StringTable.ReadString(1449757) + tnFifthbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                // Last pair: the sixth slab alone.
                lcSpQueryString += StringTable.ReadString(1450331) + StringTable.ReadString(588259) + StringTable.ReadString(1448982)
                    + StringTable.ReadString(1449757) + tnSixthbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                lcSpQueryString += StringTable.ReadString(1450402) + StringTable.ReadString(588259) + StringTable.ReadString(1449282)
                    + StringTable.ReadString(1449757) + tnSixthbrok.ToString() + StringTable.ReadString(1449204)
                    + StringTable.ReadString(1449414) + StringTable.ReadString(588561) + StringTable.ReadString(779610);

                // Two fixed fragments end the slab part before the first section.
                lcSpQueryString += StringTable.ReadString(1450471);
                lcSpQueryString += StringTable.ReadString(1450540);

                // BuildBranchFilter appends to relfilter rather than replacing it. It therefore
                // starts empty here and is cleared before each later call, so one section's
                // relation clauses never carry into the next.
                string relfilter = "";
                // Each section passes its own pair of prefixes. The result is empty unless
                // gcBranchid starts with "0" and is not "00".
                string brcode1 = BuildBranchFilter(loLdcommon, StringTable.ReadString(364370), StringTable.ReadString(365055), ref relfilter);

                lcSpQueryString += StringTable.ReadString(1450559) + StringTable.ReadString(1450664) + StringTable.ReadString(1450753)
                    + StringTable.ReadString(1450838) + StringTable.ReadString(1451000) + StringTable.ReadString(1451031)
                    + StringTable.ReadString(1451177) + StringTable.ReadString(1451319) + StringTable.ReadString(1451406)
                    + StringTable.ReadString(1451491) + StringTable.ReadString(1451677) + StringTable.ReadString(1451873)
                    + StringTable.ReadString(1451946);
                // Start and end dates are written as text in dd/MMM/yyyy form: a two-digit day,
                // the current culture's month abbreviation and a four-digit year. All three
                // sections use this same form.
                lcSpQueryString += StringTable.ReadString(1452059) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcSpQueryString += StringTable.ReadString(1452158) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                // The first section takes the firm clause with the e. prefix, then the branch and
                // product clauses, then the branch-settings text.
                lcSpQueryString += brchselect1 + StringTable.ReadString(1452257);
                lcSpQueryString += StringTable.ReadString(1452364) + brchfilter1 + pridfilter1 + StringTable.ReadString(5646);
                lcSpQueryString += StringTable.ReadString(1452483);
                // brcode1 and relfilter are appended back to back, and either one may be empty.
                lcSpQueryString += StringTable.ReadString(1452590) + brcode1 + relfilter;
                lcSpQueryString += StringTable.ReadString(1452717) + StringTable.ReadString(564023) + StringTable.ReadString(1452915)
                    + StringTable.ReadString(1453016) + StringTable.ReadString(1453081) + StringTable.ReadString(203084);

                // Cleared because the previous call left the first section's relation clauses in
                // it.
                relfilter = string.Empty;
                // The second section has the same layout, using the d. firm prefix and the second
                // copies of the branch and product clauses.
                string brcode2 = BuildBranchFilter(loLdcommon, StringTable.ReadString(637286), StringTable.ReadString(637321), ref relfilter);

                lcSpQueryString += StringTable.ReadString(1453144) + StringTable.ReadString(1453298) + StringTable.ReadString(1453446)
                    + StringTable.ReadString(1453535) + StringTable.ReadString(1453622) + StringTable.ReadString(1453772)
                    + StringTable.ReadString(1453875) + StringTable.ReadString(1454135) + StringTable.ReadString(1454260)
                    + StringTable.ReadString(1454335);
                lcSpQueryString += StringTable.ReadString(1454456) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcSpQueryString += StringTable.ReadString(1454559) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                // A placeholder that repeats across sections keeps the same name, such as :firm0,
                // so one bound parameter supplies every occurrence.
                lcSpQueryString += brchselect2 + StringTable.ReadString(5646);
                lcSpQueryString += StringTable.ReadString(1454662) + brchfilter2 + pridfilter2;
                lcSpQueryString += StringTable.ReadString(1454785) + StringTable.ReadString(1454900) + StringTable.ReadString(1455032);
                lcSpQueryString += StringTable.ReadString(1455155) + brcode2 + relfilter;
                lcSpQueryString += StringTable.ReadString(564023) + StringTable.ReadString(1455266) + StringTable.ReadString(1453016)
                    + StringTable.ReadString(1453081) + StringTable.ReadString(1455371);

                relfilter = string.Empty;
                // The third section uses the firm clause with no prefix, and its firm, branch and
                // product clauses are appended together in one step.
                string brcode3 = BuildBranchFilter(loLdcommon, StringTable.ReadString(1375874), StringTable.ReadString(1375927), ref relfilter);

                lcSpQueryString += StringTable.ReadString(1455414) + StringTable.ReadString(1455556) + StringTable.ReadString(1453446)
                    + StringTable.ReadString(1453535) + StringTable.ReadString(1455714) + StringTable.ReadString(1455785)
                    + StringTable.ReadString(1455915);
                lcSpQueryString += StringTable.ReadString(1456057) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcSpQueryString += StringTable.ReadString(1456170) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcSpQueryString += brchselect3 + brchfilter3 + pridfilter3 + StringTable.ReadString(5646);
                lcSpQueryString += StringTable.ReadString(1456283) + StringTable.ReadString(1456413) + StringTable.ReadString(1455032);
                lcSpQueryString += StringTable.ReadString(1455155) + brcode3 + relfilter;
                // The closing fragments finish the statement; nothing after this line changes the
                // text.
                lcSpQueryString += StringTable.ReadString(564023) + StringTable.ReadString(1456534) + StringTable.ReadString(1453016)
                    + StringTable.ReadString(1456649) + StringTable.ReadString(564023) + StringTable.ReadString(1456732)
                    + StringTable.ReadString(1456821) + StringTable.ReadString(1456892) + StringTable.ReadString(530225)
                    + StringTable.ReadString(1456987) + StringTable.ReadString(11845) + StringTable.ReadString(1457052)
                    + StringTable.ReadString(1457145) + StringTable.ReadString(1457200) + StringTable.ReadString(1457251)
                    + StringTable.ReadString(1457304) + StringTable.ReadString(1457357) + StringTable.ReadString(1457414)
                    + StringTable.ReadString(1457477) + StringTable.ReadString(1457536) + StringTable.ReadString(1457597)
                    + StringTable.ReadString(1457658) + StringTable.ReadString(1457717) + StringTable.ReadString(1457778);

                // The adapter is stored on the shared loLdcommon object, which is why the finally
                // block disposes it and clears the field.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSpQueryString, loLdcommon.gcConn);
                // Binding by name is used because each placeholder can appear up to three times,
                // once per section, while each name is added as a parameter only once.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                // A call adds nothing for an empty list, which matches the empty clauses built
                // above.
                AddBindValues(loLdcommon.moDataadapter.SelectCommand, tcFirmfilter, "firm");
                AddBindValues(loLdcommon.moDataadapter.SelectCommand, tcBranchFilter, "brch");
                AddBindValues(loLdcommon.moDataadapter.SelectCommand, tcProductFilter, "prod");

                // Fill runs the statement on the connection that the caller opened.
                int noflines = loLdcommon.moDataadapter.Fill(dtbl);

                dtbl.TableName = "res";

                // On success gcErrormessage holds a status text such as "No of Rows Fetched: 12"
                // for twelve rows, so a non-empty message alone does not mean failure.
                loLdcommon.gcErrormessage = "No of Rows Fetched: " + dtbl.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSpQueryString = null;
                // DefaultView.ToTable builds a new DataTable from the view, so the caller gets a
                // table separate from dtbl.
                return dtbl.DefaultView.ToTable();


            }
            catch (Exception ex)
            {
                // Stays empty unless the stack trace contains the pattern at a position other than
                // the start.
                string remainingstack = string.Empty;

                // The pattern is a regular expression, so its dot matches any character, while
                // IndexOf below searches for the literal text. The Index > 0 test skips a match at
                // the very start of the trace.
                if (Regex.IsMatch(ex.StackTrace, "nb.cs"))
                {

                    if (Regex.Match(ex.StackTrace, "nb.cs").Index > 0)
                    {
                        // Keeps the trace from six characters past the first literal occurrence of
                        // the name. For an occurrence at index 100 the kept text starts at index
                        // 106, one character beyond the five-character name.
                        remainingstack = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("nb.cs", 0) + 6));
                    }
                }

                // The message joins the exception text, this method's name (Fambrokmth) and the
                // trimmed trace.
                loLdcommon.gcErrormessage = "Error" + ex.Message + Environment.NewLine + "In Procedure" + MethodBase.GetCurrentMethod().Name + " From " + remainingstack;

                // The log entry receives the firm filter and whatever query text had been built
                // when the exception was thrown.
                loLdcommon.WriteToErrorLog("RP_PPN", ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", lcSpQueryString);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Exceptions return null, the same as the validation exits.
                return null;
            }
            finally
            {
                // The finally block also runs on the early validation returns, so a call that
                // reaches it leaves both shared fields null.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // Dispose is called even when the connection is already closed. The field is then
                // cleared, so the shared object needs a new connection before any further use.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Returns a clause only when gcBranchid is not null, starts with "0" and is not "00";
        /// otherwise it returns an empty string and leaves relfilter unchanged. When gnSubho is 1
        /// it lists the entries of gaSubbranchho, each wrapped by tcHoPrefix and a closing
        /// fragment, and it may append relation clauses to relfilter. In any other case it wraps
        /// gcBranchcode with tcBranchPrefix.
        /// </summary>
        private static string BuildBranchFilter(ldclasslibrary loLdcommon, string tcHoPrefix, string tcBranchPrefix, ref string relfilter)
        {
            string brcode = "";
            if (loLdcommon.gcBranchid != null)
                if (loLdcommon.gcBranchid.Substring(0, 1) == "0")
                {
                    if (loLdcommon.gcBranchid != "00")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 0;
                            brcode = StringTable.ReadString(13103);

                            // The loop looks one entry ahead. A next entry that is not blank adds
                            // the separator fragment; a blank next entry adds the ending fragment
                            // and stops the loop; the last entry adds the ending fragment. For
                            // ["A","B",""] it writes the opening, A, the separator, B and the
                            // ending. Entry 0 is written even if it is blank, and an empty array
                            // leaves only the opening fragment.
                            for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                brcode = brcode + tcHoPrefix + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                                if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                    {
                                        brcode = brcode + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        brcode = brcode + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    brcode = brcode + StringTable.ReadString(13158);
                                }
                            }

                            // Relation clauses are built only when at least one of the six flags
                            // equals exactly 1.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1
                                || loLdcommon.gnDealerfilter == 1
                                || loLdcommon.gnTeamleaderfilter == 1
                                || loLdcommon.gnIntroducerfilter == 1
                                || loLdcommon.gnRelationshipfilter == 1)
                            {
                                relfilter = relfilter + StringTable.ReadString(13103);
                                // The same look-ahead rule as the list above applies here to
                                // gaSubbranchcode.
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    // The prefix is chosen for each entry by a fixed priority:
                                    // gnFamilyfilter, then gnSubFamilyfilter, gnDealerfilter,
                                    // gnTeamleaderfilter and gnIntroducerfilter. So when
                                    // gnFamilyfilter and gnDealerfilter are both 1, every entry
                                    // gets the family prefix.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        relfilter = relfilter + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        relfilter = relfilter + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);

                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        relfilter = relfilter + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        relfilter = relfilter + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        relfilter = relfilter + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else
                                    {
                                        // Because of the outer check, this branch is reached only
                                        // when gnRelationshipfilter is the flag that equals 1.
                                        relfilter = relfilter + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }

                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            relfilter = relfilter + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            relfilter = relfilter + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        relfilter = relfilter + StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When gnSubho is not 1, the clause holds only gcBranchcode, and no
                            // relation clauses are added.
                            brcode = tcBranchPrefix + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }
            // Empty when gcBranchid is null, does not start with "0", or equals "00".
            return brcode;
        }

        /// <summary>
        /// Builds only placeholder names and never values. A list that splits on "{;}" into n items
        /// gives :name0 to :name(n-1), joined by tcSeparator. Empty items are kept, so "A{;}" gives
        /// two placeholders, and AddBindValues splits the same way so the counts match.
        /// </summary>
        private static string BindList(string tcFilter, string tcName, string tcSeparator)
        {
            string[] laValues = tcFilter.Split(new[] { "{;}" }, StringSplitOptions.None);
            string[] laNames = new string[laValues.Length];
            for (int i = 0; i < laValues.Length; i++)
            {
                laNames[i] = ":" + tcName + i;
            }
            // The caller adds the opening text and the closing parenthesis around this result.
            return string.Join(tcSeparator, laNames);
        }

        /// <summary>
        /// Adds one parameter per list item, named tcName plus its index, to pair with BindList's
        /// placeholders. Values are trimmed, so " A " binds as "A".
        /// </summary>
        private static void AddBindValues(OracleCommand loCommand, string tcFilter, string tcName)
        {
            // A blank list adds nothing, just as the callers build no clause for such a list.
            if (tcFilter.Trim() == string.Empty)
            {
                return;
            }
            string[] laValues = tcFilter.Split(new[] { "{;}" }, StringSplitOptions.None);
            for (int i = 0; i < laValues.Length; i++)
            {
                // Index i here must match the index i that BindList used for the same list.
                loCommand.Parameters.Add(tcName + i, laValues[i].Trim());
            }
        }
    }
}
