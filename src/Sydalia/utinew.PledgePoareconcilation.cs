/*
 * Builds one large query text by joining many StringTable entries, adds in the firm number, the
 * transaction date and an optional branch or code filter, and runs it on the caller's Oracle
 * connection. The result comes back as a filled DataTable. Status and error text are handed back
 * through loLdcommon.gcErrormessage, and any failure returns null. Whatever the outcome, the
 * finally block disposes the adapter and the connection held on loLdcommon and sets both to null.
 * A caller must therefore put a new open connection in gcConn before each call.
 */
using Business;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Resources;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Sydalia
{
    public partial class utinew : BllDisposable
    {
        /// <summary>
        /// Returns the filled table on success and null when the connection is not open, when a
        /// 32-bit process runs on a 64-bit OS, or when an exception is thrown. Every early return
        /// still passes through the finally block, so gcConn is disposed and nulled even when
        /// nothing was queried.
        /// </summary>
        public DataTable PledgePoareconcilation(int tnAngleselection, DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Starts empty rather than null so that the catch block can log whatever query text
            // had been built before the failure.
            string lcSql = string.Empty;
            DataTable loPoadata = new DataTable();
            try
            {
                // The connection must already be open when the method is called; this method never
                // opens it. If it is not open, the message from entry 1 is set and the method
                // returns null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused with the message from entry 205. The
                // connection is closed before returning.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                #region For Dealer / Manager Login (data filter)

                // Both filter strings stay empty unless the branch checks below pick a filter.
                // When empty, they add nothing to the query at the point where they are appended.
                string customBranchname = "";
                string customBankCode = "";

                // The filter is built only when the first character of gcBranchid equals entry
                // 13089 and the whole id differs from entry 13092. An empty gcBranchid makes
                // Substring throw, which lands in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                {
                    if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                    {
                        // When gnSubho is 1, the filter comes from the sub-branch arrays or from
                        // the firm and user. Otherwise it is a single clause built from
                        // gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            Int32 int1 = 1;

                            // The list form is used for at most 75 sub-branch entries, or for an
                            // individual login of any size. Larger lists switch to the
                            // firm-and-user clause in the else branch.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                customBranchname = StringTable.ReadString(13103);

                                int1 = 0;
                                // Each entry is wrapped as entry 13116, the value, then entry 375.
                                // Entries are joined with 13149, and 13158 closes the list. For
                                // ["A","B",""], "A" is followed by 13149, then "B" is followed by
                                // 13158 and the loop stops, so the blank entry and anything after
                                // it are dropped. An empty array adds only the opening 13103 text.
                                for (; int1 <= loLdcommon.gaSubbranchho.Length - 1; int1++)
                                {
                                    customBranchname = customBranchname + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[int1] + StringTable.ReadString(375);
                                    if ((int1 + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        // A blank next entry is treated as the end of the list.
                                        // Only entries after the current one are tested, so a
                                        // blank first entry is still added.
                                        if (loLdcommon.gaSubbranchho[int1 + 1].Trim() != string.Empty)
                                        {
                                            customBranchname = customBranchname + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            customBranchname = customBranchname + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        customBranchname = customBranchname + StringTable.ReadString(13158);
                                    }
                                }

                                // The code filter is built only if at least one of these eight
                                // flags is 1. Within the loop, the first matching flag in the
                                // if-chain decides the form, in the order Family, SubFamily,
                                // Dealer, CurDealer, Crossdealer, Teamleader, Introducer. The
                                // final else is reached only when Relationship is the flag that is
                                // set.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    int1 = 0;
                                    customBankCode += StringTable.ReadString(13103);

                                    int1 = 0;
                                    // Walks gaSubbranchcode on its own with the same join and stop
                                    // rules as the branch list above. Its length does not have to
                                    // match gaSubbranchho.
                                    for (; int1 <= loLdcommon.gaSubbranchcode.Length - 1; int1++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(525111) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer form inserts each code twice: once
                                            // after the dealer prefix 13233 and again after entry
                                            // 13323, all inside one entry.
                                            customBankCode = customBankCode + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }
                                        else
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[int1] + StringTable.ReadString(375);
                                        }

                                        if ((int1 + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[int1 + 1].Trim() != string.Empty)
                                            {
                                                customBankCode = customBankCode + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                customBankCode = customBankCode + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            customBankCode = customBankCode + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Used when more than 75 sub-branches exist for a non-individual
                                // login. The clause is built from gcFirmnumber and gcUserid
                                // instead of listing the entries.
                                customBranchname = StringTable.ReadString(525160);
                                customBranchname = customBranchname + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                                customBranchname += StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            // When gnSubho is not 1, only the user's own gcBranchcode is used,
                            // wrapped between entry 13529 and entry 375.
                            customBranchname = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }
                #endregion

                // The fragments are appended in a fixed order to form one statement, so reordering
                // or dropping a line changes the query text itself. Entry 375 follows every value
                // inserted into the text.
                lcSql += StringTable.ReadString(525334);
                lcSql += StringTable.ReadString(525391);
                lcSql += StringTable.ReadString(525458);
                lcSql += StringTable.ReadString(525573);
                lcSql += StringTable.ReadString(525684);
                lcSql += StringTable.ReadString(525785);
                lcSql += StringTable.ReadString(525870);
                lcSql += StringTable.ReadString(525963);
                lcSql += StringTable.ReadString(526076);
                lcSql += StringTable.ReadString(526197);
                lcSql += StringTable.ReadString(526343);
                lcSql += StringTable.ReadString(526485);
                lcSql += StringTable.ReadString(526665);
                lcSql += StringTable.ReadString(527101);
                lcSql += StringTable.ReadString(527194);
                // gcFirmnumber is placed directly into the text between the two entries. This
                // happens here and again at each later firm-number line.
                lcSql += StringTable.ReadString(527277) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(527348);
                lcSql += StringTable.ReadString(527471) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The date is formatted with the pattern held in entry 435. After entry 65816, the
                // branch clause and then the code clause are appended, and either may be empty.
                lcSql += StringTable.ReadString(527562) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816) + customBranchname + customBankCode;
                lcSql += StringTable.ReadString(527667);
                lcSql += StringTable.ReadString(527764);
                lcSql += StringTable.ReadString(527861);
                lcSql += StringTable.ReadString(527954);
                lcSql += StringTable.ReadString(528053);
                lcSql += StringTable.ReadString(528156);
                lcSql += StringTable.ReadString(528271);
                lcSql += StringTable.ReadString(528390);
                lcSql += StringTable.ReadString(528475);
                lcSql += StringTable.ReadString(492722);
                lcSql += StringTable.ReadString(528562);
                lcSql += StringTable.ReadString(528597);
                lcSql += StringTable.ReadString(528694);
                lcSql += StringTable.ReadString(528795);
                lcSql += StringTable.ReadString(528898);
                lcSql += StringTable.ReadString(528999);
                lcSql += StringTable.ReadString(529062);
                lcSql += StringTable.ReadString(529143);
                lcSql += StringTable.ReadString(529234);
                lcSql += StringTable.ReadString(529325);
                lcSql += StringTable.ReadString(529416);
                lcSql += StringTable.ReadString(529507);
                lcSql += StringTable.ReadString(529598);
                lcSql += StringTable.ReadString(529689);
                lcSql += StringTable.ReadString(529780);
                lcSql += StringTable.ReadString(529871);
                lcSql += StringTable.ReadString(529962);
                lcSql += StringTable.ReadString(530053);
                lcSql += StringTable.ReadString(530146) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(530225);
                lcSql += StringTable.ReadString(530256);
                lcSql += StringTable.ReadString(141092);
                lcSql += StringTable.ReadString(530319);
                lcSql += StringTable.ReadString(530438);
                lcSql += StringTable.ReadString(530545);
                lcSql += StringTable.ReadString(530660);
                lcSql += StringTable.ReadString(530761);
                lcSql += StringTable.ReadString(530850);
                lcSql += StringTable.ReadString(530947);
                lcSql += StringTable.ReadString(531058);
                lcSql += StringTable.ReadString(531175);
                lcSql += StringTable.ReadString(531300);
                lcSql += StringTable.ReadString(531450);
                lcSql += StringTable.ReadString(531584);
                lcSql += StringTable.ReadString(531671);
                lcSql += StringTable.ReadString(531748);
                lcSql += StringTable.ReadString(25747);
                lcSql += StringTable.ReadString(531829);
                lcSql += StringTable.ReadString(531918);
                lcSql += StringTable.ReadString(532011);
                lcSql += StringTable.ReadString(532106);
                lcSql += StringTable.ReadString(532217);
                lcSql += StringTable.ReadString(532336);
                lcSql += StringTable.ReadString(532453);
                lcSql += StringTable.ReadString(532570);
                lcSql += StringTable.ReadString(532683);
                lcSql += StringTable.ReadString(532796);
                lcSql += StringTable.ReadString(532901);
                lcSql += StringTable.ReadString(533002);
                lcSql += StringTable.ReadString(533115);
                lcSql += StringTable.ReadString(533216);
                lcSql += StringTable.ReadString(533354);
                lcSql += StringTable.ReadString(533492);
                lcSql += StringTable.ReadString(533642);
                lcSql += StringTable.ReadString(533792);
                lcSql += StringTable.ReadString(533942);
                lcSql += StringTable.ReadString(534092);
                lcSql += StringTable.ReadString(534242);
                lcSql += StringTable.ReadString(534410);
                lcSql += StringTable.ReadString(534578);
                lcSql += StringTable.ReadString(534722);
                lcSql += StringTable.ReadString(534866);
                lcSql += StringTable.ReadString(535022);
                lcSql += StringTable.ReadString(535178);
                lcSql += StringTable.ReadString(535322);
                lcSql += StringTable.ReadString(535466);
                lcSql += StringTable.ReadString(535610);
                lcSql += StringTable.ReadString(535754);
                lcSql += StringTable.ReadString(535881);
                lcSql += StringTable.ReadString(536037);
                lcSql += StringTable.ReadString(536148);
                lcSql += StringTable.ReadString(536267);
                lcSql += StringTable.ReadString(536386);
                lcSql += StringTable.ReadString(536608);
                lcSql += StringTable.ReadString(536697);
                lcSql += StringTable.ReadString(536782) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(536857);
                lcSql += StringTable.ReadString(536982);
                lcSql += StringTable.ReadString(537071) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(537148);
                lcSql += StringTable.ReadString(537273);
                lcSql += StringTable.ReadString(537386);
                lcSql += StringTable.ReadString(537524);
                lcSql += StringTable.ReadString(537609);
                lcSql += StringTable.ReadString(537716);
                lcSql += StringTable.ReadString(537815);
                lcSql += StringTable.ReadString(537936);
                lcSql += StringTable.ReadString(538063);
                lcSql += StringTable.ReadString(538176);
                lcSql += StringTable.ReadString(538293);
                lcSql += StringTable.ReadString(538439);
                lcSql += StringTable.ReadString(538569);
                lcSql += StringTable.ReadString(538654);
                lcSql += StringTable.ReadString(538761);
                lcSql += StringTable.ReadString(538856);
                lcSql += StringTable.ReadString(538953);
                lcSql += StringTable.ReadString(539066);
                lcSql += StringTable.ReadString(539173);
                lcSql += StringTable.ReadString(539258);
                lcSql += StringTable.ReadString(539365);
                lcSql += StringTable.ReadString(539468);
                lcSql += StringTable.ReadString(539581);
                lcSql += StringTable.ReadString(539704);
                lcSql += StringTable.ReadString(539838);
                lcSql += StringTable.ReadString(539951);
                lcSql += StringTable.ReadString(540074);
                lcSql += StringTable.ReadString(540216);
                lcSql += StringTable.ReadString(540337);
                lcSql += StringTable.ReadString(540464);
                lcSql += StringTable.ReadString(540618);
                lcSql += StringTable.ReadString(540735);
                lcSql += StringTable.ReadString(540881);
                lcSql += StringTable.ReadString(541047);
                lcSql += StringTable.ReadString(541164);
                lcSql += StringTable.ReadString(541308);
                lcSql += StringTable.ReadString(541472);
                lcSql += StringTable.ReadString(541597);
                lcSql += StringTable.ReadString(541745);
                lcSql += StringTable.ReadString(541921);
                lcSql += StringTable.ReadString(542038);
                lcSql += StringTable.ReadString(542186);
                lcSql += StringTable.ReadString(542354);
                lcSql += StringTable.ReadString(542488);
                lcSql += StringTable.ReadString(542640);
                lcSql += StringTable.ReadString(542828);
                lcSql += StringTable.ReadString(542949);
                lcSql += StringTable.ReadString(543103);
                lcSql += StringTable.ReadString(543273);
                lcSql += StringTable.ReadString(543394);
                lcSql += StringTable.ReadString(543542);
                lcSql += StringTable.ReadString(543706);
                lcSql += StringTable.ReadString(543896);
                lcSql += StringTable.ReadString(543941);
                lcSql += StringTable.ReadString(543998);

                // The adapter is stored on loLdcommon so that the finally block can dispose it on
                // every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Fill adds the result rows to loPoadata. An empty result still returns a table
                // with zero rows, not null.
                Int32 rowAffected = loLdcommon.moDataadapter.Fill(loPoadata);

                // Fill leaves an already open connection open, so it is closed here explicitly
                // before returning.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // After this point the catch block would log null for the query. Up to here it
                // logs the partial or complete text.
                lcSql = null;
                // On success, gcErrormessage holds entry 12071 followed by the row count rather
                // than an error. For example, 12 rows gives entry 12071 followed by "12".
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loPoadata.Rows.Count.ToString();
                return loPoadata;
            }
            catch (Exception ex)
            {
                string methodname = string.Empty;
                // The calling method's name is pulled from the stack trace only when the pattern
                // in entry 12078 matches at a position after the start. The name starts 6
                // characters past the first occurrence of entry 12089. If that text is missing,
                // IndexOf gives -1 and the substring starts at index 5.
                if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        methodname = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }

                // The message joins entry 12102, the exception message, a newline, entry 12466,
                // this method's name, entry 44135 and the extracted method name, which is empty
                // when nothing matched.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + methodname;

                // Logs the method name, stack trace, composed message, firm number, entry 5646 and
                // the query text built so far, so a failing statement can be inspected.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Callers tell failure apart by the null result and read the reason from
                // gcErrormessage.
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones. The shared adapter and
                // connection are disposed and cleared, so loLdcommon no longer holds a usable
                // connection after this method.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
