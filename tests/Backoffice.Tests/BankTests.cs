using System.IO;
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>dalvezo.AtombankImporter's bank payment files and cheque bounces.</summary>
    public class BankTests
    {
        [Fact]
        public void AtomPayoutRowsTakeThePayeeOrTheCompanyAccount()
        {
            // Two payees are seeded: CUST1 and the company row COMPANY, which is the fallback
            // account.
            Job.Sql("DELETE FROM init.bank_payee",
                "INSERT INTO init.bank_payee (firm_number, bank, bank_cust_id, bene_account_no, bank_routing_code, bank_email_id, bank_mobile_no) VALUES ('1', 'ATOM', 'CUST1', '111', 'RT1', 'a@x.in', '9000'), ('1', 'ATOM', 'COMPANY', '999', 'RTC', 'co@x.in', '8000')");
            // The first row's customer id is lower-case "cust1" yet still matches the seeded CUST1
            // row. The second row's "other" matches no payee, so it falls back to the company row.
            string lcXml = Job.XmlTable("APAYCOMPID,SERIAL_NUMBER,BANK_CUST_ID,BANK_CUST_NAME,CHEQUE_NO,AMOUNT,TRANS_DATE,ROUTING_CODE,BANK_ACCOUNT_NO,SETTLEMENT_TYPE1,LOCATION_OF_PAYMENT,FIRM_NUMBER,BENE_ACCOUNT_NO,BATCH_TYPECODE,BANK_TYPECODE,ACC_TYPE,BANK_GROUPCODE,BANK_COUNTRY,FILLER1",
                "P1|1|cust1|Asha|CH1|1500.50|2026-12-01|R1|AC1|N|Mumbai|1|111|B|T|SB|G|IN|", "P1|2|other|Ravi|CH2|200|2026-12-01|R2|AC2|N|Pune|1|222|B|T|SB|G|IN|x");
            // The last argument names the company payee used for unmatched rows.
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Atombankadd", lcXml, Job.Folder(), "1", "COMPANY");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // The amount 1500.50 prints as 1500.5. The routing code RT1, mobile 9000 and email
            // come from the payee row. The empty FILLER1 leaves a trailing tab.
            Assert.Equal("P1\t1\tCUST1\tRT1\tAsha\tCH1\t1500.5\t2026-12-01\tR1\tAC1\tN\tATOM\tMumbai\t1\t9000\t111\tB\tT\tSB\tG\tIN\ta@x.in\t", laLines[1]);
            // An unmatched row takes COMPANY as its id, with RTC, 8000 and the company email, and
            // keeps its own bene account 222 and filler "x".
            Assert.Equal("P1\t2\tCOMPANY\tRTC\tRavi\tCH2\t200\t2026-12-01\tR2\tAC2\tN\tATOM\tPune\t1\t8000\t222\tB\tT\tSB\tG\tIN\tco@x.in\tx", laLines[2]);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Atombankadd", lcXml, Job.Folder(), "1", "NOBODY");
            // With no payee row for NOBODY, the run fails with code 1 instead of writing rows.
            Assert.Equal(1, lnCode);
            Assert.Contains("Correct settlement data doesnot exists..", lcOutput);
            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Atombankadd", lcXml + ".missing", Job.Folder(), "1", "COMPANY");
            Assert.Equal(1, lnCode);
            Assert.Contains("Atombank Xml file path doesn't exits", lcOutput);
        }

        [Fact]
        public void ChequeBouncesDecodeStoredTextsAndKeepToTheDates()
        {
            // Four bounces are seeded: one of vtype 1 with encoded texts, two firm-1 rows of vtype
            // 27 in different years, and one row of firm 2 that never appears.
            Job.Sql("DELETE FROM vudchbounce",
                "INSERT INTO vudchbounce (scode, vtype, vbdocno, vbdate, vcnumber, edate, chqno, chqamt, entryloc, pstatus, cchqinvalid, cchqinvalid2, cothers, client) VALUES " +
                "('1', '1', '2', DATE '2026-03-02', 'V2', '02/03/2026', 'C2', 500, 'HO', 'fCAX', 'fSC', 'x', '', 'CL1'), " +
                "('1', '27', '1', DATE '2026-03-01', 'V1', '01/03/2026', 'C1', 100, 'HO', 'Bounced ', 'Funds short', ' ', '', 'CL1'), " +
                "('1', '27', '4', DATE '2025-03-01', 'V4', '01/03/2025', 'C4', 100, 'HO', 'Old', '', '', '', 'CL1'), " +
                "('2', '27', '3', DATE '2026-03-01', 'V3', '01/03/2026', 'C3', 100, 'HO', 'Other firm', '', '', '', 'CL1')");
            // The eighth argument is 1 here; rerunning with 0 gives a different count.
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL1", "", "0", "1", "", "", "-1", "", "", "0");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // The first character of a vtype 1 text is its key; the rest is decoded and proper-cased, an empty text stays empty.
            Assert.StartsWith("2\t02/03/2026\tV2\t02/03/2026\t\t\t\tC2\t\t500.00\t\tHO\t\t1\tRta\tYr\t\t\t", laLines[1]);
            // The row with vbdocno 4 is returned even though its dates fall in the year before the
            // requested range.
            Assert.StartsWith("4\t", laLines[2]);
            // Padding is trimmed, so "Bounced " prints as "Bounced" and a single-space text prints
            // empty.
            Assert.StartsWith("1\t01/03/2026\tV1\t01/03/2026\t\t\t\tC1\t\t100.00\t\tHO\t\t27\tBounced\tFunds short\t\t\t", laLines[3]);
            Assert.Contains("gcErrormessage: Fetched Successfully!!Count-3", lcOutput);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL1", "", "0", "0", "", "", "-1", "", "", "0");
            // With that flag at 0, only two data rows remain after dropping the header, and V1 is
            // one of them.
            Assert.Equal(2, lcOutput.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length - 1);
            Assert.Contains("\tV1\t", lcOutput);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL9", "", "0", "1", "", "", "-1", "", "", "0");
            Assert.Equal(1, lnCode);
            Assert.Contains("No Matching Record found!!", lcOutput);

            // A branch login sees its own branch's entries, a sub-HO login those of its branches.
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "1BR"), ("gcBranchcode", "B9") }, "dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL1", "", "0", "1", "", "", "-1", "", "", "0");
            Assert.Contains("No Matching Record found!!", lcOutput);
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "1BR"), ("gnSubho", "1"), ("gaSubbranchho", "B9,HO") }, "dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL1", "", "0", "1", "", "", "-1", "", "", "0");
            Assert.Contains("gcErrormessage: Fetched Successfully!!Count-3", lcOutput);
        }
    
        [Fact]
        public void PaymentImportLoadsTheUploadedFileThroughTheProcedure()
        {
            // Amounts 1500.5 and 200 are expected as 1500.50 and 200.00 in the output. The second
            // row leaves address and remarks fields empty.
            string lcXml = Job.XmlTable("SRLNO,BANKDATABASENAME,BANKPRODUCTCODE,SUMMARYCODE,BANKACCOUNTNUMBER,SETUPYEAR,SETUPMONTH,RECEIPTNO,CHEQUEDATE,CHEQUEAMOUNT,BANK_CODE,EMAIL_ID,ADDRESS1,ADDRESS2,ADDRESS3,CLIENT_NAME,FULLDOLUTION,FULLDOLUTION_FORMATTED,REMARKS_UDFFIELD,ACADAMICYEAR,RECEIPTDT,BANKACCOUNTDESC,IMPORTCOLLEGE,SEMESTER",
                "1|DB1|PC1|S1|AC1|2026|3|R1|01/03/2026|1500.5|B1|a@x.in|A1|A2|A3|Asha|CHEQUE|Cheque|rem|2026-27|02/03/2026|Main|College|1",
                "2|DB1|PC1|S1|AC1|2026|3|R2|05/03/2026|200|B1|b@x.in||||Ravi|NEFT|Neft||2026-27|06/03/2026|Main|College|2");
            // The output folder must exist before the run, because a single .txt file is expected
            // to land in it.
            string lcFolder = Directory.CreateDirectory(Job.Folder()).FullName;
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.PaymentImportMirolio", lcXml, lcFolder, "main.xml");
            Assert.Equal(0, lnCode);
            Assert.Single(Directory.GetFiles(lcFolder, "*.txt"));
            // Output starts with "True" and then a tblError table, whose header begins with ID and
            // CALLDATE.
            Assert.StartsWith("True\ntblError:\nID\tCALLDATE\t", lcOutput);
            Assert.Contains("\tDB1\tPC1\tAsha\t3\t2026\t1\t2026-27\tCollege\tB1\t1500.50\t\t1500.50\tS1\t\t01/03/2026\t\t02/03/2026\tR1\t", lcOutput);
            Assert.Contains("\tRavi\t3\t2026\t2\t2026-27\tCollege\tB1\t200.00\t", lcOutput);
            Assert.Contains("gcErrormessage: No. of Successfully imported records : 2", lcOutput);
            // Both rows are staged under the main file name passed as the last argument.
            Assert.Equal("2", Job.Scalar("SELECT COUNT(*) FROM payments_stg2 WHERE main_filename = 'main.xml'"));

            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcServerfilefolder", "/proc/no-such-area") }, "dalvezo.AtombankImporter.PaymentImportMirolio", lcXml, lcFolder, "main.xml");
            Assert.Equal(1, lnCode);
            Assert.Contains("Error connecting Ftp Server. Tranaction rolling back.", lcOutput);
        }
    
        [Fact]
        public void YesBankPaymentsAreBookedOnceAsImportedVouchers()
        {
            // The exchange table gives REF1 a single NSE row. REF2 has NSE with flag 0 and BSE
            // with flag 1, and REF3 only BSE. Only REF1 and REF2 have rawyesbank rows.
            Job.Sql("DELETE FROM setupfirmribbon", "DELETE FROM setuplastno", "DELETE FROM setupexchange", "DELETE FROM control", "DELETE FROM rawyesbank", "DELETE FROM expressexportmaster", "DELETE FROM LD_PERIOD_LOCKS",
                "INSERT INTO setupfirmribbon VALUES ('Import', 'USERIMP')", "INSERT INTO setuplastno VALUES ('USI', 'USI', 41)",
                "INSERT INTO setupexchange VALUES ('1', 'REF1', 'NSE', 1), ('1', 'REF2', 'NSE', 0), ('1', 'REF2', 'BSE', 1), ('1', 'REF3', 'BSE', 1)", "INSERT INTO control VALUES (DATE '2026-12-10')",
                "INSERT INTO rawyesbank VALUES ('1', '2026', 'YB', 'USI', 101, 'CB', 'REF1', DATE '2026-12-09', DATE '2026-12-10', 1000, 'C1', 'n1', 'n2', 'n3', 'n4', 'BANK1', 'BPV', 'NSE', 'REF1'), " +
                "('1', '2026', 'YB', 'USI', 101, 'CB', 'REF2', DATE '2026-12-09', DATE '2026-12-10', 250, 'C2', 'm1', 'm2', 'm3', 'm4', 'BANK1', 'BPV', 'NSE', 'REF2')");
            // The third row has no voucher number and is not booked, which is why the import log
            // shows 4 total and 3 imported.
            string lcXml = Job.XmlTable("VOUCHERNUMBER,YBLREFNO,AMOUNT,TransactionDate,BeneficiaryAccountName,BeneficiaryAccount",
                "REF1|YBL1|1000|09/12/2026|Asha|111", "REF2|YBL2|250|09/12/2026|Ravi|222", "|YBL3|5|09/12/2026|None|333", "REF3|YBL4|75|09/12/2026|Mira|444");
            // Index 11 is the output folder, created on the next line because a BANK1_*.txt file
            // is written there.
            string[] laArguments = { "dalvezo.AtombankImporter.Yesbankadd", lcXml, "2026-12-11", "YB", "USI", "L1", "L2", "L3", "L4", "BANK1", "NSE", Job.Folder(), "2026-12-09", "0", "1" };
            Directory.CreateDirectory(laArguments[11]);
            var (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(0, lnCode);
            // The output shows the control-table date, while expressexportmaster stores the third
            // argument as the voucher date.
            Assert.Contains("\t\tUSIYB   0000100\t10-Dec-2026\tBANK1\tNSE\tYBL1\tN\t.\t1000\tBPV\t", lcOutput);
            // Each voucher takes the next number; a reference without a row for the exchange takes its own exchange.
            Assert.Contains("\t\tUSIYB   0000101\t10-Dec-2026\tBANK1\tNSE\tYBL2\tN\t.\t250\tBPV\t", lcOutput);
            // REF3 is booked with BSE but, having no rawyesbank row, never reaches
            // expressexportmaster.
            Assert.Contains("\t\tUSIYB   0000102\t10-Dec-2026\tBANK1\tBSE\tYBL4\tN\t.\t75\tBPV\t", lcOutput);
            // Only REF1 and REF2 are stored. Each takes its party code C1 or C2 from rawyesbank,
            // and amounts keep two decimals.
            Assert.Equal("REF1:1000.00:C1:2026-12-11 00:00:00,REF2:250.00:C2:2026-12-11 00:00:00",
                Job.Scalar("SELECT GROUP_CONCAT(vouchernumber || ':' || amount || ':' || partycode || ':' || voucherdate ORDER BY 1) FROM expressexportmaster"));
            Assert.Equal("4:3", Job.Scalar("SELECT total_records || ':' || imported_records FROM LD_IMPORT_FILES WHERE file_type = 'YESBNK'"));
            Assert.Single(Directory.GetFiles(laArguments[11], "BANK1_*.txt"));

            Job.Run(laArguments);
            // A second run with the same file leaves the count at 2, so payments already booked
            // are not booked again.
            Assert.Equal("2", Job.Scalar("SELECT COUNT(*) FROM expressexportmaster"));

            // Locking the whole month for '13' blocks the third run. The message names the voucher
            // date argument, not the control date.
            Job.Sql("INSERT INTO LD_PERIOD_LOCKS VALUES ('1', '13', 'ALL', DATE '2026-12-01', DATE '2026-12-31')");
            (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(1, lnCode);
            Assert.Contains("gcErrormessage: ERROR: the period of 11-Dec-2026 is locked for 13.", lcOutput);
        }

        [Fact]
        public void AtomExportAddsAVoucherForEachPaymentOfTheFile()
        {
            // cashbanktran holds an existing PV voucher V1, linked to firm F1 through
            // firm_bankimport. seracct maps series S1 to account 11000001, and shardat seeds the
            // AT/PV counter at 41.
            Job.Sql("DELETE FROM cashbanktran", "DELETE FROM cashbank", "DELETE FROM seracct", "DELETE FROM firm_bankimport", "DELETE FROM shardat", "DELETE FROM seriessetup", "DELETE FROM seriessetup_hdr", "DELETE FROM LD_PERIOD_LOCKS",
                "INSERT INTO cashbanktran VALUES ('1', '2026', 'PV', 'S1', 'V1', DATE '2026-12-11', 'BK', 'SB', 'CH9', DATE '2026-12-11', 'narr', '0', 75)",
                "INSERT INTO cashbank VALUES ('cb', 'f.xml', 'SB', 'U1', 'N')", "INSERT INTO seracct VALUES ('PV', 'S1', '2026', '11000001', 'P1')",
                "INSERT INTO firm_bankimport VALUES ('F1', DATE '2026-12-11', 'V1', 0, 'PV', '2026')", "INSERT INTO shardat VALUES ('1', 'TP', '2026', 'AT', 'PV', 41)",
                "INSERT INTO seriessetup VALUES ('1', 'CL1', 'NSE', 1), ('1', 'CL2', 'NSE', 0)", "INSERT INTO seriessetup_hdr VALUES ('1', 'CL2', 'BSE')");
            string lcXml = Job.XmlTable("XML_VOUCHERNO,XML_CHEQUENODT,XML_AMOUNT,XML_SERIAL,XML_ENTITY_TYPE,XML_REF_ENTITY_CODE,XML_CHEQUEDATE",
                "cl1|C100|500|1|IND|R1|2026-12-11", "cl2|C101|125.5|2|HUF|R2|2026-12-11");
            // The voucher type at index 4 must be PV; the test later swaps it to RV to check the
            // rejection.
            string[] laArguments = { "dalvezo.AtombankImporter.AtomExportbankadd", lcXml, "11-12-2026", "AT", "PV", "L1", "L2", "L3", "L4", "BANK1", "NSE", Job.Folder(), "2026-12-11", "3" };
            Directory.CreateDirectory(laArguments[11]);
            // gcFirmcode F1 matches the firm_bankimport row, so the existing V1 voucher is listed
            // first.
            var laSettings = new[] { ("gcFirmcode", "F1") };
            var (lnCode, lcOutput) = Job.RunWith(laSettings, laArguments);
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // The line after the header echoes the stored cashbanktran voucher V1.
            Assert.StartsWith("V1\t2026-12-11\tBK\tSB\tCH9\t2026-12-11\tnarr\t", laLines[1]);
            // A series of type 0 takes its exchange from the series header.
            Assert.StartsWith("PVAT   0000042\t2026-12-11\tBANK1\tNSE\tC100\t2026-12-11\tL1\tL2\tL3\tL4\t0\t11000001\t500\t", laLines[2]);
            // The two new vouchers take 42 and 43, following the 41 seeded in shardat, and the
            // lower-case "cl2" is written as CL2.
            Assert.StartsWith("PVAT   0000043\t2026-12-11\tBANK1\tBSE\tC101\t", laLines[3]);
            Assert.Contains("\tCL2\t", laLines[3]);
            // This export writes a RELBANK_*.csv file in the folder at index 11.
            Assert.Single(Directory.GetFiles(laArguments[11], "RELBANK_*.csv"));

            laArguments[4] = "RV";
            (lnCode, lcOutput) = Job.RunWith(laSettings, laArguments);
            Assert.Contains("Please select only PV records", lcOutput);
            laArguments[4] = "PV";
            // The lock is scoped to module CASH BANK and account 11000001 for the voucher date
            // alone, and that is enough to stop the run with code 1.
            Job.Sql("INSERT INTO LD_PERIOD_LOCKS VALUES ('1', 'CASH BANK', '11000001', DATE '2026-12-11', DATE '2026-12-11')");
            (lnCode, lcOutput) = Job.RunWith(laSettings, laArguments);
            Assert.Equal(1, lnCode);
            Assert.Contains("locked for CASH BANK", lcOutput);
        }

        [Fact]
        public void DormantMarkingSwitchesTheFilesClientsAndLogsIt()
        {
            // Three CLM1 clients and one client under table OTHER start in state C. Only CLM1 rows
            // listed in the file should change.
            Job.Sql("DELETE FROM ledger.boparam2", "DELETE FROM ledger.boparamlog2",
                "INSERT INTO ledger.boparam2 (tableid, acno, pr_yn) VALUES ('CLM1', '1001', 'C'), ('CLM1', '1002', 'C'), ('CLM1', '1003', 'C'), ('OTHER', '1001', 'C')");
            string lcXml = Job.XmlTable("client_code", "1001", "1002");
            // "true" marks the clients dormant, and the third argument becomes the start of the
            // log narration.
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Clientmarkdormantsave", lcXml, "true", "No trades");
            Assert.Equal(0, lnCode);
            Assert.Equal("Error-Success\ngcErrormessage: Error-Success2\n", lcOutput);
            // 1001 and 1002 become N with num2 set to 1. Client 1003 is not in the file, and the
            // OTHER row has a different table id, so both stay unchanged.
            Assert.Equal("CLM1:1001:N:1,CLM1:1002:N:1,CLM1:1003:C:,OTHER:1001:C:", Job.Scalar("SELECT GROUP_CONCAT(tableid || ':' || acno || ':' || pr_yn || ':' || num2 ORDER BY tableid, acno) FROM ledger.boparam2"));
            // Two clients produce six CDMRM rows plus two CLOSE and two CLSCA rows, so each client
            // writes three CDMRM entries.
            Assert.Equal("CDMRM:6,CLOSE:2,CLSCA:2", Job.Scalar("SELECT GROUP_CONCAT(xntype || ':' || n ORDER BY xntype) FROM (SELECT xntype, COUNT(*) n FROM ledger.boparamlog2 GROUP BY xntype) t"));
            Assert.StartsWith("No trades (", Job.Scalar("SELECT MAX(narration) FROM ledger.boparamlog2 WHERE xntype = 'CDMRM'"));

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Clientmarkdormantsave", Job.XmlTable("client_code", "1002"), "false", "Active again");
            Assert.Equal(0, lnCode);
            Assert.Equal("C", Job.Scalar("SELECT pr_yn FROM ledger.boparam2 WHERE tableid = 'CLM1' AND acno = '1002'"));
            Assert.Equal("1", Job.Scalar("SELECT COUNT(*) FROM ledger.boparamlog2 WHERE xntype = 'CLMCA'"));

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Clientmarkdormantsave", lcXml + ".missing", "true", "x");
            Assert.Equal(1, lnCode);
            Assert.Contains("File Not found", lcOutput);
        }
    }
}
