/*
 * Gathers a client's pending details into one DataSet over an already-open Oracle connection held
 * by the shared ldclasslibrary object. Dalvezo_Client_Pending_Details runs a first query filtered
 * by firm number and client code, reads a date from a second query, then hands that date to
 * Paymentrelease and appends copies of the two tables it returns. Every early exit and the catch
 * block record a message in gcErrormessage and return null. The finally block disposes the adapter
 * and the connection, so the caller must supply a fresh open connection for each call.
 */
namespace dalvezo
{
	using Business;
	using Ldcommon;
	using Oracle.ManagedDataAccess.Client;
	using Resources;
	using System.Data;
	using System;

	public partial class AtombankImporter : BllDisposable
	{
		public DataSet Dalvezo_Client_Pending_Details(string tcClientCode, ldclasslibrary loLdcommon)
		{
			string lcSql = string.Empty;
			DataSet loDs = new DataSet();
			try
			{
				// The method never opens the connection itself; a connection that is not open
				// stops it before any query, and the message is stored for the caller.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1);
					return null;
				}
				// A 32-bit process on a 64-bit operating system is refused and the connection
				// closed; on a 32-bit operating system this check is skipped.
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
				// gcErrormessage is set here before Paymentrelease runs, and its first two
				// characters are checked after that call returns.
				loLdcommon.gcErrormessage = StringTable.ReadString(12071);
				DataTable loTbl = new DataTable();
				lcSql = string.Empty;
				lcSql = StringTable.ReadString(1167158);
				lcSql += StringTable.ReadString(1167261);
				lcSql += StringTable.ReadString(1167358);
				lcSql += StringTable.ReadString(1167429);
				lcSql += StringTable.ReadString(1167530);
				lcSql += StringTable.ReadString(1161403);
				lcSql += StringTable.ReadString(1161504);
				lcSql += StringTable.ReadString(1167647);
				lcSql += StringTable.ReadString(1167726);
				lcSql += StringTable.ReadString(1167815);
				lcSql += StringTable.ReadString(1167882);
				lcSql += StringTable.ReadString(1168012);
				lcSql += StringTable.ReadString(1168117);
				lcSql += StringTable.ReadString(1168242);
				lcSql += StringTable.ReadString(1168331);
				lcSql += StringTable.ReadString(1168440);
				lcSql += StringTable.ReadString(1168565);
				lcSql += StringTable.ReadString(1168666);
				lcSql += StringTable.ReadString(1168779);
				lcSql += StringTable.ReadString(1168876);
				lcSql += StringTable.ReadString(1168981);
				lcSql += StringTable.ReadString(1169042);
				lcSql += StringTable.ReadString(1169167);
				// The firm number is appended as it is, while the client code on the following
				// line first goes through EscapeSqlLiteral.
				lcSql = lcSql + StringTable.ReadString(1169228) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
				lcSql += StringTable.ReadString(1169299);
				lcSql = lcSql + StringTable.ReadString(1169380) + EscapeSqlLiteral(tcClientCode) + StringTable.ReadString(39421);
				lcSql += StringTable.ReadString(1169453);
				lcSql += StringTable.ReadString(1169583);
				lcSql += StringTable.ReadString(1169717);
				lcSql += StringTable.ReadString(1169849);
				lcSql += StringTable.ReadString(1169958);
				lcSql += StringTable.ReadString(1170071);
				lcSql += StringTable.ReadString(1170196);
				lcSql += StringTable.ReadString(1170305);
				lcSql += StringTable.ReadString(1170392);
				loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
				int loDb = loLdcommon.moDataadapter.Fill(loTbl);
				// An empty first result ends the call with null rather than with an empty DataSet.
				if (loTbl.Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1170415);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					loDs = null;
					loTbl?.Dispose();
					loTbl = null;
					return null;
				}
				// This named table is the first of the three tables that a successful result
				// holds.
				loTbl.TableName = StringTable.ReadString(1170450);
				loDs.Tables.Add(loTbl);
				DateTime ldSaudatetime = DateTime.Today;
				DataTable loTbl2 = new DataTable();
				string lcSql3 = string.Empty;
				lcSql = string.Empty;
				lcSql = StringTable.ReadString(1170463);
				lcSql += StringTable.ReadString(1170558);
				lcSql = lcSql + StringTable.ReadString(1170625) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				lcSql = lcSql + StringTable.ReadString(1170688) + EscapeSqlLiteral(tcClientCode) + StringTable.ReadString(375);
				loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
				int loDb2 = loLdcommon.moDataadapter.Fill(loTbl2);
				DateTime ldTaudatetime = DateTime.Today;
				// A blank value in the first row's date column ends the call; otherwise that value
				// becomes the date handed to Paymentrelease.
				if (!string.IsNullOrWhiteSpace(loTbl2.Rows[0][StringTable.ReadString(1163455)].ToString()))
				{
					ldTaudatetime = Convert.ToDateTime(loTbl2.Rows[0][StringTable.ReadString(1163455)]);
				}
				else
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1170753);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					loDs = null;
					loTbl?.Dispose();
					loTbl = null;
					loTbl2?.Dispose();
					loTbl2 = null;
					return null;
				}
				DataSet loDs2 = new DataSet();
				// Paymentrelease receives the date just read, today's date, the number 1 and an
				// empty SQL string, and both of its first two tables must hold rows.
				loDs2 = Paymentrelease(ldTaudatetime, tcClientCode, loLdcommon, 1, ldSaudatetime, lcSql3);
				if (loDs2.Tables[0].Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1170826);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					loDs = null;
					loDs2 = null;
					loTbl?.Dispose();
					loTbl = null;
					loTbl2?.Dispose();
					loTbl2 = null;
					return null;
				}
				if (loDs2.Tables[1].Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1170905);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					loDs = null;
					loDs2 = null;
					loTbl?.Dispose();
					loTbl = null;
					loTbl2?.Dispose();
					loTbl2 = null;
					return null;
				}
				// Paymentrelease may rewrite gcErrormessage; unless the message's first two
				// characters equal the expected prefix, the call returns null and keeps that
				// message for the caller.
				if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.ReadString(502244))
				{
					loLdcommon.gcConn.Close();
					loDs = null;
					loDs2 = null;
					loTbl?.Dispose();
					loTbl = null;
					loTbl2?.Dispose();
					loTbl2 = null;
					return null;
				}
				// Copies are added because a DataTable can belong to only one DataSet at a time.
				loDs.Tables.Add(loDs2.Tables[0].Copy());
				loDs.Tables.Add(loDs2.Tables[1].Copy());
				// The message is reset so that a successful return leaves the same value the
				// method set before its queries.
				loLdcommon.gcErrormessage = StringTable.ReadString(12071);
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				lcSql = null;
				return loDs;
			}
			catch (Exception ex)
			{
				int lnLineNumber = 0;
				if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
				{
					if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
					{
						// The number is parsed from six characters past the matched marker to the
						// end of the stack trace; a non-numeric tail leaves it at zero.
						int.TryParse(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), out lnLineNumber);
					}
				}
				// The stored message joins the exception text, this method's name and the parsed
				// number, which stays 0 when the stack trace has no match.
				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnLineNumber;
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				loLdcommon.WriteToErrorLog(StringTable.ReadString(1170968) + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSql);
				return null;
			}
			finally
			{
				// These lines run on every exit, so afterwards the shared adapter is gone and
				// gcConn is null.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside a quoted SQL literal; for example
		/// a'b becomes a''b, and null becomes an empty string.
		/// </summary>
		private static string EscapeSqlLiteral(string tcValue)
		{
			return (tcValue ?? string.Empty).Replace("'", "''");
		}
	}
}
