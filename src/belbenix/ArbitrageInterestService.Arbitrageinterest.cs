/*
 * Builds and runs the arbitrage interest query for a date range on the session's connection. A
 * first query for the firm yields a row whose flag column picks between two forms of most later
 * parts. The main SQL is then joined from string-table texts in a fixed order, with the dates, the
 * financial year, the exchange code and the firm and client filters spliced in as text. Parts are
 * switched on or off by the credit-interest, exclude, set-off and margin arguments. The rows come
 * back as a table named popinthead, or null with the reason in gcErrormessage.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
using System.Reflection;
using Business;
using Resources;
using Oracle.ManagedDataAccess.Client;
namespace belbenix
{
	public partial class ArbitrageInterestService : BllDisposable
	{
		/// <summary>
		/// tnCreditInterest 1 picks the credit-interest select texts, tnExcludefo 1 adds one
		/// condition to each part, and tnSetoff 0 limits each part to tcExchangecode.
		/// tnIncludemargin 1 adds two more parts before the closing text. The firm and client
		/// filters are lists joined by the separator text the string table holds, and a blank list
		/// leaves its filter out.
		/// </summary>
		public DataTable Arbitrageinterest(int tnCreditInterest, DateTime tdIntstartdate, DateTime tdIntenddate, int tnExcludefo, int tnSetoff, string tcExchangecode, int tnIncludemargin,string tcFirmFilter,string tcClientfilter, Ldcommon.ldclasslibrary loLdcommon)
		{
			// Declared before the try so the catch can log the SQL as far as it was built.
			string lcStringToExecute = null;
			try {
				// The caller must open the connection. Even this early return passes through the
				// finally block, which disposes the connection.
				if ((loLdcommon.gcConn.State != ConnectionState.Open)) {
					loLdcommon.gcErrormessage = ("Connection Failure.Pls try after some time.");
					return null;
				}
				// A 32-bit process on a 64-bit system is refused before any query runs, and the
				// connection is closed.
				if ((Environment.Is64BitOperatingSystem == true)) {
					if ((Environment.Is64BitProcess == false)) {
						loLdcommon.gcErrormessage = "Environment:64-bit operating system is available- Kindly change acConne" +
						"ctionString to 'x64' target.";
						if ((loLdcommon.gcConn.State == ConnectionState.Open)) {
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}
				DataTable loDatatable = new DataTable();
				// The first query is four string-table texts, with the session's firm number
				// spliced in as text between the last two.
				lcStringToExecute = StringTable.ReadString(1898547);
				lcStringToExecute += StringTable.ReadString(1898668);
				lcStringToExecute += StringTable.ReadString(1725227);
				lcStringToExecute = (lcStringToExecute + StringTable.ReadString(1725306) + loLdcommon.gcFirmnumber + StringTable.ReadString(375));
				// The adapter is kept on the session so the finally block can dispose it.
				loLdcommon.moDataadapter = new OracleDataAdapter(lcStringToExecute, loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(loDatatable);
				// With no row there is no flag to choose the SQL by, so the job stops with null.
				// The later Rows[0] reads rely on this check.
				if ((loDatatable.Rows.Count == 0)) {
					loLdcommon.gcErrormessage = ("No Records Found");
					if ((loLdcommon.gcConn.State == ConnectionState.Open)) {
						loLdcommon.gcConn.Close();
					}
					loDatatable?.Dispose();
					loDatatable = null;
					return null;
				}
				// The four firm filters and the two client filters stay empty, and add nothing to
				// the SQL, when their list is blank.
				String FirmFilter1=String.Empty;
				String FirmFilter2=String.Empty;
				String FirmFilter3=String.Empty;
				String FirmFilter4=String.Empty;
				string lcSeparator = StringTable.ReadString(30982);
				string lcFilterEnd = StringTable.ReadString(31026);
				// A null filter throws on Trim and ends in the catch, which returns null.
				if(tcFirmFilter.Trim()!=String.Empty)
				{
					// Quotes are doubled, the SQL form of a quote inside a literal, before each
					// separator is swapped for this filter's joiner. The result sits between the
					// filter's own opening text and the shared closing text.
					string lcFirmFilter = tcFirmFilter.Replace("'", "''");

					// Each firm filter has its own opening and joiner texts because it goes into a
					// different part. FirmFilter1 goes into the main part and the second margin
					// part, FirmFilter3 into the first margin part, and FirmFilter2 and
					// FirmFilter4 into the final part.
					FirmFilter1 = StringTable.ReadString(1898793) + lcFirmFilter.Replace(lcSeparator, StringTable.ReadString(1898844)) + lcFilterEnd;

					FirmFilter2 = StringTable.ReadString(1898893) + lcFirmFilter.Replace(lcSeparator, StringTable.ReadString(1898948)) + lcFilterEnd;

					FirmFilter3 = StringTable.ReadString(1899001) + lcFirmFilter.Replace(lcSeparator, StringTable.ReadString(1899068)) + lcFilterEnd;

					FirmFilter4 = StringTable.ReadString(1899131) + lcFirmFilter.Replace(lcSeparator, StringTable.ReadString(653355)) + lcFilterEnd;
				}
				String ClientFilter=String.Empty;
				String ClientFilter2=String.Empty;
				if(tcClientfilter.Trim()!=String.Empty)
				{
					string lcClientfilter = tcClientfilter.Replace("'", "''");
					// ClientFilter goes into the main part and ClientFilter2 into both margin
					// parts. The final part takes neither.
					ClientFilter = StringTable.ReadString(1899184) + lcClientfilter.Replace(lcSeparator, StringTable.ReadString(896822)) + lcFilterEnd;
					ClientFilter2 = StringTable.ReadString(49008) + lcClientfilter.Replace(lcSeparator, StringTable.ReadString(49069)) + lcFilterEnd;
				}
				DataTable loResultTable = new DataTable();
				// Both dates are turned into text once, by the format the string table holds, and
				// spliced into each part that needs them.
				string lcDateFormat = StringTable.ReadString(435);
				string lcStartDate = tdIntstartdate.ToString(lcDateFormat);
				string lcEndDate = tdIntenddate.ToString(lcDateFormat);
				// The financial year comes from the session's number, not from the dates.
				string lcFinancialyear = loLdcommon.gnFinancialyear.ToString();
				// The name of the flag column that is read from the first query's row.
				string lcFlagColumn = StringTable.ReadString(1903764);
				// A null exchange code stays null and adds nothing where it is spliced in.
				string lcExchangecode = tcExchangecode?.Replace("'", "''");

				// The opening of the statement, joined in this order by ReadSql.
				lcStringToExecute = ReadSql(1899231, 1899336, 1899433, 1899542, 1899655, 1899760, 1899857, 1899978, 1900099,
					1900204, 1900301, 1900390, 1900495, 1900596, 1900701, 1900806, 1900927, 1901057, 1901104, 1901240,
					221353, 1901430, 1901578, 179060, 179137, 1901708, 384185);
				//Beginning- select statement for handling Credit Interest
				if ((tnCreditInterest == 1)) {
					// Only the value 1 selects these texts; any other value takes the two-text
					// form below.
					lcStringToExecute += ReadSql(1901793, 142145, 1901975, 1902115, 379304, 379373, 1902236, 1902313);
				} else {
					lcStringToExecute += ReadSql(172944, 1902398);
				}
				//End- select statement for handling Credit Interest
				lcStringToExecute += ReadSql(1902481, 1902673, 1902782, 1902883, 1903006, 1903133, 1903232, 1903333, 1903469, 1903641);
				// The flag is tested as a double here and as a 16-bit integer below. Zero takes
				// the first form each time.
				if (Convert.ToDouble(loDatatable.Rows[0][lcFlagColumn]) == 0d) {
					lcStringToExecute += ReadSql(1903795, 1903886);
				} else {
					lcStringToExecute += ReadSql(1903795, 1904066);
				}
				lcStringToExecute += ReadSql(1904183, 1904276, 1904361, 1904438, 1904531, 1904620, 1904713, 1904806, 1904915,
					1905032, 1905139, 1905246, 1905355, 1905456, 1905579);
				// The end date is spliced into the shared part that comes before the flag-chosen
				// main part.
				lcStringToExecute += StringTable.ReadString(1905706) + lcEndDate + StringTable.ReadString(1905811);
				lcStringToExecute += ReadSql(1905848, 1905913, 1906022, 1906079, 1906190);

				// Both forms build the same chain of sub-selects around the start date, but they
				// place FirmFilter1 and ClientFilter differently. The zero form adds both after
				// the financial year. The other form puts FirmFilter1 after the end date and
				// ClientFilter after a text of its own.
				if (Convert.ToInt16(loDatatable.Rows[0][lcFlagColumn]) == 0) {
					lcStringToExecute += ReadSql(1906324, 257423);
					lcStringToExecute += StringTable.ReadString(1906415) + lcStartDate + StringTable.ReadString(1906512);
					lcStringToExecute += StringTable.ReadString(1906557) + lcStartDate + StringTable.ReadString(15492);
					lcStringToExecute += ReadSql(1906618, 1906705, 345492, 1906784, 1906859, 346731);
					lcStringToExecute += StringTable.ReadString(1906922) + lcStartDate + StringTable.ReadString(1907027);
					lcStringToExecute += ReadSql(74556, 1907072, 559745, 143497, 185432, 224188, 168315, 62803, 1907214, 346731);
					lcStringToExecute += StringTable.ReadString(1906922) + lcStartDate + StringTable.ReadString(1907027);
					lcStringToExecute += ReadSql(74556, 1907293, 1907435, 143497, 185432, 224188, 168315, 1907562, 1907643, 1907722);
					lcStringToExecute += StringTable.ReadString(1907797) + lcEndDate + StringTable.ReadString(15492);
					lcStringToExecute += StringTable.ReadString(1907876) + lcFinancialyear + StringTable.ReadString(5646);
					lcStringToExecute += FirmFilter1 + ClientFilter;
					lcStringToExecute += ReadSql(1907943, 1908115);
					// These two optional conditions are added the same way in every part:
					// tnExcludefo 1 appends one text, and tnSetoff 0 appends a test against the
					// escaped exchange code.
					if (tnExcludefo == 1) {
						lcStringToExecute += StringTable.ReadString(1908251);
					}
					if (tnSetoff == 0) {
						lcStringToExecute += StringTable.ReadString(1908362) + lcExchangecode + StringTable.ReadString(375);
					}
					// The tail of the part splices in the start date twice before its closing
					// texts.
					lcStringToExecute += ReadSql(395744, 1908411, 378585);
					lcStringToExecute += StringTable.ReadString(1908458) + lcStartDate + StringTable.ReadString(1906512);
					lcStringToExecute += StringTable.ReadString(832930) + lcStartDate + StringTable.ReadString(15492);
					lcStringToExecute += ReadSql(1908541, 1908614, 387765, 1621537, 1908679);
				} else {
					lcStringToExecute += ReadSql(1906324, 257423);
					lcStringToExecute += StringTable.ReadString(1906415) + lcStartDate + StringTable.ReadString(1906512);
					lcStringToExecute += StringTable.ReadString(1906557) + lcStartDate + StringTable.ReadString(15492);
					lcStringToExecute += ReadSql(345492, 260609, 1908702, 1908850, 1908996, 1909097, 598219, 1909190, 1064984, 1906859, 346731);
					lcStringToExecute += StringTable.ReadString(1906922) + lcStartDate + StringTable.ReadString(1907027);
					lcStringToExecute += ReadSql(74556, 1907072, 559745, 143497, 185432, 224188, 168315, 62803, 1907214, 346731);
					lcStringToExecute += StringTable.ReadString(1906922) + lcStartDate + StringTable.ReadString(1907027);
					lcStringToExecute += ReadSql(74556, 1907293, 1907435, 143497, 185432, 224188, 168315, 1907562, 1907643, 1907722);
					lcStringToExecute += StringTable.ReadString(1907797) + lcEndDate + StringTable.ReadString(15492) + FirmFilter1;
					lcStringToExecute += StringTable.ReadString(1907876) + lcFinancialyear + StringTable.ReadString(5646);
					lcStringToExecute += StringTable.ReadString(1909279) + ClientFilter;
					lcStringToExecute += ReadSql(1909378, 1909469);
					if (tnExcludefo == 1) {
						lcStringToExecute += StringTable.ReadString(1908251);
					}
					if (tnSetoff == 0) {
						lcStringToExecute += StringTable.ReadString(1908362) + lcExchangecode + StringTable.ReadString(375);
					}
					lcStringToExecute += ReadSql(395744, 1908411, 378585);
					lcStringToExecute += StringTable.ReadString(1908458) + lcStartDate + StringTable.ReadString(1906512);
					lcStringToExecute += StringTable.ReadString(832930) + lcStartDate + StringTable.ReadString(15492);
					lcStringToExecute += ReadSql(387765, 2038, 1909609, 1909745, 1909879, 1909968, 2290, 2335, 1910049, 1908679);
				}

				// With margin, two parts are added, each opened by the same text and shaped by the
				// flag. The first part filters by FirmFilter3 and ClientFilter2, and the second by
				// FirmFilter1 and ClientFilter2.
				if (tnIncludemargin == 1) {
					lcStringToExecute += StringTable.ReadString(764458);
					if (Convert.ToInt16(loDatatable.Rows[0][lcFlagColumn]) == 0) {
						lcStringToExecute += ReadSql(1910086, 5887);
						lcStringToExecute += StringTable.ReadString(1910179) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(1051378) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(1910264, 1910339, 6504, 1910406, 1910469, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1910613, 1910743, 170793, 170848, 1910858, 781994, 1910905, 1910974, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1911041, 1911171, 170793, 170848, 1910858, 781994, 1911286, 1911355, 1911422);
						lcStringToExecute += StringTable.ReadString(1911554) + lcEndDate + StringTable.ReadString(15492) + FirmFilter3;
						lcStringToExecute += StringTable.ReadString(1907876) + lcFinancialyear + StringTable.ReadString(5646);
						lcStringToExecute += ReadSql(1911631, 1911742, 1911855);
						lcStringToExecute += StringTable.ReadString(1911960) + ClientFilter2;
						lcStringToExecute += StringTable.ReadString(1912035);
						if (tnExcludefo == 1) {
							lcStringToExecute += StringTable.ReadString(1908251);
						}
						if (tnSetoff == 0) {
							lcStringToExecute += StringTable.ReadString(1908362) + lcExchangecode + StringTable.ReadString(375);
						}
						lcStringToExecute += ReadSql(1912114, 395744, 1912223, 378585);
						lcStringToExecute += StringTable.ReadString(1908458) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(832930) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(1908541, 1908614, 387765, 1621537, 1908679);
					} else {
						lcStringToExecute += ReadSql(1910086, 5887);
						lcStringToExecute += StringTable.ReadString(1910179) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(1051378) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(6504, 224828, 1912284, 1912422, 1912558, 1912649, 391553, 1912732, 482511, 1910469, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1910613, 1910743, 170793, 170848, 1910858, 781994, 1910905, 1910974, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1911041, 1911171, 170793, 170848, 1910858, 781994, 1911286, 1911355, 1911422);
						lcStringToExecute += StringTable.ReadString(1911554) + lcEndDate + StringTable.ReadString(15492) + FirmFilter3;
						lcStringToExecute += StringTable.ReadString(1907876) + lcFinancialyear + StringTable.ReadString(5646);
						lcStringToExecute += StringTable.ReadString(1911742) + ClientFilter2;
						lcStringToExecute += ReadSql(1911855, 1911631);
						if (tnExcludefo == 1) {
							lcStringToExecute += StringTable.ReadString(1908251);
						}
						if (tnSetoff == 0) {
							lcStringToExecute += StringTable.ReadString(1908362) + lcExchangecode + StringTable.ReadString(375);
						}
						lcStringToExecute += ReadSql(1912114, 1911960, 1912035, 395744, 1912811, 5887);
						lcStringToExecute += StringTable.ReadString(1910179) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(1051378) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(6504, 224828, 1912284, 1912422, 1912558, 1912649, 391553, 1912732, 482511, 1912874);
					}
					// The second margin part, opened by the same text as the first.
					lcStringToExecute += StringTable.ReadString(764458);
					if (Convert.ToInt16(loDatatable.Rows[0][lcFlagColumn]) == 0) {
						lcStringToExecute += ReadSql(1910086, 5887);
						lcStringToExecute += StringTable.ReadString(1910179) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(1051378) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(1910264, 1910339, 6504, 1910406, 1910469, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1910613, 1910743, 170793, 170848, 1910858, 781994, 1910905, 1910974, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						// In the zero form this part takes two texts of its own where the first
						// margin part has shared ones.
						lcStringToExecute += ReadSql(1347140, 1911041, 1911171, 170793, 170848, 261129, 781994, 488459, 1911355, 1911422);
						lcStringToExecute += StringTable.ReadString(1911554) + lcEndDate + StringTable.ReadString(15492) + FirmFilter1;
						lcStringToExecute += StringTable.ReadString(1907876) + lcFinancialyear + StringTable.ReadString(5646);
						lcStringToExecute += StringTable.ReadString(1912899);
						if (tnExcludefo == 1) {
							lcStringToExecute += StringTable.ReadString(1908251);
						}
						if (tnSetoff == 0) {
							lcStringToExecute += StringTable.ReadString(1908362) + lcExchangecode + StringTable.ReadString(375);
						}
						// Here the client filter follows the optional conditions rather than the
						// financial year.
						lcStringToExecute += ClientFilter2;
						lcStringToExecute += ReadSql(1911855, 1913008, 1911960, 1912035, 1913123, 395744, 1912223, 378585);
						lcStringToExecute += StringTable.ReadString(1908458) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(832930) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(1908541, 1908614, 387765, 1621537, 1908679);
					} else {
						lcStringToExecute += ReadSql(1910086, 5887);
						lcStringToExecute += StringTable.ReadString(1910179) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(1051378) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(1910264, 1910339, 6504, 1910406, 1910469, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1910613, 1910743, 170793, 170848, 1910858, 781994, 1910905, 1910974, 588259);
						lcStringToExecute += StringTable.ReadString(1910520) + lcStartDate + StringTable.ReadString(1907027);
						lcStringToExecute += ReadSql(1347140, 1911041, 1911171, 170793, 170848, 1910858, 781994, 1911286, 1911355, 1911422);
						lcStringToExecute += StringTable.ReadString(1911554) + lcEndDate + StringTable.ReadString(15492) + FirmFilter1;
						lcStringToExecute += StringTable.ReadString(1907876) + lcFinancialyear + StringTable.ReadString(5646);
						lcStringToExecute += ReadSql(1911742, 1911855);
						lcStringToExecute += StringTable.ReadString(1912899) + ClientFilter2;
						lcStringToExecute += ReadSql(1911960, 1912035);
						if (tnExcludefo == 1) {
							lcStringToExecute += StringTable.ReadString(1908251);
						}
						if (tnSetoff == 0) {
							lcStringToExecute += StringTable.ReadString(1908362) + lcExchangecode + StringTable.ReadString(375);
						}
						lcStringToExecute += ReadSql(1913123, 395744, 1912223, 378585);
						lcStringToExecute += StringTable.ReadString(1908458) + lcStartDate + StringTable.ReadString(1906512);
						lcStringToExecute += StringTable.ReadString(832930) + lcStartDate + StringTable.ReadString(15492);
						lcStringToExecute += ReadSql(387765, 2038, 1909609, 1909745, 1909879, 1909968, 2290, 2335, 1910049, 1908679);
					}
					// Both branches end with the same text, so the final part follows it either
					// way.
					lcStringToExecute += StringTable.ReadString(1913228);
				} else {
					lcStringToExecute += StringTable.ReadString(1913228);
				}

				// The final part takes the date range again and filters by FirmFilter2 and
				// FirmFilter4, with no client filter.
				lcStringToExecute += StringTable.ReadString(1913259) + lcStartDate + StringTable.ReadString(1913342);
				lcStringToExecute += StringTable.ReadString(1913385) + lcEndDate + StringTable.ReadString(15492);
				lcStringToExecute += ReadSql(766228, 1913468, 1913533, 46884, 1913468, 1913592, 1913699, 1913778, 1913869, 1913958,
					1914037, 1914124, 1914215, 1914310, 1914407, 1914520, 1914641, 1914754, 1914855, 1914970);
				lcStringToExecute += StringTable.ReadString(1915047) + FirmFilter2 + StringTable.ReadString(5646);
				lcStringToExecute += StringTable.ReadString(1915128);
				lcStringToExecute += StringTable.ReadString(1915223) + FirmFilter4;
				lcStringToExecute += ReadSql(395744, 1915310, 1915379, 1915500, 1915589, 1915672, 1915761);
				lcStringToExecute += StringTable.ReadString(1915878) + lcStartDate + StringTable.ReadString(1913342);
				lcStringToExecute += StringTable.ReadString(1915967) + lcEndDate + StringTable.ReadString(15492);
				lcStringToExecute += StringTable.ReadString(1916056);
				// A new adapter runs the full statement, and the session's field now holds it for
				// the finally block.
				loLdcommon.moDataadapter = new OracleDataAdapter(lcStringToExecute, loLdcommon.gcConn);
				int vnTotalRecs = loLdcommon.moDataadapter.Fill(loResultTable);
				loResultTable.TableName = "popinthead";
				// On success gcErrormessage holds the row count, so it is not empty even then.
				loLdcommon.gcErrormessage = ("Feed count = " + loResultTable.Rows.Count.ToString());
				if ((loLdcommon.gcConn.State == ConnectionState.Open)) {
					loLdcommon.gcConn.Close();
				}
				// DefaultView.ToTable returns a new table in view order. No filter or sort is set,
				// so every row comes back, under the name popinthead.
				return loResultTable.DefaultView.ToTable();
			} catch (Exception ex) {
				// When the pattern the string table holds matches the stack trace past its start,
				// the text from six characters after another marker onward is kept as the place of
				// the error. Otherwise that place stays empty.
				string lcOcrent = string.Empty;
				if ((Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))) {
					if ((Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)) {
						lcOcrent = Convert.ToString(ex.StackTrace.Substring((ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6)));
					}
				}
				// The message joins the exception's text, this method's name and that place.
				loLdcommon.gcErrormessage = ("Error occured in Method " + (ex.Message + (Environment.NewLine + ("Exception trace " +
				(MethodBase.GetCurrentMethod().Name + (" Ocrence occured near " + lcOcrent))))));
				// The log gets the SQL as far as it was built, which shows how far the assembly
				// got before the failure.
				loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcStringToExecute);
				// The connection is closed here when the catch runs, and the finally block still
				// disposes it.
				if ((loLdcommon.gcConn.State == ConnectionState.Open)) {
					loLdcommon.gcConn.Close();
				}
				return null;
			} finally {
				// Runs on every exit, including the early returns. The adapter and connection are
				// disposed and both fields are set to null, so the session has no connection
				// afterwards and needs a new one for any further call.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}

		/// <summary>
		/// Joins the texts of the given ids in order. The order matters because each text continues
		/// the one before, and no ids give an empty string.
		/// </summary>
		private static string ReadSql(params int[] tnIds)
		{
			string lcText = string.Empty;
			foreach (int lnId in tnIds) {
				lcText += StringTable.ReadString(lnId);
			}
			return lcText;
		}
	}
}
