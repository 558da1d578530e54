/*
 * Checks the shared connection, the process bitness and six caller-supplied thresholds, then
 * builds one Oracle query text and fills a DataTable with its result. The query text is built by
 * concatenating entries read from StringTable with the thresholds, the start and end dates and up
 * to three optional filter clauses. Each filter clause is built in three variants, one for each of
 * three date-bounded sections of the query. All state lives on the passed ldclasslibrary object:
 * its connection, its data adapter field and its gcErrormessage string, which carries either the
 * row count or the error text. The connection is disposed and set to null on every exit, including
 * early returns, so every call needs a freshly assigned open connection.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Text.RegularExpressions;
using System.Data; using System.Data.SqlClient; using System.Reflection;  using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Data.Common;
using Business;
using Resources;

namespace evlalia
{
    public partial class BrokerageReport : BllDisposable
    {
        /// <summary>
        /// Returns a copy of the filled table on success, or null after writing a reason into
        /// loLdcommon.gcErrormessage. The six thresholds must be non-decreasing and not all zero.
        /// The three filter strings must be non-null, and an empty or all-whitespace filter adds no
        /// clause. loLdcommon.gcConn must already be open, and is closed and disposed before the
        /// method returns.
        /// </summary>
        public DataTable Introbreakupbrokmth(String tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, String tcBranchFilter, String tcProductFilter,
                                             double tnFirstbrok, double tnSecondbrok, double tnThirdbrok, double tnFourthbrok, double tnFifthbrok,
                                             double tnSixthbrok,
                                            Ldcommon.ldclasslibrary loLdcommon)
            {
            // Declared outside the try so the catch block can pass whatever query text was built
            // so far to the error log; it is still null if the failure came before assembly began.
            string xmlsp = null;

            try
            {
                // This return happens inside the try, so the finally block still disposes the
                // connection and sets it to null even though it was never open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "DATABASE NOT CONNECTED";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused before any query work starts; a
                // 32-bit OS skips this check entirely.
                if (System.Environment.Is64BitOperatingSystem == true)
                    {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Please use the 64 bit ADDON for the 64 bit ALIS Operating System.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Rejects only the case where every threshold is zero; a single non-zero value,
                // such as 0,0,0,0,0,1, passes this check and the ordering checks below.
                if (tnFirstbrok == 0 && tnSecondbrok == 0 && tnThirdbrok == 0 && tnFourthbrok == 0 && tnFifthbrok == 0 && tnSixthbrok == 0)
                {
                    loLdcommon.gcErrormessage = "Please Select Atleast One Brokerage Upto!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // From here to the sixth check the thresholds must form a non-decreasing chain,
                // and each check compares a value only with the one before it. Equal neighbours
                // pass because the test is strict. For example, 0.1, 0.2, 0.2, 0.5, 1, 2 passes,
                // while 0.3, 0.2, ... stops here with the second-threshold message.
                if (tnSecondbrok < tnFirstbrok)
                {
                    loLdcommon.gcErrormessage = "Second Brokerage Does Not Allow Blank!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (tnThirdbrok < tnSecondbrok)
                {
                    loLdcommon.gcErrormessage = "Third Brokerage Does Not Allow Blank!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (tnFourthbrok < tnThirdbrok)
                {
                    loLdcommon.gcErrormessage = "Fourth Brokerage Does Not Allow Blank!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (tnFifthbrok < tnFourthbrok)
                {
                    loLdcommon.gcErrormessage = "Fifth Brokerage Does Not Allow Blank!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (tnSixthbrok < tnFifthbrok)
                {
                    loLdcommon.gcErrormessage = "Sixth Brokerage Does Not Allow Blank!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // Filled by the adapter near the end; only a copy of its default view is returned.
                DataTable loTable = new DataTable();

                // The suffixes o, c and p mark the three variants of each filter. Each variant is
                // spliced into its own section of the query, and each starts empty so an unused
                // filter adds nothing.
                String lcXmlfirmsSQLBrko = "";
                String lcXmlfirmsSQLBrkc = "";
                String lcXmlfirmsSQLBrkp = "";
                String lcXmlbranchSQLBrko = "";
                String lcXmlbranchSQLBrkc = "";
                String lcXmlbranchSQLBrkp = "";
                String lcXmlprodSQLBrko = "";
                String lcXmlprodSQLBrkc = "";
                String lcXmlprodSQLBrkp = "";
                // Single quotes are doubled before the filter text is embedded in the SQL literal.
                // The separator from entry 30982 is then replaced with a section-specific join
                // text, so every value in the list joins the same section's clause.
                if (!(tcFirmfilter.Trim() == string.Empty))
                {
                    lcXmlfirmsSQLBrko = StringTable.ReadString(641649) + tcFirmfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(641698)) + StringTable.ReadString(31026);
                    lcXmlfirmsSQLBrkc = StringTable.ReadString(769342) + tcFirmfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(769395)) + StringTable.ReadString(31026);
                    lcXmlfirmsSQLBrkp = StringTable.ReadString(769446) + tcFirmfilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(769509)) + StringTable.ReadString(31026);
                }
                // Built the same way as the firm filter, with its own prefix and join-text entries
                // for each of the three sections.
                if (!(tcBranchFilter.Trim() == string.Empty))
                {
                    lcXmlbranchSQLBrko = StringTable.ReadString(769726) + tcBranchFilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(769767)) + StringTable.ReadString(31026);
                    lcXmlbranchSQLBrkc = StringTable.ReadString(769806) + tcBranchFilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(769851)) + StringTable.ReadString(31026);
                    lcXmlbranchSQLBrkp = StringTable.ReadString(769894) + tcBranchFilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(769957)) + StringTable.ReadString(31026);
                }
                // Unlike the firm and branch filters, the product clauses close with entry 5720
                // rather than 31026.
                if (!(tcProductFilter.Trim() == string.Empty))
                {
                    lcXmlprodSQLBrko = StringTable.ReadString(395646) + tcProductFilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(395697)) + StringTable.ReadString(5720);
                    lcXmlprodSQLBrkc = StringTable.ReadString(650573) + tcProductFilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(1437552)) + StringTable.ReadString(5720);
                    lcXmlprodSQLBrkp = StringTable.ReadString(1437603) + tcProductFilter.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(1437668)) + StringTable.ReadString(5720);
                }

                // The query is rebuilt from scratch on each call, and the order of the appends
                // below is the order of the final SQL text.
                xmlsp = "";
                xmlsp += StringTable.ReadString(1457887);
                xmlsp += StringTable.ReadString(1472337);
                xmlsp += StringTable.ReadString(1472448);
                xmlsp += StringTable.ReadString(1472559);
                xmlsp += StringTable.ReadString(1472654);
                xmlsp += StringTable.ReadString(1472733);
                xmlsp += StringTable.ReadString(1472812);
                xmlsp += StringTable.ReadString(1472891);
                xmlsp += StringTable.ReadString(588259);
                // The thresholds are rendered with double.ToString(), so their text follows the
                // current culture's default number format.
                xmlsp += StringTable.ReadString(1457962) + tnFirstbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1449217);
                xmlsp += StringTable.ReadString(588259);
                // Seven threshold blocks follow this same pattern: one uses the first threshold
                // alone, five each pair a threshold with the one before it (second with first,
                // third with second and so on), and the last uses the sixth threshold alone.
                // Changing the number of thresholds means adding or removing a whole block,
                // keeping this neighbour pairing.
                xmlsp += StringTable.ReadString(1457962) + tnSecondbrok.ToString() + StringTable.ReadString(5646);
                xmlsp += StringTable.ReadString(1458055) + tnFirstbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1449625);
                xmlsp += StringTable.ReadString(588259);
                xmlsp += StringTable.ReadString(1457962) + tnThirdbrok.ToString() + StringTable.ReadString(365262);
                xmlsp += StringTable.ReadString(1458154) + tnSecondbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1449850);
                xmlsp += StringTable.ReadString(588259);
                xmlsp += StringTable.ReadString(1457962) + tnFourthbrok.ToString() + StringTable.ReadString(365262);
                xmlsp += StringTable.ReadString(1458154) + tnThirdbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1449986);
                xmlsp += StringTable.ReadString(588259);
                xmlsp += StringTable.ReadString(1457962) + tnFifthbrok.ToString() + StringTable.ReadString(365262);
                xmlsp += StringTable.ReadString(1458154) + tnFourthbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1450122);
                xmlsp += StringTable.ReadString(588259);
                xmlsp += StringTable.ReadString(1457962) + tnSixthbrok.ToString() + StringTable.ReadString(365262);
                xmlsp += StringTable.ReadString(1458154) + tnFifthbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1450262);
                xmlsp += StringTable.ReadString(588259);
                // Closing threshold block: only the sixth value appears, with no upper neighbour
                // to pair it with.
                xmlsp += StringTable.ReadString(1458245) + tnSixthbrok.ToString() + StringTable.ReadString(1449204);
                xmlsp += StringTable.ReadString(1449414);
                xmlsp += StringTable.ReadString(588561);
                xmlsp += StringTable.ReadString(779610);
                xmlsp += StringTable.ReadString(1458336);
                xmlsp += StringTable.ReadString(1165683);
                xmlsp += StringTable.ReadString(1458403);
                xmlsp += StringTable.ReadString(1472970);
                xmlsp += StringTable.ReadString(1464577);
                xmlsp += StringTable.ReadString(1458601);
                xmlsp += StringTable.ReadString(1473069);
                xmlsp += StringTable.ReadString(1464759);
                xmlsp += StringTable.ReadString(1464834);
                xmlsp += StringTable.ReadString(1464909);
                xmlsp += StringTable.ReadString(1464984);
                xmlsp += StringTable.ReadString(1458672);
                xmlsp += StringTable.ReadString(1439916);
                xmlsp += StringTable.ReadString(1473176);
                xmlsp += StringTable.ReadString(1458958);
                xmlsp += StringTable.ReadString(1473426);
                xmlsp += StringTable.ReadString(44534);
                xmlsp += StringTable.ReadString(1459077);
                xmlsp += StringTable.ReadString(1473517);
                xmlsp += StringTable.ReadString(1465435);
                xmlsp += StringTable.ReadString(1465520);
                xmlsp += StringTable.ReadString(1465605);
                xmlsp += StringTable.ReadString(1465688);
                xmlsp += StringTable.ReadString(1459174);
                xmlsp += StringTable.ReadString(1459338);
                xmlsp += StringTable.ReadString(1447562);
                xmlsp += StringTable.ReadString(1473630);
                xmlsp += StringTable.ReadString(1465892);
                // First date-bounded section. Both dates use the format string stored in entry
                // 435, and this section is followed only by the o variants of the filters.
                xmlsp += StringTable.ReadString(777646) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                xmlsp += StringTable.ReadString(1473780) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                // An unused firm filter leaves only the entry that follows, so the text around an
                // empty clause must still form valid SQL.
                xmlsp += lcXmlfirmsSQLBrko + StringTable.ReadString(1452257);
                // Branch and product clauses are placed side by side, so each clause text has to
                // carry its own leading join.
                xmlsp += StringTable.ReadString(1473865) + lcXmlbranchSQLBrko + lcXmlprodSQLBrko + StringTable.ReadString(5646);
                xmlsp += StringTable.ReadString(1473970);
                xmlsp += StringTable.ReadString(1474063);
                xmlsp += StringTable.ReadString(1474176);
                xmlsp += StringTable.ReadString(1474295);
                xmlsp += StringTable.ReadString(1474433);
                xmlsp += StringTable.ReadString(1474536);
                xmlsp += StringTable.ReadString(1474631);
                xmlsp += StringTable.ReadString(1474754);
                xmlsp += StringTable.ReadString(1474863);
                xmlsp += StringTable.ReadString(1475005);
                xmlsp += StringTable.ReadString(766228);
                xmlsp += StringTable.ReadString(1459967);
                xmlsp += StringTable.ReadString(1460046);
                xmlsp += StringTable.ReadString(1475130);
                xmlsp += StringTable.ReadString(1475207);
                xmlsp += StringTable.ReadString(1466998);
                xmlsp += StringTable.ReadString(1467061);
                xmlsp += StringTable.ReadString(1467124);
                xmlsp += StringTable.ReadString(1467185);
                xmlsp += StringTable.ReadString(1467246);
                xmlsp += StringTable.ReadString(764458);
                xmlsp += StringTable.ReadString(1475282);
                xmlsp += StringTable.ReadString(1460328);
                xmlsp += StringTable.ReadString(884255);
                xmlsp += StringTable.ReadString(883949);
                xmlsp += StringTable.ReadString(1460449);
                xmlsp += StringTable.ReadString(1475540);
                xmlsp += StringTable.ReadString(1467667);
                xmlsp += StringTable.ReadString(1467750);
                xmlsp += StringTable.ReadString(1467833);
                xmlsp += StringTable.ReadString(1467914);
                xmlsp += StringTable.ReadString(1460544);
                xmlsp += StringTable.ReadString(1460667);
                xmlsp += StringTable.ReadString(1460746);
                xmlsp += StringTable.ReadString(1460962);
                xmlsp += StringTable.ReadString(1461067);
                xmlsp += StringTable.ReadString(1475651);
                xmlsp += StringTable.ReadString(1465892);
                // Second date-bounded section, which uses the c variants of the filters. Its date
                // prefixes come from different entries than the first section's.
                xmlsp += StringTable.ReadString(1441696) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                xmlsp += StringTable.ReadString(1468125) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                // Here the firm clause is followed by entry 5646, and the branch and product
                // clauses follow a separate entry on the next line. This layout differs from the
                // first section.
                xmlsp += lcXmlfirmsSQLBrkc + StringTable.ReadString(5646);
                xmlsp += StringTable.ReadString(1468202) + lcXmlbranchSQLBrkc + lcXmlprodSQLBrkc;
                xmlsp += StringTable.ReadString(1468299);
                xmlsp += StringTable.ReadString(1468388);
                xmlsp += StringTable.ReadString(1475809);
                xmlsp += StringTable.ReadString(1475916);
                xmlsp += StringTable.ReadString(1468675);
                xmlsp += StringTable.ReadString(1468766);
                xmlsp += StringTable.ReadString(1468849);
                xmlsp += StringTable.ReadString(1468960);
                xmlsp += StringTable.ReadString(1469057);
                xmlsp += StringTable.ReadString(1469187);
                xmlsp += StringTable.ReadString(1476041);
                xmlsp += StringTable.ReadString(1476130);
                xmlsp += StringTable.ReadString(1476197);
                xmlsp += StringTable.ReadString(1476280);
                xmlsp += StringTable.ReadString(1476361);
                xmlsp += StringTable.ReadString(1476430);
                xmlsp += StringTable.ReadString(1476499);
                xmlsp += StringTable.ReadString(1476566);
                xmlsp += StringTable.ReadString(1476633);
                xmlsp += StringTable.ReadString(764458);
                xmlsp += StringTable.ReadString(1476680);
                xmlsp += StringTable.ReadString(1461763);
                xmlsp += StringTable.ReadString(884255);
                xmlsp += StringTable.ReadString(883949);
                xmlsp += StringTable.ReadString(1460449);
                xmlsp += StringTable.ReadString(1475540);
                xmlsp += StringTable.ReadString(1467667);
                xmlsp += StringTable.ReadString(1467750);
                xmlsp += StringTable.ReadString(1467833);
                xmlsp += StringTable.ReadString(1467914);
                xmlsp += StringTable.ReadString(1461895);
                xmlsp += StringTable.ReadString(1461940);
                xmlsp += StringTable.ReadString(1476926);
                xmlsp += StringTable.ReadString(1465892);
                // Third date-bounded section, which uses the p variants. All three of its filter
                // clauses are appended together on the next line.
                xmlsp += StringTable.ReadString(1393884) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                xmlsp += StringTable.ReadString(1462191) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                // All three p-variant clauses sit directly next to each other before entry 5646.
                xmlsp += lcXmlfirmsSQLBrkp + lcXmlbranchSQLBrkp + lcXmlprodSQLBrkp + StringTable.ReadString(5646);
                xmlsp += StringTable.ReadString(1462280);
                xmlsp += StringTable.ReadString(1462385);
                xmlsp += StringTable.ReadString(1462482);
                xmlsp += StringTable.ReadString(1462591);
                xmlsp += StringTable.ReadString(1469868);
                xmlsp += StringTable.ReadString(1469961);
                xmlsp += StringTable.ReadString(1470046);
                xmlsp += StringTable.ReadString(1470159);
                xmlsp += StringTable.ReadString(1470258);
                xmlsp += StringTable.ReadString(1470390);
                xmlsp += StringTable.ReadString(766228);
                xmlsp += StringTable.ReadString(1462718);
                xmlsp += StringTable.ReadString(1460046);
                xmlsp += StringTable.ReadString(1475130);
                xmlsp += StringTable.ReadString(1475207);
                xmlsp += StringTable.ReadString(1466998);
                xmlsp += StringTable.ReadString(1467061);
                xmlsp += StringTable.ReadString(1467124);
                xmlsp += StringTable.ReadString(1467185);
                xmlsp += StringTable.ReadString(1470505);
                xmlsp += StringTable.ReadString(1477104);
                xmlsp += StringTable.ReadString(1477189);
                xmlsp += StringTable.ReadString(1477264);
                xmlsp += StringTable.ReadString(1477329);
                xmlsp += StringTable.ReadString(1477404);
                xmlsp += StringTable.ReadString(1477487);
                xmlsp += StringTable.ReadString(1477554);
                xmlsp += StringTable.ReadString(1477621);
                xmlsp += StringTable.ReadString(1477688);
                xmlsp += StringTable.ReadString(1477779);
                xmlsp += StringTable.ReadString(1477850);
                xmlsp += StringTable.ReadString(1477941);
                xmlsp += StringTable.ReadString(1478030);
                xmlsp += StringTable.ReadString(1478111);
                xmlsp += StringTable.ReadString(1478184);
                xmlsp += StringTable.ReadString(1478257);
                xmlsp += StringTable.ReadString(1478330);
                xmlsp += StringTable.ReadString(46884);
                xmlsp += StringTable.ReadString(1478403);
                xmlsp += StringTable.ReadString(1478480);
                xmlsp += StringTable.ReadString(1478517);
                xmlsp += StringTable.ReadString(1478550);
                xmlsp += StringTable.ReadString(1478585);
                xmlsp += StringTable.ReadString(1478620);
                xmlsp += StringTable.ReadString(1478659);
                xmlsp += StringTable.ReadString(1478704);
                xmlsp += StringTable.ReadString(1478745);
                xmlsp += StringTable.ReadString(1478788);
                xmlsp += StringTable.ReadString(1478831);
                xmlsp += StringTable.ReadString(1478872);
                xmlsp += StringTable.ReadString(1478915);

                // The adapter is stored on the shared object rather than in a local, so the
                // finally block can dispose it on every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(xmlsp,loLdcommon.gcConn);
                // Fill opens no connection of its own here because gcConn is already open. Any
                // Oracle error thrown by the query goes to the catch below.
                loLdcommon.moDataadapter.Fill(loTable);
                // The table name is set after Fill, so callers always see this name however many
                // rows came back.
                loTable.TableName = "INTROBREAK";
                // On success gcErrormessage carries the row count, not an error, so callers must
                // check the return value for null to tell the two apart.
                loLdcommon.gcErrormessage = "TOTAL NUMBER OF RECORDS : " + loTable.Rows.Count.ToString();

                // The connection is closed here and disposed again in finally; the close comes
                // first so the return value is built with the connection already released.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                xmlsp = null;
                // Returns a new table built from the default view; the filled table itself is not
                // handed to the caller.
                return loTable.DefaultView.ToTable();
            }
            catch (Exception loError)
            {
                // Stays empty unless the stack trace ends with a ".cs:line N" position, in which
                // case part of it is appended to the message.
                string stackTrace = string.Empty;
                // The pattern is anchored with $, so only a trace whose last frame ends with a
                // file and line number qualifies.
                if(Regex.IsMatch(loError.StackTrace, @"\.cs:line (\d+)$"))
                {
                    // A match at index 0 would mean the whole trace is just that suffix, so a
                    // trimmed copy is kept only when some text comes before it.
                    if (Regex.Match(loError.StackTrace, @"\.cs:line (\d+)$").Index > 0)
                    {
                        // Keeps the trace from six characters past the first literal "\bin"
                        // onward, dropping the leading part of the path.
                        stackTrace = Convert.ToString(loError.StackTrace.Substring(loError.StackTrace.IndexOf(@"\bin", 0) + 6));
                    }
                }
                // Replaces any earlier message, such as one from a validation check, with the
                // exception text, the method name and the trimmed trace.
                loLdcommon.gcErrormessage = "ERROR OCCURED WHILE UPDATING:" + "\n" + loError.Message + Environment.NewLine + "Form : " + MethodBase.GetCurrentMethod().Name + " - " + stackTrace;
                // The firm filter and the query text built so far go into the log alongside the
                // full trace, and xmlsp may be null or only partly built depending on where the
                // exception was thrown.
                loLdcommon.WriteToErrorLog("aaddon", loError.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", xmlsp);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Every failure path, including thrown exceptions, gives the caller null with the
                // reason left in gcErrormessage.
                return null;
            }
            finally
            {
                // The adapter field may still be null if the method left before the query ran,
                // hence the check before disposing it.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // Runs on every exit, including early validation returns and the not-connected
                // case, so gcConn is always null afterwards and must be reassigned before this
                // object is used for another query.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
