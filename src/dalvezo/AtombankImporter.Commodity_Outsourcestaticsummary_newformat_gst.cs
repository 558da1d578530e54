/*
 * Runs one report query against Oracle and returns the result as a DataTable, or returns null with
 * a message in loLdcommon.gcErrormessage when anything fails. The single method checks process
 * bitness and the connection held on loLdcommon, and builds branch and filter text from that
 * object's settings. It then assembles the SQL from many string table entries, with the firm
 * number, transaction date and branch text spliced in, and fills a table through an
 * OracleDataAdapter. All outcome reporting goes through gcErrormessage, and the finally block
 * disposes both the adapter and the connection stored on loLdcommon, so each call uses up that
 * connection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;
using System.Diagnostics;
using Business;
using LdAddon;
using Resources;
namespace dalvezo 
{
	public partial class AtombankImporter :BllDisposable
    {
        /// <summary>
        /// Takes its connection, firm number, branch settings and filter flags from loLdcommon, not
        /// from the parameters. tdTransactiondate is the value placed into the query text. Every
        /// failure path returns null, so callers must test for null and then read
        /// loLdcommon.gcErrormessage.
        /// </summary>
        public System.Data.DataTable Commodity_Outsourcestaticsummary_newformat_gst(System.DateTime tdTransactiondate, System.DateTime tdTranlessdate,Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid,LdAddon.ldclasslibrary loLdAddon)
        {
         
            #region Sql_Declaration
            // Declared outside the try so the catch block can pass whatever text has been built so
            // far to the error log.
            string lcSql=string.Empty;
            #endregion 
            #region Variable_Declaration
                DataTable ldatable = null;
            #endregion
            // Every return inside this try, including the early null returns, still runs the
            // finally block, which disposes the connection.
            try
            {
                #region Check_Env
                //Check for 64 bit environment
                if (Environment.Is64BitOperatingSystem)
                {
                    // A 32-bit process on a 64-bit OS is rejected with string 205 as the message.
                    // The connection is closed here and then disposed in finally.
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                //Condition for Connection
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // The query needs a connection that is already open. This method never opens
                    // one; it only closes it.
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }


                #endregion
                #region Local_Variable
                    // Both strings stay empty unless the branch tests below pass. Both are later
                    // appended to the query after the date clause, and empty values add nothing
                    // there.
                    string lcBranchcode = string.Empty;
                    string lcBranchsubho = string.Empty;
                    // Branch text is built only when the first character of gcBranchid matches
                    // resource 13089 and the whole id differs from resource 13092. Otherwise no
                    // branch text is added to the query.
                    if (loLdcommon.gcBranchid.Substring(0,1)==StringTable.ReadString(13089))
                    {
                        if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
                        {
                            // gnSubho equal to 1 selects the multi-entry form built from
                            // gaSubbranchho. Any other value uses the single gcBranchcode in the
                            // else branch.
                            if (loLdcommon.gnSubho == 1)
                            {
                                int lnCnt = 0;
                                lcBranchsubho = StringTable.ReadString(813473);        
                                // Each entry is wrapped between resource 637286 and resource 375,
                                // with separator 13149 between entries and closing piece 13158 at
                                // the end. A blank next entry closes the list early, so for
                                // {"A","B"," "} the result holds A and B and then the closing
                                // piece, and any later entries are ignored. For {"A"} the result
                                // is the opening piece, A, then the closing piece. An empty array
                                // leaves only the opening piece from 813473, with no closing
                                // piece.
                                for (lnCnt = 0; lnCnt <= loLdcommon.gaSubbranchho.Length - 1; lnCnt++)
                                {
                                    lcBranchsubho = lcBranchsubho + StringTable.ReadString(637286) + loLdcommon.gaSubbranchho[lnCnt] + StringTable.ReadString(375);
                                    if (lnCnt + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnCnt + 1].Trim() != string.Empty)
                                        {
                                            lcBranchsubho += StringTable.ReadString(13149);
                                        }
                                        else
                                        {
                                            lcBranchsubho += StringTable.ReadString(13158);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchsubho += StringTable.ReadString(13158);
                                    }
                                }
                                // Sub-branch code text is added only when at least one filter flag
                                // is 1. The first flag found set in the chain below decides which
                                // resource wraps each entry, checked in this order: Family,
                                // SubFamily, Dealer, CurDealer, Crossdealer, Teamleader,
                                // Introducer. The final else is reached only when the Relationship
                                // flag alone among these is set.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 ||loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    lnCnt = 0;
                                    // lcBranchcode starts with resource 13103. The loop then
                                    // follows the same separator and early-stop rules as the
                                    // gaSubbranchho loop above, but uses gaSubbranchcode.
                                    lcBranchcode += StringTable.ReadString(13103);
                                    for (lnCnt = 0; lnCnt <= loLdcommon.gaSubbranchcode.Length - 1; lnCnt++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer form reuses the dealer prefix 13233
                                            // and then repeats the same code after resource 13323,
                                            // so each entry appears twice in the text.
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }
                                        else
                                        {
                                            lcBranchcode = lcBranchcode + StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnCnt] + StringTable.ReadString(375);
                                        }

                                        // A blank following entry ends the list here as well, so
                                        // entries after the first blank one are not used.
                                        if (lnCnt + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnCnt + 1].Trim() != string.Empty)
                                            {
                                                lcBranchcode += StringTable.ReadString(13149);
                                            }
                                            else
                                            {
                                                lcBranchcode += StringTable.ReadString(13158);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcBranchcode += StringTable.ReadString(13158);
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // Single-branch form: only the current gcBranchcode is wrapped.
                                // lcBranchcode stays empty because the filter flags are not
                                // checked on this path.
                                lcBranchsubho = StringTable.ReadString(637321) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                            }

                        }
                    }
                
                #endregion

                #region Fill_Data




                // Created empty before the SQL is assembled. Fill adds its columns and rows from
                // the query result.
                ldatable = new DataTable();




                    // The query text is stored as numbered string table entries and joined in
                    // order. Several entries, such as 873764, 874057, 876512 and 873954, appear
                    // more than once, so the order of these lines is part of the query and must be
                    // kept when editing.
                    lcSql += StringTable.ReadString(873596);
                    lcSql += StringTable.ReadString(873681);
                    lcSql += StringTable.ReadString(873764);
                    lcSql += StringTable.ReadString(873827);
                    lcSql += StringTable.ReadString(873954);
                    lcSql += StringTable.ReadString(874057);
                    lcSql += StringTable.ReadString(874126);
                    lcSql += StringTable.ReadString(874205);
                    lcSql += StringTable.ReadString(874318);
                    lcSql += StringTable.ReadString(874421);
                    lcSql += StringTable.ReadString(874524);
                    lcSql += StringTable.ReadString(874694);
                    lcSql += StringTable.ReadString(874811);
                    lcSql += StringTable.ReadString(874949);
                    lcSql += StringTable.ReadString(873764);
                    lcSql += StringTable.ReadString(875079);
                    lcSql += StringTable.ReadString(875219);
                    lcSql += StringTable.ReadString(874057);
                    lcSql += StringTable.ReadString(874126);
                    lcSql += StringTable.ReadString(875316);
                    lcSql += StringTable.ReadString(875425);
                    lcSql += StringTable.ReadString(875458);
                    lcSql += StringTable.ReadString(875577);
                    lcSql += StringTable.ReadString(875670);
                    lcSql += StringTable.ReadString(875842);
                    lcSql += StringTable.ReadString(875969);
                    lcSql += StringTable.ReadString(876068);
                    lcSql += StringTable.ReadString(876177);
                    lcSql += StringTable.ReadString(876355);
                    lcSql += StringTable.ReadString(876406);
                    lcSql += StringTable.ReadString(8631);
                    lcSql += StringTable.ReadString(876445);
                    lcSql += StringTable.ReadString(876512);
                    lcSql += StringTable.ReadString(876575);
                    lcSql += StringTable.ReadString(876705);
                    lcSql += StringTable.ReadString(876835);
                    lcSql += StringTable.ReadString(873954);
                    lcSql += StringTable.ReadString(877027);
                    lcSql += StringTable.ReadString(877096);
                    lcSql += StringTable.ReadString(877175);
                    lcSql += StringTable.ReadString(877278);
                    lcSql += StringTable.ReadString(877337);
                    lcSql += StringTable.ReadString(877473);
                    lcSql += StringTable.ReadString(82305);
                    lcSql += StringTable.ReadString(877572);
                    lcSql += StringTable.ReadString(877647);
                    lcSql += StringTable.ReadString(876512);
                    lcSql += StringTable.ReadString(876575);
                    lcSql += StringTable.ReadString(876705);
                    lcSql += StringTable.ReadString(876835);
                    lcSql += StringTable.ReadString(873954);
                    lcSql += StringTable.ReadString(877027);
                    lcSql += StringTable.ReadString(877096);
                    lcSql += StringTable.ReadString(877742);
                    lcSql += StringTable.ReadString(877278);
                    lcSql += StringTable.ReadString(877337);
                    lcSql += StringTable.ReadString(877473);
                    lcSql += StringTable.ReadString(82305);
                    lcSql += StringTable.ReadString(877572);
                    lcSql += StringTable.ReadString(877849);
                    lcSql += StringTable.ReadString(877952);
                    lcSql += StringTable.ReadString(878039);
                    lcSql += StringTable.ReadString(878126);
                    lcSql += StringTable.ReadString(878215);
                    lcSql += StringTable.ReadString(878302);
                    lcSql += StringTable.ReadString(878405);
                    lcSql += StringTable.ReadString(878508);
                    lcSql += StringTable.ReadString(878613);
                // From here the firm number, the transaction date formatted with the pattern in
                // resource 435, and the branch text are spliced into the text as literal values
                // between fixed pieces. No command parameters are used.
                lcSql += StringTable.ReadString(878710);
                lcSql = lcSql + StringTable.ReadString(878829) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql = lcSql + StringTable.ReadString(878898) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                lcSql += StringTable.ReadString(878979);
                // The branch text built earlier goes only into this first part of the query. The
                // second part below repeats the firm and date pieces without it.
                lcSql = lcSql + StringTable.ReadString(879092) + lcBranchsubho + lcBranchcode;

                    lcSql += StringTable.ReadString(879191);
                    lcSql += StringTable.ReadString(879272);
                    lcSql += StringTable.ReadString(166254);
                    lcSql += StringTable.ReadString(879359);
                    lcSql += StringTable.ReadString(879414);
                    lcSql += StringTable.ReadString(879524);
                    lcSql += StringTable.ReadString(879573);
                    lcSql += StringTable.ReadString(879606);
                    lcSql += StringTable.ReadString(879683);
                    lcSql += StringTable.ReadString(879774);
                    lcSql += StringTable.ReadString(879845);
                    lcSql += StringTable.ReadString(879981);
                    lcSql += StringTable.ReadString(692180);
                    lcSql += StringTable.ReadString(880092);
                    lcSql += StringTable.ReadString(880179);
                    lcSql += StringTable.ReadString(880300);
                    lcSql += StringTable.ReadString(880411);
                    lcSql += StringTable.ReadString(880522);
                    lcSql += StringTable.ReadString(880700);
                    lcSql += StringTable.ReadString(880825);
                    lcSql += StringTable.ReadString(880971);
                    lcSql += StringTable.ReadString(879774);
                    lcSql += StringTable.ReadString(881109);
                    lcSql += StringTable.ReadString(881257);
                    lcSql += StringTable.ReadString(692180);
                    lcSql += StringTable.ReadString(880092);
                    lcSql += StringTable.ReadString(881362);
                    lcSql += StringTable.ReadString(26845);
                    lcSql += StringTable.ReadString(881479);
                    lcSql += StringTable.ReadString(881606);
                    lcSql += StringTable.ReadString(881707);
                    lcSql += StringTable.ReadString(881879);
                    lcSql += StringTable.ReadString(882009);
                    lcSql += StringTable.ReadString(882110);
                    lcSql += StringTable.ReadString(882221);
                    lcSql += StringTable.ReadString(882401);
                    lcSql += StringTable.ReadString(518659);
                    lcSql += StringTable.ReadString(29643);
                    lcSql += StringTable.ReadString(882456);
                    lcSql += StringTable.ReadString(882531);
                    lcSql += StringTable.ReadString(882604);
                    lcSql += StringTable.ReadString(882673);
                    lcSql += StringTable.ReadString(882750);
                    lcSql += StringTable.ReadString(882821);
                    lcSql += StringTable.ReadString(882888);
                    lcSql += StringTable.ReadString(882955);
                    lcSql += StringTable.ReadString(883024);
                    lcSql += StringTable.ReadString(878302);
                    lcSql += StringTable.ReadString(878405);
                    lcSql += StringTable.ReadString(883091);
                    lcSql += StringTable.ReadString(883202);
                // The same firm and date pieces as above, appended again for the second half of
                // the query.
                lcSql += StringTable.ReadString(878710);
                lcSql = lcSql + StringTable.ReadString(878829) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                lcSql = lcSql + StringTable.ReadString(878898) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                lcSql += StringTable.ReadString(878979);
                // Closing pieces of the query. Nothing after this point changes lcSql until it is
                // cleared.
                lcSql += StringTable.ReadString(883305);
                lcSql += StringTable.ReadString(883410);
                lcSql += StringTable.ReadString(883485);
                lcSql += StringTable.ReadString(530225);
                lcSql += StringTable.ReadString(883566);
                lcSql += StringTable.ReadString(883627);
                
               
                // The adapter is stored on loLdcommon rather than in a local variable, so the
                // finally block can dispose it on any path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                int lnRow;
                // Fill runs the query on the already open connection and leaves it open, because
                // it was open on entry. Rows and columns come from the result set.
                lnRow = loLdcommon.moDataadapter.Fill(ldatable);
                ldatable.TableName = StringTable.ReadString(833087);
                // On success gcErrormessage is not cleared. It is set to resource 12071 followed
                // by the row count, so with 25 rows returned it ends in 25. Callers reading this
                // field get a message on both success and failure.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + ldatable.Rows.Count.ToString();


                // Closed explicitly before returning. The finally block then disposes the
                // connection and sets the field to null.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Cleared once the query has succeeded, so the catch block only sees lcSql when a
                // failure happened before this point.
                lcSql = null;


                // ToTable copies the rows visible through the default view into a new DataTable.
                // No sort or filter is set on that view here, so all filled rows are returned.
                return ldatable.DefaultView.ToTable(); ;
                #endregion


            }
            catch (Exception exc)
            {
                // Stays 0 when no line number can be read from the stack trace.
                int znLineNo = 0;
                // The line number is read only if pattern 12078 matches and the match does not
                // begin at the very start of the trace. Parsing then starts six characters after
                // the first occurrence of resource 12089 and takes the leading digits. If no
                // digits follow, TryParse fails and the value stays 0.
                if (System.Text.RegularExpressions.Regex.IsMatch(exc.StackTrace, StringTable.ReadString(12078)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exc.StackTrace, StringTable.ReadString(12078)).Index > 0)
                    {
                        int.TryParse(System.Text.RegularExpressions.Regex.Match(exc.StackTrace.Substring(exc.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6), @"^\d+").Value, out znLineNo);
                    }
                }
                // The message joins resource 12102 and the exception text, then a new line, then
                // resource 12466 with this method's name, then resource 12170 with the line
                // number.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + exc.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(12170) + znLineNo.ToString();
                // lcSql is logged with the error so the text built up to the failure point can be
                // inspected. It may be partial if the failure came while the query was being
                // assembled.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Null signals failure; the reason is in gcErrormessage.
                return null;
            }
            finally
            {
                // Runs after every return above, on success and on failure.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // The connection on loLdcommon is disposed and set to null on every path,
                // including the early checks. A caller must therefore assign a new connection to
                // loLdcommon.gcConn before calling this method again with the same object.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
