/*
 * Builds and runs two Oracle turnover queries for a journal export and keeps their results on this
 * partial class. getTurnoverforfo and getTurnoverrefund each build SQL filter fragments from their
 * flag and code arguments, join them with text read from StringTable, and fill a DataTable through
 * loLdcommon's connection. The first result goes to foTurnoverTable and the second to
 * refundTurnoverTable. Both methods put a row count or an error text into
 * loLdcommon.gcErrormessage and do not rethrow, so callers read that field to learn the outcome.
 * Each call replaces loLdcommon.moDataadapter with a new adapter.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ldcommon;
using Bradelin;
using Oracle.ManagedDataAccess.Client;
using Business;
using Resources;

namespace Bradelin
{
    public partial class JournalExporter : BllDisposable
    {

        /// <summary>
        /// Each filter flag works the same way: 0 turns the matching filter on and any other value
        /// leaves it out. tcMainstring and tcSubstring are added to the query as they are passed.
        /// tnDatasessionid, tcBackend, tnIgnoreexchange, tnSebiturnover and tnAdjustrefund are not
        /// read here.
        /// </summary>
        public void getTurnoverforfo(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, int tnIgnoreexchange, int tnSebiturnover, int tnAdjustrefund, string tcFirmnumber, ldclasslibrary loLdcommon)
        {
            // Declared outside the try block so the catch can pass the partly or fully built SQL
            // to WriteToErrorLog.
            string queryString = string.Empty;
            try
            {
                System.Data.DataTable lotmpcurTable = new System.Data.DataTable();
                string lcSchemaname;
                // The fixed schema prefix for every MEMBLEDG column reference. The StringTable
                // schema on the next line fills the source-schema slots in the FROM parts.
                lcSchemaname = "NSEWIZ";
                string lcSourceschema = StringTable.ReadString(676332);
                string lcExchselection;
                string lcBooktypeselection;
                string lcSettselection;
                string lcDateselection;
                string lcFirmselection;
                // These two StringTable fragments are spliced into both query shapes below, with
                // fixed text around them.
                string lcTurnoverintoSQL = StringTable.ReadString(593248);
                string lcRestrictSQL = StringTable.ReadString(593253);
                string lcValueselection = null;
                string lcTurnoverTable = null;
                string lcTradeTable = null;
                string lcPositionTable = null;
                string lcSelectionfields;
                lcExchselection = "";
                lcBooktypeselection = "";
                lcSettselection = "";
                lcDateselection = "";
                lcFirmselection = "";
                System.Data.DataTable lotmpcurDataAdapter = new System.Data.DataTable();
                string lcWhereclause;
                // Example: tnEntireexchange 0 with tcExchangecode "NSE" gives " and
                // NSEWIZ.MEMBLEDG.EXCHCD = 'NSE'". A nonzero flag leaves the exchange unfiltered.
                if (tnEntireexchange == 0)
                {
                    lcExchselection = " and " + lcSchemaname + ".MEMBLEDG.EXCHCD = '" + EscapeSqlLiteral(tcExchangecode) + "'";
                }
                else
                {
                    lcExchselection = "";
                }
                // The book type filter needs both flags at 0. With the whole exchange selected,
                // the book type is ignored even if tnEntirebooktype is 0.
                if (tnEntireexchange == 0 & tnEntirebooktype == 0)
                {
                    lcBooktypeselection = " and " + lcSchemaname + ".MEMBLEDG.BOOKTYPE = '" + EscapeSqlLiteral(tcBooktypecode) + "'";
                   }
                else
                {
                    lcBooktypeselection = "";
                }
                // Settlement filtering is skipped when tnAngleselection is 11, 9, 5009, or 6, -6,
                // 206 or -206. The 11, 9 and 5009 checks compare the signed value, so -11 still
                // passes.
                if (tnEntireexchange == 0 & tnEntirebooktype == 0 & tnAngleselection != 11)
                {
                    if (Math.Abs(tnAngleselection) != 6 & tnAngleselection != 9 & tnAngleselection != 5009)
                    {
                        if (Math.Abs(tnAngleselection) != 206)
                        {
                            // Example: 0 and 0 means no settlement filter. 5 and 5 uses the
                            // single-settlement fragment. 3 and 7 uses the two-bound range
                            // fragment, with each bound prefixed by the schema.
                            if (tnStartsettlement == 0 & tnEndSettlement == 0)
                            {
                                lcSettselection = "";
                            }
                            else if (tnStartsettlement == tnEndSettlement)
                            {
                                lcSettselection = " and " + lcSchemaname + StringTable.ReadString(365273) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                            }
                            else
                            {
                                lcSettselection = " and " + lcSchemaname + StringTable.ReadString(365290) + tnStartsettlement.ToString() + " and " + lcSchemaname + StringTable.ReadString(365309) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                            }
                        }
                    }
                }
                // Convert.ToString of a DateTime always yields text, so both checks pass. The date
                // filter is always built from tdStartdate and tdEnddate.
                lcDateselection = "";
                if ((Convert.ToString(tdStartdate)) != null)
                {
                    if ((Convert.ToString(tdEnddate)) != null)
                    {
                        // Dates are formatted as a two-digit day, an abbreviated month name and a
                        // four-digit year. Because no culture is passed, the month abbreviation
                        // follows the current thread culture.
                        if (tdStartdate == tdEnddate)
                        {
                            lcDateselection = StringTable.ReadString(5646) + lcSchemaname + StringTable.ReadString(365355) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(833966);
                        }
                        else
                        {
                            lcDateselection = StringTable.ReadString(5646) + lcSchemaname + StringTable.ReadString(365427) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(1719309) + lcSchemaname + StringTable.ReadString(365509) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(833966);
                        }
                    }
                }
                // Example: tcFirmnumber "A'1" becomes 'A''1' through EscapeSqlLiteral. When
                // tnIgnorefirmnumber is nonzero, a StringTable fragment goes in this slot in place
                // of the firm condition.
                if (tnIgnorefirmnumber == 0)
                {
                    lcFirmselection = " and " + lcSchemaname + ".MEMBLEDG.CMCD = '" + EscapeSqlLiteral(tcFirmnumber) + "'";
                }
                else
                {
                    lcFirmselection = StringTable.ReadString(5646);
                }
                // A join or restriction fragment that is added whatever the arguments are. It is
                // spliced in near the end of both query shapes.
                lcWhereclause = " and " + lcSchemaname + StringTable.ReadString(2140892) + lcSchemaname + StringTable.ReadString(2140941);
                // Math.Abs treats the sign as irrelevant, so -7 and 207 choose the same fragments.
                // An angle outside 7, 17, 207 and 217 leaves the four values null. C# concatenates
                // null as empty text, so those slots drop out of the SQL.
                if ((Math.Abs(tnAngleselection) == 7) | (Math.Abs(tnAngleselection) == 207))
                {
                    lcValueselection = StringTable.ReadString(2140982);
                    lcTradeTable = StringTable.ReadString(2141126);
                    lcTurnoverTable = StringTable.ReadString(2137992);
                    lcPositionTable = StringTable.ReadString(2141195);
                }
                else if ((Math.Abs(tnAngleselection) == 17) | (Math.Abs(tnAngleselection) == 217))
                {
                    lcValueselection = StringTable.ReadString(2141355);
                    lcTradeTable = StringTable.ReadString(2141487);
                    lcTurnoverTable = StringTable.ReadString(2141556);
                    lcPositionTable = StringTable.ReadString(2141587);
                }
                lcSelectionfields = StringTable.ReadString(5646);
                // Any angle other than 7 or 207, including 17, 217 and unmatched values, takes the
                // second field list.
                if (Math.Abs(tnAngleselection) == 7 | Math.Abs(tnAngleselection) == 207)
                {
                   lcSelectionfields = StringTable.ReadString(2141747);
                }
                else
                {
                    lcSelectionfields = StringTable.ReadString(2141840);

                }
                // Angles 207 and 217, signed or not, use the first query shape and every other
                // angle uses the second. The two shapes share their frame and differ only in the
                // StringTable fragments they splice in.
                if (Math.Abs(tnAngleselection) == 207 || Math.Abs(tnAngleselection) == 217)
                {
                    queryString = queryString + " Select " + lcSelectionfields + StringTable.ReadString(5646) + lcValueselection;
                    queryString = queryString + StringTable.ReadString(2058993) + lcSourceschema + StringTable.ReadString(2141885);
                    queryString = queryString + StringTable.ReadString(2141896);
                    queryString = queryString + StringTable.ReadString(2142220);
                    queryString = queryString + StringTable.ReadString(2062472) + lcSourceschema + StringTable.ReadString(2141885);
                    queryString = queryString + StringTable.ReadString(2141896);
                    queryString = queryString + StringTable.ReadString(2142301);
                    queryString = queryString + StringTable.ReadString(2142382) + lcSourceschema + StringTable.ReadString(2142443);
                    queryString = queryString + StringTable.ReadString(2142508);
                    queryString = queryString + StringTable.ReadString(2142382) + lcSourceschema + StringTable.ReadString(2142848);
                    queryString = queryString + StringTable.ReadString(2142913);
                    queryString = queryString + StringTable.ReadString(2143157);
                    queryString = queryString + StringTable.ReadString(2142913);
                    queryString = queryString + StringTable.ReadString(2143280);
                    queryString = queryString + StringTable.ReadString(2143444);
                    queryString = queryString + StringTable.ReadString(2060325) + lcSourceschema + StringTable.ReadString(2143636);
                    queryString = queryString + StringTable.ReadString(2143749) + lcSourceschema + StringTable.ReadString(2143911);
                    queryString = queryString + StringTable.ReadString(2144024);
                    // The filter fragments built above are spliced in at this point, in a fixed
                    // order: date, exchange, book type, settlement, firm.
                    queryString = queryString + StringTable.ReadString(799467) + lcTurnoverTable + StringTable.ReadString(2144266) + lcDateselection + lcExchselection;
                    queryString = queryString + lcBooktypeselection + lcSettselection + lcFirmselection;
                    // tcMainstring and tcSubstring are not escaped, so callers must pass them as
                    // ready SQL text.
                    queryString = queryString + tcMainstring + tcSubstring + lcPositionTable + StringTable.ReadString(2144281) + lcTurnoverintoSQL + StringTable.ReadString(2140758);
                    queryString = queryString + StringTable.ReadString(2144382) + lcRestrictSQL + StringTable.ReadString(2144423) + lcWhereclause + StringTable.ReadString(1940705) + lcTradeTable;
                }
                else
                {
                    // The frame matches the 207/217 branch, but it uses different fragments in the
                    // inner slots.
                    queryString = queryString + " Select " + lcSelectionfields + StringTable.ReadString(5646) + lcValueselection;
                    queryString = queryString + StringTable.ReadString(2058993) + lcSourceschema + StringTable.ReadString(2141885);
                    queryString = queryString + StringTable.ReadString(2144532);
                    queryString = queryString + StringTable.ReadString(2144776);
                    queryString = queryString + StringTable.ReadString(2062472) + lcSourceschema + StringTable.ReadString(2141885);
                    queryString = queryString + StringTable.ReadString(2144532);
                    queryString = queryString + StringTable.ReadString(2144897);
                    queryString = queryString + StringTable.ReadString(2142382) + lcSourceschema + StringTable.ReadString(2142443);
                    queryString = queryString + StringTable.ReadString(2145018);
                    queryString = queryString + StringTable.ReadString(2142382) + lcSourceschema + StringTable.ReadString(2142848);
                    queryString = queryString + StringTable.ReadString(2145318);
                    queryString = queryString + StringTable.ReadString(2145522);
                    queryString = queryString + StringTable.ReadString(2145318);
                    queryString = queryString + StringTable.ReadString(2145645);
                    queryString = queryString + StringTable.ReadString(2143444);
                    queryString = queryString + StringTable.ReadString(2060325) + lcSourceschema + StringTable.ReadString(2143636);
                    queryString = queryString + StringTable.ReadString(2143749) + lcSourceschema + StringTable.ReadString(2143911);
                    queryString = queryString + StringTable.ReadString(2144024);
                    queryString = queryString + StringTable.ReadString(799467) + lcTurnoverTable + StringTable.ReadString(2144266) + lcDateselection + lcExchselection;
                    queryString = queryString + lcBooktypeselection + lcSettselection + lcFirmselection;
                    queryString = queryString + tcMainstring + tcSubstring + lcPositionTable + StringTable.ReadString(2144281) + lcTurnoverintoSQL + StringTable.ReadString(2140758);
                    queryString = queryString + StringTable.ReadString(2144382) + lcRestrictSQL + StringTable.ReadString(2144423) + lcWhereclause + StringTable.ReadString(1940705) + lcTradeTable;
                }
                // A fresh adapter replaces any earlier one on the shared loLdcommon object. It
                // uses the shared gcConn as its connection.
                loLdcommon.moDataadapter = new OracleDataAdapter(queryString, loLdcommon.gcConn);
                // Fill runs the query and adds the returned rows to the new table. An ADO.NET
                // adapter opens a closed connection for the fill and closes it again afterwards.
                int loFillds = loLdcommon.moDataadapter.Fill(lotmpcurDataAdapter );
                // This runs only after a successful Fill. If the query throws, foTurnoverTable
                // keeps whatever it held before.
                this.foTurnoverTable = lotmpcurDataAdapter ;
                // gcErrormessage carries the success message too, so its text alone does not tell
                // a caller whether the call failed.
                loLdcommon.gcErrormessage = "No of records found : " + lotmpcurDataAdapter.Rows.Count;
            }
            catch (Exception ex)
            {
                // The line number stays 0 unless the stack trace contains a digit followed by a
                // colon somewhere after its first character.
                int lnLineNumber = 0;

                // It then takes the text starting six characters after the first colon in the
                // trace and converts it to an integer.
                if (Regex.IsMatch(ex.StackTrace, @"[0-9]:"))
                {
                    if ((Regex.Match(ex.StackTrace, @"[0-9]:").Index) > 0)
                    {
                        lnLineNumber = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":", 0) + 6));
                    }
                }
                // Replaces the row-count message, so after a failure gcErrormessage holds the
                // exception text and this method's name.
                loLdcommon.gcErrormessage = "Error Message : " + ex.Message + Environment.NewLine + "Procedure Name : " + MethodBase.GetCurrentMethod().Name + " (" + lnLineNumber.ToString();
                // The built SQL is logged with the stack trace and firm number, so the failing
                // statement can be seen.
                loLdcommon.WriteToErrorLog(StringTable.ReadString(2145809), ex.StackTrace, loLdcommon.gcErrormessage, tcFirmnumber, StringTable.ReadString(5646), queryString);
            }
        }

        /// <summary>
        /// Uses the same flags and filters as getTurnoverforfo, but writes the MEMBLEDG column
        /// names straight into the filter text. It builds one query shape and stores the rows in
        /// refundTurnoverTable.
        /// </summary>
        public void getTurnoverrefund(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, int tnIgnoreexchange, int tnSebiturnover, int tnAdjustrefund, string tcFirmnumber, ldclasslibrary loLdcommon)
        {

            string queryString = string.Empty;
            try
            {
                System.Data.DataTable lotmpcurTable = new System.Data.DataTable();
                string lcExchselection;
                string lcBooktypeselection;
                string lcSettselection;
                string lcDateselection;
                string lcFirmselection;
                string lcSelectionfields;

                lcExchselection = "";
                lcBooktypeselection = "";
                lcSettselection = "";
                lcDateselection = "";
                lcFirmselection = "";
                System.Data.DataTable loTmpcurDataadapter = new System.Data.DataTable();

                // Example: tcExchangecode null passes through EscapeSqlLiteral as empty text and
                // gives EXCHCD = ''.
                if (tnEntireexchange == 0)
                {
                    lcExchselection = " and NSEWIZ.MEMBLEDG.EXCHCD = '" + EscapeSqlLiteral(tcExchangecode) + "'";
                }
                else
                {
                    lcExchselection = "";
                }
                if (tnEntireexchange == 0 & tnEntirebooktype == 0)
                {
                    lcBooktypeselection = " and NSEWIZ.MEMBLEDG.BOOKTYPE = '" + EscapeSqlLiteral(tcBooktypecode) + "'";
                }
                else
                {
                    lcBooktypeselection = "";
                }
                // Skips the same angles as getTurnoverforfo except 5009. Here angle 5009 still
                // gets a settlement filter.
                if (tnEntireexchange == 0 & tnEntirebooktype == 0 & tnAngleselection != 11 & Math.Abs(tnAngleselection) != 6 & tnAngleselection != 9)
                {
                    if (Math.Abs(tnAngleselection) != 206)
                    {
                        if (tnStartsettlement == 0 & tnEndSettlement == 0)
                        {
                            lcSettselection = "";
                        }
                        else if (tnStartsettlement == tnEndSettlement)
                        {
                            // The settlement fragments here already contain the column reference,
                            // so no schema prefix is concatenated.
                            lcSettselection = StringTable.ReadString(2145952) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                        }
                        else
                        {
                            lcSettselection = StringTable.ReadString(2146003) + tnStartsettlement.ToString() + StringTable.ReadString(2146056) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                        }
                    }
                }
                lcDateselection = "";
                if ((Convert.ToString(tdStartdate)) != null)
                {
                    if ((Convert.ToString(tdEnddate)) != null)
                    {
                        if (tdStartdate == tdEnddate)
                        {
                            // The closing fragment for a single date differs from the one used for
                            // a date range.
                            lcDateselection = StringTable.ReadString(2146109) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(365394);
                        }
                        else
                        {
                            lcDateselection = StringTable.ReadString(2146174) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(2146241) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(833966);
                        }
                    }
                }
                // Unlike getTurnoverforfo, an ignored firm leaves this slot empty instead of using
                // a StringTable fragment.
                if (tnIgnorefirmnumber == 0)
                {
                    lcFirmselection = " and NSEWIZ.MEMBLEDG.CMCD = '" + EscapeSqlLiteral(tcFirmnumber) + "'";
                }
                else
                {
                    lcFirmselection = "";
                }
                lcSelectionfields = "";
                string lcNumberofrows = "";
                // Angles outside 7, 17, 207 and 217 keep both values empty. The SELECT then gets
                // no field list and no row fragment.
                switch (Math.Abs(tnAngleselection))
                {
                    case 7:
                    case 207:
                        {
                            lcSelectionfields = StringTable.ReadString(2146407);
                            lcNumberofrows = StringTable.ReadString(2146486);
                            break;
                        }

                    case 17:
                    case 217:
                        {
                            lcSelectionfields = StringTable.ReadString(2146533);
                            lcNumberofrows = StringTable.ReadString(2146614);
                            break;
                        }
                }

                // The query is built in one fixed order: fields, source with date filter, the
                // remaining filters with the caller's strings, then the row fragment.
                queryString = queryString + " Select " + lcSelectionfields + StringTable.ReadString(5646);
                queryString = queryString + StringTable.ReadString(2146665) + lcDateselection;
                queryString = queryString + StringTable.ReadString(5646) + lcExchselection + lcBooktypeselection + lcSettselection + lcFirmselection + tcMainstring + tcSubstring;
                queryString = queryString + StringTable.ReadString(766228) + lcNumberofrows;

                // Replaces the shared adapter in the same way getTurnoverforfo does, so only the
                // latest adapter stays on loLdcommon.
                loLdcommon.moDataadapter = new OracleDataAdapter(queryString, loLdcommon.gcConn);
                int loFillds = loLdcommon.moDataadapter.Fill(loTmpcurDataadapter);
                // Assigned only when Fill succeeds. On failure, refundTurnoverTable keeps its
                // earlier value.
                this.refundTurnoverTable = loTmpcurDataadapter;
                loLdcommon.gcErrormessage = "No of records found : " + loTmpcurDataadapter.Rows.Count;
            }
            catch (Exception ex)
            {
                int lnLineNumber = 0;

                if (Regex.IsMatch(ex.StackTrace, @"[0-9]:"))
                {
                    if ((Regex.Match(ex.StackTrace, @"[0-9]:").Index) > 0)
                    {
                        lnLineNumber = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Error Message : " + ex.Message + Environment.NewLine + "Procedure Name : " + MethodBase.GetCurrentMethod().Name + " (" + lnLineNumber.ToString();
                loLdcommon.WriteToErrorLog(StringTable.ReadString(2146827), ex.StackTrace, loLdcommon.gcErrormessage, tcFirmnumber, StringTable.ReadString(5646), queryString);

                // Unlike getTurnoverforfo, this catch closes the shared connection if it is still
                // open. Later calls that expect an open gcConn must reopen it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();

                }
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. Example:
        /// "O'Neil" becomes "O''Neil". Null becomes empty text, so an absent code filters on ''.
        /// </summary>
        private static string EscapeSqlLiteral(string tcValue)
        {
            return (tcValue ?? "").Replace("'", "''");
        }
    }
}
