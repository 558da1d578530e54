/*
 * Builds one long Oracle query from numbered StringTable fragments, spliced with escaped firm,
 * branch and date values, then runs it on the shared connection held by the Ldcommon object and
 * returns the rows as a DataTable. First it checks the process bitness and that the connection is
 * already open. In either failure case it reports only through gcErrormessage and a null result.
 * Branch filter strings are assembled next from the branch id and the sub-branch arrays, and
 * tnBounceContract chooses which of two query shapes receives them. The adapter and connection are
 * disposed and cleared on every exit, so each call needs a fresh open connection from the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using LdAddon;
using Resources;
namespace dalvezo
{
    public partial class AtombankImporter : Business.BllDisposable
    {
        /// <summary>
        /// Callers can tell success only from a non-null result. Every failure path returns null
        /// and leaves its reason in loLdcommon.gcErrormessage, while success leaves "rowcount:N"
        /// there. Of the parameters, only tdTransactiondate, loLdcommon and tnBounceContract are
        /// read by the code below.
        /// </summary>
        public DataTable CommodityOutsourcestaticwithnewformat_gst(DateTime tdTransactiondate, DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcImportClientList, LdAddon.ldclasslibrary loLdAddon, int tnBounceContract)
        {

            // Declared outside the try so the catch block can pass whatever query text was built
            // before a failure to the error log; it is still empty if the failure happens before
            // query building starts.
            String lcQ = String.Empty;

            try
            {

                // The bitness check applies only on a 64-bit OS: a 32-bit process there is
                // refused, with the connection closed first. On a 32-bit OS the method goes
                // straight on to the connection check.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "True64bitOpsrun32bit";
                        if ((loLdcommon.gcConn.State == ConnectionState.Open))
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }


                // The method never opens the connection itself; it must arrive open. An early
                // return here still passes through the finally block, which disposes and nulls
                // gcConn.
                if (!(loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcErrormessage = "ConnectionStringSetFailed";
                    return null;
                }

                // Conditions 2, 3 and 4 are spliced into the query later. All of them stay empty,
                // adding no text, unless the branch id starts with "Z" and is not "Z0000".
                String lcWHERE_CONDITION1 = String.Empty;
                String lcWHERE_CONDITION2 = String.Empty;
                String lcWHERE_CONDITION3 = String.Empty;
                String lcWHERE_CONDITION4 = String.Empty;

                // An empty gcBranchid makes Substring(0, 1) throw, which lands in the catch block
                // and yields a null result with a logged error.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "Z")
                {

                    if (loLdcommon.gcBranchid != "Z0000")
                    {
                        // With gnSubho set to 1, list conditions are built from the gaSubbranchho
                        // array, and the family-style filter list from gaSubbranchcode. Any other
                        // value uses the single branch code instead (see the else branch below),
                        // and condition 2 then stays empty.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lncondition1 = 0;
                            lcWHERE_CONDITION1 = StringTable.ReadString(813473);
                            lcWHERE_CONDITION4 = StringTable.ReadString(813473);
                            lcWHERE_CONDITION3 = StringTable.ReadString(813473);
                            lncondition1 = 0;
                            // Worked trace for gaSubbranchho = {"A1", "B2", ""}. At index 0 it
                            // appends the prefix plus "A1' ", sees a non-blank "B2" next, and adds
                            // " ,". At index 1 it appends the prefix plus "B2' ", sees a blank
                            // next, adds " '') " and breaks. For {"A1"} alone, " '') " is added
                            // because no next entry exists, and the loop ends on its own.
                            for (lncondition1 = 0; lncondition1 <= loLdcommon.gaSubbranchho.Length - 1; lncondition1++)
                            {
                                // Each value passes through EscapeSqlText before being placed
                                // between the fragment and the closing quote, so a quote inside a
                                // sub-branch id cannot end the literal early.
                                lcWHERE_CONDITION1 += StringTable.ReadString(364370) + EscapeSqlText(loLdcommon.gaSubbranchho[lncondition1]) + "' ";
                                lcWHERE_CONDITION4 += StringTable.ReadString(637286) + EscapeSqlText(loLdcommon.gaSubbranchho[lncondition1]) + "' ";
                                lcWHERE_CONDITION3 += StringTable.ReadString(13116) + EscapeSqlText(loLdcommon.gaSubbranchho[lncondition1]) + "' ";

                                // An empty or blank entry after the current one ends the list: it
                                // is closed with an extra '' value and the loop stops, so later
                                // entries are ignored. When the array runs out without a blank
                                // entry, the last entry closes it the same way.
                                if (lncondition1 + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lncondition1 + 1].Trim() != String.Empty)
                                    {
                                        lcWHERE_CONDITION1 += " ,";
                                        lcWHERE_CONDITION4 += " ,";
                                        lcWHERE_CONDITION3 += " ,";
                                    }
                                    else
                                    {
                                        lcWHERE_CONDITION1 += " '') ";
                                        lcWHERE_CONDITION4 += " '') ";
                                        lcWHERE_CONDITION3 += " '') ";
                                        break;
                                    }
                                }
                                else
                                {
                                    lcWHERE_CONDITION1 += " '') ";
                                    lcWHERE_CONDITION4 += " '') ";
                                    lcWHERE_CONDITION3 += " '') ";
                                }

                            }
                            // Condition 2 is only built when at least one of these eight filter
                            // flags equals 1; otherwise it stays empty and adds nothing to the
                            // query.
                            if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1) || (loLdcommon.gnCrossdealerfilter == 1))
                            {                               
                                lncondition1 = 0;
                                lcWHERE_CONDITION2 += " ( trim(hoffamcode) in (";
                                lncondition1 = 0;
                                // This loop follows the same pattern as the one above, over
                                // gaSubbranchcode: entries are separated by " ,", and the list is
                                // closed with " '') " either at the first blank following entry or
                                // after the last entry.
                                for (lncondition1 = 0; lncondition1 <= loLdcommon.gaSubbranchcode.Length - 1; lncondition1++)
                                {


                                    // The flags are tested in a fixed order: family, sub-family,
                                    // dealer, current dealer, cross dealer, team leader,
                                    // introducer. The first flag that equals 1 chooses the
                                    // fragment, and that same fragment is used for every entry, so
                                    // setting several flags has the same effect as setting only
                                    // the earliest one.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13161) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";

                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13194) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13233) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13274) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // The cross-dealer case is the only one that writes each
                                        // code twice. It reuses the dealer fragment, then adds a
                                        // second fragment followed by the same escaped code again.
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13233) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + StringTable.ReadString(13323) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";

                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13380) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";

                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {

                                        lcWHERE_CONDITION2 += StringTable.ReadString(13423) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";

                                    }
                                    else
                                    {
                                        // This branch runs only when the relationship flag is the
                                        // one that is set, because the enclosing if requires at
                                        // least one flag to be 1 and every other flag has already
                                        // been ruled out.
                                        lcWHERE_CONDITION2 += StringTable.ReadString(13474) + EscapeSqlText(loLdcommon.gaSubbranchcode[lncondition1]) + "' ";

                                    }
                                    if (lncondition1 + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lncondition1 + 1].Trim() != String.Empty)
                                        {
                                            lcWHERE_CONDITION2 += " ,";

                                        }
                                        else
                                        {
                                            lcWHERE_CONDITION2 += " '') ";

                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcWHERE_CONDITION2 += " '') ";
                                    }

                                }
                            }
                        }
                        else
                        {
                            // For a single branch, the escaped gcBranchcode is compared directly
                            // in three forms, one for each condition, and condition 2 stays empty.
                            lcWHERE_CONDITION1= " ( maccbrancode.cbrancode='" + EscapeSqlText(loLdcommon.gcBranchcode) + "' ";
                            lcWHERE_CONDITION4= " ( trim(contract.permitbranch)='" + EscapeSqlText(loLdcommon.gcBranchcode) + "' ";
                            lcWHERE_CONDITION3= " ( trim(cbrancode)='" + EscapeSqlText(loLdcommon.gcBranchcode) + "' ";
                        }
                    }

                }
              
                DataTable loDatatable = new DataTable();
                // A value of 0 builds the first query shape, which takes the branch conditions.
                // Any other value builds the second shape, which reads gcFinancialyear and uses
                // none of the branch conditions.
                if (tnBounceContract.Equals(0))
                {

                    lcQ = StringTable.ReadString(833116);
                    lcQ += StringTable.ReadString(833155);
                    lcQ += StringTable.ReadString(833250);
                    lcQ += StringTable.ReadString(833345);
                    lcQ += StringTable.ReadString(833396);
                    lcQ += StringTable.ReadString(816642);
                    lcQ += StringTable.ReadString(29159);
                    lcQ += StringTable.ReadString(833517);
                    lcQ += StringTable.ReadString(833584);
                    lcQ += StringTable.ReadString(833675);
                    lcQ += StringTable.ReadString(319933);
                    lcQ += StringTable.ReadString(833784) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    // The transaction date is turned into text with the format string held in
                    // fragment 435. Both query shapes use that same format, so changing that
                    // fragment changes every date literal here.
                    lcQ += StringTable.ReadString(833869) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    // Condition 4 is appended after three separate fragments (here, at the repeat
                    // below, and once more further down), so each of those query sections gets the
                    // same branch restriction.
                    lcQ += StringTable.ReadString(834001) + lcWHERE_CONDITION4;
                    lcQ += StringTable.ReadString(693776);
                    lcQ += StringTable.ReadString(834092);
                    lcQ += StringTable.ReadString(834157);
                    lcQ += StringTable.ReadString(834230);
                    lcQ += StringTable.ReadString(834269);
                    lcQ += StringTable.ReadString(833250);
                    lcQ += StringTable.ReadString(834358);
                    lcQ += StringTable.ReadString(833396);
                    lcQ += StringTable.ReadString(816642);
                    lcQ += StringTable.ReadString(29159);
                    lcQ += StringTable.ReadString(833517);
                    lcQ += StringTable.ReadString(833584);
                    lcQ += StringTable.ReadString(833675);
                    lcQ += StringTable.ReadString(319933);
                    lcQ += StringTable.ReadString(833784) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    lcQ += StringTable.ReadString(833869) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    lcQ += StringTable.ReadString(834415) + lcWHERE_CONDITION4;
                    lcQ += StringTable.ReadString(700508);
                    lcQ += StringTable.ReadString(834092);
                    lcQ += StringTable.ReadString(846817);
                    lcQ += StringTable.ReadString(846886);
                    lcQ += StringTable.ReadString(846925);
                    lcQ += StringTable.ReadString(847018);
                    lcQ += StringTable.ReadString(847111);
                    lcQ += StringTable.ReadString(847166);
                    lcQ += StringTable.ReadString(847285);
                    lcQ += StringTable.ReadString(775777);
                    lcQ += StringTable.ReadString(847350);
                    lcQ += StringTable.ReadString(847421);
                    lcQ += StringTable.ReadString(847510);
                    lcQ += StringTable.ReadString(847617);
                    lcQ += StringTable.ReadString(847682) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    lcQ += StringTable.ReadString(847771) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                    lcQ += StringTable.ReadString(5646) + lcWHERE_CONDITION4;
                    lcQ += StringTable.ReadString(840880);
                    lcQ += StringTable.ReadString(847872);
                    lcQ += StringTable.ReadString(847943);
                    lcQ += StringTable.ReadString(834579);
                    lcQ += StringTable.ReadString(848014);
                    lcQ += StringTable.ReadString(834818);
                    lcQ += StringTable.ReadString(834909);
                    lcQ += StringTable.ReadString(848200);
                    lcQ += StringTable.ReadString(835166);
                    lcQ += StringTable.ReadString(835261);
                    lcQ += StringTable.ReadString(835415);
                    lcQ += StringTable.ReadString(835569);
                    lcQ += StringTable.ReadString(835723);
                    lcQ += StringTable.ReadString(835826);
                    lcQ += StringTable.ReadString(835941);
                    lcQ += StringTable.ReadString(704476);
                    lcQ += StringTable.ReadString(836050);
                    lcQ += StringTable.ReadString(162521);
                    lcQ += StringTable.ReadString(161860);
                    lcQ += StringTable.ReadString(161903);
                    lcQ += StringTable.ReadString(836236);
                    lcQ += StringTable.ReadString(704476);
                    lcQ += StringTable.ReadString(836307);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(257816);
                    lcQ += StringTable.ReadString(29643);
                    lcQ += StringTable.ReadString(836528);
                    lcQ += StringTable.ReadString(704476);
                    lcQ += StringTable.ReadString(836599);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(257816);
                    lcQ += StringTable.ReadString(29643);
                    lcQ += StringTable.ReadString(836785);
                    lcQ += StringTable.ReadString(704476);
                    lcQ += StringTable.ReadString(836858);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(257816);
                    lcQ += StringTable.ReadString(29643);
                    lcQ += StringTable.ReadString(837036);
                    lcQ += StringTable.ReadString(837109);
                    lcQ += StringTable.ReadString(837146);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(837376);
                    lcQ += StringTable.ReadString(837419);
                    lcQ += StringTable.ReadString(837466);
                    lcQ += StringTable.ReadString(837523);
                    lcQ += StringTable.ReadString(837582);
                    lcQ += StringTable.ReadString(848392);
                    lcQ += StringTable.ReadString(848451);
                    lcQ += StringTable.ReadString(848510);
                    lcQ += StringTable.ReadString(837109);
                    lcQ += StringTable.ReadString(848621);
                    lcQ += StringTable.ReadString(848740);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(257816);
                    lcQ += StringTable.ReadString(29643);
                    lcQ += StringTable.ReadString(848853);
                    lcQ += StringTable.ReadString(837862);
                    lcQ += StringTable.ReadString(837915);
                    lcQ += StringTable.ReadString(848922);
                    lcQ += StringTable.ReadString(849033);
                    lcQ += StringTable.ReadString(849144);
                    lcQ += StringTable.ReadString(849241);
                    lcQ += StringTable.ReadString(849415);
                    lcQ += StringTable.ReadString(838238);
                    lcQ += StringTable.ReadString(838315) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    lcQ += StringTable.ReadString(849587);
                    lcQ += StringTable.ReadString(838572);
                    lcQ += StringTable.ReadString(838641) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    // Conditions 2 and 3 are joined with no separator, and either can be empty
                    // depending on the branch path taken above.
                    lcQ += StringTable.ReadString(849797) + lcWHERE_CONDITION2 + lcWHERE_CONDITION3;
                    lcQ += StringTable.ReadString(838890);
                    lcQ += StringTable.ReadString(838953) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    lcQ += StringTable.ReadString(839036);
                    lcQ += StringTable.ReadString(831929);
                    lcQ += StringTable.ReadString(839153);
                    lcQ += StringTable.ReadString(839305);
                    lcQ += StringTable.ReadString(11845);
                    lcQ += StringTable.ReadString(850003);
                    lcQ += StringTable.ReadString(839568);
                }
                else
                {

                    // This second shape includes the firm number, the financial year and the
                    // transaction date, but no text from the branch-condition strings.
                    lcQ = StringTable.ReadString(850161);
                    lcQ += StringTable.ReadString(839662);
                    lcQ += StringTable.ReadString(839812);
                    lcQ += StringTable.ReadString(839942);
                    lcQ += StringTable.ReadString(839993);
                    lcQ += StringTable.ReadString(840143);
                    lcQ += StringTable.ReadString(168315);
                    lcQ += StringTable.ReadString(168366);
                    lcQ += StringTable.ReadString(840198);
                    lcQ += StringTable.ReadString(326273);
                    lcQ += StringTable.ReadString(840285);
                    lcQ += StringTable.ReadString(827103);
                    lcQ += StringTable.ReadString(326746);
                    lcQ += StringTable.ReadString(172944);
                    lcQ += StringTable.ReadString(840429);
                    lcQ += StringTable.ReadString(840506);
                    lcQ += StringTable.ReadString(827882) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    // The financial year is escaped and quoted in the same way as the firm number.
                    // Only this shape uses it, and it appears twice.
                    lcQ += StringTable.ReadString(827989) + EscapeSqlText(loLdcommon.gcFinancialyear) + "' ";
                    lcQ += StringTable.ReadString(840652);
                    lcQ += StringTable.ReadString(828102) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(833966);
                    lcQ += StringTable.ReadString(840771);
                    lcQ += StringTable.ReadString(840880);
                    lcQ += StringTable.ReadString(840921);
                    lcQ += StringTable.ReadString(841044);
                    lcQ += StringTable.ReadString(842077);
                    lcQ += StringTable.ReadString(826746);
                    lcQ += StringTable.ReadString(841348);
                    lcQ += StringTable.ReadString(826902);
                    lcQ += StringTable.ReadString(827235);
                    lcQ += StringTable.ReadString(827103);
                    lcQ += StringTable.ReadString(104945);
                    lcQ += StringTable.ReadString(172944);
                    lcQ += StringTable.ReadString(842130);
                    lcQ += StringTable.ReadString(827738);
                    lcQ += StringTable.ReadString(827882) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    lcQ += StringTable.ReadString(827989) + EscapeSqlText(loLdcommon.gcFinancialyear) + "' ";
                    lcQ += StringTable.ReadString(828102) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                    lcQ += StringTable.ReadString(828238);
                    lcQ += StringTable.ReadString(700508);
                    lcQ += StringTable.ReadString(842203);
                    lcQ += StringTable.ReadString(842324);
                    lcQ += StringTable.ReadString(834579);
                    lcQ += StringTable.ReadString(850204);
                    lcQ += StringTable.ReadString(834818);
                    lcQ += StringTable.ReadString(842633);
                    lcQ += StringTable.ReadString(850380);
                    lcQ += StringTable.ReadString(835166);
                    lcQ += StringTable.ReadString(842950);
                    lcQ += StringTable.ReadString(843069);
                    lcQ += StringTable.ReadString(843188);
                    lcQ += StringTable.ReadString(835723);
                    lcQ += StringTable.ReadString(835826);
                    lcQ += StringTable.ReadString(835941);
                    lcQ += StringTable.ReadString(704476);
                    lcQ += StringTable.ReadString(850568);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(257816);
                    lcQ += StringTable.ReadString(29643);
                    lcQ += StringTable.ReadString(850756);
                    lcQ += StringTable.ReadString(704476);
                    lcQ += StringTable.ReadString(850827);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(257816);
                    lcQ += StringTable.ReadString(29643);
                    lcQ += StringTable.ReadString(851007);
                    lcQ += StringTable.ReadString(837109);
                    lcQ += StringTable.ReadString(844232);
                    lcQ += StringTable.ReadString(836483);
                    lcQ += StringTable.ReadString(837376);
                    lcQ += StringTable.ReadString(837419);
                    lcQ += StringTable.ReadString(844424);
                    lcQ += StringTable.ReadString(844487);
                    lcQ += StringTable.ReadString(844552);
                    lcQ += StringTable.ReadString(837641);
                    lcQ += StringTable.ReadString(837706);
                    lcQ += StringTable.ReadString(844617);
                    lcQ += StringTable.ReadString(851084);
                    lcQ += StringTable.ReadString(844880);
                    lcQ += StringTable.ReadString(851149);
                    lcQ += StringTable.ReadString(851297);
                    lcQ += StringTable.ReadString(845404);
                    lcQ += StringTable.ReadString(838315) + EscapeSqlText(loLdcommon.gcFirmnumber) + "' ";
                    lcQ += StringTable.ReadString(845489);
                    lcQ += StringTable.ReadString(851439);
                    lcQ += StringTable.ReadString(845762);
                    lcQ += StringTable.ReadString(845845);
                    lcQ += StringTable.ReadString(845972);
                    lcQ += StringTable.ReadString(846095);
                    lcQ += StringTable.ReadString(846164);
                    lcQ += StringTable.ReadString(846287);
                    lcQ += StringTable.ReadString(846404);
                    lcQ += StringTable.ReadString(846523);
                    lcQ += StringTable.ReadString(846673);

                }

                // The adapter is kept in the shared loLdcommon field rather than in a local
                // variable, so the finally block can dispose it whichever way the method exits.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQ, loLdcommon.gcConn);
                // The connection is already open at this point, and Fill leaves it open. It is
                // therefore closed explicitly just below, once the rows are loaded.
                int liDatarowscount = loLdcommon.moDataadapter.Fill(loDatatable);
                loDatatable.TableName = "TbsTran";
                // On success, gcErrormessage is overwritten with the row count. A caller that
                // reads this field afterwards sees a status line, not an error.
                loLdcommon.gcErrormessage = "rowcount:" + loDatatable.Rows.Count;

                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                lcQ = null;
                // DefaultView.ToTable() copies the rows into a new DataTable. No sort or filter is
                // set on the view here, so the copy has the same rows in the same order as
                // loDatatable.
                return loDatatable.DefaultView.ToTable();


            }
            catch (Exception loerror)
            {
                int lineNumber = 0;
                if (Regex.IsMatch(loerror.StackTrace, @":line \d+$"))
                {
                    if (Regex.Match(loerror.StackTrace, @":line \d+$").Index > 0)
                    {
                        // LastIndexOf finds the last ":line" in the trace, which is the frame
                        // the regex confirmed ends with a line number.
                        lineNumber = Convert.ToInt32(loerror.StackTrace.Substring(loerror.StackTrace.LastIndexOf(":line") + 6));
                    }
                }
                // The message is laid out as "Error:<message>", a newline, then
                // "Classmethod:<method name>Line:<n>", with no separator between the method name
                // and "Line:".
                loLdcommon.gcErrormessage = "Error:" + loerror.Message + System.Environment.NewLine + "Classmethod:" + System.Reflection.MethodBase.GetCurrentMethod().Name + "Line:" + lineNumber;
                // The log receives the stack trace, the composed message, the firm number, the
                // user id and lcQ. lcQ holds the query text as far as it was built, or null if the
                // failure came after the successful read reset it.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loerror.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcQ);
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This disposes whatever adapter is in the shared field. That includes one left by
                // an earlier call, when this call returned before it could create its own.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null)
                {
                    loLdcommon.gcConn.Dispose();
                }
                // Clearing gcConn on every exit means the Ldcommon object cannot be reused for
                // another call until the caller assigns and opens a new connection.
                loLdcommon.gcConn = null;

            }
        }

        private static string EscapeSqlText(object toValue)
        {
            // Convert.ToString turns a null argument into an empty string. Each single quote is
            // doubled, so "O'Neil" becomes "O''Neil", which stays a single literal inside the
            // quotes the callers wrap around it.
            return Convert.ToString(toValue).Replace("'", "''");
        }
    }
}
