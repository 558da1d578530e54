using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace dalvezo
{

	public partial class AtombankImporter : Business.BllDisposable
	{
		/// <summary>
		/// Returns the rows already held for this firm, plus one new row for each XML record whose
		/// key is not yet among them. On any failure it returns null and leaves the reason in
		/// gcErrormessage.
		/// </summary>
		public DataTable SpanInterestdigitalclifilter(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath, int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter, string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno, string tcContractselfilter, int tnIgnoresubbroker, string tcSpanIntxmlfile)
		{
			DataTable result;
			string cmd = null;
			try
			{
				DataTable objData;
				DataTable objtableDownload;
				// The connection must already be open, because this method never opens it. It is
				// still disposed in finally even when this check fails.
				if (Operators.ConditionalCompareObjectNotEqual(loLdcommon.gcConn.State, ConnectionState.Open, TextCompare: false))
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1);
					result = null;
				}
				else if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(205);
					if (Operators.ConditionalCompareObjectEqual(loLdcommon.gcConn.State, ConnectionState.Open, TextCompare: false))
					{
						loLdcommon.gcConn.Close();
					}

					result = null;
				}
				else if (!File.Exists(tcSpanIntxmlfile))
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(420948) + tcSpanIntxmlfile + StringTable.ReadString(633749);
					if (Operators.ConditionalCompareObjectEqual(loLdcommon.gcConn.State, ConnectionState.Open, TextCompare: false))
					{
						loLdcommon.gcConn.Close();
					}

					result = null;
				}
				else
				{
					objData = new DataTable();
					XmlReadMode xmlReadMode = objData.ReadXml(tcSpanIntxmlfile);
					// A readable XML file with no rows is treated as an error, not as an empty
					// result.
					if (objData.Rows.Count == 0)
					{
						loLdcommon.gcErrormessage = StringTable.ReadString(982960);
						if (Operators.ConditionalCompareObjectEqual(loLdcommon.gcConn.State, ConnectionState.Open, TextCompare: false))
						{
							loLdcommon.gcConn.Close();
						}
						objData?.Dispose();
						objData = null;

						result = null;
					}
					else
					{
						objtableDownload = new DataTable();
						cmd = StringTable.ReadString(983067);
						cmd = cmd + StringTable.ReadString(983132);
						cmd = cmd + StringTable.ReadString(983195);
						cmd = cmd + StringTable.ReadString(983260);
						cmd = cmd + StringTable.ReadString(983325);
						cmd = cmd + StringTable.ReadString(983392);
						cmd = cmd + StringTable.ReadString(983461);
						cmd = cmd + StringTable.ReadString(983526);
						cmd = cmd + StringTable.ReadString(983593);
						cmd = cmd + StringTable.ReadString(983662);
						cmd = cmd + StringTable.ReadString(983729);
						cmd = cmd + StringTable.ReadString(983790);
						cmd = cmd + StringTable.ReadString(983857);
						cmd = cmd + StringTable.ReadString(983920);
						cmd = cmd + StringTable.ReadString(983987);
						cmd = cmd + StringTable.ReadString(984056);
						cmd = cmd + StringTable.ReadString(984101);
						cmd = cmd + StringTable.ReadString(984162);
						cmd = cmd + StringTable.ReadString(984223);
						cmd = cmd + StringTable.ReadString(984294);
						cmd = cmd + StringTable.ReadString(617242);
						cmd = cmd + StringTable.ReadString(984355);
						loLdcommon.moDataadapter = new OracleDataAdapter(cmd, loLdcommon.gcConn);
						loLdcommon.moDataadapter.Fill(objtableDownload);
						// Rows.Find needs a primary key. Setting it throws if the fetched rows
						// repeat a value in this column, and that lands in the handler, which
						// returns null.
						DataColumn[] key = new DataColumn[1] { objtableDownload.Columns[StringTable.ReadString(984398)] };
						objtableDownload.PrimaryKey = key;
						for (int intLoop = 0; intLoop <= objData.Rows.Count - 1; intLoop++)
						{
							// Rows added in earlier passes are already in the table. A key that
							// appears twice in the XML file is therefore added only once, from its
							// first occurrence.
							if (objtableDownload.Rows.Find(new object[1] { objData.Rows[intLoop][StringTable.ReadString(12925)] }) != null)
							{
								continue;
							}
							string CIFILEPATH = string.Empty;
							CIFILEPATH = tcFilepath + StringTable.ReadString(984415) + tdTransactiondate.ToString(StringTable.ReadString(421292)) + StringTable.ReadString(984424) + Convert.ToString(objData.Rows[intLoop][StringTable.ReadString(12925)]).Trim() + StringTable.ReadString(984427);
							DataRow objRow = objtableDownload.NewRow();
							objRow[StringTable.ReadString(984436)] = loLdcommon.gcFirmnumber;
							objRow[StringTable.ReadString(984451)] = loLdcommon.gcFinancialyear;
							objRow[StringTable.ReadString(984398)] = objData.Rows[intLoop][StringTable.ReadString(12925)];
							objRow[StringTable.ReadString(984468)] = objData.Rows[intLoop][StringTable.ReadString(13016)];
							objRow[StringTable.ReadString(984485)] = StringTable.ReadString(984504);
							objRow[StringTable.ReadString(984511)] = tdTransactiondate;
							objRow[StringTable.ReadString(619651)] = "";
							objRow[StringTable.ReadString(619679)] = "";
							objRow[StringTable.ReadString(984530)] = 0;
							objRow[StringTable.ReadString(12802)] = CIFILEPATH;
							objRow[StringTable.ReadString(984553)] = "";
							objRow[StringTable.ReadString(984566)] = "";
							objRow[StringTable.ReadString(984585)] = objData.Rows[intLoop][StringTable.ReadString(984585)];
							objRow[StringTable.ReadString(984602)] = objData.Rows[intLoop][StringTable.ReadString(984621)];
							objRow[StringTable.ReadString(984638)] = objData.Rows[intLoop][StringTable.ReadString(984651)];
							objRow[StringTable.ReadString(984668)] = 0;
							objRow[StringTable.ReadString(984687)] = objData.Rows[intLoop][StringTable.ReadString(984700)];
							objRow[StringTable.ReadString(984715)] = objData.Rows[intLoop][StringTable.ReadString(487654)];
							objRow[StringTable.ReadString(984730)] = objData.Rows[intLoop][StringTable.ReadString(984730)];
							// The status records whether the built path exists at the moment of
							// import. It is not rechecked later.
							if (File.Exists(CIFILEPATH))
							{
								objRow[StringTable.ReadString(984745)] = StringTable.ReadString(984768);
							}
							else
							{
								objRow[StringTable.ReadString(984745)] = StringTable.ReadString(984783);
							}

							objtableDownload.Rows.Add(objRow);
						}
						if (Operators.ConditionalCompareObjectEqual(loLdcommon.gcConn.State, ConnectionState.Open, TextCompare: false))
						{
							loLdcommon.gcConn.Close();
						}
						cmd = null;
						objData?.Rows?.Clear();
						objData?.Dispose();
						// Returns a new table copied from the default view. The fetched rows and
						// the added rows come out together.
						result = objtableDownload.DefaultView.ToTable();
					}
				}
			}
			catch (Exception e)
			{
				string errorLine = string.Empty;
				// A line text is taken only when the pattern matches somewhere after the first
				// character of the trace. Otherwise errorLine stays empty in the message.
				if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)) && Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
				{
					errorLine = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
				}

				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + errorLine;
				// cmd is logged so the failing query is kept. It is null if the failure came
				// before the query was built.
				loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), cmd);
				if (Operators.ConditionalCompareObjectEqual(loLdcommon.gcConn.State, ConnectionState.Open, TextCompare: false))
				{
					loLdcommon.gcConn.Close();
				}

				result = null;
			}
			finally
			{
				// This runs on every path, including the early returns and the handler. The
				// caller's connection is therefore always disposed and set to null, and a fresh
				// open one is needed before the next call on loLdcommon.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}

			return result;
		}
	}

}
