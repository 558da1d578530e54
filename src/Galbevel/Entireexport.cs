/*
 * Exports trade data through the Oracle connection held by the shared ldclasslibrary object.
 * getFinancialstatement builds one large query from StringTable fragments plus date, firm and year
 * values, fills a DataTable, and for rows flagged istomancust rewrites four transaction-number
 * columns through GetOriginalTOMANName. Titansapexport reads rows from an XML file, writes them as
 * colon-separated lines to an output file, and returns a table of file names from a query plus the
 * new file. Both methods report status through loLdcommon.gcErrormessage, and once inside their
 * try blocks they dispose the shared adapter and connection and set them to null, so each call
 * needs a fresh open connection.
 */
using System;
using System.Data;
using Business;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using System.Reflection;
using Resources;

namespace Galbevel
{
    public class Entireexport : Business.BllDisposable
    {
        public Entireexport() { }
		/// <summary>
		/// Returns the filled table named Table_1_Financial_Pos, or null after writing the reason
		/// into loLdcommon.gcErrormessage; the finally block disposes loLdcommon.gcConn on every
		/// path, including the early returns below.
		/// </summary>
		public DataTable getFinancialstatement(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid)
		{
			string lcSql = string.Empty;
     
			try
			{
				// This return is inside the try, so the finally still disposes the adapter and
				// connection and leaves gcConn null.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = "Connection failed. Please contact System Administrator";
					return null;
				}

				// The bitness check only applies on a 64-bit OS; on a 32-bit OS any process
				// passes.
				if (Environment.Is64BitOperatingSystem)
				{
					if (!Environment.Is64BitProcess)
					{
						loLdcommon.gcErrormessage = "This service/application must be runned under x64 enviroment.";
						if (loLdcommon.gcConn.State == ConnectionState.Open)
						{
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}
				string lcDatecondition = "";
				string lcFinlstcompo = loLdcommon.gcFinancialsorting.Trim();
                // marketnature holds one character a firm: the one at the firm number's position
                // must be '1'.
                string lcMarketotc = " and substr(s.marketnature," + loLdcommon.gcFirmnumber + ",1)='1' ";
				DataTable dt = new DataTable();

				// Both dates are formatted with the same format string (resource 435) and spliced
				// into the SQL as text, so the format must match what the surrounding fragments
				// expect.
				lcDatecondition = StringTable.ReadString(380) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(456)
						 + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(549);
				// The trimmed gcFinancialsorting value picks one of two sorting fragments; any
				// value other than resource 580 falls to resource 605.
				string lcSorting = lcFinlstcompo == StringTable.ReadString(580) ? StringTable.ReadString(851) : StringTable.ReadString(605);

				// The SQL is the concatenation of these resource fragments in this exact order, so
				// inserting, dropping or reordering one changes the query text itself.
				lcSql += StringTable.ReadString(1129) + StringTable.ReadString(1168) + StringTable.ReadString(1257) + StringTable.ReadString(1342)
						 + StringTable.ReadString(1427) + StringTable.ReadString(1512) + StringTable.ReadString(1577) + StringTable.ReadString(1662)
						 + StringTable.ReadString(1751) + StringTable.ReadString(1848) + StringTable.ReadString(1929) + StringTable.ReadString(2038)
						 + StringTable.ReadString(2077) + StringTable.ReadString(2215) + StringTable.ReadString(2290) + StringTable.ReadString(2335)
						 + StringTable.ReadString(2412) + StringTable.ReadString(2491) + StringTable.ReadString(2576) + StringTable.ReadString(2657)
						 + StringTable.ReadString(2746) + StringTable.ReadString(2835) + StringTable.ReadString(2932) + StringTable.ReadString(3023)
						 + StringTable.ReadString(3126) + StringTable.ReadString(3219) + StringTable.ReadString(3292) + StringTable.ReadString(3381)
						 + StringTable.ReadString(3486) + StringTable.ReadString(3593) + StringTable.ReadString(3700) + StringTable.ReadString(3807)
						 + StringTable.ReadString(3914) + StringTable.ReadString(4033) + StringTable.ReadString(4090) + StringTable.ReadString(4207)
						 + StringTable.ReadString(4332) + StringTable.ReadString(4449) + StringTable.ReadString(4562) + StringTable.ReadString(4679)
						 + StringTable.ReadString(4821) + StringTable.ReadString(4910) + StringTable.ReadString(5021) + StringTable.ReadString(5124)
						 + StringTable.ReadString(5231) + StringTable.ReadString(5330) + StringTable.ReadString(5409) + StringTable.ReadString(5520);
				// The filter clause combines the date range with the marketnature condition, then
				// appends the financial year as plain text.
				lcSql += StringTable.ReadString(5623) + lcDatecondition + lcMarketotc + StringTable.ReadString(5646);
				lcSql += StringTable.ReadString(5649) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
				lcSql += StringTable.ReadString(5720) + StringTable.ReadString(5725) + StringTable.ReadString(5808) + StringTable.ReadString(5887)
						 + StringTable.ReadString(5912) + StringTable.ReadString(6136) + StringTable.ReadString(6243) + StringTable.ReadString(6469)
						 + StringTable.ReadString(6504) + StringTable.ReadString(6535) + StringTable.ReadString(6604) + StringTable.ReadString(5887)
						 + StringTable.ReadString(6653) + StringTable.ReadString(6877) + StringTable.ReadString(6984) + StringTable.ReadString(6469)
						 + StringTable.ReadString(6504) + StringTable.ReadString(7210) + StringTable.ReadString(7279) + StringTable.ReadString(7328)
						 + StringTable.ReadString(7514) + lcSorting
						 + StringTable.ReadString(7573) + StringTable.ReadString(7741) + StringTable.ReadString(7768)
						 + StringTable.ReadString(7970) + lcSorting
						 + StringTable.ReadString(8021) + StringTable.ReadString(8183)
						 + StringTable.ReadString(8387) + lcSorting
						 + StringTable.ReadString(8456) + StringTable.ReadString(8598) + StringTable.ReadString(8631) + StringTable.ReadString(8668)
						 + StringTable.ReadString(7741) + StringTable.ReadString(7768)
						 + StringTable.ReadString(7970) + lcSorting
						 + StringTable.ReadString(8723) + StringTable.ReadString(8183)
						 + StringTable.ReadString(8885) + lcSorting
						 + StringTable.ReadString(8948) + StringTable.ReadString(8598) + StringTable.ReadString(8631) + StringTable.ReadString(9088)
						 + StringTable.ReadString(7741) + StringTable.ReadString(9143) + StringTable.ReadString(9369) + StringTable.ReadString(9436)
						 + StringTable.ReadString(9662) + StringTable.ReadString(8598) + StringTable.ReadString(9729) + StringTable.ReadString(9790)
						 + StringTable.ReadString(9843) + StringTable.ReadString(9928) + StringTable.ReadString(10029) + StringTable.ReadString(10106)
						 + StringTable.ReadString(10191) + StringTable.ReadString(10304) + StringTable.ReadString(10385) + StringTable.ReadString(10462)
						 + StringTable.ReadString(10547) + StringTable.ReadString(10632) + StringTable.ReadString(10725) + StringTable.ReadString(10822)
						 + StringTable.ReadString(10915) + StringTable.ReadString(11004) + StringTable.ReadString(11073) + StringTable.ReadString(11158)
						 + StringTable.ReadString(11251) + StringTable.ReadString(11358) + StringTable.ReadString(11465) + StringTable.ReadString(11572)
						 + StringTable.ReadString(11679) + StringTable.ReadString(11792) + StringTable.ReadString(11845) + StringTable.ReadString(11876);
				lcSql += lcSorting;

				loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
				int lnRowcnt = loLdcommon.moDataadapter.Fill(dt);

				for (int i = 0; i <= dt.Rows.Count - 1; i++)
				{
					string lcMasqn;
					string lcMabqn;
					string lcMsqn;
					string lcMbqn;
					// Only a flag value of exactly 1 sends the four numbers through
					// GetOriginalTOMANName; a DBNull flag makes Convert.ToInt32 throw, which lands
					// in the catch below.
					if (Convert.ToInt32(dt.Rows[i]["istomancust"]) == 1)
					{
						lcMasqn = GetOriginalTOMANName(Convert.ToString(dt.Rows[i]["SELLTRANSACTNO"]), tnDatasessionid, loLdcommon);
						lcMabqn = GetOriginalTOMANName(Convert.ToString(dt.Rows[i]["BUYTRANSACTNO"]), tnDatasessionid, loLdcommon);
                        lcMsqn = GetOriginalTOMANName(Convert.ToString(dt.Rows[i]["SltSellerTranNo"]), tnDatasessionid, loLdcommon);
                        lcMbqn = GetOriginalTOMANName(Convert.ToString(dt.Rows[i]["BYRBuyTranNo"]), tnDatasessionid, loLdcommon);
					}
					else
					{
						lcMasqn = Convert.ToString(dt.Rows[i]["SELLTRANSACTNO"]);
						lcMabqn = Convert.ToString(dt.Rows[i]["BUYTRANSACTNO"]);
                        lcMsqn = Convert.ToString(dt.Rows[i]["SltSellerTranNo"]);
                        lcMbqn = Convert.ToString(dt.Rows[i]["BYRBuyTranNo"]);
					}

					// Trimming happens in both branches, so every row leaves with trimmed
					// transaction numbers.
					dt.Rows[i]["SELLTRANSACTNO"] = lcMasqn.Trim();
					dt.Rows[i]["BUYTRANSACTNO"] = lcMabqn.Trim();
                    dt.Rows[i]["SltSellerTranNo"] = lcMsqn.Trim();
                    dt.Rows[i]["BYRBuyTranNo"] = lcMbqn.Trim();
				}
				// AcceptChanges marks the rewritten rows as Unchanged, so the table reads as a
				// fresh query result with no pending modifications.
				dt.AcceptChanges();
				dt.TableName = "Table_1_Financial_Pos";
				lcSql = null;
				loLdcommon.gcErrormessage = "Total record exported : " + dt.Rows.Count.ToString();
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				return dt;
			}
			catch (Exception ex)
			{
				int lnErrorlinenbr = 0;

				if (Regex.IsMatch(ex.StackTrace, @"line\s[0-9]+"))
				{
					if (Regex.Match(ex.StackTrace, @"line\s[0-9]+").Index > 0)
					{
						lnErrorlinenbr = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line\s[0-9]+").Value.Substring(5));
					}
				}

				loLdcommon.gcErrormessage = "Error : " + ex.Message + " : Error on line " + MethodBase.GetCurrentMethod().Name + " : " + lnErrorlinenbr.ToString();
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				loLdcommon.WriteToErrorLog(StringTable.ReadString(12185), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSql);
				return null;
			}
			finally
			{
				// Runs after every return in the try and after the catch, so the caller's gcConn
				// is always disposed and nulled by this method.
				if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
				loLdcommon.moDataadapter = null;

				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}
        // Function to GetOriginalTOMANName
        private string GetOriginalTOMANName(string Tomnamestring, int tnDataSessionId, ldclasslibrary loLdcommon)
        {
            try
            {
                string Changetomnamestring = null;
                string captoms = null;
                string smalstoms = null;
                int ntmpexpr = 0;
                int nsw = 0;
                int j = 0;
                string strnm = null;
                int tmpnop = 0;
                string tmpstr = null;

                // Substitution table of 56 characters; the input's first character chooses where a
                // 59-character window into it starts.
                smalstoms = "####abcdefghijklmnopqrstuvwxyzNTSGPABCDEFHIJKLMOQRUVWXYZ";
                captoms = StringTable.ReadString(12347);
                // InStr is 1-based and case-sensitive here, returning 0 when absent; for a first
                // character 'a' it returns 5, since four '#' come first.
                ntmpexpr = Strings.InStr(smalstoms, Tomnamestring.Substring(0, 1), CompareMethod.Binary);
                // Doubling the table lets the 59-character window wrap past the end; when the
                // first character is not found, the whole doubled string is left as the window.
                smalstoms = smalstoms + smalstoms;
                if (ntmpexpr > 0) smalstoms = smalstoms.Substring(ntmpexpr - 1, 59);
                Changetomnamestring = "";
                tmpnop = Strings.Len(Tomnamestring) - 1;
                // The loop starts at index 1, so the first character only selects the window and
                // is dropped from the result; a one-character input returns an empty string.
                for (j = 1; j <= tmpnop; j++)
                {
                    strnm = Strings.UCase(Tomnamestring.Substring(j, 1));
                    // Each later character is uppercased and looked up in captoms; its 1-based
                    // position there picks the character at the same position in the window.
                    // Example: with first character 'a', a character found at position 1 of
                    // captoms becomes 'a'.
                    nsw = Strings.InStr(captoms, strnm, CompareMethod.Binary);
                    if (nsw != 0)
                    {
                        tmpstr = smalstoms.Substring(nsw - 1, 1);
                    }
                    else
                    {
                        // Characters absent from captoms, such as spaces or digits, pass through
                        // in their uppercased form.
                        tmpstr = strnm;
                    }
                    Changetomnamestring = Changetomnamestring + tmpstr;
                }
                // Lowercasing before ToTitleCase makes the final casing independent of the table's
                // case; "ab cd" becomes "Ab Cd" under the current culture.
                Changetomnamestring = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Changetomnamestring.ToLower());
                return Changetomnamestring;
            }
            catch (Exception ex)
            {
                // An empty input makes Substring(0, 1) throw, and a null input throws as well;
                // both end here with a null return. Convert.ToString of a DBNull column gives an
                // empty string, so such rows reach this path.
                int lnErrorlinenbr = 0;

                if (Regex.IsMatch(ex.StackTrace, @"line\s[0-9]+"))
                {
                    if (Conversion.Val(Regex.Match(ex.StackTrace, @"line\s[0-9]+").Index) > 0)
                    {
                        lnErrorlinenbr = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line\s[0-9]+").Value.Substring(5));
                    }
                }

                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Error on line " + MethodBase.GetCurrentMethod().Name + " : " + lnErrorlinenbr.ToString();
                // This closes the caller's shared connection too, although the caller's table is
                // already filled by then.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loLdcommon.WriteToErrorLog("Function " + MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");
                return null;
            }
        }
        /// <summary>
        /// tblFilename comes back null on any failure; otherwise it holds the rows of the file-name
        /// query plus one added row for the written file.
        /// </summary>
        public void Titansapexport(string tcFilepath, out DataTable tblFilename, string tcSapfile, Ldcommon.ldclasslibrary loLdcommon, string tcMarginfile, DateTime tdEnddate)
        {
            tblFilename = new DataTable();

            // These early returns sit before the try, so the finally does not run on them and the
            // connection is not disposed here.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection failed. Please contact System Administrator";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tblFilename = null;
                return;
            }

            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "This service/application must be runned under x64 enviroment.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblFilename = null;
                    return;
                }
            }

