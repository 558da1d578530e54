/*
 * Works out the charges on one order and returns them as a single delimited string. Brokeragecalc
 * checks the shared connection and the quantity, builds a long Oracle query from StringTable
 * fragments with the client code, firm number, financial year and provider spliced in, and fills a
 * DataTable through the adapter kept on the ldclasslibrary object. Only the first returned row is
 * read; its rate columns feed the transaction charge, stamp duty, premium, lnSttTax and brokerage
 * figures, plus an 18 percent levy on three of them. The finally block disposes both adapter and
 * connection and nulls them on loLdcommon, so each call needs a freshly opened connection.
 * Failures return null with the reason in gcErrormessage.
 */
#region

using System;
using System.Data;
using static System.Environment;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Business;
using Resources;
using System.Text.RegularExpressions;
using System.Reflection;

#endregion

namespace Lorbevia
{
    /// <summary>
    /// Keeps no state of its own; everything shared between calls (connection, adapter, error text,
    /// firm number, financial year) lives on the ldclasslibrary instance passed to Brokeragecalc.
    /// </summary>
    public class Lorbeviadetails : BllDisposable
    {
        public Lorbeviadetails()
        {
        }

        /// <summary>
        /// Returns the charge string on success, the fixed text of entry 524958 when the query
        /// finds no rows, and null on any failure. tcSeries takes no part in the query or the
        /// arithmetic and is only echoed back in the result. tnOrdervalue is the total value of the
        /// order, not a per-unit price; the method derives the per-unit figure itself.
        /// </summary>
        public string Brokeragecalc(string tcUccCode, string tcExchange, string tcInstrument, double tnOrdervalue, double tnQuantity, string tcProducttype, string tcSeries, string tcBuysell, ldclasslibrary loLdcommon, int tnProvider)
        {
            // Starts as null so the error log gets no SQL text if a failure happens before
            // building begins; it is nulled again once the query has run.
            string lcSqlstatement = null;
            var loDatatable = default(DataTable); double lnOrdervalue, lnTransactionCharge, lnSebiFee, lnStampDuty, lnPremium, lnSttTax, lnBrokerage, lnNetamount, lnGrandTotal;
            string lcErrormessage;

            try
            {
                // Precondition: the caller must open loLdcommon.gcConn first. This method never
                // opens it, and after any call the connection has been disposed and set to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // On a 64-bit operating system a 32-bit process is refused with message 205; on a
                // 32-bit system the check is skipped.
                if (Is64BitOperatingSystem)
                    if (!Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }


                // Guards the per-unit division further down: zero quantity would divide by zero
                // and a negative one would flip every sign, so both are refused before any query
                // is built.
                if (tnQuantity <= 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(503489);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                loDatatable = new DataTable();

                // Sql statement

                lcSqlstatement = string.Empty;
                // The query text is built by appending fragments in a fixed order, so inserting or
                // moving a fragment shifts everything after it. The statement has three large
                // sections; the first two share the same pattern of firm, exchange, instrument,
                // product type and client code filters.
                lcSqlstatement += StringTable.ReadString(503568);
                lcSqlstatement += StringTable.ReadString(503623);
                lcSqlstatement += StringTable.ReadString(503696);
                lcSqlstatement += StringTable.ReadString(503793);
                lcSqlstatement += StringTable.ReadString(503937);
                lcSqlstatement += StringTable.ReadString(504036);
                lcSqlstatement += StringTable.ReadString(504135);
                lcSqlstatement += StringTable.ReadString(504232);
                lcSqlstatement += StringTable.ReadString(504291);
                lcSqlstatement += StringTable.ReadString(504400);
                lcSqlstatement += StringTable.ReadString(504534);
                // The provider number is written as plain integer text between two fragments; it
                // appears again later at the end of the second section.
                lcSqlstatement += StringTable.ReadString(504659) + tnProvider + StringTable.ReadString(5646);
                lcSqlstatement += StringTable.ReadString(504764);
                lcSqlstatement += StringTable.ReadString(504918);
                lcSqlstatement += StringTable.ReadString(505076);
                lcSqlstatement += StringTable.ReadString(505228);
                lcSqlstatement += StringTable.ReadString(505321);
                lcSqlstatement += StringTable.ReadString(505446);
                lcSqlstatement += StringTable.ReadString(505547);
                lcSqlstatement += StringTable.ReadString(505709);
                lcSqlstatement += StringTable.ReadString(505879);
                lcSqlstatement += StringTable.ReadString(1868916);
                lcSqlstatement += StringTable.ReadString(506083);
                lcSqlstatement += StringTable.ReadString(506172);
                lcSqlstatement += StringTable.ReadString(506302);
                lcSqlstatement += StringTable.ReadString(506415);
                lcSqlstatement += StringTable.ReadString(506536);
                lcSqlstatement += StringTable.ReadString(506653);
                lcSqlstatement += StringTable.ReadString(506791);
                lcSqlstatement += StringTable.ReadString(506921);
                lcSqlstatement += StringTable.ReadString(507046);
                lcSqlstatement += StringTable.ReadString(507135);
                lcSqlstatement += StringTable.ReadString(507258);
                lcSqlstatement += StringTable.ReadString(507373);
                // The firm number from loLdcommon is placed between two fragments here and again
                // at several later points, so every section is filtered by the same firm.
                lcSqlstatement += StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                // Only three exchange values add a clause; any other value, including an empty
                // one, adds nothing and leaves the query without an exchange filter. Trim lets
                // padded input still match.
                switch (tcExchange.Trim())
                {
                    case var lcExchange when lcExchange == StringTable.ReadString(507531):
                        lcSqlstatement += StringTable.ReadString(507552);
                        break;
                    case var lcExchange when lcExchange == StringTable.ReadString(507538):
                        lcSqlstatement += StringTable.ReadString(507621);
                        break;
                    case var lcExchange when lcExchange == StringTable.ReadString(507545):
                        lcSqlstatement += StringTable.ReadString(507690);
                        break;
                }

                // Two cases only: an exact match on entry 507759 adds two fragments, and anything
                // else adds one.
                if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstatement += StringTable.ReadString(507772);
                    lcSqlstatement += StringTable.ReadString(1869023);
                }
                else
                {
                    lcSqlstatement += StringTable.ReadString(507831);
                }
                // This clause is added when the product type differs from entry 507888; the
                // matching step in the second section adds the same fragment in the opposite case.
                if (tcProducttype.Trim() != StringTable.ReadString(507888))
                    lcSqlstatement += StringTable.ReadString(507905);


                // Doubles each single quote in the client code before splicing it in. A null code
                // adds nothing, because ?. yields null and string concatenation treats null as
                // empty.
                lcSqlstatement += StringTable.ReadString(507934) + tcUccCode?.Replace("'", "''") + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(507999);
                lcSqlstatement += StringTable.ReadString(508032);
                lcSqlstatement += StringTable.ReadString(508093);
                lcSqlstatement += StringTable.ReadString(508214);
                lcSqlstatement += StringTable.ReadString(508339);
                lcSqlstatement += StringTable.ReadString(508452);
                lcSqlstatement += StringTable.ReadString(508565);
                lcSqlstatement += StringTable.ReadString(508628);
                lcSqlstatement += StringTable.ReadString(508741);
                lcSqlstatement += StringTable.ReadString(1869082);
                lcSqlstatement += StringTable.ReadString(508970);
                lcSqlstatement += StringTable.ReadString(509079);
                lcSqlstatement += StringTable.ReadString(24290);
                lcSqlstatement += StringTable.ReadString(509170);
                lcSqlstatement += StringTable.ReadString(509261);
                lcSqlstatement += StringTable.ReadString(508741);
                lcSqlstatement += StringTable.ReadString(1869262);
                lcSqlstatement += StringTable.ReadString(509471);
                lcSqlstatement += StringTable.ReadString(368195);
                lcSqlstatement += StringTable.ReadString(172944);
                lcSqlstatement += StringTable.ReadString(509564);
                lcSqlstatement += StringTable.ReadString(508741);
                lcSqlstatement += StringTable.ReadString(1869262);
                lcSqlstatement += StringTable.ReadString(509645);
                lcSqlstatement += StringTable.ReadString(495295);
                lcSqlstatement += StringTable.ReadString(509734);
                lcSqlstatement += StringTable.ReadString(509799);
                lcSqlstatement += StringTable.ReadString(509874);
                lcSqlstatement += StringTable.ReadString(509939);
                // From here the first section pulls in the firm number once more and then repeats
                // the fragments 503623 to 503793 that also open the statement.
                lcSqlstatement += StringTable.ReadString(510014) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(510101);
                lcSqlstatement += StringTable.ReadString(510239);
                lcSqlstatement += StringTable.ReadString(510312);
                lcSqlstatement += StringTable.ReadString(510442);
                lcSqlstatement += StringTable.ReadString(510563);
                lcSqlstatement += StringTable.ReadString(510660);
                lcSqlstatement += StringTable.ReadString(510759);
                lcSqlstatement += StringTable.ReadString(510852);
                lcSqlstatement += StringTable.ReadString(510945);
                lcSqlstatement += StringTable.ReadString(511040);
                lcSqlstatement += StringTable.ReadString(503623);
                lcSqlstatement += StringTable.ReadString(503696);
                lcSqlstatement += StringTable.ReadString(503793);
                lcSqlstatement += StringTable.ReadString(511093);
                lcSqlstatement += StringTable.ReadString(511231);
                lcSqlstatement += StringTable.ReadString(511369);
                lcSqlstatement += StringTable.ReadString(511505);
                lcSqlstatement += StringTable.ReadString(511568);
                lcSqlstatement += StringTable.ReadString(511681);
                lcSqlstatement += StringTable.ReadString(511819);
                // The provider number is appended with no closing fragment directly after it; the
                // next fragment continues the text.
                lcSqlstatement += StringTable.ReadString(511949) + tnProvider;
                lcSqlstatement += StringTable.ReadString(512058);
                lcSqlstatement += StringTable.ReadString(512216);
                lcSqlstatement += StringTable.ReadString(512378);
                lcSqlstatement += StringTable.ReadString(512536);
                lcSqlstatement += StringTable.ReadString(512633);
                lcSqlstatement += StringTable.ReadString(512763);
                lcSqlstatement += StringTable.ReadString(512868);
                lcSqlstatement += StringTable.ReadString(513034);
                lcSqlstatement += StringTable.ReadString(513208);
                lcSqlstatement += StringTable.ReadString(1869389);
                lcSqlstatement += StringTable.ReadString(17605);
                lcSqlstatement += StringTable.ReadString(513412);
                lcSqlstatement += StringTable.ReadString(513546);
                lcSqlstatement += StringTable.ReadString(513663);
                lcSqlstatement += StringTable.ReadString(513795);
                lcSqlstatement += StringTable.ReadString(513916);
                lcSqlstatement += StringTable.ReadString(514058);
                lcSqlstatement += StringTable.ReadString(514192);
                lcSqlstatement += StringTable.ReadString(514309);
                lcSqlstatement += StringTable.ReadString(514402);
                lcSqlstatement += StringTable.ReadString(514529);
                lcSqlstatement += StringTable.ReadString(514648);
                lcSqlstatement += StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // Same exchange filter as in the first section, so both sections are limited to
                // the same exchange or neither is.
                switch (tcExchange.Trim())
                {
                    case var lcExchange when lcExchange == StringTable.ReadString(507531):
                        lcSqlstatement += StringTable.ReadString(507552);
                        break;
                    case var lcExchange when lcExchange == StringTable.ReadString(507538):
                        lcSqlstatement += StringTable.ReadString(507621);
                        break;
                    case var lcExchange when lcExchange == StringTable.ReadString(507545):
                        lcSqlstatement += StringTable.ReadString(507690);
                        break;
                }

                // Three-way choice: an exact match on entry 507759 first, then any occurrence of
                // entry 520677 anywhere in the untrimmed instrument text, then everything else.
                // The order matters, because an exact match that also contains 520677 takes the
                // first branch.
                if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstatement += StringTable.ReadString(514739);
                    lcSqlstatement += StringTable.ReadString(1869508);
                }
                else if (tcInstrument.IndexOf(StringTable.ReadString(520677)) >= 0)
                {
                    lcSqlstatement += StringTable.ReadString(1869567);
                }
                else
                {
                    lcSqlstatement += StringTable.ReadString(1869630);
                }
                // The inverse of the first section's product type test: here the fragment is added
                // only when the product type equals entry 507888.
                if (tcProducttype.Trim() == StringTable.ReadString(507888))
                    lcSqlstatement += StringTable.ReadString(507905);

                // Same quote doubling of the client code as in the first section.
                lcSqlstatement += StringTable.ReadString(507934) + tcUccCode?.Replace("'", "''") + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(514855);
                lcSqlstatement += StringTable.ReadString(514874);
                lcSqlstatement += StringTable.ReadString(514935);
                lcSqlstatement += StringTable.ReadString(515056);
                lcSqlstatement += StringTable.ReadString(515181);
                lcSqlstatement += StringTable.ReadString(515294);
                lcSqlstatement += StringTable.ReadString(515407);
                lcSqlstatement += StringTable.ReadString(515470);
                lcSqlstatement += StringTable.ReadString(508741);
                lcSqlstatement += StringTable.ReadString(1869695);
                lcSqlstatement += StringTable.ReadString(515771);
                lcSqlstatement += StringTable.ReadString(515880);
                lcSqlstatement += StringTable.ReadString(24290);
                lcSqlstatement += StringTable.ReadString(515973);
                lcSqlstatement += StringTable.ReadString(509261);
                lcSqlstatement += StringTable.ReadString(508741);
                lcSqlstatement += StringTable.ReadString(1869887);
                lcSqlstatement += StringTable.ReadString(516194);
                lcSqlstatement += StringTable.ReadString(368195);
                lcSqlstatement += StringTable.ReadString(172944);
                lcSqlstatement += StringTable.ReadString(509564);
                lcSqlstatement += StringTable.ReadString(508741);
                lcSqlstatement += StringTable.ReadString(1869887);
                lcSqlstatement += StringTable.ReadString(516289);
                lcSqlstatement += StringTable.ReadString(495295);
                lcSqlstatement += StringTable.ReadString(516380);
                lcSqlstatement += StringTable.ReadString(516441);
                lcSqlstatement += StringTable.ReadString(516518);
                lcSqlstatement += StringTable.ReadString(516639);
                lcSqlstatement += StringTable.ReadString(516704);
                // The firm number is spliced in again for this part of the second section.
                lcSqlstatement += StringTable.ReadString(516779) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(516866);
                lcSqlstatement += StringTable.ReadString(517004);
                lcSqlstatement += StringTable.ReadString(517079);
                lcSqlstatement += StringTable.ReadString(517211);
                lcSqlstatement += StringTable.ReadString(517334);
                lcSqlstatement += StringTable.ReadString(517431);
                lcSqlstatement += StringTable.ReadString(517530);
                lcSqlstatement += StringTable.ReadString(517623);
                lcSqlstatement += StringTable.ReadString(517716);
                lcSqlstatement += StringTable.ReadString(517809);
                lcSqlstatement += StringTable.ReadString(517922);
                lcSqlstatement += StringTable.ReadString(518068);
                lcSqlstatement += StringTable.ReadString(518179);
                lcSqlstatement += StringTable.ReadString(518270);
                lcSqlstatement += StringTable.ReadString(518373);
                lcSqlstatement += StringTable.ReadString(26845);
                lcSqlstatement += StringTable.ReadString(518472);
                lcSqlstatement += StringTable.ReadString(518608);
                lcSqlstatement += StringTable.ReadString(518659);
                lcSqlstatement += StringTable.ReadString(518704);
                lcSqlstatement += StringTable.ReadString(518882);
                lcSqlstatement += StringTable.ReadString(518955);
                lcSqlstatement += StringTable.ReadString(519072);
                lcSqlstatement += StringTable.ReadString(519189);
                lcSqlstatement += StringTable.ReadString(519282);
                lcSqlstatement += StringTable.ReadString(519395);
                lcSqlstatement += StringTable.ReadString(519508);
                lcSqlstatement += StringTable.ReadString(519601);
                // The third section again treats an exact match on entry 507759 apart from every
                // other instrument.
                if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstatement += StringTable.ReadString(519757);
                }
                else
                {
                    lcSqlstatement += StringTable.ReadString(519917);
                }

