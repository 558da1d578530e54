/*
 * Builds one Oracle query for a transaction date, runs it on the caller's open connection and
 * returns the rows as a new DataTable, or null with a message on failure. The SQL text is
 * assembled from StringTable pieces, with dates, the firm number and optional client and branch
 * filter fragments spliced in. tnBounceContract chooses between two query shapes, and only the
 * zero shape takes the filters and bound client parameters. All state passes through loLdcommon:
 * it supplies gcConn and the branch settings, holds the adapter during the fill and receives
 * gcErrormessage. The finally block disposes and nulls both the adapter and gcConn, so every call
 * needs a freshly opened connection.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Business;
using Resources;
namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {

        #region "Outsource Contract Static with New Format"

        /// <summary>
        /// Returns the contract rows for the given transaction date; null on failure.
        /// </summary>
        public DataTable Outsourcestaticwithnewformat(DateTime tdTransactiondate, DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcImportClientList, LdAddon.ldclasslibrary loLdAddon, int tnBounceContract)
        {
            // Declared outside the try so the catch can hand the partly or fully built SQL to
            // WriteToErrorLog.
            string lcSql = string.Empty;
            // Client filter for the alias "a". It stays empty, meaning no client restriction, when
            // tcImportClientList is null or empty.
            string lcSqlClicall = string.Empty;
            // Same client filter for the alias "aa". Both fragments use the same :pcliN
            // placeholders, so one set of bound values serves both.
            string lcSqlCliclostaff = string.Empty;

            try
            {
                // On a 32-bit operating system this check is skipped. On a 64-bit one, a 32-bit
                // process is rejected: the method closes the connection and returns null, and the
                // finally block still disposes it.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Cannot use Office for this Function, Application is set in x86 Architecture";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        return null;
                    }
                }

                // The method never opens the connection itself. A closed connection yields null
                // plus this message, and the finally block still disposes gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "No context(Connection) created";
                    return null;
                }

                // Stays null when no client list is given, which later skips parameter binding
                // entirely.
                string[] laClients = null;
                if (!string.IsNullOrEmpty(tcImportClientList))
                {
                    // Split keeps empty entries, so "A;;B" gives three values. The empty middle
                    // one is still bound as its own parameter.
                    laClients = tcImportClientList.Split(';');
                    string lcClientBind = string.Empty;
                    for (int lnc = 0; lnc < laClients.Length; lnc++)
                    {
                        string lcClient = laClients[lnc];
                        // Only a leading quote on the first item and a trailing quote on the last
                        // are stripped. For example "'C1;C2'" becomes C1 and C2, and a single
                        // "'C1'" loses both quotes because it is first and last at once.
                        if (lnc == 0 && lcClient.StartsWith("'")) { lcClient = lcClient.Substring(1); }
                        if (lnc == laClients.Length - 1 && lcClient.EndsWith("'")) { lcClient = lcClient.Substring(0, lcClient.Length - 1); }
                        laClients[lnc] = lcClient;
                        // Builds the placeholder list, for example ":pcli0,:pcli1" for two
                        // clients. The names must match those added to the command before the
                        // fill.
                        lcClientBind = lcClientBind + (lnc > 0 ? "," : "") + ":pcli" + lnc.ToString();
                    }
                    lcSqlClicall = " and a.party_code in (" + lcClientBind + ")";
                    lcSqlCliclostaff = " and aa.party_code in (" + lcClientBind + ")";
                }
                // Branch restriction fragments, all empty unless the user's branch settings call
                // for a restriction. lcSqlfamtty is filled only in the sub-branch case when one of
                // the filter flags is set.
                string lcSqlfamcur = string.Empty;
                string lcSqlfamcurdir = string.Empty;
                string lcSqlfamtty = string.Empty;
                string lcSqlfamttydir = string.Empty;

                // The branch restriction applies only when the branch id does not start with "H"
                // and is not "BHO". Every other user gets empty fragments and sees all branches.
                // Substring(0, 1) throws on an empty gcBranchid, which ends in the catch and
                // returns null.
                if (loLdcommon.gcBranchid.Substring(0, 1) != "H")
                {
                    if (loLdcommon.gcBranchid != "BHO")
                    {
                        // gnSubho 1 restricts to a list of sub-branches from gaSubbranchho. Any
                        // other value restricts to the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            // Each fragment becomes a bracketed OR list over gaSubbranchho. For
                            // ["B1","B2",""], the loop adds B1, sees non-blank B2 and adds " or ",
                            // adds B2, then sees the blank entry, closes the bracket and stops.
                            // The result is " and ( aa.branch_cd = 'B1' or  aa.branch_cd = 'B2' )
                            // ".
                            int lnv = 0;
                            lcSqlfamcur = " and (";
                            lcSqlfamcurdir = " and (";
                          
                            lcSqlfamttydir = " and (";
                            lnv = 0;
                            for (lnv = 0; lnv <= loLdcommon.gaSubbranchho.Length - 1; lnv++)
                            {
                                // The same sub-branch value is tested against branch_cd in one
                                // fragment and sub_broker in the other two, which go into
                                // different parts of the query.
                                lcSqlfamcur = lcSqlfamcur + " aa.branch_cd = '" + loLdcommon.gaSubbranchho[lnv] + "'";
                                lcSqlfamcurdir = lcSqlfamcurdir + " aa.sub_broker = '" + loLdcommon.gaSubbranchho[lnv] + "'";
                                lcSqlfamttydir = lcSqlfamttydir + " aa.sub_broker = '" + loLdcommon.gaSubbranchho[lnv] + "'";
                                // The closing bracket is written when a blank entry ends the list
                                // early or at the last array element.
                                if ((lnv + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    // A blank or whitespace-only next entry ends the list, so any
                                    // entries after it are ignored.
                                    if (loLdcommon.gaSubbranchho[lnv + 1].Trim() != string.Empty)
                                    {
                                        lcSqlfamcur = lcSqlfamcur + " or ";
                                        lcSqlfamcurdir = lcSqlfamcurdir + " or ";
                                        lcSqlfamttydir = lcSqlfamttydir + " or ";
                                    }
                                    else
                                    {
                                        lcSqlfamcur = lcSqlfamcur + " ) ";
                                        lcSqlfamcurdir = lcSqlfamcurdir + " ) ";
                                        lcSqlfamttydir = lcSqlfamttydir + " ) ";
                                        break;
                                    }
                                }
                                else
                                {
                                    lcSqlfamcur = lcSqlfamcur + " ) ";
                                    lcSqlfamcurdir = lcSqlfamcurdir + " ) ";
                                    lcSqlfamttydir = lcSqlfamttydir + " ) ";
                                }
                            }
                            // The second list is built only when at least one filter flag is 1.
                            // Its column comes from the first flag that is set, in the order of
                            // the else-if chain below.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                lnv = 0;
                                lcSqlfamtty = lcSqlfamtty + " and (";
                                // Uses gaSubbranchcode rather than gaSubbranchho, with the same
                                // blank-entry and last-element rules for closing the bracket.
                                for (lnv = 0; lnv <= loLdcommon.gaSubbranchcode.Length - 1; lnv++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcSqlfamtty = lcSqlfamtty + " aa.branch_cd = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcSqlfamtty = lcSqlfamtty + " aa.sub_broker = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcSqlfamtty = lcSqlfamtty + " aa.sub_broker = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        // This filter tests the "a" alias instead of "aa", so the
                                        // query part that receives lcSqlfamtty must have both
                                        // aliases in scope.
                                        lcSqlfamtty = lcSqlfamtty + " a.branch_cd = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // Each entry adds a two-term AND pair. Because SQL's AND
                                        // binds tighter than OR, two entries give "(sub_broker = X
                                        // and branch_cd <> X) or (sub_broker = Y and branch_cd <>
                                        // Y)".
                                        lcSqlfamtty = lcSqlfamtty + " aa.sub_broker = '" + loLdcommon.gaSubbranchcode[lnv] + "'  and a.branch_cd <> '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcSqlfamtty = lcSqlfamtty + " aa.parent_code = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcSqlfamtty = lcSqlfamtty + " aa.trader_id = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    else
                                    {
                                        // Reached only when gnRelationshipfilter is the sole flag
                                        // set, because the outer condition needs some flag and
                                        // every other flag has its own branch above.
                                        lcSqlfamtty = lcSqlfamtty + " aa.Cl_Branch_code = '" + loLdcommon.gaSubbranchcode[lnv] + "'";
                                    }
                                    if ((lnv + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnv + 1].Trim() != string.Empty)
                                        {
                                            lcSqlfamtty = lcSqlfamtty + " or ";
                                        }
                                        else
                                        {
                                            lcSqlfamtty = lcSqlfamtty + " ) ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcSqlfamtty = lcSqlfamtty + " ) ";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Single-branch case. lcSqlfamtty stays empty here, so only the two
                            // direct fragments restrict the query.
                            lcSqlfamcur = " and aa.branch_cd = '" + loLdcommon.gcBranchcode + "'";
                            lcSqlfamcurdir = " and aa.sub_broker = '" + loLdcommon.gcBranchcode + "'";
                          
                            lcSqlfamttydir = " and aa.sub_broker = '" + loLdcommon.gcBranchcode + "'";
                        }
                    }
                }


                DataTable loDt = new DataTable();
                // Zero builds the long query, which takes the client and branch fragments and
                // tdTranlessdate. Any other value builds the second query, which uses none of them
                // but adds gcFinancialyear.
                if (tnBounceContract.Equals(0))
                {
                    lcSql = StringTable.ReadString(813488);
                    lcSql = lcSql + StringTable.ReadString(813525);
                    lcSql = lcSql + StringTable.ReadString(813606);
                    // The '/' in this pattern is the current culture's date separator. The date
                    // text spliced into the SQL therefore follows the thread culture.
                    lcSql = lcSql + StringTable.ReadString(813649) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(813748);
                    lcSql = lcSql + StringTable.ReadString(813845);
                    lcSql = lcSql + StringTable.ReadString(813898);
                    lcSql = lcSql + StringTable.ReadString(813947);
                    lcSql = lcSql + StringTable.ReadString(814000);
                    lcSql = lcSql + StringTable.ReadString(814071);
                    lcSql = lcSql + StringTable.ReadString(641122);
                    // The firm number is spliced between two fixed pieces. It appears several
                    // times below, in each part of the query.
                    lcSql = lcSql + StringTable.ReadString(814124) + loLdcommon.gcFirmnumber + StringTable.ReadString(72583);
                    lcSql = lcSql + StringTable.ReadString(814201);
                    // The client fragment comes before the branch fragment. Both begin with " and
                    // ", so the piece before them must already have opened a WHERE clause using
                    // the a and aa aliases.
                    lcSql = lcSql + StringTable.ReadString(814300) + lcSqlClicall + lcSqlfamcur;
                    lcSql = lcSql + StringTable.ReadString(814526) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(814617);
                    // tdTranlessdate is used only here, as the other date bound alongside the
                    // transaction date in this part of the query.
                    lcSql = lcSql + StringTable.ReadString(814656) + tdTranlessdate.ToString("dd/MM/yyyy") + StringTable.ReadString(814747);
                    lcSql = lcSql + StringTable.ReadString(814784);
                    lcSql = lcSql + StringTable.ReadString(814817);
                    lcSql = lcSql + StringTable.ReadString(814880);
                    lcSql = lcSql + StringTable.ReadString(814917);
                    lcSql = lcSql + StringTable.ReadString(815008);
                    lcSql = lcSql + StringTable.ReadString(815057) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(815166);
                    lcSql = lcSql + StringTable.ReadString(572209);
                    lcSql = lcSql + StringTable.ReadString(815211);
                    lcSql = lcSql + StringTable.ReadString(815395);
                    lcSql = lcSql + StringTable.ReadString(815468);
                    lcSql = lcSql + StringTable.ReadString(815539);
                    lcSql = lcSql + StringTable.ReadString(815620);
                    lcSql = lcSql + StringTable.ReadString(815810);
                    lcSql = lcSql + StringTable.ReadString(815901);
                    lcSql = lcSql + StringTable.ReadString(815988);
                    lcSql = lcSql + StringTable.ReadString(816079);
                    lcSql = lcSql + StringTable.ReadString(816158);
                    lcSql = lcSql + StringTable.ReadString(816221);
                    lcSql = lcSql + StringTable.ReadString(687956);
                    lcSql = lcSql + StringTable.ReadString(816276);
                    lcSql = lcSql + StringTable.ReadString(815008);
                    lcSql = lcSql + StringTable.ReadString(816353);
                    lcSql = lcSql + StringTable.ReadString(816529);
                    lcSql = lcSql + StringTable.ReadString(816642);
                    lcSql = lcSql + StringTable.ReadString(816703);
                    lcSql = lcSql + StringTable.ReadString(816762);
                    lcSql = lcSql + StringTable.ReadString(816825);
                    lcSql = lcSql + StringTable.ReadString(816900);
                    lcSql = lcSql + StringTable.ReadString(816959) + loLdcommon.gcFirmnumber + StringTable.ReadString(72583);
                    lcSql = lcSql + StringTable.ReadString(817040);
                    // The second use of the bound client placeholders, this time against
                    // aa.party_code and followed by the sub_broker branch fragment.
                    lcSql = lcSql + StringTable.ReadString(817143) + lcSqlCliclostaff + lcSqlfamcurdir;
                    lcSql = lcSql + StringTable.ReadString(817240) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(814747);
                    lcSql = lcSql + StringTable.ReadString(700508);
                    lcSql = lcSql + StringTable.ReadString(817335);
                    lcSql = lcSql + StringTable.ReadString(817398);
                    lcSql = lcSql + StringTable.ReadString(815008);
                    lcSql = lcSql + StringTable.ReadString(815057) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(815166);
                    lcSql = lcSql + StringTable.ReadString(572209);
                    lcSql = lcSql + StringTable.ReadString(817429);
                    lcSql = lcSql + StringTable.ReadString(815395);
                    lcSql = lcSql + StringTable.ReadString(815468);
                    lcSql = lcSql + StringTable.ReadString(815539);
                    lcSql = lcSql + StringTable.ReadString(817563);
                    lcSql = lcSql + StringTable.ReadString(815810);
                    lcSql = lcSql + StringTable.ReadString(815901);
                    lcSql = lcSql + StringTable.ReadString(815988);
                    lcSql = lcSql + StringTable.ReadString(816079);
                    lcSql = lcSql + StringTable.ReadString(816158);
                    lcSql = lcSql + StringTable.ReadString(816221);
                    lcSql = lcSql + StringTable.ReadString(687956);
                    lcSql = lcSql + StringTable.ReadString(817709);
                    lcSql = lcSql + StringTable.ReadString(815008);
                    lcSql = lcSql + StringTable.ReadString(816353);
                    lcSql = lcSql + StringTable.ReadString(816529);
                    lcSql = lcSql + StringTable.ReadString(816642);
                    lcSql = lcSql + StringTable.ReadString(816703);
                    lcSql = lcSql + StringTable.ReadString(816762);
                    lcSql = lcSql + StringTable.ReadString(817768);
                    lcSql = lcSql + StringTable.ReadString(817831);
                    lcSql = lcSql + StringTable.ReadString(817868);
                    lcSql = lcSql + StringTable.ReadString(817911);
                    lcSql = lcSql + StringTable.ReadString(818032);
                    lcSql = lcSql + StringTable.ReadString(818083);
                    // A literal quote follows the firm number, so the piece before it must leave a
                    // quoted string open.
                    lcSql = lcSql + StringTable.ReadString(818217) + loLdcommon.gcFirmnumber + "'";
                    lcSql = lcSql + StringTable.ReadString(818320);
                    lcSql = lcSql + StringTable.ReadString(818456);
                    lcSql = lcSql + StringTable.ReadString(818588) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(65816);
                    lcSql = lcSql + StringTable.ReadString(818707);
                    lcSql = lcSql + StringTable.ReadString(818814);
                    lcSql = lcSql + StringTable.ReadString(818847);
                    lcSql = lcSql + StringTable.ReadString(818970);
                    lcSql = lcSql + StringTable.ReadString(819097);
                    lcSql = lcSql + StringTable.ReadString(819216);
                    lcSql = lcSql + StringTable.ReadString(819323);
                    lcSql = lcSql + StringTable.ReadString(819416);
                    lcSql = lcSql + StringTable.ReadString(819600);
                    lcSql = lcSql + StringTable.ReadString(819756);
                    lcSql = lcSql + StringTable.ReadString(819938);
                    lcSql = lcSql + StringTable.ReadString(820041) + loLdcommon.gcFirmnumber + "'";
                    lcSql = lcSql + StringTable.ReadString(820144) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(51720);
                    lcSql = lcSql + StringTable.ReadString(820259);
                    lcSql = lcSql + StringTable.ReadString(820290);
                    lcSql = lcSql + StringTable.ReadString(820409);
                    lcSql = lcSql + StringTable.ReadString(820488);
                    lcSql = lcSql + StringTable.ReadString(820632);
                    lcSql = lcSql + StringTable.ReadString(820792);
                    lcSql = lcSql + StringTable.ReadString(820873);
                    lcSql = lcSql + StringTable.ReadString(820956) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(820995);
                    lcSql = lcSql + StringTable.ReadString(821054);
                    lcSql = lcSql + StringTable.ReadString(821145);
                    lcSql = lcSql + StringTable.ReadString(821246);
                    lcSql = lcSql + StringTable.ReadString(821498);
                    lcSql = lcSql + StringTable.ReadString(821599);
                    lcSql = lcSql + StringTable.ReadString(821700);
                    lcSql = lcSql + StringTable.ReadString(821842);
                    lcSql = lcSql + StringTable.ReadString(821984);
                    lcSql = lcSql + StringTable.ReadString(822126);
                    lcSql = lcSql + StringTable.ReadString(822251);
                    lcSql = lcSql + StringTable.ReadString(822370);
                    lcSql = lcSql + StringTable.ReadString(822502);
                    lcSql = lcSql + StringTable.ReadString(822535);
                    lcSql = lcSql + StringTable.ReadString(822582);
                    lcSql = lcSql + StringTable.ReadString(822703);
                    lcSql = lcSql + StringTable.ReadString(368195);
                    lcSql = lcSql + StringTable.ReadString(170848);
                    lcSql = lcSql + StringTable.ReadString(822812);
                    lcSql = lcSql + StringTable.ReadString(822939);
                    lcSql = lcSql + StringTable.ReadString(822982);
                    lcSql = lcSql + StringTable.ReadString(823021);
                    lcSql = lcSql + StringTable.ReadString(823064);
                    lcSql = lcSql + StringTable.ReadString(822502);
                    lcSql = lcSql + StringTable.ReadString(823119);
                    lcSql = lcSql + StringTable.ReadString(756525);
                    lcSql = lcSql + StringTable.ReadString(822982);
                    lcSql = lcSql + StringTable.ReadString(823021);
                    lcSql = lcSql + StringTable.ReadString(823345);
                    lcSql = lcSql + StringTable.ReadString(257216);
                    lcSql = lcSql + StringTable.ReadString(823400);
                    lcSql = lcSql + StringTable.ReadString(396715);
                    lcSql = lcSql + StringTable.ReadString(823507);
                    lcSql = lcSql + StringTable.ReadString(756525);
                    lcSql = lcSql + StringTable.ReadString(823544);
                    lcSql = lcSql + StringTable.ReadString(823601);
                    lcSql = lcSql + StringTable.ReadString(823658);
                    lcSql = lcSql + StringTable.ReadString(823755);
                    lcSql = lcSql + StringTable.ReadString(823866);
                    lcSql = lcSql + StringTable.ReadString(823969);
                    lcSql = lcSql + StringTable.ReadString(824149);
                    lcSql = lcSql + StringTable.ReadString(824240);
                    lcSql = lcSql + StringTable.ReadString(824466);
                    // Both the filter-flag fragment and the sub_broker fragment are appended here.
                    // When both are set, their conditions are combined with AND.
                    lcSql = lcSql + StringTable.ReadString(824525) + loLdcommon.gcFirmnumber + "'" + lcSqlfamtty + lcSqlfamttydir;
                    lcSql = lcSql + StringTable.ReadString(824596);
                    lcSql = lcSql + StringTable.ReadString(824854);
                    lcSql = lcSql + StringTable.ReadString(824921);
                    lcSql = lcSql + StringTable.ReadString(825032);
                    lcSql = lcSql + StringTable.ReadString(825135);
                    lcSql = lcSql + StringTable.ReadString(825194);
                    lcSql = lcSql + StringTable.ReadString(825301);
                    lcSql = lcSql + StringTable.ReadString(825398);
                    lcSql = lcSql + StringTable.ReadString(825503);
                    lcSql = lcSql + StringTable.ReadString(825635);
                    lcSql = lcSql + StringTable.ReadString(825762);
                    lcSql = lcSql + StringTable.ReadString(825875);
                    lcSql = lcSql + StringTable.ReadString(826011);
                    lcSql = lcSql + StringTable.ReadString(826138);
                    lcSql = lcSql + StringTable.ReadString(826233);
                    lcSql = lcSql + StringTable.ReadString(826352);
                    lcSql = lcSql + StringTable.ReadString(826463);
                }
                else
                {
                    // lcSql is still empty on this path, so appending builds the second query from
                    // scratch. It takes no client or branch fragments.
                    lcSql = lcSql + StringTable.ReadString(826687);
                    lcSql = lcSql + StringTable.ReadString(826746);
                    lcSql = lcSql + StringTable.ReadString(826902);
                    lcSql = lcSql + StringTable.ReadString(826953);
                    lcSql = lcSql + StringTable.ReadString(827103);
                    lcSql = lcSql + StringTable.ReadString(326746);
                    lcSql = lcSql + StringTable.ReadString(172944);
                    lcSql = lcSql + StringTable.ReadString(827160);
                    lcSql = lcSql + StringTable.ReadString(826902);
                    lcSql = lcSql + StringTable.ReadString(827235);
                    lcSql = lcSql + StringTable.ReadString(827103);
                    lcSql = lcSql + StringTable.ReadString(104945);
                    lcSql = lcSql + StringTable.ReadString(172944);
                    lcSql = lcSql + StringTable.ReadString(827389);
                    lcSql = lcSql + StringTable.ReadString(367913);
                    lcSql = lcSql + StringTable.ReadString(827460);
                    lcSql = lcSql + StringTable.ReadString(827604);
                    lcSql = lcSql + StringTable.ReadString(816221);
                    lcSql = lcSql + StringTable.ReadString(172944);
                    lcSql = lcSql + StringTable.ReadString(827663);
                    lcSql = lcSql + StringTable.ReadString(827738);
                    lcSql = lcSql + StringTable.ReadString(827882) + loLdcommon.gcFirmnumber + "'";
                    // gcFinancialyear is used only by this query shape.
                    lcSql = lcSql + StringTable.ReadString(827989) + loLdcommon.gcFinancialyear + "'";
                    lcSql = lcSql + StringTable.ReadString(828102) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(365394);
                    lcSql = lcSql + StringTable.ReadString(828238);
                    lcSql = lcSql + StringTable.ReadString(700508);
                    lcSql = lcSql + StringTable.ReadString(828341);
                    lcSql = lcSql + StringTable.ReadString(828462);
                    lcSql = lcSql + StringTable.ReadString(828551) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(828594);
                    lcSql = lcSql + StringTable.ReadString(828657);
                    lcSql = lcSql + StringTable.ReadString(828754);
                    lcSql = lcSql + StringTable.ReadString(828861);
                    lcSql = lcSql + StringTable.ReadString(828982);
                    lcSql = lcSql + StringTable.ReadString(829087);
                    lcSql = lcSql + StringTable.ReadString(829239);
                    lcSql = lcSql + StringTable.ReadString(829389);
                    lcSql = lcSql + StringTable.ReadString(829539);
                    lcSql = lcSql + StringTable.ReadString(829689);
                    lcSql = lcSql + StringTable.ReadString(829823);
                    lcSql = lcSql + StringTable.ReadString(829953);
                    lcSql = lcSql + StringTable.ReadString(830093);
                    lcSql = lcSql + StringTable.ReadString(830194);
                    lcSql = lcSql + StringTable.ReadString(830295);
                    lcSql = lcSql + StringTable.ReadString(830406);
                    lcSql = lcSql + StringTable.ReadString(830507);
                    lcSql = lcSql + StringTable.ReadString(830574) + loLdcommon.gcFirmnumber + "'";
                    lcSql = lcSql + StringTable.ReadString(830657);
                    lcSql = lcSql + StringTable.ReadString(830799);
                    lcSql = lcSql + StringTable.ReadString(830874);
                    lcSql = lcSql + StringTable.ReadString(830999);
                    lcSql = lcSql + StringTable.ReadString(831116);
                    lcSql = lcSql + StringTable.ReadString(831221);
                    lcSql = lcSql + StringTable.ReadString(831288);
                    lcSql = lcSql + StringTable.ReadString(831409);
                    lcSql = lcSql + StringTable.ReadString(831522);
                    lcSql = lcSql + StringTable.ReadString(831637);
                    lcSql = lcSql + StringTable.ReadString(831785);
                    lcSql = lcSql + StringTable.ReadString(831929);
                    lcSql = lcSql + StringTable.ReadString(832052);
                    lcSql = lcSql + StringTable.ReadString(832202);
                    lcSql = lcSql + StringTable.ReadString(832344);
                    lcSql = lcSql + StringTable.ReadString(832449);
                    lcSql = lcSql + StringTable.ReadString(832585);
                    lcSql = lcSql + StringTable.ReadString(832712);
                    lcSql = lcSql + StringTable.ReadString(592525);
                    lcSql = lcSql + StringTable.ReadString(832930) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.ReadString(832977);
                    lcSql = lcSql + StringTable.ReadString(833014);
                }

                // Fill on an already open connection leaves it open, which is why it is closed
                // explicitly after the fill.
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Parameters are added only when placeholders were put into the text, that is,
                // with a client list and the zero query shape.
                if (laClients != null && tnBounceContract.Equals(0))
                {
                    // With BindByName on, ODP.NET matches :pcliN by name. Without it, parameters
                    // bind by position, and the repeated placeholders in the text would not line
                    // up with the added parameters.
                    loAdapter.SelectCommand.BindByName = true;
                    for (int lnc = 0; lnc < laClients.Length; lnc++)
                    {
                        // Values are bound as Varchar2 in list order, so pcli0 gets the first
                        // client after quote stripping.
                        loAdapter.SelectCommand.Parameters.Add("pcli" + lnc.ToString(), OracleDbType.Varchar2).Value = laClients[lnc];
                    }
                }
                // Storing the adapter on loLdcommon lets the finally block dispose it even when
                // Fill throws.
                loLdcommon.moDataadapter = loAdapter;
                int lnAdapter = loLdcommon.moDataadapter.Fill(loDt);
                loDt.TableName = "bounce";
                // A success also leaves a message, for example "Total Records Count:42" for 42
                // rows.
                loLdcommon.gcErrormessage = "Total Records Count:" + loDt.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }


                lcSql = null;
                // DefaultView has no sort or filter set here, so ToTable returns a new table with
                // the same rows in the same order.
                return loDt.DefaultView.ToTable();
            }

            catch (Exception ex)
            {
                // Reported as "Line No:0" when no line number can be taken from the stack trace.
                int lnLineNumber = 0;
                // lnLineNumber stays 0 unless the stack trace ends in a "\name.cs:line N" frame, which
                // requires line information to be available.
                if (Regex.IsMatch(ex.StackTrace, @"\\\w+\.cs:line (\d+)$"))
                {
                    // The match must not start at position 0. It is anchored to the end of the
                    // trace, so only the last frame counts.
                    if (Regex.Match(ex.StackTrace, @"\\\w+\.cs:line (\d+)$").Index > 0)
                    {
                        lnLineNumber = Convert.ToInt32(Regex.Match(ex.StackTrace, @"\\\w+\.cs:line (\d+)$").Groups[1].Value);
                    }
                }
                // Produces text like "Error:<message>", a newline, then "Method Name
                // :Outsourcestaticwithnewformat Line No:429". The caller sees this in
                // gcErrormessage alongside the null result.
                loLdcommon.gcErrormessage = "Error:" + ex.Message + Environment.NewLine + "Method Name :" + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line No:" + lnLineNumber.ToString();
                // Logs the firm, the user and whatever SQL had been built before the failure. An
                // empty lcSql means the failure came before assembly began.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                // Closing here is followed by disposal in the finally block, so the connection is
                // unusable after any failure.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                return null;
            }
            finally
            {
                // Runs after every exit, including the early null returns, so loLdcommon never
                // keeps an adapter or connection from this call.
                if (loLdcommon.moDataadapter != null) { loLdcommon.moDataadapter.Dispose(); }
                loLdcommon.moDataadapter = null;
                // Setting gcConn to null means a later call on the same loLdcommon fails unless
                // the caller first assigns and opens a new connection.
                if (loLdcommon.gcConn != null) { loLdcommon.gcConn.Dispose(); }
                loLdcommon.gcConn = null;

            }
        }

        #endregion
    }
}
