/*
 * Builds one large Oracle SQL query from numbered text pieces read through StringTable.ReadString,
 * adds filter clauses built from the method arguments and from the shared loLdcommon object, runs
 * it with an OracleDataAdapter and returns the filled DataTable. Portfoliodetails first requires
 * an open connection and a 64-bit process on a 64-bit system. It then runs a short preliminary
 * query keyed by the firm number and stops if that query returns no rows. Only after that does it
 * assemble the main query in two parts, each with its own column prefix. ReadQueryParts joins text
 * pieces in the order given, and EscapeSqlValue prepares values placed inside quoted literals.
 * Failures set loLdcommon.gcErrormessage and return null, and every path past the opening
 * connection check closes gcConn before returning.
 */
using Business;
using Oracle.ManagedDataAccess.Client;
using Resources;
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace quavalor
{
    public partial class dalderia : BllDisposable
    {
        /// <summary>
        /// Returns the query result, or null after setting loLdcommon.gcErrormessage. The caller
        /// owns opening loLdcommon.gcConn, and this method closes it on most exits, so each call
        /// needs a freshly opened connection. The result table is filled from the single main
        /// query, and the preliminary query only decides whether to go on.
        /// </summary>
        public DataTable Portfoliodetails(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, int tnIgnoreexchange, string tchavingfilter, string tcTransactiontype, bool tlIgnorebroughtforward, string tcClientfilter, int tnIgnoreExtra, int tnMarkethistory, DateTime tdMarketdate, string tcFirmfilter, Ldcommon.ldclasslibrary loLdcommon, string tcProductfilter, string tcScripfilter, LdAddon.ldclasslibrary loLdAddon, bool tlBrowsedata)
        {
            // Declared outside the try so the catch block can log whatever query text had been
            // built when an exception was thrown.
            string lcSqlcommand = string.Empty;
            try
            {
                // The method never opens the connection itself; if it is not already open it
                // reports message 1 and returns null, with nothing to close.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // On a 64-bit system a 32-bit process is rejected and the connection is closed. On
                // a 32-bit system this check is skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The preliminary query is four fixed pieces followed by the firm number inside a
                // quoted literal. Only its row count is used afterwards.
                DataTable loDt = new DataTable();
                lcSqlcommand = ReadQueryParts(363777, 363878, 363989, 364114);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(364193) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDt);

                // With zero rows the main query is never built. The caller sees null and the
                // message text, and the connection is already closed.
                if (loDt.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(364276);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Chooses between two alternative sets of query pieces at six later points in the
                // assembly, so all of them switch together on one comparison.
                bool llGlobalonmarket = (loLdcommon.gcGlobalonMarket == StringTable.ReadString(364367));

                // Reset so the main query does not start with the preliminary query's text.
                lcSqlcommand = string.Empty;
                // Branch restriction clauses: lcShowbro goes into the first part of the query and
                // lcShowbro1 into the second. Both stay empty when gcBranchid is null or fails the
                // test below, which means no branch restriction is applied.
                string lcShowbro = "";
                string lcShowbro1 = "";
                if (loLdcommon.gcBranchid != null)
                {
                    // Applies only when the first character of gcBranchid matches one table text
                    // and the whole value differs from another table text.
                    if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089) && loLdcommon.gcBranchid != StringTable.ReadString(13092))
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnIndex = 0;
                            // Up to 75 sub-branches, or an individual login, produce an inline
                            // list of the codes. Longer lists are replaced by a subquery keyed by
                            // the firm number and user id.
                            if (loLdcommon.gaSubbranchho.Length <= 75 | loLdcommon.gnIndividuallogin == 1)
                            {
                                lcShowbro = StringTable.ReadString(13103);
                                lcShowbro1 = StringTable.ReadString(13103);
                                // Each code is escaped and appended to both clauses. A separator
                                // follows it when the next entry is non-blank. Closing text
                                // follows when the next entry is blank or when this is the last
                                // entry. For example, with entries A, B and a blank third entry,
                                // the loop appends A, a separator, B and the closing text, then
                                // breaks, so entries after the first blank one are dropped.
                                for (lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchho.Length - 1; lnIndex++)
                                {
                                    lcShowbro = lcShowbro + StringTable.ReadString(364370) + EscapeSqlValue(loLdcommon.gaSubbranchho[lnIndex]) + StringTable.ReadString(375);
                                    lcShowbro1 = lcShowbro1 + StringTable.ReadString(364401) + EscapeSqlValue(loLdcommon.gaSubbranchho[lnIndex]) + StringTable.ReadString(375);
                                    if (lnIndex + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != string.Empty)
                                        {
                                            lcShowbro = lcShowbro + StringTable.ReadString(13149);
                                            lcShowbro1 = lcShowbro1 + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcShowbro = lcShowbro + StringTable.ReadString(13158);
                                            lcShowbro1 = lcShowbro1 + StringTable.ReadString(13158);
                                            // Stops at the first blank entry after closing the
                                            // clause, so nothing further is appended after the
                                            // closing text.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcShowbro = lcShowbro + StringTable.ReadString(13158);
                                        lcShowbro1 = lcShowbro1 + StringTable.ReadString(13158);
                                    }
                                }
                            }
                            else
                            {
                                // Subquery form: both clauses share the firm number and user id
                                // conditions and differ only in their leading text.
                                lcShowbro = StringTable.ReadString(364462);
                                lcShowbro = lcShowbro + StringTable.ReadString(364634) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(364707) + EscapeSqlValue(loLdcommon.gcUserid) + StringTable.ReadString(375);
                                lcShowbro = lcShowbro + StringTable.ReadString(364768);
                                lcShowbro1 = StringTable.ReadString(364853);
                                lcShowbro1 = lcShowbro1 + StringTable.ReadString(364634) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(364707) + EscapeSqlValue(loLdcommon.gcUserid) + StringTable.ReadString(375);
                                lcShowbro1 = lcShowbro1 + StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            // Without the sub-branch flag, both clauses compare against the single
                            // branch code from gcBranchid's session data.
                            lcShowbro = StringTable.ReadString(365055) + EscapeSqlValue(loLdcommon.gcBranchcode) + StringTable.ReadString(375);
                            lcShowbro1 = StringTable.ReadString(365094) + EscapeSqlValue(loLdcommon.gcBranchcode) + StringTable.ReadString(375);
                        }
                    }
                }

                DataTable loResult = new DataTable();
                // Both variables hold the same table text. They are spliced at two different
                // positions, one in each part of the query.
                string lcTransno = StringTable.ReadString(620767);
                string lcTransdate = StringTable.ReadString(620767);
                // Every column filter below is built twice, once with lcColumnprefix for the first
                // part and once with lcColumnprefix1 for the second part. The paired variables
                // must therefore stay in step when either part changes.
                string lcColumnprefix = StringTable.ReadString(365163);
                string lcColumnprefix1 = StringTable.ReadString(365174);
                string lcWhere1 = string.Empty;
                string lcTransdatefilter = string.Empty;

                // The same client filter is split two ways: mode 1 feeds the first part's
                // condition and mode 20 feeds the second part's condition. Both stay empty when no
                // client filter is given.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcWhere1 = loLdcommon.Inputstringsplitter(tcClientfilter, 1);
                    lcTransdatefilter = loLdcommon.Inputstringsplitter(tcClientfilter, 20);
                }

                // Inserted as a quoted literal when the first part's conditions are assembled
                // further down.
                string lcFilterkey = StringTable.ReadString(365215);

                // Applies only when tnEntireexchange is 0. The escaped exchange list has each
                // separator replaced by text that repeats the prefix and column text. A list of
                // two codes therefore yields the column text twice, once per code, inside one
                // opening and one closing text.
                string lcShowship = tnEntireexchange == 0 ? StringTable.ReadString(13103) + lcColumnprefix + StringTable.ReadString(365220) + EscapeSqlValue(tcExchangecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcColumnprefix + StringTable.ReadString(365220)) + StringTable.ReadString(31026) : "";

                string lcShowship1 = tnEntireexchange == 0 ? StringTable.ReadString(13103) + lcColumnprefix1 + StringTable.ReadString(365220) + EscapeSqlValue(tcExchangecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcColumnprefix1 + StringTable.ReadString(365220)) + StringTable.ReadString(31026) : "";

                // Book type restriction needs both tnEntireexchange and tnEntirebooktype to be 0.
                // It is expanded the same way as the exchange list, with lcShowbro2 for the first
                // part and lcShowship2 for the second.
                string lcShowbro2 = tnEntireexchange == 0 && tnEntirebooktype == 0 ? StringTable.ReadString(13103) + lcColumnprefix + StringTable.ReadString(365243) + EscapeSqlValue(tcBooktypecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcColumnprefix + StringTable.ReadString(365243)) + StringTable.ReadString(31026) : "";

                string lcShowship2 = tnEntireexchange == 0 && tnEntirebooktype == 0 ? StringTable.ReadString(13103) + lcColumnprefix1 + StringTable.ReadString(365243) + EscapeSqlValue(tcBooktypecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcColumnprefix1 + StringTable.ReadString(365243)) + StringTable.ReadString(31026) : "";

                string lcShowdays = "";
                string lcShowdays1 = "";
                // A settlement filter is added only for a specific exchange and when both bounds
                // are non-zero. Equal bounds give one comparison: 5 and 5 produce a single
                // condition on 5. Different bounds give two conditions: 5 and 8 produce one
                // condition on 5 and one on 8, in argument order, and their order is not checked.
                if (tnEntireexchange == 0 && tnStartsettlement != 0 && tnEndSettlement != 0)
                {
                    if (tnStartsettlement == tnEndSettlement)
                    {
                        lcShowdays = StringTable.ReadString(365262) + lcColumnprefix + StringTable.ReadString(365273) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                        lcShowdays1 = StringTable.ReadString(365262) + lcColumnprefix1 + StringTable.ReadString(365273) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                    }
                    else
                    {
                        lcShowdays = StringTable.ReadString(365262) + lcColumnprefix + StringTable.ReadString(365290) + tnStartsettlement.ToString() + StringTable.ReadString(365262) + lcColumnprefix + StringTable.ReadString(365309) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                        lcShowdays1 = StringTable.ReadString(365262) + lcColumnprefix1 + StringTable.ReadString(365290) + tnStartsettlement.ToString() + StringTable.ReadString(365262) + lcColumnprefix1 + StringTable.ReadString(365309) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                    }
                }

                // When tnIgnorefirmnumber is 0, the filter matches the session firm number alone.
                // Any other value matches the firms in tcFirmfilter, expanded like the exchange
                // list.
                string lcShowbro3 = tnIgnorefirmnumber == 0 ? StringTable.ReadString(365262) + lcColumnprefix + StringTable.ReadString(365328) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(39421) : StringTable.ReadString(13103) + lcColumnprefix + StringTable.ReadString(365328) + EscapeSqlValue(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcColumnprefix + StringTable.ReadString(365328)) + StringTable.ReadString(31026);

                string lcShowbro4 = tnIgnorefirmnumber == 0 ? StringTable.ReadString(365262) + lcColumnprefix1 + StringTable.ReadString(365328) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(39421) : StringTable.ReadString(13103) + lcColumnprefix1 + StringTable.ReadString(365328) + EscapeSqlValue(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcColumnprefix1 + StringTable.ReadString(365328)) + StringTable.ReadString(31026);

                string lcShowdays2 = "";
                string lcShowdays3 = "";
                // The == check compares full DateTime values including the time of day. Two dates
                // on the same day with different times therefore take the range branch. Both
                // branches format the dates with the same table format text.
                if (tdStartdate == tdEnddate)
                {
                    lcShowdays2 = StringTable.ReadString(365262) + lcColumnprefix + StringTable.ReadString(365355) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                    lcShowdays3 = StringTable.ReadString(365262) + lcColumnprefix1 + StringTable.ReadString(365355) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                }
                else
                {
                    lcShowdays2 = StringTable.ReadString(365262) + lcColumnprefix + StringTable.ReadString(365427) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468) + lcColumnprefix + StringTable.ReadString(365509) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                    lcShowdays3 = StringTable.ReadString(365262) + lcColumnprefix1 + StringTable.ReadString(365427) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468) + lcColumnprefix1 + StringTable.ReadString(365509) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                }

                // The six code texts form two groups of three. lcCodefilter leads the first part's
                // conditions and lcCodefilter1 trails the second part's conditions, each with its
                // own lead and separator texts.
                string lcCode1 = StringTable.ReadString(365550);
                string lcCode2 = StringTable.ReadString(365555);
                string lcCode3 = StringTable.ReadString(365560);
                string lcCode4 = StringTable.ReadString(365565);
                string lcCode5 = StringTable.ReadString(365570);
                string lcCode6 = StringTable.ReadString(365575);

                string lcCodefilter = StringTable.ReadString(365580) + lcCode1 + StringTable.ReadString(365621) + lcCode2 + StringTable.ReadString(365621) + lcCode3 + StringTable.ReadString(375);
                lcCodefilter = lcCodefilter + StringTable.ReadString(365580) + lcCode4 + StringTable.ReadString(365621) + lcCode5 + StringTable.ReadString(365621) + lcCode6 + StringTable.ReadString(375);
                string lcCodefilter1 = StringTable.ReadString(365664) + lcCode1 + StringTable.ReadString(365735) + lcCode2 + StringTable.ReadString(365735) + lcCode3 + StringTable.ReadString(375);
                lcCodefilter1 = lcCodefilter1 + StringTable.ReadString(365664) + lcCode4 + StringTable.ReadString(365735) + lcCode5 + StringTable.ReadString(365735) + lcCode6 + StringTable.ReadString(375);

                // The main query is a fixed sequence. Text order is the SQL order, and repeated
                // ids insert the same text again where the statement needs it.
                lcSqlcommand += StringTable.ReadString(365808);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(365857) + lcTransno + StringTable.ReadString(5646);
                lcSqlcommand += ReadQueryParts(
                    365884, 365977, 620804, 620891, 366280, 620982, 366470, 366571, 621069, 2038,
                    621168, 621283, 2290, 621336, 621389, 366672, 366775, 366884, 366973, 367062,
                    367163, 367256, 367357, 367462, 367587, 367696, 621458, 621505, 621604, 368195,
                    621717, 621780, 621458, 621505, 621867, 368195, 621717, 621976, 621458, 622059,
                    621604, 368195, 621717, 622158, 621458, 622059, 621867, 368195, 621717, 622247,
                    367913, 367960, 368112, 368195, 172944, 368248, 367913, 368323, 368473, 367960,
                    368623, 368195, 172944, 368732, 367913, 368323, 368823, 367960, 368981, 368195,
                    172944, 369145, 346731, 369224, 369374, 347370, 168366, 369455, 346731, 369528,
                    369676, 369224, 369824, 347370, 168366, 369931, 346731, 369528, 370020, 369224,
                    370176, 347370, 168366, 370340, 346731, 370417, 369374, 369224, 370567, 347370,
                    168366, 370654, 593759, 390121, 141491, 390228, 390396, 390574, 390687, 390863,
                    391031, 391209, 391322, 391498, 391553, 141491, 390228, 391600, 390574, 391768,
                    390863, 391934, 391209, 392102, 391498, 622332);
                // The two lists differ only in their 3rd, 5th, 7th and 9th pieces. The surrounding
                // pieces are shared, so only those positions change with the global-on-market
                // setting.
                if (llGlobalonmarket)
                {
                    lcSqlcommand += ReadQueryParts(161597, 370723, 370863, 371003, 371145, 371244, 371384, 371530, 371672, 345492, 161903, 371777);
                }
                else
                {
                    lcSqlcommand += ReadQueryParts(161597, 370723, 371842, 371003, 371990, 371244, 372146, 371530, 372300, 345492, 161903, 371777);
                }
                // Long fixed block. The repeated runs of ids build similar sub-expressions in
                // sequence, so removing or reordering one id shifts every piece that follows it.
                lcSqlcommand += ReadQueryParts(
                    622449, 622538, 622651, 622762, 622873, 622988, 623103, 623216, 623329, 623438,
                    623547, 623660, 623773, 372466, 372503, 372602, 372655, 372811, 372973, 373078,
                    373238, 373394, 373556, 373661, 373821, 345492, 372602, 372655, 373872, 372973,
                    374028, 373238, 374182, 373556, 374338, 373821, 374492,
                    374605, 374654, 374727, 374905, 205137, 176074, 375014, 375101, 375174, 375350,
                    374727, 375526, 205137, 176074, 375662, 375101, 374727, 374905, 205137, 176074,
                    375739, 314486, 170848,
                    375812, 374605, 374654, 375899, 374905, 205137, 176074, 375014, 375101, 376077,
                    376253, 375899, 375526, 205137, 176074, 375662, 375101, 375899, 374905, 205137,
                    176074, 375739, 314486, 170848,
                    376429, 374605, 374654, 374727, 374905, 375899, 376516, 205137, 176074, 376631,
                    375101, 375174, 375350, 374727, 375526, 376077, 376720, 375899, 376902, 205137,
                    176074, 375662, 375101, 374727, 374905, 375899, 376516, 205137, 176074, 375739,
                    314486, 170848,
                    377044, 374605, 374654, 374727, 374905, 205137, 176074, 375014, 375101, 375174,
                    377133, 374727, 377317, 205137, 176074, 375662, 375101, 374727, 374905, 205137,
                    176074, 375739, 314486, 170848,
                    377509, 374605, 374654, 375899, 374905, 205137, 176074, 375014, 375101, 376077,
                    377590, 375899, 377774, 205137, 176074, 375662, 375101, 375899, 374905, 205137,
                    176074, 375739, 314486, 170848,
                    377966, 374605, 374654, 374727, 374905, 375899, 376516, 205137, 176074, 376631,
                    375101, 375174, 377133, 374727, 377317, 376077, 378047, 375899, 378237, 205137,
                    176074, 375662, 375101, 374727, 374905, 375899, 376516, 205137, 176074, 375739,
                    314486,
                    378439, 378500, 378585, 378608, 2038, 378701, 378764, 378932, 379031, 379199,
                    379304, 379373, 379446, 220952, 379525, 379604, 379796, 379921, 380006, 380095);
                // Differs only in the 3rd, 5th and last pieces between the two settings.
                if (llGlobalonmarket)
                {
                    lcSqlcommand += ReadQueryParts(380192, 380275, 380461, 380647, 380835, 193714, 193803, 380981, 381068, 380647, 381151, 193714, 193803, 381270, 381353);
                }
                else
                {
                    lcSqlcommand += ReadQueryParts(380192, 380275, 381428, 380647, 381622, 193714, 193803, 380981, 381068, 380647, 381151, 193714, 193803, 381270, 381824);
                }
                lcSqlcommand += ReadQueryParts(379525, 381899, 382091, 379921, 380006, 382206);
                // Unlike the earlier switches, these two lists differ in most positions, not just
                // a few.
                if (llGlobalonmarket)
                {
                    lcSqlcommand += ReadQueryParts(380192, 382303, 382489, 382675, 380835, 193714, 193803, 380981, 381068, 382675, 381151, 193714, 193803, 381270, 382863);
                }
                else
                {
                    lcSqlcommand += ReadQueryParts(382936, 383021, 383209, 383405, 383595, 383799, 208508, 383890, 208833, 383405, 383979, 383799, 208508, 384100, 381824);
                }
                // Shared pieces between the switched blocks. They begin with the same text that is
                // appended again alone before the next switch.
                lcSqlcommand += ReadQueryParts(384185, 384246, 384313, 2290, 220952, 379525, 381899, 382091, 379921, 380006, 382206);
                if (llGlobalonmarket)
                {
                    lcSqlcommand += ReadQueryParts(382936, 383021, 384366, 383405, 384554, 383799, 208508, 383890, 208833, 383405, 383979, 383799, 208508, 384100, 382863);
                }
                else
                {
                    lcSqlcommand += ReadQueryParts(384702, 384789, 384979, 385177, 385369, 385575, 385668, 385765, 385858, 385177, 385945, 385575, 385668, 386068, 381824);
                }
                // Appended unconditionally between the two switched blocks.
                lcSqlcommand += StringTable.ReadString(384185);
                if (llGlobalonmarket)
                {
                    lcSqlcommand += ReadQueryParts(384702, 386157, 386347, 386537, 386729, 385575, 385668, 386879, 208833, 386970, 383979, 383799, 208508, 384100, 387160);
                }
                else
                {
                    lcSqlcommand += ReadQueryParts(384702, 386157, 387237, 386537, 387435, 385575, 385668, 386879, 385858, 386537, 385945, 385575, 385668, 387641, 381824);
                }
                lcSqlcommand += ReadQueryParts(
                    222566, 387728, 387765, 387794, 387861, 388944, 389576, 389730, 389884, 390080,
                    390121, 141491, 390228, 390396, 390574, 390687, 390863, 391031, 391209, 391322,
                    391498, 391553, 141491, 390228, 391600, 390574, 391768, 390863, 391934, 391209,
                    392102, 391498, 392268, 389576, 389730, 392398, 392598, 392703, 392792, 392877,
                    392966, 393087, 393208, 393301, 393410, 393505, 393614, 393703, 623907, 623942,
                    624007, 394746, 624102, 624167, 624262, 624341, 624426, 624487, 394930, 624584,
                    624653, 624754, 624847, 624918, 625019, 625134);

                // Without market history the first lead piece is used. With market history a
                // different lead piece is used and a literal for tdMarketdate is added, formatted
                // with the same format text as the other dates.
                if (tnMarkethistory == 0)
                {
                    lcSqlcommand += ReadQueryParts(625257, 625320, 625405);
                }
                else
                {
                    lcSqlcommand += ReadQueryParts(625474, 625320, 625405);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(625551) + tdMarketdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                }

                // When security is enabled, an extra clause restricts rows by the session firm
                // number and user id, both escaped.
                if (loLdcommon.glEnablesecurity)
                {
                    lcSqlcommand += StringTable.ReadString(625616);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(625717) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(625796) + EscapeSqlValue(loLdcommon.gcUserid) + StringTable.ReadString(375);
                    lcSqlcommand += StringTable.ReadString(625871);
                    lcSqlcommand += StringTable.ReadString(394483);
                }

                lcSqlcommand += ReadQueryParts(625976, 626041, 626138, 626227, 626314);
                // Order of the first part's conditions: fixed text, the filter key, code groups,
                // exchange, book type, settlement, firm, branch, then the caller's main and sub
                // strings, the date range and the client condition.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(394072) + lcFilterkey + StringTable.ReadString(375);
                lcSqlcommand += StringTable.ReadString(394131);
                lcSqlcommand = lcSqlcommand + lcCodefilter + lcShowship;
                lcSqlcommand = lcSqlcommand + lcShowbro2 + lcShowdays + lcShowbro3 + lcShowbro;
                // tcMainstring and tcSubstring are spliced in exactly as passed, here and again in
                // the second part, so callers supply ready SQL text.
                lcSqlcommand = lcSqlcommand + tcMainstring + tcSubstring + lcShowdays2 + lcWhere1 + StringTable.ReadString(5646);
                // The operator filter is built by loLdcommon from two column texts, with mode 1
                // and true.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(5646) + loLdcommon.Loginoperatorfilter(StringTable.ReadString(395019), StringTable.ReadString(395032), 1, true);
                lcSqlcommand += StringTable.ReadString(626395);

                // An optional product filter: the escaped list has each separator replaced by a
                // fixed text, and the filter closes with its own terminating text.
                if (!string.IsNullOrEmpty(tcProductfilter))
                {
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(626454) + EscapeSqlValue(tcProductfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(395697)) + StringTable.ReadString(5720);
                }

                lcSqlcommand += ReadQueryParts(
                    395744, 395763, 395808, 378585, 626509, 626608, 387765, 626645, 626682, 626705,
                    626750, 395975, 626791, 626832, 396077, 396173, 160170, 626887);
                // Inserts the same text as lcTransno at this position in the second part.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(396838) + lcTransdate + StringTable.ReadString(5646);
                lcSqlcommand += ReadQueryParts(
                    396861, 396974, 397463, 397586, 397709, 397748, 397900, 2290, 338294, 398013,
                    397709, 398084, 397900, 2290, 338294, 398268, 397709, 398341, 397900, 2290,
                    338294, 398499, 397709, 398572, 397900, 2290, 338294, 398912, 397709, 626922,
                    397900, 2290, 338294, 399439, 627348, 399668);
                // The second part repeats the first part's filters with lcColumnprefix1.
                // Differences: the code groups come last, lcTransdatefilter takes the place of
                // lcWhere1, and no operator filter is added.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(399757) + lcShowship1;
                lcSqlcommand = lcSqlcommand + lcShowship2 + lcShowdays1 + lcShowbro4 + lcShowbro1 + lcCodefilter1;
                lcSqlcommand = lcSqlcommand + tcMainstring + tcSubstring + lcShowdays3 + lcTransdatefilter + StringTable.ReadString(5646);
                lcSqlcommand += ReadQueryParts(627475, 627695);

                // Same optional product filter as above, but with a different replacement text for
                // the separator, matching this part of the query.
                if (!string.IsNullOrEmpty(tcProductfilter))
                {
                    lcSqlcommand = lcSqlcommand + StringTable.ReadString(400866) + EscapeSqlValue(tcProductfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(400947)) + StringTable.ReadString(5720);
                }

                lcSqlcommand += ReadQueryParts(395744, 401024, 401099, 401300, 401438, 160170, 401511, 627810, 401655, 401756, 401857, 401976);
                // The firm number literal here and at the next insertion always uses the session
                // value, regardless of tnIgnorefirmnumber.
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(402043) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcSqlcommand += ReadQueryParts(402126, 402215, 402260, 402341, 627944, 402483, 402600);
                lcSqlcommand = lcSqlcommand + StringTable.ReadString(402673) + EscapeSqlValue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                // Final fixed block that completes the statement. The closing pieces must stay
                // last for the query to be valid.
                lcSqlcommand += ReadQueryParts(
                    402760, 402855, 402954, 402997, 403064, 628092, 403607, 403722, 403825, 628195,
                    404110, 628314, 628411, 628528, 628637, 628758, 404231, 404324, 404417, 404510,
                    404603, 404708, 628871, 628986, 629111, 629220, 629333, 378585, 413563, 413654,
                    413691, 413782, 387765, 413819, 413856, 413901, 413994,
                    629446, 404844, 629479, 405066, 405238, 405349, 405412, 629578, 629703, 405842,
                    406062, 406344, 629855, 407101, 407265, 379304, 379373, 407427, 6504, 407488,
                    630029, 629446, 404844, 630096, 407709, 407879, 405349, 405412, 630195, 630320,
                    408306, 408520, 408818, 630476, 409601, 409771, 379304, 409939, 407427, 6504,
                    8631, 630656, 629446, 404844, 630725, 407709, 407879, 405349, 405412, 630824,
                    630949, 408306, 408520, 408818, 630476, 409601, 409771, 379304, 409939, 407427,
                    6504, 8631, 631105, 629446, 410547, 631174, 631281, 410888, 405349, 631386,
                    631592, 631726, 631886, 411701, 406344, 632038, 412681, 412849, 379304, 409939,
                    407427, 6504, 413015, 632216, 629446, 404844, 632281, 405066, 405238, 405349,
                    405412, 632378, 632501, 405842, 406062, 406344, 629855, 407101, 407265, 379304,
                    379373, 407427, 6504, 407488, 632651, 632718,
                    414077, 414174, 414283, 414376, 414477, 414574, 414669, 414750, 414831, 414924,
                    415009, 415102, 415199, 415316, 415417, 415542, 415643, 415744, 415829, 632819,
                    416019, 416120, 416205, 416318, 416415, 416508, 416605, 416735, 416865, 416966,
                    417083, 417186, 417303, 417400, 417501, 417645, 417680, 417785, 29602, 417979,
                    418078, 417645, 417680, 418143, 29602, 417979, 418399, 417645, 417680, 417785,
                    29602, 417979, 418474, 418608, 633043, 633138, 633265, 633388, 633520, 419914,
                    420031, 420167, 420252, 420642, 420665, 420708, 420749);

                // Replaces the preliminary query's adapter held in loLdcommon.moDataadapter, so
                // after a successful call that field refers to the main query.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loResult);

                // The connection is closed after a successful fill as well as on every failure
                // past the first check.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return loResult;
            }
            catch (Exception ex)
            {
                // LineNumber stays 0 unless the stack trace matches the pattern at a position past
                // its start. In that case the code takes the text six characters past a marker and
                // parses the digits that begin it.
                int LineNumber = 0;
                if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        int.TryParse(Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out LineNumber);
                    }
                }
                // The message combines the exception text, the method name obtained through
                // reflection and the parsed line number.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + LineNumber.ToString();
                loLdcommon.WriteToErrorLog(StringTable.ReadString(633668), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSqlcommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
        }

        /// <summary>
        /// Joins the table texts for the ids in the given order with no separator between them.
        /// Duplicate ids repeat their text, and an empty list yields an empty string.
        /// </summary>
        private static string ReadQueryParts(params int[] tnIds)
        {
            StringBuilder loBuilder = new StringBuilder();
            foreach (int lnId in tnIds)
            {
                loBuilder.Append(StringTable.ReadString(lnId));
            }
            return loBuilder.ToString();
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal; for
        /// example ab'c becomes ab''c. Null comes back as null, and concatenating null with + adds
        /// nothing to the query.
        /// </summary>
        private static string EscapeSqlValue(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
