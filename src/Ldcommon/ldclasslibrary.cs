using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    /// <summary>
    /// The session of one login: its open connection, the firm and branch it works for, the filters
    /// that limit what it may see, and the common services that every job calls.
    /// </summary>
    public class ldclasslibrary
    {
        public OracleConnection gcConn;
        public OracleDataAdapter moDataadapter = new OracleDataAdapter();
        public string gcErrormessage, gcWarningmessage;
        public string gcFirmnumber, gcFirmcode, gcUserid, gcLoginipaddress, gcBranchid, gcBranchcode, gcFinancialyear;
        public int gnFinancialyear;
        public string[] gaSubbranchcode = new string[0], gaSubbranchho = new string[0];
        public int gnSubho, gnIndividuallogin, gnAccessControl;
        public int gnDealerfilter, gnCurDealerfilter, gnCrossdealerfilter, gnFamilyfilter, gnSubFamilyfilter, gnIntroducerfilter, gnTeamleaderfilter, gnRelationshipfilter;
        public bool glEnablesecurity;
        public string gcGlobalonMarket, gcGlobalosonly, gcPluspostclosegrCOde, gcOracledmpdir, gcFinancialsorting;
        /// <summary>Folder of the error log, and the database server's file area (its directory object's folder).</summary>
        public string gcErrorlogfolder, gcServerfilefolder;
        public readonly godevelopermessages godevelopermessage = new godevelopermessages();

        /// <summary>Developer messages, read by the same ids as the string table.</summary>
        public class godevelopermessages
        {
            public string GetDevMessage(int tnId) => Resources.StringTable.ReadString(tnId);
        }

        /// <summary>Appends one entry to the error log of the day.</summary>
        public void WriteToErrorLog(string tcWhere, string tcStack, string tcMessage, string tcFirm = "", string tcExtra = "", string tcSql = "")
        {
            try
            {
                string lcFolder = string.IsNullOrWhiteSpace(gcErrorlogfolder) ? Path.GetTempPath() : gcErrorlogfolder;
                Directory.CreateDirectory(lcFolder);
                File.AppendAllText(Path.Combine(lcFolder, "errorlog" + DateTime.Now.ToString("yyyyMMdd") + ".txt"),
                    string.Join(Environment.NewLine, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + tcWhere + " firm " + tcFirm + " user " + gcUserid,
                        "message: " + tcMessage, "extra: " + tcExtra, "sql: " + tcSql, "stack: " + tcStack, string.Empty, string.Empty));
            }
            catch (Exception)
            {
                // The log is the last resort: a log that cannot be written must not hide the job's own error.
            }
        }

        public bool Createdirectory(string tcPath)
        {
            try
            {
                Directory.CreateDirectory(tcPath);
                return true;
            }
            catch (Exception loEx)
            {
                gcErrormessage = "Error creating directory : " + tcPath + ". " + loEx.Message;
                return false;
            }
        }

        /// <summary>A command on the session's connection, its :name binds given by name.</summary>
        internal OracleCommand Command(string tcSql, params (string Name, object Value)[] taParameters)
        {
            var loCommand = new OracleCommand(tcSql, gcConn) { BindByName = true };
            foreach (var (lcName, lvValue) in taParameters) loCommand.Parameters.Add(lcName, lvValue ?? DBNull.Value);
            return loCommand;
        }

        /// <summary>The rows a query returns, its :name binds given by name.</summary>
        internal DataTable Read(string tcSql, params (string Name, object Value)[] taParameters)
        {
            var loTable = new DataTable();
            using (var loCommand = Command(tcSql, taParameters))
            using (var loAdapter = new OracleDataAdapter(loCommand)) loAdapter.Fill(loTable);
            return loTable;
        }

        /// <summary>The firm's setup parameters of one group and level; "00" leads gcErrormessage on success.</summary>
        public DataTable getsetupparameters(int tnGroup, int tnLevel)
        {
            try
            {
                var loTable = Read("SELECT * FROM LD_SETUP_PARAMETERS WHERE FIRMNUMBER = :firm AND SETUP_GROUP = :grp AND SETUP_LEVEL <= :lvl",
                    ("firm", gcFirmnumber), ("grp", tnGroup), ("lvl", tnLevel));
                gcErrormessage = loTable.Rows.Count > 0 ? "00 Setup parameters found: " + loTable.Rows.Count : "No setup parameters found for firm " + gcFirmnumber;
                return loTable;
            }
            catch (OracleException loEx)
            {
                OracleErrortrap.oraerror.Oraclegenericerror(loEx.Message, this);
                return null;
            }
        }

        /// <summary>1 when the period of the date is open for the module's vouchers, 0 when it is locked, -1 on error.</summary>
        public int checklockstatus(string tcModule, string tcSeriescode, string tcSeriestag, int tnEntireseries, string tcBookcode, DateTime tdDate, bool tlShowmessage)
        {
            try
            {
                var loTable = Read("SELECT COUNT(*) FROM LD_PERIOD_LOCKS WHERE FIRMNUMBER = :firm AND MODULE_CODE = :module AND (SERIES_CODE = :series OR SERIES_CODE = 'ALL') AND :dt BETWEEN LOCK_FROM AND LOCK_TO",
                    ("firm", gcFirmnumber), ("module", tcModule), ("series", tcSeriescode), ("dt", tdDate.Date));
                if (Convert.ToInt32(loTable.Rows[0][0]) == 0) return 1;
                if (tlShowmessage) gcErrormessage = "ERROR: the period of " + tdDate.ToString("dd-MMM-yyyy") + " is locked for " + tcModule + ".";
                return 0;
            }
            catch (OracleException loEx)
            {
                OracleErrortrap.oraerror.Oraclegenericerror(loEx.Message, this);
                return -1;
            }
        }

        /// <summary>The closing market rates of the data session: the last day's (tlLatest) or every day's, at the given price decimals.</summary>
        public DataTable Closingmarketrate(int tnDatasessionid, bool tlLatest, int tnDecimals)
        {
            try
            {
                var loTable = Read("SELECT SCRIP_CODE, RATE_DATE, ROUND(CLOSING_RATE, :dec) AS CLOSING_RATE FROM LD_CLOSING_RATES WHERE FIRMNUMBER = :firm"
                    + (tlLatest ? " AND RATE_DATE = (SELECT MAX(RATE_DATE) FROM LD_CLOSING_RATES WHERE FIRMNUMBER = :firm)" : string.Empty) + " ORDER BY SCRIP_CODE, RATE_DATE",
                    ("dec", tnDecimals), ("firm", gcFirmnumber));
                gcErrormessage = loTable.Rows.Count > 0 ? null : "No closing market rates found";
                return loTable;
            }
            catch (OracleException loEx)
            {
                OracleErrortrap.oraerror.Oraclegenericerror(loEx.Message, this);
                return null;
            }
        }

        /// <summary>The description of a code: looked up in the first table's first two columns, else in the second's.</summary>
        public string getdescription(string tcCode, DataTable toFirst, DataTable toSecond)
        {
            foreach (var loTable in new[] { toFirst, toSecond })
            {
                var loRow = loTable?.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r[0]).Trim() == (tcCode ?? string.Empty).Trim());
                if (loRow != null && loTable.Columns.Count > 1) return Convert.ToString(loRow[1]);
            }
            return string.Empty;
        }

        /// <summary>A date typed as text (day first, or ISO), as the database takes it: the day alone, or with its time.</summary>
        public DateTime Get_Ocidate(string tcDate, bool tlDateonly)
        {
            DateTime ldDate = DateTime.ParseExact(tcDate.Trim(), new[] { "dd-MM-yyyy", "dd-MMM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            return tlDateonly ? ldDate.Date : ldDate;
        }

        /// <summary>Records one imported or exported file; returns "00" and the record id, or the error.</summary>
        public string setUserImportFilesstat(DateTime tdDate, string tcFiletype, string tcFilename, string tcExchangecode, string tcSeriescode,
            int tnStatus, long tnTotalrecords, long tnImportedrecords, long tnFilesize, DateTime tdFiletime, int tnErrors, double tnAmount)
        {
            try
            {
                using (var loCommand = Command("INSERT INTO LD_IMPORT_FILES (FIRMNUMBER, USERID, IMPORT_DATE, FILE_TYPE, FILE_NAME, EXCHANGE_CODE, SERIES_CODE, STATUS, TOTAL_RECORDS, IMPORTED_RECORDS, FILE_SIZE, FILE_TIME, ERROR_COUNT, AMOUNT) VALUES (:firm, :usr, :dt, :ftype, :fname, :exch, :series, :status, :total, :imported, :fsize, :ftime, :errors, :amount)",
                    ("firm", gcFirmnumber), ("usr", gcUserid), ("dt", tdDate), ("ftype", tcFiletype), ("fname", tcFilename), ("exch", tcExchangecode), ("series", tcSeriescode), ("status", tnStatus), ("total", tnTotalrecords), ("imported", tnImportedrecords), ("fsize", tnFilesize), ("ftime", tdFiletime), ("errors", tnErrors), ("amount", tnAmount)))
                    loCommand.ExecuteNonQuery();
                return "00 File status recorded";
            }
            catch (OracleException loEx)
            {
                return "ERROR: " + loEx.Message;
            }
        }

        /// <summary>Runs a stored procedure inside the caller's transaction, each "name=value" argument in order; "00" on success, else the error.</summary>
        public string LD_ExecProcedure(string tcProcedure, ArrayList taArguments, int tnOption, OracleCommand toCommand, OracleTransaction toTransaction, ldclasslibrary loLdcommon)
        {
            try
            {
                toCommand.Connection = loLdcommon.gcConn;
                toCommand.Transaction = toTransaction;
                toCommand.CommandType = CommandType.Text;
                toCommand.Parameters.Clear();
                var laNames = new string[taArguments.Count];
                for (int i = 0; i < taArguments.Count; i++)
                {
                    string lcArgument = Convert.ToString(taArguments[i]);
                    int lnEquals = lcArgument.IndexOf('=');
                    laNames[i] = ":a" + i;
                    toCommand.Parameters.Add("a" + i, lnEquals >= 0 ? lcArgument.Substring(lnEquals + 1) : lcArgument);
                }
                toCommand.CommandText = "CALL " + tcProcedure + "(" + string.Join(", ", laNames) + ")";
                toCommand.ExecuteNonQuery();
                return "00 Procedure " + tcProcedure + " completed";
            }
            catch (OracleException loEx)
            {
                return "ERROR: " + loEx.Message;
            }
        }

        /// <summary>
        /// The SQL conditions that limit a query to this login: its branch or sub-branches, and the
        /// dealer, family, introducer, team-leader and relationship filters on its user id.
        /// Mode 1 (the back office): tcFirmcolumn is the query's firm column, tcClientcolumn its
        /// client column, limited to the firm's clients in LD_CLIENT_MASTER that the login sees.
        /// Mode 2 (the risk system): with tlJoined the conditions are on the branch relation D of the
        /// query's joins, else on the query's own columns; a login that sees everything gets the
        /// word ALL. Each condition follows an AND.
        /// </summary>
        public string Loginoperatorfilter(string tcFirmcolumn, string tcClientcolumn, int tnMode, bool tlJoined)
        {
            string lcPrefix = tnMode == 2 && tlJoined ? "D." : string.Empty;
            string lcUser = "'" + (gcUserid ?? string.Empty).Replace("'", "''") + "'";
            string lcFirm = "'" + (gcFirmnumber ?? string.Empty).Replace("'", "''") + "'";
            var laConditions = new System.Collections.Generic.List<string>();
            var laBranches = (gnSubho == 1 ? gaSubbranchho : gaSubbranchcode).Where(b => !string.IsNullOrWhiteSpace(b)).Select(b => "'" + b.Trim().Replace("'", "''") + "'").ToList();
            string lcBranchcolumn = tnMode == 2 ? lcPrefix + "BRANCH_CODE" : "AD1_BRANCH_CODE";
            if (laBranches.Count > 0)
                laConditions.Add(lcBranchcolumn + " IN (" + string.Join(",", laBranches) + ")");
            else if (!(gcBranchid ?? string.Empty).StartsWith("H"))
                laConditions.Add(lcBranchcolumn + " = '" + (gcBranchcode ?? string.Empty).Replace("'", "''") + "'");
            if (gnDealerfilter == 1 || gnCurDealerfilter == 1) laConditions.Add(lcPrefix + "DEALER_CODE = " + lcUser);
            if (gnFamilyfilter == 1 || gnSubFamilyfilter == 1) laConditions.Add(lcPrefix + "FAMILY_CODE = " + lcUser);
            if (gnIntroducerfilter == 1) laConditions.Add(lcPrefix + "INTRODUCER_CODE = " + lcUser);
            if (gnTeamleaderfilter == 1) laConditions.Add(lcPrefix + "TEAMLEADER_CODE = " + lcUser);
            if (gnRelationshipfilter == 1) laConditions.Add(lcPrefix + "RELATIONSHIP_CODE = " + lcUser);
            if (tnMode == 2)
                return " AND " + (laConditions.Count == 0 ? "'ALL' = 'ALL'" : string.Join(" AND ", laConditions)) + " ";
            string lcText = string.IsNullOrWhiteSpace(tcFirmcolumn) ? string.Empty : " AND " + tcFirmcolumn.Trim() + " = " + lcFirm;
            if (laConditions.Count > 0 && !string.IsNullOrWhiteSpace(tcClientcolumn))
                lcText += " AND " + tcClientcolumn.Trim() + " IN (SELECT AD1_CLIENT_CODE FROM LD_CLIENT_MASTER WHERE FIRMNUMBER = " + lcFirm + " AND " + string.Join(" AND ", laConditions) + ")";
            return lcText + " ";
        }

        /// <summary>
        /// A comma-separated list of clients typed by the user, as a condition that follows the
        /// query's others: mode 1 on the client column of the query's table, mode 20 on its view's (V).
        /// </summary>
        public string Inputstringsplitter(string tcFilter, int tnMode)
        {
            var laItems = (tcFilter ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => "'" + s.Replace("'", "''") + "'").ToList();
            if (laItems.Count == 0) return string.Empty;
            return " AND " + (tnMode == 20 ? "V." : string.Empty) + "CLIENT_CODE IN (" + string.Join(",", laItems) + ") ";
        }
    }
}
