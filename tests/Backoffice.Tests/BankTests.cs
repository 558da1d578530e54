using Xunit;

namespace Backoffice.Tests
{
    /// <summary>dalvezo.AtombankImporter's bank payment files and cheque bounces.</summary>
    public class BankTests
    {
        [Fact]
        public void AtomPayoutRowsTakeThePayeeOrTheCompanyAccount()
        {
            Job.Sql("DELETE FROM init.bank_payee",
                "INSERT INTO init.bank_payee (firm_number, bank, bank_cust_id, bene_account_no, bank_routing_code, bank_email_id, bank_mobile_no) VALUES ('1', 'ATOM', 'CUST1', '111', 'RT1', 'a@x.in', '9000'), ('1', 'ATOM', 'COMPANY', '999', 'RTC', 'co@x.in', '8000')");
            string lcXml = Job.XmlTable("APAYCOMPID,SERIAL_NUMBER,BANK_CUST_ID,BANK_CUST_NAME,CHEQUE_NO,AMOUNT,TRANS_DATE,ROUTING_CODE,BANK_ACCOUNT_NO,SETTLEMENT_TYPE1,LOCATION_OF_PAYMENT,FIRM_NUMBER,BENE_ACCOUNT_NO,BATCH_TYPECODE,BANK_TYPECODE,ACC_TYPE,BANK_GROUPCODE,BANK_COUNTRY,FILLER1",
                "P1|1|cust1|Asha|CH1|1500.50|2026-12-01|R1|AC1|N|Mumbai|1|111|B|T|SB|G|IN|", "P1|2|other|Ravi|CH2|200|2026-12-01|R2|AC2|N|Pune|1|222|B|T|SB|G|IN|x");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Atombankadd", lcXml, Job.Folder(), "1", "COMPANY");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            Assert.Equal("P1\t1\tCUST1\tRT1\tAsha\tCH1\t1500.5\t2026-12-01\tR1\tAC1\tN\tATOM\tMumbai\t1\t9000\t111\tB\tT\tSB\tG\tIN\ta@x.in\t", laLines[1]);
            Assert.Equal("P1\t2\tCOMPANY\tRTC\tRavi\tCH2\t200\t2026-12-01\tR2\tAC2\tN\tATOM\tPune\t1\t8000\t222\tB\tT\tSB\tG\tIN\tco@x.in\tx", laLines[2]);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Atombankadd", lcXml, Job.Folder(), "1", "NOBODY");
            Assert.Equal(1, lnCode);
            Assert.Contains("Correct settlement data doesnot exists..", lcOutput);
            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Atombankadd", lcXml + ".missing", Job.Folder(), "1", "COMPANY");
            Assert.Equal(1, lnCode);
            Assert.Contains("Atombank Xml file path doesn't exits", lcOutput);
        }

        [Fact]
        public void ChequeBouncesDecodeStoredTextsAndKeepToTheDates()
        {
            Job.Sql("DELETE FROM vudchbounce",
                "INSERT INTO vudchbounce (scode, vtype, vbdocno, vbdate, vcnumber, edate, chqno, chqamt, entryloc, pstatus, cchqinvalid, cchqinvalid2, cothers, client) VALUES " +
                "('1', '1', '2', DATE '2026-03-02', 'V2', '02/03/2026', 'C2', 500, 'HO', 'fCAX', 'fSC', 'x', 'fA', 'CL1'), " +
                "('1', '27', '1', DATE '2026-03-01', 'V1', '01/03/2026', 'C1', 100, 'HO', 'Bounced ', 'Funds short', ' ', '', 'CL1'), " +
                "('1', '27', '4', DATE '2025-03-01', 'V4', '01/03/2025', 'C4', 100, 'HO', 'Old', '', '', '', 'CL1'), " +
                "('2', '27', '3', DATE '2026-03-01', 'V3', '01/03/2026', 'C3', 100, 'HO', 'Other firm', '', '', '', 'CL1')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL1", "", "0", "1", "", "", "-1", "", "", "0");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // The first character of a vtype 1 text is its key; the rest is decoded and proper-cased.
            Assert.StartsWith("2\t02/03/2026\tV2\t02/03/2026\t\t\t\tC2\t\t500.00\t\tHO\t\t1\tRta\tYr\t\tT\t", laLines[1]);
            Assert.StartsWith("4\t", laLines[2]);
            Assert.StartsWith("1\t01/03/2026\tV1\t01/03/2026\t\t\t\tC1\t\t100.00\t\tHO\t\t27\tBounced\tFunds short\t\t\t", laLines[3]);
            Assert.Contains("gcErrormessage: Fetched Successfully!!Count-3", lcOutput);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL1", "", "0", "0", "", "", "-1", "", "", "0");
            Assert.Equal(2, lcOutput.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length - 1);
            Assert.Contains("\tV1\t", lcOutput);

            (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Chqbouncerequest", "2026-01-01", "2026-12-31", "1", "", "CL9", "", "0", "1", "", "", "-1", "", "", "0");
            Assert.Equal(1, lnCode);
            Assert.Contains("No Matching Record found!!", lcOutput);
        }
    
        [Fact]
        public void PaymentImportLoadsTheUploadedFileThroughTheProcedure()
        {
            string lcXml = Job.XmlTable("SRLNO,BANKDATABASENAME,BANKPRODUCTCODE,SUMMARYCODE,BANKACCOUNTNUMBER,SETUPYEAR,SETUPMONTH,RECEIPTNO,CHEQUEDATE,CHEQUEAMOUNT,BANK_CODE,EMAIL_ID,ADDRESS1,ADDRESS2,ADDRESS3,CLIENT_NAME,FULLDOLUTION,FULLDOLUTION_FORMATTED,REMARKS_UDFFIELD,ACADAMICYEAR,RECEIPTDT,BANKACCOUNTDESC,IMPORTCOLLEGE,SEMESTER",
                "1|DB1|PC1|S1|AC1|2026|3|R1|01/03/2026|1500.5|B1|a@x.in|A1|A2|A3|Asha|CHEQUE|Cheque|rem|2026-27|02/03/2026|Main|College|1",
                "2|DB1|PC1|S1|AC1|2026|3|R2|05/03/2026|200|B1|b@x.in||||Ravi|NEFT|Neft||2026-27|06/03/2026|Main|College|2");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.PaymentImportMirolio", lcXml, Job.Folder(), "main.xml");
            Assert.Equal(0, lnCode);
            Assert.StartsWith("True\ntblError:\nID\tCALLDATE\t", lcOutput);
            Assert.Contains("\tDB1\tPC1\tAsha\t3\t2026\t1\t2026-27\tCollege\tB1\t1500.50\t\t1500.50\tS1\t\t01/03/2026\t\t02/03/2026\tR1\t", lcOutput);
            Assert.Contains("\tRavi\t3\t2026\t2\t2026-27\tCollege\tB1\t200.00\t", lcOutput);
            Assert.Contains("gcErrormessage: No. of Successfully imported records : 2", lcOutput);
            Assert.Equal("2", Job.Scalar("SELECT COUNT(*) FROM payments_stg2 WHERE main_filename = 'main.xml'"));

            System.Environment.SetEnvironmentVariable("BACKOFFICE_gcServerfilefolder", "/proc/no-such-area");
            try
            {
                (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.PaymentImportMirolio", lcXml, Job.Folder(), "main.xml");
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("BACKOFFICE_gcServerfilefolder", null);
            }
            Assert.Equal(1, lnCode);
            Assert.Contains("Error connecting Ftp Server. Tranaction rolling back.", lcOutput);
        }
    }
}
