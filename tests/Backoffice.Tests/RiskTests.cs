/*
 * Runs the dalvezo.rkreports jobs with the connection's user, password and host:port as arguments,
 * and checks their tab-separated tables and trailing count message. Login settings given through
 * Job.RunWith narrow the rows by branch or dealer. An empty result or a failed connection is
 * reported in the message.
 */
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
            // Of five trades, C3 has declaration type X and C4 a time stamp two days back, and
            // both are absent. C1's trade on yesterday's contract with today's time stamp counts,
            // so C1 nets -100 + 30 = -70, and C2's sale gives 50.
            Job.Sql("DELETE FROM itrk.a53_our_trade_mvc",
                "INSERT INTO itrk.a53_our_trade_mvc (client_id, branch_code, contract_date, time_stamp, buy_sell, vwap_rate, a2_declaration_type, dealer_code) VALUES " +
                "('C1', 'B1', CURDATE(), NOW(), '1', 100, 'O', 'D1'), ('C1', 'B1', CURDATE() - INTERVAL 1 DAY, NOW(), '1', 30, 'O', 'D1'), ('C2', 'B2', CURDATE(), NOW(), '2', 50, 'O', 'D2'), " +
                " ('C3', 'B1', CURDATE(), NOW(), '1', 7, 'X', 'D1'), ('C4', 'B1', CURDATE(), NOW() - INTERVAL 2 DAY, '1', 9, 'O', 'D1')");
            var (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            Assert.Equal(0, lnCode);
            // A buy of today counts against the client, one of an earlier contract for him.
            Assert.Equal("CLIENT_ID\tAMOUNT\nC1\t-70.0000\nC2\t50.0000\ngcErrormessage: No. of result found = 2\n", lcOutput);

            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "B"), ("gcBranchcode", "B2") }, "dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            // Branch B2 keeps only C2's trade.
            Assert.Equal("CLIENT_ID\tAMOUNT\nC2\t50.0000\ngcErrormessage: No. of result found = 1\n", lcOutput);
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gnDealerfilter", "1"), ("gcUserid", "D1") }, "dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            // Dealer D1 also holds C3 and C4, but they stay excluded as before, so only C1
            // remains.
            Assert.Equal("CLIENT_ID\tAMOUNT\nC1\t-70.0000\ngcErrormessage: No. of result found = 1\n", lcOutput);
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "B"), ("gcBranchcode", "B9") }, "dalvezo.rkreports.RkCapitalMtm", "rknet", "rknet", "127.0.0.1:3306");
            // A branch with no trades gives exit code 1.
            Assert.Equal(1, lnCode);
            Assert.Contains("Sorry! No Result Found.", lcOutput);
            (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.RkCapitalMtm", "rknet", "wrong", "127.0.0.1:3306");
            // The server's access error is carried into the message.
            Assert.Contains("There is  a Problem While Getting Data From MVC.  ERROR:Access denied", lcOutput);
        }

        [Fact]
        public void DealerClientTurnoverListsTheMissingClientsOfTheSegment()
        {
            // Four turnover rows dated today: A1 and A17159 in fno segment P1, A17160 in P2, and
            // B1 under comm. All four accounts belong to branch BR1.
            Job.Sql("DELETE FROM rkexchange.report_daily_brokerage_turnover", "DELETE FROM rknet.trade_files", "DELETE FROM rknet8.trading_account", "DELETE FROM rknet8.broker_client",
                "INSERT INTO rkexchange.report_daily_brokerage_turnover (company_name, segment, a5_our_or_branch, clearing_house, a2_participant_type, client_id, part, file_id, " +
                "turnover_in_lacs, no_of_trades, approx_value_in_lacs, brokerage, trade_date, branch_code) VALUES ('fno', 'P1', 'OUR', 'NSCCL', 'CM', 'A1', 'X', 1, '12.5', '10', '12', '500', CURDATE(), 'BR1'), " +
                "('fno', 'P1', 'OUR', 'NSCCL', 'CM', 'A17159', 'X', 1, '99', '9', '9', '9', CURDATE(), 'BR1'), ('fno', 'P2', 'OUR', 'NSCCL', 'CM', 'A17160', 'X', 1, '5', '5', '5', '5', CURDATE(), 'BR1'), " +
                "('comm', 'P1', 'OUR', 'MCX', 'CM', 'B1', 'X', 1, '7', '7', '7', '7', CURDATE(), 'BR1')",
                "INSERT INTO rknet.trade_files VALUES ('missingclient.txt', CURDATE())",
                "INSERT INTO rknet8.trading_account VALUES ('A1', 'BR1', 'Y'), ('A17159', 'BR1', 'Y'), ('A17160', 'BR1', 'Y'), ('B1', 'BR1', 'Y')", "INSERT INTO rknet8.broker_client VALUES ('BR1', 'A')");
            string lcToday = DateTime.Now.ToString("yyyy-MM-dd");
            // Of the four rows only A17159's comes out. Its company, segment, OUR, clearing house
            // and type are joined with '-', then turnover 99, trades 9, value 9, brokerage 9 and
            // part X.
            var (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.RkDealerClientTurn", "2", "rknet", "rknet", "127.0.0.1:3306", lcToday);
            Assert.Equal(0, lnCode);
            // The dealer clients of segment P1 as the company, segment and branch, then their turnover figures.
            Assert.Equal("P1\tP2\nfno-P1-OUR-NSCCL-CM\t99-9-9-9-X\ngcErrormessage: No. of result found = 1\n", lcOutput);
            (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.RkDealerClientTurn", "1", "rknet", "rknet", "127.0.0.1:3306", lcToday);
            // Mode 1 returns the segment pair itself as the row instead of the joined figures.
            Assert.Equal("P1\tP2\nP1\tP2\ngcErrormessage: No. of result found = 1\n", lcOutput);
            // A branch login sees its own branch's turnover only.
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "B"), ("gcBranchcode", "BR1") }, "dalvezo.rkreports.RkDealerClientTurn", "2", "rknet", "rknet", "127.0.0.1:3306", lcToday);
            Assert.Equal("P1\tP2\nfno-P1-OUR-NSCCL-CM\t99-9-9-9-X\ngcErrormessage: No. of result found = 1\n", lcOutput);
            (lnCode, lcOutput) = Job.RunWith(new[] { ("gcBranchid", "B"), ("gcBranchcode", "BR2") }, "dalvezo.rkreports.RkDealerClientTurn", "2", "rknet", "rknet", "127.0.0.1:3306", lcToday);
            // For BR2 the table is empty and the count is 0.
            Assert.Equal("P1\tP2\ngcErrormessage: No. of result found = 0\n", lcOutput);
        }

        [Fact]
        public void ApexLetterFollowsTheDayOfTheMonth()
        {
            int lnDay = DateTime.Now.Day;
            var (lnCode, lcOutput) = Job.Run("dalvezo.rkreports.stringapex");
            Assert.Equal(0, lnCode);
            // Day 1 gives Z, and days 2 to 26 give A to Y, so day 13 is 'A' + 11, which is L. From
            // day 27, Z is followed by the day minus 26, so the 31st gives Z5.
            Assert.Equal(lnDay == 1 ? "Z" : lnDay >= 27 ? "Z" + (lnDay - 26) : ((char)('A' + lnDay - 2)).ToString(), lcOutput.Trim());
        }
    }
}
