/*
 * Receives pushes for bilateral orders from the server identified by SvrId and hands them to
 * listeners. Subscriptions request an image bound to the current session id. CEDAToAtsMsg unpacks
 * each push, reads it once as BaseBusiness to learn StandardHeader.MsgType, deserializes it again
 * as the matching quote or execution type, and raises DALBilOrder with the resulting AtsMsg.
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
    public class BilateralOrderMnuSvrDALServer : BaseDALServer, IBilateralOrderMnuSvrDALServer, IBaseDALServer
    {
        public string SvrId { get; set; }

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
        /// Skips the call when nothing is attached or the argument is null.
        /// </summary>
        private void onDALBilOrder(object o)
        {
            if (this.DALBilOrder != null && o != null)
                this.DALBilOrder(o);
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

                if (compress)
                {
                    message = msg.MessageBody.getGZIPString(FieldCons.MESSAGE);
                }
                else
                {
                    message = msg.MessageBody.getString(FieldCons.MESSAGE);
                }

                // Logged before the emptiness check, so empty pushes are logged too.
                LogHelper.Info($"Push:{msg.Destination},{message}");
                if (!string.IsNullOrEmpty(message))
                {

                    // With any tag other than JSON or JSONLIST no Body is set, but DALBilOrder
                    // still fires below.
                    if (SerializeType == "JSON" || SerializeType == "JSONLIST")
                    {

                        // This first pass only reads the type code; the payload is then parsed a
                        // second time into the concrete class.
                        var business = MsgHelper.Deserialize<BaseBusiness>(message);
                        // For example MsgType "S" yields a Quote and "8" an ExecutionReport; an
                        // unknown code keeps the payload as a BaseBusiness.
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

                    // Raised only for non-empty payloads and before SendTime is copied, so
                    // handlers see the header without it at call time.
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
