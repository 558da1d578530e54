/*
 * Checks dalvezo.AtombankImporter's client pay-in jobs and its commodity and intermediary
 * summaries against seeded ledger, settlement, routing and branch tables. Job.RunWith supplies
 * login settings such as gcBranchid, gcBranchcode, gnSubho or gnDealerfilter, and these narrow the
 * rows. A refused client gives exit code 1, while an unrecognised action still exits with 0 and an
 * empty table.
 */
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>dalvezo.AtombankImporter's pay-in details of a client.</summary>
    public class PayinTests
    {
        [Fact]
        public void PreviousPayDetailsListTheFirmsBillsWithTheCurrentRouting()
        {
            // C1 has two debit bills in firm 1, one in firm 2, and one firm 1 row with is_account
            // C. Routing has a closed 2025 entry and an open one from 2026.
            Job.Sql("DELETE FROM ledger", "DELETE FROM settlement_routing_details", "DELETE FROM client_sett_mst",
                "INSERT INTO ledger (loginname, clientcode, partycode, acname, voudt, voucherentryflag, narration, product, ldauserid, is_account) VALUES " +
                "('1', 'C1', 'C1', 'C1', '01/03/2026', 'P', 'Bill March', 'CMBILLVALAN', 'IntraProcess_Task', 'D'), ('1', 'C1', 'C1', 'C1', '01/04/2026', 'Y', 'Bill April', 'CMBILLVALAN', 'IntraProcess_Task', 'D'), " +
                "('2', 'C1', 'C1', 'C1', '01/05/2026', 'Y', 'Other firm', 'CMBILLVALAN', 'IntraProcess_Task', 'D'), ('1', 'C1', 'C1', 'C1', '01/06/2026', 'Y', 'Credit', 'CMBILLVALAN', 'IntraProcess_Task', 'C')",
                "INSERT INTO settlement_routing_details VALUES ('C1', '/old', DATE '2025-01-01', DATE '2025-12-31'), ('C1', '/inv/c1', DATE '2026-01-01', NULL)",
                "INSERT INTO client_sett_mst VALUES ('1', 'C1', '10', '01/03/2026 00:00:00', '01/03/2026 00:00:00', 'P', 'x')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Previous_PayDetails", "C1", "E", "UI");
            Assert.Equal(0, lnCode);
            // The open routing /inv/c1 is used rather than the closed 2025 one, and the settlement
            // row's dd/MM/yyyy texts come back as 2026-03-01.
            Assert.Contains("C1\t/inv/c1\t2026-03-01\t2026-03-01\t2026-03-01\t01/03/2026\tP\t1\tBill March", lcOutput);
            Assert.Contains("\t01/04/2026\tY\t1\tBill April", lcOutput);
            Assert.DoesNotContain("Other firm", lcOutput);
            Assert.DoesNotContain("Credit", lcOutput);
            Assert.Contains("gcErrormessage: Success2", lcOutput);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Previous_PayDetails", "C1", "Q", "UI");
            // An unknown action returns an empty table with the message.
            Assert.Equal(0, lnCode);
            // Carriage returns are stripped so the comparison holds whatever line ending the
            // output uses.
            Assert.Equal("\ngcErrormessage: Please Provide Correct UserAction\n", lcOutput.Replace("\r", string.Empty));
        }
    
        [Fact]
        public void CommoditySummaryJoinsTheSegmentsFromTheDateForTheBranch()
        {
            // The rows are spread over three segment tables. November's V0 and firm 2's V9 fall
            // outside this December run for firm 1.
            Job.Sql("DELETE FROM tempnse02", "DELETE FROM tempbse01", "DELETE FROM tempfo102",
                "INSERT INTO tempnse02 (firmnumber, branchcode, slcode, scategory, stype, trndate, voucherno, dbalance) VALUES ('1', 'B1', 'S1', 'EQ', 'B', DATE '2026-12-10', 'V1', 100), ('1', 'B1', 'S0', 'EQ', 'B', DATE '2026-11-10', 'V0', 5)",
                "INSERT INTO tempbse01 (firmnumber, branchcode, slcode, scategory, stype, trndate, voucherno, dbalance) VALUES ('1', 'B2', 'S2', 'AA', 'S', DATE '2026-12-11', 'V2', -50), ('2', 'B2', 'S9', 'AA', 'S', DATE '2026-12-11', 'V9', 1)",
                "INSERT INTO tempfo102 (firmnumber, branchcode, slcode, scategory, stype, trndate, voucherno, dbalance) VALUES ('1', 'B1', 'S3', 'FO', 'B', DATE '2026-12-12', 'V3', 7)");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Commodity_Outsourcestaticsummary_newformat", "2026-12-01", "2026-12-31", "1");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // Three rows follow the header, one from each table, with amounts at two decimals, so
            // -50 shows as -50.00, and blank columns between the type and the date.
            Assert.StartsWith("S2\tAA\tS\t\t\t\t\t2026-12-11\tV2\t-50.00\t", laLines[1]);
            Assert.StartsWith("S1\tEQ\tB\t\t\t\t\t2026-12-10\tV1\t100.00\t", laLines[2]);
            Assert.StartsWith("S3\tFO\tB\t", laLines[3]);
            Assert.StartsWith("gcErrormessage:", laLines[4]);

            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "BR1"), ("gcBranchcode", "B1") }, "dalvezo.AtombankImporter.Commodity_Outsourcestaticsummary_newformat", "2026-12-01", "2026-12-31", "1");
            Assert.DoesNotContain("\tV2\t", lcOutput);
            Assert.Contains("\tV1\t", lcOutput);
            Assert.Contains("\tV3\t", lcOutput);

            // A sub-HO login with the dealer filter takes the rows of its dealer's branches.
            Job.Sql("UPDATE tempnse02 SET bcode = 'B1'", "DELETE FROM tblbranchmaster", "INSERT INTO tblbranchmaster VALUES ('B1', 'D1', '', 'BR')");
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "BR1"), ("gnSubho", "1"), ("gaSubbranchho", "B1"), ("gaSubbranchcode", "D1"), ("gnDealerfilter", "1") },
                "dalvezo.AtombankImporter.Commodity_Outsourcestaticsummary_newformat", "2026-12-01", "2026-12-31", "1");
            Assert.Equal(0, lnCode);
            // V1 now carries bcode B1, which tblbranchmaster ties to D1. V3 in tempfo102 has no
            // bcode set and drops out.
            Assert.Contains("\tV1\t", lcOutput);
            Assert.DoesNotContain("\tV3\t", lcOutput);
        }

        [Fact]
        public void OutsourceSummaryListsTheBranchsIntermediariesWithTheirRelationships()
        {
            // admh has two intermediaries of firm 1. 1000000045 has an mccd relationship and a
            // fitcrh_super row, and the fitcrh row belongs to branch HO named in admsh. All of
            // these date ranges overlap December.
            Job.Sql("DELETE FROM admh", "DELETE FROM admsh", "DELETE FROM mccd", "DELETE FROM fitcrh", "DELETE FROM fitcrh_super",
                "INSERT INTO admsh VALUES ('1', 'HO')",
                "INSERT INTO admh (firm_number, maint_code, rebate_model, name, arn_num, firm_maint_code, sdb_access, del_yn, super_mode_setup_yn) VALUES " +
                "('1', 1000000045, 'R1', 'Asha', 'ARN1', 1000000045, 0, 'N', 'Y'), ('1', 1000000046, 'R2', 'Ravi', 'ARN2', 1000000046, 0, 'N', NULL)",
                "INSERT INTO mccd VALUES ('1', 1000000045, 1000000002, 'Y', DATE '2026-01-01', DATE '2027-01-01')",
                "INSERT INTO fitcrh VALUES ('1', 'HO', 'N', 77, 3, 'R3', 'Group', 'ARN3', 'N', NULL, DATE '2026-12-10', DATE '2026-12-20')",
                "INSERT INTO fitcrh_super VALUES ('1', 1000000045, 5, 'R5', 'Super', 'ARN5', 'N', 'N', NULL, DATE '2026-11-01', DATE '2026-12-05')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Outsourcestaticsummarynewformat", "2026-12-01", "2026-12-31", "1");
            Assert.Equal(0, lnCode);
            // The rows come as the mccd relationship, the fitcrh group, the fitcrh_super row, and
            // lastly 1000000046, which has none of these and shows relationship 4. The count
            // equals these four rows.
            Assert.Equal("MAINT_CODE\tRELATIONSHIP_ID\tREBATE_MODEL\tFIRM_MAINT_CODE\tNAME\tARN_NUM\n1000000045\t1000000002\tR1\t1000000045\tAsha\tARN1\n" +
                "77\t3\tR3\t77\tGroup\tARN3\n1000000045\t5\tR5\t1000000045\tSuper\tARN5\n1000000046\t4\tR2\t1000000046\tRavi\tARN2\ngcErrormessage: Count: 4\n", lcOutput);
        }

        [Fact]
        public void ClientDetailsStopAtAPendingPreviousBill()
        {
            // Three settlements for C1: March marked Y with DUSS1, April marked P with DUSS2, and
            // a row whose settlement text 2002205 is not a dd/MM/yyyy date.
            Job.Sql("DELETE FROM client_sett_mst",
                "INSERT INTO client_sett_mst VALUES ('1', 'C1', '10', '01/03/2026', ' 00:00:00', 'Y', 'DUSS1'), ('1', 'C1', '10', '01/04/2026', ' 00:00:00', 'P', 'DUSS2'), ('1', 'C1', '10', '2002205', '', 'P', 'X')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Details", "C1");
            Assert.Equal(1, lnCode);
            // The latest settlement's invoice decides: here April's, still pending.
            Assert.Contains("gcErrormessage: Client Previous Bill Payment is Pending. DUSS Cheque No : DUSS2", lcOutput);

            // Past the invoice, the ledger's latest settlement voucher decides, and its date is told.
            Job.Sql("DELETE FROM client_sett_mst", "DELETE FROM ledger", "INSERT INTO client_sett_mst VALUES ('1', 'C1', '10', '01/04/2026', ' 00:00:00', 'N', 'DUSS2')",
                "INSERT INTO ledger (loginname, acname, sett_no, sett_type, voudt, voucherentryflag, ldauserid) VALUES ('1', 'C1', '1', '10', '05/03/2026', 'P', 'U1')");
            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Details", "C1");
            // The expected text uses DateTime.ToString in the current culture, so it matches only
            // when the job writes 5 March 2026 the same way.
            Assert.Contains("Client Previous Bill Payment is Pending. Bill Date : " + new System.DateTime(2026, 3, 5), lcOutput);
        }
    }
}
