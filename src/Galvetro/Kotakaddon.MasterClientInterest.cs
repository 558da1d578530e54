/*
 * Runs two Oracle report queries and returns each result as a DataTable named "ldinfixengine", or
 * returns null and leaves the reason in loLdcommon.gcErrormessage. MasterClientInterest and
 * Branchdatamap follow the same path. Each checks that the shared connection on loLdcommon is open
 * and refuses a 32-bit process on a 64-bit OS. Each then builds a branch restriction from the
 * login fields and joins SQL fragments read from Resources.StringTable, with user values passed
 * through EscapeSqlLiteral. It fills a table through an OracleDataAdapter kept in
 * loLdcommon.moDataadapter. Both methods dispose that adapter and the connection on every exit and
 * set them to null, so gcConn must be opened again before each call.
 */
using System;
using System.Data;
namespace Galvetro
{
    public partial class Kotakaddon : Business.BllDisposable
    {

        /// <summary>
        /// Returns the rows of the client query for the login held in loLdcommon, optionally
        /// narrowed by tcClientfilter; a null or empty filter adds no client condition. On success
        /// it returns the table and sets gcErrormessage to the row count message. It returns null
        /// when the connection is not open, when the process bitness is refused, when no rows come
        /// back, or when any exception is thrown.
        /// </summary>
        public DataTable MasterClientInterest(Ldcommon.ldclasslibrary loLdcommon, string tcClientfilter)
        {
            // Declared outside the try so the catch block can pass the partly or fully built SQL
            // text to WriteToErrorLog.
            string lcSqlcommandtext = string.Empty;

            try
            {
                // This return still runs the finally block, so the unopened connection is disposed
                // and gcConn becomes null even here.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Unable to acquire connection with database";
                    return null;
                }

                // Only the mix of a 64-bit OS and a 32-bit process is refused; a 64-bit process,
                // or a 32-bit process on a 32-bit OS, continues.
                if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "The installed version of Oracle Database supports 64-Bit Operating System. Hence please log in with 64-bit client only.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return null;
                }
            #region Online_Report
                // lcHomebranch is appended to the query text later. It stays empty, adding no
                // branch condition, when gcBranchid does not start with "3" or equals
                // "3000000000". An empty gcBranchid makes Substring(0, 1) throw, which ends in the
                // catch block with a null result.
                string lcHomebranch = "";
                string lcHomebranchcode = "";

