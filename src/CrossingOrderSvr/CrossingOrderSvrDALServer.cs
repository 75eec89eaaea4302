/*
 * Holds two push-and-request clients. CrossingOrderSvrDALServer subscribes to topics on SvrId and
 * sends order messages (inquiry, pricing list, cancel, open, close) serialized with the
 * configurable MsgSerializerType. It also turns incoming pushes into AtsMsg objects, raising
 * OnDALPricingOrder for pricing-list pushes. OpenCloseSvrDALServer only subscribes and decodes
 * pushes into YmOpenClose bodies. Both need SvrId and MsgSerializerType set before use, because
 * every send, subscription and decode reads them.
 */
using System;
using System.Linq;
using Ats.DAL.Interface.CrossingOrderSvr;
using Ats.Foundation;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Model.Order;
using Ats.Model.Settlement;
using Ats.Model.MarginSvr;
using Ats.Model.MO.Message;
using Ats.Model.MO;
using com.adaptiveMQ2.message;
using Atf.Common;

namespace Ats.DAL.CEDA.CrossingOrderSvr
{
    public class CrossingOrderSvrDALServer : BaseDALServer, ICrossingOrderSvrDALServer
    {
        public string SvrId { get; set; }

        /// <summary>
        /// Chooses the serializer for outgoing bodies and incoming pushes and, upper-cased through
        /// ToString, the format string sent with each request.
        /// </summary>
        public Foundation.Message.Serializer.MsgSerializerType MsgSerializerType { get; set; }
        /// <summary>
        /// 询价推送
        /// </summary>
        /// <param name="topics"></param>
        public void SubScribeCrossingOrderSvr(string[] topics)
        {
            // Uses SubScribeWithImage with the current session id from LocalEnv.UserInfo, whereas
            // MarginSvrDALServer calls plain SubScribe.
            SubScribeWithImage(topics, SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribeCrossingOrderSvr(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        #region Push
        /// <summary>
        /// 询价
        /// </summary>
        public event OnDataDel OnDALPricingOrder;
        private void onDALPricingOrder(Object o)
        {
            // Raised only when a handler is attached and the object is non-null; CEDAToAtsMsg
            // passes the whole AtsMsg, not just its ListStatus body.
            if (OnDALPricingOrder != null &&
                o != null)
            {
                OnDALPricingOrder(o);
            }
        }
        /// <summary>
        /// 询价提交
        /// </summary>
        public AtsMsg<ExecutionReport> SendBigInquiry(ExecutionReport executionReport)
        {
            string postr = MsgHelper.Serializer<ExecutionReport>(executionReport, MsgSerializerType);
            // Order messages go to "YM.ORDERS." plus the current user's topic. The header's
            // MsgType travels as a separate argument, so StandardHeader must be set on the
            // request.
            return this.RequestMessage<ExecutionReport>(SvrId, "YM.ORDERS." + LocalEnv.UserInfo.Topic, postr, MsgSerializerType.ToString().ToUpper(),
                executionReport.StandardHeader.MsgType);
        }
        /// <summary>
        /// 挂盘信息设置
        /// </summary>
        public AtsMsg<ListStatus> ModifyPricingOrders(NewOrderList tPricingorders)
        {
            string postr = MsgHelper.Serializer<NewOrderList>(tPricingorders, MsgSerializerType);
            // Pricing lists use the "YM.P." prefix with the user's account rather than topic, and
            // pushes on such destinations are decoded as ListStatus in CEDAToAtsMsg.
            return this.RequestMessage<ListStatus>(SvrId, "YM.P." + LocalEnv.UserInfo.Account, postr, MsgSerializerType.ToString().ToUpper(),
                tPricingorders.StandardHeader.MsgType);
        }

        public AtsMsg<ExecutionReport> Cancel(OrderCancelReplaceRequest orderCancelReplaceRequest)
        {
            string postr = MsgHelper.Serializer<OrderCancelReplaceRequest>(orderCancelReplaceRequest, MsgSerializerType);
            return this.RequestMessage<ExecutionReport>(SvrId, "YM.ORDERS." + LocalEnv.UserInfo.Topic, postr, MsgSerializerType.ToString().ToUpper(),
                orderCancelReplaceRequest.StandardHeader.MsgType);
        }

        public AtsMsg<ExecutionReport> Open(NewOrderSingle newOrderSingle)
        {
            // Overwrites OpenCloseType on the caller's object before serializing, so the same
            // instance later passed to Close goes out as CLOSE.
            newOrderSingle.OpenCloseType = Ats.Model.MO.MessageDictionary.FieldsEnum.OpenCloseType.OPEN;
            string postr = MsgHelper.Serializer<NewOrderSingle>(newOrderSingle, MsgSerializerType);
            return this.RequestMessage<ExecutionReport>(SvrId, "YM.ORDERS." + LocalEnv.UserInfo.Topic, postr, MsgSerializerType.ToString().ToUpper(),
               newOrderSingle.StandardHeader.MsgType);
        }

        public AtsMsg<ExecutionReport> Close(NewOrderSingle newOrderSingle)
        {
            newOrderSingle.OpenCloseType = Ats.Model.MO.MessageDictionary.FieldsEnum.OpenCloseType.CLOSE;
            string postr = MsgHelper.Serializer<NewOrderSingle>(newOrderSingle, MsgSerializerType);
            return this.RequestMessage<ExecutionReport>(SvrId, "YM.ORDERS." + LocalEnv.UserInfo.Topic, postr, MsgSerializerType.ToString().ToUpper(),
                newOrderSingle.StandardHeader.MsgType);
        }

        /// <summary>
        /// CEDA推送信息格式转Ats信息格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<Object> CEDAToAtsMsg(Message msg)
        {
            // doMsg runs before the null check, so it receives msg even when msg is null.
            doMsg(msg);
            AtsMsg<Object> atsMsg = AtsMsgHelper.CreateAtsMessage<Object>();
            // The null-conditional keeps topic null for a null msg; topic is only read inside the
            // branch below.
            string topic = msg?.Destination;
            if (msg != null)
            {
                string msgstr = "";

                bool isGzip = false;
                string format = MsgHelper.FORMAT_JSON;

                if (msg.MessageBody.haseField(MessageRecord.FIELD_Format) != 0)
                {
                    format = msg.MessageBody.getString(MessageRecord.FIELD_Format);
                }
                // Content is read through getGZIPString only when the GZIP field exists and equals
                // 1; a missing field or any other value, such as 0 or 2, reads plain text.
                if (msg.MessageBody.haseField(MessageRecord.FIELD_GZIP) != 0)
                {
                    isGzip = (msg.MessageBody.getInt(MessageRecord.FIELD_GZIP) == 1);
                }
                if (isGzip)
                    msgstr = msg.MessageBody.getGZIPString(MessageRecord.FIELD_Content);
                else
                    msgstr = msg.MessageBody.getString(MessageRecord.FIELD_Content);
                // An empty or missing body leaves atsMsg.Body unset, but the push is still logged
                // and SendTime still copied.
                if (!string.IsNullOrEmpty(msgstr))
                {
                    LogHelper.Debug("ExecutionReport:" + msgstr);
                    // This is a substring match. A destination like "YM.P.ACC1" yields a
                    // ListStatus and raises the pricing event, while "YM.ORDERS.X" falls through
                    // to ExecutionReport.
                    if (topic.Contains("YM.P"))
                    {
                        atsMsg.Body = MsgHelper.Deserialize<ListStatus>(msgstr, MsgSerializerType);
                        onDALPricingOrder(atsMsg);
                    }
                    else
                    {
                        atsMsg.Body = MsgHelper.Deserialize<ExecutionReport>(msgstr, MsgSerializerType);
                    }
                }
                LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, msgstr));
                // SendTime is copied only when the field is present; otherwise the header keeps
                // what CreateAtsMessage gave it.
                if (msg.MessageBody.haseField(MessageRecord.FIELD_SendTime) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MessageRecord.FIELD_SendTime);
                }
            }
            return atsMsg;

        }
        #endregion
    }

