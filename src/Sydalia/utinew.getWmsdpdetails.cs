/*
 * Builds and runs Oracle summary queries that report shipping quantities for one firm, returning a
 * DataTable with one row per fixed label. Each of the three methods follows the same path. It
 * checks that the connection on the passed ldclasslibrary object is open and that a 64-bit OS is
 * not running a 32-bit process. It then builds one SQL string with the optional client filter
 * spliced into every branch, binds the firm number to :firm, and fills a table through an adapter
 * stored on that same object. The connection and adapter are shared state: every call disposes
 * both in finally and sets them to null, so the caller must assign a new open connection before
 * each call.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Returns three rows labelled RAB-C, RAB-D and RAB-E, with columns QtyShipC, QtyShipD and
        /// QtyShipE. Returns null when the connection is not open, when the bitness check fails or
        /// when the query throws; gcErrormessage then holds the reason.
        /// </summary>
        public DataTable getWmsdpdetails(string tcClientfilter, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the SQL text built so far to
            // WriteToErrorLog; it is still empty if the failure happens before the query is
            // assembled.
            string lcSqlcmd = string.Empty;
            try
            {
                // Precondition: gcConn must already be assigned and open, because this method
                // never opens it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Operation failed due to loss of database connection. Try doing the operation once again";
                    return null;
                }
                // Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS the check is
                // skipped and the query runs.
                if(Environment.Is64BitOperatingSystem)
                {
                    if(!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Bittness of your application and your Oracle client should be the same (either 32-bit or 64-bit). Please change bittness of your application or Oracle and try again";
                        // The connection is closed before the early return, and the finally block
                        // then disposes it as well.
                        if(loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }
                lcSqlcmd = "";
                string lcFilter = string.Empty;
                // A null or empty filter adds nothing. Otherwise, for example, "x = 'A~B'" becomes
                // "and x = 'A|B' lines_print", with every '~' turned into '|'. The same text goes
                // into all six union branches, so any column it names has to resolve both in the
                // wave tables and in the mobile order views.
                if (!string.IsNullOrEmpty(tcClientfilter)) lcFilter = "and " + tcClientfilter.Replace("~", "|") + " lines_print";
                // Type comes from the three-row dual union at the end of the query, and no scalar
                // subquery refers to Type, so all three rows carry the same three quantities and
                // differ only in their label.
                lcSqlcmd = "select distinct Type,";
                // Each QtyShip column is a scalar subquery over a union of two branches: wave
                // detail quantities grouped by package name, and a count of mobile orders grouped
                // by freight line type. Only rows whose RowNo equals 1 are kept. The first column
                // shows the package name only when appinvbasisaddtlwh is 'D', and is null
                // otherwise.
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh='D' then wd.package_name else null end as package_name, ";
                // Quantity example: when the wave's wiptype is '8', qtyship is summed directly.
                // Otherwise each detail adds shortpackages times the largest unitmeasqty matched
                // through lmobulk for its bill and line, so 3 short packages with a ratio of 12
                // give 36, and a line with no ratio row adds 0 through nvl. RowNo numbers the
                // groups by raw wd.package_name ascending, so row 1 is the group whose name sorts
                // first.
                lcSqlcmd = lcSqlcmd + "ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo,SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                // :firm appears twice here and again in the order branch; because of BindByName,
                // the single firm parameter fills every occurrence.
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber=wm.wavenumber ";
                // Only detail lines that are READY-TO-BILL, of type '1' and with wd.wiptype 4 or 8
                // are counted, and each must join to a package in wm_packageinv for the same firm.
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh ";
                // This branch gets a fixed RowNo of '4', so it never passes the Rowno='1' filter;
                // QtyShipC therefore comes from the first wave group alone. A null freight line
                // type is reported as 'D'.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,'4' As RowNo, ";
                // Orders are counted when the header is FORWARD, open, held and in-work tasks add
                // up to zero, the package group is not '-', and TASKSASSIGNED is at least
                // COUNCYTASKDONE. NVL only replaces a null Quantity in a kept row; if no row has
                // RowNo 1, the whole column is null.
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 and pgh.package_group != '-'  and mo.TASKSASSIGNED>=mo.COUNCYTASKDONE " + lcFilter + " Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') as QtyShipC, ";
                // QtyShipD repeats the same wave branch as QtyShipC.
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and  wd.appinvbasisaddtlwh='D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm  ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8')  " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // Here the order branch's RowNo is '1', so its count and the first wave group both
                // pass the Rowno='1' filter.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,'1' As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  ";
                lcSqlcmd = lcSqlcmd + "AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                // QtyShipD counts only orders whose pick-and-pack, QC-pack and gs-pack counts sum
                // to zero. QtyShipE uses the same conditions with a non-zero sum, so together the
                // two split the order set behind QtyShipC.
                lcSqlcmd = lcSqlcmd + "and pgh.package_group != '-' and mo.countpicknpack+mo.countqcpack+mo.countgspack = 0 and mo.TASKSASSIGNED>=mo.COUNCYTASKDONE Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') as QtyShipD, ";
                // The enclosing select reads only Quantity and RowNo, so the first column's alias
                // (parcel_name here instead of package_name) has no effect on the result.
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and  wd.appinvbasisaddtlwh='D' then wd.package_name else null end as parcel_name ,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo,SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW  lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd,wm_packageinv pm  ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8')  " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // As for QtyShipC, the fixed RowNo '9' keeps this order count out of QtyShipE,
                // which is left with the first wave group only.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,'9' As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  ";
                lcSqlcmd = lcSqlcmd + "AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                lcSqlcmd = lcSqlcmd + "and pgh.package_group != '-' and mo.countpicknpack+mo.countqcpack+mo.countgspack != 0 and mo.TASKSASSIGNED>=mo.COUNCYTASKDONE Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') as QtyShipE ";
                // The dual union supplies the row labels, and "order by Type" returns them as
                // RAB-C, RAB-D, RAB-E.
                lcSqlcmd = lcSqlcmd + " from (select distinct 'RAB-C' as Type from dual UNION select distinct 'RAB-D' as Type from dual UNION select distinct 'RAB-E' as Type FROM dual) order by Type";

                // The adapter runs on gcConn, which is already open, so Fill leaves the connection
                // open afterwards instead of opening and closing it itself.
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                // Without BindByName, ODP.NET binds parameters by position, and the one firm
                // parameter would not cover the several :firm placeholders.
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firm", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                // The adapter is kept on the shared object so the finally block can dispose it
                // whether Fill succeeds or throws.
                loLdcommon.moDataadapter = loAdapter;
                DataTable loTbl = new DataTable();
                // Unquoted aliases come back from Oracle in upper case, so the columns are named
                // TYPE, QTYSHIPC, QTYSHIPD and QTYSHIPE.
                loLdcommon.moDataadapter.Fill(loTbl);
                if (loTbl.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No data found";
                }
                // On success gcErrormessage holds the data-found prefix followed by the row count,
                // for example the prefix then "3" for this query.
                loLdcommon.gcErrormessage = RolUtilities.GetDataFoundMessage() + loTbl.Rows.Count.ToString();    //Data found
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Clearing the text here still leaves lcSqlcmd available to the catch block if an
                // exception occurs before this point.
                lcSqlcmd = null;
                // A table with zero rows is returned rather than null, so null means only that the
                // method failed.
                return loTbl;
            }
            catch (System.Exception ex)
            {
                // Stays empty when the stack trace shows no file and line, and the message then
                // ends in " / ".
                string lcLineNumber = string.Empty;
                // The pattern looks for a .Designer.cs, .vb, .frm or .cs file followed by ":line
                // N" or ":ln N"; a match starting at index 0 is ignored. lcLineNumber then takes
                // everything after the first ":line " to the end of the trace, so it can include
                // later frames.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"(.+?)(\.Designer\.cs|\.vb|\.frm|\.cs):(line (\d+)|ln (\d+))"))
                    if ((System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"(.+?)(\.Designer\.cs|\.vb|\.frm|\.cs):(line (\d+)|ln (\d+))").Index) > 0)
                        lcLineNumber = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));

                // The message is the error prefix, the exception text, a newline, the prefix
                // again, this method's name found by reflection ("getWmsdpdetails"), " / ", and
                // the line text.
                loLdcommon.gcErrormessage = RolUtilities.GetErrorMessage() + ex.Message + System.Environment.NewLine + RolUtilities.GetErrorMessage() + System.Reflection.MethodBase.GetCurrentMethod().Name + " / " + lcLineNumber;
                // The log entry records the stack trace, the firm number and lcSqlcmd, which holds
                // the full query when the failure comes from Fill.
                loLdcommon.WriteToErrorLog(RolUtilities.GetErrorMessage(), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, RolUtilities.GetDataAccessErrorModule(), lcSqlcmd);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Null tells the caller to read gcErrormessage for the reason.
                return null;
            }
            finally
            {
                // finally also runs after the early returns for a closed connection or a wrong
                // bitness, so every path leaves the adapter and the connection disposed and null.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                // Because the caller's connection is disposed here, gcConn must be set to a new
                // open connection before any of these methods is called again.
                if (loLdcommon.gcConn != null) loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
     
        /// <summary>
        /// Returns four rows labelled RAB-I to RAB-L, with columns QtyShipI to QtyShipL, built only
        /// from wave detail quantities with no mobile order branch. It uses the same checks,
        /// binding, cleanup and null-on-failure rules as getWmsdpdetails.
        /// </summary>
        public DataTable getWmsbankdetails(string tcClientfilter, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlcmd = string.Empty;
            try
            {
                // Precondition: gcConn must be assigned and open; a closed connection returns null
                // with the lost-connection message.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Operation failed due to loss of database connection. Try doing the operation once again";
                    return null;
                }
                // Rejects only a 32-bit process running on a 64-bit OS.
                if(Environment.Is64BitOperatingSystem)
                {
                    if(!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Bittness of your application and your Oracle client should be the same (either 32-bit or 64-bit). Please change bittness of your application or Oracle and try again";
                        if(loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }
                lcSqlcmd = "";
                string lcFilter = string.Empty;
                // The filter text is inserted into the four wave subqueries; the same '~' to '|'
                // swap and " lines_print" suffix apply.
                if (!string.IsNullOrEmpty(tcClientfilter)) lcFilter = "and " + tcClientfilter.Replace("~", "|") + " lines_print";
                // All four scalar subqueries have the same text apart from spacing, and none
                // refers to Type, so every row carries one value repeated in QtyShipI, J, K and L.
                lcSqlcmd = "select distinct Type ,";
                // RowNo follows raw wd.package_name ascending, and Oracle sorts nulls last in
                // ascending order, so a group with a null name is kept only when no named group
                // exists.
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber = wm.wavenumber ";
                // "order by Quantity desc" only reorders rows inside the derived table after RowNo
                // has been assigned by name. For example, groups "A" with 5 and "B" with 40 keep
                // 5, not the largest quantity.
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh order by Quantity desc)s where Rowno='1') as QtyShipI, ";
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber = wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh order by Quantity desc)s where Rowno='1') as QtyShipJ, ";
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh='D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo,SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2, LMQTYRATIOVIEW  lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber = wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh order by Quantity desc )s where Rowno='1') as QtyShipK, ";
                lcSqlcmd = lcSqlcmd + "(select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name ,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW  lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber = wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh order by Quantity desc)s where Rowno='1') as QtyShipL ";
                // The four labels come out in the order RAB-I, RAB-J, RAB-K, RAB-L.
                lcSqlcmd = lcSqlcmd + "from (select distinct 'RAB-I' as Type from dual UNION select distinct 'RAB-J' as Type from dual UNION select distinct 'RAB-K' as Type from dual UNION select distinct 'RAB-L' as Type FROM dual) order by Type";

                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                // BindByName lets the one firm parameter fill all eight :firm placeholders.
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firm", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                // Stored on the shared object so the finally block disposes it on every path.
                loLdcommon.moDataadapter = loAdapter;
                DataTable loTbl = new DataTable();
                loLdcommon.moDataadapter.Fill(loTbl);
                if (loTbl.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No data found";
                }
                // On success the message ends with the row count, "4" for this query.
                loLdcommon.gcErrormessage = RolUtilities.GetDataFoundMessage() + loTbl.Rows.Count.ToString();    //Data found
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlcmd = null;
                // An empty table is still returned, so null means only failure.
                return loTbl;
            }
            catch (System.Exception ex)
            {
                string lcLineNumber = string.Empty;
                // Extracts the text after the first ":line " when the trace names a source file
                // with a line number, so the logged location can include later frames.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"(.+?)(\.Designer\.cs|\.vb|\.frm|\.cs):(line (\d+)|ln (\d+))"))
                    if ((System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"(.+?)(\.Designer\.cs|\.vb|\.frm|\.cs):(line (\d+)|ln (\d+))").Index) > 0)
                        lcLineNumber = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));

                // The message embeds the method name "getWmsbankdetails" found by reflection, so
                // log entries show which query failed.
                loLdcommon.gcErrormessage = RolUtilities.GetErrorMessage() + ex.Message + System.Environment.NewLine + RolUtilities.GetErrorMessage() + System.Reflection.MethodBase.GetCurrentMethod().Name + " / " + lcLineNumber;
                // lcSqlcmd holds the complete query when Fill throws.
                loLdcommon.WriteToErrorLog(RolUtilities.GetErrorMessage(), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, RolUtilities.GetDataAccessErrorModule(), lcSqlcmd);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones, so the caller's connection is
                // always disposed and nulled.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null) loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        public DataTable get2or3inonedetails(string tcClientfilter, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSqlcmd = string.Empty;
            try
            {
                // Precondition: gcConn must already be open; this method never opens it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Operation failed due to loss of database connection. Try doing the operation once again";
                    return null;
                }
                // Only a 32-bit process on a 64-bit OS stops the call here.
                if(Environment.Is64BitOperatingSystem)
                {
                    if(!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Bittness of your application and your Oracle client should be the same (either 32-bit or 64-bit). Please change bittness of your application or Oracle and try again";
                        if(loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }
                lcSqlcmd = "";
                string lcFilter = string.Empty;
                // The same filter text is placed in all fourteen union branches, so every column
                // it names must exist in both the wave tables and the mobile order views.
                if (!string.IsNullOrEmpty(tcClientfilter)) lcFilter = "and " + tcClientfilter.Replace("~", "|") + " lines_print";
                // No subquery refers to Type, so all seven rows repeat the same seven quantities.
                lcSqlcmd = "select distinct Type, ";
                // Each scalar subquery is wrapped in an extra pair of parentheses; this does not
                // change the single value it returns.
                lcSqlcmd = lcSqlcmd + "((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where pm.firm=:firm and wm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // As in getWmsdpdetails, the fixed RowNo '4' keeps the order count out of
                // QtyShipC.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,'4' As RowNo, ";
                // Here lcFilter comes before the package_group condition instead of after it;
                // since all the conditions are joined with AND, the rows selected are the same.
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " and pgh.package_group != '-' and mo.TASKSASSIGNED>=mo.COUNCYTASKDONE Group By mo.frightlinetype order by RowNo asc)s Where Rowno='1') )QtyShipC,((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name ,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, "; 
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where pm.firm=:firm and wm.firm=:firm and wd.wavenumber=wm.wavenumber ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // With RowNo '1', this order count and the first wave group both pass the
                // Rowno='1' filter for QtyShipD.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,'1' As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                // QtyShipD counts only orders whose three pack counts sum to zero.
                lcSqlcmd = lcSqlcmd + "and pgh.package_group != '-' and mo.countpicknpack+mo.countqcpack+mo.countgspack = 0 and mo.TASKSASSIGNED>=mo.COUNCYTASKDONE Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') ) QtyShipD,((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and  wd.appinvbasisaddtlwh='D' then wd.package_name else null end as parcel_name ,"; 
                lcSqlcmd = lcSqlcmd + "ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW  lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where pm.firm=:firm and wm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8')  " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // The fixed RowNo '9' filters the QtyShipE order count out.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,'9' As RowNo, ";
                // QtyShipE counts only orders whose three pack counts sum to a non-zero value.
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " and pgh.package_group != '-' and mo.countpicknpack+mo.countqcpack+mo.countgspack != 0 and mo.TASKSASSIGNED>=mo.COUNCYTASKDONE ";
                lcSqlcmd = lcSqlcmd + "Group By mo.frightlinetype order by RowNo asc)s Where Rowno='1') ) as QtyShipE,((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where pm.firm=:firm and wm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,Case when mo.frightlinetype is null then -1 else 0 end  As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                // This order branch uses a strict COUNCYTASKDONE < TASKSASSIGNED, unlike the >=
                // used for C to E, but its count is removed by the RowNo filter.
                lcSqlcmd = lcSqlcmd + " and pgh.package_group != '-' and mo.COUNCYTASKDONE<mo.TASKSASSIGNED  Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') ) as QtyShipI,((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // QtyShipJ repeats the QtyShipI text, so both columns always hold the same value.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name, Case when mo.frightlinetype is null then -1 else 0 end As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                lcSqlcmd = lcSqlcmd + " and pgh.package_group != '-' and mo.COUNCYTASKDONE<mo.TASKSASSIGNED  Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') ) as QtyShipJ,((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh='D' then wd.package_name else null end as package_name,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo,SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2, LMQTYRATIOVIEW  lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // QtyShipK again gets a RowNo of -1 or 0 for its order branch, so only the wave
                // branch can supply its value.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name,Case when mo.frightlinetype is null then -1 else 0 end As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                lcSqlcmd = lcSqlcmd + "and pgh.package_group != '-' and mo.COUNCYTASKDONE<mo.TASKSASSIGNED  Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') ) as QtyShipK,((select NVL(Quantity,0) from (select Case when wd.appinvbasisaddtlwh is not null and wd.appinvbasisaddtlwh = 'D' then wd.package_name else null end as package_name ,ROW_NUMBER() OVER (ORDER BY wd.package_name asc) AS RowNo, ";
                lcSqlcmd = lcSqlcmd + "SUM(Case wm.wiptype when '8' then wd.qtyship Else wd.shortpackages*nvl((select Max(lq2.unitmeasqty) from lmobulk lm2,LMQTYRATIOVIEW  lq2 where lq2.componentfirm=lm2.supplier and lq2.itemstyle=lm2.tranno and lq2.facility = lm2.facility and lm2.tranno = wd.billnumber and lm2.tranlineno = wd.lineno),0) end) Quantity from  wm_arwave wm,wm_arwavedtl wd ,wm_packageinv pm ";
                lcSqlcmd = lcSqlcmd + "where wm.firm=:firm and pm.firm=:firm and wd.wavenumber=wm.wavenumber  ";
                lcSqlcmd = lcSqlcmd + "and wd.package_nbr=pm.package_nbr and wd.status='READY-TO-BILL' and wd.type='1' and wd.wiptype in ('4','8') " + lcFilter + " group by wd.package_name,wd.appinvbasisaddtlwh  ";
                // QtyShipL follows the same pattern, so QtyShipI, J, K and L are always equal.
                lcSqlcmd = lcSqlcmd + "union select distinct Case when mo.frightlinetype is null then 'D' Else mo.frightlinetype End As package_name, Case when mo.frightlinetype is null then -1 else 0 end As RowNo, ";
                lcSqlcmd = lcSqlcmd + "Count(1) Quantity FROM PACKAGE_GROUP_HOT_LIST_VIEW PGH,ASN_HEADER_VIEW AH,MOBILEORDERHDR_VIEW MH,MOBILEORDER_VIEW MO WHERE MH.BILLNUMBER = PGH.TRANNO AND MH.BILLNUMBER = MO.BILLNUMBER  AND AH.TRANNO=MH.BILLNUMBER AND AH.PARTNER = :firm AND mh.status='FORWARD' AND MO.opentask+MO.HELDTASK+MO.INWORK=0 " + lcFilter + " ";
                lcSqlcmd = lcSqlcmd + " and pgh.package_group != '-' and mo.COUNCYTASKDONE<mo.TASKSASSIGNED  Group By mo.frightlinetype order by RowNo asc)s where Rowno='1') ) as QtyShipL ";
                // The labels are sorted RAB-C, RAB-D, RAB-E, RAB-I, RAB-J, RAB-K, RAB-L.
                lcSqlcmd = lcSqlcmd + "from (select distinct 'RAB-C' as Type from dual UNION select distinct 'RAB-D' as Type from dual UNION select distinct 'RAB-E' as Type FROM dual UNION select distinct 'RAB-I' as Type from dual UNION select distinct 'RAB-J' as Type from dual UNION select distinct 'RAB-K' as Type from dual UNION select distinct 'RAB-L' as Type FROM dual) order by Type";
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                // BindByName lets the one firm parameter fill every :firm placeholder across the
                // fourteen branches.
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firm", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                // Stored on the shared object so the finally block disposes it on every path.
                loLdcommon.moDataadapter = loAdapter;
                DataTable loTbl = new DataTable();
                loLdcommon.moDataadapter.Fill(loTbl);
                if (loTbl.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No data found";
                }
                // On success the message ends with the row count, "7" for this query.
                loLdcommon.gcErrormessage = RolUtilities.GetDataFoundMessage() + loTbl.Rows.Count.ToString();    //Data found
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlcmd = null;
                // An empty table is returned as a table, not null.
                return loTbl;
            }
            catch (System.Exception ex)
            {
                string lcLineNumber = string.Empty;
                // Extracts the text after the first ":line " in the trace when a source file and
                // line number appear.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"(.+?)(\.Designer\.cs|\.vb|\.frm|\.cs):(line (\d+)|ln (\d+))"))
                    if ((System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"(.+?)(\.Designer\.cs|\.vb|\.frm|\.cs):(line (\d+)|ln (\d+))").Index) > 0)
                        lcLineNumber = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));

                // The message names "get2or3inonedetails" through reflection, followed by the
                // extracted line text.
                loLdcommon.gcErrormessage = RolUtilities.GetErrorMessage() + ex.Message + System.Environment.NewLine + RolUtilities.GetErrorMessage() + System.Reflection.MethodBase.GetCurrentMethod().Name + " / " + lcLineNumber;
                // lcSqlcmd holds the full seven-column query when Fill throws, so the failing SQL
                // is logged.
                loLdcommon.WriteToErrorLog(RolUtilities.GetErrorMessage(), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, RolUtilities.GetDataAccessErrorModule(), lcSqlcmd);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // After every path, including the early returns, the adapter and the connection
                // are disposed and set to null, so the next call needs a fresh open gcConn.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null) loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }



}
