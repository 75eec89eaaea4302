/*
 * Sends bilateral quote and order actions to the server identified by SvrId and relays pushed
 * replies to listeners. Each request method serializes its argument with MsgHelper's default
 * serializer, tags it "JSON", passes the argument's StandardHeader.MsgType, and posts it to a
 * topic built from the current session id, except submitInput, which uses a fixed topic. Incoming
 * pushes follow the same two-pass path as in BilateralOrderMnuSvrDALServer: read as BaseBusiness
 * for MsgType, parse into the concrete type, then raise DALBilOrder.
 */
using Ats.DAL.CEDA;
using Ats.DAL.Interface;
using Ats.DAL.Interface.BilateralOrderSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Model.MO.Message;
using Atf.Common;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.BilateralOrderSvr
{
    public class BilateralOrderSvrDALServer : BaseDALServer, IBilateralOrderSvrDALServer, IBaseDALServer
    {
        public string SvrId { get; set; }

        /// <summary>
        /// Subscribes with an image request tied to LocalEnv.UserInfo.SessionId, read at the time
        /// of the call.
        /// </summary>
        public void SubScribeBilateralOrderSvr(string[] topics)
        {
            SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribeBilateralOrderSvr(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        public event OnDataDel DALBilOrder;

        /// <summary>
        /// Fires only when a handler is attached and the argument is non-null.
        /// </summary>
        private void onDALBilOrder(object o)
        {
            if (this.DALBilOrder != null && o != null)
                this.DALBilOrder(o);
        }

        /// <summary>
        /// The topic is rebuilt on every call, so it follows the current session; for session id
        /// "S1" it is "YK.ORDER.S1". The same pattern applies to all the request methods below
        /// except submitInput.
        /// </summary>
        public AtsMsg<QuoteStatusReport> commonReq(QuoteStatusReport req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteStatusReport>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
        }

        public AtsMsg<QuoteRequest> submit(QuoteRequest req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteRequest>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);

        }
        public AtsMsg<QuoteRequest> submitInput(QuoteRequest req)
        {
            string request = MsgHelper.Serializer(req);
            // Goes to the fixed topic "YK.ORDERMNU" rather than a session-specific one.
            return RequestMessage<QuoteRequest>(SvrId, "YK.ORDERMNU", request, "JSON", req.StandardHeader.MsgType);
        }

        /// <summary>
        /// Sends an ExecutionReport but types the reply as QuoteRequest.
        /// </summary>
        public AtsMsg<QuoteRequest> submitUpdate(ExecutionReport req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteRequest>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);

        }

        public AtsMsg<Quote> replyPrice(Quote req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<Quote>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
        }

        /// <summary>
        /// Sends a QuoteResponse and types the reply as QuoteStatusReport.
        /// </summary>
        public AtsMsg<QuoteStatusReport> acceptDeal(QuoteResponse req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteStatusReport>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
        }

        /// <summary>
        /// commonReq, confirmDeal, OrderWithDraw, TakerReject and MakerReject send identically for
        /// the same argument, so the argument's contents, including StandardHeader.MsgType, are
        /// what tell them apart.
        /// </summary>
        public AtsMsg<QuoteStatusReport> confirmDeal(QuoteStatusReport req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteStatusReport>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
        }

        public AtsMsg<QuoteStatusReport> OrderWithDraw(QuoteStatusReport req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteStatusReport>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
        }

        public AtsMsg<QuoteStatusReport> TakerReject(QuoteStatusReport req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteStatusReport>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
        }

        public AtsMsg<QuoteStatusReport> MakerReject(QuoteStatusReport req)
        {
            string request = MsgHelper.Serializer(req);
            return RequestMessage<QuoteStatusReport>(SvrId, "YK.ORDER." + LocalEnv.UserInfo.SessionId, request, "JSON", req.StandardHeader.MsgType);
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
                    // Any COMPRESS value other than Compress.GZIP, or none, reads MESSAGE as plain
                    // text.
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

                // Logged before the emptiness check, so empty payloads appear in the log as well.
                LogHelper.Info($"Push:{msg.Destination},{message}");
                if (!string.IsNullOrEmpty(message))
                {

                    // Other serialize tags leave Body unset, yet DALBilOrder is still raised for
                    // the non-empty payload.
                    if (SerializeType == "JSON" || SerializeType == "JSONLIST")
                    {

                        var business = MsgHelper.Deserialize<BaseBusiness>(message);
                        // Dispatches on the type code from the first pass; for example "AJ"
                        // becomes a QuoteResponse, "R" a QuoteRequest, and anything unmatched
                        // stays a BaseBusiness.
                        switch (business.StandardHeader.MsgType)
                        {
                            case "AI":
                                atsMsg.Body = MsgHelper.Deserialize<QuoteStatusReport>(message);
                                break;
                            case "R":
                                atsMsg.Body = MsgHelper.Deserialize<QuoteRequest>(message);
                                break;
                            case "S":
                                atsMsg.Body = MsgHelper.Deserialize<Quote>(message);
                                break;
                            case "AJ":
                                atsMsg.Body = MsgHelper.Deserialize<QuoteResponse>(message);
                                break;
                            case "8":
                                atsMsg.Body = MsgHelper.Deserialize<ExecutionReport>(message);
                                break;
                            default:
                                atsMsg.Body = MsgHelper.Deserialize<BaseBusiness>(message);
                                break;
                        }
                    }

                    // Listeners get the AtsMsg before SendTime is copied from the message below.
                    onDALBilOrder(atsMsg);
                }

                if (msg.MessageBody.haseField(FieldCons.SEND_TIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(FieldCons.SEND_TIME);
                }
            }

            return atsMsg;
        }
    }
}
