/*
 * Three query methods build Oracle SQL text by appending fragments read from StringTable by
 * numeric id, splicing in the caller's firm number (single quotes doubled by EscapeSqlLiteral)
 * and, in two of them, a date formatted as dd-MM-yyyy, then fill a DataTable through an
 * OracleDataAdapter. All three share state on the ldclasslibrary object passed in: they read its
 * open connection gcConn, keep the adapter in moDataadapter, report status through gcErrormessage
 * and send exceptions to WriteToErrorLog. Each call closes, disposes and nulls gcConn in its
 * finally block, so the caller must assign a freshly opened connection before every call. Guard
 * refusals and exceptions return null with gcErrormessage explaining why.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using Business;
using Ldcommon;
using System.Reflection;
using Resources;

namespace Sydalia
{
    public partial class utinew: BllDisposable
    {
        /// <summary>
        /// Returns the rows of a query whose middle section depends on tnPreviousuyear. It returns
        /// null when the connection is not open, when a 32-bit process runs on a 64-bit OS, when
        /// the query yields no rows, or when an exception is caught.
        /// </summary>
        public DataTable PositionSquareoffdates(ldclasslibrary loLdcommon, DateTime tdCurrentdate, int tnPreviousuyear)
        {
            // Declared outside the try so the catch block can pass whatever SQL text has been
            // built so far to the error log.
            string lcSqlstring = string.Empty;

            try
            {
                // Even on this early return the finally block still runs, so the connection object
                // is disposed and gcConn is left null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open";
                    return null;
                }
                // Only the combination of a 64-bit OS and a 32-bit process is refused. A 64-bit
                // process, or any process on a 32-bit OS, continues to the query.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Update failure because the application is running W64 mode. Change platform to x86 in Processing | Options | Internal Setting | Platform & Period";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The fragments are appended strictly in order to form one statement, so
                // inserting, removing or reordering a line changes the SQL text that reaches
                // Oracle.
                lcSqlstring = "";
                lcSqlstring = lcSqlstring + StringTable.ReadString(150343);
                lcSqlstring = lcSqlstring + StringTable.ReadString(262785);
                lcSqlstring = lcSqlstring + StringTable.ReadString(262864);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263066);
                // The firm number goes between fragments 263226 and 375 after its single quotes
                // are doubled, so a value such as 12'3 is written as 12''3.
                lcSqlstring = lcSqlstring + StringTable.ReadString(263226) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263305);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263390);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263475);
                // A value of exactly 1 selects fragment 263576. Any other value, including 0, 2 or
                // a negative number, selects 263790.
                if (tnPreviousuyear == 1)
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(263576);
                }
                else
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(263790);
                }
                // The same firm splice occurs a second time, so the firm number appears twice in
                // the final statement and both places must change together.
                lcSqlstring = lcSqlstring + StringTable.ReadString(263226) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263305);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263390);
                lcSqlstring = lcSqlstring + StringTable.ReadString(263956);
                // The date is written as text with the day and month zero-padded and a four-digit
                // year, so day 5 of month 3 becomes "05-03-" followed by the year. Any time-of-day
                // part of tdCurrentdate is dropped.
                lcSqlstring = lcSqlstring + StringTable.ReadString(264071) + tdCurrentdate.ToString("dd-MM-yyyy") + StringTable.ReadString(264140);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264177);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264252);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264327);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264402);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264477);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264552);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264627);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264702);
                lcSqlstring = lcSqlstring + StringTable.ReadString(264928);
                lcSqlstring = lcSqlstring + StringTable.ReadString(265220);
                lcSqlstring = lcSqlstring + StringTable.ReadString(265466);
                lcSqlstring = lcSqlstring + StringTable.ReadString(265712);
                lcSqlstring = lcSqlstring + StringTable.ReadString(265958);
                lcSqlstring = lcSqlstring + StringTable.ReadString(266208);
                lcSqlstring = lcSqlstring + StringTable.ReadString(266462);
                lcSqlstring = lcSqlstring + StringTable.ReadString(266716);
                lcSqlstring = lcSqlstring + StringTable.ReadString(266970);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267110);
                lcSqlstring = lcSqlstring + StringTable.ReadString(153945);
                lcSqlstring = lcSqlstring + StringTable.ReadString(153990);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154035);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154080);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154125);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154170);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154215);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154260);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154305);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154350);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154395);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154440);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154485);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154530);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154575);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154620);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154665);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154712);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154761);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154808);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154857);
                lcSqlstring = lcSqlstring + StringTable.ReadString(154904);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267153);

                // The adapter is stored on loLdcommon rather than in a local so that the finally
                // block can dispose it on every exit path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);

                DataTable loTable = new DataTable();
                // Fill leaves an already open connection open, which is why both branches below
                // close gcConn themselves.
                int lnCount = loLdcommon.moDataadapter.Fill(loTable);

                // An empty result is reported the same way as a failure, as null with a message
                // set. A caller that needs to tell the cases apart must read gcErrormessage.
                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Position exists for squareoff";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSqlstring = null;
                    return null;
                }
                else
                {
                    // gcErrormessage also carries success status here, for example "Rows count
                    // :12" for twelve rows.
                    loLdcommon.gcErrormessage = "Rows count :" + loTable.Rows.Count;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSqlstring = null;
                    return loTable;
                }
            }
            catch (Exception loEx)
            {
                // A method-name tail is taken from the stack trace only when the trace contains a
                // single quote at an index above 0. It is the substring starting six characters
                // after the first "Sydalia." occurrence, so if "Sydalia." begins at index 30 the
                // text from index 36 onward is kept.
                string lcMethodname = string.Empty;
                if (Regex.IsMatch(loEx.StackTrace, "'"))
                {
                    if (Regex.Match(loEx.StackTrace, "'").Index > 0)
                    {
                        lcMethodname = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf("Sydalia.", 0) + 6));
                    }
                }
                // The message joins the fixed leading literal, the exception message, a newline,
                // two spaces, the current method name and the extracted tail. The same leading
                // literal is used in all three methods.
                loLdcommon.gcErrormessage = "Sydalia.ProcessAgainstGroup(" + loEx.Message + Environment.NewLine + " " + " " + MethodBase.GetCurrentMethod().Name + ") ==> " + lcMethodname;
                // The log call receives the method name as a literal, the firm number, fragment
                // 5646 and the SQL text built so far.
                loLdcommon.WriteToErrorLog("PositionSquareoffdates", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This block runs after every return, including the guard returns, so loLdcommon
                // never keeps an adapter or a connection once the method ends.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        /// <summary>
        /// Runs a single query filtered by firm number and date. The guards, the null-on-empty
        /// contract and the cleanup of gcConn match PositionSquareoffdates.
        /// </summary>
        public DataTable Autopostionsqoffreconcile(ldclasslibrary loLdcommon, DateTime tdCurrentdate)
        {
            string lcSqlstring = string.Empty;
            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open";
                    return null;
                }
                // This nested check rejects the same case as the combined condition in
                // PositionSquareoffdates: a 32-bit process on a 64-bit OS.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Update failure because the application is running W64 mode. Change platform to x86 in Processing | Options | Internal Setting | Platform & Period";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                lcSqlstring = "";
                lcSqlstring = lcSqlstring + StringTable.ReadString(267243);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267316);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267389);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267506);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267547);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267642);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267755);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267868);
                lcSqlstring = lcSqlstring + StringTable.ReadString(267989);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268094);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268242);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268398);
                // Firm number splice between fragments 268572 and 375, with its quotes doubled as
                // in the other methods.
                lcSqlstring = lcSqlstring + StringTable.ReadString(268572) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                // The date uses the same dd-MM-yyyy text form, but here it is closed by fragment
                // 65816 rather than 264140.
                lcSqlstring = lcSqlstring + StringTable.ReadString(268629) + tdCurrentdate.ToString("dd-MM-yyyy") + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268698);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268755);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268880);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268903);
                lcSqlstring = lcSqlstring + StringTable.ReadString(268952);
                // The adapter is held on loLdcommon so the finally block can dispose it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);

                DataTable loTable = new DataTable();
                Int32 lnCount = loLdcommon.moDataadapter.Fill(loTable);

                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Position exists for squareoff";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Unlike PositionSquareoffdates, the empty table is disposed here before null
                    // is returned, because no caller receives it.
                    loTable.Dispose();
                    return null;
                }
                else
                {
                    loLdcommon.gcErrormessage = "Rows count :" + loTable.Rows.Count;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSqlstring = null;
                    return loTable;
                }
            }
            catch (Exception loEx)
            {
                string lcMethodname = string.Empty;
                if (Regex.IsMatch(loEx.StackTrace, "'"))
                {
                    if (Regex.Match(loEx.StackTrace, "'").Index > 0)
                    {
                        lcMethodname = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf("Sydalia.", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Sydalia.ProcessAgainstGroup(" + loEx.Message + Environment.NewLine + " " + " " + MethodBase.GetCurrentMethod().Name + ") ==> " + lcMethodname;
                // The logged name comes from reflection, which inside this method yields
                // "Autopostionsqoffreconcile".
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        /// <summary>
        /// Chooses one of two queries by tnAngleselection and returns the filled table even when it
        /// has no rows. Null is returned only for the guard cases or a caught exception.
        /// </summary>
        public DataTable getScbusukjobs(int tnAngleselection, ldclasslibrary loLdcommon)
        {
            string lcSqlstring = string.Empty;

            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open";
                    return null;
                }
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Update failure because the application is running W64 mode. Change platform to x86 in Processing | Options | Internal Setting | Platform & Period";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // The table is created before the branch so that whichever query is chosen fills
                // the same object.
                DataTable loTable = new DataTable();
                // A value of exactly 1 builds the first query. Every other value builds the
                // second.
                if (tnAngleselection == 1)
                {
                    lcSqlstring = StringTable.ReadString(268999);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269096);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269191);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269290);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269389);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269488);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269571);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269666);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269753);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269860);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(269967);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270074);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270153);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270244);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270380);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270516);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270623);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270722);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270833);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(270948);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271063);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271178);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271293);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271416);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271543);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271662);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271781);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(271896);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272011);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272130);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272247);
                    // In this branch the firm splice is the last piece appended, so it closes the
                    // statement.
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272334) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);

                }
                else
                {
                    lcSqlstring = StringTable.ReadString(272425);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272532);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272682);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272840);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(272933);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273071);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273201);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273322);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273439);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273564);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273681);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273790);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(273895);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(274033);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(274163);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(274284);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(274399);
                    // In this branch too the firm splice is the final piece of the statement.
                    lcSqlstring = lcSqlstring + StringTable.ReadString(274482) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                }
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                Int32 lncount = loLdcommon.moDataadapter.Fill(loTable);

                // There is no empty-result check, so zero rows still returns a table and sets
                // gcErrormessage to "Rows count :0".
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }


                loLdcommon.gcErrormessage = "Rows count :" + loTable.Rows.Count;
                lcSqlstring = null;
                return loTable;

            }
            catch (Exception loEx)
            {
                string lcMethodname = string.Empty;
                if (Regex.IsMatch(loEx.StackTrace, "'"))
                {
                    if (Regex.Match(loEx.StackTrace, "'").Index > 0)
                    {
                        lcMethodname = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf("Sydalia.", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Sydalia.ProcessAgainstGroup(" + loEx.Message + System.Environment.NewLine + " " + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + ") ==> " + lcMethodname;
                // An empty string is passed where the other two methods pass
                // loLdcommon.gcFirmnumber.
                loLdcommon.WriteToErrorLog("getScbusukjobs", loEx.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // The same cleanup as the other methods: the adapter and the connection are
                // disposed and nulled whether the method succeeded, returned early or failed.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Convert.ToString(object) turns null into an empty string and any other value into its
        /// string form. Every single quote is then doubled, so 12'3 becomes 12''3 before it is
        /// placed between the surrounding fragments.
        /// </summary>
        private static string EscapeSqlLiteral(object toValue)
        {
            return Convert.ToString(toValue).Replace("'", "''");
        }

    }
}
