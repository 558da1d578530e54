/*
 * Builds one Oracle query that returns brokerage details per trading-terminal channel for a date
 * range, runs it, and hands back the rows as a DataTable named "Financials". The public method
 * first checks the shared connection and the process bitness. It then turns the comma-separated
 * firm, branch and product filters into bind parameters through BuildInList. It assembles the SQL
 * text from numbered fragments read through StringTable, mostly through AppendSqlParts. The same
 * filters and date bounds are spliced into three query sections, each using its own table aliases.
 * Failures come back as null, with the reason left in the library object's gcErrormessage field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Reflection;
using Microsoft.VisualBasic;
using Resources;

namespace welvaro
{
    /// <summary>
    /// Holds no fields of its own; the query depends entirely on the arguments and on the
    /// connection, branch settings and error fields of the passed library object.
    /// </summary>
    public class ragadetail : Business.BllDisposable
    {
        // To get the Channelwise Brokerage Details as per the Trading Terminal

        public DataTable getCtclTerminalbrokerage
       (

           string tcFirmfilter
           , DateTime tdStartdate
           , DateTime tdEnddate
           , string tcBranchFilter
           , string tcProductFilter
           , int tnInclstkprice
           , Ldcommon.ldclasslibrary loLdcommon
       )
        {
            // Declared outside the try so the catch block can pass whatever SQL had been built so
            // far to the error log.
            string lcSqlstr = null;

            try
            {
                // Precondition: the caller must already have opened gcConn. Otherwise the method
                // returns null with a message and leaves the connection alone. Every later return
                // closes the connection if it is still open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection is not open, please login again...";
                    return null;
                }
                // 32-bit process on a 64-bit system is not supported
                if (Environment.Is64BitOperatingSystem == true)
                {
                    // Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS this check
                    // is skipped. The connection is closed before returning null.
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Please change platform target to X64,Instruction mentioned in Begin2 'How to Change Platform Target' shortcut on desktop....";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                DataTable loDatatable = new DataTable();
                // Each filter exists in three variants because each query section refers to the
                // same columns through a different alias prefix: CtclTran, MainCtclTran or
                // IntConCtclTran for firm and product, and CtclRep, MainCtclRep or IntConCtclRep
                // for branch.
                string lcFirmfilter = "";
                string lcMainFirmfilter = "";
                string lcInconFirmfilter = "";
                string lcSubbranchfilter1 = "";
                string lcSubbranchfilter2 = "";
                string lcSubbranchfilter3 = "";
                string lcProductfilter = "";
                string lcMainProductfilter = "";
                string lcInconProductfilter = "";
                // Collects the bind parameters once. The same placeholder names then appear in up
                // to three places in the SQL and are matched by name once BindByName is set on the
                // command below.
                List<OracleParameter> loParams = new List<OracleParameter>();

                // A blank or whitespace-only filter adds no condition at all. The filter string
                // must not be null, since Trim is called on it.
                if (!(tcFirmfilter.Trim() == string.Empty))
                {
                    // For example, tcFirmfilter "'A','B'" adds parameters pFirm0 = A and pFirm1 =
                    // B. It yields " And CtclTran.Firm IN (:pFirm0,:pFirm1)", with matching text
                    // for the other two aliases.
                    string lcFirmList = BuildInList(tcFirmfilter, "pFirm", loParams);
                    lcFirmfilter = lcFirmfilter + " And CtclTran.Firm IN (" + lcFirmList + ")";
                    lcMainFirmfilter = lcMainFirmfilter + " AND MainCtclTran.Firm IN (" + lcFirmList + ")";
                    lcInconFirmfilter = lcInconFirmfilter + " AND IntConCtclTran.Firm IN (" + lcFirmList + ")";
                }

                if (!(tcBranchFilter.Trim() == string.Empty))
                {
                    // Branch conditions go on the report-side aliases, while firm and product
                    // conditions go on the transaction-side aliases.
                    string lcBranchList = BuildInList(tcBranchFilter, "pBranch", loParams);
                    lcSubbranchfilter1 = lcSubbranchfilter1 + " AND CtclRep.Branch_Cd IN (" + lcBranchList + ")";
                    lcSubbranchfilter2 = lcSubbranchfilter2 + " AND MainCtclRep.Branch_Cd IN (" + lcBranchList + ")";
                    lcSubbranchfilter3 = lcSubbranchfilter3 + " AND IntConCtclRep.Branch_Cd IN (" + lcBranchList + ")";
                }

                if (!(tcProductFilter.Trim() == string.Empty))
                {
                    string lcProductList = BuildInList(tcProductFilter, "pProduct", loParams);
                    lcProductfilter = lcProductfilter + " AND CtclTran.Product IN (" + lcProductList + ")";
                    lcMainProductfilter = lcMainProductfilter + " AND MainCtclTran.Product IN (" + lcProductList + ")";
                    lcInconProductfilter = lcInconProductfilter + " AND IntConCtclTran.Product IN (" + lcProductList + ")";
                }

                // Sub-branch user login restrictions for displaying reports
                string lcSubho = "";
                string lcSubAGC = "";
                string lcSubIGC = "";
                string lcSubAGC2 = "";
                string lcSubhoFamilyFilter = "";

                // Login restrictions apply only when gcBranchid starts with "$" and is longer than
                // "$" alone. In every other case, all four restriction strings stay empty and add
                // nothing to the SQL.
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "$")
                    {
                        if (loLdcommon.gcBranchid != "$")
                        {

                            // With gnSubho set to 1, the restriction covers every listed entry of
                            // gaSubbranchho. Otherwise it uses the single gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {

                                int i = 0;
                                lcSubho = " AND ( ";
                                lcSubAGC = " AND ( ";
                                lcSubIGC = " AND ( ";
                                lcSubAGC2 = " AND ( ";

                                // Entries are joined with OR, and the group is closed with ")" at
                                // the last element or just before the first blank entry. For
                                // example, {"X","Y",""} yields two terms joined by OR and then a
                                // closing ")". Anything after a blank entry is ignored.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcSubho = lcSubho + " Aagent_tree.T" + loLdcommon.gaSubbranchho[i] + "') ";
                                    lcSubAGC = lcSubAGC + " AATREEGROUP.T" + loLdcommon.gaSubbranchho[i] + "') ";
                                    lcSubIGC = lcSubIGC + " IATREEGROUP.T" + loLdcommon.gaSubbranchho[i] + "') ";
                                    lcSubAGC2 = lcSubAGC2 + "  ITREEGROUP.T" + loLdcommon.gaSubbranchho[i] + "') ";
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcSubho += " OR ";
                                            lcSubAGC += " OR ";
                                            lcSubIGC += " OR ";
                                            lcSubAGC2 += " OR ";
                                        }
                                        else
                                        {
                                            lcSubho += " ) ";
                                            lcSubAGC += " ) ";
                                            lcSubIGC += " ) ";
                                            lcSubAGC2 += " ) ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcSubho += " ) ";
                                        lcSubAGC += " ) ";
                                        lcSubIGC += " ) ";
                                        lcSubAGC2 += " ) ";
                                    }
                                }

                                // If any one of the seven flags is set, an extra group is built
                                // from gaSubbranchcode. The column is chosen by the first flag
                                // that is set, in the else-if order below.
                                if (loLdcommon.gnFamilyfilter == 1 | loLdcommon.gnSubFamilyfilter == 1 | loLdcommon.gnDealerfilter == 1 | loLdcommon.gnTeamleaderfilter == 1 | loLdcommon.gnIntroducerfilter == 1 | loLdcommon.gnRelationshipfilter == 1 | loLdcommon.gnCurDealerfilter == 1)
                                {
                                    i = 0;
                                    lcSubhoFamilyFilter = lcSubhoFamilyFilter + " AND ( ";

                                    // Uses the same join-and-close rule as the loop above: OR
                                    // between entries, and a close at the last entry or at the
                                    // first blank one.
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( Agent_Tree.Branch_Cd = '" + loLdcommon.gaSubbranchcode[i] + "') ";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( Agent_Tree.Sub_Br_Cd = '" + loLdcommon.gaSubbranchcode[i] + "') ";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( CTRREP.SUBBROKER = '" + loLdcommon.gaSubbranchcode[i] + "') ";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( CTRREP.SUBBROKER = '" + loLdcommon.gaSubbranchcode[i] + "') ";

                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( Agent_Tree.TeamCode = '" + loLdcommon.gaSubbranchcode[i] + "') ";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( Agent_Tree.BRANCH_CD_SELF = '" + loLdcommon.gaSubbranchcode[i] + "') ";
                                        }
                                        else
                                        {
                                            // Reached when only gnRelationshipfilter is set, since
                                            // every other flag is tested before it.
                                            lcSubhoFamilyFilter = lcSubhoFamilyFilter + " ( Agent_Tree.Trader_Id = '" + loLdcommon.gaSubbranchcode[i] + "') ";
                                        }

                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcSubhoFamilyFilter += " OR ";
                                            }
                                            else
                                            {
                                                lcSubhoFamilyFilter += " ) ";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcSubhoFamilyFilter += " ) ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The single-code form opens with a double parenthesis instead of
                                // the " AND ( " prefix used by the multi-entry form.
                                lcSubho = " and ((Aagent_tree.T" + loLdcommon.gcBranchcode + "') ";
                                lcSubAGC = " and ((AATREEGROUP.T" + loLdcommon.gcBranchcode + "') ";
                                lcSubIGC = " and ((IATREEGROUP.T" + loLdcommon.gcBranchcode + "') ";
                                lcSubAGC2 = " and ((ITREEGROUP.T" + loLdcommon.gcBranchcode + "') ";
                            }
                        }
                    }
                }

                // From here the SQL is concatenated strictly in order. Fragment ids must stay in
                // sequence, because each dynamic piece (dates, filters, restrictions) is placed
                // between specific fragments.
                lcSqlstr = "";
                // Opening fragments, followed by the section whose conditions use the CtclTran and
                // CtclRep aliases.
                lcSqlstr = AppendSqlParts(lcSqlstr, 1375988, 771285, 771366, 1376093, 1376192, 1376291, 771770, 1376390, 1376505, 771877,
                    1376628, 771964, 1376731, 772051, 1376834, 772154, 1376953, 772257, 1377072, 772352,
                    1377183, 772748, 1377331, 1377430, 1377509, 1377594, 1377713, 1377851, 1377989, 1378060,
                    1378177, 1378323, 1378509, 1378177, 1378622, 396235, 1378816, 1379022, 396678, 396715,
                    1379115, 396235, 1379186, 1379022, 396678, 396715, 1379394, 1379469, 1379512, 1379563,
                    1379606, 1379657, 1379708, 1379767, 1379818, 1379877, 1379980, 1380180, 396235, 1380229,
                    1379022, 396678, 396715, 1380365, 1380434, 1380487, 1380540, 777543);
                // The invariant culture keeps the month abbreviation in English whatever the
                // thread culture is. The format gives a two-digit day, a three-letter month and a
                // four-digit year, inserted between fragment text.
                lcSqlstr = lcSqlstr + StringTable.ReadString(796286) + tdStartdate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + StringTable.ReadString(65816);
                // The end date and the CtclTran firm filter are inserted before the next fixed
                // fragment.
                lcSqlstr = lcSqlstr + StringTable.ReadString(796353) + tdEnddate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + StringTable.ReadString(65816) + lcFirmfilter + StringTable.ReadString(5646);
                lcSqlstr = AppendSqlParts(lcSqlstr, 1380742);
                lcSqlstr = lcSqlstr + StringTable.ReadString(1380837) + lcSubbranchfilter1 + lcProductfilter + StringTable.ReadString(5646);
                lcSqlstr = AppendSqlParts(lcSqlstr, 795075, 1380954, 1381073, 794724);
                // lcSubAGC is spliced in here; it is an empty string when no login restriction
                // applies.
                lcSqlstr = lcSqlstr + StringTable.ReadString(794845) + lcSubAGC;
                lcSqlstr = AppendSqlParts(lcSqlstr, 1381190, 1381243, 1381292, 1381377, 1381428, 764458, 778863, 1381602, 1381685, 1381774,
                    1381889, 1382023, 1382157, 1382232, 1382281, 1382332, 1382389, 396235, 1382450, 396715,
                    396678, 1382708, 798166, 1382801, 1382975, 1383155, 1383276);
                lcSqlstr = AppendSqlParts(lcSqlstr, 1383333, 1383358, 1383604, 6469, 6504, 796975, 1383802);
                lcSqlstr = AppendSqlParts(lcSqlstr, 1383861, 1383888, 8631, 8598, 1382708, 1384142, 1384296, 1384407, 1384639, 1384742);

                // tnInclstkprice equal to 1 selects one set of fragments here and at two later
                // points. Any other value, including 0, takes the alternative set.
                if (tnInclstkprice == 1)
                {
                    lcSqlstr = AppendSqlParts(lcSqlstr, 1383333, 1383358, 1384793, 6469, 6504, 1384989, 1385157, 1385325, 1385503);
                }
                else
                {
                    lcSqlstr = AppendSqlParts(lcSqlstr, 1383333, 1383358, 1385562, 1018739, 6504, 1385752, 1385960, 1386168, 1385503);
                }

                lcSqlstr = AppendSqlParts(lcSqlstr, 1383861, 1383888, 1386298, 1386389, 1386539, 1386715, 463724, 8631, 1386937);
                lcSqlstr = AppendSqlParts(lcSqlstr, 1383861, 1386998, 1387246, 1387444, 8598, 6469, 1387592);
                lcSqlstr = AppendSqlParts(lcSqlstr, 1383861, 1387661, 1386298, 1387919, 1388071, 1388158, 1388394, 463724, 8631, 1388479);

                // Second switch point on the same flag; the choice must match the one made above
                // so that the pieces fit together.
                if (tnInclstkprice == 1)
                {
                    lcSqlstr = AppendSqlParts(lcSqlstr, 1383861, 1386998, 1388540, 1388744, 1388918, 1389092, 8598, 6469, 1389268);
                }
                else
                {
                    lcSqlstr = AppendSqlParts(lcSqlstr, 1383861, 1386998, 1388540, 1389337, 1389551, 1386168, 8598, 413015, 1389268);
                }

                lcSqlstr = AppendSqlParts(lcSqlstr, 1389765, 1389842, 1390020, 1390174);

                // Third and last switch point on tnInclstkprice.
                if (tnInclstkprice == 1)
                {
                    lcSqlstr = AppendSqlParts(lcSqlstr, 1390265, 1390340, 1390415, 1390581, 1390747, 1390923);
                }
                else
                {
                    lcSqlstr = AppendSqlParts(lcSqlstr, 1390265, 1390992, 1385752, 1385960, 1391069, 1390923);
                }

                lcSqlstr = AppendSqlParts(lcSqlstr, 1391199, 1391248, 1391297, 783880);
                // Section using the MainCtclTran and MainCtclRep aliases. It gets its own copy of
                // the date bounds and its own firm, branch and product filters.
                lcSqlstr = lcSqlstr + StringTable.ReadString(1391491) + tdStartdate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + StringTable.ReadString(65816);
                lcSqlstr = lcSqlstr + StringTable.ReadString(1391570) + tdEnddate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + StringTable.ReadString(65816) + lcMainFirmfilter + StringTable.ReadString(5646);
                lcSqlstr = lcSqlstr + StringTable.ReadString(1391649) + lcSubbranchfilter2 + lcMainProductfilter;
                lcSqlstr = AppendSqlParts(lcSqlstr, 1391766, 1391891, 1392014, 1392131, 1392252, 1392325);
                // This section carries the lcSubIGC restriction rather than lcSubAGC.
                lcSqlstr = lcSqlstr + StringTable.ReadString(1392438) + lcSubIGC;
                lcSqlstr = AppendSqlParts(lcSqlstr, 1392608, 1392667, 1392722, 1392805, 1392860, 764458, 1393030, 785622, 1393178, 1393291,
                    1393342, 785814, 785901, 785952, 1393393, 1393452, 1393515, 1393558, 1393609, 1393652,
                    786097, 1393705, 786150, 1393766, 786203, 1393827, 786252, 786361, 786414, 786610);
                // Section using the IntConCtclTran and IntConCtclRep aliases, with the date bounds
                // repeated again.
                lcSqlstr = lcSqlstr + StringTable.ReadString(1393884) + tdStartdate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + StringTable.ReadString(65816);
                lcSqlstr = lcSqlstr + StringTable.ReadString(1393965) + tdEnddate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + StringTable.ReadString(65816);
                // The firm, branch and product filters and the lcSubAGC2 restriction are all
                // appended together for this section.
                lcSqlstr = lcSqlstr + lcInconFirmfilter + lcSubbranchfilter3 + lcInconProductfilter + lcSubAGC2 + StringTable.ReadString(5646);
                lcSqlstr = AppendSqlParts(lcSqlstr, 1394048, 1394117, 1394182, 1394261, 1394324, 766228, 1394510, 788883, 788936, 788995,
                    789060);

                // The adapter runs on the caller's open connection. BindByName lets one parameter
                // object serve every occurrence of its placeholder name.
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                foreach (OracleParameter loParam in loParams)
                {
                    loAdapter.SelectCommand.Parameters.Add(loParam);
                }
                // The adapter is kept on the library object, so after the call it refers to this
                // query's adapter.
                loLdcommon.moDataadapter = loAdapter;

                // Because the connection is already open, Fill leaves it open afterwards; it is
                // closed explicitly just below.
                loLdcommon.moDataadapter.Fill(loDatatable);
                loDatatable.TableName = "Financials";

                // The error-message field also carries a success note with the number of rows
                // returned.
                loLdcommon.gcErrormessage = "Data Count for the Query: Record Counts - " + loDatatable.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                // Returns a new table produced from the default view; no sort or row filter has
                // been set on that view.
                return loDatatable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcErrorline = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, @":line \d"))
                {
                    if (Regex.Match(ex.StackTrace, @":line \d").Index > 0)
                    {
                        lcErrorline = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Method Name : " + MethodBase.GetCurrentMethod().Name + " : Line No. : " + lcErrorline;
                // Logs the method name, stack trace, composed message, firm filter and the SQL
                // built up to the failure point.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", lcSqlstr);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return null;
            }
        }

        /// <summary>
        /// Splits tcList on commas and turns each item into a Varchar2 input parameter named with
        /// the prefix plus its index. It returns the colon-prefixed names joined by commas. For
        /// example, "'A','O''B'" with prefix pFirm gives parameters A and O'B and returns
        /// ":pFirm0,:pFirm1". Splitting happens before quotes are removed, so a comma inside a
        /// quoted value splits that value.
        /// </summary>
        private static string BuildInList(string tcList, string tcPrefix, List<OracleParameter> toParams)
        {
            string lcNames = "";
            string[] laItems = tcList.Split(',');
            for (int i = 0; i < laItems.Length; i++)
            {
                string lcItem = laItems[i].Trim();
                // The length check keeps a lone "'" from being stripped to a negative-length
                // substring. Only one surrounding pair of quotes is removed, and doubled quotes
                // inside are reduced to one.
                if (lcItem.Length > 1 && lcItem.StartsWith("'") && lcItem.EndsWith("'"))
                {
                    lcItem = lcItem.Substring(1, lcItem.Length - 2).Replace("''", "'");
                }
                // Names are unique within one call only. Separate prefixes keep the firm, branch
                // and product parameters from colliding in the shared list.
                string lcName = tcPrefix + i;
                toParams.Add(new OracleParameter(lcName, OracleDbType.Varchar2, lcItem, ParameterDirection.Input));
                lcNames += (i > 0 ? "," : "") + ":" + lcName;
            }
            return lcNames;
        }

        /// <summary>
        /// Appends the StringTable text for each id in the order given. Repeated ids are appended
        /// each time they appear, and an empty id list returns the input unchanged.
        /// </summary>
        private static string AppendSqlParts(string tcSqlstr, params int[] taPartIds)
        {
            foreach (int lnPartId in taPartIds)
            {
                tcSqlstr = tcSqlstr + StringTable.ReadString(lnPartId);
            }
            return tcSqlstr;
        }

    }
}
