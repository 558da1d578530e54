 /*
  * Builds one large SQL query keyed on a transaction date, runs it over an Oracle connection and
  * returns the rows as a DataTable, or null on failure. The one method reads all its inputs from
  * the shared ldclasslibrary object: the connection, firm number, branch id and code, sub-branch
  * arrays and filter flags. It also writes its status back into that object's gcErrormessage. It
  * first checks the connection and the process bitness, then turns the branch settings into two
  * hierarchy fragments, and splices those, the firm number and the date into SQL text read piece
  * by piece from StringTable. The finally block disposes the adapter and connection and clears
  * both fields whatever path is taken, so the shared object needs a new open connection before
  * each call.
  */
 using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Diagnostics;
using Ldcommon;
using Resources;

namespace Peltevia
{
    /// <summary>
    /// Report class with one query method; it keeps no state of its own, and everything it uses
    /// lives in the ldclasslibrary passed in.
    /// </summary>
    public class Pledgereport : Business.BllDisposable
    {
        /// <summary>
        /// Empty constructor; nothing has to be set up before calling Pledge5050report.
        /// </summary>
        public Pledgereport()
        { 


        }
        /// <summary>
        /// Returns the filled DataTable, or null when the connection is not open, when the process
        /// is 32-bit on a 64-bit OS, or when any exception is thrown; in each null case the reason
        /// is left in loLdcommon.gcErrormessage. tnDatasessionid is not read. loLdcommon.gcConn
        /// must be non-null, and gcBranchid must be non-empty, since Substring(0, 1) on an empty id
        /// throws and the handler turns that into a null result.
        /// </summary>
        public System.Data.DataTable Pledge5050report(System.DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid)
        {
            // Declared outside try so the handler can pass whatever SQL has been built so far to
            // the error log; after a failure partway through building, it holds a partial query.
            string lcSqlstring = string.Empty;
            try
            {
                // A connection that is not open is not opened here; the method returns null at
                // once, and the finally block still disposes the connection and sets gcConn to
                // null.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused with the error 205 text and the
                // connection is closed; a 64-bit process, or any process on a 32-bit OS, goes on.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Error 205: Microsoft.Jet.OLEDB.4.0 is not installed..";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Both strings are pasted as raw text into the query below; when the branch id
                // does not start with "_", or equals "_{accountant}", both stay empty and add
                // nothing to it.
                string lcHierarchy = String.Empty;
                string lcHoHierarchy = String.Empty;

                if (loLdcommon.gcBranchid.Substring(0, 1) == "_")
                {
                    if (loLdcommon.gcBranchid != "_{accountant}")
                    {
                        // With gnSubho equal to 1, the IN lists are built from the sub-branch
                        // arrays; otherwise lcHoHierarchy becomes a single fragment around
                        // gcBranchcode and lcHierarchy stays empty.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 1;
                            lcHoHierarchy = " IN(";
                            i = 0;
                            // Each entry gets a leading quote and the ReadString(375) suffix.
                            // Between entries the next one is checked: a non-blank entry adds a
                            // comma, while a blank one adds "null" and stops, so trailing blank
                            // slots are never emitted. For example, ["A", "B", ""] gives " IN('A"
                            // + s + ",'B" + s + "null", where s is ReadString(375). An empty array
                            // leaves just " IN(".
                            for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                lcHoHierarchy = lcHoHierarchy + "'" + loLdcommon.gaSubbranchho[i] + StringTable.ReadString(375);
                                if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                    {
                                        lcHoHierarchy += ",";
                                    }
                                    else
                                    {
                                        lcHoHierarchy += "null";
                                        break;
                                    }
                                }
                            }
                            // lcHierarchy is built only when at least one of the eight filter
                            // flags is 1; otherwise it stays empty even though lcHoHierarchy was
                            // filled.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                i = 0;
                                lcHierarchy += " IN(";
                                i = 0;
                                // Walks gaSubbranchcode with the same comma and "null" stop rule
                                // as the gaSubbranchho loop; only the prefix written before each
                                // code changes, and the flag chain below picks it.
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    // The order of this chain sets precedence when several flags
                                    // are 1: family, sub-family, dealer, current dealer, cross
                                    // dealer, team leader, then introducer. For example, with both
                                    // gnDealerfilter and gnTeamleaderfilter at 1, the dealer
                                    // prefix is used for every code.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // The cross-dealer case writes each code twice inside one
                                        // list entry, first after the dealer prefix
                                        // ReadString(13233) and again after ReadString(13323).
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    else
                                    {
                                        // Reached only when gnRelationshipfilter is the flag set
                                        // to 1, since the outer test requires one of the eight and
                                        // the other seven are tested above.
                                        lcHierarchy = lcHierarchy + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[i] + StringTable.ReadString(375);
                                    }
                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            lcHierarchy += ",";
                                        }
                                        else
                                        {
                                            lcHierarchy += "null";
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        else
                        {
                            // Single-branch case: only gcBranchcode is wrapped by the string-table
                            // prefix and suffix, and no sub-branch array is read.
                            lcHoHierarchy = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                        }
                    }
                }

