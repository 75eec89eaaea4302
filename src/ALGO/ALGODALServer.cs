/*
 * Sends algo order requests to the server identified by SvrId and turns pushed messages into
 * AtsMsg objects. Open, Replace and Cancel each serialize a NewOrderSingle with the configured
 * MsgSerializerType and call RequestMessage on a fixed topic. Incoming pushes go through
 * CEDAToAtsMsg, which unpacks the payload, picks ExecutionReport or OrderCancelReject by
 * destination, and raises OnDALOrderCancelReject for the latter. SvrId and MsgSerializerType must
 * be set before use; an unset MsgSerializerType holds the enum's default value.
 */
using Ats.DAL.CEDA;
using Ats.DAL.Interface.ALGO;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.RN;
using Ats.Model.RN.MO.Message;
using Atf.Common;
using com.adaptiveMQ2.message;
using System;

namespace Ats.DAL.CEDA.ALGO
{
    public class ALGODALServer : BaseDALServer, IALGODALServer
    {
        public string SvrId { get; set; }

        /// <summary>
        /// Used both to serialize outgoing requests and to deserialize pushes, so both sides must
        /// agree on it; its name upper-cased is also sent as the format tag.
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; }

        public void SubScribeALGO(string[] topics)
        {
            SubScribe(SvrId, topics);
        }

        public void UnSubScribeALGO(string[] topics)
        {
            UnSubScribe(SvrId, topics);

        }

        /// <summary>
        /// Sent on topic "rn.algo.o.c"; like Open and Replace, it passes the request's own
        /// StandardHeader.MsgType through, so the header must be filled before the call.
        /// </summary>
        public AtsMsg<PResult> Cancel(NewOrderSingle orderCancelReplaceRequest)
        {
            var msg = MsgHelper.Serializer(orderCancelReplaceRequest, MsgSerializerType);
            string topic = "rn.algo.o.c";
            return RequestMessage<PResult>(SvrId, topic, msg, MsgSerializerType.ToString().ToUpper(), orderCancelReplaceRequest.StandardHeader.MsgType);
        }

        public AtsMsg<PResult> Open(NewOrderSingle newOrderSingle)
        {
            var msg = MsgHelper.Serializer(newOrderSingle, MsgSerializerType);
            string topic = "rn.algo.o.n";
            return RequestMessage<PResult>(SvrId, topic, msg, MsgSerializerType.ToString().ToUpper(), newOrderSingle.StandardHeader.MsgType);
        }

        public AtsMsg<PResult> Replace(NewOrderSingle newOrderSingle)
        {
            var msg = MsgHelper.Serializer(newOrderSingle, MsgSerializerType);
            string topic = "rn.algo.o.r";
            return RequestMessage<PResult>(SvrId, topic, msg, MsgSerializerType.ToString().ToUpper(), newOrderSingle.StandardHeader.MsgType);
        }

        public event OnDataDel OnDALOrderCancelReject;

        /// <summary>
        /// Fires only when a handler is attached and the argument is non-null; the argument is the
        /// whole AtsMsg wrapper, not the reject alone.
        /// </summary>
        private void onDALOrderCancelReject(object o)
        {
            if (this.OnDALOrderCancelReject != null && o != null)
                this.OnDALOrderCancelReject(o);
        }

        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            doMsg(msg);
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            string destination = msg?.Destination;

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
                    // Only a COMPRESS value equal to Compress.GZIP switches to the gzip reader; a
                    // missing field or any other value reads MESSAGE as plain text.
                    compress = msg.MessageBody.getInt(FieldCons.COMPRESS) == (int)Compress.GZIP;
                }

                if (compress)
                {
                    message = msg.MessageBody.getGZIPString(FieldCons.MESSAGE);
                }
                else
                {
                    message = msg.MessageBody.getString(FieldCons.MESSAGE);
                }

                // An empty or missing payload leaves Body as CreateAtsMessage made it, yet the
                // push is still logged and SendTime still copied.
                if (!string.IsNullOrEmpty(message))
                {

                    // For a non-empty payload, every destination other than exactly "rn.algo.c" is
                    // treated as an execution report.
                    if ("rn.algo.c" != destination)
                    {
                        LogHelper.Debug("ExecutionReport:" + message);
                        var report = MsgHelper.Deserialize<ExecutionReport>(message, MsgSerializerType);
                        //根据不同的topic,用不同的MsgType,方便订阅和取消订阅
                        if (destination.StartsWith("rn.algo.s"))
                        {
                            // Prefixes are tested in the order s, v, e; a destination of
                            // "rn.algo.v.X" sets MsgType to "v", and one matching none of the
                            // three keeps the MsgType from the payload.
                            report.StandardHeader.MsgType = "s";

                        }
                        else if (destination.StartsWith("rn.algo.v"))
                        {
                            report.StandardHeader.MsgType = "v";
                        }
                        else if (destination.StartsWith("rn.algo.e"))
                        {
                            report.StandardHeader.MsgType = "e";
                        }
                        atsMsg.Body = report;
                    }
                    else
                    {
                        // Raised through OnDALOrderCancelReject as well as returned.
                        var reject = MsgHelper.Deserialize<OrderCancelReject>(message, MsgSerializerType);
                        atsMsg.Body = reject;
                        // Handlers run before SendTime is copied below, so at call time the header
                        // does not yet carry it.
                        onDALOrderCancelReject(atsMsg);
                    }

                }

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
