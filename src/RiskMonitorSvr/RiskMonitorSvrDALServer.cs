/*
 * Receives risk monitor pushes from the server named by SvrId, subscribed with an image and the
 * current session id. CEDAToAtsMsg first hands each raw message to doMsg. It then builds an AtsMsg
 * whose body is a RiskMonitor deserialized with the configurable MsgSerializerType, and raises one
 * of two events depending on the destination. Set SvrId and MsgSerializerType before subscribing,
 * because the serializer type is read from the property on every push.
 */
using Ats.DAL.Interface.RiskMonitorSvr;
using Ats.Foundation;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Atf.Common;
using System;
using Ats.Model.MO.Message;

namespace Ats.DAL.CEDA.RiskMonitorSvr
{
	public class RiskMonitorSvrDALServer : BaseDALServer, IRiskMonitorSvrDALServer
	{
        /// <summary>
        /// Both delegates take one object. The events receive the whole AtsMsg.
        /// </summary>
        public delegate void OnMemberRiskDel(object o);
        public delegate void OnRiskDel(object o);

        public string SvrId { get; set; }
        /// <summary>
        /// Unlike QuoteSvrDALServer, this has no initializer, so it keeps the enum's default value
        /// until it is assigned.
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; }

        public void SubScribeRiskMontitorSvr(string[] topics)
        {
            SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribeMontitorSvr(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        public event OnRiskDel OnDALRiskMonitor;
        /// <summary>
        /// Raises OnDALRiskMonitor only when a handler is attached and the argument is not null.
        /// </summary>
        private void onDALRiskMonitor(object o)
        {
            if (null != OnDALRiskMonitor && null != o)
            {
                OnDALRiskMonitor(o);
            }
        }

        public event OnMemberRiskDel OnMemberRisk;
        private void onMemberRisk(object o)
        {
            if (null != OnMemberRisk && null != o)
            {
                OnMemberRisk(o);
            }
        }

        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            // doMsg gets the raw message before the null check below, so it also sees null input.
            doMsg(msg);

            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            // Read with ?. so a null msg gives a null destination instead of throwing here.
            string destination = msg?.Destination;
            if (null != msg)
            {
                string blobMsg = "";
                bool compress = false;
                string serAppType = "JSON";


                if (msg.MessageBody.haseField(MsgTag.MSGSERTYPE) != 0)
                {
                    serAppType = msg.MessageBody.getString(MsgTag.MSGSERTYPE);
                }
                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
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

                // Each push is logged at info level, including ones with an empty payload.
                LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, blobMsg));
                if (!string.IsNullOrEmpty(blobMsg))
                {
                    // Destinations containing "YM.RM.C." anywhere raise OnDALRiskMonitor. Every
                    // other destination raises OnMemberRisk. Both deserialize the same RiskMonitor
                    // type. Neither event fires when the payload is empty.
                    if (destination.Contains("YM.RM.C."))
                    {
                        atsMsg.Body = MsgHelper.Deserialize<RiskMonitor>(blobMsg, MsgSerializerType);
                        onDALRiskMonitor(atsMsg);
                    }
                    else
                    {
                        atsMsg.Body = MsgHelper.Deserialize<RiskMonitor>(blobMsg, MsgSerializerType);
                        onMemberRisk(atsMsg);
                    }
                }
            }
            return atsMsg;
        }


    }
}
