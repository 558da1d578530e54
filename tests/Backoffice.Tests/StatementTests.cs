/*
 * Runs the Bradelin.JournalExporter statement exports into a fresh folder and reads back the file
 * each writes. Quantities are checked at four decimals and amounts at two. Rows outside the
 * client, scheme, dates or filter are absent. A client or period with nothing to export gives exit
 * code 1.
 */
using System;
using System.IO;
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>Bradelin.JournalExporter's client statement exports, through the common library.</summary>
    public class StatementTests
    {
        [Fact]
        public void GlobalStatementWritesTheClientsTransactionsOfItsScheme()
        {
            // Only C1's P1 rows of 2026 qualify: P2 is another scheme, and the 2027 row is past
            // the range.
            Job.Sql("DELETE FROM LD_CLIENT_MASTER", "DELETE FROM LD_GLOBAL_TRANSACTIONS", "DELETE FROM LD_IMPORT_FILES",
                "INSERT INTO LD_CLIENT_MASTER (FIRMNUMBER, AD1_CLIENT_CODE, AD1_CLIENT_NAME, AD1_BRANCH_CODE, PARENTSCHEME, ACTIVE) VALUES ('1', 'C1', 'Asha', 'HO', 'P1', 1)",
                "INSERT INTO LD_GLOBAL_TRANSACTIONS VALUES ('1', 'C1', 'P1', DATE '2026-02-01', 'BUY', 10, 1000), ('1', 'C1', 'P1', DATE '2026-03-01', 'SELL', 4, -450), ('1', 'C1', 'P2', DATE '2026-03-01', 'BUY', 1, 10), ('1', 'C1', 'P1', DATE '2027-03-01', 'BUY', 1, 10)");
            string lcFolder = Job.Folder();
            var (lnCode, lcOutput) = Job.Run("Bradelin.JournalExporter.getGlobalCashfostatement", "C1", "2026-01-01", "2026-12-31", lcFolder);
            // The name is the client code, a space, the start date as 01Jan2026, then
            // ldgblfostmt_obj.txt.
            string lcFile = Path.Combine(lcFolder, "C1 01Jan2026ldgblfostmt_obj.txt");
            Assert.Equal(0, lnCode);
            Assert.Contains("gcErrormessage: No. of records exported are: 2", lcOutput);
            string lcText = File.ReadAllText(lcFile);
            Assert.Contains("\"BUY\"QUANTITY\":\"10.0000\"AMOUNT\":\"1000.00\"", lcText);
            Assert.Contains("\"SELL\"QUANTITY\":\"4.0000\"AMOUNT\":\"-450.00\"", lcText);
            Assert.DoesNotContain("P2", lcText);

            (lnCode, lcOutput) = Job.Run("Bradelin.JournalExporter.getGlobalCashfostatement", "C9", "2026-01-01", "2026-12-31", lcFolder);
            Assert.Equal(1, lnCode);
            Assert.Contains("gcErrormessage: ERROR - Family C9 not lin", lcOutput);
        }

        [Fact]
        public void FinancialStatementWritesTheRowsOfTheFilterAndRecordsTheFile()
        {
            Job.Sql("DELETE FROM LD_CLIENT_STATEMENT", "DELETE FROM LD_IMPORT_FILES",
                "INSERT INTO LD_CLIENT_STATEMENT VALUES ('1', 'C1', 'P1', 'NSE', DATE '2026-02-01', 'Opening', 100), ('1', 'C1', 'P1', 'NSE', DATE '2026-02-05', 'Bill \"Feb\"', -40), ('1', 'C2', 'P1', 'NSE', DATE '2026-02-05', 'Other', 5)");
            string lcFolder = Job.Folder();
            // The last argument is an SQL condition appended to the job's query, and it is what
            // leaves C2's Other row out.
            var (lnCode, lcOutput) = Job.Run("Bradelin.JournalExporter.getFinancialstatement", "C1", "2026-01-01", "2026-12-31", "0", "", "1", "", lcFolder, "0", " AND CLIENT_CODE = 'C1'");
            Assert.Equal(0, lnCode);
            Assert.Contains("No. of records exported are: 2", lcOutput);
            string lcFile = Path.Combine(lcFolder, "C1 01Jan2026ldstmt_obj.txt");
            string lcText = File.ReadAllText(lcFile);
            Assert.Contains("Opening", lcText);
            // A quote in a value is escaped, as JSON asks.
            Assert.Contains("\"Bill \\\"Feb\\\"\"", lcText);
            // LD_IMPORT_FILES records the written file with its size in bytes.
            Assert.Equal(new FileInfo(lcFile).Length.ToString(), Job.Scalar("SELECT file_size FROM LD_IMPORT_FILES WHERE file_type = 'ldstmt_obj.txt'"));
            Assert.DoesNotContain("Other", lcText);

            (lnCode, lcOutput) = Job.Run("Bradelin.JournalExporter.getFinancialstatement", "C1", "2025-01-01", "2025-12-31", "0", "", "1", "", lcFolder, "0", "");
            Assert.Equal(1, lnCode);
            Assert.Contains("ERROR - No data found to export for the client", lcOutput);
        }
    }
}
