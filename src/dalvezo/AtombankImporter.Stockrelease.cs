/*
 * Runs a series of Oracle queries for one client and returns two filled tables in one DataSet, or
 * null when a check query returns rows or an error occurs. Every query uses the open connection
 * the caller supplies in loLdcommon. On every exit path the finally block disposes gcConn and
 * moDataadapter and sets them to null, so each call needs a newly opened connection. All SQL text
 * is built from StringTable resource fragments joined with the firm number, the quote-doubled
 * client code, the date and branch filter strings built from the branch settings in loLdcommon.
 * Rejections and errors leave their reason in gcErrormessage and return null.
 */
using Resources;
namespace dalvezo;

public partial class AtombankImporter : Business.BllDisposable
{
    /// <summary>
    /// Returns release rows as the first table and client master rows as the second. A
    /// tnEntirerefno of 0 limits the release query to the references in tcReferencenumber; any
    /// other value adds no reference condition.
    /// </summary>
    public System.Data.DataSet Stockrelease(System.DateTime tdTransactiondate, string tcClientcode, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, int tnEntirerefno, string tcReferencenumber)
    {
        // lcString holds the SQL being built at each stage. The catch block logs whatever it holds
        // at the time of failure, which is null if the failure happens before the first query
        // starts.
        string lcString = null;
        // A null client code becomes empty, and each single quote is doubled before the code is
        // joined into SQL text. For example, O'Neil is written as O''Neil. The error messages
        // below still show tcClientcode as passed.
        string lcClientcode = (tcClientcode ?? string.Empty).Replace("'", "''");

        try
        {
            // The caller must open the connection, because this method never opens it. This check
            // runs before the platform test, so a closed connection reports message 1 even in a
            // 32-bit process.
            if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1);
                return null;
            }

