using Xunit;

namespace Backoffice.Tests
{
    /// <summary>dalvezo.AtombankImporter's pay-in details of a client.</summary>
    public class PayinTests
    {
        [Fact]
        public void PreviousPayDetailsListTheFirmsBillsWithTheCurrentRouting()
        {
            Job.Sql("DELETE FROM ledger", "DELETE FROM settlement_routing_details", "DELETE FROM client_sett_mst",
                "INSERT INTO ledger (loginname, clientcode, partycode, acname, voudt, voucherentryflag, narration, product, ldauserid, is_account) VALUES " +
                "('1', 'C1', 'C1', 'C1', '01/03/2026', 'P', 'Bill March', 'CMBILLVALAN', 'IntraProcess_Task', 'D'), ('1', 'C1', 'C1', 'C1', '01/04/2026', 'Y', 'Bill April', 'CMBILLVALAN', 'IntraProcess_Task', 'D'), " +
                "('2', 'C1', 'C1', 'C1', '01/05/2026', 'Y', 'Other firm', 'CMBILLVALAN', 'IntraProcess_Task', 'D'), ('1', 'C1', 'C1', 'C1', '01/06/2026', 'Y', 'Credit', 'CMBILLVALAN', 'IntraProcess_Task', 'C')",
                "INSERT INTO settlement_routing_details VALUES ('C1', '/old', DATE '2025-01-01', DATE '2025-12-31'), ('C1', '/inv/c1', DATE '2026-01-01', NULL)",
                "INSERT INTO client_sett_mst VALUES ('1', 'C1', '10', '01/03/2026 00:00:00', '01/03/2026 00:00:00', 'P', 'x')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Previous_PayDetails", "C1", "E", "UI");
            Assert.Equal(0, lnCode);
            Assert.Contains("C1\t/inv/c1\t2026-03-01\t2026-03-01\t2026-03-01\t01/03/2026\tP\t1\tBill March", lcOutput);
            Assert.Contains("\t01/04/2026\tY\t1\tBill April", lcOutput);
            Assert.DoesNotContain("Other firm", lcOutput);
            Assert.DoesNotContain("Credit", lcOutput);
            Assert.Contains("gcErrormessage: Success2", lcOutput);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Previous_PayDetails", "C1", "Q", "UI");
            // An unknown action returns an empty table with the message.
            Assert.Equal(0, lnCode);
            Assert.Equal("\ngcErrormessage: Please Provide Correct UserAction\n", lcOutput.Replace("\r", string.Empty));
        }
    }
}
