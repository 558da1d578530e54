/*
 * Exports client data to a JSON text file and returns that file's full path, or null with the
 * reason left in gcErrormessage. Both export methods follow the same path. They check for an open
 * connection and a 64-bit process, then resolve and create the output folder. They then fetch a
 * DataTable through a business object, serialise it with DataTableToJsonObj, write a file named
 * from the client code and start date, and record the file through setUserImportFilesstat. Every
 * call, successful or not, ends in a finally block that disposes the shared adapter and connection
 * of loLdcommon and sets them to null, so each call needs a freshly opened connection.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Business;
using LdAddon;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {
        // Exports the financial statement of the client to a json file.
        public string getFinancialstatement(string tcClientcode, Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, int tnParticularexchange, string tcExchangecode, int tnEntireproduct, string tcProductcode,string tcFilepath, int tnAngleselection,string lcMainfilter)
        {
            // Stays empty in this method and is passed as the function name to WriteToErrorLog on
            // both error paths.
            string lcFunctionname = string.Empty;
            // Declared outside the try so the catch block can close a writer that an exception
            // left open mid-write.
            StreamWriter lowritefile = null;

            try
            {
                // Returning here still runs the finally block, which disposes gcConn and sets it
                // to null, even though it was never used.
                if (loLdcommon.gcConn.State != ConnectionState.Open)//Checking the connection state.
                {
                    loLdcommon.gcErrormessage = "ERROR- Connection to the Database not open. Please Re-Logon!!";//Error in connectivity.
                    return null;
                }
                // A 32-bit process on a 64-bit OS is turned away before any data is read, and the
                // connection is closed first.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "ERROR: Please ensure you use the \"Must use 64-bit application\"" +
                               " as an account setting before calling the export functionality.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)//Condition to check connection state.
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            
                //Declaring variables for populating the data
                string lcFilepath = string.Empty;
                // A blank or whitespace-only path falls back to the user's temp folder, and any
                // other path is used trimmed.
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }
                //Condition to create a temporary folder for the client.
                if (!Directory.Exists(lcFilepath))
                {
                    try
                    {
                        // CreateDirectory also creates any missing parent folders in the path.
                        Directory.CreateDirectory(lcFilepath);
                    }
                    catch (Exception lo_error)
                    {
                        string str2 = string.Empty;
                        // This takes the text after the first ":line " in the stack trace, and only
                        // when "line" does not open the trace. The text is used to report the
                        // failing line.
                        if (Regex.IsMatch(lo_error.StackTrace, "line"))
                        {
                            if (Regex.Match(lo_error.StackTrace, "line").Index > 0)
                            {
                                str2 = Convert.ToString(lo_error.StackTrace.Substring(lo_error.StackTrace.IndexOf(":line", 0) + 6));
                            }
                        }
                        loLdcommon.gcErrormessage = "Error creating directory : " + lcFilepath + ". Please";//Error in creating the directory.

                        // The failure is logged with a string-table entry as its first argument,
                        // and the connection is closed before returning null.
                        loLdcommon.WriteToErrorLog(Resources.StringTable.ReadString(12185), lo_error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcFunctionname);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)//Checking connection state
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // The empty DataSet is replaced by the result of the business call below.
                DataSet ldstmt_obj = new DataSet();
                financialstatement.financestmt financobj = new financialstatement.financestmt();//Object creation
                // These locals fix the remaining filters passed to the statement call: no details,
                // consolidated, all asset classes, no category, subcategory, bond or exchange
                // filters, and zero holdings not hidden.
                int tnIncludedetails = 0; //Variable declaration.
                int tnConsolidated = 1;
                string tcAssetclass = "all";
                string tcCategoryname = "";
                string tcSubcategoryname = string.Empty;
                int tnValuelessthanone = 0;
                int tnHidezeroholdings = 0;
                int tnOptionlevel = 0;
                string tcBondtype = string.Empty;
                string tcExchange = string.Empty;
                long lnTotalrecords;
                long lnPagenumber;
                string lcPath;
                // Only when a single product set is wanted is the product filter appended. Quotes
                // are doubled and commas become "','", so "P1,O'K" becomes "P1','O''K" between the
                // two string-table fragments.
                if (tnEntireproduct == 0)
                {
                    lcMainfilter = lcMainfilter + Resources.StringTable.ReadString(2079109) + tcProductcode.Replace("'", "''").Replace(",", "','") + Resources.StringTable.ReadString(5720);
                }
                // Start and end dates, the angle selection, the exchange choice and the built
                // filter are the only caller values passed on.
                ldstmt_obj = financobj.getFinancialstatement(tdStartdate, tdEnddate, tnIncludedetails, tnAngleselection, tnConsolidated, tcAssetclass, tcCategoryname, lcMainfilter, tcSubcategoryname, tnValuelessthanone,
                    tnHidezeroholdings, tnParticularexchange, tcExchangecode, tnOptionlevel, tcBondtype, tcExchange, loLdcommon, 0, 0, 0);//pass all the filters to the business logic.
                //Condition to check for messages.
                if (loLdcommon.gcErrormessage != null)
                {
                    // A message shorter than two characters makes Substring throw, which lands in
                    // the catch block below.
                    if (loLdcommon.gcErrormessage.Substring(0, 2) != "No")
                    {

                        if (loLdcommon.gcConn.State == ConnectionState.Open)//Checking connection state
                        {
                            loLdcommon.gcConn.Close();
                        }
                        ldstmt_obj?.Dispose();
                        ldstmt_obj = null;
                        return null;
                    }
                }
                // Only the first table of the returned DataSet is checked and exported.
                if (ldstmt_obj.Tables[0].Rows.Count == 0) //Validating the data count.
                {
                    // This message replaces any "No…" message the business call left.
                    loLdcommon.gcErrormessage = "ERROR - No data found to export for the client";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)//Closing current database connection
                    {
                        loLdcommon.gcConn.Close();
                    }
                    ldstmt_obj?.Dispose();
                    ldstmt_obj = null;
                    return null;
                }
                //Converting the data to json for the export file
                string convertedJson = DataTableToJsonObj(ldstmt_obj.Tables[0]);
                // The record count and the page number sent to the status record are both the row
                // count of the first table.
                lnTotalrecords = ldstmt_obj.Tables[0].Rows.Count;//Total Records in table.
                lnPagenumber = ldstmt_obj.Tables[0].Rows.Count;
                // The file name is the trimmed client code, a space, the start date as two-digit
                // day, abbreviated month name and four-digit year, then "ldstmt_obj.txt". The
                // month name follows the current culture.
                lcPath = Path.Combine(lcFilepath, tcClientcode.Trim() + " " + tdStartdate.ToString("ddMMMyyyy") + "ldstmt_obj.txt");
                // An earlier export for the same client and start date in this folder is replaced.
                if (File.Exists(lcPath))
                {
                    File.Delete(lcPath);
                }

                //Condition to wirte the data into the file.
                lowritefile = new StreamWriter(lcPath);
                lowritefile.WriteLine(convertedJson);
                // The writer is closed before the status record reads the file's length and write
                // time.
                if (lowritefile != null)
                {
                    lowritefile.Close();
                }

                //Updating the user import file status
                string insert_status = loLdcommon.setUserImportFilesstat(System.DateTime.Now, "ldstmt_obj.txt", lcPath, "", "", 0, lnTotalrecords, lnPagenumber, new System.IO.FileInfo(lcPath).Length, System.IO.File.GetLastWriteTime(lcPath), 0, 0);
                // This success message also begins with "No", the prefix that the message checks
                // above treat as non-fatal.
                loLdcommon.gcErrormessage = "No. of records exported are: " + ldstmt_obj.Tables[0].Rows.Count.ToString(); //Messages to display on ui.
                if (loLdcommon.gcConn.State == ConnectionState.Open)//Checking the connection state
                {
                    loLdcommon.gcConn.Close();
                }
                // The writer is already closed, so disposing it again only releases the reference.
                lowritefile?.Dispose();
                lowritefile = null;
                ldstmt_obj?.Dispose();
                ldstmt_obj = null;
                return lcPath;
            }
            catch (Exception lo_Error)
            {
                string str2 = string.Empty;
                if (Regex.IsMatch(lo_Error.StackTrace, "line"))
                {
                    if (Regex.Match(lo_Error.StackTrace, "line").Index > 0)
                    {
                        str2 = Convert.ToString(lo_Error.StackTrace.Substring(lo_Error.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }

                // The method name comes from reflection at run time, so it stays correct if the
                // method is renamed.
                loLdcommon.gcErrormessage = "ERROR: " + lo_Error.Message + Environment.NewLine
                           + "Function: " + MethodBase.GetCurrentMethod().Name + " at line " + str2;
                // Releases the file handle if the exception happened between opening and closing
                // the writer.
                if (lowritefile != null)
                {
                    lowritefile.Close();
                }

                if (loLdcommon.gcConn.State == ConnectionState.Open)//Verifying database connection and closing it.
                {
                    loLdcommon.gcConn.Close();
                }
                //Error logging
                loLdcommon.WriteToErrorLog(Resources.StringTable.ReadString(2079380), lo_Error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcFunctionname);
                return null;
            }
            finally
            {
                // Runs on every return, including the early ones, so the adapter and connection
                // are disposed and cleared no matter which path was taken.
                loLdcommon?.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon?.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        //  Exports the Global Cashfo transactions of the client to a json file.
        public string getGlobalCashfostatement(string tcClientcode, Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, string tcFilepath, LdAddon.ldclasslibrary loLdAddon)
        {
            string lcFunctionname = string.Empty;
            StreamWriter lowritefile = null;

            try
            {
                // The same guards as the statement export: open connection, 64-bit process, output
                // folder.
                if (loLdcommon.gcConn.State != ConnectionState.Open)//Checking the connection state.
                {
                    loLdcommon.gcErrormessage = "ERROR- Connection to the Database not open. Please Re-Logon!!";//Error in connectivity.
                    return null;
                }
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "ERROR: Please ensure you use the \"Must use 64-bit application\"" +
                               " as an account setting before calling the export functionality.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)//Condition to check connection state.
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                //Declaring variables for populating the data
                string lcFilepath = string.Empty;
                // A blank path uses the temp folder, and any other path is trimmed.
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }
                //Condition to create a temporary folder for the client.
                if (!Directory.Exists(lcFilepath))
                {
                    try
                    {
                        DirectoryInfo di = Directory.CreateDirectory(lcFilepath);
                    }
                    catch (Exception lo_error)
                    {
                        string str2 = string.Empty;
                        if (Regex.IsMatch(lo_error.StackTrace, "line"))
                        {
                            if (Regex.Match(lo_error.StackTrace, "line").Index > 0)
                            {
                                str2 = Convert.ToString(lo_error.StackTrace.Substring(lo_error.StackTrace.IndexOf(":line", 0) + 6));
                            }
                        }
                        loLdcommon.gcErrormessage = "Error creating directory : " + lcFilepath + ". Please";//Error in creating the directory.

                        // The folder failure is logged under a different string-table entry than
                        // the statement export uses.
                        loLdcommon.WriteToErrorLog(Resources.StringTable.ReadString(2079423), lo_error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcFunctionname);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)//Checking connection state
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                DataTable ldgblfostmt_obj = new DataTable();
                // Looks up the client with an IN filter on AD1_CLIENT_CODE, with quotes doubled. A
                // table with no rows is reported below as the family not being linked to the
                // scheme.
                ldgblfostmt_obj = loLdAddon.getClientlisttable(17, 1, "", "", "AND AD1_CLIENT_CODE IN ('" + tcClientcode?.Replace("'", "''") + "')", "", "all", loLdcommon);
                //Condition to check for messages.
                if (loLdcommon.gcErrormessage != null)
                {
                    // This failure path returns without closing the connection itself. The finally
                    // block still disposes it.
                    if (loLdcommon.gcErrormessage.Substring(0, 2) != "No")
                    {
                        return null;
                    }
                }
                if (ldgblfostmt_obj.Rows.Count == 0) //Validating the data count.
                {
                    loLdcommon.gcErrormessage = "ERROR - Family "+ tcClientcode + " not linked to Global Cashfo Scheme";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)//Closing current database connection
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // The writer is still null at this point, so these lines only release the
                    // lookup table.
                    lowritefile?.Dispose();
                    lowritefile = null;
                    ldgblfostmt_obj?.Rows?.Clear();
                    ldgblfostmt_obj?.Dispose();
                    return null;
                }
                // The product code is read from the parentscheme column of the first row, and any
                // further rows are ignored.
                string tcProductcode = Convert.ToString(ldgblfostmt_obj.Rows[0]["parentscheme"]);
                DataTable lotransactiondetails = new DataTable();
                globaltransaction.globtran globtranobj = new globaltransaction.globtran();//Creating object.
                // These locals fix the transaction query. Closing units are shown, product and
                // adviser filters are on, team members and discontinued clients are included, and
                // the date selector is "all".
                int tnFilterbyadviser = 1;
                int tnFilterbyproductvalue = 0;
                string tcCatgfund = ""; //veriable declaration.
                string tcCatgfunddesc = "";
                string tcFundname = "";
                string tcFunddesc = "";
                int tnDecimal = 0;
                int tnshowclosingunits = 1;
                string tcDateformat = "";
                int tnFilterbyproduct = 1;
                string tcProdcode = "";
                int tnShowteammembers = 1;
                int tnSortbyclient = 9999999;
                int tnIncludediscontclients = 1;
                string tdDate = "all";
                // The client filter argument is the client code, a comma, the product code and a
                // trailing quote. For "C01" and "P9" it is "C01,P9'".
                lotransactiondetails = globtranobj.globalcashplusfotransaction(tnshowclosingunits, tcDateformat, tnFilterbyproduct, tcProdcode, tnShowteammembers, tnSortbyclient,
                    tdStartdate, tdEnddate, tnDecimal, tnFilterbyadviser, tnIncludediscontclients, tdDate, "", "", tnFilterbyproductvalue, tcCatgfunddesc,
                    tcFundname, tcFunddesc, false, tcClientcode + "," + tcProductcode + "'", "", loLdcommon, "", tcCatgfund, loLdAddon, false); //pass all the filters to the business logic.
                //Condition to check for messages.
                if (loLdcommon.gcErrormessage != null)
                {
                    // The same "No" prefix rule as the lookup above applies. A fatal message here
                    // also closes the connection and releases both tables.
                    if (loLdcommon.gcErrormessage.Substring(0, 2) != "No")
                    {

                        if (loLdcommon.gcConn.State == ConnectionState.Open)//Closing current database connection
                        {
                            loLdcommon.gcConn.Close();
                        }
                        lowritefile?.Dispose();
                        lowritefile = null;
                        ldgblfostmt_obj?.Rows?.Clear();
                        ldgblfostmt_obj?.Dispose();
                        lotransactiondetails?.Rows?.Clear();
                        lotransactiondetails?.Dispose();
                        return null;
                    }
                }
                //Converting the data to json for the export file
                long lnTotalrecords = lotransactiondetails.Rows.Count; //veriable declaration.
                long lnPagenumber = lotransactiondetails.Rows.Count;
                string convertedJson = DataTableToJsonObj(lotransactiondetails);
                // The same naming pattern as the statement export, ending in
                // "ldgblfostmt_obj.txt".
                string lcPath = Path.Combine(lcFilepath, tcClientcode.Trim() + " " + tdStartdate.ToString("ddMMMyyyy") + "ldgblfostmt_obj.txt");
                if (File.Exists(lcPath))
                {
                    File.Delete(lcPath);
                }
                //Condition to wirte the data into the file.
                lowritefile = new StreamWriter(lcPath);
                lowritefile.WriteLine(convertedJson);
                if (lowritefile != null)
                {
                    lowritefile.Close();
                }
                //Updating the user import file status
                string insert_status = loLdcommon.setUserImportFilesstat(System.DateTime.Now, "ldgblfostmt_obj.txt", lcPath, "", "", 0, lnTotalrecords, lnPagenumber, new System.IO.FileInfo(lcPath).Length, System.IO.File.GetLastWriteTime(lcPath), 0, 0);
                // Replaces the message from the transaction call, starting with the same "No"
                // prefix.
                loLdcommon.gcErrormessage = "No. of records exported are: " + lotransactiondetails.Rows.Count.ToString(); //Messages to display on ui.
                if (loLdcommon.gcConn.State == ConnectionState.Open)//Checking the connection state
                {
                    loLdcommon.gcConn.Close();
                }
                lowritefile?.Dispose();
                lowritefile = null;
                ldgblfostmt_obj?.Rows?.Clear();
                ldgblfostmt_obj?.Dispose();
                lotransactiondetails?.Rows?.Clear();
                lotransactiondetails?.Dispose();
                return lcPath;
            }
            catch (Exception lo_Error)
            {
                string str2 = string.Empty;
                if (Regex.IsMatch(lo_Error.StackTrace, "line"))
                {
                    if (Regex.Match(lo_Error.StackTrace, "line").Index > 0)
                    {
                        str2 = Convert.ToString(lo_Error.StackTrace.Substring(lo_Error.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "ERROR: " + lo_Error.Message + Environment.NewLine
                           + "Function: " + MethodBase.GetCurrentMethod().Name + " at line " + str2;
                if (lowritefile != null)
                {
                    lowritefile.Close();
                }

                // Guards the connection check, since this catch can be reached with a connection
                // that the finally block of an earlier call has already cleared.
                if (loLdcommon != null)
                {
                    if (loLdcommon.gcConn?.State == ConnectionState.Open)//Verifying database connection and closing it.
                    {
                        loLdcommon.gcConn.Close();
                    }
                }
                loLdcommon.WriteToErrorLog(Resources.StringTable.ReadString(2079651), lo_Error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcFunctionname);
                return null;
            }
            finally
            {
                // As in the statement export, the adapter and connection are disposed and cleared
                // on every exit.
                if (loLdcommon != null)
                {
                    loLdcommon?.moDataadapter?.Dispose();
                }
                loLdcommon.moDataadapter = null;
                if (loLdcommon != null)
                {
                    loLdcommon?.gcConn?.Dispose();
                }
                loLdcommon.gcConn = null;
            }
        }

        //function to convert the data to json.
        public string DataTableToJsonObj(DataTable tblExportable)
        {
            // Merging copies the table into a new DataSet, so Tables[0] below refers to that copy
            // and not to the caller's table.
            DataSet myDataSet = new DataSet();
            myDataSet.Merge(tblExportable);
            System.Text.StringBuilder JsonString = new System.Text.StringBuilder();
            // The DataSet was just created, so this test always passes.
            if (myDataSet != null)
            {
                //Code that determines if the list that is passed over actually contains any rows.
                if (myDataSet.Tables[0].Rows.Count > 0)
                {
                    // Opens the document as an object with one member, CLIENTDATA, holding an
                    // array with one object per row.
                    JsonString.Append("{" + " \"" + "CLIENTDATA" + "\" : " + "[");
                    //Start of looping through all of the data that is passed in.
                    for (int i = 0; i < myDataSet.Tables[0].Rows.Count; i++)
                    {
                        JsonString.Append("{");
                        // Each column becomes a name/value pair in the row object, with the column
                        // name trimmed and used as is.
                        for (int j = 0; j < myDataSet.Tables[0].Columns.Count; j++)
                        {
                            // Every column except the last is closed with the separator held in
                            // the string table. The last column gets only its closing quote. Each
                            // value has its quotes, backslashes and control characters escaped.
                            string lcValue = JsonEncodedText.Encode(myDataSet.Tables[0].Rows[i][j].ToString().Trim(), JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value;
                            if (j < myDataSet.Tables[0].Columns.Count - 1)
                            {
                                JsonString.Append("\"" + myDataSet.Tables[0].Columns[j].ColumnName.ToString().Trim() + "\":" + "\"" + lcValue + Resources.StringTable.ReadString(502836));
                            }
                            else if (j == myDataSet.Tables[0].Columns.Count - 1)
                            {
                                JsonString.Append("\"" + myDataSet.Tables[0].Columns[j].ColumnName.ToString().Trim() + "\":" + "\"" + lcValue + "\"");
                            }
                        }

                        // Row objects are separated by commas, with none after the last row. For
                        // two rows the output is {"CLIENTDATA" : [{…},{…}]}.
                        if (i == myDataSet.Tables[0].Rows.Count - 1)
                        {
                            JsonString.Append("}");
                        }
                        else
                        {
                            JsonString.Append("}" + ",");
                        }
                    }
                    // Closes the array and the outer object, and the finished text is returned.
                    JsonString.Append("]" + "}");
                    return JsonString.ToString();
                }
            }
            // Reached only for a table with no rows.
            return null;
        }

    }
}
