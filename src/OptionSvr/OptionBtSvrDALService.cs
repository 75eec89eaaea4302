/*
 * Talks to the OptionBtSvr service through JSON request/reply calls for settings, strategy control
 * and backtest results. It also converts pushed messages into OptionCTRLModel bodies. The CTRL
 * topic is used both as a subscription target and as a request topic. The two setting calls share
 * one topic and are told apart by the Operation field they set. Pushed messages are only returned
 * to the base class; no event is raised here.
 */
using Ats.DAL.Interface.OptionSvr;
using Ats.Model.OptionBtSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.DataManager.StaticData;
using com.adaptiveMQ2.message;
using Atf.Common.Utils;
using Ats.Model.OptionPricingModel;

namespace Ats.DAL.CEDA.OptionSvr
{
    /// <summary>
    /// OptionBt Svr服务 
    /// </summary>
    public class OptionBtSvrDALService : BaseDALServer, IOptionBtSvrDALService
    {
        #region
        /// <summary>
        /// 服务编码
        /// </summary>
        public string SvrId { get; set; } = "OptionBtSvr";

        /// <summary>
        /// 序列化方式
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; } = MsgSerializerType.JSON;

        #endregion

        #region 主要方法
        /// <summary>
        /// Reads the send time, encoding and compression flag from the body, then decodes a JSON
        /// body into a single OptionCTRLModel. With no body or a non-JSON encoding, an empty
        /// message with only header fields is returned.
        /// </summary>
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();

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
                    // JSONLIST is accepted, but the body is still deserialized as one
                    // OptionCTRLModel rather than a list.
                    if (encodeType == "JSON" || encodeType == "JSONLIST")
                    {
                        atsMsg.Body = JsonUtils.DeserializeObject<OptionCTRLModel>(message);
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
        /// 订阅CTRL消息
        /// </summary>
        public void SubScribeCTRL()
        {
            // Uses a plain subscription without image, on the same topic that CallCTRL sends
            // requests to.
            var topics = new string[]
            {
                "ATS.OPTIONBTSVR.CTRL"
            };
            this.SubScribe(SvrId, topics);
        }

        /// <summary>
        /// 退订CTRL消息
        /// </summary>
        public void UnSubScribeCTRL()
        {
            var topics = new string[]
            {
                "ATS.OPTIONBTSVR.CTRL"
            };
            this.UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <param name="topics"></param>
        public void SubScribe(string[] topics)
        {
            // Unlike SubScribeCTRL, this path requests an initial image and passes the current
            // session id.
            this.SubScribeWithImage(topics, SvrId, Atf.Common.LocalEnv.UserInfo.SessionId);
        }

        /// <summary>
        /// 退订
        /// </summary>
        /// <param name="topics"></param>
        public void UnSubScribe(string[] topics)
        {
            // Resolves to the base class's two-argument UnSubScribe overload rather than recursing
            // into this one-argument method.
            this.UnSubScribe(SvrId, topics);
        }
        #endregion

        #region 请求
        /// <summary>
        /// 请求参数维护接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<ReplySettingQuery> CallSettingQuery(RequestSettingQuery request)
        {
            // Overwrites Operation on the caller's object before serializing, so a request reused
            // for CallSettingUpdate would be changed again.
            request.Operation = "Query";
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<ReplySettingQuery>(this.SvrId, "ATS.OPTIONBTSVR.SETTING", req, "JSON");
        }

        /// <summary>
        /// 请求参数修改接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<ReplySettingUpdate> CallSettingUpdate(RequestSettingUpdate request)
        {
            // Shares the SETTING topic with CallSettingQuery; the service tells the two calls
            // apart by Operation being "Update".
            request.Operation = "Update";
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<ReplySettingUpdate>(this.SvrId, "ATS.OPTIONBTSVR.SETTING", req, "JSON");
        }


        /// <summary>
        /// 策略实时控制接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<OptionCTRLModel> CallCTRL(OptionCTRLModel request)
        {
            // Sends a control command on the CTRL topic and expects the reply to be shaped as an
            // OptionCTRLModel.
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<OptionCTRLModel>(this.SvrId, "ATS.OPTIONBTSVR.CTRL", req, "JSON");
        }

        /// <summary>
        /// 回测结果接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<ReplyBtResult> CallBtResult(RequestBtResult request)
        {
            // Backtest result summaries use the BTRESULT topic; the detailed data goes through
            // CallBtResultData on its own topic.
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<ReplyBtResult>(this.SvrId, "ATS.OPTIONBTSVR.BTRESULT", req, "JSON");
        }

        /// <summary>
        /// 回测结果数据接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<ReplyBtResultData> CallBtResultData(RequestBtResultData request)
        {
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<ReplyBtResultData>(this.SvrId, "ATS.OPTIONBTSVR.BTRESULTDATA", req, "JSON");
        }

        #endregion
    }
}
