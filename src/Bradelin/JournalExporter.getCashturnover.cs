/*
 * Builds an Oracle query from stored string fragments, runs it, and keeps the rows in firstTable.
 * Zero-valued flags switch on the exchange, book-type and firm filters, and optional settlement
 * and date filters are added. The absolute value of tnAngleselection chooses the column, source
 * and table fragments for the 7/207 or 17/217 variants. The query runs through the adapter and
 * connection held by loLdcommon. Success and failure are both reported through
 * loLdcommon.gcErrormessage, and failures are also written to the error log together with the
 * query text.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Business;
using Ldcommon;
using Microsoft.VisualBasic.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace Bradelin
{
    public partial class JournalExporter : BllDisposable
    {

        /// <summary>
        /// Exceptions are caught and reported through loLdcommon rather than thrown, so a caller
        /// must inspect gcErrormessage to tell a failed run from an empty result.
        /// </summary>
        public void getCashturnover(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, int tnIgnoreexchange, int tnSebiturnover, int tnAdjustrefund, string tcFirmnumber, ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can log whatever query text had been
            // built when the failure happened.
            string lcQuery = string.Empty;
            try
            {
                string lcFormula = null;
                string lcHeadernew = null;
                string lcTablename = null;
                string lcEntireexchangequery = null;
                string lcEntirebooktypequery = null;
                string lcSettlementquery = null;
                string lcFirmnumberquery = null;
                string lcDatequery = null;
                
                DataTable dtReportnew = new DataTable();
                string stringleft = null;
                string Stringright = null;
                string Backend = null;
                string lcInsttype = null;
                string lcInsttypestring = null;
                string lcAngle = null;

                // lcFormula is inserted into each filter clause, and lcHeadernew is repeated in
                // several select fragments below.
                lcFormula = StringTable.ReadString(365163);
                lcHeadernew = StringTable.ReadString(676332);

                stringleft = StringTable.ReadString(593248);
                Stringright = StringTable.ReadString(593253);

                // The exchange filter is applied only when tnEntireexchange is zero. Single quotes
                // are doubled so the code stays inside its SQL literal, and a null code becomes an
                // empty string.
                if (tnEntireexchange != 0)
                {
                    lcEntireexchangequery = "";
                }
                else
                {
                    lcEntireexchangequery = StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(365220) + (tcExchangecode ?? string.Empty).Replace("'", "''") + StringTable.ReadString(375);
                }

                // Both flags must be zero, so choosing the entire exchange also drops the
                // book-type filter. For example, tnEntireexchange = 1 and tnEntirebooktype = 0
                // still gives an empty clause.
                lcEntirebooktypequery = tnEntireexchange == 0 && tnEntirebooktype == 0 ? StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(365243) + (tcBooktypecode ?? string.Empty).Replace("'", "''") + StringTable.ReadString(375) : "";

                lcSettlementquery = "";
                // No settlement filter is added when the entire exchange or book type is chosen,
                // or for angle 11, ±6, 9, 5009 or ±206. Otherwise, 0/0 gives no filter, 120/120
                // gives a single-value clause on 120, and 120/125 gives a start bound of 120 and
                // an end bound of 125.
                if (tnEntireexchange == 0 && tnEntirebooktype == 0 && tnAngleselection != 11)
                {
                    if (Math.Abs(tnAngleselection) != 6 && tnAngleselection != 9 && tnAngleselection != 5009)
                    {
                        if (Math.Abs(tnAngleselection) != 206)
                        {
                            if (tnStartsettlement == 0 && tnEndSettlement == 0)
                            {
                                lcSettlementquery = "";
                            }
                            else if (tnStartsettlement == tnEndSettlement)
                            {
                                lcSettlementquery = StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(365273) + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                            }
                            else
                            {
                                lcSettlementquery = StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(365290) + tnStartsettlement.ToString() + StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(365309) + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                            }
                        }
                    }
                }

                lcDatequery = "";
                if ((object)Conversions.ToString(tdStartdate) != null)
                {
                    if ((object)Conversions.ToString(tdEnddate) != null)
                    {
                        // Equality compares the full DateTime, time of day included. Equal values
                        // give a single-date clause, and differing values give a start/end range.
                        // Both forms use the stored format string from entry 435.
                        if (tdStartdate == tdEnddate)
                        {
                            lcDatequery = StringTable.ReadString(5646) + lcFormula + StringTable.ReadString(365355) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                        }
                        else
                        {
                            lcDatequery = StringTable.ReadString(5646) + lcFormula + StringTable.ReadString(365427) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365468) + lcFormula + StringTable.ReadString(365509) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                        }
                    }
                }

                // The firm filter is applied unless tnIgnorefirmnumber is nonzero. Its quotes are
                // escaped in the same way as the exchange code.
                lcFirmnumberquery = tnIgnorefirmnumber == 0 ? StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(365328) + (tcFirmnumber ?? string.Empty).Replace("'", "''") + StringTable.ReadString(375) : "";

                string lcBillmatchquery = "";
                // This clause is appended near the very end of the query, after the right-hand
                // fragment.
                string lcBillmatchtable = StringTable.ReadString(365262) + lcFormula + StringTable.ReadString(2137681) + lcFormula + StringTable.ReadString(2137730);

                // Math.Abs lets negative selections reuse the same fragments. For any other value,
                // lcInsttype, lcInsttypestring, Backend and lcTablename stay null, and C#
                // concatenation treats null as an empty string.
                switch (Math.Abs(tnAngleselection))
                {
                    case 7:
                    case 207:
                        {
                            lcInsttype = StringTable.ReadString(2137771);
                            lcInsttype += StringTable.ReadString(2137844);
                            lcInsttypestring = StringTable.ReadString(2137929);
                            Backend = StringTable.ReadString(2137992);
                            lcTablename = StringTable.ReadString(2138021);
                            break;
                        }

                    case 17:
                    case 217:
                        {
                            lcInsttype = StringTable.ReadString(2138171);
                            lcInsttypestring = StringTable.ReadString(2138296);
                            Backend = StringTable.ReadString(2138359);
                            lcTablename = StringTable.ReadString(2138388);
                            break;
                        }
                }

                // The initial value is always overwritten. Angles 7/207 get one fragment, and
                // every other value, including 17/217, gets the other.
                lcAngle = StringTable.ReadString(5646);
                if (Math.Abs(tnAngleselection) == 7 | Math.Abs(tnAngleselection) == 207)
                {
                    lcAngle = StringTable.ReadString(2138538);
                }
                else
                {
                    lcAngle = StringTable.ReadString(2138623);
                }

                // Fragments are joined with no separators beyond those in the stored strings, so
                // their order matters. The select list with angle and instrument columns comes
                // first, then the Backend source, then the filters in the order date, exchange,
                // book type, settlement and firm.
                lcQuery = lcQuery + StringTable.ReadString(403064) + lcAngle + StringTable.ReadString(5646) + lcInsttype;
                lcQuery = lcQuery + StringTable.ReadString(2055033) + lcHeadernew + StringTable.ReadString(2138664);
                lcQuery += StringTable.ReadString(2138677);
                lcQuery = lcQuery + StringTable.ReadString(2055298) + lcHeadernew + StringTable.ReadString(2138664);
                lcQuery += StringTable.ReadString(2138833);
                lcQuery = lcQuery + StringTable.ReadString(2055527) + lcHeadernew + StringTable.ReadString(2138989);
                lcQuery += StringTable.ReadString(2139052);
                lcQuery = lcQuery + StringTable.ReadString(2055527) + lcHeadernew + StringTable.ReadString(2139149);
                lcQuery += StringTable.ReadString(2139212);
                lcQuery += StringTable.ReadString(2139329);
                lcQuery = lcQuery + StringTable.ReadString(2139487) + lcHeadernew + StringTable.ReadString(2139596);
                lcQuery = lcQuery + StringTable.ReadString(2139699) + lcHeadernew + StringTable.ReadString(2139845);
                lcQuery += StringTable.ReadString(2139948);
                lcQuery += StringTable.ReadString(2140126);
                lcQuery += StringTable.ReadString(2140280);
                lcQuery = lcQuery + StringTable.ReadString(2140420) + Backend + StringTable.ReadString(5646);
                lcQuery = lcQuery + StringTable.ReadString(763968) + lcDatequery + lcEntireexchangequery;
                lcQuery = lcQuery + lcEntirebooktypequery + lcSettlementquery + lcFirmnumberquery;
                // tcMainstring and tcSubstring are inserted exactly as given, with no quote
                // escaping, so they must already be valid SQL at this position. The table name
                // follows them.
                lcQuery = lcQuery + tcMainstring + tcSubstring + lcBillmatchquery + lcTablename + StringTable.ReadString(2140523);
                lcQuery = lcQuery + StringTable.ReadString(2140536) + stringleft + StringTable.ReadString(2140758);
                // lcInsttypestring, chosen by the angle switch, closes the query.
                lcQuery = lcQuery + StringTable.ReadString(2140773) + Stringright + StringTable.ReadString(2140810) + lcBillmatchtable + StringTable.ReadString(1940705) + lcInsttypestring;

                // The adapter is stored on loLdcommon and uses its gcConn connection.
                // DataAdapter.Fill opens and closes the connection itself if it is closed.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dtReportnew);
                // firstTable is replaced only after a successful fill. If the query fails, it
                // keeps its previous value.
                firstTable = dtReportnew;
                
                // On success this same field carries a status message ending in the row count, for
                // example a count of 0 when no rows match.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + dtReportnew.Rows.Count.ToString();    
            }
            catch (Exception ex)
            {
                string lcTrace = null;
                // lcTrace is set only when the stored pattern matches the stack trace at a
                // position past its start. It takes the text beginning six characters after the
                // first occurrence of another stored marker. Otherwise lcTrace stays null and adds
                // nothing to the message.
                if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        lcTrace = Conversions.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                }
               
                // The message combines the exception text, the current method name and the trimmed
                // trace.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcTrace;

                // The logged query is the text built before the failure. It is empty if the
                // exception occurred before assembly began.
                loLdcommon.WriteToErrorLog(StringTable.ReadString(2140861), ex.StackTrace, loLdcommon.gcErrormessage, tcFirmnumber, StringTable.ReadString(5646), lcQuery);
            }
        }
    }
}
