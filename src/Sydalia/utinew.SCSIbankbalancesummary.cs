/*
 * Builds two Oracle queries for one firm, financial year and end date, runs them, and returns both
 * result sets together in one DataSet. The method first checks that the shared connection on the
 * passed ldclasslibrary object is open, and that a 64-bit OS is not running a 32-bit process. It
 * then builds each SQL statement from StringTable fragments, splicing in the firm number, the
 * financial year and the formatted end date. Both queries run through the adapter slot on that
 * same object, and the finally block disposes and clears the adapter and the connection on every
 * path. Failures return null and leave the reason in gcErrormessage.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Everything comes from loLdcommon: the open connection, firm number, financial year, the
        /// adapter slot and the error log. The returned DataSet holds the first query's rows at
        /// index 0 and the second query's at index 1. Null means an error code or message was
        /// stored in loLdcommon.gcErrormessage. Because the finally block disposes gcConn and sets
        /// it to null, each call uses up the connection, so the caller must assign a new open one
        /// before calling again.
        /// </summary>
        public DataSet SCSIbankbalancesummary(ldclasslibrary loLdcommon, DateTime tdEnddate)
        {
            // Declared outside the try so the catch block can pass whatever statement was being
            // built or run to the error log.
            string lcSqlStatement = string.Empty;
            try
            {

                // The method never opens the connection itself; a closed one is rejected with
                // error code "213". The finally block still disposes it on this early return.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "213";
                    return null;
                }
                // The bitness check only applies on a 64-bit OS: there, a 32-bit process is
                // rejected with code "205" and the connection is closed first. On a 32-bit OS the
                // check is skipped entirely.
                if ((System.Environment.Is64BitOperatingSystem))
                {
                    if (!(System.Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = "205";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The first statement is built by appending StringTable fragments in a fixed
                // order, so the order of these lines is the SQL's text order. Moving, dropping or
                // duplicating a line changes the query itself.
                lcSqlStatement = StringTable.ReadString(491789);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(491840);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(491939);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492048);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492125);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492208);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492329);
                // The firm number is concatenated straight into the SQL text between two
                // fragments; it is not bound as an OracleParameter. The same splice appears at
                // each later place where the firm number is inserted.
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492459) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492548);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(402954);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492649);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492722);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492743);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492794);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492895);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(492994);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493095);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493233);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493340);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(5330);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493417);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493536);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493663);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493754);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(493892);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494009);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494155);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494295);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494497) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494580);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494669);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494692);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494743);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494850);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(326273);
                // The end date is written with the pattern dd/MMM/yyyy: a two-digit day, the month
                // abbreviation taken from the current thread culture, and a four-digit year. Day 5
                // therefore yields "05", followed by the abbreviated month. Any text comparison
                // against it on the database side depends on that culture.
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494945) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(495133);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495184);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495295);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(172944);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495354);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495439);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495522);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495607);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495743);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495870);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495993);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496147);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496295);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496503) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496586);
                // The financial year is inserted with the default int ToString(), so a value of 7
                // becomes the plain text "7".
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496679) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496766) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(365394);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496932);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497029);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497152);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494743);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494850);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(326273);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(494945) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(495133);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497203);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(368195);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(449939);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497308);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495439);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495522);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495607);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495743);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495870);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(495993);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496147);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496295);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496503) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496586);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496679) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(496766) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(365394);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497391);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497486);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497607);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497753);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497852);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497973);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498100);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498219);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498367);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498466);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498565);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498692);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(497753);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498791);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(498918);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499027);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499161);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499220);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499301);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499428);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499509);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499634);

                // The new adapter is stored on loLdcommon rather than in a local variable. This
                // lets the finally block dispose it, and the second query below replaces it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);

                DataTable loDatatable = new DataTable();
                // Fill reads every row into memory while the connection is already open, so the
                // table stays usable after the connection is closed and disposed.
                int rows_returned = loLdcommon.moDataadapter.Fill(loDatatable);

                // The string is reset before building the second query. If that query fails, the
                // error log then receives its text rather than the first query's.
                lcSqlStatement = string.Empty;
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499675);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499800);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499877);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(499986);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500095);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500196);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500319);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500406);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500491);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500536);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500651);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500776);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500893);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(500964);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501065);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501158);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501249);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501362);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501467);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501554);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501665);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501752);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501855);
                // This firm-number splice is closed by a different fragment than the first query
                // uses, so the two statements are not interchangeable piece for piece.
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(501934) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(502025);
                lcSqlStatement = lcSqlStatement + StringTable.ReadString(502100) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(15492);
                // Overwrites the first adapter reference without disposing it; only this second
                // adapter is disposed in the finally block.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);

                DataTable loDatatable1 = new DataTable();
                int rows_returned1 = loLdcommon.moDataadapter.Fill(loDatatable1);

                // The two unnamed tables are added in query order. DataSet gives them the default
                // names Table1 and Table2, so callers can find them by index or by those names.
                DataSet ds = new DataSet();
                ds.Tables.Add(loDatatable);
                ds.Tables.Add(loDatatable1);

                // The connection is closed on success before returning; the finally block then
                // disposes it as well.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlStatement = null;
                return ds;

            }
            catch (Exception ex)
            {
                // Stays empty unless the stack trace text contains prj_Invoice somewhere after its
                // first character, so the message built below may end with an empty location.
                string lcStackTrace = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, "prj_Invoice.*"))
                {
                    // The cut starts 6 characters past the position of "prj_Invoice\". For
                    // example, if that marker sits at index 40, the kept text starts at index 46.
                    // If the marker with the backslash is absent, IndexOf gives -1 and the text
                    // starts at index 5.
                    if (Regex.Match(ex.StackTrace, "prj_Invoice.*").Index > 0)
                        lcStackTrace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("prj_Invoice" + "\\", 0) + 6));
                }
                // The error text combines the exception message, the current method's name taken
                // through reflection, and the trimmed stack location. It is left in gcErrormessage
                // for the caller to read after the null return.
                loLdcommon.gcErrormessage = "Error-" + ex.Message + System.Environment.NewLine + "Occured At" + MethodBase.GetCurrentMethod().Name + ", Check @" + lcStackTrace;
                // Logs the method name, the full stack trace, the composed message and the firm
                // number, together with the SQL text current at the time of the failure (empty or
                // partial if the build itself failed).
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), lcSqlStatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones, so the adapter slot is always
                // left null after this method.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // Disposing and nulling gcConn here means no later code can reuse this connection
                // through loLdcommon. Any follow-up query needs a new connection to be assigned
                // first.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
