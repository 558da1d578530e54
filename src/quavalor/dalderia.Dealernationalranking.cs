/*
 * Builds one large Oracle query for a date-range report, runs it on the caller's open connection,
 * and returns the rows as a DataTable. Every piece of SQL text comes from StringTable by numeric
 * key. The query has three sections. The first two each get a start/end date pair and a branch
 * list. The third gets a branch-and-dealer condition and zone, region, branch and firm filters.
 * All state is shared through the ldclasslibrary argument: the connection, the message in
 * gcErrormessage, the data adapter, and the branch arrays and filter flags. The caller must open
 * gcConn first, and the method closes it on every exit after that first check.
 */
using Business;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Resources;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using VB = Microsoft.VisualBasic.Strings;
using System.Text.RegularExpressions;

namespace quavalor
{
    public partial class dalderia : BllDisposable
    {
        #region REPORTS
        /// <summary>
        /// Each tnEntire* flag set to 0 applies the matching tc*filter text; any other value skips
        /// that filter. The product filter works differently: it is applied whenever
        /// tcProductfilter is non-empty. Before a filter text is appended, each "filter_cs" in it
        /// is replaced with a section-specific string. The method returns null when the connection
        /// is closed, when a 32-bit process runs on a 64-bit OS, when no rows come back, or when an
        /// exception is caught. In each case gcErrormessage holds the reason.
        /// </summary>
        public DataTable Dealernationalranking(ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter, int tnEntirebranch, string tcBranchfilter, int tnEntirefirm, string tcFirmFilter, int tnEntireExchange, string tcExchangefilter, int tnEntireBooktype, string tcBooktypefilter, string tcProductfilter)
        {
            // sql is declared outside the try so the catch block can pass whatever text was built
            // so far to the error log.
            string sql = string.Empty;
            DataTable dt = new DataTable();

            try
            {
                // These three strings stay empty unless the branch id starts with "H" and is not
                // "HO". When empty, they are appended to the query as nothing, so no branch
                // restriction is added at those points.
                string branchwhere_1 = string.Empty;
                string filterdate_1 = string.Empty;
                string filterdate_2 = string.Empty;

                // The connection is not opened here. If it is not already open, the method returns
                // at once and leaves the connection's state untouched, unlike the later exits.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // On a 64-bit OS, a 32-bit process is rejected with a message and the connection
                // is closed before returning null. On a 32-bit OS this check is skipped.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }


                // An empty gcBranchid makes Substring throw. That lands in the catch block, which
                // logs the error and returns null.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO")
                    {
                        // With gnSubho set to 1, the filters are built from the branch arrays.
                        // Otherwise the single gcBranchcode is used, as set further down.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 1;
                            // Both lists start with the same opening fragment. They differ only in
                            // the prefix placed before each entry (364370 versus 637286), so the
                            // first and second query sections get parallel lists over the same
                            // branches.
                            filterdate_1 = StringTable.ReadString(13103);
                            filterdate_2 = StringTable.ReadString(13103);
                            i = 0;
                            // Each entry is wrapped in its prefix and the closing fragment 375.
                            // For ["A","B",""] the result is: opening, A, separator 13149, B,
                            // closing 13158, then a break at the blank. If the array is empty the
                            // loop never runs, and only the opening fragment remains.
                            for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                filterdate_1 = filterdate_1 + StringTable.ReadString(364370) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                                filterdate_2 = filterdate_2 + StringTable.ReadString(637286) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);

                                // The code looks ahead one entry. A non-blank next entry gets the
                                // separator. A blank next entry ends the list early, so blank
                                // entries and anything after them are ignored.
                                if ((i + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                    {
                                        filterdate_1 = filterdate_1 + StringTable.ReadString(13149);
                                        filterdate_2 = filterdate_2 + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        filterdate_1 = filterdate_1 + StringTable.ReadString(13158);
                                        filterdate_2 = filterdate_2 + StringTable.ReadString(13158);
                                        // This break skips the rest of the array, so the closing
                                        // fragment is appended exactly once here rather than again
                                        // on a later pass.
                                        break;
                                    }
                                }
                                else
                                {
                                    // This is the last array entry, so the list is closed here
                                    // instead of being given a separator.
                                    filterdate_1 = filterdate_1 + StringTable.ReadString(13158);
                                    filterdate_2 = filterdate_2 + StringTable.ReadString(13158);
                                }
                            }

                            // Eight flags open this block, but the chain below tests only seven of
                            // them by name. The final else is therefore reached only when
                            // gnRelationshipfilter is the sole flag set among them. If none of the
                            // eight is set, branchwhere_1 stays empty.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1
                                            || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                i = 0;
                                branchwhere_1 = branchwhere_1 + StringTable.ReadString(13103);
                                i = 0;
                                // This loop walks gaSubbranchcode, not gaSubbranchho. Its
                                // separator and early-stop rules match the filterdate loop: it
                                // stops at the first blank entry, and it closes with 13158.
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    // Only one prefix is used per entry, in this priority order:
                                    // family, sub-family, dealer, current dealer, cross dealer,
                                    // team leader, introducer, then the fallback. For example, if
                                    // both gnDealerfilter and gnTeamleaderfilter are 1, only the
                                    // dealer prefix 13233 is used.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                    }
                                    else
                                    {
                                        if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                        }
                                        else
                                        {
                                            if (loLdcommon.gnDealerfilter == 1)
                                            {
                                                branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                            }
                                            else
                                            {
                                                if (loLdcommon.gnCurDealerfilter == 1)
                                                {
                                                    branchwhere_1 = branchwhere_1 + (StringTable.ReadString(525111) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                                }
                                                else if (loLdcommon.gnCrossdealerfilter == 1)
                                                {
                                                    // The cross-dealer case puts the same branch code in
                                                    // twice, joined by fragment 13323. It reuses the
                                                    // dealer prefix 13233 for the first half, so that
                                                    // entry matches on two conditions.
                                                    branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                                }
                                                else
                                                {
                                                    if (loLdcommon.gnTeamleaderfilter == 1)
                                                    {
                                                        branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                                    }
                                                    else
                                                    {
                                                        if (loLdcommon.gnIntroducerfilter == 1)
                                                        {
                                                            branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                                        }
                                                        else
                                                        {
                                                            // This fallback prefix is reached only through
                                                            // gnRelationshipfilter, given the outer condition
                                                            // above.
                                                            branchwhere_1 = branchwhere_1 + (StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // This is the same look-ahead as in the first loop. A blank
                                    // next code closes the list and stops; the last code closes it
                                    // without a separator.
                                    if ((i + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            branchwhere_1 = branchwhere_1 + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            branchwhere_1 = branchwhere_1 + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        branchwhere_1 = branchwhere_1 + StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without sub-branch mode, both lists hold just the one gcBranchcode,
                            // each with its own section prefix. branchwhere_1 stays empty on this
                            // path.
                            filterdate_1 = StringTable.ReadString(365055) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            filterdate_2 = StringTable.ReadString(637321) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }
                // The first query section starts here. The fragments must be appended in exactly
                // this order, because several keys repeat (for example 638069, 638203 and 638628)
                // to reuse the same text at different points.
                sql = StringTable.ReadString(637364);
                sql = sql + StringTable.ReadString(637407);
                sql = sql + StringTable.ReadString(637526);
                sql = sql + StringTable.ReadString(637649);
                sql = sql + StringTable.ReadString(637692);
                sql = sql + StringTable.ReadString(637848);
                sql = sql + StringTable.ReadString(172895);
                sql = sql + StringTable.ReadString(637957);
                sql = sql + StringTable.ReadString(637998);
                sql = sql + StringTable.ReadString(638069);
                sql = sql + StringTable.ReadString(638146);
                sql = sql + StringTable.ReadString(638203);
                sql = sql + StringTable.ReadString(638298);
                sql = sql + StringTable.ReadString(638371);
                sql = sql + StringTable.ReadString(638438);
                sql = sql + StringTable.ReadString(638547);
                sql = sql + StringTable.ReadString(638628);
                sql = sql + StringTable.ReadString(638766);
                sql = sql + StringTable.ReadString(638851);
                sql = sql + StringTable.ReadString(638069);
                sql = sql + StringTable.ReadString(638938);
                sql = sql + StringTable.ReadString(638203);
                sql = sql + StringTable.ReadString(638298);
                sql = sql + StringTable.ReadString(638371);
                sql = sql + StringTable.ReadString(638438);
                sql = sql + StringTable.ReadString(638547);
                sql = sql + StringTable.ReadString(638628);
                sql = sql + StringTable.ReadString(638766);
                sql = sql + StringTable.ReadString(638995);
                sql = sql + StringTable.ReadString(639082);
                sql = sql + StringTable.ReadString(390121);
                sql = sql + StringTable.ReadString(372602);
                sql = sql + StringTable.ReadString(639127);
                sql = sql + StringTable.ReadString(639291);
                sql = sql + StringTable.ReadString(639463);
                sql = sql + StringTable.ReadString(639572);
                sql = sql + StringTable.ReadString(639742);
                sql = sql + StringTable.ReadString(639906);
                sql = sql + StringTable.ReadString(640078);
                sql = sql + StringTable.ReadString(640187);
                sql = sql + StringTable.ReadString(219611);
                sql = sql + StringTable.ReadString(228721);
                sql = sql + StringTable.ReadString(260609);
                sql = sql + StringTable.ReadString(639127);
                sql = sql + StringTable.ReadString(640357);
                sql = sql + StringTable.ReadString(639463);
                sql = sql + StringTable.ReadString(640519);
                sql = sql + StringTable.ReadString(639742);
                sql = sql + StringTable.ReadString(640679);
                sql = sql + StringTable.ReadString(640078);
                sql = sql + StringTable.ReadString(640841);
                sql = sql + StringTable.ReadString(219611);
                sql = sql + StringTable.ReadString(641001);
                sql = sql + StringTable.ReadString(641122);
                sql = sql + StringTable.ReadString(641171);
                sql = sql + StringTable.ReadString(641240);
                sql = sql + StringTable.ReadString(641370);

                // Dates are formatted with an explicit dd/MM/yyyy pattern, so day 5 of month 3
                // always renders as "05/03" followed by a four-digit year. The fragments on each
                // side of the date supply whatever surrounds it in the query.
                sql = sql + StringTable.ReadString(641491) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                // filterdate_1 follows directly after the end date, so any branch list for the
                // first section sits right after the date range.
                sql = sql + StringTable.ReadString(641570) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816) + filterdate_1;

                // The firm, exchange and book-type filters are added only when their tnEntire flag
                // is 0. Because tcFirmFilter.Replace runs only inside this branch, a null filter
                // text causes an exception only when that filter is requested.
                if (tnEntirefirm == 0)
                {
                    // The "filter_cs" placeholder is replaced with a fragment specific to this
                    // section. That lets one caller-supplied filter text be reused in all three
                    // sections.
                    sql = sql + StringTable.ReadString(641649) + tcFirmFilter.Replace("filter_cs", StringTable.ReadString(641698)) + StringTable.ReadString(31026);
                }
                if (tnEntireExchange == 0)
                {
                    sql = sql + StringTable.ReadString(641745) + tcExchangefilter.Replace("filter_cs", StringTable.ReadString(641790)) + StringTable.ReadString(31026);
                }
                if (tnEntireBooktype == 0)
                {
                    sql = sql + StringTable.ReadString(641833) + tcBooktypefilter.Replace("filter_cs", StringTable.ReadString(641874)) + StringTable.ReadString(31026);
                }
                // A null or empty product filter adds nothing. This one closes with fragment 5720
                // rather than 31026.
                if (!string.IsNullOrEmpty(tcProductfilter))
                {
                    sql = sql + StringTable.ReadString(395646) + tcProductfilter.Replace("filter_cs", StringTable.ReadString(395697)) + StringTable.ReadString(5720);
                }

                // The first section's remaining text follows. From here the text runs on into the
                // second section, whose date pair appears below.
                sql = sql + StringTable.ReadString(641913);
                sql = sql + StringTable.ReadString(641980);
                sql = sql + StringTable.ReadString(642047);
                sql = sql + StringTable.ReadString(642114);
                sql = sql + StringTable.ReadString(642181);
                sql = sql + StringTable.ReadString(642248);
                sql = sql + StringTable.ReadString(642321);
                sql = sql + StringTable.ReadString(642408);
                sql = sql + StringTable.ReadString(642481);
                sql = sql + StringTable.ReadString(642548);
                sql = sql + StringTable.ReadString(642613);
                sql = sql + StringTable.ReadString(642674);
                sql = sql + StringTable.ReadString(642705);
                sql = sql + StringTable.ReadString(642828);
                sql = sql + StringTable.ReadString(637649);
                sql = sql + StringTable.ReadString(642947);
                sql = sql + StringTable.ReadString(643109);
                sql = sql + StringTable.ReadString(643206);
                sql = sql + StringTable.ReadString(643374);
                sql = sql + StringTable.ReadString(643520);
                sql = sql + StringTable.ReadString(643374);
                sql = sql + StringTable.ReadString(643688);
                sql = sql + StringTable.ReadString(643795);
                sql = sql + StringTable.ReadString(643979);
                sql = sql + StringTable.ReadString(228721);
                sql = sql + StringTable.ReadString(449939);
                sql = sql + StringTable.ReadString(644084);
                sql = sql + StringTable.ReadString(644159);
                sql = sql + StringTable.ReadString(638146);
                sql = sql + StringTable.ReadString(141491);
                sql = sql + StringTable.ReadString(644240);
                sql = sql + StringTable.ReadString(644416);
                sql = sql + StringTable.ReadString(644529);
                sql = sql + StringTable.ReadString(644713);
                sql = sql + StringTable.ReadString(644875);
                sql = sql + StringTable.ReadString(644713);
                sql = sql + StringTable.ReadString(645059);
                sql = sql + StringTable.ReadString(645182);
                sql = sql + StringTable.ReadString(645382);
                sql = sql + StringTable.ReadString(142084);
                sql = sql + StringTable.ReadString(378439);
                sql = sql + StringTable.ReadString(645503);
                sql = sql + StringTable.ReadString(645564);
                sql = sql + StringTable.ReadString(644159);
                sql = sql + StringTable.ReadString(638938);
                sql = sql + StringTable.ReadString(141491);
                sql = sql + StringTable.ReadString(644240);
                sql = sql + StringTable.ReadString(645661);
                sql = sql + StringTable.ReadString(645772);
                sql = sql + StringTable.ReadString(645948);
                sql = sql + StringTable.ReadString(646102);
                sql = sql + StringTable.ReadString(645948);
                sql = sql + StringTable.ReadString(646278);
                sql = sql + StringTable.ReadString(646393);
                sql = sql + StringTable.ReadString(646585);
                sql = sql + StringTable.ReadString(142084);
                sql = sql + StringTable.ReadString(378439);
                sql = sql + StringTable.ReadString(645503);
                sql = sql + StringTable.ReadString(638995);
                sql = sql + StringTable.ReadString(639082);
                sql = sql + StringTable.ReadString(646698);
                sql = sql + StringTable.ReadString(227504);
                sql = sql + StringTable.ReadString(646813);
                sql = sql + StringTable.ReadString(646997);
                sql = sql + StringTable.ReadString(317083);
                sql = sql + StringTable.ReadString(646813);
                sql = sql + StringTable.ReadString(647181);
                sql = sql + StringTable.ReadString(317419);
                sql = sql + StringTable.ReadString(647306);
                sql = sql + StringTable.ReadString(646997);
                sql = sql + StringTable.ReadString(317083);
                sql = sql + StringTable.ReadString(647306);
                sql = sql + StringTable.ReadString(647181);
                sql = sql + StringTable.ReadString(317419);
                sql = sql + StringTable.ReadString(143497);
                sql = sql + StringTable.ReadString(191669);
                sql = sql + StringTable.ReadString(647490);
                sql = sql + StringTable.ReadString(647573);
                sql = sql + StringTable.ReadString(647733);
                sql = sql + StringTable.ReadString(76903);
                sql = sql + StringTable.ReadString(193803);
                sql = sql + StringTable.ReadString(647881);
                sql = sql + StringTable.ReadString(228721);
                sql = sql + StringTable.ReadString(227504);
                sql = sql + StringTable.ReadString(646813);
                sql = sql + StringTable.ReadString(646997);
                sql = sql + StringTable.ReadString(647972);
                sql = sql + StringTable.ReadString(646813);
                sql = sql + StringTable.ReadString(647181);
                sql = sql + StringTable.ReadString(648218);
                sql = sql + StringTable.ReadString(647306);
                sql = sql + StringTable.ReadString(646997);
                sql = sql + StringTable.ReadString(648462);
                sql = sql + StringTable.ReadString(647306);
                sql = sql + StringTable.ReadString(647181);
                sql = sql + StringTable.ReadString(648710);
                sql = sql + StringTable.ReadString(143497);
                sql = sql + StringTable.ReadString(191669);
                sql = sql + StringTable.ReadString(648954);
                sql = sql + StringTable.ReadString(649035);
                sql = sql + StringTable.ReadString(649189);
                sql = sql + StringTable.ReadString(77196);
                sql = sql + StringTable.ReadString(188894);
                sql = sql + StringTable.ReadString(649323);
                sql = sql + StringTable.ReadString(649404);
                sql = sql + StringTable.ReadString(649477);
                sql = sql + StringTable.ReadString(649534);
                sql = sql + StringTable.ReadString(649605);
                sql = sql + StringTable.ReadString(649712);
                sql = sql + StringTable.ReadString(649803);
                sql = sql + StringTable.ReadString(649868);
                sql = sql + StringTable.ReadString(649998);

                // This date pair mirrors the first one but uses different fragment keys. It is
                // followed by filterdate_2 rather than filterdate_1, so the second section gets
                // the parallel branch list.
                sql = sql + StringTable.ReadString(650119) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                sql = sql + StringTable.ReadString(650202) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816) + filterdate_2;

                // These are the same firm, exchange, book-type and product filters as in the first
                // section, with the placeholder replaced by strings specific to the second
                // section.
                if (tnEntirefirm == 0)
                {
                    sql = sql + StringTable.ReadString(650285) + tcFirmFilter.Replace("filter_cs", StringTable.ReadString(650338)) + StringTable.ReadString(31026);
                }
                if (tnEntireExchange == 0)
                {
                    sql = sql + StringTable.ReadString(650389) + tcExchangefilter.Replace("filter_cs", StringTable.ReadString(650438)) + StringTable.ReadString(31026);
                }
                if (tnEntireBooktype == 0)
                {
                    sql = sql + StringTable.ReadString(650485) + tcBooktypefilter.Replace("filter_cs", StringTable.ReadString(650530)) + StringTable.ReadString(31026);
                }
                if (!string.IsNullOrEmpty(tcProductfilter))
                {
                    sql = sql + StringTable.ReadString(650573) + tcProductfilter.Replace("filter_cs", StringTable.ReadString(650628)) + StringTable.ReadString(5720);
                }

                sql = sql + StringTable.ReadString(650679);
                sql = sql + StringTable.ReadString(650750);
                sql = sql + StringTable.ReadString(650821);
                sql = sql + StringTable.ReadString(650898);
                sql = sql + StringTable.ReadString(650975);
                sql = sql + StringTable.ReadString(651066);
                sql = sql + StringTable.ReadString(651135);
                sql = sql + StringTable.ReadString(651166);
                sql = sql + StringTable.ReadString(651293);
                sql = sql + StringTable.ReadString(651396);
                sql = sql + StringTable.ReadString(651495);
                sql = sql + StringTable.ReadString(651590);
                sql = sql + StringTable.ReadString(651693);
                sql = sql + StringTable.ReadString(651790);
                sql = sql + StringTable.ReadString(651903);
                sql = sql + StringTable.ReadString(651942);
                sql = sql + StringTable.ReadString(651991);
                sql = sql + StringTable.ReadString(652084);
                sql = sql + StringTable.ReadString(652185);
                sql = sql + StringTable.ReadString(652246);
                sql = sql + StringTable.ReadString(652343);
                sql = sql + StringTable.ReadString(652428);
                sql = sql + StringTable.ReadString(652529);
                sql = sql + StringTable.ReadString(652596);
                sql = sql + StringTable.ReadString(652703);
                sql = sql + StringTable.ReadString(652824);
                sql = sql + StringTable.ReadString(652889);
                sql = sql + StringTable.ReadString(653012);
                sql = sql + StringTable.ReadString(653154);
                // branchwhere_1 is appended here, in the third section, and nowhere else. It is
                // empty unless sub-branch mode and one of the eight filter flags are both active.
                sql = sql + StringTable.ReadString(653221) + branchwhere_1;

                // The third section takes firm, branch, zone and region filters. Branch, zone and
                // region appear only here, while exchange, book type and product appear only in
                // the first two sections.
                if (tnEntirefirm == 0)
                {
                    sql = sql + StringTable.ReadString(653304) + tcFirmFilter.Replace("filter_cs", StringTable.ReadString(653355)) + StringTable.ReadString(31026);
                }
                // The branch filter uses the shared fragment 30939 as its lead-in. Like the
                // others, it closes with 31026.
                if (tnEntirebranch == 0)
                {
                    sql = sql + StringTable.ReadString(30939) + tcBranchfilter.Replace("filter_cs", StringTable.ReadString(653404)) + StringTable.ReadString(31026);
                }
                if (tnEntireZone == 0)
                {
                    sql = sql + StringTable.ReadString(653445) + tcZonefilter.Replace("filter_cs", StringTable.ReadString(653508)) + StringTable.ReadString(31026);
                }
                if (tnEntireregion == 0)
                {
                    sql = sql + StringTable.ReadString(653567) + tcRegionfilter.Replace("filter_cs", StringTable.ReadString(653630)) + StringTable.ReadString(31026);
                }
                // These trailing fragments end the statement. They must come after all the
                // optional filters above so the filters fall inside the third section.
                sql = sql + StringTable.ReadString(653691);
                sql = sql + StringTable.ReadString(653756);
                sql = sql + StringTable.ReadString(653851);
                sql = sql + StringTable.ReadString(653956);
                sql = sql + StringTable.ReadString(654061);
                sql = sql + StringTable.ReadString(654166);
                sql = sql + StringTable.ReadString(654271);
                sql = sql + StringTable.ReadString(654376);
                sql = sql + StringTable.ReadString(654479);
                sql = sql + StringTable.ReadString(654586);
                sql = sql + StringTable.ReadString(654697);
                sql = sql + StringTable.ReadString(654808);
                sql = sql + StringTable.ReadString(654980);
                sql = sql + StringTable.ReadString(655150);
                sql = sql + StringTable.ReadString(655245);
                sql = sql + StringTable.ReadString(655338);
                sql = sql + StringTable.ReadString(655383);
                sql = sql + StringTable.ReadString(655432);
                sql = sql + StringTable.ReadString(655541);
                sql = sql + StringTable.ReadString(655622);

                // The adapter is stored on loLdcommon, replacing any earlier one. It runs the full
                // text on the caller's connection, which the opening check has already confirmed
                // is open.
                loLdcommon.moDataadapter = new OracleDataAdapter(sql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dt);



                // An empty result is reported as null with a message, not as an empty table.
                // Callers therefore see the same null as for a failure, and only gcErrormessage
                // tells the two apart.
                if (dt.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(655719);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // On success, gcErrormessage is still written: it holds a fixed prefix followed by
                // the row count. For 42 rows, it ends in "42".
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + dt.Rows.Count;

                // The connection is closed before the table is returned, so a caller making
                // another call must reopen it first.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return dt;
            }
            catch (Exception ex)
            {
                // The line number stays 0 unless the stack trace contains " at line " followed by
                // a digit, at a position after the start of the text.
                int lnStackLineno = 0;
                if (Regex.IsMatch(ex.StackTrace, @"(\D| )( at line \d)"))
                {
                    if (Regex.Match(ex.StackTrace, @"(\D| )( at line \d)").Index > 0)
                    {
                        lnStackLineno = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(" at line ", 0) + 6));
                    }
                }
                // The message combines a fixed prefix, the exception text, a line break, the
                // method name from reflection and the extracted number. It is written to
                // gcErrormessage before logging so the log records the same text.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodInfo.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnStackLineno;
                // The log gets the method name, the stack trace, the message, the firm number, an
                // empty string and the SQL built up to the failure point. That may be only part of
                // the query if the exception came from string building.
                loLdcommon.WriteToErrorLog(MethodInfo.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, String.Empty, sql);
                // The connection is closed on the failure path too, so every exit after the
                // opening state check leaves it closed.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Exceptions are not rethrown. The caller sees only null, with details in
                // gcErrormessage and the error log.
                return null;
            }
        }
        #endregion
    }

}
