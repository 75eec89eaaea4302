/*
 * Converts pushed messages from SvrId into AtsMsg objects holding a MktPrice, and subscribes or
 * unsubscribes topics for that server with the user's session id as signal id. Whether a payload
 * is parsed depends on a marker substring in the body text.
 */
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.Interface.StoplosslimitSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using com.adaptiveMQ2.message;
using System;

namespace Ats.DAL.CEDA.StoplosslimitSvr
{
    public class MktPriceSvrDALServer : BaseDALServer, IStoplosslimitSvrDALServer
    {
        /// <summary>
        /// Server id used for subscribing and unsubscribing; this class sends no requests.
        /// </summary>
        public string SvrId { get; set; }

        #region IStoplosslimitSvrDALServer 成员
        public void subscribeLimitSvr(string[] topic)
        {
            this.SubScribeWithImage(topic, this.SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }
        public void unSubscribeLimitSvr(string[] topic)
        {
            this.UnSubScribe(this.SvrId, topic);
        }

        public MsgSerializerType MsgSerializerType
        {
            get;
            set;
        }
        #endregion

        #region IAtsMessageTransform 成员

        /// <summary>
        /// Reads PARAS, gzipped only when ZIPFLAG is 1, and fills Body only when the text contains
        /// "ATSFEEDMEESAGEVERSION"; text without the marker leaves Body unset.
        /// </summary>
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            doMsg(msg);
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (msg != null)
            {
                string msgBody = "";
                bool isZip = false;
                string type = "JSON";
                if (msg.MessageBody.haseField((short)Message.MessageTag.MSGTYPE) != 0)
                {
                    type = msg.MessageBody.getString((short)Message.MessageTag.MSGTYPE);
                }
                if (msg.MessageBody.haseField((short)Message.MessageTag.ZIPFLAG) != 0)
                {
                    isZip = msg.MessageBody.getInt((short)Message.MessageTag.ZIPFLAG) == 1;
                }
                if (isZip)
                {
                    msgBody = msg.MessageBody.getGZIPString((short)Message.MessageTag.PARAS);
                }
                else
                {
                    msgBody = msg.MessageBody.getString((short)Message.MessageTag.PARAS);
                }
                if(!string.IsNullOrEmpty(msgBody))
                {
                    if (msgBody.Contains("ATSFEEDMEESAGEVERSION"))
                    {
                        // The text is parsed as a whole ATS-format message and only its Body, a
                        // MktPrice, is kept; the parsed header is discarded, and SendTime comes
                        // from the field read below.
                        atsMsg.Body = MsgHelper.DeserializeToATSMessage<Ats.Model.YuKon.MktPrice>(msgBody, MsgSerializerType.MSG_SERIALIZE_TYPE_ATS).Body;
                    }
                }
                // Logging follows parsing, so a parse exception skips this line; ProcessMessage
                // catches and logs it.
                LogHelper.Info(string.Format("Push:{0},{1}",msg.Destination,msgBody));
                if (msg.MessageBody.haseField((short)Message.MessageTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString((short)Message.MessageTag.SENDTIME);
                }
            }
            return atsMsg;
        }

        #endregion
    }
}