            StreamWriter file = null;
            string lcSql = string.Empty;
            try
            {
                // This return and the directory return below are inside the try, so the finally
                // still disposes the connection.
                if (String.IsNullOrEmpty(tcSapfile) == true)
                {
                    loLdcommon.gcErrormessage = "Output filename is missing.";
                    tblFilename = null;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return;
                }
                DataTable dt = new DataTable();
                // The margin file must carry the columns read below: SECID, tdate, symbol,
                // stockname, the four transaction-number columns, and the ones named by resources.
                dt.ReadXml(tcMarginfile);

                string lcoutfile;
                // A blank tcFilepath falls back to the user's temp directory; a missing directory
                // is created, and if creation fails the method returns null.
                if (tcFilepath.Trim() == "") { lcoutfile = Path.GetTempPath(); } else { lcoutfile = tcFilepath.Trim(); }
                if (Directory.Exists(lcoutfile) == false) { if (loLdcommon.Createdirectory(lcoutfile) == false) { tblFilename = null; return; } }

                // The path is joined with a literal backslash, so tcFilepath must not already end
                // with one or the name gets a doubled separator.
                string name = lcoutfile + "\\" + tcSapfile;

                lcSql = StringTable.ReadString(12628);
                lcSql += StringTable.ReadString(12699);
                lcSql += StringTable.ReadString(12742);
                lcSql += StringTable.ReadString(12763);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Fill builds tblFilename's columns from the query, so the query result must
                // include FILENAME and FILEFLAG for the added row below to succeed.
                int lnRowcnt = loLdcommon.moDataadapter.Fill(tblFilename);
                DataRow loFilerow = tblFilename.NewRow();
                loFilerow["FILENAME"] = name;
                loFilerow["FILEFLAG"] = 0 ;
                tblFilename.Rows.Add(loFilerow);

                file = new StreamWriter(name);//For writing
                long lnCredit = 0;
                long lnEntries = 0;
                int n = 0;
                // Writes one line per XML row, and lnEntries counts the lines written.
                while (n <= dt.Rows.Count - 1)
                {
                    DateTime ldSdate = Convert.ToDateTime(dt.Rows[n]["tdate"]);
                    DateTime ldEdate = Convert.ToDateTime(dt.Rows[n][StringTable.ReadString(12859)]);
                    // Each line is colon-separated; the value field uses resource column 12948
                    // when it is positive and otherwise resource column 12965, and the four
                    // transaction numbers are joined with the resource 5646 text rather than
                    // colons.
                    file.WriteLine(Convert.ToString(dt.Rows[n]["SECID"]).Trim() + ":" + ldSdate.ToString(StringTable.ReadString(435)) + ":" + ldEdate.ToString(StringTable.ReadString(435)) + ":" + Convert.ToString(dt.Rows[n][StringTable.ReadString(12914)])
                        + ":" + Convert.ToString(dt.Rows[n][StringTable.ReadString(12925)]) + ":" + Convert.ToString(Convert.ToDouble(dt.Rows[n][StringTable.ReadString(12948)]) > 0 ? Convert.ToDouble(dt.Rows[n][StringTable.ReadString(12948)]) : Convert.ToDouble(dt.Rows[n][StringTable.ReadString(12965)])) + ":"
                        + Convert.ToString(dt.Rows[n]["SECID"]) + ":" + Convert.ToString(dt.Rows[n]["symbol"]) + ":" + Convert.ToString(dt.Rows[n]["stockname"]) + ":"
                        + Convert.ToString(dt.Rows[n]["SELLTRANSACTNO"]).Trim() + StringTable.ReadString(5646) + Convert.ToString(dt.Rows[n]["BUYTRANSACTNO"]).Trim() + StringTable.ReadString(5646)
                        + Convert.ToString(dt.Rows[n]["SltSellerTranNo"]).Trim() + StringTable.ReadString(5646) + Convert.ToString(dt.Rows[n]["BYRBuyTranNo"]).Trim() + ":"
                        + Convert.ToString(dt.Rows[n][StringTable.ReadString(13016)]));
                    lnEntries = lnEntries + 1;
                    n++;
                }
                // Closing flushes the writer before FileInfo and GetLastWriteTime read the file,
                // so the recorded size counts every written line.
                if (file != null) file.Close();

                // Records the file's end date, path, entry count, size and write time under the
                // "START:SAPFILE" tag through the shared object.
                string lcSTemp = loLdcommon.setUserImportFilesstat(tdEnddate, "START:SAPFILE", name, StringTable.ReadString(5646), StringTable.ReadString(5646), 0, lnCredit, lnEntries, (new FileInfo(name)).Length, File.GetLastWriteTime(name),0,0);

                loLdcommon.gcErrormessage = "Total record exported : ";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (file != null) file.Dispose();
                lcSql = null;
                if (dt != null) dt.Dispose(); dt = null;
                return;
            }
            catch (Exception ex)
            {
                int lnErrorlinenbr = 0;
                // Nulling the out table here means callers see null on any exception, even after
                // Fill or file writing has started.
                tblFilename = null;

                if (Regex.IsMatch(ex.StackTrace, @"line\s[0-9]+"))
                {
                    if (Regex.Match(ex.StackTrace, @"line\s[0-9]+").Index > 0)
                    {
                        lnErrorlinenbr = Convert.ToInt32(Regex.Match(ex.StackTrace, @"line\s[0-9]+").Value.Substring(5));
                    }
                }

                // Closing the writer releases the output file handle, which may hold a partly
                // written file.
                if (file != null) file.Close();

                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Error on line " + MethodBase.GetCurrentMethod().Name + " : " + lnErrorlinenbr.ToString();
                loLdcommon.WriteToErrorLog(StringTable.ReadString(13060), ex.StackTrace, loLdcommon.gcErrormessage, StringTable.ReadString(5646), StringTable.ReadString(5646), lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return;
            }
            finally
            {
                // As in getFinancialstatement, every path inside the try ends with the adapter and
                // connection disposed and gcConn set to null.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
	}
}
