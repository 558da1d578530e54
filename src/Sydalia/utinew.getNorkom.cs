/*
 * Reads rows from sydalia_techhr_tbl joined to employee, bank and branch tables for the current
 * firm, and returns them as a DataTable, or null on any failure or when nothing matches. getNorkom
 * builds the query text itself and binds only the branch and region filter values, which
 * BuildInList adds as named parameters to the shared command. The connection, data adapter and
 * status message all live on the passed ldclasslibrary object. The connection must already be
 * open, and the method closes and disposes it and sets it to null on every path, so a caller needs
 * a fresh connection before each call.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Business;
using Ldcommon;

namespace Sydalia
{
    public partial class utinew : BllDisposable
    {
        /// <summary>
        /// tnEntireDate equal to 0 applies the tdStartdate to tdEnddate range and any other value
        /// skips date filtering. tnModifieddate equal to 1 replaces the END_DATE query with one
        /// that keeps only employees found in a set of related tables. Every return path sets
        /// gcErrormessage.
        /// </summary>
        public DataTable getNorkom(ldclasslibrary loLdcommon, int tnDatasessionid, int tnEntireDate, DateTime tdStartdate, DateTime tdEnddate, int tnModifieddate, string tcBranchFilter, string tcRegionFilter)
        {
            string lcSql = string.Empty;
            string lcBranchSql = "";
            string lcRegionSql = "";
            string lcFirmnumber = string.Empty;
            OracleCommand loCommand = new OracleCommand();
            // Binding by name lets the branch parameters, which are added first, and the region
            // parameters match their placeholders by name rather than by their order in the SQL
            // text.
            loCommand.BindByName = true;

            try
            {
                // The method never opens the connection, so a closed connection ends the call at
                // once with null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "EIOC";
                    return null;
                }
                else
                {
                    // Only a 32-bit process on a 64-bit OS is rejected, and the connection is
                    // closed first; on a 32-bit OS the query goes ahead.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        bool lilob64 = Environment.Is64BitProcess;

                        if (!lilob64)
                        {
                            loLdcommon.gcErrormessage = "ENJVER"; //Need to run as 64 BIT process to run query.

                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            { loLdcommon.gcConn.Close(); }

                            return null;
                        }
                    }


                }

                // The firm number is placed directly inside quoted literals, so single quotes are
                // doubled; a null firm number becomes an empty string.
                lcFirmnumber = (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''");

                if (!string.IsNullOrWhiteSpace(tcBranchFilter))
                {
                    // For example, a filter of 'A~|~B' appends " and sydalia.branch_name in
                    // (:pbranch0,:pbranch1)" and binds A and B.
                    lcBranchSql = lcBranchSql + " and sydalia.branch_name in (" + BuildInList(loCommand, "pbranch", tcBranchFilter) + ")";
                }

                if (!string.IsNullOrWhiteSpace(tcRegionFilter))
                {
                    lcRegionSql = lcRegionSql + " and sydalia.maxpayroll_region in (" + BuildInList(loCommand, "pregion", tcRegionFilter) + ")";
                }


                // INCOME_PROTECTION is the full BASIC_SALARY when PENSIONER is 'Y' and a tenth of
                // it otherwise, so a salary of 5000 gives 500 for a non-pensioner. Distinct
                // removes repeated rows that the joins can produce.
                lcSql = lcSql + "select distinct SYDALIA.*, TINFO.THTPROVIDER, " +
                            " case TINFO.PENSIONER when 'Y' then SYDALIA.BASIC_SALARY else SYDALIA.BASIC_SALARY * .1 end as INCOME_PROTECTION " +
                            ", TINFO.THTPENSIONER, TBANK.BANKNAME, TBRANCH.BRANCHNAME, TINFO.ACCOUNTNO, TINFO.IDNUMBER, FINFO.FIRSTNAME ";

                lcSql = lcSql + "from  sydalia_techhr_tbl sydalia ";

                // The TBRANCH join also needs TBANK.BANK, so a branch name appears only when the
                // bank row matched as well.
                lcSql = lcSql + "left outer join thtinfo TINFO on sydalia.payroll_number = tinfo.thtempnumber " +
                         "left outer join finfo FINFO on tinfo.thtempnumber = finfo.employeenumber and finfo.firmnumber = tinfo.thtfirmnumber " +
                            "left outer join tdbank TBANK on tinfo.bank = tbank.bank and tbank.firmnumber = tinfo.thtfirmnumber " +
                            "left outer join tdbranch TBRANCH on TINFO.BRANCH = TBRANCH.BRANCH and TBRANCH.BANK = TBANK.BANK and TBRANCH.FIRMNUMBER = tinfo.thtfirmnumber ";

                // Filtering on tinfo.thtfirmnumber drops any SYDALIA row without a matching TINFO
                // row, even though the join is an outer join.
                lcSql = lcSql + "where tinfo.thtfirmnumber = '" + lcFirmnumber + "'" + lcBranchSql + lcRegionSql;

                if (tnEntireDate == 0)
                {
                    // Both bounds are inclusive; to_date with this mask gives midnight of the
                    // given day.
                    lcSql = lcSql + " and SYDALIA.END_DATE >= to_date('" + tdStartdate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                    lcSql = lcSql + " and SYDALIA.END_DATE <= to_date('" + tdEnddate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                }




                //ETOV22GJB
                if (tnModifieddate == 1)
                {
                    // The first query is discarded, which also drops its END_DATE range, and it is
                    // rebuilt with the same columns, joins and filters, plus a payroll-number
                    // subquery.
                    lcSql = "";
                    lcSql = lcSql + "select distinct SYDALIA.*, TINFO.THTPROVIDER, " +
                            " case TINFO.PENSIONER when 'Y' then SYDALIA.BASIC_SALARY else SYDALIA.BASIC_SALARY * .1 end as INCOME_PROTECTION " +
                            ", TINFO.THTPENSIONER, TBANK.BANKNAME, TBRANCH.BRANCHNAME, TINFO.ACCOUNTNO, TINFO.IDNUMBER, FINFO.FIRSTNAME  ";

                    lcSql = lcSql + "from  sydalia_techhr_tbl sydalia ";

                    lcSql = lcSql + "left outer join thtinfo TINFO on sydalia.payroll_number = tinfo.thtempnumber " +
                            "left outer join finfo FINFO on tinfo.thtempnumber = finfo.employeenumber and finfo.firmnumber = tinfo.thtfirmnumber " +
                            "left outer join tdbank TBANK on tinfo.bank = tbank.bank and tbank.firmnumber = tinfo.thtfirmnumber " +
                            "left outer join tdbranch TBRANCH on TINFO.BRANCH = TBRANCH.BRANCH and TBRANCH.BANK = TBANK.BANK and TBRANCH.FIRMNUMBER = tinfo.thtfirmnumber ";

                    lcSql = lcSql + "where tinfo.thtfirmnumber = '" + lcFirmnumber + "'" + lcBranchSql + lcRegionSql;

                    // The subquery is a union of five employee-number sources, each limited to the
                    // same firm, so an employee who appears in several sources counts once.
                    lcSql = lcSql + " and SYDALIA.payroll_number in ";
                    // Employee numbers are trimmed so they can match SYDALIA.payroll_number.
                    lcSql = lcSql + "(select trim(zsysdecision.thtempnumber) from tsysdecision zsysdecision ";
                    lcSql = lcSql + "where zsysdecision.thtfirmnumber = '" + lcFirmnumber + "' ";

                    if (tnEntireDate == 0)
                    {
                        // The numeric dateentered value is offset, turned into text and parsed
                        // with the session's default date format before it is compared.
                        lcSql = lcSql + "and to_date(to_char(((zsysdecision.dateentered)+1900000.00), '9999999.99')) >= to_date('" + tdStartdate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                        lcSql = lcSql + "and to_date(to_char(((zsysdecision.dateentered)+1900000.00), '9999999.99')) <= to_date('" + tdEnddate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                    }

                    // Only decisions whose code is in this list qualify.
                    lcSql = lcSql + "and zsysdecision.sysdecision in ('01620','09330','09303','01610','09250','01590','01090','01300','81501','60468','81515','80201','81516','60468','01450','01270') ";

                    lcSql = lcSql + "union ";

                    // Pay transactions qualify when their pay code is flagged with PAYT23NEARN =
                    // 'Y' in ztranscode.
                    lcSql = lcSql + "select trim(zpaytrans.thtempnumber) from tthpaytrans.zpaytransaction zpaytrans ";
                    lcSql = lcSql + "where zpaytrans.thtfirmnumber = '" + lcFirmnumber + "' ";

                    if (tnEntireDate == 0)
                    {
                        lcSql = lcSql + "and zpaytrans.payday >= to_date('" + tdStartdate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                        lcSql = lcSql + "and zpaytrans.payday <= to_date('" + tdEnddate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                    }

                    lcSql = lcSql + "and zpaytrans.paytcode in ( select paytcode from tthpaytrans.ztranscode where PAYT23NEARN = 'Y') ";

                    lcSql = lcSql + "union ";

                    lcSql = lcSql + "select trim(TFINFOMP.thtempnumber) from tfinfomp TFINFOMP ";
                    lcSql = lcSql + "where TFINFOMP.firmnumber = '" + lcFirmnumber + "' ";

                    if (tnEntireDate == 0)
                    {
                        lcSql = lcSql + "and TFINFOMP.updatedate >= to_date('" + tdStartdate.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') ";
                        // The upper bound compares the date as fixed-width text, so any time on
                        // the end day matches: '2024/03/05' <= '2024/03/05' is true even at 23:00.
                        lcSql = lcSql + "and to_char(TFINFOMP.updatedate,'YYYY/MM/DD') <= '" + tdEnddate.ToString("yyyy/MM/dd") + "' ";
                    }

                    lcSql = lcSql + "and TFINFOMP.updatedate is not null ";

                    lcSql = lcSql + "union ";

                    lcSql = lcSql + "select trim(TFINFOTIMEOFF.thtempnumber) from tfinfotimeoff TFINFOTIMEOFF ";
                    lcSql = lcSql + "where TFINFOTIMEOFF.firmnumber = '" + lcFirmnumber + "' ";

                    if (tnEntireDate == 0)
                    {
                        // Both bounds here compare the date as text, so whole days at each end are
                        // included.
                        lcSql = lcSql + "and to_char(TFINFOTIMEOFF.updatedate,'YYYY/MM/DD') >= '" + tdStartdate.ToString("yyyy/MM/dd") + "' ";
                        lcSql = lcSql + "and to_char(TFINFOTIMEOFF.updatedate,'YYYY/MM/DD') <= '" + tdEnddate.ToString("yyyy/MM/dd") + "' ";
                    }

                    lcSql = lcSql + "and TFINFOTIMEOFF.updatedate is not null ";

                    lcSql = lcSql + "union ";

                    lcSql = lcSql + "select trim(pinfo.thtempnumber) from pthinfo PINFO ";
                    lcSql = lcSql + "where pinfo.thtfirmnumber = '" + lcFirmnumber + "' ";

                    if (tnEntireDate == 0)
                    {
                        // strdate is compared with the yyyy/MM/dd text of the dates rather than
                        // with a to_date value.
                        lcSql = lcSql + "and pinfo.strdate >= '" + tdStartdate.ToString("yyyy/MM/dd") + "' ";
                        lcSql = lcSql + "and pinfo.strdate <= '" + tdEnddate.ToString("yyyy/MM/dd") + "' ";
                    }

                    // Employee numbers that already exist in tifinfo for the same firm are left
                    // out of this source.
                    lcSql = lcSql + "and pinfo.thtempnumber not in (select thtempnumber from tifinfo where tifinfo.firmnumber = pinfo.thtfirmnumber) ";
                    // Closes the in (...) subquery opened after payroll_number.
                    lcSql = lcSql + ") ";
                }

                loCommand.CommandText = lcSql;
                loCommand.Connection = loLdcommon.gcConn;
                // The adapter is kept on loLdcommon and is disposed and cleared in the finally
                // block.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loCommand);
                DataTable DataTable = new DataTable();

                int liCount = loLdcommon.moDataadapter.Fill(DataTable);

                // No matching rows counts as a failure: the message is set, the table is disposed
                // and null is returned.
                if (DataTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "ENPEM";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    { loLdcommon.gcConn.Close(); }
                    DataTable?.Dispose();
                    DataTable = null;
                    return null;
                }
                else
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    { loLdcommon.gcConn.Close(); }
                    // On success the row count is appended to the message, so 12 rows give
                    // "BTEXT112".
                    loLdcommon.gcErrormessage = "BTEXT1" + DataTable.Rows.Count.ToString();
                    lcSql = null;
                    return (DataTable);
                }
            }
            catch (Exception loErr)
            {
                string lcFile = string.Empty;

                // When the stack trace carries line numbers, lcFile takes its text from a fixed
                // offset into the "\bin\Debug\" path segment onward.
                if (Regex.IsMatch(loErr.StackTrace, @":line [0-9]+"))
                {

                    if (Regex.Match(loErr.StackTrace, @":line [0-9]+").Index > 0)
                    {
                        lcFile = Convert.ToString(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf(@"\bin\Debug\", 0) + 6));
                    }
                }

                // The message joins the exception text, this method's name and the stack-trace
                // text taken above.
                loLdcommon.gcErrormessage = "LITAND " + loErr.Message + System.Environment.NewLine +
                    "BFROM " + System.Reflection.MethodBase.GetCurrentMethod().Name + "BATLIN " + lcFile;

                // The SQL built so far is logged with the error, which may be only part of the
                // query if the failure came early.
                loLdcommon.WriteToErrorLog("EFOC", loErr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSql);


                if (loLdcommon.gcConn.State == ConnectionState.Open)
                { loLdcommon.gcConn.Close(); }

                return null;
            }
            finally
            {
                // The finally block runs after every return above as well, so gcConn ends up
                // disposed and null after each call, whether it succeeded or failed.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loCommand?.Dispose();
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Strips one pair of surrounding quotes, splits the rest on "~|~", undoes doubled quotes
        /// and binds each piece as a Varchar2 parameter named prefix plus its index. It returns the
        /// placeholders joined by commas; "'O''Brien~|~X'" with prefix pbranch binds O'Brien and X
        /// and returns ":pbranch0,:pbranch1".
        /// </summary>
        private static string BuildInList(OracleCommand toCommand, string tcPrefix, string tcFilter)
        {
            string lcValues = tcFilter.Trim();
            // The length check keeps a lone quote character from being stripped to a negative
            // length.
            if (lcValues.Length >= 2 && lcValues.StartsWith("'") && lcValues.EndsWith("'"))
            {
                lcValues = lcValues.Substring(1, lcValues.Length - 2);
            }

            // StringSplitOptions.None keeps empty pieces, so "A~|~~|~B" yields three values, the
            // middle one empty.
            string[] laValues = lcValues.Split(new[] { "~|~" }, StringSplitOptions.None);
            string[] laNames = new string[laValues.Length];
            for (int i = 0; i < laValues.Length; i++)
            {
                laNames[i] = ":" + tcPrefix + i;
                toCommand.Parameters.Add(new OracleParameter(tcPrefix + i, OracleDbType.Varchar2, laValues[i].Replace("''", "'"), ParameterDirection.Input));
            }

            return string.Join(",", laNames);
        }
    }
}
