/*
 * Builds interest journal entries from an Oracle query and writes them to a text file. Separately,
 * merges client rows read from an XML file into a client table loaded from Oracle. Both public
 * methods work through the ldclasslibrary object passed in: they use its gcConn connection, keep
 * each OracleDataAdapter on its moDataadapter field, and report the outcome through
 * gcErrormessage, returning null on every failure path. Interestcalculation_gst reads a starting
 * voucher counter, groups the query rows by client into numbered vouchers written line by line,
 * then sends the final counter back in a second statement. Interestdigitalclifilter appends a row
 * with default values for every XML client whose key is not yet in the Oracle table. Each method's
 * finally block disposes and nulls both the adapter and the connection, so loLdcommon needs a new
 * open connection before another call.
 */
using System;
using Business;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Xml;
using Ldcommon;
using Resources;


namespace BravoTec
{ 
      /// <summary>
      /// Declares no fields of its own. Every piece of state the methods read or change
      /// (connection, adapter, branch settings, firm and year, error message) belongs to the
      /// ldclasslibrary argument, so one instance can serve repeated calls as long as each call
      /// gets a freshly opened connection.
      /// </summary>
      public class BravoTecaddon : Business.BllDisposable
         {
              /// <summary>
              /// Nothing to initialise, since the class declares no fields.
              /// </summary>
              public BravoTecaddon()
              {
      
              }

              /// <summary>
              /// Doubles each single quote so the value can sit inside a single-quoted SQL literal;
              /// for example O'Neil becomes O''Neil. Null is passed through as null. The series
              /// code and series tag go through this helper before being spliced into SQL.
              /// </summary>
              private static string Sqlvalue(string tcValue)
                 {
                 return tcValue == null ? null : tcValue.Replace("'", "''");
                 }

              /// <summary>
              /// On success, returns the rows of the interest query, sets tcOutputfile to the
              /// written text file and fills tblClientmaster with a three-column copy of the query
              /// rows. Otherwise returns null with gcErrormessage set. The date range shapes the
              /// query, and series code and tag choose the voucher counter. Journal date, exchange
              /// code, vallan, book type code, special JV and narration lines go into every journal
              /// line, and the offset and tax accounts name the contra lines. tnApplygst,
              /// tnChargeabove and tnAngleselection change which lines and amounts appear.
              /// </summary>
              public DataTable Interestcalculation_gst(DateTime tdStartdate, DateTime tdEnddate, ldclasslibrary loLdcommon, int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, 
                                                 string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv,
                                                 string tcOffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, int tnAngleselection, out string tcOutputfile, int tnActiveclients, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount, int tnApplygst,double tnChargeabove, string tcServicestate,string tcIncomeIntoffsetaccount, int tnIncludePeak, out DataTable tblClientmaster)
                 {
                 // lccommand sits outside the try so the catch block can hand the last SQL text to
                 // the error log. tblClientmaster is assigned here because an out parameter must
                 // be set on every exit path, the catch included.
                 string lccommand = String.Empty; tblClientmaster = null;
                  // Every return inside this try, the early ones included, still runs the finally
                  // block, which disposes the adapter and connection held by loLdcommon.
                  try
                    {
                    // Cleared first so every failure return leaves the output path null; only the
                    // success path sets it.
                    tcOutputfile = null;
                    // A connection that is not open ends the call at once with StringTable message
                    // 1; there is nothing to close in that case.
                    if (loLdcommon.gcConn.State != ConnectionState.Open)
                        {
                        loLdcommon.gcErrormessage = StringTable.ReadString(1);
                        return null;
                        }

                     // A 32-bit process on a 64-bit system is refused with message 205 and the
                     // connection is closed. On a 32-bit system the inner check is never reached.
                     if (Environment.Is64BitOperatingSystem == true)
                        {
                         if(Environment.Is64BitProcess==false)
                            {
                            loLdcommon.gcErrormessage = StringTable.ReadString(205);
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                                {
                                loLdcommon.gcConn.Close();
                                }
                            return null;
                            }
                        }

                    DataTable lbldayend = new DataTable();
                    // getsetupparameters reports its outcome through gcErrormessage. The next
                    // check compares the first two characters of that message with a StringTable
                    // value; any other prefix counts as failure, closes the connection and returns
                    // null, leaving the message as that call set it.
                    lbldayend = loLdcommon.getsetupparameters(1,1);

                    if (loLdcommon.gcErrormessage.Substring(0,2) != StringTable.ReadString(502244))
                        {
                         if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                            loLdcommon.gcConn.Close();
                            }
                        lbldayend?.Dispose();lbldayend = null;
                        return null;
                        }

                    // Reads the first row of the setup table. If the table has no rows, or the
                    // value cannot be converted to a date, the exception goes to the catch block
                    // and the call returns null.
                    DateTime ldDayenddate = Convert.ToDateTime(lbldayend.Rows[0][StringTable.ReadString(1394575)]);

                    string lcFilepath;
                    // A blank or whitespace-only path falls back to the system temporary folder. A
                    // null path makes Trim throw, which the catch block turns into a null result.
                    if (tcFilepath.Trim() == "")
                       {lcFilepath = System.IO.Path.GetTempPath();} else {lcFilepath = tcFilepath.Trim(); }

                    // Createdirectory decides whether the output folder is usable. On false the
                    // connection is closed and null returned, without this method setting a
                    // message of its own.
                    if (loLdcommon.Createdirectory(lcFilepath) == false)
                        {
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                            loLdcommon.gcConn.Close();
                            }
                        return null;
                        }

                    // All three strings start empty and stay empty unless the branch id passes
                    // both checks below.
                    string lcInclude_Branch = "";
                    string lcInclude_Subbranch = "";
                    string lcBranchfilter="";

