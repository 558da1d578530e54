/*
 * Exports the transactions in an XML file to five CSV files for a bank and returns an
 * Oracle-sourced table that lists each written file. The caller's ldclasslibrary supplies the
 * state the method works with: an already open connection, a data adapter slot, setup parameters,
 * an error log and the gcErrormessage field. Failure at any step sets or keeps gcErrormessage and
 * returns null instead of throwing. On every exit path the finally block disposes the adapter and
 * the connection and sets both to null, so the same ldclasslibrary instance has no connection
 * afterwards.
 */
using Business;
using Microsoft.VisualBasic.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Sydalia
{
    public partial class utinew : BllDisposable
    {
        public DataTable ExportSCSIBank(Ldcommon.ldclasslibrary loLdcommon, string tcFilepath, string tcXmlfilename, DateTime tdEnddate)
        {
            string gcStempfolder = "";
            DataTable loCompanysetup;
            DataTable loEFTIN;
            string lcSQL;
            DateTime gdEnddate;
            string lcEFTout;
            DataRow loNewrow;
            StreamWriter loEFTwrite;
            string lcCloutos;
            string lcJCout;
            string lcACTout;
            DataTable ldt_GlobalEFTOut;

            try
            {

                // The connection must already be open when this is called; the method never opens
                // it. An early return here still reaches the finally block, which disposes the
                // connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Invalid database connection string.";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is rejected. A 32-bit process on a 32-bit
                // OS passes this check.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "You must run this program in 64 bit process";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (!File.Exists(tcXmlfilename))
                {
                    loLdcommon.gcErrormessage = "Input file>" + tcXmlfilename.Trim() + "<does not exist";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                loEFTIN = new DataTable();
                // ReadXml builds the table's columns from the file. A file without misc_1,
                // wa_accntnbr, payer or tranamt columns makes the export loops below throw
                // ArgumentException, which the catch block reports.
                loEFTIN.ReadXml(tcXmlfilename);
                // A blank or whitespace-only path falls back to the system temp folder. Otherwise
                // the trimmed path is used as given, and file names are appended after a "/"
                // separator.
                if (tcFilepath.Trim() == "")
                {
                    gcStempfolder = Path.GetTempPath();
                }
                else
                {
                    gcStempfolder = tcFilepath.Trim();
                }
                // The code treats a gcErrormessage beginning with "00" as success. A message
                // shorter than two characters makes Substring throw, which lands in the catch
                // block.
                loCompanysetup = loLdcommon.getsetupparameters(1, 5);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "00")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loEFTIN != null)
                    {
                        loEFTIN.Dispose();
                    }
                    if (loCompanysetup != null)
                    {
                        loCompanysetup.Dispose();
                    }
                    return null;
                }
                // Only unprocessed, unsent rows are fetched, excluding misc_1 "CHB" and limited to
                // recn "I". The five file-name rows added below are appended after these query
                // rows.
                ldt_GlobalEFTOut = new DataTable();
                lcSQL = "select recid,recv_actnbr,recv_proc,sndr_chkaba as sndr_acnoabapdct,sndr_chkacctno,misc_1,recnr from globaleftout where processed = 'F' and  sent = 'F' and misc_1 <> 'CHB' AND recn = 'I'";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSQL, loLdcommon.gcConn);
                int rowcount = loLdcommon.moDataadapter.Fill(ldt_GlobalEFTOut);
                // The rows added below assign outputfilename, so that column must exist on the
                // queried table from this point.
                EnsureColumns(ldt_GlobalEFTOut, "outputfilename");
                gdEnddate = tdEnddate;

                // Each file name is the folder, the trimmed businessactcode of the first setup
                // row, a tag, and the end date as yyMMdd. With code "ABC", this one is ABCDrC plus
                // the six date digits plus ".csv". An empty setup table throws
                // IndexOutOfRangeException here.
                lcEFTout = gcStempfolder + "/" + Convert.ToString(loCompanysetup.Rows[0]["businessactcode"]).Trim() + "DrC" + tdEnddate.ToString("yyMMdd") + ".csv";
                // Each appended row carries only a file path; its other columns stay DBNull, which
                // tells it apart from the query rows.
                loNewrow = ldt_GlobalEFTOut.NewRow();
                loNewrow["outputfilename"] = lcEFTout;
                ldt_GlobalEFTOut.Rows.Add(loNewrow);
                // StreamWriter(path) creates the file or overwrites an existing one with the same
                // name.
                loEFTwrite = new StreamWriter(lcEFTout);
                // Only this first file's header has the trailing text after the MMddyyyy date. The
                // next four headers end at the date.
                loEFTwrite.WriteLine("UtilityBilling2100Credits2100Credits-DebitCodeMaster" + gdEnddate.ToString("MMddyyyy") + "JalviTroTraditionalACH");
                int i = 0;
                while (i <= loEFTIN.Rows.Count - 1)
                {
                    string type = "";
                    // CompareString with false is a binary, case-sensitive comparison on the
                    // trimmed code, so "cwb" falls through to CASH like any unlisted or empty
                    // code.
                    if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i]["misc_1"]).Trim(), "CWB", false) == 0)
                    {
                        type = "WIRE";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i]["misc_1"]).Trim(), "CCB", false) == 0)
                    {
                        type = "CHECK";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i]["misc_1"]).Trim(), "CHB", false) == 0)
                    {
                        type = "HEADER";
                    }
                    else
                    {
                        type = "CASH";
                    }
                    loEFTwrite.WriteLine(","+Convert.ToString(loEFTIN.Rows[i]["wa_accntnbr"]).Trim() + "," + Convert.ToString(loEFTIN.Rows[i]["payer"]).Trim() + "," + type + "," + Convert.ToDouble(loEFTIN.Rows[i]["tranamt"]).ToString().Trim());
                    i++;
                }
                if (loEFTwrite != null)
                {
                    loEFTwrite.Close();
                }
                // The second file, tag CNf, repeats the same row mapping as the first file but
                // uses the shorter header.
                lcCloutos = gcStempfolder + "/" + Convert.ToString(loCompanysetup.Rows[0]["businessactcode"]).Trim() + "CNf" + tdEnddate.ToString("yyMMdd") + ".csv";
                loNewrow = ldt_GlobalEFTOut.NewRow();
                loNewrow["outputfilename"] = lcCloutos;
                ldt_GlobalEFTOut.Rows.Add(loNewrow);
                loEFTwrite = new StreamWriter(lcCloutos);
                loEFTwrite.WriteLine("UtilityBilling2100Credits2100Credits-DebitCodeMaster" + gdEnddate.ToString("MMddyyyy"));
                int i1;
                for (i1 = 0; i1 <= loEFTIN.Rows.Count - 1; i1++)
                {
                    string type1 = "";
                    if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i1]["misc_1"]).Trim(), "CWB", false) == 0)
                    {
                        type1 = "WIRE";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i1]["misc_1"]).Trim(), "CCB", false) == 0)
                    {
                        type1 = "CHECK";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i1]["misc_1"]).Trim(), "CHB", false) == 0)
                    {
                        type1 = "HEADER";
                    }
                    else
                    {
                        type1 = "CASH";
                    }
                    loEFTwrite.WriteLine(","+ Convert.ToString(loEFTIN.Rows[i1]["wa_accntnbr"]).Trim() + "," + Convert.ToString(loEFTIN.Rows[i1]["payer"]).Trim() + "," + type1 + "," + Convert.ToDouble(loEFTIN.Rows[i1]["tranamt"]).ToString().Trim());
                }
                if (loEFTwrite != null)
                {
                    loEFTwrite.Close();
                }

                // The third and fourth files reuse the DrC and CNf tags with an "S" before ".csv",
                // so they sit next to the first two without overwriting them.
                lcJCout = gcStempfolder + "/" + Convert.ToString(loCompanysetup.Rows[0]["businessactcode"]).Trim() + "DrC" + tdEnddate.ToString("yyMMdd") + "S.csv";
                loNewrow = ldt_GlobalEFTOut.NewRow();
                loNewrow["outputfilename"] = lcJCout;
                ldt_GlobalEFTOut.Rows.Add(loNewrow);
                loEFTwrite = new StreamWriter(lcJCout);
                loEFTwrite.WriteLine("UtilityBilling2100Credits2100Credits-DebitCodeMaster" + gdEnddate.ToString("MMddyyyy"));
                int i2 = 0;
                while (i2 <= loEFTIN.Rows.Count - 1)
                {
                    string type2 = "";
                    if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i2]["misc_1"]).Trim(), "CWB", false) == 0)
                    {
                        type2 = "WIRE";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i2]["misc_1"]).Trim(), "CCB", false) == 0)
                    {
                        type2 = "CHECK";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i2]["misc_1"]).Trim(), "CHB", false) == 0)
                    {
                        type2 = "HEADER";
                    }
                    else
                    {
                        type2 = "CASH";
                    }
                    loEFTwrite.WriteLine("," + Convert.ToString(loEFTIN.Rows[i2]["wa_accntnbr"]).Trim() + "," + Convert.ToString(loEFTIN.Rows[i2]["payer"]).Trim() + "," + type2 + "," + Convert.ToDouble(loEFTIN.Rows[i2]["tranamt"]).ToString().Trim());
                    i2++;
                }
                if (loEFTwrite != null)
                {
                    loEFTwrite.Close();
                }
                lcACTout = gcStempfolder + "/" + Convert.ToString(loCompanysetup.Rows[0]["businessactcode"]).Trim() + "CNf" + tdEnddate.ToString("yyMMdd") + "S.csv";
                loNewrow = ldt_GlobalEFTOut.NewRow();
                loNewrow["outputfilename"] = lcACTout;
                ldt_GlobalEFTOut.Rows.Add(loNewrow);
                loEFTwrite = new StreamWriter(lcACTout);
                loEFTwrite.WriteLine("UtilityBilling2100Credits2100Credits-DebitCodeMaster" + gdEnddate.ToString("MMddyyyy"));
                int i3 = 0;
                while (i3 <= loEFTIN.Rows.Count - 1)
                {
                    string type3 = "";
                    if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i3]["misc_1"]).Trim(), "CWB", false) == 0)
                    {
                        // Unlike the other four files, this one writes the raw CWB and CCB codes
                        // instead of WIRE and CHECK. CHB and unlisted codes still map to HEADER
                        // and CASH.
                        type3 = "CWB";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i3]["misc_1"]).Trim(), "CCB", false) == 0)
                    {
                        type3 = "CCB";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i3]["misc_1"]).Trim(), "CHB", false) == 0)
                    {
                        type3 = "HEADER";
                    }
                    else
                    {
                        type3 = "CASH";
                    }
                    loEFTwrite.WriteLine("," + Convert.ToString(loEFTIN.Rows[i3]["wa_accntnbr"]).Trim() + "," + Convert.ToString(loEFTIN.Rows[i3]["payer"]).Trim() + "," + type3 + "," + Convert.ToDouble(loEFTIN.Rows[i3]["tranamt"]).ToString().Trim());
                    i3++;
                }
                if (loEFTwrite != null)
                {
                    loEFTwrite.Close();
                }
                // lcEFTout is reused for the fifth, CHB-tagged file. The first file's path was
                // already stored in the returned table, so nothing is lost by overwriting the
                // variable.
                lcEFTout = gcStempfolder + "/" + Convert.ToString(loCompanysetup.Rows[0]["businessactcode"]).Trim() + "CHB" + tdEnddate.ToString("yyMMdd") + ".csv";
                // The writer is opened before the row is added. If the open throws, this path is
                // never recorded, although the table is discarded anyway since the catch returns
                // null.
                loEFTwrite = new StreamWriter(lcEFTout);

                loNewrow = ldt_GlobalEFTOut.NewRow();
                loNewrow["outputfilename"] = lcEFTout;
                ldt_GlobalEFTOut.Rows.Add(loNewrow);
                // This header is just "UtilityBilling" followed by the date, without the Credits
                // text used in the other four files.
                loEFTwrite.WriteLine("UtilityBilling" + gdEnddate.ToString("MMddyyyy"));
                int i4 = 0;
                while (i4 <= loEFTIN.Rows.Count - 1)
                {
                    string type4 = "";
                    if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i4]["misc_1"]).Trim(), "CWB", false) == 0)
                    {
                        type4 = "WIRE";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i4]["misc_1"]).Trim(), "CCB", false) == 0)
                    {
                        type4 = "CHECK";
                    }
                    else if (Operators.CompareString(Convert.ToString(loEFTIN.Rows[i4]["misc_1"]).Trim(), "CHB", false) == 0)
                    {
                        type4 = "HEADER";
                    }
                    else
                    {
                        type4 = "CASH";
                    }
                    loEFTwrite.WriteLine("," + Convert.ToString(loEFTIN.Rows[i4]["wa_accntnbr"]).Trim() + "," + Convert.ToString(loEFTIN.Rows[i4]["payer"]).Trim() + "," + type4 + "," + Convert.ToDouble(loEFTIN.Rows[i4]["tranamt"]).ToString().Trim());
                    i4++;
                }
                if (loEFTwrite != null)
                {
                    loEFTwrite.Close();
                }

                // Only the last writer reaches this Dispose; the earlier four were closed before
                // their variable was reassigned.
                if (loEFTwrite != null)
                {
                    loEFTwrite.Dispose();
                }
                // The connection is closed here, then disposed and nulled again in finally.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSQL = null;
                // The setup and input tables are emptied and disposed before returning. Only
                // ldt_GlobalEFTOut leaves the method, and the caller owns it.
                if (loCompanysetup != null)
                {
                    if (loCompanysetup.Rows != null)
                    {
                        loCompanysetup.Rows.Clear();
                    }
                }
                if (loCompanysetup != null)
                {
                    loCompanysetup.Dispose();
                }

                if (loEFTIN != null)
                {
                    if (loEFTIN.Rows != null)
                    {
                        loEFTIN.Rows.Clear();
                    }
                }
                if (loEFTIN != null)
                {
                    loEFTIN.Dispose();
                }


                return ldt_GlobalEFTOut;
            }
            catch (Exception oException)
            {
                int lnNdxstart = 0;
                if (Regex.IsMatch(oException.StackTrace, "line [1-9]?[0-9]*[0-9]"))
                {
                    if (Regex.Match(oException.StackTrace, "line [1-9]?[0-9]*[0-9]").Index > 0)
                    {
                        lnNdxstart = Convert.ToInt32(Regex.Match(oException.StackTrace, @":line (\d+)").Groups[1].Value);
                    }
                }
                // The text reads "on line number" followed by the method name and then the number,
                // such as "on line number ExportSCSIBank 119".
                loLdcommon.gcErrormessage = "Exception error " + oException.Message + Environment.NewLine + "on line number " + MethodInfo.GetCurrentMethod().Name + " " + lnNdxstart.ToString();
                // The error is logged with the firm number and user id held on the shared library
                // object.
                loLdcommon.WriteToErrorLog(MethodInfo.GetCurrentMethod().Name, oException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, "");
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Any files written before the exception stay on disk, but their paths are not
                // returned.
                return null;
            }
            finally
            {
                // The adapter created for the globaleftout query is disposed and cleared on every
                // path, including early returns where it may be null or left from an earlier call.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                // This runs unconditionally, so gcConn must not be null on entry. After the method
                // ends, callers must give loLdcommon a new connection before using it again.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
