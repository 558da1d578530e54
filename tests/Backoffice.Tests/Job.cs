using System;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backoffice.Tests
{
    /// <summary>Runs jobs through the program's start against the stand-in database, and sets up its rows.</summary>
    public static class Job
    {
        public const string Connection = "Data Source=127.0.0.1:3306/valtalix;User Id=valtalix;Password=valtalix";

        /// <summary>Runs the start with these arguments; its exit code and what it printed.</summary>
        public static (int Code, string Output) Run(params string[] taArguments)
        {
            var loOut = new StringWriter();
            var loError = new StringWriter();
            var loOldOut = Console.Out;
            var loOldError = Console.Error;
            Console.SetOut(loOut);
            Console.SetError(loError);
            try
            {
                int lnCode = Program.Main(taArguments);
                return (lnCode, loOut.ToString() + loError.ToString());
            }
            finally
            {
                Console.SetOut(loOldOut);
                Console.SetError(loOldError);
            }
        }

        /// <summary>Runs the start with these settings overridden, as the environment overrides them.</summary>
        public static (int Code, string Output) RunWith((string Name, string Value)[] taSettings, params string[] taArguments)
        {
            foreach (var (lcName, lcValue) in taSettings) Environment.SetEnvironmentVariable("BACKOFFICE_" + lcName, lcValue);
            try
            {
                return Run(taArguments);
            }
            finally
            {
                foreach (var (lcName, _) in taSettings) Environment.SetEnvironmentVariable("BACKOFFICE_" + lcName, null);
            }
        }

        /// <summary>Writes rows as a data table's XML file with its schema, as the jobs read them; its path.</summary>
        public static string XmlTable(string tcColumns, params string[] taRows)
        {
            var loTable = new System.Data.DataTable("Rows");
            foreach (var lcColumn in tcColumns.Split(',')) loTable.Columns.Add(lcColumn);
            foreach (var lcRow in taRows) loTable.Rows.Add(lcRow.Split('|'));
            string lcFile = Path.Combine(Path.GetTempPath(), "backoffice-" + Guid.NewGuid().ToString("N") + ".xml");
            loTable.WriteXml(lcFile, System.Data.XmlWriteMode.WriteSchema);
            return lcFile;
        }

        /// <summary>A new folder's path, not yet made.</summary>
        public static string Folder() => Path.Combine(Path.GetTempPath(), "backoffice-" + Guid.NewGuid().ToString("N"));

        /// <summary>The first value that a query of the stand-in database returns, as text.</summary>
        public static string Scalar(string tcQuery)
        {
            using var loConnection = new OracleConnection(Connection);
            loConnection.Open();
            using var loCommand = new OracleCommand(tcQuery, loConnection);
            return Convert.ToString(loCommand.ExecuteScalar());
        }

        /// <summary>Runs each statement on the stand-in database.</summary>
        public static void Sql(params string[] taStatements)
        {
            using var loConnection = new OracleConnection(Connection);
            loConnection.Open();
            foreach (var lcStatement in taStatements)
                using (var loCommand = new OracleCommand(lcStatement, loConnection)) loCommand.ExecuteNonQuery();
        }
    }
}
