/*
 * Runs file-producing jobs and checks what lands on disk or in ld_misc: a narration template
 * filled from arguments, a portfolio table written as a semicolon file, attachment rows matched to
 * PDFs under a date-named folder, and a flag set on firm rows. Where a job reads a table, it gets
 * a path from Job.XmlTable, and where it writes, it gets a folder from Job.Folder. The refusals
 * here show as exit code 1 with a message.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>Jobs that turn files and templates into the back office's files and rows.</summary>
    public class FileJobTests
    {
        [Fact]
        public void NarrationFillsEachPlaceholder()
        {
            // The fifth and sixth arguments fill UNIQUECODE and BANKCODE, the reverse of their
            // order in the template, and an unknown placeholder such as <OTHER> is left as
            // written.
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.getNarrationstring", "Chq <CHEQUENO> <CLIENTCODE>/<BANKNAME>/<BANKACOUNT>/<BANKCODE>/<UNIQUECODE> <OTHER>", "123", "C1", "HDFC", "999", "T7", "B01");
            Assert.Equal(0, lnCode);
            Assert.Equal("Chq 123 C1/HDFC/999/B01/T7 <OTHER>", lcOutput.Trim());
        }

        [Fact]
        public void PortfolioExportWritesEachRowAsSemicolonLine()
        {
            string lcXml = Job.XmlTable("fundname,description,type,amounttype,chargebasis,kickbacksplitmethod,value,vatpercentage,includevat,exclusionsallowed",
                "Alpha Fund|Mgmt fee|F|P|NAV|PRO|1.5|18|Y|N", " Beta Fund |Entry|E|A|UNITS|NONE|200|18|N|Y");
            string lcFolder = Job.Folder();
            var (lnCode, lcOutput) = Job.Run("quavalor.dalderia.ftfrontendPortfolioexport", lcXml, lcFolder);
            Assert.Equal(0, lnCode);
            // The file's name is today's date as yyyy-MM-dd followed by _Data.Txt, for example
            // 2026-12-13_Data.Txt.
            string lcFile = Path.Combine(lcFolder, DateTime.Now.ToString("yyyy-MM-dd") + "_Data.Txt");
            Assert.Contains("tcOutputfile=" + lcFile, lcOutput);
            // Columns are joined by semicolons in header order, and the spaces around Beta Fund
            // are trimmed.
            Assert.Equal(new[] { "Alpha Fund;Mgmt fee;F;P;NAV;PRO;1.5;18;Y;N", "Beta Fund;Entry;E;A;UNITS;NONE;200;18;N;Y" }, File.ReadAllLines(lcFile));

            (lnCode, lcOutput) = Job.Run("quavalor.dalderia.ftfrontendPortfolioexport", lcXml + ".missing", lcFolder);
            Assert.Equal(1, lnCode);
            Assert.Contains("Does not exist", lcOutput);

            // A file lacking a column fails the export, and the output file is closed again.
            (lnCode, lcOutput) = Job.Run("quavalor.dalderia.ftfrontendPortfolioexport", Job.XmlTable("fundname", "Gamma Fund"), lcFolder);
            Assert.Equal(1, lnCode);
            // On Linux each entry of /proc/self/fd links to a file this process holds open, so the
            // output path being absent shows its handle was released after the failure.
            Assert.DoesNotContain(lcFile, Directory.GetFiles("/proc/self/fd").Select(lcFd => new FileInfo(lcFd).LinkTarget));
        }

        [Fact]
        public void InterestAttachmentsMarkWhichPdfExists()
        {
            string lcXml = Job.XmlTable("attachmentlineno,loginid,subctgr,INSTCAT,CONTRACTCATG,BRANCHCODE,SUBBROKER", "A1|C1|01|EQ|1|B1|S1", "A2|C2|02|FO|2|B2|");
            string lcFolder = Job.Folder();
            // The PDF is looked for under the folder by the date's day, month and year, 13/12/2026
            // for 2026-12-13, named after the attachment line number.
            Directory.CreateDirectory(Path.Combine(lcFolder, "13", "12", "2026"));
            File.WriteAllText(Path.Combine(lcFolder, "13", "12", "2026", "A1.pdf"), "pdf");
            string[] laArguments = { "Galvetro.Kotakaddon.Interestdigitalclifilter", "2026-12-13", "0", "1", "", "", "", lcFolder, "0", "0", "", "", "0", "0", "0", "0", "0", "0", "", "0", lcXml };
            var (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(0, lnCode);
            var laLines = lcOutput.Split('\n');
            // Status 1 where the attachment's PDF is there, 2 where it is missing.
            Assert.Contains("1\t2026\tA1\t2026-12-13\t\t\t\t\t\t" + lcFolder + "/13/12/2026/A1.pdf\t\t\t\t\t\t0\t\t0\t1\tC1\t\t\t\tEMAIL\tC1\t\t\t01\tEQ\t1\tB1\tS1", laLines[1]);
            Assert.Contains("\tA2\t", laLines[2]);
            Assert.Contains("\t0\t2\tC2\t", laLines[2]);

            // A table with its header but no rows produces nothing, and the job exits with 1.
            laArguments[^1] = Job.XmlTable("attachmentlineno,loginid,subctgr,INSTCAT,CONTRACTCATG,BRANCHCODE,SUBBROKER");
            (lnCode, lcOutput) = Job.Run(laArguments);
            Assert.Equal(1, lnCode);
            Assert.Contains("No  Files  Generated.", lcOutput);
        }

        [Fact]
        public void SegmentZeroIsSetOnlyWhereTheFirmHasNone()
        {
            Job.Sql("DELETE FROM ld_misc", "INSERT INTO ld_misc VALUES ('1', NULL), ('1', 'F'), ('2', NULL)");
            var (lnCode, lcOutput) = Job.Run("Galvetro.Kotakaddon.Makesegmentzero");
            Assert.Equal(0, lnCode);
            Assert.Equal("True", lcOutput.Trim());
            // Only firm 1's row without a value becomes T. Its F row keeps F, and firm 2's empty
            // row stays empty.
            Assert.Equal("1:F,1:T,2:", Job.Scalar("SELECT GROUP_CONCAT(firm_number || ':' || NVL(usecatssegmentzero, '') ORDER BY 1) FROM ld_misc"));
        }
    }
}
