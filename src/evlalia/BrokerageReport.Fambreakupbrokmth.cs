/*
 * Assembles an Oracle query from StringTable fragments and fills a DataTable named SUPERADMIN
 * through an adapter on the caller's connection. Fambreakupbrokmth first checks the connection,
 * the process bitness and six non-decreasing brokerage thresholds, and splices those thresholds
 * into the slab columns. It then builds firm, branch and product conditions for three trade
 * sources, and BuildBranchFilter supplies each source's branch and group restrictions from
 * loLdcommon's login settings. SqlText turns lists of fragment ids into text for almost every
 * piece. The finally block disposes and nulls both the adapter and gcConn, so each connection
 * serves a single call.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Resources;

namespace evlalia
{
    public partial class BrokerageReport : Business.BllDisposable
    {
#region Brokerage By Family Summary and detail
        /// <summary>
        /// Returns null with gcErrormessage set when a check fails or the query throws, and
        /// otherwise returns the filled rows. The six thresholds must not all be zero and must
        /// never decrease; equal neighbours pass because only a strictly smaller value is rejected.
        /// For example, 0.1, 0.2, 0.2, 0.3, 0, 0 fails at the fifth value, since 0 is below 0.3,
        /// while 0, 0, 0, 0, 0, 0.5 passes.
        /// </summary>
        public DataTable Fambreakupbrokmth(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter
                                                                     , string tcProductFilter, double tnFirstbrok, double tnSecondbrok
                                                                     , double tnThirdbrok, double tnFourthbrok, double tnFifthbrok, double tnSixthbrok, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared before the try so that the catch can log the partly built query.
            string cssql = null;

            try
            {
                // Early returns inside the try still run finally, which disposes gcConn and sets
                // it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection error please check and try again.";
                    return null;
                }

                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Executing Application is 32bit process \r\n Please Change to 64 bit process";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The non-short-circuit & evaluates all six comparisons. The else-if chain then
                // stops at the first pair that is out of order, so only one message is reported
                // even when several pairs are wrong.
                if (tnFirstbrok == 0 & tnSecondbrok == 0 & tnThirdbrok == 0 & tnFourthbrok == 0 & tnFifthbrok == 0 & tnSixthbrok == 0)
                {
                    loLdcommon.gcErrormessage = "Atleast Enter One Brokerage";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;

                }
                else if ((tnSecondbrok < tnFirstbrok))
                {
                    loLdcommon.gcErrormessage = "Second Brokerage value should be greater than First Brokerage value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                else if ((tnThirdbrok < tnSecondbrok))
                {
                    loLdcommon.gcErrormessage = "Third Brokerage value should be greater than Second Brokerage value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                else if ((tnFourthbrok < tnThirdbrok))
                {
                    loLdcommon.gcErrormessage = "Fourth Brokerage value should be greater than Third Brokerage value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                else if ((tnFifthbrok < tnFourthbrok))
                {
                    loLdcommon.gcErrormessage = "Fifth Brokerage value should be greater than Fourth Brokerage value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                else if ((tnSixthbrok < tnFifthbrok))
                {
                    loLdcommon.gcErrormessage = "Sixth Brokerage value should be greater than Fifth Brokerage value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }


                // Conditions come in threes, one per trade source, each written against that
                // source's alias: a, r and jn for firms; a plus two StringTable-built forms for
                // branches; a, r and b for products.
                DataTable laDataattable = new DataTable();
                string lcFirmwhere = "";
                string lcRecfirmwhere = "";
                string lcArb_firmwhere = "";
                string lcSubbranchwhere = "";
                string lcRecsubbranchwhere = "";
                string lcArb_subbranchwhere = "";
                string lcproductfilter = "";
                string lcftwproductfilter = "";
                string lcpaproductfilter = "";

                if (tcFirmfilter.Trim() != string.Empty)
                {
                    // Besides the IN list, each firm condition excludes the single firm_cd value
                    // written in the literal. Every ~ in EscapeFilterList's output becomes ',' so
                    // if it returns 'A~B' the list reads 'A','B'.
                    lcFirmwhere = lcFirmwhere + " and firm_cd<>'N999999' and am_firmcd in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                    lcRecfirmwhere = lcRecfirmwhere + " and r.firm_cd<>'N999999' and r.am_firmcd in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                    lcArb_firmwhere = lcArb_firmwhere + " and jn.firmcd<>'N999999' and jn.am_firmcd in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                }

                if (tcBranchFilter.Trim() != string.Empty)
                {
                    lcSubbranchwhere = lcSubbranchwhere + " and a.parent_code in (" + EscapeFilterList(tcBranchFilter).Replace("~", "','") + ")";
                    // The second and third branch conditions take both their prefix and their
                    // separator from StringTable, so their shape is decided by those entries.
                    lcRecsubbranchwhere = lcRecsubbranchwhere + SqlText(769806) + EscapeFilterList(tcBranchFilter).Replace("~", SqlText(769851)) + ")";
                    lcArb_subbranchwhere = lcArb_subbranchwhere + SqlText(769894) + EscapeFilterList(tcBranchFilter).Replace("~", SqlText(769957)) + ")";
                }

                if (tcProductFilter.Trim() != string.Empty)
                {
                    // The product conditions compare substr3 of isttype for aliases a, r and b,
                    // and close with fragment 5720 instead of a literal parenthesis.
                    lcproductfilter = lcproductfilter + " and substr3(a.isttype,1,3) in (" + EscapeFilterList(tcProductFilter).Replace("~", "','") + SqlText(5720);
                    lcftwproductfilter = lcftwproductfilter + " and substr3(r.isttype,1,3) in (" + EscapeFilterList(tcProductFilter).Replace("~", "','") + SqlText(5720);
                    lcpaproductfilter = lcpaproductfilter + " and substr3(b.isttype,1,3) in (" + EscapeFilterList(tcProductFilter).Replace("~", "','") + SqlText(5720);
                }

                cssql = "";

                // brokerage slab columns
                cssql = cssql + SqlText(1448905, 1463895, 1463984, 1464081, 1464178, 1464259, 1464340, 1464421, 588259, 1448982);
                // The slab columns are built in pairs of bounds. The first band uses tnFirstbrok
                // for both of its column pairs. Each middle band writes the higher threshold after
                // 1449109 and the lower one after 1449524 or 1449757. The last columns use
                // tnSixthbrok alone after 1449757. Each value is inserted through
                // double.ToString(), so it is formatted with the current culture's number format.
                cssql = cssql + SqlText(1449109) + tnFirstbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449217, 588259, 1449282);
                cssql = cssql + SqlText(1449109) + tnFirstbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449457, 588259, 1448982);
                cssql = cssql + SqlText(1449109) + tnSecondbrok.ToString() + SqlText(5646);
                cssql = cssql + SqlText(1449524) + tnFirstbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449625, 588259, 1449282);
                cssql = cssql + SqlText(1449109) + tnSecondbrok.ToString() + SqlText(5646);
                cssql = cssql + SqlText(1449524) + tnFirstbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449690, 588259, 1448982);
                cssql = cssql + SqlText(1449109) + tnThirdbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnSecondbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449850, 588259, 1449282);
                cssql = cssql + SqlText(1449109) + tnThirdbrok.ToString() + SqlText(5646);
                cssql = cssql + SqlText(1449524) + tnSecondbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449917, 588259, 1448982);
                cssql = cssql + SqlText(1449109) + tnFourthbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnThirdbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1449986, 588259, 1449282);
                cssql = cssql + SqlText(1449109) + tnFourthbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnThirdbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450053, 588259, 1448982);
                cssql = cssql + SqlText(1449109) + tnFifthbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnFourthbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450122, 588259, 1449282);
                cssql = cssql + SqlText(1449109) + tnFifthbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnFourthbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450191, 588259, 1448982);
                cssql = cssql + SqlText(1449109) + tnSixthbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnFifthbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450262, 588259, 1449282);
                cssql = cssql + SqlText(1449109) + tnSixthbrok.ToString() + SqlText(365262);
                cssql = cssql + SqlText(1449757) + tnFifthbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450331, 588259, 1448982);
                cssql = cssql + SqlText(1449757) + tnSixthbrok.ToString() + SqlText(1449204);
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450402, 588259, 1449282);
                cssql = cssql + SqlText(1449757) + tnSixthbrok.ToString() + SqlText(1449204);
                // This closes the slab columns and opens the body that the three trade sources are
                // appended to; the ids must stay in this order.
                cssql = cssql + SqlText(1449414, 588561, 779610, 1450471, 1165683, 1458403, 1464502, 1464577, 1458601, 1464668, 1464759, 1464834, 1464909, 1464984, 1458672);

                // first trade source
                string lcBranchwhere;
                string lcGroupwhere;
                // Each source gets its own branch and group restriction, differing only in the two
                // prefix ids passed to BuildBranchFilter. Both outputs are empty when the login
                // settings call for no restriction.
                BuildBranchFilter(loLdcommon, 364370, 365055, out lcBranchwhere, out lcGroupwhere);
                cssql = cssql + SqlText(1439916, 1465059, 1458958, 44755, 44534, 1465295, 1465358, 1465435, 1465520, 1465605, 1465688, 1459174, 1459338, 1447562, 1465771, 1465892);
                // The date format string is read from fragment 435, and each bound is closed by
                // fragment 65816.
                cssql = cssql + SqlText(777646) + tdStartdate.ToString(SqlText(435)) + SqlText(65816);
                cssql = cssql + SqlText(777723) + tdEnddate.ToString(SqlText(435)) + SqlText(65816);
                cssql = cssql + lcFirmwhere + SqlText(1452257);
                cssql = cssql + SqlText(394833) + lcSubbranchwhere + lcproductfilter + SqlText(5646);
                cssql = cssql + SqlText(753002, 1459621, 1466026, 1466127, 1466216, 1466311, 1466398, 1466513, 1466614);
                // The branch and group restrictions follow fragment 1466748 with no separator of
                // their own. Their leading text comes from the StringTable prefixes that
                // BuildBranchFilter puts at the start of each fragment.
                cssql = cssql + SqlText(1466748) + lcBranchwhere + lcGroupwhere;
                cssql = cssql + SqlText(766228, 1459967, 1466865, 1466908, 1466951, 1466998, 1467061, 1467124, 1467185, 1467246, 764458);

                // second trade source
                string lcRecbranchwhere;
                string lcRecgroupwhere;
                BuildBranchFilter(loLdcommon, 637286, 637321, out lcRecbranchwhere, out lcRecgroupwhere);
                // The second source has the same layout as the first, with the r-alias firm and
                // product conditions and the StringTable-built branch condition.
                cssql = cssql + SqlText(1467287, 1460328, 883886, 883949, 1467531, 1467592, 1467667, 1467750, 1467833, 1467914, 1460544, 1460667, 1460746, 1460962, 1461067, 1467995, 1465892);
                cssql = cssql + SqlText(1441696) + tdStartdate.ToString(SqlText(435)) + SqlText(65816);
                cssql = cssql + SqlText(1468125) + tdEnddate.ToString(SqlText(435)) + SqlText(65816);
                cssql = cssql + lcRecfirmwhere + SqlText(5646);
                cssql = cssql + SqlText(1468202) + lcRecsubbranchwhere + lcftwproductfilter;
                cssql = cssql + SqlText(1468299, 1468388, 1468493, 1468590, 1468675, 1468766, 1468849, 1468960, 1469057);
                cssql = cssql + SqlText(1469187) + lcRecbranchwhere + lcRecgroupwhere;
                cssql = cssql + SqlText(766228, 1461546, 1466865, 1466908, 1466951, 1466998, 1467061, 1467124, 1467185, 1467246, 764458);

                // third trade source
                string lcArbbranchwhere;
                string lcArbgroupwhere;
                BuildBranchFilter(loLdcommon, 1375874, 1375927, out lcArbbranchwhere, out lcArbgroupwhere);
                // The third source places the jn firm condition, the third branch condition and
                // the b-alias product condition together, just before fragment 5646.
                cssql = cssql + SqlText(1469300, 1461763, 883886, 883949, 1467531, 1467592, 1467667, 1467750, 1467833, 1467914, 1461895, 1461940, 1469532, 1465892);
                cssql = cssql + SqlText(1393884) + tdStartdate.ToString(SqlText(435)) + SqlText(65816);
                cssql = cssql + SqlText(1462191) + tdEnddate.ToString(SqlText(435)) + SqlText(65816);
                cssql = cssql + lcArb_firmwhere + lcArb_subbranchwhere + lcpaproductfilter + SqlText(5646);
                cssql = cssql + SqlText(1462280, 1462385, 1469682, 1469781, 1469868, 1469961, 1470046, 1470159, 1470258);
                cssql = cssql + SqlText(1470390) + lcArbbranchwhere + lcArbgroupwhere;
                cssql = cssql + SqlText(766228, 1462718, 1466865, 1466908, 1466951, 1466998, 1467061, 1467124, 1467185, 1470505, 530225, 1462906);
                // These closing fragments take no parameters and end the statement after the third
                // source.
                cssql = cssql + SqlText(1470566, 1470627, 1470686, 1470755, 1470824, 1470885, 1470946, 1471007, 1471094, 1471167, 1471244, 1471327, 1471410, 1471485, 1471560, 1471635);
                cssql = cssql + SqlText(46884, 1471710, 1471791, 1471832, 1471869, 1471908, 1471947, 1471990, 1472039, 1472084, 1472131, 1472178, 1472223);

                loLdcommon.moDataadapter = new OracleDataAdapter(cssql, loLdcommon.gcConn);
                int i = default;
                // Fill's return value, the number of rows added, goes to i. The count reported on
                // the next lines is read from the table itself, for example "fetched record=15",
                // so gcErrormessage is set on success and only a null return marks a failure.
                i = loLdcommon.moDataadapter.Fill(laDataattable);
                laDataattable.TableName = "SUPERADMIN";
                loLdcommon.gcErrormessage = "fetched record=" + laDataattable.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }


                cssql = null;
                // No sort or filter is set on DefaultView, so ToTable returns a new table with the
                // rows in fill order.
                return laDataattable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcNumericstring = string.Empty;
                // The location hint is taken only when the trace contains the literal
                // file-and-line marker. The hint is the text starting six characters after the
                // first occurrence of fragment 12089 and running to the end of the trace.
                if (Regex.IsMatch(ex.StackTrace, "bll_Ldbrok_message.cs:line"))
                {
                    if (Regex.Match(ex.StackTrace, "bll_Ldbrok_message.cs:line").Index > 0)
                    {
                        lcNumericstring = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "Error:" + ex.Message + Environment.NewLine + "Bll.dll Error found in :" + System.Reflection.MethodBase.GetCurrentMethod().Name + " At line:" + lcNumericstring;
                // The error is logged under the fixed name Bll_Exchange_Brokerage, together with
                // the firm filter and the SQL built so far.
                loLdcommon.WriteToErrorLog("Bll_Exchange_Brokerage", ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", cssql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // The adapter is disposed only when it is set, but gcConn is disposed without a
                // null check, so loLdcommon must arrive with gcConn assigned.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        #endregion

        /// <summary>
        /// Concatenates the StringTable entries for the given ids in argument order. Passing no ids
        /// returns an empty string, and a repeated id repeats its text; for example, SqlText(5646,
        /// 5646) yields that fragment twice.
        /// </summary>
        private static string SqlText(params int[] taIds)
        {
            string lcText = "";
            foreach (int lnId in taIds)
            {
                lcText = lcText + StringTable.ReadString(lnId);
            }
            return lcText;
        }

        /// <summary>
        /// Builds two restriction fragments from loLdcommon's login state: lcBranchwhere for the
        /// branch side, and lcGroupwhere, which is built only when gnSubho is 1. Both outputs start
        /// empty and stay empty when gcBranchid is null, when its first character is not fragment
        /// 13089, or when it equals fragment 13092. tnHoprefix and tnBranchprefix are fragment ids,
        /// so each trade source can supply its own column prefixes.
        /// </summary>
        private static void BuildBranchFilter(Ldcommon.ldclasslibrary loLdcommon, int tnHoprefix, int tnBranchprefix, out string lcBranchwhere, out string lcGroupwhere)
        {
            lcBranchwhere = "";
            lcGroupwhere = "";

            if (loLdcommon.gcBranchid == null)
            {
                return;
            }
            // Substring(0, 1) needs at least one character, so an empty gcBranchid throws
            // ArgumentOutOfRangeException, which the caller's catch turns into a null result.
            if (loLdcommon.gcBranchid.Substring(0, 1) != StringTable.ReadString(13089))
            {
                return;
            }
            if (loLdcommon.gcBranchid == StringTable.ReadString(13092))
            {
                return;
            }

            // When gnSubho is not 1, only gcBranchcode is used, wrapped in the tnBranchprefix
            // fragment and fragment 375, and the method returns before the group list is
            // considered.
            if (loLdcommon.gnSubho != 1)
            {
                lcBranchwhere = StringTable.ReadString(tnBranchprefix) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                return;
            }

            // Otherwise the gaSubbranchho entries are joined after the opening fragment 13103.
            // Each entry gets the tnHoprefix fragment before it and 375 after it. A non-blank next
            // entry adds separator 13149, while a blank next entry or the end of the array adds
            // closer 13158. For H1, H2, blank, H4 the list holds H1 and H2 and then stops,
            // dropping H4. The first entry is included even if blank, and a zero-length array
            // leaves only the opening fragment.
            lcBranchwhere = StringTable.ReadString(13103);
            for (int lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchho.Length - 1; lnIndex++)
            {
                lcBranchwhere = lcBranchwhere + StringTable.ReadString(tnHoprefix) + loLdcommon.gaSubbranchho[lnIndex] + StringTable.ReadString(375);
                if (lnIndex + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                {
                    if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != string.Empty)
                    {
                        lcBranchwhere = lcBranchwhere + StringTable.ReadString(13149);
                    }
                    else
                    {
                        lcBranchwhere = lcBranchwhere + StringTable.ReadString(13158);
                        break;
                    }
                }
                else
                {
                    lcBranchwhere = lcBranchwhere + StringTable.ReadString(13158);
                }
            }

            // The group list is built only when at least one of the six filter flags is 1. It runs
            // over gaSubbranchcode with the same join-and-stop-at-blank rule as the branch list.
            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1)
            {
                lcGroupwhere = lcGroupwhere + StringTable.ReadString(13103);
                for (int lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchcode.Length - 1; lnIndex++)
                {
                    int lnPrefix;
                    // The prefix comes from the first flag that is set, checked in the order
                    // gnFamilyfilter, gnSubFamilyfilter, gnDealerfilter, gnTeamleaderfilter,
                    // gnIntroducerfilter. The final else is reached only when gnRelationshipfilter
                    // is the flag set, because the enclosing check requires one flag. The choice
                    // is the same on every pass.
                    if (loLdcommon.gnFamilyfilter == 1)
                    {
                        lnPrefix = 13161;
                    }
                    else if (loLdcommon.gnSubFamilyfilter == 1)
                    {
                        lnPrefix = 13194;
                    }
                    else if (loLdcommon.gnDealerfilter == 1)
                    {
                        lnPrefix = 13233;
                    }
                    else if (loLdcommon.gnTeamleaderfilter == 1)
                    {
                        lnPrefix = 13380;
                    }
                    else if (loLdcommon.gnIntroducerfilter == 1)
                    {
                        lnPrefix = 13423;
                    }
                    else
                    {
                        lnPrefix = 13474;
                    }
                    lcGroupwhere = lcGroupwhere + StringTable.ReadString(lnPrefix) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.ReadString(375);

                    if (lnIndex + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                    {
                        if (loLdcommon.gaSubbranchcode[lnIndex + 1].Trim() != string.Empty)
                        {
                            lcGroupwhere = lcGroupwhere + StringTable.ReadString(13149);
                        }
                        else
                        {
                            lcGroupwhere = lcGroupwhere + StringTable.ReadString(13158);
                            break;
                        }
                    }
                    else
                    {
                        lcGroupwhere = lcGroupwhere + StringTable.ReadString(13158);
                    }
                }
            }
        }

    }

}
