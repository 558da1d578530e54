/*
 * Reads a set of rows from an Oracle database for a date range and returns them as a DataTable, or
 * null when it cannot. The query text is joined from string-table fragments in a fixed order. It
 * fills in the firm number, an optional branch list, an optional sub-filter list and the start and
 * end dates as quoted text. Results and failures are reported through loLdcommon.gcErrormessage.
 * The caller's open connection is closed, disposed and set to null on every path, so a new
 * connection must be supplied before the next call that uses gcConn.
 */
namespace Sydalia
{
    using Business;
    using System;
    using System.Data;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Ldcommon;
    using Oracle.ManagedDataAccess.Client;
    using Resources;

    public partial class utinew : BllDisposable
    {
        /// <summary>
        /// Expects loLdcommon to be non-null with gcConn already open; returns null when the
        /// connection is not open, when a 32-bit process runs on a 64-bit OS, when no rows come
        /// back or when any exception is thrown, and in each case gcErrormessage holds the reason.
        /// </summary>
        public DataTable getHrrtRegister(ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate)
        {
            // Declared outside the try so the catch block can pass whatever query text was built
            // so far to the error log.
            string lcSqlcmd = string.Empty;
            try
            {
                // Even on this early return the finally block still disposes gcConn and sets it to
                // null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                // The non-short-circuit & evaluates both flags; the check rejects a 32-bit process
                // on a 64-bit OS and closes the connection before returning.
                if ((Environment.Is64BitOperatingSystem & !Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // Both strings start empty and stay empty when the branch conditions below do not
                // hold; they are still joined into the query later, leaving only the fragment
                // placed between them.
                string br01code = string.Empty;
                string lcSubfilterString = string.Empty;
                // The null check comes first so Substring is never called on null; an empty id
                // makes Substring(0, 1) throw, which lands in the catch block and returns null.
                if (((loLdcommon.gcBranchid != null)
                            && loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089)))
                {
                    // A branch id equal to this string-table value skips all branch filtering, so
                    // both filter strings stay empty.
                    if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                    {
                        // A flag of 1 builds a list from gaSubbranchho and may add a sub-filter;
                        // any other value filters on the single gcBranchcode instead.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnSno = 1;
                            br01code = StringTable.ReadString(13103);
                            lnSno = 0;
                            // lnSno1 is the last index; for an empty array it is -1, the loop
                            // never runs, and br01code keeps only its opening text with no closing
                            // text.
                            int lnSno1 = loLdcommon.gaSubbranchho.Length - 1;
                            while (lnSno <= lnSno1)
                            {
                                // Each element has its single quotes doubled and is wrapped
                                // between fragments 13116 and 375.
                                br01code = (((br01code + StringTable.ReadString(13116))
                                            + ToSqlLiteral(loLdcommon.gaSubbranchho[lnSno])) + StringTable.ReadString(375));
                                // A separator is added when a further element exists; the closing
                                // text ends the list at the first blank element or the last one.
                                if (((lnSno + 1)
                                            <= (loLdcommon.gaSubbranchho.Length - 1)))
                                {
                                    // For the array {"A", "B", ""}: step 0 adds A, sees "B" is not
                                    // blank and appends the separator; step 1 adds B, sees the
                                    // blank third element, appends the closing text and breaks, so
                                    // two entries are listed. The first element itself is never
                                    // tested for blank.
                                    if (loLdcommon.gaSubbranchho[(lnSno + 1)].Trim() != string.Empty)
                                    {
                                        br01code = (br01code + StringTable.ReadString(13149));
                                    }
                                    else
                                    {
                                        br01code = (br01code + StringTable.ReadString(13158));
                                        break;
                                    }
                                }
                                else
                                {
                                    br01code = (br01code + StringTable.ReadString(13158));
                                }
                                lnSno = (lnSno + 1);
                            }
                            // The sub-filter is built only in the gnSubho == 1 path and only when
                            // at least one of these seven flags equals 1.
                            if ((loLdcommon.gnFamilyfilter == 1)
                                        || (loLdcommon.gnSubFamilyfilter == 1)
                                        || (loLdcommon.gnDealerfilter == 1)
                                        || (loLdcommon.gnTeamleaderfilter == 1)
                                        || (loLdcommon.gnIntroducerfilter == 1)
                                        || (loLdcommon.gnRelationshipfilter == 1)
                                        || (loLdcommon.gnCurDealerfilter == 1))
                            {
                                lnSno = 0;
                                lcSubfilterString = (lcSubfilterString + StringTable.ReadString(13103));
                                lnSno = 0;
                                lnSno1 = (loLdcommon.gaSubbranchcode.Length - 1);
                                while (lnSno <= lnSno1)
                                {
                                    // Exactly one prefix is chosen per element: the first flag
                                    // equal to 1, in this chain's order, wins when several are
                                    // set. The final else is reached only when
                                    // gnRelationshipfilter is the flag that let execution into
                                    // this block.
                                    if ((loLdcommon.gnFamilyfilter == 1))
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13161))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    else if ((loLdcommon.gnSubFamilyfilter == 1))
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13194))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    else if ((loLdcommon.gnDealerfilter == 1))
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13233))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    else if ((loLdcommon.gnCurDealerfilter == 1))
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13274))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    else if ((loLdcommon.gnTeamleaderfilter == 1))
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13380))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    else if ((loLdcommon.gnIntroducerfilter == 1))
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13423))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    else
                                    {
                                        lcSubfilterString = ((lcSubfilterString + StringTable.ReadString(13474))
                                                    + ToSqlLiteral(loLdcommon.gaSubbranchcode[lnSno]) + StringTable.ReadString(375));
                                    }
                                    // Same ending rule as the branch list, applied to
                                    // gaSubbranchcode; its length is independent of gaSubbranchho.
                                    if (((lnSno + 1)
                                                <= (loLdcommon.gaSubbranchcode.Length - 1)))
                                    {
                                        if (loLdcommon.gaSubbranchcode[(lnSno + 1)].Trim() != string.Empty)
                                        {
                                            lcSubfilterString = (lcSubfilterString + StringTable.ReadString(13149));
                                        }
                                        else
                                        {
                                            lcSubfilterString = (lcSubfilterString + StringTable.ReadString(13158));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcSubfilterString = (lcSubfilterString + StringTable.ReadString(13158));
                                    }
                                    lnSno = (lnSno + 1);
                                }
                            }
                        }
                        else
                        {
                            // Single-branch case: one quoted gcBranchcode between fragments 13529
                            // and 375, and no sub-filter is built.
                            br01code = ((StringTable.ReadString(13529) + ToSqlLiteral(loLdcommon.gcBranchcode)) + StringTable.ReadString(375));
                        }
                    }
                }
                // The fragments form one statement, so their order matters; fragments 5887 and
                // 6504 are each used at two positions.
                lcSqlcmd = string.Empty;
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(302522));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(302652));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(302757));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(302862));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(302987));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303066));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303133));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303208));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303287));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303370));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303455));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303556));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303665));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303770));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(303891));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304008));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304146));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304302));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304442));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304559));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304672));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304806));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(304927));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305036));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(5887));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305155));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305297));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(6504));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305577));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305664));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(5887));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305735));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(305875));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(6504));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(6469));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306215));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306294));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306411));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306524));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306649));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306770));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(306871));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307019));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307140));
                // The firm number goes in as a quoted literal; a null firm number gives null from
                // ToSqlLiteral, which string concatenation treats as empty.
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307257) + ToSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307340));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307476));
                // Branch list, fragment 5646 and sub-filter are joined in this order; either list
                // may be empty, as set above.
                lcSqlcmd = (lcSqlcmd + br01code + StringTable.ReadString(5646) + lcSubfilterString);
                // Both dates are formatted with the pattern stored in entry 435, so only the date
                // and time parts that pattern includes reach the query.
                lcSqlcmd = (((lcSqlcmd + StringTable.ReadString(307616))
                            + tdStartdate.ToString(StringTable.ReadString(435))) + StringTable.ReadString(65816));
                lcSqlcmd = (((lcSqlcmd + StringTable.ReadString(307727))
                            + tdEnddate.ToString(StringTable.ReadString(435))) + StringTable.ReadString(65816));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307838));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307863));
                lcSqlcmd = (lcSqlcmd + StringTable.ReadString(307946));
                // The adapter is stored on loLdcommon so the finally block can dispose it; because
                // the connection is already open, Fill leaves it open, and each return path closes
                // it explicitly.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                DataTable loDt = new DataTable();
                int lnCnt = loLdcommon.moDataadapter.Fill(loDt);
                // No rows is treated like a failure: the table is cleared and disposed and null is
                // returned, so callers tell this case apart from an error only by gcErrormessage.
                if ((loDt.Rows.Count == 0))
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(46948);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loDt?.Rows?.Clear();
                    loDt?.Dispose();
                    return null;
                }
                // On success the message is fragment 12071 followed by the row count, e.g. 25 rows
                // gives that text plus "25".
                loLdcommon.gcErrormessage = (StringTable.ReadString(12071) + loDt.Rows.Count.ToString());
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlcmd = null;
                return loDt;
            }
            catch (Exception loEx)
            {
                // lineNumber stays empty unless the pattern from entry 12078 matches somewhere
                // after the start of the stack trace. It then takes the text beginning six
                // characters after the first occurrence of fragment 12089.
                string lineNumber = string.Empty;
                if ((Regex.IsMatch(loEx.StackTrace, StringTable.ReadString(12078))
                            && (Regex.Match(loEx.StackTrace, StringTable.ReadString(12078)).Index > 0)))
                {
                    lineNumber = Convert.ToString(loEx.StackTrace.Substring((loEx.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6)));
                }
                // The message combines fixed text, the exception message, the current method name
                // and any extracted line text; it is then written to the error log together with
                // the firm number and the partial query.
                loLdcommon.gcErrormessage = (StringTable.ReadString(12102) + loEx.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lineNumber);
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSqlcmd);
                // The connection is closed here and then disposed again by the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones and success, so loLdcommon
                // never keeps this adapter or connection after the call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. ab'c
        /// becomes ab''c; a null value returns null.
        /// </summary>
        private static string ToSqlLiteral(string lcValue)
        {
            return lcValue?.Replace("'", "''");
        }
    }
}
