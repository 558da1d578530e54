/*
 * Builds a payout extract for one firm over an Oracle connection held on the shared ldclasslibrary
 * object. It first checks the environment and the setup data, then assembles one long query from
 * StringTable fragments, splicing in dates, the firm number, the financial year, branch filters
 * and the service state, and fills a DataTable with the result. Rows whose element code is 5 are
 * written as text lines to a new file. Rows with code 16 are buffered in parallel lists and
 * array-bound into batch inserts inside a single transaction. Status and errors go out through
 * gcErrormessage and the file name through an out parameter. On every exit, the connection and
 * data adapter on the shared object are disposed and cleared.
 */
using Business;
using Resources;

namespace Galvetro
{
public partial class Kotakaddon:BllDisposable
{
/// <summary>
/// Returns the filled result table on success and null on every failure, with the reason in
/// loLdcommon.gcErrormessage where this method sets one. gcConn must already be open on entry.
/// tdStartdate and tdEnddate bound the period, while tdTransactiondate and tdSpandate are spliced
/// into other parts of the query. A blank tcFilepath means the system temp folder, and a null or
/// empty tcServicestate selects the unfiltered fragments. tcOutputfile receives the written file's
/// full name only on success.
/// </summary>
public System.Data.DataTable PayoutRequestdata(System.DateTime tdStartdate,System.DateTime tdEnddate,Ldcommon.ldclasslibrary loLdcommon, 
System.String tcFilepath, System.DateTime tdTransactiondate,  out System.String tcOutputfile, System.String tcServicestate, System.DateTime tdSpandate)
 {
    // Declared outside the try so the catch block can pass it to the error log; it always holds
    // whichever SQL text was most recently built or assigned.
    System.String lcSql = string.Empty;
    try
    {
        #region
        // The out parameter must be assigned before any return, so setting it first makes every
        // early exit below report no file.
        tcOutputfile = null;
        // The connection must already be open, because this method never opens it. Even on this
        // early return the finally block disposes gcConn and sets it to null, so the caller has to
        // supply a fresh connection for each call.
        if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
        {//A
            loLdcommon.gcErrormessage = StringTable.ReadString(1);
            return null;
        }
        // Rejects a 32-bit process running on a 64-bit operating system before any query runs.
        // Example: Is64BitOperatingSystem true and Is64BitProcess false sets message 205, closes
        // the connection and returns null.
        if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess)
        {// B
            loLdcommon.gcErrormessage = StringTable.ReadString(205);
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
            {//A
                loLdcommon.gcConn.Close();
            }//A
            return null;
        }// B
        System.Data.DataTable loSetupdata = new System.Data.DataTable();
        // getsetupparameters(1, 1) supplies the table used below. It signals its outcome through
        // gcErrormessage rather than through the return value, which is why the next check reads
        // the message.
        loSetupdata = loLdcommon.getsetupparameters(1, 1);
        // Success is recognised when the first two characters of gcErrormessage match StringTable
        // entry 502244. A message shorter than two characters makes Substring throw, which lands
        // in the catch block instead of this branch. On a mismatch, the message left by
        // getsetupparameters stays as the reported error.
        if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.ReadString(502244))
        {//A
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
            {//A
                loLdcommon.gcConn.Close();
            }
            loSetupdata?.Dispose();
            loSetupdata = null;
            return null;
        }
        // The converted value is not kept. The call still throws if the setup table has no rows,
        // lacks that column, or holds a value that cannot become a DateTime, and any of these
        // sends control to the catch block.
        System.Convert.ToDateTime(loSetupdata.Rows[0][StringTable.ReadString(1394575)]);
        System.String lcFilepath;
        // A blank folder falls back to Path.GetTempPath(), which ends in a directory separator. A
        // null tcFilepath throws on Trim and is reported through the catch block.
        if (tcFilepath.Trim() == "")
        {
            lcFilepath = System.IO.Path.GetTempPath();
        }
        else
        {
            // The caller's folder is used as given after trimming. The file name is later appended
            // by plain string concatenation, so the folder needs a trailing separator for the file
            // to be created inside it.
            lcFilepath = tcFilepath.Trim();
        }
        // Createdirectory must succeed before any query runs. On failure the method returns null
        // without setting its own message, leaving whatever Createdirectory put in gcErrormessage.
        if (!loLdcommon.Createdirectory(lcFilepath))
        {
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
            {//A
                loLdcommon.gcConn.Close();
            }
            return null;
        }
        // lcStr and txnbranchvalues stay empty unless the branch test below matches. When it
        // matches, they carry branch restriction fragments that are spliced into the main query;
        // empty strings add no restriction there.
        System.String lcStr = "";
        System.String txnbranchvalues = "";
        System.String txnsubbranchcodes = "";
        System.Data.DataTable loTemp;
        System.IO.StreamWriter loStreamwriter;
        System.String lcFilename;
        int lnSlno;
        // Branch fragments are built only when the first character of gcBranchid matches entry
        // 13089 and the whole id differs from entry 13092. For any other branch id both fragments
        // remain empty.
        if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
        {
            if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
            {
                // When gnSubho is 1 the restriction covers the sub-branch list in gaSubbranchho.
                // Otherwise the else branch further down restricts to the single gcBranchcode.
                if (loLdcommon.gnSubho == 1)
                {
                    // Shared by both list-building loops below. The second loop resets it before
                    // use.
                    int lnCounter = 0;
                    // Up to 75 sub-branch entries, or any count for an individual login, are
                    // listed literally in the fragments. Beyond that, the fragments embed the firm
                    // number and user id instead of a list. Example: 80 entries with
                    // gnIndividuallogin 0 takes the else branch.
                    if ((loLdcommon.gaSubbranchho.Length <= 75) || loLdcommon.gnIndividuallogin==1)
                    {
                        // Both fragments open with the same entry, 13103, but their items get
                        // different prefixes: 13116 for txnbranchvalues and 1394598 for lcStr.
                        txnbranchvalues = StringTable.ReadString(13103);
                        lcStr = StringTable.ReadString(13103);
                        // Each entry is wrapped in its prefix and entry 375, entries are joined by
                        // 13149, and the list is closed by 13158. Example: {A, B, blank} gives
                        // open, A, separator, B, close, and then breaks at the blank; {A, B}
                        // closes after B because there is no next entry. An empty array leaves
                        // only the opening fragment, with no closing one.
                        for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchho.Length - 1; lnCounter++)
                        {
                            txnbranchvalues = txnbranchvalues + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lnCounter] + StringTable.ReadString(375);
                            lcStr = lcStr + StringTable.ReadString(1394598) + loLdcommon.gaSubbranchho[lnCounter] + StringTable.ReadString(375);
                            // Looks one entry ahead to choose between a separator and the closing
                            // fragment. A blank next entry ends the list early, so blank slots
                            // after it in the array are never read.
                            if ((lnCounter + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                            {
                                if (loLdcommon.gaSubbranchho[lnCounter + 1].Trim() != string.Empty)
                                {//A
                                    txnbranchvalues += StringTable.ReadString(13149);
                                    lcStr += StringTable.ReadString(13149);
                                }//A
                                else
                                {//A
                                    txnbranchvalues += StringTable.ReadString(13158);
                                    lcStr += StringTable.ReadString(13158);
                                    break;
                                }//A
                            }
                            else
                            {
                                txnbranchvalues += StringTable.ReadString(13158);
                                lcStr += StringTable.ReadString(13158);
                            }
                        }
                        // The sub-branch code list is built only when at least one of the eight
                        // filter flags equals 1. Its entries come from gaSubbranchcode, not from
                        // gaSubbranchho.
                        if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1)
                            || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1) || (loLdcommon.gnCrossdealerfilter == 1))
                        {
                            lnCounter = 0;
                            txnsubbranchcodes += StringTable.ReadString(13103);
                            // Uses the same look-ahead and early stop as the loop above. The
                            // prefix is chosen by the first set flag in this order: family,
                            // sub-family, dealer, current dealer, cross dealer, team leader,
                            // introducer, and otherwise entry 13474. Example: with family and
                            // dealer both set, only the family prefix is used for every entry.
                            for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchcode.Length - 1; lnCounter++)
                            {
                                if (loLdcommon.gnFamilyfilter == 1)
                                {
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnSubFamilyfilter == 1)
                                {
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnDealerfilter == 1)
                                {
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnCurDealerfilter == 1)
                                {
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    // The cross-dealer case writes the same code twice inside one
                                    // entry: once after prefix 13233, which the dealer case also
                                    // uses, and once after 13323.
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnCounter]
                                        + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnTeamleaderfilter == 1)
                                {
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else if (loLdcommon.gnIntroducerfilter == 1)
                                {
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }
                                else
                                {
                                    // Reached only when the relationship flag is the one that
                                    // admitted the loop, since every other flag is tested first.
                                    txnsubbranchcodes = txnsubbranchcodes + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnCounter] + StringTable.ReadString(375);
                                }

                                if ((lnCounter + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchcode[lnCounter + 1].Trim() != string.Empty)
                                    {//A
                                        txnsubbranchcodes += StringTable.ReadString(13149);
                                    }//A
                                    else
                                    {//A
                                        txnsubbranchcodes += StringTable.ReadString(13158);
                                        break;
                                    }//A
                                }
                                else
                                {
                                    txnsubbranchcodes += StringTable.ReadString(13158);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Above the 75-entry limit, both fragments are fixed text with the firm
                        // number and user id spliced between StringTable pieces, so their length
                        // no longer grows with the sub-branch count.
                        txnbranchvalues = StringTable.ReadString(525160);
                        txnbranchvalues = txnbranchvalues + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                        txnbranchvalues += StringTable.ReadString(364768);
                        lcStr = StringTable.ReadString(1394643);
                        lcStr = lcStr + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                        lcStr += StringTable.ReadString(364768);
                    }
                }
                else
                {
                    // Without the sub-branch mode, the restriction names only gcBranchcode, using
                    // a different prefix in each of the two fragments.
                    txnbranchvalues = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                    lcStr = StringTable.ReadString(1394825) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                }
            }
        }
        // A first small query, keyed on the firm number, must return at least one row. Its first
        // row supplies the flag that later chooses between two shapes of the period sub-query.
        loTemp = new System.Data.DataTable();
        lcSql = StringTable.ReadString(1725087);
        lcSql += StringTable.ReadString(1725227);
        // The firm number is spliced in as literal text and closed by entry 375, as at every other
        // firm-number splice in this method.
        lcSql = lcSql + StringTable.ReadString(1725306) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        // The adapter is stored on the shared loLdcommon object rather than in a local, so the
        // finally block can dispose it on every exit. The main query replaces it later.
        loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSql, loLdcommon.gcConn);
        int lnFill1 = loLdcommon.moDataadapter.Fill(loTemp);
        // If the firm has no settings row, the run stops with message 1725393 before the long
        // query is built.
        if (loTemp.Rows.Count == 0)
        {
            loLdcommon.gcErrormessage = StringTable.ReadString(1725393);
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
            {//A
                loLdcommon.gcConn.Close();
            }
            loTemp?.Dispose();
            loTemp = null;
            return null;
        }
        lcSql = string.Empty;
        // The main statement is assembled from StringTable fragments in a fixed order. Each splice
        // point takes a date formatted with the pattern in entry 435, the firm number, the
        // financial year, the service state or a branch fragment. Any edit must keep each spliced
        // value between the same neighbouring pieces, because the surrounding fragments carry its
        // quoting and closing text.
        lcSql += StringTable.ReadString(1767825) + StringTable.ReadString(1767880) + StringTable.ReadString(1768154)
            + StringTable.ReadString(1768209) + StringTable.ReadString(1768332)
            + StringTable.ReadString(1768447) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
        lcSql += StringTable.ReadString(1768552) + StringTable.ReadString(1768848) + StringTable.ReadString(495295) + StringTable.ReadString(455323)
            + StringTable.ReadString(1768967) + StringTable.ReadString(1769054) + StringTable.ReadString(1769111) + StringTable.ReadString(1769236)
            + StringTable.ReadString(1769353) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
        lcSql += StringTable.ReadString(1769460) + StringTable.ReadString(1769600) + StringTable.ReadString(1769898) + StringTable.ReadString(1770019)
            + StringTable.ReadString(690334) + StringTable.ReadString(1770080) + StringTable.ReadString(1770179) + StringTable.ReadString(1770234)
            + StringTable.ReadString(1770590) + StringTable.ReadString(1770713) + StringTable.ReadString(690334) + StringTable.ReadString(1770776)
            + StringTable.ReadString(1770179) + StringTable.ReadString(1770867) + StringTable.ReadString(1770590) + StringTable.ReadString(314486)
            + StringTable.ReadString(170848) + StringTable.ReadString(1771103) + StringTable.ReadString(791293) + StringTable.ReadString(1771190)
            + StringTable.ReadString(1770590) + StringTable.ReadString(314486) + StringTable.ReadString(170848) + StringTable.ReadString(1771428)
            + StringTable.ReadString(1770179)
            + StringTable.ReadString(1771553) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1771747);
        lcSql += StringTable.ReadString(1770590) + StringTable.ReadString(314486) + StringTable.ReadString(170848) + StringTable.ReadString(1771879)
            + StringTable.ReadString(1770179)
            + StringTable.ReadString(1771996) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1771747);
        lcSql += StringTable.ReadString(1770590) + StringTable.ReadString(1770713) + StringTable.ReadString(170848) + StringTable.ReadString(1772174)
            + StringTable.ReadString(1772265) + StringTable.ReadString(1772539) + StringTable.ReadString(1772821) + StringTable.ReadString(1773101)
            + StringTable.ReadString(1773170) + StringTable.ReadString(1773279) + StringTable.ReadString(1773406) + StringTable.ReadString(1773702)
            + StringTable.ReadString(1773807) + StringTable.ReadString(1773939) + StringTable.ReadString(1774079) + StringTable.ReadString(1774176)
            + StringTable.ReadString(1774301) + StringTable.ReadString(1774404) + StringTable.ReadString(1774489) + StringTable.ReadString(1774614)
            + StringTable.ReadString(1774729)
            + StringTable.ReadString(1774867) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
            + StringTable.ReadString(1774940) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcStr;
        // Like the parts before it, this one is filtered on tdTransactiondate, here together with
        // the firm number.
        lcSql += StringTable.ReadString(18427) + StringTable.ReadString(1775017) + StringTable.ReadString(24398) + StringTable.ReadString(1775094)
            + StringTable.ReadString(1775159) + StringTable.ReadString(1775317) + StringTable.ReadString(1775453)
            + StringTable.ReadString(1775542) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
            + StringTable.ReadString(1775637) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
        // tdSpandate is spliced only here. Every other date in the statement is either the
        // transaction date or a period bound.
        lcSql += StringTable.ReadString(18427) + StringTable.ReadString(1775762) + StringTable.ReadString(24398) + StringTable.ReadString(1775849)
            + StringTable.ReadString(1775918) + StringTable.ReadString(1776082) + StringTable.ReadString(1776298)
            + StringTable.ReadString(1776397) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
            + StringTable.ReadString(1776496) + tdSpandate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
        // This part restricts by firm number, financial year and the lcStr branch fragment, and
        // then by the period from tdStartdate to tdEnddate.
        lcSql += StringTable.ReadString(18427) + StringTable.ReadString(1776607) + StringTable.ReadString(24398) + StringTable.ReadString(1776700)
            + StringTable.ReadString(1776751) + StringTable.ReadString(1725606) + StringTable.ReadString(1725703) + StringTable.ReadString(1725810)
            + StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1265805) + StringTable.ReadString(1726087)
            + StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1265805) + StringTable.ReadString(1726208)
            + StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1726329) + StringTable.ReadString(1726420)
            + StringTable.ReadString(1725899) + StringTable.ReadString(1726006) + StringTable.ReadString(1726519) + StringTable.ReadString(1726610)
            + StringTable.ReadString(1726707) + StringTable.ReadString(1726899) + StringTable.ReadString(74556) + StringTable.ReadString(1727008)
            + StringTable.ReadString(1776840) + StringTable.ReadString(1727406) + StringTable.ReadString(143497) + StringTable.ReadString(1727505)
            + StringTable.ReadString(1727647) + StringTable.ReadString(1727734) + StringTable.ReadString(1727859) + StringTable.ReadString(1727964)
            + StringTable.ReadString(68626) + StringTable.ReadString(1728067) + StringTable.ReadString(1728194) + StringTable.ReadString(1728346)
            + StringTable.ReadString(1728488)
            + StringTable.ReadString(64390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
            + StringTable.ReadString(64483) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcStr
            + StringTable.ReadString(1728656) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816)
            + StringTable.ReadString(1728761) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
        // Applies the end of the period a second time, through a separate fragment pair.
        lcSql += StringTable.ReadString(1399349)
            + StringTable.ReadString(1729186) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
        lcSql += StringTable.ReadString(1399583) + StringTable.ReadString(1729297) + StringTable.ReadString(1729356) + StringTable.ReadString(1729516)
            + StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398866);
        // Repeats the firm, financial-year and lcStr restriction for a part bounded by tdStartdate
        // only.
        lcSql += StringTable.ReadString(1729627) + StringTable.ReadString(1729754) + StringTable.ReadString(1729871) + StringTable.ReadString(68626)
            + StringTable.ReadString(64390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
            + StringTable.ReadString(64483) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + lcStr
            + StringTable.ReadString(1399240) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
        lcSql += StringTable.ReadString(1399349)
            + StringTable.ReadString(1399474) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1398250);
        // The firm number is the only value spliced into this part; the rest is fixed text.
        lcSql += StringTable.ReadString(1399583) + StringTable.ReadString(1298462) + StringTable.ReadString(1729986) + StringTable.ReadString(1730077)
            + StringTable.ReadString(1730164) + StringTable.ReadString(1730257) + StringTable.ReadString(1730320)
            + StringTable.ReadString(1730385) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        lcSql += StringTable.ReadString(1730480) + StringTable.ReadString(1730618) + StringTable.ReadString(1730689) + StringTable.ReadString(1730825)
            + StringTable.ReadString(1731047) + StringTable.ReadString(1731128) + StringTable.ReadString(1731217) + StringTable.ReadString(1731292);
        // Reads the column named by entry 1731319 from the first settings row. A value of 1
        // appends one shape of the period sub-query, and any other value appends the alternative.
        // ToInt16 throws on a null or non-numeric value, which goes to the catch block. The flag
        // must be read before loTemp is reused for the main result.
        if (System.Convert.ToInt16(loTemp.Rows[0][StringTable.ReadString(1731319)]) == 1)
        {
            lcSql += StringTable.ReadString(1731360) + StringTable.ReadString(1731381) + StringTable.ReadString(1731531)
                + StringTable.ReadString(1731612) + loLdcommon.gcFirmnumber + StringTable.ReadString(1731709)
                + StringTable.ReadString(1731720) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816)
                + StringTable.ReadString(1731833) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            // The same date sequence (start, end, start) is used in both shapes, so the two shapes
            // bound rows identically by date.
            lcSql += StringTable.ReadString(606946) + StringTable.ReadString(1731946)
                + StringTable.ReadString(1401434) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401519)
                + StringTable.ReadString(1401610)
                + StringTable.ReadString(1401669) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756)
                + StringTable.ReadString(149664) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401801);
            lcSql += StringTable.ReadString(1731967) + StringTable.ReadString(1732012) + StringTable.ReadString(1732176) + StringTable.ReadString(1732217)
                + StringTable.ReadString(1732264) + StringTable.ReadString(1732359) + StringTable.ReadString(1407751) + StringTable.ReadString(1732430)
                + StringTable.ReadString(1732568) + StringTable.ReadString(1732647) + StringTable.ReadString(1732789) + StringTable.ReadString(1732941)
                + StringTable.ReadString(1733014) + StringTable.ReadString(1733071)
                + StringTable.ReadString(1733211) + loLdcommon.gcFirmnumber + StringTable.ReadString(1731709);
            lcSql += StringTable.ReadString(1733308);
        }
        else
        {
            // The shape used for any flag value other than 1. It is still bounded by firm and
            // period but is built from different fragments and is longer.
            lcSql += StringTable.ReadString(1400803) + StringTable.ReadString(1400832) + StringTable.ReadString(1400905) + StringTable.ReadString(1401010)
                + StringTable.ReadString(1401077) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
                + StringTable.ReadString(1401168) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816)
                + StringTable.ReadString(1401273) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            lcSql += StringTable.ReadString(1401378) + StringTable.ReadString(1401405)
                + StringTable.ReadString(1401434) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401519)
                + StringTable.ReadString(1401610)
                + StringTable.ReadString(1401669) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756)
                + StringTable.ReadString(149664) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401801);
            // This part of the alternative shape uses only the firm number and the end of the
            // period.
            lcSql += StringTable.ReadString(1401848) + StringTable.ReadString(1400832) + StringTable.ReadString(1401901) + StringTable.ReadString(1402018)
                + StringTable.ReadString(1402131) + StringTable.ReadString(1402240) + StringTable.ReadString(1402370) + StringTable.ReadString(1402508)
                + StringTable.ReadString(1401010) + StringTable.ReadString(1402644) + StringTable.ReadString(1402717) + StringTable.ReadString(1402875)
                + StringTable.ReadString(1403031) + StringTable.ReadString(1403179) + StringTable.ReadString(1403286) + StringTable.ReadString(1403399)
                + StringTable.ReadString(1403458) + StringTable.ReadString(1403602) + StringTable.ReadString(1403740) + StringTable.ReadString(1403831)
                + StringTable.ReadString(1403999) + StringTable.ReadString(1404165)
                + StringTable.ReadString(1404329) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
                + StringTable.ReadString(1401273) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            lcSql += StringTable.ReadString(1404521) + StringTable.ReadString(1404620) + StringTable.ReadString(1404717) + StringTable.ReadString(1404812)
                + StringTable.ReadString(1404907) + StringTable.ReadString(1404930) + StringTable.ReadString(1404981) + StringTable.ReadString(1405104)
                + StringTable.ReadString(1405223) + StringTable.ReadString(1405332) + StringTable.ReadString(1733460) + StringTable.ReadString(839942)
                + StringTable.ReadString(1733600) + StringTable.ReadString(1733742) + StringTable.ReadString(1405721) + StringTable.ReadString(168315)
                + StringTable.ReadString(443388) + StringTable.ReadString(1405865) + StringTable.ReadString(346731) + StringTable.ReadString(1405936)
                + StringTable.ReadString(1406084) + StringTable.ReadString(1405721) + StringTable.ReadString(168315) + StringTable.ReadString(443388)
                + StringTable.ReadString(1406228) + StringTable.ReadString(1406295) + StringTable.ReadString(1406360) + StringTable.ReadString(1406411)
                + StringTable.ReadString(1403740)
                + StringTable.ReadString(1406538) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            // The last firm-restricted part of the alternative shape. The shape ends with the
            // three fixed fragments after it.
            lcSql += StringTable.ReadString(1406645) + StringTable.ReadString(1406787) + StringTable.ReadString(1406949) + StringTable.ReadString(1407046)
                + StringTable.ReadString(1733886) + StringTable.ReadString(1407268) + StringTable.ReadString(1407337) + StringTable.ReadString(1407390)
                + StringTable.ReadString(1407542) + StringTable.ReadString(326746) + StringTable.ReadString(455323) + StringTable.ReadString(1407688)
                + StringTable.ReadString(1407751) + StringTable.ReadString(1407802) + StringTable.ReadString(1407929) + StringTable.ReadString(1408014)
                + StringTable.ReadString(1408168) + StringTable.ReadString(1408255) + StringTable.ReadString(1408342) + StringTable.ReadString(1408504)
                + StringTable.ReadString(1408617) + StringTable.ReadString(1408680)
                + StringTable.ReadString(1408767) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcSql += StringTable.ReadString(1408848) + StringTable.ReadString(1408978) + StringTable.ReadString(1409101);
        }
        // Fixed text shared by both shapes, appended before the service-state fragments.
        lcSql += StringTable.ReadString(1734003) + StringTable.ReadString(1734044) + StringTable.ReadString(1734111) + StringTable.ReadString(1735105);
        // A null or empty service state appends four fixed fragments. Any other value appends four
        // fragments, each of which contains the value twice after it passes through
        // EscapeSqlLiteral. A non-empty blank string such as a single space takes the second path.
        if (string.IsNullOrEmpty(tcServicestate))
        {
            lcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1413325) + StringTable.ReadString(1413467)
                + StringTable.ReadString(581353) + StringTable.ReadString(1413121) + StringTable.ReadString(1413584) + StringTable.ReadString(1413728)
                + StringTable.ReadString(581680) + StringTable.ReadString(449939) + StringTable.ReadString(351347) + StringTable.ReadString(449939)
                + StringTable.ReadString(1413843);
            lcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1413325) + StringTable.ReadString(1413728)
                + StringTable.ReadString(581680) + StringTable.ReadString(581867) + StringTable.ReadString(1413121) + StringTable.ReadString(1413584)
                + StringTable.ReadString(1413728) + StringTable.ReadString(581680) + StringTable.ReadString(449939) + StringTable.ReadString(351347)
                + StringTable.ReadString(449939) + StringTable.ReadString(1413920);
            lcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1413325) + StringTable.ReadString(1413467)
                + StringTable.ReadString(449939) + StringTable.ReadString(1413121) + StringTable.ReadString(1413584) + StringTable.ReadString(1413467)
                + StringTable.ReadString(583301) + StringTable.ReadString(351347) + StringTable.ReadString(449939) + StringTable.ReadString(1413997);
            lcSql += StringTable.ReadString(1413084) + StringTable.ReadString(1413121) + StringTable.ReadString(1414074) + StringTable.ReadString(1414214)
                + StringTable.ReadString(582173) + StringTable.ReadString(1414327) + StringTable.ReadString(1413121) + StringTable.ReadString(1413584)
                + StringTable.ReadString(1413728) + StringTable.ReadString(581680) + StringTable.ReadString(449939) + StringTable.ReadString(351347)
                + StringTable.ReadString(449939) + StringTable.ReadString(1414432);
        }
        else
        {
            // Among the method's parameters, tcServicestate is the only text value spliced into
            // the statement. Each of its eight splices in these four blocks goes through
            // EscapeSqlLiteral.
            lcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886)
                + StringTable.ReadString(975088) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582683)
                + StringTable.ReadString(581353) + StringTable.ReadString(974886)
                + StringTable.ReadString(975230) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582912)
                + StringTable.ReadString(975374) + StringTable.ReadString(954612) + StringTable.ReadString(391553) + StringTable.ReadString(954612)
                + StringTable.ReadString(1414542);
            lcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886)
                + StringTable.ReadString(975088) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582912)
                + StringTable.ReadString(975374) + StringTable.ReadString(975590) + StringTable.ReadString(974886)
                + StringTable.ReadString(975230) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582912)
                + StringTable.ReadString(975374) + StringTable.ReadString(954612) + StringTable.ReadString(391553) + StringTable.ReadString(954612)
                + StringTable.ReadString(1414617);
            lcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886)
                + StringTable.ReadString(975088) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582683)
                + StringTable.ReadString(954612) + StringTable.ReadString(974886)
                + StringTable.ReadString(975230) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582683)
                + StringTable.ReadString(975782) + StringTable.ReadString(391553) + StringTable.ReadString(954612)
                + StringTable.ReadString(1414692);
            lcSql += StringTable.ReadString(1414507) + StringTable.ReadString(974886)
                + StringTable.ReadString(975974) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582912)
                + StringTable.ReadString(976114) + StringTable.ReadString(976241) + StringTable.ReadString(974886)
                + StringTable.ReadString(975230) + EscapeSqlLiteral(tcServicestate) + StringTable.ReadString(582912)
                + StringTable.ReadString(975374) + StringTable.ReadString(954612) + StringTable.ReadString(391553) + StringTable.ReadString(954612)
                + StringTable.ReadString(1414767);
        }
        // txnbranchvalues is spliced here, right after the firm number. It is the second branch
        // fragment, distinct from the lcStr fragment used in the earlier parts.
        lcSql += StringTable.ReadString(1735224) + StringTable.ReadString(1735273) + StringTable.ReadString(1735352) + StringTable.ReadString(1735465)
            + StringTable.ReadString(1735570) + StringTable.ReadString(1735641) + StringTable.ReadString(1735764) + StringTable.ReadString(1736200)
            + StringTable.ReadString(1736271) + StringTable.ReadString(1736380) + StringTable.ReadString(1736481) + StringTable.ReadString(1736608)
            + StringTable.ReadString(1736746) + StringTable.ReadString(1737090) + StringTable.ReadString(1737203)
            + StringTable.ReadString(1324203) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) + txnbranchvalues;
        // This part is bounded by tdEnddate before tdStartdate, the reverse of the order used in
        // the earlier parts.
        lcSql += StringTable.ReadString(17069) + StringTable.ReadString(1417756) + StringTable.ReadString(1737506) + StringTable.ReadString(1737636)
            + StringTable.ReadString(1737723) + StringTable.ReadString(1737836) + StringTable.ReadString(1737947) + StringTable.ReadString(1738050)
            + StringTable.ReadString(1418553) + StringTable.ReadString(1738188) + StringTable.ReadString(1738241) + StringTable.ReadString(1738375)
            + StringTable.ReadString(1418969) + loLdcommon.gcFirmnumber + StringTable.ReadString(375)
            + StringTable.ReadString(1419058) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816)
            + StringTable.ReadString(1419161) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
        // Fixed text only; nothing is spliced into this part.
        lcSql += StringTable.ReadString(1419264) + StringTable.ReadString(1738492) + StringTable.ReadString(1738531) + StringTable.ReadString(1738598)
            + StringTable.ReadString(1738836) + StringTable.ReadString(1739052) + StringTable.ReadString(1739169) + StringTable.ReadString(1739286)
            + StringTable.ReadString(1739416) + StringTable.ReadString(1739546) + StringTable.ReadString(1739659) + StringTable.ReadString(1739780)
            + StringTable.ReadString(1739914) + StringTable.ReadString(1777092) + StringTable.ReadString(1740044) + StringTable.ReadString(1740143)
            + StringTable.ReadString(1740277) + StringTable.ReadString(1740400) + StringTable.ReadString(1740471) + StringTable.ReadString(1740677)
            + StringTable.ReadString(1404907) + StringTable.ReadString(1740869) + StringTable.ReadString(1740898) + StringTable.ReadString(1741019)
            + StringTable.ReadString(1741088) + StringTable.ReadString(1741262) + StringTable.ReadString(1741444) + StringTable.ReadString(1741638);
        // Three fragment groups with the same layout. Only their third entries differ, switching
        // between 1741798 and 1741974.
        lcSql += StringTable.ReadString(488176) + StringTable.ReadString(1741693) + StringTable.ReadString(1741798) + StringTable.ReadString(257816)
            + StringTable.ReadString(29643) + StringTable.ReadString(1741895)
            + StringTable.ReadString(488176) + StringTable.ReadString(1741693) + StringTable.ReadString(1741974) + StringTable.ReadString(257816)
            + StringTable.ReadString(29643) + StringTable.ReadString(1742083)
            + StringTable.ReadString(488176) + StringTable.ReadString(1741693) + StringTable.ReadString(1741798) + StringTable.ReadString(257816)
            + StringTable.ReadString(29643) + StringTable.ReadString(1742156);
        // This part splices the period dates three times: start, end, then start again.
        lcSql += StringTable.ReadString(1742213) + StringTable.ReadString(1742340) + StringTable.ReadString(176665) + StringTable.ReadString(384246)
            + StringTable.ReadString(1742472)
            + StringTable.ReadString(1425137) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425194)
            + StringTable.ReadString(1425283)
            + StringTable.ReadString(1425348) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756)
            + StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425508);
        lcSql += StringTable.ReadString(1742563) + StringTable.ReadString(1742610) + StringTable.ReadString(1742681) + StringTable.ReadString(1742740)
            + StringTable.ReadString(578827) + StringTable.ReadString(1777165) + StringTable.ReadString(1742872) + StringTable.ReadString(1743086)
            + StringTable.ReadString(1743222) + StringTable.ReadString(1743358) + StringTable.ReadString(1743479) + StringTable.ReadString(1743532);
        lcSql += StringTable.ReadString(1743655) + StringTable.ReadString(1743700) + StringTable.ReadString(1743827) + StringTable.ReadString(854430)
            + StringTable.ReadString(1743924) + StringTable.ReadString(1744037) + StringTable.ReadString(1744164) + StringTable.ReadString(1744304)
            + StringTable.ReadString(1744478) + StringTable.ReadString(1744630) + StringTable.ReadString(1744760) + StringTable.ReadString(1744839)
            + StringTable.ReadString(1744898) + StringTable.ReadString(1744943) + StringTable.ReadString(1745008) + StringTable.ReadString(1745142)
            + StringTable.ReadString(1745251) + StringTable.ReadString(1745372) + StringTable.ReadString(1745528) + StringTable.ReadString(1745662)
            + StringTable.ReadString(1428865) + StringTable.ReadString(1745773) + StringTable.ReadString(1745844) + StringTable.ReadString(1745959)
            + StringTable.ReadString(1746095);
        lcSql += StringTable.ReadString(1743655) + StringTable.ReadString(1743700) + StringTable.ReadString(1746170) + StringTable.ReadString(854430)
            + StringTable.ReadString(1743924) + StringTable.ReadString(1744037) + StringTable.ReadString(1744164) + StringTable.ReadString(1744304)
            + StringTable.ReadString(1744478) + StringTable.ReadString(1744630) + StringTable.ReadString(1744760) + StringTable.ReadString(1746360)
            + StringTable.ReadString(1746512) + StringTable.ReadString(1746573) + StringTable.ReadString(1745008) + StringTable.ReadString(1745142)
            + StringTable.ReadString(1745251) + StringTable.ReadString(1746654) + StringTable.ReadString(1745528) + StringTable.ReadString(1745662)
            + StringTable.ReadString(1746810) + StringTable.ReadString(1746976) + StringTable.ReadString(1745844) + StringTable.ReadString(1745959)
            + StringTable.ReadString(1747057);
        lcSql += StringTable.ReadString(1747124) + StringTable.ReadString(1747274) + StringTable.ReadString(1747486) + StringTable.ReadString(1747557)
            + StringTable.ReadString(1747693) + StringTable.ReadString(1747843) + StringTable.ReadString(1748005) + StringTable.ReadString(1748201)
            + StringTable.ReadString(1748375) + StringTable.ReadString(1748527) + StringTable.ReadString(1748628) + StringTable.ReadString(1748802)
            + StringTable.ReadString(1748885) + StringTable.ReadString(1745008) + StringTable.ReadString(1745142) + StringTable.ReadString(1745251)
            + StringTable.ReadString(1746654) + StringTable.ReadString(1745528) + StringTable.ReadString(1745662) + StringTable.ReadString(1746810)
            + StringTable.ReadString(1748952);
        // The firm number closes this part. Fragments 1749031 and 1749154 appear twice within it.
        lcSql += StringTable.ReadString(1749031) + StringTable.ReadString(1749154) + StringTable.ReadString(1749298) + StringTable.ReadString(1749373)
            + StringTable.ReadString(1749531) + StringTable.ReadString(1749751) + StringTable.ReadString(1749830) + StringTable.ReadString(1749974)
            + StringTable.ReadString(1750132) + StringTable.ReadString(1750302) + StringTable.ReadString(1750506) + StringTable.ReadString(1750688)
            + StringTable.ReadString(1750848) + StringTable.ReadString(1750957) + StringTable.ReadString(1751139) + StringTable.ReadString(1751230)
            + StringTable.ReadString(1751305) + StringTable.ReadString(1751447) + StringTable.ReadString(1751564) + StringTable.ReadString(1751694)
            + StringTable.ReadString(1751858) + StringTable.ReadString(1752000) + StringTable.ReadString(1752119) + StringTable.ReadString(1752293)
            + StringTable.ReadString(1749031) + StringTable.ReadString(1749154) + StringTable.ReadString(1777242) + StringTable.ReadString(1762633)
            + StringTable.ReadString(1762682)
            + StringTable.ReadString(1762803) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        // The longest single part; the firm number is its only spliced value, at the very end.
        lcSql += StringTable.ReadString(1762902) + StringTable.ReadString(1763060) + StringTable.ReadString(1763202) + StringTable.ReadString(1763342)
            + StringTable.ReadString(1777414) + StringTable.ReadString(1777552) + StringTable.ReadString(1777615) + StringTable.ReadString(1777636)
            + StringTable.ReadString(1777709) + StringTable.ReadString(1777826) + StringTable.ReadString(1777974) + StringTable.ReadString(1778114)
            + StringTable.ReadString(1778207) + StringTable.ReadString(1778300) + StringTable.ReadString(1778321) + StringTable.ReadString(1778527)
            + StringTable.ReadString(530438) + StringTable.ReadString(1778749) + StringTable.ReadString(1204372) + StringTable.ReadString(1778832)
            + StringTable.ReadString(1203734) + StringTable.ReadString(1203833) + StringTable.ReadString(1203934) + StringTable.ReadString(1204051)
            + StringTable.ReadString(531584) + StringTable.ReadString(1778927) + StringTable.ReadString(1779052) + StringTable.ReadString(1779206)
            + StringTable.ReadString(1779293) + StringTable.ReadString(1779437) + StringTable.ReadString(1779597) + StringTable.ReadString(1779749)
            + StringTable.ReadString(1780065) + StringTable.ReadString(1780209) + StringTable.ReadString(1780353) + StringTable.ReadString(1780483)
            + StringTable.ReadString(1780633) + StringTable.ReadString(1780767) + StringTable.ReadString(1780905) + StringTable.ReadString(1781057)
            + StringTable.ReadString(1781221) + StringTable.ReadString(1781385) + StringTable.ReadString(1781639) + StringTable.ReadString(1781775)
            + StringTable.ReadString(1781913) + StringTable.ReadString(1782075) + StringTable.ReadString(1782511) + StringTable.ReadString(1782570)
            + StringTable.ReadString(1782671) + StringTable.ReadString(1782821) + StringTable.ReadString(1782926) + StringTable.ReadString(1783180)
            + StringTable.ReadString(1783281) + StringTable.ReadString(1783587)
            + StringTable.ReadString(1783696) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        // The next three parts each end with their own firm-number restriction.
        lcSql += StringTable.ReadString(1783783) + StringTable.ReadString(1784135)
            + StringTable.ReadString(1784234) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        lcSql += StringTable.ReadString(1784317) + StringTable.ReadString(1784667) + StringTable.ReadString(1784736) + StringTable.ReadString(1784855)
            + StringTable.ReadString(1784966)
            + StringTable.ReadString(1785055) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        lcSql += StringTable.ReadString(1785132) + StringTable.ReadString(1785474)
            + StringTable.ReadString(1785545) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
        // The final use of txnbranchvalues, followed by entry 5646. The next line appends the end
        // of the statement.
        lcSql += StringTable.ReadString(1785622)
            + StringTable.ReadString(1785960) + txnbranchvalues + StringTable.ReadString(5646);
        lcSql += StringTable.ReadString(1785985);
        // loTemp now receives the main result. The settings table filled earlier is no longer
        // referenced, which is why its flag was read before this point.
        loTemp = new System.Data.DataTable();
        loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSql, loLdcommon.gcConn);
        // Fill runs the whole statement in one round trip. The table's row count is checked next.
        int lnFill = loLdcommon.moDataadapter.Fill(loTemp);
        // If no rows match, the run ends with message 487192 before any file is created or any
        // transaction is opened.
        if (loTemp.Rows.Count == 0)
        {
            loLdcommon.gcErrormessage = StringTable.ReadString(487192);
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
            {//A
                loLdcommon.gcConn.Close();
            }
            loTemp?.Dispose();
            loTemp = null;
            loSetupdata?.Dispose();
            loSetupdata = null;
            return null;
        }
        // The returned table carries the name held in entry 1786044.
        loTemp.TableName = StringTable.ReadString(1786044);
        loStreamwriter = null;
        // The file name joins the folder, a fixed piece, the current local time formatted with
        // entry 1786112, and a fixed ending. Two runs whose times format identically target the
        // same file.
        lcFilename = lcFilepath + StringTable.ReadString(1786077) + System.DateTime.Now.ToString(StringTable.ReadString(1786112)) + StringTable.ReadString(1786139);
        // StreamWriter(string) creates the file or overwrites an existing one, writing UTF-8 text.
        // The file stays open until the writer is closed after the commit.
        loStreamwriter = new System.IO.StreamWriter(lcFilename);
        lnSlno = 0;
        // Twenty-two parallel lists buffer the code-16 rows column by column. Index i in every
        // list belongs to the same source row, so each row adds to all of them together.
        System.Collections.Generic.List<System.String> fcid = new System.Collections.Generic.List<string>() ;
        System.Collections.Generic.List<System.String> felementvalue = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<System.Int16> felement = new System.Collections.Generic.List<System.Int16>();
        System.Collections.Generic.List<System.String> fcconnid = new System.Collections.Generic.List<System.String>();
        System.Collections.Generic.List<System.String> fcconnvalue = new System.Collections.Generic.List<System.String>();
        System.Collections.Generic.List<System.Double> fnrateval = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> ftotalamt = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fnslno = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fucontrolno = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> ftstartdate = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> ftenddate = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> favailableunit = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fundvalue = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> ftcurdate = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fvoid = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> funiqueid = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fulogdate = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fucollnslno = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.String> fvccode = new System.Collections.Generic.List<string>() ;
        System.Collections.Generic.List<System.Double> fnpayval = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> ftrantype = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<System.Double> fpayoutmode = new System.Collections.Generic.List<double>();
        // Before any batch insert, a fixed statement with no bind values runs inside a transaction
        // begun here. The transaction is committed only after the last batch, so this statement
        // and every insert become visible together.
        lcSql = StringTable.ReadString(1786148);
        Oracle.ManagedDataAccess.Client.OracleCommand coracommand = loLdcommon.gcConn.CreateCommand();
        Oracle.ManagedDataAccess.Client.OracleTransaction odatatransaction = null;
        odatatransaction = loLdcommon.gcConn.BeginTransaction();
        coracommand.Transaction = odatatransaction;
        coracommand.CommandText = lcSql;
        coracommand.Parameters?.Clear();
        // ArrayBindCount 0 makes this a single ordinary execution rather than an array-bound one.
        coracommand.ArrayBindCount = 0;
        int lnExecute = coracommand.ExecuteNonQuery();
        // The 22 parameter objects are created once and reused for every batch; only their Value
        // arrays change. Their names come from StringTable and are matched to placeholders by name
        // once BindByName is set.
        var oparafcId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(486805), Oracle.ManagedDataAccess.Client.OracleDbType.Char);
        var oparafcIdvalue = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786231), Oracle.ManagedDataAccess.Client.OracleDbType.Char);
        var oparafcElement = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786258), Oracle.ManagedDataAccess.Client.OracleDbType.Int16);
        var oparamcelementvalue = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786281), Oracle.ManagedDataAccess.Client.OracleDbType.Char);
        var oparafcconnid = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786322), Oracle.ManagedDataAccess.Client.OracleDbType.Char);
        var oparafcconnvalue = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786345), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafnRateval = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786378), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafnTotalamt = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786419), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafuSlno = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786456), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafucontrolno = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786501), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparatstartdate = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786530), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparatenddate = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786561), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafavailableunit = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786588), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparaUndvalue = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786625), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafTCurDate = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786654), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafvoid = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786685), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafuniqueid = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786724), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafUlogdate = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786763), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafUcustId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786800), Oracle.ManagedDataAccess.Client.OracleDbType.Char);
        var oparafvccode = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786841), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafnPayval = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786876), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        var oparafTtrantype = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.ReadString(1786923), Oracle.ManagedDataAccess.Client.OracleDbType.Double);
        // Walks every result row once. Code-5 rows go to the file, code-16 rows go to the insert
        // buffers, and rows with any other code appear only in the returned table.
        while (lnSlno <= loTemp.Rows.Count - 1)
        {//A
            // Each code-5 row becomes one text line of trimmed column values joined by the
            // separators in entries 487651 and 1437072. One column is written as entry 1171605
            // when it equals entry 1787093 and as 1787100 otherwise. A DBNull column converts to
            // an empty string through Convert.ToString, but ToInt16 on the code column throws if
            // that column is null.
            if (System.Convert.ToInt16(loTemp.Rows[lnSlno][StringTable.ReadString(1786954)]) == 5)
            {
                loStreamwriter.WriteLine(System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(12925)]).Trim() + StringTable.ReadString(487651)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(13016)]).Trim() + StringTable.ReadString(487651)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1786973)]).Trim() + StringTable.ReadString(1437072)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787004)]).Trim() + StringTable.ReadString(1437072)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1767417)]).Trim() + StringTable.ReadString(487651)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787031)]).Trim() + StringTable.ReadString(1437072)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1146134)]).Trim() + StringTable.ReadString(487651)
                + (System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787056)]).Trim() == StringTable.ReadString(1787093) ? StringTable.ReadString(1171605) : StringTable.ReadString(1787100))
                + StringTable.ReadString(1787103)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787126)]).Trim() + StringTable.ReadString(1787153)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787168)]).Trim() + StringTable.ReadString(487651)
                + System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787191)]).Trim() + StringTable.ReadString(487651));
            }
            // A separate if rather than an else-if. A code cannot equal both 5 and 16, so each row
            // still reaches at most one of the two branches.
            if (System.Convert.ToInt16(loTemp.Rows[lnSlno][StringTable.ReadString(1786954)]) == 16)
            {
                fcid.Add(System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(12925)]));
                felementvalue.Add(System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(13016)]));
                felement.Add(System.Convert.ToInt16(loTemp.Rows[lnSlno][StringTable.ReadString(1786954)]));
                fcconnid.Add(System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(620533)]));
                fcconnvalue.Add(System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1146134)]));
                fnrateval.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787218)]));
                ftotalamt.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787247)]));
                fnslno.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787284)]));
                fucontrolno.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787317)]));
                ftstartdate.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787031)]));
                ftenddate.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787358)]));
                favailableunit.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787168)]));
                fundvalue.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787385)]));
                ftcurdate.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787418)]));
                fvoid.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787126)]));
                funiqueid.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1767417)]));
                fulogdate.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1767452)]));
                fucollnslno.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787443)]));
                fvccode.Add(System.Convert.ToString(loTemp.Rows[lnSlno][StringTable.ReadString(1787476)]));
                fnpayval.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1786973)]));
                ftrantype.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787513)]));
                fpayoutmode.Add(System.Convert.ToDouble(loTemp.Rows[lnSlno][StringTable.ReadString(1787191)]));
                // Flushes when the buffer reaches exactly 500000 rows. Example: 1,200,000 code-16
                // rows give two flushes of 500000 here and a final flush of 200000 after the loop.
                // The check runs after each add and the lists are emptied after each flush, so the
                // count never exceeds 500000.
                if (fcid.Count == 500000)
                {
                    // The insert statement is rebuilt from the same fragments with the firm number
                    // spliced in. The remainder flush after the loop uses identical text.
                    lcSql = StringTable.ReadString(1787556);
                    lcSql += StringTable.ReadString(1787858);
                    lcSql += StringTable.ReadString(1788178);
                    lcSql = lcSql + StringTable.ReadString(1788374) + loLdcommon.gcFirmnumber + StringTable.ReadString(1788383);
                    lcSql += StringTable.ReadString(1788613);
                    lcSql += StringTable.ReadString(1788973);
                    coracommand.CommandText = lcSql;
                    coracommand.Parameters?.Clear();
                    // With BindByName true, each parameter is matched to the placeholder of the
                    // same name, so the order of the Add calls below does not decide which column
                    // a value lands in.
                    coracommand.BindByName = true;
                    // ArrayBindCount makes the provider execute the statement once per array
                    // element. Every Value array must have exactly this many elements, which holds
                    // because all lists grow together.
                    coracommand.ArrayBindCount = fcid.Count;
                    // Value arrays are paired with parameter objects by position in both
                    // sequences: the n-th parameter object takes the n-th list. Under name
                    // binding, what decides placement is the name string each parameter was
                    // created with, not its variable name. ToArray copies, so emptying the lists
                    // afterwards leaves the bound arrays intact.
                    oparafcId.Value = fcid.ToArray();
                    oparafcIdvalue.Value = felementvalue.ToArray();
                    oparafcElement.Value = felement.ToArray();
                    oparamcelementvalue.Value = fcconnid.ToArray();
                    oparafcconnid.Value = fcconnvalue.ToArray();
                    oparafcconnvalue.Value = fnrateval.ToArray();
                    oparafnRateval.Value = ftotalamt.ToArray();
                    oparafnTotalamt.Value = fnslno.ToArray();
                    oparafuSlno.Value = fucontrolno.ToArray();
                    oparafucontrolno.Value = ftstartdate.ToArray();
                    oparatstartdate.Value = ftenddate.ToArray();
                    oparatenddate.Value = favailableunit.ToArray();
                    oparafavailableunit.Value = fundvalue.ToArray();
                    oparaUndvalue.Value = ftcurdate.ToArray();
                    oparafTCurDate.Value = fvoid.ToArray();
                    oparafvoid.Value = funiqueid.ToArray();
                    oparafuniqueid.Value = fulogdate.ToArray();
                    oparafUlogdate.Value = fucollnslno.ToArray();
                    oparafUcustId.Value = fvccode.ToArray();
                    oparafvccode.Value = fnpayval.ToArray();
                    oparafnPayval.Value = ftrantype.ToArray();
                    oparafTtrantype.Value = fpayoutmode.ToArray();
                    // The parameter collection is cleared just above and refilled for each batch,
                    // so the same objects are never added twice.
                    coracommand.Parameters.Add(oparafcId);
                    coracommand.Parameters.Add(oparafcIdvalue);
                    coracommand.Parameters.Add(oparafcElement);
                    coracommand.Parameters.Add(oparamcelementvalue);
                    coracommand.Parameters.Add(oparafcconnid);
                    coracommand.Parameters.Add(oparafcconnvalue);
                    coracommand.Parameters.Add(oparafnRateval);
                    coracommand.Parameters.Add(oparafnTotalamt);
                    coracommand.Parameters.Add(oparafuSlno);
                    coracommand.Parameters.Add(oparafucontrolno);
                    coracommand.Parameters.Add(oparatstartdate);
                    coracommand.Parameters.Add(oparatenddate);
                    coracommand.Parameters.Add(oparafavailableunit);
                    coracommand.Parameters.Add(oparaUndvalue);
                    coracommand.Parameters.Add(oparafTCurDate);
                    coracommand.Parameters.Add(oparafvoid);
                    coracommand.Parameters.Add(oparafuniqueid);
                    coracommand.Parameters.Add(oparafUlogdate);
                    coracommand.Parameters.Add(oparafUcustId);
                    coracommand.Parameters.Add(oparafvccode);
                    coracommand.Parameters.Add(oparafnPayval);
                    coracommand.Parameters.Add(oparafTtrantype);
                    // One round trip inserts the whole batch inside the open transaction.
                    int lnExecute1 = coracommand.ExecuteNonQuery();
                    // Emptying every list resets the batch count to zero, so buffering restarts
                    // for the next rows.
                    fcid?.Clear();
                    felementvalue?.Clear();
                    felement?.Clear();
                    fcconnid?.Clear();
                    fcconnvalue?.Clear();
                    fnrateval?.Clear();
                    ftotalamt?.Clear();
                    fnslno?.Clear();
                    fucontrolno?.Clear();
                    ftstartdate?.Clear();
                    ftenddate?.Clear();
                    favailableunit?.Clear();
                    fundvalue?.Clear();
                    ftcurdate?.Clear();
                    fvoid?.Clear();
                    funiqueid?.Clear();
                    fulogdate?.Clear();
                    fucollnslno?.Clear();
                    fvccode?.Clear();
                    fnpayval?.Clear();
                    ftrantype?.Clear();
                    fpayoutmode?.Clear();
                }
            }
            lnSlno++;
        }//A
        // Flushes whatever remains after the loop. With no code-16 rows nothing is inserted, and
        // the transaction holds only the initial statement.
        if (fcid.Count > 0)
        {
            lcSql = StringTable.ReadString(1787556);
            lcSql += StringTable.ReadString(1787858);
            lcSql += StringTable.ReadString(1788178);
            lcSql = lcSql + StringTable.ReadString(1788374) + loLdcommon.gcFirmnumber + StringTable.ReadString(1788383);
            lcSql += StringTable.ReadString(1788613);
            lcSql += StringTable.ReadString(1788973);
            // These are the same binding steps as the in-loop flush. Any change to the insert text
            // or its parameters has to be made in both places.
            coracommand.CommandText = lcSql;
            coracommand.Parameters?.Clear();
            coracommand.BindByName = true;
            coracommand.ArrayBindCount = fcid.Count;
            oparafcId.Value = fcid.ToArray();
            oparafcIdvalue.Value = felementvalue.ToArray();
            oparafcElement.Value = felement.ToArray();
            oparamcelementvalue.Value = fcconnid.ToArray();
            oparafcconnid.Value = fcconnvalue.ToArray();
            oparafcconnvalue.Value = fnrateval.ToArray();
            oparafnRateval.Value = ftotalamt.ToArray();
            oparafnTotalamt.Value = fnslno.ToArray();
            oparafuSlno.Value = fucontrolno.ToArray();
            oparafucontrolno.Value = ftstartdate.ToArray();
            oparatstartdate.Value = ftenddate.ToArray();
            oparatenddate.Value = favailableunit.ToArray();
            oparafavailableunit.Value = fundvalue.ToArray();
            oparaUndvalue.Value = ftcurdate.ToArray();
            oparafTCurDate.Value = fvoid.ToArray();
            oparafvoid.Value = funiqueid.ToArray();
            oparafuniqueid.Value = fulogdate.ToArray();
            oparafUlogdate.Value = fucollnslno.ToArray();
            oparafUcustId.Value = fvccode.ToArray();
            oparafvccode.Value = fnpayval.ToArray();
            oparafnPayval.Value = ftrantype.ToArray();
            oparafTtrantype.Value = fpayoutmode.ToArray();
            coracommand.Parameters.Add(oparafcId);
            coracommand.Parameters.Add(oparafcIdvalue);
            coracommand.Parameters.Add(oparafcElement);
            coracommand.Parameters.Add(oparamcelementvalue);
            coracommand.Parameters.Add(oparafcconnid);
            coracommand.Parameters.Add(oparafcconnvalue);
            coracommand.Parameters.Add(oparafnRateval);
            coracommand.Parameters.Add(oparafnTotalamt);
            coracommand.Parameters.Add(oparafuSlno);
            coracommand.Parameters.Add(oparafucontrolno);
            coracommand.Parameters.Add(oparatstartdate);
            coracommand.Parameters.Add(oparatenddate);
            coracommand.Parameters.Add(oparafavailableunit);
            coracommand.Parameters.Add(oparaUndvalue);
            coracommand.Parameters.Add(oparafTCurDate);
            coracommand.Parameters.Add(oparafvoid);
            coracommand.Parameters.Add(oparafuniqueid);
            coracommand.Parameters.Add(oparafUlogdate);
            coracommand.Parameters.Add(oparafUcustId);
            coracommand.Parameters.Add(oparafvccode);
            coracommand.Parameters.Add(oparafnPayval);
            coracommand.Parameters.Add(oparafTtrantype);
            int lnExecute1 = coracommand.ExecuteNonQuery();
        }
        // Commits the initial statement and every batch together. An exception anywhere before
        // this point skips the commit and goes to the catch block.
        odatatransaction.Commit();
        // The command and transaction are released only after the commit has succeeded.
        coracommand?.Parameters?.Clear();
        coracommand?.Dispose();
        coracommand = null;
        odatatransaction?.Dispose();
        odatatransaction = null;
        // Closing the writer flushes its buffered lines to disk. This happens after the database
        // work has been committed.
        if (loStreamwriter != null)
        {
            loStreamwriter.Close();
        }
        // The out value is set only on this success path; every failure path leaves it null.
        tcOutputfile = lcFilename;
        // The connection is closed before returning, and the finally block then disposes it and
        // clears the shared reference.
        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
        {
            loLdcommon.gcConn.Close();
        }
        loStreamwriter?.Dispose();
        loStreamwriter = null;
        loSetupdata = null;
        lcSql = null;
        // Releases the 22 parameter objects, then empties and drops the buffer lists. All batches
        // are already committed at this point, so none of this affects the stored data.
        oparafcId?.Dispose();
        oparafcIdvalue?.Dispose();
        oparafcElement?.Dispose();
        oparamcelementvalue?.Dispose();
        oparafcconnid?.Dispose();
        oparafcconnvalue?.Dispose();
        oparafnRateval?.Dispose();
        oparafnTotalamt?.Dispose();
        oparafuSlno?.Dispose();
        oparafucontrolno?.Dispose();
        oparatstartdate?.Dispose();
        oparatenddate?.Dispose();
        oparafavailableunit?.Dispose();
        oparaUndvalue?.Dispose();
        oparafTCurDate?.Dispose();
        oparafvoid?.Dispose();
        oparafuniqueid?.Dispose();
        oparafUlogdate?.Dispose();
        oparafUcustId?.Dispose();
        oparafvccode?.Dispose();
        oparafnPayval?.Dispose();
        oparafTtrantype?.Dispose();
        oparafcId = null;
        oparafcIdvalue = null;
        oparafcElement = null;
        oparamcelementvalue = null;
        oparafcconnid = null;
        oparafcconnvalue = null;
        oparafnRateval = null;
        oparafnTotalamt = null;
        oparafuSlno = null;
        oparafucontrolno = null;
        oparatstartdate = null;
        oparatenddate = null;
        oparafavailableunit = null;
        oparaUndvalue = null;
        oparafTCurDate = null;
        oparafvoid = null;
        oparafuniqueid = null;
        oparafUlogdate = null;
        oparafUcustId = null;
        oparafvccode = null;
        oparafnPayval = null;
        oparafTtrantype = null;
        fcid?.Clear();
        felementvalue?.Clear();
        felement?.Clear();
        fcconnid?.Clear();
        fcconnvalue?.Clear();
        fnrateval?.Clear();
        ftotalamt?.Clear();
        fnslno?.Clear();
        fucontrolno?.Clear();
        ftstartdate?.Clear();
        ftenddate?.Clear();
        favailableunit?.Clear();
        fundvalue?.Clear();
        ftcurdate?.Clear();
        fvoid?.Clear();
        funiqueid?.Clear();
        fulogdate?.Clear();
        fucollnslno?.Clear();
        fvccode?.Clear();
        fnpayval?.Clear();
        ftrantype?.Clear();
        fpayoutmode?.Clear();
        fcid = null;
        felementvalue = null;
        felement = null;
        fcconnid = null;
        fcconnvalue = null;
        fnrateval = null;
        ftotalamt = null;
        fnslno = null;
        fucontrolno = null;
        ftstartdate = null;
        ftenddate = null;
        favailableunit = null;
        fundvalue = null;
        ftcurdate = null;
        fvoid = null;
        funiqueid = null;
        fulogdate = null;
        fucollnslno = null;
        fvccode = null;
        fnpayval = null;
        ftrantype = null;
        fpayoutmode = null;
        // On success, gcErrormessage carries entry 12071 followed by the total row count of the
        // result, covering every element code rather than only the rows written or inserted.
        // Example: 1,000 rows, of which 300 are code 5 and 500 are code 16, reports 1000.
        loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loTemp.Rows.Count.ToString();
        // The returned table holds the full main result, including rows with codes other than 5
        // and 16.
        return loTemp;
    }
    catch (System.Exception loerror)
    {

        // Extracts a location from the stack trace. When pattern 12078 matches at a position after
        // the start, the text beginning six characters past the first occurrence of entry 12089 is
        // kept. No match, or a match at position 0, leaves it empty.
        System.String lcErrorat = string.Empty;
        if (System.Text.RegularExpressions.Regex.IsMatch(loerror.StackTrace, StringTable.ReadString(12078)))
        {
            if (System.Text.RegularExpressions.Regex.Match(loerror.StackTrace, StringTable.ReadString(12078)).Index > 0)
            {
                lcErrorat = System.Convert.ToString(loerror.StackTrace.Substring(loerror.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
            }
        }
        // The message combines the exception text, the method name obtained through reflection,
        // and the extracted location. It replaces any earlier message.
        loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loerror.Message
              + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcErrorat;
        // lcSql is passed so the log records the statement that was being built or run when the
        // exception occurred.
        loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loerror.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSql);
        // Closing here, and disposing in the finally block, ends the connection. This method does
        // not commit anything an open transaction had done before the exception.
        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
        {//A
            loLdcommon.gcConn.Close();
        }
        // The file name is withheld on failure, even when the file was already created on disk.
        tcOutputfile = null;
        return null;
    }
    finally
    {
        // Runs on every exit, including each early return and the catch path. It disposes the
        // shared adapter and the connection and sets both references on loLdcommon to null, so
        // after any call gcConn must be replaced before loLdcommon is used again.
        if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
        loLdcommon.moDataadapter = null;
        loLdcommon.gcConn.Dispose();
        loLdcommon.gcConn = null;
        #endregion
    }
}
}
}
