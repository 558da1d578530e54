/*
 * Runs a series of Oracle queries and returns each result as a DataTable; most are keyed by a
 * client code and the firm number. Each query method builds its SQL text by joining StringTable
 * entries, read by numeric id, with values from the shared ldclasslibrary object and from the
 * caller's arguments. It then fills a new table through an OracleDataAdapter that it stores on
 * that same object. Success and failure are both reported through loLdcommon.gcErrormessage rather
 * than by exceptions, and failures are also passed to WriteToErrorLog together with the SQL kept
 * in tcMainsql. Every query method closes, disposes and nulls the shared connection and adapter in
 * its finally block, so the caller has to assign a fresh gcConn before each call.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ldcommon;
using Resources;
using Oracle.ManagedDataAccess.Client;

namespace dalvezo
{
    /// <summary>
    /// The connection and adapter used here are not fields of this class; they belong to the
    /// ldclasslibrary object passed into each call, and no member here overrides or calls into the
    /// BllDisposable base.
    /// </summary>
    public class DalDalvezoCMView : Business.BllDisposable
    {
        /// <summary>
        /// Holds the SQL text of the query being built so the catch block can hand it to
        /// WriteToErrorLog. Every query method overwrites it at the start. getClientView and
        /// getClientDetailView set it to null after a successful fill, while the other methods
        /// leave their last query text in place. Because it is instance state, calls running at
        /// once on one instance would overwrite each other's text.
        /// </summary>
        private string tcMainsql = string.Empty;

        public DalDalvezoCMView()
        {
        }

        /// <summary>
        /// Concatenates the StringTable entries for the given ids in argument order, with no
        /// separator between them. An id that appears twice appends its entry twice, which the
        /// brokerage queries rely on; with no ids the result is an empty string. For two ids whose
        /// entries are "ab" and "cd", the result is "abcd".
        /// </summary>
        private static string ReadStrings(params int[] taStringIds)
        {
            StringBuilder loBuilder = new StringBuilder();
            foreach (int liStringId in taStringIds)
            {
                loBuilder.Append(StringTable.ReadString(liStringId));
            }
            return loBuilder.ToString();
        }

        /// <summary>
        /// Doubles each apostrophe, so a value placed inside an Oracle string literal cannot end
        /// that literal early; for example, O'Neil becomes O''Neil. A null input returns null, and
        /// because C# string concatenation treats null as empty, a null code then adds nothing
        /// between its surrounding fragments.
        /// </summary>
        private static string EscapeSqlLiteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

        /// <summary>
        /// Static helper that opens no connection. It formats a StringTable template with
        /// TableString in slot 0 and branch values in slot 1.
        /// </summary>
        public static String getBranchList(ldclasslibrary loLdcommon, string TableString)
        {

            // A non-null gaSubbranchho has its elements joined with a separator that itself embeds
            // TableString: fragment 1311303, then TableString, then fragment 1311314. For elements
            // A and B with TableString t, slot 1 becomes A, that separator with t inside, then B.
            // An empty but non-null collection yields an empty slot 1 and does not fall back to
            // gcBranchcode.
            if (loLdcommon.gaSubbranchho != null)
            {
                return string.Format(StringTable.ReadString(1311270), TableString, string.Join(StringTable.ReadString(1311303) + TableString + StringTable.ReadString(1311314), loLdcommon.gaSubbranchho));
            }
            else
            {
                // Only when gaSubbranchho is null does the single gcBranchcode fill slot 1, using
                // a different template.
                return string.Format(StringTable.ReadString(1311319), TableString, loLdcommon.gcBranchcode);
            }
        }

        /// <summary>
        /// Unlike the other query methods, this one takes a caller-built SQL fragment,
        /// tcMainstring, and appends it as given, so the caller is responsible for its syntax and
        /// quoting. On failure it returns whatever rows Fill added before the error, often none,
        /// and gcErrormessage holds the reason.
        /// </summary>
        public DataTable getClientView(ldclasslibrary loLdcommon, String tcMainstring)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                // Fixed head of the query, 15 fragments in order. Their order matters because they
                // are joined with no separators.
                tcMainsql = ReadStrings(44267, 44607, 1311348, 44755, 44680, 1311425, 1311502, 1311583, 1311666, 1311765,
                    1311872, 1311953, 1122850, 1312032, 1312091);
                // The firm number is placed twice, each time between a leading fragment and
                // fragment 375, and it is inserted exactly as stored on loLdcommon.
                tcMainsql = tcMainsql + StringTable.ReadString(1312182) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(46057) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // tcMainstring goes in directly after fragment 1312247, with no escaping.
                tcMainsql = tcMainsql + StringTable.ReadString(1312247) + tcMainstring;
                // Appends the text returned by loLdcommon.Loginoperatorfilter. getClientDetailView
                // makes the same call with the same arguments, so both queries get the same suffix
                // for the same loLdcommon state.
                tcMainsql += loLdcommon.Loginoperatorfilter(StringTable.ReadString(395019), StringTable.ReadString(395032), 1, true);
                // Two closing fragments end the query; they must stay after the
                // Loginoperatorfilter text to keep the present order.
                tcMainsql += StringTable.ReadString(420642);
                tcMainsql += StringTable.ReadString(1312316);

                // The adapter is stored on the shared object rather than in a local so the finally
                // block can dispose it. Fill opens gcConn itself when it is closed and restores it
                // to closed afterwards, as ADO.NET data adapters do.
                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // Success report: fragment 12071 followed by the row count, so 42 rows gives that
                // fragment plus "42". Callers read gcErrormessage for both outcomes, so this
                // overwrites any earlier message.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
                // Cleared only after a successful fill, so on failure the catch block still has
                // the full query text to log.
                tcMainsql = null;

            }
            catch (Exception e)
            {
                // Trims the stack trace for the message. Only when pattern 12078 matches at an
                // index above zero does it keep the text starting six characters after the first
                // occurrence of fragment 12089; otherwise stackTrace stays empty.
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                // The failure message is fragment 12102, the exception message, a newline,
                // fragment 12466, this method's name from reflection, fragment 44135 and the
                // trimmed trace. The exception is not rethrown, so the caller learns of the
                // failure only through gcErrormessage and the returned table.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                // Logs the method name, the full raw trace, the composed message, an empty string,
                // fragment 5646 and whatever tcMainsql holds, which is the complete query when
                // Fill was the call that failed.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                // Runs on both paths. The Open check matters only when the caller passed in a
                // connection it had already opened, since Fill leaves a connection it opened
                // itself closed again.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Disposes and clears both shared objects, so gcConn is null once this method
                // returns. The next query on the same loLdcommon needs a new connection assigned
                // first, or the gcConn.State check here will throw.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }

        /// <summary>
        /// Looks up one client by tcClientcode. The query is a 99-fragment head, then the firm
        /// number clause, then the escaped client code clause, then the same Loginoperatorfilter
        /// suffix as getClientView.
        /// </summary>
        public DataTable getClientDetailView(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                tcMainsql = ReadStrings(1312363, 1312555, 1312777, 1312854, 1312951, 1313032, 1313127, 1313263, 1313399, 1313535,
                    1313654, 1313779, 1313911, 1314012, 1314137, 1314269, 1314401, 1314533, 1314652, 1314784,
                    1314885, 1315041, 1315199, 1315359, 1315499, 1315645, 1315799, 1315914, 1316044, 1316157,
                    1316276, 1316385, 1316500, 1316603, 1316710, 1316815, 1316955, 1317089, 1317225, 1317310,
                    1317421, 1317508, 1317656, 1317759, 1317907, 1318041, 1318152, 1318277, 1318409, 1318549,
                    1318679, 1318786, 1318889, 1319035, 1319187, 1319341, 1319450, 1319557, 1319646, 1319836,
                    1319879, 1319940, 1320037, 1320144, 1320261, 1320386, 1320522, 1320611, 1320722, 1320843,
                    1320940, 1321057, 1321182, 1321291, 1321421, 1321555, 1321624, 1321725, 1321836, 1321925,
                    1322036, 1322157, 1322218, 1322319, 1322426, 1322515, 1322655, 1322778, 1322867, 1322999,
                    1323122, 1323219, 1323334, 1323459, 1323532, 1323668, 1323798, 1323895, 1324059);
                // The prefix pair 1324203 for the firm number and 1324266 for the client code
                // recurs in the first clause pair of getBrokerageDetailsView.
                tcMainsql = tcMainsql + StringTable.ReadString(1324203) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // tcClientcode passes through EscapeSqlLiteral, so a code containing an apostrophe
                // still forms a single literal.
                tcMainsql = tcMainsql + StringTable.ReadString(1324266) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                tcMainsql += loLdcommon.Loginoperatorfilter(StringTable.ReadString(395019), StringTable.ReadString(395032), 1, true);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                // liPassno receives Fill's count of rows added, which is the same number read from
                // Rows.Count on the fresh table.
                int liPassno = loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
                tcMainsql = null;

            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }

        /// <summary>
        /// Same flow, keyed by client code. Here the client clause comes first, a fixed fragment
        /// follows, and the firm number clause comes last. tcMainsql is not reset after success, so
        /// it keeps this query's text until the next call overwrites it.
        /// </summary>
        public DataTable getBankDetailsView(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                // Fixed head of 15 fragments.
                tcMainsql = ReadStrings(1324325, 1324412, 1324485, 1324596, 1324707, 1324792, 1324915, 1324972, 1325053, 1325164,
                    1325291, 1325400, 1142508, 1325519, 1325614);
                tcMainsql = tcMainsql + StringTable.ReadString(1325727) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // A fixed fragment sits between the client clause and the firm clause, so those
                // two clauses cannot be swapped without moving it as well.
                tcMainsql += StringTable.ReadString(1325788);
                tcMainsql = tcMainsql + StringTable.ReadString(1326060) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                int liPassno = loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }

        /// <summary>
        /// Takes a second key, tcInternalcode, and escapes it the same way as the client code. Note
        /// that the method's parameter order (client, loLdcommon, internal) differs from the order
        /// of the clauses it builds.
        /// </summary>
        public DataTable getDematDetailsView(String tcClientcode, ldclasslibrary loLdcommon, string tcInternalcode)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                tcMainsql = ReadStrings(1326133, 1326196, 1326249, 1326348, 1326421, 1326520, 1326625, 1326694);
                tcMainsql = tcMainsql + StringTable.ReadString(1326727) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // Clause order is client code, then internal code, then firm number, followed by
                // closing fragment 1326888 on the next step.
                tcMainsql = tcMainsql + StringTable.ReadString(1326782) + EscapeSqlLiteral(tcInternalcode) + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1326829) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql += StringTable.ReadString(1326888);
                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }

        /// <summary>
        /// 19-fragment head, then the client code clause, then the firm number clause; this is the
        /// reverse of the firm-first order used in getClientDetailView.
        /// </summary>
        public DataTable getNomineeDetailsView(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                tcMainsql = ReadStrings(1326965, 1327066, 1327189, 1327312, 1327411, 1327512, 1327615, 1327751, 1327887, 1328023,
                    1328157, 1328278, 1328373, 1328476, 1328575, 1328690, 1328805, 1328920, 1329029);
                // Only the client code is escaped; the firm number that follows is inserted as
                // stored.
                tcMainsql = tcMainsql + StringTable.ReadString(1329130) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1329225) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                int liPassno = loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }

        /// <summary>
        /// Same shape as getNomineeDetailsView with its own 17-fragment head: client clause first,
        /// then firm clause. Nothing is appended after the firm clause.
        /// </summary>
        public DataTable getGuardianDetailsView(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                tcMainsql = ReadStrings(1329320, 1329417, 1329540, 1329635, 1329732, 1329833, 1329934, 1330035, 1330134, 1330221,
                    1330312, 1330411, 1330506, 1330617, 1330728, 1330839, 1330944);
                tcMainsql = tcMainsql + StringTable.ReadString(1331035) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1331124) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                // Adapter creation, fill, message and teardown follow the same sequence as the
                // other query methods, so this call also consumes gcConn.
                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                int liPassno = loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }
        /// <summary>
        /// Builds the longest query in the class from three large blocks. Each block is followed by
        /// a firm number and client code clause pair, so one query carries the escaped client code
        /// three times.
        /// </summary>
        public DataTable getBrokerageDetailsView(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                // Starts from an empty string and appends to it, which gives the same result as
                // assigning ReadStrings directly.
                tcMainsql = string.Empty;
                // First block, 19 fragments.
                tcMainsql += ReadStrings(1331213, 1331254, 1331345, 1331436, 1331535, 1331598, 1331679, 1331732, 1331799, 1331912,
                    1332011, 1332082, 1332199, 1332286, 1332387, 1332506, 1332587, 1332650, 1332767);
                // First clause pair, which reuses prefixes 1324203 and 1324266 from
                // getClientDetailView; the later two pairs use 1344597 for the firm number
                // instead.
                tcMainsql = tcMainsql + StringTable.ReadString(1324203) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1324266) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // Long run with many repeated ids, such as 1334056, 1334751 and 1334784. Each
                // repeat appends that fragment again at that position, so the list cannot be
                // deduplicated or reordered.
                tcMainsql += ReadStrings(1332870, 1332899, 1332958, 1333021, 1333088, 1333155, 1333194, 1333249, 1333314, 1333363,
                    1333412, 1333363, 1333461, 1333510, 1333559, 1333510, 1333608, 1333510, 1333657, 1333706,
                    1333759, 1333706, 1333808, 1333706, 1333857, 1333706, 1333906, 1333706, 1333955, 1334056,
                    1334085, 1334247, 1334409, 1334575, 1334680, 1334751, 1334784, 1334821, 1334056, 1334085,
                    1334247, 1334409, 1334884, 1335052, 1335226, 1335319, 1334751, 1334784, 1335422, 1335477,
                    1335530, 1335575, 1335602, 1335764, 1335926, 1336088, 1334575, 1334680, 1336254, 1336418,
                    1336586, 1336693, 1334751, 1334784, 1336768, 1334056, 1335602, 1335764, 1335926, 1336088,
                    1336829, 1336928, 1337152, 1337251, 1336254, 1336418, 1337354, 1337510, 1337601, 1337674,
                    1337773, 1337880, 1337911, 1337954, 1334056, 1338007, 1338169, 1338331, 1338493, 1338659,
                    1338764, 1338833, 1338997, 1336586, 1339165, 1334751, 1334784, 1339238, 1334056, 1338007,
                    1338169, 1338331, 1339299, 1339467, 1338833, 1338997, 1337354, 1337510, 1339550, 1339627,
                    1339730, 1334751, 1334784, 1339843, 1334056, 1339896, 1340058, 1340220, 1338659, 1340386,
                    1337880, 1340457, 1340496, 1334056, 1339896, 1340058, 1340220, 1340563, 1340660, 1334751,
                    779610, 1340729, 1334056, 1340788, 1340950, 1341112, 1338659, 1340386, 1337880, 1334784,
                    1341278, 1334056, 1340788, 1340950, 1341347, 1341515, 1334751, 1341592, 1341627, 1341686,
                    1336254, 1336418, 1336586, 1339165, 1341715, 1341750, 1341789, 1341686, 1336254, 1336418,
                    1337354, 1337510, 1341856, 1337674, 1337773, 1341929, 1341750, 1341962, 1341686, 1338833,
                    1338997, 1336586, 1339165, 1341715, 1341750, 1342021, 1341686, 1338833, 1338997, 1337354,
                    1337510, 1342088, 1339627, 1339730, 1341715, 1341750, 1342165, 1342224, 1342289, 1342362,
                    1342403, 1342464, 1342571, 1342664, 1342729, 1342838, 1342917, 1343012, 1343129, 1343206,
                    1343267, 1343382, 1343483, 1343534, 1343647, 1343746, 1343861, 1343984, 1344103, 1344224,
                    1344502);
                // Second clause pair. It is rebuilt rather than reused, so each placement re-reads
                // the firm number and escapes the client code again.
                tcMainsql = tcMainsql + StringTable.ReadString(1344597) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1324266) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // The second and third blocks both start with id 1344652 and share many ids. They
                // differ at some positions, such as the second id (1344711 here, 1350071 in the
                // third). This block ends with 1344502, as the first block does.
                tcMainsql += ReadStrings(1344652, 1344711, 1344784, 1344839, 1344894, 1344839, 1344949, 1345004, 1345059, 1345004,
                    1345114, 1345004, 1345169, 1345224, 1345283, 1345224, 1345338, 1345224, 1345393, 1345224,
                    1345448, 1345224, 1345503, 1345582, 1345641, 548098, 1345706, 1345759, 1333314, 1333363,
                    1333412, 1333363, 1333461, 1333510, 1333559, 1333510, 1333608, 1333510, 1333657, 1333706,
                    1333759, 1333706, 1333808, 1333706, 1333857, 1333706, 1333906, 1333706, 1345824, 1345925,
                    1345978, 1334056, 1346023, 1346185, 1346347, 1346513, 1346612, 1334751, 1334784, 1346681,
                    1334056, 1346023, 1346742, 1346347, 1346904, 1347140, 1347189, 1347292, 314486, 313024,
                    1347375, 1347496, 439221, 409939, 314423, 1347601, 1337880, 1334784, 1347648, 1347701,
                    1347746, 1347789, 1347834, 1347871, 1347922, 1347965, 1348016, 1348059, 1348110, 1348153,
                    1348204, 1342224, 1342289, 1342362, 1342403, 1342464, 1342571, 1348247, 1348312, 1348423,
                    1348504, 1348599, 1348712, 1348787, 1348844, 1348957, 1349056, 1349135, 1349238, 1349345,
                    1349452, 1349567, 1343861, 1343984, 1349672, 1349793, 1344502);
                // Third clause pair, identical in construction to the second.
                tcMainsql = tcMainsql + StringTable.ReadString(1344597) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1324266) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // The final block closes the whole query; nothing is appended after it before
                // Fill.
                tcMainsql += ReadStrings(1344652, 1350071, 1344784, 1344839, 1344894, 1344839, 1344949, 1345004, 1345059, 1345004,
                    1345114, 1345004, 1345169, 1345224, 1345283, 1345224, 1345338, 1345224, 1345393, 1345224,
                    1345448, 1345224, 1350144, 1345582, 1345641, 141092, 1350223, 1350312, 1350405, 1350535,
                    1350648, 1350773, 1350882, 1351007, 1351122, 1351247, 1351356, 1351494, 1351615, 1351753,
                    1351874, 1352012, 1352133, 1352271, 1352392, 1352471, 1352558, 1352631, 1352654, 1352717,
                    1352782, 1352843, 1352904);

                // All three clause pairs and blocks go into one adapter command, so a failure
                // anywhere in the combined text fails the whole fill, and the log receives the
                // entire text.
                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                int liPassno = loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }
        /// <summary>
        /// Uses the firm number four times and the client code once. The first three firm
        /// insertions end with their own fragments rather than fragment 375.
        /// </summary>
        public DataTable getSubBrokerageDetailsView(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                // 16-fragment head ending with 1354102, 1354193 and 1354270.
                tcMainsql = ReadStrings(1352931, 1353028, 1353107, 1353186, 1353277, 1353360, 1353437, 1353520, 1353603, 1353686,
                    1353763, 1353872, 1353985, 1354102, 1354193, 1354270);
                // First of three insertions that use the same prefix, 1354397, but different
                // closing fragments (1354480, 1354645, 1354684). The first two are each followed
                // by the trio 1354102, 1354193, 1354515.
                tcMainsql = tcMainsql + StringTable.ReadString(1354397) + loLdcommon.gcFirmnumber + StringTable.ReadString(1354480);
                tcMainsql += ReadStrings(1354102, 1354193, 1354515);
                tcMainsql = tcMainsql + StringTable.ReadString(1354397) + loLdcommon.gcFirmnumber + StringTable.ReadString(1354645);
                tcMainsql += ReadStrings(1354102, 1354193, 1354515);
                tcMainsql = tcMainsql + StringTable.ReadString(1354397) + loLdcommon.gcFirmnumber + StringTable.ReadString(1354684);
                // Five fragments after the third insertion lead into the client clause.
                tcMainsql += ReadStrings(1354715, 1354792, 1354855, 1354989, 1355114);
                // Client code clause and then a fourth firm number clause. These use prefixes
                // 1355248 and 1355317 and close with fragment 375 like the other methods.
                tcMainsql = tcMainsql + StringTable.ReadString(1355248) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1355317) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // Two closing fragments end the query.
                tcMainsql += StringTable.ReadString(1355398);
                tcMainsql += StringTable.ReadString(1355483);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;

        }
        /// <summary>
        /// 55-fragment head, much of it shared by id with the first brokerage block, e.g. 1341686,
        /// 1336254, 1336418. Here the firm clause comes before the client clause.
        /// </summary>
        public DataTable getBrokerageDetailsForCommodity(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                tcMainsql = ReadStrings(1355592, 1355669, 1341686, 1336254, 1336418, 1336586, 1339165, 1341715, 1341750, 1355744,
                    1341686, 1336254, 1336418, 1337354, 1337510, 1341856, 1337674, 1337773, 1341929, 1341750,
                    1355805, 1341686, 1338833, 1338997, 1336586, 1339165, 1341715, 1341750, 1355858, 1341686,
                    1338833, 1338997, 1337354, 1337510, 1342088, 1339627, 1339730, 1341715, 1341750, 1355919,
                    1355972, 1356037, 1356080, 1356145, 1356252, 1356345, 1356414, 1356517, 1356596, 1356689,
                    1356776, 1356871, 1356944, 1357007, 1357110);
                // Firm prefix 1357205 and client prefix 1086907 differ from those in
                // getBrokerageDetailsView. Copying clauses between the two methods therefore
                // changes the query.
                tcMainsql = tcMainsql + StringTable.ReadString(1357205) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1086907) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // Four closing fragments follow the client clause.
                tcMainsql += ReadStrings(1357266, 1357323, 1357386, 1357443);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                int liPassno = loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
            return loDatatable;
        }

        /// <summary>
        /// Short query: an 8-fragment head, then the firm clause (prefix 1358421), then the escaped
        /// client clause (prefix 1358506), then closing fragment 1358591.
        /// </summary>
        public DataTable getExchangeSegment(String tcClientcode, ldclasslibrary loLdcommon)
        {
            DataTable loDatatable = new DataTable();
            try
            {
                tcMainsql = ReadStrings(1357468, 1357585, 1357684, 1357779, 1357886, 1358050, 1358206, 1358338);
                tcMainsql = tcMainsql + StringTable.ReadString(1358421) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                tcMainsql = tcMainsql + StringTable.ReadString(1358506) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                tcMainsql += StringTable.ReadString(1358591);

                loLdcommon.moDataadapter = new OracleDataAdapter(tcMainsql, loLdcommon.gcConn);
                // The fill result is read back only through Rows.Count on the next line.
                loLdcommon.moDataadapter.Fill(loDatatable);
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDatatable.Rows.Count.ToString();
            }
            catch (Exception e)
            {
                string stackTrace = string.Empty;
                if (Regex.IsMatch(e.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(e.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        stackTrace = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + e.Message + System.Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + stackTrace;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), tcMainsql);
            }
            finally
            {
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                // As in every query method here, gcConn is null after return, so a following call
                // needs a new connection.
                loLdcommon.gcConn = null;

            }
            // Returns the table whether the fill succeeded or failed; only gcErrormessage tells
            // the two apart.
            return loDatatable;
        }
    }
}
