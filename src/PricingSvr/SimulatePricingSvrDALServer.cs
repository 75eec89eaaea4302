/*
 * Simulates a pricing server with random market data instead of a network feed. Subscribing builds
 * one full snapshot per topic at once and hands it to the base ProcessMessage. A background
 * thread, started by the constructor, then builds one incremental refresh per listed topic about
 * once a second. The thread and SubScribePricing share the subscribedTopics list, which is guarded
 * by a lock, and an AutoResetEvent that wakes the thread when topics arrive. CEDAToAtsMsg decodes
 * the plain JSON these builders produce. Open only serializes and logs the order.
 */
using Ats.DAL.Interface.PricingSvr;
using Ats.Foundation.Message;
using com.adaptiveMQ2.message;
using static Ats.Model.MO.MessageDictionary.FieldsEnum;
using Ats.Model.MO.Message;
using System;
using Ats.Model.Pricing;
using Atf.Common;
using System.Collections.Generic;
using System.Threading;

namespace Ats.DAL.CEDA.PricingSvr
{
    public class SimulatePricingSvrDALServer : BaseDALServer, IPricingSvrDALServer
    {
        public string SvrId { get; set; }
        private bool isStop = false;
        /// <summary>
        /// Appended to by SubScribePricing and copied by the thread, always under its own lock.
        /// Duplicates are kept, so a topic subscribed twice gets two updates per round.
        /// </summary>
        private List<string> subscribedTopics = new List<string>();
        /// <summary>
        /// Starts unsignalled. Each subscribe sets it, and the thread waits on it only while the
        /// list is empty. Because it resets automatically, one Set releases one wait.
        /// </summary>
        private AutoResetEvent topicsAdded = new AutoResetEvent(false);
        /// <summary>
        /// Each instance starts its own generator thread as soon as it is constructed.
        /// </summary>
        public SimulatePricingSvrDALServer()
        {
            simulateQuoteBySync();
        }

