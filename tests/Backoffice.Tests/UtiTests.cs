/*
 * Runs the utinew jobs end to end and checks their results. Each test clears and seeds its tables
 * through Job.Sql and runs one job by name through Job.Run. It then checks the exit code, the
 * tab-separated text the job prints and, where the job writes, the files or table rows it leaves.
 * Waves seeds the wave, package and bulk tables that the three detail-report tests read, so those
 * tests rely on its rows and not on one another.
 */
using System.IO;
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>Sydalia.utinew's reports, bank exports and imports.</summary>
    public class UtiTests
    {
        [Fact]
        public void BankExportWritesTheDailyFilesOfThePayments()
        {
            // The setup row gives firm 1 the prefix ACT9 that starts every export file name. Only
            // the first transfer row appears in the listing asserted below, so rows 2 and 3 are
            // the ones the job must leave out.
            Job.Sql("DELETE FROM LD_SETUP_PARAMETERS", "DELETE FROM globaleftout", "INSERT INTO LD_SETUP_PARAMETERS VALUES ('1', 1, 1, 'ACT9')",
                "INSERT INTO globaleftout VALUES (1, 'R1', 'P', 'ABA', 'AC1', 'CWB', 'N1', 'I', 'F', 'F'), (2, 'R2', 'P', 'ABA', 'AC2', 'CHB', 'N2', 'I', 'F', 'F'), (3, 'R3', 'P', 'ABA', 'AC3', 'CCB', 'N3', 'I', 'T', 'F')");
            // XmlTable takes a comma-separated column list and pipe-separated rows. The misc_1
            // codes CWB, CCB and the unknown X come out as WIRE, CHECK and CASH in the daily file.
            string lcXml = Job.XmlTable("misc_1,wa_accntnbr,payer,tranamt", "CWB|W1|Asha|100.5", "CCB|W2|Ravi|20", "X|W3|Cash Co|3");
            string lcFolder = Job.Folder();
            Directory.CreateDirectory(lcFolder);
            // File names join the prefix with the run date written as yymmdd, so 2026-12-13 gives
            // 261213 and the file ACT9DrC261213.csv.
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.ExportSCSIBank", lcFolder, lcXml, "2026-12-13");
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // Only the unprocessed, unsent transfers other than headers are listed, then the files written.
            Assert.Equal("1\tR1\tP\tABA\tAC1\tCWB\tN1\t", laLines[1]);
            // The written file's path is printed after seven empty columns, one for each column of
            // the transfer listing.
            Assert.Equal("\t\t\t\t\t\t\t" + Path.Combine(lcFolder, "ACT9DrC261213.csv"), laLines[2]);
            Assert.Equal(new[] { "UtilityBilling2100Credits2100Credits-DebitCodeMaster12132026JalviTroTraditionalACH", ",W1,Asha,WIRE,100.5", ",W2,Ravi,CHECK,20", ",W3,Cash Co,CASH,3" },
                File.ReadAllLines(Path.Combine(lcFolder, "ACT9DrC261213.csv")));
            // Unlike the daily file, the CNf file keeps the raw CWB code rather than its WIRE
            // label.
            Assert.Equal(",W1,Asha,CWB,100.5", File.ReadAllLines(Path.Combine(lcFolder, "ACT9CNf261213S.csv"))[1]);
            Assert.Equal("UtilityBilling12132026", File.ReadAllLines(Path.Combine(lcFolder, "ACT9CHB261213.csv"))[0]);

            // Without its setup row, firm 1 cannot be exported and the job exits with code 1.
            Job.Sql("DELETE FROM LD_SETUP_PARAMETERS");
            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.ExportSCSIBank", lcFolder, lcXml, "2026-12-13");
            Assert.Equal(1, lnCode);
            Assert.Contains("No setup parameters found for firm 1", lcOutput);
            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.ExportSCSIBank", lcFolder, lcXml + ".missing", "2026-12-13");
            Assert.Contains("does not exist", lcOutput);
        }
    
        /// <summary>
        /// W2's detail B2 has 3 in one quantity column, and lmqtyratioview gives B2 a ratio of 12.
        /// The report tests read these as 36.
        /// </summary>
        private static void Waves() => Job.Sql("DELETE FROM wm_arwave", "DELETE FROM wm_arwavedtl", "DELETE FROM wm_packageinv", "DELETE FROM lmobulk", "DELETE FROM lmqtyratioview",
            "INSERT INTO wm_arwave VALUES ('1', 'W1', '8'), ('1', 'W2', '4'), ('2', 'W3', '8')",
            "INSERT INTO wm_arwavedtl VALUES ('W1', 'B1', 1, 'P1', 'PK1', 'D', 5, 0, 'READY-TO-BILL', '1', '8'), ('W2', 'B2', 1, 'P2', 'PK0', 'D', 0, 3, 'READY-TO-BILL', '1', '4'), ('W3', 'B3', 1, 'P3', 'PK3', 'D', 9, 0, 'READY-TO-BILL', '1', '8')",
            "INSERT INTO wm_packageinv VALUES ('1', 'P1'), ('1', 'P2'), ('2', 'P3')", "INSERT INTO lmobulk VALUES ('S', 'B2', 1, 'F')", "INSERT INTO lmqtyratioview VALUES ('S', 'B2', 'F', 12)");

        [Fact]
        public void WmsDpDetailsTakeTheFirstPackagesQuantity()
        {
            Waves();
            // Every RAB row repeats the same 36 in all three ship columns.
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.getWmsdpdetails", "");
            Assert.Equal(0, lnCode);
            // The first package by name is PK0 of a wave of type 4: 3 short packages of 12 units each.
            Assert.Equal("Type\tQtyShipC\tQtyShipD\tQtyShipE\nRAB-C\t36\t36\t36\nRAB-D\t36\t36\t36\nRAB-E\t36\t36\t36\ngcErrormessage: No. of records found: 3\n", lcOutput);
        }

        [Fact]
        public void TwoOrThreeInOneDetailsTakeTheFirstPackagesQuantity()
        {
            Waves();
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.get2or3inonedetails", "");
            Assert.Equal(0, lnCode);
            // Only the header and the first row are asserted, with all seven ship columns at 36.
            Assert.StartsWith("Type\tQtyShipC\tQtyShipD\tQtyShipE\tQtyShipI\tQtyShipJ\tQtyShipK\tQtyShipL\nRAB-C\t36\t36\t36\t36\t36\t36\t36\n", lcOutput);
        }

        [Fact]
        public void WmsBankDetailsTakeTheFirstPackagesQuantity()
        {
            Waves();
            // With W2's detail removed, PK1 of W1 becomes the first package, so the quantity is
            // its plain 5 with no ratio applied.
            Job.Sql("DELETE FROM wm_arwavedtl WHERE wavenumber = 'W2'");
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.getWmsbankdetails", "");
            Assert.Equal(0, lnCode);
            Assert.StartsWith("Type\tQtyShipI\tQtyShipJ\tQtyShipK\tQtyShipL\nRAB-I\t5\t5\t5\t5\n", lcOutput);
        }
    
        [Fact]
        public void GlobalPositionReplacesTheFirmsImport()
        {
            // Firm 2's KEEP row must survive the run, while firm 1's OLD row is replaced.
            Job.Sql("DELETE FROM tglobalxml", "INSERT INTO tglobalxml (firmnumber, companyid, globalxmlid, globalxmlvalueid) VALUES ('1', '10', '9', 'OLD'), ('2', '10', '9', 'KEEP')");
            string lcXml = Job.XmlTable("id,key,value,valueid,valuename,reportdate,stciamt1,stciamt2,stciamt3,stciamt4,stciamt5,stciamt6,stciamt7,stciamt8,stciamt9,stciamt10,stciamt11,stcichar1,stcichar2,stcichar3",
                "1|K1|V1|A|Alpha|2026-12-10|-5|-6|7|8|9|10|11|12|13|14|15|x|y|z", "2|K2|V2|B|Beta|2026-12-11|1|2|3|4|5|6|7|8|9|10|11|a|b|c");
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.Globalposaddition", lcXml);
            Assert.Equal(0, lnCode);
            // reportdate comes out as yyyymmdd. Companyid 10 is not an XML column; it matches the
            // seeded rows.
            Assert.Equal("Globalxmlvalueid\tGlobalxmlvaluename\treportdate\tCompanyid\nA\tAlpha\t20261210\t10\nB\tBeta\t20261211\t10\ngcErrormessage: Processed : 2\n", lcOutput);
            // The first two amounts are kept without their sign.
            Assert.Equal("1:K1:5.00:6.00:7.00:z:GBLPOSDTL,1:K2:1.00:2.00:3.00:c:GBLPOSDTL,2::::::", Job.Scalar(
                "SELECT GROUP_CONCAT(firmnumber || ':' || globalxmlkey || ':' || stciamt1 || ':' || stciamt2 || ':' || stciamt3 || ':' || stcichar3 || ':' || utiname ORDER BY firmnumber, globalxmlid) FROM tglobalxml"));

            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.Globalposaddition", lcXml + ".missing");
            Assert.Equal(1, lnCode);
            Assert.Contains("Not Found", lcOutput);
        }

        [Fact]
        public void ExpiryDateIsSetOnThePrintedItemsOfTheFirm()
        {
            // Firm 2's A1 must keep its null end date, which shows the update stays within firm 1.
            Job.Sql("DELETE FROM pmitem", "INSERT INTO pmitem VALUES ('1', 'A1', NULL), ('1', 'A2', NULL), ('1', 'A3', NULL), ('2', 'A1', NULL)");
            // Only rows marked YES in is_print get the date, so A2 stays null.
            var (lnCode, lcOutput) = Job.Run("Sydalia.utinew.UpfrontSaveExpirydate", Job.XmlTable("accmpl,is_print", "A1|YES", "A2|NO", "A3|YES"), "2026-12-31");
            Assert.Equal(0, lnCode);
            // A successful run prints Y.
            Assert.Equal("Y", lcOutput.Trim());
            Assert.Equal("1:A1:2026-12-31,1:A3:2026-12-31", Job.Scalar("SELECT GROUP_CONCAT(firm || ':' || accmpl || ':' || TO_CHAR(endda, 'YYYY-MM-DD') ORDER BY firm, accmpl) FROM pmitem WHERE endda IS NOT NULL"));

            (lnCode, lcOutput) = Job.Run("Sydalia.utinew.UpfrontSaveExpirydate", Job.XmlTable("accmpl,is_print"), "2026-12-31");
            Assert.Equal(1, lnCode);
            Assert.Contains("No data found in the XML.", lcOutput);
        }
    }
}
