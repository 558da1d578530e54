/*
 * Builds and runs an audit report query through the Oracle connection held by the shared
 * ldclasslibrary object, returning the rows as a DataTable or null. AuditUsukdetails picks one of
 * three live tables by the angle number and can limit rows to a list of attorney IDs. It unions
 * the live table with the firm's usukarch archive, filters by transaction date and time, and fills
 * the result through an adapter. BuildOperatorList turns the comma-separated attorney list into
 * named bind placeholders and collects the matching values, which the method binds by name. Each
 * call reports through gcErrormessage, then disposes and clears the adapter and connection on the
 * shared object, so a caller must supply a fresh connection before calling again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Returns null when the connection is not open, when a 32-bit process runs on a 64-bit OS,
        /// or when any step throws, and leaves the reason or the row count in
        /// loLdcommon.gcErrormessage. tnAngleselection 1, 2 and 3 choose USUK, ADVNUSUK and
        /// FOREMPUSUK. tnSelectioncriteria 1 or 2 with a non-blank tcOperator adds the attorney
        /// filter; any other criteria value ignores tcOperator.
        /// </summary>
        public DataTable AuditUsukdetails(DateTime tdStartdate, DateTime tdEnddate, int tnSelectioncriteria, string tcOperator, int tnAngleselection, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can log whatever statement text had been
            // built when the failure came.
            string lcSqlStatement = string.Empty;
            try
            {
                // These early returns sit inside the try, so the finally block still runs and
                // disposes and clears gcConn even when it was never opened.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Could not connect to the firm.";
                    return null;
                }

                // A 32-bit process on a 64-bit system is refused; the connection is closed here,
                // and the finally block then disposes it.
                if ((Environment.Is64BitOperatingSystem) && (!Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = "Select siLdAppile LTSL Manager (x64) to run the reports";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                string lcTable = string.Empty;
                // Any value other than 1, 2 or 3 leaves lcTable empty, and the second switch below
                // then adds nothing to the statement.
                switch (Convert.ToInt32(tnAngleselection))
                {
                    case 1:
                        lcTable = "USUK";
                        break;
                    case 2:
                        lcTable = "ADVNUSUK";
                        break;
                    case 3:
                        lcTable = "FOREMPUSUK";
                        break;
                }

                string lcCondition = string.Empty;
                // Holds the attorney values in placeholder order; the command loop below binds one
                // parameter per entry, so the two must stay in step.
                List<string> loOperatorValues = new List<string>();
                // Criteria 1 and 2 build the same filter. A blank or whitespace-only tcOperator
                // gives no WHERE clause and so no parameters, while a null tcOperator throws at
                // Trim and ends in the catch block.
                if (tnSelectioncriteria == 1)
                {
                    if (tcOperator.Trim() != string.Empty)
                    {
                        // For tcOperator A1,B2 on table USUK this appends WHERE (USUK.ATTORNEY_ID
                        // IN (:op0,:op1) ) and leaves A1 and B2 in loOperatorValues.
                        lcCondition += " WHERE (" + lcTable + ".ATTORNEY_ID  IN (" + BuildOperatorList(tcOperator, loOperatorValues) + ") )";
                    }
                    else
                    {
                        lcCondition = string.Empty;
                    }
                }
                else
                {
                    if (tcOperator.Trim() != string.Empty)
                    {
                        // Any criteria value other than 1 or 2 adds no condition, even when
                        // tcOperator is filled.
                        if (tnSelectioncriteria == 2)
                        {
                            lcCondition += " WHERE (" + lcTable + ".ATTORNEY_ID  IN (" + BuildOperatorList(tcOperator, loOperatorValues) + ") )";
                        }
                    }
                    else
                    {
                        lcCondition = string.Empty;
                    }
                }

                // All three cases build the same query over a different live table; only case 3
                // puts line breaks between clauses. The outer query renames columns for the
                // report, and GROUP BY over every selected column folds identical rows from the
                // live and archive sides into one.
                switch (Convert.ToInt32(tnAngleselection))
                {
                    case 1:
                        lcSqlStatement = "SELECT Z.ATTORNEY_ID AS OPERATOR,";
                        lcSqlStatement += "Z.MATTER_NUMBER_ID AS MATTERNO,";
                        lcSqlStatement += "Z.CHANGE_OP AS CHANGEOP,";
                        lcSqlStatement += "Z.CHANGE_ATTNO AS CODE,";
                        lcSqlStatement += "Z.DESCRIPTION AS DESCRIPTION,";
                        lcSqlStatement += "Z.FIELD_NAME AS FIELDNAME,";
                        lcSqlStatement += "Z.OLD_VALUE AS OLDDATE,";
                        lcSqlStatement += "Z.OLD_VALUE_I AS OLDMONEY,";
                        lcSqlStatement += "Z.OLD_MEMO AS OLDMEMO,";
                        lcSqlStatement += "Z.NEW_VALUE AS NEWDATE,";
                        lcSqlStatement += "Z.NEW_VALUE_I AS NEWMONEY,";
                        lcSqlStatement += "Z.NEW_MEMO AS NEWMEMO,";
                        lcSqlStatement += "Z.WORK_HRS AS WORKHRS,";
                        lcSqlStatement += "Z.CHARGE_RATE AS CHARGERATE,";
                        lcSqlStatement += "Z.CONS_ADV AS CONSADV,";
                        lcSqlStatement += "Z.TOKEN_ID AS TOKENID,";
                        lcSqlStatement += "Z.TR_DATE AS CHANGEDATE,";
                        lcSqlStatement += "Z.TR_TIME AS TRTIME ";
                        lcSqlStatement += "FROM ";
                        // The live side lists its columns explicitly while the archive side uses
                        // SELECT *, so UNION ALL needs usukarch to have the same number of columns
                        // in this order.
                        lcSqlStatement += "(SELECT USUK.ATTORNEY_ID,USUK.MATTER_NUMBER_ID,USUK.CHANGE_OP,USUK.CHANGE_ATTNO,USUK.DESCRIPTION,USUK.FIELD_NAME,USUK.OLD_VALUE,USUK.OLD_VALUE_I,USUK.OLD_MEMO,USUK.NEW_VALUE,USUK.NEW_VALUE_I,USUK.NEW_MEMO,USUK.WORK_HRS,USUK.CHARGE_RATE,USUK.CONS_ADV,USUK.TOKEN_ID,USUK.TR_DATE,USUK.TR_TIME ";
                        lcSqlStatement += "FROM USUK AS USUK " + lcCondition;
                        lcSqlStatement += "UNION ALL ";
                        // The attorney condition follows both SELECTs of the UNION ALL. The archive
                        // takes the live table's name as its alias, so the condition reads in both.
                        lcSqlStatement += "SELECT * FROM " + loLdcommon.gcFirmnumber + ".usukarch " + lcTable + " " + lcCondition;
                        // Dates go into the text as dd-MMM-yyyy literals, for example 05-Mar-2024,
                        // the end date at 23:59:59 so that the whole last day is in. The month
                        // abbreviation comes from the current thread culture.
                        lcSqlStatement += ") AS Z WHERE ((CAST(Z.TR_DATE AS DATETIME) + CAST(Z.TR_TIME AS DATETIME ))BETWEEN '" + tdStartdate.ToString("dd-MMM-yyyy") + "'";
                        lcSqlStatement += " AND '" + tdEnddate.ToString("dd-MMM-yyyy") + " 23:59:59'";
                        lcSqlStatement += ") ";
                        lcSqlStatement += "GROUP BY Z.ATTORNEY_ID,Z.MATTER_NUMBER_ID, Z.CHANGE_OP, Z.CHANGE_ATTNO, Z.DESCRIPTION, Z.FIELD_NAME, Z.OLD_VALUE, Z.OLD_VALUE_I, Z.OLD_MEMO,Z.NEW_VALUE, Z.NEW_VALUE_I,  Z.NEW_MEMO,Z.WORK_HRS,Z.CHARGE_RATE,Z.CONS_ADV, Z.TOKEN_ID, Z.TR_DATE, Z.TR_TIME ";
                        // Rows come out by attorney, then matter, then in date and time order
                        // within each matter.
                        lcSqlStatement += "ORDER BY  Z.ATTORNEY_ID, Z.MATTER_NUMBER_ID, Z.TR_DATE, Z.TR_TIME ";
                        break;
                    case 2:
                        lcSqlStatement += "SELECT Z.ATTORNEY_ID AS OPERATOR,";
                        lcSqlStatement += "Z.MATTER_NUMBER_ID AS MATTERNO,";
                        lcSqlStatement += "Z.CHANGE_OP AS CHANGEOP,";
                        lcSqlStatement += "Z.CHANGE_ATTNO AS CODE,";
                        lcSqlStatement += "Z.DESCRIPTION AS DESCRIPTION,";
                        lcSqlStatement += "Z.FIELD_NAME AS FIELDNAME,";
                        lcSqlStatement += "Z.OLD_VALUE AS OLDDATE,";
                        lcSqlStatement += "Z.OLD_VALUE_I AS OLDMONEY,";
                        lcSqlStatement += "Z.OLD_MEMO AS OLDMEMO,";
                        lcSqlStatement += "Z.NEW_VALUE AS NEWDATE,";
                        lcSqlStatement += "Z.NEW_VALUE_I AS NEWMONEY,";
                        lcSqlStatement += "Z.NEW_MEMO AS NEWMEMO,";
                        lcSqlStatement += "Z.WORK_HRS AS WORKHRS,";
                        lcSqlStatement += "Z.CHARGE_RATE AS CHARGERATE,";
                        lcSqlStatement += "Z.CONS_ADV AS CONSADV,";
                        lcSqlStatement += "Z.TOKEN_ID AS TOKENID,";
                        lcSqlStatement += "Z.TR_DATE AS CHANGEDATE,";
                        lcSqlStatement += "Z.TR_TIME AS TRTIME ";
                        lcSqlStatement += "FROM ";
                        lcSqlStatement += "(SELECT ADVNUSUK.ATTORNEY_ID,ADVNUSUK.MATTER_NUMBER_ID,ADVNUSUK.CHANGE_OP,ADVNUSUK.CHANGE_ATTNO,ADVNUSUK.DESCRIPTION,ADVNUSUK.FIELD_NAME,ADVNUSUK.OLD_VALUE,ADVNUSUK.OLD_VALUE_I,ADVNUSUK.OLD_MEMO,ADVNUSUK.NEW_VALUE,ADVNUSUK.NEW_VALUE_I,ADVNUSUK.NEW_MEMO,ADVNUSUK.WORK_HRS,ADVNUSUK.CHARGE_RATE,ADVNUSUK.CONS_ADV,ADVNUSUK.TOKEN_ID,ADVNUSUK.TR_DATE,ADVNUSUK.TR_TIME ";
                        lcSqlStatement += "FROM ADVNUSUK AS ADVNUSUK " + lcCondition;
                        lcSqlStatement += "UNION ALL ";
                        // The archive is the same usukarch table for every angle; only its alias
                        // changes with lcTable.
                        lcSqlStatement += "SELECT * FROM " + loLdcommon.gcFirmnumber + ".usukarch " + lcTable + " " + lcCondition;
                        lcSqlStatement += ") AS Z WHERE ((CAST(Z.TR_DATE AS DATETIME) + CAST(Z.TR_TIME AS DATETIME ))BETWEEN '" + tdStartdate.ToString("dd-MMM-yyyy") + "'";
                        lcSqlStatement += " AND '" + tdEnddate.ToString("dd-MMM-yyyy") + " 23:59:59'";
                        lcSqlStatement += ") ";
                        lcSqlStatement += "GROUP BY Z.ATTORNEY_ID,Z.MATTER_NUMBER_ID, Z.CHANGE_OP, Z.CHANGE_ATTNO, Z.DESCRIPTION, Z.FIELD_NAME, Z.OLD_VALUE, Z.OLD_VALUE_I, Z.OLD_MEMO,Z.NEW_VALUE, Z.NEW_VALUE_I,  Z.NEW_MEMO,Z.WORK_HRS,Z.CHARGE_RATE,Z.CONS_ADV, Z.TOKEN_ID, Z.TR_DATE, Z.TR_TIME ";
                        lcSqlStatement += "ORDER BY  Z.ATTORNEY_ID, Z.MATTER_NUMBER_ID, Z.TR_DATE, Z.TR_TIME ";
                        break;
                    case 3:
                        // The appended newlines only change the layout of the text, which is also
                        // what WriteToErrorLog records on failure.
                        lcSqlStatement += "SELECT Z.ATTORNEY_ID AS OPERATOR," + "\n";
                        lcSqlStatement += "Z.MATTER_NUMBER_ID AS MATTERNO," + "\n";
                        lcSqlStatement += "Z.CHANGE_OP AS CHANGEOP," + "\n";
                        lcSqlStatement += "Z.CHANGE_ATTNO AS CODE," + "\n";
                        lcSqlStatement += "Z.DESCRIPTION AS DESCRIPTION," + "\n";
                        lcSqlStatement += "Z.FIELD_NAME AS FIELDNAME," + "\n";
                        lcSqlStatement += "Z.OLD_VALUE AS OLDDATE," + "\n";
                        lcSqlStatement += "Z.OLD_VALUE_I AS OLDMONEY," + "\n";
                        lcSqlStatement += "Z.OLD_MEMO AS OLDMEMO," + "\n";
                        lcSqlStatement += "Z.NEW_VALUE AS NEWDATE," + "\n";
                        lcSqlStatement += "Z.NEW_VALUE_I AS NEWMONEY," + "\n";
                        lcSqlStatement += "Z.NEW_MEMO AS NEWMEMO," + "\n";
                        lcSqlStatement += "Z.WORK_HRS AS WORKHRS," + "\n";
                        lcSqlStatement += "Z.CHARGE_RATE AS CHARGERATE," + "\n";
                        lcSqlStatement += "Z.CONS_ADV AS CONSADV," + "\n";
                        lcSqlStatement += "Z.TOKEN_ID AS TOKENID," + "\n";
                        lcSqlStatement += "Z.TR_DATE AS CHANGEDATE," + "\n";
                        lcSqlStatement += "Z.TR_TIME AS TRTIME " + "\n";
                        lcSqlStatement += "FROM " + "\n";
                        lcSqlStatement += "(SELECT FOREMPUSUK.ATTORNEY_ID,FOREMPUSUK.MATTER_NUMBER_ID,FOREMPUSUK.CHANGE_OP,FOREMPUSUK.CHANGE_ATTNO,FOREMPUSUK.DESCRIPTION,FOREMPUSUK.FIELD_NAME,FOREMPUSUK.OLD_VALUE,FOREMPUSUK.OLD_VALUE_I,FOREMPUSUK.OLD_MEMO,FOREMPUSUK.NEW_VALUE,FOREMPUSUK.NEW_VALUE_I,FOREMPUSUK.NEW_MEMO,FOREMPUSUK.WORK_HRS,FOREMPUSUK.CHARGE_RATE,FOREMPUSUK.CONS_ADV,FOREMPUSUK.TOKEN_ID,FOREMPUSUK.TR_DATE,FOREMPUSUK.TR_TIME " + "\n";
                        lcSqlStatement += "FROM FOREMPUSUK AS FOREMPUSUK " + lcCondition + "\n";
                        lcSqlStatement += "UNION ALL " + "\n";
                        lcSqlStatement += "SELECT * FROM " + loLdcommon.gcFirmnumber + ".usukarch " + lcTable + " " + lcCondition;
                        lcSqlStatement += ") AS Z \nWHERE ((CAST(Z.TR_DATE AS DATETIME) + CAST(Z.TR_TIME AS DATETIME ))BETWEEN '" + tdStartdate.ToString("dd-MMM-yyyy") + "'";
                        lcSqlStatement += " AND '" + tdEnddate.ToString("dd-MMM-yyyy") + " 23:59:59'";
                        lcSqlStatement += ") ";
                        lcSqlStatement += "GROUP BY Z.ATTORNEY_ID,Z.MATTER_NUMBER_ID, Z.CHANGE_OP, Z.CHANGE_ATTNO, Z.DESCRIPTION, Z.FIELD_NAME, Z.OLD_VALUE, Z.OLD_VALUE_I, Z.OLD_MEMO,Z.NEW_VALUE, Z.NEW_VALUE_I,  Z.NEW_MEMO,Z.WORK_HRS,Z.CHARGE_RATE,Z.CONS_ADV, Z.TOKEN_ID, Z.TR_DATE, Z.TR_TIME" + "\n";
                        lcSqlStatement += "ORDER BY  Z.ATTORNEY_ID, Z.MATTER_NUMBER_ID, Z.TR_DATE, Z.TR_TIME " + "\n";
                        break;
                }

                DataTable loDt = new DataTable();
                using (OracleCommand loCommand = new OracleCommand(lcSqlStatement, loLdcommon.gcConn))
                {
                    // BindByName makes the provider match each parameter to the :opN placeholder
                    // of the same name rather than by position.
                    loCommand.BindByName = true;
                    for (int lnIndex = 0; lnIndex < loOperatorValues.Count; lnIndex++)
                    {
                        // The names op0, op1 and so on match the placeholders because
                        // BuildOperatorList numbered them from the count of this same list, which
                        // starts empty.
                        loCommand.Parameters.Add("op" + lnIndex, OracleDbType.Varchar2).Value = loOperatorValues[lnIndex];
                    }
                    // The adapter is kept on loLdcommon so the finally block can dispose it on
                    // both the success and the error path.
                    loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                    loLdcommon.moDataadapter.Fill(loDt);
                }

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // On success gcErrormessage carries the row count, for example Records fetched:42,
                // rather than an error text.
                loLdcommon.gcErrormessage = "Records fetched:" + loDt.Rows.Count;
                lcSqlStatement = null;
                return loDt;
            }
            catch (Exception ex)
            {
                string lcPath = string.Empty;
                // lcPath is filled only when the stack trace ends with a line number; otherwise
                // the message carries an empty source.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":(line)\s*\d+$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":(line)\s*\d+$").Index > 0)
                    {
                        lcPath = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("in", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "An error occured. " + ex.Message + System.Environment.NewLine + "Method :" + System.Reflection.MethodBase.GetCurrentMethod().Name + " Source :" + lcPath;
                // The logged statement is empty if the failure came before the second switch, and
                // complete if it came while running the query.
                loLdcommon.WriteToErrorLog("AuditUsukdetails(Local)", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlStatement);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return above, so after any call both moDataadapter and gcConn
                // are null and the caller must set up a new connection for the next report.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Splits tcOperator on commas without trimming and adds each piece to toValues, returning
        /// the comma-joined :opN placeholders. With an empty list, " A1,B2" gives ":op0,:op1" and
        /// the values " A1" and "B2", keeping the leading space; a trailing comma adds an empty
        /// value.
        /// </summary>
        private static string BuildOperatorList(string tcOperator, List<string> toValues)
        {
            string[] laValues = tcOperator.Split(',');
            string[] laNames = new string[laValues.Length];
            for (int lnIndex = 0; lnIndex < laValues.Length; lnIndex++)
            {
                // Numbering from the list's count, not from lnIndex, keeps names unique if the
                // same list is passed in again.
                laNames[lnIndex] = ":op" + toValues.Count;
                toValues.Add(laValues[lnIndex]);
            }
            return string.Join(",", laNames);
        }
    }
}
