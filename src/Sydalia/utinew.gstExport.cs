/*
 * Builds and runs one Oracle query that returns GST outward-supply totals for one firm and date
 * range as a DataTable, grouped by branch, sales account, account head, COGS column, customer GST
 * number and nature of supply. The method first checks that the connection on the passed
 * ldclasslibrary is open and that the process bitness matches a 64-bit OS. It then derives
 * optional branch and filter clauses from that object's fields and joins five SELECT blocks with
 * UNION ALL. It binds the firm number by name and fills the table through the object's
 * moDataadapter. Outcomes are reported through gcErrormessage, and the finally block disposes and
 * nulls both moDataadapter and gcConn, so the caller must supply a fresh open connection before
 * any further call.
 */
using System;
using System.Data;
using System.Linq;
using Missing = System.Reflection.Missing;
using System.Text.RegularExpressions;
using Business;
using Oracle.ManagedDataAccess.Client;

namespace Sydalia
{
    public partial class utinew:Business.BllDisposable
    {
        #region gstexport
        /// <summary>
        /// Returns the filled table on success, and null when the connection is not open, when a
        /// 32-bit process runs on a 64-bit OS, when no rows match, or when an exception is caught;
        /// in every null case gcErrormessage says why.
        /// </summary>
        public DataTable gstExport(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate)
        {
            // Declared outside the try so the catch block can pass whatever SQL was built so far
            // to the error log.
            string lcSqlstr = string.Empty;           
            try
            {



                // Checked before any SQL is built; the finally block still disposes and nulls
                // gcConn even on this early return.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "[E:ST272]" + " Database is not Connected" + "[ \\ End ]";
                    return null;
                }
                // Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS the inner check
                // is never reached.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "[E:ST279]" + "Management studio is not open in 64 bit environment. ! Please contact Northwind Systems or open this system using Management Studio 64" + "[ \\ End ]";
                        // Closes before returning; the finally block then disposes the same
                        // connection and sets gcConn to null.
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) 
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }



