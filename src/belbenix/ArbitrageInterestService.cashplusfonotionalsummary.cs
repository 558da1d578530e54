/*
 * Builds one long Oracle query text by joining string-table fragments with the caller's filters,
 * branch restrictions drawn from loLdcommon and the firm number, runs it through an
 * OracleDataAdapter on the caller's connection, and returns the filled DataTable. Failed
 * validation, an empty result or any exception sets loLdcommon.gcErrormessage and returns null
 * instead of a table. loLdcommon acts as shared state: the method reads its connection, branch
 * arrays and filter flags, and writes its error message and adapter. Its finally block disposes
 * and nulls both gcConn and moDataadapter, so each call uses up the connection it was given.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace belbenix
{
    public partial class ArbitrageInterestService : Business.BllDisposable
    {
        /// <summary>
        /// Returns the filled table or null, and callers must read loLdcommon.gcErrormessage to
        /// learn why null came back. The absolute value of tnAngleselection decides whether a query
        /// is built at all (1 or 2); any other value leaves the command text empty. tcClientfilter,
        /// tcScripfilter and tcFoTransactiontype are trimmed with no null check, so a null in any
        /// of them throws inside the try and ends on the catch path. Both having filters are
        /// spliced into the text exactly as passed, so the caller must supply text that fits at
        /// those points.
        /// </summary>
        public DataTable cashplusfonotionalsummary(int tnAngleselection, string tcClientfilter, string tcScripfilter, string tcCashhavingfilter, string tcFohavingfilter, string tcCashTransactiontype, string tcFoTransactiontype, string tcCashsettlementfilter, string tcFosettlementfilter, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the text built so far to
            // WriteToErrorLog. If the failure happens mid-build, the logged text is a prefix of
            // the full query; if Fill fails, it is the whole query.
            string lcsqlcmd = string.Empty;
            // Integer arithmetic inside this block is overflow-checked, including the I + 1
            // look-aheads and the stack-trace offset. An overflow throws into the catch below
            // instead of wrapping around.
            checked
            {
                // Declared outside the try so the final return can hand back the null that the
                // catch assigns. Every path either returns from inside the try or falls through to
                // that last return.
                DataTable loDatatable;
                try
                {
                    // Precondition: gcConn must already be open, because the method never opens
                    // it. Here only the message is set, since there is nothing to close. This
                    // early return still passes through the finally block, which disposes gcConn
                    // and sets it to null, so even a rejected call leaves the caller without a
                    // connection.
                    if (loLdcommon.gcConn.State != ConnectionState.Open)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(1916083);
                        return null;
                    }
                    // Refuses to run when a 64-bit operating system hosts a 32-bit process. Unlike
                    // the previous check, the connection is open at this point, so it is closed
                    // before null is returned, and the finally block then disposes it.
                    if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                    // Operators.CompareString follows Visual Basic rules, where null compares
                    // equal to an empty string, so this test is true when both settlement filters
                    // are null or empty. The non-short-circuit & evaluates both comparisons, which
                    // only read parameters. At least one of the two filters must therefore carry
                    // text, and the other one is given a default further down.
                    if (Operators.CompareString(tcCashsettlementfilter, null, false) == 0 & Operators.CompareString(tcFosettlementfilter, null, false) == 0)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(1916235);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                    // Both ordering strings are read once here and reused in dozens of places in
                    // the query. The same two string-table entries are also the first two values
                    // that tcFoTransactiontype is compared against below.
                    string lcorderby = StringTable.ReadString(1916354);
                    string lcorderbydesc = StringTable.ReadString(1916359);
                    // The derivative and equity versions of each filter are built from the same
                    // input but with different fragments. The derivative ones go into the Fo part
                    // of the query and the equity ones into the cash part.
                    string lcequityclientfilter = string.Empty;
                    string lcderivativeclientfilter = string.Empty;
                    // A client filter that is blank after trimming leaves both client fragments
                    // empty, so nothing but the fixed separators is spliced in later.
                    if (Operators.CompareString(tcClientfilter.Trim(), string.Empty, false) != 0)
                    {
                        // The filter passes through EscapeFilterList. Each occurrence of entry
                        // 30982 is then replaced with a derivative-specific fragment, and the
                        // result is wrapped between opening fragment 1916364 and closing fragment
                        // 31026.
                        lcderivativeclientfilter = lcderivativeclientfilter + StringTable.ReadString(1916364) + EscapeFilterList(tcClientfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1916413)) + StringTable.ReadString(31026);
                        // Same steps as the derivative line, but with opening fragment 1916460 and
                        // replacement 1916505, so the two versions differ only in those pieces.
                        lcequityclientfilter = lcequityclientfilter + StringTable.ReadString(1916460) + EscapeFilterList(tcClientfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1916505)) + StringTable.ReadString(31026);
                    }
                    string lcequityscripfilter = string.Empty;
                    string lcderivativescripfilter = string.Empty;
                    // Built the same way as the client filters, with the scrip-specific opening
                    // fragments 1916548 and 1916644 and replacements 1916597 and 1916689. A blank
                    // scrip filter again leaves both pieces empty.
                    if (Operators.CompareString(tcScripfilter.Trim(), string.Empty, false) != 0)
                    {
                        lcderivativescripfilter = lcderivativescripfilter + StringTable.ReadString(1916548) + EscapeFilterList(tcScripfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1916597)) + StringTable.ReadString(31026);
                        lcequityscripfilter = lcequityscripfilter + StringTable.ReadString(1916644) + EscapeFilterList(tcScripfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1916689)) + StringTable.ReadString(31026);
                    }
                    // Created before the command runs. It is disposed only on the empty-result
                    // path. On success, ownership passes to the caller, who must dispose it.
                    loDatatable = new DataTable();
                    // Short and long order-type fragments, chosen from tcFoTransactiontype below.
                    // The short one goes into the derivative part of the query and the long one
                    // into the cash part. Both stay empty when no case matches.
                    string lcordertypefoshort = string.Empty;
                    string lcordertypefolong = string.Empty;
                    // Trim throws on a null tcFoTransactiontype, which sends control to the catch
                    // block. The comparisons below pass false for text comparison, so they are
                    // ordinal and case-sensitive: a value that differs only in letter case matches
                    // no case.
                    string text = tcFoTransactiontype.Trim();
                    // The nested negated tests act as a five-way match, checked in this order:
                    // entries 1916359, 1916354, 1916732, 1916751 and 1916758. The first equal
                    // value wins and sets its fragments. A value that matches none leaves both
                    // order-type fragments empty.
                    if (Operators.CompareString(text, StringTable.ReadString(1916359), false) != 0)
                    {
                        if (Operators.CompareString(text, StringTable.ReadString(1916354), false) != 0)
                        {
                            if (Operators.CompareString(text, StringTable.ReadString(1916732), false) != 0)
                            {
                                if (Operators.CompareString(text, StringTable.ReadString(1916751), false) != 0)
                                {
                                    if (Operators.CompareString(text, StringTable.ReadString(1916758), false) == 0)
                                    {
                                        // The last three cases each set both fragments, so both
                                        // the derivative and the cash part receive order-type
                                        // text.
                                        lcordertypefoshort = StringTable.ReadString(1917093);
                                        lcordertypefolong = StringTable.ReadString(1917150);
                                    }
                                }
                                else
                                {
                                    lcordertypefoshort = StringTable.ReadString(1916987);
                                    lcordertypefolong = StringTable.ReadString(1917042);
                                }
                            }
                            else
                            {
                                lcordertypefoshort = StringTable.ReadString(1916881);
                                lcordertypefolong = StringTable.ReadString(1916936);
                            }
                        }
                        else
                        {
                            // This case and the first one below set only the short fragment and
                            // leave lcordertypefolong empty. For these two transaction types,
                            // nothing is inserted after fragment 624341 in the cash part.
                            lcordertypefoshort = StringTable.ReadString(1916826);
                        }
                    }
                    else
                    {
                        lcordertypefoshort = StringTable.ReadString(1916771);
                    }
                    // Branch fragments: lcadviceby goes into the cash part, lcaccountingby into
                    // the derivative part, and lcsubbranchinho into both. All three stay empty
                    // unless the branch tests below pass, in which case empty strings add nothing
                    // at those points.
                    string lcadviceby = "";
                    string lcaccountingby = "";
                    string lcsubbranchinho = "";
                    // A null gcBranchid skips all branch handling. A gcBranchid that is non-null
                    // but empty makes Substring(0, 1) throw, which ends in the catch block.
                    if (loLdcommon.gcBranchid != null)
                    {
                        // Branch fragments are built only when the first character of gcBranchid
                        // equals entry 13089. For any other first character, all three fragments
                        // stay empty.
                        if (Operators.CompareString(loLdcommon.gcBranchid.Substring(0, 1), StringTable.ReadString(13089), false) == 0)
                        {
                            // A gcBranchid exactly equal to entry 13092 also skips branch
                            // handling, even though its first character passed the test above.
                            if (Operators.CompareString(loLdcommon.gcBranchid, StringTable.ReadString(13092), false) != 0)
                            {
                                // When gnSubho is 1, the fragments list every usable entry of
                                // gaSubbranchho; otherwise they name only gcBranchcode. lcadviceby
                                // and lcaccountingby start with the same opening fragment 13103
                                // but use different per-entry fragments (364370 and 637286).
                                if (loLdcommon.gnSubho == 1)
                                {
                                    lcadviceby = StringTable.ReadString(13103);
                                    lcaccountingby = StringTable.ReadString(13103);
                                    // Appends one entry per element. Each entry is followed by
                                    // separator 13149 when a non-blank entry comes next, or by
                                    // closing fragment 13158 otherwise. Example: {"A","B",""}
                                    // gives open, A, separator, B, close, and then stops at the
                                    // blank third entry; {"A"} gives open, A, close. A blank first
                                    // element is still appended, and an empty array leaves only
                                    // the opening fragment.
                                    for (int I = 0; I <= loLdcommon.gaSubbranchho.Length - 1; I = checked(I + 1))
                                    {
                                        lcadviceby = lcadviceby + StringTable.ReadString(364370) + loLdcommon.gaSubbranchho[I] + StringTable.ReadString(375);
                                        lcaccountingby = lcaccountingby + StringTable.ReadString(637286) + loLdcommon.gaSubbranchho[I] + StringTable.ReadString(375);
                                        // Looks ahead to the next element to choose between the
                                        // separator and the closing fragment. The bound check
                                        // keeps I + 1 inside the array.
                                        if (I + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                        {
                                            if (Operators.CompareString(loLdcommon.gaSubbranchho[I + 1].Trim(), string.Empty, false) != 0)
                                            {
                                                lcadviceby += StringTable.ReadString(13149);
                                                lcaccountingby += StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                lcadviceby += StringTable.ReadString(13158);
                                                lcaccountingby += StringTable.ReadString(13158);
                                                // Stops at the first blank element after the current
                                                // one, so later entries are never listed, even if
                                                // they are non-blank.
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // The last element gets the closing fragment, so an
                                            // array with no blank entries is closed exactly once.
                                            lcadviceby += StringTable.ReadString(13158);
                                            lcaccountingby += StringTable.ReadString(13158);
                                        }
                                    }
                                    // The sub-branch fragment is built only when at least one of
                                    // the seven filter flags equals 1; the | operator evaluates
                                    // every flag, each a plain field read. Because this sits under
                                    // gnSubho == 1, a single-branch session never gets this
                                    // fragment.
                                    if (loLdcommon.gnFamilyfilter == 1 | loLdcommon.gnSubFamilyfilter == 1 | loLdcommon.gnDealerfilter == 1 | loLdcommon.gnTeamleaderfilter == 1 | loLdcommon.gnIntroducerfilter == 1 | loLdcommon.gnRelationshipfilter == 1 | loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        int I = 0;
                                        // Opens with the same fragment 13103 as the advice and
                                        // accounting lists.
                                        lcsubbranchinho += StringTable.ReadString(13103);
                                        I = 0;
                                        // Walks gaSubbranchcode rather than gaSubbranchho, with
                                        // the same separator, closing and early-stop rules as the
                                        // loop above.
                                        for (I = 0; I <= loLdcommon.gaSubbranchcode.Length - 1; I = checked(I + 1))
                                        {
                                            // One fragment kind is used for every element, chosen
                                            // by the first flag equal to 1 in this order:
                                            // gnFamilyfilter, gnSubFamilyfilter, gnDealerfilter,
                                            // gnCurDealerfilter, gnTeamleaderfilter,
                                            // gnIntroducerfilter. This order puts
                                            // gnCurDealerfilter before gnTeamleaderfilter, unlike
                                            // the guard above, so when both are 1 the fragment for
                                            // gnCurDealerfilter wins. The flags do not change
                                            // inside the loop.
                                            if (loLdcommon.gnFamilyfilter == 1)
                                            {
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            else if (loLdcommon.gnSubFamilyfilter == 1)
                                            {
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            else if (loLdcommon.gnDealerfilter == 1)
                                            {
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            else if (loLdcommon.gnCurDealerfilter == 1)
                                            {
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(525111) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            else if (loLdcommon.gnTeamleaderfilter == 1)
                                            {
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            else if (loLdcommon.gnIntroducerfilter == 1)
                                            {
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            else
                                            {
                                                // Reached only when gnRelationshipfilter is 1,
                                                // because the guard requires one flag to be 1 and
                                                // every earlier branch has ruled out the other six.
                                                lcsubbranchinho = lcsubbranchinho + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[I] + StringTable.ReadString(375);
                                            }
                                            // Same look-ahead as the gaSubbranchho loop: a
                                            // separator before a following non-blank code, and the
                                            // closing fragment before a blank code or after the
                                            // last one.
                                            if (I + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                            {
                                                if (Operators.CompareString(loLdcommon.gaSubbranchcode[I + 1].Trim(), string.Empty, false) != 0)
                                                {
                                                    lcsubbranchinho += StringTable.ReadString(13149);
                                                }
                                                else
                                                {
                                                    lcsubbranchinho += StringTable.ReadString(13158);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                lcsubbranchinho += StringTable.ReadString(13158);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Single-branch form: each list names gcBranchcode alone,
                                    // between its own opening fragment (365055 or 637321) and
                                    // closing fragment 375. lcsubbranchinho stays empty here.
                                    lcadviceby = StringTable.ReadString(365055) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                                    lcaccountingby = StringTable.ReadString(637321) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                                }
                            }
                        }
                    }
                    // Supplies defaults for an empty settlement filter; the guard near the top
                    // ensures that at most one of these two replacements happens. Because
                    // CompareString treats null and empty alike, an empty string is replaced as
                    // well.
                    if (Operators.CompareString(tcCashsettlementfilter, null, false) == 0)
                    {
                        tcCashsettlementfilter = StringTable.ReadString(1917203);
                    }
                    if (Operators.CompareString(tcFosettlementfilter, null, false) == 0)
                    {
                        tcFosettlementfilter = StringTable.ReadString(1917341);
                    }
                    // Only the absolute value decides whether the query is built, but the inner
                    // variant tests compare tnAngleselection itself with 2. Example: -2 gives num
                    // 2, so the block runs, yet every == 2 test is false and the text matches the
                    // variant for 1. Values other than ±1 and ±2 skip the block and leave lcsqlcmd
                    // empty.
                    int num = Math.Abs(tnAngleselection);
                    if (num == 1 || num == 2)
                    {
                        // The command text is assembled strictly in order. Each fragment's
                        // position matters, so inserting, removing or reordering any line changes
                        // the query the database receives.
                        lcsqlcmd += StringTable.ReadString(1917491);
                        lcsqlcmd += StringTable.ReadString(1917582);
                        lcsqlcmd += StringTable.ReadString(1917671);
                        lcsqlcmd += StringTable.ReadString(1917752);
                        lcsqlcmd += StringTable.ReadString(1917825);
                        lcsqlcmd += StringTable.ReadString(1917902);
                        lcsqlcmd += StringTable.ReadString(1917991);
                        lcsqlcmd += StringTable.ReadString(1918076);
                        lcsqlcmd += StringTable.ReadString(1918165);
                        lcsqlcmd += StringTable.ReadString(1918254);
                        lcsqlcmd += StringTable.ReadString(1918359);
                        // The variant for 2 differs from the other variant at this point and at
                        // four later ones. Three of those points replace a fragment and two only
                        // add one, so all five must stay consistent when either variant changes.
                        if (tnAngleselection == 2)
                        {
                            lcsqlcmd += StringTable.ReadString(1918472);
                        }
                        else
                        {
                            lcsqlcmd += StringTable.ReadString(1918557);
                        }
                        lcsqlcmd += StringTable.ReadString(1918600);
                        lcsqlcmd += StringTable.ReadString(1918681);
                        lcsqlcmd += StringTable.ReadString(1918762);
                        lcsqlcmd += StringTable.ReadString(1918835);
                        lcsqlcmd += StringTable.ReadString(1918928);
                        lcsqlcmd += StringTable.ReadString(1919019);
                        lcsqlcmd += StringTable.ReadString(1919104);
                        // The group 378585, 1919189, a varying entry, 387765, 413015 repeats
                        // several times below with different middle entries. Each copy is separate
                        // text rather than a loop, so changing the pattern means editing every
                        // copy.
                        lcsqlcmd += StringTable.ReadString(378585);
                        lcsqlcmd += StringTable.ReadString(1919189);
                        lcsqlcmd += StringTable.ReadString(1919270);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1919337);
                        lcsqlcmd += StringTable.ReadString(378585);
                        lcsqlcmd += StringTable.ReadString(1919189);
                        lcsqlcmd += StringTable.ReadString(1919384);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1919459);
                        lcsqlcmd += StringTable.ReadString(378585);
                        lcsqlcmd += StringTable.ReadString(1919189);
                        lcsqlcmd += StringTable.ReadString(1919514);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1919587);
                        lcsqlcmd += StringTable.ReadString(378585);
                        lcsqlcmd += StringTable.ReadString(1919189);
                        lcsqlcmd += StringTable.ReadString(1919640);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1919713);
                        lcsqlcmd += StringTable.ReadString(378585);
                        lcsqlcmd += StringTable.ReadString(1919766);
                        lcsqlcmd += StringTable.ReadString(1919924);
                        lcsqlcmd += StringTable.ReadString(1920066);
                        lcsqlcmd += StringTable.ReadString(1919270);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1920266);
                        lcsqlcmd += StringTable.ReadString(1920331);
                        lcsqlcmd += StringTable.ReadString(1920428);
                        lcsqlcmd += StringTable.ReadString(1920521);
                        lcsqlcmd += StringTable.ReadString(1920606);
                        lcsqlcmd += StringTable.ReadString(1920683);
                        lcsqlcmd += StringTable.ReadString(1920764);
                        lcsqlcmd += StringTable.ReadString(1920857);
                        lcsqlcmd += StringTable.ReadString(1920946);
                        lcsqlcmd += StringTable.ReadString(1921039);
                        lcsqlcmd += StringTable.ReadString(1921132);
                        lcsqlcmd += StringTable.ReadString(1921241);
                        lcsqlcmd += StringTable.ReadString(1921358);
                        lcsqlcmd += StringTable.ReadString(1921455);
                        lcsqlcmd += StringTable.ReadString(1921540);
                        lcsqlcmd += StringTable.ReadString(1921625);
                        lcsqlcmd += StringTable.ReadString(1921702);
                        lcsqlcmd += StringTable.ReadString(1921755);
                        lcsqlcmd += StringTable.ReadString(1921927);
                        lcsqlcmd += StringTable.ReadString(775777);
                        lcsqlcmd += StringTable.ReadString(811093);
                        lcsqlcmd += StringTable.ReadString(1922127);
                        lcsqlcmd += StringTable.ReadString(1922224);
                        lcsqlcmd += StringTable.ReadString(1922311);
                        lcsqlcmd += StringTable.ReadString(1922398);
                        lcsqlcmd += StringTable.ReadString(1922481);
                        lcsqlcmd += StringTable.ReadString(1922560);
                        lcsqlcmd += StringTable.ReadString(1922641);
                        lcsqlcmd += StringTable.ReadString(1922728);
                        lcsqlcmd += StringTable.ReadString(1922813);
                        lcsqlcmd += StringTable.ReadString(1922902);
                        lcsqlcmd += StringTable.ReadString(1922985);
                        lcsqlcmd += StringTable.ReadString(1923068);
                        lcsqlcmd += StringTable.ReadString(1923147);
                        lcsqlcmd += StringTable.ReadString(1923234);
                        lcsqlcmd += StringTable.ReadString(1923321);
                        lcsqlcmd += StringTable.ReadString(1923416);
                        // Blocks that open with fragment 396235 repeat with different second
                        // entries (1923541, 1924170, 1924383). The shared run from 2038 through
                        // 387765 is copied verbatim into the first two.
                        lcsqlcmd += StringTable.ReadString(396235);
                        lcsqlcmd += StringTable.ReadString(1923541);
                        lcsqlcmd += StringTable.ReadString(2038);
                        lcsqlcmd += StringTable.ReadString(1923640);
                        lcsqlcmd += StringTable.ReadString(1923739);
                        lcsqlcmd += StringTable.ReadString(1923921);
                        lcsqlcmd += StringTable.ReadString(1923739);
                        lcsqlcmd += StringTable.ReadString(2290);
                        lcsqlcmd += StringTable.ReadString(1924020);
                        lcsqlcmd += StringTable.ReadString(1910049);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1924115);
                        lcsqlcmd += StringTable.ReadString(396235);
                        lcsqlcmd += StringTable.ReadString(1924170);
                        lcsqlcmd += StringTable.ReadString(2038);
                        lcsqlcmd += StringTable.ReadString(1923640);
                        lcsqlcmd += StringTable.ReadString(1923739);
                        lcsqlcmd += StringTable.ReadString(1923921);
                        lcsqlcmd += StringTable.ReadString(1923739);
                        lcsqlcmd += StringTable.ReadString(2290);
                        lcsqlcmd += StringTable.ReadString(1924020);
                        lcsqlcmd += StringTable.ReadString(1910049);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(1924328);
                        lcsqlcmd += StringTable.ReadString(396235);
                        lcsqlcmd += StringTable.ReadString(1924383);
                        lcsqlcmd += StringTable.ReadString(413015);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(2038);
                        lcsqlcmd += StringTable.ReadString(1924599);
                        // The run from 220952 to 387728 appears twice in this stretch with
                        // identical entries. Each copy has two near-identical halves that differ
                        // only in the pairs 1924938/1925146 versus 1926642/1926798 and
                        // 1925915/1926073 versus 1927002/1927208.
                        lcsqlcmd += StringTable.ReadString(220952);
                        lcsqlcmd += StringTable.ReadString(1924702);
                        lcsqlcmd += StringTable.ReadString(1924938);
                        lcsqlcmd += StringTable.ReadString(1925146);
                        lcsqlcmd += StringTable.ReadString(1925326);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(1925679);
                        lcsqlcmd += StringTable.ReadString(1925915);
                        lcsqlcmd += StringTable.ReadString(1926073);
                        lcsqlcmd += StringTable.ReadString(1926301);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(222566);
                        lcsqlcmd += StringTable.ReadString(1926539);
                        lcsqlcmd += StringTable.ReadString(220952);
                        lcsqlcmd += StringTable.ReadString(1924702);
                        lcsqlcmd += StringTable.ReadString(1926642);
                        lcsqlcmd += StringTable.ReadString(1926798);
                        lcsqlcmd += StringTable.ReadString(1925326);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(1925679);
                        lcsqlcmd += StringTable.ReadString(1927002);
                        lcsqlcmd += StringTable.ReadString(1927208);
                        lcsqlcmd += StringTable.ReadString(1926301);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(222566);
                        lcsqlcmd += StringTable.ReadString(220907);
                        lcsqlcmd += StringTable.ReadString(1927362);
                        lcsqlcmd += StringTable.ReadString(387728);
                        lcsqlcmd += StringTable.ReadString(1927461);
                        lcsqlcmd += StringTable.ReadString(396235);
                        lcsqlcmd += StringTable.ReadString(1924383);
                        lcsqlcmd += StringTable.ReadString(2038);
                        lcsqlcmd += StringTable.ReadString(1923640);
                        lcsqlcmd += StringTable.ReadString(1923739);
                        lcsqlcmd += StringTable.ReadString(1923921);
                        lcsqlcmd += StringTable.ReadString(1923739);
                        lcsqlcmd += StringTable.ReadString(2290);
                        lcsqlcmd += StringTable.ReadString(1924020);
                        lcsqlcmd += StringTable.ReadString(1910049);
                        lcsqlcmd += StringTable.ReadString(387765);
                        lcsqlcmd += StringTable.ReadString(2038);
                        lcsqlcmd += StringTable.ReadString(1924599);
                        lcsqlcmd += StringTable.ReadString(220952);
                        lcsqlcmd += StringTable.ReadString(1924702);
                        lcsqlcmd += StringTable.ReadString(1924938);
                        lcsqlcmd += StringTable.ReadString(1925146);
                        lcsqlcmd += StringTable.ReadString(1925326);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(1925679);
                        lcsqlcmd += StringTable.ReadString(1925915);
                        lcsqlcmd += StringTable.ReadString(1926073);
                        lcsqlcmd += StringTable.ReadString(1926301);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(222566);
                        lcsqlcmd += StringTable.ReadString(1926539);
                        lcsqlcmd += StringTable.ReadString(220952);
                        lcsqlcmd += StringTable.ReadString(1924702);
                        lcsqlcmd += StringTable.ReadString(1926642);
                        lcsqlcmd += StringTable.ReadString(1926798);
                        lcsqlcmd += StringTable.ReadString(1925326);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(1925679);
                        lcsqlcmd += StringTable.ReadString(1927002);
                        lcsqlcmd += StringTable.ReadString(1927208);
                        lcsqlcmd += StringTable.ReadString(1926301);
                        lcsqlcmd += StringTable.ReadString(1925564);
                        lcsqlcmd += StringTable.ReadString(222566);
                        lcsqlcmd += StringTable.ReadString(220907);
                        lcsqlcmd += StringTable.ReadString(1927362);
                        lcsqlcmd += StringTable.ReadString(387728);
                        lcsqlcmd += StringTable.ReadString(1927516);
                        lcsqlcmd += StringTable.ReadString(1927573);
                        // The sequence 1311348 through 1311765 reappears unchanged at the start of
                        // the second part, after the Fo having filter.
                        lcsqlcmd += StringTable.ReadString(1311348);
                        lcsqlcmd += StringTable.ReadString(44680);
                        lcsqlcmd += StringTable.ReadString(44755);
                        lcsqlcmd += StringTable.ReadString(44820);
                        lcsqlcmd += StringTable.ReadString(44534);
                        lcsqlcmd += StringTable.ReadString(1311425);
                        lcsqlcmd += StringTable.ReadString(1311502);
                        lcsqlcmd += StringTable.ReadString(1311583);
                        lcsqlcmd += StringTable.ReadString(1311666);
                        lcsqlcmd += StringTable.ReadString(1311765);
                        lcsqlcmd += StringTable.ReadString(1927658);
                        // Second variant point: the two variants use different fragments here
                        // (1927735 versus 1927816).
                        if (tnAngleselection == 2)
                        {
                            lcsqlcmd += StringTable.ReadString(1927735);
                        }
                        else
                        {
                            lcsqlcmd += StringTable.ReadString(1927816);
                        }
                        lcsqlcmd += StringTable.ReadString(1927857);
                        // Most fragments from here to the ordering groups are repeated in the
                        // second part below. A few entries differ, such as 1382157 and 1927940,
                        // which become 1377989 and 1942843 there, and 1929542, which becomes
                        // 1943172.
                        lcsqlcmd += StringTable.ReadString(1382157);
                        lcsqlcmd += StringTable.ReadString(1927940);
                        lcsqlcmd += StringTable.ReadString(1928019);
                        lcsqlcmd += StringTable.ReadString(1928094);
                        lcsqlcmd += StringTable.ReadString(1928161);
                        lcsqlcmd += StringTable.ReadString(1928236);
                        lcsqlcmd += StringTable.ReadString(1928323);
                        lcsqlcmd += StringTable.ReadString(1928406);
                        lcsqlcmd += StringTable.ReadString(1928483);
                        lcsqlcmd += StringTable.ReadString(1928562);
                        lcsqlcmd += StringTable.ReadString(1928639);
                        lcsqlcmd += StringTable.ReadString(1928752);
                        lcsqlcmd += StringTable.ReadString(1928849);
                        lcsqlcmd += StringTable.ReadString(1928942);
                        lcsqlcmd += StringTable.ReadString(1929043);
                        lcsqlcmd += StringTable.ReadString(1929152);
                        lcsqlcmd += StringTable.ReadString(1929261);
                        lcsqlcmd += StringTable.ReadString(1929378);
                        lcsqlcmd += StringTable.ReadString(1929461);
                        lcsqlcmd += StringTable.ReadString(1929542);
                        lcsqlcmd += StringTable.ReadString(1929591);
                        // lcorderby and lcorderbydesc are spliced between wrapper fragments many
                        // times. In each group, the order of the two values and the suffix that
                        // follows each (1929747, 1929891 or 1930257) must be kept as written,
                        // because the same wrappers are reused with the values in swapped
                        // positions later.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1929624) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1929624) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd += StringTable.ReadString(1929964);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930134) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930134) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd += StringTable.ReadString(396678);
                        lcsqlcmd += StringTable.ReadString(396715);
                        lcsqlcmd += StringTable.ReadString(1930330);
                        lcsqlcmd += StringTable.ReadString(1930389);
                        // Same shape as the group just above, but with wrappers 1930426 and
                        // 1930796 and separator 1930551 instead of 1929624, 1930134 and 1929820.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930426) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930426) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd += StringTable.ReadString(1930624);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930796) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930796) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd += StringTable.ReadString(588561);
                        lcsqlcmd += StringTable.ReadString(779610);
                        lcsqlcmd += StringTable.ReadString(1930921);
                        lcsqlcmd += StringTable.ReadString(704476);
                        lcsqlcmd += StringTable.ReadString(1930960);
                        lcsqlcmd += StringTable.ReadString(1347140);
                        // Here each ordering value opens a six-fragment block from 313024 to
                        // 314423. The blocks differ only in their third and fifth entries, which
                        // come in matched pairs: 1931328 with 1931474, 1931870 with 1931971, and
                        // 1932380 with 1932526.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931328);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931474);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931328);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931474);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd += StringTable.ReadString(1931628);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931870);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931971);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd += StringTable.ReadString(1932080);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931870);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931971);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1932380);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1932526);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1932380);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1932526);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd += StringTable.ReadString(314486);
                        lcsqlcmd += StringTable.ReadString(170848);
                        lcsqlcmd += StringTable.ReadString(1347601);
                        lcsqlcmd += StringTable.ReadString(588561);
                        lcsqlcmd += StringTable.ReadString(1347140);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1932680);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1932680);
                        lcsqlcmd += StringTable.ReadString(1931628);
                        lcsqlcmd += StringTable.ReadString(1932814);
                        lcsqlcmd += StringTable.ReadString(1932080);
                        lcsqlcmd += StringTable.ReadString(1932814);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1932903);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1932903);
                        lcsqlcmd += StringTable.ReadString(314486);
                        lcsqlcmd += StringTable.ReadString(170848);
                        lcsqlcmd += StringTable.ReadString(1347601);
                        lcsqlcmd += StringTable.ReadString(478664);
                        lcsqlcmd += StringTable.ReadString(1933037);
                        lcsqlcmd += StringTable.ReadString(1929591);
                        // Mirrors the group opened by 1929624 with lcorderby. Wrappers 1930134 and
                        // 1929624 trade places, as do lcorderby and lcorderbydesc, while the
                        // sequence of suffixes stays the same. Keep the two groups exactly as they
                        // stand relative to each other.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930134) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930134) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd += StringTable.ReadString(1933241);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1929624) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1929624) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1929820);
                        lcsqlcmd += StringTable.ReadString(396678);
                        lcsqlcmd += StringTable.ReadString(396715);
                        lcsqlcmd += StringTable.ReadString(1933411);
                        lcsqlcmd += StringTable.ReadString(1930389);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933470) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933470) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd += StringTable.ReadString(1933672);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933846) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933846) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd += StringTable.ReadString(29602);
                        lcsqlcmd += StringTable.ReadString(29643);
                        lcsqlcmd += StringTable.ReadString(1930921);
                        lcsqlcmd += StringTable.ReadString(1933973);
                        lcsqlcmd += StringTable.ReadString(1934006);
                        lcsqlcmd += StringTable.ReadString(1347140);
                        // Compared with the earlier six-fragment blocks, wrappers 1932238 and
                        // 1931063 and the two ordering values trade places. The middle pair in
                        // each block is not simply reversed, so each block must be kept exactly as
                        // written.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1932380);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1932526);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931328);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931474);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd += StringTable.ReadString(1934107);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931870);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931971);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd += StringTable.ReadString(1934349);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931870);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931971);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1932380);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1932526);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(313024);
                        lcsqlcmd += StringTable.ReadString(1931205);
                        lcsqlcmd += StringTable.ReadString(1931328);
                        lcsqlcmd += StringTable.ReadString(439221);
                        lcsqlcmd += StringTable.ReadString(1931474);
                        lcsqlcmd += StringTable.ReadString(314423);
                        lcsqlcmd += StringTable.ReadString(314486);
                        lcsqlcmd += StringTable.ReadString(170848);
                        lcsqlcmd += StringTable.ReadString(1347601);
                        lcsqlcmd += StringTable.ReadString(588561);
                        lcsqlcmd += StringTable.ReadString(1347140);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1932903);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1932238) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1932903);
                        lcsqlcmd += StringTable.ReadString(1934107);
                        lcsqlcmd += StringTable.ReadString(1932814);
                        lcsqlcmd += StringTable.ReadString(1934349);
                        lcsqlcmd += StringTable.ReadString(1932814);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1932680);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1931063) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1932680);
                        lcsqlcmd += StringTable.ReadString(314486);
                        lcsqlcmd += StringTable.ReadString(170848);
                        lcsqlcmd += StringTable.ReadString(1347601);
                        lcsqlcmd += StringTable.ReadString(478664);
                        lcsqlcmd += StringTable.ReadString(1934507);
                        lcsqlcmd += StringTable.ReadString(1934711);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930426) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930426) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd += StringTable.ReadString(1930624);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930796) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1930796) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1930551);
                        lcsqlcmd += StringTable.ReadString(588561);
                        lcsqlcmd += StringTable.ReadString(779610);
                        lcsqlcmd += StringTable.ReadString(1934746);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1934793) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1934931);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1934793) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1934931);
                        lcsqlcmd += StringTable.ReadString(1935016);
                        lcsqlcmd += StringTable.ReadString(1934931);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935200) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1934931);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935200) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1934931);
                        lcsqlcmd += StringTable.ReadString(347370);
                        lcsqlcmd += StringTable.ReadString(168366);
                        lcsqlcmd += StringTable.ReadString(1935338);
                        lcsqlcmd += StringTable.ReadString(1930389);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933846) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933846) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd += StringTable.ReadString(1935409);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933470) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1933470) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1933597);
                        lcsqlcmd += StringTable.ReadString(29602);
                        lcsqlcmd += StringTable.ReadString(29643);
                        lcsqlcmd += StringTable.ReadString(1930921);
                        lcsqlcmd += StringTable.ReadString(704476);
                        lcsqlcmd += StringTable.ReadString(1930960);
                        lcsqlcmd += StringTable.ReadString(260609);
                        // Blocks opened by 1935583 and 1936457 follow the same six-fragment
                        // pattern, using fragments 82370 through 774212. They pair 1935852 with
                        // 1936000, 598116 with 1936346, and 1936601 with 1936749.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1935852);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936000);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1935852);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936000);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd += StringTable.ReadString(1936156);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(598116);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936346);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1936601);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936749);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1936601);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936749);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd += StringTable.ReadString(598219);
                        lcsqlcmd += StringTable.ReadString(378439);
                        lcsqlcmd += StringTable.ReadString(1064984);
                        lcsqlcmd += StringTable.ReadString(345492);
                        lcsqlcmd += StringTable.ReadString(260609);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderby + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1936905);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1936905);
                        lcsqlcmd += StringTable.ReadString(1937041);
                        lcsqlcmd += StringTable.ReadString(1937285);
                        lcsqlcmd += StringTable.ReadString(1937376);
                        lcsqlcmd += StringTable.ReadString(1937285);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderbydesc + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1937536);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderby + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1937536);
                        lcsqlcmd += StringTable.ReadString(598219);
                        lcsqlcmd += StringTable.ReadString(378439);
                        lcsqlcmd += StringTable.ReadString(1064984);
                        lcsqlcmd += StringTable.ReadString(1937672);
                        // Another ordering group, with wrappers 1937864 and 1938247 and separator
                        // 1937994, shaped like the groups that use 1929820 and 1930551.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1937864) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1937994);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1937864) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1937994);
                        lcsqlcmd += StringTable.ReadString(1938071);
                        lcsqlcmd += StringTable.ReadString(1937994);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1938247) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1937994);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1938247) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1937994);
                        lcsqlcmd += StringTable.ReadString(345492);
                        lcsqlcmd += StringTable.ReadString(161903);
                        lcsqlcmd += StringTable.ReadString(1938377);
                        lcsqlcmd += StringTable.ReadString(704476);
                        lcsqlcmd += StringTable.ReadString(1930960);
                        lcsqlcmd += StringTable.ReadString(260609);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1936601);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936749);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1935852);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936000);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd += StringTable.ReadString(1938418);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(598116);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936346);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1936601);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936749);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(82370);
                        lcsqlcmd += StringTable.ReadString(1935727);
                        lcsqlcmd += StringTable.ReadString(1935852);
                        lcsqlcmd += StringTable.ReadString(199750);
                        lcsqlcmd += StringTable.ReadString(1936000);
                        lcsqlcmd += StringTable.ReadString(774212);
                        lcsqlcmd += StringTable.ReadString(598219);
                        lcsqlcmd += StringTable.ReadString(378439);
                        lcsqlcmd += StringTable.ReadString(1064984);
                        lcsqlcmd += StringTable.ReadString(29602);
                        lcsqlcmd += StringTable.ReadString(260609);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderbydesc + StringTable.ReadString(1929747);
                        lcsqlcmd += StringTable.ReadString(1937536);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1936457) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1937536);
                        lcsqlcmd += StringTable.ReadString(1938608);
                        lcsqlcmd += StringTable.ReadString(1937285);
                        lcsqlcmd += StringTable.ReadString(1938852);
                        lcsqlcmd += StringTable.ReadString(1937285);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderby + StringTable.ReadString(1929891);
                        lcsqlcmd += StringTable.ReadString(1936905);
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1935583) + lcorderbydesc + StringTable.ReadString(1930257);
                        lcsqlcmd += StringTable.ReadString(1936905);
                        lcsqlcmd += StringTable.ReadString(598219);
                        lcsqlcmd += StringTable.ReadString(378439);
                        lcsqlcmd += StringTable.ReadString(1064984);
                        lcsqlcmd += StringTable.ReadString(1939012);
                        lcsqlcmd += StringTable.ReadString(1939188);
                        lcsqlcmd += StringTable.ReadString(1939247);
                        lcsqlcmd += StringTable.ReadString(1939332);
                        // The session firm number is spliced in as plain text between fragments
                        // 1939532 and 72583. It appears again in the cash part and once more near
                        // the end.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1939532) + loLdcommon.gcFirmnumber + StringTable.ReadString(72583);
                        lcsqlcmd += StringTable.ReadString(1939595);
                        lcsqlcmd += StringTable.ReadString(1939692);
                        lcsqlcmd += StringTable.ReadString(1939781);
                        lcsqlcmd += StringTable.ReadString(1939880);
                        lcsqlcmd += StringTable.ReadString(784910);
                        lcsqlcmd += StringTable.ReadString(785011);
                        lcsqlcmd += StringTable.ReadString(1939971);
                        lcsqlcmd += StringTable.ReadString(1940068);
                        lcsqlcmd += StringTable.ReadString(1940155);
                        lcsqlcmd += StringTable.ReadString(1940262);
                        lcsqlcmd += StringTable.ReadString(1940365);
                        lcsqlcmd += StringTable.ReadString(1940434);
                        lcsqlcmd += StringTable.ReadString(1940533);
                        // lcordertypefoshort is appended directly after fragment 1940616. When no
                        // transaction-type case matched, it is empty and the fragment stands
                        // alone.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1940616) + lcordertypefoshort;
                        // Fragment 5646 separates the Fo settlement filter, the derivative client
                        // filter and the derivative scrip filter. It is appended even when a
                        // filter string is empty, so the separators are always present.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(5646) + tcFosettlementfilter + StringTable.ReadString(5646) + lcderivativeclientfilter + StringTable.ReadString(5646) + lcderivativescripfilter;
                        // The derivative part takes lcaccountingby, while the cash part later
                        // takes lcadviceby; lcsubbranchinho follows in both. Empty branch
                        // fragments add nothing.
                        lcsqlcmd = lcsqlcmd + lcaccountingby + lcsubbranchinho;
                        lcsqlcmd += StringTable.ReadString(1940705);
                        lcsqlcmd += StringTable.ReadString(1940726);
                        lcsqlcmd += StringTable.ReadString(1940777);
                        lcsqlcmd += StringTable.ReadString(1940826);
                        lcsqlcmd += StringTable.ReadString(1940877);
                        lcsqlcmd += StringTable.ReadString(1940922);
                        lcsqlcmd += StringTable.ReadString(1940969);
                        lcsqlcmd += StringTable.ReadString(1941014);
                        // Fourth variant point: for 2 a fragment is added, and for any other value
                        // nothing is.
                        if (tnAngleselection == 2)
                        {
                            lcsqlcmd += StringTable.ReadString(1941065);
                        }
                        lcsqlcmd += StringTable.ReadString(1941116);
                        lcsqlcmd += StringTable.ReadString(1941169);
                        lcsqlcmd += StringTable.ReadString(1941224);
                        lcsqlcmd += StringTable.ReadString(1941287);
                        lcsqlcmd += StringTable.ReadString(1941354);
                        lcsqlcmd += StringTable.ReadString(1941405);
                        lcsqlcmd += StringTable.ReadString(1941460);
                        lcsqlcmd += StringTable.ReadString(1941511);
                        lcsqlcmd += StringTable.ReadString(1941558);
                        lcsqlcmd += StringTable.ReadString(1941609);
                        lcsqlcmd += StringTable.ReadString(1941656);
                        lcsqlcmd += StringTable.ReadString(1941707);
                        lcsqlcmd += StringTable.ReadString(1941764);
                        lcsqlcmd += StringTable.ReadString(1941819);
                        lcsqlcmd += StringTable.ReadString(1941870);
                        lcsqlcmd += StringTable.ReadString(1941923);
                        lcsqlcmd += StringTable.ReadString(1941976);
                        lcsqlcmd += StringTable.ReadString(1942047);
                        lcsqlcmd += StringTable.ReadString(1942110);
                        lcsqlcmd += StringTable.ReadString(1942171);
                        lcsqlcmd += StringTable.ReadString(1942236);
                        lcsqlcmd += StringTable.ReadString(1942305);
                        lcsqlcmd += StringTable.ReadString(1942374);
                        lcsqlcmd += StringTable.ReadString(1942447);
                        lcsqlcmd += StringTable.ReadString(1942502);
                        lcsqlcmd += StringTable.ReadString(1942557);
                        // tcFohavingfilter is appended exactly as passed, followed by fragment
                        // 5720. An empty value adds only that fragment, and a null value
                        // concatenates as an empty string.
                        lcsqlcmd = lcsqlcmd + tcFohavingfilter + StringTable.ReadString(5720);
                        lcsqlcmd += StringTable.ReadString(764458);
                        lcsqlcmd += StringTable.ReadString(1942614);
                        // Start of the second part. It repeats the opening run used earlier, then
                        // diverges at the variant switch just below.
                        lcsqlcmd += StringTable.ReadString(1311348);
                        lcsqlcmd += StringTable.ReadString(44680);
                        lcsqlcmd += StringTable.ReadString(44755);
                        lcsqlcmd += StringTable.ReadString(44820);
                        lcsqlcmd += StringTable.ReadString(44534);
                        lcsqlcmd += StringTable.ReadString(1311425);
                        lcsqlcmd += StringTable.ReadString(1311502);
                        lcsqlcmd += StringTable.ReadString(1311583);
                        lcsqlcmd += StringTable.ReadString(1311666);
                        lcsqlcmd += StringTable.ReadString(1311765);
                        lcsqlcmd += StringTable.ReadString(1942693);
                        // Third variant point. The text used when the value is not 2 is fragment
                        // 1918557, the same one used at the first switch.
                        if (tnAngleselection == 2)
                        {
                            lcsqlcmd += StringTable.ReadString(1942766);
                        }
                        else
                        {
                            lcsqlcmd += StringTable.ReadString(1918557);
                        }
                        lcsqlcmd += StringTable.ReadString(1927857);
                        lcsqlcmd += StringTable.ReadString(1377989);
                        lcsqlcmd += StringTable.ReadString(1942843);
                        lcsqlcmd += StringTable.ReadString(1928019);
                        lcsqlcmd += StringTable.ReadString(1942918);
                        lcsqlcmd += StringTable.ReadString(1942981);
                        lcsqlcmd += StringTable.ReadString(1943052);
                        lcsqlcmd += StringTable.ReadString(1943103);
                        lcsqlcmd += StringTable.ReadString(1928406);
                        lcsqlcmd += StringTable.ReadString(1928483);
                        lcsqlcmd += StringTable.ReadString(1928562);
                        lcsqlcmd += StringTable.ReadString(1928639);
                        lcsqlcmd += StringTable.ReadString(1928752);
                        lcsqlcmd += StringTable.ReadString(1928849);
                        lcsqlcmd += StringTable.ReadString(1928942);
                        lcsqlcmd += StringTable.ReadString(1929043);
                        lcsqlcmd += StringTable.ReadString(1929152);
                        lcsqlcmd += StringTable.ReadString(1929261);
                        lcsqlcmd += StringTable.ReadString(1929378);
                        lcsqlcmd += StringTable.ReadString(1929461);
                        lcsqlcmd += StringTable.ReadString(1943172);
                        lcsqlcmd += StringTable.ReadString(1929591);
                        lcsqlcmd += StringTable.ReadString(1943221);
                        lcsqlcmd += StringTable.ReadString(396402);
                        lcsqlcmd += StringTable.ReadString(396678);
                        lcsqlcmd += StringTable.ReadString(396715);
                        lcsqlcmd += StringTable.ReadString(1930330);
                        lcsqlcmd += StringTable.ReadString(1934711);
                        lcsqlcmd += StringTable.ReadString(1943304);
                        lcsqlcmd += StringTable.ReadString(1943389);
                        lcsqlcmd += StringTable.ReadString(588561);
                        lcsqlcmd += StringTable.ReadString(779610);
                        lcsqlcmd += StringTable.ReadString(1943492);
                        lcsqlcmd += StringTable.ReadString(1929591);
                        lcsqlcmd += StringTable.ReadString(1943561);
                        lcsqlcmd += StringTable.ReadString(396402);
                        lcsqlcmd += StringTable.ReadString(396678);
                        lcsqlcmd += StringTable.ReadString(396715);
                        lcsqlcmd += StringTable.ReadString(1933411);
                        lcsqlcmd += StringTable.ReadString(1934711);
                        lcsqlcmd += StringTable.ReadString(1943644);
                        lcsqlcmd += StringTable.ReadString(1943731);
                        lcsqlcmd += StringTable.ReadString(29602);
                        lcsqlcmd += StringTable.ReadString(29643);
                        lcsqlcmd += StringTable.ReadString(1943836);
                        lcsqlcmd += StringTable.ReadString(1934711);
                        lcsqlcmd += StringTable.ReadString(1943304);
                        lcsqlcmd += StringTable.ReadString(1943905);
                        lcsqlcmd += StringTable.ReadString(588561);
                        lcsqlcmd += StringTable.ReadString(1943974);
                        lcsqlcmd += StringTable.ReadString(1944049);
                        lcsqlcmd += StringTable.ReadString(1934711);
                        lcsqlcmd += StringTable.ReadString(1943304);
                        lcsqlcmd += StringTable.ReadString(1943905);
                        lcsqlcmd += StringTable.ReadString(29602);
                        lcsqlcmd += StringTable.ReadString(1943974);
                        lcsqlcmd += StringTable.ReadString(1944108);
                        lcsqlcmd += StringTable.ReadString(1939247);
                        lcsqlcmd += StringTable.ReadString(1944211);
                        // Second insertion of the firm number, this time after fragment 1944403,
                        // closed by the same fragment 72583.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1944403) + loLdcommon.gcFirmnumber + StringTable.ReadString(72583);
                        lcsqlcmd += StringTable.ReadString(1944462);
                        lcsqlcmd += StringTable.ReadString(753002);
                        lcsqlcmd += StringTable.ReadString(394651);
                        lcsqlcmd += StringTable.ReadString(394746);
                        lcsqlcmd += StringTable.ReadString(1944555);
                        lcsqlcmd += StringTable.ReadString(1944652);
                        lcsqlcmd += StringTable.ReadString(1944733);
                        lcsqlcmd += StringTable.ReadString(395441);
                        lcsqlcmd += StringTable.ReadString(1940365);
                        lcsqlcmd += StringTable.ReadString(395045);
                        lcsqlcmd += StringTable.ReadString(624262);
                        // Cash part: lcordertypefolong follows fragment 624341. For transaction
                        // types that set only the short fragment, nothing is inserted here.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(624341) + lcordertypefolong;
                        // Fragment 138233 comes before the cash settlement filter, and 5646
                        // separates it from the equity client and scrip filters, mirroring the
                        // derivative part.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(138233) + tcCashsettlementfilter + StringTable.ReadString(5646) + lcequityclientfilter + StringTable.ReadString(5646) + lcequityscripfilter;
                        // lcadviceby and then lcsubbranchinho end the filter section of the cash
                        // part.
                        lcsqlcmd = lcsqlcmd + lcadviceby + lcsubbranchinho;
                        // This tail mirrors the one after the derivative filters, with 1944832 in
                        // place of 1940726 and several later entries swapped. Compare both tails
                        // when editing either.
                        lcsqlcmd += StringTable.ReadString(1940705);
                        lcsqlcmd += StringTable.ReadString(1944832);
                        lcsqlcmd += StringTable.ReadString(1940777);
                        lcsqlcmd += StringTable.ReadString(1940826);
                        lcsqlcmd += StringTable.ReadString(1940877);
                        lcsqlcmd += StringTable.ReadString(1940922);
                        lcsqlcmd += StringTable.ReadString(1940969);
                        lcsqlcmd += StringTable.ReadString(1941014);
                        lcsqlcmd += StringTable.ReadString(1941116);
                        lcsqlcmd += StringTable.ReadString(1941169);
                        lcsqlcmd += StringTable.ReadString(1941224);
                        lcsqlcmd += StringTable.ReadString(1941287);
                        lcsqlcmd += StringTable.ReadString(1944879);
                        // Fifth variant point: as before, the variant for 2 only adds a fragment
                        // here.
                        if (tnAngleselection == 2)
                        {
                            lcsqlcmd += StringTable.ReadString(1944926);
                        }
                        lcsqlcmd += StringTable.ReadString(1941405);
                        lcsqlcmd += StringTable.ReadString(1944973);
                        lcsqlcmd += StringTable.ReadString(1945020);
                        lcsqlcmd += StringTable.ReadString(1941558);
                        lcsqlcmd += StringTable.ReadString(1945063);
                        lcsqlcmd += StringTable.ReadString(1945106);
                        lcsqlcmd += StringTable.ReadString(1941819);
                        lcsqlcmd += StringTable.ReadString(1941870);
                        lcsqlcmd += StringTable.ReadString(1941923);
                        lcsqlcmd += StringTable.ReadString(1941976);
                        lcsqlcmd += StringTable.ReadString(1942047);
                        lcsqlcmd += StringTable.ReadString(1942110);
                        lcsqlcmd += StringTable.ReadString(1942171);
                        lcsqlcmd += StringTable.ReadString(1942236);
                        lcsqlcmd += StringTable.ReadString(1942305);
                        lcsqlcmd += StringTable.ReadString(1942374);
                        lcsqlcmd += StringTable.ReadString(1942447);
                        lcsqlcmd += StringTable.ReadString(1942502);
                        lcsqlcmd += StringTable.ReadString(1942557);
                        // tcCashhavingfilter is appended exactly as passed, followed by fragment
                        // 1945153, which differs from the fragment after the Fo having filter.
                        lcsqlcmd = lcsqlcmd + tcCashhavingfilter + StringTable.ReadString(1945153);
                        // Closing section after the cash having filter. Fragments 1945261,
                        // 1945747, 1945806 and 46884 each appear twice in it, so the copies must
                        // be edited together.
                        lcsqlcmd += StringTable.ReadString(766228);
                        lcsqlcmd += StringTable.ReadString(1945184);
                        lcsqlcmd += StringTable.ReadString(1945261);
                        lcsqlcmd += StringTable.ReadString(1945324);
                        lcsqlcmd += StringTable.ReadString(1945383);
                        lcsqlcmd += StringTable.ReadString(1945438);
                        lcsqlcmd += StringTable.ReadString(1945495);
                        lcsqlcmd += StringTable.ReadString(1945558);
                        lcsqlcmd += StringTable.ReadString(1945623);
                        lcsqlcmd += StringTable.ReadString(1945684);
                        lcsqlcmd += StringTable.ReadString(1945747);
                        lcsqlcmd += StringTable.ReadString(1945806);
                        lcsqlcmd += StringTable.ReadString(1945865);
                        lcsqlcmd += StringTable.ReadString(1945920);
                        lcsqlcmd += StringTable.ReadString(1945983);
                        lcsqlcmd += StringTable.ReadString(1946054);
                        lcsqlcmd += StringTable.ReadString(46884);
                        lcsqlcmd += StringTable.ReadString(1945261);
                        lcsqlcmd += StringTable.ReadString(1945747);
                        lcsqlcmd += StringTable.ReadString(1945806);
                        lcsqlcmd += StringTable.ReadString(1946129);
                        lcsqlcmd += StringTable.ReadString(1946289);
                        lcsqlcmd += StringTable.ReadString(1946475);
                        // Final insertion of the firm number, closed by fragment 375 rather than
                        // the 72583 used at the two earlier insertions.
                        lcsqlcmd = lcsqlcmd + StringTable.ReadString(1946594) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                        lcsqlcmd += StringTable.ReadString(1946675);
                        lcsqlcmd += StringTable.ReadString(46884);
                        lcsqlcmd += StringTable.ReadString(1946734);
                        lcsqlcmd += StringTable.ReadString(1946789);
                    }
                    // The adapter is stored on loLdcommon rather than in a local, so the finally
                    // block can dispose it whether Fill succeeds or throws. The assembled text
                    // becomes its select command, run on gcConn.
                    loLdcommon.moDataadapter = new OracleDataAdapter(lcsqlcmd, loLdcommon.gcConn);
                    // Fill runs the query on the connection, which is already open, and loads its
                    // rows and columns into loDatatable. Database errors surface as exceptions and
                    // are handled in the catch block.
                    loLdcommon.moDataadapter.Fill(loDatatable);
                    // An empty result is treated as a failure: an error message is set, the
                    // connection is closed, the table is disposed and null is returned. Callers
                    // therefore never receive a table with zero rows.
                    if (loDatatable.Rows.Count == 0)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(1946836);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (loDatatable != null)
                        {
                            loDatatable.Dispose();
                        }
                        return null;
                    }
                    // On success the connection is closed here. The finally block then disposes it
                    // and nulls gcConn after the return value has been chosen.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcsqlcmd = null;
                    return loDatatable;
                }
                catch (Exception lomsgException)
                {
                    // Line number for the error message, taken from the stack trace. It stays 0
                    // when none can be found.
                    int lnlineno = 0;
                    // The pattern in entry 12078 must match the stack trace, and only a match at
                    // an index above 0 counts; a match at position 0 is ignored.
                    if (Regex.IsMatch(lomsgException.StackTrace, StringTable.ReadString(12078)))
                    {
                        if (Regex.Match(lomsgException.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        {
                            // Finds entry 12089 in the trace, skips six characters from where it
                            // starts, and reads the leading digits with ^\d+. Example: if the
                            // remaining text starts with 857 followed by other characters,
                            // lnlineno becomes 857. If it starts with a non-digit, the match value
                            // is empty, TryParse fails and lnlineno stays 0.
                            int.TryParse(Regex.Match(lomsgException.StackTrace.Substring(lomsgException.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out lnlineno);
                        }
                    }
                    // Joins fragment 12102, the exception message, a new line, fragment 12466, the
                    // current method's name obtained through reflection, fragment 12170 and the
                    // line number. This overwrites any message set earlier in the call.
                    loLdcommon.gcErrormessage = StringTable.ReadString(12102) + lomsgException.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnlineno.ToString();
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Logs under key 1946927 with the stack trace, the composed message, the firm
                    // number, the user id joined directly to the login address with no separator,
                    // and the SQL text built so far.
                    loLdcommon.WriteToErrorLog(StringTable.ReadString(1946927), lomsgException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcsqlcmd);
                    // Setting null makes the return after the catch report failure; the caller
                    // then reads gcErrormessage.
                    loDatatable = null;
                }
                finally
                {
                    // Runs after every return inside the try and after the catch. Both the adapter
                    // and the connection are disposed and their fields set to null, so loLdcommon
                    // needs a new open connection before another query.
                    loLdcommon.moDataadapter?.Dispose();
                    loLdcommon.moDataadapter = null;
                    // The ?. operator skips disposal when a field is already null.
                    loLdcommon.gcConn?.Dispose();
                    loLdcommon.gcConn = null;
                }
                // Reached only after the catch, so it always returns null here. Successful and
                // early-exit paths return from inside the try.
                return loDatatable;
            }
        }
    }
}
