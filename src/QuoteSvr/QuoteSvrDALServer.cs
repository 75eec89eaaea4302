/*
 * Receives status pushes from the server named by SvrId, which defaults to "QuoteSvr", and turns
 * each into an AtsMsg with a QuoteSvrStatusPo body. Subscriptions are taken with an image and the
 * current session id. CEDAToAtsMsg reads the send time, the serialization type, the GZIP flag and
 * the payload from the message body, then logs and deserializes only JSON or JSONLIST payloads.
 */
using Ats.DAL.Interface.QuoteSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.QuoteSvr;
using Atf.Common;

namespace Ats.DAL.CEDA.QuoteSvr
{
    public class QuoteSvrDALServer : BaseDALServer, IQuoteSvrDALServer
    {
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
		{
            // A null message returns this empty AtsMsg rather than null.
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (null != msg)
            {
                string blobMsg = "";
                bool compress = false;
                // The type stays "JSON" unless the message carries a MSGSERTYPE field.
                string serAppType = "JSON";

                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
                }

                if (msg.MessageBody.haseField(MsgTag.MSGSERTYPE) != 0)
                {
                    serAppType = msg.MessageBody.getString(MsgTag.MSGSERTYPE);
                }
                if (msg.MessageBody.haseField(MsgTag.COMPRESS) != 0)
                {
                    // Only the GZIP code counts as compressed. Any other value reads BLOCKMSG as a
                    // plain string.
                    compress = msg.MessageBody.getInt(MsgTag.COMPRESS) == (int)MsgCompressType.COMPRESS_GZIP;
                }

                if (compress)
                {
                    blobMsg = msg.MessageBody.getGZIPString(MsgTag.BLOCKMSG);
                }
                else
                {
                    blobMsg = msg.MessageBody.getString(MsgTag.BLOCKMSG);
                }

                if (!string.IsNullOrEmpty(blobMsg))
                {
                    // Payloads of any other serialization type leave Body unset and are not
                    // logged.
                    if (serAppType == "JSON" ||
                      serAppType == "JSONLIST")
                    {
                       
                            atsMsg.Body = MsgHelper.Deserialize<QuoteSvrStatusPo>(blobMsg, MsgSerializerType.JSON);
                            // Each accepted push is logged at info level with its destination and
                            // full payload text.
                            LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, blobMsg));
                    }
                }

                // This sets SendTime a second time with the same value.
                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
                }
            }
            return atsMsg;
		}

		public string SvrId  {get;set;} = "QuoteSvr";

        /// <summary>
        /// Defaults to JSON. CEDAToAtsMsg does not read this property and passes
        /// MsgSerializerType.JSON directly.
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; } = MsgSerializerType.JSON;

        public void SubScribe(string[] topics)
        {
            // Subscribes with an image, keyed by SvrId and the current session id from
            // LocalEnv.UserInfo.
            SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribe(string[] topics)
        {
            // Calls base explicitly; a bare call with these arguments would resolve to this
            // class's own UnSubScribe.
            base.UnSubScribe(SvrId, topics);
        }
    }
}