            // A 32-bit process on a 64-bit OS is refused with message 205, and the connection is
            // closed before any query runs.
            if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess) // 64-bit server 32-bit app
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(205);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }

            #region Branch Condition
            string lcBranchho = "";
            string lcBranchcodes = "";
            // Branch filters are built only when the first character of gcBranchid matches
            // resource 13089 and the whole id differs from resource 13092. Otherwise lcBranchho
            // and lcBranchcodes stay empty and no branch condition is added. An empty gcBranchid
            // makes Substring throw, which leads to the catch block and a null result.
            if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
            {
                if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                {
                    // With gnSubho at 1 the filter comes from the sub branch arrays. With any
                    // other value it compares only against gcBranchcode.
                    if (loLdcommon.gnSubho == 1)
                    {
                        int i = 1;
                        // The sub head office codes are written inline only when there are at most
                        // 75 of them or the login is individual. A longer list is replaced by a
                        // filter built from gcFirmnumber and gcUserid, and in that case no
                        // per-code lcBranchcodes filter is built.
                        if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                        {
                            lcBranchho = StringTable.ReadString(13103);
                            i = 0;
                            // Each entry is wrapped in fragments 1033535 and 375. It is then
                            // followed by separator 13149 when the next entry is non-blank, or by
                            // closing fragment 13158 when the next entry is blank or this entry is
                            // the last one. A blank next entry stops the loop, so {"A","B","",""}
                            // gives opener, A, separator, B, closing. Entry 0 is always written,
                            // even when it is blank. An empty array leaves only the 13103 opener.
                            for (; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                lcBranchho = lcBranchho + StringTable.ReadString(1033535) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);

                                if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                    {
                                        lcBranchho = lcBranchho + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcBranchho = lcBranchho + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    lcBranchho = lcBranchho + StringTable.ReadString(13158);
                                }
                            }

                            // The per-code filter is added only when at least one of the eight
                            // flags is 1. The relationship flag has no branch of its own below.
                            // When it is the only flag set, every entry takes the last branch with
                            // fragment 13474.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                i = 0;
                                lcBranchcodes = lcBranchcodes + StringTable.ReadString(13103);
                                i = 0;
                                // Only one fragment is used per entry, chosen by the first flag
                                // set in this order: family, sub-family, dealer, current dealer,
                                // cross dealer, team leader, introducer, and otherwise 13474. The
                                // same separators and the same stop at a blank next entry apply as
                                // in the head office loop.
                                for (; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {

                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // The cross dealer case reuses the dealer fragment 13233
                                        // and writes the code a second time after fragment 13323.
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            lcBranchcodes = lcBranchcodes + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcBranchcodes = lcBranchcodes + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The filter text here holds gcFirmnumber and gcUserid instead of the
                            // codes themselves, so its length does not grow with the number of sub
                            // branches.
                            lcBranchho = StringTable.ReadString(1033566);
                            lcBranchho = lcBranchho + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                            lcBranchho = lcBranchho + StringTable.ReadString(364768);
                        }
                    }
                    else
                    {
                        // Outside sub head office mode only the single gcBranchcode is placed in
                        // the filter.
                        lcBranchho = StringTable.ReadString(1033738) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                    }
                }
            }
            #endregion

            System.Data.DataTable dtTempAccess = new System.Data.DataTable();


            lcString = string.Empty;
            // The first query is filtered on gcFirmnumber. If it returns no row, the call is
            // refused, the connection is closed and the table is disposed before null is returned.
            lcString += StringTable.ReadString(1078881);
            lcString += StringTable.ReadString(1078978);
            lcString += StringTable.ReadString(1079067) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcString, loLdcommon.gcConn);
            loLdcommon.moDataadapter.Fill(dtTempAccess);

            if (dtTempAccess.Rows.Count == 0)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1079152) + loLdcommon.gcFirmnumber + StringTable.ReadString(1079169);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                dtTempAccess?.Rows?.Clear();
                dtTempAccess?.Dispose();
                return null;
            }

            // Only the first row is read. Convert.ToInt16 throws for a database null or for a
            // value outside -32768 to 32767, which leads to the catch block. The result is placed
            // twice into the client master SQL further down.
            int lnTradecustomizeaccess = System.Convert.ToInt16(dtTempAccess.Rows[0][StringTable.ReadString(1079254)]);


            System.Data.DataTable dtTemp1 = new System.Data.DataTable();


            // Two check queries on firm and client follow. A single row from either one refuses
            // the call.
            lcString = StringTable.ReadString(1079275);
            lcString += StringTable.ReadString(1079372);
            lcString += StringTable.ReadString(1079457) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1079536) + lcClientcode + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1079611);

            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcString, loLdcommon.gcConn);
            loLdcommon.moDataadapter.Fill(dtTemp1);

            if (dtTemp1.Rows.Count != 0)
            {
                // The message suffix 1079729 marks a refusal by the first check. The second check
                // uses 1080217, so the message shows which query refused.
                loLdcommon.gcErrormessage = StringTable.ReadString(1079708) + tcClientcode + StringTable.ReadString(1079729);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                dtTempAccess?.Rows?.Clear();
                dtTempAccess?.Dispose();
                dtTemp1?.Rows?.Clear();
                dtTemp1?.Dispose();
                return null;
            }

            // Clear drops the rows from the first check, so the count below reflects only the
            // second query. The columns from the first fill are kept, and the adapter adds any new
            // ones.
            dtTemp1.Clear();
            lcString = StringTable.ReadString(1079770);
            lcString += StringTable.ReadString(1079867);
            lcString += StringTable.ReadString(1079952) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1080031) + lcClientcode + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1080106);

            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcString, loLdcommon.gcConn);
            loLdcommon.moDataadapter.Fill(dtTemp1);

            if (dtTemp1.Rows.Count != 0)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1079708) + tcClientcode + StringTable.ReadString(1080217);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();


                dtTempAccess?.Rows?.Clear();
                dtTempAccess?.Dispose();
                dtTemp1?.Rows?.Clear();
                dtTemp1?.Dispose();
                return null;
            }

            // The DataSet is built up only after both check queries pass, and it receives its
            // tables at the end.
            System.Data.DataSet loDataset = new System.Data.DataSet();


            System.Data.DataTable dtReleaseTable = new System.Data.DataTable();



            // The release query is assembled from many resource fragments. The firm number, client
            // code, date and branch filters are joined in as text, not bound as parameters.
            lcString = StringTable.ReadString(1080270);
            lcString += StringTable.ReadString(1080295);
            lcString += StringTable.ReadString(1080406);
            lcString += StringTable.ReadString(1080513);
            lcString += StringTable.ReadString(1080616);
            lcString += StringTable.ReadString(1080727);
            lcString += StringTable.ReadString(1080822);
            lcString += StringTable.ReadString(1080913);
            lcString += StringTable.ReadString(1081028);
            lcString += StringTable.ReadString(1081135);
            lcString += StringTable.ReadString(1081238);
            lcString += StringTable.ReadString(1081333);
            lcString += StringTable.ReadString(1081432);
            lcString += StringTable.ReadString(1081523);
            lcString += StringTable.ReadString(1081614);
            lcString += StringTable.ReadString(1081703);
            lcString += StringTable.ReadString(1081784);
            lcString += StringTable.ReadString(1081829);
            lcString += StringTable.ReadString(1081936) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            // The head office filter goes in with each occurrence of fragment 1082002 replaced by
            // fragment 1082015. lcBranchcodes follows it unchanged.
            lcString += StringTable.ReadString(1081995) + lcBranchho.Replace(StringTable.ReadString(1082002), StringTable.ReadString(1082015));

            if (tnEntirerefno == 0)
            {
                // The reference list is passed through EscapeFilterList, then fragment 30982 is
                // replaced by 1082099, and the result is closed with fragment 5720.
                lcString += StringTable.ReadString(1082030) + EscapeFilterList(tcReferencenumber).Replace(StringTable.ReadString(30982), StringTable.ReadString(1082099)) + StringTable.ReadString(5720);
            }

            lcString += lcBranchcodes;
            lcString += StringTable.ReadString(1082162) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            // The date is written as text using the pattern held in resource 435. The second part
            // of the query uses the same pattern for the same date.
            lcString += StringTable.ReadString(1082243) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            lcString += StringTable.ReadString(1082342);
            lcString += StringTable.ReadString(1082429) + lcClientcode + StringTable.ReadString(1082510);
            lcString += StringTable.ReadString(1082519);
            lcString += StringTable.ReadString(1082534);
            lcString += StringTable.ReadString(1082643);
            lcString += StringTable.ReadString(1082748);
            lcString += StringTable.ReadString(1082857);
            lcString += StringTable.ReadString(1082946);
            lcString += StringTable.ReadString(1083059);
            lcString += StringTable.ReadString(1083164);
            lcString += StringTable.ReadString(1083336);
            lcString += StringTable.ReadString(1083427);
            lcString += StringTable.ReadString(1083514);
            lcString += StringTable.ReadString(1083595);
            lcString += StringTable.ReadString(1083722);
            lcString += StringTable.ReadString(1083835);
            lcString += StringTable.ReadString(1083894);
            lcString += StringTable.ReadString(1084017) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1084090);
            lcString += StringTable.ReadString(1084153);
            lcString += StringTable.ReadString(1084283);
            lcString += StringTable.ReadString(1084406);
            lcString += StringTable.ReadString(1084493);
            lcString += StringTable.ReadString(1084637);
            lcString += StringTable.ReadString(1084771);
            lcString += StringTable.ReadString(1084913) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            // The second part of the query repeats the client code and both branch filters, with
            // the same 1082002 replacement on the head office filter.
            lcString += StringTable.ReadString(1084996) + lcClientcode + StringTable.ReadString(375) + lcBranchho.Replace(StringTable.ReadString(1082002), StringTable.ReadString(1082015)) + lcBranchcodes;
            lcString += StringTable.ReadString(1085079) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
            lcString += StringTable.ReadString(1085182);
            lcString += StringTable.ReadString(1085267);
            lcString += StringTable.ReadString(1085350);
            lcString += StringTable.ReadString(1085433);
            lcString += StringTable.ReadString(1085524);
            lcString += StringTable.ReadString(1085611);
            lcString += StringTable.ReadString(1085680);
            lcString += StringTable.ReadString(1085735);
            lcString += StringTable.ReadString(1085756);
            lcString += StringTable.ReadString(942799);
            lcString += StringTable.ReadString(1085908);
            lcString += StringTable.ReadString(1085923);
            lcString += StringTable.ReadString(1086002);
            lcString += StringTable.ReadString(1086073);
            lcString += StringTable.ReadString(1086136);
            lcString += StringTable.ReadString(1086187);
            lcString += StringTable.ReadString(1086252);
            lcString += StringTable.ReadString(1086554);
            lcString += StringTable.ReadString(1086593);
            lcString += StringTable.ReadString(1086662);
            lcString += StringTable.ReadString(1086765);
            lcString += StringTable.ReadString(1086844) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1086907) + lcClientcode + StringTable.ReadString(375);
            lcString += StringTable.ReadString(307838);
            lcString += StringTable.ReadString(1086970);
            lcString += StringTable.ReadString(1087019);
            lcString += StringTable.ReadString(1087094);
            lcString += StringTable.ReadString(1087153);
            lcString += StringTable.ReadString(1087162);
            lcString += StringTable.ReadString(1087271);
            lcString += StringTable.ReadString(1087403);
            lcString += StringTable.ReadString(1087528);
            lcString += StringTable.ReadString(1087609);
            lcString += StringTable.ReadString(1087747);
            lcString += StringTable.ReadString(1087858);
            lcString += StringTable.ReadString(1087965);
            lcString += StringTable.ReadString(1088078);
            lcString += StringTable.ReadString(1088208);
            lcString += StringTable.ReadString(1088333);
            lcString += StringTable.ReadString(1088446);
            lcString += StringTable.ReadString(1088563);
            lcString += StringTable.ReadString(1088668);
            lcString += StringTable.ReadString(1088731);
            lcString += StringTable.ReadString(1088792);
            lcString += StringTable.ReadString(1088815);
            lcString += StringTable.ReadString(1088870);
            lcString += StringTable.ReadString(1088967);
            lcString += StringTable.ReadString(1089060);
            lcString += StringTable.ReadString(1089153);
            lcString += StringTable.ReadString(1089238);
            lcString += StringTable.ReadString(1089339);
            lcString += StringTable.ReadString(1089384);
            lcString += StringTable.ReadString(1089524);
            lcString += StringTable.ReadString(1089575);
            lcString += StringTable.ReadString(1089634);
            lcString += StringTable.ReadString(1089784) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1089861);

            // Each query gets a new adapter assigned to moDataadapter, replacing the previous one.
            // Only the last adapter assigned is disposed in the finally block.
            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcString, loLdcommon.gcConn);
            int lnFillCount = loLdcommon.moDataadapter.Fill(dtReleaseTable);
            // The table name is set after Fill, so the table carries it when it joins the DataSet.
            dtReleaseTable.TableName = StringTable.ReadString(769258);

            #region Branch Condition
            // The branch filters are rebuilt for the client master query under the same rules.
            // However, head office entries use fragment 13116, the long list case starts with
            // 525160 and the single branch case uses 13529, so the strings from the first region
            // are not reused.
            lcBranchho = "";
            lcBranchcodes = "";
            if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
            {
                if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                {
                    if (loLdcommon.gnSubho == 1)
                    {
                        int i = 1;
                        if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                        {
                            lcBranchho = StringTable.ReadString(13103);
                            i = 0;
                            for (; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                lcBranchho = lcBranchho + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);

                                if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                    {
                                        lcBranchho = lcBranchho + StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcBranchho = lcBranchho + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    lcBranchho = lcBranchho + StringTable.ReadString(13158);
                                }
                            }

                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                i = 0;
                                lcBranchcodes = lcBranchcodes + StringTable.ReadString(13103);
                                i = 0;
                                for (; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {

                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            lcBranchcodes = lcBranchcodes + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcBranchcodes = lcBranchcodes + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            lcBranchho = StringTable.ReadString(525160);
                            lcBranchho = lcBranchho + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                            lcBranchho = lcBranchho + StringTable.ReadString(364768);
                        }
                    }
                    else
                    {
                        lcBranchho = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                    }
                }
            }
            #endregion


            System.Data.DataTable dtTempClientMaster = new System.Data.DataTable();





            // The client master query joins in lnTradecustomizeaccess twice. It also adds the
            // rebuilt branch filters without the 1082002 replacement applied in the release query.
            lcString = StringTable.ReadString(1089904);
            lcString += StringTable.ReadString(1089999);
            lcString += StringTable.ReadString(1090104);
            lcString += StringTable.ReadString(1090286);
            lcString += StringTable.ReadString(1090375);
            lcString += StringTable.ReadString(1090488);
            lcString += StringTable.ReadString(1090666);
            lcString += StringTable.ReadString(1090691);
            lcString += StringTable.ReadString(1090853);
            lcString += StringTable.ReadString(1091017);
            lcString += StringTable.ReadString(1091068);
            lcString += StringTable.ReadString(1091280);
            lcString += StringTable.ReadString(1091017);
            lcString += StringTable.ReadString(1091456);
            lcString += StringTable.ReadString(1091487);
            lcString += StringTable.ReadString(1091530);
            lcString += StringTable.ReadString(1091760);
            lcString += StringTable.ReadString(1091817);
            lcString += StringTable.ReadString(1091987);
            lcString += StringTable.ReadString(1092227);
            lcString += StringTable.ReadString(1092587);
            lcString += StringTable.ReadString(1091987);
            lcString += StringTable.ReadString(1092753);
            lcString += StringTable.ReadString(1093093);
            lcString += StringTable.ReadString(1093158);
            lcString += StringTable.ReadString(384313);
            lcString += StringTable.ReadString(1093223);
            lcString += StringTable.ReadString(1093272);
            lcString += StringTable.ReadString(1093323);
            lcString += StringTable.ReadString(1093362);
            lcString += StringTable.ReadString(1093409);
            lcString += StringTable.ReadString(1093524);
            lcString += StringTable.ReadString(1093585);
            lcString += StringTable.ReadString(1093676);
            lcString += StringTable.ReadString(1093816);
            lcString += StringTable.ReadString(1093907);
            lcString += StringTable.ReadString(1094045);
            lcString += StringTable.ReadString(1094179);
            lcString += StringTable.ReadString(1094290);
            lcString += StringTable.ReadString(1094381);
            lcString += StringTable.ReadString(1094519);
            lcString += StringTable.ReadString(1094653);
            lcString += StringTable.ReadString(1094785);
            lcString += StringTable.ReadString(1094848);
            lcString += StringTable.ReadString(1094971);
            lcString += StringTable.ReadString(1095090);
            lcString += StringTable.ReadString(1095145);
            lcString += StringTable.ReadString(1095264);
            lcString += StringTable.ReadString(1095379);
            lcString += StringTable.ReadString(1095573) + lcClientcode + StringTable.ReadString(375);
            lcString += StringTable.ReadString(1095709) + lnTradecustomizeaccess.ToString() + StringTable.ReadString(5646);
            lcString += StringTable.ReadString(1095845) + loLdcommon.gcFirmnumber + StringTable.ReadString(1095975);
            lcString += StringTable.ReadString(1095982);
            lcString += StringTable.ReadString(1096055) + lnTradecustomizeaccess.ToString() + StringTable.ReadString(5646);
            lcString += StringTable.ReadString(1096124);
            lcString += StringTable.ReadString(1096258) + lcClientcode + StringTable.ReadString(375) + lcBranchho + lcBranchcodes;
            lcString += StringTable.ReadString(1096327) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcString, loLdcommon.gcConn);
            int lnFillCount1 = loLdcommon.moDataadapter.Fill(dtTempClientMaster);
            dtTempClientMaster.TableName = StringTable.ReadString(1096396);
            // The message reports the row count of the release table, not of the client master
            // table, and it stays in gcErrormessage on success.
            loLdcommon.gcErrormessage = StringTable.ReadString(12071) + dtReleaseTable.Rows.Count.ToString();

            // The connection is closed here, and the finally block still disposes it and sets
            // gcConn to null.
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                loLdcommon.gcConn.Close();
            // Tables are added in a fixed order, release first and client master second, so
            // callers that index by position depend on this order.
            loDataset.Tables.Add(dtReleaseTable);
            loDataset.Tables.Add(dtTempClientMaster);
            // lcString is cleared only on the success path. Every failure path leaves the last SQL
            // text for the error log.
            lcString = null;
            return loDataset;
        }
        catch (System.Exception loException)
        {
            string lcMethodname = string.Empty;
            // When pattern 12078 matches the stack trace at a position above zero, lcMethodname
            // takes the stack trace text from six characters past the first occurrence of fragment
            // 12089 to its end. Otherwise it stays empty.
            if (System.Text.RegularExpressions.Regex.IsMatch(loException.StackTrace, StringTable.ReadString(12078)))
            {
                if (System.Text.RegularExpressions.Regex.Match(loException.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    lcMethodname = System.Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
            }
            // The message combines the exception text, the current method name from reflection and
            // lcMethodname.
            loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loException.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcMethodname;
            // The SQL built so far is passed as the last argument, so the statement being built at
            // the failure is logged.
            loLdcommon.WriteToErrorLog(StringTable.ReadString(1096421), loException.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcString);
            // The connection is closed before null is returned, and the finally block disposes it
            // afterwards.
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                loLdcommon.gcConn.Close();
            return null;
        }
        finally
        {
            // This block runs on every path, including the early returns. After each call gcConn
            // and moDataadapter are therefore null, and the caller must open a new connection
            // before the next call.
            loLdcommon.moDataadapter?.Dispose();
            loLdcommon.moDataadapter = null;
            loLdcommon.gcConn?.Dispose();
            loLdcommon.gcConn = null;
        }
    }


}