                if (loLdcommon.gcBranchid.Substring(0, 1) == "3")
                {
                    if (loLdcommon.gcBranchid != "3000000000")
                    {
                        // With gnSubho equal to 1 the login covers the several branches held in
                        // gaSubbranchho; any other value takes the else branch, which limits the
                        // query to the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i=0;
                            // The branch codes are written inline as an IN list only when
                            // gaSubbranchho has at most 75 entries or gnIndividuallogin is 1. A
                            // longer array for a login that is not individual uses the
                            // string-table condition in the else branch instead, built from the
                            // firm number and user id.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcHomebranch = " And comhomebranch.branch_code in (";
                                // The first entry is always added. The list then stops at the
                                // first blank entry that follows it, and " ) " is written at
                                // that point or after the last entry. For example, {"A","B",""} gives " And
                                // comhomebranch.branch_code in ('A'  , 'B'  ) ".
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcHomebranch = lcHomebranch + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchho[i]) + "' ";
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcHomebranch = lcHomebranch + " , ";
                                        }
                                        else
                                        {
                                            lcHomebranch = lcHomebranch + " ) ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcHomebranch = lcHomebranch + " ) ";
                                    }
                                }

                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    i = 0;
                                    lcHomebranchcode = lcHomebranchcode + " And comhomebranch.branch_code in (";
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.comp_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " comhomebranch.reghead_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.dealer_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.cu_regheadcode=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.dealer_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'" + " and dealmas.cu_regheadcode=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.teamleader_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.introducer_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " relmast.related_dealercode=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }

                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcHomebranchcode = lcHomebranchcode + " , ";
                                            }
                                            else
                                            {
                                                lcHomebranchcode = lcHomebranchcode + " ) ";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " ) ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Builds the branch condition from three string-table fragments,
                                // with the escaped firm number and user id placed between them;
                                // the quote closing gcUserid is written here as a literal.
                                lcHomebranch = Resources.StringTable.ReadString(525160);
                                lcHomebranch = lcHomebranch + Resources.StringTable.ReadString(364634) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + Resources.StringTable.ReadString(364707) + EscapeSqlLiteral(loLdcommon.gcUserid) + "' ";
                                lcHomebranch = lcHomebranch + Resources.StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            // Single-branch login: an equality test on the escaped gcBranchcode
                            // takes the place of the IN list.
                            lcHomebranch = " And comhomebranch.branch_code = '" + EscapeSqlLiteral(loLdcommon.gcBranchcode) + "' ";
                        }
                    }
                }
            #endregion

                lcSqlcommandtext = string.Empty;

                // The base query is this fixed sequence of string-table fragments, and their order
                // is the SQL text order, so inserting or moving one shifts every later clause.
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(403064);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789175);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789286);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789411);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789536);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789661);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789786);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1789911);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790036);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790161);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790276);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790337);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790460);

                // With gnAccessControl equal to 1, four more fragments are appended, the last one
                // followed by the escaped user id and a closing quote; any other value leaves all
                // four out.
                if (loLdcommon.gnAccessControl == 1)
                {
                    lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790587);
                    lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790704);
                    lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790825);
                    lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1790942) + EscapeSqlLiteral(loLdcommon.gcUserid) + "' ";
                }

                // The firm number condition, closed by the literal quote, is followed by the
                // branch restriction built above, which may be empty.
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791025) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + "' " + lcHomebranch;

                // The escaped tcClientfilter is inserted twice, each copy after its own
                // string-table fragment, and the second copy is closed by the literal quote.
                if (!String.IsNullOrEmpty(tcClientfilter))
                {
                    lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791108) + EscapeSqlLiteral(tcClientfilter) + Resources.StringTable.ReadString(1791189) + EscapeSqlLiteral(tcClientfilter) + "' ";
                }
                // These two trailing fragments end the statement after all the optional
                // conditions.
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(283587);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791270);

                // The adapter is stored on loLdcommon so that the finally block can dispose it
                // whichever path leaves the method.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcommandtext , loLdcommon.gcConn);
                System.Data.DataTable loDatatable = new System.Data.DataTable();
                // Fill runs the query on gcConn, which was checked open above and is still open
                // afterwards; the connection is closed or disposed further down.
                int i1 = loLdcommon.moDataadapter.Fill(loDatatable);

                // No rows is treated as a failure: the result is null with this message rather
                // than an empty table, and the table just filled is disposed.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Data not available for the selection criteria";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null;
                }
                // Branchdatamap gives its result the same table name.
                loDatatable.TableName= "ldinfixengine";
                // gcErrormessage also carries the success status; for example, 42 rows gives
                // "Total rows fetched = 42".
                loLdcommon.gcErrormessage = "Total rows fetched = " + loDatatable.Rows.Count;
                return loDatatable;
            }
            catch (Exception ex)
            {
                // strfunction_name stays empty unless "GetTestData" appears in the stack trace
                // after its first character. In that case it holds the stack trace text from six
                // characters past the start of the first occurrence to the end.
                string strfunction_name = string.Empty;

                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "GetTestData"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "GetTestData").Index > 0)
                    { strfunction_name = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("GetTestData", 0) + 6)); }
                }

                // The message names this method through reflection and appends strfunction_name.
                // WriteToErrorLog then receives the method name, the stack trace, this message,
                // the "Deliveryreports" label and whatever SQL text had been built before the
                // failure.
                loLdcommon.gcErrormessage = "Error in datafetching:" + ex.Message + Environment.NewLine + " Occured at: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " at GetTestData " + strfunction_name;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "Deliveryreports", lcSqlcommandtext );
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;

            }
            finally
            {
                // Runs after every return and after the catch block, so the early exits also
                // dispose the adapter and the connection and clear both fields; this gcConn object
                // cannot be used again after the call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Runs the branch mapping query for the login held in loLdcommon, with the same
        /// preconditions, branch restriction, empty-result handling, error logging and disposal as
        /// MasterClientInterest. It takes no client filter and has no access-control block. It also
        /// appends the hierarchy condition list built in lcHomebranchcode after the branch
        /// restriction.
        /// </summary>
        public DataTable Branchdatamap(Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlcommandtext = string.Empty;            

            try
            {

                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Unable to acquire connection with database";
                    return null;
                }

                // Same test as in MasterClientInterest, written as nested ifs: only a 32-bit
                // process on a 64-bit OS is refused.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "The installed version of Oracle Database supports 64-Bit Operating System. Hence please log in with 64-bit client only.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }
                }
            #region Online_Report
                string lcHomebranch = "";
                string lcHomebranchcode = "";

                // Same branch selection as MasterClientInterest; here both lcHomebranch and
                // lcHomebranchcode end up in the query text.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "3")
                {
                    if (loLdcommon.gcBranchid != "3000000000")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i=0;
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || loLdcommon.gnIndividuallogin == 1)
                            {
                                // The entries are joined by the same rule as the list in
                                // MasterClientInterest: the first entry is always written, the
                                // list stops at the first blank entry after it, and " ) " closes
                                // it.
                                lcHomebranch = " And comhomebranch.branch_code in (";
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcHomebranch = lcHomebranch + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchho[i]) + "' ";
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcHomebranch = lcHomebranch + " , ";
                                        }
                                        else
                                        {
                                            lcHomebranch = lcHomebranch + " ) ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcHomebranch = lcHomebranch + " ) ";
                                    }
                                }

                                // The second list is built only when at least one of the eight
                                // hierarchy filter flags is 1; if none is set, lcHomebranchcode
                                // stays empty and adds nothing to the query.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    i = 0;
                                    lcHomebranchcode = lcHomebranchcode + " And comhomebranch.branch_code in (";
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        // Each entry uses the column of the first flag that is
                                        // set, in this order: family, sub-family, dealer, current
                                        // dealer, cross dealer, team leader, introducer, otherwise
                                        // related dealer. For example, with gnDealerfilter and
                                        // gnTeamleaderfilter both 1, every entry tests
                                        // dealmas.dealer_code. Only gnRelationshipfilter set on
                                        // its own reaches the relmast branch.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.comp_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " comhomebranch.reghead_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.dealer_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.cu_regheadcode=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer case compares the same escaped code
                                            // with both dealer_code and cu_regheadcode.
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.dealer_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'" + " and dealmas.cu_regheadcode=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.teamleader_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " dealmas.introducer_code=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        else
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " relmast.related_dealercode=" + "'" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' ";

                                        }
                                        // Separators and the closing " ) " follow the same rule as
                                        // the branch list. A blank next entry closes the list and
                                        // stops the loop, and the last entry closes it too.
                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcHomebranchcode = lcHomebranchcode + " , ";
                                            }
                                            else
                                            {
                                                lcHomebranchcode = lcHomebranchcode + " ) ";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcHomebranchcode = lcHomebranchcode + " ) ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Over 75 branches for a login that is not individual: the same
                                // string-table branch condition as in MasterClientInterest is
                                // used. lcHomebranchcode stays empty, because the hierarchy list
                                // is built only in the inline case.
                                lcHomebranch = Resources.StringTable.ReadString(525160);
                                lcHomebranch = lcHomebranch + Resources.StringTable.ReadString(364634) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + Resources.StringTable.ReadString(364707) + EscapeSqlLiteral(loLdcommon.gcUserid) + "' ";
                                lcHomebranch = lcHomebranch + Resources.StringTable.ReadString(364768);
                            }
                        }
                        else
                        {
                            lcHomebranch = " And comhomebranch.branch_code = '" + EscapeSqlLiteral(loLdcommon.gcBranchcode) + "' ";
                        }
                    }
                }
                #endregion

                lcSqlcommandtext = string.Empty;

                // Fragment order is the SQL text order, as in MasterClientInterest.
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791317);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791364);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791429);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791522);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791623);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791712);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791823);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1791940);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792045);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792090);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792205);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792306);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792421);
                // The firm number comes first, then the branch restriction, a fixed string-table
                // fragment and the hierarchy list; either restriction may be empty.
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(507460) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + "' " + lcHomebranch + Resources.StringTable.ReadString(5646) + lcHomebranchcode;
                // The remaining fragments are appended in every case and finish the statement.
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(358023);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792561);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792624);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792683);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792762);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792881);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1792986);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1793099);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1793226);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1793353);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1793474);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1793527);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(11845);
                lcSqlcommandtext = lcSqlcommandtext + Resources.StringTable.ReadString(1793665);

                // Stored on loLdcommon so the finally block can dispose it. The count that Fill
                // returns is not kept; the check below uses Rows.Count instead.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcommandtext, loLdcommon.gcConn);
                System.Data.DataTable loDatatable = new System.Data.DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result gives null and the same message as in MasterClientInterest, and
                // the filled table is disposed.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Data not available for the selection criteria";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null;
                }
                loDatatable.TableName = "ldinfixengine";
                loLdcommon.gcErrormessage = "Total rows fetched = " + loDatatable.Rows.Count;
                return loDatatable;
            }
            catch (Exception ex)
            {
                // Same stack-trace extraction and error-log call as in MasterClientInterest, with
                // this method's name taken through reflection.
                string strfunction_name = string.Empty;

                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "GetTestData"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "GetTestData").Index > 0)
                    { strfunction_name = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("GetTestData", 0) + 6)); }
                }
                

                loLdcommon.gcErrormessage = "Error in datafetching:" + ex.Message + Environment.NewLine + " Occured at: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " at GetTestData " + strfunction_name;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "Deliveryreports",lcSqlcommandtext);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {                
                // As in MasterClientInterest, the adapter and the connection are disposed and
                // cleared on every exit, including the early returns.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Doubles each single quote so that a value placed between the quotes of a SQL literal
        /// reads its quotes as characters, not as the end of the literal; for example, A'B becomes
        /// A''B. Null is returned as null, which string concatenation then writes as nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
