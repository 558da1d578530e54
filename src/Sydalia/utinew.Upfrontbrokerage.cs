using System;
using System.Data;

namespace Sydalia
{
    /// <summary>
    /// Contains financial utilities.
    /// </summary>
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// to generate up front brokerage sales report
        /// </summary>
        /// <param name="tdStartdate">comparision start date</param>
        /// <param name="tdEnddate">comparision end date</param>
        /// <param name="loLdcommon">connection instance</param>
        /// <returns>a DataTable object with up front brokerage sales report data</returns>
        public DataTable Upfrontbrokerage(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon)
        {

#if TC64bit
#else
            if (Environment.Is64BitOperatingSystem)
            {//64 bit system
                if (Environment.Is64BitProcess == false)
                {
                    //32 bit executable running on 64 bit system
                    loLdcommon.gcErrormessage = "Run as 64 Bit process. Goto properties and set target platform to Any CPU and rebuild the project";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                    return null;
                }
            }
#endif

            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Conenction is closed";
                return null;
            }

            string lcSql = string.Empty;
            string lcBranchlist = string.Empty;
            string lcSubbrachlist = string.Empty;

            try
            {
                //GROUPS
                if (loLdcommon.gcBranchid.Substring(0, 1) == "2" && loLdcommon.gcBranchid != "20000")
                {
                    if (loLdcommon.gnSubho == 1)
                    {
                        int i;
                        lcBranchlist = " and ldeal.dlgbranch in (";
                        for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                        {
                            lcBranchlist = lcBranchlist + "'" + loLdcommon.gaSubbranchho[i] + "',";
                            if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                            {
                                if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                {
                                    lcBranchlist = lcBranchlist + Resources.StringTable.ReadString(13149);
                                }
                                else
                                {
                                    lcBranchlist = lcBranchlist + "'')";
                                    break;
                                }
                            }
                            else
                            {
                                lcBranchlist = lcBranchlist + "'')";
                            }
                        }

                        if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                        {
                            i = 0;
                            lcSubbrachlist = lcSubbrachlist + " and ldeal.dlgbranch in (";
                            for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                            {
                                if (loLdcommon.gnFamilyfilter == 1)
                                {
                                    lcSubbrachlist = lcSubbrachlist + " ldfml.dfmlcode='" + loLdcommon.gaSubbranchcode[i] + "',";
                                }
                                else if (loLdcommon.gnSubFamilyfilter == 1)
                                {
                                    lcSubbrachlist = lcSubbrachlist + " ldsbfm.dsfmlcode='" + loLdcommon.gaSubbranchcode[i] + "',";
                                }
                                else if (loLdcommon.gnDealerfilter == 1)
                                {
                                    lcSubbrachlist = lcSubbrachlist + " ldeal.dlgcode='" + loLdcommon.gaSubbranchcode[i] + "',";
                                }
                                else if (loLdcommon.gnCurDealerfilter == 1)
                                {
                                    lcSubbrachlist = lcSubbrachlist + " cm.dlgcode='" + loLdcommon.gaSubbranchcode[i] + "',";
                                }
                                else if (loLdcommon.gnTeamleaderfilter == 1)
                                {
                                    lcSubbrachlist = lcSubbrachlist + " tam.dlgcode='" + loLdcommon.gaSubbranchcode[i] + "',";
                                }
                                else if (loLdcommon.gnIntroducerfilter == 1)
                                {
                                    lcSubbrachlist = lcSubbrachlist + " intr.dlgcode='" + loLdcommon.gaSubbranchcode[i] + "',";
                                }
                                else
                                {
                                    lcSubbrachlist = lcSubbrachlist + " (case when ldeal.dlgtype = 'D' then ldeal.dlgcode else cm.dlgcode end)='" + loLdcommon.gaSubbranchcode[i] + "',";

                                }

                                if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                    {
                                        lcSubbrachlist = lcSubbrachlist + Resources.StringTable.ReadString(13149);
                                    }
                                    else
                                    {
                                        lcSubbrachlist = lcSubbrachlist + "'')";
                                        break;
                                    }
                                }
                                else
                                {
                                    lcSubbrachlist = lcSubbrachlist + "'')";
                                }
                            }
                        }
                    }
                    else
                    {
                        lcBranchlist = " and ldeal.dlgbranch = '" + loLdcommon.gcBranchcode + "'";
                    }
                }

