/*
 * Each test runs the program's start with a job name and its arguments, capturing the exit code
 * and the console output. Exit code 2 with usage or argument text is expected for an unknown job,
 * a wrong argument count and arguments that don't fit. The Norkom job's tab-separated lines are
 * checked against rows seeded into its tables. A client job is expected to exit with 1 when it
 * finds no invoice rows. Every table a test reads is emptied before it is seeded.
 */
using Xunit;

namespace Backoffice.Tests
{
    public class StartTests
    {
        [Fact]
        public void UnknownJobPrintsUsage()
        {
            // A job name that resolves to nothing gives exit code 2 and the usage text.
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.NoSuchJob", "x");
            Assert.Equal(2, lnCode);
            Assert.StartsWith("usage:", lcOutput);
            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.getNorkom", "1");
            Assert.Equal(2, lnCode);
            Assert.Contains("getNorkom takes (Int32 tnDatasessionid, Int32 tnEntireDate", lcOutput);
            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.getNorkom", "1", "0", "31-12-2026", "2026-12-31", "0", "", "");
            Assert.Equal(2, lnCode);
            Assert.StartsWith("the arguments don't fit", lcOutput);
        }

        [Fact]
        public void NorkomPrintsTheFirmsEmployeesInTheDateRange()
        {
            Job.Sql("DELETE FROM sydalia_techhr_tbl", "DELETE FROM thtinfo", "DELETE FROM tdbank",
                "INSERT INTO sydalia_techhr_tbl VALUES ('E1', 'Asha', 'North', 'R1', 20000, DATE '2026-03-31'), ('E2', 'Ravi', 'South', 'R2', 30000, DATE '2026-05-31'), ('E3', 'Old', 'North', 'R1', 1000, DATE '2025-01-01')",
                "INSERT INTO thtinfo VALUES ('E1', '1', 'P', 'Y', 'N', 'B1', 'BR1', 'AC1', 'ID1'), ('E2', '1', 'P', 'N', 'N', 'B1', 'BR1', 'AC2', 'ID2'), ('E3', '1', 'P', 'N', 'N', 'B1', 'BR1', 'AC3', 'ID3')",
                "INSERT INTO tdbank VALUES ('B1', '1', 'First Bank')");
            // The range is all of 2026, and the sixth argument joins North and South with ~|~.
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.getNorkom", "1", "0", "2026-01-01", "2026-12-31", "0", "North~|~South", "");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("payroll_number\temployee_name", laLines[0]);
            // A pensioner's income protection is the whole basic salary, anyone else's a tenth.
            Assert.StartsWith("E1\tAsha\tNorth\tR1\t20000.00\t2026-03-31\tP\t20000.000\tN\tFirst Bank", laLines[1]);
            Assert.StartsWith("E2\tRavi\tSouth\tR2\t30000.00\t2026-05-31\tP\t3000.000", laLines[2]);
            // E3 is in North like E1, but its only date is 2025-01-01, before the range starts.
            Assert.DoesNotContain("E3", lcOutput);

            // Modified employees over every date: a decision of a listed code, a pay transaction of a counting code, not a starter already on record.
            Job.Sql("DELETE FROM tsysdecision", "DELETE FROM tthpaytrans.zpaytransaction", "DELETE FROM tthpaytrans.ztranscode", "DELETE FROM pthinfo", "DELETE FROM tifinfo",
                "INSERT INTO tsysdecision VALUES ('E1 ', '1', 126100, '01620'), ('E2', '1', 126100, '99999')", "INSERT INTO tthpaytrans.ztranscode VALUES ('P1', 'Y'), ('P2', 'N')",
                "INSERT INTO tthpaytrans.zpaytransaction VALUES ('E3', '1', DATE '2025-01-01', 'P1'), ('E2', '1', DATE '2025-01-01', 'P2')",
                "INSERT INTO pthinfo VALUES ('E2', '1', '2026/01/01')", "INSERT INTO tifinfo VALUES ('E2', '1')");
            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.getNorkom", "1", "1", "2026-01-01", "2026-12-31", "1", "", "");
            Assert.Equal(0, lnCode);
            // E1's decision row stores its number as 'E1 ' with a trailing space, and E1 is still
            // listed. E3 qualifies only through its P1 pay transaction.
            Assert.Contains("E1\tAsha", lcOutput);
            Assert.Contains("E3\tOld", lcOutput);
            Assert.DoesNotContain("E2", lcOutput);
        }

        [Fact]
        public void ClientDetailsWithoutInvoiceReportsNoRows()
        {
            Job.Sql("DELETE FROM client_sett_mst");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Details", "C1");
            Assert.Equal(1, lnCode);
            // With client_sett_mst empty, the job exits with 1 and prints the session's message.
            Assert.Contains("gcErrormessage: No Previous Invoice Details Present", lcOutput);
        }
    }
}
