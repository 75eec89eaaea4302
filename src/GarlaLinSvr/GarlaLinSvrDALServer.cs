/*
 * Client for a settlement service on SvrId. It subscribes and unsubscribes push topics with the
 * user's session id as signal id, and sends StlTask operations as JSON requests on topic
 * "YM.Y.S.T". Its CEDAToAtsMsg override turns pushed messages into AtsMsg objects whose Body is a
 * YeeStlTaskControl. Every request and subscription here is keyed by SvrId.
 */
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.Interface.GarlaLinSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.Settlement;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.GarlaLinSvr
{
    /// <summary>
    /// 清算服务Server端的处理
    /// </summary>
    public class GarlaLinSvrDALServer : BaseDALServer, IYiBsoSvrDALServer
    {
        /// <summary>
        /// 连接清算的serverId
        /// </summary>
        public string SvrId { get; set; }

        #region IYiBsoSvrDALServer 成员

        public void SubScribeSettlementSvr(string[] topics)
        {
            this.SubScribeWithImage(topics, this.SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }

        public void UnSubScribeSettlementSvr(string[] topics)
        {
            this.UnSubScribe(this.SvrId, topics);
        }


     

        /// <summary>
        /// RequestMessage decodes the reply into Back; errors come back as header codes, not
        /// exceptions.
        /// </summary>
        public AtsMsg<Back> Operation(StlTask stl)
        {
            string paras = MsgHelper.Serializer(stl);
            return RequestMessage<Back>(SvrId, "YM.Y.S.T", paras, "JSON");
        }

        #endregion

        #region IAtsMessageTransform 成员

        /// <summary>
        /// MSGTYPE defaults to "JSON" when absent, and only ZIPFLAG 1 selects gzip; any other
        /// value, including 3, reads PARAS as plain text. A null message yields the freshly created
        /// AtsMsg without Body or SendTime set.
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
                LogHelper.Info(string.Format("Push:{0},{1}",msg.Destination,msgBody));
                if(!string.IsNullOrEmpty(msgBody))
                {
                    if (type == "JSON" || type== "JSONLIST")
                    {
                        // JSON and JSONLIST are both parsed as a single YeeStlTaskControl; other
                        // types or an empty PARAS leave Body unset.
                        atsMsg.Body = MsgHelper.Deserialize<YeeStlTaskControl>(msgBody, MsgSerializerType.MSG_SERIALIZE_TYPE_JSON);
                    }
                }
                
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
