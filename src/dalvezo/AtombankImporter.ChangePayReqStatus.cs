/*
 * Builds an Oracle query for a date range, runs it through an OracleDataAdapter and returns the
 * rows as a DataTable, or null on any failure. All query text comes from numbered string table
 * entries, with the firm number, optional branch or sub-branch filter clauses and the two
 * formatted dates spliced in. The loLdcommon object carries the shared state: the connection,
 * which must already be open on entry, the user's branch and filter settings, and gcErrormessage,
 * which reports either the row count or the error. The connection and adapter are disposed and set
 * to null on every exit, so each call needs a freshly opened connection.
 */
using System;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Business;
using System.Data.OleDb;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Resources;
namespace dalvezo;

public partial class AtombankImporter : BllDisposable
{
    /// <summary>
    /// Returns null in three cases: the connection is not open, the process is 32-bit on a 64-bit
    /// OS, or any exception is thrown; each case sets gcErrormessage first.
    /// </summary>
    public DataTable ChangePayReqStatus(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartDate, DateTime tdEndDate)
    {
        // Declared outside the try so the catch can pass the partly or fully built query text to
        // the error log.
        string lcStr = string.Empty;
        try
        {
            // The method never opens the connection itself, and the finally block still disposes
            // it and sets it to null after this early return.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1);
                return null;
            }
            // A 32-bit process on a 64-bit OS is refused before any query work; the connection is
            // closed here and then disposed in finally.
            if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(205);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            // Both filter strings stay empty unless the branch tests below pass, and then nothing
            // extra is appended after entry 1116920.
            string lcBranch = "";
            string lcsubbranch = "";
            // Filters are built only when the first character of gcBranchid matches entry 13089
            // and the whole id differs from entry 13092. An empty gcBranchid makes Substring
            // throw, which the catch turns into a null result.
            if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
            {
                if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                {
                    if (loLdcommon.gnSubho == 1)
                    {
                        long lni;
                        // The sub-branch list is spelled out only for 75 or fewer entries or an
                        // individual login; longer lists go to the else branch, which filters by
                        // firm number and user id instead.
                        if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                        {
                            lcBranch = StringTable.ReadString(13103);
                            lni = 0;
                            // Each code is wrapped between entries 13116 and 375 and joined with
                            // 13149, and entry 13158 closes the list either after the last element
                            // or when the next element is blank, which also ends the loop. For
                            // {"A","B","",…} the result is opener, A, separator, B, closer. A
                            // blank first element is still wrapped.
                            for (lni = 0; lni <= loLdcommon.gaSubbranchho.Length - 1; lni += 1)
                            {
                                lcBranch = lcBranch + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lni] + StringTable.ReadString(375);
                                if (lni + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lni + 1].Trim() != "")
                                    {
                                        lcBranch = lcBranch + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcBranch = lcBranch + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    lcBranch = lcBranch + StringTable.ReadString(13158);
                                }
                            }

                            // The second list is built only when at least one of the eight filter
                            // flags is 1, and it follows the same join-and-stop-at-blank pattern
                            // over gaSubbranchcode.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                lni = 0;
                                lcsubbranch = lcsubbranch + StringTable.ReadString(13103);
                                lni = 0;
                                for (lni = 0; lni <= loLdcommon.gaSubbranchcode.Length - 1; lni += 1)
                                {
                                    // When several flags are set, the first match in this chain
                                    // decides the fragment for every code: family, sub-family,
                                    // dealer, current dealer, cross dealer, team leader,
                                    // introducer. The final else runs only when none of those
                                    // seven is 1, which given the outer test means
                                    // gnRelationshipfilter is 1.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // The cross-dealer fragment uses the same code twice,
                                        // first after the dealer prefix 13233 and again after
                                        // entry 13323.
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }
                                    else
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lni] + StringTable.ReadString(375);
                                    }

                                    // Same stopping rule as the branch list: a blank next code
                                    // closes the list and breaks, so any codes after it are
                                    // dropped.
                                    if (lni + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lni + 1].Trim() != "")
                                        {
                                            lcsubbranch = lcsubbranch + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcsubbranch = lcsubbranch + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcsubbranch = lcsubbranch + StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Replaces the code list with a clause built from gcFirmnumber and
                            // gcUserid, placed between entries 525160 and 364768.
                            lcBranch = StringTable.ReadString(525160);
                            lcBranch = lcBranch + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                            lcBranch = lcBranch + StringTable.ReadString(364768);
                        }
                    }
                    else
                    {
                        // When gnSubho is not 1, the filter is the single gcBranchcode and
                        // lcsubbranch stays empty.
                        lcBranch = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                    }
                }
            }
            DataTable loDataset = new DataTable();
            // The query is concatenated in a fixed order from string table entries. The firm
            // number, the branch filters and the two dates go in at fixed positions, so reordering
            // these lines changes the command text.
            lcStr = StringTable.ReadString(1117613);
            lcStr = lcStr + StringTable.ReadString(1117716);
            lcStr = lcStr + StringTable.ReadString(1117815);
            lcStr = lcStr + StringTable.ReadString(1117900);
            lcStr = lcStr + StringTable.ReadString(1118003);
            lcStr = lcStr + StringTable.ReadString(1118122);
            lcStr = lcStr + StringTable.ReadString(1118225);
            lcStr = lcStr + StringTable.ReadString(1118320);
            lcStr = lcStr + StringTable.ReadString(1118403);
            lcStr = lcStr + StringTable.ReadString(1118494);
            lcStr = lcStr + StringTable.ReadString(1118575);
            lcStr = lcStr + StringTable.ReadString(1118707);
            lcStr = lcStr + StringTable.ReadString(1118814);
            lcStr = lcStr + StringTable.ReadString(1118941);
            lcStr = lcStr + StringTable.ReadString(1119032);
            lcStr = lcStr + StringTable.ReadString(1119143);
            lcStr = lcStr + StringTable.ReadString(1119270);
            lcStr = lcStr + StringTable.ReadString(1119373);
            lcStr = lcStr + StringTable.ReadString(1119488);
            lcStr = lcStr + StringTable.ReadString(1119587);
            lcStr = lcStr + StringTable.ReadString(1119694);
            lcStr = lcStr + StringTable.ReadString(1119757);
            lcStr = lcStr + StringTable.ReadString(1119830);
            lcStr = lcStr + StringTable.ReadString(1119903);
            lcStr = lcStr + StringTable.ReadString(1119962);
            lcStr = lcStr + StringTable.ReadString(1116847) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
            lcStr = lcStr + StringTable.ReadString(1120015);
            lcStr = lcStr + StringTable.ReadString(1120138);
            lcStr = lcStr + StringTable.ReadString(1120265);
            lcStr = lcStr + StringTable.ReadString(1120388);
            lcStr = lcStr + StringTable.ReadString(1120491);
            lcStr = lcStr + StringTable.ReadString(1120598);
            lcStr = lcStr + StringTable.ReadString(1120693);
            // lcBranch and lcsubbranch are appended back to back, and either may be empty.
            lcStr = lcStr + StringTable.ReadString(1116920) + lcBranch + lcsubbranch;
            lcStr = lcStr + StringTable.ReadString(1120796);
            lcStr = lcStr + StringTable.ReadString(1120881);
            lcStr = lcStr + StringTable.ReadString(1120976);
            // Both dates use format entry 435 and the same prefix 1121075 but different closing
            // fragments: 365468 after the start date and 365394 after the end date.
            lcStr = lcStr + StringTable.ReadString(1121075) + tdStartDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468);
            lcStr = lcStr + StringTable.ReadString(1121075) + tdEndDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
            lcStr = lcStr + StringTable.ReadString(1121108);
            // The adapter is stored on loLdcommon so the finally block can dispose it even if Fill
            // throws.
            loLdcommon.moDataadapter = new OracleDataAdapter(lcStr, loLdcommon.gcConn);
            // The connection is already open, so Fill leaves it open, and it is closed explicitly
            // below.
            loLdcommon.moDataadapter.Fill(loDataset);
            // gcErrormessage also serves as a status field: on success it holds entry 12071
            // followed by the row count, so a 3-row result ends in "3".
            loLdcommon.gcErrormessage = StringTable.ReadString(12071) + Convert.ToString(loDataset.Rows.Count);
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }
            lcStr = null;
            return loDataset;
        }
        catch (Exception ex)
        {
            // Stays 0 unless a line number can be read from the stack trace.
            int lnline = 0;
            // A line number is read only when pattern 12078 matches past the start of the trace.
            // The text six characters after marker 12089 is then parsed for leading digits, and a
            // failed parse leaves lnline at 0.
            if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
            {
                if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                {
                    int.TryParse(Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out lnline);
                }
            }
            // The message combines the exception text, this method's name and the parsed line
            // number.
            loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnline.ToString();
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }
            // User id and login IP are passed joined as one argument, and lcStr carries whatever
            // query text was built before the failure.
            loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcStr);
            return null;
        }
        finally
        {
            // Runs on every exit path, including the early returns, so loLdcommon always ends with
            // moDataadapter and gcConn both null.
            if (loLdcommon.moDataadapter != null)
            {
                loLdcommon.moDataadapter.Dispose();
            }
            loLdcommon.moDataadapter = null;
            // gcConn is disposed whatever its state, so callers must assign a new connection
            // before the next call.
            loLdcommon.gcConn.Dispose();
            loLdcommon.gcConn = null;
        }
    }

}
