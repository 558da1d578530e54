/*
 * Loads a DataTable from an XML file and writes its rows as text lines to a new timestamped file,
 * returning the table and, through tcOutputfile, the file's path. Before doing any work it checks
 * four things in turn: that the shared connection in loLdcommon is open, that the process is not
 * 32-bit on a 64-bit system, that the XML file exists, and that the destination directory can be
 * created. The first three checks set gcErrormessage when they fail, and every failed check
 * returns null. All column names, separators and formats come from Resources.StringTable by
 * number, so the output layout is set there. Every return after the first check closes the
 * connection if it is open, including the exception path, which also logs the error.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Text.RegularExpressions;

namespace quavalor
{
    public partial class dalderia : Business.BllDisposable
    {
        /// <summary>
        /// A blank or whitespace tcFilepath selects the system temp path. tcOutputfile is cleared
        /// on entry and only receives the real path after the writer has closed, so on a null
        /// return the caller sees an empty string.
        /// </summary>
        public DataTable Portfolioexport(Ldcommon.ldclasslibrary loLdcommon, string tcXmlfile, out string tcOutputfile, string tcFilepath)
        {
            string lcErrormessage;
            string lcOutputfile;
            //
            tcOutputfile = string.Empty;
            //
            string lcDestinationpath = string.Empty;
            DataTable loDatatable = null;
            //
            try
            {
                // Connection state is compared by the name of its enum value. This is the only
                // exit that does not try to close the connection, since it is not open.
                if (loLdcommon.gcConn.State.ToString().Trim() != "Open")
                {
                    lcErrormessage = Resources.StringTable.ReadString(1);
                    loLdcommon.gcErrormessage = lcErrormessage;
                    return null;
                }

                //
                // refuse to run as a 32-bit process on a 64-bit system
                if ((Environment.Is64BitOperatingSystem) && (!Environment.Is64BitProcess))
                {
                    lcErrormessage = Resources.StringTable.ReadString(205);
                    loLdcommon.gcErrormessage = lcErrormessage;
                    if (loLdcommon.gcConn.State.ToString().Trim() == "Open")
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                //
                // check if the file exists
                //
                if (!(File.Exists(tcXmlfile)))
                {
                    // The message puts the missing file's path between two table strings.
                    lcErrormessage = Resources.StringTable.ReadString(420948) + tcXmlfile + Resources.StringTable.ReadString(633749);
                    loLdcommon.gcErrormessage = lcErrormessage;
                    if (loLdcommon.gcConn.State.ToString().Trim() == "Open")
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                //
                // check if the directory exists - if not create the directory.
                //
                lcDestinationpath = (tcFilepath.Trim() == string.Empty ? Path.GetTempPath() : tcFilepath.Trim());
                //
                if (!(loLdcommon.Createdirectory(lcDestinationpath)))
                {
                    // This branch sets no error message of its own; it only closes the connection
                    // and returns null.
                    if (loLdcommon.gcConn.State.ToString().Trim() == "Open")
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                //
                // load the xml into the table
                loDatatable = new DataTable();
                // The whole file is read into memory, with the schema taken from the XML, before
                // any output exists. A malformed file therefore throws here and is handled by the
                // catch block before an output file is created.
                XmlReadMode lnReadstatus = loDatatable.ReadXml(tcXmlfile);
                //
                StreamWriter lowriter = null;
                //
                lcOutputfile = lcDestinationpath + Resources.StringTable.ReadString(633780) + DateTime.Now.ToString(Resources.StringTable.ReadString(487323)) + Resources.StringTable.ReadString(487352);
                // The name is built by plain concatenation of the destination path, a fixed
                // prefix, the current local time in a format from the string table, and a suffix.
                // No separator is inserted, so a path supplied by the caller is used exactly as
                // given. The StreamWriter creates the file, or overwrites a file that already has
                // that name.
                lowriter = new StreamWriter(lcOutputfile);
                // The header is written once before any rows, so an empty table still produces a
                // file that holds only the header.
                lowriter.WriteLine(Resources.StringTable.ReadString(633813));
                // Each row produces zero, one or two lines, depending on which of the two count
                // columns (strings 421309 and 421328) are positive.
                for (int lnI = 0; lnI <= (loDatatable.Rows.Count - 1); lnI = lnI + 1)
                {

                    if (Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) > 0)
                    {
                        // Both dates are converted before WriteLine runs, so a bad date throws
                        // before any text is written for this line. Both dates use the same format
                        // string, 502523.
                        DateTime loPursale = Convert.ToDateTime(loDatatable.Rows[lnI][Resources.StringTable.ReadString(12859)]);
                        DateTime loSettledt = Convert.ToDateTime(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636703)]);
                        // The field in the third position comes from column 421200 when column
                        // 421579 equals string 507538, and from column 421227 otherwise. One field
                        // is column 636868 multiplied by this branch's count. The last two fields
                        // share out the sum of a column pair by this branch's count over the total
                        // of both counts. For example, with counts of 30 and 10 and a pair sum of
                        // 8, this line gets 8*30/40 = 6 and the second line gets 8*10/40 = 2, so
                        // the two lines add back to 8.
                        lowriter.WriteLine(Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(12925)]).Trim() + Resources.StringTable.ReadString(636724)
                                                    + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421579)]).Trim() + Resources.StringTable.ReadString(636743) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421598)]).Trim() + Resources.StringTable.ReadString(30982)
                                                    + (Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421579)]).Trim() == Resources.StringTable.ReadString(507538) ? Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421200)]) : Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421227)])) + Resources.StringTable.ReadString(636758)
                                                    + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) + Resources.StringTable.ReadString(30982) + string.Format(Resources.StringTable.ReadString(636789), Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421385)])) + Resources.StringTable.ReadString(30982)
                                                    + loPursale.ToString(Resources.StringTable.ReadString(502523)) + Resources.StringTable.ReadString(30982) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636810)]).Trim() + Resources.StringTable.ReadString(30982) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636841)]).Trim() + Resources.StringTable.ReadString(30982) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421269)]).Trim() + Resources.StringTable.ReadString(30982) + Convert.ToString(Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636868)]) * Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)])).Trim() + Resources.StringTable.ReadString(30982) + loSettledt.ToString(Resources.StringTable.ReadString(502523)) + Resources.StringTable.ReadString(30982)
                                                    + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636889)]).Trim() + Resources.StringTable.ReadString(636912) + Convert.ToString((Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637052)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637081)])) * Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) / (Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]))) + Resources.StringTable.ReadString(30982)
                                                    + Convert.ToString((Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637108)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637139)])) * Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) / (Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]))) + Resources.StringTable.ReadString(637170));

                    }
                    // This is a separate if, not an else. A row with both counts positive writes
                    // two lines, this one second. The line mirrors the one above, with count
                    // 421328 and its own price, paired columns and separator.
                    if (Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]) > 0)
                    {
                        DateTime loPursale = Convert.ToDateTime(loDatatable.Rows[lnI][Resources.StringTable.ReadString(12859)]);
                        DateTime loSettledt = Convert.ToDateTime(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636703)]);
                        // Apart from swapping in the other count, this line keeps the same date,
                        // code and proportional-split fields as the first line, so the split
                        // amounts on the two lines are complementary.
                        lowriter.WriteLine(Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(12925)]).Trim() + Resources.StringTable.ReadString(636724)
                                                    + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421579)]).Trim() + Resources.StringTable.ReadString(636743) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421598)]).Trim() + Resources.StringTable.ReadString(30982)
                                                    + (Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421579)]).Trim() == Resources.StringTable.ReadString(507538) ? Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421200)]) : Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421227)])) + Resources.StringTable.ReadString(637193)
                                                    + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]) + Resources.StringTable.ReadString(30982) + string.Format(Resources.StringTable.ReadString(636789), Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421410)])) + Resources.StringTable.ReadString(30982)
                                                    + loPursale.ToString(Resources.StringTable.ReadString(502523)) + Resources.StringTable.ReadString(30982) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637224)]).Trim() + Resources.StringTable.ReadString(30982) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637257)]).Trim() + Resources.StringTable.ReadString(30982) + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421269)]).Trim() + Resources.StringTable.ReadString(30982) + Convert.ToString(Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636868)]) * Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)])).Trim() + Resources.StringTable.ReadString(30982) + loSettledt.ToString(Resources.StringTable.ReadString(502523)) + Resources.StringTable.ReadString(30982)
                                                    + Convert.ToString(loDatatable.Rows[lnI][Resources.StringTable.ReadString(636889)]).Trim() + Resources.StringTable.ReadString(636912) + Convert.ToString((Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637052)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637081)])) * Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]) / (Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]))) + Resources.StringTable.ReadString(30982)
                                                    + Convert.ToString((Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637108)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(637139)])) * Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]) / (Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421309)]) + Convert.ToDouble(loDatatable.Rows[lnI][Resources.StringTable.ReadString(421328)]))) + Resources.StringTable.ReadString(637170));

                    }
                }
                // Closing flushes the buffered text, so the file is complete on disk only after
                // this point.
                if (lowriter != null)
                    lowriter.Close();
                // The path is published only after the file has been closed.
                tcOutputfile = lcOutputfile;
                if (loLdcommon.gcConn.State.ToString().Trim() == "Open")
                {
                    loLdcommon.gcConn.Close();
                }
                // The table is returned as read from the XML; writing the file does not change it.
                return loDatatable;
            }
            catch (Exception Ex)
            {
                // lnError stays 0 when the stack-trace pattern is not found, and that 0 is
                // reported in the message.
                int lnError = 0;
                // The same pattern, string 12078, is tested and then matched again to get the
                // match position.
                if (Regex.IsMatch(Ex.StackTrace, Resources.StringTable.ReadString(12078)))
                {
                    Match loMatch = Regex.Match(Ex.StackTrace, Resources.StringTable.ReadString(12078));
                    if (loMatch.Index > 0)
                    {
                        // The line number is taken from the text that follows a marker in the
                        // stack trace. It is skipped when the match is at index zero, and it stays
                        // zero when no match is found. Only the first run of digits in that text
                        // is used, so any text after the number is ignored.
                        int.TryParse(Regex.Match(Ex.StackTrace.Substring(Ex.StackTrace.IndexOf(Resources.StringTable.ReadString(12089), 0) + 6), @"\d+").Value, out lnError);
                    }
                }
                // The message joins table strings with the exception text, the name of the current
                // method from reflection, and lnError. It is stored in gcErrormessage before
                // logging, and that stored text is what gets passed to WriteToErrorLog.
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + Ex.Message + Environment.NewLine + Resources.StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + Resources.StringTable.ReadString(12170) + lnError.ToString();
                //Write to error log...
                loLdcommon.WriteToErrorLog(Resources.StringTable.ReadString(633668), Ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, Resources.StringTable.ReadString(5646), Resources.StringTable.ReadString(5646));
                // The connection is closed only after the log call, so the log write runs while
                // the connection may still be open.
                if (loLdcommon.gcConn.State.ToString().Trim() == "Open")
                {
                    loLdcommon.gcConn.Close();
                }
                // Callers detect any failure, whether from a check or an exception, by the null
                // return, and read the reason from gcErrormessage.
                return null;
            }
        }
    }
}
