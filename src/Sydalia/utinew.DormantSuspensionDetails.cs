/*
 * Runs one report query against the Oracle connection held by the shared loLdcommon object and
 * returns the rows as a DataTable, or null with gcErrormessage set. The SQL is built entirely from
 * numbered StringTable fragments. The firm number is spliced in at several points, then an
 * optional branch or sub-branch filter list and optional date-range clauses are appended. The
 * caller must pass loLdcommon with gcConn already open. Whatever happens inside the try, the
 * finally block disposes and nulls both the data adapter and the connection on that object, so a
 * new connection must be assigned before loLdcommon is used again.
 */
using System;
using System.Data;
using Resources;

namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Returns rows on success and null on every failure, so callers test for null and then
        /// read gcErrormessage. tnEntireAccOpdate and tnEntireClStatusdate work as switches: 0 adds
        /// the matching From/To date range to the query, and any other value leaves that date
        /// unrestricted and ignores the two dates passed for it.
        /// </summary>
        public DataTable DormantSuspensionDetails(int tnEntireAccOpdate, int tnEntireClStatusdate, DateTime tdAccOpdateFrom, DateTime tdAccOpdateTo, DateTime tdClStatusdateFrom, DateTime tdClStatusateTo, Ldcommon.ldclasslibrary loLdcommon)
        {
            // A 64-bit operating system running this as a 32-bit process is rejected before any
            // SQL is built. The connection is only closed here, not disposed, because this return
            // happens before the try/finally.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }
            }

            // A connection that is not open is left untouched and reported as an error. Nothing
            // here opens it on the caller's behalf.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1);
                return null;
            }

            // Declared outside the try so the catch block can log whatever SQL text had been built
            // when the exception was thrown.
            string lcSql = string.Empty;

            try
            {
                string lcSubbranchhoQry = string.Empty;
                string lcSubbranchQry = string.Empty;

                // Branch filters are built only when the first character of gcBranchid matches one
                // table string and the whole id differs from another. In every other case both
                // filter strings stay empty and the query has no branch restriction. An empty or
                // null gcBranchid throws here and ends in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                {
                    if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnI = 1;
                            lcSubbranchhoQry = StringTable.ReadString(13103);
                            // Each entry is written as prefix, value, fragment 375. After it comes
                            // a separator if the next entry is non-blank, or a closing fragment if
                            // this is the last entry. If the next entry is blank, the closing
                            // fragment is added and the loop stops. For ["A","B","",...] this
                            // gives A, separator, B, closing. Only entries after the first are
                            // checked for blanks. With an empty array only the opening fragment is
                            // added.
                            for (lnI = 0; lnI <= loLdcommon.gaSubbranchho.Length - 1; lnI++)
                            {
                                lcSubbranchhoQry = lcSubbranchhoQry + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lnI] + StringTable.ReadString(375);
                                if (lnI + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnI + 1].Trim() != string.Empty)
                                    {
                                        lcSubbranchhoQry = lcSubbranchhoQry + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcSubbranchhoQry = lcSubbranchhoQry + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    lcSubbranchhoQry = lcSubbranchhoQry + StringTable.ReadString(13158);
                                }
                            }

                            // The second list, over gaSubbranchcode, is added only when at least
                            // one of these seven filter flags is 1. It is appended after the
                            // sub-branch-ho list.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lnI = 0;
                                lcSubbranchQry += StringTable.ReadString(13103);
                                for (lnI = 0; lnI <= loLdcommon.gaSubbranchcode.Length - 1; lnI++)
                                {
                                    // The first flag found set, in this order, picks the column
                                    // fragment, and the same fragment is used for every element.
                                    // The current-dealer flag is checked before the team-leader
                                    // flag. Given the outer condition, the final else is reached
                                    // only when gnRelationshipfilter is the one flag set.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }
                                    else
                                    {
                                        lcSubbranchQry = lcSubbranchQry + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnI] + StringTable.ReadString(375);
                                    }

                                    // Same rule as the first list: the list stops at the first
                                    // blank entry that follows, and the closing fragment is
                                    // appended on the last entry or at that break.
                                    if (lnI + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnI + 1].Trim() != string.Empty)
                                        {
                                            lcSubbranchQry += StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcSubbranchQry += StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcSubbranchQry += StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When gnSubho is not 1, the filter is a single clause on gcBranchcode
                            // instead of a list. gcBranchcode is also ended by fragment 375.
                            lcSubbranchhoQry = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }
                lcSql = string.Empty;
                // The fixed body of the query is a plain concatenation of table fragments, so
                // their order here is their order in the SQL. Fragments 426527, 429892, 432772 and
                // 429024 are each reused at more than one point.
                lcSql = StringTable.ReadString(425536);
                lcSql += StringTable.ReadString(425581);
                lcSql += StringTable.ReadString(425684);
                lcSql += StringTable.ReadString(425743);
                lcSql += StringTable.ReadString(425792);
                lcSql += StringTable.ReadString(425889);
                lcSql += StringTable.ReadString(425960);
                lcSql += StringTable.ReadString(426049);
                lcSql += StringTable.ReadString(426108);
                lcSql += StringTable.ReadString(426185);
                lcSql += StringTable.ReadString(426276);
                // gcFirmnumber is inserted eight times, each time between a lead fragment and
                // fragment 375. It is written into the SQL text directly rather than passed as a
                // bind parameter.
                lcSql = lcSql + StringTable.ReadString(426375) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(426436);
                lcSql += StringTable.ReadString(426527);
                lcSql += StringTable.ReadString(426562);
                lcSql += StringTable.ReadString(426621);
                lcSql += StringTable.ReadString(426712);
                lcSql += StringTable.ReadString(426775);
                lcSql += StringTable.ReadString(426874);
                lcSql += StringTable.ReadString(426975);
                lcSql += StringTable.ReadString(427068);
                lcSql = lcSql + StringTable.ReadString(427169) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(427232);
                lcSql += StringTable.ReadString(426527);
                lcSql += StringTable.ReadString(427321);
                lcSql += StringTable.ReadString(427384);
                lcSql += StringTable.ReadString(427475);
                lcSql += StringTable.ReadString(427540);
                lcSql += StringTable.ReadString(427625);
                lcSql += StringTable.ReadString(427720);
                lcSql = lcSql + StringTable.ReadString(427823) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(427888);
                lcSql += StringTable.ReadString(426527);
                lcSql += StringTable.ReadString(427987);
                lcSql += StringTable.ReadString(428044);
                lcSql += StringTable.ReadString(428129);
                lcSql += StringTable.ReadString(428188);
                lcSql += StringTable.ReadString(428291);
                lcSql += StringTable.ReadString(428388);
                lcSql += StringTable.ReadString(428479);
                lcSql = lcSql + StringTable.ReadString(428578) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(428639);
                lcSql += StringTable.ReadString(428740);
                lcSql += StringTable.ReadString(428815);
                lcSql += StringTable.ReadString(428854);
                lcSql += StringTable.ReadString(428963);
                lcSql += StringTable.ReadString(429024);
                lcSql += StringTable.ReadString(429075);
                lcSql += StringTable.ReadString(429182);
                lcSql += StringTable.ReadString(429273);
                lcSql += StringTable.ReadString(429372);
                lcSql += StringTable.ReadString(429467);
                lcSql += StringTable.ReadString(429528);
                lcSql += StringTable.ReadString(429631);
                lcSql = lcSql + StringTable.ReadString(429736) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(429803);
                lcSql += StringTable.ReadString(429892);
                lcSql += StringTable.ReadString(429925);
                lcSql += StringTable.ReadString(429024);
                lcSql += StringTable.ReadString(430000);
                lcSql += StringTable.ReadString(430095);
                lcSql += StringTable.ReadString(430172);
                lcSql += StringTable.ReadString(430293);
                lcSql = lcSql + StringTable.ReadString(430418) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(430505);
                lcSql += StringTable.ReadString(429892);
                lcSql += StringTable.ReadString(430590);
                lcSql += StringTable.ReadString(430667);
                lcSql += StringTable.ReadString(430720);
                lcSql += StringTable.ReadString(430827);
                lcSql += StringTable.ReadString(430906);
                lcSql += StringTable.ReadString(431029);
                lcSql = lcSql + StringTable.ReadString(431156) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(431245);
                lcSql += StringTable.ReadString(431330);
                lcSql += StringTable.ReadString(431411);
                lcSql += StringTable.ReadString(431538);
                lcSql += StringTable.ReadString(431665);
                lcSql += StringTable.ReadString(431784);
                lcSql += StringTable.ReadString(431905);
                lcSql += StringTable.ReadString(432037);
                lcSql += StringTable.ReadString(432181);
                lcSql += StringTable.ReadString(432323);
                lcSql += StringTable.ReadString(432450);
                lcSql += StringTable.ReadString(432586);
                lcSql += StringTable.ReadString(432772);
                lcSql += StringTable.ReadString(432821);
                lcSql += StringTable.ReadString(432772);
                lcSql += StringTable.ReadString(432953);
                lcSql += StringTable.ReadString(433143);
                lcSql += StringTable.ReadString(433295);
                lcSql += StringTable.ReadString(433348);
                lcSql += StringTable.ReadString(433457);
                lcSql += StringTable.ReadString(433538);
                lcSql += StringTable.ReadString(433627);
                lcSql += StringTable.ReadString(433716);
                lcSql += StringTable.ReadString(433779);
                lcSql += StringTable.ReadString(433854);
                lcSql += StringTable.ReadString(433937);
                lcSql += StringTable.ReadString(434062);
                lcSql += StringTable.ReadString(434196);
                lcSql += StringTable.ReadString(434305);
                lcSql += StringTable.ReadString(434422);
                lcSql += StringTable.ReadString(434515);
                lcSql += StringTable.ReadString(434628);
                lcSql += StringTable.ReadString(434749);
                lcSql += StringTable.ReadString(434846);
                lcSql += StringTable.ReadString(434959);
                lcSql += StringTable.ReadString(435080);
                lcSql += StringTable.ReadString(435177);
                lcSql += StringTable.ReadString(435276);
                lcSql += StringTable.ReadString(435383);
                lcSql += StringTable.ReadString(435466);
                lcSql += StringTable.ReadString(435579);
                lcSql += StringTable.ReadString(435700);
                lcSql += StringTable.ReadString(435815);
                lcSql = lcSql + StringTable.ReadString(435942) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The branch filters follow the last firm number clause. When no filter applies,
                // the empty strings add nothing.
                lcSql = lcSql + lcSubbranchhoQry + lcSubbranchQry;
                if (tnEntireAccOpdate == 0)
                {
                    // Each date is formatted with the format string in fragment 435 and wrapped in
                    // fragment 65816. The From and To bounds go into separate clauses.
                    lcSql = lcSql + StringTable.ReadString(436007) + tdAccOpdateFrom.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    lcSql = lcSql + StringTable.ReadString(436114) + tdAccOpdateTo.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                }
                if (tnEntireClStatusdate == 0)
                {
                    lcSql = lcSql + StringTable.ReadString(436221) + tdClStatusdateFrom.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    lcSql = lcSql + StringTable.ReadString(436342) + tdClStatusateTo.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                }

                // The adapter is stored on loLdcommon so that the finally block can dispose it
                // even when Fill throws.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSql, loLdcommon.gcConn);
                DataTable loDatatable = new DataTable();
                int lnResult = loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result counts as a failure: the table is disposed and null is returned
                // rather than an empty DataTable.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(436463);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (loDatatable != null) loDatatable.Dispose();
                    loDatatable = null;
                    return null;
                }
                else
                {
                    // On success, gcErrormessage holds a status text followed by the row count.
                    // For 12 rows it ends in "12", so the field is not only written on errors.
                    loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
                }

                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                lcSql = null;
                return loDatatable;

            }
            catch (Exception loError)
            {
                int lnLineNo = 0;
                // Tries to recover a source line number from the stack trace. The trace must match
                // pattern 12078 at a position after its start. The digits are then read starting 6
                // characters past the first occurrence of fragment 12089. If there is no match or
                // no leading digits, lnLineNo stays 0.
                if (System.Text.RegularExpressions.Regex.IsMatch(loError.StackTrace, StringTable.ReadString(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loError.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        int.TryParse(System.Text.RegularExpressions.Regex.Match(loError.StackTrace.Substring(loError.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out lnLineNo);
                }
                // The message combines the exception text, the current method name and the
                // recovered line number (0 when none was found).
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loError.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnLineNo.ToString();
                // lcSql is logged as it stood at the failure: empty if the exception came before
                // the query was built, partial if during, and complete if Fill itself failed.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // Runs after every return inside the try and after the catch. Both objects are set
                // to null on the shared loLdcommon, so a later call on this object needs gcConn
                // assigned again first.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
