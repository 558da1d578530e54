/*
 * Works out the charges on one order from rates stored in an Oracle database and returns them as a
 * single delimited string. Brokeragecalc checks the caller's open connection and the quantity,
 * then builds one long query from StringTable fragments. Into it go the provider number, firm
 * number, financial year and escaped UCC code, plus fragments chosen by exchange, instrument and
 * product type. Only the first returned row is read: its rate columns drive several charge
 * amounts, an 18 percent add-on and a total that depends on buy/sell. The finally block always
 * disposes the adapter and connection held on loLdcommon and sets them to null, so each call needs
 * a fresh open connection.
 */
using System;
using System.Data;
using Resources;

using db =    System.Data;
using mat =   System.Math;
using sys =   System;

namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Every failure returns null, with the reason left in loLdcommon.gcErrormessage. A query
        /// with no rows returns the StringTable 524958 text; otherwise the result is the
        /// sixteen-field string built at the end. tnOrdervalue is treated as the whole order amount
        /// and tnQuantity as the unit count, and their quotient is the per-unit value. tcSeries
        /// takes no part in the query or the arithmetic and is only echoed back in the output.
        /// </summary>
        public string Brokeragecalc(
            string tcUccCode,
            string tcExchange,
            string tcInstrument,
            double tnOrdervalue,
            double tnQuantity,
            string tcProducttype,
            string tcSeries,
            string tcBuysell,
             Ldcommon.ldclasslibrary loLdcommon,
            int tnProvider)
        {
            // Declared outside the try and started at null so the catch can pass whatever text has
            // been built so far to the error log, whether partial or null.
            string lcSqlstring = null; 
            DataTable loDatatable;
            // All charge values are doubles, so rounding uses Math.Round with its default midpoint
            // rule, which sends halves to the nearest even digit.
            double lnDeliveryvalue, lnInsurance, lnStt, lnRate, lnSebist, lnValue;
            // Assigned only at the end of a successful try; every other path returns from inside
            // the try or the catch.
            string lnReturnvalue;

            // Collects the 18 percent add-on across three separate charges: delivery, lnInsurance
            // and lnSebist.
            double lnFetvalue = 0;

            try
            {
                // Returning here still runs the finally, so the caller's connection object is
                // disposed and nulled even though this method never opens it.
                if (loLdcommon.gcConn.State != db.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // A 32-bit process on a 64-bit operating system is rejected with message 205; on a
                // 32-bit operating system this check always passes.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == db.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Rejecting zero and negative quantities keeps the per-unit division further down
                // from producing infinity or a per-unit value with the wrong sign.
                if (tnQuantity <= 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(503489);
                    if (loLdcommon.gcConn.State == db.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }


                loDatatable = new DataTable();

                // Doubling single quotes keeps the code inside the quoted literal it is placed
                // into in both query sections, and a null code becomes an empty string. The
                // returned string carries the raw tcUccCode, not this escaped copy.
                string lcUccCode = (tcUccCode ?? string.Empty).Replace("'", "''");

                // First query section: fixed fragments with the provider number placed inside
                // them, then the firm number, then fragments chosen by exchange, instrument and
                // product type.
                lcSqlstring = "";
                lcSqlstring = lcSqlstring + StringTable.ReadString(503568);
                lcSqlstring = lcSqlstring + StringTable.ReadString(503623);
                lcSqlstring = lcSqlstring + StringTable.ReadString(503696);
                lcSqlstring = lcSqlstring + StringTable.ReadString(503793);
                lcSqlstring = lcSqlstring + StringTable.ReadString(503937);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504036);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504135);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504232);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504291);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504400);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504534);
                // tnProvider goes in as its plain decimal text, between fragment 504659 and
                // fragment 5646.
                lcSqlstring = lcSqlstring + StringTable.ReadString(504659) + tnProvider.ToString() + StringTable.ReadString(5646);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504764);
                lcSqlstring = lcSqlstring + StringTable.ReadString(504918);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505076);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505228);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505321);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505446);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505547);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505709);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505879);
                lcSqlstring = lcSqlstring + StringTable.ReadString(505966);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506083);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506172);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506302);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506415);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506536);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506653);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506791);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506921);
                lcSqlstring = lcSqlstring + StringTable.ReadString(507046);
                lcSqlstring = lcSqlstring + StringTable.ReadString(507135);
                lcSqlstring = lcSqlstring + StringTable.ReadString(507258);
                lcSqlstring = lcSqlstring + StringTable.ReadString(507373);
                // The firm number goes in as given, between fragments 507460 and 375; the same
                // pair wraps it again in the second section.
                lcSqlstring = lcSqlstring + StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                // Only three exchange values add a fragment; any other trimmed value adds none. A
                // null tcExchange throws here, ends in the catch and returns null.
                string lcExchange = tcExchange.Trim();
                if (lcExchange == StringTable.ReadString(507531))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507552);
                }
                else if (lcExchange == StringTable.ReadString(507538))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507621);
                }
                else if (lcExchange == StringTable.ReadString(507545))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507690);
                }

                // The trimmed instrument must equal 507759 exactly to get this fragment; every
                // other instrument, including one that merely contains that text, takes the other
                // fragment.
                if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507772);
                }
                else
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507831);
                }

                // Fragment 507905 is added here when the product type differs from 507888. The
                // second section adds the same fragment under the opposite test, so exactly one of
                // the two sections carries it.
                if (tcProducttype.Trim() != StringTable.ReadString(507888))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507905);
                }

                // The escaped UCC code goes in after fragment 507934 and is closed by fragment
                // 375.
                lcSqlstring = lcSqlstring + StringTable.ReadString(507934) + lcUccCode + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(507999);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508032);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508093);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508214);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508339);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508452);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508565);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508628);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508741);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508794);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508970);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509079);
                lcSqlstring = lcSqlstring + StringTable.ReadString(24290);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509170);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509261);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508741);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509471);
                lcSqlstring = lcSqlstring + StringTable.ReadString(368195);
                lcSqlstring = lcSqlstring + StringTable.ReadString(172944);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509564);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508741);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509645);
                lcSqlstring = lcSqlstring + StringTable.ReadString(495295);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509734);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509799);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509874);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509939);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510014) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510101);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510239);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510312);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510442);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510563);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510660);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510759);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510852);
                lcSqlstring = lcSqlstring + StringTable.ReadString(510945);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511040);
                // Fragments 503623, 503696 and 503793 are reused here from the start of the first
                // section.
                lcSqlstring = lcSqlstring + StringTable.ReadString(503623);
                lcSqlstring = lcSqlstring + StringTable.ReadString(503696);
                lcSqlstring = lcSqlstring + StringTable.ReadString(503793);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511093);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511231);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511369);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511505);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511568);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511681);
                lcSqlstring = lcSqlstring + StringTable.ReadString(511819);
                // The provider number appears a second time, this time with no closing fragment
                // after it.
                lcSqlstring = lcSqlstring + StringTable.ReadString(511949) + tnProvider.ToString();
                lcSqlstring = lcSqlstring + StringTable.ReadString(512058);
                lcSqlstring = lcSqlstring + StringTable.ReadString(512216);
                lcSqlstring = lcSqlstring + StringTable.ReadString(512378);
                lcSqlstring = lcSqlstring + StringTable.ReadString(512536);
                lcSqlstring = lcSqlstring + StringTable.ReadString(512633);
                lcSqlstring = lcSqlstring + StringTable.ReadString(512763);
                lcSqlstring = lcSqlstring + StringTable.ReadString(512868);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513034);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513208);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513293);
                lcSqlstring = lcSqlstring + StringTable.ReadString(17605);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513412);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513546);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513663);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513795);
                lcSqlstring = lcSqlstring + StringTable.ReadString(513916);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514058);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514192);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514309);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514402);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514529);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514648);
                // This section repeats the first section's exchange test and firm number, but uses
                // instrument fragments 514739 and 514798 in place of 507772 and 507831.
                lcSqlstring = lcSqlstring + StringTable.ReadString(507460) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);

                // Recomputed from tcExchange with the same trim, so both sections test identical
                // exchange text.
                lcExchange = tcExchange.Trim();
                if (lcExchange == StringTable.ReadString(507531))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507552);
                }
                else if (lcExchange == StringTable.ReadString(507538))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507621);
                }
                else if (lcExchange == StringTable.ReadString(507545))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507690);
                }

                if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(514739);
                }
                else
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(514798);
                }

                // The reverse of the product-type test in the first section.
                if (tcProducttype.Trim() == StringTable.ReadString(507888))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(507905);
                }

                // Same escaped UCC placement as the first section, so both sections receive one
                // and the same code.
                lcSqlstring = lcSqlstring + StringTable.ReadString(507934) + lcUccCode + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514855);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514874);
                lcSqlstring = lcSqlstring + StringTable.ReadString(514935);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515056);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515181);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515294);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515407);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515470);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508741);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515583);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515771);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515880);
                lcSqlstring = lcSqlstring + StringTable.ReadString(24290);
                lcSqlstring = lcSqlstring + StringTable.ReadString(515973);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509261);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508741);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516064);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516194);
                lcSqlstring = lcSqlstring + StringTable.ReadString(368195);
                lcSqlstring = lcSqlstring + StringTable.ReadString(172944);
                lcSqlstring = lcSqlstring + StringTable.ReadString(509564);
                lcSqlstring = lcSqlstring + StringTable.ReadString(508741);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516064);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516289);
                lcSqlstring = lcSqlstring + StringTable.ReadString(495295);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516380);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516441);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516518);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516639);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516704);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516779) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(516866);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517004);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517079);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517211);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517334);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517431);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517530);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517623);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517716);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517809);
                lcSqlstring = lcSqlstring + StringTable.ReadString(517922);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518068);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518179);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518270);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518373);
                lcSqlstring = lcSqlstring + StringTable.ReadString(26845);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518472);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518608);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518659);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518704);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518882);
                lcSqlstring = lcSqlstring + StringTable.ReadString(518955);
                lcSqlstring = lcSqlstring + StringTable.ReadString(519072);
                lcSqlstring = lcSqlstring + StringTable.ReadString(519189);
                lcSqlstring = lcSqlstring + StringTable.ReadString(519282);
                lcSqlstring = lcSqlstring + StringTable.ReadString(519395);
                lcSqlstring = lcSqlstring + StringTable.ReadString(519508);
                lcSqlstring = lcSqlstring + StringTable.ReadString(519601);

                // A third instrument switch: fragment 519757 for an exact match, 519917 for
                // anything else.
                if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(519757);
                }
                else
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(519917);
                }

                // The tests run in order, so a product type equal to 507888 overrides any
                // instrument. Next comes an exact instrument match, then any instrument that
                // contains 520677 anywhere. That last check searches the untrimmed text with the
                // culture-sensitive IndexOf. Everything else takes the final pair.
                if (tcProducttype.Trim() == StringTable.ReadString(507888))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520079);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520245);
                }
                else if (tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520391);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520539);
                }
                else if (tcInstrument.IndexOf(StringTable.ReadString(520677)) >= 0)
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520684);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520848);
                }
                else
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(520984);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(521140);
                }

                // After the cascade, the remaining fragments add the firm number four more times
                // and the financial year once.
                lcSqlstring = lcSqlstring + StringTable.ReadString(521276);
                lcSqlstring = lcSqlstring + StringTable.ReadString(521432);
                lcSqlstring = lcSqlstring + StringTable.ReadString(521539);
                lcSqlstring = lcSqlstring + StringTable.ReadString(521679);
                lcSqlstring = lcSqlstring + StringTable.ReadString(521849);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522023);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522185);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522347);
                lcSqlstring = lcSqlstring + StringTable.ReadString(506083);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522501) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522582);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522794);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522905);
                lcSqlstring = lcSqlstring + StringTable.ReadString(355443) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(522986);
                lcSqlstring = lcSqlstring + StringTable.ReadString(523208);
                lcSqlstring = lcSqlstring + StringTable.ReadString(523305) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(523392);
                lcSqlstring = lcSqlstring + StringTable.ReadString(523628);
                lcSqlstring = lcSqlstring + StringTable.ReadString(523764) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(523873);
                // The only use of loLdcommon.gcFinancialyear, placed between fragment 524009 and
                // 375.
                lcSqlstring = lcSqlstring + StringTable.ReadString(524009) + loLdcommon.gcFinancialyear + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524106);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524225);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524346);
                lcSqlstring = lcSqlstring + StringTable.ReadString(15924);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524443);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524585);
                lcSqlstring = lcSqlstring + StringTable.ReadString(14203);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524640);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524822);
                lcSqlstring = lcSqlstring + StringTable.ReadString(524867);

                // The adapter is stored on loLdcommon rather than in a local so the finally block
                // can dispose it whichever way the method exits. Fill leaves an already open
                // connection open.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // An empty result is not treated as an error: the method returns the 524958 text
                // instead of null and leaves gcErrormessage unchanged, so callers must tell the
                // two apart.
                if (loDatatable.Rows.Count == 0)
                {
                    loDatatable?.Dispose();
                    if (loLdcommon.gcConn.State == db.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return StringTable.ReadString(524958);
                }

                // Closed as soon as the rows are loaded, because all later work reads only the
                // first row of loDatatable; any extra rows are ignored.
                if (loLdcommon.gcConn.State == db.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Per-unit value: an order value of 10000 for 100 units gives 100.
                lnValue = tnOrdervalue / tnQuantity;
                lnDeliveryvalue = 0;

                // Column 524961 decides how column 524979 is read. When its trimmed text equals
                // 524976, the number is a percentage of the per-unit value; otherwise it is a
                // fixed amount per unit.
                if (Convert.ToString(loDatatable.Rows[0][StringTable.ReadString(524961)]).Trim() == StringTable.ReadString(524976))
                {
                    // Per-unit value 100 with a stored 0.5 gives 0.5 per unit.
                    lnDeliveryvalue = (lnValue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(524979)]) / 100);
                }
                else
                {
                    lnDeliveryvalue = Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(524979)]);
                }

                // Scales the charge to the whole order: 0.5 per unit times 100 units gives 50, and
                // a fixed 0.03 per unit gives 3. Unlike the other charges, this one is never
                // rounded.
                lnDeliveryvalue = lnDeliveryvalue * tnQuantity;

                // 18 percent of the delivery charge, rounded to two places: 50 gives 9.
                lnFetvalue = mat.Round((lnDeliveryvalue * 18) / 100, 2);
                // Column 524998 taken as a percentage of the whole order value, not per unit. For
                // example, 10000 at 0.002 gives 0.2, whose 18 percent add-on of 0.036 rounds to
                // 0.04.
                lnInsurance = mat.Round(tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(524998)]) / 100, 2);

                // Adds 18 percent of the charge just computed.
                lnFetvalue = lnFetvalue + mat.Round((lnInsurance * 18) / 100, 2);

                // Set to zero only when the product type differs from 507888 and the instrument
                // exactly matches 507759. Otherwise it is column 525023 as a percentage of the
                // order value, rounded to a whole number. So 10000 at 0.1 gives 10, and 10000 at
                // 0.025 gives 2.5, which rounds to 2.
                if (tcProducttype.Trim() != StringTable.ReadString(507888) && tcInstrument.Trim() == StringTable.ReadString(507759))
                {
                    lnStt = 0;
                }
                else
                {
                    lnStt = mat.Round(tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(525023)]) / 100, 0);
                }

                // Set to zero in two cases, both needing tcBuysell to equal 525046 exactly as
                // passed, without trimming. One case is a product type other than 507888 with an
                // exact instrument match; the other is any instrument containing 520677, whatever
                // the product type. The total step below trims the code before comparing it with
                // 525103.
                if ((tcProducttype.Trim() != StringTable.ReadString(507888) && (tcInstrument.Trim() == StringTable.ReadString(507759) && tcBuysell == StringTable.ReadString(525046))) || (tcInstrument.IndexOf(StringTable.ReadString(520677)) >= 0 && tcBuysell == StringTable.ReadString(525046)))
                {
                    lnRate = 0;
                }
                else
                {
                    // Otherwise column 525049 as a percentage of the order value, rounded to two
                    // places: 10000 at 0.05 gives 5.
                    lnRate = mat.Round(tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(525049)]) / 100, 2);
                }

                // Column 525076 as a percentage of the order value: 10000 at 0.001 gives 0.1. Its
                // 18 percent add-on, 0.018 rounded to 0.02, joins lnFetvalue on the next line.
                // lnStt and lnRate never get an add-on.
                lnSebist = mat.Round(tnOrdervalue * Convert.ToDouble(loDatatable.Rows[0][StringTable.ReadString(525076)]) / 100, 2);
                lnFetvalue = lnFetvalue + mat.Round(lnSebist * 18 / 100, 2);

                // Sums every charge except delivery, which the total adds separately. With the
                // figures above: 9.06 + 0.2 + 10 + 5 + 0.1 = 24.36.
                double lnTurnover = lnFetvalue + lnInsurance + lnStt + lnRate + lnSebist;
                // Starts at zero, but both branches below overwrite it.
                double lnTotalamount = 0;

                // The side read at 525103 adds the three parts to the order value; the other side
                // deducts them.
                if (tcBuysell.Trim() == StringTable.ReadString(525103))
                {
                    // With the example figures: 10000 + 50 + 24.36 = 10074.36.
                    lnTotalamount = tnOrdervalue + lnDeliveryvalue + lnTurnover;
                }
                else
                {
                    // Any other code, including an unrecognised one, lands here: 10000 − 50 −
                    // 24.36 = 9925.64. A null tcBuysell throws at the Trim above and returns null
                    // through the catch.
                    lnTotalamount = tnOrdervalue - lnDeliveryvalue - lnTurnover;
                }

                // Releases the table once every value has been read. lcSqlstring is also cleared,
                // so a failure after this point logs no query text.
                loDatatable?.Rows?.Clear();
                loDatatable?.Dispose();
                lcSqlstring = null;

                // Sixteen fields joined by separator 487651 and ended by 525106. They are the
                // eight inputs in parameter order, with the raw UCC code, then delivery,
                // lnFetvalue, lnInsurance, lnStt, lnRate, lnSebist, turnover and total. Numbers
                // come from double.ToString, so the decimal separator follows the current culture.
                lnReturnvalue = tcUccCode + StringTable.ReadString(487651) + tcExchange + StringTable.ReadString(487651) + tcInstrument + StringTable.ReadString(487651) + tnOrdervalue.ToString() + StringTable.ReadString(487651) + tnQuantity.ToString() + StringTable.ReadString(487651) + tcProducttype + StringTable.ReadString(487651) + tcSeries + StringTable.ReadString(487651) + tcBuysell + StringTable.ReadString(487651) + lnDeliveryvalue.ToString() + StringTable.ReadString(487651) + lnFetvalue.ToString() + StringTable.ReadString(487651) + lnInsurance.ToString() + StringTable.ReadString(487651) + lnStt.ToString() + StringTable.ReadString(487651) + lnRate.ToString() + StringTable.ReadString(487651) + lnSebist.ToString() + StringTable.ReadString(487651) + lnTurnover.ToString() + StringTable.ReadString(487651) + lnTotalamount.ToString() + StringTable.ReadString(525106);
            }
            catch (sys.Exception loException)
            {
                // Tries to recover a line number from the stack trace; it stays empty unless
                // pattern 12078 matches at a position past the start.
                string errlineno = String.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(loException.StackTrace, StringTable.ReadString(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loException.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        // Takes everything from six characters past the first occurrence of 12089
                        // to the end of the trace.
                        errlineno = Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                    }
                }
                // Builds the message from fragment 12102, the exception text, the method name read
                // by reflection and errlineno, replacing any earlier message.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loException.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + errlineno;
                // Logs the method name, the stack trace, the message and the query text. The text
                // is null when the failure came before assembly started or after it was cleared.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, StringTable.ReadString(5646), StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == db.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Returns null, as the validation failures do, and the finally still runs
                // afterwards.
                return null;
            }
            finally
            {
                // Runs on every exit, including the early validation returns, the empty-result
                // return and the catch, so loLdcommon never keeps an adapter from this call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // Disposes and nulls the caller's connection as well, so anything that uses
                // loLdcommon.gcConn afterwards must create and open a new one.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
            // Reached only after the try finishes normally.
            return lnReturnvalue;
        }


    }
}
