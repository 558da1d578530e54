/*
 * Sets USECATSSEGMENTZERO to 'T' in ld_misc for the caller's firm, only on rows where it is still
 * null, within a transaction on the connection held by the passed library object. The result is
 * returned as a bool, and failures are described in gcErrormessage and written to the error log.
 * The connection must already be open. On every path, including the early returns, the finally
 * block disposes the connection and data adapter and sets them to null, so the library object
 * needs a new connection before any further database call.
 */
using System;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Galvetro 
{
    public partial class Kotakaddon : Business.BllDisposable
    {
        public bool Makesegmentzero(Ldcommon.ldclasslibrary loLdcommon)
        {
            OracleCommand sqlCommand = loLdcommon.gcConn.CreateCommand();
            OracleTransaction sqlTransaction = null;
            string lcStatement =  "";

            try
            {
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open) 
                {
                    loLdcommon.gcErrormessage =  invslib.CompMsgs.modulesmicrodatabasenotopen;
                    return false;
                }

                // Refuses to run as a 32-bit process on a 64-bit operating system.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = invslib.CompMsgs.launchfrom64pos;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)loLdcommon.gcConn.Close();
                    return false;
                }

                sqlTransaction = loLdcommon.gcConn.BeginTransaction();
                sqlCommand.Transaction = sqlTransaction;

                lcStatement =  "update ld_misc set ";
                lcStatement += "USECATSSEGMENTZERO='T' ";
                lcStatement = lcStatement +  "where FIRM_NUMBER=:firmnumber ";
                // The null guard leaves rows that already hold any value unchanged, so a repeat
                // call updates no rows but still returns true.
                lcStatement += "and USECATSSEGMENTZERO is null";

                sqlCommand.CommandText = lcStatement;
                // A count of zero runs the command once with a single scalar parameter value
                // rather than array binding.
                sqlCommand.ArrayBindCount = 0;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                int rowsaffected = sqlCommand.ExecuteNonQuery();

                sqlTransaction?.Commit();
                lcStatement = null;
                sqlTransaction?.Dispose();
                sqlTransaction = null;
                sqlCommand.Parameters.Clear();
                sqlCommand?.Dispose();
                sqlCommand = null;

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)loLdcommon.gcConn.Close();                
                return true;
            }

            catch (Exception excep)
            {               
                int iline = 0;
                if (Regex.IsMatch(excep.StackTrace, @":line (\d)+$")) 
                {
                    if (Regex.Match(excep.StackTrace, @":line (\d)+$").Index > 0) 
                    {
				        iline = Convert.ToInt32(Regex.Match(excep.StackTrace, @":line (\d+)").Groups[1].Value);
                    } 
                }
               
                loLdcommon.gcErrormessage =  "Error: " + excep.Message + System.Environment.NewLine + 
                                    "Function: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Line Number: " + 
                                    iline.ToString();
                // lcStatement still holds the SQL text if the failure happened before it was
                // cleared.
                loLdcommon.WriteToErrorLog("makesegmentzero", excep.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, 
                                    loLdcommon.gcUserid, lcStatement);

                // Rolls back only if the transaction was begun and not yet committed and cleared.
                sqlTransaction?.Rollback();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)loLdcommon.gcConn.Close();
                return false;
            }
            finally 
            {  
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
