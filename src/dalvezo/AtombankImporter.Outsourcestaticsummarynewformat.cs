/*
 * Runs one Oracle query that returns maintenance codes with their relationship id, rebate model,
 * firm code, name and ARN number for a branch list and a date window, as a table named CRMDATA.
 * The method first checks process bitness and that the shared connection is already open. It then
 * builds the bind-placeholder lists and an optional OR filter from the state in loLdcommon, and
 * joins four UNION ALL query parts. After binding named parameters it fills the table. Every exit,
 * including the early null returns, goes through the finally block, which disposes and nulls
 * loLdcommon.gcConn and moDataadapter, so the caller must supply a fresh open connection for each
 * call.
 */
using System;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data.OleDb;
using Microsoft.VisualBasic;
namespace dalvezo;

	public partial class AtombankImporter : Business.BllDisposable
	{
		public DataTable Outsourcestaticsummarynewformat(DateTime tdTransactiondate, DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, LdAddon.ldclasslibrary loLdAddon)
		{

			// Declared outside the try so the catch block can log whatever SQL text was built
			// before the failure.
			string strsql = string.Empty;
			try
			{
				// A 32-bit process on a 64-bit OS gets message 205 and a null result.
				if(Environment.Is64BitOperatingSystem)
				{
					if(!Environment.Is64BitProcess)
					{
						loLdcommon.gcErrormessage = loLdcommon.godevelopermessage.GetDevMessage(205);
						if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
						return null;
					}
				}
				// The method never opens the connection itself; the caller must have opened it, or
				// the method returns null with message 1.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = loLdcommon.godevelopermessage.GetDevMessage(1);
					return null;
				}

				// These defaults are the literal 'zzzz' plus :branchcode, and tcbranchcodes1 stays
				// empty. They remain in effect unless the Z-branch, gnSubho == 1 path below
				// replaces them.
				string tcbranchcodes = "'zzzz',:branchcode";

				string tcbranchcodes1 = string.Empty;

				string tcbranchcodes2 = "'zzzz',:branchcode";

				// Extra parameters collected here are added after the fixed ones; their names must
				// match the placeholders spliced into the SQL.
				List<OracleParameter> loCodeparams = new List<OracleParameter>();

				// An empty gcBranchid makes Substring(0, 1) throw, which the catch turns into a
				// null result.
				if (loLdcommon.gcBranchid.Substring(0, 1) == "Z")
				{
					if (loLdcommon.gcBranchid != "ZZZZZZZZZzz")
					{
						if (loLdcommon.gnSubho == 1)
						{
							int i = 0;
							tcbranchcodes = "'zzzz'";
							tcbranchcodes2 = "'zzzz'";
							// Example: gaSubbranchho {"A","B"," "} adds :sbho0, sees "B" is not
							// blank, adds :sbho1, then sees a blank next entry and stops, giving
							// 'zzzz',:sbho0,:sbho1. Element 0 is always added, and an empty array
							// leaves just 'zzzz'. Both lists reuse the same bind names.
							for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
							{
								string lcHoName = "sbho" + i;
								tcbranchcodes = tcbranchcodes + ",:" + lcHoName;
								tcbranchcodes2 = tcbranchcodes2 + ",:" + lcHoName;
								loCodeparams.Add(new OracleParameter(lcHoName, OracleDbType.Varchar2) { Value = loLdcommon.gaSubbranchho[i] });
								if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
								{
									if (loLdcommon.gaSubbranchho[i + 1].Trim() == string.Empty)
									{
										break;
									}
								}
							}
							// Builds " AND (1=0 OR col=:sbc0 OR ...)"; the 1=0 lets every term
							// start with OR. Only the first set flag in the chain below chooses
							// the column, and the relationship flag alone falls to the final else.
							if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
							{
								i = 0;
								tcbranchcodes1 += " AND (1=0";
								for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
								{
									string lcCodeName = "sbc" + i;
									loCodeparams.Add(new OracleParameter(lcCodeName, OracleDbType.Varchar2) { Value = loLdcommon.gaSubbranchcode[i] });
									if (loLdcommon.gnFamilyfilter == 1)
									{
										// Example: PRO_MAINT_CODE 1000000123 gives 123 to compare
										// with the bound code; 19998 switches to MAINT_CODE, and a
										// null result becomes 9999.
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "NVL(CASE WHEN ADMH.PRO_MAINT_CODE = 19998 THEN ADMH.MAINT_CODE ELSE ADMH.PRO_MAINT_CODE END -1000000000,9999)" + "=:" + lcCodeName;
									}
									else if (loLdcommon.gnSubFamilyfilter == 1)
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "NVL(SBRH.MAINT_CODE, ADMH.MAINT_CODE)" + "=:" + lcCodeName;
									}
									else if (loLdcommon.gnDealerfilter == 1)
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "ADMH.MAINT_CODE" + "=:" + lcCodeName;
									}
									else if (loLdcommon.gnCurDealerfilter == 1)
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "ADMH.MAINT_CODE" + "=:" + lcCodeName;
									}
									else if (loLdcommon.gnCrossdealerfilter == 1)
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "ADMH.MAINT_CODE" + "=:" + lcCodeName + " and ADMH.MAINT_CODE <> :" + lcCodeName;
									}
									else if (loLdcommon.gnTeamleaderfilter == 1)
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "ADMH.TEAM_LEADER" + "=:" + lcCodeName;
									}
									else if (loLdcommon.gnIntroducerfilter == 1)
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "ADMH.INTRODUCER" + "=:" + lcCodeName;
									}
									else
									{
										tcbranchcodes1 = tcbranchcodes1 + " OR " + "ADMSH.MAINT_CODE" + "=:" + lcCodeName;
									}
									// Same blank-entry stop rule as the sub-branch loop above.
									if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
									{
										if (loLdcommon.gaSubbranchcode[i + 1].Trim() == string.Empty)
										{
											break;
										}
									}
								}
								tcbranchcodes1 += ")";
							}
						}
						else
						{
							tcbranchcodes = "'zzzz',:branchcode";
							tcbranchcodes2 = "'zzzz',:branchcode";
						}
					}
				}
				DataTable loTable = new DataTable();