                System.Data.DataTable loDatatable;
                loDatatable = new System.Data.DataTable();
                // The query text is assembled from string-table fragments in a fixed order, and
                // the order of these lines is the statement's order. Several fragment ids recur
                // (for example 13775, 13925 and 14203), so the same text appears in more than one
                // part of the query; inserting, removing or moving a line changes the statement's
                // structure.
                lcSqlstring += StringTable.ReadString(13570);
                lcSqlstring += StringTable.ReadString(13623);
                lcSqlstring += StringTable.ReadString(13730);
                lcSqlstring += StringTable.ReadString(13775);
                lcSqlstring += StringTable.ReadString(13925);
                lcSqlstring += StringTable.ReadString(13986);
                lcSqlstring += StringTable.ReadString(14140);
                lcSqlstring += StringTable.ReadString(14203);
                lcSqlstring += StringTable.ReadString(14254);
                lcSqlstring += StringTable.ReadString(14315);
                lcSqlstring += StringTable.ReadString(14384);
                lcSqlstring += StringTable.ReadString(14578);
                lcSqlstring += StringTable.ReadString(14657);
                lcSqlstring += StringTable.ReadString(14752);
                lcSqlstring += StringTable.ReadString(14888);
                lcSqlstring += StringTable.ReadString(14999);
                lcSqlstring += StringTable.ReadString(15080);
                lcSqlstring += StringTable.ReadString(15203);
                // The firm number is spliced in as text between two fragments; the same pattern
                // appears at six places wherever gcFirmnumber is used.
                lcSqlstring += StringTable.ReadString(15318) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The date is written with the .NET "dd-MMM-yyyy" format, whose month part is the
                // current culture's abbreviated month name, and is followed by the literal
                // "','dd-mm-yyyy')" text. The same date text is inserted at eight places in the
                // query.
                lcSqlstring += StringTable.ReadString(15397) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                lcSqlstring += StringTable.ReadString(15527);
                // Both hierarchy fragments go in here, joined by ReadString(5646); when they are
                // empty, only the surrounding fragments remain.
                lcSqlstring += StringTable.ReadString(15673) + lcHoHierarchy + StringTable.ReadString(5646) + lcHierarchy;
                lcSqlstring += StringTable.ReadString(15750) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                lcSqlstring += StringTable.ReadString(15847);
                lcSqlstring += StringTable.ReadString(15924);
                lcSqlstring += StringTable.ReadString(13775);
                lcSqlstring += StringTable.ReadString(13925);
                lcSqlstring += StringTable.ReadString(13986);
                lcSqlstring += StringTable.ReadString(14140);
                lcSqlstring += StringTable.ReadString(14203);
                lcSqlstring += StringTable.ReadString(14254);
                lcSqlstring += StringTable.ReadString(15971);
                lcSqlstring += StringTable.ReadString(16022);
                lcSqlstring += StringTable.ReadString(16047);
                lcSqlstring += StringTable.ReadString(16100);
                lcSqlstring += StringTable.ReadString(16213);
                lcSqlstring += StringTable.ReadString(16280);
                lcSqlstring += StringTable.ReadString(16418);
                lcSqlstring += StringTable.ReadString(5330);
                lcSqlstring += StringTable.ReadString(16505);
                lcSqlstring += StringTable.ReadString(16632);
                lcSqlstring += StringTable.ReadString(16755) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                // At this place only lcHoHierarchy follows the firm number; lcHierarchy is not
                // used in this part.
                lcSqlstring += StringTable.ReadString(16862) + loLdcommon.gcFirmnumber + StringTable.ReadString(375) + lcHoHierarchy;
                lcSqlstring += StringTable.ReadString(16951);
                lcSqlstring += StringTable.ReadString(16988);
                lcSqlstring += StringTable.ReadString(17069);
                lcSqlstring += StringTable.ReadString(17088);
                lcSqlstring += StringTable.ReadString(17143);
                lcSqlstring += StringTable.ReadString(13730);
                lcSqlstring += StringTable.ReadString(13775);
                lcSqlstring += StringTable.ReadString(13925);
                lcSqlstring += StringTable.ReadString(13986);
                lcSqlstring += StringTable.ReadString(14140);
                lcSqlstring += StringTable.ReadString(14203);
                lcSqlstring += StringTable.ReadString(14254);
                lcSqlstring += StringTable.ReadString(14315);
                lcSqlstring += StringTable.ReadString(17264);
                lcSqlstring += StringTable.ReadString(17510);
                lcSqlstring += StringTable.ReadString(17605);
                lcSqlstring += StringTable.ReadString(17698);
                lcSqlstring += StringTable.ReadString(17842);
                lcSqlstring += StringTable.ReadString(14999);
                lcSqlstring += StringTable.ReadString(17969);
                lcSqlstring += StringTable.ReadString(18103);
                lcSqlstring += StringTable.ReadString(18233) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                // The date, head-office list and sub-branch list are appended in a single step
                // here.
                lcSqlstring += StringTable.ReadString(18324) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')" + lcHoHierarchy + StringTable.ReadString(5646) + lcHierarchy;
                lcSqlstring += StringTable.ReadString(18427);
                lcSqlstring += StringTable.ReadString(18472);
                lcSqlstring += StringTable.ReadString(15924);
                lcSqlstring += StringTable.ReadString(13775);
                lcSqlstring += StringTable.ReadString(13925);
                lcSqlstring += StringTable.ReadString(13986);
                lcSqlstring += StringTable.ReadString(14140);
                lcSqlstring += StringTable.ReadString(14203);
                lcSqlstring += StringTable.ReadString(14254);
                lcSqlstring += StringTable.ReadString(15971);
                lcSqlstring += StringTable.ReadString(18565);
                lcSqlstring += StringTable.ReadString(18614);
                lcSqlstring += StringTable.ReadString(18657);
                lcSqlstring += StringTable.ReadString(13730);
                lcSqlstring += StringTable.ReadString(18784);
                lcSqlstring += StringTable.ReadString(13925);
                lcSqlstring += StringTable.ReadString(18909);
                lcSqlstring += StringTable.ReadString(19034);
                lcSqlstring += StringTable.ReadString(14203);
                lcSqlstring += StringTable.ReadString(13925);
                lcSqlstring += StringTable.ReadString(19095);
                lcSqlstring += StringTable.ReadString(19174);
                lcSqlstring += StringTable.ReadString(19608);
                lcSqlstring += StringTable.ReadString(20050);
                lcSqlstring += StringTable.ReadString(20173);
                lcSqlstring += StringTable.ReadString(20317);
                lcSqlstring += StringTable.ReadString(20459);
                lcSqlstring += StringTable.ReadString(20562);
                lcSqlstring += StringTable.ReadString(20655);
                lcSqlstring += StringTable.ReadString(20801);
                lcSqlstring += StringTable.ReadString(20933) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                lcSqlstring += StringTable.ReadString(21022);
                lcSqlstring += StringTable.ReadString(21149);
                lcSqlstring += StringTable.ReadString(21317);
                lcSqlstring += StringTable.ReadString(21489) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                lcSqlstring += StringTable.ReadString(21614);
                lcSqlstring += StringTable.ReadString(21721);
                lcSqlstring += StringTable.ReadString(21885);
                lcSqlstring += StringTable.ReadString(22039);
                lcSqlstring += StringTable.ReadString(22201);
                lcSqlstring += StringTable.ReadString(22284);
                lcSqlstring += StringTable.ReadString(22434);
                lcSqlstring += StringTable.ReadString(22580);
                lcSqlstring += StringTable.ReadString(22675);
                lcSqlstring += StringTable.ReadString(22825);
                lcSqlstring += StringTable.ReadString(5330);
                lcSqlstring += StringTable.ReadString(22979);
                lcSqlstring += StringTable.ReadString(23117);
                lcSqlstring += StringTable.ReadString(23251) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += StringTable.ReadString(23346);
                lcSqlstring += StringTable.ReadString(23437) + lcHierarchy + StringTable.ReadString(5646) + lcHoHierarchy;
                lcSqlstring += StringTable.ReadString(23534) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                lcSqlstring += StringTable.ReadString(23639);
                lcSqlstring += StringTable.ReadString(23738);
                lcSqlstring += StringTable.ReadString(23841);
                lcSqlstring += StringTable.ReadString(23892);
                lcSqlstring += StringTable.ReadString(24024);
                lcSqlstring += StringTable.ReadString(24091);
                lcSqlstring += StringTable.ReadString(24223);
                lcSqlstring += StringTable.ReadString(24290);
                lcSqlstring += StringTable.ReadString(24024);
                lcSqlstring += StringTable.ReadString(24347);
                lcSqlstring += StringTable.ReadString(24398);
                lcSqlstring += StringTable.ReadString(24427);
                lcSqlstring += StringTable.ReadString(24482);
                lcSqlstring += StringTable.ReadString(24599);
                lcSqlstring += StringTable.ReadString(24729);
                lcSqlstring += StringTable.ReadString(5330);
                lcSqlstring += StringTable.ReadString(24816);
                lcSqlstring += StringTable.ReadString(24943);
                lcSqlstring += StringTable.ReadString(25066) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += StringTable.ReadString(25151) + lcHoHierarchy + StringTable.ReadString(5646) + lcHierarchy;
                lcSqlstring += StringTable.ReadString(25246) + tdTransactiondate.ToString("dd-MMM-yyyy") + "','dd-mm-yyyy')";
                lcSqlstring += StringTable.ReadString(25343);
                lcSqlstring += StringTable.ReadString(25436);
                lcSqlstring += StringTable.ReadString(25551);
                lcSqlstring += StringTable.ReadString(25652);
                lcSqlstring += StringTable.ReadString(25747);
                lcSqlstring += StringTable.ReadString(25832);
                lcSqlstring += StringTable.ReadString(25935);
                lcSqlstring += StringTable.ReadString(26048);
                lcSqlstring += StringTable.ReadString(26196);
                lcSqlstring += StringTable.ReadString(26344);
                lcSqlstring += StringTable.ReadString(26566);
                lcSqlstring += StringTable.ReadString(26720);
                lcSqlstring += StringTable.ReadString(26845);
                lcSqlstring += StringTable.ReadString(26886);
                lcSqlstring += StringTable.ReadString(27092);
                lcSqlstring += StringTable.ReadString(27215);
                lcSqlstring += StringTable.ReadString(27262);
                lcSqlstring += StringTable.ReadString(27402);
                lcSqlstring += StringTable.ReadString(26845);
                lcSqlstring += StringTable.ReadString(27652);
                lcSqlstring += StringTable.ReadString(27753);
                lcSqlstring += StringTable.ReadString(27812);
                lcSqlstring += StringTable.ReadString(28036);
                lcSqlstring += StringTable.ReadString(28178);
                lcSqlstring += StringTable.ReadString(28243);
                lcSqlstring += StringTable.ReadString(28401);
                lcSqlstring += StringTable.ReadString(28641);
                lcSqlstring += StringTable.ReadString(28740);
                lcSqlstring += StringTable.ReadString(28797);
                lcSqlstring += StringTable.ReadString(29019);
                lcSqlstring += StringTable.ReadString(29159);
                lcSqlstring += StringTable.ReadString(29222);
                lcSqlstring += StringTable.ReadString(29378);
                lcSqlstring += StringTable.ReadString(29602);
                lcSqlstring += StringTable.ReadString(29643);
                lcSqlstring += StringTable.ReadString(29688);
                lcSqlstring += StringTable.ReadString(29763);
                lcSqlstring += StringTable.ReadString(29822);
                lcSqlstring += StringTable.ReadString(29907);
                lcSqlstring += StringTable.ReadString(30045);
                lcSqlstring += StringTable.ReadString(30172);
                lcSqlstring += StringTable.ReadString(30263);
                lcSqlstring += StringTable.ReadString(30409);
                lcSqlstring += StringTable.ReadString(30545);
                lcSqlstring += StringTable.ReadString(30622);
                lcSqlstring += StringTable.ReadString(30752) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSqlstring += StringTable.ReadString(11845);
                lcSqlstring += StringTable.ReadString(30827);
                // The adapter is stored on the shared object rather than in a local, and the
                // finally block disposes and clears it.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                // Fill runs the query and adds its rows to loDatatable; the count it returns is
                // kept in lnDataAdapterRet, but the message below reads Rows.Count instead.
                int lnDataAdapterRet = loLdcommon.moDataadapter.Fill(loDatatable);

