/*
 * Handles the OptionSvr service: position queries sent as JSON requests, and pushed updates
 * decoded into lists of ResponseOptionSvr. Subscriptions include an image and the current session
 * id. CEDAToAtsMsg first drops one fixed topic, then reads the encoding and compression flags and
 * fills Body when the body is JSON. Nothing is raised from here; the converted message is only
 * returned to the base class.
 */
using System;
using System.Collections.Generic;
using Ats.DAL.Interface.OptionSvr;
using Ats.Foundation.Message;
using Ats.Model.OptionSvr;
using Ats.Foundation.Message.Serializer;
using Atf.Common.Utils;
using Ats.Model.DataManager.StaticData;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.OptionSvr
{
    /// <summary>
    /// 期权服务
    /// </summary>
    public class OptionSvrDALService : BaseDALServer, IOptionSvrDALService
    {
        #region
        /// <summary>
        /// 服务编码
        /// </summary>
        public string SvrId { get; set; } = "OptionSvr";
        /// <summary>
        /// 序列化方式
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; } = MsgSerializerType.JSON;
        #endregion

        #region 主要方法

        /// <summary>
        /// Returns a message with no body when the topic is excluded, the body is empty, or the
        /// encoding is not JSON or JSONLIST.
        /// </summary>
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();

            string destination = msg.Destination;
            #region 不处理的Topic
            // Messages arriving on this deal blotter topic are not processed. An empty message is
            // returned before the body is read, so no SendTime is set either.
            if ("ATS.ENTITY01.STP.DEALBLOTTER".Equals(destination))
            {
                return atsMsg;
            }
            #endregion

            if (msg != null)
            {
                string message = "";
                bool gzip = false;
                // Defaults apply when the header fields are absent: an uncompressed body with JSON
                // encoding.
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
                    if (encodeType == "JSON" || encodeType == "JSONLIST")
                    {
                        // A push is decoded as a list, matching the reply type of ReqOptionSvr.
                        atsMsg.Body = MsgHelper.Deserialize<List<ResponseOptionSvr>>(message);
                        Atf.Common.LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, message));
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
        /// Subscribes with image, using the current session id.
        /// </summary>
        public void SubScribe(string[] topics)
        {
            this.SubScribeWithImage(topics, SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }
        /// <summary>
        /// Calls the base class's two-argument overload, not this method again.
        /// </summary>
        public void UnSubScribe(string[] topics)
        {
            this.UnSubScribe(SvrId, topics);
        }
        #endregion

        #region 主要消息
        /// <summary>
        /// 持仓查询请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<List<ResponseOptionSvr>> ReqOptionSvr(RequestOptionSvr request)
        {
            // Serializes with MsgHelper, not JsonUtils as the other option services do. The reply
            // is read as a list of positions.
            string req = MsgHelper.Serializer<RequestOptionSvr>(request);
            return RequestMessage<List<ResponseOptionSvr>>(this.SvrId, "ATS.OPTIONSVR.OPTIONPOSITION", req, "JSON");
        }
        #endregion
    }
}
