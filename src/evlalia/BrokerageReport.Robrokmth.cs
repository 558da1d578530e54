/*
 * Builds a large Oracle SELECT statement by joining numbered StringTable pieces. It inserts
 * tilde-list filters for firm, branch and product, the formatted date range three times, and
 * branch conditions taken from the session settings on the Ldcommon.ldclasslibrary object. Four
 * similar blocks read gcBranchid, gnSubho, gaSubbranchho, gaSubbranchcode, gcBranchcode and the
 * filter flags, and each writes its own condition string for a different spot in the statement.
 * The statement fills a DataTable through an adapter stored on that object. The finally block
 * disposes and clears both the adapter and the connection.
 */
using Business;
using System;
using System.Data;
using System.Diagnostics;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Reflection;
using Resources;

namespace evlalia
{
    public partial class BrokerageReport:BllDisposable
    {
        /// <summary>
        /// Returns the filled table, or null on a closed connection, on a 32-bit process under a
        /// 64-bit OS, or on any exception, with gcErrormessage saying why. An empty or
        /// whitespace-only filter list adds no condition. A tnInclstkprice of 1 picks one six-piece
        /// block and any other value picks the other.
        /// </summary>
        public DataTable Robrokmth(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter, string tcProductFilter, Ldcommon.ldclasslibrary loLdcommon, int tnInclstkprice)
        {
            // Declared before the try so the catch block can log whatever part of the statement
            // had been built when the exception occurred.
            string lcsqlstatement = null;
            try
            {               
                // The error text comes from string-table entry 1. Returning here still runs
                // finally, which disposes the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // On a 64-bit OS a 32-bit process is refused with entry 205, and the connection is
                // closed before returning.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (!(System.Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Filled only once the whole statement exists; any earlier failure returns null
                // instead.
                DataTable loDataTable = new DataTable();

                // Each filter has several variants that differ in their prefix and joining
                // strings, so the same list can be applied at different places in the statement.
                // Variants whose argument is blank stay empty and add nothing.
                string lcFirmfilter="";
                string lcStkfirmfilter = "";
                string lcSeznfirmfilter = "";
                string lcBranchfilter = "";
                string lcStkbranchfilter = "";
                string lcSeznbranchfilter = "";
                string lcItemfirmfilter = "";
                string lcProductfilter = "";
                string lcStkproductfilter = "";
                string lcSeznproductfilter = "";

                if (!(tcFirmfilter.Trim() == string.Empty))
                {
                    // Single quotes are doubled before EscapeFilterList sees the list, so O'K
                    // becomes O''K. The parameter itself is overwritten, and this new value is the
                    // one the catch block logs.
                    tcFirmfilter = tcFirmfilter.Replace("'", "''");
                    // Each firm variant calls EscapeFilterList again, replaces the separator read
                    // from entry 30982 with its own joining entry, and closes with entry 31026.
                    lcFirmfilter = StringTable.ReadString(641649) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(641698)) + StringTable.ReadString(31026);
                    lcStkfirmfilter = StringTable.ReadString(769342) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769395)) + StringTable.ReadString(31026);
                    lcSeznfirmfilter = StringTable.ReadString(769446) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769509)) + StringTable.ReadString(31026);
                    lcItemfirmfilter = StringTable.ReadString(653304) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(653355)) + StringTable.ReadString(31026);
                }

                // The branch variants follow the same pattern, each with its own prefix and
                // joining entry.
                if (!(tcBranchFilter.Trim() == string.Empty))
                {
                    tcBranchFilter = tcBranchFilter.Replace("'", "''");
                    lcBranchfilter = StringTable.ReadString(769726) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769767)) + StringTable.ReadString(31026);
                    lcStkbranchfilter = StringTable.ReadString(769806) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769851)) + StringTable.ReadString(31026);
                    lcSeznbranchfilter = StringTable.ReadString(769894) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769957)) + StringTable.ReadString(31026);
                }

                if (!(tcProductFilter.Trim() == string.Empty))
                {
                    tcProductFilter = tcProductFilter.Replace("'", "''");
                    // The product variants close with entry 5720 instead of 31026.
                    lcProductfilter = StringTable.ReadString(395646) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(395697)) + StringTable.ReadString(5720);
                    lcStkproductfilter = StringTable.ReadString(650573) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1437552)) + StringTable.ReadString(5720);
                    lcSeznproductfilter = StringTable.ReadString(1437603) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1437668)) + StringTable.ReadString(5720);
                }

                // The statement starts empty, and eighteen fixed pieces are appended before any
                // branch condition is worked out.
                lcsqlstatement = "";
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1437729);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1437810);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1437891);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438023);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438146);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438292);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438411);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438514);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438629);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1438803);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439027);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439144);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439253);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439380);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439507);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439651);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439778);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439916);
                // m_str receives the first branch condition and stays empty unless every check in
                // the next block passes.
                string m_str="";
                string n_str = string.Empty;
                // loop1str, loop2str and loop3str hold the branch condition for three later spots
                // in the statement.
                string loop1str, loop2str,loop3str;
                // A condition is built only when gcBranchid is set, its first character equals
                // entry 13089, and it differs from entry 13092. An empty gcBranchid throws at
                // Substring and ends in the catch block.
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                    {
                        if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                        {
                            // With gnSubho equal to 1 the condition covers the entries of
                            // gaSubbranchho; with any other value it covers only gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {
                                int loop = 1;
                                m_str = StringTable.ReadString(13103);
                                // The text opens with entry 13103, and each element is wrapped in
                                // prefix 364370 and entry 375. For elements A, B and a blank
                                // third, the result is opener, A, joiner 13149, B, closer 13158,
                                // and the loop stops before the blank. An empty array leaves only
                                // the opener.
                                for (loop = 0; loop <= loLdcommon.gaSubbranchho.Length - 1; loop++)
                                {
                                    m_str = m_str + StringTable.ReadString(364370) + loLdcommon.gaSubbranchho[loop] + StringTable.ReadString(375);
                                    // Looks one element ahead so the joiner goes only between two
                                    // non-blank entries.
                                    if (loop + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[loop + 1].Trim() != string.Empty)
                                        {
                                            m_str = m_str + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            m_str = m_str + StringTable.ReadString(13158);
                                            // A blank next entry ends the list, so anything after
                                            // the first blank entry is ignored.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // The last array element gets the closer without a
                                        // look-ahead.
                                        m_str = m_str + StringTable.ReadString(13158);
                                    }                                        
                                }

                                // n_str is built only when at least one of the seven flags equals
                                // 1. The flag chosen inside the loop decides the prefix for every
                                // element.
                                if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1))
                                {
                                    loop = 0;
                                    n_str = n_str + StringTable.ReadString(13103);
                                    loop = 0;
                                    // Flags are tested in the order gnFamilyfilter,
                                    // gnSubFamilyfilter, gnDealerfilter, gnCurDealerfilter,
                                    // gnTeamleaderfilter, gnIntroducerfilter. With both
                                    // gnDealerfilter and gnCurDealerfilter at 1, prefix 13233 is
                                    // used for all elements.
                                    for (loop = 0; loop <= loLdcommon.gaSubbranchcode.Length - 1; loop++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else
                                        {
                                            // Reached when gnRelationshipfilter is the only one of
                                            // the seven flags equal to 1, since the outer test
                                            // ensures at least one flag is set.
                                            n_str = n_str + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        // Uses the same look-ahead and early stop as the
                                        // gaSubbranchho loop, applied to gaSubbranchcode.
                                        if (loop + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[loop + 1].Trim() != string.Empty)
                                            {
                                                n_str = n_str + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                n_str = n_str + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A single branch condition made of prefix 365055, gcBranchcode
                                // and entry 375.
                                m_str = StringTable.ReadString(365055) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }
                        }
                    }
                }

                // The statement resumes with twelve fixed pieces before the first date range.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1439933);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(763084);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(588259);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440014);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440152);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(588561);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(779610);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440247);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440318);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440423);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440639);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(623907);
                // First use of the date range. Both dates use format entry 435, and the firm
                // filter follows the end date.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(796286) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440692) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816) + lcFirmfilter + StringTable.ReadString(5646);
                // The branch and product filters are joined with nothing between them, because
                // each variant begins with its own prefix.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440765) + lcBranchfilter + lcProductfilter + StringTable.ReadString(5646);
                // m_str is the only branch condition placed in this part, and it is empty when the
                // block above did not build it.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440880) + m_str;
                // Piece 766228 comes back at several points in the statement.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(766228);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(778601);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1440981);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(764458);

                // A second copy of the branch logic, using prefixes 637286 and 637321 so the
                // condition fits this later part of the statement. n_str is cleared first.
                loop1str = "";
                n_str = string.Empty;
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                    {
                        if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                        {
                            if (loLdcommon.gnSubho == 1)
                            {
                                int loop = 1;
                                loop1str = StringTable.ReadString(13103);
                                for (loop = 0; loop <= loLdcommon.gaSubbranchho.Length - 1; loop++)
                                {
                                    // Follows the same list rules as the first block: a blank next
                                    // entry ends the list and the last entry gets the closer.
                                    loop1str = loop1str + StringTable.ReadString(637286) + loLdcommon.gaSubbranchho[loop] + StringTable.ReadString(375);
                                    if (loop + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[loop + 1].Trim() != string.Empty)
                                        {
                                            loop1str = loop1str + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            loop1str = loop1str + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        loop1str = loop1str + StringTable.ReadString(13158);
                                    }
                                }

                                if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1))
                                {
                                    loop = 0;
                                    n_str = n_str + StringTable.ReadString(13103);
                                    loop = 0;
                                    for (loop = 0; loop <= loLdcommon.gaSubbranchcode.Length - 1; loop++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        if (loop + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[loop + 1].Trim() != string.Empty)
                                            {
                                                n_str = n_str + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                n_str = n_str + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                loop1str = StringTable.ReadString(637321) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }
                        }
                    }
                }

                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441024);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1381602);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441081);
                // Entry 1390265 opens both choices and 1390923 closes them; only the four middle
                // pieces depend on tnInclstkprice.
                if (tnInclstkprice == 1)
                {
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390265);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390340);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390415);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390581);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390747);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390923);
                }
                else
                {
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390265);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390992);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1385752);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1385960);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1391069);
                    lcsqlstatement = lcsqlstatement + StringTable.ReadString(1390923);
                }
                // Five fixed pieces lead into the second date range.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441160);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441249);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441431);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441657);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(799467);
                // Second use of the date range, followed by lcStkfirmfilter, then
                // lcStkbranchfilter and lcStkproductfilter.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441696) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1391570) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816) + lcStkfirmfilter + StringTable.ReadString(5646);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(5646) + lcStkbranchfilter + lcStkproductfilter;
                // loop1str goes right after piece 1441767 and is empty when the branch checks
                // failed.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441767) + loop1str;
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(766228);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(785096);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441868);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(764458);

                // A third copy of the branch logic, filling loop2str. The n_str built in this
                // block is the one later appended after piece 1443741.
                loop2str = string.Empty;
                n_str = string.Empty;
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                    {
                        if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                        {
                            if (loLdcommon.gnSubho == 1)
                            {
                                int loop = 1;
                                loop2str = StringTable.ReadString(13103);
                                for (loop = 0; loop <= loLdcommon.gaSubbranchho.Length - 1; loop++)
                                {
                                    // Prefix 1375874 differs from the earlier blocks so the same
                                    // branch list matches this spot in the statement.
                                    loop2str = loop2str + StringTable.ReadString(1375874) + loLdcommon.gaSubbranchho[loop] + StringTable.ReadString(375);
                                    if (loop + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[loop + 1].Trim() != string.Empty)
                                        {
                                            loop2str = loop2str + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            loop2str = loop2str + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        loop2str = loop2str + StringTable.ReadString(13158);
                                    }
                                }

                                // Same precedence as before: the first flag equal to 1 in the
                                // tested order picks the prefix for every element of
                                // gaSubbranchcode.
                                if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1))
                                {
                                    loop = 0;
                                    n_str = n_str + StringTable.ReadString(13103);
                                    loop = 0;
                                    for (loop = 0; loop <= loLdcommon.gaSubbranchcode.Length - 1; loop++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        if (loop + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[loop + 1].Trim() != string.Empty)
                                            {
                                                n_str = n_str + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                n_str = n_str + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without gnSubho the condition is prefix 1375927, gcBranchcode
                                // and entry 375.
                                loop2str = StringTable.ReadString(1375927) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }
                        }
                    }
                }

                // Seven fixed pieces lead into the third date range.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(785460);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1441915);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442008);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442095);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442150);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442197);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(786610);
                // Third use of the date range; the end date is followed by the three Sezn filters
                // on the next line.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1393884) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442302) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                // lcSeznfirmfilter, lcSeznbranchfilter and lcSeznproductfilter come first, then
                // entry 5646, then loop2str.
                lcsqlstatement = lcsqlstatement + lcSeznfirmfilter + lcSeznbranchfilter + lcSeznproductfilter + StringTable.ReadString(5646) + loop2str;
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(766228);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(786855);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442387);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442466);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442676);
                // The item firm filter sits between piece 1442781 and entry 365262, and the same
                // pair appears again after piece 1444446.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442781) + lcItemfirmfilter + StringTable.ReadString(365262);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442880);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1442981);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443070);
                // The pieces up to the next insertion are fixed text with no inserted values.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443161);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443262);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443355);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443482);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443595);
                // Appends the n_str built by the third branch block.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443741) + n_str;
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(766228);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443862);

                // A fourth copy of the branch logic fills loop3str with prefixes 13116 and 13529.
                // Its flag-based conditions are appended to the existing n_str.
                loop3str = "";
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                    {
                        if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                        {
                            if (loLdcommon.gnSubho == 1)
                            {
                                int loop = 0;
                                loop3str = StringTable.ReadString(13103);
                                for (loop = 0; loop <= loLdcommon.gaSubbranchho.Length - 1; loop++)
                                {
                                    // Each element of gaSubbranchho is wrapped in prefix 13116 and
                                    // entry 375.
                                    loop3str = loop3str + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[loop] + StringTable.ReadString(375);
                                    if (loop + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[loop + 1].Trim() != string.Empty)
                                        {
                                            loop3str = loop3str + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            loop3str = loop3str + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        loop3str = loop3str + StringTable.ReadString(13158);
                                    }
                                }

                                // When a flag is set, opener 13103 and one condition for each
                                // gaSubbranchcode element are added after whatever n_str already
                                // holds.
                                if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1))
                                {
                                    loop = 0;
                                    n_str = n_str + StringTable.ReadString(13103);
                                    loop = 0;
                                    for (loop = 0; loop <= loLdcommon.gaSubbranchcode.Length - 1; loop++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            n_str = n_str + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }

                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[loop] + StringTable.ReadString(375);
                                        }
                                        if (loop + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[loop + 1].Trim() != string.Empty)
                                            {
                                                n_str = n_str + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                n_str = n_str + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            n_str = n_str + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // loop3str is still empty here, so the += gives the same
                                // single-branch form as the other blocks.
                                loop3str = loop3str + StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }
                        }
                    }
                }

                // Fixed pieces before the second item firm filter.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1443947);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444034);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444149);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444341);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444446) + lcItemfirmfilter + StringTable.ReadString(365262);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444535);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444667);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444784);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1444934);
                // n_str followed by loop3str ends this part of the conditions.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1445068) + n_str + loop3str;
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(766228);
                // The remaining pieces finish the statement with no further inserted values.
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1445139);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1445220);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(589303);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1445319);
                lcsqlstatement = lcsqlstatement + StringTable.ReadString(1445380);

                // The adapter is stored on loLdcommon so the finally block can dispose it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcsqlstatement, loLdcommon.gcConn);
                int fillResult = loLdcommon.moDataadapter.Fill(loDataTable);
                // The result table takes its name from entry 1445439.
                loDataTable.TableName = StringTable.ReadString(1445439);

                // On success gcErrormessage holds entry 12071 followed by the row count, not an
                // error.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDataTable.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcsqlstatement = null;
                // Returns a new table built from the default view's rows.
                return loDataTable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcLinenoforObj=string.Empty;
                // A trace fragment is taken only when the pattern from entry 12078 matches past
                // index 0. It starts six characters after the first occurrence of entry 12089.
                if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        lcLinenoforObj = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                // The message joins entry 12102, the exception text, a new line, entry 12466, the
                // method name, entry 44135 and the trace fragment.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + System.Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcLinenoforObj;
                // Logs under the code from entry 1445466, with the trace, the message, the
                // quote-doubled firm filter and the statement text built so far.
                loLdcommon.WriteToErrorLog(StringTable.ReadString(1445466), ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, StringTable.ReadString(5646), lcsqlstatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns; the adapter is disposed only if
                // one was created.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // The connection is disposed and cleared even after a successful fill, so the
                // caller must supply a newly opened one before the next call.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
