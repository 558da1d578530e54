/*
 * Builds Oracle SQL statements from StringTable fragments and runs them through the connection and
 * adapter held on the Ldcommon object. It returns the final result rows as a DataTable, or null
 * with gcErrormessage set. It first checks the connection state and process bitness, then reads a
 * day count from a firm-filtered query and runs two date queries that use it to derive a previous
 * and a current date. Those dates, today's date, the firm number, client codes, financial year and
 * clear-balance flag are spliced into one large statement. On every path the finally block
 * disposes and nulls both the adapter and the connection on Ldcommon, so each call uses up the
 * connection it was given.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using Business;
using Resources;
using System.Data.SqlClient;
using System.Reflection;
namespace Bradelin
{
    public partial class JournalExporter : BllDisposable
    {

        /// <summary>
        /// Only tnClearbalance equal to 1 (the default) appends the extra fragment further down;
        /// any other value leaves it out. Results and error text go back through the return value
        /// and loLdcommon.gcErrormessage.
        /// </summary>
        public System.Data.DataTable Paymentrequest(string tcClientcode, Ldcommon.ldclasslibrary loLdcommon,int tnIntraday,string tcMarginclientcode, int tnClearbalance = 1)
        {
            // Declared outside the try so the catch block can pass whatever statement was built
            // last to the error log.
            string lcSql = string.Empty;
            try
            {
                // Precondition: the caller must supply an already open connection. Otherwise the
                // method sets error text and returns null, and the finally block still disposes
                // the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected with an error, and the connection is
                // closed. On a 32-bit OS this check is skipped entirely.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess != true)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                DataTable loDatatable = new DataTable();
                lcSql += StringTable.ReadString(1078881);
                lcSql += StringTable.ReadString(1078978);
                // Doubling single quotes keeps the firm number inside its SQL literal, e.g. AB'C
                // becomes AB''C. A null firm number yields null through ?. and concatenates as
                // empty text.
                lcSql = lcSql + StringTable.ReadString(2070296) + loLdcommon.gcFirmnumber?.Replace("'", "''") + StringTable.ReadString(375);

                // The adapter is stored on loLdcommon rather than locally so the finally block can
                // dispose it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                int ret = loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result means no settings row for this firm. The message embeds the firm
                // number, the connection is closed and null is returned.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1079152) + loLdcommon.gcFirmnumber +
                                                StringTable.ReadString(1079169);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSql = null;
                    loDatatable?.Rows?.Clear();
                    loDatatable?.Dispose();
                    return null;
                }
                // Only the first row is read. A value outside the Int16 range throws
                // OverflowException, which the catch turns into a null result.
                int lnDocDays = Convert.ToInt16(loDatatable.Rows[0][StringTable.ReadString(1079254)]);
                DataTable loTddatatable = new DataTable();
                // All three start as the current time. ldDate1 stays as today, while ldPrevDate
                // and ldCurDate are replaced by the two query results below.
                DateTime ldDate1 = DateTime.Now;
                DateTime ldPrevDate = DateTime.Now;
                DateTime ldCurDate = DateTime.Now;

                lcSql = string.Empty;
                // Today's date is formatted with format string 435 and the day count is spliced
                // in. The first row's column gives ldPrevDate; an empty result makes Rows[0]
                // throw, ending in the catch and a null return.
                lcSql = lcSql + StringTable.ReadString(2070375) + ldDate1.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070454) + lnDocDays.ToString() + StringTable.ReadString(2070499);
                lcSql += StringTable.ReadString(2070534);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTddatatable);
                ldPrevDate = Convert.ToDateTime(loTddatatable.Rows[0][StringTable.ReadString(2070571)]);
                // Fill adds rows to what a table already holds, so clearing here makes the next
                // query's row land at index 0. Without it, Rows[0] would still return the previous
                // date.
                loTddatatable.Clear();

                lcSql = string.Empty;
                // This differs from the previous date query only in the fragment after the date
                // (2070594 instead of 2070454), yielding ldCurDate.
                lcSql = lcSql + StringTable.ReadString(2070375) + ldDate1.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070594) + lnDocDays.ToString() + StringTable.ReadString(2070499);
                lcSql += StringTable.ReadString(2070534);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                int re = loLdcommon.moDataadapter.Fill(loTddatatable);

                ldCurDate = Convert.ToDateTime(loTddatatable.Rows[0][StringTable.ReadString(2070571)]);


                DataTable loPmcdata = new DataTable();

                lcSql = string.Empty;

                string lsFirm = string.Empty;
                // The escaped firm filter is built once here and inserted into the main statement
                // further down.
                lsFirm = lsFirm + StringTable.ReadString(2070639) + loLdcommon.gcFirmnumber?.Replace("'", "''") + StringTable.ReadString(375);

                lcSql = StringTable.ReadString(2070704);
                lcSql += StringTable.ReadString(588063);
                lcSql += StringTable.ReadString(1237768);
                lcSql += StringTable.ReadString(302862);
                lcSql += StringTable.ReadString(2070747);

                lcSql += StringTable.ReadString(588259);
                // Three blocks of the same shape follow, filled in turn with today's date,
                // ldPrevDate and ldCurDate. They differ only in a few inner fragments.
                lcSql = lcSql + StringTable.ReadString(2070838) + ldDate1.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070933);
                lcSql += StringTable.ReadString(2070976);
                lcSql += StringTable.ReadString(588561);
                lcSql += StringTable.ReadString(2071079);
                lcSql += StringTable.ReadString(2071128);

                lcSql += StringTable.ReadString(588259);
                lcSql = lcSql + StringTable.ReadString(2070838) + ldPrevDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070933);
                lcSql += StringTable.ReadString(2070976);
                lcSql += StringTable.ReadString(781994);
                lcSql += StringTable.ReadString(2071079);
                lcSql += StringTable.ReadString(2071185);

                lcSql += StringTable.ReadString(588259);
                lcSql = lcSql + StringTable.ReadString(2070838) + ldCurDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070933);
                lcSql += StringTable.ReadString(2070976);
                lcSql += StringTable.ReadString(781994);
                lcSql += StringTable.ReadString(2071079);

                lcSql += StringTable.ReadString(2071244);
                lcSql += StringTable.ReadString(2071303);
                lcSql += StringTable.ReadString(2071424);
                lcSql += StringTable.ReadString(2071539);
                lcSql += StringTable.ReadString(2071721);
                lcSql += StringTable.ReadString(2071915);
                lcSql += StringTable.ReadString(2072036);
                lcSql += StringTable.ReadString(2072218);
                lcSql += StringTable.ReadString(2072406);
                lcSql += StringTable.ReadString(2072503);
                lcSql += StringTable.ReadString(2072645);
                lcSql += StringTable.ReadString(2072694);
                lcSql += StringTable.ReadString(2072830);
                lcSql += StringTable.ReadString(2073064);
                lcSql += StringTable.ReadString(2073175);
                lcSql += StringTable.ReadString(2073290);
                lcSql += StringTable.ReadString(2073430);
                lcSql += StringTable.ReadString(2073566);
                lcSql += StringTable.ReadString(2073669);
                lcSql += StringTable.ReadString(2073784);
                lcSql += StringTable.ReadString(2073887);
                lcSql += StringTable.ReadString(2073994);
                lcSql += StringTable.ReadString(2074138);
                lcSql += StringTable.ReadString(2074278);
                lcSql += StringTable.ReadString(2074373);
                lcSql += StringTable.ReadString(2074466);
                lcSql += StringTable.ReadString(2074620);
                lcSql += StringTable.ReadString(2074786);
                lcSql += StringTable.ReadString(2074948);
                // A null client code gives empty text here through ?., while the statement still
                // gets its closing fragment.
                lcSql = lcSql + StringTable.ReadString(2075114) + tcClientcode?.Replace("'", "''") + StringTable.ReadString(375);
                lcSql += StringTable.ReadString(2075215);

                lcSql = lcSql + lsFirm + StringTable.ReadString(5646);
                lcSql += StringTable.ReadString(766228);
                lcSql += StringTable.ReadString(2075334);
                lcSql += StringTable.ReadString(2075401);
                lcSql += StringTable.ReadString(2075484);
                lcSql += StringTable.ReadString(2075553);
                lcSql += StringTable.ReadString(2075616);
                lcSql += StringTable.ReadString(2075697);
                lcSql += StringTable.ReadString(2075766);
                lcSql += StringTable.ReadString(2075829);
                lcSql += StringTable.ReadString(2075989);
                // Firm number and financial year further restrict this part of the statement.
                // gnFinancialyear is written as plain digits with no quoting.
                lcSql = lcSql + StringTable.ReadString(2076066) + loLdcommon.gcFirmnumber?.Replace("'", "''") + StringTable.ReadString(375);
                lcSql = lcSql + StringTable.ReadString(2076121)+ loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);

                if (tnClearbalance == 1)
                {
                    lcSql += StringTable.ReadString(2076182);
                }
               
                lcSql += StringTable.ReadString(2076364);
                lcSql += StringTable.ReadString(2076443);

                // With a client code, both it and the margin client code are escaped and inserted.
                // A null margin code becomes empty text.
                if (!String.IsNullOrEmpty(tcClientcode))
                {
                    lcSql = lcSql + StringTable.ReadString(2076530) + tcClientcode.Replace("'", "''") + StringTable.ReadString(2076581) + tcMarginclientcode?.Replace("'", "''") + StringTable.ReadString(31026);
                }

                else
                {
                    // Reached only when tcClientcode is null or empty, so it adds nothing between
                    // the two fragments.
                    lcSql = lcSql + StringTable.ReadString(2076626) + tcClientcode + StringTable.ReadString(375);
                }

                lcSql += StringTable.ReadString(2076675);
                lcSql += StringTable.ReadString(2076766);
                lcSql += StringTable.ReadString(2076849);
                lcSql += StringTable.ReadString(2076946);
                lcSql += StringTable.ReadString(2077035);
                lcSql += StringTable.ReadString(2077132);
                lcSql += StringTable.ReadString(2077235);
                lcSql += StringTable.ReadString(2077318);
                lcSql += StringTable.ReadString(2077466);
                lcSql += StringTable.ReadString(2077581);
                lcSql += StringTable.ReadString(2077688);
                lcSql += StringTable.ReadString(2077747);
                lcSql += StringTable.ReadString(395744);
                lcSql += StringTable.ReadString(1908411);
                lcSql += StringTable.ReadString(2077856);
                lcSql += StringTable.ReadString(2077911);
                lcSql += StringTable.ReadString(2077988);
                lcSql += StringTable.ReadString(2078087);
                lcSql += StringTable.ReadString(749984);

                lcSql += StringTable.ReadString(1383333);
                // A second set of three date blocks, again using today's date, ldPrevDate and
                // ldCurDate in that order.
                lcSql = lcSql + StringTable.ReadString(2078231) + ldDate1.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070933);
                lcSql += StringTable.ReadString(2078318);
                lcSql += StringTable.ReadString(6504);
                lcSql += StringTable.ReadString(2078413);
                lcSql += StringTable.ReadString(2078454);

                lcSql += StringTable.ReadString(1383333);
                lcSql = lcSql + StringTable.ReadString(2078231) + ldPrevDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070933);
                lcSql += StringTable.ReadString(2078318);
                lcSql += StringTable.ReadString(220180);
                lcSql += StringTable.ReadString(2078413);
                lcSql += StringTable.ReadString(2078493);

                lcSql += StringTable.ReadString(1383333);
                lcSql = lcSql + StringTable.ReadString(2078231) + ldCurDate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(2070933);
                lcSql += StringTable.ReadString(2078318);
                lcSql += StringTable.ReadString(220180);
                lcSql += StringTable.ReadString(2078413);
                lcSql += StringTable.ReadString(2078454);

                lcSql += StringTable.ReadString(2078534);
                lcSql += StringTable.ReadString(2078631);
                lcSql += StringTable.ReadString(2078658);
                lcSql += StringTable.ReadString(2078779);
                lcSql += StringTable.ReadString(2078818);
                lcSql += StringTable.ReadString(2078881);
                // The last filter again uses the escaped firm number, closed by the same fragment
                // 375 used for the other quoted literals.
                lcSql = lcSql + StringTable.ReadString(2078984) + loLdcommon.gcFirmnumber?.Replace("'", "''") + StringTable.ReadString(375);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // The result table is given a fixed name. gcErrormessage is set even on success,
                // holding a prefix plus the row count, so callers cannot treat a non-empty message
                // as failure alone.
                int rw = loLdcommon.moDataadapter.Fill(loPmcdata);
                loPmcdata.TableName = StringTable.ReadString(2079055);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loPmcdata.Rows.Count.ToString();

                // The connection is closed before returning, and disposed afterwards in finally.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSql = null;
                loTddatatable?.Rows?.Clear();
                loTddatatable?.Dispose();
                loDatatable?.Rows?.Clear();
                loDatatable?.Dispose();
                // ToTable copies the view into a new DataTable. No filter or sort is set on the
                // view here, so the copy holds the same rows in the same order.
                return loPmcdata.DefaultView.ToTable();

            }
            catch (Exception ex222)
            {
                string lcRemarks = string.Empty;
                // Remarks are filled only when the pattern matches the stack trace past its first
                // character. The text taken starts six characters after the first occurrence of
                // marker 12089.
                if (Regex.IsMatch(ex222.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex222.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        lcRemarks = Convert.ToString(ex222.StackTrace.Substring(ex222.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                // The message combines a prefix, the exception message, the current method's name
                // and any remarks. It replaces whatever gcErrormessage held before.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex222.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcRemarks;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // lcSql holds whichever statement was last assembled when the exception occurred.
                // That may be the settings query, a date query or a partial main statement.
                loLdcommon.WriteToErrorLog(StringTable.ReadString(1117529), ex222.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, String.Empty, lcSql);
                return null;
            }

            finally
            {

                // Runs after every return and after the catch. The adapter and connection are both
                // nulled, so a later call needs a new connection assigned to loLdcommon.gcConn.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
             


            }
        }
    }
}
