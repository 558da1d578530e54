/*
 * Builds a large Oracle report query from string-table fragments and runs it on the caller's open
 * connection. It writes each returned row to a pipe-separated text file and also returns the rows
 * as a table. getIvrmasterdetails first checks the connection and process bitness, then picks or
 * creates the output folder and builds optional branch IN clauses from the ldclasslibrary state.
 * It splices the firm number, commodity firm filter and financial year into the query, using
 * ReadSqlParts to join fragments in order and EscapeSqlLiteral to double quotes. Outcome text goes
 * to loLdcommon.gcErrormessage, and the shared adapter and connection are disposed and cleared on
 * exit.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using Business;
using Resources;

using Ldcommon;
namespace belbenix;

public partial class ArbitrageInterestService : BllDisposable
{
    /// <summary>
    /// Returns the fetched rows and sets tcOutputfile to the written file's path on success. On a
    /// failed precondition or any exception it returns null and leaves tcOutputfile null. Because
    /// the finally block also runs after the early returns inside try, loLdcommon.gcConn is
    /// disposed and set to null on every exit, even when it was found not open, so each call needs
    /// a fresh connection.
    /// </summary>
    public DataTable getIvrmasterdetails(string tcCommodityFirmfilter, Ldcommon.ldclasslibrary loLdcommon, out string tcOutputfile, string tcFilepath)
    {

        // The out parameter must be assigned before any return, and null here tells the caller
        // that no file was produced.
        tcOutputfile = null;

        string lcSqlStatement = null;
        StreamWriter Exportfile = null;
        string lOutputFile;
        DataTable loDataTable = new DataTable();

        try
        {
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection is not open";
                return null;
            }

            //CHECKING OPERATING SYSTEM AND ENVIRONMENT 64bit
            if (Environment.Is64BitOperatingSystem)
            {
                // A 32-bit process on a 64-bit OS is refused with a message; on a 32-bit OS this
                // check is skipped entirely.
                if (Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Please set Platform Target as x64 in [Properties->Build->Platform target]";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
            }

            string lOutputFile1 = string.Empty;
            // A blank or whitespace-only path falls back to the temp folder; a null tcFilepath
            // throws here and ends in the catch block.
            if (tcFilepath.Trim() == "")
            {
                lOutputFile1 = Path.GetTempPath();
            }
            else
            {
                lOutputFile1 = tcFilepath.Trim();
            }

            if (!System.IO.Directory.Exists(lOutputFile1))
            {
                // On failure the method returns null without writing gcErrormessage itself.
                if (!loLdcommon.Createdirectory(lOutputFile1))
                {
                    return null;
                }
            }

            loDataTable = new DataTable();

            string lcSubho = "";

            string lcSubhowhere1 = "";
            // A branch filter is added only for a branch id starting with "h" other than "hoall";
            // a null or other id leaves both clauses empty. An empty gcBranchid makes Substring
            // throw, which lands in the catch block.
            if (loLdcommon.gcBranchid != null)
            {
                if (loLdcommon.gcBranchid.Substring(0, 1) == "h")
                {
                    if (loLdcommon.gcBranchid != "hoall")
                    {
                        // A gnSubho of 1 restricts rows to the listed sub-branches; any other
                        // value restricts them to gcBranchcode alone.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 0;
                            lcSubho = lcSubho + " AND a.branch_id in (";
                            // The list stops at the first blank entry. For {"A","B",""}: 'A' gets
                            // " , ", 'B' sees a blank next entry, so the closing text from entry
                            // 13158 is appended and the loop breaks, giving " AND a.branch_id in
                            // ('A' , 'B'" plus that text.
                            for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                lcSubho = lcSubho + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchho[i]) + "'";
                                // The last entry gets the same closing text.
                                if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                    {
                                        lcSubho = lcSubho + " , ";
                                    }
                                    else
                                    {
                                        lcSubho = lcSubho + StringTable.ReadString(13158);
                                        break;
                                    }
                                }
                                else
                                {
                                    lcSubho = lcSubho + StringTable.ReadString(13158);
                                }
                            }

                            // A second IN list over gaSubbranchcode is built when any of the seven
                            // filter flags is 1; every arm of the chain below appends the same
                            // quoted code. Both lists are joined into the query with AND, so a
                            // row's branch must satisfy both.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                i = 0;
                                lcSubhowhere1 = lcSubhowhere1 + " AND a.branch_id in (";
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    else
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                                    }
                                    // Same ending rule as the first list: close at the last entry,
                                    // or at the first blank next entry and stop.
                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            lcSubhowhere1 = lcSubhowhere1 + " , ";
                                        }
                                        else
                                        {
                                            lcSubhowhere1 = lcSubhowhere1 + StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcSubhowhere1 = lcSubhowhere1 + StringTable.ReadString(13158);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The single-branch clause supplies its own closing quote and
                            // parenthesis rather than the string-table closing text.
                            lcSubho = lcSubho + " AND a.branch_id ='" + EscapeSqlLiteral(loLdcommon.gcBranchcode) + "') ";
                        }
                    }
                }
            }

            lcSqlStatement = "";
            // Fragments are read and joined in exactly this order. Some ids appear more than once
            // because the same text is reused, so reordering or removing duplicates changes the
            // SQL.
            lcSqlStatement += ReadSqlParts(1961587, 1961624, 1961727, 1961834, 1961943, 1962046, 1962192, 1962340, 1962488, 1962636,
                1962792, 1962966, 1963096, 1963332, 1963626, 1963096, 1963332, 1963836, 1964048, 1964159,
                1964353, 1964483, 1964604, 1964778, 1964970, 1965053, 1965199, 1965284, 1965393, 1965494,
                1965573, 1965660, 1965755, 1965844, 1965943, 1966054, 1966147, 1966204, 1966301, 1966422,
                1966539, 1966632, 1966725, 1966840, 1966939, 1967062, 1967181, 1967276, 1967373, 1967496,
                1967595, 1967712, 1967825, 1967914, 1968005, 1968122, 1968221, 1968342, 1968459, 1968552,
                1968647, 1968768, 1968861, 1968982, 1969099, 1969192, 1969287, 1969408, 1969507, 1969628,
                1969745, 1969838, 1969927, 1970048, 1970141, 1970262, 1970379, 1970472, 1970567, 1970688,
                1970787, 1970908, 1971025, 1971118, 1971207, 1971328, 1971427, 1971548, 1971665, 1971758,
                1971847, 1971968, 1972067, 1972188, 1972305, 1972398, 1972493, 1972614, 1972735, 1972887,
                1973035, 1973165, 1973319, 1973465, 1973566, 1973706, 1973838, 1973947, 1974091, 1974227,
                1974308, 1974438, 865276, 1974559, 1974684, 1974801, 1974850, 1974963, 1975119);
            // The firm number is escaped and placed between fragments; the financial year is an
            // integer and goes in unescaped.
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1975206) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(147231) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
            lcSqlStatement += ReadSqlParts(1975313, 1975374, 1975491, 1974801, 1975616, 1975746, 1975906);
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1975999) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
            lcSqlStatement += ReadSqlParts(1976116, 1976284);
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1976424) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
            // The branch clauses are spliced in at this point, between the firm-number part and
            // the commodity part; when both are empty, nothing is added.
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(5646) + lcSubho + lcSubhowhere1;

            lcSqlStatement += ReadSqlParts(1976495, 1976580, 1976619, 1976724, 1976839, 1976956, 1977067, 1977215, 1977373, 1977505,
                1977616, 1977854, 1978150, 1978362, 1977854, 1978600, 1978814, 1978927, 1979123, 1979255,
                1979378, 1979510, 1979704, 1979789, 1979937, 1980024, 1980131, 1980271, 1980352, 1980441,
                1980538, 1980629, 1980736, 1980849, 1980944, 1966204, 1981001, 1981122, 1981239, 1981332,
                1981425, 1966840, 1981546, 1981667, 1981784, 1981877, 1981972, 1967496, 1982093, 1982214,
                1982331, 1982424, 1982519, 1968122, 1968221, 1968342, 1968459, 1982640, 1982735, 1972614,
                1972735, 1972887, 1973035, 1973165, 1973319, 1973465, 1973566, 1973706, 1973838, 1973947,
                1974091, 1974227, 1974308, 1974438, 865276, 1974559, 1974684, 1982856, 1982979, 1983145);
            // The second part repeats the pattern with tcCommodityFirmfilter in place of
            // gcFirmnumber, and it reuses fragment 1976424 from the first part.
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1983244) + EscapeSqlLiteral(tcCommodityFirmfilter) + StringTable.ReadString(375);
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1983363) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
            lcSqlStatement += ReadSqlParts(1983488, 1983557, 1975491, 1983682, 1983820, 1983992);
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1984095) + EscapeSqlLiteral(tcCommodityFirmfilter) + StringTable.ReadString(375);
            lcSqlStatement += ReadSqlParts(1984222, 1984400);
            lcSqlStatement = lcSqlStatement + StringTable.ReadString(1976424) + EscapeSqlLiteral(tcCommodityFirmfilter) + StringTable.ReadString(375);

            lcSqlStatement += ReadSqlParts(1984527, 1984610, 1984760, 1984904, 1985056, 1985196, 1985380, 1985580, 1985707, 1985871,
                1986041, 1986193, 1986351, 1986478, 1986599, 1986799, 1986969, 1987109, 1987224, 1987370,
                1987518, 1987694, 1987828, 1987986, 1988168, 1988332, 1988466, 1988624, 1988749, 1988808,
                1988891, 729904, 1989002);

            // The adapter is kept on loLdcommon so the finally block can dispose it.
            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
            loLdcommon.moDataadapter.Fill(loDataTable);

            // The name is the folder, "//IVR_", the trimmed user id, "_", the day, month and
            // four-digit year, then ".txt". A second run by the same user on the same day
            // overwrites the earlier file, since StreamWriter replaces an existing file.
            lOutputFile = lOutputFile1 + "//IVR_" + loLdcommon.gcUserid.Trim() + "_" + DateTime.Now.ToString("ddMMyyyy") + ".txt";
            Exportfile = new StreamWriter(lOutputFile);

            // Twenty-seven string-table ids name the result columns; their order sets the field
            // order in every exported line.
            int[] laColumnIds = { 1989132, 735630, 1989149, 1375345, 619651, 1989170, 502366, 1989207, 1989222,
                                  1826490, 1989239, 1989262, 1989275, 1989284, 1989321, 1989348, 1989365, 1989372,
                                  1989391, 1989404, 1989433, 1989446, 1989467, 1989496, 1989519, 1989532, 395032 };

            for (int i = 0; i <= loDataTable.Rows.Count - 1; i++)
            {
                StringBuilder lcLine = new StringBuilder();
                foreach (int lnColumnId in laColumnIds)
                {
                    // Each value is trimmed and followed by "|", so a line ends with a trailing
                    // pipe. DBNull becomes an empty field, and a column name missing from the
                    // result throws into the catch block.
                    lcLine.Append(Convert.ToString(loDataTable.Rows[i][StringTable.ReadString(lnColumnId)]).Trim()).Append("|");
                }
                Exportfile.WriteLine(lcLine.ToString());
            }

            if (Exportfile != null)
            {
                Exportfile.Close();
            }

            tcOutputfile = lOutputFile;
            loDataTable.TableName = "DataTable";
            // A zero count still counts as success and still leaves an empty file.
            loLdcommon.gcErrormessage = "Sucessful. Count=" + loDataTable.Rows.Count.ToString();

            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                loLdcommon.gcConn.Close();
            if (Exportfile != null)
            {
                Exportfile.Dispose();
            }
            Exportfile = null;
            // ToTable builds a new table from the default view, which has no filter or sort here,
            // so it holds the same rows.
            return loDataTable.DefaultView.ToTable();

        }
        catch (Exception ex)
        {
            string procname = string.Empty;
            //CHECKING IF STACKTRACE THRU STORED PROCEDURE OR NOT
            if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "PL/SQL"))
            {
                if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "PL/SQL").Index > 0)
                {
                    procname = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("PL/SQL", 0) + 6));
                }
            }

            loLdcommon.gcErrormessage = "Error: " + ex.Message + System.Environment.NewLine + "Method : " + MethodBase.GetCurrentMethod().Name + " Procname :" + procname;
            // The SQL built so far is logged, so a failure part-way shows how far assembly got.
            loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSqlStatement);
            if (Exportfile != null)
            {
                Exportfile.Close();
            }
            // The connection is closed before returning null; the finally block then disposes it.
            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                loLdcommon.gcConn.Close(); return null;

        }
        finally
        {
            // The null-conditional call covers exits before the adapter was created, such as the
            // early returns and exceptions during query building.
            loLdcommon.moDataadapter?.Dispose();
            loLdcommon.moDataadapter = null;
            loLdcommon.gcConn.Dispose();
            loLdcommon.gcConn = null;
        }
    }

    /// <summary>
    /// Joins the string-table entries in argument order; an empty argument list yields an empty
    /// string.
    /// </summary>
    private static string ReadSqlParts(params int[] tnPartIds)
    {
        StringBuilder lcParts = new StringBuilder();
        foreach (int lnPartId in tnPartIds)
        {
            lcParts.Append(StringTable.ReadString(lnPartId));
        }
        return lcParts.ToString();
    }

    /// <summary>
    /// Doubles each single quote so an inserted value stays inside its quoted literal, for example
    /// AB'C becomes AB''C; a null value becomes an empty string.
    /// </summary>
    private static string EscapeSqlLiteral(object tvValue)
    {
        return Convert.ToString(tvValue).Replace("'", "''");
    }
}
