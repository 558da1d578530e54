/*
 * Builds two kinds of result from an Oracle database over the caller's open connection: a
 * two-table DataSet drawn from queries over a security firm number, an NBFC firm number and the
 * home firm, and a delimited text record with the brokerage and charges for one order. Both
 * methods take their connection, firm number, financial year and branch settings from the
 * ldclasslibrary object passed in. They build SQL text by joining StringTable fragments with
 * quote-doubled inputs, then fill DataTables through an OracleDataAdapter stored on that same
 * object. A failure returns null and leaves the reason in gcErrormessage; exceptions are also
 * written to the error log together with the SQL being run. Each method's finally block disposes
 * and nulls the shared connection and adapter, so the caller must supply a new open connection
 * before the next call.
 */
using System;
using System.Data;
using System.Diagnostics;
using Oracle.ManagedDataAccess.Client;
namespace Velvoro
{
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using Microsoft.VisualBasic;
	using Business;
	using Oracle.ManagedDataAccess.Client;
	using Resources;

    /// <summary>
    /// Keeps no state of its own. Each method works only through the ldclasslibrary it is given,
    /// reading the connection and settings from it and writing gcErrormessage and moDataadapter
    /// back onto it.
    /// </summary>
    public class Ashikadetails : BllDisposable
	{
		/// <summary>
		/// There is nothing to set up here, because all working state arrives through method
		/// parameters.
		/// </summary>
		public Ashikadetails()
		{
		}
        /// <summary>
        /// On success it returns a DataSet whose first table holds the rows of a four-segment query
        /// and whose second table, named NBFC, holds the rows of a query over all three firm
        /// numbers and tdTranactiondate. On any validation failure or exception it returns null,
        /// with the reason in loLdcommon.gcErrormessage. tcIncludeMarginaccount and tcClearbalance
        /// are pasted into the SQL text as given, so a null value adds no text.
        /// </summary>
        public DataSet NbfcLedgerstock(DateTime tdTranactiondate, DateTime tdFinancialupto, string tcSecurityFirmnumber, string tcNbfcFirmnumber, Ldcommon.ldclasslibrary loLdcommon, string tcIncludeMarginaccount, string tcClearbalance)
        {
            // Declared outside the try so the catch can pass the SQL text being built or run to
            // the error log. It stays null until branch handling is done, and it is reset to null
            // once both fills succeed.
            string lcSqlstrquery = null;
            // Created up front but returned only on the success path. Every failure path returns
            // null instead.
            DataSet loDsBulk = new DataSet();
            try
            {
                /* Check Connection */
                if (!(loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    // This method never opens a connection itself. If the connection is not
                    // already open it returns null at once, and the finally block still disposes
                    // and nulls gcConn.
                    loLdcommon.gcErrormessage = "Database connection failed";
                    return null;
                }
                /* Check Bit Is Proper */
                if (Environment.Is64BitOperatingSystem)
                {
                    // Only a 64-bit operating system running a 32-bit process is rejected. On a
                    // 32-bit operating system this check is skipped and the method carries on.
                    switch (Environment.Is64BitProcess)
                    {
                        case true:
                            break;
                        default:
                            loLdcommon.gcErrormessage = "Please run the utility on 64 bit architecture devices";
                            // The connection is closed before this early return, and the finally
                            // block then disposes it as well. The same close-then-return pattern
                            // repeats on every validation exit below.
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            return null;
                    }
                }
                /* Mandatory Parameters Validation */
                if (string.IsNullOrWhiteSpace(tcSecurityFirmnumber))
                {
                    // A null, empty or whitespace-only security firm number is rejected before any
                    // SQL is built. The value is embedded in the second query segment and in the
                    // NBFC query.
                    loLdcommon.gcErrormessage = "Security Firm Number Hasn't Been Passed To The utility";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrWhiteSpace(tcNbfcFirmnumber))
                {
                    // Same rule for the NBFC firm number, which is embedded in the third query
                    // segment and in the NBFC query.
                    loLdcommon.gcErrormessage = "NBFC Firm Number Hasn't Been Passed To The utility";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // Each single quote is doubled, so A'B becomes A''B and stays a single literal
                // once pasted into the SQL text. The two optional flags use ?. so a null stays
                // null and adds nothing when joined into the query.
                tcSecurityFirmnumber = tcSecurityFirmnumber.Replace("'", "''");
                tcNbfcFirmnumber = tcNbfcFirmnumber.Replace("'", "''");
                tcIncludeMarginaccount = tcIncludeMarginaccount?.Replace("'", "''");
                tcClearbalance = tcClearbalance?.Replace("'", "''");
                // Receives the combined four-segment query and becomes Tables[0] of the returned
                // DataSet.
                DataTable LoDtSecurity = new DataTable();

                // Receives the second query and is added second, under the table name NBFC.
                DataTable LoDtNbfc = new DataTable();
                // lcBranchlink is placed inside each of the first three query segments, and
                // lcLedbrlink closes each of them. The fourth segment uses neither, so empty links
                // leave the SQL without any branch text.
                string lcBranchlink = string.Empty;
                string lcLedbrlink = string.Empty;
                string lcFilterlink = string.Empty;
                // The links are built only when the branch id is not null, starts with H and is
                // not exactly HHO. Any other id, including HHO itself, leaves both links empty.
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                    {
                        if (loLdcommon.gcBranchid != "HHO")
                        {
                            // When gnSubho is 1, the links list the entries of gaSubbranchho.
                            // Otherwise they are built from the single gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {
                                int i = 1;
                            
                                // Both links start with the same opening fragment. They differ
                                // only in the fragment placed before each branch code.
                                lcBranchlink = StringTable.ReadString(13103);
                                lcLedbrlink = StringTable.ReadString(13103);
                                // Each code is wrapped between a prefix and the 375 fragment. It
                                // is then followed by the 13149 fragment if a non-blank code comes
                                // next, or by the closing 13158 fragment. For gaSubbranchho = {A,
                                // B, "", C} the loop emits A, separator, B, closing, then hits the
                                // break, so C and anything after the first blank entry are
                                // ignored.
                                for (i = 0; i <= (loLdcommon.gaSubbranchho.Length - 1); i++)
                                {
                                    lcBranchlink += StringTable.ReadString(1989744) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                                    lcLedbrlink += StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                                    // This test means "another element exists". The last element
                                    // always gets the closing fragment through the else branch.
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        // Trim on a null next element throws, which sends control
                                        // to the catch and makes the method return null.
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcBranchlink += StringTable.ReadString(13149);
                                            lcLedbrlink += StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcBranchlink += StringTable.ReadString(13158);
                                            lcLedbrlink += StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchlink += StringTable.ReadString(13158);
                                        lcLedbrlink += StringTable.ReadString(13158);
                                    }
                                }
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 ||
                                    loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 ||
                                    loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    i = 0;
                                    lcFilterlink += StringTable.ReadString(13103);
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcFilterlink += StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcFilterlink += StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcFilterlink += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcFilterlink += StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcFilterlink += StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcFilterlink += StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        else
                                        {
                                            lcFilterlink += StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                        }
                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcFilterlink += StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                lcFilterlink += StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcFilterlink += StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without gnSubho only one branch code is used, wrapped between
                                // its own prefix and the 375 fragment. Unlike the loop above, no
                                // opening or closing fragment is added.
                                lcBranchlink = StringTable.ReadString(1614882) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                                lcLedbrlink = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }
                        }
                    }
                }
                
                lcSqlstrquery = string.Empty;
                // First segment of the first query. The first three segments share most of their
                // fragments and the same inputs: tcIncludeMarginaccount, tdFinancialupto,
                // lcBranchlink, tcClearbalance twice and gnFinancialyear. They differ mainly in
                // the firm number they embed, which is gcFirmnumber here. tdFinancialupto is
                // rendered with the format string held at key 435, the same one used later for
                // tdTranactiondate.
                lcSqlstrquery = StringTable.ReadString(1989785) + StringTable.ReadString(1989826) + StringTable.ReadString(1989891) + StringTable.ReadString(1989976) +
                                StringTable.ReadString(1990061) + StringTable.ReadString(1990225) + StringTable.ReadString(1990280) + StringTable.ReadString(1990383) +
                                StringTable.ReadString(1990510) + StringTable.ReadString(1990629) + StringTable.ReadString(1990714) + StringTable.ReadString(1990827) +
                                StringTable.ReadString(1990932) + StringTable.ReadString(1991019) + StringTable.ReadString(1991094) + StringTable.ReadString(1991226) +
                                StringTable.ReadString(1991353) + StringTable.ReadString(1991485) +
                                StringTable.ReadString(1991621) + tcIncludeMarginaccount + StringTable.ReadString(375) +
                                StringTable.ReadString(1991684) +
                                StringTable.ReadString(1991781) + tdFinancialupto.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816) +
                                lcBranchlink +
                                StringTable.ReadString(1991886) +
                                StringTable.ReadString(1991993) + tcClearbalance + StringTable.ReadString(1992161) +
                                StringTable.ReadString(1992174) + tcClearbalance + StringTable.ReadString(31026) +
                                StringTable.ReadString(1992219) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) +
                                StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(1992304) +
                                lcLedbrlink;
                // Second segment. Compared with the first, it swaps a few fragments, puts
                // tcClearbalance after the 1992827 fragment instead of 1992174, and embeds
                // tcSecurityFirmnumber where the first embedded gcFirmnumber. Like the first, it
                // ends with lcLedbrlink.
                lcSqlstrquery = lcSqlstrquery + StringTable.ReadString(1282439) + StringTable.ReadString(1992399) + StringTable.ReadString(1992454) + StringTable.ReadString(494669) +
                                StringTable.ReadString(1992507) + StringTable.ReadString(1989826) + StringTable.ReadString(1989891) + StringTable.ReadString(1989976) +
                                StringTable.ReadString(1992544) + StringTable.ReadString(1990225) + StringTable.ReadString(1990280) + StringTable.ReadString(1990383) +
                                StringTable.ReadString(1992708) + StringTable.ReadString(1990629) + StringTable.ReadString(1990714) + StringTable.ReadString(1990827) +
                                StringTable.ReadString(1990932) + StringTable.ReadString(1991019) + StringTable.ReadString(1991094) + StringTable.ReadString(1991226) +
                                StringTable.ReadString(1991353) + StringTable.ReadString(1991485) +
                                StringTable.ReadString(1991621) + tcIncludeMarginaccount + StringTable.ReadString(375) +
                                StringTable.ReadString(1991684) +
                                StringTable.ReadString(1991781) + tdFinancialupto.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816) +
                                lcBranchlink +
                                StringTable.ReadString(1991886) +
                                StringTable.ReadString(1991993) + tcClearbalance + StringTable.ReadString(1992161) +
                                StringTable.ReadString(1992827) + tcClearbalance + StringTable.ReadString(31026) +
                                StringTable.ReadString(1992219) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) +
                                StringTable.ReadString(1851133) + tcSecurityFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(1992882) +
                                lcLedbrlink;
                // Third segment. It takes the same margin flag, date, branch links, clear-balance
                // flag and financial year again, with tcNbfcFirmnumber as the embedded firm
                // number.
                lcSqlstrquery = lcSqlstrquery + StringTable.ReadString(1140740) + StringTable.ReadString(1992967) + StringTable.ReadString(1221321) + StringTable.ReadString(494669) +
                                StringTable.ReadString(1993026) + StringTable.ReadString(1734044) + StringTable.ReadString(1993063) + StringTable.ReadString(1993150) +
                                StringTable.ReadString(1993237) + StringTable.ReadString(1966147) + StringTable.ReadString(1993403) + StringTable.ReadString(1993508) +
                                StringTable.ReadString(1993638) + StringTable.ReadString(1990629) + StringTable.ReadString(1993759) + StringTable.ReadString(1993874) +
                                StringTable.ReadString(1993981) + StringTable.ReadString(1991019) + StringTable.ReadString(1991094) + StringTable.ReadString(1991226) +
                                StringTable.ReadString(1991353) + StringTable.ReadString(1991485) +
                                StringTable.ReadString(1991621) + tcIncludeMarginaccount + StringTable.ReadString(375) +
                                StringTable.ReadString(1991684) +
                                StringTable.ReadString(1991781) + tdFinancialupto.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816) +
                                lcBranchlink +
                                StringTable.ReadString(1991886) +
                                StringTable.ReadString(1991993) + tcClearbalance + StringTable.ReadString(1992161) +
                                StringTable.ReadString(1992174) + tcClearbalance + StringTable.ReadString(31026) +
                                StringTable.ReadString(1992219) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) +
                                StringTable.ReadString(1851133) + tcNbfcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(1992882) +
                                lcLedbrlink;
                // Fourth segment. It takes no branch links, dates or flags; its only input is
                // gcFirmnumber, so the branch settings built above do not change it.
                lcSqlstrquery = lcSqlstrquery + StringTable.ReadString(1994070) + StringTable.ReadString(1994099) + StringTable.ReadString(1994156) + StringTable.ReadString(1994211) +
                                StringTable.ReadString(1994232) + StringTable.ReadString(1994307) + StringTable.ReadString(1994382) + StringTable.ReadString(1994489) +
                                StringTable.ReadString(1994564) + StringTable.ReadString(1994639) + StringTable.ReadString(1994746) + StringTable.ReadString(1994847) +
                                StringTable.ReadString(1994948) + StringTable.ReadString(1995049) + StringTable.ReadString(739005) + StringTable.ReadString(1995134) +
                                StringTable.ReadString(1995231) + StringTable.ReadString(1995330) + StringTable.ReadString(1995445) + StringTable.ReadString(1995560) +
                                StringTable.ReadString(1995673) + StringTable.ReadString(1995732) + StringTable.ReadString(1995811) + StringTable.ReadString(1995920) +
                                StringTable.ReadString(1995999) + StringTable.ReadString(1996171) +
                                StringTable.ReadString(1996248) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(1996343) + StringTable.ReadString(283587) + StringTable.ReadString(1996573) + StringTable.ReadString(1996614);
                // The adapter is stored on loLdcommon rather than in a local so the finally block
                // can dispose it. Fill on an already open connection leaves the connection open,
                // so the second query can reuse it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrquery, loLdcommon.gcConn);  /* get the data and put it in custom object */
                // If this fill throws, the catch logs the first query's text, because
                // lcSqlstrquery still holds it.
                loLdcommon.moDataadapter.Fill(LoDtSecurity);

                // Start of the second query, which reuses lcSqlstrquery; from here on the catch
                // logs this text instead of the first query. This part and the next both embed the
                // firm numbers in the order security firm, home firm, NBFC firm.
                lcSqlstrquery = StringTable.ReadString(1996653) + StringTable.ReadString(1996692) + StringTable.ReadString(1996787) + StringTable.ReadString(346731) +
                                StringTable.ReadString(1996874) + StringTable.ReadString(1997092) + StringTable.ReadString(1997215) + StringTable.ReadString(1997290) +
                                StringTable.ReadString(1997363) + StringTable.ReadString(168315) + StringTable.ReadString(168366) + StringTable.ReadString(1997486) +
                                StringTable.ReadString(346731) + StringTable.ReadString(1997563) + StringTable.ReadString(1997735) + StringTable.ReadString(74556) +
                                StringTable.ReadString(245779) + StringTable.ReadString(245923) + StringTable.ReadString(1997850) + StringTable.ReadString(143497) +
                                StringTable.ReadString(185432) + StringTable.ReadString(224188) + StringTable.ReadString(168315) + StringTable.ReadString(74556) +
                                StringTable.ReadString(246180) + StringTable.ReadString(246322) + StringTable.ReadString(185432) + StringTable.ReadString(143497) +
                                StringTable.ReadString(1997850) + StringTable.ReadString(224188) + StringTable.ReadString(1997943) + StringTable.ReadString(346731) +
                                StringTable.ReadString(1997563) + StringTable.ReadString(1998018) + StringTable.ReadString(142145) + StringTable.ReadString(1998178) +
                                StringTable.ReadString(1998324) + StringTable.ReadString(1998500) + StringTable.ReadString(688846) + StringTable.ReadString(379373) +
                                StringTable.ReadString(143564) + StringTable.ReadString(168315) + StringTable.ReadString(142145) + StringTable.ReadString(1998605) +
                                StringTable.ReadString(1998781) + StringTable.ReadString(1998975) + StringTable.ReadString(688846) + StringTable.ReadString(75930) +
                                StringTable.ReadString(1999082) + StringTable.ReadString(1999244) + StringTable.ReadString(448390) + StringTable.ReadString(254706) +
                                StringTable.ReadString(1999434) + StringTable.ReadString(77721) + StringTable.ReadString(143564) + StringTable.ReadString(1999557) +
                                StringTable.ReadString(367913) + StringTable.ReadString(1999630) + StringTable.ReadString(1999741) + StringTable.ReadString(249403) +
                                StringTable.ReadString(326746) + StringTable.ReadString(172944) + StringTable.ReadString(1999873) + StringTable.ReadString(1999948) +
                                StringTable.ReadString(2000001) + StringTable.ReadString(2000102) + StringTable.ReadString(2000229) + StringTable.ReadString(2000346) +
                                StringTable.ReadString(1990629) + StringTable.ReadString(2000455) + StringTable.ReadString(2000566) + StringTable.ReadString(1990932) +
                                StringTable.ReadString(2000675) + StringTable.ReadString(2000738) + StringTable.ReadString(2000801) +
                                StringTable.ReadString(2000864) + tcSecurityFirmnumber + StringTable.ReadString(1311303) +
                                StringTable.ReadString(2000927) + loLdcommon.gcFirmnumber + StringTable.ReadString(1311303) +
                                StringTable.ReadString(2000927) + tcNbfcFirmnumber + StringTable.ReadString(31026);
                // Second part. It repeats the three firm numbers in the same order and adds
                // tdTranactiondate, using the same date format as tdFinancialupto.
                lcSqlstrquery = lcSqlstrquery + StringTable.ReadString(2000990) + StringTable.ReadString(2001061) + StringTable.ReadString(2001138) + StringTable.ReadString(1282439) +
                                StringTable.ReadString(2001245) + StringTable.ReadString(2001304) + StringTable.ReadString(2001359) + StringTable.ReadString(2001386) +
                                StringTable.ReadString(2001469) + StringTable.ReadString(257216) + StringTable.ReadString(2001550) + StringTable.ReadString(2001605) +
                                StringTable.ReadString(2001793) + StringTable.ReadString(142084) + StringTable.ReadString(221353) + StringTable.ReadString(2001884) +
                                StringTable.ReadString(2002048) + StringTable.ReadString(179060) + StringTable.ReadString(179137) + StringTable.ReadString(2002254) +
                                StringTable.ReadString(2002323) + StringTable.ReadString(2002398) + StringTable.ReadString(2001605) + StringTable.ReadString(2001793) +
                                StringTable.ReadString(142084) + StringTable.ReadString(221353) + StringTable.ReadString(2001884) + StringTable.ReadString(2002048) +
                                StringTable.ReadString(179060) + StringTable.ReadString(179137) + StringTable.ReadString(2002254) + StringTable.ReadString(2002453) +
                                StringTable.ReadString(823507) + StringTable.ReadString(396715) + StringTable.ReadString(2002508) + StringTable.ReadString(257216) +
                                StringTable.ReadString(2001550) + StringTable.ReadString(2002565) + StringTable.ReadString(2002753) + StringTable.ReadString(142084) +
                                StringTable.ReadString(248340) + StringTable.ReadString(2002854) + StringTable.ReadString(2003016) + StringTable.ReadString(319585) +
                                StringTable.ReadString(319660) + StringTable.ReadString(775710) + StringTable.ReadString(2003220) + StringTable.ReadString(2002398) +
                                StringTable.ReadString(2002565) + StringTable.ReadString(2002753) + StringTable.ReadString(142084) + StringTable.ReadString(221353) +
                                StringTable.ReadString(2001884) + StringTable.ReadString(2002048) + StringTable.ReadString(179060) + StringTable.ReadString(179137) +
                                StringTable.ReadString(2002254) + StringTable.ReadString(2002453) + StringTable.ReadString(823507) + StringTable.ReadString(779610) +
                                StringTable.ReadString(2003291) + StringTable.ReadString(2003344) + StringTable.ReadString(1735273) + StringTable.ReadString(2003389) +
                                StringTable.ReadString(2003496) + StringTable.ReadString(2003595) + StringTable.ReadString(2003678) + StringTable.ReadString(2003753) +
                                StringTable.ReadString(2003828) + StringTable.ReadString(2003915) + StringTable.ReadString(2003990) + StringTable.ReadString(2004063) +
                                StringTable.ReadString(2004150) + tcSecurityFirmnumber + StringTable.ReadString(1311303) +
                                StringTable.ReadString(2004225) + loLdcommon.gcFirmnumber + StringTable.ReadString(1311303) +
                                StringTable.ReadString(2004300) + tcNbfcFirmnumber + StringTable.ReadString(31026) +
                                StringTable.ReadString(2004375) + StringTable.ReadString(2004458) + StringTable.ReadString(2004539) +
                                StringTable.ReadString(2004620) + tdTranactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                // Third part. It embeds gcFirmnumber three times and tdTranactiondate once, and
                // never uses the security or NBFC firm numbers.
                lcSqlstrquery = lcSqlstrquery + StringTable.ReadString(1282439) + StringTable.ReadString(2004707) + StringTable.ReadString(2004760) + StringTable.ReadString(2004813) +
                                StringTable.ReadString(2004971) + StringTable.ReadString(2005123) + StringTable.ReadString(2005204) + StringTable.ReadString(7741) +
                                StringTable.ReadString(2005309) + StringTable.ReadString(2005406) + StringTable.ReadString(2005562) + StringTable.ReadString(2005730) +
                                StringTable.ReadString(2005406) + StringTable.ReadString(2005827) + StringTable.ReadString(6504) + StringTable.ReadString(6469) +
                                StringTable.ReadString(2005977) + StringTable.ReadString(2006036) + StringTable.ReadString(2006115) + StringTable.ReadString(2006198) +
                                StringTable.ReadString(2006348) + StringTable.ReadString(2006524) + StringTable.ReadString(2006601) + StringTable.ReadString(1819562) +
                                StringTable.ReadString(1819665) + StringTable.ReadString(1819768) + StringTable.ReadString(1819968) + StringTable.ReadString(2006682) +
                                StringTable.ReadString(2006777) + StringTable.ReadString(2006876) + StringTable.ReadString(472027) + StringTable.ReadString(2006977) +
                                StringTable.ReadString(338294) + StringTable.ReadString(220907) + StringTable.ReadString(2007074) + StringTable.ReadString(2007183) +
                                StringTable.ReadString(2007294) + StringTable.ReadString(2007464) + StringTable.ReadString(2007634) + StringTable.ReadString(2007788) +
                                StringTable.ReadString(2007857) + StringTable.ReadString(2007896) + StringTable.ReadString(2007953) + StringTable.ReadString(2008072) +
                                StringTable.ReadString(2008187) +
                                StringTable.ReadString(2008266) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(2008365) + StringTable.ReadString(2008565) +
                                StringTable.ReadString(2008610) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(2008683) + StringTable.ReadString(2008855) + StringTable.ReadString(2008940) +
                                StringTable.ReadString(2008997) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(2009082) +
                                StringTable.ReadString(2009187) + tdTranactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(15492) +
                                StringTable.ReadString(2009284) + StringTable.ReadString(2006115) + StringTable.ReadString(2009361) + StringTable.ReadString(2009503) +
                                StringTable.ReadString(2009649);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrquery, loLdcommon.gcConn);  /* get the data and put it in custom object */
                // The DataTables are disconnected copies, so both remain usable after the
                // connection is closed and disposed below.
                loLdcommon.moDataadapter.Fill(LoDtNbfc);
            
                // Only this table gets an explicit name. Callers can find the NBFC table by name,
                // and the other only by position 0.
                LoDtNbfc.TableName = "NBFC";
                // On success gcErrormessage doubles as a status line. For 25 rows it reads "Total
                // No Of Records - 25", and only the NBFC table is counted.
                loLdcommon.gcErrormessage = "Total No Of Records - " + LoDtNbfc.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstrquery = null;
                // Order matters to callers that read by index: the first query's table is
                // Tables[0] and NBFC is Tables[1].
                loDsBulk.Tables.Add(LoDtSecurity);
                loDsBulk.Tables.Add(LoDtNbfc);
                return loDsBulk;
            }
            catch (Exception Lo_Error)
            {
                // Holds the stack-trace tail that is reported as the line number. It stays empty
                // when the trace has no matching file name.
                string lcScriptFile = string.Empty;
                // The pattern looks for a backslash followed by a file name that starts with RR,
                // continues with word characters and at least one digit, and ends in .cs, for
                // example \RRx12.cs. Only when such a match exists after the very start of the
                // trace is a tail taken, beginning six characters after the start of the Line_No:
                // marker.
                if (Regex.IsMatch(Lo_Error.StackTrace, "\\\\(RR[\\w]*\\d{1,}\\.((cs)))"))
                {
                    if (Regex.Match(Lo_Error.StackTrace, "\\\\(RR[\\w]*\\d{1,}\\.((cs)))").Index > 0)
                    {
                        lcScriptFile = Convert.ToString(Lo_Error.StackTrace.Substring(Lo_Error.StackTrace.IndexOf("Line_No:", 0) + 6));
                    }
                }
                // The message reads "Msg-" plus the exception message, a line break, then
                // "MethodName-NbfcLedgerstock @LineNo-" followed by the captured tail. The tail is
                // empty when the pattern found nothing.
                loLdcommon.gcErrormessage = "Msg-" + Lo_Error.Message + Environment.NewLine + "MethodName-" + System.Reflection.MethodBase.GetCurrentMethod().Name + " @LineNo-" + lcScriptFile;
                // The log entry carries the method name, the raw stack trace, the composed
                // message, two copies of the 5646 fragment and the SQL text current at the time of
                // failure. That text is null if the exception came during branch handling, before
                // any SQL was built.
                loLdcommon.WriteToErrorLog(System.Convert.ToString(System.Reflection.MethodBase.GetCurrentMethod().Name), Lo_Error.StackTrace, loLdcommon.gcErrormessage, StringTable.ReadString(5646), StringTable.ReadString(5646), lcSqlstrquery);
                // Closed here as well as disposed in finally, matching the other exit paths.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Null is the error signal for this method; the reason is in gcErrormessage.
                return null;
            }
            finally
            {
                // Runs on every exit, including the early validation returns and the success
                // return. Afterwards loLdcommon has neither adapter nor connection, and gcConn
                // must be replaced before the object is used again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
		/// <summary>
		/// Works out the charges on one order and returns them as a single delimited record. It
		/// returns "NoBrokAvailable" when the rate lookup finds no rows, or null on validation
		/// failure or exception, with the reason in gcErrormessage. The rate row is chosen from
		/// tnProvider, gcFirmnumber, the exchange, instrument, product type, client code and
		/// gcFinancialyear. tcBuysell affects only the arithmetic, and tcSeries is only echoed back
		/// in the result.
		/// </summary>
		public String Brokeragecalc( string tcUccCode,string tcExchange,string tcInstrument,double tnOrdervalue,double tnQuantity,string tcProducttype,string tcSeries,string tcBuysell, Ldcommon.ldclasslibrary loLdcommon,int tnProvider)
		{
			// Kept outside the try so the catch can log the SQL being built or run. It is set back
			// to null before the arithmetic starts.
			string lcSqlstrquery = null;
			
			try {
                //Check Connection 
                if (loLdcommon.gcConn.State != ConnectionState.Open) {
					// Same precondition as the other method: the connection must already be open,
					// and the finally block disposes it even on this return.
					loLdcommon.gcErrormessage = "Database connection failed";
					return null;
				}
				//Check Bit Is Proper 
				if (Environment.Is64BitOperatingSystem) {
					switch (Environment.Is64BitProcess) {
							case true:
								break;
							default:
								// Only a 32-bit process on a 64-bit operating system ends up here.
								// The connection is closed before the null return.
								loLdcommon.gcErrormessage = "Please run the utility on 64 bit architecture devices";
								if (loLdcommon.gcConn.State == ConnectionState.Open) {
									loLdcommon.gcConn.Close();
								}
								return null;
					}
				}
                
				//Mandatory Parameters Validation
				if (tnQuantity <= 0) {
					// Zero or negative quantities are rejected because the per-unit rate is
					// computed below as tnOrdervalue / tnQuantity. With double division a zero
					// divisor would not throw; it would give Infinity or NaN.
					loLdcommon.gcErrormessage = "Quantity should not be less than or equal to zero";
					if (loLdcommon.gcConn.State == ConnectionState.Open) {
						loLdcommon.gcConn.Close();
					}
					return null;
				}
				// Receives the rate rows; only the first row is read in the arithmetic below.
				DataTable LoDt = new DataTable();
				lcSqlstrquery = string.Empty;
                // The query is built in three parts. Each part starts with a fixed block and is
                // then narrowed by exchange, instrument, product type and client code. This first
                // block embeds tnProvider and gcFirmnumber.
                lcSqlstrquery += StringTable.ReadString(503568) + StringTable.ReadString(503623) + StringTable.ReadString(503696) + StringTable.ReadString(503793) +
                                StringTable.ReadString(503937) + StringTable.ReadString(504036) + StringTable.ReadString(504135) + StringTable.ReadString(504232) +
                                StringTable.ReadString(504291) + StringTable.ReadString(504400) + StringTable.ReadString(504534) +
                                StringTable.ReadString(504659) + tnProvider.ToString() + StringTable.ReadString(5646) +
                                StringTable.ReadString(504764) + StringTable.ReadString(504918) + StringTable.ReadString(505076) + StringTable.ReadString(505228) +
                                StringTable.ReadString(505321) + StringTable.ReadString(505446) + StringTable.ReadString(505547) + StringTable.ReadString(505709) +
                                StringTable.ReadString(505879) + StringTable.ReadString(505966) + StringTable.ReadString(506083) + StringTable.ReadString(506172) +
                                StringTable.ReadString(506302) + StringTable.ReadString(506415) + StringTable.ReadString(506536) + StringTable.ReadString(506653) +
                                StringTable.ReadString(506791) + StringTable.ReadString(506921) + StringTable.ReadString(507046) + StringTable.ReadString(507135) +
                                StringTable.ReadString(507258) + StringTable.ReadString(507373) +
                                StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				// Only NSE, BSE and MCX add an exchange fragment; any other value adds nothing. A
				// null tcExchange makes Trim throw, and the catch then returns null.
				switch (tcExchange.Trim()) {
					case "NSE":
                        lcSqlstrquery += StringTable.ReadString(507552);
						break;
					case "BSE":
						lcSqlstrquery += StringTable.ReadString(507621);
						break;
					case "MCX":
						lcSqlstrquery += StringTable.ReadString(507690);
						break;
				}
				// The instrument is trimmed and compared with the fragment at key 507759. That
				// same test picks fragments in all three parts and also gates the transaction tax
				// later.
				if (tcInstrument.Trim() == StringTable.ReadString(507759)) {
					lcSqlstrquery += StringTable.ReadString(507772);
				} else {
					lcSqlstrquery += StringTable.ReadString(507831);
				}
				// The 507905 fragment is added here for every product type except MIS. In the
				// second part it is added only for MIS, so for any non-null product type exactly
				// one of the two parts carries it.
				if (tcProducttype.Trim() != "MIS") {
					lcSqlstrquery += StringTable.ReadString(507905);
				}
                // The client code is quote-doubled only inside the SQL text; the unmodified
                // tcUccCode goes into the returned record. A null code adds nothing to the query.
                // The second part's fixed block then embeds gcFirmnumber, tnProvider and
                // gcFirmnumber again.
                lcSqlstrquery += StringTable.ReadString(507934) + tcUccCode?.Replace("'", "''") + StringTable.ReadString(375) +
                                StringTable.ReadString(507999) + StringTable.ReadString(508032) + StringTable.ReadString(508093) + StringTable.ReadString(508214) +
                                StringTable.ReadString(508339) + StringTable.ReadString(508452) + StringTable.ReadString(508565) + StringTable.ReadString(508628) +
                                StringTable.ReadString(508741) + StringTable.ReadString(2009709) + StringTable.ReadString(2009897) + StringTable.ReadString(2010012) +
                                StringTable.ReadString(24290) + StringTable.ReadString(2010109) + StringTable.ReadString(509261) + StringTable.ReadString(508741) +
                                StringTable.ReadString(2010206) + StringTable.ReadString(2010336) + StringTable.ReadString(368195) + StringTable.ReadString(172944) +
                                StringTable.ReadString(509564) + StringTable.ReadString(508741) + StringTable.ReadString(2010206) + StringTable.ReadString(2010435) +
                                StringTable.ReadString(495295) + StringTable.ReadString(509734) + StringTable.ReadString(509799) + StringTable.ReadString(509874) +
                                StringTable.ReadString(2010530) +
                                StringTable.ReadString(2010611) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(2010704) + StringTable.ReadString(2010848) + StringTable.ReadString(2010951) + StringTable.ReadString(2011030) +
                                StringTable.ReadString(2011172) + StringTable.ReadString(2011306) + StringTable.ReadString(510563) + StringTable.ReadString(510660) +
                                StringTable.ReadString(510759) + StringTable.ReadString(510852) + StringTable.ReadString(510945) + StringTable.ReadString(511040) +
                                StringTable.ReadString(503623) + StringTable.ReadString(503696) + StringTable.ReadString(503793) + StringTable.ReadString(511093) +
                                StringTable.ReadString(511231) + StringTable.ReadString(511369) + StringTable.ReadString(511505) + StringTable.ReadString(511568) +
                                StringTable.ReadString(511681) + StringTable.ReadString(511819) +
                                StringTable.ReadString(511949) + tnProvider.ToString() +
                                StringTable.ReadString(512058) + StringTable.ReadString(512216) + StringTable.ReadString(512378) + StringTable.ReadString(512536) +
                                StringTable.ReadString(512633) + StringTable.ReadString(512763) + StringTable.ReadString(512868) + StringTable.ReadString(513034) +
                                StringTable.ReadString(513208) + StringTable.ReadString(2011413) + StringTable.ReadString(17605) + StringTable.ReadString(513412) +
                                StringTable.ReadString(513546) + StringTable.ReadString(513663) + StringTable.ReadString(513795) + StringTable.ReadString(513916) +
                                StringTable.ReadString(514058) + StringTable.ReadString(514192) + StringTable.ReadString(514309) + StringTable.ReadString(514402) +
                                StringTable.ReadString(514529) + StringTable.ReadString(514648) +
                                StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				// Same exchange choice as in the first part, so both parts are narrowed to the
				// same exchange.
				switch (tcExchange.Trim()) {
					case "NSE":
						lcSqlstrquery += StringTable.ReadString(507552);
						break;
					case "BSE":
						lcSqlstrquery += StringTable.ReadString(507621);
						break;
					case "MCX":
						lcSqlstrquery += StringTable.ReadString(507690);
						break;
				}
				// Same instrument test as the first part, but it appends different fragments.
				if (tcInstrument.Trim() == StringTable.ReadString(507759)) {
					lcSqlstrquery += StringTable.ReadString(514739);
				} else {
					lcSqlstrquery += StringTable.ReadString(2011543);
				}
				if (tcProducttype.Trim() == "MIS") {
					lcSqlstrquery += StringTable.ReadString(507905);
				}
                // The client code is appended again. The third part's fixed block then embeds
                // gcFirmnumber once more before the instrument and product-type choices.
                lcSqlstrquery += StringTable.ReadString(507934) + tcUccCode?.Replace("'", "''") + StringTable.ReadString(375) +
                                StringTable.ReadString(514855) + StringTable.ReadString(514874) + StringTable.ReadString(514935) + StringTable.ReadString(515056) +
                                StringTable.ReadString(515181) + StringTable.ReadString(515294) + StringTable.ReadString(515407) + StringTable.ReadString(515470) +
                                StringTable.ReadString(508741) + StringTable.ReadString(2011660) + StringTable.ReadString(2011860) + StringTable.ReadString(2011975) +
                                StringTable.ReadString(24290) + StringTable.ReadString(2012074) + StringTable.ReadString(509261) + StringTable.ReadString(508741) +
                                StringTable.ReadString(2012171) + StringTable.ReadString(2012307) + StringTable.ReadString(368195) + StringTable.ReadString(172944) +
                                StringTable.ReadString(509564) + StringTable.ReadString(508741) + StringTable.ReadString(2012171) + StringTable.ReadString(2012408) +
                                StringTable.ReadString(495295) + StringTable.ReadString(516380) + StringTable.ReadString(516441) + StringTable.ReadString(2012505) +
                                StringTable.ReadString(516639) + StringTable.ReadString(2012761) +
                                StringTable.ReadString(2012842) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(2012935) + StringTable.ReadString(2013079) + StringTable.ReadString(2013182) + StringTable.ReadString(2013263) +
                                StringTable.ReadString(2013407) + StringTable.ReadString(2013543) + StringTable.ReadString(517334) + StringTable.ReadString(517431) +
                                StringTable.ReadString(517530) + StringTable.ReadString(517623) + StringTable.ReadString(517716) + StringTable.ReadString(517809) +
                                StringTable.ReadString(517922) + StringTable.ReadString(518068) + StringTable.ReadString(518179) + StringTable.ReadString(518270) +
                                StringTable.ReadString(518373) + StringTable.ReadString(26845) + StringTable.ReadString(518472) + StringTable.ReadString(518608) +
                                StringTable.ReadString(518659) + StringTable.ReadString(518704) + StringTable.ReadString(2013654) + StringTable.ReadString(2013721) +
                                StringTable.ReadString(518955) + StringTable.ReadString(519072) + StringTable.ReadString(519189) + StringTable.ReadString(519282) +
                                StringTable.ReadString(519395) + StringTable.ReadString(519508) + StringTable.ReadString(519601);
				// The third instrument test, again picking between two fragments of its own.
				if (tcInstrument.Trim() == StringTable.ReadString(507759)) {
					lcSqlstrquery += StringTable.ReadString(519757);
				} else {
					lcSqlstrquery += StringTable.ReadString(519917);
				}

                // Exactly one of four fragment pairs is appended, tested in this order: an MIS
                // product type first, then the 507759 instrument, then any instrument containing
                // OPT anywhere (case-sensitive, untrimmed), then all others. So an MIS order on an
                // OPT instrument takes the first branch.
                if (tcProducttype.Trim() == "MIS")
                {
                    lcSqlstrquery += StringTable.ReadString(520079) + StringTable.ReadString(520245);
                }
                else if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstrquery += StringTable.ReadString(520391) + StringTable.ReadString(520539);
                }
                else if (tcInstrument.IndexOf("OPT") >= 0)
                {
                    lcSqlstrquery += StringTable.ReadString(520684) + StringTable.ReadString(520848);
                }
                else
                {
                    lcSqlstrquery += StringTable.ReadString(520984) + StringTable.ReadString(521140);
                }

                // The closing block embeds gcFirmnumber five times and the string field
                // gcFinancialyear once, not the numeric gnFinancialyear used by the other method.
                lcSqlstrquery += StringTable.ReadString(521276) + StringTable.ReadString(521432) + StringTable.ReadString(521539) + StringTable.ReadString(521679) +
                                StringTable.ReadString(521849) + StringTable.ReadString(522023) + StringTable.ReadString(522185) + StringTable.ReadString(522347) +
                                StringTable.ReadString(506083) +
                                StringTable.ReadString(522501) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(522582) + StringTable.ReadString(522794) + StringTable.ReadString(522905) +
                                StringTable.ReadString(355443) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(522986) + StringTable.ReadString(2013826) +
                                StringTable.ReadString(870971) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(2013915) + StringTable.ReadString(523208) +
                                StringTable.ReadString(523305) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(523392) + StringTable.ReadString(523628) +
                                StringTable.ReadString(523764) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) +
                                StringTable.ReadString(523873) +
                                StringTable.ReadString(524009) + loLdcommon.gcFinancialyear + StringTable.ReadString(375) +
                                StringTable.ReadString(524106) + StringTable.ReadString(524225) + StringTable.ReadString(524346) + StringTable.ReadString(15924) +
                                StringTable.ReadString(524443) + StringTable.ReadString(524585) + StringTable.ReadString(14203) + StringTable.ReadString(524640) +
                                StringTable.ReadString(524822) + StringTable.ReadString(524867);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrquery, loLdcommon.gcConn);  /* get the data and put it in custom object */
				// Fill leaves the open connection open. It is closed just below, whether or not
				// any rows came back.
				loLdcommon.moDataadapter.Fill(LoDt);

                // An empty result is not treated as an error. The method returns the
                // "NoBrokAvailable" marker, which is distinct from null, and does not touch
                // gcErrormessage.
                if (LoDt.Rows.Count <= 0)
                {
                    LoDt?.Dispose();
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return "NoBrokAvailable";
                }
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
				// From here on a failure logs null as the SQL text, since the query has already
				// run.
				lcSqlstrquery = null;

                // Per-unit price; tnQuantity is known to be above zero at this point. An order
                // value of 25000 for 100 units gives 250.
                double lnRate = tnOrdervalue / tnQuantity;
                double lnBrokerage = 0;
                // Instruments whose first three characters match the 1870112 fragment take
                // brokerage from column 1870119 times quantity, but only when column 2014141 is 0;
                // for any other value brokerage stays 0. An instrument shorter than three
                // characters makes Substring throw, and the catch returns null.
                if (tcInstrument.Trim().Substring(0, 3) == StringTable.ReadString(1870112))
                {
                    if (Convert.ToInt16(LoDt.Rows[0][StringTable.ReadString(2014141)]) == 0)
                    {
                        lnBrokerage = Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(1870119)]) * tnQuantity;
                    }
                }
                else
                {
                    // For other instruments, column 524979 is a percentage of the per-unit price
                    // when column 524961 matches the 524976 fragment, and a flat amount otherwise.
                    // With a price of 250 and 0.03 in column 524979, the percentage form gives 250
                    // × 0.03 / 100 = 0.075, while the flat form gives 0.03.
                    if (Convert.ToString(LoDt.Rows[0][StringTable.ReadString(524961)]).Trim() == StringTable.ReadString(524976))
                    {
                        lnBrokerage = lnRate * Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(524979)]) / 100d;
                    }
                    else
                    {
                        lnBrokerage = Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(524979)]);
                    }
                    // When column 2014141 is 0, the amount is scaled by quantity: 0.075 for 100
                    // units gives 7.5. Any other value leaves the amount unscaled.
                    if (Convert.ToInt16(LoDt.Rows[0][StringTable.ReadString(2014141)]) == 0)
                    {
                        lnBrokerage *= tnQuantity;
                    }
                }
                // Tax starts at 18 percent of brokerage, rounded to two places: 7.5 gives 1.35.
                // Math.Round without a mode rounds midpoints to even, so 0.125 becomes 0.12, not
                // 0.13.
                double lnTax = Math.Round(lnBrokerage * 18d / 100d, 2);
                // The exchange charge is a percentage, from column 524998, of the whole order
                // value rather than the per-unit price. For an order of 10000 at 0.003 it is 0.3,
                // and tax gains a separately rounded 18 percent of it: 0.054 rounds to 0.05,
                // making tax 1.40.
                double lnExchangecharge = Math.Round(tnOrdervalue * Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(524998)]) / 100d, 2);
                lnTax += Math.Round(lnExchangecharge * 18d / 100d, 2);
                double lnTransactiontax = 0;
                // Transaction tax applies when the instrument is the 507759 one, or when tcBuysell
                // equals the 525046 fragment exactly, without trimming. It is rounded to whole
                // units, so 10000 at 0.1 percent gives 10. No 18 percent tax is added on it.
                if (tcInstrument.Trim() == StringTable.ReadString(507759) || tcBuysell == StringTable.ReadString(525046))
                {
                    lnTransactiontax = Math.Round(tnOrdervalue * Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(525023)]) / 100d, 0);
                }
                double lnStampcharge = 0;
                // Stamp charge applies only when the untrimmed tcBuysell equals the 525103
                // fragment. Like transaction tax, it adds nothing to tax.
                if (tcBuysell == StringTable.ReadString(525103))
                {
                    lnStampcharge = Math.Round(tnOrdervalue * Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(525049)]) / 100d, 2);
                }
                // The regulatory charge applies to every order and adds its own 18 percent to tax.
                // At 0.0001 percent of 10000 it is 0.01, and the 0.0018 tax share rounds to 0.
                double lnRegulatorycharge = Math.Round(tnOrdervalue * Convert.ToDouble(LoDt.Rows[0][StringTable.ReadString(525076)]) / 100d, 2);
                lnTax += Math.Round(lnRegulatorycharge * 18d / 100d, 2);
                // Brokerage itself is left out of the total, but the tax on it is included. With
                // tax 1.40, exchange 0.3, no transaction or stamp charge and regulatory 0.01, the
                // total is 1.71.
                double lnTotalcharges = lnTax + lnExchangecharge + lnTransactiontax + lnStampcharge + lnRegulatorycharge;
                double lnNetvalue = 0;
                // If the trimmed tcBuysell equals the 525103 fragment, brokerage and charges are
                // added to the order value; otherwise they are subtracted. 10000 with brokerage
                // 7.5 and charges 1.71 gives 10009.21 or 9990.79.
                if (tcBuysell.Trim() == StringTable.ReadString(525103))
                {
                    lnNetvalue = tnOrdervalue + lnBrokerage + lnTotalcharges;
                }
                else
                {
                    lnNetvalue = tnOrdervalue - lnBrokerage - lnTotalcharges;
                }
                // The rate table is released once every column it supplies has been read.
                LoDt.Rows.Clear();
                LoDt.Dispose();

                string lcSeparator = StringTable.ReadString(487651);
				// Sixteen fields, in order: the eight inputs as passed, then brokerage, tax,
				// exchange charge, transaction tax, stamp charge, regulatory charge, total and net
				// value. They are joined by the 487651 fragment and end with the 525106 fragment.
				// Numbers use the default double formatting of the current culture, and brokerage,
				// total and net value are not rounded beyond their parts.
				return tcUccCode + lcSeparator + tcExchange + lcSeparator + tcInstrument + lcSeparator + tnOrdervalue.ToString() + lcSeparator + tnQuantity.ToString() + lcSeparator +
                       tcProducttype + lcSeparator + tcSeries + lcSeparator + tcBuysell + lcSeparator + lnBrokerage.ToString() + lcSeparator + lnTax.ToString() + lcSeparator +
                       lnExchangecharge.ToString() + lcSeparator + lnTransactiontax.ToString() + lcSeparator + lnStampcharge.ToString() + lcSeparator +
                       lnRegulatorycharge.ToString() + lcSeparator + lnTotalcharges.ToString() + lcSeparator + lnNetvalue.ToString() + StringTable.ReadString(525106);
			} catch (Exception Lo_Error) {
				// Same line-number capture as in the other method: the tail is taken only when the
				// stack trace contains an RR-named .cs file after its start.
				string lcScriptFile = string.Empty;
                if (Regex.IsMatch(Lo_Error.StackTrace, "\\\\(RR[\\w]*\\d{1,}\\.((cs)))"))
                {
                    if (Regex.Match(Lo_Error.StackTrace, "\\\\(RR[\\w]*\\d{1,}\\.((cs)))").Index > 0)
                    {
                        lcScriptFile = Convert.ToString(Lo_Error.StackTrace.Substring(Lo_Error.StackTrace.IndexOf("Line_No:", 0) + 6));
                    }
                }
                // Here the method name in the message is Brokeragecalc.
                loLdcommon.gcErrormessage = "Msg-" + Lo_Error.Message + Environment.NewLine + "MethodName-" + System.Reflection.MethodBase.GetCurrentMethod().Name + " @LineNo-" + lcScriptFile;
                // Logs the SQL current at the time of failure. It is null when the exception came
                // from the arithmetic after the query ran, for example a missing column or a short
                // instrument code.
                loLdcommon.WriteToErrorLog(System.Convert.ToString(System.Reflection.MethodBase.GetCurrentMethod().Name), Lo_Error.StackTrace, loLdcommon.gcErrormessage, StringTable.ReadString(5646), StringTable.ReadString(5646), lcSqlstrquery);
                if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}
				// Null signals failure, as distinct from the "NoBrokAvailable" marker for an empty
				// rate lookup.
				return null;
            }
            finally {
				// Same teardown as the other method: every exit, including "NoBrokAvailable" and
				// the early validation returns, leaves loLdcommon with no connection or adapter.
				loLdcommon.moDataadapter?.Dispose();
					loLdcommon.moDataadapter = null;
					loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}
	}
}
