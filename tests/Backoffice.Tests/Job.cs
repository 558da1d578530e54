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
