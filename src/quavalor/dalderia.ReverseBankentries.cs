/*
 * Builds and runs one Oracle query for a client's bank entries up to an end date. It returns the
 * rows in a DataTable, or null on failure, and leaves status text in loLdcommon.gcErrormessage.
 * ReverseBankentries first checks the shared connection and the process bitness. It then builds
 * two optional restrictions on the first two characters of the session sub-branch code, using the
 * branch and hierarchy settings held in loLdcommon. The query is assembled from StringTable pieces
 * with the financial year, firm number, client code, end date and both restrictions spliced in;
 * quoted values go through EscapeSqlLiteral. After filling the table it tidies four bank columns
 * per row, and on each exit it closes the shared connection if it is still open.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using Resources;

namespace quavalor
{
    public partial class dalderia : Business.BllDisposable
    {
        /// <summary>
        /// Callers must pass loLdcommon with gcConn already open, and the method closes that
        /// connection before returning, so a later call needs it reopened first. tcClientcode is
        /// quoted into the query text after escaping, and tdEnddate is rendered as text rather than
        /// bound as a parameter.
        /// </summary>
        public DataTable ReverseBankentries(string tcClientcode, Ldcommon.ldclasslibrary loLdcommon,DateTime tdEnddate)
        {
            // Starts empty so the catch block can log whatever query text had been built when the
            // failure occurred. An exception before query assembly therefore logs an empty query.
            string lcQuery = "";
            // Both fragments stay empty unless the branch rules below fill them. Each is spliced
            // into the query at two places, so an empty value adds no restriction at either place.
            string lcSubBranchWhere, lcWhere;

            try
            {
            // A connection that is not open returns null at once, without touching the connection;
            // the error text is the only signal to the caller.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            { loLdcommon.gcErrormessage = "Connection closed."; return null; } 

            // On a 64-bit operating system a 32-bit process is refused: the message is set, the
            // connection is closed and null is returned before any query is built. On a 32-bit
            // operating system this check is skipped.
            if (Environment.Is64BitOperatingSystem == true )
            {
                if (Environment.Is64BitProcess == false)
                { loLdcommon.gcErrormessage = "expired."; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } return null; }
            }
            

            lcSubBranchWhere = ""; lcWhere = ""; 

            // A null branch id leaves both fragments empty, so the query runs with no sub-branch
            // restriction. An empty string here throws in Substring and ends in the catch block.
            if (loLdcommon.gcBranchid != null)
            { 
            // Only ids beginning with V are restricted, and the id VLIMITTED is excluded below.
            // Any other id, like a null one, gets no restriction.
            if (loLdcommon.gcBranchid.Substring(0,1)=="V")
            { 

            if (loLdcommon.gcBranchid!="VLIMITTED")
            {
                // With gnSubho equal to 1, the user gets a list of allowed codes from
                // gaSubbranchho and may also get the hierarchy filter in lcWhere. Otherwise only
                // their own gcBranchcode is allowed.
                if (loLdcommon.gnSubho==1)
                {
                int i= 1;
                lcSubBranchWhere=" and substr(ladsession.subbranchcode,1,2) in ('" ;
                // Each code is written as the table text ReadString(13116), the escaped code and a
                // closing quote. A following non-blank entry adds a comma and an opening quote; a
                // blank next entry or the end of the array closes the list. For codes AB, CD and a
                // blank, the list holds AB and CD and the loop stops at the blank.
                for (i=0;i<=loLdcommon.gaSubbranchho.Length-1;i++)
                { 
                lcSubBranchWhere=lcSubBranchWhere + StringTable.ReadString(13116) + EscapeSqlLiteral(loLdcommon.gaSubbranchho[i]) + "'";
                if (i+1 <= loLdcommon.gaSubbranchho.Length-1)
                {
                // A blank entry acts as a terminator, so any codes after the first blank are
                // ignored.
                if (loLdcommon.gaSubbranchho[i+1].Trim()!=String.Empty)
                    {
                        lcSubBranchWhere=lcSubBranchWhere +",'"; }
                    else
                    { 
                        lcSubBranchWhere=lcSubBranchWhere + ")"; 
                        break; 
                    } 

                }
                else
                {
                    lcSubBranchWhere=lcSubBranchWhere + ")";
                }
            }

                 // The hierarchy filter is built only when at least one of these eight flags is 1.
                 // It reads its codes from gaSubbranchcode, not from gaSubbranchho.
                 if (loLdcommon.gnFamilyfilter==1 ||
                    loLdcommon.gnSubFamilyfilter==1 ||
                    loLdcommon.gnDealerfilter==1 || 
                    loLdcommon.gnTeamleaderfilter ==1 ||
                    loLdcommon.gnIntroducerfilter ==1 || 
                    loLdcommon.gnRelationshipfilter==1 || 
                    loLdcommon.gnCurDealerfilter ==1 ||
                    loLdcommon.gnCrossdealerfilter  ==1)
                { 

                i=0; 
                // Each fragment begins with and, so it adds a condition to whatever precedes it in
                // the query text.
                lcWhere=lcWhere + " and substr(ladsession.subbranchcode,1,2) in ('" ; 

                // The prefix for every code depends on a single flag, checked in a fixed order:
                // family, sub-family, dealer, current dealer, cross dealer, team leader,
                // introducer. When several flags are 1, the first one in this order wins for all
                // codes.
                for (i=0;i<=loLdcommon.gaSubbranchcode.Length-1;i++)
                {        
                    if (loLdcommon.gnFamilyfilter==1)
                    {
                        lcWhere=lcWhere + StringTable.ReadString(13161) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                    }
                    else if (loLdcommon.gnSubFamilyfilter==1)
                    {
                        lcWhere=lcWhere + StringTable.ReadString(13194) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                    }
                    else if (loLdcommon.gnDealerfilter==1)
                    {
                        lcWhere=lcWhere + StringTable.ReadString(13233) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                    }
                    else if (loLdcommon.gnCurDealerfilter==1)
                        {
                            lcWhere=lcWhere + StringTable.ReadString(13274) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'"; 
                        }
                        else if (loLdcommon.gnCrossdealerfilter==1)
                            {
                                // Cross dealer reuses the dealer prefix and also requires the
                                // first two characters of con.subbranchcode to equal the same
                                // code, so each list element carries an extra condition.
                                lcWhere=lcWhere + StringTable.ReadString(13233) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "' and substr(con.subbranchcode,1,2)='" + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'" ;
                            }

                            else if (loLdcommon.gnTeamleaderfilter==1)
                            {
                                lcWhere=lcWhere + StringTable.ReadString(13380) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'";
                            }
                            else if (loLdcommon.gnIntroducerfilter ==1)
                            {
                                lcWhere=lcWhere + StringTable.ReadString(13423) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'"; 
                            }
                            else 
                            { 
                                // Reached only when none of the seven flags above is 1; given the
                                // outer condition, that means gnRelationshipfilter is the one set.
                                lcWhere=lcWhere + StringTable.ReadString(13474) + EscapeSqlLiteral(loLdcommon.gaSubbranchcode[i]) + "'"; 
                            }
                        
                        // The list is closed the same way as in the gaSubbranchho loop: a comma
                        // before the next non-blank code, and a parenthesis at the end of the
                        // array or before the first blank entry.
                        if (i+1 <= loLdcommon.gaSubbranchcode.Length-1)
                        {
                            if (loLdcommon.gaSubbranchcode[i+1].Trim()!= String.Empty)
                            {
                                lcWhere=lcWhere +",'"; 
                            }
                            else 
                            {
                                lcWhere=lcWhere +")"; break; 
                            }

                        }
                        else
                        {
                            lcWhere=lcWhere +")";
                        } 
                    }

                } 
            }
            else
            {
                // Without sub-head-office rights the user sees only their own branch code
                // instead of a list.
                lcSubBranchWhere= " and substr(ladsession.subbranchcode,1,2)='" + EscapeSqlLiteral(loLdcommon.gcBranchcode) + "'";
            }
            }
        }
        }
 

            DataTable loDatatable = new DataTable();
            lcQuery = "";
                // The query is built from StringTable fragments in this exact order. Moving a line
                // changes the SQL text, so any insertion must keep its position relative to the
                // pieces around it.
                lcQuery=lcQuery+ StringTable.ReadString(608522);
                lcQuery=lcQuery+ StringTable.ReadString(608569);
                lcQuery=lcQuery+ StringTable.ReadString(608642);
                lcQuery=lcQuery+ StringTable.ReadString(608715);
                lcQuery=lcQuery+ StringTable.ReadString(608804);
                lcQuery=lcQuery+ StringTable.ReadString(608885);
                lcQuery=lcQuery+ StringTable.ReadString(608968);
                lcQuery=lcQuery+ StringTable.ReadString(609057);
                lcQuery=lcQuery+ StringTable.ReadString(609136);
                lcQuery=lcQuery+ StringTable.ReadString(609221);
                lcQuery=lcQuery+ StringTable.ReadString(609298);
                lcQuery=lcQuery+ StringTable.ReadString(609377);
                lcQuery=lcQuery+ StringTable.ReadString(609464);
                lcQuery=lcQuery+ StringTable.ReadString(132812);
                lcQuery=lcQuery+ StringTable.ReadString(609569);
                lcQuery=lcQuery+ StringTable.ReadString(609664);
                lcQuery=lcQuery+ StringTable.ReadString(609914);
                lcQuery=lcQuery+ StringTable.ReadString(609949);
                lcQuery=lcQuery+ StringTable.ReadString(610016);
                lcQuery=lcQuery+ StringTable.ReadString(610077);
                lcQuery=lcQuery+ StringTable.ReadString(610130);
                lcQuery=lcQuery+ StringTable.ReadString(610193);
                lcQuery=lcQuery+ StringTable.ReadString(610286);
                lcQuery=lcQuery+ StringTable.ReadString(610422);
                lcQuery=lcQuery+ StringTable.ReadString(610495);
                lcQuery=lcQuery+ StringTable.ReadString(610572);
                // The financial year is numeric and is inserted without quoting or escaping.
                // ReadString(5646) follows it here, as it does after every other financial year
                // value.
                lcQuery=lcQuery+ StringTable.ReadString(610675) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(610744);
                lcQuery=lcQuery+ StringTable.ReadString(610821);
                lcQuery=lcQuery+ StringTable.ReadString(610910);
                lcQuery=lcQuery+ StringTable.ReadString(610991);
                lcQuery=lcQuery+ StringTable.ReadString(611096) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(611167);
                lcQuery=lcQuery+ StringTable.ReadString(611232);
                lcQuery=lcQuery+ StringTable.ReadString(611327);
                lcQuery=lcQuery+ StringTable.ReadString(611414);
                lcQuery=lcQuery+ StringTable.ReadString(611521) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                // The firm number is escaped so a single quote in it cannot end the literal early.
                // Each firm insertion is followed by ReadString(375).
                lcQuery=lcQuery+ StringTable.ReadString(611594) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(611651) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(611710);
                lcQuery=lcQuery+ StringTable.ReadString(611801);
                lcQuery=lcQuery+ StringTable.ReadString(611876);
                lcQuery=lcQuery+ StringTable.ReadString(611961);
                lcQuery=lcQuery+ StringTable.ReadString(612024);
                lcQuery=lcQuery+ StringTable.ReadString(141092);
                lcQuery=lcQuery+ StringTable.ReadString(612103);
                lcQuery=lcQuery+ StringTable.ReadString(544150);
                lcQuery=lcQuery+ StringTable.ReadString(544249);
                lcQuery=lcQuery+ StringTable.ReadString(544344);
                lcQuery=lcQuery+ StringTable.ReadString(544431);
                lcQuery=lcQuery+ StringTable.ReadString(544478);
                lcQuery=lcQuery+ StringTable.ReadString(544563);
                lcQuery=lcQuery+ StringTable.ReadString(544648);
                lcQuery=lcQuery+ StringTable.ReadString(544733);
                lcQuery=lcQuery+ StringTable.ReadString(544818);
                lcQuery=lcQuery+ StringTable.ReadString(544903);
                lcQuery=lcQuery+ StringTable.ReadString(612220);
                lcQuery=lcQuery+ StringTable.ReadString(612301);
                lcQuery=lcQuery+ StringTable.ReadString(545004);
                lcQuery=lcQuery+ StringTable.ReadString(545097);
                lcQuery=lcQuery+ StringTable.ReadString(612416);
                lcQuery=lcQuery+ StringTable.ReadString(545287);
                lcQuery=lcQuery+ StringTable.ReadString(545330);
                lcQuery=lcQuery+ StringTable.ReadString(545391);
                lcQuery=lcQuery+ StringTable.ReadString(545502);
                lcQuery=lcQuery+ StringTable.ReadString(545605);
                lcQuery=lcQuery+ StringTable.ReadString(545732) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(545811);
                lcQuery=lcQuery+ StringTable.ReadString(545876);
                lcQuery=lcQuery+ StringTable.ReadString(545979);
                lcQuery=lcQuery+ StringTable.ReadString(546084);
                lcQuery=lcQuery+ StringTable.ReadString(546187);
                lcQuery=lcQuery+ StringTable.ReadString(546262);
                lcQuery=lcQuery+ StringTable.ReadString(546418);
                lcQuery=lcQuery+ StringTable.ReadString(546770);
                lcQuery=lcQuery+ StringTable.ReadString(546851);
                lcQuery=lcQuery+ StringTable.ReadString(188979);
                lcQuery=lcQuery+ StringTable.ReadString(546964);
                lcQuery=lcQuery+ StringTable.ReadString(547079);
                lcQuery=lcQuery+ StringTable.ReadString(547223) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(612521);
                lcQuery=lcQuery+ StringTable.ReadString(547375) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(547452);
                lcQuery=lcQuery+ StringTable.ReadString(612608);
                lcQuery=lcQuery+ StringTable.ReadString(612721);
                lcQuery=lcQuery+ StringTable.ReadString(612867) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(612944);
                lcQuery=lcQuery+ StringTable.ReadString(613019);
                lcQuery=lcQuery+ StringTable.ReadString(613146);
                lcQuery=lcQuery+ StringTable.ReadString(613286);
                lcQuery=lcQuery+ StringTable.ReadString(613413);
                lcQuery=lcQuery+ StringTable.ReadString(613577) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(613652) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(613743);
                lcQuery=lcQuery+ StringTable.ReadString(613834);
                lcQuery=lcQuery+ StringTable.ReadString(613921);
                // The client code is escaped the same way. A null client code adds nothing to the
                // text, because concatenating null adds no characters.
                lcQuery=lcQuery+ StringTable.ReadString(614024) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
                // The end date is written as a two-digit day, an abbreviated month name and a
                // four-digit year. MMM uses the current culture's month names, so the resulting
                // text depends on the thread culture.
                lcQuery=lcQuery+ StringTable.ReadString(614105) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                lcQuery=lcQuery+ StringTable.ReadString(614200);
                lcQuery=lcQuery+ StringTable.ReadString(614295);
                lcQuery=lcQuery+ StringTable.ReadString(614410);
                lcQuery=lcQuery+ StringTable.ReadString(614554);
                 // Inserts the sub-branch and hierarchy fragments. The same pair is inserted again
                 // further down, so a change to either restriction affects both places.
                 lcQuery=lcQuery + StringTable.ReadString(5646) + lcSubBranchWhere + StringTable.ReadString(5646) + lcWhere;
                lcQuery=lcQuery+ StringTable.ReadString(548098);
                lcQuery=lcQuery+ StringTable.ReadString(614645);
                lcQuery=lcQuery+ StringTable.ReadString(548214);
                lcQuery=lcQuery+ StringTable.ReadString(548307);
                lcQuery=lcQuery+ StringTable.ReadString(544344);
                lcQuery=lcQuery+ StringTable.ReadString(548400);
                lcQuery=lcQuery+ StringTable.ReadString(614756);
                lcQuery=lcQuery+ StringTable.ReadString(548528);
                lcQuery=lcQuery+ StringTable.ReadString(548611);
                lcQuery=lcQuery+ StringTable.ReadString(548694);
                lcQuery=lcQuery+ StringTable.ReadString(548777);
                lcQuery=lcQuery+ StringTable.ReadString(548860);
                lcQuery=lcQuery+ StringTable.ReadString(614833);
                lcQuery=lcQuery+ StringTable.ReadString(614884);
                lcQuery=lcQuery+ StringTable.ReadString(545004);
                lcQuery=lcQuery+ StringTable.ReadString(545097);
                lcQuery=lcQuery+ StringTable.ReadString(612416);
                lcQuery=lcQuery+ StringTable.ReadString(548953);
                lcQuery=lcQuery+ StringTable.ReadString(548986);
                lcQuery=lcQuery+ StringTable.ReadString(549039);
                lcQuery=lcQuery+ StringTable.ReadString(549142);
                lcQuery=lcQuery+ StringTable.ReadString(549237);
                lcQuery=lcQuery+ StringTable.ReadString(549356);
                lcQuery=lcQuery+ StringTable.ReadString(549413);
                lcQuery=lcQuery+ StringTable.ReadString(549514);
                lcQuery=lcQuery+ StringTable.ReadString(546084);
                lcQuery=lcQuery+ StringTable.ReadString(546187);
                lcQuery=lcQuery+ StringTable.ReadString(549617);
                lcQuery=lcQuery+ StringTable.ReadString(549771);
                lcQuery=lcQuery+ StringTable.ReadString(546770);
                lcQuery=lcQuery+ StringTable.ReadString(546851);
                lcQuery=lcQuery+ StringTable.ReadString(188979);
                lcQuery=lcQuery+ StringTable.ReadString(546964);
                lcQuery=lcQuery+ StringTable.ReadString(547079);
                lcQuery=lcQuery+ StringTable.ReadString(547223) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(613146);
                lcQuery=lcQuery+ StringTable.ReadString(550245);
                lcQuery=lcQuery+ StringTable.ReadString(550364);
                lcQuery=lcQuery+ StringTable.ReadString(614953);
                lcQuery=lcQuery+ StringTable.ReadString(612721);
                lcQuery=lcQuery+ StringTable.ReadString(612867) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(550453);
                lcQuery=lcQuery+ StringTable.ReadString(550534) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(550607);
                lcQuery=lcQuery+ StringTable.ReadString(612521);
                lcQuery=lcQuery+ StringTable.ReadString(547375) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(547452);
                lcQuery=lcQuery+ StringTable.ReadString(612944);
                lcQuery=lcQuery+ StringTable.ReadString(615064);
                lcQuery=lcQuery+ StringTable.ReadString(550734) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
                lcQuery=lcQuery+ StringTable.ReadString(552500) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(550943);
                lcQuery=lcQuery+ StringTable.ReadString(545732) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646);
                lcQuery=lcQuery+ StringTable.ReadString(551111);
                lcQuery=lcQuery+ StringTable.ReadString(615185) + tdEnddate.ToString("dd/MMM/yyyy") + StringTable.ReadString(65816);
                 // Second insertion of the same two fragments, so this later part of the query
                 // carries the same branch restriction as the earlier one.
                 lcQuery=lcQuery + StringTable.ReadString(5646) + lcSubBranchWhere + StringTable.ReadString(5646) + lcWhere;
                lcQuery=lcQuery+ StringTable.ReadString(615262);
                lcQuery=lcQuery+ StringTable.ReadString(615345);
                lcQuery=lcQuery+ StringTable.ReadString(615424);
                lcQuery=lcQuery+ StringTable.ReadString(615489);
                lcQuery=lcQuery+ StringTable.ReadString(615588);
                lcQuery=lcQuery+ StringTable.ReadString(307838);
                lcQuery=lcQuery+ StringTable.ReadString(551202);

            
            // The adapter is stored on loLdcommon, so it outlives this call. Fill runs the query
            // against the connection checked as open at the start.
            loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
            loLdcommon.moDataadapter.Fill(loDatatable);
            
            // Normalises four bank columns in each row before the table is returned.
            for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
            { 
            string lcbankgstno,lcifsccode,lcbranchcode,lccfchqno;

            // A rectcode of 1 sends the four values through RemapToProperCase with mode 1; any
            // other value keeps them as read. A database null in rectcode throws here and lands in
            // the catch block.
            if (Convert.ToInt32(loDatatable.Rows[i]["ladsession_rectcode"])==1)
            {
                lcbankgstno=RemapToProperCase(loDatatable.Rows[i]["ladsession_bankgstno"].ToString(),1,loLdcommon);
                lcifsccode=RemapToProperCase(loDatatable.Rows[i]["ladsession_bankifsccode"].ToString(),1,loLdcommon);
                lcbranchcode=RemapToProperCase(loDatatable.Rows[i]["ladsession_bankbranchcode"].ToString(),1,loLdcommon);
                lccfchqno=RemapToProperCase(loDatatable.Rows[i]["ladsession_hdfcchequeno"].ToString(),1,loLdcommon);
            }   
            else 
            {
                // Convert.ToString turns a database null into an empty string, so the Trim calls
                // below never see null coming from this branch.
                lcbankgstno=Convert.ToString(loDatatable.Rows[i]["ladsession_bankgstno"]) ;
                lcifsccode= Convert.ToString(loDatatable.Rows[i]["ladsession_bankifsccode"]); 
                lcbranchcode= Convert.ToString(loDatatable.Rows[i]["ladsession_bankbranchcode"]); 
                lccfchqno= Convert.ToString(loDatatable.Rows[i]["ladsession_hdfcchequeno"]); 
            }
            
            // The trimmed values are written back into the same row, replacing what the query
            // returned.
            loDatatable.Rows[i]["ladsession_bankgstno"]=lcbankgstno.Trim();
            loDatatable.Rows[i]["ladsession_bankifsccode"]=lcifsccode.Trim();
            loDatatable.Rows[i]["ladsession_bankbranchcode"]=lcbranchcode.Trim();
            loDatatable.Rows[i]["ladsession_hdfcchequeno"]=lccfchqno.Trim();
            }
            // Closes the shared connection once the table is filled; the DataTable already holds
            // the rows.
            if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
         
         // The row count is appended to the status text, so 12 rows gives "Records fetched
         // successfully.. ...12". An empty result still returns a table with count 0, not null.
         loLdcommon.gcErrormessage="Records fetched successfully.. ..." + loDatatable.Rows.Count;
         return loDatatable;
          
            }
            catch (Exception ex)
            {
                // Stays 0 when the stack trace carries no line marker, as in builds without line
                // information.
                int linenumber = 0;
                if (Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    // The number is read from the text that follows the first ":line " marker in
                    // the trace.
                    if (Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    { linenumber = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(@":line ")).Replace(@":line ", "")); }
                }
                 // GetCurrentMethod yields ReverseBankentries here, so the message carries the
                 // exception text, the method name and the parsed line number.
                 loLdcommon.gcErrormessage = "Error" + ex.Message + System.Environment.NewLine + "Method Name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line Number :" + linenumber.ToString();
                 // Logs the stack trace, message, firm, user and the query text built so far, so
                 // the SQL that was about to run can be inspected.
                 loLdcommon.WriteToErrorLog(StringTable.ReadString(615720), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcQuery);
                 if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                 
                 
                 // Null signals failure; the reason is left in gcErrormessage for the caller.
                 return null;
            }                       
        }

        /// <summary>
        /// Doubles each single quote so a value cannot end its SQL literal early, so AB'C becomes
        /// AB''C. A null value passes through as null, and the concatenations above then add
        /// nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
