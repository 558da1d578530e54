/*
 * Reads two add-on masters through the Ldcommon session's Read, which binds each parameter by name
 * on the session's open connection. Each method reports its outcome in the session's
 * gcErrormessage. On a database error it hands the message to oraerror and returns null. Only
 * OracleException is caught here, so any other exception reaches the caller.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace LdAddon
{
    /// <summary>The add-on library: masters that the add-on jobs read.</summary>
    public class ldclasslibrary
    {
        /// <summary>The settlements of a type that are open on a date; "00" leads gcErrormessage when found.</summary>
        public DataTable getSettlementmaster(int tnDatasessionid, int tnSettlementtype, string tcExchangecode, string tcSettlementno, int tnAllsettlements, DateTime tdDate, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                // A null exchange matches every exchange, and empty exchange text is turned into
                // null so it does the same. With allsett 1 the date test is dropped. With allsett
                // 0 and a date of 15 May, only settlements whose start and end dates enclose that
                // day come back.
                var loTable = loLdcommon.Read("SELECT * FROM LD_SETTLEMENT_MASTER WHERE FIRMNUMBER = :firm AND SETTLEMENT_TYPE = :stype AND (:exch IS NULL OR EXCHANGE_CODE = :exch) AND (:allsett = 1 OR :dt BETWEEN START_DATE AND END_DATE) ORDER BY SETTLEMENT_NO",
                    ("firm", loLdcommon.gcFirmnumber), ("stype", tnSettlementtype), ("exch", string.IsNullOrEmpty(tcExchangecode) ? null : tcExchangecode), ("allsett", tnAllsettlements), ("dt", tdDate.Date));
                loLdcommon.gcErrormessage = loTable.Rows.Count > 0 ? "00 Settlements found: " + loTable.Rows.Count : "No settlement found for " + tdDate.ToString("dd-MMM-yyyy");
                return loTable;
            }
            catch (OracleException loEx)
            {
                OracleErrortrap.oraerror.Oraclegenericerror(loEx.Message, loLdcommon);
                return null;
            }
        }

        /// <summary>The firm's clients that the caller's condition (an SQL fragment starting with AND) selects.</summary>
        public DataTable getClientlisttable(int tnListtype, int tnActiveonly, string tcBranchfilter, string tcGroupfilter, string tcCondition, string tcOrder, string tcAssetclass, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                // tcCondition is spliced into the text without a bind, after the active test, so
                // it must be empty or begin with AND. With active 0, inactive clients are returned
                // as well.
                var loTable = loLdcommon.Read("SELECT * FROM LD_CLIENT_MASTER WHERE FIRMNUMBER = :firm AND (:active = 0 OR ACTIVE = 1) " + tcCondition + " ORDER BY AD1_CLIENT_CODE",
                    ("firm", loLdcommon.gcFirmnumber), ("active", tnActiveonly));
                loLdcommon.gcErrormessage = loTable.Rows.Count > 0 ? null : "No clients found";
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