                // Both clauses start empty, so when no branch filtering applies they add nothing
                // and the query covers every branch with the bound firm number.
                string lcBranchclause = string.Empty, lcHoname = string.Empty;
                // Filtering applies only when gcBranchid is non-null, starts with "9" and is not
                // exactly "9999"; an empty gcBranchid makes Substring(0,1) throw, and the catch
                // block turns that into an error message.
                if ((loLdcommon.gcBranchid!=null))
                {
                    if ((loLdcommon.gcBranchid.Substring(0,1)=="9"))
                    {
                        if ((loLdcommon.gcBranchid!="9999"))
                        {

                            // With gnSubho equal to 1 the branch clause is an OR list over
                            // gaSubbranchho; otherwise it is a single equality on gcBranchcode.
                            if ((loLdcommon.gnSubho == 1))
                            {
                                // The initial 1 has no effect because the for loop below resets
                                // lnFilter to 0.
                                int lnFilter = 1;
                                lcBranchclause = " and ( ";

                                // Each entry adds one equality on trim(A35004); a lookahead
                                // decides whether to add " or" or close the bracket. Example with
                                // {"101","102",""}: step 0 adds '101' and, since "102" is not
                                // blank, " or"; step 1 adds '102', sees the blank entry, closes
                                // with " )" and breaks.
                                for (lnFilter = 0; lnFilter <= loLdcommon.gaSubbranchho.Length - 1; lnFilter++)
                                {

                                    lcBranchclause = lcBranchclause + " trim(A35004) =  '" + loLdcommon.gaSubbranchho[lnFilter] + "'";
                                    // The first blank entry after the current one ends the list,
                                    // so any entries after it are ignored; when the current entry
                                    // is the last one, the else branch closes the bracket.
                                    if ((lnFilter + 1 <= loLdcommon.gaSubbranchho.Length - 1))
                                    {
                                        if ((loLdcommon.gaSubbranchho[lnFilter + 1].Trim() != string.Empty))
                                        {
                                            lcBranchclause += " or";
                                        }
                                        else
                                        {
                                            lcBranchclause += " )";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchclause += " )";
                                    }

                                }
                                // A second OR list over gaSubbranchcode is built only when at
                                // least one of these seven filter flags equals 1, and it is ANDed
                                // with the branch clause.
                                if ((loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1))
                                {
                                    lnFilter = 0;
                                    lcHoname += " and ( ";
                                    // Uses the same blank-entry lookahead and closing rule as the
                                    // branch loop. Within each pass the column is picked by the
                                    // first flag set, in this order: family, subfamily, dealer,
                                    // current dealer, team leader, introducer. A100004 is used
                                    // otherwise, which the outer condition limits to
                                    // gnRelationshipfilter being 1.
                                    for (lnFilter = 0; lnFilter <= loLdcommon.gaSubbranchcode.Length - 1; lnFilter++)
                                    {
                                        if ((loLdcommon.gnFamilyfilter == 1))
                                        {
                                            lcHoname = lcHoname + " trim(A60004) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        else if ((loLdcommon.gnSubFamilyfilter == 1))
                                        {
                                            lcHoname = lcHoname + " trim(A80004) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        else if ((loLdcommon.gnDealerfilter == 1))
                                        {
                                            lcHoname = lcHoname + " trim(A8004) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        else if ((loLdcommon.gnCurDealerfilter == 1))
                                        {
                                            lcHoname = lcHoname + " trim(A10006) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        else if ((loLdcommon.gnTeamleaderfilter == 1))
                                        {
                                            lcHoname = lcHoname + " trim(A70004) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        else if ((loLdcommon.gnIntroducerfilter == 1))
                                        {
                                            lcHoname = lcHoname + " trim(A90004) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        else
                                        {
                                            lcHoname = lcHoname + " trim(A100004) = '" + loLdcommon.gaSubbranchcode[lnFilter] + "'";
                                        }
                                        if ((lnFilter + 1 <= loLdcommon.gaSubbranchcode.Length - 1))
                                        {
                                            if ((loLdcommon.gaSubbranchcode[lnFilter + 1].Trim() != string.Empty))
                                            {
                                                lcHoname += " or";
                                            }
                                            else
                                            {
                                                lcHoname += " )";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcHoname += " )";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Uses gcBranchcode rather than gcBranchid for the single-branch
                                // comparison.
                                lcBranchclause = " and trim(A35004) = '" + loLdcommon.gcBranchcode + "'";
                            }
                        }
                    }
                }


                // All five blocks select the same aliases in the same order, because UNION ALL
                // matches columns by position; any new or reordered column must change in every
                // block.
                lcSqlstr = string.Empty;
                lcSqlstr += "SELECT trim(A35004) as \"BranchCode\", trim(A25004) as \"SalesAccount\", trim(A25006) as \"AcountHead\", ";
                lcSqlstr += "a40006 as \"COGS\", sum(a40004) as \"OutwardQuantity\", sum(a40004*a40005) as \"OutwardAssesableValue\", Sum(e10013) \"OutwardIgstAmount\", Sum(e10014) \"OutwardSgstAmount\", Sum(e10015) \"OutwardCgstAmount\", Sum(a40008) as \"TotalInvoiceValue\", E10008 \"CustomerGstno\", ";
                lcSqlstr += "(select D10025 from t25001 m Where m.d10004=E10008) StateCode,(select D10010 from t25001 m Where m.d10004=E10008) STATENAME,A25004 CODE,A25006 COAHEAD, ";
                // with_igst carries the IGST sum only when the group's SGST plus CGST sum is above
                // zero. For example, sums of 10, 5 and 5 give 10, while 10, 0 and 0 give 0.
                lcSqlstr += "case when sum(e10015) + sum(e10014) >0 then sum(e10013) else 0 end  as with_igst, A60011 NatureofSupply";
                // The start and end dates are written into the SQL text in MM/dd/yyyy form, so
                // only the date part of each DateTime reaches the query.
                lcSqlstr += " from T60009 inner join T60002 on A60029=A60004 and a60009 = 1 and a40004 <> 0 INNER JOIN T60009 T60009INTERNAL12 on A40011=T60009INTERNAL12.A60004 INNER JOIN T25001 on E10008 = d10004 left join t60012 on j40005 = A60004 left join t60003 on j40006 = a60005 inner join t60005 on a60029=a60004 and a60015 between '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "' inner join t35001 on a60006 = a35004  left JOIN T25001 E ON E.D10004=E10008 and e10008 <> 0  INNER JOIN T25002 ON a60006=d10006  INNER JOIN T25001 F ON F.D10004=D10042  INNER JOIN T25001 G ON G.D10004=D10043 ";
                lcSqlstr += " INNER JOIN T25004 H ON A25004=A60007 WHERE  E10008<>'' and t60002.A60008 IN (4,6,8,10,12) and t60002.A60006 < 4 AND  ( (substr(e.D10004,1,2)<>A35005 and A60024=F.E10010) and (substr(e.D10004,1,2)<>f.D10025 and A60024<>F.E10010) or (substr(e.D10004,1,2)<>g.D10025 and A60024=F.E10010)) AND  t60005.A60019=H.A25020 and substr(a60031,1,6) <> 'Unreg.' ";
                // The :firmnumber placeholder appears once in each of the five blocks; the single
                // named parameter added before execution binds every occurrence.
                lcSqlstr = lcSqlstr + " and a35025 = :firmnumber ";
                // The branch and filter clauses go after the firm condition and before GROUP BY,
                // and the same text is repeated in every block, so the filters restrict all five
                // result sets alike.
                lcSqlstr = lcSqlstr + lcBranchclause + lcHoname + " ";
                // Grouping uses the raw columns while the output trims them, so values that differ
                // only in padding form separate rows with the same displayed code.
                lcSqlstr += " group by  A35004, A25004, A25006, a40006 ,E10008, A60011";
                lcSqlstr += " UNION ALL";
                lcSqlstr += " SELECT trim(A35004) as \"BranchCode\", trim(A25004) as \"SalesAccount\", trim(A25006) as \"AcountHead\", ";
                lcSqlstr += "a40006 as \"COGS\", sum(a40004) as \"OutwardQuantity\", sum(a40004*a40005) as \"OutwardAssesableValue\", Sum(e10013) \"OutwardIgstAmount\", Sum(e10014) \"OutwardSgstAmount\", Sum(e10015) \"OutwardCgstAmount\", Sum(a40008) as \"TotalInvoiceValue\", E10008 \"CustomerGstno\", ";
                lcSqlstr += "(select D10025 from t25001 m Where m.d10004=E10008) StateCode,(select D10010 from t25001 m Where m.d10004=E10008) STATENAME,A25004 CODE,A25006 COAHEAD, ";
                lcSqlstr += "case when sum(e10015) + sum(e10014) >0 then sum(e10013) else 0 end  as with_igst , A60011 NatureofSupply";
                lcSqlstr += " from T60009 inner join T60002 on A60029=A60004 and a60009 = 1 and a40004 <> 0 INNER JOIN T60009 T60009INTERNAL12 on A40011=T60009INTERNAL12.A60004 INNER JOIN T25002 on E10008 = d10004 left join t60012 on j40005 = A60004 left join t60003 on j40006 = a60005 inner join t60005 on a60029=a60004 and a60015 between '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "' inner join t35001 on a60006 = a35004";
                lcSqlstr += " INNER JOIN T25001 G ON G.D10004=D10043 ";
                // Unlike the first block, this one requires A60024 to appear among T25002 D10010
                // values for the customer's GST number. It admits rows where A60008 is 6 with
                // A60006 below 4, or where E10015 or E10014 is positive.
                lcSqlstr += " INNER JOIN T25004 H ON A25004=A60007 WHERE A60024  in (select D10010 from t25002 m where m.d10004=E10008)  and  E10008<>'' and ( (t60002.A60008 = 6 and t60002.A60006 < 4)  or E10015 > 0 or E10014 > 0)  and t60005.A60019=H.A25020 and substr(a60031,1,6) <> 'Unreg.' ";
                lcSqlstr = lcSqlstr + " and a35025 = :firmnumber " + lcBranchclause + lcHoname;
         
                lcSqlstr += " group by  A35004, A25004, A25006, a40006  , E10008, A60011";
                lcSqlstr += " UNION ALL";
                lcSqlstr += "  SELECT trim(A35004) as \"BranchCode\", trim(A25004) as \"SalesAccount\", trim(A25006) as \"AcountHead\", ";
                // The third block reads quantity, rate, value and COGS from the a74000x columns
                // instead of the a4000x columns used above.
                lcSqlstr += " a740006 as \"COGS\", sum(a740004) as \"OutwardQuantity\", sum(a740004*a740005) as \"OutwardAssesableValue\", Sum(e10013) \"OutwardIgstAmount\", Sum(e10014) \"OutwardSgstAmount\", Sum(e10015) \"OutwardCgstAmount\", Sum(a740008) as \"TotalInvoiceValue\",  E10008 \"CustomerGstno\", ";                
                lcSqlstr += "(select D10025 from t25002 m Where m.d10004=E10008) StateCode,(select D10010 from t25002 m Where m.d10004=E10008) STATENAME,A25004 CODE,A25006 COAHEAD, ";
                lcSqlstr += "case when sum(e10015) + sum(e10014) >0 then sum(e10013) else 0 end  as with_igst,";
                lcSqlstr += "MAX(A60011)  NatureofSupply";
                // This block joins T6007 and T6005 and restricts the date on a70005 further down,
                // instead of using the A60015 range inside the join.
                lcSqlstr += " from T60009 INNER JOIN T25001 E ON E.D10004=E10008  inner join T60002 on A60029 = A60004 inner join T6007 on A7007 = A60004 inner join T6005 on a740005 = a60005 left join t60012 on j740005 = A7004 left join t60003 on j740006= j60005 INNER JOIN T25002 on E10008 = d10004 INNER JOIN T60009 T60009INTERNAL07 on A740011=T60009INTERNAL07.A60004 inner join t35001 on a60006 = a35004 inner join T60005 on t60005.a60004 = a7004 INNER JOIN T25004 H ON A25004=A60007 and t60005.A60019=H.A25020 ";
                // Tdc is a left-joined union of T6011 and T6008 rows, filtered on non-zero ratios
                // and matched on A600111.
                lcSqlstr += "left outer join ( SELECT *  from  ( select *  from t6011  mm where a600112/a60005 <> 0 UNION ALL SELECT *  from t6008  WHERE a80015/a80002 <> 0 ) JJ where JJ.a600112/JJ.a60005 <> 0 ) Tdc on Tdc.A600111 = T60002.A60004";
                // Only rows with A60008 equal to 8, a non-zero a740005 and a7007mode '31' pass,
                // along with one of four combinations of branch, state-prefix and E10010
                // comparisons.
                lcSqlstr += " WHERE t60002.A60008 = 8 and a740005 <> 0 and a7007mode = '31' and ((a60006<>a35004 and a60024=a25010) or (a35005 <>substr(E10008,1,2) and a60024=a25010) or (a60024<>E10010 and a35005=substr(E10008,1,2)) or (a60024<>E10010 and a35005 <> substr(E10008,1,2))) and substr(a35031,1,6) not in ( \"Unreg.\" )  and a1002 <> 939  ";
                lcSqlstr += " AND a600112/a60005 = 0";
                lcSqlstr += " and A6002mode like '%Transaction%'  ";
                lcSqlstr += "  and a70005 between '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "'   and a740005 <> 0";
                lcSqlstr = lcSqlstr + " and a35025 = :firmnumber " + lcBranchclause + lcHoname;

                // The fourth and fifth blocks are one concatenated expression. The fourth takes
                // A60008 in (10,12) with A60006 of at least 4; the fifth takes A60008 equal to 12
                // with A600181 outside (1002,939). Both exclude a60004 values listed in T60010
                // under A60024 '41' or '45', and both require A25022 = 4.
                lcSqlstr += "  GROUP BY A35004, A25004, A25006, a740006 , E10008, A60011 " +
                            "UNION ALL " +
                            "SELECT  trim(A35004) as \"BranchCode\", trim(A25004) as \"SalesAccount\", trim(A25006) as \"AcountHead\",a60161 as \"COGS\", sum(a60041) as \"OutwardQuantity\",  sum(a60041*a60051) as \"OutwardAssesableValue\", Sum(e10013) \"OutwardIgstAmount\",Sum(e10014) \"OutwardSgstAmount\",Sum(e10015) \"OutwardCgstAmount\",Sum(a60081) as \"TotalInvoiceValue\",  E10008 \"CustomerGstno\",  (select D10025 from t25001 m Where m.d10004=E10008) StateCode,(select D10010 from t25001 m Where m.d10004=E10008) STATENAME,A25004 CODE,A25006 COAHEAD,case when sum(e10015) + sum(e10014) >0 then sum(e10013) else 0 end  as with_igst,MAX(A60011) NatureofSupply" +
                            " FROM T60009 INNER JOIN T60002 ON A60029=A60004 and a60009 = 1 and a60041 <> 0 INNER JOIN T60009 T60009INTERNAL12 on A60111=T60009INTERNAL12.A60004 INNER JOIN T25001 on E10008 = d10004 LEFT JOIN T60012 ON J40005=A60004 LEFT JOIN T60003 ON J40006=A60005 INNER JOIN T60005 ON A60029=A60004 and A60015 BETWEEN '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "' INNER JOIN T35001 ON A60006=A35004 " +
                            " INNER JOIN T25001 F ON F.D10004=D10032 INNER JOIN T25001 G ON G.D10004=D10033 " +
                            " INNER JOIN T25004 H ON A25004=A60007 " +
                            " LEFT JOIN ( SELECT A60081 A80051,(select A1002 from t1002 where A1002 = A60021) A60021,A80091,A60002,a60005,A80181,A19004,A6002MODE " +
                            "  from t60008 a INNER JOIN T19004 On A80181=A19004 and a60002 < t19004.a1004 LEFT JOIN T25001 D on A80091=D.D10004 " +
                            " where A80092 != 1)j on j.A60002=T60002.A60002 " +
                            "WHERE (a60021 not in( select a1002 from t1002 where t6005.a600112/t6005.a60005 = 0 and t6002.A60008 = 8) and t60002.A60008 IN (10,12)) and t60002.A60006 >= 4 and a60081>=0 AND (A25004=CASE WHEN A40011<>''" +
                            " THEN A40011 when A90011 <> '' THEN A90011 WHEN A80015<>'' THEN A80015 ELSE A80021 END) AND " +
                            " ((E.d10025= G.D10025 and  D.d10025=G.D10025 )  and F.E10010!=G.E10010) " +
                            " AND t60005.A60019=H.A25020 and A35031 not like '%Unreg.%' " +
                            " and A25022 = 4 " +
                            "  " +
                            " and a70005 between '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "' " + " and a60005  <> 0 and a60004 NOT IN (SELECT a60004 from T60010 where A60024='41' or A60024='45')  " +
                            " and a35025 = :firmnumber " + lcBranchclause + lcHoname +
                            " GROUP BY A35004, A25004, A25006,a60161,E10008, A60011 " +

                            "UNION ALL " +

                            "SELECT trim(A35004) as \"BranchCode\", trim(A25004) as \"SalesAccount\", trim(A25006) as \"AcountHead\",a60161 as \"COGS\" , sum(a60041) as \"OutwardQuantity\",sum(a60041*a60051) as \"OutwardAssesableValue\", Sum(e10013) \"OutwardIgstAmount\",Sum(e10014) \"OutwardSgstAmount\",Sum(e10015) \"OutwardCgstAmount\",Sum(a60081) as \"TotalInvoiceValue\", " +
                            "E10008 \"CustomerGstno\", (select D10025 from t25001 m Where m.d10004=E10008) StateCode,(select D10010 from t25001 m Where m.d10004=E10008) STATENAME,A25004 CODE,A25006 COAHEAD,case when sum(e10015) + sum(e10014) >0 then sum(e10013) else 0 end  as with_igst ,MAX(A60011)  NatureofSupply" +
                            " FROM T60009  INNER JOIN T25001 E ON E.D10004=E10008  INNER JOIN T60002 ON A60029=A60004 and a60009 = 1 and a60041 <> 0 INNER JOIN T60009 T60009INTERNAL07 on A60111=T60009INTERNAL07.A60004 INNER JOIN T25002 on E10008 = d10004 LEFT JOIN T60012 ON J40005=A60004 LEFT JOIN T60003 " +
                            "ON J40006=A60005 INNER JOIN T60005 ON A60029=A60004  aND A60015 BETWEEN '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "' INNER JOIN T35001 ON A60006=A35004 INNER JOIN T25002 H ON A60024=H.D10010 INNER JOIN T25002 G ON G.D10004=D10034 " +
                            " INNER JOIN T25004 H1 ON A25004=A60007 " +

                            "LEFT JOIN (SELECT A60081 A80051,(select A1002 from t1002 where A1002 = A60021) A60021,A80091,A60002,a60005,A80181,A19004, Tdc.a10032 t10032,a1032,a1034, A6002MODE " +
                            "from t60008 LEFT JOIN T19004 On A80181=A19004 and a60002 < t19004.a1004 left join t1030 t1034 on  a1034=a1030,t25001 D Where A80091=D.D10004 and A80092 <> 1 )j on j.A60002=T60002.A60002 " +

                            "LEFT OUTER JOIN ( SELECT *  from  (select *  from t6011  mm where a600112/a60005 <> 0 UNION ALL SELECT *  from t6008  WHERE a80015/a80002 <> 0 ) JJ where JJ.a600112/JJ.a60005 <> 0 ) Tdc on Tdc.A600111 = T60002.A60004" +

                            " WHERE t60002.A600181 NOT IN(1002,939) and " +
                            "(((a60024 <> H1.D10010 AND a60024 <> ' ') or  (G.d10025 <> E.D10025) OR (a35005 <>  substr(E10008,1,2)  and D.d10025  = G.D10025))  and a60002 = a60005) AND t60002.A60008 =12 " +
                            " AND a600112/a60005 = 0 AND t60002.A60006 >= 4 " +
                            "AND (A25004=CASE WHEN A40011<>'' AND A1034 = 'GODOWN-FINISH-MARGIN MONEY-TDC-' THEN A40011 when A600112 <> 0 THEN  A900112 WHEN A800152<>'' THEN A800152 ELSE A800212 END)  AND t60005.A60019=H1.A25020  and A35031 not like '%Unreg.%' " +
                            " and A25022 = 4 " +
                            " and a70005 between '" + tdStartdate.ToString("MM/dd/yyyy") + "' and '" + tdEnddate.ToString("MM/dd/yyyy") + "' " + "   and a60005 > 0 AND a3602 <> 0  and a60004 NOT IN (SELECT a60004 from T60010 where A60024='41' or A60024='45') " +
                            " and a35025 = :firmnumber " + lcBranchclause + lcHoname + " " +
                            " GROUP BY A35004, A25004, A25006, a60161 , E10008, A60011  ";
                
                // Runs on the connection held by loLdcommon; nothing here opens it, so it must
                // already be open, as checked at the start.
                OracleCommand loCommand = new OracleCommand(lcSqlstr, loLdcommon.gcConn);
                // Without name binding, ODP.NET binds positionally and the five :firmnumber
                // occurrences would each need their own parameter.
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                // Stored on the shared object so the finally block can dispose it whatever path
                // the method takes.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                DataTable loDatatable = new DataTable();
                int lnResult = loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result counts as a failure: the table is disposed, the connection
                // closed and null returned, so callers can tell this case from an exception only
                // through gcErrormessage.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Matching Rows found !" + "[ \\ End ]";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    loDatatable?.Dispose();
                    return null;
                }
                else
                {
                    // On success gcErrormessage holds the row count, for example "Number of
                    // records found : 42", rather than an error.
                    loLdcommon.gcErrormessage = "Number of records found : " + loDatatable.Rows.Count;
                }
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // The SQL text is dropped once the table is filled.
                lcSqlstr = null;
                return loDatatable;

            }
            catch (System.Exception e)
            {
                string lcCodehelp = string.Empty;
                // Help text is taken only when the stack trace mentions clsInnovationobject.cs at
                // an index above 0. The +6 skips the six characters of "* DATE"; if that marker is
                // absent, IndexOf gives -1 and the substring starts at index 5.
                if (Regex.IsMatch(e.StackTrace, "clsInnovationobject.cs"))
                {
                    if (Regex.Match(e.StackTrace, "clsInnovationobject.cs").Index > 0)
                    {
                        lcCodehelp = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf("* DATE", 0) + 6));
                    }
                }
                // The message combines the exception text, this method's name and any extracted
                // help text.
                loLdcommon.gcErrormessage = "An error occurred, please check error code for more details. \n\r" + e.Message + Environment.NewLine + "Error in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Module " + lcCodehelp;
                // The log receives the method name, stack trace, composed message, firm number,
                // the literal "Online" and the SQL built so far, which is empty if the failure
                // came before query building.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "Online", lcSqlstr);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones, so each call ends with
                // moDataadapter and gcConn disposed and set to null on the caller's object.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        #endregion gstexport

    }
}
