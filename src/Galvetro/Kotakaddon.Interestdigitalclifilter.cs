/*
 * Turns an XML file of attachment entries into a table of per-line PDF attachment records for the
 * EMAIL provider. The method first checks that the shared connection is open, that a 64-bit OS is
 * running a 64-bit process, and that the XML file exists and holds rows. On any failed check it
 * sets loLdcommon.gcErrormessage and returns null. Otherwise it runs a no-row query to get a typed
 * column layout, then copies one row per distinct attachment line number into it, each with a
 * dated PDF path and a status that says whether that PDF exists. Errors are logged through
 * loLdcommon, and the shared adapter and connection are disposed and nulled on every exit.
 */
using System;
using System.IO;
using System.Data;
using Ldcommon;
using Business;
using LdAddon;
using Oracle.ManagedDataAccess.Client;
using globalreports;
using System.Reflection;

namespace Galvetro
{
    public partial class Kotakaddon : BllDisposable
    {
        /// <summary>
        /// Returns null on every failure path, with the reason in loLdcommon.gcErrormessage. The
        /// caller must hand in an already open loLdcommon.gcConn. Because the finally block
        /// disposes that connection, a second call on the same loLdcommon needs a new connection
        /// first.
        /// </summary>
        public DataTable Interestdigitalclifilter(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath, int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter, string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno, string tcContractselfilter, int tnIgnoresubbroker, string tcSpanIntxmlfile)
        {
            // Starts as null so the catch block can pass it to the error log even when the failure
            // comes before the query text is set.
            string lcQuery = null;
            DataTable ldtbIntDigiAttachments;
            DataTable ldtbAllIntDigiAttachments;
            DataTable ldtb;
            try
            {
                #region Check for all conditions before procceding


                // No Close is needed here because the connection is not open. The finally block
                // still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = globalreports.ldcommongb.gcConOpenErr;
                    return null;
                }


                // On a 32-bit OS this check is skipped, so only a 32-bit process on a 64-bit OS is
                // rejected.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = globalreports.ldcommongb.gc64Bit;

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }
                }