                // On success gcErrormessage carries the row count, so callers find a message there
                // on both success and failure.
                loLdcommon.gcErrormessage = "Number of Rows : " + loDatatable.Rows.Count.ToString();
                // The connection is closed here and disposed again in finally; the state check
                // skips Close when the connection is already closed.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstring = null;
                return loDatatable;
            }
            catch (System.Exception moError)
            {
                int lnLineNumber = 0;
                // Looks for "Row:" followed by digits in the stack trace. When that match starts
                // past position 0, the text from six characters after "Row:" to the end is
                // converted to an int and reported as the row; otherwise 0 is reported.
                if (Regex.IsMatch(moError.StackTrace, @"Row:\s+(\d+)"))
                {
                    if (Regex.Match(moError.StackTrace, @"Row:\s+(\d+)").Index > 0)
                    {
                        lnLineNumber = Convert.ToInt32(moError.StackTrace.Substring(moError.StackTrace.IndexOf("Row:", 0) + 6));
                    }
                }
                // The message joins the exception text, ReadString(12149), this method's name from
                // reflection and the row number.
                loLdcommon.gcErrormessage = @" Error : " + moError.Message + StringTable.ReadString(12149) + MethodBase.GetCurrentMethod().Name + @" on Row : " + lnLineNumber.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Logged under the label "ExecuteSqlstring", with user id and login IP address
                // concatenated into one argument and the SQL built so far passed last.
                loLdcommon.WriteToErrorLog("ExecuteSqlstring", moError.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstring);
                return null;
            }
            finally
            {
                // Runs after every return above, including the early null returns. After any call,
                // loLdcommon.moDataadapter and gcConn are therefore both null, and the shared
                // object needs a new connection before the next call.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // Disposed unconditionally; the state checks above only decide whether Close was
                // called first.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