                    // Filters are built only when the first character of gcBranchid equals one
                    // StringTable value and the whole id differs from another; any other branch id
                    // leaves all three strings empty.
                    if (loLdcommon.gcBranchid.Substring(0,1) == StringTable.ReadString(13089))
                        {
                        if(loLdcommon.gcBranchid != StringTable.ReadString(13092))
                            {
                            // gnSubho equal to 1 takes the head-office path over the gaSubbranchho
                            // list. Any other value builds a single-branch filter from
                            // gcBranchcode.
                            if (loLdcommon.gnSubho == 1)//HO Login
                                {
                                int lnNoofelements = 0;
                                // Up to 75 entries, or an individual login with a list of any
                                // size, are listed one by one. A longer list without individual
                                // login uses fixed text built from the firm number and user id
                                // instead.
                                if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                                    {
                                    // Both include strings begin with the same StringTable opening
                                    // text before any entries are appended.
                                    lcInclude_Branch = StringTable.ReadString(13103);
                                    lcInclude_Subbranch = StringTable.ReadString(13103);
                                    lnNoofelements = 0;
                                    // Each entry is wrapped in a prefix and suffix for both
                                    // strings, then followed by a separator if the next entry is
                                    // non-blank, or by a closing piece otherwise. For {A, B,
                                    // blank}: A gets a separator because B is non-blank, then B
                                    // gets the closing piece and the loop breaks. For {A, B} the
                                    // last entry is closed by the else branch. An empty array adds
                                    // nothing after the opening text, so no closing piece is
                                    // written.
                                    for (; lnNoofelements <= loLdcommon.gaSubbranchho.Length - 1; lnNoofelements++)
                                        {
                                        lcInclude_Branch = lcInclude_Branch + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[lnNoofelements] + StringTable.ReadString(375);

                                        lcInclude_Subbranch = lcInclude_Subbranch + StringTable.ReadString(1394598) + loLdcommon.gaSubbranchho[lnNoofelements] + StringTable.ReadString(375);

                                        // The index check before peeking at the next entry keeps
                                        // the lookahead inside the array.
                                        if (lnNoofelements + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                            {
                                            // A blank entry acts as an end marker: it and
                                            // everything after it are ignored, even non-blank
                                            // entries further on.
                                            if (loLdcommon.gaSubbranchho[lnNoofelements + 1].Trim() != string.Empty)
                                                {
                                                lcInclude_Branch += StringTable.ReadString(13149);
                                                lcInclude_Subbranch += StringTable.ReadString(13149);
                                                }
                                            else
                                                {
                                                // Closing piece for a blank next entry; break ends
                                                // the loop so no later entries are added.
                                                lcInclude_Branch = lcInclude_Branch + StringTable.ReadString(13158);
                                                lcInclude_Subbranch = lcInclude_Subbranch + StringTable.ReadString(13158);
                                                break;
                                                }
                                            }
                                        else
                                        {
                                            // Reached only for the final array element, which is
                                            // closed here in both strings.
                                            lcInclude_Branch = lcInclude_Branch + StringTable.ReadString(13158);
                                            lcInclude_Subbranch = lcInclude_Subbranch + StringTable.ReadString(13158);
                                        }

                                        }
                                    // The second filter is built when any of eight flags is set.
                                    // It uses gaSubbranchcode rather than gaSubbranchho, with the
                                    // same separator, closing and blank-entry rules as the loop
                                    // above.
                                    if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                        lnNoofelements = 0;
                                        // lcBranchfilter starts from the same opening text as the
                                        // two include strings.
                                        lcBranchfilter = lcBranchfilter + StringTable.ReadString(13103);
                                        for (lnNoofelements = 0; lnNoofelements <= loLdcommon.gaSubbranchcode.Length - 1; lnNoofelements++)
                                            {
                                            // Flags are checked in a fixed order: family,
                                            // sub-family, dealer, current dealer, cross dealer,
                                            // team leader, introducer. When several are set, only
                                            // the first in that order shapes every entry. The
                                            // final else is reached only through the relationship
                                            // flag, the one flag of the outer condition that this
                                            // chain does not test.
                                            if (loLdcommon.gnFamilyfilter == 1)
                                                {
                                                lcBranchfilter += StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else if (loLdcommon.gnSubFamilyfilter == 1)
                                                {
                                                lcBranchfilter += StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else if (loLdcommon.gnDealerfilter == 1)
                                                {
                                                lcBranchfilter += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else if (loLdcommon.gnCurDealerfilter == 1)
                                                {
                                                lcBranchfilter += StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else if (loLdcommon.gnCrossdealerfilter == 1)
                                                {
                                                // The cross-dealer form writes the same code twice,
                                                // joined by another StringTable piece; the other
                                                // filters write it once.
                                                lcBranchfilter += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else if (loLdcommon.gnTeamleaderfilter == 1)
                                                {
                                                lcBranchfilter += StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else if (loLdcommon.gnIntroducerfilter == 1)
                                                {
                                                lcBranchfilter += StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }
                                            else
                                                {
                                                lcBranchfilter += StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[lnNoofelements] + StringTable.ReadString(375);
                                                }

                                            // Same lookahead as the first loop: a blank next entry
                                            // closes the filter and stops the loop, and the last
                                            // element is closed by the else branch.
                                            if (lnNoofelements + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                                {
                                                if (loLdcommon.gaSubbranchcode[lnNoofelements + 1].Trim() != string.Empty)
                                                    {
                                                    lcBranchfilter += StringTable.ReadString(13149);
                                                    }
                                                else
                                                    {
                                                    lcBranchfilter += StringTable.ReadString(13158);
                                                    break;
                                                    }
                                                }
                                            else
                                            {
                                                lcBranchfilter += StringTable.ReadString(13158);
                                            }
                                            }
                                        }
                                    }
                                else
                                    {
                                    // Long lists without individual login do not enumerate
                                    // entries. Both strings embed the firm number and user id
                                    // between fixed pieces, so their length does not grow with the
                                    // list.
                                    lcInclude_Branch = StringTable.ReadString(525160);

                                    lcInclude_Branch = lcInclude_Branch + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);

                                    lcInclude_Branch = lcInclude_Branch + StringTable.ReadString(364768);

                                    lcInclude_Subbranch = StringTable.ReadString(1394643);

                                    lcInclude_Subbranch = lcInclude_Subbranch + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);

                                    lcInclude_Subbranch = lcInclude_Subbranch + StringTable.ReadString(364768);
                                    }
                                }
                            else
                                {
                                // A login that is not head office gets filters built from its own
                                // gcBranchcode only.
                                lcInclude_Branch = StringTable.ReadString(13529) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                                lcInclude_Subbranch = StringTable.ReadString(1394825) + loLdcommon.gcBranchcode + StringTable.ReadString(375);
                                }
                            }
                        }

                    // The interest query is assembled from StringTable fragments in a fixed order,
                    // each continuing the text of the one before it. Only the start and end dates,
                    // firm number, numeric financial year and, through tnAngleselection, two
                    // optional blocks change between calls.
                    lccommand = string.Empty;
                    lccommand = lccommand + StringTable.ReadString(1843842);
                    lccommand = lccommand + StringTable.ReadString(1843879);
                    lccommand = lccommand + StringTable.ReadString(1843960);
                    lccommand = lccommand + StringTable.ReadString(161597);
                    lccommand = lccommand + StringTable.ReadString(1741693);
                    lccommand = lccommand + StringTable.ReadString(1741798);
                    lccommand = lccommand + StringTable.ReadString(161860);
                    lccommand = lccommand + StringTable.ReadString(29643);
                    lccommand = lccommand + StringTable.ReadString(1844031);
                    lccommand = lccommand + StringTable.ReadString(161597);
                    lccommand = lccommand + StringTable.ReadString(1741693);
                    lccommand = lccommand + StringTable.ReadString(1741974);
                    lccommand = lccommand + StringTable.ReadString(257816);
                    lccommand = lccommand + StringTable.ReadString(29643);
                    lccommand = lccommand + StringTable.ReadString(1844112);
                    lccommand = lccommand + StringTable.ReadString(161597);
                    lccommand = lccommand + StringTable.ReadString(1741693);
                    lccommand = lccommand + StringTable.ReadString(1741798);
                    lccommand = lccommand + StringTable.ReadString(257816);
                    lccommand = lccommand + StringTable.ReadString(29643);
                    lccommand = lccommand + StringTable.ReadString(1844187);
                    lccommand = lccommand + StringTable.ReadString(1742213);
                    lccommand = lccommand + StringTable.ReadString(1742340);
                    lccommand = lccommand + StringTable.ReadString(176665);
                    lccommand = lccommand + StringTable.ReadString(384246);
                    lccommand = lccommand + StringTable.ReadString(1844246);
                    // Every date in this method, in the SQL and in the journal lines, is formatted
                    // with StringTable format 435. Changing that entry changes the query literals
                    // and the file contents together.
                    lccommand = lccommand + StringTable.ReadString(1844335) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425194);
                    lccommand = lccommand + StringTable.ReadString(1844398);
                    lccommand = lccommand + StringTable.ReadString(1425348) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1401756);
                    lccommand = lccommand + StringTable.ReadString(1425437) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1425508);
                    lccommand = lccommand + StringTable.ReadString(1844469);
                    lccommand = lccommand + StringTable.ReadString(1844570);
                    lccommand = lccommand + StringTable.ReadString(1844681);
                    lccommand = lccommand + StringTable.ReadString(1844772);
                    lccommand = lccommand + StringTable.ReadString(1844883);
                    lccommand = lccommand + StringTable.ReadString(1844962);
                    lccommand = lccommand + StringTable.ReadString(1845023);
                    lccommand = lccommand + StringTable.ReadString(1844772);
                    lccommand = lccommand + StringTable.ReadString(1844883);
                    lccommand = lccommand + StringTable.ReadString(1844962);
                    lccommand = lccommand + StringTable.ReadString(1845140);
                    lccommand = lccommand + StringTable.ReadString(1844772);
                    lccommand = lccommand + StringTable.ReadString(1844883);
                    lccommand = lccommand + StringTable.ReadString(1845257);
                    lccommand = lccommand + StringTable.ReadString(1845344);
                    lccommand = lccommand + StringTable.ReadString(1844772);
                    lccommand = lccommand + StringTable.ReadString(1844883);
                    lccommand = lccommand + StringTable.ReadString(1845441);
                    lccommand = lccommand + StringTable.ReadString(1845528);
                    lccommand = lccommand + StringTable.ReadString(560115);
                    lccommand = lccommand + StringTable.ReadString(1845623);
                    lccommand = lccommand + StringTable.ReadString(1845734);
                    lccommand = lccommand + StringTable.ReadString(1845866);
                    lccommand = lccommand + StringTable.ReadString(1846078);
                    // gcFirmnumber is inserted between fixed pieces here and in several later
                    // fragments, so every part of the query sees the same firm value within one
                    // call.
                    lccommand = lccommand + StringTable.ReadString(1846155) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1846252);
                    lccommand = lccommand + StringTable.ReadString(1846390) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    // This fragment uses the numeric gnFinancialyear; the voucher counter
                    // statements further down use the string gcFinancialyear.
                    lccommand = lccommand + StringTable.ReadString(1846465) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                    lccommand = lccommand + StringTable.ReadString(1846546);
                    lccommand = lccommand + StringTable.ReadString(1846655) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    lccommand = lccommand + StringTable.ReadString(1846744);
                    lccommand = lccommand + StringTable.ReadString(1846910);
                    lccommand = lccommand + StringTable.ReadString(986778);
                    lccommand = lccommand + StringTable.ReadString(1846941);
                    lccommand = lccommand + StringTable.ReadString(1846970);
                    lccommand = lccommand + StringTable.ReadString(1847079);
                    lccommand = lccommand + StringTable.ReadString(1847192);
                    lccommand = lccommand + StringTable.ReadString(1847265) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1847368) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    lccommand = lccommand + StringTable.ReadString(1847487);
                    lccommand = lccommand + StringTable.ReadString(1847504) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(915876);
                    lccommand = lccommand + StringTable.ReadString(1847557);
                    lccommand = lccommand + StringTable.ReadString(1847600) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1847677);
                    lccommand = lccommand + StringTable.ReadString(1029522) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1847718);
                    lccommand = lccommand + StringTable.ReadString(1847769);
                    lccommand = lccommand + StringTable.ReadString(1847848);
                    lccommand = lccommand + StringTable.ReadString(1847903);
                    lccommand = lccommand + StringTable.ReadString(1847934);
                    lccommand = lccommand + StringTable.ReadString(1848068);
                    lccommand = lccommand + StringTable.ReadString(1848139);
                    lccommand = lccommand + StringTable.ReadString(1848216);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1848473);
                    lccommand = lccommand + StringTable.ReadString(1848645);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1848722);
                    lccommand = lccommand + StringTable.ReadString(1848894);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(387765);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(1849003);
                    lccommand = lccommand + StringTable.ReadString(1848216);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1849062);
                    lccommand = lccommand + StringTable.ReadString(1848894);
                    lccommand = lccommand + StringTable.ReadString(1849232);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1848722);
                    lccommand = lccommand + StringTable.ReadString(1848894);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(387765);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(1849309);
                    lccommand = lccommand + StringTable.ReadString(1848216);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1848473);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1849368);
                    lccommand = lccommand + StringTable.ReadString(1849542);
                    lccommand = lccommand + StringTable.ReadString(387765);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(1849619);
                    lccommand = lccommand + StringTable.ReadString(1848216);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1849062);
                    lccommand = lccommand + StringTable.ReadString(1849678);
                    lccommand = lccommand + StringTable.ReadString(1849787);
                    lccommand = lccommand + StringTable.ReadString(1848241);
                    lccommand = lccommand + StringTable.ReadString(1848348);
                    lccommand = lccommand + StringTable.ReadString(1848722);
                    lccommand = lccommand + StringTable.ReadString(1848894);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(387765);
                    lccommand = lccommand + StringTable.ReadString(67760);
                    lccommand = lccommand + StringTable.ReadString(1849864);
                    lccommand = lccommand + StringTable.ReadString(1849921);
                    lccommand = lccommand + StringTable.ReadString(1849968);
                    lccommand = lccommand + StringTable.ReadString(1850033);
                    lccommand = lccommand + StringTable.ReadString(1850132);
                    lccommand = lccommand + StringTable.ReadString(1850223);
                    lccommand = lccommand + StringTable.ReadString(1850280);
                    lccommand = lccommand + StringTable.ReadString(1850375);
                    lccommand = lccommand + StringTable.ReadString(1850462);
                    lccommand = lccommand + StringTable.ReadString(1850575);
                    lccommand = lccommand + StringTable.ReadString(1850698);
                    lccommand = lccommand + StringTable.ReadString(1850813);
                    lccommand = lccommand + StringTable.ReadString(1850914);
                    lccommand = lccommand + StringTable.ReadString(1851058);
                    lccommand = lccommand + StringTable.ReadString(1851133) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1851194);
                    lccommand = lccommand + StringTable.ReadString(1851253);
                    lccommand = lccommand + StringTable.ReadString(460241);
                    lccommand = lccommand + StringTable.ReadString(303066);
                    lccommand = lccommand + StringTable.ReadString(303133);
                    lccommand = lccommand + StringTable.ReadString(303208);
                    lccommand = lccommand + StringTable.ReadString(303287);
                    lccommand = lccommand + StringTable.ReadString(303370);
                    lccommand = lccommand + StringTable.ReadString(303455);
                    lccommand = lccommand + StringTable.ReadString(303556);
                    lccommand = lccommand + StringTable.ReadString(460407);
                    // tnAngleselection equal to 2 adds one block here and another near the end of
                    // the query, and also switches a text field in each journal line. Any other
                    // value leaves both blocks out.
                    if (tnAngleselection == 2)
                        {
                        lccommand = lccommand + StringTable.ReadString(918113);
                        lccommand = lccommand + StringTable.ReadString(918206);
                        lccommand = lccommand + StringTable.ReadString(918338);
                        lccommand = lccommand + StringTable.ReadString(918470);
                        lccommand = lccommand + StringTable.ReadString(918602);
                        lccommand = lccommand + StringTable.ReadString(918717);
                        lccommand = lccommand + StringTable.ReadString(918814);
                        lccommand = lccommand + StringTable.ReadString(918941);
                        lccommand = lccommand + StringTable.ReadString(919056);
                        lccommand = lccommand + StringTable.ReadString(919179);
                        lccommand = lccommand + StringTable.ReadString(919311);
                        lccommand = lccommand + StringTable.ReadString(919432);
                        lccommand = lccommand + StringTable.ReadString(919553);
                        lccommand = lccommand + StringTable.ReadString(919676);
                        lccommand = lccommand + StringTable.ReadString(919767);
                        lccommand = lccommand + StringTable.ReadString(919864);
                        lccommand = lccommand + StringTable.ReadString(1851294);
                        }
                    lccommand = lccommand + StringTable.ReadString(1851385);
                    lccommand = lccommand + StringTable.ReadString(1851500);
                    lccommand = lccommand + StringTable.ReadString(1851615);
                    lccommand = lccommand + StringTable.ReadString(1851730);
                    lccommand = lccommand + StringTable.ReadString(1851845);
                    lccommand = lccommand + StringTable.ReadString(1851954);
                    lccommand = lccommand + StringTable.ReadString(1851997);
                    lccommand = lccommand + StringTable.ReadString(1852044);
                    lccommand = lccommand + StringTable.ReadString(1852097);
                    lccommand = lccommand + StringTable.ReadString(1852150);
                    lccommand = lccommand + StringTable.ReadString(1852564);
                    lccommand = lccommand + StringTable.ReadString(1852619);
                    lccommand = lccommand + StringTable.ReadString(1853067);
                    lccommand = lccommand + StringTable.ReadString(1853140);
                    lccommand = lccommand + StringTable.ReadString(1853328);
                    lccommand = lccommand + StringTable.ReadString(1853363);
                    lccommand = lccommand + StringTable.ReadString(1853501) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1853604);
                    lccommand = lccommand + StringTable.ReadString(1853721);
                    lccommand = lccommand + StringTable.ReadString(1853871);
                    lccommand = lccommand + StringTable.ReadString(1854017);
                    lccommand = lccommand + StringTable.ReadString(1854072) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1854145);
                    lccommand = lccommand + StringTable.ReadString(1854256);
                    lccommand = lccommand + StringTable.ReadString(1854315) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1854394);
                    lccommand = lccommand + StringTable.ReadString(1854501);
                    lccommand = lccommand + StringTable.ReadString(1854586) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1854693);
                    lccommand = lccommand + StringTable.ReadString(1854849);
                    lccommand = lccommand + StringTable.ReadString(1854991);
                    lccommand = lccommand + StringTable.ReadString(1855042) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                    lccommand = lccommand + StringTable.ReadString(1855111);
                    lccommand = lccommand + StringTable.ReadString(1855218);
                    lccommand = lccommand + StringTable.ReadString(1855279);
                    // Second optional block for tnAngleselection 2; it carries the firm number in
                    // two places.
                    if (tnAngleselection == 2)
                        {
                        lccommand = lccommand + StringTable.ReadString(1855402);
                        lccommand = lccommand + StringTable.ReadString(1855525) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                        lccommand = lccommand + StringTable.ReadString(1855622);
                        lccommand = lccommand + StringTable.ReadString(1855758);
                        lccommand = lccommand + StringTable.ReadString(1855853) + loLdcommon.gcFirmnumber + StringTable.ReadString(375);
                        lccommand = lccommand + StringTable.ReadString(1855936);
                        }
                    // The closing fragments repeat the end and start dates, so both ends of the
                    // range appear in several places in the query.
                    lccommand = lccommand + StringTable.ReadString(1856057) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    lccommand = lccommand + StringTable.ReadString(1856136) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
                    lccommand = lccommand + StringTable.ReadString(1856215);

                    // The adapter is stored on loLdcommon so the finally block can dispose it
                    // whichever way the method exits; each later statement replaces the stored
                    // reference.
                    loLdcommon.moDataadapter = new OracleDataAdapter(lccommand, loLdcommon.gcConn);
                    DataTable temptable_query = new DataTable();
                    // Fill returns the number of rows added. i is reused afterwards as the index
                    // of the journal loop.
                    int i = loLdcommon.moDataadapter.Fill(temptable_query);

                    // With no rows there is nothing to journal: message 487192 is set, the
                    // connection closed and null returned before any file is created.
                    if (temptable_query.Rows.Count == 0)
                        {
                        loLdcommon.gcErrormessage = StringTable.ReadString(487192);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                            loLdcommon.gcConn.Close();
                            }
                        lbldayend?.Dispose();lbldayend = null;
                        temptable_query?.Dispose();temptable_query = null;
                        return null;
                        }

                    // The table name is set on temptable_query, which is the table returned to the
                    // caller. The copy made next is the one the journal loop and the client table
                    // read.
                    temptable_query.TableName = StringTable.ReadString(1434680);
                    // DefaultView has no sort or filter here, so ToTable gives an independent copy
                    // with the same rows in the same order. The grouping loop depends on that
                    // order: a client's rows must be adjacent, because a new client is detected
                    // only by comparing each row with the previous one.
                    DataTable tempquery = temptable_query.DefaultView.ToTable();

                    DataTable lbltemptable = new DataTable();

                    // Reads the voucher counter row for this firm, financial year, series code and
                    // series tag. Code and tag pass through Sqlvalue before being placed inside
                    // quotes.
                    lccommand = StringTable.ReadString(487361) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                    lccommand = lccommand + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + Sqlvalue(tcSeriescode) + StringTable.ReadString(487441) + Sqlvalue(tcSeriestag) + StringTable.ReadString(487448);

                    loLdcommon.moDataadapter = new OracleDataAdapter(lccommand, loLdcommon.gcConn);
                    int i1 = loLdcommon.moDataadapter.Fill(lbltemptable);

                    // A missing counter row stops the run with message 487507 before any output
                    // file is opened, and every table loaded so far is disposed.
                    if (lbltemptable.Rows.Count == 0) { loLdcommon.gcErrormessage = StringTable.ReadString(487507); if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }; temptable_query?.Dispose();tempquery?.Dispose();lbltemptable?.Dispose();lbldayend?.Dispose();
                        lbldayend = null;
                        temptable_query = null;
                        tempquery = null;
                        lbltemptable = null;
                        return null; }

                    // The stored counter is only the starting number; the loop increments it once
                    // per client group before that group's lines are written.
                    int lnautono = (Convert.ToInt32(lbltemptable.Rows[0][StringTable.ReadString(487596)]));

                    string lcautono = lnautono.ToString().Trim();

                    // Voucher id is a StringTable prefix, the series code padded with spaces to
                    // five characters and the counter padded with zeros to seven digits. Series JV
                    // and counter 42 give the prefix, then JV plus three spaces, then 0000042.
                    // PadRight and PadLeft never shorten, so a longer code or an eight-digit
                    // counter widens the id. This first id is never written, because the first row
                    // always rebuilds it after incrementing.
                    string lcIISecurity = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcautono.PadLeft(7, '0');

                    StreamWriter objTextWriter = null;

                    // Output name is the folder, a fixed piece, the current time in StringTable
                    // format 487323 and an extension. Two runs whose times format alike get the
                    // same name, and the StreamWriter constructor overwrites an existing file.
                    string lctxtfile = lcFilepath + StringTable.ReadString(1434722) + DateTime.Now.ToString(StringTable.ReadString(487323)) + StringTable.ReadString(487352);

                    // The writer stays open for the whole loop and is closed only after the final
                    // counter statement has returned rows.
                    objTextWriter = new StreamWriter(lctxtfile);

                    // Per-group state. lcNewClient holds the grouping key from column 12925 and
                    // lcOldClient the value from column 487654. Both are refreshed from every row,
                    // so when a group is flushed they hold its last row's values.
                    string lcOldClient = string.Empty;
                    string lcNewClient = string.Empty;
                    // lnInteresttilldate sums the amount column over the current group.
                    // lnTotalinteresttilldate holds the tax added to that sum on the client line.
                    double lnTotalinteresttilldate = 0;
                    double lnInteresttilldate = 0;
                    // lnLineTotal sums the same column as lnInteresttilldate, so the two are equal
                    // whenever a group is flushed; it supplies the amount of the offset line.
                    double lnLineTotal = 0;
                    // Tax amounts are reset for each group. Percentages are loaded per group only
                    // when tnApplygst is 1; otherwise they stay at 0 and no tax line is ever
                    // written.
                    double tnCgstAmt = 0, tnSgstAmt = 0, tnIgstAmt = 0, tnUgstAmt = 0;
                    double tnCgstPerc = 0, tnSgstPerc = 0, tnIgstPerc = 0, tnUgstPerc = 0;
                    // Rows are walked in query order. A group is written when the grouping key
                    // changes, and the last group is written after the loop. The first row always
                    // opens a group, because lcNewClient starts empty.
                    for (i = 0; i <= tempquery.Rows.Count - 1; i++)
                        {
                        // IsNullOrEmpty also means a blank key opens a new group on every row that
                        // carries it. Convert.ToString turns a DBNull key into an empty string, so
                        // such rows are never merged.
                        if (lcNewClient != (Convert.ToString(tempquery.Rows[i][StringTable.ReadString(12925)]))|| string.IsNullOrEmpty(lcNewClient))
                            {
                            // The previous group is written only if its sum is non-zero and
                            // strictly greater than tnChargeabove. Smaller or zero sums, and
                            // negative ones when the threshold is non-negative, produce no lines,
                            // yet the counter still advances below for the next group.
                            if (lnInteresttilldate != 0 && lnInteresttilldate > tnChargeabove)
                                {
                                // Each tax is the group sum times its percentage divided by 100,
                                // rounded to two places with Math.Round's default
                                // round-half-to-even rule. With a sum of 1000, CGST 9, SGST 9 and
                                // the others 0, this gives CGST 90 and SGST 90, a total tax of
                                // 180.
                                tnCgstAmt = tnCgstAmt + Math.Round((lnInteresttilldate * tnCgstPerc / 100),2);
                                tnSgstAmt = tnSgstAmt + Math.Round((lnInteresttilldate * tnSgstPerc / 100),2);
                                tnIgstAmt = tnIgstAmt + Math.Round((lnInteresttilldate * tnIgstPerc / 100),2);
                                tnUgstAmt = tnUgstAmt + Math.Round((lnInteresttilldate * tnUgstPerc / 100),2);
                                // Because the tax amounts and this total were reset when the group
                                // opened, the total here is just this group's tax: 180 in the
                                // example.
                                lnTotalinteresttilldate = lnTotalinteresttilldate + tnCgstAmt + tnSgstAmt + tnIgstAmt + tnUgstAmt;
                                // Client line: voucher id, journal date, exchange code, vallan,
                                // book type, lcOldClient, special JV, client key, and interest
                                // plus tax (1000 + 180 = 1180). Then come the four narration
                                // lines, a value from row i-1 (the last row of the group being
                                // closed) and the tnAngleselection text. These writes must come
                                // before the reset below, which replaces the group's values with
                                // the new row's.
                                objTextWriter.WriteLine(lcIISecurity + 
                                        StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                                        + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                        + lcNewClient + StringTable.ReadString(487651) + (lnInteresttilldate + lnTotalinteresttilldate).ToString() + StringTable.ReadString(487790)
                                        + tcNarrationline1 + StringTable.ReadString(487651) + tcNarrationline2 + StringTable.ReadString(487651) + tcNarrationline3 + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054)
                                        + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                                        ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                                        StringTable.ReadString(1437072));
                                // Offset line carries the interest alone (1000 in the example)
                                // against tcOffsetaccount. It is followed by a different
                                // StringTable piece than the client line's amount.
                                if (lnLineTotal != 0)
                                    {
                                    objTextWriter.WriteLine(lcIISecurity + 
                                        StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                                        + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                                        + tcOffsetaccount 
                                        + StringTable.ReadString(487651) + lnLineTotal.ToString() 
                                        + StringTable.ReadString(487710) + tcNarrationline1 
                                        + StringTable.ReadString(487651) + tcNarrationline2 
                                        + StringTable.ReadString(487651) + tcNarrationline3 
                                        + StringTable.ReadString(487651) + tcNarrationline4 
                                        + StringTable.ReadString(1437054)
                                        + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                                        ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                                        StringTable.ReadString(1437072));
                                    }
                                // Each tax line is written only when its amount is non-zero,
                                // against the matching CGST, SGST, IGST or UGST offset account;
                                // all four share the voucher id and narration of the client line.
                                if (tnCgstAmt != 0)
                                    {
                                    objTextWriter.WriteLine(lcIISecurity + 
                                        StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                                        + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) 
                                        + tcCgstoffsetaccount + StringTable.ReadString(487651) + tnCgstAmt.ToString()
                                        + StringTable.ReadString(487710) + tcNarrationline1 
                                        + StringTable.ReadString(487651) + tcNarrationline2 
                                        + StringTable.ReadString(487651) + tcNarrationline3 
                                        + StringTable.ReadString(487651) + tcNarrationline4 
                                        + StringTable.ReadString(1437054)
                                        + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                                        ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                                        StringTable.ReadString(1437072));
                                    }
                                // SGST line, same non-zero rule.
                                if (tnSgstAmt != 0)
                                    {
                                    objTextWriter.WriteLine(lcIISecurity + 
                                        StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                                        + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) 
                                        + tcSgstoffsetaccount + StringTable.ReadString(487651) + tnSgstAmt.ToString()
                                        + StringTable.ReadString(487710) + tcNarrationline1 
                                        + StringTable.ReadString(487651) + tcNarrationline2 
                                        + StringTable.ReadString(487651) + tcNarrationline3 
                                        + StringTable.ReadString(487651) + tcNarrationline4 
                                        + StringTable.ReadString(1437054)
                                        + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                                        ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                                        StringTable.ReadString(1437072));
                                    }
                                // IGST line, same non-zero rule.
                                if (tnIgstAmt != 0)
                                    {
                                    objTextWriter.WriteLine(lcIISecurity + 
                                        StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                                        + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) 
                                        + tcIgstoffsetaccount + StringTable.ReadString(487651) + tnIgstAmt.ToString()
                                        + StringTable.ReadString(487710) + tcNarrationline1 
                                        + StringTable.ReadString(487651) + tcNarrationline2 
                                        + StringTable.ReadString(487651) + tcNarrationline3 
                                        + StringTable.ReadString(487651) + tcNarrationline4 
                                        + StringTable.ReadString(1437054)
                                        + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                                        ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                                        StringTable.ReadString(1437072));
                                    }
                                // UGST line, same non-zero rule.
                                if (tnUgstAmt != 0)
                                    {
                                    objTextWriter.WriteLine(lcIISecurity + 
                                        StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                                        + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) 
                                        + tcUgstoffsetaccount + StringTable.ReadString(487651) + tnUgstAmt.ToString()
                                        + StringTable.ReadString(487710) + tcNarrationline1 
                                        + StringTable.ReadString(487651) + tcNarrationline2 
                                        + StringTable.ReadString(487651) + tcNarrationline3 
                                        + StringTable.ReadString(487651) + tcNarrationline4 
                                        + StringTable.ReadString(1437054)
                                        + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                                        ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                                        StringTable.ReadString(1437072));
                                    }
                                }

                            // Opening the new group: totals and tax amounts are cleared and the
                            // counter is incremented before the id is rebuilt. With a stored
                            // counter of 100, the first client gets 101 and the second 102; after
                            // n groups lnautono is 100 + n.
                            lnLineTotal = 0;
                            lnautono = lnautono + 1;
                            lcautono = lnautono.ToString().Trim();
                            lcIISecurity = StringTable.ReadString(487623) + tcSeriescode.PadRight(5, ' ') + lcautono.PadLeft(7, '0');
                            // lcOldClient is set here and again for every row below, so the
                            // group's last row supplies the value its lines show.
                            lcOldClient = Convert.ToString(tempquery.Rows[i][StringTable.ReadString(487654)]);
                            lnInteresttilldate = 0;
                            lnTotalinteresttilldate = 0;
                            tnCgstAmt = 0;
                            tnSgstAmt = 0;
                            tnIgstAmt = 0;
                            tnUgstAmt = 0;
                            if (tnApplygst == 1)
                                {
                                tnCgstPerc = Convert.ToDouble(tempquery.Rows[i][StringTable.ReadString(587963)]);
                                tnSgstPerc = Convert.ToDouble(tempquery.Rows[i][StringTable.ReadString(587988)]);
                                tnIgstPerc = Convert.ToDouble(tempquery.Rows[i][StringTable.ReadString(588013)]);
                                tnUgstPerc = Convert.ToDouble(tempquery.Rows[i][StringTable.ReadString(588038)]);
                                }
                            lcNewClient = Convert.ToString(tempquery.Rows[i][StringTable.ReadString(12925)]);
                            }
                        // Runs for every row, so the key and old-client values track the latest
                        // row. The flush at the next key change, or after the loop, uses them.
                        lcNewClient = Convert.ToString(tempquery.Rows[i][StringTable.ReadString(12925)]);
                        lcOldClient = Convert.ToString(tempquery.Rows[i][StringTable.ReadString(487654)]);
                        // The same amount column feeds both sums. A DBNull amount throws and ends
                        // the run in the catch block.
                        lnInteresttilldate = lnInteresttilldate + (Convert.ToDouble(tempquery.Rows[i][StringTable.ReadString(1856322)]));
                        lnLineTotal = lnLineTotal + (Convert.ToDouble(tempquery.Rows[i][StringTable.ReadString(1856322)]));
                        }

                    // Flushes the last group under the same rules, since the loop writes a group
                    // only when it sees the next key. Here i equals the row count, so row i-1 is
                    // the final row, and the earlier empty-result check guarantees there is one.
                    if (lnInteresttilldate != 0 && lnInteresttilldate > tnChargeabove)
                        {
                        // Same rounding per tax as inside the loop, applied to the final group's
                        // sum.
                        tnCgstAmt = tnCgstAmt + Math.Round((lnInteresttilldate * tnCgstPerc / 100), 2);
                        tnSgstAmt = tnSgstAmt + Math.Round((lnInteresttilldate * tnSgstPerc / 100), 2);
                        tnIgstAmt = tnIgstAmt + Math.Round((lnInteresttilldate * tnIgstPerc / 100), 2);
                        tnUgstAmt = tnUgstAmt + Math.Round((lnInteresttilldate * tnUgstPerc / 100), 2);
                        lnTotalinteresttilldate = lnTotalinteresttilldate + tnCgstAmt + tnSgstAmt + tnIgstAmt + tnUgstAmt;

                        // Client line for the final group, built the same way as the one inside
                        // the loop.
                        objTextWriter.WriteLine(lcIISecurity + 
                            StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) 
                            + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                            + lcNewClient + StringTable.ReadString(487651) + (lnInteresttilldate + lnTotalinteresttilldate).ToString()
                            + StringTable.ReadString(487790) + tcNarrationline1 
                            + StringTable.ReadString(487651) + tcNarrationline2 
                            + StringTable.ReadString(487651) + tcNarrationline3 
                            + StringTable.ReadString(487651) + tcNarrationline4 
                            + StringTable.ReadString(1437054) 
                            + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                            ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                            StringTable.ReadString(1437072));
                        }
                    // The final offset line repeats the threshold test. Because lnLineTotal equals
                    // lnInteresttilldate, the outcome matches the client line's condition.
                    if (lnLineTotal != 0 && lnLineTotal > tnChargeabove)
                        {
                        objTextWriter.WriteLine(lcIISecurity + 
                            StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                            + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) 
                            + tcOffsetaccount + StringTable.ReadString(487651) + lnLineTotal.ToString() 
                            + StringTable.ReadString(487710) + tcNarrationline1 
                            + StringTable.ReadString(487651) + tcNarrationline2 
                            + StringTable.ReadString(487651) + tcNarrationline3 
                            + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) 
                            + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                            ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                            StringTable.ReadString(1437072));
                        }
                    // If the final group fell at or below the threshold, its tax amounts are still
                    // 0 from the reset, so these tax lines are skipped as well.
                    if (tnCgstAmt != 0)
                        {
                        objTextWriter.WriteLine(lcIISecurity + 
                            StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651)
                            + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651) 
                            + tcCgstoffsetaccount + StringTable.ReadString(487651) + tnCgstAmt.ToString()
                            + StringTable.ReadString(487710) + tcNarrationline1 
                            + StringTable.ReadString(487651) + tcNarrationline2 
                            + StringTable.ReadString(487651) + tcNarrationline3 
                            + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054)
                            + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                            ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                            StringTable.ReadString(1437072));
                        }
                    // SGST line for the final group.
                    if (tnSgstAmt != 0)
                        {
                        objTextWriter.WriteLine(lcIISecurity + 
                            StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) 
                            + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                            + tcSgstoffsetaccount + StringTable.ReadString(487651) + tnSgstAmt.ToString()
                            + StringTable.ReadString(487710) + tcNarrationline1 
                            + StringTable.ReadString(487651) + tcNarrationline2 
                            + StringTable.ReadString(487651) + tcNarrationline3 
                            + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054)
                            + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                            ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                            StringTable.ReadString(1437072));
                        }
                    // IGST line for the final group.
                    if (tnIgstAmt != 0)
                        {
                        objTextWriter.WriteLine(lcIISecurity + 
                            StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) 
                            + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                            + tcIgstoffsetaccount + StringTable.ReadString(487651) + tnIgstAmt.ToString()
                            + StringTable.ReadString(487710) + tcNarrationline1 
                            + StringTable.ReadString(487651) + tcNarrationline2 
                            + StringTable.ReadString(487651) + tcNarrationline3 
                            + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) 
                            + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                            ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                            StringTable.ReadString(1437072));
                        }
                    // UGST line for the final group.
                    if (tnUgstAmt != 0)
                        {
                        objTextWriter.WriteLine(lcIISecurity + 
                            StringTable.ReadString(487651) + tdJournaldate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(487651) + tcExchcode + StringTable.ReadString(487651) + tnSpecialvallan.ToString() + StringTable.ReadString(487651) + tcSpecialbooktypecode + StringTable.ReadString(487651) 
                            + lcOldClient + StringTable.ReadString(487651) + tcSpecialjv + StringTable.ReadString(487651)
                            + tcUgstoffsetaccount + StringTable.ReadString(487651) + tnUgstAmt.ToString()
                            + StringTable.ReadString(487710) + tcNarrationline1 
                            + StringTable.ReadString(487651) + tcNarrationline2 
                            + StringTable.ReadString(487651) + tcNarrationline3 
                            + StringTable.ReadString(487651) + tcNarrationline4 + StringTable.ReadString(1437054) 
                            + Convert.ToString(tempquery.Rows[i - 1][StringTable.ReadString(619948)]) + StringTable.ReadString(1437061) +
                            ((tnAngleselection == 2) ? StringTable.ReadString(1128469) : StringTable.ReadString(503477)) +
                            StringTable.ReadString(1437072));
                        }
                    
                    // The counter table is cleared so it can be filled again by the second
                    // statement.
                    lbltemptable.Clear();

                    // The second statement starts from a different StringTable fragment than the
                    // counter read but uses the same firm, year, series code and tag.
                    lccommand = StringTable.ReadString(1437383) + loLdcommon.gcFirmnumber + StringTable.ReadString(487436);
                    // It carries the final counter value, the starting number plus one per client
                    // group; for example, 100 + 3 = 103 after three groups.
                    lccommand = lccommand + StringTable.ReadString(39421) + loLdcommon.gcFinancialyear + StringTable.ReadString(487441) + Sqlvalue(tcSeriescode) + StringTable.ReadString(487441) + Sqlvalue(tcSeriestag) + StringTable.ReadString(487436) + lnautono.ToString() + StringTable.ReadString(1437464);

                    loLdcommon.moDataadapter = new OracleDataAdapter(lccommand, loLdcommon.gcConn);
                    int i13 = loLdcommon.moDataadapter.Fill(lbltemptable);

                    // If the second statement returns no rows, the call fails with message 487507
                    // after the file has been written, and tcOutputfile stays null.
                    if (lbltemptable.Rows.Count == 0)
                        {
                        loLdcommon.gcErrormessage = StringTable.ReadString(487507);
                        // Disposing the writer flushes and closes it, so the lines written so far
                        // remain in the file on disk.
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }; objTextWriter?.Dispose();temptable_query?.Dispose();tempquery?.Dispose();lbltemptable?.Dispose();lbldayend?.Dispose();
                        objTextWriter = null;
                        temptable_query = null;
                        tempquery = null;
                        lbltemptable = null;
                        lbldayend = null;return null;
                        }

                    // Close flushes buffered text so the file is complete before its path is
                    // handed back.
                    if (objTextWriter != null) { objTextWriter.Close(); }

                    // The path is returned only after the writer is closed and the final counter
                    // statement has returned rows.
                    tcOutputfile = lctxtfile;
                    // The client table copies three columns from every query row. The distinct
                    // flag is false, so a client with several rows appears several times.
                    tblClientmaster = tempquery.DefaultView.ToTable(StringTable.ReadString(1437521),false, new string[] { StringTable.ReadString(12925), StringTable.ReadString(13016), StringTable.ReadString(487654) });

                    // temptable_query is left undisposed because it is the return value.
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }; objTextWriter?.Dispose();tempquery?.Dispose();lbltemptable?.Dispose();lbldayend?.Dispose();
                    objTextWriter = null;
                    tempquery = null;
                    lbltemptable = null;
                    lbldayend = null;

                    // On success gcErrormessage carries StringTable text 12071 followed by the
                    // returned row count, not an error.
                    loLdcommon.gcErrormessage = StringTable.ReadString(12071) + temptable_query.Rows.Count.ToString();
                    return temptable_query;
                    }
                    catch (Exception loerr)
                    {
                        // Builds a trace fragment for the message. When the StringTable pattern
                        // matches past the start of the stack trace, the fragment is the text
                        // starting six characters after the first occurrence of another
                        // StringTable piece; otherwise strackdet stays empty.
                        String strackdet = string.Empty;
                        if (Regex.IsMatch(loerr.StackTrace, StringTable.ReadString(12078)))
                        {
                           
                            if (Regex.Match(loerr.StackTrace, StringTable.ReadString(12078)).Index > 0)
                            {
                              
                                strackdet = System.Convert.ToString(loerr.StackTrace.Substring(loerr.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                                 
                            }
                        }
                        // The message combines a fixed prefix, the exception text, a line break,
                        // the method name and the trace fragment.
                        loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loerr.Message + System.Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + strackdet;
                        // WriteToErrorLog also receives the last SQL text built, so a database
                        // error can be matched to the statement that raised it.
                        loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loerr.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lccommand);
                        // The connection is closed and tcOutputfile cleared, so a caller never
                        // gets a path from a failed run.
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        tcOutputfile = null;
                        return null;
                        }
                    finally
                    {
                    // Runs on every exit, success included. It disposes and nulls the adapter and
                    // connection on loLdcommon, so a later call with the same object finds gcConn
                    // null unless the caller supplies a new open connection first.
                    loLdcommon.moDataadapter?.Dispose();
                    loLdcommon.moDataadapter = null;
                    // Disposing the connection also closes it if it is still open.
                    loLdcommon.gcConn?.Dispose();
                    loLdcommon.gcConn = null;
                    }
                 }
      
        /// <summary>
        /// Returns a copy of a client table read from Oracle, with one extra row for every client
        /// key in the tcSpanIntxmlfile XML that the table does not already contain; returns null
        /// with gcErrormessage set on failure. tdTransactiondate goes into the new rows and their
        /// file names, and tcFilepath is the folder for those names. No file is written here.
        /// </summary>
        public DataTable Interestdigitalclifilter(
            DateTime tdTransactiondate, ldclasslibrary loLdcommon, int tnAngleselection,
                                                   int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath,
                                                   int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter, string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract,
            double tnStartcontractno, double tnEndcontractno,
            string tcContractselfilter,
            int tnIgnoresubbroker, string tcSpanIntxmlfile)
        {
            // Declared outside the try so the catch can log the SQL text; it stays null if the
            // failure comes before the query is built.
            string lccommand = null;
                    try
                     {
                        // Same connection and process-bitness checks as the interest method, with
                        // the same messages.
                        if (loLdcommon.gcConn.State != ConnectionState.Open)
                        {
                            loLdcommon.gcErrormessage = StringTable.ReadString(1);
                            return null;
                        }
                        if (Environment.Is64BitOperatingSystem == true)
                            {
                            if (Environment.Is64BitProcess == false)
                                {
                                loLdcommon.gcErrormessage = StringTable.ReadString(205);
                                if (loLdcommon.gcConn.State == ConnectionState.Open)
                                    {
                                    loLdcommon.gcConn.Close();
                                    }
                                return null;
                                }
                            }

                        // File.Exists returns false for a missing file, a null or empty path, or a
                        // path the process lacks permission to check. Each of these gives message
                        // 420948 wrapped around the path.
                        if(System.IO.File.Exists(tcSpanIntxmlfile)!=true)
                        {
                        loLdcommon.gcErrormessage = StringTable.ReadString(420948) + tcSpanIntxmlfile + StringTable.ReadString(633749);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                            loLdcommon.gcConn.Close();
                            }
                        return null;
                        }

                        // The table starts with no columns, so the XML must carry its own schema
                        // for ReadXml to create them and load the rows.
                        DataTable lblChargelogicValues = new DataTable();
                        System.Data.XmlReadMode xml_normalized;
                        // Prohibiting DTDs and clearing the resolver stops the reader from
                        // processing document type declarations or fetching external resources. A
                        // file containing a DTD raises an exception that ends in the catch block.
                        using (XmlReader loXmlreader = XmlReader.Create(tcSpanIntxmlfile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                            {
                            xml_normalized = lblChargelogicValues.ReadXml(loXmlreader);
                            }
                        // An XML table with no rows gives message 982960, and no Oracle query is
                        // run.
                        if (lblChargelogicValues.Rows.Count == 0)
                            {
                            loLdcommon.gcErrormessage = StringTable.ReadString(982960);
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                                {
                                loLdcommon.gcConn.Close();
                                }
                            lblChargelogicValues?.Dispose();lblChargelogicValues = null;
                            return null;
                            }
                
                        DataTable loClientmastertable = new DataTable();

                        // The client query is built only from fixed StringTable fragments; no
                        // value from this call goes into it.
                        lccommand = StringTable.ReadString(983067);
                        lccommand = lccommand + StringTable.ReadString(983132);
                        lccommand = lccommand + StringTable.ReadString(983195);
                        lccommand = lccommand + StringTable.ReadString(983260);
                        lccommand = lccommand + StringTable.ReadString(983325);
                        lccommand = lccommand + StringTable.ReadString(983392);
                        lccommand = lccommand + StringTable.ReadString(983461);
                        lccommand = lccommand + StringTable.ReadString(983526);
                        lccommand = lccommand + StringTable.ReadString(983593);
                        lccommand = lccommand + StringTable.ReadString(983662);
                        lccommand = lccommand + StringTable.ReadString(983729);
                        lccommand = lccommand + StringTable.ReadString(983790);
                        lccommand = lccommand + StringTable.ReadString(983857);
                        lccommand = lccommand + StringTable.ReadString(983920);
                        lccommand = lccommand + StringTable.ReadString(983987);
                        lccommand = lccommand + StringTable.ReadString(984056);
                        lccommand = lccommand + StringTable.ReadString(984101);
                        lccommand = lccommand + StringTable.ReadString(984162);
                        lccommand = lccommand + StringTable.ReadString(984223);
                        lccommand = lccommand + StringTable.ReadString(984294);
                        lccommand = lccommand + StringTable.ReadString(617242);
                        lccommand = lccommand + StringTable.ReadString(984355);
                        // Stored on loLdcommon so the finally block can dispose it.
                        loLdcommon.moDataadapter = new OracleDataAdapter(lccommand, loLdcommon.gcConn);
                        // The fill defines the table's columns from the query. Every row added
                        // below must fit those columns and their types.
                        int i = loLdcommon.moDataadapter.Fill(loClientmastertable);
                        // Setting the primary key enforces uniqueness at once, so duplicate or
                        // null values in that column throw here. Rows.Find then looks up by this
                        // key.
                        loClientmastertable.PrimaryKey = new DataColumn[] { loClientmastertable.Columns[StringTable.ReadString(984398)]};
                      
                      
                        // Each XML row is looked up by its column 12925 value; only rows with no
                        // match become new client rows.
                        for (int cnt=0;cnt<=lblChargelogicValues.Rows.Count-1; cnt ++)
                            {
                            // The added row joins the keyed table, so a later XML row with the
                            // same key finds it and is skipped. Duplicates in the XML therefore
                            // yield a single added row.
                            if (loClientmastertable.Rows.Find(new object[] { lblChargelogicValues.Rows[cnt][StringTable.ReadString(12925)] }) == null)
                                {
                                string lcOutputfile = string.Empty;
                                // Per-client path: folder, a fixed piece, the transaction date in
                                // StringTable format 421292, another piece, the trimmed client key
                                // and an extension. The path is only recorded and checked for
                                // existence.
                                lcOutputfile = tcFilepath + StringTable.ReadString(984415) + tdTransactiondate.ToString(StringTable.ReadString(421292)) + StringTable.ReadString(984424) + Convert.ToString(lblChargelogicValues.Rows[cnt][StringTable.ReadString(12925)]).Trim() + StringTable.ReadString(984427);
                                // New row values: firm number and year come from loLdcommon, the
                                // client key and name are copied from the XML, and the remaining
                                // bookkeeping columns get fixed StringTable texts or zeros.
                                DataRow dr = loClientmastertable.NewRow();
                                dr[StringTable.ReadString(984436)] = loLdcommon.gcFirmnumber;
                                dr[StringTable.ReadString(984451)] = loLdcommon.gcFinancialyear;
                                dr[StringTable.ReadString(984398)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(12925)];
                                dr[StringTable.ReadString(984468)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(13016)];
                                dr[StringTable.ReadString(984485)] = StringTable.ReadString(984504);
                                dr[StringTable.ReadString(984511)] = tdTransactiondate;
                                dr[StringTable.ReadString(619651)] =StringTable.ReadString(621969);
                                dr[StringTable.ReadString(619679)]=StringTable.ReadString(621969);
                                dr[StringTable.ReadString(984530)] = 0;
                                dr[StringTable.ReadString(12802)] = lcOutputfile;
                                dr[StringTable.ReadString(984553)] = StringTable.ReadString(621969);
                                dr[StringTable.ReadString(984566)] = StringTable.ReadString(621969);
                                // These columns are copied from XML columns, some with different
                                // names on each side. A column missing from the XML, or a value
                                // the target column's type cannot take, throws into the catch
                                // block.
                                dr[StringTable.ReadString(984585)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(984585)];
                                dr[StringTable.ReadString(984602)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(984621)];
                                dr[StringTable.ReadString(984638)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(984651)];
                                dr[StringTable.ReadString(984668)]=0;
                                dr[StringTable.ReadString(984687)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(984700)];
                                dr[StringTable.ReadString(984715)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(487654)];
                                dr[StringTable.ReadString(984730)]=lblChargelogicValues.Rows[cnt][StringTable.ReadString(984730)];
                                // The status column gets one of two StringTable values, depending
                                // on whether the per-client file exists at the moment of the call.
                                if (File.Exists(lcOutputfile) == true)
                                    {
                                    dr[StringTable.ReadString(984745)] = StringTable.ReadString(984768);
                                    }
                                else
                                    {
                                    dr[StringTable.ReadString(984745)] = StringTable.ReadString(984783);
                                    }
                                // Rows are added in memory only; this method writes nothing back
                                // to Oracle.
                                loClientmastertable.Rows.Add(dr);

                                }                  
                            }

                        // A filled DataTable no longer needs the connection, so closing here
                        // leaves the rows intact.
                        if (loLdcommon.gcConn.State == ConnectionState.Open){loLdcommon.gcConn.Close();}

                        lccommand = null;
                        lblChargelogicValues?.Dispose();
                        lblChargelogicValues = null;
                        // Returns an independent copy made through DefaultView, which includes the
                        // added rows along with the loaded ones.
                        return loClientmastertable.DefaultView.ToTable();
                    }
                    catch (Exception loerr)
                        {
                        // Same error formatting and logging as the interest method; lccommand here
                        // is either null or the client query text.
                        String strackdet = string.Empty;
                        if (Regex.IsMatch(loerr.StackTrace, StringTable.ReadString(12078)))
                            {
                            if (Regex.Match(loerr.StackTrace, StringTable.ReadString(12078)).Index > 0)
                                {
                                strackdet = System.Convert.ToString(loerr.StackTrace.Substring(loerr.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
                                }
                            }
                        loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loerr.Message + System.Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + strackdet;
                        loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loerr.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), lccommand);
                        // Closes the connection before returning null; the finally block then
                        // disposes it.
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        return null;
                        }
                    finally
                    {
                    // Same cleanup as the interest method: the adapter and connection on
                    // loLdcommon are disposed and set to null on every exit.
                    loLdcommon.moDataadapter?.Dispose();
                    loLdcommon.moDataadapter = null;
                    loLdcommon.gcConn?.Dispose();
                    loLdcommon.gcConn = null;
                     }
        }
    }
}