                string lcFirmnumber = (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''");
                string lcFinancialyear = (loLdcommon.gcFinancialyear ?? string.Empty).Replace("'", "''");

                lcSql = string.Empty;
                lcSql = lcSql + Resources.StringTable.ReadString(436570);
                lcSql = lcSql + Resources.StringTable.ReadString(436619);
                lcSql = lcSql + Resources.StringTable.ReadString(436710);
                lcSql = lcSql + Resources.StringTable.ReadString(436840);
                lcSql = lcSql + Resources.StringTable.ReadString(436955);
                lcSql = lcSql + Resources.StringTable.ReadString(326273);
                lcSql = lcSql + Resources.StringTable.ReadString(437070);
                lcSql = lcSql + Resources.StringTable.ReadString(437163) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(437252);
                lcSql = lcSql + Resources.StringTable.ReadString(437289);
                lcSql = lcSql + Resources.StringTable.ReadString(437443);
                lcSql = lcSql + Resources.StringTable.ReadString(437514);
                lcSql = lcSql + Resources.StringTable.ReadString(75930);
                lcSql = lcSql + Resources.StringTable.ReadString(437652);
                lcSql = lcSql + Resources.StringTable.ReadString(437844);
                lcSql = lcSql + Resources.StringTable.ReadString(438046);
                lcSql = lcSql + Resources.StringTable.ReadString(438190);
                lcSql = lcSql + Resources.StringTable.ReadString(438390);
                lcSql = lcSql + Resources.StringTable.ReadString(438588);
                lcSql = lcSql + Resources.StringTable.ReadString(438792);
                lcSql = lcSql + Resources.StringTable.ReadString(438936);
                lcSql = lcSql + Resources.StringTable.ReadString(439142);
                lcSql = lcSql + Resources.StringTable.ReadString(439221);
                lcSql = lcSql + Resources.StringTable.ReadString(79345);
                lcSql = lcSql + Resources.StringTable.ReadString(439292);
                lcSql = lcSql + Resources.StringTable.ReadString(439484);
                lcSql = lcSql + Resources.StringTable.ReadString(439680);
                lcSql = lcSql + Resources.StringTable.ReadString(439822);
                lcSql = lcSql + Resources.StringTable.ReadString(440016);
                lcSql = lcSql + Resources.StringTable.ReadString(440212);
                lcSql = lcSql + Resources.StringTable.ReadString(440408);
                lcSql = lcSql + Resources.StringTable.ReadString(440544);
                lcSql = lcSql + Resources.StringTable.ReadString(440732);
                lcSql = lcSql + Resources.StringTable.ReadString(440809);
                lcSql = lcSql + Resources.StringTable.ReadString(170793);
                lcSql = lcSql + Resources.StringTable.ReadString(172944);
                lcSql = lcSql + Resources.StringTable.ReadString(440928);
                lcSql = lcSql + Resources.StringTable.ReadString(326273);
                lcSql = lcSql + Resources.StringTable.ReadString(441015);
                lcSql = lcSql + Resources.StringTable.ReadString(441110) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(437252);
                lcSql = lcSql + Resources.StringTable.ReadString(441199);
                lcSql = lcSql + Resources.StringTable.ReadString(441345);
                lcSql = lcSql + Resources.StringTable.ReadString(441440) + tdEnddate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(437252);
                lcSql = lcSql + Resources.StringTable.ReadString(441523);
                lcSql = lcSql + Resources.StringTable.ReadString(441657);
                lcSql = lcSql + Resources.StringTable.ReadString(437443);
                lcSql = lcSql + Resources.StringTable.ReadString(437514);
                lcSql = lcSql + Resources.StringTable.ReadString(75930);
                lcSql = lcSql + Resources.StringTable.ReadString(437652);
                lcSql = lcSql + Resources.StringTable.ReadString(437844);
                lcSql = lcSql + Resources.StringTable.ReadString(438046);
                lcSql = lcSql + Resources.StringTable.ReadString(438190);
                lcSql = lcSql + Resources.StringTable.ReadString(438390);
                lcSql = lcSql + Resources.StringTable.ReadString(441801);
                lcSql = lcSql + Resources.StringTable.ReadString(438792);
                lcSql = lcSql + Resources.StringTable.ReadString(438936);
                lcSql = lcSql + Resources.StringTable.ReadString(439142);
                lcSql = lcSql + Resources.StringTable.ReadString(439221);
                lcSql = lcSql + Resources.StringTable.ReadString(75930);
                lcSql = lcSql + Resources.StringTable.ReadString(442009);
                lcSql = lcSql + Resources.StringTable.ReadString(442207);
                lcSql = lcSql + Resources.StringTable.ReadString(442405);
                lcSql = lcSql + Resources.StringTable.ReadString(442543);
                lcSql = lcSql + Resources.StringTable.ReadString(438390);
                lcSql = lcSql + Resources.StringTable.ReadString(442739);
                lcSql = lcSql + Resources.StringTable.ReadString(442937);
                lcSql = lcSql + Resources.StringTable.ReadString(443075);
                lcSql = lcSql + Resources.StringTable.ReadString(439142);
                lcSql = lcSql + Resources.StringTable.ReadString(443271);
                lcSql = lcSql + Resources.StringTable.ReadString(326746);
                lcSql = lcSql + Resources.StringTable.ReadString(443388);
                lcSql = lcSql + Resources.StringTable.ReadString(443445);
                lcSql = lcSql + Resources.StringTable.ReadString(443532);
                lcSql = lcSql + Resources.StringTable.ReadString(443591);
                lcSql = lcSql + Resources.StringTable.ReadString(443678);
                lcSql = lcSql + Resources.StringTable.ReadString(443828);
                lcSql = lcSql + Resources.StringTable.ReadString(443974);
                lcSql = lcSql + Resources.StringTable.ReadString(444160) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(65816);
                lcSql = lcSql + Resources.StringTable.ReadString(444217) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(444286);
                lcSql = lcSql + Resources.StringTable.ReadString(444422) + tdEnddate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(65816);
                lcSql = lcSql + Resources.StringTable.ReadString(444505);
                lcSql = lcSql + Resources.StringTable.ReadString(444582);
                lcSql = lcSql + Resources.StringTable.ReadString(444659);
                lcSql = lcSql + Resources.StringTable.ReadString(444736);
                lcSql = lcSql + Resources.StringTable.ReadString(444813);
                lcSql = lcSql + Resources.StringTable.ReadString(444896);
                lcSql = lcSql + Resources.StringTable.ReadString(444993);
                lcSql = lcSql + Resources.StringTable.ReadString(445076);
                lcSql = lcSql + Resources.StringTable.ReadString(445151);
                lcSql = lcSql + Resources.StringTable.ReadString(445228);
                lcSql = lcSql + Resources.StringTable.ReadString(445317);
                lcSql = lcSql + Resources.StringTable.ReadString(445406);
                lcSql = lcSql + Resources.StringTable.ReadString(445479);
                lcSql = lcSql + Resources.StringTable.ReadString(445586);
                lcSql = lcSql + Resources.StringTable.ReadString(445689);
                lcSql = lcSql + Resources.StringTable.ReadString(445794);
                lcSql = lcSql + Resources.StringTable.ReadString(445835);
                lcSql = lcSql + Resources.StringTable.ReadString(436710);
                lcSql = lcSql + Resources.StringTable.ReadString(445930);
                lcSql = lcSql + Resources.StringTable.ReadString(446053);
                lcSql = lcSql + Resources.StringTable.ReadString(326273);
                lcSql = lcSql + Resources.StringTable.ReadString(446174);
                lcSql = lcSql + Resources.StringTable.ReadString(446269) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(446356);
                lcSql = lcSql + Resources.StringTable.ReadString(446399);
                lcSql = lcSql + Resources.StringTable.ReadString(446551);
                lcSql = lcSql + Resources.StringTable.ReadString(446620);
                lcSql = lcSql + Resources.StringTable.ReadString(446760);
                lcSql = lcSql + Resources.StringTable.ReadString(446847);
                lcSql = lcSql + Resources.StringTable.ReadString(447057);
                lcSql = lcSql + Resources.StringTable.ReadString(447267);
                lcSql = lcSql + Resources.StringTable.ReadString(446847);
                lcSql = lcSql + Resources.StringTable.ReadString(447491);
                lcSql = lcSql + Resources.StringTable.ReadString(447643);
                lcSql = lcSql + Resources.StringTable.ReadString(447865);
                lcSql = lcSql + Resources.StringTable.ReadString(447057);
                lcSql = lcSql + Resources.StringTable.ReadString(448075);
                lcSql = lcSql + Resources.StringTable.ReadString(447865);
                lcSql = lcSql + Resources.StringTable.ReadString(447491);
                lcSql = lcSql + Resources.StringTable.ReadString(447643);
                lcSql = lcSql + Resources.StringTable.ReadString(448295);
                lcSql = lcSql + Resources.StringTable.ReadString(448390);
                lcSql = lcSql + Resources.StringTable.ReadString(448481);
                lcSql = lcSql + Resources.StringTable.ReadString(379304);
                lcSql = lcSql + Resources.StringTable.ReadString(446760);
                lcSql = lcSql + Resources.StringTable.ReadString(446847);
                lcSql = lcSql + Resources.StringTable.ReadString(447057);
                lcSql = lcSql + Resources.StringTable.ReadString(448635);
                lcSql = lcSql + Resources.StringTable.ReadString(448853);
                lcSql = lcSql + Resources.StringTable.ReadString(446847);
                lcSql = lcSql + Resources.StringTable.ReadString(447491);
                lcSql = lcSql + Resources.StringTable.ReadString(448995);
                lcSql = lcSql + Resources.StringTable.ReadString(448853);
                lcSql = lcSql + Resources.StringTable.ReadString(447865);
                lcSql = lcSql + Resources.StringTable.ReadString(447057);
                lcSql = lcSql + Resources.StringTable.ReadString(449211);
                lcSql = lcSql + Resources.StringTable.ReadString(448853);
                lcSql = lcSql + Resources.StringTable.ReadString(447865);
                lcSql = lcSql + Resources.StringTable.ReadString(447491);
                lcSql = lcSql + Resources.StringTable.ReadString(449429);
                lcSql = lcSql + Resources.StringTable.ReadString(448853);
                lcSql = lcSql + Resources.StringTable.ReadString(449645);
                lcSql = lcSql + Resources.StringTable.ReadString(448390);
                lcSql = lcSql + Resources.StringTable.ReadString(449732);
                lcSql = lcSql + Resources.StringTable.ReadString(449872);
                lcSql = lcSql + Resources.StringTable.ReadString(168315);
                lcSql = lcSql + Resources.StringTable.ReadString(449939);
                lcSql = lcSql + Resources.StringTable.ReadString(440928);
                lcSql = lcSql + Resources.StringTable.ReadString(326273);
                lcSql = lcSql + Resources.StringTable.ReadString(449992);
                lcSql = lcSql + Resources.StringTable.ReadString(450089) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(446356);
                lcSql = lcSql + Resources.StringTable.ReadString(450176);
                lcSql = lcSql + Resources.StringTable.ReadString(450326);
                lcSql = lcSql + Resources.StringTable.ReadString(450423) + tdEnddate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(446356);
                lcSql = lcSql + Resources.StringTable.ReadString(450504);
                lcSql = lcSql + Resources.StringTable.ReadString(450636);
                lcSql = lcSql + Resources.StringTable.ReadString(450778);
                lcSql = lcSql + Resources.StringTable.ReadString(450859);
                lcSql = lcSql + Resources.StringTable.ReadString(451011);
                lcSql = lcSql + Resources.StringTable.ReadString(451104);
                lcSql = lcSql + Resources.StringTable.ReadString(451326);
                lcSql = lcSql + Resources.StringTable.ReadString(451548);
                lcSql = lcSql + Resources.StringTable.ReadString(451104);
                lcSql = lcSql + Resources.StringTable.ReadString(451784);
                lcSql = lcSql + Resources.StringTable.ReadString(451948);
                lcSql = lcSql + Resources.StringTable.ReadString(452182);
                lcSql = lcSql + Resources.StringTable.ReadString(451326);
                lcSql = lcSql + Resources.StringTable.ReadString(451548);
                lcSql = lcSql + Resources.StringTable.ReadString(452182);
                lcSql = lcSql + Resources.StringTable.ReadString(451784);
                lcSql = lcSql + Resources.StringTable.ReadString(451948);
                lcSql = lcSql + Resources.StringTable.ReadString(452404);
                lcSql = lcSql + Resources.StringTable.ReadString(452509);
                lcSql = lcSql + Resources.StringTable.ReadString(452614);
                lcSql = lcSql + Resources.StringTable.ReadString(452780);
                lcSql = lcSql + Resources.StringTable.ReadString(452863);
                lcSql = lcSql + Resources.StringTable.ReadString(452964);
                lcSql = lcSql + Resources.StringTable.ReadString(453188);
                lcSql = lcSql + Resources.StringTable.ReadString(453412);
                lcSql = lcSql + Resources.StringTable.ReadString(453644);
                lcSql = lcSql + Resources.StringTable.ReadString(452964);
                lcSql = lcSql + Resources.StringTable.ReadString(453800);
                lcSql = lcSql + Resources.StringTable.ReadString(453966);
                lcSql = lcSql + Resources.StringTable.ReadString(453644);
                lcSql = lcSql + Resources.StringTable.ReadString(454196);
                lcSql = lcSql + Resources.StringTable.ReadString(453188);
                lcSql = lcSql + Resources.StringTable.ReadString(454420);
                lcSql = lcSql + Resources.StringTable.ReadString(453644);
                lcSql = lcSql + Resources.StringTable.ReadString(454196);
                lcSql = lcSql + Resources.StringTable.ReadString(453800);
                lcSql = lcSql + Resources.StringTable.ReadString(454652);
                lcSql = lcSql + Resources.StringTable.ReadString(453644);
                lcSql = lcSql + Resources.StringTable.ReadString(454882);
                lcSql = lcSql + Resources.StringTable.ReadString(454983);
                lcSql = lcSql + Resources.StringTable.ReadString(455090);
                lcSql = lcSql + Resources.StringTable.ReadString(455242);
                lcSql = lcSql + Resources.StringTable.ReadString(168315);
                lcSql = lcSql + Resources.StringTable.ReadString(455323);
                lcSql = lcSql + Resources.StringTable.ReadString(443445);
                lcSql = lcSql + Resources.StringTable.ReadString(455386);
                lcSql = lcSql + Resources.StringTable.ReadString(443591);
                lcSql = lcSql + Resources.StringTable.ReadString(455453);
                lcSql = lcSql + Resources.StringTable.ReadString(455607);
                lcSql = lcSql + Resources.StringTable.ReadString(443974);
                lcSql = lcSql + Resources.StringTable.ReadString(444160) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(65816);
                lcSql = lcSql + Resources.StringTable.ReadString(455757) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(455830);
                lcSql = lcSql + Resources.StringTable.ReadString(455970) + tdEnddate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(65816);
                lcSql = lcSql + Resources.StringTable.ReadString(456057);
                lcSql = lcSql + Resources.StringTable.ReadString(456138);
                lcSql = lcSql + Resources.StringTable.ReadString(456225);
                lcSql = lcSql + Resources.StringTable.ReadString(456312);
                lcSql = lcSql + Resources.StringTable.ReadString(456403);
                lcSql = lcSql + Resources.StringTable.ReadString(456496);
                lcSql = lcSql + Resources.StringTable.ReadString(456589);
                lcSql = lcSql + Resources.StringTable.ReadString(456690);
                lcSql = lcSql + Resources.StringTable.ReadString(456769);
                lcSql = lcSql + Resources.StringTable.ReadString(445479);
                lcSql = lcSql + Resources.StringTable.ReadString(456846);
                lcSql = lcSql + Resources.StringTable.ReadString(445689);
                lcSql = lcSql + Resources.StringTable.ReadString(456949);
                lcSql = lcSql + Resources.StringTable.ReadString(457008);
                lcSql = lcSql + Resources.StringTable.ReadString(457178);
                lcSql = lcSql + Resources.StringTable.ReadString(457352);
                lcSql = lcSql + Resources.StringTable.ReadString(457514);
                lcSql = lcSql + Resources.StringTable.ReadString(457676);
                lcSql = lcSql + Resources.StringTable.ReadString(457876);
                lcSql = lcSql + Resources.StringTable.ReadString(458080);
                lcSql = lcSql + Resources.StringTable.ReadString(458139);
                lcSql = lcSql + Resources.StringTable.ReadString(458224);
                lcSql = lcSql + Resources.StringTable.ReadString(458351);
                lcSql = lcSql + Resources.StringTable.ReadString(458487);
                lcSql = lcSql + Resources.StringTable.ReadString(458619);
                lcSql = lcSql + Resources.StringTable.ReadString(458676);
                lcSql = lcSql + Resources.StringTable.ReadString(458769);
                lcSql = lcSql + Resources.StringTable.ReadString(458953);
                lcSql = lcSql + Resources.StringTable.ReadString(459123);
                lcSql = lcSql + Resources.StringTable.ReadString(459180);
                lcSql = lcSql + Resources.StringTable.ReadString(459247);
                lcSql = lcSql + Resources.StringTable.ReadString(459352);
                lcSql = lcSql + Resources.StringTable.ReadString(459449);
                lcSql = lcSql + Resources.StringTable.ReadString(459522);
                lcSql = lcSql + Resources.StringTable.ReadString(459589);
                lcSql = lcSql + Resources.StringTable.ReadString(459694);
                lcSql = lcSql + Resources.StringTable.ReadString(459791);
                lcSql = lcSql + Resources.StringTable.ReadString(459858) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(459921);
                lcSql = lcSql + Resources.StringTable.ReadString(459988) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(65816);
                lcSql = lcSql + Resources.StringTable.ReadString(460059);
                lcSql = lcSql + Resources.StringTable.ReadString(460130);
                lcSql = lcSql + Resources.StringTable.ReadString(460241);
                lcSql = lcSql + Resources.StringTable.ReadString(303133);
                lcSql = lcSql + Resources.StringTable.ReadString(460332);
                lcSql = lcSql + Resources.StringTable.ReadString(460407);
                lcSql = lcSql + Resources.StringTable.ReadString(303066);
                lcSql = lcSql + Resources.StringTable.ReadString(460484);
                lcSql = lcSql + Resources.StringTable.ReadString(460555);
                lcSql = lcSql + Resources.StringTable.ReadString(460634);
                lcSql = lcSql + Resources.StringTable.ReadString(460713);
                lcSql = lcSql + Resources.StringTable.ReadString(460816);
                lcSql = lcSql + Resources.StringTable.ReadString(460911);
                lcSql = lcSql + Resources.StringTable.ReadString(461006);
                lcSql = lcSql + Resources.StringTable.ReadString(461125);
                lcSql = lcSql + Resources.StringTable.ReadString(461287);
                lcSql = lcSql + Resources.StringTable.ReadString(461445);
                lcSql = lcSql + Resources.StringTable.ReadString(461556);
                lcSql = lcSql + Resources.StringTable.ReadString(461671);
                lcSql = lcSql + Resources.StringTable.ReadString(461801);
                lcSql = lcSql + Resources.StringTable.ReadString(461914);
                lcSql = lcSql + Resources.StringTable.ReadString(462031);
                lcSql = lcSql + Resources.StringTable.ReadString(462152);
                lcSql = lcSql + Resources.StringTable.ReadString(462189);
                lcSql = lcSql + Resources.StringTable.ReadString(462314);
                lcSql = lcSql + Resources.StringTable.ReadString(161903);
                lcSql = lcSql + Resources.StringTable.ReadString(462480);
                lcSql = lcSql + Resources.StringTable.ReadString(462603);
                lcSql = lcSql + Resources.StringTable.ReadString(462314);
                lcSql = lcSql + Resources.StringTable.ReadString(462714);
                lcSql = lcSql + Resources.StringTable.ReadString(161860);
                lcSql = lcSql + Resources.StringTable.ReadString(462821);
                lcSql = lcSql + Resources.StringTable.ReadString(462981);
                lcSql = lcSql + Resources.StringTable.ReadString(463104);
                lcSql = lcSql + Resources.StringTable.ReadString(463143);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(463210);
                lcSql = lcSql + Resources.StringTable.ReadString(463325);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(8631);
                lcSql = lcSql + Resources.StringTable.ReadString(463724);
                lcSql = lcSql + Resources.StringTable.ReadString(463757);
                lcSql = lcSql + Resources.StringTable.ReadString(463816);
                lcSql = lcSql + Resources.StringTable.ReadString(463893);
                lcSql = lcSql + Resources.StringTable.ReadString(464059);
                lcSql = lcSql + Resources.StringTable.ReadString(186893);
                lcSql = lcSql + Resources.StringTable.ReadString(464265);
                lcSql = lcSql + Resources.StringTable.ReadString(464429);
                lcSql = lcSql + Resources.StringTable.ReadString(464059);
                lcSql = lcSql + Resources.StringTable.ReadString(464581);
                lcSql = lcSql + Resources.StringTable.ReadString(79862);
                lcSql = lcSql + Resources.StringTable.ReadString(464729);
                lcSql = lcSql + Resources.StringTable.ReadString(464929);
                lcSql = lcSql + Resources.StringTable.ReadString(465095);
                lcSql = lcSql + Resources.StringTable.ReadString(74556);
                lcSql = lcSql + Resources.StringTable.ReadString(465190);
                lcSql = lcSql + Resources.StringTable.ReadString(465332);
                lcSql = lcSql + Resources.StringTable.ReadString(465480);
                lcSql = lcSql + Resources.StringTable.ReadString(465559);
                lcSql = lcSql + Resources.StringTable.ReadString(465727);
                lcSql = lcSql + Resources.StringTable.ReadString(380006);
                lcSql = lcSql + Resources.StringTable.ReadString(465935);
                lcSql = lcSql + Resources.StringTable.ReadString(466101);
                lcSql = lcSql + Resources.StringTable.ReadString(465727);
                lcSql = lcSql + Resources.StringTable.ReadString(466255);
                lcSql = lcSql + Resources.StringTable.ReadString(77196);
                lcSql = lcSql + Resources.StringTable.ReadString(466405);
                lcSql = lcSql + Resources.StringTable.ReadString(466607);
                lcSql = lcSql + Resources.StringTable.ReadString(466777);
                lcSql = lcSql + Resources.StringTable.ReadString(143497);
                lcSql = lcSql + Resources.StringTable.ReadString(409939);
                lcSql = lcSql + Resources.StringTable.ReadString(143564);
                lcSql = lcSql + Resources.StringTable.ReadString(172895);
                lcSql = lcSql + Resources.StringTable.ReadString(172944);
                lcSql = lcSql + Resources.StringTable.ReadString(62332);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(466911);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(463210);
                lcSql = lcSql + Resources.StringTable.ReadString(463325);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(8631);
                lcSql = lcSql + Resources.StringTable.ReadString(463724);
                lcSql = lcSql + Resources.StringTable.ReadString(466956);
                lcSql = lcSql + Resources.StringTable.ReadString(467013);
                lcSql = lcSql + Resources.StringTable.ReadString(467088);
                lcSql = lcSql + Resources.StringTable.ReadString(467252);
                lcSql = lcSql + Resources.StringTable.ReadString(188894);
                lcSql = lcSql + Resources.StringTable.ReadString(467456);
                lcSql = lcSql + Resources.StringTable.ReadString(467618);
                lcSql = lcSql + Resources.StringTable.ReadString(467252);
                lcSql = lcSql + Resources.StringTable.ReadString(467768);
                lcSql = lcSql + Resources.StringTable.ReadString(188813);
                lcSql = lcSql + Resources.StringTable.ReadString(467914);
                lcSql = lcSql + Resources.StringTable.ReadString(468112);
                lcSql = lcSql + Resources.StringTable.ReadString(468274);
                lcSql = lcSql + Resources.StringTable.ReadString(74556);
                lcSql = lcSql + Resources.StringTable.ReadString(468367);
                lcSql = lcSql + Resources.StringTable.ReadString(465332);
                lcSql = lcSql + Resources.StringTable.ReadString(465480);
                lcSql = lcSql + Resources.StringTable.ReadString(465559);
                lcSql = lcSql + Resources.StringTable.ReadString(468507);
                lcSql = lcSql + Resources.StringTable.ReadString(380006);
                lcSql = lcSql + Resources.StringTable.ReadString(465935);
                lcSql = lcSql + Resources.StringTable.ReadString(466101);
                lcSql = lcSql + Resources.StringTable.ReadString(468507);
                lcSql = lcSql + Resources.StringTable.ReadString(466255);
                lcSql = lcSql + Resources.StringTable.ReadString(77196);
                lcSql = lcSql + Resources.StringTable.ReadString(466405);
                lcSql = lcSql + Resources.StringTable.ReadString(466607);
                lcSql = lcSql + Resources.StringTable.ReadString(468715);
                lcSql = lcSql + Resources.StringTable.ReadString(143497);
                lcSql = lcSql + Resources.StringTable.ReadString(379373);
                lcSql = lcSql + Resources.StringTable.ReadString(224188);
                lcSql = lcSql + Resources.StringTable.ReadString(172895);
                lcSql = lcSql + Resources.StringTable.ReadString(168366);
                lcSql = lcSql + Resources.StringTable.ReadString(62332);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(468806);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(468851);
                lcSql = lcSql + Resources.StringTable.ReadString(468964);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(407488);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(469061);
                lcSql = lcSql + Resources.StringTable.ReadString(469116);
                lcSql = lcSql + Resources.StringTable.ReadString(469189);
                lcSql = lcSql + Resources.StringTable.ReadString(469351);
                lcSql = lcSql + Resources.StringTable.ReadString(176074);
                lcSql = lcSql + Resources.StringTable.ReadString(469553);
                lcSql = lcSql + Resources.StringTable.ReadString(469713);
                lcSql = lcSql + Resources.StringTable.ReadString(469351);
                lcSql = lcSql + Resources.StringTable.ReadString(469861);
                lcSql = lcSql + Resources.StringTable.ReadString(75851);
                lcSql = lcSql + Resources.StringTable.ReadString(470005);
                lcSql = lcSql + Resources.StringTable.ReadString(468112);
                lcSql = lcSql + Resources.StringTable.ReadString(470201);
                lcSql = lcSql + Resources.StringTable.ReadString(260609);
                lcSql = lcSql + Resources.StringTable.ReadString(470292);
                lcSql = lcSql + Resources.StringTable.ReadString(470422);
                lcSql = lcSql + Resources.StringTable.ReadString(78324);
                lcSql = lcSql + Resources.StringTable.ReadString(470560);
                lcSql = lcSql + Resources.StringTable.ReadString(470718);
                lcSql = lcSql + Resources.StringTable.ReadString(319660);
                lcSql = lcSql + Resources.StringTable.ReadString(470916);
                lcSql = lcSql + Resources.StringTable.ReadString(471072);
                lcSql = lcSql + Resources.StringTable.ReadString(470718);
                lcSql = lcSql + Resources.StringTable.ReadString(471216);
                lcSql = lcSql + Resources.StringTable.ReadString(471356);
                lcSql = lcSql + Resources.StringTable.ReadString(471431);
                lcSql = lcSql + Resources.StringTable.ReadString(471623);
                lcSql = lcSql + Resources.StringTable.ReadString(471781);
                lcSql = lcSql + Resources.StringTable.ReadString(471862);
                lcSql = lcSql + Resources.StringTable.ReadString(471919);
                lcSql = lcSql + Resources.StringTable.ReadString(261129);
                lcSql = lcSql + Resources.StringTable.ReadString(2290);
                lcSql = lcSql + Resources.StringTable.ReadString(29643);
                lcSql = lcSql + Resources.StringTable.ReadString(62332);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(471982);
                lcSql = lcSql + Resources.StringTable.ReadString(472027);
                lcSql = lcSql + Resources.StringTable.ReadString(472066);
                lcSql = lcSql + Resources.StringTable.ReadString(472193);
                lcSql = lcSql + Resources.StringTable.ReadString(338294);
                lcSql = lcSql + Resources.StringTable.ReadString(472361);
                lcSql = lcSql + Resources.StringTable.ReadString(472486);
                lcSql = lcSql + Resources.StringTable.ReadString(472193);
                lcSql = lcSql + Resources.StringTable.ReadString(472599);
                lcSql = lcSql + Resources.StringTable.ReadString(220907);
                lcSql = lcSql + Resources.StringTable.ReadString(472708);
                lcSql = lcSql + Resources.StringTable.ReadString(462981);
                lcSql = lcSql + Resources.StringTable.ReadString(463104);
                lcSql = lcSql + Resources.StringTable.ReadString(472870);
                lcSql = lcSql + Resources.StringTable.ReadString(472933);
                lcSql = lcSql + Resources.StringTable.ReadString(473014);
                lcSql = lcSql + Resources.StringTable.ReadString(473184);
                lcSql = lcSql + Resources.StringTable.ReadString(448390);
                lcSql = lcSql + Resources.StringTable.ReadString(473394);
                lcSql = lcSql + Resources.StringTable.ReadString(473562);
                lcSql = lcSql + Resources.StringTable.ReadString(473184);
                lcSql = lcSql + Resources.StringTable.ReadString(473718);
                lcSql = lcSql + Resources.StringTable.ReadString(254706);
                lcSql = lcSql + Resources.StringTable.ReadString(473870);
                lcSql = lcSql + Resources.StringTable.ReadString(474074);
                lcSql = lcSql + Resources.StringTable.ReadString(474242);
                lcSql = lcSql + Resources.StringTable.ReadString(474426);
                lcSql = lcSql + Resources.StringTable.ReadString(474566);
                lcSql = lcSql + Resources.StringTable.ReadString(474762) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(84841);
                lcSql = lcSql + Resources.StringTable.ReadString(474885);
                lcSql = lcSql + Resources.StringTable.ReadString(475057);
                lcSql = lcSql + Resources.StringTable.ReadString(193803);
                lcSql = lcSql + Resources.StringTable.ReadString(475269);
                lcSql = lcSql + Resources.StringTable.ReadString(475439);
                lcSql = lcSql + Resources.StringTable.ReadString(475057);
                lcSql = lcSql + Resources.StringTable.ReadString(475597);
                lcSql = lcSql + Resources.StringTable.ReadString(475751);
                lcSql = lcSql + Resources.StringTable.ReadString(475840);
                lcSql = lcSql + Resources.StringTable.ReadString(476046);
                lcSql = lcSql + Resources.StringTable.ReadString(476218);
                lcSql = lcSql + Resources.StringTable.ReadString(67687);
                lcSql = lcSql + Resources.StringTable.ReadString(199823);
                lcSql = lcSql + Resources.StringTable.ReadString(476313);
                lcSql = lcSql + Resources.StringTable.ReadString(476376);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(463210);
                lcSql = lcSql + Resources.StringTable.ReadString(463325);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(8631);
                lcSql = lcSql + Resources.StringTable.ReadString(463724);
                lcSql = lcSql + Resources.StringTable.ReadString(463757);
                lcSql = lcSql + Resources.StringTable.ReadString(463816);
                lcSql = lcSql + Resources.StringTable.ReadString(463893);
                lcSql = lcSql + Resources.StringTable.ReadString(464059);
                lcSql = lcSql + Resources.StringTable.ReadString(186893);
                lcSql = lcSql + Resources.StringTable.ReadString(464265);
                lcSql = lcSql + Resources.StringTable.ReadString(464429);
                lcSql = lcSql + Resources.StringTable.ReadString(464059);
                lcSql = lcSql + Resources.StringTable.ReadString(464581);
                lcSql = lcSql + Resources.StringTable.ReadString(79862);
                lcSql = lcSql + Resources.StringTable.ReadString(464729);
                lcSql = lcSql + Resources.StringTable.ReadString(464929);
                lcSql = lcSql + Resources.StringTable.ReadString(465095);
                lcSql = lcSql + Resources.StringTable.ReadString(74556);
                lcSql = lcSql + Resources.StringTable.ReadString(465190);
                lcSql = lcSql + Resources.StringTable.ReadString(465332);
                lcSql = lcSql + Resources.StringTable.ReadString(465480);
                lcSql = lcSql + Resources.StringTable.ReadString(465559);
                lcSql = lcSql + Resources.StringTable.ReadString(465727);
                lcSql = lcSql + Resources.StringTable.ReadString(380006);
                lcSql = lcSql + Resources.StringTable.ReadString(465935);
                lcSql = lcSql + Resources.StringTable.ReadString(466101);
                lcSql = lcSql + Resources.StringTable.ReadString(465727);
                lcSql = lcSql + Resources.StringTable.ReadString(466255);
                lcSql = lcSql + Resources.StringTable.ReadString(77196);
                lcSql = lcSql + Resources.StringTable.ReadString(466405);
                lcSql = lcSql + Resources.StringTable.ReadString(466607);
                lcSql = lcSql + Resources.StringTable.ReadString(466777);
                lcSql = lcSql + Resources.StringTable.ReadString(143497);
                lcSql = lcSql + Resources.StringTable.ReadString(409939);
                lcSql = lcSql + Resources.StringTable.ReadString(143564);
                lcSql = lcSql + Resources.StringTable.ReadString(172895);
                lcSql = lcSql + Resources.StringTable.ReadString(172944);
                lcSql = lcSql + Resources.StringTable.ReadString(62332);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(476437);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(463210);
                lcSql = lcSql + Resources.StringTable.ReadString(463325);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(8631);
                lcSql = lcSql + Resources.StringTable.ReadString(463724);
                lcSql = lcSql + Resources.StringTable.ReadString(466956);
                lcSql = lcSql + Resources.StringTable.ReadString(467013);
                lcSql = lcSql + Resources.StringTable.ReadString(467088);
                lcSql = lcSql + Resources.StringTable.ReadString(467252);
                lcSql = lcSql + Resources.StringTable.ReadString(188894);
                lcSql = lcSql + Resources.StringTable.ReadString(467456);
                lcSql = lcSql + Resources.StringTable.ReadString(467618);
                lcSql = lcSql + Resources.StringTable.ReadString(467252);
                lcSql = lcSql + Resources.StringTable.ReadString(467768);
                lcSql = lcSql + Resources.StringTable.ReadString(188813);
                lcSql = lcSql + Resources.StringTable.ReadString(467914);
                lcSql = lcSql + Resources.StringTable.ReadString(468112);
                lcSql = lcSql + Resources.StringTable.ReadString(468274);
                lcSql = lcSql + Resources.StringTable.ReadString(74556);
                lcSql = lcSql + Resources.StringTable.ReadString(468367);
                lcSql = lcSql + Resources.StringTable.ReadString(465332);
                lcSql = lcSql + Resources.StringTable.ReadString(465480);
                lcSql = lcSql + Resources.StringTable.ReadString(465559);
                lcSql = lcSql + Resources.StringTable.ReadString(468507);
                lcSql = lcSql + Resources.StringTable.ReadString(380006);
                lcSql = lcSql + Resources.StringTable.ReadString(465935);
                lcSql = lcSql + Resources.StringTable.ReadString(466101);
                lcSql = lcSql + Resources.StringTable.ReadString(468507);
                lcSql = lcSql + Resources.StringTable.ReadString(466255);
                lcSql = lcSql + Resources.StringTable.ReadString(77196);
                lcSql = lcSql + Resources.StringTable.ReadString(466405);
                lcSql = lcSql + Resources.StringTable.ReadString(466607);
                lcSql = lcSql + Resources.StringTable.ReadString(468715);
                lcSql = lcSql + Resources.StringTable.ReadString(143497);
                lcSql = lcSql + Resources.StringTable.ReadString(379373);
                lcSql = lcSql + Resources.StringTable.ReadString(224188);
                lcSql = lcSql + Resources.StringTable.ReadString(172895);
                lcSql = lcSql + Resources.StringTable.ReadString(168366);
                lcSql = lcSql + Resources.StringTable.ReadString(62332);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(476466);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(468851);
                lcSql = lcSql + Resources.StringTable.ReadString(468964);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(407488);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(469061);
                lcSql = lcSql + Resources.StringTable.ReadString(469116);
                lcSql = lcSql + Resources.StringTable.ReadString(469189);
                lcSql = lcSql + Resources.StringTable.ReadString(469351);
                lcSql = lcSql + Resources.StringTable.ReadString(176074);
                lcSql = lcSql + Resources.StringTable.ReadString(469553);
                lcSql = lcSql + Resources.StringTable.ReadString(469713);
                lcSql = lcSql + Resources.StringTable.ReadString(469351);
                lcSql = lcSql + Resources.StringTable.ReadString(469861);
                lcSql = lcSql + Resources.StringTable.ReadString(75851);
                lcSql = lcSql + Resources.StringTable.ReadString(470005);
                lcSql = lcSql + Resources.StringTable.ReadString(468112);
                lcSql = lcSql + Resources.StringTable.ReadString(470201);
                lcSql = lcSql + Resources.StringTable.ReadString(260609);
                lcSql = lcSql + Resources.StringTable.ReadString(470292);
                lcSql = lcSql + Resources.StringTable.ReadString(470422);
                lcSql = lcSql + Resources.StringTable.ReadString(78324);
                lcSql = lcSql + Resources.StringTable.ReadString(470560);
                lcSql = lcSql + Resources.StringTable.ReadString(470718);
                lcSql = lcSql + Resources.StringTable.ReadString(319660);
                lcSql = lcSql + Resources.StringTable.ReadString(470916);
                lcSql = lcSql + Resources.StringTable.ReadString(471072);
                lcSql = lcSql + Resources.StringTable.ReadString(470718);
                lcSql = lcSql + Resources.StringTable.ReadString(471216);
                lcSql = lcSql + Resources.StringTable.ReadString(471356);
                lcSql = lcSql + Resources.StringTable.ReadString(471431);
                lcSql = lcSql + Resources.StringTable.ReadString(471623);
                lcSql = lcSql + Resources.StringTable.ReadString(471781);
                lcSql = lcSql + Resources.StringTable.ReadString(471862);
                lcSql = lcSql + Resources.StringTable.ReadString(471919);
                lcSql = lcSql + Resources.StringTable.ReadString(261129);
                lcSql = lcSql + Resources.StringTable.ReadString(2290);
                lcSql = lcSql + Resources.StringTable.ReadString(29643);
                lcSql = lcSql + Resources.StringTable.ReadString(62332);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(476495);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(476556);
                lcSql = lcSql + Resources.StringTable.ReadString(476704);
                lcSql = lcSql + Resources.StringTable.ReadString(476803);
                lcSql = lcSql + Resources.StringTable.ReadString(476920);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(476959);
                lcSql = lcSql + Resources.StringTable.ReadString(476998);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(476556);
                lcSql = lcSql + Resources.StringTable.ReadString(476704);
                lcSql = lcSql + Resources.StringTable.ReadString(476803);
                lcSql = lcSql + Resources.StringTable.ReadString(477057);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(477201);
                lcSql = lcSql + Resources.StringTable.ReadString(477314);
                lcSql = lcSql + Resources.StringTable.ReadString(477439);
                lcSql = lcSql + Resources.StringTable.ReadString(477486);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(463210);
                lcSql = lcSql + Resources.StringTable.ReadString(463325);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(477557) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(477658);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(257423);
                lcSql = lcSql + Resources.StringTable.ReadString(477802);
                lcSql = lcSql + Resources.StringTable.ReadString(477960);
                lcSql = lcSql + Resources.StringTable.ReadString(478104);
                lcSql = lcSql + Resources.StringTable.ReadString(478234);
                lcSql = lcSql + Resources.StringTable.ReadString(161860);
                lcSql = lcSql + Resources.StringTable.ReadString(478388);
                lcSql = lcSql + Resources.StringTable.ReadString(478530);
                lcSql = lcSql + Resources.StringTable.ReadString(477439);
                lcSql = lcSql + Resources.StringTable.ReadString(478664);
                lcSql = lcSql + Resources.StringTable.ReadString(478695);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(478754);
                lcSql = lcSql + Resources.StringTable.ReadString(478904);
                lcSql = lcSql + Resources.StringTable.ReadString(479005);
                lcSql = lcSql + Resources.StringTable.ReadString(479124);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(479270);
                lcSql = lcSql + Resources.StringTable.ReadString(477314);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(479385);
                lcSql = lcSql + Resources.StringTable.ReadString(479424);
                lcSql = lcSql + Resources.StringTable.ReadString(479551);
                lcSql = lcSql + Resources.StringTable.ReadString(479662);
                lcSql = lcSql + Resources.StringTable.ReadString(479830) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(479939);
                lcSql = lcSql + Resources.StringTable.ReadString(220907);
                lcSql = lcSql + Resources.StringTable.ReadString(220952);
                lcSql = lcSql + Resources.StringTable.ReadString(480095);
                lcSql = lcSql + Resources.StringTable.ReadString(480271);
                lcSql = lcSql + Resources.StringTable.ReadString(480433);
                lcSql = lcSql + Resources.StringTable.ReadString(480581);
                lcSql = lcSql + Resources.StringTable.ReadString(142084);
                lcSql = lcSql + Resources.StringTable.ReadString(480753);
                lcSql = lcSql + Resources.StringTable.ReadString(480913);
                lcSql = lcSql + Resources.StringTable.ReadString(481069);
                lcSql = lcSql + Resources.StringTable.ReadString(384313);
                lcSql = lcSql + Resources.StringTable.ReadString(481148);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(478754);
                lcSql = lcSql + Resources.StringTable.ReadString(476704);
                lcSql = lcSql + Resources.StringTable.ReadString(476803);
                lcSql = lcSql + Resources.StringTable.ReadString(6469);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(481211);
                lcSql = lcSql + Resources.StringTable.ReadString(481351);
                lcSql = lcSql + Resources.StringTable.ReadString(481458);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(481575);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(463210);
                lcSql = lcSql + Resources.StringTable.ReadString(468964);
                lcSql = lcSql + Resources.StringTable.ReadString(463424);
                lcSql = lcSql + Resources.StringTable.ReadString(463580) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(6469);
                lcSql = lcSql + Resources.StringTable.ReadString(463724);
                lcSql = lcSql + Resources.StringTable.ReadString(2038);
                lcSql = lcSql + Resources.StringTable.ReadString(481650);
                lcSql = lcSql + Resources.StringTable.ReadString(481810);
                lcSql = lcSql + Resources.StringTable.ReadString(481923);
                lcSql = lcSql + Resources.StringTable.ReadString(338294);
                lcSql = lcSql + Resources.StringTable.ReadString(220907);
                lcSql = lcSql + Resources.StringTable.ReadString(482055);
                lcSql = lcSql + Resources.StringTable.ReadString(482215);
                lcSql = lcSql + Resources.StringTable.ReadString(482379);
                lcSql = lcSql + Resources.StringTable.ReadString(339019);
                lcSql = lcSql + Resources.StringTable.ReadString(482511);
                lcSql = lcSql + Resources.StringTable.ReadString(482550);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(478754);
                lcSql = lcSql + Resources.StringTable.ReadString(478904);
                lcSql = lcSql + Resources.StringTable.ReadString(479005);
                lcSql = lcSql + Resources.StringTable.ReadString(8631);
                lcSql = lcSql + Resources.StringTable.ReadString(463724);
                lcSql = lcSql + Resources.StringTable.ReadString(482613);
                lcSql = lcSql + Resources.StringTable.ReadString(482763);
                lcSql = lcSql + Resources.StringTable.ReadString(482890);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(479385);
                lcSql = lcSql + Resources.StringTable.ReadString(483030);
                lcSql = lcSql + Resources.StringTable.ReadString(479551);
                lcSql = lcSql + Resources.StringTable.ReadString(479662);
                lcSql = lcSql + Resources.StringTable.ReadString(483157) + tdStartdate.ToString("dd/MMM/yyyy") + Resources.StringTable.ReadString(463679);
                lcSql = lcSql + Resources.StringTable.ReadString(338294);
                lcSql = lcSql + Resources.StringTable.ReadString(220907);
                lcSql = lcSql + Resources.StringTable.ReadString(220952);
                lcSql = lcSql + Resources.StringTable.ReadString(480095);
                lcSql = lcSql + Resources.StringTable.ReadString(483270);
                lcSql = lcSql + Resources.StringTable.ReadString(480433);
                lcSql = lcSql + Resources.StringTable.ReadString(483400);
                lcSql = lcSql + Resources.StringTable.ReadString(142084);
                lcSql = lcSql + Resources.StringTable.ReadString(483465);
                lcSql = lcSql + Resources.StringTable.ReadString(483641);
                lcSql = lcSql + Resources.StringTable.ReadString(483821);
                lcSql = lcSql + Resources.StringTable.ReadString(483961);
                lcSql = lcSql + Resources.StringTable.ReadString(384313);
                lcSql = lcSql + Resources.StringTable.ReadString(484034);
                lcSql = lcSql + Resources.StringTable.ReadString(7741);
                lcSql = lcSql + Resources.StringTable.ReadString(478754);
                lcSql = lcSql + Resources.StringTable.ReadString(478904);
                lcSql = lcSql + Resources.StringTable.ReadString(479005);
                lcSql = lcSql + Resources.StringTable.ReadString(484101);
                lcSql = lcSql + Resources.StringTable.ReadString(220180);
                lcSql = lcSql + Resources.StringTable.ReadString(484142);
                lcSql = lcSql + Resources.StringTable.ReadString(484259);
                lcSql = lcSql + Resources.StringTable.ReadString(484399);
                lcSql = lcSql + Resources.StringTable.ReadString(466870);
                lcSql = lcSql + Resources.StringTable.ReadString(484567);
                lcSql = lcSql + Resources.StringTable.ReadString(484634);
                lcSql = lcSql + Resources.StringTable.ReadString(484753);
                lcSql = lcSql + Resources.StringTable.ReadString(484842);
                lcSql = lcSql + Resources.StringTable.ReadString(484917) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(485022);
                lcSql = lcSql + Resources.StringTable.ReadString(485194);
                lcSql = lcSql + Resources.StringTable.ReadString(485360);
                lcSql = lcSql + Resources.StringTable.ReadString(485512);
                lcSql = lcSql + Resources.StringTable.ReadString(485571) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(485640);
                lcSql = lcSql + Resources.StringTable.ReadString(485765) + loLdcommon.gnFinancialyear.ToString() + Resources.StringTable.ReadString(5646);
                lcSql = lcSql + Resources.StringTable.ReadString(485840);
                lcSql = lcSql + Resources.StringTable.ReadString(485917);
                lcSql = lcSql + Resources.StringTable.ReadString(162686);
                lcSql = lcSql + Resources.StringTable.ReadString(486073) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(486144);
                lcSql = lcSql + Resources.StringTable.ReadString(486271);
                lcSql = lcSql + Resources.StringTable.ReadString(486386) + lcFirmnumber + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(486487) + lcFinancialyear + Resources.StringTable.ReadString(375);
                lcSql = lcSql + Resources.StringTable.ReadString(486580);

                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSql, loLdcommon.gcConn);

                DataTable loDatatble = new DataTable();
                loLdcommon.moDataadapter.Fill(loDatatble);
                if (loDatatble.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Exists";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                    loDatatble?.Dispose();
                    return null;
                }

                loLdcommon.gcErrormessage = "Total Rows in the Datatable : " + loDatatble.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                lcSql = null;

                return loDatatble;

            }
            catch (Exception ex)
            {
                int row = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line")) { if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line").Index > 0) { row = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(Resources.StringTable.ReadString(12089), 0) + 6)); } }
                loLdcommon.gcErrormessage = Resources.StringTable.ReadString(12102) + ex.Message + Environment.NewLine + "Error in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "row no: " + row;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); };
                return null;
            }
            finally
            {
                loLdcommon.moDataadapter?.Dispose(); loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose(); loLdcommon.gcConn = null;
            }
        }

    }

}