                // Four-way chain. Product type is checked first, so a match on entry 507888 wins
                // whatever the instrument is. Only if it fails do the exact instrument match and
                // the contains-520677 test decide between the other two pairs of fragments.
                if (tcProducttype.Trim() == StringTable.ReadString(507888))
                {
                    lcSqlstatement += StringTable.ReadString(520079);
                    lcSqlstatement += StringTable.ReadString(520245);
                }
                else if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstatement += StringTable.ReadString(520391);
                    lcSqlstatement += StringTable.ReadString(520539);
                }
                else if (tcInstrument.IndexOf(StringTable.ReadString(520677)) >= 0)
                {
                    lcSqlstatement += StringTable.ReadString(520684);
                    lcSqlstatement += StringTable.ReadString(520848);
                }
                else
                {
                    lcSqlstatement += StringTable.ReadString(520984);
                    lcSqlstatement += StringTable.ReadString(521140);
                }

                lcSqlstatement += StringTable.ReadString(521276);
                lcSqlstatement += StringTable.ReadString(521432);
                lcSqlstatement += StringTable.ReadString(521539);
                lcSqlstatement += StringTable.ReadString(521679);
                lcSqlstatement += StringTable.ReadString(521849);
                lcSqlstatement += StringTable.ReadString(522023);
                lcSqlstatement += StringTable.ReadString(522185);
                lcSqlstatement += StringTable.ReadString(522347);
                lcSqlstatement += StringTable.ReadString(506083);
                // The remaining fragments splice in the firm number four more times and the
                // financial year from loLdcommon once.
                lcSqlstatement += StringTable.ReadString(522501) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(522582);
                lcSqlstatement += StringTable.ReadString(522794);
                lcSqlstatement += StringTable.ReadString(522905);
                lcSqlstatement += StringTable.ReadString(355443) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(522986);
                lcSqlstatement += StringTable.ReadString(523208);
                lcSqlstatement += StringTable.ReadString(523305) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                lcSqlstatement += StringTable.ReadString(523392);
                lcSqlstatement += StringTable.ReadString(523628);
                lcSqlstatement += StringTable.ReadString(523764) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(523873);
                lcSqlstatement += StringTable.ReadString(524009) + loLdcommon.gcFinancialyear + StringTable.ReadString(375);
                lcSqlstatement += StringTable.ReadString(1870021);
                lcSqlstatement += StringTable.ReadString(524106);
                lcSqlstatement += StringTable.ReadString(524225);
                lcSqlstatement += StringTable.ReadString(524346);
                lcSqlstatement += StringTable.ReadString(15924);
                lcSqlstatement += StringTable.ReadString(524443);
                lcSqlstatement += StringTable.ReadString(524585);
                lcSqlstatement += StringTable.ReadString(14203);
                lcSqlstatement += StringTable.ReadString(524640);
                lcSqlstatement += StringTable.ReadString(524822);
                lcSqlstatement += StringTable.ReadString(524867);

