/*
 * Groups several admin-side adapters built on BaseDALServer. Two of them only convert pushes: they
 * read MESSAGE as gzip text and deserialize it as FixFS or OfrWninfTbl with MsgHelper's default
 * serializer. ManualServiceBatchDALServer sends JSON requests to the "ServiceBatch" server, and
 * SystemMsgDALServer searches and updates system messages, subscribes to a broadcast topic plus a
 * per-user topic, and turns pushes into TTbookSystemMessage objects.
 */
using Ats.DAL.CEDA;
using Ats.DAL.Interface.Admin;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.Admin;
using Ats.Model.Blender;
using Ats.Model.MsgCenter;
using com.adaptiveMQ2.message;
using Atf.Common;

namespace Ats.DAL.CEDA.Admin
{
    public class FeedStatusMonitorDALService : BaseDALServer, IFeedStatusMonitorDALService
    {
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            // Always read through the gzip reader; the COMPRESS flag is not checked, and no
            // SendTime is copied.
            var fixFSText = msg.MessageBody.getGZIPString(FieldCons.MESSAGE);
            FixFS fixFS = MsgHelper.Deserialize<FixFS>(fixFSText);
            atsMsg.Body = fixFS;
            return atsMsg;
        }

    }

    public class ManualServiceBatchDALServer : BaseDALServer, IManualServiceBatchDALServer
    {
        /// <summary>
        /// Defaults to "ServiceBatch"; the three requests below all go to this server with the
        /// format tag "JSON" and no message type argument.
        /// </summary>
        public string SvrId { get; set; } = "ServiceBatch";

        public AtsMsg<ManualServiceBatchRequest> ReqServiceBatch(ManualServiceBatchRequest request)
        {
            var msg = MsgHelper.Serializer(request);

            // The reply is typed as the request type itself.
            return RequestMessage<ManualServiceBatchRequest>(SvrId, "ats.pingo.batch", msg, "JSON");
        }

        
        public AtsMsg<ServiceLogResponse> CallLog(ServiceLogReq req)
        {
            var msg = MsgHelper.Serializer(req);
            return this.RequestMessage<ServiceLogResponse>(SvrId, "ats.pingo.servicelog", msg, "JSON");
        }

        public AtsMsg<RealizedPnlResponse> ReqRealizedPnl(RealizedPnlReq req)
        {
            var msg = MsgHelper.Serializer(req);
            return this.RequestMessage<RealizedPnlResponse>(SvrId, "ats.pingo.realizedpnl", msg, "JSON");
        }
    }

    public class SystemAlertDALService : BaseDALServer, ISystemAlertDALService
    {
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            // As with FixFS, the payload is read as gzip-compressed regardless of COMPRESS.
            var alertText = msg.MessageBody.getGZIPString(FieldCons.MESSAGE);
           OfrWninfTbl alert = MsgHelper.Deserialize<OfrWninfTbl>(alertText);
            atsMsg.Body = alert;
            return atsMsg;
        }

    }

    public class SystemMsgDALServer : BaseDALServer, ISystemMsgDALServer
    {
        public string SvrId { get; set; } ="AdminSvr";

        public MsgSerializerType MsgSerializerType { get; set; }

        /// <summary>
        /// Built once when the object is created, so LocalEnv.UserInfo must already hold the user;
        /// a later change of user name does not change these topics. For user "u1" the second topic
        /// is "pingo.sysMessage.u1".
        /// </summary>
        string[] Topics = new string[] { "pingo.sysMessage.all", "pingo.sysMessage." + LocalEnv.UserInfo.UserName };

        public AtsMsg<TQueryMessage> SearchSystemMsg(SystemMessageReq request)
        {
            var msg = MsgHelper.Serializer(request);
            string topic = "pingo.a.s";
            return RequestMessage<TQueryMessage>(SvrId, topic, msg, "JSON");
        }

        public AtsMsg<TQueryMessage> UpdateSystemMsg(SystemMessageReq request)
        {

            var msg = MsgHelper.Serializer(request);
            string topic = "pingo.a.u";
            return RequestMessage<TQueryMessage>(SvrId, topic, msg, "JSON");
        }

        /// <summary>
        /// Shares topic "pingo.a.u" with UpdateSystemMsg but sends a TBatchMsgReq and expects a
        /// PResult.
        /// </summary>
        public AtsMsg<PResult> BatchUpdateSystemMsg(TBatchMsgReq request)
        {

            var msg = MsgHelper.Serializer(request);
            string topic = "pingo.a.u";
            return RequestMessage<PResult>(SvrId, topic, msg, "JSON");

            
        }

        /// <summary>
        /// Subscribes with an image request tied to the current session id, whereas SubScribe below
        /// uses the plain subscription on the same topics.
        /// </summary>
        public void SubScribeAdmin()
        {
            SubScribeWithImage(Topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribeAdmin()
        {
            UnSubScribe(SvrId, Topics);
        }

        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            // Unlike the ALGO, APS and bilateral adapters, doMsg is not called here before
            // conversion.
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();

            if (msg != null)
            {
                if (msg.MessageBody.haseField(FieldCons.SEND_TIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(FieldCons.SEND_TIME);
                }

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

                if (!string.IsNullOrEmpty(message))
                {

                    // Only JSON and JSONLIST payloads are deserialized, both as a single
                    // TTbookSystemMessage; any other tag leaves Body unset and skips the log line.
                    if (SerializeType == "JSON" || SerializeType == "JSONLIST")
                    {
                        atsMsg.Body = MsgHelper.Deserialize<TTbookSystemMessage>(message);
                        LogHelper.Info($"Push:{msg.Destination},{message}");
                    }
                }

                if (msg.MessageBody.haseField(FieldCons.SEND_TIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(FieldCons.SEND_TIME);
                }
            }

            return atsMsg;
        }

        public void SubScribe()
        {
            SubScribe(SvrId, Topics);
        }

        public void UnSubScribe()
        {
            UnSubScribe(SvrId, Topics);
        }
    }
}
