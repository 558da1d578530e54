/*
 * Builds one large Oracle SQL query, runs it, and returns the result rows as a DataTable, or null
 * on failure. Most of the query text comes from numbered StringTable entries, joined in a fixed
 * order. Three kinds of text are spliced between them: the formatted end date, IN-list filters
 * built from the caller's '~'-separated lists, and prefix LIKE restrictions built from the
 * session's branch settings on loLdcommon. Status and error text are reported through
 * loLdcommon.gcErrormessage. The connection and adapter held on loLdcommon are disposed and
 * cleared in the finally block, so each call consumes the connection it was given.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using StringTable = Resources.StringTable;

namespace belbenix
{

    public partial class ArbitrageInterestService : Business.BllDisposable
    {

        /// <summary>
        /// Expects loLdcommon.gcConn to be open already, because the method never opens it.
        /// tcFirmfilter, tcBranchFilter and tcProductFilter are lists separated by '~'; a blank
        /// list adds no filter. tnInclstkprice picks one of two StringTable fragments at four
        /// places in the query: 0 picks one, and any other value picks the other. On success
        /// gcErrormessage holds a record count. On failure it holds an error text and the method
        /// returns null. Either way the caller's gcConn is disposed and set to null before the
        /// method returns.
        /// </summary>
        public DataTable getInstturnbrokerage(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter, string tcProductFilter, int tnInclstkprice, Ldcommon.ldclasslibrary loLdcommon)
        {

            // Declared outside the try so the catch block can pass the partly built SQL text to
            // the error log.
            string lcSQL = null;
            try
            {
                // An early return here still runs the finally block, so the connection object is
                // disposed and set to null even though it was never used.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // Rejects a 32-bit process on a 64-bit OS. This runs after the open-connection
                // check, so a closed connection reports message 1 instead. The connection is
                // closed here before returning; the finally block then disposes it.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // Filled by the adapter near the end. The caller gets a copy made through its
                // DefaultView, not this instance.
                var dt = new DataTable();
                // Firm Filters
                var lcTransactionsFirmfilter = "";
                // Each of these stays empty when its input list is blank, so concatenating it into
                // the query adds nothing.
                var lcTransactions2Firmfilter = "";
                var lcPnLFirmfilter = "";
                var lcFirmfiltersql = "";
                var lcFirmfiltersql5 = "";
                var lcFirmfiltersql6 = "";

                // Calling Trim on a null filter throws. The catch block handles it and the method
                // returns null.
                if (tcFirmfilter.Trim() != string.Empty)
                {
                    // Transactions
                    lcTransactionsFirmfilter = lcTransactionsFirmfilter + " insttype in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ") ";
                    // All three firm variants take the same escaped list and differ only in the
                    // column they test: insttype, b.insttype and instcode. Each goes into a
                    // different part of the query. For the escaped text A~B, the Replace gives
                    // A','B. These lines add only the separators and the surrounding in ( ), not
                    // quotes around the first or last item.
                    lcTransactions2Firmfilter = lcTransactions2Firmfilter + " b.insttype in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ") ";
                    lcPnLFirmfilter = lcPnLFirmfilter + " instcode in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ") ";
                }
                if (tcBranchFilter.Trim() != string.Empty)
                {
                    // The plain grp form goes into the first query block. The sql5 and sql6 forms
                    // are built from StringTable fragments, including the separator that is
                    // replaced, and go into the second and third blocks.
                    lcFirmfiltersql = lcFirmfiltersql + " grp in (" + EscapeFilterList(tcBranchFilter).Replace("~", "','") + ") ";
                    lcFirmfiltersql5 = lcFirmfiltersql5 + StringTable.ReadString(769806) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769851)) + StringTable.ReadString(31026);
                    lcFirmfiltersql6 = lcFirmfiltersql6 + StringTable.ReadString(1946978) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(770089)) + StringTable.ReadString(31026);
                }
                if (tcProductFilter.Trim() != string.Empty)
                {
                    // The product clauses are appended after any branch clause already held in the
                    // same three variables. They reach the same three query blocks.
                    lcFirmfiltersql = lcFirmfiltersql + " products in (" + EscapeFilterList(tcProductFilter).Replace("~", "','") + ") ";
                    lcFirmfiltersql5 = lcFirmfiltersql5 + StringTable.ReadString(770262) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(770319)) + StringTable.ReadString(31026);
                    lcFirmfiltersql6 = lcFirmfiltersql6 + StringTable.ReadString(770506) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(770587)) + StringTable.ReadString(31026);
                }


                // Branch restriction clauses. Clause 1 tests trn_location, 2 tests acc_location, 4
                // tests grp, and 3 tests one grouping column chosen by the filter flags. Each
                // starts with " and", so it attaches directly to existing conditions. All four
                // stay empty unless the branch checks below pass.
                string lcFirmfiltersql1 = "";
                string lcFirmfiltersql2 = "";
                string lcFirmfiltersql3 = "";
                string lcFirmfiltersql4 = "";
                if (loLdcommon != null)
                {
                    // A restriction is built only when gcBranchid starts with "S". An empty
                    // gcBranchid makes Substring throw, which the catch block turns into a null
                    // return.
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "S")
                    {
                        if (loLdcommon.gcBranchid != "1000")
                        {
                            // When gnSubho is 1, each clause becomes an OR of prefix matches over
                            // the gaSubbranchho entries. Otherwise each clause becomes a single
                            // prefix match on gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {
                                var i = 0;
                                lcFirmfiltersql1 = " and (";
                                lcFirmfiltersql2 = " and (";
                                lcFirmfiltersql4 = " and (";
                                // Trace for gaSubbranchho = {"S01","S02",""}. At i=0 it appends
                                // trn_location like 'S01%' and, because the next entry is not
                                // blank, " or". At i=1 it appends the S02 match, sees the blank
                                // entry next, closes with ")" and stops. Result: " and (
                                // trn_location like 'S01%' or trn_location like 'S02%')". A blank
                                // entry therefore ends the list, and the first entry is always
                                // used.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcFirmfiltersql1 = lcFirmfiltersql1 + " trn_location like '" + loLdcommon.gaSubbranchho[i] + "%'";
                                    lcFirmfiltersql2 = lcFirmfiltersql2 + " acc_location like '" + loLdcommon.gaSubbranchho[i] + "%'";
                                    lcFirmfiltersql4 = lcFirmfiltersql4 + " grp like '" + loLdcommon.gaSubbranchho[i] + "%'";
                                    // Looks one entry ahead. A following non-blank entry means
                                    // another OR term comes next; otherwise the parenthesis is
                                    // closed now.
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcFirmfiltersql1 = lcFirmfiltersql1 + " or";
                                            lcFirmfiltersql2 = lcFirmfiltersql2 + " or";
                                            lcFirmfiltersql4 = lcFirmfiltersql4 + " or";
                                        }
                                        else
                                        {
                                            lcFirmfiltersql1 = lcFirmfiltersql1 + ")";
                                            lcFirmfiltersql2 = lcFirmfiltersql2 + ")";
                                            lcFirmfiltersql4 = lcFirmfiltersql4 + ")";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Reached on the last array element when no blank entry
                                        // ended the list earlier, so the group is closed here.
                                        lcFirmfiltersql1 = lcFirmfiltersql1 + ")";
                                        lcFirmfiltersql2 = lcFirmfiltersql2 + ")";
                                        lcFirmfiltersql4 = lcFirmfiltersql4 + ")";
                                    }
                                }
                                // Any one of the seven flags set to 1 enables clause 3. The
                                // else-if chain picks one column in the order family, subfamily,
                                // dealer, curdealer, teamleader, introducer. It falls to
                                // relationship only when none of those six is 1, which, given this
                                // condition, means gnRelationshipfilter is 1.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    var l = 0;
                                    lcFirmfiltersql3 = " and (";
                                    // Walks gaSubbranchcode with the same rule as the loop above:
                                    // a blank following entry or the last element closes the
                                    // parenthesis. Every term in the group uses the same column,
                                    // because the flags do not change inside the loop.
                                    for (l = 0; l <= loLdcommon.gaSubbranchcode.Length - 1; l++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " family like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " subfamily like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " dealer like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " curdealer like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " teamleader like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " introducer like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }
                                        else
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + " relationship like '" + loLdcommon.gaSubbranchcode[l] + "%'";
                                        }

                                        // The look-ahead decides between joining with " or" and
                                        // closing the group, as in the gaSubbranchho loop.
                                        if (l + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[l + 1].Trim() != string.Empty)
                                            {
                                                lcFirmfiltersql3 = lcFirmfiltersql3 + " or";
                                            }
                                            else
                                            {
                                                lcFirmfiltersql3 = lcFirmfiltersql3 + ")";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcFirmfiltersql3 = lcFirmfiltersql3 + ")";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without gnSubho, each of clauses 1, 2 and 4 is one prefix match
                                // on gcBranchcode. Clause 3 stays empty on this path.
                                lcFirmfiltersql1 = " and trn_location like '" + loLdcommon.gcBranchcode + "%'";
                                lcFirmfiltersql2 = " and acc_location like '" + loLdcommon.gcBranchcode + "%'";
                                lcFirmfiltersql4 = " and grp like '" + loLdcommon.gcBranchcode + "%'";
                            }
                        }
                    }
                }

                // The end date is formatted with a pattern read from the string table. The
                // resulting text is spliced in as a literal at many points below, so its format
                // must match what the surrounding fragments expect.
                var lcEnddate = tdEnddate.ToString(StringTable.ReadString(435));

                // From here the query is assembled fragment by fragment. The order of the appends
                // is the order of the SQL text, so moving, dropping or duplicating a line changes
                // the statement. Several entries recur, such as 396235, 396678 and 396715.
                // Changing one of those entries changes every place it is used.
                lcSQL = "";

                lcSQL += StringTable.ReadString(1947049);
                lcSQL += StringTable.ReadString(1947138);
                lcSQL += StringTable.ReadString(1947227);
                lcSQL += StringTable.ReadString(1947344);
                lcSQL += StringTable.ReadString(1947425);
                lcSQL += StringTable.ReadString(1947498);
                lcSQL += StringTable.ReadString(1947587);
                lcSQL += StringTable.ReadString(1947672);
                lcSQL += StringTable.ReadString(1947761);
                lcSQL += StringTable.ReadString(1947850);
                lcSQL += StringTable.ReadString(1947955);
                lcSQL += StringTable.ReadString(1948068);
                lcSQL += StringTable.ReadString(1948181);
                lcSQL += StringTable.ReadString(1948311);
                lcSQL += StringTable.ReadString(1948441);
                lcSQL += StringTable.ReadString(1948562);
                lcSQL += StringTable.ReadString(1948700);
                lcSQL += StringTable.ReadString(1948838);
                lcSQL += StringTable.ReadString(1948959);
                lcSQL += StringTable.ReadString(1949097);
                lcSQL += StringTable.ReadString(1949235);
                lcSQL += StringTable.ReadString(1949365);
                lcSQL += StringTable.ReadString(1949511);
                lcSQL += StringTable.ReadString(790993);
                lcSQL += StringTable.ReadString(1949655);
                lcSQL += StringTable.ReadString(1949833);
                lcSQL += StringTable.ReadString(1311348);
                // This run of fragments, 1949908 through 1950667, is repeated at the start of the
                // second and third blocks, so the three blocks share that text.
                lcSQL += StringTable.ReadString(1949908);
                lcSQL += StringTable.ReadString(1950044);
                lcSQL += StringTable.ReadString(1950129);
                lcSQL += StringTable.ReadString(1950204);
                lcSQL += StringTable.ReadString(1950287);
                lcSQL += StringTable.ReadString(1950374);
                lcSQL += StringTable.ReadString(1950465);
                lcSQL += StringTable.ReadString(1950558);
                lcSQL += StringTable.ReadString(1950667);
                lcSQL += StringTable.ReadString(396235);
                // The end date sits between two fragments, and nothing else separates the
                // fragments from the date text.
                lcSQL += StringTable.ReadString(1950784) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1950873);
                lcSQL += StringTable.ReadString(1950946);
                lcSQL += StringTable.ReadString(1951108);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1951288);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1951347);
                lcSQL += StringTable.ReadString(1951481) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1379022);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1951566);
                lcSQL += StringTable.ReadString(1951635);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1951690) + lcEnddate + StringTable.ReadString(1951805);
                lcSQL += StringTable.ReadString(1951876) + lcEnddate + StringTable.ReadString(1951979);
                lcSQL += StringTable.ReadString(1950873);
                lcSQL += StringTable.ReadString(1950946);
                lcSQL += StringTable.ReadString(1951108);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952040);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1951347);
                lcSQL += StringTable.ReadString(1952103) + lcEnddate + StringTable.ReadString(1951805);
                lcSQL += StringTable.ReadString(1951876) + lcEnddate + StringTable.ReadString(1951979);
                lcSQL += StringTable.ReadString(1379022);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952218);
                lcSQL += StringTable.ReadString(1952291);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1952352) + lcEnddate + StringTable.ReadString(1952455);
                lcSQL += StringTable.ReadString(1952510) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1950873);
                lcSQL += StringTable.ReadString(1950946);
                lcSQL += StringTable.ReadString(1951108);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952601);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1951347);
                lcSQL += StringTable.ReadString(1952664) + lcEnddate + StringTable.ReadString(1952455);
                lcSQL += StringTable.ReadString(1952510) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1379022);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952767);
                lcSQL += StringTable.ReadString(1952840);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1952901) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1950873);
                lcSQL += StringTable.ReadString(1950946);
                lcSQL += StringTable.ReadString(1951108);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952992);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1951347);
                lcSQL += StringTable.ReadString(1953059) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1379022);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1953146);
                lcSQL += StringTable.ReadString(1953223);
                lcSQL += StringTable.ReadString(1953284);
                // The first block's firm filter is wrapped between entries 65816 and 5646. When
                // tcFirmfilter is blank, the two wrapper fragments are still appended, with
                // nothing between them.
                lcSQL += StringTable.ReadString(1953460) + lcEnddate + StringTable.ReadString(65816) + lcTransactionsFirmfilter + StringTable.ReadString(5646);
                lcSQL += StringTable.ReadString(1380742);
                // The branch and product IN clauses from lcFirmfiltersql go between the same
                // closing fragment 5646 and a different opening fragment.
                lcSQL += StringTable.ReadString(1953527) + lcFirmfiltersql + StringTable.ReadString(5646);
                lcSQL += StringTable.ReadString(1953622);
                lcSQL += StringTable.ReadString(1380954);
                lcSQL += StringTable.ReadString(1953709);
                lcSQL += StringTable.ReadString(1953808);
                lcSQL += StringTable.ReadString(1953899);
                lcSQL += StringTable.ReadString(1954067);
                lcSQL += StringTable.ReadString(1954188);
                // The first block restricts on acc_location (clause 2) plus the grouping clause 3.
                // Both are empty when no branch restriction applies.
                lcSQL += StringTable.ReadString(138233) + lcFirmfiltersql2 + lcFirmfiltersql3;
                lcSQL += StringTable.ReadString(1954305);
                lcSQL += StringTable.ReadString(1954356);
                lcSQL += StringTable.ReadString(1954409);
                lcSQL += StringTable.ReadString(764458);
                lcSQL += StringTable.ReadString(1954504);
                lcSQL += StringTable.ReadString(1441081);
                // The second block starts here and reuses the shared run of fragments from the
                // first block.
                lcSQL += StringTable.ReadString(1311348);
                lcSQL += StringTable.ReadString(1949908);
                lcSQL += StringTable.ReadString(1950044);
                lcSQL += StringTable.ReadString(1950129);
                lcSQL += StringTable.ReadString(1950204);
                lcSQL += StringTable.ReadString(1950287);
                lcSQL += StringTable.ReadString(1950374);
                lcSQL += StringTable.ReadString(1950465);
                lcSQL += StringTable.ReadString(1950558);
                lcSQL += StringTable.ReadString(1950667);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1954690) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(798166);
                lcSQL += StringTable.ReadString(1382801);
                lcSQL += StringTable.ReadString(1382975);
                lcSQL += StringTable.ReadString(1954783);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1951288);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1954898);
                lcSQL += StringTable.ReadString(1955040) + lcEnddate + StringTable.ReadString(463679);
                // This inclusion switch appears four times in the second block, at each place
                // where the same two fragments are alternatives. All four follow the same
                // tnInclstkprice value.
                if (tnInclstkprice == 0)
                {
                    lcSQL += StringTable.ReadString(1516379);
                }
                else
                {
                    lcSQL += StringTable.ReadString(1516168);
                }
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1951566);
                lcSQL += StringTable.ReadString(1955129);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1955174) + lcEnddate + StringTable.ReadString(1951805);
                lcSQL += StringTable.ReadString(1955293) + lcEnddate + StringTable.ReadString(1951979);
                lcSQL += StringTable.ReadString(1955400);
                lcSQL += StringTable.ReadString(1515215);
                lcSQL += StringTable.ReadString(1605674);
                lcSQL += StringTable.ReadString(1955552);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952040);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1954898);
                lcSQL += StringTable.ReadString(1955671) + lcEnddate + StringTable.ReadString(1951805);
                lcSQL += StringTable.ReadString(1955293) + lcEnddate + StringTable.ReadString(1951979);
                if (tnInclstkprice == 0)
                {
                    lcSQL += StringTable.ReadString(1516379);
                }
                else
                {
                    lcSQL += StringTable.ReadString(1516168);
                }
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952218);
                lcSQL += StringTable.ReadString(1955790);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1955849) + lcEnddate + StringTable.ReadString(1952455);
                lcSQL += StringTable.ReadString(1955956) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1955400);
                lcSQL += StringTable.ReadString(1515215);
                lcSQL += StringTable.ReadString(1605674);
                lcSQL += StringTable.ReadString(1955552);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952601);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1954898);
                lcSQL += StringTable.ReadString(1956051) + lcEnddate + StringTable.ReadString(1952455);
                lcSQL += StringTable.ReadString(1955956) + lcEnddate + StringTable.ReadString(463679);
                if (tnInclstkprice == 0)
                {
                    lcSQL += StringTable.ReadString(1516379);
                }
                else
                {
                    lcSQL += StringTable.ReadString(1516168);
                }
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952767);
                lcSQL += StringTable.ReadString(1956158);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1956217) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(798166);
                lcSQL += StringTable.ReadString(1382801);
                lcSQL += StringTable.ReadString(1382975);
                lcSQL += StringTable.ReadString(1954783);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1952992);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1954898);
                lcSQL += StringTable.ReadString(1956312) + lcEnddate + StringTable.ReadString(463679);
                if (tnInclstkprice == 0)
                {
                    lcSQL += StringTable.ReadString(1516379);
                }
                else
                {
                    lcSQL += StringTable.ReadString(1516168);
                }
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1953146);
                lcSQL += StringTable.ReadString(1956403);
                lcSQL += StringTable.ReadString(1956466);
                // The second block uses the b.insttype firm filter and the sql5 branch/product
                // form, in the same wrapper fragments as the first block.
                lcSQL += StringTable.ReadString(1956650) + lcEnddate + StringTable.ReadString(65816) + lcTransactions2Firmfilter + StringTable.ReadString(5646);
                lcSQL += StringTable.ReadString(1956721);
                lcSQL += StringTable.ReadString(1956820) + lcFirmfiltersql5 + StringTable.ReadString(5646);
                lcSQL += StringTable.ReadString(1956919);
                lcSQL += StringTable.ReadString(1391891);
                lcSQL += StringTable.ReadString(1957010);
                lcSQL += StringTable.ReadString(1957113);
                lcSQL += StringTable.ReadString(1953899);
                lcSQL += StringTable.ReadString(1957208);
                lcSQL += StringTable.ReadString(1957333);
                // The second block restricts on trn_location (clause 1), while the first used
                // acc_location. The grouping clause 3 is shared by all three blocks.
                lcSQL += StringTable.ReadString(138233) + lcFirmfiltersql1 + lcFirmfiltersql3;
                lcSQL += StringTable.ReadString(1957454);
                lcSQL += StringTable.ReadString(1954356);
                lcSQL += StringTable.ReadString(1954409);
                lcSQL += StringTable.ReadString(764458);
                lcSQL += StringTable.ReadString(1957509);
                lcSQL += StringTable.ReadString(1957743);
                // The third block starts here with the same shared run, followed by fragments used
                // only in this block.
                lcSQL += StringTable.ReadString(1311348);
                lcSQL += StringTable.ReadString(1949908);
                lcSQL += StringTable.ReadString(1950044);
                lcSQL += StringTable.ReadString(1950129);
                lcSQL += StringTable.ReadString(1950204);
                lcSQL += StringTable.ReadString(1950287);
                lcSQL += StringTable.ReadString(1950374);
                lcSQL += StringTable.ReadString(1950465);
                lcSQL += StringTable.ReadString(1950558);
                lcSQL += StringTable.ReadString(1950667);
                lcSQL += StringTable.ReadString(1957852);
                lcSQL += StringTable.ReadString(1957897);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1957952) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1958073);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1958176);
                lcSQL += StringTable.ReadString(1958245);
                lcSQL += StringTable.ReadString(1958294);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1958353) + lcEnddate + StringTable.ReadString(1951805);
                lcSQL += StringTable.ReadString(1958501) + lcEnddate + StringTable.ReadString(1951979);
                lcSQL += StringTable.ReadString(1958073);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1958637);
                lcSQL += StringTable.ReadString(1958710);
                lcSQL += StringTable.ReadString(1958759);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1958818) + lcEnddate + StringTable.ReadString(1952455);
                lcSQL += StringTable.ReadString(1958954) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1958073);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1959077);
                lcSQL += StringTable.ReadString(1959150);
                lcSQL += StringTable.ReadString(1959203);
                lcSQL += StringTable.ReadString(396235);
                lcSQL += StringTable.ReadString(1959266) + lcEnddate + StringTable.ReadString(463679);
                lcSQL += StringTable.ReadString(1958073);
                lcSQL += StringTable.ReadString(396678);
                lcSQL += StringTable.ReadString(396715);
                lcSQL += StringTable.ReadString(1959389);
                lcSQL += StringTable.ReadString(1959464);
                // The third block filters on instcode and uses the sql6 branch/product form.
                lcSQL += StringTable.ReadString(1959696) + lcEnddate + StringTable.ReadString(65816) + lcPnLFirmfilter + StringTable.ReadString(5646);
                lcSQL += StringTable.ReadString(1959795);
                lcSQL += StringTable.ReadString(1959933) + lcFirmfiltersql6 + StringTable.ReadString(5646);
                lcSQL += StringTable.ReadString(1960058);
                lcSQL += StringTable.ReadString(1960179);
                lcSQL += StringTable.ReadString(1960309);
                lcSQL += StringTable.ReadString(1953899);
                lcSQL += StringTable.ReadString(1960434);
                lcSQL += StringTable.ReadString(1960586);
                // The third block restricts on grp (clause 4) plus clause 3.
                lcSQL += StringTable.ReadString(138233) + lcFirmfiltersql4 + lcFirmfiltersql3;
                lcSQL += StringTable.ReadString(1960738);
                lcSQL += StringTable.ReadString(1954356);
                lcSQL += StringTable.ReadString(1954409);
                // The closing fragments after this point take no spliced values.
                lcSQL += StringTable.ReadString(1960823);
                lcSQL += StringTable.ReadString(766228);
                lcSQL += StringTable.ReadString(1960846);
                lcSQL += StringTable.ReadString(1960907);
                lcSQL += StringTable.ReadString(1960966);
                lcSQL += StringTable.ReadString(1961039);
                lcSQL += StringTable.ReadString(1961094);
                lcSQL += StringTable.ReadString(1961145);
                lcSQL += StringTable.ReadString(1961204);
                lcSQL += StringTable.ReadString(1961261);
                lcSQL += StringTable.ReadString(1961320);
                lcSQL += StringTable.ReadString(1961379);
                lcSQL += StringTable.ReadString(1961446);
                lcSQL += StringTable.ReadString(789060);

                // The adapter is stored on loLdcommon, not in a local variable, so the finally
                // block can dispose it on every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQL, loLdcommon.gcConn);
                // Fill runs the whole statement in one round trip. Any Oracle error in the
                // assembled text surfaces here as an exception and goes to the catch block.
                loLdcommon.moDataadapter.Fill(dt);
                dt.TableName = "data1";
                // On success the message holds the row count, for example "Record Count... 42" for
                // 42 rows.
                loLdcommon.gcErrormessage = "Record Count... " + dt.Rows.Count;

                // Closed before returning, then disposed and cleared by the finally block.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Clearing lcSQL means a failure while copying the table below logs a null SQL
                // text.
                lcSQL = null;
                // ToTable copies the rows seen through the default view into a new DataTable. No
                // sort or row filter is set on the view, so every filled row is included.
                return dt.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // trace stays empty when the stack trace has no line numbers, or when the first
                // line-number match is at position 0.
                string trace = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, " line [0-9]+"))
                {
                    if (Regex.Match(ex.StackTrace, " line [0-9]+").Index > 0)
                    {
                        // The slice starts 6 characters after the first occurrence of the marker
                        // text from entry 12089. If that marker is absent, IndexOf returns -1 and
                        // the slice starts at position 5.
                        trace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                // Replaces any earlier status text, so the caller sees only this error message.
                loLdcommon.gcErrormessage = "Error on line ... " + ex.Message + Environment.NewLine + "Occuring in  " + MethodBase.GetCurrentMethod().Name + ":" + trace;
                // The log gets the method name, stack trace, message, firm filter and whatever SQL
                // had been built when the exception occurred. That SQL is null if the failure came
                // before assembly began.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", lcSQL);

                // A failure can happen before or after Fill, so the state is checked before
                // closing.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }

            finally
            {
                // Runs after every return above, including the early ones. It disposes the adapter
                // and the connection and sets both references on loLdcommon to null. A caller
                // reusing the same loLdcommon must assign a new, opened gcConn before the next
                // call. The null-conditional calls cover paths where these references are already
                // null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }

        }

    }
}
