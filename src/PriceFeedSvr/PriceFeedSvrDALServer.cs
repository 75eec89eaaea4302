/*
 * Subscribes the server named by SvrId to price topics, asking for an initial image under the
 * user's session id, and turns each incoming message into an AtsMsg carrying market data.
 * SubScribePricing and SubScribePriceFeedSvr make the same call, and so do the two unsubscribe
 * methods. CEDAToAtsMsg reads the optional send-time, type and compression fields, extracts the
 * JSON payload, and parses it as an incremental refresh. When the header type of that refresh is
 * "W", it parses the payload again as a full snapshot.
 */
using Atf.Common;
using Ats.DAL.Interface.PriceFeedSvr;
using Ats.Foundation.Message;
using Ats.Model.MO.Message;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.PriceFeedSvr
{
    public class PriceFeedSvrDALServer : BaseDALServer,IPriceFeedSvrDALServer
    {
        /// <summary>
        /// Server id passed to every subscribe and unsubscribe call in this class, so set it before
        /// subscribing.
        /// </summary>
        public string SvrId { get; set; }
        public void SubScribePricing(string[] topics)
        {
            SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribePricing(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (msg != null)
            {
                string jsonMsg = "";
                bool isGzip = false;
                string msgType = "JSON";
                // Each optional field is read only when it is present. If a field is absent,
                // SendTime stays unset, the type stays "JSON" and the payload is read
                // uncompressed.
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
                    // Only the value 1 marks the payload as GZIP; 0 or any other number reads it
                    // as a plain string.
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
                if (!string.IsNullOrEmpty(jsonMsg))
                {
                    // Any other type leaves Body null even when a payload is present.
                    if (msgType == "JSON" || msgType == "JSONLIST")
                    {
                        MarketDataIncrementalRefresh mdmi = MsgHelper.Deserialize<MarketDataIncrementalRefresh>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.JSON);
                        atsMsg.Body = mdmi;
                        // The header type comes from the incremental parse. For "W" the same
                        // payload is parsed a second time, and the snapshot replaces the body.
                        string mt = mdmi.StandardHeader.MsgType;
                        if (mt == "W")
                        {
                            atsMsg.Body = MsgHelper.Deserialize<MarketDataSnapshotFullRefresh>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.JSON);
                        }
                    }
                }
            }
            return atsMsg;
        }


        public void SubScribePriceFeedSvr(string[] topics)
        {
            SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribePriceFeedSvr(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }
    }
}
