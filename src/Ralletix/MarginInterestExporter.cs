/*
 * Builds journal-voucher upload lines for margin interest charges. It runs one large Oracle query
 * over a date range, groups the returned trade-charge rows by party_code, optionally adds GST per
 * client, and writes the vouchers to a dated CSV file. The single public method does everything in
 * a fixed order: connection and process checks, setup lookup, branch filter text, the main query,
 * a voucher-number lookup, the CSV loop, and a closing voucher-number query. State is shared
 * through the caller's loLdcommon object. Its open connection goes in, and its gcErrormessage
 * carries either the failure reason or the record count out. Its connection and data adapter are
 * disposed and set to null before the method returns.
 */
using System;
using System.Data;
using System.Reflection;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using Resources;


namespace Ralletix
{
    /// <summary>
    /// Carries no fields of its own. Every value the export needs arrives as a parameter or through
    /// the loLdcommon object handed to the method. One instance can run the export again only if
    /// each call is given a freshly opened connection, because the method disposes the one it
    /// receives.
    /// </summary>
    public class MarginInterestExporter : Business.BllDisposable
    {

        /// <summary>
        /// Only forwards to the BllDisposable base constructor. Nothing is prepared here, so no
        /// other call is needed before MarginInterestcalculation_gst.
        /// </summary>
        public MarginInterestExporter()
            : base()
        {

        }

        /// <summary>
        /// On success it returns a copy of the fetched interest rows and sets tcOutputfile to the
        /// written CSV path. On every early exit or caught exception it returns null, and
        /// loLdcommon.gcErrormessage holds the reason. The caller must pass loLdcommon with gcConn
        /// already open. tnChargeabove is a per-client floor: a client whose summed charges are not
        /// above it gets no lines. tnApplygst equal to 1 turns GST on. tnAngleselection equal to 2
        /// writes 'CLOSE' instead of 'INTBL' as the last field of every line.
        /// </summary>
        public System.Data.DataTable MarginInterestcalculation_gst(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, Int32 tnDatasessionid, String tcFilepath, String tcSeriescode, String tcSeriestag, String tcExchcode, String tcNarrationline1, String tcNarrationline2, String tcNarrationline3, String tcNarrationline4, String tcSpecialjv, String tcOffsetaccount, DateTime tdJournaldate, String tcSpecialbooktypecode, Int32 tnSpecialvallan, Int32 tnAngleselection, out String tcOutputfile, Int32 tnActiveclients, String tcCgstoffsetaccount, String tcSgstoffsetaccount, String tcIgstoffsetaccount, String tcUgstoffsetaccount, Int32 tnApplygst, double tnChargeabove, String tcServicestate, String tcIncomeIntoffsetaccount, Int32 tnIncludePeak, String tcFrequency)
        {
            // Declared and emptied before the try so the catch block can pass whatever SQL text
            // was being built or run at the moment of failure to WriteToErrorLog.
            String lcSqlcommand = String.Empty;

            System.Data.DataTable loSetuptable;
            String lcDateformatstring;

            // Stays null until the very end. Every early return and the catch hand back this null,
            // so a null result always means failure and gcErrormessage says why.
            System.Data.DataTable loDatatable = null;
            System.Data.DataTable loSchemetable = null;
            // Voucher sequence, seeded from the branchscheme column and raised by one at each
            // client change. After the loop it holds the number given to the last client group,
            // and the closing numbering query sends that value.
            Int32 lnNextvocseq;
            String lcSerchk;
            String lcVoucherno;

            // Declared outside the try so the finally block can dispose the CSV writer on every
            // path, including an exception thrown halfway through the loop.
            System.IO.StreamWriter loSw = null;
            String lcFilename;

            // lcCommonclientcode is read from a column whose name comes from a StringTable entry
            // and is written into every line of a voucher. lcPreviousClientcode holds the
            // party_code of the group being summed, and a change in it is what ends a group.
            String lcCommonclientcode;
            String lcPreviousClientcode;
            // lnClientamt and lnTotamt are reset at the same moment and add the same tradecharges
            // value per row, so within one group they are equal. The first feeds the client line,
            // with GST added; the second feeds the offset-account line.
            Double lnClientamt;
            Double lnTotamt;
            // Sum of the four rounded GST parts for the finished client; it is added to the amount
            // on the client line only.
            Double lnGstamt;
            Double lnSgstval;
            Double lnCgstval;
            Double lnIgstval;
            Double lnUgstval;
            // Percentages are used as whole-number percent values: each GST part is the client
            // total times the percentage divided by 100.
            Double lnSgstper;
            Double lnCgstper;
            Double lnIgstper;
            Double lnUgstper;
            // Shared loop counter. After a branch-filter loop, its final value decides whether the
            // closing parenthesis is still needed. After the CSV loop it equals Rows.Count, so
            // Rows[lnCnt - 1] is the last row.
            Int32 lnCnt;

            try
            {
                // The out parameter must be assigned before any return. It receives the file path
                // only after the CSV has been written and the closing voucher query has returned
                // rows.
                tcOutputfile = null;

                // The method never opens the connection itself. A connection that is not open is
                // reported with a StringTable message and null is returned; the finally block
                // still disposes the connection.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return loDatatable;
                }

                // A 32-bit process on a 64-bit operating system is refused before any query runs.
                // On a 32-bit operating system this check is skipped entirely.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);

                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return loDatatable;
                    }
                }

