/*
 * Builds an Oracle position query from caller flags, settlement and date ranges and filter text,
 * fills a table with it, then walks each row to add descriptions, ratios, rates and a computed
 * result column before returning the rows sorted. The SQL is assembled from StringTable fragments
 * in a fixed order. Each filter is built twice: once with the main prefix for the outer query, and
 * once with the move prefix for an optional left-join part. Closing rates come from
 * loLdcommon.Closingmarketrate and are looked up by Rows.Find; two more queried tables are handed
 * to getdescription. Errors travel through loLdcommon.gcErrormessage, where null or text starting
 * with "No" counts as no error, and the connection held by loLdcommon is disposed when the method
 * ends.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using Resources;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {

        /// <summary>
        /// Returns the filled, sorted table, or null on any failure, with the reason left in
        /// loLdcommon.gcErrormessage. Only the magnitude of tnAngleselection matters: 1, 11 and 32
        /// each select a query shape and parts of the row arithmetic. The connection, firm number
        /// and financial year are read from loLdcommon. The connection must be open on entry. It is
        /// disposed and set to null in the finally block, so every call needs a fresh connection.
        /// </summary>
        public DataTable globalnetoutstandingposition(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, Int32 tnStartsettlement, Int32 tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, DataTable tcDbfalias, string tcMainstring, string tcSubstring, int tnIgnoreexchange, string tchavingfilter, string tcTransactiontype, bool tlIgnorebroughtforward, string tcClientmasterfilter, int tnIgnoreExtra, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                // The method never opens the connection itself; a caller must hand over an open
                // one, otherwise it stops here with a message and null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Can not open connection !";
                    return null;
                }

                // On a 64-bit OS a 32-bit process is refused before any query runs; the connection
                // is closed first so this early return does not leave it open.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!(Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = "Application must run as x64 app, when running on a 64-bit OS. Use Project Properties/Build or change the executables properties to do this";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // llChkspcorpin is fixed to true, so the sort expressions below are assigned
                // whenever their branch is entered, and the other terms of the condition in the
                // else branch cannot change the outcome.
                bool llChkspcorpin = true;

                string lcstring = String.Empty;

                string lcPrefix = null;
                string lcMoveprefix = null;
                string filtervch = null;
                string movefiltervch = null;
                string lcInnerquery = null;
                string leftjoinfilter = null;
                string lcConditionfilter = null;
                string lcToken1 = null;
                string lcToken2 = null;
                string lcJointable = null;
                string lcAliasfilter = null;

                // loDt9 receives the main query rows and becomes the result, loDt10 holds closing
                // rates, and loDt11 and loDt12 are the description lookup tables. Each early
                // return disposes the ones filled so far.
                DataTable loDt9 = new DataTable();
                DataTable loDt10 = new DataTable();
                DataTable loDt11 = null;
                DataTable loDt12 = null;
                string lcSortexpression;
                string lcJoinsortexpression;

                #region cExpression declaration

                // lcstring starts empty here; selection 32 appends to it rather than resetting it,
                // so this reset is what keeps its query clean.
                lcstring = string.Empty;
                lcSortexpression = "";
                lcJoinsortexpression = "";
                // Selection 32 gets the four-part sort expression and leaves lcJoinsortexpression
                // empty. Every other selection gets the three-part expression plus a join sort
                // expression read from StringTable, so -32 and 32 behave alike.
                if (Math.Abs(tnAngleselection) == 32)
                {
                    lcPrefix = StringTable.ReadString(2037903);
                    lcMoveprefix = StringTable.ReadString(2052794);
                    if (llChkspcorpin)
                    {
                        lcSortexpression = "party_sundry_corpin ,compositeprimaryind ,productsublink ,product_period ";
                    }
                }
                else
                {
                    lcPrefix = StringTable.ReadString(365163);
                    lcMoveprefix = StringTable.ReadString(2052794);
                    if (llChkspcorpin || tnEntireexchange == 1 && tnEntirebooktype == 1 && tcMainstring == string.Empty && tcSubstring == string.Empty)
                    {
                        lcSortexpression = "party_sundry_corpin ,productsublink ,product_period ";
                        lcJoinsortexpression = StringTable.ReadString(2052959);
                    }
                }

                // lcAlias and lcSource are spliced into the query text for selections 1 and 11;
                // lcAlias also goes into the alias filter for selection 32.
                string lcAlias = StringTable.ReadString(676332);
                string lcSource = StringTable.ReadString(365215);

                // Exchange filters apply only when tnEntireexchange is 0; book-type filters also
                // need tnEntirebooktype to be 0. Single quotes are doubled, so a code O'X becomes
                // O''X inside the literal, and a null code becomes an empty literal. The move
                // versions differ only in using lcMoveprefix.
                string exchangefilter = (tnEntireexchange == 0) ? " AND " + lcPrefix + "exchange.exchangecode = '" + (tcExchangecode ?? "").Replace("'", "''") + "'" : "";
                string moveexchangefilter = (tnEntireexchange == 0) ? " AND " + lcMoveprefix + "exchange.exchangecode = '" + (tcExchangecode ?? "").Replace("'", "''") + "'" : "";
                string booktypefilter = (tnEntireexchange == 0 && tnEntirebooktype == 0) ? " AND " + lcPrefix + "booktype.booktypecode = '" + (tcBooktypecode ?? "").Replace("'", "''") + "'" : "";
                string movebooktypefilter = (tnEntireexchange == 0 && tnEntirebooktype == 0) ? " AND " + lcMoveprefix + "booktype.booktypecode = '" + (tcBooktypecode ?? "").Replace("'", "''") + "'" : "";

                string settlementfilter = "";
                string movesettlementfilter = "";
                // The settlement filter needs a specific exchange and both bounds nonzero; a 0 at
                // either end drops it. Equal bounds give an equality test (5 and 5 give "= 5"),
                // otherwise an inclusive range (3 and 7 give ">= 3" and "<= 7").
                if (tnEntireexchange == 0 && tnStartsettlement != 0 && tnEndSettlement != 0)
                {
                    if (tnStartsettlement == tnEndSettlement)
                    {
                        settlementfilter = " AND " + lcPrefix + "genmcxnin = " + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                        movesettlementfilter = " AND " + lcMoveprefix + "genmcxnin = " + tnStartsettlement.ToString() + StringTable.ReadString(5646);
                    }
                    else
                    {
                        settlementfilter = " AND " + lcPrefix + "genmcxnin >= " + tnStartsettlement.ToString() + " AND " + lcPrefix + "genmcxnin <= " + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                        movesettlementfilter = " AND " + lcMoveprefix + "genmcxnin >= " + tnStartsettlement.ToString() + " AND " + lcMoveprefix + "genmcxnin <= " + tnEndSettlement.ToString() + StringTable.ReadString(5646);
                    }
                }

                // The firm number from loLdcommon is inserted as bare text without quotes. A
                // nonzero tnIgnorefirmnumber leaves both firm filters empty.
                string firmnumberfilter = (tnIgnorefirmnumber == 0) ? " AND " + lcPrefix + "firmnumber = " + loLdcommon.gcFirmnumber + "" : "";
                string movefirmnumberfilter = (tnIgnorefirmnumber == 0) ? " AND " + lcMoveprefix + "firmnumber = " + loLdcommon.gcFirmnumber + "" : "";

                string datefilter = "";
                string movedatefilter = "";

                // Equal DateTime values produce a single-day equality test, anything else an
                // inclusive range. Dates are written as dd-MMM-yyyy and read back by Oracle's
                // to_date with the same pattern, so any time of day is dropped from the SQL.
                if (tdStartdate == tdEnddate)
                {
                    datefilter = " AND " + lcPrefix + "tradedate = to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-MMM-yyyy')";
                    movedatefilter = " AND " + lcMoveprefix + "tradedate = to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-MMM-yyyy')";
                }
                else
                {
                    datefilter = " AND " + lcPrefix + "tradedate >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-MMM-yyyy') AND " + lcPrefix + "tradedate <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-MMM-yyyy')";
                    movedatefilter = " AND " + lcMoveprefix + "tradedate >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-MMM-yyyy') AND " + lcMoveprefix + "tradedate <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-MMM-yyyy')";
                }

                string positionfilter = "";
                string bfvch = "";
                string movebfvch = "";

                // cTable joins lcPrefix with a table-name fragment and is repeated many times in
                // both query shapes; the six join keys feed only the selection 1 filter.
                string cTable = lcPrefix + StringTable.ReadString(2038125);
                string cJoinkey1 = StringTable.ReadString(365550);
                string cJoinkey2 = StringTable.ReadString(365555);
                string cJoinkey3 = StringTable.ReadString(365560);
                string cJoinkey4 = StringTable.ReadString(365565);
                string cJoinkey5 = StringTable.ReadString(365570);
                string cJoinkey6 = StringTable.ReadString(365575);

                Int32 lnAngleselection = Math.Abs(tnAngleselection);
                // Only 1, 11 and 32 have cases; each writes its complete query into lcstring, and
                // the later row loop branches on the same selection values.
                switch (lnAngleselection)
                {
                    case 1:
                    case 11:
                        // Only selection 1 builds filtervch and movefiltervch, each from two
                        // groups of three join keys. For 11 they stay null, and C# concatenation
                        // treats null as empty, so that filter simply drops out of both query
                        // parts.
                        if (Math.Abs(tnAngleselection) == 1)
                        {
                            filtervch = StringTable.ReadString(365580) + cJoinkey1 + StringTable.ReadString(365621) + cJoinkey2 + StringTable.ReadString(365621) + cJoinkey3 + StringTable.ReadString(375);
                            filtervch = filtervch + StringTable.ReadString(365580) + cJoinkey4 + StringTable.ReadString(365621) + cJoinkey5 + StringTable.ReadString(365621) + cJoinkey6 + StringTable.ReadString(375);
                            movefiltervch = StringTable.ReadString(2053012) + cJoinkey1 + StringTable.ReadString(2053065) + cJoinkey2 + StringTable.ReadString(2053065) + cJoinkey3 + StringTable.ReadString(375);
                            movefiltervch = movefiltervch + StringTable.ReadString(2053012) + cJoinkey4 + StringTable.ReadString(2053065) + cJoinkey5 + StringTable.ReadString(2053065) + cJoinkey6 + StringTable.ReadString(375);
                        }

                        leftjoinfilter = "";
                        // With tnIgnoreExtra 0, a left-join part is built from
                        // lcJoinsortexpression, the move-prefixed filters, the caller's main and
                        // sub strings and the move date filter; any other value leaves
                        // leftjoinfilter empty, so the query ends after the main part. The
                        // fragments form valid SQL only when joined in exactly this sequence.
                        if (tnIgnoreExtra == 0)
                        {
                            leftjoinfilter = StringTable.ReadString(548098);
                            leftjoinfilter = leftjoinfilter + StringTable.ReadString(403064) + lcJoinsortexpression + StringTable.ReadString(5646);
                            leftjoinfilter += StringTable.ReadString(801300);
                            leftjoinfilter += StringTable.ReadString(2053120);
                            leftjoinfilter += StringTable.ReadString(2053207);
                            leftjoinfilter += StringTable.ReadString(2053278);
                            leftjoinfilter += StringTable.ReadString(2053373);
                            leftjoinfilter += StringTable.ReadString(2053519);
                            leftjoinfilter += StringTable.ReadString(2053566);
                            leftjoinfilter += StringTable.ReadString(2053617);
                            leftjoinfilter += StringTable.ReadString(2053708);
                            leftjoinfilter += StringTable.ReadString(2053850);
                            leftjoinfilter += StringTable.ReadString(2053903);
                            leftjoinfilter += StringTable.ReadString(2053956);
                            leftjoinfilter += StringTable.ReadString(2054009);
                            leftjoinfilter += StringTable.ReadString(2054056);
                            leftjoinfilter += StringTable.ReadString(2054111);
                            leftjoinfilter += StringTable.ReadString(2054255);
                            leftjoinfilter += StringTable.ReadString(2054314);
                            leftjoinfilter += StringTable.ReadString(2054393);
                            leftjoinfilter = leftjoinfilter + StringTable.ReadString(2054474) + moveexchangefilter;
                            leftjoinfilter = leftjoinfilter + movebooktypefilter + movesettlementfilter + movefirmnumberfilter + movebfvch + movefiltervch;
                            // tcMainstring and tcSubstring are inserted verbatim here and again in
                            // the main part, so they must already be SQL condition text that fits
                            // after the preceding AND filters.
                            leftjoinfilter = leftjoinfilter + tcMainstring + tcSubstring + movedatefilter + StringTable.ReadString(5646);
                            leftjoinfilter += StringTable.ReadString(2054547);
                            leftjoinfilter += StringTable.ReadString(395744);
                            leftjoinfilter += StringTable.ReadString(802795);
                            leftjoinfilter += StringTable.ReadString(2054626);
                        }

                        // The main query for 1 and 11 opens with the sort expression, repeats
                        // lcAlias and cTable across several fragments, reads from lcSource, then
                        // appends filtervch, the prefixed filters, the caller strings and the date
                        // filter, and finally leftjoinfilter.
                        lcstring = string.Empty;
                        lcstring = lcstring + StringTable.ReadString(403064) + lcSortexpression + StringTable.ReadString(5646);
                        lcstring += StringTable.ReadString(2054681);
                        lcstring += StringTable.ReadString(2054760);
                        lcstring += StringTable.ReadString(739173);
                        lcstring = lcstring + StringTable.ReadString(2054835) + lcAlias + StringTable.ReadString(2054956);
                        lcstring = lcstring + StringTable.ReadString(2055033) + lcAlias + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2055149) + cTable + StringTable.ReadString(2055152) + cTable + StringTable.ReadString(2055253);
                        lcstring = lcstring + StringTable.ReadString(2055298) + lcAlias + StringTable.ReadString(2055405);
                        lcstring = lcstring + StringTable.ReadString(2055298) + lcAlias + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2055149) + cTable + StringTable.ReadString(2055152) + cTable + StringTable.ReadString(2055482);
                        lcstring = lcstring + StringTable.ReadString(2055527) + lcAlias + StringTable.ReadString(2055584);
                        lcstring = lcstring + StringTable.ReadString(2055033) + lcAlias + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2055149) + cTable + StringTable.ReadString(2055152) + cTable + StringTable.ReadString(2055746);
                        lcstring = lcstring + StringTable.ReadString(2055755) + lcAlias + StringTable.ReadString(2055804) + cTable + StringTable.ReadString(2055811);
                        lcstring = lcstring + StringTable.ReadString(2055890) + cTable + StringTable.ReadString(2055921);
                        lcstring = lcstring + StringTable.ReadString(2056105) + lcSource + StringTable.ReadString(375);
                        lcstring = lcstring + StringTable.ReadString(2056293) + filtervch + exchangefilter;
                        lcstring = lcstring + booktypefilter + settlementfilter + firmnumberfilter + bfvch;
                        lcstring = lcstring + tcMainstring + tcSubstring + datefilter + StringTable.ReadString(2056354);
                        lcstring += StringTable.ReadString(2056407);
                        lcstring = lcstring + StringTable.ReadString(2056561) + leftjoinfilter;
                        break;

                    case 32:
                        // lcInnerquery first holds the fragment used inside the left-join part. It
                        // is overwritten below for the main query, so the join text must be built
                        // before that reassignment or it would pick up the wrong fragment.
                        lcInnerquery = "";
                        lcInnerquery = StringTable.ReadString(2056674);
                        lcAliasfilter = StringTable.ReadString(2056733) + lcAlias + StringTable.ReadString(2056788) + lcAlias + StringTable.ReadString(2056841);
                        // The condition filter, alias filter, both tokens and lcJointable are set
                        // only for selection 32 and are used only in its query text.
                        lcConditionfilter = StringTable.ReadString(2056900);
                        lcToken1 = StringTable.ReadString(1916354);
                        lcToken2 = StringTable.ReadString(1916359);
                        lcJointable = StringTable.ReadString(2056953);

                        leftjoinfilter = "";
                        // Same rule as for 1 and 11: tnIgnoreExtra 0 adds the join part, here
                        // built from lcJointable, the first lcInnerquery value and the move
                        // filters, with no movefiltervch.
                        if (tnIgnoreExtra == 0)
                        {
                            leftjoinfilter = StringTable.ReadString(2057004);
                            leftjoinfilter = leftjoinfilter + StringTable.ReadString(403064) + lcJoinsortexpression + StringTable.ReadString(2057029);
                            leftjoinfilter = leftjoinfilter + StringTable.ReadString(2057106) + lcInnerquery;
                            leftjoinfilter += StringTable.ReadString(2057250);
                            leftjoinfilter += StringTable.ReadString(2057353);
                            leftjoinfilter += StringTable.ReadString(2057565);
                            leftjoinfilter += StringTable.ReadString(2057773);
                            leftjoinfilter += StringTable.ReadString(2057945);
                            leftjoinfilter = leftjoinfilter + StringTable.ReadString(2058147) + lcJointable + StringTable.ReadString(2058218) + moveexchangefilter;
                            leftjoinfilter = leftjoinfilter + movebooktypefilter + movesettlementfilter + movefirmnumberfilter + movebfvch;
                            leftjoinfilter = leftjoinfilter + tcMainstring + tcSubstring + movedatefilter + StringTable.ReadString(2058335);
                        }

                        // From here the main query alternates lcToken1 and lcToken2 with cTable
                        // fragments. The order of these appends defines the SQL, so inserting or
                        // moving a fragment changes the statement.
                        lcInnerquery = StringTable.ReadString(2058503);
                        lcstring = lcstring + StringTable.ReadString(403064) + lcSortexpression + StringTable.ReadString(2058570);
                        lcstring += StringTable.ReadString(2058641);
                        lcstring = lcstring + StringTable.ReadString(5646) + lcInnerquery + StringTable.ReadString(2058849);
                        lcstring = lcstring + StringTable.ReadString(2058993) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2059108) + lcToken2 + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2059264) + lcToken2 + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2059460) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2059618);
                        lcstring = lcstring + StringTable.ReadString(2058993) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2059766);
                        lcstring = lcstring + StringTable.ReadString(2059960) + cTable + StringTable.ReadString(2060106);
                        lcstring += StringTable.ReadString(2060155);
                        lcstring = lcstring + StringTable.ReadString(2060325) + lcToken2 + StringTable.ReadString(2060378);
                        lcstring += StringTable.ReadString(2060455);
                        lcstring = lcstring + StringTable.ReadString(2060691) + cTable + StringTable.ReadString(2060728);
                        lcstring += StringTable.ReadString(2060944);
                        lcstring = lcstring + StringTable.ReadString(2061136) + cTable + StringTable.ReadString(2061171);
                        lcstring = lcstring + StringTable.ReadString(2060325) + lcToken2 + StringTable.ReadString(2061303);
                        lcstring += StringTable.ReadString(2061376);
                        lcstring = lcstring + StringTable.ReadString(2061612) + cTable + StringTable.ReadString(2061689);
                        lcstring = lcstring + StringTable.ReadString(2060325) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2061869);
                        lcstring = lcstring + StringTable.ReadString(2062061) + cTable + StringTable.ReadString(2062247);
                        lcstring += StringTable.ReadString(2062256);
                        lcstring = lcstring + StringTable.ReadString(2062472) + lcToken2 + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2059108) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2059264) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring = lcstring + StringTable.ReadString(2059460) + lcToken2 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2062587);
                        lcstring = lcstring + StringTable.ReadString(2062472) + lcToken2 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2059766);
                        lcstring = lcstring + StringTable.ReadString(2062061) + cTable + StringTable.ReadString(2062247);
                        lcstring += StringTable.ReadString(2062735);
                        lcstring = lcstring + StringTable.ReadString(2060325) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2062905);
                        lcstring = lcstring + StringTable.ReadString(2059960) + cTable + StringTable.ReadString(2060106);
                        lcstring += StringTable.ReadString(2063101);
                        lcstring += StringTable.ReadString(2060944);
                        lcstring = lcstring + StringTable.ReadString(2061136) + cTable + StringTable.ReadString(2063271);
                        lcstring = lcstring + StringTable.ReadString(2060325) + lcToken1 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2063403);
                        lcstring = lcstring + StringTable.ReadString(2062061) + cTable + StringTable.ReadString(2063595);
                        lcstring += StringTable.ReadString(2063606);
                        lcstring = lcstring + StringTable.ReadString(2060325) + lcToken2 + StringTable.ReadString(2055140);
                        lcstring += StringTable.ReadString(2061869);
                        lcstring = lcstring + StringTable.ReadString(2059960) + cTable + StringTable.ReadString(2063780);
                        lcstring += StringTable.ReadString(2063831);
                        lcstring += StringTable.ReadString(2064047);
                        lcstring += StringTable.ReadString(2064191);
                        // After the column and subquery text come the condition and alias filters,
                        // then the same prefixed filters, caller strings and date filter as in the
                        // other shape.
                        lcstring = lcstring + StringTable.ReadString(2064335) + lcConditionfilter + lcAliasfilter + positionfilter;
                        lcstring = lcstring + exchangefilter + booktypefilter + settlementfilter + firmnumberfilter + bfvch;
                        lcstring = lcstring + tcMainstring + tcSubstring + datefilter + StringTable.ReadString(5646);
                        lcstring += StringTable.ReadString(2064559);
                        lcstring += StringTable.ReadString(2064721);
                        // tchavingfilter is used only by selection 32 and sits verbatim between
                        // the main query and leftjoinfilter.
                        lcstring = lcstring + StringTable.ReadString(2064794) + tchavingfilter + leftjoinfilter;
                        break;
                }

                #endregion cExpression

                // The adapter is stored on loLdcommon and replaced by each later query; the
                // finally block disposes whichever one remains.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDt9);

                // Closing rates for 32 are fetched with (true, 2); other selections use (false,
                // 1). A primary key is set in each branch because the row loop finds rates with
                // Rows.Find, whose value array must follow the key's column order.
                if (Math.Abs(tnAngleselection) == 32)
                {
                    loDt10 = loLdcommon.Closingmarketrate(tnDatasessionid, true, 2);

                    // A non-null message not starting with "No" counts as failure. The connection
                    // is closed, both tables are disposed, and null is returned with the message
                    // from Closingmarketrate left in place.
                    if (!(loLdcommon.gcErrormessage == null))
                    {
                        if (!(loLdcommon.gcErrormessage.Substring(0, 2) == "No"))
                        {
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loDt9?.Dispose();
                            loDt9 = null;
                            loDt10?.Dispose();
                            loDt10 = null;
                            return null;
                        }
                    }

                    // The four-column key here matches the four values built per row in the loop:
                    // the key column, 2052195, 2052220 and a 0 or 1 index.
                    loDt10.PrimaryKey = new DataColumn[] { loDt10.Columns[StringTable.ReadString(735649)], loDt10.Columns[StringTable.ReadString(2052195)], loDt10.Columns[StringTable.ReadString(2052220)], loDt10.Columns[StringTable.ReadString(2052243)] };
                }
                else
                {
                    loDt10 = loLdcommon.Closingmarketrate(tnDatasessionid, false, 1);
                    if (!(loLdcommon.gcErrormessage == null))
                    {
                        if (!(loLdcommon.gcErrormessage.Substring(0, 2) == "No"))
                        {
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loDt9?.Dispose();
                            loDt9 = null;
                            loDt10?.Dispose();
                            loDt10 = null;
                            return null;
                        }
                    }

                    // Other selections key closing rates on INDEXOFARRAY alone, matched against
                    // the row's key column.
                    loDt10.PrimaryKey = new DataColumn[] { loDt10.Columns["INDEXOFARRAY"] };
                }

                // loDt11 is filled by a query filtered on the firm number and financial year from
                // loLdcommon. No rows is fatal and sets a StringTable message before cleanup.
                loDt11 = new DataTable();
                lcstring = string.Empty;

                lcstring += StringTable.ReadString(2065073);
                lcstring += StringTable.ReadString(2065188);
                lcstring += StringTable.ReadString(2065328);
                lcstring += StringTable.ReadString(2065447);
                lcstring += StringTable.ReadString(2065566);
                lcstring += StringTable.ReadString(2065720);
                lcstring = lcstring + StringTable.ReadString(2065819) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcstring = lcstring + StringTable.ReadString(2065912) + loLdcommon.gcFinancialyear + StringTable.ReadString(375);
                lcstring += StringTable.ReadString(2065997);
                lcstring += StringTable.ReadString(274594);
                lcstring += StringTable.ReadString(2066038);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDt11);

                if (loDt11.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(2066123);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loDt11?.Dispose();
                    loDt11 = null;
                    loDt9?.Dispose();
                    loDt9 = null;
                    loDt10?.Dispose();
                    loDt10 = null;
                    return null;
                }

                // loDt12 comes from a fixed query with no caller values and must also return rows.
                // Its primary key is set before both tables are passed to getdescription.
                loDt12 = new DataTable();
                lcstring = string.Empty;

                lcstring += StringTable.ReadString(2066238);
                lcstring += StringTable.ReadString(2066380);
                lcstring += StringTable.ReadString(2066489);
                lcstring += StringTable.ReadString(2066580);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcstring, loLdcommon.gcConn);

                loLdcommon.moDataadapter.Fill(loDt12);

                if (loDt12.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(2066677);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loDt12?.Dispose();
                    loDt12 = null;
                    loDt11?.Dispose();
                    loDt11 = null;
                    loDt9?.Dispose();
                    loDt9 = null;
                    loDt10?.Dispose();
                    loDt10 = null;
                    return null;
                }

                loDt12.PrimaryKey = new DataColumn[] { loDt12.Columns[StringTable.ReadString(1798320)] };

                string lcDescription = null;
                DataRow loClosingrow = null;
                int lnRecno = 0;
                lnRecno = 0;

                while (lnRecno <= loDt9.Rows.Count - 1)
                {
                    // A blank or whitespace description is filled by getdescription, looked up by
                    // the key column. A failing lookup returns null at once; the finally block
                    // still releases the adapter and connection.
                    if (string.IsNullOrEmpty(loDt9.Rows[lnRecno][StringTable.ReadString(2066819)].ToString().Trim()))
                    {
                        lcDescription = loLdcommon.getdescription(Convert.ToString(loDt9.Rows[lnRecno][StringTable.ReadString(735649)]), loDt11, loDt12);

                        if (!(loLdcommon.gcErrormessage == null))
                        {
                            if (!(loLdcommon.gcErrormessage.Substring(0, 2) == "No"))
                            {
                                return null;
                            }
                        }

                        // An empty lookup result leaves the description blank and writes
                        // Unknown(key) into a separate column instead; key 4711 gives
                        // "Unknown(4711)".
                        if (!(string.IsNullOrEmpty(lcDescription)))
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2066819)] = lcDescription;
                        }
                        else
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(735670)] = "Unknown(" + loDt9.Rows[lnRecno][StringTable.ReadString(735649)]?.ToString() + ")";
                        }
                    }

                    // Selection 32 replaces a null in this date column with today's date.
                    if (Math.Abs(tnAngleselection) == 32)
                    {
                        loDt9.Rows[lnRecno][StringTable.ReadString(2066846)] = Information.IsDBNull(loDt9.Rows[lnRecno][StringTable.ReadString(2066846)]) ? (object)DateTime.Today : loDt9.Rows[lnRecno][StringTable.ReadString(2066846)];
                    }

                    // For 32, a zero in 2052344 causes both net columns to be derived as
                    // differences. With 421309 = 10 and 421328 = 4, column 2052310 becomes 6; with
                    // 2052264 = 1000 and 2052287 = 300, column 2052344 becomes 700.
                    if (Math.Abs(tnAngleselection) == 32)
                    {
                        if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) == 0)
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052310)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421309)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421328)]);
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052344)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052264)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052287)]);
                        }
                    }

                    // 421347 = 2052264 / 421309, computed only when both are positive, so no
                    // division by zero occurs; 1000 / 10 gives 100. Otherwise the query value
                    // stays.
                    if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052264)]) > 0)
                    {
                        if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421309)]) > 0)
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(421347)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052264)]) / Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421309)]);
                        }
                    }

                    // The other side in the same way: 421366 = 2052287 / 421328, so 300 / 4 gives
                    // 75.
                    if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052287)]) > 0)
                    {
                        if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421328)]) > 0)
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(421366)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052287)]) / Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421328)]);
                        }
                    }

                    // 2052325 = 2052344 / 2052310 when the divisor is nonzero; 700 / 6 gives about
                    // 116.67.
                    if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) != 0)
                    {
                        loDt9.Rows[lnRecno][StringTable.ReadString(2052325)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) / Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]);
                    }

                    // For 32 the fourth key value is 1 when 2052195 is nonzero and 0 otherwise,
                    // matching loDt10's four-column key. Other selections look up by the key
                    // column alone. A miss leaves loClosingrow null.
                    int lnIndex = 0;
                    if (Math.Abs(tnAngleselection) == 32)
                    {
                        if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]) != 0)
                        {
                            lnIndex = 1;
                        }
                        else
                        {
                            lnIndex = 0;
                        }
                        loClosingrow = loDt10.Rows.Find(new object[] { loDt9.Rows[lnRecno][StringTable.ReadString(735649)], loDt9.Rows[lnRecno][StringTable.ReadString(2052195)], loDt9.Rows[lnRecno][StringTable.ReadString(2052220)], lnIndex });
                    }
                    else
                    {
                        loClosingrow = loDt10.Rows.Find(new object[] { loDt9.Rows[lnRecno][StringTable.ReadString(735649)] });
                    }

                    // The rate 2052363 is filled only while 2052399 is still 0 from the query. A
                    // found closing row supplies it. Without one, a negative 2052310 prefers
                    // 421347 and falls back to 421366 when that is 0; zero or positive prefers
                    // 421366, then 421347. With 2052310 = 6, 75 is chosen over 100.
                    if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052399)]) == 0)
                    {
                        if (loClosingrow != null)
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052363)] = loClosingrow[StringTable.ReadString(735691)];
                        }
                        else
                        {
                            if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052399)]) == 0)
                            {
                                if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) < 0)
                                {
                                    loDt9.Rows[lnRecno][StringTable.ReadString(2052363)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421347)]) != 0 ? loDt9.Rows[lnRecno][StringTable.ReadString(421347)] : loDt9.Rows[lnRecno][StringTable.ReadString(421366)];
                                }
                                else
                                {
                                    loDt9.Rows[lnRecno][StringTable.ReadString(2052363)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(421366)]) != 0 ? loDt9.Rows[lnRecno][StringTable.ReadString(421366)] : loDt9.Rows[lnRecno][StringTable.ReadString(421347)];
                                }
                            }
                        }
                    }

                    // A positive rate gives 2052378 = rate × 2052310, e.g. 75 × 6 = 450; a zero or
                    // negative rate keeps the query value.
                    if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) > 0)
                    {
                        loDt9.Rows[lnRecno][StringTable.ReadString(2052378)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) * Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]);
                    }

                    // For every selection except 11, and for 11 when 2052195 is 0, the result
                    // 2052399 is 2052378 − 2052344 whenever 2052310 is nonzero (450 − 700 = −250),
                    // and −2052344 when it is 0 (−700).
                    if ((Math.Abs(tnAngleselection) != 11) || ((Math.Abs(tnAngleselection) == 11) && (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]) == 0)))
                    {
                        if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) < 0)
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052378)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]);
                        }
                        else if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) > 0)
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052378)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]);
                        }
                        else
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) * -1;
                        }
                    }
                    else if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) < 0)
                    {
                        // For 11 with nonzero 2052195 and negative 2052310, the formula depends on
                        // whether 2052220 equals the 2052416 or the 2052421 text, and on how the
                        // rate compares with 2052195. Example for this first case: 2052310 = −2,
                        // 2052195 = 50, rate 60, 2052378 = −120 and 2052344 = −120 give −(−100 −
                        // 120 + 120) = 100. If 2052220 matches neither text, 2052399 keeps its
                        // earlier value.
                        if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052416) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) > Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) * Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]) + Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052378)])) * -1;
                        }
                        else if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052416) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) <= Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            // Under the first text with a rate not above 2052195, the result is
                            // simply −2052344.
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) * -1;
                        }
                        else if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052421) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) < Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            // Under the second text with a rate below 2052195: −(2052378 −
                            // (2066869 × 2066884 − 2052344)); 2066869 is read only here.
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052378)]) - (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2066869)]) * Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2066884)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]))) * -1;
                        }
                        else if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052421) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) >= Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) * -1;
                        }
                    }
                    else if (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) > 0)
                    {
                        // Positive 2052310 under the first text with a rate above 2052195: 2052378
                        // − (2052310 × 2066884 + 2052344). With 2, 50, 100 and rate 60 (so 2052378
                        // = 120): 120 − 200 = −80.
                        if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052416) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) > Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052378)]) - (Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) * Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2066884)]) + Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]));
                        }
                        else if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052416) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) <= Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) * -1;
                        }
                        else if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052421) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) < Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            // Under the second text with a rate below 2052195: 2052310 × 2066884 −
                            // 2052344 − 2052378.
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052310)]) * Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2066884)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) - Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052378)]);
                        }
                        else if (loDt9.Rows[lnRecno][StringTable.ReadString(2052220)].ToString() == StringTable.ReadString(2052421) && Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052363)]) >= Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052195)]))
                        {
                            loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) * -1;
                        }
                    }
                    else
                    {
                        // Selection 11 with nonzero 2052195 and 2052310 of 0 gives −2052344, as in
                        // the general branch.
                        loDt9.Rows[lnRecno][StringTable.ReadString(2052399)] = Convert.ToDouble(loDt9.Rows[lnRecno][StringTable.ReadString(2052344)]) * -1;
                    }

                    lnRecno = lnRecno + 1;
                }

                // Both branches sort on the same three columns and differ only in the letter case
                // of the names. ToTable then builds a new table in that order, which becomes the
                // result.
                if (Math.Abs(tnAngleselection) == 1)
                {
                    loDt9.DefaultView.Sort = "Party_sundry_corpin,PRODUCTsublink,Product_period";
                }
                else
                {
                    loDt9.DefaultView.Sort = "Party_sundry_corpin,productsublink,Product_period";
                }

                loDt9 = loDt9.DefaultView.ToTable();
                // On success gcErrormessage holds "LDexecutesql:" plus the row count, e.g.
                // "LDexecutesql:12", replacing any earlier "No..." message.
                loLdcommon.gcErrormessage = "LDexecutesql:" + loDt9.Rows.Count.ToString();

                // Only the lookup tables are disposed here; loDt9 now refers to the sorted copy
                // that is returned.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loDt12?.Dispose();
                loDt12 = null;
                loDt11?.Dispose();
                loDt11 = null;
                loDt10?.Dispose();
                loDt10 = null;
                lcstring = null;

                return loDt9;
            }
            catch (Exception Ex)
            {
                Int32 ln_linenumber = 0;
                if (Regex.IsMatch(Ex.StackTrace, "[a-z]:\\\\[^:]+.cs"))
                {
                    if (Regex.Match(Ex.StackTrace, "[a-z]:\\\\[^:]+.cs").Index > 0)
                    {
                        Int32.TryParse(Regex.Match(Ex.StackTrace, "\\.cs:\\D*(\\d+)").Groups[1].Value, out ln_linenumber);
                    }
                }
                // The message joins the exception text, method name and parsed number. It is
                // written through WriteToErrorLog under "BLL", the connection is closed, and null
                // is returned.
                loLdcommon.gcErrormessage = "Error : " + Ex.Message + Environment.NewLine + "Method : " + MethodBase.GetCurrentMethod().Name + " At Line No - " + ln_linenumber.ToString();
                loLdcommon.WriteToErrorLog("BLL", Ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), "");
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // finally runs on every exit, early returns included, and disposes both the
                // adapter and the connection, setting them null on loLdcommon. A later call on the
                // same object needs a new connection assigned before the state check at the top
                // can run.
                if (!(loLdcommon.moDataadapter == null))
                {
                    loLdcommon.moDataadapter.Dispose();
                    loLdcommon.moDataadapter = null;
                }

                if (!(loLdcommon.gcConn == null))
                {
                    loLdcommon.gcConn.Dispose();
                    loLdcommon.gcConn = null;
                }

            }
        }
    }

}
