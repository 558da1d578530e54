/*
 * Builds one Oracle query from many string-table fragments and fills in the firm number, the
 * financial year and the transaction and market dates. It runs the query through an
 * OracleDataAdapter and returns the resulting DataTable. The method needs loLdcommon.gcConn to be
 * open already. It reports status and failures through loLdcommon.gcErrormessage and returns null
 * when it cannot produce a table. Whatever the outcome, the finally block disposes the adapter and
 * the connection and clears both fields, so each call uses up the connection and the caller must
 * supply a new one before calling again.
 */
#pragma warning disable 1591

namespace Sydalia
{
	using System;
	using Resources;
	using Business;
	using Ldcommon;
	using Oracle.ManagedDataAccess.Client;
	using System.Data;
	using System.Data.OleDb;
	using System.Diagnostics;
	using System.Net.Mail;
	using System.Reflection;
	using System.Text.RegularExpressions;

	
	
	public partial class utinew : BllDisposable
	{
		/// <summary>
		/// Returns the filled table on success. Returns null when the connection is not open, when
		/// a 32-bit process runs on a 64-bit system, or when any step throws. A result with zero
		/// rows still returns an empty table, not null.
		/// </summary>
		public DataTable Actualsettlementofclfund(ldclasslibrary loLdcommon, System.DateTime tdTrandate, System.DateTime tdMarketdate)
		{
			// Declared outside the try block so the catch block can pass the query text built so
			// far to the error log.
			string cmdsql = string.Empty;
			try
			{
				// No connection is opened here, so a connection that is not open ends the call at
				// once; the finally block still disposes it.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(1);
					return null;
				}

				// Rejects a 32-bit process on a 64-bit system before any query is built; the
				// connection is closed here and then disposed in the finally block.
				if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess == false)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(205);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}

