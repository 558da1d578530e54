/*
 * Builds and runs up to four Oracle queries on the caller's connection, then returns the rows of
 * the last and third queries as a two-table DataSet, or null on any failure. SQL text is assembled
 * from StringTable fragments, with caller-supplied text passed through EscapeSqlLiteral and dates
 * and numbers formatted in place. The first query yields a 0/1 flag and the second can veto the
 * whole call for the client. Branch filter fragments are then built from loLdcommon settings and
 * feed the final query. Every exit, early returns included, disposes and nulls loLdcommon.gcConn
 * and moDataadapter, so each call needs a freshly opened connection.
 */
using Business;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Resources;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
namespace dalvezo;

public partial class AtombankImporter : BllDisposable
{
  /// <summary>
  /// Reports status and errors through loLdcommon.gcErrormessage rather than exceptions; a null
  /// return means the message holds the reason.
  /// </summary>
  public DataSet Paymentrelease(
    DateTime tdTransactiondate,
    string tcClientcode,
    ldclasslibrary loLdcommon,
    int tnDatasessionid,
    DateTime tdLedgerdate,
    string tcPannumber)
  {
    // Declared outside the try so the catch block can log whatever SQL was being built or run when
    // the failure happened.
    string cmdtext = (string) null;
    try
    {
      if (loLdcommon.gcConn.State != ConnectionState.Open)
      {
        loLdcommon.gcErrormessage = StringTable.ReadString(1);
        return (DataSet) null;
      }
      // Runs only on a 64-bit OS hosting a 32-bit process, and refuses to continue there. The
      // connection is closed here, and the finally block still disposes it.
      if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
      {
        loLdcommon.gcErrormessage = StringTable.ReadString(205);
        if (loLdcommon.gcConn.State == ConnectionState.Open)
          loLdcommon.gcConn.Close();
        return (DataSet) null;
      }
      string str1 = "";
      string str2 = "";
      DataTable dataTable1 = new DataTable();
      cmdtext = StringTable.ReadString(403064);
      cmdtext += StringTable.ReadString(755304);
      cmdtext += StringTable.ReadString(755367);
      cmdtext += StringTable.ReadString(755442);
      // Every query is scoped to the firm number; fragment 375 closes each escaped literal
      // throughout the method.
      cmdtext = cmdtext + StringTable.ReadString(1096472) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375);
      loLdcommon.moDataadapter = new OracleDataAdapter(cmdtext, loLdcommon.gcConn);
      int num1 = loLdcommon.moDataadapter.Fill(dataTable1);
      double num2 = 0.0;
      // Collapses the first column value of the first row into a 0/1 flag, which is later written
      // into the final query as "0" or "1". An empty result makes Rows[0] throw, so the call ends
      // in the catch and returns null.
      if (Convert.ToDouble(dataTable1.Rows[0][StringTable.ReadString(755523)]) != 0.0)
        num2 = 1.0;
      DataTable dataTable2 = new DataTable();
      cmdtext = StringTable.ReadString(1079275);
      cmdtext += StringTable.ReadString(1079372);
      string str4 = cmdtext + StringTable.ReadString(1079457) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375) + StringTable.ReadString(1079536) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375);
      cmdtext = str4 + StringTable.ReadString(1079611);
      loLdcommon.moDataadapter = new OracleDataAdapter(cmdtext, loLdcommon.gcConn);
      int num3 = loLdcommon.moDataadapter.Fill(dataTable2);
      // Any row at all for this firm and client stops the call. The message carries the raw client
      // code, and the tables built so far are cleared before null is returned.
      if (dataTable2.Rows.Count != 0)
      {
        loLdcommon.gcErrormessage = StringTable.ReadString(1079708) + tcClientcode + StringTable.ReadString(1079729);
        if (loLdcommon.gcConn.State == ConnectionState.Open)
          loLdcommon.gcConn.Close();
        cmdtext = (string) null;
        dataTable2?.Rows?.Clear();
        dataTable2?.Dispose();
        dataTable1?.Rows?.Clear();
        dataTable1?.Dispose();
        return (DataSet) null;
      }
      DataSet dataSet = new DataSet();
      DataTable dataTable3 = new DataTable();
      cmdtext = StringTable.ReadString(1096557);
      cmdtext = cmdtext + StringTable.ReadString(47126) + StringTable.ReadString(47207) + StringTable.ReadString(1096644) + StringTable.ReadString(47371) + StringTable.ReadString(1096727) + StringTable.ReadString(1096806);
      // Fills dataTable3 for the same firm and client; it becomes the second table of the result.
      cmdtext = cmdtext + StringTable.ReadString(48181) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375) + StringTable.ReadString(1096881) + StringTable.ReadString(1096978) + StringTable.ReadString(1097077) + StringTable.ReadString(1097168) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375) + StringTable.ReadString(1097233);
      loLdcommon.moDataadapter = new OracleDataAdapter(cmdtext, loLdcommon.gcConn);
      loLdcommon.moDataadapter.Fill(dataTable3);
      str1 = "";
      str2 = "";
      // Branch filters are built only when the first character of gcBranchid matches one table
      // entry and the whole id differs from another. Otherwise str1 and str2 stay empty. An empty
      // gcBranchid makes Substring throw and ends in the catch.
      if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.ReadString(13089) && loLdcommon.gcBranchid != StringTable.ReadString(13092))
      {
        if (loLdcommon.gnSubho == 1)
        {
          int index1;
          // Short sub-branch lists (up to 75 entries), or individual logins, are inlined entry by
          // entry. Longer lists switch to the fragment built from firm number and user id in the
          // else branch.
          if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
          {
            str1 = StringTable.ReadString(13103);
            // Each entry is appended, followed by a separator when the next entry is non-blank.
            // The first blank entry ends the list with the closing fragment. For example,
            // ["A","B",""] gives opener, A, separator, B, closer, and then the loop breaks. The
            // last array entry always gets the closer.
            for (index1 = 0; index1 <= loLdcommon.gaSubbranchho.Length - 1; ++index1)
            {
              str1 = str1 + StringTable.ReadString(13116) + EscapeSqlLiteral(loLdcommon.gaSubbranchho[index1]) + StringTable.ReadString(375);
              if (index1 + 1 <= loLdcommon.gaSubbranchho.Length - 1)
              {
                if (loLdcommon.gaSubbranchho[index1 + 1].Trim() != string.Empty)
                {
                  str1 += StringTable.ReadString(13149);
                }
                else
                {
                  str1 += StringTable.ReadString(13158);
                  break;
                }
              }
              else
              {
                  str1 += StringTable.ReadString(13158);
              }
            }
            // str2 is built only when at least one filter flag equals 1; with every flag off it
            // stays empty.
            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
            {
              str2 += StringTable.ReadString(13103);
              for (index1 = 0; index1 <= loLdcommon.gaSubbranchcode.Length - 1; ++index1)
              {
                string subbranchcode = EscapeSqlLiteral(loLdcommon.gaSubbranchcode[index1]);
                // When several flags are set, the first in this chain wins. The order is family,
                // sub-family, dealer, current dealer, cross dealer, team leader, then introducer.
                // The final else is reached only when the relationship flag is the one set.
                if (loLdcommon.gnFamilyfilter == 1)
                  str2 = str2 + StringTable.ReadString(13161) + subbranchcode + StringTable.ReadString(375);
                else if (loLdcommon.gnSubFamilyfilter == 1)
                  str2 = str2 + StringTable.ReadString(13194) + subbranchcode + StringTable.ReadString(375);
                else if (loLdcommon.gnDealerfilter == 1)
                  str2 = str2 + StringTable.ReadString(13233) + subbranchcode + StringTable.ReadString(375);
                else if (loLdcommon.gnCurDealerfilter == 1)
                  str2 = str2 + StringTable.ReadString(13274) + subbranchcode + StringTable.ReadString(375);
                else if (loLdcommon.gnCrossdealerfilter == 1)
                  str2 = str2 + StringTable.ReadString(13233) + subbranchcode + StringTable.ReadString(13323) + subbranchcode + StringTable.ReadString(375);
                else if (loLdcommon.gnTeamleaderfilter == 1)
                  str2 = str2 + StringTable.ReadString(13380) + subbranchcode + StringTable.ReadString(375);
                else if (loLdcommon.gnIntroducerfilter == 1)
                  str2 = str2 + StringTable.ReadString(13423) + subbranchcode + StringTable.ReadString(375);
                else
                  str2 = str2 + StringTable.ReadString(13474) + subbranchcode + StringTable.ReadString(375);
                // Same termination rule as the str1 loop: stop at the first blank code, and close
                // after the last one.
                if (index1 + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                {
                  if (loLdcommon.gaSubbranchcode[index1 + 1].Trim() != string.Empty)
                  {
                    str2 += StringTable.ReadString(13149);
                  }
                  else
                  {
                    str2 += StringTable.ReadString(13158);
                    break;
                  }
                }
                else
                {
                    str2 += StringTable.ReadString(13158);
                }
              }
            }
          }
          else
          {
            // Three fragments combine the escaped firm number and user id into a single str1
            // clause, replacing the per-entry list.
            str1 = StringTable.ReadString(525160);
            str1 = str1 + StringTable.ReadString(364634) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(364707) + EscapeSqlLiteral(loLdcommon.gcUserid) + StringTable.ReadString(375);
            str1 += StringTable.ReadString(364768);
          }
        }
        else
          str1 = StringTable.ReadString(13529) + EscapeSqlLiteral(loLdcommon.gcBranchcode) + StringTable.ReadString(375);
      }
      DataTable dataTable4 = new DataTable();
      cmdtext = StringTable.ReadString(1097308);
      cmdtext = cmdtext + StringTable.ReadString(1097347) + StringTable.ReadString(1097460) + StringTable.ReadString(1097776);
      cmdtext = cmdtext + StringTable.ReadString(1097871) + StringTable.ReadString(1097916) + StringTable.ReadString(161903) + StringTable.ReadString(1098102) + StringTable.ReadString(1098153) + StringTable.ReadString(1098260) + StringTable.ReadString(1098323) + StringTable.ReadString(1098406) + StringTable.ReadString(1098590) + StringTable.ReadString(1098824);
      cmdtext = cmdtext + StringTable.ReadString(1097871) + StringTable.ReadString(1097916) + StringTable.ReadString(161903) + StringTable.ReadString(1098102) + StringTable.ReadString(1098153);
      string str7 = cmdtext + StringTable.ReadString(1099038) + StringTable.ReadString(1099101) + StringTable.ReadString(1099441) + StringTable.ReadString(1099550) + StringTable.ReadString(1099609) + StringTable.ReadString(378439) + StringTable.ReadString(1099809) + StringTable.ReadString(1099874) + StringTable.ReadString(1099995) + StringTable.ReadString(1100056) + StringTable.ReadString(1100155) + StringTable.ReadString(1100361) + StringTable.ReadString(1100601) + StringTable.ReadString(1100837) + StringTable.ReadString(1100904) + StringTable.ReadString(191669);
      // The transaction date is formatted with the string-table format 435; the ledger date below
      // uses the same format.
      cmdtext = str7 + StringTable.ReadString(1101112) + StringTable.ReadString(1101185) + StringTable.ReadString(1101315) + StringTable.ReadString(1101410) + StringTable.ReadString(1101489) + StringTable.ReadString(1101610) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375) + StringTable.ReadString(1101691) + StringTable.ReadString(1101827) + tdTransactiondate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
      cmdtext = cmdtext + StringTable.ReadString(1101922) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375) + StringTable.ReadString(1102003);
      cmdtext = cmdtext + StringTable.ReadString(1102084) + num2.ToString() + StringTable.ReadString(160170) + StringTable.ReadString(1102161) + StringTable.ReadString(1102190) + StringTable.ReadString(1102342) + StringTable.ReadString(1102467) + StringTable.ReadString(1102522) + StringTable.ReadString(1102627) + StringTable.ReadString(1102752);
      // The financial year is inserted as a plain integer.
      string str8 = cmdtext + StringTable.ReadString(1102958) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375) + StringTable.ReadString(294470) + loLdcommon.gnFinancialyear.ToString() + StringTable.ReadString(5646) + StringTable.ReadString(1103039);
      cmdtext = str8 + tdLedgerdate.ToString(StringTable.ReadString(435)) + StringTable.ReadString(65816);
      cmdtext = cmdtext + StringTable.ReadString(1103134) + EscapeSqlLiteral(tcClientcode) + StringTable.ReadString(375) + StringTable.ReadString(700508);
      cmdtext = cmdtext + StringTable.ReadString(1103221) + StringTable.ReadString(1103306) + StringTable.ReadString(1103399) + StringTable.ReadString(1103496) + StringTable.ReadString(1103591) + StringTable.ReadString(1103692) + StringTable.ReadString(1103830) + StringTable.ReadString(1103867) + StringTable.ReadString(1103926);
      cmdtext = cmdtext + StringTable.ReadString(1104013);
      cmdtext = cmdtext + StringTable.ReadString(1104072) + EscapeSqlLiteral(loLdcommon.gcFirmnumber) + StringTable.ReadString(375) + StringTable.ReadString(1104133);
      // A blank or null PAN applies the branch filters str1 and str2, joined by fragment 5646. A
      // PAN replaces both filters with PAN-based fragments, so branch restrictions are ignored in
      // that case.
      if (string.IsNullOrEmpty(tcPannumber))
      {
        cmdtext = cmdtext + StringTable.ReadString(5646) + str1 + StringTable.ReadString(5646) + str2;
      }
      else
      {
        cmdtext += StringTable.ReadString(1104271);
        cmdtext += StringTable.ReadString(1104358);
        cmdtext += StringTable.ReadString(1104479);
        cmdtext = cmdtext + StringTable.ReadString(1104594) + EscapeSqlLiteral(tcPannumber) + StringTable.ReadString(375);
      }
      loLdcommon.moDataadapter = new OracleDataAdapter(cmdtext, loLdcommon.gcConn);
      int num4 = loLdcommon.moDataadapter.Fill(dataTable4);
      // Table names are set before copying, so the returned tables keep these names.
      dataTable4.TableName = StringTable.ReadString(1104675);
      dataTable3.TableName = StringTable.ReadString(1104704);
      // Even on success gcErrormessage is overwritten, here with a prefix and the final row count.
      loLdcommon.gcErrormessage = StringTable.ReadString(12071) + dataTable4.Rows.Count.ToString();
      if (loLdcommon.gcConn.State == ConnectionState.Open)
        loLdcommon.gcConn.Close();
      // Copies are added first, so that clearing and disposing the original tables below leaves
      // the returned set intact. The main result is table 0 and dataTable3 is table 1.
      dataSet.Tables.Add(dataTable4.Copy());
      dataSet.Tables.Add(dataTable3.Copy());
      cmdtext = (string) null;
      dataTable3?.Rows?.Clear();
      dataTable3?.Dispose();
      dataTable2?.Rows?.Clear();
      dataTable2?.Dispose();
      dataTable1?.Rows?.Clear();
      dataTable1?.Dispose();
      return dataSet;
    }
    catch (Exception ex)
    {
      string str = string.Empty;
      // Text is extracted only when the stack trace matches pattern 12078 past its start. It is
      // taken from six characters after the first occurrence of marker 12089; otherwise it stays
      // empty.
      if (Regex.IsMatch(ex.StackTrace, StringTable.ReadString(12078)) && Regex.Match(ex.StackTrace, StringTable.ReadString(12078)).Index > 0)
        str = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.ReadString(12089), 0) + 6));
      // The message combines a prefix, the exception message, the current method's name and the
      // extracted trace text.
      loLdcommon.gcErrormessage = StringTable.ReadString(12102) + ex.Message + Environment.NewLine + StringTable.ReadString(12466) + MethodBase.GetCurrentMethod().Name + StringTable.ReadString(44135) + str;
      // cmdtext is logged so the failing query text is kept alongside the stack trace.
      loLdcommon.WriteToErrorLog(StringTable.ReadString(1104725), ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.ReadString(5646), cmdtext);
      if (loLdcommon.gcConn.State == ConnectionState.Open)
        loLdcommon.gcConn.Close();
      return (DataSet) null;
    }
    finally
    {
      // Runs after every return path, success, early exit or catch. It leaves loLdcommon without
      // an adapter or connection, so later calls must set gcConn again first.
      loLdcommon.moDataadapter?.Dispose();
      loLdcommon.moDataadapter = (OracleDataAdapter) null;
      loLdcommon.gcConn?.Dispose();
      loLdcommon.gcConn = (OracleConnection) null;
    }
  }
}
