/*
 * Builds one Oracle query text from pieces read out of StringTable by numeric id, runs it on the
 * connection held by the LdCommon argument, and returns the filled DataTable after folding two
 * columns into a third for every row. Branch and sub-branch filters are built first into three
 * strings, which are later spliced into the query at fixed points alongside escaped firm number,
 * formatted dates and charge values. The caller's flag parameters add or swap pieces of the text.
 * Failures come back as null with the reason left in gcErrormessage. Every exit disposes and
 * clears the adapter and connection stored on LdCommon, so that object needs a fresh open
 * connection before each call.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Reflection;
using Business;
using Oracle.ManagedDataAccess.Client;
using Resources;
using LdCommon = Ldcommon.ldclasslibrary;

using Microsoft.VisualBasic;

namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {

    /// <summary>
    /// Returns the filled table, or null when the connection is not open, when a 32-bit process
    /// runs on a 64-bit OS, when no rows come back, or when anything throws. In each null case
    /// gcErrormessage is set. Flags are tested against 1 (or 2 for tnAngleselection), and any other
    /// value takes the alternative branch.
    /// </summary>
    public DataTable Branchdpcharges( DateTime tdStartdate,
                                      DateTime tdEnddate,
                                      LdCommon loLdcommon,
                                      int tnDatasessionid,
									  double tnBentopoolcharge,
                                      double tnIntercharge,
                                      double tnOffmarket,
                                      DateTime tdMarketdate,
                                      int tnInpercentage,
                                      int tnBothside,
                                      int tnPerscriponlyonce,
                                      string tcDematfilter,
                                      int tnAngleselection,
                                      int tnExcludePoa,
                                      int tnActiveclients
                                    )
        {

            // Declared before the try so the catch block can pass whatever text was built so far
            // to the error log.
            string lcQuery = String.Empty;
            DataTable loDtbl_data = new DataTable();
            string lcSubfamily;
            string lcFilter;
            string lcFilter2;

            try
            {

                // Checked first, before any query text is built, so a closed connection returns
                // null without touching the branch data.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is rejected. On a 32-bit OS this check is
                // skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!(Environment.Is64BitProcess))
                    {

                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }


                // If the branch tests below do not match, all three stay empty and are
                // concatenated into the query as empty text.
                lcSubfamily = "";
                lcFilter = "";
                lcFilter2 = "";

                // An empty gcBranchid makes Substring(0, 1) throw, which lands in the catch and
                // returns null.
                if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
                {
                    if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 0;
                            // Entries are listed one by one only when there are at most 75, or for
                            // an individual login. Otherwise the else branch filters by firm
                            // number and user id instead.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || loLdcommon.gnIndividuallogin == 1)
                            {

                                lcFilter = StringTable.ReadString(13103);
                                lcSubfamily = StringTable.ReadString(13103);
                                // Each entry is wrapped as prefix, escaped value, suffix. A
                                // separator follows when the next entry is non-blank. A closing
                                // piece follows when the next entry is blank (and the loop stops)
                                // or when this is the last entry. For example, ["A","B",""] gives
                                // open, A, separator, B, close, and the blank entry is never
                                // emitted.
                                for (i = 0; (i <= loLdcommon.gaSubbranchho.Length - 1); i++)
                                {
                                    lcFilter = lcFilter + StringTable.ReadString(13116) + Sqlvalue(loLdcommon.gaSubbranchho[i]) + StringTable.ReadString(375);
                                    lcSubfamily = lcSubfamily + StringTable.ReadString(1033535) + Sqlvalue(loLdcommon.gaSubbranchho[i]) + StringTable.ReadString(375);

                                    if ((i + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcFilter = lcFilter + StringTable.ReadString(13149);
                                            lcSubfamily = lcSubfamily + StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcFilter = lcFilter + StringTable.ReadString(13158);
                                            lcSubfamily = lcSubfamily + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcFilter = lcFilter + StringTable.ReadString(13158);
                                        lcSubfamily = lcSubfamily + StringTable.ReadString(13158);
                                    }
                                }
								
                                // The second filter is built only when at least one of these eight
                                // flags is 1. The chain inside picks one piece per entry, in this
                                // priority: family, sub-family, dealer, current dealer, cross
                                // dealer, team leader, introducer. The final else is reached only
                                // when the relationship flag is the one set.
                                if ((((((((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1)) || (loLdcommon.gnDealerfilter == 1)) || (loLdcommon.gnTeamleaderfilter == 1)) || (loLdcommon.gnIntroducerfilter == 1)) || (loLdcommon.gnRelationshipfilter == 1)) || (loLdcommon.gnCurDealerfilter == 1) || (loLdcommon.gnCrossdealerfilter == 1)))
                                {
                                    i = 0;
                                    lcFilter2 = lcFilter2 + StringTable.ReadString(13103);
                                    for (i = 0; (i <= loLdcommon.gaSubbranchcode.Length - 1); i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13161) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13194) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13233) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13274) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);

                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // Cross-dealer inserts the same escaped code twice,
                                            // joined by a connecting piece, where the other cases
                                            // insert it once.
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13233) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(13323) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);

                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13380) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13423) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);
                                        }

                                        else
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13474) + Sqlvalue(loLdcommon.gaSubbranchcode[i]) + StringTable.ReadString(375);
                                        }

                                        // Uses the same separator and stop-at-blank rule as the
                                        // first list, so both lists end the same way.
                                        if ((i + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcFilter2 = lcFilter2 + StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                lcFilter2 = lcFilter2 + StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcFilter2 = lcFilter2 + StringTable.ReadString(13158);
                                        }
                                    }
                                    
                                }
                            }
                            else
                            {
                                // Used for more than 75 entries without an individual login. Here
                                // lcFilter2 stays empty even if a dealer or family flag is set.
                                lcFilter = StringTable.ReadString(525160);
                                lcFilter = lcFilter + StringTable.ReadString(364634) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(364707) + Sqlvalue(loLdcommon.gcUserid) + StringTable.ReadString(375);
                                lcFilter = lcFilter + StringTable.ReadString(364768);

                                lcSubfamily = StringTable.ReadString(1033566);
                                lcSubfamily = lcSubfamily + StringTable.ReadString(364634) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(364707) + Sqlvalue(loLdcommon.gcUserid) + StringTable.ReadString(375);
                                lcSubfamily = lcSubfamily + StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            // With gnSubho not equal to 1, the filter names the single
                            // gcBranchcode rather than a list.
                            lcFilter = StringTable.ReadString(13529) + Sqlvalue(loLdcommon.gcBranchcode) + StringTable.ReadString(375);
                            lcSubfamily = StringTable.ReadString(1033738) + Sqlvalue(loLdcommon.gcBranchcode) + StringTable.ReadString(375);
                        }
                    }
                }

				// The query is assembled strictly in order. tnAngleselection == 2 adds pieces at
				// several separate points further down, each under the same condition, so a change
				// to that option has to be applied consistently at every point.
				lcQuery += Querytext(1033777, 1033866, 1033957, 1034042, 1034133, 460407,
				                     771111, 1034222, 1034315, 1034408, 1034519, 1034638);
				if (tnAngleselection == 2)
				{
					lcQuery += Querytext(1034727, 1034798, 1034873, 1034942, 1035005, 1035094, 1035167,
					                     1035284, 1035409, 1035534, 1035659, 1035738, 1035829, 1035950,
					                     1036059, 1036176, 1036301, 1036416, 1036501);
				}
				lcQuery += Querytext(1036588, 1036691, 1036851, 1037019, 1037195, 1037359,
				                     1037531, 1037675, 1037807, 1037939, 1038058);

				// Both branches insert tnBentopoolcharge three times, tnIntercharge once and
				// tnOffmarket once, but wrap them in different surrounding pieces. Values come
				// from double.ToString() under the current culture; for example, 0.5 gives "0.5"
				// where the decimal separator is a dot.
				if (tnInpercentage == 1)
				{
					lcQuery += Querytext(588259, 1038181);
					lcQuery += StringTable.ReadString(1038375) + tnBentopoolcharge.ToString() + StringTable.ReadString(1038611);
					lcQuery += Querytext(588561, 779610, 1038622, 588259, 1038703);
					lcQuery += StringTable.ReadString(1038901) + tnBentopoolcharge.ToString() + StringTable.ReadString(1038611);
					lcQuery += Querytext(588561, 779610, 1039141);
					lcQuery += StringTable.ReadString(1039226) + tnBentopoolcharge.ToString() + StringTable.ReadString(1039386);
					lcQuery += StringTable.ReadString(1039449) + tnIntercharge.ToString() + StringTable.ReadString(1039587);
					lcQuery += Querytext(588259, 1039644);
					lcQuery += StringTable.ReadString(1039818) + tnOffmarket.ToString() + StringTable.ReadString(1038611);
					lcQuery += Querytext(588561, 779610, 1040034);
				}
				else
				{
					lcQuery += Querytext(588259, 1040105);
					lcQuery += StringTable.ReadString(1040299) + tnBentopoolcharge.ToString() + StringTable.ReadString(5646);
					lcQuery += Querytext(588561, 779610, 1040479, 588259, 1040560);
					lcQuery += StringTable.ReadString(1040758) + tnBentopoolcharge.ToString() + StringTable.ReadString(5646);
					lcQuery += Querytext(588561, 779610, 1040942, 588259, 1041027);
					lcQuery += StringTable.ReadString(1041229) + tnBentopoolcharge.ToString() + StringTable.ReadString(5646);
					lcQuery += Querytext(588561, 779610, 1041417);
					lcQuery += StringTable.ReadString(1041500) + tnIntercharge.ToString() + StringTable.ReadString(1041581);
					lcQuery += Querytext(588259, 1039644);
					lcQuery += StringTable.ReadString(1041630) + tnOffmarket.ToString() + StringTable.ReadString(5646);
					lcQuery += Querytext(588561, 779610, 1041790);
				}

				lcQuery += Querytext(1041861, 1041900, 1041999, 1042090, 1042177, 1042256);
				if (tnAngleselection == 2)
				{
					lcQuery += Querytext(1042335, 1042442);
				}
				lcQuery += Querytext(1042523, 1042614, 1042667, 1042823, 1042969, 1043090, 1043211,
				                     1043334, 1043457, 1043580, 1043703, 1043826, 1043947, 1044087,
				                     1030405, 811093, 1044150, 793581, 1042667, 1042823, 1042969,
				                     1044267, 1043703, 1044392, 1044511, 1044693, 1030405, 811093,
				                     1044782);

                // tnExcludePoa == 1 adds pieces here and again at two later points. Any other
                // value adds only the single alternative piece here.
                if (tnExcludePoa == 1)
                {
					lcQuery += Querytext(793581, 1044903, 1042969, 1044267, 1043703, 1044392,
					                     1045033, 1045177, 1044693, 1030405, 811093, 1045343);
                }
				else
				{
					lcQuery += StringTable.ReadString(1045452);
				}

				lcQuery += Querytext(793581, 1045533, 1045707, 1045871, 1046011, 1046151, 1046293,
				                     1046435, 1046577, 1046719, 1046861, 1047001, 1047159, 80131,
				                     1047266, 1047353, 791293, 1047497, 1047649, 1047791, 1047908,
				                     1048025, 1048144, 1048263, 1048382, 1048501, 1048620, 1048737,
				                     1048873, 170793, 170848, 1048984, 791293, 1047497, 1047649,
				                     1047791, 1048025, 1048501, 1049097, 1049212, 1048737, 1048873,
				                     170793, 170848, 1049309, 1042614, 1049426, 1044087, 1030405,
				                     811093, 1049588, 791293, 1049689, 1048873, 170793, 170848,
				                     1049847, 1042614, 1042667, 1042823, 1049944, 1050063, 1043947,
				                     1044087, 1030405, 811093, 1050186, 791293, 1047497, 1047649,
				                     1050281, 1050396, 1048737, 1048873, 170793, 170848, 1050515,
				                     1050606);

                // The extra firm-number condition for the excluded case, escaped through Sqlvalue
                // like every other firm number in the text.
                if (tnExcludePoa == 1)
                {
					lcQuery += Querytext(1050790, 1050889, 1050968, 1051053);
					lcQuery += StringTable.ReadString(1051104) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
					lcQuery += StringTable.ReadString(1051157);
                }

				// Both dates use the format read from id 435. The end date is written before the
				// start date in the text.
				lcQuery += StringTable.ReadString(1051248) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
				lcQuery += StringTable.ReadString(1051311);
				lcQuery += StringTable.ReadString(1051378) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				lcQuery += StringTable.ReadString(1051427);
				lcQuery += StringTable.ReadString(1051378) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				lcQuery += StringTable.ReadString(1051494);
				// lcSubfamily is combined with lcFilter2 here, while lcFilter is combined with
				// lcFilter2 further down, so the second filter appears twice in the query.
				lcQuery += StringTable.ReadString(1051599) + lcSubfamily + lcFilter2;
				lcQuery += StringTable.ReadString(1051702);
				// tcDematfilter is appended as given, without passing through Sqlvalue.
				lcQuery += tcDematfilter;
				lcQuery += Querytext(1051769, 1051852, 1051957);

                // Adds the active-client piece only when tnActiveclients is 1. Otherwise nothing
                // is added here.
                if (tnActiveclients == 1)
                {
					lcQuery += StringTable.ReadString(1052060);
                }

				lcQuery += Querytext(1052131, 1052218, 1052343, 1052450, 1052565, 1052670, 1052767, 1052862);

                if (tnExcludePoa == 1)
                {
					lcQuery += Querytext(1052951, 1053056, 1053135);
                }

				lcQuery += Querytext(1053222, 1053279);
				if (tnAngleselection == 2)
				{
					lcQuery += StringTable.ReadString(1053330);
				}
				lcQuery += Querytext(1053373, 1053422, 1053473, 1053520, 1053643);
				if (tnAngleselection == 2)
				{
					lcQuery += StringTable.ReadString(1053795);
				}

				// The firm number is inserted several times from here on, each time through
				// Sqlvalue. The market date uses the same format id as the start and end dates.
				lcQuery += StringTable.ReadString(1053830) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
				lcQuery += StringTable.ReadString(1053901) + tdMarketdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				lcQuery += StringTable.ReadString(1053992);
				lcQuery += StringTable.ReadString(1054099) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375) + lcFilter + lcFilter2;
				lcQuery += StringTable.ReadString(1054158);
				lcQuery += StringTable.ReadString(1054253) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
				lcQuery += StringTable.ReadString(1054314);
				lcQuery += StringTable.ReadString(1054409) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
				lcQuery += StringTable.ReadString(1054496);

				// The firm number goes in once more for this option, after the two fixed pieces.
				if (tnAngleselection == 2)
				{
					lcQuery += Querytext(1054619, 1054694);
					lcQuery += StringTable.ReadString(1054775) + Sqlvalue(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
				}

				lcQuery += Querytext(1054828, 1054895, 1054950, 1055015, 1055072, 1055129);
				if (tnAngleselection == 2)
				{
					lcQuery += Querytext(1055208, 1055253, 1055294, 1055337, 1055378, 1055433, 1055480,
					                     1055545, 1055614, 1055683, 1055752, 1055813, 1055880, 1055947,
					                     1056008, 1056073, 1056142, 1056207, 1056272);
				}
				lcQuery += Querytext(1056337, 1056400, 1056417, 1056524, 1056637, 1056754, 1056865,
				                     1056978, 1057071, 1057164, 1057251, 1057342, 1057433, 1057496);

                // The adapter is stored on loLdcommon rather than in a local, so the finally block
                // can dispose it on every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDtbl_data);
                
                // An empty result is treated as a failure. The message is set, the connection is
                // closed, the table is disposed, and the caller gets null rather than an empty
                // table.
                if (loDtbl_data.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(487192);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loDtbl_data != null)
                        loDtbl_data.Dispose();
                    loDtbl_data = null;
                    return null;
                }

                for (int i = 0; (i <= (loDtbl_data.Rows.Count - 1)); i++)
                {
					loDtbl_data.Rows[i][StringTable.ReadString(1057557)] = Convert.ToDouble(loDtbl_data.Rows[i][StringTable.ReadString(1057557)]) + Convert.ToDouble(loDtbl_data.Rows[i][StringTable.ReadString(1057580)]) + Convert.ToDouble(loDtbl_data.Rows[i][StringTable.ReadString(1057615)]);
                }
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcQuery = null;
                // The table name is set only on the success path, just before returning.
                loDtbl_data.TableName = StringTable.ReadString(1057644);
                return loDtbl_data;

            }
            catch (Exception ex)
            {
                // Takes the text starting six characters after the marker found by IndexOf in the
                // stack trace. If the regex match sits at index 0, gclinenumber stays empty.
                string gclinenumber = string.Empty;
 
                if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if(Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index >0)
                    gclinenumber = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                }
                // The logged message joins the exception text, this method's name and the
                // extracted position. The partial lcQuery is passed to the error log alongside it.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + gclinenumber;
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcQuery);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones. It leaves gcConn and
                // moDataadapter null, so the next call on the same LdCommon fails unless a new
                // open connection is assigned first.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }

        }

        /// <summary>
        /// Concatenates the strings for the given ids in argument order. With no ids it returns an
        /// empty string.
        /// </summary>
        private static string Querytext(params int[] taIds)
        {
            string lcText = string.Empty;
            foreach (int lnId in taIds)
            {
                lcText += StringTable.ReadString(lnId);
            }
            return lcText;
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null input returns null, which string concatenation then
        /// treats as empty.
        /// </summary>
        private static string Sqlvalue(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
