/*
 * Builds one large Oracle query by joining numbered text fragments read from StringTable with the
 * caller's firm number, an optional branch list, an optional product filter and a transaction
 * date, then runs it and returns the rows as a DataTable. The shared Ldcommon.ldclasslibrary
 * object supplies the open connection and the filter settings, holds the data adapter while it
 * runs, and gets back a message: a row count on success or error text on failure. Failures return
 * null. The finally block disposes the adapter and the connection and sets both fields to null, so
 * the object needs a new connection before the next call.
 */
using System;
using System.Data;
using System.Runtime;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Resources;
namespace evlalia
{
    public partial class BrokerageReport : Business.BllDisposable
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, as in
        /// O'Neil becoming O''Neil. A null value stays null, and C# string concatenation then adds
        /// nothing for it.
        /// </summary>
        private static string QuoteSql(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

        /// <summary>
        /// Appends the fragments in the order their ids are given, so the argument order is the
        /// order of the text in the query. With no ids the input comes back unchanged.
        /// </summary>
        private static string AppendText(string tcSql, params int[] taIds)
        {
            foreach (int lnId in taIds)
            {
                tcSql += StringTable.ReadString(lnId);
            }
            return tcSql;
        }

        /// <summary>
        /// tnEntireproduct 0 inserts tcProductfilter, which must then be non-null. tnPreviousyear 0
        /// picks a single fragment, and any other value picks a block that embeds the firm number.
        /// tcCriteria is compared exactly, with case, against "Client".
        /// </summary>
        public DataTable getClientageing(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnEntireproduct, string tcProductfilter, string tcCriteria, int tnPreviousyear)
        {
            // Declared outside the try so the catch can log whatever query text was built before
            // the failure.
            string lcSql = null;

            try
            {
                // The caller must open the connection first. The finally block still disposes it
                // on this early return.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "DATABASE CONNECTION ERROR";
                    return null;
                }
                // On a 64-bit OS only a 64-bit process may continue. On a 32-bit OS this check is
                // skipped.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "We Cannot Run This Module In 32 bit Mode";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                DataTable loDt = new DataTable();

                // Both filters stay empty when gcBranchid is null, does not start with "H", or is
                // exactly "HO", and the query then has no branch restriction. An empty gcBranchid
                // makes Substring throw, and the catch handles that.
                string lcBranchfilter = string.Empty, lcdealerfilter = string.Empty;

                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                    {

                        if (loLdcommon.gcBranchid != "HO")
                        {
                            // gnSubho 1 builds a list from gaSubbranchho. Any other value
                            // restricts the query to the single gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {
                                lcBranchfilter = StringTable.ReadString(813473);

                                // Each entry is quoted and added after the opening fragment.
                                // Fragment 13149 goes between entries while the next entry is not
                                // blank, and ")" closes the list at the first blank entry or after
                                // the last one. For {"B1","B2",""} the result is the opener, 'B1',
                                // the separator, 'B2', then ")" and the loop stops.
                                for (int branch = 0; branch <= loLdcommon.gaSubbranchho.Length - 1; branch++)
                                {
                                    lcBranchfilter = lcBranchfilter + " '" + QuoteSql(loLdcommon.gaSubbranchho[branch]) + "'";

                                    if (branch + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[branch + 1].Trim() != string.Empty)
                                        {
                                            lcBranchfilter += StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcBranchfilter += ")";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchfilter += ")";
                                    }
                                }


                                // Only the first flag set, in this order, picks the column:
                                // family, subfamily, sub_brok, subleader, introducer. Otherwise it
                                // is relmanager, which the outer condition guarantees is the flag
                                // set. Every code in gaSubbranchcode is compared against that
                                // column.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1)
                                {
                                    int kk = 0;
                                    lcdealerfilter += " and (";
                                    for (kk = 0; kk <= loLdcommon.gaSubbranchcode.Length - 1; kk++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcdealerfilter = lcdealerfilter + "  b.family = '" + QuoteSql(loLdcommon.gaSubbranchcode[kk]) + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcdealerfilter = lcdealerfilter + "  b.subfamily = '" + QuoteSql(loLdcommon.gaSubbranchcode[kk]) + "'";
                                        }

                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcdealerfilter = lcdealerfilter + "  b.sub_brok = '" + QuoteSql(loLdcommon.gaSubbranchcode[kk]) + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcdealerfilter = lcdealerfilter + "  b.subleader = '" + QuoteSql(loLdcommon.gaSubbranchcode[kk]) + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcdealerfilter = lcdealerfilter + "  b.introducer = '" + QuoteSql(loLdcommon.gaSubbranchcode[kk]) + "'";
                                        }
                                        else
                                        {
                                            lcdealerfilter = lcdealerfilter + "  b.relmanager = '" + QuoteSql(loLdcommon.gaSubbranchcode[kk]) + "'";
                                        }
                                        // Ends the list the same way as the branch loop: a
                                        // separator while the next code is non-blank, otherwise
                                        // ")" and stop.
                                        if (kk + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[kk + 1].Trim() != string.Empty)
                                            {
                                                lcdealerfilter += StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                lcdealerfilter += ")";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcdealerfilter += ")";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The fragment ends with an opening quote, and the code adds the
                                // quoted branch code and the closing quote.
                                lcBranchfilter = StringTable.ReadString(1614882) + QuoteSql(loLdcommon.gcBranchcode) + "'";
                            }

                        }

                    }

                }



                lcSql = string.Empty;

                lcSql = AppendText(lcSql, 1614931, 1614982);

                // The non-zero case adds the firm number and the branch filter twice, each between
                // its own fragments.
                if (tnPreviousyear == 0)
                {
                    lcSql += StringTable.ReadString(560115);
                }
                else
                {
                    lcSql += StringTable.ReadString(1615099);
                    lcSql = lcSql + StringTable.ReadString(1615136) + QuoteSql(loLdcommon.gcFirmnumber) + "'" + lcBranchfilter;
                    lcSql += StringTable.ReadString(1615296);
                    lcSql = lcSql + StringTable.ReadString(1615349) + QuoteSql(loLdcommon.gcFirmnumber) + "'" + lcBranchfilter;
                    lcSql += StringTable.ReadString(1615557);
                }

                // The filter text goes in as given, with "productid" renamed to "pmkcode" and a
                // closing parenthesis added. A null filter makes Replace throw, which ends in the
                // catch.
                if (tnEntireproduct == 0)
                {
                    lcSql = lcSql + "   " + tcProductfilter.Replace("productid", "pmkcode") + ") ";
                }

                lcSql = AppendText(lcSql, 1417731, 1615720, 1615763, 1615836, 1615941, 1616042, 1616157, 1616210, 1616281, 1616413, 1616536, 1616684, 1616862);

                // The same branch list is reused here, with each occurrence of fragment 896431
                // replaced by fragment 1617050. An empty filter stays empty.
                lcSql = lcSql + StringTable.ReadString(1616971) + QuoteSql(loLdcommon.gcFirmnumber) + "'" + lcBranchfilter.Replace(StringTable.ReadString(896431), StringTable.ReadString(1617050));

                if (tnEntireproduct == 0)
                {
                    // This is the second product insertion, and here "productid" becomes fragment
                    // 1617164 instead of "pmkcode".
                    lcSql = lcSql + StringTable.ReadString(1617093) + tcProductfilter.Replace("productid", StringTable.ReadString(1617164)) + ") ";
                }

                lcSql = AppendText(lcSql, 1401378, 1422596, 1615763, 1617221, 1617314, 13730);

                // The date is written as a four-digit year, a two-digit month and a two-digit day
                // joined by hyphens. The surrounding fragments supply any quoting around it. After
                // this single insertion come four groups, each a separator fragment followed by
                // two dated pieces, giving nine date insertions in all.
                lcSql = lcSql + StringTable.ReadString(1617407) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1617528);
                lcSql += StringTable.ReadString(1617583);
                lcSql = lcSql + StringTable.ReadString(1617632) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1617755);
                lcSql = lcSql + StringTable.ReadString(1617814) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1617935);
                lcSql += StringTable.ReadString(1617996);
                lcSql = lcSql + StringTable.ReadString(1618045) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1618168);
                lcSql = lcSql + StringTable.ReadString(1617814) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1618227);
                lcSql += StringTable.ReadString(1618290);
                lcSql = lcSql + StringTable.ReadString(1618045) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1618339);
                lcSql = lcSql + StringTable.ReadString(1617814) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1618400);
                lcSql += StringTable.ReadString(1618463);
                lcSql = lcSql + StringTable.ReadString(1618045) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1618512);
                lcSql = lcSql + StringTable.ReadString(1617814) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(1618573);

                lcSql = AppendText(lcSql, 1618636, 220907, 1618685, 1618734);

                // Any other value, null included, selects the second set of three fragments.
                if (tcCriteria == "Client")
                {
                    lcSql = AppendText(lcSql, 1618810, 1618903, 1619147);
                }
                else
                {
                    lcSql = AppendText(lcSql, 1619359, 1619452, 1619696);
                }

                // Makes the same choice as the earlier previous-year branch, but embeds only the
                // firm number, without the branch filter.
                if (tnPreviousyear == 0)
                {
                    lcSql += StringTable.ReadString(560115);
                }
                else
                {
                    lcSql += StringTable.ReadString(1615099);
                    lcSql = lcSql + StringTable.ReadString(1619908) + QuoteSql(loLdcommon.gcFirmnumber) + "'";
                    lcSql += StringTable.ReadString(1620027);
                    lcSql = lcSql + StringTable.ReadString(1620086) + QuoteSql(loLdcommon.gcFirmnumber) + "'";
                    lcSql += StringTable.ReadString(1620254);
                }

                lcSql = AppendText(lcSql, 1620303, 1620386, 1620445, 1620532, 1620664, 1620794);

                // The branch filter goes in unchanged here, followed by the date and its closing
                // fragment.
                lcSql = lcSql + StringTable.ReadString(1620940) + QuoteSql(loLdcommon.gcFirmnumber) + "'" + lcBranchfilter;
                lcSql = lcSql + StringTable.ReadString(1621011) + tdTransactiondate.ToString("yyyy-MM-dd") + StringTable.ReadString(65816);

                // The third product insertion matches the first, with the same column rename.
                if (tnEntireproduct == 0)
                {
                    lcSql = lcSql + "   " + tcProductfilter.Replace("productid", "pmkcode") + ") ";
                }

                // Ids may repeat across runs, such as 1615763, which also appears in both earlier
                // runs, and then the same text is inserted again.
                lcSql = AppendText(lcSql,
                    1621096, 1621240, 1621359, 859117, 1621474, 1621537, 1621598, 1621629, 1621678, 1621771,
                    1621874, 1621973, 1622064, 1622167, 1622268, 1622369, 1622476, 367462, 367696, 1622583,
                    1622690, 1622801, 1622912, 1623021, 1623130, 1623233, 1623348, 1623451, 1623591, 1623731,
                    1623883, 1624035, 1624187, 1624339, 1624491, 1624661, 1624831, 1624977, 1625123, 1625281,
                    1625439, 1625585, 1625731, 1625877, 1626023, 1626112, 1626217, 1626463, 1626566, 5330);

                // The firm number is embedded once more, between the two longest fragment runs.
                lcSql = lcSql + StringTable.ReadString(1626635) + QuoteSql(loLdcommon.gcFirmnumber) + "'";

                lcSql = AppendText(lcSql,
                    1626714, 1626825, 1626904, 1627017, 1627122, 1627237, 1627371, 1627490, 1627601, 1627753,
                    1627889, 1627978, 1628091, 1628192, 1628293, 1628412, 1628525, 1628614, 1628727, 1628836,
                    1628953, 1629083, 1629223, 1629340, 1629470, 1629618, 1629743, 1629875, 1630033, 1630154,
                    1630304, 1630474, 1630595, 1630743, 1630911, 1631041, 1631193, 1631373, 1631494, 1631646,
                    1631818, 1631956, 1632112, 1632304, 1632429, 1632587, 1632761, 1632886, 1633038, 1633206,
                    1633376, 1633512, 1633631, 1633660, 1633771, 1633894, 1634019, 1634132, 1634404, 1634471,
                    1634651, 1634797, 1634943, 1635103, 1635243, 1635385);

                // The adapter is kept on the shared object so the finally block can dispose it
                // whatever the outcome.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                int lnNorec = loLdcommon.moDataadapter.Fill(loDt);

                loDt.TableName = "LedgerDatatable";

                // gcErrormessage carries the row count on success, so callers get a message in
                // both outcomes.
                loLdcommon.gcErrormessage = " NO of rows : " + loDt.Rows.Count;
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSql = null;
                // DefaultView.ToTable returns a new table. With no row filter or sort on the view,
                // it holds the same rows.
                return loDt.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // Takes the stack trace text starting six characters past the first "line". A
                // match at position zero is not used, and lcSpname then stays empty.
                String lcSpname = String.Empty;
                if (Regex.IsMatch(ex.StackTrace, "line"))
                {
                    if (Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
                        lcSpname = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6));
                    }
                }



                // GetCurrentMethod().Name puts this method's name in the message, next to the
                // exception text and the extracted stack text.
                loLdcommon.gcErrormessage = "Following Error Occurred while executing SP :: " + ex.Message + Environment.NewLine + "Suspected Error When Executing  :: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", SP LineNo :: " + lcSpname;

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Logs the query text as far as it was built. It is null if the failure came
                // before building started.
                loLdcommon.WriteToErrorLog("ERROR IN " + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSql);
                return null;

            }
            finally
            {
                // Runs on every return, including the early null returns, so the caller's
                // connection is always disposed and its field cleared.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
