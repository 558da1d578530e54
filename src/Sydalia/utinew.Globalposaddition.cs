/*
 * Loads a customisation XML file into a DataTable and replaces the firm's rows in Tglobalxml with
 * one row per XML record. The delete and a single array-bound Oracle insert run in one transaction
 * on the shared connection in loLdcommon. It then reads back the distinct value, date and company
 * combinations for the firm and returns them, committing only after that read succeeds. Results
 * and errors are reported through loLdcommon.gcErrormessage, and the method returns null on any
 * failure. The finally block disposes the connection and sets it to null on every exit, so the
 * caller must supply a new open connection before calling again.
 */
namespace Sydalia {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using Business;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using Ldcommon;
	using Resources;

	using global::System;
	using global::System.Collections.Generic;
	using global::System.Data;
	using global::System.Diagnostics;
	using global::System.IO;
	using global::System.Linq;

	using Oracle.ManagedDataAccess.Client;

	public partial class utinew : BllDisposable {
		/// <summary>
		/// Expects loLdcommon.gcConn to be open and gcFirmnumber to be set. Returns the distinct
		/// rows read back after the insert, or null if a check fails or an exception is caught.
		/// </summary>
		public DataTable Globalposaddition(string tcGlobalxmlfile, ldclasslibrary loLdcommon) {
			string tcCommand = string.Empty;

			// One command object serves both the delete and the insert, so its parameters are
			// cleared before each use.
			OracleCommand loCommand = loLdcommon.gcConn.CreateCommand();
			OracleTransaction loTrans = null;

			DataTable dt_dtGlobalxml;

			try {
				// No connection is opened here. A closed connection stops the call at once, and
				// the finally block still disposes it.
				if (loLdcommon.gcConn.State != ConnectionState.Open) {
					loLdcommon.gcErrormessage = "Database Connection Lost.";
					return null;
				}

				// On a 64-bit OS a 32-bit process stops here. On a 32-bit OS this check is skipped
				// and processing continues.
				if (Environment.Is64BitOperatingSystem) {
					if (!Environment.Is64BitProcess) {
						loLdcommon.gcErrormessage = "BOE Report Customisation Process Stops: Consider converting your build to x64 (Application Properties -> Build)";


						if (loLdcommon.gcConn.State == ConnectionState.Open) {
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}

				if (string.IsNullOrEmpty(tcGlobalxmlfile)) {
					loLdcommon.gcErrormessage = "Customisation XML File Name Empty !";

					if (loLdcommon.gcConn.State == ConnectionState.Open) {
						loLdcommon.gcConn.Close();
					}
					return null;
				}

				if (!File.Exists(tcGlobalxmlfile)) {
					loLdcommon.gcErrormessage = "Customisation XML File [" + tcGlobalxmlfile + "] Not Found ! ";

					if (loLdcommon.gcConn.State == ConnectionState.Open) {
						loLdcommon.gcConn.Close();
					}
					return null;
				}

				dt_dtGlobalxml = new DataTable();
				// The loop below reads named columns from this table. A column missing from the
				// XML makes the row indexer throw, which leads to the catch and a rollback.
				var dr = dt_dtGlobalxml.ReadXml(tcGlobalxmlfile);

				// Global Position Addition
				loCommand.CommandType = CommandType.Text;
				// The delete and the insert share this transaction. If the insert or the later
				// read-back fails, the catch rolls back and the deleted rows are restored.
				loTrans = loLdcommon.gcConn.BeginTransaction();
				loCommand.Transaction = loTrans;
				// Clears this firm's earlier rows with Batchid '10' before inserting, so running
				// the same file twice does not duplicate rows.
				loCommand.CommandText = @"Delete From Tglobalxml
												where Firmnumber =:Firmnumber and
												Batchid = '10'";
				loCommand.Parameters.Clear();
				loCommand.Parameters.Add("Firmnumber", loLdcommon.gcFirmnumber);
				int lnResult1 = loCommand.ExecuteNonQuery();

				// These lists are parallel: index i in every list belongs to XML row i. Array
				// binding below needs every list to have the same length, which the loop
				// guarantees by adding to each list once per row.
				var lcFirmnumbers = new List<string>();
				var lcCompanyid = new List<string>();
				var lcGlobalxmlid = new List<string>();
				var lcGlobalxmlkey = new List<string>();
				var lcGlobalxmlvalue = new List<string>();
				var lcGlobalxmlvalueid = new List<string>();
				var lcGlobalxmlvaluename = new List<string>();
				var lnReportdate = new List<int>();
				var lnStciamt1 = new List<double>();
				var lnStciamt2 = new List<double>();
				var lnStciamt3 = new List<double>();
				var lnStciamt4 = new List<double>();
				var lnStciamt5 = new List<double>();
				var lnStciamt6 = new List<double>();
				var lnStciamt7 = new List<double>();
				var lnStciamt8 = new List<double>();
				var lnStciamt9 = new List<double>();
				var lnStciamt10 = new List<double>();
				var lnStciamt11 = new List<double>();
				var lcStcichar1 = new List<string>();
				var lcStcichar2 = new List<string>();
				var lcStcichar3 = new List<string>();
				var lcUtiname = new List<string>();

				int lnCounter = 0;
				// An XML file with no rows leaves every list empty. The insert and read-back are
				// then skipped, but the delete is still committed.
				while (lnCounter <= dt_dtGlobalxml.Rows.Count - 1) {
					lcFirmnumbers.Add(loLdcommon.gcFirmnumber);
					// Companyid and Utiname take fixed values for every row, not values from the
					// XML.
					lcCompanyid.Add("10");
					lcUtiname.Add("GBLPOSDTL");

					// Convert.ToString turns a DBNull cell into an empty string, so missing text
					// values are stored as empty rather than failing.
					lcGlobalxmlid.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["id"]));
					lcGlobalxmlkey.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["key"]));
					lcGlobalxmlvalue.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["value"]));
					lcGlobalxmlvalueid.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["valueid"]));
					lcGlobalxmlvaluename.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["valuename"]));

					// The report date is stored as an integer of year, month and day digits.
					// Ordering by this integer therefore matches date order. A DBNull or
					// unparsable date throws and rolls back the whole batch.
					DateTime dReportdate = Convert.ToDateTime(dt_dtGlobalxml.Rows[lnCounter]["reportdate"]);
					lnReportdate.Add(Convert.ToInt32(dReportdate.ToString("yyyyMMdd")));
					// Only stciamt1 and stciamt2 are stored as absolute values, so -150.5 becomes
					// 150.5. Amounts 3 to 11 keep their sign, and a DBNull amount throws.
					lnStciamt1.Add(Math.Abs(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt1"])));
					lnStciamt2.Add(Math.Abs(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt2"])));
					lnStciamt3.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt3"]));
					lnStciamt4.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt4"]));
					lnStciamt5.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt5"]));
					lnStciamt6.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt6"]));
					lnStciamt7.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt7"]));
					lnStciamt8.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt8"]));
					lnStciamt9.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt9"]));
					lnStciamt10.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt10"]));
					lnStciamt11.Add(Convert.ToDouble(dt_dtGlobalxml.Rows[lnCounter]["stciamt11"]));

					lcStcichar1.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["stcichar1"]));
					lcStcichar2.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["stcichar2"]));
					lcStcichar3.Add(Convert.ToString(dt_dtGlobalxml.Rows[lnCounter]["stcichar3"]));

					lnCounter++;
				}

				// Because BindByName is set below, each parameter name must match its :placeholder
				// in the INSERT text. The order in which parameters are added does not matter.
				OracleParameter lcFirmnumberPara = new OracleParameter("Firmnumber", OracleDbType.Char, 10, ParameterDirection.Input);
				OracleParameter lcCompanyidPara = new OracleParameter("Companyid", OracleDbType.Char, 1000, ParameterDirection.Input);
				OracleParameter lcGlobalxmlidPara = new OracleParameter("Globalxmlid", OracleDbType.Char, 10, ParameterDirection.Input);
				OracleParameter lcGlobalxmlKeyPara = new OracleParameter("Globalxmlkey", OracleDbType.Char, 10, ParameterDirection.Input);
				OracleParameter lcGlobalxmlValuePara = new OracleParameter("Globalxmlvalue", OracleDbType.Char, 10, ParameterDirection.Input);
				OracleParameter lcGlobalxmlValueidPara = new OracleParameter("Globalxmlvalueid", OracleDbType.Char, 2, ParameterDirection.Input);
				OracleParameter lcGlobalxmlvaluenamePara = new OracleParameter("Globalxmlvaluename", OracleDbType.Char, 20, ParameterDirection.Input);
				OracleParameter lnReportdatePara = new OracleParameter("Reportdate", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt1Para = new OracleParameter("Stciamt1", OracleDbType.Double);
				OracleParameter lnStciamt2Para = new OracleParameter("Stciamt2", OracleDbType.Double);
				OracleParameter lnStciamt3Para = new OracleParameter("Stciamt3", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt4Para = new OracleParameter("Stciamt4", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt5Para = new OracleParameter("Stciamt5", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt6Para = new OracleParameter("Stciamt6", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt7Para = new OracleParameter("Stciamt7", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt8Para = new OracleParameter("Stciamt8", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt9Para = new OracleParameter("Stciamt9", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt10Para = new OracleParameter("Stciamt10", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lnStciamt11Para = new OracleParameter("Stciamt11", OracleDbType.Double, 1, ParameterDirection.Input);
				OracleParameter lcStcichar1Para = new OracleParameter("Stcichar1", OracleDbType.Char, 1, ParameterDirection.Input);
				OracleParameter lcStcichar2Para = new OracleParameter("Stcichar2", OracleDbType.Char, 4, ParameterDirection.Input);
				OracleParameter lcStcichar3Para = new OracleParameter("Stcichar3", OracleDbType.Char, 12, ParameterDirection.Input);
				OracleParameter lcUtinamePara = new OracleParameter("Utiname", OracleDbType.Char, 9, ParameterDirection.Input);

				tcCommand = string.Empty;
				DataTable tblMatch = new DataTable();
				// The insert and read-back run only when at least one XML row was read. Otherwise
				// tblMatch stays empty and the status reports zero.
				if (lcGlobalxmlid.Count > 0) {
					tcCommand = "";
					tcCommand += "      ";
					tcCommand += "  INSERT";
					tcCommand += "    INTO Tglobalxml";
					tcCommand += "    (";
					tcCommand += "        Firmnumber,";
					tcCommand += "        Companyid,";
					tcCommand += "        Globalxmlid,";
					tcCommand += "        Globalxmlvalueid,";
					tcCommand += "        Globalxmlvaluename,";
					tcCommand += "        GLOBALXMLKEY,";
					tcCommand += "        GLOBALXMLVALUE,";
					tcCommand += "        REPORTDATE,";
					tcCommand += "        STCIAMT1,";
					tcCommand += "        STCIAMT2,";
					tcCommand += "        STCIAMT3,";
					tcCommand += "        STCIAMT4,";
					tcCommand += "        STCIAMT5,";
					tcCommand += "        STCIAMT6,";
					tcCommand += "        STCIAMT7,";
					tcCommand += "        STCIAMT8,";
					tcCommand += "        STCIAMT9,";
					tcCommand += "        STCIAMT10,";
					tcCommand += "        STCIAMT11,";
					tcCommand += "        STCICHAR1,";
					tcCommand += "        STCICHAR2,";
					tcCommand += "        STCICHAR3,";
					tcCommand += "        UTINAME";
					tcCommand += "    )";
					tcCommand += "  VALUES";
					tcCommand += "    (";
					tcCommand += "        :Firmnumber,";
					tcCommand += "        :Companyid,";
					tcCommand += "        :Globalxmlid,";
					tcCommand += "        :Globalxmlvalueid,";
					tcCommand += "        :Globalxmlvaluename,";
					tcCommand += "        :Globalxmlkey,";
					tcCommand += "        :Globalxmlvalue,";
					tcCommand += "        :Reportdate,";
					tcCommand += "        :Stciamt1,";
					tcCommand += "        :Stciamt2,";
					tcCommand += "        :Stciamt3,";
					tcCommand += "        :Stciamt4,";
					tcCommand += "        :Stciamt5,";
					tcCommand += "        :Stciamt6,";
					tcCommand += "        :Stciamt7,";
					tcCommand += "        :Stciamt8,";
					tcCommand += "        :Stciamt9,";
					tcCommand += "        :Stciamt10,";
					tcCommand += "        :Stciamt11,";
					tcCommand += "        :Stcichar1,";
					tcCommand += "        :Stcichar2,";
					tcCommand += "        :Stcichar3,";
					tcCommand += "        :Utiname";
					tcCommand += "    )";

					loCommand.CommandText = tcCommand;
					loCommand.CommandType = CommandType.Text;
					loCommand.BindByName = true;
					// ArrayBindCount tells Oracle that each parameter value is an array of this
					// length. One ExecuteNonQuery then inserts every row in a single round trip.
					// For example, with 3 XML rows each array holds 3 elements and 3 rows are
					// inserted.
					loCommand.ArrayBindCount = Convert.ToInt32(lcFirmnumbers.Count());
					// Each parameter receives its whole list as an array. These assignments must
					// come before ExecuteNonQuery, and their lengths must equal ArrayBindCount.
					lcFirmnumberPara.Value = lcFirmnumbers.ToArray();
					lcCompanyidPara.Value = lcCompanyid.ToArray();
					lcGlobalxmlidPara.Value = lcGlobalxmlid.ToArray();
					lcGlobalxmlKeyPara.Value = lcGlobalxmlkey.ToArray();
					lcGlobalxmlValuePara.Value = lcGlobalxmlvalue.ToArray();
					lcGlobalxmlValueidPara.Value = lcGlobalxmlvalueid.ToArray();
					lcGlobalxmlvaluenamePara.Value = lcGlobalxmlvaluename.ToArray();
					lnReportdatePara.Value = lnReportdate.ToArray();
					lnStciamt1Para.Value = lnStciamt1.ToArray();
					lnStciamt2Para.Value = lnStciamt2.ToArray();
					lnStciamt3Para.Value = lnStciamt3.ToArray();
					lnStciamt4Para.Value = lnStciamt4.ToArray();
					lnStciamt5Para.Value = lnStciamt5.ToArray();
					lnStciamt6Para.Value = lnStciamt6.ToArray();
					lnStciamt7Para.Value = lnStciamt7.ToArray();
					lnStciamt8Para.Value = lnStciamt8.ToArray();
					lnStciamt9Para.Value = lnStciamt9.ToArray();
					lnStciamt10Para.Value = lnStciamt10.ToArray();
					lnStciamt11Para.Value = lnStciamt11.ToArray();
					lcStcichar1Para.Value = lcStcichar1.ToArray();
					lcUtinamePara.Value = lcUtiname.ToArray();
					lcStcichar2Para.Value = lcStcichar2.ToArray();
					lcStcichar3Para.Value = lcStcichar3.ToArray();

					// Removes the scalar Firmnumber parameter left from the delete before adding
					// the array-bound ones.
					loCommand.Parameters.Clear();
					loCommand.Parameters.Add(lcFirmnumberPara);
					loCommand.Parameters.Add(lcCompanyidPara);
					loCommand.Parameters.Add(lcGlobalxmlidPara);
					loCommand.Parameters.Add(lcGlobalxmlKeyPara);
					loCommand.Parameters.Add(lcGlobalxmlValuePara);
					loCommand.Parameters.Add(lcGlobalxmlValueidPara);
					loCommand.Parameters.Add(lcGlobalxmlvaluenamePara);
					loCommand.Parameters.Add(lnReportdatePara);
					loCommand.Parameters.Add(lnStciamt1Para);
					loCommand.Parameters.Add(lnStciamt2Para);
					loCommand.Parameters.Add(lnStciamt3Para);
					loCommand.Parameters.Add(lnStciamt4Para);
					loCommand.Parameters.Add(lnStciamt5Para);
					loCommand.Parameters.Add(lnStciamt6Para);
					loCommand.Parameters.Add(lnStciamt7Para);
					loCommand.Parameters.Add(lnStciamt8Para);
					loCommand.Parameters.Add(lnStciamt9Para);
					loCommand.Parameters.Add(lnStciamt10Para);
					loCommand.Parameters.Add(lnStciamt11Para);
					loCommand.Parameters.Add(lcStcichar1Para);
					// Utiname is added before Stcichar2 and Stcichar3. This order has no effect
					// because parameters are bound by name.
					loCommand.Parameters.Add(lcUtinamePara);
					loCommand.Parameters.Add(lcStcichar2Para);
					loCommand.Parameters.Add(lcStcichar3Para);
					int lnResult = loCommand.ExecuteNonQuery();

					// Filters only by Firmnumber, so the result covers every row the firm has in
					// Tglobalxml, not only the rows just inserted. DISTINCT collapses rows that
					// share these four columns.
					tcCommand = "  SELECT DISTINCT Globalxmlvalueid, Globalxmlvaluename, reportdate, Companyid";
					tcCommand += " FROM Tglobalxml";
					tcCommand += " WHERE Firmnumber  = :Firmnumber";

					// The read runs on the same connection before Commit, so this session sees its
					// own rows inserted above.
					OracleDataAdapter loDataadapter = new OracleDataAdapter(tcCommand, loLdcommon.gcConn);
					loDataadapter.SelectCommand.Parameters.Add("Firmnumber", loLdcommon.gcFirmnumber);
					// Stored on loLdcommon so the finally block can dispose it and set it to null.
					loLdcommon.moDataadapter = loDataadapter;
					loLdcommon.moDataadapter.Fill(tblMatch);
				}

				// The commit comes after the read-back, so a failure in the read also rolls back
				// the delete and insert.
				if (loTrans != null) {
					loTrans.Commit();
				}

				// The count reported is the number of distinct rows read back, which can differ
				// from the number of XML rows inserted.
				loLdcommon.gcErrormessage = "Processed : " + tblMatch.Rows.Count.ToString();

				// The connection is closed on success as well. The finally block then disposes it
				// regardless.
				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}
				tcCommand = null;
				// Cleanup covers the source table, the transaction, the command and its
				// parameters. tblMatch is returned rather than disposed, so the caller owns it.
				dt_dtGlobalxml?.Dispose();

				loTrans?.Dispose();
				loTrans = null;

				loCommand?.Parameters?.Clear();
				loCommand?.Dispose();
				loCommand = null;

				lcFirmnumbers?.Clear();
				lcCompanyid?.Clear();
				lcGlobalxmlid?.Clear();
				lcGlobalxmlkey?.Clear();
				lcGlobalxmlvalue?.Clear();
				lcGlobalxmlvalueid?.Clear();
				lcGlobalxmlvaluename?.Clear();
				lnReportdate?.Clear();
				lnStciamt1?.Clear();
				lnStciamt2?.Clear();
				lnStciamt3?.Clear();
				lnStciamt4?.Clear();
				lnStciamt5?.Clear();
				lnStciamt6?.Clear();
				lnStciamt7?.Clear();
				lnStciamt8?.Clear();
				lnStciamt9?.Clear();
				lnStciamt10?.Clear();
				lnStciamt11?.Clear();
				lcStcichar1?.Clear();
				lcStcichar2?.Clear();
				lcStcichar3?.Clear();
				lcUtiname?.Clear();

				lcFirmnumberPara?.Dispose();
				lcCompanyidPara?.Dispose();
				lcGlobalxmlidPara?.Dispose();
				lcGlobalxmlKeyPara?.Dispose();
				lcGlobalxmlValuePara?.Dispose();
				lcGlobalxmlValueidPara?.Dispose();
				lcGlobalxmlvaluenamePara?.Dispose();
				lnReportdatePara?.Dispose();
				lnStciamt1Para?.Dispose();
				lnStciamt2Para?.Dispose();
				lnStciamt3Para?.Dispose();
				lnStciamt4Para?.Dispose();
				lnStciamt5Para?.Dispose();
				lnStciamt6Para?.Dispose();
				lnStciamt7Para?.Dispose();
				lnStciamt8Para?.Dispose();
				lnStciamt9Para?.Dispose();
				lnStciamt10Para?.Dispose();
				lnStciamt11Para?.Dispose();
				lcStcichar1Para?.Dispose();
				lcStcichar2Para?.Dispose();
				lcStcichar3Para?.Dispose();
				lcUtinamePara?.Dispose();

				lcFirmnumbers = null;
				lcCompanyid = null;
				lcGlobalxmlid = null;
				lcGlobalxmlkey = null;
				lcGlobalxmlvalue = null;
				lcGlobalxmlvalueid = null;
				lcGlobalxmlvaluename = null;
				lnReportdate = null;
				lnStciamt1 = null;
				lnStciamt2 = null;
				lnStciamt3 = null;
				lnStciamt4 = null;
				lnStciamt5 = null;
				lnStciamt6 = null;
				lnStciamt7 = null;
				lnStciamt8 = null;
				lnStciamt9 = null;
				lnStciamt10 = null;
				lnStciamt11 = null;
				lcStcichar1 = null;
				lcStcichar2 = null;
				lcStcichar3 = null;
				lcUtiname = null;
				lcFirmnumberPara = null;
				lcCompanyidPara = null;
				lcGlobalxmlidPara = null;
				lcGlobalxmlKeyPara = null;
				lcGlobalxmlValuePara = null;
				lcGlobalxmlValueidPara = null;
				lcGlobalxmlvaluenamePara = null;
				lnReportdatePara = null;
				lnStciamt1Para = null;
				lnStciamt2Para = null;
				lnStciamt3Para = null;
				lnStciamt4Para = null;
				lnStciamt5Para = null;
				lnStciamt6Para = null;
				lnStciamt7Para = null;
				lnStciamt8Para = null;
				lnStciamt9Para = null;
				lnStciamt10Para = null;
				lnStciamt11Para = null;
				lcStcichar1Para = null;
				lcStcichar2Para = null;
				lcStcichar3Para = null;
				lcUtinamePara = null;

				return tblMatch;
			}
			catch (Exception loException) {
				// Tries to recover a line number from the stack trace using marker patterns from
				// StringTable. lnLinenumber stays 0 when a marker is not found or no leading
				// digits follow it.
				int lnLinenumber = 0;
				if (Regex.IsMatch(loException.StackTrace, StringTable.ReadString(12078))) {
					if (Regex.Match(loException.StackTrace, StringTable.ReadString(12078)).Index > 0) {
						int.TryParse(Regex.Match(loException.StackTrace.Substring(loException.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out lnLinenumber);
					}
				}
				// The message is built from StringTable text, the exception message, this method's
				// name and the recovered line number, and is left in gcErrormessage for the
				// caller.
				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loException.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + lnLinenumber.ToString();
				// tcCommand holds the last SQL text assigned to it, either the INSERT or the
				// SELECT. It is empty when the failure happens before the insert text is built,
				// because the delete text is set directly on the command.
				loLdcommon.WriteToErrorLog(StringTable.ReadString(425501), loException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "10", tcCommand);

				// The rollback undoes the delete and any inserted rows. loTrans is null when the
				// failure happens before BeginTransaction, and then there is nothing to roll back.
				if (loTrans != null) {
					loTrans.Rollback();
				}

				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}
				return null;
			}
			finally {
				// Runs after every return, including the early null returns. gcConn is disposed
				// and set to null here, so loLdcommon cannot be reused until it is given a new
				// connection.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}

		}
	}
}