                // The adapter is stored on loLdcommon rather than in a local, which lets the
                // finally block dispose it even when Fill throws.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);

                // No rows is not treated as an error: the table is disposed, the connection closed
                // and a fixed string returned, while gcErrormessage is left unchanged. Callers
                // must therefore tell this string apart from both null and a real result.
                if (loDatatable.Rows.Count == 0)
                {
                    loDatatable?.Dispose();
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return StringTable.ReadString(524958);
                }

                // The connection is closed as soon as the rows are loaded, and all arithmetic
                // below works on the in-memory table. Only row 0 is read, even when the query
                // returns more.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();


                // Calculation part and final getting string
                lcSqlstatement = null;

                // Per-unit value, for example 10000 over a quantity of 100 gives 100. It is used
                // only by the percentage form of the transaction charge.
                lnOrdervalue = tnOrdervalue / tnQuantity;

                lnTransactionCharge = 0;

                // Substring(0, 3) throws when the trimmed instrument is shorter than three
                // characters; that lands in the catch and the method returns null.
                if (tcInstrument.Trim().Substring(0, 3) == StringTable.ReadString(1870112))
                {
                    // For this instrument prefix, column 1870119 is taken as a fixed amount per
                    // unit and multiplied by quantity.
                    lnTransactionCharge = Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(1870119)]) * tnQuantity;
                }
                else
                {
                    // When column 524961 matches entry 524976, rate 524979 is a percentage of the
                    // per-unit value; otherwise it is a flat amount per unit. For example, value
                    // 100 with rate 0.5 gives 0.5 per unit.
                    if (Convert.ToString(loDatatable.Rows[0][StringTable.ReadString(524961)]).Trim() == StringTable.ReadString(524976))
                        lnTransactionCharge = lnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(524979)]) / 100;
                    else
                        lnTransactionCharge = Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(524979)]);
                    // Either form is then scaled by quantity, so 0.5 per unit times 100 units
                    // gives a transaction charge of 50.
                    lnTransactionCharge *= tnQuantity;
                }

                // lnSebiFee collects an 18 percent levy on the transaction charge, stamp duty and
                // brokerage. Each part is rounded to 2 places on its own before summing, so the
                // total can differ by a paisa from rounding the sum. With a charge of 50 this part
                // is 9.
                lnSebiFee = System.Math.Round((lnTransactionCharge * 18) / 100, 2);
                // Stamp duty is a percentage of the whole order value, not the per-unit value. For
                // example, 10000 at 0.015 gives 1.5, which adds a levy of 0.27 and brings
                // lnSebiFee to 9.27.
                lnStampDuty = System.Math.Round(((tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(524998)])) / 100), 2);
                lnSebiFee = lnSebiFee + System.Math.Round((lnStampDuty * 18) / 100, 2);

                lnPremium = 0;
                // The premium is charged for an exact instrument match on entry 507759, or when
                // tcBuysell equals entry 525046, and is rounded to whole units rather than to 2
                // places.
                if (tcInstrument.Trim() == StringTable.ReadString(507759) || tcBuysell == StringTable.ReadString(525046))
                    lnPremium = System.Math.Round(((tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(525023)])) / 100), 0);

                lnSttTax = 0;
                // lnSttTax applies only when tcBuysell, compared as passed and not trimmed, equals
                // entry 525103. For example, 10000 at 0.1 gives 10.
                if (tcBuysell == StringTable.ReadString(525103))
                    lnSttTax = System.Math.Round(((tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(525049)])) / 100), 2);

                // Brokerage is a percentage of the whole order value, for example 10000 at 0.3
                // gives 30. That adds a levy of 5.4 at the next step and brings lnSebiFee to
                // 14.67.
                lnBrokerage = System.Math.Round(((tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(525076)])) / 100), 2);

                lnSebiFee = lnSebiFee + System.Math.Round((lnBrokerage * 18) / 100, 2);
                // The net amount leaves out the transaction charge, which is added separately to
                // the grand total. With the figures above: 14.67 + 1.5 + 0 + 10 + 30 = 56.17.
                lnNetamount = lnSebiFee + lnStampDuty + lnPremium + lnSttTax + lnBrokerage;

                lnGrandTotal = 0;
                // When the trimmed tcBuysell equals entry 525103, charges are added to the order
                // value; any other value, including an unknown one, subtracts them. For example,
                // 10000 + 50 + 56.17 = 10106.17.
                if (tcBuysell.Trim() == StringTable.ReadString(525103))
                {
                    lnGrandTotal = tnOrdervalue + lnTransactionCharge + lnNetamount;
                }
                else
                {
                    lnGrandTotal = tnOrdervalue - lnTransactionCharge - lnNetamount;
                }

                // The table is released before the result is built, because every figure it
                // contributed is already held in locals.
                loDatatable?.Rows?.Clear();
                loDatatable?.Dispose();

                // Despite its name, this local holds the successful result: 16 fields (eight
                // inputs, then the transaction charge, lnSebiFee, stamp duty, premium, lnSttTax,
                // brokerage, net amount and grand total), joined by entry 487651 and closed by
                // entry 525106. Doubles use their default current-culture text, so decimal
                // separators follow the machine's settings.
                lcErrormessage =
                    tcUccCode + StringTable.ReadString(487651) + tcExchange + StringTable.ReadString(487651) + tcInstrument + StringTable.ReadString(487651) + tnOrdervalue + StringTable.ReadString(487651) + tnQuantity + StringTable.ReadString(487651) + tcProducttype +
                    StringTable.ReadString(487651) + tcSeries + StringTable.ReadString(487651) + tcBuysell + StringTable.ReadString(487651) + lnTransactionCharge + StringTable.ReadString(487651) + lnSebiFee +
                    StringTable.ReadString(487651) + lnStampDuty + StringTable.ReadString(487651) + lnPremium + StringTable.ReadString(487651) + lnSttTax + StringTable.ReadString(487651) + lnBrokerage + StringTable.ReadString(487651) + lnNetamount + StringTable.ReadString(487651) + lnGrandTotal + StringTable.ReadString(525106);
                return lcErrormessage;
            }
            catch (Exception loError)
            {
                // The calling method name stays empty unless the pattern from entry 12078 matches
                // the stack trace at an index above zero. In that case it is the rest of the trace
                // from six characters past the first occurrence of entry 12089.
                var lcMethodName = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(loError.StackTrace, StringTable.ReadString(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loError.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        lcMethodName = Convert.ToString(loError.StackTrace.Substring(loError.StackTrace.IndexOf(StringTable.ReadString(12089)) + 6));
                    }
                }
                // The message combines the exception text, this method's name and the extracted
                // caller text. It is written to the error log together with the stack trace and
                // whatever SQL text lcSqlstatement still holds.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loError.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcMethodName;
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage, StringTable.ReadString(5646), StringTable.ReadString(5646), lcSqlstatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Every failure caught here ends with null, after the connection is closed and
                // gcErrormessage is set.
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns and the no-rows path. The
                // adapter and the connection are disposed and set to null on loLdcommon, so before
                // calling again the caller must create and open a new connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
