#if Old2020
#pragma warning disable RS0030
#endif
using Oracle.ManagedDataAccess.Client;


using Resources;

using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace evlalia
{
    public partial class BrokerageReport : Business.BllDisposable
    {
        public DataTable Introbrokcompmth(string tcFirmfilter, DateTime tdStartdate, DateTime tdEnddate, string tcBranchFilter, string tcProductFilter, double tnFirstbrok, double tnSecondbrok, double tnThirdbrok, double tnFourthbrok, double tnFifthbrok, double tnSixthbrok, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcQueryStr = null;
            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "ERROR DURING CONNECTION TO DATABAE";
                    return null;
                }

                if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "ERROR : THIS UTILITY CAN NOT RUN ON CONSOLE ";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (tnFirstbrok == 0 && tnSecondbrok == 0 && tnThirdbrok == 0 && tnFourthbrok == 0 && tnFifthbrok == 0 && tnSixthbrok == 0)
                {
                    loLdcommon.gcErrormessage = "ERROR : PLEASE UPDATE ATLEAST ONE BROKERAGE CHARGE BEFORE REPORT GENERATION ";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                if (tnSecondbrok < tnFirstbrok)
                {
                    loLdcommon.gcErrormessage = "ERROR : The First Brokerage Slab should be greater than or equals to Second Brokerage Slab Value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (tnThirdbrok < tnSecondbrok)
                {
                    loLdcommon.gcErrormessage = "ERROR : The Second Brokerage Slab should be greater than or equals to Third Brokerage Slab Value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                if (tnFourthbrok < tnThirdbrok)
                {
                    loLdcommon.gcErrormessage = "ERROR : The Third Brokerage Slab should be greater than or equals to Fourth Brokerage Slab Value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (tnFifthbrok < tnFourthbrok)
                {
                    loLdcommon.gcErrormessage = "ERROR : The Fourth Brokerage Slab should be greater than or equals to Fifth Brokerage Slab Value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (tnSixthbrok < tnFifthbrok)
                {
                    loLdcommon.gcErrormessage = "ERROR : The Fifth Brokerage Slab should be greater than or equals to Sixth Brokerage Slab Value";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                DataTable loDatatbl = new DataTable();
                string SpaceString1 = "";
                string SpaceString2 = "";
                string SpaceString3 = "";
                string SpaceString4 = "";
                string SpaceString5 = "";
                string SpaceString6 = "";
                string SpaceString7 = "";
                string SpaceString8 = "";
                string SpaceString9 = "";

                if (tcFirmfilter.Trim() != string.Empty)
                {
                    SpaceString1 = SpaceString1 + StringTable.ReadString(641649) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(641698)) + StringTable.ReadString(31026);
                    SpaceString2 = SpaceString2 + StringTable.ReadString(769342) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769395)) + StringTable.ReadString(31026);
                    SpaceString3 = SpaceString3 + StringTable.ReadString(769446) + EscapeFilterList(tcFirmfilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769509)) + StringTable.ReadString(31026);
                }
                if (tcBranchFilter.Trim() != string.Empty)
                {
                    SpaceString4 = SpaceString4 + StringTable.ReadString(769726) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769767)) + StringTable.ReadString(31026);
                    SpaceString5 = SpaceString5 + StringTable.ReadString(769806) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769851)) + StringTable.ReadString(31026);
                    SpaceString6 = SpaceString6 + StringTable.ReadString(769894) + EscapeFilterList(tcBranchFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(769957)) + StringTable.ReadString(31026);
                }

                if (tcProductFilter.Trim() != string.Empty)
                {
                    SpaceString7 = SpaceString7 + StringTable.ReadString(395646) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(395697)) + StringTable.ReadString(5720);
                    SpaceString8 = SpaceString8 + StringTable.ReadString(650573) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1437552)) + StringTable.ReadString(5720);
                    SpaceString9 = SpaceString9 + StringTable.ReadString(1437603) + EscapeFilterList(tcProductFilter).Replace(StringTable.ReadString(30982), StringTable.ReadString(1437668)) + StringTable.ReadString(5720);
                }


                lcQueryStr = "";

                lcQueryStr += StringTable.ReadString(1457887);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1457962) + tnFirstbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1449217);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1457962) + tnSecondbrok.ToString() + StringTable.ReadString(5646);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1458055) + tnFirstbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1449625);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1457962) + tnThirdbrok.ToString() + StringTable.ReadString(365262);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1458154) + tnSecondbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1449850);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1457962) + tnFourthbrok.ToString() + StringTable.ReadString(365262);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1458154) + tnThirdbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1449986);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1457962) + tnFifthbrok.ToString() + StringTable.ReadString(365262);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1458154) + tnFourthbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1450122);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1457962) + tnSixthbrok.ToString() + StringTable.ReadString(365262);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1458154) + tnFifthbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1450262);
                lcQueryStr += StringTable.ReadString(588259);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1458245) + tnSixthbrok.ToString() + StringTable.ReadString(1449204);
                lcQueryStr += StringTable.ReadString(1449414);
                lcQueryStr += StringTable.ReadString(588561);
                lcQueryStr += StringTable.ReadString(779610);

                lcQueryStr += StringTable.ReadString(1458336);
                lcQueryStr += StringTable.ReadString(1165683);
                lcQueryStr += StringTable.ReadString(1458403);
                lcQueryStr += StringTable.ReadString(1458494);
                lcQueryStr += StringTable.ReadString(1458601);
                lcQueryStr += StringTable.ReadString(1458672);
                lcQueryStr += StringTable.ReadString(1439916);
                lcQueryStr += StringTable.ReadString(1458820);
                lcQueryStr += StringTable.ReadString(1458958);
                lcQueryStr += StringTable.ReadString(1311666);
                lcQueryStr += StringTable.ReadString(1459077);
                lcQueryStr += StringTable.ReadString(1459174);
                lcQueryStr += StringTable.ReadString(1459338);
                lcQueryStr += StringTable.ReadString(1447562);
                lcQueryStr += StringTable.ReadString(1459502);
                lcQueryStr = lcQueryStr + StringTable.ReadString(777646) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQueryStr = lcQueryStr + StringTable.ReadString(777723) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQueryStr = lcQueryStr + SpaceString1 + StringTable.ReadString(1452257);
                lcQueryStr = lcQueryStr + StringTable.ReadString(394833) + SpaceString4 + SpaceString7 + StringTable.ReadString(5646);

                lcQueryStr += StringTable.ReadString(753002);
                lcQueryStr += StringTable.ReadString(1459621);
                lcQueryStr += StringTable.ReadString(1459726);
                lcQueryStr += StringTable.ReadString(1459837);
                lcQueryStr += StringTable.ReadString(766228);
                lcQueryStr += StringTable.ReadString(1459967);
                lcQueryStr += StringTable.ReadString(1460046);
                lcQueryStr += StringTable.ReadString(1460107);
                lcQueryStr += StringTable.ReadString(764458);
                lcQueryStr += StringTable.ReadString(1460182);
                lcQueryStr += StringTable.ReadString(1460328);
                lcQueryStr += StringTable.ReadString(884255);
                lcQueryStr += StringTable.ReadString(1460449);
                lcQueryStr += StringTable.ReadString(1460544);
                lcQueryStr += StringTable.ReadString(1460667);
                lcQueryStr += StringTable.ReadString(1460746);
                lcQueryStr += StringTable.ReadString(1460962);
                lcQueryStr += StringTable.ReadString(1461067);
                lcQueryStr += StringTable.ReadString(1461116);
                lcQueryStr = lcQueryStr + StringTable.ReadString(784020) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQueryStr = lcQueryStr + StringTable.ReadString(784101) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQueryStr = lcQueryStr + SpaceString2 + StringTable.ReadString(5646);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1461243) + SpaceString5 + SpaceString8;

                lcQueryStr += StringTable.ReadString(1461344);
                lcQueryStr += StringTable.ReadString(1461437);
                lcQueryStr += StringTable.ReadString(1459726);
                lcQueryStr += StringTable.ReadString(1459837);
                lcQueryStr += StringTable.ReadString(766228);
                lcQueryStr += StringTable.ReadString(1461546);
                lcQueryStr += StringTable.ReadString(1460046);
                lcQueryStr += StringTable.ReadString(1460107);
                lcQueryStr += StringTable.ReadString(764458);
                lcQueryStr += StringTable.ReadString(1461629);
                lcQueryStr += StringTable.ReadString(1461763);
                lcQueryStr += StringTable.ReadString(884255);
                lcQueryStr += StringTable.ReadString(1460449);
                lcQueryStr += StringTable.ReadString(1461895);
                lcQueryStr += StringTable.ReadString(1461940);
                lcQueryStr += StringTable.ReadString(1462043);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1393884) + tdStartdate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQueryStr = lcQueryStr + StringTable.ReadString(1462191) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQueryStr = lcQueryStr + SpaceString3 + SpaceString6 + SpaceString9 + StringTable.ReadString(5646);

                lcQueryStr += StringTable.ReadString(1462280);
                lcQueryStr += StringTable.ReadString(1462385);
                lcQueryStr += StringTable.ReadString(1462482);
                lcQueryStr += StringTable.ReadString(1462591);
                lcQueryStr += StringTable.ReadString(766228);
                lcQueryStr += StringTable.ReadString(1462718);
                lcQueryStr += StringTable.ReadString(1460046);
                lcQueryStr += StringTable.ReadString(1462811);
                lcQueryStr += StringTable.ReadString(530225);
                lcQueryStr += StringTable.ReadString(1462906);
                lcQueryStr += StringTable.ReadString(1462985);
                lcQueryStr += StringTable.ReadString(1463062);
                lcQueryStr += StringTable.ReadString(530225);
                lcQueryStr += StringTable.ReadString(1463145);
                lcQueryStr += StringTable.ReadString(46884);
                lcQueryStr += StringTable.ReadString(1463208);
                lcQueryStr += StringTable.ReadString(1463287);
                lcQueryStr += StringTable.ReadString(1463330);
                lcQueryStr += StringTable.ReadString(1463369);
                lcQueryStr += StringTable.ReadString(1463410);
                lcQueryStr += StringTable.ReadString(1463451);
                lcQueryStr += StringTable.ReadString(1463496);
                lcQueryStr += StringTable.ReadString(1463547);
                lcQueryStr += StringTable.ReadString(1463594);
                lcQueryStr += StringTable.ReadString(1463643);
                lcQueryStr += StringTable.ReadString(1463692);
                lcQueryStr += StringTable.ReadString(1463739);
                lcQueryStr += StringTable.ReadString(1463788);


                loLdcommon.moDataadapter = new OracleDataAdapter(lcQueryStr, loLdcommon.gcConn);

                int lnResult = loLdcommon.moDataadapter.Fill(loDatatbl);

                loDatatbl.TableName = "Introbrokcompmth";

                loLdcommon.gcErrormessage = "Records found : " + loDatatbl.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                lcQueryStr = null;

                return loDatatbl.DefaultView.ToTable();
            }
            catch (Exception loErr)
            {
                string lcReportcode = string.Empty;
                if (Regex.IsMatch(loErr.StackTrace, @"(/[a-z/nb.cs:[0-9]+|.cs:[0-9]+]+)$"))
                {
                    if (Regex.Match(loErr.StackTrace, @"(/[a-z/nb.cs:[0-9]+|.cs:[0-9]+]+)$").Index > 0)
                        lcReportcode = Convert.ToString(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf(".cs", 0) + 6));
                }
                loLdcommon.gcErrormessage = "ERROR: " + loErr.Message + Environment.NewLine + "METHOD.: " + MethodBase.GetCurrentMethod().Name + " LINE NUM :  -" + lcReportcode;
                loLdcommon.WriteToErrorLog(StringTable.ReadString(1463834), loErr.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "", lcQueryStr);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                return null;
            }
            finally
            {
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }


        }

      

    }
}
#if Old2020
#pragma warning restore RS0030
#endif
