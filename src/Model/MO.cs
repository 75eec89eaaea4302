/*
 * Models FIX-style messages: each BaseBusiness subclass passes its MsgType to the base
 * constructor, which writes it into StandardHeader. Any JSON member not declared as a property
 * lands in BaseModel.Fields. MarketData adds book type, symbol, feed type and security id, and its
 * full refresh (W) and incremental refresh (X) subclasses each hold an entry list. Ats.Model.RN
 * repeats NewOrderSingle, ExecutionReport and MarketDataSnapshotFullRefresh as separate types, so
 * the usings in scope decide which one a signature names.
 */
using System.Collections.Generic;
using static Ats.Model.MO.MessageDictionary.FieldsEnum;

namespace Ats.Model.MO.MessageDictionary
{
    public static class FieldsEnum
    {
        public enum MDBookType { Price_Depth = 2 }
        public enum MDEntryType { BID = 0, OFFER = 1, TRADE = 2, SETTLEMENT_PRICE = 6 }
        public enum MDUpdateAction { NEW = 0, CHANGE = 1, DELETE = 2 }
        /// <summary>
        /// No explicit values: OPEN is 0, so a new NewOrderSingle has OpenCloseType OPEN.
        /// </summary>
        public enum OpenCloseType { OPEN, CLOSE }
    }
}

namespace Ats.Model.MO.Message
{
    public class StandardHeader
    {
        public string MsgType { get; set; }
    }

    /// <summary>
    /// A FIX-style message; each type creates its StandardHeader with its FIX MsgType, by which
    /// pushes are routed.
    /// </summary>
    public class BaseBusiness : BaseModel
    {
        /// <summary>
        /// Initialized before any constructor body runs, so the protected constructor can set
        /// MsgType on it.
        /// </summary>
        public StandardHeader StandardHeader { get; set; } = new StandardHeader();

        /// <summary>
        /// Leaves MsgType null; every subclass here calls the protected overload instead.
        /// </summary>
        public BaseBusiness()
        {
        }

        protected BaseBusiness(string msgType)
        {
            StandardHeader.MsgType = msgType;
        }
    }

    public class QuoteStatusReport : BaseBusiness { public QuoteStatusReport() : base("AI") { } }
    public class QuoteRequest : BaseBusiness { public QuoteRequest() : base("R") { } }
    public class Quote : BaseBusiness { public Quote() : base("S") { } }
    public class QuoteResponse : BaseBusiness { public QuoteResponse() : base("AJ") { } }
    public class ExecutionReport : BaseBusiness { public ExecutionReport() : base("8") { } }

    public class NewOrderSingle : BaseBusiness
    {
        public NewOrderSingle() : base("D") { }
        public OpenCloseType OpenCloseType { get; set; }
    }

    public class NewOrderList : BaseBusiness
    {
        public NewOrderList() : base("E") { }
    }

    public class OrderCancelReplaceRequest : BaseBusiness
    {
        public OrderCancelReplaceRequest() : base("G") { }
    }

    public class ListStatus : BaseModel
    {
    }

    public class RiskMonitor : BaseModel
    {
    }

    public class MarketData : BaseBusiness
    {
        /// <summary>
        /// No parameterless constructor: the W or X subclass supplies MsgType.
        /// </summary>
        public MarketData(string msgType) : base(msgType) { }
        public MDBookType MDBookType { get; set; }
        public string Symbol { get; set; }
        public string MDFeedType { get; set; }
        public string SecurityID { get; set; }
    }

    public class MDEntry : BaseModel
    {
        public MDEntryType MDEntryType { get; set; }
        public string FirstPx { get; set; }
        public string LowPx { get; set; }
        public string HighPx { get; set; }
        public string LastPx { get; set; }
        public string Text { get; set; }
        public string MDEntryPx { get; set; }
        public string MDEntrySize { get; set; }
        public string MDEntryTime { get; set; }
        /// <summary>
        /// Prices, sizes and times are strings while MarketDepth is an int.
        /// </summary>
        public int MarketDepth { get; set; }
    }

    public class MarketDataSnapshotFullRefresh : MarketData
    {
        public MarketDataSnapshotFullRefresh() : base("W") { }
        /// <summary>
        /// Each refresh class nests its own GNoMDEntries; only the incremental one adds
        /// MDUpdateAction, which is NEW, CHANGE or DELETE.
        /// </summary>
        public List<GNoMDEntries> NoMDEntries { get; set; }

        public class GNoMDEntries : MDEntry
        {
        }
    }

    public class MarketDataIncrementalRefresh : MarketData
    {
        public MarketDataIncrementalRefresh() : base("X") { }
        public List<GNoMDEntries> NoMDEntries { get; set; }

        public class GNoMDEntries : MDEntry
        {
            public MDUpdateAction MDUpdateAction { get; set; }
        }
    }
}

namespace Ats.Model.MO
{
    public class YmOpenClose : BaseModel
    {
    }
}

namespace Ats.Model.RN
{
    public class PResult : BaseModel
    {
    }
}

namespace Ats.Model.RN.MO.Message
{
    using Ats.Model.MO.Message;

    /// <summary>
    /// Same MsgType D as the MO NewOrderSingle, without OpenCloseType.
    /// </summary>
    public class NewOrderSingle : BaseBusiness
    {
        public NewOrderSingle() : base("D") { }
    }

    public class ExecutionReport : BaseBusiness
    {
        public ExecutionReport() : base("8") { }
    }

    public class OrderCancelReject : BaseModel
    {
    }

    public class MarketDataRequest : BaseModel
    {
    }

    /// <summary>
    /// Derives from BaseModel directly, so unlike the MO type of this name it has no StandardHeader
    /// or entries.
    /// </summary>
    public class MarketDataSnapshotFullRefresh : BaseModel
    {
    }
}