// The derived ADMH set is two otherwise identical halves split on SUPER_MODE_SETUP_YN ('Y' versus
// 'N' or null), each keeping codes above 1000000000 that are undeleted or deleted on or after
// tdTransactiondate. Inside the WHERE, tcbranchcodes1 narrows only the ADMSH match, not the
// introducer alternative. The PACT BETWEEN is empty unless tdTransactiondate is not after
// tdTranlessdate, and BROKER is never selected outward. Dates are written as MM/dd/yyyy and read
// back with the matching TO_DATE mask.
strsql += " SELECT ADMH.MAINT_CODE,MCCD.RELATIONSHIP_ID,ADMH.REBATE_MODEL,FIRM_MAINT_CODE FIRM_MAINT_CODE,ADMH.NAME,ADMH.ARN_NUM FROM  (SELECT DISTINCT ADMH.MAINT_CODE,ADMH.REBATE_MODEL,ADMH.NAME,ADMH.ARN_NUM,FIRM_MAINT_CODE,ADMH.SUPER_MAINT_CODE,ADMH.TEAM_LEADER,ADMH.INTRODUCER,ADR.BROKER,ADMH.FIRM_NUMBER FROM ADMH INNER JOIN ADMSH ON ADMH.FIRM_NUMBER=ADMSH.FIRM_NUMBER AND (ADMH.SDB_ACCESS = 0 OR (ADMH.SDB_ACCESS = 1 AND ADMH.SDB_MAINT_CODE = :branchcode))" +
" LEFT OUTER JOIN (SELECT TO_NUMBER(MAINT_CODE)-:pluscode AS BROKER  FROM PACT WHERE FIRM_NUMBER =:firmnumber "+
" AND FT_DT BETWEEN TO_DATE('"+tdTransactiondate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY')  AND TO_DATE('"+tdTranlessdate.ToString("MM/dd/yyyy")+"','MM/DD/YYYY')  AND PACT.ACT_CODE=1002) "+
" ADR ON ADMH.MAINT_CODE = ADR.BROKER WHERE ((ADMSH.MAINT_CODE IN (" + tcbranchcodes + ")" + tcbranchcodes1 + ") OR ADMH.INTRODUCER IN (" + tcbranchcodes2 + ")) "+
" AND ADMH.FIRM_NUMBER =:firmnumber AND ADMH.MAINT_CODE > 1000000000  AND (DEL_YN = 'N' OR (DEL_YN = 'Y' AND DEL_EFF_DT >= TO_DATE('"+tdTransactiondate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY')))"+

