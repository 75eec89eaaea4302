/*
 * Turns broadcasts from the server named by SvrId into AtsMsg objects with a LoanfoldposVO body,
 * and lets callers add or drop topic subscriptions on that server. CEDAToAtsMsg reads the
 * serialization type, the compression flag, the payload and the send time from the message body.
 * SvrId has to be set before subscribing, because both subscription calls pass it straight to the
 * base class.
 */
using Ats.DAL.Interface.DisPosition;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.YuKon;

namespace Ats.DAL.CEDA.DisPosition
{
	public class DisPositionDALServer : BaseDALServer,IDisPositionDALServer
	{
        public string SvrId {
            get;
            set;
        }

        /// <summary>
        /// 接收信息
        /// </summary>
        /// <param name="topics"></param>
        public void SubScribePricing(string[] topics)
        {
            SubScribe(SvrId, topics);
        }

        /// <summary>
        /// 停止接收广播
        /// </summary>
        /// <param name="topics"></param>
        public void UnSubScribePricing(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// RelativeClose界面获取Srv发的广播信息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            // The result is created before the null check, so a null input returns an empty AtsMsg
            // rather than null.
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (null != msg)
            {
                string blobMsg = "";
                bool compress = false;
                // Defaults to ATSFEED when the message has no MSGSERTYPE field.
                string serAppType = MsgTag.ATSFEED;

                if (msg.MessageBody.haseField(MsgTag.MSGSERTYPE) != 0)
                {
                    serAppType = msg.MessageBody.getString(MsgTag.MSGSERTYPE);
                }

                if (msg.MessageBody.haseField(MsgTag.COMPRESS) != 0)
                {
                    // Only the GZIP code counts as compressed. Any other COMPRESS value, or a
                    // missing field, reads BLOCKMSG as a plain string.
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
                    // A payload tagged with any type other than ATSFEED leaves Body unset, but
                    // SendTime is still copied.
                    if (serAppType == MsgTag.ATSFEED)
                    {
                        // The ATSFEED text is parsed into a full message and only its Body is
                        // kept.
                        atsMsg.Body = MsgHelper.DeserializeToATSMessage<LoanfoldposVO>(blobMsg, MsgSerializerType.ATSFEED).Body;
                    }
                }

                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
                }
            }
            return atsMsg;
        }
    }


}
