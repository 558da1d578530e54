/*
 * Builds an in-memory table of settlement rows from a bank XML file and adds payee details to each
 * row from an Oracle database, using the connection held by the ldclasslibrary instance. It first
 * checks that the connection is open and the process bitness, confirms the file exists, and loads
 * the company's own ATOM payee record for the given third-party account. An empty table with the
 * columns of SETTLEMENT_STOCK_XML is then filled, one row per XML row. Each row is matched to a
 * payee by customer id and beneficiary account. When third-party collection is on and no payee
 * matches, the row falls back to the company record. On success it returns the filled table; on
 * failure it returns null and sets gcErrormessage. Once the try block is entered, the shared
 * connection and adapter are disposed and set to null, so the caller needs a new connection before
 * calling again.
 */
using System;
using System.Data;
using Business;
using Ldcommon;
using System.IO;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;

namespace dalvezo
{
    
        public partial class AtombankImporter : BllDisposable
    {  
        /// <summary>
        /// A tnThirdpartycollection value of 1 does two things: the company record found for
        /// tcThirdPartyaccount becomes mandatory, and it supplies the bank fields for XML rows with
        /// no payee of their own. Any other value leaves those fields as empty strings for such
        /// rows.
        /// </summary>
        public DataTable Atombankadd(string tcAtombankXmlfile, ldclasslibrary loLdcommon, string tcFilepath, int tnThirdpartycollection , string tcThirdPartyaccount)
        {
            DataTable dt_Atombankadd = new DataTable();
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection could not be established...";
                return null;
            }
            // Only a 32-bit process on a 64-bit OS is rejected. A 32-bit process on a 32-bit OS
            // passes.
            if(Environment.Is64BitOperatingSystem == true)
            {
                if(Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Please use CPS 64 Bit Wrapper to process this excel";
                    if(loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                        return null;
                    }
                }
            }
            string lc_sqlstr = String.Empty;
    
