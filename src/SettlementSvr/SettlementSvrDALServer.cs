/*
 * Client for a settlement service on SvrId. It manages push subscriptions using the user's session
 * id as signal id. It sends Batch objects on topic "YM.S.B" and StlTask objects on "YM.S.T" as
 * JSON requests that decode to Back. Pushes arrive through the inherited handler chain, which
 * calls the CEDAToAtsMsg override here to build an AtsMsg carrying a StlTaskControl, and then
 * applies any Filters.
 */
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.Interface.SettlementSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.Settlement;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.SettlementSvr
{
    public class SettlementSvrDALServer : BaseDALServer, ISettlementSvrDALServer
    {
        /// <summary>
        /// 连接清算的serverId
        /// </summary>
        public string SvrId { get; set; }

        #region ISettlementSvrDALServer 成员

        /// <summary>
        /// The session id is read at call time and passed as the signal id.
        /// </summary>
        public void SubScribeSettlementSvr(string[] topics)
        {
            this.SubScribeWithImage(topics, this.SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }

        /// <summary>
        /// Removes only the given topics for SvrId; the listener attached at subscription stays in
        /// place.
        /// </summary>
        public void UnSubScribeSettlementSvr(string[] topics)
        {
            this.UnSubScribe(this.SvrId, topics);
        }

        /// <summary>
        /// Opens a settlement batch on topic "YM.S.B"; Operation below uses "YM.S.T", unlike
        /// GarlaLinSvr's "YM.Y.S.T".
        /// </summary>
        public AtsMsg<Back> OpenStl(Batch batch)
        {
            // MsgHelper serializes the batch into the PARAS text, which RequestMessage gzips when
            // it reaches the size limit.
            string paras = MsgHelper.Serializer(batch);
            return RequestMessage<Back>(SvrId, "YM.S.B", paras, "JSON");
        }


        public AtsMsg<Back> Operation(StlTask stl)
        {
            string paras = MsgHelper.Serializer(stl);
            return RequestMessage<Back>(SvrId, "YM.S.T", paras, "JSON");
        }

        #endregion

        #region IAtsMessageTransform 成员

        /// <summary>
        /// MSGTYPE defaults to "JSON", only ZIPFLAG 1 means gzip, and the body text is logged
        /// before parsing.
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
                        // JSON and JSONLIST are both parsed as one StlTaskControl; any other
                        // MSGTYPE leaves Body unset, though SendTime is still copied.
                        atsMsg.Body = MsgHelper.Deserialize<StlTaskControl>(msgBody, MsgSerializerType.MSG_SERIALIZE_TYPE_JSON);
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
