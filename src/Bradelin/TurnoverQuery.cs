using System;

namespace Bradelin
{
    /// <summary>The form of the exporter's turnover queries.</summary>
    public delegate void TurnoverMethod(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, int tnIgnoreexchange, int tnSebiturnover, int tnAdjustrefund, string tcFirmnumber, Ldcommon.ldclasslibrary loLdcommon);

    /// <summary>
    /// The filters of one turnover run, handed to the query threads that getTurnover starts.
    /// </summary>
    public class TurnoverQuery
    {
        public JournalExporter Owner;
        public int BranchId, AccountId, ProductId, ClientId, PageIndex, PageSize, SortOrder, Mode, Scope, Level;
        public string BranchCode, AccountCode, Segment, Exchange, Currency;
        public DateTime FromDate, ToDate;
        public Ldcommon.ldclasslibrary ClassLibrary;

        public void RunCashTurnover() => Run(Owner.getCashturnover, Exchange);

        internal void Run(TurnoverMethod toQuery, string tcMainstring)
        {
            toQuery(BranchId, BranchCode, AccountId, AccountCode, ProductId, ClientId, FromDate, ToDate, PageIndex, PageSize, SortOrder,
                Segment, tcMainstring, Currency, Mode, Scope, Level, ClassLibrary.gcFirmnumber, ClassLibrary);
        }
    }

    /// <summary>
    /// The turnover queries that take their own form of the segment filter.
    /// </summary>
    public class TurnoverRequest
    {
        public TurnoverQuery Query;
        public string FoSegment, BrokerSegment, RefundSegment;

        public void RunTurnoverForFo() => Query.Run(Query.Owner.getTurnoverforfo, FoSegment);
        public void RunTurnoverInclBroker() => Query.Run(Query.Owner.getTurninclbrok, BrokerSegment);
        public void RunTurnoverRefund() => Query.Run(Query.Owner.getTurnoverrefund, RefundSegment);
    }
}
