/*
 * Runs a holdings export for one firm inside a single Oracle transaction, reporting failures
 * through loLdcommon.gcErrormessage rather than by throwing. It first reads the firm's import
 * settings with a data adapter. It then calls one stored procedure to prepare holdings, once for
 * the current firm and possibly repeatedly for a selected firm. Finally it calls a
 * provider-specific export procedure that is given freshly generated file names, and hands those
 * names back through the out parameters only after a commit. The caller must pass an already open
 * gcConn; every path, including early returns, ends in the finally block, which disposes that
 * connection and sets it to null.
 */
using System;
using System.Collections;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Business;
using Resources;
using System.Text.RegularExpressions;

namespace Bradelin
{
    public partial class JournalExporter : Business.BllDisposable
    {
        public void getClientHolding(int tnAngleselection, int tnProductcontrol, int tnEntirecompanies, DateTime tdPoadate, int tnIgnoreFirmnumber, bool tlMarginacrosscompanies, bool tlPoastockacrosscompanies, int tnListboxitem, string tcSelectedFirmnumber, bool tlIgnoreprodr, string tcExportdatafor, int tnIgnoresales, int tnVarmargin, int tnDealermaster, int tnDealerFrontendcode, string tcVersioncontrol, int tnRegionsorting, int tnEntirestock, int tnTodelbenefit, int tnHaircut, int tnProductwise, int tnchkPoa, string tcExchOperation, string tcExchangecode, string tcBooktype, string tcGroupcode, string tcUtlfiledir, out string lcFirstGenericFile, out string lcSecondGenericFile, out string lcThirdGenericFile, out string lcFourthGenericFile, out string lcFifthGenericFile, out string lcSixthGenericFile, out string lcSeventhGenericFile, Ldcommon.ldclasslibrary loLdcommon, int tnProvider)
        {
            OracleCommand com = new OracleCommand();
            OracleTransaction trans = null;
            try
            {
                // All seven out parameters start empty, so any early return or caught exception
                // leaves the caller with empty file names rather than partial ones.
                lcFirstGenericFile = string.Empty;
                lcSecondGenericFile = string.Empty;
                lcThirdGenericFile = string.Empty;
                lcFourthGenericFile = string.Empty;
                lcFifthGenericFile = string.Empty;
                lcSixthGenericFile = string.Empty;
                lcSeventhGenericFile = string.Empty;
                // The connection is required to be open already. On this path it is not closed
                // here, but the finally block still disposes it and clears gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return;
                }
                // A 32-bit process on a 64-bit OS is rejected before any query runs.
                if (Environment.Is64BitOperatingSystem == true & Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return;
                }
                string lcfinalImportconsider = "";
                DataTable loDatatable = new DataTable();
                string lcsqlstring = "";
                // The settings query is assembled from string-table fragments, with gcFirmnumber
                // embedded directly in the SQL text, so only that firm's row is read.
                lcsqlstring = lcsqlstring + StringTable.ReadString(2067065);
                lcsqlstring = lcsqlstring + StringTable.ReadString(2067164);
                lcsqlstring = lcsqlstring + StringTable.ReadString(2067267);
                lcsqlstring = lcsqlstring + StringTable.ReadString(2067374);
                lcsqlstring = lcsqlstring + StringTable.ReadString(2067491);
                lcsqlstring = lcsqlstring + StringTable.ReadString(2067572) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcsqlstring,loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // Only the first row is used. An empty result stops the run with its own message
                // (the else branch below), separate from the message for empty import fields.
                if (loDatatable != null && loDatatable.Rows.Count > 0)
                {
                    // Both import fields must be non-empty, or the run stops here. The final import
                    // setting becomes lcfinalImportconsider, which the procedure calls get.
                    if (!string.IsNullOrEmpty(loDatatable.Rows[0][StringTable.ReadString(2067661)].ToString()) && !string.IsNullOrEmpty(loDatatable.Rows[0][StringTable.ReadString(2067680)].ToString()))
                    {
                        string lcstring1Import = loDatatable.Rows[0][StringTable.ReadString(2067661)].ToString();
                        string lcstring2Import = loDatatable.Rows[0][StringTable.ReadString(2067680)].ToString();
                        // Convert.ToInt32 throws on a DBNull or non-numeric value, which sends
                        // control to the catch block instead of returning through an error
                        // message.
                        int lnmaximumConsideration = Convert.ToInt32(loDatatable.Rows[0][StringTable.ReadString(2067701)]);
                        lcfinalImportconsider = loDatatable.Rows[0][StringTable.ReadString(2067724)].ToString();
                    }
                    else
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(2067753);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (loDatatable != null)
                        { loDatatable.Dispose(); } loDatatable = null;
                        return;
                    }
                }
                else
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(2067874);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loDatatable != null)
                    { loDatatable.Dispose(); } loDatatable = null;
                    return;
                }
                {
                    // Every procedure call below shares this transaction and the single
                    // OracleCommand, so one failure rolls back all earlier calls.
                    trans = loLdcommon.gcConn.BeginTransaction();
                    string lcUtlfiledir = tcUtlfiledir;
                    // The incoming tnAngleselection is always overwritten: product control 1 gives
                    // 100, any other value gives 10. The loop below sets it again.
                    if (tnProductcontrol == 1)
                    {
                        tnAngleselection = 100;
                    }
                    else
                    {
                        tnAngleselection = 10;
                    }
                    int tnTransferdp = 0;
                    string tcFinancialyear = string.Empty;
                    string tcCurrentyear = string.Empty;
                    string tcImportconsider = StringTable.ReadString(2067961) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    string tcFinaltonilimport = StringTable.ReadString(619754);
                    int lnModify = 0;
                    string lcStringParameter = "";
                    // Each argument is a prefix from the string table joined to its value.
                    // lcfinalImportconsider fills two slots. The financial-year and current-year
                    // values are still empty strings here, and the date is formatted with a
                    // string-table pattern.
                    ArrayList args1 = new ArrayList() { StringTable.ReadString(2068004) + tnAngleselection.ToString(), StringTable.ReadString(2068065) + tnTransferdp.ToString(), StringTable.ReadString(2068130) + loLdcommon.gcFirmnumber, StringTable.ReadString(2068183) + loLdcommon.gcFinancialyear, StringTable.ReadString(2068242) + lcfinalImportconsider, StringTable.ReadString(2068295) + lcfinalImportconsider, StringTable.ReadString(2068346) + tdPoadate.ToString(StringTable.ReadString(39517)), StringTable.ReadString(2068393) + tcFinancialyear, StringTable.ReadString(2068446) + tcCurrentyear, StringTable.ReadString(2068505) + tcFinaltonilimport, StringTable.ReadString(2068572) + lnModify.ToString() };
                    lcStringParameter = loLdcommon.LD_ExecProcedure(StringTable.ReadString(2068635), args1, 0, com, trans, loLdcommon);
                    // Success is judged only by the first two characters of the returned text. A
                    // reply shorter than two characters makes Substring throw, which goes to the
                    // catch block.
                    if (lcStringParameter.Substring(0, 2) != StringTable.ReadString(502244))
                    {
                        loLdcommon.gcErrormessage = lcStringParameter;
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            trans.Rollback();
                            loLdcommon.gcConn.Close();
                        }
                        com.Dispose();
                        return;
                    }
                    // Parameters are cleared so the next LD_ExecProcedure call on the same command
                    // does not carry over the previous call's parameters.
                    com.Parameters.Clear();
                    // This extra pass runs only when not exporting all companies and at least one
                    // of the cross-company flags is set.
                    if (tnEntirecompanies == 0 && (tlMarginacrosscompanies | tlPoastockacrosscompanies))
                    {
                        int k = 1;
                        // Because this is a do-while loop, it runs at least once even if
                        // tnListboxitem is 0 or negative. With tnListboxitem 3, k takes the values
                        // 1, 2 and 3, giving three calls, all with the same selected firm.
                        do
                        {
                            if (tcSelectedFirmnumber.Trim() != null)
                            {
                                // The clause is appended on every pass, so tcImportconsider grows
                                // by one copy of the selected firm per iteration.
                                tcImportconsider = tcImportconsider + StringTable.ReadString(2068670) + tcSelectedFirmnumber + StringTable.ReadString(375);
                            }
                            // Angle selection here depends on both flags: product control 1 gives
                            // 50 or 40, and otherwise 5 or 4, with the higher value used when
                            // tlIgnoreprodr is true.
                            if (tnProductcontrol == 1)
                            {
                                if (tlIgnoreprodr == true)
                                {
                                    tnAngleselection = 50;
                                }
                                else
                                {
                                    tnAngleselection = 40;
                                }
                            }
                            else if (tlIgnoreprodr == true)
                            {
                                tnAngleselection = 5;
                            }
                            else
                            {
                                tnAngleselection = 4;
                            }
                            string args2 = tcSelectedFirmnumber;
                            tnTransferdp = 0;
                            lnModify = 0;
                            ArrayList args1_1 = new ArrayList() { StringTable.ReadString(2068004) + tnAngleselection.ToString(), StringTable.ReadString(2068065) + tnTransferdp.ToString(), StringTable.ReadString(2068130) + args2, StringTable.ReadString(2068183) + loLdcommon.gcFinancialyear, StringTable.ReadString(2068242) + lcfinalImportconsider, StringTable.ReadString(2068295) + lcfinalImportconsider, StringTable.ReadString(2068346) + tdPoadate.ToString(StringTable.ReadString(39517)), StringTable.ReadString(2068393) + tcFinancialyear, StringTable.ReadString(2068446) + tcCurrentyear, StringTable.ReadString(2068505) + tcFinaltonilimport, StringTable.ReadString(2068572) + lnModify.ToString() };
                            lcStringParameter = loLdcommon.LD_ExecProcedure(StringTable.ReadString(2068635), args1_1, 0, com, trans, loLdcommon);
                            if (lcStringParameter.Substring(0, 2) != StringTable.ReadString(502244))
                            {
                                loLdcommon.gcErrormessage = lcStringParameter;
                                if (loLdcommon.gcConn.State == ConnectionState.Open)
                                {
                                    trans.Rollback();
                                    loLdcommon.gcConn.Close();
                                }
                                com.Dispose();
                                return;
                            }
                            com.Parameters.Clear();
                            k += 1;
                        } while (k <= tnListboxitem);
                    }
                    // The string-table suffix closes the accumulated tcImportconsider text before
                    // it is passed to the provider-5 procedure.
                    tcImportconsider += StringTable.ReadString(5720);
                    string lcfirstGenericFile = string.Empty;
                    string lcsecondGenericFile = string.Empty;
                    string lcthirdGenericFile = string.Empty;
                    string lcfourthGenericFile = string.Empty;
                    string lcfifthGenericFile = string.Empty;
                    string lcsixthGenericFile = string.Empty;
                    string lcseventhGenericFile = string.Empty;
                    string lcVariablename = tcExportdatafor;
                    int tnVarMargin = tnVarmargin;
                    int tnDealerMaster = tnDealermaster;
                    int tDealerFrontendCode = tnDealerFrontendcode;
                    int tnExporttype = tnProductcontrol;
                    string tcVersion = tcVersioncontrol;
                    DateTime ldDatetime = DateTime.ParseExact(DateTime.Now.ToString(StringTable.ReadString(435)), StringTable.ReadString(435), new CultureInfo(StringTable.ReadString(2068717)));
                    int tnBillrate = 0;
                    string tnscripname = StringTable.ReadString(5646);
                    string lcSelectedFirmnumber = StringTable.ReadString(5646);
                    int tnDeductins = tnProductwise;
                    int tnDummy = 0;
                    // tnDummy is the inverse of tnEntirecompanies: 1 gives 0, and any other value
                    // gives 1.
                    if (tnEntirecompanies == 1)
                    {
                        tnDummy = 0;
                    }
                    else
                    {
                        tnDummy = 1;
                    }
                    ArrayList lcStringParameter1 = new ArrayList();
                    // Provider 2 generates three file names and passes 15 arguments. Provider 5
                    // generates seven names and passes 25 arguments, in the fixed order the
                    // procedure expects.
                    if (tnProvider == 2)
                    {
                        // Each number is between 1 and 999999, and the names are not checked
                        // against each other or against existing files, so two names can collide.
                        lcfirstGenericFile = StringTable.ReadString(2068728) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                        lcsecondGenericFile = StringTable.ReadString(2068744) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                        lcthirdGenericFile = StringTable.ReadString(2068751) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                        ArrayList args1_2 = new ArrayList() { StringTable.ReadString(2068130) + loLdcommon.gcFirmnumber, StringTable.ReadString(2068183) + loLdcommon.gcFinancialyear, StringTable.ReadString(2068786) + lcUtlfiledir, StringTable.ReadString(2068845) + lcVariablename, StringTable.ReadString(2068904) + lcfirstGenericFile, StringTable.ReadString(2068961) + lcsecondGenericFile, StringTable.ReadString(2069020) + lcthirdGenericFile, StringTable.ReadString(2069476) + tcExchangecode, StringTable.ReadString(2069525) + tcBooktype, StringTable.ReadString(2069574) + tcGroupcode, StringTable.ReadString(2069631) + tnDealerMaster.ToString(), StringTable.ReadString(2069688) + tDealerFrontendCode.ToString(), StringTable.ReadString(2069757) + tcVersion, StringTable.ReadString(2069818) + tnExporttype.ToString(), StringTable.ReadString(2069879) + tnVarMargin.ToString() };
                        lcStringParameter = loLdcommon.LD_ExecProcedure(StringTable.ReadString(2070192), args1_2, 0, com, trans, loLdcommon);
                    }
                    else
                    {
                        // For any provider other than 2 or 5, no export procedure runs.
                        // lcStringParameter still holds the last successful reply, so the check
                        // below passes, the transaction commits, and all out parameters come back
                        // empty.
                        if (tnProvider == 5)
                        {
                            lcfirstGenericFile = StringTable.ReadString(2068728) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            lcsecondGenericFile = StringTable.ReadString(2068744) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            lcthirdGenericFile = StringTable.ReadString(2068751) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            lcfourthGenericFile = StringTable.ReadString(2068758) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            lcfifthGenericFile = StringTable.ReadString(2068765) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            lcsixthGenericFile = StringTable.ReadString(2068772) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            lcseventhGenericFile = StringTable.ReadString(2068779) + random.Next(1, 1000000).ToString() + StringTable.ReadString(2068735);
                            // The positions returned by Add are not used. Only the order of the
                            // entries matters, because it sets the argument order.
                            lcStringParameter1.Add(StringTable.ReadString(2068130) + loLdcommon.gcFirmnumber);
                            int srt = lcStringParameter1.Add(StringTable.ReadString(2068183) + loLdcommon.gcFinancialyear);
                            lcStringParameter1.Add(StringTable.ReadString(2068786) + lcUtlfiledir);
                            int srt1 = lcStringParameter1.Add(StringTable.ReadString(2068845) + lcVariablename);
                            int sff = lcStringParameter1.Add(StringTable.ReadString(2068904) + lcfirstGenericFile);
                            int sf2 = lcStringParameter1.Add(StringTable.ReadString(2068961) + lcsecondGenericFile);
                            int sf3 = lcStringParameter1.Add(StringTable.ReadString(2069020) + lcthirdGenericFile);
                            lcStringParameter1.Add(StringTable.ReadString(2069069) + lcfourthGenericFile);
                            lcStringParameter1.Add(StringTable.ReadString(2069122) + lcfifthGenericFile);
                            int sf4 = lcStringParameter1.Add(StringTable.ReadString(2069177) + tnscripname);
                            int sx4 = lcStringParameter1.Add(StringTable.ReadString(2069230) + tnDummy.ToString());
                            int sy = lcStringParameter1.Add(StringTable.ReadString(2069293) + tnBillrate.ToString());
                            int sx2 = lcStringParameter1.Add(StringTable.ReadString(2069362) + tcImportconsider);
                            int sx3 = lcStringParameter1.Add(StringTable.ReadString(2069415) + lcSelectedFirmnumber);
                            int sh = lcStringParameter1.Add(StringTable.ReadString(2069476) + tcExchangecode);
                            int shx = lcStringParameter1.Add(StringTable.ReadString(2069525) + tcBooktype);
                            lcStringParameter1.Add(StringTable.ReadString(2069574) + tcGroupcode);
                            int ss8 = lcStringParameter1.Add(StringTable.ReadString(2069631) + tnDealerMaster.ToString());
                            int ss = lcStringParameter1.Add(StringTable.ReadString(2069688) + tDealerFrontendCode.ToString());
                            int s91 = lcStringParameter1.Add(StringTable.ReadString(2069757) + tcVersion);
                            lcStringParameter1.Add(StringTable.ReadString(2069818) + tnExporttype.ToString());
                            int s9 = lcStringParameter1.Add(StringTable.ReadString(2069879) + tnVarMargin.ToString());
                            lcStringParameter1.Add(StringTable.ReadString(2069930) + tnDeductins.ToString());
                            int shm = lcStringParameter1.Add(StringTable.ReadString(2069991) + lcsixthGenericFile);
                            lcStringParameter1.Add(StringTable.ReadString(2070054) + lcseventhGenericFile);
                            lcStringParameter = loLdcommon.LD_ExecProcedure(StringTable.ReadString(2070111), lcStringParameter1, 0, com, trans, loLdcommon);
                        }
                    }
                    // This single check covers whichever export procedure ran, using the same
                    // two-character success test as the earlier calls.
                    if (lcStringParameter.Substring(0, 2) != StringTable.ReadString(502244))
                    {
                        loLdcommon.gcErrormessage = lcStringParameter;
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            trans.Rollback();
                            loLdcommon.gcConn.Close();
                        }
                        com.Dispose();
                        return;
                    }
                    // The generated names are copied to the out parameters only after a successful
                    // commit, so the caller never receives names from a rolled-back run.
                    trans.Commit();
                    lcFirstGenericFile = lcfirstGenericFile;
                    lcSecondGenericFile = lcsecondGenericFile;
                    lcThirdGenericFile = lcthirdGenericFile;
                    lcFourthGenericFile = lcfourthGenericFile;
                    lcFifthGenericFile = lcfifthGenericFile;
                    lcSixthGenericFile = lcsixthGenericFile;
                    lcSeventhGenericFile = lcseventhGenericFile;
                    // The connection is closed here, and then disposed and nulled in the finally
                    // block.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (trans != null)
                    { trans.Dispose(); } trans = null;

                    if (loDatatable != null)
                    { if (loDatatable.Rows != null) loDatatable.Rows.Clear(); } if (loDatatable != null) { loDatatable.Dispose(); }
                }
            }
            catch (Exception le)
            {
                string lcOnErrorGoToStuff = string.Empty;
                // A location fragment is taken from the stack trace only when the pattern matches
                // past its first character. Reading starts six characters after the position of
                // the second string-table marker.
                if (Regex.IsMatch(le.StackTrace, StringTable.ReadString(12078)))
                {
                    if (Regex.Match(le.StackTrace, StringTable.ReadString(12078)).Index > 0)
                        lcOnErrorGoToStuff = Convert.ToString(le.StackTrace.Substring(le.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                }
                // The error message combines the exception text, the current method name and any
                // extracted location. It is then written to the error log together with the firm
                // number.
                loLdcommon.gcErrormessage = StringTable.ReadString(12102) + le.Message + System.Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcOnErrorGoToStuff;
                loLdcommon.WriteToErrorLog(StringTable.ReadString(2070269), le.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.ReadString(5646), "");
                lcFirstGenericFile = string.Empty;
                lcSecondGenericFile = string.Empty;
                lcThirdGenericFile = string.Empty;
                lcFourthGenericFile = string.Empty;
                lcFifthGenericFile = string.Empty;
                lcSixthGenericFile = string.Empty;
                lcSeventhGenericFile = string.Empty;
                // Rollback is attempted only while the transaction still reports a connection,
                // which is not the case after it has already been committed or rolled back.
                if (trans != null)
                {
                    if (trans.Connection != null)
                    { trans.Rollback(); }
                }
                if (com != null)
                { com.Dispose(); }
                return;
            }
            finally
            {
                // This block runs on every exit, including the early returns before the
                // transaction starts. It always leaves gcConn null, so a later call needs a newly
                // assigned open connection.
                if (loLdcommon.moDataadapter != null)
                { loLdcommon.moDataadapter.Dispose(); }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
