/*
 * Builds a journal text file with optional GST from rows fetched for one firm and date range. It
 * first checks the connection and process bitness and reads setup parameters. It then assembles an
 * Oracle query from string-table fragments plus firm, branch scope, dates, peak flag and service
 * state, and fills a table. It reads the current highest voucher code for the chosen series, walks
 * the rows in groups by one key column, and writes a posting line per group plus offset lines for
 * the amount and each GST component, numbering each group with the next code. A closing query is
 * run with the last code used, the file path goes out through tcOutputfile and a copy of the rows
 * is returned. Failures set loLdcommon.gcErrormessage and return null, and every exit disposes and
 * clears the shared connection and adapter on loLdcommon.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Business;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace Bradelin
{

    public partial class JournalExporter : BllDisposable
    {
        /// <summary>
        /// Returns null on any failure with the reason in loLdcommon.gcErrormessage; tcOutputfile
        /// is non-null only after the file has been fully written and closed. tnApplygst must be 1
        /// for GST rates to be read from the rows, otherwise every tax amount stays 0.
        /// tnChargeabove is a strict lower bound on a group's total: groups at or below it produce
        /// no lines.
        /// </summary>
        public DataTable MarginInterestcalculation_gst(DateTime tdStartdate, DateTime tdEnddate, ldclasslibrary loLdcommon,int tnDatasessionid,string tcFilepath,string tcSeriescode, string tcSeriestag, string tcExchcode,string tcNarrationline1,string tcNarrationline2,string tcNarrationline3,string tcNarrationline4,string tcSpecialjv,string tcOffsetaccount,
            DateTime tdJournaldate, string tcSpecialbooktypecode,int tnSpecialvallan,int tnAngleselection,out string tcOutputfile,int tnActiveclients, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount, int tnApplygst, double tnChargeabove, string tcServicestate, string tcIncomeIntoffsetaccount, int tnIncludePeak)
        {
            string StrTemp = string.Empty;
            DataTable loReverse;
            DataTable loParamtable;
            DataTable loSeriescode;
            string tcSeriestype;
            string tcHoinclude;
            string tcHofilter;
            int lnMaxcode;
            string tccode;
            string tccodepad;
            StreamWriter loFile= null;
            string file_path;

            string tcDescription;

            double lnSubtotal;
            string lcBranchcode;

            double lnNetamount;
            double cgstamount;
            double sgstamount;
            double igstamount;
            double ugstamount;
            double tncgst;
            double tnsgst;
            double tnigst;
            double tnugst;
            double lnigstcharge;
            int loop;
            DataTable loMain;
            
            try
            {
                // The out parameter is set first so that every early return and the catch leave it
                // assigned.
                tcOutputfile = null;

                // The caller must pass an already open connection; no attempt is made to open it
                // here.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                 // A 32-bit process on a 64-bit system is rejected before any database work.
                 if (Environment.Is64BitOperatingSystem == true  && Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }


                loReverse = new DataTable();
                // getsetupparameters reports success through gcErrormessage, so its first two
                // characters are checked next instead of the returned table.
                loReverse = loLdcommon.getsetupparameters(1,1);
                // A message shorter than two characters makes Substring throw, which is handled by
                // the catch below.
                if (loLdcommon.gcErrormessage.Substring(0,2)!=StringTable.ReadString(502244))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                       
                        loLdcommon.gcConn.Close();
                    }
                    loReverse?.Dispose();
                    return null;
                }

                loParamtable = new DataTable();
                // Reads a date from the first setup row; an empty setup table makes Rows[0] throw
                // into the catch.
                DateTime lddated = Convert.ToDateTime(loReverse.Rows[0][StringTable.ReadString(1394575)]);

                // A blank path falls back to the system temp folder; a given path is only trimmed.
                if (tcFilepath.Trim()=="")
                {
                    tcFilepath = Path.GetTempPath();
                }
                else
                {
                    tcFilepath = tcFilepath.Trim();
                }

                if (loLdcommon.Createdirectory(tcFilepath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                       
                    }
                    return null;
                }

                // Single quotes are doubled because these three values are pasted into SQL text as
                // literals. Note that tcSeriescode itself, unescaped, is still used later for the
                // voucher prefix.
                string lcSeriescode = tcSeriescode?.Replace("'", "''");
                string lcSeriestag = tcSeriestag?.Replace("'", "''");
                string lcServicestate = tcServicestate?.Replace("'", "''");

                tcHoinclude = "";
                tcSeriestype = "";
                tcHofilter = "";
                // The branch scope fragments stay empty unless the branch id starts with a given
                // marker and is not one specific id; then sub-HO users get a list or a user-based
                // clause and others get a single branch clause.
                if(loLdcommon.gcBranchid.Substring(0,1)==StringTable.ReadString(13089))
                {
                    if(loLdcommon.gcBranchid!=StringTable.ReadString(13092))
                    {
                        if(loLdcommon.gnSubho == 1)
                        {
                            int lnCnt = 0;
                            // Up to 75 sub-branches, or an individual login, are listed one by
                            // one; larger lists use a clause built from firm number and user id
                            // instead.
                            if(loLdcommon.gaSubbranchho.Length<= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                tcSeriestype = StringTable.ReadString(13103);
                                tcHoinclude = StringTable.ReadString(13103);

                                // tcSeriestype and tcHoinclude are built in step with the same
                                // entries so both clauses cover identical branches.
                                for(lnCnt =0;lnCnt <= loLdcommon.gaSubbranchho.Length-1;lnCnt++)
                                {
                                    tcSeriestype = tcSeriestype + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lnCnt] + StringTable.ReadString(375);
                                    tcHoinclude = tcHoinclude + StringTable.ReadString(1394598) + loLdcommon.gaSubbranchho[lnCnt] + StringTable.ReadString(375);
                                    // Joins entries with one separator and closes the list with
                                    // another; the list also closes early at the first blank entry
                                    // that follows, so trailing blank slots are ignored. Example:
                                    // entries A, B, "" give A sep B close, and the loop stops.
                                    if(lnCnt + 1 <= loLdcommon.gaSubbranchho.Length-1)
                                    {
                                        if(loLdcommon.gaSubbranchho[lnCnt + 1].Trim() != String.Empty)
                                        {
                                            tcSeriestype = tcSeriestype + StringTable.ReadString(13149);
                                            tcHoinclude = tcHoinclude + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            tcSeriestype = tcSeriestype + StringTable.ReadString(13158);
                                            tcHoinclude = tcHoinclude + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        tcSeriestype = tcSeriestype + StringTable.ReadString(13158);
                                        tcHoinclude = tcHoinclude + StringTable.ReadString(13158);
                                    }
                                }

                                // tcHofilter is built only when at least one of these filter flags
                                // is set.
                                if(loLdcommon.gnFamilyfilter  == 1 || loLdcommon.gnSubFamilyfilter  == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    lnCnt =0;
                                    tcHofilter += StringTable.ReadString(13103);
                                    // Within each entry the flags are tested in a fixed priority
                                    // order, so only the first set flag decides the clause; the
                                    // current-dealer and cross-dealer checks come before the team
                                    // leader and introducer checks, whatever their order in the
                                    // outer condition.
                                    for(lnCnt =0;lnCnt <= loLdcommon.gaSubbranchcode.Length-1;lnCnt++)
                                    {
                                        if(loLdcommon.gnFamilyfilter == 1)
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if(loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if(loLdcommon.gnDealerfilter == 1)
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if(loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if(loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer form places the same sub-branch
                                            // code twice, once in each of two clauses joined by
                                            // another fragment.
                                            tcHofilter = tcHofilter + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if(loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if(loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }

                                        if(lnCnt + 1 <= loLdcommon.gaSubbranchcode.Length-1)
                                        {
                                            if(loLdcommon.gaSubbranchcode[lnCnt + 1].Trim() != String.Empty)
                                            {
                                                tcHofilter = tcHofilter + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                tcHofilter = tcHofilter + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            tcHofilter = tcHofilter + StringTable.ReadString(13158);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Large sub-branch lists are scoped by firm number and user id
                                // rather than by listing codes.
                                tcSeriestype = StringTable.ReadString(525160);
                                tcSeriestype = tcSeriestype + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                                tcSeriestype += StringTable.ReadString(364768);
                                tcHoinclude = StringTable.ReadString(1394643);
                                tcHoinclude = tcHoinclude + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
                                tcHoinclude += StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            // A non-sub-HO user is limited to their own branch code.
                            tcSeriestype = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            tcHoinclude = StringTable.ReadString(1394825) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }

                // The same date format string is used for every date literal in the query and for
                // the journal date in each output line.
                string lcDateformat = StringTable.ReadString(435);

                StrTemp = string.Empty;
                // ReadStrings concatenates fixed fragments in order; only the values spliced in
                // between vary per call.
                StrTemp += ReadStrings(2127033, 2127078, 2127193, 13730);
                // tnIncludePeak is inserted as its integer text, so any value, not just 0 or 1,
                // reaches the query.
                StrTemp = StrTemp + StringTable.ReadString(2127300) + tnIncludePeak.ToString() + StringTable.ReadString(2127355);
                StrTemp += ReadStrings(2127374, 2127501, 2127622, 2127737, 2127788, 2127932, 2128072, 2128206, 2128329, 2128396);
                StrTemp = StrTemp + StringTable.ReadString(2128485) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                StrTemp = StrTemp + StringTable.ReadString(2128586) + tdStartdate.ToString(lcDateformat) + StringTable.ReadString(65816);
                StrTemp = StrTemp + StringTable.ReadString(2128701) + tdEnddate.ToString(lcDateformat) + StringTable.ReadString(65816);
                StrTemp += ReadStrings(2128816, 24398, 2023685, 2023728, 2023874, 2128968, 353253);

                // Without a service state, four fixed rate expressions are used. With one, each of
                // the four expressions compares against lcServicestate twice, so the GST split
                // depends on that state.
                if (string.IsNullOrEmpty(tcServicestate))
                {
                    StrTemp += ReadStrings(2023969, 1413121, 1413325, 1413467, 581353, 1413121, 1413584, 1413728, 581680, 449939, 351347, 449939, 1413843);
                    StrTemp += ReadStrings(2023969, 1413121, 1413325, 1413728, 581680, 581867, 1413121, 1413584, 1413728, 581680, 449939, 351347, 449939, 1413920);
                    StrTemp += ReadStrings(2023969, 1413121, 1413325, 1413467, 449939, 1413121, 1413584, 1413467, 583301, 351347, 449939, 1413997);
                    StrTemp += ReadStrings(2023969, 1413121, 1414074, 1414214, 582173, 1414327, 1413121, 1413584, 1413728, 581680, 449939, 351347, 449939, 1414432);
                }
                else
                {
                    StrTemp += ReadStrings(2024012, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582683);
                    StrTemp += ReadStrings(581353, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                    StrTemp += ReadStrings(975374, 954612, 391553, 954612, 1414542);

                    StrTemp += ReadStrings(2024012, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582912);
                    StrTemp += ReadStrings(975374, 975590, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                    StrTemp += ReadStrings(975374, 954612, 391553, 954612, 1414617);

                    StrTemp += ReadStrings(2024012, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975088) + lcServicestate + StringTable.ReadString(582683);
                    StrTemp += ReadStrings(954612, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582683);
                    StrTemp += ReadStrings(975782, 391553, 954612, 1414692);

                    StrTemp += ReadStrings(2024012, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975974) + lcServicestate + StringTable.ReadString(582912);
                    StrTemp += ReadStrings(976114, 976241, 974886);
                    StrTemp = StrTemp + StringTable.ReadString(975230) + lcServicestate + StringTable.ReadString(582912);
                    StrTemp += ReadStrings(975374, 954612, 391553, 954612, 1414767);
                }

                StrTemp += ReadStrings(2024053, 2024104, 2024185, 2024300, 2024750, 2024823, 2024934, 2025037, 2025167, 2025307, 2129073, 2129146, 2129267, 2025439, 2025554, 587625);
                // tcSeriestype is appended directly after the firm clause, so when it is empty the
                // query has no branch restriction here.
                StrTemp = StrTemp + StringTable.ReadString(1220101) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) + tcSeriestype;
                StrTemp += ReadStrings(2129380, 1282439, 2025885, 2129467, 2129520, 2129619, 2129712, 2129850, 2129998);
                StrTemp = StrTemp + StringTable.ReadString(2130067) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                StrTemp = StrTemp + StringTable.ReadString(2130160) + tdStartdate.ToString(lcDateformat) + StringTable.ReadString(65816);
                StrTemp = StrTemp + StringTable.ReadString(2130269) + tdEnddate.ToString(lcDateformat) + StringTable.ReadString(65816);
                StrTemp += ReadStrings(2130378, 1404907, 2130534, 2130589, 1422596, 2014207, 2014304, 367913, 1424130, 2014391, 326746, 172944, 2014506);
                StrTemp = StrTemp + StringTable.ReadString(1844335) + tdStartdate.ToString(lcDateformat) + StringTable.ReadString(1425194);
                StrTemp += StringTable.ReadString(1844398);
                StrTemp = StrTemp + StringTable.ReadString(1425348) + tdEnddate.ToString(lcDateformat) + StringTable.ReadString(1401756);
                StrTemp = StrTemp + StringTable.ReadString(1425437) + tdStartdate.ToString(lcDateformat) + StringTable.ReadString(1425508);
                StrTemp += ReadStrings(2014589, 2014706, 2014819, 2014926, 2015043, 2015158, 2130700, 2130791, 2130943, 2131040, 2131176, 2131318);
                StrTemp = StrTemp + StringTable.ReadString(2131450) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // tcHoinclude follows the financial year clause in the same way; an empty string
                // leaves that part unrestricted.
                StrTemp = StrTemp + StringTable.ReadString(2131535) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + tcHoinclude;
                StrTemp = StrTemp + StringTable.ReadString(2131626) + tdEnddate.ToString(lcDateformat) + StringTable.ReadString(65816);
                StrTemp += ReadStrings(334962, 2131725, 2015425, 1906784, 2131806, 2015591, 2131843, 2131908, 2131975, 2132036, 2132087, 2132202, 2132319, 2132449, 2132554);
                StrTemp += ReadStrings(2027316, 2027439, 2027562, 2027685, 1431068, 2132659, 2132847, 2132999, 2133114, 2133235, 2133328, 2133508, 2133631);
                StrTemp += ReadStrings(2132847, 2132999, 2133114, 2133722, 2133938, 2134098, 2134230, 2134349, 2134535, 2134662, 2134800, 2134883, 2135075);
                StrTemp += ReadStrings(2135215, 2135369, 2135460, 2121096, 2135511, 2135645, 2135770, 2135851, 2135995, 2136133);
                StrTemp = StrTemp + StringTable.ReadString(2136198) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                StrTemp += ReadStrings(2136275, 2136392);
                StrTemp = StrTemp + StringTable.ReadString(2136467) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                StrTemp += ReadStrings(2136554, 2136681, 2136752, 11845, 2136879);

                // The adapter is stored on loLdcommon, and the finally block disposes and clears
                // it.
                loLdcommon.moDataadapter = new OracleDataAdapter(StrTemp, loLdcommon.gcConn);
                int rows = loLdcommon.moDataadapter.Fill(loParamtable);


                // No rows means nothing to post: the method returns before any file is created or
                // any voucher code is read.
                if (loParamtable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487192);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close(); 
                    }
                    loReverse?.Dispose();
                    loParamtable?.Dispose();
                    loReverse = null;
                    loParamtable = null;
                    return null;
                }
                loParamtable.TableName = StringTable.ReadString(1434680);
                loSeriescode = new DataTable();


                // Looks up the current highest voucher code for this firm, financial year, series
                // code and tag.
                StrTemp = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                StrTemp = StrTemp + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + lcSeriescode + StringTable.ReadString(487441) + lcSeriestag + StringTable.ReadString(487448);

                loLdcommon.moDataadapter = new OracleDataAdapter(StrTemp, loLdcommon.gcConn);
                  rows = loLdcommon.moDataadapter.Fill(loSeriescode);
                if (loSeriescode.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                       
                    }
                    loSeriescode?.Dispose();
                    loReverse?.Dispose();
                    loParamtable?.Dispose();
                    loReverse = null;
                    loSeriescode = null;
                    loParamtable = null;
                    return null;
                }

                // The first row's value must convert to Int32, otherwise Convert throws into the
                // catch.
                lnMaxcode = Convert.ToInt32(loSeriescode.Rows[0][StringTable.ReadString(487596)]);
                tccode = lnMaxcode.ToString().Trim();
                // Voucher key = prefix + series code padded right to 5 + code padded left to 7
                // with zeros. Example: series AB and code 42 give prefix + "AB   0000042". This
                // first value is replaced before any line is written, because the first row always
                // starts a new group.
                tccodepad = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + tccode.PadLeft(7, '0');

                
                //==Writing Transaction Text FIle ==========
                loFile = null;
                // The name comes from the folder, a fixed part and the current time in a fixed
                // format; two runs in the same formatted instant get the same path, and the
                // StreamWriter overwrites it.
                file_path = tcFilepath + StringTable.ReadString(1434722) + DateTime.Now.ToString(StringTable.ReadString(487323)) + StringTable.ReadString(487352);
                loFile = new StreamWriter(file_path);


                // Group accumulators: lnNetamount and lnSubtotal both add the same column, and the
                // four tax amounts are reset at each group start.
                tcDescription = string.Empty;
                lcBranchcode = string.Empty;
                lnSubtotal = 0;
                lnNetamount = 0;
                lnigstcharge = 0;

                cgstamount = 0;
                sgstamount = 0;
                igstamount = 0;
                ugstamount = 0;

                tncgst = 0;
                tnsgst = 0;
                tnigst = 0;
                tnugst = 0;

                // The local function captures tccodepad, tcDescription and loop as variables, so
                // it uses their values at call time. It reads Rows[loop - 1], which at a group
                // change is the last row of the group just closed, and after the loop ends is the
                // last row. It is never called while loop is 0, because the first group has no
                // total yet.
                string JournalLine(string tcAccount, double tnValue, int tnAmountSeparator)
                {
                    string lcSeparator = StringTable.ReadString(487651);
                    // tnAmountSeparator picks the string-table entry placed after the amount: the
                    // posting line passes one id and the offset lines another. tnAngleselection
                    // equal to 2 picks one trailing value, any other value the alternative.
                    return tccodepad + lcSeparator + tdJournaldate.ToString(StringTable.ReadString(435)) + lcSeparator + tcExchcode + lcSeparator + tnSpecialvallan.ToString() + lcSeparator + tcSpecialbooktypecode + lcSeparator + tcDescription + lcSeparator + tcSpecialjv + lcSeparator + tcAccount + lcSeparator + tnValue.ToString() + StringTable.ReadString(tnAmountSeparator) + tcNarrationline1 + lcSeparator + tcNarrationline2 + lcSeparator + tcNarrationline3 + lcSeparator + tcNarrationline4 + StringTable.ReadString(1437054) + Convert.ToString(loParamtable.Rows[loop - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) + (tnAngleselection == 2 ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) + StringTable.ReadString(1437072);
                }

                // Rows are grouped by adjacency only; if a key comes back after other keys it
                // starts a new group and a new voucher.
                for (loop = 0; loop <= loParamtable.Rows.Count - 1; loop++)
                {

                    // The empty check makes the first row always start a group. Any row whose key
                    // is empty also starts its own group.
                    if (lcBranchcode != Convert.ToString(loParamtable.Rows[loop][StringTable.ReadString(12925)]) || string.IsNullOrEmpty(lcBranchcode))
                    {

                        // The previous group is written only when its total is non-zero and
                        // strictly above tnChargeabove. Example: with a threshold of 500, totals
                        // of 500 or of -20 write nothing. Its voucher code was still used, so the
                        // numbers in the file can skip.
                        if (lnNetamount != 0 && lnNetamount > tnChargeabove)
                        {
                            // Each rate is a percent applied to the group total and rounded to 2
                            // decimals. Example: total 1000 at 9 and 9 gives cgst 90 and sgst 90.
                            cgstamount = cgstamount + Math.Round(lnNetamount * tncgst / 100, 2);
                            sgstamount = sgstamount + Math.Round(lnNetamount * tnsgst / 100, 2);
                            igstamount = igstamount + Math.Round(lnNetamount * tnigst / 100, 2);
                            ugstamount = ugstamount + Math.Round(lnNetamount * tnugst / 100, 2);
                            // The tax amounts were reset to 0 at the group start, so lnigstcharge
                            // is just their sum. The posting line then carries total plus tax, for
                            // example 1000 + 180 = 1180, and the offset lines that follow (1000,
                            // 90, 90) add up to the same figure.
                            lnigstcharge = lnigstcharge + cgstamount + sgstamount + igstamount + ugstamount;
                            //== Writing Transaction Rows in Text File=========
                            loFile.WriteLine(JournalLine(lcBranchcode, lnNetamount + lnigstcharge, 487790));

                            // Offset lines are written only for non-zero amounts, so a rate of 0
                            // produces no line for that component.
                            if (lnSubtotal != 0)
                            {
                                loFile.WriteLine(JournalLine(tcOffsetaccount, lnSubtotal, 487710));
                            }
                            if (cgstamount != 0)
                            {
                                loFile.WriteLine(JournalLine(tcCgstoffsetaccount, cgstamount, 487710));
                            }
                            if (sgstamount != 0)
                            {
                                loFile.WriteLine(JournalLine(tcSgstoffsetaccount, sgstamount, 487710));
                            }
                            if (igstamount != 0)
                            {
                                loFile.WriteLine(JournalLine(tcIgstoffsetaccount, igstamount, 487710));
                            }
                            if (ugstamount != 0)
                            {
                                loFile.WriteLine(JournalLine(tcUgstoffsetaccount, ugstamount, 487710));
                            }
                        }

                        // Reset runs after the writes above, so JournalLine still saw the closed
                        // group's description and code.
                        lnSubtotal = 0;
                        // Each new group takes the next code, so the first group gets the stored
                        // highest code plus one.
                        lnMaxcode++;
                        tccode = lnMaxcode.ToString().Trim();
                        tccodepad = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + tccode.PadLeft(7, '0');
                        tcDescription = Convert.ToString(loParamtable.Rows[loop][StringTable.ReadString(487654)]);
                        lnNetamount = 0;
                        lnigstcharge = 0;
                        cgstamount = 0;
                        sgstamount = 0;
                        igstamount = 0;
                        ugstamount = 0;
                        // When tnApplygst is not 1 the rates keep their initial 0 for every group.
                        if (tnApplygst == 1)
                        {
                            tncgst = Convert.ToDouble(loParamtable.Rows[loop][StringTable.ReadString(587963)]);
                            tnsgst = Convert.ToDouble(loParamtable.Rows[loop][StringTable.ReadString(587988)]);
                            tnigst = Convert.ToDouble(loParamtable.Rows[loop][StringTable.ReadString(588013)]);
                            tnugst = Convert.ToDouble(loParamtable.Rows[loop][StringTable.ReadString(588038)]);
                        }

                        lcBranchcode = Convert.ToString(loParamtable.Rows[loop][StringTable.ReadString(12925)]);
                    }
                    // Key and description are taken from each row, so a group's lines carry the
                    // description of its last row.
                    lcBranchcode = Convert.ToString(loParamtable.Rows[loop][StringTable.ReadString(12925)]);
                    tcDescription = Convert.ToString(loParamtable.Rows[loop][StringTable.ReadString(487654)]);
                    lnNetamount = lnNetamount + Convert.ToDouble(loParamtable.Rows[loop][StringTable.ReadString(2136952)]);
                    lnSubtotal = lnSubtotal + Convert.ToDouble(loParamtable.Rows[loop][StringTable.ReadString(2136952)]);
                }

                // The last group is never closed by a key change inside the loop, so it is written
                // here under the same threshold.
                if (lnNetamount != 0 && lnNetamount > tnChargeabove)
                {
                    cgstamount = cgstamount + Math.Round(lnNetamount * tncgst / 100, 2);
                    sgstamount = sgstamount + Math.Round(lnNetamount * tnsgst / 100, 2);
                    igstamount = igstamount + Math.Round(lnNetamount * tnigst / 100, 2);
                    ugstamount = ugstamount + Math.Round(lnNetamount * tnugst / 100, 2);
                    lnigstcharge = lnigstcharge + cgstamount + sgstamount + igstamount + ugstamount;
                    loFile.WriteLine(JournalLine(lcBranchcode, lnNetamount + lnigstcharge, 487790));
                }

                // Here the offset line also checks the threshold itself. It adds nothing new,
                // because lnSubtotal equals lnNetamount and both are compared against the same
                // tnChargeabove.
                if (lnSubtotal != 0 && lnSubtotal > tnChargeabove)
                {
                    loFile.WriteLine(JournalLine(tcOffsetaccount, lnSubtotal, 487710));
                }
                //== Writing Transaction Rows in Text File=========
                if (cgstamount != 0)
                {
                    // These tax amounts are non-zero only if the final group passed the threshold
                    // above, since they were reset at its start.
                    loFile.WriteLine(JournalLine(tcCgstoffsetaccount, cgstamount, 487710));
                }
                if (sgstamount != 0)
                {
                    loFile.WriteLine(JournalLine(tcSgstoffsetaccount, sgstamount, 487710));
                }
                if (igstamount != 0)
                {
                    loFile.WriteLine(JournalLine(tcIgstoffsetaccount, igstamount, 487710));
                }
                if (ugstamount != 0)
                {
                    loFile.WriteLine(JournalLine(tcUgstoffsetaccount, ugstamount, 487710));
                }

                // The table is cleared and reused for the closing query.
                loSeriescode.Clear();

                // The closing query includes lnMaxcode, the last code given out, along with the
                // same firm, year, series code and tag.
                StrTemp = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                StrTemp = StrTemp + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + lcSeriescode + StringTable.ReadString(487441) + lcSeriestag + StringTable.ReadString(487436) + lnMaxcode.ToString() + StringTable.ReadString(1437464);


                loLdcommon.moDataadapter = new OracleDataAdapter(StrTemp, loLdcommon.gcConn);
                int row = loLdcommon.moDataadapter.Fill(loSeriescode);

                // An empty result aborts with the series error. The return goes through the
                // finally block, but tcOutputfile stays null.
                if (loSeriescode.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        
                        loLdcommon.gcConn.Close();
                       
                    }
                    loParamtable?.Dispose();
                    loParamtable = null;
                    return null;                    
                }

                // Closing flushes all buffered lines before the path is published through
                // tcOutputfile.
                if (loFile != null)
                {
                    loFile.Close();
                }
               
                tcOutputfile = file_path;
                loFile?.Dispose();
                loFile = null;



                // The connection is closed here and then disposed in finally, so loLdcommon.gcConn
                // is null after every call.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {

                    
                        loLdcommon.gcConn.Close();
                    
                }

                loSeriescode?.Rows?.Clear();
                loSeriescode?.Dispose();

                loReverse?.Rows?.Clear();
                loReverse?.Dispose();


                // On success gcErrormessage carries a fixed prefix followed by the number of
                // fetched rows, not an error.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loParamtable.Rows.Count.ToString();
                

                // DefaultView.ToTable returns a new table with the view's rows, leaving
                // loParamtable separate from the returned object.
                loMain = loParamtable.DefaultView.ToTable();
                return loMain;
            }
            catch (System.Exception caught)
            {

                string StackTrace = string.Empty;
                // The trimmed stack text is kept only when the pattern matches past the start of
                // the trace; otherwise it stays empty.
                if (Regex.IsMatch(caught.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(caught.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {

                        // The text is cut 6 characters after the first occurrence of another
                        // marker. If that marker is missing, IndexOf returns -1 and the cut starts
                        // at index 5.
                        StackTrace = Convert.ToString(caught.StackTrace.Substring(caught.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));

                    }

                }

                // The stored message joins the exception message, the current method name and the
                // trimmed stack text.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + caught.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + StackTrace;
                // StrTemp holds whichever query was built last before the failure, so the log
                // shows the SQL in progress.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, caught.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), StrTemp);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                    


                }
                
                // Any exception leaves no output path and a null result.
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // Runs on every exit path, including early returns, so the adapter never outlives
                // the call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // The shared connection is disposed and set to null even on success, so the caller
                // must give loLdcommon a new open connection before the next call.
                loLdcommon.gcConn.Dispose();

                loLdcommon.gcConn = null;

            }
        }

        /// <summary>
        /// Joins string-table entries in the order given; with no ids it returns an empty string.
        /// </summary>
        private static string ReadStrings(params int[] tnIds)
        {
            string lcText = string.Empty;
            // Each id is read once per call, so an id listed twice contributes its text twice.
            foreach (int lnId in tnIds)
            {
                lcText += StringTable.ReadString(lnId);
            }
            return lcText;
        }

    }
}