                loSetuptable = new System.Data.DataTable();
                // getsetupparameters reports success through gcErrormessage, and any message whose
                // first two characters are not "RM" is treated as failure. A message shorter than
                // two characters makes Substring throw, which ends in the catch block.
                loSetuptable = loLdcommon.getsetupparameters(1, 1);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "RM")
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSetuptable?.Dispose();
                    return loDatatable;
                }

                Convert.ToDateTime(loSetuptable.Rows[0]["clauseid"]);
                // Every date spliced into the SQL and the journal date written to the CSV use this
                // one format string. It therefore has to match the date text the query fragments
                // expect.
                lcDateformatstring = StringTable.ReadString(435);

                // A blank or whitespace-only path falls back to the user's temp folder. Otherwise
                // the trimmed path is used as the folder for the CSV.
                if (tcFilepath.Trim() == "")
                {
                    lcFilename = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcFilename = tcFilepath.Trim();
                }

                // Create the directory if it doesn't exist  
                if (loLdcommon.Createdirectory(lcFilename) == false)
                {
                    // A folder that cannot be created stops the run before any query. Null is
                    // returned without this method setting a message of its own.
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable;
                }
                // Branch filter fragments. lcbkoffset restricts a.branch_code and is spliced into
                // the main query twice; lcbkoffset1 restricts parent_code and is spliced once.
                // Both stay empty, so no branch restriction is added, unless gcBranchid starts
                // with "R" and is not "RMST".
                String lcbkoffset = "";
                String lcbkoffset1 = "";
                String lcbkoffset2 = "";

                if (loLdcommon.gcBranchid.Substring(0, 1) == "R")
                {
                    if (loLdcommon.gcBranchid != "RMST")
                    {
                        // With gnSubho equal to 1 the filter covers the user's sub-branches.
                        // Otherwise it is limited to the single gcBranchcode in the else branch
                        // further down.
                        if (loLdcommon.gnSubho == 1)
                        {
                            // With at most 75 sub-branches, or for an individual login, the codes
                            // are written inline as an OR list. Larger lists use the
                            // fragment-based clause in the else branch, which is keyed on firm
                            // number and user id instead of listing codes.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcbkoffset = " and (";
                                lcbkoffset1 = " and (";
                                // Builds one clause per code and stops at the first blank entry,
                                // so a trailing blank in gaSubbranchho ends the list. For
                                // ["B1","B2",""], index 1 sees a blank next entry, closes the
                                // parenthesis and breaks. lcbkoffset becomes " and (
                                // (a.branch_code = 'B1') or  (a.branch_code = 'B2') )".
                                for (lnCnt = 0; lnCnt <= loLdcommon.gaSubbranchho.Length - 1; lnCnt++)
                                {
                                    lcbkoffset = lcbkoffset + " (a.branch_code = " + "'" + loLdcommon.gaSubbranchho[lnCnt] + "'" + ")";
                                    lcbkoffset1 = lcbkoffset1 + " (parent_code = " + "'" + loLdcommon.gaSubbranchho[lnCnt] + "'" + ")";

                                    if ((lnCnt + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnCnt + 1].Trim() != String.Empty)
                                        {
                                            lcbkoffset = lcbkoffset + " or ";
                                            lcbkoffset1 = lcbkoffset1 + " or ";
                                        }
                                        else
                                        {
                                            lcbkoffset = lcbkoffset + " )";
                                            lcbkoffset1 = lcbkoffset1 + " )";
                                            break;
                                        }
                                    }
                                }
                                // Only a loop that ran to the end without breaking leaves lnCnt
                                // equal to the array length, and only then is the parenthesis
                                // still open. For ["B1","B2"] the loop exits with lnCnt 2, so " )"
                                // is added here. After a break this is skipped, so the parenthesis
                                // is never closed twice.
                                if (lnCnt == loLdcommon.gaSubbranchho.Length)
                                {
                                    lcbkoffset = lcbkoffset + " )";
                                    lcbkoffset1 = lcbkoffset1 + " )";
                                }
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    lnCnt = 0;
                                    lcbkoffset2 = lcbkoffset2 + " and (";
                                    for (lnCnt = 0; lnCnt <= loLdcommon.gaSubbranchcode.Length - 1; lnCnt++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.Family='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";

                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.subfamily='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";

                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.dealer_code='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";

                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.current_dealership='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.dealer_code='" + loLdcommon.gaSubbranchcode[lnCnt] + "') or (#tmpclientmaster.cross_dealer_code='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.Team_Code='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.introducer='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";
                                        }
                                        else
                                        {
                                            lcbkoffset2 = lcbkoffset2 + "(#tmpclientmaster.party_code='" + loLdcommon.gaSubbranchcode[lnCnt] + "')";
                                        }

                                        if ((lnCnt + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnCnt + 1].Trim() != String.Empty)
                                            {
                                                lcbkoffset2 = lcbkoffset2 + " or ";
                                            }
                                            else
                                            {
                                                lcbkoffset2 = lcbkoffset2 + " )";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcbkoffset2 = lcbkoffset2 + " )";
                                        }
                                    }
                                }
                            }
                            else
                            {

                                // Both fragments are built from StringTable pieces joined with
                                // gcFirmnumber and gcUserid. Each quoted value is closed with "')"
                                // before the final piece is appended.
                                lcbkoffset = StringTable.ReadString(525160);
                                lcbkoffset = lcbkoffset + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + "')";
                                lcbkoffset = lcbkoffset + StringTable.ReadString(364768);
                                lcbkoffset1 = StringTable.ReadString(1394643);
                                lcbkoffset1 = lcbkoffset1 + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + "')";
                                lcbkoffset1 = lcbkoffset1 + StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            // Single-branch case: gcBranchcode is placed after each StringTable
                            // prefix, and its quoted value is closed here.
                            lcbkoffset = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + "')";
                            lcbkoffset1 = StringTable.ReadString(1394825) + loLdcommon.gcBranchcode + "')";
                        }
                    }
                }

                // The main query is assembled piece by piece from StringTable fragments. The order
                // of the appends is the order of the SQL text, so adding, removing or moving any
                // fragment changes the statement. The values spliced in between are the formatted
                // dates, gcFirmnumber, the financial year and the branch filters.
                lcSqlcommand = String.Empty;
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014162);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014207);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014304);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(326273);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1424130);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014391);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(326746);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(172944);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014506);
                // The same fragments bracketing tdStartdate and tdEnddate are appended again
                // further down. A change to how dates are placed here has to be repeated there.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1844335) + tdStartdate.ToString(lcDateformatstring) + StringTable.ReadString(1425194);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1844398);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1425348) + tdEnddate.ToString(lcDateformatstring) + StringTable.ReadString(1401756);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1425437) + tdStartdate.ToString(lcDateformatstring) + StringTable.ReadString(1425508);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014589);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014706);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014819);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2014926);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015043);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015158);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(296626) + loLdcommon.gcFirmnumber + "')";
                // The financial year and lcbkoffset1 go into this part of the statement. In the
                // inline-list case lcbkoffset1 starts with " and (", so it attaches directly to
                // the condition before it.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(896007) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcbkoffset1;
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015235) + tdEnddate.ToString(lcDateformatstring) + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(334962);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015346);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015425);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015502);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015591);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015638);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015770);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015823);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015914);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015995);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(367913);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016082);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016201);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(168315);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(172944);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016328);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1844335) + tdStartdate.ToString(lcDateformatstring) + StringTable.ReadString(1425194);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1844398);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1425348) + tdEnddate.ToString(lcDateformatstring) + StringTable.ReadString(1401756);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1425437) + tdStartdate.ToString(lcDateformatstring) + StringTable.ReadString(1425508);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016407);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016541);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016668);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016798);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2016950);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017100);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017181);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017268);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017440);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017610);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017772);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2017893);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018016);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018143);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018264) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018369) + tdEnddate.ToString(lcDateformatstring) + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018488);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018601);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018712);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2015591);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018827);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1407751);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2018959);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019080);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019193);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019306);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019369);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019647);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019193);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019306);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019740);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2019803);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020117);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020182);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020255) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020340);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020478);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020577) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020660);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020794);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2020921);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021016) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021125);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021289);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(859117);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021455);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021540);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1417756);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021629);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1737636);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(13730);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021720);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021843);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021981);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021720);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022032);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022192);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2021720);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022243);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022385);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022436);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1737723);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1737836);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022505);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1418553);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1418618);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1418693);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1418839);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022635) + loLdcommon.gcFirmnumber + "')";
                // End date first, then start date, each followed by the same closing fragment. The
                // order of these two appends fixes which value lands in which condition.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1419058) + tdEnddate.ToString(lcDateformatstring) + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1419161) + tdStartdate.ToString(lcDateformatstring) + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022724);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022815);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(167518);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022902);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023032);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023176);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022902);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023241);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023407);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2022902);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023472);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023620);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(62332);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023685);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023728);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023874);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(353253);
                // A null or empty tcServicestate selects one fixed set of fragments that carry no
                // state value. A supplied state is spliced into the alternative set in several
                // places.
                if (string.IsNullOrEmpty(tcServicestate))
                {
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023969);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413325);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413467);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581353);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413584);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413728);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581680);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(351347);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413843);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023969);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413325);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413728);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581680);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581867);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413584);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413728);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581680);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(351347);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413920);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023969);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413325);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413467);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413584);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413467);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(583301);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(351347);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413997);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2023969);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414074);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414214);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(582173);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414327);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413121);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413584);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1413728);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581680);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(351347);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(449939);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414432);
                }
                else
                {
                    // Single quotes are doubled before the state is placed between quoted
                    // fragments; an input of A'B becomes A''B in the SQL text. Reassigning the
                    // parameter affects only this call, not the caller's variable.
                    tcServicestate = EscapeSqlLiteral(tcServicestate);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024012);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975088) + tcServicestate + StringTable.ReadString(582683);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(581353);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975374);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(391553);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414542);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024012);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975088) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975374);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975590);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975374);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(391553);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414617);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024012);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975088) + tcServicestate + StringTable.ReadString(582683);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582683);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975782);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(391553);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414692);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024012);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975974) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(976114);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(976241);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(974886);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975230) + tcServicestate + StringTable.ReadString(582912);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(975374);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(391553);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(954612);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(1414767);
                }
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024053);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024104);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024185);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024300);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024407);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024508);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024633);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024750);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024823);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2024934);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025037);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025167);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025307);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025439);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025554);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(587625);
                // gcFirmnumber is closed with "')" and followed by lcbkoffset, the a.branch_code
                // filter. The same filter is appended once more near the end of the statement.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1220101) + loLdcommon.gcFirmnumber + "')" + lcbkoffset;
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025714);
                // The frequency condition is added only when tcFrequency differs from the
                // StringTable value it is compared with. A null tcFrequency also differs.
                // EscapeSqlLiteral then returns null, which concatenates as nothing between the
                // quotes.
                if (tcFrequency != StringTable.ReadString(2025793))
                {
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025800) + EscapeSqlLiteral(tcFrequency) + "')";
                }
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1282439);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025885);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025942);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2025993);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026102);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026209);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026326);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026443);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026595);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026678) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026785) + tdEnddate.ToString(lcDateformatstring) + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2026908) + tdStartdate.ToString(lcDateformatstring) + StringTable.ReadString(65816);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027031);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027146);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027259);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(530438);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1778749);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1204372);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1778832);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1203734);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1203833);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1203934);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1204051);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(531584);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1431068);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027316);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027439);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027562);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027685);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027808);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2027931);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028054);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028177);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028300);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028464);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028662);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028785);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2028921);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029042);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029161);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029284);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029411);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029520);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029629);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029740);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029924);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2029973);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030141);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030311);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030445);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030631);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030799);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030935);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031071);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031209);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031347);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1426831);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031489);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031606);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031723);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031840);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2032208);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2032335);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2032444);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2032533);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030799);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030935);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031071);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031209);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031347);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1426831);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031489);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031606);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031723);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2032713);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033125);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033194);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033307);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033402);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033540);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033643);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033746);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033851);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2033962);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2034140);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030799);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2030935);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031071);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031209);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031347);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(1426831);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031489);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031606);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2031723);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2034308);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2034716);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2034809);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2034860);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2034929);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035061);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035186);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035287);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035423);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035550);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035645);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035746);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2035882);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036009);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036104);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036205);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036341);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036468);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036563);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036632);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036764);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036887);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036932) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2036999);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037110);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037159) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037230);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037345);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037404) + loLdcommon.gcFirmnumber + "')";
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037485);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037604);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037653);
                // Second use of lcbkoffset, followed by the same fragment that follows the
                // financial year earlier in the statement.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(2037770) + lcbkoffset + StringTable.ReadString(5646);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(562968);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(563001);

                // The adapter is stored on loLdcommon, replaced by each later query, and disposed
                // in the finally block. Because the connection is already open, Fill leaves it
                // open for the queries that follow.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                DataTable dt1 = new DataTable();

                Int32 rowsCount = loLdcommon.moDataadapter.Fill(dt1);
                // An empty result ends the run before the numbering lookup or any file is created.
                // A date range with no rows therefore produces no CSV.
                if (dt1.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Trade details found for the date range selected";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dt1?.Dispose();
                    dt1 = null;
                    loSetuptable?.Dispose();
                    loSetuptable = null;
                    return loDatatable;
                }

                dt1.TableName = "FlatInterest";

                loSchemetable = new System.Data.DataTable();
                // Looks up the voucher numbering record for this firm, financial year, series code
                // and series tag. The series code and tag are escaped; the firm number and
                // financial year are spliced as they are.
                lcSqlcommand = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + EscapeSqlLiteral(tcSeriescode) + StringTable.ReadString(487441) + EscapeSqlLiteral(tcSeriestag) + StringTable.ReadString(487448);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                // Fill adds rows to loSchemetable rather than replacing them, which is why the
                // table is cleared before the second numbering query reuses it.
                loLdcommon.moDataadapter.Fill(loSchemetable);
                if (loSchemetable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Running A/c Voucher number not defined. Kindly use setup menu to define Running A/c Voucher no";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dt1?.Dispose();
                    dt1 = null;
                    loSchemetable?.Dispose();
                    loSchemetable = null;
                    loSetuptable?.Dispose();
                    loSetuptable = null;
                    return loDatatable;
                }

                // branchscheme gives the starting sequence. The first data row always counts as a
                // client change and adds one before any voucher is written. With branchscheme 100,
                // the clients get 101, 102 and so on.
                lnNextvocseq = Convert.ToInt32(loSchemetable.Rows[0]["branchscheme"]);

                lcSerchk = lnNextvocseq.ToString().Trim();
                // Voucher numbers are "JV ", then the series code padded with spaces to five
                // characters, then the sequence padded with zeros to seven digits. Series "AB"
                // with sequence 101 gives "JV AB   0000101". PadRight and PadLeft never truncate.
                // The value built here is replaced at the first row before any line uses it.
                lcVoucherno = "JV " + tcSeriescode.PadRight(5, ' ') + lcSerchk.PadLeft(7, '0');
                // The file name is the chosen folder, a backslash, JVUPLOAD_ and today's date as
                // yyyyMMdd. StreamWriter opened with only a path overwrites an existing file, so a
                // second run on the same day replaces the first run's file.
                lcFilename = lcFilename + "\\JVUPLOAD_" + DateTime.Now.ToString("yyyyMMdd") + ".csv";
                loSw = new System.IO.StreamWriter(lcFilename);

                // Totals start at zero and the previous client code starts empty. Together these
                // make the first row open a group without writing anything.
                lcCommonclientcode = string.Empty;
                lcPreviousClientcode = string.Empty;
                lnClientamt = 0;
                lnTotamt = 0;
                lnGstamt = 0;
                lnSgstval = 0;
                lnCgstval = 0;
                lnIgstval = 0;
                lnUgstval = 0;
                lnSgstper = 0;
                lnCgstper = 0;
                lnIgstper = 0;
                lnUgstper = 0;

                // Rows are grouped only by consecutive equal party_code values, in the order the
                // query returns them. Each client's rows must therefore arrive together; a client
                // whose rows were split would get two vouchers.
                for (lnCnt = 0; lnCnt <= dt1.Rows.Count - 1; lnCnt++)
                {
                    // A group ends when party_code changes, or on the very first row when nothing
                    // has been summed yet. The finished client's lines are written before the
                    // counters are reset for the new client.
                    if (lcPreviousClientcode != Convert.ToString(dt1.Rows[lnCnt]["party_code"]) || string.IsNullOrEmpty(lcPreviousClientcode))
                    {
                        // Lines for a finished client are written only when its total is non-zero
                        // and strictly above tnChargeabove; otherwise that client gets no lines,
                        // though a voucher number is still used. On the first row lnClientamt is
                        // zero, so the Rows[lnCnt - 1] lookups below never see index -1.
                        if (lnClientamt != 0 && lnClientamt > tnChargeabove)
                        {
                            // Each GST part is the client total times its percentage over 100,
                            // rounded to two places with Math.Round's default midpoint-to-even
                            // rule. Example: total 1000 with SGST 9 and CGST 9 gives 90 and 90.
                            // That makes lnGstamt 180, a client line of 1180, an offset line of
                            // 1000 and two GST lines.
                            lnSgstval = lnSgstval + System.Math.Round(((lnClientamt * lnSgstper) / 100), 2);
                            lnCgstval = lnCgstval + System.Math.Round(((lnClientamt * lnCgstper) / 100), 2);
                            lnIgstval = lnIgstval + System.Math.Round(((lnClientamt * lnIgstper) / 100), 2);
                            lnUgstval = lnUgstval + System.Math.Round(((lnClientamt * lnUgstper) / 100), 2);

                            lnGstamt = lnGstamt + lnSgstval + lnCgstval + lnIgstval + lnUgstval;
                            // Client line. The amount is charges plus GST, and the account field
                            // is the party_code of the finished group. The sauda_date comes from
                            // the previous row, which is that group's last row. Fields are joined
                            // by one repeated separator fragment. The fragment after the amount
                            // differs from the one used on the offset and GST lines.
                            loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + lcPreviousClientcode + StringTable.ReadString(487651) + (lnClientamt + lnGstamt) + StringTable.ReadString(487790) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));

                            // Offset line: the charges without GST, posted to tcOffsetaccount
                            // under the same voucher number and with the same narration lines.
                            if (lnTotamt != 0)
                            {
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcOffsetaccount + StringTable.ReadString(487651) + lnTotamt + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                            }
                            // Each GST part gets its own line only when it is non-zero. Each such
                            // line is posted to one of the four GST offset accounts passed in.
                            if (lnSgstval != 0)
                            {
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcCgstoffsetaccount + StringTable.ReadString(487651) + lnSgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                            }
                            if (lnCgstval != 0)
                            {
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcSgstoffsetaccount + StringTable.ReadString(487651) + lnCgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                            }
                            if (lnIgstval != 0)
                            {
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcIgstoffsetaccount + StringTable.ReadString(487651) + lnIgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                            }
                            if (lnUgstval != 0)
                            {
                                loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcUgstoffsetaccount + StringTable.ReadString(487651) + lnUgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                            }
                        }

                        // Reset for the new client. The sequence moves on even when the previous
                        // client wrote no lines, so numbers can be skipped in the file.
                        lnTotamt = 0;
                        lnNextvocseq = lnNextvocseq + 1;
                        lcSerchk = lnNextvocseq.ToString().Trim();
                        lcVoucherno = "JV " + tcSeriescode.PadRight(5, ' ') + lcSerchk.PadLeft(7, '0');
                        lcCommonclientcode = Convert.ToString(dt1.Rows[lnCnt][StringTable.ReadString(487654)]);
                        lnClientamt = 0;
                        lnGstamt = 0;
                        lnSgstval = 0;
                        lnCgstval = 0;
                        lnIgstval = 0;
                        lnUgstval = 0;
                        // Percentages come from the group's first row only, so different values on
                        // later rows of the same client are ignored. If tnApplygst is not 1 they
                        // are never set and stay zero for the whole run. All GST parts are then
                        // zero and no GST lines are written.
                        if (tnApplygst == 1)
                        {
                            lnSgstper = Convert.ToDouble(dt1.Rows[lnCnt]["sgstper"]);
                            lnCgstper = Convert.ToDouble(dt1.Rows[lnCnt]["cgstper"]);
                            lnIgstper = Convert.ToDouble(dt1.Rows[lnCnt]["igstper"]);
                            lnUgstper = Convert.ToDouble(dt1.Rows[lnCnt]["ugstper"]);
                        }

                        lcPreviousClientcode = Convert.ToString(dt1.Rows[lnCnt]["party_code"]);
                    }

                    lcPreviousClientcode = Convert.ToString(dt1.Rows[lnCnt]["party_code"]);
                    lcCommonclientcode = Convert.ToString(dt1.Rows[lnCnt][StringTable.ReadString(487654)]);
                    lnClientamt = lnClientamt + Convert.ToDouble(dt1.Rows[lnCnt]["tradecharges"]);
                    lnTotamt = lnTotamt + Convert.ToDouble(dt1.Rows[lnCnt]["tradecharges"]);
                }

                // The loop itself never writes the last group, so it is written here. After the
                // loop lnCnt equals Rows.Count, so Rows[lnCnt - 1] is the final row.
                if (lnClientamt != 0 && lnClientamt > tnChargeabove)
                {
                    lnSgstval = lnSgstval + System.Math.Round(((lnClientamt * lnSgstper) / 100), 2);
                    lnCgstval = lnCgstval + System.Math.Round(((lnClientamt * lnCgstper) / 100), 2);
                    lnIgstval = lnIgstval + System.Math.Round(((lnClientamt * lnIgstper) / 100), 2);
                    lnUgstval = lnUgstval + System.Math.Round(((lnClientamt * lnUgstper) / 100), 2);

                    lnGstamt = lnGstamt + lnSgstval + lnCgstval + lnIgstval + lnUgstval;
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + lcPreviousClientcode + StringTable.ReadString(487651) + (lnClientamt + lnGstamt) + StringTable.ReadString(487790) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                }
                // Here the offset line repeats the tnChargeabove test itself. Since lnTotamt
                // equals lnClientamt, it gives the same outcome as the client test above.
                if (lnTotamt != 0 && lnTotamt > tnChargeabove)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcOffsetaccount + StringTable.ReadString(487651) + lnTotamt + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                }
                // The GST parts were reset at the last client change, so they are non-zero only if
                // the block above computed them. A final client at or below tnChargeabove writes
                // no GST lines.
                if (lnSgstval != 0)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcCgstoffsetaccount + StringTable.ReadString(487651) + lnSgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));

                }
                if (lnCgstval != 0)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcSgstoffsetaccount + StringTable.ReadString(487651) + lnCgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                }
                if (lnIgstval != 0)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcIgstoffsetaccount + StringTable.ReadString(487651) + lnIgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                }
                if (lnUgstval != 0)
                {
                    loSw.WriteLine(lcVoucherno + StringTable.ReadString(487651) + tdJournaldate.ToString(lcDateformatstring) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + Convert.ToString(tnSpecialvallan) + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) + lcCommonclientcode + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) + tcUgstoffsetaccount + StringTable.ReadString(487651) + lnUgstval + StringTable.ReadString(487710) + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(dt1.Rows[lnCnt - 1]["sauda_date"]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? "'CLOSE'" : "'INTBL'") + StringTable.ReadString(1437072));
                }

                // Second numbering query: the table is cleared and refilled from a statement that
                // includes the last sequence number used. No rows is treated as failure with the
                // same message as the first lookup. The CSV lines are already produced and the
                // file is closed by the finally block, but tcOutputfile stays null and null is
                // returned.
                loSchemetable.Clear();
                lcSqlcommand = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + EscapeSqlLiteral(tcSeriescode) + StringTable.ReadString(487441) + EscapeSqlLiteral(tcSeriestag) + StringTable.ReadString(487436) + lnNextvocseq.ToString() + StringTable.ReadString(1437464);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                Int32 lnnoofrows = loLdcommon.moDataadapter.Fill(loSchemetable);

                if (loSchemetable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Running A/c Voucher number not defined. Kindly use setup menu to define Running A/c Voucher no";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSchemetable?.Dispose();
                    loSchemetable = null;
                    loSetuptable?.Dispose();
                    loSetuptable = null;
                    return loDatatable;
                }
                // Closing the writer flushes the CSV before its path is handed back. The later
                // Dispose calls on the same writer do nothing further.
                if (loSw != null)
                {
                    loSw.Close();
                }

                tcOutputfile = lcFilename;
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                loSw?.Dispose();
                lcSqlcommand = null;
                loSchemetable?.Dispose();
                loSchemetable = null;
                loSetuptable?.Dispose();
                loSetuptable = null;
                // On success gcErrormessage carries the number of fetched rows, not the number of
                // CSV lines; 250 fetched rows give "Records Count :250".
                loLdcommon.gcErrormessage = "Records Count :" + dt1.Rows.Count.ToString();
                // DefaultView.ToTable builds a new DataTable, so the caller gets a copy rather
                // than dt1 itself. With no filter or sort set on the view, the copy holds every
                // fetched row.
                loDatatable = dt1.DefaultView.ToTable();
                return loDatatable;
            }
            catch (Exception loException)
            {

                // Builds an optional location suffix from the stack trace. When a ".cs:line N"
                // pattern is found after its start, the text from six characters past the position
                // of "AAG.cs:line " onward is taken.
                String lcErrorStack = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(loException.StackTrace, @".*\.cs:line \d+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loException.StackTrace, @".*\.cs:line \d+").Index > 0)
                    {
                        lcErrorStack = Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf("AAG.cs:line ", 0) + 6));
                    }
                }
                // The message joins the exception text, the method name obtained by reflection and
                // that suffix. WriteToErrorLog also receives lcSqlcommand, so the log shows the
                // SQL that was being built or run when the failure happened.
                loLdcommon.gcErrormessage = "ErrorMessage :" + loException.Message + System.Environment.NewLine + "Class(DLL) / Method:AR/ " + MethodInfo.GetCurrentMethod().Name + "()" + lcErrorStack;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, "", "0", lcSqlcommand);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Both outputs are null after any caught exception, even if part of the CSV was
                // already written before the failure.
                tcOutputfile = null;
                loDatatable = null;
                return loDatatable;
            }
            finally
            {
                // Runs after every return, early or late. The writer is disposed, and loLdcommon's
                // data adapter and connection are disposed and set to null. A caller that needs
                // another query must give loLdcommon a new connection first.
                if (loSw != null)
                {
                    loSw.Dispose();
                }
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: "A'B"
        /// becomes "A''B". A null input returns null, which concatenates as an empty string. Used
        /// for the service state, frequency, series code and series tag.
        /// </summary>
        private static String EscapeSqlLiteral(String tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