" AND (SUPER_MODE_SETUP_YN = 'Y')"+
" UNION ALL"+
" SELECT DISTINCT ADMH.MAINT_CODE,ADMH.REBATE_MODEL,ADMH.NAME,ADMH.ARN_NUM,FIRM_MAINT_CODE,ADMH.SUPER_MAINT_CODE,ADMH.TEAM_LEADER,ADMH.INTRODUCER,"+
" ADR.BROKER,ADMH.FIRM_NUMBER FROM ADMH INNER JOIN ADMSH ON ADMH.FIRM_NUMBER=ADMSH.FIRM_NUMBER AND (ADMH.SDB_ACCESS = 0 OR (ADMH.SDB_ACCESS = 1 AND ADMH.SDB_MAINT_CODE = :branchcode))"+
" LEFT OUTER JOIN (SELECT TO_NUMBER(MAINT_CODE)-:pluscode AS BROKER  FROM PACT WHERE FIRM_NUMBER =:firmnumber "+
" AND FT_DT BETWEEN TO_DATE('"+tdTransactiondate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY')  AND TO_DATE('"+tdTranlessdate.ToString("MM/dd/yyyy")+"','MM/DD/YYYY')"+
"  AND PACT.ACT_CODE=1002) ADR ON ADMH.MAINT_CODE = ADR.BROKER"+
" WHERE ((ADMSH.MAINT_CODE IN (" + tcbranchcodes + ")" + tcbranchcodes1 + ") OR ADMH.INTRODUCER IN (" + tcbranchcodes2 + ")) "+
" AND ADMH.FIRM_NUMBER =:firmnumber AND ADMH.MAINT_CODE > 1000000000  AND (DEL_YN = 'N' OR (DEL_YN = 'Y' AND DEL_EFF_DT >= TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY')))"+
" AND (SUPER_MODE_SETUP_YN = 'N' OR ADMH.SUPER_MODE_SETUP_YN IS NULL)) ADMH"+

" INNER JOIN MCCD ON MCCD.FIRM_NUMBER =ADMH.FIRM_NUMBER AND MCCD.MAINT_CODE = ADMH.FIRM_MAINT_CODE AND MCCD.STATUS_YN ='Y' AND MCCD.EFF_DT_TO >="+
" TO_DATE('"+tdTranlessdate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY') AND MCCD.EFF_DT_FROM <= TO_DATE('"+tdTransactiondate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY') WHERE MCCD.RELATIONSHIP_ID =1000000002";


// The four ORs keep any relationship period overlapping the window, by testing either window end
// inside the period or either period end inside the window. UNION ALL takes column names from the
// first part, so the ARN alias still appears as ARN_NUM.
strsql = strsql + " UNION ALL SELECT FIRM_MAINT_CODE MAINT_CODE,RELATIONSHIP_ID,REBATE_MODEL,FIRM_MAINT_CODE FIRM_MAINT_CODE,GRP_NAME NAME,FIRM_ARN_NUM ARN FROM FITCRH WHERE IR_FIRM_NUM= :firmnumber AND IR_MAINT_CODE IN (" + tcbranchcodes2 + ") AND IR_SUPER = 'N'"+
" AND (DEL_YN = 'N' OR (DEL_YN = 'Y' AND DEL_EFF_DT >= TO_DATE('"+tdTransactiondate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY')))"+

" AND ((TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') BETWEEN rel_eff_dt_from AND rel_eff_dt_to) OR(TO_DATE('" + tdTranlessdate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') BETWEEN rel_eff_dt_from AND rel_eff_dt_to) OR" +
" (rel_eff_dt_from BETWEEN TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') AND TO_DATE('" + tdTranlessdate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY')"+
" OR rel_eff_dt_to BETWEEN TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') AND TO_DATE('" + tdTranlessdate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY')))"+

" UNION ALL SELECT FIRM_MAINT_CODE MAINT_CODE,RELATIONSHIP_ID,REBATE_MODEL,FIRM_MAINT_CODE FIRM_MAINT_CODE,GRP_NAME NAME,FIRM_ARN_NUM ARN FROM FITCRH_SUPER"+
" WHERE(FIRM_MAINT_CODE IN (SELECT ADMH.MAINT_CODE FROM ADMH INNER JOIN ADMSH ON ADMH.FIRM_NUMBER=ADMSH.FIRM_NUMBER WHERE ADMH.FIRM_NUMBER = :firmnumber AND (DEL_YN = 'N' OR (DEL_YN = 'Y' AND DEL_EFF_DT >= TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY'))) AND ADMSH.MAINT_CODE IN (" + tcbranchcodes + ")" + tcbranchcodes1 +
" and ADMH.SUPER_MODE_SETUP_YN = 'Y'))  AND IR_FIRM_NUM = :firmnumber   AND IS_OVERCOME_FRM_YN = 'N'"+

