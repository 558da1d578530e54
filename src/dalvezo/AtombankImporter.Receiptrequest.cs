/*
 * Builds and runs one Oracle query that returns receipt rows for a single firm. The rows are
 * narrowed by the caller's branch scope, receipt status, a reference number, and either a date
 * range or a caller-supplied filter fragment. Before querying, the method requires an open
 * connection on the shared library object and, on a 64-bit OS, a 64-bit process. It then builds
 * two optional WHERE fragments from that object's branch and filter settings and fills a DataTable
 * through an adapter kept on the same object. Each path writes its outcome to gcErrormessage. The
 * finally block disposes and nulls both the adapter and the connection, so the object needs a new
 * open connection before it is used again.
 */
using System.Data;
using Ldcommon;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using Oracle.ManagedDataAccess.Client;
using System.Data.Common;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Reflection;

namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {
        
        /// <summary>
        /// Returns the filled table, or null when the connection is not open, the process bitness
        /// check fails, no rows match, or an exception is caught; the reason is left in
        /// gcErrormessage. A tcReceiptstatus of "A" skips the status filter. A tnEntirerefno of 0
        /// adds a branch code filter taken from tcReferencenumber. A non-blank tcMainString
        /// replaces the date range.
        /// </summary>
        public DataTable Receiptrequest(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon,
                                             int tnDatasessionid, string tcReceiptstatus, string tcMainString, int tnEntirerefno, string tcReferencenumber, string tcUserName)
        {
            
            // Declared outside the try so the catch block can log whatever query text had been
            // built when the failure happened.
            string cSQLCommand = null;

            try
            {
                // The connection is not opened here, so the caller must open it first. Returning
                // early still runs the finally block, which disposes gcConn and sets it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Require Connection to the Database";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected. On a 32-bit OS this check is
                // skipped.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Application should be a 64 bit Application by compiling in Any CPU or x64, TargetFramework float v4.5";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }
                // Both fragments stay empty unless gcBranchid starts with 'T' and is not "LHL1".
                // An empty corporateScope adds nothing when it is appended later.
                string branchCondition = string.Empty;
                string corporateScope = string.Empty;

                // Substring(0, 1) throws on an empty gcBranchid; the catch block then turns that
                // into a null result.
                if ((loLdcommon.gcBranchid.Substring(0, 1) ?? "") == Conversions.ToString('T'))
                {
                    if (loLdcommon.gcBranchid != "LHL1")
                    {
                        // When gnSubho is 1 the filter covers a list of sub-branches. Otherwise it
                        // covers only gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            short listcount = 1;
                            // The non-short-circuit | evaluates both operands. An explicit OR list
                            // is built for 75 or fewer sub-branches or for an individual login;
                            // larger lists use a subquery instead.
                            if (loLdcommon.gaSubbranchho.Length <= 75 | loLdcommon.gnIndividuallogin == 1)
                            {
                                branchCondition = " and ( ";
                                listcount = 0;
                                var loopTo = Information.UBound(loLdcommon.gaSubbranchho);
                                // UBound returns the last index, so the loop can visit every
                                // entry. It stops early at the first entry followed by a blank
                                // one. Example with {"B1","B2"}: the loop appends "…='B1' or", a
                                // space, then "…='B2' or". The trim below turns the result into "
                                // and (  tbccustomerinfo.branchcode='B1' or
                                // tbccustomerinfo.branchcode='B2' ) ".
                                for (short i = listcount; i <= loopTo; i++)
                                {
                                    branchCondition = branchCondition + " tbccustomerinfo.branchcode='" + QuoteSqlValue(loLdcommon.gaSubbranchho[i]) + "' or";
                                    if (i + 1 <= Information.UBound(loLdcommon.gaSubbranchho))
                                    {
                                        if ((!((loLdcommon.gaSubbranchho[i + 1].Trim() ?? "") == (string.Empty ?? ""))))
                                        {
                                            branchCondition += " ";
                                        }
                                        else
                                        {
                                            branchCondition += " ) ";
                                            break;
                                        }
                                    }
                                }
                                // When the loop ran to the last entry, the text still ends in "
                                // or". This drops that word and closes the group.
                                if (branchCondition.EndsWith(" or"))
                                    branchCondition = branchCondition.Substring(0, branchCondition.Length - 3) + " ) ";
                                // If any of these eight flags is 1, a scope group is built over
                                // gaSubbranchcode. The column tested is chosen by the first set
                                // flag in this order: family, sub-family, dealer, current dealer,
                                // cross dealer, team leader, introducer. The final branch is
                                // reached only when gnRelationshipfilter is the only set flag.
                                if (loLdcommon.gnFamilyfilter == 1 | loLdcommon.gnSubFamilyfilter == 1 | loLdcommon.gnDealerfilter == 1 | loLdcommon.gnTeamleaderfilter == 1 | loLdcommon.gnIntroducerfilter == 1 | loLdcommon.gnRelationshipfilter == 1 | loLdcommon.gnCurDealerfilter == 1 | loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    listcount = 0;
                                    corporateScope = corporateScope + " and ( ";
                                    var loopTo1 = Information.UBound(loLdcommon.gaSubbranchcode);
                                    // Each entry adds one or more comparisons ending in " or". The
                                    // group is closed by a comparison of
                                    // TBCLEADINFO.tbcleadinfo_sourceuser with tcUserName, added
                                    // either before a blank next entry or after the last entry.
                                    // Example: {"S1"} with gnDealerfilter gives " and (
                                    // TBCDEALERINFO.TBCBRANCHES_branchcode ='S1' or
                                    // TBCLEADINFO.tbcleadinfo_sourceuser='name')".
                                    for (short i = listcount; i <= loopTo1; i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            corporateScope = corporateScope + " TBCFAMILYMEMBERS.branchcode='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            corporateScope = corporateScope + " TBCFAMILYMEMBERS.TBCBRANCHES_branchcode='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            corporateScope = corporateScope + " TBCDEALERINFO.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            corporateScope = corporateScope + " TBCDEALERINFO_PARENTDEALER.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer case adds two comparisons per
                                            // branch. When this flag is set, branchCondition is
                                            // left out of the query later on, so this group alone
                                            // limits the branches.
                                            corporateScope = corporateScope + " TBCDEALERINFO.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or TBCLEADINFO.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            corporateScope = corporateScope + "  TBCDEALERINFO_SUB.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            corporateScope = corporateScope + " TBCDEALERINFO_INTRODUCER.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        else
                                        {
                                            corporateScope = corporateScope + " TBCLEADINFO.TBCBRANCHES_branchcode ='" + QuoteSqlValue(loLdcommon.gaSubbranchcode[i]) + "' or";
                                        }
                                        if (i + 1 <= Information.UBound(loLdcommon.gaSubbranchcode))
                                        {
                                            if ((!((loLdcommon.gaSubbranchcode[i + 1].Trim() ?? "") == (string.Empty ?? ""))))
                                            {
                                                corporateScope += " ";
                                            }
                                            else
                                            {
                                                corporateScope += "   TBCLEADINFO.tbcleadinfo_sourceuser='" + QuoteSqlValue(tcUserName) + "')";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            corporateScope += "   TBCLEADINFO.tbcleadinfo_sourceuser='" + QuoteSqlValue(tcUserName) + "')";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For a longer list, branch membership is tested with a subquery
                                // on fcl.tbc_firmbranches keyed by the firm number and the user
                                // id.
                                branchCondition = "  and tbccustomerinfo.branchcode in ";
                                branchCondition = branchCondition + " ( select branchcode from fcl.tbc_firmbranches where tbcfirms_firmnumber=" + QuoteSqlValue(loLdcommon.gcFirmnumber) + " and tbcusers_userid='" + QuoteSqlValue(loLdcommon.gcUserid) + "')";
                                branchCondition += " ";
                            }
                        }
                        else
                        {
                            // Without sub-branch access, only the user's own branch code matches.
                            branchCondition = " and tbccustomerinfo.branchcode ='" + QuoteSqlValue(loLdcommon.gcBranchcode) + "'";
                        }
                    }
                }
                var loDatatable = new DataTable();

                // Concatenating a null string with text yields just the text in C#, so the first
                // append works even though cSQLCommand starts as null.
                cSQLCommand = cSQLCommand + "Select distinct ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCEBBILLREQSTS_reqstsno,  ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO_PARENT.tbcentryperiods_entryenddate,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.ENTRYSERIAL_ENTRYNUMBER REF, ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.tbcreceiptinfo_paymenttype paymenttype, ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.tbcreceiptinfo_modeofpayment paymentmode, ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.tbcreceiptinfo_receiptstatus status, ";
                cSQLCommand = cSQLCommand + " TBCCUSTOMERINFO.TBCBRANCHES_BRANCHCODE branchcode ,";
                cSQLCommand = cSQLCommand + " TBCCUSTOMERINFO.TBCFIRMS_FIRMNUMBER Firmnumber,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.tbcreceiptinfo_currency currency,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.ENTRYSERIAL_ENTRYNUMBER  Entryserial,";
                cSQLCommand = cSQLCommand + " TBCCUSTOMERINFO.TBCCUSTOMERINFO_CUSTOMERCODE Customercode,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCRECEIPTINFO_DESCRIPTION Description, ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCRECEIPTINFO_INSTRUMENTNUMBER REFNO               ,  ";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCRECEIPTINFO_SCANIMAGEPATH scanpatch ,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCRECEIPTINFO_REFERENCE reference,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCRECEIPTINFO_ENTRYDATE entrydate,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.TBCRECEIPTINFO_CHEQUEDATE instrmtdate,";
                cSQLCommand = cSQLCommand + " tbcout.tbcoutcone_outcome Entryimrt,";
                cSQLCommand = cSQLCommand + " TBCOUTCONE_BDAY BDAY,";
                cSQLCommand = cSQLCommand + " TBCOUTCONE_OUTCODE OUTCODE,";
                cSQLCommand = cSQLCommand + " tbcfirms_firmname  FIRMNAME,";
                cSQLCommand = cSQLCommand + " tbcfirms_settlebank  bankname,";
                cSQLCommand = cSQLCommand + " tbcreceiptinfo.receiptbankname last_update_user,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO.AMOUNT_AMOUNT amount,";
                cSQLCommand = cSQLCommand + " TBCRECEIPTINFO_CHALANNO CHALLANNO";
                // These tables are joined in the WHERE clause using the comma syntax. The Oracle
                // (+) marker keeps a row even when the outcome, firm or parent side has no match.
                cSQLCommand = cSQLCommand + " FROM FCL.TBC_RECEIPTINFO tbcreceiptinfo,";
                cSQLCommand = cSQLCommand + " FCL.TBC_CUSTOMERINFO tbccustomerinfo,";
                cSQLCommand = cSQLCommand + " FCL.TBC_ENTRYSERIAL tbcentryserial,  ";
                cSQLCommand = cSQLCommand + " FCL.TBC_FIRMS ,";
                cSQLCommand = cSQLCommand + " FCL.TBC_ENTRYPERIODS tbcentryperiods,   ";
                cSQLCommand = cSQLCommand + " FCL.TBC_OUTCONE tbcout";
                cSQLCommand = cSQLCommand + " WHERE ";
                cSQLCommand = cSQLCommand + " TBCCUSTOMERINFO.TBCFIRMS_FIRMNUMBER     = tbcout.TBCFIRMS_FIRMNO(+)";
                cSQLCommand = cSQLCommand + " AND TBCENTRYSERIAL.tbcfirms_firmnumber = tbccustomerinfo.tbcfirms_firmnumber   ";
                cSQLCommand = cSQLCommand + " AND TBCCUSTOMERINFO.TBCCUSTOMERINFO_CUSTOMERCODE=TBCENTRYSERIAL.TBCCUSTOMERINFO_CUSTOMERCODE  ";
                cSQLCommand = cSQLCommand + " AND TBCRECEIPTINFO.TBCFIRMS_FIRMNUMBER = TBCFIRMS.tbcfirms_firmnumber(+)   ";
                cSQLCommand = cSQLCommand + " AND TBCRECEIPTINFO.TBCENTRYSERIAL_SERIALNO = TBCENTRYSERIAL.TBCENTRYSERIAL_SERIALNO  ";
                cSQLCommand = cSQLCommand + " AND TBCRECEIPTINFO.TBCENTRYPERIODS_PERIODCODE = TBCENTRYPERIODS.TBCENTRYPERIODS_PERIODCODE";
                cSQLCommand = cSQLCommand + " AND TBCONLINECODE.ONLINECODE(+)=TBCUSTOMERINFO.TBCONLINECODE_ONLINECODE ";
                cSQLCommand = cSQLCommand + " AND TBCABBRDEPT.TBCABBRDEPT_DEPARTCODE(+)=TBCCUSTOMERINFO.TBCABBRDEPT_DEPARTCODE ";
                cSQLCommand = cSQLCommand + " AND tbccustomerinfo.tbcfirms_firmnumber = tbcout.tbcfirms_firmno(+) ";
                cSQLCommand = cSQLCommand + " AND tbccustomerinfo.tbccustomerinfo_customercode = tbcout.tbccustomerinfo_customercode(+) ";
                cSQLCommand = cSQLCommand + " AND tbccustomerinfo.tbcentryperiods_periodcode = tbcout.tbcentryperiods_periodcode(+) ";
                cSQLCommand = cSQLCommand + " AND TBCRECEIPTINFO_PARENT.tbcventryserialno_serialno(+) = TBCRECEIPTINFO.tbcreceiptinfo_serialno";
                cSQLCommand = cSQLCommand + " AND TBCCUSTOMERINFO_PARENT.TBCFIRMS_FIRMNUMBER(+) = TBCCUSTOMERINFO.TBCFIRMS_FIRMNUMBER";
                cSQLCommand = cSQLCommand + " AND TBCCUSTOMERINFO_PARENT.TBCCUSTOMERINFO_CUSTOMERCODE(+) = TBCCUSTOMERINFO.TBCCUSTOMERINFO_PARENTCUSTOMERCODE";
                // This correlated subquery keeps only customer rows whose period code equals the
                // closing period recorded in TBC_ENTRYPERIODEND for the same customer and firm.
                cSQLCommand = cSQLCommand + " and tbccustomerinfo.tbcentryperiods_periodcode  = (select  TBCENTRYPEREND_CLOSINGPERIOD  from FCL.TBC_ENTRYPERIODEND tbccustomerinfo1 where tbccustomerinfo.tbccustomerinfo_customercode= tbccustomerinfo1.tbccustomerinfo_customercode and tbccustomerinfo.tbcfirms_firmnumber=tbccustomerinfo1.tbcfirms_firmnumber";
                cSQLCommand = cSQLCommand + " )";
                cSQLCommand = cSQLCommand + " and TBCCUSTOMERINFO.tbcfirms_firmnumber =  val('" + QuoteSqlValue(loLdcommon.gcFirmnumber) + "')";
                // Fragments read from Resources.StringTable by number are appended in this fixed
                // order. Each one continues the WHERE clause, so moving one changes the query. Id
                // 375 is read right after the firm number in two places.
                cSQLCommand += Resources.StringTable.ReadString(1109278);
                cSQLCommand += Resources.StringTable.ReadString(1109385);
                cSQLCommand = cSQLCommand + Resources.StringTable.ReadString(1109438) + QuoteSqlValue(loLdcommon.gcFirmnumber) + Resources.StringTable.ReadString(375);
                cSQLCommand += Resources.StringTable.ReadString(1109511);
                // corporateScope is appended even when it is empty.
                cSQLCommand = cSQLCommand + Resources.StringTable.ReadString(1109636) + corporateScope;
                // The branch condition is applied only when one was built and the cross-dealer
                // filter is off.
                if ((!string.IsNullOrEmpty(branchCondition)) && loLdcommon.gnCrossdealerfilter == 0)
                {
                    cSQLCommand = cSQLCommand + " " + branchCondition + " ";
                }
                cSQLCommand = cSQLCommand + " and tbccustomerinfo.branchstatus ='N' ";
                cSQLCommand = cSQLCommand + " and tbccustomerinfo.customerstatus ='N' ";
                cSQLCommand = cSQLCommand + " and tbcreceiptinfo.firmstatus='N' ";
                cSQLCommand = cSQLCommand + " and tbcreceiptinfo.entrystatus='N'";
                // These three branch codes are always excluded, whatever the user's scope.
                cSQLCommand = cSQLCommand + " and tbccustomerinfo.branchcode NOT IN ('SMISQ','APNAI','PSHOQ') ";
                cSQLCommand = cSQLCommand + Resources.StringTable.ReadString(1110300) + QuoteSqlValue(loLdcommon.gcFirmnumber) + Resources.StringTable.ReadString(375);
                // Any status other than "A" must match exactly. QuoteSqlValue doubles its single
                // quotes before it is embedded.
                if (tcReceiptstatus != "A")
                {
                    cSQLCommand = cSQLCommand + " and tbcreceiptinfo.TBCRECEIPTINFO_RECEIPTSTATUS = '" + QuoteSqlValue(tcReceiptstatus) + "'";
                }

                // The reference number, after a string-table text inside it is replaced by
                // "A0000", is compared with the branch code. A null tcReferencenumber throws here
                // and ends in the catch block.
                if (tnEntirerefno == 0)
                {
                    cSQLCommand = cSQLCommand + " and tbccustomerinfo.branchcode ='" + QuoteSqlValue(tcReferencenumber.Replace(Resources.StringTable.ReadString(30982), "A0000")) + "'";
                }
                // The range covers whole days: from 00:00:00 on tdStartdate to 23:59:59 on
                // tdEnddate. The dates are formatted with the current culture's month
                // abbreviation.
                if (string.IsNullOrWhiteSpace(tcMainString))
                {
                    cSQLCommand = cSQLCommand + " AND TBCRECEIPTINFO.TBCRECEIPTINFO_ENTRYDATE between to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + " 00:00:00','dd-MM-yyyy   hh24:mi:ss') ";
                    cSQLCommand = cSQLCommand + " and to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + " 23:59:59','dd-MM-yyyy hh24:mi:ss') ";
                }
                else
                {
                    // tcMainString is appended verbatim, so it must start with its own
                    // conjunction, such as " and ".
                    cSQLCommand += tcMainString;
                }
                cSQLCommand += Resources.StringTable.ReadString(283587);
                // Rows are ordered by firm, then branch, then newest entry date first.
                cSQLCommand += " Order by Firmnumber,branchcode,TBCRECEIPTINFO.TBCRECEIPTINFO_ENTRYDATE desc";

                // The adapter is stored on loLdcommon so the finally block can dispose it. It uses
                // the connection that was checked as open above.
                loLdcommon.moDataadapter = new OracleDataAdapter(cSQLCommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result is reported as null rather than as an empty table. The table is
                // disposed before returning.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Found. [rel10003]";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    loDatatable.Dispose();
                    return null;
                }
                loDatatable.TableName = "Receiptrequest";
                // On success the message carries the row count, so callers can tell success from
                // failure by whether the result is null.
                loLdcommon.gcErrormessage = "No. Of Records Found :" + loDatatable.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                cSQLCommand = null;

                return loDatatable;
            }
            catch (Exception ex)
            {
                string cTemp = string.Empty;
                // cTemp receives the stack-trace text that starts six characters after the first
                // ".cs". It stays empty when the pattern is absent or matches only at position 0.
                // In the regex, the dot matches any character.
                if (Regex.IsMatch(ex.StackTrace, ".cs"))
                {
                    if (Regex.Match(ex.StackTrace, ".cs").Index > 0)
                        cTemp = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(".cs", 0) + 6));
                }
                // The message combines the exception text, the method name from reflection and
                // cTemp, and it replaces any earlier message.
                loLdcommon.gcErrormessage = "ERROR..  [Info : " + ex.Message + Constants.vbCrLf + "source : " + MethodBase.GetCurrentMethod().Name + " line :" + cTemp;
                // The log entry includes the query text as far as it had been built, which may be
                // partial or null.
                loLdcommon.WriteToErrorLog("rel10006", ex.StackTrace, loLdcommon.gcErrormessage, "", " ", cSQLCommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // This runs after every return, including the early ones. The adapter is still
                // null if the failure came before it was created, which is why ?. is used.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // The connection is disposed and nulled even after an early return. The caller
                // must assign a new open connection before calling this method again on the same
                // object.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Converts the value to text and doubles each single quote, so "O'Neil" becomes "O''Neil".
        /// The result is meant to sit between quotes that the caller writes. Convert.ToString
        /// returns an empty string for a null object.
        /// </summary>
        private static string QuoteSqlValue(object value)
        {
            return Convert.ToString(value)?.Replace("'", "''");
        }
    }
}
