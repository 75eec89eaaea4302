/*
 * Requests market data ticks from the server identified by SvrId and converts pushed replies into
 * AtsMsg objects. RFQ serializes the list of MarketDataRequest with MsgSerializerType and sends it
 * on "rn.aps.tick"; CEDAToAtsMsg unpacks each push, gunzipping when flagged, and deserializes it
 * as a MarketDataSnapshotFullRefresh.
 */
using Ats.DAL.CEDA;
using Ats.DAL.Interface.APS;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.RN;
using Ats.Model.RN.MO.Message;
using Atf.Common;
using com.adaptiveMQ2.message;
using System;
using System.Collections.Generic;

namespace Ats.DAL.CEDA.APS
{
    public class APSDALServer : BaseDALServer, IAPSDALServer
    {
        public string SvrId { get; set; }

        public MsgSerializerType MsgSerializerType { get; set; }

        public void SubScribeAPS(string[] topics)
        {
            SubScribe(SvrId, topics);
        }

        public void UnSubScribeAPS(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// The whole list goes out as one serialized payload with the fixed message type "WV", not
        /// one request per item.
        /// </summary>
        public AtsMsg<PResult> RFQ(List<MarketDataRequest> mdr)
        {
            var msg = MsgHelper.Serializer(mdr, MsgSerializerType);
            string topic = "rn.aps.tick";
            return RequestMessage<PResult>(SvrId, topic, msg, MsgSerializerType.ToString().ToUpper(), "WV");

        }

        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            doMsg(msg);
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();

            if (msg != null)
            {
                string message = "";
                bool compress = false;
                string SerializeType = "JSON";

                if (msg.MessageBody.haseField(FieldCons.SERIALIZE_TYPE) != 0)
                {
                    SerializeType = msg.MessageBody.getString(FieldCons.SERIALIZE_TYPE);
                }

                if (msg.MessageBody.haseField(FieldCons.COMPRESS) != 0)
                {
                    compress = msg.MessageBody.getInt(FieldCons.COMPRESS) == (int)Compress.GZIP;
                }

                // Gzip is used only when COMPRESS is present and equals Compress.GZIP; otherwise
                // MESSAGE is read as plain text.
                if (compress)
                {
                    message = msg.MessageBody.getGZIPString(FieldCons.MESSAGE);
                }
                else
                {
                    message = msg.MessageBody.getString(FieldCons.MESSAGE);
                }

                if (!string.IsNullOrEmpty(message))
                {

                    // Every non-empty push is read as a snapshot regardless of destination, using
                    // the same MsgSerializerType as outgoing requests.
                    MarketDataSnapshotFullRefresh snapshot = MsgHelper.Deserialize<MarketDataSnapshotFullRefresh>(message, MsgSerializerType);
                    atsMsg.Body = snapshot;

                }

                // Logged even when the payload is empty, in which case Body stays as
                // CreateAtsMessage made it.
                LogHelper.Info($"Push:{msg.Destination},{message}");

                if (msg.MessageBody.haseField(FieldCons.SEND_TIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(FieldCons.SEND_TIME);
                }
            }

            return atsMsg;
        }
    }
}
