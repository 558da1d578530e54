/*
 * Runs one large Oracle query over a date range and returns its rows as a DataTable, after first
 * refusing to run if a lock query finds any locked dates in the range. Every SQL statement is
 * built by joining fragments read from StringTable with runtime values: dates, the firm number,
 * the financial year, branch and filter lists built from the shared loLdcommon arrays, an escaped
 * client filter, a service state and a charge threshold. When tnAngleselection is 3, each result
 * row's party and amount are also written to a second Oracle database, using two array-bound
 * statements in one transaction. Status and errors go back through loLdcommon.gcErrormessage, and
 * a null return means the run did not finish. The shared connection loLdcommon.gcConn must be open
 * on entry, and the finally block disposes it and sets it to null on every exit, so each call
 * needs a freshly assigned connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using Business;
using Resources;
namespace dalvezo;

public partial class AtombankImporter : BllDisposable
{

    #region "Spaninterestcalculation"
    /// <summary>
    /// Returns a new DataTable built from the main query's rows, or null after any guard, lock or
    /// error exit, with the reason left in loLdcommon.gcErrormessage. tdStartdate and tdEnddate are
    /// written into every statement with one shared format string. tcClientfilter and
    /// tlBranchmodule choose between alternative fragments. tnAngleselection adds extra fragments
    /// when it is 2 and enables the second-database write when it is 3. The three tcRakshaksql
    /// values are used only to build that second connection string. tcServicestate and
    /// tnChargeabove shape the closing part of the statement.
    /// </summary>
    public DataTable Spaninterestcalculation(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon,
                                     int tnDatasessionid, int tnCreditInterest, int tnExcludefo, int tnSetoff,
                                     string tcExchangecode, int tnIncludemargin, double tnChargeabove, int tnAngleselection, string tcRakshaksqlsource,
                                     string tcRakshaksqluser, string tcRakshaksqlpassword, bool tlBranchmodule, string tcClientfilter, string tcCgstoffsetaccount,
                                     string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount, int tnApplygst, string tcServicestate)
    {
        // Declared outside the try so the outer catch can pass it to the error log. At that point
        // it holds the SQL text that was being built or run when the failure happened.
        string lcSqlstring = string.Empty;
        // Declared at method scope so the inner catch blocks can roll it back. It stays null until
        // the second connection starts its transaction, and the rollback null checks depend on
        // that.
        OracleTransaction loTransaction = null;
        try
        {
            // The connection must already be open, because this method never opens it. Even on
            // this early null return, the finally block still disposes loLdcommon.gcConn and sets
            // it to null.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1);
                return null;
            }
            // The check applies only on a 64-bit operating system, where a 32-bit process is
            // refused with message 205. On a 32-bit operating system the check is skipped
            // entirely. The connection is closed before the early return.
            if (System.Environment.Is64BitOperatingSystem)
            {
                if (System.Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
            }

            // Receives the lock-check rows. It is disposed on both the locked-period exit and the
            // normal success exit.
            DataTable loFabranc = new DataTable();

            // Check whether the period has been locked for calculation
            lcSqlstring = StringTable.ReadString(888894);
            // Every date in this method is formatted with the same format string from entry 435.
            // Changing that entry changes every date literal in every statement built here at
            // once.
            lcSqlstring = lcSqlstring + StringTable.ReadString(888933) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(888984);
            lcSqlstring += StringTable.ReadString(889067);
            // The end date and then the start date are placed into the lock condition, each
            // wrapped by its own closing fragment.
            lcSqlstring = lcSqlstring + StringTable.ReadString(889120) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(889195);
            lcSqlstring = lcSqlstring + StringTable.ReadString(889234) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(889285);
            lcSqlstring += StringTable.ReadString(889336);
            lcSqlstring += StringTable.ReadString(889480);
            // The start and end dates appear a second time here, each closed with fragment 65816.
            lcSqlstring = lcSqlstring + StringTable.ReadString(889565) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            lcSqlstring = lcSqlstring + StringTable.ReadString(889654) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            // The firm number from loLdcommon.gcFirmnumber is placed into the text as it stands.
            // The fragments on either side supply whatever delimiters the SQL needs.
            lcSqlstring = lcSqlstring + StringTable.ReadString(889741) + loLdcommon.gcFirmnumber + StringTable.ReadString(889816);
            lcSqlstring += StringTable.ReadString(889863);
            lcSqlstring += StringTable.ReadString(889936);
            lcSqlstring += StringTable.ReadString(307838);
            lcSqlstring += StringTable.ReadString(889989);

            // The adapter is kept in the shared loLdcommon field, so the finally block can dispose
            // whichever adapter was assigned last.
            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
            Int32 lnfill = loLdcommon.moDataadapter.Fill(loFabranc);

            // Any returned row means at least one date in the range is locked, and the calculation
            // is refused.
            if (loFabranc.Rows.Count != 0)
            {
                string lcLockeddates = string.Empty;
                // Each locked date is reformatted with the shared format string and followed by
                // the fragment from entry 5646, including after the last date. For example, two
                // rows give date1, separator, date2, separator. The combined text is appended to
                // message 890049.
                for (int i = 0; i <= loFabranc.Rows.Count - 1; i++)
                {
                    DateTime ldLockeddate = Convert.ToDateTime(loFabranc.Rows[i][StringTable.ReadString(890032)]);
                    lcLockeddates = lcLockeddates + ldLockeddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(5646);
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(890049) + lcLockeddates;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // This table is cleaned up here because the normal cleanup near the end of the
                // method is not reached on this return path.
                loFabranc.Rows.Clear();
                loFabranc.Dispose();
                return null;
            }

            // Receives the main query result. The method returns a copy taken through its
            // DefaultView.
            DataTable loDataTable = new DataTable();
            // lcBranch and lcFlags start empty. When no branch restriction applies, both are
            // placed into the statement as empty text, so nothing extra is added where they go.
            string lcBranch = "";
            string lcFlags = "";
            // Substring(0, 1) needs gcBranchid to have at least one character. An empty id throws,
            // and the outer catch turns that into a null return. When the first character does not
            // match fragment 13089, both lists stay empty.
            if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
            {
                // One specific branch id value skips list building, which leaves lcBranch and
                // lcFlags empty.
                if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                {
                    // When gnSubho is 1, lcBranch lists every entry of gaSubbranchho and lcFlags
                    // may be filled from gaSubbranchcode. Otherwise lcBranch holds only
                    // gcBranchcode and lcFlags stays empty.
                    if (loLdcommon.gnSubho == 1)
                    {
                        int i;
                        lcBranch = StringTable.ReadString(13103);
                        // Each entry is wrapped in fragments 13116 and 375. Entries are joined by
                        // 13149, and the list is closed by 13158. For example, {"A","B",""} adds
                        // A, then a separator because "B" is not blank, then B, then the closer,
                        // and stops at the blank entry. {"A","B"} closes after B because B is the
                        // last element. An empty array leaves only the opening fragment, with no
                        // closer.
                        for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                        {
                            lcBranch = lcBranch + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                            // A blank (whitespace-only) next entry ends the list early, so any
                            // entries after the first blank one are never included.
                            if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                            {
                                if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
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
                                // Reached only for the final array element, so a full array with
                                // no blank entries is still closed properly.
                                lcBranch = lcBranch + StringTable.ReadString(13158);
                            }
                        }

                        // lcFlags is built only when at least one of the eight filter flags is set
                        // to 1. Otherwise it stays empty even in the gnSubho path.
                        if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                        {
                            // lcFlags has its own opening fragment and draws its codes from
                            // gaSubbranchcode, a different array from the one used for lcBranch.
                            lcFlags = lcFlags + StringTable.ReadString(13103);
                            for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                            {
                                // When several flags are set, the first one in this chain decides
                                // the fragment for every code: family, sub-family, dealer, current
                                // dealer, cross dealer, team leader, introducer. For example, with
                                // both the dealer and team-leader flags set to 1, every code gets
                                // the dealer fragment 13233.
                                if (loLdcommon.gnFamilyfilter == 1)
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnSubFamilyfilter == 1)
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnDealerfilter == 1)
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnCurDealerfilter == 1)
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    // The cross-dealer case places the same code twice, first
                                    // after the dealer fragment 13233 and again after fragment
                                    // 13323.
                                    lcFlags = lcFlags + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnTeamleaderfilter == 1)
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnIntroducerfilter == 1)
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }
                                else
                                {
                                    // The enclosing condition requires one of eight flags, and the
                                    // seven before this branch are all ruled out, so this branch
                                    // runs only when the relationship flag is the one that is set.
                                    lcFlags = lcFlags + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                }

                                // Uses the same termination rule as the branch list: a blank next
                                // code closes the list and stops, and the last element closes it
                                // without a separator.
                                if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                    {
                                        lcFlags = lcFlags + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcFlags = lcFlags + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    lcFlags = lcFlags + StringTable.ReadString(13158);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single-branch case: gcBranchcode is wrapped by fragments 13529 and
                        // 39421.
                        lcBranch = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(39421);
                    }
                }
            }

            // The main statement is built as one string in a fixed order, and each fragment
            // continues the text of the one before it. Reordering, dropping or inserting a
            // fragment changes the SQL as a whole. Some fragments, such as 891273 and 891400, are
            // reused word for word at several points.
            lcSqlstring = StringTable.ReadString(890158);
            lcSqlstring += StringTable.ReadString(890181);
            lcSqlstring += StringTable.ReadString(890304);
            lcSqlstring += StringTable.ReadString(890427);
            lcSqlstring += StringTable.ReadString(890542);
            lcSqlstring += StringTable.ReadString(890718);
            lcSqlstring += StringTable.ReadString(890771);
            lcSqlstring += StringTable.ReadString(890937);
            lcSqlstring += StringTable.ReadString(891060);
            lcSqlstring += StringTable.ReadString(891119);
            lcSqlstring += StringTable.ReadString(891182);
            lcSqlstring += StringTable.ReadString(891273);
            lcSqlstring += StringTable.ReadString(891400);
            lcSqlstring += StringTable.ReadString(891527);
            lcSqlstring += StringTable.ReadString(891681);
            lcSqlstring += StringTable.ReadString(891273);
            lcSqlstring += StringTable.ReadString(891400);
            lcSqlstring += StringTable.ReadString(891831);
            lcSqlstring += StringTable.ReadString(890718);
            lcSqlstring += StringTable.ReadString(890771);
            lcSqlstring += StringTable.ReadString(891993);
            lcSqlstring += StringTable.ReadString(892187);
            lcSqlstring += StringTable.ReadString(892345);
            lcSqlstring += StringTable.ReadString(891060);
            lcSqlstring += StringTable.ReadString(891119);
            lcSqlstring += StringTable.ReadString(891182);
            lcSqlstring += StringTable.ReadString(891273);
            lcSqlstring += StringTable.ReadString(891400);
            lcSqlstring += StringTable.ReadString(892470);
            lcSqlstring += StringTable.ReadString(892616);
            // This is the first of several places in the main statement where the firm number is
            // placed directly into the text.
            lcSqlstring = lcSqlstring + StringTable.ReadString(892786) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
            lcSqlstring += StringTable.ReadString(892865);
            lcSqlstring += StringTable.ReadString(892992);
            lcSqlstring += StringTable.ReadString(893117);
            // The client filter is placed in five separate parts of the statement, and the same
            // escaping is applied each time. The replacement for fragment 30982 differs from one
            // part to the next.
            if (!string.IsNullOrEmpty(tcClientfilter))
            {
                // Each single quote is doubled, which is how a quote is written inside an SQL
                // string literal. Every occurrence of fragment 30982 is then replaced by fragment
                // 893307 before the text is closed with fragment 31026.
                lcSqlstring = lcSqlstring + StringTable.ReadString(893238) + tcClientfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(893307)) + StringTable.ReadString(31026);
            }
            lcSqlstring += StringTable.ReadString(893374);
            // Here the flag list comes before the branch list. In the later join near the angle-2
            // blocks, the branch list comes first.
            lcSqlstring = lcSqlstring + StringTable.ReadString(893483) + lcFlags + lcBranch;
            lcSqlstring += StringTable.ReadString(893588);
            // The end date is placed here with its own closing fragment 893708.
            lcSqlstring = lcSqlstring + StringTable.ReadString(893663) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(893708);
            lcSqlstring += StringTable.ReadString(893745);
            lcSqlstring += StringTable.ReadString(893760);
            lcSqlstring += StringTable.ReadString(893837);
            lcSqlstring += StringTable.ReadString(893906);
            lcSqlstring += StringTable.ReadString(893963);
            lcSqlstring += StringTable.ReadString(893988);
            lcSqlstring += StringTable.ReadString(894075);
            lcSqlstring += StringTable.ReadString(894120);
            lcSqlstring += StringTable.ReadString(894145);
            lcSqlstring += StringTable.ReadString(894174);
            lcSqlstring += StringTable.ReadString(893963);
            lcSqlstring += StringTable.ReadString(893988);
            lcSqlstring += StringTable.ReadString(894221);
            lcSqlstring += StringTable.ReadString(894120);
            lcSqlstring += StringTable.ReadString(894145);
            lcSqlstring += StringTable.ReadString(894266);
            lcSqlstring += StringTable.ReadString(893963);
            lcSqlstring += StringTable.ReadString(894313);
            lcSqlstring += StringTable.ReadString(894402);
            lcSqlstring += StringTable.ReadString(894120);
            lcSqlstring += StringTable.ReadString(894477);
            lcSqlstring += StringTable.ReadString(894500);
            // The start date, end date and start date again go into this part of the statement,
            // reusing the closing fragments from the lock query.
            lcSqlstring = lcSqlstring + StringTable.ReadString(894543) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(888984);
            lcSqlstring += StringTable.ReadString(894590);
            lcSqlstring = lcSqlstring + StringTable.ReadString(894627) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(889195);
            lcSqlstring = lcSqlstring + StringTable.ReadString(894694) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(889285);
            // The fragment chosen here depends on both inputs together. Fragment 894725 is used
            // only when the branch module is off and no client filter is given. Any other
            // combination uses fragment 894875.
            if (!tlBranchmodule && string.IsNullOrEmpty(tcClientfilter))
            {
                lcSqlstring += StringTable.ReadString(894725);
            }
            else
            {
                lcSqlstring += StringTable.ReadString(894875);
            }
            lcSqlstring += StringTable.ReadString(894970);
            lcSqlstring += StringTable.ReadString(895059);
            lcSqlstring += StringTable.ReadString(895092);
            lcSqlstring += StringTable.ReadString(895222);
            lcSqlstring += StringTable.ReadString(895347);
            lcSqlstring += StringTable.ReadString(895378);
            lcSqlstring += StringTable.ReadString(895441);
            lcSqlstring += StringTable.ReadString(895494);
            lcSqlstring += StringTable.ReadString(895581);
            lcSqlstring += StringTable.ReadString(895666);
            lcSqlstring += StringTable.ReadString(895735);
            lcSqlstring += StringTable.ReadString(895798);
            lcSqlstring += StringTable.ReadString(895865);
            // The firm number is followed by fragment 375 and then by the financial year from
            // loLdcommon.gnFinancialyear in its plain integer text form.
            lcSqlstring = lcSqlstring + StringTable.ReadString(895940) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSqlstring = lcSqlstring + StringTable.ReadString(896007) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
            lcSqlstring += StringTable.ReadString(896110);
            // The end date is placed here, closed by fragment 65816.
            lcSqlstring = lcSqlstring + StringTable.ReadString(896173) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            lcSqlstring += StringTable.ReadString(896210);
            // The branch list is reused with every occurrence of fragment 896404 replaced by
            // fragment 896431, so this part of the statement receives an altered form of the same
            // list.
            lcSqlstring = lcSqlstring + StringTable.ReadString(896311) + lcBranch.Replace(StringTable.ReadString(896404), StringTable.ReadString(896431));
            // The flag list is appended unchanged after the altered branch list.
            lcSqlstring = lcSqlstring + StringTable.ReadString(896466) + lcFlags;
            lcSqlstring += StringTable.ReadString(896537);
            lcSqlstring += StringTable.ReadString(896642);
            if (!string.IsNullOrEmpty(tcClientfilter))
            {
                // This is the second client-filter insertion, which uses fragment 896822 in place
                // of fragment 30982.
                lcSqlstring = lcSqlstring + StringTable.ReadString(896739) + tcClientfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(896822)) + StringTable.ReadString(31026);
            }
            lcSqlstring += StringTable.ReadString(896867);
            lcSqlstring += StringTable.ReadString(896982);
            lcSqlstring += StringTable.ReadString(897089);
            lcSqlstring += StringTable.ReadString(897180);
            lcSqlstring += StringTable.ReadString(897267);
            lcSqlstring += StringTable.ReadString(897336);
            lcSqlstring += StringTable.ReadString(897389);
            lcSqlstring += StringTable.ReadString(897418);
            lcSqlstring += StringTable.ReadString(897594);
            lcSqlstring += StringTable.ReadString(897766);
            lcSqlstring += StringTable.ReadString(897793);
            lcSqlstring += StringTable.ReadString(897854);
            lcSqlstring += StringTable.ReadString(897889);
            lcSqlstring += StringTable.ReadString(163883);
            lcSqlstring += StringTable.ReadString(897914);
            lcSqlstring += StringTable.ReadString(897963);
            lcSqlstring += StringTable.ReadString(898014);
            lcSqlstring += StringTable.ReadString(898061);
            lcSqlstring += StringTable.ReadString(898074);
            lcSqlstring += StringTable.ReadString(898165);
            lcSqlstring += StringTable.ReadString(898256);
            lcSqlstring += StringTable.ReadString(898343);
            lcSqlstring += StringTable.ReadString(898468);
            lcSqlstring += StringTable.ReadString(898606);
            lcSqlstring += StringTable.ReadString(898719);
            lcSqlstring += StringTable.ReadString(898830);
            lcSqlstring += StringTable.ReadString(898947);
            lcSqlstring += StringTable.ReadString(899064);
            lcSqlstring += StringTable.ReadString(899196);
            lcSqlstring += StringTable.ReadString(899326);
            lcSqlstring += StringTable.ReadString(899413);
            lcSqlstring += StringTable.ReadString(899575);
            lcSqlstring += StringTable.ReadString(899761);
            lcSqlstring += StringTable.ReadString(899945);
            lcSqlstring += StringTable.ReadString(900119);
            lcSqlstring += StringTable.ReadString(900299);
            lcSqlstring += StringTable.ReadString(900424);
            lcSqlstring += StringTable.ReadString(900467);
            lcSqlstring += StringTable.ReadString(900631);
            lcSqlstring += StringTable.ReadString(900750);
            lcSqlstring += StringTable.ReadString(900799);
            lcSqlstring += StringTable.ReadString(900892);
            lcSqlstring += StringTable.ReadString(167518);
            lcSqlstring += StringTable.ReadString(900969);
            lcSqlstring += StringTable.ReadString(901078);
            lcSqlstring += StringTable.ReadString(168315);
            lcSqlstring += StringTable.ReadString(168366);
            lcSqlstring += StringTable.ReadString(901272);
            lcSqlstring += StringTable.ReadString(167518);
            lcSqlstring += StringTable.ReadString(900969);
            lcSqlstring += StringTable.ReadString(901353);
            lcSqlstring += StringTable.ReadString(168315);
            lcSqlstring += StringTable.ReadString(168366);
            lcSqlstring += StringTable.ReadString(901545);
            lcSqlstring += StringTable.ReadString(167518);
            lcSqlstring += StringTable.ReadString(901626);
            lcSqlstring += StringTable.ReadString(901735);
            lcSqlstring += StringTable.ReadString(901935);
            lcSqlstring += StringTable.ReadString(168315);
            lcSqlstring += StringTable.ReadString(168366);
            lcSqlstring += StringTable.ReadString(902071);
            lcSqlstring += StringTable.ReadString(167518);
            lcSqlstring += StringTable.ReadString(901626);
            lcSqlstring += StringTable.ReadString(902158);
            lcSqlstring += StringTable.ReadString(902356);
            lcSqlstring += StringTable.ReadString(168315);
            lcSqlstring += StringTable.ReadString(168366);
            lcSqlstring += StringTable.ReadString(902488);
            lcSqlstring += StringTable.ReadString(900424);
            lcSqlstring += StringTable.ReadString(902575);
            lcSqlstring += StringTable.ReadString(902682);
            lcSqlstring += StringTable.ReadString(902741);
            lcSqlstring += StringTable.ReadString(902893);
            lcSqlstring += StringTable.ReadString(903105);
            lcSqlstring += StringTable.ReadString(903321);
            lcSqlstring += StringTable.ReadString(903465);
            lcSqlstring += StringTable.ReadString(903675);
            lcSqlstring += StringTable.ReadString(903819);
            lcSqlstring += StringTable.ReadString(904025);
            lcSqlstring += StringTable.ReadString(900750);
            lcSqlstring += StringTable.ReadString(904082);
            lcSqlstring += StringTable.ReadString(904131);
            lcSqlstring += StringTable.ReadString(900424);
            lcSqlstring += StringTable.ReadString(904214);
            lcSqlstring += StringTable.ReadString(904350);
            lcSqlstring += StringTable.ReadString(904548);
            lcSqlstring += StringTable.ReadString(904750);
            lcSqlstring += StringTable.ReadString(904882);
            lcSqlstring += StringTable.ReadString(905009);
            lcSqlstring += StringTable.ReadString(905207);
            lcSqlstring += StringTable.ReadString(905337);
            lcSqlstring += StringTable.ReadString(905464);
            lcSqlstring += StringTable.ReadString(905207);
            lcSqlstring += StringTable.ReadString(905662);
            lcSqlstring += StringTable.ReadString(905753);
            lcSqlstring += StringTable.ReadString(905774);
            lcSqlstring += StringTable.ReadString(905912);
            lcSqlstring += StringTable.ReadString(168315);
            lcSqlstring += StringTable.ReadString(905975);
            lcSqlstring += StringTable.ReadString(906038);
            lcSqlstring += StringTable.ReadString(906103);
            lcSqlstring += StringTable.ReadString(906243);
            lcSqlstring += StringTable.ReadString(906375);
            lcSqlstring += StringTable.ReadString(906507);
            lcSqlstring += StringTable.ReadString(906655);
            lcSqlstring += StringTable.ReadString(906787);
            // The firm number is placed again for this part of the statement.
            lcSqlstring = lcSqlstring + StringTable.ReadString(906999) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
            lcSqlstring += StringTable.ReadString(907098);
            lcSqlstring += StringTable.ReadString(907232);
            lcSqlstring += StringTable.ReadString(907357);
            lcSqlstring += StringTable.ReadString(907501);
            lcSqlstring += StringTable.ReadString(907637);
            // The flag list and branch list are joined in the same order as in the earlier part of
            // the statement.
            lcSqlstring = lcSqlstring + StringTable.ReadString(907767) + lcFlags + lcBranch;
            if (!string.IsNullOrEmpty(tcClientfilter))
            {
                // This is the third client-filter insertion, which uses fragment 907973 in place
                // of fragment 30982.
                lcSqlstring = lcSqlstring + StringTable.ReadString(907888) + tcClientfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(907973)) + StringTable.ReadString(31026);
            }
            lcSqlstring += StringTable.ReadString(908024);
            lcSqlstring += StringTable.ReadString(908202);
            // The same opening fragment 908295 is used for both dates here: the end date is closed
            // by fragment 908370 and the start date by fragment 908496.
            lcSqlstring = lcSqlstring + StringTable.ReadString(908295) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(908370);
            lcSqlstring += StringTable.ReadString(908403);
            lcSqlstring = lcSqlstring + StringTable.ReadString(908295) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(908496);
            // Unlike the earlier choice, this one depends only on tlBranchmodule. The client
            // filter plays no part here.
            if (!tlBranchmodule)
            {
                lcSqlstring += StringTable.ReadString(908557);
            }
            else
            {
                lcSqlstring += StringTable.ReadString(908745);
            }
            lcSqlstring += StringTable.ReadString(908881);
            lcSqlstring += StringTable.ReadString(909021);
            lcSqlstring += StringTable.ReadString(909148);
            lcSqlstring += StringTable.ReadString(909308);
            lcSqlstring += StringTable.ReadString(909482);
            lcSqlstring += StringTable.ReadString(909672);
            lcSqlstring += StringTable.ReadString(909886);
            lcSqlstring += StringTable.ReadString(910100);
            lcSqlstring += StringTable.ReadString(910260);
            lcSqlstring += StringTable.ReadString(910412);
            lcSqlstring += StringTable.ReadString(910564);
            // The firm number and an altered branch list go in together. Here fragment 896404 is
            // replaced by fragment 910863, not by the replacement used earlier.
            lcSqlstring = lcSqlstring + StringTable.ReadString(910752) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) + lcBranch.Replace(StringTable.ReadString(896404), StringTable.ReadString(910863));
            lcSqlstring += StringTable.ReadString(910888);
            // The start date and end date share opening fragment 911042 and closing fragment
            // 908370.
            lcSqlstring = lcSqlstring + StringTable.ReadString(911042) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(908370);
            lcSqlstring += StringTable.ReadString(911131);
            lcSqlstring = lcSqlstring + StringTable.ReadString(911042) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(908370);
            if (!string.IsNullOrEmpty(tcClientfilter))
            {
                // This is the fourth client-filter insertion, which uses fragment 911388 in place
                // of fragment 30982.
                lcSqlstring = lcSqlstring + StringTable.ReadString(911285) + tcClientfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(911388)) + StringTable.ReadString(31026);
            }
            lcSqlstring += StringTable.ReadString(911437);
            lcSqlstring += StringTable.ReadString(911548);
            lcSqlstring += StringTable.ReadString(911661);
            lcSqlstring += StringTable.ReadString(911768);
            lcSqlstring += StringTable.ReadString(911950);
            lcSqlstring += StringTable.ReadString(912090);
            lcSqlstring += StringTable.ReadString(912228);
            lcSqlstring += StringTable.ReadString(912360);
            lcSqlstring += StringTable.ReadString(912496);
            // The firm number is placed again, closed by fragment 375.
            lcSqlstring = lcSqlstring + StringTable.ReadString(912609) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(912700);
            lcSqlstring += StringTable.ReadString(912890);
            lcSqlstring += StringTable.ReadString(913092);
            lcSqlstring += StringTable.ReadString(913203);
            lcSqlstring += StringTable.ReadString(913415);
            lcSqlstring += StringTable.ReadString(913625);
            lcSqlstring += StringTable.ReadString(913827);
            lcSqlstring += StringTable.ReadString(913914);
            lcSqlstring += StringTable.ReadString(914112);
            lcSqlstring += StringTable.ReadString(914298);
            lcSqlstring += StringTable.ReadString(914397);
            lcSqlstring += StringTable.ReadString(914607);
            lcSqlstring += StringTable.ReadString(914811);
            lcSqlstring += StringTable.ReadString(163883);
            lcSqlstring += StringTable.ReadString(914934);
            lcSqlstring += StringTable.ReadString(914997);
            lcSqlstring += StringTable.ReadString(915060);
            lcSqlstring += StringTable.ReadString(915119);
            lcSqlstring += StringTable.ReadString(915128);
            lcSqlstring += StringTable.ReadString(915143);
            lcSqlstring += StringTable.ReadString(915236);
            lcSqlstring += StringTable.ReadString(915321);
            lcSqlstring += StringTable.ReadString(161597);
            lcSqlstring += StringTable.ReadString(915394);
            lcSqlstring += StringTable.ReadString(915608);
            lcSqlstring += StringTable.ReadString(161860);
            lcSqlstring += StringTable.ReadString(161903);
            lcSqlstring += StringTable.ReadString(915693);
            lcSqlstring += StringTable.ReadString(915746);
            // The start date and end date are placed several times in this part of the statement,
            // with the firm number in between.
            lcSqlstring = lcSqlstring + StringTable.ReadString(915805) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(915876);
            lcSqlstring += StringTable.ReadString(915961);
            lcSqlstring += StringTable.ReadString(916024);
            lcSqlstring = lcSqlstring + StringTable.ReadString(916103) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(889195);
            lcSqlstring = lcSqlstring + StringTable.ReadString(916103) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(916182);
            lcSqlstring = lcSqlstring + StringTable.ReadString(916243) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSqlstring = lcSqlstring + StringTable.ReadString(916308) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            if (!string.IsNullOrEmpty(tcClientfilter))
            {
                // This is the fifth client-filter insertion, which uses fragment 916446 in place
                // of fragment 30982.
                lcSqlstring = lcSqlstring + StringTable.ReadString(916391) + tcClientfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(916446)) + StringTable.ReadString(31026);
            }
            lcSqlstring += StringTable.ReadString(916499);
            lcSqlstring += StringTable.ReadString(916520);
            lcSqlstring += StringTable.ReadString(916579);
            lcSqlstring += StringTable.ReadString(916634);
            lcSqlstring += StringTable.ReadString(916677);
            lcSqlstring += StringTable.ReadString(916704);
            lcSqlstring += StringTable.ReadString(916962);
            lcSqlstring += StringTable.ReadString(917098);
            lcSqlstring += StringTable.ReadString(917185);
            lcSqlstring += StringTable.ReadString(917264);
            lcSqlstring += StringTable.ReadString(917381);
            lcSqlstring += StringTable.ReadString(917490);
            lcSqlstring += StringTable.ReadString(917595);
            lcSqlstring += StringTable.ReadString(917722);
            lcSqlstring += StringTable.ReadString(917858);
            lcSqlstring += StringTable.ReadString(918002);
            // This is the first of three blocks appended only when tnAngleselection is 2. Any
            // other value leaves all three out, so the three blocks are present or absent
            // together.
            if (tnAngleselection == 2)
            {
                lcSqlstring += StringTable.ReadString(918113);
                lcSqlstring += StringTable.ReadString(918206);
                lcSqlstring += StringTable.ReadString(918338);
                lcSqlstring += StringTable.ReadString(918470);
                lcSqlstring += StringTable.ReadString(918602);
                lcSqlstring += StringTable.ReadString(918717);
                lcSqlstring += StringTable.ReadString(918814);
                lcSqlstring += StringTable.ReadString(918941);
                lcSqlstring += StringTable.ReadString(919056);
                lcSqlstring += StringTable.ReadString(919179);
                lcSqlstring += StringTable.ReadString(919311);
                lcSqlstring += StringTable.ReadString(919432);
                lcSqlstring += StringTable.ReadString(919553);
                lcSqlstring += StringTable.ReadString(919676);
                lcSqlstring += StringTable.ReadString(919767);
                lcSqlstring += StringTable.ReadString(919864);
            }
            lcSqlstring += StringTable.ReadString(919961);
            lcSqlstring += StringTable.ReadString(920080);
            lcSqlstring += StringTable.ReadString(920179);
            lcSqlstring += StringTable.ReadString(920278);
            lcSqlstring += StringTable.ReadString(920341);
            lcSqlstring += StringTable.ReadString(920440);
            lcSqlstring += StringTable.ReadString(920598);
            lcSqlstring += StringTable.ReadString(920758);
            lcSqlstring += StringTable.ReadString(920904);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(921106);
            lcSqlstring += StringTable.ReadString(921264);
            lcSqlstring += StringTable.ReadString(921502);
            lcSqlstring += StringTable.ReadString(921742);
            lcSqlstring += StringTable.ReadString(921892);
            // The start date is placed three times in this part of the statement, each closed by
            // fragment 922278.
            lcSqlstring = lcSqlstring + StringTable.ReadString(922116) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(922321);
            lcSqlstring += StringTable.ReadString(922463);
            lcSqlstring += StringTable.ReadString(922580);
            lcSqlstring += StringTable.ReadString(922736);
            lcSqlstring += StringTable.ReadString(922825);
            lcSqlstring += StringTable.ReadString(922995);
            lcSqlstring += StringTable.ReadString(923165);
            lcSqlstring += StringTable.ReadString(923246);
            lcSqlstring += StringTable.ReadString(923402);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(923483);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(923540);
            lcSqlstring += StringTable.ReadString(923663);
            lcSqlstring += StringTable.ReadString(923772);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(924240);
            lcSqlstring += StringTable.ReadString(924398);
            lcSqlstring += StringTable.ReadString(924499);
            lcSqlstring = lcSqlstring + StringTable.ReadString(924675) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(924911);
            lcSqlstring += StringTable.ReadString(925004);
            lcSqlstring += StringTable.ReadString(925134);
            lcSqlstring += StringTable.ReadString(925237);
            lcSqlstring += StringTable.ReadString(925421);
            lcSqlstring += StringTable.ReadString(925605);
            lcSqlstring += StringTable.ReadString(925700);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(925929);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(923540);
            lcSqlstring += StringTable.ReadString(923663);
            lcSqlstring += StringTable.ReadString(923772);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(924240);
            lcSqlstring += StringTable.ReadString(924398);
            lcSqlstring += StringTable.ReadString(924499);
            lcSqlstring = lcSqlstring + StringTable.ReadString(924675) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(925994);
            lcSqlstring += StringTable.ReadString(926073);
            lcSqlstring += StringTable.ReadString(926190);
            lcSqlstring += StringTable.ReadString(926295);
            lcSqlstring += StringTable.ReadString(926445);
            lcSqlstring += StringTable.ReadString(926599);
            lcSqlstring += StringTable.ReadString(926751);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(927000);
            lcSqlstring += StringTable.ReadString(927172);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(927233);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(925134);
            lcSqlstring += StringTable.ReadString(927379);
            lcSqlstring += StringTable.ReadString(927527);
            lcSqlstring += StringTable.ReadString(927679);
            lcSqlstring += StringTable.ReadString(927829);
            lcSqlstring += StringTable.ReadString(925605);
            lcSqlstring += StringTable.ReadString(927981);
            lcSqlstring += StringTable.ReadString(928117);
            // From here on, the end date is placed repeatedly with various opening fragments. Most
            // are closed by fragment 922278.
            lcSqlstring = lcSqlstring + StringTable.ReadString(928259) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(928366);
            lcSqlstring += StringTable.ReadString(928463);
            lcSqlstring += StringTable.ReadString(928570);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(928724);
            lcSqlstring += StringTable.ReadString(925605);
            lcSqlstring += StringTable.ReadString(927981);
            lcSqlstring += StringTable.ReadString(928117);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(928880);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(926190);
            lcSqlstring += StringTable.ReadString(926295);
            lcSqlstring += StringTable.ReadString(926445);
            lcSqlstring += StringTable.ReadString(926599);
            lcSqlstring += StringTable.ReadString(928939);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(929093);
            lcSqlstring += StringTable.ReadString(929231);
            lcSqlstring = lcSqlstring + StringTable.ReadString(929375) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(929484);
            lcSqlstring += StringTable.ReadString(929587);
            lcSqlstring += StringTable.ReadString(926190);
            lcSqlstring += StringTable.ReadString(926295);
            lcSqlstring += StringTable.ReadString(926445);
            lcSqlstring += StringTable.ReadString(926599);
            lcSqlstring += StringTable.ReadString(926751);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(929093);
            lcSqlstring += StringTable.ReadString(929231);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(929700);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(929765);
            lcSqlstring += StringTable.ReadString(926190);
            lcSqlstring += StringTable.ReadString(926295);
            lcSqlstring += StringTable.ReadString(926445);
            lcSqlstring += StringTable.ReadString(926599);
            lcSqlstring += StringTable.ReadString(928939);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(929093);
            lcSqlstring += StringTable.ReadString(929231);
            lcSqlstring = lcSqlstring + StringTable.ReadString(929375) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(929886);
            lcSqlstring += StringTable.ReadString(929967);
            lcSqlstring += StringTable.ReadString(928570);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(928724);
            lcSqlstring += StringTable.ReadString(925605);
            lcSqlstring += StringTable.ReadString(927981);
            lcSqlstring += StringTable.ReadString(928117);
            lcSqlstring += StringTable.ReadString(927172);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(930082);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(930135);
            lcSqlstring += StringTable.ReadString(926445);
            lcSqlstring += StringTable.ReadString(926599);
            lcSqlstring += StringTable.ReadString(928939);
            lcSqlstring += StringTable.ReadString(930285);
            lcSqlstring += StringTable.ReadString(930376);
            lcSqlstring += StringTable.ReadString(930508);
            lcSqlstring = lcSqlstring + StringTable.ReadString(930646) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(930749);
            lcSqlstring += StringTable.ReadString(930840);
            lcSqlstring += StringTable.ReadString(923663);
            lcSqlstring += StringTable.ReadString(923772);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(928724);
            lcSqlstring += StringTable.ReadString(924398);
            lcSqlstring += StringTable.ReadString(930941);
            lcSqlstring += StringTable.ReadString(931083);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(931231);
            lcSqlstring += StringTable.ReadString(931294);
            lcSqlstring += StringTable.ReadString(931405);
            lcSqlstring += StringTable.ReadString(931510);
            lcSqlstring += StringTable.ReadString(931603);
            lcSqlstring += StringTable.ReadString(931718);
            lcSqlstring += StringTable.ReadString(931817);
            lcSqlstring += StringTable.ReadString(931997);
            lcSqlstring += StringTable.ReadString(930285);
            lcSqlstring += StringTable.ReadString(932177);
            // These end-date insertions share opening fragment 930646 but use different closing
            // fragments: 51720, 932462 and 933363.
            lcSqlstring = lcSqlstring + StringTable.ReadString(930646) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(51720);
            lcSqlstring += StringTable.ReadString(932345);
            lcSqlstring += StringTable.ReadString(931718);
            lcSqlstring += StringTable.ReadString(931817);
            lcSqlstring += StringTable.ReadString(931997);
            lcSqlstring += StringTable.ReadString(930285);
            lcSqlstring += StringTable.ReadString(932177);
            lcSqlstring = lcSqlstring + StringTable.ReadString(930646) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(932462);
            lcSqlstring += StringTable.ReadString(932529);
            lcSqlstring += StringTable.ReadString(932600);
            lcSqlstring += StringTable.ReadString(932679);
            lcSqlstring += StringTable.ReadString(932770);
            lcSqlstring += StringTable.ReadString(932942);
            lcSqlstring += StringTable.ReadString(933114);
            lcSqlstring += StringTable.ReadString(933197);
            lcSqlstring = lcSqlstring + StringTable.ReadString(930646) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(933363);
            lcSqlstring += StringTable.ReadString(933432);
            lcSqlstring += StringTable.ReadString(933523);
            lcSqlstring += StringTable.ReadString(933598);
            lcSqlstring += StringTable.ReadString(933717);
            lcSqlstring += StringTable.ReadString(933840);
            lcSqlstring += StringTable.ReadString(933961);
            lcSqlstring += StringTable.ReadString(934082);
            lcSqlstring += StringTable.ReadString(934149);
            // The end date is placed twice with fragment 916103 and closing fragment 51720.
            lcSqlstring = lcSqlstring + StringTable.ReadString(916103) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(51720);
            lcSqlstring += StringTable.ReadString(934293);
            lcSqlstring += StringTable.ReadString(933523);
            lcSqlstring += StringTable.ReadString(933598);
            lcSqlstring += StringTable.ReadString(933717);
            lcSqlstring += StringTable.ReadString(933840);
            lcSqlstring += StringTable.ReadString(933961);
            lcSqlstring += StringTable.ReadString(934082);
            lcSqlstring += StringTable.ReadString(934149);
            lcSqlstring = lcSqlstring + StringTable.ReadString(916103) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(51720);
            lcSqlstring += StringTable.ReadString(934386);
            lcSqlstring += StringTable.ReadString(934499);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(928570);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(934685);
            lcSqlstring += StringTable.ReadString(934845);
            lcSqlstring += StringTable.ReadString(931083);
            lcSqlstring = lcSqlstring + StringTable.ReadString(934987) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(935040);
            lcSqlstring += StringTable.ReadString(935133);
            lcSqlstring += StringTable.ReadString(928570);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(928724);
            lcSqlstring += StringTable.ReadString(925605);
            lcSqlstring += StringTable.ReadString(925700);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(935236);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(935301);
            lcSqlstring += StringTable.ReadString(935457);
            lcSqlstring += StringTable.ReadString(935617);
            lcSqlstring += StringTable.ReadString(934685);
            lcSqlstring += StringTable.ReadString(935775);
            lcSqlstring = lcSqlstring + StringTable.ReadString(935953) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(936087);
            lcSqlstring += StringTable.ReadString(936180);
            lcSqlstring += StringTable.ReadString(935301);
            lcSqlstring += StringTable.ReadString(935457);
            lcSqlstring += StringTable.ReadString(935617);
            lcSqlstring += StringTable.ReadString(936283);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(927000);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(936441);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(936506);
            lcSqlstring += StringTable.ReadString(936664);
            lcSqlstring += StringTable.ReadString(936826);
            lcSqlstring += StringTable.ReadString(936986);
            lcSqlstring += StringTable.ReadString(937148);
            lcSqlstring += StringTable.ReadString(937294);
            lcSqlstring = lcSqlstring + StringTable.ReadString(937446) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(937563);
            lcSqlstring += StringTable.ReadString(937662);
            lcSqlstring += StringTable.ReadString(935301);
            lcSqlstring += StringTable.ReadString(935457);
            lcSqlstring += StringTable.ReadString(935617);
            lcSqlstring += StringTable.ReadString(936283);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(927000);
            lcSqlstring += StringTable.ReadString(925870);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(937769);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(921019);
            lcSqlstring += StringTable.ReadString(927284);
            lcSqlstring += StringTable.ReadString(928570);
            lcSqlstring += StringTable.ReadString(923926);
            lcSqlstring += StringTable.ReadString(924084);
            lcSqlstring += StringTable.ReadString(924240);
            lcSqlstring += StringTable.ReadString(934845);
            lcSqlstring += StringTable.ReadString(931083);
            lcSqlstring = lcSqlstring + StringTable.ReadString(937840) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(922278);
            lcSqlstring += StringTable.ReadString(924788);
            lcSqlstring += StringTable.ReadString(937972);
            lcSqlstring += StringTable.ReadString(938071);
            lcSqlstring += StringTable.ReadString(935301);
            lcSqlstring += StringTable.ReadString(935457);
            lcSqlstring += StringTable.ReadString(935617);
            lcSqlstring += StringTable.ReadString(936283);
            lcSqlstring += StringTable.ReadString(926903);
            lcSqlstring += StringTable.ReadString(929093);
            lcSqlstring += StringTable.ReadString(929231);
            lcSqlstring += StringTable.ReadString(938180);
            lcSqlstring += StringTable.ReadString(823507);
            lcSqlstring += StringTable.ReadString(407488);
            lcSqlstring += StringTable.ReadString(938237);
            lcSqlstring += StringTable.ReadString(132812);
            lcSqlstring += StringTable.ReadString(938308);
            lcSqlstring += StringTable.ReadString(938440);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(938487);
            lcSqlstring += StringTable.ReadString(938532);
            lcSqlstring += StringTable.ReadString(938579);
            lcSqlstring += StringTable.ReadString(938644);
            lcSqlstring += StringTable.ReadString(938669);
            lcSqlstring += StringTable.ReadString(938726);
            lcSqlstring += StringTable.ReadString(938825);
            lcSqlstring += StringTable.ReadString(938926);
            lcSqlstring += StringTable.ReadString(939017);
            lcSqlstring += StringTable.ReadString(939074);
            lcSqlstring += StringTable.ReadString(939226);
            lcSqlstring += StringTable.ReadString(939380);
            lcSqlstring += StringTable.ReadString(939522);
            lcSqlstring += StringTable.ReadString(939579);
            lcSqlstring += StringTable.ReadString(939731);
            lcSqlstring += StringTable.ReadString(939881);
            lcSqlstring += StringTable.ReadString(940023);
            lcSqlstring += StringTable.ReadString(940100);
            lcSqlstring += StringTable.ReadString(940260);
            // This is the second angle-2 block, under the same tnAngleselection condition as the
            // first.
            if (tnAngleselection == 2)
            {
                lcSqlstring += StringTable.ReadString(940418);
                lcSqlstring += StringTable.ReadString(940545);
                lcSqlstring += StringTable.ReadString(940725);
                lcSqlstring += StringTable.ReadString(940903);
                lcSqlstring += StringTable.ReadString(941002);
                lcSqlstring += StringTable.ReadString(941168);
            }
            lcSqlstring += StringTable.ReadString(941332);
            lcSqlstring += StringTable.ReadString(941437);
            lcSqlstring += StringTable.ReadString(941609);
            lcSqlstring += StringTable.ReadString(941779);
            lcSqlstring += StringTable.ReadString(941888);
            lcSqlstring += StringTable.ReadString(942062);
            lcSqlstring += StringTable.ReadString(942234);
            lcSqlstring += StringTable.ReadString(942331);
            lcSqlstring += StringTable.ReadString(942414);
            lcSqlstring += StringTable.ReadString(942574);
            // The branch list is placed before the flag list and wrapped by fragments 942732 and
            // 942799.
            lcSqlstring = lcSqlstring + StringTable.ReadString(942732) + lcBranch + lcFlags + StringTable.ReadString(942799);
            lcSqlstring += StringTable.ReadString(942808);
            lcSqlstring += StringTable.ReadString(942835);
            lcSqlstring += StringTable.ReadString(942924);
            lcSqlstring += StringTable.ReadString(943017);
            lcSqlstring += StringTable.ReadString(943116);
            lcSqlstring += StringTable.ReadString(943211);
            lcSqlstring += StringTable.ReadString(943336);
            lcSqlstring += StringTable.ReadString(943461);
            lcSqlstring += StringTable.ReadString(943574);
            lcSqlstring += StringTable.ReadString(943716);
            lcSqlstring += StringTable.ReadString(943858);
            lcSqlstring += StringTable.ReadString(944008);
            lcSqlstring += StringTable.ReadString(944125);
            lcSqlstring += StringTable.ReadString(944208);
            lcSqlstring += StringTable.ReadString(944293);
            lcSqlstring += StringTable.ReadString(944378);
            // This is the third angle-2 block, which completes the set appended only when
            // tnAngleselection is 2.
            if (tnAngleselection == 2)
            {
                lcSqlstring += StringTable.ReadString(944459);
                lcSqlstring += StringTable.ReadString(944564);
                lcSqlstring += StringTable.ReadString(944677);
                lcSqlstring += StringTable.ReadString(944790);
                lcSqlstring += StringTable.ReadString(944903);
                lcSqlstring += StringTable.ReadString(945000);
                lcSqlstring += StringTable.ReadString(945079);
                lcSqlstring += StringTable.ReadString(945188);
                lcSqlstring += StringTable.ReadString(945285);
                lcSqlstring += StringTable.ReadString(945390);
                lcSqlstring += StringTable.ReadString(945503);
                lcSqlstring += StringTable.ReadString(945604);
                lcSqlstring += StringTable.ReadString(945705);
                lcSqlstring += StringTable.ReadString(945810);
                lcSqlstring += StringTable.ReadString(945901);
                lcSqlstring += StringTable.ReadString(945992);
            }
            lcSqlstring += StringTable.ReadString(946083);
            lcSqlstring += StringTable.ReadString(5887);
            lcSqlstring += StringTable.ReadString(946188);
            lcSqlstring += StringTable.ReadString(946275);
            lcSqlstring += StringTable.ReadString(946415);
            lcSqlstring += StringTable.ReadString(946563);
            lcSqlstring += StringTable.ReadString(876355);
            lcSqlstring += StringTable.ReadString(220180);
            lcSqlstring += StringTable.ReadString(6469);
            lcSqlstring += StringTable.ReadString(946723);
            lcSqlstring += StringTable.ReadString(946778);
            lcSqlstring += StringTable.ReadString(946883);
            lcSqlstring += StringTable.ReadString(946972);
            lcSqlstring += StringTable.ReadString(947049);
            lcSqlstring += StringTable.ReadString(947130);
            lcSqlstring += StringTable.ReadString(947223);
            lcSqlstring += StringTable.ReadString(947328);
            lcSqlstring += StringTable.ReadString(256854);
            lcSqlstring += StringTable.ReadString(947429);
            lcSqlstring += StringTable.ReadString(947563);
            lcSqlstring += StringTable.ReadString(167518);
            lcSqlstring += StringTable.ReadString(947654);
            lcSqlstring += StringTable.ReadString(947747);
            lcSqlstring += StringTable.ReadString(947862);
            lcSqlstring += StringTable.ReadString(948042);
            lcSqlstring += StringTable.ReadString(948204);
            lcSqlstring += StringTable.ReadString(948325);
            lcSqlstring += StringTable.ReadString(948450);
            lcSqlstring += StringTable.ReadString(948686);
            lcSqlstring += StringTable.ReadString(947747);
            lcSqlstring += StringTable.ReadString(947862);
            lcSqlstring += StringTable.ReadString(948042);
            lcSqlstring += StringTable.ReadString(948204);
            lcSqlstring += StringTable.ReadString(948325);
            lcSqlstring += StringTable.ReadString(948779);
            lcSqlstring += StringTable.ReadString(168315);
            lcSqlstring += StringTable.ReadString(168366);
            lcSqlstring += StringTable.ReadString(259697);
            lcSqlstring += StringTable.ReadString(463724);
            lcSqlstring += StringTable.ReadString(2038);
            lcSqlstring += StringTable.ReadString(948997);
            lcSqlstring += StringTable.ReadString(949084);
            lcSqlstring += StringTable.ReadString(949244);
            lcSqlstring += StringTable.ReadString(949468);
            lcSqlstring += StringTable.ReadString(949674);
            lcSqlstring += StringTable.ReadString(949840);
            lcSqlstring += StringTable.ReadString(950010);
            lcSqlstring += StringTable.ReadString(950174);
            lcSqlstring += StringTable.ReadString(950440);
            lcSqlstring += StringTable.ReadString(950529);
            lcSqlstring += StringTable.ReadString(950697);
            lcSqlstring += StringTable.ReadString(950929);
            lcSqlstring += StringTable.ReadString(951143);
            lcSqlstring += StringTable.ReadString(951317);
            lcSqlstring += StringTable.ReadString(951495);
            lcSqlstring += StringTable.ReadString(220907);
            lcSqlstring += StringTable.ReadString(29643);
            lcSqlstring += StringTable.ReadString(387728);
            lcSqlstring += StringTable.ReadString(951765);
            lcSqlstring += StringTable.ReadString(951915);
            lcSqlstring += StringTable.ReadString(5887);
            lcSqlstring += StringTable.ReadString(952016);
            lcSqlstring += StringTable.ReadString(952148);
            lcSqlstring += StringTable.ReadString(262006);
            lcSqlstring += StringTable.ReadString(952237);
            lcSqlstring += StringTable.ReadString(952328);
            lcSqlstring += StringTable.ReadString(952441);
            lcSqlstring += StringTable.ReadString(952619);
            lcSqlstring += StringTable.ReadString(712903);
            lcSqlstring += StringTable.ReadString(952779);
            lcSqlstring += StringTable.ReadString(952902);
            lcSqlstring += StringTable.ReadString(953136);
            lcSqlstring += StringTable.ReadString(953243);
            lcSqlstring += StringTable.ReadString(953370);
            lcSqlstring += StringTable.ReadString(953562);
            lcSqlstring += StringTable.ReadString(953736);
            lcSqlstring += StringTable.ReadString(953870);
            lcSqlstring += StringTable.ReadString(954008);
            lcSqlstring += StringTable.ReadString(954244);
            lcSqlstring += StringTable.ReadString(954361);
            lcSqlstring += StringTable.ReadString(954543);
            lcSqlstring += StringTable.ReadString(172895);
            lcSqlstring += StringTable.ReadString(954612);
            lcSqlstring += StringTable.ReadString(262498);
            lcSqlstring += StringTable.ReadString(220180);
            lcSqlstring += StringTable.ReadString(262006);
            lcSqlstring += StringTable.ReadString(952237);
            lcSqlstring += StringTable.ReadString(954663);
            lcSqlstring += StringTable.ReadString(954827);
            lcSqlstring += StringTable.ReadString(955055);
            lcSqlstring += StringTable.ReadString(955265);
            lcSqlstring += StringTable.ReadString(955435);
            lcSqlstring += StringTable.ReadString(955609);
            lcSqlstring += StringTable.ReadString(953136);
            lcSqlstring += StringTable.ReadString(955893);
            lcSqlstring += StringTable.ReadString(956071);
            lcSqlstring += StringTable.ReadString(956313);
            lcSqlstring += StringTable.ReadString(956537);
            lcSqlstring += StringTable.ReadString(956721);
            lcSqlstring += StringTable.ReadString(956909);
            lcSqlstring += StringTable.ReadString(957195);
            lcSqlstring += StringTable.ReadString(957314);
            lcSqlstring += StringTable.ReadString(954543);
            lcSqlstring += StringTable.ReadString(326746);
            lcSqlstring += StringTable.ReadString(449939);
            lcSqlstring += StringTable.ReadString(262498);
            lcSqlstring += StringTable.ReadString(957500);
            lcSqlstring += StringTable.ReadString(256854);
            lcSqlstring += StringTable.ReadString(957557);
            lcSqlstring += StringTable.ReadString(957646);
            lcSqlstring += StringTable.ReadString(946415);
            lcSqlstring += StringTable.ReadString(946563);
            lcSqlstring += StringTable.ReadString(876355);
            lcSqlstring += StringTable.ReadString(463724);
            lcSqlstring += StringTable.ReadString(8631);
            lcSqlstring += StringTable.ReadString(957788);
            lcSqlstring += StringTable.ReadString(957831);
            lcSqlstring += StringTable.ReadString(957981);
            lcSqlstring += StringTable.ReadString(218324);
            lcSqlstring += StringTable.ReadString(958088);
            lcSqlstring += StringTable.ReadString(958195);
            lcSqlstring += StringTable.ReadString(958325);
            lcSqlstring += StringTable.ReadString(958519);
            lcSqlstring += StringTable.ReadString(958695);
            lcSqlstring += StringTable.ReadString(958831);
            lcSqlstring += StringTable.ReadString(958971);
            lcSqlstring += StringTable.ReadString(959221);
            lcSqlstring += StringTable.ReadString(959344);
            lcSqlstring += StringTable.ReadString(959492);
            lcSqlstring += StringTable.ReadString(959704);
            lcSqlstring += StringTable.ReadString(959898);
            lcSqlstring += StringTable.ReadString(960052);
            lcSqlstring += StringTable.ReadString(960210);
            lcSqlstring += StringTable.ReadString(960466);
            lcSqlstring += StringTable.ReadString(960602);
            lcSqlstring += StringTable.ReadString(960798);
            lcSqlstring += StringTable.ReadString(82305);
            lcSqlstring += StringTable.ReadString(384246);
            lcSqlstring += StringTable.ReadString(219611);
            lcSqlstring += StringTable.ReadString(172895);
            lcSqlstring += StringTable.ReadString(218324);
            lcSqlstring += StringTable.ReadString(958088);
            lcSqlstring += StringTable.ReadString(960885);
            lcSqlstring += StringTable.ReadString(961065);
            lcSqlstring += StringTable.ReadString(961309);
            lcSqlstring += StringTable.ReadString(961535);
            lcSqlstring += StringTable.ReadString(961721);
            lcSqlstring += StringTable.ReadString(961911);
            lcSqlstring += StringTable.ReadString(962211);
            lcSqlstring += StringTable.ReadString(962326);
            lcSqlstring += StringTable.ReadString(962520);
            lcSqlstring += StringTable.ReadString(962778);
            lcSqlstring += StringTable.ReadString(963018);
            lcSqlstring += StringTable.ReadString(963218);
            lcSqlstring += StringTable.ReadString(963422);
            lcSqlstring += StringTable.ReadString(963724);
            lcSqlstring += StringTable.ReadString(963817);
            lcSqlstring += StringTable.ReadString(963967);
            lcSqlstring += StringTable.ReadString(257959);
            lcSqlstring += StringTable.ReadString(964012);
            lcSqlstring += StringTable.ReadString(258223);
            lcSqlstring += StringTable.ReadString(964043);
            lcSqlstring += StringTable.ReadString(964104);
            lcSqlstring += StringTable.ReadString(964139);
            lcSqlstring += StringTable.ReadString(964236);
            lcSqlstring += StringTable.ReadString(964386);
            lcSqlstring += StringTable.ReadString(964542);
            lcSqlstring += StringTable.ReadString(964710);
            lcSqlstring += StringTable.ReadString(257816);
            lcSqlstring += StringTable.ReadString(29643);
            lcSqlstring += StringTable.ReadString(964769);
            lcSqlstring += StringTable.ReadString(964820);
            lcSqlstring += StringTable.ReadString(964978);
            lcSqlstring += StringTable.ReadString(248340);
            lcSqlstring += StringTable.ReadString(965093);
            lcSqlstring += StringTable.ReadString(965210);
            lcSqlstring += StringTable.ReadString(965337);
            lcSqlstring += StringTable.ReadString(965436);
            lcSqlstring += StringTable.ReadString(965600);
            lcSqlstring += StringTable.ReadString(965746);
            lcSqlstring += StringTable.ReadString(965851);
            lcSqlstring += StringTable.ReadString(965960);
            lcSqlstring += StringTable.ReadString(966180);
            lcSqlstring += StringTable.ReadString(966338);
            lcSqlstring += StringTable.ReadString(966510);
            lcSqlstring += StringTable.ReadString(966660);
            lcSqlstring += StringTable.ReadString(966874);
            lcSqlstring += StringTable.ReadString(967070);
            lcSqlstring += StringTable.ReadString(967226);
            lcSqlstring += StringTable.ReadString(967386);
            lcSqlstring += StringTable.ReadString(967644);
            lcSqlstring += StringTable.ReadString(967848);
            lcSqlstring += StringTable.ReadString(968116);
            lcSqlstring += StringTable.ReadString(471356);
            lcSqlstring += StringTable.ReadString(319660);
            lcSqlstring += StringTable.ReadString(248834);
            lcSqlstring += StringTable.ReadString(471862);
            lcSqlstring += StringTable.ReadString(248340);
            lcSqlstring += StringTable.ReadString(965093);
            lcSqlstring += StringTable.ReadString(968237);
            lcSqlstring += StringTable.ReadString(968415);
            lcSqlstring += StringTable.ReadString(968522);
            lcSqlstring += StringTable.ReadString(968694);
            lcSqlstring += StringTable.ReadString(968848);
            lcSqlstring += StringTable.ReadString(968961);
            lcSqlstring += StringTable.ReadString(969078);
            lcSqlstring += StringTable.ReadString(969306);
            lcSqlstring += StringTable.ReadString(969472);
            lcSqlstring += StringTable.ReadString(969702);
            lcSqlstring += StringTable.ReadString(953370);
            lcSqlstring += StringTable.ReadString(953562);
            lcSqlstring += StringTable.ReadString(953736);
            lcSqlstring += StringTable.ReadString(953870);
            lcSqlstring += StringTable.ReadString(954008);
            lcSqlstring += StringTable.ReadString(969829);
            lcSqlstring += StringTable.ReadString(970009);
            lcSqlstring += StringTable.ReadString(970253);
            lcSqlstring += StringTable.ReadString(471356);
            lcSqlstring += StringTable.ReadString(409939);
            lcSqlstring += StringTable.ReadString(248834);
            lcSqlstring += StringTable.ReadString(970380);
            lcSqlstring += StringTable.ReadString(970520);
            lcSqlstring += StringTable.ReadString(970692);
            lcSqlstring += StringTable.ReadString(970797);
            lcSqlstring += StringTable.ReadString(970902);
            lcSqlstring += StringTable.ReadString(971019);
            lcSqlstring += StringTable.ReadString(971136);
            lcSqlstring += StringTable.ReadString(971217);
            lcSqlstring += StringTable.ReadString(971292);
            // This is the last date placed into the main statement: the start date, closed by
            // fragment 971412.
            lcSqlstring = lcSqlstring + StringTable.ReadString(971325) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(971412);
            lcSqlstring += StringTable.ReadString(971453);
            lcSqlstring += StringTable.ReadString(971484);
            lcSqlstring += StringTable.ReadString(971491);

            // Single quotes in the service state are doubled, the same way as in the client
            // filter. A null value stays null so that Replace is never called on it.
            string lcServicestate = tcServicestate == null ? null : tcServicestate.Replace("'", "''");
            // Null and empty service states both take the first set of fragments, in which no
            // service-state value is placed. A non-empty value takes the second set, where it is
            // placed many times.
            if (string.IsNullOrEmpty(tcServicestate))
            {
                lcSqlstring += StringTable.ReadString(971530);
                lcSqlstring += StringTable.ReadString(971615);
                lcSqlstring += StringTable.ReadString(971943);
                lcSqlstring += StringTable.ReadString(972054);
                lcSqlstring += StringTable.ReadString(972382);
                lcSqlstring += StringTable.ReadString(170848);
                lcSqlstring += StringTable.ReadString(314486);
                lcSqlstring += StringTable.ReadString(170848);
                lcSqlstring += StringTable.ReadString(972514);
                lcSqlstring += StringTable.ReadString(971530);
                lcSqlstring += StringTable.ReadString(972617);
                lcSqlstring += StringTable.ReadString(972941);
                lcSqlstring += StringTable.ReadString(973071);
                lcSqlstring += StringTable.ReadString(973180);
                lcSqlstring += StringTable.ReadString(972941);
                lcSqlstring += StringTable.ReadString(172944);
                lcSqlstring += StringTable.ReadString(368195);
                lcSqlstring += StringTable.ReadString(172944);
                lcSqlstring += StringTable.ReadString(973506);
                lcSqlstring += StringTable.ReadString(971530);
                lcSqlstring += StringTable.ReadString(973607);
                lcSqlstring += StringTable.ReadString(172944);
                lcSqlstring += StringTable.ReadString(973933);
                lcSqlstring += StringTable.ReadString(974261);
                lcSqlstring += StringTable.ReadString(368195);
                lcSqlstring += StringTable.ReadString(172944);
                lcSqlstring += StringTable.ReadString(974370);
                lcSqlstring += StringTable.ReadString(971530);
                lcSqlstring += StringTable.ReadString(972617);
                lcSqlstring += StringTable.ReadString(974471);
                lcSqlstring += StringTable.ReadString(974601);
                lcSqlstring += StringTable.ReadString(973180);
                lcSqlstring += StringTable.ReadString(972941);
                lcSqlstring += StringTable.ReadString(172944);
                lcSqlstring += StringTable.ReadString(368195);
                lcSqlstring += StringTable.ReadString(172944);
                lcSqlstring += StringTable.ReadString(974710);
            }
            else
            {
                lcSqlstring += StringTable.ReadString(974809);
                lcSqlstring += StringTable.ReadString(974886);
                // The escaped service state is placed at each of these points, followed by either
                // fragment 582683 or fragment 582912.
                lcSqlstring = lcSqlstring + StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582683);
                lcSqlstring += StringTable.ReadString(581353);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                lcSqlstring += StringTable.ReadString(975374);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(391553);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(975501);
                lcSqlstring += StringTable.ReadString(974809);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582912);
                lcSqlstring += StringTable.ReadString(975374);
                lcSqlstring += StringTable.ReadString(975590);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                lcSqlstring += StringTable.ReadString(975374);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(391553);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(975693);
                lcSqlstring += StringTable.ReadString(974809);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582683);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582683);
                lcSqlstring += StringTable.ReadString(975782);
                lcSqlstring += StringTable.ReadString(391553);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(975885);
                lcSqlstring += StringTable.ReadString(974809);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975974) + lcServicestate + StringTable.ReadString(582912);
                lcSqlstring += StringTable.ReadString(976114);
                lcSqlstring += StringTable.ReadString(976241);
                lcSqlstring += StringTable.ReadString(974886);
                lcSqlstring = lcSqlstring + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                lcSqlstring += StringTable.ReadString(975374);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(391553);
                lcSqlstring += StringTable.ReadString(954612);
                lcSqlstring += StringTable.ReadString(976344);
            }
            lcSqlstring += StringTable.ReadString(976431);
            lcSqlstring += StringTable.ReadString(976492);
            // The firm number is placed three times in a row here, each followed by fragment 375.
            lcSqlstring = lcSqlstring + StringTable.ReadString(976624) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(976727);
            lcSqlstring += StringTable.ReadString(728580);
            lcSqlstring = lcSqlstring + StringTable.ReadString(976867) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(976942);
            lcSqlstring += StringTable.ReadString(977053);
            lcSqlstring = lcSqlstring + StringTable.ReadString(977136) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSqlstring += StringTable.ReadString(977215);
            lcSqlstring += StringTable.ReadString(977330);
            lcSqlstring += StringTable.ReadString(977405);
            lcSqlstring += StringTable.ReadString(977514);
            // The same null-or-empty test is used as before, so both service-state choices in the
            // statement always follow the same branch.
            if (string.IsNullOrEmpty(tcServicestate))
            {
                lcSqlstring += StringTable.ReadString(977615);
                lcSqlstring += StringTable.ReadString(977712);
            }
            else
            {
                lcSqlstring += StringTable.ReadString(977920);
                // The escaped service state is wrapped by fragments 978029 and 978060.
                lcSqlstring = lcSqlstring + StringTable.ReadString(978029) + lcServicestate + StringTable.ReadString(978060);
            }
            // tnChargeabove is appended as the text of its default double conversion, directly
            // after fragment 978125.
            lcSqlstring = lcSqlstring + StringTable.ReadString(978125) + tnChargeabove.ToString();
            lcSqlstring += StringTable.ReadString(141092);
            lcSqlstring += StringTable.ReadString(978204);
            lcSqlstring += StringTable.ReadString(978251);
            lcSqlstring += StringTable.ReadString(978318);
            lcSqlstring += StringTable.ReadString(978435);
            lcSqlstring += StringTable.ReadString(978556);
            lcSqlstring += StringTable.ReadString(978613);
            lcSqlstring += StringTable.ReadString(978318);
            lcSqlstring += StringTable.ReadString(978435);
            lcSqlstring += StringTable.ReadString(978680);
            lcSqlstring += StringTable.ReadString(978737);
            lcSqlstring += StringTable.ReadString(978318);
            lcSqlstring += StringTable.ReadString(978435);
            lcSqlstring += StringTable.ReadString(978804);
            lcSqlstring += StringTable.ReadString(978861);
            lcSqlstring += StringTable.ReadString(978318);
            lcSqlstring += StringTable.ReadString(978435);
            lcSqlstring += StringTable.ReadString(978928);
            lcSqlstring += StringTable.ReadString(978983);
            lcSqlstring += StringTable.ReadString(979044);
            lcSqlstring += StringTable.ReadString(979071);
            lcSqlstring += StringTable.ReadString(979142);

            // The whole statement runs in a single Fill. Any database error thrown here goes to
            // the outer catch, which logs the statement text.
            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
            int lnXl = loLdcommon.moDataadapter.Fill(loDataTable);
            loDataTable.TableName = StringTable.ReadString(979207);
            // On success the message holds fragment 12071 followed by the row count, for example
            // 42 rows gives the fragment followed by "42". Oracle errors in the angle-3 branch
            // append to this text instead of replacing it.
            loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDataTable.Rows.Count.ToString();

            // The main connection is closed once the result is read. The angle-3 configuration
            // query still works afterwards, because a data adapter's Fill opens a closed
            // connection for the call and closes it again.
            if (loLdcommon.gcConn.State == ConnectionState.Open)
                loLdcommon.gcConn.Close();

            // The second-database write runs only when tnAngleselection is 3. If it fails, the
            // method returns null even though the main query succeeded.
            if (tnAngleselection == 3)
            {
                DataTable loConfig = new DataTable();
                lcSqlstring = StringTable.ReadString(403064);
                lcSqlstring += StringTable.ReadString(755304);
                lcSqlstring += StringTable.ReadString(755367);
                // The configuration query is filtered by the firm number and runs on the main
                // connection.
                lcSqlstring = lcSqlstring + StringTable.ReadString(979238) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                int lnConfig = loLdcommon.moDataadapter.Fill(loConfig);
                int lnFlag = 0;
                // Reads the first configuration row. This code sits outside the inner try, so a
                // result with no rows, or a value that cannot convert to Int16, reaches the outer
                // catch and returns null. Any nonzero value sets lnFlag to 1; zero leaves it at 0.
                if (Convert.ToInt16(loConfig.Rows[0][StringTable.ReadString(755523)]) != 0)
                {
                    lnFlag = 1;
                }

                // The connection string is built by placing the source, user and password values
                // between fixed fragments, without any escaping.
                string lcConnstring = StringTable.ReadString(979390) + tcRakshaksqlsource + StringTable.ReadString(979415) + tcRakshaksqluser + StringTable.ReadString(979434) + tcRakshaksqlpassword + StringTable.ReadString(979455);
                // Declared before the inner try so it exists throughout the try block.
                OracleConnection loRakshakconn = null;
                try
                {
                    loRakshakconn = new OracleConnection(lcConnstring);
                    loRakshakconn.Open();
                    List<string> loPartylist = new List<string>();
                    List<double> loAmountlist = new List<double>();
                    // Builds two parallel lists from the result rows, so index i in both lists
                    // comes from the same row. A value that cannot convert to double throws here
                    // and is handled by the inner catch.
                    for (int i = 0; i <= loDataTable.Rows.Count - 1; i++)
                    {
                        loPartylist.Add(Convert.ToString(loDataTable.Rows[i][StringTable.ReadString(735630)]));
                        loAmountlist.Add(Convert.ToDouble(loDataTable.Rows[i][StringTable.ReadString(979510)]));
                    }
                    // Array binding needs arrays whose length equals ArrayBindCount, which is why
                    // the lists are converted to arrays here.
                    double[] laAmounts = loAmountlist.ToArray();
                    string[] laParties = loPartylist.ToArray();

                    lcSqlstring = string.Empty;
                    lcSqlstring += StringTable.ReadString(979529);
                    // Both statements for the second database use this same middle segment: the
                    // end date, then lnFlag as 0 or 1, between fragments 979618, 979727 and
                    // 979802.
                    lcSqlstring = lcSqlstring + StringTable.ReadString(979618) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(979727) + lnFlag.ToString() + StringTable.ReadString(979802);
                    lcSqlstring += StringTable.ReadString(979865);
                    lcSqlstring += StringTable.ReadString(979982);
                    lcSqlstring += StringTable.ReadString(980087);
                    lcSqlstring += StringTable.ReadString(491335);
                    lcSqlstring += StringTable.ReadString(980200);
                    lcSqlstring += StringTable.ReadString(980221);
                    lcSqlstring += StringTable.ReadString(491453);
                    lcSqlstring += StringTable.ReadString(980387);
                    lcSqlstring += StringTable.ReadString(980406);
                    lcSqlstring += StringTable.ReadString(980566);
                    lcSqlstring += StringTable.ReadString(980774);
                    lcSqlstring += StringTable.ReadString(980795);

                    // Both statements run inside one transaction on the second connection, so
                    // either both are committed together or the catch blocks roll both back.
                    loTransaction = loRakshakconn.BeginTransaction();
                    OracleCommand loCmd = loRakshakconn.CreateCommand();
                    loCmd.Transaction = loTransaction;
                    loCmd.CommandText = lcSqlstring;
                    loCmd.CommandType = CommandType.Text;
                    // Binding by name matches the parameters by their StringTable names, not by
                    // the order in which they are added.
                    loCmd.BindByName = true;
                    // With array binding, the statement runs once for each element of the bound
                    // arrays. Convert.ToInt16 limits the row count to 32767. A larger result
                    // throws OverflowException, which the inner catch handles by rolling back and
                    // returning null.
                    loCmd.ArrayBindCount = Convert.ToInt16(loPartylist.Count);
                    // The amount parameter is bound as Double and the party parameter as Char.
                    // Both take the same-length arrays built above.
                    OracleParameter loAmountparam = new OracleParameter(StringTable.ReadString(980981), OracleDbType.Double);
                    OracleParameter loPartyparam = new OracleParameter(StringTable.ReadString(486805), OracleDbType.Char);
                    loPartyparam.Value = laParties;
                    loAmountparam.Value = laAmounts;
                    loCmd.Parameters.Add(loPartyparam);
                    loCmd.Parameters.Add(loAmountparam);
                    loCmd.ExecuteNonQuery();

                    // The second statement begins with fragment 981012 and reuses the same date
                    // and flag segment as the first statement.
                    lcSqlstring = string.Empty;
                    lcSqlstring += StringTable.ReadString(981012);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(979618) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(979727) + lnFlag.ToString() + StringTable.ReadString(979802);
                    lcSqlstring += StringTable.ReadString(981093);
                    lcSqlstring += StringTable.ReadString(981206);
                    lcSqlstring += StringTable.ReadString(981307);
                    lcSqlstring += StringTable.ReadString(491335);
                    lcSqlstring += StringTable.ReadString(980200);
                    lcSqlstring += StringTable.ReadString(981416);
                    lcSqlstring += StringTable.ReadString(491453);
                    lcSqlstring += StringTable.ReadString(980387);
                    lcSqlstring += StringTable.ReadString(981586);
                    lcSqlstring += StringTable.ReadString(980774);
                    lcSqlstring += StringTable.ReadString(981713);

                    // The same command object is reused for the second statement. Its parameter
                    // collection is cleared and the same two parameter objects are added again,
                    // with their arrays unchanged.
                    loCmd.Transaction = loTransaction;
                    loCmd.CommandText = lcSqlstring;
                    loCmd.CommandType = CommandType.Text;
                    loCmd.BindByName = true;
                    loCmd.ArrayBindCount = Convert.ToInt16(loPartylist.Count);
                    loCmd.Parameters.Clear();
                    loCmd.Parameters.Add(loPartyparam);
                    loCmd.Parameters.Add(loAmountparam);
                    loCmd.ExecuteNonQuery();
                    // The commit happens only after both array-bound statements have run without
                    // throwing.
                    loTransaction.Commit();

                    if (loRakshakconn.State == ConnectionState.Open)
                        loRakshakconn.Close();
                    // Setting loTransaction to null after disposal means the catch blocks will not
                    // try to roll back a committed transaction if a later cleanup step throws.
                    loTransaction.Dispose();
                    loTransaction = null;
                    loCmd.Parameters.Clear();
                    loCmd.Dispose();
                    loCmd = null;
                    loConfig.Rows.Clear();
                    loConfig.Dispose();
                    loPartyparam.Dispose();
                    loAmountparam.Dispose();
                    loPartyparam = null;
                    loAmountparam = null;
                    loPartylist.Clear();
                    loAmountlist.Clear();
                    loPartylist = null;
                    loAmountlist = null;
                }
                catch (OracleException loOraex)
                {
                    // Each listed Oracle error number appends its own StringTable message to the
                    // row-count text already in gcErrormessage. Any unlisted error appends
                    // fragment 982906 followed by the exception message.
                    if (loOraex.Number == 19)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(981861);
                    }
                    else if (loOraex.Number == 1005)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(981954);
                    }
                    else if (loOraex.Number == 1014 || loOraex.ErrorCode == 1090)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982019);
                    }
                    else if (loOraex.Number == 1017)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982128);
                    }
                    else if (loOraex.Number == 1033)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982185);
                    }
                    else if (loOraex.Number == 1045)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982280);
                    }
                    else if (loOraex.Number == 1925)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982347);
                    }
                    else if (loOraex.Number == 12154)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982483);
                    }
                    else if (loOraex.Number == 12203)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982562);
                    }
                    else if (loOraex.Number == 28000)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982669);
                    }
                    else if (loOraex.Number == 28001)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982742);
                    }
                    else if (loOraex.Number == 28002)
                    {
                        loLdcommon.gcErrormessage += StringTable.ReadString(982827);
                    }
                    else
                    {
                        loLdcommon.gcErrormessage = loLdcommon.gcErrormessage + StringTable.ReadString(982906) + loOraex.Message;
                    }
                    // The rollback runs only if BeginTransaction was reached. Errors raised while
                    // opening the connection leave loTransaction null.
                    if (loTransaction != null)
                        loTransaction.Rollback();
                    // Returns null, discarding the main query result. The finally block still
                    // disposes the main connection.
                    return null;
                }
                catch (Exception ex)
                {
                    // lnErrorline stays 0 unless pattern 12078 matches somewhere after the very
                    // start of the stack trace. In that case the text from six characters past the
                    // first occurrence of fragment 12089 is taken, and its leading digits are
                    // parsed. For example, remaining text "57 ..." gives 57, and text with no
                    // leading digits leaves 0.
                    int lnErrorline = 0;
                    if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                    {
                        if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        {
                            string lcLinetext = ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6);
                            int.TryParse(new string(lcLinetext.TakeWhile(char.IsDigit).ToArray()), out lnErrorline);
                        }
                    }

                    // The message combines the exception text, fragment 12466, the current method
                    // name from reflection, fragment 12170 and the parsed line number.
                    loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnErrorline.ToString();
                    // Logged under source name 982913 with the stack trace, the message and the
                    // firm number. The user id and login IP address are joined into one argument.
                    loLdcommon.WriteToErrorLog(StringTable.ReadString(982913), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");
                    // The transaction is rolled back and disposed only if it was started before
                    // the failure.
                    if (loTransaction != null)
                        loTransaction.Rollback();
                    if (loTransaction != null)
                        loTransaction.Dispose();
                    return null;
                }
            }

            // Normal exit cleanup, reached only when every earlier step succeeded, including the
            // angle-3 write when it applies.
            lcSqlstring = null;
            loFabranc.Rows.Clear();
            loFabranc.Dispose();
            // DefaultView.ToTable() builds a new DataTable from the rows the default view exposes.
            // No sort or filter is set here, so it contains every row in result order.
            return loDataTable.DefaultView.ToTable();
        }
        catch (Exception ex)
        {
            // Unlike the inner catch, this keeps the entire stack-trace text after the offset, not
            // only its leading digits. It stays empty when the pattern does not match.
            string lcerrorline = string.Empty;
            if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
            {
                if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    lcerrorline = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
            }

            // The same message layout as the inner catch, except that fragment 44135 goes before
            // the location text.
            loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcerrorline;
            // The log records the method name, the stack trace, the message and, as the last
            // argument, lcSqlstring, the SQL text current at the moment of failure. The firm
            // argument is empty and the user argument is fragment 5646.
            loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlstring);
            // Closed here so the connection is not left open. The finally block then disposes it.
            if (loLdcommon.gcConn.State == ConnectionState.Open)
                loLdcommon.gcConn.Close();
            return null;
        }
        finally
        {
            // The finally block runs on every exit, including the guard, lock and catch returns.
            // It disposes the last adapter stored in the shared field.
            if (loLdcommon.moDataadapter != null)
                loLdcommon.moDataadapter.Dispose();
            loLdcommon.moDataadapter = null;
            // The shared connection is disposed and set to null on every exit. loLdcommon.gcConn
            // must therefore be assigned and opened again before this method, or any other code
            // that uses that field, runs again.
            if (loLdcommon.gcConn != null)
                loLdcommon.gcConn.Dispose();
            loLdcommon.gcConn = null;
        }
    }

    #endregion
}
