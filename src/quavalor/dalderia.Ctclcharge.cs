/*
 * Builds a CTCL charge journal for one transaction date. It first checks the open Oracle
 * connection, the process bitness, the amounts and the four GST charge codes. It then assembles
 * one large SELECT from numbered string-table fragments, with parts switched on by the caller's
 * flags. It runs that query into a DataTable and writes a comma-separated journal text file from
 * the rows. Each charged row gets a serial-numbered voucher line, followed by balancing lines for
 * brokerage and each GST component. Every exit closes the shared connection held by the
 * ldclasslibrary instance and reports its status through gcErrormessage. It returns the fetched
 * rows, or null on any failure.
 */
using System;
using Oracle.ManagedDataAccess.Client;
using Resources;


namespace quavalor
{
    public partial class dalderia : Business.BllDisposable
    {

        #region CTCL CHARGES
        /// <summary>
        /// Returns the charge rows and sets tcOutputfile to the written journal file, or returns
        /// null with the reason in loLdcommon.gcErrormessage. The caller must pass a connection
        /// that is already open, and it is closed before every return. tnUsemastersetting 0 means
        /// the flat tnCharges figure is used in the query. Any other value takes the master-setting
        /// fragments instead. tnAcrosssegment 0 and 1 select different query shapes. Other values
        /// take the non-zero branch at the first switch but skip the block reserved for exactly 1.
        /// </summary>
        public System.Data.DataTable Ctclcharge(System.DateTime tdTransactiondate,
                                               Ldcommon.ldclasslibrary loLdcommon,
                                               int tnDatasessionid,
                                               double tnBrokerageamount,
                                               string tcCtcltype,
                                               string tcFilepath,
                                               string tcSeriescode,
                                               string tcSeriestag,
                                               double tnCharges,
                                               string tcChargetype,
                                               string tcExchcode,
                                               string tcNarrationline1,
                                               string tcNarrationline2,
                                               string tcNarrationline3,
                                               string tcNarrationline4,
                                               string tcSpecialjv,
                                               string tcOffsetaccount,
                                               DateTime tdJournaldate,
                                               string tcSpecialbooktypecode,
                                               int tnSpecialvallan,
                                               out string tcOutputfile,
                                               string tcCgstchargecode,
                                               string tcSgstchargecode,
                                               string tcIgstchargecode,
                                               string tcUgstchargecode,
                                               string tcServicestate,
                                               int tnUsemastersetting,
                                               int tnAcrosssegment)
        {
            // Declared outside the try so the catch block can pass whichever statement was last
            // built, the main query or a serial lookup, to the error log.
            string lcSql = string.Empty;
            try
            {
                #region basic settings
                // An out parameter must be assigned before any return, and setting it to null
                // first means every early failure leaves the caller with no file path.
                tcOutputfile = null;

                System.Data.DataTable ltbloutput = new System.Data.DataTable();

                // Nothing can run without an open connection, so this exit does not try to close
                // it.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(1);
                    return null;
                }

                // On a 64-bit operating system a 32-bit process is refused outright, before any
                // query runs.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = StringTable.ReadString(205);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                // With tnUsemastersetting 0 the caller's tnCharges value is put straight into the
                // SQL, so it must be positive. With master settings on, tnCharges is not checked
                // here.
                if (tnUsemastersetting == 0 && tnCharges <= 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(564521);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }


                // The brokerage amount is later placed into the query text as a threshold, so a
                // negative value is rejected. Zero is allowed.
                if (tnBrokerageamount < 0)
                {
                    loLdcommon.gcErrormessage = StringTable.ReadString(564648);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                #endregion

                #region validations


                // All four GST charge codes are required even when a tax rate turns out to be
                // zero. Each code is the account on one of the balancing lines the export may
                // write.
                if (String.IsNullOrEmpty(tcCgstchargecode))
                {
                    loLdcommon.gcErrormessage = "CGST CHARGE CODE SHOULD NOT BE BLANK !";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (String.IsNullOrEmpty(tcSgstchargecode))
                {
                    loLdcommon.gcErrormessage = "SGST CHARGE CODE SHOULD NOT BE BLANK !";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (String.IsNullOrEmpty(tcIgstchargecode))
                {
                    loLdcommon.gcErrormessage = "IGST CHARGE CODE SHOULD NOT BE BLANK !";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                if (String.IsNullOrEmpty(tcUgstchargecode))
                {
                    loLdcommon.gcErrormessage = "UGST CHARGE CODE SHOULD NOT BE BLANK !";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                #endregion

                #region export file settings

                string lcOutputfilepath;
                // A blank path falls back to the system temp folder. A null tcFilepath throws on
                // Trim and ends in the catch block, which returns null.
                if (tcFilepath.Trim() == "")
                {
                    lcOutputfilepath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcOutputfilepath = tcFilepath.Trim();
                }

                // Createdirectory's result alone decides this exit. No message is set here, so
                // gcErrormessage keeps whatever that call left in it.
                if (loLdcommon.Createdirectory(lcOutputfilepath) == false)
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                string lcCondition = "";
                string lcSubbranchcondition = "";
                string lcLocationcondition = "";
                if (loLdcommon.gcBranchid != null)
                {
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "'")
                    {
                        if (loLdcommon.gcBranchid != "'0000000000000001'")
                        {
                            if (loLdcommon.gnSubho == 1)
                            {
                                int lnI = 0;
                                if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                                {
                                    lcSubbranchcondition = "   ";
                                    lcCondition = "   ";
                                    lnI = 0;
                                    for (lnI = 0; lnI <= loLdcommon.gaSubbranchho.Length - 1; lnI++)
                                    {
                                        lcSubbranchcondition = lcSubbranchcondition + "branchid=" + loLdcommon.gaSubbranchho[lnI] + "'";
                                        lcCondition = lcCondition + "branchid='" + loLdcommon.gaSubbranchho[lnI] + "'";
                                        if (lnI + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchho[lnI + 1].Trim() != String.Empty)
                                            {
                                                lcSubbranchcondition = lcSubbranchcondition + " OR ";
                                                lcCondition = lcCondition + " OR ";
                                            }
                                            else
                                            {
                                                lcSubbranchcondition = lcSubbranchcondition + " ";
                                                lcCondition = lcCondition + " ";
                                                break;
                                            }
                                        }
                                    }

                                    if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        lnI = 0;
                                        lcLocationcondition = lcLocationcondition + "   ";
                                        for (lnI = 0; lnI <= loLdcommon.gaSubbranchcode.Length - 1; lnI++)
                                        {
                                            if (loLdcommon.gnFamilyfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "familycode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else if (loLdcommon.gnSubFamilyfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "subfamilycode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else if (loLdcommon.gnDealerfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "dealercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else if (loLdcommon.gnCurDealerfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "curdealercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else if (loLdcommon.gnCrossdealerfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "dealercode='" + loLdcommon.gaSubbranchcode[lnI] + "' or curdealercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else if (loLdcommon.gnTeamleaderfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "teamleader='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else if (loLdcommon.gnIntroducerfilter == 1)
                                            {
                                                lcLocationcondition = lcLocationcondition + "introducer='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            else
                                            {
                                                lcLocationcondition = lcLocationcondition + "location='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                            }
                                            if (lnI + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                            {
                                                if (loLdcommon.gaSubbranchcode[lnI + 1].Trim() != String.Empty)
                                                {
                                                    lcLocationcondition = lcLocationcondition + " OR ";
                                                }
                                                else
                                                {
                                                    lcLocationcondition = lcLocationcondition + " ";
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    lcCondition = " (branchid <> ' ' ";
                                    lcCondition = lcCondition + " AND (firmnumber = " + loLdcommon.gcFirmnumber + " AND m_userno = '" + loLdcommon.gcUserid + "'";
                                    lcCondition = lcCondition + StringTable.ReadString(364768);

                                    lcSubbranchcondition = "(branchid <> ' ' ";
                                    lcSubbranchcondition = lcSubbranchcondition + " AND (firmnumber = " + loLdcommon.gcFirmnumber + " AND m_userno = '" + loLdcommon.gcUserid + "'";
                                    lcSubbranchcondition = lcSubbranchcondition + StringTable.ReadString(364768);
                                }
                            }
                            else
                            {
                                lcSubbranchcondition = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + "'";
                                lcCondition = StringTable.ReadString(365055) + loLdcommon.gcBranchcode + "'";
                            }
                        }
                    }
                }


                #endregion

                #region fetch data
                // CTCL type "BR" (after trimming) maps to use type 2, and every other value maps
                // to 0. The number is inserted into the query further down.
                int lnUsetype = 0;
                if (tcCtcltype.Trim() == "BR")
                {
                    lnUsetype = 2;
                }

                // The SELECT is built purely by concatenating string-table fragments in a fixed
                // order. Moving, dropping or repeating a line changes the SQL text, so the order
                // of these appends must be kept as is.
                lcSql = string.Empty;
                lcSql = lcSql + StringTable.ReadString(565238);
                // The transaction date is always formatted with the same string-table format, so
                // every date literal in the query uses one layout.
                lcSql = lcSql + StringTable.ReadString(565281) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(565356);
                lcSql = lcSql + StringTable.ReadString(565423) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(565522);
                lcSql = lcSql + StringTable.ReadString(565601);
                lcSql = lcSql + StringTable.ReadString(565638);
                lcSql = lcSql + StringTable.ReadString(565679);
                lcSql = lcSql + StringTable.ReadString(565788);
                lcSql = lcSql + StringTable.ReadString(565869);
                lcSql = lcSql + StringTable.ReadString(566081);
                lcSql = lcSql + StringTable.ReadString(449645);
                lcSql = lcSql + StringTable.ReadString(566215);
                lcSql = lcSql + StringTable.ReadString(566377);
                lcSql = lcSql + StringTable.ReadString(566490);
                lcSql = lcSql + StringTable.ReadString(566591);
                lcSql = lcSql + StringTable.ReadString(566708);
                lcSql = lcSql + StringTable.ReadString(566864);
                lcSql = lcSql + StringTable.ReadString(567010);
                lcSql = lcSql + StringTable.ReadString(567107);
                lcSql = lcSql + StringTable.ReadString(567253);
                lcSql = lcSql + StringTable.ReadString(567391);
                lcSql = lcSql + StringTable.ReadString(567478);
                // The firm number is spliced between a fragment and a closing single quote, so the
                // fragment must end with the opening quote of that literal.
                lcSql = lcSql + StringTable.ReadString(567537) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(567638) + lnUsetype.ToString() + StringTable.ReadString(5646);
                lcSql = lcSql + StringTable.ReadString(567747);
                // Only when the charge type matches this string-table value are two more
                // date-bounded clauses added for the transaction date.
                if (tcChargetype.Trim() == StringTable.ReadString(567842))
                {
                    lcSql = lcSql + StringTable.ReadString(567853) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                    lcSql = lcSql + StringTable.ReadString(567983) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(365394);
                }
                lcSql = lcSql + StringTable.ReadString(568113);
                lcSql = lcSql + StringTable.ReadString(568154);
                lcSql = lcSql + StringTable.ReadString(568199) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(568278);
                lcSql = lcSql + StringTable.ReadString(568337) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(568394);
                lcSql = lcSql + StringTable.ReadString(568467);
                lcSql = lcSql + StringTable.ReadString(568510);
                lcSql = lcSql + StringTable.ReadString(568563) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(568660);
                lcSql = lcSql + StringTable.ReadString(568735) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(568832);
                lcSql = lcSql + StringTable.ReadString(565601);
                lcSql = lcSql + StringTable.ReadString(568911);
                lcSql = lcSql + StringTable.ReadString(568964);
                lcSql = lcSql + StringTable.ReadString(569083);
                lcSql = lcSql + StringTable.ReadString(569162);
                lcSql = lcSql + StringTable.ReadString(566591);
                lcSql = lcSql + StringTable.ReadString(569269);
                lcSql = lcSql + StringTable.ReadString(569429);
                lcSql = lcSql + StringTable.ReadString(567010);
                lcSql = lcSql + StringTable.ReadString(569583);
                lcSql = lcSql + StringTable.ReadString(569733);
                lcSql = lcSql + StringTable.ReadString(569879) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(569980);
                lcSql = lcSql + StringTable.ReadString(570087);
                lcSql = lcSql + StringTable.ReadString(570198);
                lcSql = lcSql + StringTable.ReadString(570249);
                // Selects one of two fragments on whether the charge spans segments. Any value
                // other than 0 takes the second fragment.
                if (tnAcrosssegment == 0)
                {
                    lcSql = lcSql + StringTable.ReadString(570356);
                }
                else
                {
                    lcSql = lcSql + StringTable.ReadString(570401);
                }
                lcSql = lcSql + StringTable.ReadString(570458);
                lcSql = lcSql + StringTable.ReadString(570545);
                lcSql = lcSql + StringTable.ReadString(570628);
                lcSql = lcSql + StringTable.ReadString(570675);
                lcSql = lcSql + StringTable.ReadString(570784);
                lcSql = lcSql + StringTable.ReadString(570847);
                lcSql = lcSql + StringTable.ReadString(571013);
                lcSql = lcSql + StringTable.ReadString(571185);
                lcSql = lcSql + StringTable.ReadString(571300);
                lcSql = lcSql + StringTable.ReadString(571470);
                lcSql = lcSql + StringTable.ReadString(571636);
                lcSql = lcSql + StringTable.ReadString(571808);
                lcSql = lcSql + StringTable.ReadString(571923);
                lcSql = lcSql + StringTable.ReadString(572093);
                lcSql = lcSql + StringTable.ReadString(572156);
                lcSql = lcSql + StringTable.ReadString(572209);
                lcSql = lcSql + StringTable.ReadString(572274);
                lcSql = lcSql + StringTable.ReadString(572442);
                lcSql = lcSql + StringTable.ReadString(572610);
                lcSql = lcSql + StringTable.ReadString(572727);
                lcSql = lcSql + StringTable.ReadString(572893);
                lcSql = lcSql + StringTable.ReadString(573061);
                lcSql = lcSql + StringTable.ReadString(573229);
                lcSql = lcSql + StringTable.ReadString(573346);
                lcSql = lcSql + StringTable.ReadString(572093);
                lcSql = lcSql + StringTable.ReadString(573512);
                lcSql = lcSql + StringTable.ReadString(573631);
                lcSql = lcSql + StringTable.ReadString(573684);
                lcSql = lcSql + StringTable.ReadString(573771);
                lcSql = lcSql + StringTable.ReadString(573818) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(573889);
                lcSql = lcSql + StringTable.ReadString(574014);
                lcSql = lcSql + StringTable.ReadString(574135);
                lcSql = lcSql + StringTable.ReadString(574202);
                lcSql = lcSql + StringTable.ReadString(574267);
                lcSql = lcSql + StringTable.ReadString(574300);
                lcSql = lcSql + StringTable.ReadString(574393);
                lcSql = lcSql + StringTable.ReadString(574482);
                lcSql = lcSql + StringTable.ReadString(574531);
                lcSql = lcSql + StringTable.ReadString(574646);
                lcSql = lcSql + StringTable.ReadString(574711);
                lcSql = lcSql + StringTable.ReadString(574935);
                lcSql = lcSql + StringTable.ReadString(575071);
                lcSql = lcSql + StringTable.ReadString(575261);
                lcSql = lcSql + StringTable.ReadString(575495);
                lcSql = lcSql + StringTable.ReadString(575683);
                lcSql = lcSql + StringTable.ReadString(574935);
                lcSql = lcSql + StringTable.ReadString(575071);
                lcSql = lcSql + StringTable.ReadString(575907);
                lcSql = lcSql + StringTable.ReadString(575495);
                lcSql = lcSql + StringTable.ReadString(576141);
                lcSql = lcSql + StringTable.ReadString(576212);
                lcSql = lcSql + StringTable.ReadString(576287);
                lcSql = lcSql + StringTable.ReadString(576410);
                lcSql = lcSql + StringTable.ReadString(574646);
                lcSql = lcSql + StringTable.ReadString(574711);
                lcSql = lcSql + StringTable.ReadString(574935);
                lcSql = lcSql + StringTable.ReadString(576465);
                lcSql = lcSql + StringTable.ReadString(575261);
                lcSql = lcSql + StringTable.ReadString(576697);
                lcSql = lcSql + StringTable.ReadString(575683);
                lcSql = lcSql + StringTable.ReadString(574935);
                lcSql = lcSql + StringTable.ReadString(576927);
                lcSql = lcSql + StringTable.ReadString(575907);
                lcSql = lcSql + StringTable.ReadString(577159);
                lcSql = lcSql + StringTable.ReadString(576141);
                lcSql = lcSql + StringTable.ReadString(577389);
                lcSql = lcSql + StringTable.ReadString(577466);
                lcSql = lcSql + StringTable.ReadString(577579);
                lcSql = lcSql + StringTable.ReadString(577654);
                lcSql = lcSql + StringTable.ReadString(573684);
                lcSql = lcSql + StringTable.ReadString(573771);
                lcSql = lcSql + StringTable.ReadString(577715) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(577790);
                lcSql = lcSql + StringTable.ReadString(577920);
                lcSql = lcSql + StringTable.ReadString(578045);
                lcSql = lcSql + StringTable.ReadString(578120);
                // This extra block is added only for exactly 1. For example, tnAcrosssegment 2
                // gets the non-zero fragment above but not these six lines.
                if (tnAcrosssegment == 1)
                {
                    lcSql = lcSql + StringTable.ReadString(578197);
                    lcSql = lcSql + StringTable.ReadString(578236);
                    lcSql = lcSql + StringTable.ReadString(578361);
                    lcSql = lcSql + StringTable.ReadString(578478);
                    lcSql = lcSql + StringTable.ReadString(578716);
                    lcSql = lcSql + StringTable.ReadString(578827);
                }
                lcSql = lcSql + StringTable.ReadString(578842);
                lcSql = lcSql + StringTable.ReadString(578887);
                lcSql = lcSql + StringTable.ReadString(578998);
                lcSql = lcSql + StringTable.ReadString(579330);
                // The validated brokerage amount goes into the query through double.ToString(),
                // between two fixed fragments.
                lcSql = lcSql + StringTable.ReadString(579377) + tnBrokerageamount.ToString() + StringTable.ReadString(579482);
                lcSql = lcSql + StringTable.ReadString(579497);
                lcSql = lcSql + StringTable.ReadString(576410);
                lcSql = lcSql + StringTable.ReadString(579556);
                lcSql = lcSql + StringTable.ReadString(579621);
                lcSql = lcSql + StringTable.ReadString(579706);
                lcSql = lcSql + StringTable.ReadString(579821);
                lcSql = lcSql + StringTable.ReadString(402215);
                lcSql = lcSql + StringTable.ReadString(579908);
                lcSql = lcSql + StringTable.ReadString(580003);
                lcSql = lcSql + StringTable.ReadString(580104);
                lcSql = lcSql + StringTable.ReadString(580191);
                lcSql = lcSql + StringTable.ReadString(580274);
                lcSql = lcSql + StringTable.ReadString(580357);
                lcSql = lcSql + StringTable.ReadString(580448);
                lcSql = lcSql + StringTable.ReadString(580539);
                lcSql = lcSql + StringTable.ReadString(580648);
                lcSql = lcSql + StringTable.ReadString(580765);
                lcSql = lcSql + StringTable.ReadString(580852);
                // An empty or null service state uses the generic fragment set. Otherwise the
                // state is embedded in several clauses below.
                if (String.IsNullOrEmpty(tcServicestate))
                {
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581131);
                    lcSql = lcSql + StringTable.ReadString(581254);
                    lcSql = lcSql + StringTable.ReadString(581353);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581458);
                    lcSql = lcSql + StringTable.ReadString(581583);
                    lcSql = lcSql + StringTable.ReadString(581680);
                    lcSql = lcSql + StringTable.ReadString(449939);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(449939);
                    lcSql = lcSql + StringTable.ReadString(581810);
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581131);
                    lcSql = lcSql + StringTable.ReadString(581583);
                    lcSql = lcSql + StringTable.ReadString(581680);
                    lcSql = lcSql + StringTable.ReadString(581867);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581458);
                    lcSql = lcSql + StringTable.ReadString(581583);
                    lcSql = lcSql + StringTable.ReadString(581680);
                    lcSql = lcSql + StringTable.ReadString(449939);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(449939);
                    lcSql = lcSql + StringTable.ReadString(581972);
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581131);
                    lcSql = lcSql + StringTable.ReadString(581254);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581458);
                    lcSql = lcSql + StringTable.ReadString(581254);
                    lcSql = lcSql + StringTable.ReadString(582029);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(582116);
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581131);
                    lcSql = lcSql + StringTable.ReadString(581583);
                    lcSql = lcSql + StringTable.ReadString(582173);
                    lcSql = lcSql + StringTable.ReadString(582303);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(581458);
                    lcSql = lcSql + StringTable.ReadString(581583);
                    lcSql = lcSql + StringTable.ReadString(582390);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(582501);
                }
                else
                {
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    // Single quotes in the service state are doubled so the value stays inside its
                    // SQL literal. For example, O'X becomes O''X.
                    lcSql = lcSql + StringTable.ReadString(582558) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582683);
                    lcSql = lcSql + StringTable.ReadString(582698);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(582785) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582912);
                    lcSql = lcSql + StringTable.ReadString(582390);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(582925);
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(582982) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582912);
                    lcSql = lcSql + StringTable.ReadString(582390);
                    lcSql = lcSql + StringTable.ReadString(583105);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(583192) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582912);
                    lcSql = lcSql + StringTable.ReadString(582390);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(387765);
                    lcSql = lcSql + StringTable.ReadString(413015);
                    lcSql = lcSql + StringTable.ReadString(581972);
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(582558) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582683);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(582785) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582683);
                    lcSql = lcSql + StringTable.ReadString(583301);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(413015);
                    lcSql = lcSql + StringTable.ReadString(582116);
                    lcSql = lcSql + StringTable.ReadString(5887);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(582558) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582912);
                    lcSql = lcSql + StringTable.ReadString(582173);
                    lcSql = lcSql + StringTable.ReadString(582303);
                    lcSql = lcSql + StringTable.ReadString(580945);
                    lcSql = lcSql + StringTable.ReadString(582785) + tcServicestate.Replace("'", "''") + StringTable.ReadString(582912);
                    lcSql = lcSql + StringTable.ReadString(581680);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(6504);
                    lcSql = lcSql + StringTable.ReadString(6469);
                    lcSql = lcSql + StringTable.ReadString(583406);
                }
                lcSql = lcSql + StringTable.ReadString(583461);
                lcSql = lcSql + StringTable.ReadString(583554);
                lcSql = lcSql + StringTable.ReadString(583649);
                lcSql = lcSql + StringTable.ReadString(583787);
                lcSql = lcSql + StringTable.ReadString(583904);
                lcSql = lcSql + StringTable.ReadString(584017);
                lcSql = lcSql + StringTable.ReadString(584151);
                // Mirrors the tnCharges check at the top: a caller-supplied charge is written into
                // the query text, and otherwise the master-setting fragment is used.
                if (tnUsemastersetting == 0)
                {
                    lcSql = lcSql + StringTable.ReadString(584369) + tnCharges.ToString() + StringTable.ReadString(584555);
                }
                else
                {
                    lcSql = lcSql + StringTable.ReadString(584691);
                }
                lcSql = lcSql + StringTable.ReadString(585063);
                lcSql = lcSql + StringTable.ReadString(585110);
                lcSql = lcSql + StringTable.ReadString(573771);
                lcSql = lcSql + StringTable.ReadString(585189);
                lcSql = lcSql + StringTable.ReadString(585266) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(585347);
                lcSql = lcSql + StringTable.ReadString(585468);
                lcSql = lcSql + StringTable.ReadString(585553) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(585638);
                lcSql = lcSql + StringTable.ReadString(585763);
                lcSql = lcSql + StringTable.ReadString(585868) + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + StringTable.ReadString(585963);
                // A second place where the query shape depends on the same master-setting flag. It
                // must agree with the choice made at the earlier switch.
                if (tnUsemastersetting == 0)
                {
                    lcSql = lcSql + StringTable.ReadString(586099);
                }
                else
                {
                    lcSql = lcSql + StringTable.ReadString(586188);
                }
                lcSql = lcSql + StringTable.ReadString(586279);
                lcSql = lcSql + StringTable.ReadString(586364);
                lcSql = lcSql + StringTable.ReadString(586512);
                lcSql = lcSql + StringTable.ReadString(586589);
                // The closing part again splits on service state. Only the non-empty case adds a
                // clause that carries the escaped state value.
                if (String.IsNullOrEmpty(tcServicestate))
                {
                    lcSql = lcSql + StringTable.ReadString(586727);
                    lcSql = lcSql + StringTable.ReadString(586792);
                    lcSql = lcSql + StringTable.ReadString(586895);
                    lcSql = lcSql + StringTable.ReadString(586990);
                    lcSql = lcSql + StringTable.ReadString(587111);
                    lcSql = lcSql + StringTable.ReadString(587243);
                    lcSql = lcSql + StringTable.ReadString(587366);
                    lcSql = lcSql + StringTable.ReadString(587473);
                    lcSql = lcSql + StringTable.ReadString(587625);
                }
                else
                {
                    lcSql = lcSql + StringTable.ReadString(586727);
                    lcSql = lcSql + StringTable.ReadString(586792);
                    lcSql = lcSql + StringTable.ReadString(586895);
                    lcSql = lcSql + StringTable.ReadString(586990);
                    lcSql = lcSql + StringTable.ReadString(587111);
                    lcSql = lcSql + StringTable.ReadString(587243);
                    lcSql = lcSql + StringTable.ReadString(587366);
                    lcSql = lcSql + StringTable.ReadString(587720) + tcServicestate.Replace("'", "''") + StringTable.ReadString(587749);
                    lcSql = lcSql + StringTable.ReadString(587758);
                }
                lcSql = lcSql + StringTable.ReadString(562968);
                lcSql = lcSql + StringTable.ReadString(563001);

