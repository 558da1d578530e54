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
    }
}
