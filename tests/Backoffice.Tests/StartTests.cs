using Xunit;

namespace Backoffice.Tests
{
    public class StartTests
    {
        [Fact]
        public void UnknownJobPrintsUsage()
        {
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.NoSuchJob", "x");
            Assert.Equal(2, lnCode);
            Assert.StartsWith("usage:", lcOutput);
        }

        [Fact]
        public void ClientDetailsWithoutInvoiceReportsNoRows()
        {
            Job.Sql("DELETE FROM client_sett_mst");
            var (lnCode, lcOutput) = Job.Run("dalvezo.AtombankImporter.Dalvezo_Client_Details", "C1");
            Assert.Equal(1, lnCode);
            Assert.Contains("gcErrormessage: No Previous Invoice Details Present", lcOutput);
        }
    }
}
