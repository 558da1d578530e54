/*
 * Builds and runs one Oracle summary query for a transaction date and returns its rows as a
 * DataTable, or null when a check or the query fails. Settlement rows from
 * loLdAddon.getSettlementmaster are sorted into two groups by a type column, and each group is
 * turned into a SQL fragment. These fragments are spliced, together with firm-specific fragments
 * built from loLdcommon.gcFirmnumber, into a long statement assembled from string-table pieces.
 * Status and error text are reported through loLdcommon.gcErrormessage, not through exceptions.
 * The open connection on loLdcommon.gcConn is consumed: it is closed, disposed and set to null on
 * every path.
 */
using Business;
using Oracle.ManagedDataAccess.Client;
using Resources;
using System;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable
    {
        /// <summary>
        /// Expects loLdcommon.gcConn to be open on entry. Returns the query rows on success and
        /// null on any failure, with the reason left in loLdcommon.gcErrormessage. Because the
        /// finally block disposes and nulls gcConn and moDataadapter, the caller must assign a new
        /// open connection before calling this method again.
        /// </summary>
        public DataTable OutsourcestaticSummary(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, LdAddon.ldclasslibrary loLdAddon)
        {
            // Starts as null and stays null until the SQL text is built, so the catch block logs
            // null for failures that occur before the query is assembled.
            string lcsqlstring = null;
            string lsPayment = string.Empty;
            string lsrecv = string.Empty;
            string lsFundsPayment = string.Empty;
            string lsFundsRescive = string.Empty;
            string lsSecurityPayment = string.Empty;
            string lsSecurityRescive = string.Empty;
            string lsCostRescive = string.Empty;
            try
            {
                // Fails fast when the shared connection is not open. The finally block still
                // disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }
                // On a 64-bit OS the method refuses to run inside a 32-bit process. On a 32-bit OS
                // this check is skipped entirely.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess != true)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                DataTable laSettlment = new DataTable();
                // Reads settlement master rows for this session and date. The call reports its
                // outcome through loLdcommon.gcErrormessage, which is checked next.
                laSettlment = loLdAddon.getSettlementmaster(tnDatasessionid, 9, "", "", 0, tdTransactiondate, loLdcommon);
                // Continues only when the first two characters of the message left by
                // getSettlementmaster equal a string-table value. Otherwise that message is kept
                // for the caller. A message shorter than two characters makes Substring throw,
                // which ends in the catch block.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.ReadString(502244))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    if (laSettlment != null)
                        laSettlment.Dispose();
                    return null;
                }
                // An empty settlement result is treated as an error with its own message, not as
                // an empty summary.
                if (laSettlment.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(754193);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    if (laSettlment != null)
                        laSettlment.Dispose();
                    return null;
                }

                // Each flag records whether its branch has already emitted a fragment. It chooses
                // between the opening text (13103) for a group's first fragment and the separator
                // (13149) for later ones. It also decides whether the closing text is added after
                // the loop.
                bool bDebit = false;
                bool bCredit = false;
                string lcDebitQuery = string.Empty;
                string lcCreditQuery = string.Empty;
                string lcDebitSubQuery = string.Empty;
                string lcCreditSubQuery = string.Empty;

                DataTable lofundpayment;
                int lnRow = 0;

                // Each settlement row goes to exactly one of the two groups. Rows whose 754422
                // column equals one of three string-table values go to the credit strings; every
                // other row goes to the debit strings.
                for (lnRow = 0; lnRow <= laSettlment.Rows.Count - 1; lnRow++)
                {
                    if (Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]) == StringTable.ReadString(754441) || Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]) == StringTable.ReadString(754446) || Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]) == StringTable.ReadString(754451))
                    {
                        // Only the first row in this branch gets the opening text, because bDebit
                        // is set at the end of this branch. Example: two matching rows give
                        // opening + row1 fragment + separator + row2 fragment.
                        if (bDebit == true)
                        {
                            lcCreditQuery += StringTable.ReadString(13149);
                            lcCreditSubQuery += StringTable.ReadString(13149);
                        }
                        else
                        {
                            lcCreditQuery += StringTable.ReadString(13103);
                            lcCreditSubQuery += StringTable.ReadString(13103);
                        }
                        lcCreditQuery = string.Concat(lcCreditQuery, StringTable.ReadString(754456), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754497)]), StringTable.ReadString(582912));
                        lcCreditQuery = string.Concat(lcCreditQuery, StringTable.ReadString(754514), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]), StringTable.ReadString(582912));
                        lcCreditQuery = string.Concat(lcCreditQuery, StringTable.ReadString(754549), Convert.ToString(Convert.ToDouble(laSettlment.Rows[lnRow][StringTable.ReadString(754584)]), CultureInfo.InvariantCulture), StringTable.ReadString(5720));
                        lcCreditSubQuery = string.Concat(lcCreditSubQuery, StringTable.ReadString(804147), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754497)]), StringTable.ReadString(582912));
                        lcCreditSubQuery = string.Concat(lcCreditSubQuery, StringTable.ReadString(804190), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]), StringTable.ReadString(582912));
                        lcCreditSubQuery = string.Concat(lcCreditSubQuery, StringTable.ReadString(804227), Convert.ToString(Convert.ToDouble(laSettlment.Rows[lnRow][StringTable.ReadString(754584)]), CultureInfo.InvariantCulture), StringTable.ReadString(5720));
                        bDebit = true;
                    }
                    else
                    {
                        // This mirrors the credit branch: bCredit, which is set only here,
                        // controls the opening text versus the separator for the debit strings.
                        if (bCredit == true)
                        {
                            lcDebitQuery += StringTable.ReadString(13149);
                            lcDebitSubQuery += StringTable.ReadString(13149);
                        }
                        else
                        {
                            lcDebitQuery += StringTable.ReadString(13103);
                            lcDebitSubQuery += StringTable.ReadString(13103);
                        }
                        lcDebitQuery = string.Concat(lcDebitQuery, StringTable.ReadString(754597), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754497)]), StringTable.ReadString(582912));
                        lcDebitQuery = string.Concat(lcDebitQuery, StringTable.ReadString(754634), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]), StringTable.ReadString(582912));
                        lcDebitQuery = string.Concat(lcDebitQuery, StringTable.ReadString(754665), Convert.ToString(Convert.ToDouble(laSettlment.Rows[lnRow][StringTable.ReadString(754584)]), CultureInfo.InvariantCulture), StringTable.ReadString(5720));
                        lcDebitSubQuery = string.Concat(lcDebitSubQuery, StringTable.ReadString(804264), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754497)]), StringTable.ReadString(582912));
                        lcDebitSubQuery = string.Concat(lcDebitSubQuery, StringTable.ReadString(804190), Convert.ToString(laSettlment.Rows[lnRow][StringTable.ReadString(754422)]), StringTable.ReadString(582912));
                        lcDebitSubQuery = string.Concat(lcDebitSubQuery, StringTable.ReadString(804227), Convert.ToString(Convert.ToDouble(laSettlment.Rows[lnRow][StringTable.ReadString(754584)]), CultureInfo.InvariantCulture), StringTable.ReadString(5720));
                        bCredit = true;
                    }
                }

                // When no row reached the debit branch, a fixed fallback fragment is used instead.
                // The closing text below is then not appended, because bCredit is still false.
                if (lcDebitQuery == string.Empty)
                {
                    lcDebitQuery += StringTable.ReadString(754696);
                    lcDebitSubQuery += StringTable.ReadString(804307);
                }

                // This is the same fallback for the credit side. Both sub-queries share the
                // fallback value 804307.
                if (lcCreditQuery == string.Empty)
                {
                    lcCreditQuery += StringTable.ReadString(754834);
                    lcCreditSubQuery += StringTable.ReadString(804307);
                }

                // Closing text is added only to a group that emitted at least one row fragment,
                // matching the opening text added inside the loop. Example: rows A(credit),
                // B(debit), C(credit) give credit = open+A+sep+C+close and debit = open+B+close.
                if (bDebit == true)
                {
                    lcCreditQuery += StringTable.ReadString(5720);
                    lcCreditSubQuery += StringTable.ReadString(5720);
                }
                if (bCredit == true)
                {
                    lcDebitQuery += StringTable.ReadString(5720);
                    lcDebitSubQuery += StringTable.ReadString(5720);
                }
                // The settlement rows are no longer read after the fragments are built, so they
                // are cleared here, ahead of the disposal further down.
                laSettlment.Clear();
                DataTable logroup = new DataTable();
                // Each firm fragment has the same shape: a string-table prefix, then the current
                // firm number, then the shared suffix 375.
                lsPayment = string.Concat(lsPayment, StringTable.ReadString(804463), loLdcommon.gcFirmnumber, StringTable.ReadString(375));
                lsrecv = string.Concat(lsrecv, StringTable.ReadString(804502), loLdcommon.gcFirmnumber, StringTable.ReadString(375));
                lsFundsPayment = string.Concat(lsFundsPayment, StringTable.ReadString(804547), loLdcommon.gcFirmnumber, StringTable.ReadString(375));
                lsFundsRescive = string.Concat(lsFundsRescive, StringTable.ReadString(804592), loLdcommon.gcFirmnumber, StringTable.ReadString(375));
                lsSecurityPayment = string.Concat(lsSecurityPayment, StringTable.ReadString(804639), loLdcommon.gcFirmnumber, StringTable.ReadString(375));
                lsSecurityRescive = string.Concat(lsSecurityRescive, StringTable.ReadString(804714), loLdcommon.gcFirmnumber, StringTable.ReadString(375));
                lsCostRescive = string.Concat(lsCostRescive, StringTable.ReadString(804769), loLdcommon.gcFirmnumber, StringTable.ReadString(375));

                lcsqlstring = string.Empty;
                lofundpayment = new DataTable();
                // The statement text is the concatenation of these pieces in exactly this order.
                // Moving, dropping or duplicating a line changes the SQL that is sent. Several
                // pieces, such as 804895 and 805794, appear more than once by design of this
                // sequence.
                lcsqlstring = StringTable.ReadString(804820);
                lcsqlstring += StringTable.ReadString(804895);
                lcsqlstring += StringTable.ReadString(804972);
                lcsqlstring += StringTable.ReadString(805097);
                lcsqlstring += StringTable.ReadString(805192);
                lcsqlstring += StringTable.ReadString(805287);
                lcsqlstring += StringTable.ReadString(805449);
                lcsqlstring += StringTable.ReadString(805558);
                lcsqlstring += StringTable.ReadString(805794);
                lcsqlstring += StringTable.ReadString(805839);
                lcsqlstring += StringTable.ReadString(805973);
                lcsqlstring += StringTable.ReadString(806125);
                lcsqlstring += StringTable.ReadString(170793);
                lcsqlstring += StringTable.ReadString(806208);
                lcsqlstring += StringTable.ReadString(806273);
                lcsqlstring += StringTable.ReadString(5887);
                lcsqlstring += StringTable.ReadString(806364);
                lcsqlstring += StringTable.ReadString(806471);
                lcsqlstring += StringTable.ReadString(806546);
                lcsqlstring += StringTable.ReadString(806694);
                lcsqlstring += StringTable.ReadString(806854);
                lcsqlstring += StringTable.ReadString(688846);
                lcsqlstring += StringTable.ReadString(806945);
                lcsqlstring += StringTable.ReadString(807018);
                lcsqlstring += StringTable.ReadString(807083);
                lcsqlstring += StringTable.ReadString(6504);
                lcsqlstring += StringTable.ReadString(6469);
                lcsqlstring += StringTable.ReadString(807196);
                lcsqlstring += StringTable.ReadString(807255);
                lcsqlstring += StringTable.ReadString(807312);
                lcsqlstring += StringTable.ReadString(807363);
                lcsqlstring += StringTable.ReadString(807579);
                lcsqlstring += StringTable.ReadString(807664);
                lcsqlstring += StringTable.ReadString(807749);
                lcsqlstring += StringTable.ReadString(807842);
                lcsqlstring += StringTable.ReadString(807927);
                lcsqlstring += StringTable.ReadString(808028);
                lcsqlstring += StringTable.ReadString(808111);
                lcsqlstring += StringTable.ReadString(808200);
                lcsqlstring += StringTable.ReadString(808299);
                lcsqlstring += StringTable.ReadString(808374);
                lcsqlstring += StringTable.ReadString(808443);
                lcsqlstring += StringTable.ReadString(808568);
                lcsqlstring += StringTable.ReadString(808687);
                lcsqlstring += StringTable.ReadString(808788);
                // This is where the payment firm fragment and the debit group fragment are
                // inserted into the statement.
                lcsqlstring = string.Concat(lcsqlstring, StringTable.ReadString(808877), lsPayment, lcDebitQuery);
                lcsqlstring += StringTable.ReadString(766228);
                lcsqlstring += StringTable.ReadString(808900);
                lcsqlstring += StringTable.ReadString(808947);
                lcsqlstring += StringTable.ReadString(808998);
                lcsqlstring += StringTable.ReadString(809039);
                lcsqlstring += StringTable.ReadString(809060);
                lcsqlstring += StringTable.ReadString(804895);
                lcsqlstring += StringTable.ReadString(805794);
                lcsqlstring += StringTable.ReadString(809137);
                lcsqlstring += StringTable.ReadString(809188);
                lcsqlstring += StringTable.ReadString(809299);
                lcsqlstring += StringTable.ReadString(471862);
                lcsqlstring += StringTable.ReadString(809390);
                lcsqlstring += StringTable.ReadString(809457);
                lcsqlstring += StringTable.ReadString(805097);
                lcsqlstring += StringTable.ReadString(805192);
                lcsqlstring += StringTable.ReadString(805287);
                lcsqlstring += StringTable.ReadString(809558);
                lcsqlstring += StringTable.ReadString(805558);
                lcsqlstring += StringTable.ReadString(805794);
                lcsqlstring += StringTable.ReadString(809667);
                lcsqlstring += StringTable.ReadString(809714);
                lcsqlstring += StringTable.ReadString(809856);
                lcsqlstring += StringTable.ReadString(326746);
                lcsqlstring += StringTable.ReadString(809937);
                lcsqlstring += StringTable.ReadString(810000);
                lcsqlstring += StringTable.ReadString(5887);
                lcsqlstring += StringTable.ReadString(806364);
                lcsqlstring += StringTable.ReadString(806471);
                lcsqlstring += StringTable.ReadString(220952);
                lcsqlstring += StringTable.ReadString(810093);
                lcsqlstring += StringTable.ReadString(810243);
                lcsqlstring += StringTable.ReadString(142084);
                lcsqlstring += StringTable.ReadString(810332);
                lcsqlstring += StringTable.ReadString(810403);
                lcsqlstring += StringTable.ReadString(810464);
                lcsqlstring += StringTable.ReadString(6504);
                lcsqlstring += StringTable.ReadString(6469);
                lcsqlstring += StringTable.ReadString(807196);
                lcsqlstring += StringTable.ReadString(810600);
                lcsqlstring += StringTable.ReadString(810655);
                lcsqlstring += StringTable.ReadString(810770);
                lcsqlstring += StringTable.ReadString(811000);
                lcsqlstring += StringTable.ReadString(775777);
                lcsqlstring += StringTable.ReadString(811093);
                lcsqlstring += StringTable.ReadString(811162);
                lcsqlstring += StringTable.ReadString(810600);
                lcsqlstring += StringTable.ReadString(811257);
                lcsqlstring += StringTable.ReadString(811409);
                lcsqlstring += StringTable.ReadString(810770);
                lcsqlstring += StringTable.ReadString(811000);
                lcsqlstring += StringTable.ReadString(775777);
                lcsqlstring += StringTable.ReadString(811093);
                lcsqlstring += StringTable.ReadString(811532);
                lcsqlstring += StringTable.ReadString(811621);
                lcsqlstring += StringTable.ReadString(811845);
                lcsqlstring += StringTable.ReadString(811930);
                lcsqlstring += StringTable.ReadString(812017);
                lcsqlstring += StringTable.ReadString(812112);
                lcsqlstring += StringTable.ReadString(812199);
                // This is where the funds-payment firm fragment and the credit group fragment are
                // inserted into the statement.
                lcsqlstring = string.Concat(lcsqlstring, StringTable.ReadString(812302), lsFundsPayment, lcCreditQuery);
                lcsqlstring += StringTable.ReadString(812317);
                lcsqlstring += StringTable.ReadString(812438);
                lcsqlstring += StringTable.ReadString(812553);
                lcsqlstring += StringTable.ReadString(812650);
                lcsqlstring += StringTable.ReadString(812735);
                lcsqlstring += StringTable.ReadString(812814);
                lcsqlstring += StringTable.ReadString(812899);
                lcsqlstring += StringTable.ReadString(812994);
                lcsqlstring += StringTable.ReadString(813059);
                lcsqlstring += StringTable.ReadString(813130);
                lcsqlstring += StringTable.ReadString(813185);
                lcsqlstring += StringTable.ReadString(813240);

                // The adapter is stored on loLdcommon, so the finally block can dispose it even
                // when Fill throws.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcsqlstring, loLdcommon.gcConn);
                // Fill runs the statement on the already open connection and loads every result
                // row into lofundpayment.
                int lnDataCount = loLdcommon.moDataadapter.Fill(lofundpayment);
                lofundpayment.TableName = StringTable.ReadString(769258);
                // On success gcErrormessage holds a status text, not an error: a string-table
                // prefix followed by the row count, for example the prefix then 42 for 42 rows.
                loLdcommon.gcErrormessage = StringTable.ReadString(12071) + lofundpayment.Rows.Count;
                // The connection is closed as soon as the data is loaded. Disposal still happens
                // in finally.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                if (lcsqlstring != null)
                    lcsqlstring = null;
                logroup?.Rows?.Clear();
                if (logroup != null)
                    logroup.Dispose();

                // Releases the settlement table before returning. The null checks guard the Rows
                // access and the Dispose call.
                laSettlment?.Rows?.Clear();
                if (laSettlment != null)
                    laSettlment.Dispose();
                // DefaultView.ToTable() builds a new DataTable from the view. With no sort or
                // filter set on the view, it holds the same rows in the same order.
                return lofundpayment.DefaultView.ToTable();
            }
            catch (Exception loError)
            {
                string lcWithErrorLine = string.Empty;
                // The stack trace is searched for a string-table pattern. Only when it matches
                // past position 0 is the text after the 12089 marker, skipping 6 more characters,
                // kept as location detail for the message.
                if (Regex.IsMatch(loError.StackTrace, StringTable.ReadString(12078)) == true)
                {
                    if (Regex.Match(loError.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        lcWithErrorLine = Convert.ToString(loError.StackTrace.Substring(loError.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                }
                // The error text is built from a string-table prefix, the exception message, a
                // newline, a label, this method's name, another label and any location detail
                // found above.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loError.Message + Environment.NewLine + StringTable.ReadString(12466) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcWithErrorLine;
                // The log entry records the SQL text as built so far. It is null when the failure
                // happened before the statement was assembled.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcsqlstring);
                // Closing here mirrors the success path. The finally block then disposes the
                // connection on this path as well.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // Runs after every return, including the early null returns. The adapter and
                // connection are disposed and cleared on the shared loLdcommon object, so later
                // code must not expect gcConn to still be usable.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
