/*
 * Builds one large Oracle query from fragments held in StringTable, runs it through an
 * OracleDataAdapter on the caller's open connection, and returns the rows as a DataTable named
 * Backoffcharges, or null with gcErrormessage set when a check or the query fails.
 * getOrderAssistcharges first checks the connection and the process bitness. It then turns the
 * firm, branch and product lists into IN conditions under several table aliases and splices them,
 * with the date range, into separate sections of the query before filling the table. Its finally
 * block disposes and clears both the adapter and the connection held on loLdcommon, so the caller
 * must supply a new connection before each call.
 */
using Business;
using globalreports;
using Ldcommon;
using Resources;
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Text.RegularExpressions;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {
        /// <summary>
        /// Returns the rows the assembled query selects for tdStartdate to tdEnddate. These are
        /// narrowed by the tilde-separated firm, branch and product lists; a blank list adds no
        /// condition. tnInclstkprice chooses between two query fragments: 0 selects one, and any
        /// other value, negative included, selects the other. On every return path, including the
        /// early null returns, the finally block disposes loLdcommon.gcConn and sets it to null.
        /// The three filter strings must be non-null, because Trim is called on each of them.
        /// </summary>
        public DataTable getOrderAssistcharges(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter, string tcProductFilter, ldclasslibrary loLdcommon, int tnInclstkprice)
        {
            // Declared outside the try so that the catch can log whatever part of the query was
            // built before the failure; it is still null if the failure comes before the first
            // append.
            string cmdtext = null;
            try
            {
                // A connection that is not open ends the call with null. This return is inside the
                // try, so the finally block still disposes the connection and clears gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Exchange database should be in open state";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS both checks are
                // skipped and the call continues.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "This Report software requires to run on 64 bit Operating system";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Each filter is kept as several strings because the query's sections refer to the
                // same firm, branch and product columns through different aliases (cu, cufd, ccu,
                // edp), and each section needs its own prefix. All of them stay empty when the
                // matching list is blank, so the concatenations further down add nothing for them.
                DataTable dt = new DataTable();
                string did_filter = "";
                string fdid_filter = "";
                string did_selfilter = "";
                string fdid_selfilter = "";
                string branch_code_filter = "";
                string branch_code_selfilter = "";
                string fdbranch_code_selfilter = "";
                string product_filter = "";
                string product_selfilter = "";
                string fdproduct_selfilter = "";

                // The firm list feeds four aliases. In the text EscapeFilterList returns, every ~
                // becomes ',' so if it returns 'A~B' the condition reads in ('A','B'); any quoting
                // around the whole list comes from that returned text.
                if ((tcFirmfilter.Trim() != string.Empty))
                {
                    did_filter = did_filter + " and cu.firm_id in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                    fdid_filter = fdid_filter + " and cufd.firm_id in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                    did_selfilter = did_selfilter + " and ccu.firm_id in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                    fdid_selfilter = fdid_selfilter + " and edp.firm_id in (" + EscapeFilterList(tcFirmfilter).Replace("~", "','") + ")";
                }

                // The branch list feeds three aliases. The third takes both its opening and its
                // separator from StringTable instead of the literal ',' so its shape is set by
                // those table entries, not by this line.
                if ((tcBranchFilter.Trim() != string.Empty))
                {
                    branch_code_filter = branch_code_filter + " and cu.branch_code in (" + EscapeFilterList(tcBranchFilter).Replace("~", "','") + ")";
                    branch_code_selfilter = branch_code_selfilter + " and ccu.branch_code in (" + EscapeFilterList(tcBranchFilter).Replace("~", "','") + ")";
                    fdbranch_code_selfilter = fdbranch_code_selfilter + StringTable.ReadString(789298) + EscapeFilterList(tcBranchFilter).Replace("~", StringTable.ReadString(789351)) + ")";
                }

                // Product conditions follow the same pattern as the branch conditions: two literal
                // forms for cu and ccu, and one whose prefix and separator are StringTable
                // entries.
                if ((tcProductFilter.Trim() != string.Empty))
                {
                    product_filter = product_filter + " and cu.product_code in (" + EscapeFilterList(tcProductFilter).Replace("~", "','") + ")";
                    product_selfilter = product_selfilter + " and ccu.product_code in (" + EscapeFilterList(tcProductFilter).Replace("~", "','") + ")";
                    fdproduct_selfilter = fdproduct_selfilter + StringTable.ReadString(789402) + EscapeFilterList(tcProductFilter).Replace("~", StringTable.ReadString(789467)) + ")";
                }

                // The query text is appended in a fixed order, and the fragments only form a valid
                // statement in this sequence, so inserting, removing or reordering a ReadString
                // call changes the SQL. Ids such as 791293, 791534, 314486 and 170848 recur
                // because the same fragment is reused in several similar sub-blocks.
                cmdtext = "";
                cmdtext += StringTable.ReadString(770666);
                cmdtext += StringTable.ReadString(770721);
                cmdtext += StringTable.ReadString(770810);
                cmdtext += StringTable.ReadString(770911);
                cmdtext += StringTable.ReadString(789530);
                cmdtext += StringTable.ReadString(789623);
                cmdtext += StringTable.ReadString(789720);
                cmdtext += StringTable.ReadString(789817);
                cmdtext += StringTable.ReadString(789912);
                cmdtext += StringTable.ReadString(770996);
                cmdtext += StringTable.ReadString(771111);
                cmdtext += StringTable.ReadString(771196);
                cmdtext += StringTable.ReadString(771285);
                cmdtext += StringTable.ReadString(771366);
                cmdtext += StringTable.ReadString(771475);
                cmdtext += StringTable.ReadString(771578);
                cmdtext += StringTable.ReadString(790007);
                cmdtext += StringTable.ReadString(790088);
                cmdtext += StringTable.ReadString(790191);
                cmdtext += StringTable.ReadString(790298);
                cmdtext += StringTable.ReadString(790397);
                cmdtext += StringTable.ReadString(790500);
                cmdtext += StringTable.ReadString(790607);
                cmdtext += StringTable.ReadString(790710);
                cmdtext += StringTable.ReadString(790805);
                cmdtext += StringTable.ReadString(790896);
                cmdtext += StringTable.ReadString(790993);
                cmdtext += StringTable.ReadString(791022);
                cmdtext += StringTable.ReadString(772942);
                cmdtext += StringTable.ReadString(773039);
                cmdtext += StringTable.ReadString(773142);
                cmdtext += StringTable.ReadString(773235);
                cmdtext += StringTable.ReadString(791200);
                cmdtext += StringTable.ReadString(791293);
                cmdtext += StringTable.ReadString(791342);
                cmdtext += StringTable.ReadString(791534);
                cmdtext += StringTable.ReadString(314486);
                cmdtext += StringTable.ReadString(170848);
                cmdtext += StringTable.ReadString(791645);
                cmdtext += StringTable.ReadString(791293);
                cmdtext += StringTable.ReadString(791728);
                cmdtext += StringTable.ReadString(791534);
                cmdtext += StringTable.ReadString(314486);
                cmdtext += StringTable.ReadString(170848);
                cmdtext += StringTable.ReadString(791920);
                cmdtext += StringTable.ReadString(791293);
                cmdtext += StringTable.ReadString(792005);
                cmdtext += StringTable.ReadString(791534);
                cmdtext += StringTable.ReadString(314486);
                cmdtext += StringTable.ReadString(170848);
                cmdtext += StringTable.ReadString(792205);
                cmdtext += StringTable.ReadString(791293);
                cmdtext += StringTable.ReadString(792286);
                cmdtext += StringTable.ReadString(791534);
                cmdtext += StringTable.ReadString(314486);
                cmdtext += StringTable.ReadString(170848);
                cmdtext += StringTable.ReadString(792486);
                cmdtext += StringTable.ReadString(791293);
                cmdtext += StringTable.ReadString(792569);
                cmdtext += StringTable.ReadString(792717);
                cmdtext += StringTable.ReadString(792808);
                cmdtext += StringTable.ReadString(792986);
                cmdtext += StringTable.ReadString(314486);
                cmdtext += StringTable.ReadString(170848);
                cmdtext += StringTable.ReadString(793172);
                cmdtext += StringTable.ReadString(791293);
                cmdtext += StringTable.ReadString(793255);
                cmdtext += StringTable.ReadString(793411);
                cmdtext += StringTable.ReadString(792808);
                cmdtext += StringTable.ReadString(792986);
                cmdtext += StringTable.ReadString(314486);
                cmdtext += StringTable.ReadString(170848);
                cmdtext += StringTable.ReadString(793500);
                cmdtext += StringTable.ReadString(793581);
                cmdtext += StringTable.ReadString(793652);
                cmdtext += StringTable.ReadString(793822);
                cmdtext += StringTable.ReadString(179060);
                cmdtext += StringTable.ReadString(793960);
                cmdtext += StringTable.ReadString(794047);
                cmdtext += StringTable.ReadString(793581);
                cmdtext += StringTable.ReadString(794150);
                cmdtext += StringTable.ReadString(793822);
                cmdtext += StringTable.ReadString(179060);
                cmdtext += StringTable.ReadString(793960);
                cmdtext += StringTable.ReadString(794328);
                cmdtext += StringTable.ReadString(794429);
                cmdtext += StringTable.ReadString(623907);
                cmdtext += StringTable.ReadString(794494);
                cmdtext += StringTable.ReadString(794607);
                cmdtext += StringTable.ReadString(794724);
                cmdtext += StringTable.ReadString(794845);
                cmdtext += StringTable.ReadString(794958);
                cmdtext += StringTable.ReadString(795075);
                cmdtext += StringTable.ReadString(795200);
                cmdtext += StringTable.ReadString(795275);
                cmdtext += StringTable.ReadString(795372);
                cmdtext += StringTable.ReadString(795453);
                cmdtext += StringTable.ReadString(795540);
                cmdtext += StringTable.ReadString(795637);
                cmdtext += StringTable.ReadString(795736);
                cmdtext += StringTable.ReadString(795821);
                cmdtext += StringTable.ReadString(795932);
                cmdtext += StringTable.ReadString(796068);
                // Each date is written as a day, an abbreviated month and a four-digit year by
                // ToString("dd-MMM-yyyy"), using the current culture's month names, and is
                // followed by ', 'dd-MMM-yyyy'). The fragment just before the date must therefore
                // leave a quoted literal open.
                cmdtext = cmdtext + StringTable.ReadString(796286) + tdStartdate.ToString("dd-MMM-yyyy") + "', 'dd-MMM-yyyy') ";
                // did_filter is appended right after the end-date bound, so the cu firm condition
                // is part of this first section only.
                cmdtext = cmdtext + StringTable.ReadString(796353) + tdEnddate.ToString("dd-MMM-yyyy") + "', 'dd-MMM-yyyy') " + did_filter + "";
                // The cu branch and product conditions follow fragment 796428; when the lists are
                // blank, both add empty strings and the fragments around them join directly.
                cmdtext = cmdtext + StringTable.ReadString(796428) + branch_code_filter + product_filter + "";
                cmdtext += StringTable.ReadString(778123);
                cmdtext += StringTable.ReadString(766228);
                cmdtext += StringTable.ReadString(778601);
                cmdtext += StringTable.ReadString(778650);
                cmdtext += StringTable.ReadString(395763);
                cmdtext += StringTable.ReadString(626705);
                cmdtext += StringTable.ReadString(796513);
                cmdtext += StringTable.ReadString(764458);
                cmdtext += StringTable.ReadString(796560);
                cmdtext += StringTable.ReadString(778993);
                cmdtext += StringTable.ReadString(779078);
                cmdtext += StringTable.ReadString(764562);
                cmdtext += StringTable.ReadString(779169);
                cmdtext += StringTable.ReadString(796718);
                cmdtext += StringTable.ReadString(588259);
                cmdtext += StringTable.ReadString(796795);

                // tnInclstkprice picks fragment 796975 when it is 0 and 797070 otherwise. The same
                // switch is repeated in four sub-blocks that differ only in the fragments around
                // it, so any change to this rule must be made in all four places.
                if (tnInclstkprice == 0)
                {
                    cmdtext += StringTable.ReadString(796975);
                }
                else
                {
                    cmdtext += StringTable.ReadString(797070);
                }

                cmdtext += StringTable.ReadString(588561);
                cmdtext += StringTable.ReadString(779610);
                cmdtext += StringTable.ReadString(797210);
                cmdtext += StringTable.ReadString(588259);
                cmdtext += StringTable.ReadString(797277);

                // This is the second copy of the tnInclstkprice switch; it must stay identical to
                // the other three.
                if (tnInclstkprice == 0)
                {
                    cmdtext += StringTable.ReadString(796975);
                }
                else
                {
                    cmdtext += StringTable.ReadString(797070);
                }

                cmdtext += StringTable.ReadString(588561);
                cmdtext += StringTable.ReadString(779610);
                cmdtext += StringTable.ReadString(797457);
                cmdtext += StringTable.ReadString(588259);
                cmdtext += StringTable.ReadString(797526);

                if (tnInclstkprice == 0)
                {
                    cmdtext += StringTable.ReadString(796975);
                }
                else
                {
                    cmdtext += StringTable.ReadString(797070);
                }

                cmdtext += StringTable.ReadString(588561);
                cmdtext += StringTable.ReadString(779610);
                cmdtext += StringTable.ReadString(797714);
                cmdtext += StringTable.ReadString(588259);
                cmdtext += StringTable.ReadString(797779);

                if (tnInclstkprice == 0)
                {
                    cmdtext += StringTable.ReadString(796975);
                }
                else
                {
                    cmdtext += StringTable.ReadString(797070);
                }

                cmdtext += StringTable.ReadString(588561);
                cmdtext += StringTable.ReadString(779610);
                cmdtext += StringTable.ReadString(797967);
                cmdtext += StringTable.ReadString(588259);
                cmdtext += StringTable.ReadString(798034);
                cmdtext += StringTable.ReadString(798166);
                cmdtext += StringTable.ReadString(779904);
                cmdtext += StringTable.ReadString(780021);
                cmdtext += StringTable.ReadString(780163);
                cmdtext += StringTable.ReadString(798314);
                cmdtext += StringTable.ReadString(588561);
                cmdtext += StringTable.ReadString(29643);
                cmdtext += StringTable.ReadString(798411);
                cmdtext += StringTable.ReadString(588259);
                cmdtext += StringTable.ReadString(798480);
                cmdtext += StringTable.ReadString(798166);
                cmdtext += StringTable.ReadString(779904);
                cmdtext += StringTable.ReadString(780021);
                cmdtext += StringTable.ReadString(780163);
                cmdtext += StringTable.ReadString(798314);
                cmdtext += StringTable.ReadString(588561);
                cmdtext += StringTable.ReadString(29643);
                cmdtext += StringTable.ReadString(798620);
                cmdtext += StringTable.ReadString(798687);
                cmdtext += StringTable.ReadString(798742);
                cmdtext += StringTable.ReadString(798896);
                cmdtext += StringTable.ReadString(384185);
                cmdtext += StringTable.ReadString(799013);
                cmdtext += StringTable.ReadString(799084);
                cmdtext += StringTable.ReadString(798687);
                cmdtext += StringTable.ReadString(799171);
                cmdtext += StringTable.ReadString(798896);
                cmdtext += StringTable.ReadString(384185);
                cmdtext += StringTable.ReadString(799013);
                cmdtext += StringTable.ReadString(799333);
                cmdtext += StringTable.ReadString(799418);
                cmdtext += StringTable.ReadString(799467);
                cmdtext += StringTable.ReadString(799510);
                cmdtext += StringTable.ReadString(799615);
                cmdtext += StringTable.ReadString(799732);
                cmdtext += StringTable.ReadString(799853);
                cmdtext += StringTable.ReadString(799966);
                cmdtext += StringTable.ReadString(800083);
                cmdtext += StringTable.ReadString(795200);
                cmdtext += StringTable.ReadString(800208);
                cmdtext += StringTable.ReadString(800309);
                cmdtext += StringTable.ReadString(800394);
                cmdtext += StringTable.ReadString(800485);
                cmdtext += StringTable.ReadString(800566);
                cmdtext += StringTable.ReadString(800669);
                cmdtext += StringTable.ReadString(795821);
                cmdtext += StringTable.ReadString(795932);
                cmdtext += StringTable.ReadString(800758);
                // The second section has its own date fragments (784020, 784101). It narrows firms
                // through the cufd alias but branches and products through ccu, so a firm list and
                // a branch list act on different aliases here.
                cmdtext = cmdtext + StringTable.ReadString(784020) + tdStartdate.ToString("dd-MMM-yyyy") + "', 'dd-MMM-yyyy') ";
                cmdtext = cmdtext + StringTable.ReadString(784101) + tdEnddate.ToString("dd-MMM-yyyy") + "', 'dd-MMM-yyyy') ";
                cmdtext = cmdtext + fdid_filter + "" + branch_code_selfilter + product_selfilter;
                cmdtext += StringTable.ReadString(800972);
                cmdtext += StringTable.ReadString(784428);
                cmdtext += StringTable.ReadString(766228);
                cmdtext += StringTable.ReadString(785096);
                cmdtext += StringTable.ReadString(785149);
                cmdtext += StringTable.ReadString(785198);
                cmdtext += StringTable.ReadString(785247);
                cmdtext += StringTable.ReadString(796513);
                cmdtext += StringTable.ReadString(764458);
                cmdtext += StringTable.ReadString(801043);
                cmdtext += StringTable.ReadString(801108);
                cmdtext += StringTable.ReadString(801201);
                cmdtext += StringTable.ReadString(801300);
                cmdtext += StringTable.ReadString(801389);
                cmdtext += StringTable.ReadString(796718);
                cmdtext += StringTable.ReadString(801474);
                cmdtext += StringTable.ReadString(801527);
                cmdtext += StringTable.ReadString(801582);
                cmdtext += StringTable.ReadString(801633);
                cmdtext += StringTable.ReadString(801686);
                cmdtext += StringTable.ReadString(801741);
                cmdtext += StringTable.ReadString(801794);
                cmdtext += StringTable.ReadString(801843);
                cmdtext += StringTable.ReadString(801890);
                cmdtext += StringTable.ReadString(802026);
                // The third section uses date fragments 802117 and 802206, then the edp firm
                // condition and the branch and product conditions whose prefixes and separators
                // come from StringTable.
                cmdtext = cmdtext + StringTable.ReadString(802117) + tdStartdate.ToString("dd-MMM-yyyy") + "', 'dd-MMM-yyyy') ";
                cmdtext = cmdtext + StringTable.ReadString(802206) + tdEnddate.ToString("dd-MMM-yyyy") + "', 'dd-MMM-yyyy') ";
                cmdtext = cmdtext + fdid_selfilter + fdbranch_code_selfilter + fdproduct_selfilter + "";
                cmdtext += StringTable.ReadString(802295);
                cmdtext += StringTable.ReadString(802402);
                cmdtext += StringTable.ReadString(802493);
                cmdtext += StringTable.ReadString(802580);
                cmdtext += StringTable.ReadString(766228);
                cmdtext += StringTable.ReadString(802677);
                cmdtext += StringTable.ReadString(802738);
                cmdtext += StringTable.ReadString(802795);
                cmdtext += StringTable.ReadString(802852);
                cmdtext += StringTable.ReadString(802909);
                cmdtext += StringTable.ReadString(802958);
                cmdtext += StringTable.ReadString(803160);
                // did_selfilter, the ccu firm condition, is placed between two fixed fragments
                // rather than at the end of a section, so it is embedded inside that part of the
                // statement.
                cmdtext = cmdtext + StringTable.ReadString(803265) + did_selfilter + StringTable.ReadString(365262);
                cmdtext += StringTable.ReadString(803366);
                cmdtext += StringTable.ReadString(803469);
                cmdtext += StringTable.ReadString(803564);
                cmdtext += StringTable.ReadString(803687);
                cmdtext += StringTable.ReadString(803796);
                cmdtext += StringTable.ReadString(803938);
                cmdtext += StringTable.ReadString(766228);
                cmdtext += StringTable.ReadString(788826);
                cmdtext += StringTable.ReadString(788883);
                cmdtext += StringTable.ReadString(804055);
                cmdtext += StringTable.ReadString(788995);
                cmdtext += StringTable.ReadString(789060);

                // The adapter is kept on loLdcommon rather than in a local so that the finally
                // block can dispose it through the same field. Because the connection is already
                // open, Fill leaves it open, which is why it is closed explicitly afterwards.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(cmdtext, loLdcommon.gcConn);

                loLdcommon.moDataadapter.Fill(dt);
                dt.TableName = "Backoffcharges";
                // gcErrormessage is set on success too, for example "Total count is: 42" for 42
                // rows, so a non-empty message does not mean failure; only a null return does.
                loLdcommon.gcErrormessage = "Total count is: " + dt.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                cmdtext = null;
                // DefaultView has no sort or row filter set here, so ToTable returns a new table
                // with the same rows in the order they were filled.
                return dt.DefaultView.ToTable();
            }
            catch (Exception tex)
            {
                // Builds a location hint from the stack trace. When the pattern matches past
                // position 0, the text from six characters after the first " line" (the five
                // characters of " line" plus one more) to the end of the trace becomes the hint.
                string lcAction = string.Empty;
                if (Regex.IsMatch(tex.StackTrace, @" line  \b(\d+)\b"))
                {
                    if (Regex.Match(tex.StackTrace, @" line  \b(\d+)\b").Index > 0)
                    {
                        lcAction = Convert.ToString(tex.StackTrace.Substring(tex.StackTrace.IndexOf(" line", 0) + 6));
                    }
                }
                // The error text joins the exception message, the current method's name and that
                // hint. It is logged together with the firm filter and the SQL assembled so far,
                // which may be partial or null.
                loLdcommon.gcErrormessage = "Error : " + tex.Message + Environment.NewLine + " Line :" + MethodInfo.GetCurrentMethod().Name + ":" + lcAction;
                loLdcommon.WriteToErrorLog("getOrderAssistcharges", tex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", cmdtext);
                // The connection is closed here and disposed again by finally; null is the failure
                // result.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs after every return and every exception. The adapter and the connection
                // on loLdcommon are disposed and set to null, so the shared object holds no
                // connection afterwards and a later call would find gcConn null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
