/*
 * Runs a payment-request query against an Oracle connection held by the shared ldclasslibrary
 * object and returns the rows as a DataTable, or null. The method checks the connection and
 * process bitness, then builds optional branch and registration-code filter text from the caller's
 * sub-branch arrays and filter flags. It assembles a SQL statement from StringTable fragments plus
 * the escaped reference number, client code, payment status and date range, and fills a table
 * through an OracleDataAdapter. Status and row-count messages go back through gcErrormessage. On
 * every exit the adapter and connection are disposed and nulled, so each call needs a fresh open
 * connection.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

using globalreports;
using Oracle.ManagedDataAccess.Client;
using Resources;
namespace dalvezo;

public partial class AtombankImporter : Business.BllDisposable
{
    
    /// <summary>
    /// Returns the filled table only when at least one row matches; null means either no rows or a
    /// failure, and gcErrormessage tells which. tdStartdate and tdEnddate are used only when
    /// tcMainString is blank. tnDatasessionid is not read here.
    /// </summary>
    public DataTable Paymentrequest(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcPaymentstatus, string tcMainString, int tnEntirerefno, string tcReferencenumber, string tcUserName, string tcClientcode)
		{
			string lcSqlCommand = null;
			string lcRegcodeFilter;
			string lcInitParameter;
	
			try
			{
				// Returning here still runs the finally block, which disposes gcConn even though
				// it was not open.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				  {
					loLdcommon.gcErrormessage = StringTable.ReadString(1);
					return null;
				  }
	
				// A 32-bit process on a 64-bit OS is refused with message 205 before any SQL is
				// built.
				if (Environment.Is64BitOperatingSystem)
				{
				  if (!Environment.Is64BitProcess)
					{
					loLdcommon.gcErrormessage = StringTable.ReadString(205);
					  if (loLdcommon.gcConn.State == ConnectionState.Open)
						loLdcommon.gcConn.Close();
	
					return null;
					}
				}
	
				lcInitParameter = "";
				lcRegcodeFilter = "";
				// Branch filtering applies only when the branch id's first character matches
				// fragment 13089 and the id is not exactly 13092; otherwise lcInitParameter and
				// lcRegcodeFilter stay empty and add nothing to the query. An empty gcBranchid
				// makes Substring throw, which ends in the catch block and a null return.
				if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089))
				{
					if (loLdcommon.gcBranchid != StringTable.ReadString(13092))
					{
						if (loLdcommon.gnSubho == 1)
						{
							// The sub-branch list is written out one code at a time only when it
							// has at most 75 entries or the user logged in individually. Otherwise
							// the filter built from the firm number and user id is used.
							if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
							{
								int j = 1;
								lcInitParameter = StringTable.ReadString(13103);
							
							    // A blank entry ends the list early. For ["A","B",""], the loop
							    // appends A, then the separator because B is non-blank, then B,
							    // then the terminator because the next entry is blank, and stops.
							    // A list with no blanks gets the terminator after its last entry.
							    for (j = 0; j <= loLdcommon.gaSubbranchho.Length - 1; j++)
							    {
								    lcInitParameter = lcInitParameter + StringTable.ReadString(13116) + loLdcommon.gaSubbranchho[j] + StringTable.ReadString(375);
									if (j + 1 <= loLdcommon.gaSubbranchho.Length - 1)
								    {	
										if (loLdcommon.gaSubbranchho[j+1].Trim() != String.Empty)
										{
									       lcInitParameter = lcInitParameter + StringTable.ReadString(13149);
									    }
									    else
							 			{
										   lcInitParameter = lcInitParameter + StringTable.ReadString(13158);
								  		   break;
										}
									}
									else
									{
									    lcInitParameter = lcInitParameter + StringTable.ReadString(13158);
									} 
								}
								
								// The relationship flag passes this check but has no branch of its
								// own below, so it reaches the final else together with any other
								// unmatched case.
								if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1|| loLdcommon.gnTeamleaderfilter == 1|| loLdcommon.gnIntroducerfilter == 1|| loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
								{
								  	j = 0;
									lcRegcodeFilter += StringTable.ReadString(13103); 
									for (j = 0; j <= loLdcommon.gaSubbranchcode.Length - 1; j++)
								    {
										// Only the first set flag in this order shapes each entry:
										// family, sub-family, dealer, current dealer, cross
										// dealer, team leader, introducer. The flags are read
										// again for every code, but the same branch is taken each
										// time.
										if (loLdcommon.gnFamilyfilter == 1)
                                        {															  
											lcRegcodeFilter += StringTable.ReadString(13161) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {															  
											lcRegcodeFilter += StringTable.ReadString(13194) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);
                                        }
										else if (loLdcommon.gnDealerfilter == 1)
										{
											lcRegcodeFilter += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);//dealer
										}
										else if (loLdcommon.gnCurDealerfilter == 1)
										{
											lcRegcodeFilter += StringTable.ReadString(13274) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);//currentdealer
										}
										else if (loLdcommon.gnCrossdealerfilter == 1)
										{
											// Cross dealer puts the same code into two fragments,
											// so one entry tests both places.
											lcRegcodeFilter += StringTable.ReadString(13233) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(13323) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);//crossdealer
										}										
										else if (loLdcommon.gnTeamleaderfilter == 1)
										{
											lcRegcodeFilter += StringTable.ReadString(13380) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);//teamleader
										}
										else if (loLdcommon.gnIntroducerfilter == 1)
										{
											lcRegcodeFilter += StringTable.ReadString(13423) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);//Introducer
										}
										else
                                        {
												lcRegcodeFilter += StringTable.ReadString(13474) + loLdcommon.gaSubbranchcode[j] + StringTable.ReadString(375);
											
                                        }
										// Same termination rule as the sub-branch loop, except
										// that the closing text also carries the escaped user
										// name. A blank following entry closes the filter and
										// stops the loop.
										if (j + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
										{
											if (loLdcommon.gaSubbranchcode[j+1].Trim() != String.Empty)
									   		{
												lcRegcodeFilter += StringTable.ReadString(13149);
									    	}
										    else
								 			{
                                                lcRegcodeFilter += StringTable.ReadString(1110951) + EscapeSqlLiteral(tcUserName) + StringTable.ReadString(1104847);
                                        	  break;
								        	}
									    }
										else
										{
										    lcRegcodeFilter += StringTable.ReadString(1110951) + EscapeSqlLiteral(tcUserName) + StringTable.ReadString(1104847);
										}	
									}
								}
							}
							else
							{
								// Used when the list is too long to write out: fragments 364634
								// and 364707 wrap the firm number and user id instead of
								// individual codes.
								lcInitParameter = StringTable.ReadString(525160);
								lcInitParameter = lcInitParameter + StringTable.ReadString(364634) + loLdcommon.gcFirmnumber + StringTable.ReadString(364707) + loLdcommon.gcUserid + StringTable.ReadString(375);
								lcInitParameter = lcInitParameter + StringTable.ReadString(364768);
							}
						}
						else
						{
							// Without sub-head-office mode, only the user's own branch code is
							// inserted.
							lcInitParameter = StringTable.ReadString(30939) + loLdcommon.gcBranchcode + StringTable.ReadString(31026);
						}
					}
				}
	
				// On the no-rows path this table is disposed, and on success it is handed to the
				// caller, who then owns it.
				DataTable loTable = new DataTable();
	
				// The fixed body of the statement is built from StringTable fragments in a fixed
				// order, so a fragment cannot be moved or dropped without changing the SQL.
				lcSqlCommand =     StringTable.ReadString(1111018);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111119);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111214);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111295);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111394);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111509);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111608);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111699);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111778);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111865);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1111942);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112069);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112172);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112295);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112382);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112489);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112612);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112711);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112822);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1112917);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113020);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113107);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113170);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113257);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113362);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(378585);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113453);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113540);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113597);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113684);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113739);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113826);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113893);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1113980);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114061);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114148);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114213);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114300);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114369);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114456);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(387765);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114521);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114570);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114613);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114682);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114773);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1114907);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115045);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115179);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115270);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115402);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115529);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115648);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115794);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115936);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1115999);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116112);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116229);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116284);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116389);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116502);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116575);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116709);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116847) + loLdcommon.gcFirmnumber + StringTable.ReadString(39421);
	            // lcRegcodeFilter is appended whether or not it was built; when empty, only
	            // fragment 1116920 is added.
	            lcSqlCommand = lcSqlCommand + StringTable.ReadString(1116920) + lcRegcodeFilter;
				
	            // A reference-number filter is added only when tnEntirerefno is 0. The number is
	            // escaped first, then one fragment inside it is replaced by another.
	            if (tnEntirerefno == 0)
	            {
					lcSqlCommand = lcSqlCommand + StringTable.ReadString(1117001) + EscapeSqlLiteral(tcReferencenumber).Replace(StringTable.ReadString(30982), StringTable.ReadString(1117068)) + StringTable.ReadString(5720);
	            }
				
				// The branch filter is wrapped in fragment 5646 on both sides. It is left out
				// entirely when cross-dealer filtering is on, even if it was built.
				if (!String.IsNullOrEmpty(lcInitParameter) && loLdcommon.gnCrossdealerfilter == 0)
				{												
					lcSqlCommand = lcSqlCommand + StringTable.ReadString(5646) + lcInitParameter + StringTable.ReadString(5646);
				}
				
				if (!String.IsNullOrEmpty(tcClientcode))
				{												
					lcSqlCommand = lcSqlCommand + StringTable.ReadString(1117131) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
				}
				// A status equal to fragment 1110377 means no status filter is added.
				if (tcPaymentstatus != StringTable.ReadString(1110377))
				{
					lcSqlCommand = lcSqlCommand + StringTable.ReadString(1117176) + EscapeSqlLiteral(tcPaymentstatus) + StringTable.ReadString(375);
				}
				// A non-blank tcMainString replaces the date-range condition and is appended
				// exactly as given. Blank or whitespace-only falls back to both dates formatted
				// with format 435.
				if (String.IsNullOrWhiteSpace(tcMainString))
				{
					lcSqlCommand = lcSqlCommand + StringTable.ReadString(1117253) + tdStartdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(1070298);
					lcSqlCommand = lcSqlCommand + StringTable.ReadString(934987) + tdEnddate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
				}
				else
				{
					lcSqlCommand = lcSqlCommand + tcMainString;
				}
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(283587);
				lcSqlCommand = lcSqlCommand + StringTable.ReadString(1117383);
				// The adapter is stored on the shared object rather than in a local, and the
				// finally block disposes and clears it.
				loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlCommand, loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(loTable);
	
				if (loTable.Rows.Count == 0)
				{
					// The connection is closed here; the finally block then disposes it as well.
					loLdcommon.gcErrormessage = StringTable.ReadString(1117462);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
						loLdcommon.gcConn.Close();
	
					lcSqlCommand = null;
					loTable?.Dispose();
					return null;
				}
	
				loTable.TableName = StringTable.ReadString(1117529);
				// On success gcErrormessage holds the row count after fragment 12071, not an
				// error.
				loLdcommon.gcErrormessage = StringTable.ReadString(12071) + loTable.Rows.Count.ToString();
	
				if (loLdcommon.gcConn.State == ConnectionState.Open)
					loLdcommon.gcConn.Close();
	
				lcSqlCommand = null;
				return loTable;
			} 
			catch (Exception loError)
			{
				string lcStartValue = string.Empty;
				// When the stack trace matches pattern 12078 past its first character, the text
				// starting six characters after fragment 12089 is added to the message.
				if(Regex.IsMatch(loError.StackTrace, StringTable.ReadString(12078)))
				{
					if(Regex.Match(loError.StackTrace, StringTable.ReadString(12078)).Index > 0)
					{
						lcStartValue = Convert.ToString(loError.StackTrace.Substring(loError.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
					}
				}
				loLdcommon.gcErrormessage = StringTable.ReadString(12102) + loError.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + lcStartValue;
				loLdcommon.WriteToErrorLog(StringTable.ReadString(1117558), loError.StackTrace, loLdcommon.gcErrormessage, string.Empty, StringTable.ReadString(5646), lcSqlCommand);
				if (loLdcommon.gcConn.State == ConnectionState.Open)
					loLdcommon.gcConn.Close();
	
				return null;
			}
			finally
			{
				// Runs after every return and after the catch, so the caller's object is always
				// left with a null adapter and connection.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
	
				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}
		}

}
