/*
 * Builds and runs one Oracle query that groups indt_det rows by national, firm, zone, region and
 * branch, returning a DataTable or null with the reason left in loLdcommon.gcErrormessage.
 * Regionnationalranking first derives branch restrictions from session state on loLdcommon, then
 * assembles the SQL text piece by piece. Optional IN filters get their values from BindFilterList,
 * which adds named bind parameters to the same OracleCommand. Two scalar subqueries compute
 * buy_est_USD and buy_est_local, and the outer WHERE adds the branch, zone and region filters. The
 * connection on loLdcommon must already be open; after that check every exit path closes it, and
 * errors are logged with the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Data;
using System.Text.RegularExpressions;
using Business;

namespace quavalor
{
    public partial class dalderia : BllDisposable
    {
        /// <summary>
        /// Each tnEntire* flag set to 0 turns on an IN filter from the matching comma-separated
        /// tc*filter, and any other value skips it; tcProductfilter has no flag and applies
        /// whenever it is non-empty. Exchange, book type and product filters reach only the two
        /// subqueries, branch, zone and region only the outer query, and the firm filter reaches
        /// all three.
        /// </summary>
        public DataTable Regionnationalranking(ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter, int tnEntirebranch, string tcBranchfilter, int tnEntirefirm, string tcFirmFilter, int tnEntireExchange, string tcExchangefilter, int tnEntireBooktype, string tcBooktypefilter, string tcProductfilter)
        {
            // Declared outside the try so the catch block can log whatever SQL had been built
            // before a failure.
            var lcSqlStrg = string.Empty;
            var loTable = new DataTable();

            try
            {
                // buildSubQuery and origBuildsubquery always receive the same text, one per
                // subquery; lcBuildsubquery goes into the outer WHERE. All three stay empty when
                // no branch restriction applies.
                var buildSubQuery = string.Empty;
                var lcBuildsubquery = string.Empty;
                var origBuildsubquery = string.Empty;
                var loCommand = new OracleCommand();
                // Binding by name matches each parameter to the :fN placeholder that
                // BindFilterList wrote for it.
                loCommand.BindByName = true;

                // Nothing is closed here because the connection is not open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection not open";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected before any SQL is built; the
                // connection is closed and null returned.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "This is a 64 bit OS. The application needs to be set to Any CPU or x64.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close(); return null;
                }

                #region


                // Restrictions apply only when gcBranchid is non-null, starts with "6" and is not
                // "601"; otherwise no session branch predicate is added. An empty gcBranchid makes
                // Substring throw, which the catch turns into a null result.
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "6")
                    {
                        if (loLdcommon.gcBranchid != "601")
                        {
                            if (loLdcommon.gnSubho == 1)
                            {
                                int subCnt = 1;
                                buildSubQuery = "and b.fcbranch in (";
                                origBuildsubquery = "and b.fcbranch in (";
                                subCnt = 0;
                                // Trace: gaSubbranchho {"A","B",""} gives "and b.fcbranch in (
                                // 'A', 'B','XX')": the blank third entry adds 'XX' and the closing
                                // parenthesis, then stops the loop.
                                while (subCnt <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    buildSubQuery = buildSubQuery + " '" + loLdcommon.gaSubbranchho[subCnt] + "'" + ",";
                                    origBuildsubquery = origBuildsubquery + " '" + loLdcommon.gaSubbranchho[subCnt] + "'" + ",";
                                    if (subCnt + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        // Only the next entry is tested for blank, so the entry at
                                        // index 0 is always added, even when blank.
                                        if (loLdcommon.gaSubbranchho[subCnt + 1].Trim() != string.Empty)
                                        {
                                            buildSubQuery = buildSubQuery + " ";
                                            origBuildsubquery = origBuildsubquery + " ";
                                        }
                                        else
                                        {
                                            buildSubQuery = buildSubQuery + "'XX')";
                                            origBuildsubquery = origBuildsubquery + "'XX')";
                                            break;
                                        }
                                    }
                                    subCnt++;
                                }
                                // If the loop ran to the end without meeting a blank entry, the
                                // list still ends with a comma, so 'XX' and the parenthesis are
                                // added here. An empty array gives "and b.fcbranch in ('XX')".
                                if (!buildSubQuery.EndsWith(")"))
                                {
                                    buildSubQuery = buildSubQuery + "'XX')";
                                    origBuildsubquery = origBuildsubquery + "'XX')";
                                }

                                // The outer-query restriction is built only when at least one of
                                // these eight filter flags is 1.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    subCnt = 0;
                                    var lcZoneexclusion = string.Empty;
                                    lcBuildsubquery += "and b.fcbranch in (";
                                    subCnt = 0;
                                    while (subCnt <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        // The first flag set in this chain wins, and its order
                                        // differs from the condition above: current dealer and
                                        // cross dealer are tested before team leader and
                                        // introducer.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.fcbranchsourm from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.fcbranchsourm from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.fcbranchsourm from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.scdealer from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.fcbranchsourm from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                            // Cross-dealer mode also collects one zone exclusion
                                            // per branch code. These are kept apart and appended
                                            // only after the IN list is closed.
                                            lcZoneexclusion = lcZoneexclusion + " and b.sczone <> ( select a.fczone from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ") ";

                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.scteamleader from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcBuildsubquery = lcBuildsubquery + " ( select a.scirl from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";
                                        }
                                        else
                                        {
                                            // Given the guard above, this branch runs only when
                                            // gnRelationshipfilter is the sole flag set.
                                            lcBuildsubquery = lcBuildsubquery + " ( select fcbranch from indtfilter_tab a where a.fcbranch ='" + loLdcommon.gaSubbranchcode[subCnt] + "'" + ")" + ",";

                                        }

                                        // Same termination rule as the first loop: a blank next
                                        // entry closes the list with 'XX' and stops.
                                        if (subCnt + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[subCnt + 1].Trim() != string.Empty)
                                            {
                                                lcBuildsubquery = lcBuildsubquery + " ";
                                            }
                                            else
                                            {
                                                lcBuildsubquery = lcBuildsubquery + "'XX')";
                                                break;
                                            }
                                        }
                                        subCnt++;
                                    }
                                    if (!lcBuildsubquery.EndsWith(")"))
                                    {
                                        lcBuildsubquery = lcBuildsubquery + "'XX')";
                                    }
                                    // Two codes in cross-dealer mode give "and b.fcbranch in (
                                    // (select ...), (select ...),'XX')" followed by two "and
                                    // b.sczone <> (select ...)" clauses.
                                    lcBuildsubquery = lcBuildsubquery + lcZoneexclusion;
                                }

                            }
                            else
                            {
                                // When gnSubho is not 1, only the two subqueries are limited to
                                // gcBranchcode (plus 'XX'), and lcBuildsubquery stays empty.
                                buildSubQuery = "and indt_det.fcbranch in ('" + loLdcommon.gcBranchcode + "'" + ", 'XX') ";
                                origBuildsubquery = "and indt_det.fcbranch in ('" + loLdcommon.gcBranchcode + "'" + ", 'XX') ";
                            }
                        }
                    }

                }
               
                #endregion

                #region mainselect
                // Selected columns are display names; the codes they belong to appear in GROUP BY
                // and ORDER BY.
                lcSqlStrg = "select ";
                lcSqlStrg += "fmown.nationaltbl.nationalname national, ";
                lcSqlStrg += "fmown.firm_tab.scname firm, ";
                lcSqlStrg += "fmown.indt_det.fczone zone, ";
                lcSqlStrg += "fmown.zone_tab.scname zone_name, ";
                lcSqlStrg += "fmown.countryzonetbl.loccountryname country_name, ";
                lcSqlStrg += "fmown.region_tab.scname region_name, ";
                lcSqlStrg += "fmown.indt_det.fcbranch branch, ";
                lcSqlStrg += "fmown.branch_tab.scbranch branch_name, ";
                lcSqlStrg += "fmown.regionnationaltbl.nationalesdesc national_esc_desc, ";
                #region selectest
                lcSqlStrg += "( ";
                // decode turns a zero count into 1 so the division never divides by zero; with no
                // matching rows the sum is null, so the column is null.
                lcSqlStrg += "select sum(ddest_date) / decode(count(ddest_date),0,1,count(ddest_date)) ";
                lcSqlStrg += "from indt_det ";
                lcSqlStrg += "left join branch_tab on indt_det.fcbranch = branch_tab.fcbranch ";
                lcSqlStrg += "left join locale_tab on branch_tab.fccountry = locale_tab.fccountry ";
                lcSqlStrg += "left join borsecnote_tab on indt_det.ffborsecnote = borsecnote_tab.ffborsecnote ";
                lcSqlStrg += "left join stockexch_tab on indt_det.fcstockexch = stockexch_tab.fcstockexch ";
                lcSqlStrg += "left join currency_tab on stockexch_tab.fccurr = currency_tab.fccurr ";
                lcSqlStrg += "left join product_type on indt_det.fcproduct_type = product_type.fcproduct_type ";
                // The subquery's indt_det refers to its own FROM, not to the outer row, so every
                // returned row carries the same value.
                lcSqlStrg += "where fcind_status <> '4' ";
                lcSqlStrg += "and fcdealtype = 'B'    ";
                lcSqlStrg += "and indt_det.fcbranch = branch_tab.fcbranch ";
                lcSqlStrg += "and upper(fcstock) not like '%TBA%' ";
                lcSqlStrg += "and upper(fcstock) not like '%TO BE ASSIGNED%' ";
                // Dates are written as text literals in dd/MMM/yyyy form, so Oracle converts them
                // implicitly when comparing with ddest_date.
                lcSqlStrg += "and ddest_date between '" + tdStartdate.ToString("dd/MMM/yyyy") + "' ";
                lcSqlStrg += "and '" + tdEnddate.ToString("dd/MMM/yyyy") + "' " + buildSubQuery;
                // Each BindFilterList call adds a new set of parameters, so a filter used in
                // several places is bound again each time.
                if (tnEntirefirm == 0)
                {
                    lcSqlStrg += " and indt_det.fcproductid in (" + BindFilterList(loCommand, tcFirmFilter) + ") ";
                }

                if (tnEntireExchange == 0)
                {
                    lcSqlStrg += " and indt_det.fcstockid in (" + BindFilterList(loCommand, tcExchangefilter) + ") ";
                }
                if (tnEntireBooktype == 0)
                {
                    lcSqlStrg += " and indt_det.fcbooktype in (" + BindFilterList(loCommand, tcBooktypefilter) + ") ";
                }
                if (!string.IsNullOrEmpty(tcProductfilter))
                {
                    lcSqlStrg += " and indt_det.fcproduct_type in (" + BindFilterList(loCommand, tcProductfilter) + ") ";
                }

                lcSqlStrg += ") buy_est_USD, ";

                // The second subquery repeats the first, using origBuildsubquery, and its result
                // is multiplied by buy_fx for the local figure.
                lcSqlStrg += "( ";

                lcSqlStrg += "select sum(ddest_date) / decode(count(ddest_date),0,1,count(ddest_date)) ";
                lcSqlStrg += "from indt_det ";
                lcSqlStrg += "left join branch_tab on indt_det.fcbranch = branch_tab.fcbranch ";
                lcSqlStrg += "left join locale_tab on branch_tab.fccountry = locale_tab.fccountry ";
                lcSqlStrg += "left join borsecnote_tab on indt_det.ffborsecnote = borsecnote_tab.ffborsecnote ";
                lcSqlStrg += "left join stockexch_tab on indt_det.fcstockexch = stockexch_tab.fcstockexch ";
                lcSqlStrg += "left join currency_tab on stockexch_tab.fccurr = currency_tab.fccurr ";
                lcSqlStrg += "left join product_type on indt_det.fcproduct_type = product_type.fcproduct_type ";
                lcSqlStrg += "where fcind_status <> '4' ";
                lcSqlStrg += "and fcdealtype = 'B'    ";
                lcSqlStrg += "and indt_det.fcbranch = branch_tab.fcbranch ";
                lcSqlStrg += "and upper(fcstock) not like '%TBA%' ";
                lcSqlStrg += "and upper(fcstock) not like '%TO BE ASSIGNED%' ";
                lcSqlStrg += "and ddest_date between '" + tdStartdate.ToString("dd/MMM/yyyy") + "' ";
                lcSqlStrg += "and '" + tdEnddate.ToString("dd/MMM/yyyy") + "' " + origBuildsubquery;
                if (tnEntirefirm == 0)
                {
                    lcSqlStrg += " and indt_det.fcproductid in (" + BindFilterList(loCommand, tcFirmFilter) + ") ";
                }

                if (tnEntireExchange == 0)
                {
                    lcSqlStrg += " and indt_det.fcstockid in (" + BindFilterList(loCommand, tcExchangefilter) + ") ";
                }
                if (tnEntireBooktype == 0)
                {
                    lcSqlStrg += " and indt_det.fcbooktype in (" + BindFilterList(loCommand, tcBooktypefilter) + ") ";
                }
                if (!string.IsNullOrEmpty(tcProductfilter))
                {
                    lcSqlStrg += " and indt_det.fcproduct_type in (" + BindFilterList(loCommand, tcProductfilter) + ") ";
                }

                lcSqlStrg += ")*buy_fx buy_est_local ";
                #endregion


                // Left joins keep indt_det rows with no match in a lookup table, and those rows
                // get null names. countryzonetbl must match on both country and zone.
                lcSqlStrg += "from indt_det ";
                lcSqlStrg += "left join nationaltbl on indt_det.fcnational = nationaltbl.nationalcode ";
                lcSqlStrg += "left join firm_tab on indt_det.fcproductid = firm_tab.fcfirmnumber ";
                lcSqlStrg += "left join zone_tab on indt_det.fczone = zone_tab.fczone ";
                lcSqlStrg += "left join region_tab on indt_det.fcairaquiz = region_tab.fcregion ";
                lcSqlStrg += "left join branch_tab on indt_det.fcbranch = branch_tab.fcbranch ";
                lcSqlStrg += "left join regionnationaltbl on indt_det.fcnational = regionnationaltbl.nationalcode and indt_det.fcairaquiz = regionnationaltbl.fcregion ";
                lcSqlStrg += "left join countryzonetbl on branch_tab.fccountry = countryzonetbl.loccountrycode ";
                lcSqlStrg += "and indt_det.fczone = countryzonetbl.fczone ";

                lcSqlStrg += "where ";
                // A null cancelled flag counts as not cancelled; lcBuildsubquery, which may be
                // empty, is appended directly after this test.
                lcSqlStrg += "(indt_det.fccancelled <> '1' or indt_det.fccancelled is null) " + lcBuildsubquery;
                if (tnEntirefirm == 0)
                {
                    lcSqlStrg += " and indt_det.fcproductid in (" + BindFilterList(loCommand, tcFirmFilter) + ") ";
                }
                if (tnEntirebranch == 0)
                {
                    lcSqlStrg += " and indt_det.fcbranch in (" + BindFilterList(loCommand, tcBranchfilter) + ") ";
                }
                if (tnEntireZone == 0)
                {
                    lcSqlStrg += " and indt_det.fczone in (" + BindFilterList(loCommand, tcZonefilter) + ") ";
                }
                if (tnEntireregion == 0)
                {
                    lcSqlStrg += " and indt_det.fcairaquiz in (" + BindFilterList(loCommand, tcRegionfilter) + ") ";
                }
                // A null fcords_exch passes this test. The stock-name exclusions repeat those used
                // in the subqueries.
                lcSqlStrg += "and (indt_det.fcords_exch <> 'N' or indt_det.fcords_exch is null) ";
                lcSqlStrg += "and (fckit = 'F' and fmown.indt_det.fcbranch = fmown.branch_tab.fcbranch) ";
                lcSqlStrg += "and upper(fcstock) not like '%TBA%' ";
                lcSqlStrg += "and upper(fcstock) not like '%TO BE ASSIGNED%' ";
                // Every non-aggregated selected column, and the codes behind them, must appear
                // here for Oracle to accept the grouping.
                lcSqlStrg += "group by ";
                lcSqlStrg += "fmown.indt_det.fcnational, ";
                lcSqlStrg += "fmown.nationaltbl.nationalname, ";
                lcSqlStrg += "fmown.indt_det.fcproductid, ";
                lcSqlStrg += "fmown.firm_tab.scname, ";
                lcSqlStrg += "fmown.indt_det.fczone, ";
                lcSqlStrg += "fmown.zone_tab.scname, ";
                lcSqlStrg += "fmown.indt_det.fcairaquiz, ";
                lcSqlStrg += "fmown.region_tab.scname, ";
                lcSqlStrg += "fmown.indt_det.fcbranch, ";
                lcSqlStrg += "fmown.branch_tab.scbranch, ";
                lcSqlStrg += "fmown.branch_tab.fccountry, ";
                lcSqlStrg += "fmown.countryzonetbl.loccountryname, ";
                lcSqlStrg += "fmown.regionnationaltbl.nationalesdesc ";
                // Rows are ordered by codes, not names: national, then region, then zone.
                lcSqlStrg += "order by fmown.indt_det.fcnational,  fmown.indt_det.fcairaquiz, fmown.indt_det.fczone ";
                #endregion
               
                loCommand.CommandText = lcSqlStrg;
                loCommand.Connection = loLdcommon.gcConn;
                // The adapter is kept on loLdcommon, so it is replaced on each call.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                var count = loLdcommon.moDataadapter.Fill(loTable);

                // An empty result is reported as null with "No data found." rather than as an
                // empty table.
                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No data found.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // The message carries the row count, e.g. "Success 12" for twelve rows.
                loLdcommon.gcErrormessage = "Success " + loTable.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                return loTable;
            }
            catch (Exception loEx)
            {
                int lnLineNumber = 0;
                // Without the Multiline option, $ matches only at the end of the whole trace, so
                // only a trailing ":line N" is read; otherwise the line stays 0.
                if (Regex.IsMatch(loEx.StackTrace, @":line (\d+)$"))
                {
                    if (Regex.Match(loEx.StackTrace, @":line (\d+)$").Index > 0)
                    {
                        lnLineNumber = Convert.ToInt32(Regex.Match(loEx.StackTrace, @":line (\d+)$").Groups[1].Value);
                    }
                }
                // The message holds the exception text, this method's name and the parsed line
                // number; the caller reads it after getting null.
                loLdcommon.gcErrormessage = "Error Message : " + loEx.Message + Environment.NewLine + "Function: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", Line: " + lnLineNumber.ToString();
                // The SQL built so far is logged with the stack trace to help reproduce the
                // failing query.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, string.Empty, lcSqlStrg);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
        }

        /// <summary>
        /// Turns a comma-separated list into one named bind parameter per item and returns the
        /// placeholder list to put inside an IN (...). A null tcFilter throws; an empty string
        /// still yields one parameter with an empty value.
        /// </summary>
        private static string BindFilterList(OracleCommand loCommand, string tcFilter)
        {
            var laNames = new List<string>();
            foreach (var lcItem in tcFilter.Split(','))
            {
                // Names come from the command's current parameter count, so they stay unique
                // across calls: with two parameters already present, "A, *B*" adds f2 and f3 and
                // returns ":f2, :f3".
                var lcName = "f" + loCommand.Parameters.Count;
                // Whitespace is trimmed first and then asterisks at either end, so " *AB* " binds
                // as "AB".
                loCommand.Parameters.Add(new OracleParameter(lcName, OracleDbType.Varchar2) { Value = lcItem.Trim().Trim('*') });
                laNames.Add(":" + lcName);
            }
            return string.Join(", ", laNames);
        }
    }
}
