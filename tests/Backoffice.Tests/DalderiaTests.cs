/*
 * Each test seeds its tables with Job.Sql, runs one job by name with positional text arguments
 * through Job.Run, and checks the exit code, the tab-separated output lines and, where the job
 * writes, the rows left behind. Ledger holds the seeding that the statement and cash-bank tests
 * share. Each of those tests calls it first, and because it deletes before inserting, neither
 * depends on what ran before.
 */
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>quavalor.dalderia's rankings, payment re-initialising and reversed bank entries, and dalbedor's ledger exports.</summary>
    public class DalderiaTests
    {
        [Fact]
        public void ReinitialisingClearsThePayrollOfTheFilesEmployees()
        {
            // Employee number E1 exists twice: as key 1 in firm 1, with two payroll rows, and as
            // key 3 in firm 2.
            Job.Sql("DELETE FROM employee", "DELETE FROM payrollprocess", "DELETE FROM dalderia_emp_pay_update_stg",
                "INSERT INTO employee VALUES ('1', 2026, 1, 'E1', 'S', 'A', 'M'), ('1', 2026, 2, 'E2', 'T', 'B', 'M'), ('2', 2026, 3, 'E1', 'U', 'C', 'M')",
                "INSERT INTO payrollprocess VALUES (1, 'P1', 10), (1, 'P2', 11), (2, 'P1', 20), (3, 'P1', 30)");
            // Job.XmlTable takes a comma-separated header and one pipe-separated string per row.
            // Its result goes where the job expects the pay file's path, as the missing-path run
            // below shows.
            var (lnCode, lcOutput) = Job.Run("quavalor.dalderia.Payrequestreinitialize", Job.XmlTable("EMPLOYEENUMBER,RATE", "E1|100"));
            Assert.Equal(0, lnCode);
            Assert.Equal("True", lcOutput.Trim());
            // Both rows of key 1 go while key 3 keeps its row, so the firm 2 employee also
            // numbered E1 is not cleared.
            Assert.Equal("2,3", Job.Scalar("SELECT GROUP_CONCAT(employeekey ORDER BY employeekey) FROM payrollprocess"));
            Assert.Equal("0", Job.Scalar("SELECT COUNT(*) FROM dalderia_emp_pay_update_stg"));

            (lnCode, lcOutput) = Job.Run("quavalor.dalderia.Payrequestreinitialize", "/no/such/pay.xml");
            // A missing pay file gives exit code 1 and a message quoting the path as given.
            Assert.Equal(1, lnCode);
            Assert.Contains("Pay file ( /no/such/pay.xml ) does not exist", lcOutput);
        }
    
        [Fact]
        public void ReversedStatementEntriesBecomeVouchers()
        {
            // Series JV1 stands at 77 and RC1 at 88 for firm 1 in 2026, and the first voucher of
            // each series comes out with exactly these numbers.
            Job.Sql("DELETE FROM voucherserieshistory", "INSERT INTO voucherserieshistory VALUES ('1', '2026', 'JV1', 77), ('1', '2026', 'RC1', 88)");
            // Three BP ledger codes and two 62 codes. BP002 is the one without REVERSED, and it is
            // left out of the four reversals counted below.
            string lcXml = Job.XmlTable("led_code,Narration,RECAMT_NEW,DebitAccount,AccountCode", "BP001|CHQ 1 REVERSED|-150|D1|A1", "BP002|CHQ 2 PAID|10|D2|A2", "62001|NEFT REVERSED|75|D3|A3", "BP003|CHQ 3 REVERSED|20|D5|A5", "62002|RTGS REVERSED|30|D4|A4");
            // By position: the table file, the output folder, series JV1, DA as the account of
            // each pair's first row, N1 to N4, the voucher date, receipt series RC1, BK, and 1000
            // as the first receipt's cheque number.
            string[] laArguments = { "quavalor.dalderia.UpdateReverseBankentries", lcXml, Job.Folder(), "JV1", "DA", "N1", "N2", "N3", "N4", "2026-12-13", "RC1", "BK", "1000" };
            var (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // A reversed bank payment gives a pair of BP voucher rows, against the given and the entry's debit account.
            Assert.EndsWith("\tBPJV1  0000077\t2026-12-13\t0\t/\tBP001\tOverdraft Construction Bank\tDA\t150\tBP\tN1\tN2\tN3\tCHQ 1 REVERSEDN4\t10\t0\t0\t0\t1\t0", laLines[1]);
            Assert.Contains("\tD1\t150\tBP\tN1\tN2\tN3\tCHQ 1 REVERSED/N4\t", laLines[2]);
            // Each pair, and each redirected receipt, takes the next number of its series; the first receipt takes the given cheque number.
            Assert.Contains("\tBPJV1  0000078\t", laLines[3]);
            Assert.StartsWith("FIRMNUMBER\tFINYEAR\tvoucherno", laLines[5]);
            // The receipts take series RC1 under CP, starting from the stored 88, and the 62001
            // row's 75 is the amount.
            Assert.StartsWith("\t\tCPRC1  0000088\t2026-12-13\t\t720000\t75\t", laLines[6]);
            Assert.Contains("\tNEFT REVERSED/N4\t1000\t", laLines[6]);
            // The second receipt takes 89 and cheque number 1001, one past the given 1000.
            Assert.StartsWith("\t\tCPRC1  0000089\t", laLines[7]);
            Assert.Contains("\tRTGS REVERSED/N4\t1001\t", laLines[7]);
            // Four: the two BP pairs count one each, as do the two receipts.
            Assert.Equal("gcErrormessage: OK|Total Reversal Records Updated: 4", laLines[8]);

            // With no reversed row in the file, the job has nothing to write and exits with 1.
            laArguments[1] = Job.XmlTable("led_code,Narration,RECAMT_NEW,DebitAccount,AccountCode", "BP002|CHQ 2 PAID|10|D2|A2");
            (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(1, lnCode);
            Assert.Contains("There are not enough details to insert.", lcOutput);
        }
    
        /// <summary>
        /// Seeds firm 1's 2026 transactions: 101 is income of 100 with 18 allocated beside it on
        /// ledger 11, flagged 1. 102 and 104 are expenses on ledger 22, flagged 0, with 104 dated
        /// April. 103 is listed in emp_payroll_process. U1 is the only user with a name in
        /// mastersetup, and V2 alone has an mcustomerref description.
        /// </summary>
        private static void Ledger() => Job.Sql("DELETE FROM mfintrans", "DELETE FROM mfintransalloc", "DELETE FROM mfintransrec", "DELETE FROM mledger", "DELETE FROM mastersetup", "DELETE FROM mcustomerref", "DELETE FROM emp_payroll_process",
            "INSERT INTO mfintrans VALUES ('1', 2026, 101, 501, 'J312', DATE '2026-03-05', 'EL1', 'EC1', 'REF1', 'CH1', DATE '2026-03-05', 'Fee'), ('1', 2026, 102, 502, 'V2', DATE '2026-03-06', 'EL2', 'EC2', 'REF2', 'CH2', NULL, 'Rent'), " +
            "('1', 2026, 103, 503, 'V3', DATE '2026-03-07', 'EL3', 'EC3', 'REF3', 'CH3', NULL, 'Payroll'), ('1', 2026, 104, 502, 'V4', DATE '2026-04-02', 'EL2', 'EC2', 'REF4', 'CH4', NULL, 'April')",
            "INSERT INTO mfintransalloc VALUES ('1', 2026, 101, 'INC', 100, 18), ('1', 2026, 102, 'EXP', 50, 0), ('1', 2026, 103, 'EXP', 70, 0), ('1', 2026, 104, 'EXP', 9, 0)",
            "INSERT INTO mfintransrec VALUES ('1', 2026, 501, 501, 11, 11, 'Z2a', 0, 'CC1', 12, 'Z3b', 13, 'Z4c'), ('1', 2026, 502, 502, 22, 22, 'Bank', 0, 'CC2', 23, 'Cash', 24, 'Main'), ('1', 2026, 503, 503, 22, 22, 'Bank', 0, 'CC2', 23, 'Cash', 24, 'Main')",
            "INSERT INTO mledger VALUES ('1', 2026, 11, 1, 'U1'), ('1', 2026, 22, 0, 'U2')", "INSERT INTO mastersetup VALUES ('U1', 'Asha')",
            "INSERT INTO mcustomerref VALUES ('MFINTRANS', 0, 'V2', 'ARDESCRIPTION', 'Rent for March')", "INSERT INTO emp_payroll_process VALUES (103, '1', 2026, 3)");

        [Fact]
        public void LedgerStatementDecodesSpecificLedgersWithinTheDates()
        {
            Ledger();
            var (lnCode, lcOutput) = Job.Run("dalbedor.Entireexport.getFinancialstatement", "2026-03-01", "2026-03-31", "1");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // A ledger marked specific has its names and voucher number stored encoded, keyed anywhere in the table; income counts negative.
            Assert.Equal("1\tKvx\t05/03/2026\t-100.00\tEL1\tEC1\t0A\tSb\tCC1\tLc\tREF1\tCH1\t05/03/2026\tFee\t118.00\tAsha", laLines[1]);
            // Ledger 22 is flagged 0, so its names show as stored. The empty cheque date stays
            // empty, mcustomerref's description replaces the narration Rent, and U2, having no
            // mastersetup name, leaves the last field empty.
            Assert.Equal("0\tV2\t06/03/2026\t50.00\tEL2\tEC2\tBank\tCash\tCC2\tMain\tREF2\tCH2\t\tRent for March\t50.00\t", laLines[2]);
            Assert.Equal("gcErrormessage: LETS TRY2", laLines[3]);
        }

        [Fact]
        public void CashBankDetailsTakeEveryDateButPayrollOrders()
        {
            Ledger();
            var (lnCode, lcOutput) = Job.Run("dalbedor.Entireexport.getcashbankdetails", "2026-03-01", "2026-03-31", "1");
            Assert.Equal(0, lnCode);
            Assert.Contains("\tV4\t02/04/2026\t9.00\t", lcOutput);
            // V3, the transaction in emp_payroll_process, is left out.
            Assert.DoesNotContain("\tV3\t", lcOutput);
            // The date sorts as its dd/mm/yyyy text, so April's 02/04 comes before March's 05/03.
            Assert.StartsWith("0\tV4\t02/04/2026\t", lcOutput.Split('\n')[1]);
            // The last row is V2's, since 06/03 sorts after 05/03, and it ends with 102, V2's
            // number in mfintrans.
            Assert.EndsWith("\t102\ngcErrormessage: LETS TRY3\n", lcOutput);
        }
    
        [Fact]
        public void JournalVouchersAreThoseOfEveryDayOfTheRange()
        {
            // Transactions sit at the range's edges: 204 at the first second and 201 at the last
            // second of 1 March, 202 at 23:59:59 on 31 March, and 203 mid-month.
            Job.Sql("DELETE FROM mfintrans", "DELETE FROM mfintransalloc", "DELETE FROM mfintransrec",
                "INSERT INTO mfintrans VALUES ('1', 2026, 201, 601, 'Z201', '2026-03-01 23:59:59', 'EL1', 'EC1', 'R1', 'C1', NULL, 'Start'), ('1', 2026, 202, 601, 'Z202', '2026-03-31 23:59:59', 'EL2', 'EC2', 'R2', 'C2', NULL, 'End'), " +
                "('1', 2026, 203, 601, 'Z203', '2026-03-15 23:59:59', 'EL3', 'EC3', 'R3', 'C3', NULL, 'Mid'), ('1', 2026, 204, 601, 'Z204', '2026-03-01 00:00:00', 'EL4', 'EC4', 'R4', 'C4', NULL, 'Midnight')",
                "INSERT INTO mfintransalloc VALUES ('1', 2026, 201, 'INC', 10, 1), ('1', 2026, 202, 'EXP', 20, 0), ('1', 2026, 203, 'EXP', 30, 0), ('1', 2026, 204, 'EXP', 40, 0)",
                "INSERT INTO mfintransrec VALUES ('1', 2026, 601, 601, 1, 11, 'Z2a', 0, 'CC', 12, 'Z3b', 13, 'Z4c')");
            var (lnCode, lcOutput) = Job.Run("dalbedor.Entireexport.getJournalvoucher", "2026-03-01", "2026-03-31", "1");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.TrimEnd().Split('\n');
            // Every one of the four is present, so the end date 2026-03-31 takes in that whole day
            // up to 23:59:59.
            Assert.Equal(5, laLines.Length);
            Assert.Contains("\t01/03/2026\t-10.00\tEL1\tEC1\t0A\tSb\tCC\tLc\tR1\tStart\t11.00\t1", lcOutput);
            Assert.Contains("\t31/03/2026\t20.00\tEL2\tEC2\t0A\tSb\tCC\tLc\tR2\tEnd\t20.00\t1", lcOutput);
            Assert.Contains("\tR3\tMid\t", lcOutput);
            Assert.Contains("\tR4\tMidnight\t", lcOutput);
        }
    }
}
