/*
 * Builds an Oracle SQL query from numbered resource strings, picks its variant from the selection
 * argument, and embeds the firm number as a quoted literal. It then fills a DataTable through the
 * connection held on the passed-in library object. Outcomes go back through that object's
 * gcErrormessage field instead of exceptions, and null is returned on failure. The connection must
 * be open on entry. The finally block disposes both the adapter and the connection and sets them
 * to null, so the caller must supply a new connection before calling again.
 */
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;
using Business;
using Resources;
using System.Text.RegularExpressions;

namespace Sydalia
{
    public partial class utinew : BllDisposable
    {
        public DataTable getScbdomiciledetails(Int32 tnAngleselection, ldclasslibrary loLdcommon)
        {
            // purpose of this function is to gather and display Txn transaction Scbdomiciledetails.
            string lcQuery = string.Empty;
            DataTable loTable = new DataTable();

            try
            {
                // A closed connection gets a resource message and null, and no query is built. The
                // finally block below still disposes the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                //############ check for proper OS and application version                                          

                if (System.Environment.Is64BitOperatingSystem)
                {
                    // On a 64-bit OS, a 32-bit process is refused before any query work.
                    if ((System.Environment.Is64BitProcess == false))
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == (ConnectionState.Open))
                        { loLdcommon.gcConn.Close(); }
                        return null;
                    }
                }

                // A single quote is appended right after the firm number, so it sits inside a
                // quoted SQL literal. Doubling any apostrophes keeps them from ending that literal
                // early, so O'Hara becomes O''Hara. A null firm number becomes an empty string.
                String lcFirmnumber = (Convert.ToString(loLdcommon.gcFirmnumber) ?? String.Empty).Replace("'", "''");

                // Selection 1 joins 31 fragments in array order, then the firm clause and two
                // trailing fragments. Any other value, including 0 or a negative, uses the
                // 17-fragment variant with its own firm clause.
                if (tnAngleselection == 1)
                {
                    Int32[] laQueryparts = { 268999, 269096, 269191, 269290, 269389, 269488, 269571, 269666, 269753, 269860,
                                             269967, 270074, 270153, 270244, 270380, 270516, 270623, 270722, 270833, 270948,
                                             271063, 271178, 271293, 271416, 271543, 271662, 271781, 271896, 272011, 272130,
                                             272247 };
                    foreach (Int32 lnQuerypart in laQueryparts)
                    {
                        lcQuery += StringTable.ReadString(lnQuerypart);
                    }
                    lcQuery = lcQuery + StringTable.ReadString(272334) + lcFirmnumber + "' ";
                    lcQuery += StringTable.ReadString(274594);
                    lcQuery += StringTable.ReadString(274613);
                }
                else
                {
                    Int32[] laQueryparts = { 272425, 272532, 272682, 272840, 272933, 273071, 273201, 273322, 273439, 273564,
                                             273681, 273790, 273895, 274033, 274163, 274284, 274399 };
                    foreach (Int32 lnQuerypart in laQueryparts)
                    {
                        lcQuery += StringTable.ReadString(lnQuerypart);
                    }
                    lcQuery = lcQuery + StringTable.ReadString(274680) + lcFirmnumber + "' ";
                }

                // The adapter is stored on the shared object so the finally block can dispose it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                Int32 lnCount = loLdcommon.moDataadapter.Fill(loTable);

                if (loLdcommon.gcConn.State == (ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }

                // On success the message holds a resource prefix followed by the row count. For
                // example, 42 rows give the prefix plus "42".
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loTable.Rows.Count.ToString();
                lcQuery = null;
                return loTable;
            }
            catch (Exception lcExection)
            {
                String lcSlinenum = String.Empty;

                //############## LINE NUMBER FROM ERROR MSG WHEN RELEASED PROJECT ##############    
                if (System.Text.RegularExpressions.Regex.IsMatch(lcExection.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(lcExection.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        lcSlinenum = Convert.ToString(lcExection.StackTrace.Substring(lcExection.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }
                //###################################### END ######################################

                loLdcommon.gcErrormessage = "Error :" + lcExection.Message + Environment.NewLine + "Error at " + MethodBase.GetCurrentMethod().Name + " in line number : " + lcSlinenum;
                // The log receives the query text built before the failure, which may be partial
                // or empty.
                loLdcommon.WriteToErrorLog("utinew", lcExection.StackTrace, loLdcommon.gcErrormessage, "", "2", lcQuery);

                if (loLdcommon.gcConn.State == (ConnectionState.Open))
                { loLdcommon.gcConn.Close(); }

                return null;
            }
            finally
            {
                // This cleanup runs after both the return paths and the catch.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