" AND (DEL_YN = 'N' OR (DEL_YN = 'Y' AND DEL_EFF_DT >= TO_DATE('"+tdTransactiondate.ToString("MM/dd/yyyy") +"','MM/DD/YYYY')))"+

" AND ((TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') BETWEEN rel_eff_dt_from AND rel_eff_dt_to) OR(TO_DATE('" + tdTranlessdate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') BETWEEN rel_eff_dt_from AND rel_eff_dt_to) OR"+
" (rel_eff_dt_from BETWEEN TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') AND TO_DATE('" + tdTranlessdate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY')"+
" OR rel_eff_dt_to BETWEEN TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY') AND TO_DATE('" + tdTranlessdate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY')))";


                   // Adds each ADMH code under the branch list that has no FITCRH_SUPER row for
                   // the firm, with constant relationship 4 and its own code as the firm code.
                   strsql = strsql + " UNION ALL SELECT ADMH.MAINT_CODE,4 RELATIONSHIP_ID,ADMH.REBATE_MODEL,ADMH.MAINT_CODE FIRM_MAINT_CODE,ADMH.NAME,ADMH.ARN_NUM ARN FROM ADMH INNER JOIN ADMSH ON ADMH.FIRM_NUMBER = ADMSH.FIRM_NUMBER AND(ADMH.SDB_ACCESS = 0 OR(ADMH.SDB_ACCESS = 1 AND ADMH.SDB_MAINT_CODE = :branchcode)) WHERE ADMSH.MAINT_CODE IN (" + tcbranchcodes + ")" + tcbranchcodes1 +

" AND ADMH.FIRM_NUMBER = :firmnumber   AND(DEL_YN = 'N' OR(DEL_YN = 'Y' AND DEL_EFF_DT >= TO_DATE('" + tdTransactiondate.ToString("MM/dd/yyyy") + "','MM/DD/YYYY')))  AND (SUPER_MODE_SETUP_YN = 'Y' OR ADMH.SUPER_MODE_SETUP_YN IS NULL) AND" +
   " ADMH.MAINT_CODE NOT IN ( SELECT FIRM_MAINT_CODE FROM FITCRH_SUPER WHERE IR_FIRM_NUM=:firmnumber)";

                // BindByName is required because names such as :firmnumber and :sbho0 appear
                // several times and the parameters are added out of SQL order.
                OracleCommand loCommand = new OracleCommand(strsql, loLdcommon.gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                loCommand.Parameters.Add("branchcode", OracleDbType.Varchar2).Value = loLdcommon.gcBranchcode;
                // The parameter's type is inferred from the value of gcPluspostclosegrCOde.
                loCommand.Parameters.Add(new OracleParameter("pluscode", loLdcommon.gcPluspostclosegrCOde));
                foreach (OracleParameter loCodeparam in loCodeparams)
                {
                    loCommand.Parameters.Add(loCodeparam);
                }
                // The adapter is kept on the shared object and is disposed in finally.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
				loLdcommon.moDataadapter.Fill(loTable);
				loTable.TableName = "CRMDATA";
				// gcErrormessage is written on success too, with the row count.
				loLdcommon.gcErrormessage = "Count: " + loTable.Rows.Count;
				
				if (loLdcommon.gcConn.State == ConnectionState.Open){loLdcommon.gcConn.Close();};
				strsql = null;
				// Returns a copy made through the default view, which has no sort or filter set
				// here.
				return loTable.DefaultView.ToTable();  
			}
			catch (Exception ex)
			{
				int iLineNo = 0;
				// The line number is parsed only when the stack trace has ":line N" text past
				// position 0; otherwise it stays 0.
				if (Regex.IsMatch(ex.StackTrace, "line."))
				{
					if (Regex.Match(ex.StackTrace, "line.").Index > 0)
					{
						int.TryParse(Regex.Match(ex.StackTrace, @":line (\d+)").Groups[1].Value, out iLineNo);
					}
				}
				loLdcommon.gcErrormessage = "Error-->" + ex.Message + System.Environment.NewLine + "Method Name-->" + System.Reflection.MethodBase.GetCurrentMethod().Name + " & Line No.-->" + iLineNo.ToString();
				// The SQL text is logged so a failing statement can be reproduced.
				loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, strsql);
				if (loLdcommon.gcConn.State == ConnectionState.Open){loLdcommon.gcConn.Close();};
				return null;
			}
			finally 
			{
				// This runs after every return, so the connection object is disposed and nulled
				// even on the early bitness and closed-connection exits.
				if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
				if (loLdcommon.gcConn != null) loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
			}
		}
	}
