/*
 * Reads transaction rows dated on or after a given day for one firm from three staging tables,
 * merges them with UNION ALL and returns them sorted by category and type. The method works on the
 * shared loLdcommon object: it reads the firm, branch id, sub-branch arrays and filter flags from
 * it, uses and then disposes its connection, and reports status or errors through gcErrormessage.
 * Branch restrictions are built as SQL text with named bind placeholders plus a matching parameter
 * list, and the same text is appended to each of the three selects. A null return means a failed
 * check or an exception, with the reason left in gcErrormessage.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using Business;
using System.Reflection;
using System.Text.RegularExpressions;


namespace dalvezo
{
    public partial class AtombankImporter : BllDisposable    
    {
        #region Commodity_Outsourcestaticsummary_newformat

        /// <summary>
        /// The caller must hand over an open gcConn on loLdcommon; whatever the outcome, the
        /// finally block disposes it and sets it to null, so it cannot be reused after this call.
        /// </summary>
        public DataTable Commodity_Outsourcestaticsummary_newformat(DateTime tdTransactiondate, DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, LdAddon.ldclasslibrary loLdAddon)
        {
            // Declared outside the try so the catch can log whatever query text was built before
            // the failure.
            string lcSquery=string.Empty;

            try
            {
                // A 64-bit OS running a 32-bit process is refused up front: an error message is
                // set, the connection is closed and null is returned before any query is built.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "d4d8a7058cee8fc59f6f19f3a5cb3802";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)  //close connection
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // A closed connection is not reopened here; the method returns null, and the
                // finally block still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "b343b94edb11c919bb2bf90f8722e1d0";
                    return null;
                }

                string lcborconditions=string.Empty;
                string lcSubbranches=string.Empty;
                // Collects every bind value that the branch clauses add, so placeholders and
                // values stay in step; firm and date are appended afterwards.
                List<OracleParameter> loParameters = new List<OracleParameter>();

                // Branch filtering applies only to ids starting with "B" other than BRA00000; any
                // other id leaves both clause strings empty, so all rows of the firm are returned.
                // An empty gcBranchid makes Substring throw, which ends in the catch and a null
                // return.
                if(loLdcommon.gcBranchid.Substring(0,1)=="B")
                {
                    if(loLdcommon.gcBranchid!="BRA00000")
                    {
                        // With gnSubho set, the query widens to the listed sub-branches; otherwise
                        // it is limited to the single branch in gcBranchcode.
                        if(loLdcommon.gnSubho==1)
                        {
                            int rcnt=0;

                            lcSubbranches="  and branchcode in (";

                            // Each entry gets its own numbered placeholder, so for entries "A" and
                            // "B" the text becomes "and branchcode in (:subbranchho0) union select
                            // branchcode from tblbranchmaster where ParentBranchCode in
                            // (:subbranchho1)". The loop stops before a blank next entry, so the
                            // array may carry empty strings at its end.
                            for(rcnt=0;rcnt<=loLdcommon.gaSubbranchho.Length-1;rcnt++)
                            {
                                lcSubbranches=lcSubbranches +":subbranchho"+ rcnt +")";
                                loParameters.Add(new OracleParameter("subbranchho" + rcnt, loLdcommon.gaSubbranchho[rcnt]));

                                if(rcnt+1<=loLdcommon.gaSubbranchho.Length-1)
                                {
                                    if(loLdcommon.gaSubbranchho[rcnt+1].Trim()!=string.Empty)
                                    {
                                        lcSubbranches = lcSubbranches + " union select  branchcode from tblbranchmaster where ParentBranchCode in (";
                                    }
                                    else
                                    {
                                        lcSubbranches = lcSubbranches + "";
                                        break;
                                    }
                                }
                            }

                            // The bcode restriction is added only when at least one filter flag is
                            // set; inside the loop the flags are tested in a fixed order, so when
                            // several are set the first match wins, and gnRelationshipfilter,
                            // having no case of its own, reaches the final else.
                            if(loLdcommon.gnFamilyfilter==1 || loLdcommon.gnSubFamilyfilter==1 || loLdcommon.gnDealerfilter==1 || loLdcommon.gnTeamleaderfilter==1 || loLdcommon.gnIntroducerfilter==1 || loLdcommon.gnRelationshipfilter==1 || loLdcommon.gnCurDealerfilter==1 || loLdcommon.gnCrossdealerfilter==1)
                            {
                                rcnt = 0;
                                lcborconditions = lcborconditions + "   and bcode in (";

                                for(rcnt=0;rcnt<=loLdcommon.gaSubbranchcode.Length-1;rcnt++)
                                {
                                    // One placeholder name can appear several times in a clause;
                                    // with name binding a single parameter serves every
                                    // occurrence.
                                    string lcBind = ":subbranchcode" + rcnt;
                                    loParameters.Add(new OracleParameter("subbranchcode" + rcnt, loLdcommon.gaSubbranchcode[rcnt]));

                                    if(loLdcommon.gnFamilyfilter==1)
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where (ParentBranchCode = " + lcBind + ")"+ ")";
                                    }
                                    else if(loLdcommon.gnSubFamilyfilter==1)
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where (reportingheadbranchcode= " + lcBind +" and branchtype in ('SBA','SBR'))" + ")";
                                    }
                                    else if(loLdcommon.gnDealerfilter==1)
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where (ParentBranchCode = " + lcBind + " or reportingheadbranchcode="+lcBind+")" + ")";
                                    }
                                    else  if(loLdcommon.gnCurDealerfilter==1)
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where (ParentBranchCode = " + lcBind + " or reportingheadbranchcode="+lcBind+" or  branchcode="+lcBind+")" + ")";
                                    }
                                    else if(loLdcommon.gnCrossdealerfilter==1)
                                    {
                                                // Besides the child branches, the code itself is
                                                // added through a select from dual, so it is
                                                // included even without a row of its own in
                                                // tblbranchmaster.
                                                lcborconditions=lcborconditions + "(select branchcode from tblbranchmaster where (ParentBranchCode = " + lcBind + " or reportingheadbranchcode="+lcBind+") union select "+lcBind+" as branchcode from dual"+")";                          
                                    }	
                                    else if(loLdcommon.gnTeamleaderfilter==1)
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where (ParentBranchCode = " + lcBind + " or branchcode="+lcBind+")" + ")";
                                    }
                                    else if(loLdcommon.gnIntroducerfilter==1)
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where (ParentBranchCode =" + lcBind + ")" + ")";
                                    }
                                    else
                                    {
                                        lcborconditions=lcborconditions +"(select branchcode from tblbranchmaster where  (ParentBranchCode = "+ lcBind + ") or (reportingheadbranchcode=" + lcBind + " and branchtype = 'FBR') or (branchcode="+lcBind + "))";
                                    }

                                    // Sub-selects are joined with union all, so for codes "X" and
                                    // "Y" under the family filter the result reads "and bcode in
                                    // ((select … :subbranchcode0 …) union all (select …
                                    // :subbranchcode1 …))". A blank next entry ends the loop
                                    // early.
                                    if(rcnt+1<=loLdcommon.gaSubbranchcode.Length-1)
                                    {
                                        if(loLdcommon.gaSubbranchcode[rcnt+1].Trim()!=string.Empty)
                                        {
                                            lcborconditions = lcborconditions +" union all ";
                                        }
                                        else
                                        {
                                            lcborconditions = lcborconditions + "";
                                            break;
                                        }
                                    }
                                }
                                // Closes the "in (" opened before the loop.
                                lcborconditions = lcborconditions + ")";
                            }
                            
                        }
                        else
                        {
                            
                            // The single-branch case binds just one value.
                            lcSubbranches = "  and branchcode=:branchcode ";
                            loParameters.Add(new OracleParameter("branchcode", loLdcommon.gcBranchcode));
                        }
                    }
                }

                // Typed as Oracle DATE and stripped of its time, so TRNDATE >= :transactiondate
                // takes in the whole given day and later; 15:30 on a day becomes midnight of that
                // day.
                OracleParameter loDateparameter = new OracleParameter("transactiondate", OracleDbType.Date);
                loDateparameter.Value = tdTransactiondate.Date;
                // Firm and date are bound once even though each appears in all three selects; name
                // binding lets one parameter cover all of them.
                loParameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                loParameters.Add(loDateparameter);

                DataTable loDatatable = new DataTable();

                // First of three selects; all three list the same columns in the same order, which
                // UNION ALL requires, so a column change has to be made in all three.
                lcSquery = lcSquery + "  select slcode, scategory, stype, saccountname, scode, secode, srn, trndate,  ";
                lcSquery = lcSquery + " voucherno, dbalance, drefamt, dpayment, dreceipt,  ";
                lcSquery = lcSquery + " cbalance, drancode, dseccode, snarration, sbillnum,  ";
                lcSquery = lcSquery + " sbillref, dbpdepriod, dbpdipaise,sscrolldate, etransdate,  ";
                lcSquery = lcSquery + " bpaymenttype, scheqno, schqdate, bcashyn, smatyn, bisdelyn,  ";
                lcSquery = lcSquery + " dtpymntrcvd, dcalcpymnt, smarkettrn, scredits, sdebits,  ";
                lcSquery = lcSquery + " slprovdate, slrecepitdate, ilocalrecepit, ssettdate, ddepsysnum,  ";
                lcSquery = lcSquery + " ncurval, dncurval, ssubbroker, scentcode, ntotalcontr,  ";
                lcSquery = lcSquery + " fromportfolio, toportfolio, debtorsvalue, dbcostvalue,  ";
                lcSquery =lcSquery +  " folio,deleteentry,assettype,cur_prs ";
                lcSquery = lcSquery + "  from tempnse02      ";
                lcSquery = lcSquery + "  where firmnumber=:firmnumber  ";

                lcSquery = lcSquery + "  and (TRNDATE >= :transactiondate ) ";

                // The same branch restriction follows each select so all three sources are
                // filtered alike; the shared parameter list covers every repeat.
                lcSquery = lcSquery + lcSubbranches + lcborconditions;

                // UNION ALL keeps rows that occur in more than one table instead of removing
                // duplicates.
                lcSquery = lcSquery + "  UNION ALL ";
                lcSquery = lcSquery + " select SLCODE, scategory , stype , saccountname , scode , secode ,  ";
                lcSquery = lcSquery + "srn , trndate ,voucherno , dbalance ,drefamt , dpayment , dreceipt ,  ";
                lcSquery = lcSquery + "  cbalance , drancode , dseccode ,snarration , sbillnum , sbillref , ";  
                lcSquery = lcSquery + "dbpdepriod , dbpdipaise , sscrolldate , etransdate , bpaymenttype  ";
                lcSquery = lcSquery + ", scheqno , schqdate , bcashyn , smatyn , bisdelyn , dtpymntrcvd ";  
                lcSquery = lcSquery + ", dcalcpymnt , smarkettrn , scredits , sdebits , slprovdate , slrecepitdate ";  
                lcSquery = lcSquery + ", ilocalrecepit , ssettdate , ddepsysnum , ncurval , dncurval , ssubbroker ";
                lcSquery = lcSquery + ", scentcode , ntotalcontr , fromportfolio , toportfolio , debtorsvalue , dbcostvalue ";
                lcSquery = lcSquery + ", folio , deleteentry , assettype,cur_prs   ";
                lcSquery = lcSquery + "from tempbse01 ";
                lcSquery = lcSquery + "  where firmnumber=:firmnumber  ";  
                lcSquery = lcSquery + " and (TRNDATE >= :transactiondate) ";
                
                lcSquery = lcSquery + lcSubbranches + lcborconditions;

                lcSquery = lcSquery + "  UNION ALL ";
                lcSquery = lcSquery + " select SLCODE, scategory , stype , saccountname , scode , secode ";
                lcSquery = lcSquery + ", srn , trndate ,voucherno , dbalance ,drefamt , dpayment , dreceipt ";
                lcSquery = lcSquery + ", cbalance , drancode , dseccode ,snarration , sbillnum , sbillref "; 
                lcSquery = lcSquery + ", dbpdepriod , dbpdipaise , sscrolldate , etransdate , bpaymenttype ";
                lcSquery = lcSquery + ", scheqno , schqdate , bcashyn , smatyn , bisdelyn , dtpymntrcvd "; 
                lcSquery = lcSquery + ", dcalcpymnt , smarkettrn , scredits , sdebits , slprovdate , slrecepitdate ";
                lcSquery = lcSquery + ", ilocalrecepit , ssettdate , ddepsysnum , ncurval , dncurval , ssubbroker ";
                lcSquery = lcSquery + ", scentcode , ntotalcontr , fromportfolio , toportfolio , debtorsvalue , dbcostvalue ";
                lcSquery = lcSquery + ", folio , deleteentry , assettype,cur_prs  ";
                lcSquery = lcSquery + "from tempfo102 ";
                lcSquery = lcSquery + "  where firmnumber=:firmnumber  "; 

                lcSquery = lcSquery + " and (TRNDATE >= :transactiondate ) ";  


                lcSquery = lcSquery + lcSubbranches + lcborconditions;
                // This ordering applies to the combined result of all three selects.
                lcSquery = lcSquery + "order by  scategory,stype";
                OracleCommand loCommand = new OracleCommand(lcSquery, loLdcommon.gcConn);
                // Without BindByName, Oracle binds by position, and the parameter list order would
                // not match the repeated placeholders in the text.
                loCommand.BindByName = true;
                loCommand.Parameters.AddRange(loParameters.ToArray());
                // The adapter is stored on loLdcommon so the finally block can dispose it on every
                // path.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                loLdcommon.moDataadapter.Fill(loDatatable);
                loDatatable.TableName = "Commodity_Outsourcestaticsummary_newformat";
                // The status message carries the fetched row count.
                loLdcommon.gcErrormessage = "645bdae703de72343751109af6465894" + loDatatable.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open)  //close connection
                {
                    loLdcommon.gcConn.Close();
                }
                // Cleared only on success; on failure the catch still has the query text for the
                // log.
                lcSquery = null;
                // Returns a copy made through the default view rather than the filled table
                // itself.
                return loDatatable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // Stays 0 unless a line number can be read from the stack trace.
                int lnLineNumber = 0;
                if (Regex.IsMatch(ex.StackTrace, "4b55bc02f6733b31b238acf13ad47d8d"))
                {
                    if (Regex.Match(ex.StackTrace, "4b55bc02f6733b31b238acf13ad47d8d").Index > 0)
                    {
                        // This reads the digits that directly follow "line "; if there are none,
                        // 0 is reported.
                        int.TryParse(Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5), @"^\d+").Value, out lnLineNumber);
                    }
                }
                loLdcommon.gcErrormessage = "Error in module: " + ex.Message + System.Environment.NewLine + "at " + MethodBase.GetCurrentMethod().Name + " method at line no : " + lnLineNumber;
                // The log entry holds the method name, stack trace, message, firm, user and the
                // query text.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSquery);

                if (loLdcommon.gcConn.State == ConnectionState.Open)  //close connection
                {
                    loLdcommon.gcConn.Close();
                }
                // Every exception turns into a null return; the caller learns the cause only from
                // gcErrormessage.
                return null;
            }
            finally
            {

                // Runs after each return above, the early checks included, so adapter and
                // connection are released on every path.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // The connection is disposed even if already closed; the caller must assign a
                // fresh gcConn before the next call.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }
        #endregion

    }
}
