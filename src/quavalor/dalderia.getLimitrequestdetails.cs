/*
 * Fetches five result sets for one client and branch from Oracle and returns them together in one
 * DataSet, or null with a reason in the shared error message. The caller passes an
 * Ldcommon.ldclasslibrary object that must already hold an open connection in gcConn. The method
 * reads gcFirmnumber, gnFinancialyear, branch settings and sub-branch arrays from that object, and
 * writes gcErrormessage and moDataadapter back to it. Each query's SQL text is joined from
 * StringTable fragments, with the escaped client and branch codes and the session values spliced
 * in between them. Every exit after the first check closes the connection, so the caller must
 * reopen it before the next call.
 */
using System;
using System.Data;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Business;
using Resources;

namespace quavalor
{
    public partial class dalderia : BllDisposable
    {

        #region "get Limit request details"
        /// <summary>
        /// This method is used to get Limit request details
        /// </summary>
        /// <returns></returns>
        public DataSet getLimitrequestdetails(string tcClientcode, Ldcommon.ldclasslibrary loLdcommon, string tcBranchcode)
        {
            // Tables go into the DataSet only after all five queries succeed, so the caller gets
            // the full set or null, never a partial one.
            DataSet loDs = new DataSet();
            // Declared outside the try block so the catch handler can log the SQL that was being
            // built or run when the failure happened; it stays empty if the failure comes before
            // the first query.
            string lcStrsql = "";

            try
            {

                // The caller must open the connection first. If it is not open, the text from
                // string table entry 1 is stored and null is returned, and the connection state is
                // left as it was.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // A 32-bit process on a 64-bit operating system is rejected with the message from
                // entry 205. Unlike the check above, this exit closes the connection, so the
                // caller must reopen it before retrying.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!(Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Both arguments are escaped once, before any SQL is built, and every later query
                // reuses the escaped values. EscapeLiteral leaves null as null, and C#
                // concatenates a null string as empty text.
                tcClientcode = EscapeLiteral(tcClientcode);
                tcBranchcode = EscapeLiteral(tcBranchcode);

                //Comma separated sub branch codes
                string lcSubbranch = "";
                string lcSubbranchFilter = "";
                // A sub-branch restriction is built only when gcBranchid is non-null, starts with
                // "B" and is not exactly "BTOP". In every other case lcSubbranch stays empty and
                // the second query gets no extra clause. An empty gcBranchid makes Substring
                // throw, which sends control to the catch handler and returns null.
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "B")
                    {
                        if (loLdcommon.gcBranchid != "BTOP")
                        {
                            // When gnSubho is 1, the clause is an IN list built from the
                            // gaSubbranchho array. Otherwise it becomes a single-branch clause
                            // built from gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {//Get all sub branch codes
                                // This starting value is never used, because the for loop below
                                // sets i to 0 before its first pass.
                                int i = 1;

                                lcSubbranch = "    and t.sub_branch_code in ('";
                                // Each pass appends one code between the fragments from entries
                                // 13116 and 375, then decides whether to add a separator or close
                                // the list. Trace for {"S1","S2",""}: S1 is added and ",'" follows
                                // because S2 is non-blank. S2 is added and ")" closes the list
                                // because the next entry is blank. The loop then breaks, so the
                                // blank entry is never added.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i += 1)
                                {
                                    lcSubbranch = lcSubbranch + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                                    // Looks ahead one element. Another non-blank code gets a
                                    // separator, a blank one closes the list early, and reaching
                                    // the last element closes it normally.
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        // Trim means an entry made only of spaces counts as blank
                                        // and ends the list, just as an empty string does.
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcSubbranch += ",'";
                                        }
                                        else
                                        {
                                            lcSubbranch += ")";
                                            // Stops at the first blank entry after the current
                                            // one. Codes placed after a blank slot in
                                            // gaSubbranchho are never included.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when the current element is the last in the
                                        // array, so a list with no blank entries is still closed.
                                        lcSubbranch += ")";
                                    }
                                }

                                // Action Customer Filter
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    i = 0;
                                    lcSubbranchFilter = lcSubbranchFilter + "    and t.sub_branch_code in ('";
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i += 1)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when family_customer_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when sub_family_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when dealer_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when current_sm_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when dealer_code='" + loLdcommon.gaSubbranchcode[i] + "' and current_sm_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when team_leader_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when introducer_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else
                                        {
                                            lcSubbranchFilter = lcSubbranchFilter + "         ,round(sum(case when relationship_code='" + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }

                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcSubbranchFilter += ",'";
                                            }
                                            else
                                            {
                                                lcSubbranchFilter += ")";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcSubbranchFilter += ")";
                                        }
                                    }



                                }
                            }
                            else
                            {
                                // Single-branch case: the clause uses the session's gcBranchcode,
                                // not the tcBranchcode argument. It is then appended to the second
                                // query in the same way as the IN list.
                                lcSubbranch = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }
                        }
                    }
                }

                // This section is for the financial year --------
                DataTable loDt_shareGroup;
                // First query, named "dt_knk". The statement is made of fixed string-table
                // fragments plus four spliced values: firm number, client code, branch code and
                // financial year. The fragments must stay in this order, because each spliced
                // value sits between the prefix fragment before it and the closing fragment after
                // it.
                loDt_shareGroup = new DataTable();  // Statement to fill data table from the data adapter 
                lcStrsql = string.Empty;
                lcStrsql += StringTable.ReadString(588063);
                lcStrsql += StringTable.ReadString(588142);
                lcStrsql += StringTable.ReadString(588259);
                lcStrsql += StringTable.ReadString(588292);
                lcStrsql += StringTable.ReadString(588405);
                lcStrsql += StringTable.ReadString(588561);
                lcStrsql += StringTable.ReadString(588600);
                lcStrsql += StringTable.ReadString(588699);
                lcStrsql += StringTable.ReadString(588259);
                lcStrsql += StringTable.ReadString(588768);
                lcStrsql += StringTable.ReadString(162521);
                lcStrsql += StringTable.ReadString(345492);
                lcStrsql += StringTable.ReadString(161903);
                lcStrsql += StringTable.ReadString(588885);
                lcStrsql += StringTable.ReadString(588259);
                lcStrsql += StringTable.ReadString(588768);
                lcStrsql += StringTable.ReadString(588954);
                lcStrsql += StringTable.ReadString(345492);
                lcStrsql += StringTable.ReadString(161903);
                lcStrsql += StringTable.ReadString(589057);
                lcStrsql += StringTable.ReadString(589134);
                // Each value is appended between a leading fragment and a closing fragment (375
                // here, 5646 after the numeric year). Inserting or moving a line between such a
                // pair changes where the value lands in the SQL.
                lcStrsql = lcStrsql + StringTable.ReadString(552819) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(589177) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(589238) + tcBranchcode + StringTable.ReadString(375);
                // The financial year is an integer, so ToString gives plain digits such as "2023".
                // It is not passed through EscapeLiteral.
                lcStrsql = lcStrsql + StringTable.ReadString(553060) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcStrsql += StringTable.ReadString(589303);
                lcStrsql += StringTable.ReadString(589326);

                // The adapter is stored on the shared object rather than in a local, and each
                // later query replaces it. After the method returns, the field holds the adapter
                // from the last query that was started.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
                // Fill runs the statement over gcConn and creates the table's columns from the
                // result shape. The returned row count is kept in iRecordCount, which each later
                // Fill overwrites.
                int iRecordCount = loLdcommon.moDataadapter.Fill(loDt_shareGroup);
                // Naming the table lets consumers look it up by name in the returned DataSet, as
                // well as by position.
                loDt_shareGroup.TableName = "dt_knk";

                DataTable loDt_data;
                // Second query, named "dt_data". It splices the financial year twice, the firm
                // number and the client code. Its row count is the one reported in the success
                // message.
                loDt_data = new DataTable();  // Statement to fill data table from the data adapter 
                lcStrsql = string.Empty;
                lcStrsql += StringTable.ReadString(589400);
                lcStrsql += StringTable.ReadString(589449);
                lcStrsql += StringTable.ReadString(589546);
                lcStrsql += StringTable.ReadString(589629);
                lcStrsql += StringTable.ReadString(589748);
                lcStrsql += StringTable.ReadString(589932);
                lcStrsql += StringTable.ReadString(590078);
                lcStrsql += StringTable.ReadString(590260);
                lcStrsql += StringTable.ReadString(590504);
                lcStrsql += StringTable.ReadString(590696);
                lcStrsql += StringTable.ReadString(590767);
                lcStrsql += StringTable.ReadString(590852);
                lcStrsql += StringTable.ReadString(590973);
                lcStrsql += StringTable.ReadString(591103);
                lcStrsql = lcStrsql + StringTable.ReadString(591249) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcStrsql += StringTable.ReadString(591346);
                lcStrsql += StringTable.ReadString(591423);
                lcStrsql += StringTable.ReadString(591548);
                lcStrsql = lcStrsql + StringTable.ReadString(591665) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(591750);
                lcStrsql += StringTable.ReadString(591750);
                lcStrsql = lcStrsql + StringTable.ReadString(591857) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                // Here the client code is spliced but the branch argument is not. Any branch
                // restriction on this query comes only from lcSubbranch appended further down.
                lcStrsql = lcStrsql + StringTable.ReadString(591948) + tcClientcode + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(592021);
                lcStrsql += StringTable.ReadString(592114);
                lcStrsql += StringTable.ReadString(592211);
                lcStrsql += StringTable.ReadString(592308);
                lcStrsql += StringTable.ReadString(592401);
                // lcSubbranch is appended with no wrapping fragments of its own. When the branch
                // conditions above were not met it is empty and adds nothing to the statement.
                lcStrsql = lcStrsql + StringTable.ReadString(592494) + lcSubbranch;
                lcStrsql += StringTable.ReadString(592525);
                lcStrsql += StringTable.ReadString(592560);
                lcStrsql += StringTable.ReadString(554282);
                lcStrsql += StringTable.ReadString(592625);
                lcStrsql += StringTable.ReadString(592740);
                lcStrsql += StringTable.ReadString(592851);
                lcStrsql += StringTable.ReadString(592972);
                lcStrsql += StringTable.ReadString(593053);

                // Replaces the first query's adapter on the shared field before filling the second
                // table.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
                iRecordCount = loLdcommon.moDataadapter.Fill(loDt_data);
                loDt_data.TableName = "dt_data";

                // end of financial year -------------------

                // This section is for period  --------
                DataTable loDt_data2;
                // Period section. Two statements share almost all of their fragments and differ
                // only where noted below.
                loDt_data2 = new DataTable();  // Statement to fill data table from the data adapter 
                // lcFilter, lcFirstvalue and lcSecondvalue come from the string table rather than
                // from the caller or the session. The same three values are spliced into both
                // period statements.
                string lcFilter = StringTable.ReadString(593129);
                string lcFirstvalue = StringTable.ReadString(593248);
                string lcSecondvalue = StringTable.ReadString(593253);
                lcStrsql = string.Empty;
                lcStrsql += StringTable.ReadString(593258);
                lcStrsql += StringTable.ReadString(593299);
                lcStrsql += StringTable.ReadString(593364);
                lcStrsql += StringTable.ReadString(593447);
                lcStrsql += StringTable.ReadString(346731);
                lcStrsql += StringTable.ReadString(593538);
                lcStrsql += StringTable.ReadString(369824);
                lcStrsql += StringTable.ReadString(347370);
                lcStrsql += StringTable.ReadString(168366);
                lcStrsql += StringTable.ReadString(593688);
                lcStrsql += StringTable.ReadString(593759);
                lcStrsql += StringTable.ReadString(593806);
                lcStrsql += StringTable.ReadString(142145);
                lcStrsql += StringTable.ReadString(593915);
                lcStrsql += StringTable.ReadString(594081);
                lcStrsql += StringTable.ReadString(594253);
                lcStrsql += StringTable.ReadString(594368);
                lcStrsql += StringTable.ReadString(594538);
                lcStrsql += StringTable.ReadString(594704);
                lcStrsql += StringTable.ReadString(594876);
                lcStrsql += StringTable.ReadString(594991);
                lcStrsql += StringTable.ReadString(407427);
                lcStrsql += StringTable.ReadString(347370);
                lcStrsql += StringTable.ReadString(142145);
                lcStrsql += StringTable.ReadString(593915);
                lcStrsql += StringTable.ReadString(595161);
                lcStrsql += StringTable.ReadString(594253);
                lcStrsql += StringTable.ReadString(595327);
                lcStrsql += StringTable.ReadString(594538);
                lcStrsql += StringTable.ReadString(595491);
                lcStrsql += StringTable.ReadString(594876);
                lcStrsql += StringTable.ReadString(595657);
                lcStrsql += StringTable.ReadString(407427);
                lcStrsql += StringTable.ReadString(595821);
                lcStrsql += StringTable.ReadString(315366);
                lcStrsql = lcStrsql + StringTable.ReadString(595940) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(596017) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(596090) + tcBranchcode + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(596159);
                lcStrsql = lcStrsql + StringTable.ReadString(596331) + lcFirstvalue + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(596454);
                lcStrsql = lcStrsql + StringTable.ReadString(596553) + lcSecondvalue + StringTable.ReadString(375);
                // The first half of the statement uses the first value of lcFilter.
                lcStrsql = lcStrsql + StringTable.ReadString(596630) + lcFilter + StringTable.ReadString(5646);
                lcStrsql += StringTable.ReadString(596709);
                lcStrsql += StringTable.ReadString(596790);
                lcStrsql += StringTable.ReadString(596829);
                lcStrsql += StringTable.ReadString(596894);
                lcStrsql += StringTable.ReadString(17069);
                // lcFilter is reassigned partway through the build. The second half of this
                // statement (spliced further down) gets a different filter value from the first
                // half, even though the same variable is used.
                lcFilter = StringTable.ReadString(596961);
                lcStrsql += StringTable.ReadString(597088);
                lcStrsql += StringTable.ReadString(597127);
                lcStrsql += StringTable.ReadString(597198);
                lcStrsql += StringTable.ReadString(597291);
                lcStrsql += StringTable.ReadString(597392);
                lcStrsql += StringTable.ReadString(597443);
                lcStrsql += StringTable.ReadString(597607);
                lcStrsql += StringTable.ReadString(82370);
                lcStrsql += StringTable.ReadString(597702);
                lcStrsql += StringTable.ReadString(597832);
                lcStrsql += StringTable.ReadString(597986);
                lcStrsql += StringTable.ReadString(597832);
                lcStrsql += StringTable.ReadString(199750);
                lcStrsql += StringTable.ReadString(598116);
                lcStrsql += StringTable.ReadString(84194);
                lcStrsql += StringTable.ReadString(598219);
                lcStrsql += StringTable.ReadString(378439);
                lcStrsql += StringTable.ReadString(598276);
                lcStrsql += StringTable.ReadString(598353);
                lcStrsql += StringTable.ReadString(598406);
                lcStrsql += StringTable.ReadString(598525);
                lcStrsql += StringTable.ReadString(598596);
                lcStrsql += StringTable.ReadString(598826);
                lcStrsql += StringTable.ReadString(598968);
                lcStrsql += StringTable.ReadString(599164);
                lcStrsql += StringTable.ReadString(599404);
                lcStrsql += StringTable.ReadString(599598);
                lcStrsql += StringTable.ReadString(598826);
                lcStrsql += StringTable.ReadString(598968);
                lcStrsql += StringTable.ReadString(599828);
                lcStrsql += StringTable.ReadString(599404);
                lcStrsql += StringTable.ReadString(179060);
                lcStrsql += StringTable.ReadString(179137);
                lcStrsql += StringTable.ReadString(600068);
                lcStrsql += StringTable.ReadString(384185);
                lcStrsql += StringTable.ReadString(600198);
                lcStrsql += StringTable.ReadString(600271);
                lcStrsql += StringTable.ReadString(600503);
                lcStrsql += StringTable.ReadString(600639);
                lcStrsql += StringTable.ReadString(600879);
                lcStrsql += StringTable.ReadString(601121);
                lcStrsql += StringTable.ReadString(601359);
                lcStrsql += StringTable.ReadString(601591);
                lcStrsql += StringTable.ReadString(601735);
                lcStrsql += StringTable.ReadString(601975);
                lcStrsql += StringTable.ReadString(602217);
                lcStrsql += StringTable.ReadString(205137);
                lcStrsql += StringTable.ReadString(176074);
                lcStrsql += StringTable.ReadString(602455);
                lcStrsql += StringTable.ReadString(602576);
                lcStrsql += StringTable.ReadString(602657);
                lcStrsql = lcStrsql + StringTable.ReadString(602724) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(602811) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(602894) + tcBranchcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(602973) + lcFirstvalue + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(603111) + lcSecondvalue + StringTable.ReadString(375);
                // This splice uses the value assigned to lcFilter partway through the build, not
                // the one spliced into the first half.
                lcStrsql = lcStrsql + StringTable.ReadString(603198) + lcFilter + StringTable.ReadString(5646);
                lcStrsql += StringTable.ReadString(603297);
                lcStrsql += StringTable.ReadString(603533);
                lcStrsql += StringTable.ReadString(603644);
                lcStrsql += StringTable.ReadString(603780);
                lcStrsql += StringTable.ReadString(603823);
                lcStrsql += StringTable.ReadString(603896);
                lcStrsql += StringTable.ReadString(603971);
                lcStrsql += StringTable.ReadString(603994);
                lcStrsql += StringTable.ReadString(604144);
                lcStrsql += StringTable.ReadString(604330);
                lcStrsql += StringTable.ReadString(604520);
                lcStrsql += StringTable.ReadString(604567);
                lcStrsql += StringTable.ReadString(604642);
                lcStrsql += StringTable.ReadString(604761);
                lcStrsql += StringTable.ReadString(604888);
                lcStrsql += StringTable.ReadString(604919);

                // Fills the table named "dt_data2" from the statement built above.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
                iRecordCount = loLdcommon.moDataadapter.Fill(loDt_data2);
                loDt_data2.TableName = "dt_data2";

                DataTable loDt_data3;
                loDt_data3 = new DataTable();  // Statement to fill data table from the data adapter 
                // Restores lcFilter to its first value. Without this line, the third query's first
                // half would pick up the value assigned partway through the previous build.
                lcFilter = StringTable.ReadString(593129);
                lcStrsql = string.Empty;
                lcStrsql += StringTable.ReadString(593258);
                lcStrsql += StringTable.ReadString(593299);
                lcStrsql += StringTable.ReadString(593364);
                lcStrsql += StringTable.ReadString(593447);
                lcStrsql += StringTable.ReadString(346731);
                lcStrsql += StringTable.ReadString(593538);
                lcStrsql += StringTable.ReadString(369824);
                lcStrsql += StringTable.ReadString(347370);
                lcStrsql += StringTable.ReadString(168366);
                lcStrsql += StringTable.ReadString(593688);
                lcStrsql += StringTable.ReadString(593759);
                lcStrsql += StringTable.ReadString(593806);
                lcStrsql += StringTable.ReadString(142145);
                lcStrsql += StringTable.ReadString(593915);
                lcStrsql += StringTable.ReadString(594081);
                lcStrsql += StringTable.ReadString(594253);
                lcStrsql += StringTable.ReadString(594368);
                lcStrsql += StringTable.ReadString(594538);
                lcStrsql += StringTable.ReadString(594704);
                lcStrsql += StringTable.ReadString(594876);
                lcStrsql += StringTable.ReadString(594991);
                lcStrsql += StringTable.ReadString(407427);
                lcStrsql += StringTable.ReadString(347370);
                lcStrsql += StringTable.ReadString(142145);
                lcStrsql += StringTable.ReadString(593915);
                lcStrsql += StringTable.ReadString(595161);
                lcStrsql += StringTable.ReadString(594253);
                lcStrsql += StringTable.ReadString(595327);
                lcStrsql += StringTable.ReadString(594538);
                lcStrsql += StringTable.ReadString(595491);
                lcStrsql += StringTable.ReadString(594876);
                lcStrsql += StringTable.ReadString(595657);
                lcStrsql += StringTable.ReadString(407427);
                lcStrsql += StringTable.ReadString(595821);
                // One of only two fragments that differ from the previous statement (the other is
                // at the matching spot in the second half). All other fragments are shared, so a
                // change to a shared fragment affects both period tables.
                lcStrsql += StringTable.ReadString(605075);
                lcStrsql = lcStrsql + StringTable.ReadString(595940) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(596017) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(596090) + tcBranchcode + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(596159);
                lcStrsql = lcStrsql + StringTable.ReadString(596331) + lcFirstvalue + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(596454);
                lcStrsql = lcStrsql + StringTable.ReadString(596553) + lcSecondvalue + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(596630) + lcFilter + StringTable.ReadString(5646);
                lcStrsql += StringTable.ReadString(596709);
                lcStrsql += StringTable.ReadString(596790);
                lcStrsql += StringTable.ReadString(596829);
                lcStrsql += StringTable.ReadString(596894);
                lcStrsql += StringTable.ReadString(17069);
                // Same mid-build reassignment as in the previous statement, so both halves of this
                // query use the same pair of filter values as before.
                lcFilter = StringTable.ReadString(596961);
                lcStrsql += StringTable.ReadString(597088);
                lcStrsql += StringTable.ReadString(597127);
                lcStrsql += StringTable.ReadString(597198);
                lcStrsql += StringTable.ReadString(597291);
                lcStrsql += StringTable.ReadString(597392);
                lcStrsql += StringTable.ReadString(597443);
                lcStrsql += StringTable.ReadString(597607);
                lcStrsql += StringTable.ReadString(82370);
                lcStrsql += StringTable.ReadString(597702);
                lcStrsql += StringTable.ReadString(597832);
                lcStrsql += StringTable.ReadString(597986);
                lcStrsql += StringTable.ReadString(597832);
                lcStrsql += StringTable.ReadString(199750);
                lcStrsql += StringTable.ReadString(598116);
                lcStrsql += StringTable.ReadString(84194);
                lcStrsql += StringTable.ReadString(598219);
                lcStrsql += StringTable.ReadString(378439);
                lcStrsql += StringTable.ReadString(598276);
                lcStrsql += StringTable.ReadString(598353);
                lcStrsql += StringTable.ReadString(598406);
                lcStrsql += StringTable.ReadString(598525);
                lcStrsql += StringTable.ReadString(598596);
                lcStrsql += StringTable.ReadString(598826);
                lcStrsql += StringTable.ReadString(598968);
                lcStrsql += StringTable.ReadString(599164);
                lcStrsql += StringTable.ReadString(599404);
                lcStrsql += StringTable.ReadString(599598);
                lcStrsql += StringTable.ReadString(598826);
                lcStrsql += StringTable.ReadString(598968);
                lcStrsql += StringTable.ReadString(599828);
                lcStrsql += StringTable.ReadString(599404);
                lcStrsql += StringTable.ReadString(179060);
                lcStrsql += StringTable.ReadString(179137);
                lcStrsql += StringTable.ReadString(600068);
                lcStrsql += StringTable.ReadString(384185);
                lcStrsql += StringTable.ReadString(600198);
                lcStrsql += StringTable.ReadString(600271);
                lcStrsql += StringTable.ReadString(600503);
                lcStrsql += StringTable.ReadString(600639);
                lcStrsql += StringTable.ReadString(600879);
                lcStrsql += StringTable.ReadString(601121);
                lcStrsql += StringTable.ReadString(601359);
                lcStrsql += StringTable.ReadString(601591);
                lcStrsql += StringTable.ReadString(601735);
                lcStrsql += StringTable.ReadString(601975);
                lcStrsql += StringTable.ReadString(602217);
                lcStrsql += StringTable.ReadString(205137);
                lcStrsql += StringTable.ReadString(176074);
                lcStrsql += StringTable.ReadString(602455);
                lcStrsql += StringTable.ReadString(602576);
                // The second differing fragment. Apart from this one and the one in the first
                // half, this statement matches the previous one.
                lcStrsql += StringTable.ReadString(605176);
                lcStrsql = lcStrsql + StringTable.ReadString(602724) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(602811) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(602894) + tcBranchcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(602973) + lcFirstvalue + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(603111) + lcSecondvalue + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(603198) + lcFilter + StringTable.ReadString(5646);
                lcStrsql += StringTable.ReadString(603297);
                lcStrsql += StringTable.ReadString(603533);
                lcStrsql += StringTable.ReadString(603644);
                lcStrsql += StringTable.ReadString(603780);
                lcStrsql += StringTable.ReadString(603823);
                lcStrsql += StringTable.ReadString(603896);
                lcStrsql += StringTable.ReadString(603971);
                lcStrsql += StringTable.ReadString(603994);
                lcStrsql += StringTable.ReadString(604144);
                lcStrsql += StringTable.ReadString(604330);
                lcStrsql += StringTable.ReadString(604520);
                lcStrsql += StringTable.ReadString(604567);
                lcStrsql += StringTable.ReadString(604642);
                lcStrsql += StringTable.ReadString(604761);
                lcStrsql += StringTable.ReadString(604888);
                lcStrsql += StringTable.ReadString(604919);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
                iRecordCount = loLdcommon.moDataadapter.Fill(loDt_data3);
                // Unlike the other tables, this one takes its name from the string table, so
                // consumers that look it up by name must use that entry's text.
                loDt_data3.TableName = StringTable.ReadString(605291);

                //end of period data-------

                DataTable loDt_data4;
                // Last query. It splices firm number, client code and branch code twice, once into
                // each part of the statement, and adds the current date.
                loDt_data4 = new DataTable();  // Statement to fill data table from the data adapter 
                lcStrsql = string.Empty;
                lcStrsql += StringTable.ReadString(605322);
                lcStrsql += StringTable.ReadString(605365);
                lcStrsql += StringTable.ReadString(605543);
                lcStrsql += StringTable.ReadString(605604);
                lcStrsql += StringTable.ReadString(605691);
                lcStrsql += StringTable.ReadString(605816);
                lcStrsql += StringTable.ReadString(605937);
                lcStrsql += StringTable.ReadString(606050);
                lcStrsql += StringTable.ReadString(606188);
                lcStrsql += StringTable.ReadString(606307);
                lcStrsql += StringTable.ReadString(606434);
                lcStrsql += StringTable.ReadString(606529);
                lcStrsql += StringTable.ReadString(606652);
                lcStrsql = lcStrsql + StringTable.ReadString(606759) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(606826) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(606891) + tcBranchcode + StringTable.ReadString(375);
                lcStrsql += StringTable.ReadString(606946);
                lcStrsql += StringTable.ReadString(606963);
                lcStrsql += StringTable.ReadString(607012);
                lcStrsql += StringTable.ReadString(607168);
                lcStrsql += StringTable.ReadString(605604);
                lcStrsql += StringTable.ReadString(607245);
                lcStrsql += StringTable.ReadString(607379);
                lcStrsql += StringTable.ReadString(606434);
                lcStrsql += StringTable.ReadString(607502);
                lcStrsql += StringTable.ReadString(607634);
                lcStrsql = lcStrsql + StringTable.ReadString(607749) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(607824) + tcClientcode + StringTable.ReadString(375);
                lcStrsql = lcStrsql + StringTable.ReadString(607891) + tcBranchcode + StringTable.ReadString(375);
                // The date comes from the local clock at call time, formatted with the pattern in
                // string table entry 435. Two calls made either side of midnight therefore send
                // different dates and can return different rows.
                lcStrsql = lcStrsql + StringTable.ReadString(607948) + DateTime.Now.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcStrsql += StringTable.ReadString(608031);
                lcStrsql += StringTable.ReadString(608046);
                lcStrsql += StringTable.ReadString(608238);
                lcStrsql += StringTable.ReadString(608321);
                lcStrsql += StringTable.ReadString(608448);

                // The last adapter assigned. It stays on moDataadapter after the method returns.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
                iRecordCount = loLdcommon.moDataadapter.Fill(loDt_data4);
                loDt_data4.TableName = StringTable.ReadString(608501);

                // The connection is closed on success as well, so the session's connection is
                // never left open when this method returns.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Only the second query's row count is reported. For example, 12 rows in dt_data
                // gives "Data loaded successfully : Total 12", whatever the other four tables
                // hold.
                loLdcommon.gcErrormessage = "Data loaded successfully : Total " + loDt_data.Rows.Count.ToString();

                // The order in the DataSet differs from the order the queries ran: index 0 is
                // dt_knk, 1 is the third query's table, 2 is dt_data, 3 is dt_data2 and 4 is the
                // last query's table. Consumers reading by index depend on this order.
                loDs.Tables.Add(loDt_shareGroup);
                loDs.Tables.Add(loDt_data3);
                loDs.Tables.Add(loDt_data);
                loDs.Tables.Add(loDt_data2);
                loDs.Tables.Add(loDt_data4);

                return loDs;


            }

            catch (System.Exception loExc)
            {
                // Stays 0 when the stack trace carries no line information, so the logged message
                // still has a number.
                int lnLineNumber = 0;
                if (Regex.IsMatch(loExc.StackTrace, @":line [0-9]*$"))
                {
                    if (Regex.Match(loExc.StackTrace, @":line [0-9]*$").Index > 0)
                    {
                        int.TryParse(Regex.Match(loExc.StackTrace, @":line [0-9]*$").Value.Substring(6), out lnLineNumber);
                    }
                }

                // Overwrites any earlier message on the shared object with the exception text, the
                // method's name and the parsed line number.
                loLdcommon.gcErrormessage = "Error loadmastersetup   : " + loExc.Message + Environment.NewLine + "SQL Query = " + MethodBase.GetCurrentMethod().Name + "Line No :: " + lnLineNumber.ToString();
                // Logs the full stack trace, the firm number, the user id and lcStrsql. lcStrsql
                // holds the statement being built or run at failure time, or is empty if the
                // failure came before the first query.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loExc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcStrsql);

                // Closes the connection on failure too, which matches the success path.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Null tells the caller that gcErrormessage holds the reason. Any tables already
                // filled are dropped, because none were added to the DataSet yet.
                return null;
            }

        }
        #endregion

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal. For example,
        /// "O'Neil" becomes "O''Neil", which Oracle reads back as O'Neil.
        /// </summary>
        private static string EscapeLiteral(string tcValue)
        {
            // Null passes through unchanged instead of throwing, and values with no quotes come
            // back with the same content.
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
