/*
 * Builds one large query against the Oracle connection held by loLdcommon, runs it, and returns
 * the result as a DataTable, or null with the reason in gcErrormessage. The method first checks
 * that the connection is open and that a 64-bit OS is not running a 32-bit process. It then runs a
 * preliminary query for the firm and stops if that query finds no rows. Next it turns the
 * arguments and the login state in loLdcommon into filter pieces, and splices them with query text
 * read from StringTable by numeric id; Joinstringtable concatenates runs of those ids. The finally
 * block disposes and nulls moDataadapter and gcConn on every path, so each call needs a fresh open
 * connection.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace Sydalia
{
	public partial class utinew : Business.BllDisposable
	{
		
		/// <summary>
		/// Returns null when the connection check, the bitness check or the preliminary query
		/// fails, or when any exception is thrown. Otherwise it returns the main result table,
		/// which the caller then owns. Unlike the preliminary query, an empty main result is still
		/// returned as a table with no rows.
		/// </summary>
		public DataTable globalnetoutstandingposition(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, int tnIgnoreexchange, string tchavingfilter, string tcTransactiontype, bool tlIgnorebroughtforward, string tcClientfilter, int tnIgnoreExtra, int tnMarkethistory, DateTime tdMarketdate, string tcFirmfilter, Ldcommon.ldclasslibrary loLdcommon, string tcProductfilter, string tcScripfilter, LdAddon.ldclasslibrary loLdAddon, bool tlBrowsedata)
		{
			// Declared outside the try so that the catch block can log whatever query text had
			// been built when the failure happened.
			string SQLQuery = String.Empty;

	
			try
			{
				// Nothing is queried without an open connection. The finally block still disposes
				// gcConn and sets it to null on this early return.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1);
					return null;
				}

				// A 32-bit process on a 64-bit OS is refused before any query runs. The connection
				// is closed here and disposed in finally.
				if(Environment.Is64BitOperatingSystem)
				{
					if(!Environment.Is64BitProcess)
					{
						loLdcommon.gcErrormessage = StringTable.ReadString(205);

						if(loLdcommon.gcConn.State == ConnectionState.Open)
						{
							loLdcommon.gcConn.Close();  
						}

						return null;
					}
				}

				String lcSelectclient = null;
				String lcSelectclientcode = null;
				String lcTrdscripsettcondition = null;
				String lcViewname = null;
				String lcViewfilter = null;
				String lcExchangewherecondition = null;
				String lcViewexchangewherecondition = null;
				String lcBooktypewherecondition = null;
				String lcViewbooktypewherecondition = null;
				String lcSettlementwherecondition = null;
				String lcViewsettlementwherecondition = null;
				String lcFirmwherecondition = null;
				String lcViewfirmwherecondition = null;
				String lcDatewherecondition = null;
				String lcViewdatewherecondition = null;
				String lcFiltervalue1 = null;
				String lcFiltervalue2 = null;
				String lcFiltervalue3 = null;
				String lcFiltervalue4 = null;
				String lcFiltervalue5 = null;
				String lcFiltervalue6 = null;
				String lcTradefilter = null;
				String lcViewtradefilter = null;

				// globdt serves only to check that the preliminary query returns rows. It is
				// disposed on both the empty path and the success path.
				DataTable globdt = new DataTable();

				SQLQuery = StringTable.ReadString(363777);
				SQLQuery += StringTable.ReadString(363878);
				SQLQuery += StringTable.ReadString(363989);
				SQLQuery += StringTable.ReadString(364114);
				// The firm number is placed between two resource texts, so the preliminary query
				// depends on gcFirmnumber being set.
				SQLQuery = SQLQuery + StringTable.ReadString(364193) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

				loLdcommon.moDataadapter = new OracleDataAdapter(SQLQuery, loLdcommon.gcConn);
				int recordsaffected = loLdcommon.moDataadapter.Fill(globdt);	

				// When the preliminary query finds no rows, the main query is never built. The
				// caller gets null with message 364276.
				if (globdt.Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(364276);

					if(loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();  
					}

					globdt?.Dispose();
					return null;
				}

				// Both flags compare against the same resource text. llOnmarket chooses between
				// paired alternative runs of ids throughout the main query, and llOsonly adds one
				// extra run further down.
				bool llOnmarket = (loLdcommon.gcGlobalonMarket == StringTable.ReadString(364367));
				bool llOsonly = (loLdcommon.gcGlobalosonly == StringTable.ReadString(364367));

				// Negative values are made positive, so -3 becomes 3. Math.Abs throws
				// OverflowException for int.MinValue, and the catch block then turns that into a
				// null return.
				tnAngleselection = Math.Abs(tnAngleselection);
				// Cleared so that the main statement does not start with the preliminary query
				// text.
				SQLQuery = string.Empty;

				/*******START OF CODE FOR CHECKING FOR BRANCH HO WISE LOGIN FILTER****************************/

				string subbranchhowithfirmnumber = "";
				string subbranchhowithtrfirmnum = "";

				string familyfilterregnandsubbroker = "";

				// The branch filter is built only when gcBranchid is non-null, its first character
				// equals resource 13089, and it is not equal to resource 13092. Otherwise both
				// branch strings stay empty. An empty gcBranchid makes Substring throw, which
				// leads to the catch block.
				if (loLdcommon.gcBranchid != null)
				{
					if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
					{
						if(loLdcommon.gcBranchid != StringTable.ReadString(13092))
						{
							if (loLdcommon.gnSubho == 1)
							{
								int temCounter = 0;

								// Up to 75 entries, or an individual login, are written out one by
								// one. Longer lists use a fixed form that embeds gcFirmnumber and
								// gcUserid.
								if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1) 
								{
									subbranchhowithfirmnumber = StringTable.ReadString(13103);
									subbranchhowithtrfirmnum = StringTable.ReadString(13103);

									// Between entries, separator 13149 is added when the next
									// entry is non-blank. A blank next entry adds terminator 13158
									// and ends the loop. For example, {"A","B","","C"} writes A, a
									// separator, B and the terminator, so C is ignored. The test
									// looks only at the next entry, so a blank first entry is
									// still written.
									for (temCounter = 0; temCounter <= loLdcommon.gaSubbranchho.Length - 1; temCounter++)
									{
										subbranchhowithfirmnumber = subbranchhowithfirmnumber + StringTable.ReadString(364370) + loLdcommon.gaSubbranchho[temCounter] + StringTable.ReadString(375);
										subbranchhowithtrfirmnum = subbranchhowithtrfirmnum + StringTable.ReadString(364401) + loLdcommon.gaSubbranchho[temCounter] + StringTable.ReadString(375);

										if (temCounter + 1 <= loLdcommon.gaSubbranchho.Length - 1)
										{
											if (loLdcommon.gaSubbranchho[temCounter + 1].Trim() != string.Empty)
											{
												subbranchhowithfirmnumber += StringTable.ReadString(13149);
												subbranchhowithtrfirmnum += StringTable.ReadString(13149);
											}
											else
											{
												subbranchhowithfirmnumber += StringTable.ReadString(13158);
												subbranchhowithtrfirmnum += StringTable.ReadString(13158);
												break;
											}
										}
										else
										{
										    subbranchhowithfirmnumber += StringTable.ReadString(13158);
										    subbranchhowithtrfirmnum += StringTable.ReadString(13158);
										}
									}
								}
								else
								{
									subbranchhowithfirmnumber = StringTable.ReadString(364462);
									subbranchhowithfirmnumber = subbranchhowithfirmnumber + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
									subbranchhowithfirmnumber += StringTable.ReadString(364768);
									subbranchhowithtrfirmnum = StringTable.ReadString(364853);
									subbranchhowithtrfirmnum = subbranchhowithtrfirmnum + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
									subbranchhowithtrfirmnum += StringTable.ReadString(364768);
								}
								/***********START OF ADDITED CODE FOR FAMILY BASED MULTIPLE BROKER FILTER*********************/
								if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1
								|| loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1
								|| loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1
								|| loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
								{

									temCounter = 0;

									// The condition accepts eight flags. Inside the loop, the
									// first flag set in this order picks the per-entry text:
									// family, sub-family, dealer, current dealer, cross dealer,
									// team leader, introducer. Resource 13474 is the fallback.
									familyfilterregnandsubbroker += StringTable.ReadString(13103);

									// The separator and stop rule is the same as in the branch
									// loop: the first blank gaSubbranchcode entry closes the list.
									for (temCounter = 0; temCounter <= loLdcommon.gaSubbranchcode.Length - 1; temCounter++)
									{
										if (loLdcommon.gnFamilyfilter == 1)
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else if (loLdcommon.gnSubFamilyfilter == 1)
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else if (loLdcommon.gnDealerfilter == 1)
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else if (loLdcommon.gnCurDealerfilter == 1)
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else if (loLdcommon.gnCrossdealerfilter == 1)
										{
											// For cross dealer, each code is written twice: once
											// after the dealer text 13233 and again after 13323.
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else if (loLdcommon.gnTeamleaderfilter == 1)
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else if (loLdcommon.gnIntroducerfilter == 1)
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}
										else
										{
											familyfilterregnandsubbroker = familyfilterregnandsubbroker + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[temCounter] + StringTable.ReadString(375);
										}

										if (temCounter + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
										{
											if (loLdcommon.gaSubbranchcode[temCounter + 1].Trim() != string.Empty)
											{
												familyfilterregnandsubbroker += StringTable.ReadString(13149);
											}
											else
											{
												familyfilterregnandsubbroker += StringTable.ReadString(13158);
												break;
											}
										}
										else
										{
										    familyfilterregnandsubbroker += StringTable.ReadString(13158);
										}
									}
								}
							}
							else
							{
								// For a non-sub-HO login, there is a single term on gcBranchcode
								// for each of the two query parts.
								subbranchhowithfirmnumber = StringTable.ReadString(365055) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
								subbranchhowithtrfirmnum = StringTable.ReadString(365094) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
							}
						}
					}
				}

				// This table receives the main result and is returned without being disposed; the
				// caller takes ownership of it.
				DataTable dtgt = new DataTable();

				lcSelectclient = "";
				lcSelectclientcode = "";

				// Every filter below is built twice: once with this prefix for the first part of
				// the query, and once with lcViewname for the second part. When editing, the two
				// versions must be changed together.
				lcTrdscripsettcondition = StringTable.ReadString(365163);
				lcViewname = StringTable.ReadString(365174);

				string lcClientcondition = string.Empty;
				string lcViewclientcondition = string.Empty;

				// The client condition is added only for a non-empty filter. Inputstringsplitter
				// is called with mode 1 for the first part and mode 20 for the second part.
				if (!string.IsNullOrEmpty(tcClientfilter))
				{
					lcClientcondition = loLdcommon.Inputstringsplitter(tcClientfilter, 1);
					lcViewclientcondition = loLdcommon.Inputstringsplitter(tcClientfilter, 20);
				}

				lcViewfilter = StringTable.ReadString(365215);

				// Exchange
				lcExchangewherecondition = tnEntireexchange == 0 ? StringTable.ReadString(13103) + lcTrdscripsettcondition + StringTable.ReadString(365220) + EscapeFilterList(tcExchangecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcTrdscripsettcondition + StringTable.ReadString(365220)) + StringTable.ReadString(31026) : "";
				// When tnEntireexchange is 0, every occurrence of resource 30982 in the escaped
				// code list is replaced by 274958 plus the prefix plus 365220. A list holding that
				// text twice therefore yields three prefixed terms, wrapped by 13103 and 31026.
				// Any non-zero value adds no exchange filter.
				lcViewexchangewherecondition = tnEntireexchange == 0 ? StringTable.ReadString(13103) + lcViewname + StringTable.ReadString(365220) + EscapeFilterList(tcExchangecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcViewname + StringTable.ReadString(365220)) + StringTable.ReadString(31026) : "";

				// Book Type
				lcBooktypewherecondition = tnEntireexchange == 0 && tnEntirebooktype == 0 ? StringTable.ReadString(13103) + lcTrdscripsettcondition + StringTable.ReadString(365243) + EscapeFilterList(tcBooktypecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcTrdscripsettcondition + StringTable.ReadString(365243)) + StringTable.ReadString(31026) : "";
				// The book type is filtered only when neither the exchange nor the book type is
				// marked as entire, so an entire exchange also drops the book-type filter.
				lcViewbooktypewherecondition = tnEntireexchange == 0 && tnEntirebooktype == 0 ? StringTable.ReadString(13103) + lcViewname + StringTable.ReadString(365243) + EscapeFilterList(tcBooktypecode).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcViewname + StringTable.ReadString(365243)) + StringTable.ReadString(31026) : "";

				// Settlement
				lcSettlementwherecondition = "";
				lcViewsettlementwherecondition = "";

				// The settlement filter is skipped for an entire exchange or when either bound is
				// 0. Start 5 and end 5 take the single-value form, while 5 and 9 take the range
				// form, which uses 365290 for the start and 365309 for the end.
				if (tnEntireexchange == 0 && tnStartsettlement != 0 && tnEndSettlement != 0)
				{
					if (tnStartsettlement == tnEndSettlement)
					{
						lcSettlementwherecondition = StringTable.ReadString(365262) + lcTrdscripsettcondition + StringTable.ReadString(365273) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
						lcViewsettlementwherecondition = StringTable.ReadString(365262) + lcViewname + StringTable.ReadString(365273) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
					}
					else
					{
						lcSettlementwherecondition = StringTable.ReadString(365262) + lcTrdscripsettcondition + StringTable.ReadString(365290) + tnStartsettlement.ToString() + StringTable.ReadString(365262) + lcTrdscripsettcondition + StringTable.ReadString(365309) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
						lcViewsettlementwherecondition = StringTable.ReadString(365262) + lcViewname + StringTable.ReadString(365290) + tnStartsettlement.ToString() + StringTable.ReadString(365262) + lcViewname + StringTable.ReadString(365309) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
					}
				}

				// Firm
				lcFirmwherecondition = tnIgnorefirmnumber == 0 ? StringTable.ReadString(365262) + lcTrdscripsettcondition + StringTable.ReadString(365328) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421) : StringTable.ReadString(13103) + lcTrdscripsettcondition + StringTable.ReadString(365328) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcTrdscripsettcondition + StringTable.ReadString(365328)) + StringTable.ReadString(31026);
				// With tnIgnorefirmnumber at 0, only the login firm gcFirmnumber is matched. Any
				// other value builds a list from tcFirmfilter, expanded the same way as the
				// exchange list.
				lcViewfirmwherecondition = tnIgnorefirmnumber == 0 ? StringTable.ReadString(365262) + lcViewname + StringTable.ReadString(365328) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421) : StringTable.ReadString(13103) + lcViewname + StringTable.ReadString(365328) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(274958) + lcViewname + StringTable.ReadString(365328)) + StringTable.ReadString(31026);

				// Trade date
				lcDatewherecondition = "";
				lcViewdatewherecondition = "";

				// The comparison covers the full DateTime, so two times on the same day take the
				// range form. Both dates are written with format string 435.
				if (tdStartdate == tdEnddate)
				{
					lcDatewherecondition = StringTable.ReadString(365262) + lcTrdscripsettcondition + StringTable.ReadString(365355) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
					lcViewdatewherecondition = StringTable.ReadString(365262) + lcViewname + StringTable.ReadString(365355) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				}
				else
				{
					lcDatewherecondition = StringTable.ReadString(365262) + lcTrdscripsettcondition + StringTable.ReadString(365427) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468) + lcTrdscripsettcondition + StringTable.ReadString(365509) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
					lcViewdatewherecondition = StringTable.ReadString(365262) + lcViewname + StringTable.ReadString(365427) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468) + lcViewname + StringTable.ReadString(365509) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				}

				// The six values form two trade filters of three values each (1–3 and 4–6). The
				// first part and the second part use different joining text.
				lcFiltervalue1 = StringTable.ReadString(365550);
				lcFiltervalue2 = StringTable.ReadString(365555);
				lcFiltervalue3 = StringTable.ReadString(365560);
				lcFiltervalue4 = StringTable.ReadString(365565);
				lcFiltervalue5 = StringTable.ReadString(365570);
				lcFiltervalue6 = StringTable.ReadString(365575);

				lcTradefilter = StringTable.ReadString(365580) + lcFiltervalue1 + StringTable.ReadString(365621) + lcFiltervalue2 + StringTable.ReadString(365621) + lcFiltervalue3 + StringTable.ReadString(375);
				lcTradefilter = lcTradefilter + StringTable.ReadString(365580) + lcFiltervalue4 + StringTable.ReadString(365621) + lcFiltervalue5 + StringTable.ReadString(365621) + lcFiltervalue6 + StringTable.ReadString(375);
				lcViewtradefilter = StringTable.ReadString(365664) + lcFiltervalue1 + StringTable.ReadString(365735) + lcFiltervalue2 + StringTable.ReadString(365735) + lcFiltervalue3 + StringTable.ReadString(375);
				lcViewtradefilter = lcViewtradefilter + StringTable.ReadString(365664) + lcFiltervalue4 + StringTable.ReadString(365735) + lcFiltervalue5 + StringTable.ReadString(365735) + lcFiltervalue6 + StringTable.ReadString(375);

				// lcSelectclient is always empty here, so 365857 is directly followed by 5646.
				SQLQuery += StringTable.ReadString(365808);
				SQLQuery = SQLQuery + StringTable.ReadString(365857) + lcSelectclient + StringTable.ReadString(5646);
				// Ids are read and concatenated in the order given, and repeated ids repeat their
				// text. Reordering or removing an id changes the query.
				SQLQuery += Joinstringtable(365884, 365977, 366066, 366165, 366280, 366371, 366470, 366571, 366672, 366775,
					366884, 366973, 367062, 367163, 367256, 367357, 367462, 367587, 367696, 367830,
					367913, 367960, 368112, 368195, 172944, 368248, 367913, 368323, 368473, 367960,
					368623, 368195, 172944, 368732, 367913, 368323, 368823, 367960, 368981, 368195,
					172944, 369145, 346731, 369224, 369374, 347370, 168366, 369455, 346731, 369528,
					369676, 369224, 369824, 347370, 168366, 369931, 346731, 369528, 370020, 369224,
					370176, 347370, 168366, 370340, 346731, 370417, 369374, 369224, 370567, 347370,
					168366, 370654);

				// The two alternatives differ only at some positions. Edits must keep the paired
				// lists aligned, here and in each llOnmarket block below.
				if (llOnmarket)
				{
					SQLQuery += Joinstringtable(161597, 370723, 370863, 371003, 371145, 371244, 371384, 371530, 371672, 345492, 161903, 371777);
				}
				else
				{
					SQLQuery += Joinstringtable(161597, 370723, 371842, 371003, 371990, 371244, 372146, 371530, 372300, 345492, 161903, 371777);
				}

				SQLQuery += Joinstringtable(372466, 372503, 372602, 372655, 372811, 372973, 373078, 373238, 373394, 373556,
					373661, 373821, 345492, 372602, 372655, 373872, 372973, 374028, 373238, 374182,
					373556, 374338, 373821, 374492, 374605, 374654, 374727, 374905, 205137, 176074,
					375014, 375101, 375174, 375350, 374727, 375526, 205137, 176074, 375662, 375101,
					374727, 374905, 205137, 176074, 375739, 314486, 170848, 375812, 374605, 374654,
					375899, 374905, 205137, 176074, 375014, 375101, 376077, 376253, 375899, 375526,
					205137, 176074, 375662, 375101, 375899, 374905, 205137, 176074, 375739, 314486,
					170848, 376429, 374605, 374654, 374727, 374905, 375899, 376516, 205137, 176074,
					376631, 375101, 375174, 375350, 374727, 375526, 376077, 376720, 375899, 376902,
					205137, 176074, 375662, 375101, 374727, 374905, 375899, 376516, 205137, 176074,
					375739, 314486, 170848, 377044, 374605, 374654, 374727, 374905, 205137, 176074,
					375014, 375101, 375174, 377133, 374727, 377317, 205137, 176074, 375662, 375101,
					374727, 374905, 205137, 176074, 375739, 314486, 170848, 377509, 374605, 374654,
					375899, 374905, 205137, 176074, 375014, 375101, 376077, 377590, 375899, 377774,
					205137, 176074, 375662, 375101, 375899, 374905, 205137, 176074, 375739, 314486,
					170848, 377966, 374605, 374654, 374727, 374905, 375899, 376516, 205137, 176074,
					376631, 375101, 375174, 377133, 374727, 377317, 376077, 378047, 375899, 378237,
					205137, 176074, 375662, 375101, 374727, 374905, 375899, 376516, 205137, 176074,
					375739, 314486, 378439, 378500, 378585, 378608, 2038, 378701, 378764, 378932,
					379031, 379199, 379304, 379373, 379446, 220952, 379525, 379604, 379796, 379921,
					380006, 380095);

				if (llOnmarket)
				{
					SQLQuery += Joinstringtable(380192, 380275, 380461, 380647, 380835, 193714, 193803, 380981, 381068, 380647, 381151, 193714, 193803, 381270, 381353);
				}
				else
				{
					SQLQuery += Joinstringtable(380192, 380275, 381428, 380647, 381622, 193714, 193803, 380981, 381068, 380647, 381151, 193714, 193803, 381270, 381824);
				}

				SQLQuery += Joinstringtable(379525, 381899, 382091, 379921, 380006, 382206);

				if (llOnmarket)
				{
					SQLQuery += Joinstringtable(380192, 382303, 382489, 382675, 380835, 193714, 193803, 380981, 381068, 382675, 381151, 193714, 193803, 381270, 382863);
				}
				else
				{
					SQLQuery += Joinstringtable(382936, 383021, 383209, 383405, 383595, 383799, 208508, 383890, 208833, 383405, 383979, 383799, 208508, 384100, 381824);
				}

				SQLQuery += Joinstringtable(384185, 384246, 384313, 2290, 220952, 379525, 381899, 382091, 379921, 380006, 382206);

				if (llOnmarket)
				{
					SQLQuery += Joinstringtable(382936, 383021, 384366, 383405, 384554, 383799, 208508, 383890, 208833, 383405, 383979, 383799, 208508, 384100, 382863);
				}
				else
				{
					SQLQuery += Joinstringtable(384702, 384789, 384979, 385177, 385369, 385575, 385668, 385765, 385858, 385177, 385945, 385575, 385668, 386068, 381824);
				}

				SQLQuery += StringTable.ReadString(384185);

				if (llOnmarket)
				{
					SQLQuery += Joinstringtable(384702, 386157, 386347, 386537, 386729, 385575, 385668, 386879, 208833, 386970, 383979, 383799, 208508, 384100, 387160);
				}
				else
				{
					SQLQuery += Joinstringtable(384702, 386157, 387237, 386537, 387435, 385575, 385668, 386879, 385858, 386537, 385945, 385575, 385668, 387641, 381824);
				}

				SQLQuery += Joinstringtable(222566, 387728, 387765, 387794, 387861, 387906, 387981, 388092, 388213, 388322,
					388423, 388524, 388623, 388423, 388724, 388825, 388944, 389074, 389240, 389414,
					389576, 389730, 389884, 390080, 390121, 141491, 390228, 390396, 390574, 390687,
					390863, 391031, 391209, 391322, 391498, 391553, 141491, 390228, 391600, 390574,
					391768, 390863, 391934, 391209, 392102, 391498, 392268, 389074, 389240, 389414,
					389576, 389730, 392398, 392598, 392703, 392792, 392877, 392966, 393087, 393208,
					393301, 393410, 393505, 393614, 393703, 393794);

				SQLQuery += tnMarkethistory == 0 ? StringTable.ReadString(393964) : StringTable.ReadString(393919);

				if (loLdcommon.glEnablesecurity == true)
				{
					SQLQuery += StringTable.ReadString(393995);
				}

				SQLQuery = SQLQuery + StringTable.ReadString(394072) + lcViewfilter + StringTable.ReadString(375);
				SQLQuery += StringTable.ReadString(394131);
				// The first part's conditions go in this order: trade filter, exchange, book type,
				// settlement, firm, branch, then caller text, date and client.
				SQLQuery = SQLQuery + lcTradefilter + lcExchangewherecondition;
				SQLQuery = SQLQuery + lcBooktypewherecondition + lcSettlementwherecondition + lcFirmwherecondition + subbranchhowithfirmnumber;
				SQLQuery = SQLQuery + tcMainstring + tcSubstring + lcDatewherecondition + lcClientcondition + StringTable.ReadString(5646);

				if (loLdcommon.glEnablesecurity == true)
				{
					SQLQuery = SQLQuery + StringTable.ReadString(394204) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
					SQLQuery = SQLQuery + StringTable.ReadString(394289) + loLdcommon.gcUserid + StringTable.ReadString(375);
					SQLQuery += StringTable.ReadString(394370);
					SQLQuery += StringTable.ReadString(394483);
				}

				SQLQuery += Joinstringtable(394651, 394746, 394833, 394930);
				// The result of Loginoperatorfilter is appended directly after resource 5646.
				SQLQuery = SQLQuery + StringTable.ReadString(5646) + loLdcommon.Loginoperatorfilter(StringTable.ReadString(395019), StringTable.ReadString(395032), 1, true);
				SQLQuery += Joinstringtable(395045, 395140, 395231, 395340, 395441);

				if (tnMarkethistory == 1)
				{
					SQLQuery = SQLQuery + StringTable.ReadString(395524) + tdMarketdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				}

				SQLQuery += StringTable.ReadString(395597);

				// The product filter is used only when non-empty. Each 30982 is replaced by 395697
				// here, and by 400947 in the second part.
				if (!string.IsNullOrEmpty(tcProductfilter))
				{
					SQLQuery = SQLQuery + StringTable.ReadString(395646) + EscapeFilterList(tcProductfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(395697)) + StringTable.ReadString(5720);
				}

				SQLQuery += Joinstringtable(395744, 395763, 395808, 395853, 395910, 395975, 396024, 396077, 396130, 396173);

				if (llOsonly)
				{
					SQLQuery += Joinstringtable(396218, 396235, 396266, 396402, 396469, 396605, 396678, 396715, 396756);
				}

				SQLQuery += Joinstringtable(160170, 396793);
				SQLQuery = SQLQuery + StringTable.ReadString(396838) + lcSelectclientcode + StringTable.ReadString(5646);
				SQLQuery += Joinstringtable(396861, 396974, 397085, 397178, 397287, 397370, 397463, 397586, 397709, 397748,
					397900, 2290, 338294, 398013, 397709, 398084, 397900, 2290, 338294, 398268,
					397709, 398341, 397900, 2290, 338294, 398499, 397709, 398572, 397900, 2290,
					338294, 398912, 397709, 398993, 397900, 2290, 338294, 399439, 399510, 399668);

				// The second part uses the lcViewname versions of the filters and
				// subbranchhowithtrfirmnum. Here the trade filter comes after the branch term, not
				// before the exchange term.
				SQLQuery = SQLQuery + StringTable.ReadString(399757) + lcViewexchangewherecondition;
				SQLQuery = SQLQuery + lcViewbooktypewherecondition + lcViewsettlementwherecondition + lcViewfirmwherecondition + subbranchhowithtrfirmnum + lcViewtradefilter;
				SQLQuery = SQLQuery + tcMainstring + tcSubstring + lcViewdatewherecondition + lcViewclientcondition + StringTable.ReadString(5646);
				SQLQuery += Joinstringtable(400079, 400206, 400325, 400442, 400553, 400654, 400751);

				if (!string.IsNullOrEmpty(tcProductfilter))
				{
					SQLQuery = SQLQuery + StringTable.ReadString(400866) + EscapeFilterList(tcProductfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(400947)) + StringTable.ReadString(5720);
				}

				SQLQuery += Joinstringtable(395744, 401024, 401099, 401174, 401233, 401300, 395975, 401383, 401438, 160170,
					401511, 401560, 401655, 401756, 401857, 401976);
				SQLQuery = SQLQuery + StringTable.ReadString(402043) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				SQLQuery += Joinstringtable(402126, 402215, 402260, 402341, 402374, 402483, 402600);
				SQLQuery = SQLQuery + StringTable.ReadString(402673) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				SQLQuery += Joinstringtable(402760, 402855, 402954, 402997, 403064, 403079, 403100, 403278, 403442, 403469,
					403552, 403607, 403722, 403825, 403928, 404110, 404231, 404324, 404417, 404510,
					404603, 404708, 404813, 404844, 404957, 405066, 405238, 405349, 405412, 405544,
					405680, 405842, 406062, 406344, 406435, 406595, 406763, 406927, 407101, 407265,
					379304, 379373, 407427, 6504, 407488, 407527, 404813, 404844, 407600, 407709,
					407879, 405349, 405412, 408004, 408140, 408306, 408520, 408818, 408911, 409077,
					409251, 409421, 409601, 409771, 379304, 409939, 407427, 6504, 8631, 410014,
					404813, 404844, 410075, 407709, 407879, 405349, 405412, 410184, 410320, 408306,
					408520, 408818, 408911, 409077, 409251, 409421, 409601, 409771, 379304, 409939,
					407427, 6504, 8631, 410486, 404813, 410547, 410662, 410779, 410888, 405349,
					411015, 411231, 411375, 411545, 411701, 406344, 411999, 412163, 412335, 412503,
					412681, 412849, 379304, 409939, 407427, 6504, 413015, 413048, 404813, 404844,
					413103, 405066, 405238, 405349, 405412, 413210, 413344, 405842, 406062, 406344,
					406435, 406595, 406763, 406927, 407101, 407265, 379304, 379373, 407427, 6504,
					407488, 413504, 378585, 413563, 413654, 413691, 413782, 387765, 413819, 413856,
					413901, 413994, 414077, 414174, 414283, 414376, 414477, 414574, 414669, 414750,
					414831, 414924, 415009, 415102, 415199, 415316, 415417, 415542, 415643, 415744,
					415829, 415922, 416019, 416120, 416205, 416318, 416415, 416508, 416605, 416735,
					416865, 416966, 417083, 417186, 417303, 417400, 417501, 417645, 417680, 417785,
					29602, 417979, 418078, 417645, 417680, 418143, 29602, 417979, 418399, 417645,
					417680, 417785, 29602, 417979, 418474, 418608, 418683, 418798, 418936, 419070,
					419200, 419346, 419476, 419614, 419756, 419914, 420031, 420167, 420252, 420371);
				SQLQuery = SQLQuery + StringTable.ReadString(420446) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				SQLQuery += Joinstringtable(420515, 420642, 420665, 420708, 420749);

				// The adapter is stored on loLdcommon so that the finally block can dispose it on
				// every path.
				loLdcommon.moDataadapter = new OracleDataAdapter(SQLQuery, loLdcommon.gcConn);
				// There is no row-count check on the main result, so zero rows come back as an
				// empty table, not null.
				int recordsaffected1 = loLdcommon.moDataadapter.Fill(dtgt);

				// The connection is closed before returning, and finally then disposes it and sets
				// it to null.
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				SQLQuery = null;
				// Only the preliminary table is cleared and disposed. dtgt stays alive for the
				// caller.
				globdt?.Rows?.Clear();
				globdt?.Dispose();
				// Return our now populated Table to the calling routine
				return dtgt;

			}
			catch (Exception exc)
			{
				int linenum = 0;
				// The line number is searched for only when pattern 12078 matches past index 0.
				// The text after marker 12089, plus 6 characters, is parsed for leading digits. If
				// the marker is absent, IndexOf returns -1 and parsing starts at index 5. If no
				// digits are found, TryParse leaves linenum at 0.
				if (System.Text.RegularExpressions.Regex.IsMatch(exc.StackTrace, StringTable.ReadString(12078)))
				{
					if (System.Text.RegularExpressions.Regex.Match(exc.StackTrace, StringTable.ReadString(12078)).Index > 0)
					{
						int.TryParse(System.Text.RegularExpressions.Regex.Match(exc.StackTrace.Substring(exc.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out linenum);
					}
				}

				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + exc.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + linenum.ToString();

				loLdcommon.WriteToErrorLog(StringTable.ReadString(420800), exc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), SQLQuery);
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				return null;
			}
			finally
			{
				// Runs after every return in the try and catch blocks. The caller's adapter and
				// connection are always disposed and left null.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}
		}

		/// <summary>
		/// Concatenates the StringTable entries in argument order; an empty argument list returns
		/// an empty string. For example, ids (a, b, a) give the text of a, then b, then a again.
		/// </summary>
		private static string Joinstringtable(params int[] tnStringids)
		{
			string lcResult = string.Empty;

			foreach (int lnStringid in tnStringids)
			{
				lcResult += StringTable.ReadString(lnStringid);
			}

			return lcResult;
		}
	}

}
