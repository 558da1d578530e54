/*
 * Builds one brokerage report table for a date range by joining sale-order rows from four sources:
 * current orders, 2020 history, online orders and the angleonline table. The caller passes an
 * already open Oracle connection inside loLdcommon, and results and error text come back through
 * that same object. The method checks the connection and the process bitness, then builds optional
 * firm, branch and product filters. It assembles one UNION ALL query, fills a DataTable, and can
 * hand the table to getBrokerageonlineofflineSave. The finally block disposes the adapter and the
 * connection on every path, so each call needs a fresh open connection.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using Business;
using System.Data;
using System.Reflection;
using Ldcommon;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
namespace dalvezo;

public partial class AtombankImporter : BllDisposable
{
    /// <summary>
    /// Returns the report table, or null when a precondition fails or any exception occurs; the
    /// reason is then in loLdcommon.gcErrormessage. The filters are comma-separated code lists, and
    /// an empty or whitespace-only value adds no condition. A null filter makes Trim throw, and the
    /// catch turns that into a null result. OptionType "F" (exact, case-sensitive) also saves the
    /// table to tcFilepath. loLdcommon.gcConn must be open on entry and is disposed and set to null
    /// before this method returns.
    /// </summary>
    public System.Data.DataTable getBrokerageonlineoffline(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter, string tcProductFilter,string OptionType,string tcFilepath, Ldcommon.ldclasslibrary loLdcommon)
    {
        // Declared outside the try so the catch can log whatever SQL text was built; it stays null
        // if the failure came before the query text was started.
        string lsSql = null;
        try
        {
            #region SetConnectionString
            // The method never opens the connection itself, so a closed connection ends the call
            // at once. Even this early return passes through the finally block, which disposes
            // gcConn and sets it to null.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connectionfailed.";
                return null;
            }
            #endregion
            #region 64-bit
            // On a 64-bit OS the process must also be 64-bit. A 32-bit process stops here with an
            // error code in gcErrormessage, and the connection is closed before the finally block
            // disposes it.
            if ((Environment.Is64BitOperatingSystem))
            {
                if (!(Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = "Misconfiguration_of_64bit";
                    if ((loLdcommon.gcConn.State == ConnectionState.Open))
                        loLdcommon.gcConn.Close();
                    return null;
                }
            }
            #endregion
            // Receives every row from all four UNION ALL branches; it is filled only once, by the
            // adapter further down.
            DataTable ldt = new DataTable();
            // The four numbered filter families exist because each UNION ALL branch gets its own
            // copy of the condition. Suffixes 1 and 2, and the plain name, qualify columns with
            // the soud alias. Suffix 3 and product suffix 5 qualify columns with angleonline,
            // which the fourth branch uses in place of soud.
            string lsFirmcondition;
            string lsFirmcondition1;
            string lsFirmcondition2;
            string lsFirmcondition3;
            string lsBranchcondition;
            string lsBranchcondition1;
            string lsBranchcondition2;
            string lsBranchcondition3;
            string lsProductcondition;
            string lsProductcondition2;
            string lsProductcondition3;
            string lsProductcondition4;
            string lsProductcondition5;
            // Every condition starts empty, so an unused filter adds nothing when it is
            // concatenated into the query.
            lsFirmcondition = "";
            lsFirmcondition1 = "";
            lsFirmcondition2 = "";
            lsFirmcondition3 = "";
            lsBranchcondition = "";
            lsBranchcondition1 = "";
            lsBranchcondition2 = "";
            lsBranchcondition3 = "";
            lsProductcondition = "";
            lsProductcondition2 = "";
            lsProductcondition3 = "";
            lsProductcondition4 = "";
            lsProductcondition5 = "";
            // The start date uses a two-digit year and is later parsed with 'DD-MON-RR'; the end
            // date uses a four-digit year and 'DD-MON-YYYY'. InvariantCulture plus ToUpper gives
            // English uppercase month abbreviations whatever the machine culture is, which is the
            // form Oracle's MON mask expects here.
            string lsStartdate = tdStartdate.ToString("dd-MMM-yy", System.Globalization.CultureInfo.InvariantCulture).ToUpper();
            string lsEnddate = tdEnddate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToUpper();
            // A comma list becomes a quoted SQL IN list. Input A,B gives " and soud.DIST_CODE in
            // ('A','B')". Spaces are kept, so "A, B" produces the value ' B' with a leading space.
            if ((tcFirmfilter.Trim() != string.Empty))
            {
                // Single quotes are doubled before the list is embedded in a string literal, so
                // O'K becomes 'O''K' in the SQL text. This must run before the comma replacement,
                // which inserts quotes of its own that must not be doubled.
                tcFirmfilter = tcFirmfilter.Replace("'", "''");
                lsFirmcondition = lsFirmcondition + @" and soud.DIST_CODE in ('" + tcFirmfilter.Replace(",", @"','") + @"')" ;
                lsFirmcondition1 = lsFirmcondition1 + @" and soud.DIST_CODE in ('" + tcFirmfilter.Replace(",", @"','") + @"')" ;
                lsFirmcondition2 = lsFirmcondition2 + @" and soud.DIST_CODE in ('" + tcFirmfilter.Replace(",", @"','") + @"')" ;
                lsProductcondition = lsProductcondition + @" and soud.DIST_CODE in ('" + tcFirmfilter.Replace(",", @"','") + @"')" ;
                // Same list as above, but compared against angleonline.firm_code, because the
                // fourth branch has no soud alias.
                lsFirmcondition3 = lsFirmcondition3 + @" and angleonline.firm_code in ('" + tcFirmfilter.Replace(",", @"','") + @"')" ;
            }
            // Branch codes pass through ifnull with a default of 0 before the IN test. A row with
            // a null branch code can therefore match only if 0 is in the list.
            if ((tcBranchFilter.Trim() != string.Empty))
            {
                // Same quote doubling as the firm filter, applied before the commas become quoted
                // separators.
                tcBranchFilter = tcBranchFilter.Replace("'", "''");
                lsBranchcondition = lsBranchcondition + @" and ifnull(soud.BRANCH_CODE,0) in ( '" + tcBranchFilter.Replace(",", @"','") + @"')";
                lsBranchcondition1 = lsBranchcondition1 + @" and ifnull(soud.BRANCH_CODE,0) in ( '" + tcBranchFilter.Replace(",", @"','") + @"')";
                lsBranchcondition2 = lsBranchcondition2 + @" and ifnull(soud.BRANCH_CODE,0) in ( '" + tcBranchFilter.Replace(",", @"','") + @"')";
                // For the angleonline branch the branch filter targets angleonline.BRANCH_CODE.
                lsBranchcondition3 = lsBranchcondition3 + @" and ifnull(angleonline.BRANCH_CODE,0) in ( '" + tcBranchFilter.Replace(",", @"','") + @"')";
            }
            // The product filter matches soud.SERV_TYPE in the three order branches. In the
            // angleonline branch it matches LOBCODE, the column that branch joins to
            // proddept.serv_code and services_to_prov.
            if ((tcProductFilter.Trim() != string.Empty))
            {
                tcProductFilter = tcProductFilter.Replace("'", "''");
                lsProductcondition2 = lsProductcondition2 + @" and ifnull(soud.SERV_TYPE,0) in ( '" + tcProductFilter.Replace(",", @"','") + @"')";
                lsProductcondition3 = lsProductcondition3 + @" and ifnull(soud.SERV_TYPE,0) in ( '" + tcProductFilter.Replace(",", @"','") + @"')";
                lsProductcondition4 = lsProductcondition4 + @" and ifnull(soud.SERV_TYPE,0) in ( '" + tcProductFilter.Replace(",", @"','") + @"')";
                // LOBCODE plays the service-type role for angleonline rows, so product filtering
                // applies to all four sources.
                lsProductcondition5 = lsProductcondition5 + @" and ifnull(angleonline.LOBCODE,0) in ( '" + tcProductFilter.Replace(",", @"','") + @"')";
            }
           
            // The outer SELECT wraps a four-branch UNION ALL subquery. It renames a subset of the
            // subquery's columns into the report columns Firm_name, Branch_code, CltCode and the
            // rest.
            lsSql = "";
            lsSql = lsSql + " SELECT dust_name Firm_name, ";
            lsSql = lsSql + " Brcode Branch_code, Fdname Branch_Name, ";
            lsSql = lsSql + " Proname Prod_Name, custname CltName, ";
            lsSql = lsSql + " custcode CltCode, VOUCHER_NO Voucher_no, REF_CONTACT_NO1 Refcode, saletotbrokegen + prebankbrokegen + oldbankbrokegen BrkGen, ";
            lsSql = lsSql + " saletotbrokegst + prebankbrokegst + oldbankbrokegst BrkGST, is_block_brkgen online_block, ";
            lsSql = lsSql + " rec_currency currency, is_brk_disable brk_disable, tran_no tran_no ";
            // UNION ALL matches columns by position, not by name, and keeps duplicates. Every
            // branch below must keep the same column count and order, and the aliases in the first
            // branch name the subquery columns.
            lsSql = lsSql + " FROM ( ";
            // First branch: current orders from sal_ord_dtls.
            lsSql = lsSql + " SELECT soud.tran_no, custkyc.cust_name custname, ";
            lsSql = lsSql + " custkyc.cust_code custcode, dist.dist_name dust_name, ";
            lsSql = lsSql + " soud.voucher_no voucher_no, soud.ref_contact_no1, ";
            lsSql = lsSql + " soud.rec_brkgen gengen1,soud.pre_bank_brkgen,soud.old_ban_brk_gen, ";
            // NET_AMOUNT is the rounded sum of net sale amount plus three brokerage pairs (sale,
            // pre-bank, old-bank), each pair general plus GST. ifnull with 0 keeps one null part
            // from nulling the whole sum. For example, 1000 + 50 + 9 with all other parts null
            // gives 1059.00.
            lsSql = lsSql + " Round(ifnull(soud.sale_net_amt, 0) + ifnull(soud.sale_tot_brkgen, 0) + ";
            lsSql = lsSql + " ifnull(soud.sale_tot_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_bank_brkgen, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_bank_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.old_ban_brk_gen, 0) + ";
            lsSql = lsSql + " ifnull(soud.old_ban_brkgst, 0), 2) NET_AMOUNT, ";
            // saletotbrokegen is the rounded sum of the three general brokerage parts, chosen by a
            // CASE on currency code 210 or a currency whose parameter name is 'INR'.
            lsSql = lsSql + " case when (rec_currency = 210 ";
            lsSql = lsSql + " or valtalix.get_parameter_name(rec_currency) = 'INR') then Round(ifnull(soud.sale_tot_brkgen, 0) + ifnull(soud.pre_bank_brkgen, 0) + ifnull(soud.old_ban_brk_gen, 0), 2)  ";
            lsSql = lsSql + " Else Round(ifnull(soud.sale_tot_brkgen, 0) + ifnull(soud.pre_bank_brkgen, 0) + ifnull(soud.old_ban_brk_gen, 0), 2) End saletotbrokegen, ";
            // saletotbrokegst follows the same pattern for the three GST brokerage parts.
            lsSql = lsSql + " case when (rec_currency = 210 ";
            lsSql = lsSql + " or valtalix.get_parameter_name(rec_currency) = 'INR') then Round(ifnull(soud.sale_tot_brkgst, 0) + ifnull(soud.pre_bank_brkgst, 0) + ifnull(soud.old_ban_brkgst, 0), 2) ";
            lsSql = lsSql + " Else Round(ifnull(soud.sale_tot_brkgst, 0) + ifnull(soud.pre_bank_brkgst, 0) + ifnull(soud.old_ban_brkgst, 0), 2) End saletotbrokegst, ";
            // Total_amount extends NET_AMOUNT with delivery charge and the pre-reference amount
            // and GST, and rounds to two decimals.
            lsSql = lsSql + " Round(ifnull(soud.DELV_CHRG, 0) + ifnull(soud.pre_ref_amt, 0) + ifnull(soud.sale_brk_ria_gstamt, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_ref_gstamt, 0) + ifnull(soud.sale_net_amt, 0) + ";
            lsSql = lsSql + " ifnull(soud.sale_tot_brkgen, 0) + ifnull(soud.sale_tot_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_bank_brkgen, 0) + ifnull(soud.pre_bank_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.old_ban_brk_gen, 0) + ifnull(soud.old_ban_brkgst, 0), 2) Total_amount, ";
            lsSql = lsSql + " prodt.prod_name proname, ";
            // SOURCE_CODE is looked up by rowid in prd_master only when the product code is '101';
            // every other product gets an empty string.
            lsSql = lsSql + " ( case product.product_code when '101' then (select prd_desc from valtalix.prd_master where rowid = soud.prd_id) else  '' End) SOURCE_CODE, ";
            lsSql = lsSql + " product.product_name PROD, ";
            lsSql = lsSql + " fdtrec.branch_description brname,custkyc.remarks custremark, ";
            lsSql = lsSql + " fdtrec1.branch_description rmname, pr.serv_desc sertype,product.product_code prodcode, ";
            lsSql = lsSql + " spdt.segment_name segname,valtalix.get_parameter_name(soud.rec_currency) cur, ";
            lsSql = lsSql + " soud.pre_ref_person Pre_Ref_person, ";
            lsSql = lsSql + " soud.sale_tot_brkamt Tot_brkamt, ";
            lsSql = lsSql + " soud.dell_chrg Del_chrg, ";
            lsSql = lsSql + " soud.brs_dkt_no Dkt_No, ";
            lsSql = lsSql + " soud.AC_WISE_BRK_YN Ac_wise_brk_yn, ";
            lsSql = lsSql + " soud.BRANCH_CODE Brcode, ";
            lsSql = lsSql + " fdtrec.branch_description Fdname,  fdtrec.branch_almail_id mailid, soud.system_generated_cl SYS_GEN ,soud.rec_currency Rec_currency,ifnull(soud.special_remarks,'') Special_remarks, ";
            // Ac_prodtype takes the first non-null of six product-type columns, checked in the
            // order written, and falls back to 0 when all are null.
            lsSql = lsSql + " ifnull(soud.sale_ac_prodtype,ifnull(soud.saled_ac_prodtype,ifnull(soud.pre_bank_prodtype,ifnull(soud.pre_ref_prodtype,ifnull(soud.ref_payment_type,ifnull(soud.old_ban_prodtype, 0)))))) Ac_prodtype,  ";
            // Entry_date, exp_date and entry_type are empty placeholders here. Only the
            // angleonline branch fills them, and they exist so every branch keeps the same column
            // positions.
            lsSql = lsSql + " valtalix.get_parameter_name(soud.sale_mode) as sale_mode,'' Entry_date,'' exp_date , '' entry_type ,soud.order_remarks Order_rem,  ";
            lsSql = lsSql + " ifnull(soud.sale_prod_id ,0) sale_prodid ,soud.special_qty1 Order_info , spdt.segment_code segcode , ifnull(soud.DISCLOSURE_YN ,'N') Discloser , ifnull(soud.AF_ID,0) Affintech , ifnull(soud.SALE_ADV_AMT ,'') Sale_adv_amt, ifnull(soud.SRCH_YN ,'N') Search_YN  ,";
            lsSql = lsSql + " valtalix.get_parameter_name(soud.RISK_CATEG_CODE) Risk_Categ_Code,''  RESPCODE,soud.adv_paymt_mode,   ";
            lsSql = lsSql + " dt_stat.descp Show_fill_stat, not_upd_by_pribero, is_haz_trade, valtalix.get_parameter_name(soud.frq_ref_code) Frq_Ref_Code,  soud.GEN_BRAMT Gen_Bramt , soud.gen_brgst Gen_StTax , soud.est_gen_amt Est_Gen_amt, doc_base_amt, '' Base_Exchage, ifnull(soud.sale_op_op_pr,0) sale_op_op_pr , soud.is_block_brkgen, soud.is_brk_disable ";
            // adj_done_vid picks a voucher table by sale_ac_prodtype: 445 uses Cashbkit, 727
            // margin_test, 628 CASH_TRF and 'RBSO' SALE_ORDER. It returns the adjusting voucher
            // number if a row for that voucher and firm has auth or pass set, and 0 otherwise. Any
            // other product type falls through to sale_adj_voucher, or 0 when that is null.
            lsSql = lsSql + " , Decode(soud.sale_ac_prodtype, 445, nvl((select ci.voucher_no from ValtaLix.Cashbkit ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 727, nvl((select ci.voucher_no from ValtaLix.margin_test ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 628, nvl((select ci.voucher_no from ValtaLix.CASH_TRF ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 'RBSO', nvl((select ci.voucher_no from ValtaLix.SALE_ORDER ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0),nvl(soud.sale_adj_voucher,0)) adj_done_vid  ";
            // shift_authorised uses the same table choice and returns shift_auth for the adjusting
            // voucher only where plain_done = 'Y'. It defaults to 'N' when no such row exists or
            // the product type matches none of the four keys.
            lsSql = lsSql + "  , Decode(soud.sale_ac_prodtype, 445, nvl((select shift_auth from ValtaLix.Cashbkit where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N') " ;
            lsSql = lsSql + "  , 727, nvl((select shift_auth from ValtaLix.margin_test where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N') "  ;
            lsSql = lsSql + "  , 628, nvl((select shift_auth from ValtaLix.CASH_TRF where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N') "     ;
            lsSql = lsSql + "  , 'RBSO', nvl((select shift_auth from ValtaLix.SALE_ORDER where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N'),'N') shift_authorised "    ;
            lsSql = lsSql + "  , soud.sale_adj_voucher , soud.adj_brk_amount , soud.sale_adj_diff_amount , soud.is_ptplus , soud.remarks1, soud.t_tranc_type, re_prod_user, inv_doc_no doc_no "      ;
            // The inner joins drop any order that lacks a matching customer, firm product,
            // distributor, product department, service, or firm branch.
            lsSql = lsSql + "FROM valtalix.sal_ord_dtls soud ";
            lsSql = lsSql + " JOIN valtalix.custkyc ON soud.cust_code = custkyc.cust_code ";
            lsSql = lsSql + " JOIN valtalix.product ON soud.prod_code = product.product_code ";
            lsSql = lsSql + "  AND soud.firm_code = product.firm_code ";
            lsSql = lsSql + " JOIN valtalix.dist ON soud.firm_code = dist.dist_code ";
            lsSql = lsSql + " JOIN valtalix.proddept prodt ON product.prod_code = prodt.prod_code ";
            lsSql = lsSql + "  AND soud.serv_type = prodt.serv_code ";
            lsSql = lsSql + " JOIN valtalix.services_to_prov pr ON soud.serv_type = pr.serv_code ";
            lsSql = lsSql + " JOIN valtalix.firmbranch fdtrec ON soud.branch_code = fdtrec.branch_code ";
            lsSql = lsSql + "  AND soud.firm_code = fdtrec.firm_code ";
            // Relationship-manager data is optional. hrd and the second firmbranch join are outer
            // joins, so orders without a manager stay in the result with a null rmname.
            lsSql = lsSql + " left outer join valtalix.hrd t ";
            lsSql = lsSql + "  on t.head_no = custkyc.rel_mgr_no ";
            lsSql = lsSql + "  AND t.firm_code = custkyc.firm_code ";
            lsSql = lsSql + " left outer JOIN valtalix.firmbranch fdtrec1 ON t.branch_code = fdtrec1.branch_code ";
            lsSql = lsSql + "  AND custkyc.firm_code = fdtrec1.firm_code ";
            lsSql = lsSql + " JOIN valtalix.segment_dec spdt ON product.prod_code = spdt.segment_code ";
            // desc_table is joined only on constants, never on an order column, so every row gets
            // the same Show_fill_stat value. If more than one desc_table row matched those
            // constants, each order row would appear once per match.
            lsSql = lsSql + " left outer JOIN valtalix.desc_table dt_stat ON '7191' = dt_stat.firm_code ";
            lsSql = lsSql + "  AND 'CA_CL_TYPE' = dt_stat.desc_type ";
            lsSql = lsSql + "  AND '17' = dt_stat.desc_Code ";
            // The range is inclusive at both ends. When the formatted start date equals one
            // specific literal, the lower bound is replaced by a fixed earlier literal date;
            // otherwise it is the start date parsed with the RR century rule. The firm condition
            // is appended directly after the range.
            lsSql = lsSql + " WHERE soud.order_date BETWEEN decode(to_char('" + lsStartdate + "')";
            lsSql = lsSql + ", '01-SEP-17',to_date('01-sep-15'),to_date('" + lsStartdate + "','DD-MON-RR')) AND to_date('" + lsEnddate + "','DD-MON-YYYY')" + lsFirmcondition + "";
            // Deleted orders are removed, and a null del_brkgen counts as 'N' and is kept. Orders
            // whose remarks match either pair of patterns are also removed. In LIKE, the
            // underscore after ISS matches any single character, not a literal underscore.
            lsSql = lsSql + " and nvl(soud.del_brkgen,'N')='N' and not ((soud.ORDER_REMARKS like ('%ISS_%') and soud.ORDER_REMARKS like ('%HOLD%'))or (soud.ORDER_REMARKS like ('%ISS_%HOLD%FIL%') and soud.ORDER_REMARKS like ('%FRESH%FILL%'))) ";
            // Branch and product conditions for the first branch are appended here, each starting
            // with its own " and ".
            lsSql = lsSql + " " + lsBranchcondition + lsProductcondition2 + "";
            lsSql = lsSql + " UNION ALL ";
            // Second branch: the same projection over the 2020 history table. REF_CONTACT_NO1 and
            // rmname are empty because this branch has no manager joins.
            lsSql = lsSql + " SELECT soud.tran_no, custkyc.cust_name custname, ";
            lsSql = lsSql + " custkyc.cust_code custcode, dist.dist_name dust_name, ";
            lsSql = lsSql + " soud.voucher_no voucher_no, '' REF_CONTACT_NO1, ";
            lsSql = lsSql + " soud.rec_brkgen gengen1,soud.pre_bank_brkgen,soud.old_ban_brk_gen, ";
            lsSql = lsSql + " Round(ifnull(soud.sale_net_amt, 0) + ifnull(soud.sale_tot_brkgen, 0) + ";
            lsSql = lsSql + " ifnull(soud.sale_tot_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_bank_brkgen, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_bank_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.old_ban_brk_gen, 0) + ";
            lsSql = lsSql + " ifnull(soud.old_ban_brkgst, 0), 2) NET_AMOUNT, ";
            lsSql = lsSql + " case when (rec_currency = 210 ";
            lsSql = lsSql + " or valtalix.get_parameter_name(rec_currency) = 'INR') then Round(ifnull(soud.sale_tot_brkgen, 0) + ifnull(soud.pre_bank_brkgen, 0) + ifnull(soud.old_ban_brk_gen, 0), 2)  ";
            lsSql = lsSql + " Else Round(ifnull(soud.sale_tot_brkgen, 0) + ifnull(soud.pre_bank_brkgen, 0) + ifnull(soud.old_ban_brk_gen, 0), 2) End saletotbrokegen, ";
            lsSql = lsSql + " case when (rec_currency = 210 ";
            lsSql = lsSql + " or valtalix.get_parameter_name(rec_currency) = 'INR') then Round(ifnull(soud.sale_tot_brkgst, 0) + ifnull(soud.pre_bank_brkgst, 0) + ifnull(soud.old_ban_brkgst, 0), 2) ";
            lsSql = lsSql + " Else Round(ifnull(soud.sale_tot_brkgst, 0) + ifnull(soud.pre_bank_brkgst, 0) + ifnull(soud.old_ban_brkgst, 0), 2) End saletotbrokegst, ";
            lsSql = lsSql + " Round(ifnull(soud.DELV_CHRG, 0) + ifnull(soud.pre_ref_amt, 0) + ifnull(soud.sale_brk_ria_gstamt, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_ref_gstamt, 0) + ifnull(soud.sale_net_amt, 0) + ";
            lsSql = lsSql + " ifnull(soud.sale_tot_brkgen, 0) + ifnull(soud.sale_tot_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.pre_bank_brkgen, 0) + ifnull(soud.pre_bank_brkgst, 0) + ";
            lsSql = lsSql + " ifnull(soud.old_ban_brk_gen, 0) + ifnull(soud.old_ban_brkgst, 0), 2) Total_amount, ";
            lsSql = lsSql + " prodt.prod_name proname, ";
            lsSql = lsSql + " ( case product.product_code when '101' then (select prd_desc from valtalix.prd_master where rowid = soud.prd_id) else  '' End) SOURCE_CODE, ";
            lsSql = lsSql + " product.product_name PROD, ";
            lsSql = lsSql + " fdtrec.branch_description brname,custkyc.remarks custremark, ";
            lsSql = lsSql + " '' rmname, pr.serv_desc sertype,product.product_code prodcode, ";
            lsSql = lsSql + " spdt.segment_name segname,valtalix.get_parameter_name(soud.rec_currency) cur, ";
            lsSql = lsSql + " soud.pre_ref_person Pre_Ref_person, ";
            lsSql = lsSql + " soud.sale_tot_brkamt Tot_brkamt, ";
            lsSql = lsSql + " soud.dell_chrg Del_chrg, ";
            lsSql = lsSql + " soud.brs_dkt_no Dkt_No, ";
            lsSql = lsSql + " soud.AC_WISE_BRK_YN Ac_wise_brk_yn, ";
            lsSql = lsSql + " soud.BRANCH_CODE Brcode, ";
            lsSql = lsSql + " fdtrec.branch_description Fdname,  fdtrec.branch_almail_id mailid, soud.system_generated_cl SYS_GEN ,soud.rec_currency Rec_currency,soud.special_remarks Special_remarks, ";
            lsSql = lsSql + " ifnull(soud.sale_ac_prodtype,ifnull(soud.saled_ac_prodtype,ifnull(soud.pre_bank_prodtype,ifnull(soud.pre_ref_prodtype,ifnull(soud.ref_payment_type,ifnull(soud.old_ban_prodtype, 0)))))) Ac_prodtype,  ";
            lsSql = lsSql + " valtalix.get_parameter_name(soud.sale_mode) as sale_mode,'' Entry_date,'' exp_date , '' entry_type ,soud.order_remarks Order_rem,  ";
            lsSql = lsSql + " ifnull(soud.sale_prod_id ,0) sale_prodid ,soud.special_qty1 Order_info , spdt.segment_code segcode , ifnull(soud.DISCLOSURE_YN ,'N') Discloser , ifnull(soud.AF_ID,0) Affintech , ifnull(soud.SALE_ADV_AMT ,'') Sale_adv_amt, ifnull(soud.SRCH_YN ,'N') Search_YN  ,";
            lsSql = lsSql + " valtalix.get_parameter_name(soud.RISK_CATEG_CODE) Risk_Categ_Code,''  RESPCODE,soud.adv_paymt_mode,   ";
            lsSql = lsSql + " dt_stat.descp Show_fill_stat, not_upd_by_pribero, is_haz_trade, valtalix.get_parameter_name(soud.frq_ref_code) Frq_Ref_Code,  soud.GEN_BRAMT Gen_Bramt , soud.gen_brgst Gen_StTax , soud.est_gen_amt Est_Gen_amt, doc_base_amt, '' Base_Exchage, ifnull(soud.sale_op_op_pr,0) sale_op_op_pr , soud.is_block_brkgen, soud.is_brk_disable ";
            // Adjusting vouchers for history rows are checked against the _arch versions of the
            // same four tables, keyed by the same product-type codes.
            lsSql = lsSql + " , Decode(soud.sale_ac_prodtype, 445, nvl((select ci.voucher_no from ValtaLix.Cashbkit_arch ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 727, nvl((select ci.voucher_no from ValtaLix.margin_test_arch ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 628, nvl((select ci.voucher_no from ValtaLix.CASH_TRF_arch ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 'RBSO', nvl((select ci.voucher_no from ValtaLix.SALE_ORDER_arch ci where soud.sale_adj_voucher = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0),nvl(soud.sale_adj_voucher,0)) adj_done_vid  ";
            lsSql = lsSql + "  , Decode(soud.sale_ac_prodtype, 445, nvl((select shift_auth from ValtaLix.Cashbkit_arch where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N') " ;
            lsSql = lsSql + "  , 727, nvl((select shift_auth from ValtaLix.margin_test_arch where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N') "  ;
            lsSql = lsSql + "  , 628, nvl((select shift_auth from ValtaLix.CASH_TRF_arch where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N') "     ;
            lsSql = lsSql + "  , 'RBSO', nvl((select shift_auth from ValtaLix.SALE_ORDER_arch where firm_code = soud.firm_code and voucher_no = soud.sale_adj_voucher and plain_done = 'Y'),'N'),'N') shift_authorised "    ;
            lsSql = lsSql + "  , soud.sale_adj_voucher , soud.adj_brk_amount , soud.sale_adj_diff_amount , soud.is_ptplus , soud.remarks1, soud.t_tranc_type, re_prod_user , inv_doc_no doc_no";
            // The join list matches the first branch except for the omitted hrd and manager-branch
            // joins.
            lsSql = lsSql + " FROM valtalix.sal_ord_hist_dtls_2020 soud ";
            lsSql = lsSql + " JOIN valtalix.custkyc ON soud.cust_code = custkyc.cust_code ";
            lsSql = lsSql + " JOIN valtalix.product ON soud.prod_code = product.product_code ";
            lsSql = lsSql + "  AND soud.firm_code = product.firm_code ";
            lsSql = lsSql + " JOIN valtalix.dist ON soud.firm_code = dist.dist_code ";
            lsSql = lsSql + " JOIN valtalix.proddept prodt ON product.prod_code = prodt.prod_code ";
            lsSql = lsSql + "  AND soud.serv_type = prodt.serv_code ";
            lsSql = lsSql + " JOIN valtalix.services_to_prov pr ON soud.serv_type = pr.serv_code ";
            lsSql = lsSql + " JOIN valtalix.firmbranch fdtrec ON soud.branch_code = fdtrec.branch_code ";
            lsSql = lsSql + "  AND soud.firm_code = fdtrec.firm_code ";
            lsSql = lsSql + " JOIN valtalix.segment_dec spdt ON product.prod_code = spdt.segment_code ";
            lsSql = lsSql + " left outer JOIN valtalix.desc_table dt_stat ON '7191' = dt_stat.firm_code ";
            lsSql = lsSql + "  AND 'CA_CL_TYPE' = dt_stat.desc_type ";
            lsSql = lsSql + "  AND '17' = dt_stat.desc_Code ";
            // The same date bounds are applied. This branch's copies of the firm, branch and
            // product conditions are appended after the remarks exclusion.
            lsSql = lsSql + " WHERE soud.order_date BETWEEN decode(to_char('" + lsStartdate + "')";
            lsSql = lsSql + ", '01-SEP-17',to_date('01-sep-15'),to_date('" + lsStartdate + "','DD-MON-RR')) AND to_date('" + lsEnddate + "','DD-MON-YYYY')" + lsFirmcondition1 + "";
            lsSql = lsSql + " and nvl(soud.del_brkgen,'N')='N' and not ((soud.ORDER_REMARKS like ('%ISS_%') and soud.ORDER_REMARKS like ('%HOLD%'))or (soud.ORDER_REMARKS like ('%ISS_%HOLD%FIL%') and soud.ORDER_REMARKS like ('%FRESH%FILL%'))) " + lsBranchcondition1 + lsProductcondition3;
            lsSql = lsSql + " UNION ALL ";
            // Third branch: online orders. TRAN_NO is null, and the pre-bank and old-bank
            // brokerage columns are literal 0 to keep the column positions.
            lsSql = lsSql + "SELECT null TRAN_NO, custkyc.cust_name custname, ";
            lsSql = lsSql + " custkyc.cust_code custcode, dist.dist_name dust_name, ";
            lsSql = lsSql + " soud.VOUCHER_NO voucher_no, '' REF_CONTACT_NO1, ";
            lsSql = lsSql + " soud.REC_BRKGEN gengen1,0 PREBANKGEN,0 OLDBANKGEN, ";
            // NET_AMOUNT, brokerage, GST, Total_amount and Tot_brkamt are multiplied by -1, so
            // these rows carry the opposite sign to the order-table rows. For example, BRK_GEN 100
            // and BRK_GST 18 give -100, -18, and Tot_brkamt -118.
            lsSql = lsSql + " soud.NET_AMOUNT * -1, ";
            lsSql = lsSql + " soud.BRK_GEN * -1 saletotbrokgen, ";
            lsSql = lsSql + " (soud.BRK_GST) * -1 saletotbrokgst, ";
            lsSql = lsSql + " soud.TOTAL_AMOUNT * -1 TOTAL_AMOUNT, ";
            lsSql = lsSql + " prodt.prod_name proname, '' SOURCE_CODE, ";
            lsSql = lsSql + " product.product_name PROD,fdtrec.branch_description brname,custkyc.remarks custremark, '' rmname, ";
            lsSql = lsSql + " pr.serv_desc sertype,product.product_code prodcode, ";
            lsSql = lsSql + " spdt.segment_name segname,valtalix.get_parameter_name(soud.CURRENCY) cur, ";
            lsSql = lsSql + " soud.Pre_Ref_person Pre_Ref_person, ";
            lsSql = lsSql + " (soud.BRK_GEN + soud.BRK_GST) * -1 Tot_brkamt, ";
            lsSql = lsSql + " soud.BRS_DKT_NO Del_chrg, ";
            lsSql = lsSql + " soud.BRS_DKT_NO Dkt_No, ";
            lsSql = lsSql + " soud.AC_WISE_BRK_GEN_FLAG Ac_wise_brk_yn, ";
            lsSql = lsSql + " soud.BRANCH_CODE Brcode, ";
            lsSql = lsSql + " fdtrec.branch_description Fdname,  fdtrec.branch_almail_id mailid,soud.SYSTEM_GENERATED SYS_GEN ,soud.CURRENCY Rec_currency,soud.Special_remarks Special_remarks, ";
            lsSql = lsSql + " ifnull(soud.PROD_TYPE , ifnull(soud.PROD_TYPE, ifnull(soud.PROD_TYPE, ifnull(soud.PROD_TYPE, soud.PROD_TYPE))))  Ac_prodtype,  ";
            // Only this order branch fills Entry_date, taken from ORDER_DATE through to_date with
            // a two-digit-year mask.
            lsSql = lsSql + " valtalix.get_parameter_name(soud.SALE_MODE) as sale_mode,to_date(soud.ORDER_DATE, 'DD-MON-YY') Entry_date,'' exp_date , '' entry_type ,soud.REMARKS Order_rem,  ";
            lsSql = lsSql + " ifnull(soud.PROD_ID ,0) sale_prodid ,soud.ORDER_INFO Order_info ,spdt.segment_code segcode , nvl(soud.DISCLOSURE_YN,'N') Discloser , ifnull(soud.AF_ID,0) Affintech , ifnull(soud.ADVANCE_AMOUNT,0) Sale_adv_amt, ifnull(soud.SRCH_YN , 'N') Search_YN  ,";
            lsSql = lsSql + "  valtalix.get_parameter_name(soud.RISK_CATEG_CODE) Risk_Categ_Code, ''  RESPCODE,soud.adv_paymt_mode,   ";
            // Generated-brokerage columns are fixed at 0 for online rows.
            lsSql = lsSql + " dt_stat.descp Show_fill_stat, not_upd_by_pribero,is_haz_trade, '' Frq_Ref_Code,  0 Gen_Bramt , 0 Gen_StTax , 0 Est_Gen_amt  ";
            // is_block_brkgen and is_brk_disable are fixed at 'Y' and 'N' for every online row,
            // and the outer SELECT exposes them as online_block and brk_disable.
            lsSql = lsSql + " ,soud.DOCUMENT_BASE_AMT doc_base_amt, '' Base_Exchage, ifnull(soud.SALE_OPP_OPT_PRICE,0) sale_op_op_pr , 'Y' is_block_brkgen,'N' is_brk_disable ";
            // The adjusting-voucher checks use PROD_TYPE and ADJ_VOUCHER against the live tables,
            // with the same four keys and defaults as the first branch.
            lsSql = lsSql + " , Decode(soud.PROD_TYPE, 445, nvl((select ci.voucher_no from ValtaLix.Cashbkit ci where soud.ADJ_VOUCHER = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 727, nvl((select ci.voucher_no from ValtaLix.margin_test ci where soud.ADJ_VOUCHER = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 628, nvl((select ci.voucher_no from ValtaLix.CASH_TRF ci where soud.ADJ_VOUCHER = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0) ";
            lsSql = lsSql + "  , 'RBSO', nvl((select ci.voucher_no from ValtaLix.SALE_ORDER ci where soud.ADJ_VOUCHER = ci.voucher_no and soud.firm_code = ci.firm_code and (ci.auth || ci.pass) is not null),0),nvl(soud.ADJ_VOUCHER,0)) adj_done_vid  ";
            lsSql = lsSql + "  , Decode(soud.PROD_TYPE, 445, nvl((select shift_auth from ValtaLix.Cashbkit where firm_code = soud.firm_code and voucher_no = soud.ADJ_VOUCHER and plain_done = 'Y'),'N') " ;
            lsSql = lsSql + "  , 727, nvl((select shift_auth from ValtaLix.margin_test where firm_code = soud.firm_code and voucher_no = soud.ADJ_VOUCHER and plain_done = 'Y'),'N') "  ;
            lsSql = lsSql + "  , 628, nvl((select shift_auth from ValtaLix.CASH_TRF where firm_code = soud.firm_code and voucher_no = soud.ADJ_VOUCHER and plain_done = 'Y'),'N') "     ;
            lsSql = lsSql + "  , 'RBSO', nvl((select shift_auth from ValtaLix.SALE_ORDER where firm_code = soud.firm_code and voucher_no = soud.ADJ_VOUCHER and plain_done = 'Y'),'N'),'N') shift_authorised "    ;
            // Columns with no online source are returned as null so the positions line up with the
            // earlier branches.
            lsSql = lsSql + "  , soud.ADJ_VOUCHER sale_adj_voucher ,null adj_brk_amount ,soud.ADJ_DIFF_AMT sale_adj_diff_amount , soud.is_ptplus , null remarks1, soud.t_tranc_type, re_prod_user, null doc_no";
            lsSql = lsSql + " FROM ValtaLix.sal_ord_online soud ";
            // Unlike the first two branches, the customer join is outer here, so online orders
            // without a matching customer stay in the result with null customer name and code.
            lsSql = lsSql + " LEFT OUTER JOIN valtalix.custkyc ON soud.cust_code = custkyc.cust_code ";
            lsSql = lsSql + " inner join valtalix.product on (soud.Prod_Code = product.Product_Code ) ";
            lsSql = lsSql + " inner join valtalix.dist on (soud.firm_code = dist.Dist_Code ) ";
            lsSql = lsSql + " inner join valtalix.proddept prodt on(product.prod_code = prodt.prod_code and soud.Serv_code=prodt.serv_code) ";
            lsSql = lsSql + " inner join valtalix.services_to_prov pr on(pr.serv_code = soud.serv_code) ";
            lsSql = lsSql + "  INNER JOIN valtalix.firmbranch fdtrec ON soud.branch_code = fdtrec.branch_code and  soud.firm_code = fdtrec.firm_code ";
            lsSql = lsSql + " inner join valtalix.segment_dec spdt on (product.prod_code = spdt.segment_code) ";
            lsSql = lsSql + " left outer join valtalix.desc_table dt_stat on ('7191' = dt_stat.firm_code) and ('CA_CL_TYPE' = dt_stat.desc_type ) and ('17' = dt_stat.desc_Code) ";
            // Online orders whose ORDER_INFO contains both patterns are excluded, along with
            // deleted rows. The date bounds follow, then the filter copies with suffix 2, 2 and 4.
            lsSql = lsSql + " WHERE not  (ORDER_INFO like ('%PARTY_CODE%') and ORDER_INFO like ('%ISS_%')) and nvl(DEL_BRKGEN,'N')='N' and soud.ORDER_DATE BETWEEN decode(to_char('" + lsStartdate + "')";
            lsSql = lsSql + ", '01-SEP-17',to_date('01-sep-15'),to_date('" + lsStartdate + "','DD-MON-RR')) AND to_date('" + lsEnddate + "','DD-MON-YYYY')" + lsFirmcondition2 + lsBranchcondition2 + lsProductcondition4 + "";
            lsSql = lsSql + " UNION ALL ";
            // Fourth branch: angleonline rows. Net and total amounts are 0, brokerage and GST are
            // negated as in the online branch, and doc_no comes from record_id.
            lsSql = lsSql + " SELECT TRANNO TRAN_NO, custkyc.cust_name custname, ";
            lsSql = lsSql + " custkyc.cust_code custcode, dist.dist_name dust_name, ";
            lsSql = lsSql + " '' voucher_no, REF_CONTACT_NO1, ";
            lsSql = lsSql + " REC_BRKGEN gengen1,0 PREBANKGEN,0 OLDBANKGEN, 0 NET_AMOUNT, ";
            lsSql = lsSql + " BRK_GEN * -1 saletotbrokgen, ";
            lsSql = lsSql + " BRK_GST * -1 saletotbrokgst, ";
            lsSql = lsSql + " 0 TOTAL_AMOUNT, ";
            lsSql = lsSql + " prodt.prod_name proname, '' SOURCE_CODE, ";
            lsSql = lsSql + " product.product_name PROD,fdtrec.branch_description brname,custkyc.remarks custremark, '' rmname, ";
            lsSql = lsSql + " pr.serv_desc sertype,product.product_code prodcode, ";
            lsSql = lsSql + " spdt.segment_name segname,valtalix.get_parameter_name(ifnull(CURRENCY, 0)) cur, ";
            lsSql = lsSql + " '' Pre_Ref_person, ";
            lsSql = lsSql + " BRK_AMT * -1 Tot_brkamt, ";
            lsSql = lsSql + " '' Del_chrg, ";
            lsSql = lsSql + " '' Dkt_No, ";
            lsSql = lsSql + " '' Ac_wise_brk_yn, ";
            lsSql = lsSql + " angleonline.BRANCH_CODE Brcode, ";
            lsSql = lsSql + " fdtrec.branch_description Fdname,  fdtrec.branch_almail_id mailid,VALTALIX.get_parameter_name(SYSTEM_GENERATED) SYS_GEN ,CURRENCY Rec_currency  , SPECIAL_REMARKS Special_remarks, ";
            lsSql = lsSql + " ifnull(angleonline.prodtype,  ifnull(angleonline.PRODTYPE, ifnull(angleonline.PRODTYPE, ifnull(angleonline.PRODTYPE,0)))) Ac_prodtype,  ";
            // Entry_date, exp_date and entry_type come from angleonline itself, the only branch
            // besides online orders that fills the entry date.
            lsSql = lsSql + " valtalix.get_parameter_name(VOUCH_SALE_MODE) as sale_mode,TRANDATE Entry_date,EXP_DATE exp_date , ENTRY_TYPE entry_type ,0 Order_rem,  '' sale_prodid ,'' Order_info , spdt.segment_code segcode , '' Discloser , ifnull(angleonline.AF_ID,0) Affintech , 0 Sale_adv_amt, '' Search_YN  ,";
            lsSql = lsSql + " valtalix.get_parameter_name(0) Risk_Categ_Code,  RESPCODE,0 adv_paymt_mode,   ";
            lsSql = lsSql + " '' Show_fill_stat, not_upd_by_pribero,0 is_haz_trade, valtalix.get_parameter_name(REC_REFNO) Frq_Ref_Code,  '' Gen_Bramt , '' Gen_StTax , 0 Est_Gen_amt  ";
            lsSql = lsSql + " , 0 doc_base_amt, '' Base_Exchage, 0 sale_op_op_pr , 'Y' is_block_brkgen,'N' is_brk_disable ";
            // Adjustment fields are fixed: adj_done_vid and sale_adj_voucher are 0,
            // shift_authorised is 'N', and the rest are null or empty.
            lsSql = lsSql + "  , 0 adj_done_vid  , 'N' shift_authorised  , 0 sale_adj_voucher ,null adj_brk_amount ,null sale_adj_diff_amount , null is_ptplus , null remarks1, '' t_tranc_type , '' re_prod_user , record_id doc_no";
            lsSql = lsSql + " FROM (valtalix.angleonline ";
            // The customer join matches on both customer code and firm code, and is outer so rows
            // without a customer remain.
            lsSql = lsSql + " LEFT OUTER JOIN valtalix.custkyc ON angleonline.CUSTCODE = custkyc.cust_code and angleonline.firm_code = custkyc.firm_code ) ";
            // Product codes 1, 8888 and 9999 are excluded in the join condition itself, so those
            // rows never reach the result.
            lsSql = lsSql + " inner join valtalix.product on (angleonline.PRODCODE = product.Product_Code and product.product_code not in (1,8888,9999)) ";
            lsSql = lsSql + " inner join valtalix.dist on (angleonline.firm_code = dist.Dist_Code ) ";
            // LOBCODE stands in for the service code when joining proddept and services_to_prov.
            lsSql = lsSql + " inner join valtalix.proddept prodt on(product.prod_code = prodt.prod_code and angleonline.LOBCODE=prodt.serv_code) ";
            lsSql = lsSql + " inner join valtalix.services_to_prov pr on(pr.serv_code = angleonline.LOBCODE) ";
            lsSql = lsSql + " INNER JOIN valtalix.firmbranch fdtrec ON angleonline.branch_code = fdtrec.branch_code and angleonline.firm_code = fdtrec.firm_code ";
            lsSql = lsSql + " inner join valtalix.segment_dec spdt on product.prod_code = spdt.segment_code ";
            // Filters on trandate rather than an order date, with the same bound logic as the
            // other branches.
            lsSql = lsSql + " WHERE angleonline.trandate BETWEEN decode(to_char('" + lsStartdate + "')";
            lsSql = lsSql + ", '01-SEP-17',to_date('01-sep-15'),to_date('" + lsStartdate + "','DD-MON-RR')) AND to_date('" + lsEnddate + "','DD-MON-YYYY')";
            // The angleonline-qualified firm, branch and product conditions close the query text.
            lsSql = lsSql + lsFirmcondition3 + lsBranchcondition3 + lsProductcondition5 + "";

            // The adapter is stored on loLdcommon rather than in a local variable, so the finally
            // block can dispose it however the method exits.
            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lsSql, loLdcommon.gcConn);
            // Fill runs the whole UNION ALL at once and appends every returned row to ldt; the
            // connection is already open, which the check at the top ensures.
            int aal = loLdcommon.moDataadapter.Fill(ldt);
            // Names the table "SalesPivot".
            ldt.TableName = "SalesPivot";
            // gcErrormessage is set even on success and carries the row count, so zero rows gives
            // "Norecordsfound0" and 42 rows gives "Norecordsfound42".
            loLdcommon.gcErrormessage = "Norecordsfound" + ldt.Rows.Count.ToString();
            // The save runs while the connection is still open and before it is closed. An
            // exception thrown by the save goes to the catch, so the whole call returns null even
            // though the query succeeded.
            if (OptionType == "F")
            {
                getBrokerageonlineofflineSave(ldt, tcFilepath, loLdcommon);
            }
            // The connection is closed here on success, and the finally block still disposes it
            // afterwards.
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }
            lsSql = null;
            // DefaultView.ToTable builds a new DataTable from the default view. No filter or sort
            // is set on that view here, so it holds all filled rows.
            return ldt.DefaultView.ToTable(); ;
        }
        catch (Exception ex)
        {
            // moduleName stays empty unless the stack trace contains the marker "customized"
            // followed by text and a parenthesized part at a position after the start.
            string moduleName=string.Empty;
            if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"(?<=customized>.+?)\([^)]*\)"))
                if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"(?<=customized>.+?)\([^)]*\)").Index > 0)
                    moduleName = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("customized", 0 ) + 6));
            // gcErrormessage replaces any earlier value with the exception message, the method
            // name and the module name, so the caller can read why null was returned.
            loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine+" in  method getBrokerageonlineoffline ->" + MethodBase.GetCurrentMethod().Name +" in module " + moduleName ;
            // The log gets the method name, stack trace, composed message, firm filter and SQL
            // text. lsSql may be null, half built or complete, depending on where the failure
            // happened.
            loLdcommon.WriteToErrorLog("getBrokerageonlineoffline", ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", lsSql);
            // Closes the connection before returning null; the finally block then disposes it as
            // well.
            if (loLdcommon.gcConn.State == ConnectionState.Open)
            {
                loLdcommon.gcConn.Close();
            }
            return null;
        }
        finally
        {
            // Runs after every return above, including the two early precondition exits. The
            // adapter is disposed only if one was created, and the field is cleared either way.
            if (loLdcommon.moDataadapter != null)
                loLdcommon.moDataadapter.Dispose();
            loLdcommon.moDataadapter = null;
            // The connection is disposed and the field set to null unconditionally, so after any
            // call loLdcommon.gcConn is null. A caller must set up and open a new connection
            // before calling again.
            loLdcommon.gcConn.Dispose();
            loLdcommon.gcConn = null;
        }
    }

}
