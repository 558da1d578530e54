/*
 * Builds one merged turnover DataTable by starting up to four worker threads, waiting for them,
 * and folding their result tables into firstTable. The parameters are copied into a TurnoverQuery,
 * which is wrapped in a TurnoverRequest, and a segment string is assigned to the request before
 * each later thread starts, with two-second pauses between starts. A polling loop waits until the
 * threads stop or a message appears in gcErrormessage on the shared ldclasslibrary object. The
 * threads are then aborted and the class fields firstTable, foTurnoverTable, fourthTable and
 * refundTurnoverTable are read. Rows are matched by fcSettyear or fcCode, summed, adjusted by
 * refund amounts and given percentage columns; every null return leaves a message in
 * gcErrormessage.
 */
using System;
using System.Data;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {
        /// <summary>
        /// Returns firstTable, or null in four cases: the connection is not open, a 64-bit OS runs
        /// this as a 32-bit process, the wait ends on an error before a result table is set, or any
        /// exception is thrown. Merging happens only when the absolute value of tnAngleselection is
        /// 7, 207, 17 or 217. For any other value the FO, fourth-table and refund rows are skipped
        /// and firstTable is returned with its own rows.
        /// </summary>
        public System.Data.DataTable getTurnover(int tnEntireexchange, string tcExchangecode,
                int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement,
                int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber,
                int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring,
                string tcSubstring, int tnIgnoreexchange, int tnSebiturnover, int tnAdjustrefund
                , Ldcommon.ldclasslibrary loLdcommon)
        {
            // The parameters are copied into properties with different names: for example
            // tnStartsettlement goes to ProductId and tnAngleselection to PageSize. The same query
            // object is then shared by every worker, directly through loQuery and through
            // loRequest.Query.
            TurnoverQuery loQuery = new TurnoverQuery();
            loQuery.Owner = this;
            loQuery.BranchId = tnEntireexchange;
            loQuery.BranchCode = tcExchangecode;
            loQuery.AccountId = tnEntirebooktype;
            loQuery.AccountCode = tcBooktypecode;
            loQuery.ProductId = tnStartsettlement;
            loQuery.ClientId = tnEndSettlement;
            loQuery.FromDate = tdStartdate;
            loQuery.ToDate = tdEnddate;
            loQuery.PageIndex = tnIgnorefirmnumber;
            loQuery.PageSize = tnAngleselection;
            loQuery.SortOrder = tnDatasessionid;
            loQuery.Segment = tcBackend;
            loQuery.Exchange = tcMainstring;
            loQuery.Currency = tcSubstring;
            loQuery.Mode = tnIgnoreexchange;
            loQuery.Scope = tnSebiturnover;
            loQuery.Level = tnAdjustrefund;
            loQuery.ClassLibrary = loLdcommon;
            // lcStoredprocedure stays empty in this method and is only passed to the error log in
            // the catch block.
            string lcStoredprocedure = string.Empty;
            TurnoverRequest loRequest;
            DataRow thisrow;
            double lnSharevalue, lnClientvalue, lnProclientvalue;
            DataRow thisnewrow;
            // oOptThread, oFtrThread and oCurThread are always started once the checks pass;
            // oGenthread is started only for the refund adjustment.
            Thread oGenthread, oFtrThread, oOptThread, oCurThread;
            try
            {
                loRequest = new TurnoverRequest();
                loRequest.Query = loQuery;

                // Without an open connection the method returns before any thread is started. It
                // sets the message but does not touch the connection.
                if (!(loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcErrormessage = Resources.StringTable.ReadString(1);
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused: the message is set, the connection
                // is closed and null is returned without throwing.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (!(Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = Resources.StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;// No exception just return false;
                    }
                }
                // Both variables are read later before any other assignment is certain, so they
                // start as null. This satisfies definite assignment and makes the later null
                // checks work when no refund thread is created.
                thisrow = null;
                oGenthread = null;
                //Get The Turnover Data
                oOptThread = new System.Threading.Thread(loQuery.RunCashTurnover)
                {
                    Name = "sbOpttable"
                };
                // This first worker runs on loQuery itself, while the other three run on
                // loRequest, which holds the same query.
                oOptThread.Start();
                // InStr is case-sensitive here and returns a 1-based position, or 0 when CLUSTER
                // is absent. With CLUSTER present FoSegment gets a rewritten copy, so text such as
                // CLUSTER ('A') becomes AND CLUSTER IN ('A'). Without it the text is used
                // unchanged.
                if (Strings.InStr(tcMainstring, "CLUSTER", CompareMethod.Binary) > 0)
                {
                    loRequest.FoSegment = tcMainstring.Replace("CLUSTER", "AND CLUSTER IN");
                }
                else
                {
                    loRequest.FoSegment = tcMainstring;
                }
                // Each later thread starts two seconds after the previous one, and each segment
                // property is assigned before the thread that follows it is started.
                System.Threading.Thread.Sleep(2000);
                oFtrThread = new System.Threading.Thread(loRequest.RunTurnoverForFo)
                {
                    Name = "sbFtrTable"
                };
                oFtrThread.Start();
                // BrokerSegment uses a replacement pair read from the string table instead of the
                // literal CLUSTER text, though the test itself still looks for CLUSTER.
                if (Strings.InStr(tcMainstring, "CLUSTER", CompareMethod.Binary) > 0)
                {
                    loRequest.BrokerSegment = tcMainstring.Replace(Resources.StringTable.ReadString(2137061), Resources.StringTable.ReadString(2137094));
                }
                else
                {
                    loRequest.BrokerSegment = tcMainstring;
                }
                System.Threading.Thread.Sleep(2000);
                oCurThread = new System.Threading.Thread(loRequest.RunTurnoverInclBroker)
                {
                    Name = "sbOCTable"
                };
                oCurThread.Start();
                // RefundSegment is assigned even when tnAdjustrefund is not 1 and no refund thread
                // is started.
                if (Strings.InStr(tcMainstring, "CLUSTER", CompareMethod.Binary) > 0)
                {
                    loRequest.RefundSegment = tcMainstring.Replace("CLUSTER", Resources.StringTable.ReadString(2137174));
                }
                else
                {
                    loRequest.RefundSegment = tcMainstring;
                }
                // Only a value of exactly 1 starts the refund worker. Otherwise oGenthread stays
                // null and the wait loop treats it as finished.
                if (tnAdjustrefund == 1)
                {
                    System.Threading.Thread.Sleep(2000);
                    oGenthread = new System.Threading.Thread(loRequest.RunTurnoverRefund)
                    {
                        Name = "sbExchotable"
                    };
                    oGenthread.Start();
                }
                // The loop polls every five seconds and has two exits. One is that all workers are
                // done; the other is a message in gcErrormessage whose first two characters differ
                // from string-table entry 502244.
                while (true)
                {
                    // Each of the three always-started threads must report Stopped, with Unstarted
                    // also accepted, before the refund thread is examined.
                    if (((oOptThread != null) &&
                        (oOptThread.ThreadState == System.Threading.ThreadState.Stopped)) || ((oOptThread != null) && (oOptThread.ThreadState == System.Threading.ThreadState.Unstarted)))
                    {
                        if (((oCurThread != null) && (oCurThread.ThreadState == System.Threading.ThreadState.Stopped))
                            || ((oCurThread != null) && (oCurThread.ThreadState == System.Threading.ThreadState.Unstarted)))
                        {
                            if (((oFtrThread != null) && (oFtrThread.ThreadState == System.Threading.ThreadState.Stopped))
                                || ((oFtrThread != null) && (oFtrThread.ThreadState == System.Threading.ThreadState.Unstarted)))
                            {
                                // The refund thread counts as finished when it is Stopped, or when
                                // it was never created or started. While it still runs, neither
                                // break is taken and polling continues.
                                if ((oGenthread != null))
                                {
                                    if (oGenthread.ThreadState == System.Threading.ThreadState.Stopped)
                                    {
                                        break;
                                    }
                                }
                                if (oGenthread == null || oGenthread.ThreadState == System.Threading.ThreadState.Unstarted)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // A message in loLdcommon.gcErrormessage ends the wait even while threads are
                    // still running. A message whose two-character prefix equals string 502244
                    // does not, and polling continues.
                    if (!string.IsNullOrEmpty(loLdcommon.gcErrormessage))
                    {
                        if ((loLdcommon.gcErrormessage.Substring(0, 2)) != Resources.StringTable.ReadString(502244))
                        { //Result found
                            break; //Exit the Loop
                        }
                    }
                    //Wait for threads to  Complete
                    System.Threading.Thread.Sleep(5000);
                    //Wait 5 seconds            
                }

                //If one thread is finished kill the other threads
                if ((oOptThread != null))
                {
                    // Once the loop ends, every thread that was created is aborted, whether it
                    // already finished or the wait ended on a message.
                    oOptThread.Abort();
                }
                if ((oFtrThread != null))
                {
                    oFtrThread.Abort();
                }
                if ((oCurThread != null))
                {
                    oCurThread.Abort();
                }
                if ((oGenthread != null))
                {
                    oGenthread.Abort();
                }

                // If the wait ended on a message whose prefix is not 502244, the method fails when
                // any of the four class-level tables is still null. With no message, or with that
                // prefix, the tables are used as they are.
                if ((loLdcommon.gcErrormessage != null))
                {
                    if ((loLdcommon.gcErrormessage.Substring(0, 2)) != Resources.StringTable.ReadString(502244))
                    {
                        if (firstTable == null || foTurnoverTable == null || fourthTable == null || refundTurnoverTable == null)
                        {
                            loLdcommon.gcErrormessage = Resources.StringTable.ReadString(2137222);
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            return null;
                        }
                    }
                }
                // The key column follows the absolute value of tnAngleselection, so -7 behaves
                // like 7. Values 7 or 207 key by fcSettyear and 17 or 217 by fcCode. Rows.Find
                // below needs this primary key to be set.
                switch (System.Math.Abs(tnAngleselection))
                {
                    case 7:
                    case 207:
                        firstTable.PrimaryKey = new System.Data.DataColumn[] { firstTable.Columns["fcSettyear"] };
                        break;
                    case 17:
                    case 217:
                        firstTable.PrimaryKey = new System.Data.DataColumn[] { firstTable.Columns["fcCode"] };
                        break;
                }
                //Add the FO turnover table
                for (int lnCount = 0; lnCount <= foTurnoverTable.Rows.Count - 1; lnCount++)
                {
                    // thisrow is assigned only for the four handled values. For any other value it
                    // stays null, so the branch below adds nothing and moves to the next FO row.
                    switch (System.Math.Abs(tnAngleselection))
                    {
                        case 7:
                        case 207:
                            thisrow = firstTable.Rows.Find(foTurnoverTable.Rows[lnCount]["fcSettyear"]);
                            break;
                        case 17:
                        case 217:
                            thisrow = firstTable.Rows.Find(foTurnoverTable.Rows[lnCount]["fcCode"]);
                            break;
                    }
                    // A FO key with no row in firstTable gets a new row. Its key and label, the
                    // four value columns and fnActvalshrvalue are copied, with DBNull turned into
                    // 0. Every other numeric column starts at 0.
                    if (thisrow == null)
                    {
                        switch (System.Math.Abs(tnAngleselection))
                        {
                            case 7:
                            case 207:
                                thisnewrow = firstTable.NewRow();
                                thisnewrow["fcSettyear"] = foTurnoverTable.Rows[lnCount]["fcSettyear"];
                                thisnewrow["fcSettarray"] = foTurnoverTable.Rows[lnCount]["fcSettarray"];
                                thisnewrow["fnClientvaluerecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnClientvaluerecvtbyclearg"];
                                thisnewrow["fnProclientvaluerecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnProclientvaluerecvtbyclearg"];
                                thisnewrow["fnClientvaluepaidecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"];
                                thisnewrow["fnProclientvaluepaidecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnProclientvaluepaidecvtbyclearg"];
                                thisnewrow["fnActvalshrvalue"] = foTurnoverTable.Rows[lnCount]["fnActvalshrvalue"] is DBNull ? 0 : foTurnoverTable.Rows[lnCount]["fnActvalshrvalue"];
                                thisnewrow["fnOpclientqty"] = 0;
                                thisnewrow["fnOpproclientqty"] = 0;
                                thisnewrow["fnCldelqty"] = 0;
                                thisnewrow["fnClborqty"] = 0;
                                thisnewrow["fnClaflon"] = 0;
                                thisnewrow["fnClsetoff"] = 0;
                                thisnewrow["fnClexer"] = 0;
                                thisnewrow["fnClcr"] = 0;
                                firstTable.Rows.Add(thisnewrow);
                                break;
                            case 17:
                            case 217:
                                thisnewrow = firstTable.NewRow();
                                thisnewrow["fcCode"] = foTurnoverTable.Rows[lnCount]["fcCode"];
                                thisnewrow["fcName"] = foTurnoverTable.Rows[lnCount]["fcName"];
                                thisnewrow["fnClientvaluerecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnClientvaluerecvtbyclearg"];
                                thisnewrow["fnProclientvaluerecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnProclientvaluerecvtbyclearg"];
                                thisnewrow["fnClientvaluepaidecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"];
                                thisnewrow["fnProclientvaluepaidecvtbyclearg"] = foTurnoverTable.Rows[lnCount]["fnProclientvaluepaidecvtbyclearg"];
                                thisnewrow["fnActvalshrvalue"] = foTurnoverTable.Rows[lnCount]["fnActvalshrvalue"] is DBNull ? 0 : foTurnoverTable.Rows[lnCount]["fnActvalshrvalue"];
                                thisnewrow["fnOpclientqty"] = 0;
                                thisnewrow["fnOpproclientqty"] = 0;
                                thisnewrow["fnCldelqty"] = 0;
                                thisnewrow["fnClborqty"] = 0;
                                thisnewrow["fnClaflon"] = 0;
                                thisnewrow["fnClsetoff"] = 0;
                                thisnewrow["fnClexer"] = 0;
                                thisnewrow["fnClcr"] = 0;
                                firstTable.Rows.Add(thisnewrow);
                                break;
                        }
                        // continue skips the summing below, which needs a matching row.
                        continue;
                    }
                    // For a matching key the FO values are added to the existing ones; for example
                    // 100 in fnClientvaluerecvtbyclearg plus a FO value of 40 gives 140. Only
                    // fnActvalshrvalue treats a FO DBNull as 0.
                    thisrow["fnClientvaluerecvtbyclearg"] = System.Convert.ToDouble(thisrow["fnClientvaluerecvtbyclearg"]) + System.Convert.ToDouble(foTurnoverTable.Rows[lnCount]["fnClientvaluerecvtbyclearg"]);
                    thisrow["fnProclientvaluerecvtbyclearg"] = System.Convert.ToDouble(thisrow["fnProclientvaluerecvtbyclearg"]) + System.Convert.ToDouble(foTurnoverTable.Rows[lnCount]["fnProclientvaluerecvtbyclearg"]);
                    thisrow["fnClientvaluepaidecvtbyclearg"] = System.Convert.ToDouble(thisrow["fnClientvaluepaidecvtbyclearg"]) + System.Convert.ToDouble(foTurnoverTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"]);
                    thisrow["fnProclientvaluepaidecvtbyclearg"] = System.Convert.ToDouble(thisrow["fnProclientvaluepaidecvtbyclearg"]) + System.Convert.ToDouble(foTurnoverTable.Rows[lnCount]["fnProclientvaluepaidecvtbyclearg"]);
                    thisrow["fnActvalshrvalue"] = System.Convert.ToDouble(thisrow["fnActvalshrvalue"]) + (foTurnoverTable.Rows[lnCount]["fnActvalshrvalue"] is DBNull ? 0 : System.Convert.ToDouble(foTurnoverTable.Rows[lnCount]["fnActvalshrvalue"]));
                }
                // AcceptChanges commits the merged rows, turning added rows into Unchanged ones,
                // which the Delete calls further down rely on.
                firstTable.AcceptChanges();
                //Add the fourth table
                switch (System.Math.Abs(tnAngleselection))
                {
                    // Each fourth-table row adds the column named by string 2137564 into fnClexer
                    // of the matching row. Any other tnAngleselection value skips this step
                    // entirely.
                    case 7:
                    case 207:
                        for (int lnCount = 0; lnCount <= fourthTable.Rows.Count - 1; lnCount++)
                        {
                            thisrow = firstTable.Rows.Find(fourthTable.Rows[lnCount]["fcSettyear"]);
                            if (thisrow != null)
                            {
                                thisrow["fnClexer"] = System.Convert.ToDouble(thisrow["fnClexer"]) + System.Convert.ToDouble(fourthTable.Rows[lnCount][Resources.StringTable.ReadString(2137564)]);
                            }
                            else
                            {
                                thisnewrow = firstTable.NewRow();
                                thisnewrow["fcSettyear"] = System.Convert.ToString(fourthTable.Rows[lnCount]["fcSettyear"]) == null ? "" : fourthTable.Rows[lnCount]["fcSettyear"];
                                thisnewrow["fcSettarray"] = System.Convert.ToString(fourthTable.Rows[lnCount]["fcSettarray"]) == null ? "" : fourthTable.Rows[lnCount]["fcSettarray"];
                                thisnewrow["fnClientvaluerecvtbyclearg"] = 0;
                                thisnewrow["fnProclientvaluerecvtbyclearg"] = 0;
                                thisnewrow["fnClientvaluepaidecvtbyclearg"] = 0;
                                thisnewrow["fnProclientvaluepaidecvtbyclearg"] = 0;
                                thisnewrow["fnActvalshrvalue"] = 0;
                                thisnewrow["fnOpclientqty"] = 0;
                                thisnewrow["fnOpproclientqty"] = 0;
                                thisnewrow["fnCldelqty"] = 0;
                                thisnewrow["fnClborqty"] = 0;
                                thisnewrow["fnClaflon"] = 0;
                                thisnewrow["fnClsetoff"] = 0;
                                thisnewrow["fnClcr"] = 0;
                                thisnewrow["fnClexer"] = fourthTable.Rows[lnCount][Resources.StringTable.ReadString(2137564)];
                                firstTable.Rows.Add(thisnewrow);
                            }
                        }
                        // Rows added in this step are committed too, so every row is non-Added
                        // before the deletions below.
                        firstTable.AcceptChanges();
                        break;
                    case 17:
                    case 217:
                        for (int lnCount = 0; lnCount <= fourthTable.Rows.Count - 1; lnCount++)
                        {
                            thisrow = firstTable.Rows.Find(fourthTable.Rows[lnCount]["fcCode"]);
                            if (thisrow != null)
                            {
                                thisrow["fnClexer"] = System.Convert.ToDouble(thisrow["fnClexer"]) + System.Convert.ToDouble(fourthTable.Rows[lnCount][Resources.StringTable.ReadString(2137564)]);
                            }
                            else
                            {
                                thisnewrow = firstTable.NewRow();
                                thisnewrow["fcCode"] = fourthTable.Rows[lnCount]["fcCode"];
                                thisnewrow["fcName"] = fourthTable.Rows[lnCount]["fcName"];
                                thisnewrow["fnClientvaluerecvtbyclearg"] = 0;
                                thisnewrow["fnProclientvaluerecvtbyclearg"] = 0;
                                thisnewrow["fnClientvaluepaidecvtbyclearg"] = 0;
                                thisnewrow["fnProclientvaluepaidecvtbyclearg"] = 0;
                                thisnewrow["fnActvalshrvalue"] = 0;
                                thisnewrow["fnOpclientqty"] = 0;
                                thisnewrow["fnOpproclientqty"] = 0;
                                thisnewrow["fnCldelqty"] = 0;
                                thisnewrow["fnClborqty"] = 0;
                                thisnewrow["fnClaflon"] = 0;
                                thisnewrow["fnClsetoff"] = 0;
                                thisnewrow["fnClcr"] = 0;
                                thisnewrow["fnClexer"] = fourthTable.Rows[lnCount][Resources.StringTable.ReadString(2137564)];
                                firstTable.Rows.Add(thisnewrow);
                            }
                        }
                        firstTable.AcceptChanges();
                        break;
                }
                //Apply the refund adjustment
                thisrow = null;
                // The refund table gets the same key column as firstTable, and each firstTable row
                // looks up its refund row. Rows with no refund row keep their values.
                switch (System.Math.Abs(tnAngleselection))
                {
                    case 7:
                    case 207:
                        refundTurnoverTable.PrimaryKey = new System.Data.DataColumn[] { refundTurnoverTable.Columns["fcSettyear"] };
                        for (int lnCount = 0; lnCount <= firstTable.Rows.Count - 1; lnCount++)
                        {
                            thisrow = refundTurnoverTable.Rows.Find(firstTable.Rows[lnCount]["fcSettyear"]);
                            if (thisrow != null)
                            {
                                // With fnActvalshrvalue 500 and fnClantActual 80, the column named
                                // by string 2137589 becomes 420. That column is overwritten, not
                                // accumulated, and is set only on rows with a refund match.
                                firstTable.Rows[lnCount][Resources.StringTable.ReadString(2137589)] = System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]) - System.Convert.ToDouble(thisrow["fnClantActual"]);
                                // fnClcr accumulates the refund amount, so a row at 0 with
                                // fnClantActual 80 ends at 80.
                                firstTable.Rows[lnCount]["fnClcr"] = System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClcr"]) + System.Convert.ToDouble(thisrow["fnClantActual"]);
                            }
                        }
                        break;
                    case 17:
                    case 217:
                        refundTurnoverTable.PrimaryKey = new System.Data.DataColumn[] { refundTurnoverTable.Columns["fcCode"] };
                        for (int lnCount = 0; lnCount <= firstTable.Rows.Count - 1; lnCount++)
                        {
                            thisrow = refundTurnoverTable.Rows.Find(firstTable.Rows[lnCount]["fcCode"]);
                            if (thisrow != null)
                            {
                                firstTable.Rows[lnCount][Resources.StringTable.ReadString(2137589)] = System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]) - System.Convert.ToDouble(thisrow["fnClantActual"]);
                                firstTable.Rows[lnCount]["fnClcr"] = System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClcr"]) + System.Convert.ToDouble(thisrow["fnClantActual"]);
                            }
                        }
                        break;
                }
                // Percentages take two passes because each row's share needs column totals that
                // are known only after the first pass has visited every row.
                switch (System.Math.Abs(tnAngleselection))
                {
                    case 7:
                    case 17:
                    case 207:
                    case 217:
                        // lnSharevalue totals fnClientvaluepaidecvtbyclearg, lnClientvalue totals
                        // fnActvalshrvalue, and lnProclientvalue totals fnOpproclientqty after its
                        // update below.
                        lnSharevalue = 0;
                        lnClientvalue = 0;
                        lnProclientvalue = 0;
                        for (int lnCount = 0; lnCount <= firstTable.Rows.Count - 1; lnCount++)
                        {
                            lnSharevalue = lnSharevalue + System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"]);
                            lnClientvalue = lnClientvalue + System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]);
                            // When fnOpproclientqty is 0, as it is on every row added above, it
                            // becomes fnActvalshrvalue minus fnClexer: 500 and 30 give 470.
                            // Otherwise fnClexer is subtracted from its own value.
                            if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnOpproclientqty"]) == 0)
                            {
                                firstTable.Rows[lnCount]["fnOpproclientqty"] = System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]) - System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClexer"]);
                            }
                            else
                            {
                                firstTable.Rows[lnCount]["fnOpproclientqty"] = System.Convert.ToDouble(firstTable.Rows[lnCount]["fnOpproclientqty"]) - System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClexer"]);
                            }
                            // The column named by string 2137637 is set only when
                            // fnClientvaluepaidecvtbyclearg is positive, so 420 over 1000 gives
                            // 42. Rows with 0 or less keep their earlier value.
                            if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"]) > 0)
                            {
                                firstTable.Rows[lnCount][Resources.StringTable.ReadString(2137637)] = (System.Convert.ToDouble(firstTable.Rows[lnCount][Resources.StringTable.ReadString(2137589)]) / System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"])) * 100;
                            }
                            lnProclientvalue = lnProclientvalue + System.Convert.ToDouble(firstTable.Rows[lnCount]["fnOpproclientqty"]);
                        }
                        // The second pass computes each row's share of the totals. With paid
                        // values of 300 and 100, lnSharevalue is 400 and fnClborqty becomes 75 and
                        // 25.
                        for (int lnCount = 0; lnCount <= firstTable.Rows.Count - 1; lnCount++)
                        {
                            firstTable.Rows[lnCount]["fnClborqty"] = (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"]) / lnSharevalue) * 100;
                            firstTable.Rows[lnCount]["fnClaflon"] = (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]) / lnClientvalue) * 100;
                            // fnClsetoff is left unchanged when lnProclientvalue is 0.
                            if (lnProclientvalue != 0)
                            {
                                firstTable.Rows[lnCount]["fnClsetoff"] = (System.Convert.ToDouble(firstTable.Rows[lnCount][Resources.StringTable.ReadString(2137589)]) / lnProclientvalue) * 100;
                            }
                            // fnOpclientqty is replaced by fnActvalshrvalue as a percentage of the
                            // paid value only when that value is positive. Otherwise it keeps 0
                            // from the merge or its earlier value.
                            if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"]) > 0)
                            {
                                firstTable.Rows[lnCount]["fnOpclientqty"] = (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]) / System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"])) * 100;
                            }
                            //Remove the ones that we don't require
                            if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluerecvtbyclearg"]) == 0)
                            {
                                if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnProclientvaluerecvtbyclearg"]) == 0)
                                {
                                    if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnClientvaluepaidecvtbyclearg"]) == 0)
                                    {
                                        if (System.Convert.ToDouble(firstTable.Rows[lnCount]["fnActvalshrvalue"]) == 0)
                                        {
                                            // A row whose three received or paid values and
                                            // fnActvalshrvalue are all 0 is deleted. Every row was
                                            // accepted earlier, so Delete only marks it and it
                                            // stays in Rows. This keeps lnCount valid until
                                            // AcceptChanges removes the marked rows.
                                            firstTable.Rows[lnCount].Delete();
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                // This AcceptChanges drops the rows marked as deleted, so the count reported below
                // excludes them.
                firstTable.AcceptChanges();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // On success gcErrormessage is not empty either: it holds a string-table prefix
                // followed by the final row count.
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12071) + firstTable.Rows.Count.ToString();
                return firstTable;
            }
            catch (Exception loEx)
            {
                // lnEx stays 0 when the stack trace carries no line information or when the match
                // starts at position 0.
                int lnEx = 0;
                // When the stack trace contains a line marker, the digits after the marker are
                // parsed as a number.
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, @"\\*line *\b\d{1,}"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, @"\\*line *\b\d{1,}").Index > 0)
                    {
                        lnEx = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, @"\\*line *\b\d{1,}").Value, @"\d+").Value);
                    }
                }
                // The message joins the exception text with the method name and the parsed number,
                // giving for example getTurnover.57, or getTurnover.0 when none was found.
                loLdcommon.gcErrormessage = "Error: " + loEx.Message + Environment.NewLine + "Line Number:" + System.Reflection.MethodBase.GetCurrentMethod().Name + "." + lnEx;
                // The log entry receives the empty lcStoredprocedure and loLdcommon.gcFirmnumber
                // along with the stack trace.
                loLdcommon.WriteToErrorLog("LorbevelDBMS: ", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcStoredprocedure);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Every exception ends here. Callers see only the null return and the message in
                // gcErrormessage.
                return null;
            }
        }
    }
}
