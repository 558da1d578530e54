/*
 * Builds one of two SQL query texts, runs it through an OracleDataAdapter on the caller's open
 * connection and returns the rows as a DataTable, or returns null with the reason in
 * loLdcommon.gcErrormessage. The method first checks the process bitness and the connection state.
 * It then turns loLdcommon's branch settings into client, trading-branch and group filter
 * fragments, and assembles the query from StringTable fragments chosen by tnBounceContract.
 * loLdcommon is the shared state throughout: it supplies the connection, firm, year and branch
 * arrays, and it receives the adapter, the status message and the disposed connection. The finally
 * block disposes the connection and sets gcConn to null on every return, so each call needs a
 * freshly opened connection.
 */
using Business;

using LdAddon;
using Ldcommon;
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Resources;
namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {

        /// <summary>
        /// Returns a filled table on success and null on any handled failure. Before calling,
        /// loLdcommon.gcConn must be non-null and already open, and gcBranchid must be non-empty.
        /// An empty gcBranchid makes the Substring check throw, which the catch turns into a null
        /// result.
        /// </summary>
        public System.Data.DataTable CommodityOutsourcestaticwithnewformat(System.DateTime tdTransactiondate, System.DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcImportClientList, LdAddon.ldclasslibrary loLdAddon, int tnBounceContract)
        {
            // Declared outside the try so that the catch can hand whatever SQL text was built so
            // far to WriteToErrorLog.
            string lcSqlcomm = string.Empty;
            try
            {
                // Only a 32-bit process on a 64-bit OS is refused here, with message 205. On a
                // 32-bit OS the inner check is skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }
                // The connection is never opened here, so a closed connection is an error. Even on
                // this early return the finally block still disposes gcConn and sets it to null.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // All three filters start empty. They stay empty when gcBranchid does not begin
                // with "*" or equals "*BO*ALL BRANCHES", and the query then carries no branch or
                // group restriction.
                string lcTradingBranchFilter = string.Empty;
                string lcGroupFilter = string.Empty;
                string lcClientBranchFilter = string.Empty;
                //'Add sub Branch Filter
                if ((loLdcommon.gcBranchid.Substring(0, 1) == "*"))
                {

                    // Reached only when gcBranchid starts with "*". The exact value "*BO*ALL
                    // BRANCHES" skips all filtering.
                    if (loLdcommon.gcBranchid != "*BO*ALL BRANCHES")
                    {
                        // With gnSubho set to 1, the filters become OR-lists built from the
                        // sub-branch arrays. Any other value falls through to the single
                        // three-character prefix match below.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnIndex = 0;

                            // 1=2 is false in SQL, so the parenthesised group admits a row only
                            // through the clauses appended after it. An empty list therefore
                            // matches nothing.
                            lcClientBranchFilter = "AND (1=2";

                            lcTradingBranchFilter = "AND (1=2";
                            // Each element adds one clause to both filters. For ["A","B"], index 0
                            // adds A and then " OR ", index 1 adds B, and the loop ends with
                            // lnIndex at 2, equal to Length, so the closing parenthesis is added
                            // below.
                            for (lnIndex = 0; (lnIndex <= (loLdcommon.gaSubbranchho.Length - 1)); lnIndex++)
                            {
                                lcClientBranchFilter = lcClientBranchFilter + StringTable.ReadString(637286) + EscapeSqlText(loLdcommon.gaSubbranchho[lnIndex]) + "')";

                                lcTradingBranchFilter = lcTradingBranchFilter + StringTable.ReadString(13116) + EscapeSqlText(loLdcommon.gaSubbranchho[lnIndex]) + "')";

                                // A blank element acts as an end marker. For ["A","B",""], index 1
                                // sees the blank at index 2, closes both groups and breaks with
                                // lnIndex at 1. Elements after the first blank are never read.
                                if ((lnIndex + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                {
                                    if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != "")
                                    {
                                        lcClientBranchFilter = lcClientBranchFilter + " OR ";

                                        lcTradingBranchFilter = lcTradingBranchFilter + " OR ";
                                    }
                                    else
                                    {
                                        lcClientBranchFilter = lcClientBranchFilter + ")";

                                        lcTradingBranchFilter = lcTradingBranchFilter + ")";
                                        break;
                                    }
                                }
                            }
                            // lnIndex equals Length only when the loop ran out without breaking.
                            // That includes an empty array, which yields "AND (1=2)". After a
                            // break the parenthesis has already been closed, so adding it here
                            // would unbalance the SQL.
                            if (lnIndex == loLdcommon.gaSubbranchho.Length)
                            {
                                lcClientBranchFilter = lcClientBranchFilter + ")";

                                lcTradingBranchFilter = lcTradingBranchFilter + ")";
                            }


                            // The group filter is built only when at least one of the eight flags
                            // is 1, and only within the gnSubho branch. Otherwise lcGroupFilter
                            // stays empty.
                            if ((loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1))
                            {

                                lnIndex = 0;
                                lcGroupFilter = lcGroupFilter + " AND (1=2";
                                // Walks gaSubbranchcode with the same termination rules as the
                                // branch loop: a blank element closes the group and stops it, and
                                // a full pass closes it afterwards.
                                for (lnIndex = 0; (lnIndex <= (loLdcommon.gaSubbranchcode.Length - 1)); lnIndex++)
                                {
                                    // When several flags are set, only the first in this order
                                    // decides the clause: family, sub-family, dealer, current
                                    // dealer, cross dealer, team leader, introducer. This order
                                    // differs from the order in the enclosing condition.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13161) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13194) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13233) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13274) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // The cross-dealer clause places the same escaped code
                                        // twice inside one clause. It starts with fragment 13233,
                                        // the same fragment the dealer case uses, and adds
                                        // fragment 13323 before the second copy.
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13233) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + StringTable.ReadString(13323) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13380) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13423) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }
                                    else
                                    {
                                        // The enclosing condition guarantees that some flag is 1,
                                        // so this branch runs only when gnRelationshipfilter is
                                        // the one set.
                                        lcGroupFilter = lcGroupFilter + StringTable.ReadString(13474) + EscapeSqlText(loLdcommon.gaSubbranchcode[lnIndex]) + "')";
                                    }

                                    if ((lnIndex + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnIndex + 1].Trim() != "")
                                        {
                                            lcGroupFilter = lcGroupFilter + " OR ";
                                        }
                                        else
                                        {
                                            lcGroupFilter = lcGroupFilter + ")";
                                            break;
                                        }
                                    }
                                }
                                // Closes the group only after an unbroken pass, for the same
                                // reason as the branch filters.
                                if (lnIndex == loLdcommon.gaSubbranchcode.Length)
                                {
                                    lcGroupFilter = lcGroupFilter + ")";
                                }
                            }
                        }
                        else
                        {
                            // Without gnSubho, the first three characters of each branch column
                            // are compared with gcBranchcode. No OR-list is built and
                            // lcGroupFilter stays empty.
                            lcClientBranchFilter = "AND (SUBSTR(client_brok_details.BRANCH_CD,1,3) = '" + EscapeSqlText(loLdcommon.gcBranchcode) + "')";

                            lcTradingBranchFilter = "AND (SUBSTR(gltrading.BRANCHCD,1,3) = '" + EscapeSqlText(loLdcommon.gcBranchcode) + "')";
                        }
                    }
                }

                DataTable dtOut = new System.Data.DataTable();

                // Zero selects the first query and any other value selects the second. Only the
                // first query inserts the client, group and trading-branch filters. Only the
                // second inserts gcFinancialyear.
                if (tnBounceContract.Equals(0))
                {
                    // The appends run in SQL text order, and no separators are added between
                    // fragments, so each fragment must carry its own spacing. Several fragment ids
                    // recur within and across both queries, so editing one entry in the string
                    // table changes every place that uses it.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833116);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833155);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833250);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833345);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833396);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(816642);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29159);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833517);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833584);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833675);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(319933);
                    // The firm number goes through EscapeSqlText so that an apostrophe in it
                    // cannot end the SQL literal early. The same treatment applies wherever it is
                    // inserted.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833784) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    // The date is formatted with the pattern held in string 435, using the current
                    // culture. Every date insertion in both queries uses that same pattern.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833869) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    // The client filter is inserted here and again at the repeated block further
                    // down. The fragments from 833250 through 833784 appear twice, so a change to
                    // the filter affects both places.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834001) + lcClientBranchFilter;
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(693776);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834092);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834157);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834230);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834269);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833250);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834358);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833396);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(816642);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29159);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833517);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833584);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833675);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(319933);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833784) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(833869) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    // Second insertion of the client branch filter, in the repeated block. An
                    // empty filter leaves the fragment text unchanged.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834415) + lcClientBranchFilter;
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(700508);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834092);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834508);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834579);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834672);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834818);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834909);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835014);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835166);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835261);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835415);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835569);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835723);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835826);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835941);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836050);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(162521);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(161860);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(161903);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836236);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836307);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836528);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836599);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836785);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836858);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837036);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837109);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837146);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837376);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837419);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837466);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837523);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837582);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837641);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837706);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837783);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837862);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837915);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838004);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838121);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838238);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838315) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838402);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838572);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838641) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    // The group filter and then the trading-branch filter follow this fragment
                    // directly. When no branch filtering applies, both are empty strings and the
                    // query runs for all branches of the firm.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838724) + lcGroupFilter + lcTradingBranchFilter;
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838890);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838953) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839036);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(831929);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839153);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839305);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(11845);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839451);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839568);
                }

                else
                {
                    // This query is restricted by firm number, financial year and transaction
                    // date, but none of the branch or group filters computed above are added to
                    // it.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839625);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839662);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839812);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839942);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(839993);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840143);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(168315);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(168366);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840198);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(326273);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840285);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827103);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(326746);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(172944);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840429);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840506);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827882) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    // The financial year is escaped in the same way as the firm number and is
                    // inserted three times in this query.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827989) + EscapeSqlText(loLdcommon.gcFinancialyear) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840652);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(828102) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840771);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840880);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840921);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841044);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841159);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841196);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841348);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(367913);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841480);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827103);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(326746);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(172944);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840198);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(326273);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840285);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827103);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(326746);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(172944);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840429);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840506);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827882) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827989) + EscapeSqlText(loLdcommon.gcFinancialyear) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841632);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841747) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(840771);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(700508);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841881);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842077);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(826746);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(841348);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(826902);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827235);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827103);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(104945);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(172944);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842130);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827738);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827882) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(827989) + EscapeSqlText(loLdcommon.gcFinancialyear) + "')";
                    // This date insertion closes with fragment 365394 instead of the 833966 used
                    // elsewhere, so the two are not interchangeable.
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(828102) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(828238);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(700508);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842203);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842324);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834579);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842425);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(834818);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842633);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842732);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835166);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(842950);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843069);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843188);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835723);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835826);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(835941);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843307);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843489);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843554);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843728);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843799);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836785);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(704476);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(843983);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(257816);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(29643);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844159);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837109);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844232);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(836483);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837376);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837419);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844424);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844487);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844552);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837641);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(837706);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844617);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844730);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844789);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838004);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838121);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(844880);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845018);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845214);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845404);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(838315) + EscapeSqlText(loLdcommon.gcFirmnumber) + "')";
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845489);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845586);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845762);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845845);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(845972);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(846095);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(846164);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(846287);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(846404);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(846523);
                    lcSqlcomm = lcSqlcomm + StringTable.ReadString(846673);
                }
                // The adapter is stored on loLdcommon.moDataadapter rather than in a local, so the
                // finally block can dispose it even when Fill throws.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcomm, loLdcommon.gcConn);
                // The connection is already open, so Fill leaves it open. It adds the result rows
                // to dtOut, and its return value counts those rows.
                int lnRecords = loLdcommon.moDataadapter.Fill(dtOut);
                // The table name is set after the fill and stays with dtOut.
                dtOut.TableName = "CommOutstaticHeader";
                // A status message is written on success as well, ending in the row count, so
                // callers reading gcErrormessage see this text and not an error.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + dtOut.Rows.Count.ToString();
                // Closes the connection before returning. The finally block then disposes it and
                // clears the reference.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                lcSqlcomm = null;
                // The returned table is a new one built from the default view. No row filter or
                // sort is set on that view, so it holds the same rows in the same order as dtOut.
                return dtOut.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // Stays 0 when the stack trace carries no line information.
                int lnErrorLine = 0;
                // Takes the first ":line N" in the stack trace, which belongs to the innermost
                // frame that has line data. That frame can be a method called from here rather
                // than this method.
                if (Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    // A match at position 0 is ignored and leaves lnErrorLine at 0.
                    if (Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    {
                        lnErrorLine = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + ":line" + lnErrorLine.ToString();
                // The SQL text passed to the log is whatever had been concatenated when the
                // exception occurred. It can be empty or only partly built.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSqlcomm);
                // Closes the connection before the null return. The finally block then disposes
                // it.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // This block runs after every return in the try and the catch. Afterwards both
                // moDataadapter and gcConn are null, so a later call on the same loLdcommon needs
                // a new connection assigned and opened first.
                if (loLdcommon.moDataadapter != null)
                    loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside a single-quoted SQL literal: O'Neil
        /// becomes O''Neil. A null input returns null, and string concatenation treats null as
        /// empty text, so a null value produces an empty literal.
        /// </summary>
        private static string EscapeSqlText(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }

}
