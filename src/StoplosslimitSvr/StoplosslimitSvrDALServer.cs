/*
 * Converts pushed messages from SvrId into AtsMsg objects, choosing the model type by the
 * message's destination: TopicLimit yields StoplosslimitForJson and TopicDetail yields
 * StoplosslimitdetailForJson. It also subscribes and unsubscribes topics for SvrId, using the
 * user's session id as signal id. Both topic properties are compared on every push, so a push that
 * arrives while they are unset matches neither and gets no body.
 */
using System;

using Ats.DAL.Interface.StoplosslimitSvr;
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.Interface;
using Ats.Foundation.Message.Serializer;
using com.adaptiveMQ2.message;
using Ats.Model.Settlement;
using Ats.Foundation.Message;
using Ats.Model.YuKon;


namespace Ats.DAL.CEDA.StoplosslimitSvr
{
    public class StoplosslimitSvrDALServer : BaseDALServer, IStoplosslimitSvrDALServer
    {
        /// <summary>
        /// Compared with exact, case-sensitive string Equals against each push's destination to
        /// pick the body type.
        /// </summary>
        public string TopicLimit { get; set; }
        public string TopicDetail { get; set; }


        #region IStoplosslimitSvrDALServer 成员

        /// <summary>
        /// 连接服务器ID
        /// </summary>
        public String SvrId
        {
            get;
            set;
        }
        public void subscribeLimitSvr( string[] topic)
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

        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            doMsg(msg);
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            // The ?. operator gives a null destination for a null message instead of throwing
            // here.
            String destination = msg?.Destination;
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
                    if (type == "JSON" || type== "JSONLIST")
                    {
                        // The destination is checked against TopicLimit first, then TopicDetail.
                        // If both hold the same value, the limit type wins; a destination matching
                        // neither leaves Body unset.
                        if (destination.Equals(TopicLimit))//止损限价
                            atsMsg.Body = MsgHelper.Deserialize<StoplosslimitForJson>(msgBody, MsgSerializerType.MSG_SERIALIZE_TYPE_JSON);
                        else if (destination.Equals(TopicDetail))//止损限价详细
                            atsMsg.Body = MsgHelper.Deserialize<StoplosslimitdetailForJson>(msgBody, MsgSerializerType.MSG_SERIALIZE_TYPE_JSON);
                    }
                }
                
                // Logs after parsing, so a parse exception skips this line and is caught in
                // ProcessMessage.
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
