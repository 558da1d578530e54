/*
 * Loads employee numbers and rates from an XML pay file and bulk-inserts them into a staging table
 * with one array-bound command. It then reads the firm's employees for the current financial year
 * with their latest rate of pay, deletes payroll-process rows for employees whose numbers are in
 * staging, and empties the staging table. One command object is reused for all three statements,
 * so its text, parameters and array count are reset before each one. The shared connection on
 * loLdcommon is used as given and is never opened here. Failures set gcErrormessage, write to the
 * error log, close the connection if it is open and return false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;
using Oracle.ManagedDataAccess.Client;
using System.IO;

namespace quavalor
{
    using Ldcommon;

    public partial class dalderia : Business.BllDisposable
    {
        /// <summary>
        /// Returns true only after the transaction holding both deletes commits. It returns false
        /// for an empty path, a missing file or any exception.
        /// </summary>
        public bool Payrequestreinitialize(Ldcommon.ldclasslibrary loLdcommon, string tcPayxmlfile)
        {
            string lcHqrysql = string.Empty;
            // This single command runs the staging insert, the payroll-process delete and the
            // staging clean-up in turn.
            OracleCommand loDelCommand = loLdcommon.gcConn.CreateCommand();
            DataTable loPaymentDetailsTable;          
            List<string> lovEmployeenumberlist;    
            List<double> lovRatelist;            
            DataTable loEmployeePay;
            List<string> losqlemployeenolist;      
            OracleTransaction loOracleTransaction;
            OracleParameter loSqlempnumber;
            try
            {
                loPaymentDetailsTable = new DataTable();
                // A null or empty path is rejected before File.Exists is reached, with its own
                // message.
                if (string.IsNullOrEmpty(tcPayxmlfile))
                {
                    loLdcommon.gcErrormessage = "Xml file path is null.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                if (File.Exists(tcPayxmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "Pay file ( " + tcPayxmlfile + " ) does not exist";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return false;
                }

                // Each row read from the file must carry EMPLOYEENUMBER and RATE columns. A rate
                // that cannot be converted to double throws and is handled by the catch block.
                loPaymentDetailsTable.ReadXml(tcPayxmlfile);
                lovEmployeenumberlist = new List<string>();
                lovRatelist = new List<double>();
                // The two lists stay the same length with matching indexes, because array binding
                // pairs element i of each array into one inserted row.
                for (int lnxmlemplrow = 0; lnxmlemplrow <= loPaymentDetailsTable.Rows.Count - 1; lnxmlemplrow++)
                {
                    lovEmployeenumberlist.Add(Convert.ToString(loPaymentDetailsTable.Rows[lnxmlemplrow]["EMPLOYEENUMBER"]));
                    lovRatelist.Add(Convert.ToDouble(loPaymentDetailsTable.Rows[lnxmlemplrow]["RATE"]));
                }
                // If the file has no rows, the insert is skipped, but the query and the deletes
                // below still run.
                if (lovEmployeenumberlist.Count != 0)
                {
                    OracleParameter loSqlempnumberlist = new OracleParameter("EMPNUMBERLIST", OracleDbType.Char, 10, ParameterDirection.Input);
                    OracleParameter loSqlrate = new OracleParameter("RATE", OracleDbType.Double);
                    lcHqrysql = "INSERT INTO dalderia_emp_pay_update_stg(EMPLOYEENO,RATEOFPAY) VALUES (:EMPNUMBERLIST,:RATE)";
                    loDelCommand.CommandText = lcHqrysql;
                    loDelCommand.CommandType = CommandType.Text;
                    loDelCommand.BindByName = true;
                    // With ArrayBindCount set, ODP.NET runs the INSERT once per array element in a
                    // single round trip. For example, three XML rows give three staging rows.
                    loDelCommand.ArrayBindCount = Convert.ToInt32(lovEmployeenumberlist.Count());
                    loSqlempnumberlist.Value = lovEmployeenumberlist.ToArray();
                    loSqlrate.Value = lovRatelist.ToArray();
                    loDelCommand.Parameters.Clear();
                    loDelCommand.Parameters.Add(loSqlempnumberlist);
                    loDelCommand.Parameters.Add(loSqlrate);
                    int empupdationstatus = loDelCommand.ExecuteNonQuery();
                }

                // The query joins each employee of the current firm and financial year to one rate
                // of pay. The correlated subquery keeps only the rateofpay row with the latest
                // effectivedate for that firm and employee, so an employee with two rate rows
                // joins only the later one.
                loEmployeePay = new DataTable();
                lcHqrysql = string.Empty;
                lcHqrysql += "SELECT employee.employeeno AS employeenumber,"; 
                lcHqrysql += "employee.employeeno AS employeenumber, "; 
                lcHqrysql += "employee.surname AS surname,"; 
                lcHqrysql += "employee.firstname AS firstname,"; 
                lcHqrysql += "employee.frequency AS frequency,"; 
                lcHqrysql += "rateofpay.rateofpay AS rate, "; 
                lcHqrysql += "'N' AS successfull, "; 
                lcHqrysql += "'' AS errordetails "; 
                lcHqrysql += "FROM employee employee, rateofpay rateofpay ";
                // The firm number and financial year are concatenated into the SQL text rather
                // than bound.
                lcHqrysql = lcHqrysql + " WHERE employee.firmno = " + loLdcommon.gcFirmnumber + "";
                lcHqrysql = lcHqrysql + " AND employee.financialyear = " + loLdcommon.gnFinancialyear.ToString() + "";
                lcHqrysql += " AND rateofpay.firmno = employee.firmno";
                lcHqrysql += " AND rateofpay.employeekey = employee.employeekey AND rateofpay.effectivedate =( SELECT MAX (inrfcp.effectivedate) ";
                lcHqrysql += " FROM rateofpay inrfcp WHERE inrfcp.firmno = rateofpay.firmno AND inrfcp.employeekey = rateofpay.employeekey)";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcHqrysql , loLdcommon.gcConn);
                int loemployeedetailsrecords = loLdcommon.moDataadapter.Fill(loEmployeePay);
                losqlemployeenolist = new List<string>();
                // The employee numbers from the query are collected here. Their count becomes the
                // ArrayBindCount of the delete below.
                for (int lnemployeerow = 0; lnemployeerow <= loEmployeePay.Rows.Count - 1; lnemployeerow++)
                {
                    losqlemployeenolist.Add(Convert.ToString(loEmployeePay.Rows[lnemployeerow]["EMPLOYEENUMBER"]));
                }
                loDelCommand.CommandType = CommandType.Text;
                // The payroll-process delete and the staging clean-up after it run under this
                // transaction; the staging insert before it is outside it.
                loOracleTransaction = loLdcommon.gcConn.BeginTransaction();
                loDelCommand.Transaction = loOracleTransaction;
                // Only payrollprocess rows whose employeekey belongs to an employee of this firm
                // with an employeeno present in staging are removed.
                lcHqrysql = "DELETE FROM payrollprocess WHERE  employeekey in (";
                lcHqrysql = lcHqrysql + "SELECT employeekey from employee WHERE employeeno in (SELECT EMPLOYEENO FROM dalderia_emp_pay_update_stg ) AND firmno = " + loLdcommon.gcFirmnumber + "";
                lcHqrysql += ")";
                loDelCommand.CommandText = lcHqrysql;
                loDelCommand.CommandType = CommandType.Text;
                loDelCommand.BindByName = true;
                // The array count is taken from the rows the SELECT returned, not from the rows
                // read from the XML file.
                loDelCommand.ArrayBindCount = Convert.ToInt32(losqlemployeenolist.Count());
                loSqlempnumber = new OracleParameter("EMPNUMBERLIST", OracleDbType.Char, 10, ParameterDirection.Input);
                loSqlempnumber.Value = losqlemployeenolist.ToArray();
                loDelCommand.Parameters.Clear();
                loDelCommand.Parameters.Add(loSqlempnumber);
                int loempdatacount = loDelCommand.ExecuteNonQuery();
                //delete data from stagin table
                loDelCommand.CommandText = "DELETE FROM dalderia_emp_pay_update_stg";
                // Clearing the parameters and setting ArrayBindCount to 0 makes the plain DELETE
                // run once with no bound arrays.
                loDelCommand.Parameters.Clear();
                loDelCommand.ArrayBindCount = 0;
                loDelCommand.CommandType = CommandType.Text;
                int employeestatus = loDelCommand.ExecuteNonQuery();
                // The commit makes both deletes permanent together. The staging insert was
                // executed before the transaction began.
                loOracleTransaction.Commit();
                return true;
            }
            catch (Exception loException)
            {
                string methodCalled = String.Empty;
                // When the stack trace names System.Data.OracleClient after its first character,
                // methodCalled takes the trace text starting six characters past where that name
                // begins.
                if (Regex.IsMatch(loException.StackTrace, @"System.Data.OracleClient.*"))
                {
                    if (Regex.Match(loException.StackTrace, @"System.Data.OracleClient.*").Index > 0)
                    {
                        methodCalled = Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf("System.Data.OracleClient", 0) + 6));
                    }
                }

                // The stored message combines the exception text, the name of this method and any
                // extracted trace fragment.
                loLdcommon.gcErrormessage = "Error : " + loException.Message + System.Environment.NewLine + "Method : " + MethodBase.GetCurrentMethod().Name + " at " + "\r\n" + methodCalled;
                // The log receives whatever SQL was last assigned to lcHqrysql, which shows the
                // statement stage reached when the error occurred.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, "", "", lcHqrysql);
                // The connection is closed on every failure path, just as in the early returns
                // above.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return false;
            }
        }
    }
}
