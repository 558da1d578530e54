/*
 * Two report methods that read Oracle rows through loLdcommon.Read with named bind values: one
 * returns client statement rows in a DataSet, the other returns global transactions as a
 * DataTable. An empty result is still returned, with a message in gcErrormessage. An
 * OracleException goes to OracleErrortrap and returns null; other exception types propagate.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace financialstatement
{
    /// <summary>A client's financial statement.</summary>
    public class financestmt
    {
        /// <summary>
        /// The statement rows between the dates that the caller's filter (an SQL fragment starting
        /// with AND) selects, optionally for one exchange; "No" leads gcErrormessage when none.
        /// </summary>
        public DataSet getFinancialstatement(DateTime tdStartdate, DateTime tdEnddate, int tnIncludedetails, int tnAngleselection, int tnConsolidated, string tcAssetclass,
            string tcCategoryname, string tcMainfilter, string tcSubcategoryname, int tnValuelessthanone, int tnHidezeroholdings, int tnParticularexchange, string tcExchangecode,
            int tnOptionlevel, string tcBondtype, string tcExchange, Ldcommon.ldclasslibrary loLdcommon, int tnOption1, int tnOption2, int tnOption3)
        {
            try
            {
                // tcMainfilter is appended as given, so it must be empty or start with AND.
                // Example: with exchange flag 1, hide flag 0 and an empty filter, the text ends
                // ":edate AND EXCHANGE_CODE = :exch  ORDER BY CLIENT_CODE, TRAN_DATE".
                string lcSql = "SELECT * FROM LD_CLIENT_STATEMENT WHERE FIRMNUMBER = :firm AND TRAN_DATE BETWEEN :sdate AND :edate "
                    + (tnParticularexchange == 1 ? "AND EXCHANGE_CODE = :exch " : string.Empty) + tcMainfilter
                    + (tnHidezeroholdings == 1 ? " AND AMOUNT <> 0" : string.Empty) + " ORDER BY CLIENT_CODE, TRAN_DATE";
                // Dates are cut to midnight, so BETWEEN compares against 00:00 of each day. A null
                // exchange code is sent as an empty string, and exch is passed even when the text
                // has no :exch.
                var loTable = loLdcommon.Read(lcSql, ("firm", loLdcommon.gcFirmnumber), ("sdate", tdStartdate.Date), ("edate", tdEnddate.Date), ("exch", tcExchangecode ?? string.Empty));
                loTable.TableName = "Table";
                var loSet = new DataSet();
                loSet.Tables.Add(loTable);
                // The DataSet is returned even when it has no rows; callers tell the two cases
                // apart by gcErrormessage.
                loLdcommon.gcErrormessage = loSet.Tables[0].Rows.Count > 0 ? null : "No statement rows found";
                return loSet;
            }
            catch (OracleException loEx)
            {
                OracleErrortrap.oraerror.Oraclegenericerror(loEx.Message, loLdcommon);
                return null;
            }
        }
    }
}

namespace globaltransaction
{
    /// <summary>A client's cash and F&amp;O transactions across products.</summary>
    public class globtran
    {
        /// <summary>
        /// The transactions between the dates of the client and product that tcClientscheme names
        /// as "client,product"; "No" leads gcErrormessage when none.
        /// </summary>
        public DataTable globalcashplusfotransaction(int tnShowclosingunits, string tcDateformat, int tnFilterbyproduct, string tcProdcode, int tnShowteammembers, int tnSortbyclient,
            DateTime tdStartdate, DateTime tdEnddate, int tnDecimal, int tnFilterbyadviser, int tnIncludediscontclients, string tdDate, string tcAdviser, string tcTeam,
            int tnFilterbyproductvalue, string tcCatgfunddesc, string tcFundname, string tcFunddesc, bool tlSummary, string tcClientscheme, string tcExtra,
            Ldcommon.ldclasslibrary loLdcommon, string tcExtra2, string tcCatgfund, LdAddon.ldclasslibrary loLdAddon, bool tlDetails)
        {
            try
            {
                // Quotes are stripped, then the text is split on commas: "C001,P9" gives client
                // C001 and product P9, while "C001" or "C001," leaves scheme null, so the query
                // matches every product; a null tcClientscheme gives an empty client code.
                string[] laParts = (tcClientscheme ?? string.Empty).Replace("'", string.Empty).Split(',');
                var loTable = loLdcommon.Read("SELECT * FROM LD_GLOBAL_TRANSACTIONS WHERE FIRMNUMBER = :firm AND CLIENT_CODE = :client AND (:scheme IS NULL OR PRODUCT_CODE = :scheme) AND TRAN_DATE BETWEEN :sdate AND :edate ORDER BY TRAN_DATE",
                    ("firm", loLdcommon.gcFirmnumber), ("client", laParts[0].Trim()), ("scheme", laParts.Length > 1 && laParts[1].Trim().Length > 0 ? laParts[1].Trim() : null),
                    ("sdate", tdStartdate.Date), ("edate", tdEnddate.Date));
                // An empty table is returned rather than null.
                loLdcommon.gcErrormessage = loTable.Rows.Count > 0 ? null : "No transactions found";
                return loTable;
            }
            catch (OracleException loEx)
            {
                OracleErrortrap.oraerror.Oraclegenericerror(loEx.Message, loLdcommon);
                return null;
            }
        }
    }
}
