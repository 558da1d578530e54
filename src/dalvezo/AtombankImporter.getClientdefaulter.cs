/*
 * Builds one Oracle query for the client defaulter report, runs it on the connection held by the
 * passed ldclasslibrary instance, and returns the rows as a DataTable, or null with a message in
 * gcErrormessage. Most of the SQL text comes from the string table through ReadText. The firm
 * number, user id, branch and group codes pass through EscapeSql, and the transaction date and
 * financial year are spliced in between the stored pieces. Branch and group conditions are built
 * first from the user's branch settings and then inserted at fixed points in the query. The
 * caller's connection must be open on entry, and the finally block disposes it and sets gcConn to
 * null, so each call needs a fresh connection.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Business;
using System.Diagnostics;

namespace dalvezo
{
    /// <summary>
    /// This class builds the client defaulter report
    /// </summary>
    public partial class AtombankImporter : BllDisposable
    {
        /// <summary>
        /// This function returns a data table. The data table is used in client defaulter
        /// </summary>
        /// <param name="loLdcommon">instance of ldclasslibrary</param>
        /// <param name="tdTransactiondate">date of transaction</param>
        public System.Data.DataTable getClientdefaulter(Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate)
        {
            // lcSql starts as null, and the first += treats null as empty. It is declared outside
            // the try so the catch can log whatever part of the query was built before a failure.
            string lcSql = null;

            try
            {

                // Check the database connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // A connection that isn't open ends the call here with null and no query. The
                    // finally block still disposes the connection and clears gcConn.
                    loLdcommon.gcErrormessage = "Unable to Connect to Database. Please check Connection String...";
                    return null;
                }

                #region 64 BIT CONDITIONS
                // A 32-bit process on a 64-bit system stops here with a message and a null result
                // before any query is built. The connection is closed here and then disposed in
                // finally.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Application Running On 64 Bit Machine With x86 Platform Target. Please Check Project Properties.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;

                    }
                }
                #endregion

                // All three filters stay empty unless gcBranchid starts with "L". With an empty
                // gcBranchid, Substring throws and the catch returns null. BranchWhere uses the
                // branch and subbroker columns, BranchGroupWhere uses gen.branch_cd, and
                // Groupwhere uses the column picked by the group flags.
                string BranchWhere = "";
                string BranchGroupWhere = "";
                string Groupwhere = "";

                // user/branch filter
                if (loLdcommon.gcBranchid.Substring(0, 1) == "L")
                {

                    if (loLdcommon.gcBranchid != "ADMIN")
                    {

                        // When gnSubho is 1 the sub-branch arrays are used. Any other value
                        // matches only the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int I = 1;
                            // The inline OR list is used for at most 75 entries, or for any count
                            // when gnIndividuallogin is 1. An array of 80 entries with
                            // gnIndividuallogin 0 takes the stored-text form below instead.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                BranchWhere = " ( ";
                                BranchGroupWhere = " ( ";
                                I = 0;
                                // The index runs over gaSubbranchho but also reads
                                // gaSubbranchcode, so that array must be at least as long. The
                                // first entry is written even if blank. Example: {"B1","B2",""}
                                // with codes {"S1","S2",""} gives ( branch_cd='B1' or subbroker_cd
                                // = 'S1' or branch_cd='B2' or subbroker_cd = 'S2' ), and the blank
                                // third entry stops the loop.
                                for (; I <= loLdcommon.gaSubbranchho.Length - 1; I++)
                                {

                                    BranchWhere = BranchWhere + " branch_cd='" + EscapeSql(loLdcommon.gaSubbranchho[I]) + "' ";
                                    BranchWhere = BranchWhere + " or subbroker_cd = '" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                    BranchGroupWhere = BranchGroupWhere + " gen.branch_cd='" + EscapeSql(loLdcommon.gaSubbranchho[I]) + "' ";

                                    // The bracket is closed when a blank entry follows or the
                                    // last array entry is reached. A blank entry ends the list,
                                    // and nothing after it is read.
                                    if ((I + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[I + 1].Trim() != string.Empty)
                                        {
                                            BranchWhere = BranchWhere + " or ";
                                            BranchGroupWhere = BranchGroupWhere + " or ";
                                        }
                                        else
                                        {
                                            BranchWhere = BranchWhere + " ) ";
                                            BranchGroupWhere = BranchGroupWhere + " ) ";
                                            break;
                                        }

                                    }
                                    else
                                    {
                                        BranchWhere = BranchWhere + " ) ";
                                        BranchGroupWhere = BranchGroupWhere + " ) ";
                                    }
                                }

                                // The group clause is built only in the inline-list case and only
                                // when at least one filter flag is 1. Each code in gaSubbranchcode
                                // becomes one condition, and the conditions are ORed inside one
                                // bracket.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    I = 0;
                                    // The bracket is opened once here, and the loop below closes
                                    // it.
                                    Groupwhere += " ( ";
                                    for (I = 0; I <= loLdcommon.gaSubbranchcode.Length - 1; I++)
                                    {
                                        #region Filters
                                        // Only the first set flag, checked in this order, picks
                                        // the column. If the relationship flag is the only one
                                        // set, none of these branches match and the codes fall
                                        // through to branch_cd.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            Groupwhere = Groupwhere + " family_cd='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            Groupwhere = Groupwhere + " subfami_cd='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            Groupwhere = Groupwhere + " dealer_cd='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            Groupwhere = Groupwhere + " sub_broker='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // Each code adds two ORed conditions here, one on
                                            // dealer_cd and one on referalcode_1, both inside the
                                            // same group bracket.
                                            Groupwhere = Groupwhere + " dealer_cd='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' or referalcode_1='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";

                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            Groupwhere = Groupwhere + " trader_id='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            Groupwhere = Groupwhere + " subbroker_cd='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        else
                                        {
                                            Groupwhere = Groupwhere + " branch_cd='" + EscapeSql(loLdcommon.gaSubbranchcode[I]) + "' ";
                                        }
                                        #endregion

                                        // The same blank-entry rule as the branch list applies
                                        // here. The group bracket closes when a blank code
                                        // follows or the last entry is reached.
                                        if ((I + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[I + 1].Trim() != string.Empty)
                                            {
                                                Groupwhere = Groupwhere + " or ";
                                            }
                                            else
                                            {
                                                Groupwhere = Groupwhere + " ) ";
                                                break;
                                            }

                                        }
                                        else
                                        {
                                            Groupwhere = Groupwhere + " ) ";
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // With more than 75 entries and no individual login, the lists are
                                // replaced by stored text placed around the escaped firm number
                                // and user id. Groupwhere stays empty in this case.
                                BranchWhere = ReadText(525160);
                                BranchWhere = BranchWhere + ReadText(364634) + EscapeSql(loLdcommon.gcFirmnumber) + ReadText(364707) + EscapeSql(loLdcommon.gcUserid) + "' ";
                                BranchWhere += ReadText(364768);
                                BranchGroupWhere = ReadText(1148179);
                                BranchGroupWhere = BranchGroupWhere + ReadText(364634) + EscapeSql(loLdcommon.gcFirmnumber) + ReadText(364707) + EscapeSql(loLdcommon.gcUserid) + "' ";
                                BranchGroupWhere += ReadText(364768);
                            }
                        }
                        else
                        {
                            // A single branch code from gcBranchcode is matched against
                            // B.branch_cd and gen.branch_cd, and the stored text finishes each
                            // condition. Groupwhere stays empty on this path.
                            BranchWhere = " ( B.branch_cd ='" + EscapeSql(loLdcommon.gcBranchcode) + ReadText(31026);
                            BranchGroupWhere = " ( gen.branch_cd ='" + EscapeSql(loLdcommon.gcBranchcode) + ReadText(31026);


                        }
                    }
                } // user/branch filter

                DataTable loDatatable = new System.Data.DataTable();

                #region lcSql

                // The query is concatenated in a fixed order, so moving a piece changes the SQL.
                // Each ReadText call with several ids joins their texts in order. The closing
                // quote after each escaped value is written here, so the opening quote belongs to
                // the stored text before it.
                lcSql += ReadText(1148428, 1148471, 1148603, 1148733);
                lcSql = lcSql + ReadText(1148856) + EscapeSql(loLdcommon.gcFirmnumber) + "' ";
                lcSql += ReadText(1148969, 1149103, 1149253, 1149294, 1149403, 1149444, 1149457, 1149558, 1149669, 833345,
                    1149776, 816642, 598219, 833517, 1149932, 367913, 1150009, 1150153, 598219, 833517,
                    1150246, 1150327, 1150434, 1150545, 1150670);
                lcSql = lcSql + ReadText(1150787) + EscapeSql(loLdcommon.gcFirmnumber) + "' ";
                lcSql += ReadText(1150880, 1151014);
                // The date is written as a two-digit day, a two-digit month and a four-digit year.
                // In a .NET custom format, "/" is the current culture's date separator. The stored
                // text around the date decides how the query reads it.
                lcSql = lcSql + ReadText(1151139) + tdTransactiondate.ToString("dd/MM/yyyy") + ReadText(65816);
                lcSql += ReadText(1151246);
                // BranchGroupWhere is appended alone here. It is empty when gcBranchid doesn't
                // start with "L".
                lcSql = lcSql + ReadText(1151337) + BranchGroupWhere;
                lcSql += ReadText(1151428, 1151529);
                // The financial year is an integer written as its decimal digits, so it goes in
                // without escaping.
                lcSql = lcSql + ReadText(1151677) + loLdcommon.gnFinancialyear.ToString() + ReadText(5646);
                lcSql += ReadText(402954, 1151776);
                lcSql = lcSql + ReadText(1151930) + EscapeSql(loLdcommon.gcFirmnumber) + "' ";
                lcSql += ReadText(1152003, 1152124, 1152237);
                lcSql = lcSql + ReadText(1152373) + loLdcommon.gnFinancialyear.ToString() + ReadText(5646);
                lcSql += ReadText(1152460, 1152539);
                lcSql = lcSql + ReadText(1152620) + BranchGroupWhere;
                lcSql += ReadText(1152701, 1152790, 1152917, 530225, 1153049, 1153116, 1153187, 1153272, 1153307, 1153396,
                    1153477, 1153546, 1153623, 1153704, 1153789, 1153876, 1153979, 1154090, 1154185, 1154270,
                    1154416);
                // From here the query repeats the firm, financial-year, date and filter
                // conditions. In the second copy, two stored pieces come after the year instead of
                // before it, and a change to one copy doesn't reach the other.
                lcSql = lcSql + ReadText(613577) + EscapeSql(loLdcommon.gcFirmnumber) + "' ";
                lcSql += ReadText(1154543, 1154666, 1154781, 1154862, 1154945);
                lcSql = lcSql + ReadText(1155083) + loLdcommon.gnFinancialyear.ToString() + ReadText(5646);
                lcSql = lcSql + ReadText(1155172) + tdTransactiondate.ToString("dd/MM/yyyy") + ReadText(65816);
                // The branch, group and branch-group conditions are appended in this order, with a
                // group condition joined by "and" on both sides. The stored text before them
                // decides how they join the rest of the clause.
                lcSql = lcSql + ReadText(1155269) + BranchWhere + (Groupwhere != "" ? " and " + Groupwhere + " and " : "") + BranchGroupWhere;
                lcSql += ReadText(1155360, 1155475, 1155588, 1153307, 1155623, 1155658, 1155790, 29602, 29643, 1155865,
                    1155940);
                lcSql = lcSql + ReadText(613577) + EscapeSql(loLdcommon.gcFirmnumber) + "' ";
                lcSql += ReadText(1154543, 1154666, 1154945);
                lcSql = lcSql + ReadText(1155083) + loLdcommon.gnFinancialyear.ToString() + ReadText(5646);
                lcSql += ReadText(1154781, 1154862);
                lcSql = lcSql + ReadText(1155172) + tdTransactiondate.ToString("dd/MM/yyyy") + ReadText(65816);
                // This is the same filter join as above, repeated for the second copy of the
                // conditions.
                lcSql = lcSql + ReadText(1155269) + BranchWhere + (Groupwhere != "" ? " and " + Groupwhere + " and " : "") + BranchGroupWhere;
                lcSql += ReadText(1156092, 530225, 1156228, 1156295, 1156392, 1156491, 1156572, 1156669, 1156762, 1156859,
                    1156956, 1157069, 1157190, 1157307, 1157398, 1157495, 1157586, 1157693, 1157810, 1157915,
                    5887, 1158028, 764890, 1158280, 6469, 1158313, 1158368, 1158413, 1158496, 1158632,
                    1158707, 1158834);
                // This is the last firm-number condition, followed by the closing stored pieces.
                lcSql = lcSql + ReadText(1158905) + EscapeSql(loLdcommon.gcFirmnumber) + "' ";
                lcSql += ReadText(1158988, 1159124);
                #endregion

                // Create the Data Adapter to execute
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Fill the DataTable with the results
                loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result returns null, as a failure does, with "No Records Found" in
                // gcErrormessage. Callers can tell the two cases apart only by that message. The
                // table is disposed here because it is not returned.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Found";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (!(loDatatable == null)) loDatatable.Dispose();

                    return null;
                }

                // On success the table is named "tablez" and the message carries the row count,
                // for example "Records Retrieved : 12".
                loDatatable.TableName = "tablez";

                loLdcommon.gcErrormessage = "Records Retrieved : " + loDatatable.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                { loLdcommon.gcConn.Close(); }
                lcSql = null;
                // Return Result DataTable
                return loDatatable;

            }
            catch (Exception oException)
            {
                // module_name takes the stack trace from six characters past the first ".cs:line"
                // to its end. It is set only when "line" first occurs after the first character of
                // the trace.
                string module_name = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(oException.StackTrace, "line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(oException.StackTrace, "line").Index > 0)
                        module_name = Convert.ToString(oException.StackTrace.Substring(oException.StackTrace.IndexOf(".cs:line", 0) + 6));
                }
                // The message joins the exception text, this method's name and module_name. It is
                // written to the error log with the stack trace and the SQL built so far, which
                // may be null or partial.
                loLdcommon.gcErrormessage = "Following error has Occured. " + oException.Message + Environment.NewLine + "Function Name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + "  " + module_name;
                loLdcommon.WriteToErrorLog("rel.cs", oException.StackTrace, loLdcommon.gcErrormessage, "", "ADMIN", lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                { loLdcommon.gcConn.Close(); }

                return null;
            }
            finally
            {
                // This block runs after each return above. The shared adapter is disposed and
                // cleared, and the caller's connection is disposed and set to null, so the next
                // call on this loLdcommon needs a new open connection. A returned DataTable stays
                // usable because Fill has already loaded its rows.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }


        } // getclientdefaulter

        /// <summary>
        /// Joins the texts stored in the string table under the given ids.
        /// </summary>
        private static string ReadText(params int[] ids)
        {
            // Texts are appended in argument order, so repeated ids repeat their text, and no ids
            // give an empty string.
            StringBuilder loBuilder = new StringBuilder();
            foreach (int lnId in ids)
            {
                loBuilder.Append(Resources.StringTable.ReadString(lnId));
            }
            return loBuilder.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null stays null, and string concatenation then turns it into an empty literal.
            // Example: a'b becomes a''b, which the SQL reads back as a'b.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
