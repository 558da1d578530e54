using Xunit;

namespace Backoffice.Tests
{
    /// <summary>quavalor.dalderia's rankings, payment re-initialising and reversed bank entries, and dalbedor's ledger exports.</summary>
    public class DalderiaTests
    {
        [Fact]
        public void ReinitialisingClearsThePayrollOfTheFilesEmployees()
        {
            Job.Sql("DELETE FROM employee", "DELETE FROM payrollprocess", "DELETE FROM dalderia_emp_pay_update_stg",
                "INSERT INTO employee VALUES ('1', 2026, 1, 'E1', 'S', 'A', 'M'), ('1', 2026, 2, 'E2', 'T', 'B', 'M'), ('2', 2026, 3, 'E1', 'U', 'C', 'M')",
                "INSERT INTO payrollprocess VALUES (1, 'P1', 10), (1, 'P2', 11), (2, 'P1', 20), (3, 'P1', 30)");
            var (lnCode, lcOutput) = Job.Run("quavalor.dalderia.Payrequestreinitialize", Job.XmlTable("EMPLOYEENUMBER,RATE", "E1|100"));
            Assert.Equal(0, lnCode);
            Assert.Equal("True", lcOutput.Trim());
            Assert.Equal("2,3", Job.Scalar("SELECT GROUP_CONCAT(employeekey ORDER BY employeekey) FROM payrollprocess"));
            Assert.Equal("0", Job.Scalar("SELECT COUNT(*) FROM dalderia_emp_pay_update_stg"));

            (lnCode, lcOutput) = Job.Run("quavalor.dalderia.Payrequestreinitialize", "/no/such/pay.xml");
            Assert.Equal(1, lnCode);
            Assert.Contains("Pay file ( /no/such/pay.xml ) does not exist", lcOutput);
        }
    
        [Fact]
        public void ReversedStatementEntriesBecomeVouchers()
        {
            Job.Sql("DELETE FROM voucherserieshistory", "INSERT INTO voucherserieshistory VALUES ('1', '2026', 'JV1', 77), ('1', '2026', 'RC1', 88)");
            string lcXml = Job.XmlTable("led_code,Narration,RECAMT_NEW,DebitAccount,AccountCode", "BP001|CHQ 1 REVERSED|-150|D1|A1", "BP002|CHQ 2 PAID|10|D2|A2", "62001|NEFT REVERSED|75|D3|A3");
            string[] laArguments = { "quavalor.dalderia.UpdateReverseBankentries", lcXml, Job.Folder(), "JV1", "DA", "N1", "N2", "N3", "N4", "2026-12-13", "RC1", "BK", "1000" };
            var (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // A reversed bank payment gives a pair of BP voucher rows, against the given and the entry's debit account.
            Assert.EndsWith("\tBPJV1  0000077\t2026-12-13\t0\t/\tBP001\tOverdraft Construction Bank\tDA\t150\tBP\tN1\tN2\tN3\tCHQ 1 REVERSEDN4\t10\t0\t0\t0\t1\t0", laLines[1]);
            Assert.Contains("\tD1\t150\tBP\tN1\tN2\tN3\tCHQ 1 REVERSED/N4\t", laLines[2]);
            // A reversed receipt is redirected with the next cheque number.
            Assert.StartsWith("FIRMNUMBER\tFINYEAR\tvoucherno", laLines[3]);
            Assert.StartsWith("\t\tCPRC1  0000088\t2026-12-13\t\t720000\t75\t", laLines[4]);
            Assert.Contains("\tNEFT REVERSED/N4\t1001\t", laLines[4]);
            Assert.Equal("gcErrormessage: OK|Total Reversal Records Updated: 2", laLines[5]);

            laArguments[1] = Job.XmlTable("led_code,Narration,RECAMT_NEW,DebitAccount,AccountCode", "BP002|CHQ 2 PAID|10|D2|A2");
            (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(1, lnCode);
            Assert.Contains("There are not enough details to insert.", lcOutput);
        }
    }
}
