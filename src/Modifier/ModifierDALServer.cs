/*
 * Receives pushed rate modifier lists and sends explicit requests for them over the message bus,
 * using the service id in SvrId. Subscriptions go through the base class with the current session
 * id. Each pushed message then passes through CEDAToAtsMsg, which decodes its body into a list of
 * RateModifier. It then raises DALModifier when the topic's user segment matches the logged-in
 * user, and DALModifier2 otherwise. reqModifier and reqModifierByUser build the request topic in
 * the same layout, with the user name in the second-to-last segment.
 */
using System;
using System.Collections.Generic;
using Ats.DAL.Interface.Modifier;
using Atf.Common;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model;
using Ats.Model.Admin;
using com.adaptiveMQ2.message;


namespace Ats.DAL.CEDA.Modifier
{
    /// <summary>
    /// ModifierSvr服务端的实现
    /// </summary>
    public class ModifierDALServer : BaseDALServer, IModifierDALServer
    {
        /// <summary>
        /// 服务编码
        /// </summary>
        public string SvrId { get; set; }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <param name="topics"></param>
        public void SubScribeModifier(string[] topics)
        {
            // Subscribes through the image variant and passes the current session id, unlike the
            // plain SubScribe used by some other services.
            this.SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
        }

        /// <summary>
        /// 退订
        /// </summary>
        /// <param name="topics"></param>
        public void UnSubScribeModifier(string[] topics)
        {
            this.UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// 通用模型对象的推送
        /// </summary>
        public event OnDataDel DALModifier;
        public event OnDataDel DALModifier2;

        /// <summary>
        /// 补值计算器
        /// </summary>
        /// <param name="o"></param>
        /// <param name="isUser"></param>
        private void onDALModifier(object o, bool isUser)
        {
            // A null payload raises neither event, and an event with no handlers is skipped.
            if (o != null)
            {
                // isUser picks the event: true raises DALModifier, false raises DALModifier2.
                if (isUser)
                {
                    if (DALModifier != null)
                    {
                        DALModifier(o);
                    }
                }
                else
                {
                    if (DALModifier2 != null)
                    {
                        DALModifier2(o);
                    }
                }
            }
        }

        /// <summary>
        /// 转换数据
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            string topic = msg.Destination;
            //全修改是否推送
            bool isUser = true;
            // The user name is read from the second-to-last dot-separated segment of the
            // destination. For example, "a.b.u1.x" splits into four parts and parts[2] is "u1".
            // The destination therefore needs at least two segments.
            var parts = topic.Split('.');
            var userName = parts[parts.Length - 2];
            if (userName != LocalEnv.UserInfo.UserName)
            {
                isUser = false;
            }

            if (msg != null)
            {
                string message = "";
                // Defaults apply when the header fields are absent: an uncompressed body with JSON
                // encoding.
                bool gzip = false;
                string encodeType = "JSON";
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_SEND_TIME))
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MessageRecord.MSG_INFO_BODY_INFO_SEND_TIME);
                }
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_ENDCODE))
                {
                    encodeType = msg.MessageBody.getString(MessageRecord.MSG_INFO_BODY_INFO_ENDCODE);
                }
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_GZIP))
                {
                    // Only an integer value of exactly 1 means the body is GZIP-compressed.
                    gzip = msg.MessageBody.getInt(MessageRecord.MSG_INFO_BODY_INFO_GZIP) == 1;
                }
                if (gzip)
                {
                    message = msg.MessageBody.getGZIPString(MessageRecord.MSG_BODY);
                }
                else
                {
                    message = msg.MessageBody.getString(MessageRecord.MSG_BODY);
                }
                if (!string.IsNullOrEmpty(message))
                {
                    // Only JSON and JSONLIST encodings are decoded. Other encodings leave Body
                    // unset and raise no event.
                    if (encodeType == "JSON" || encodeType == "JSONLIST")
                    {
                        atsMsg.Body = MsgHelper.Deserialize<List<RateModifier>>(message);
                        LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, message));
                        // The event is raised here, during conversion, so subscribers receive the
                        // message before the base class receives the returned value.
                        onDALModifier(atsMsg, isUser);
                    }
                }
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_SEND_TIME))
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MessageRecord.MSG_INFO_BODY_INFO_SEND_TIME);
                }
            }

            return atsMsg;
        }


        /// <summary>
        /// 请求补值计算器
        /// </summary>
        /// <returns></returns>
        public AtsMsg<ModifierPo> reqModifier()
        {
            string param = "{}";
            // The topic is built from the logged-in user name followed by the location parameter,
            // and the request sends an empty JSON object.
            return RequestMessage<ModifierPo>(this.SvrId, "ats.yukon.admin.modifiers." + LocalEnv.UserInfo.UserName + "." + Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM, param, "JSON");
        }

        /// <summary>
        /// 请求补值计算器
        /// </summary>
        /// <returns></returns>
        public AtsMsg<ModifierPo> reqModifierByUser(string user)
        {
            string param = "{}";
            // Same as reqModifier, but uses the given user name, so another user's modifiers can
            // be requested.
            return RequestMessage<ModifierPo>(this.SvrId, "ats.yukon.admin.modifiers." + user + "." + Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM, param, "JSON");
        }
    }
}