            StreamReader sr = null;
            try
            {
               
                // Returns from here on still pass through the finally block, which disposes the
                // connection after it is closed.
                if (!File.Exists(tcAtombankXmlfile))
                {
                    loLdcommon.gcErrormessage = "Stop...Atombank Xml file path doesn't exits -" + tcAtombankXmlfile + "...";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                DataTable dt_companyaccounts = new DataTable();
                
                lc_sqlstr = "SELECT BANK, BANK_CUST_ID, APAYCOMPID,";
                lc_sqlstr += " ROUTING_CODE, BANK_CUST_NAME, ";
                lc_sqlstr += " BENE_ACCOUNT_NO, ACC_TYPE, BANK_ACCOUNT_NO";
                lc_sqlstr += " ,BANK_ROUTING_CODE, BANK_EMAIL_ID, BANK_MOBILE_NO";
                lc_sqlstr += " ,BANK_COMPANY_CODE,BANK_COMPANY_NAME,BANK_CUST_MOBILENO";
                lc_sqlstr += " ,BANK_CUST_ADD1, BANK_CUST_ADD2, BANK_CUST_ADD3";
                lc_sqlstr += " ,BANK_CUST_ADD4, BANK_CUST_PINCODE, BANK_GROUPCODE";
                lc_sqlstr += " ,BANK_MERCHAND_TYPECODE, BANK_BATCH_TYPE, BANK_COUNTRY";
                lc_sqlstr += " FROM INIT.BANK_PAYEE";
                // Both values are bound by name. The first query narrows the table to ATOM payees
                // whose customer id equals the third-party account passed in.
                lc_sqlstr += " WHERE FIRM_NUMBER = :FIRM_NUMBER";
                lc_sqlstr += " AND BANK = 'ATOM'";
                lc_sqlstr += " AND BANK_CUST_ID = :BANK_CUST_ID";
                OracleCommand lo_Command = new OracleCommand(lc_sqlstr, loLdcommon.gcConn);
                lo_Command.BindByName = true;
                lo_Command.Parameters.Add("FIRM_NUMBER", OracleDbType.Varchar2).Value = (object)Convert.ToString(loLdcommon.gcFirmnumber) ?? DBNull.Value;
                lo_Command.Parameters.Add("BANK_CUST_ID", OracleDbType.Varchar2).Value = (object)tcThirdPartyaccount ?? DBNull.Value;
                loLdcommon.moDataadapter = new OracleDataAdapter(lo_Command);
                loLdcommon.moDataadapter.Fill(dt_companyaccounts);
                if (dt_companyaccounts.Rows.Count == 0 && tnThirdpartycollection == 1)
                {
                    loLdcommon.gcErrormessage = "Correct settlement data doesnot exists..";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (dt_companyaccounts != null)
                    {
                        dt_companyaccounts.Dispose();
                        dt_companyaccounts = null;
                    }
                    if (dt_Atombankadd != null)
                    {
                        dt_Atombankadd.Dispose();
                        dt_Atombankadd = null;
                    }
                    return null;
                }
                lc_sqlstr = String.Empty;
                lc_sqlstr = "SELECT APAYCOMPID";
                lc_sqlstr += " ,SERIAL_NO";
                lc_sqlstr += " ,BANK_CUST_ID";
                lc_sqlstr += " ,BANK_ROUTING_CODE";
                lc_sqlstr += " ,BANK_CUST_NAME";
                lc_sqlstr += " ,CHEQUE_NO";
                lc_sqlstr += " ,AMOUNT";
                lc_sqlstr += " ,TRANS_DATE";
                lc_sqlstr += " ,ROUTING_CODE";
                lc_sqlstr += " ,BANK_ACCOUNT_NO";
                lc_sqlstr += " ,SETTLEMENT_TYPE";
                lc_sqlstr += " ,SETTLEMENT_TYPE1";
                lc_sqlstr += " ,LOCATION_OF_PAYMENT";
                lc_sqlstr += " ,FIRM_NUMBER";
                lc_sqlstr += " ,PAY_MODE";
                lc_sqlstr += " ,BENE_ACCOUNT_NO";
                lc_sqlstr += " ,BATCH_TYPECODE";
                lc_sqlstr += " ,BANK_TYPECODE";
                lc_sqlstr += " ,ACC_TYPE";
                lc_sqlstr += " ,BANK_GROUPCODE";
                lc_sqlstr += " ,BANK_COUNTRY";
                lc_sqlstr += " ,BANK_EMAIL_ID";
                lc_sqlstr += " ,FILLER1";
                lc_sqlstr += " FROM SETTLEMENT_STOCK_XML";
                // The condition is never true, so Fill returns no rows. It only creates the result
                // table's columns with the database types of SETTLEMENT_STOCK_XML.
                lc_sqlstr += " WHERE 1 = 2";
                loLdcommon.moDataadapter = new OracleDataAdapter(lc_sqlstr, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dt_Atombankadd);
                
                DataTable dt_Atombankxml = new DataTable();
                // ReadXml takes its columns from the file. Any column named in the loop below that
                // is missing from the XML throws, and the catch block then returns null.
                XmlReadMode xml_ReadMode = dt_Atombankxml.ReadXml(tcAtombankXmlfile);
                string lcExportPath = string.Empty;
                if (tcFilepath.Trim() == "")
                {
                    lcExportPath = Path.GetTempPath();
                }
                else
                {
                    lcExportPath = tcFilepath.Trim();
                }
                // Each XML row triggers one payee query and adds exactly one row to the result, so
                // the output has the same row count and order as the file.
                for (int i = 0; i <= dt_Atombankxml.Rows.Count - 1; i++)
                {
                    lc_sqlstr = String.Empty;
                    string lcBankInfo = string.Empty;
                    DataTable dt_BankPayee = new DataTable();
                    lc_sqlstr = "SELECT BANK, BANK_CUST_ID, APAYCOMPID,";
                    lc_sqlstr += " ROUTING_CODE, BANK_CUST_NAME, ";
                    lc_sqlstr += " BENE_ACCOUNT_NO, ACC_TYPE, BANK_ACCOUNT_NO";
                    lc_sqlstr += " ,BANK_ROUTING_CODE, BANK_EMAIL_ID, BANK_MOBILE_NO";
                    lc_sqlstr += " ,BANK_CUST_ADD1, BANK_CUST_ADD2, BANK_CUST_ADD3";
                    lc_sqlstr += " FROM INIT.BANK_PAYEE";
                    lc_sqlstr += " WHERE FIRM_NUMBER = :FIRM_NUMBER";
                    lc_sqlstr += " AND BANK = 'ATOM'";
                    lc_sqlstr += " AND BANK_CUST_ID = :BANK_CUST_ID";
                    lc_sqlstr += " AND BENE_ACCOUNT_NO = :BENE_ACCOUNT_NO";
                    OracleCommand lo_PayeeCommand = new OracleCommand(lc_sqlstr, loLdcommon.gcConn);
                    lo_PayeeCommand.BindByName = true;
                    lo_PayeeCommand.Parameters.Add("FIRM_NUMBER", OracleDbType.Varchar2).Value = (object)Convert.ToString(loLdcommon.gcFirmnumber) ?? DBNull.Value;
                    // The customer id is trimmed and upper-cased before matching, but the
                    // beneficiary account is only trimmed. Case differences in the account number
                    // therefore give no match.
                    lo_PayeeCommand.Parameters.Add("BANK_CUST_ID", OracleDbType.Varchar2).Value = Convert.ToString(dt_Atombankxml.Rows[i]["BANK_CUST_ID"]).Trim().ToUpper();
                    lo_PayeeCommand.Parameters.Add("BENE_ACCOUNT_NO", OracleDbType.Varchar2).Value = Convert.ToString(dt_Atombankxml.Rows[i]["BENE_ACCOUNT_NO"]).Trim();
                    loLdcommon.moDataadapter = new OracleDataAdapter(lo_PayeeCommand);
                    int lnRowsCount = loLdcommon.moDataadapter.Fill(dt_BankPayee);
                    string lcCustomerid = string.Empty;
                    string lcBankroutingcode = string.Empty;
                    string lcBankemailid = string.Empty;
                    string lcBankmobileno = string.Empty;
                    // When several payees match, only the first row returned is used.
                    if (dt_BankPayee.Rows.Count > 0)
                    {
                        lcCustomerid = Convert.ToString(dt_BankPayee.Rows[0]["BANK_CUST_ID"]);
                        lcBankroutingcode = Convert.ToString(dt_BankPayee.Rows[0]["BANK_ROUTING_CODE"]);
                        lcBankemailid = Convert.ToString(dt_BankPayee.Rows[0]["BANK_EMAIL_ID"]);
                        lcBankmobileno = Convert.ToString(dt_BankPayee.Rows[0]["BANK_MOBILE_NO"]);
                        lcBankInfo = Convert.ToString(dt_BankPayee.Rows[0]["BANK"]);

                    }
                    else if (tnThirdpartycollection == 1)
                    {
                        lcCustomerid = Convert.ToString(dt_companyaccounts.Rows[0]["BANK_CUST_ID"]);
                        lcBankroutingcode = Convert.ToString(dt_companyaccounts.Rows[0]["BANK_ROUTING_CODE"]);
                        lcBankemailid = Convert.ToString(dt_companyaccounts.Rows[0]["BANK_EMAIL_ID"]);
                        lcBankmobileno = Convert.ToString(dt_companyaccounts.Rows[0]["BANK_MOBILE_NO"]);
                        lcBankInfo = Convert.ToString(dt_companyaccounts.Rows[0]["BANK"]);
                    }
                   DataRow dr_Atomrow = dt_Atombankadd.NewRow();
                   // Column names do not all line up with the XML: SERIAL_NO comes from
                   // SERIAL_NUMBER, SETTLEMENT_TYPE comes from the XML's SETTLEMENT_TYPE1, and
                   // SETTLEMENT_TYPE1 holds the payee's BANK value.
                   dr_Atomrow["APAYCOMPID"] = Convert.ToString(dt_Atombankxml.Rows[i]["APAYCOMPID"]);
                   dr_Atomrow["SERIAL_NO"] = Convert.ToInt32(dt_Atombankxml.Rows[i]["SERIAL_NUMBER"]);
                   dr_Atomrow["BANK_CUST_ID"] = Convert.ToString(lcCustomerid);
                   dr_Atomrow["BANK_ROUTING_CODE"] = Convert.ToString(lcBankroutingcode);
                   dr_Atomrow["BANK_CUST_NAME"] = Convert.ToString(dt_Atombankxml.Rows[i]["BANK_CUST_NAME"]);
                   dr_Atomrow["CHEQUE_NO"] = Convert.ToString(dt_Atombankxml.Rows[i]["CHEQUE_NO"]);
                   dr_Atomrow["AMOUNT"] = Convert.ToDouble(dt_Atombankxml.Rows[i]["AMOUNT"]);
                   // The XML value is copied without conversion. The column type set by the schema
                   // fill decides whether it is accepted.
                   dr_Atomrow["TRANS_DATE"] = dt_Atombankxml.Rows[i]["TRANS_DATE"];
                   dr_Atomrow["ROUTING_CODE"] = Convert.ToString(dt_Atombankxml.Rows[i]["ROUTING_CODE"]);
                   dr_Atomrow["BANK_ACCOUNT_NO"] = Convert.ToString(dt_Atombankxml.Rows[i]["BANK_ACCOUNT_NO"]);
                   dr_Atomrow["SETTLEMENT_TYPE"] = Convert.ToString(dt_Atombankxml.Rows[i]["SETTLEMENT_TYPE1"]);
                   dr_Atomrow["SETTLEMENT_TYPE1"] = Convert.ToString(lcBankInfo); 
                   dr_Atomrow["LOCATION_OF_PAYMENT"] = Convert.ToString(dt_Atombankxml.Rows[i]["LOCATION_OF_PAYMENT"]);
                   dr_Atomrow["FIRM_NUMBER"] = Convert.ToString(dt_Atombankxml.Rows[i]["FIRM_NUMBER"]);
                   // PAY_MODE receives the payee's BANK_MOBILE_NO, or an empty string when no
                   // payee or fallback applied.
                   dr_Atomrow["PAY_MODE"] = lcBankmobileno; 
                   dr_Atomrow["BENE_ACCOUNT_NO"] = Convert.ToString(dt_Atombankxml.Rows[i]["BENE_ACCOUNT_NO"]);
                   dr_Atomrow["BATCH_TYPECODE"] = Convert.ToString(dt_Atombankxml.Rows[i]["BATCH_TYPECODE"]);
                   dr_Atomrow["BANK_TYPECODE"] = Convert.ToString(dt_Atombankxml.Rows[i]["BANK_TYPECODE"]);
                   dr_Atomrow["ACC_TYPE"] = Convert.ToString(dt_Atombankxml.Rows[i]["ACC_TYPE"]);
                   dr_Atomrow["BANK_GROUPCODE"] = Convert.ToString(dt_Atombankxml.Rows[i]["BANK_GROUPCODE"]);
                   dr_Atomrow["BANK_COUNTRY"] = Convert.ToString(dt_Atombankxml.Rows[i]["BANK_COUNTRY"]);
                   dr_Atomrow["BANK_EMAIL_ID"] = Convert.ToString(lcBankemailid);
                   dr_Atomrow["FILLER1"] = Convert.ToString(dt_Atombankxml.Rows[i]["FILLER1"]);
                    dt_Atombankadd.Rows.Add(dr_Atomrow);
                    if (dt_BankPayee != null)
                    {
                        dt_BankPayee.Dispose();
                        dt_BankPayee = null;
                    }
                }
                // All database work is finished by this point. The rows already added stay in the
                // returned table after the connection closes.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lc_sqlstr = null;
                if (dt_Atombankxml != null)
                {
                    if (dt_Atombankxml.Rows != null)
                    {
                        dt_Atombankxml.Rows.Clear();
                    }
                    dt_Atombankxml.Dispose();
                }
                if (dt_companyaccounts != null)
                {
                    if (dt_companyaccounts.Rows != null)
                    {
                        dt_companyaccounts.Rows.Clear();
                    }
                    dt_companyaccounts.Dispose();
                }
                // The finally block runs after this return is evaluated, so the table still
                // reaches the caller while the connection and adapter are disposed.
                return dt_Atombankadd;
            }
            catch (Exception ex)
            {
                int lnLine = 0;
                if (Regex.IsMatch(ex.StackTrace, @" line\s(?'line'\d+)"))
                {
                    if (Regex.Match(ex.StackTrace, @" line\s(?'line'\d+)").Index > 0)
                        lnLine = Convert.ToInt32(Regex.Match(ex.StackTrace, @" line\s(?'line'\d+)").Groups["line"].Value);
                }
                if (sr != null)
                {
                    sr.Close();
                }
                if (sr != null)
                {
                    sr.Dispose();
                }

                // The message combines the exception text, the method name, and the extracted line
                // number.
                loLdcommon.gcErrormessage = "Error Occured -" + ex.Message + Environment.NewLine + " Method-" + MethodBase.GetCurrentMethod().Name + ", Line-" + lnLine.ToString();

                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lc_sqlstr);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs after every return inside the try block, including the early exits.
                // The adapter and connection are left null on the shared instance.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // The connection is disposed even after a successful import, so the instance
                // cannot reuse it.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