    /// <summary>
    /// 开平仓
    /// </summary>
    public class OpenCloseSvrDALServer : BaseDALServer, IOpenCloseSvrDALServer
    {
        public string SvrId { get; set; }
        public Foundation.Message.Serializer.MsgSerializerType MsgSerializerType { get; set; }
        public void SubScribeOpenClose(string[] topics)
        {
            SubScribeWithImage(topics, SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }
        public void UnSubScribeOpenClose(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }
        /// <summary>
        /// CEDA推送信息格式转Ats信息格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<Object> CEDAToAtsMsg(Message msg)
        {
            // Unlike the class above, this decode skips doMsg, raises no event and always targets
            // YmOpenClose whatever the destination; SendTime is copied before the body is read.
            AtsMsg<Object> atsMsg = AtsMsgHelper.CreateAtsMessage<Object>();
            if (msg != null)
            {
                string msgstr = "";
                if (msg.MessageBody.haseField(MessageRecord.FIELD_SendTime) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MessageRecord.FIELD_SendTime);
                }
                bool isGzip = false;
                string format = MsgHelper.FORMAT_JSON;
                if (msg.MessageBody.haseField(MessageRecord.FIELD_Format) != 0)
                {
                    format = msg.MessageBody.getString(MessageRecord.FIELD_Format);
                }
                if (msg.MessageBody.haseField(MessageRecord.FIELD_GZIP) != 0)
                {
                    isGzip = (msg.MessageBody.getInt(MessageRecord.FIELD_GZIP) == 1);
                }
                if (isGzip)
                    msgstr = msg.MessageBody.getGZIPString(MessageRecord.FIELD_Content);
                else
                    msgstr = msg.MessageBody.getString(MessageRecord.FIELD_Content);
                
                // Logged before the empty check, so empty pushes also appear in the log.
                LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, msgstr));

                if (!string.IsNullOrEmpty(msgstr))
                {
                    atsMsg.Body = MsgHelper.Deserialize<YmOpenClose>(msgstr, MsgSerializerType);
                }
            }
          
            return atsMsg;

        } 
    }
}