                // The adapter is stored on the shared loLdcommon object, replacing any earlier
                // one. The serial lookups below overwrite it again.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(ltbloutput);

                // This check runs before the output file is created, so an empty result leaves no
                // journal file behind.
                if (ltbloutput.Rows.Count == 0)
                {

                    loLdcommon.gcErrormessage = "No records for selected CTCL charge.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // Sets the table name on the fetched table; the caller gets the copy made at the
                // end.
                ltbloutput.TableName = "getbalbyretrievalperiod2";
                #endregion


                #region Export file fetch serial no
                // tmpTable is reused for every serial lookup and cleared before each fill.
                System.Data.DataTable tmpTable = new System.Data.DataTable();
                System.IO.StreamWriter sw = null;
                // The file name joins the chosen folder, a fixed prefix and the current local time
                // in a string-table format.
                string lcOutputfile = lcOutputfilepath + @"\" + "MasterJournal" + System.DateTime.Now.ToString(StringTable.ReadString(487323)) + ".txt";
                sw = new System.IO.StreamWriter(lcOutputfile);

                // These hold the current voucher's serial text and narration, plus running totals
                // for brokerage and each GST component. The totals are written as balancing lines
                // at the start of the next row or after the loop.
                string lcLastnarration = string.Empty;
                string lcLastseriesserialnotoprint = string.Empty;
                double lnBrokeragedebit = 0;
                double lnCgstdebit = 0;
                double lnSgstdebit = 0;
                double lnIgstdebit = 0;
                double lnUgstdebit = 0;
                // Rows are handled in query order. Each row with a non-zero chargesdr writes one
                // line for the gross amount. On the next pass, or after the loop, it writes the
                // balancing lines under the same serial. Example: chargesdr 100, cgstrate 9,
                // sgstrate 9, other rates 0. CGST = round(100*9/100, 2) = 9 and SGST = 9, so the
                // row line carries 118. The balancing lines then carry 100 to tcOffsetaccount and
                // 9 to each of the CGST and SGST codes. The zero IGST and UGST lines are skipped.
                for (int lnI = 0; lnI <= ltbloutput.Rows.Count - 1; lnI++)
                {
                    // The previous row's totals are written before a new serial is fetched, so the
                    // balancing lines keep the serial and narration of the row they offset. Each
                    // total is reset to 0 after writing.
                    if (lnBrokeragedebit != 0)
                    {
                        sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcOffsetaccount + "," + lnBrokeragedebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                        lnBrokeragedebit = 0;
                    }
                    // Zero totals are skipped, so a component whose rate is 0 produces no line.
                    if (lnCgstdebit != 0)
                    {
                        sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcCgstchargecode + "," + lnCgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                        lnCgstdebit = 0;
                    }
                    if (lnSgstdebit != 0)
                    {
                        sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcSgstchargecode + "," + lnSgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                        lnSgstdebit = 0;
                    }
                    if (lnIgstdebit != 0)
                    {
                        sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcIgstchargecode + "," + lnIgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                        lnIgstdebit = 0;
                    }
                    if (lnUgstdebit != 0)
                    {
                        sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcUgstchargecode + "," + lnUgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                        lnUgstdebit = 0;
                    }

                    // A serial is looked up for the first row whatever its charge, and for every
                    // later row with a non-zero charge. A zero-charge first row therefore sets the
                    // serial and narration but writes nothing.
                    if (lnI == 0 || Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) != 0)
                    {
                        tmpTable.Clear();
                        lcSql = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                        // The series code and tag are quote-doubled for the lookup, and a null tag
                        // is treated as empty.
                        lcSql = lcSql + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + tcSeriescode.Replace("'", "''") + StringTable.ReadString(487441) + (tcSeriestag ?? string.Empty).Replace("'", "''") + StringTable.ReadString(487448);

                        loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.Fill(tmpTable);
                        // No matching series row aborts the export. The writer is closed first so
                        // the file handle is released, and tcOutputfile stays null.
                        if (tmpTable.Rows.Count == 0)
                        {
                            if (sw != null)
                                sw.Close();
                            loLdcommon.gcErrormessage = "Wrong series code or serial type";
                            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                loLdcommon.gcConn.Close();
                            return null;
                        }

                        // A DBNull or non-numeric serialno makes Convert throw, which lands in the
                        // catch block.
                        int lnSerialno = Convert.ToInt32(tmpTable.Rows[0]["serialno"]);
                        string lcSerialno = lnSerialno.ToString().Trim();

                        // The series code is right-padded to 5 characters and the serial
                        // left-padded with zeros to 7. For example, code "JV" and serial 42 give
                        // "JV   0000042" after the string-table prefix.
                        lcLastseriesserialnotoprint = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcSerialno.PadLeft(7, '0');
                        // This narration is used on the row's own line and on its balancing lines.
                        // Only a row that triggers a new serial lookup changes it.
                        lcLastnarration = Convert.ToString(ltbloutput.Rows[lnI]["lastnarration"]);
                    }


                    if (Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) != 0)
                    {
                        lnBrokeragedebit = lnBrokeragedebit + Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]);
                        // Each tax is computed as charge times percent rate over 100. It is
                        // rounded to 2 places with Math.Round's default to-even midpoint rule.
                        // Because the totals were reset at the top of this pass, they hold only
                        // this row's amounts here.
                        lnCgstdebit = lnCgstdebit + Math.Round((Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) * Convert.ToDouble(ltbloutput.Rows[lnI]["cgstrate"])) / 100, 2);
                        lnSgstdebit = lnSgstdebit + Math.Round((Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) * Convert.ToDouble(ltbloutput.Rows[lnI]["sgstrate"])) / 100, 2);
                        lnIgstdebit = lnIgstdebit + Math.Round((Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) * Convert.ToDouble(ltbloutput.Rows[lnI]["igstrate"])) / 100, 2);
                        lnUgstdebit = lnUgstdebit + Math.Round((Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) * Convert.ToDouble(ltbloutput.Rows[lnI]["ugstrate"])) / 100, 2);

                        // The line amount is the charge plus the four rounded taxes, so it equals
                        // the sum of the balancing lines written later. The account comes from the
                        // row's accountcode, the line carries '10' in the field after the amount,
                        // and the four narration lines are joined inside one single-quoted span.
                        sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + Convert.ToString(ltbloutput.Rows[lnI]["accountcode"]) + "," + Convert.ToString(Convert.ToDouble(ltbloutput.Rows[lnI]["chargesdr"]) + lnCgstdebit + lnSgstdebit + lnIgstdebit + lnUgstdebit) + ",'10',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                    }
                }
                // After the last row nothing else triggers a write, so its balancing totals are
                // written here. Each one carries '0' in the field after the amount, against the
                // offset account or the matching GST code.
                if (lnBrokeragedebit != 0)
                {
                    sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcOffsetaccount + "," + lnBrokeragedebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                }
                if (lnCgstdebit != 0)
                {
                    sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcCgstchargecode + "," + lnCgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                }
                if (lnSgstdebit != 0)
                {
                    sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcSgstchargecode + "," + lnSgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                }
                if (lnIgstdebit != 0)
                {
                    sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcIgstchargecode + "," + lnIgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                }
                if (lnUgstdebit != 0)
                {
                    sw.WriteLine(lcLastseriesserialnotoprint + "," + tdJournaldate.ToString(StringTable.ReadString(435)) + "," + tcExchcode + "," + tnSpecialvallan + "," + tcSpecialbooktypecode + "," + lcLastnarration + "," + tcSpecialjv + "," + tcUgstchargecode + "," + lnUgstdebit + ",'0',0.00,'" + tcNarrationline1 + "," + tcNarrationline2 + "," + tcNarrationline3 + "," + tcNarrationline4 + "',,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
                }


                // The writer must be closed before the path is handed back, so the buffered lines
                // reach the file.
                if (sw != null)
                    sw.Close();

                // The caller receives the file path only once the file is complete.
                tcOutputfile = lcOutputfile;
                #endregion

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                // On success gcErrormessage holds a record count rather than an error. For
                // example, 12 fetched rows give "Number of records: 12".
                loLdcommon.gcErrormessage = "Number of records: " + ltbloutput.Rows.Count.ToString();
                // The caller receives a new DataTable built from the default view. No filter or
                // sort is set, so it holds all fetched rows.
                return ltbloutput.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // Takes the part of the stack trace found at a fixed offset after the first "line
                // " marker. This is done only when the pattern matches past the start of the
                // trace.
                string lcErrorlinenumberstring = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line (.*?) in"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line (.*?) in").Index > 0)
                    {
                        lcErrorlinenumberstring = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line ", 0) + 6));
                    }
                }

                // The message combines the exception text, this method's name found by reflection,
                // and the stack-trace fragment taken above.
                loLdcommon.gcErrormessage = "Error Text : " + ex.Message + Environment.NewLine + "Error Function : " + System.Reflection.MethodBase.GetCurrentMethod().Name + ";" + lcErrorlinenumberstring;
                // The logged SQL is whatever lcSql last held: the main query, or the serial lookup
                // being run when the error happened.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lcSql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // The out value is reset because the exception may have come after a path was
                // assigned, and failure must always give the caller null.
                tcOutputfile = null;
                return null;
            }
        }
        #endregion
    }
}
