/*
 * Streams quotes and pricing-order updates from a pricing server named by SvrId. Subscriptions ask
 * for an initial image under the user's session id. ModifyPricingOrders sends an order on a topic
 * built from the user's account. CEDAToAtsMsg routes each incoming message by its destination.
 * Order topics become TPricingorders, which are also raised through OnDALPricingOrder. All other
 * topics are parsed as market data with the configurable MsgSerializerType, and their Symbol is
 * derived from SecurityID.
 */
using Atf.Common;
using Ats.DAL.Interface.PricingSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.MO.Message;
using Ats.Model.Pricing;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.PricingSvr
{
    public class PricingSvrDALServer : BaseDALServer, IPricingSvrDALServer
    {
        public string SvrId { get;set; }
        /// <summary>
        /// Format used only for market data payloads; pricing-order payloads are always parsed as
        /// JSON.
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; }
        public void SubScribePricing(string[] topics)
        {
            SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribePricing(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        public AtsMsg<TPricingorders> ModifyPricingOrders(TPricingorders tPricingorders)
        {
            string msg = MsgHelper.Serializer<TPricingorders>(tPricingorders);
            // The topic is per account: account "A1" gives "YM.P.A1".
            return RequestMessage<TPricingorders>(SvrId, "YM.P." + LocalEnv.UserInfo.Account, msg, "JSON");
        }

        /// <summary>
        /// Raised from CEDAToAtsMsg with the whole AtsMsg, not just its body. It is skipped when no
        /// handler is attached.
        /// </summary>
        public event OnDataDel OnDALPricingOrder;
        private void onDALPricingOrder(object o)
        {
            if (OnDALPricingOrder != null && o != null)
            {
                OnDALPricingOrder(o);
            }
        }
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            // Captured before the null check, because it decides below whether the payload is an
            // order or market data.
            string topic = msg?.Destination;
            if (msg != null)
            {
                string jsonMsg = "";
                bool isGzip = false;
                string msgType = "JSON";
                if (msg.MessageBody.haseField(Dictionary.PriceExternal.SEND_TIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(Dictionary.PriceExternal.SEND_TIME);
                }
                if (msg.MessageBody.haseField(Dictionary.PriceExternal.MSG_TYPE) != 0)
                {
                    msgType = msg.MessageBody.getString(Dictionary.PriceExternal.MSG_TYPE);
                }
                if (msg.MessageBody.haseField(Dictionary.PriceExternal.IS_IZP) != 0)
                {
                    isGzip = msg.MessageBody.getInt(Dictionary.PriceExternal.IS_IZP) == 1;
                }
                if (isGzip)
                {
                    // 压缩
                    jsonMsg = msg.MessageBody.getGZIPString(Dictionary.PriceExternal.JSON_MSG);
                }
                else
                {
                    jsonMsg = msg.MessageBody.getString(Dictionary.PriceExternal.JSON_MSG);
                }
                // The payload is logged before the empty check, so empty and null payloads are
                // logged as well.
                LogHelper.Debug(jsonMsg);
                if (!string.IsNullOrEmpty(jsonMsg))
                {
                    // This is a substring match: any destination containing "YM.P" anywhere is
                    // treated as a pricing order. The event handlers run before this method
                    // returns.
                    if (topic.Contains("YM.P"))
                    {
                        atsMsg.Body = MsgHelper.Deserialize<TPricingorders>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.JSON);
                        onDALPricingOrder(atsMsg);
                    }
                    else
                    {
                        MarketDataIncrementalRefresh mdmi = MsgHelper.Deserialize<MarketDataIncrementalRefresh>(jsonMsg, MsgSerializerType);
                        // Symbol is the SecurityID text before the first '='. "EURUSD=B" gives
                        // "EURUSD", and a SecurityID with no '=' is used whole.
                        mdmi.Symbol = mdmi.SecurityID.Split(new char[] { '=' })[0];
                        atsMsg.Body = mdmi;
                        string mt = mdmi.StandardHeader.MsgType;
                        // Any type containing "W", not only exactly "W", triggers a second parse
                        // as a full snapshot. The new object needs its own Symbol, so the split is
                        // repeated.
                        if (mt.IndexOf("W") >= 0)
                        {
                            MarketDataSnapshotFullRefresh snapshot = MsgHelper.Deserialize<MarketDataSnapshotFullRefresh>(jsonMsg, MsgSerializerType);
                            snapshot.Symbol = snapshot.SecurityID.Split(new char[] { '=' })[0];
                            atsMsg.Body = snapshot;
                        }
                    }
                }
            }
            return atsMsg;
        }
    }
}
