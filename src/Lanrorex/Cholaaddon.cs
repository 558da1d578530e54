/*
 * Builds a text file of "@@"-delimited voucher lines from amounts fetched over an Oracle
 * connection, and separately builds a per-client status table that records where each client's PDF
 * report should be and whether it exists. The voucher routine runs one large query and drops rows
 * with the placeholder account code. It then walks the remaining rows in order, collecting
 * adjacent rows that share a key into groups. For each group whose total passes a threshold, it
 * writes one client line, one offset line and up to four GST component lines under a running batch
 * number. Both routines depend on the connection, adapter, firm number, financial year and
 * error-message fields of the passed ldclasslibrary object. They return null with a reason in
 * gcErrormessage on failure, and always dispose that connection before returning.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Resources;

namespace Lanrorex
{
    /// <summary>
    /// The class keeps no state of its own. Each method works entirely through the ldclasslibrary
    /// instance it is given: it reads that instance's open connection, firm number and financial
    /// year, stores its adapter in moDataadapter and reports status through gcErrormessage. Both
    /// methods dispose and clear the connection on exit, so the caller must supply a newly opened
    /// one before every call.
    /// </summary>
    public class Cholaaddon : Business.BllDisposable
    {
        public Cholaaddon()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal
        /// without ending it early; for example, AB'C becomes AB''C. Null is passed through
        /// unchanged, and concatenating null into the query string adds nothing, because C# string
        /// concatenation treats null as empty.
        /// </summary>
        private static string Escapeliteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

        /// <summary>
        /// On success, returns the full fetched table, puts the voucher file path in tcOutputfile
        /// and a three-column copy of the filtered rows in tblClientmaster. On any failure, returns
        /// null and leaves the reason in loLdcommon.gcErrormessage; tcOutputfile is null on every
        /// failure path. The GST offset accounts, the charge threshold and the apply-GST switch
        /// shape the written lines; tnAngleselection changes both the query and the narration text.
        /// </summary>
        public DataTable Interestcalculation_gst(DateTime tdStartdate,
            DateTime tdEnddate,
            Ldcommon.ldclasslibrary loLdcommon,
            int tnDatasessionid,
            string tcFilepath,
            string tcSeriescode,
            string tcSeriestag,
            string tcExchcode, string tcNarrationline1,
            string tcNarrationline2, string tcNarrationline3,
            string tcNarrationline4, string tcSpecialjv,
            string tcOffsetaccount, DateTime tdJournaldate,
            string tcSpecialbooktypecode, int tnSpecialvallan,
            int tnAngleselection, out string tcOutputfile,
            int tnActiveclients, string tcCgstoffsetaccount,
            string tcSgstoffsetaccount, string tcIgstoffsetaccount,
            string tcUgstoffsetaccount, int tnApplygst,
            double tnChargeabove, string tcServicestate,
            string tcIncomeIntoffsetaccount, int tnIncludePeak,
            out DataTable tblClientmaster)
        {
            // Declared outside the try block so the catch block can pass the most recently built
            // query text to the error log.
            string lcSqlstring = string.Empty;
            // Assigned before anything can fail, so this out parameter holds a value on every
            // exit, including exits through the catch block.
            tblClientmaster = null;

            try
            {
                tcOutputfile = null;
                // The connection has to arrive already open; this method never opens it. Even on
                // this early return, the finally block still disposes the connection and clears
                // the field.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "/ODBC/700: Datasession is not expired and sql connection is closed...So cannot proceed";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused with code /ODBC/741. The connection
                // is closed before returning null.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "/ODBC/741: Invalid invocation.Invoking 32Bit App from 64Bit OS is restricted.CheckNow!http://helpdocs.vendor.example/K9zyNd_Invoking_32bit_app_from_64_BitOs_was_not_allowed.html";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // The empty table is replaced at once by the getsetupparameters result. Only the
                // error message that call leaves behind is checked here; the returned rows are not
                // read later in this method.
                DataTable loSetupdetails = new DataTable();
                loSetupdetails = loLdcommon.getsetupparameters(1, 1);
                // Success is signalled by gcErrormessage starting with "00". Any other prefix
                // aborts, and the message is left as getsetupparameters set it so the caller sees
                // its reason. A message shorter than two characters makes Substring throw, which
                // ends in the catch block.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "00")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loSetupdetails != null)
                    {
                        loSetupdetails.Dispose();
                        loSetupdetails = null;
                    }
                    return null;
                }

                string lcFilepath = string.Empty;
                // A blank or whitespace-only path falls back to the system temp folder; any other
                // path is used trimmed.
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }
                // If the directory cannot be created the method returns null without writing its
                // own message, so any message Createdirectory set is what the caller sees.
                if (loLdcommon.Createdirectory(lcFilepath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // The main query is assembled from string-table fragments in a fixed order, and
                // the order of the appends is the order of the SQL text, so moving or dropping one
                // append changes the statement. Dates always use the same format fragment (435).
                // Firm number and financial year are inserted directly between fragments.
                lcSqlstring = "";
                lcSqlstring = lcSqlstring + StringTable.ReadString(1843842);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1843879);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1843960);
                lcSqlstring = lcSqlstring + StringTable.ReadString(161597);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1741693);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1741798);
                lcSqlstring = lcSqlstring + StringTable.ReadString(161860);
                lcSqlstring = lcSqlstring + StringTable.ReadString(29643);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844031);
                lcSqlstring = lcSqlstring + StringTable.ReadString(161597);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1741693);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1741974);
                lcSqlstring = lcSqlstring + StringTable.ReadString(257816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(29643);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844112);
                lcSqlstring = lcSqlstring + StringTable.ReadString(161597);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1741693);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1741798);
                lcSqlstring = lcSqlstring + StringTable.ReadString(257816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(29643);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844187);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1742213);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1742340);
                lcSqlstring = lcSqlstring + StringTable.ReadString(176665);
                lcSqlstring = lcSqlstring + StringTable.ReadString(384246);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844246);
                // The start and end dates are inserted at several points, so every part of the
                // query that bounds the period must receive the same pair. Changing one of them
                // alone would make those parts disagree.
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844335) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425194);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844398);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1425348) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425508);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844469);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856353);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844681);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844772);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844883);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844962);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1845023);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844772);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844883);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844962);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1845140);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844772);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844883);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1845257);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1845344);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844772);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1844883);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1845441);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1845528);
                lcSqlstring = lcSqlstring + StringTable.ReadString(560115);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856450);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856505) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856590);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1735273);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856715);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856828);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1846390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // This part uses the numeric gnFinancialyear, while the later batch-number queries
                // use gcFinancialyear.
                lcSqlstring = lcSqlstring + StringTable.ReadString(1846465) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1846655) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857024);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1846910);
                lcSqlstring = lcSqlstring + StringTable.ReadString(986778);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1846941);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1846970);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847079);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847192);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847265) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847368) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847487);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847504) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(915876);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847557);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847600) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1847677);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1029522) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1847718);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847769);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847848);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857176);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857211);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857294);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857357);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857482);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857618);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857675);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857716);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857839) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1857926);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847903);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1847934);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848068);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848139);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848216);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848473);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848645);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848722);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848894);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(387765);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849003);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848216);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849062);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848894);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849232);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848722);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848894);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(387765);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849309);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848216);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848473);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849368);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849542);
                lcSqlstring = lcSqlstring + StringTable.ReadString(387765);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849619);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848216);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849062);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849678);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849787);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848348);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848722);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1848894);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(387765);
                lcSqlstring = lcSqlstring + StringTable.ReadString(67760);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849864);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849921);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1849968);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850033);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850132);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850223);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850280);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850462);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850575);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850698);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850813);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1850914);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851058);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851133) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858139);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858200);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858235);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858310);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858381);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858478);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858573);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858666);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858787);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858836);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858873);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1858990);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859091) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859170) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859263) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859356);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851253);
                lcSqlstring = lcSqlstring + StringTable.ReadString(460241);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303066);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303133);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303208);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303287);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303370);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303455);
                lcSqlstring = lcSqlstring + StringTable.ReadString(303556);
                lcSqlstring = lcSqlstring + StringTable.ReadString(460407);
                // When tnAngleselection is 2, an extra block of fragments is inserted here, and a
                // second conditional block follows further down. The same value later switches the
                // narration basis between MFSS and MFSE. All three places test the same value and
                // must be changed together.
                if (tnAngleselection == 2)
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918113);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918206);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918338);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918470);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918602);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918717);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918814);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(918941);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919056);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919179);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919311);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919432);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919553);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919676);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919767);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(919864);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1851294);
                }
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851385);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851500);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851615);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851730);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1851845);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859490);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859589);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859696);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1852097);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859815);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1870142);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1859997);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860110);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860209);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1870310);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860405);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860530);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860641);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1853067);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1853140);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1853328);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860771);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860852);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1860967);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861074);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861127);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861242);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861349);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861382) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861443);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861542);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861585) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861656);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1870490);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861765);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861802) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861869);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1861964);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862039) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862134);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862278);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862408);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862437) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862494);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862589);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1862628);
                // The second angle-2 block adds two more firm-scoped fragments. It has to stay
                // paired with the first block above, or the assembled SQL will not match its own
                // structure.
                if (tnAngleselection == 2)
                {
                    lcSqlstring = lcSqlstring + StringTable.ReadString(940418);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1855525) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1855622);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(940903);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1855853) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lcSqlstring = lcSqlstring + StringTable.ReadString(1855936);
                }
                // The closing fragments repeat the end and start dates once more before the
                // statement is executed.
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856057) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856136) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                lcSqlstring = lcSqlstring + StringTable.ReadString(1856215);

                // The adapter is stored on loLdcommon rather than in a local so that the finally
                // block can dispose it. Each later query replaces it, so only the last adapter
                // remains for the finally block to dispose.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                DataTable ltblBrokerage = new DataTable();
                loLdcommon.moDataadapter.Fill(ltblBrokerage);
                // An empty result stops here with "No records found". No file has been created yet
                // at this point.
                if (ltblBrokerage.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records found";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loSetupdetails != null)
                    {
                        loSetupdetails.Dispose();
                        loSetupdetails = null;
                    }
                    if (ltblBrokerage != null)
                    {
                        ltblBrokerage.Dispose();
                        ltblBrokerage = null;
                    }
                    return null;
                }
                // The row filter drops rows whose su_fm_av17c_accode equals '0000000000', and
                // ToTable copies the remaining rows, in view order, into ltMainbenefits, which
                // drives the voucher loop. ltblBrokerage itself keeps every fetched row and is
                // what the method returns.
                ltblBrokerage.TableName = "tbl_Brokerage";
                ltblBrokerage.DefaultView.RowFilter = "su_fm_av17c_accode <> '0000000000'";
                DataTable ltMainbenefits = ltblBrokerage.DefaultView.ToTable();

                DataTable ltblTaxdetails = new DataTable();
                // Looks up the NEWNO counter row for this firm, financial year, series code and
                // series tag. Only the two series values pass through Escapeliteral before they
                // are inserted into the literal.
                lcSqlstring = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlstring = lcSqlstring + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + Escapeliteral(tcSeriescode) + StringTable.ReadString(487441) + Escapeliteral(tcSeriestag) + StringTable.ReadString(487448);
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                int ComitLen = loLdcommon.moDataadapter.Fill(ltblTaxdetails);
                // Without a counter row no batch number can be formed, so the method stops before
                // creating the output file.
                if (ltblTaxdetails.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Serial Number for Batch";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (ltMainbenefits != null)
                    {
                        ltMainbenefits.Dispose();
                        ltMainbenefits = null;
                    }
                    if (ltblTaxdetails != null)
                    {
                        ltblTaxdetails.Dispose();
                        ltblTaxdetails = null;
                    }
                    if (loSetupdetails != null)
                    {
                        loSetupdetails.Dispose();
                        loSetupdetails = null;
                    }
                    if (ltblBrokerage != null)
                    {
                        ltblBrokerage.Dispose();
                        ltblBrokerage = null;
                    }
                    return null;
                }

                // Only the first row's NEWNO is used. A DBNull there makes Convert.ToInt32 throw,
                // which ends in the catch block.
                int lnbatchnumber = Convert.ToInt32(ltblTaxdetails.Rows[0]["NEWNO"]);
                string lnbatchnumberstring = lnbatchnumber.ToString().Trim();
                // "JV", then the series code padded on the right with spaces to five characters,
                // then the number zero-padded on the left to seven digits. For example, series AB
                // and number 42 give "JVAB   0000042". A longer code or number is not truncated,
                // so the tagline then grows.
                string lcBatch_number_tagline = "JV" + tcSeriescode.PadRight(5, ' ') + lnbatchnumberstring.PadLeft(7, '0');

                string lcFilename;
                StreamWriter loWriter = null;
                // The name is the directory, a string-table fragment, a 14-digit timestamp and
                // ".TXT". The StreamWriter constructor creates the file, or overwrites one that
                // already has the same name.
                lcFilename = lcFilepath + StringTable.ReadString(1434722) + DateTime.Now.ToString("yyyyMMddhhmmss") + ".TXT";
                loWriter = new StreamWriter(lcFilename);
                // Loop state for the current group. lcPreviousfilter holds the group key, which is
                // also the account on the client line. lcPrevidusschfilter holds its bd_amcetype.
                // lntotalamount and lnProcessedamount both add up the same bd_amt values, so
                // within a group they are equal. The four GST amounts are per group, and the rates
                // come from the group's first row.
                string lcPrevidusschfilter = string.Empty;
                string lcPreviousfilter = string.Empty;
                double lntotalamount = 0;
                double lnProcessedamount = 0;
                double lnGsttotal = 0;
                double lnCgstamount = 0;
                double lnSgstamount = 0;
                double lnIgstamount = 0;
                double lnUgstamount = 0;
                double lnCgstrate = 0;
                double lnSgstrate = 0;
                double lnIgstrate = 0;
                double lnUgstrate = 0;

                // Groups only adjacent rows that share the key column, so the result depends on
                // row order. If the same key appears in two separate runs, it forms two groups
                // with two batch numbers. A group's lines are written only when the next key
                // starts, which is why the last group is handled after the loop.
                for (int j = 0; j <= ltMainbenefits.Rows.Count - 1; j++)
                {
                    // On the first row lcPreviousfilter is empty, so this block runs to set up the
                    // first group. Nothing is written then, because lnProcessedamount is still 0.
                    if ((lcPreviousfilter != Convert.ToString(ltMainbenefits.Rows[j][StringTable.ReadString(12925)])) || (string.IsNullOrEmpty(lcPreviousfilter)))
                    {
                        // A group is written only when its total is nonzero and strictly above
                        // tnChargeabove. With a threshold of 500, a group totalling 500 is skipped
                        // and one totalling 500.01 is written. A skipped group produces no lines
                        // at all, but the batch number below still advances.
                        if ((lnProcessedamount != 0) && (lnProcessedamount > tnChargeabove))
                        {
                            // Each component is Math.Round(amount × rate / 100, 2), using the
                            // default to-even rounding at midpoints. For example, 1000 at 9% gives
                            // 90 and at 0% gives 0. The amounts were reset to 0 when the group
                            // began, so the additions here only ever start from zero.
                            lnCgstamount = lnCgstamount + Math.Round((lnProcessedamount * lnCgstrate) / 100, 2);
                            lnSgstamount = lnSgstamount + Math.Round((lnProcessedamount * lnSgstrate) / 100, 2);
                            lnIgstamount = lnIgstamount + Math.Round((lnProcessedamount * lnIgstrate) / 100, 2);
                            lnUgstamount = lnUgstamount + Math.Round((lnProcessedamount * lnUgstrate) / 100, 2);
                            // Because the four amounts were reset at the start of the group, this
                            // is simply their sum for this group.
                            lnGsttotal = lnGsttotal + lnCgstamount + lnSgstamount + lnIgstamount + lnUgstamount;

                            // The client line posts the group total plus all GST to the group key
                            // account, using ending fragment 487790; the other lines use 487710.
                            // With 1000 at 9% CGST and 9% SGST, this line carries 1180, and the
                            // offset, CGST and SGST lines carry 1000, 90 and 90. The narration
                            // date comes from row j-1, the last row of the finished group.
                            loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + lcPreviousfilter + "@@" + (lnProcessedamount + lnGsttotal).ToString() + StringTable.ReadString(487790) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[j - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                            // The offset line carries the base amount, before GST, to
                            // tcOffsetaccount. Within a group this amount is already known to be
                            // nonzero, since it equals lnProcessedamount.
                            if (lntotalamount != 0)
                            {
                                loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcOffsetaccount + "@@" + lntotalamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[j - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                            }
                            // Each GST component line is written only when its amount is nonzero.
                            // When tnApplygst is not 1 the rates are never assigned and stay 0, so
                            // no GST lines appear anywhere in the file.
                            if (lnCgstamount != 0)
                            {
                                loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcCgstoffsetaccount + "@@" + lnCgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[j - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                            }
                            if (lnSgstamount != 0)
                            {
                                loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcSgstoffsetaccount + "@@" + lnSgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[j - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                            }
                            if (lnIgstamount != 0)
                            {
                                loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcIgstoffsetaccount + "@@" + lnIgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[j - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                            }
                            if (lnUgstamount != 0)
                            {
                                loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcUgstoffsetaccount + "@@" + lnUgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[j - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                            }
                        }
                        // The reset happens on every key change, including the first row. So the
                        // first group gets NEWNO+1: with NEWNO 100 and three groups written, the
                        // taglines end in 0000101, 0000102 and 0000103, and lnbatchnumber finishes
                        // at 103.
                        lntotalamount = 0;
                        lnbatchnumber = lnbatchnumber + 1;
                        lnbatchnumberstring = lnbatchnumber.ToString().Trim();
                        lcBatch_number_tagline = "JV" + tcSeriescode.PadRight(5, ' ') + lnbatchnumberstring.PadLeft(7, '0');

                        // The new group's bd_amcetype is taken from its first row here, then
                        // refreshed on every row below.
                        lcPrevidusschfilter = System.Convert.ToString(ltMainbenefits.Rows[j]["bd_amcetype"]);
                        lnProcessedamount = 0;
                        lnGsttotal = 0;
                        lnCgstamount = 0;
                        lnSgstamount = 0;
                        lnIgstamount = 0;
                        lnUgstamount = 0;

                        if (tnApplygst == 1)
                        {
                            lnCgstrate = Convert.ToDouble(ltMainbenefits.Rows[j][StringTable.ReadString(587963)]);
                            lnSgstrate = Convert.ToDouble(ltMainbenefits.Rows[j][StringTable.ReadString(587988)]);
                            lnIgstrate = Convert.ToDouble(ltMainbenefits.Rows[j][StringTable.ReadString(588013)]);
                            lnUgstrate = Convert.ToDouble(ltMainbenefits.Rows[j][StringTable.ReadString(588038)]);
                        }
                        lcPreviousfilter = System.Convert.ToString(ltMainbenefits.Rows[j][StringTable.ReadString(12925)]);
                    }
                    // Updated on every row, so that at the next key change these fields describe
                    // the group that has just finished. The bd_amcetype written is therefore the
                    // one from the group's last row.
                    lcPreviousfilter = System.Convert.ToString(ltMainbenefits.Rows[j][StringTable.ReadString(12925)]);
                    lcPrevidusschfilter = System.Convert.ToString(ltMainbenefits.Rows[j]["bd_amcetype"]);
                    lnProcessedamount = lnProcessedamount + Convert.ToDouble(ltMainbenefits.Rows[j]["bd_amt"]);

                    lntotalamount = lntotalamount + Convert.ToDouble(ltMainbenefits.Rows[j]["bd_amt"]);
                }

                // The last group has not been written by the loop, so it is handled here in the
                // same way. The narration date comes from the final row. An empty filtered table
                // skips every block below, because all the amounts are 0.
                if ((lnProcessedamount != 0) && (lnProcessedamount > tnChargeabove))
                {
                    lnCgstamount = lnCgstamount + Math.Round((lnProcessedamount * lnCgstrate) / 100, 2);
                    lnSgstamount = lnSgstamount + Math.Round((lnProcessedamount * lnSgstrate) / 100, 2);
                    lnIgstamount = lnIgstamount + Math.Round((lnProcessedamount * lnIgstrate) / 100, 2);
                    lnUgstamount = lnUgstamount + Math.Round((lnProcessedamount * lnUgstrate) / 100, 2);
                    lnGsttotal = lnGsttotal + lnCgstamount + lnSgstamount + lnIgstamount + lnUgstamount;

                    loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + lcPreviousfilter + "@@" + (lnProcessedamount + lnGsttotal).ToString() + StringTable.ReadString(487790) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[ltMainbenefits.Rows.Count - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                }
                // This test adds the threshold check to the offset line. Because lntotalamount
                // equals lnProcessedamount, the effective condition matches the one for the client
                // line.
                if ((lntotalamount != 0) && (lntotalamount > tnChargeabove))
                {
                    loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcOffsetaccount + "@@" + lntotalamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[ltMainbenefits.Rows.Count - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                }
                // The GST amounts can only be nonzero if the block above ran, since they were
                // reset when the last group began. So these lines follow the same threshold as the
                // client line.
                if (lnCgstamount != 0)
                {
                    loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcCgstoffsetaccount + "@@" + lnCgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[ltMainbenefits.Rows.Count - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                }
                if (lnSgstamount != 0)
                {
                    loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcSgstoffsetaccount + "@@" + lnSgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[ltMainbenefits.Rows.Count - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                }
                if (lnIgstamount != 0)
                {
                    loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcIgstoffsetaccount + "@@" + lnIgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[ltMainbenefits.Rows.Count - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                }
                if (lnUgstamount != 0)
                {
                    loWriter.WriteLine(lcBatch_number_tagline + "@@" + tdJournaldate.ToString(StringTable.ReadString(435)) + "@@" + tcExchcode + "@@" + tnSpecialvallan.ToString() + "@@" + tcSpecialbooktypecode + "@@" + lcPrevidusschfilter + "@@" + tcSpecialjv + "@@" + tcUgstoffsetaccount + "@@" + lnUgstamount.ToString() + StringTable.ReadString(487710) + tcNarrationline1 + "@@" + tcNarrationline2 + "@@" + tcNarrationline3 + "@@" + tcNarrationline4 + ", Tran Date:" + Convert.ToString(ltMainbenefits.Rows[ltMainbenefits.Rows.Count - 1]["bd_entrydate"]) + ",Basis :" + ((tnAngleselection == 2) ? "MFSS" : "MFSE") + ",Service Type:AMC");
                }
                // The counter table is cleared and reused for a second lookup, which now includes
                // lnbatchnumber, the last number used. If that lookup returns no rows, the method
                // returns null and does not report the file it has written; the writer is disposed
                // first.
                ltblTaxdetails.Clear();
                lcSqlstring = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                lcSqlstring = lcSqlstring + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + Escapeliteral(tcSeriescode) + StringTable.ReadString(487441) + Escapeliteral(tcSeriestag) + StringTable.ReadString(487436) + lnbatchnumber.ToString() + StringTable.ReadString(1437464);
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                int Batch_number_len = loLdcommon.moDataadapter.Fill(ltblTaxdetails);
                if (ltblTaxdetails.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Serial Number for Batch";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loWriter != null)
                    {
                        loWriter.Dispose();
                    }
                    if (ltMainbenefits != null)
                    {
                        ltMainbenefits.Dispose();
                        ltMainbenefits = null;
                    }
                    if (ltblTaxdetails != null)
                    {
                        ltblTaxdetails.Dispose();
                        ltblTaxdetails = null;
                    }
                    if (loSetupdetails != null)
                    {
                        loSetupdetails.Dispose();
                        loSetupdetails = null;
                    }
                    if (ltblBrokerage != null)
                    {
                        ltblBrokerage.Dispose();
                        ltblBrokerage = null;
                    }
                    return null;
                }

                // Close flushes the buffered lines to disk. The later Dispose call on the same
                // writer does nothing further.
                if (loWriter != null)
                {
                    loWriter.Close();
                }

                // The path is set only after all lookups have succeeded, so callers see a file
                // path only when the whole run completed.
                tcOutputfile = lcFilename;
                // A projection of the filtered rows onto three columns, under a table name taken
                // from a fragment. With distinct false, a key that appears in several rows appears
                // that many times here. ToTable builds a new table, so disposing ltMainbenefits
                // afterwards leaves this result intact.
                tblClientmaster = ltMainbenefits.DefaultView.ToTable(StringTable.ReadString(1437521), false, StringTable.ReadString(12925), "su_fm_pk_code", "bd_amcetype");
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loWriter != null)
                {
                    loWriter.Dispose();
                }
                if (ltMainbenefits != null)
                {
                    ltMainbenefits.Dispose();
                    ltMainbenefits = null;
                }
                if (ltblTaxdetails != null)
                {
                    ltblTaxdetails.Dispose();
                    ltblTaxdetails = null;
                }
                if (loSetupdetails != null)
                {
                    loSetupdetails.Dispose();
                    loSetupdetails = null;
                }
                // The message carries the row count of the unfiltered table, including the rows
                // removed by the filter. The file path is returned in tcOutputfile, not here.
                loLdcommon.gcErrormessage = "File saved to :" + ltblBrokerage.Rows.Count.ToString();
                // The returned table is not disposed here, so the caller owns it.
                return ltblBrokerage;

            }
            catch (Exception ex)
            {
                string lcRefLineNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "\\:line\\s\\d+$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "\\:line\\s\\d+$").Index > 0)
                    {
                        lcRefLineNo = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }
                // Code /ODBC/750, the exception message and this method's name are combined into
                // gcErrormessage, which is what the caller sees after the null return.
                loLdcommon.gcErrormessage = "/ODBC/750: " + ex.Message + Environment.NewLine + "On " + System.Reflection.MethodBase.GetCurrentMethod().Name + "(CodeLine: " + lcRefLineNo;
                // The last assembled query is logged, so the log shows whichever statement was
                // being built or run when the failure happened.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns. It disposes the adapter and the
                // caller's connection and clears both fields, so loLdcommon needs a new open
                // connection before its next use.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            
        }

        /// <summary>
        /// Builds a status table of per-client report files. It reads the client rows from an XML
        /// file and fetches the existing status rows. It then adds one row for each client key not
        /// already present, with the expected PDF path and a flag saying whether that file exists.
        /// On success it returns a copy of the table; on failure it returns null with the reason in
        /// gcErrormessage.
        /// </summary>
        public DataTable Interestdigitalclifilter(DateTime tdTransactiondate,
            Ldcommon.ldclasslibrary loLdcommon,
            int tnAngleselection, int tnDatasessionid,
            string tcClientfilter, string tcClientnamefilter,
            string tcDigitalprovider, string tcFilepath,
            int tnPrintonlybounced, int tnPrintonlyFailures,
            LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter,
            string tcFosettlementfilter, int tnIgnoreeconfirm,
            int tnIgnoreFamily, int tnMergecontract,
            int tnEntirecontract, double tnStartcontractno,
            double tnEndcontractno, string tcContractselfilter,
            int tnIgnoresubbroker, string tcSpanIntxmlfile)
        {
            // Declared outside the try block so the catch block can log the query text; it is set
            // to null once the fetch has succeeded.
            string lcsqlstring = null;

            try
            {
                // As in the voucher routine, the connection must arrive already open, and the
                // finally block disposes it even on this early return.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "/ODBC/700: Datasession is not expired and sql connection is closed...So cannot proceed";
                    return null;
                }
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "/ODBC/741: Invalid invocation.Invoking 32Bit App from 64Bit OS is restricted.CheckNow!http://helpdocs.vendor.example/K9zyNd_Invoking_32bit_app_from_64_BitOs_was_not_allowed.html";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // A missing XML file stops the run; the message names the path that was checked.
                if (File.Exists(tcSpanIntxmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "XMl file " + tcSpanIntxmlfile + " not found for SPAN Initialisation.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                DataTable ltblxchinfo = new DataTable();
                // The XML rows are the list of clients to check. An empty file is reported as
                // "Cannot determine path for client reports".
                XmlReadMode lnReadTest = ltblxchinfo.ReadXml(tcSpanIntxmlfile);
                if (ltblxchinfo.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Cannot determine path for client reports";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (ltblxchinfo != null)
                    {
                        ltblxchinfo.Dispose();
                        ltblxchinfo = null;
                    }
                    return null;
                }

                DataTable ltblStatus = new DataTable();
                // This query is built entirely from fixed fragments and carries no runtime values,
                // so it returns the same set of rows whatever arguments are passed.
                lcsqlstring = StringTable.ReadString(983067);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983132);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983195);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983260);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983325);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983392);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983461);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983526);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983593);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983662);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983729);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983790);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983857);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983920);
                lcsqlstring = lcsqlstring + StringTable.ReadString(983987);
                lcsqlstring = lcsqlstring + StringTable.ReadString(984056);
                lcsqlstring = lcsqlstring + StringTable.ReadString(984101);
                lcsqlstring = lcsqlstring + StringTable.ReadString(984162);
                lcsqlstring = lcsqlstring + StringTable.ReadString(984223);
                lcsqlstring = lcsqlstring + StringTable.ReadString(984294);
                lcsqlstring = lcsqlstring + StringTable.ReadString(617242);
                lcsqlstring = lcsqlstring + StringTable.ReadString(984355);

                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcsqlstring, loLdcommon.gcConn);
                int ComitLen = loLdcommon.moDataadapter.Fill(ltblStatus);
                // Making su_fm_qa_code the primary key is what allows Rows.Find below. If fetched
                // rows hold duplicate or null values in that column, setting the key throws, and
                // the run ends in the catch block.
                ltblStatus.PrimaryKey = new DataColumn[] { ltblStatus.Columns["su_fm_qa_code"] };



                // A row is added for an XML client only when its key is not already a status key.
                // Each new row stores that same key as su_fm_qa_code, so a later XML row with a
                // repeated key is found and skipped. The result is one status row per key.
                for (int i = 0; i <= ltblxchinfo.Rows.Count - 1; i++)
                {
                    if (ltblStatus.Rows.Find(new object[] { ltblxchinfo.Rows[i][StringTable.ReadString(12925)] }) == null)
                    {
                        string lcClientfilepath = string.Empty;
                        // The path is tcFilepath, then EPostalClientReports, then the transaction
                        // date as dd-MM-yyyy, then the trimmed key plus ".pdf". For example,
                        // D:\out with key " C001 " gives
                        // D:\out\EPostalClientReports\dd-MM-yyyy\C001.pdf. tcFilepath should not
                        // end in a backslash, or the path gets a doubled separator.
                        lcClientfilepath = tcFilepath + @"\EPostalClientReports\" + tdTransactiondate.ToString("dd-MM-yyyy") + "\\" + System.Convert.ToString(ltblxchinfo.Rows[i][StringTable.ReadString(12925)]).Trim() + ".pdf";
                        DataRow ltblStatusadd = ltblStatus.NewRow();
                        // Firm number and financial year come from loLdcommon, and the client key
                        // and su_fm_pk_code come from the XML row.
                        ltblStatusadd[StringTable.ReadString(984436)] = loLdcommon.gcFirmnumber;
                        ltblStatusadd["su_fm_qf_code"] = loLdcommon.gcFinancialyear;
                        ltblStatusadd["su_fm_qa_code"] = ltblxchinfo.Rows[i][StringTable.ReadString(12925)];
                        ltblStatusadd[StringTable.ReadString(984468)] = ltblxchinfo.Rows[i]["su_fm_pk_code"];
                        ltblStatusadd["rowidtype"] = "STATUS_PROFILE";
                        ltblStatusadd[StringTable.ReadString(984511)] = tdTransactiondate;
                        // Blank text and zero numbers fill the columns that have no source value
                        // at this point.
                        ltblStatusadd[StringTable.ReadString(619651)] = "";
                        ltblStatusadd[StringTable.ReadString(619679)] = "";
                        ltblStatusadd[StringTable.ReadString(984530)] = 0;
                        ltblStatusadd[StringTable.ReadString(12802)] = lcClientfilepath;
                        ltblStatusadd[StringTable.ReadString(984553)] = "";
                        ltblStatusadd[StringTable.ReadString(984566)] = "";
                        // Some columns are copied from identically named XML columns, while others
                        // are read from differently named XML columns. Renaming any of them in the
                        // XML file breaks the copy with an exception.
                        ltblStatusadd[StringTable.ReadString(984585)] = ltblxchinfo.Rows[i][StringTable.ReadString(984585)];
                        ltblStatusadd[StringTable.ReadString(984602)] = ltblxchinfo.Rows[i][StringTable.ReadString(984621)];
                        ltblStatusadd[StringTable.ReadString(984638)] = ltblxchinfo.Rows[i][StringTable.ReadString(984651)];
                        ltblStatusadd[StringTable.ReadString(984668)] = 0;
                        ltblStatusadd[StringTable.ReadString(984687)] = ltblxchinfo.Rows[i][StringTable.ReadString(984700)];
                        ltblStatusadd[StringTable.ReadString(984715)] = ltblxchinfo.Rows[i]["bd_amcetype"];
                        ltblStatusadd[StringTable.ReadString(984730)] = ltblxchinfo.Rows[i][StringTable.ReadString(984730)];
                        // The flag reflects whether the PDF exists at the moment of this call. A
                        // file created later is not seen until the method is run again.
                        if (File.Exists(lcClientfilepath))
                        {
                            ltblStatusadd[StringTable.ReadString(984745)] = StringTable.ReadString(984768);
                        }
                        else
                        {
                            ltblStatusadd[StringTable.ReadString(984745)] = StringTable.ReadString(984783);
                        }

                        // Rows.Add enforces the primary key. Because Find returned null for this
                        // key, the add cannot collide with an existing row.
                        ltblStatus.Rows.Add(ltblStatusadd);
                    }
                }


                // The connection is closed here before the result is built; the finally block then
                // disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcsqlstring = null;

                if (ltblxchinfo != null)
                {
                    ltblxchinfo.Dispose();
                    ltblxchinfo = null;
                }

                // With no filter or sort on the view, ToTable returns a plain copy holding both
                // the fetched rows and the added rows. ltblStatus itself is left undisposed.
                return ltblStatus.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // Same line-number extraction as in the voucher routine: the text after the first
                // ":line " is kept only when the trace ends in ":line N".
                string lcRefLineNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "\\:line\\s\\d+$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "\\:line\\s\\d+$").Index > 0)
                    {
                        lcRefLineNo = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "/ODBC/750: " + ex.Message + Environment.NewLine + "On " + System.Reflection.MethodBase.GetCurrentMethod().Name + "(CodeLine: " + lcRefLineNo;
                // The query text is logged only if the failure happened before it was cleared,
                // that is, during or before the fetch.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcsqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Same cleanup as the voucher routine. The adapter and the caller's connection are
                // disposed and both fields cleared on every exit.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
