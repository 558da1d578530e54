/*
 * Runs a filtered query against the Oracle cheque-bounce view vudchbounce and returns the matching
 * rows as a DataTable. The rows are limited by firm, by the session's branch or sub-branch scope,
 * by one chosen search field, by client and optionally by an entry-date range. All shared state
 * lives on the loLdcommon object: the method reads the connection and session filter settings from
 * it, stores its data adapter on it, and reports the outcome through gcErrormessage. After the
 * fill, four status and reason columns are rewritten, and rows whose vtype is 1 are passed through
 * SubstituteToProperCase. The finally block disposes the adapter and the connection and sets both
 * to null, so the caller must hand in a fresh open connection for each call.
 */
using System;
using System.Linq;
using System.Data;
using Oracle.ManagedDataAccess.Client;

using Ldcommon;
using Business;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {

        /// <summary>
        /// Returns null when the connection is not open, when the process is 32-bit on a 64-bit OS,
        /// when nothing matches, or on any exception, with the reason left in gcErrormessage.
        /// tnVoucheramount of -1 means no amount filter. tokennumber above zero adds a token
        /// filter. tnEntiredate of 0 applies the date range. A non-zero tnPreviousyear returns
        /// blank detail columns.
        /// </summary>
        public System.Data.DataTable Chqbouncerequest(DateTime tdStartdate, DateTime tdEnddate, ldclasslibrary loLdcommon,
            int tnDatasessionid, string tcVouchernumber, string tcClientcode, string tcChequenumber, double tokennumber, int tnEntiredate, string tcBankcode, string tcBranchcode,
            double tnVoucheramount, string tcStatus, string tcBoxnumber, int tnPreviousyear)
        {
            // Declared outside the try so the catch block can write the SQL built so far into the
            // error log.
            string lcSql = null;
            string lcFilter = string.Empty;
            string lcFilter2 = string.Empty;
            string lcClientvalue = null;
            string lcFiltervalue = null;
           
            try
            {

                // Nothing is closed on this path, but the finally block still disposes the
                // connection and sets it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)              
                {                
                    loLdcommon.gcErrormessage = "Database Connection Problem, Please Contact Your Admin.";
                    return null;

                }

                // Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS this check
                // passes.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "The System is Running in 32 Bit, Please Use 64 Bit Version";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                string lcBranchcode = "";
                string lcDealerSubBrokercode = "";

                // Branch scoping applies only when gcBranchid starts with "1" and is not "10TH1";
                // otherwise both fragments stay empty and no branch condition is added. An empty
                // gcBranchid makes Substring throw, which lands in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "1")
                {
                    if (loLdcommon.gcBranchid != "10TH1")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnInd;
                            lcBranchcode = " and (";

                            for (lnInd = 0; lnInd <= loLdcommon.gaSubbranchho.Length - 1; lnInd++)
                            {
                                // nvl turns a null entryloc into '@%', so the row is compared
                                // against the pattern rather than dropped by a null comparison.
                                // Example: gaSubbranchho {"A%","B%",""} builds " and (
                                // nvl(entryloc,'@%') like 'A%' or  nvl(entryloc,'@%') like 'B%')".
                                lcBranchcode = lcBranchcode + " nvl(entryloc," + "'@%'" + ") like " + "'" + loLdcommon.gaSubbranchho[lnInd] + "'";
                                // The group closes either at the last array element or when the
                                // next element is blank, and in the blank case the loop stops
                                // there. In the example above, the blank third entry closes the
                                // group after 'B%'.
                                if (lnInd + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnInd + 1].Trim() != string.Empty)
                                    {
                                        lcBranchcode = lcBranchcode + " or ";
                                    }
                                    else
                                    {
                                        lcBranchcode = lcBranchcode + ")";
                                        break;
                                    }
                                }
                                else
                                {
                                    lcBranchcode = lcBranchcode + ")";
                                }
                            }

                            // Dealer-style scoping is built only for sub-HO sessions. Each code
                            // matches a single column, chosen in this priority: family,
                            // sub-family, dealer, current dealer, cross dealer, team leader,
                            // introducer. Relationship is the fallback, which is reached when only
                            // gnRelationshipfilter is set.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                lnInd = 0;
                                lcDealerSubBrokercode = lcDealerSubBrokercode + " and (";
                                for (lnInd = 0; lnInd <= loLdcommon.gaSubbranchcode.Length - 1; lnInd++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(entryfor) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(cgroup) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(cfor) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(dealer) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // Cross-dealer codes match either cfor or dealer, so each
                                        // entry adds two alternatives inside the same
                                        // parenthesised group.
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(cfor) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'" + " or trim(dealer) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(teamleader) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(introducer) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    else
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + " trim(relationship) like " + "'" + loLdcommon.gaSubbranchcode[lnInd] + "'";
                                    }
                                    // Uses the same closing rule as the sub-branch list: a blank
                                    // next code or the end of the array closes the group.
                                    if (lnInd + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnInd + 1].Trim() != string.Empty)
                                        {
                                            lcDealerSubBrokercode = lcDealerSubBrokercode + " or ";
                                        }
                                        else
                                        {
                                            lcDealerSubBrokercode = lcDealerSubBrokercode + ")";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcDealerSubBrokercode = lcDealerSubBrokercode + ")";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A non-sub-HO branch session is tied to its own entryloc by equality.
                            lcBranchcode = " and entryloc=" + "'" + loLdcommon.gcBranchcode + "'";
                        }
                    }
                }

                // The client condition lives in its own fragment, so it combines with whichever
                // single condition ends up in lcFilter2.
                if (!string.IsNullOrWhiteSpace(tcClientcode))
                {
                    lcFilter = " and trim(client)=:pclient";
                    lcClientvalue = tcClientcode;

                }

                // lcFilter2 holds only one condition, and each later check overwrites it. The last
                // supplied field in this order wins: voucher, token, cheque, bank code, branch
                // code, amount, status, box number. Example: with both a cheque number and a
                // status given, only the pstatus condition is used.
                if (!string.IsNullOrWhiteSpace(tcVouchernumber))
                {
                    lcFilter2 = " and trim(vcnumber)=:pfilter";
                    lcFiltervalue = tcVouchernumber;

                }

                // The token value is written into the SQL as a literal. lcFiltervalue is reset to
                // null so that no :pfilter parameter is bound without a matching placeholder.
                if (tokennumber > 0)
                {
                    lcFilter2 = " and tnoby=" + tokennumber.ToString() + " and tvtype='CA'";
                    lcFiltervalue = null;

                }
                if (!string.IsNullOrWhiteSpace(tcChequenumber))
                {
                    lcFilter2 = " and trim(chqno)=:pfilter";
                    lcFiltervalue = tcChequenumber;

                }

                // Bank code, branch code, status and box number use IsNullOrEmpty, so a
                // whitespace-only value still activates the filter. Client, voucher and cheque use
                // IsNullOrWhiteSpace instead.
                if (!string.IsNullOrEmpty(tcBankcode))
                {
                    lcFilter2 = " and trim(cbankcode)=:pfilter";
                    lcFiltervalue = tcBankcode;
                }
                if (!string.IsNullOrEmpty(tcBranchcode))
                {
                    lcFilter2 = " and trim(cbranchcode)=:pfilter";
                    lcFiltervalue = tcBranchcode;
                }

                // Because -1 is the "no amount" value, an amount of 0 still filters for
                // vcamount=0.
                if (tnVoucheramount != -1)
                {
                    lcFilter2 = " and vcamount=" + tnVoucheramount.ToString() + "";
                    lcFiltervalue = null;
                }

                if (!string.IsNullOrEmpty(tcStatus))
                {
                    lcFilter2 = " and trim(pstatus)=:pfilter";
                    lcFiltervalue = tcStatus;
                }

                if (!string.IsNullOrEmpty(tcBoxnumber))
                {
                    // A box number containing a dot is matched against boxno1; any other box
                    // number is matched against boxno.
                    if (tcBoxnumber.Contains("."))
                    {
                        lcFilter2 = " and trim(boxno1)=:pfilter";
                    }
                    else
                    {
                        lcFilter2 = " and trim(boxno)=:pfilter";
                    }
                    lcFiltervalue = tcBoxnumber;
                }


                string lcDatefilter = string.Empty;

                // With tnEntiredate at 0, rows are limited to vtype '27' and to edate within the
                // range. edate is text, so both sides are parsed through to_date with the
                // dd/mm/yyyy mask. Any other value applies neither the vtype nor the date
                // restriction.
                if (tnEntiredate == 0)
                {
                    lcDatefilter = " and vtype='27'" + " and to_date(edate,'dd/mm/yyyy') between to_date('" + tdStartdate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')";
                    lcDatefilter = lcDatefilter + " and to_date('" + tdEnddate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')";
                }

                DataTable loTable = new DataTable();

                // lcSql starts as null; concatenating null with a string in C# yields the string,
                // so the first append works.
                lcSql = lcSql + " select trim(vbdocno) vbdocno,trim(to_char(vbdate,'dd/mm/yyyy')) vdate,trim(vcnumber) vcnumber,trim(edate) edate,trim(to_char(vcdate,'dd/mm/yyyy')) vcdate,";
                lcSql = lcSql + " cbankname,cbranchname,trim(chqno) chqno,trim(to_char(chqdate,'dd/mm/yyyy')) chqdate,chqamt,trim(cmainremarks) reason,trim(entryloc) entryloc,";
                lcSql = lcSql + " trim(tnoby) tnoby, ";
                lcSql += " vtype,pstatus,cchqinvalid,cchqinvalid2,cothers,";
                lcSql += " exbranchname1 exname,exbranchname2,exbranchname3,exbranchname4,exbranchname5,exbranchname6,exbranchname7,";
                lcSql += " exbranchcode1,exbranchcode2,exbranchcode3,exbranchcode4,exbranchcode5,exbranchcode6,  ";
                lcSql += " cmainremarks1 cmain1,cmainremarks2 cmain2,cmainremarks3 cmain3,cmainremarks4 cmain4,cmainremarks5 cmain5,cmainremarks6 cmain6,";
                lcSql += " cemailsms1 cemail1,cemailsms2 cemail2,cemailsms3 cemail3,cemailsms4 cemail4,cemailsms5 cemail5,cemailsms6 cemail6,";
                lcSql += " cpostoffice1 cpost1,cpostoffice2 cpost2,cpostoffice3 cpost3,cpostoffice4 cpost4,cpostoffice5 cpost5,cpostoffice6 cpost6,";
                // Both branches produce the same column names, so the returned table has the same
                // shape either way. The current-year branch reads real values with asondate set to
                // gnFinancialyear. The other branch fills empties with asondate set to
                // gnFinancialyear minus one.
                if (tnPreviousyear == 0)
                {
                    lcSql += " cirno,to_char(cirdate,'dd/mm/yyyy') cirdate,cchqclgacc,cbouncereason,";
                    lcSql += " crejectionremarks,cwrreason,cemail,cactionremarks,cheqdoclocation,";
                    lcSql += " cchqdisposed,cskipchqentry,cacctformno,cposno,cnriremarks,";
                    lcSql += " ctransferacno,ctransferbank,";
                    lcSql += " '" + loLdcommon.gnFinancialyear + "' asondate ";
                    lcSql += " ,trim(client) client,trim(ledname) ledname,trim(bsegment) bsegment,trim(fasegment) fasegment,trim(aircode) aircode,trim(airarn) airarn,";
                    lcSql += " trim(remdetails) remdetails,trim(famobile) famobile,trim(faemail) faemail ";
                }
                else
                {
                    // to_number('') yields a numeric null, so cirno and cchqclgacc stay numeric
                    // columns rather than becoming text.
                    lcSql += " to_number('') cirno,'' cirdate,to_number('') cchqclgacc,'' cbouncereason,";
                    lcSql += " '' crejectionremarks,'' cwrreason,'' cemail,'' cactionremarks,'' cheqdoclocation,";
                    lcSql += " '' cchqdisposed,'' cskipchqentry,'' cacctformno,'' cposno,'' cnriremarks,";
                    lcSql += " '' ctransferacno,'' ctransferbank,";
                    lcSql += " '" + (loLdcommon.gnFinancialyear - 1) + "' asondate ";
                    lcSql += " ,'' client,'' ledname,'' bsegment,'' fasegment,'' aircode,'' airarn,";
                    lcSql += " '' remdetails,'' famobile,'' faemail ";
                }
                lcSql += " from vudchbounce";
                // The firm number is always the first condition, and every other fragment is
                // appended after it with a leading " and".
                lcSql += " where scode=" + "'" + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + lcBranchcode + lcDealerSubBrokercode;
                lcSql = lcSql + lcFilter;
                lcSql = lcSql + lcFilter2;
                lcSql = lcSql + lcDatefilter;
                // Rows are ordered by vtype, then by parsed entry date, then by document number
                // compared numerically, so for example 10 sorts after 9.
                lcSql = lcSql + " order by vtype,to_date(edate,'dd/mm/yyyy'),to_number(vbdocno)";

                // The adapter is kept on loLdcommon so the finally block can dispose it whatever
                // path the method takes.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // BindByName makes ODP.NET match :pclient and :pfilter by name; by default it
                // binds parameters by position.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                // Each parameter is added only when its placeholder was put into the SQL, because
                // the matching value variable stays null otherwise.
                if (lcClientvalue != null)
                {
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pclient", lcClientvalue);
                }
                if (lcFiltervalue != null)
                {
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pfilter", lcFiltervalue);
                }

                loLdcommon.moDataadapter.Fill(loTable);

                string lcstatus = string.Empty;
                string lcreason = string.Empty;
                string lcOtherreason = string.Empty;
                string lcOtherreason2 = string.Empty;

                for (int lnInd6 = 0; lnInd6 <= loTable.Rows.Count - 1; lnInd6++)
                {
                    // vtype is converted to a number for this comparison, so a null vtype would
                    // throw and fall into the catch block.
                    if (Convert.ToDouble(loTable.Rows[lnInd6]["vtype"]) == 1)
                    {
                        lcstatus = SubstituteToProperCase(Convert.ToString(loTable.Rows[lnInd6]["pstatus"]), 1, loLdcommon);
                        lcreason = SubstituteToProperCase(Convert.ToString(loTable.Rows[lnInd6]["cchqinvalid"]), 1, loLdcommon);
                        lcOtherreason = SubstituteToProperCase(Convert.ToString(loTable.Rows[lnInd6]["cchqinvalid2"]), 1, loLdcommon);
                        lcOtherreason2 = SubstituteToProperCase(Convert.ToString(loTable.Rows[lnInd6]["cothers"]), 1, loLdcommon);
                    }
                    else
                    {
                        // Convert.ToString turns DBNull into an empty string, so null status and
                        // reason cells come back as empty strings after the write-back below.
                        lcstatus = Convert.ToString(loTable.Rows[lnInd6]["pstatus"]);
                        lcreason = Convert.ToString(loTable.Rows[lnInd6]["cchqinvalid"]);
                        lcOtherreason = Convert.ToString(loTable.Rows[lnInd6]["cchqinvalid2"]);
                        lcOtherreason2 = Convert.ToString(loTable.Rows[lnInd6]["cothers"]);
                    }

                    loTable.Rows[lnInd6]["pstatus"] = lcstatus.Trim();
                    loTable.Rows[lnInd6]["cchqinvalid"] = lcreason.Trim();
                    loTable.Rows[lnInd6]["cchqinvalid2"] = lcOtherreason.Trim();
                    loTable.Rows[lnInd6]["cothers"] = lcOtherreason2.Trim();

                }
                // AcceptChanges marks the rewritten rows Unchanged, so consumers do not see the
                // trimming as pending edits.
                loTable.AcceptChanges();


                // An empty result is reported as null rather than as an empty table, so callers
                // tell "no rows" from an error only by gcErrormessage.
                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Matching Record found!!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loTable != null) { loTable.Dispose(); }

                    return null;
                }
                loTable.TableName = "vubchdt";

                // The message carries the row count; for example, five rows give "Fetched
                // Successfully!!Count-5".
                loLdcommon.gcErrormessage = "Fetched Successfully!!" + "Count" +"-"+ loTable.Rows.Count;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcSql = null;
                return loTable;


            }
            catch (Exception loErr)
            {
                string RoutineNm = string.Empty;

                // Takes the text after the first ":line " in the stack trace to show as the line
                // number in the message. It stays empty when the trace has no line info.
                if (System.Text.RegularExpressions.Regex.IsMatch(loErr.StackTrace, "line"))
                {
                    // This skips a trace that starts with "line", since Index must be above zero.
                    if (System.Text.RegularExpressions.Regex.Match(loErr.StackTrace, "line").Index > 0)
                    {
                        RoutineNm = Convert.ToString(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }

                // GetCurrentMethod reports this method's own name, and RoutineNm holds whatever
                // trace text followed ":line".
                loLdcommon.gcErrormessage = "Error" + loErr.Message + Environment.NewLine + "Method Name :- " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + "Line No :- " + RoutineNm;
                // The log entry carries the routine tag "ch_bankfetchrequest" and lcSql, which may
                // be null or partly built depending on where the exception occurred.
                loLdcommon.WriteToErrorLog("ch_bankfetchrequest", loErr.StackTrace, loLdcommon.gcErrormessage, "", "", lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs after every return above, including the early exits, so the adapter
                // and connection are always released here.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // The connection is disposed and cleared unconditionally, so the caller must
                // assign a new open connection to gcConn before calling again.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }

    }
}
