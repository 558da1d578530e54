using System;
using Xunit;

namespace Backoffice.Tests
{
    /// <summary>dalvezo.rkreports, on the risk system's own connection (the stand-in's RKNET user).</summary>
    public class RiskTests
    {
        [Fact]
        public void CapitalMtmNetsTodaysTradesOfTheLoginsBranches()
        {
            Job.Sql("DELETE FROM itrk.a53_our_trade_mvc",
                "INSERT INTO itrk.a53_our_trade_mvc VALUES ('C1', 'B1', CURDATE(), NOW(), '1', 100, 'O'), ('C1', 'B1', CURDATE() - INTERVAL 1 DAY, NOW(), '1', 30, 'O'), " +
                "('C2', 'B2', CURDATE(), NOW(), '2', 50, 'O'), ('C3', 'B1', CURDATE(), NOW(), '1', 7, 'X'), ('C4', 'B1', CURDATE(), NOW() - INTERVAL 2 DAY, '1', 9, 'O')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            Assert.Equal(0, lnCode);
            // A buy of today counts against the client, one of an earlier contract for him.
            Assert.Equal("CLIENT_ID\tAMOUNT\nC1\t-70.0000\nC2\t50.0000\ngcErrormessage: No. of result found = 2\n", lcOutput);

            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "B"), ("gcBranchcode", "B2") }, "dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            Assert.Equal("CLIENT_ID\tAMOUNT\nC2\t50.0000\ngcErrormessage: No. of result found = 1\n", lcOutput);
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "B"), ("gcBranchcode", "B9") }, "dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            Assert.Equal(1, lnCode);
            Assert.Contains("Sorry! No Result Found.", lcOutput);
            (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.RkCapitalMtm", "rknet", "wrong", "127.0.0.1:3306");
            Assert.Contains("There is  a Problem While Getting Data From MVC.  ERROR:Access denied", lcOutput);
        }

        [Fact]
        public void ApexLetterFollowsTheDayOfTheMonth()
        {
            int lnDay = DateTime.Now.Day;
            var (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.stringapex");
            if (lnDay > 27)
            {
                Assert.Equal(1, lnCode);
                return;
            }
            Assert.Equal(lnDay == 1 ? "Z" : lnDay == 27 ? "Z1" : ((char)('A' + lnDay - 2)).ToString(), lcOutput.Trim());
        }
    }
}