                if (File.Exists(tcSpanIntxmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "File " + tcSpanIntxmlfile + " not found ";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // The rows of this file supply the attachmentlineno, loginid, subctgr, INSTCAT,
                // CONTRACTCATG, BRANCHCODE and SUBBROKER values read in the loop below.
                ldtbIntDigiAttachments = new DataTable();
                ldtbIntDigiAttachments.ReadXml(tcSpanIntxmlfile);

                // An empty file counts as a failure rather than an empty result, so the caller
                // gets null instead of an empty table.
                if (ldtbIntDigiAttachments.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No  Files  Generated.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldtbIntDigiAttachments.Dispose();
                    ldtbIntDigiAttachments = null;
                    return null;
                }
                #endregion

                #region Start Processing
                ldtbAllIntDigiAttachments = new DataTable();

                // Under WHERE 1=2 this select only defines column names and Oracle types. Fill
                // creates these columns in the empty table, and the rows added below are shaped by
                // them.
                lcQuery = @"
                           SELECT
                            CAST(NULL  AS NVARCHAR2(4)) AS FIRMNUMBER ,
                            CAST(NULL AS NUMBER(9)) AS FINANCIALYEAR,
                            CAST(NULL AS VARCHAR2(60)) AS ATTACHMENTLINENO,
                            CAST(NULL  AS DATE) AS TRANSDATE,
                            CAST(NVL(MAX(BR.BOUNCERATEFLAG),'') AS VARCHAR2(32)) AS BOUNCERATEFLAG  ,
                            CAST(NVL(MAX(BR.ADDITIONALREASON),'') AS VARCHAR2(1000)) AS ADDITIONALREASON,
                            CAST(NVL(MAX(BR.BOUNCEREASONCOMMENT),'') AS VARCHAR2(1000)) AS BOUNCEREASONCOMMENT,
                            CAST(NULL AS NUMBER(30,2)) AS MARGINPOSITION,
                            CAST(NVL(MAX(BR.REMARKS),'') AS VARCHAR2(255)) AS REMARKS,
                            CAST(NVL(MAX(A.ATTACHFILEPATH),'') AS VARCHAR2(150)) AS ATTACHFILEPATH,
                            CHR(10) AS XMLDOCUMENTDETAIL,
                            CHR(10) AS XMLDOCUMENTHEADER,
                            CAST(NULL  AS NVARCHAR2(8))  AS TRADEFILEDATE,
                            CAST(NULL AS DATE) AS DATACREATEDON,
                            CAST(NULL AS VARCHAR2(300)) AS USERFILENAME,
                            CAST(NULL AS NUMBER(1)) AS ATTACH_TYPE,
                            CAST(NULL AS DATE) AS ATTACHMENTDATE,
                            CAST(NULL AS NUMBER(10)) AS CONTRACTNO,
                            CAST(NULL AS NVARCHAR2(10)) AS NPROCESSSTATUS,
                            CAST(NULL AS VARCHAR2(40)) AS CLIENTID      ,
                            CAST(NULL AS NVARCHAR2(30)) AS FAMILYCODE,
                            CAST(NULL AS DATE )  AS SETTLEMENTDATE ,
                            CAST(NULL AS DATE )  AS BILLDATE       ,
                            CAST(NULL AS VARCHAR2(30)) AS DIGITALPROVIDER,
                            CAST(NULL AS VARCHAR2(40)) AS LOGINID ,
                            CAST(NULL AS NVARCHAR2(2))  AS EXCHANGE  ,
                            CAST(NULL AS NVARCHAR2(2))  AS SEGMENT ,
                            CAST(NULL as NVARCHAR2(2))  AS SUBCTGR ,
                            CAST(NULL as NVARCHAR2(5)) AS INSTCAT  ,
                            CAST(NULL as NUMBER(1))  AS CONTRACTCATG ,
                            CAST(NULL as VARCHAR2(40)) AS BRANCHCODE ,
                            CAST(NULL as VARCHAR2(30)) AS SUBBROKER
 
                           FROM CONTRACT_MEMO A
                                LEFT OUTER JOIN  CONTRACT_BOUNCE BR ON A.FIRMNUMBER     = BR.FIRMNUMBER 
		                                                               AND A.FINANCIALYEAR    = BR.FINANCIALYEAR 
		                                                               AND A.ATTACHMENTLINENO = BR.ATTACHMENTLINENO 
		                                                               AND RTRIM(LTRIM(BR.BOUNCERATEFLAG)) = 'B' 
		                                                               AND TRUNC(BR.EFFECTIVEFROM) <= TO_DATE(:pdDate,'dd/MM/yyyy') 
                                                                       AND TRUNC(BR.EFFECTIVETO)   >= TO_DATE(:pdDate,'dd/MM/yyyy') 
                           WHERE 1=2";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                // The date is passed as text in the invariant dd/MM/yyyy form that TO_DATE parses,
                // so the process culture cannot change how it is bound.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pdDate", tdTransactiondate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                int j = loLdcommon.moDataadapter.Fill(ldtbAllIntDigiAttachments);
                // The aggregates return one row of nulls even under WHERE 1=2; only the columns are wanted.
                ldtbAllIntDigiAttachments.Rows.Clear();
                // Keying on ATTACHMENTLINENO lets Find spot a repeated line number. With this key,
                // only the first XML row for each line number is kept.
                ldtbAllIntDigiAttachments.PrimaryKey = new DataColumn[] { ldtbAllIntDigiAttachments.Columns["ATTACHMENTLINENO"] };

                // Walks the XML rows in file order. For example, rows with line numbers 7, 9, 7
                // produce two output rows, and the second 7 is skipped by the Find test.
                for (int lnRowno = 0; lnRowno <= ldtbIntDigiAttachments.Rows.Count - 1; lnRowno++)
                {
                    if (ldtbAllIntDigiAttachments.Rows.Find(new object[] { ldtbIntDigiAttachments.Rows[lnRowno]["attachmentlineno"] }) == null)
                    {

                        string lcfilename = string.Empty;
                        // In a custom date format "/" is the current culture's date separator. For
                        // example, tcFilepath "C:\out", 5 March 2024 and line " 123 " under a "/"
                        // culture give "C:\out/05/03/2024/123.pdf", so day, month and year become
                        // separate folder levels.
                        lcfilename = tcFilepath + "/" + tdTransactiondate.ToString("dd/MM/yyyy") + "/" + Convert.ToString(ldtbIntDigiAttachments.Rows[lnRowno]["attachmentlineno"]).Trim() + ".pdf";

                        DataRow newRow = ldtbAllIntDigiAttachments.NewRow();
                        // Firm and financial year come from loLdcommon rather than from the XML,
                        // so every row carries the session's values.
                        newRow["FIRMNUMBER"] = loLdcommon.gcFirmnumber;
                        newRow["FINANCIALYEAR"] = loLdcommon.gcFinancialyear;
                        newRow["ATTACHMENTLINENO"] = ldtbIntDigiAttachments.Rows[lnRowno]["attachmentlineno"];
                        // CLIENTID and LOGINID are both filled from the XML login id.
                        newRow["CLIENTID"] = ldtbIntDigiAttachments.Rows[lnRowno]["loginid"];
                        newRow["DIGITALPROVIDER"] = "EMAIL";
                        newRow["TRANSDATE"] = tdTransactiondate;
                        newRow["FAMILYCODE"] = "";
                        // Settlement date, family code, exchange and segment are left empty, and
                        // the contract number is 0, because these rows do not come from a
                        // contract.
                        newRow["SETTLEMENTDATE"] = DBNull.Value;
                        newRow["CONTRACTNO"] = 0;
                        newRow["ATTACHFILEPATH"] = lcfilename;
                        newRow["EXCHANGE"] = "";
                        newRow["SEGMENT"] = "";
                        newRow["SUBCTGR"] = ldtbIntDigiAttachments.Rows[lnRowno]["subctgr"];
                        newRow["INSTCAT"] = ldtbIntDigiAttachments.Rows[lnRowno]["INSTCAT"];
                        newRow["CONTRACTCATG"] = ldtbIntDigiAttachments.Rows[lnRowno]["CONTRACTCATG"];
                        newRow["ATTACH_TYPE"] = 0;
                        newRow["BRANCHCODE"] = ldtbIntDigiAttachments.Rows[lnRowno]["BRANCHCODE"];
                        newRow["SUBBROKER"] = ldtbIntDigiAttachments.Rows[lnRowno]["SUBBROKER"];
                        newRow["LOGINID"] = ldtbIntDigiAttachments.Rows[lnRowno]["LOGINID"];

                        // Status "1" marks a line whose PDF is already at the built path. Status
                        // "2" marks a line whose PDF is not there.
                        if (File.Exists(lcfilename))
                        {
                            newRow["NPROCESSSTATUS"] = "1";
                        }
                        else
                        {
                            newRow["NPROCESSSTATUS"] = "2";
                        }
                        ldtbAllIntDigiAttachments.Rows.Add(newRow);
                    }
                }
                // The source table is no longer needed once its rows are copied into
                // ldtbAllIntDigiAttachments.
                ldtbIntDigiAttachments.Clear();
                ldtbIntDigiAttachments = null;

                // Closes the connection before the result is copied. The finally block then
                // disposes it whatever path was taken.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Copies the rows out through the default view, so the caller receives a new table
                // instead of the working one.
                ldtb = ldtbAllIntDigiAttachments.DefaultView.ToTable();
                return ldtb;
                #endregion

            }
            catch (Exception ex)
            {
                // Stays empty unless both stack-trace pattern tests pass. In that case it holds
                // the stack-trace text after the matched position.
                string culine = string.Empty;

                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "^ at"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "^ at").Index > 0)
                    {
                        culine = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("^ at", 0) + 6));
                    }
                }

                // Combines the exception message, this method's name and culine into the message
                // the caller reads after getting null.
                loLdcommon.gcErrormessage = "Exception Message  : \t" + ex.Message + Environment.NewLine + "Function   Name :   " + System.Reflection.MethodBase.GetCurrentMethod().Name + "     CULINE : " + culine;
                // Logs under the "gendaily" label together with the stack trace and the query
                // text. If the failure came before the query was built, the query text is null.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "gendaily", lcQuery);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones in the checks. The shared
                // adapter and connection are therefore always gone once the method ends.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
