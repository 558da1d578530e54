/*
 * Builds several Oracle queries from fragments in StringTable, runs them on the caller's open
 * connection, and returns a new DataTable of client rows for a period that ends on
 * tdTransactiondate and starts tnTotaldays earlier. Two lookup queries come first. Their results
 * set a 0/1 flag and a group string, and supply the text template used to fill one column of each
 * returned row. A final pass fills that column from the template. All state lives on loLdcommon:
 * gcConn, moDataadapter and gcErrormessage. On every path the finally block disposes the adapter
 * and connection and sets both to null, so the caller must supply a fresh connection for the next
 * call.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using Resources;

namespace dalvezo
{
	public partial class AtombankImporter : Business.BllDisposable
	{
		public DataTable Clientmarkdormant(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnTotaldays, bool tldormant, int tnIncludeInstclient)
		{
			// Declared outside the try so the catch block can log the SQL text that had been built
			// when a failure happened.
			string lcSqlstatement = null;

			try
			{
				// A closed connection is not opened here; the method only reports an error and
				// returns null, and the finally block still disposes the connection.
				if(loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1);
					return null;
				}
				else
				{
					// On a 64-bit OS a 32-bit process is refused. On a 32-bit OS this check is
					// skipped.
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
				}

				DataTable dtPdcscript = new DataTable();

				lcSqlstatement = StringTable.ReadString(1191902);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1191959);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1191974);

				// Each query assigns a new adapter to the shared moDataadapter field, and the
				// finally block disposes whichever adapter is assigned last.
				loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement,loLdcommon.gcConn);

				loLdcommon.moDataadapter.Fill(dtPdcscript);

				// True when the first query returns no rows. It is written into the main query as
				// 0 when true and 1 when false, at both places where it is used.
				bool IsScriptApplied = dtPdcscript.Rows.Count == 0;
			
				DataTable dtClients = new DataTable();
				DataTable dtfmprm = new DataTable();

				lcSqlstatement = StringTable.ReadString(1192081);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1192178);
				// The firm number is joined straight into the SQL text, between a fragment and the
				// closing fragment 375, and this pattern repeats throughout the method.
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1192265) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

				loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement,loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(dtfmprm);

				DataTable dtexg = new DataTable();

				lcSqlstatement = Addstrings(string.Empty, 1192340, 1192451, 1192585, 1192719, 1192842, 1192945, 1193077, 1193122);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1193205) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1193282) + loLdcommon.gcFinancialyear + StringTable.ReadString(375);

				loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement,loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(dtexg);

				// Without a row here there is no group id or template, so the method stops with an
				// error message and null.
				if (dtexg.Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1193351);

					if(loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}

					dtfmprm?.Rows?.Clear();
					dtfmprm?.Dispose();
					dtPdcscript?.Rows?.Clear();
					dtPdcscript?.Dispose();
					dtexg?.Rows?.Clear();
					dtexg?.Dispose();

					return null;
				}

				string instgroupid = string.Empty;
				// Only the first row is read. A null or negative value makes Convert.ToUInt32
				// throw, which lands in the catch block and returns null.
				uint instgroupid1 = Convert.ToUInt32(dtexg.Rows[0][StringTable.ReadString(1193432)]);

				// Value 5 selects one string, values 2, 6, 7, 10 and 11 select a second string,
				// and any other value selects a third.
				switch (instgroupid1)
				{
					case 5:
						instgroupid = StringTable.ReadString(1193457);
						break;
					case 6:
					case 10:
					case 11:
						instgroupid = StringTable.ReadString(1193460);
						break;
					case 2:
						instgroupid = StringTable.ReadString(1193460);
						break;
					case 7:
						instgroupid = StringTable.ReadString(1193460);
						break;
					default:
						instgroupid = StringTable.ReadString(1193467);
						break;	
				}

				lcSqlstatement = string.Empty;
				lcSqlstatement = Addstrings(lcSqlstatement, 1193476, 1193537, 1193673, 315366, 1193784, 1193871, 1193986);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(315419) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement, 1194085, 1194174, 1194281, 560356, 1194443, 1194514, 1194571, 1194711, 455386);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(319994) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement, 1194826, 1194947, 596790, 1195046, 1195117, 1195176, 1195344, 1195498);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1195609) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement, 596790, 1195718, 1195817, 1195870, 1196034, 1196178);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1196279) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement, 402954, 1196386, 494669, 1196481, 1193537, 1193673, 1196550, 1193784, 1193871, 1193986);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(315419) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement, 1196657, 1194174, 1196752);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1196902) + (IsScriptApplied ? 0 : 1);
				lcSqlstatement = Addstrings(lcSqlstatement, 596790, 1196947, 1197020, 1194571, 1194711, 1197085);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(455757) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement += StringTable.ReadString(1197200);
				lcSqlstatement += StringTable.ReadString(1197309);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1197396) + (IsScriptApplied ? 0 : 1);
				lcSqlstatement = Addstrings(lcSqlstatement, 358023, 1197429, 1197496, 1197545, 1197612, 1197760);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1197887) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				// Lower bound of the date window. For example, with tnTotaldays 90 this is 90 days
				// before tdTransactiondate, formatted with the pattern read from id 435.
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1198000) + tdTransactiondate.AddDays(tnTotaldays * -1).ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1198140) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				lcSqlstatement = Addstrings(lcSqlstatement, 1198280, 1198476, 1198670, 1198864, 1199042, 1199232, 1199414, 1199604, 1199792, 1199829, 1199981);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1200119) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1200228) + tdTransactiondate.AddDays(tnTotaldays * -1).ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1200364) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
				lcSqlstatement = Addstrings(lcSqlstatement,
					1200500, 1200674, 1200693, 1200788, 1200895, 1201016, 1201166, 1201344, 1201469, 1201590,
					1201778, 1201905, 1202087, 1202237, 1202377, 1202535, 1202693, 1202839, 1202535, 1202993,
					1202535, 1203135, 1203275, 1203443, 1203643, 1203734, 1203833, 1203934, 1204051, 1204176,
					1204271, 1204372, 1204463, 1204574, 1204677, 1204792, 1204893, 1205006, 1205113, 1205232,
					1205339, 1205483, 1205627, 1205783, 1205939, 1206095, 1206251, 1206407, 1206581, 1206755,
					1206905, 1207055, 1207217, 1207379, 1207529, 1207679, 1207829, 1207979, 1208084, 1208183,
					1208308, 1208435, 1208565, 1208646, 1208794, 1208859, 1209065, 1209255, 1209463, 1209663,
					1209853, 1210051, 1210277, 1210336, 1210466, 1210596, 1210717, 1210842, 1210988, 1211126,
					1211247, 1211372, 1211510, 1211644, 1211769, 1211896, 1212026, 1212156, 1212233, 1212344,
					1212447, 1212552, 1212677, 1212794, 1212863, 1212970, 1213069, 1213174, 1213301, 1213414,
					1213515, 1213661, 1213791, 1213888, 1214009, 1214122, 1214247, 1214383, 1214510, 1214635);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1214760) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement,
					1214855, 1214956, 1215037, 1215144, 1215239, 1215332, 1215445, 1215552, 1215633, 1215740,
					1215843, 1215952, 1216075, 1216209, 1216318, 1216441, 1216583, 1216700, 1216827, 1216981,
					1217094, 1217240, 1217406, 1217519, 1217663, 1217827, 1217948, 1218096, 1218199, 1218302,
					1218415, 1218563, 1218731, 1218861, 1219013, 1219128, 1219231, 1219348, 1219502, 1219672,
					1219789, 1219937);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1220101) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSqlstatement = Addstrings(lcSqlstatement, 1220168, 1220263, 1220334);

				// tldormant switches between two alternative fragments at this point in the query.
				if (tldormant)
				{
					lcSqlstatement += StringTable.ReadString(1220437);
				}
				else
				{
					lcSqlstatement += StringTable.ReadString(1220526);
				}

				// Only the value 0 adds these two fragments; any other value adds nothing.
				if (tnIncludeInstclient == 0)
				{
					lcSqlstatement += StringTable.ReadString(1220583);
					lcSqlstatement += StringTable.ReadString(1220727);
				}

				lcSqlstatement = Addstrings(lcSqlstatement, 1220873, 1202237, 1202377, 1202535, 1202693, 1202839, 1202535, 1202993, 1202535, 1203135, 1203275);
				// tnTotaldays is written into the SQL as a plain integer, separately from the date
				// bounds built above.
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1221023) + tnTotaldays.ToString() + StringTable.ReadString(1221185);
				lcSqlstatement = lcSqlstatement + StringTable.ReadString(1221198) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				lcSqlstatement += StringTable.ReadString(11845);
				lcSqlstatement += StringTable.ReadString(1221321);

				loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(dtClients);

				// Rows are only updated and never removed, so the backward order does not change
				// the result.
				for (int lnClients = dtClients.Rows.Count - 1; lnClients >= 0; lnClients--)
				{
					// Rows with a null or empty value in this column are left as returned by the
					// query.
					if (!string.IsNullOrEmpty(Convert.ToString(dtClients.Rows[lnClients][StringTable.ReadString(1221378)])))
					{
						if (dtexg.Rows.Count == 0 || string.IsNullOrWhiteSpace(Convert.ToString(dtexg.Rows[0][StringTable.ReadString(1221397)])))
						{
							// With no usable template in the first dtexg row, the text is built
							// from fixed pieces plus the row's values, instgroupid, and 365 minus
							// tnTotaldays. For example, tnTotaldays 90 gives 275, and values above
							// 365 give a negative number.
							dtClients.Rows[lnClients][StringTable.ReadString(1221397)] = string.Concat(new string[]
							{
								StringTable.ReadString(1221420),
								Convert.ToString(dtClients.Rows[lnClients][StringTable.ReadString(12925)]),
								StringTable.ReadString(5646),
								instgroupid,
								StringTable.ReadString(1221431),
								Convert.ToString(dtClients.Rows[lnClients][StringTable.ReadString(1221496)]),
								StringTable.ReadString(1221523),
								(365 - tnTotaldays).ToString(),
								StringTable.ReadString(1221600),
								instgroupid
							});
						}
						else
						{
							// The template is three columns of the first dtexg row joined
							// together. Only the middle column has a placeholder replaced by a
							// value from the first dtfmprm row. An empty dtfmprm makes Rows[0]
							// throw, so the method returns null through the catch block.
							string stuff = Convert.ToString(dtexg.Rows[0][StringTable.ReadString(1221683)]) + Convert.ToString(dtexg.Rows[0][StringTable.ReadString(1221397)]).Replace(StringTable.ReadString(1221718), Convert.ToString(dtfmprm.Rows[0][StringTable.ReadString(1221725)])) + Convert.ToString(dtexg.Rows[0][StringTable.ReadString(1221746)]);
							// Three more placeholders are replaced in every occurrence. Two take
							// values from the current row, and one takes 365 minus tnTotaldays.
							stuff = stuff.Replace(StringTable.ReadString(1221781), Convert.ToString(dtClients.Rows[lnClients][StringTable.ReadString(1221496)]));
							stuff = stuff.Replace(StringTable.ReadString(1221786), Convert.ToString(dtClients.Rows[lnClients][StringTable.ReadString(12925)]));
							stuff = stuff.Replace(StringTable.ReadString(1221791), (365 - tnTotaldays).ToString());
							dtClients.Rows[lnClients][StringTable.ReadString(1221397)] = stuff;
						}
					}
				}

				dtClients.TableName = StringTable.ReadString(769258);
				// On success gcErrormessage carries a status text ending in the row count, not an
				// error.
				loLdcommon.gcErrormessage = StringTable.ReadString(12071) + dtClients.Rows.Count;

				if(loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				lcSqlstatement = null;
				// The helper tables are cleared and disposed here; only dtClients survives to
				// build the return value.
				dtfmprm?.Rows?.Clear();
				dtfmprm?.Dispose();
				dtPdcscript?.Rows?.Clear();
				dtPdcscript?.Dispose();
				dtexg?.Rows?.Clear();
				dtexg?.Dispose();

				// ToTable returns a new table built from the default view, and that table is what
				// the caller receives.
				return dtClients.DefaultView.ToTable();
			}
			catch(Exception loErr)
			{
				string lcTxt = string.Empty;
				// The extra text is taken only when the pattern matches past position 0. It starts
				// six characters after the first occurrence of a second marker string.
				if (Regex.IsMatch(loErr.StackTrace, StringTable.ReadString(12078)))
				{
					if (Regex.Match(loErr.StackTrace, StringTable.ReadString(12078)).Index > 0)
					{
						lcTxt = Convert.ToString(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
					}
				}

				// The message combines a fixed prefix, the exception message, the method name and
				// any extra text taken from the stack trace.
				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loErr.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcTxt;

				// lcSqlstatement holds whatever query text had been built when the exception was
				// thrown, which can be a partial query.
				loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loErr.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlstatement);

				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				return null;
			}
			finally
			{
				// This runs after every return, including the early ones and the catch path, so
				// the caller's connection is always disposed and nulled.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;

				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}
		}

		/// <summary>
		/// Appends the string for each id to tcText in the order given. An empty id list returns
		/// tcText unchanged, and a null tcText behaves like an empty string because C#
		/// concatenation treats null as empty.
		/// </summary>
		private static string Addstrings(string tcText, params int[] taStringids)
		{
			foreach (int lnStringid in taStringids)
			{
				tcText += StringTable.ReadString(lnStringid);
			}

			return tcText;
		}
	}
}
