/*
 * Each test builds a session from fixed settings with its own overrides, opens that session's
 * connection, and checks one library rule against the shared MariaDB database. The rules covered
 * are the login filter and code-list builders, the period lock check, the copy into the server
 * file area, and the error log that a failed job writes. Tests that need particular rows empty the
 * table first, so they don't depend on what other tests left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>The rules the common library holds for the jobs.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// The defaults give firm 1, user D1 and branch HO. An override with a known name replaces
        /// that default, and any other name is added. The connection is opened here, so every test
        /// gets a session that is ready to query.
        /// </summary>
        private static Ldcommon.ldclasslibrary Session(params (string Name, string Value)[] taSettings)
        {
            var loSettings = new Dictionary<string, string> { ["ConnectionString"] = Job.Connection, ["gcFirmnumber"] = "1", ["gcUserid"] = "D1", ["gcBranchid"] = "HO", ["gcBranchcode"] = "HO" };
            foreach (var (lcName, lcValue) in taSettings) loSettings[lcName] = lcValue;
            var loSession = Program.CreateSession(loSettings);
            loSession.gcConn.Open();
            return loSession;
        }

        [Fact]
        public void LoginFilterLimitsToTheLoginsBranchesAndFilters()
        {
            Assert.Equal(" AND 'ALL' = 'ALL' ", Session().Loginoperatorfilter("Y", "", 2, true));
            // The list "S1, O'K" yields two trimmed codes, with the quote doubled for SQL.
            // gnDealerfilter 1 adds a dealer condition equal to the user id D1.
            Assert.Equal(" AND D.BRANCH_CODE IN ('S1','O''K') AND D.DEALER_CODE = 'D1' ",
                Session(("gaSubbranchcode", "S1, O'K"), ("gnDealerfilter", "1")).Loginoperatorfilter("Y", "", 2, true));
            Assert.Equal(" AND BRANCH_CODE = 'B1' ", Session(("gcBranchid", "B"), ("gcBranchcode", "B1")).Loginoperatorfilter("Y", "", 2, false));
            Assert.Equal(" AND cm.loginname = '1' ", Session().Loginoperatorfilter("cm.loginname", "cm.partycode", 1, true));
            Assert.Equal(" AND cm.loginname = '1' AND cm.partycode IN (SELECT AD1_CLIENT_CODE FROM LD_CLIENT_MASTER WHERE FIRMNUMBER = '1' AND AD1_BRANCH_CODE IN ('H1') AND FAMILY_CODE = 'D1') ",
                Session(("gnSubho", "1"), ("gaSubbranchho", "H1"), ("gaSubbranchcode", "S1"), ("gnFamilyfilter", "1")).Loginoperatorfilter("cm.loginname", "cm.partycode", 1, true));
            // The input " C1 ,C2," gives two trimmed codes and no empty third one. An input that
            // is only blank gives an empty string rather than an empty IN list.
            Assert.Equal(" AND V.CLIENT_CODE IN ('C1','C2') ", Session().Inputstringsplitter(" C1 ,C2,", 20));
            Assert.Equal(string.Empty, Session().Inputstringsplitter(" ", 1));
        }

        [Fact]
        public void LockedPeriodIsRefused()
        {
            // After this step the lock table holds only one row, locking 1 to 30 April 2026 for
            // firm 1 and code 13. So 1 May falls outside the lock and returns 1, while 30 April
            // falls inside it, returns 0 and sets the message.
            Job.Sql("DELETE FROM LD_PERIOD_LOCKS", "INSERT INTO LD_PERIOD_LOCKS VALUES ('1', '13', 'ALL', DATE '2026-04-01', DATE '2026-04-30')");
            var loSession = Session();
            Assert.Equal(1, loSession.checklockstatus("13", "N", "N", 0, "N", new DateTime(2026, 5, 1), true));
            Assert.Equal(0, loSession.checklockstatus("13", "N", "N", 0, "N", new DateTime(2026, 4, 30), true));
            Assert.StartsWith("ERROR: the period of 30-Apr-2026 is locked", loSession.gcErrormessage);
        }

        [Fact]
        public void UploadCopiesIntoTheFileAreaOrReportsTheFailure()
        {
            // The area folder has a fresh name and does not exist yet, so the first upload also
            // shows that the folder is created on demand.
            string lcArea = Path.Combine(Path.GetTempPath(), "backoffice-area-" + Guid.NewGuid().ToString("N"));
            string lcFile = Path.GetTempFileName();
            File.WriteAllText(lcFile, "1|2");
            var loSession = Session(("gcServerfilefolder", lcArea));
            ftpservertransfer.WebRequestput.Serverfileupload("", lcFile, "up.txt", loSession);
            Assert.StartsWith("OK", loSession.gcErrormessage);
            Assert.Equal("1|2", File.ReadAllText(Path.Combine(lcArea, "up.txt")));
            // The source file does not exist, so the failure must come back through gcErrormessage
            // instead of being thrown.
            ftpservertransfer.WebRequestput.Serverfileupload("", lcFile + ".missing", "up2.txt", loSession);
            Assert.StartsWith("ERROR: upload of", loSession.gcErrormessage);
        }
    
        [Fact]
        public void AFailedJobIsLoggedInTheErrorLogFolder()
        {
            string lcFolder = Job.Folder();
            // The error log folder is overridden through the environment. The input table has only
            // a fundname column, which is why the expected log message names a missing description
            // column. The log file's name carries today's date.
            var (lnCode, _) = Job.RunWith(new[] { ("gcErrorlogfolder", lcFolder) }, "quavalor.dalderia.ftfrontendPortfolioexport", Job.XmlTable("fundname", "Alpha"), Job.Folder());
            Assert.Equal(1, lnCode);
            string lcLog = File.ReadAllText(Path.Combine(lcFolder, "errorlog" + DateTime.Now.ToString("yyyyMMdd") + ".txt"));
            Assert.Contains("message: Something went wrong..!Column 'description' does not belong to table", lcLog);
        }
    }
}