					return null;
				}

				// Fragments are appended in a fixed order, so inserting or moving one changes
				// where the spliced-in values land in the query text.
				cmdsql = string.Empty;
				cmdsql = cmdsql + StringTable.ReadString(293291);
				cmdsql = cmdsql + StringTable.ReadString(293332);
				cmdsql = cmdsql + StringTable.ReadString(293476);
				cmdsql = cmdsql + StringTable.ReadString(293541);
				cmdsql = cmdsql + StringTable.ReadString(293616);
				cmdsql = cmdsql + StringTable.ReadString(293746);
				cmdsql = cmdsql + StringTable.ReadString(293867);
				cmdsql = cmdsql + StringTable.ReadString(293978);
				cmdsql = cmdsql + StringTable.ReadString(294128);
				cmdsql = cmdsql + StringTable.ReadString(294270);
				// The firm number is inserted directly between two fixed fragments; the same
				// pattern repeats for it and for the financial year in several parts of the query.
				cmdsql = cmdsql + StringTable.ReadString(294397) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				cmdsql = cmdsql
					+ StringTable.ReadString(294470) + loLdcommon.gnFinancialyear.ToString()
					+ StringTable.ReadString(5646);
				cmdsql = cmdsql + StringTable.ReadString(294557);
				// Each date is formatted with the format string from table entry 435, so every
				// date in the query uses the same format.
				cmdsql = cmdsql + StringTable.ReadString(294781) + tdTrandate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(51720);
				cmdsql = cmdsql + StringTable.ReadString(294878);
				cmdsql = cmdsql + StringTable.ReadString(294927);
				cmdsql = cmdsql + StringTable.ReadString(295054);
				cmdsql = cmdsql + StringTable.ReadString(295204);
				cmdsql = cmdsql + StringTable.ReadString(295313) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				cmdsql = cmdsql + StringTable.ReadString(295420) + tdTrandate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				cmdsql = cmdsql + StringTable.ReadString(295556);
				cmdsql = cmdsql + StringTable.ReadString(295589);
				cmdsql = cmdsql + StringTable.ReadString(295745);
				cmdsql = cmdsql + StringTable.ReadString(295784);
				cmdsql = cmdsql + StringTable.ReadString(295901);
				cmdsql = cmdsql + StringTable.ReadString(296016);
				cmdsql = cmdsql + StringTable.ReadString(296170);
				cmdsql = cmdsql + StringTable.ReadString(296251);
				cmdsql = cmdsql + StringTable.ReadString(296342);
				cmdsql = cmdsql + StringTable.ReadString(296488);
				cmdsql = cmdsql + StringTable.ReadString(296626) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				cmdsql = cmdsql
					+ StringTable.ReadString(296723) + loLdcommon.gnFinancialyear.ToString()
					+ StringTable.ReadString(5646);
				cmdsql = cmdsql + StringTable.ReadString(296834);
				cmdsql = cmdsql + StringTable.ReadString(296943) + tdTrandate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				cmdsql = cmdsql + StringTable.ReadString(205436);
				cmdsql = cmdsql + StringTable.ReadString(297062);
				cmdsql = cmdsql + StringTable.ReadString(297149);
				cmdsql = cmdsql + StringTable.ReadString(297206);
				cmdsql = cmdsql + StringTable.ReadString(297376);
				cmdsql = cmdsql + StringTable.ReadString(297415);
				cmdsql = cmdsql + StringTable.ReadString(297565);
				cmdsql = cmdsql + StringTable.ReadString(297636);
				cmdsql = cmdsql + StringTable.ReadString(297717);
				cmdsql = cmdsql + StringTable.ReadString(297853);
				cmdsql = cmdsql + StringTable.ReadString(297980);
				cmdsql = cmdsql + StringTable.ReadString(298097);
				cmdsql = cmdsql + StringTable.ReadString(298251);
				cmdsql = cmdsql + StringTable.ReadString(298399);
				cmdsql = cmdsql + StringTable.ReadString(298541) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				cmdsql = cmdsql
					+ StringTable.ReadString(298628) + loLdcommon.gnFinancialyear.ToString()
					+ StringTable.ReadString(5646);
				cmdsql = cmdsql + StringTable.ReadString(298729);
				cmdsql = cmdsql + StringTable.ReadString(298969) + tdTrandate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(51720);
				cmdsql = cmdsql + StringTable.ReadString(299078);
				cmdsql = cmdsql + StringTable.ReadString(299113);
				cmdsql = cmdsql + StringTable.ReadString(299263);
				cmdsql = cmdsql + StringTable.ReadString(299390);
				cmdsql = cmdsql + StringTable.ReadString(299505);
				cmdsql = cmdsql + StringTable.ReadString(299653);
				cmdsql = cmdsql + StringTable.ReadString(299774);
				cmdsql = cmdsql + StringTable.ReadString(299853);
				cmdsql = cmdsql + StringTable.ReadString(299970);
				cmdsql = cmdsql + StringTable.ReadString(300130);
				cmdsql = cmdsql + StringTable.ReadString(300280);
				cmdsql = cmdsql + StringTable.ReadString(300422);
				cmdsql = cmdsql + StringTable.ReadString(300543);
				cmdsql = cmdsql + StringTable.ReadString(300703);
				// tdMarketdate appears only here; every other date in the query comes from
				// tdTrandate.
				cmdsql = cmdsql + StringTable.ReadString(300847) + tdMarketdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				cmdsql = cmdsql + StringTable.ReadString(300987) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
				cmdsql = cmdsql + StringTable.ReadString(301084) + tdTrandate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				cmdsql = cmdsql + StringTable.ReadString(301201);
				cmdsql = cmdsql + StringTable.ReadString(301264);
				cmdsql = cmdsql + StringTable.ReadString(301359);
				cmdsql = cmdsql + StringTable.ReadString(301448);
				cmdsql = cmdsql + StringTable.ReadString(301580);
				cmdsql = cmdsql + StringTable.ReadString(301720);
				cmdsql = cmdsql + StringTable.ReadString(301845);
				cmdsql = cmdsql + StringTable.ReadString(301981);
				cmdsql = cmdsql + StringTable.ReadString(302104);
				cmdsql = cmdsql + StringTable.ReadString(302252);
				cmdsql = cmdsql + StringTable.ReadString(302345);
				cmdsql = cmdsql + StringTable.ReadString(302483);
				// The adapter is stored on loLdcommon rather than in a local variable, so the
				// finally block can dispose it on every path.
				loLdcommon.moDataadapter = new OracleDataAdapter(cmdsql, loLdcommon.gcConn);
				DataTable lodstable = new DataTable();
				int lncntr = 0;
				// Fill leaves an already open connection open, so the connection stays open until
				// it is closed below.
				lncntr = loLdcommon.moDataadapter.Fill(lodstable);
				if (lodstable.Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = StringTable.ReadString(46948);
				}

				// The message set last is the count text followed by the row count; for example, a
				// 12-row result ends the message with "12".
				loLdcommon.gcErrormessage = StringTable.ReadString(12071) + lodstable.Rows.Count.ToString();
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				cmdsql = null;
				return lodstable;
			}
			catch (Exception ex)
			{
				string lcErrDescrip = string.Empty;
				// A tail of the stack trace is extracted only when the pattern matches at an index
				// greater than 0. The tail starts six characters past the first occurrence of
				// another table string; otherwise lcErrDescrip stays empty.
				if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
				{
					if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
					{
						lcErrDescrip = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
					}
				}

				// The message combines the exception text, this method's name and the extracted
				// detail. It is then logged together with the firm number and the query text built
				// so far.
				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcErrDescrip;
				loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), cmdsql);
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				return null;
			}
			finally
			{
				// Runs after every return, including the early ones, so loLdcommon ends with no
				// adapter and no connection; the null-conditional calls cover the case where the
				// adapter was never created.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}
		}
	}
}

#pragma warning restore 1591
