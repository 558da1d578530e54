// Stand-in for the Oracle client (Oracle.ManagedDataAccess): only the members the business layer
// calls. No Oracle server runs here, so each call is handed to MySqlConnector against MariaDB in
// sql_mode=ORACLE; an Oracle user is its schema, so the User Id is also the default database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType { Char, NChar, Varchar2, NVarchar2, Varchar, Double, Decimal, Int16, Int32, Int64, Int, Date, TimeStamp, Clob, Blob, RefCursor }

    public sealed class OracleException : DbException
    {
        /// <summary>
        /// Number carries MariaDB's error number from MySqlConnector, not an ORA number as the
        /// Oracle client would, except for the 1008 raised when binding.
        /// </summary>
        public OracleException(int tnNumber, string tcMessage, Exception loInner) : base(tcMessage, loInner) { Number = tnNumber; HResult = tnNumber; }
        public int Number { get; }
        public override int ErrorCode => Number;
    }

    public sealed class OracleConnection : DbConnection
    {
        internal readonly MySqlConnection Inner = new MySqlConnection();
        internal OracleTransaction Current;
        private string mcConnectionString = string.Empty;

        public OracleConnection() { }
        public OracleConnection(string tcConnectionString) { ConnectionString = tcConnectionString; }

        // Oracle form: Data Source=host[:port][/service];User Id=..;Password=..
        public override string ConnectionString
        {
            get => mcConnectionString;
            set
            {
                mcConnectionString = value ?? string.Empty;
                var loOracle = new DbConnectionStringBuilder { ConnectionString = mcConnectionString };
                var loMaria = new MySqlConnectionStringBuilder { AllowUserVariables = true, ConvertZeroDateTime = true, SslMode = MySqlSslMode.None };
                if (loOracle.TryGetValue("Data Source", out var lvSource))
                {
                    var loMatch = Regex.Match(Convert.ToString(lvSource).Trim(), @"^(?:[^@]*@)?([^:/]+)(?::(\d+))?");
                    loMaria.Server = loMatch.Groups[1].Value;
                    if (loMatch.Groups[2].Success) loMaria.Port = uint.Parse(loMatch.Groups[2].Value);
                }
                if (loOracle.TryGetValue("User Id", out var lvUser))
                {
                    loMaria.UserID = Convert.ToString(lvUser);
                    loMaria.Database = loMaria.UserID;
                }
                if (loOracle.TryGetValue("Password", out var lvPassword)) loMaria.Password = Convert.ToString(lvPassword);
                Inner.ConnectionString = loMaria.ConnectionString;
            }
        }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string tcDatabase) => Inner.ChangeDatabase(tcDatabase);
        public override void Open() { try { Inner.Open(); } catch (MySqlException loEx) { throw OracleCommand.Translate(loEx); } }
        public override void Close() { Current = null; Inner.Close(); }
        public new OracleTransaction BeginTransaction() => (OracleTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);
        public new OracleTransaction BeginTransaction(IsolationLevel tnLevel) => (OracleTransaction)BeginDbTransaction(tnLevel);
        protected override DbTransaction BeginDbTransaction(IsolationLevel tnLevel) => Current = new OracleTransaction(this, Inner.BeginTransaction(tnLevel));
        public new OracleCommand CreateCommand() => new OracleCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();
        protected override void Dispose(bool tlDisposing) { if (tlDisposing) Inner.Dispose(); base.Dispose(tlDisposing); }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection moConnection;
        internal readonly MySqlTransaction Inner;
        internal OracleTransaction(OracleConnection loConnection, MySqlTransaction loInner) { moConnection = loConnection; Inner = loInner; }
        public new OracleConnection Connection => moConnection;
        protected override DbConnection DbConnection => moConnection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() { Inner.Commit(); moConnection.Current = null; }
        public override void Rollback() { Inner.Rollback(); moConnection.Current = null; }
    }

    public sealed class OracleParameter : DbParameter, IDisposable
    {
        public void Dispose() { }
        public OracleParameter() { }
        public OracleParameter(string tcName, object tvValue) { ParameterName = tcName; Value = tvValue; }
        public OracleParameter(string tcName, OracleDbType tnType) { ParameterName = tcName; OracleDbType = tnType; }
        public OracleParameter(string tcName, OracleDbType tnType, int tnSize) : this(tcName, tnType) { Size = tnSize; }
        public OracleParameter(string tcName, OracleDbType tnType, ParameterDirection tnDirection) : this(tcName, tnType) { Direction = tnDirection; }
        public OracleParameter(string tcName, OracleDbType tnType, int tnSize, ParameterDirection tnDirection) : this(tcName, tnType, tnSize) { Direction = tnDirection; }
        public OracleParameter(string tcName, OracleDbType tnType, object tvValue, ParameterDirection tnDirection) : this(tcName, tnType, tnDirection) { Value = tvValue; }

        /// <summary>
        /// OracleDbType, DbType and Size are stored but never passed on, and setting one does not
        /// update the others as Oracle's parameter does. The value's own .NET type decides how it
        /// is sent.
        /// </summary>
        public OracleDbType OracleDbType { get; set; } = OracleDbType.Varchar2;
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; } = true;
        public override string ParameterName { get; set; } = string.Empty;
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = string.Empty;
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;
        internal string Key => ParameterName.TrimStart(':', '@').ToUpperInvariant();
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> maItems = new List<OracleParameter>();
        internal IReadOnlyList<OracleParameter> Items => maItems;

        public OracleParameter Add(OracleParameter loParameter) { maItems.Add(loParameter); return loParameter; }
        public OracleParameter Add(string tcName, object tvValue) => Add(new OracleParameter(tcName, tvValue));
        public OracleParameter Add(string tcName, OracleDbType tnType) => Add(new OracleParameter(tcName, tnType));
        public OracleParameter Add(string tcName, OracleDbType tnType, int tnSize) => Add(new OracleParameter(tcName, tnType, tnSize));
        public OracleParameter Add(string tcName, OracleDbType tnType, ParameterDirection tnDirection) => Add(new OracleParameter(tcName, tnType, tnDirection));
        public OracleParameter Add(string tcName, OracleDbType tnType, object tvValue, ParameterDirection tnDirection) => Add(new OracleParameter(tcName, tnType, tvValue, tnDirection));
        public new OracleParameter this[int tnIndex] { get => maItems[tnIndex]; set => maItems[tnIndex] = value; }
        public new OracleParameter this[string tcName] { get => maItems[IndexOf(tcName)]; set => maItems[IndexOf(tcName)] = value; }

        public override int Add(object tvValue) { maItems.Add((OracleParameter)tvValue); return maItems.Count - 1; }
        public override void AddRange(Array taValues) { foreach (OracleParameter loParameter in taValues) maItems.Add(loParameter); }
        public override void Clear() => maItems.Clear();
        public override bool Contains(object tvValue) => maItems.Contains(tvValue as OracleParameter);
        public override bool Contains(string tcName) => IndexOf(tcName) >= 0;
        public override void CopyTo(Array taArray, int tnIndex) => ((ICollection)maItems).CopyTo(taArray, tnIndex);
        public override int Count => maItems.Count;
        public override IEnumerator GetEnumerator() => maItems.GetEnumerator();
        public override int IndexOf(object tvValue) => maItems.IndexOf(tvValue as OracleParameter);
        public override int IndexOf(string tcName) => maItems.FindIndex(p => p.Key == tcName.TrimStart(':', '@').ToUpperInvariant());
        public override void Insert(int tnIndex, object tvValue) => maItems.Insert(tnIndex, (OracleParameter)tvValue);
        public override void Remove(object tvValue) => maItems.Remove(tvValue as OracleParameter);
        public override void RemoveAt(int tnIndex) => maItems.RemoveAt(tnIndex);
        public override void RemoveAt(string tcName) => maItems.RemoveAt(IndexOf(tcName));
        public override object SyncRoot => maItems;
        protected override DbParameter GetParameter(int tnIndex) => maItems[tnIndex];
        protected override DbParameter GetParameter(string tcName) => this[tcName];
        protected override void SetParameter(int tnIndex, DbParameter loValue) => maItems[tnIndex] = (OracleParameter)loValue;
        protected override void SetParameter(string tcName, DbParameter loValue) => maItems[IndexOf(tcName)] = (OracleParameter)loValue;
    }

    public sealed class OracleCommand : DbCommand
    {
        private static readonly Regex moToken = new Regex(@"'(?:[^']|'')*'|""[^""]*""|--[^\n]*|/\*.*?\*/|(?<![:\w]):(\w+)", RegexOptions.Singleline);
        private readonly OracleParameterCollection moParameters = new OracleParameterCollection();

        public OracleCommand() { }
        public OracleCommand(string tcText) { CommandText = tcText; }
        public OracleCommand(string tcText, OracleConnection loConnection) { CommandText = tcText; Connection = loConnection; }
        public OracleCommand(string tcText, OracleConnection loConnection, OracleTransaction loTransaction) : this(tcText, loConnection) { Transaction = loTransaction; }

        public override string CommandText { get; set; } = string.Empty;
        public override int CommandTimeout { get; set; } = 0;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public bool BindByName { get; set; }
        public int ArrayBindCount { get; set; }
        public new OracleConnection Connection { get; set; }
        public new OracleTransaction Transaction { get; set; }
        public new OracleParameterCollection Parameters => moParameters;
        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }
        protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (OracleTransaction)value; }
        protected override DbParameterCollection DbParameterCollection => moParameters;
        /// <summary>
        /// Both do nothing here, while Oracle's Cancel stops a running command.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OracleParameter();

        // Runs the command once, or once for each array element when ArrayBindCount is set.
        public override int ExecuteNonQuery()
        {
            // Oracle sends an array bind in one round trip. Here each element runs as its own
            // statement, and the row counts are added up. A byte[] value counts as one value, not
            // as an array.
            if (ArrayBindCount <= 0) return Run(-1, c => c.ExecuteNonQuery());
            int lnRows = 0;
            for (int i = 0; i < ArrayBindCount; i++) lnRows += Run(i, c => c.ExecuteNonQuery());
            return lnRows;
        }
        public override object ExecuteScalar() => Run(-1, c => c.ExecuteScalar());
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior tnBehavior) => Run(-1, c => c.ExecuteReader(tnBehavior));

        private T Run<T>(int tnElement, Func<MySqlCommand, T> loAction)
        {
            var loCommand = Build(tnElement);
            try
            {
                T lvResult = loAction(loCommand);
                foreach (MySqlParameter loParameter in loCommand.Parameters)
                    if (loParameter.Direction != ParameterDirection.Input)
                        moParameters[moParameters.IndexOf(loParameter.ParameterName)].Value = loParameter.Value;
                return lvResult;
            }
            catch (MySqlException loEx) { throw Translate(loEx); }
        }

        internal static OracleException Translate(MySqlException loEx) => new OracleException(loEx.Number, loEx.Message, loEx);

        private static object Element(object tvValue, int tnElement)
        {
            if (tnElement >= 0 && tvValue is Array laValues && !(tvValue is byte[])) tvValue = laValues.GetValue(tnElement);
            return tvValue ?? DBNull.Value;
        }

        // Turns :name binds into MySqlConnector parameters, by name or, without BindByName, by position; a bind without a value is refused, as Oracle does.
        private MySqlCommand Build(int tnElement)
        {
            if (Connection == null) throw new InvalidOperationException("Connection property has not been initialized.");
            var loCommand = new MySqlCommand { Connection = Connection.Inner, CommandTimeout = CommandTimeout, Transaction = (Transaction ?? Connection.Current)?.Inner };
            if (CommandType == CommandType.StoredProcedure)
            {
                loCommand.CommandType = CommandType.StoredProcedure;
                loCommand.CommandText = CommandText;
                foreach (var loParameter in moParameters.Items)
                    loCommand.Parameters.Add(new MySqlParameter("@" + loParameter.Key, Element(loParameter.Value, tnElement)) { Direction = loParameter.Direction });
                return loCommand;
            }
            // The SQL text is rewritten before it is sent, while Oracle's client sends it as
            // given.
            string lcText = OracleForms.Translate(CommandText);
            var laBinds = moToken.Matches(lcText).Where(m => m.Groups[1].Success).ToList();
            // Without BindByName, Oracle binds by position for every placeholder. Here binding is
            // positional only when the counts match and no name repeats, and otherwise it falls
            // back to names. For example, "a = :x OR b = :x" with one parameter binds both :x to
            // that one value.
            bool llPositional = !BindByName && laBinds.Count == moParameters.Count && laBinds.Select(m => m.Groups[1].Value.ToUpperInvariant()).Distinct().Count() == laBinds.Count;
            int lnPosition = 0;
            loCommand.CommandText = moToken.Replace(lcText, m =>
            {
                if (!m.Groups[1].Success) return m.Value;
                string lcName = llPositional ? "p" + lnPosition : m.Groups[1].Value.ToUpperInvariant();
                var loSource = llPositional ? moParameters[lnPosition] : moParameters.Items.FirstOrDefault(p => p.Key == lcName);
                lnPosition++;
                if (loSource == null) throw new OracleException(1008, "ORA-01008: not all variables bound", null);
                if (!loCommand.Parameters.Contains("@" + lcName))
                    loCommand.Parameters.AddWithValue("@" + lcName, Element(loSource.Value, tnElement));
                return "@" + lcName;
            });
            return loCommand;
        }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }
        public OracleDataAdapter(OracleCommand loCommand) { SelectCommand = loCommand; }
        public OracleDataAdapter(string tcText, OracleConnection loConnection) { SelectCommand = new OracleCommand(tcText, loConnection); }
        public OracleDataAdapter(string tcText, string tcConnectionString) { SelectCommand = new OracleCommand(tcText, new OracleConnection(tcConnectionString)); }
        public new OracleCommand SelectCommand { get => (OracleCommand)base.SelectCommand; set => base.SelectCommand = value; }
    }

    /// <summary>
    /// Oracle forms of the given SQL that MariaDB's Oracle mode reads otherwise, rewritten outside
    /// string literals: CAST to NVARCHAR2 or NUMBER, a column named SYSDATE, a table over a database
    /// link (table@link, the link's schema being a database of the stand-in), TRUNC of a date, with or without a format
    /// (the stand-in's TRUNC_1 and TRUNC_2, as MariaDB functions take a fixed number of arguments), TO_DATE of a text in
    /// the default format, plus a number of days (TO_DATE_1), and a derived table without an alias.
    /// </summary>
    internal static class OracleForms
    {
        private static readonly Regex moLiteral = new Regex(@"'(?:[^']|'')*'|""[^""]*""|--[^\n]*|/\*.*?\*/", RegexOptions.Singleline);

        public static string Translate(string tcSql)
        {
            var loResult = new StringBuilder();
            int lnAt = 0;
            foreach (Match loMatch in moLiteral.Matches(tcSql))
            {
                loResult.Append(Code(tcSql.Substring(lnAt, loMatch.Index - lnAt))).Append(loMatch.Value);
                lnAt = loMatch.Index + loMatch.Length;
            }
            string lcText = loResult.Append(Code(tcSql.Substring(lnAt))).ToString();
            lcText = Regex.Replace(lcText, @"\bTO_DATE\(\s*('[^']*')\s*\)(?:\s*\+\s*(\d*\.?\d+))?", m => m.Groups[2].Success
                ? "(TO_DATE_1(" + m.Groups[1].Value + ") + INTERVAL ROUND(" + m.Groups[2].Value + " * 86400) SECOND)"
                : "TO_DATE_1(" + m.Groups[1].Value + ")", RegexOptions.IgnoreCase);
            return DerivedAliases(Truncs(lcText));
        }

        private static string Code(string tcCode)
        {
            tcCode = Regex.Replace(tcCode, @"\bAS\s+NVARCHAR2\s*\(", "AS VARCHAR(", RegexOptions.IgnoreCase);
            tcCode = Regex.Replace(tcCode, @"\bAS\s+(SYSDATE)\b", "AS \"$1\"", RegexOptions.IgnoreCase);
            tcCode = Regex.Replace(tcCode, @"\b(\w+)@(\w+)\b", "$2.$1");
            return Regex.Replace(tcCode, @"\bAS\s+NUMBER\s*\(", "AS DECIMAL(", RegexOptions.IgnoreCase);
        }

        // TRUNC( becomes TRUNC_1( or TRUNC_2( by the number of its arguments at the top level.
        private static string Truncs(string tcSql)
        {
            var loTrunc = new Regex(@"(?<![\w.])TRUNC\s*\(", RegexOptions.IgnoreCase);
            var loResult = new StringBuilder(tcSql);
            var laLiterals = moLiteral.Matches(tcSql);
            foreach (Match loMatch in loTrunc.Matches(tcSql).Cast<Match>().Reverse())
            {
                if (InLiteral(laLiterals, loMatch.Index)) continue;
                int lnCommas = 0;
                Closing(tcSql, loMatch.Index + loMatch.Length - 1, () => lnCommas++);
                loResult.Remove(loMatch.Index, loMatch.Length).Insert(loMatch.Index, (lnCommas == 0 ? "TRUNC_1" : "TRUNC_2") + "(");
            }
            return loResult.ToString();
        }

        // A derived table without an alias, which Oracle allows and MariaDB refuses, gets one.
        private static string DerivedAliases(string tcSql)
        {
            var laAt = new List<int>();
            var laLiterals = moLiteral.Matches(tcSql);
            foreach (Match loMatch in Regex.Matches(tcSql, @"\b(FROM|JOIN)\s*\(\s*SELECT\b", RegexOptions.IgnoreCase))
            {
                if (InLiteral(laLiterals, loMatch.Index)) continue;
                int lnClose = Closing(tcSql, tcSql.IndexOf('(', loMatch.Index), null);
                string lcNext = Regex.Match(tcSql.Substring(lnClose + 1), @"^\s*(\w*)").Groups[1].Value.ToUpperInvariant();
                if (lnClose > 0 && (lcNext.Length == 0 || moKeywords.Contains(lcNext))) laAt.Add(lnClose + 1);
            }
            var loResult = new StringBuilder(tcSql);
            foreach (int lnAt in laAt.OrderByDescending(i => i)) loResult.Insert(lnAt, " DT" + lnAt);
            return loResult.ToString();
        }

        private static readonly HashSet<string> moKeywords = new HashSet<string> { "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "JOIN", "ON", "WHERE", "GROUP", "ORDER", "UNION", "HAVING" };

        // The index of the bracket that closes the one at tnOpen, calling toComma at each comma of its top level.
        private static int Closing(string tcSql, int tnOpen, Action toComma)
        {
            int lnDepth = 0;
            bool llQuote = false;
            for (int i = tnOpen + 1; i < tcSql.Length; i++)
            {
                char c = tcSql[i];
                if (c == '\'') llQuote = !llQuote;
                else if (llQuote) continue;
                else if (c == '(') lnDepth++;
                else if (c == ')' && lnDepth-- == 0) return i;
                else if (c == ',' && lnDepth == 0) toComma?.Invoke();
            }
            return -1;
        }

        private static bool InLiteral(MatchCollection taLiterals, int tnIndex) =>
            taLiterals.Cast<Match>().Any(m => tnIndex > m.Index && tnIndex < m.Index + m.Length);
    }
}
