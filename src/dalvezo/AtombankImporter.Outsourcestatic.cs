/*
 * Builds a result table from an Oracle database by putting together a long SQL text from
 * string-table entries and filling a DataTable with it. Outsourcestatic first checks the shared
 * connection, the process bitness and the date order. It then reads settlement rows for two dates
 * through loLdAddon and turns their statuses into four contract-note SQL fragments. A check query
 * picks one of two query layouts, and the firm filters, those fragments and an optional client
 * filter are spliced into it; the outcome text is left in loLdcommon.gcErrormessage. ReadQueryText
 * joins string-table entries in order and supplies most of the SQL text. The connection and
 * adapter held by loLdcommon are disposed and cleared on every exit, so each call needs a newly
 * opened connection.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Resources;
namespace dalvezo;

public partial class AtombankImporter : Business.BllDisposable
{

    /// <summary>
    /// Returns null on every failure, with the reason in loLdcommon.gcErrormessage, and returns a
    /// table on success. Preconditions: loLdcommon.gcConn must be open and tdTranlessdate must be
    /// strictly earlier than tdTransactiondate. Because the finally block disposes the connection
    /// and sets it to null, the caller cannot reuse gcConn after this call returns, whatever the
    /// outcome.
    /// </summary>
    public DataTable Outsourcestatic(DateTime tdTransactiondate, DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcImportClientList, LdAddon.ldclasslibrary loLdAddon)
    {


        // lsSQLQuery starts as null and always holds the last SQL text assigned. The catch block
        // passes it to the error log, so a failure shows the query that was being built or run, or
        // null if the failure came before any SQL was built.
        string lsSQLQuery = null;
        string lsSQLQuery1 = string.Empty;
        string lsSQLQuery2 = string.Empty;
        string lsSQLQuery3 = string.Empty;
        string lsSQLQuery4 = string.Empty;
        string lsSQLQuery5 = string.Empty;
        string lsSQLQuery6 = string.Empty;
        DataTable loDatatable;
        bool lbIsFirstrecord = false;
        bool lbIsFirstrecord1 = false;


        try
        {
            // A closed connection returns at once without closing anything. The finally block
            // still disposes gcConn.
            if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(1);
                return null;
            }
            // A 32-bit process running on a 64-bit operating system is rejected before any
            // database work takes place.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(205);
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            //Validate dates
            if (tdTranlessdate >= tdTransactiondate)
            {
                // Equal dates are rejected as well. For example, passing the same day for both
                // arguments ends here.
                loLdcommon.gcErrormessage = StringTable.ReadString(754070);
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            loDatatable = new DataTable();
            // Reads the settlement rows for the later date, tdTransactiondate. The call reports
            // success through gcErrormessage, not through its return value.
            loDatatable = loLdAddon.getSettlementmaster(tnDatasessionid, 9, string.Empty, string.Empty, 0, tdTransactiondate, loLdcommon);
            // Success means the first two characters of gcErrormessage match a string-table entry.
            // On failure the message written by getSettlementmaster is left as it is for the
            // caller.
            if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.ReadString(502244))
            {
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                loDatatable?.Dispose();
                return null;
            }
            // No settlement rows for the transaction date is an error. The second read below has
            // no matching row-count check.
            if (loDatatable.Rows.Count == 0)
            {
                loLdcommon.gcErrormessage = StringTable.ReadString(754193);
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                loDatatable?.Dispose();
                return null;
            }

            if (tcImportClientList != "")
            {
                // Single quotes in the client list are doubled first, as SQL string literals need,
                // and the second replacement runs afterwards, so its output is not escaped again.
                // An empty list leaves lsSQLQuery6 empty, and no client filter reaches the query.
                lsSQLQuery6 = StringTable.ReadString(754306) + tcImportClientList.Replace("'", "''").Replace(StringTable.ReadString(30982), StringTable.ReadString(754365)) + StringTable.ReadString(31026);
            }
            lbIsFirstrecord = false;
            lbIsFirstrecord1 = false;
            string NEW_CONTRACT_NOTE_SD = string.Empty;
            string OLD_CONTRACT_NOTE_SD = string.Empty;
            string NEW_CONTRACT_NOTE_SD_MISC = string.Empty;
            string OLD_CONTRACT_NOTE_SD_MISC = string.Empty;

            // Sorts each settlement row by its NSTATUS into the NEW or OLD fragment. Rows with one
            // of the three listed statuses go to NEW; every other status goes to OLD.
            for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
            {
                if (Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754441) | Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754446) | Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754451))
                {
                    // The flag picks the opening entry for the first row and the separator entry
                    // for every later row. Trace with rows A(new), B(old), C(new): NEW = 13103 +
                    // A's parts + 13149 + C's parts, and OLD = 13103 + B's parts. Each is closed
                    // once after the loop.
                    if (lbIsFirstrecord)
                    {
                        NEW_CONTRACT_NOTE_SD += StringTable.ReadString(13149);
                    }
                    else
                    {
                        NEW_CONTRACT_NOTE_SD += StringTable.ReadString(13103);
                    }
                    NEW_CONTRACT_NOTE_SD += StringTable.ReadString(754456) + Convert.ToString(loDatatable.Rows[i]["CNTS_REF"]) + StringTable.ReadString(582912);
                    NEW_CONTRACT_NOTE_SD += StringTable.ReadString(754514) + Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) + StringTable.ReadString(582912);
                    NEW_CONTRACT_NOTE_SD += StringTable.ReadString(754549) + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i]["NSERVICETAXAPPL"])) + StringTable.ReadString(5720);
                    lbIsFirstrecord = true;
                }
                else
                {
                    if (lbIsFirstrecord1)
                    {
                        OLD_CONTRACT_NOTE_SD += StringTable.ReadString(13149);
                    }
                    else
                    {
                        OLD_CONTRACT_NOTE_SD += StringTable.ReadString(13103);
                    }
                    OLD_CONTRACT_NOTE_SD += StringTable.ReadString(754597) + Convert.ToString(loDatatable.Rows[i]["CNTS_REF"]) + StringTable.ReadString(582912);
                    OLD_CONTRACT_NOTE_SD += StringTable.ReadString(754634) + Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) + StringTable.ReadString(582912);
                    OLD_CONTRACT_NOTE_SD += StringTable.ReadString(754665) + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i]["NSERVICETAXAPPL"])) + StringTable.ReadString(5720);
                    lbIsFirstrecord1 = true;
                }
            }

            // When no row went to a side, that side gets a fixed default entry and no closing
            // entry, because its flag is still false. This keeps the spliced SQL complete even
            // with no matching rows.
            if (NEW_CONTRACT_NOTE_SD == string.Empty)
            {
                NEW_CONTRACT_NOTE_SD += StringTable.ReadString(754834);
            }
            if (OLD_CONTRACT_NOTE_SD == string.Empty)
            {
                OLD_CONTRACT_NOTE_SD += StringTable.ReadString(754696);
            }
            // The closing entry is added only after at least one row was written, so it pairs with
            // the opening entry from the loop.
            if (lbIsFirstrecord)
            {
                NEW_CONTRACT_NOTE_SD += StringTable.ReadString(5720);
            }
            if (lbIsFirstrecord1)
            {
                OLD_CONTRACT_NOTE_SD += StringTable.ReadString(5720);
            }

            // Clears the first table's rows before the reference is replaced by the result for the
            // earlier date, tdTranlessdate.
            loDatatable.Clear();
            loDatatable = loLdAddon.getSettlementmaster(tnDatasessionid, 9, string.Empty, string.Empty, 0, tdTranlessdate, loLdcommon);
            // Same success test as before. A failure here returns without setting a message of its
            // own, so the message from getSettlementmaster is kept.
            if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.ReadString(502244))
            {
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }

            // The flags are reset so that the MISC fragments get their own opening entry rather
            // than a separator.
            lbIsFirstrecord = false;
            lbIsFirstrecord1 = false;
            for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
            {
                // Only ten status values are considered; rows with any other status are skipped
                // entirely. The two-character operators and the single-character operators combine
                // into one boolean result here.
                if ((Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754441) || Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754984) |
                    Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754989) | Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754994) |
                    Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754999) | Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(755004) |
                    Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(755009) | Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(755014) |
                    Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(755019) | Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(755024)))
                {
                    // Within the accepted set, the 754441 status goes to the NEW MISC fragment,
                    // using the same entries as the NEW fragment above. The other nine go to OLD
                    // MISC, using the OLD entries.
                    if (Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) == StringTable.ReadString(754441))
                    {
                        if (lbIsFirstrecord)
                        {
                            NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(13149);
                        }
                        else
                        {
                            NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(13103);
                        }
                        NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754456) + Convert.ToString(loDatatable.Rows[i]["CNTS_REF"]) + StringTable.ReadString(582912);
                        NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754514) + Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) + StringTable.ReadString(582912);
                        NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754549) + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i]["NSERVICETAXAPPL"])) + StringTable.ReadString(5720);
                        lbIsFirstrecord = true;
                    }
                    else
                    {
                        if (lbIsFirstrecord1)
                        {
                            OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(13149);
                        }
                        else
                        {
                            OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(13103);
                        }
                        OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754597) + Convert.ToString(loDatatable.Rows[i]["CNTS_REF"]) + StringTable.ReadString(582912);
                        OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754634) + Convert.ToString(loDatatable.Rows[i]["NSTATUS"]) + StringTable.ReadString(582912);
                        OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754665) + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i]["NSERVICETAXAPPL"])) + StringTable.ReadString(5720);
                        lbIsFirstrecord1 = true;
                    }
                }
            }

            // As in the first pass, an empty side gets its default entry. If the earlier date has
            // no rows at all, both MISC fragments end up as defaults with no closing entry.
            if (NEW_CONTRACT_NOTE_SD_MISC == string.Empty)
            {
                NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754834);
            }
            if (OLD_CONTRACT_NOTE_SD_MISC == string.Empty)
            {
                OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(754696);
            }

            if (lbIsFirstrecord)
            {
                NEW_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(5720);
            }
            if (lbIsFirstrecord1)
            {
                OLD_CONTRACT_NOTE_SD_MISC += StringTable.ReadString(5720);
            }


            DataTable loCheckTable = new DataTable();
            // Five firm-filter fragments, each made from its own prefix, the firm number from
            // loLdcommon and a shared closing entry. The firm number is inserted into the SQL text
            // as it stands.
            lsSQLQuery1 += StringTable.ReadString(755029) + loLdcommon.gcFirmnumber + StringTable.ReadString(31026);
            lsSQLQuery2 += StringTable.ReadString(755070) + loLdcommon.gcFirmnumber + StringTable.ReadString(31026);
            lsSQLQuery3 += StringTable.ReadString(755117) + loLdcommon.gcFirmnumber + StringTable.ReadString(31026);
            lsSQLQuery4 += StringTable.ReadString(755194) + loLdcommon.gcFirmnumber + StringTable.ReadString(31026);
            lsSQLQuery5 += StringTable.ReadString(755251) + loLdcommon.gcFirmnumber + StringTable.ReadString(31026);

            lsSQLQuery = string.Empty;
            // The check query ends with firm filter 3. Its first row decides which layout the main
            // query uses.
            lsSQLQuery += ReadQueryText(403064, 755304, 755367, 755442);
            lsSQLQuery += lsSQLQuery3;

            loLdcommon.moDataadapter = new OracleDataAdapter(lsSQLQuery, loLdcommon.gcConn);
            loLdcommon.moDataadapter.Fill(loCheckTable);

            DataTable loDataTable = new DataTable();
            lsSQLQuery = string.Empty;
            // The method reads the first row of the check result, taking the column named by entry
            // 755523. A value of zero selects the first layout; any other value selects the
            // second.
            if (Convert.ToDouble(loCheckTable.Rows[0][StringTable.ReadString(755523)]) == 0d)
            {
                lsSQLQuery += ReadQueryText(755550, 755635, 755724, 755813);
                lsSQLQuery += ReadQueryText(755930, 756021, 756052, 756149, 756250, 756351, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(756566, 756021, 756052, 756149, 756250, 756635, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(756740, 756021, 756795, 756149, 756250, 756892, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(756997, 756021, 756795, 756149, 756250, 757060, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(757165, 756021, 756052, 756149, 756250, 757220, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(757384, 756021, 757447, 756149, 756250, 757220, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(757544, 756021, 756052, 756149, 757609, 756250, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(757870, 756021, 757941, 756149, 756250, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(758105, 756021, 758178, 756149, 756250, 757220, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(758275, 756021, 758178, 756149, 757609, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(758599, 756021, 758672, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(758775, 758838, 756021, 756795, 756149, 756250, 757220, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(758897, 756021, 756795, 756149, 757609, 756250, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(758960, 756021, 759017, 756149, 756250, 756351, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(759114, 756021, 759017, 756149, 756250, 756635, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(759181, 756021, 759017, 756149, 756250, 757220, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(759240, 756021, 759307, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(759471, 756021, 759532, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(759696, 756021, 759751, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(759915, 756021, 759970, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(760134, 756021, 760189, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(760353, 756021, 760408, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(760572, 756021, 760627, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(760791, 756021, 760846, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(761010, 756021, 761065, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(761229, 756021, 761284, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(761448, 756021, 761503, 756149, 758340, 758433, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(761667, 756021, 761722, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(761825, 761894, 761927, 762097, 762202, 762374, 396678, 413015);
                lsSQLQuery += ReadQueryText(762407, 761894, 762474, 762646, 762097, 762751, 762374, 396678, 413015);
                lsSQLQuery += ReadQueryText(762917, 762990);
                // From here on, the layout splices the parts in a fixed order: firm filter 1 with
                // OLD, firm filter 2 with NEW, firm filter 1 with OLD MISC, firm filter 2 with NEW
                // MISC, then filter 5, then filter 4 followed by the client filter.
                lsSQLQuery += ReadQueryText(751357, 763005, 763084, 763161, 763238, 763376, 763459, 763532, 763585, 763638, 763697, 763820);
                // In this layout, extra entries separate each firm filter from its contract-note
                // fragment.
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery1 + StringTable.ReadString(763981);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(764066) + OLD_CONTRACT_NOTE_SD;
                lsSQLQuery += ReadQueryText(764133, 764238, 764339, 764458, 751357, 764479, 764562, 764643, 763238, 763376, 764724, 5887, 764801, 764890, 6504, 6469, 764925, 764982, 763638, 763697, 765071);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery2 + StringTable.ReadString(765227);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(765316) + NEW_CONTRACT_NOTE_SD;
                lsSQLQuery += ReadQueryText(765387, 765496, 765601, 764458, 751357, 763005, 763084, 763161, 763238, 763376, 763459, 763532, 763585, 765728, 763697, 763820);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery1 + StringTable.ReadString(763981);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(764066) + OLD_CONTRACT_NOTE_SD_MISC;
                lsSQLQuery += ReadQueryText(764133, 764238, 764339, 764458, 751357, 764479, 764562, 764643, 763238, 763376, 764724, 5887, 765787, 764890, 6504, 6469, 764925, 764982, 765728, 763697, 765071);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery2 + StringTable.ReadString(765227);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(765316) + NEW_CONTRACT_NOTE_SD_MISC;
                lsSQLQuery += ReadQueryText(765387, 765496, 765601, 765874, 765963);
                lsSQLQuery += lsSQLQuery5;
                lsSQLQuery += ReadQueryText(766058, 766155);
                // lsSQLQuery6 is empty when no client list was given, so the query is not narrowed
                // by client.
                lsSQLQuery = lsSQLQuery + lsSQLQuery4 + lsSQLQuery6;
                lsSQLQuery += ReadQueryText(766228, 766247, 766304, 766363, 766422, 766495, 766548);
            }
            else
            {
                // This layout has the same head and tail as the first one and splices the same
                // parts in the same order.
                lsSQLQuery += ReadQueryText(755550, 755635, 755724, 755813);
                lsSQLQuery += ReadQueryText(755930, 756021, 766613, 756149, 756250, 766710, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(766815, 756021, 766880, 756149, 756250, 766710, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(766977, 756021, 766613, 756149, 756250, 757609, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767040, 756021, 766880, 756149, 756250, 757609, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767113, 756021, 767184, 756250, 756149, 766710, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767281, 756021, 767184, 756149, 756250, 757609, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767346, 756021, 767419, 756149, 756250, 766710, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767516, 756021, 767419, 756149, 757609, 756250, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767581, 756021, 767654, 756149, 756250, 766710, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767751, 756021, 767654, 756149, 757609, 756250, 757712, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767816, 756021, 761722, 756525, 396678, 396715);
                lsSQLQuery += ReadQueryText(767889, 751357, 763005, 763084, 763161, 763238, 763376, 763459, 763532, 763585, 763638, 763697, 763820);
                // Unlike the first layout, here the contract-note fragment follows the firm filter
                // directly, with no entries between them.
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery1 + OLD_CONTRACT_NOTE_SD;
                lsSQLQuery += ReadQueryText(767970, 768085, 768196, 768259, 764458, 751357, 764479, 764562, 764643, 763238, 763376, 764724, 5887, 765787, 764890, 6504, 6469, 764925, 764982, 763638, 763697, 765071);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery2 + NEW_CONTRACT_NOTE_SD;
                lsSQLQuery += ReadQueryText(765387, 765496, 765601, 764458, 751357, 763005, 763084, 763161, 763238, 763376, 763459, 763532, 763585, 765728, 763697, 763820);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery1 + OLD_CONTRACT_NOTE_SD_MISC;
                lsSQLQuery += ReadQueryText(768336, 768453, 768566, 768631, 764458, 751357, 764479, 764562, 764643, 763238, 763376, 764724, 5887, 765787, 764890, 6504, 6469, 764925, 764982, 765728, 763697, 765071);
                lsSQLQuery = lsSQLQuery + StringTable.ReadString(763968) + lsSQLQuery2 + NEW_CONTRACT_NOTE_SD_MISC;
                lsSQLQuery += ReadQueryText(768710, 768829, 768944, 769011, 765874, 765963);
                lsSQLQuery += lsSQLQuery5;
                lsSQLQuery += ReadQueryText(769092, 769187);
                lsSQLQuery = lsSQLQuery + lsSQLQuery4 + lsSQLQuery6;
                lsSQLQuery += ReadQueryText(766228, 766247, 766304, 766363, 766422, 766495, 766548);
            }

            // A new adapter replaces the one used for the check query, and
            // loLdcommon.moDataadapter points to it until the finally block disposes it.
            loLdcommon.moDataadapter = new OracleDataAdapter(lsSQLQuery, loLdcommon.gcConn);
            int lnrowsaffect = loLdcommon.moDataadapter.Fill(loDataTable);

            //Provide name to output table
            loDataTable.TableName = "FNOTRADERIGHT1";

            // On success the message is a string-table prefix followed by the row count. For
            // example, 42 rows give the prefix followed by "42".
            loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loDataTable.Rows.Count.ToString();

            if ((loLdcommon.gcConn.State == ConnectionState.Open))
            {
                loLdcommon.gcConn.Close();
            }

            // The two working tables are emptied and disposed before the result table is returned.
            // Only loDataTable leaves the method, as a copy made through its default view.
            lsSQLQuery = null;
            loCheckTable?.Rows?.Clear();
            loCheckTable?.Dispose();
            loDatatable?.Rows?.Clear();
            loDatatable?.Dispose();

            //Cleanup wherever finished
            return loDataTable.DefaultView.ToTable();
        }

        //Log eventual error
        catch (Exception ex)
        {
            // Takes the stack-trace text that starts six characters after the first occurrence of
            // "line", running to the end of the trace. Nothing is taken when "line" is missing or
            // sits at index 0.
            string lsPattern = string.Empty;
            if ((Regex.IsMatch(ex.StackTrace, "line")))
            {
                if ((Regex.Match(ex.StackTrace, "line").Index > 0))
                {
                    lsPattern = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6));
                }
            }
            // Builds the HTML error text from a fixed message, the exception message, the name of
            // this method found through reflection and the extracted stack-trace text.
            loLdcommon.gcErrormessage = "<B><font color=blue>An error occured while loading the Service Tax and Swachh Bharat Cess . <br> Please try after some time or fill up a call ticket.<br><br> The exact error encountered was - </font>" + ex.Message + Environment.NewLine + "MethodName - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + lsPattern;
            // The log entry gets the stack trace, the composed message and lsSQLQuery, so the SQL
            // in progress is recorded next to the error.
            loLdcommon.WriteToErrorLog("Outsourcestatic", ex.StackTrace, loLdcommon.gcErrormessage, "", "CLIENT NOT FOUND", lsSQLQuery);
            if ((loLdcommon.gcConn.State == ConnectionState.Open))
            {
                loLdcommon.gcConn.Close();
            }
            return null;
        }
        finally
        {
            // This block runs after every return, including the early ones. It disposes and clears
            // both the adapter and the connection that the callers share through loLdcommon.
            loLdcommon.moDataadapter?.Dispose();
            loLdcommon.moDataadapter = null;
            loLdcommon.gcConn?.Dispose();
            loLdcommon.gcConn = null;
        }
    }

    /// <summary>
    /// Joins the string-table entries in the order given, so ReadQueryText(a, b) equals
    /// ReadString(a) followed by ReadString(b). Repeating an id repeats its text, and calling it
    /// with no ids returns an empty string.
    /// </summary>
    private static string ReadQueryText(params int[] tnTextIds)
    {
        string lsText = string.Empty;
        foreach (int lnTextId in tnTextIds)
        {
            lsText += StringTable.ReadString(lnTextId);
        }
        return lsText;
    }

}
