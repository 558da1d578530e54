/*
 * Fetches rows for one client code into a DataTable by building an Oracle SQL text and filling the
 * table through an OracleDataAdapter on the caller's connection. The SQL is made from string-table
 * fragments, inline literal values and optional branch filters. getBankentries takes all its
 * settings from the shared Ldcommon object: the connection, the branch and filter flags, the firm
 * number and the financial year. It reports success or failure through that object's
 * gcErrormessage. Callers must open gcConn first, and the method closes it on every path past the
 * open check, so each call needs a freshly opened connection.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Business;
using Resources;

namespace quavalor
{
    public partial class dalderia : BllDisposable
    {

        /// <summary>
        /// Returns the filled and post-processed table, or null when the connection is not open,
        /// when a 32-bit process runs on a 64-bit OS, or when any step throws. In each case
        /// gcErrormessage holds the reason or the row count.
        /// </summary>
        public DataTable getBankentries(string tcClientcode, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcCMDStr = "";
            try {

                // Precondition: the caller opens gcConn. Here the connection is left as it is,
                // because it was never open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Failed!";
                    return null;
                }
                // The bitness check applies only on a 64-bit OS. A 32-bit process there is refused
                // and the connection is closed. On a 32-bit OS the check is skipped.
                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Please Run As Administrator(64 Bit)";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }
                }

                string lcStr1 = "";
                string lcStr2 = "";

                // Branch filters are built only when gcBranchid starts with "A" and is not exactly
                // "A1et". Otherwise lcStr1 and lcStr2 stay empty and the query has no branch
                // restriction. An empty gcBranchid makes Substring throw, which lands in the catch
                // block.
                if (Convert.ToString(loLdcommon.gcBranchid).Substring(0, 1) == "A" && loLdcommon.gcBranchid != "A1et")
                {
                    // With gnSubho equal to 1, the filter lists every code in gaSubbranchho.
                    // Otherwise it uses the single gcBranchcode.
                    if (loLdcommon.gnSubho == 1)
                    {
                        int j = 0;
                        lcStr1 = " and ( ";
                        // The loop builds an OR list and stops at the first blank entry after the
                        // current one. For example, {"B1","B2",""} appends B1, then " or " because
                        // B2 is not blank, then B2, then " ) " and break, giving " and (
                        // hoapp.branchcode = 'B1' or  hoapp.branchcode = 'B2' ) ".
                        for (j = 0; j <= loLdcommon.gaSubbranchho.Length - 1; j++)
                        {
                            lcStr1 = lcStr1 + " hoapp.branchcode = '" + EscapeSqlText(loLdcommon.gaSubbranchho[j]) + "'";

                            // When the current entry is the last one, the list is closed with " )
                            // " and the loop ends naturally.
                            if (j + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                            {
                                if (loLdcommon.gaSubbranchho[j + 1].Trim() != string.Empty)
                                {
                                    lcStr1 = lcStr1 + " or ";
                                }
                                else
                                {
                                    lcStr1 = lcStr1 + " ) ";
                                    break;
                                }
                            }
                            else
                            {
                                lcStr1 = lcStr1 + " ) ";
                            }

                        }
                        // A second filter on the app columns is added only in the gnSubho case and
                        // only when at least one of these eight flags is set. Its codes come from
                        // gaSubbranchcode.
                        if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                        {
                            j = 0;
                            lcStr2 = lcStr2 + " and ( ";
                            for (j = 0; j <= loLdcommon.gaSubbranchcode.Length - 1; j++)
                            {
                                // Only one column is chosen for all codes, in this order of
                                // precedence: family, subfamily, dealer, current dealer, cross
                                // dealer, team leader, introducer. When several flags are set, the
                                // first one wins.
                                if (loLdcommon.gnFamilyfilter == 1)
                                {
                                    lcStr2 = lcStr2 + " app.familycode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else if (loLdcommon.gnSubFamilyfilter == 1)
                                {
                                    lcStr2 = lcStr2 + " app.subfamilycode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else if (loLdcommon.gnDealerfilter == 1)
                                {
                                    lcStr2 = lcStr2 + " app.branchcode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else if (loLdcommon.gnCurDealerfilter == 1)
                                {
                                    lcStr2 = lcStr2 + " app.curdealercode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else if (loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    // Cross dealer matches a code against either branchcode or
                                    // curdealercode. It emits two conditions joined by "or" inside
                                    // the surrounding OR list.
                                    lcStr2 = lcStr2 + " app.branchcode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "' or app.curdealercode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else if (loLdcommon.gnTeamleaderfilter == 1)
                                {
                                    lcStr2 = lcStr2 + " app.teamleadercode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else if (loLdcommon.gnIntroducerfilter == 1)
                                {
                                    lcStr2 = lcStr2 + " app.introducercode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                else
                                {
                                    // Of the eight entry flags, only gnRelationshipfilter has no
                                    // branch of its own. This fallback therefore runs when it is
                                    // the only flag set, and filters on branchcode.
                                    lcStr2 = lcStr2 + " app.branchcode = '" + EscapeSqlText(loLdcommon.gaSubbranchcode[j]) + "'";
                                }
                                // Joining and closing follow the same blank-entry rule as the
                                // hoapp loop above.
                                if (j + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchcode[j + 1].Trim() != string.Empty)
                                    {
                                        lcStr2 = lcStr2 + " or ";
                                    }
                                    else
                                    {
                                        lcStr2 = lcStr2 + " ) ";
                                        break;
                                    }
                                }
                                else
                                {
                                    lcStr2 = lcStr2 + " ) ";
                                }

                            }

                        }
                    }
                    else
                    {
                        // Without gnSubho, the filter restricts to one branch code.
                        lcStr1 = " and hoapp.branchcode = '" + EscapeSqlText(loLdcommon.gcBranchcode) + "'";

                    }

                }

                DataTable ldt = new DataTable();

                
                lcCMDStr = string.Empty;
                // The SQL text is concatenated from numbered string-table fragments in a fixed
                // order. Reordering or dropping a fragment changes the statement, so edits must
                // keep the sequence intact.
                lcCMDStr = lcCMDStr + StringTable.ReadString(544051);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544150);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544249);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544344);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544431);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544478);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544563);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544648);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544733);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544818);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544903);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545004);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545097);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545190);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545287);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545330);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545391);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545502);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545605);
                // The financial year is inserted as its integer text with no quoting or escaping.
                lcCMDStr = lcCMDStr + StringTable.ReadString(545732) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545811);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545876);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545979);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546084);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546187);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546262);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546418);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546770);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546851);
                lcCMDStr = lcCMDStr + StringTable.ReadString(188979);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546964);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547079);
                // The firm number and client code go between single quotes, after EscapeSqlText
                // doubles any embedded quotes.
                lcCMDStr = lcCMDStr + StringTable.ReadString(547223) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(547298);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547375) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(547452);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547565) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(547628);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547705);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547798);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547865) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547942);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548031) + EscapeSqlText(tcClientcode) + "'";
                // The branch filters are appended here. They are empty strings when gcBranchid did
                // not qualify.
                lcCMDStr = lcCMDStr + StringTable.ReadString(5646) + lcStr1 + StringTable.ReadString(5646) + lcStr2;
                lcCMDStr = lcCMDStr + StringTable.ReadString(548098);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548121);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548214);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548307);
                lcCMDStr = lcCMDStr + StringTable.ReadString(544344);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548400);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548481);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548528);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548611);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548694);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548777);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548860);
                // A second block of fragments starts around here. It receives the same firm
                // number, financial year, client code and branch filters as the first.
                lcCMDStr = lcCMDStr + StringTable.ReadString(545004);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545097);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545190);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548953);
                lcCMDStr = lcCMDStr + StringTable.ReadString(548986);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549039);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549142);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549237);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549356);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549413);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549514);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546084);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546187);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549617);
                lcCMDStr = lcCMDStr + StringTable.ReadString(549771);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546770);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546851);
                lcCMDStr = lcCMDStr + StringTable.ReadString(188979);
                lcCMDStr = lcCMDStr + StringTable.ReadString(546964);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547079);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547223) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(550115);
                lcCMDStr = lcCMDStr + StringTable.ReadString(550245);
                lcCMDStr = lcCMDStr + StringTable.ReadString(550364);
                lcCMDStr = lcCMDStr + StringTable.ReadString(550453);
                lcCMDStr = lcCMDStr + StringTable.ReadString(550534) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(550607);
                lcCMDStr = lcCMDStr + StringTable.ReadString(545732) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547298);
                lcCMDStr = lcCMDStr + StringTable.ReadString(547375) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(547452);
                lcCMDStr = lcCMDStr + StringTable.ReadString(550734) + EscapeSqlText(loLdcommon.gcFirmnumber) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(550799) + EscapeSqlText(tcClientcode) + "'";
                lcCMDStr = lcCMDStr + StringTable.ReadString(550866) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcCMDStr = lcCMDStr + StringTable.ReadString(550943);
                lcCMDStr = lcCMDStr + StringTable.ReadString(551016);
                lcCMDStr = lcCMDStr + StringTable.ReadString(551111);
                // The branch filters appear a second time, so the restriction applies to this
                // block too.
                lcCMDStr = lcCMDStr + StringTable.ReadString(5646) + lcStr1 + StringTable.ReadString(5646) + lcStr2;
                lcCMDStr = lcCMDStr + StringTable.ReadString(307838);
                lcCMDStr = lcCMDStr + StringTable.ReadString(551202);
                // The adapter is stored on the shared Ldcommon object, replacing any adapter left
                // by an earlier call.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcCMDStr, loLdcommon.gcConn);

                // Fill adds one row per result row. Its returned count is not used; the row count
                // is read from the table later.
                int lnresult = loLdcommon.moDataadapter.Fill(ldt);
                // Each row's four code columns are rewritten in place, so callers receive the
                // normalized values.
                for (int i = 0; i <= ldt.Rows.Count - 1; i++)
                {
                    string lcScripcode = "";
                    string lcpaymentcode = "";
                    string LCReceiptcode = "";
                    string lcFamilycode = "";
                    // Only rows with def_inc equal to 1 have their code fields run through
                    // RemapToProperCase with mode 1. Other rows keep the stored text. A null def_inc
                    // makes Convert.ToInt32 throw, which ends in the catch block.
                    if (Convert.ToInt32(ldt.Rows[i]["def_inc"]) == 1)
                    {
                        lcScripcode = RemapToProperCase(ldt.Rows[i]["scripcode"].ToString(), 1, loLdcommon);
                        lcpaymentcode = RemapToProperCase(ldt.Rows[i]["paymentcode"].ToString(), 1, loLdcommon);
                        LCReceiptcode = RemapToProperCase(ldt.Rows[i]["receiptcode"].ToString(), 1, loLdcommon);
                        lcFamilycode = RemapToProperCase(ldt.Rows[i]["familycode"].ToString(), 1, loLdcommon);
                    }
                    else
                    {
                        // Convert.ToString turns DBNull into an empty string, so Trim below does
                        // not fail on null columns.
                        lcScripcode = Convert.ToString(ldt.Rows[i]["scripcode"]);
                        lcpaymentcode = Convert.ToString(ldt.Rows[i]["paymentcode"]);
                        LCReceiptcode = Convert.ToString(ldt.Rows[i]["receiptcode"]);
                        lcFamilycode = Convert.ToString(ldt.Rows[i]["familycode"]);
                    }
                    // Both branches end here: values are trimmed and written back to the same
                    // columns.
                    ldt.Rows[i]["scripcode"] = lcScripcode.Trim();
                    ldt.Rows[i]["paymentcode"] = lcpaymentcode.Trim();
                    ldt.Rows[i]["receiptcode"] = LCReceiptcode.Trim();
                    ldt.Rows[i]["familycode"] = lcFamilycode.Trim();
                }
                // The connection is closed on success, so it must be reopened before the next
                // call.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }



                // On success, gcErrormessage carries the row count instead of an error.
                loLdcommon.gcErrormessage = "Query Ended - Total rows" + ldt.Rows.Count.ToString();
                return ldt;               
            }
            catch (Exception ex)
            {
                // The line number is taken from the stack trace text after "Line ". It stays 0
                // when no such text is present or the match sits at the very start.
                int lnLineNumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"Line [0-9]+") == true)
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"Line [0-9]+").Index > 0)
                    {
                        lnLineNumber = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf("Line ", 0) + 6));
                    }
                }
                // The message combines the exception text, this method's name and the parsed line
                // number.
                loLdcommon.gcErrormessage = "Function Failed!" + ex.Message + Environment.NewLine + " Error at Function " + System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + "Line No: " + lnLineNumber.ToString();
                // The SQL text is logged with the error. It is empty when the failure happened
                // before the query was built, such as in the branch filter step.
                loLdcommon.WriteToErrorLog("procedure ", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcCMDStr);

                // The connection is also closed on failure, matching the success path.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
              
                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, and turns null
        /// into an empty string. For example, O'Neil becomes O''Neil, and null becomes an empty
        /// string.
        /// </summary>
        private static string EscapeSqlText(string tcValue)
        {
            return (tcValue ?? string.Empty).Replace("'", "''");
        }



    }


}