        private void simulateQuoteBySync()
        {
            Thread t = new Thread(simulateQuote);
            // A background thread does not keep the process alive on exit.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// A null msg leaves jsonMsg null via the ?. operator and returns an empty message.
        /// Otherwise the payload is parsed as an incremental refresh, and it is parsed again as a
        /// snapshot when its type is exactly "W".
        /// </summary>
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            string mt = "";
            // Only uncompressed JSON is handled.
            string jsonMsg = msg?.MessageBody.getString(Dictionary.PriceExternal.JSON_MSG);
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (msg != null)
            {
                MarketDataIncrementalRefresh mdMsg = MsgHelper.Deserialize<MarketDataIncrementalRefresh>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.JSON);
                mt = mdMsg.StandardHeader.MsgType;
                atsMsg.Body = mdMsg;
                if (mt == "W")
                {
                    atsMsg.Body = MsgHelper.Deserialize<MarketDataSnapshotFullRefresh>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.JSON);
                }

            }
            return atsMsg;
        }

        private void simulateQuote()
        {
            while (isStop == false)
            {
                // The count is read without the lock. An empty list blocks the thread until the
                // next subscribe signals. A Set that came before the wait lets the thread through
                // at once.
                if (subscribedTopics.Count == 0)
                {
                    topicsAdded.WaitOne();
                }
                string[] current;
                // The copy is taken under the lock, so createMi runs without holding it and
                // subscribers are not blocked during generation.
                lock (subscribedTopics) current = subscribedTopics.ToArray();
                foreach (string s in current)
                {
                    createMi(s);
                }
                // Rounds are roughly one second apart plus generation time. Each round makes one
                // message per list entry.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Nothing is sent. The order is serialized only for the log, and a new empty
        /// ExecutionReport message is returned.
        /// </summary>
        public AtsMsg<ExecutionReport> Open(NewOrderSingle newOrderSingle)
        {
            string priceSvrMsg = MsgHelper.Serializer(newOrderSingle);
            LogHelper.Debug(priceSvrMsg);
            return AtsMsgHelper.CreateAtsMessage<ExecutionReport>();
        }

        /// <summary>
        /// Each topic's snapshot is built and passed to ProcessMessage before the topic joins the
        /// list, so the thread cannot build an increment for it first.
        /// </summary>
        public void SubScribePricing(string[] topics)
        {
            foreach (string s in topics)
            {
                createMd(s);
            }
            lock (subscribedTopics) subscribedTopics.AddRange(topics);
            topicsAdded.Set();
        }

        public void UnSubScribePricing(string[] topics)
        {

        }

        public AtsMsg<TPricingorders> ModifyPricingOrders(TPricingorders tPricingorders)
        {
            return AtsMsgHelper.CreateAtsMessage<TPricingorders>();
        }

        /// <summary>
        /// The topic needs at least two dot-separated parts: the last is the symbol and the one
        /// before it is the feed code. "PX.B.EURUSD" gives Symbol "EURUSD", feed "Bilateral" and
        /// SecurityID "EURUSD=B". A topic with no dot throws IndexOutOfRangeException.
        /// </summary>
        private void createMd(string symbol)
        {
            MarketDataSnapshotFullRefresh md = new MarketDataSnapshotFullRefresh();
            md.NoMDEntries = new List<MarketDataSnapshotFullRefresh.GNoMDEntries>();
            md.MDBookType = MDBookType.Price_Depth;
            string[] parts = symbol.Split('.');
            md.Symbol = parts[parts.Length - 1];
            // A code other than "B" or "C" leaves MDFeedType unset, but SecurityID still ends with
            // that code.
            switch (parts[parts.Length - 2])
            {
                case "B":
                    md.MDFeedType = "Bilateral";
                    break;
                case "C":
                    md.MDFeedType = "Crossing";
                    break;
            }
            md.SecurityID = md.Symbol + "=" + parts[parts.Length - 2];

            Random rdm = new Random();
            // The upper bound is exclusive, so this gives 1 to 4 bid levels. Prices below fall in
            // 4000–4999 and sizes in 1–49.
            int depth = rdm.Next(1, 5);
            for (int i = 0; i < depth; i++)
            {
                MarketDataSnapshotFullRefresh.GNoMDEntries entry = new MarketDataSnapshotFullRefresh.GNoMDEntries();
                entry.MDEntryType = MDEntryType.BID;
                MarketDataSnapshotFullRefresh.GNoMDEntries summaryEntry = new MarketDataSnapshotFullRefresh.GNoMDEntries();
                summaryEntry.MDEntryType = MDEntryType.BID;
                summaryEntry.FirstPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LowPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.HighPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LastPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.Text = "1D";
                // The first level is tagged "T", and a "1D" summary entry follows it only at i ==
                // 0. Depth 3 therefore yields four bid entries: level 1, summary, level 2, level
                // 3.
                if (i == 0) entry.Text = "T";
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                md.NoMDEntries.Add(entry);
                if (i == 0)
                    md.NoMDEntries.Add(summaryEntry);
            }

            // The offer depth is drawn afresh. The settlement and trade loops below reuse it, so
            // their entry counts equal the offer count.
            depth = rdm.Next(1, 5);
            for (int i = 0; i < depth; i++)
            {
                MarketDataSnapshotFullRefresh.GNoMDEntries entry = new MarketDataSnapshotFullRefresh.GNoMDEntries();
                MarketDataSnapshotFullRefresh.GNoMDEntries summaryEntry = new MarketDataSnapshotFullRefresh.GNoMDEntries();
                summaryEntry.MDEntryType = MDEntryType.OFFER;
                summaryEntry.FirstPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LowPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.HighPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LastPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.Text = "1D";
                if (i == 0) entry.Text = "T";
                entry.MDEntryType = MDEntryType.OFFER;
                entry.FirstPx = rdm.Next(4000, 5000).ToString();
                entry.LowPx = rdm.Next(4000, 5000).ToString();
                entry.HighPx = rdm.Next(4000, 5000).ToString();
                entry.LastPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                md.NoMDEntries.Add(entry);
                if (i == 0)
                    md.NoMDEntries.Add(summaryEntry);
            }
            // Settlement-price levels use the same price and size ranges and have no summary
            // entry.
            for (int i = 0; i < depth; i++)
            {
                MarketDataSnapshotFullRefresh.GNoMDEntries entry = new MarketDataSnapshotFullRefresh.GNoMDEntries();
                entry.MDEntryType = MDEntryType.SETTLEMENT_PRICE;
                entry.FirstPx = rdm.Next(4000, 5000).ToString();
                entry.LowPx = rdm.Next(4000, 5000).ToString();
                entry.HighPx = rdm.Next(4000, 5000).ToString();
                entry.LastPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                md.NoMDEntries.Add(entry);
            }
            for (int i = 0; i < depth; i++)
            {
                MarketDataSnapshotFullRefresh.GNoMDEntries entry = new MarketDataSnapshotFullRefresh.GNoMDEntries();
                entry.MDEntryType = MDEntryType.TRADE;
                entry.FirstPx = rdm.Next(4000, 5000).ToString();
                entry.LowPx = rdm.Next(4000, 5000).ToString();
                entry.HighPx = rdm.Next(4000, 5000).ToString();
                entry.LastPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                md.NoMDEntries.Add(entry);
            }
            // Only the payload and feed type are written. With no type or compression field,
            // CEDAToAtsMsg's plain JSON read matches this message.
            string jsonMsg = MsgHelper.Serializer(md);
            Message msgdata = new Message();
            msgdata.Destination = symbol;
            msgdata.MessageBody.addString(Dictionary.PriceExternal.JSON_MSG, jsonMsg);
            msgdata.MessageBody.addString(Dictionary.PriceExternal.MDFEEDTYPE, md.MDFeedType);
            ProcessMessage(msgdata);
        }

        /// <summary>
        /// Parses the topic the same way as createMd, but builds an incremental refresh whose
        /// entries carry an update action.
        /// </summary>
        private void createMi(string symbol)
        {
            MarketDataIncrementalRefresh md = new MarketDataIncrementalRefresh();
            md.NoMDEntries = new List<MarketDataIncrementalRefresh.GNoMDEntries>();
            md.MDBookType = MDBookType.Price_Depth;
            string[] parts = symbol.Split('.');
            md.Symbol = parts[parts.Length - 1];
            switch (parts[parts.Length - 2])
            {
                case "B":
                    md.MDFeedType = "Bilateral";
                    break;
                case "C":
                    md.MDFeedType = "Crossing";
                    break;
            }
            md.SecurityID = md.Symbol + "=" + parts[parts.Length - 2];

            Random rdm = new Random();
            int depth = rdm.Next(1, 5);
            for (int i = 0; i < depth; i++)
            {
                MarketDataIncrementalRefresh.GNoMDEntries entry = new MarketDataIncrementalRefresh.GNoMDEntries();
                entry.MDEntryType = MDEntryType.BID;
                MarketDataIncrementalRefresh.GNoMDEntries summaryEntry = new MarketDataIncrementalRefresh.GNoMDEntries();
                summaryEntry.MDEntryType = MDEntryType.BID;
                summaryEntry.Text = "1D";
                summaryEntry.FirstPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LowPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.HighPx = rdm.Next(4000, 5000).ToString();
                if (i == 0) entry.Text = "T";
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LastPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                // Next(10) gives 0–9, and % 3 maps 0,3,6,9 to NEW (4 in 10), 1,4,7 to CHANGE (3 in
                // 10) and 2,5,8 to DELETE (3 in 10).
                var mduAction = rdm.Next(10) % 3;
                if (mduAction == 0)
                {
                    entry.MDUpdateAction = MDUpdateAction.NEW;
                }
                else if (mduAction == 1)
                {
                    entry.MDUpdateAction = MDUpdateAction.CHANGE;
                }
                else
                {
                    entry.MDUpdateAction = MDUpdateAction.DELETE;
                }
                md.NoMDEntries.Add(entry);
                if (i == 0)
                    md.NoMDEntries.Add(summaryEntry);
            }

            depth = rdm.Next(1, 5);
            for (int i = 0; i < depth; i++)
            {
                MarketDataIncrementalRefresh.GNoMDEntries entry = new MarketDataIncrementalRefresh.GNoMDEntries();
                entry.MDEntryType = MDEntryType.OFFER;
                MarketDataIncrementalRefresh.GNoMDEntries summaryEntry = new MarketDataIncrementalRefresh.GNoMDEntries();
                summaryEntry.MDEntryType = MDEntryType.OFFER;
                summaryEntry.Text = "1D";
                summaryEntry.FirstPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LowPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.HighPx = rdm.Next(4000, 5000).ToString();
                summaryEntry.LastPx = rdm.Next(4000, 5000).ToString();
                if (i == 0) entry.Text = "T";
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                var mduAction = rdm.Next(10) % 3;
                if (mduAction == 0)
                {
                    entry.MDUpdateAction = MDUpdateAction.NEW;
                }
                else if (mduAction == 1)
                {
                    entry.MDUpdateAction = MDUpdateAction.CHANGE;
                }
                else
                {
                    entry.MDUpdateAction = MDUpdateAction.DELETE;
                }
                // Only the i == 0 entry is added, so each message holds exactly one offer entry
                // whatever depth is drawn.
                if (i == 0)
                    md.NoMDEntries.Add(entry);
            }

            
            // When both bounds are equal, Next(1, 1) returns 1, so every increment carries exactly
            // one trade entry, marked CHANGE.
            depth = rdm.Next(1, 1);
            for (int i = 0; i < depth; i++)
            {
                MarketDataIncrementalRefresh.GNoMDEntries entry = new MarketDataIncrementalRefresh.GNoMDEntries();
                entry.MDEntryType = MDEntryType.TRADE;
                entry.FirstPx = rdm.Next(4000, 5000).ToString();
                entry.LowPx = rdm.Next(4000, 5000).ToString();
                entry.HighPx = rdm.Next(4000, 5000).ToString();
                entry.LastPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntryPx = rdm.Next(4000, 5000).ToString();
                entry.MDEntrySize = rdm.Next(1, 50).ToString();
                entry.MDEntryTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
                entry.MarketDepth = i + 1;
                entry.MDUpdateAction = MDUpdateAction.CHANGE;
                md.NoMDEntries.Add(entry);
            }
            // Packed and passed on the same way as the snapshot in createMd, with the topic as
            // Destination.
            string priceSvrMsg = MsgHelper.Serializer(md);
            Message msg = new Message();
            msg.Destination = symbol;
            msg.MessageBody.addString(Dictionary.PriceExternal.JSON_MSG, priceSvrMsg);
            msg.MessageBody.addString(Dictionary.PriceExternal.MDFEEDTYPE, md.MDFeedType);
            ProcessMessage(msg);
        }

    }
}
