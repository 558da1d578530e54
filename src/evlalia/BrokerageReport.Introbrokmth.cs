/*
 * Builds one long Oracle SELECT statement from numbered StringTable pieces, splices in the firm,
 * branch and product filters and the formatted start and end dates, runs it through an
 * OracleDataAdapter on the caller's connection, and returns the rows as a new DataTable. The
 * Ldcommon.ldclasslibrary argument supplies the open connection, holds the adapter while it runs,
 * and has its gcErrormessage set to a status or an error text. Whatever the outcome, the finally
 * block disposes the adapter and the connection and sets both to null, so every call uses up the
 * connection it was given.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Reflection;
using Microsoft.VisualBasic;
using System.Data.SqlClient;
using System.Text;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace evlalia
{
		public partial class BrokerageReport : Business.BllDisposable //fetching  report of  Intro Broker Methord
				{
						/// <summary>
						/// Returns the filled table, or null when the connection is closed, when a
						/// 32-bit process runs on a 64-bit OS, or when any exception is thrown. A
						/// tnInclstkprice of 1 picks one set of statement pieces and any other
						/// value picks the other. Only the three filter arguments narrow the rows;
						/// nothing from the session's branch settings is added.
						/// </summary>
						public DataTable Introbrokmth(string tcFirmfilter,System.DateTime tdStartdate,System.DateTime tdEnddate,string tcBranchFilter,
																					string tcProductFilter,Ldcommon.ldclasslibrary loLdcommon,int tnInclstkprice)
						{
								// Declared outside the try so the catch block can log the
								// statement built so far, or null if the failure came earlier.
								string lcSqlcmd = null;
								try
								{
										// Exits with code 81|003186 before any SQL is built;
										// finally still runs and disposes the connection.
										if(loLdcommon.gcConn.State != ConnectionState.Open)
										{
												loLdcommon.gcErrormessage = "81|003186";
												return null;
								}

								// A 32-bit process on a 64-bit OS is refused with code 81|003187,
								// and the connection is closed before returning.
								if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
								{
										loLdcommon.gcErrormessage = "81|003187";
										if(loLdcommon.gcConn.State == ConnectionState.Open)
										{
												loLdcommon.gcConn.Close();
										}
										return null;
								}

								DataTable loDataTable = new DataTable();

								string lcFirmfilter=""; 
								string lcFirmfilter1="";
								string lcFirmfilter2="";
								string lcBranchFilter="";
								string lcBranchFilter1="";
								string lcBranchFilter2="";
								string lcFirmfilter3="";
								string lcProductFilter="";
								string lcProductFilter1="";
								string lcProductFilter2="";

								// A blank or whitespace-only filter leaves its strings empty, so
								// it adds no condition; a null filter throws at Trim and ends in
								// the catch block.
								if(tcFirmfilter.Trim()!=string.Empty)
								{
										string lcFirmList = EscapeFilterList(tcFirmfilter);
										// Each tilde becomes ',' in the IN list, so a list reading
										// F1~F2 after EscapeFilterList is spliced in as F1','F2.
										// The firm variants differ only in the column they name.
										lcFirmfilter = lcFirmfilter + " and xfirm in ( " +  lcFirmList.Replace("~","','")+" )";
										lcFirmfilter1 = lcFirmfilter1 + " and a.xfirm in ( " +  lcFirmList.Replace("~","','")+" )";
										lcFirmfilter2 = lcFirmfilter2 + " and a.xfirm_s in ( " +  lcFirmList.Replace("~","','")+" )";
										lcFirmfilter3 = lcFirmfilter3 + StringTable.ReadString(653304) + lcFirmList.Replace("~", StringTable.ReadString(653355)) + " )";
								}

								if(tcBranchFilter.Trim()!=string.Empty)
								{
										string lcBranchList = EscapeFilterList(tcBranchFilter);
										lcBranchFilter = lcBranchFilter + " and xbranch in ( " +  lcBranchList.Replace("~","','")+" )";
										lcBranchFilter1 = lcBranchFilter1 + " and v19.xbranch in ( " +  lcBranchList.Replace("~","','")+" )";
										lcBranchFilter2 = lcBranchFilter2 + " and v19.xbranch in ( " +  lcBranchList.Replace("~","','")+" )";
								}

								if(tcProductFilter.Trim()!=string.Empty)
								{
										string lcProductList = EscapeFilterList(tcProductFilter);
										lcProductFilter = lcProductFilter + " and xproduct in ( " +  lcProductList.Replace("~","','")+" ) ";
										lcProductFilter1 = lcProductFilter1 + " and v07.xproduct in ( " +  lcProductList.Replace("~","','")+" ) ";
										lcProductFilter2 = lcProductFilter2 + " and v07.xproduct in ( " +  lcProductList.Replace("~","','")+" ) ";
								}

								string lcStartdate = tdStartdate.ToString(StringTable.ReadString(435));
								string lcEnddate = tdEnddate.ToString(StringTable.ReadString(435));

								lcSqlcmd = ""; 
								// The pieces are appended strictly in this order, with the filters
								// and dates inserted between fixed pieces, so moving one changes
								// where a condition lands.
								lcSqlcmd += ReadSqlParts(1437729, 1437810, 1445513, 1438023, 1438146, 1438292, 1438411, 1438514, 1438629, 1445653,
																					1439027, 1445891, 1439253, 1439380, 1439507, 1439651, 1439778, 1439916, 1439933, 763084,
																					588259, 1440014, 1440152, 588561, 779610, 1440247, 1440318, 1440423, 1440639, 623907);
								lcSqlcmd += StringTable.ReadString(796286) + lcStartdate + StringTable.ReadString(65816);
								lcSqlcmd += StringTable.ReadString(1440692) + lcEnddate + StringTable.ReadString(65816) + lcFirmfilter + StringTable.ReadString(5646);
								lcSqlcmd += StringTable.ReadString(1440765) + lcBranchFilter + lcProductFilter + StringTable.ReadString(5646);
								lcSqlcmd += ReadSqlParts(1440880, 766228, 778601, 1440981, 764458, 1446027, 1441081);

								// The stock price columns are taken only when requested
								if (tnInclstkprice == 1)
								{
										lcSqlcmd += ReadSqlParts(1446112, 1446197, 1446282, 1446458, 1446634, 1446820);
								}
								else
								{
										// Both sets share their first and last pieces and differ
										// only in the four between them.
										lcSqlcmd += ReadSqlParts(1446112, 1446899, 1446986, 1447204, 1447422, 1446820);
								}

								lcSqlcmd += ReadSqlParts(1441160, 1441249, 1441431, 1447562, 799467);
								lcSqlcmd += StringTable.ReadString(1441696) + lcStartdate + StringTable.ReadString(65816);
								lcSqlcmd += StringTable.ReadString(1391570) + lcEnddate + StringTable.ReadString(65816) + lcFirmfilter1 + StringTable.ReadString(5646);
								lcSqlcmd += StringTable.ReadString(5646) + lcBranchFilter1 + lcProductFilter1;
								lcSqlcmd += ReadSqlParts(1441767, 766228, 785096, 1441868, 764458, 785460, 1441915, 1442008, 1447613, 1442197, 786610);
								lcSqlcmd += StringTable.ReadString(1393884) + lcStartdate + StringTable.ReadString(65816);
								lcSqlcmd += StringTable.ReadString(1442302) + lcEnddate + StringTable.ReadString(65816);
								lcSqlcmd += lcFirmfilter2 + lcBranchFilter2 + lcProductFilter2 + StringTable.ReadString(5646);
								lcSqlcmd += ReadSqlParts(766228, 786855, 1442387, 1447700, 1447823, 1442676);
								lcSqlcmd += StringTable.ReadString(1442781) + lcFirmfilter3 + StringTable.ReadString(365262);
								lcSqlcmd += ReadSqlParts(1447940, 1448057, 1443161, 1443262, 1443355, 1443482, 1443595, 1443741, 766228,
																					1443862, 1443947, 1444034, 1444149, 1444341);
								lcSqlcmd += StringTable.ReadString(1444446) + lcFirmfilter3 + StringTable.ReadString(365262);
								lcSqlcmd += ReadSqlParts(1444535, 1444667, 1444784, 1444934, 1445068, 766228, 1445139, 1445220, 589303, 1445319, 1445380);

								loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn );
								int lnTimeOut =	loLdcommon.moDataadapter.Fill(loDataTable);
								loDataTable.TableName = "rsintrobroking";
								// On success gcErrormessage holds the row count, for example Fill
								// :42 for 42 rows, rather than an error.
								loLdcommon.gcErrormessage = "Fill :" +loDataTable.Rows.Count.ToString();

								if(loLdcommon.gcConn.State == ConnectionState.Open)
								{
										loLdcommon.gcConn.Close();
								}
								lcSqlcmd=null;
								return loDataTable.DefaultView.ToTable();
								}
						catch(Exception ex)
						{
								string lcTraceStr = string.Empty;
	
								// A trace fragment is taken only when the pattern matches past
								// index 0. It starts six characters after the first "at", so a
								// trace with three spaces before "at" yields the text from index 9
								// on.
								if (Regex.IsMatch(ex.StackTrace, @"[ldcommon.ldclasslibrary.WriteNewErrorToLog]"))
								{
										if (Regex.Match(ex.StackTrace, @"[ldcommon.ldclasslibrary.WriteNewErrorToLog]").Index > 0)
										{
												lcTraceStr = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("at", 0) + 6));
										}
								}
		 
								loLdcommon.gcErrormessage = "41|" + ex.Message + System.Environment.NewLine + "Line No  : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Procedure.";
								loLdcommon.gcErrormessage += "  -  "+ lcTraceStr;
		
								// Logs code 002163 with the trace, the composed message, the firm
								// filter and the partial SQL text.
								loLdcommon.WriteToErrorLog("002163", ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", lcSqlcmd);
								
								if(loLdcommon.gcConn.State == ConnectionState.Open)
								{
										loLdcommon.gcConn.Close();
								}
								return null;
								}
						finally
						{
								 // Runs after every return above, including the early error exits,
								 // so the caller's adapter and connection fields end up null.
								 if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
								loLdcommon.moDataadapter=null;
								loLdcommon.gcConn.Dispose();
								loLdcommon.gcConn=null;
								}

				}

						/// <summary>
						/// Joins the string-table entries for the given ids in argument order. No
						/// ids gives an empty string, and repeated ids such as 766228 are read
						/// again each time.
						/// </summary>
						private static string ReadSqlParts(params int[] tnParts)
						{
								StringBuilder loBuilder = new StringBuilder();
								foreach (int lnPart in tnParts)
								{
										loBuilder.Append(StringTable.ReadString(lnPart));
								}
								return loBuilder.ToString();
						}

		}
}
